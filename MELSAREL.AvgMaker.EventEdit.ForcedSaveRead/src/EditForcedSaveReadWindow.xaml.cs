/*
 * A modal dialog for editing a forced save/read event: a slot number, a mode chosen from two
 * options, and a delete-on-read flag. The constructor gives it a fresh event, and SetEvent can
 * replace that with a clone of an existing one. The Loaded handler copies the event into the
 * controls. OK writes the controls back into the event, sets isOk and closes. Cancel closes
 * without changing the event.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.EventEdit.ForcedSaveRead
{
    [EditorWindowAttribute("MELSAREL.AvgMaker.EventEdit.ForcedSaveRead", InfoAttribute.ModeType.Hard, EventID.FORCEDSAVEREAD)]
    public partial class EditForcedSaveReadWindow : EditorWindowBase, IEdit
    {
        private EventForcedSaveRead _eventForcedSaveRead;

        public EditForcedSaveReadWindow()
        {
            InitializeComponent();

            //初始化
            Init(new EventForcedSaveRead());
        }

        #region 事件
        private void EditForcedSaveReadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("_FORCEDSAVEREADEDITTITLE");

            // Reads the event given to Init, which is either the constructor's new event or the
            // clone from SetEvent.
            _eventForcedSaveRead = returnEvent as EventForcedSaveRead;

            // Fills items "1" to "Max", so the combo box index is always the slot number minus
            // one. If Max is 0 the list stays empty.
            for(int i = 1;i <= GlobalObject.GlobalTempVar.Pdata.System.Sldata.Max;i++)
            {
                comboBoxSaveIndex.Items.Add(i.ToString());
            }
            // Slot number 1-based to index, e.g. Number 3 selects item "3" at index 2.
            comboBoxSaveIndex.SelectedIndex = _eventForcedSaveRead.Number - 1;
            comboBoxSaveRead.SelectedIndex = _eventForcedSaveRead.SaveRead;
            checkBoxReadDelete.IsChecked = _eventForcedSaveRead.ReadDelete;

            // The delete checkbox is only usable when the second mode option is selected.
            checkBoxReadDelete.IsEnabled = comboBoxSaveRead.SelectedIndex == 1;
        }
        #endregion

        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventForcedSaveRead)
            {
                // Events of any other type are ignored, and the window keeps its current event.
                Init((_event as EventForcedSaveRead).Clone() as EventBase);
            }
        }

        #region UI元素事件
        /// <summary>
        /// Expects the title, OK, Cancel, mode label, two mode options, slot label and checkbox
        /// text at indices 0 to 7. A shorter array stops at the first missing index, and the empty
        /// catch leaves later controls unchanged.
        /// </summary>
        public void SetText(string[] _uitext)
        {
            try
            {
                LblTitle = _uitext[0];
                btnOk.Content = _uitext[1];
                btnCancel.Content = _uitext[2];

                labelSaveRead.Content = _uitext[3];
                (comboBoxSaveRead.Items[0] as ComboBoxItem).Content = _uitext[4];
                (comboBoxSaveRead.Items[1] as ComboBoxItem).Content = _uitext[5];
                labelSaveIndex.Content = _uitext[6];
                checkBoxReadDelete.Content = _uitext[7];
            }
            catch
            {

            }
        }

        private void comboBoxSaveRead_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes raised before Loaded are skipped, because the Loaded handler sets the
            // checkbox state itself.
            if (IsLoaded)
            {
                checkBoxReadDelete.IsEnabled = comboBoxSaveRead.SelectedIndex == 1;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            isOk = true;

            // Inverse of the Loaded mapping, e.g. index 2 gives slot 3.
            _eventForcedSaveRead.Number = comboBoxSaveIndex.SelectedIndex + 1;
            _eventForcedSaveRead.SaveRead = comboBoxSaveRead.SelectedIndex;
            _eventForcedSaveRead.ReadDelete = checkBoxReadDelete.IsChecked == true;
            returnEvent = _eventForcedSaveRead;

            Close();
        }
        
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // With isOk false, the editor's Closing handler returns without taking the event.
            isOk = false;

            Close();
        }
        #endregion
    }
}

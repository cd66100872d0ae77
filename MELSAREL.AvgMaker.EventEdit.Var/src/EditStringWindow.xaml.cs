using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Var
{
    /// <summary>
    /// Sets a string variable (EventString): the string of the project's list and its value.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.String", InfoAttribute.ModeType.Hard, EventID.DefString)]
    public partial class EditStringWindow : EditorWindowBase, IEdit
    {
        private EventString _mainEvent;

        public EditStringWindow()
        {
            this.InitializeComponent();
            this.Init(new EventString());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventString)
            {
                // Edits go to a clone, so Cancel leaves the caller's event unchanged.
                this.Init(_event.Clone());
            }
        }

        public void SetText(string[] _uitext)
        {
            // A short array fills only the leading texts; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelString.Content = _uitext[3];
                this.labelContent.Content = _uitext[4];
            }
            catch
            {
            }
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventString;
            this.cbString.ItemsSource = OperationPanel.Names(GlobalTempVar.Pdata.GameStr);
            this.cbString.SelectedIndex = this._mainEvent.Index;
            this.txtContent.Text = this._mainEvent.Content;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An index past the end of the list shows no string and is kept unless one is chosen.
            if (this.cbString.SelectedIndex >= 0)
            {
                this._mainEvent.Index = this.cbString.SelectedIndex;
            }
            this._mainEvent.Content = this.txtContent.Text;
            this.isOk = true;
            this.returnEvent = this._mainEvent;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            this.Close();
        }
    }
}

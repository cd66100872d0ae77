/*
 * Dialog for editing a return-to-title event. It edits the IsOutBGM flag through a yes/no radio
 * pair, the IsEnding check box, and an ending picked from the shared GlobalTempVar.EndSetting
 * list. The constructor chooses the event. Loaded copies its values into the controls and binds
 * the ending combo box. OK writes the values back into the same object and sets returnEvent before
 * closing. Cancel and Clear close without writing; Clear also raises isClear for the caller.
 * Clicking the image opens EndSettingWindow to edit the shared ending list, then rebinds the combo
 * box. HardMode forces a blank event and hides Clear.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.BackTitle
{
    /// <summary>
    /// EditBackTitleWindow.xaml 的交互逻辑
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.BackTitle", InfoAttribute.ModeType.Both, EventID.BackTitleSetting)]
    public partial class EditBackTitleWindow : EditorWindowBase, IEdit
    {
        /// <summary>
        /// 返回标题事件对象
        /// </summary>
        private EventBackTitle _eventBackTitle;

        /// <summary>
        /// Set only by the Clear button. Clear and Cancel both leave isOk false, so the caller
        /// reads this after closing to tell them apart.
        /// </summary>
        public bool isClear;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditBackTitleWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditBackTitleWindow(List<EventBase> ebList)
        {
            InitializeComponent();
            // In HardMode the list is ignored and a new blank EventBackTitle is always used,
            // matching the Clear button being hidden in Loaded.
            if (GlobalTempVar.Pdata.HardMode)
            {
                Init(new EventBackTitle());
                return;
            }
            // Otherwise the first EventBackTitle in the list is passed to Init as is, and null
            // entries are skipped. A null list, or one with no match, falls through to a blank
            // event.
            if (ebList != null)
            {
                foreach (var item in ebList)
                {
                    if (item != null)
                    {
                        if (item is EventBackTitle)
                        {
                            Init(item);
                            return;
                        }
                    }
                }
            }
            Init(new EventBackTitle());
        }

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditBackTitleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs when the window is shown, so this resource title replaces any title set
            // earlier through SetText.
            LblTitle = LangClass.GetResourceByKey(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(0));
            // The controls are filled from this object, and btnOk_Click writes the edits back into
            // the same instance.
            _eventBackTitle = (returnEvent as EventBackTitle);
            if (GlobalTempVar.Pdata.HardMode)
            {
                btnClear.Visibility = Visibility.Hidden;
            }
            else
            {
                btnClear.Visibility = Visibility.Visible;
            }
            // Both radio buttons mirror one flag, so exactly one of them starts checked.
            radioBtnYes.IsChecked = new bool?(_eventBackTitle.IsOutBGM);
            radioBtnNo.IsChecked = new bool?(!_eventBackTitle.IsOutBGM);
            chb_end.IsChecked = new bool?(_eventBackTitle.IsEnding);
            IniteEndlist();
        }

        /// <summary>
        /// Binds the combo box to the shared ending list and selects the entry whose Endingid
        /// equals the event's EndID. Nothing is selected when no entry matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IniteEndlist()
        {
            bool flag = false;
            // Pads the shared list in place to five entries, using placeholders whose Endingid is
            // -1, and the padding stays in GlobalTempVar. For example, a list of 2 gets 3
            // placeholders, while a list of 5 or more gets none.
            if (GlobalTempVar.EndSetting != null && GlobalTempVar.EndSetting.EndSetinglist != null && GlobalTempVar.EndSetting.EndSetinglist.Count <= 5)
            {
                int num = 5 - GlobalTempVar.EndSetting.EndSetinglist.Count;
                for (int i = 0; i < num; i++)
                {
                    EndSetingDetail endSetingDetail = new EndSetingDetail();
                    endSetingDetail.Endingid = -1;
                    GlobalTempVar.EndSetting.EndSetinglist.Add(endSetingDetail);
                }
            }
            if (GlobalTempVar.EndSetting != null && GlobalTempVar.EndSetting.EndSetinglist != null)
            {
                com_endlist.ItemsSource = GlobalTempVar.EndSetting.EndSetinglist;
                com_endlist.DisplayMemberPath = btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(92);
                // Matching is by id, not by position, and the first hit wins. An EndID of -1
                // selects the first placeholder when padding was added.
                for (int j = 0; j < GlobalTempVar.EndSetting.EndSetinglist.Count; j++)
                {
                    if (GlobalTempVar.EndSetting.EndSetinglist[j].Endingid == _eventBackTitle.EndID)
                    {
                        com_endlist.SelectedItem = GlobalTempVar.EndSetting.EndSetinglist[j];
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    com_endlist.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// 初始化方法，该方法中的事件对象会被当作母本事件对象
        /// </summary>
        /// <param name="_eventBase">用于初始化的事件对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }

        /// <summary>
        /// 设置事件内容
        /// </summary>
        /// <param name="_event"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEvent(EventBase _event)
        {
            // Any other type, and null, is ignored. Init receives the result of Clone() rather
            // than the caller's object.
            if (_event is EventBackTitle)
            {
                Init((EventBackTitle)(_event.Clone()));
            }
        }

        /// <summary>
        /// 设置文本
        /// </summary>
        /// <param name="_uitext">用于显示的文本组</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetText(string[] _uitext)
        {
            // Texts are expected at indexes 0 to 7 in this order. A shorter array throws partway,
            // and the catch keeps the assignments already made. For example, five texts set the
            // title, OK, Cancel, the group box and Yes, leaving No, Clear and the check box
            // unchanged.
            try
            {
                LblTitle = _uitext[0];
                btnOk.Content = _uitext[1];
                btnCancel.Content = _uitext[2];
                groupBoxDisposeBGM.Text = _uitext[3];
                radioBtnYes.Content = _uitext[4];
                radioBtnNo.Content = _uitext[5];
                btnClear.Content = _uitext[6];
                chb_end.Content = _uitext[7];
            }
            catch
            {
            }
        }

        /// <summary>
        /// 确定按钮事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            isOk = true;
            // Only the Yes radio decides IsOutBGM; the state of No is not read.
            _eventBackTitle.IsOutBGM = radioBtnYes.IsChecked.Value;
            _eventBackTitle.IsEnding = chb_end.IsChecked.Value;
            // With nothing selected, EndID keeps its previous value. Choosing a padding
            // placeholder stores -1.
            if (com_endlist.SelectedItem != null)
            {
                EndSetingDetail endSetingDetail = (EndSetingDetail)com_endlist.SelectedItem;
                _eventBackTitle.EndID = endSetingDetail.Endingid;
            }
            // The caller reads this back through ReturnEvent after the window closes with isOk
            // set.
            returnEvent = _eventBackTitle;
            Close();
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isOk = false;
            Close();
        }

        /// <summary>
        /// 清空事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Reports isOk false like Cancel; isClear is the only difference the caller's Closing
            // handler can see.
            isOk = false;
            isClear = true;
            Close();
        }

        /// <summary>
        /// Passes the selected entry's Endingid to EndSettingWindow, or -1 when nothing is
        /// selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int num = -1;
            int selectedIndex = 0;
            if (com_endlist.SelectedItem != null)
            {
                EndSetingDetail endSetingDetail = (EndSetingDetail)com_endlist.SelectedItem;
                selectedIndex = com_endlist.SelectedIndex;
                num = endSetingDetail.Endingid;
            }
            EndSettingWindow endSettingWindow = new EndSettingWindow(num);
            endSettingWindow.ShowDialog();
            if (endSettingWindow.Isok)
            {
                // Replaces the shared list with the dialog's result. Setting ItemsSource to null
                // first forces the combo box to rebind.
                GlobalTempVar.EndSetting.EndSetinglist = endSettingWindow.TempendSetinglist;
                com_endlist.ItemsSource = null;
                com_endlist.ItemsSource = GlobalTempVar.EndSetting.EndSetinglist;
                com_endlist.DisplayMemberPath = btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(92);
                // The selection is restored by position, not by id. Index 3 returns only if the
                // new list has at least 4 entries. With no prior selection, selectedIndex stays 0,
                // so the first entry becomes selected.
                if (selectedIndex < GlobalTempVar.EndSetting.EndSetinglist.Count)
                {
                    com_endlist.SelectedIndex = selectedIndex;
                }
            }
        }
    }
}

/*
 * Edits one button entry of a custom UI screen in a modal dialog. Either constructor fills
 * SourceData with a fresh button item or a deep copy of the one passed in, and InitControl loads
 * it into the controls. The radio handlers then switch which input of each pair is enabled. The
 * click-event button edits SourceData.EventList through ExecuteEventWindow, and the confirm button
 * writes the index and position back into SourceData and closes with a true result for the caller
 * to read.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RENVALOR;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// AddButtonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddButtonWindow
    {
        /// <summary>
        /// Forwarded with SearchEvent to ExecuteEventWindow each time the click-event editor opens;
        /// nothing in this class changes either field.
        /// </summary>
        public int SearchEventIndex = 99999;
        public CustomUIItem SourceData;
        public EventBase SearchEvent;
        /// <summary>
        /// 添加按钮窗口
        /// </summary>
        public AddButtonWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIItem(CustomUIItem.controlType.Button);
            InitControl();
        }
        /// <summary>
        /// 修改按钮窗口
        /// </summary>
        public AddButtonWindow(CustomUIItem item)
        {
            InitializeComponent();
            // Working on a deep copy leaves the caller's item untouched when the dialog is
            // cancelled; the edited copy is handed back through SourceData.
            SourceData = (CustomUIItem)ProjectClass.DeepCopy(item);
            InitControl();
        }
        /// <summary>
        /// Each value has two inputs, a literal one and a variable one; the input matching the
        /// stored flag gets SourceData's value and the other is set to 0.
        /// </summary>
        private void InitControl()
        {
            UseIndexRadioBtn.IsChecked = !SourceData.IsUserIndex;
            UseVarRadioBtn.IsChecked = SourceData.IsUserIndex;

            // When IsUserIndex is true the index is held by UseVarTextBtn, e.g. Index 5 shows 5
            // there and 0 in UseIndexTextBtn.
            if (SourceData.IsUserIndex == true)
            {
                UseIndexTextBtn.SetText(0);
                UseVarTextBtn.SetText(SourceData.Index);
            }
            else
            {
                UseIndexTextBtn.SetText(SourceData.Index);
                UseVarTextBtn.SetText(0);
            }
            //位置
            UseVarAsLocRadioBtn.IsChecked = SourceData.IsUserVar;
            UseLocRadioBtn.IsChecked = !SourceData.IsUserVar;

            if(SourceData.IsUserVar == true)
            {
                XUpDown.Value = 0;
                YUpDown.Value = 0;

                XTextBtn.SetText(SourceData.X);
                YTextBtn.SetText(SourceData.Y);
            }
            else
            {
                XUpDown.Value = SourceData.X;
                YUpDown.Value = SourceData.Y;
                XTextBtn.SetText(0);
                YTextBtn.SetText(0);
            }


        }
        private void ClickEventBtn_Click(object sender, RoutedEventArgs e)
        {
            ExecuteEventWindow executeEventWindow = new ExecuteEventWindow(SourceData.EventList, SearchEventIndex, SearchEvent);
            executeEventWindow.ShowInTaskbar = false;
            executeEventWindow.Owner = this;
            var dialogResult = executeEventWindow.ShowDialog();
            // Only a true result replaces the list with the editor's SourceEventList; otherwise
            // the current list is kept.
            if (dialogResult == true)
            {
                SourceData.EventList = executeEventWindow.SourceEventList;
            }
            // A non-empty list puts its count in brackets after the caption, e.g. three events
            // give the caption plus "(3)"; a null or empty list shows the bare caption.
            if (SourceData.EventList != null && SourceData.EventList.Count > 0)
            {
                ClickEventBtn.Content = LangClass.GetResourceByKey("CUSTOMUI_CLICKEVENT") + "(" + SourceData.EventList.Count + ")";
            }
            else
            {
                ClickEventBtn.Content = LangClass.GetResourceByKey("CUSTOMUI_CLICKEVENT");
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            //属性
            //如果索引是复选框是否被选中，代表索引是否是变量
            SourceData.IsUserIndex = !(bool)UseIndexRadioBtn.IsChecked;

            //名称
            SourceData.Index = (SourceData.IsUserIndex == false) ? Convert.ToInt32(UseIndexTextBtn.returns[0]) : Convert.ToInt32(UseVarTextBtn.returns[0]);

            //位置复选框是否被选中，代表X值是否是变量
            SourceData.IsUserVar = !(bool)UseLocRadioBtn.IsChecked;
            //X
            SourceData.X = (SourceData.IsUserVar == false) ? (int)XUpDown.Value : Convert.ToInt32(XTextBtn.returns[0]);
            //Y
            SourceData.Y = (SourceData.IsUserVar == false) ? (int)YUpDown.Value : Convert.ToInt32(YTextBtn.returns[0]);
            // Setting DialogResult throws when the window was not opened with ShowDialog; the
            // catch then just closes it.
            try
            {
                this.DialogResult = true;
            }
            catch (Exception)
            {
                Close();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>
        /// The location radios share this body, setting each input pair's enabled state from its
        /// own radio; it returns before the window is loaded, so IsChecked changes made by
        /// InitControl during construction change nothing here.
        /// </summary>
        private void UseLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarAsLocRadioBtn.IsChecked;
        }

        private void UseLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarAsLocRadioBtn.IsChecked;
        }

        private void UseVarAsLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarAsLocRadioBtn.IsChecked;
        }

        private void UseVarAsLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (IsLoaded == false)
                return;
            XUpDown.IsEnabled = YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            XTextBtn.IsEnabled = YTextBtn.IsEnabled = (bool)UseVarAsLocRadioBtn.IsChecked;
        }

        /// <summary>
        /// Sets the localized title and the click-event caption, with the event count in brackets
        /// when the list is not empty.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("CUSTOMUI_BUTTON");
            ClickEventBtn.Content = SourceData.EventList.Count == 0 ? LangClass.GetResourceByKey("CUSTOMUI_CLICKEVENT") : LangClass.GetResourceByKey("CUSTOMUI_CLICKEVENT") + "(" + SourceData.EventList.Count + ")";
        }

        /// <summary>
        /// Unlike the location handlers, the index handlers have no IsLoaded guard, so they also
        /// react to IsChecked changes made in InitControl.
        /// </summary>
        private void UseIndexRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            UseIndexTextBtn.IsEnabled = true;
            UseVarTextBtn.IsEnabled = false;

        }

        private void UseIndexRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            UseIndexTextBtn.IsEnabled = false;
            UseVarTextBtn.IsEnabled = true;
        }

        private void UseVarRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            UseIndexTextBtn.IsEnabled = false;
            UseVarTextBtn.IsEnabled = true;
        }

        private void UseVarRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            UseIndexTextBtn.IsEnabled = true;
            UseVarTextBtn.IsEnabled = false;
        }
    }
}

/*
 * Edits a VarBar-type CustomUIItem: two image paths, a maximum value, an index and a position.
 * Constructors create or deep-copy SourceData, and InitControl fills the controls. The image paths
 * are stored on the text buttons with a Graphics\\Other\\ prefix. SureBtn_Click refuses to commit
 * while either image path is empty. Otherwise it converts both paths with FileClass.GetSubFileName
 * against the project path and writes every field. All four radio handlers share one body that
 * recomputes the enabled state of both position sources from both radio buttons.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.MessageBox;
using RENVALOR;
using System;
using System.Windows;
namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// AddVarBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVarBarWindow : BaseWindow
    {
        /// <summary>
        /// 本次编辑的数据
        /// </summary>
        public CustomUIItem SourceData;
        /// <summary>
        /// Starts from a fresh VarBar item. InitControl must follow InitializeComponent because it
        /// writes to the XAML controls.
        /// </summary>
        public AddVarBarWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIItem(CustomUIItem.controlType.VarBar);
            InitControl();
        }
        /// <summary>
        /// Edits the result of ProjectClass.DeepCopy. The caller reads SourceData back after a true
        /// DialogResult.
        /// </summary>
        public AddVarBarWindow(CustomUIItem item)
        {
            InitializeComponent();
            SourceData = (CustomUIItem)Root.ProjectClass.DeepCopy(item);
            InitControl();
        }

        private void InitControl()
        {
            // returns[0] holds the full path that SureBtn_Click checks and converts. An empty
            // ImagePath1 stays empty instead of becoming just the prefix. For example, a.png
            // becomes Graphics\\Other\\a.png.
            BackImageTextBtn.returns = new string[] { string.IsNullOrEmpty(SourceData.ImagePath1) ? "" : "Graphics\\Other\\"+SourceData.ImagePath1,"" };
            // The displayed text always gets the Other\\ prefix, even when no image is set.
            BackImageTextBtn.SetText("Other\\" + SourceData.ImagePath1);

            ScrollImageTextBtn.returns = new string[] { string.IsNullOrEmpty(SourceData.ImagePath2) ? "" : "Graphics\\Other\\"+SourceData.ImagePath2,"" };
            ScrollImageTextBtn.SetText("Other\\" + SourceData.ImagePath2);

            // The maximum and the index are shown on text buttons whose returns[0] is parsed back
            // in SureBtn_Click.
            MaxTextBtn.SetText(this.SourceData.MaxVar);

            RelativeTextBtn.SetText(this.SourceData.Index);

            // Exactly one radio button starts checked, mirroring IsUserVar. Their handlers skip
            // this call because the window is not loaded yet.
            this.UseLocRadioBtn.IsChecked = !this.SourceData.IsUserVar;
            this.UseVarLocRadioBtn.IsChecked = this.SourceData.IsUserVar;

            // Only the active source gets the stored coordinates, and the other is zeroed.
            if (SourceData.IsUserVar)
            {
                this.XUpDown.Value = 0;
                this.YUpDown.Value = 0;
                this.XTextBtn.SetText(this.SourceData.X);
                this.YTextBtn.SetText(this.SourceData.Y);
            }
            else
            {
                this.XUpDown.Value = this.SourceData.X;
                this.YUpDown.Value = this.SourceData.Y;
                this.XTextBtn.SetText(0);
                this.YTextBtn.SetText(0);
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both image paths are required. A localized OK message is shown, and the method
            // returns before anything in SourceData has been changed, so the dialog stays open.
            if(string.IsNullOrEmpty(BackImageTextBtn.returns[0]) || string.IsNullOrEmpty(ScrollImageTextBtn.returns[0]))
            {
                MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"),
                                                    LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                                                    LangClass.GetResourceByKey("CUSTOMUI_SHEZHISHUZHITIAOHUOGUNDONGTU"),
                                                    MELSARELMessageBoxButtons.OK);
                msg.ShowDialog();
                return;
            }
            // The stored paths come from returns[0], with GlobalTempVar.ProjectPath passed to
            // GetSubFileName.
            this.SourceData.ImagePath1 = FileClass.GetSubFileName(BackImageTextBtn.returns[0], GlobalTempVar.ProjectPath);
            this.SourceData.ImagePath2 = FileClass.GetSubFileName(ScrollImageTextBtn.returns[0], GlobalTempVar.ProjectPath);
            
            // Convert.ToInt32 gives 0 for null and throws FormatException for non-numeric text.
            // Any fields written before a throw stay changed in SourceData.
            this.SourceData.MaxVar = Convert.ToInt32(MaxTextBtn.returns[0]);
            this.SourceData.Index = Convert.ToInt32(RelativeTextBtn.returns[0]);
            
            // IsUserVar is true whenever the fixed-position radio button is unchecked, and it
            // chooses which source the next two lines read.
            this.SourceData.IsUserVar = !(bool)this.UseLocRadioBtn.IsChecked;
            
            this.SourceData.X = this.SourceData.IsUserVar? Convert.ToInt32(this.XTextBtn.returns[0]) : (int)this.XUpDown.Value;
            this.SourceData.Y = this.SourceData.IsUserVar ? Convert.ToInt32(this.YTextBtn.returns[0]) : (int)this.YUpDown.Value;
            // Closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        
        /// <summary>
        /// Each handler sets both pairs from the current radio states, so every event gives the
        /// same result. IsLoaded skips the events raised during InitControl.
        /// </summary>
        private void UseVarLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void UseVarLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        /// <summary>
        /// This body matches the variable handlers, so the order in which paired Checked and
        /// Unchecked events fire does not matter.
        /// </summary>
        private void UseLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void UseLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is set from localized resources after load.
            this.LblTitle = LangClass.GetResourceByKey("CUSTOMUI_VARBARCOMPONENT");
        }
    }
}

/*
 * Edits a Var-type CustomUIItem: an index, a colour, a position, and an optional image path
 * switched on by UsePicAsNumCheckBox through IsUserIndex. Constructors create or deep-copy
 * SourceData, and InitControl fills the controls. SureBtn_Click writes the values back and sets
 * DialogResult to true, while CancelBtn_Click sets it to false. The position uses two radio
 * buttons, one choosing up-downs and one choosing variable text buttons. Each handler sets fixed
 * enabled states. While the checkbox is ticked, the colour grid is disabled and the image button
 * is enabled.
 */
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using RENVALOR;
using AvgMaker_Editor_WPF.FloatControl;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// AddVarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVarWindow : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// 本次编辑的数据
        /// </summary>
        public CustomUIItem SourceData;
        /// <summary>
        /// Starts from a fresh Var item. InitControl needs the controls created by
        /// InitializeComponent.
        /// </summary>
        public AddVarWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIItem(CustomUIItem.controlType.Var);
            InitControl();
        }
        /// <summary>
        /// Edits the result of ProjectClass.DeepCopy, and the caller reads SourceData after a true
        /// DialogResult.
        /// </summary>
        public AddVarWindow(CustomUIItem item)
        {
            InitializeComponent();
            SourceData = (CustomUIItem)Root.ProjectClass.DeepCopy(item);
            InitControl();
        }
        private void InitControl()
        {
            ColorGrid.Background = SourceData.Color.StringToColor();
            this.StringTextButton.SetText(this.SourceData.Index);

            // Exactly one radio button starts checked. Their handlers return early because the
            // window is not loaded yet.
            this.UseLocRadioBtn.IsChecked = !this.SourceData.IsUserVar;
            this.UseVarLocRadioBtn.IsChecked = this.SourceData.IsUserVar;

            // Only the active source gets the stored coordinates, and the other is zeroed. For
            // example, IsUserVar false with X=5 puts 5 in XUpDown and 0 on XTextBtn.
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

            this.UsePicAsNumCheckBox.IsChecked = this.SourceData.IsUserIndex;
            // Colour picking is unavailable while an image path is in use.
            this.ColorGrid.IsEnabled = !this.SourceData.IsUserIndex;
            
            // The image button is only filled when IsUserIndex is set; otherwise it is left as it
            // is.
            if(this.SourceData.IsUserIndex)
            {
                // ImagePath1 is stored without the Graphics\\Other\\ prefix, so the prefix is
                // added back for display.
                this.StringTextButton_Copy.SetText("Graphics\\Other\\" + this.SourceData.ImagePath1, false);
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 gives 0 for null and throws FormatException for non-numeric text,
            // which leaves DialogResult unset.
            this.SourceData.Index = Convert.ToInt32(this.StringTextButton.returns[0]);
            this.SourceData.Color = ((SolidColorBrush)ColorGrid.Background).Color.ColorToString();
            // IsUserVar is true whenever the fixed-position radio button is unchecked, and it
            // picks the source for X and Y.
            this.SourceData.IsUserVar = !(bool)this.UseLocRadioBtn.IsChecked;

            this.SourceData.X = this.SourceData.IsUserVar ? Convert.ToInt32(this.XTextBtn.returns[0]) : (int)this.XUpDown.Value;
            this.SourceData.Y = this.SourceData.IsUserVar ? Convert.ToInt32(this.YTextBtn.returns[0]) : (int)this.YUpDown.Value;

            // IsChecked.Value throws InvalidOperationException if the checkbox is in its null,
            // indeterminate state.
            this.SourceData.IsUserIndex = UsePicAsNumCheckBox.IsChecked.Value;
            // ImagePath1 is only overwritten when the checkbox is ticked. Unticking keeps the old
            // path in SourceData.
            if (this.SourceData.IsUserIndex)
            {
                // The path is read from TextEX rather than returns[0] and converted against the
                // project path.
                this.SourceData.ImagePath1 = FileClass.GetSubFileName(StringTextButton_Copy.TextEX, GlobalTempVar.ProjectPath);
            }

            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left click opens the modal picker. The result is rebuilt from RGB, so the
            // colour is fully opaque.
            if (e.ChangedButton != MouseButton.Left) return;
            ColorSelectorWindow window = new ColorSelectorWindow(true);
            window.ShowDialog();
            if (window.isOk)
            {
                Color selectedColor = System.Windows.Media.Color.FromRgb(window.returnColor.R, window.returnColor.G, window.returnColor.B);
                this.ColorGrid.Background = new SolidColorBrush(selectedColor);
            }
        }

        /// <summary>
        /// Enables the image button. ColorGrid ends up disabled, because the final assignment
        /// overrides the computed value.
        /// </summary>
        private void UsePicAsNumCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.ColorGrid.IsEnabled = !this.UsePicAsNumCheckBox.IsChecked.Value;
            this.StringTextButton_Copy.IsEnabled = this.UsePicAsNumCheckBox.IsChecked.Value;
            this.ColorGrid.IsEnabled = false;
        }

        /// <summary>
        /// Disables the image button. ColorGrid ends up enabled, because the final assignment
        /// overrides the computed value.
        /// </summary>
        private void UsePicAsNumCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.ColorGrid.IsEnabled = !this.UsePicAsNumCheckBox.IsChecked.Value;
            this.StringTextButton_Copy.IsEnabled = this.UsePicAsNumCheckBox.IsChecked.Value;
            this.ColorGrid.IsEnabled = true;
        }
        /// <summary>
        /// Fixed coordinates enable the up-downs and disable the variable text buttons. The
        /// IsLoaded guard skips events raised by InitControl.
        /// </summary>
        private void UseLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = true;
            this.YTextBtn.IsEnabled = this.XTextBtn.IsEnabled = false;
        }

        /// <summary>
        /// Leaving fixed coordinates gives the opposite states.
        /// </summary>
        private void UseLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = false;
            this.YTextBtn.IsEnabled = this.XTextBtn.IsEnabled = true;
        }

        /// <summary>
        /// Choosing variables enables the text buttons and disables the up-downs, which matches
        /// UseLocRadioBtn_Unchecked.
        /// </summary>
        private void UseVarLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = false;
            this.YTextBtn.IsEnabled = this.XTextBtn.IsEnabled = true;
        }

        /// <summary>
        /// This matches UseLocRadioBtn_Checked.
        /// </summary>
        private void UseVarLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = true;
            this.YTextBtn.IsEnabled = this.XTextBtn.IsEnabled = false;
        }
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title comes from localized resources after load.
            this.LblTitle = LangClass.GetResourceByKey("CUSTOMUI_VARCOMPONENT");
        }
    }
}

/*
 * Edits a String-type CustomUIItem in a modal dialog. Either constructor sets SourceData, and
 * InitControl copies its colour, index and position into the controls. SureBtn_Click reads the
 * controls back into SourceData and sets DialogResult to true. CancelBtn_Click sets it to false
 * and leaves SourceData as loaded. The position comes either from two numeric up-downs or from two
 * variable text buttons, chosen by a pair of radio buttons.
 */
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AvgMaker_Editor_WPF.FloatControl;
namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// AddStringWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddStringWindow : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// 本次编辑的数据
        /// </summary>
        public CustomUIItem SourceData;
        /// <summary>
        /// Starts from a fresh String item. InitControl has to run after InitializeComponent
        /// because it writes to the controls that XAML creates.
        /// </summary>
        public AddStringWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIItem(CustomUIItem.controlType.String);
            InitControl();
        }
        /// <summary>
        /// Loads an existing item for editing. SourceData holds the result of
        /// ProjectClass.DeepCopy, and the caller reads the edited values from SourceData after a
        /// true DialogResult.
        /// </summary>
        public AddStringWindow(CustomUIItem item)
        {
            InitializeComponent();
            SourceData = (CustomUIItem)Root.ProjectClass.DeepCopy(item);
            InitControl();
        }
        private void InitControl()
        {
            ColorGrid.Background = SourceData.Color.StringToColor();
            // SureBtn_Click parses returns[0] of this same button back into the index.
            this.StringTextButton.SetText(this.SourceData.Index);
            
            // The two buttons mirror IsUserVar. Their Checked handlers return early here because
            // the window is not loaded yet during construction.
            this.UseLocRadioBtn.IsChecked = !this.SourceData.IsUserVar;
            this.UseVarLocRadioBtn.IsChecked = this.SourceData.IsUserVar;

            // Only the chosen source gets the real values and the other is zeroed. For example,
            // IsUserVar true with X=3 and Y=7 puts 3 and 7 on the text buttons and 0 in both
            // up-downs.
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

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null string and throws FormatException for non-numeric
        /// text. If it throws, DialogResult is never set.
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SourceData.Index = Convert.ToInt32(this.StringTextButton.returns[0]);
            // The cast expects the grid background to be a SolidColorBrush, as ColorGrid_MouseDown
            // assigns.
            this.SourceData.Color = ((SolidColorBrush)ColorGrid.Background).Color.ColorToString();
            // IsUserVar is true whenever the fixed-position radio button is not checked.
            this.SourceData.IsUserVar = !(bool)this.UseLocRadioBtn.IsChecked;
            // Only the source chosen by IsUserVar is read, and the other control's value is
            // discarded.
            this.SourceData.X = this.SourceData.IsUserVar ? Convert.ToInt32(this.XTextBtn.returns[0]) : (int)this.XUpDown.Value;
            this.SourceData.Y = this.SourceData.IsUserVar ? Convert.ToInt32(this.YTextBtn.returns[0]) : (int)this.YUpDown.Value;
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal picker. Only the RGB channels are kept, so FromRgb yields a fully
            // opaque colour.
            ColorSelectorWindow window = new ColorSelectorWindow(true);
            window.ShowDialog();
            if (window.isOk)
            {
                Color selectedColor = System.Windows.Media.Color.FromRgb(window.returnColor.R, window.returnColor.G, window.returnColor.B);
                this.ColorGrid.Background = new SolidColorBrush(selectedColor);
            }
        }
        
        private void UseLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // IsLoaded skips the events that InitControl raises while setting IsChecked in the
            // constructor.
            if (!this.IsLoaded) return;
            // The up-downs are enabled only while fixed coordinates are selected.
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
        }

        private void UseLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XUpDown.IsEnabled = this.YUpDown.IsEnabled = (bool)UseLocRadioBtn.IsChecked;
        }

        private void UseVarLocRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            // The variable text buttons follow the variable radio button's checked state.
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;
        }

        private void UseVarLocRadioBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this.IsLoaded) return;
            this.XTextBtn.IsEnabled = this.YTextBtn.IsEnabled = (bool)UseVarLocRadioBtn.IsChecked;

        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is taken from localized resources once the window has loaded.
            this.LblTitle = LangClass.GetResourceByKey("CUSTOMUI_STRINGCOMPONENT");
        }
    }
}

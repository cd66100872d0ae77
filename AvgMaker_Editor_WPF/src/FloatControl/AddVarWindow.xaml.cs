using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// A variable part of a floating button: the variable whose value it shows, its colour and
    /// where it stands.
    /// </summary>
    public partial class AddVarWindow : BaseWindow
    {
        Color tempColor;
        public FloatButtonElementData SourceData;

        /// <param name="elementData">the part to edit, or null for a new one</param>
        public AddVarWindow(FloatButtonElementData elementData)
        {
            InitializeComponent();
            this.VarTextButton.FileIn = "VAR";
            if (elementData != null)
            {
                this.SourceData = (FloatButtonElementData)Root.ProjectClass.DeepCopy(elementData);
                this.ColorGrid.Background = FloatUtils.StringToColor(elementData.FontColor);
                SolidColorBrush colorBrush = this.ColorGrid.Background as SolidColorBrush;
                if (colorBrush != null)
                {
                    tempColor = colorBrush.Color;
                }
                this.XValueUpDown.Value = elementData.X;
                this.YValueUpDown.Value = elementData.Y;
            }
            else
            {
                this.SourceData = new FloatButtonElementData(FloatButtonElementData.controlType.variable_type);
            }
        }

        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ColorSelectorWindow colordialog = new ColorSelectorWindow(true);
            colordialog.ShowDialog();
            if (colordialog.isOk == true)
            {
                tempColor = Color.FromRgb(colordialog.returnColor.R, colordialog.returnColor.G, colordialog.returnColor.B);
                this.ColorGrid.Background = new SolidColorBrush(tempColor);
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SourceData.FontColor = tempColor.R.ToString() + "," + tempColor.G.ToString() + "," + tempColor.B.ToString();
            this.SourceData.X = (int)this.XValueUpDown.Value;
            this.SourceData.Y = (int)this.YValueUpDown.Value;
            this.SourceData.Type = FloatButtonElementData.controlType.variable_type;
            if (this.VarTextButton.returns != null && this.VarTextButton.returns.Length > 0)
            {
                SourceData.VarIndex = int.Parse(this.VarTextButton.returns[0]);
            }
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = LangClass.GetResourceByKey("FLOAT_VAR");
            this.VarTextButton.SetText(this.SourceData.VarIndex);
        }
    }
}

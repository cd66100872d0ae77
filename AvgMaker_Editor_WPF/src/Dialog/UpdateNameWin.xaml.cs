using System.Windows;
using System.Windows.Media;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// Changes the speaker's name and its colour ("r,g,b") of the selected texts of the easy list.
    /// The name given is "(多种姓名...)" and the colour "多种颜色" when the texts differ; they stay
    /// so until changed here, and then each text keeps its own.
    /// </summary>
    public partial class UpdateNameWin : BaseWindow
    {
        private const string MultiColor = "多种颜色";

        /// <summary>
        /// True only when OK closed the dialog.
        /// </summary>
        public bool IsOk;

        public string SetName;

        public string SetColor;

        /// <summary>
        /// The texts keep their own colours: they had several and none was chosen.
        /// </summary>
        public bool isMultiColor;

        public UpdateNameWin(string name, string color)
        {
            InitializeComponent();
            LblTitle = "姓名";
            SetName = name ?? "";
            SetColor = color ?? "";
            isMultiColor = SetColor == MultiColor;
            txtName.Text = SetName;
            ShowColor();
        }

        private void ShowColor()
        {
            if (isMultiColor)
            {
                btnColor.Content = MultiColor;
                btnColor.Background = SystemColors.ControlBrush;
            }
            else
            {
                btnColor.Content = SetColor;
                btnColor.Background = new SolidColorBrush(ColorClass.StringToColorM(SetColor));
            }
        }

        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            ColorSelectorWindow window = new ColorSelectorWindow(true);
            window.ShowDialog();
            if (window.isOk)
            {
                SetColor = window.returnColor.R + "," + window.returnColor.G + "," + window.returnColor.B;
                isMultiColor = false;
                ShowColor();
            }
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            SetName = txtName.Text;
            IsOk = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

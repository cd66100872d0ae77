/*
 * Dialog that collects two checkbox choices for an export. Yes copies both checkbox states into
 * public fields, sets IsOk and closes. No closes with IsOk left false, so callers read the fields
 * only when IsOk is true.
 */
using System.Windows;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// ChooseOutTextType.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseOutTextType
    {
        public bool IsOk;
        public bool chooseType;

        public bool emotionType;

        public ChooseOutTextType()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("DIALOG_DAOCHUMOSHI");
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing to true turns both unchecked and
            // indeterminate into false.
            if (cbType.IsChecked == true)
            {
                chooseType = true;
            }
            else
            {
                chooseType = false;
            }

            if (emotion.IsChecked == true)
            {
                emotionType = true;
            }
            else
            {
                emotionType = false;
            }

            // Set only after both flags are filled, so IsOk true means both choices are valid.
            IsOk = true;
            Close();
        }
    }
}

/*
 * Dialog for entering a background music fade-out time: the confirm button copies num_Time.Value
 * into numValue and sets isOK before closing, while cancel closes with isOK still false, so isOK
 * tells whether numValue holds a chosen value.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Windows;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// BGM_FadeOut.xaml 的交互逻辑
    /// </summary>
    public partial class BGMFadeOut : BaseWindow
    {
        public bool isOK = false;
        public double numValue = 0;

        public BGMFadeOut()
        {
            InitializeComponent();
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_Sure_Click(object sender, RoutedEventArgs e)
        {
            isOK = true;
            numValue = num_Time.Value;
            this.Close();
        }

    }
}

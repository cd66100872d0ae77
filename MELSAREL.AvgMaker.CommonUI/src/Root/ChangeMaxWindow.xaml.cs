/*
 * Dialog for choosing a new maximum count: the caller passes the current count, shows it modally
 * and reads ChangedCount only when DialogResult is true.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// ChangeMaxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeMaxWindow : BaseWindow
    {
        public int ChangedCount = 0;
        public ChangeMaxWindow(int currentCount)
        {
            InitializeComponent();
            // Clamps the starting value into the spinner's MinValue to MaxValue range, so an
            // out-of-range count opens at the nearest bound.
            this.MaxUpDown.Value = (currentCount > this.MaxUpDown.MaxValue) ? this.MaxUpDown.MaxValue : ((currentCount < this.MaxUpDown.MinValue) ? this.MaxUpDown.MinValue : currentCount);
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // ChangedCount stays 0 unless the user confirms here.
            this.ChangedCount = (int)this.MaxUpDown.Value;
            this.DialogResult = true;
        }

        private void CnacelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.MaxUpDown.Focus();
            // The title text comes from the language resources once the window loads.
            this.LblTitle = LangClass.GetResourceByKey("__maxinum_count_title__");
        }
    }
}

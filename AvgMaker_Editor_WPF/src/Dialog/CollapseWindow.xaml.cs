/*
 * Sorts cloud project items by numeric Version2, newest first, and shows an error dialog whose
 * buttons set Exit and either close with DialogResult true or call ProjectClass.CloseProjectNew.
 */
namespace AvgMaker_Editor_WPF.Dialog
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using AvgMaker_Editor_WPF.Root;

    public class TimeCompareble : IComparer<MELSAREL.User.Cloud.ProjectItem2>
    {
        
        public int Compare(MELSAREL.User.Cloud.ProjectItem2 x, MELSAREL.User.Cloud.ProjectItem2 y)
        {
            if (x != null && y != null)
            {
                int timeX, timeY;
                // The operands are swapped, giving descending order: "5" versus "9" yields
                // 9.CompareTo(5) = 1, so "9" sorts first.
                if (int.TryParse(y.Version2, out timeX)  && int.TryParse(x.Version2, out timeY))
                {
                    return timeX.CompareTo(timeY);
                }
            }
   
                    // Nulls or non-integer Version2 compare equal.
                    return 0;
        }
    }
    /// <summary>
    /// Interaction logic for CollapseWindow.xaml
    /// </summary>
    public partial class CollapseWindow : Window
    {
        /// <summary>
        /// Only BreakOutBtn_Click sets this true.
        /// </summary>
        public bool Exit = false;
        public string  errorMessage = "";
        public CollapseWindow(string error)
        {
            InitializeComponent();
            this.errorMessage = error;
        }

        private void TryOnBtn_Click(object sender, RoutedEventArgs e)//尝试打开
        {
            Exit = false;
            // The retry path is the one that does not call CloseProjectNew.
            DialogResult = true;
            Close();
            return;

        }

        private void BreakOutBtn_Click(object sender, RoutedEventArgs e)//退出
        {
            Exit = true;
            ProjectClass.CloseProjectNew();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)//退出
        {
            Exit = false;
            ProjectClass.CloseProjectNew();
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // DragMove needs the left button held.
            if (e.ChangedButton != MouseButton.Left)
                return;
            DragMove();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the error text passed to the constructor.
            tbErrorCode.Text = errorMessage;
        }
    }
}

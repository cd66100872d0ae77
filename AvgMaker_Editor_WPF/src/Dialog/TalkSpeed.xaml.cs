/*
 * Dialog for choosing a talk speed: confirming copies the combo box's selected index into Speed
 * and sets IsOK before closing, while cancelling closes without changing either.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// TalkSpeed.xaml 的交互逻辑
    /// </summary>
    public partial class TalkSpeed : BaseWindow
    {
        /// <summary>
        /// Stays false when the window is cancelled or closed another way, so callers should check
        /// it before reading Speed.
        /// </summary>
        public bool IsOK = false;
        public int Speed;

        public TalkSpeed()
        {
            InitializeComponent();
        }

        private void btn_Sure_Click(object sender, RoutedEventArgs e)
        {
            IsOK = true;
            // Stores the zero-based position in the combo box, or -1 if nothing is selected.
            this.Speed = this.com_Speed.SelectedIndex;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

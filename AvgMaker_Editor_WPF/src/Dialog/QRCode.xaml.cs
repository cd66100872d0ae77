/*
 * A dialog window that closes itself once it loses activation and can be dragged by a left-button
 * press inside its area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// QRCode.xaml 的互動邏輯
    /// </summary>
    public partial class QRCode : Window
    {
        public QRCode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Activating any other window therefore dismisses the dialog.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.OnMouseLeftButtonDown(e);

            var position = e.GetPosition(this);

            // DragMove throws unless the left button is held, so both the button state and the
            // in-bounds position are checked first.
            if (e.LeftButton == MouseButtonState.Pressed && position.X >= 0 && position.X < this.ActualWidth && position.Y >= 0 && position.Y < this.ActualHeight)
            {
                this.DragMove();
            }
        }
    }
}

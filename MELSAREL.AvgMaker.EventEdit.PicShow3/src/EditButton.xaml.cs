/*
 * Wraps the inner MainButton in a user control and exposes its Click event as the control's own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// EditButton.xaml 的交互逻辑
    /// </summary>
    public partial class EditButton : UserControl
    {
        public EditButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers attach to MainButton itself, so the sender they receive is that inner button,
        /// not this control.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                MainButton.Click += value;
            }
            remove
            {
                MainButton.Click -= value;
            }
        }
    }
}

/*
 * A user control whose Click event forwards handlers to its inner MainButton.
 */
using System.Windows;
using System.Windows.Controls;
using JalsaRia;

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
        /// Handlers are attached to MainButton rather than stored here, so the sender they receive
        /// is that inner button.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                this.MainButton.Click += value;
            }
            remove
            {
                this.MainButton.Click -= value;
            }
        }
    }
}

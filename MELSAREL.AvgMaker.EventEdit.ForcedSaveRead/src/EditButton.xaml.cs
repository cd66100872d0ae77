/*
 * A reusable edit button control that forwards its Click event subscriptions to the inner
 * MainButton.
 */
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.EventEdit.ForcedSaveRead
{
    /// <summary>
    /// EditButton.xaml 的交互逻辑
    /// </summary>
    public partial class EditButton : UserControl
    {
        /// <summary>
        /// Handlers are attached directly to MainButton, so sender is the inner button.
        /// </summary>
        public event System.Windows.RoutedEventHandler Click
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
        public EditButton()
        {
            InitializeComponent();
        }
    }
}

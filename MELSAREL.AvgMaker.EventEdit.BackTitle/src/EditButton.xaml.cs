/*
 * Wraps the XAML button MainButton and exposes its Click as this control's own event.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.EventEdit.BackTitle
{
    /// <summary>
    /// EditButton.xaml 的交互逻辑
    /// </summary>
    public partial class EditButton
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers are attached to MainButton itself, so the sender they receive is that inner
        /// Button, which the editor casts to Button.
        /// </summary>
        public event System.Windows.RoutedEventHandler Click
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                MainButton.Click += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                MainButton.Click -= value;
            }
        }
    }
}

/*
 * Forwards this control's Click event to its inner MainButton, so subscribers get that button's
 * clicks directly.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    public partial class EditButton : UserControl
    {
        public event RoutedEventHandler Click
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Handlers are attached to MainButton, so the sender they receive is that button
                // rather than this EditButton.
                this.MainButton.Click += value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                this.MainButton.Click -= value;
            }
        }
    }
}

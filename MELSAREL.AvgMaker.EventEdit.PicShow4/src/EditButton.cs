/*
 * Exposes the inner MainButton's clicks as this control's own Click event.
 */
using System.Windows;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public partial class EditButton
    {
        public EditButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers attach to MainButton itself, so their sender is that button rather than this
        /// control.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add => this.MainButton.Click += value;
            remove => this.MainButton.Click -= value;
        }
    }
}

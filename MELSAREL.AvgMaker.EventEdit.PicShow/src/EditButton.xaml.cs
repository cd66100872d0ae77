/*
 * User control wrapping one inner button and exposing that button's clicks as its own event.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public partial class EditButton : UserControl
    {
        public EditButton()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handlers subscribe straight to MainButton, so they receive it as sender.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { MainButton.Click += value; }
            remove { MainButton.Click -= value; }
        }
    }
}

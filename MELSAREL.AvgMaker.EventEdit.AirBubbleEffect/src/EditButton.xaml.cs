/*
 * A user control that wraps one button and exposes that button's Click as its own event.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using BrineLin;

namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect
{
    /// <summary>
    /// Interaction logic for EditButton.xaml
    /// </summary>
    public partial class EditButton : System.Windows.Controls.UserControl
    {
        public EditButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding and removing go straight to MainButton.Click, so the same delegate must be passed
        /// to remove a handler.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { MainButton.Click += value; }
            remove { MainButton.Click -= value; }
        }
    }
}

/*
 * A user control whose Click event forwards every subscription to its inner MainButton, so callers
 * handle that button's clicks through this control.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI.CommonControl;
using MELSAREL.AvgMaker.CommonUI.CommonWindow;
using MELSAREL.MessageBox;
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

        public new event RoutedEventHandler Click
        {
            // Handlers are attached to MainButton itself, so the sender they receive is
            // MainButton, not this control.
            add { MainButton.Click += value; }
            remove { MainButton.Click -= value; }
        }
    }
}

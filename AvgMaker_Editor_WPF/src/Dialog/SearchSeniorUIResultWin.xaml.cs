/*
 * Shows senior-UI search results in a grid. The jump button or a double-click opens a
 * SeniorUIMainWindow at the selected result. Only one such window is open at a time: GoToEvent
 * keeps it in a field, and the window's Closed handler clears that field. The window is resized by
 * dragging a named resize handle, which sends a Win32 system sizing command to the window handle
 * captured on SourceInitialized.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using AvgMaker_Editor_WPF.CustomUI;
using static AvgMaker_Editor_WPF.Dialog.SearchWin;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog
{
    public partial class SearchSeniorUIResultWin : BaseWindow
    {
        /// <summary>
        /// Each member's value is added to the Win32 SC_SIZE command in ResizeWindow to choose the
        /// corner being dragged. Member names must match the resize handle names once the "Resize"
        /// prefix is removed.
        /// </summary>
        private enum ResizeDirection
        {
            BottomRight = 8,
        }

        private Window appParent;
        private SeniorUIMainWindow seniorUIMainWindow;
        /// <summary>
        /// Cursor shown over each resize handle, keyed by direction; ResizePressed throws
        /// KeyNotFoundException for a direction missing from this map.
        /// </summary>
        private Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>()
        {
            {ResizeDirection.BottomRight,Cursors.SizeNWSE}
        };

        public SearchSeniorUIResultWin(List<ItemSeniorUIResult> list,Window parent)
        {
            this.InitializeComponent();
            appParent = parent;

            this.Height = 400;
            this.Width = 600;
            // With a null list the constructor stops here, so the grid stays empty and neither the
            // HwndSource capture nor the mouse-move handler is attached.
            if (list == null)
                return;

            this.dgResult.ItemsSource = list;
            // Preselecting the first row lets the jump button work before the user clicks a row.
            this.dgResult.SelectedIndex = 0;
            lblName.Content = list.Count.ToString() ?? "";
            // The HwndSource exists only after the native window is created, so its handle is
            // captured here for SendMessage in ResizeWindow.
            this.SourceInitialized += (sender, e) => _HwndSource = (PresentationSource.FromVisual((Visual)sender) as HwndSource);
            this.MouseMove += Window_MouseMove;
        }

        private void btnJump_Click(object sender, RoutedEventArgs e)
        {
            GoToEvent();
        }

        private void SeniorUIMainWindow_Closed(object sender, System.EventArgs e)
        {
            this.seniorUIMainWindow = null;
        }
        
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing this window also closes the window passed in as parent.
            if (appParent != null)
                appParent.Close();
            this.Close();
        }

        private void dgResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GoToEvent();
        }
        
        public void GoToEvent()
        {
            if (dgResult.SelectedItem == null || dgResult.Items.Count <= 0)
                return;
            // A viewer is already open; it must be closed, which nulls the field, before another
            // result can be opened.
            if (seniorUIMainWindow != null)
                return;
            ItemSeniorUIResult res = (ItemSeniorUIResult)dgResult.SelectedItem;

            seniorUIMainWindow = new SeniorUIMainWindow(GlobalObject.GlobalTempVar.Pdata.System.CUIList, this);
            seniorUIMainWindow.Closed += new EventHandler(this.SeniorUIMainWindow_Closed);
            seniorUIMainWindow.ShowInTaskbar = false;
            seniorUIMainWindow.Owner = this;
            seniorUIMainWindow.Show();
            this.seniorUIMainWindow.ShowWindow(res, res.IndexStr, res.ItemIndex, res.Index);
        }

        private void ResizePressed(object sender, MouseEventArgs e)
        {
            FrameworkElement resizeWidget = sender as FrameworkElement;
            // Example: a handle named "ResizeBottomRight" becomes "BottomRight", which parses to
            // 8; a name matching no member makes Enum.Parse throw.
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection),
                resizeWidget.Name.Replace("Resize", ""));
            this.Cursor = cursors[direction];
            // The cursor changes on every pointer event, but the resize starts only while the left
            // button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(direction);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // While the left button is held, the cursor is left as it is so a resize keeps its
            // sizing cursor; otherwise any element not named as a resize handle restores the
            // arrow.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement item = e.OriginalSource as FrameworkElement;
                if (item != null && !item.Name.Contains("Resize"))
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is the Win32 SC_SIZE system command, and adding the direction selects the
            // corner: 61440 + 8 = 61448 makes Windows run its own resize loop from the
            // bottom-right.
            SendMessage(_HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        #region SendMessage

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private const int WM_SYSCOMMAND = 0x112;
        private HwndSource _HwndSource;

        #endregion

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title text is read from the language resources once the window has loaded.
            LblTitle = LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_SEARCHING_RESULTS");
        }
    }
}

/*
 * Lists search results in a resizable grid and hands the selected result to the owner through the
 * UpdateResult delegate. A double-click or the jump button both go through GoToEvent. The close
 * button also closes the parent window. Resizing from the bottom-right grip gets the native window
 * handle once the source is initialized, and then sends a WM_SYSCOMMAND message to that window.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using AvgMaker_Editor_WPF.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// SearchResultWin.xaml 的交互逻辑
    /// </summary>
    public partial class SearchResultWin : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        public delegate void DelegateResult(int mIndex, int mId, int eIndex,int easyI, EventBase eC);
        /// <summary>
        /// The owner must assign this before a jump, because GoToEvent calls it without a null
        /// check.
        /// </summary>
        public DelegateResult UpdateResult;
        private List<SearchWin.ItemResult> ResultList;
        private Window appParent;
        #region 进行拉伸
        enum ResizeDirection
        {
            /// <summary>
            /// The member name must match a control's name after "Resize" is removed, and the value
            /// is added to the system command in ResizeWindow.
            /// </summary>
            BottomRight = 8
        }
        private const int WM_SYSCOMMAND = 0x112;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        private HwndSource _HwndSource;
        Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>() {
            {ResizeDirection.BottomRight, Cursors.SizeNWSE}
        };
        #endregion
        /// <param name="list"></param>
        public SearchResultWin(List<SearchWin.ItemResult> list, Window parent)
        {
            InitializeComponent();
            appParent = parent;
            this.Height = 400;
            this.Width = 600;
            // A null list returns before the grid is filled and before the handle and mouse-move
            // handlers are attached.
            if (list == null)
                return;
            ResultList = list;
            dgResult.ItemsSource = ResultList;
            dgResult.SelectedIndex = 0;//默认第一条
            // The label shows the number of results, for example "12".
            lblName.Content = (list.Count.ToString()) ?? "";

            this.SourceInitialized += (sender, e) =>
            {
                // The native handle exists only after SourceInitialized, so ResizeWindow depends
                // on this having run.
                this._HwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            };
            //鼠标移动触发
            this.MouseMove += new MouseEventHandler(Window_MouseMove);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (appParent != null)
            {
                // The parent is closed first, then this window.
                appParent.Close();
            }
            this.Close();
        }
        /// <summary>
        /// 跳转
        /// </summary>
        private void btnJump_Click(object sender, RoutedEventArgs e)
        {
            GoToEvent();
        }

        public void GoToEvent()
        {
            // Nothing happens when no row is selected or the grid is empty.
            if (dgResult.SelectedItem == null || dgResult.Items.Count <= 0)
                return;
            SearchWin.ItemResult difSt = (SearchWin.ItemResult)dgResult.SelectedItem;
            int mIndex = difSt.MapIndex;
            int mapId = difSt.MapId;
            int eIndex = difSt.Index;
            int easyIndex = difSt.ItemIndex;
            // The map index, map id, event index, item index and event come from the selected row,
            // in the delegate's order.
            UpdateResult(mIndex, mapId, eIndex,easyIndex, difSt.EventBase);
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GoToEvent();
        }

        private void ResizePressed(object sender, MouseEventArgs e)
        {
            FrameworkElement ctrl = sender as FrameworkElement;
            // The direction comes from the grip's name: "ResizeBottomRight" becomes "BottomRight",
            // value 8; any name that is not a member makes Enum.Parse throw.
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), ctrl.Name.Replace("Resize", ""));
            this.Cursor = cursors[direction];
            // The cursor changes on hover, but the resize starts only while the left button is
            // held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(direction);
            }
        }
        /// <summary>
        /// 加载语言
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is set when the window loads, taken from the language resources.
            LblTitle = LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_SEARCHING_RESULTS");//搜索结果
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside a drag, moving over any named element that is not a grip restores the arrow,
            // undoing the cursor set by ResizePressed.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement ctrl = e.OriginalSource as FrameworkElement;
                if (ctrl != null && !ctrl.Name.Contains("Resize"))
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }
        private void ResizeWindow(ResizeDirection direction)
        {
            // For BottomRight, wParam is 61440 + 8 = 61448; this needs _HwndSource from
            // SourceInitialized.
            SendMessage(_HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
    }
}

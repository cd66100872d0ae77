/*
 * An editor dialog for placing a game's talk window and its name and face elements using numeric
 * boxes. Each change is passed to a picture-setting object, which moves or resizes the drawn
 * element. The dialog reads its data through the GetTalkData and GetSetPic delegate fields, and
 * each handler calls them again to get current objects. The owner must assign both before the
 * window loads, because every handler that runs after loading calls them. OK and cancel hide the
 * window rather than close it, and closing also only hides it when IsRealClose is false.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// DialogSet.xaml 的交互逻辑
    /// </summary>
    public partial class DialogSet : BaseWindow
    {
        /// <summary>
        /// While false, closing the window only hides it, so that it can be shown again.
        /// </summary>
        public bool IsRealClose = true;

        /// <summary>
        /// Cancelling the close and hiding keeps this window instance and its control values for
        /// reuse; base.OnClosing still runs in both cases.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!IsRealClose)
            {
                e.Cancel = true;
                Visibility = Visibility.Hidden;
            }
            base.OnClosing(e);
        }

        public DialogSet()
        {
            InitializeComponent();
            // The screen size bounds the position and size boxes, so with a 1280x720 screen no X
            // or width box accepts more than 1280. The container constructor below does not set
            // these maxima.
            int ScreenW = GlobalTempVar.Pdata.Screen_hash.Width;
            int ScreenH = GlobalTempVar.Pdata.Screen_hash.Height;
            nudDDialogX.MaxValue = ScreenW;
            nudDDialogY.MaxValue = ScreenH;
            nudWDialogX.MaxValue = ScreenW;
            nudWDialogY.MaxValue = ScreenH;
            nudWRectW.MaxValue = ScreenW;
            nudWRectH.MaxValue = ScreenH;
        }

        /// <summary>
        /// 父容器 <br/>
        /// parent container
        /// </summary>
        public UCPicDrawContainer ParentContainer { get; set; }

        /// <summary>
        /// 构造函数 <br/>
        /// constructor
        /// </summary>
        /// <param name="container">父容器[parent container]</param>
        public DialogSet(UCPicDrawContainer container)
        {
            // Unlike the parameterless constructor, this one leaves the numeric box maxima at
            // their XAML values and only records the container.
            InitializeComponent();
            this.ParentContainer = container;
        }

// ReSharper disable InconsistentNaming

        private void nudDDialogX_ValueChanged(object sender, EventArgs e)
        {
            // Value changes raised before the window has loaded, such as those from initial XAML
            // values, are ignored, so the delegates need not be set until load.
            if (!IsLoaded)
                return;
            // An in-range value is applied to the picture. An out-of-range one is replaced by the
            // nearest bound and not applied here, so with MaxValue 1280 an entry of 1500 becomes
            // 1280.
            if (nudDDialogX.Value >= nudDDialogX.MinValue && nudDDialogX.Value <= nudDDialogX.MaxValue)
            {
                // The D-prefixed dialog and face handlers set IsCanMoveGroup to true, while the
                // W-prefixed handlers set it to false before applying their value.
                GetSetPic().IsCanMoveGroup = true;
                // The first bool is true in every X handler and false in every Y handler. The talk
                // window's current X and Y are passed as the reference point in every position
                // call.
                GetSetPic().ChangeXYByNudDialog(nudDDialogX, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), true, true, false);
            }
            else if (nudDDialogX.Value < nudDDialogX.MinValue)
            {
                nudDDialogX.Value = nudDDialogX.MinValue;
            }
            else
            {
                nudDDialogX.Value = nudDDialogX.MaxValue;
            }
        }

        private void nudDDialogY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            if (nudDDialogY.Value >= nudDDialogY.MinValue && nudDDialogY.Value <= nudDDialogY.MaxValue)
            {
                GetSetPic().IsCanMoveGroup = true;
                GetSetPic().ChangeXYByNudDialog(nudDDialogY, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), false, true, false);
            }
            else if (nudDDialogY.Value < nudDDialogY.MinValue)
            {
                nudDDialogY.Value = nudDDialogY.MinValue;
            }
            else
            {
                nudDDialogY.Value = nudDDialogY.MaxValue;
            }
        }

        private void nudDNameX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            // Reads the centering checkbox, treating an indeterminate (null) state as unchecked,
            // and sets IsCanMoveGroup from it.
            GetSetPic().IsCanMoveGroup = cbNameCenter.IsChecked != null && cbNameCenter.IsChecked.Value;
            GetSetPic().ChangeXYByNudDialog(nudDNameX, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), true, true, false);
        }

        private void nudDNameY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            GetSetPic().IsCanMoveGroup = cbNameCenter.IsChecked != null && cbNameCenter.IsChecked.Value;
            GetSetPic().ChangeXYByNudDialog(nudDNameY, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), false, true, false);
        }

        private void nudDFaceX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            GetSetPic().IsCanMoveGroup = true;
            GetSetPic().ChangeXYByNudDialog(nudDFaceX, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), true, true, false);
        }

        private void nudDFaceY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            GetSetPic().IsCanMoveGroup = true;
            GetSetPic().ChangeXYByNudDialog(nudDFaceY, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), false, true, false);
        }

        /// <summary>
        /// The window position handlers are the only position calls that pass true as the last
        /// argument.
        /// </summary>
        private void nudWDialogX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            if (nudWDialogX.Value >= nudWDialogX.MinValue && nudWDialogX.Value <= nudWDialogX.MaxValue)
            {
                GetSetPic().IsCanMoveGroup = false;
                GetSetPic().ChangeXYByNudDialog(nudWDialogX, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), true, true, true);
            }
            else if (nudWDialogX.Value < nudWDialogX.MinValue)
            {
                nudWDialogX.Value = nudWDialogX.MinValue;
            }
            else
            {
                nudWDialogX.Value = nudWDialogX.MaxValue;
            }
        }

        private void nudWDialogY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            if (nudWDialogY.Value >= nudWDialogY.MinValue && nudWDialogY.Value <= nudWDialogY.MaxValue)
            {
                GetSetPic().IsCanMoveGroup = false;
                GetSetPic().ChangeXYByNudDialog(nudWDialogY, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), false, true, true);
            }
            else if (nudWDialogY.Value < nudWDialogY.MinValue)
            {
                nudWDialogY.Value = nudWDialogY.MinValue;
            }
            else
            {
                nudWDialogY.Value = nudWDialogY.MaxValue;
            }
        }

        /// <summary>
        /// Width and height go through ChangeWHByNud, where the first bool is true for width and
        /// false for height, and use the same clamping pattern as the position boxes.
        /// </summary>
        private void nudWRectW_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            if (nudWRectW.Value >= nudWRectW.MinValue && nudWRectW.Value <= nudWRectW.MaxValue)
            {
                GetSetPic().IsCanMoveGroup = false;
                GetSetPic().ChangeWHByNud(nudWRectW, true, true, true);
            }
            else if (nudWRectW.Value < nudWRectW.MinValue)
            {
                nudWRectW.Value = nudWRectW.MinValue;
            }
            else
            {
                nudWRectW.Value = nudWRectW.MaxValue;
            }
        }

        private void nudWRectH_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            if (nudWRectH.Value >= nudWRectH.MinValue && nudWRectH.Value <= nudWRectH.MaxValue)
            {
                GetSetPic().IsCanMoveGroup = false;
                GetSetPic().ChangeWHByNud(nudWRectH, false, true, true);
            }
            else if (nudWRectH.Value < nudWRectH.MinValue)
            {
                nudWRectH.Value = nudWRectH.MinValue;
            }
            else
            {
                nudWRectH.Value = nudWRectH.MaxValue;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK only hides the window and raises no event; changes were already applied as each
            // box changed.
            if (this != null) this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 取消按钮单击 <br/>
        /// cancel button click
        /// </summary>
        public event Click_CancelButtton click_CancleButton;

        /// <summary>
        /// 取消按钮单击事件<br/>
        /// cancel button click event
        /// </summary>
        /// <param name="sender">事件源[event source]</param>
        /// <param name="e">路由参数[routine parameter]</param>
        private void btnQuXiao_Click(object sender, RoutedEventArgs e)
        {
            if (this != null) this.Visibility = Visibility.Hidden;
            // Listeners run after the window is hidden; nothing is raised if no handler is
            // subscribed.
            click_CancleButton?.Invoke();
        }

        #region cbNameCenter_Checked,cbNameCenter_Unchecked

        private void cbNameCenter_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;
            // With the box checked this passes true, so the name is centred and the manual name
            // boxes are disabled.
            SetNameCenter(cbNameCenter.IsChecked.Value);
        }
        private void cbNameCenter_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;
            // SetNameCenter(false) does not redraw the name, so the stored manual name X and Y are
            // applied again to move it off the centred position.
            SetNameCenter(cbNameCenter.IsChecked.Value);
            GetSetPic().IsCanMoveGroup = false;
            nudWNameX_ValueChanged(null, null);
            nudWNameY_ValueChanged(null, null);
        }

        #endregion

        #region SetNameCenter

        /// <summary>
        /// Writes the centering flag into the talk data, so it is saved state and not just UI
        /// state. While centred, the manual name boxes are disabled.
        /// </summary>
        private void SetNameCenter(bool isCenter)
        {
            GetTalkData().NameWinS.IsCenter = isCenter;
            nudWNameX.IsEnabled = !isCenter;
            nudWNameY.IsEnabled = !isCenter;
            // 这里要尝试重绘一次,如果居中则重绘为居中显示 / here try re-draw once. if is center then re-draw to center draw
            if (isCenter)
            {
                // Only the centred case redraws here; the uncentred case relies on the caller to
                // reapply the manual coordinates.
                GetSetPic().ChangeNameStrCenter();
            }
        }

        #endregion

        #region ResetValue

        /// <summary>
        /// 重置所有数值,就是调用这些值改变的事件.只对文字数值部分做修改
        ///<br/>
        /// to reset all the values, is call these value change events. only to text part modification
        /// </summary>
        public void ResetValue()
        {
            // Reapplies only the name coordinates from the current box values. Before the window
            // has loaded, both calls return at once and nothing changes.
            nudWNameX_ValueChanged(null, null);
            nudWNameY_ValueChanged(null, null);
        }

        #endregion
        
        #region nudWNameX_ValueChanged,nudWNameY_ValueChanged

        private void nudWNameX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            // Name boxes always set IsCanMoveGroup to false, including when called from the
            // checkbox and ResetValue paths.
            GetSetPic().IsCanMoveGroup = false;
            GetSetPic().ChangeXYByNudDialog(nudWNameX, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), true, true, false);
        }

        private void nudWNameY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
                return;
            GetSetPic().IsCanMoveGroup = false;
            GetSetPic().ChangeXYByNudDialog(nudWNameY, new Point(GetTalkData().TalkWin.X, GetTalkData().TalkWin.Y), false, true, false);
        }

        #endregion

        #region BaseWindow_Loaded

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title text comes from the language resources, so it follows the editor's current
            // language.
            this.LblTitle = LangClass.GetResourceByKey("SYSGAME_DUIHUAKUANGSHEZHI");
            // 初始化名字居中选项 /  initialize name center selected sign
            cbNameCenter.IsChecked = GetTalkData().NameWinS.IsCenter;
            // Ensures the name boxes' enabled state and the centred drawing match the stored data
            // even when the checkbox value did not change.
            SetNameCenter(GetTalkData().NameWinS.IsCenter);
        }

        #endregion

// ReSharper restore InconsistentNaming

        /// <summary>
        /// 取消按钮单击代理 <br/>
        /// cancel button click delegate
        /// </summary>
        public delegate void Click_CancelButtton();

        /// <summary>
        /// 获取对话数据代理 <br/>
        /// get talk data delegate
        /// </summary>
        public delegate TalkMessageData TalkData();

        /// <summary>
        /// 获取图片设置代理 <br/>
        /// get picture set data delegate
        /// </summary>
        public delegate SystemSetPic SetPic();
        
        
        /// <summary>
        /// 获取对话数据<br/>
        /// get talk message data
        /// </summary>
        public TalkData GetTalkData;

        /// <summary>
        /// 获取图片设置数据 <br/>
        /// get picture set data
        /// </summary>
        public SetPic GetSetPic;
    }
}

/*
 * Implements a WPF dialog that applies one set of image properties to every picture in a chosen
 * layer and frame range of an animation action. The constructor keeps the result of
 * ProjectClass.DeepCopy on the action it is given. On load, and whenever a range box changes,
 * GetNeedPic picks a reference picture and SetValue fills the property boxes from it, passing
 * IsSame's result for each property to the box's ShowHideValueText. The width, height and zoom
 * boxes are linked through the loaded bitmap's pixel size, and the isChange flags keep each
 * programmatic write from re-running its own handler. OK writes the box values into every picture
 * in range, sets isOk and closes; the caller then reads setAcion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// BatchOperation.xaml 的交互逻辑
    /// </summary>
    public partial class BatchOperation : BaseWindow
    {
        /// <summary>
        /// Range bounds as 1-based numbers. Layers are stored as passed and frames are shifted by
        /// one in the constructor; BaseWindow_Loaded raises any value below 1 to 1 and copies the
        /// bounds into the four range boxes.
        /// </summary>
        private int setLayerBegion;
        private int setLayerStop;
        private int setFrameBegion;
        private int setFrameStop;
        /// <summary>
        /// The action this window reads and writes: the object returned by ProjectClass.DeepCopy in
        /// the constructor. btnOK_Click stores the batch result in it.
        /// </summary>
        public MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.ActionNew setAcion;
        /// <summary>
        /// Set to true only in btnOK_Click, after the range has been written; Cancel or any other
        /// way of closing leaves it false.
        /// </summary>
        public bool isOk = false;
        /// <summary>
        /// 图片资源
        /// </summary>
        private BitmapImage bitmap;
        /// <summary>
        /// 绑定项
        /// </summary>
        private MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf.OAFBindItem biItem;
        /// <summary>
        /// 是否初始化中
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Working size in pixels and zoom in percent of the bitmap's pixel size. They are kept as
        /// doubles, while ShowW, ShowH, ShowWZoom and ShowHZoom write them to the boxes truncated
        /// to int.
        /// </summary>
        double SetWidth = 0;
        double SetHeight = 0;
        double PicZoomW = 0;
        double PicZoomH = 0;
        /// <summary>
        /// Re-entry guards. Each Show method sets its flag while it writes its box, and the
        /// matching ValueChanged handler returns at once while the flag is set, so a derived value
        /// written back does not start another recalculation.
        /// </summary>
        public bool isChangeW = false;
        public bool isChangeWZoom = false;
        public bool isChangeH = false;
        public bool isChangeHZoom = false;


        /// <summary>
        /// Frame arguments are treated as 0-based and stored plus one, so frame index 0 becomes 1
        /// and the default -1 becomes 0, which BaseWindow_Loaded then raises to 1. Layer arguments
        /// are stored unchanged, and their default -1 is also raised to 1 on load.
        /// </summary>
        public BatchOperation(MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.ActionNew _action,
            int _setlayerb=-1,int _setlayers=-1,int _setframeb=-1,int _setframes=-1)
        {
            InitializeComponent();
            this.setLayerBegion = _setlayerb;
            this.setLayerStop = _setlayers;
            this.setFrameBegion = _setframeb + 1;
            this.setFrameStop = _setframes + 1;
            this.setAcion = (MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.ActionNew)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(_action);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "批量操作设置";
            // While isInit is true, the four range ValueChanged handlers return at once. This
            // keeps the assignments below from each triggering a separate reload; one SetValue
            // call at the end does the work instead.
            this.isInit = true;
            // Each line floors its bound at 1 (for example -1 or 0 becomes 1) and writes it to its
            // box. Values above the layer or frame count are not checked here, only in the range
            // handlers after init.
            this.nudLayerStart.Value = this.setLayerBegion = this.setLayerBegion > 0 ? this.setLayerBegion : 1;
            this.nudLayerStop.Value = this.setLayerStop = this.setLayerStop > 0 ? this.setLayerStop : 1;
            this.nudFrameStart.Value = this.setFrameBegion = this.setFrameBegion > 0 ? this.setFrameBegion : 1;
            this.nudFrameStop.Value = this.setFrameStop = this.setFrameStop > 0 ? this.setFrameStop : 1;

            var _needpic = GetNeedPic();
            SetValue(_needpic);
            this.isInit = false;
        }

        /// <summary>
        /// 设置选中首个参数默认值
        /// </summary>
        /// <param name="needpic"></param>
        private void SetValue(MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew needpic)
        {
            // Makes needpic the reference picture. Its values go into biItem and into the property
            // boxes. For every property that is not shared by the whole range, ShowHideValueText
            // receives false. When needpic is null, the boxes get neutral defaults and editing is
            // disabled.
            try
            {
                if (needpic != null)
                {
                    this.setDetails.IsEnabled = true;
                    this.btnOK.IsEnabled = true;
                    // biItem holds the reference values that IsSame compares against, so it must
                    // be filled before any IsSame call below.
                    biItem = new MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf.OAFBindItem();

                    biItem.ImageLocationX = needpic.MaterialX;
                    biItem.ImageLocationY = needpic.MaterialY;
                    // The uniform-scale flag is stored as text; only "1" after trimming counts as
                    // on.
                    biItem.IsUniformScale = needpic.IsUniformScale.ToString().Trim() == "1" ? true : false;
                    biItem.Mirrortype = needpic.MaterialMirrorType;
                    biItem.Opacity = needpic.MaterialOpacity;
                    biItem.PicShowZoomH = needpic.MaterialZoomH;
                    biItem.PicShowZoomW = needpic.MaterialZoomW;
                    biItem.RotateAngle = needpic.MaterialRotate;
                    biItem.Width = needpic.MaterialW;
                    biItem.Height = needpic.MaterialH;

                    // Each box first gets the reference value and then
                    // ShowHideValueText(IsSame(n)). The codes follow IsSame's switch: 0 X, 1 Y, 2
                    // width, 3 height, 4 zoom W, 5 zoom H, 6 opacity, 7 angle. Because these
                    // boxes' own handlers call ShowHideValueText(true), the IsSame call comes
                    // second so that it sets the final state.
                    this.nudX.Value = needpic.MaterialX;
                    this.nudX.ShowHideValueText(IsSame(0));
                    this.nudY.Value = needpic.MaterialY;
                    this.nudY.ShowHideValueText(IsSame(1));
                    this.nudW.Value = needpic.MaterialW;
                    this.nudW.ShowHideValueText(IsSame(2));
                    this.nudH.Value = needpic.MaterialH;
                    this.nudH.ShowHideValueText(IsSame(3));
                    this.nudZoomW.Value = needpic.MaterialZoomW;
                    this.nudZoomW.ShowHideValueText(IsSame(4));
                    this.nudZoomH.Value = needpic.MaterialZoomH;
                    this.nudZoomH.ShowHideValueText(IsSame(5));
                    this.nudOpacity.Value = needpic.MaterialOpacity;
                    this.nudOpacity.ShowHideValueText(IsSame(6));
                    this.nudAngle.Value = needpic.MaterialRotate;
                    this.nudAngle.ShowHideValueText(IsSame(7));
                    // The box is checked only when every picture in range has the same flag and
                    // that flag is on. The next step copies the box back into biItem, so the size
                    // and zoom handlers use the mode the box shows.
                    this.cbUniformScale.IsChecked = IsSame(9) && biItem.IsUniformScale ? true : false;
                    biItem.IsUniformScale = this.cbUniformScale.IsChecked == true ? true : false;
                    // Mirror codes are 0 none, 1 vertical, 2 horizontal, 3 both, the same mapping
                    // GetMirrorType produces. If the range holds mixed mirror types, both boxes
                    // are cleared.
                    if (IsSame(8))
                    {
                        if (needpic.MaterialMirrorType == 0)
                        {
                            this.cbHorizontalMirror.IsChecked = false;
                            this.cbVerticalMirror.IsChecked = false;
                        }
                        else if (needpic.MaterialMirrorType == 1)
                        {
                            this.cbVerticalMirror.IsChecked = true;
                            this.cbHorizontalMirror.IsChecked = false;
                        }
                        else if (needpic.MaterialMirrorType == 2)
                        {
                            this.cbVerticalMirror.IsChecked = false;
                            this.cbHorizontalMirror.IsChecked = true;
                        }
                        else if (needpic.MaterialMirrorType == 3)
                        {
                            this.cbVerticalMirror.IsChecked = true;
                            this.cbHorizontalMirror.IsChecked = true;
                        }
                    }
                    else
                    {
                        this.cbHorizontalMirror.IsChecked = false;
                        this.cbVerticalMirror.IsChecked = false;
                    }
                    // The bitmap is loaded only after all boxes are filled. The range handlers
                    // clear it before calling SetValue, so size and zoom handlers that run during
                    // the assignments above find it null and return without rescaling. From here
                    // on, its pixel size is the base for every zoom percentage.
                    this.bitmap = BrineLin.ImageClass.LoadBitmapSource(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + needpic.MaterialPath);
                    // Seeds the working size and zoom from the reference picture. The
                    // uniform-scale handlers take their width-to-height ratio from these values.
                    this.PicZoomW = needpic.MaterialZoomW;
                    this.PicZoomH = needpic.MaterialZoomH;
                    this.SetHeight = needpic.MaterialH;
                    this.SetWidth = needpic.MaterialW;
                }
                else
                {
                    // No usable reference picture: the bounds start below 1, no picture sits on
                    // those layers and frames, no image file exists, or GetNeedPic failed. The
                    // boxes get neutral values (zoom 100, opacity 255), and details and OK are
                    // disabled so nothing can be applied.
                    this.nudX.Value = 0;
                    this.nudY.Value = 0;
                    this.nudW.Value = 0;
                    this.nudH.Value = 0;
                    this.nudZoomW.Value = 100;
                    this.nudZoomH.Value = 100;
                    this.nudOpacity.Value = 255;
                    this.nudAngle.Value = 0;
                    this.cbHorizontalMirror.IsChecked = false;
                    this.cbVerticalMirror.IsChecked = false;
                    this.cbUniformScale.IsChecked = false;
                    this.setDetails.IsEnabled = false;
                    this.btnOK.IsEnabled = false;
                }

            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Any boxes already set before the failure
                // keep their values.
                BrineLin.LogClass.RuningLog("批量操作SetValue操作异常，详细信息：" + e.Message + "\r\n" + "堆栈信息：" + e.StackTrace);
                DoEvents();
            }
            // Pumps pending dispatcher work so the changed boxes are processed and redrawn before
            // the caller continues.
            DoEvents();
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when ExitFrames runs at Background priority.
        /// Queued work of higher priority, such as layout and rendering, runs first. If PushFrame
        /// throws InvalidOperationException, for example while dispatcher processing is disabled,
        /// the method just returns.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            try { Dispatcher.PushFrame(frame); }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Clearing Continue makes Dispatcher.PushFrame in DoEvents return once this callback has
        /// run.
        /// </summary>
        private object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }

        /// <summary>
        /// 获取最大层数
        /// </summary>
        /// <returns></returns>
        private int GetMaxLayerCount()
        {
            // The upper bound for both layer boxes. Layer n in the boxes matches pictures whose
            // MaterialZIndex is n-1.
            return this.setAcion.AnimationLayer.Count;
        }

        /// <summary>
        /// 获取最大帧数
        /// </summary>
        /// <returns></returns>
        private int GetMaxFrameCount()
        {
            // The upper bound for both frame boxes. Frame n in the boxes is Oaf2Frames[n-1].
            return this.setAcion.Oaf2Frames.Count;
        }

        /// <summary>
        /// 获取来自层帧范围的动画数据
        /// </summary>
        /// <returns></returns>
        private List<MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew> GetNeedPicList()
        {
            // Collects every picture in range. For each 1-based layer L from start to stop and
            // frame F from start to stop, it takes the pictures of Oaf2Frames[F-1] whose
            // MaterialZIndex is L-1. For example, layers 1 to 2 and frame 3 give the pictures in
            // Oaf2Frames[2] with z-index 0 or 1, in layer-major order. A start below 1 returns
            // null, a stop below its start gives an empty list, and an exception, such as a frame
            // past the end, is logged and returns null.
            try
            {
                if (this.nudLayerStart.Value < 1 || this.nudFrameStart.Value < 1)
                    return null;
                List<MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew> _list = new List<MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew>();
                for (int a = (int)this.nudLayerStart.Value - 1; a < (int)this.nudLayerStop.Value; a++)
                {
                    for (int c = (int)this.nudFrameStart.Value - 1; c < (int)this.nudFrameStop.Value; c++)
                    {
                        for (int d = 0; d < this.setAcion.Oaf2Frames[c].Oaf2FramesPic.Count; d++)
                        {
                            if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialZIndex == a)
                            {
                                _list.Add(this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d]);
                            }
                        }
                    }
                }
                return _list;
            }
            catch (Exception e)
            {
                BrineLin.LogClass.RuningLog("批量操作GetNeedPicList操作异常，详细信息：" + e.Message + "\r\n" + "堆栈信息：" + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 获取来自层帧范围的动画资源数据
        /// </summary>
        /// <returns></returns>
        private MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew.FramePicNew GetNeedPic()
        {
            // Walks the same layer-outer, frame-inner order as GetNeedPicList and returns the
            // first picture whose image file exists under ProjectPath\Graphics\Oafs. Pictures with
            // a missing file are skipped, so the reference can come from a later frame or layer.
            // Returns null for a start below 1, when nothing qualifies, or on an exception.
            try
            {
                if (this.nudLayerStart.Value < 1 || this.nudFrameStart.Value < 1)
                    return null;
                for (int a = (int)this.nudLayerStart.Value - 1; a < (int)this.nudLayerStop.Value; a++)
                {
                    for (int c = (int)this.nudFrameStart.Value - 1; c < (int)this.nudFrameStop.Value; c++)
                    {
                        for (int d = 0; d < this.setAcion.Oaf2Frames[c].Oaf2FramesPic.Count; d++)
                        {
                            if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialZIndex == a && System.IO.File.Exists(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialPath))
                            {
                                return this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d];
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                BrineLin.LogClass.RuningLog("批量操作GetNeedPic操作异常，详细信息：" + e.Message + "\r\n" + "堆栈信息：" + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 获取需要设置的批量翻转类型
        /// </summary>
        /// <returns></returns>
        private int GetMirrorType()
        {
            // Turns the two checkboxes into the mirror code SetValue reads: horizontal only gives
            // 2, vertical only gives 1, neither gives 0. Every other combination, including both
            // checked, falls through to 3.
            int _mirrortype = 0;
            if (this.cbHorizontalMirror.IsChecked == true && this.cbVerticalMirror.IsChecked == false)
            {
                _mirrortype = 2;
            }
            else if (this.cbHorizontalMirror.IsChecked == false && this.cbVerticalMirror.IsChecked == true)
            {
                _mirrortype = 1;
            }
            else if (this.cbHorizontalMirror.IsChecked == false && this.cbVerticalMirror.IsChecked == false)
            {
                _mirrortype = 0;
            }
            else
            {
                _mirrortype = 3;
            }
            return _mirrortype;
        }

        /// <summary>
        /// 用于判断当前类型是否是所选的所能是被批量更改的项目
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool IsSame(int type)
        {
            // Returns true when every picture in range equals biItem in the property chosen by
            // type. Codes 0 to 7 are listed in SetValue; 8 is the mirror type and 9 the
            // uniform-scale flag. It stops at the first mismatch. An empty range or an unknown
            // code gives true. A null biItem, a start below 1, or an exception gives false.
            try
            {
                if (this.biItem == null)
                    return false;
                if (this.nudLayerStart.Value < 1 || this.nudFrameStart.Value < 1)
                    return false;
                for (int a = (int)this.nudLayerStart.Value - 1; a < (int)this.nudLayerStop.Value; a++)
                {
                    for (int c = (int)this.nudFrameStart.Value - 1; c < (int)this.nudFrameStop.Value; c++)
                    {
                        for (int d = 0; d < this.setAcion.Oaf2Frames[c].Oaf2FramesPic.Count; d++)
                        {
                            if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialZIndex == a)
                            {
                                switch (type)
                                {
                                    case 0:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialX != this.biItem.ImageLocationX)
                                            return false;
                                        break;
                                    case 1:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialY != this.biItem.ImageLocationY)
                                            return false;
                                        break;
                                    case 2:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialW != this.biItem.Width)
                                            return false;
                                        break;
                                    case 3:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialH != this.biItem.Height)
                                            return false;
                                        break;
                                    case 4:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialZoomW != this.biItem.PicShowZoomW)
                                            return false;
                                        break;
                                    case 5:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialZoomH != this.biItem.PicShowZoomH)
                                            return false;
                                        break;
                                    case 6:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialOpacity != this.biItem.Opacity)
                                            return false;
                                        break;
                                    case 7:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialRotate != this.biItem.RotateAngle)
                                            return false;
                                        break;
                                    case 8:
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].MaterialMirrorType != this.biItem.Mirrortype)
                                            return false;
                                        break;
                                    case 9:
                                        // The flag is compared as text, so a picture matches only
                                        // if its trimmed value is exactly "1" when biItem's flag
                                        // is true, or "0" when it is false.
                                        if (this.setAcion.Oaf2Frames[c].Oaf2FramesPic[d].IsUniformScale.ToString().Trim() != (this.biItem.IsUniformScale ? "1" : "0"))
                                            return false;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                BrineLin.LogClass.RuningLog("批量操作IsSame操作异常，详细信息：" + e.Message + "\r\n" + "堆栈信息：" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// All four range handlers follow one pattern. They do nothing during init. A value above
        /// the layer or frame count is clamped to that count with a warning. Any other value clears
        /// the bitmap and reloads through SetValue(GetNeedPic()). Values below 1 are not clamped;
        /// GetNeedPic then returns null and SetValue disables the details.
        /// </summary>
        private void nudLayerStart_ValueChanged(object sender, EventArgs e)
        {
            if (this.isInit)
                return;
            if (this.nudLayerStart.Value > GetMaxLayerCount())
            {
                MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    "动画层数最大不能超过：" + GetMaxLayerCount().ToString(), MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);
                // The clamped value is written after the warning closes. This handler returns
                // without reloading, so the reload for the clamped value comes only through any
                // ValueChanged raised by this assignment.
                this.nudLayerStart.Value = GetMaxLayerCount();
                return;
            }
            // The bitmap is cleared before SetValue so the size and zoom handlers stay inactive
            // while the boxes are refilled; SetValue loads the new image at its end.
            this.bitmap = null;
            SetValue(GetNeedPic());
        }
        private void nudLayerStop_ValueChanged(object sender, EventArgs e)
        {
            if (this.isInit)
                return;
            if (this.nudLayerStop.Value > GetMaxLayerCount())
            {
                // Unlike the layer-start handler, this one clamps the box before showing the
                // warning.
                this.nudLayerStop.Value = GetMaxLayerCount();
                MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    "动画层数最大不能超过：" + GetMaxLayerCount().ToString(), MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);
                return;
            }
            this.bitmap = null;
            SetValue(GetNeedPic());
        }
        private void nudFrameStart_ValueChanged(object sender, EventArgs e)
        {
            if (this.isInit)
                return;
            if (this.nudFrameStart.Value > GetMaxFrameCount())
            {
                // Frame bounds are checked against the frame count, not the layer count.
                this.nudFrameStart.Value = GetMaxFrameCount();
                MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    "最大帧数不能超过：" + GetMaxFrameCount().ToString(), MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);
                return;
            }
            this.bitmap = null;
            SetValue(GetNeedPic());
        }
        private void nudFrameStop_ValueChanged(object sender, EventArgs e)
        {
            if (this.isInit)
                return;
            if (this.nudFrameStop.Value > GetMaxFrameCount())
            {
                this.nudFrameStop.Value = GetMaxFrameCount();
                MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    "最大帧数不能超过：" + GetMaxFrameCount().ToString(), MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);
                return;
            }
            this.bitmap = null;
            SetValue(GetNeedPic());
        }
        /// <summary>
        /// A change, focus or mouse capture on a property box shows its value text, which SetValue
        /// may have hidden because the range held differing values. Nothing happens before a
        /// reference item exists. The X, Y, opacity, width, height and both zoom boxes repeat this
        /// pattern.
        /// </summary>
        private void nudAngle_ValueChanged(object sender, EventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudAngle.ShowHideValueText(true);
        }

        private void nudAngle_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudAngle.ShowHideValueText(true);
        }

        private void nudAngle_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudAngle.ShowHideValueText(true);
        }

        private void nudOpacity_ValueChanged(object sender, EventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudOpacity.ShowHideValueText(true);
        }

        private void nudOpacity_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudOpacity.ShowHideValueText(true);
        }

        private void nudOpacity_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudOpacity.ShowHideValueText(true);
        }

        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudY.ShowHideValueText(true);
        }

        private void nudY_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudY.ShowHideValueText(true);
        }

        private void nudY_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudY.ShowHideValueText(true);
        }

        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudX.ShowHideValueText(true);
        }

        private void nudX_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudX.ShowHideValueText(true);
        }

        private void nudX_GotMouseCapture(object sender, MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudX.ShowHideValueText(true);
        }

        private void nudZoomH_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudZoomH.ShowHideValueText(true);
        }

        private void nudZoomH_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudZoomH.ShowHideValueText(true);
        }

        /// <summary>
        /// Reads the box as the vertical zoom in percent of the bitmap's pixel height. It returns
        /// early if there is no bitmap, no reference item, or while ShowHZoom is writing this box.
        /// In uniform mode the width follows to keep the current ratio; otherwise only the height
        /// changes.
        /// </summary>
        private void nudZoomH_ValueChanged(object sender, EventArgs e)
        {
            // Enabled before the early return, so the uniform-scale box becomes usable again even
            // when no recalculation follows.
            this.cbUniformScale.IsEnabled = true;
            if (bitmap == null || this.isChangeHZoom || this.biItem == null)
                return;
            // A zero zoom or zero height would leave no usable width-to-height ratio, so uniform
            // scaling is switched off and locked until all three are non-zero.
            if (this.nudZoomW.Value == 0 || this.nudZoomH.Value == 0 || this.nudH.Value == 0)
            {
                this.cbUniformScale.IsChecked = false;
                this.cbUniformScale.IsEnabled = false;
            }
            else
            {
                this.cbUniformScale.IsEnabled = true;
            }
            if (this.biItem.IsUniformScale == true)
            {
                // Uniform mode keeps the current ratio. Example: bitmap 200×100, size 200×100
                // (ratio 2), zoom H set to 150 gives height 150, width 300, and zoom W (1 +
                // 100/200)×100 = 150. Both branches below reduce to width ÷ pixel width × 100.
                var raw = this.SetWidth / this.SetHeight;
                this.PicZoomH = this.nudZoomH.Value < 0 ? 0 : this.nudZoomH.Value;
                this.SetHeight = (this.PicZoomH * this.bitmap.PixelHeight) / 100;
                this.SetWidth = this.SetHeight * raw;
                if (this.SetWidth >= this.bitmap.PixelWidth)
                {
                    this.PicZoomW = (1 + Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                else
                {
                    this.PicZoomW = (1 - Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                // A derived zoom is floored at 0 before it is shown.
                if (this.PicZoomW < 0)
                    this.PicZoomW = 0;
                // Writes the derived zoom W, then width and height. Each Show method raises its
                // own guard, so these writes do not re-enter their handlers.
                this.ShowWZoom();
                this.ShowW();
                this.ShowH();
            }
            else
            {
                // Single-axis mode: only the height follows the zoom; width and zoom W keep their
                // values.
                this.PicZoomH = this.nudZoomH.Value < 0 ? 0 : this.nudZoomH.Value;
                this.SetHeight = (this.PicZoomH * this.bitmap.PixelHeight) / 100;
                this.ShowH();
            }
        }

        /// <summary>
        /// 水平缩放被选中的事件
        /// </summary>
        private void nudZoomW_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudZoomW.ShowHideValueText(true);
        }

        private void nudZoomW_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudZoomW.ShowHideValueText(true);
        }

        /// <summary>
        /// The same as the vertical-zoom handler, but for the horizontal axis: it reads the box as
        /// a percentage of the bitmap's pixel width and is guarded by isChangeWZoom.
        /// </summary>
        private void nudZoomW_ValueChanged(object sender, EventArgs e)
        {
            this.cbUniformScale.IsEnabled = true;
            if (bitmap == null || this.isChangeWZoom == true || this.biItem == null)
                return;
            if (this.nudZoomW.Value == 0 || this.nudZoomH.Value == 0 || this.nudH.Value == 0)
            {
                this.cbUniformScale.IsChecked = false;
                this.cbUniformScale.IsEnabled = false;
            }
            else
            {
                this.cbUniformScale.IsEnabled = true;
            }
            if (this.biItem.IsUniformScale == true)
            {
                // Example: bitmap 200×100, size 200×100 (ratio 2), zoom W set to 50 gives width
                // 100, height 100/2 = 50, and zoom H (1 - 50/100)×100 = 50.
                var raw = this.SetWidth / this.SetHeight;
                this.PicZoomW = this.nudZoomW.Value < 0 ? 0 : this.nudZoomW.Value;
                this.SetWidth = (this.PicZoomW * this.bitmap.PixelWidth) / 100;
                this.SetHeight = this.SetWidth / raw;
                if (this.SetHeight >= this.bitmap.PixelHeight)
                {
                    this.PicZoomH = (1 + Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                else
                {
                    this.PicZoomH = (1 - Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                if (this.PicZoomH < 0)
                    this.PicZoomH = 0;
                this.ShowHZoom();
                this.ShowW();
                this.ShowH();
            }
            else
            {
                // Single-axis mode: only the width follows; the height and zoom H stay as they
                // were.
                this.PicZoomW = this.nudZoomW.Value < 0 ? 0 : this.nudZoomW.Value;
                this.SetWidth = (this.PicZoomW * this.bitmap.PixelWidth) / 100;
                this.ShowW();
            }
        }

        /// <summary>
        /// 对高进行修改操作的事件
        /// </summary>
        private void nudH_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudH.ShowHideValueText(true);
        }

        private void nudH_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudH.ShowHideValueText(true);
        }

        /// <summary>
        /// Reads the box as a height in pixels and derives the zoom percentages from it. It returns
        /// early if there is no bitmap, no reference item, or while ShowH is writing this box. The
        /// uniform-scale enable and disable logic is the same as in the zoom handlers.
        /// </summary>
        private void nudH_ValueChanged(object sender, EventArgs e)
        {
            this.cbUniformScale.IsEnabled = true;
            if (bitmap == null || this.isChangeH == true || this.biItem == null)
                return;
            if (this.nudZoomW.Value == 0 || this.nudZoomH.Value == 0 || this.nudH.Value == 0)
            {
                this.cbUniformScale.IsChecked = false;
                this.cbUniformScale.IsEnabled = false;
            }
            else
            {
                
                this.cbUniformScale.IsEnabled = true;
            }
            if (this.biItem.IsUniformScale == true)
            {
                // Example: bitmap 200×100, size 100×50 (ratio 2), height set to 80 gives width
                // 160, zoom H (1 - 20/100)×100 = 80, and zoom W (1 - 40/200)×100 = 80.
                var raw = this.SetWidth / this.SetHeight;

                this.SetHeight = this.nudH.Value < 0 ? 0 : this.nudH.Value;
                this.SetWidth = this.SetHeight * raw;
                if (this.SetHeight >= this.bitmap.PixelHeight)
                {
                    this.PicZoomH = (1 + Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                else
                {
                    this.PicZoomH = (1 - Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                if (this.SetWidth >= this.bitmap.PixelWidth)
                {
                    this.PicZoomW = (1 + Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                else
                {
                    this.PicZoomW = (1 - Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                if (this.PicZoomH < 0)
                    this.PicZoomH = 0;
                if (this.PicZoomW < 0)
                    this.PicZoomW = 0;
                // The height box is the source here, so only the two zooms and the width are
                // written back.
                this.ShowHZoom();
                this.ShowWZoom();
                this.ShowW();
            }
            else
            {
                // Single-axis mode: only zoom H is recalculated. For example, pixel height 100 and
                // height 130 give (1 + 30/100)×100 = 130.
                this.SetHeight = this.nudH.Value < 0 ? 0 : this.nudH.Value;
                if (this.SetHeight >= this.bitmap.PixelHeight)
                {
                    this.PicZoomH = (1 + Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                else
                {
                    this.PicZoomH = (1 - Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                if (this.PicZoomH < 0)
                    this.PicZoomH = 0;
                this.ShowHZoom();
            }
        }

        /// <summary>
        /// 对宽进行修改操作的事件
        /// </summary>
        private void nudW_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudW.ShowHideValueText(true);
        }

        private void nudW_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.biItem == null)
                return;

            this.nudW.ShowHideValueText(true);
        }

        /// <summary>
        /// Reads the box as a width in pixels and derives the zooms. It returns early if there is
        /// no bitmap, no reference item, or while ShowW is writing this box. Unlike the other three
        /// linked handlers, it leaves the uniform-scale box's enabled state unchanged.
        /// </summary>
        private void nudW_ValueChanged(object sender, EventArgs e)
        {
            if (bitmap == null || this.isChangeW == true || this.biItem == null)
                return;
            if (this.biItem.IsUniformScale == true)
            {
                // Example: bitmap 200×100, size 200×100 (ratio 2), width set to 100 gives height
                // 50, zoom W (1 - 100/200)×100 = 50, and zoom H (1 - 50/100)×100 = 50.
                var raw = this.SetWidth / this.SetHeight;
                this.SetWidth = this.nudW.Value < 0 ? 0 : this.nudW.Value;
                this.SetHeight = this.SetWidth / raw;
                if (this.SetWidth >= this.bitmap.PixelWidth)
                {
                    this.PicZoomW = (1 + Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                else
                {
                    this.PicZoomW = (1 - Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                if (this.SetHeight >= this.bitmap.PixelHeight)
                {
                    this.PicZoomH = (1 + Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                else
                {
                    this.PicZoomH = (1 - Math.Abs(this.SetHeight - this.bitmap.PixelHeight) / this.bitmap.PixelHeight) * 100;
                }
                if (this.PicZoomH < 0)
                    this.PicZoomH = 0;
                if (this.PicZoomW < 0)
                    this.PicZoomW = 0;
                this.ShowWZoom();
                this.ShowHZoom();
                this.ShowH();
            }
            else
            {
                // Single-axis mode: only zoom W is recalculated from the new width.
                this.SetWidth = this.nudW.Value < 0 ? 0 : this.nudW.Value;
                if (this.SetWidth >= this.bitmap.PixelWidth)
                {
                    this.PicZoomW = (1 + Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                else
                {
                    this.PicZoomW = (1 - Math.Abs(this.SetWidth - this.bitmap.PixelWidth) / this.bitmap.PixelWidth) * 100;
                }
                if (this.PicZoomW < 0)
                    this.PicZoomW = 0;
                this.ShowWZoom();
            }
        }

        /// <summary>
        /// 实际显示宽
        /// </summary>
        private void ShowW()
        {
            // The cast truncates toward zero. A SetWidth of 150.7 shows as 150, while SetWidth
            // keeps 150.7 for later ratio math. The flag keeps nudW_ValueChanged from reading the
            // truncated value back.
            this.isChangeW = true;
            this.nudW.Value = (int)this.SetWidth;
            this.isChangeW = false;
        }

        /// <summary>
        /// 实际显示高
        /// </summary>
        private void ShowH()
        {
            // The same pattern for the height box, guarded by isChangeH so nudH_ValueChanged
            // ignores the write.
            this.isChangeH = true;
            this.nudH.Value = (int)this.SetHeight;
            this.isChangeH = false;
        }

        /// <summary>
        /// 实际显示的水平缩放
        /// </summary>
        private void ShowWZoom()
        {
            // Writes zoom W truncated to int; isChangeWZoom makes nudZoomW_ValueChanged skip this
            // write.
            this.isChangeWZoom = true;
            this.nudZoomW.Value = (int)this.PicZoomW;
            this.isChangeWZoom = false;
        }

        /// <summary>
        /// 实际显示的垂直缩放
        /// </summary>
        private void ShowHZoom()
        {
            // Writes zoom H truncated to int; isChangeHZoom makes nudZoomH_ValueChanged skip this
            // write.
            this.isChangeHZoom = true;
            this.nudZoomH.Value = (int)this.PicZoomH;
            this.isChangeHZoom = false;
        }

        /// <summary>
        /// 标准缩放操作的选择事件
        /// </summary>
        private void cbUniformScale_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps biItem.IsUniformScale in step with the box. The size and zoom handlers read
            // that flag to choose uniform or single-axis mode. Ignored before a reference item
            // exists.
            if (biItem == null)
                return;

            biItem.IsUniformScale = true;
        }

        /// <summary>
        /// 标准缩放操作的取消选择事件
        /// </summary>
        private void cbUniformScale_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turns uniform mode off for later size and zoom edits.
            if (biItem == null)
                return;

            biItem.IsUniformScale = false;
        }

        /// <summary>
        /// Rejects a range whose stop is below its start, showing a topmost modal warning.
        /// Otherwise it writes every box value, truncated to int, plus the mirror code and the
        /// uniform flag as "1" or "0", into each picture that GetNeedPicList returns for the
        /// current range. It then sets isOk and closes. All properties are written, including those
        /// whose value text was hidden.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.nudFrameStop.Value < this.nudFrameStart.Value || this.nudLayerStop.Value < this.nudLayerStart.Value)
            {
                Window _tempwindow = (Window)new MessageBoxEx(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    "无法进行批量操作，请检查参数设置", MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK, false, "", "", "", false, false);
                _tempwindow.Topmost = true;
                _tempwindow.ShowDialog();
                return;
            }

            // The mirror code is computed once and the same code is given to every picture.
            int _mirror = GetMirrorType();
            var needpiclist = GetNeedPicList();
            foreach (var needpic in needpiclist)
            {
                // Every picture in range gets identical values, so after OK the whole range shares
                // position, size, zoom, opacity, angle, mirror type and uniform flag.
                needpic.MaterialH = (int)this.nudH.Value;
                needpic.MaterialOpacity = (int)this.nudOpacity.Value;
                needpic.MaterialRotate = (int)this.nudAngle.Value;
                needpic.MaterialW = (int)this.nudW.Value;
                needpic.MaterialX = (int)this.nudX.Value;
                needpic.MaterialY = (int)this.nudY.Value;
                needpic.MaterialZoomH = (int)this.nudZoomH.Value;
                needpic.MaterialZoomW = (int)this.nudZoomW.Value;
                needpic.MaterialMirrorType = _mirror;
                needpic.IsUniformScale = this.cbUniformScale.IsChecked == true ? "1" : "0";
            }
            // isOk is set only after the writes, so a caller that sees true can read setAcion as
            // updated.
            this.isOk = true;
            this.Close();
        }

        /// <summary>
        /// Closes without writing anything, leaving isOk false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

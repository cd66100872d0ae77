/*
 * Creates tweens inside one layer of an action. The user picks a layer and a one-based frame
 * range; on OK, every run of consecutive pictures on that layer sharing a material path is
 * interpolated linearly from the run's first picture to its last. Work is done on setAcion, the
 * result of ProjectClass.DeepCopy on the passed action. In frames between a run's ends, an
 * existing picture on the layer is overwritten or a new one is added. isOk is set only when all
 * runs finish, so the caller checks it before reading setAcion.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using static MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// SetTween.xaml 的交互逻辑
    /// </summary>
    public partial class SetTween : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// Layer and frame range shown in the controls, all one-based; the constructor adds 1 to
        /// the zero-based frame arguments.
        /// </summary>
        int setLayer = 0;
        int setFrameBegion = 0;
        int setFrameStop = 0;
        /// <summary>
        /// 需要在最外部暴露的ACTION反应属性
        /// </summary>
        public ActionNew setAcion;

        /// <summary>
        /// Default arguments of -1 give layer -1 and frames 0, which Loaded raises to 1.
        /// </summary>
        public SetTween(ActionNew _action,int _setlayer=-1,int _setframeb=-1, int _setframes=-1)
        {
            InitializeComponent();
            setLayer = _setlayer;
            setFrameBegion = _setframeb+1;
            setFrameStop = _setframes+1;
            setAcion = ProjectClass.DeepCopy(_action) as ActionNew;
        }

        public bool isOk = false;

        /// <summary>
        /// Set while Loaded fills the controls, so the ValueChanged clamps skip those first values.
        /// </summary>
        bool isInit;
        //窗体加载事件
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "补间设置";
            isInit = true;
            //读取当前关联动态图框参数
            this.nudLayer.Value = (setLayer=setLayer>0? setLayer : 1);
            this.nudFrameFrom.Value = (setFrameBegion= setFrameBegion>0? setFrameBegion : 1);
            this.nudFrameTo.Value = (setFrameStop=setFrameStop>0? setFrameStop : 1); 
            isInit = false;

        }
        private void nudLayer_ValueChanged(object sender, EventArgs e)
        {
            if (isInit) { return; }

            // Caps the layer at the action's layer count; values below 1 are left to
            // GetNeedPicList.
            if (nudLayer.Value > GetMaxLayerCount())
            {
                nudLayer.Value = GetMaxLayerCount();
            }
        }
        private void nudFrameFrom_ValueChanged(object sender, EventArgs e)
        {
            if (isInit) { return; }

            // Frames are one-based in the controls, so the cap equals the number of frames in the
            // action.
            if (nudFrameFrom.Value > GetMaxFrameCount())
            {
                nudFrameFrom.Value =GetMaxFrameCount();
            }
 
        }
        private void nudFrameTo_ValueChanged(object sender, EventArgs e)
        {
            if (isInit) { return; }

            if (nudFrameTo.Value > GetMaxFrameCount())
            {
                nudFrameTo.Value =GetMaxFrameCount();
            }
        }
        //确定
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A tween needs the end frame after the start frame; equal or reversed values stop
                // here with a warning.
                if (nudFrameTo.Value <= nudFrameFrom.Value)
                {
                    Window ab = new MessageBoxEx(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "无法进行补间操作，请检查参数设置", MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);

                    ab.Topmost = true;
                    ab.ShowDialog();
                    return;
                }

                // Pictures on the chosen layer, ordered by frame, then by their order inside each
                // frame.
                List<FramePicClass> li = GetNeedPicList();
                int begin = 0;
                int end = 1;
                int total = li.Count;
                int need = 0;
                string path = string.Empty;
                // begin marks a run's first picture and end looks one past it. Example with paths
                // A, A, A, B, B: the first pass grows end to 3 and tweens li[0] to li[2]. Then
                // begin becomes 3 and the next pass tweens li[3] to li[4].
                while (end < total)
                {
                    //查找同一素材的连续关键帧
                    while (begin >= 0 && end < total && li[begin].FramesPic.MaterialPath == li[end].FramesPic.MaterialPath)
                    {
                        path = li[begin].FramesPic.MaterialPath;
                        while (end < total && li[end].FramesPic.MaterialPath == path)
                        {
                            end++;
                        }
                        need += 2;
                    }
                    if (need != 0)
                    {
                        //补间
                        FramePicClass b = li[begin];
                        FramePicClass b2 = li[end - 1];

                        FramePicNew ba = ProjectClass.DeepCopy(b.FramesPic) as FramePicNew;
                        FramePicNew ba2 = ProjectClass.DeepCopy(b2.FramesPic) as FramePicNew;

                        // Per-frame steps are the value difference divided by the frame distance:
                        // X going from 0 at frame 10 to 100 at frame 20 steps by 10, so frame 15
                        // gets 50.
                        double dVal = b2.Frames - b.Frames;

                        double zy = (ba2.MaterialX - ba.MaterialX) / dVal;
                        double zy2 = (ba2.MaterialY - ba.MaterialY) / dVal;
                        double zy3 = (ba2.MaterialW - ba.MaterialW) / dVal;
                        double zy4 = (ba2.MaterialH - ba.MaterialH) / dVal;
                        double zy5 = (ba2.MaterialZoomW - ba.MaterialZoomW) / dVal;
                        double zy6 = (ba2.MaterialZoomH - ba.MaterialZoomH) / dVal;
                        double zy7 = (ba2.MaterialOpacity - ba.MaterialOpacity) / dVal;
                        double zy8 = (ba2.MaterialRotate - ba.MaterialRotate) / dVal;

                        bool isOralredy = false;
                        //循环
                        int ca = b.Frames;
                        // Covers the run's first frame up to but not including its last, so the
                        // last keyframe keeps its values and the first is rewritten with its own.
                        for (int tp = ca; tp < b2.Frames; tp++)
                        {
                            //判断是否已存在
                            for (int count = 0; count < setAcion.Oaf2Frames[tp].Oaf2FramesPic.Count; count++)
                            {
                                // Layer number n matches pictures whose MaterialZIndex is n - 1.
                                // Only the first match in a frame is changed, and its path and
                                // mirror type stay as they were.
                                if (setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialZIndex == (int)nudLayer.Value - 1)
                                {
                                    //已存在,替换
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialX = (int)((ba.MaterialX + zy * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialY = (int)((ba.MaterialY + zy2 * (tp - ca)));
                                    // Width, height and both zooms are clamped at 0 here.
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialW = (int)((ba.MaterialW + zy3 * (tp - ca))) < 0 ? 0 : (int)((ba.MaterialW + zy3 * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialH = (int)((ba.MaterialH + zy4 * (tp - ca))) < 0 ? 0 : (int)((ba.MaterialH + zy4 * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialZoomW = (int)((ba.MaterialZoomW + zy5 * (tp - ca))) < 0 ? 0 : (int)((ba.MaterialZoomW + zy5 * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialZoomH = (int)((ba.MaterialZoomH + zy6 * (tp - ca))) < 0 ? 0 : (int)((ba.MaterialZoomH + zy6 * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialRotate = (int)((ba.MaterialRotate + zy8 * (tp - ca)));
                                    setAcion.Oaf2Frames[tp].Oaf2FramesPic[count].MaterialOpacity = (int)(ba.MaterialOpacity + zy7 * (tp - ca));
                                    isOralredy = true;
                                    break;
                                }
                            
                            }
                            //打补丁
                            if (!isOralredy)
                            {
                                // No picture on the layer in this frame, so a new one is added
                                // with the first keyframe's path and mirror type.
                                FramePicNew newpic = new FramePicNew(
                                                                ba.MaterialPath,
                                                                (int)nudLayer.Value - 1,
                                                                (int)(ba.MaterialX + zy * (tp - ca)),
                                                                (int)(ba.MaterialY + zy2 * (tp - ca)),
                                                                (int)(ba.MaterialW + zy3 * (tp - ca)),
                                                                (int)(ba.MaterialH + zy4 * (tp - ca)),
                                                                (int)(ba.MaterialZoomW + zy5 * (tp - ca)),
                                                                (int)(ba.MaterialZoomH + zy6 * (tp - ca)),
                                                                (int)(ba.MaterialOpacity + zy7 * (tp - ca)),
                                                                (int)(ba.MaterialRotate + zy8 * (tp - ca)),
                                                                ba.MaterialMirrorType,
                                                                "0",
                                                                "",
                                                                "");
                                setAcion.Oaf2Frames[tp].Oaf2FramesPic.Add(newpic);
                            }
                            // Reset for the next frame.
                            isOralredy = false;
                        }
                    }
                    // begin takes end's value and end moves one past it, so the next run starts at
                    // the first picture with a different path.
                    begin = end++;
                    need = 0;
                }

                isOk = true;
                this.Close();
            }
            catch (Exception)
            {
                // Any exception shows a failure message and closes the window with isOk still
                // false.
                Window ab = new MessageBoxEx(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "补间操作失败！", MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);

                ab.Topmost = true;
                ab.ShowDialog();
                this.Close();
            }
        }

        //取消
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Upper limit for the layer control: the number of entries in the action's AnimationLayer.
        /// </summary>
        private int GetMaxLayerCount()
        {
            int index = 1;
            index = setAcion.AnimationLayer.Count;
            return index;
        }

        /// <summary>
        /// Upper limit for the frame controls: the number of frames in the action.
        /// </summary>
        private int GetMaxFrameCount()
        {
            int index = 1;
            index = setAcion.Oaf2Frames.Count;
            return index;
        }

        private List<FramePicClass> GetNeedPicList()
        {
            // Returns null when any control is below 1. Otherwise it collects
            // ProjectClass.DeepCopy results of the pictures on the chosen layer, each with its
            // zero-based frame index.
            if (nudFrameFrom.Value < 1|| nudFrameTo.Value<1|| nudLayer.Value < 1)
            {
                return null;
            }
            List<FramePicClass> li = new List<FramePicClass>();
            //use for将信息塞入集合
            for (int count = (int)nudFrameFrom.Value - 1; count < (int)nudFrameTo.Value; count++)
            {
                // The outer range is one-based and inclusive in the controls, so From 3 and To 5
                // read frames 2, 3 and 4.
                for (int count2 = 0; count2 < setAcion.Oaf2Frames[count].Oaf2FramesPic.Count; count2++)
                {
                    if (setAcion.Oaf2Frames[count].Oaf2FramesPic[count2].MaterialZIndex == (int)nudLayer.Value-1)
                    {
                        li.Add(new FramePicClass(ProjectClass.DeepCopy(setAcion.Oaf2Frames[count].Oaf2FramesPic[count2]) as FramePicNew, count));
                    }
                }
            }
            return li;
        }

    }
}

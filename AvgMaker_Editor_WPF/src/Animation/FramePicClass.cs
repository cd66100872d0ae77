/*
 * Pairs a frame picture with the index of the frame that holds it, so tween code keeps each
 * picture's place in the timeline.
 */
using static MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// 帧图片及其所在帧
    /// </summary>
    public class FramePicClass
    {
        public FramePicNew FramesPic;
        public int Frames;

        public FramePicClass(FramePicNew _framepiclist, int _frame)
        {
            FramesPic = _framepiclist;
            Frames = _frame;
        }
    }
}

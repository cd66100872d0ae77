using System.Collections.Generic;
using System.Windows.Media;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// Pictures made from a scene's events.
    /// </summary>
    public static class EventTempClass
    {
        /// <summary>
        /// The scene as the events up to index leave its pictures, drawn to fit width x height;
        /// null when no picture is shown by then.
        /// </summary>
        public static ImageSource GetBitImgArr(List<EventBase> list, int index, int width, int height)
        {
            return ViewportBitmap.Combine(EventNewClass.DrawBitmapFormMapInfoIndexMin(list, index, width, height), EventNewClass.SetMinZoom(true, width, height));
        }
    }
}

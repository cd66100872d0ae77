using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// The colours of the UI parts, kept as "r,g,b" text.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// A brush of an "r,g,b" colour.
        /// </summary>
        public static Brush StringToColor(this string color)
        {
            return FloatUtils.StringToColor(color);
        }

        /// <summary>
        /// The colour as "r,g,b".
        /// </summary>
        public static string ColorToString(this Color color)
        {
            return color.R + "," + color.G + "," + color.B;
        }
    }
}

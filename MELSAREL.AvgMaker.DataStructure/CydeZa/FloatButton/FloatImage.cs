using System.Windows.Controls;
using System.Windows.Media;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton
{
    /// <summary>
    /// A picture part of a floating button on the editor's canvas, at its natural size. The
    /// canvas picks it up by its own type as the source of mouse events, so it draws the picture
    /// itself rather than holding another element.
    /// </summary>
    public class FloatImage : Image
    {
        public FloatImage(ImageSource source)
        {
            Source = source;
            Stretch = Stretch.None;
        }
    }

    /// <summary>
    /// A string or variable part of a floating button on the editor's canvas, drawn in the
    /// button's font and the part's colour.
    /// </summary>
    public class FloatTextImage : TextBlock
    {
        public FloatTextImage(string text, string fontName, int fontSize, Brush color)
        {
            Text = text;
            FontFamily = new FontFamily(fontName);
            FontSize = fontSize;
            Foreground = color;
        }
    }
}

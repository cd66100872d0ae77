using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// A button of a system screen's preview: its pictures (normal, mouse over), its place, and
    /// whether it is shown and whether the mouse is over it.
    /// </summary>
    public class ImageButton
    {
        public BitmapImage[] Images;

        public double X;

        public double Y;

        public bool IsShow;

        public bool IsMouseOver;

        public ImageButton(BitmapImage[] images, double x, double y, bool isShow, bool isMouseOver)
        {
            Images = images;
            X = x;
            Y = y;
            IsShow = isShow;
            IsMouseOver = isMouseOver;
        }
    }
}

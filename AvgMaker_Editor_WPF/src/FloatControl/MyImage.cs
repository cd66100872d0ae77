using System.Windows.Controls;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// A picture of the floating button preview, drawn at the preview's zoom times its own
    /// PicZoom (percent).
    /// </summary>
    public class MyImage : UserControl
    {
        private readonly Image image = new Image { Stretch = Stretch.Fill };
        private readonly double zoom;

        public double PicZoom = 100;

        public MyImage(double zoom)
        {
            this.zoom = zoom;
            Content = image;
        }

        public ImageSource MySource
        {
            get { return image.Source; }
            set { image.Source = value; }
        }

        /// <summary>
        /// Sizes the picture from its source: the width and/or the height.
        /// </summary>
        public void SetHeightAndWidth(bool isHeight, bool isWidth)
        {
            if (image.Source == null)
            {
                return;
            }
            double scale = zoom * PicZoom / 100;
            if (isWidth)
            {
                Width = image.Source.Width * scale;
            }
            if (isHeight)
            {
                Height = image.Source.Height * scale;
            }
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// An element of a UCPicDrawContainer: a picture of the given size with an optional text
    /// inside it (Content, kept within Padding). It stands at Location + Offset, in the
    /// picture's own pixels; the container's zoom scales that place.
    /// </summary>
    public class CustomerElement
    {
        public string Name;
        /// <summary>False keeps it from being dragged (guide lines and the like).</summary>
        public bool CanSelect = true;

        internal Point Location;
        internal Point Offset;
        internal float Zoom;
        internal readonly Border Border;
        private readonly TextBlock text;

        public CustomerElement(BitmapImage image, Point location, Point offset, float zoom, Size size)
        {
            this.Location = location;
            this.Offset = offset;
            this.Zoom = zoom;
            this.text = new TextBlock { TextWrapping = TextWrapping.Wrap };
            this.Border = new Border
            {
                Width = size.Width,
                Height = size.Height,
                Background = image == null ? null : new ImageBrush(image),
                Child = this.text,
                Tag = this
            };
        }

        public string Content
        {
            get { return this.text.Text; }
            set { this.text.Text = value; }
        }

        public double FontSize
        {
            get { return this.text.FontSize; }
            set { this.text.FontSize = value; }
        }

        public Brush Foreground
        {
            get { return this.text.Foreground; }
            set { this.text.Foreground = value; }
        }

        public Thickness Padding
        {
            get { return this.Border.Padding; }
            set { this.Border.Padding = value; }
        }

        public ImageSource ImageSource
        {
            get { return this.Border.Background is ImageBrush ? ((ImageBrush)this.Border.Background).ImageSource : null; }
            set { this.Border.Background = value == null ? null : new ImageBrush(value); }
        }
    }
}

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// One picture of a scene preview: the image, where it stands and how it is drawn (size and
    /// zoom in percent, opacity 0-255, mirror, rotation and mask as the picture events give them),
    /// and the event it comes from.
    /// </summary>
    public class ViewportBitmap
    {
        public ViewportBitmap(BitmapImage bitmap, int x, int y)
        {
            this.bitmap = bitmap;
            X = x;
            Y = y;
            ZoomX = 100;
            ZoomY = 100;
            Opacity = 255;
            SetWH(100, 100);
        }

        public BitmapImage bitmap;

        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// The drawn size in pixels (SetWH).
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public int ZoomX { get; set; }

        public int ZoomY { get; set; }

        public int Opacity { get; set; }

        public bool Mirror { get; set; }

        public string PicPath { get; set; }

        public EventBase Tag { get; set; }

        public int RotateType { get; set; }

        public int RotateAngle { get; set; }

        public string RotateCoord { get; set; }

        public string MaskColor { get; set; }

        public int MaskOpacity { get; set; }

        /// <summary>
        /// The drawn size: the image's size scaled by zoomX and zoomY percent (a 200-pixel wide
        /// picture at 50 is drawn 100 pixels wide).
        /// </summary>
        public void SetWH(int zoomX, int zoomY)
        {
            int w = bitmap == null ? 0 : bitmap.PixelWidth;
            int h = bitmap == null ? 0 : bitmap.PixelHeight;
            Width = w * zoomX / 100;
            Height = h * zoomY / 100;
        }

        public void SetZoomXY(int zoomX, int zoomY)
        {
            ZoomX = zoomX;
            ZoomY = zoomY;
        }

        /// <summary>
        /// Places the picture at x, y scaled by scale and moved by offsetX, offsetY.
        /// </summary>
        public void SetXY(int x, int y, int scale, int offsetX, int offsetY)
        {
            X = x * scale + offsetX;
            Y = y * scale + offsetY;
        }

        /// <summary>
        /// The pictures drawn one over the other, in the order of their layers, on the project's
        /// screen scaled by zoom; null when none has an image.
        /// </summary>
        public static BitmapImage Combine(ViewportBitmap[] pictures, float zoom)
        {
            if (pictures == null || GlobalTempVar.Pdata == null)
            {
                return null;
            }
            int width = (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom);
            int height = (int)(GlobalTempVar.Pdata.Screen_hash.Height * zoom);
            if (width <= 0 || height <= 0)
            {
                return null;
            }
            bool any = false;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.Black, null, new Rect(0, 0, width, height));
                foreach (ViewportBitmap picture in pictures)
                {
                    if (picture == null || picture.bitmap == null)
                    {
                        continue;
                    }
                    any = true;
                    Rect place = new Rect(picture.X, picture.Y, picture.Width, picture.Height);
                    context.PushOpacity(picture.Opacity / 255.0);
                    if (picture.Mirror)
                    {
                        context.PushTransform(new ScaleTransform(-1, 1, place.X + place.Width / 2, 0));
                    }
                    context.DrawImage(picture.bitmap, place);
                    if (picture.Mirror)
                    {
                        context.Pop();
                    }
                    context.Pop();
                }
            }
            if (!any)
            {
                return null;
            }
            RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            return ImageClass.ConventToBitmapImage(target);
        }
    }
}

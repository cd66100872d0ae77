using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The stage of the animation maker: what it shows, the selected item, the picture of one
    /// frame (the still shown where an animation cannot play), and the size of an item once it is
    /// zoomed and turned. While an animation plays, UpdatePlayActionFrame is raised with the
    /// number of each frame shown; StopGif stops it.
    /// </summary>
    public class GifControl : UserControl
    {
        /// <summary>Raised with the number of the frame that playing has reached.</summary>
        public event EventHandler<int> UpdatePlayActionFrame;

        /// <summary>
        /// After GetWH: how far the turned item's bounding box lies from the item's own place.
        /// </summary>
        public Point RotateOffset;

        private readonly Canvas stage = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly System.Windows.Shapes.Rectangle selectionMark = new System.Windows.Shapes.Rectangle { Stroke = Brushes.Red, StrokeThickness = 1, IsHitTestVisible = false };
        private DispatcherTimer player;

        public GifControl()
        {
            this.Content = this.stage;
        }

        public void StopGif()
        {
            if (this.player != null)
            {
                this.player.Stop();
                this.player = null;
            }
        }

        /// <summary>
        /// Plays frameCount frames, one every interval, raising UpdatePlayActionFrame.
        /// </summary>
        public void PlayGif(int frameCount, TimeSpan interval)
        {
            this.StopGif();
            int frame = 0;
            this.player = new DispatcherTimer { Interval = interval };
            this.player.Tick += (sender, e) =>
            {
                this.UpdatePlayActionFrame?.Invoke(this, frame);
                frame = frameCount > 0 ? (frame + 1) % frameCount : 0;
            };
            this.player.Start();
        }

        /// <summary>
        /// Shows the items on the stage, the first at the bottom. Places and sizes (Width and
        /// Height are the shown size) are in the project's screen coordinates; the stage is scaled
        /// to fit its width.
        /// </summary>
        public void Init(List<OAFBindItem> items)
        {
            this.ClearChild();
            double screenWidth = GlobalTempVar.Pdata != null ? GlobalTempVar.Pdata.Screen_hash.Width : 0;
            double scale = this.ActualWidth > 0 && screenWidth > 0 ? this.ActualWidth / screenWidth : 1;
            this.stage.RenderTransform = new ScaleTransform(scale, scale);
            foreach (OAFBindItem item in items)
            {
                if (item.PicShource == null)
                {
                    continue;
                }
                double width = Math.Max(1, item.Width);
                double height = Math.Max(1, item.Height);
                Image image = new Image { Source = item.PicShource, Width = width, Height = height, Stretch = Stretch.Fill, Opacity = item.Opacity / 255.0 };
                TransformGroup transform = new TransformGroup();
                transform.Children.Add(new ScaleTransform(item.Mirrortype >= 2 ? -1 : 1, item.Mirrortype % 2 == 1 ? -1 : 1, width / 2, height / 2));
                transform.Children.Add(new RotateTransform(item.RotateAngle, width / 2, height / 2));
                image.RenderTransform = transform;
                Canvas.SetLeft(image, item.ImageLocationX);
                Canvas.SetTop(image, item.ImageLocationY);
                this.stage.Children.Add(image);
            }
        }

        public void ClearChild()
        {
            this.StopGif();
            this.stage.Children.Clear();
        }

        /// <summary>Marks the item as the selected one on the stage.</summary>
        public void SetSelectItem(OAFBindItem item)
        {
            this.stage.Children.Remove(this.selectionMark);
            if (item == null)
            {
                return;
            }
            this.selectionMark.Width = Math.Max(1, item.Width);
            this.selectionMark.Height = Math.Max(1, item.Height);
            Canvas.SetLeft(this.selectionMark, item.ImageLocationX);
            Canvas.SetTop(this.selectionMark, item.ImageLocationY);
            this.stage.Children.Add(this.selectionMark);
        }

        /// <summary>
        /// The item as it shows once turned (Width and Height are already the shown size): a copy
        /// whose Width and Height are its bounding box and whose place is that box's top left.
        /// RotateOffset is that box's place less the item's own place.
        /// </summary>
        public OAFBindItem GetWH(OAFBindItem item)
        {
            double width = item.Width;
            double height = item.Height;
            Rect bounds = new RotateTransform(item.RotateAngle, width / 2, height / 2).TransformBounds(new Rect(0, 0, width, height));
            this.RotateOffset = new Point(bounds.X, bounds.Y);
            return new OAFBindItem
            {
                PicShource = item.PicShource,
                ImageLocationX = item.ImageLocationX + bounds.X,
                ImageLocationY = item.ImageLocationY + bounds.Y,
                Width = bounds.Width,
                Height = bounds.Height,
                PicShowZoomW = 100,
                PicShowZoomH = 100,
                Opacity = item.Opacity,
                RotateAngle = 0,
                Mirrortype = item.Mirrortype,
                IsUniformScale = item.IsUniformScale
            };
        }

        /// <summary>
        /// The background item of an animation: its canvas (size and offset).
        /// </summary>
        public OAFBindItem GetBgmItem(MELSARELAnimationFormatNew oaf)
        {
            return new OAFBindItem
            {
                ImageLocationX = oaf.OffSetX,
                ImageLocationY = oaf.OffSetY,
                Width = oaf.Oaf2Width,
                Height = oaf.Oaf2Height,
                PicShowZoomW = 100,
                PicShowZoomH = 100,
                Opacity = 255
            };
        }

        /// <summary>
        /// A still of one frame: its pictures, bottom layer first, drawn into a width x height
        /// picture (the animation's canvas, whose place on the stage is background's).
        /// </summary>
        public BitmapImage GetPicError(List<MELSARELAnimationFormatNew.FramePicNew> pictures, double width, double height, OAFBindItem background)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                foreach (MELSARELAnimationFormatNew.FramePicNew picture in pictures.OrderBy(p => p.MaterialZIndex))
                {
                    string path = Path.IsPathRooted(picture.MaterialPath) ? picture.MaterialPath : Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", "Oafs", picture.MaterialPath ?? "");
                    BitmapImage bitmap = File.Exists(path) ? ImageClass.LoadBitmapSource(path) : null;
                    if (bitmap == null)
                    {
                        continue;
                    }
                    double w = picture.MaterialW > 0 ? picture.MaterialW : bitmap.PixelWidth;
                    double h = picture.MaterialH > 0 ? picture.MaterialH : bitmap.PixelHeight;
                    double x = picture.MaterialX - (background != null ? background.ImageLocationX : 0);
                    double y = picture.MaterialY - (background != null ? background.ImageLocationY : 0);
                    context.PushTransform(new TranslateTransform(x, y));
                    context.PushTransform(new RotateTransform(picture.MaterialRotate, w / 2, h / 2));
                    context.PushTransform(new ScaleTransform(picture.MaterialMirrorType >= 2 ? -1 : 1, picture.MaterialMirrorType % 2 == 1 ? -1 : 1, w / 2, h / 2));
                    context.PushOpacity(picture.MaterialOpacity / 255.0);
                    context.DrawImage(bitmap, new Rect(0, 0, w, h));
                    context.Pop();
                    context.Pop();
                    context.Pop();
                    context.Pop();
                }
            }
            RenderTargetBitmap rendered = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height)), 96, 96, PixelFormats.Pbgra32);
            rendered.Render(visual);
            return ImageClass.ConventToBitmapImage(rendered);
        }
    }
}

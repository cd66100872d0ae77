using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The preview of one picture on the game screen (scaled to fit the control): the picture at
    /// X, Y with its zoom (percent), opacity (0-255) and mirror, and, with IsAnchor, its anchor
    /// point (the centre of zoom and turn), shown as a cross. Dragging the picture changes X/Y and
    /// raises mouseImageMove; dragging the cross makes the anchor custom and raises
    /// mouseAnchorMove. A background (IsBack) fills the screen and does not move.
    /// </summary>
    public class ImageControl : UserControl
    {
        public event MouseEventHandler mouseImageMove;
        public event MouseEventHandler mouseAnchorMove;

        public bool IsAnchor;
        public bool IsBack;
        public bool isInit;
        /// <summary>The anchor was placed by the user.</summary>
        public bool _isAnchorCustom;
        /// <summary>The anchor goes back to the middle of the picture.</summary>
        public bool _isAnchorReSet;
        public string BitMapPath;

        private readonly Canvas screen;
        private readonly Image image = new Image { Stretch = Stretch.Fill };
        private readonly Path anchor;
        private readonly TextBlock message = new TextBlock { Foreground = Brushes.Yellow, FontSize = 24, IsHitTestVisible = false };
        private ImageSource source;
        private double x;
        private double y;
        private double zoomX = 100;
        private double zoomY = 100;
        private Point anchorPoint = new Point(0.5, 0.5);
        private bool mirror;
        private Point dragStart;
        private Point dragFrom;
        private bool isDraggingImage;
        private bool isDraggingAnchor;

        public ImageControl()
        {
            int width = 800;
            int height = 600;
            if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.Screen_hash != null && GlobalTempVar.Pdata.Screen_hash.Width > 0)
            {
                width = GlobalTempVar.Pdata.Screen_hash.Width;
                height = GlobalTempVar.Pdata.Screen_hash.Height;
            }
            this.screen = new Canvas { Width = width, Height = height, ClipToBounds = true, Background = Brushes.Black };
            this.anchor = new Path
            {
                Data = Geometry.Parse("M -10,0 L 10,0 M 0,-10 L 0,10"),
                Stroke = Brushes.Red,
                StrokeThickness = 2,
                Cursor = Cursors.Cross,
                Visibility = Visibility.Collapsed
            };
            this.screen.Children.Add(this.image);
            this.screen.Children.Add(this.anchor);
            this.screen.Children.Add(this.message);
            this.image.MouseLeftButtonDown += (sender, e) => this.StartDrag(e, false);
            this.anchor.MouseLeftButtonDown += (sender, e) => this.StartDrag(e, true);
            this.screen.MouseMove += this.Screen_MouseMove;
            this.screen.MouseLeftButtonUp += (sender, e) =>
            {
                this.isDraggingImage = false;
                this.isDraggingAnchor = false;
                this.screen.ReleaseMouseCapture();
            };
            this.Content = new Viewbox { Stretch = Stretch.Uniform, Child = this.screen };
        }

        public ImageSource ImageSourceShow
        {
            get { return this.source; }
            set
            {
                this.source = value;
                this.image.Source = value;
                this.Layout();
            }
        }

        public double X
        {
            get { return this.x; }
            set
            {
                this.x = value;
                this.Layout();
            }
        }

        public double Y
        {
            get { return this.y; }
            set
            {
                this.y = value;
                this.Layout();
            }
        }

        public double ZoomX
        {
            get { return this.zoomX; }
            set
            {
                this.zoomX = value;
                this.Layout();
            }
        }

        public double ZoomY
        {
            get { return this.zoomY; }
            set
            {
                this.zoomY = value;
                this.Layout();
            }
        }

        /// <summary>0 (clear) to 255 (solid).</summary>
        public double Opactiy
        {
            get { return this.image.Opacity * 255; }
            set { this.image.Opacity = Math.Min(Math.Max(value, 0), 255) / 255; }
        }

        public bool Mirror
        {
            get { return this.mirror; }
            set
            {
                this.mirror = value;
                this.Layout();
            }
        }

        public bool IsAnchorReSet
        {
            get { return this._isAnchorReSet; }
            set
            {
                this._isAnchorReSet = value;
                if (value)
                {
                    this._isAnchorCustom = false;
                    this.anchorPoint = new Point(0.5, 0.5);
                    this.Layout();
                }
            }
        }

        /// <summary>
        /// A text over the picture (such as why no picture can be shown); "" removes it.
        /// </summary>
        public void SetMsgShow(string text)
        {
            this.message.Text = text ?? "";
        }

        /// <summary>Puts the picture at the bottom left of the screen.</summary>
        public void SetLeftLocation()
        {
            this.PlaceAtBottom(0);
        }

        public void SetCenterLocation()
        {
            this.PlaceAtBottom(0.5);
        }

        public void SetRightLocation()
        {
            this.PlaceAtBottom(1);
        }

        private void PlaceAtBottom(double across)
        {
            Size size = this.Shown();
            this.x = Math.Round((this.screen.Width - size.Width) * across);
            this.y = this.screen.Height - size.Height;
            this.Layout();
            this.mouseImageMove?.Invoke(this, null);
        }

        private Size Shown()
        {
            BitmapSource bitmap = this.source as BitmapSource;
            double width = bitmap != null ? bitmap.PixelWidth : this.source != null ? this.source.Width : 0;
            double height = bitmap != null ? bitmap.PixelHeight : this.source != null ? this.source.Height : 0;
            return new Size(width * this.zoomX / 100, height * this.zoomY / 100);
        }

        private void Layout()
        {
            if (this.IsBack)
            {
                Canvas.SetLeft(this.image, 0);
                Canvas.SetTop(this.image, 0);
                this.image.Width = this.screen.Width;
                this.image.Height = this.screen.Height;
            }
            else
            {
                Size size = this.Shown();
                this.image.Width = size.Width;
                this.image.Height = size.Height;
                Canvas.SetLeft(this.image, this.x);
                Canvas.SetTop(this.image, this.y);
            }
            this.image.RenderTransformOrigin = new Point(0.5, 0.5);
            this.image.RenderTransform = new ScaleTransform(this.mirror ? -1 : 1, 1);
            this.anchor.Visibility = this.IsAnchor && this.source != null && !this.IsBack ? Visibility.Visible : Visibility.Collapsed;
            Canvas.SetLeft(this.anchor, this.x + this.image.Width * this.anchorPoint.X);
            Canvas.SetTop(this.anchor, this.y + this.image.Height * this.anchorPoint.Y);
        }

        private void StartDrag(MouseButtonEventArgs e, bool isAnchor)
        {
            if (this.IsBack || this.source == null)
            {
                return;
            }
            this.dragStart = e.GetPosition(this.screen);
            this.dragFrom = isAnchor ? this.anchorPoint : new Point(this.x, this.y);
            this.isDraggingAnchor = isAnchor;
            this.isDraggingImage = !isAnchor;
            this.screen.CaptureMouse();
            e.Handled = true;
        }

        private void Screen_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector delta = e.GetPosition(this.screen) - this.dragStart;
            if (this.isDraggingImage)
            {
                this.x = Math.Round(this.dragFrom.X + delta.X);
                this.y = Math.Round(this.dragFrom.Y + delta.Y);
                this.Layout();
                this.mouseImageMove?.Invoke(this, e);
            }
            else if (this.isDraggingAnchor && this.image.Width > 0 && this.image.Height > 0)
            {
                this.anchorPoint = new Point(this.dragFrom.X + delta.X / this.image.Width, this.dragFrom.Y + delta.Y / this.image.Height);
                this._isAnchorCustom = true;
                this._isAnchorReSet = false;
                this.Layout();
                this.mouseAnchorMove?.Invoke(this, e);
            }
        }
    }
}

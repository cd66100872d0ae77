using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// Draws CustomerElements at their places times the zoom, clipped to its size. In free
    /// status the selectable, enabled elements can be dragged with the mouse.
    /// </summary>
    public class UCPicDrawContainer : UserControl
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly List<CustomerElement> elements = new List<CustomerElement>();
        private float zoom = 1;
        private bool isFree;
        private CustomerElement dragged;
        private Point dragStart;
        private Point startOffset;

        public UCPicDrawContainer()
        {
            this.Content = this.canvas;
            this.canvas.MouseMove += this.Canvas_MouseMove;
            this.canvas.MouseLeftButtonUp += (sender, e) =>
            {
                this.dragged = null;
                this.canvas.ReleaseMouseCapture();
            };
        }

        public void SetZoom(float zoom)
        {
            this.zoom = zoom;
            foreach (CustomerElement element in this.elements)
            {
                element.Zoom = zoom;
                this.Place(element);
            }
        }

        public void StartDraw(List<CustomerElement> list)
        {
            this.ClearAllChildren();
            foreach (CustomerElement element in list)
            {
                this.elements.Add(element);
                element.Border.MouseLeftButtonDown += this.Element_MouseLeftButtonDown;
                this.canvas.Children.Add(element.Border);
                this.Place(element);
            }
        }

        public void ClearAllChildren()
        {
            foreach (CustomerElement element in this.elements)
            {
                element.Border.MouseLeftButtonDown -= this.Element_MouseLeftButtonDown;
            }
            this.elements.Clear();
            this.canvas.Children.Clear();
        }

        /// <summary>True lets the elements be dragged (free coordinates).</summary>
        public void SetFreeCoordinate(bool isFree)
        {
            this.isFree = isFree;
        }

        public void ChangeFreeStatus(bool isFree)
        {
            this.isFree = isFree;
        }

        public void ChangeElementEnableStatus(string name, bool isEnabled)
        {
            foreach (CustomerElement element in this.elements.Where(e => e.Name == name))
            {
                element.Border.IsEnabled = isEnabled;
            }
        }

        public void ChangeElementImageSource(string name, ImageSource image)
        {
            foreach (CustomerElement element in this.elements.Where(e => e.Name == name))
            {
                element.ImageSource = image;
            }
        }

        /// <summary>
        /// Moves the element by point (isRelative) or puts it at point.
        /// </summary>
        public void ChangeElementLoaction(string name, Point point, bool isRelative)
        {
            foreach (CustomerElement element in this.elements.Where(e => e.Name == name))
            {
                if (isRelative)
                {
                    element.Offset = new Point(element.Offset.X + point.X, element.Offset.Y + point.Y);
                }
                else
                {
                    element.Location = point;
                    element.Offset = new Point(0, 0);
                }
                this.Place(element);
            }
        }

        private void Place(CustomerElement element)
        {
            Canvas.SetLeft(element.Border, (element.Location.X + element.Offset.X) * element.Zoom);
            Canvas.SetTop(element.Border, (element.Location.Y + element.Offset.Y) * element.Zoom);
        }

        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CustomerElement element = ((FrameworkElement)sender).Tag as CustomerElement;
            if (!this.isFree || element == null || !element.CanSelect || !element.Border.IsEnabled)
            {
                return;
            }
            this.dragged = element;
            this.dragStart = e.GetPosition(this.canvas);
            this.startOffset = element.Offset;
            this.canvas.CaptureMouse();
            e.Handled = true;
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.dragged == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector delta = (e.GetPosition(this.canvas) - this.dragStart) / (this.zoom <= 0 ? 1 : this.zoom);
            this.dragged.Offset = new Point(this.startOffset.X + delta.X, this.startOffset.Y + delta.Y);
            this.Place(this.dragged);
        }
    }
}

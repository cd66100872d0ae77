using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MELSAREL.AvgMaker.CommonUI;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The canvas of a cover: its elements are selected by a click and the selected one is placed
    /// and zoomed (percent) from number boxes.
    /// </summary>
    public class CoverCanvas : Canvas
    {
        private UIElement selected;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            UIElement element = e.OriginalSource as UIElement;
            while (element != null && VisualTreeHelper.GetParent(element) != this)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
            this.selected = element;
        }

        public void ChangeXByNud(NumericUpDown box)
        {
            if (this.selected != null)
            {
                SetLeft(this.selected, box.Value);
            }
        }

        public void ChangeYByNud(NumericUpDown box)
        {
            if (this.selected != null)
            {
                SetTop(this.selected, box.Value);
            }
        }

        public void ChangeZoomByNud(NumericUpDown box)
        {
            if (this.selected != null)
            {
                this.selected.RenderTransform = new ScaleTransform(box.Value / 100, box.Value / 100);
            }
        }
    }
}

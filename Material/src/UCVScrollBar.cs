using System;
using System.Drawing;
using System.Windows.Forms;

namespace Material
{
    /// <summary>
    /// A thin vertical scroll bar drawn by itself: a channel in ChannelColor and a thumb whose height shows how
    /// much of the content is visible (SetThumbHeight). Dragging the thumb raises ScrollEvent (old and new value)
    /// before Value changes; every change of Value raises ValueChanged.
    /// </summary>
    public class UCVScrollBar : Control
    {
        private int value = 0;
        private int minimum = 0;
        private int maximum = 100;
        private int thumbHeight = 20;
        private bool dragging = false;
        private int dragOffset = 0;
        private Color channelColor = Color.FromArgb(237, 237, 237);
        private Color thumbColor = Color.FromArgb(190, 190, 190);

        public event ScrollEventHandler ScrollEvent;
        public event EventHandler ValueChanged;

        public UCVScrollBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Color ChannelColor
        {
            get { return channelColor; }
            set { channelColor = value; Invalidate(); }
        }

        public int Minimum
        {
            get { return minimum; }
            set { minimum = value; Invalidate(); }
        }

        public int Maximum
        {
            get { return maximum; }
            set { maximum = value; Invalidate(); }
        }

        public int Value
        {
            get { return value; }
            set
            {
                int newValue = Math.Max(minimum, Math.Min(maximum, value));
                if (newValue == this.value)
                    return;
                this.value = newValue;
                Invalidate();
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sizes the thumb for content of the given height shown in this bar's height, e.g. 300 of 900 px gives a
        /// thumb a third as high as the bar.
        /// </summary>
        public void SetThumbHeight(int contentHeight)
        {
            thumbHeight = contentHeight <= Height ? Height : Math.Max(10, Height * Height / contentHeight);
            Invalidate();
        }

        private int ThumbTop
        {
            get { return maximum == minimum ? 0 : (Height - thumbHeight) * (value - minimum) / (maximum - minimum); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush channel = new SolidBrush(channelColor))
            using (SolidBrush thumb = new SolidBrush(thumbColor))
            {
                e.Graphics.FillRectangle(channel, ClientRectangle);
                e.Graphics.FillRectangle(thumb, new Rectangle(0, ThumbTop, Width, thumbHeight));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            // A press on the channel moves the thumb's middle there first.
            if (e.Y < ThumbTop || e.Y >= ThumbTop + thumbHeight)
                ScrollTo(e.Y - thumbHeight / 2, ScrollEventType.LargeIncrement);
            dragging = true;
            dragOffset = e.Y - ThumbTop;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
                ScrollTo(e.Y - dragOffset, ScrollEventType.ThumbTrack);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }

        private void ScrollTo(int thumbTop, ScrollEventType type)
        {
            int range = Height - thumbHeight;
            int newValue = range <= 0 ? minimum : minimum + (maximum - minimum) * Math.Max(0, Math.Min(range, thumbTop)) / range;
            if (newValue == value)
                return;
            if (ScrollEvent != null)
                ScrollEvent(this, new ScrollEventArgs(type, value, newValue, ScrollOrientation.VerticalScroll));
            Value = newValue;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace MELSAREL.MessageBox
{
    /// <summary>
    /// Draws a title template (its elements, Childrens) at the size of the control, the game
    /// screen (ProjectSize) being scaled to it. A click selects the element under the mouse
    /// (SelectionChanged); GetCombineImage gives the title screen at full size.
    /// </summary>
    public class PictureBoxEx : Control
    {
        public delegate void SelectionChangedHandle(object sender, SelectionChangedEventArgs e);

        public class SelectionChangedEventArgs : EventArgs
        {
        }

        public event SelectionChangedHandle SelectionChanged;

        public List<ItemContainer> Childrens = new List<ItemContainer>();
        public TitleDataContainer Tdc = new TitleDataContainer();
        public Size ProjectSize = new Size(800, 600);

        private ItemContainer selectedItem;
        private float zoom = 1;
        private BorderStyle borderStyle;

        public PictureBoxEx()
        {
            this.DoubleBuffered = true;
        }

        public BorderStyle BorderStyle
        {
            get { return this.borderStyle; }
            set
            {
                this.borderStyle = value;
                this.Invalidate();
            }
        }

        public ItemContainer SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                this.selectedItem = value;
                this.Invalidate();
                this.SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        /// <summary>
        /// Reads a title template: the list of its elements, as written by the binary formatter.
        /// Its groups and pictures are sorted into Tdc. With isClear false the file's
        /// elements are added to the ones there are.
        /// </summary>
        public void DeserializeChildren(string path, bool isClear)
        {
            if (isClear)
            {
                this.Childrens.Clear();
            }
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    this.Childrens.AddRange((List<ItemContainer>)new BinaryFormatter().Deserialize(stream));
                }
            }
            this.Tdc = new TitleDataContainer
            {
                FontGroup = this.Childrens.OfType<ImageViewGroupEx>().FirstOrDefault(g => g.Isfontlist) ?? new ImageViewGroupEx { Isfontlist = true },
                HalfGroup = this.Childrens.OfType<ImageViewGroupEx>().FirstOrDefault(g => g.Ishalflist) ?? new ImageViewGroupEx { Ishalflist = true },
                Imageex = this.Childrens.OfType<ImageViewEx>().ToList()
            };
            this.Invalidate();
        }

        /// <summary>Fits the game screen to the control's size.</summary>
        public void setZoom()
        {
            if (this.ProjectSize.Width > 0 && this.ProjectSize.Height > 0)
            {
                this.zoom = Math.Min((float)this.Width / this.ProjectSize.Width, (float)this.Height / this.ProjectSize.Height);
            }
            this.Invalidate();
        }

        /// <summary>The title screen at the game screen's size.</summary>
        public Image GetCombineImage()
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, this.ProjectSize.Width), Math.Max(1, this.ProjectSize.Height));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                foreach (ItemContainer item in this.Childrens)
                {
                    item.Draw(graphics);
                }
            }
            return bitmap;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.setZoom();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.ScaleTransform(this.zoom, this.zoom);
            foreach (ItemContainer item in this.Childrens)
            {
                item.Draw(e.Graphics);
            }
            if (this.selectedItem != null && this.selectedItem.Visible)
            {
                using (Pen pen = new Pen(Color.Red, 2 / Math.Max(this.zoom, 0.01f)))
                {
                    e.Graphics.DrawRectangle(pen, this.selectedItem.Left, this.selectedItem.Top, Math.Max(1, this.selectedItem.Width), Math.Max(1, this.selectedItem.Height));
                }
            }
            e.Graphics.ResetTransform();
            if (this.borderStyle != BorderStyle.None)
            {
                ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Gray, this.borderStyle == BorderStyle.Fixed3D ? ButtonBorderStyle.Inset : ButtonBorderStyle.Solid);
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Point point = new Point((int)(e.X / this.zoom), (int)(e.Y / this.zoom));
            ItemContainer hit = null;
            foreach (ItemContainer item in Flatten(this.Childrens))
            {
                if (item.Visible && new Rectangle(item.Left, item.Top, item.Width, item.Height).Contains(point))
                {
                    hit = item;
                }
            }
            this.SelectedItem = hit;
        }

        private static IEnumerable<ItemContainer> Flatten(IEnumerable<ItemContainer> items)
        {
            foreach (ItemContainer item in items)
            {
                ImageViewGroupEx group = item as ImageViewGroupEx;
                if (group != null)
                {
                    if (group.Visible)
                    {
                        foreach (ItemContainer member in Flatten(group.Members))
                        {
                            yield return member;
                        }
                    }
                }
                else
                {
                    yield return item;
                }
            }
        }
    }

    /// <summary>
    /// The parts of a title template that the title maker works with: the letter groups of the
    /// name, the character pictures and the pictures (background and the like).
    /// </summary>
    public class TitleDataContainer
    {
        public ImageViewGroupEx FontGroup;
        public ImageViewGroupEx HalfGroup;
        public List<ImageViewEx> Imageex = new List<ImageViewEx>();
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>What a picture of a title template is.</summary>
    public enum ItemContainerType
    {
        Image,
        /// <summary>The background of the title screen.</summary>
        Bgimage
    }

    /// <summary>
    /// An element of a title template (drawn by PictureBoxEx): its name, its place and size in
    /// game screen pixels, and whether it is shown.
    /// </summary>
    [Serializable]
    public class ItemContainer
    {
        public string Name;
        public int Left;
        public int Top;
        public int Width;
        public int Height;
        public bool Visible = true;

        internal virtual void Draw(Graphics graphics)
        {
        }
    }

    /// <summary>
    /// A picture of a title template. EffectImage is the picture as shown (with its effects)
    /// when there is one; PercentX/PercentY its zoom in percent; a floating picture (IsFloat)
    /// lies over the background rather than being it.
    /// </summary>
    [Serializable]
    public class ImageViewEx : ItemContainer
    {
        public Bitmap Image;
        public Image EffectImage;
        public double PercentX = 100;
        public double PercentY = 100;
        public bool IsFloat;
        public ItemContainerType ItemType;

        internal override void Draw(Graphics graphics)
        {
            Image shown = this.EffectImage ?? this.Image;
            if (this.Visible && shown != null)
            {
                graphics.DrawImage(shown, new Rectangle(this.Left, this.Top, this.Width > 0 ? this.Width : shown.Width, this.Height > 0 ? this.Height : shown.Height));
            }
        }
    }

    /// <summary>A letter (or text) of the game's name, drawn in its font and colour.</summary>
    [Serializable]
    public class TextImageEx : ImageViewEx
    {
        public string Text = "";
        public Font TextFont;
        public Color ForeBrush = Color.Black;

        internal override void Draw(Graphics graphics)
        {
            if (!this.Visible)
            {
                return;
            }
            if (this.TextFont == null)
            {
                base.Draw(graphics);
                return;
            }
            using (SolidBrush brush = new SolidBrush(this.ForeBrush))
            {
                graphics.DrawString(this.Text ?? "", this.TextFont, brush, this.Left, this.Top);
            }
        }
    }

    /// <summary>A button picture of a title template.</summary>
    [Serializable]
    public class ButtonImgViewEx : ImageViewEx
    {
    }

    /// <summary>
    /// A group of elements: the letter groups of the name (Isfontlist), the buttons
    /// (Isbtnlist) or the character pictures (Ishalflist).
    /// </summary>
    [Serializable]
    public class ImageViewGroupEx : ItemContainer
    {
        public List<ItemContainer> Members = new List<ItemContainer>();
        public bool Isfontlist;
        public bool Isbtnlist;
        public bool Ishalflist;

        internal override void Draw(Graphics graphics)
        {
            if (!this.Visible)
            {
                return;
            }
            foreach (ItemContainer member in this.Members)
            {
                member.Draw(graphics);
            }
        }
    }
}

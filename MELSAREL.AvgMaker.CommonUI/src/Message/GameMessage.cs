using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.Message
{
    /// <summary>
    /// The project's dialogue box (System.Talk): where it stands on the screen, how high a text
    /// is when written into its text area, and a picture of the box with a line in it.
    /// A "\n" written as the two characters backslash and n breaks the line, as in the game.
    /// </summary>
    public class GameMessage
    {
        /// <summary>Whether the box is shown (a dialogue line can hide it).</summary>
        public bool IsShowWin = true;

        /// <summary>The box on the screen, in screen pixels (Y measured from the top).</summary>
        public System.Drawing.Rectangle TalkWin;

        private readonly MainProject pdata;
        private readonly TalkMessageData talk;
        private readonly BitmapImage back;
        private string name = "";
        private Color color = Colors.White;
        private string content = "";

        public GameMessage(MainProject pdata)
        {
            this.pdata = pdata;
            this.talk = pdata != null && pdata.System != null ? pdata.System.Talk : new TalkMessageData();
            this.back = LoadUI(this.talk.TalkWin.BackPic == null ? "" : this.talk.TalkWin.BackPic.name);
            int width = this.back != null ? this.back.PixelWidth : this.talk.TalkWin.P_viewW;
            int height = this.back != null ? this.back.PixelHeight : this.talk.TalkWin.P_viewH;
            int screenHeight = pdata != null && pdata.Screen_hash != null ? pdata.Screen_hash.Height : height;
            this.TalkWin = new System.Drawing.Rectangle(this.talk.TalkWin.X, screenHeight - height - this.talk.TalkWin.Y, width, height);
        }

        /// <summary>
        /// The box as a dialogue line shows it: its speaker, its text and whether the box is shown.
        /// </summary>
        public GameMessage(MainProject pdata, EventText text)
            : this(pdata)
        {
            if (text != null)
            {
                this.IsShowWin = text.ShowDialog;
                this.name = text.RoleName ?? "";
                this.content = text.Content ?? "";
                if (!string.IsNullOrEmpty(text.RoleColor))
                {
                    this.color = GameMessageString.StringToColorNew(text.RoleColor);
                }
            }
        }

        /// <summary>
        /// The height in pixels that the text takes in the box's text area, in the project's font.
        /// </summary>
        public int GetTextDrawHeight(string text)
        {
            return (int)Math.Ceiling(this.Format(text, Brushes.White).Height);
        }

        /// <summary>
        /// Sets the line the picture of the box shows: the speaker's name, the colour of the text
        /// and the text. The other arguments are part of the call shape; the picture does not use
        /// them.
        /// </summary>
        public void SetMessage(string name, System.Drawing.Color color, string text, string face, bool flag, bool flag2, int x, int y, bool flag3, int style)
        {
            this.name = name ?? "";
            this.color = Color.FromArgb(color.A, color.R, color.G, color.B);
            this.content = text ?? "";
        }

        /// <summary>
        /// A picture of the box: its background, the name window with the name, and the text in
        /// the text area.
        /// </summary>
        public ImageSource GetTalkImgae()
        {
            TalkWindow window = this.talk.TalkWin;
            NameWindow nameWindow = this.talk.NameWinS;
            BitmapImage nameBack = LoadUI(nameWindow.BackPic == null ? "" : nameWindow.BackPic.name);
            Rect box = new Rect(0, 0, Math.Max(1, this.TalkWin.Width), Math.Max(1, this.TalkWin.Height));
            Rect nameRect = nameBack == null ? Rect.Empty : new Rect(nameWindow.X, nameWindow.Y, nameBack.PixelWidth, nameBack.PixelHeight);
            Rect all = box;
            if (!nameRect.IsEmpty)
            {
                all.Union(nameRect);
            }
            Vector shift = new Vector(-all.X, -all.Y);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                if (this.back != null)
                {
                    context.DrawImage(this.back, Rect.Offset(box, shift));
                }
                if (!nameRect.IsEmpty)
                {
                    context.DrawImage(nameBack, Rect.Offset(nameRect, shift));
                }
                if (this.name.Length > 0)
                {
                    FormattedText nameText = this.Format(this.name, new SolidColorBrush(this.color), 0);
                    context.DrawText(nameText, new Point(nameWindow.X + nameWindow.P_x, nameWindow.Y + nameWindow.P_y) + shift);
                }
                FormattedText text = this.Format(this.content, new SolidColorBrush(this.color));
                context.PushClip(new RectangleGeometry(new Rect(new Point(window.P_x1, window.P_y1) + shift, new Size(Math.Max(0, window.P_viewW), Math.Max(0, window.P_viewH)))));
                context.DrawText(text, new Point(window.P_x1, window.P_y1) + shift);
                context.Pop();
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(all.Width), (int)Math.Ceiling(all.Height), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        private FormattedText Format(string text, Brush brush, int maxWidth = -1)
        {
            string fontName = this.pdata != null && this.pdata.System != null && !string.IsNullOrEmpty(this.pdata.System.FontName) ? this.pdata.System.FontName : "SimSun";
            int fontSize = this.pdata != null && this.pdata.System != null && this.pdata.System.FontSize > 0 ? this.pdata.System.FontSize : 24;
            string shown = GameMessageString.RemoveColors((text ?? "").Replace("\\n", "\n"));
            FormattedText formatted = new FormattedText(shown, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(fontName), fontSize, brush, 1.0);
            int width = maxWidth < 0 ? this.talk.TalkWin.P_viewW : maxWidth;
            if (width > 0)
            {
                formatted.MaxTextWidth = width;
            }
            return formatted;
        }

        private static BitmapImage LoadUI(string fileName)
        {
            string path = Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", "UI", fileName ?? "");
            return string.IsNullOrEmpty(fileName) || !File.Exists(path) ? null : ImageClass.LoadBitmapSource(path);
        }
    }
}

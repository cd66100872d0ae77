using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// One item of a SystemSetPic preview and the controls it is bound to: its picture or text,
    /// its place (ImageLocation, measured from an offset point such as the window it belongs to),
    /// the number boxes that show its X/Y, size and zoom, the button that chose its picture, the
    /// check box that shows or hides it, and the data it stands for (BindData).
    /// The constructor takes, after the place: the control that chose its picture or holds its
    /// text, its X/Y boxes, its check box, its BindData, whether it can be dragged, whether its
    /// size can be dragged, and the offset point. The last number the callers give (the kind of
    /// window the offset belongs to) is not used by the preview.
    /// </summary>
    public class BindItem
    {
        public BindType ImageType;
        public ImageSource ImageContent;
        public Point ImageLocation;
        public object BindControlsSoure;
        public object BindControlsXY;
        public object BindControlsWH;
        public object BindControlsZoom;
        public object BindData;
        public bool CanClick;
        public bool IsCanMove;
        /// <summary>True lets its size be changed by dragging its corner.</summary>
        public bool IsCanChange;
        /// <summary>True keeps width and height zoom equal when the corner is dragged.</summary>
        public bool IsEqualZoom = true;
        /// <summary>True keeps the item inside the preview while it is dragged.</summary>
        public bool IsLimitXY;
        public bool? IsVisible = true;
        public int ZIndex;
        public int GroupId;
        public int ID;
        /// <summary>Width and height of a text area or rectangle; 0 for a picture's own size.</summary>
        public int Width;
        public int Height;
        /// <summary>Zoom of a picture in percent, across and down.</summary>
        public float PicShowZoomW = 100;
        public float PicShowZoomH = 100;
        public string FontColor;
        public string FontName;
        public int FontSize;
        /// <summary>The index shown for a button item (the chosen button of the project).</summary>
        public string TextBtnShow;

        internal string Text = "";
        internal double OffsetX;
        internal double OffsetY;
        internal CheckBox BindCheckBox;
        internal FrameworkElement Element;
        internal BindItem Region;

        public BindItem(BindType imageType, object content, Point location, object bindControlsSoure = null, object[] bindControlsXY = null,
            CheckBox bindCheckBox = null, object bindData = null, bool? isCanMove = null, bool isCanChange = false, double offsetX = 0, double offsetY = 0, int level = 0)
        {
            this.ImageType = imageType;
            this.ImageLocation = location;
            this.BindControlsSoure = bindControlsSoure;
            this.BindControlsXY = bindControlsXY;
            this.BindCheckBox = bindCheckBox;
            this.BindData = bindData;
            this.IsCanMove = isCanMove ?? false;
            this.IsCanChange = isCanChange;
            this.OffsetX = offsetX;
            this.OffsetY = offsetY;
            if (bindCheckBox != null)
            {
                this.IsVisible = bindCheckBox.IsChecked == true;
            }
            this.SetContent(content);
        }

        /// <summary>
        /// A text drawn in the given font (size, name, colour).
        /// </summary>
        public BindItem(BindType imageType, object content, Point location, object bindControlsSoure, object[] bindControlsXY,
            CheckBox bindCheckBox, object bindData, int fontSize, string fontName, string fontColor, bool? isCanMove = null, bool isCanChange = false)
            : this(imageType, content, location, bindControlsSoure, bindControlsXY, bindCheckBox, bindData, isCanMove, isCanChange)
        {
            this.FontSize = fontSize;
            this.FontName = fontName;
            this.FontColor = fontColor;
        }

        /// <summary>
        /// Zoom of a picture in percent, the same across and down.
        /// </summary>
        public float PicShowZoom
        {
            get { return this.PicShowZoomW; }
            set
            {
                this.PicShowZoomW = value;
                this.PicShowZoomH = value;
            }
        }

        /// <summary>
        /// A text item takes the text; a picture item takes an image or a path, relative to the
        /// project's Graphics folder (Graphics\Button for BindType.button) unless it is absolute.
        /// </summary>
        internal void SetContent(object content)
        {
            if (content is ImageSource)
            {
                this.ImageContent = (ImageSource)content;
            }
            else if (this.ImageType == BindType.Text)
            {
                this.Text = content == null ? "" : content.ToString();
            }
            else
            {
                this.ImageContent = LoadPicture(content as string, this.ImageType == BindType.button ? "Button" : "");
            }
        }

        internal static ImageSource LoadPicture(string path, string folder)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (!System.IO.Path.IsPathRooted(path))
            {
                if (path.StartsWith("Graphics\\") || path.StartsWith("Graphics/"))
                {
                    path = System.IO.Path.Combine(GlobalTempVar.ProjectPath ?? "", path);
                }
                else
                {
                    path = System.IO.Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", folder, path);
                }
            }
            return System.IO.File.Exists(path) ? ImageClass.LoadBitmapSource(path) : null;
        }

        /// <summary>Where the item lies on the game screen.</summary>
        internal Point Absolute
        {
            get { return new Point(this.ImageLocation.X + this.OffsetX, this.ImageLocation.Y + this.OffsetY); }
        }
    }
}

/*
 * Lets the user edit a bubble event's dialog image and its four margins, with a live preview.
 * SetParamsEvent must run before the control loads, because the Loaded handler and every other
 * handler read the event it stores and the parent window it records. On load, GetDefaultBitmap
 * picks a default image into the project's image\gui folder when the event has none. Picking a
 * file stores its name and calls UpdateImage, which scales the image onto controlDraw and adds
 * four dashed guide lines keyed by the names of the margin up-down controls. Margin changes move
 * the matching line by the difference from the value last recorded in the before* fields and
 * resize the image element's padding. OK hands the event back to the parent window, and both
 * buttons close it.
 */
using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.EventEdit.AirBubbleEffect.CustomerControls
{
    /// <summary>
    /// ParameterSetting.xaml 的交互逻辑
    /// </summary>
    public partial class ParameterSettingControl : UserControl
    {
        /// <summary>
        /// The event being edited. Edits are made in place on the instance passed to
        /// SetParamsEvent, and the OK handler hands this same instance back.
        /// </summary>
        private DataStructure.EventClass.EventBubble mainEidtEvent;
        /// <summary>
        /// Receives isOk and returnEvent and is closed by the OK and Cancel handlers, so those
        /// buttons work only after SetParamsEvent has run.
        /// </summary>
        private EditAirBubbleEffectWindow parentWindow;
        /// <summary>
        /// 默认图片路径
        /// </summary>
        private string defaultPath = string.Empty;
        /// <summary>
        /// Preview elements keyed by name. The guide-line keys equal the Name of the NumericUpDown
        /// that drives each line, so the margin handler can pass the sender's Name straight to
        /// ChangeElementLoaction. UpdateImage rebuilds the whole dictionary.
        /// </summary>
        private Dictionary<string, CommonUI.PicControl.CustomerElement> controlDic = new Dictionary<string, CommonUI.PicControl.CustomerElement>();
        /// <summary>
        /// 图片临时缓存
        /// </summary>
        private BitmapImage tempImage;
        /// <summary>
        /// 预览区域生成的缩放比例
        /// </summary>
        private float zoom = 1.0F;
        /// <summary>
        /// Last margin value already applied to each guide line. The margin handler moves a line by
        /// the difference between the new value and this one, so these must match where the line
        /// actually sits. UpdateImage sets them, and so does each handler branch.
        /// </summary>
        private int beforeTop;
        private int beforeBottom;
        private int beforeLeft;
        private int beforeRight;
        public ParameterSettingControl()
        {
            InitializeComponent();

        }
        /// <summary>
        /// 设置检查窗口控件
        /// </summary>
        public void SetCheckControl(CheckControl checkCotrl)
        {
            // Clearing first makes repeated calls replace the check control instead of stacking
            // several.
            this.gridCheck.Children.Clear();
            this.gridCheck.Children.Add(checkCotrl);
        }
        /// <summary>
        /// 设置文本参数
        /// </summary>
        public void SetParamsText(string[] textArr)
        {
            // A null array leaves every label as it is. A non-null array needs at least 15
            // entries, because index 14 is read; indices 0, 1 and 4 are not used here.
            if (textArr != null)
            {
                this.buttonOk.Content = textArr[2];
                this.buttonCancel.Content = textArr[3];
                this.lblStopFrame.Content = textArr[5];
                this.lblContent.Content = textArr[6];
                this.lblStartX.Content = textArr[7];
                this.lblStartY.Content = textArr[8];
                this.lblShowWidth.Content = textArr[9];
                this.lblShowHeight.Content = textArr[10];
                this.lblMarginTop.Content = textArr[11];
                this.lblMarginBottom.Content = textArr[12];
                this.lblMarginLeft.Content = textArr[13];
                this.lblMarginRight.Content = textArr[14];
            }
        }
        /// <summary>
        /// 设置参数事件
        /// </summary>
        public void SetParamsEvent(EventBase returnEvent, EditAirBubbleEffectWindow parentWin)
        {
            this.mainEidtEvent = returnEvent as DataStructure.EventClass.EventBubble;
            // Making the event the DataContext lets any bindings in this control's markup resolve
            // against it.
            this.DataContext = mainEidtEvent;
            // When DialogPath is empty, this shows only the gui directory path.
            this.nudContent.SetText(GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\" + mainEidtEvent.DialogPath);
            this.ChangeMarginEnable();
            // The parent is stored last, after the text and margin state are set up.
            this.parentWindow = parentWin;
        }
        /// <summary>
        /// 改变margin的启用状态
        /// </summary>
        private void ChangeMarginEnable()
        {

            // Margins are disabled when no image is chosen or when the name equals this literal
            // file name. Any other name enables all four controls.
            if (string.IsNullOrEmpty(mainEidtEvent.DialogPath) || mainEidtEvent.DialogPath == "UI_01_101.jpg")
            {
                nudMarginTop.IsEnabled = false;
                nudMarginLeft.IsEnabled = false;
                nudMarginBottom.IsEnabled = false;
                nudMarginRight.IsEnabled = false;
            }
            else
            {
                nudMarginTop.IsEnabled = true;
                nudMarginLeft.IsEnabled = true;
                nudMarginBottom.IsEnabled = true;
                nudMarginRight.IsEnabled = true;
            }
        }
        /// <summary>
        /// 确认设置
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // isOk and returnEvent are set before Close so the parent window can read them once
            // the dialog is closed. The event is also marked open and given a fixed description
            // text.
            this.parentWindow.isOk = true;
            mainEidtEvent.IsOpen = true;
            mainEidtEvent.Description = "折叠背景";
            this.parentWindow.returnEvent = mainEidtEvent;
            this.parentWindow.Close();
        }
        /// <summary>
        /// 取消事件
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves returnEvent unset. The margins and DialogPath were still changed on
            // the passed-in event object.
            this.parentWindow.isOk = false;
            this.parentWindow.Close();
        }
        /// <summary>
        /// 初始加载时将会进行绘制
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Acts only when DialogPath is empty. The preview itself is built by UpdateImage when
            // a file choice is reported.
            this.GetDefaultBitmap();
        }
        /// <summary>
        /// 获取默认图片
        /// </summary>
        private void GetDefaultBitmap()
        {
            //如果图片值为空的时候，则会根据默认图片的值来选择，如果默认图片还是没有则为空，从目录里面遍历相关图片赋值
            if (string.IsNullOrEmpty(mainEidtEvent.DialogPath))
            {
                //调试目录
                string debugImageGuiDir = GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\";
                // The directory is created first so that GetFiles does not throw on a missing
                // folder.
                if (!Directory.Exists(debugImageGuiDir))
                    RENVALOR.FileClass.BuildDir(debugImageGuiDir);
                // Only the files at the top level of the gui folder are searched.
                string[] imageStr = Directory.GetFiles(debugImageGuiDir);
                //判断是否是在图片gui目录里面
                foreach (string item in imageStr)
                {
                    // The test uses Contains, so any file whose name includes the default name
                    // matches. The first match sets DialogPath and ends the method.
                    if (RENVALOR.FileClass.GetFileName(item).Contains(StaticString.UI_101_JPG))
                    {
                        mainEidtEvent.DialogPath = StaticString.UI_101_JPG;
                        // defaultPath is always built from the default name, not from the matched
                        // item's own name.
                        this.defaultPath = GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\" + mainEidtEvent.DialogPath;
                        this.nudContent.SetText(defaultPath);
                        return;
                    }
                }

                //取默认目录
                string defaultDir = AppDomain.CurrentDomain.BaseDirectory + "Image\\";
                // This is the application's own Image folder, beside the executable, created when
                // it is missing.
                if (!Directory.Exists(defaultDir))
                    RENVALOR.FileClass.BuildDir(defaultDir);
                string[] files = Directory.GetFiles(defaultDir);
                // Every file with a listed extension, or with a name containing the default name,
                // is a candidate. The loop stops at the first candidate for which the default file
                // already exists in the gui folder. Otherwise it copies the candidate there and
                // goes on to the next file, so several candidates can be copied in one pass.
                foreach (string item in files)
                {
                    // The extension, as returned by GetEndFile, is compared in upper case; the
                    // default file is matched by its name.
                    if (RENVALOR.FileClass.GetEndFile(item) == "PNG"
                      || RENVALOR.FileClass.GetEndFile(item) == "JPEG"
                      || RENVALOR.FileClass.GetEndFile(item) == "BMP"
                      || RENVALOR.FileClass.GetEndFile(item) == "GIF"
                      || RENVALOR.FileClass.GetFileName(item).Contains(StaticString.UI_101_JPG))
                    {
                        // DialogPath becomes the default name whichever file matched.
                        mainEidtEvent.DialogPath = StaticString.UI_101_JPG;
                        this.defaultPath = GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\" + mainEidtEvent.DialogPath;
                        this.nudContent.SetText(defaultPath);
                        if (File.Exists(defaultPath))
                            return;
                        BrineLin.ImageClass.CopyImage(item
                            , GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\");
                    }
                }
            }
        }
        /// <summary>
        /// 当选择文件路径改变的时候
        /// </summary>
        private void nudContent_SetOver(object sender, EventArgs e)
        {
            // A null or empty result leaves DialogPath unchanged, but the margin state and the
            // preview are still refreshed. Only the first path is used, and only its file name is
            // stored, so the image is always loaded from the project's image\gui folder.
            if (this.nudContent.returns != null && this.nudContent.returns.Length > 0)
                this.mainEidtEvent.DialogPath = RENVALOR.FileClass.GetFileName(this.nudContent.returns[0]);

            this.ChangeMarginEnable();
            this.UpdateImage();
        }
        /// <summary>
        /// 更新图片
        /// </summary>
        public void UpdateImage()
        {
            // Clearing both the canvas and the dictionary makes each call rebuild all five
            // elements from scratch. Free-coordinate mode is turned off for this initial layout,
            // and the margin handler turns it back on.
            this.controlDraw.ClearAllChildren();
            this.controlDic.Clear();
            this.controlDraw.SetFreeCoordinate(false);
            if (!string.IsNullOrEmpty((mainEidtEvent.DialogPath)) && controlDic.ContainsKey("MainElement"))
            {
                this.controlDraw.ChangeElementImageSource("MainElement", BrineLin.ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\" + mainEidtEvent.DialogPath));
            }
            else if (!string.IsNullOrEmpty((mainEidtEvent.DialogPath)))
            {
                // When the loader gives null, nothing is drawn and the before* values keep their
                // previous contents.
                this.tempImage = BrineLin.ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "image\\gui\\" + mainEidtEvent.DialogPath);
                if (tempImage != null)
                {
                    //得到当前屏幕缩放显示比例
                    float temp = (float)this.controlDraw.Width / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width;
                    // zoom takes the larger of the width and height ratios between the canvas and
                    // the project screen size. For example, a 640×480 canvas and a 1280×720 screen
                    // give 0.5 and about 0.667, so zoom becomes 0.667.
                    float temp2 = (float)this.controlDraw.Height / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
                    // Three bands follow: above 1, zoom is clamped to 1 and the image keeps its
                    // pixel size; at or below 0.5, zoom is clamped to 0.5 and the image is halved;
                    // between them, the image is scaled by zoom. For example, a 300×200 image at
                    // zoom 0.667 gives a rect of about 200×133.
                    if (temp > temp2)
                        this.zoom = temp;
                    else
                        this.zoom = temp2;
                    //获取图片当前图片实际大小
                    //绘制显示文本块
                    Size rect = new Size(this.tempImage.PixelWidth, this.tempImage.PixelHeight);
                    //若原图过大,缩放显示图片
                    if (this.zoom > 1)
                    {
                        rect = new Size(this.tempImage.PixelWidth, this.tempImage.PixelHeight);
                        this.zoom = 1;
                    }
                    else if (this.zoom <= 0.5)
                    {
                        rect = new Size(this.tempImage.PixelWidth * 0.5, this.tempImage.PixelHeight * 0.5);
                        this.zoom = 0.5F;
                    }
                    else if (this.zoom > 0.5)
                    {
                        rect = new Size(this.tempImage.PixelWidth * this.zoom, this.tempImage.PixelHeight * this.zoom);
                    }

                    // The clamped zoom is passed to the canvas before any element is created.
                    this.controlDraw.SetZoom(this.zoom);

                    //绘制主要image元素，放在画布中间
                    CommonUI.PicControl.CustomerElement mainElement = new CommonUI.PicControl.CustomerElement(this.tempImage, new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom, (this.controlDraw.Height - rect.Height) / 2 / this.zoom), new Point(0, 0), this.zoom, rect);
                    // The element's position centres the scaled rect and is then divided by zoom,
                    // so positions are given in unscaled units. For example, a canvas 640 wide and
                    // a rect 200 wide give (640 - 200) / 2 / 0.667 = 330.
                    mainElement.Name = "MainElement";
                    mainElement.Content = "选择图片后，此处可预览折叠图片的区域";
                    mainElement.Foreground = new SolidColorBrush(Colors.Gray);
                    // The font and the padding scale with zoom, matching the scaled image.
                    mainElement.FontSize = GlobalObject.GlobalTempVar.Pdata.System.FontSize * this.zoom;
                    //设置内部边距
                    mainElement.Padding = new Thickness(mainEidtEvent.MarginLeft * this.zoom, mainEidtEvent.MarginTop * this.zoom, mainEidtEvent.MarginRight * this.zoom, mainEidtEvent.MarginBottom * this.zoom);
                    this.controlDic.Add("MainElement", mainElement);

                    //绘制竖着的线
                    BitmapImage bitmap = this.DrawLine(1, 1280);
                    // Offset by MarginLeft from the left edge. The line is not selectable, so it
                    // moves only through the up-down controls.
                    CommonUI.PicControl.CustomerElement topLine = new CommonUI.PicControl.CustomerElement(bitmap, new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom, -1 / 2d * 1280), new Point(mainEidtEvent.MarginLeft, 0), this.zoom, new Size(1, 1280));
                    topLine.Name = "nudMarginLeft";
                    topLine.CanSelect = false;
                    this.controlDic.Add("nudMarginLeft", topLine);

                    // Offset from the left edge by the pixel width minus MarginRight. For example,
                    // a 300-pixel-wide image with MarginRight 20 puts this line at 280.
                    CommonUI.PicControl.CustomerElement bottomLine = new CommonUI.PicControl.CustomerElement(bitmap, new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom, -1 / 2d * 1280), new Point(this.tempImage.PixelWidth - mainEidtEvent.MarginRight, 0), this.zoom, new Size(1, 1280));
                    bottomLine.Name = "nudMarginRight";
                    bottomLine.CanSelect = false;
                    this.controlDic.Add("nudMarginRight", bottomLine);
                    //绘制横着的线
                    BitmapImage bitmap2 = this.DrawLine(1280, 1);
                    // Offset downward by MarginTop.
                    CommonUI.PicControl.CustomerElement leftLine = new CommonUI.PicControl.CustomerElement(bitmap2, new Point(-1 / 2d * 1280, (this.controlDraw.Height - rect.Height) / 2 / this.zoom), new Point(0, mainEidtEvent.MarginTop), this.zoom, new Size(1280, 1));
                    leftLine.Name = "nudMarginTop";
                    leftLine.CanSelect = false;
                    this.controlDic.Add("nudMarginTop", leftLine);

                    // Offset by the pixel height minus MarginBottom, so a larger bottom margin
                    // moves the line up.
                    CommonUI.PicControl.CustomerElement rightLine = new CommonUI.PicControl.CustomerElement(bitmap2, new Point(-1 / 2d * 1280, (this.controlDraw.Height - rect.Height) / 2 / this.zoom), new Point(0, this.tempImage.PixelHeight - mainEidtEvent.MarginBottom), this.zoom, new Size(1280, 1));
                    rightLine.Name = "nudMarginBottom";
                    rightLine.CanSelect = false;
                    this.controlDic.Add("nudMarginBottom", rightLine);

                    //开始绘制
                    this.controlDraw.StartDraw(this.controlDic.Values.ToList());

                    // These values are the baseline for the deltas that the margin handler
                    // computes.
                    this.beforeTop = mainEidtEvent.MarginTop;
                    this.beforeBottom = mainEidtEvent.MarginBottom;
                    this.beforeLeft = mainEidtEvent.MarginLeft;
                    this.beforeRight = mainEidtEvent.MarginRight;
                }
            }
            else if (controlDic.ContainsKey("MainElement"))
            {
                controlDic["MainElement"].ImageSource = null;
            }
        }
        /// <summary>
        /// 绘制线
        /// </summary>
        private BitmapImage DrawLine(int width, int height)
        {
            // Any exception while drawing or encoding returns null instead of a bitmap.
            BitmapImage tempBit = null;
            try
            {
                Bitmap temp = new Bitmap(width, height);
                Graphics g = Graphics.FromImage(temp);
                //使用2px大小像素的虚线
                System.Drawing.Pen runpan = new System.Drawing.Pen(new System.Drawing.SolidBrush(System.Drawing.Color.Black), 2);
                // GDI+ scales dash-pattern lengths by the pen width, so with a pen width of 2 this
                // gives 6-pixel dashes and 6-pixel gaps.
                runpan.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                runpan.DashPattern = new float[] { 3, 3 };
                //绘制行
                if (width == 1)
                    g.DrawLine(runpan, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, temp.Height));
                else
                    g.DrawLine(runpan, new System.Drawing.Point(0, 0), new System.Drawing.Point(temp.Width, 0));
                //从流中加载到画布
                using (MemoryStream ms = new MemoryStream())
                {
                    // The drawing is encoded as PNG. The BitmapImage then gets its own stream of
                    // those bytes, because ms is disposed when the using block ends.
                    temp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    tempBit = new BitmapImage();
                    tempBit.BeginInit();
                    tempBit.StreamSource = new MemoryStream(ms.ToArray());
                    tempBit.EndInit();
                }
                // The GDI+ objects are released once their content has been copied into the WPF
                // image.
                g.Dispose();
                temp.Dispose();
                runpan.Dispose();
            }
            catch (Exception)
            {
                return null;
            }
            return tempBit;
        }
        /// <summary>
        /// 进行余白值添加的操作改变Margin
        /// </summary>
        private void nudMarginTop_ValueChanged(object sender, EventArgs e)
        {
            // Value changes made before the control is loaded, and any made before a preview image
            // exists, are ignored.
            if (IsLoaded)
            {
                if (this.tempImage != null)
                {
                    Point temp = new Point(0, 0);
                    // Free-coordinate mode is switched on before any line is moved.
                    this.controlDraw.SetFreeCoordinate(true);
                    //获取图片当前图片实际大小
                    //绘制显示文本块
                    Size rect = new Size(this.tempImage.PixelWidth, this.tempImage.PixelHeight);
                    //若原图过大,缩放显示图片
                    if (this.zoom > 1)
                    {
                        rect = new Size(this.tempImage.PixelWidth, this.tempImage.PixelHeight);
                        this.zoom = 1;
                    }
                    else if (this.zoom <= 0.5)
                    {
                        rect = new Size(this.tempImage.PixelWidth * 0.5, this.tempImage.PixelHeight * 0.5);
                        this.zoom = 0.5F;
                    }
                    else if (this.zoom > 0.5)
                    {
                        rect = new Size(this.tempImage.PixelWidth * this.zoom, this.tempImage.PixelHeight * this.zoom);
                    }
                    // flag is false where temp holds an absolute position built the same way as in
                    // UpdateImage (a reset). It is true where temp holds only the difference from
                    // the previous value.
                    bool flag = true;
                    //如果上边距改变
                    if (sender is CommonUI.NumericUpDown && (sender as CommonUI.NumericUpDown).Name == "nudMarginTop")
                    {
                        // A negative top margin puts the line back on the image's top edge and
                        // resets both the control and beforeTop to 0.
                        if (mainEidtEvent.MarginTop < 0)
                        {
                            temp = new Point(-640, (this.controlDraw.Height - rect.Height) / 2 / this.zoom);
                            beforeTop = 0;
                            this.nudMarginTop.Value = 0;
                            flag = false;
                        }
                        else if ((mainEidtEvent.MarginTop - beforeTop) * this.zoom >= this.tempImage.PixelHeight * this.zoom)
                        {
                            temp = new Point(-640, (this.controlDraw.Height - rect.Height) / 2 / this.zoom + 10);
                            beforeTop = 10;
                            this.nudMarginTop.Value = 10;
                            flag = false;
                        }
                        else
                        {
                            // Normal case: moving from beforeTop 20 to 35 moves the line down by
                            // (0, 15).
                            temp = new Point(0, mainEidtEvent.MarginTop - beforeTop);
                            beforeTop = mainEidtEvent.MarginTop;
                        }
                    }
                    else if (sender is CommonUI.NumericUpDown && (sender as CommonUI.NumericUpDown).Name == "nudMarginLeft")
                    {
                        // Same rules as the top margin, applied along the x axis to the left line.
                        if (mainEidtEvent.MarginLeft < 0)
                        {
                            temp = new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom, -640);
                            beforeLeft = 0;
                            this.nudMarginLeft.Value = 0;
                            flag = false;
                        }
                        else if ((mainEidtEvent.MarginLeft - beforeLeft) * this.zoom >= this.tempImage.PixelWidth * this.zoom)
                        {
                            temp = new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom + 10, -640);
                            beforeLeft = 10;
                            this.nudMarginLeft.Value = 10;
                            flag = false;
                        }
                        else
                        {
                            temp = new Point(mainEidtEvent.MarginLeft - beforeLeft, 0);
                            beforeLeft = mainEidtEvent.MarginLeft;
                        }
                    }
                    else if (sender is CommonUI.NumericUpDown && (sender as CommonUI.NumericUpDown).Name == "nudMarginBottom")
                    {
                        if (Math.Abs(-(mainEidtEvent.MarginBottom - beforeBottom)) < 0)
                        {
                            temp = new Point(-640, (this.controlDraw.Height - rect.Height) / 2 / this.zoom + this.tempImage.PixelHeight);
                            beforeBottom = 0;
                            this.nudMarginBottom.Value = 0;
                            flag = false;
                        }
                        else if (Math.Abs(-(mainEidtEvent.MarginBottom - beforeBottom)) * this.zoom >= this.tempImage.PixelHeight * this.zoom)
                        {
                            temp = new Point(-640, (this.controlDraw.Height - rect.Height) / 2 / this.zoom + this.tempImage.PixelHeight - 10);
                            beforeBottom = 10;
                            this.nudMarginBottom.Value = 10;
                            flag = false;
                        }
                        else
                        {
                            // The delta is negated because the line is measured from the bottom
                            // edge. Going from 10 to 30 moves the line by (0, -20), which is
                            // upward.
                            temp = new Point(0, -(mainEidtEvent.MarginBottom - beforeBottom));
                            beforeBottom = mainEidtEvent.MarginBottom;
                        }
                    }
                    else if (sender is CommonUI.NumericUpDown && (sender as CommonUI.NumericUpDown).Name == "nudMarginRight")
                    {
                        if (Math.Abs(-(mainEidtEvent.MarginRight - beforeRight)) < 0)
                        {
                            temp = new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom + this.tempImage.PixelWidth, -640);
                            beforeRight = 0;
                            this.nudMarginRight.Value = 0;
                            flag = false;
                        }
                        else if (Math.Abs(-(mainEidtEvent.MarginRight - beforeRight)) * this.zoom >= this.tempImage.PixelWidth * this.zoom)
                        {
                            temp = new Point((this.controlDraw.Width - rect.Width) / 2 / this.zoom + this.tempImage.PixelWidth - 10, -640);
                            beforeRight = 10;
                            this.nudMarginRight.Value = 10;
                            flag = false;
                        }
                        else
                        {
                            // Negated for the same reason, so a larger right margin moves the line
                            // to the left.
                            temp = new Point(-(mainEidtEvent.MarginRight - beforeRight), 0);
                            beforeRight = mainEidtEvent.MarginRight;
                        }
                    }

                    //因为这些NUD限制最大值，要预留出其他值
                    this.nudMarginBottom.MaxValue = this.nudMarginTop.MaxValue = this.tempImage.PixelHeight - (mainEidtEvent.MarginBottom + mainEidtEvent.MarginTop);
                    // Each pair's maximum is the image size minus the sum of both opposite
                    // margins. For example, a 200-pixel-high image with top 30 and bottom 20 gives
                    // a maximum of 150 for both the top and bottom controls.
                    this.nudMarginLeft.MaxValue = this.nudMarginRight.MaxValue = this.tempImage.PixelWidth - (mainEidtEvent.MarginRight + mainEidtEvent.MarginLeft);

                    // Exceptions from moving a line are discarded so that the padding update below
                    // still runs.
                    if (this.controlDic.ContainsKey("MainElement"))
                    {
                        try
                        {
                            //移动对应的线
                            this.controlDraw.ChangeElementLoaction((sender as CommonUI.NumericUpDown).Name, temp, flag);
                        }
                        catch (Exception)
                        {
                        }
                        //改变区域
                        controlDic["MainElement"].Padding = new Thickness(mainEidtEvent.MarginLeft * this.zoom, mainEidtEvent.MarginTop * this.zoom, mainEidtEvent.MarginRight * this.zoom, mainEidtEvent.MarginBottom * this.zoom);
                    }
                }
            }
        }
    }
}

/*
 * Edits a picture-show event in a WPF dialog, with a live preview in an ImageControl. The
 * constructor and SetEvent hand an event to Init, and Loaded reads it back from returnEvent into
 * _mainEvent. Loaded then picks background or chip mode from the picture type, builds the preview
 * and calls IniteEvent to copy the event's fields into the controls. After that, control handlers
 * push their values into the preview, and the preview's mouse events push coordinates back into
 * the numeric boxes. On OK, MakeEvent copies the controls back into _mainEvent, which becomes
 * returnEvent.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using BrineLin;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// EditPicShowWindow.xaml 的交互逻辑
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.PicShow", InfoAttribute.ModeType.Hard, EventID.PicShow)]
    public partial class EditPicShowWindow : EditorWindowBase, IEdit
    {
        /// <summary>
        /// 临时图片
        /// </summary>
        private BitmapImage _tempImage;

        /// <summary>
        /// 是否为背景
        /// </summary>
        private bool _isBack = true;

        /// <summary>
        /// 自定义字符
        /// </summary>
        private string _showCustomMsg = "";

        /// <summary>
        /// 自定义变量
        /// </summary>
        private string _showVarMsg = "";

        /// <summary>
        /// 读取出来的PicType
        /// </summary>
        private int _picType;

        /// <summary>
        /// 编辑中的事件
        /// </summary>
        private EventPicShow _mainEvent;

        /// <summary>
        /// Loaded overwrites this with the event's PicId whenever PicId is nonzero, so a value set
        /// from outside only survives when PicId is 0; for example PicType = 5 with PicId 0 keeps 5
        /// and opens in chip mode.
        /// </summary>
        public int PicType
        {
            get { return _picType; }
            set { _picType = value; }
        }
        /// <summary>
        /// 预览显示的图片控件
        /// </summary>
        ImageControl _imageControl;


        /// <summary>
        /// 事件初始化
        /// </summary>
        public EditPicShowWindow():base()
        {
            // Events raised by controls while InitializeComponent builds the form can reach
            // handlers before _imageControl is assigned below, which is why several handlers check
            // _imageControl for null.
            InitializeComponent();

            // A fresh EventPicShow is passed to Init so the window starts from a default event,
            // and SetEvent later replaces it with a clone of the caller's event.
            var blank = new EventPicShow();

            Init(blank);

            // The preview control is only created here; it is sized and added to gridPre in
            // Loaded.
            _imageControl = new ImageControl();
        }

        /// <summary>
        /// 窗口加载完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditPicShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title comes from the localized resource keyed by this assembly's name, keeping
            // only the text before the first '|' (or the whole string if there is none).
            this.LblTitle = LangClass.GetResourceByKey(this.GetType().Assembly.GetName().Name).Split('|')[0];

            _mainEvent = returnEvent as EventPicShow;

            // A nonzero PicId on the event wins over PicType; a PicId of 0 keeps whatever PicType
            // was already set.
            if (_mainEvent.PicId != 0)
            {
                _picType = _mainEvent.PicId;
            }

            // Only types 1, 2 and 23 put the window into background mode; every other value,
            // including 0, gives chip mode. For example PicId 23 gives _isBack = true, a locked ID
            // box and hidden position buttons.
            _isBack = _picType == 1 || _picType == 2 || _picType == 23 ? true : false;

            _imageControl.IsAnchor = true;
            _imageControl.IsBack = _isBack;

            _imageControl.Width = gridPre.Width;
            _imageControl.Height = gridPre.Height;
            _imageControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            _imageControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // Dragging the image copies its position into NumUpDownX/Y through MouseImageMove, and
            // dragging the anchor switches to a custom anchor through MouseAnchorMove.
            _imageControl.mouseImageMove += new MouseEventHandler(MouseImageMove);
            _imageControl.mouseAnchorMove += new MouseEventHandler(MouseAnchorMove);

            gridPre.Children.Add(_imageControl);

            // The ID box is filled before IniteEvent runs and before the chip-mode range of 3 to
            // 22 is applied below.
            NumUpDownID.Value = _picType;

            IniteEvent();

            if (_isBack)
            {
                // In background mode the picker gets the GAMEBACK FileIn value and the ID box is
                // disabled, so the picture type cannot be changed here.
                txtBtnPic.FileIn = "GAMEBACK";
                NumUpDownID.IsEnabled = false;
            }
            else
            {
                txtBtnPic.FileIn = "GAMECHIP";
                // The chip range 3 to 22 excludes the background types 1, 2 and 23, so the ID box
                // cannot move a chip event into background mode.
                NumUpDownID.MinValue = 3;
                NumUpDownID.MaxValue = 22;
            }

            // Given the check above, _picType can only be zero or negative here if PicId was zero
            // or negative, and the box then shows that PicId.
            if (_picType <= 0)
            {
                NumUpDownID.Value = _mainEvent.PicId;
            }

            // The left, center and right position buttons are only shown for chips.
            btnLeft.Visibility = _isBack ? Visibility.Hidden : Visibility.Visible;
            btnCenter.Visibility = _isBack ? Visibility.Hidden : Visibility.Visible;
            btnRight.Visibility = _isBack ? Visibility.Hidden : Visibility.Visible;

            // The preview path is rebuilt from the project path, "/Material/Image/" and the
            // event's relative PicPath after IniteEvent has filled the controls.
            _imageControl.BitMapPath = GlobalObject.GlobalTempVar.ProjectPath + "/Material/Image/" + _mainEvent.PicPath;

            NumUpDownID.Focus();
            NumUpDownID.SelectAll = true;
        }

        /// <summary>
        /// 初始化显示
        /// </summary>
        private void IniteEvent()
        {
            // Any exception while filling the controls is caught and ignored, so the controls
            // after the failing step keep their XAML values.
            try
            {
                //重新读取精灵资料
                _imageControl.BitMapPath = GlobalObject.GlobalTempVar.ProjectPath + "/Material/Image/" + _mainEvent.PicPath;

                // In picture mode, returns[0] receives the relative PicPath. MakeEvent only strips
                // the project prefix, so an unchanged relative path is saved back as is.
                if (!_mainEvent.IsUserStrAssigned)
                {
                    //图片、字串设定
                    txtBtnPic.SetText(_mainEvent.PicPath, false);
                    txtBtnPic.returns = new string[2] { _mainEvent.PicPath, "" };
                    radioBtnSetPic.IsChecked = true;
                }
                else
                {
                    radioBtnStringPic.IsChecked = true;
                }

                // If the image cannot be loaded (null), the preview source is left as it was, and
                // _tempImage stays null, which disables the position buttons.
                _tempImage = ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "/Material/Image/" + _mainEvent.PicPath);

                if (_tempImage != null)
                {
                    _imageControl.ImageSourceShow = _tempImage;
                    _imageControl.BitMapPath = GlobalObject.GlobalTempVar.ProjectPath + "/Material/Image/" + _mainEvent.PicPath;
                }

                //坐标初始化
                if (_mainEvent.IsAssigned)
                {
                    // In variable mode, X and Y are zero-based indexes into GameVar.Data shown
                    // one-based. For example X = 4 displays "V5：" plus the name of variable 4,
                    // with returns[0] = "4". The numeric X/Y boxes are not filled in this branch.
                    NumUpDownZoomX.Value = _mainEvent.ZoomX;
                    NumUpDownZoomY.Value = _mainEvent.ZoomY;
                    _imageControl.Mirror = _mainEvent.IsMirror;
                    txtBtnX.SetText("V" + (_mainEvent.X+1) + "：" + GlobalObject.GlobalTempVar.Pdata.GameVar.Data[_mainEvent.X].Name, false);
                    txtBtnX.returns = new string[2] { "" + _mainEvent.X, "" };
                    txtBtnY.SetText("V" + (_mainEvent.Y+1) + "：" + GlobalObject.GlobalTempVar.Pdata.GameVar.Data[_mainEvent.Y].Name, false);
                    txtBtnY.returns = new string[2] { "" + _mainEvent.Y, "" };
                    radioBtnVarSet.IsChecked = true;
                }
                else
                {
                    // In fixed mode, X and Y are plain coordinates for the numeric boxes, and both
                    // variable pickers are reset to the first variable.
                    NumUpDownZoomX.Value = _mainEvent.ZoomX;
                    NumUpDownZoomY.Value = _mainEvent.ZoomY;
                    NumUpDownX.Value = _mainEvent.X;
                    NumUpDownY.Value = _mainEvent.Y;
                    _imageControl.Mirror = _mainEvent.IsMirror;
                    txtBtnX.SetText("V" + (1) + "："+ GlobalObject.GlobalTempVar.Pdata.GameVar.Data[0].Name, false);
                    // This default is the zero-based index of the first variable, matching the
                    // "V1" label. MakeEvent can parse it if variable mode is chosen and the
                    // variable buttons are never set.
                    txtBtnX.returns = new string[2] { "0", "" };
                    txtBtnY.SetText("V" + (1) + "：" + GlobalObject.GlobalTempVar.Pdata.GameVar.Data[0].Name, false);
                    txtBtnY.returns = new string[2] { "0", "" };
                    radioBtnSet.IsChecked = true;
                }

                // A negative string ID is clamped to 0 here, before it is used as an index into
                // GameStr.Data and shown one-based. For example -1 becomes 0 and displays "S1："
                // plus the first string's name.
                if (_mainEvent.UserAssignedStrID < 0)
                {
                    _mainEvent.UserAssignedStrID = 0;
                }

                // returns[0] holds the string index that MakeEvent parses, and returns[1] holds
                // the name used in the label on the next line.
                txtBtnString.returns = new string[2] { _mainEvent.UserAssignedStrID.ToString(), GlobalObject.GlobalTempVar.Pdata.GameStr.Data[_mainEvent.UserAssignedStrID<0?0: _mainEvent.UserAssignedStrID].Name };
                txtBtnString.SetText("S" + (_mainEvent.UserAssignedStrID+1) + "："+txtBtnString.returns[1], false);

                //透明度初始化
                NumUpDownOpactiy.Value = _mainEvent.Opacity;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 传入实例
        /// </summary>
        /// <param name="_eventBase"></param>
        public override void Init(EventBase _eventBase)
        {
            // Only delegates to the base class; the window reads the event back from returnEvent
            // in Loaded.
            base.Init(_eventBase);
        }


        /// <summary>
        /// 设置某个窗口的值，由夫程序调用
        /// </summary>
        /// <param name="_event"></param>
        public void SetEvent(EventBase _event)
        {
            // Events of any other type are ignored. Init receives the result of Clone(), so the
            // window edits that object rather than _event itself.
            if (_event is EventPicShow)
            {
                Init((EventBase)_event.Clone());
            }
        }

        /// <summary>
        /// 初始化本地化文本
        /// </summary>
        /// <param name="_uitext"></param>
        public void SetText(string[] _uitext)
        {
            // The array is indexed by position, and index 24 is not used. If the array is too
            // short, the exception is swallowed, so earlier assignments stay and later controls
            // keep their XAML text.
            try
            {
                LblTitle = _uitext[0];

                btnOk.Content = _uitext[1];
                btnCancel.Content = _uitext[2];
                groupBoxPre.Header = _uitext[3];
                labelID.Content = _uitext[4];
                groupBoxPic.Header = _uitext[5];
                radioBtnSetPic.Content = _uitext[6];
                radioBtnStringPic.Content = _uitext[7];
                groupBoxLocation.Header = _uitext[8];
                radioBtnSet.Content = _uitext[9];
                radioBtnVarSet.Content = _uitext[10];
                btnLeft.Content = _uitext[11];
                btnCenter.Content = _uitext[12];
                btnRight.Content = _uitext[13];
                groupBoxZoom.Header = _uitext[14];
                labelAnchor.Content = _uitext[15];
                radioBtnReSet.Content = _uitext[16];
                groupBoxOther.Header = _uitext[17];
                labelNoOpactiy.Content = _uitext[18];
                btnOpactiy.Content = _uitext[19];
                btnHalfOpactiy.Content = _uitext[20];
                btnNoOpactiy.Content = _uitext[21];
                labelPicSet.Content = _uitext[22];
                checkBoxMirror.Content = _uitext[23];
                // Entries 25 and 26 are not shown in controls; _showVarMsg is the text SetMsgShow
                // puts on the preview in variable-position mode.
                _showCustomMsg = _uitext[25];
                _showVarMsg = _uitext[26];
            }
            catch
            {
            }
        }

        /// <summary>
        /// 点击确定
        /// </summary>
        private void MakeEvent()
        {
            // The mode flags are written first because they decide which controls supply the path,
            // string ID and coordinates. The (int) casts drop any fractional part.
            _mainEvent.PicId=(int)NumUpDownID.Value;
            _mainEvent.IsUserStrAssigned = radioBtnStringPic.IsChecked.Value;
            _mainEvent.IsAssigned = radioBtnVarSet.IsChecked.Value;
            if (_mainEvent.IsUserStrAssigned)
            {
                // In string mode the ID is parsed from the string picker's returns[0] (set by
                // IniteEvent or the picker), and the picture path is cleared.
                _mainEvent.UserAssignedStrID = Convert.ToInt32(txtBtnString.returns[0]);
                _mainEvent.PicPath = "";
            }
            else
            {
                if (txtBtnPic.returns != null && txtBtnPic.returns[0] != null)
                    _mainEvent.PicPath = txtBtnPic.returns[0].Replace(GlobalObject.GlobalTempVar.ProjectPath + "/Material/Image/", "");
                else
                    _mainEvent.PicPath = "";
            }
            if (_mainEvent.IsAssigned)
            {
                // In variable mode, X and Y are the variable indexes held in returns[0] of the
                // variable pickers, which default to "0" if never changed.
                _mainEvent.X = Convert.ToInt32(txtBtnX.returns[0]);
                _mainEvent.Y = Convert.ToInt32(txtBtnY.returns[0]);
            }
            else
            {
                _mainEvent.X=(int)NumUpDownX.Value;
                _mainEvent.Y=(int)NumUpDownY.Value;
            }
            _mainEvent.ZoomX = (int)NumUpDownZoomX.Value;
            _mainEvent.ZoomY = (int)NumUpDownZoomY.Value;
            _mainEvent.Opacity = (int)NumUpDownOpactiy.Value;
            _mainEvent.IsMirror = checkBoxMirror.IsChecked.Value;
        }

        /// <summary>
        /// 图片设定 选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioBtnSetPic_Checked(object sender, RoutedEventArgs e)
        {
            // Both picture/string radio handlers enable only the picker that matches the current
            // checks, then rebuild the preview through SetPicWay. String mode also disables the
            // position buttons, since no image is shown to align.
            txtBtnPic.IsEnabled = radioBtnSetPic.IsChecked.Value;
            txtBtnString.IsEnabled = radioBtnStringPic.IsChecked.Value;

            btnLeft.IsEnabled = true;
            btnCenter.IsEnabled = true;
            btnRight.IsEnabled = true;
            SetPicWay();
        }

        /// <summary>
        /// 字串设定 选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioBtnStringPic_Checked(object sender, RoutedEventArgs e)
        {
            txtBtnPic.IsEnabled = radioBtnSetPic.IsChecked.Value;
            txtBtnString.IsEnabled = radioBtnStringPic.IsChecked.Value;

            btnLeft.IsEnabled = false;
            btnCenter.IsEnabled = false;
            btnRight.IsEnabled = false;
            SetPicWay();
        }

        /// <summary>
        /// txtbtn 设定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBtnPic_SetOver(object sender, EventArgs e)
        {
            // After a file is picked, the preview is reloaded from the new path before isInit is
            // set on the preview control.
            SetPicWay();
            _imageControl.isInit = true;
        }

        /// <summary>
        /// 选择变数设定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioBtnSet_Checked(object sender, RoutedEventArgs e)
        {
            // The coordinate boxes and the variable pickers are enabled opposite each other
            // according to which position radio is checked.
            NumUpDownX.IsEnabled = radioBtnSet.IsChecked.Value;
            NumUpDownY.IsEnabled = radioBtnSet.IsChecked.Value;

            txtBtnX.IsEnabled = radioBtnVarSet.IsChecked.Value;
            txtBtnY.IsEnabled = radioBtnVarSet.IsChecked.Value;

            if (radioBtnVarSet.IsChecked.Value)
            {
                //重新设定显示
                if (txtBtnX.returns == null)
                {
                    txtBtnX.SetText("V" + (1) + "：" +  GlobalObject.GlobalTempVar.Pdata.GameVar.Data[0].Name, false);
                    txtBtnX.returns = new string[2] { "0", "" };
                }

                if (txtBtnY.returns == null)
                {
                    txtBtnY.SetText("V" + (1) + "：" + GlobalObject.GlobalTempVar.Pdata.GameVar.Data[0].Name, false);
                    txtBtnY.returns = new string[2] { "0", "" };
                }
                if (_imageControl != null)
                {
                    // The preview shows _showVarMsg while positions come from variables, and no
                    // message otherwise.
                    _imageControl.SetMsgShow(_showVarMsg);
                }
            }
            else
            {
                if (_imageControl != null)
                {
                    _imageControl.SetMsgShow("");
                }
            }
        }

        /// <summary>
        /// 位置X
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownX_ValueChanged(object sender, EventArgs e)
        {
            // Together with MouseImageMove this forms a two-way link: dragging sets the box, and
            // the box's ValueChanged writes the rounded value back into the preview.
            if (_imageControl != null)
            {
                _imageControl.X = NumUpDownX.Value;
            }
        }

        /// <summary>
        /// 位置Y
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownY_ValueChanged(object sender, EventArgs e)
        {
            if (_imageControl != null)
            {
                _imageControl.Y = NumUpDownY.Value;
            }
        }

        /// <summary>
        /// 左边
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            // The alignment buttons do nothing until an image is loaded. They switch to
            // fixed-position mode first because the alignment gives a fixed location rather than
            // variable indexes.
            if (_tempImage == null)
                return;
            //自动选中固定开始设定
            radioBtnSet.IsChecked = true;
            _imageControl.SetLeftLocation();
        }

        /// <summary>
        /// 中间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCenter_Click(object sender, RoutedEventArgs e)
        {
            if (_tempImage == null)
                return;
            //自动选中固定开始设定
            radioBtnSet.IsChecked = true;
            _imageControl.SetCenterLocation();
        }

        /// <summary>
        /// 右边
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            if (_tempImage == null)
                return;
            //自动选中固定开始设定
            radioBtnSet.IsChecked = true;
            _imageControl.SetRightLocation();
        }

        /// <summary>
        /// 缩放值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownZoom_ValueChanged(object sender, EventArgs e)
        {
            if (_imageControl != null)
            {
                // This handler only updates the horizontal zoom; NumUpDownZoomY_ValueChanged
                // handles the vertical one.
                _imageControl.ZoomX = NumUpDownZoomX.Value;
            }
        }

        /// <summary>
        /// 缩放值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownZoomY_ValueChanged(object sender, EventArgs e)
        {
            if (_imageControl != null)
            {
                _imageControl.ZoomY = NumUpDownZoomY.Value;
            }
        }

        /// <summary>
        /// 重设中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioBtnReSet_Click(object sender, RoutedEventArgs e)
        {
            // The reset flag follows the radio button; MouseAnchorMove clears both again when the
            // anchor is dragged.
            _imageControl.IsAnchorReSet = radioBtnReSet.IsChecked.Value;
        }

        /// <summary>
        /// 透明度改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownOpactiy_ValueChanged(object sender, EventArgs e)
        {
            // No null check here, so this handler relies on _imageControl already existing when
            // the opacity box changes.
            _imageControl.Opactiy = NumUpDownOpactiy.Value;
        }

        /// <summary>
        /// 透明按钮  0
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpactiy_Click(object sender, RoutedEventArgs e)
        {
            // The three opacity buttons set the presets 0, 125 and 255, and the box's ValueChanged
            // handler passes them on to the preview.
            NumUpDownOpactiy.Value = 0;
        }

        /// <summary>
        /// 半透明按钮  125
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHalfOpactiy_Click(object sender, RoutedEventArgs e)
        {
            NumUpDownOpactiy.Value = 125;
        }

        /// <summary>
        /// 不透明按钮  255
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNoOpactiy_Click(object sender, RoutedEventArgs e)
        {
            NumUpDownOpactiy.Value = 255;
        }

        /// <summary>
        /// 镜像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxMirror_Click(object sender, RoutedEventArgs e)
        {
            if (_imageControl.ImageSourceShow != null)
            {
                // Mirroring only changes while an image is shown; the bitmap path is then set
                // again from the picker after Mirror is updated.
                _imageControl.Mirror = checkBoxMirror.IsChecked.Value;
                if (txtBtnPic.returns != null && txtBtnPic.returns.Length > 0)
                {
                    _imageControl.BitMapPath = txtBtnPic.returns[0];
                }
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // isOk is set and the form is written into _mainEvent before it becomes returnEvent,
            // so the caller reads the edited event after Close.
            isOk = true;
            MakeEvent();
            returnEvent = _mainEvent;
            this.Close();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only clears isOk and leaves returnEvent as it was.
            isOk = false;
            this.Close();
        }

        /// <summary>
        /// 鼠标图片移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MouseImageMove(object sender, MouseEventArgs e)
        {
            //简易用绝对值
            NumUpDownX.Value = (int)Math.Ceiling(_imageControl.X);
            // Both preview coordinates are rounded up before going into the boxes, for example
            // 10.2 becomes 11 and -3.7 becomes -3.
            NumUpDownY.Value = (int)Math.Ceiling(_imageControl.Y);
        }

        /// <summary>
        /// 鼠标中心点移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MouseAnchorMove(object sender, MouseEventArgs e)
        {
            // Dragging the anchor turns off the reset option and marks the anchor as custom by
            // writing the fields directly rather than through IsAnchorReSet.
            radioBtnReSet.IsChecked = false;
            _imageControl._isAnchorReSet = false;
            _imageControl._isAnchorCustom = true;
        }

        /// <summary>
        /// 设定图片/字串状态
        /// </summary>
        private void SetPicWay()
        {
            // In picture mode the image is loaded from the picker's returns[0]; in string mode the
            // preview is cleared to null.
            BitmapImage newImage=null;
            if (radioBtnSetPic.IsChecked.Value)
            {
                if (txtBtnPic.returns != null && txtBtnPic.returns.Length > 0)
                {
                    newImage = ImageClass.LoadBitmapSource(txtBtnPic.returns[0]);
                    _imageControl.BitMapPath = txtBtnPic.returns[0];
                }
            }
            else
            {
                newImage = null;
            }

            _imageControl.ImageSourceShow = newImage;

            // The preview path is set from the picker whenever returns[0] is not null, also in
            // string mode.
            if (txtBtnPic != null)
            {
                if (txtBtnPic.returns != null)
                {
                    if (txtBtnPic.returns[0] != null)
                    {
                        _imageControl.BitMapPath = txtBtnPic.returns[0];
                    }
                }
            }

            // _tempImage follows the shown image, so the alignment buttons stay disabled while no
            // image is loaded. Mirror is applied again after the new source is set.
            _tempImage = newImage;
            _imageControl.Mirror=checkBoxMirror.IsChecked.Value;
        }
    }
}

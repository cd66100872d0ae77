using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using AvgMaker_Editor_WPF.UserControls;
using AvgMaker_Editor_WPF.ProjectWindow;
using AvgMaker_Editor_WPF.Models;
using AvgMaker_Editor_WPF.Root;
using BrineLin;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// ItemEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ItemEditWindow : BaseWindow
    {
        /// <summary>
        /// Order must follow the controlType values, because entries are looked up by (int)Type.
        /// Resources are read once when the class is first used.
        /// </summary>
        private static readonly string[] TypeString = new string[]
        {
            Application.Current.Resources["FLOAT_PICTURE"].ToString(),
            Application.Current.Resources["FLOAT_STRING"].ToString(),
            Application.Current.Resources["FLOAT_VAR"].ToString(),
            Application.Current.Resources["FLOAT_VARBAR"].ToString(),
        };
        public FloatButtonData SourceData;//用于传递的数据
        /// <summary>
        /// Upper limit on the number of parts in one button.
        /// </summary>
        private static readonly int MaxItemCount = 20; //按钮制作最大数量

        //临时数据们
        private FloatButtonData _SourceData;
        /// <summary>
        /// Display rows for the list box, kept parallel to _SourceData.ElementList: row i describes
        /// element i. RefreshCanvas reads positions from here by element index, so this list must
        /// never be shorter than ElementList.
        /// </summary>
        private ObservableCollection<AvgMaker_Editor_WPF.FloatControl.FloatData> _DataList = new ObservableCollection<AvgMaker_Editor_WPF.FloatControl.FloatData>();
        /// <summary>
        /// Index captured from the list selection. It is -1 when nothing is selected, and the
        /// context-menu items act on it.
        /// </summary>
        private int m_CurentItemIndex = -1;

        //Canvas元素移动用
        private Point MouseDownImagePosition;
        private Point MouseDownArrowPosition;
        /// <summary>
        /// Cleared on any left-button release over the canvas, even outside an image.
        /// </summary>
        private bool ReadyToMove;

        //改变窗体尺寸的时候用到
        private const Int32 WM_SYSCOMMAND = 274;
        /// <summary>
        /// Assigned in SourceInitialized and stays null before then, so resizing needs the window
        /// shown.
        /// </summary>
        private HwndSource _HwndSource;

        /// <summary>
        /// Set by copy and read by paste. Both fields stay null until the first copy.
        /// </summary>
        private FloatObject m_MarkedData;
        private bool m_IndexLocked;

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        private Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor>()
        {
            {ResizeDirection.BottomRight, Cursors.SizeNWSE},
        };

        /// <summary>
        /// Pairs a display row with its element, the unit that copy and paste move around.
        /// </summary>
        private struct FloatObject
        {
            public FloatButtonElementData SourceData;
            public FloatData Data;
        }

        private enum ResizeDirection
        {
            /// <summary>
            /// Must stay 8, the sizing edge code passed to WM_SYSCOMMAND. The member name must
            /// equal the border's x:Name with "Resize" removed.
            /// </summary>
            BottomRight = 8,
        }

        //构造1=空数据
        public ItemEditWindow()
        {
            InitializeComponent();//初始化窗体
            _SourceData = new FloatButtonData();//初始化编辑数据
            //渲染列表
            listBox.ItemsSource = _DataList;
            eventListHard.ShowMini = false;
            eventListHard.InitData(_SourceData.EventList);

            // The window handle exists only after SourceInitialized.
            SourceInitialized += (sender, e) =>
            {
                this._HwndSource = PresentationSource.FromVisual(sender as Window) as HwndSource;
            };

            this.MouseMove += new MouseEventHandler(Window_MouseMove);
            this.Width = 915;
            this.Height = 525;
        }

        /// <summary>
        /// Handles both MouseMove and MouseDown. The cursor is set on every call, and sizing starts
        /// only while the left button is down.
        /// </summary>
        private void ResizePressed(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Enum.Parse throws if a border named "Resize..." has no matching member, and the
            // cursor lookup throws if the member has no entry in cursors.
            var direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), element.Name.Replace("Resize", ""));
            this.Cursor = cursors[direction];

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.ResizeWindow(direction);
            }
        }

        /// <summary>
        /// Restores the arrow when no button is held and the pointer is not over an element whose
        /// name contains "Resize".
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                if (element != null && !element.Name.Contains("Resize"))
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // 给WM_SYSCOMMAND消息传递正确的参数，处理WPF自身不能支持的窗体拖拽大小功能
            SendMessage(_HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(0xF000 + (int)direction), IntPtr.Zero);
        }

        //构造2=带数据
        public ItemEditWindow(FloatButtonData floatButtonData)
        {
            InitializeComponent();//初始化窗体
            _DataList.Clear();
            eventListHard.ShowMini = false;
            if (floatButtonData != null)
            {
                eventListHard.allListHard = eventListHard.GetRealHardList(floatButtonData.EventList);
                // Edits go to the result of ProjectClass.DeepCopy. The canvas below is drawn from
                // the caller's object, not this copy, and RefreshCanvas rewrites that object's
                // picture paths in place.
                _SourceData = (FloatButtonData)ProjectClass.DeepCopy(floatButtonData);
                

                if (_SourceData != null)
                {
                    for (int i = 0; i < floatButtonData.ElementList.Count; i++)
                    {
                        FloatData fData = new FloatData();
                        // Custom format with a literal colon: i = 0 gives "001:". Paste and
                        // renumbering rely on the leading three digits.
                        fData.Order = (i + 1).ToString("000:");
                        fData.X = _SourceData.ElementList[i].X;
                        fData.Y = _SourceData.ElementList[i].Y;
                        // TypeString is indexed by the Type value cast to int.
                        fData.ElementType = TypeString[(int)_SourceData.ElementList[i].Type];
                        fData.ElementContent = GetElementContent(_SourceData.ElementList[i]);
                        _DataList.Add(fData);
                    }
                    //渲染列表
                    RefreshCanvas(floatButtonData);
                    listBox.SelectedIndex = 0;
                    // Binds the event editor to the copy's list, after allListHard has been filled
                    // from the caller's events.
                    eventListHard.InitData(_SourceData.EventList);
                }
            }
            listBox.ItemsSource = _DataList;

            SourceInitialized += (sender, e) =>
            {
                this._HwndSource = PresentationSource.FromVisual(sender as Window) as HwndSource;
            };

            this.MouseMove += new MouseEventHandler(Window_MouseMove);
            this.Width = 915;
            this.Height = 525;
        }

        private ObservableCollection<EventBase> GetRealEventList(List<EventBase> eventList)
        {
            ObservableCollection<EventBase> realEventList = new ObservableCollection<EventBase>();
            for (int i = 0; i < eventList.Count; i++)
            {
                realEventList.Add(eventList[i]);
            }
            return realEventList;
        }

        //初始化全体控制控件
        private void InitControls()
        {
            // Runs from Loaded. Setting these values fires the overall ValueChanged handlers,
            // which write the same values back.
            NameTextBox.Text = _SourceData.Name;
            AllXUpDown.Value = _SourceData.X;
            AllYUpDown.Value = _SourceData.Y;
        }
        //刷新画布
        private void RefreshCanvas(FloatButtonData floatButtonData)
        {
            // Rebuilds every child, so child order equals element order. Positions come from
            // _DataList, not from the element data.
            ShowCanvas.Children.Clear();
            for (int i = 0; i < floatButtonData.ElementList.Count; i++)
            {
                if (floatButtonData.ElementList[i].Type == FloatButtonElementData.controlType.string_type || floatButtonData.ElementList[i].Type == FloatButtonElementData.controlType.variable_type)
                {
                    // String and variable elements both render as text using the shared font name
                    // and size. Only the colour comes from the element.
                    FloatTextImage fImage = new FloatTextImage(GetElementContent(floatButtonData.ElementList[i]), FloatUtils.GetFontName(), FloatUtils.GetFontSize(), FloatUtils.StringToColor(floatButtonData.ElementList[i].FontColor));

                    fImage.HorizontalAlignment = HorizontalAlignment.Left;
                    fImage.VerticalAlignment = VerticalAlignment.Top;
                    fImage.SetValue(Canvas.LeftProperty, (double)_DataList[i].X);
                    fImage.SetValue(Canvas.TopProperty, (double)_DataList[i].Y);
                    // The Tag holds the element's index. The X/Y handlers and the drag code use it
                    // to map a canvas child back to its list row, so it must be reassigned on
                    // every rebuild.
                    fImage.Tag = i;
                    ShowCanvas.Children.Add(fImage);
                }
                else if (floatButtonData.ElementList[i].Type == FloatButtonElementData.controlType.picture_type)
                {
                    // Strips the project's Graphics\Other prefix from the stored path in place, so
                    // the element afterwards keeps a path relative to that folder.
                    floatButtonData.ElementList[i].Image = floatButtonData.ElementList[i].Image.Replace(GlobalTempVar.ProjectPath + "\\Graphics\\Other\\", "");
                    FloatImage fImage = null;
                    if (floatButtonData.ElementList[i].IsStrImage)
                    {
                        // Shows a fixed placeholder picture instead of loading a file.
                        fImage = new FloatImage(new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/string_pic.jpg")));
                    }
                    else
                    {
                        fImage = new FloatImage(ImageClass.LoadBitmapSource(FloatUtils.GetImageAllPath("Other", floatButtonData.ElementList[i].Image)));
                    }
                    fImage.HorizontalAlignment = HorizontalAlignment.Left;
                    fImage.VerticalAlignment = VerticalAlignment.Top;
                    fImage.SetValue(Canvas.LeftProperty, (double)_DataList[i].X);
                    fImage.SetValue(Canvas.TopProperty, (double)_DataList[i].Y);
                    fImage.Tag = i;
                    ShowCanvas.Children.Add(fImage);
                }
                else if (floatButtonData.ElementList[i].Type == FloatButtonElementData.controlType.varBar_type)
                {
                    floatButtonData.ElementList[i].Image = floatButtonData.ElementList[i].Image.Replace(GlobalTempVar.ProjectPath + "\\Graphics\\Other\\", "");
                    FloatImage fImage = null;
                    fImage = new FloatImage(ImageClass.LoadBitmapSource(FloatUtils.GetImageAllPath("Other", floatButtonData.ElementList[i].Image)));
                    fImage.HorizontalAlignment = HorizontalAlignment.Left;
                    fImage.VerticalAlignment = VerticalAlignment.Top;
                    fImage.SetValue(Canvas.LeftProperty, (double)_DataList[i].X);
                    fImage.SetValue(Canvas.TopProperty, (double)_DataList[i].Y);
                    fImage.Tag = i;
                    ShowCanvas.Children.Add(fImage);
                }
            }

        }

        //各种东西插到这里。这个方法用于把floatbutton的东西转换成string显示在右侧列表
        private string GetElementContent(FloatButtonElementData elementData)
        {
            string result = string.Empty;
            switch (elementData.Type)
            {
                case FloatButtonElementData.controlType.picture_type:
                    //处理是否是字符串图片的情况
                    if (elementData.IsStrImage)
                    {
                        // IndexOfStr is shown one-based.
                        result = "字符串[" + (Convert.ToInt32(elementData.IndexOfStr) + 1).ToString() + "]指定的图片";
                    }
                    else
                    {
                        result = elementData.Image;
                    }
                    break;
                case FloatButtonElementData.controlType.string_type:
                    //处理序号格式
                    StringBuilder tstr = new StringBuilder();
                    // Pads the one-based index. Index 0 gives "T001", index 9 gives "T010", and
                    // index 99 gives "T0100". The index must be within GameStr.Data.
                    if (Convert.ToInt32(elementData.StrIndex) + 1 >= 10)
                    {
                        tstr.Append("T0" + (Convert.ToInt32(elementData.StrIndex) + 1).ToString());
                    }
                    else
                    {
                        tstr.Append("T00" + (Convert.ToInt32(elementData.StrIndex) + 1).ToString());
                    }
                    result = "[" + tstr.ToString() + ":" + GlobalTempVar.Pdata.GameStr.Data[Convert.ToInt32(elementData.StrIndex)] + "]";
                    break;
                case FloatButtonElementData.controlType.variable_type:
                    //处理序号格式
                    StringBuilder vstr = new StringBuilder();
                    // Same padding as strings. Index 0 gives "V001", and the index must be within
                    // GameVar.Data.
                    if (Convert.ToInt32(elementData.VarIndex) + 1 >= 10)
                    {
                        vstr.Append("V0" + (Convert.ToInt32(elementData.VarIndex) + 1).ToString());
                    }
                    else
                    {
                        vstr.Append("V00" + (Convert.ToInt32(elementData.VarIndex) + 1).ToString());
                    }
                    result = "[" + vstr.ToString() + ":" + GlobalTempVar.Pdata.GameVar.Data[Convert.ToInt32(elementData.VarIndex)] + "]";
                    break;
                case FloatButtonElementData.controlType.varBar_type:
                    //处理序号格式
                    result = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarBarEx(elementData.VarIndex) + "]/" + GetVarBarEx(elementData.StrIndex);
                    break;
                default:
                    result = "未设置";
                    break;
            }
            return result;
        }

        //处理序号格式
        private string GetVarBarEx(int index)
        {
            // D3 pads to at least three digits: 5 gives "006", 999 gives "1000".
            return string.Format("{0:D3}", (index + 1));
        }

        //列表双击编辑项目
        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = listBox.SelectedIndex;
            //如果没选中任何东西那就退出
            if (index < 0)
            {
                return;
            }
            // On OK the dialog's SourceData replaces the element, and the row keeps its Order. The
            // canvas is rebuilt even after cancel.
            var item = _SourceData.ElementList[index];
            //所有元素项目的编辑方式
            switch (_SourceData.ElementList[index].Type)
            {
                case FloatButtonElementData.controlType.picture_type:
                    AddPictureWindow aPw = new AddPictureWindow(item);
                    aPw.Owner = this;
                    aPw.ShowInTaskbar = false;
                    if (aPw.ShowDialog().Value)
                    {
                        _DataList[listBox.SelectedIndex].X = aPw.SourceData.X;
                        _DataList[listBox.SelectedIndex].Y = aPw.SourceData.Y;
                        _DataList[listBox.SelectedIndex].ElementContent = GetElementContent(aPw.SourceData);
                        _SourceData.ElementList[index] = aPw.SourceData;
                    }
                    break;
                case FloatButtonElementData.controlType.string_type:
                    AddStringWindow aSw = new AddStringWindow(item);
                    aSw.Owner = this;
                    aSw.ShowInTaskbar = false;
                    if (aSw.ShowDialog().Value)
                    {
                        _DataList[listBox.SelectedIndex].X = aSw.SourceData.X;
                        _DataList[listBox.SelectedIndex].Y = aSw.SourceData.Y;
                        _DataList[listBox.SelectedIndex].ElementContent = GetElementContent(aSw.SourceData);
                        _SourceData.ElementList[index] = aSw.SourceData;
                    }
                    break;
                case FloatButtonElementData.controlType.variable_type:
                    AddVarWindow aVw = new AddVarWindow(item);
                    aVw.Owner = this;
                    aVw.ShowInTaskbar = false;
                    if (aVw.ShowDialog().Value)
                    {
                        _DataList[listBox.SelectedIndex].X = aVw.SourceData.X;
                        _DataList[listBox.SelectedIndex].Y = aVw.SourceData.Y;
                        _DataList[listBox.SelectedIndex].ElementContent = GetElementContent(aVw.SourceData);
                        _SourceData.ElementList[index] = aVw.SourceData;
                    }
                    break;
                case FloatButtonElementData.controlType.varBar_type:
                    AddVarBarWindow aVBw = new AddVarBarWindow(item);
                    aVBw.Owner = this;
                    aVBw.ShowInTaskbar = false;
                    if (aVBw.ShowDialog().Value)
                    {
                        _DataList[listBox.SelectedIndex].X = aVBw.SourceData.X;
                        _DataList[listBox.SelectedIndex].Y = aVBw.SourceData.Y;
                        _DataList[listBox.SelectedIndex].ElementContent = GetElementContent(aVBw.SourceData);
                        _SourceData.ElementList[index] = aVBw.SourceData;
                    }
                    break;
            }
            //无论怎样都要刷新画布的
            RefreshCanvas(_SourceData);
        }

        //确认按钮
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {

            _SourceData.Name = NameTextBox.Text;
            
            // Events whose code is string_empty are dropped. A null or empty result saves an empty
            // list.
            var _eqList = eventListHard.GetAllEventList();
            if (_eqList != null && _eqList.Count > 0)
            {
                _SourceData.EventList = _eqList.Where(z => z.Code != EventType.string_empty).ToList();
            }
            else
            {
                _SourceData.EventList = new List<EventBase>();
            }

            //判断是否列表完全为空
            if(listBox.Items.Count <= 0 && ShowCanvas.Children.Count <= 0)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("FLOAT_SHIJIANLIEBIAOYUANSULIEBAIO"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning);
                return;
            }

            SourceData = _SourceData;
            // Setting DialogResult closes the dialog, so ShowDialog returns true.
            DialogResult = true;
        }

        //取消按钮
        private void CnacelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without DialogResult makes ShowDialog return false.
            this.Close();
        }

        //微调x坐标
        private void XUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (listBox.SelectedIndex < 0)
            {
                return;
            }
            //因为可能改变了控件顺序导致的图片Canvas顺序和当前列表的顺序对不上号，所以按Tag找到与列表当前项对应的图片控件
            for (int i = 0; i < _DataList.Count; i++)
            {
                if (ShowCanvas.Children.Count > i)
                {
                    // Each child is cast to Image and its Tag parsed. Programmatic Value changes
                    // from selection and dragging also land here.
                    int c = int.Parse(((Image)ShowCanvas.Children[i]).Tag.ToString());
                    if (c == listBox.SelectedIndex)
                    {
                        //SetLeft是Canvas的一个静态方法，方便对位置进行设置。
                        Canvas.SetLeft(ShowCanvas.Children[i], XUpDown.Value);
                        // The cast truncates, so 12.7 stores 12 while the canvas child sits at
                        // 12.7.
                        _DataList[c].X = (int)XUpDown.Value;
                        _SourceData.ElementList[c].X = (int)XUpDown.Value;
                        return;
                    }
                }
            }
        }

        //微调y坐标
        private void YUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (listBox.SelectedIndex < 0)
            {
                return;
            }
            //因为可能改变了控件顺序导致的图片Canvas顺序和当前列表的顺序对不上号，所以按Tag找到与列表当前项对应的图片控件
            for (int i = 0; i < _DataList.Count; i++)
            {
                if (ShowCanvas.Children.Count > i)
                {
                    int c = int.Parse(((Image)ShowCanvas.Children[i]).Tag.ToString());
                    if (c == listBox.SelectedIndex)
                    {
                        //SetTop是Canvas的一个静态方法，方便对位置进行设置。
                        Canvas.SetTop(ShowCanvas.Children[i], YUpDown.Value);
                        _DataList[c].Y = (int)YUpDown.Value;
                        _SourceData.ElementList[c].Y = (int)YUpDown.Value;
                        return;
                    }
                }
            }
        }

        private void AllXUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Overall button position, separate from the per-element X/Y.
            _SourceData.X = (int)AllXUpDown.Value;
        }

        private void AllYUpDown_ValueChanged(object sender, EventArgs e)
        {
            _SourceData.Y = (int)AllYUpDown.Value;
        }

        //添加图片
        private void AddPicBtn_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.Items.Count >= 15)
            {
                return;
            }
            AddPictureWindow aPw = new AddPictureWindow(null);
            aPw.Owner = this;
            aPw.ShowInTaskbar = false;
            if (aPw.ShowDialog().Value)
            {
                //添加到SourceData对象
                _SourceData.ElementList.Add(aPw.SourceData);
                //添加到显示列表
                AvgMaker_Editor_WPF.FloatControl.FloatData floatData = new AvgMaker_Editor_WPF.FloatControl.FloatData();
                floatData.ElementType = TypeString[(int)aPw.SourceData.Type];
                floatData.ElementContent = GetElementContent(aPw.SourceData).Replace(GlobalTempVar.ProjectPath + "\\Graphics\\Other\\", "");

                floatData.X = aPw.SourceData.X;
                floatData.Y = aPw.SourceData.Y;
                // One-based numbering after the existing rows: with three rows this gives "004:".
                floatData.Order = (_DataList.Count + 1).ToString("000:");
                _DataList.Add(floatData);
                //渲染画布
                RefreshCanvas(_SourceData);
            }
        }

        //添加文本
        private void AddStrBtn_Click(object sender, RoutedEventArgs e)
        {
            //空间限制
            if (listBox.Items.Count >= MaxItemCount)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("FLOAT_ENOUTHBUTTONS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning);
                return;
            }
            AddStringWindow aSw = new AddStringWindow();
            aSw.Owner = this;
            aSw.ShowInTaskbar = false;
            if (aSw.ShowDialog().Value)
            {
                //添加到SourceData对象
                _SourceData.ElementList.Add(aSw.SourceData);
                //添加到显示列表
                AvgMaker_Editor_WPF.FloatControl.FloatData floatData = new AvgMaker_Editor_WPF.FloatControl.FloatData();
                floatData.ElementType = TypeString[(int)aSw.SourceData.Type];
                floatData.ElementContent = GetElementContent(aSw.SourceData);
                floatData.X = aSw.SourceData.X;
                floatData.Y = aSw.SourceData.Y;
                floatData.Order = (_DataList.Count + 1).ToString("000:");
                _DataList.Add(floatData);
                //渲染画布
                RefreshCanvas(_SourceData);
            }
        }

        //添加数字
        private void AddVarBtn_Click(object sender, RoutedEventArgs e)
        {
            //空间限制
            if (listBox.Items.Count >= 15)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("FLOAT_ENOUTHBUTTONS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning);
                return;
            }
            // The cast to FloatButtonElementData picks that constructor overload for a null
            // argument.
            AddVarWindow aVw = new AddVarWindow((FloatButtonElementData)null);
            aVw.Owner = this;
            aVw.ShowInTaskbar = false;
            if (aVw.ShowDialog().Value)
            {
                //添加到SourceData对象
                _SourceData.ElementList.Add(aVw.SourceData);
                //添加到显示列表
                AvgMaker_Editor_WPF.FloatControl.FloatData floatData = new AvgMaker_Editor_WPF.FloatControl.FloatData();
                floatData.ElementType = TypeString[(int)aVw.SourceData.Type];
                floatData.ElementContent = GetElementContent(aVw.SourceData);
                floatData.X = aVw.SourceData.X;
                floatData.Y = aVw.SourceData.Y;
                floatData.Order = (_DataList.Count + 1).ToString("000:");
                _DataList.Add(floatData);
                //渲染画布
                RefreshCanvas(_SourceData);
            }
        }
        //添加棒形图
        private void AddVarBarBtn_Click(object sender, RoutedEventArgs e)
        {
            //空间限制
            if (listBox.Items.Count >= 15)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("FLOAT_ENOUTHBUTTONS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning);
                return;
            }
            AddVarBarWindow aVBw = new AddVarBarWindow((FloatButtonElementData)null);
            aVBw.Owner = this;
            aVBw.ShowInTaskbar = false;
            if (aVBw.ShowDialog().Value)
            {
                //添加到SourceData对象
                _SourceData.ElementList.Add(aVBw.SourceData);
                //添加到显示列表
                AvgMaker_Editor_WPF.FloatControl.FloatData floatData = new AvgMaker_Editor_WPF.FloatControl.FloatData();
                floatData.ElementType = TypeString[(int)aVBw.SourceData.Type];
                floatData.ElementContent = GetElementContent(aVBw.SourceData);
                floatData.X = aVBw.SourceData.X;
                floatData.Y = aVBw.SourceData.Y;
                floatData.Order = (_DataList.Count + 1).ToString("000:");
                _DataList.Add(floatData);
                //渲染画布
                RefreshCanvas(_SourceData);
            }
        }
        //删除选定控件
        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedIndex < 0)
            {
                return;
            }
            //仅移除选项 Sourcedata对象、列表对象、画布对象
            int prevListBoxIndex = listBox.SelectedIndex;
            // Both removals index by listBox.SelectedIndex, so the unbound element list must be
            // trimmed first. Removing the selected row from the bound _DataList clears the
            // selection, which is also why prevListBoxIndex is saved beforehand.
            _SourceData.ElementList.RemoveAt(listBox.SelectedIndex);
            _DataList.RemoveAt(listBox.SelectedIndex);
            //刷新顺序号
            for (int i = 0; i < _DataList.Count; i++)
            {
                _DataList[i].Order = (i + 1).ToString("000:");
            }
            // Keeps the same position if a row now occupies it, otherwise selects the new last
            // row. Removing the only row sets the index to -1 and leaves nothing selected.
            if (prevListBoxIndex < _DataList.Count)
            {
                listBox.SelectedIndex = prevListBoxIndex;
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
            if (prevListBoxIndex == _DataList.Count)
            {
                listBox.SelectedIndex = prevListBoxIndex - 1;
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
            //渲染画布
            RefreshCanvas(_SourceData);
        }

        //画布上操作图片元素的方法。事件可能是FloatTextImage，也可能是FloatImage的事件。分开处理之。
        private void ShowCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (e.OriginalSource.GetType() == typeof(FloatTextImage))
            {
                FloatTextImage img = (FloatTextImage)e.OriginalSource;
                MouseDownImagePosition = new Point(Canvas.GetLeft(img), Canvas.GetTop(img));
                MouseDownArrowPosition = e.GetPosition(null);
                ReadyToMove = true;
                //鼠标捕获指定的UI单位
                img.CaptureMouse();
                img.InvalidateVisual();
                // Selecting the row by Tag raises SelectionChanged, which loads X/Y into the
                // up/down boxes. The drag then writes to this selected index.
                listBox.SelectedIndex = int.Parse(img.Tag.ToString());
            }
            else if (e.OriginalSource.GetType() == typeof(FloatImage))
            {
                FloatImage img = (FloatImage)e.OriginalSource;
                MouseDownImagePosition = new Point(Canvas.GetLeft(img), Canvas.GetTop(img));
                MouseDownArrowPosition = e.GetPosition(null);
                ReadyToMove = true;
                img.CaptureMouse();
                img.InvalidateVisual();
                listBox.SelectedIndex = int.Parse(img.Tag.ToString());
            }
        }

        private void ShowCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point mouseNowPoisition = e.GetPosition(null);
            if (e.OriginalSource.GetType() == typeof(FloatTextImage))
            {
                if (ReadyToMove)
                {
                    FloatTextImage img = (FloatTextImage)e.OriginalSource;
                    // New position is the start position plus the mouse delta in window
                    // coordinates. An image at (100,40), pressed at (300,200) and now at
                    // (320,190), moves to (120,30).
                    Canvas.SetLeft(img, (double)(MouseDownImagePosition.X + (mouseNowPoisition.X - MouseDownArrowPosition.X)));
                    Canvas.SetTop(img, (double)(MouseDownImagePosition.Y + (mouseNowPoisition.Y - MouseDownArrowPosition.Y)));
                    img.InvalidateVisual();

                    _DataList[listBox.SelectedIndex].X = (int)(MouseDownImagePosition.X + mouseNowPoisition.X - MouseDownArrowPosition.X);
                    _DataList[listBox.SelectedIndex].Y = (int)(MouseDownImagePosition.Y + mouseNowPoisition.Y - MouseDownArrowPosition.Y);
                    // Setting these fires the X/Y ValueChanged handlers, which place the same
                    // child at the same spot and write the same values again.
                    XUpDown.Value = _DataList[listBox.SelectedIndex].X;
                    YUpDown.Value = _DataList[listBox.SelectedIndex].Y;
                    _SourceData.ElementList[listBox.SelectedIndex].X = _DataList[listBox.SelectedIndex].X;
                    _SourceData.ElementList[listBox.SelectedIndex].Y = _DataList[listBox.SelectedIndex].Y;
                }
            }
            else if (e.OriginalSource.GetType() == typeof(FloatImage))
            {
                if (ReadyToMove)
                {
                    FloatImage img = (FloatImage)e.OriginalSource;
                    Canvas.SetLeft(img, (double)(MouseDownImagePosition.X + (mouseNowPoisition.X - MouseDownArrowPosition.X)));
                    Canvas.SetTop(img, (double)(MouseDownImagePosition.Y + (mouseNowPoisition.Y - MouseDownArrowPosition.Y)));
                    img.InvalidateVisual();

                    _DataList[listBox.SelectedIndex].X = (int)(MouseDownImagePosition.X + mouseNowPoisition.X - MouseDownArrowPosition.X);
                    _DataList[listBox.SelectedIndex].Y = (int)(MouseDownImagePosition.Y + mouseNowPoisition.Y - MouseDownArrowPosition.Y);
                    XUpDown.Value = _DataList[listBox.SelectedIndex].X;
                    YUpDown.Value = _DataList[listBox.SelectedIndex].Y;
                    _SourceData.ElementList[listBox.SelectedIndex].X = _DataList[listBox.SelectedIndex].X;
                    _SourceData.ElementList[listBox.SelectedIndex].Y = _DataList[listBox.SelectedIndex].Y;
                }
            }
        }

        private void ShowCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                ReadyToMove = false;
                if (e.OriginalSource.GetType() == typeof(FloatTextImage))
                {
                    FloatTextImage img = (FloatTextImage)e.OriginalSource;
                    img.ReleaseMouseCapture();

                    img.InvalidateVisual();
                }
                else if (e.OriginalSource.GetType() == typeof(FloatImage))
                {
                    FloatImage img = (FloatImage)e.OriginalSource;
                    img.ReleaseMouseCapture();
                    img.InvalidateVisual();
                }
            }
        }

        //列表当前项发生改变
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting the up/down values here fires their handlers, which write the same position
            // back.
            m_CurentItemIndex = listBox.SelectedIndex;
            if (listBox.SelectedIndex != -1)
            {
                XUpDown.Value = _DataList[listBox.SelectedIndex].X;
                YUpDown.Value = _DataList[listBox.SelectedIndex].Y;
            }
        }

        //窗口加载的时候
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            eventListHard.shortCut.Visibility = Visibility.Collapsed;
            InitControls();
            base.LblTitle = LangClass.GetResourceByKey("FLOAT_EDITITEM");
        }

        /// <summary>
        /// Walks up the visual tree from obj's parent and returns the first T, or null at the root.
        /// obj itself is never tested.
        /// </summary>
        public T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(obj);

            if (parentObject == null) return null;

            if (parentObject is T)
            {
                return (T)parentObject;
            }
            else
            {
                return GetParentObject<T>(parentObject);
            }
        }

        private void listBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Captures the row the menu items will act on. Paste becomes enabled only after a
            // copy, since a default FloatObject has null fields.
            m_CurentItemIndex = listBox.SelectedIndex;
            //更新菜单状态
            //粘贴，可用状态
            menuItemPaste.IsEnabled = (m_MarkedData.Data != null && m_MarkedData.SourceData != null);
            
            // With nothing selected, copy and the moves are disabled and paste keeps its state.
            // Moves at either end are refused inside the move methods.
            if (m_CurentItemIndex == -1)
            {
                //没有右键指中内容的话，就禁用所有菜单项目
                menuItemCopy.IsEnabled = false;
                menuItemMovedown.IsEnabled = false;
                menuItemMoveup.IsEnabled = false;
                return;
            }
            menuItemCopy.IsEnabled = true;
            menuItemMovedown.IsEnabled = true;
            menuItemMoveup.IsEnabled = true;
        }

        #region 列表元素的右键菜单方法
        //复制所选中的元素
        private void FloatElementCopy(int index)
        {
            if (index >= 0)
            {
                // Stores references only. The clone is made at paste time, so drags or X/Y edits
                // made to this row before pasting carry into the pasted item.
                m_MarkedData.Data = _DataList[index];
                m_MarkedData.SourceData = _SourceData.ElementList[index];
            }
        }

        //粘贴到目标位置(小于0则添加到末位)
        private void FloatElementPaste(int targetIndex)
        {
            // Pasting counts against the same MaxItemCount as adding.
            if (listBox.Items.Count >= MaxItemCount)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("FLOAT_ENOUTHBUTTONS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning);
                return;
            }
            //在越界情况下强制转换到正确位置
            if (targetIndex < 0)
            {
                targetIndex = _DataList.Count;
            }
            //克隆的东西可不能直接添加
            //添加到SourceData对象
            FloatObject newFloatObject = CloneData(m_MarkedData);
            // The pasted row takes the number targetIndex + 1. The rows after it are read back
            // from the first three characters of Order, so Order must start with three digits:
            // "007:" becomes 7, then "008:".
            newFloatObject.Data.Order = (targetIndex + 1).ToString("000:");
            _DataList.Insert(targetIndex, newFloatObject.Data);
            _SourceData.ElementList.Insert(targetIndex, newFloatObject.SourceData);
            //刷新顺序（增加部分）
            //不用从0开始。从targetIndex的下一个单位开始即可。
            //举例子，十项目，在第七个插入一个新的项目。1-6都不受影响，最终在7的位置插入，然后原本的7、8、9、10应该变为8、9、10、11
            //targetIndex=7,从列表第八位开始设置顺序的时候，顺序正好是8
            for (int i = targetIndex + 1; i < _DataList.Count; i++)
            {
                int prevOrder = int.Parse(_DataList[i].Order.Substring(0, 3));
                _DataList[i].Order = (prevOrder + 1).ToString("000:");
            }
            RefreshCanvas(_SourceData);
        }

        //列表元素前移
        private void FloatElementMoveUp(int index)
        {
            if (index <= 0)
            {
                return;
            }
            SwapElement(index, index - 1);
        }

        //列表元素后移
        private void FloatElementMoveDown(int index)
        {
            if (index < 0 || index >= listBox.Items.Count - 1)
            {
                return;
            }
            SwapElement(index, index + 1);
        }

        //交换位置
        private void SwapElement(int oldIndex, int newIndex)
        {
            // For adjacent indices, Move is a swap. The Order strings are then swapped back so
            // numbering follows position. Moving row "003:" up leaves it at index 1 holding
            // "002:". ElementList is a plain list, so it is swapped by hand.
            _DataList.Move(oldIndex, newIndex);
            string oldOrder = _DataList[oldIndex].Order;
            _DataList[oldIndex].Order = _DataList[newIndex].Order;
            _DataList[newIndex].Order = oldOrder;

            FloatButtonElementData elementData = _SourceData.ElementList[oldIndex];
            _SourceData.ElementList[oldIndex] = _SourceData.ElementList[newIndex];
            _SourceData.ElementList[newIndex] = elementData;
            RefreshCanvas(_SourceData);
        }
        #endregion

        //克隆数据
        private FloatObject CloneData(FloatObject src)
        {
            // Copies only the listed fields into a new element built from the source's Type. Other
            // fields get that constructor's defaults. Order is copied but the paste overwrites it.
            FloatObject obj = new FloatObject();
            obj.Data = new FloatData();
            obj.Data.ElementType = src.Data.ElementType;
            obj.Data.ElementContent = src.Data.ElementContent;
            obj.Data.X = src.Data.X;
            obj.Data.Y = src.Data.Y;
            obj.Data.Order = src.Data.Order;

            FloatButtonElementData el = new FloatButtonElementData(src.SourceData.Type);
            el.X = src.SourceData.X;
            el.Y = src.SourceData.Y;
            el.VarIndex = src.SourceData.VarIndex;
            el.FontColor = src.SourceData.FontColor;
            el.Image = src.SourceData.Image;
            el.IndexOfStr = src.SourceData.IndexOfStr;
            el.IsStrImage = src.SourceData.IsStrImage;
            el.StrIndex = src.SourceData.StrIndex;
            obj.SourceData = el;
            return obj;
        }

        private void listBox_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // Logs the captured index to the console.
            m_IndexLocked = false;
            Console.WriteLine("Close:" + m_CurentItemIndex.ToString());
        }

        #region 右键菜单后续动作

        //复制
        private void menuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurentItemIndex >= 0)
            {
                FloatElementCopy(m_CurentItemIndex);
            }
            m_IndexLocked = false;
        }

        //粘贴
        private void menuItemPaste_Click(object sender, RoutedEventArgs e)
        {
            FloatElementPaste(m_CurentItemIndex);
            m_IndexLocked = false;
        }

        //上移
        private void menuItemMoveup_Click(object sender, RoutedEventArgs e)
        {
            FloatElementMoveUp(m_CurentItemIndex);
            m_IndexLocked = false;
        }

        //下移
        private void menuItemMovedown_Click(object sender, RoutedEventArgs e)
        {
            FloatElementMoveDown(m_CurentItemIndex);
            m_IndexLocked = false;
        }
        #endregion
    }
}

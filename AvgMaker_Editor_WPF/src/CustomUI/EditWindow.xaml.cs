/*
 * Edits one custom UI screen: its controls appear both as rows in listBox and as draggable items
 * on a scaled preview inside ShowCanvas, along with two exit options and two event lists.
 * SourceData.ControlList is the model. The rows in _Data and the canvas items in itemList are
 * rebuilt from it by InitControl/UpdateConrolIndex and by InitCanvas after each add, move, paste
 * or delete. All three lists share positions, so one list index names the same control everywhere.
 * Selecting a row selects its canvas item, and clicking or dragging a canvas item selects the row,
 * with a drag writing the new position back into both the row and the model. OK, Cancel and Apply
 * report the outcome through DialogResult or IsOK, and two user32 calls raise the owner window and
 * start a border resize.
 */
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// EditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditWindow : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        #region 自由变量
        /// <summary>
        /// Scale from project screen pixels to preview pixels, set by InitCanvas when the canvas is
        /// relatively wider than the screen.
        /// </summary>
        private double zoomx = 1; //比例
        /// <summary>
        /// Scale used when the canvas is relatively taller than (or matches) the screen's aspect
        /// ratio; see InitCanvas.
        /// </summary>
        private double zoomy = 1; //比例
        /// <summary>
        /// Model being edited; every change made in this window is written here, and it is public
        /// so the opener can read the result.
        /// </summary>
        public CustomUIData SourceData;
        /// <summary>
        /// Preview control on ShowCanvas; it is replaced by a new instance each time the canvas is
        /// rebuilt, so its event handlers are attached again each time.
        /// </summary>
        private MELSAREL.AvgMaker.CommonUI.PicControl.SystemSetPic systemSetPic;
        /// <summary>
        /// Passed unchanged to ExecuteEventWindow together with SearchEvent when either event list
        /// is edited.
        /// </summary>
        public int SearchEventIndex = 99999;
        /// <summary>
        /// Rows bound to listBox; row i describes SourceData.ControlList[i].
        /// </summary>
        private ObservableCollection<CustomEditData> _Data;
        /// <summary>
        /// Set by the Apply button; a caller can read it, since Apply leaves the window open.
        /// </summary>
        public bool IsOK = false;
        /// <summary>
        /// Canvas items built from ControlList in the same order, so listBox.SelectedIndex also
        /// indexes this list; it is null while the canvas is being rebuilt.
        /// </summary>
        private List<MELSAREL.AvgMaker.CommonUI.Root.BindItem> itemList = null;
        /// <summary>
        /// Horizontal offset of the preview inside the canvas, half the unused width and never
        /// negative.
        /// </summary>
        private double d_x = 0;//偏差
        /// <summary>
        /// Vertical offset of the preview inside the canvas, half the unused height and never
        /// negative.
        /// </summary>
        private double d_y = 0;//偏差

        #region 调整大小
        /// <summary>
        /// Cursor shown over each resize handle; only the bottom-right corner exists.
        /// </summary>
        private Dictionary<ResizeDirection, Cursor> cursors = new Dictionary<ResizeDirection, Cursor> { { ResizeDirection.BottomRight, Cursors.SizeNWSE } };
        /// <summary>
        /// Member names must match the resize handles' element names after "Resize" is removed (see
        /// ResizePressed), and BottomRight's value is added to the size command in ResizeWindow.
        /// </summary>
        private enum ResizeDirection
        {
            BottomRight = 8
        }
        #endregion
        #endregion

        /// <summary>
        /// Parameterless form with an empty Normal model; it fills no rows and hooks no canvas
        /// events.
        /// </summary>
        public EditWindow()
        {
            InitializeComponent();
            SourceData = new CustomUIData(CustomUIData.customUIType.Normal);
            _Data = new ObservableCollection<CustomEditData>();
        }

        /// <summary>
        /// Owner window brought forward by ShowParent; null when the parameterless constructor is
        /// used.
        /// </summary>
        private Window window = null;

        /// <summary>
        /// 选择时间轴信息
        /// </summary>
        public MELSAREL.AvgMaker.DataStructure.EventBase SearchEvent = null;

        /// <summary>
        /// index is the row selected at start and index2 requests an immediate edit. Order matters:
        /// BindData attaches _Data before InitControl fills it, and InitControl's selection of row
        /// 0 happens while itemList is still null, so listBox_SelectionChanged exits early. Only
        /// after InitCanvas builds itemList can the final selection reach the canvas.
        /// </summary>
        public EditWindow(Window _window, CustomUIData data, int index = 0, int index2 = 0)
        {
            InitializeComponent();
            window = _window;

            // The window edits the object returned by ProjectClass.DeepCopy, not the passed data
            // reference.
            SourceData = (CustomUIData)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(data);
            _Data = new ObservableCollection<CustomEditData>();
            BindData();
            InitControl();
            InitCanvas();
            listBox.SelectedIndex = index;
            listBox.ScrollIntoView(listBox.SelectedItem);
            listBox.Focus();
            // A nonzero index2 opens the editor for the selected control straight away. Only
            // Button controls are handled there.
            if (index2 != 0)
                Command_Edit_Executed(index2);
            // The window handle exists only from SourceInitialized on; ResizeWindow needs it for
            // SendMessage.
            this.SourceInitialized += (sender, e) =>
            {
                _HwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender) as HwndSource;
            };
            this.MouseMove += new MouseEventHandler(Window_MouseMove);
        }

        /// <summary>
        /// Rebuilds the preview from scratch: it clears the canvas, fits the project screen inside
        /// it with equal bars on two sides, recreates the preview control and its items from
        /// ControlList, and reselects the current row.
        /// </summary>
        private void InitCanvas()
        {
            this.ShowCanvas.Children.Clear();
            itemList = null;
            systemSetPic = new MELSAREL.AvgMaker.CommonUI.PicControl.SystemSetPic() { IsDialogParent = false };
            // Compares aspect ratios. Example: canvas 1000x500 (2.0) and screen 800x600 (1.33)
            // take this branch, so the preview is fitted by height and bars go left and right.
            if (ShowCanvas.Width / ShowCanvas.Height > ((double)MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height))
            {
                // Continuing the example: zoomx = 500/600 ≈ 0.833, so the preview is 800*0.833 ≈
                // 666.7 wide.
                zoomx = (float)ShowCanvas.Height / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
                // d_x = (1000 - 666.7) / 2 ≈ 166.7, which centres the preview horizontally.
                d_x = (ShowCanvas.Width - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx) / 2;
                d_x = d_x < 0 ? 0 : d_x;
                systemSetPic.Width = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx;
                systemSetPic.Height = ShowCanvas.Height;
                Canvas.SetLeft(systemSetPic, d_x);

                // Left bar covering x from 0 to d_x over the full canvas height.
                var rectangle1 = new System.Windows.Media.RectangleGeometry()
                {
                    Rect = new Rect(0, 0, d_x, ShowCanvas.Height),
                };
                // Semi-transparent fill; ZIndex 1 draws the bars above the preview, which is at
                // ZIndex 0.
                var path1 = new Path()
                {
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                    Data = rectangle1,
                    SnapsToDevicePixels = true,
                };
                ShowCanvas.Children.Add(path1);
                Panel.SetZIndex(path1, 1);
                // Right bar starting where the preview ends (166.7 + 666.7 ≈ 833.3 in the example)
                // with width d_x.
                var rectangle2 = new System.Windows.Media.RectangleGeometry()
                {
                    Rect = new Rect(d_x + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx, 0, d_x, ShowCanvas.Height),
                };
                var path2 = new Path()
                {
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                    Data = rectangle2,
                    SnapsToDevicePixels = true,
                };
                ShowCanvas.Children.Add(path2);
                Panel.SetZIndex(path2, 1);
            }
            else
            {
                // Fit by width instead. Example: canvas 800x800 and screen 800x600 give zoomy =
                // 800/800 = 1, a preview height of 600, and d_y = (800 - 600) / 2 = 100.
                zoomy = (float)ShowCanvas.Width / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width;
                d_y = (ShowCanvas.Height - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy) / 2;
                d_y = d_y < 0 ? 0 : d_y;
                systemSetPic.Width = ShowCanvas.Width;
                systemSetPic.Height = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy;
                Canvas.SetTop(systemSetPic, d_y);

                // Top bar from y 0 to d_y; the bottom bar below starts at d_y plus the preview
                // height (700 in the example).
                var rectangle1 = new System.Windows.Media.RectangleGeometry()
                {
                    Rect = new Rect(0, 0, ShowCanvas.Width, d_y),
                };
                var path1 = new Path
                {
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                    Data = rectangle1,
                    SnapsToDevicePixels = true,
                };
                ShowCanvas.Children.Add(path1);
                Panel.SetZIndex(path1, 1);
                var rectangle2 = new System.Windows.Media.RectangleGeometry()
                {
                    Rect = new Rect(0, d_y + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy, ShowCanvas.Width, d_y),
                };
                var path2 = new Path
                {
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                    Data = rectangle2,
                    SnapsToDevicePixels = true,
                };
                ShowCanvas.Children.Add(path2);
                Panel.SetZIndex(path2, 1);
            }
            // Handlers must be attached here because systemSetPic is a new instance on every
            // rebuild.
            systemSetPic.OnChangeLocation += systemSetPic_OnChangeLocation;
            systemSetPic.OnMouseClickEvent += systemSetPic_OnMouseClickEvent;

            // Built in ControlList order, which keeps canvas positions aligned with row positions.
            itemList = CustomUIUtils.GetBindItemList(SourceData.ControlList, true, true);
            systemSetPic.Init(itemList);
            ShowCanvas.Children.Add(systemSetPic);
            Panel.SetZIndex(systemSetPic, 0);
            // SelectedIndex can be -1 or beyond itemList while rows are being rebuilt; the indexer
            // then throws and the empty catch leaves nothing selected.
            try
            {
                if (listBox.Items.Count > 0)
                    if (itemList != null && itemList.Count > 0)
                        systemSetPic.SetSelectItem(itemList[listBox.SelectedIndex]);
            }
            catch (Exception)
            {
            }

        }

        //点击画布某一控件
        private void systemSetPic_OnMouseClickEvent(object sender, MouseEventArgs e)
        {
            // sender is the clicked canvas item; a reference comparison finds its position, which
            // is also its row index.
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] == (MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender)
                {
                    listBox.SelectedIndex = i;
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    listBox.Focus();
                    break;
                }
            }
            // Re-applies the scroll viewer's current offsets after focus moves to listBox.
            svImage.ScrollToHorizontalOffset(svImage.HorizontalOffset);
            svImage.ScrollToVerticalOffset(svImage.VerticalOffset);
        }

        //控件内容更改
        private void systemSetPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            // Stays -1 when the dragged item is not found in itemList, which skips the write-back
            // below.
            int selectIndex = -1;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] == (MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender)
                {
                    listBox.SelectedIndex = i;
                    selectIndex = i;
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    listBox.Focus();
                    break;
                }
            }
            // Writes the drag result to both the row and the model at the same position.
            if (selectIndex >= 0 && _Data != null && _Data.Count > 0 && SourceData != null && SourceData.ControlList != null && SourceData.ControlList.Count > 0)
            {
                // The location is truncated to an int (for example, 120.7 becomes "120") and
                // written as a plain number, without the bracketed form GetXOrY gives
                // user-variable positions.
                _Data[selectIndex].X = ((int)((MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender).ImageLocation.X).ToString();
                _Data[selectIndex].Y = ((int)((MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender).ImageLocation.Y).ToString();
                SourceData.ControlList[selectIndex].X = (int)((MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender).ImageLocation.X;
                SourceData.ControlList[selectIndex].Y = (int)((MELSAREL.AvgMaker.CommonUI.Root.BindItem)sender).ImageLocation.Y;
            }
            svImage.ScrollToHorizontalOffset(svImage.HorizontalOffset);
            svImage.ScrollToVerticalOffset(svImage.VerticalOffset);
        }

        /// <summary>
        /// Fills the rows and the window-level options from SourceData; used once from the
        /// constructor, while UpdateConrolIndex repeats only the row loop.
        /// </summary>
        private void InitControl()
        {
            _Data.Clear();
            for (int i = 0; i < SourceData.ControlList.Count; i++)
            {
                CustomEditData customEditData = new CustomEditData();
                // The custom format zero-pads to three digits and keeps the two spaces as
                // literals: i = 4 gives "005  ".
                customEditData.Order = (i + 1).ToString("000  ");
                customEditData.X = GetXOrY(SourceData.ControlList[i].IsUserVar, SourceData.ControlList[i].X.ToString());
                customEditData.Y = GetXOrY(SourceData.ControlList[i].IsUserVar, SourceData.ControlList[i].Y.ToString());
                // TypeString is indexed by the control type's integer value, so the array order
                // must follow that enum.
                customEditData.Name = TypeString[(int)SourceData.ControlList[i].Type];
                customEditData.Description = GetDescription(i);
                _Data.Add(customEditData);
            }
            // Setting these raises the Checked/Unchecked handlers, which write the same values
            // back into SourceData.
            RightBtnReturnCheckBox.IsChecked = SourceData.IsMouseExit;
            ESCReturnCheckBox.IsChecked = SourceData.IsKeyExit;
            // Button text shows the list size in parentheses when the load event list has entries,
            // and the bare label when it is null or empty.
            MadeEventBtn.Content = (SourceData.LoadEvent == null || SourceData.LoadEvent.Count == 0) ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS") : MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS") + "(" + SourceData.LoadEvent.Count.ToString() + ")";
            InitialEventBtn.Content = (SourceData.AfterEvent == null || SourceData.AfterEvent.Count == 0) ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_INITIALEVENTS") : MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_INITIALEVENTS") + "(" + SourceData.AfterEvent.Count.ToString() + ")";
            // Clearing and refilling _Data leaves no selection, so the first row is selected
            // again.
            if (listBox.Items.Count > 0)
            {
                listBox.SelectedIndex = 0;
                listBox.Focus();
            }
        }

        /// <summary>
        /// Five labels in the control type's integer order, looked up once when the class is first
        /// used.
        /// </summary>
        private static readonly string[] TypeString = new string[] { MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_NUTTON"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_STRING"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_BIANLANG"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_PICTURE"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_TUOZUAITIAO") };

        /// <summary>
        /// Builds the row's description text from the control's type and its index fields,
        /// returning an empty string for any type not listed.
        /// </summary>
        private string GetDescription(int index)
        {
            string ret = string.Empty;
            switch (SourceData.ControlList[index].Type)
            {
                case CustomUIItem.controlType.Picture:
                    // A picture shows either the referenced string slot plus a suffix label when
                    // IsUserString is set, or its ImagePath1 passed through
                    // FileClass.GetStringByLength with 16 and true.
                    ret = SourceData.ControlList[index].IsUserString ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("FLOAT_STRING") + "[" + GetStringStrEx(SourceData.ControlList[index].StringIndex) + "]" + MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_ZHIDINGTUPIAN") : RENVALOR.FileClass.GetStringByLength(SourceData.ControlList[index].ImagePath1, 16, true);
                    break;
                case CustomUIItem.controlType.Button:
                    // A button shows either a variable slot number when IsUserIndex is set, or the
                    // numbered entry from the project's system button list.
                    ret = SourceData.ControlList[index].IsUserIndex ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_BIANLANG") + "[" + GetVarStrEx(SourceData.ControlList[index].Index) + "]" + MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_ZHIDINGANNIU") : "[" + GetButtonStr(SourceData.ControlList[index].Index) + "]";
                    break;
                case CustomUIItem.controlType.String:
                    ret = "[" + GetStringStr(SourceData.ControlList[index].Index) + "]";
                    break;
                case CustomUIItem.controlType.Var:
                    ret = "[" + GetVarStr(SourceData.ControlList[index].Index) + "]";
                    break;
                case CustomUIItem.controlType.VarBar:
                    // A var bar shows its value variable and MaxVar as two slot numbers, for
                    // example "[003]/010" after the label.
                    ret = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStrEx(SourceData.ControlList[index].Index) + "]/" + GetVarStrEx(SourceData.ControlList[index].MaxVar);
                    break;
            }
            return ret;
        }

        private void BindData()
        {
            listBox.ItemsSource = _Data;
        }

        /// <summary>
        /// Shows the control picker; on OK the new control is appended, the canvas and rows are
        /// rebuilt from the model, and the new last row is selected.
        /// </summary>
        private void AddItem()
        {
            ControlSelectWindow controlSelectWindow = new ControlSelectWindow();
            controlSelectWindow.ShowInTaskbar = false;
            controlSelectWindow.Owner = this;
            bool? result = controlSelectWindow.ShowDialog();
            if (result == true)
            {
                var item = controlSelectWindow.SourceData;
                SourceData.ControlList.Add(controlSelectWindow.SourceData);
                InitCanvas();
                UpdateConrolIndex();
                // Selecting after both rebuilds lets listBox_SelectionChanged find the new canvas
                // item at the same position.
                listBox.SelectedIndex = SourceData.ControlList.Count - 1;
            }
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            AddItem();
        }

        private void MadeEventBtn_Click(object sender, RoutedEventArgs e)
        {
            // The event editor receives the current load list; its result replaces that list.
            ExecuteEventWindow executeEventWindow = new ExecuteEventWindow(SourceData.LoadEvent, SearchEventIndex, SearchEvent);
            executeEventWindow.ShowInTaskbar = false;
            executeEventWindow.Owner = this;
            bool? result = executeEventWindow.ShowDialog();
            // Accepted when the sub-dialog returned true or flagged IsOK itself.
            if (result == true || executeEventWindow.IsOK)
            {
                SourceData.LoadEvent = executeEventWindow.SourceEventList;
                // A null list from the editor is stored as-is and shows the label without a count.
                if (executeEventWindow.SourceEventList != null)
                    MadeEventBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS") + "(" + executeEventWindow.SourceEventList.Count.ToString() + ")";
                else
                    MadeEventBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS");
            }
        }

        private void InitialEventBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as MadeEventBtn_Click, but for SourceData.AfterEvent and its button.
            ExecuteEventWindow executeEventWindow = new ExecuteEventWindow(SourceData.AfterEvent, SearchEventIndex, SearchEvent);
            executeEventWindow.ShowInTaskbar = false;
            executeEventWindow.Owner = this;
            bool? result = executeEventWindow.ShowDialog();
            if (result == true || executeEventWindow.IsOK)
            {
                SourceData.AfterEvent = executeEventWindow.SourceEventList;
                if (executeEventWindow.SourceEventList != null)
                    InitialEventBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_INITIALEVENTS") + "(" + executeEventWindow.SourceEventList.Count.ToString() + ")";
                else
                    InitialEventBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_INITIALEVENTS");
            }
        }

        /// <summary>
        /// Toggles the preview between unscaled screen pixels with scroll bars and a fitted view
        /// bound to myBorder's size. The current mode is read from the button's text, so the
        /// compared resource string must match the one written back.
        /// </summary>
        private void SetSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            itemList = null;
            if (SetSizeBtn.Content.ToString() == MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_ORIGINAL"))
            {
                SetSizeBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_AUTOSIZE");
                this.ShowCanvas.Children.Clear();
                // In unscaled mode the preview is exactly the project screen size and no side bars
                // are drawn.
                systemSetPic = new MELSAREL.AvgMaker.CommonUI.PicControl.SystemSetPic() { IsDialogParent = false, Width = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, Height = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height };
                svImage.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                svImage.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                // For these two screen widths the canvas is kept 960 wide instead of matching the
                // preview width; the height always matches the preview.
                if (MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width == 540 || MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    ShowCanvas.Width = 960;
                    ShowCanvas.Height = systemSetPic.Height;
                }
                else
                {
                    ShowCanvas.Width = systemSetPic.Width;
                    ShowCanvas.Height = systemSetPic.Height;
                }
            }
            else
            {
                SetSizeBtn.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_ORIGINAL");
                this.ShowCanvas.Children.Clear();
                systemSetPic = new MELSAREL.AvgMaker.CommonUI.PicControl.SystemSetPic() { IsDialogParent = false };
                // Binds the canvas size to myBorder again, replacing the fixed size set in
                // unscaled mode, before the fit computation below reads it.
                System.Windows.Data.BindingOperations.SetBinding(ShowCanvas, WidthProperty, new System.Windows.Data.Binding("ActualWidth") { ElementName = "myBorder" });
                System.Windows.Data.BindingOperations.SetBinding(ShowCanvas, HeightProperty, new System.Windows.Data.Binding("ActualHeight") { ElementName = "myBorder" });
                svImage.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                svImage.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Same fitting and bar layout as in InitCanvas; see the worked numbers there.
                if (ShowCanvas.Width / ShowCanvas.Height > ((double)MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height))
                {
                    zoomx = (float)ShowCanvas.Height / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
                    d_x = (ShowCanvas.Width - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx) / 2;
                    d_x = d_x < 0 ? 0 : d_x;
                    systemSetPic.Width = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx;
                    systemSetPic.Height = ShowCanvas.Height;
                    Canvas.SetLeft(systemSetPic, d_x);

                    var rectangle1 = new System.Windows.Media.RectangleGeometry()
                    {
                        Rect = new Rect(0, 0, d_x, ShowCanvas.Height),
                    };
                    var path1 = new Path
                    {
                        Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                        Data = rectangle1,
                        SnapsToDevicePixels = true,
                    };
                    ShowCanvas.Children.Add(path1);
                    Panel.SetZIndex(path1, 1);
                    var rectangle2 = new System.Windows.Media.RectangleGeometry()
                    {
                        Rect = new Rect(d_x + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoomx, 0, d_x, ShowCanvas.Height),
                    };
                    var path2 = new Path
                    {
                        Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                        Data = rectangle2,
                        SnapsToDevicePixels = true,
                    };
                    ShowCanvas.Children.Add(path2);
                    Panel.SetZIndex(path2, 1);
                }
                else
                {
                    zoomy = (float)ShowCanvas.Width / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width;
                    d_y = (ShowCanvas.Height - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy) / 2;
                    d_y = d_y < 0 ? 0 : d_y;
                    systemSetPic.Width = ShowCanvas.Width;
                    systemSetPic.Height = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy;
                    Canvas.SetTop(systemSetPic, d_y);

                    var rectangle1 = new System.Windows.Media.RectangleGeometry()
                    {
                        Rect = new Rect(0, 0, ShowCanvas.Width, d_y),
                    };
                    var path1 = new Path
                    {
                        Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                        Data = rectangle1,
                        SnapsToDevicePixels = true,
                    };
                    ShowCanvas.Children.Add(path1);
                    Panel.SetZIndex(path1, 1);
                    var rectangle2 = new System.Windows.Media.RectangleGeometry()
                    {
                        Rect = new Rect(0, d_y + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * zoomy, ShowCanvas.Width, d_y),
                    };
                    var path2 = new Path
                    {
                        Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                        Data = rectangle2,
                        SnapsToDevicePixels = true,
                    };
                    ShowCanvas.Children.Add(path2);
                    Panel.SetZIndex(path2, 1);
                }
            }
            // Common tail for both modes, matching the end of InitCanvas: attach handlers, build
            // items in model order, then restore the row selection.
            systemSetPic.OnChangeLocation += systemSetPic_OnChangeLocation;
            systemSetPic.OnMouseClickEvent += systemSetPic_OnMouseClickEvent;
            itemList = CustomUIUtils.GetBindItemList(SourceData.ControlList, true, true);
            systemSetPic.Init(itemList);
            ShowCanvas.Children.Add(systemSetPic);
            Panel.SetZIndex(systemSetPic, 0);
            try
            {
                if (listBox.Items.Count > 0)
                    if (itemList != null && itemList.Count > 0)
                        systemSetPic.SetSelectItem(itemList[listBox.SelectedIndex]);
            }
            catch (Exception)
            {
            }
            listBox.Focus();
        }

        private void PreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            // The preview window is given the model being edited here, including changes not yet
            // confirmed.
            var parent = new UIPreviewWindow(SourceData);
            parent.ShowInTaskbar = false;
            parent.Owner = this;
            parent.ShowDialog();
        }

        /// <summary>
        /// Marks the project as having unsaved changes before closing with a positive result.
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            AvgMaker_Editor_WPF.Root.ProjectClass.SetUnSaveText();
            try
            {
                // Setting DialogResult throws when the window was not opened with ShowDialog; the
                // empty catch still lets finally close the window and raise the owner.
                DialogResult = true;
            }
            catch { }
            finally
            {
                Close();
                ShowParent();
            }
        }

        /// <summary>
        /// Closes with a negative result; the edits remain in SourceData but DialogResult tells the
        /// opener to ignore them.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
            }
            catch { }
            finally
            {
                Close();
                ShowParent();
            }
        }

        /// <summary>
        /// Leaves the window open: the flag can be read by the opener, and the button stays
        /// disabled afterwards.
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            IsOK = true;
            ApplyBtn.IsEnabled = false;
            ShowParent();
        }

        /// <summary>
        /// Calls SetWindowPos with HWND_TOPMOST (-1) and SWP_NOSIZE, SWP_NOMOVE and SWP_SHOWWINDOW,
        /// so the owner window is shown and placed topmost without moving or resizing it.
        /// </summary>
        private void ShowParent()
        {
            if (null != window)
                EditWindow.SetWindowPos(new System.Windows.Interop.WindowInteropHelper(window).Handle.ToInt32(), -1, 0, 0, 0, 0, 0x0002 | 0x0040 | 0x0001);
        }
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        public static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        #region 公共
        /// <summary>
        /// Slot number only, 1-based and padded to three digits: index 6 gives "007".
        /// </summary>
        private string GetVarStrEx(int index)
        {
            return string.Format("{0:D3}", index + 1);
        }

        /// <summary>
        /// Index out of range at the top is replaced by 0. Example: index 2 with ten variables
        /// gives "003:" plus the third variable's text, and index 12 gives "001:" plus the first.
        /// </summary>
        private string GetVarStr(int index)
        {
            index = index < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.GameVar.Data.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.GameVar.Data[index]?.ToString();
        }

        /// <summary>
        /// Same numbering and clamping as GetVarStr, over the project's system button list.
        /// </summary>
        private string GetButtonStr(int index)
        {
            index = index < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[index]?.ToString();
        }

        /// <summary>
        /// Same numbering and clamping as GetVarStr, over the project's string list.
        /// </summary>
        private string GetStringStr(int index)
        {
            index = index < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.GameStr.Data.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.GameStr.Data[index]?.ToString();
        }

        /// <summary>
        /// Same output as GetVarStrEx, used for string slots.
        /// </summary>
        private string GetStringStrEx(int index)
        {
            return string.Format("{0:D3}", index + 1);
        }
        #endregion

        /// <summary>
        /// The exit checkboxes write straight into SourceData; nothing else reads their state.
        /// </summary>
        private void RightBtnReturnCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SourceData.IsMouseExit = true;
        }

        private void RightBtnReturnCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SourceData.IsMouseExit = false;
        }

        private void ESCReturnCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SourceData.IsKeyExit = true;
        }

        private void ESCReturnCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SourceData.IsKeyExit = false;
        }

        /// <summary>
        /// Context-menu form of the Add button.
        /// </summary>
        private void MenuAddItem_Click(object sender, RoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            AddItem();
        }

        /// <summary>
        /// 置顶
        /// </summary>
        private void MenuSetTopItem_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected control to position 0, which also makes it first in the canvas
            // item order. The item is copied with DeepCopy and then removed and reinserted, after
            // which the canvas and rows are rebuilt and row 0 is selected.
            int selectIndex = listBox.SelectedIndex;
            CustomUIItem item = (CustomUIItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]);
            SourceData.ControlList.RemoveAt(selectIndex);
            SourceData.ControlList.Insert(0, item);
            InitCanvas();
            UpdateConrolIndex();
            this.listBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 上移
        /// </summary>
        private void MenuUpItem_Click(object sender, RoutedEventArgs e)
        {
            // Moves the control one place toward the start. Example: row 3 is reinserted at 2 and
            // row 2 becomes selected, while row 1 moves to 0 and row 0 is selected.
            // ListBoxMenu_Opened enables positions 2 and 3 only when the selected row is above 0.
            int selectIndex = listBox.SelectedIndex;
            if (selectIndex < 0) return;
            CustomUIItem item = (CustomUIItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]);
            SourceData.ControlList.RemoveAt(selectIndex);
            SourceData.ControlList.Insert(selectIndex - 1, item);
            InitCanvas();
            UpdateConrolIndex();
            this.listBox.SelectedIndex = selectIndex <= 1 ? 0 : selectIndex - 1;
        }

        /// <summary>
        /// 下移
        /// </summary>
        private void MenuDownItem_Click(object sender, RoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            if (selectIndex < 0) return;
            // Reverse over two elements swaps the selected control with the next one, so row 2
            // trades places with row 3 and row 3 is then selected. This needs a next row, which
            // ListBoxMenu_Opened checks before enabling positions 4 and 5.
            SourceData.ControlList.Reverse(selectIndex, 2);
            InitCanvas();
            UpdateConrolIndex();
            this.listBox.SelectedIndex = selectIndex >= this.listBox.Items.Count ? 0 : selectIndex + 1;
        }

        /// <summary>
        /// 置底
        /// </summary>
        private void MenuBottomItem_Click(object sender, RoutedEventArgs e)
        {
            // Moves the selected control to the end of the list and selects the last row.
            int selectIndex = listBox.SelectedIndex;
            if (selectIndex < 0) return;
            CustomUIItem item = (CustomUIItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]);
            SourceData.ControlList.RemoveAt(selectIndex);
            SourceData.ControlList.Add(item);
            InitCanvas();
            UpdateConrolIndex();
            this.listBox.SelectedIndex = SourceData.ControlList.Count - 1;
        }

        /// <summary>
        /// 复制项
        /// </summary>
        private void MenuCopyItem_Click(object sender, RoutedEventArgs e)
        {
            // Two copies are stored: one on the system clipboard under the "CustomUIItem" format,
            // and one in the static SeniorUIMainWindow.customUIItem, which the paste checks use.
            int selectIndex = listBox.SelectedIndex;
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData("CustomUIItem", AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]));
            SeniorUIMainWindow.customUIItem = (CustomUIItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]);
        }

        /// <summary>
        /// 粘贴项
        /// </summary>
        private void MenuPasteItem_Click(object sender, RoutedEventArgs e)
        {
            // Reads the clipboard copy and appends it as the last control; nothing happens if the
            // format is not present.
            var item = (CustomUIItem)System.Windows.Clipboard.GetData("CustomUIItem");
            if (item == null) return;
            SourceData.ControlList.Add(item);
            InitCanvas();
            UpdateConrolIndex();
        }

        /// <summary>
        /// 删除项
        /// </summary>
        private void MenuDeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Context-menu delete removes the control without a confirmation prompt, unlike
            // RemoveBtn_Click and the Delete command.
            if (this.listBox.SelectedIndex < 0) return;
            SourceData.ControlList.RemoveAt(this.listBox.SelectedIndex);
            InitCanvas();
            UpdateConrolIndex();
        }

        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            var subItem = (MenuItem)ListBoxMenu.Items[0];
        }

        private void Command_Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is available only while a row is selected.
            e.CanExecute = listBox.SelectedIndex >= 0;
        }

        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            if (selectIndex < 0) return;
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData("CustomUIItem", AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]));
            SeniorUIMainWindow.customUIItem = (CustomUIItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(SourceData.ControlList[selectIndex]);
        }

        private void Command_Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled by the static copy, but Command_Paste_Executed reads the system clipboard,
            // so the two can differ.
            e.CanExecute = SeniorUIMainWindow.customUIItem != null && listBox.SelectedIndex >= 0;
        }

        private void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (listBox.SelectedIndex < 0) return;
            var item = (CustomUIItem)System.Windows.Clipboard.GetData("CustomUIItem");
            if (item == null) return;
            SourceData.ControlList.Add(item);
            InitCanvas();
            UpdateConrolIndex();
            // The pasted control is appended, so the last row is selected.
            this.listBox.SelectedIndex = SourceData.ControlList.Count - 1;
        }

        private void Command_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = listBox.SelectedIndex >= 0;
        }

        private void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            if (selectIndex < 0 || SourceData.ControlList.Count == 0) return;
            // Asks for confirmation; the Show call returns a nullable bool whose Value is read
            // directly.
            bool? result = MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_TISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_REMOVEPROMPT"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.Question, MELSAREL.MessageBox.MELSARELMessageBoxButtons.YesNo, false, "", "", "");
            if (result.Value)
            {
                SourceData.ControlList.RemoveAt(selectIndex);
                InitCanvas();
                UpdateConrolIndex();
            }
            // The same index is selected again, which after a removal selects the row that moved
            // up into that slot.
            listBox.SelectedIndex = selectIndex;
        }

        private void Command_Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = listBox.SelectedIndex != -1;
        }

        /// <summary>
        /// Opens the editor window for the selected control's type. On OK the control is replaced
        /// by the dialog's result and the row's X/Y are refreshed; the description and the canvas
        /// are rebuilt after the dialog whatever its result.
        /// </summary>
        private void Command_Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            switch (SourceData.ControlList[selectIndex].Type)
            {
                case CustomUIItem.controlType.Button:
                    AddButtonWindow addButtonWindow = new AddButtonWindow(SourceData.ControlList[selectIndex]);
                    if (addButtonWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[selectIndex] = addButtonWindow.SourceData;
                        _Data[selectIndex].X = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addButtonWindow.SourceData.X.ToString());
                        _Data[selectIndex].Y = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addButtonWindow.SourceData.Y.ToString());
                    }
                    break;
                case CustomUIItem.controlType.VarBar:
                    AddVarBarWindow addVarBarWindow = new AddVarBarWindow(SourceData.ControlList[selectIndex]);
                    if (addVarBarWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[selectIndex] = addVarBarWindow.SourceData;
                        _Data[selectIndex].X = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addVarBarWindow.SourceData.X.ToString());
                        _Data[selectIndex].Y = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addVarBarWindow.SourceData.Y.ToString());
                    }
                    break;
                case CustomUIItem.controlType.Picture:
                    AddPictureWindow addPictureWindow = new AddPictureWindow(SourceData.ControlList[selectIndex]);
                    if (addPictureWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[selectIndex] = addPictureWindow.SourceData;
                        _Data[selectIndex].X = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addPictureWindow.SourceData.X.ToString());
                        _Data[selectIndex].Y = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addPictureWindow.SourceData.Y.ToString());
                    }
                    break;
                case CustomUIItem.controlType.String:
                    AddStringWindow addStringWindow = new AddStringWindow(SourceData.ControlList[selectIndex]);
                    if (addStringWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[selectIndex] = addStringWindow.SourceData;
                        _Data[selectIndex].X = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addStringWindow.SourceData.X.ToString());
                        _Data[selectIndex].Y = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addStringWindow.SourceData.Y.ToString());
                    }
                    break;
                case CustomUIItem.controlType.Var:
                    AddVarWindow addVarWindow = new AddVarWindow(SourceData.ControlList[selectIndex]);
                    if (addVarWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[selectIndex] = addVarWindow.SourceData;
                        _Data[selectIndex].X = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addVarWindow.SourceData.X.ToString());
                        _Data[selectIndex].Y = GetXOrY(SourceData.ControlList[selectIndex].IsUserVar, addVarWindow.SourceData.Y.ToString());
                    }
                    break;
            }
            _Data[selectIndex].Description = GetDescription(selectIndex);
            InitCanvas();
        }

        /// <summary>
        /// The argument is replaced by listBox.SelectedIndex, so this always edits the selected
        /// row. The description and canvas are refreshed only when the Button editor returns true.
        /// </summary>
        private void Command_Edit_Executed(int index)
        {
            index = listBox.SelectedIndex;

            switch (SourceData.ControlList[index].Type)
            {
                case CustomUIItem.controlType.Button:
                    AddButtonWindow addButtonWindow = new AddButtonWindow(SourceData.ControlList[index]);
                    if (addButtonWindow.ShowDialog() == true)
                    {
                        SourceData.ControlList[index] = addButtonWindow.SourceData;
                        _Data[index].X = GetXOrY(SourceData.ControlList[index].IsUserVar, addButtonWindow.SourceData.X.ToString());
                        _Data[index].Y = GetXOrY(SourceData.ControlList[index].IsUserVar, addButtonWindow.SourceData.Y.ToString());
                        _Data[index].Description = GetDescription(index);
                        InitCanvas();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 是否多值
        /// </summary>
        private string GetXOrY(bool isUser, string indexX)
        {
            // User-variable positions hold slot indexes, shown bracketed: "4" becomes "[005]".
            // Other values pass through unchanged; a non-numeric string with isUser set makes
            // Convert.ToInt32 throw.
            return isUser ? string.Format("[{0}]", GetVarStrEx(System.Convert.ToInt32(indexX))) : indexX;
        }

        /// <summary>
        /// Enables menu entries by their positions in ListBoxMenu. Entries 2 and 3 need a row above
        /// the selection, entries 4 and 5 need a row below it, and entry 7 needs the static copied
        /// item.
        /// </summary>
        private void ListBoxMenu_Opened(object sender, RoutedEventArgs e)
        {
            int index = listBox.SelectedIndex;
            var subItem = (MenuItem)ListBoxMenu.Items[0];
            var btnMenu2 = (MenuItem)ListBoxMenu.Items[2];
            var btnMenu3 = (MenuItem)ListBoxMenu.Items[3];
            var btnMenu4 = (MenuItem)ListBoxMenu.Items[4];
            var btnMenu5 = (MenuItem)ListBoxMenu.Items[5];
            var btnMenu7 = (MenuItem)ListBoxMenu.Items[7];

            btnMenu2.IsEnabled = index > 0;
            btnMenu3.IsEnabled = index > 0;
            btnMenu4.IsEnabled = index < this.listBox.Items.Count - 1;
            btnMenu5.IsEnabled = index < this.listBox.Items.Count - 1;
            btnMenu7.IsEnabled = SeniorUIMainWindow.customUIItem != null;
        }

        /// <summary>
        /// Rebuilds the preview after load so the fit uses the canvas size available at that point.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUITITLE_EDIT");
            InitCanvas();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while nothing is selected or while the canvas items are being rebuilt.
            if (listBox.SelectedIndex < 0) return;
            if (itemList == null || itemList.Count <= 0) return;
            systemSetPic.SetSelectItem(itemList[listBox.SelectedIndex]);

        }

        /// <summary>
        /// Same confirm-then-remove flow as the Delete command.
        /// </summary>
        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            int selectIndex = listBox.SelectedIndex;
            if (SourceData.ControlList.Count == 0 || selectIndex == -1) return;
            bool? result = MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_TISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CUSTOMUI_REMOVEPROMPT"), MELSAREL.MessageBox.MELSARELMessageBoxIcon.Question, MELSAREL.MessageBox.MELSARELMessageBoxButtons.YesNo, false, "", "", "");
            if (result.Value)
            {
                SourceData.ControlList.RemoveAt(selectIndex);
                InitCanvas();
                UpdateConrolIndex();
            }
            listBox.SelectedIndex = selectIndex;
        }
        /// <summary>
        /// Rebuilds every row from ControlList so numbering and descriptions follow the new order.
        /// The Clear call drops the row selection, which is why callers set SelectedIndex
        /// afterwards.
        /// </summary>
        private void UpdateConrolIndex()
        {
            _Data.Clear();
            for (int i = 0; i < SourceData.ControlList.Count; i++)
            {
                CustomEditData customEditData = new CustomEditData();
                customEditData.Order = (i + 1).ToString("000  ");
                customEditData.X = GetXOrY(SourceData.ControlList[i].IsUserVar, SourceData.ControlList[i].X.ToString());
                customEditData.Y = GetXOrY(SourceData.ControlList[i].IsUserVar, SourceData.ControlList[i].Y.ToString());
                customEditData.Name = TypeString[(int)SourceData.ControlList[i].Type];
                customEditData.Description = GetDescription(i);
                _Data.Add(customEditData);
            }
        }

        /// <summary>
        /// The preview event runs on the tunneling pass, before the canvas children receive the
        /// press. On a left press, SetOtherUnSelect is called with null and any exception is
        /// ignored.
        /// </summary>
        private void ShowCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                try
                {
                    systemSetPic.SetOtherUnSelect(null);
                }
                catch (Exception)
                {
                }
            }
        }

        #region 调整大小

        /// <summary>
        /// The handle's name must be "Resize" followed by a ResizeDirection member name, or
        /// Enum.Parse throws. The cursor is set on hover, and a left press starts the system
        /// resize.
        /// </summary>
        private void ResizePressed(object sender, MouseEventArgs e)
        {
            FrameworkElement senderRect = sender as FrameworkElement;
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), senderRect.Name.Replace("Resize", ""));
            Cursor = cursors[direction];
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(direction);
                // Runs after SendMessage returns, so the preview is refitted to the canvas size at
                // that point.
                InitCanvas();
            }
        }

        /// <summary>
        /// Restores the arrow cursor once the pointer is no longer over an element whose name
        /// contains "Resize", but only while the left button is up, so a drag in progress keeps the
        /// resize cursor.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                FrameworkElement senderRect = e.OriginalSource as FrameworkElement;
                if (senderRect != null && !senderRect.Name.Contains("Resize"))
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// 用于改变窗体大小
        /// </summary>
        /// <param name="direction">调整的方向枚举值</param>
        private void ResizeWindow(ResizeDirection direction)
        {
            // Sends WM_SYSCOMMAND with SC_SIZE (61440) plus the direction value, which starts a
            // system resize from that edge or corner; _HwndSource must already be set by
            // SourceInitialized.
            SendMessage(_HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// WM_SYSCOMMAND message number.
        /// </summary>
        private const int WM_SYSCOMMAND = 274;
        /// <summary>
        /// Set in the SourceInitialized handler; null before the window has a handle.
        /// </summary>
        private HwndSource _HwndSource;

        /// <summary>
        /// 向一个窗口或控件发送消息
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion
    }
}

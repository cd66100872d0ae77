/*
 * Runs a dialog for managing the project's list of advanced custom UI screens (CustomUIData),
 * shown as numbered rows in a list box. _SourceData holds the screens and _Data mirrors it row for
 * row, so index i in one always means index i in the other. Changing the selection redraws a
 * scaled preview on PreviewCnavas. The buttons and context menu then work on the selected index:
 * edit, resize the list, import or export .ouiex files, build a screen from the game menu, and
 * copy, cut, paste or clear. Confirming writes the list back to
 * GlobalTempVar.Pdata.System.CUIList. ShowWindow is the entry point for search results: it opens
 * EditWindow without blocking and simulates button clicks so the editor lands on a given item or
 * event.
 */
using AvgMaker_Editor_WPF.Root;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// SeniorUIWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SeniorUIMainWindow : BaseWindow
    {
        /// <summary>
        /// 原始数据
        /// </summary>
        public List<CustomUIData> SourceData;

        /// <summary>
        /// Working list the dialog edits: the caller's list (the same reference, not a copy) or a
        /// new default list. Code that changes its length also rebuilds or appends to _Data so the
        /// row numbers stay aligned.
        /// </summary>
        private List<CustomUIData> _SourceData;

        /// <summary>
        /// 最小数量
        /// </summary>
        private static readonly int MiniumCount = 1;

        /// <summary>
        /// 绑定数据
        /// </summary>
        private ObservableCollection<CustomUIBindingData> _Data;

        /// <summary>
        /// 预览画布
        /// </summary>
        private SystemSetPic setPic;

        //父窗体
        private Window ParentWindow;

        //编辑窗体
        private EditWindow editWindow;

        // 绑定数据工具类
        private CustomUIUtils getBinditem = new CustomUIUtils();

        /// <summary>
        /// 当前选中控件
        /// </summary>
        public static CustomUIItem customUIItem = null;

        //缩放系数
        private double zoom = 1;
        /// <summary>
        /// Horizontal offset in canvas units that centres the scaled screen inside PreviewCnavas;
        /// it also sets the width of the side bars. It is clamped at zero.
        /// </summary>
        private double d_x;
        /// <summary>
        /// Vertical centring offset, computed the same way as d_x; with zoom taken from the height
        /// it always comes out as zero.
        /// </summary>
        private double d_y;

        /// <summary>
        /// Screen index saved by ShowWindow so AddButtonWindow_Closed knows which entry of
        /// _SourceData to overwrite once the button editor closes.
        /// </summary>
        private int Index = 0;

        /// <summary>
        /// Clipboard for copy, cut and paste. It holds a deep copy of one screen and stays null
        /// until Copy or Cut runs; ListBox_ContextMenuOpening uses its null state to enable Paste.
        /// </summary>
        private CustomUIData _tempString;

        /// <summary>
        /// Routed commands owned by this window type; the same string serves as both text and name.
        /// </summary>
        public static RoutedUICommand CopyCommand = new RoutedUICommand("CopyCommand", "CopyCommand", typeof(SeniorUIMainWindow));
        public static RoutedUICommand CutCommand = new RoutedUICommand("CutCommand", "CutCommand", typeof(SeniorUIMainWindow));
        public static RoutedUICommand PastCommand = new RoutedUICommand("PastCommand", "PastCommand", typeof(SeniorUIMainWindow));
        public static RoutedUICommand DelCommand = new RoutedUICommand("DelCommand", "DelCommand", typeof(SeniorUIMainWindow));

        /// <summary>
        /// 提升主窗体至顶层
        /// </summary>
        /// <param name="hwnd">主窗体句柄</param>
        /// <param name="hWndInsertAfter">顶层窗口</param>
        /// <param name="x">左偏移</param>
        /// <param name="y">上偏移</param>
        /// <param name="cx">宽度</param>
        /// <param name="cy">高度</param>
        /// <param name="wFlags">win32消息</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        public static extern int SetWindowPos(
            int hwnd,
            int hWndInsertAfter,
            int x,
            int y,
            int cx,
            int cy,
            int wFlags);

        /// <summary>
        /// InitializeComponent must run first because listBox and the other named controls come
        /// from the XAML. _SourceData must be set before InitListBox, because selecting row 0 there
        /// raises listBox_SelectionChanged, which reads _SourceData.
        /// </summary>
        public SeniorUIMainWindow(List<CustomUIData> UIDataList, Window window = null)
        {
            InitializeComponent();
            this._Data = new ObservableCollection<CustomUIBindingData>();

            //判断当前列表是否为null，绑定相应的Data，值
            if (UIDataList == null)
                this.SetDefaultCustomUIData();
            else
                this._SourceData = UIDataList;

            //绑定Listbox数据源
            this.listBox.ItemsSource = this._Data;

            //初始化Listbox
            this.InitListBox();

            //赋值父窗体
            this.ParentWindow = window;
        }

        /// <summary>
        /// 当编辑窗体关闭时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditWindow_Closed(object sender, EventArgs e)
        {
            // Clears the open-editor reference so later search jumps can open a new editor, and
            // drops the static current control selection.
            this.editWindow = null;
            SeniorUIMainWindow.customUIItem = null;
        }

        /// <summary>
        /// 如果不存在值，那么设置默认的listbox的值,并进行赋值
        /// </summary>
        private void SetDefaultCustomUIData()
        {
            // With MiniumCount at 1, this yields a single Normal screen whose name comes from the
            // language resource.
            this._SourceData = new List<CustomUIData>();
            for (int i = 0; i < SeniorUIMainWindow.MiniumCount; i++)
            {
                this._SourceData.Add(new CustomUIData(CustomUIData.customUIType.Normal));
                if (i == 0)
                {
                    this._SourceData[0].Name = LangClass.GetResourceByKey("CUSTOMUI_SELFCONTROL");
                }
            }
        }

        /// <summary>
        /// 重新初始化绑定数据
        /// </summary>
        private void InitListBox()
        {
            //清除原有数据
            if (this._Data != null)
                this._Data.Clear();

            //绑定数据
            for (int i = 0; i < this._SourceData.Count; i++)
            {
                // Row labels are 1-based and zero-padded by the custom format "000 : ", so i = 0
                // gives "001 : " and i = 11 gives "012 : ".
                this._Data.Add(
                        new CustomUIBindingData(
                            (i + 1).ToString("000 : "),
                            this._SourceData[i].Name));
            }

            //设置listbox控件的选中属性
            if (this._Data != null && this._Data.Count > 0)
            {
                // Selecting the first row lets listBox_SelectionChanged draw its preview and fill
                // the name box.
                this.listBox.SelectedIndex = 0;
                this.listBox.Focus();
            }
        }

        /// <summary>
        /// 重绘图像
        /// </summary>
        private void FreshCanvas(int index)
        {
            // Zoom fits the project screen height to the canvas height. Example: a 450-high canvas
            // and a 960-high screen give zoom 0.46875; with a 540-wide screen and an 800-wide
            // canvas, d_x = (800 − 540 × 0.46875) / 2 ≈ 273.4 and d_y = 0.
            zoom = (float)this.PreviewCnavas.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (PreviewCnavas.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (PreviewCnavas.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;

            // A new preview control is built on every call; the old one is removed by the
            // Children.Clear below.
            this.setPic = new SystemSetPic();
            this.setPic.IsDialogParent = false;
            // Only for these two screen widths is the preview sized to the scaled screen width and
            // moved right by d_x. Any other width stretches it over the whole canvas.
            if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
            {
                this.setPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoom;
                this.setPic.Height = (this.PreviewCnavas.Height);
                Canvas.SetLeft(setPic, d_x);
            }
            else
            {
                this.setPic.Width = (this.PreviewCnavas.Width);
                this.setPic.Height = (this.PreviewCnavas.Height);
            }
            // Converts the selected screen's controls into the bind-item form that
            // SystemSetPic.Init draws from.
            List<BindItem> binditems = CustomUIUtils.GetBindItemList(_SourceData[index].ControlList, false, false);

            this.setPic.Init(binditems);

            // Clearing first keeps repeated redraws from stacking old previews and bars.
            PreviewCnavas.Children.Clear();
            this.PreviewCnavas.Children.Add(setPic);
            Panel.SetZIndex(setPic, 0);
            // Left bar: a half-transparent orange rectangle from x = 0 to d_x, placed above the
            // preview (z-index 1) to shade the area outside the game screen.
            RectangleGeometry rg = new RectangleGeometry();
            rg.Rect = new Rect(0, 0, d_x, this.PreviewCnavas.Height);
            Path path = new Path();
            path.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path.Data = rg;
            path.SnapsToDevicePixels = true;
            this.PreviewCnavas.Children.Add(path);
            Panel.SetZIndex(path, 1);

            RectangleGeometry rg2 = new RectangleGeometry();
            // Right bar: starts at the right edge of the scaled screen, d_x plus the truncated
            // scaled width, and is also d_x wide. When d_x is 0 both bars have zero width.
            rg2.Rect = new Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, this.PreviewCnavas.Height);
            Path path2 = new Path();
            path2.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path2.Data = rg2;
            path2.SnapsToDevicePixels = true;
            this.PreviewCnavas.Children.Add(path2);
            Panel.SetZIndex(path2, 1);
        }

        /// <summary>
        /// 显示编辑界面
        /// </summary>
        private void ShowEditWindow()
        {
            //获得选中项
            int index = this.listBox.SelectedIndex;
            // Nothing selected, so there is nothing to edit.
            if (index == -1) return;

            //新建编辑窗体，并将选中项的值传入编辑窗体中
            if (null != this.editWindow) return;
            // The editor gets the selected screen and starts at item 0. ShowDialog blocks until it
            // closes.
            EditWindow editWindow = new EditWindow(this, this._SourceData[index], 0, 0);
            editWindow.ShowInTaskbar = false;
            editWindow.Owner = this;
            // The edit counts as accepted when the dialog returns true or the window's IsOK flag
            // is set. The edited data then replaces the entry, the row name is updated and the
            // preview is redrawn.
            if (editWindow.ShowDialog() == true || editWindow.IsOK == true)
            {
                this._SourceData[index] = editWindow.SourceData;
                this._Data[index].Name = this._SourceData[index].Name;
                this.FreshCanvas(index);
            }
        }

        /// <summary>
        /// 查找功能，界面进行跳转的功能
        /// </summary>
        /// <param name="itemSeniorUI"></param>
        /// <param name="UIIndex"></param>
        /// <param name="ItemIndex"></param>
        /// <param name="EventIndex"></param>
        public void ShowWindow(AvgMaker_Editor_WPF.Dialog.SearchWin.ItemSeniorUIResult itemSeniorUI, int UIIndex, int ItemIndex, string EventIndex)
        {
            // Any exception is swallowed here, including a non-numeric EventIndex failing
            // int.Parse, so a failed jump leaves the window as it was.
            try
            {
                // A negative index or an empty list cancels the jump.
                if (UIIndex < 0 || this._Data.Count == 0) return;

                // "/" means the result has no event: only the row is selected, scrolled into view
                // and focused.
                if (EventIndex == "/")
                {
                    this.listBox.SelectedIndex = UIIndex;
                    this.listBox.ScrollIntoView(this.listBox.SelectedItem);
                    this.listBox.Focus();
                    return;
                }

                // Remembered for AddButtonWindow_Closed, which writes back to this index.
                Index = UIIndex;

                // EventIndex is parsed here; the overload subtracts one from it before handing it
                // to the editor windows.
                ShowEditWindow(itemSeniorUI, UIIndex, ItemIndex, int.Parse(EventIndex));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 指定编辑窗口
        /// </summary>
        /// <param name="itemSeniorUI"></param>
        /// <param name="UIIndex"></param>
        /// <param name="ItemIndex"></param>
        /// <param name="EventIndex"></param>
        private void ShowEditWindow(AvgMaker_Editor_WPF.Dialog.SearchWin.ItemSeniorUIResult itemSeniorUI, int UIIndex, int ItemIndex, int EventIndex)
        {
            // Selecting the row first raises SelectionChanged, so the preview shows the target
            // screen before any editor opens.
            this.listBox.SelectedIndex = UIIndex;
            this.listBox.ScrollIntoView(this.listBox.SelectedItem);
            this.listBox.Focus();
            if (UIIndex == -1) return;
            // ShowEvent selects one of four jump modes. Mode 0 opens the editor modally with
            // ItemIndex preselected and copies the data back only if the edit is accepted.
            if (itemSeniorUI.ShowEvent == 0)
            {
                this.editWindow = new EditWindow(this, this._SourceData[UIIndex], ItemIndex, 0) { ShowInTaskbar = false, Owner = this, };
                if (this.editWindow.ShowDialog() == true || this.editWindow.IsOK == true)
                {
                    this._SourceData[UIIndex] = this.editWindow.SourceData;
                    this._Data[UIIndex].Name = this._SourceData[UIIndex].Name;
                    this.FreshCanvas(UIIndex);
                    this.editWindow.Closed += EditWindow_Closed;
                    if (null != this.editWindow)
                    {
                        this.editWindow = null;
                        return;
                    }
                }
                // The field is cleared once the modal editor returns, so the next jump can open
                // another one.
                this.editWindow = null;
            }
            else if (itemSeniorUI.ShowEvent == 1)
            {
                //搜索窗口进行界面跳转
                this.editWindow = new EditWindow(this, this._SourceData[UIIndex], 0, 0) { SearchEventIndex = EventIndex - 1, SearchEvent = itemSeniorUI.EventBase, ShowInTaskbar = false, Owner = this, };
                // Mode 1: the editor opens without blocking, so the lines after Show run while it
                // is on screen. The data read right after Show is the editor's data at opening,
                // and it is read again after the simulated click on MadeEventBtn opens the event
                // editor at SearchEventIndex.
                this.editWindow.Closed += EditWindow_Closed;
                this.editWindow.Show();
                this._SourceData[UIIndex] = this.editWindow.SourceData;
                this._Data[UIIndex].Name = this._SourceData[UIIndex].Name;
                this.FreshCanvas(UIIndex);
                this.editWindow.MadeEventBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                this._SourceData[UIIndex] = this.editWindow.SourceData;
            }
            else if (itemSeniorUI.ShowEvent == 2)
            {
                //搜索窗口进行界面跳转
                this.editWindow = new EditWindow(this, this._SourceData[UIIndex], 0, 0) { SearchEventIndex = EventIndex - 1, SearchEvent = itemSeniorUI.EventBase, ShowInTaskbar = false, Owner = this, };
                // Mode 2 follows the same sequence as mode 1 but clicks InitialEventBtn to open
                // the other event list.
                this.editWindow.Closed += EditWindow_Closed;
                this.editWindow.Show();
                this._SourceData[UIIndex] = this.editWindow.SourceData;
                this._Data[UIIndex].Name = this._SourceData[UIIndex].Name;
                this.FreshCanvas(UIIndex);
                this.editWindow.InitialEventBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                this._SourceData[UIIndex] = this.editWindow.SourceData;
            }
            else if (itemSeniorUI.ShowEvent == 3)
            {
                //搜索窗口进行界面跳转
                this.editWindow = new EditWindow(this, this._SourceData[UIIndex], ItemIndex, 0) { ShowInTaskbar = false, Owner = this, };
                // Mode 3: opens the editor on ItemIndex, then opens a button editor for that
                // control on top of it and clicks its event button to reach the searched event.
                this.editWindow.Closed += EditWindow_Closed;
                this.editWindow.Show();
                this._SourceData[UIIndex] = this.editWindow.SourceData;
                this._Data[UIIndex].Name = this._SourceData[UIIndex].Name;
                this.FreshCanvas(UIIndex);

                // The editor window is set as Owner on purpose: AddButtonWindow_Closed finds the
                // editor through Owner and casts it to EditWindow.
                AddButtonWindow addButtonWindow = new AddButtonWindow(this._SourceData[UIIndex].ControlList[ItemIndex]) { SearchEventIndex = EventIndex - 1, SearchEvent = itemSeniorUI.EventBase, ShowInTaskbar = false, Owner = this.editWindow, };
                addButtonWindow.Closed += AddButtonWindow_Closed;
                addButtonWindow.Show();
                addButtonWindow.ClickEventBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }


        /// <summary>
        /// 高级按钮编辑窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddButtonWindow_Closed(object sender, EventArgs e)
        {
            // Writes the button editor's result back through the owning EditWindow. The row
            // selected in its list is taken to be the edited control: X and Y are stored as
            // strings in that row, and the control itself is replaced. The project is then marked
            // unsaved and the editor's data is copied into _SourceData at the index saved by
            // ShowWindow.
            AddButtonWindow addButtonWindow = sender as AddButtonWindow;

            var edit = (addButtonWindow).Owner as EditWindow;

            var items = edit.listBox.ItemsSource as ObservableCollection<CustomEditData>;
            //将高级按钮JSON字符串更新
            items[edit.listBox.SelectedIndex].X = addButtonWindow.SourceData.X.ToString();
            items[edit.listBox.SelectedIndex].Y = addButtonWindow.SourceData.Y.ToString();
            edit.SourceData.ControlList[edit.listBox.SelectedIndex] = addButtonWindow.SourceData;
            ProjectClass.SetUnSaveText();
            _SourceData[Index] = edit.SourceData;
        }

        #region 控件事件

        /// <summary>
        /// 编辑按钮绑定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ShowEditWindow();
        }

        /// <summary>
        /// 设置个数按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetCountBtn_Click(object sender, RoutedEventArgs e)
        {
            // The list size is changed only at the end: blank Normal screens are appended, or
            // entries are removed from the tail. Example: 5 screens and a new count of 3 removes
            // entries 4 and 5; a new count of 7 appends two. Screens before the cut point keep
            // their data.
            int yuanCount = this._SourceData.Count;
            int selectedIndex = this.listBox.SelectedIndex;
            ChangeMaxWindow changeMaxWindow = new ChangeMaxWindow(this.listBox.Items.Count);
            changeMaxWindow.ShowInTaskbar = false;
            changeMaxWindow.Owner = this;
            if (changeMaxWindow.ShowDialog() == true)
            {
                if (changeMaxWindow.ChangedCount > yuanCount)
                    //添加内容
                    for (int i = 0; i < changeMaxWindow.ChangedCount - yuanCount; i++)
                        this._SourceData.Add(new CustomUIData(CustomUIData.customUIType.Normal));
                else if (changeMaxWindow.ChangedCount < yuanCount)
                    //减少内容
                    for (int i = 0; i < yuanCount - changeMaxWindow.ChangedCount; i++)
                        this._SourceData.RemoveAt(this._SourceData.Count - 1);
                //重新绑定数据
                this.InitListBox();
                // If the new count is below the previously selected index, row 0 is selected.
                if (changeMaxWindow.ChangedCount < selectedIndex)
                {
                    this.listBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 导入按钮绑定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            // A blank screen is added to the global list first. index comes from the dialog's own
            // list and is passed by reference, so LoadUI can change it; the value it ends with is
            // the row selected afterwards.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "高级OUI文件(*.ouiex)|*.ouiex";
            if (dialog.ShowDialog() == true)
            {
                //高级ui库里新增一个UI
                GlobalTempVar.Pdata.System.CUIList.Add(new CustomUIData(CustomUIData.customUIType.Normal));
                //得到新增UI的索引
                int index = this._SourceData.Count - 1;
                if (new UIExClass().LoadUI(dialog.FileName, ref index, false))
                {
                    //成功导入的情况下
                    //界面UI总数据复制
                    this._SourceData = GlobalTempVar.Pdata.System.CUIList;
                    //列表显示文本刷新
                    this.InitListBox();
                    //默认选中对应ListBox项
                    this.listBox.SelectedIndex = index;
                    // After a successful import, _SourceData is pointed at the global list itself,
                    // so later edits in this dialog go straight into CUIList.
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAORUCHENGGONG") + "！", 1, 3);
                }
                else
                {
                    //导入失败，刚增加的UI删除
                    GlobalTempVar.Pdata.System.CUIList.RemoveAt(index);
                    // On failure the placeholder at index is removed from the global list again.
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAORUSHIBAI") + "！", 1, 3);
                }
            }

        }

        /// <summary>
        /// 导出按钮绑定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            List<int> otherBtnIndexs;
            List<string> otherPicName;

            // The screen to export is the selected row.
            var sourceData = this._SourceData[this.listBox.SelectedIndex];

            //定义新的对话框，定义对话框默认保存路径，弹出对话框，选择保存位置
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "高级OUI文件(*.ouiex)|*.ouiex";
            dialog.FileName = sourceData.Name;
            dialog.Title = LangClass.GetResourceByKey("CUSTOMUI_SAVEUI");
            if (dialog.ShowDialog() == true)
            {
                UIExClass exClass = new UIExClass();
                // If any control takes its index or image name from data outside the screen, the
                // user picks which extra buttons and pictures to bundle. Cancelling that dialog
                // stops the export before any file is written.
                if (this.IsUseIndex(sourceData))
                {
                    ExportWindow exportWindow = new ExportWindow();
                    exportWindow.ShowDialog();
                    if (!exportWindow.IsOk)
                    {
                        return;
                    }
                    //索引操作
                    otherBtnIndexs = new List<int>();
                    //处理按钮
                    exportWindow.exBtnSelList.ToList().ForEach(button =>
                    {
                        // Each chosen button is stored as its position in the project's button
                        // list. A button that isn't found adds -1.
                        otherBtnIndexs.Add(GetButtonsIndex(button));
                    });
                    //处理图片
                    otherPicName = new List<string>();
                    // Each chosen picture is identified by the file path of the ResItem stored in
                    // its list item's Tag.
                    exportWindow.exPicSelList.ToList().ForEach(item =>
                   {
                       ResItem resItem = (ResItem)item.Tag;
                       otherPicName.Add(resItem.FilePath);
                   });
                    otherBtnIndexs = (otherBtnIndexs == null) ? new List<int>() : otherBtnIndexs;
                    otherPicName = (otherPicName == null) ? new List<string>() : otherPicName;


                    if (exClass.MakerUI(dialog.FileName, sourceData, otherBtnIndexs, otherPicName))
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAOCHUCHENGGONG") + "！", 1, 3);
                    }
                }
                else
                {
                    // With no external references, the screen is exported with empty button and
                    // picture lists.
                    if (exClass.MakerUI(dialog.FileName, sourceData, new List<int>(), new List<string>()))
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("CUSTOMUI_DAOCHUCHENGGONG") + "！", 1, 3);
                    }
                }
            }
        }
        //获取按钮的索引
        public int GetButtonsIndex(MELSAREL.AvgMaker.DataStructure.AvgButton avg)
        {
            // Linear search by Equals that returns the first matching index. A null argument never
            // matches and returns -1, as does a button not in the list; with buttons [A, B, C],
            // passing B returns 1.
            for (int i = 0; i < GlobalTempVar.Pdata.System.Buttons.Count; i++)
            {
                if (GlobalTempVar.Pdata.System.Buttons[i].Equals(avg) && avg != null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns true at the first Button or Var control with IsUserIndex, or Picture control
        /// with IsUserString. A screen with no controls returns false.
        /// </summary>
        private bool IsUseIndex(CustomUIData uiData)
        {
            foreach (var item in uiData.ControlList)
            {
                if (item.Type == CustomUIItem.controlType.Button && item.IsUserIndex)
                {
                    return true;
                }
                else if (item.Type == CustomUIItem.controlType.Picture && item.IsUserString)
                {
                    return true;
                }
                else if (item.Type == CustomUIItem.controlType.Var && item.IsUserIndex)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 调用游戏菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallMenuBtn_Click(object sender, RoutedEventArgs e)
        {
            //创建一个新的高级UI界面，返回值就是高级UI界面对象
            var uiData = new CustomUIData(CustomUIData.customUIType.Normal);

            //将游戏菜单背景图，加载到新的高级UI界面中
            if (GlobalTempVar.Pdata.System.GameMenu.BackPic != null && GlobalTempVar.Pdata.System.GameMenu.BackPic.name != "" && GlobalTempVar.Pdata.System.GameMenu.BackPic.name != null)
            {
                // The menu background name is a path relative to Graphics\UI and may contain
                // subfolders.
                string picpath = GlobalTempVar.Pdata.System.GameMenu.BackPic.name;
                // Only a background image that exists under Graphics\UI is added to the new
                // screen.
                if (File.Exists(GlobalTempVar.Pdata.Project_path + @"\Graphics\UI\" + picpath))
                {
                    //如果是在ui目录里进行设置游戏的默认菜单背景那么我们就要将这张图也复制到Other目录下
                    if (!File.Exists(GlobalTempVar.Pdata.Project_path + @"\Graphics\Other\" + picpath))
                    {
                        // The new screen reads its pictures from Graphics\Other, so the image is
                        // copied there, creating each subfolder first. Example: "menu\bg.png"
                        // splits into ["menu", "bg.png"], Other\menu is created if missing, then
                        // the file is copied.
                        try
                        {
                            //解析出图片的根位置，看是否存在该结构的图片
                            string[] strs = picpath.Split('\\');
                            if (strs != null && strs.Length > 1)
                            {
                                StringBuilder filepath = new StringBuilder();
                                filepath.Append(GlobalTempVar.Pdata.Project_path + @"\Graphics\Other\");
                                for (int i = 0; i < strs.Length - 1; i++)
                                {
                                    if (!Directory.Exists(filepath.ToString() + "\\" + strs[i]))
                                    {
                                        Directory.CreateDirectory(filepath.ToString() + "\\" + strs[i]);
                                    }
                                    filepath.Append("\\" + strs[i]);
                                }
                            }


                            File.Copy(GlobalTempVar.Pdata.Project_path + @"\Graphics\UI\" + picpath, GlobalTempVar.Pdata.Project_path + @"\Graphics\Other\" + picpath);
                        }
                        catch (Exception e1)
                        {
                            // Copy failures are only logged, and the picture control is still
                            // added below.
                            LogClass.RuningLog("SeniorUIMainWindow-CallMenuBtn_Click操作出现异常，详细信息：" + e1.Message + "\r\n堆栈信息" + e1.StackTrace);
                        }
                    }
                    // The background becomes the first control of the screen, at the origin with
                    // index 0.
                    var item = new CustomUIItem(CustomUIItem.controlType.Picture);
                    item.ImagePath1 = picpath;
                    item.Index = 0;
                    item.X = 0;
                    item.Y = 0;
                    uiData.ControlList.Add(item);
                }
            }

            if (GlobalTempVar.Pdata.System.GameMenu != null)
            {

                //将游戏菜单的按钮，加载到新的高级UI界面中
                for (int i = 0; i < GlobalTempVar.Pdata.System.GameMenu.ButtonsEx.Length; i++)
                {
                    // Slots whose Index is 0 are skipped. Each slot's event is chosen by its
                    // position: slots 0–4 get an EventCallMenu with a fixed Number, slot 5 gets a
                    // return-to-game event, and any later slot is added with no event.
                    if (GlobalTempVar.Pdata.System.GameMenu.ButtonsEx[i].Index != 0)
                    {
                        var item = new CustomUIItem(CustomUIItem.controlType.Button);
                        EventCallMenu eventCallMenu = new EventCallMenu();
                        switch (i)
                        {
                            case 0://存档
                                eventCallMenu.Number = 10005;
                                item.EventList.Add(eventCallMenu);
                                break;
                            case 1://读取
                                eventCallMenu.Number = 10006;
                                item.EventList.Add(eventCallMenu);
                                break;
                            case 2://设定
                                eventCallMenu.Number = 10002;
                                item.EventList.Add(eventCallMenu);
                                break;
                            case 3://返回标题
                                eventCallMenu.Number = 10009;
                                item.EventList.Add(eventCallMenu);
                                break;
                            case 4://结束游戏
                                eventCallMenu.Number = 10007;
                                item.EventList.Add(eventCallMenu);
                                break;
                            case 5://返回游戏
                                EventReturnGameUI eventReturn = new EventReturnGameUI();
                                item.EventList.Add(eventReturn);
                                break;
                        }
                        // The button keeps the menu slot's index and position, so the layout
                        // matches the original game menu.
                        item.Index = GlobalTempVar.Pdata.System.GameMenu.ButtonsEx[i].Index;
                        item.Type = CustomUIItem.controlType.Button;
                        item.X = GlobalTempVar.Pdata.System.GameMenu.ButtonsEx[i].X;
                        item.Y = GlobalTempVar.Pdata.System.GameMenu.ButtonsEx[i].Y;
                        uiData.ControlList.Add(item);
                    }
                }
            }
            // The generated screen can be closed by key or mouse. It is appended to both lists at
            // once, and its row number comes from the new count: with 5 screens already, it is
            // labelled "006 : ".
            uiData.Name = LangClass.GetResourceByKey("SYSGAME_YOUXICAIDAN");
            uiData.IsKeyExit = true;
            uiData.IsMouseExit = true;
            _SourceData.Add(uiData);
            this._Data.Add(new CustomUIBindingData(this._SourceData.Count.ToString("000 : "), uiData.Name));
        }

        /// <summary>
        /// 制作商场按钮绑定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MallMakeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the mall maker modally; its result is not read here.
            MallMakeWindow mallMakeWindow = new MallMakeWindow();

            mallMakeWindow.ShowDialog();
        }


        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            //赋值
            GlobalTempVar.Pdata.System.CUIList = this._SourceData;
            // The edited list replaces the project's list and the project is marked unsaved. In
            // WPF, setting DialogResult throws when the window was not opened with ShowDialog; the
            // empty catch absorbs that case, and the finally block still closes the window, raises
            // the parent and clears the static selection.
            ProjectClass.SetUnSaveText();
            try
            {
                //先关闭，后设置返回结果，否则通过返回结果重新打开窗体再关闭将会导致异常
                this.DialogResult = true;
            }
            catch
            {
            }
            finally
            {
                this.Close();
                this.ShowParent();
                SeniorUIMainWindow.customUIItem = null;
            }
        }

        /// <summary>
        /// 顶层化父窗体
        /// </summary>
        private void ShowParent()
        {
            // Uses the Win32 SetWindowPos call with HWND_TOPMOST (-1) and SWP_SHOWWINDOW |
            // SWP_NOMOVE | SWP_NOSIZE, so the zero position and size arguments are ignored and the
            // parent is only shown and lifted to the top.
            if (null != this.ParentWindow)
            {
                SetWindowPos(
                    new WindowInteropHelper(this.ParentWindow).Handle.ToInt32(),
                    -1, 0, 0, 0, 0, 0x0040 | 0x0002 | 0x0001);
            }
        }

        /// <summary>
        /// 编辑区域内双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click opens the editor only for Normal and VideoCtrl screens, though the
            // Edit button is also enabled for MallMake and SelectForm.
            int index = this.listBox.SelectedIndex;
            //进行检错
            if (index < 0 || this._Data.Count == 0)
                return;
            //校验目标控件的类型
            if (this._SourceData[index].Type != CustomUIData.customUIType.Normal && this._SourceData[index].Type != CustomUIData.customUIType.VideoCtrl)
            {
                return;
            }
            this.ShowEditWindow();
        }

        /// <summary>
        /// Listbox鼠标单击执行方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Listbox选中项改变时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // With no rows there is nothing to show. A lost selection falls back to row 0.
            if (this._Data.Count == 0) return;

            //设置一个初始化的选中项
            if (this.listBox.SelectedIndex < 0)
            {
                this.listBox.SelectedIndex = 0;
            }
            int index = this.listBox.SelectedIndex < 0 ? 0 : this.listBox.SelectedIndex;

            //设置编辑按钮是否能够使用
            this.EditBtn.IsEnabled = (
                this._SourceData[index].Type == CustomUIData.customUIType.Normal ||
                this._SourceData[index].Type == CustomUIData.customUIType.VideoCtrl ||
                this._SourceData[index].Type == CustomUIData.customUIType.MallMake ||
                this._SourceData[index].Type == CustomUIData.customUIType.SelectForm);
            // The mall button's caption depends on whether the selected screen is Normal.
            if (this._SourceData[index].Type == CustomUIData.customUIType.Normal)
            {
                this.MallMakeBtn.Content = LangClass.GetResourceByKey("CUSTOMUI_EDITMALL");
            }
            else
            {
                this.MallMakeBtn.Content = LangClass.GetResourceByKey("CUSTOMUI_MALL");
            }
            // Setting the name box text below raises NameTextBox_TextChanged, which writes the
            // same name back to both lists.
            this.FreshCanvas(index);

            //绑定名称
            this.NameTextBox.Text = this._Data[index].Name;
        }

        /// <summary>
        /// 取消按钮绑定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        /// <summary>
        /// 当窗口加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = LangClass.GetResourceByKey("CUSTOMUI_SET");
        }
        #endregion

        /// <summary>
        /// 名称发生改变时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the name of the selected row in step in both the display list and the source
            // list as the user types.
            if (this.listBox.SelectedIndex < 0)
                return;

            int index = this.listBox.SelectedIndex;

            this._Data[index].Name = this.NameTextBox.Text;

            this._SourceData[index].Name = this.NameTextBox.Text;
        }


        private void ListBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Paste is offered only when the clipboard holds a screen.
            Past.IsEnabled = _tempString != null;
        }

        /// <summary>
        /// After confirmation, delete resets the entry to a blank Normal screen instead of removing
        /// it, so the count and the numbering of later rows stay the same. The selection is then
        /// restored, or set to 0 when there was none.
        /// </summary>
        private void Del_Click(object sender, EventArgs e)
        {
            int index = this.listBox.SelectedIndex;
            if (index >= 0)
            {
                if (MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("CUSTOMUI_REMOVEGAOJIUI"), 1, 2).Value)
                {
                    this._SourceData[index] = new CustomUIData(CustomUIData.customUIType.Normal);
                    this.InitListBox();
                }
            }
            this.listBox.SelectedIndex = index < 0 ? 0 : index;
        }

        /// <summary>
        /// A new deep copy is made on each paste, so pasting the clipboard into several rows gives
        /// independent screens. The list is rebuilt even when nothing was pasted.
        /// </summary>
        private void Past_Click(object sender, EventArgs e)
        {
            int index = this.listBox.SelectedIndex;
            if (index >= 0)
            {
                if (_tempString != null)
                {
                    this._SourceData[index] = (CustomUIData)CommonClass.DeepCopy(_tempString);
                }
            }
            this.InitListBox();
            this.listBox.SelectedIndex = index < 0 ? 0 : index;
        }

        /// <summary>
        /// A deep copy is stored, so later edits to the source screen do not change what Paste
        /// inserts.
        /// </summary>
        private void Copy_Click(object sender, EventArgs e)
        {
            int index = this.listBox.SelectedIndex;
            if (index >= 0)
            {
                _tempString = (CustomUIData)CommonClass.DeepCopy(_SourceData[index]);
            }
        }

        /// <summary>
        /// Cut stores a deep copy and then blanks the entry, keeping the list length, as delete
        /// does.
        /// </summary>
        private void Cut_Click(object sender, EventArgs e)
        {
            int index = this.listBox.SelectedIndex;
            if (index >= 0)
            {
                _tempString = (CustomUIData)CommonClass.DeepCopy(_SourceData[index]);
                this._SourceData[index] = new CustomUIData(CustomUIData.customUIType.Normal);
            }
            this.InitListBox();
            this.listBox.SelectedIndex = index < 0 ? 0 : index;
        }
    }
}

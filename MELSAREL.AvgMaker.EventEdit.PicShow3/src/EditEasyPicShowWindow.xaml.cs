/*
 * Builds an EventPicShow event from an image picked in a list that browses the project's pic
 * folder. SetListItem rebuilds the list each time a folder is opened. Selecting an image loads it
 * into the preview, where SetPicPos and SetMirror set the end position and the mirrored look. When
 * an existing event is edited, SetEvent selects its picture and InitEndData copies end position,
 * zoom, opacity and frame count from a later MovePic event in the surrounding list; the Loaded
 * handler then fills the number boxes from those fields. On OK or double-click, makeEvent writes
 * the boxes into the event, along with a "!"-separated parameter string, and stores it in
 * returnEvent. Loaded treats the window as a new event unless SetEvent has set _eventPicShow
 * before it fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.Common;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.EventListEasy;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using BrineLin;
using RENVALOR;
using JalsaRia;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// EditEasyPicShowWindow.xaml 的交互逻辑
    /// </summary>
    [EditorWindow("EventEdit", InfoAttribute.ModeType.Easy, EventID.PicShow)]
    public partial class EditEasyPicShowWindow : EditorWindowBase, IEdit
    {
        #region 变量

        /// <summary>
        /// Delegate type for a callback that returns a list of events; the public GetEventList
        /// field holds one.
        /// </summary>
        public delegate List<EventBase> DelegateGetEventList();

        /// <summary>
        /// Win32 PostMessage from user32.dll, which queues a message to a window handle without
        /// waiting for it to be handled.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern void PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Win32 FindWindow from user32.dll, which returns the handle of a top-level window matched
        /// by class name and/or title.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Picture id of the show event that InitEndData found; zero means none matched, which
        /// switches InitEndData to its fallback search by _picType.
        /// </summary>
        private int _PicID;
        /// <summary>
        /// End X, end Y, end zoom, frame count and end opacity, copied by InitEndData from the
        /// matching MovePic event; when all five stay zero, Loaded copies the begin values into the
        /// end boxes instead.
        /// </summary>
        private int _EndX;
        private int _EndY;
        private int _EndZoom;
        private int _WaitFramVale;
        private int _EndOpacity;

        public DelegateGetEventList GetEventList;
        /// <summary>
        /// List index where the next SearchList call resumes; it is reset to 0 when a search wraps
        /// around.
        /// </summary>
        private int seachIndex;

        /// <summary>
        /// Set by SearchPicName and cleared when the search box loses focus; while it is set, the
        /// OK button does nothing.
        /// </summary>
        public bool Searching;
        /// <summary>
        /// Set when the window closes with OK but no image is loaded, for example after the plain
        /// ".." entry was chosen.
        /// </summary>
        public bool isClear;
        /// <summary>
        /// Folder under pic\ that SetListItem lists first; InitData sets it to "pic" for types 1, 2
        /// and 23 and to "pic_easy" otherwise, and makeEvent adds the id prefix to the description
        /// only for "pic_easy".
        /// </summary>
        private string _pathType;

        /// <summary>
        /// Index of the last match for the Enter-key search; it starts at -1 so the first search
        /// begins at index 0.
        /// </summary>
        private int _beforeIndex;
        /// <summary>
        /// Image shown in the preview, or null when there is none; makeEvent writes the event
        /// fields only when this is non-null.
        /// </summary>
        private BitmapImage _bitmapImage;
        /// <summary>
        /// Event being edited or filled; it stays null until SetEvent or Loaded assigns it.
        /// </summary>
        private EventPicShow _eventPicShow;
        /// <summary>
        /// True when Loaded found no event to edit; makeEvent then uses the end position as the
        /// start position as well.
        /// </summary>
        private bool _isAddNew;
        /// <summary>
        /// Picture slot id, set by the PicType setter, by the edited event in SetEvent, or by the
        /// window Tag in Loaded.
        /// </summary>
        private int _picType;

        #endregion

        #region 构造

        /// <summary>
        /// 单个的时候的构造函数
        /// </summary>
        public EditEasyPicShowWindow()
        {
            // Both constructors set the same defaults; _pathType starts as "pic_easy" and InitData
            // may change it on load.
            _PicID = 0;
            _EndX = 0;
            _EndY = 0;
            _EndZoom = 0;
            _WaitFramVale = 0;
            _EndOpacity = 0;
            seachIndex = 0;
            Searching = false;
            isClear = false;
            _pathType = "pic_easy";
            _beforeIndex = -1;
            _isAddNew = false;
            // InitializeComponent must run before anything touches the named controls.
            InitializeComponent();
            Init(new EventPicShow());
        }
        /// <summary>
        /// 连续性的构造函数
        /// </summary>
        public EditEasyPicShowWindow(List<EventBase> ebList)
        {
            _PicID = 0;
            _EndX = 0;
            _EndY = 0;
            _EndZoom = 0;
            _WaitFramVale = 0;
            _EndOpacity = 0;
            seachIndex = 0;
            Searching = false;
            isClear = false;
            _pathType = "pic_easy";
            _beforeIndex = -1;
            _isAddNew = false;
            InitializeComponent();
            // InitEndData runs while _picType is still 0, so unless a show event matching
            // Config.PicType is found, its fallback looks for a MovePic with PicId 0.
            InitEndData(ebList);
            Init(new EventPicShow());
        }

        #endregion

        /// <summary>
        /// 从连续性的位置获取信息
        /// </summary>
        /// <param name="ebList"></param>
        private void InitEndData(List<EventBase> ebList)
        {
            // A null list returns at once and leaves the end fields as they were.
            if (ebList == null)
            {
                return;
            }
            _PicID = 0;
            _EndX = 0;
            _EndY = 0;
            _EndZoom = 0;
            _WaitFramVale = 0;
            // Position of the matched show event; only MovePic events after it are used in the
            // first branch.
            int PListIndex = 0;
            for (int i = 0; i < ebList.Count; i++)
            {
                EventBase eb = ebList[i];
                if (eb.Code == EventID.PicShow)
                {
                    EventPicShow e = eb as EventPicShow;
                    // The first PicShow whose PicId equals Config.PicType wins.
                    if (e.PicId == (int) Config.PicType)
                    {
                        _PicID = e.PicId;
                        PListIndex = i;
                        break;
                    }
                }
            }
            if (_PicID != 0)
            {
                // The first MovePic after that show event with the same PicId supplies the end
                // values; for example, a show for id 3 at index 0 and moves for id 3 at indexes 2
                // and 5 give the values from index 2.
                for (int i = 0; i < ebList.Count; i++)
                {
                    EventBase eb = ebList[i];
                    if (eb.Code == EventID.MovePic)
                    {
                        EventMovePic e = eb as EventMovePic;
                        if (e.PicId == _PicID && i > PListIndex)
                        {
                            _EndX = e.X;
                            _EndY = e.Y;
                            _EndZoom = e.ZoomX;
                            _EndOpacity = e.Opacity;
                            _WaitFramVale = e.Time;
                            break;
                        }
                    }
                }
            }
            else
            {
                // With no matching show event, the first MovePic anywhere in the list with PicId
                // equal to _picType is used, with no check on its position.
                for (int i = 0; i < ebList.Count; i++)
                {
                    EventBase eb = ebList[i];
                    if (eb.Code == EventID.MovePic)
                    {
                        EventMovePic e = eb as EventMovePic;
                        if (e.PicId == _picType)
                        {
                            _EndX = e.X;
                            _EndY = e.Y;
                            _EndZoom = e.ZoomX;
                            _EndOpacity = e.Opacity;
                            _WaitFramVale = e.Time;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置编辑的事件
        /// </summary>
        /// <param name="eventBase">传入用于编辑的事件,为null是新建事件</param>
        public void SetEvent(EventBase eventBase)
        {
            // The list is rebuilt from _pathType before the null check, so new events still get a
            // folder listing.
            SetListItem(_pathType);
            if (eventBase == null) return;
            _eventPicShow = eventBase as EventPicShow;
            // _picType is taken from the event before InitEndData so that the fallback search in
            // InitEndData uses this event's slot id.
            _picType = _eventPicShow.PicId;
            InitEndData(EventContext);
            // An empty path selects the first entry; otherwise DataBind opens the folder in the
            // path and returns the index of the file, or 0 when the file is not found.
            listBoxPic.SelectedIndex = _eventPicShow.PicPath == "" ? 0 : DataBind(_eventPicShow.PicPath);
            listBoxPic.Focus();
        }

        /// <summary>
        /// 初始化函数
        /// </summary>
        /// <param name="_eventBase">传入事件</param>
        public override void Init(EventBase _eventBase)
        {
            // Only forwards to the base class.
            base.Init(_eventBase);
        }

        /// <summary>
        /// 初始化数据名称
        /// </summary>
        public void InitData()
        {
            // Runs from Loaded once _picType is known, and picks the title and the folder to list.
            _pathType = "pic";
            switch (_picType)
            {
                case 1:
                    LblTitle = "背景图/固定图片";
                    break;
                case 2:
                    LblTitle = "道具图/固定图片";
                    break;
                case 23:
                    LblTitle = "Logo图标/固定图片";
                    break;
                // Slot ids other than 1, 2 and 23 are treated as easy-action slots; 3 and 4 each
                // get their own title segment, and the list comes from pic_easy.
                default:
                    LblTitle = "便捷动作/" + (_picType == 3 ? "左/" : (_picType == 4 ? "右/" : "其它"));
                    _pathType = "pic_easy";
                    break;
            }
        }

        private void EditEasyPicShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window Tag is read only when _picType was not already set; any exception
                // from the cast, such as a null Tag, leaves _picType at 0.
                if (_picType == 0)
                    _picType = (int) ((EditEasyPicShowWindow) sender).Tag;
            }
            catch (Exception)
            {
                _picType = 0;
            }
            InitData();
            // No event was passed in, so a new one is filled from the event object held in
            // returnEvent.
            if (_eventPicShow == null)
            {
                _isAddNew = true;
                _eventPicShow = returnEvent as EventPicShow;
                // Defaults for a new event: opacity 0 to 255, zoom 100 to 100, and 10 frames.
                Num_BeginPa.Value = 0;
                Num_EndPa.Value = 255;
                Num_BeginZoom.Value = 100;
                Num_EndZoom.Value = 100;
                Num_WaitFrame.Value = 10;
                // Places the end position from the image size; it returns early when no image is
                // loaded yet.
                SetPicPos();
                // New events show only the end fields, and makeEvent copies the end X and Y into
                // the begin position.
                Num_BeginPa.Visibility = Visibility.Collapsed;
                Num_BeginX.Visibility = Visibility.Collapsed;
                Num_BeginY.Visibility = Visibility.Collapsed;
                Num_BeginZoom.Visibility = Visibility.Collapsed;
                Num_WaitFrame.Visibility = Visibility.Collapsed;
                label_Y.Visibility = Visibility.Collapsed;
                lbl_Begain.Visibility = Visibility.Collapsed;
                lbl_BegainPa.Visibility = Visibility.Collapsed;
                lbl_BegainZoom.Visibility = Visibility.Collapsed;
                lbl_Frame.Visibility = Visibility.Collapsed;
                lbl_X.Visibility = Visibility.Collapsed;
                label_Copy3.Visibility = Visibility.Collapsed;
            }
            else
            {
                _isAddNew = false;
                Num_BeginX.Value = _eventPicShow.X;
                Num_BeginY.Value = _eventPicShow.Y;
                Num_BeginPa.Value = _eventPicShow.Opacity;
                checkBoxMirror.IsChecked = _eventPicShow.IsMirror;

                Num_EndX.Value = _EndX;
                Num_EndY.Value = _EndY;
                Num_EndZoom.Value = _EndZoom;
                Num_EndPa.Value = _EndOpacity;
                // A frame count of zero falls back to 10.
                Num_WaitFrame.Value = _WaitFramVale == 0 ? (_picType > 2 && _picType < 23 ? 10 : 10) : _WaitFramVale;
                Num_BeginZoom.Value = _eventPicShow.ZoomX;
 
                // All five values at zero means InitEndData found no MovePic, so the end boxes
                // copy the begin values and the picture stays where it is.
                if (_EndX == 0 && _EndY == 0 && _EndOpacity == 0 && _EndZoom == 0 && _WaitFramVale == 0)
                {
                    Num_EndX.Value = Num_BeginX.Value;
                    Num_EndY.Value = Num_BeginY.Value;
                    Num_EndPa.Value = Num_BeginPa.Value;
                    Num_EndZoom.Value = Num_BeginZoom.Value;
                }
                // Reapplies the mirror state to the preview if an image is already loaded.
                SetMirror();
            }
            // Makes sure something is selected; index 0 is the first entry the list builds.
            if (listBoxPic.SelectedIndex == -1)
            {
                listBoxPic.SelectedIndex = 0;
            }
            // Writes the slot id into the event, because SetPicPos reads _eventPicShow.PicId
            // rather than _picType.
            _eventPicShow.PicId = _picType;
            // The search callback is attached only once, even if Loaded fires again.
            if (textSelectButton.search == null)
            {
                textSelectButton.search = SearchPicName;
            }
        }

        /// <summary>
        /// 根据输入的名称搜索图片
        /// </summary>
        /// <param name="s"></param>
        private void SearchPicName(string s)
        {
            // Searches only with non-empty text and a list that has items.
            if (!string.IsNullOrEmpty(s) && listBoxPic.HasItems)
            {
                Searching = true;
                // Remembers where this search started, to tell whether it already covered the
                // whole list from the top.
                int index = seachIndex;
                listBoxPic.SelectedIndex = -1;
                // On a hit the method returns with Searching still true.
                if (SearchList(s)) return;
                // A search that started at index 0 and found nothing shows the error message text
                // taken from the application resources.
                if (index == 0)
                    MELSAREL.MessageBox.MELSARELMessageBox.Show("", (string) Application.Current.Resources["MsgSerachError"], (string) Application.Current.Resources["MsgTitleError"], 1, 3, false, "", "", "");
                else
                {
                    // A search that started later wraps to the top once; for example, with a match
                    // only at index 3 and seachIndex 4, the first pass fails, the second finds 3,
                    // and seachIndex becomes 4.
                    seachIndex = 0;
                    SearchList(s);
                }
                textSelectButton.Focus();
            }
        }

        private bool SearchList(string s)
        {
            // IndexOf(string) is a culture-sensitive, case-sensitive substring match on the item
            // Name.
            for (int i = seachIndex; i < listBoxPic.Items.Count; i++)
            {
                if (((ItemEx) listBoxPic.Items[i]).Name.IndexOf(s) >= 0)
                {
                    listBoxPic.SelectedIndex = i;
                    listBoxPic.ScrollIntoView(listBoxPic.SelectedItem);
                    // The next search continues after this hit.
                    seachIndex = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 选中项发生改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marks the event handled so the selection change stops here.
            e.Handled = true;
            // IsFloder codes as SetListItem assigns them: -1 for the plain ".." entry, 0 for a
            // folder, 1 for an image file, and 2 for the entry that goes up to the parent folder.
            int type = -2;
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var item = (ItemEx) e.AddedItems[0];
                type = item.IsFloder;
                if (type == -1)
                {
                    // Choosing the plain ".." entry clears the image, so OK then returns the event
                    // unchanged and sets isClear.
                    _bitmapImage = null;
                }
                else if (type == 0 || type == 2)
                {
                    string filePath = ((ResItem) item.Tag).FilePath;
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // The path is made relative to the project pic folder and the list is
                        // rebuilt for it, which clears the current selection.
                        SetListItem(filePath.Replace(GlobalTempVar.ProjectPath + "pic\\", ""));
                    }
                }
                else if (type == 1)
                {
                    // Index 0 is never loaded as an image; other indexes load through
                    // ImageClass.LoadBitmapSource.
                    _bitmapImage = listBoxPic.SelectedIndex > 0 ? ImageClass.LoadBitmapSource(GetResItem(listBoxPic.SelectedIndex).FilePath) : null;
                    // A failed load clears the preview and skips positioning.
                    if (_bitmapImage == null)
                    {
                        imagePic.Source = null;
                        return;
                    }
                    imagePic.Source = _bitmapImage;
                    // The end position is recomputed for the new image size, and the mirror is
                    // reapplied when the box is checked.
                    SetPicPos();
                    if (checkBoxMirror.IsChecked.Value)
                    {
                        SetMirror();
                    }
                }
            }
        }

        /// <summary>
        /// 双击触发确认事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listBoxPic.SelectedItem == null) return;
            ResItem ri = GetResItem(listBoxPic.SelectedIndex);
            // An entry that is not an existing file and is not a ".." entry is taken as a folder
            // and opened; otherwise the event is built.
            if (!System.IO.File.Exists(ri.FilePath) && ri.Text != "..")
            {
                SetListItem(ri.FilePath.Replace(GlobalTempVar.ProjectPath + "pic\\", ""));
            }
            else
            {
                makeEvent();
                // No loaded image means no picture was chosen, and isClear tells the caller so.
                if (_bitmapImage == null)
                {
                    isClear = true;
                }
            }
            isOk = true;
            Close();
        }

        /// <summary>
        /// 按回车进行对图片的选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty text or the gray placeholder text means there is nothing to search for.
            if (textSelectButton.Content.ToString().Trim() == "" || textSelectButton.Foreground == Brushes.Gray) return;
            // The search resumes after the last match and wraps to 0 past the end; for example,
            // with 5 items and the last match at 4, the next search starts at 0.
            _beforeIndex = _beforeIndex + 1;
            if (_beforeIndex >= listBoxPic.Items.Count)
            {
                _beforeIndex = 0;
            }
            // When no match is found before the end, _beforeIndex is left at Count, so the next
            // press starts again from 0.
            for (; _beforeIndex < listBoxPic.Items.Count; _beforeIndex++)
            {
                // This search matches ResItem.Text, while SearchList matches ItemEx.Name.
                if (GetResItem(_beforeIndex).Text.IndexOf(textSelectButton.Content.ToString()) != -1)
                {
                    listBoxPic.SelectedIndex = _beforeIndex;
                    return;
                }
            }
        }

        private void textSelectButton_DragEnter(object sender, DragEventArgs e)
        {
            // A gray foreground marks the placeholder text, which is cleared when a drag enters
            // the box.
            if (textSelectButton.Foreground == Brushes.Gray)
            {
                textSelectButton.Content = "";
                textSelectButton.Foreground = Brushes.Black;
            }
        }

        private void textSelectButton_DragLeave(object sender, DragEventArgs e)
        {
            // Restores the gray placeholder when the box is left empty.
            if (textSelectButton.Content.ToString() == "")
            {
                textSelectButton.Foreground = Brushes.Gray;
                textSelectButton.Content = "按回车-继续寻找";
            }
        }

        private void textSelectButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter does the same as a click; the handler does not use its arguments, so null
                // is passed.
                textSelectButton_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// 转到文件所在位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the pic\ subfolder for _pathType if it exists, otherwise the pic folder
                // itself, passing this window's handle.
                if (FileClass.Exist(GlobalTempVar.Pdata.Project_path + "pic\\" + _pathType))
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "pic\\" + _pathType, new System.Windows.Interop.WindowInteropHelper(this).Handle);
                }
                else
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "pic\\", new System.Windows.Interop.WindowInteropHelper(this).Handle);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the window stays open.
                LogClass.RuningLog("打开浏览器失败："+ex.Message+" "+ex.StackTrace);
            }
        }

        /// <summary>
        /// 转到素材库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenMall_Click(object sender, RoutedEventArgs e)
        {
            MaterialUIClass.OpenMateriaLib();
        }

        /// <summary>
        /// 使图片倒转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxMirror_Click(object sender, RoutedEventArgs e)
        {
            SetMirror();
        }

        /// <summary>
        /// 生成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK is ignored while a search is active, until the search box loses focus.
            if (Searching) return;
            if (listBoxPic.SelectedItem == null) return;
            makeEvent();           
            if (_bitmapImage == null)
            {
                // No image loaded means nothing was chosen, which is reported through isClear.
                isClear = true;
            }
            isOk = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with isOk false tells the caller to discard the result.
            isOk = false;
            Close();
        }

        /// <summary>
        /// 改变数据的值
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private int DataBind(string path)
        {
            // For example, "chara\a.png" splits into "chara" and "a.png"; the loop builds
            // "\chara", the leading slash is removed, and the list is rebuilt for "chara" before
            // the file is searched for.
            string filePath = path;
            string[] fileNameArr = filePath.Split('\\');
            if (fileNameArr.Length > 1)
            {
                filePath = "";
                for (int i = 0; i < fileNameArr.Length - 1; i++)
                {
                    filePath = filePath + "\\" + fileNameArr[i];
                }
                SetListItem(filePath.Remove(0, 1));
            }
            filePath = FileClass.GetFileNameEx(fileNameArr[fileNameArr.Length - 1]);
            // Index 0 is skipped, and names are compared case-insensitively against the file name
            // taken from the last segment.
            for (int i = 1; i < listBoxPic.Items.Count; i++)
            {
                if (filePath.ToLower() == ((ItemEx) listBoxPic.Items[i]).Name.ToLower())
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 增加选择框中的列表的选项
        /// </summary>
        /// <param name="path"></param>
        private void SetListItem(string path)
        {
            try
            {
                // The list is rebuilt from scratch on every call.
                listBoxPic.Items.Clear();
                string[] filePath = path.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
                string _string = path;
                // For multi-segment paths, a pic2\ folder with one of the listed names collapses
                // to its last segment; any other path keeps its full relative form and gets an
                // entry that leads to its parent.
                if (filePath.Length > 1)
                {
                    if (ValidateIsSystemFolder(filePath))
                    {
                        _string = "";
                        string StrTemp = "";
                        // Walks back from the last segment until "pic2" is reached; for
                        // ["chara","boy"], _string becomes "\chara\boy\" and StrTemp, which leaves
                        // out the last segment, becomes "\chara\".
                        for (int i = filePath.Length - 1; i >= 0; i--)
                        {
                            if (!filePath[i].Equals("pic2"))
                            {
                                if (i != filePath.Length - 1)
                                {
                                    StrTemp = filePath[i] + "\\" + StrTemp;
                                }
                                _string = filePath[i] + "\\" + _string;
                            }
                            else
                            {
                                break;
                            }
                        }
                        StrTemp = @"\" + StrTemp;
                        _string = @"\" + _string;
                        // The up entry points at the parent folder and uses type 2, so selecting
                        // it opens that folder through SelectionChanged.
                        var item = new ResItem(GlobalTempVar.ProjectPath + @"pic\" + StrTemp, "..", -1);
                        var itemEx = new ItemEx(item.Text, item, 2);
                        listBoxPic.Items.Add(itemEx);
                    }
                    else
                    {
                        // For example, "pic2\pic_easy" lists only "pic_easy".
                        _string = filePath[filePath.Length - 1];
                    }
                }
                // The plain ".." entry with an empty path and type -1 is always added; selecting
                // it clears the image.
                var item2 = new ResItem("", "..", -1);
                var itemEx2 = new ItemEx(item2.Text, item2, -1);
                listBoxPic.Items.Add(itemEx2);
                // If the folder does not exist, GetDirectories throws and the catch below leaves
                // only the entries already added.
                string[] dirs = System.IO.Directory.GetDirectories(GlobalTempVar.ProjectPath + @"pic\" + _string);
                string[] files = FileClass.GetFolderFiles(GlobalTempVar.ProjectPath + @"pic\" + _string);
                if (dirs.Length != 0)
                    Array.Sort<string>(dirs);
                if (files.Length != 0)
                    Array.Sort<string>(files);
                foreach (string item in dirs)
                {
                    var _resItem = new ResItem(item, FileClass.GetLastFolderName(item), 0);
                    var itemEx = new ItemEx(_resItem.Text, _resItem, 0);
                    listBoxPic.Items.Add(itemEx);
                }
                foreach (string item in files)
                {
                    // Only files whose ending from GetEndFile matches the png, bmp, jpg or jpeg
                    // pattern are listed.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(FileClass.GetEndFile(item), @"(.png|.bmp|.jpg|.jpeg)$"))
                    {
                        continue;
                    }
                    var _resItem = new ResItem(item, FileClass.GetFileNameEx(item), 0);
                    var itemEx = new ItemEx(_resItem.Text, _resItem, 1);
                    listBoxPic.Items.Add(itemEx);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns false only when the last two segments are "pic2" and one of the listed folder
        /// names; null, short and other paths return true.
        /// </summary>
        private bool ValidateIsSystemFolder(string[] pathArr)
        {
            bool result = true;
            if (pathArr != null && pathArr.Length > 1)
            {
                if (pathArr[pathArr.Length - 2].Equals("pic2") &&
                    (pathArr[pathArr.Length - 1].Equals("pic_easy") ||
                     pathArr[pathArr.Length - 1].Equals("pic_button") ||
                     pathArr[pathArr.Length - 1].Equals("pic_logo") ||
                     pathArr[pathArr.Length - 1].Equals("pic") ||
                     pathArr[pathArr.Length - 1].Equals("pic_other") ||
                     pathArr[pathArr.Length - 1].Equals("pic_map") ||
                     pathArr[pathArr.Length - 1].Equals("pic_story") ||
                     pathArr[pathArr.Length - 1].Equals("pic_script") ||
                     pathArr[pathArr.Length - 1].Equals("pic_backup")))
                {
                    result = false;
                }
            }
            return result;
        }

        public ResItem GetResItem(int selectIndex)
        {
            // Returns the ResItem stored in the Tag of the ItemEx at that index.
            return (ResItem) ((ItemEx) listBoxPic.Items[selectIndex]).Tag;
        }

        /// <summary>
        /// The unmirrored image stays in _bitmapImage, so unchecking the box restores it.
        /// </summary>
        private void SetMirror()
        {
            if (_bitmapImage == null)
                return;
            if (checkBoxMirror.IsChecked.Value)
            {
                imagePic.Source = ImageClass.MirrorPIc(_bitmapImage);
            }
            else
            {
                imagePic.Source = _bitmapImage;
            }
        }

        /// <summary>
        /// Slot 3 centers the image at a quarter of the Screen_hash width, slot 4 at three
        /// quarters, slot 5 in the middle, and all slots align it to the bottom; with width 1280,
        /// height 720 and a 400×600 image, X is 120, 760 or 440 and Y is 120.
        /// </summary>
        public void SetPicPos()
        {
            if (_bitmapImage == null) return;
            if (_eventPicShow.PicId == 3)
            {
                Num_EndX.Value = GlobalTempVar.Pdata.Screen_hash.Width / 4 - _bitmapImage.PixelWidth / 2;
            }
            if (_eventPicShow.PicId == 4)
            {
                Num_EndX.Value = GlobalTempVar.Pdata.Screen_hash.Width * 3 / 4 - _bitmapImage.PixelWidth / 2;
            }
            if (_eventPicShow.PicId == 5)
            {
                Num_EndX.Value = (GlobalTempVar.Pdata.Screen_hash.Width - _bitmapImage.PixelWidth) / 2;
            }
            Num_EndY.Value = GlobalTempVar.Pdata.Screen_hash.Height - _bitmapImage.PixelHeight;
        }

        private void makeEvent()
        {
            // With no image the event is not changed, but it is still returned.
            if (_bitmapImage != null)
            {
                int beX = (int) Num_BeginX.Value;
                int beY = (int) Num_BeginY.Value;
                int endX = (int) Num_EndX.Value;
                int endY = (int) Num_EndY.Value;
                // The mirror flag in the parameter string is 0 when the box is checked and 1 when
                // it is not, the reverse of IsMirror.
                int mirror = checkBoxMirror.IsChecked.Value ? 0 : 1;
                // New events start where they end, because their begin boxes are hidden.
                if (_isAddNew) // 新建事件
                {
                    beX = endX;
                    beY = endY;
                }
                // Both zoom axes come from the begin zoom; EasyCombinPar joins with "!" the slot
                // id, file name, begin X, begin Y, zoom X, zoom Y, opacity, end X, end Y, end zoom
                // twice, end opacity, frame count and mirror flag.
                _eventPicShow.ZoomX = (int) Num_BeginZoom.Value;
                _eventPicShow.ZoomY = (int) Num_BeginZoom.Value;
                _eventPicShow.PicId = _picType;
                // The path is stored relative to the project pic folder.
                _eventPicShow.PicPath = GetResItem(listBoxPic.SelectedIndex).FilePath.Replace(GlobalTempVar.ProjectPath + "pic\\", "");
                _eventPicShow.Opacity = (int) Num_BeginPa.Value;
                _eventPicShow.IsMirror = checkBoxMirror.IsChecked.Value;
                _eventPicShow.X = beX;
                _eventPicShow.Y = beY;
                // 基本解释
                _eventPicShow.Description = FileClass.GetFileNameEx(_eventPicShow.PicPath) + "!" + _eventPicShow.X + "!" + _eventPicShow.Y + "!" + _eventPicShow.ZoomX + "%, " +
                                            _eventPicShow.ZoomY + "%, " + _eventPicShow.Opacity;
                // 事件参数
                _eventPicShow.EasyCombinPar = _eventPicShow.PicId + "!" + FileClass.GetFileNameEx(_eventPicShow.PicPath) + "!" + _eventPicShow.X + "!" + _eventPicShow.Y + "!" + _eventPicShow.ZoomX + "!" +
                                              _eventPicShow.ZoomY + "!" + _eventPicShow.Opacity + "!" + endX + "!" + endY + "!" + Num_EndZoom.Value + "!" + Num_EndZoom.Value + "!" + Num_EndPa.Value
                                              + "!" + Convert.ToInt32(Num_WaitFrame.Value) + "!" + mirror;
                // Events from pic_easy get the slot id in front of the description, for example
                // "3!a!120!80!100%, 100%, 255".
                if (_pathType == "pic_easy")
                {
                    _eventPicShow.Description = _eventPicShow.PicId + "!" + _eventPicShow.Description;
                }
                _eventPicShow.IsPublicwebdisk = true;
            }
            // returnEvent is set even when no image was loaded.
            returnEvent = _eventPicShow;
        }

        public void SetText(string[] _uitext)
        {
            try
            {
            }
            catch
            {
            }
        }

        public int PicType
        {
            // Write-only; Loaded reads the window Tag only if this value is still 0.
            set { _picType = value; }
        }

        private void textSelectButton_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears the search state so OK works again.
            Searching = false;
        }

        #region 动态更新
        /// <summary>
        /// 判断开始位置和结束位置是否相等判断是否可以更改等待帧
        /// </summary>
        private void CheckEqual()
        {
            // Returns early when the controls are not yet assigned, which can happen if a value
            // event fires during InitializeComponent.
            if (Num_BeginX == null) return;
            // The frame count matters only when something changes, so the box is disabled when all
            // four begin values equal the end values.
            if (Num_BeginX.Value == Num_EndX.Value && Num_BeginY.Value == Num_EndY.Value && Num_BeginZoom.Value == Num_EndZoom.Value && Num_BeginPa.Value == Num_EndPa.Value)
            {
                Num_WaitFrame.IsEnabled = false;
            }
            else
            {
                Num_WaitFrame.IsEnabled = true;
            }
        }

        private void Num_BeginX_ValueChanged(object sender, EventArgs e)
        {
            // Rechecks whether the frame count box should be enabled.
            CheckEqual();
        }

        #endregion

        #region 绑定刷新
        /// <summary>
        /// 绑定刷新的命令执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Refresh reloads the list from the _pathType folder, leaving any subfolder that was
            // open.
            SetListItem(_pathType);
        }

        /// <summary>
        /// 绑定刷新快捷键可以判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The refresh command is always allowed.
            e.CanExecute = true;
        }
        #endregion
    }
}

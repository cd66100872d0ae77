/*
 * Edits an EventPicShow in a WPF dialog. The user browses image files under a project folder
 * chosen by _picType, previews one, and sets its start and end position, zoom and opacity, a
 * wait-frame count and mirroring. For an existing event, SetEvent stores it and InitEndData takes
 * end values from the first matching EventMovePic in the event list. The Loaded handler then fills
 * the numeric controls, or for a new event hides the begin controls and uses defaults. SetListItem
 * fills listBoxPic, selection changes load and place the preview, and on confirm makeEvent writes
 * the values into the event and hands it back through returnEvent with isOk set.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.User;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using BrineLin;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using RENVALOR;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// Interaction logic for EditEasyPicShowWindow.xaml
    /// </summary>
    [EditorWindow("EventEdit", InfoAttribute.ModeType.Easy, EventID.轻易_图片显示_背景23)]
    public partial class EditEasyPicShowWindow : EditorWindowBase, IEdit
    {
        #region 私有变量
        /// <summary>
        /// PicId of the first matching show event found by InitEndData; 0 means none was found,
        /// which switches the move-event lookup to the unordered branch.
        /// </summary>
        private int PicID = 0;

        /// <summary>
        /// End values copied from the matched EventMovePic; Loaded treats all of these plus
        /// WaitFramVale being 0 as "no move event".
        /// </summary>
        private int EndX = 0;
        private int EndY = 0;
        private int EndZoom = 0;
        private int WaitFramVale = 0;
        private int EndOpacity = 0;

        #endregion 私有变量

        /// <summary>
        /// No end data is collected here; the end fields stay 0 until SetEvent runs InitEndData.
        /// </summary>
        public EditEasyPicShowWindow()
        {

            InitializeComponent();
            Init(new EventPicShow());
        }

        /// <summary>
        /// _picType is still 0 while the constructor runs, because the PicType setter can only be
        /// called afterwards, so this pass matches show events with PicId 0; SetEvent repeats the
        /// collection once the real id is known.
        /// </summary>
        public EditEasyPicShowWindow(List<EventBase> ebList)
        {
            InitializeComponent();
            InitEndData(ebList);
            Init(new EventPicShow());
        }

        /// <summary>
        /// 加载结尾数据
        /// </summary>
        /// <param name="ebList"></param>
        private void InitEndData(List<EventBase> ebList)
        {
            // Collects the end state of the animation from the surrounding event list. It finds
            // the first show event whose PicId matches _picType, then takes the first move
            // event with that PicId after it. If none match, the end fields stay 0, which the
            // Loaded handler reads as "no move event".
            if (ebList != null)
            {
                // Reset so that the second call from SetEvent does not keep values from the
                // constructor pass.
                PicID = 0;
                EndX = 0;
                EndY = 0;
                EndZoom = 0;
                WaitFramVale = 0;
                int index = 0;
                int indexPic = 0;
                int maxPicPicIndex = 0;
                for (int i = 0; i < ebList.Count; i++)
                {
                    var eb = ebList[i];
                    if (eb.Code == EventID.轻易_图片显示_背景23)
                    {
                        var item = eb as EventPicShow;
                        if (item.PicId==_picType)
                        {
                            PicID = item.PicId;
                            index = i;
                            break;
                        }
                        maxPicPicIndex = i;
                    }
                }

                if (PicID != 0)
                {
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        var eb = ebList[i];
                        if (eb.Code == EventID.轻易_图片移动_修改速度或立即移动182)
                        {
                            var item = eb as EventMovePic;
                            if (item.PicId == PicID && i > index)
                            {
                                EndX = item.X;
                                EndY = item.Y;
                                EndZoom = item.ZoomX;
                                EndOpacity = item.Opacity;
                                indexPic = i;
                                WaitFramVale = item.Time;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With no matching show event, the first move event anywhere in the list whose
                    // PicId equals _picType is used, whatever its position.
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        var eb = ebList[i];
                        if (eb.Code == EventID.轻易_图片移动_修改速度或立即移动182)
                        {
                            var item = eb as EventMovePic;
                            if (item.PicId == _picType)
                            {
                                EndX = item.X;
                                EndY = item.Y;
                                EndZoom = item.ZoomX;
                                EndOpacity = item.Opacity;
                                WaitFramVale = item.Time;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加委托
        /// </summary>
        public DelegateGetEventList GetEventList;

        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        public delegate List<EventBase> DelegateGetEventList();

        /// <summary>
        /// 传递事件
        /// </summary>
        /// <param name="eventBase"></param>
        public void SetEvent(EventBase eventBase)
        {
            // The list is filled before the null check, so even a null event leaves the browser
            // populated, using whatever _pathType holds at that moment (the field default, or the
            // value from InitData).
            SetListItem(_pathType);
            if (eventBase == null)
                return;
            _eventPicShow = eventBase as EventPicShow;
            // The event's PicId overrides any PicType set earlier, and InitEndData below matches
            // show events by this id.
            _picType = _eventPicShow.PicId;
            InitEndData(this.EventContext);
            // An empty PicPath selects index 0, which is (None) because a single-segment _pathType
            // adds no upper-level entry; otherwise DataBind re-lists the file's folder and returns
            // its index, or 0 if the name is missing.
            listBoxPic.SelectedIndex = _eventPicShow.PicPath == "" ? 0 : DataBind(_eventPicShow.PicPath);
            listBoxPic.Focus();
        }

        /// <summary>
        /// 传值
        /// </summary>
        /// <param name="_eventBase"></param>
        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }

        /// <summary>
        /// 初始化下
        /// </summary>
        public void InitData()
        {

            // Background folder by default; the default branch switches to the portrait folder.
            // Example: _picType 4 gives title 更换右立绘 and folder 图片与动画, while 23 keeps 图片与动画背景.
            _pathType = "图片与动画背景";
            switch (_picType)//判定是背景类型还是立绘类型
            {
                case 1:
                    LblTitle = "更换背景";
                    break;

                case 2:
                    LblTitle = "更换背景";
                    break;
                case 23:
                    LblTitle = "背景动画播放";
                    break;
                default:
                    // Only 3 and 4 get their own portrait titles; every other unlisted value,
                    // including 0 and 5, gets 中间立绘.
                    LblTitle = "更换" + (_picType == 3 ? "左立绘" : _picType == 4 ? "右立绘" : "中间立绘");
                    _pathType = "图片与动画";
                    break;


            }

        }

        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditEasyPicShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag is read only when nothing set _picType; unboxing a null or non-int Tag
                // throws, and the catch resets the id to 0.
                if (_picType == 0)
                    _picType = (int)((EditEasyPicShowWindow)sender).Tag;
            }
            catch (Exception)
            {
                _picType = 0;
            }
            // Must follow the _picType resolution above, since the title and folder depend on it.
            InitData();
            // A null event means SetEvent was never given one, so a new event is taken from
            // returnEvent.
            if (_eventPicShow == null)
            {
                _isAddNew = true;
                _eventPicShow = returnEvent as EventPicShow;
                // New events fade from 0 to 255 opacity at 100% zoom over 10 frames; the begin and
                // wait-frame controls are hidden, and makeEvent copies the end position into the
                // begin position.
                Num_BeginPa.Value = 0;
                Num_EndPa.Value = 255;
                Num_BeginZoom.Value = 100;
                Num_EndZoom.Value = 100;
                Num_WaitFrame.Value = 10;
                // Does nothing unless an image is already loaded.
                SetPicPos();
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
                Num_BeginX.Value = (double)_eventPicShow.X;
                Num_BeginY.Value = (double)_eventPicShow.Y;
                Num_BeginPa.Value = (double)_eventPicShow.Opacity;
                this.checkBoxMirror.IsChecked = _eventPicShow.IsMirror;
                Num_EndX.Value = (double)EndX;
                Num_EndY.Value = (double)EndY;
                Num_EndZoom.Value = (double)EndZoom;
                Num_EndPa.Value = (double)EndOpacity;
                // A stored time of 0 is shown as 10 frames, the same default that new events get.
                Num_WaitFrame.Value = WaitFramVale == 0 ? 10 : (double)WaitFramVale;
                Num_BeginZoom.Value = (double)_eventPicShow.ZoomX;
                // All end values 0 is read as "no move event found", so the end controls copy the
                // begin values and the picture stays still.
                if (EndX == 0 && EndY == 0 && EndOpacity == 0 && EndZoom == 0 && WaitFramVale == 0)
                {
                    Num_EndX.Value = Num_BeginX.Value;
                    Num_EndY.Value = Num_BeginY.Value;
                    Num_EndPa.Value = Num_BeginPa.Value;
                    Num_EndZoom.Value = Num_BeginZoom.Value;
                }
                SetMirror();
            }
            // Falls back to the first entry when SetEvent or DataBind left nothing selected.
            if (listBoxPic.SelectedIndex == -1)
            {
                listBoxPic.SelectedIndex = 0;
            }
            // SetPicPos reads PicId, so later image selections are placed by the window's id.
            _eventPicShow.PicId = _picType;
            // Assigned only when empty, so a search handler set elsewhere is kept.
            if (textSelectButton.search == null)
            {
                textSelectButton.search = SearchPicName;
            }
        }

        /// <summary>
        /// 选中序号
        /// </summary>
        private int seachIndex = 0;

        /// <summary>
        /// 搜索状态
        /// </summary>
        public bool Searching = false;

        /// <summary>
        /// 搜索图片名称
        /// </summary>
        /// <param name="s"></param>
        private void SearchPicName(string s)
        {
            // Searches resume at seachIndex, the item after the last hit, so repeated calls step
            // through the matches; a miss wraps back to 0 once.
            if (!String.IsNullOrEmpty(s) && listBoxPic.HasItems)
            {
                Searching = true;
                int beforeIndex = seachIndex;
                // Clearing the selection first means a miss leaves nothing selected;
                // SelectionChanged ignores this change because it adds no item.
                listBoxPic.SelectedIndex = -1;
                if (SearchList(s))
                    return;
                // A miss that began at 0 means nothing matches. Example: with names a1, b, a2 and
                // the text a, calls select 0 and then 2; the third call misses from 3, resets to 0
                // and selects a1.
                if (beforeIndex == 0)
                {
                    MELSARELMessageBox.Show("", Application.Current.Resources["查找不到"] as string, Application.Current.Resources["title_temp"] as string);
                }
                else
                {
                    seachIndex = 0;
                    SearchList(s);
                }
                // Reached only after a miss; returns focus to the search box.
                textSelectButton.Focus();

            }

        }

        /// <summary>
        /// 搜索列表
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool SearchList(string s)
        {
            // A case-sensitive substring test on ItemEx.Name; seachIndex moves past the hit so the
            // next call starts after it.
            for (int i = seachIndex; i < listBoxPic.Items.Count; i++)
            {
                if (((ItemEx)listBoxPic.Items[i]).Name.IndexOf(s) >= 0)
                {
                    this.listBoxPic.SelectedIndex = i;
                    listBoxPic.ScrollIntoView(listBoxPic.SelectedItem);
                    seachIndex = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 选中一个项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsFloder codes come from SetListItem: -1 is (None), 0 a sub-folder, 2 the
            // upper-level entry and 1 an image; -2 is only the value used when no item was added.
            e.Handled = true;
            int isFloder = -2;
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                ItemEx item = (ItemEx)e.AddedItems[0];
                isFloder = item.IsFloder;
                if (isFloder == -1)//点击的是(None)
                {
                    // A null bitmap makes makeEvent return the event unchanged, and confirming
                    // then sets isClear.
                    _bitmapImage = null;
                }
                else if (isFloder == 0 || isFloder == 2)//点击的是文件夹
                {

                    // For a folder, FilePath is the full path from Directory.GetDirectories; for
                    // the upper-level entry it is the project path plus the parent part.
                    string path = ((ResItem)item.Tag).FilePath;
                    if (!string.IsNullOrEmpty(path))
                    {
                        SetListItem(path);
                    }
                }
                else if (isFloder == 1)//点击的是图片资源
                {
                    // Index 0 is never an image, because SetListItem always puts (None) or the
                    // upper-level entry first.
                    _bitmapImage = listBoxPic.SelectedIndex > 0 ? ImageClass.LoadBitmapSource(GetResItem(listBoxPic.SelectedIndex).FilePath) : null;
                    if (_bitmapImage == null)
                    {
                        imagePic.Source = null;
                        return;
                    }
                    imagePic.Source = _bitmapImage;
                    // End X/Y are recomputed for the new image size before the mirror preview is
                    // applied.
                    SetPicPos();
                    if (checkBoxMirror.IsChecked.Value)
                    {
                        SetMirror();
                    }
                }
            }
        }

        /// <summary>
        /// 双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listBoxPic.SelectedItem == null)
            {
                return;
            }
            ResItem item = GetResItem(listBoxPic.SelectedIndex);
            // Any path that is not an existing file, other than (None), is treated as a folder and
            // re-listed relative to the project path.
            if (!File.Exists(item.FilePath) && item.Text != "(None)")
            {
                SetListItem(item.FilePath.Replace(GlobalTempVar.ProjectPath + "\\", ""));
            }
            else
            {

                makeEvent();
                if (_bitmapImage == null)
                {
                    isClear = true;
                }
            }
            // Both branches set isOk and close the window, including the one that re-lists a
            // folder.
            isOk = true;
            this.Close();
        }

        /// <summary>
        /// junp键
        /// </summary>
        private int _beforeIndex = -1;

        /// <summary>
        /// textBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores an empty box and the gray placeholder state set by DragLeave.
            if (textSelectButton.Content.ToString().Trim() == "" || textSelectButton.Foreground == Brushes.Gray)
            {
                return;
            }
            // Cycles through matches on ResItem.Text, separately from SearchPicName. The scan
            // stops at the last item, so a miss leaves _beforeIndex at Count and the next call
            // wraps to 0; with 5 items and a hit at 4, the next call also starts at 0.
            _beforeIndex++;
            if (_beforeIndex >= listBoxPic.Items.Count)
            {
                _beforeIndex = 0;
            }

            for (; _beforeIndex < listBoxPic.Items.Count; _beforeIndex++)
            {
                if (GetResItem(_beforeIndex).Text.IndexOf(textSelectButton.Content.ToString()) != -1)
                {
                    listBoxPic.SelectedIndex = _beforeIndex;
                    return;
                }
            }
        }

        /// <summary>
        /// 清楚Text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_DragEnter(object sender, DragEventArgs e)
        {
            // A gray foreground marks placeholder text, which is cleared before real input.
            if (textSelectButton.Foreground == Brushes.Gray)
            {
                textSelectButton.Content = "";
                textSelectButton.Foreground = Brushes.Black;
            }

        }

        /// <summary>
        /// 回归text和颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_DragLeave(object sender, DragEventArgs e)
        {
            // The placeholder is restored only when the box was left empty.
            if (textSelectButton.Content.ToString() == "")
            {
                textSelectButton.Foreground = Brushes.Gray;
                textSelectButton.Content = "输入关键字，切换图片";
            }
        }

        /// <summary>
        /// 回车搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Passing nulls works because the handler reads neither argument.
                textSelectButton_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the folder for the current _pathType if it exists, else the project root;
                // failures are only logged.
                if (FileClass.Exist(GlobalTempVar.Pdata.Project_path + "\\" + _pathType))
                {
                    JalsaRia.WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "\\" + _pathType, new WindowInteropHelper(this).Handle);
                }
                else
                {
                    JalsaRia.WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "\\", new WindowInteropHelper(this).Handle);
                }

            }
            catch (Exception ex)
            {
                LogClass.RuningLog("打开文件夹失败，" + ex.Message + "\r\n" + ex.StackTrace);
            }
        }


        /// <summary>
        /// 前往素材库
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnOpenMall_Click(object sender, RoutedEventArgs e)
        {
            MaterialUIClass.OpenMateriaLib();
        }

        /// <summary>
        /// 镜像处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxMirror_Click(object sender, RoutedEventArgs e)
        {
            SetMirror();
        }

        /// <summary>
        /// 是否搜索判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Confirming is blocked while a search is marked active; the flag clears when the
            // search box loses focus.
            if (Searching)
                return;
            if (listBoxPic.SelectedItem == null)
            {
                return;
            }
            makeEvent();//制作事件
            // No image means (None) was chosen.
            if (_bitmapImage == null)
            {
                isClear = true;
            }
            isOk = true;
            this.Close();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isOk = false;
            this.Close();
        }

        /// <summary>
        /// 绑定路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        int DataBind(string path)
        {
            // Example: bg\sub\x.png is rejoined as \bg\sub, its leading backslash is removed,
            // bg\sub is listed, and GetFileNameEx of x.png is then sought. A single-segment path
            // keeps the current listing.
            string temp = path;
            string[] strarr = temp.Split('\\');
            if (strarr.Length > 1)
            {
                temp = "";
                for (int i = 0; i < strarr.Length - 1; i++)
                {
                    temp += "\\" + strarr[i];
                }
                SetListItem(temp.Remove(0, 1));
            }
            temp = FileClass.GetFileNameEx(strarr[strarr.Length - 1]);
            // Starts at 1 to skip the first entry, compares case-insensitively, and returns 0 when
            // nothing matches.
            for (int i = 1; i < listBoxPic.Items.Count; i++)
            {
                if (temp.ToLower() == ((ItemEx)listBoxPic.Items[i]).Name.ToLower())
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 设置Item下ListItem
        /// </summary>
        /// <param name="path"></param>
        private void SetListItem(string path)
        {
            // Rebuilds the list in this order: an optional upper-level entry, (None), sorted
            // sub-folders, then sorted image files. Any exception, such as a missing folder, is
            // swallowed and leaves whatever was added so far.
            try
            {
                listBoxPic.Items.Clear();
                // Empty entries are dropped, so leading, trailing or doubled backslashes do not
                // produce blank segments.
                string[] pathArr = path.Split(new char[] { '\\' },StringSplitOptions.RemoveEmptyEntries);
                var folderPath = path;
                if (pathArr.Length > 1)
                {

                    //如果系统指定文件夹符合条件，分解数组以及重组文件夹路径
                    if (ValidateIsSystemFolder(pathArr))
                    {
                        // Walks back from the last segment to the nearest 立绘. folderPath collects
                        // every segment after it and str all but the last, giving the parent.
                        // Example: A\立绘\X\Y gives folderPath \X\Y\ and str \X\; with no 立绘, every
                        // segment is collected.
                        folderPath = "";
                        string str = "";
                        
                        for (int i = pathArr.Length - 1; i >= 0; i--)
                        {
                            if (!pathArr[i].Equals("立绘"))
                            {
                                if (i!=pathArr.Length-1)
                                {
                                    str = pathArr[i] + "\\" + str;
                                }
                                folderPath = pathArr[i] + "\\" + folderPath;
                            }
                            else
                            {
                                break;
                            }
                        }
                        str = "\\" + str;
                        folderPath = "\\" + folderPath;
                        // IsFloder 2 makes SelectionChanged treat this entry as a folder, so
                        // choosing it navigates to the parent part.
                        var upperLevel = new ResItem(GlobalTempVar.ProjectPath + "\\" + str, "上级目录", -1);
                        var upperLevelItemEx = new ItemEx(upperLevel.Text, upperLevel, 2);
                        listBoxPic.Items.Add(upperLevelItemEx);
                    }
                    else
                    {
                        // Reached when ValidateIsSystemFolder returns false: only the last segment
                        // is listed, so 立绘\左 lists the project's 左 folder with no upper-level
                        // entry.
                        folderPath = pathArr[pathArr.Length - 1];
                    }
                }
                // An empty path with IsFloder -1 lets choosing this entry clear the image.
                ResItem ri = new ResItem("", "(None)", -1);
                ItemEx itemEx = new ItemEx(ri.Text, ri, -1);
                listBoxPic.Items.Add(itemEx);

                // Folders and files are read from the same resolved folder and sorted by name
                // before being added.
                string[] folders = Directory.GetDirectories(GlobalTempVar.ProjectPath + "\\" + folderPath);
                string[] files = FileClass.GetFolderFiles(GlobalTempVar.ProjectPath + "\\" + folderPath);
                if (folders.Length != 0) Array.Sort(folders);
                if (files.Length != 0) Array.Sort(files);
                foreach (string folder in folders)
                {
                    ResItem ri1 = new ResItem(folder, FileClass.GetLastFolderName(folder), 0);
                    ItemEx itemEx1 = new ItemEx(ri1.Text, ri1, 0);
                    listBoxPic.Items.Add(itemEx1);
                }

                foreach (string file in files)
                {
                    // The extension test is a case-insensitive, unanchored match, so any extension
                    // containing one of these names passes; all other files are skipped.
                    if (!Regex.IsMatch(FileClass.GetEndFile(file), "(?i)(gif|png|jpg|jpeg|bmp|svg)"))
                        continue;
                    ResItem ri1 = new ResItem(file, FileClass.GetFileNameEx(file), 0);
                    ItemEx itemEx1 = new ItemEx(ri1.Text, ri1, 1);
                    listBoxPic.Items.Add(itemEx1);
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 验证当前路径是否为指定立绘文件夹，及其子文件夹
        /// </summary>
        /// <param name="pathArr"></param>
        /// <returns></returns>
        bool ValidateIsSystemFolder(string[] pathArr)
        {
            // Returns false only when the second-to-last segment is 立绘 and the last is one of
            // 图片与动画背景, 左, 右, 图片与动画, 上, 下, 情绪, 平静 or 开心; the negated chain of not-equals reduces to
            // that membership test. Null or single-segment arrays return true.
            bool b = true;
            if (pathArr != null && pathArr.Length > 1)
            {
                if (pathArr[pathArr.Length-2].Equals("立绘")&&(!(
                    !pathArr[pathArr.Length-1].Equals("图片与动画背景")
                    && !pathArr[pathArr.Length-1].Equals("左")
                    && !pathArr[pathArr.Length-1].Equals("右")
                    && !pathArr[pathArr.Length-1].Equals("图片与动画")
                    && !pathArr[pathArr.Length-1].Equals("上")
                    && !pathArr[pathArr.Length-1].Equals("下")
                    && !pathArr[pathArr.Length-1].Equals("情绪")
                    && !pathArr[pathArr.Length-1].Equals("平静"))
                    || pathArr[pathArr.Length-1].Equals("开心")))
                {
                    b = false;
                }
            }
            return b;
        }

        /// <summary>
        /// 根据选择ItemIndex返回对应资源
        /// </summary>
        /// <param name="selectIndex"></param>
        /// <returns></returns>
        public ResItem GetResItem(int selectIndex)
        {
            // Expects each item to be an ItemEx whose Tag is a ResItem, as SetListItem builds
            // them; an index out of range throws.
            return (ResItem)((ItemEx)listBoxPic.Items[selectIndex]).Tag;
        }

        /// <summary>
        /// 镜像
        /// </summary>
        private void SetMirror()
        {
            // Without an image this does nothing; otherwise it shows either a mirrored copy or the
            // original, and _bitmapImage itself stays unmirrored.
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
        /// 设置位置
        /// </summary>
        public void SetPicPos()
        {
            if (_bitmapImage == null)
            {
                return;
            }
            // End X centres the image on a quarter, three-quarters or half of the screen width for
            // PicId 3, 4 and 5; other ids keep the current end X. Example: width 1280 and a
            // 400-pixel image give 1280/4 - 400/2 = 120 for PicId 3.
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
            // Every id gets a bottom-aligned image: a height of 720 and a 600-pixel image give
            // 120.
            Num_EndY.Value = GlobalTempVar.Pdata.Screen_hash.Height - _bitmapImage.PixelHeight;
        }

        /// <summary>
        /// 制作事件对象
        /// </summary>
        void makeEvent()
        {
            // Without an image the event is returned unchanged, which is how (None) is passed
            // back.
            if (_bitmapImage != null)
            {
                int iniX = (int)Num_BeginX.Value;
                int iniY = (int)Num_BeginY.Value;
                int finX = (int)Num_EndX.Value;
                int finY = (int)Num_EndY.Value;
                // The flag written into EasyCombinPar is inverted: 0 when mirrored, 1 when not.
                int IsMirror = checkBoxMirror.IsChecked.Value ? 0 : 1;
                // New events have hidden begin controls, so the begin position is copied from the
                // end position.
                if (_isAddNew)
                {
                    iniX = finX;
                    iniY = finY;
                }
                // One zoom control drives both axes.
                _eventPicShow.ZoomX = (int)Num_BeginZoom.Value;
                _eventPicShow.ZoomY = (int)Num_BeginZoom.Value;
                _eventPicShow.PicId = _picType;
                // Stored relative to the project by stripping the ProjectPath prefix.
                _eventPicShow.PicPath = GetResItem(listBoxPic.SelectedIndex).FilePath.Replace(GlobalTempVar.ProjectPath + "\\", "");
                _eventPicShow.Opacity = (int)Num_BeginPa.Value;
                _eventPicShow.IsMirror = checkBoxMirror.IsChecked.Value;
                _eventPicShow.X = iniX;
                _eventPicShow.Y = iniY;

                _eventPicShow.Description = FileClass.GetFileNameEx(_eventPicShow.PicPath) + "," + _eventPicShow.X + "," + _eventPicShow.Y + "," + _eventPicShow.ZoomX + "," + _eventPicShow.ZoomY + "," + _eventPicShow.Opacity;
                // Field order: PicId, name, start X, Y, zoom X, zoom Y, opacity, end X, end Y, end
                // zoom twice, end opacity, wait frames, mirror flag. Example for a new PicId 3
                // event: 3,name,120,120,100,100,0,120,120,100,100,255,10,1. End values are printed
                // as doubles, and the wait count is rounded by Convert.ToInt32.
                _eventPicShow.EasyCombinPar = _eventPicShow.PicId + "," + FileClass.GetFileNameEx(_eventPicShow.PicPath) + "," + _eventPicShow.X + "," + _eventPicShow.Y + "," + _eventPicShow.ZoomX + "," + _eventPicShow.ZoomY + "," + _eventPicShow.Opacity + "," + finX + "," + finY
                    + "," + Num_EndZoom.Value + "," + Num_EndZoom.Value + "," + Num_EndPa.Value + "," + Convert.ToInt32(Num_WaitFrame.Value) + "," + IsMirror;
                if (_pathType == "图片与动画")
                {
                    // Events in the portrait folder get the PicId prefixed to their description.
                    _eventPicShow.Description = _eventPicShow.PicId + "," + _eventPicShow.Description;
                }
                _eventPicShow.IsPublicwebdisk = true;

            }
            returnEvent = _eventPicShow;
        }

        /// <summary>
        /// 文本设置到UI
        /// </summary>
        /// <param name="_uitext"></param>
        public void  SetText(string[] _uitext)
        {
            try
            {
           
            
            }
            catch
            {
            }
        }

        #region 属性

        /// <summary>
        /// 图片类型
        /// </summary>
        public int PicType
        {
            // Write-only. It must be set before Loaded for InitData to use it, and SetEvent
            // overrides it with the event's PicId.
            set
            {
                _picType = value;
            }
        }

        #endregion 属性



        #region 获取焦点时textselectButton处理

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_LostFocus(object sender, RoutedEventArgs e)
        {
            // Ends the search state so that btnOk accepts clicks again.
            Searching = false;
        }

        /// <summary>
        /// Set when the dialog is confirmed with no image selected.
        /// </summary>
        public bool isClear = false;

        #endregion 获取焦点时textselectButton处理

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern void PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        #region 私有变量

        /// <summary>
        /// Project-relative folder listed by SetEvent and the refresh command; InitData switches it
        /// by _picType, and makeEvent checks it to decide the description prefix.
        /// </summary>
        private string _pathType = "图片与动画";

        /// <summary>
        /// 图像
        /// </summary>
        BitmapImage _bitmapImage = null;

        /// <summary>
        /// The event being edited: set by SetEvent or taken from returnEvent in Loaded, and filled
        /// in by makeEvent.
        /// </summary>
        private EventPicShow _eventPicShow;

        /// <summary>
        /// 新增,修改
        /// </summary>
        private bool _isAddNew = false;
        /// <summary>
        /// Picture slot id from PicType, the window Tag or the edited event; it picks the folder,
        /// the title and the SetPicPos placement.
        /// </summary>
        private int _picType;

        #endregion 私有变量

        #region 复选框检查状态


        /// <summary>
        /// 检查状态
        /// </summary>
        private void CheckEqual()
        {
            // Guards against ValueChanged firing while InitializeComponent is still assigning the
            // controls.
            if (Num_BeginX == null)
                return;
            // When begin and end match in position, zoom and opacity nothing moves, so the
            // wait-frame control is disabled.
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
            CheckEqual();
        }

        #endregion 复选框检查状态

        private void Command_Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Re-lists the top folder for _pathType, leaving any sub-folder the user had opened.
            SetListItem(_pathType);
        }

        private void Command_Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
      

        
    }
}

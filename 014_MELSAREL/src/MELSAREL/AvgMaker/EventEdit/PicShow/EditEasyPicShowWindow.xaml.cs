/*
 * Edits a show-picture event: it lists the image files and subfolders of a folder under the
 * project's res\pic directory, previews the chosen image, and writes position, zoom, opacity,
 * mirror and wait-frame values into an EventPicShow. SetEvent and the list constructor fill the
 * end values from a later move-picture event through InitEndData. The Loaded handler then settles
 * _picType, picks the folder and title in InitData, and fills the controls. Selecting an entry
 * navigates folders or loads _bitmapImage. OK or a double-click calls makeEvent, which sets
 * returnEvent, and then sets isOk and, when no image is loaded, isClear.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.EventListEasy;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Runtime.InteropServices;
using BrineLin;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MELSAREL.MessageBox;
using System.Windows.Media;
using RENVALOR;
using JalsaRia;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{

    [EditorWindow("EventEdit", InfoAttribute.ModeType.Normal, EventID.显示图片)]
    public partial class EditEasyPicShowWindow : EditorWindowBase, IEdit
    {

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern void PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public delegate List<EventBase> DelegateGetEventList();

        public DelegateGetEventList GetEventList;

        /// <summary>
        /// The End* fields and WaitFramVale hold the move target found by InitEndData, which the
        /// Loaded handler copies into the end controls; all of them being zero is read there as no
        /// move event having been found.
        /// </summary>
        private int PicID = 0;
        private int EndX = 0;
        private int EndY = 0;
        private int EndZoom = 0;
        private int WaitFramVale = 0;
        private int EndOpacity = 0;

        private EventPicShow _eventPicShow;
        private bool _isAddNew = false;

        public EditEasyPicShowWindow()
        {
            InitializeComponent();
            Init(new EventPicShow());
        }

        public EditEasyPicShowWindow(List<EventBase> ebList)
        {
            InitializeComponent();
            // The field initializer for _picType has just run, so this scan matches events whose
            // PicId is 0 unless _picType is changed later.
            InitEndData(ebList);
            Init(new EventPicShow());
        }
        /// <summary>
        /// Cursor for the step search in textSelectButton_MouseLeftButtonDown; it starts at -1 so
        /// the first increment lands on index 0.
        /// </summary>
        int _beforeIndex = -1;
        /// <summary>
        /// Image shown in the preview. Null means the "不显示" entry, a folder or a failed load; in
        /// that case SetPicPos, SetMirror and makeEvent skip their work and OK sets isClear.
        /// </summary>
        BitmapImage _bitmapImage;

        /// <summary>
        /// Folder below res\pic that is listed first and opened by btnOpenFile; InitData replaces
        /// this initial value.
        /// </summary>
        string _pathType = Path.Combine("图片", "星芒");

        private void InitEndData(List<EventBase> ebList)
        {
            // With a null list, every end field keeps its previous value.
            if (ebList != null)
            {
                PicID = 0;
                EndX = 0;
                EndY = 0;
                EndZoom = 0;
                WaitFramVale = 0;
                int picShowIndex = 0, movePicIndex = 0, picShowIndex2 = 0;
                // First pass finds the first show-picture event whose id matches _picType
                // and remembers its position, so the move-picture search below only accepts moves
                // that come after it.
                for (int i = 0; i < ebList.Count; i++)
                {
                    EventBase dsg = ebList[i];
                    if ((EventID)dsg.Code == EventID.显示图片)
                    {
                        EventPicShow dsgfs = dsg as EventPicShow;
                        // The first show event for this picture id wins; if _picType is 0, PicID
                        // stays 0 even on a match and the second search below is used.
                        if (dsgfs.PicId == _picType)
                        {
                            PicID = dsgfs.PicId;
                            picShowIndex = i;
                            break;
                        }
                        picShowIndex2 = i;
                    }
                }
                // Example: show id 3 at index 2, move id 3 at indexes 1 and 5; the move at 1 is
                // skipped because it precedes the show, and index 5 supplies the end values.
                if (PicID != 0)
                {
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        EventBase dsg = ebList[i];
                        if ((EventID)dsg.Code == EventID.移动图片)
                        {
                            EventMovePic dsgfs = dsg as EventMovePic;
                            if (dsgfs.PicId == PicID && i > picShowIndex)
                            {
                                EndX = dsgfs.X;
                                EndY = dsgfs.Y;
                                // Only ZoomX is read for the end zoom, and the move's Time becomes
                                // the wait-frame count.
                                EndZoom = dsgfs.ZoomX;
                                EndOpacity = dsgfs.Opacity;
                                movePicIndex = i;
                                WaitFramVale = dsgfs.Time;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    // Without a matching show event, the first move event with this picture id
                    // anywhere in the list is used, whatever its position.
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        EventBase dsg = ebList[i];
                        if ((EventID)dsg.Code == EventID.移动图片)
                        {
                            EventMovePic dsgfs = dsg as EventMovePic;
                            if (dsgfs.PicId == _picType)
                            {
                                EndX = dsgfs.X;
                                EndY = dsgfs.Y;
                                EndZoom = dsgfs.ZoomX;
                                EndOpacity = dsgfs.Opacity;
                                WaitFramVale = dsgfs.Time;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 根据时间轴被选择的事件 设置菜单
        /// </summary>
        public void SetEvent(EventBase eventBase)
        {
            // The list is rebuilt from _pathType before the null check, so even a null event
            // refreshes the listing.
            SetListItem(_pathType);
            if (eventBase == null) return;
            _eventPicShow = eventBase as EventPicShow;
            // _picType is taken from the event before InitEndData runs, so both scans search for
            // this event's picture id.
            _picType = _eventPicShow.PicId;
            InitEndData(EventContext);

            // An empty PicPath selects index 0, which is "不显示" when the listing has no "返回" entry
            // first; otherwise DataBind opens the stored file's folder and returns its index, or 0
            // if it is not found.
            listBoxPic.SelectedIndex = _eventPicShow.PicPath == "" ? 0 : DataBind(_eventPicShow.PicPath);
            listBoxPic.Focus();
        }

        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);
        }



        public void InitData()
        {
            // Types 1, 2 and 23 keep the 显示 folder; every other type switches to 星芒 and gets a
            // side suffix, e.g. 3 gives "插图[左]", 4 gives "插图[右]" and 5 gives "插图[中]".
            _pathType = Path.Combine("图片", "显示");
            switch (_picType)
            {
                case 1:
                    LblTitle = "立绘图";
                    break;
                case 2:
                    LblTitle = "CG图";
                    break;

                case 23:
                    LblTitle = "地图图片";
                    break;
                default:
                    LblTitle = "插图" + (_picType == 3 ? "[左]" : (_picType == 4 ? "[右]" : "[中]"));
                    _pathType = Path.Combine("图片", "星芒");
                    break;

            }


        }

        private void EditEasyPicShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-zero _picType set by SetEvent or PicType takes priority; otherwise the
                // window Tag is cast to int, and a missing or non-int Tag drops to 0 in the catch.
                if (_picType == 0)
                    _picType = (int)(sender as EditEasyPicShowWindow).Tag;
            }
            catch (Exception)
            {
                _picType = 0;
            }
            InitData();

            // No event came from SetEvent, so a new event is built from returnEvent with fade-in
            // defaults: opacity 0 to 255, zoom 100 and 10 wait frames.
            if (_eventPicShow == null)
            {
                _isAddNew = true;
                _eventPicShow = returnEvent as EventPicShow;

                Num_BeginPa.Value = 0;
                Num_EndPa.Value = 255;
                Num_BeginZoom.Value = 100;
                Num_EndZoom.Value = 100;
                Num_WaitFrame.Value = 10;

                // SetPicPos returns at once when no image is loaded yet; it fills the end position
                // once a picture is selected.
                SetPicPos();
                // The begin controls are hidden because makeEvent copies the end position into the
                // begin position for new events.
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

                Num_EndX.Value = EndX;
                Num_EndY.Value = EndY;
                Num_EndZoom.Value = EndZoom;
                Num_EndPa.Value = EndOpacity;
                // A zero wait count from InitEndData falls back to 10 frames.
                Num_WaitFrame.Value = (WaitFramVale == 0) ? ((_picType > 2 && _picType < 23) ? 10 : 10) : WaitFramVale;
                Num_BeginZoom.Value = _eventPicShow.ZoomX;
                // No move event was found, so the end values are set equal to the begin values,
                // which shows the picture without movement.
                if (EndX == 0 && EndY == 0 && EndOpacity == 0 && EndZoom == 0 && WaitFramVale == 0)
                {
                    Num_EndX.Value = Num_BeginX.Value;
                    Num_EndY.Value = Num_BeginY.Value;

                    Num_EndPa.Value = Num_BeginPa.Value;
                    Num_EndZoom.Value = Num_BeginZoom.Value;
                }

                SetMirror();

            }
            if (listBoxPic.SelectedIndex == -1)
            {
                listBoxPic.SelectedIndex = 0;
            }
            // The settled picture type is written onto the event here, so it holds even if the
            // user cancels.
            _eventPicShow.PicId = _picType;



            // The search callback is attached only once, even if Loaded runs again.
            if (textSelectButton.search == null)
            {
                textSelectButton.search = SearchPicName;

            }
        }

        /// <summary>
        /// Index where SearchList starts its next scan, so repeated searches for the same text step
        /// through successive matches.
        /// </summary>
        int seachIndex = 0;
        public bool Searching = false;

        /// <summary>
        /// Example with matches at 2 and 7 in 10 items: the searches select 2, then 7; the third
        /// search finds nothing from 8, wraps to 0 and selects 2 again. A miss that already started
        /// at 0 shows the not-found message instead.
        /// </summary>
        void SearchPicName(string s)
        {

            if (!string.IsNullOrEmpty(s) && listBoxPic.HasItems)
            {
                // While Searching is true, btnOk_Click does nothing; only
                // textSelectButton_LostFocus clears the flag.
                Searching = true;
                int curIndex = seachIndex;
                // Clearing the selection first means a failed search leaves nothing selected.
                listBoxPic.SelectedIndex = -1;
                if (SearchList(s))
                {
                    return;
                }
                if (curIndex == 0)
                {
                    MELSARELMessageBox.Show("", Application.Current.Resources["InitSearchStringEmpty"] as string, Application.Current.Resources["InitSearchEmpty"] as string, MELSARELMessageBox.MELSARELMessageBoxStyleEx.OK, MELSARELMessageBox.MELSARELMessageBoxButtonImage.Info);
                }
                else
                {
                    seachIndex = 0;
                    SearchList(s);
                }
                textSelectButton.Focus();
            }


        }

        private bool SearchList(string s)
        {

            for (int i = seachIndex; i < listBoxPic.Items.Count; i++)
            {
                // IndexOf(string) does a case-sensitive, culture-aware substring test on the
                // item's Name.
                if (((ItemEx)listBoxPic.Items[i]).Name.IndexOf(s) >= 0)
                {
                    listBoxPic.SelectedIndex = i;
                    listBoxPic.ScrollIntoView(listBoxPic.SelectedItem);
                    seachIndex = i + 1;
                    return true;
                }
            }
            return false;

        }
        private void listBoxPic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            // IsFloder codes come from SetListItem: -1 is "不显示", 0 is a folder, 2 is the "返回"
            // entry and 1 is an image file.
            int floderType = -2;
            // Selection changes that only remove items, such as the one raised by Items.Clear in
            // SetListItem, have no added items and are ignored.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {

                ItemEx item = (ItemEx)e.AddedItems[0];
                floderType = item.IsFloder;
                if (floderType == -1)
                {
                    // Clearing the bitmap is what later makes OK set isClear.
                    _bitmapImage = null;
                }
                else
                    if (floderType == 0 || floderType == 2)
                {
                    string path = (item.Tag as ResItem).FilePath;
                    if (!String.IsNullOrEmpty(path))
                    {
                        // Navigating rebuilds the whole list from the folder path, so the current
                        // selection is discarded.
                        SetListItem(path);
                    }
                }

                else if (floderType == 1)
                {
                    // Index 0 is never loaded as an image; a null result from LoadBitmapSource
                    // clears the preview and skips the position update.
                    _bitmapImage = listBoxPic.SelectedIndex > 0 ? ImageClass.LoadBitmapSource(GetResItem(listBoxPic.SelectedIndex).FilePath) : null;
                    if (_bitmapImage == null)
                    {
                        imagePic.Source = null;
                        return;
                    }
                    imagePic.Source = _bitmapImage;
                    // The end position is recomputed from the new image's pixel size, and the
                    // mirror flip is applied again to the fresh bitmap.
                    SetPicPos();
                    if (checkBoxMirror.IsChecked.Value)
                    {
                        SetMirror();
                    }
                }
            }
        }

        private void listBoxPic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listBoxPic.SelectedItem == null)
            {
                return;
            }
            ResItem item = GetResItem(listBoxPic.SelectedIndex);
            // A path that is not an existing file and is not "不显示" is treated as a folder and
            // navigated into, and the window stays open.
            if (!File.Exists(item.FilePath) && item.Text != "不显示")
            {
                // The project's res\pic prefix is removed so SetListItem receives a path relative
                // to res\pic.
                SetListItem(item.FilePath.Replace(GlobalTempVar.ProjectPath + @"\res\pic\", ""));
                return;
            }
            else
            {
                // A file or the "不显示" entry confirms the dialog, with the same steps as
                // btnOk_Click but without its Searching check.
                makeEvent();
                if (_bitmapImage == null) isClear = true;
            }
            isOk = true;
            Close();
        }

        int _picType = 0;
        /// <summary>
        /// Write-only: callers set the picture type before the window loads, and the Loaded handler
        /// keeps any non-zero value.
        /// </summary>
        public int PicType
        {
            set { _picType = value; }
        }

        private void textSelectButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty text or the gray placeholder text does not start a search.
            if (textSelectButton.Content.ToString().Trim() == "" || textSelectButton.Foreground == Brushes.Gray)
            {
                return;
            }

            // The search resumes after the last match and wraps to 0 once past the end. Example:
            // matches at 1 and 4 of 6 items; the clicks select 1, then 4; the next finds nothing,
            // and the one after wraps and selects 1.
            _beforeIndex++;
            if (_beforeIndex >= listBoxPic.Items.Count)
            {
                _beforeIndex = 0;
            }
            for (; _beforeIndex < listBoxPic.Items.Count; _beforeIndex++)
            {
                var newValue = GetResItem(_beforeIndex);
                // This compares against ResItem.Text, whereas SearchList compares ItemEx.Name.
                if (newValue.Text.IndexOf(textSelectButton.Content.ToString()) != -1)
                {
                    listBoxPic.SelectedIndex = _beforeIndex;
                    return;
                }
            }
        }

        private void textSelectButton_DragEnter(object sender, DragEventArgs e)
        {
            // Gray text marks the placeholder; it is cleared so the dropped text replaces it.
            if (textSelectButton.Foreground == Brushes.Gray)
            {
                textSelectButton.Content = "";
                textSelectButton.Foreground = Brushes.Black;
            }
        }

        private void textSelectButton_DragLeave(object sender, DragEventArgs e)
        {
            // Empty content gets the gray placeholder back, which the search handlers treat as no
            // query.
            if (textSelectButton.Content.ToString() == "")
            {
                textSelectButton.Foreground = Brushes.Gray;
                textSelectButton.Content = GlobalTempVar.XmlMessage["InptSearch"];
            }
        }

        private void textSelectButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The Enter key runs the same step search; the handler does not read its
                // arguments, so null is passed.
                textSelectButton_MouseLeftButtonDown(null, null);
            }
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the current type's folder if it exists, otherwise the res\pic root; this
                // path is built from Pdata.Project_path rather than ProjectPath.
                if (FileClass.Exist(GlobalTempVar.Pdata.Project_path + @"\res\pic\" + _pathType))
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + @"\res\pic\" + _pathType, new WindowInteropHelper(this).Handle);
                }
                else
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + @"\res\pic\", new WindowInteropHelper(this).Handle);
                }

            }
            catch (Exception ex)
            {
                // A failure to open the folder is logged and does not stop the dialog.
                LogClass.RuningLog("打开文件夹出错" + ex.Message + "  " + ex.StackTrace);
            }
        }

        private void btnOpenMall_Click(object sender, RoutedEventArgs e)
        {
            MaterialUIClass.OpenMateriaLib();
        }

        private void checkBoxMirror_Click(object sender, RoutedEventArgs e)
        {
            SetMirror();
        }


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A search in progress blocks confirmation until the search box loses focus.
            if (Searching)
            {
                return;
            }

            if (listBoxPic.SelectedItem == null)
            {
                return;
            }
            else
            {
                makeEvent();
            }


            // Confirming with no image loaded, for example on "不显示", still sets isOk and also
            // flags isClear for the caller.
            if (_bitmapImage == null) isClear = true;
            isOk = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isOk = false;
            Close();
        }

        /// <summary>
        /// 选则已选择样式 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        int DataBind(string path)
        {
            // Example: "星芒\a\b.png" rebuilds "\星芒\a", drops the leading backslash to list "星芒\a",
            // then looks for the name GetFileNameEx gives for "b.png". A path with no backslash
            // searches the current list as is.
            string _p1 = path;
            string[] pathArr = _p1.Split('\\');
            if (pathArr.Length > 1)
            {
                _p1 = "";
                for (int i = 0; i < pathArr.Length - 1; i++)
                {
                    _p1 = _p1 + @"\" + pathArr[i];
                }
                SetListItem(_p1.Remove(0, 1));
            }
            _p1 = FileClass.GetFileNameEx(pathArr[pathArr.Length - 1]);
            // The search starts at 1 to skip the first entry and compares without regard to case;
            // the list names were made with the same GetFileNameEx, so formats match.
            for (int i = 1; i < listBoxPic.Items.Count; i++)
            {
                if (_p1.ToLower() == ((ItemEx)listBoxPic.Items[i]).Name.ToLower())
                {

                    return i;
                }
            }
            return 0;

        }
        private void SetListItem(string path)
        {
            try
            {
                listBoxPic.Items.Clear();
                // Empty segments are dropped, so leading, trailing or doubled backslashes do not
                // create blank names.
                string[] pArr = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                string _path = path;
                if (pArr.Length > 1)
                {
                    // Outside a top-level system folder, the segments after the last "图片" become
                    // the folder to list, and a "返回" entry pointing one level up is added.
                    // Example: [X, 图片, 星芒, a] gives _path "\星芒\a\" and libPath "\星芒\".
                    if (ValidateIsSystemFolder(pArr))
                    {
                        _path = "";
                        string libPath = "";
                        for (int i = pArr.Length - 1; i >= 0; i--)
                        {
                            if (!pArr[i].Equals("图片"))
                            {
                                if (i != pArr.Length - 1)
                                {
                                    libPath = pArr[i] + "\\" + libPath;
                                }
                                _path = pArr[i] + "\\" + _path;
                            }
                            else
                            {
                                // Segments before the first "图片" found from the end are dropped;
                                // if there is none, all segments are used.
                                break;
                            }
                        }
                        libPath = "\\" + libPath;
                        _path = "\\" + _path;
                        ResItem libitem = new ResItem(GlobalTempVar.ProjectPath + @"\ImportFile\素材收藏\图片\图片强化素材\图片" + libPath, "返回", -1);
                        ItemEx le = new ItemEx(libitem.Text, libitem, 2);
                        listBoxPic.Items.Add(le);
                    }
                    else
                    {
                        // A system folder such as 图片\星芒 is listed only by its last segment, e.g.
                        // "星芒".
                        _path = pArr[pArr.Length - 1];
                    }

                }
                // "不显示" follows the optional "返回" entry, so it is at index 0 or 1.
                ResItem item = new ResItem("", "不显示", -1);
                ItemEx ee = new ItemEx(item.Text, item, -1);

                listBoxPic.Items.Add(ee);
                // Folders come before files, each group sorted, so the order is stable between
                // refreshes.
                string[] folders = Directory.GetDirectories(GlobalTempVar.ProjectPath + @"\res\pic\" + _path);
                string[] files = FileClass.GetFolderFiles(GlobalTempVar.ProjectPath + @"\res\pic\" + _path);
                if (folders.Length != 0) Array.Sort(folders);
                if (files.Length != 0) Array.Sort(files);
                foreach (string fd in folders)
                {
                    ResItem my = new ResItem(fd, FileClass.GetLastFolderName(fd), 0);
                    ItemEx ui = new ItemEx(my.Text, my, 0);
                    listBoxPic.Items.Add(ui);
                }


                foreach (string fe in files)
                {
                    // Only files whose GetEndFile result matches one of these patterns are listed;
                    // the pattern is case-sensitive as written.
                    if (!Regex.IsMatch(FileClass.GetEndFile(fe), "^.jpg$|^.bmp$|^.png$|^.gif$|^.jpeg$"))
                    {
                        continue;
                    }
                    ResItem itemd = new ResItem(fe, FileClass.GetFileNameEx(fe), 0);
                    ItemEx d = new ItemEx(itemd.Text, itemd, 1);
                    listBoxPic.Items.Add(d);
                }
            }
            catch (Exception)
            {
            }
        }

        private bool ValidateIsSystemFolder(string[] pathArr)
        {
            bool b = true;
            if (pathArr != null && pathArr.Length > 1)
            {
                // Returns false only when the second-to-last segment is "图片" and the last is one
                // of the listed names or "随机图片". Null or single-segment input returns true.
                if (pathArr[pathArr.Length - 2].Equals("图片") && (!(!pathArr[pathArr.Length - 1].Equals("显示") && !pathArr[pathArr.Length - 1].Equals("立绘") && !pathArr[pathArr.Length - 1].Equals("星芒") && !pathArr[pathArr.Length - 1].Equals("魔方") && !pathArr[pathArr.Length - 1].Equals("CG") && !pathArr[pathArr.Length - 1].Equals("剧情插图") && !pathArr[pathArr.Length - 1].Equals("地图") && !pathArr[pathArr.Length - 1].Equals("市场")) || pathArr[pathArr.Length - 1].Equals("随机图片")))
                {
                    b = false;
                }
            }
            return b;
        }


        public ResItem GetResItem(int selectIndex)
        {
            // The index must be a valid item index; the Tag of each ItemEx is the ResItem that
            // SetListItem created for it.
            return (ResItem)((ItemEx)listBoxPic.Items[selectIndex]).Tag;
        }


        /// <summary>
        /// Only the preview is changed; the mirror choice reaches the event through makeEvent
        /// reading the checkbox.
        /// </summary>
        private void SetMirror()
        {
            if (_bitmapImage == null) return;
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
        /// Example with a 1280×720 screen and a 400×600 image: id 3 gives X 320−200=120, id 4 gives
        /// 960−200=760, id 5 gives (1280−400)/2=440. Y is 720−600=120, so the image sits on the
        /// bottom edge. Other ids keep their X.
        /// </summary>
        public void SetPicPos()
        {

            if (_bitmapImage == null)
            {
                return;
            }
            if (_eventPicShow.PicId == 3)
            {
                Num_EndX.Value = (GlobalTempVar.Pdata.Screen_hash.Width / 4 - _bitmapImage.PixelWidth / 2);
            }
            if (_eventPicShow.PicId == 4)
            {
                Num_EndX.Value = (GlobalTempVar.Pdata.Screen_hash.Width * 3 / 4 - _bitmapImage.PixelWidth / 2);
            }
            if (_eventPicShow.PicId == 5)
            {
                Num_EndX.Value = ((GlobalTempVar.Pdata.Screen_hash.Width - _bitmapImage.PixelWidth) / 2);
            }
            Num_EndY.Value = ((GlobalTempVar.Pdata.Screen_hash.Height - _bitmapImage.PixelHeight));

        }


        private void makeEvent()
        {
            // Without a loaded image the event's fields are left unchanged and the event is still
            // returned below.
            if (_bitmapImage != null)
            {
                int BeginX = (int)Num_BeginX.Value;
                int BeginY = (int)Num_BeginY.Value;

                // These locals shadow the EndX and EndY fields; they hold the values currently in
                // the end controls.
                int EndX = (int)Num_EndX.Value;
                int EndY = (int)Num_EndY.Value;

                // The combined parameter string encodes the mirror as 0 when checked and 1 when
                // unchecked, the reverse of IsMirror.
                int IsMirror = checkBoxMirror.IsChecked.Value ? 0 : 1;

                if (_isAddNew)
                {

                    // A new event starts where it ends, because its begin controls are hidden.
                    BeginX = EndX;
                    BeginY = EndY;


                }


                _eventPicShow.ZoomX = (int)Num_BeginZoom.Value;
                _eventPicShow.ZoomY = (int)Num_BeginZoom.Value;
                _eventPicShow.PicId = _picType;
                // The stored path is relative to res\pic, which is the form DataBind reads back in
                // SetEvent.
                _eventPicShow.PicPath = GetResItem(listBoxPic.SelectedIndex).FilePath.Replace(GlobalTempVar.ProjectPath + @"\res\pic\", "");
                _eventPicShow.Opacity = (int)Num_BeginPa.Value;
                _eventPicShow.IsMirror = checkBoxMirror.IsChecked.Value;




                _eventPicShow.X = BeginX;
                _eventPicShow.Y = BeginY;




                // Example result: "b|120|0|100[匹配]100[匹配]255", meaning name, X, Y, zoom X, zoom Y
                // and opacity.
                _eventPicShow.Description = FileClass.GetFileNameEx(_eventPicShow.PicPath) + "|" + _eventPicShow.X + "|" + _eventPicShow.Y + "|" + _eventPicShow.ZoomX + "[匹配]" + _eventPicShow.ZoomY + "[匹配]" + _eventPicShow.Opacity;
                // Fourteen fields separated by "|": id, name, begin X/Y, zoom X/Y, opacity, end
                // X/Y, end zoom twice, end opacity, wait frames as an integer, and the mirror
                // code.
                _eventPicShow.EasyCombinPar = _eventPicShow.PicId + "|" + FileClass.GetFileNameEx(_eventPicShow.PicPath) + "|" + _eventPicShow.X + "|" + _eventPicShow.Y + "|" + _eventPicShow.ZoomX + "|" + _eventPicShow.ZoomY + "|" + _eventPicShow.Opacity + "|" + EndX + "|" + EndY + "|" + Num_EndZoom.Value + "|" + Num_EndZoom.Value + "|" + Num_EndPa.Value + "|" + Convert.ToInt32(Num_WaitFrame.Value) + "|" + IsMirror;
                // For the 星芒 folder the description is prefixed with the picture id, e.g.
                // "3|b|120|…".
                if (_pathType == Path.Combine("图片", "星芒"))
                {
                    _eventPicShow.Description = _eventPicShow.PicId + "|" + _eventPicShow.Description;
                }
                _eventPicShow.IsPublicwebdisk = true;

            }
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

        private void textSelectButton_LostFocus(object sender, RoutedEventArgs e)
        {
            Searching = false;
        }

        void CheckEqual()
        {
            // Returns while Num_BeginX is still null.
            if (Num_BeginX == null)
                return;
            // When begin and end match on position, zoom and opacity, there is no movement to
            // time, so the wait-frame control is disabled.
            if (Num_BeginX.Value == Num_EndX.Value && Num_BeginY.Value == Num_EndY.Value && Num_BeginZoom.Value == Num_EndZoom.Value && Num_BeginPa.Value == Num_EndPa.Value)
            {
                Num_WaitFrame.IsEnabled = false;
            }
            else
            {
                Num_WaitFrame.IsEnabled = true;
            }
        }
        /// <summary>
        /// Set only when the dialog is confirmed with no image loaded; the caller reads it together
        /// with isOk.
        /// </summary>
        public bool isClear = false;
        private void Num_BeginX_ValueChanged(object sender, EventArgs e)
        {
            CheckEqual();
        }


        private void Command_Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Refresh returns the listing to the type's root folder rather than reloading the
            // subfolder currently shown.
            SetListItem(_pathType);
        }

        private void Command_Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


    }
}

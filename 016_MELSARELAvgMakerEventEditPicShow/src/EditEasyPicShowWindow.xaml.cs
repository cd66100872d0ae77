/*
 * Edits a simple show-picture event. The user picks an image from the project's resource folders
 * and sets start and end position, zoom and opacity, and the choice is written into an
 * EventPicShow that is handed back through returnEvent. The picture slot comes from PicType, the
 * window Tag or an edited event's PicId, and InitData turns that slot into a title and a starting
 * resource folder. SetListItem fills the list box with folders and images. Selection changes
 * either navigate into a folder or load and preview an image. For an existing event, SetEvent has
 * to run before the window loads so that the edit branch and the end values from InitEndData are
 * used. makeEvent packs the begin and end values into comma-separated strings, and OK or double
 * click then set isOk and isClear before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RENVALOR;
using JalsaRia;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.EventListEasy;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.Common;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using BrineLin;
using MELSAREL.MessageBox;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary> 简易插入背景
    /// EditEasyPicShowWindow.xaml 的交互逻辑
    /// </summary>
    [EditorWindow("EventEdit", InfoAttribute.ModeType.EventEdit, EventID.简易插入背景1)]
    public partial class EditEasyPicShowWindow : EditorWindowBase, IEdit
    {
        /// <summary> 图片编号
        /// </summary>
        int PicID = 0;
        /// <summary> X
        /// </summary>
        int EndX = 0;
        /// <summary> Y
        /// </summary>
        int EndY = 0;
        /// <summary> 缩放比例
        /// </summary>
        int EndZoom = 0;
        /// <summary> 等待
        /// </summary>
        int WaitFramVale = 0;
        /// <summary> 透明度
        /// </summary>
        int EndOpacity = 0;
        public DelegateGetEventList GetEventList;

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern void PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary> 简易PicShow
        /// </summary>
        public EditEasyPicShowWindow()
        {
            InitializeComponent();
            // The base Init gets a blank EventPicShow. The slot, the list and the field values are
            // filled in later by PicType, SetEvent and the Loaded handler.
            Init(new EventPicShow());
        }

        /// <summary> 简易PicShow
        /// </summary>
        /// <param name="ebList">列表</param>
        public EditEasyPicShowWindow(List<EventBase> ebList)
        {
            InitializeComponent();
            // This runs before Init and before PicType can be set, so at this point the scan
            // compares picture ids against the initial _picType of 0.
            InitEndData(ebList);
            Init(new EventPicShow());
        }

        /// <summary>
        /// Position where SearchList resumes. It moves past each hit, so repeated searches for the
        /// same text step through all matches.
        /// </summary>
        private int seachIndex = 0;
        /// <summary>
        /// Set by SearchPicName and cleared when the search box loses focus. btnOk_Click does
        /// nothing while it is true.
        /// </summary>
        public bool Searching = false;
        public delegate List<EventBase> DelegateGetEventList();
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Finds the end state of the picture in an event list: the target X, Y, zoom, opacity and
        /// time of a move event that belongs to the same picture id. The values are later shown in
        /// the end fields by the Loaded handler.
        /// </summary>
        private void InitEndData(List<EventBase> ebList)
        {
            if (ebList != null)
            {
                // Resets the id and the end values before scanning, so values from an earlier call
                // do not survive when nothing matches.
                PicID = 0;
                EndX = 0;
                EndY = 0;
                EndZoom = 0;
                WaitFramVale = 0;

                //遍历队列
                int idStart = 0, idEnd = 0, idErrer = 0;
                // First pass: locate the first show event for this slot and remember its list
                // position.
                for (int i = 0; i < ebList.Count; i++)
                {
                    var item = ebList[i];
                    //显示图片
                    if (item.Code == EventID.简易插入背景1)
                    {
                        EventPicShow picObj = item as EventPicShow;
                        // The scan stops at the first show event whose PicId equals
                        // _picType. Show events with other ids are passed over.
                        if (picObj.PicId == _picType)
                        {
                            PicID = picObj.PicId;
                            idStart = i;
                            break;
                        }
                        else
                        {
                            idErrer = i;
                        }
                    }


                }

                // PicID stays 0 when no show event for the slot was found. That case takes the
                // fallback scan below.
                if (PicID != 0)
                {

                    //遍历队列
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        var item = ebList[i];
                        if (item.Code == EventID.位移)
                        {
                            EventMovePic mvObj = item as EventMovePic;
                            // Only a move event after the show event counts, so a move of the same
                            // id that comes before it is skipped. Example: show at index 2 and
                            // moves of that id at 1 and 5 give the values from index 5.
                            if (mvObj.PicId == PicID && i > idStart)
                            {
                                EndX = mvObj.X;
                                EndY = mvObj.Y;
                                EndZoom = mvObj.ZoomX;
                                EndOpacity = mvObj.Opacity;
                                idEnd = i;
                                // The move's duration becomes the wait frame count shown in
                                // Num_WaitFrame.
                                WaitFramVale = mvObj.Time;
                                break;
                            }

                        }

                    }
                }
                else
                {
                    //遍历队列
                    for (int i = 0; i < ebList.Count; i++)
                    {
                        var item = ebList[i];
                        if (item.Code == EventID.位移)
                        {
                            EventMovePic mvObj = item as EventMovePic;
                            // Fallback: the first move event with the slot's id anywhere in the
                            // list is used, whatever its position.
                            if (mvObj.PicId == _picType)
                            {
                                EndX = mvObj.X;
                                EndY = mvObj.Y;
                                EndZoom = mvObj.ZoomX;
                                EndOpacity = mvObj.Opacity;
                                WaitFramVale = mvObj.Time;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads an existing event. The list is filled from the default folder first, so it has
        /// content even when the event is null. Then the slot comes from the event's PicId, the end
        /// values come from EventContext, and the list moves to the event's image folder.
        /// </summary>
        public void SetEvent(EventBase eventBase)
        {
            SetListItem(_pathType);
            if (eventBase == null) return;
            _eventPicShow = eventBase as EventPicShow;
            _picType = _eventPicShow.PicId;
            InitEndData(EventContext);
            // An empty PicPath selects index 0. Otherwise DataBind switches the list to the
            // image's folder and returns the matching file's index, or 0 when there is none.
            listBoxPic.SelectedIndex = _eventPicShow.PicPath == "" ? 0 : DataBind(_eventPicShow.PicPath);
            listBoxPic.Focus();
        }

        public override void Init(EventBase _eventBase)
        {
            base.Init(_eventBase);

        }

        /// <summary>
        /// Maps the slot number to the window title and the starting resource subfolder. Slots 1, 2
        /// and 23 start in UserBackground and every other slot starts in Construct. Example: slot 4
        /// gives EasyInsert + "Right" + Character as the title.
        /// </summary>
        public void InitData()
        {
            _pathType = EventListEasyRes.UserBackground;

            switch (_picType)
            {
                case 1:
                    LblTitle = EventListEasyRes.SimpleShowFrontBackground;
                    break;
                case 2:
                    LblTitle = EventListEasyRes.FrontBackgroundForm;
                    break;
                case 23:
                    LblTitle = EventListEasyRes.BackgroundFire;
                    break;
                default:
                    LblTitle = EventListEasyRes.EasyInsert + (_picType == 3 ? ("Left" + EventListEasyRes.Character) : (_picType == 4 ? ("Right" + EventListEasyRes.Character) : EventListEasyRes.backgroud));
                    _pathType = EventListEasyRes.Construct;
                    break;
            }
        }

        /// <summary>
        /// Subfolder under the project resource root that SetListItem, Refresh and the open-folder
        /// button start from. InitData overwrites it.
        /// </summary>
        private string _pathType = EventListEasyRes.Construct;
        /// <summary>
        /// 窗体加载事件处理程序，初始化控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditEasyPicShowWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag is only read when neither PicType nor SetEvent has set a slot. A null or non-int
            // Tag makes the unboxing cast throw, and the slot falls back to 0.
            try
            {
                if (_picType == 0)
                    _picType = (int)(sender as EditEasyPicShowWindow).Tag;
            }
            catch (Exception)
            {
                _picType = 0;
            }

            // Has to come after the slot is resolved, because InitData reads _picType.
            InitData();

            // Only SetEvent sets _eventPicShow, so null here means a new event, which uses the
            // base's returnEvent object.
            if (_eventPicShow == null)
            {
                _isAddNew = true;
                _eventPicShow = returnEvent as EventPicShow;
                // A new event fades from opacity 0 to 255 at 100% zoom over 10 frames. makeEvent
                // later copies the end position into the begin position, so the begin controls are
                // hidden.
                Num_BeginPa.Value = 0; Num_EndPa.Value = 255;
                Num_BeginZoom.Value = 100; Num_EndZoom.Value = 100;
                Num_WaitFrame.Value = 10;
                // SetPicPos returns at once while no image is loaded. It runs again when an image
                // is selected.
                SetPicPos();
                Num_BeginPa.Visibility = Visibility.Hidden;
                Num_BeginX.Visibility = Visibility.Hidden;
                Num_BeginY.Visibility = Visibility.Hidden;
                Num_BeginZoom.Visibility = Visibility.Hidden;
                Num_WaitFrame.Visibility = Visibility.Hidden;
                label_Y.Visibility = Visibility.Hidden;
                lbl_Begain.Visibility = Visibility.Hidden;
                lbl_BegainPa.Visibility = Visibility.Hidden;
                lbl_BegainZoom.Visibility = Visibility.Hidden;
                lbl_Frame.Visibility = Visibility.Hidden;
                lbl_X.Visibility = Visibility.Hidden;
                label_Copy3.Visibility = Visibility.Hidden;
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
                // A stored time of 0 is shown as 10; both arms of the inner condition give 10.
                Num_WaitFrame.Value = WaitFramVale == 0 ? (_picType > 2 && _picType < 23 ? 10 : 10) : WaitFramVale;
                Num_BeginZoom.Value = _eventPicShow.ZoomX;

                // All end values being zero means InitEndData found no usable move event. The end
                // fields then copy the begin fields, which describes a picture that does not move.
                if (EndX == 0 && EndY == 0 && EndOpacity == 0 && EndZoom == 0 && WaitFramVale == 0)
                {
                    Num_EndX.Value = Num_BeginX.Value;
                    Num_EndY.Value = Num_BeginY.Value;
                    Num_EndPa.Value = Num_BeginPa.Value;
                    Num_EndZoom.Value = Num_BeginZoom.Value;
                }
                SetMirror();
            }

            // Makes sure something is selected. Index 0 is the go-up entry when the list has one,
            // otherwise the '无' entry.
            if (listBoxPic.SelectedIndex == -1)
            {
                listBoxPic.SelectedIndex = 0;
            }

            // Stamps the resolved slot on the event. SetPicPos reads PicId, not _picType.
            _eventPicShow.PicId = _picType;

            // 加载搜索事件
            if (textSelectButton.search == null)
            {
                // Hooks SearchPicName into the search box only once; later loads keep the first
                // handler.
                textSelectButton.search = SearchPicName;
            }
        }

        /// <summary>
        /// 搜索图片名称，根据input框的值
        /// </summary>
        /// <param name="s"></param>
        private void SearchPicName(string s)
        {
            // Searches item names for s, starting after the last hit, and wraps to the top once.
            // Example: hits at 2 and 7 with the cursor at 8: the first pass fails, the cursor
            // resets to 0, and index 2 is selected. The not-found message appears only when a pass
            // that already began at 0 finds nothing.
            if (!string.IsNullOrEmpty(s) && listBoxPic.HasItems)
            {
                Searching = true;
                int tempIndex = seachIndex;
                // Clears the selection first, so a failed search leaves nothing selected.
                listBoxPic.SelectedIndex = -1;
                if (SearchList(s)) return;
                if (tempIndex == 0)
                {
                    MELSARELMessageBox.Show("", (string)Application.Current.Resources["NoFindString"], (string)Application.Current.Resources["Tip"], 1, 3, false, "", "", "");
                }
                else
                {
                    seachIndex = 0;
                    SearchList(s);
                }
                textSelectButton.Focus();
            }
        }

        /// <summary>
        /// 查询目录下路径
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool SearchList(string s)
        {
            // Case-sensitive substring test on ItemEx.Name from the cursor to the end. After a
            // hit, the cursor points to the next item.
            for (int i = seachIndex; i < listBoxPic.Items.Count; i++)
            {
                if (((MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx)listBoxPic.Items[i]).Name.IndexOf(s) >= 0)
                {
                    listBoxPic.SelectedIndex = i;
                    listBoxPic.ScrollIntoView(listBoxPic.SelectedItem);
                    seachIndex = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// listBox SelectionChanged事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;

            // IsFloder codes come from SetListItem: -1 is the '无' entry, 0 a subfolder, 2 the
            // go-up entry and 1 an image file.
            int IsFloder = -2;
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var item = e.AddedItems[0] as MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx;
                IsFloder = item.IsFloder;
                if (IsFloder == -1)
                {
                    // '无' means no image. makeEvent then leaves the event unchanged, and the OK
                    // paths set isClear.
                    _bitmapImage = null;
                }
                else if (IsFloder == 0 || IsFloder == 2)//目录
                {
                    // Folders and the go-up entry navigate to the path stored in their ResItem. An
                    // empty path leaves the list as it is.
                    string tempPath = (item.Tag as MELSAREL.AvgMaker.CommonUI.Root.ResItem).FilePath;
                    if (!string.IsNullOrEmpty(tempPath))
                    {
                        SetListItem(tempPath);
                    }

                }
                else if (IsFloder == 1)//图片
                {
                    // The item at index 0 is never loaded as an image. A failed load clears the
                    // preview and skips positioning.
                    _bitmapImage = (listBoxPic.SelectedIndex > 0) ? BrineLin.ImageClass.LoadBitmapSource(GetResItem(listBoxPic.SelectedIndex).FilePath) : null;
                    if (_bitmapImage == null)
                    {
                        imagePic.Source = null;
                        return;
                    };

                    imagePic.Source = _bitmapImage;
                    // Recomputes the end position from the new image's size, which overwrites end
                    // values already entered for slots 3 to 5 and the end Y for every slot.
                    SetPicPos();
                    if (checkBoxMirror.IsChecked == true)
                        SetMirror();
                }

            }
        }
        /// <summary>
        /// listBox双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxPic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listBoxPic.SelectedItem == null) return;
            var resItem = GetResItem(listBoxPic.SelectedIndex);
            // An entry that is not an existing file, other than '无', is treated as a folder. The
            // list then navigates to its path relative to the resource root. Otherwise the
            // selection is committed as with OK.
            if (!File.Exists(resItem.FilePath) && resItem.Text != "无")
            {
                SetListItem(resItem.FilePath.Replace(GlobalTempVar.ProjectPath + ResourcePath.ProjectFolderName, ""));
            }
            else
            {
                makeEvent();
                if (_bitmapImage == null)
                {
                    isClear = true;
                }
            }
            // Both branches mark the dialog accepted and close it, including the one that
            // navigated into a folder.
            isOk = true;
            Close();
        }
        /// <summary>
        /// Cursor for the search button, kept separate from seachIndex. It starts at -1 so that the
        /// first press checks index 0.
        /// </summary>
        private int _beforeIndex = -1;
        /// <summary>
        /// 搜索按钮Button事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores an empty box and the gray placeholder text.
            if (textSelectButton.Content.ToString().Trim() == "" || textSelectButton.Foreground == Brushes.Gray) return;
            _beforeIndex++;
            // Wraps after the last item. Example: with 5 items, the cursor goes from 4 to 5 and is
            // then reset to 0.
            if (_beforeIndex >= listBoxPic.Items.Count) _beforeIndex = 0;

            // Scans forward without wrapping. When nothing matches, the cursor ends at Count, so
            // the next press starts again from 0.
            for (; _beforeIndex < listBoxPic.Items.Count; _beforeIndex++)
            {
                // Matches against ResItem.Text, whereas SearchList matches ItemEx.Name.
                if (GetResItem(_beforeIndex).Text.IndexOf(textSelectButton.Content.ToString()) == -1) continue;
                listBoxPic.SelectedIndex = _beforeIndex;
                return;
            }

        }

        private void textSelectButton_DragEnter(object sender, DragEventArgs e)
        {
            // The gray brush marks the placeholder; entering with a drag clears it so real text
            // can be shown.
            if (textSelectButton.Foreground == Brushes.Gray)
            {
                textSelectButton.Content = "";
                textSelectButton.Foreground = Brushes.Black;
            }
        }

        private void textSelectButton_DragLeave(object sender, DragEventArgs e)
        {
            // Restores the placeholder when the box is left empty. The search handler recognizes
            // it by its gray brush.
            if (textSelectButton.Content.ToString() == "")
            {
                textSelectButton.Foreground = Brushes.Gray;
                textSelectButton.Content = "搜索文件";
            }
        }

        private void textSelectButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the same search as a click. That handler never reads its arguments,
                // so passing nulls is enough.
                textSelectButton_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// 打开按钮Button事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the slot's resource subfolder when it exists, otherwise the resource root,
                // and passes this window's handle. Any exception is only written to the run log.
                if (FileClass.Exist(GlobalTempVar.Pdata.Project_path + ResourcePath.ProjectFolderName + _pathType))
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + ResourcePath.ProjectFolderName + _pathType,
                    new WindowInteropHelper(this).Handle);
                }
                else
                {
                    WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + ResourcePath.ProjectFolderName,
                        new WindowInteropHelper(this).Handle);
                }
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("快捷入口打开文件夹: " + ex.Message + "\r\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// 打开资源库Button事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenMall_Click(object sender, RoutedEventArgs e)
        {
            MaterialUIClass.OpenMateriaLib();
        }
        /// <summary>
        /// 镜面效果事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxMirror_Click(object sender, RoutedEventArgs e)
        {
            SetMirror();
        }
        /// <summary>
        /// 确定事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while a search from the search box is active, and when nothing is selected.
            if (Searching) return;
            if (listBoxPic.SelectedItem == null) return;

            makeEvent();
            // Without a loaded image, such as when '无' is selected, makeEvent leaves the event
            // fields alone and isClear signals that no image was chosen.
            if (_bitmapImage == null)
            {
                isClear = true;
            }
            isOk = true;
            Close();
        }
        /// <summary>
        /// 取消事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with isOk false. returnEvent is not touched by this path.
            isOk = false;
            Close();
        }

        /// <summary>
        /// 搜索图片位置
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private int DataBind(string path)
        {
            // Example: 'A\B\c.png' splits into A, B and c.png. The loop builds '\A\B', Remove
            // drops the leading backslash, and SetListItem shows 'A\B'. A path with no backslash
            // keeps the current list.
            string tempPath = path;
            string[] sArrayPath = tempPath.Split('\\');
            if (sArrayPath.Length > 1)
            {
                tempPath = "";
                for (int i = 0; i < sArrayPath.Length - 1; i++)
                {
                    tempPath += @"\" + sArrayPath[i];
                }
                SetListItem(tempPath.Remove(0, 1));
                //要将目录切换到当前图片目录下
            }
            tempPath = FileClass.GetFileNameEx(sArrayPath[sArrayPath.Length - 1]);
            // Compares names case-insensitively starting at index 1, so the first entry is
            // skipped. 0 doubles as the not-found result, which selects that first entry.
            for (int i = 1; i < listBoxPic.Items.Count; i++)
            {
                if (tempPath.ToLower() == ((MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx)listBoxPic.Items[i]).Name.ToLower())//文件名
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 根据路径，设置文件和文件夹等级关系
        /// </summary>
        private void SetListItem(string path)
        {
            try
            {
                // The list is cleared before loading. Any exception below ends filling silently,
                // and the list keeps whatever was added so far.
                listBoxPic.Items.Clear();
                string[] arrayFolder = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                string loadPath = path;
                // A single-segment path such as _pathType is used unchanged, relative to the
                // resource root.
                if (arrayFolder.Length > 1)
                {
                    // ValidateIsSystemFolder returns true when the folder is not one of the fixed
                    // background subfolders. Only in that case is a go-up entry built.
                    if (ValidateIsSystemFolder(arrayFolder))//特殊目录无需回退列
                    {
                        loadPath = "";
                        string parentFiles = "";
                        // Walks back to the nearest 'background' segment, or through all segments
                        // if there is none. Example: ...\background\A\B: B goes only into
                        // loadPath, A goes into both strings, and 'background' stops the walk. The
                        // result is loadPath '\A\B\' and parent '\A\'.
                        for (int i = arrayFolder.Length - 1; i >= 0; i--)
                        {
                            if (!arrayFolder[i].Equals("background"))
                            {
                                if (i != arrayFolder.Length - 1)
                                {
                                    parentFiles = arrayFolder[i] + "\\" + parentFiles;
                                }
                                loadPath = arrayFolder[i] + "\\" + loadPath;
                            }
                            else
                            {
                                break;
                            }
                        }
                        parentFiles = @"\" + parentFiles;
                        loadPath = @"\" + loadPath;
                        // The go-up entry is coded 2 in ItemEx and carries the parent part
                        // appended to ProjectPath as its path.
                        var itemFolderP = new MELSAREL.AvgMaker.CommonUI.Root.ResItem(GlobalTempVar.ProjectPath +
                            @"\" + parentFiles, @"---[返回上级目录]---", -1);
                        var itemP = new MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx(itemFolderP.Text, itemFolderP, 2);
                        listBoxPic.Items.Add(itemP);
                    }
                    else
                    {
                        // A fixed subfolder keeps only its last segment, so it lists relative to
                        // the resource root with no go-up entry.
                        loadPath = arrayFolder[arrayFolder.Length - 1];
                    }
                }

                // The '无' (none) entry has an empty path and code -1. It always comes right after
                // the optional go-up entry.
                var itemFolder = new MELSAREL.AvgMaker.CommonUI.Root.ResItem("", "无", -1);
                var item0 = new MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx(itemFolder.Text, itemFolder, -1);
                listBoxPic.Items.Add(item0);

                string[] folderList = Directory.GetDirectories(GlobalTempVar.ProjectPath + ResourcePath.ProjectFolderName + loadPath);
                string[] Files = FileClass.GetFolderFiles(GlobalTempVar.ProjectPath + ResourcePath.ProjectFolderName + loadPath);
                // Subfolders come first, then files, each group sorted by full path.
                if (folderList.Length != 0) Array.Sort(folderList);//排列用
                if (Files.Length != 0) Array.Sort(Files);//排列用
                foreach (string fi in folderList)
                {
                    MELSAREL.AvgMaker.CommonUI.Root.ResItem itemFolder1 = new MELSAREL.AvgMaker.CommonUI.Root.ResItem(fi, FileClass.GetLastFolderName(fi), 0);
                    MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx item = new MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx(itemFolder1.Text, itemFolder1, 0);
                    listBoxPic.Items.Add(item);
                }
                foreach (string fi in Files)
                {
                    // Only files whose GetEndFile result matches ResPackageSuffixesPattern are
                    // listed; all others are skipped.
                    if (!Regex.IsMatch(FileClass.GetEndFile(fi), ResPackageSuffixesPattern))
                    {
                        continue;
                    }
                    MELSAREL.AvgMaker.CommonUI.Root.ResItem itemFile = new MELSAREL.AvgMaker.CommonUI.Root.ResItem(fi, FileClass.GetFileNameEx(fi), 0);
                    MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx item = new MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx(itemFile.Text, itemFile, 1);
                    listBoxPic.Items.Add(item);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 
        /// </summary> 验证当前列表路径是否为特殊"系统"目录，防止误操作
        /// <param name="pathArr"></param>
        /// <returns></returns>
        private bool ValidateIsSystemFolder(string[] pathArr)
        {
            // Returns false only when the second-to-last segment is 'background' and the last one
            // is one of the listed resource folder names. Null, short or other paths give true,
            // which here means a go-up entry may be shown.
            var canBack = true;
            if (pathArr != null && pathArr.Length > 1)
            {
                if (pathArr[pathArr.Length - 2].Equals("background")
                    && (pathArr[pathArr.Length - 1].Equals(EventListEasyRes.UserBackground)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.user)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.Title)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.Construct)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.SystemBackground)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.UserCharacter)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.UserBackgroundImage)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.SystemBackgroundImage)
                    || pathArr[pathArr.Length - 1].Equals(EventListEasyRes.background)))
                {
                    canBack = false;
                }
            }
            return canBack;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="selectIndex"></param>
        /// <returns></returns>
        public MELSAREL.AvgMaker.CommonUI.Root.ResItem GetResItem(int selectIndex)
        {
            // The index has to be within the list. SetListItem adds every item as an ItemEx with a
            // ResItem in its Tag.
            return (listBoxPic.Items[selectIndex] as MELSAREL.AvgMaker.DataStructure.EventListEasy.ItemEx).Tag as MELSAREL.AvgMaker.CommonUI.Root.ResItem;
        }

        /// <summary>
        /// Image currently previewed. It is null when '无' or index 0 is selected, or when loading
        /// failed.
        /// </summary>
        private BitmapImage _bitmapImage = null;

        private void SetMirror()
        {
            // Without a loaded image, neither the preview nor the image changes.
            if (_bitmapImage == null) return;
            if (checkBoxMirror.IsChecked == true)
            {
                // The preview shows the result of MirrorPIc, while this field still refers to the
                // loaded image.
                imagePic.Source = BrineLin.ImageClass.MirrorPIc(_bitmapImage);
            }
            else
            {
                imagePic.Source = _bitmapImage;
            }
        }

        /// <summary>
        /// 图片定位
        /// </summary>
        public void SetPicPos()
        {
            if (_bitmapImage == null)
            { return; }

            // Slots 3, 4 and 5 center the image at one quarter, three quarters and half of the
            // screen width. Example with width 1280 and image width 400: slot 3 gives 320-200=120,
            // slot 4 gives 960-200=760, slot 5 gives (1280-400)/2=440.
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
            // Every slot is bottom-aligned. Example: height 720 and image height 600 give Y 120.
            Num_EndY.Value = GlobalTempVar.Pdata.Screen_hash.Height - _bitmapImage.PixelHeight;
        }

        /// <summary>
        /// 生成事件
        /// </summary>
        private void makeEvent()
        {
            // Runs only with a loaded image. Without one, returnEvent still receives the unchanged
            // event below.
            if (_bitmapImage != null)
            {
                int begainX = (int)Num_BeginX.Value;
                int begainY = (int)Num_BeginY.Value;
                int endX = (int)Num_EndX.Value;
                int endY = (int)Num_EndY.Value;
                // The flag is inverted in EasyCombinPar: 0 when mirrored, 1 when not.
                int mirrorInt = (checkBoxMirror.IsChecked == true) ? 0 : 1;
                // A new event hides its begin fields, so it starts where it ends.
                if (_isAddNew)
                {
                    begainX = endX;
                    begainY = endY;
                }

                // Both axes take the single begin zoom value.
                _eventPicShow.ZoomX = (int)Num_BeginZoom.Value;
                _eventPicShow.ZoomY = (int)Num_BeginZoom.Value;
                _eventPicShow.PicId = _picType;
                _eventPicShow.PicPath = GetResItem(listBoxPic.SelectedIndex).FilePath.Replace(GlobalTempVar.ProjectPath + ResourcePath.ProjectFolderName, "");
                _eventPicShow.Opacity = (int)Num_BeginPa.Value;
                _eventPicShow.IsMirror = checkBoxMirror.IsChecked == true ? true : false;

                _eventPicShow.X = begainX;
                _eventPicShow.Y = begainY;

                // Description holds name, X, Y, ZoomX, ZoomY and opacity. The Construct folder
                // additionally puts the slot in front of it.
                _eventPicShow.Description = FileClass.GetFileNameEx(_eventPicShow.PicPath) + ","
                    + _eventPicShow.X + "," + _eventPicShow.Y + "," + _eventPicShow.ZoomX + ","
                    + _eventPicShow.ZoomY + "," + _eventPicShow.Opacity;
                // Fourteen fields: slot, name, begin X, Y, ZoomX, ZoomY and opacity, end X and Y,
                // end zoom twice, end opacity, wait frames and the mirror flag.
                _eventPicShow.EasyCombinPar = _eventPicShow.PicId + ","
                    + FileClass.GetFileNameEx(_eventPicShow.PicPath) + "," + _eventPicShow.X + "," + _eventPicShow.Y + ","
                    + _eventPicShow.ZoomX + "," + _eventPicShow.ZoomY + "," + _eventPicShow.Opacity + ","
                    + endX + "," + endY + "," + Num_EndZoom.Value + "," + Num_EndZoom.Value + "," + Num_EndPa.Value
                    + "," + Convert.ToInt32(Num_WaitFrame.Value) + "," + mirrorInt;

                if (_pathType == EventListEasyRes.Construct)
                {
                    _eventPicShow.Description = _eventPicShow.PicId + "," + _eventPicShow.Description;
                }
                _eventPicShow.IsPublicwebdisk = true;
            }

            // Handed to the caller through returnEvent on every call, even when no image was
            // loaded.
            returnEvent = _eventPicShow;

        }

        /// <summary>
        /// Accepts UI texts but applies none of them.
        /// </summary>
        public void SetText(string[] _uitext)
        {
            try
            {
            }
            catch
            {
            }
        }

        private int _picType = 0;
        /// <summary>
        /// Write-only. It has to be set before the window loads to take precedence over the Tag.
        /// </summary>
        public int PicType
        {
            set
            {
                _picType = value;

            }
        }

        /// <summary>
        /// 
        /// </summary> 离开搜索框
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textSelectButton_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ends the search state, so the OK button works again.
            Searching = false;
        }

        private EventPicShow _eventPicShow = null;
        private bool _isAddNew = false;
        /// <summary>
        /// Set when OK or double click commits with no image loaded.
        /// </summary>
        public bool isClear = false;

        private void CheckEqual()
        {
            // Guards against value changes raised before the numeric controls exist.
            if (Num_BeginX == null) return;
            // When begin and end match in position, zoom and opacity, the picture does not move,
            // so the wait frame field is disabled.
            if (Num_BeginX.Value == Num_EndX.Value
                && Num_BeginY.Value == Num_EndY.Value
                && Num_BeginZoom.Value == Num_EndZoom.Value
                && Num_BeginPa.Value == Num_EndPa.Value)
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

        private void Command_Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reloads the slot's starting folder, not the folder currently shown.
            SetListItem(_pathType);
        }

        private void Command_Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refresh is always available.
            e.CanExecute = true;
        }
    }


}

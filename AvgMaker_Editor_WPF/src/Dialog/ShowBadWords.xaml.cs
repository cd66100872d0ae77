/*
 * Lists the entries of PublishGame.checkList and lets a double-click jump to where an entry
 * points. The owner fills PublishGame and assigns the three callback fields before the window
 * loads. A double-click parses the entry's mapId into a map number. A -1/-1 entry opens a file.
 * Any other entry saves the story map, finds the map node, calls SetSelectMap, and then calls the
 * hard or easy list callback with a translated item index.
 */
using AvgMaker_Editor_WPF.Root;
using static AvgMaker_Editor_WPF.Root.PublishGameClass;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using RENVALOR;
using JalsaRia;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// ShowBadWords.xaml 的交互逻辑
    /// </summary>
    public partial class ShowBadWords : Window
    {
        /// <summary>
        /// Starts with an empty check list. Window_Loaded binds checkList, so the owner must
        /// replace or fill PublishGame before the window loads.
        /// </summary>
        public ReleaseGameData PublishGame = new ReleaseGameData(false, new List<DataItem>(), "", false, "", false, "", false, "");
        public delegate void SetSelectNode(MapNode mainMapNode, int index);
        /// <summary>
        /// All three callbacks are optional; each is null-checked before it is invoked, and an
        /// unset one is simply skipped.
        /// </summary>
        public SetSelectNode SetSelectMap;
        public delegate void SetListSelectionHard(int index);
        public SetListSelectionHard SetListSelectHard;
        public delegate void SetListSelectionEasy(int index);
        public SetListSelectionEasy SetListSelectEasy;
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        public ShowBadWords()
        {
            InitializeComponent();
        }

        private void lbCheckDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the bubbling SelectionChanged as handled stops parent selectors from
            // reacting to clicks in this list.
            e.Handled = true;
        }

        private void lbCheckDetail_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(lbCheckDetail.SelectedItem == null)
            {
                return;
            }
            DataItem item = (DataItem)lbCheckDetail.SelectedItem;
            if(item == null)
            {
                return;
            }
            if(item.mapId == null || item.mapId == "")
            {
                return;
            }
            int map;
            // Removes the RELEASE_JUQINGSHU resource text from mapId and parses what remains; a
            // failed parse leaves map at 0. For example, that label followed by 12 gives map 12.
            int.TryParse(item.mapId.ToString().Replace(LangClass.GetResourceByKey("RELEASE_JUQINGSHU"), ""),out map);
            // The TREE_JVQINGMINGCHENG label is tried only when the first parse gave 0 and mapId
            // contains that label.
            if(item.mapId.ToString().Contains(LangClass.GetResourceByKey("TREE_JVQINGMINGCHENG")) && map == 0)
            {
                int.TryParse(item.mapId.ToString().Replace(LangClass.GetResourceByKey("TREE_JVQINGMINGCHENG"), ""), out map);
            }
            int _index = item.itemIndex;
            // A map of 0 means nothing parsed. A -2 in either map or index ends the handler with
            // no action.
            if (map == 0 || map == -2 || _index == -2)
                return;
            // For a -1/-1 entry, the entry's file is resolved through FileClass.GetFilePath,
            // joined to the project path with a backslash, and opened.
            if(map == -1 && _index == -1)
            {
                string path = RENVALOR.FileClass.GetFilePath(item.file.ToString());
                JalsaRia.WebClass.OpenNetwork(GlobalTempVar.Pdata.Project_path + "\\" + path, IntPtr.Zero);
                return;
            }
            // Current map info is saved before the selection moves to another map.
            TempVar.MainForm.storyControl.SaveMapInfo();
            MapNode mmain = EventNewClass.GetAllMapNode();
            if (mmain != null)
            {
                MapNode mainMapNode = TreeClass.FindNode(mmain, map);
                if(mainMapNode != null)
                {
                    if (SetSelectMap != null)
                        SetSelectMap(mmain, map);
                    // Hard and easy nodes go to different callbacks, but both apply the same
                    // bounds check and index translation.
                    if(mainMapNode.IsHard)
                    {
                        if(SetListSelectHard != null)
                        {
                            // An index past the end of BaseList returns here even though
                            // SetSelectMap has already been called.
                            if (_index > mainMapNode.BaseList.Count - 1)
                                return;
                            _index = Root.ProjectClass.GetItemIndex(mainMapNode, _index, mainMapNode.BaseList[_index]);
                            SetListSelectHard(_index);
                        }
                    }
                    else
                    {
                        if(SetListSelectEasy != null)
                        {
                            if (_index > mainMapNode.BaseList.Count - 1)
                                return;
                            _index = Root.ProjectClass.GetItemIndex(mainMapNode, _index, mainMapNode.BaseList[_index]);
                            SetListSelectEasy(_index);
                        }
                    }
                }
            }
        }

        private void MenuPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Releases mouse capture, then passes the press to the CheckWords window
                    // handle through SendMessage.
                    ReleaseCapture();
                    if (this.CheckWords != null)
                        SendMessage(new WindowInteropHelper(this.CheckWords).Handle, 0xA1, 2, 0);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed mouse press leaves the window as it was.
                LogClass.RuningLog("ReleaseGameWin-MenuPanel_MouseDown操作异常，详细信息：" + ex.Message + "\r\n" + "堆栈信息：" + ex.StackTrace);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding happens here rather than in the constructor, so a PublishGame assigned after
            // construction is what gets shown.
            lbCheckDetail.ItemsSource = PublishGame.checkList;
        }
    }
}

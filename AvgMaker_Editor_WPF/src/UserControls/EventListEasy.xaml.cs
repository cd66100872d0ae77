using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MELSAREL;
using AvgMaker_Editor_WPF.Dialog;
using System.ComponentModel;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.EventEdit.Base.Dialogs;
using System.Diagnostics;

namespace AvgMaker_Editor_WPF.UserControls
{
    public partial class EventListEasy : UserControl
    {
        /// <summary>
        /// Signature shared by UpdateStoryTreeData and UpdateMainWindow; handlers receive a flat
        /// EventBase list.
        /// </summary>
        public delegate void UpdateData(List<EventBase> eventList);

        /// <summary>
        /// Signature of the callback that turns the easy-mode menu on or off.
        /// </summary>
        public delegate void DelegateSetEasyEnabled(bool isEnabled);

        /// <summary>
        /// Optional callback. easyList_SelectionChanged calls it with false when the selected row
        /// is a branch end, an IFE or IFEe row, or an unusable row whose code is not None, and with
        /// true for any other selected row. When it is null nothing is notified.
        /// </summary>
        public DelegateSetEasyEnabled SetEasyMenuEnabled;
        /// <summary>
        /// Raised with the flat event list. Handlers are attached from outside this control.
        /// </summary>
        public event UpdateData UpdateStoryTreeData;
        public event UpdateData UpdateMainWindow;

        /// <summary>
        /// Picture id taken from the previous picture event that MakerToCode passed to NumBack. A
        /// value of -1 means no id is recorded yet, so the next NumBack call accepts any id and
        /// records it.
        /// </summary>
        private int tempID = -1;
        /// <summary>
        /// Caps that MakerToCode checks against the matching minArray counters: slot 0 for MovePic
        /// runs, 1 for ShowPicFormat runs, 2 for Wait events and 3 for ClearPicFormat runs. Once a
        /// counter goes past its cap, MakerToCode returns 0, which makes MakerModeEasy open a new
        /// segment.
        /// </summary>
        int[] maxArray = new int[] { 4, 2, 5, 2 };
        /// <summary>
        /// Counters for the segment that MakerModeEasy is building. Each time a segment opens they
        /// are replaced by a fresh zero array, so counts never carry over from one segment to the
        /// next.
        /// </summary>
        int[] minArray = new int[4];
        /// <summary>
        /// Slot tables from EventNewClass.GetImageIndex, one per picture style. Entry i serves
        /// style i + 1, except entry 5, which serves style 23. Each int[] lists positions inside an
        /// EasyItem.EventList: UpdateSingle writes a dispose event into position [0],
        /// GetShowPicArrayIndex returns [1], and DelSingleEvent reads [2] and clears [1] and [2].
        /// </summary>
        List<int[]> hashImageIndex;
        /// <summary>
        /// Collection bound to easyList.ItemsSource. InitData and Command_Delete_Executed replace
        /// it with a new instance, so a reference kept from before either call points at rows that
        /// are no longer shown. InitData ends it with a tool row whose code is NULL.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<EasyItem> _EasyList = new System.Collections.ObjectModel.ObservableCollection<EasyItem>();
        /// <summary>
        /// Maps an EventList slot index to the EventID stored there. It is filled by
        /// EventNewClass.SetHash in InitData, and GetArrayIndex scans it from the highest key
        /// downward.
        /// </summary>
        Hashtable hashIndex;
        /// <summary>
        /// Command_Paste_Executed clears this while it inserts rows, and worker_DoWork stops
        /// rendering as soon as it sees false. The paste's finally block sets it back to true.
        /// </summary>
        private bool isUpdateMinImage = true;
        /// <summary>
        /// These three flags track whether MakerToCode has already seen a ShowPicFormat, a MovePic
        /// and a ClearPicFormat event in the current segment. The first event of each kind resets
        /// tempID, so it is never compared with an id from another kind or another segment.
        /// MakerModeEasy clears all three whenever it opens a segment.
        /// </summary>
        private bool firstXS;
        private bool firstYd;
        private bool firstX;
        /// <summary>
        /// Measures how long a paste takes, for the console message written at the end of
        /// Command_Paste_Executed.
        /// </summary>
        private Stopwatch tempWatcher = new Stopwatch();
        #region 属性

        /// <summary>
        /// The setter only swaps the field and does not touch easyList.ItemsSource. A caller that
        /// assigns a new collection must rebind the list itself, as Command_Delete_Executed does.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EasyItem> EasyList
        {
            get { return _EasyList; }
            set
            {
                _EasyList = value;
            }
        }

        #region 姓名配置

        /// <summary>
        /// Each of these three helpers returns an empty string. The tip handlers read their text
        /// from the EasyItem string properties instead.
        /// </summary>
        private string GetPicEffectStr()
        {
            return string.Empty;
        }

        private string GetPicMusicStr()
        {
            return string.Empty;
        }

        private string GetGameProcessStr()
        {
            return string.Empty;
        }
        #endregion
        #endregion

        #region 初始化

        /// <summary>
        /// Only loads the markup; no rows exist until InitData runs.
        /// </summary>
        public EventListEasy()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void easyList_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds all rows from a flat event list and binds them. The list reference itself is
        /// kept in Tag, so DataToTag can later clear and refill that same list in place.
        /// </summary>
        public void InitData(List<EventBase> eventList)
        {
            // IsRefreshData is set to false only while the selected node is read, and is set back
            // to true straight afterwards.
            TempVar.MainForm.storyControl.IsRefreshData = false;
            MapNode mapNode = TempVar.MainForm.storyControl.GetSelectedMapNode();
            TempVar.MainForm.storyControl.IsRefreshData = true;
            // && binds tighter than ||, so the menu is disabled when there is no node, or when the
            // node has Id 0 and ParentId -1 together.
            if (mapNode == null || mapNode.Id == 0 && mapNode.ParentId == -1)
            {
                easyList.ContextMenu.IsEnabled = false;
            }
            else
            {
                easyList.ContextMenu.IsEnabled = true;
            }
            // GetArrayIndex, GetPicIndexs, UpdateSingle and GetEventTabs read these tables on
            // every later edit, so they are refreshed before any row is built.
            hashIndex = EventNewClass.SetHash();
            hashImageIndex = EventNewClass.GetImageIndex(false);
            EventNewClass.showPicEvnetList.Clear();
            this.Tag = eventList;
            if (_EasyList != null)
            {
                // The old collection is emptied before the field is replaced, so the list box,
                // which is still bound to it, shows no stale rows until the new collection is
                // bound.
                _EasyList.Clear();
            }
            _EasyList = EventNewClass.GetItemExList(eventList);
            // Appends a tool row at indent 0 with code NULL as the last row. Its slot 1 is what
            // the next test checks.
            _EasyList.Add(EventNewClass.GetToolItem(0, null, EventID.NULL));
            // Right after the Add the count is at least one, so the test depends only on the last
            // row's slot-1 code. When that code is NULL, the row gets the add-prompt text shown to
            // the user.
            if (_EasyList.Count - 1 >= 0 && _EasyList[_EasyList.Count - 1].EventList[1].Code == EventID.NULL)
            {
                EasyList[EasyList.Count - 1].Text = "> 双击添加新的剧情";
            }
            // View data and branch thumbnails are computed on the new rows before binding.
            // UpdateEasyImage(true) then queues a thumbnail render for every row.
            EventNewClass.GetAllVData(_EasyList);
            EventNewClass.UpdateDiffMinPic(_EasyList, 0);
            easyList.ItemsSource = _EasyList;
            UpdateEasyImage(true);
        }

        /// <summary>
        /// 将普通事件列表转换为简易模式的事件列表
        /// </summary>
        public List<EventBase> MakerModeEasy(List<EventBase> tempList)
        {
            // A null input returns null, not an empty list.
            if (tempList == null)
            {
                return null;
            }
            // codeList holds the hash's values in reverse enumeration order. MakerToCode
            // classifies most events by their index in this list.
            List<EventID> codeList = BackHash(EventNewClass.SetHash());
            List<EventBase> resultList = new List<EventBase>();
            // Meaning of the values: curCode is the current event's classification and lastCode
            // the previous one's. -1 means the event cannot sit in an easy row, 0 forces a new
            // segment, and 13 marks an accepted picture or wait event. A Comment's raw code is
            // replaced by 9999 after it is added.
            int curCode = 0;
            int lastCode = 0;
            int indent = 0;
            int picCount = 0;
            bool isCombin = false;
            // With tempID reset, NumBack accepts the first picture event of this conversion
            // whatever its id.
            tempID = -1;
            for (int i = 0; i < tempList.Count; i++)
            {
                EventBase eventBase = tempList[i];
                // Comments whose first parameter contains ORG- are skipped, because this loop
                // writes its own marker comments with that prefix.
                if (eventBase.Code == EventID.Comment && eventBase.Parameter[0].IndexOf("ORG-") != -1)
                {
                    continue;
                }
                indent = tempList[i].Indent;
                // The previous event is passed so MakerToCode can tell whether a picture event
                // continues a run of the same kind. The first event is given a placeholder
                // EventNotSelect as its predecessor.
                int code = MakerToCode(eventBase, codeList, ref picCount, i == 0 ? new EventNotSelect("", 0, false) : tempList[i - 1]);
                // A picture or wait event (13) resets curCode to 0 and opens a segment when 13 is
                // not above the previous raw code and lastCode is not 13. For example, a show
                // event right after a Comment meets 13 <= 9999 and starts a new segment.
                if (code == 13 && code <= curCode && code != -1 && lastCode != 13)
                {
                    curCode = 0;
                }
                else if ((code <= curCode && code != -1 || code != -1 && lastCode == -1) && lastCode != 13)
                {
                    // Inside a segment the codes have to rise. A code that does not rise above the
                    // previous raw code, or the first usable code after an unusable one, starts
                    // over: diff-item events keep their own code and anything else becomes 0. For
                    // example, a code of 1 after a 3 gives 1 <= 3, so curCode becomes 0.
                    curCode = EventNewClass.IsDiffItemE(eventBase.Code) ? code : 0;
                }
                else
                {
                    // The code rises, so the event joins the current segment.
                    curCode = code;
                    if (curCode != -1 && resultList.Count <= 0)
                    {
                        // Only while resultList is still empty is an E marker written in front of
                        // the first usable event, and it is skipped when IsEasyDiff holds for that
                        // event.
                        if (!EventNewClass.IsEasyDiff(eventBase.Code))
                        {
                            EventComment comment = new EventComment();
                            comment.Content = "ORG-E-T | ";
                            comment.IsFold = eventBase.IsFold;
                            comment.Indent = indent;
                            comment.FoldIndent = eventBase.FoldIndent;
                            resultList.Add(comment);
                        }
                        minArray = new int[4];
                    }
                    // In this branch, DiffItem and DiffVit always get an E marker in front of
                    // them, even in the middle of a segment, and the counters are reset.
                    if (eventBase.Code == EventID.DiffItem || eventBase.Code == EventID.DiffVit)
                    {
                        EventComment comment = new EventComment();
                        comment.Content = "ORG-E-T | ";
                        comment.IsFold = eventBase.IsFold;
                        comment.Indent = indent;
                        comment.FoldIndent = eventBase.FoldIndent;
                        resultList.Add(comment);
                        minArray = new int[4];
                    }
                }
                // Combin sets the flag before the check below and EndCombin clears it before the
                // check. So Combin and every event up to EndCombin are forced to -1, while
                // EndCombin itself keeps its normal classification.
                if (eventBase.Code == EventID.Combin)
                {
                    isCombin = true;
                }
                if (eventBase.Code == EventID.EndCombin)
                {
                    isCombin = false;
                }
                if (isCombin)
                {
                    curCode = -1;
                }
                // A 0 classification opens a segment: the per-kind picture flags and counters are
                // reset, and an E marker is written unless IsEasyDiff holds. Comment events are
                // left to the next block.
                if (curCode == 0 && eventBase.Code != EventID.Comment)
                {
                    firstXS = firstYd = firstX = false;
                    if (!EventNewClass.IsEasyDiff(eventBase.Code))
                    {
                        EventComment comment = new EventComment();
                        comment.Content = "ORG-E-T | ";
                        comment.IsFold = eventBase.IsFold;
                        comment.Indent = indent;
                        comment.FoldIndent = eventBase.FoldIndent;
                        resultList.Add(comment);
                    }
                    minArray = new int[4];
                }
                // Apart from DiffItem and DiffVit, an N marker goes in front of the first unusable
                // event that follows a usable one, and in front of every Comment.
                if (eventBase.Code != EventID.DiffItem && eventBase.Code != EventID.DiffVit)
                {
                    if (curCode == -1 && lastCode != -1 || eventBase.Code == EventID.Comment)
                    {
                        EventComment comment = new EventComment();
                        comment.Content = "ORG-N-T | ";
                        comment.Indent = indent;
                        comment.IsFold = eventBase.IsFold;
                        comment.FoldIndent = eventBase.FoldIndent;
                        // When the previous result is already an N marker at the same indent, the
                        // loop moves straight to the next event and skips every step below for
                        // this one.
                        if (resultList.Count > 0 && resultList[resultList.Count - 1].Code == EventID.Comment && resultList[resultList.Count - 1].Indent == indent && (resultList[resultList.Count - 1] as EventComment).Content.Equals(comment.Content))
                        {
                            continue;
                        }
                        resultList.Add(comment);
                        minArray = new int[4];
                    }
                }
                resultList.Add(eventBase);
                // A Comment is recorded as 9999, so no following code can rise above it, and the
                // next usable event goes through the start-over test.
                if (eventBase.Code == EventID.Comment)
                {
                    code = 9999;
                }
                // lastCode takes this pass's classification, except that an accepted picture or
                // wait event outside a Combin block sets it to 13. That stops the next picture
                // event from being split off by the first test. curCode then holds the raw code
                // for the next comparison.
                lastCode = curCode;
                if (code == 13 && !isCombin)
                {
                    lastCode = 13;
                }
                curCode = code;
            }
            return resultList;
        }

        /// <summary>
        /// Collects the hashtable's values by inserting each one at the front, so the list comes
        /// out in the reverse of the hashtable's enumeration order. Hashtable order follows the
        /// keys' hash buckets, not insertion order.
        /// </summary>
        public List<EventID> BackHash(Hashtable hash)
        {
            List<EventID> tempList = new List<EventID>();
            foreach (DictionaryEntry entry in hash)
            {
                tempList.Insert(0, (EventID)entry.Value);
            }
            return tempList;
        }

        /// <summary>
        /// Classifies one event for MakerModeEasy. A non-picture event returns its index in l, or
        /// -1 when it is absent. Show, move, clear and wait events return 13 when they fit the
        /// current segment, 0 when they force a new one, and -1 when they cannot be shown in an
        /// easy row. n counts the events in the current run of one picture kind, and upe is the
        /// preceding event.
        /// </summary>
        public int MakerToCode(EventBase ec, List<EventID> l, ref int n, EventBase upe)
        {
            if (ec.Code != EventID.ShowPicFormat && ec.Code != EventID.MovePic && ec.Code != EventID.Wait && ec.Code != EventID.ClearPicFormat)
            {
                // Repeated text is classified as ordinary text, so both get the same index.
                if (ec.Code == EventID.RepeatPlainTextFormat)
                {
                    return l.IndexOf(EventID.PlainTextFormat);
                }
                // CustomUI is accepted for the favourability entry's index, for the attitude
                // entry's index (one position higher), and for a first parameter of 10010. Any
                // other parameter returns -1.
                if (ec.Code == EventID.CustomUI)
                {
                    if (ec.Parameter[0] == GetFavourIndex().ToString())
                    {
                        return l.IndexOf(ec.Code);
                    }
                    if (ec.Parameter[0] == GetAttIndex().ToString())
                    {
                        if (l != null)
                        {
                            return l.IndexOf(ec.Code) + 1;
                        }
                    }
                    else
                    {
                        if (ec.Parameter[0] == "10010")
                        {
                            return l.IndexOf(ec.Code);
                        }
                        return -1;
                    }
                }
                return l.IndexOf(ec.Code);
            }
            // ShowPicFormat, MovePic and ClearPicFormat all follow one pattern. A valid event
            // whose id repeats the previous one returns 0. A new run of that kind raises the
            // kind's counter and resets n. Going past the run length or the counter cap returns 0;
            // otherwise the result is 13.
            if (ec.Code == EventID.ShowPicFormat)
            {
                // The first show event of a segment clears tempID, so NumBack accepts any id for
                // it.
                if (!firstXS)
                {
                    firstXS = true;
                    tempID = -1;
                }
                if (IsCanPic(ec))
                {
                    // Two consecutive show events on the same picture id split the segment here.
                    if (!NumBack(ec))
                    {
                        return 0;
                    }
                    // A run starts when the preceding event is of another kind. For example, three
                    // show events in a row with different ids give n = 1, 2 and 3 and return 13; a
                    // fourth gives n = 4 > 3 and returns 0.
                    if (upe.Code != EventID.ShowPicFormat)
                    {
                        minArray[1]++;
                        n = 0;
                    }
                    n = n + 1;
                    // maxArray[1] is 2, so the third show run in a segment raises minArray[1] to 3
                    // and returns 0.
                    if (n > 3 || minArray[1] > maxArray[1])
                    {
                        return 0;
                    }
                    // Clearing firstYd makes the next MovePic reset tempID before it is compared.
                    firstYd = false;
                    return 13;
                }
                // A show event that fails IsCanPic is unusable in an easy row.
                return -1;
            }
            if (ec.Code == EventID.MovePic)
            {
                if (!firstYd)
                {
                    firstYd = true;
                    tempID = -1;
                }
                if (IsCanPic(ec))
                {
                    if (!NumBack(ec))
                    {
                        return 0;
                    }
                    if (upe.Code != EventID.MovePic)
                    {
                        // Move runs also hold at most three events, and with maxArray[0] = 4 a
                        // segment holds at most four move runs.
                        minArray[0]++;
                        n = 0;
                    }
                    n = n + 1;
                    if (n > 3 || minArray[0] > maxArray[0])
                    {
                        return 0;
                    }
                    return 13;
                }
                return -1;
            }
            if (ec.Code == EventID.ClearPicFormat)
            {
                if (!firstX)
                {
                    firstX = true;
                    tempID = -1;
                }
                if (IsCanPic(ec))
                {
                    if (!NumBack(ec))
                    {
                        return 0;
                    }
                    if (upe.Code != EventID.ClearPicFormat)
                    {
                        minArray[3]++;
                        n = 0;
                    }
                    n = n + 1;
                    // Clear runs may hold up to six events, and a segment at most two clear runs
                    // (maxArray[3] = 2).
                    if (n > 6 || minArray[3] > maxArray[3])
                    {
                        return 0;
                    }
                    return 13;
                }
                return -1;
            }
            // While no move run has been counted in the segment, a Wait returns 2. After one has
            // been counted, each Wait raises minArray[2], and the sixth returns 0 because the cap
            // is 5.
            if (ec.Code == EventID.Wait)
            {
                if (minArray[0] == 0)
                {
                    return 2;
                }
                minArray[2]++;
                if (minArray[2] > maxArray[2])
                {
                    return 0;
                }
                return 13;
            }
            return 0;
        }

        /// <summary>
        /// Index of the first custom UI entry of Favorability type, or -1 when there is none.
        /// MakerToCode compares it, as a string, with a CustomUI event's first parameter.
        /// </summary>
        private int GetFavourIndex()
        {
            int index = -1;
            List<MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData> cList = GlobalTempVar.Pdata.System.CUIList;
            for (int cI = 0; cI < cList.Count; cI++)
            {
                if (cList[cI].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Favorability)
                {
                    index = cI;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Same search as GetFavourIndex, for the first Attitude entry.
        /// </summary>
        private int GetAttIndex()
        {
            int index = -1;
            List<MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData> cList = GlobalTempVar.Pdata.System.CUIList;
            for (int cI = 0; cI < cList.Count; cI++)
            {
                if (cList[cI].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Attitude)
                {
                    index = cI;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns false only when the event's first parameter equals the id recorded by the
        /// previous call; in every other case it records the id and returns true. For example, ids
        /// 3 then 3 give true then false, and ids 3 then 4 give true, true.
        /// </summary>
        public bool NumBack(EventBase ec)
        {
            if (tempID == -1)
            {
                tempID = Convert.ToInt32(ec.Parameter[0]);
                return true;
            }
            if (tempID == Convert.ToInt32(ec.Parameter[0]))
            {
                return false;
            }
            tempID = Convert.ToInt32(ec.Parameter[0]);
            return true;
        }

        /// <summary>
        /// Show and move events pass when their first parameter is one of 1 to 5 or 23 and
        /// parameters 5 and 6 both parse as integers of 0 or more. Clear events only need the id
        /// test, and every other code returns false.
        /// </summary>
        public bool IsCanPic(EventBase ec)
        {
            if (ec.Code == EventID.ShowPicFormat || ec.Code == EventID.MovePic)
            {
                bool hasZoomX = false;
                bool hasZoomY = false;
                int zoomX;
                if (!string.IsNullOrEmpty(ec.Parameter[5]) && int.TryParse(ec.Parameter[5], out zoomX) && zoomX >= 0)
                {
                    hasZoomX = true;
                }
                int zoomY;
                if (!string.IsNullOrEmpty(ec.Parameter[6]) && int.TryParse(ec.Parameter[6], out zoomY) && zoomY >= 0)
                {
                    hasZoomY = true;
                }
                return (ec.Parameter[0] == "1" || ec.Parameter[0] == "2" || ec.Parameter[0] == "3" || ec.Parameter[0] == "4" || ec.Parameter[0] == "5" || ec.Parameter[0] == "23") && hasZoomX && hasZoomY;
            }
            return ec.Code == EventID.ClearPicFormat && (ec.Parameter[0] == "1" || ec.Parameter[0] == "2" || ec.Parameter[0] == "3" || ec.Parameter[0] == "4" || ec.Parameter[0] == "5" || ec.Parameter[0] == "23");
        }

        #endregion

        #region 提示信息

        /// <summary>
        /// Resets only the IsSelected flags; easyList.SelectedItems is left as it is.
        /// </summary>
        private void ClearSelected()
        {
            for (int i = 0; i < _EasyList.Count; i++)
            {
                if (_EasyList[i].IsSelected)
                {
                    _EasyList[i].IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Tip handlers: each one clears every row's flag, marks the clicked row, and shows one of
        /// that row's strings in tipControl next to the sender. The Button and Label variants
        /// differ only in how they cast the sender.
        /// </summary>
        private void PicMusicBtn_Click(object sender, EventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Button)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.PicMusicStr;
            tipControl.Show((Button)sender, tip);
        }

        private void GameProcessBtn_Click(object sender, EventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Button)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.GameProcessStr;
            tipControl.Show((Button)sender, tip);
        }

        private void PicEffectBtn_Click(object sender, EventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Button)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.PicEffectStr;
            tipControl.Show((Button)sender, tip);
        }

        /// <summary>
        /// Shows PicMusicStr, the same text that PicMusicBtn_Click shows.
        /// </summary>
        private void btnName_Click(object sender, RoutedEventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Button)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.PicMusicStr;
            tipControl.Show((Button)sender, tip);
        }

        /// <summary>
        /// Label variants for mouse-down; the sender must be a Label, or the cast throws.
        /// </summary>
        private void PicMusicBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Label)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.PicMusicStr;
            tipControl.Show((Label)sender, tip);
        }

        private void PicEffectBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Label)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.PicEffectStr;
            tipControl.Show((Label)sender, tip);
        }

        private void GameProcessBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClearSelected();
            EasyItem item = ((Label)sender).Tag as EasyItem;
            item.IsSelected = true;
            string tip = item.GameProcessStr;
            tipControl.Show((Label)sender, tip);
        }

        /// <summary>
        /// Any mouse leave hides the shared tip, whichever tip was showing.
        /// </summary>
        private void PicMusicBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            tipControl.Hide();
        }

        /// <summary>
        /// Handling the event keeps the context menu closed when nothing is selected or the
        /// selected row has CanUse false.
        /// </summary>
        private void easyList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (easyList.SelectedItem == null || !((EasyItem)easyList.SelectedItem).CanUse)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The SelectedItems collection is passed to ScrollIntoView as the item. Marking the
        /// preview focus event handled stops the focus change from going ahead.
        /// </summary>
        private void easyList_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            easyList.ScrollIntoView(easyList.SelectedItems);
            e.Handled = true;
        }

        #endregion

        #region 选择与折叠

        /// <summary>
        /// Looks at every slot of every row for an event equal to eb. For each row that has one, it
        /// clears the flags, selects the row (through its matching end when the row is a branch
        /// head) and scrolls to it. The break leaves only the inner loop, so later rows that also
        /// hold eb are processed too.
        /// </summary>
        public void SetSelectByEvent(EventBase eb)
        {
            if (EasyList != null && EasyList.Count > 0)
            {
                for (int i = 0; i < EasyList.Count; i++)
                {
                    if (EasyList[i].EventList != null && EasyList[i].EventList.Length != 0)
                    {
                        for (int j = 0; j < EasyList[i].EventList.Length; j++)
                        {
                            if (EasyList[i].EventList[j] != null && EasyList[i].EventList[j].Equals(eb))
                            {
                                ClearSelected();
                                SelectItems(i, EasyList[i]);
                                easyList.ScrollIntoView(EasyList[i]);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles folding for a branch head. Rows whose slot-1 event is not a button, text, DIA or
        /// DIA Ex2 head, or an If head, are ignored.
        /// </summary>
        private void FoldImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EasyItem easyItem = _EasyList[easyList.SelectedIndex];
            if (easyItem.EventList[1].Code != EventID.CreateButtonFormat && easyItem.EventList[1].Code != EventID.CreateDifferenceFormat && easyItem.EventList[1].Code != EventID.CreateDIAFormat && easyItem.EventList[1].Code != EventID.CreateDIAFormatEx2 && easyItem.EventList[1].Code != EventID.IfFormat)
            {
                return;
            }
            // SelectItems marks the head and every row down to its matching end. Those marked rows
            // are the block that gets folded or unfolded.
            int index = easyList.SelectedIndex;
            SelectItems(index, easyItem);
            ObservableCollection<EasyItem> easyIList = new ObservableCollection<EasyItem>();
            _EasyList.Where(t => t.IsSelected).ToList().ForEach(t => easyIList.Add(t));
            // The head's IsFold decides the direction: 0 or less folds the block, and a positive
            // value unfolds one level.
            if (easyItem.EventList[1].IsFold <= 0)
            {
                FoldClose(easyIList);
                easyList.Items.Refresh();
                return;
            }
            FoldOpen(easyIList);
            // The rows and the fold icon read the fold counts only when they are shown again.
            easyList.Items.Refresh();
        }

        /// <summary>
        /// Reverses one level of FoldClose on every event in the block, OtherEList included. The
        /// head (i = 0) keeps its FoldIndent, while other rows lose one, going no lower than 0.
        /// IsFold drops by one and stops at 0: a value of 2 becomes 1, and 1 or 0 becomes 0.
        /// </summary>
        private void FoldOpen(ObservableCollection<EasyItem> hiList)
        {
            if (hiList != null && hiList.Count > 0)
            {
                for (int i = 0; i < hiList.Count; i++)
                {
                    for (int j = 0; j < hiList[i].EventList.Length; j++)
                    {
                        if (hiList[i].EventList[j] != null)
                        {
                            // Only rows after the head change FoldIndent, matching FoldClose,
                            // which also leaves the head's FoldIndent alone.
                            if (i > 0)
                            {
                                if (hiList[i].EventList[j].FoldIndent > 1)
                                {
                                    hiList[i].EventList[j].FoldIndent -= 1;
                                }
                                else
                                {
                                    hiList[i].EventList[j].FoldIndent = 0;
                                }
                            }
                            if (hiList[i].EventList[j].IsFold <= 1)
                            {
                                hiList[i].EventList[j].IsFold = 0;
                            }
                            else
                            {
                                hiList[i].EventList[j].IsFold -= 1;
                            }
                        }
                    }
                    if (hiList[i].OtherEList != null)
                    {
                        for (int k = 0; k < hiList[i].OtherEList.Count; k++)
                        {
                            if (hiList[i].OtherEList[k] != null)
                            {
                                if (i > 0)
                                {
                                    if (hiList[i].OtherEList[k].FoldIndent > 1)
                                    {
                                        hiList[i].OtherEList[k].FoldIndent -= 1;
                                    }
                                    else
                                    {
                                        hiList[i].OtherEList[k].FoldIndent = 0;
                                    }
                                }
                                if (hiList[i].OtherEList[k].IsFold <= 1)
                                {
                                    hiList[i].OtherEList[k].IsFold = 0;
                                }
                                else
                                {
                                    hiList[i].OtherEList[k].IsFold -= 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one fold level to each event in the block. IsFold goes up on every row, and
        /// FoldIndent goes up on every row except the head.
        /// </summary>
        private void FoldClose(ObservableCollection<EasyItem> hiList)
        {
            if (hiList != null && hiList.Count > 0)
            {
                for (int i = 0; i < hiList.Count; i++)
                {
                    // Rows carrying the add-prompt text and the list's last row are skipped, so
                    // the trailing tool row keeps fold level 0.
                    if (!hiList[i].Text.Equals("> 双击添加新的剧情") && hiList[i] != _EasyList[_EasyList.Count - 1])
                    {
                        for (int j = 0; j < hiList[i].EventList.Length; j++)
                        {
                            if (hiList[i].EventList[j] != null)
                            {
                                if (i > 0)
                                {
                                    hiList[i].EventList[j].FoldIndent += 1;
                                }
                                hiList[i].EventList[j].IsFold += 1;
                            }
                        }
                        if (hiList[i].OtherEList != null)
                        {
                            for (int k = 0; k < hiList[i].OtherEList.Count; k++)
                            {
                                if (hiList[i].OtherEList[k] != null)
                                {
                                    if (i > 0)
                                    {
                                        hiList[i].OtherEList[k].FoldIndent += 1;
                                    }
                                    hiList[i].OtherEList[k].IsFold += 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// isSelecting stays true while this method changes the selection, and
        /// easyList_SelectionChanged returns early while it is set. Branch heads select down to
        /// their matching end through SelectItemsLog, and any other row only gets its IsSelected
        /// flag.
        /// </summary>
        private void SelectItems(int index, EasyItem easyItem)
        {
            isSelecting = true;
            if (easyItem == null)
            {
                isSelecting = false;
                return;
            }
            // Each kind of head is paired with its end code: If and IfEx with EndIF, text branches
            // with EndDIA, and button branches with EndButtonDif.
            if (easyItem.EventList[1].Code == EventID.IfFormat || easyItem.EventList[1].Code == EventID.IfFormatEx)
            {
                SelectItemsLog(index, EventID.EndIF, easyItem.EventList[1].Indent);
            }
            else if (easyItem.EventList[1].Code == EventID.CreateDifferenceFormat || easyItem.EventList[1].Code == EventID.CreateDIAFormat || easyItem.EventList[1].Code == EventID.CreateDIAFormatEx2)
            {
                SelectItemsLog(index, EventID.EndDIA, easyItem.EventList[1].Indent);
            }
            else if (easyItem.EventList[1].Code == EventID.CreateButtonFormat)
            {
                SelectItemsLog(index, EventID.EndButtonDif, easyItem.EventList[1].Indent);
            }
            else
            {
                easyItem.IsSelected = true;
            }
            isSelecting = false;
        }

        /// <summary>
        /// Selects rows from index downward, setting both IsSelected and SelectedItems, and stops
        /// after the first later row whose slot-1 code and indent match. For example, an If at row
        /// 4, indent 0, with rows 5 to 8 inside and EndIF at row 9, indent 0, selects rows 4 to 9.
        /// Without a match, every row to the end is selected.
        /// </summary>
        private void SelectItemsLog(int index, EventID code, int indent)
        {
            bool isEnd = false;
            easyList.SelectedItems.Clear();
            for (int i = index; i < _EasyList.Count; i++)
            {
                _EasyList[i].IsSelected = true;
                easyList.SelectedItems.Add(_EasyList[i]);
                if (!isEnd)
                {
                    // i != index keeps the start row from matching itself. A nested end at a
                    // deeper indent does not match either.
                    isEnd = _EasyList[i].EventList[1].Code == code && _EasyList[i].EventList[1].Indent == indent && i != index;
                }
                if (isEnd)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// index must be a valid position in EasyList.
        /// </summary>
        public void ScrollToSelect(int index)
        {
            easyList.ScrollIntoView(EasyList[index]);
        }

        #endregion

        #region 删除

        /// <summary>
        /// Empties the rows and disables the context menu. Tag still refers to the last flat list.
        /// </summary>
        public void ClearAll()
        {
            _EasyList.Clear();
            easyList.ContextMenu.IsEnabled = false;
        }

        /// <summary>
        /// 删除分歧中默认为0的事件
        /// </summary>
        /// <param name="code">事件号</param>
        /// <param name="style">类型</param>
        /// <param name="canRefresh">删除完成之后，是否刷新 参数只对图片类型事件有效</param>
        public void DelSingleEvent(EventID code, int style = 0, bool canRefresh = true, int index = -1, bool isMore = false)
        {
            // index defaults to the current selection. A negative index, an index past the end, or
            // a row with CanUse false returns with nothing changed.
            index = index == -1 ? easyList.SelectedIndex : index;
            EasyItem easyItem = index >= 0 && index < EasyList.Count ? EasyList[index] : null;
            if (index < 0 || easyItem == null || !easyItem.CanUse)
            {
                return;
            }
            EventBase[] tempEList = easyItem.EventList;
            EventBase eventBase = null;
            int indexText = -1;
            // Deep copy of every saveable event taken before the change. Later edits to the live
            // events do not alter it, and it becomes the before state of the record added at the
            // end.
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = easyList.SelectedIndex;
            // The event to delete is found by its slot. Style 0 looks up the code's slot, CustomUI
            // looks up the slot of that UI entry (59 or 60), and any other style rebuilds a show
            // event from the row's view data for that picture style.
            if (style == 0)
            {
                indexText = GetArrayIndex(code);
                eventBase = tempEList[indexText];
            }
            else if (code == EventID.CustomUI)
            {
                indexText = GetArrayIndex(code, style);
                eventBase = tempEList[indexText];
            }
            else
            {
                eventBase = GetPicEvent(index, style, tempEList[1].Indent);
            }
            // When the view data has no file for that style, a show picture falls back to the
            // event in position [2] of the style's slot table.
            if (eventBase == null && code == EventID.ShowPicFormat && style != 0)
            {
                eventBase = tempEList[GetPicIndexs(style)[2]];
            }
            // Deleting a fade-in or a play puts its counterpart in place: a BGM or BGS fade-out
            // with Time 2, a StopSE or a StopVoice, each at the row's indent. This runs before the
            // null check below, so it takes effect even when no event was found to delete.
            if (code == EventID.FadeInVBGM)
            {
                tempEList[GetArrayIndex(EventID.FadeOutVBGM, 0)] = new EventFadeBGM() { Indent = tempEList[1].Indent, Time = 2 };
                easyItem.EventTabs = GetEventTabs(easyItem.EventList);
            }
            else if (code == EventID.FadeInVBGS)
            {
                tempEList[GetArrayIndex(EventID.FadeOutVBGS, 0)] = new EventFadeBGS() { Indent = tempEList[1].Indent, Time = 2 };
                easyItem.EventTabs = GetEventTabs(easyItem.EventList);
            }
            else if (code == EventID.PlaySE)
            {
                tempEList[GetArrayIndex(EventID.StopSE, 0)] = new EventStopSE() { Indent = tempEList[1].Indent };
                easyItem.EventTabs = GetEventTabs(easyItem.EventList);
            }
            else if (code == EventID.PlayVoice)
            {
                tempEList[GetArrayIndex(EventID.StopVoice, 0)] = new EventStopVoice() { Indent = tempEList[1].Indent };
                easyItem.EventTabs = GetEventTabs(easyItem.EventList);
            }
            if (eventBase == null)
            {
                return;
            }
            // The trailing tool row (code NULL at indent 0) is not edited.
            if ((tempEList[1].Code == EventID.NULL && tempEList[1].Indent == 0))
            {
                return;
            }
            bool isMove = false;
            // A picture deletion clears positions [1] and [2] of that style's table and its view
            // data. UpdateUpDown then passes the change on to the rows that follow.
            if ((eventBase.Code == EventID.ShowPicFormat || eventBase.Code == EventID.MovePic || eventBase.Code == EventID.FadeMovePic) && style != 0)
            {
                isMove = true;
                easyItem.EventList[GetPicIndexs(style)[1]] = null;
                easyItem.EventList[GetPicIndexs(style)[2]] = null;
                easyItem.V_data.RemoveViewDataPic(style);
            }
            else
            {
                // Any other deletion clears the first slot holding the same code. Waits in the
                // picture wait slots are skipped, and for CustomUI every slot except the one found
                // above is skipped.
                for (int j = 0; j < tempEList.Length; j++)
                {
                    if (tempEList[j] == null || tempEList[j].Code != eventBase.Code)
                    {
                        continue;
                    }
                    if (eventBase.Code == EventID.Wait && EventNewClass.ImageWaitIndex(false).Contains(j))
                    {
                        continue;
                    }
                    // Text is replaced with an empty EventDisposeText instead of null, so the text
                    // slot stays filled.
                    if (eventBase.Code == EventID.PlainTextFormat)
                    {
                        easyItem.EventList[j] = new EventDisposeText("", tempEList[1].Indent);
                    }
                    else if (eventBase.Code == EventID.CustomUI)
                    {
                        if (j != indexText)
                        {
                            continue;
                        }
                        easyItem.EventList[j] = null;
                    }
                    else
                    {
                        easyItem.EventList[j] = null;
                    }
                    break;
                }
            }
            // Removing the text also blanks the row's displayed name and text.
            if (code == EventID.PlainTextFormat)
            {
                easyItem.Name = "";
                easyItem.Text = "";
            }
            // Non-picture deletions rebuild the row's tabs. Picture deletions refresh the rows
            // linked to this one instead.
            if (!isMove)
            {
                easyItem.EventTabs = GetEventTabs(easyItem.EventList);
            }
            else
            {
                UpdateUpDown(index, -1, false);
            }
            // If the container for the selected row has been generated, it is made focusable and
            // given focus.
            FrameworkElement element = easyList.ItemContainerGenerator.ContainerFromIndex(easyList.SelectedIndex) as FrameworkElement;
            if (element != null)
            {
                element.Focusable = true;
                element.Focus();
            }
            // When isMore is true, the Tag list, the map info and the record are left untouched,
            // and only the unsaved mark below is set.
            if (!isMore)
            {
                this.DataToTag();
                EventNewClass.UpdateMapInfo();
                int tempE = easyList.SelectedIndex;
                List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                // The record pairs the before and after copies with the selected index from before
                // and after the change.
                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
            }
            ProjectClass.SetUnSaveText();

        }

        #endregion

        #region 基本方法

        /// <summary>
        /// 自动刷新上下连接
        /// </summary>
        /// <param name="index">ID</param>
        /// <param name="picId">图片ID</param>
        /// <param name="isFirstNull">true表示自动添加第一次WAIT</param>
        public void UpdateUpDown(int index, int picId = -1, bool isFirstNull = false)
        {
            // A negative index returns at once.
            if (index < 0)
            {
                return;
            }
            EasyItem easyItem = _EasyList[index];
            // A row with DrawUp links to the row GetBeforeIndex returns, or to null when that is
            // -1.
            int backIndex = GetBeforeIndex(index);
            EasyItem preEasyItem = backIndex >= 0 ? _EasyList[backIndex] : null;
            if (easyItem.DrawUp)
            {
                easyItem.PreItem = preEasyItem;
            }
            // Only comment rows, branch heads, or calls with isFirstNull go on to pass view data
            // along; any other row stops here after the link update.
            if (easyItem.EventList[1].Code != EventID.Comment && !isFirstNull && !EventNewClass.IsEasyDiffStart(easyItem.EventList[1].Code))
            {
                return;
            }
            EventBase[] eventList = easyItem.EventList;
            // For a non-comment row the source becomes its predecessor. A comment row first
            // rebuilds its own view data from the predecessor's (ToCData) or, when it has no
            // predecessor, from nothing (ToCdFirst).
            if (easyItem.EventList[1].Code != EventID.Comment)
            {
                easyItem = preEasyItem;
            }
            else
            {
                if (preEasyItem != null)
                {
                    ViewData.ToCData(easyItem.V_data, preEasyItem.V_data, picId, ref eventList);
                }
                else
                {
                    ViewData.ToCdFirst(easyItem.V_data, ref eventList, picId);
                }
            }
            if (easyItem != null)
            {
                // Each row that GetNextIndexs lists after this one rebuilds its view data from the
                // source row, using the same picId.
                List<int> nextList = GetNextIndexs(index);
                for (int i = 0; i < nextList.Count; i++)
                {
                    EasyItem nextEasyItem = _EasyList[nextList[i]];
                    EventBase[] tempNextList = nextEasyItem.EventList;
                    ViewData.ToCData(nextEasyItem.V_data, easyItem.V_data, picId, ref tempNextList);
                }
            }
            // Usable comment rows are then renumbered in list order as the E marker plus a
            // three-digit count, so the third comment row reads ORG-E-T | 003. Unusable comment
            // rows are counted but keep their text.
            if (index >= 0)
            {
                int tempComment = 0;
                for (int j = 0; j < _EasyList.Count; j++)
                {
                    EasyItem ej = _EasyList[j];
                    if (ej.EventList[1].Code == EventID.Comment)
                    {
                        tempComment++;
                        if (ej.CanUse && ej.EventList[1] is EventComment)
                        {
                            (ej.EventList[1] as EventComment).Content = "ORG-E-T | " + string.Format("{0:D3}", tempComment);
                        }
                    }
                }
            }
        }
        #endregion

        #region 动态计算

        /// <summary>
        /// 得到上一个刷新图片事件的索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns>如果返回-1，表示上一个索引无用</returns>
        public int GetBeforeIndex(int index)
        {
            // Row 0 has no predecessor.
            if (index <= 0)
            {
                return -1;
            }
            int deep = 0;
            // If the row above is a branch head that directly follows a branch end at the same
            // indent, the link is cut and -1 is returned.
            if (index - 1 >= 0 && _EasyList[index - 1] != null)
            {
                if (EventNewClass.IsEasyDiffStart(_EasyList[index - 1].EventList[1].Code))
                {
                    deep = _EasyList[index - 1].EventList[1].Indent;
                    if (index - 2 >= 0 && _EasyList[index - 2] != null)
                    {
                        if (EventNewClass.IsDiffEnd(_EasyList[index - 2].EventList[1].Code) && _EasyList[index - 2].EventList[1].Indent == deep)
                        {
                            return -1;
                        }
                    }
                }
            }
            // The same cut applies when the row two above is a branch head, the row above is a
            // diff item, and a branch end at the head's indent sits right before the head.
            if (index - 2 >= 0 && _EasyList[index - 2].EventList != null)
            {
                if (EventNewClass.IsEasyDiffStart(_EasyList[index - 2].EventList[1].Code) && EventNewClass.IsDiffItemE(_EasyList[index - 1].EventList[1].Code))
                {
                    deep = _EasyList[index - 2].EventList[1].Indent;
                    if (index - 3 >= 0 && _EasyList[index - 3].EventList != null)
                    {
                        if (EventNewClass.IsDiffEnd(_EasyList[index - 3].EventList[1].Code) && _EasyList[index - 3].EventList[1].Indent == deep)
                        {
                            return -1;
                        }
                    }
                }
            }
            EasyItem easyItem = _EasyList[index];
            int index1 = -1;
            EasyItem pri_eez_item = _EasyList[index - 1];
            if (easyItem == null)
            {
                return -1;
            }
            // After a branch end, the walk goes up to the nearest row at this row's indent that is
            // not an EndDifChose. It deepens by 1 for an If head or by 2 for a text or button
            // head, and GetDiffFirstLast then finds the last content row inside that branch.
            if (pri_eez_item != null && pri_eez_item.CanUse && pri_eez_item.EventList[1] != null && EventNewClass.IsDiffEnd(pri_eez_item.EventList[1].Code))
            {
                int tempDeep = easyItem.EventList[1].Indent;
                for (int i2 = index - 2; i2 >= 0; i2--)
                {
                    EventBase eBase = _EasyList[i2].EventList[1];
                    if (eBase.Code != EventID.EndDifChose && eBase.Indent == tempDeep)
                    {
                        if (eBase.Code == EventID.IfFormat || eBase.Code == EventID.IfFormatEx)
                        {
                            tempDeep++;
                        }
                        else if (eBase.Code == EventID.CreateButtonFormat || eBase.Code == EventID.CreateDifferenceFormat || eBase.Code == EventID.CreateDIAFormat || eBase.Code == EventID.CreateDIAFormatEx2)
                        {
                            tempDeep = tempDeep + 2;
                        }
                        return GetDiffFirstLast(i2, tempDeep);
                    }
                }
            }
            else if (easyItem.EventList[1].Indent > 0 && EventNewClass.IsDiffFirst(index, _EasyList))
            {
                // For the first row inside a branch body, the nearest comment above whose indent
                // is at most the body's base indent is taken. The base is this row's indent minus
                // 1 after an If-type row and minus 2 otherwise; for example, indent 3 after a text
                // choice compares against 1.
                for (int i = index - 2; i >= 0; i--)
                {
                    EasyItem eList_i = _EasyList[i];
                    if (eList_i != null && eList_i.CanUse && eList_i.EventList[1] != null && eList_i.EventList[1].Code == EventID.Comment)
                    {
                        if (eList_i.EventList[1].Indent <= GetCompareIndent(_EasyList[index - 1].EventList[1].Code, easyItem.EventList[1].Indent, -1))
                        {
                            index1 = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Otherwise the nearest comment above at exactly the same indent is the
                // predecessor, and -1 is returned when there is none.
                for (int i2 = index - 1; i2 >= 0; i2--)
                {
                    EasyItem eList_i = _EasyList[i2];
                    if (eList_i != null && eList_i.EventList != null)
                    {
                        if (eList_i.EventList[1].Code == EventID.Comment && eList_i.EventList[1].Indent == easyItem.EventList[1].Indent)
                        {
                            index1 = i2;
                            break;
                        }
                    }
                }
            }
            return index1;
        }

        /// <summary>
        /// 获得分歧选择项事件
        /// </summary>
        /// <param name="startIndex">开始索引</param>
        /// <param name="deep">缩进</param>
        /// <returns></returns>
        private int GetDiffFirstLast(int startIndex, int deep)
        {
            // Scans down from startIndex for the tool row (code NULL) at indent deep. If the row
            // before it is not a branch end, that row is the last content row. If it is an end,
            // the nested head at depth deep is found and the search recurses with deep raised by 1
            // or 2. The result is -1 when no such tool row or nested head is found.
            int tempIndex = -1;
            for (int tempI = startIndex; tempI < _EasyList.Count; tempI++)
            {
                EventBase tempEvent = _EasyList[tempI].EventList == null ? null : _EasyList[tempI].EventList[1];
                if (tempEvent != null && tempEvent.Indent == deep && tempEvent.Code == EventID.NULL)
                {
                    // The row just before the tool row is the body's last content row unless it
                    // closes a nested branch.
                    if (!EventNewClass.IsDiffEnd(_EasyList[tempI - 1].EventList[1].Code))
                    {
                        return tempI - 1;
                    }
                    else
                    {
                        // The walk goes back up, staying above startIndex, to the nested head
                        // whose end came right before the tool row.
                        for (int tempJ = tempI - 2; tempJ > startIndex; tempJ--)
                        {
                            EventBase tempEventJ = _EasyList[tempJ].EventList[1];
                            if (EventNewClass.IsEasyDiffStart(tempEventJ.Code) && tempEventJ.Indent == deep)
                            {
                                if (tempEventJ.Code == EventID.IfFormat || tempEventJ.Code == EventID.IfFormatEx)
                                {
                                    //缩进+1
                                    deep++;
                                }
                                else if (tempEventJ.Code == EventID.CreateButtonFormat || tempEventJ.Code == EventID.CreateDifferenceFormat || tempEventJ.Code == EventID.CreateDIAFormat || tempEventJ.Code == EventID.CreateDIAFormatEx2)
                                {
                                    //缩进+2
                                    deep += 2;
                                }
                                return GetDiffFirstLast(tempJ, deep);
                            }
                        }
                        break;
                    }
                }
            }
            return tempIndex;
        }

        /// <summary>
        /// Shifts indent by isPlus for If, IfEx and EndDifChose, and by twice isPlus for any other
        /// code. For example, indent 2 with isPlus -1 gives 1 after an If and 0 otherwise.
        /// </summary>
        private int GetCompareIndent(EventID code, int indent, int isPlus)
        {
            switch (code)
            {
                case EventID.IfFormat:
                case EventID.IfFormatEx:
                case EventID.EndDifChose:
                    return indent + isPlus;
                default:
                    return indent + 2 * isPlus;
            }
        }

        /// <summary>
        /// Lists the rows whose picture state follows from row index: the next comment at the same
        /// indent, the first comment of each branch body that starts below, and in some cases the
        /// comment after an enclosing If's end. Any exception returns an empty list.
        /// </summary>
        public List<int> GetNextIndexs(int index)
        {
            try
            {
                // An index at or past the end returns an empty list. The next line reads row index
                // + 1, so for the last row the read throws and the catch returns an empty list.
                if (index >= _EasyList.Count)
                {
                    return new List<int>();
                }
                bool isDiff = false;
                bool isIFE = false;
                int isIFIndent = 0;
                EventBase curEventBase = _EasyList[index].EventList[1];
                List<int> tempIndexs = new List<int>();
                //先找isIF
                if (_EasyList[index + 1].EventList[1].Code == EventID.NULL)
                {
                    // When the next row is a tool row, the walk goes up. Finding an IfFormat, or a
                    // branch head two indents shallower directly above a row one indent shallower,
                    // sets isIFE and records that head's indent. Reaching the row one indent
                    // shallower ends the walk either way.
                    for (int i = index - 1; i >= 0; i--)
                    {
                        EventBase tempEventBase = _EasyList[i].EventList[1];
                        if (tempEventBase.Code == EventID.IfFormat)
                        {
                            isIFIndent = tempEventBase.Indent;
                            isIFE = true;
                            break;
                        }
                        else if (tempEventBase.Indent + 1 == curEventBase.Indent)
                        {
                            if (i - 1 >= 0)
                            {
                                EventBase aEventBase = _EasyList[i - 1].EventList[1];
                                if (aEventBase.Indent + 2 == curEventBase.Indent)
                                {
                                    if (EventNewClass.IsEasyDiffStart(aEventBase.Code))
                                    {
                                        isIFIndent = aEventBase.Indent;
                                        isIFE = true;
                                    }
                                    break;
                                }
                                break;
                            }
                            break;
                        }
                    }
                }
                // The forward scan stops before the last row and only looks at rows within two
                // indents of index. Deeper rows are passed over without any action.
                for (int i = index + 1; i < _EasyList.Count - 1; i++)
                {
                    EventBase item_i = _EasyList[i].EventList[1];
                    if (item_i.Indent <= curEventBase.Indent + 2)
                    {
                        int backIndent = GetCompareIndent(_EasyList[i - 1].EventList[1].Code, curEventBase.Indent, 1);
                        // A comment that is the first row of a branch body, at the body's indent
                        // as GetCompareIndent gives it, is collected.
                        if (EventNewClass.IsDiffFirst(i, _EasyList) && item_i.Code == EventID.Comment && item_i.Indent == backIndent)
                        {
                            tempIndexs.Add(i);
                            isDiff = true;
                        }
                        // If the row right after index is a comment at the same indent, it is
                        // collected and the scan ends.
                        if (i == index + 1 && item_i.Indent == curEventBase.Indent && item_i.Code == EventID.Comment)
                        {
                            if (isDiff)
                            {
                                break;
                            }
                            else
                            {
                                tempIndexs.Add(i);
                                break;
                            }
                        }
                        // A branch end at index's own indent ends the scan.
                        if (EventNewClass.IsDiffEnd(item_i.Code) && item_i.Indent == curEventBase.Indent)
                        {
                            break;
                        }
                    }
                }
                // With isIFE set, the comment right after the first branch end at the recorded
                // head indent is added too. Nothing is added when that end is the last row or is
                // followed by a non-comment.
                if (isIFE)
                {
                    for (int i = index + 1; i < _EasyList.Count; i++)
                    {
                        EventBase item_i = _EasyList[i].EventList[1];
                        if (item_i.Indent == isIFIndent && EventNewClass.IsDiffEnd(item_i.Code))
                        {
                            if (i + 1 >= _EasyList.Count)
                            {
                                break;
                            }
                            item_i = _EasyList[i + 1].EventList[1];
                            if (item_i.Code != EventID.Comment)
                            {
                                break;
                            }
                            tempIndexs.Add(i + 1);
                            break;
                        }
                    }
                }
                return tempIndexs;
            }
            catch (Exception)
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// 得到图片类型对应的事件位置数组
        /// </summary>
        /// <param name="style">图片类型</param>
        /// <returns>null表示没有查找到</returns>
        private int[] GetPicIndexs(int style)
        {
            // Style 23 uses entry 5. Styles 1 to Count - 1 use entry style - 1, so style 3 reads
            // hashImageIndex[2].
            if (style == 23)
            {
                return hashImageIndex[5];
            }
            if (style <= 0 || style >= hashImageIndex.Count)
            {
                return null;
            }
            return hashImageIndex[style - 1];
        }

        public List<EventTab> GetEventTabs(EventBase[] eventBase)
        {
            // Builds the tab labels for a comment row. An empty array gives no tabs, and so does a
            // row whose slot 1 holds a non-comment event.
            List<EventTab> tempList = new List<EventTab>();
            if (eventBase.Length == 0)
            {
                return tempList;
            }
            if (eventBase[1] != null && eventBase[1].Code != EventID.Comment)
            {
                return tempList;
            }
            List<EventBase> aa = new List<EventBase>();
            for (int i = 0; i < eventBase.Length; i++)
            {
                if (eventBase[i] != null)
                {
                    // Text, picture events, comments, NULL and easy diff events are left out; they
                    // show elsewhere in the row.
                    if (eventBase[i].Code != EventID.NULL
                        && eventBase[i].Code != EventID.PlainTextFormat
                        && eventBase[i].Code != EventID.Comment && !EventNewClass.IsEasyDiff(eventBase[i].Code)
                        && eventBase[i].Code != EventID.RepeatPlainTextFormat && eventBase[i].Code != EventID.ShowPicFormat && eventBase[i].Code != EventID.DisposePic && eventBase[i].Code != EventID.MovePic && eventBase[i].Code != EventID.ClearPicFormat && eventBase[i].Code != EventID.RepeatUnDispose && eventBase[i].Code != EventID.FadeMovePic)
                    {
                        // GetArrayIndex gives Wait only slot 2 (or -1), so only a wait in that
                        // slot becomes a tab.
                        if (eventBase[i].Code != EventID.Wait || GetArrayIndex(EventID.Wait) == i)
                        {
                            tempList.Add(EventNewClass.GetEventFormatStr(eventBase[i]));
                        }
                    }
                }
            }
            return tempList;
        }

        public EventBase GetPicEvent(int index, int style, int indent)
        {
            // Builds a show-picture event for one style from the row's view data, or returns null
            // when that style has no file.
            P_Item picItem = _EasyList[index].V_data.getViewDataPic(style);
            if (picItem.file_name == "")
            {
                return null;
            }
            EventPicShow pic = new EventPicShow();
            pic.Indent = indent;
            pic.PicId = style;
            pic.PicPath = picItem.file_name;
            pic.IsAssigned = false;
            pic.X = picItem.x;
            pic.Y = picItem.y;
            pic.ZoomX = picItem.zoomx;
            pic.ZoomY = picItem.zoomy;
            pic.Opacity = picItem.opacity;
            pic.IsMirror = picItem.mirror;
            pic.Description = "";

            pic.IsPublicwebdisk = EventNewClass.GetResourceFrom(picItem.file_name) == "2";
            // A stored easyCombinPar overrides the view item's values only when it has exactly 14
            // comma-separated fields. Fields 2 to 5 give X, Y, ZoomX and ZoomY, and field 6 gives
            // opacity, and an empty field keeps the view item's value.
            if (!string.IsNullOrEmpty(picItem.easyCombinPar))
            {
                pic.EasyCombinPar = picItem.easyCombinPar;
                string[] tempParameter = !string.IsNullOrEmpty(picItem.easyCombinPar) ? picItem.easyCombinPar.Split(',') : null;
                pic.X = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[2]) ? picItem.x : Convert.ToInt32(tempParameter[2]);
                pic.Y = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[3]) ? picItem.y : Convert.ToInt32(tempParameter[3]);
                pic.ZoomX = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[4]) ? picItem.zoomx : Convert.ToInt32(tempParameter[4]);
                pic.ZoomY = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[5]) ? picItem.zoomy : Convert.ToInt32(tempParameter[5]);
                // When fade is set, opacity comes from field 6, or 0 when that field is empty or
                // the string does not qualify. Without fade, the view item's opacity is kept.
                pic.Opacity = picItem.fade ? tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[6]) ? 0 : Convert.ToInt32(tempParameter[6]) : picItem.opacity;
            }
            else
            {
                //淡出普通图片获取上一个淡出普通图片的属性
                pic.EasyCombinPar = GetEasyCombinParByEvent(index, style, picItem.fade);
                // The composed string's fields override the values set above in the same way, with
                // an empty field keeping the current value.
                string[] tempParameter = !string.IsNullOrEmpty(pic.EasyCombinPar) ? pic.EasyCombinPar.Split(',') : null;
                pic.X = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[2]) ? pic.X : Convert.ToInt32(tempParameter[2]);
                pic.Y = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[3]) ? pic.Y : Convert.ToInt32(tempParameter[3]);
                pic.ZoomX = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[4]) ? pic.ZoomX : Convert.ToInt32(tempParameter[4]);
                pic.ZoomY = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[5]) ? pic.ZoomY : Convert.ToInt32(tempParameter[5]);
                pic.Opacity = tempParameter == null || tempParameter.Length != 14 || string.IsNullOrEmpty(tempParameter[6]) ? pic.Opacity : Convert.ToInt32(tempParameter[6]);

            }
            return pic;
        }

        public EventBase GetPicMoveEvent(int index, int style, int indent)
        {
            // Only styles 3, 5 and 4 have move slots (34, 35 and 36). The result is a new
            // EventMovePic at the given indent, with PicId set to style and the other properties
            // copied from the stored move. Any other style, or an empty slot, returns null.
            EasyItem ei = _EasyList[index];
            EventMovePic move = null;
            if (style == 3)
            {
                move = ei.EventList[34] as EventMovePic;
            }
            else if (style == 5)
            {
                move = ei.EventList[35] as EventMovePic;
            }
            else if (style == 4)
            {
                move = ei.EventList[36] as EventMovePic;
            }
            if (move == null)
            {
                return null;
            }
            EventMovePic pic = new EventMovePic();
            pic.Indent = indent;
            pic.PicId = style;
            pic.PicPath = move.PicPath;
            pic.IsAssigned = move.IsAssigned;
            pic.X = move.X;
            pic.Y = move.Y;
            pic.ZoomX = move.ZoomX;
            pic.ZoomY = move.ZoomY;
            pic.Opacity = move.Opacity;
            pic.IsMirror = move.IsMirror;
            pic.Description = move.Description;
            return pic;
        }

        #endregion

        #region 转化工具


        /// <summary>
        /// 获得淡出普通图片的参数
        /// </summary>
        private string GetEasyCombinParByEvent(int index, int style, bool isFade)
        {
            // Styles 3, 5 and 4 read their show event from slots 30 to 32 and their move event
            // from slots 34 to 36; any other style leaves both null. The result has 14
            // comma-separated fields: id, path, X, Y, ZoomX, ZoomY and opacity twice over, then a
            // time, then 0 when mirrored or 1 when not.
            StringBuilder back = new StringBuilder();
            EasyItem eItem = _EasyList[index];
            EventPicShow nShow = null;
            EventMovePic nMove = null;
            if (style == 3)
            {
                nShow = eItem.EventList[30] as EventPicShow;
                nMove = eItem.EventList[34] as EventMovePic;
            }
            else if (style == 5)
            {
                nShow = eItem.EventList[31] as EventPicShow;
                nMove = eItem.EventList[35] as EventMovePic;
            }
            else if (style == 4)
            {
                nShow = eItem.EventList[32] as EventPicShow;
                nMove = eItem.EventList[36] as EventMovePic;
            }
            // Without fade, a show event fills both groups with a time of 30, and failing that a
            // move event fills both with its own time. With fade, the show gives the first group
            // and the move the second, or a lone move fills both. Any other combination returns an
            // empty string.
            if (!isFade && nShow != null)
            {
                back.Append(nShow.PicId.ToString() + "," +
                  nShow.PicPath + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  30.ToString() + "," +
                  (nShow.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (!isFade && nMove != null)
            {
                back.Append(nMove.PicId.ToString() + "," +
                  nMove.PicPath + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (isFade && nShow != null && nMove != null)
            {
                back.Append(nShow.PicId.ToString() + "," +
                  nShow.PicPath + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (isFade && nMove != null)
            {
                back.Append(nMove.PicId.ToString() + "," +
                  nMove.PicPath + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            return back.ToString();
        }


        public int GetArrayIndex(EventID code, int stype = 0)
        {
            // A show picture with a style uses that style's show slot.
            if (code == EventID.ShowPicFormat && stype != 0)
            {
                return GetShowPicArrayIndex(stype);
            }
            // CustomUI returns 59 when stype is the favourability entry's index and 60 when it is
            // the attitude entry's index. Any other stype falls through to the general lookup.
            if (code == EventID.CustomUI)
            {
                List<MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData> cList = GlobalTempVar.Pdata.System.CUIList;
                for (int cI = 0; cI < cList.Count; cI++)
                {
                    if (cList[cI].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Favorability && stype == cI)
                    {
                        return 59;
                    }
                    if (cList[cI].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Attitude && stype == cI)
                    {
                        return 60;
                    }
                }
            }
            // ClearPicFormat is looked up under the PlainTextFormat key.
            if (code == EventID.ClearPicFormat)
            {
                code = EventID.PlainTextFormat;
            }
            // The scan runs from the highest key down, so when several slots hold the code the
            // highest one wins. Wait matches only at slot 2. The result is -1 when no slot holds
            // the code.
            for (int i = hashIndex.Count - 1; i >= 0; i--)
            {
                if ((EventID)hashIndex[i] == code)
                {
                    if (code == EventID.Wait && i != 2)
                    {
                        continue;
                    }
                    return i;
                }
            }
            return -1;
        }

        public int GetShowPicArrayIndex(int style)
        {
            // Styles below 0, or 25 and above, return 0; other styles return position [1] of their
            // slot table.
            if (style < 0 || style >= 25)
            {
                return 0;
            }
            return GetPicIndexs(style)[1];
        }

        /// <summary>
        /// 数据转Tag
        /// </summary>
        public void DataToTag()
        {
            // Nothing is written when there is no Tag or when the selected map node is IsHard.
            if (Tag == null)
            {
                return;
            }
            if (TempVar.MainForm.storyControl.GetSelectedMapNode().IsHard)
            {
                return;
            }
            // Clearing and refilling the list held in Tag, rather than replacing it, keeps every
            // holder of that list reference up to date.
            List<EventBase> tempTag = (List<EventBase>)Tag;
            tempTag.Clear();
            tempTag.AddRange(ToTagList());
        }

        public List<EventBase> ToTagList()
        {
            // Usable rows contribute ToTag(true) and unusable rows their OtherEList as it stands.
            // A null from EventNewClass.GetEasy is skipped.
            List<EventBase> tempList = new List<EventBase>();
            for (int i = 0; i < _EasyList.Count; i++)
            {
                EasyItem easyItem = EventNewClass.GetEasy(i, _EasyList);
                if (easyItem != null)
                {
                    if (easyItem.CanUse)
                    {
                        tempList.AddRange(easyItem.ToTag(true));
                    }
                    else
                    {
                        tempList.AddRange(easyItem.OtherEList);
                    }
                }
            }
            return tempList;
        }

        /// <summary>
        /// 刷新游戏画面
        /// </summary>
        public void UpdateMainSence()
        {
            // Gathers the events to preview for the current selection and hands them to the game
            // scene.
            List<EventBase> tempEventList = new List<EventBase>();
            List<int> selIndex = GetSelectIndex();
            // A single selected row, or a selection whose first row is not a branch head, previews
            // only that first row.
            if (selIndex.Count > 0 && (selIndex.Count == 1 || !EventNewClass.IsEasyDiffStart(_EasyList[selIndex[0]].EventList[1].Code)))
            {
                GetSelectedList(tempEventList, _EasyList[selIndex[0]]);
            }
            else if (selIndex.Count > 0)
            {
                // When the first row is an easy diff row other than an If, and is also a branch
                // start, the preview takes the first row plus every selected diff-item and
                // branch-end row. Otherwise it takes each selected row in order.
                EventID firstCode = _EasyList[selIndex[0]].EventList[1].Code;
                if (EventNewClass.IsEasyDiff(firstCode) && firstCode != EventID.IfFormat && firstCode != EventID.IfFormatEx)
                {
                    if (EventNewClass.IsDiffStart(firstCode))
                    {
                        GetSelectedList(tempEventList, _EasyList[selIndex[0]]);
                        foreach (int i in selIndex)
                        {
                            if (EventNewClass.IsDiffItemE(_EasyList[i].EventList[1].Code) || EventNewClass.IsDiffEnd(_EasyList[i].EventList[1].Code))
                            {
                                GetSelectedList(tempEventList, _EasyList[i]);
                            }
                        }
                    }
                    else
                    {
                        foreach (int i in selIndex)
                        {
                            GetSelectedList(tempEventList, _EasyList[i]);
                            if (EventNewClass.IsDiffStart(_EasyList[selIndex[0]].EventList[1].Code))
                            {
                                break;
                            }
                        }
                    }
                    // When the first row has a PreItem whose slot 40 holds a text event and whose
                    // slot 53 is empty, that text goes first in the preview.
                    if (_EasyList[selIndex[0]].PreItem != null)
                    {
                        EventBase textEvent = _EasyList[selIndex[0]].PreItem.EventList[40];
                        EventBase otherEvent = _EasyList[selIndex[0]].PreItem.EventList[53];
                        if (textEvent != null && textEvent.Code == EventID.PlainTextFormat && otherEvent == null)
                        {
                            tempEventList.Insert(0, textEvent);
                        }
                    }
                }
                else
                {
                    // If heads, and selections whose first row is not an easy diff row, preview
                    // only the first row.
                    GetSelectedList(tempEventList, _EasyList[selIndex[0]]);
                }
            }
            TempVar.MainForm.gameScene.UpdatSceneImage(tempEventList);
        }

        public void GetSelectedList(List<EventBase> tempEventList, EasyItem tempSelected)
        {
            // Appends one row's preview events to tempEventList; a null row adds nothing.
            if (tempSelected != null)
            {
                // For a branch head, the head event is added and the preview moves to the row
                // GetBeforeIndex gives for easyList.SelectedIndex, which is not necessarily the
                // passed row's index.
                if (EventNewClass.IsEasyDiffStart(tempSelected.EventList[1].Code))
                {
                    tempEventList.Add(tempSelected.EventList[1]);
                    int beforeIndex = GetBeforeIndex(easyList.SelectedIndex);
                    tempSelected = beforeIndex >= 0 ? _EasyList[beforeIndex] : null;
                }
                if (tempSelected != null)
                {
                    // The row's view-data events come first, then every slot event that IsCanPic
                    // rejects. Picture events that IsCanPic accepts therefore reach the preview
                    // only through the view data.
                    tempEventList.AddRange(tempSelected.V_data.GetEventList());
                }
                if (tempSelected != null)
                {
                    foreach (EventBase item in tempSelected.EventList)
                    {
                        if (item != null && !IsCanPic(item))
                        {
                            tempEventList.Add(item);
                        }
                    }
                }
            }
        }

        private List<EventBase> GetEventList(ObservableCollection<EasyItem> items)
        {
            // Keeps each non-null slot event for which IsNotSave is false, then appends each row's
            // OtherEList as it stands.
            List<EventBase> tempList = new List<EventBase>();
            foreach (EasyItem item in items)
            {
                foreach (EventBase eventBase in item.EventList)
                {
                    if (eventBase != null && !EventNewClass.IsNotSave(eventBase.Code))
                    {
                        tempList.Add(eventBase);
                    }
                }
                if (item.OtherEList != null && item.OtherEList.Count > 0)
                {
                    tempList.AddRange(item.OtherEList);
                }
            }
            return tempList;
        }

        public List<EventBase> GetAllEventList()
        {
            return GetEventList(_EasyList);
        }
        #endregion

        #region 插入事件

        public void AddEvent(EventBase eventBase, bool isFade, int index = -1)
        {
            // Needs a selected row. index defaults to the selection.
            if (easyList.SelectedItem == null)
            {
                return;
            }
            if (index == -1)
            {
                index = easyList.SelectedIndex;
            }
            // Rows with CanUse false are left untouched.
            if (!(_EasyList[index] as EasyItem).CanUse)
            {
                return;
            }
            //加入撤销
            
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = easyList.SelectedIndex;
            #region 添加事件的相关限制

            // Diff-item rows and branch-end rows do not take new events.
            EventID code = (_EasyList[index] as EasyItem).EventList[1].Code;
            if (EventNewClass.IsDiffItemE(code) || EventNewClass.IsDiffEnd(code))
            {
                return;
            }

            #endregion

            int tempDel = 0;
            bool picBack = false;
            // For picture events the first parameter is the picture style, used to find the slot
            // and to update view data. For CustomUI it is the UI entry index that selects slot 59
            // or 60.
            if (eventBase.Code == EventID.ShowPicFormat || eventBase.Code == EventID.HideCombinePic || eventBase.Code == EventID.FadeMovePic || eventBase.Code == EventID.MovePic)
            {
                tempDel = Convert.ToInt32(eventBase.Parameter[0]);
                picBack = true;
            }
            if (eventBase.Code == EventID.CustomUI)
            {
                tempDel = Convert.ToInt32(eventBase.Parameter[0]);
            }
            // A code without a slot is dropped before anything changes.
            int tempIndex2 = GetArrayIndex(eventBase.Code, tempDel);
            if (tempIndex2 < 0)
            {
                return;
            }
            bool isN = false;
            EasyItem tempEasy;
            // Tool rows, easy diff rows, DiffVit rows and DiffItem rows get a fresh row that is
            // inserted at index. Any other row is edited in place.
            if (code == EventID.NULL || EventNewClass.IsEasyDiff(code) || code == EventID.DiffVit || code == EventID.DiffItem)
            {
                tempEasy = EventNewClass.GetNewItemEx(_EasyList[index].EventList[1].Indent);
                eventBase.Indent = _EasyList[index].EventList[1].Indent;
                isN = true;
            }
            else
            {
                tempEasy = _EasyList[index];
            }
            eventBase.Indent = _EasyList[index].EventList[1].Indent;
            tempEasy.EventList[tempIndex2] = eventBase;
            // Paired events exclude each other: adding a fade-out or a stop clears the matching
            // fade-in or play slot.
            if (eventBase.Code == EventID.FadeOutVBGM)
            {
                tempEasy.EventList[GetArrayIndex(EventID.FadeInVBGM, 0)] = null;
            }
            else if (eventBase.Code == EventID.FadeOutVBGS)
            {
                tempEasy.EventList[GetArrayIndex(EventID.FadeInVBGS, 0)] = null;
            }
            else if (eventBase.Code == EventID.StopSE)
            {
                tempEasy.EventList[GetArrayIndex(EventID.PlaySE, 0)] = null;
            }
            else if (eventBase.Code == EventID.StopVoice)
            {
                tempEasy.EventList[GetArrayIndex(EventID.PlayVoice, 0)] = null;
            }

            // Adding a fade-in or a play clears the matching fade-out or stop slot.
            if (eventBase.Code == EventID.FadeInVBGM)
            {
                tempEasy.EventList[GetArrayIndex(EventID.FadeOutVBGM, 0)] = null;
            }
            else if (eventBase.Code == EventID.FadeInVBGS)
            {
                tempEasy.EventList[GetArrayIndex(EventID.FadeOutVBGS, 0)] = null;
            }
            else if (eventBase.Code == EventID.PlaySE)
            {
                tempEasy.EventList[GetArrayIndex(EventID.StopSE, 0)] = null;
            }
            else if (eventBase.Code == EventID.PlayVoice)
            {
                tempEasy.EventList[GetArrayIndex(EventID.StopVoice, 0)] = null;
            }
            // Picture events with a positive style store their state in V_data; every other event
            // refreshes the row's tabs instead.
            if (picBack && tempDel > 0)
            {
                P_Item p_item = null;

                // When there is an easyCombinPar string, the path comes from parameter 1 and the
                // position, zoom and opacity from fields 7 to 11, with field 13 = 0 meaning
                // mirrored. Otherwise parameters 3 to 7 give those values and parameter 8 = "1"
                // means mirrored.
                if (eventBase is EventPicShow && !string.IsNullOrEmpty((eventBase as EventPicShow).EasyCombinPar))
                {
                    string[] smallFadeArray = (eventBase as EventPicShow).EasyCombinPar.Split(',');
                    string s_path = eventBase.Parameter[1];
                    int s_point_x = Convert.ToInt32(smallFadeArray[7]);
                    int s_point_y = Convert.ToInt32(smallFadeArray[8]);
                    int s_zoom_x = Convert.ToInt32(smallFadeArray[9]);
                    int s_zoom_y = Convert.ToInt32(smallFadeArray[10]);
                    int s_opacity = Convert.ToInt32(smallFadeArray[11]);
                    int s_mirror = Convert.ToInt32(smallFadeArray[13]) == 0 ? 1 : 0;

                    p_item = new P_Item(s_path, s_point_x, s_point_y, s_zoom_x, s_zoom_y, s_opacity, s_mirror != 0, isFade, eventBase is EventPicShow ? (eventBase as EventPicShow).EasyCombinPar : "");
                }
                else
                {
                    p_item = new P_Item(eventBase.Parameter[1], Convert.ToInt32(eventBase.Parameter[3]), Convert.ToInt32(eventBase.Parameter[4]), Convert.ToInt32(eventBase.Parameter[5]), Convert.ToInt32(eventBase.Parameter[6]), Convert.ToInt32(eventBase.Parameter[7]), eventBase.Parameter[8] == "1", isFade, eventBase is EventPicShow ? (eventBase as EventPicShow).EasyCombinPar : "");
                }
                tempEasy.V_data.setViewDataPic(tempDel, p_item, eventBase);
            }
            else
            {
                tempEasy.EventTabs = GetEventTabs(tempEasy.EventList);
            }
            // A text event also sets the row's name, its colour, and a display text with the
            // colour codes removed.
            if (eventBase.Code == EventID.PlainTextFormat)
            {
                tempEasy.Name = eventBase.Parameter[0];
                tempEasy.NameColor = (eventBase as EventText).RoleColor;
                string s = GameMessageString.RemoveColors(eventBase.Parameter[EventNewClass.GetEMsg(EventID.PlainTextFormat).Parameter]);
                GameMessageString.TextToNullEasy(ref s);
                tempEasy.Text = s;
            }
            // The new row goes before index, so the row that was there moves down by one.
            if (isN)
            {
                _EasyList.Insert(index, tempEasy);
            }
            // Picture additions pass the style as picId when the change is passed to the following
            // rows.
            if (picBack)
            {
                UpdateUpDown(index, tempDel);
            }
            else
            {
                UpdateUpDown(index);
            }
            easyList.SelectedIndex = index;
            // A row that lands right after a branch end rebuilds its picture slots from V_data
            // through UpdateSingle.
            if (index > 0 && EventNewClass.IsDiffEnd(_EasyList[index - 1].EventList[1].Code))
            {
                UpdateSingle(index);
            }
            EventNewClass.UpdateDiffMinPic(_EasyList, 0);
            UpdateMainSence();
            easyList.Focus();
            EventNewClass.UpdateMapInfo();
            ProjectClass.SetUnSaveText();

            // The record is added after DataToTag, once the row changes are complete.
            DataToTag();
            int tempE = easyList.SelectedIndex;
            List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
        }

        public void UpdateSingle(int index)
        {
            // Rebuilds one row's picture slots from its view data. All show, move, fade-move and
            // clear events are removed first, then every style is written back.
            EasyItem tempEasyItem = _EasyList[index];
            EventBase[] eventInfoList = tempEasyItem.EventList;
            ClearPicEvent(ref eventInfoList);
            // Entries 0 to 4 stand for styles 1 to 5 and entry 5 for style 23, the same mapping
            // GetPicIndexs uses.
            for (int i = 0; i < hashImageIndex.Count; i++)
            {
                int[] tempPicIndex = hashImageIndex[i];
                int s = (i == 5 ? 23 : i + 1);
                P_Item tempP_Item = new P_Item();
                switch (s)
                {
                    case 1:
                        // When the style's recorded event is a move, its position, zoom, opacity
                        // and mirror replace the view item's values. The case blocks differ only
                        // in which V_data fields they read.
                        tempP_Item = tempEasyItem.V_data.backFar;
                        if (tempEasyItem.V_data.backFarEvent != null && tempEasyItem.V_data.backFarEvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.backFarEvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                    case 2:
                        tempP_Item = tempEasyItem.V_data.backBack;
                        if (tempEasyItem.V_data.backBackEvent != null && tempEasyItem.V_data.backBackEvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.backBackEvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                    case 3:
                        tempP_Item = tempEasyItem.V_data.halfL;
                        if (tempEasyItem.V_data.halfLEvent != null && tempEasyItem.V_data.halfLEvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.halfLEvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                    case 4:
                        tempP_Item = tempEasyItem.V_data.halfR;
                        if (tempEasyItem.V_data.halfREvent != null && tempEasyItem.V_data.halfREvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.halfREvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                    case 5:
                        tempP_Item = tempEasyItem.V_data.halfM;
                        if (tempEasyItem.V_data.halfMEvent != null && tempEasyItem.V_data.halfMEvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.halfMEvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                    case 23:
                        tempP_Item = tempEasyItem.V_data.backBefore;
                        if (tempEasyItem.V_data.backBeforeEvent != null && tempEasyItem.V_data.backBeforeEvent.Code == EventID.MovePic)
                        {
                            EventMovePic aa = (tempEasyItem.V_data.backBeforeEvent as EventMovePic);
                            tempP_Item.x = aa.X;
                            tempP_Item.y = aa.Y;
                            tempP_Item.mirror = aa.IsMirror;
                            tempP_Item.opacity = aa.Opacity;
                            tempP_Item.zoomx = aa.ZoomX;
                            tempP_Item.zoomy = aa.ZoomY;
                        }
                        break;
                }

                tempP_Item.easyCombinPar = "";
                // A style without a file gets a dispose event in position [0] of its table;
                // otherwise ViewData.ToC writes its events back.
                if (tempP_Item.file_name == "")
                {
                    EventDisposePic tempDpic = new EventDisposePic();
                    tempDpic.Indent = tempEasyItem.EventList[1].Indent;
                    tempDpic.PicId = s;
                    tempDpic.Description = "编号：" + s;
                    tempEasyItem.EventList[tempPicIndex[0]] = tempDpic;
                }
                else
                {
                    ViewData.ToC(tempEasyItem.V_data, tempP_Item, ref eventInfoList, hashImageIndex, i, s);
                }
            }

            // Each picture wait slot is emptied when CanSetWaitNull allows it, and otherwise
            // filled with a wait if it is empty. The first two slots use GetWait with true.
            List<int> intIndex = EventNewClass.ImageWaitIndex(false);   //获得开始等待位置
            for (int i = 0; i < intIndex.Count; i++)
            {
                if (EventNewClass.CanSetWaitNull(eventInfoList, intIndex[i]))
                {
                    eventInfoList[intIndex[i]] = null;
                }
                else if (eventInfoList[intIndex[i]] == null)
                {
                    eventInfoList[intIndex[i]] = EventNewClass.GetWait(eventInfoList[1].Indent, i < 2);
                }
            }
        }

        /// <summary>
        /// 删掉所有图片事件
        /// </summary>
        /// <param name="list"></param>
        private void ClearPicEvent(ref EventBase[] list)
        {
            // Only empties slots; the array is not replaced.
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] != null)
                {
                    if (list[i].Code == EventID.ShowPicFormat || list[i].Code == EventID.MovePic || list[i].Code == EventID.FadeMovePic || list[i].Code == EventID.ClearPicFormat)
                    {
                        list[i] = null;
                    }
                }
            }
        }

        public void ChangeLocationByMainSence(int picId, EventBase newEvent)
        {
            // Applies a position change made in the game scene to the selected row. Nothing
            // happens without a selection or when the style has no file in the view data.
            if (easyList.SelectedIndex < 0 || _EasyList == null || _EasyList.Count == 0)
            {
                return;
            }
            EasyItem eI = _EasyList[easyList.SelectedIndex];
            if (eI == null)
            {
                return;
            }
            P_Item picItem = eI.V_data.getViewDataPic(picId);
            if (picItem.file_name == "")
            {
                return;
            }
            StringBuilder back = new StringBuilder();
            EventPicShow nShow = null;
            EventMovePic nMove = null;
            EventMovePic newMove = null;
            // Only styles 3, 5 and 4 have show/move slot pairs (30/34, 31/35 and 32/36). The new
            // event replaces its own slot, and the other event of the pair follows it.
            if (picId == 3)
            {
                nShow = eI.EventList[30] as EventPicShow;
                nMove = eI.EventList[34] as EventMovePic;
                newMove = newEvent as EventMovePic;
                // For style 3, the other event follows only when both X and Y matched beforehand.
                if (newEvent is EventMovePic)
                {
                    if (nMove != null && nShow != null && nShow.X == nMove.X && nShow.Y == nMove.Y)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nShow.X = newMove.X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nShow.Y = newMove.Y;
                        }
                    }
                    eI.EventList[34] = newEvent;
                    nMove = newEvent as EventMovePic;
                }
                else if (newEvent is EventPicShow)
                {
                    // A move that shared the show's position follows the new show position.
                    if (nMove != null && nShow != null && nShow.X == nMove.X && nShow.Y == nMove.Y)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nMove.X = (newEvent as EventPicShow).X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nMove.Y = (newEvent as EventPicShow).Y;
                        }
                    }
                    eI.EventList[30] = newEvent;
                    nShow = newEvent as EventPicShow;
                }
            }
            else if (picId == 5)
            {
                // For styles 5 and 4, each coordinate that matched follows on its own, so a match
                // on X alone still moves X.
                nShow = eI.EventList[31] as EventPicShow;
                nMove = eI.EventList[35] as EventMovePic;
                newMove = newEvent as EventMovePic;
                if (newEvent is EventMovePic)
                {
                    if (nMove != null && nShow != null && nShow.X == nMove.X && nShow.Y == nMove.Y)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nShow.X = newMove.X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nShow.Y = newMove.Y;
                        }
                    }
                    eI.EventList[35] = newEvent;
                    nMove = newEvent as EventMovePic;
                }
                else if (newEvent is EventPicShow)
                {
                    if (nMove != null && nShow != null)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nMove.X = (newEvent as EventPicShow).X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nMove.Y = (newEvent as EventPicShow).Y;
                        }
                    }
                    eI.EventList[31] = newEvent;
                    nShow = newEvent as EventPicShow;
                }
            }
            else if (picId == 4)
            {
                nShow = eI.EventList[32] as EventPicShow;
                nMove = eI.EventList[36] as EventMovePic;
                newMove = newEvent as EventMovePic;
                if (newEvent is EventMovePic)
                {
                    if (nMove != null && nShow != null)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nShow.X = newMove.X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nShow.Y = newMove.Y;
                        }
                    }
                    eI.EventList[36] = newEvent;
                    nMove = newEvent as EventMovePic;
                }
                else if (newEvent is EventPicShow)
                {
                    if (nMove != null && nShow != null)
                    {
                        if (nShow.X == nMove.X)
                        {
                            nMove.X = (newEvent as EventPicShow).X;
                        }
                        if (nShow.Y == nMove.Y)
                        {
                            nMove.Y = (newEvent as EventPicShow).Y;
                        }
                    }
                    eI.EventList[32] = newEvent;
                    nShow = newEvent as EventPicShow;
                }
            }
            // Same 14-field layout as GetEasyCombinParByEvent, built from the updated events and
            // the view item's fade flag.
            if (!picItem.fade && nShow != null)
            {
                back.Append(nShow.PicId.ToString() + "," +
                  nShow.PicPath + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  30.ToString() + "," +
                  (nShow.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (!picItem.fade && nMove != null)
            {
                back.Append(nMove.PicId.ToString() + "," +
                  nMove.PicPath + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (picItem.fade && nShow != null && nMove != null)
            {
                back.Append(nShow.PicId.ToString() + "," +
                  nShow.PicPath + "," +
                  nShow.X.ToString() + "," +
                  nShow.Y.ToString() + "," +
                  nShow.ZoomX.ToString() + "," +
                  nShow.ZoomY.ToString() + "," +
                  nShow.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            else if (picItem.fade && nMove != null)
            {
                back.Append(nMove.PicId.ToString() + "," +
                  nMove.PicPath + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.X.ToString() + "," +
                  nMove.Y.ToString() + "," +
                  nMove.ZoomX.ToString() + "," +
                  nMove.ZoomY.ToString() + "," +
                  nMove.Opacity.ToString() + "," +
                  nMove.Time.ToString() + "," +
                  (nMove.IsMirror ? 0 : 1).ToString()
                  );
            }
            picItem.easyCombinPar = back.ToString();
            // Parameters 3 and 4 of the new event hold the new X and Y. The last argument says
            // whether the change came from a move event.
            eI.V_data.SetEventXLocation(picId, Convert.ToInt32(newEvent.Parameter[3]), Convert.ToInt32(newEvent.Parameter[4]), newEvent is EventMovePic);
            eI.V_data.getViewDataPic(picId).SetXYLocation(Convert.ToInt32(newEvent.Parameter[3]), Convert.ToInt32(newEvent.Parameter[4]));
            // The selected row's change is passed to the rows linked after it before the thumbnail
            // is rebuilt.
            UpdateUpDown(easyList.SelectedIndex, -1, false);
            eI.MiniImage = eI.GetMiniImage();
            DataToTag();
            // The quick editors are reloaded with the updated row.
            ModifyButton((EasyItem)easyList.SelectedItem);
        }

        /// <summary>
        /// 快速修改
        /// </summary>
        /// <param name="easyItem"></param>
        public void ModifyButton(EasyItem easyItem)
        {
            // Gives each quick editor the row's events up to the first NULL event. The loader's
            // own EventList ends up with the list built for the last editor.
            List<EventBase> tempList = new List<EventBase>();
            foreach (EditorBase i in EventEditorLoader.Instance.EasyEditors)
            {
                tempList = new List<EventBase>();
                foreach (var item in easyItem.EventList)
                {
                    if (item != null)
                    {
                        if (item.Code == EventID.NULL)
                        {
                            break;
                        }
                        tempList.Add(item);
                    }

                }
                // The picture-show editor also gets the picture events from GetSelectEventPS,
                // unless the row is a button, text, DIA or DIA Ex2 head.
                if (i.GetType().Name == "EditorPicShow" && easyItem.EventList[1].Code != EventID.CreateButtonFormat && easyItem.EventList[1].Code != EventID.CreateDifferenceFormat && easyItem.EventList[1].Code != EventID.CreateDIAFormat && easyItem.EventList[1].Code != EventID.CreateDIAFormatEx2)
                {
                    tempList.AddRange(EventNewClass.GetSelectEventPS(easyItem));
                }
                i.EventList = tempList;
                //切换按钮
            }
            EventEditorLoader.Instance.EventList = tempList;
        }

        #endregion

        #region 复制粘贴

        private void Command_Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is allowed for a selected row that can be edited, is not a tool row, and is not
            // flagged by IsNoUse.
            e.CanExecute = easyList.SelectedIndex >= 0 && !EventNewClass.NoCanEdit(_EasyList[easyList.SelectedIndex].EventList[1]) && _EasyList[easyList.SelectedIndex].EventList[1].Code != EventID.NULL && !EventNewClass.IsNoUse((EasyItem)_EasyList[easyList.SelectedIndex]);
            e.Handled = true;
        }

        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The clipboard is cleared first, so a copy that is then refused leaves it empty.
            Clipboard.Clear();
            if (easyList.SelectedItem == null || EasyList.Count <= 0)
            {
                return;
            }
            List<EasyItem> itemExs = new List<EasyItem>();
            int itemIndex = easyList.SelectedIndex;
            int itemCount = easyList.SelectedItems.Count;
            // An unusable selected row cancels the copy.
            if (!EasyList[itemIndex].CanUse)
            {
                return;
            }
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = easyList.SelectedIndex;
            
            // SelectedItems is in selection order, so rows are keyed by list index and then
            // sorted. Rows with the add-prompt text are left out.
            if (itemCount > 1)
            {
                // Items are searched from the start of the list, so every selected row is found.
                int tempMinIndex = 0;
                Dictionary<int, EasyItem> tempDic = new Dictionary<int, EasyItem>();
                for (int i = 0; i < itemCount; i++)
                {
                    for (int j = tempMinIndex; j < EasyList.Count; j++)
                    {
                        if (EasyList[j] == easyList.SelectedItems[i] && (easyList.SelectedItems[i] as EasyItem).Text != "> 双击添加新的剧情")
                        {
                            // A row already in the dictionary ends the search for that selected
                            // item.
                            if (tempDic.ContainsKey(j))
                            {
                                break;
                            }
                            tempDic.Add(j, easyList.SelectedItems[i] as EasyItem);
                            break;
                        }
                    }
                }
                if (tempDic.Count > 0)
                {
                    // Sorting by key puts the rows on the clipboard in list order.
                    tempDic = tempDic.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);
                }
                Clipboard.SetData("EasyItems", tempDic.Values.ToList());
                tempDic.Clear();
                tempDic = null;
            }
            else
            {
                // A single selection is placed as a one-element list, even when it is the
                // add-prompt row.
                List<EasyItem> eList = new List<EasyItem>();
                eList.Add(easyList.SelectedItem as EasyItem);
                Clipboard.SetData("EasyItems", eList);
                eList.Clear();
                eList = null;
            }

            #region 记录
            int tempInt = easyList.SelectedIndex;
            
            List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempInt));
            #endregion
        }

        /// <summary>
        /// 去除粘贴已添加的事件
        /// </summary>
        /// <param name="eventList"></param>
        /// <returns></returns>
        private List<EventBase> RemoveAddItemEvent(List<EventBase> eventList)
        {
            // Returns deep copies of every event whose code is not NULL.
            List<EventBase> tempList = new List<EventBase>();
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].Code != EventID.NULL)
                {
                    tempList.Add((EventBase)ProjectClass.DeepCopy(eventList[i]));
                }
            }
            return tempList;
        }

        private void Command_Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled whenever the clipboard holds data under the EasyItems format.
            if (Clipboard.GetData("EasyItems") == null)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        private void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Thumbnail rendering is paused while rows are inserted. The finally block turns
                // it back on on every way out, including a caught exception.
                isUpdateMinImage = false;
                Console.WriteLine("粘贴开始");
                tempWatcher.Restart();
                if (easyList.SelectedItem == null) { return; }
                int tempSelIndex = easyList.SelectedIndex;
                EasyItem tempEasyItem = EasyList[tempSelIndex];
                if (tempEasyItem == null || tempEasyItem.EventList[1] == null)
                {
                    return;
                }
                // Pasting onto a diff-item row or a branch-end row does nothing.
                if (EventNewClass.IsDiffItemE(tempEasyItem.EventList[1].Code) || EventNewClass.IsDiffEnd(tempEasyItem.EventList[1].Code))
                {
                    return;
                }
                List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                int tempIndex = easyList.SelectedIndex;
                // Deep copy, so the inserted rows share no objects with the clipboard data and the
                // same data can be pasted again.
                List<EasyItem> eItems = (List<EasyItem>)ProjectClass.DeepCopy(Clipboard.GetData("EasyItems"));
                if (eItems == null || eItems.Count <= 0)
                {
                    return;
                }
                int curSIndent = tempEasyItem.EventList[1].Indent;
                // Every pasted event is shifted by dif, so the first pasted row lands at the
                // selected row's indent. For example, rows copied at indents 3 and 4 pasted onto
                // indent 1 give dif = 2 and end up at 1 and 2.
                int dif = eItems[0].EventList[1] == null ? 0 : eItems[0].EventList[1].Indent - curSIndent;
                easyList.SelectedItem = null;
                bool hasDiff = false;
                for (int k = 0; k < eItems.Count; k++)
                {
                    EventBase[] ee = eItems[k].EventList;
                    for (int i = 0; i < ee.Length; i++)
                    {
                        if (ee[i] != null)
                        {
                            // Older text events are padded step by step to 19 parameters: to 16
                            // with default values, to 17 with an empty string, to 18 with "0", and
                            // to 19 with a new text index. Text that already has 19 or more gets a
                            // new index at parameter 18.
                            if (ee[i].Code == EventID.PlainTextFormat)
                            {
                                if (ee[i].Parameter.Length < 16)
                                {
                                    List<string> tempList = new List<string>();
                                    tempList.AddRange(ee[i].Parameter);
                                    tempList.Add("0");
                                    tempList.Add("0");
                                    tempList.Add("0,0,0");
                                    tempList.Add("0");
                                    tempList.Add("0");
                                    tempList.Add("0");
                                    tempList.Add("0,0,0");
                                    ee[i].Parameter = new string[16];
                                    tempList.CopyTo(ee[i].Parameter);
                                }
                                if (ee[i].Parameter.Length < 17)
                                {
                                    List<string> tempList = new List<string>();
                                    tempList.AddRange(ee[i].Parameter);
                                    tempList.Add("");
                                    ee[i].Parameter = new string[17];
                                    tempList.CopyTo(ee[i].Parameter);
                                }
                                if (ee[i].Parameter.Length < 18)
                                {
                                    List<string> tempList = new List<string>();
                                    tempList.AddRange(ee[i].Parameter);
                                    tempList.Add("0");
                                    ee[i].Parameter = new string[18];
                                    tempList.CopyTo(ee[i].Parameter);
                                }
                                if (ee[i].Parameter.Length < 19)
                                {
                                    List<string> tempList = new List<string>();
                                    tempList.AddRange(ee[i].Parameter);
                                    tempList.Add(GlobalTempVar.NewTextIndex().ToString());
                                    ee[i].Parameter = new string[19];
                                    tempList.CopyTo(ee[i].Parameter);
                                }
                                else
                                {
                                    ee[i].Parameter[18] = GlobalTempVar.NewTextIndex().ToString();
                                }
                            }
                            if (ee[i] != null)
                            {
                                ee[i].Indent -= dif;
                            }
                        }
                    }
                    // A comment row without text gets an empty EventDisposeText in its text slot.
                    if (ee[GetArrayIndex(EventID.PlainTextFormat)] == null)
                    {
                        if (ee[1].Code == EventID.Comment)
                        {
                            ee[GetArrayIndex(EventID.PlainTextFormat)] = new EventDisposeText()
                            {
                                Indent = ee[1].Indent,
                                Parameter = new string[] { "" }
                            };
                        }
                    }
                    // Each pasted DiffVit row gets a new upper-case GUID string as its UniqueId.
                    if (eItems[k].EventList[1].Code == EventID.DiffVit)
                    {
                        (eItems[k].EventList[1] as EventVitLock).UniqueId = Guid.NewGuid().ToString().ToUpper();
                    }
                    // Rows are inserted one by one through the main form's listEasy. tempSelIndex
                    // advances after each, so the pasted rows keep their order.
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(tempSelIndex, eItems[k]);
                    UpdateUpDown(tempSelIndex, -1, false);
                    if (EventNewClass.IsEasyDiffStart(ee[1].Code))
                    {
                        hasDiff = true;
                    }
                    tempSelIndex++;
                }
                // The selection moves to the first pasted row.
                easyList.SelectedIndex = tempSelIndex - eItems.Count;
                if (easyList.SelectedIndex > 0)
                {
                    EasyItem backEdb = EasyList[easyList.SelectedIndex - 1];
                    EasyItem curEdb = EasyList[easyList.SelectedIndex];
                    // When the paste lands right after a branch end and does not itself start a
                    // branch, the first pasted row's picture slots are rebuilt. If no branch was
                    // pasted, every row from there down also has its links refreshed.
                    if (backEdb != null && EventNewClass.IsDiffEnd(backEdb.EventList[1].Code) && !EventNewClass.IsEasyDiffStart(curEdb.EventList[1].Code))
                    {
                        UpdateSingle(easyList.SelectedIndex);
                        if (!hasDiff)
                        {
                            for (int i = easyList.SelectedIndex; i < easyList.Items.Count; i++)
                            {
                                UpdateUpDown(i, -1, false);
                            }
                        }
                        EventNewClass.UpdateDiffMinPic(EasyList, easyList.SelectedIndex);
                        UpdateMainSence();
                        DataToTag();
                        EventNewClass.UpdateMapInfo();
                    }
                }
                // Thumbnails resume before UpdateEasyImage so the worker started here renders.
                isUpdateMinImage = true;
                EventNewClass.UpdateDiffMinPic(EasyList, easyList.SelectedIndex);
                DataToTag();
                UpdateEasyImage();
                UpdateMainSence();
                EventNewClass.UpdateMapInfo();
                ProjectClass.SetUnSaveText();
                int tempE = easyList.SelectedIndex;
                List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
                Console.WriteLine("粘贴耗时："+tempWatcher.ElapsedMilliseconds);
                tempWatcher.Stop();
            }
            catch (Exception)
            {
            }
            finally
            {
                isUpdateMinImage = true;
            }
        }

        /// <summary>
        /// 获得EasyItems中层级最浅层的值
        /// </summary>
        /// <returns></returns>
        private int GetStartIndent()
        {
            // Indent of the first non-null event in the first row, or 0 when there is none.
            int minIndent = 0;
            for (int i = 0; i < _EasyList[0].EventList.Length; i++)
            {
                if (_EasyList[0].EventList[i] != null)
                {
                    minIndent = _EasyList[0].EventList[i].Indent;
                    break;
                }
            }
            return minIndent;
        }

        /// <summary>
        /// 得到当前EasyItem的层级
        /// </summary>
        /// <param name="easyItem"></param>
        /// <returns></returns>
        private int GetCurrentIndent(EasyItem easyItem)
        {
            // Indent of the first non-null event in the given row, or 0 when every slot is null.
            int indent = 0;
            for (int i = 0; i < easyItem.EventList.Length; i++)
            {
                if (easyItem.EventList[i] != null)
                {
                    indent = easyItem.EventList[i].Indent;
                    break;
                }
            }
            return indent;
        }

        #endregion

        #region 插入

        private void Command_Insert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With nothing selected, Handled stays unset and CanExecute keeps its default.
            if (easyList.SelectedIndex >= 0)
            {
                e.CanExecute = !EventNewClass.NoCanEdit(_EasyList[easyList.SelectedIndex].EventList[1]);
                e.Handled = true;
            }
        }

        private void Command_Insert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (easyList.SelectedItem == null)
            {
                return;
            }
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = easyList.SelectedIndex;

            // An empty row with the selected row's easy indent is inserted at the selected index,
            // so the selected row moves down one.
            EasyItem tempEasyItem = EventNewClass.GetNewItemEx(_EasyList[easyList.SelectedIndex].GetEasyIndent());
            TempVar.MainForm.eventList.listEasy.EasyList.Insert(easyList.SelectedIndex, tempEasyItem);
            UpdateUpDown(easyList.SelectedIndex);
            UpdateEasyImage();
            ProjectClass.SetUnSaveText();
            int tempE = easyList.SelectedIndex;
            List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
        }

        private void Command_Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same test as copy: an editable, usable row that is not a tool row.
            e.CanExecute = easyList.SelectedIndex >= 0 && !EventNewClass.NoCanEdit(_EasyList[easyList.SelectedIndex].EventList[1]) && _EasyList[easyList.SelectedIndex].EventList[1].Code != EventID.NULL && !EventNewClass.IsNoUse((EasyItem)_EasyList[easyList.SelectedIndex]);
            e.Handled = true;
        }

        private void Command_Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (easyList.SelectedItem == null)
            {
                return;
            }
            // Three cases: an ordinary row edits its text in slot 40 through the editor dialog, a
            // DiffItem or DiffVit row edits its head event, and any other branch row rebuilds its
            // whole block through EditDifEvent.
            int tempSIndex = easyList.SelectedIndex;
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = tempSIndex;
            if (!EventNewClass.IsDif(_EasyList[tempSIndex].EventList[1]) && _EasyList[tempSIndex].EventList[1].Code != EventID.DiffItem && _EasyList[tempSIndex].EventList[1].Code != EventID.DiffVit)
            {
                EasyItem tempEasyItem = _EasyList[tempSIndex] as EasyItem;
                // A row without text starts the editor from a new EventText.
                EventBase tempPE = EventEditorLoader.Instance.Edit(tempEasyItem.EventList[40] == null || tempEasyItem.EventList[40].Code != EventID.PlainTextFormat ? new EventText() : tempEasyItem.EventList[40], true, 1, false, EventID.ShowPicFormat);
                if (tempPE != null)
                {
                    EventText peEventText = (EventText)tempPE;
                    // An empty result removes the text and blanks the display. Otherwise the name,
                    // colour and colour-stripped text are taken from the result.
                    if (peEventText == null || string.IsNullOrEmpty(peEventText.Content))
                    {
                        tempEasyItem.EventList[40] = null;
                        tempEasyItem.Text = "";
                    }
                    else
                    {
                        tempEasyItem.EventList[40] = tempPE;
                        tempEasyItem.Name = peEventText.RoleName;
                        tempEasyItem.NameColor = peEventText.RoleColor;
                        string s = GameMessageString.RemoveColors(peEventText.Parameter[EventNewClass.GetEMsg(EventID.PlainTextFormat).Parameter]);
                        GameMessageString.TextToNullEasy(ref s);
                        tempEasyItem.Text = s;
                    }
                }
                else
                {
                    // A cancelled edit returns before anything is refreshed or recorded.
                    return;
                }
                //切换按钮
                ModifyButton(tempEasyItem);
            }
            else if (_EasyList[tempSIndex].EventList[1].Code == EventID.DiffItem || _EasyList[tempSIndex].EventList[1].Code == EventID.DiffVit)
            {
                EasyItem tempEasyItem = _EasyList[tempSIndex] as EasyItem;
                EventBase tempPE = EventEditorLoader.Instance.Edit(_EasyList[tempSIndex].EventList[1], true, 1, false, EventID.ShowPicFormat);
                if (tempPE == null)
                {
                    return;
                }
                // Getting the same object back means the editor made no change.
                if (tempPE == _EasyList[tempSIndex].EventList[1])
                {
                    return;
                }
                tempEasyItem.EventList[1] = tempPE;

                if (tempPE.Code == EventID.DiffItem)
                {
                    EventStoryLock diEL = tempPE as EventStoryLock;
                    tempEasyItem.Text = diEL.Description;
                }
                else if (tempPE.Code == EventID.DiffVit)
                {
                    EventVitLock diEL = tempPE as EventVitLock;
                    // A DiffVit row displays the resource string followed by the vit value, since
                    // {1}{0} puts the resource first.
                    string r = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("HARD_DANGQINATILIZHI");
                    string v = string.Format("{1}{0}", diEL.VitValue.ToString(), r);
                    tempEasyItem.Text = v;
                }
                ProjectClass.SetUnSaveText();
            }
            else
            {
                // All selected rows are passed; selecting a head has already extended the
                // selection down to its end.
                List<EasyItem> isSelectedEasyItemList = new List<EasyItem>();
                for (int i = 0; i < easyList.SelectedItems.Count; i++)
                {
                    isSelectedEasyItemList.Add(easyList.SelectedItems[i] as EasyItem);
                }

                EditDifEvent(isSelectedEasyItemList, tempSIndex);
                ProjectClass.SetUnSaveText();
            }
            // Shared refresh sequence after a completed edit, ending with the before/after record.
            EventNewClass.UpdateDiffMinPic(_EasyList, tempSIndex);
            DataToTag();
            UpdateEasyImage();
            UpdateMainSence();
            EventNewClass.UpdateMapInfo();
            int tempE = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
        }

        #region 编辑分歧
        private void EditDifEvent(List<EasyItem> eiList, int selectedIndex)
        {
            // Dispatches on the selected row's head code. A code with no case does nothing.
            switch (_EasyList[easyList.SelectedIndex].EventList[1].Code)
            {
                case EventID.CreateButtonFormat:
                    EditButtonDiff(eiList, easyList.SelectedIndex);
                    break;
                case EventID.CreateDifferenceFormat:
                case EventID.CreateDIAFormat:
                case EventID.CreateDIAFormatEx2:
                    EditPlotDiff(eiList, easyList.SelectedIndex);
                    break;
                case EventID.IfFormat:
                case EventID.IfFormatEx:
                    EditIf(eiList, easyList.SelectedIndex);
                    break;
            }
        }

        public void EditButtonDiff(List<EasyItem> eiList, int selectedIndex)
        {
            try
            {
                // Number of buttons before the edit, compared below with the new count.
                int buttonCount = (eiList[0].EventList[1] as EventButtonDif).ButtonChoice.Count;
                List<List<EasyItem>> difList = new List<List<EasyItem>>();
                int _DifIndex = -1;
                bool isD = false;
                // Splits the block into one body list per choice. Body rows follow a choice row
                // one indent deeper, up to the add row two indents deeper. Head and end rows are
                // skipped.
                foreach (EasyItem eef in eiList)
                {
                    if (eef.EventList[1] is EventButtonDifChoose && eef.EventList[1].Indent == eiList[0].EventList[1].Indent + 1)
                    {
                        isD = true;
                        difList.Add(new List<EasyItem>());
                        _DifIndex++;
                    }
                    else if (eef.EventList[1] is EventAddItem && eef.EventList[1].Indent == eiList[0].EventList[1].Indent + 2)
                    {
                        isD = false;
                    }
                    else if ((eef.EventList[1] is EventButtonDif || eef.EventList[1] is EventButtonDifEnd) && eef.EventList[1].Indent == eiList[0].EventList[1].Indent)
                    {

                    }
                    else
                    {
                        if (isD)
                        {
                            difList[_DifIndex].Add(eef);
                        }
                    }
                }
                EventBase getEvents = EventEditorLoader.Instance.Edit(eiList[0].EventList[1], true, 1, false, EventID.ShowPicFormat);
                // After the edit, _tag holds for each new choice the index of the body list it
                // takes.
                List<int> listIndex = EventEditorLoader.Instance._tag as List<int>;
                if (getEvents == null)
                {
                    return;
                }
                if (getEvents == eiList[0].EventList[1])
                {
                    return;
                }
                // The selection moves above the block before the rows are removed.
                easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex - 1 : 0);
                List<string> tempList = new List<string>();
                tempList = (getEvents as EventButtonDif).ButtonChoice;
                EasyItem preItem = null;
                // The old head's PreItem is kept and given to the new head if DiffAdd does not set
                // one.
                for (int i = 0; i < eiList.Count; i++)
                {
                    if (eiList[i] != null && eiList[i].EventList != null && eiList[i].EventList[1] != null)
                    {
                        if (eiList[i].EventList[1].Code == EventID.CreateButtonFormat)
                        {
                            preItem = eiList[i].PreItem;
                        }
                    }
                    _EasyList.Remove(eiList[i]);
                }
                eiList = new List<EasyItem>();
                // The new block is head, then for each button a choice row, its kept body rows and
                // an add row, then an end row, all inserted from selectedIndex onward.
                EasyItem eiNew = EventNewClass.DiffAdd(getEvents, 0);
                if (eiNew.PreItem == null && preItem != null)
                {
                    eiNew.PreItem = preItem;
                }
                eiList.Add(eiNew);
                for (int i = 0; i < tempList.Count; i++)
                {
                    EventButtonDifChoose eic = new EventButtonDifChoose();

                    // The first comma field of each choice string indexes the system button list,
                    // and that button's name is used.
                    MELSAREL.AvgMaker.DataStructure.AvgButton ee = GlobalTempVar.Pdata.System.Buttons[Convert.ToInt32(tempList[i].Split(',')[0])];
                    eic.Index = i;
                    eic.Indent = getEvents.Indent + 1;
                    eic.Name = ee.Name;
                    eic.Description = "：[" + ee.Name + "] 的剧情";
                    eiList.Add(EventNewClass.DiffAdd(eic, 0));
                    // When buttons were removed, bodies are kept where listIndex[i] is within the
                    // old body count. Otherwise position i must be within that count, and the body
                    // is still taken through listIndex[i].
                    if (tempList.Count < buttonCount)
                    {
                        if (listIndex[i] < difList.Count)
                        {
                            foreach (EasyItem ex in difList[listIndex[i]])
                            {
                                eiList.Add(ex);
                            }
                        }
                    }
                    else
                    {
                        if (i < difList.Count)
                        {
                            foreach (EasyItem ex in difList[listIndex[i]])
                            {
                                eiList.Add(ex);
                            }
                        }
                    }
                    eiList.Add(EventNewClass.GetToolItem(getEvents.Indent + 2, getEvents, EventID.NULL));
                }
                EventButtonDifEnd enew = new EventButtonDifEnd();
                enew.Indent = getEvents.Indent;
                eiList.Add(EventNewClass.DiffAdd(enew, 0));
                for (int i = 0; i < eiList.Count; i++)
                {
                    _EasyList.Insert(selectedIndex + i, eiList[i]);
                }

                easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex : 0);
            }
            catch (Exception)
            {
            }
        }

        public void EditPlotDiff(List<EasyItem> eiList, int selectedIndex)
        {
            // rookID is the number of choices before the edit.
            int rookID = 0;
            if (eiList[0].EventList[1] is EventTextDif)
            {
                rookID = (eiList[0].EventList[1] as EventTextDif).TextDifChoice.Count;
            }
            else if (eiList[0].EventList[1] is EventTextDifEx)
            {
                rookID = (eiList[0].EventList[1] as EventTextDifEx).ChoiceText.Count;
            }
            else if (eiList[0].EventList[1] is EventTextDifEx2)
            {
                rookID = (eiList[0].EventList[1] as EventTextDifEx2).ChoiceText.Count;
            }
            List<List<EasyItem>> difList = new List<List<EasyItem>>();
            int _DifIndex = -1;
            bool isD = false;
            // Body rows are sorted under the choice row above them, one indent deeper than the
            // head, until the add row two indents deeper.
            foreach (EasyItem eef in eiList)
            {
                if (eef.EventList[1] is EventTextChoice && eef.EventList[1].Indent == eiList[0].EventList[1].Indent + 1)
                {
                    isD = true;
                    difList.Add(new List<EasyItem>());
                    _DifIndex++;
                }
                else if (eef.EventList[1] is EventAddItem && eef.EventList[1].Indent == eiList[0].EventList[1].Indent + 2)
                {
                    isD = false;
                }
                else if ((eef.EventList[1] is EventTextDif || eef.EventList[1] is EventTextDifEx || eef.EventList[1] is EventTextDifEx2 || eef.EventList[1] is EventTextEnd) && eef.EventList[1].Indent == eiList[0].EventList[1].Indent)
                {

                }
                else
                {
                    if (isD)
                    {
                        if (_DifIndex < 0)
                        {
                            difList[0].Add(eef);
                        }
                        else if (_DifIndex >= difList.Count)
                        {
                            difList[difList.Count - 1].Add(eef);
                        }
                        else
                        {
                            difList[_DifIndex].Add(eef);
                        }
                    }
                }
            }
            // Unlike the button and If rebuilds, the editor is called with false as the second
            // argument.
            EventBase getEvents = EventEditorLoader.Instance.Edit(eiList[0].EventList[1], false, 1, false, EventID.ShowPicFormat);
            List<int> listIndex = EventEditorLoader.Instance._tag as List<int>;
            if (getEvents == null)
            {
                return;
            }
            // The selection moves above the block before the same-object check, so an edit that
            // changes nothing still moves the selection.
            easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex - 1 : 0);
            if (getEvents == eiList[0].EventList[1])
            {
                return;
            }
            else
            {
                // The new head keeps the old head's fold state and indent.
                getEvents.IsFold = eiList[0].EventList[1].IsFold;
                getEvents.FoldIndent = eiList[0].EventList[1].FoldIndent;
                getEvents.Indent = eiList[0].EventList[1].Indent;
            }
            List<string> tempList = new List<string>();
            if (getEvents.Code == EventID.CreateDifferenceFormat)
            {
                tempList = (getEvents as EventTextDif).TextDifChoice;
            }
            else if (getEvents.Code == EventID.CreateDIAFormat)
            {
                tempList = (getEvents as EventTextDifEx).ChoiceText;
            }
            else
            {
                tempList = (getEvents as EventTextDifEx2).ChoiceText;
            }
            for (int i = 0; i < eiList.Count; i++)
            {
                _EasyList.Remove(eiList[i]);
            }
            eiList = new List<EasyItem>();
            eiList.Add(EventNewClass.DiffAdd(getEvents, 0));
            for (int i = 0; i < tempList.Count; i++)
            {
                string contstr = "：[" + tempList[i] + "] 的剧情";
                EventTextChoice etc = new EventTextChoice();
                etc.Indent = getEvents.Indent + 1;
                etc.IsFold = getEvents.IsFold;
                // Choice, add and end rows copy the head's IsFold. When the block is folded, their
                // FoldIndent is one deeper than the head's.
                etc.FoldIndent = getEvents.IsFold > 0 ? getEvents.FoldIndent + 1 : getEvents.FoldIndent;
                etc.ChoicePos = i;
                etc.Content = contstr;
                eiList.Add(EventNewClass.DiffAdd(etc, 0));
                // Bodies are restored only for choices that listIndex covers; the others start
                // empty.
                if (i < listIndex.Count)
                {
                    if (tempList.Count < rookID)
                    {
                        if (listIndex[i] < difList.Count)
                        {
                            foreach (EasyItem ex in difList[listIndex[i]])
                            {
                                eiList.Add(ex);
                            }
                        }
                    }
                    else
                    {
                        if (i < difList.Count)
                        {
                            foreach (EasyItem ex in difList[listIndex[i]])
                            {
                                eiList.Add(ex);
                            }
                        }
                    }
                }
                // The add row is appended only when GetToolItem returns a row coded NULL.
                EasyItem ei = EventNewClass.GetToolItem(getEvents.Indent + 2, getEvents, EventID.NULL);
                if (ei.EventList[1] != null && ei.EventList[1].Code == EventID.NULL)
                {
                    ei.EventList[1].IsFold = etc.IsFold;
                    ei.EventList[1].FoldIndent = etc.FoldIndent;
                    eiList.Add(ei);
                }
            }

            EventTextEnd enew = new EventTextEnd();
            enew.Indent = getEvents.Indent;
            enew.IsFold = getEvents.IsFold;
            enew.FoldIndent = getEvents.IsFold > 0 ? getEvents.FoldIndent + 1 : getEvents.FoldIndent;
            enew.Indent = getEvents.Indent;
            eiList.Add(EventNewClass.DiffAdd(enew, 0));
            for (int i = 0; i < eiList.Count; i++)
            {
                _EasyList.Insert(selectedIndex + i, eiList[i]);
            }

            easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex : 0);
            ProjectClass.SetUnSaveText();
        }

        /// <summary>
        /// Rebuilds an If. The first body keeps the rows after the If row, the else body keeps the
        /// rows after the else row, each with an add row, and an else row is added only if
        /// IsHaveElse. The end row is always added.
        /// </summary>
        public void EditIf(List<EasyItem> eiList, int selectedIndex)
        {
            // List 0 collects the If body and list 1 the else body.
            List<List<EasyItem>> difList = new List<List<EasyItem>>();
            difList.Add(new List<EasyItem>());
            difList.Add(new List<EasyItem>());
            bool isIF = false;
            bool isEl = false;
            // Rows are sorted into the two bodies by the If row and the else row at the head's
            // indent. The add row one indent deeper closes whichever body is open.
            foreach (EasyItem eef in eiList)
            {
                if (eef.EventList[1] is EventIF && eef.EventList[1].Indent == eiList[0].EventList[1].Indent)
                {
                    isIF = true;
                }
                else if (eef.EventList[1] is EventIfChoice && eef.EventList[1].Indent == eiList[0].EventList[1].Indent)
                {
                    isEl = true;
                }
                else if (eef.EventList[1] is EventAddItem && eef.EventList[1].Indent == eiList[0].EventList[1].Indent + 1)
                {
                    isIF = false;
                    isEl = false;
                }
                else if (eef.EventList[1] is EventIFEnd && eef.EventList[1].Indent == eiList[0].EventList[1].Indent)
                {

                }
                else
                {
                    if (isIF)
                    {
                        difList[0].Add(eef);
                    }
                    else if (isEl)
                    {
                        difList[1].Add(eef);
                    }
                }
            }
            // A cancelled edit, or getting the same head back, leaves the rows untouched.
            EventBase getEvents = EventEditorLoader.Instance.Edit(eiList[0].EventList[1], true, 1, false, EventID.ShowPicFormat);
            if (getEvents == null)
            {
                return;
            }
            easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex - 1 : 0);
            if (getEvents == eiList[0].EventList[1])
            {
                return;
            }
            // The old block is removed and rebuilt from selectedIndex onward.
            for (int i = 0; i < eiList.Count; i++)
            {
                _EasyList.Remove(eiList[i]);
            }
            eiList = new List<EasyItem>();
            eiList.Add(EventNewClass.DiffAdd(getEvents, 0));
            foreach (EasyItem ex in difList[0])
            {
                eiList.Add(ex);
            }
            eiList.Add(EventNewClass.GetToolItemIF(getEvents.Indent + 1, getEvents, EventID.NULL));
            EventIFEnd enew = new EventIFEnd();
            enew.Indent = getEvents.Indent;
            enew.IsFold = getEvents.IsFold;
            enew.FoldIndent = getEvents.IsFold > 0 ? getEvents.FoldIndent + 1 : getEvents.FoldIndent;
            // Only IfFormat heads pass their description to the end row and can have an else part;
            // an IfFormatEx head gets neither.
            if (getEvents.Code == EventID.IfFormat)
            {
                EventIF eIF = (getEvents as EventIF);
                enew.Description = eIF.Description;
                if (eIF.IsHaveElse)
                {
                    EventIfChoice eic = new EventIfChoice();
                    eic.Indent = eIF.Indent;
                    eic.IsFold = eIF.IsFold;
                    eic.FoldIndent = eIF.IsFold > 0 ? eIF.FoldIndent + 1 : eIF.FoldIndent;

                    eiList.Add(EventNewClass.DiffAdd(eic, 0));
                    foreach (EasyItem ex in difList[1])
                    {
                        eiList.Add(ex);
                    }
                    eiList.Add(EventNewClass.GetToolItemIF(getEvents.Indent + 1, getEvents, EventID.NULL));
                }
            }
            eiList.Add(EventNewClass.DiffAdd(enew, 0));
            for (int i = 0; i < eiList.Count; i++)
            {
                _EasyList.Insert(selectedIndex + i, eiList[i]);
            }

            easyList.SelectedIndex = (selectedIndex > 0 ? selectedIndex : 0);
        }
        #endregion

        #region 剪切粘贴
        private void Command_Cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is enabled when the topmost selected row, by list index, can be edited and is
            // not a tool row.
            if (easyList.SelectedItems != null && easyList.SelectedItems.Count > 0)
            {
                Dictionary<int, EasyItem> tempDic = new Dictionary<int, EasyItem>();
                for (int i = 0; i < easyList.SelectedItems.Count; i++)
                {
                    for (int j = 0; j < EasyList.Count; j++)
                    {
                        if ((easyList.SelectedItems[i] as EasyItem) == EasyList[j] && !tempDic.ContainsKey(j))
                        {
                            tempDic.Add(j, easyList.SelectedItems[i] as EasyItem);
                            break;
                        }
                    }
                }
                List<int> _selectedKeyI = tempDic.Keys.ToList();
                _selectedKeyI.Sort();
                e.CanExecute = easyList.SelectedIndex >= 0 && !EventNewClass.NoCanEdit(tempDic[_selectedKeyI[0]].EventList[1]) && tempDic[_selectedKeyI[0]].EventList[1].Code != EventID.NULL;
                _selectedKeyI.Clear();
                _selectedKeyI = null;
                tempDic.Clear();
                tempDic = null;
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        private void Command_Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copy, then delete, on the current selection; each adds its own record.
            Command_Copy_Executed(null, null);
            Command_Delete_Executed(null, null);
        }

        private void Command_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same test as cut.
            if (easyList.SelectedItems != null && easyList.SelectedItems.Count > 0)
            {
                Dictionary<int, EasyItem> tempDic = new Dictionary<int, EasyItem>();
                for (int i = 0; i < easyList.SelectedItems.Count; i++)
                {
                    for (int j = 0; j < EasyList.Count; j++)
                    {
                        if ((easyList.SelectedItems[i] as EasyItem) == EasyList[j] && !tempDic.ContainsKey(j))
                        {
                            tempDic.Add(j, easyList.SelectedItems[i] as EasyItem);
                            break;
                        }
                    }
                }
                List<int> _selectedKeyI = tempDic.Keys.ToList();
                _selectedKeyI.Sort();
                e.CanExecute = easyList.SelectedIndex >= 0 && !EventNewClass.NoCanEdit(tempDic[_selectedKeyI[0]].EventList[1]) && tempDic[_selectedKeyI[0]].EventList[1].Code != EventID.NULL;
                _selectedKeyI.Clear();
                _selectedKeyI = null;
                tempDic.Clear();
                tempDic = null;
            }
            else
            {
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        public void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (easyList.SelectedItem == null) { return; }
            int singleIndex = 0;
            // With several rows selected, singleIndex becomes the topmost one by list index.
            if (easyList.SelectedItems != null && easyList.SelectedItems.Count > 1)
            {
                Dictionary<int, EasyItem> tempDic = new Dictionary<int, EasyItem>();
                for (int i = 0; i < easyList.SelectedItems.Count; i++)
                {
                    for (int j = 0; j < EasyList.Count; j++)
                    {
                        if ((easyList.SelectedItems[i] as EasyItem) == EasyList[j] && !tempDic.ContainsKey(j))
                        {
                            tempDic.Add(j, easyList.SelectedItems[i] as EasyItem);
                            break;
                        }
                    }
                }
                List<int> _selectedKeyI = tempDic.Keys.ToList();
                _selectedKeyI.Sort();
                singleIndex = _selectedKeyI[0];
            }
            else
            {
                singleIndex = easyList.SelectedIndex;
            }
            // The topmost selected row decides whether a branch delete is allowed.
            EasyItem fighEasyItem = EasyList[singleIndex];
            List<EventBase> tempStartList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            int tempIndex = easyList.SelectedIndex;
            // A selection whose top row is a branch head is refused unless at least three rows are
            // selected.
            if (EventNewClass.IsEasyDiffStart(fighEasyItem.EventList[1].Code) && easyList.SelectedItems.Count < 3)
            {
                return;
            }
            List<int> tempSelList = new List<int>();
            ObservableCollection<EasyItem> easyItems = new ObservableCollection<EasyItem>();
            // Every row, selected or not, is deep-copied into a new collection that then replaces
            // the old one, so no row object is shared with what was shown before.
            for (int tempI = 0; tempI < EasyList.Count; tempI++)
            {
                for (int i = 0; i < easyList.SelectedItems.Count; i++)
                {
                    if ((EasyItem)easyList.SelectedItems[i] == EasyList[tempI])
                    {
                        tempSelList.Add(tempI);
                        break;
                    }
                }
                easyItems.Add((EasyItem)ProjectClass.DeepCopy(EasyList[tempI]));
            }
            // Walks backwards so that removals do not shift the indices still to be visited.
            // Selected tool rows (the add-prompt text or ">") are kept.
            for (int i = tempSelList.Count - 1; i >= 0; i--)
            {
                int index = tempSelList[i];
                if (easyItems[index].Text != "> 双击添加新的剧情" && easyItems[index].Text != ">")
                {
                    easyItems.RemoveAt(index);
                }
            }
            // Tool-row cleanup: of two adjacent tool rows the upper one is removed, and a tool row
            // not followed by an end, else or EndCombin row is removed.
            for (int i = easyItems.Count - 1; i >= 0; i--)
            {
                if (i - 1 >= 0 && easyItems[i].EventList[1].Code == EventID.NULL && easyItems[i - 1].EventList[1].Code == EventID.NULL)
                {
                    easyItems.Remove(easyItems[i - 1]);
                }
                if (i + 1 < easyItems.Count && easyItems[i].EventList[1].Code == EventID.NULL && easyItems[i + 1].EventList[1].Code != EventID.EndButtonDif && easyItems[i + 1].EventList[1].Code != EventID.EndButtonDif && easyItems[i + 1].EventList[1].Code != EventID.EndDIA && easyItems[i + 1].EventList[1].Code != EventID.EndIF && easyItems[i + 1].EventList[1].Code != EventID.EndDifChose && easyItems[i + 1].EventList[1].Code != EventID.IFEe && easyItems[i + 1].EventList[1].Code != EventID.IFE && easyItems[i + 1].EventList[1].Code != EventID.EndCombin)
                {
                    easyItems.Remove(easyItems[i]);
                }
            }
            // The list is unbound first, then bound to the new collection.
            easyList.ItemsSource = null;
            EasyList = easyItems;
            easyList.ItemsSource = EasyList;

            bool IsSelectFirst = false;
            // When the row now at singleIndex (or at 0 if singleIndex is out of range) is a tool
            // row, the selection stays on it if it starts a branch body, and otherwise moves up
            // one.
            if (EasyList[singleIndex >= 0 && singleIndex < EasyList.Count ? singleIndex : 0].EventList[1].Code == EventID.NULL)
            {
                if (EventNewClass.IsDiffFirst(singleIndex, EasyList))
                {
                    IsSelectFirst = true;
                }
                else
                {
                    singleIndex--;
                }

            }
            // An index past the end falls back to 0 before the links are refreshed.
            if (singleIndex >= EasyList.Count)
            {
                singleIndex = 0;
            }
            UpdateUpDown(singleIndex, -1, IsSelectFirst);
            EventNewClass.UpdateDiffMinPic(EasyList, 0);
            DataToTag();
            EventNewClass.UpdateMapInfo();
            ProjectClass.SetUnSaveText();
            // The selection is cleared and then set, so a change is raised for the new index even
            // when it equals the old one.
            easyList.SelectedIndex = -1;
            easyList.SelectedItem = null;


            easyList.SelectedIndex = singleIndex >= EasyList.Count ? EasyList.Count - 1 : (singleIndex >= 0 ? singleIndex : 0);
            UpdateEasyImage();
            int tempE = easyList.SelectedIndex;
            List<EventBase> tempBackList = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), tempStartList, tempBackList, RecordType.UpdateEvent, tempIndex, tempE));
        }

        /// <summary>
        /// 选择所有项目
        /// </summary>
        private void Command_SelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Command_SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Adds every row to SelectedItems one at a time.
            for (int i = 0; i < _EasyList.Count; i++)
            {
                easyList.SelectedItems.Add(_EasyList[i]);
            }
        }

        #region 更改姓名相关
        private void Command_SetName_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MenuIsTrue();
            e.Handled = true;
        }

        private bool MenuIsTrue()
        {
            // True when any row flagged IsSelected holds a text event. It enables the name and
            // speed commands.
            List<EasyItem> ffv = GetSelectEasyItem();
            bool temp = false;
            if (ffv != null && ffv.Count > 0)
            {
                for (int i = 0; i < ffv.Count; i++)
                {
                    EventBase[] bb = ffv[i].EventList;
                    if (bb != null && bb.Length > 0)
                    {
                        for (int j = 0; j < bb.Length; j++)
                        {
                            if (bb[j] != null && bb[j].Code == EventID.PlainTextFormat)
                            {
                                temp = true;
                                break;
                            }
                        }
                    }
                }
            }
            return temp;
        }

        public List<EasyItem> GetSelectEasyItem()
        {
            // Reads the IsSelected flags, which can differ from easyList.SelectedItems.
            return EasyList.Where(t => t.IsSelected).ToList();
        }

        public List<int> GetSelectIndex()
        {
            List<int> tempIndex = new List<int>();
            // With no selection, row 0 is selected first, which raises SelectionChanged. The
            // result lists the selected indices in list order.
            if (easyList.SelectedItems == null || easyList.SelectedItems.Count == 0)
            {
                easyList.SelectedIndex = 0;
            }
            for (int i = 0; i < easyList.Items.Count; i++)
            {
                if (easyList.SelectedItems.Contains(easyList.Items[i]))
                {
                    tempIndex.Add(i);
                }
            }
            return tempIndex;
        }

        public EasyItem GetSelectEasyItemFirst()
        {
            // With no selection, row 0 is selected before it is returned.
            if (easyList.SelectedIndex < 0)
            {
                easyList.SelectedIndex = 0;
            }
            return EasyList[easyList.SelectedIndex];
        }


        #endregion

        #region 预览图相关

        public void UpdateEasyImage(bool isLoadAll = true)
        {
            // In browser mode thumbnails are dropped and the first column is collapsed to width 0.
            // Otherwise the worker renders every row, or only the rows flagged IsSelected.
            if (!GlobalStaticVar.UserTR.IsBrowser)
            {
                if (isLoadAll)
                {
                    ShowAllEasyMiniImage(_EasyList.ToList());
                }
                else
                {
                    List<EasyItem> tempItemList = GetSelectEasyItem();
                    if (tempItemList != null && tempItemList.Count > 0)
                    {
                        ShowAllEasyMiniImage(tempItemList);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _EasyList.Count; i++)
                {
                    _EasyList[i].MiniImage = null;
                    _EasyList[i].FirstColumnWidth = 0;
                }
            }
        }
        #region 异步更新

        private BackgroundWorker worker;

        public void ShowAllEasyMiniImage(List<EasyItem> tempItems)
        {
            if (!GlobalStaticVar.UserTR.IsBrowser)
            {
                // Any earlier worker is asked to cancel, unsubscribed and disposed before a new
                // one starts with the given rows.
                if (worker != null)
                {
                    worker.CancelAsync();
                    worker.DoWork -= worker_DoWork;
                    worker.ProgressChanged -= worker_ProgressChanged;
                    worker.RunWorkerCompleted -= worker_RunWorkerCompleted;
                    worker.Dispose();
                    worker = null;
                }
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += worker_DoWork;
                worker.ProgressChanged += worker_ProgressChanged;
                worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                worker.RunWorkerAsync(tempItems);
            }
            else
            {
                for (int i = 0; i < _EasyList.Count; i++)
                {
                    _EasyList[i].MiniImage = null;
                    _EasyList[i].FirstColumnWidth = 0;
                }
            }
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Disposes whatever worker the field holds when the run completes.
            if (worker != null)
            {
                worker.Dispose();
            }
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reported indices outside the list are ignored.
            if (e.ProgressPercentage >= 0 && e.ProgressPercentage < _EasyList.Count)
            {
                _EasyList[e.ProgressPercentage].MiniImage = e.UserState as BitmapImage;
            }
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread, but each thumbnail is rendered on the UI thread through a
            // synchronous Dispatcher.Invoke at Background priority, one row per call.
            List<EasyItem> tempItems = e.Argument as List<EasyItem>;
            if (tempItems != null && tempItems.Count > 0)
            {
                for (int i = 0; i < tempItems.Count; i++)
                {
                    // The loop ends early once isUpdateMinImage is cleared, for example during a
                    // paste.
                    if (e.Cancel || !isUpdateMinImage)
                    {
                        break;
                    }
                    try
                    {
                        // Invoke is synchronous, so the captured loop index i cannot change while
                        // the delegate runs.
                        this.Dispatcher.Invoke(
                                           new Action(
                                               delegate
                                               {
                                                   if (i >= 0 && i < tempItems.Count && isUpdateMinImage)
                                                   {

                                                       BitmapImage bt_item = tempItems[i].GetMiniImage();
                                                       // The bitmap is stored only when the worker field is
                                                       // set and has no cancellation pending.
                                                       if (worker != null && !worker.CancellationPending)
                                                       {
                                                            tempItems[i].MiniImage = bt_item;
                                                       }
                                                       // A width of 66 opens the thumbnail column.
                                                       tempItems[i].FirstColumnWidth = 66;
                                                   }
                                               }
                                           ), System.Windows.Threading.DispatcherPriority.Background
                                       );
                    }
                    catch (Exception ee)
                    {
                        // A failure is logged and the loop moves on to the next row.
                        BrineLin.LogClass.RuningLog("EventListEasy-worker_DoWork操作异常，详细信息：" + ee.Message + "\r\n堆栈信息：" + ee.StackTrace);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region 更改姓名相关
        private void Command_SetName_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetName();
        }
        public void SetName()
        {
            // Colour starts at the project's message font colour and name starts empty, in case no
            // selected row holds text.
            string Skip_Mess_font_color = GlobalTempVar.Pdata.System.FontColor_MSG;
            string Skip_Mess_font_name = "";

            List<EasyItem> listEasy = GetSelectEasyItem();
            if (listEasy == null)
            {
                return;
            }
            for (int i = 0; i < listEasy.Count; i++)
            {
                EventBase[] eventBase = listEasy[i].EventList;
                if (eventBase != null)
                {
                    for (int j = 0; j < eventBase.Length; j++)
                    {
                        if (eventBase[j] != null && eventBase[j].Code == EventID.PlainTextFormat)
                        {
                            EventText ett = (EventText)eventBase[j];
                            // The first row seeds the name and colour. If it holds several text
                            // events, the last of them is kept.
                            if (i == 0)
                            {
                                Skip_Mess_font_name = ett.RoleName;
                                Skip_Mess_font_color = ett.RoleColor;
                            }
                            else
                            {
                                // A later text event that differs replaces the value with the
                                // mixed-name or mixed-colour marker.
                                if (Skip_Mess_font_name != ett.RoleName)
                                {
                                    Skip_Mess_font_name = "(多种姓名...)";
                                }
                                if (Skip_Mess_font_color != ett.RoleColor)
                                {
                                    Skip_Mess_font_color = "多种颜色";
                                }
                            }
                        }
                    }
                }
            }
            // The dialog is modal, so the lines below run only after it closes.
            UpdateNameWin dialog = new UpdateNameWin(Skip_Mess_font_name, Skip_Mess_font_color);
            dialog.ShowDialog();
            bool isUpdate = false;
            if (dialog.IsOk)
            {
                for (int i = 0; i < listEasy.Count; i++)
                {
                    EventBase[] eventBase = listEasy[i].EventList;
                    for (int j = 0; j < eventBase.Length; j++)
                    {
                        if (eventBase[j] != null && eventBase[j].Code == EventID.PlainTextFormat)
                        {
                            EventText ett = (EventText)eventBase[j];
                            // The name is kept while the dialog still shows the mixed-name marker,
                            // and the colour is kept when the dialog reports several colours.
                            if (dialog.SetName != "(多种姓名...)")
                            {
                                ett.RoleName = dialog.SetName;
                            }
                            if (!dialog.isMultiColor)
                            {
                                ett.RoleColor = dialog.SetColor;
                            }
                            isUpdate = true;
                        }
                    }
                }
            }
            // Only the unsaved mark is set; no record is added and Tag is not synced here.
            if (isUpdate)
            {
                ProjectClass.SetUnSaveText();
            }
        }
        #endregion

        #region 速度
        private void Command_SetSpeed_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MenuIsTrue();
            e.Handled = true;
        }

        private void Command_SetSpeed_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetSpeed();
        }
        public void SetSpeed()
        {

            // Modal dialog; on OK, its speed is applied to every text event in the rows flagged
            // IsSelected.
            TalkSpeed usWin = new TalkSpeed();
            usWin.ShowDialog();
            bool isUpdate = false;
            if (usWin.IsOK)
            {
                List<EasyItem> listEasy = GetSelectEasyItem();
                for (int i = 0; i < listEasy.Count; i++)
                {
                    EventBase[] eventBase = listEasy[i].EventList;
                    for (int j = 0; j < eventBase.Length; j++)
                    {
                        if (eventBase[j] != null && eventBase[j].Code == EventID.PlainTextFormat)
                        {
                            (((EventText)eventBase[j])).TalkSpeed = usWin.Speed;
                            isUpdate = true;
                        }
                    }
                }
            }
            if (isUpdate)
            {
                ProjectClass.SetUnSaveText();
            }
        }
        #endregion

        #endregion

        #region 快速修改
        #region 双击添加新的事件
        private void easyList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoubleClickAdd();
        }

        private void DoubleClickAdd()
        {
            // Reads the selected row. A negative index returns at once.
            int index = easyList.SelectedIndex;
            if (index < 0 || index > EasyList.Count)
            {
                return;
            }
            EasyItem easyItem = EasyList[index];
            if (easyItem == null || !easyItem.CanUse)
            {
                return;
            }
            // Double-clicking a comment row adds a copy below it, with a deep copy of its view
            // data, then renders that copy's thumbnail and selects it.
            if (easyItem.EventList[1].Code == EventID.Comment)
            {
                ExpendBefore(index);
                if (index + 1 < EasyList.Count && EasyList[index + 1] != null)
                {
                    EasyList[index + 1].MiniImage = EasyList[index + 1].GetMiniImage();
                }
                easyList.SelectedIndex = index + 1;
            }
            else if (easyItem.EventList[1].Code == EventID.NULL)
            {
                // Double-clicking a tool row inserts an empty row in its place, which pushes the
                // tool row down, and selects the new row.
                InsertEasyItem(easyItem.EventList[1].Indent, index);
                if (index >= 0 && index < EasyList.Count && EasyList[index] != null)
                {
                    EasyList[index].MiniImage = EasyList[index].GetMiniImage();
                }
                easyList.SelectedIndex = index;
            }
        }
        #endregion

        #region 复读
        private void ExpendBefore(int Index)
        {
            // Adds an empty row after Index that carries a deep copy of Index's view data, then
            // refreshes the new row's links.
            EasyItem easyItem = EasyList[Index];
            EasyItem AddItem = EventNewClass.GetNewItemEx(easyItem.EventList[1].Indent);
            AddItem.V_data = (ViewData)ProjectClass.DeepCopy(easyItem.V_data);
            TempVar.MainForm.eventList.listEasy.EasyList.Insert(Index + 1, AddItem);
            UpdateUpDown(Index + 1, -1, false);
            ProjectClass.SetUnSaveText();
        }
        #endregion

        /// <summary>
        /// 插入新的事件
        /// </summary>
        /// <param name="indent">缩进</param>
        /// <param name="index">插入的索引</param>
        public void InsertEasyItem(int indent, int index)
        {
            // Needs a selection. The new row goes before index and its links are refreshed.
            if (easyList.SelectedItem == null) { return; }
            EasyItem easyItem = EventNewClass.GetNewItemEx(indent);
            TempVar.MainForm.eventList.listEasy.EasyList.Insert(index, easyItem);
            UpdateUpDown(index, -1, false);
            ProjectClass.SetUnSaveText();
        }
        #endregion

        public EasyItem GetSelectTopEasy()
        {
            // First row flagged IsSelected in list order, or null.
            List<EasyItem> eeList = GetSelectEasyItem();
            if (eeList != null && eeList.Count > 0)
            {
                return eeList[0];
            }
            return null;
        }


        public void SetListSelection(int index)
        {
            try
            {
                // A row with a positive left padding, past row 0, is redirected to the index
                // GetrealIndex returns. Exceptions are ignored.
                if (index < EasyList.Count && index > 0)
                {
                    if (EasyList[index].Padding.Left > 0)
                    {
                        index = GetrealIndex(index);
                    }
                }
                easyList.SelectedIndex = index;
                easyList.ScrollIntoView(easyList.SelectedItem);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Running result of getRealIndexFun. GetrealIndex seeds it with the start index.
        /// </summary>
        private int now;
        private int getRealIndexFun(int i)
        {
            try
            {
                // Walks up from i. A branch head with IsFold 1 that is shallower than the current
                // candidate becomes the candidate, and the first branch head with zero left
                // padding ends the walk. For example, row 10 at indent 2, under a folded head at 7
                // (indent 1, padded) inside an unpadded head at 3, gives 7.
                for (int j = i - 1; (j >= 0); j--)
                {
                    if (EasyList[j].EventList[1].Code == EventID.CreateDifferenceFormat || EasyList[j].EventList[1].Code == EventID.CreateDIAFormat || EasyList[j].EventList[1].Code == EventID.CreateDIAFormatEx2 || EasyList[j].EventList[1].Code == EventID.CreateButtonFormat || EasyList[j].EventList[1].Code == EventID.IfFormat)
                    {
                        if (EasyList[j].EventList[1].IsFold == 1 && EasyList[j].EventList[1].Indent < EasyList[now].EventList[1].Indent)
                        {
                            now = j;
                        }
                        if (EasyList[j].Padding.Left == 0)
                        {
                            return now;
                        }
                    }
                }
                return now;
            }
            catch (Exception)
            { return 0; }
        }
        private int GetrealIndex(int i)
        {
            // now must be reset before each walk because getRealIndexFun compares against it.
            now = i;
            return getRealIndexFun(i);
        }

        public void EasylistSelectChang()
        {
            // With null arguments the Ctrl/Shift handling is skipped and only the refresh part
            // runs.
            easyList_SelectionChanged(null, null);
        }
        /// <summary>
        /// Set while this class changes the selection itself. The handler returns early while it is
        /// true.
        /// </summary>
        public bool isSelecting = false;
        /// <summary>
        /// Counts handler calls; every 30th call forces a garbage collection.
        /// </summary>
        private int clickChangedCount = 0;
        private void easyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            clickChangedCount++;
            try
            {
                // The Edit menu caption switches to the standard-edit text for branch rows and
                // DiffItem or DiffVit rows.
                if (easyList.SelectedItem != null)
                {
                    EasyItem easyItem = this.EasyList[easyList.SelectedIndex];
                    if (EventNewClass.IsDif(easyItem.EventList[1]) || easyItem.EventList[1].Code == EventID.DiffItem || easyItem.EventList[1].Code == EventID.DiffVit)
                    {
                        EditItem.Header = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CONTEXTMENU_STANDARDEDIT");
                    }
                    else
                    {
                        EditItem.Header = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("CONTEXTMENU_EDIT");
                    }
                }
                // Before the control is loaded only the caption is updated.
                if (!this.IsLoaded)
                {
                    return;
                }
                if (isSelecting)
                {
                    return;
                }
                // Rows that left the selection lose their IsSelected flag.
                if (e != null && e.RemovedItems != null && e.RemovedItems.Count > 0)
                {
                    foreach (EasyItem item in e.RemovedItems)
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
                // Ctrl alone or Shift alone; combined modifiers do not match either test.
                if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)   //按下Ctrl键
                {
                    if (e != null)
                    {
                        if ((e.AddedItems != null && e.AddedItems.Count > 0) || (e.RemovedItems != null && e.RemovedItems.Count > 0))
                        {
                            // For Shift, when the range touches a branch marker (head, end, else,
                            // Combin, ButtonDif or None), the selection is widened to whole
                            // blocks. waitFir and waitLast test the same set of codes.
                            if (Keyboard.Modifiers == ModifierKeys.Shift)
                            {
                                isSelecting = true;
                                if (e.AddedItems.Count > 0)
                                {
                                    List<EasyItem> addItems = new List<EasyItem>();
                                    Dictionary<int, EasyItem> keyValuePairs = new Dictionary<int, EasyItem>();
                                    addItems.Add(easyList.SelectedItem as EasyItem);
                                    bool waitFir = false;
                                    bool waitLast = false;
                                    // justDif tracks the shallowest indent in the range.
                                    int justDif = addItems[0].EventList[1].Indent;
                                    EventID firstCode = addItems[0].EventList[1].Code;
                                    if (firstCode == EventID.IfFormat || firstCode == EventID.IfFormatEx || firstCode == EventID.CreateDifferenceFormat || firstCode == EventID.CreateDIAFormat || firstCode == EventID.CreateDIAFormatEx2 || firstCode == EventID.Combin || firstCode == EventID.CreateButtonFormat || firstCode == EventID.EndDifChose || firstCode == EventID.EndIF || firstCode == EventID.EndDIA || firstCode == EventID.IFE || firstCode == EventID.EndButtonDif || firstCode == EventID.IFEe || firstCode == EventID.EndCombin || firstCode == EventID.ButtonDif || firstCode == EventID.None)
                                    {
                                        waitFir = true;
                                    }
                                    if (firstCode == EventID.IfFormat || firstCode == EventID.IfFormatEx || firstCode == EventID.CreateDifferenceFormat || firstCode == EventID.CreateDIAFormat || firstCode == EventID.CreateDIAFormatEx2 || firstCode == EventID.Combin || firstCode == EventID.CreateButtonFormat || firstCode == EventID.EndDifChose || firstCode == EventID.EndIF || firstCode == EventID.EndDIA || firstCode == EventID.IFE || firstCode == EventID.EndButtonDif || firstCode == EventID.IFEe || firstCode == EventID.EndCombin || firstCode == EventID.ButtonDif || firstCode == EventID.None)
                                    {
                                        waitLast = true;
                                    }
                                    foreach (object item in e.AddedItems)
                                    {
                                        EasyItem Item = item as EasyItem;
                                        EventID itemCode = Item.EventList[1].Code;
                                        if (Item.EventList[1].Indent < justDif)
                                        {
                                            justDif = Item.EventList[1].Indent;
                                        }
                                        if (itemCode != EventID.NULL)
                                        {
                                            addItems.Add(Item);
                                        }
                                        if (itemCode == EventID.IfFormat || itemCode == EventID.IfFormatEx || itemCode == EventID.CreateDifferenceFormat || itemCode == EventID.CreateDIAFormat || itemCode == EventID.CreateDIAFormatEx2 || itemCode == EventID.Combin || itemCode == EventID.CreateButtonFormat || itemCode == EventID.EndDifChose || itemCode == EventID.EndIF || itemCode == EventID.EndDIA || itemCode == EventID.IFE || itemCode == EventID.EndButtonDif || itemCode == EventID.IFEe || itemCode == EventID.EndCombin || itemCode == EventID.ButtonDif || itemCode == EventID.None)
                                        {
                                            waitFir = true;
                                        }

                                        if (itemCode == EventID.IfFormat || itemCode == EventID.IfFormatEx || itemCode == EventID.CreateDifferenceFormat || itemCode == EventID.CreateDIAFormat || itemCode == EventID.CreateDIAFormatEx2 || itemCode == EventID.Combin || itemCode == EventID.CreateButtonFormat || itemCode == EventID.EndDifChose || itemCode == EventID.EndIF || itemCode == EventID.EndDIA || itemCode == EventID.IFE || itemCode == EventID.EndButtonDif || itemCode == EventID.IFEe || itemCode == EventID.EndCombin || itemCode == EventID.ButtonDif || itemCode == EventID.None)
                                        {
                                            waitLast = true;
                                        }
                                    }
                                    // Rows are mapped to list indices and sorted to find the first
                                    // and the last.
                                    if (waitFir)
                                    {
                                        for (int i = 0; i < addItems.Count; i++)
                                        {
                                            for (int j = 0; j < _EasyList.Count; j++)
                                            {
                                                if (addItems[i] == _EasyList[j])
                                                {
                                                    if (!keyValuePairs.ContainsKey(j))
                                                    {
                                                        keyValuePairs.Add(j, _EasyList[j]);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        keyValuePairs = keyValuePairs.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

                                        int tempFir = keyValuePairs.Keys.First();
                                        int tempLast = keyValuePairs.Keys.Last();

                                        // ValidateDiff clears waitLast when every head in the
                                        // range has its matching end, so no widening is needed.
                                        waitLast = ValidateDiff(tempFir, tempLast, waitLast);
                                        EasyItem tempEs;
                                        EasyItem tempEs1;
                                        tempEs = keyValuePairs[tempFir];
                                        tempEs1 = keyValuePairs[tempLast];
                                        // Otherwise the start moves up to the nearest head, text
                                        // or comment row whose indent is justDif, justDif - 1 or
                                        // justDif - 2.
                                        if (waitLast && tempEs != null)
                                        {
                                            if (tempEs.EventList[1].Indent > 0 || tempEs.EventList[1].Code == EventID.None)
                                            {
                                                for (int i = tempFir; i >= 0; i--)
                                                {
                                                    #region
                                                    if (_EasyList[i].EventList[1].Indent == justDif || _EasyList[i].EventList[1].Indent == justDif - 1 || _EasyList[i].EventList[1].Indent == justDif - 2)
                                                    {
                                                        EventID backCode = _EasyList[i].EventList[1].Code;
                                                        if (backCode == EventID.IfFormat || backCode == EventID.IfFormatEx || backCode == EventID.CreateDifferenceFormat || backCode == EventID.CreateDIAFormat || backCode == EventID.CreateDIAFormatEx2 || backCode == EventID.Combin || backCode == EventID.CreateButtonFormat || backCode == EventID.PlainTextFormat || backCode == EventID.Comment)
                                                        {
                                                            tempFir = i;
                                                            break;
                                                        }
                                                    }
                                                    #endregion
                                                }
                                            }
                                        }
                                        // The range is checked again after the start has moved.
                                        waitLast = ValidateDiff(tempFir, tempLast, waitLast);
                                        if (tempEs1 != null)
                                        {
                                            EventID lastCode = tempEs1.EventList[1].Code;
                                            if (tempEs1.EventList[1].Indent > 0 || lastCode == EventID.IfFormat || lastCode == EventID.IfFormatEx || lastCode == EventID.CreateDifferenceFormat || lastCode == EventID.CreateDIAFormat || lastCode == EventID.CreateDIAFormatEx2 || lastCode == EventID.Combin || lastCode == EventID.CreateButtonFormat || lastCode == EventID.EndDifChose || lastCode == EventID.None)
                                            {
                                                for (int i = tempLast; i < _EasyList.Count; i++)
                                                {
                                                    // A last row coded None extends over the None rows
                                                    // that follow it. Otherwise the end moves down to
                                                    // the next end row at one of those three indents.
                                                    if (lastCode == EventID.None)
                                                    {
                                                        if (i + 1 < _EasyList.Count)
                                                        {
                                                            if (_EasyList[i + 1].EventList[1].Code != EventID.None)
                                                            {
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                tempLast = i + 1;
                                                            }
                                                        }
                                                    }
                                                    else if (waitLast)
                                                    {
                                                        #region
                                                        if (_EasyList[i].EventList[1].Indent == justDif || _EasyList[i].EventList[1].Indent == justDif - 1 || _EasyList[i].EventList[1].Indent == justDif - 2)
                                                        {

                                                            if (_EasyList[i].EventList[1].Code == EventID.EndIF || _EasyList[i].EventList[1].Code == EventID.EndDIA || _EasyList[i].EventList[1].Code == EventID.EndCombin || _EasyList[i].EventList[1].Code == EventID.EndButtonDif)
                                                            {
                                                                tempLast = i;
                                                                break;
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                }
                                            }
                                        }
                                        // These additions re-enter the handler, which returns
                                        // early because isSelecting is set.
                                        for (int i = tempFir; i <= tempLast; i++)
                                        {
                                            easyList.SelectedItems.Add(_EasyList[i]);
                                        }
                                    }
                                    isSelecting = false;
                                    return;
                                }
                            }
                            else
                            {
                                isSelecting = true;
                                // For Ctrl, clicking a marker row selects its whole block.
                                // End-type rows first walk up to their head, and the range then
                                // runs down to the end row at the clicked row's indent, or over
                                // following None rows for None.
                                if (e.AddedItems.Count > 0)
                                {
                                    EasyItem addItem = e.AddedItems[0] as EasyItem;
                                    EventID addCode = addItem.EventList[1].Code;
                                    if (addCode == EventID.IfFormat || addCode == EventID.IfFormatEx || addCode == EventID.CreateDifferenceFormat || addCode == EventID.CreateDIAFormat || addCode == EventID.CreateDIAFormatEx2 || addCode == EventID.Combin || addCode == EventID.CreateButtonFormat || addCode == EventID.EndDifChose || addCode == EventID.EndIF || addCode == EventID.EndDIA || addCode == EventID.IFE || addCode == EventID.EndButtonDif || addCode == EventID.IFEe || addCode == EventID.EndCombin || addCode == EventID.ButtonDif || addCode == EventID.None)
                                    {
                                        int itemIndex = 0;
                                        for (int i = 0; i < _EasyList.Count; i++)
                                        {
                                            if (addItem == _EasyList[i])
                                            {
                                                itemIndex = i;
                                                break;
                                            }
                                        }
                                        if (addCode == EventID.EndDifChose || addCode == EventID.EndIF || addCode == EventID.EndDIA || addCode == EventID.IFE || addCode == EventID.EndButtonDif || addCode == EventID.IFEe || addCode == EventID.EndCombin || addCode == EventID.ButtonDif || addCode == EventID.None)
                                        {
                                            for (int i = itemIndex; i >= 0; i--)
                                            {
                                                #region
                                                if (_EasyList[i].EventList[1].Indent == addItem.EventList[1].Indent || _EasyList[i].EventList[1].Indent == addItem.EventList[1].Indent - 1 || _EasyList[i].EventList[1].Indent == addItem.EventList[1].Indent - 2)
                                                {
                                                    EventID backCode = _EasyList[i].EventList[1].Code;
                                                    if (backCode == EventID.IfFormat || backCode == EventID.IfFormatEx || backCode == EventID.CreateDifferenceFormat || backCode == EventID.CreateDIAFormat || backCode == EventID.CreateDIAFormatEx2 || backCode == EventID.Combin || backCode == EventID.CreateButtonFormat || backCode == EventID.PlainTextFormat || backCode == EventID.Comment)
                                                    {
                                                        itemIndex = i;
                                                        break;
                                                    }
                                                }
                                                #endregion
                                            }
                                        }
                                        int itemIndex1 = 0;
                                        for (int i = itemIndex; i < _EasyList.Count; i++)
                                        {
                                            if (addCode == EventID.None || addCode == EventID.PlainTextFormat || addCode == EventID.Comment)
                                            {
                                                if (i + 1 < _EasyList.Count)
                                                {
                                                    if (_EasyList[i + 1].EventList[1].Code != EventID.None)
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        itemIndex1 = i + 1;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                #region
                                                if (_EasyList[i].EventList[1].Indent == addItem.EventList[1].Indent)
                                                {
                                                    if (_EasyList[i].EventList[1].Code == EventID.EndIF || _EasyList[i].EventList[1].Code == EventID.EndDIA || _EasyList[i].EventList[1].Code == EventID.EndCombin || _EasyList[i].EventList[1].Code == EventID.EndButtonDif)
                                                    {
                                                        itemIndex1 = i;
                                                        break;
                                                    }
                                                }
                                                #endregion
                                            }
                                        }
                                        for (int i = itemIndex; i <= itemIndex1; i++)
                                        {
                                            easyList.SelectedItems.Add(_EasyList[i]);
                                        }
                                        // This path also refreshes the game scene and returns,
                                        // skipping the tail of the handler.
                                        isSelecting = false;
                                        UpdateMainSence();
                                        return;
                                    }
                                }
                            }
                            isSelecting = false;
                            // A Ctrl click that removed rows touching a branch marker puts them
                            // back, so a block cannot be partly deselected this way.
                            if (e.RemovedItems.Count > 0)
                            {
                                bool waitLast = false;
                                int justDif = (e.RemovedItems[0] as EasyItem).EventList[1].Indent;
                                foreach (object item in e.RemovedItems)
                                {
                                    EasyItem Item = item as EasyItem;
                                    EventID itemCode = Item.EventList[1].Code;
                                    if (Item.EventList[1].Indent < justDif)
                                    {
                                        justDif = Item.EventList[1].Indent;
                                    }
                                    if (itemCode == EventID.IfFormat || itemCode == EventID.IfFormatEx || itemCode == EventID.CreateDifferenceFormat || itemCode == EventID.CreateDIAFormat || itemCode == EventID.CreateDIAFormatEx2 || itemCode == EventID.Combin || itemCode == EventID.CreateButtonFormat || itemCode == EventID.EndDifChose || itemCode == EventID.EndIF || itemCode == EventID.EndDIA || itemCode == EventID.IFE || itemCode == EventID.EndButtonDif || itemCode == EventID.IFEe || itemCode == EventID.EndCombin || itemCode == EventID.ButtonDif || itemCode == EventID.None)
                                    {
                                        waitLast = true;
                                    }
                                }
                                if (waitLast)
                                {
                                    isSelecting = true;
                                    foreach (object item in e.RemovedItems)
                                    {
                                        easyList.SelectedItems.Add(item as EasyItem);
                                    }
                                    isSelecting = false;
                                }
                            }
                        }
                    }
                }


                int index = this.easyList.SelectedIndex;
                // Branch ends, IFE and IFEe rows, and unusable rows other than None disable the
                // easy menu. Any other row enables it.
                if (index >= 0 && !isSelecting)
                {
                    if (EventNewClass.IsDiffEnd(EasyList[index].EventList[1].Code) ||
                        EasyList[index].EventList[1].Code == EventID.IFE ||
                        EasyList[index].EventList[1].Code == EventID.IFEe ||
                        (!EasyList[index].CanUse && EasyList[index].EventList[1].Code != EventID.None))
                    {
                        if (SetEasyMenuEnabled != null)
                        {
                            SetEasyMenuEnabled(false);
                        }
                    }
                    else
                    {
                        if (SetEasyMenuEnabled != null)
                        {
                            SetEasyMenuEnabled(true);
                        }
                    }
                    // The row's block is selected, then branch thumbnails, row thumbnails, the
                    // scene preview and the quick editors are refreshed.
                    EasyItem eeItem = _EasyList[index];
                    SelectItems(index, eeItem);
                    EventNewClass.UpdateDiffMinPic(_EasyList, index);
                    UpdateEasyImage();
                    UpdateMainSence();
                    ModifyButton(eeItem);
                }
                // The last tool row gets the add-prompt text again after every selection change.
                if (EasyList.Count > 0 && EasyList[EasyList.Count - 1].EventList[1].Code == EventID.NULL)
                {
                    EasyList[EasyList.Count - 1].Text = "> 双击添加新的剧情";
                }

                if (clickChangedCount >= 30)
                {
                    clickChangedCount = 0;
                    GC.Collect();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 判定当前shift多选之中的分歧数量是否属于多个分歧方案
        /// </summary>
        /// <param name="tempSelFirstIndex"></param>
        /// <param name="tempSelLastIndex"></param>
        /// <param name="tempDiff"></param>
        /// <returns></returns>
        private bool ValidateDiff(int tempSelFirstIndex,int tempSelLastIndex,bool tempDiff)
        {
            // Counts heads, ends and else rows between the two indices. When the head and end
            // counts match and each head finds an end of its kind at its own indent, the result
            // becomes false, meaning the range holds whole blocks. For example, an If at indent 0
            // and its EndIF give one pair, so the result is false.
            bool tempResult = tempDiff;
            List<EventBase> tempStartList = new List<EventBase>();
            List<EventBase> tempEndList = new List<EventBase>();
            List<EventBase> tempElseList = new List<EventBase>();
            // Combin counts as a head and EndCombin as its end.
            for (int tempSI = tempSelFirstIndex; tempSI <= tempSelLastIndex; tempSI++)
            {
                EventID tempCode = _EasyList[tempSI].EventList[1].Code;
                if (tempCode == EventID.IfFormat || tempCode == EventID.IfFormatEx || tempCode == EventID.CreateDifferenceFormat || tempCode == EventID.CreateDIAFormat || tempCode == EventID.CreateDIAFormatEx2 || tempCode == EventID.CreateButtonFormat || tempCode == EventID.Combin)
                {
                    tempStartList.Add(_EasyList[tempSI].EventList[1]);
                }
                else if (tempCode == EventID.EndIF || tempCode == EventID.EndDIA || tempCode == EventID.EndButtonDif || tempCode == EventID.EndCombin)
                {
                    tempEndList.Add(_EasyList[tempSI].EventList[1]);
                }
                else if (tempCode == EventID.EndDifChose || tempCode == EventID.IFE || tempCode == EventID.IFEe)
                {
                    tempElseList.Add(_EasyList[tempSI].EventList[1]);
                }
            }
            // Unequal counts, or no heads at all, return tempDiff unchanged.
            if (tempStartList.Count > 0 && tempStartList.Count == tempEndList.Count)
            {
                try
                {
                    int tempAllCount = 0;
                    int firIndent = tempStartList[0].Indent;
                    for (int i = 0; i < tempStartList.Count; i++)
                    {
                        EventBase tempItemEvent = null;
                        if (tempStartList[i].Code == EventID.IfFormat || tempStartList[i].Code == EventID.IfFormatEx)
                        {
                            tempItemEvent = tempEndList.Where(t => t.Code == EventID.EndIF && t.Indent == tempStartList[i].Indent).FirstOrDefault();
                        }
                        else if (tempStartList[i].Code == EventID.CreateDifferenceFormat || tempStartList[i].Code == EventID.CreateDIAFormat || tempStartList[i].Code == EventID.CreateDIAFormatEx2)
                        {
                            tempItemEvent = tempEndList.Where(t => t.Code == EventID.EndDIA && t.Indent == tempStartList[i].Indent).FirstOrDefault();
                        }
                        else if (tempStartList[i].Code == EventID.CreateButtonFormat)
                        {
                            tempItemEvent = tempEndList.Where(t => t.Code == EventID.EndButtonDif && t.Indent == tempStartList[i].Indent).FirstOrDefault();
                        }
                        else
                        {
                            tempItemEvent = tempEndList.Where(t => t.Code == EventID.EndCombin && t.Indent == tempStartList[i].Indent).FirstOrDefault();
                        }
                        if (tempItemEvent != null)
                        {
                            tempAllCount++;
                        }
                    }
                    if (tempStartList.Count > 0 && tempEndList.Count > 0)
                    {
                        if (tempStartList.Count >= tempEndList.Count)
                        {
                            if (tempAllCount == tempStartList.Count)
                            {
                                tempResult = false;
                            }
                        }
                        else
                        {
                            if (tempAllCount == tempEndList.Count)
                            {
                                tempResult = false;
                            }
                        }
                    }
                    // An IFE or IFEe row shallower than the first head turns the result back to
                    // true.
                    if (tempElseList.Count > 0 && tempResult == false)
                    {
                        for (int i = 0; i < tempElseList.Count; i++)
                        {
                            if (tempElseList[i].Code == EventID.IFE || tempElseList[i].Code == EventID.IFEe)
                            {
                                if (tempElseList[i].Indent < firIndent)
                                {
                                    tempResult = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    BrineLin.LogClass.RuningLog("高级模式获取Shift选中事件内的分歧项数量出错，详细信息：" + ee.Message);
                }

            }
            return tempResult;
        }

        #endregion

        #region 删除指定事件

        /// <summary>
        /// 指定删除掉某以事件 
        /// </summary>
        public void DeleteSingleButtonDif()
        {
            // Deletes the current selection exactly as the delete command does, including its
            // record.
            Command_Delete_Executed(null, null);
        }
        #endregion
    }
}

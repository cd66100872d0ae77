/*
 * Hosts an easy-mode and a hard-mode event list in one grid and shows the one that matches
 * GlobalTempVar.Pdata.HardMode. The host sets the public delegates, and after Init the child
 * lists' callbacks reach them through UpdateTreeData, SetMenuEnabled and UpdateMainScene. Edits
 * from the main scene or from drag and drop enter through UpdateEasyHardEvent and
 * DragEndMakeEvent. In hard mode these take a deep-copied event snapshot before and after the
 * change and store both, with the old and new selection, as one undo record. MakerModeEasy walks a
 * hard-mode list and inserts marker comments where groups of picture and music events break, using
 * MakerToCode, NumBack and IsCanPic. Those three share the fields tempID, minArray, firstXS,
 * firstYd and firstX from call to call.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EventClass = MELSAREL.AvgMaker.DataStructure.EventClass;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// EventList.xaml 的交互逻辑
    /// </summary>
    public partial class EventList : UserControl
    {
        /// <summary>
        /// Reads the flag on every access, so it reflects the mode ChangeHardList last set; Pdata
        /// must be non-null when it is read.
        /// </summary>
        public bool IsNowHard
        {
            get { return GlobalTempVar.Pdata.HardMode; }
        }

        /// <summary>
        /// Both child views are created once with the control and kept for its lifetime; Init and
        /// ChangeHardList only add them to the grid and toggle their visibility.
        /// </summary>
        public EventListHard listHard = new EventListHard();
        public EventListEasy listEasy = new EventListEasy();
        /// <summary>
        /// Caps per event kind for MakerToCode, by index: 0 MovePic, 1 PicShow, 2 SetBgm, 3
        /// DisposePic. A group is cut once the matching minArray counter goes above its cap; e.g. a
        /// third separate PicShow run makes minArray[1] reach 3, which is above 2, so MakerToCode
        /// returns 0.
        /// </summary>
        int[] maxArray = new int[] { 4, 2, 5, 2 };
        /// <summary>
        /// Running counters matched to maxArray by index; MakerModeEasy replaces the array with
        /// zeros each time it writes a marker comment, so the caps apply per group.
        /// </summary>
        int[] minArray = new int[] { 0, 0, 0, 0 };
        /// <summary>
        /// Picture id last recorded by NumBack; -1 means no id is recorded yet, and MakerToCode
        /// sets it back to -1 the first time each picture kind appears after the first* flags are
        /// cleared.
        /// </summary>
        int tempID = -1;

        /// <summary>
        /// 更新故事视角
        /// </summary>
        /// <param name="eventList">要显示的事件</param>
        public delegate void UpdateData(List<EventBase> eventList);
        /// <summary>
        /// Host callbacks; every call site invokes them with ?., so a delegate the host leaves
        /// unset is skipped.
        /// </summary>
        public UpdateData UpdateStoryTreeData;
        public UpdateData UpdateMainSceneData;
        public delegate void DelegateSetMenu(bool isEnabled);
        public DelegateSetMenu SetEnabled;
        public delegate void DelegateSetScene(bool isEnabled);
        public DelegateSetScene SetSceneEnabled;

        #region 事件列表的相关时间

        /// <summary>
        /// 构造函数
        /// </summary>
        public EventList()
        {
            InitializeComponent();
            // Only this subscription is made here; the remaining child-list wiring happens in Init
            // when the control is loaded.
            listHard.GetTopSelIndex += UpdateMainScene;
        }

        /// <summary>
        /// 事件列表加载完成事件
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">事件</param>
        private void eventListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init needs the control to be in its loaded state, so it runs from the Loaded handler
            // rather than from the constructor.
            if (this.IsLoaded)
            {
                this.Init();
            }
        }

        /// <summary>
        /// 获取选中事件的缩进级别
        /// </summary>
        /// <returns>返回选中事件的缩进级别</returns>
        public int GetSelectionIndent()
        {
            // Defaults to indent 0 when no branch below finds an event.
            int ind = 0;
            if (GlobalTempVar.Pdata.HardMode)
            {
                // SelectedIndex is -1 when nothing is selected, so the first row is used instead.
                int selIndex = (listHard.listHard.SelectedIndex >= 0) ? listHard.listHard.SelectedIndex : 0;
                if (listHard.allListHard[selIndex] != null)
                {
                    ind = listHard.allListHard[selIndex].EventBase.Indent;
                }
            }
            else
            {
                // In easy mode the indent comes from the second event (index 1) of the selected
                // easy item, not the first.
                int selIndex = (listEasy.easyList.SelectedIndex >= 0) ? listEasy.easyList.SelectedIndex : 0;
                if (listEasy.EasyList[selIndex] != null && listEasy.EasyList[selIndex].EventList[1] != null)
                {
                    ind = listEasy.EasyList[selIndex].EventList[1].Indent;
                }
            }
            return ind;
        }

        /// <summary>
        /// 事件列表等初始化
        /// </summary>
        public void Init()
        {
            // Clearing the grid first lets Init rebuild the children; listHard is added only in
            // hard mode and listEasy always, and ChangeHardList adds whichever one is missing on a
            // later switch.
            this.gridEventList.Children.Clear();
            listHard.IsHighEventList = true;
            // The null check lets Init run before a project is loaded; in that case only the easy
            // list is placed.
            if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.HardMode)
            {
                if (!this.gridEventList.Children.Contains(listHard))
                {
                    this.gridEventList.Children.Add(listHard);
                }
            }
            this.gridEventList.Children.Add(this.listEasy);
            // Child callbacks are routed through this control's own methods, which pass them on to
            // the host delegates.
            listEasy.UpdateStoryTreeData += this.UpdateTreeData;
            listHard.UpdateStoryTreeData += this.UpdateTreeData;
            listHard.SetMenuEnabled += SetMenuEnabled;
            listEasy.SetEasyMenuEnabled += SetMenuEnabled;
            listEasy.UpdateMainWindow += UpdateMainScene;
        }

        /// <summary>
        /// 清空简单模式和复杂模式的列表
        /// </summary>
        public void ClearItems()
        {
            // Only the backing collections are emptied; visibility and grid membership stay as
            // they are.
            if (listEasy.EasyList != null)
            {
                listEasy.EasyList.Clear();
            }
            if (listHard.allListHard != null)
            {
                listHard.allListHard.Clear();
            }
        }

        /// <summary>
        /// 获取当前选中的事件
        /// </summary>
        /// <param name="IsHard">是否是复杂模式</param>
        /// <returns>返回当前事件的集合</returns>
        public List<EventBase> GetCurrentEventList(bool IsHard)
        {
            // Returns null, not an empty list, when the chosen collection is null or empty, so
            // callers must check the result.
            List<EventBase> list = null;
            if (IsHard)
            {
                var ihard = listHard.allListHard;
                if (ihard != null && ihard.Count > 0)
                {
                    // Events whose Code casts to 0 are left out of the hard-mode result.
                    list = ihard.Select(t => t.EventBase).Where(t => (int)t.Code != 0).ToList();
                }
            }
            else
            {
                var ihard = listEasy.EasyList;
                if (ihard != null && ihard.Count > 0)
                {
                    // Events are gathered item by item: each easy item's GetAllEvents output
                    // followed by its OtherEList.
                    list = new List<EventBase>();
                    for (int i = 0; i < ihard.Count; i++)
                    {
                        list.AddRange(ihard[i].GetAllEvents());
                        list.AddRange(ihard[i].OtherEList);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取当前选中的事件
        /// </summary>
        /// <param name="IsHard">是否是复杂模式</param>
        /// <returns>返回当前事件的集合</returns>
        public List<EventBase> GetSelectedEventList(bool IsHard)
        {
            // Stays null in easy mode when nothing is selected; the hard-mode branch always
            // returns a list.
            List<EventBase> list = null;
            if (IsHard)
            {
                list = new List<EventBase>();
                // Hard mode returns every row above the selection, then the selected rows, on the
                // assumption that they run on from SelectedIndex. For example, SelectedIndex 3
                // with 2 selected items in a 10-row list yields rows 0 through 4. With no
                // selection (index -1) both loops are empty.
                for (int i = 0; i < listHard.listHard.SelectedIndex; i++)
                {
                    list.Add(listHard.allListHard[i].EventBase);
                }
                for (int i = 0; i < listHard.listHard.SelectedItems.Count; i++)
                {
                    // Rows that would fall past the end of allListHard are skipped instead of
                    // read.
                    if (listHard.listHard.SelectedIndex + i < listHard.allListHard.Count)
                    {
                        list.Add(listHard.allListHard[listHard.listHard.SelectedIndex + i].EventBase);
                    }
                }
            }
            else
            {
                List<EasyItem> ea = listEasy.GetSelectEasyItem();
                if (ea != null && ea.Count > 0)
                {
                    list = new List<EventBase>();
                    for (int i = 0; i < ea.Count; i++)
                    {
                        // GetSelectedList appends each selected item's events into the same list,
                        // so the result follows the order of the selection.
                        listEasy.GetSelectedList(list, ea[i]);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取选中条目集合
        /// </summary>
        /// <returns></returns>
        public List<HardItem> GetSelectHardItem()
        {
            // Thin pass-through so callers do not have to reach into the child control.
            return listHard.GetSelectHardItem();
        }

        /// <summary>
        /// 获取选中条目集合
        /// </summary>
        /// <returns></returns>
        public List<EasyItem> GetSelectEasyItem()
        {
            return listEasy.GetSelectEasyItem();
        }

        /// <summary>
        /// 更新故事视角
        /// </summary>
        /// <param name="eventList"></param>
        public void UpdateTreeData(List<EventBase> eventList)
        {
            // Forwarded unchanged to the host; nothing happens if the host did not set the
            // delegate.
            UpdateStoryTreeData?.Invoke(eventList);
        }

        /// <summary>
        /// 设置快捷键是否可以使用
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetMenuEnabled(bool isEnabled)
        {
            // The same flag goes to both the menu and the scene delegates, so the two are always
            // switched together.
            SetEnabled?.Invoke(isEnabled);
            SetSceneEnabled?.Invoke(isEnabled);
        }

        /// <summary>
        /// 刷新事件列表
        /// </summary>
        public void RefreshList()
        {
            // Rebuilds the visible list from its own data by passing GetAllEventList back into
            // InitData.
            if (IsNowHard)
            {
                listHard.InitData(listHard.GetAllEventList());
            }
            else
            {
                listEasy.InitData(listEasy.GetAllEventList());
            }
        }

        /// <summary>
        /// 切换模式
        /// </summary>
        /// <param name="isHard">是否是复杂模式</param>
        /// <param name="eventList">事件集合</param>
        /// <param name="isTitle">是否是体验页面</param>
        public void ChangeHardList(bool isHard, List<EventBase> eventList, bool isTitle = false)
        {
            // The mode flag is set before anything else, so IsNowHard and other readers of
            // HardMode already see the new mode while the lists are rebuilt.
            GlobalTempVar.Pdata.HardMode = isHard;

            // Any switch, including to the title page, marks the project as unsaved.
            ProjectClass.SetUnSaveText();

            // On the title page both lists are hidden, eventList is not loaded and they no longer
            // keep the scene shown before.
            if (isTitle)
            {
                this.listEasy.Visibility = Visibility.Collapsed;
                this.listHard.Visibility = Visibility.Collapsed;
                this.listEasy.Tag = this.listHard.Tag = null;
            }
            else if (isHard)
            {
                // The container brush is found by resource key; the as cast gives null if the
                // resource is not a SolidColorBrush.
                TempVar.MainForm.EventListandMainScreenSpli.Background = Application.Current.FindResource("HardEventListContainerBackGround") as System.Windows.Media.SolidColorBrush;
                TempVar.MainForm.EventListandMainScreenSpli.BorderThickness = new Thickness(0, 0, 0, 0);
                this.listEasy.Visibility = Visibility.Collapsed;
                // listHard is absent from the grid if Init ran in easy mode, so it is added the
                // first time hard mode is entered.
                if (!this.gridEventList.Children.Contains(listHard))
                {
                    this.gridEventList.Children.Add(listHard);
                }
                this.listHard.Visibility = Visibility.Visible;
                // The list is made visible before InitData fills it with the given events.
                this.listHard.InitData(eventList);
            }
            else
            {
                TempVar.MainForm.EventListandMainScreenSpli.Background = Application.Current.FindResource("EasyEventListContainerBackGround") as System.Windows.Media.SolidColorBrush;
                TempVar.MainForm.EventListandMainScreenSpli.BorderThickness = new Thickness(0, 0, 0, 0);
                this.listEasy.Visibility = Visibility.Visible;
                this.listHard.Visibility = Visibility.Collapsed;
                // The clear in Init may have left listEasy out of the grid, so membership is
                // checked again before it is shown.
                if (!this.gridEventList.Children.Contains(listEasy))
                {
                    this.gridEventList.Children.Add(listEasy);
                }
                listEasy.InitData(eventList);
            }
        }

        /// <summary>
        /// 显示后台进度条载入数据
        /// </summary>
        /// <param name="listBase">要显示的数据</param>
        private void LoadDataByBackground(List<EventBase> listBase)
        {
            // Runs listHard.InitData on a BackgroundWorker with the list as the argument; nothing
            // is returned to the caller, and the completion handler only disposes the worker.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(listBase);
        }

        /// <summary>
        /// 异步处理事件
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">事件参数</param>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is the list passed to RunWorkerAsync; the as cast gives null if it is
            // of another type.
            List<EventBase> list = e.Argument as List<EventBase>;
            listHard.InitData(list);
        }

        /// <summary>
        /// 异步完成事件
        /// </summary>
        /// <param name="sender">调用者</param>
        /// <param name="e">事件参数</param>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completion handler disposes the same worker that raised it.
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null)
            {
                worker.Dispose();
            }
        }

        /// <summary>
        /// 设置选中索引
        /// </summary>
        /// <param name="selEventIndex">索引值</param>
        public void SetEventIndex(int selEventIndex)
        {
            // Any exception while selecting is swallowed, so a bad index leaves the current
            // selection as it was.
            try
            {
                if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.HardMode)
                {
                    listHard.SetSelectIndex(selEventIndex);
                    listHard.ScrollToSelect(selEventIndex);
                }
                else
                {
                    // In easy mode an index at or beyond the item count falls back to the first
                    // item.
                    if (selEventIndex < listEasy.EasyList.Count)
                    {
                        listEasy.easyList.SelectedIndex = selEventIndex;
                    }
                    else
                    {
                        listEasy.easyList.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 转换为简单模式使用的函数（仅用于图片）
        /// </summary>
        /// <param name="baseList"></param>
        /// <returns></returns>
        public List<EventBase> MakerModeEasy(List<EventBase> baseList)
        {
            // A null input gives an empty list. Otherwise the result holds the input events in
            // order, with earlier marker comments removed and new ones inserted where groups
            // begin.
            if (baseList == null) { return new List<EventBase>(); }
            // The position of an EventID in l becomes the numeric code MakerToCode returns for
            // that event, and codes are compared by size below, so this order drives the grouping.
            List<EventID> l = EventIdToList(EventNewClass.SetHash());
            List<EventBase> resultList = new List<EventBase>();
            // At the end of each pass state is set to that event's code, so at the start of the
            // next pass it holds the previous code. lastState holds the previous pass's group
            // state, or 13 after an accepted picture event outside a button block. tempState is
            // the run-length counter MakerToCode updates by ref.
            int state = 0, lastState = 0, lastIndent = 0, tempState = 0;
            bool xc = false;
            for (int i = 0; i < baseList.Count; i++)
            {
                EventBase ec = baseList[i];
                if (ec.Code == EventID.Comment)
                {
                    // Comments that already contain the marker text are dropped, so markers are
                    // always regenerated rather than duplicated.
                    if ((ec as EventClass.EventComment).Content.IndexOf("ORG-") != -1)
                    {
                        continue;
                    }
                }
                // Despite its name, lastIndent holds the current event's indent; every marker
                // inserted for this event uses it.
                lastIndent = ec.Indent;
                // The first event has no predecessor, so a placeholder EventNotSelect at the same
                // indent stands in for it, which counts as a change of kind for the picture
                // counters.
                int code = this.MakerToCode(ec, l, ref tempState, (i == 0) ? new EventClass.EventNotSelect("", lastIndent, false) : baseList[i - 1]);
                // A code-13 event that follows an equal or higher code, when the previous state
                // was not 13, starts a new group (state 0).
                if (code == 13 && code <= state && code != -1 && lastState != 13)
                {
                    state = 0;
                }
                else
                {
                    // A code that does not rise above the previous one, or that follows a -1
                    // state, closes the group. State keeps the code only for events IsDiffItemE
                    // accepts and otherwise falls to 0, which opens a new group below. After an
                    // accepted picture event (lastState 13) this branch is skipped.
                    if (((code <= state && code != -1) || (code != -1 && lastState == -1)) && lastState != 13)
                    {
                        if (EventNewClass.IsDiffItemE(ec.Code))
                        {
                            state = (int)code;
                        }
                        else
                        {
                            state = 0;
                        }
                    }
                    else
                    {
                        // Trace for PicShow id 1 then PicShow id 2, both at zoom 100 and starting
                        // at state 0. The first returns 13, comes here with state 13, and as the
                        // first output gets a marker unless IsEasyDiff accepts it. The second also
                        // returns 13, but lastState is 13, so it comes here again and joins the
                        // same group with no marker.
                        state = (int)code;
                        //单独复杂模式的过画面语句转换
                        if (state != -1 && resultList.Count <= 0)
                        {
                            if (!EventNewClass.IsEasyDiff(ec.Code))
                            {
                                resultList.Add(new EventClass.EventComment("ORG-E-T | ", lastIndent));
                            }
                            // The counters are reset after MakerToCode has already counted this
                            // event, so the new group begins from zero.
                            minArray = new int[4] { 0, 0, 0, 0 };
                        }
                    }
                }
                // Every event from BtnDifStart until BtnDifEnd is forced to state -1; BtnDifEnd
                // clears xc before the check below, so the end event itself keeps its own state.
                if (ec.Code == EventID.BtnDifStart)
                {
                    xc = true;
                }
                if (ec.Code == EventID.BtnDifEnd)
                {
                    xc = false;
                }
                if (xc)
                {
                    state = -1;
                }
                // State 0 opens a group: the first* flags are cleared so MakerToCode resets tempID
                // for each picture kind, and an opening marker is added unless IsEasyDiff accepts
                // the event. For example, a second MovePic with the same PicId makes NumBack
                // return false, MakerToCode returns 0, and a new group starts here.
                if (state == 0 && ec.Code != EventID.Comment)
                {
                    firstXS = firstYd = firstX = false;
                    if (!EventNewClass.IsEasyDiff(ec.Code))
                    {
                        resultList.Add(new EventClass.EventComment("ORG-E-T | ", lastIndent));
                    }
                    minArray = new int[4] { 0, 0, 0, 0 };
                }
                // A separate marker goes before the first event of each -1 run and before every
                // kept comment.
                if ((state == -1 && lastState != -1) || ec.Code == EventID.Comment)
                {
                    resultList.Add(new EventClass.EventComment("ORG-N-T | ", lastIndent));
                    minArray = new int[4] { 0, 0, 0, 0 };
                }
                resultList.Add(ec);
                if (ec.Code == EventID.Comment)
                {
                    // For comments, code becomes 9999, so the next event's code is nearly always
                    // at or below it and the next event is classified through the closing branch
                    // above; the lastState value set here is overwritten on the next line.
                    code = lastState = 9999;
                }
                lastState = state;
                // An accepted picture event outside a button block sets lastState to 13, so the
                // following picture event does not start a new group.
                if (code == 13 && xc == false) { lastState = 13; }
                state = (int)code;
            }
            return resultList;
        }

        /// <summary>
        /// Each flag is set by the first PicShow, MovePic or DisposePic seen since MakerModeEasy
        /// last cleared them, and that first sighting resets tempID. An accepted PicShow also
        /// clears firstYd, so a MovePic after it compares ids from scratch.
        /// </summary>
        bool firstXS = false, firstYd = false, firstX = false;
        /// <summary>
        /// 转换为简单模式使用的函数
        /// </summary>
        /// <param name="ec">当前事件</param>
        /// <param name="l">事件列表</param>
        /// <param name="n">数量</param>
        /// <param name="upe">上一个事件</param>
        /// <returns>返回code</returns>
        public int MakerToCode(EventBase ec, List<EventID> l, ref int n, EventBase upe)
        {
            // Events other than the four picture and music kinds take their code from their
            // position in l; ChangeScene is fixed at 35, and an EventID missing from l gives -1.
            if (ec.Code != EventID.PicShow && ec.Code != EventID.MovePic && ec.Code != EventID.SetBgm && ec.Code != EventID.DisposePic)
            {
                if (ec.Code == EventID.ChangeScene)
                {
                    return 35;
                }
                if (ec.Code == EventID.MenuCall)
                {
                    EventClass.EventCallMenu cm = ec as EventClass.EventCallMenu;
                    // A menu call gets MenuCall's position when it opens the Favorability entry,
                    // that position plus 1 for the Attitude entry, and -1 for any other menu
                    // number.
                    if (cm.Number == GetFavourIndex()) return l.IndexOf(ec.Code);
                    else if (cm.Number == GetAttIndex()) return l.IndexOf(ec.Code) + 1;
                    else return -1;
                }
                else
                {
                    return l.IndexOf(ec.Code);
                }
            }
            if (ec.Code == EventID.PicShow)
            {
                // The picture branches return -1 when IsCanPic rejects the event, 0 to break the
                // group, and 13 to keep it. n counts consecutive events of the same kind and
                // restarts when the previous event is of a different kind; that change of kind
                // also raises the kind's minArray counter.
                if (!firstXS) { firstXS = true; tempID = -1; }
                if (IsCanPic(ec))
                {
                    // A PicShow that repeats the previous picture id breaks the group. Otherwise a
                    // fourth PicShow in a row, or a third separate PicShow run in one group, also
                    // returns 0.
                    if (!this.NumBack(ec)) return 0;
                    if (upe.Code != EventID.PicShow) { minArray[1]++; n = 0; }
                    if (++n > 3 || minArray[1] > maxArray[1])
                    {
                        return 0;
                    }
                    firstYd = false; return 13;
                }
                return -1;
            }
            if (ec.Code == EventID.MovePic)
            {
                if (!firstYd) { firstYd = true; tempID = -1; }
                if (IsCanPic(ec))
                {
                    if (!this.NumBack(ec)) return 0;
                    // The same rule as PicShow, counted in minArray[0] against a cap of 4 runs of
                    // at most 3 MovePic each.
                    if (upe.Code != EventID.MovePic) { minArray[0]++; n = 0; }
                    if (++n > 3 || minArray[0] > maxArray[0])
                    {
                        return 0;
                    }
                    return 13;
                }
                return -1;
            }
            if (ec.Code == EventID.DisposePic)
            {
                if (!firstX) { firstX = true; tempID = -1; }
                if (IsCanPic(ec))
                {
                    if (!this.NumBack(ec)) return 0;
                    if (upe.Code != EventID.DisposePic) { minArray[3]++; n = 0; }
                    // DisposePic allows runs of up to 6 in a row, with at most 2 separate runs per
                    // group.
                    if (++n > 6 || minArray[3] > maxArray[3])
                    {
                        return 0;
                    }
                    return 13;
                }
                return -1;
            }
            if (ec.Code == EventID.SetBgm)
            {
                // SetBgm returns 2 while no MovePic run has been counted in the current group.
                // After that it counts every BGM event and breaks the group once more than 5 are
                // seen, e.g. the sixth returns 0.
                if (minArray[0] == 0) { return 2; }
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
        /// 转换为简单模式使用的函数
        /// </summary>
        /// <param name="hash">事件hash集</param>
        /// <returns>返回事件列表</returns>
        public List<EventID> EventIdToList(Hashtable hash)
        {
            // Hashtable enumeration order depends on hashing, not on insertion, and Insert(0)
            // reverses it, so the position of each EventID is fixed by the contents of the table.
            List<EventID> l = new List<EventID>();
            foreach (DictionaryEntry de in hash)
            {
                l.Insert(0, (EventID)de.Value);
            }
            return l;
        }

        /// <summary>
        /// 转换为简单模式使用的函数
        /// </summary>
        /// <param name="ec">当前事件</param>
        /// <returns>若不是转换源则返回true，否则返回是否</returns>
        public bool NumBack(EventBase ec)
        {
            // The first picture event after a reset only records its PicId and is accepted; after
            // that, an event whose id equals the recorded one returns false, and a different id
            // replaces the record. For example, MovePic id 3 then DisposePic id 3 returns false
            // for the second, because tempID is shared across kinds.
            if (tempID == -1)
            {
                if (ec.Code == EventID.PicShow)
                {
                    EventClass.EventPicShow EC = ec as EventClass.EventPicShow;
                    tempID = EC.PicId;
                }
                else if (ec.Code == EventID.MovePic)
                {
                    EventClass.EventMovePic EC = ec as EventClass.EventMovePic;
                    tempID = EC.PicId;
                }
                else if (ec.Code == EventID.DisposePic)
                {
                    EventClass.EventDisposePic EC = ec as EventClass.EventDisposePic;
                    tempID = EC.PicId;
                }
                return true;
            }
            // Event codes other than the three picture kinds fall through and return true without
            // changing tempID.
            if (ec.Code == EventID.PicShow)
            {
                EventClass.EventPicShow EC = ec as EventClass.EventPicShow;
                if (tempID == EC.PicId) { return false; }
                tempID = EC.PicId;
            }
            else if (ec.Code == EventID.MovePic)
            {
                EventClass.EventMovePic EC = ec as EventClass.EventMovePic;
                if (tempID == EC.PicId) { return false; }
                tempID = EC.PicId;
            }
            else if (ec.Code == EventID.DisposePic)
            {
                EventClass.EventDisposePic EC = ec as EventClass.EventDisposePic;
                if (tempID == EC.PicId) { return false; }
                tempID = EC.PicId;
            }
            return true;
        }

        /// <summary>
        /// 转换为简单模式使用的函数
        /// </summary>
        /// <param name="ec">当前事件</param>
        /// <returns>若满足条件返回true否则返回false</returns>
        public bool IsCanPic(EventBase ec)
        {
            // Only picture ids 1 to 5 and 23 qualify. PicShow and MovePic also need ZoomX and
            // ZoomY both exactly 100, while DisposePic is checked by id alone; every other code
            // gives false.
            if (ec.Code == EventID.PicShow || ec.Code == EventID.MovePic)
            {
                if (ec.Code == EventID.PicShow)
                {
                    EventClass.EventPicShow EC = ec as EventClass.EventPicShow;
                    return (EC.PicId == 1 || EC.PicId == 2 || EC.PicId == 3 || EC.PicId == 4 || EC.PicId == 5 || EC.PicId == 23) && (EC.ZoomX == 100 && EC.ZoomY == 100);
                }
                else
                {
                    EventClass.EventMovePic EC = ec as EventClass.EventMovePic;
                    return (EC.PicId == 1 || EC.PicId == 2 || EC.PicId == 3 || EC.PicId == 4 || EC.PicId == 5 || EC.PicId == 23) && (EC.ZoomX == 100 && EC.ZoomY == 100);
                }
            }
            else if (ec.Code == EventID.DisposePic)
            {
                EventClass.EventDisposePic EC = ec as EventClass.EventDisposePic;
                return EC.PicId == 1 || EC.PicId == 2 || EC.PicId == 3 || EC.PicId == 4 || EC.PicId == 5 || EC.PicId == 23;
            }
            return false;
        }

        /// <summary>
        /// 获取Favour的索引
        /// </summary>
        /// <returns>Favour的索引，若没有返回-1</returns>
        private int GetFavourIndex()
        {
            // Returns the position of the first Favorability entry in CUIList, or -1 when there is
            // none; MakerToCode compares it with a menu call's Number.
            int index = -1;
            List<CustomUIData> cuiList = GlobalTempVar.Pdata.System.CUIList;
            for (int i = 0; i < cuiList.Count; i++)
            {
                if (cuiList[i].Type == CustomUIData.customUIType.Favorability)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 获取attitude的索引
        /// </summary>
        /// <returns>attidude的索引，若没有返回-1</returns>
        private int GetAttIndex()
        {
            // Same search as GetFavourIndex, for the first Attitude entry.
            int index = -1;
            List<CustomUIData> cuiList = GlobalTempVar.Pdata.System.CUIList;
            for (int i = 0; i < cuiList.Count; i++)
            {
                if (cuiList[i].Type == CustomUIData.customUIType.Attitude)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        #endregion

        #region 内部需要用到的方法
        /// <summary>
        /// 更新主页面
        /// </summary>
        /// <param name="eventList">事件集合</param>
        public void UpdateMainScene(List<EventBase> eventList)
        {
            // Forwards the given events to the host's main-scene delegate, if one is set.
            UpdateMainSceneData?.Invoke(eventList);
        }

        /// <summary>
        /// 更新主页面，默认
        /// </summary>
        public void UpdateMainScene()
        {
            // Without an argument, the host receives the tag events built from the first selected
            // easy item.
            UpdateMainSceneData?.Invoke(listEasy.GetSelectEasyItemFirst().ToTag(true));
        }

        /// <summary>
        /// 主页面图层相关操作
        /// </summary>
        /// <param name="eb">事件</param>
        /// <param name="picId">图层</param>
        /// <param name="tags">tag的数组集</param>
        public void UpdateEasyHardEvent(EventBase eb, int picId, object[] tags = null)
        {
            // Hard mode hands the whole change to ChangeOrAddHardEvent, which also records the
            // undo step.
            if (GlobalTempVar.Pdata.HardMode)
            {
                this.ChangeOrAddHardEvent(eb, picId, tags);
            }
            else
            {
                // A tag whose first element reads "MainSenceMovePic" only moves the picture
                // location in the easy item and skips the event update. A non-null tags array must
                // hold at least one element.
                if (tags != null && tags[0].ToString().Equals("MainSenceMovePic"))
                {
                    listEasy.ChangeLocationByMainSence(picId, eb);
                    return;
                }
                bool isFade = false;
                // MovePic always counts as a fade; other events are judged by PicIsFadeNew.
                if (eb is EventClass.EventMovePic)
                    isFade = true;
                else
                    isFade = EventNewClass.PicIsFadeNew(eb);
                if (eb is EventClass.EventButtonDif)
                {
                    // For a button-choice event, passing any tags array turns on the Del argument
                    // of ChangeEasyEvent.
                    if (tags != null)
                    {
                        this.ChangeEasyEvent(eb, picId, isFade, true);
                    }
                    else
                        this.ChangeEasyEvent(eb, picId, isFade);
                }
                else
                    this.ChangeEasyEvent(eb, picId, isFade);
            }
        }

        /// <summary>
        /// 拖拽结束后生成事件
        /// </summary>
        /// <param name="eb">拖拽生成的事件</param>
        public void DragEndMakeEvent(EventBase eb)
        {
            // In hard mode the drop does nothing unless at least one row is selected; the new
            // event takes the indent of the first selected row.
            if (GlobalTempVar.Pdata.HardMode)
            {
                int selIndex = listHard.listHard.SelectedIndex;
                List<HardItem> selList = listHard.GetSelectHardItem();
                if (selList.Count > 0)
                {
                    eb.Indent = listHard.GetSelectHardItem()[0].EventBase.Indent;
                    // Dropping a button-choice event onto a selected button-choice event merges
                    // them instead of inserting.
                    if (selList[0].EventBase.Code == EventID.BtnDif && eb.Code == EventID.BtnDif)
                    {
                        // A deep copy of the saveable events is taken before the change, so later
                        // edits cannot alter the undo snapshot.
                        var recUnDo = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                        int oldIndex = listHard.GetSelectIndex();
                        EventClass.EventButtonDif oe = selList[0].EventBase as EventClass.EventButtonDif;
                        EventClass.EventButtonDif ne = eb as EventClass.EventButtonDif;
                        List<string> choices = new List<string>();
                        // The merged choices keep the old choices first and then add the dropped
                        // event's choices; fold state comes from the old event.
                        choices.AddRange(oe.ButtonChoice);
                        choices.AddRange(ne.ButtonChoice);
                        ne.ButtonChoice = choices;
                        ne.IsFold = oe.IsFold;
                        ne.FoldIndent = oe.FoldIndent;
                        List<List<EventBase>> branchEvents = new List<List<EventBase>>();
                        int branchIndex = -1;
                        bool inBranch = false;
                        foreach (HardItem item in selList)
                        {
                            // Walks the selected block: a choice entry one indent deeper starts a
                            // new branch list, an EventAddItem two indents deeper stops
                            // collecting, and every other row inside a branch is kept unless it is
                            // the block's own start or end row at the base indent.
                            if (item.EventBase is EventClass.EventButtonDifChoose && item.EventBase.Indent == selList[0].EventBase.Indent + 1)
                            {
                                inBranch = true;
                                branchIndex++;
                                branchEvents.Add(new List<EventBase>());
                            }
                            else if (item.EventBase is EventClass.EventAddItem && item.EventBase.Indent == selList[0].EventBase.Indent + 2)
                            {
                                inBranch = false;
                            }
                            else if ((!(item.EventBase is EventClass.EventButtonDif) && !(item.EventBase is EventClass.EventButtonDifEnd)) || item.EventBase.Indent != selList[0].EventBase.Indent)
                            {
                                if (inBranch)
                                {
                                    // Each branch has its own list, opened with the branch, so an
                                    // empty branch keeps its place.
                                    branchEvents[branchIndex].Add(item.EventBase);
                                }
                            }
                        }
                        List<int> checkedList = new List<int>();
                        // Every merged choice index is marked as checked, so no branch is dropped.
                        for (int i = 0; i < ne.ButtonChoice.Count; i++)
                        {
                            checkedList.Add(i);
                        }
                        ProjectClass.SetUnSaveText();
                        // The old choice count is passed so the existing branches can be told
                        // apart from the added ones.
                        EventNewClass.ChangeBtnDiffEvent(ref selList, selIndex, oe.ButtonChoice.Count, branchEvents, ne, checkedList, listHard);
                        int newIndex = listHard.GetSelectIndex();
                        var list = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                        MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), recUnDo, list, RecordType.UpdateEvent, oldIndex, newIndex));
                    }
                    else
                    {
                        var recUnDo = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                        int oldIndex = listHard.GetSelectIndex();
                        // When SelectEventAdd does not place the event, it is inserted as a plain
                        // row before the selection.
                        if (!EventNewClass.SelectEventAdd(eb, selIndex, IsNowHard, listHard, listEasy))
                        {
                            listHard.allListHard.Insert(selIndex, new HardItem(eb));
                        }
                        // After a single-row insert at selIndex, selIndex is the new row and
                        // selIndex + 1 is the row that was selected before; block-start events
                        // keep the selection on the new row.
                        if (EventNewClass.IsDiffStart(eb.Code))
                        {
                            listHard.SetSelectIndex(selIndex);
                        }
                        else
                        {
                            listHard.SetSelectIndex(selIndex + 1);
                        }
                        int newIndex = listHard.GetSelectIndex();
                        ProjectClass.SetUnSaveText();
                        // The after-snapshot and the new selection index are stored with the
                        // before-snapshot as one undo record for the current map.
                        var list = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                        MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), recUnDo, list, RecordType.UpdateEvent, oldIndex, newIndex));
                    }
                    RefreshBrowerImage(eb);
                    TempVar.MainForm.eventList.listHard.listHard.Focus();
                }
            }
            else
            {
                // In easy mode an empty text event is ignored without any change.
                if (eb.Code == EventID.Text && (eb as EventClass.EventText).Content == "")
                {
                    return;
                }
                // The layer id comes from PicShow or MovePic events; any other event, or null,
                // uses 0.
                int picId = eb != null ? (eb is EventClass.EventPicShow ? (eb as EventClass.EventPicShow).PicId : (eb is EventClass.EventMovePic ? (eb as EventClass.EventMovePic).PicId : 0)) : 0;
                bool isFade = false;
                if (eb is EventClass.EventMovePic)
                    isFade = true;
                else
                    isFade = EventNewClass.PicIsFade(eb);
                // Easy mode uses PicIsFade here, while UpdateEasyHardEvent uses PicIsFadeNew.
                this.ChangeEasyEvent(eb, picId, isFade);
                RefreshBrowerImage(eb);
                // The side buttons are refreshed only when the easy list exists and an item is
                // selected.
                if (listEasy.EasyList != null && listEasy.easyList.SelectedIndex >= 0)
                {
                    listEasy.ModifyButton(listEasy.EasyList[listEasy.easyList.SelectedIndex]);
                }
                TempVar.MainForm.eventList.listEasy.easyList.Focus();
            }
        }

        /// <summary>
        /// 修改右侧八个按钮上的数据
        /// </summary>
        /// <param name="ec">事件对象</param>
        /// <param name="picId">图层标记</param>
        /// <param name="isFade">是否淡入淡出</param>
        private void ChangeEasyEvent(EventBase ec, int picId, bool isFade, bool Del = false)
        {
            // GetSelectIndex supplies the selected item indexes; the button refresh at the end
            // reads the first of them, so at least one must be selected.
            List<int> selItemIndex = listEasy.GetSelectIndex();
            if (ec == null)
            {
                // A null event means the picture on picId is deleted from the selected items, and
                // the method returns before the button refresh.
                EventNewClass.DeleteMoreEvent(listEasy, selItemIndex, EventID.PicShow, picId, (EventID)(-1));
                return;
            }
            else
            {
                if (ec != null && ec.Code == EventID.BtnDif)
                {
                    // Button-choice events are added or edited directly, with Del passed through.
                    EventNewClass.AddOrEditEasyEvent(ec, Del);
                }
                else
                    EventNewClass.AddMoreEvent(listEasy, selItemIndex, ProjectClass.DeepCopy(ec) as EventBase, null, isFade);
            }
            listEasy.ModifyButton(listEasy.EasyList[selItemIndex[0]]);
        }

        /// <summary>
        /// 复杂模式下主页面图层相关操作
        /// </summary>
        /// <param name="eb">事件对象</param>
        /// <param name="picid">图层标识</param>
        /// <param name="tags">数组字符串集</param>
        private void ChangeOrAddHardEvent(EventBase eb, int picid, object[] tags = null)
        {
            // Any exception is logged together with its stack trace and the change is abandoned;
            // no undo record is written in that case.
            try
            {
                int selEventIndex = this.listHard.GetSelectIndex();
                List<HardItem> selList = this.GetSelectHardItem();
                // With nothing selected, or when IsNotSelectAdd rejects the first selected row,
                // nothing changes and no undo record is made.
                if (selList.Count == 0 || EventNewClass.IsNotSelectAdd(selList[0].EventBase.Code))
                {
                    return;
                }

                // isAdd stays true unless one of the branches below edits the selected row in
                // place; in that case nothing is inserted.
                bool isAdd = true;
                var recUnDo = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                if (eb.Code == EventID.BtnDif)
                {
                    // Only a selection of more than one row is edited as an existing choice block;
                    // with one row selected the button-choice event is inserted like any other
                    // event.
                    if (selList.Count > 1)
                    {
                        EventClass.EventButtonDif oe = selList[0].EventBase as EventClass.EventButtonDif;
                        EventClass.EventButtonDif ne = eb as EventClass.EventButtonDif;
                        int selIndex = listHard.listHard.SelectedIndex;
                        List<int> IsCheckedList = null;
                        if (tags != null)
                        {
                            IsCheckedList = (List<int>)tags[0];
                        }
                        // An empty checked list removes every selected row. The selection is then
                        // clamped to the valid range, e.g. selIndex 7 with 5 rows left becomes 4.
                        if (IsCheckedList != null && IsCheckedList.Count == 0)
                        {
                            for (int i = 0; i < selList.Count; i++)
                            {
                                listHard.allListHard.Remove(selList[i]);
                            }
                            listHard.listHard.SelectedIndex = (selIndex < 0) ? 0 : (selIndex >= listHard.listHard.Items.Count ? listHard.listHard.Items.Count - 1 : selIndex);
                        }
                        else
                        {
                            // A changed number of choices rebuilds the branches through
                            // EditButtonDiff; with the same count only the choice texts are
                            // replaced.
                            if (oe.ButtonChoice.Count != ne.ButtonChoice.Count)
                            {
                                EventNewClass.EditButtonDiff(selList, selIndex, ne, IsCheckedList, listHard);
                            }
                            else
                            {
                                oe.ButtonChoice = ne.ButtonChoice;
                            }
                        }
                        isAdd = false;
                    }
                }
                else if (eb.Code == EventID.Text || eb.Code == EventID.Comment)
                {
                    // A lone selected Blackout row gets the new text or comment inserted before it
                    // at the same indent, and the new row becomes the selection.
                    if (selList.Count == 1 && (selList[0].EventBase.Code == EventID.Blackout))
                    {
                        int selIndex = this.listHard.listHard.SelectedIndex;
                        if (selList.Count > 0)
                        {
                            eb.Indent = selList[0].EventBase.Indent;
                        }
                        listHard.allListHard.Insert(selIndex, new HardItem(eb));
                        listHard.SetSelectIndex(selIndex);
                    }
                    else
                    {
                        int selIndex = this.listHard.listHard.SelectedIndex;
                        EventNewClass.MsgWrap(eb is EventClass.EventText ? (eb as EventClass.EventText).Content : (eb as EventClass.EventComment).Content);
                        // Otherwise the first selected row's event is replaced and its description
                        // is recomputed.
                        selList[0].EventBase = eb;
                        selList[0].DescriptionContent = eb.GetDescription();
                        listHard.SetUpdateNotSelect(eb);
                        isAdd = false;
                        //处理选中文本改变
                        listHard.listHard.SelectedIndex = -1;
                        listHard.listHard.SelectedIndex = selIndex;
                    }
                }
                else
                {
                    // Dropping a picture event onto the same kind with the same id updates the
                    // existing row in place (position, opacity, zoom) instead of adding a new one.
                    if (selList[0].EventBase.Code == EventID.PicShow && eb.Code == EventID.PicShow)
                    {
                        var From = selList[0].EventBase as EventClass.EventPicShow;
                        var To = eb as EventClass.EventPicShow;
                        if (From.PicId == To.PicId)
                        {
                            From.X = To.X;
                            From.Y = To.Y;
                            From.Opacity = To.Opacity;
                            From.ZoomX = To.ZoomX;
                            From.ZoomY = To.ZoomY;
                            selList[0].DescriptionContent = selList[0].GetDescriptionContent();
                            isAdd = false;
                        }
                    }
                    else if (selList[0].EventBase.Code == EventID.MovePic && eb.Code == EventID.MovePic)
                    {
                        var From = selList[0].EventBase as EventClass.EventMovePic;
                        var To = eb as EventClass.EventMovePic;
                        if (From.PicId == To.PicId)
                        {
                            From.X = To.X;
                            From.Y = To.Y;
                            From.Opacity = To.Opacity;
                            From.ZoomX = To.ZoomX;
                            From.ZoomY = To.ZoomY;
                            From.IsAssigned = To.IsAssigned;
                            From.Indent = To.Indent;
                            // After the in-place copy the row is also replaced with a deep copy of
                            // the new event, so the stored event is not shared with the caller.
                            this.listHard.allListHard[listHard.GetSelectIndex()].EventBase = ProjectClass.DeepCopy(To) as EventClass.EventMovePic;
                            this.listHard.allListHard[listHard.GetSelectIndex()].DescriptionContent = this.listHard.allListHard[listHard.GetSelectIndex()].GetDescriptionContent();
                            isAdd = false;
                            listHard.UpdateBrowserImage();
                        }
                    }

                    // Same in-place rule for Oaf events; afterwards the main scene is redrawn from
                    // the selected row and the events above it.
                    if (selList[0].EventBase.Code == EventID.Oaf && eb.Code == EventID.Oaf)
                    {
                        var From = selList[0].EventBase as EventClass.EventOaf;
                        var To = eb as EventClass.EventOaf;
                        if (From.PicId == To.PicId)
                        {
                            From.X = To.X;
                            From.Y = To.Y;
                            From.Opacity = To.Opacity;
                            From.ZoomX = To.ZoomX;
                            From.ZoomY = To.ZoomY;
                            From.IsAssigned = To.IsAssigned;
                            From.Indent = To.Indent;
                            selList[0].DescriptionContent = selList[0].GetDescriptionContent();
                            this.listHard.allListHard[listHard.GetSelectIndex()].EventBase = ProjectClass.DeepCopy(To) as EventClass.EventOaf;
                            isAdd = false;
                            UpdateMainScene(listHard.GetSelectedAndUpEvents());
                            listHard.UpdateBrowserImage();
                        }
                    }
                    // Bubble events are matched by ID, and only position and indent are copied.
                    if (selList[0].EventBase.Code == EventID.Bubble && eb.Code == EventID.Bubble)
                    {
                        var From = selList[0].EventBase as EventClass.EventBubbleMode;
                        var To = eb as EventClass.EventBubbleMode;
                        if (From.ID == To.ID)
                        {
                            From.X = To.X;
                            From.Y = To.Y;
                            From.Indent = To.Indent;
                            selList[0].DescriptionContent = selList[0].GetDescriptionContent();
                            this.listHard.allListHard[listHard.GetSelectIndex()].EventBase = ProjectClass.DeepCopy(To) as EventClass.EventBubbleMode;
                            isAdd = false;
                            listHard.UpdateBrowserImage();
                        }
                    }
                }
                if (isAdd)
                {
                    // PicShow, Oaf, Bubble and MovePic are all inserted as a new EventMovePic with
                    // Time 10. Only the listed fields carry over, so a MovePic is rebuilt too.
                    if (eb.Code == EventID.PicShow)
                    {
                        EventClass.EventPicShow pic = eb as EventClass.EventPicShow;
                        EventClass.EventMovePic newMove = new EventClass.EventMovePic
                        {
                            PicId = pic.PicId,
                            PicPath = pic.PicPath,
                            IsAssigned = pic.IsAssigned,
                            X = pic.X,
                            Y = pic.Y,
                            ZoomX = pic.ZoomX,
                            ZoomY = pic.ZoomY,
                            Opacity = pic.Opacity,
                            IsMirror = pic.IsMirror,
                            Time = 10
                        };
                        newMove.Indent = pic.Indent;
                        eb = newMove;
                    }
                    if (eb.Code == EventID.Oaf)
                    {
                        EventClass.EventOaf oaf = eb as EventClass.EventOaf;
                        EventClass.EventMovePic newMove = new EventClass.EventMovePic
                        {
                            PicId = oaf.PicId,
                            PicPath = oaf.PicPath,
                            IsAssigned = oaf.IsAssigned,
                            X = oaf.X,
                            Y = oaf.Y,
                            ZoomX = oaf.ZoomX,
                            ZoomY = oaf.ZoomY,
                            Opacity = oaf.Opacity,
                            IsMirror = oaf.IsMirror,
                            Time = 10
                        };
                        newMove.Indent = oaf.Indent;
                        eb = newMove;
                    }
                    if (eb.Code == EventID.Bubble)
                    {
                        EventClass.EventBubbleMode pic = eb as EventClass.EventBubbleMode;
                        // The bubble's image name comes from the NumberName entry at its ID; an
                        // empty entry falls back to the ID digits, and ".png" is appended.
                        string name = GlobalTempVar.Pdata.UserRm.NumberName[pic.ID].ToString().Length == 0 ?
                            pic.ID.ToString() : GlobalTempVar.Pdata.UserRm.NumberName[pic.ID].ToString();
                        EventClass.EventMovePic newMove = new EventClass.EventMovePic
                        {
                            PicId = pic.ID,
                            PicPath = name + ".png",
                            IsAssigned = false,
                            X = pic.X,
                            Y = pic.Y,
                            ZoomX = pic.ZoomX,
                            ZoomY = pic.ZoomY,
                            Opacity = pic.Opacity,
                            IsMirror = pic.IsMirror,
                            Time = 10
                        };
                        newMove.Indent = pic.Indent;
                        eb = newMove;
                    }
                    if (eb.Code == EventID.MovePic)
                    {
                        EventClass.EventMovePic pic = eb as EventClass.EventMovePic;
                        EventClass.EventMovePic newMove = new EventClass.EventMovePic
                        {
                            PicId = pic.PicId,
                            PicPath = pic.PicPath,
                            IsAssigned = pic.IsAssigned,
                            X = pic.X,
                            Y = pic.Y,
                            ZoomX = pic.ZoomX,
                            ZoomY = pic.ZoomY,
                            Opacity = pic.Opacity,
                            IsMirror = pic.IsMirror,
                            Time = 10
                        };
                        newMove.Indent = pic.Indent;
                        eb = newMove;
                    }
                    // The new row goes after the selected block, e.g. SelectedIndex 4 with 2 rows
                    // selected inserts at 6. When the first selected row is a Blackout it goes
                    // before it instead.
                    int selIndex = this.listHard.listHard.SelectedIndex;
                    if (selList[0].EventBase.Code != EventID.Blackout)
                    {
                        selIndex += selList.Count;
                    }
                    if (selList.Count > 0)
                    {
                        eb.Indent = selList[0].EventBase.Indent;
                    }
                    listHard.allListHard.Insert(selIndex, new HardItem(eb));
                    listHard.SetSelectIndex(selIndex);
                }
                // The undo record pairs the snapshot and selection index captured at the start
                // with the state after the change.
                int newIndex = listHard.GetSelectIndex();
                ProjectClass.SetUnSaveText();
                var list = (List<EventBase>)BrineLin.CommonClass.DeepCopy(GetCurrentEventList(true).Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), recUnDo, list, RecordType.UpdateEvent, selEventIndex, newIndex));
            }
            catch (Exception ex)
            {
                BrineLin.LogClass.RuningLog("EventList-ChangeOrAddHardEvent操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 修改Easy模式下图片的位置，主页面移动图片
        /// </summary>
        /// <param name="ei">EasyItem对象</param>
        /// <param name="picId">图片ID</param>
        /// <param name="picName">图片名</param>
        /// <param name="x">X值</param>
        /// <param name="y">Y值</param>
        public void UpdateEasyItemLocation(EasyItem ei, int picId, string picName, int x, int y)
        {
            if (ei == null) return;
            // Layers 3, 4 and 5 map to the halfL, halfR and halfM entries. The position is updated
            // only when the stored file name equals picName, and any other layer id is ignored.
            switch (picId)
            {
                case 3:
                    if (ei.V_data.halfL.file_name == picName)
                    {
                        ei.V_data.halfL.x = x;
                        ei.V_data.halfL.y = y;
                    }
                    break;
                case 4:
                    if (ei.V_data.halfR.file_name == picName)
                    {
                        ei.V_data.halfR.x = x;
                        ei.V_data.halfR.y = y;
                    }
                    break;
                case 5:
                    if (ei.V_data.halfM.file_name == picName)
                    {
                        ei.V_data.halfM.x = x;
                        ei.V_data.halfM.y = y;
                    }
                    break;
            }
        }

        /// <summary>
        /// 刷新浏览器图像
        /// </summary>
        public void RefreshBrowerImage(EventBase eb)
        {
            try
            {
                // Errors are logged rather than thrown. In easy mode a null event rebuilds every
                // thumbnail from a copy of the list, while a non-null event refreshes only the
                // current image.
                if (GlobalTempVar.Pdata.HardMode)
                {
                    listHard.UpdateBrowserImage();
                }
                else
                {
                    if (eb == null)
                        listEasy.ShowAllEasyMiniImage(listEasy.EasyList.ToList());
                    else
                        listEasy.UpdateEasyImage(true);
                }
            }
            catch (Exception ex)
            {
                BrineLin.LogClass.RuningLog("EventList-RefreshBrowerImage操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }
        #endregion
    }
}

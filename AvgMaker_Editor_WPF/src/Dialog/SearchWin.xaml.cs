/*
 * Runs the editor's find dialog, which searches story-node events or custom-UI data for the typed
 * text and moves the main editor to a hit. Search All builds a full list of matches and hands it
 * to a results window. In mode 0 it searches every node, in mode 1 the selected node, and in mode
 * 2 every custom UI's name, controls, button events, load events and after events. Search Next
 * walks forward from a stored cursor (mapIndex, mapId, eventIndex, itemIndex) and stops at the
 * first hit. UpdateResult both moves that cursor and, for a real hit, selects the node and the
 * event in the main window. Each search saves the text, senior checkbox and mode into
 * GlobalTempVar, and InitData restores them when the window loads.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using CydeZa = MELSAREL.AvgMaker.DataStructure.CydeZa;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// 查找窗口
    /// </summary>
    public partial class SearchWin : BaseWindow
    {
        public delegate void DelegateHardSelect(EventBase eb);
        public delegate void DelegateEasySelect(EventBase eb);
        /// <summary>
        /// 当双击结果时触发
        /// </summary>
        public DelegateHardSelect SetHardItem;
        /// <summary>
        /// 当双击结果时触发
        /// </summary>
        public DelegateEasySelect SetEasyItem;

        /// <summary>
        /// Flat list of story nodes, read once in the constructor and not refreshed afterwards.
        /// mapIndex, ItemResult.MapIndex and the scroll fraction in UpdateResult are all positions
        /// in this list, and UpdateResult finds nodes in it by Id.
        /// </summary>
        List<MapNode> mapList;
        /// <summary>
        /// Node that was selected in the story tree when the window loaded, or null if none was.
        /// GetNodeResult, SearchNextNode and the IsHard label of every custom-UI row read it, and
        /// only InitData assigns it.
        /// </summary>
        MapNode currentMI;
        /// <summary>
        /// Search cursor used by SearchNext, holding the position in mapList of the node being
        /// scanned. UpdateResult overwrites mapIndex, mapId, eventIndex and itemIndex together on
        /// every call, including the calls that pass -1 only to reset them.
        /// </summary>
        public int mapIndex = 0;
        public int mapId = 0;
        /// <summary>
        /// Position of the last hit inside the node's BaseList. Scanning resumes at eventIndex + 1,
        /// so -1 means the scan begins at the first event. For example, after a hit at event 4, the
        /// next press starts with event 5.
        /// </summary>
        public int eventIndex = 0;
        /// <summary>
        /// Position of the hit in the main window's event list. UpdateResult clamps it into the
        /// visible item range and, in easy mode, uses it to pick the row to select.
        /// </summary>
        public int itemIndex = 0;
        /// <summary>
        /// Results window for modes 0 and 1, or null when none is open. SearchAll opens a new
        /// window only while this field and searchSeniorUIResult are both null. Result_Closed sets
        /// it back to null.
        /// </summary>
        private SearchResultWin result = null;
        private bool f;
        /// <summary>
        /// Results window for custom-UI searches. selectSeniorUI assigns it, and
        /// SearchSeniorUIResult_Closed clears it so another search can open a fresh window.
        /// </summary>
        private SearchSeniorUIResultWin searchSeniorUIResult;

        /// <summary>
        /// Loads the node list up front and puts keyboard focus in the query box. The cursor fields
        /// keep their defaults of 0 until InitData runs from the Loaded handler.
        /// </summary>
        public SearchWin()
        {
            InitializeComponent();
            mapList = GetVar.GetAllTreeMapNode();
            Focus();
            txtContent.Focus();
        }

        /// <summary>
        /// 初始化反查材料
        /// </summary>
        private void InitData()
        {
            // Reads the story tree's current selection. With no selection, mapIndex and mapId fall
            // back to 0. eventIndex and itemIndex both start at the selected row of whichever
            // event list matches the project-wide HardMode flag, so Search Next begins just after
            // the current selection. A list with no selection reports -1, and the scan then starts
            // at the first event.
            currentMI = TempVar.MainForm.storyControl.GetSelectedMapNode();
            //当前节点序号
            mapIndex = currentMI != null ? mapList.IndexOf(currentMI) : 0;
            //当前节点ID
            mapId = currentMI != null ? currentMI.Id : 0;
            //当前EVENT序号
            eventIndex = itemIndex = (GlobalTempVar.Pdata.HardMode ? TempVar.MainForm.eventList.listHard.listHard.SelectedIndex : TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex);
            //初始化文本及高级按钮值
            txtContent.Text = GlobalTempVar.BeforeSerachText;
            // Restores the senior checkbox from the last search. The searches read it to decide
            // whether content goes through TextAToNull before matching.
            cbSenior.IsChecked = GlobalTempVar.BeforeSerachHigh;
            txtContent.Focus();
            // Selecting all of the restored query lets a new query replace it as soon as the user
            // types.
            txtContent.SelectAll();
            //初始化查找方式
            selectContent.SelectedIndex = GlobalTempVar.BeforeSerachIndex;
        }

        /// <summary>
        /// Routes Search Next by the mode combo: index 0 scans every node from the cursor, and
        /// index 1 scans only the node selected at load. Index 2 has no Next path, and the text and
        /// selection handlers keep this button disabled in that mode. IsRefreshData is set to true
        /// before either search runs.
        /// </summary>
        private void btnSearchNext_Click(object sender, RoutedEventArgs e)
        {
            TempVar.MainForm.storyControl.IsRefreshData = true;
            if (selectContent.SelectedIndex == 0)
            {
                SearchNext();
            }
            else if (selectContent.SelectedIndex == 1)
            {
                SearchNextNode();
            }
        }

        /// <summary>
        /// Blank or whitespace-only text disables both buttons and sets the window height to 150.
        /// Otherwise Search All is enabled, and Search Next is enabled unless mode 2 is selected,
        /// because mode 2 only supports Search All.
        /// </summary>
        private void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtContent.Text.Trim()))
            {
                btnSearchAll.IsEnabled = false;
                btnSearchNext.IsEnabled = false;
                Height = 150;
            }
            else
            {
                if(selectContent.SelectedIndex == 2)
                    btnSearchNext.IsEnabled = false;
                else
                    btnSearchNext.IsEnabled = true;
                                    btnSearchAll.IsEnabled = true;
            }
        }

        private void btnSearchAll_Click(object sender, RoutedEventArgs e)
        {
            SearchAll();
        }

        /// <summary>
        /// 查找全部内容
        /// </summary>
        public void SearchAll()
        {
            #region 记忆查找
            //记忆查找输入域
            GlobalTempVar.BeforeSerachText = txtContent.Text;
            // Reduces the nullable checkbox state to a plain bool, so both an indeterminate (null)
            // state and false are stored as false.
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value ? true : false;
            #endregion
            #region 查找选择
            // Each mode runs its search on every click, but a results window is created only when
            // neither results window is open. While one is open, the newly built list is not shown
            // anywhere. The Closed handlers reset the matching field, and after that the next
            // click opens a fresh window.
            if (selectContent.SelectedIndex == 0)
            {//查找全部题材
                List<ItemResult> resultList = GetAllResult(txtContent.Text);
                if (result == null && searchSeniorUIResult == null)
                {
                    result = new SearchResultWin(resultList, this);
                    // The dialog's own UpdateResult runs when the results window raises its
                    // UpdateResult event. Picking a row there therefore goes through the same
                    // cursor update and editor navigation as Search Next.
                    result.UpdateResult += UpdateResult;
                    result.Closed += Result_Closed;
                    result.Show();
                }
            }
            else if (selectContent.SelectedIndex == 1)
            {//查找节点内容
                // Mode 1 searches only currentMI. If no node was selected when the dialog loaded,
                // the window opens with an empty list.
                List<ItemResult> resultList = GetNodeResult(txtContent.Text);
                if (result == null && searchSeniorUIResult == null)
                {
                    result = new SearchResultWin(resultList, this);
                    result.UpdateResult += UpdateResult;
                    result.Closed += Result_Closed;
                    result.Show();
                }
            }else if (result == null && searchSeniorUIResult == null)
            {
                // selectSeniorUI assigns and shows searchSeniorUIResult itself, so its Closed
                // handler is attached here, after that call returns.
                selectSeniorUI();
                searchSeniorUIResult.Closed += SearchSeniorUIResult_Closed;
            }
            //记忆查找类型下标
            GlobalTempVar.BeforeSerachIndex = selectContent.SelectedIndex;
            #endregion
        }

        /// <summary>
        /// 页面关闭前将查找指针归零
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchSeniorUIResult_Closed(object sender, EventArgs e)
        {
            searchSeniorUIResult = null;
        }

        /// <summary>
        /// 页面关闭前将查找指针归零
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Result_Closed(object sender, EventArgs e)
        {
            result = null;
        }

        /// <summary>
        /// 获取全部查找结果
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        private List<ItemResult> GetAllResult(string sText)
        {
            // Builds one ItemResult for each matching event in every node of mapList, keeping node
            // order and then event order. An event matches when its display text or its event-type
            // message contains sText. string.Contains(string) is an ordinal, case-sensitive
            // comparison, so differently cased text is not found.
            List<ItemResult> resultList = new List<ItemResult>();
            //循环材料
            for (int i = 0; i < mapList.Count; i++)
            {
                // isSelect and selectedList track branch nesting within one node. A diff-start
                // event pushes its message onto the front of selectedList, and a diff-end event
                // pops it. isSelect stays true while the list is non-empty. Both are reset for
                // each node, so nesting never carries from one node into the next.
                bool isSelect = false;
                //是否有匹配分支
                List<string> selectedList = new List<string>();
                if (mapList[i].BaseList != null && mapList[i].BaseList.Count > 0)
                {
                    System.Threading.Thread.Sleep(10);
                    for (int j = 0; j < mapList[i].BaseList.Count; j++)
                    {
                        // Null slots in BaseList are skipped before any nesting bookkeeping, so
                        // they neither open nor close a branch.
                        EventBase eventBase = mapList[i].BaseList[j];
                        if (eventBase == null)
                            continue;
                        // currentItem supplies two things used below: Parameter, the slot that
                        // holds the searchable text, and Message, the event-type text that is
                        // matched and displayed as EventInfo.
                        EventNewClass.itemMsg currentItem = EventNewClass.GetEventIteMsg(eventBase.Code);
                        try
                        {
                            // Start and end are tested one after the other. End events continue
                            // right after popping, so they are never reported. Start events fall
                            // through and are matched like any other event.
                            if (EventNewClass.IsDiffStart(eventBase.Code))
                            {
                                isSelect = true;
                                selectedList.Insert(0, currentItem.Message);
                            }
                            if (EventNewClass.IsDiffEnd(eventBase.Code))
                            {
                                // The pop happens before the count check, so closing the outermost
                                // branch turns isSelect back to false for the events that follow.
                                selectedList.RemoveAt(0);
                                if (selectedList.Count == 0)
                                    isSelect = false;
                                continue;
                            }
                            string content = eventBase.Parameter.Length >= currentItem.Parameter ? eventBase.Parameter[currentItem.Parameter] : "";
                            // Air-bubble events are searched by their parameter text only when
                            // MessageType is 1. Any other type gets empty content and can still
                            // match through its event-type message.
                            if (eventBase.Code == EventID.SendAirBubble)
                            {
                                if ((eventBase as EventSendAirBubble).MessageType == 1)
                                    content = eventBase.Parameter[currentItem.Parameter];
                                else
                                    content = "";
                            }
                            // CallMenu content is rebuilt as a label plus the called screen.
                            // Numbers 10001 to 10011 add a fixed localized name after the
                            // bracketed reserved tag. Any other number is shown one-based: Number
                            // 4 gives "[0005]", followed by CUIList[4].Name, or by nothing when
                            // Number is past the end of CUIList.
                            if (eventBase.Code == EventID.CallMenu)
                            {//调用系统界面
                                EventCallMenu ec = eventBase as EventCallMenu;
                                string callsystem = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
                                if (ec.Number == 10001)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXICAIDAN");//游戏菜单
                                else if (ec.Number == 10002)
                                    callsystem += LangClass.GetResourceByKey("HARD_JVQINGHUIFANG");//剧情回放
                                else if (ec.Number == 10003)
                                    callsystem += string.Format("CG{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//CG鉴赏
                                else if (ec.Number == 10004)
                                    callsystem += string.Format("BGM{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//BGM鉴赏
                                else if (ec.Number == 10005)
                                    callsystem += LangClass.GetResourceByKey("HARD_CUNDANGJIEMIAN");//存档界面
                                else if (ec.Number == 10006)
                                    callsystem += LangClass.GetResourceByKey("HARD_DUDANGJIEMIAN");//读档界面
                                else if (ec.Number == 10007)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXISHEZHI");//游戏设置
                                else if (ec.Number == 10008)
                                    callsystem += LangClass.GetResourceByKey("HARD_LIKAIYOUXI");//离开游戏
                                else if (ec.Number == 10009)
                                    callsystem += LangClass.GetResourceByKey("HARD_ZIDONGJVQING");//自动剧情
                                else if (ec.Number == 10010)
                                    callsystem += LangClass.GetResourceByKey("MALL_YOUXISHANGCHENG");//游戏商城
                                else if (ec.Number == 10011)
                                    callsystem += LangClass.GetResourceByKey("SYSGAME_SHOUJIXITONG");
                                else
                                    callsystem = string.Format("[{0}]", string.Format("{0:D4}", ec.Number + 1)) + (ec.Number < GlobalTempVar.Pdata.System.CUIList.Count
                                                                              ? GlobalTempVar.Pdata.System.CUIList[ec.Number].Name
                                                                              : "");
                                // The label and the target are joined with a full-width colon, so
                                // a query can match either the label or the screen name.
                                content = string.Format("{0}：{1}", LangClass.GetResourceByKey("HARD_HUJIAOYOUXIJIEMIAN"), callsystem);
                            }
                            else if (eventBase.Code == EventID.Cul)
                            {
                                content = eventBase.Parameter[currentItem.Parameter];
                            }
                            else if (eventBase.Code == EventID.DefString)
                            {
                                EventString es = eventBase as EventString;
                                // DefString content becomes the one-based string slot, that slot's
                                // name and the assigned value from Parameter[1]. For example,
                                // Index 2 with slot name hp and value 10 gives 3-hp=“10”.
                                content = (es.Index + 1) + "-" + GlobalTempVar.Pdata.GameStr.Data[es.Index].Name
                                                        + "=“" + eventBase.Parameter[1] + "”";
                            }
                            // Unless the senior checkbox is ticked, content is passed by ref
                            // through TextAToNull, and matching then runs on whatever that call
                            // leaves in it.
                            if(!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                                BrineLin.GameMessageString.TextAToNull(ref content);
                            bool isEqualsEvent = content.Contains(sText); //检测是否相同的事件
                            bool isEqualsNote = currentItem.Message.Contains(sText);//检测是否相同的注释
                            // The match is tested before the countdown rewrite below. An
                            // ORGTIMEOVER event is therefore found by its raw parameter text but
                            // displayed with the replacement text.
                            if (isEqualsEvent || isEqualsNote)
                            {
                                if (resultList == null)
                                {
                                    resultList = new List<ItemResult>();
                                }
                                ItemResult result = new ItemResult();
                                if (isSelect)
                                {
                                    // EventInfo is the event-type message with every ◎, ASCII
                                    // colon and space removed; for example, "◎ Show Text:" becomes
                                    // "ShowText". Inside an open branch, the only extra step is
                                    // rewriting content that contains the ORGTIMEOVER marker.
                                    result.EventInfo = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                    if (content.IndexOf(string.Format("ORGTIMEOVER|{0}", LangClass.GetResourceByKey("HARD_JIESHUXIANG"))) != -1)
                                        content = string.Format(":{0}", LangClass.GetResourceByKey("HARD_DAOJISHIJVQING"));
                                }
                                else
                                {
                                    result.EventInfo = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                }
                                result.EventContent = content;
                                // MapIndex is the position in mapList, and Index is the raw
                                // BaseList position. ItemIndex is the easy-list position that
                                // ProjectClass.GetItemIndex computes for the same node, index and
                                // event.
                                result.MapIndex = i;
                                result.MapId = mapList[i].Id;
                                result.MapName = mapList[i].Text;
                                result.Index = j;
                                int easyIndex = ProjectClass.GetItemIndex(mapList[i], j, eventBase);
                                result.ItemIndex = easyIndex;
                                result.EventBase = eventBase;
                                // IsHard holds the display literal "高级" or "初级". IndexStr compares
                                // against "高级", so the two literals must change together.
                                result.IsHard = mapList[i].IsHard ? "高级" : "初级";
                                resultList.Add(result);

                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // An empty list is returned when nothing matches, and SearchAll still opens a results
            // window with it.
            return resultList;
        }

        /// <summary>
        /// This searches only currentMI, the node selected when the dialog loaded. With no node
        /// selected it returns an empty list.
        /// </summary>
        private List<ItemResult> GetNodeResult(string sText)
        {
            List<ItemResult> resultList = new List<ItemResult>();
            //是否有匹配分支
            bool isSelect = false;
            //是否有匹配分支
            List<string> selectedList = new List<string>();
            // Builds text and matches the same way as GetAllResult, but walks only currentMI's
            // events, with one nesting state for that node.
            if (currentMI != null && currentMI.BaseList != null && currentMI.BaseList.Count > 0)
            {
                for (int j = 0; j < currentMI.BaseList.Count; j++)
                {
                    EventBase eventBase = currentMI.BaseList[j];
                    if (eventBase == null)
                        continue;
                    EventNewClass.itemMsg currentItem = EventNewClass.GetEventIteMsg(currentMI.BaseList[j].Code);
                    try
                    {
                        if (EventNewClass.IsDiffStart(eventBase.Code))
                        {
                            isSelect = true;
                            selectedList.Insert(0, currentItem.Message);
                        }
                        if (EventNewClass.IsDiffEnd(eventBase.Code))
                        {
                            selectedList.RemoveAt(0);
                            if (selectedList.Count == 0)
                                isSelect = false;
                            continue;
                        }
                        string content = eventBase.Parameter.Length >= currentItem.Parameter ? eventBase.Parameter[currentItem.Parameter] : "";
                        if (eventBase.Code == EventID.SendAirBubble)
                        {
                            if ((eventBase as EventSendAirBubble).MessageType == 1)
                                content = eventBase.Parameter[currentItem.Parameter];
                            else
                                content = "";
                        }
                        if (eventBase.Code == EventID.CallMenu)
                        {//调用系统界面
                            EventCallMenu ec = eventBase as EventCallMenu;
                            string callsystem = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
                            if (ec.Number == 10001)
                                callsystem += LangClass.GetResourceByKey("HARD_YOUXICAIDAN");//游戏菜单
                            else if (ec.Number == 10002)
                                callsystem += LangClass.GetResourceByKey("HARD_JVQINGHUIFANG");//剧情回放
                            else if (ec.Number == 10003)
                                callsystem += string.Format("CG{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//CG鉴赏
                            else if (ec.Number == 10004)
                                callsystem += string.Format("BGM{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//BGM鉴赏
                            else if (ec.Number == 10005)
                                callsystem += LangClass.GetResourceByKey("HARD_CUNDANGJIEMIAN");//存档界面
                            else if (ec.Number == 10006)
                                callsystem += LangClass.GetResourceByKey("HARD_DUDANGJIEMIAN");//读档界面
                            else if (ec.Number == 10007)
                                callsystem += LangClass.GetResourceByKey("HARD_YOUXISHEZHI");//游戏设置
                            else if (ec.Number == 10008)
                                callsystem += LangClass.GetResourceByKey("HARD_LIKAIYOUXI");//离开游戏
                            else if (ec.Number == 10009)
                                callsystem += LangClass.GetResourceByKey("HARD_ZIDONGJVQING");//自动剧情
                            else if (ec.Number == 10010)
                                callsystem += LangClass.GetResourceByKey("MALL_YOUXISHANGCHENG");//游戏商城
                            else if (ec.Number == 10011)
                                callsystem += LangClass.GetResourceByKey("SYSGAME_SHOUJIXITONG");
                            else
                                callsystem = string.Format("[{0}]", string.Format("{0:D4}", ec.Number + 1)) + (ec.Number <
                                                                                                               GlobalTempVar
                                                                                                                   .Pdata.System
                                                                                                                   .CUIList
                                                                                                                   .Count
                                                                                                                  ? GlobalTempVar
                                                                                                                        .Pdata
                                                                                                                        .System
                                                                                                                        .CUIList[
                                                                                                                        ec.Number]
                                                                                                                        .Name
                                                                                                                  : "");
                            content = string.Format("{0}：{1}", LangClass.GetResourceByKey("HARD_HUJIAOYOUXIJIEMIAN"), callsystem);
                        }
                        else if (eventBase.Code == EventID.Cul)
                        {
                            content = eventBase.Parameter[currentItem.Parameter];
                        }
                        else if (eventBase.Code == EventID.DefString)
                        {
                            EventString es = eventBase as EventString;
                            content = (es.Index + 1) + "-" + GlobalTempVar.Pdata.GameStr.Data[es.Index].Name
                                                        + "=“" + eventBase.Parameter[1] + "”";
                        }
                        if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                            BrineLin.GameMessageString.TextAToNull(ref content);
                        bool isEqualsEvent = content.Contains(sText); //检测是否相同的事件
                        bool isEqualsNote = currentItem.Message.Contains(sText);//检测是否相同的注释
                        if (isEqualsEvent || isEqualsNote)
                        {
                            if (resultList == null)
                            {
                                resultList = new List<ItemResult>();
                            }
                            ItemResult result = new ItemResult();
                            if (isSelect)
                            {
                                result.EventInfo = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                if (content.IndexOf(string.Format("ORGTIMEOVER|{0}", LangClass.GetResourceByKey("HARD_JIESHUXIANG"))) != -1)
                                    content = string.Format(":{0}", LangClass.GetResourceByKey("HARD_DAOJISHIJVQING"));
                            }
                            else
                            {
                                result.EventInfo = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                            }
                            result.EventContent = content;
                            result.MapIndex = 1;
                            // MapId and MapName come from currentMI, so every entry points at the
                            // node selected at load, even if the tree selection has changed since.
                            result.MapId = currentMI.Id;
                            result.MapName = currentMI.Text;
                            result.Index = j;
                            int easyIndex = ProjectClass.GetItemIndex(currentMI, j, eventBase);
                            result.ItemIndex = easyIndex;
                            result.EventBase = eventBase;
                            result.IsHard = currentMI.IsHard ? "高级" : "初级";

                            resultList.Add(result);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// 查找下一个
        /// </summary>
        public void SearchNext()
        {
            // SaveMapInfo stores the open node's edits before scanning. The scan then resumes from
            // the stored cursor rather than starting over: node by node from mapIndex, and inside
            // a node from eventIndex + 1. The first hit moves the editor through UpdateResult and
            // returns.
            TempVar.MainForm.storyControl.SaveMapInfo();
            #region 记忆查找
            //记忆查找输入域
            GlobalTempVar.BeforeSerachText = txtContent.Text;
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value ? true : false;
            #endregion
            try
            {
                // mapIndex itself is the loop variable and is advanced in place. After a hit it is
                // left on the node that matched, which is where the next press resumes.
                while (mapIndex < mapList.Count)
                {
                    if (mapList[mapIndex].BaseList != null && mapList[mapIndex].BaseList.Count > 0)
                    {
                        // For example, eventIndex 4 in node 2 starts at event 5 of node 2. When
                        // node 2 runs out, the call below sets eventIndex to -1, so node 3 starts
                        // at event 0.
                        for (int i = eventIndex + 1; i < mapList[mapIndex].BaseList.Count; i++)
                        {
                            EventBase eventBase = mapList[mapIndex].BaseList[i];

                            // Hard-mode nodes skip diff-start events, and easy-mode nodes skip
                            // whatever IsNotShowEvent marks as hidden in the easy editor. Next
                            // therefore only stops on events the node's own editor shows.
                            if (mapList[mapIndex].IsHard
                                    ? EventNewClass.IsDiffStart(eventBase.Code)
                                    : IsNotShowEvent(mapList[mapIndex].BaseList, i))
                                continue;

                            // Unlike Search All, Next matches only the parameter text, not the
                            // event-type message, and it does no CallMenu or DefString rewriting.
                            int index = EventNewClass.GetEventIteMsg(eventBase.Code).Parameter;

                            string content = eventBase.Parameter[index];
                            if (eventBase.Code == EventID.SendAirBubble)
                            {
                                if ((eventBase as EventSendAirBubble).MessageType == 1)
                                    content = eventBase.Parameter[index];
                                else
                                    content = "";
                            }
                            if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                                BrineLin.GameMessageString.TextAToNull(ref content);
                            if (content.Contains(txtContent.Text))
                            {
                                if (!f)
                                    Height = 220;
                                // The easy-list position is computed from the node, the raw index
                                // and the event, so UpdateResult can select the row whichever list
                                // mode the node uses.
                                UpdateResult(mapIndex, mapList[mapIndex].Id, i, ProjectClass.GetItemIndex(mapList[mapIndex], i, eventBase), eventBase);
                                return;
                            }
                        }
                        // Reached only when this node had no hit. It resets eventIndex to -1
                        // without moving the editor, because UpdateResult returns early when an
                        // index is -1.
                        UpdateResult(mapIndex, mapList[mapIndex].Id, -1, -1, null);
                    }
                    mapIndex++;
                }
            }
            catch (Exception)
            {

            }
            // Reached after the last node or after an exception inside the scan. The end-of-search
            // message is shown, and the cursor wraps to node 0 with eventIndex -1, so the next
            // press starts again from the first node's first event.
            MessageBoxEx m = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_YIDAOZUIHOU"), 1, 3);
            m.ShowDialog();
            UpdateResult(0, mapList[0].Id, -1, -1, null);
        }

        /// <summary>
        /// 查找下一个
        /// </summary>
        public void SearchNextNode()
        {
            // Uses the same stepping and matching rules as SearchNext, confined to currentMI, the
            // node selected when the dialog loaded. Edits are saved and the query is remembered
            // first, as in SearchNext.
            TempVar.MainForm.storyControl.SaveMapInfo();
            #region 记忆查找
            //记忆查找输入域
            GlobalTempVar.BeforeSerachText = txtContent.Text;
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value ? true : false;
            #endregion
            try
            {
                if (currentMI.BaseList != null && currentMI.BaseList.Count > 0)
                {
                    for (int i = eventIndex + 1; i < currentMI.BaseList.Count; i++)
                    {
                        EventBase eventBase = currentMI.BaseList[i];

                        if (currentMI.IsHard
                                ? EventNewClass.IsDiffStart(eventBase.Code)
                                : IsNotShowEvent(currentMI.BaseList, i))
                            continue;

                        int index = EventNewClass.GetEventIteMsg(eventBase.Code).Parameter;

                        string content = eventBase.Parameter[index];
                        if (eventBase.Code == EventID.SendAirBubble)
                        {
                            if ((eventBase as EventSendAirBubble).MessageType == 1)
                                content = eventBase.Parameter[index];
                            else
                                content = "";
                        }
                        if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                            BrineLin.GameMessageString.TextAToNull(ref content);
                        if (content.Contains(txtContent.Text))
                        {
                            if (!f)
                                Height = 220;
                            UpdateResult(currentMI.Id, currentMI.Id, i, ProjectClass.GetItemIndex(currentMI, i, eventBase), eventBase);
                            return;
                        }
                    }
                    // No hit in this node: the -1 arguments clear the event cursor, and control
                    // then falls through to the end-of-search message below.
                    UpdateResult(currentMI.Id, currentMI.Id, -1, -1, null);
                }
            }
            catch (Exception)
            {

            }
            // The message appears on every pass that ends without a hit. The final call leaves
            // eventIndex at -1, so the next press rescans the node from its first event.
            MessageBoxEx m = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_YIDAOZUIHOU"), 1, 3);
            m.ShowDialog();
            UpdateResult(0, currentMI.Id, -1, -1, null);
        }

        /// <summary>
        /// 更新最后定位数据
        /// </summary>
        /// <param name="mIndex"></param>
        /// <param name="mId"></param>
        /// <param name="eIndex"></param>
        /// <param name="easyI"></param>
        /// <param name="eC"></param>
        public void UpdateResult(int mIndex, int mId, int eIndex, int easyI, EventBase eC)
        {
            // Every call first stores all four cursor values, so calls with -1 act as pure cursor
            // resets. Only a call with both indexes set goes on to move the main window to the
            // event.
            try
            {
                mapIndex = mIndex;
                mapId = mId;
                eventIndex = eIndex;
                itemIndex = easyI;
                if (eIndex == -1 || easyI == -1)
                    return;

                // Saves the node currently open in the editor before the tree selection is changed
                // below.
                TempVar.MainForm.storyControl.SaveMapInfo();

                MapNode mapInfo = null;
                // Finds the node with id mId in mapList. IsRefreshData is turned off around
                // SetSelectMapNode and around the menu and list switch, and set back to true after
                // each of those steps.
                for (int i = 0; i < mapList.Count; i++)
                {
                    MapNode info = mapList[i];
                    if (info == null || info.Id != mId)
                        continue;

                    mapInfo = info;
                    TempVar.MainForm.storyControl.IsRefreshData = false;
                    TempVar.MainForm.storyControl.SetSelectMapNode(mId);
                    TempVar.MainForm.storyControl.IsRefreshData = true;
                    // Expands the node and all its ancestors in the tree before scrolling to it.
                    ExpandParent(info);
                    // The scroll position is the node's fraction of the flat list; for example,
                    // node 5 of 20 gives 0.25.
                    TempVar.MainForm.storyControl.ScrollToSelect((double)i / mapList.Count);
                    TempVar.MainForm.storyControl.IsRefreshData = false;
                    // The found node is loaded in its own mode (easy or hard list and menu) so the
                    // following selection works against that node's events.
                    TempVar.MainForm.eventMenu.ChangeHardMenu(info.IsHard);
                    TempVar.MainForm.eventList.ChangeHardList(info.IsHard, info.BaseList);
                    TempVar.MainForm.storyControl.IsRefreshData = true;
                    mapList[i] = info;
                }
                // Looks the node up again with Find, which returns the first node with that id or
                // null. With null, nothing is selected and the labels keep their previous text.
                mapInfo = mapList.Find(t => t.Id == mId);
                if (mapInfo != null)
                {
                    if (mapInfo.IsHard)
                    {
                        // isSelecting is held true while the selection is cleared, so the list's
                        // own selection handling can tell this change apart from a user's.
                        TempVar.MainForm.eventList.listHard.isSelecting = true;
                        TempVar.MainForm.eventList.listHard.listHard.SelectedItem = null;
                        TempVar.MainForm.eventList.listHard.isSelecting = false;
                        // Clamps itemIndex into the list's range: 12 with 10 items becomes 9, and
                        // -3 becomes 0. A non-negative value against an empty list becomes -1.
                        itemIndex = itemIndex < 0 ? 0 : (itemIndex >= TempVar.MainForm.eventList.listHard.listHard.Items.Count ? TempVar.MainForm.eventList.listHard.listHard.Items.Count - 1 : itemIndex);
                        TempVar.MainForm.storyControl.IsRefreshData = false;

                        //获取定位项索引
                        int selectItemIndex = TempVar.MainForm.eventList.listHard.GetHardListIndex(eC);
                        // The scroll is queued with Dispatcher.BeginInvoke, so it runs later on
                        // the UI thread, after SetSelectIndexGJUI below and after this method
                        // returns.
                        TempVar.MainForm.eventList.listHard.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            TempVar.MainForm.eventList.listHard.ScrollToSelect(selectItemIndex);
                        }));
                        TempVar.MainForm.storyControl.IsRefreshData = true;
                        //高级选中
                        TempVar.MainForm.eventList.listHard.SetSelectIndexGJUI(selectItemIndex);
                    }
                    else
                    {
                        // Clearing the selection first means that a failed lookup in the try below
                        // leaves no row selected.
                        TempVar.MainForm.eventList.listEasy.easyList.SelectedItem = null;
                        try
                        {
                            // Checks the second event (EventList[1]) of the row at itemIndex. If
                            // its FoldIndent is above 0, the nearest earlier row whose FoldIndent
                            // is 0 or less is selected instead; otherwise the row itself is
                            // selected. Any exception here, such as a row with fewer than two
                            // events, only skips the selection.
                            EventBase temp = TempVar.MainForm.eventList.listEasy.EasyList[itemIndex].EventList[1];
                            if (temp != null && temp.FoldIndent > 0)
                            {
                                for (int i = itemIndex; i < TempVar.MainForm.eventList.listEasy.EasyList.Count; i--)
                                {
                                    if (TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].FoldIndent <= 0)
                                    {
                                        TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = i;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = itemIndex;

                            }
                        }
                        catch
                        {
                        }
                        TempVar.MainForm.storyControl.IsRefreshData = false;
                        // The easy list is scrolled to easyI, the value passed in, while the
                        // selection above used itemIndex.
                        TempVar.MainForm.eventList.listEasy.ScrollToSelect(easyI);
                        TempVar.MainForm.storyControl.IsRefreshData = true;
                        TempVar.MainForm.eventList.listEasy.isSelecting = true;
                        TempVar.MainForm.eventList.listEasy.isSelecting = false;

                        // In the easy branch, itemIndex is clamped only after the selection and
                        // scroll, using the same rules as the hard branch.
                        itemIndex = itemIndex < 0 ? 0 : (itemIndex >= TempVar.MainForm.eventList.listEasy.easyList.Items.Count ? TempVar.MainForm.eventList.listEasy.easyList.Items.Count - 1 : itemIndex);

                    }
                    // The dialog's labels show the node text and the event's display name only
                    // when an event was passed in.
                    if (eC != null)
                    {
                        lblMap.Content = mapInfo.Text;
                        lblEvent.Content = EventNewClass.GetEventNameByCode(eC.Code);
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 展开父节点
        /// </summary>
        private void ExpandParent(MapNode item)
        {
            // Walks up by ParentId through mapList and expands each node on the way. It stops at a
            // node whose ParentId is 0 or less, or when no node has the parent id. For example,
            // node 7 with parent 3, whose own parent is 0, expands node 7 and then node 3.
            if (item != null && item.ParentId > 0)
            {
                item.IsExpanded = true;
                ExpandParent(mapList.Find(t => t.Id == item.ParentId));
            }
            else if (item != null)
            {
                item.IsExpanded = true;
            }
        }

        /// <summary>
        /// 检测是否初级事件编辑器不可见事件
        /// </summary>
        /// <param name="em"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsNotShowEvent(List<EventBase> em, int index)
        {
            // A System event is hidden only when it directly follows an EqualMapId event. At index
            // 0 it falls through to the diff-start check. The listed codes are always hidden, and
            // any other event is hidden only if it is a diff-start event.
            switch (em[index].Code)
            {
                case EventID.System:
                    if (index > 0)
                        return em[index - 1].Code == EventID.EqualMapId;
                    break;
                case EventID.Cul:
                case EventID.Auto:
                case EventID.EqualId:
                case EventID.NotEqualID:
                case EventID.EqualMapId:
                case EventID.NotEqualMapId:
                case EventID.ForceDistinction:
                case EventID.ReadArcCom:
                case EventID.ReadSysCom:
                case EventID.NewRecord:
                case EventID.Loop:
                case EventID.VarStr:
                case EventID.TimeOver:
                case EventID.InPutNum:
                    return true;
            }
            return EventNewClass.IsDiffStart(em[index].Code);
        }

        /// <summary>
        /// Title and cursor are set on Loaded rather than in the constructor, so InitData reads the
        /// main window's selection as it is when the dialog appears.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("COMMON_CHAZHAO");
            InitData();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Handles a change of search mode (the arguments are SelectionChangedEventArgs). Mode 2
        /// clears and disables the three content checkboxes and Search Next. Outside mode 2,
        /// nothing happens while cbText is null. With empty text, only Search Next is disabled.
        /// With text present, the checkboxes are enabled, cbText and cbQipao are ticked, and
        /// cbWenzi keeps its current state.
        /// </summary>
        private void selectContent_MouseLeftButtonDown(object sender, SelectionChangedEventArgs e)
        {
            if (selectContent.SelectedIndex == 2)
            {
                cbText.IsEnabled = false;
                cbQipao.IsEnabled = false;
                cbWenzi.IsEnabled = false;
                btnSearchNext.IsEnabled = false;
                cbText.IsChecked = false;
                cbQipao.IsChecked = false;
                cbWenzi.IsChecked = false;
                btnSearchNext.IsEnabled = false;
            }
            else if (cbText != null)
            {
                if (txtContent.Text == "")
                {
                    btnSearchNext.IsEnabled = false;
                    btnSearchNext.IsEnabled = false;
                }
                else
                {
                    cbText.IsEnabled = true;
                    cbQipao.IsEnabled = true;
                    cbWenzi.IsEnabled = true;
                    btnSearchNext.IsEnabled = true;
                    cbText.IsChecked = true;
                    cbQipao.IsChecked = true;
                    btnSearchNext.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Row model for the mode 0 and mode 1 results. As a struct it is copied on assignment, so
        /// setting a property on a copy read from a list does not change the stored entry.
        /// </summary>
        public struct ItemResult
        {
            /// <summary>
            /// 事件信息
            /// </summary>
            private string eventInfo;
            public string EventInfo
            {
                get { return eventInfo; }
                set { eventInfo = value; }
            }
            /// <summary>
            /// 事件内容
            /// </summary>
            private string eventContent;
            public string EventContent
            {
                get { return eventContent; }
                set { eventContent = value; }
            }
            /// <summary>
            /// 地图序号
            /// </summary>
            private int mapIndex;
            public int MapIndex
            {
                get { return mapIndex; }
                set { mapIndex = value; }
            }
            /// <summary>
            /// 地图ID
            /// </summary>
            private int mapId;

            public int MapId
            {
                get { return mapId; }
                set { mapId = value; }
            }
            /// <summary>
            /// 地图名称
            /// </summary>
            private string mapName;
            public string MapName
            {
                get { return mapName; }
                set { mapName = value; }
            }
            /// <summary>
            /// 高级序号
            /// </summary>
            private int hardIndex;
            /// <summary>
            /// Index is stored in the field hardIndex, and ItemIndex is stored in the field index.
            /// </summary>
            public int Index
            {
                get { return hardIndex; }
                set { hardIndex = value; }
            }
            /// <summary>
            /// 初级地址
            /// </summary>
            private int index;
            public int ItemIndex
            {
                get { return index; }
                set { index = value; }
            }
            /// <summary>
            /// 初级查找高级序号
            /// </summary>
            public int IndexStr
            {
                get
                {
                    // Returns Index only when IsHard is exactly "高级". Any other value, including
                    // null on a default struct, returns ItemIndex.
                    return IsHard == "高级"
                       ? Index
                       : ItemIndex;
                }
            }
            /// <summary>
            /// 材料类别
            /// </summary>
            private string hard;
            public string IsHard
            {
                get { return hard; }
                set { hard = value; }
            }
            private EventBase eveBase;
            public EventBase EventBase
            {
                get { return eveBase; }
                set { eveBase = value; }
            }
        }
        /// <summary>
        /// Row model for the custom-UI results. A null AdvancedUI marks a row that did not match,
        /// and selectSeniorUI filters those out. Duplicate checks use the struct's default value
        /// equality over all its property values. ShowEvent is 0 for control matches, 1 for UI-name
        /// and load-event matches, 2 for after-event matches and 3 for button-event matches.
        /// </summary>
        public struct ItemSeniorUIResult
        {
            /// <summary>
            /// 事件类型
            /// </summary>
            public string EventType { get; set; }
            /// <summary>
            /// 事件内容
            /// </summary>
            public string EventContent { get; set; }
            /// <summary>
            /// 高级序号
            /// </summary>
            public int IndexStr { get; set; }
            /// <summary>
            /// 高级查找标题
            /// </summary>
            public string Index { get; set; }
            /// <summary>
            /// 初级地址
            /// </summary>
            public int ItemIndex { get; set; }
            /// <summary>
            /// 高级界面名称
            /// </summary>
            public string AdvancedUI { get; set; }
            /// <summary>
            /// 界面名称
            /// </summary>
            public string Section { get; set; }
            /// <summary>
            /// 材料类别
            /// </summary>
            public string IsHard { get; set; }
            /// <summary>
            /// 事件库
            /// </summary>
            public EventBase EventBase { get; set; }
            /// <summary>
            /// 事件库
            /// </summary>
            public List<EventBase> EventBaseList { get; set; }
            /// <summary>
            /// 事件位置
            /// </summary>
            public int ShowEvent { get; set; }
        }

        /// <summary>
        /// 查找高级UI库
        /// </summary>
        private void selectSeniorUI()
        {
            // Scans every custom UI in CUIList in order: its name, each control's button events
            // and description, then its LoadEvent and AfterEvent lists, collecting
            // ItemSeniorUIResult rows. It then drops rows without AdvancedUI and shows the rest in
            // a new SearchSeniorUIResultWin. It reads txtContent.Text directly rather than taking
            // the query as a parameter.
            List<ItemSeniorUIResult> uIResultList = new List<ItemSeniorUIResult>();
            List<CydeZa.CustomUI.CustomUIData> customUIList = GlobalTempVar.Pdata.System.CUIList;
            //是否有匹配分支
            bool isSelect = false;
            //是否有匹配分支
            List<string> selectedList = new List<string>();
            // isSelect and selectedList are declared once for the whole scan. A branch still open
            // at the end of one event list therefore stays open when the next list or UI is
            // scanned.
            for (int j = 0; j < customUIList.Count; j++)//界面
            {
                ItemSeniorUIResult uIResult = new ItemSeniorUIResult();
                ///界面名
                if (customUIList[j].Name != null && customUIList[j].Name.Contains(txtContent.Text))
                {
                    // The custom format "000 : " pads the one-based UI number to three digits and
                    // appends " : "; for example, j = 4 gives "005 : " in front of the name.
                    uIResult.AdvancedUI = (j + 1).ToString("000 : ") + customUIList[j].Name;
                    uIResult.EventContent = customUIList[j].Name;
                    uIResult.EventType = "高级UI名称";
                    // For a name match, Index and Section are "/", because no event or control is
                    // involved.
                    uIResult.Index = "/";
                    uIResult.Section = "/";
                    uIResult.ShowEvent = 1;
                    uIResult.IndexStr = j;
                    uIResultList.Add(uIResult);
                }
                // Walks every control. Only buttons have their EventList scanned, but every
                // control, buttons included, also goes through itemSeniorUI after its events.
                for (int i = 0; i < customUIList[j].ControlList.Count; i++)//界面/元素
                {
                    ItemSeniorUIResult item;
                    //元素部分
                    if (customUIList[j].ControlList[i].Type == CydeZa.CustomUI.CustomUIItem.controlType.Button)
                    {
                        for (int k = 0; k < customUIList[j].ControlList[i].EventList.Count; k++)//界面/元素/事件
                        {
                            EventBase eventBase = customUIList[j].ControlList[i].EventList[k];
                            // Null entries and the forDebugLineNum and IfElse codes are skipped
                            // before the nesting checks, so they never open or close a branch.
                            if (eventBase == null || eventBase.Code == EventID.forDebugLineNum || eventBase.Code == EventID.IfElse)
                                continue;
                            EventNewClass.itemMsg currentItem = EventNewClass.GetEventIteMsg(eventBase.Code);
                            if (EventNewClass.IsDiffStart(eventBase.Code))
                            {
                                isSelect = true;
                                selectedList.Insert(0, currentItem.Message);
                            }
                            if (EventNewClass.IsDiffEnd(eventBase.Code))
                            {
                                selectedList.RemoveAt(0);
                                if (selectedList.Count == 0)
                                    isSelect = false;
                                continue;
                            }
                            // A parameter slot at or past the end of the array gives empty
                            // content, which can still match through the event-type message.
                            string content = eventBase.Parameter.Length > currentItem.Parameter ? eventBase.Parameter[currentItem.Parameter] : "";
                            if (eventBase.Code == EventID.Cul)
                            {
                                content = eventBase.Parameter[currentItem.Parameter];
                            }
                            else if (eventBase.Code == EventID.DefString)
                            {
                                EventString es = eventBase as EventString;
                                content = (es.Index + 1) + "-" + GlobalTempVar.Pdata.GameStr.Data[es.Index].Name
                                                        + "=“" + eventBase.Parameter[1] + "”";
                            }
                            else if (eventBase.Code == EventID.CallMenu)
                            {//调用系统界面
                                EventCallMenu ec = eventBase as EventCallMenu;
                                string callsystem = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
                                if (ec.Number == 10001)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXICAIDAN");//游戏菜单
                                else if (ec.Number == 10002)
                                    callsystem += LangClass.GetResourceByKey("HARD_JVQINGHUIFANG");//剧情回放
                                else if (ec.Number == 10003)
                                    callsystem += string.Format("CG{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//CG鉴赏
                                else if (ec.Number == 10004)
                                    callsystem += string.Format("BGM{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//BGM鉴赏
                                else if (ec.Number == 10005)
                                    callsystem += LangClass.GetResourceByKey("HARD_CUNDANGJIEMIAN");//存档界面
                                else if (ec.Number == 10006)
                                    callsystem += LangClass.GetResourceByKey("HARD_DUDANGJIEMIAN");//读档界面
                                else if (ec.Number == 10007)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXISHEZHI");//游戏设置
                                else if (ec.Number == 10008)
                                    callsystem += LangClass.GetResourceByKey("HARD_LIKAIYOUXI");//离开游戏
                                else if (ec.Number == 10009)
                                    callsystem += LangClass.GetResourceByKey("HARD_ZIDONGJVQING");//自动剧情
                                else if (ec.Number == 10010)
                                    callsystem += LangClass.GetResourceByKey("MALL_YOUXISHANGCHENG");//游戏商城
                                else if (ec.Number == 10011)
                                    callsystem += LangClass.GetResourceByKey("SYSGAME_SHOUJIXITONG");
                                else
                                    callsystem = string.Format("[{0}]", string.Format("{0:D4}", ec.Number + 1)) + (ec.Number <
                                                                                                                   GlobalTempVar
                                                                                                                       .Pdata.System
                                                                                                                       .CUIList
                                                                                                                       .Count
                                                                                                                      ? GlobalTempVar
                                                                                                                            .Pdata
                                                                                                                            .System
                                                                                                                            .CUIList[
                                                                                                                            ec.Number]
                                                                                                                            .Name
                                                                                                                      : "");
                                content = string.Format("{0}：{1}", LangClass.GetResourceByKey("HARD_HUJIAOYOUXIJIEMIAN"), callsystem);
                            }
                            if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                                BrineLin.GameMessageString.TextAToNull(ref content);
                            if (content.Contains(txtContent.Text) || currentItem.Message.Contains(txtContent.Text))
                            {
                                item = new ItemSeniorUIResult();
                                // Button-event rows carry the bare UI name in AdvancedUI, with no
                                // number prefix, and the control's position in ItemIndex.
                                item.AdvancedUI = customUIList[j].Name;
                                item.ShowEvent = 3;
                                // Index is the one-based position that GetItemIndex reports within
                                // the button's event list. Because that method returns 0 when
                                // nothing matches, such an event is shown as "1".
                                item.Index = (GetItemIndex(customUIList[j].ControlList[i].EventList, eventBase) + 1).ToString();
                                item.IndexStr = j;
                                item.ItemIndex = i;
                                item.EventBase = eventBase;
                                item.Section = "按钮事件";
                                item.EventBaseList = customUIList[j].ControlList[i].EventList;
                                // The label follows the story node selected at load time, and is
                                // "初级" when no node was selected.
                                item.IsHard = currentMI != null && currentMI.IsHard ? "高级" : "初级";
                                if (isSelect)
                                {
                                    item.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                    if (content.IndexOf(string.Format("ORGTIMEOVER|{0}", LangClass.GetResourceByKey("HARD_JIESHUXIANG"))) != -1)
                                        content = string.Format(":{0}", LangClass.GetResourceByKey("HARD_DAOJISHIJVQING"));
                                }
                                else
                                {
                                    item.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                }
                                // A row with empty content shows its event type in the content
                                // column instead.
                                if (content == "")
                                {
                                    item.EventContent = item.EventType;
                                }
                                else
                                {
                                    item.EventContent = content;
                                }
                                // Contains compares rows by value, so an identical row that is
                                // already in the list is not added a second time.
                                if (!uIResultList.Contains(item))
                                    uIResultList.Add(item);
                            }
                        }
                    }
                    // itemSeniorUI returns a default row when the control's description does not
                    // contain the query, and the AdvancedUI null check keeps that row out of the
                    // list.
                    item = itemSeniorUI(customUIList[j].ControlList[i], customUIList[j].Name, i, j);
                    if (!uIResultList.Contains(item) && item.AdvancedUI != null)
                        uIResultList.Add(item);
                }
                //界面生成事件
                for (int k = 0; k < customUIList[j].LoadEvent.Count; k++)//界面/界面生成事件
                {
                    EventBase eventBase = customUIList[j].LoadEvent[k];
                    if (eventBase != null)
                    {
                        // Load events are matched with the same rules as story events. Any
                        // exception is caught for the single event, so the scan moves on to the
                        // next one.
                        EventNewClass.itemMsg currentItem = EventNewClass.GetEventIteMsg(eventBase.Code);
                        try
                        {
                            if (EventNewClass.IsDiffStart(eventBase.Code))
                            {
                                isSelect = true;
                                selectedList.Insert(0, currentItem.Message);
                            }
                            if (EventNewClass.IsDiffEnd(eventBase.Code))
                            {
                                selectedList.RemoveAt(0);
                                if (selectedList.Count == 0)
                                    isSelect = false;
                                continue;
                            }
                            string content = eventBase.Parameter.Length >= currentItem.Parameter ? eventBase.Parameter[currentItem.Parameter] : "";
                            if (eventBase.Code == EventID.Cul)
                            {
                                content = eventBase.Parameter[currentItem.Parameter];
                            }
                            else if (eventBase.Code == EventID.DefString)
                            {
                                EventString es = eventBase as EventString;
                                content = (es.Index + 1) + "-" + GlobalTempVar.Pdata.GameStr.Data[es.Index].Name
                                                        + "=“" + eventBase.Parameter[1] + "”";
                            }
                            else if (eventBase.Code == EventID.CallMenu)
                            {//调用系统界面
                                EventCallMenu ec = eventBase as EventCallMenu;
                                string callsystem = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
                                if (ec.Number == 10001)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXICAIDAN");//游戏菜单
                                else if (ec.Number == 10002)
                                    callsystem += LangClass.GetResourceByKey("HARD_JVQINGHUIFANG");//剧情回放
                                else if (ec.Number == 10003)
                                    callsystem += string.Format("CG{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//CG鉴赏
                                else if (ec.Number == 10004)
                                    callsystem += string.Format("BGM{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//BGM鉴赏
                                else if (ec.Number == 10005)
                                    callsystem += LangClass.GetResourceByKey("HARD_CUNDANGJIEMIAN");//存档界面
                                else if (ec.Number == 10006)
                                    callsystem += LangClass.GetResourceByKey("HARD_DUDANGJIEMIAN");//读档界面
                                else if (ec.Number == 10007)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXISHEZHI");//游戏设置
                                else if (ec.Number == 10008)
                                    callsystem += LangClass.GetResourceByKey("HARD_LIKAIYOUXI");//离开游戏
                                else if (ec.Number == 10009)
                                    callsystem += LangClass.GetResourceByKey("HARD_ZIDONGJVQING");//自动剧情
                                else if (ec.Number == 10010)
                                    callsystem += LangClass.GetResourceByKey("MALL_YOUXISHANGCHENG");//游戏商城
                                else if (ec.Number == 10011)
                                    callsystem += LangClass.GetResourceByKey("SYSGAME_SHOUJIXITONG");
                                else
                                    callsystem = string.Format("[{0}]", string.Format("{0:D4}", ec.Number + 1)) + (ec.Number <
                                                                                                                   GlobalTempVar
                                                                                                                       .Pdata.System
                                                                                                                       .CUIList
                                                                                                                       .Count
                                                                                                                      ? GlobalTempVar
                                                                                                                            .Pdata
                                                                                                                            .System
                                                                                                                            .CUIList[
                                                                                                                            ec.Number]
                                                                                                                            .Name
                                                                                                                      : "");
                                content = string.Format("{0}：{1}", LangClass.GetResourceByKey("HARD_HUJIAOYOUXIJIEMIAN"), callsystem);
                            }
                            if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                                BrineLin.GameMessageString.TextAToNull(ref content);
                            if (content.Contains(txtContent.Text) || currentItem.Message.Contains(txtContent.Text))
                            {
                                ItemSeniorUIResult uiResult = new ItemSeniorUIResult();
                                // Load-event rows get the numbered UI name, ShowEvent 1, the
                                // Section text "界面生成事件" and the whole LoadEvent list in
                                // EventBaseList.
                                uiResult.AdvancedUI = (j + 1).ToString("000 : ") + customUIList[j].Name;
                                uiResult.Index = (GetItemIndex(customUIList[j].LoadEvent, eventBase) + 1).ToString();
                                uiResult.IndexStr = j;
                                uiResult.ShowEvent = 1;
                                uiResult.EventBase = eventBase;
                                uiResult.Section = "界面生成事件";
                                uiResult.EventBaseList = customUIList[j].LoadEvent;
                                uiResult.IsHard = currentMI != null && currentMI.IsHard ? "高级" : "初级";
                                if (isSelect)
                                {
                                    uiResult.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                    if (content.IndexOf(string.Format("ORGTIMEOVER|{0}", LangClass.GetResourceByKey("HARD_JIESHUXIANG"))) != -1)
                                        content = string.Format(":{0}", LangClass.GetResourceByKey("HARD_DAOJISHIJVQING"));
                                }
                                else
                                {
                                    uiResult.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                }
                                if (content == "")
                                {
                                    uiResult.EventContent = uiResult.EventType;
                                }
                                else
                                {
                                    uiResult.EventContent = content;
                                }
                                if (!uIResultList.Contains(uiResult))
                                    uIResultList.Add(uiResult);
                            }

                        }
                        catch
                        {
                        }
                    }
                }
                // AfterEvent is scanned the same way as LoadEvent. Its rows differ only by
                // ShowEvent 2, their Section text and EventBaseList pointing at AfterEvent.
                for (int k = 0; k < customUIList[j].AfterEvent.Count; k++)//界面/界面初始化事件
                {
                    EventBase eventBase = customUIList[j].AfterEvent[k];
                    if (eventBase != null)
                    {
                        EventNewClass.itemMsg currentItem = EventNewClass.GetEventIteMsg(eventBase.Code);
                        try
                        {
                            if (EventNewClass.IsDiffStart(eventBase.Code))
                            {
                                isSelect = true;
                                selectedList.Insert(0, currentItem.Message);
                            }
                            if (EventNewClass.IsDiffEnd(eventBase.Code))
                            {
                                selectedList.RemoveAt(0);
                                if (selectedList.Count == 0)
                                    isSelect = false;
                                continue;
                            }
                            string content = eventBase.Parameter.Length >= currentItem.Parameter ? eventBase.Parameter[currentItem.Parameter] : "";
                            if (eventBase.Code == EventID.Cul)
                            {
                                content = eventBase.Parameter[currentItem.Parameter];
                            }
                            else if (eventBase.Code == EventID.DefString)
                            {
                                EventString es = eventBase as EventString;
                                content = (es.Index + 1) + "-" + GlobalTempVar.Pdata.GameStr.Data[es.Index].Name
                                                        + "=“" + eventBase.Parameter[1] + "”";
                            }
                            else if (eventBase.Code == EventID.CallMenu)
                            {//调用系统界面
                                EventCallMenu ec = eventBase as EventCallMenu;
                                string callsystem = string.Format("[{0}]", LangClass.GetResourceByKey("HARD_XITONGBAOLIU"));
                                if (ec.Number == 10001)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXICAIDAN");//游戏菜单
                                else if (ec.Number == 10002)
                                    callsystem += LangClass.GetResourceByKey("HARD_JVQINGHUIFANG");//剧情回放
                                else if (ec.Number == 10003)
                                    callsystem += string.Format("CG{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//CG鉴赏
                                else if (ec.Number == 10004)
                                    callsystem += string.Format("BGM{0}", LangClass.GetResourceByKey("HARD_JIANSHANG"));//BGM鉴赏
                                else if (ec.Number == 10005)
                                    callsystem += LangClass.GetResourceByKey("HARD_CUNDANGJIEMIAN");//存档界面
                                else if (ec.Number == 10006)
                                    callsystem += LangClass.GetResourceByKey("HARD_DUDANGJIEMIAN");//读档界面
                                else if (ec.Number == 10007)
                                    callsystem += LangClass.GetResourceByKey("HARD_YOUXISHEZHI");//游戏设置
                                else if (ec.Number == 10008)
                                    callsystem += LangClass.GetResourceByKey("HARD_LIKAIYOUXI");//离开游戏
                                else if (ec.Number == 10009)
                                    callsystem += LangClass.GetResourceByKey("HARD_ZIDONGJVQING");//自动剧情
                                else if (ec.Number == 10010)
                                    callsystem += LangClass.GetResourceByKey("MALL_YOUXISHANGCHENG");//游戏商城
                                else if (ec.Number == 10011)
                                    callsystem += LangClass.GetResourceByKey("SYSGAME_SHOUJIXITONG");
                                else
                                    callsystem = string.Format("[{0}]", string.Format("{0:D4}", ec.Number + 1)) + (ec.Number <
                                                                                                                   GlobalTempVar
                                                                                                                       .Pdata.System
                                                                                                                       .CUIList
                                                                                                                       .Count
                                                                                                                      ? GlobalTempVar
                                                                                                                            .Pdata
                                                                                                                            .System
                                                                                                                            .CUIList[
                                                                                                                            ec.Number]
                                                                                                                            .Name
                                                                                                                      : "");
                                content = string.Format("{0}：{1}", LangClass.GetResourceByKey("HARD_HUJIAOYOUXIJIEMIAN"), callsystem);
                            }
                            if (!(cbSenior.IsChecked.HasValue && cbSenior.IsChecked.Value))
                                BrineLin.GameMessageString.TextAToNull(ref content);
                            if (content.Contains(txtContent.Text) || currentItem.Message.Contains(txtContent.Text))
                            {
                                ItemSeniorUIResult uiResult = new ItemSeniorUIResult();
                                uiResult.AdvancedUI = (j + 1).ToString("000 : ") + customUIList[j].Name;
                                uiResult.Index = (GetItemIndex(customUIList[j].AfterEvent, eventBase) + 1).ToString();
                                uiResult.IndexStr = j;
                                uiResult.EventBase = eventBase;
                                uiResult.ShowEvent = 2;
                                uiResult.Section = "界面初始化事件";
                                uiResult.EventBaseList = customUIList[j].AfterEvent;
                                uiResult.IsHard = currentMI != null && currentMI.IsHard ? "高级" : "初级";
                                if (isSelect)
                                {
                                    uiResult.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                    if (content.IndexOf(string.Format("ORGTIMEOVER|{0}", LangClass.GetResourceByKey("HARD_JIESHUXIANG"))) != -1)
                                        content = string.Format(":{0}", LangClass.GetResourceByKey("HARD_DAOJISHIJVQING"));
                                }
                                else
                                {
                                    uiResult.EventType = currentItem.Message.Replace("◎", "").Replace(":", "").Replace(" ", "");
                                }
                                if (content == "")
                                {
                                    uiResult.EventContent = uiResult.EventType;
                                }
                                else
                                {
                                    uiResult.EventContent = content;
                                }
                                if (!uIResultList.Contains(uiResult))
                                    uIResultList.Add(uiResult);
                            }

                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Final filter: rows with a null AdvancedUI are left out. Within each UI the order is
            // name, then for each control its button-event rows and its own row, then load events,
            // then after events.
            List<ItemSeniorUIResult> list = new List<ItemSeniorUIResult>();
            foreach (ItemSeniorUIResult a in uIResultList)
            {
                if (a.AdvancedUI != null)
                {
                    list.Add(a);
                }
            }
            // Show opens the window without blocking, so this method returns while the window
            // stays open. The caller attaches the Closed handler afterwards.
            searchSeniorUIResult = new SearchSeniorUIResultWin(list, this);
            searchSeniorUIResult.Show();
        }

        /// <summary>
        /// 获取初级下标
        /// </summary>
        /// <param name="eventBasesList"></param>
        /// <param name="hardBase"></param>
        /// <returns></returns>
        public static int GetItemIndex(List<EventBase> eventBasesList, EventBase hardBase)
        {
            // Builds the hard-mode row list for eventBasesList through GetHardList with false, and
            // returns the first row whose EventBase is EqualsM to hardBase. It returns 0 when no
            // row matches, the same value as a match on the first row.
            ObservableCollection<HardItem> temp = EventNewClass.GetHardList(eventBasesList, false);
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i].EventBase.EqualsM(hardBase))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 查找高级UI内容
        /// </summary>
        /// <param name="customUI"></param>
        /// <param name="UIName"></param>
        /// <param name="index"></param>
        /// <param name="indexStr"></param>
        /// <returns></returns>
        private ItemSeniorUIResult itemSeniorUI(CydeZa.CustomUI.CustomUIItem customUI, string UIName, int index, int indexStr)
        {
            // index is raised by one on entry, so ItemIndex on the returned row is the control's
            // position plus one; control 0 yields ItemIndex 1.
            index += 1;
            // Matching uses only the text GetDescription builds for the control, not its events. A
            // control type that GetDescription does not handle gives an empty description, which
            // cannot contain a non-empty query.
            string content = GetDescription(customUI);
            if (!content.Contains(txtContent.Text))
            {//不含有匹配字符串
                return new ItemSeniorUIResult();
            }
            ItemSeniorUIResult item = new ItemSeniorUIResult();
            // The five branches differ only in EventType and in the label placed inside Section.
            // All of them set ShowEvent 0, the numbered UI name and the same two indexes.
            if (customUI.Type == CydeZa.CustomUI.CustomUIItem.controlType.Button)
            {
                item.AdvancedUI = (indexStr + 1).ToString("000 : ") + UIName;
                item.EventType = "组件-按钮";
                item.EventContent = content;
                item.Section = (index + 1).ToString("000 : ") + "按钮" + content;
                item.ShowEvent = 0;
                item.ItemIndex = index;
                item.IndexStr = indexStr;
            }
            else if (customUI.Type == CydeZa.CustomUI.CustomUIItem.controlType.VarBar)
            {
                item.EventContent = content;
                item.AdvancedUI = (indexStr + 1).ToString("000 : ") + UIName;
                item.EventType = "组件-数值条";
                item.Section = (index + 1).ToString("000 : ") + "数值条" + content;
                item.ShowEvent = 0;
                item.ItemIndex = index;
                item.IndexStr = indexStr;
            }
            else if (customUI.Type == CydeZa.CustomUI.CustomUIItem.controlType.Picture)
            {
                item.AdvancedUI = (indexStr + 1).ToString("000 : ") + UIName;
                item.EventType = "组件-图片";
                item.EventContent = content;
                item.Section = (index + 1).ToString("000 : ") + "图片" + content;
                item.ShowEvent = 0;
                item.ItemIndex = index;
                item.IndexStr = indexStr;
            }
            else if (customUI.Type == CydeZa.CustomUI.CustomUIItem.controlType.String)
            {
                item.AdvancedUI = (indexStr + 1).ToString("000 : ") + UIName;
                item.EventType = "组件-字符串";
                item.EventContent = content;
                item.Section = (index + 1).ToString("000 : ") + "字符串" + content;
                item.ShowEvent = 0;
                item.ItemIndex = index;
                item.IndexStr = indexStr;
            }
            else if (customUI.Type == CydeZa.CustomUI.CustomUIItem.controlType.Var)
            {
                item.AdvancedUI = (indexStr + 1).ToString("000 : ") + UIName;
                item.EventType = "组件-数值";
                item.EventContent = content;
                item.Section = (index + 1).ToString("000 : ") + "数值" + content;
                item.ShowEvent = 0;
                item.ItemIndex = index;
                item.IndexStr = indexStr;
            }
            return item;
        }

        /// <summary>
        /// 获取高级UI组建备注
        /// </summary>
        /// <param name="SourceData"></param>
        /// <returns></returns>
        private string GetDescription(CydeZa.CustomUI.CustomUIItem SourceData)
        {
            // Builds a control's searchable text according to its type. Variable-driven controls
            // show their X and Y variables; other controls show their bound variable, string,
            // button entry or image path. Lookups go through the Get*Str helpers: the Ex versions
            // return only a three-digit one-based number, and the others also append the entry's
            // text.
            string information = string.Empty;
            switch (SourceData.Type)
            {
                case CydeZa.CustomUI.CustomUIItem.controlType.Picture:
                    {
                        // A picture bound to a string shows that string entry, and one driven by
                        // variables shows its X and Y variables. Otherwise the image path is
                        // passed through GetStringByLength with length 16 and true.
                        if (SourceData.IsUserString)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" +
                                        GetStringStr(SourceData.StringIndex) + "]";
                        else if (SourceData.IsUserVar)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStr(SourceData.X) + "]\n" + LangClass.GetResourceByKey("CUSTOMUI_VAR") + "Y:[" + GetVarStr(SourceData.Y) + "]";
                        else
                            information = SourceData.IsUserString ? LangClass.GetResourceByKey("FLOAT_STRING") + "[" + GetStringStrEx(SourceData.StringIndex) + "]" + LangClass.GetResourceByKey("CUSTOMUI_ZHIDINGTUPIAN") : RENVALOR.FileClass.GetStringByLength(SourceData.ImagePath1, 16, true);
                        break;
                    }
                case CydeZa.CustomUI.CustomUIItem.controlType.Button:
                    {
                        // A variable-driven button shows its X and Y variables, and one using an
                        // index variable shows that variable. Otherwise it shows the
                        // System.Buttons entry at Index.
                        if (SourceData.IsUserVar)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "X:[" + GetVarStr(SourceData.X) + "]\n" + LangClass.GetResourceByKey("CUSTOMUI_VAR") + "Y:[" + GetVarStr(SourceData.Y) + "]";
                        else if (SourceData.IsUserIndex)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStr(SourceData.Index) + "]";
                        else
                            information = SourceData.IsUserIndex ? LangClass.GetResourceByKey("CUSTOMUI_BIANLANG") + "[" + GetVarStrEx(SourceData.Index) + "]" + LangClass.GetResourceByKey("CUSTOMUI_ZHIDINGANNIU") : "[" + GetButtonStr(SourceData.Index) + "]";
                        break;
                    }
                case CydeZa.CustomUI.CustomUIItem.controlType.String:
                    {
                        if (SourceData.IsUserVar)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStr(SourceData.X) + "]\n" + LangClass.GetResourceByKey("CUSTOMUI_VAR") + "Y:[" + GetVarStr(SourceData.Y) + "]";
                        else
                            information = "[" + GetStringStr(SourceData.Index) + "]";
                        break;
                    }
                case CydeZa.CustomUI.CustomUIItem.controlType.Var:
                    {
                        if (SourceData.IsUserVar)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStr(SourceData.X) + "]\n" + LangClass.GetResourceByKey("CUSTOMUI_VAR") + "Y:[" + GetVarStr(SourceData.Y) + "]";
                        else
                            information = "[" + GetVarStr(SourceData.Index) + "]";
                        break;
                    }
                case CydeZa.CustomUI.CustomUIItem.controlType.VarBar:
                    {
                        if (SourceData.IsUserVar)
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStr(SourceData.X) + "]\n" + LangClass.GetResourceByKey("CUSTOMUI_VAR") + "Y:[" + GetVarStr(SourceData.Y) + "]";
                        else
                            information = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + GetVarStrEx(SourceData.Index) + "]/" + GetVarStrEx(SourceData.MaxVar);
                        break;
                    }
            }
            return information;
        }

        private string GetVarStrEx(int index)
        {
            // Returns the number only and does not look anything up. 0 gives "001", and 1234 gives
            // "1235", because D3 pads to three digits but never truncates.
            return string.Format("{0:D3}", index + 1);
        }

        private string GetVarStr(int index)
        {
            // An index at or past the end of GameVar.Data falls back to entry 0, so index 40 in a
            // 30-entry list prints "001:" with the first entry's text. When the entry is null, ?.
            // yields null, which concatenates as empty text, leaving just the number and colon.
            index = index < GlobalTempVar.Pdata.GameVar.Data.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + GlobalTempVar.Pdata.GameVar.Data[index]?.ToString();
        }

        private string GetButtonStr(int index)
        {
            // Uses the same fallback and format as GetVarStr, but over System.Buttons; index 2
            // within range gives "003:" followed by the button entry's text.
            index = index < GlobalTempVar.Pdata.System.Buttons.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + GlobalTempVar.Pdata.System.Buttons[index]?.ToString();
        }

        private string GetStringStr(int index)
        {
            // Uses the same fallback and format as GetVarStr, but over GameStr.Data, the table
            // whose entry names DefString content also uses.
            index = index < GlobalTempVar.Pdata.GameStr.Data.Count ? index : 0;
            return string.Format("{0:D3}", index + 1) + ":" + GlobalTempVar.Pdata.GameStr.Data[index]?.ToString();
        }

        private string GetStringStrEx(int index)
        {
            // Like GetVarStrEx, returns only the padded one-based number without reading GameStr.
            return string.Format("{0:D3}", index + 1);
        }
    }
}

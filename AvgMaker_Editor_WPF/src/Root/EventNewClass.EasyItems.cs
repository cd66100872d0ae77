using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.TextEvent;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The parts of EventNewClass that the easy list is built from (its rows, their places and
    /// their pictures), the labels of the events, and the walk through the branches that decides
    /// which events lead to a row of a list.
    /// </summary>
    public partial class EventNewClass
    {
        /// <summary>
        /// The label of an event in the lists: its colour, its text and the parameter that holds
        /// what it says.
        /// </summary>
        public class itemMsg
        {
            public itemMsg(Color color, string message, int parameter)
            {
                Color = color;
                Message = message;
                Parameter = parameter;
            }

            public Color Color { get; private set; }

            public string Message { get; private set; }

            public int Parameter { get; private set; }
        }

        /// <summary>
        /// Set by MakeDataImgHard at its start: the bubbles are looked up again at its first
        /// bubble.
        /// </summary>
        public static bool DrawBubble;

        /// <summary>
        /// The events counted by kind when a game is published (PublishGameClass).
        /// </summary>
        public static List<EventCount> eventCountList = new List<EventCount>();

        /// <summary>
        /// The picture events of each step of the easy list last built by GetItemExList, step by
        /// step.
        /// </summary>
        public static List<List<EventBase>> showPicEvnetList = new List<List<EventBase>>();

        /// <summary>
        /// The walk of LogicFunction: for each branch that is open, 1 while its part is taken,
        /// 0 while it is passed over.
        /// </summary>
        private static List<int> eiffDeep = new List<int>();

        /// <summary>
        /// The branch parts LogicFunction took, by their row.
        /// </summary>
        private static Hashtable onInSelect = new Hashtable();

        /// <summary>
        /// The depth of the innermost open branch of the walk, -1 outside any.
        /// </summary>
        private static int ZIndex = -1;

        /// <summary>
        /// Set by BackDataToListHard at the head of a text or button option block, so that its
        /// first choice gets no add row before it.
        /// </summary>
        private static bool isDif;

        #region 简易模式的行

        /// <summary>
        /// The rows of the easy list for a scene's events. Each "ORG-E-T | " comment starts a
        /// step whose events go to their places (EventList) in the order of the places; an event
        /// that would go before the last one, or to a place already taken, starts a new step. A
        /// "ORG-N-T | " comment starts a row of events the easy view keeps as they are. Branch
        /// events and locks get rows of their own, and each part of a branch ends with an add row.
        /// The picture events of the steps are kept in showPicEvnetList for GetAllVData.
        /// </summary>
        public static ObservableCollection<EasyItem> GetItemExList(List<EventBase> eventList)
        {
            ObservableCollection<EasyItem> items = new ObservableCollection<EasyItem>();
            showPicEvnetList.Clear();
            if (eventList == null)
            {
                return items;
            }
            List<EventBase> list = eventList.Where(e => e != null && !IsNotSave(e.Code)).ToList();
            Hashtable hash = SetHash();
            Stack<EventBase> blocks = new Stack<EventBase>();
            StepBuilder step = null;
            EasyItem raw = null;
            for (int i = 0; i < list.Count; i++)
            {
                EventBase e = list[i];
                if (IsStepMark(e, "ORG-E-T"))
                {
                    CloseRows(items, ref step, ref raw);
                    step = new StepBuilder(e);
                    continue;
                }
                if (IsStepMark(e, "ORG-N-T"))
                {
                    CloseRows(items, ref step, ref raw);
                    raw = NewRawItem(e);
                    continue;
                }
                if (IsBlockRow(e, blocks))
                {
                    CloseRows(items, ref step, ref raw);
                    AddBlockRow(items, e, blocks);
                    continue;
                }
                if (e.Code == EventID.LockPlot || e.Code == EventID.LockYu)
                {
                    CloseRows(items, ref step, ref raw);
                    items.Add(LockItem(e));
                    continue;
                }
                if (raw != null)
                {
                    raw.OtherEList.Add(e);
                    continue;
                }
                if (step != null && step.Indent != e.Indent)
                {
                    CloseRows(items, ref step, ref raw);
                }
                if (step == null)
                {
                    step = new StepBuilder(NewStepMark(e));
                }
                int place = step.PlaceOf(e, hash, list, i);
                if (place < 0 || place <= step.LastPlace || step.Item.EventList[place] != null)
                {
                    CloseRows(items, ref step, ref raw);
                    step = new StepBuilder(NewStepMark(e));
                    place = step.PlaceOf(e, hash, list, i);
                }
                if (place < 0)
                {
                    CloseRows(items, ref step, ref raw);
                    raw = NewRawItem(new EventComment("ORG-N-T | ", e.Indent) { IsFold = e.IsFold, FoldIndent = e.FoldIndent });
                    raw.OtherEList.Add(e);
                    continue;
                }
                step.Put(e, place);
            }
            CloseRows(items, ref step, ref raw);
            return items;
        }

        /// <summary>
        /// The picture state each step of the easy list leaves (ChangeToVData), from its own
        /// pictures and those of the steps before it.
        /// </summary>
        public static void GetAllVData(ObservableCollection<EasyItem> easyList)
        {
            if (easyList == null)
            {
                return;
            }
            int listIndex = 0;
            for (int i = 0; i < easyList.Count; i++)
            {
                EasyItem item = easyList[i];
                if (item == null || !IsStepItem(item))
                {
                    continue;
                }
                item.V_data = ChangeToVData(listIndex, i, item.EventList, easyList);
                listIndex++;
            }
        }

        /// <summary>
        /// A new empty step at this indent.
        /// </summary>
        public static EasyItem GetNewItemEx(int indent)
        {
            EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
            places[1] = new EventComment("ORG-E-T | ", indent);
            return new EasyItem("", "", new List<EventTab>(), places, new ViewData(), false, true, true);
        }

        /// <summary>
        /// An add row ("&gt;") at this indent, folded as beEvent is.
        /// </summary>
        public static EasyItem GetToolItem(int indent, EventBase beEvent, EventID code = EventID.NULL)
        {
            EventAddItem add = new EventAddItem();
            add.Code = code;
            add.Indent = indent;
            add.Content = ">";
            if (beEvent != null)
            {
                add.IsFold = beEvent.IsFold;
                add.FoldIndent = beEvent.FoldIndent;
            }
            EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
            places[1] = add;
            EasyItem item = new EasyItem(">", "", new List<EventTab>(), places, new ViewData(), false, true, false);
            item.PItem = true;
            return item;
        }

        /// <summary>
        /// The add row that ends a part of a condition: folded as the condition is, its advanced
        /// folding too.
        /// </summary>
        public static EasyItem GetToolItemIF(int indent, EventBase beEvent, EventID code)
        {
            EasyItem item = GetToolItem(indent, beEvent, code);
            if (beEvent != null)
            {
                item.EventList[1].SeniorFold = beEvent.SeniorFold;
            }
            return item;
        }

        /// <summary>
        /// The row of a branch event: its head, a choice, an else or its end. A head is linked
        /// to the step before the row at index of the easy list (none at 0).
        /// </summary>
        public static EasyItem DiffAdd(EventBase eventBase, int index = 0)
        {
            EasyItem item = BlockItem(eventBase);
            if (IsEasyDiffStart(eventBase.Code) && index > 0 && TempVar.MainForm != null)
            {
                int before = TempVar.MainForm.eventList.listEasy.GetBeforeIndex(index);
                item.PreItem = before >= 0 ? TempVar.MainForm.eventList.listEasy.EasyList[before] : null;
            }
            return item;
        }

        /// <summary>
        /// The row at index, or null outside the list.
        /// </summary>
        public static EasyItem GetEasy(int index, ObservableCollection<EasyItem> easyList)
        {
            if (easyList == null || index < 0 || index >= easyList.Count)
            {
                return null;
            }
            return easyList[index];
        }

        /// <summary>
        /// The places of the row at index, or null outside the list.
        /// </summary>
        public static EventBase[] GetList(int index, ObservableCollection<EasyItem> easyList)
        {
            EasyItem item = GetEasy(index, easyList);
            return item == null ? null : item.EventList;
        }

        /// <summary>
        /// The row at index is the first of a part of a branch: the row before it is a condition,
        /// an else or a choice, and the row is inside it.
        /// </summary>
        public static bool IsDiffFirst(int index, ObservableCollection<EasyItem> easyList)
        {
            EventBase[] before = GetList(index - 1, easyList);
            EventBase[] row = GetList(index, easyList);
            if (before == null || row == null || before[1] == null || row[1] == null)
            {
                return false;
            }
            EventID code = before[1].Code;
            bool opens = code == EventID.IF || code == EventID.SeniorIF || code == EventID.IIF || IsDiffItemE(code);
            return opens && row[1].Indent > before[1].Indent;
        }

        /// <summary>
        /// The indent of the rows outside the branch part that a row at indent opens after code:
        /// one less after a condition or an else, two less after a choice.
        /// </summary>
        public static int GetCompareIndent(EventID code, int indent)
        {
            switch (code)
            {
                case EventID.IfFormat:
                case EventID.IfFormatEx:
                case EventID.EndDifChose:
                case EventID.IIF:
                    return indent - 1;
                default:
                    return indent - 2;
            }
        }

        /// <summary>
        /// The row's event can be changed, copied or deleted on its own: it is not a choice, an
        /// else or the end of a branch.
        /// </summary>
        public static bool NoCanEdit(EventBase eventBase)
        {
            return eventBase == null || IsDiffItemE(eventBase.Code) || IsDiffEnd(eventBase.Code);
        }

        /// <summary>
        /// The row is one the easy view keeps as it is.
        /// </summary>
        public static bool IsNoUse(EasyItem easyItem)
        {
            return easyItem == null || !easyItem.CanUse;
        }

        /// <summary>
        /// The event is part of a branch (head, choice, else or end).
        /// </summary>
        public static bool IsDif(EventBase eventBase)
        {
            return eventBase != null && IsDiff(eventBase.Code);
        }

        /// <summary>
        /// The event of this kind at the first selected row of the easy list, or null when the
        /// row holds another.
        /// </summary>
        public static EventBase GetEventByCode(EventID code)
        {
            List<EasyItem> selected = TempVar.MainForm.eventList.listEasy.GetSelectEasyItem();
            EasyItem first = selected.Count > 0 ? selected[0] : TempVar.MainForm.eventList.listEasy.GetSelectTopEasy();
            if (first == null || first.EventList[1] == null)
            {
                return null;
            }
            EventBase e = first.EventList[1];
            return SameKind(e.Code, code) ? e : null;
        }

        /// <summary>
        /// Adds the event to the selected step of the easy list, or removes the step's event of
        /// its kind when isDelete is set.
        /// </summary>
        public static void AddEasyNomalEvent(EventBase eventBase, bool isDelete)
        {
            if (eventBase == null)
            {
                return;
            }
            if (isDelete)
            {
                TempVar.MainForm.eventList.listEasy.DelSingleEvent(eventBase.Code, 0, true, -1);
            }
            else
            {
                addEvent(eventBase, true, true);
            }
        }

        /// <summary>
        /// The choice texts of a text option event; the countdown's end choice
        /// ("ORGTIMEOVER|结束项") only with withTimeOver, and as its plain text with textOnly.
        /// </summary>
        public static string[] GetEasyPlotDiffPars(EventBase eventBase, bool withTimeOver, bool textOnly)
        {
            List<string> choices = new List<string>();
            if (eventBase is EventTextDif)
            {
                choices = (eventBase as EventTextDif).TextDifChoice;
            }
            else if (eventBase is EventTextDifEx)
            {
                choices = (eventBase as EventTextDifEx).ChoiceText;
            }
            else if (eventBase is EventTextDifEx2)
            {
                choices = (eventBase as EventTextDifEx2).ChoiceText;
            }
            List<string> result = new List<string>();
            foreach (string choice in choices)
            {
                string text = choice ?? "";
                if (text.IndexOf("ORGTIMEOVER|", StringComparison.Ordinal) != -1)
                {
                    if (!withTimeOver)
                    {
                        continue;
                    }
                    if (textOnly)
                    {
                        text = text.Replace("ORGTIMEOVER|", "");
                    }
                }
                result.Add(text);
            }
            return result.ToArray();
        }

        #endregion

        #region 图片的位置

        /// <summary>
        /// The places of each picture layer in a step (layers 1, 2, 3, 4, 5, 23): the old
        /// picture's fade or removal, the new picture, its move. The backgrounds go first, the
        /// portraits after them; a changed background (isChangeBack) only makes the portraits
        /// fade (ViewData.is_Vd_Item), their places stay.
        /// </summary>
        public static List<int[]> GetImageIndex(bool isChangeBack)
        {
            return new List<int[]>
            {
                new[] { 15, 19, 22 },
                new[] { 16, 20, 23 },
                new[] { 26, 30, 34 },
                new[] { 28, 32, 36 },
                new[] { 27, 31, 35 },
                new[] { 17, 21, 24 }
            };
        }

        /// <summary>
        /// The places of the waits after the picture moves: after the old backgrounds, after the
        /// new backgrounds, after the old portraits, after the new portraits.
        /// </summary>
        public static List<int> ImageWaitIndex(bool isChangeBack)
        {
            return new List<int> { 18, 25, 29, 37 };
        }

        /// <summary>
        /// Puts a picture event of a step to its place (GetImageIndex: index[0] the old
        /// picture's move or removal, index[1] the new picture, index[2] its move) and a wait
        /// that follows a move to the wait after it (wait[0] after the old picture, wait[1] after
        /// the new). An event the step already holds stays where it is. isShow tells whether the
        /// layer's new picture has come; the result tells it after this event.
        /// </summary>
        public static bool SetEvent(EventBase item, EventBase next, int[] index, int[] wait, bool isShow, ref EventBase[] ecms)
        {
            if (item == null || index == null || ecms == null)
            {
                return isShow;
            }
            bool placed = Array.IndexOf(ecms, item) >= 0;
            int waitPlace = -1;
            switch (item.Code)
            {
                case EventID.PicShow:
                    if (!placed)
                    {
                        ecms[index[1]] = item;
                    }
                    return true;
                case EventID.DisposePic:
                    if (!placed)
                    {
                        ecms[index[0]] = item;
                    }
                    waitPlace = wait[0];
                    break;
                case EventID.MovePic:
                    if (!placed)
                    {
                        ecms[isShow ? index[2] : index[0]] = item;
                    }
                    waitPlace = isShow ? wait[1] : wait[0];
                    break;
            }
            if (next != null && next.Code == EventID.Wait && waitPlace >= 0 && Array.IndexOf(ecms, next) < 0 && ecms[waitPlace] == null)
            {
                ecms[waitPlace] = next;
            }
            return isShow;
        }

        /// <summary>
        /// The picture a show or move event leaves on its layer.
        /// </summary>
        public static P_Item ChangeToP_item(EventBase item)
        {
            if (item is EventPicShow)
            {
                EventPicShow show = item as EventPicShow;
                return new P_Item(show.PicPath, show.X, show.Y, show.ZoomX, show.ZoomY, show.Opacity, show.IsMirror, PicIsFade(show), show.EasyCombinPar);
            }
            if (item is EventMovePic)
            {
                EventMovePic move = item as EventMovePic;
                return new P_Item(move.PicPath, move.X, move.Y, move.ZoomX, move.ZoomY, move.Opacity, move.IsMirror, true, "");
            }
            return new P_Item();
        }

        /// <summary>
        /// The file each layer (1, 2, 3, 4, 5, 23) shows after these picture events, "" for none.
        /// </summary>
        public static string[] GetPicName(List<EventBase> picEvents)
        {
            string[] names = { "", "", "", "", "", "" };
            if (picEvents == null)
            {
                return names;
            }
            foreach (EventBase e in picEvents)
            {
                int layer = -1;
                if (e is EventPicShow)
                {
                    layer = LayerOf((e as EventPicShow).PicId);
                    if (layer >= 0)
                    {
                        names[layer] = (e as EventPicShow).PicPath ?? "";
                    }
                }
                else if (e is EventDisposePic)
                {
                    layer = LayerOf((e as EventDisposePic).PicId);
                    if (layer >= 0)
                    {
                        names[layer] = "";
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Where a picture comes from, as FileName.typeF: "2" a file of the game's Graphics
        /// folder, "1" any other file, "0" no file.
        /// </summary>
        public static string GetResourceFrom(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return ((int)FileName.typeF.空).ToString();
            }
            if (GlobalTempVar.ProjectPath != null && File.Exists(Path.Combine(GlobalTempVar.ProjectPath, "Graphics", path.Replace('\\', Path.DirectorySeparatorChar))))
            {
                return ((int)FileName.typeF.GAMEGRAPHICS).ToString();
            }
            return ((int)FileName.typeF.Graphics).ToString();
        }

        #endregion

        #region 事件的文字

        /// <summary>
        /// The label of an event in the easy list: the branch rows and the steps of the easy
        /// list have their own, the other events that of the advanced list (SetListHash) without
        /// its head.
        /// </summary>
        public static itemMsg GetEMsg(EventID code)
        {
            switch (code)
            {
                case EventID.Text:
                    return new itemMsg(Color.Black, "", 2);
                case EventID.TextDif:
                case EventID.EventTextDifEx:
                case EventID.EventTextDifEx2:
                    return new itemMsg(Color.Black, "文字选项: ", 0);
                case EventID.TextChoiceStart:
                    return new itemMsg(Color.Black, "文字选项: ", 0);
                case EventID.ChoiceText:
                    return new itemMsg(Color.Black, "", 1);
                case EventID.TextEnd:
                    return new itemMsg(Color.Black, "文字选项结束", 0);
                case EventID.ButtonDif:
                    return new itemMsg(Color.Blue, "图片选项: ", 0);
                case EventID.ButtonDifChoose:
                    return new itemMsg(Color.Blue, "", 2);
                case EventID.ButtonDifEnd:
                    return new itemMsg(Color.Blue, "图片选项结束", 0);
                case EventID.IF:
                case EventID.IIF:
                    return new itemMsg(Color.Blue, "条件分歧: ", 5);
                case EventID.SeniorIF:
                    return new itemMsg(Color.Blue, "高级条件分歧: ", 2);
                case EventID.Else:
                    return new itemMsg(Color.Blue, "除此之外的剧情", 0);
                case EventID.EndIF:
                    return new itemMsg(Color.Blue, "分歧结束", 0);
                case EventID.LockPlot:
                    return new itemMsg(Color.Blue, "剧情锁: ", 1);
                case EventID.LockYu:
                    return new itemMsg(Color.Blue, "体力锁: ", 1);
                case EventID.DoCLZ:
                    return new itemMsg(Color.OrangeRed, "解锁收集项: ", 1);
                case EventID.NULL:
                    return new itemMsg(Color.Black, ">", 0);
            }
            string head = Head;
            Head = "";
            itemMsg msg = GetEventIteMsg(code);
            Head = head;
            return msg ?? new itemMsg(Color.Black, "", 0);
        }

        /// <summary>
        /// The name of an event's kind ("显示图片", "播放背景音乐", ...), its code when it has none.
        /// </summary>
        public static object GetEventNameByCode(EventID code)
        {
            string name = GetEMsg(code).Message.Trim().TrimEnd(':', '：').Trim();
            return name.Length > 0 ? name : ((int)code).ToString();
        }

        /// <summary>
        /// The label of an event of a step: its kind and what it does. A flash reads "闪烁:" and a
        /// colour change "色调:", which the label marks (EventTab.IsColor).
        /// </summary>
        public static EventTab GetEventFormatStr(EventBase eventBase)
        {
            string name;
            switch (eventBase.Code)
            {
                case EventID.Filter:
                    name = "闪烁";
                    break;
                case EventID.ColorPost:
                    name = "色调";
                    break;
                default:
                    name = GetEventNameByCode(eventBase.Code).ToString();
                    break;
            }
            string description = eventBase.GetDescription() ?? "";
            return new EventTab(name + ":" + description, eventBase);
        }

        /// <summary>
        /// The number of characters the scenes from node on say (their texts and text choices),
        /// without colour marks and line breaks.
        /// </summary>
        public static int WordAllCount(object node)
        {
            MapNode map = node as MapNode;
            if (map == null)
            {
                return 0;
            }
            int count = 0;
            if (map.BaseList != null)
            {
                foreach (EventBase e in map.BaseList)
                {
                    if (e is EventText)
                    {
                        count += CountWords((e as EventText).Content);
                    }
                    else if (e is EventTextChoice)
                    {
                        count += CountWords((e as EventTextChoice).Content);
                    }
                }
            }
            if (map.ChildNodes != null)
            {
                foreach (MapNode child in map.ChildNodes)
                {
                    count += WordAllCount(child);
                }
            }
            return count;
        }

        #endregion

        #region 分歧的走法

        /// <summary>
        /// A branch opens: text options, button options, a condition.
        /// </summary>
        public static bool IsEiffStart(EventID code)
        {
            return IsDiffStart(code) || code == EventID.IIF;
        }

        /// <summary>
        /// A new part of an open branch begins: a choice or an else.
        /// </summary>
        public static bool IsEiffMsg(EventID code)
        {
            return IsDiffItemE(code);
        }

        /// <summary>
        /// An open branch ends.
        /// </summary>
        public static bool IsEiffEnd(EventID code)
        {
            return IsDiffEnd(code);
        }

        /// <summary>
        /// The rows of the branch parts that lead to the event at index: in a branch that holds
        /// it the part it is in, in a branch before it the first part (a condition's own part,
        /// the first choice).
        /// </summary>
        public static Hashtable GetSelectEiffIndex(List<EventBase> eventList, int index)
        {
            Hashtable result = new Hashtable();
            if (eventList == null)
            {
                return result;
            }
            Stack<List<int>> open = new Stack<List<int>>();
            List<List<int>> blocks = new List<List<int>>();
            for (int i = 0; i < eventList.Count; i++)
            {
                EventBase e = eventList[i];
                if (e == null)
                {
                    continue;
                }
                if (IsEiffStart(e.Code))
                {
                    // A block: its start, its end, then the rows where its parts begin.
                    List<int> block = new List<int> { i, int.MaxValue };
                    if (!IsPlotOrButton(e.Code))
                    {
                        block.Add(i);
                    }
                    open.Push(block);
                }
                else if (IsEiffMsg(e.Code) && open.Count > 0)
                {
                    open.Peek().Add(i);
                }
                else if (IsEiffEnd(e.Code) && open.Count > 0)
                {
                    List<int> block = open.Pop();
                    block[1] = i;
                    blocks.Add(block);
                }
            }
            blocks.AddRange(open);
            foreach (List<int> block in blocks)
            {
                if (block.Count < 3 || index <= block[0])
                {
                    continue;
                }
                if (index < block[1])
                {
                    int part = -1;
                    for (int k = 2; k < block.Count; k++)
                    {
                        if (block[k] <= index)
                        {
                            part = block[k];
                        }
                    }
                    if (part >= 0)
                    {
                        result[part] = true;
                    }
                }
                else
                {
                    result[block[2]] = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the event at index of the walk from the list's start (LogicFunctionInit)
        /// leads to the row GetSelectEiffIndex was asked for: outside any branch always, in a
        /// branch only in the parts hash holds. isEiff tells that the event is a branch row.
        /// </summary>
        public static bool LogicFunction(List<EventBase> eventList, EventBase eventBase, bool isEiff, Hashtable hash, int index)
        {
            bool result;
            if (!isEiff || eventBase == null)
            {
                result = IsOnPath(eiffDeep.Count);
            }
            else if (IsEiffStart(eventBase.Code))
            {
                result = IsOnPath(eiffDeep.Count);
                // Text and button options begin their first part at their first choice.
                eiffDeep.Add(IsPlotOrButton(eventBase.Code) ? 1 : (hash.ContainsKey(index) ? 1 : 0));
            }
            else if (IsEiffMsg(eventBase.Code) && eiffDeep.Count > 0)
            {
                result = IsOnPath(eiffDeep.Count - 1);
                eiffDeep[eiffDeep.Count - 1] = hash.ContainsKey(index) ? 1 : 0;
            }
            else if (IsEiffEnd(eventBase.Code) && eiffDeep.Count > 0)
            {
                eiffDeep.RemoveAt(eiffDeep.Count - 1);
                result = IsOnPath(eiffDeep.Count);
            }
            else
            {
                result = IsOnPath(eiffDeep.Count);
            }
            if (result && hash != null && hash.ContainsKey(index))
            {
                onInSelect[index] = true;
            }
            ZIndex = eiffDeep.Count - 1;
            inSelect = eiffDeep.Count > 0;
            canNextEiff = isEiff && result;
            canNext = result;
            return result;
        }

        /// <summary>
        /// The events of the scene as the event list shows them: the rows of the advanced list,
        /// or the events of the easy list's rows one after the other.
        /// </summary>
        public static List<EventBase> ShowEventList()
        {
            UserControls.EventList list = TempVar.MainForm.eventList;
            if (list.IsNowHard)
            {
                return list.listHard.allListHard.Select(t => t.EventBase).ToList();
            }
            List<EventBase> events = new List<EventBase>();
            foreach (EasyItem item in list.listEasy.EasyList)
            {
                events.AddRange(item.GetAllEvents());
                events.AddRange(item.OtherEList);
            }
            return events;
        }

        /// <summary>
        /// The place in ShowEventList of the selected row's last event (its row in the advanced
        /// list).
        /// </summary>
        public static int GetListIndexForCont()
        {
            UserControls.EventList list = TempVar.MainForm.eventList;
            if (list.IsNowHard)
            {
                return list.listHard.listHard.SelectedIndex;
            }
            int selected = list.listEasy.easyList.SelectedIndex;
            int count = 0;
            for (int i = 0; i < list.listEasy.EasyList.Count && i <= selected; i++)
            {
                count += list.listEasy.EasyList[i].GetAllEvents().Count() + list.listEasy.EasyList[i].OtherEList.Count;
            }
            return count - 1;
        }

        #endregion

        #region 内部

        /// <summary>
        /// The step of the easy list being filled by GetItemExList.
        /// </summary>
        private class StepBuilder
        {
            public StepBuilder(EventBase mark)
            {
                EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
                places[1] = mark;
                Item = new EasyItem("", "", new List<EventTab>(), places, new ViewData(), false, true, true);
                Indent = mark.Indent;
                LastPlace = 1;
            }

            public EasyItem Item { get; private set; }

            public int Indent { get; private set; }

            public int LastPlace { get; private set; }

            public List<EventBase> Pictures = new List<EventBase>();

            private readonly bool[] shown = new bool[6];

            private int lastPicture = -1;

            /// <summary>
            /// The place of the event at position i of list in this step, -1 when the easy view
            /// has none for it.
            /// </summary>
            public int PlaceOf(EventBase e, Hashtable hash, List<EventBase> list, int i)
            {
                if (e.Code == EventID.PicShow || e.Code == EventID.DisposePic || e.Code == EventID.MovePic)
                {
                    int layer = LayerOf(PicIdOf(e));
                    if (layer < 0)
                    {
                        return -1;
                    }
                    int[] index = GetImageIndex(false)[layer];
                    if (e.Code == EventID.PicShow)
                    {
                        return index[1];
                    }
                    if (e.Code == EventID.DisposePic)
                    {
                        return index[0];
                    }
                    return shown[layer] || !ShowFollows(list, i, layer) ? index[2] : index[0];
                }
                if (e.Code == EventID.Wait)
                {
                    if (lastPicture >= 0)
                    {
                        foreach (int wait in ImageWaitIndex(false))
                        {
                            if (lastPicture < wait && lastPicture >= wait - 3)
                            {
                                return wait;
                            }
                        }
                    }
                    return 2;
                }
                if (e.Code == EventID.CallGame)
                {
                    if (GlobalTempVar.Pdata == null)
                    {
                        return -1;
                    }
                    for (int k = 0; k < GlobalTempVar.Pdata.System.CUIList.Count; k++)
                    {
                        if (e.GetParameterContentById(0) == k.ToString())
                        {
                            if (GlobalTempVar.Pdata.System.CUIList[k].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Favorability)
                            {
                                return 59;
                            }
                            if (GlobalTempVar.Pdata.System.CUIList[k].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData.customUIType.Attitude)
                            {
                                return 60;
                            }
                        }
                    }
                    return -1;
                }
                for (int k = 2; k < MAX_EVENT_LENGTH; k++)
                {
                    if (hash[k] != null && (EventID)hash[k] == e.Code && !IsEasyDiff(e.Code))
                    {
                        return k;
                    }
                }
                return -1;
            }

            public void Put(EventBase e, int place)
            {
                Item.EventList[place] = e;
                LastPlace = place;
                if (e.Code == EventID.PicShow || e.Code == EventID.DisposePic || e.Code == EventID.MovePic)
                {
                    int layer = LayerOf(PicIdOf(e));
                    if (e.Code == EventID.PicShow)
                    {
                        shown[layer] = true;
                    }
                    Pictures.Add(e);
                    lastPicture = e.Code == EventID.PicShow ? -1 : place;
                }
                else if (e.Code == EventID.Wait && place != 2)
                {
                    Pictures.Add(e);
                    lastPicture = -1;
                }
                else
                {
                    lastPicture = -1;
                }
            }

            /// <summary>
            /// A show of the layer comes later in the same step.
            /// </summary>
            private bool ShowFollows(List<EventBase> list, int i, int layer)
            {
                for (int k = i + 1; k < list.Count; k++)
                {
                    EventBase e = list[k];
                    if (IsStepMark(e, "ORG-") || IsEasyDiff(e.Code) || e.Indent != Indent)
                    {
                        return false;
                    }
                    if (e.Code == EventID.PicShow && LayerOf(PicIdOf(e)) == layer)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The place of a picture id among the layers (1, 2, 3, 4, 5, 23), -1 for the others.
        /// </summary>
        private static int LayerOf(int picId)
        {
            switch (picId)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return picId - 1;
                case 23:
                    return 5;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The picture id of a picture event (its parameter 0), 0 when it is none.
        /// </summary>
        private static int PicIdOf(EventBase e)
        {
            int id;
            int.TryParse(e.GetParameterContentById(0), out id);
            return id;
        }

        private static bool IsStepMark(EventBase e, string mark)
        {
            return e != null && e.Code == EventID.Comment && e is EventComment comment
                && comment.Content.StartsWith(mark, StringComparison.Ordinal);
        }

        private static EventComment NewStepMark(EventBase e)
        {
            EventComment mark = new EventComment("ORG-E-T | ", e.Indent);
            mark.IsFold = e.IsFold;
            mark.FoldIndent = e.FoldIndent;
            return mark;
        }

        /// <summary>
        /// A row of events the easy view keeps as they are; mark ("ORG-N-T | ") is kept with them.
        /// </summary>
        private static EasyItem NewRawItem(EventBase mark)
        {
            EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
            EventNotSelect shown = new EventNotSelect("", mark.Indent, false);
            shown.IsFold = mark.IsFold;
            shown.FoldIndent = mark.FoldIndent;
            places[1] = shown;
            EasyItem item = new EasyItem("", "", new List<EventTab>(), places, new ViewData(), false, false, false);
            item.OtherEList.Add(mark);
            return item;
        }

        private static void CloseRows(ObservableCollection<EasyItem> items, ref StepBuilder step, ref EasyItem raw)
        {
            if (step != null)
            {
                EasyItem item = step.Item;
                EventText text = item.EventList[40] as EventText;
                if (text != null)
                {
                    item.Name = text.RoleName;
                    item.NameColor = text.RoleColor;
                    string s = GameMessageString.RemoveColors(text.Content);
                    GameMessageString.TextToNullEasy(ref s);
                    item.Text = s;
                }
                item.EventTabs = GetStepTabs(item.EventList);
                showPicEvnetList.Add(step.Pictures);
                items.Add(item);
                step = null;
            }
            if (raw != null)
            {
                raw.Text = string.Join(" | ", raw.OtherEList.Skip(1).Select(e => GetEventFormatStr(e).Text));
                items.Add(raw);
                raw = null;
            }
        }

        /// <summary>
        /// The labels of a step: its events other than its mark, its text, its pictures and the
        /// waits of its pictures.
        /// </summary>
        private static List<EventTab> GetStepTabs(EventBase[] places)
        {
            List<EventTab> tabs = new List<EventTab>();
            List<int> waits = ImageWaitIndex(false);
            for (int i = 2; i < places.Length; i++)
            {
                EventBase e = places[i];
                if (e == null || e.Code == EventID.Text || IsEasyDiff(e.Code) || (e.Code >= EventID.PicShow && e.Code <= EventID.RepeatUnDispose && e.Code != EventID.ShowFaceChat) || waits.Contains(i))
                {
                    continue;
                }
                tabs.Add(GetEventFormatStr(e));
            }
            return tabs;
        }

        /// <summary>
        /// A branch row of the list: a head (text or button options, a condition), or a choice,
        /// else or end of the branch opened last.
        /// </summary>
        private static bool IsBlockRow(EventBase e, Stack<EventBase> blocks)
        {
            if (IsEasyDiffStart(e.Code) || e.Code == EventID.IIF)
            {
                return true;
            }
            if (blocks.Count == 0)
            {
                return false;
            }
            EventBase head = blocks.Peek();
            if (IsPlotOrButton(head.Code))
            {
                return (IsDiffItemE(e.Code) && e.Code != EventID.Else && e.Indent == head.Indent + 1) || (IsDiffEnd(e.Code) && e.Indent == head.Indent);
            }
            return (e.Code == EventID.Else || e.Code == EventID.EndIF) && e.Indent == head.Indent;
        }

        /// <summary>
        /// Adds the row of a branch event, and before a choice, an else or the end the add row
        /// that ends the part before it.
        /// </summary>
        private static void AddBlockRow(ObservableCollection<EasyItem> items, EventBase e, Stack<EventBase> blocks)
        {
            if (IsEasyDiffStart(e.Code) || e.Code == EventID.IIF)
            {
                blocks.Push(e);
                items.Add(BlockItem(e));
                return;
            }
            EventBase head = blocks.Peek();
            EasyItem last = items.Count > 0 ? items[items.Count - 1] : null;
            bool afterHead = last != null && last.EventList[1] == head;
            if (IsPlotOrButton(head.Code))
            {
                if (!afterHead)
                {
                    items.Add(GetToolItem(head.Indent + 2, e));
                }
            }
            else
            {
                items.Add(GetToolItemIF(head.Indent + 1, e, EventID.NULL));
            }
            if (IsDiffEnd(e.Code))
            {
                blocks.Pop();
            }
            items.Add(BlockItem(e));
        }

        private static EasyItem BlockItem(EventBase eventBase)
        {
            EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
            places[1] = eventBase;
            EasyItem item = new EasyItem("", "", new List<EventTab>(), places, new ViewData(), false, true, true);
            itemMsg msg = GetEMsg(eventBase.Code);
            if (eventBase.Code == EventID.TextChoiceStart)
            {
                item.Text = msg.Message + eventBase.GetParameterContentById(msg.Parameter);
                item.PItem = true;
            }
            else if (IsEasyDiffStart(eventBase.Code) || eventBase.Code == EventID.IIF)
            {
                // A condition shows its text, text options their choices, button options only
                // their label.
                item.DrawUp = IsEasyDiffStart(eventBase.Code);
                if (eventBase.Code == EventID.ButtonDif)
                {
                    item.Text = msg.Message;
                }
                else if (IsPlotOrButton(eventBase.Code))
                {
                    item.Text = msg.Message + string.Join(",", GetEasyPlotDiffPars(eventBase, true, true));
                }
                else
                {
                    item.Text = msg.Message + eventBase.GetParameterContentById(msg.Parameter);
                }
            }
            else
            {
                item.IsDraw = false;
                item.PItem = true;
                if (eventBase.Code == EventID.ButtonDifChoose)
                {
                    item.Text = ((EventButtonDifChoose)eventBase).Description;
                }
                else if (eventBase.Code == EventID.ChoiceText)
                {
                    item.Text = eventBase.GetParameterContentById(eventBase.Parameter.Length - 1).IndexOf("ORGTIMEOVER|结束项", StringComparison.Ordinal) != -1
                        ? "：[倒计时结束] 的剧情" : ((EventTextChoice)eventBase).Content;
                }
                else if (eventBase.Code == EventID.Else || eventBase.Code == EventID.EndIF)
                {
                    item.Text = msg.Message + "(" + eventBase.GetParameterContentById(msg.Parameter) + ")";
                }
                else
                {
                    item.Text = msg.Message;
                }
            }
            return item;
        }

        private static EasyItem LockItem(EventBase e)
        {
            EventBase[] places = new EventBase[MAX_EVENT_LENGTH];
            places[1] = e;
            EasyItem item = new EasyItem("", "", new List<EventTab>(), places, new ViewData(), false, true, true);
            item.Text = e.Code == EventID.LockPlot ? (e.GetDescription() ?? "").Trim() : e.GetDescription();
            return item;
        }

        /// <summary>
        /// A row that is a step: its own event is the "ORG-E-T | " comment.
        /// </summary>
        private static bool IsStepItem(EasyItem item)
        {
            return item.CanUse && item.EventList != null && item.EventList[1] != null && item.EventList[1].Code == EventID.Comment;
        }

        /// <summary>
        /// Text and button options, whose parts begin at their choices.
        /// </summary>
        private static bool IsPlotOrButton(EventID code)
        {
            return code == EventID.TextDif || code == EventID.EventTextDifEx || code == EventID.EventTextDifEx2 || code == EventID.ButtonDif;
        }

        private static bool SameKind(EventID found, EventID asked)
        {
            if (IsPlotOrButton(asked) && asked != EventID.ButtonDif)
            {
                return found == EventID.TextDif || found == EventID.EventTextDifEx || found == EventID.EventTextDifEx2;
            }
            if (asked == EventID.IF)
            {
                return found == EventID.IF || found == EventID.SeniorIF || found == EventID.ButtonDif;
            }
            return found == asked;
        }

        /// <summary>
        /// Every open branch of the walk below depth is in a part that is taken.
        /// </summary>
        private static bool IsOnPath(int depth)
        {
            for (int i = 0; i < depth && i < eiffDeep.Count; i++)
            {
                if (eiffDeep[i] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static int CountWords(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            string s = GameMessageString.RemoveColors(text).Replace("\\n", "").Replace("\\r", "");
            return s.Length;
        }

        #endregion
    }
}

/*
 * Static helpers of EventNewClass that build and rewrite the rows (HardItem) of the editor's
 * detailed event list. GetHardList walks a saved event list through BackDataToListHard, which
 * wraps each event in a row, splits text and comments into continuation rows with MsgWrap and adds
 * the ">" insertion rows made by GetOptionItem. EditPlotDiff and EditIf rebuild a whole branching
 * block after its header is edited. They sort the block's rows into branch bodies by indent, open
 * EventEditorLoader on the header, remove the old rows and insert the new block where the old one
 * began. BackDataToListHard depends on the static isDif flag, which carries state from one call to
 * the next, so the events must be fed in list order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        /// <summary>
        /// 调查分歧单条语句的Header
        /// </summary>
        /// <param name="hiList"></param>
        /// <param name="selectIndex"></param>
        /// <param name="eventListHard"></param>
        public static void EditPlotDiff(List<HardItem> hiList, int selectIndex, EventListHard eventListHard)
        {
            // Position of the selected row inside the block; it is used at the end to find where
            // the block started in allListHard.
            int selectIndexInHiList = -1;
            for (int i = 0; i < hiList.Count; i++)
            {
                if (hiList[i] == eventListHard.allListHard[selectIndex])
                {
                    selectIndexInHiList = i;
                    break;
                }
            }
            // Choice count of the header before editing, used later to decide how new choices map
            // to the old branch bodies.
            int diffCount = 0;
            if (hiList[0].EventBase is EventTextDif)
            {
                diffCount = (hiList[0].EventBase as EventTextDif).TextDifChoice.Count;
            }
            else if (hiList[0].EventBase is EventTextDifEx)
            {
                diffCount = (hiList[0].EventBase as EventTextDifEx).ChoiceText.Count;
            }
            else if (hiList[0].EventBase is EventTextDifEx2)
            {
                diffCount = (hiList[0].EventBase as EventTextDifEx2).ChoiceText.Count;
            }
            // Collects each choice's body: an EventTextChoice one level deeper than the header
            // opens a body, and an EventAddItem two levels deeper closes it.
            List<List<EventBase>> listWay = new List<List<EventBase>>();
            int index = -1;
            bool isWay = false;
            foreach (HardItem item in hiList)
            {
                if (item.EventBase is EventTextChoice && item.EventBase.Indent == hiList[0].EventBase.Indent + 1)
                {
                    isWay = true;
                    listWay.Add(new List<EventBase>());
                    index++;
                }
                else if (item.EventBase is EventAddItem && item.EventBase.Indent == hiList[0].EventBase.Indent + 2)
                {
                    isWay = false;
                }
                else
                {
                    // The header and the end marker at the header's own indent belong to the frame
                    // that is rebuilt below, so they are not copied into any body.
                    if (item.EventBase is EventTextDif || item.EventBase is EventTextDifEx || item.EventBase is EventTextDifEx2 || item.EventBase is EventTextEnd)
                        if (item.EventBase.Indent == hiList[0].EventBase.Indent)
                            continue;
                    // Rows outside an open body, such as the insertion row after a choice, are
                    // dropped here.
                    if (isWay)
                    {
                        listWay.Add(new List<EventBase>());
                        listWay[index].Add(item.EventBase);
                    }
                }
            }
            // The editor returns null on cancel and the same object when nothing changed; both
            // leave the list untouched. _tag is read right after the call and is only used when
            // choices were removed.
            EventBase eo = EventEditorLoader.Instance.Edit(hiList[0].EventBase, true, 1, false);
            List<int> eodif = EventEditorLoader.Instance._tag as List<int>;
            if (eo == null)
            {
                return;
            }
            if (eo == hiList[0].EventBase)
            {
                return;
            }
            // The new header takes its indent and fold state from the selected row, not from
            // hiList[0].
            eo.Indent = eventListHard.allListHard[selectIndex].EventBase.Indent;
            eo.IsFold = eventListHard.allListHard[selectIndex].EventBase.IsFold;
            eo.FoldIndent = eventListHard.allListHard[selectIndex].EventBase.FoldIndent;
            List<string> dif = new List<string>();
            // The choice texts are read from whichever header type the editor returned; code 1010
            // is cast to EventTextDifEx, and any code other than this and PLOT_DIFF is cast to
            // EventTextDifEx2.
            if (eo.Code == EventID.PLOT_DIFF)
            {
                dif = (eo as EventTextDif).TextDifChoice;
            }
            else if ((int)eo.Code == 1010)
            {
                dif = (eo as EventTextDifEx).ChoiceText;
            }
            else
            {
                dif = (eo as EventTextDifEx2).ChoiceText;
            }
            // isSelecting stays true while rows are removed and inserted and is set back to false
            // once the block is rebuilt.
            eventListHard.isSelecting = true;
            for (int i = 0; i < hiList.Count; i++)
            {
                eventListHard.allListHard.Remove(hiList[i]);
            }

            // The block is rebuilt as header, then for each choice a label row, its body and an
            // insertion row, then an end marker.
            hiList = new List<HardItem>();
            hiList.Add(new HardItem(eo));
            for (int i = 0; i < dif.Count; i++)
            {
                string content = "：[" + dif[i] + "] 的剧情";
                EventTextChoice etc = new EventTextChoice();
                etc.Indent = eo.Indent + 1;
                etc.IsFold = eo.IsFold;
                // When the header is folded, its children sit one fold level deeper; otherwise
                // they keep the header's FoldIndent.
                etc.FoldIndent = eo.IsFold > 0 ? eo.FoldIndent + 1 : eo.FoldIndent;
                etc.ChoicePos = i;
                etc.Content = content;

                EventAddItem eai = new EventAddItem();
                eai.Indent = eo.Indent + 2;
                eai.IsFold = etc.IsFold;
                eai.FoldIndent = etc.FoldIndent;
                eai.Content = ">";

                hiList.Add(new HardItem(etc));
                // With fewer choices than before, eodif[i] gives the old body for new choice i.
                // For example, deleting the first of three choices could give eodif = [1, 2], so
                // the bodies of old choices 1 and 2 follow. Otherwise bodies are matched by
                // position, and new extra choices start empty.
                if (dif.Count < diffCount)
                {
                    if (eodif[i] < listWay.Count)
                    {
                        foreach (EventBase item1 in listWay[eodif[i]])
                        {
                            hiList.Add(new HardItem(item1));
                        }
                    }
                }
                else
                {
                    if (i < listWay.Count)
                    {
                        foreach (EventBase item1 in listWay[i])
                        {
                            hiList.Add(new HardItem(item1));
                        }
                    }
                }
                hiList.Add(new HardItem(eai));
            }
            EventTextEnd ete = new EventTextEnd();
            ete.Indent = eo.Indent;
            ete.IsFold = eo.IsFold;
            ete.FoldIndent = eo.IsFold > 0 ? eo.FoldIndent + 1 : eo.FoldIndent;
            hiList.Add(new HardItem(ete));

            // Each new row gets its display text, and the rows are inserted from the block's old
            // start onward. Example: selectIndex 12 with the selection at position 3 of the block
            // gives start index 9. Rows before the block keep their indices after the removal,
            // which keeps this valid when the block is contiguous.
            for (int i = 0; i < hiList.Count; i++)
            {
                hiList[i].DescriptionContent = hiList[i].GetDescriptionContent();
                eventListHard.allListHard.Insert(selectIndex - selectIndexInHiList + i, hiList[i]);
            }

            eventListHard.isSelecting = false;
            // Marks the project as having unsaved changes after the rebuild.
            ProjectClass.SetUnSaveText();
        }
        /// <summary>
        /// 条件语句的Header
        /// </summary>
        /// <param name="hiList"></param>
        /// <param name="selectIndex"></param>
        /// <param name="eventListHard"></param>
        public static void EditIf(List<HardItem> hiList, int selectIndex, EventListHard eventListHard, bool ShowGoods = false)
        {
            // Same start-of-block lookup as in EditPlotDiff, used for the reinsertion offset.
            int selectIndexInHiList = -1;
            for (int i = 0; i < hiList.Count; i++)
            {
                if (hiList[i] == eventListHard.allListHard[selectIndex])
                {
                    selectIndexInHiList = i;
                    break;
                }
            }

            // Bodies are kept by kind: index 0 for the true branch and index 1 for the else
            // branch.
            List<List<EventBase>> listWay = new List<List<EventBase>>();
            listWay.Add(new List<EventBase>());//如果正确的
            listWay.Add(new List<EventBase>());//如果错误的
            bool inIf = false, inElse = false;
            foreach (HardItem item in hiList)
            {
                // Both header types at the block's indent open the true branch, and an
                // EventIfChoice at that indent opens the else branch.
                if (item.EventBase is EventIF && item.EventBase.Indent == hiList[0].EventBase.Indent)
                {
                    inIf = true;
                    continue;
                }
                else if (item.EventBase is EventSeniorIF && item.EventBase.Indent == hiList[0].EventBase.Indent)
                {
                    inIf = true;
                    continue;
                }
                else if (item.EventBase is EventIfChoice && item.EventBase.Indent == hiList[0].EventBase.Indent)
                {
                    inElse = true;
                    continue;
                }
                else if (item.EventBase is EventAddItem && item.EventBase.Indent == hiList[0].EventBase.Indent + 1)
                {
                    inIf = false;
                    inElse = false;
                    continue;
                }
                else
                {
                    if (item.EventBase is EventIFEnd && item.EventBase.Indent == hiList[0].EventBase.Indent)
                        continue;
                    // inIf is checked first, so a row counts toward the else branch only while
                    // inIf is false.
                    if (inIf)
                        listWay[0].Add(item.EventBase);
                    else if (inElse)
                        listWay[1].Add(item.EventBase);
                }
            }

            // ShowGoods is passed straight through to the editor. A cancelled or unchanged edit
            // leaves the rows as they were.
            EventBase eo = EventEditorLoader.Instance.Edit(hiList[0].EventBase, true, 1, ShowGoods);
            if (eo == null || eo == hiList[0].EventBase)
            {
                return;
            }

            eventListHard.isSelecting = true;
            for (int i = 0; i < hiList.Count; i++)
            {
                eventListHard.allListHard.Remove(hiList[i]);
            }

            // The new block is the header, the true body, then an insertion row. The else part and
            // the end marker are added only for the two header codes checked below.
            hiList = new List<HardItem>();
            hiList.Add(new HardItem(eo));
            foreach (EventBase item1 in listWay[0])
            {
                hiList.Add(new HardItem(item1));
            }

            // This one EventAddItem object closes the true branch and, if present, the else
            // branch, so both of those rows wrap the same event.
            EventAddItem eai = new EventAddItem();
            eai.Indent = eo.Indent + 1;
            eai.Content = ">";
            if (eo != null)
            {
                eai.IsFold = eo.IsFold;
                eai.FoldIndent = eo.IsFold > 0 ? eo.FoldIndent + 1 : eo.FoldIndent;
                eai.SeniorFold = eo.SeniorFold;
            }

            hiList.Add(new HardItem(eai));

            EventIFEnd ifEnd = new EventIFEnd();
            ifEnd.Indent = eo.Indent;
            if (eo != null)
            {
                ifEnd.IsFold = eo.IsFold;
                ifEnd.FoldIndent = eo.IsFold > 0 ? eo.FoldIndent + 1 : eo.FoldIndent;
                ifEnd.SeniorFold = eo.SeniorFold;
            }
            // SENIOR_IF headers are read as EventIF and use IsHaveElse. SENIOR_IF_EX headers are
            // read as EventSeniorIF and use IsElse. For any other code, neither an else part nor
            // an EventIFEnd is appended.
            if (eo.Code == EventID.SENIOR_IF)
            {
                if ((eo as EventIF).IsHaveElse)
                {
                    EventIfChoice eic = new EventIfChoice();
                    eic.Indent = eo.Indent;
                    eic.IsFold = eo.IsFold;
                    // A folded else marker with no fold depth is given depth 1; otherwise it
                    // copies the header's FoldIndent.
                    if (eo.IsFold == 1 && eo.FoldIndent <= 0)
                        eic.FoldIndent = 1;
                    else
                        eic.FoldIndent = eo.FoldIndent;
                    hiList.Add(new HardItem(eic));

                    foreach (EventBase item1 in listWay[1])
                    {
                        hiList.Add(new HardItem(item1));
                    }

                    hiList.Add(new HardItem(eai));
                }
                hiList.Add(new HardItem(ifEnd));
            }
            else if (eo.Code == EventID.SENIOR_IF_EX)
            {
                if ((eo as EventSeniorIF).IsElse)
                {
                    EventIfChoice eic = new EventIfChoice();
                    eic.Indent = eo.Indent;
                    eic.IsFold = eo.IsFold;
                    if (eo.IsFold == 1 && eo.FoldIndent <= 0)
                        eic.FoldIndent = 1;
                    else
                        eic.FoldIndent = eo.FoldIndent;
                    hiList.Add(new HardItem(eic));
                    foreach (EventBase item1 in listWay[1])
                    {
                        hiList.Add(new HardItem(item1));
                    }
                    hiList.Add(new HardItem(eai));
                }
                hiList.Add(new HardItem(ifEnd));
            }

            // Rows are reinserted from the block's old start, as in EditPlotDiff.
            for (int i = 0; i < hiList.Count; i++)
            {
                hiList[i].DescriptionContent = hiList[i].GetDescriptionContent();
                eventListHard.allListHard.Insert(selectIndex - selectIndexInHiList + i, hiList[i]);
            }

            eventListHard.isSelecting = false;
        }
        /// <summary>
        /// 逻辑语句的初始化
        /// </summary>
        public static void LogicFunctionInit()
        {
            // Resets the class's shared static logic state: both flags and inSelect become false,
            // ZIndex becomes -1, and onInSelect and eiffDeep are emptied.
            canNext = false;
            canNextEiff = false;
            inSelect = false;
            ZIndex = -1;
            onInSelect.Clear();
            eiffDeep.Clear();
        }
        /// <summary>
        /// 获取添加条件的Item
        /// </summary>
        /// <param name="Indent"></param>
        /// <param name="beEvent"></param>
        /// <returns></returns>
        public static HardItem GetOptionItem(int Indent, EventBase beEvent)
        {
            // Builds a ">" insertion row at the given indent. Fold state is copied as-is from
            // beEvent, or left at the EventAddItem defaults when beEvent is null.
            EventAddItem eai = new EventAddItem();
            if (beEvent != null)
            {
                eai.IsFold = beEvent.IsFold;
                eai.FoldIndent = beEvent.FoldIndent;
            }
            eai.Indent = Indent;
            eai.Content = ">";
            return new HardItem(eai);
        }
        /// <summary>
        /// 获取显示列表
        /// </summary>
        /// <param name="listBase"></param>
        /// <returns></returns>
        public static System.Collections.ObjectModel.ObservableCollection<HardItem> GetHardList(List<EventBase> listBase, bool addNew = true)
        {
            // Null entries are skipped. When addNew is true, one insertion row at indent 0 closes
            // the list, and it is the only row for a null or empty list.
            System.Collections.ObjectModel.ObservableCollection<HardItem> listHard = new System.Collections.ObjectModel.ObservableCollection<HardItem>();
            if (listBase != null && listBase.Count > 0)
            {
                for (int i = 0; i < listBase.Count; i++)
                {
                    if (listBase[i] != null)
                    {
                        BackDataToListHard(listBase[i], ref listHard);
                    }
                }
                if (addNew)
                    listHard.Add(GetOptionItem(0, null));
            }
            else
            {
                if (addNew)
                    listHard.Add(GetOptionItem(0, null));
            }
            return listHard;
        }
        /// <summary>
        /// 通过事件重新创建HardItem
        /// </summary>
        /// <param name="ec"></param>
        public static void BackDataToListHard(EventBase ec, ref System.Collections.ObjectModel.ObservableCollection<HardItem> hiList)
        {
            // Rows are appended in a fixed order. Any insertion row that an event calls for is
            // added ahead of the event's own row.
            if (ec == null)
                return;
            // Selection headers get an insertion row one level deeper, and choice entries get one
            // two levels deeper.
            if (ec.Code == EventID.MAKE_SELECT || ec.Code == EventID.CUSTOM_SELECT || ec.Code == EventID.RANDOM_SELECT)
            {
                hiList.Add(GetOptionItem(ec.Indent + 1, ec));
            }
            if (ec.Code == EventID.MAKE_CHOICE || ec.Code == EventID.CUSTOM_SELECT_INFO)
            {
                hiList.Add(GetOptionItem(ec.Indent + 2, ec));
            }
            // Select end markers get an insertion row unless a plot-diff header came earlier. The
            // flag is read before it is cleared here, so the end marker closing a plot-diff block
            // gets no extra row.
            if (ec.Code == EventID.SELECT_END || ec.Code == EventID.CUSTOM_SELECT_END)
            {
                if (!isDif)
                    hiList.Add(GetOptionItem(ec.Indent + 1, ec));
            }
            if (ec.Code == EventID.SELECT_END || ec.Code == EventID.CUSTOM_SELECT_END)
            {
                if (isDif)
                {
                    isDif = false;
                }
            }
            // isDif is static and is only changed here, so it carries over between calls and
            // between lists until a select end marker clears it.
            if (ec.Code == EventID.PLOT_DIFF || ec.Code == EventID.PLOT_DIFF_EX || ec.Code == EventID.PLOT_DIFF_EX2 || ec.Code == EventID.PLOT_DIFF_EX3)
            {
                isDif = true;
            }
            // A text or comment is shown as its own row plus one row for each further "\n" piece.
            // Example: "A\nB\nC" gives the event row and two EventNotSelect rows, "B" and "C".
            // Those rows copy the event's indent and fold state; the flag passed is true for text
            // and false for comment.
            if (ec.Code == EventID.TEXT || ec.Code == EventID.COMMENT)
            {
                if (ec.Code == EventID.TEXT)
                {
                    string[] srcMsg = MsgWrap((ec as EventText).Content);
                    hiList.Add(new HardItem(ec));
                    if (srcMsg != null && srcMsg.Length > 1)
                    {
                        for (int nId = 1; nId < srcMsg.Length; nId++)
                        {
                            EventNotSelect textEvent = new EventNotSelect(srcMsg[nId], ec.Indent, true);
                            textEvent.FoldIndent = ec.FoldIndent;
                            textEvent.IsFold = ec.IsFold;
                            hiList.Add(new HardItem(textEvent));
                        }
                    }
                }
                if (ec.Code == EventID.COMMENT)
                {
                    string[] srcMsg = MsgWrap((ec as EventComment).Content);
                    hiList.Add(new HardItem(ec));
                    if (srcMsg != null && srcMsg.Length > 1)
                    {
                        for (int nId = 1; nId < srcMsg.Length; nId++)
                        {
                            EventNotSelect textEvent = new EventNotSelect(srcMsg[nId], ec.Indent, false);
                            textEvent.FoldIndent = ec.FoldIndent;
                            textEvent.IsFold = ec.IsFold;
                            hiList.Add(new HardItem(textEvent));
                        }
                    }
                }
            }
            else
            {
                hiList.Add(new HardItem(ec));
            }
        }

        public static void InsertNotSelect(EventBase eb, int selectIndex, bool isHard, EventListHard eventListHard, EventListEasy eventListEasy)
        {
            // In the detailed list, the event and its continuation rows are inserted one after
            // another from selectIndex onward. These continuation rows get only the indent, not
            // the fold state.
            if (isHard)
            {
                eventListHard.isSelecting = true;
                if (eb.Code == EventID.TEXT)
                {
                    EventText et = (EventText)eb;
                    string[] srcMsg = MsgWrap(et.Content);
                    eventListHard.allListHard.Insert(selectIndex, new HardItem(et));
                    selectIndex++;
                    if (srcMsg != null && srcMsg.Length > 1)
                    {
                        for (int nId = 1; nId < srcMsg.Length; nId++)
                        {
                            EventNotSelect textEvent = new EventNotSelect(srcMsg[nId], et.Indent, true);
                            eventListHard.allListHard.Insert(selectIndex, new HardItem(textEvent));
                            selectIndex++;
                        }
                    }
                }
                if (eb.Code == EventID.COMMENT)
                {
                    EventComment et = (EventComment)eb;
                    string[] srcMsg = MsgWrap(et.Content);
                    eventListHard.allListHard.Insert(selectIndex, new HardItem(et));
                    selectIndex++;
                    // MsgWrap always returns an array with at least one element, so Length can be
                    // read directly.
                    if (srcMsg.Length > 1)
                    {
                        for (int nId = 1; nId < srcMsg.Length; nId++)
                        {
                            EventNotSelect textEvent = new EventNotSelect(srcMsg[nId], et.Indent, false);
                            eventListHard.allListHard.Insert(selectIndex, new HardItem(textEvent));
                            selectIndex++;
                        }
                    }
                }
                eventListHard.isSelecting = false;
            }
            else
            {
                // In the simple list, only TEXT events are handled. The event is stored in slot 40
                // of the first selected item's EventList, and its content, role name and role
                // colour are copied onto that item.
                EasyItem ei = eventListEasy.GetSelectEasyItemFirst();
                if (eb.Code == EventID.TEXT)
                {
                    EventText et = (EventText)eb;
                    ei.EventList[40] = eb;
                    ei.Text = et.Content;
                    ei.Name = et.RoleName;
                    ei.NameColor = et.RoleColor;
                }
            }
        }
        /// <summary>
        /// 剧本内容根据换行符切分为单句显示
        /// </summary>
        /// <param name="parContent">要切分的内容</param>
        /// <returns>切分的字符串数组</returns>
        public static string[] MsgWrap(string parContent)
        {
            // The check looks for a literal backslash followed by "n", not a newline character.
            // Example: "Hi\nThere" splits into "Hi" and "There", and a trailing "\n" leaves an
            // empty last piece. The split ignores case, but the check does not, so "\N" alone does
            // not split.
            string[] Msg = null;
            try
            {
                if (parContent.IndexOf(@"\n") != -1)
                    Msg = System.Text.RegularExpressions.Regex.Split(parContent, @"\\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                else
                    Msg = new string[] { parContent };
            }
            catch
            {
                // A null input makes IndexOf throw, so the result is a one-element array holding
                // null instead of a null array.
                Msg = new string[] { parContent };
            }
            return Msg;
        }
        public static ViewportBitmap[] DrawBitmapFormMapInfoIndexMin(List<EventBase> map, int index, int _maxW = 60, int _maxH = 34)
        {
            ViewportBitmap[] ret = new ViewportBitmap[30];

            // The picture table from GetSelectPicList, with index as the end position, is passed
            // to MakeDataImgHard with the size limits (60 by 34 by default). Its result replaces
            // the 30-slot array created above.
            int PicEnd = index;
            System.Collections.Hashtable[] PicList = GetSelectPicList(map, PicEnd);
            ret = MakeDataImgHard(PicList, true, _maxW, _maxH, null);
            return ret;
        }
    }
}

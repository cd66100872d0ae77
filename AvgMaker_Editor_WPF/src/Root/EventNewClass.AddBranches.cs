/*
 * Builds and rebuilds the row groups of multi-row branch commands in two event list views:
 * EasyList, filled with DiffAdd/GetToolItem items, and allListHard, filled with HardItem rows. The
 * insert methods splice in a head row, a header and a placeholder row for each branch, and a
 * closing row at a given index. They then select the first placeholder. On the Hard side,
 * eventListHard.isSelecting is set true around each splice and cleared afterwards. Editing flows
 * from SelectEventEdit to EditButtonDiff, which splits the existing rows into per-choice bodies,
 * and then to ChangeBtnDiffEvent, which replaces the old rows in place with rebuilt ones.
 */
using AvgMaker_Editor_WPF.Root.DelegateHandle;
using AvgMaker_Editor_WPF.UserControls;
using AvgMaker_Editor_WPF.UserControls.PageEvent;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.DefaultId;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit;
using MELSAREL.AvgMaker.EventEdit.EventEditFrame;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        #region 剧情文本分歧

        /// <summary>
        /// 添加剧情文本分歧
        /// </summary>
        /// <param name="eCmd">正在选择的事件</param>
        /// <param name="insertIndex">选择行的编号</param>
        /// <param name="end"></param>
        /// <param name="eventListEasy"></param>
        private static void InsertPlotDiffEasy(EventBase eCmd, int insertIndex, EventTextEnd end, EventListEasy eventListEasy)
        {
            // The head row goes in first, then each choice takes two rows: a header at
            // insertIndex+1+2i and a blank placeholder at insertIndex+2+2i. For example, three
            // choices at insertIndex 10 give head 10, headers 11/13/15, blanks 12/14/16 and the
            // end row at 17.
            eventListEasy.EasyList.Insert(insertIndex, DiffAdd(eCmd, 0));

            // eCmd must be an EventTextDif; otherwise the as-cast yields null and reading
            // TextDifChoice throws.
            EventTextDif eti = eCmd as EventTextDif;
            for (int i = 0; i < eti.TextDifChoice.Count; i++)
            {
                string message = "：[" + eti.TextDifChoice[i] + "] 的剧情";
                EventTextChoice etc = new EventTextChoice
                {
                    Indent = eCmd.Indent + 1,
                    ChoicePos = i,
                    Content = message
                };
                eventListEasy.EasyList.Insert(insertIndex + 1 + (i * 2), DiffAdd(etc, 0));

                // Placeholders sit two levels deeper than the head so that they nest under their
                // header, which is one level deeper.
                eventListEasy.EasyList.Insert(insertIndex + 2 + (i * 2), GetToolItem(eCmd.Indent + 2, eCmd, EventID.空白行));
            }
            // The end row lands right after the last header/placeholder pair; with zero choices it
            // sits directly at insertIndex+1.
            eventListEasy.EasyList.Insert(insertIndex + 1 + (eti.TextDifChoice.Count * 2), DiffAdd(end, 0));
            // insertIndex+2 is the blank row under the first choice header, so the cursor starts
            // inside the first branch.
            eventListEasy.easyList.SelectedIndex = insertIndex + 2;
        }


        /// <summary>
        /// The Hard variant uses the same two-rows-per-choice layout as the Easy one, but uses
        /// GetOptionItem placeholders and handles three codes, each cast to its own type. The three
        /// ifs are independent, so at most one matches a given code; any other code inserts
        /// nothing.
        /// </summary>
        private static void InsertPoltDiffHard(EventBase eCmd, int insertIndex, EventTextEnd end, EventListHard eventListHard)
        {
            if (eCmd.Code == EventID.剧情文本分歧)
            {
                EventTextDif eti = eCmd as EventTextDif;
                eventListHard.allListHard.Insert(insertIndex, new HardItem(eCmd));
                for (int i = 0; i < eti.TextDifChoice.Count; i++)
                {
                    string message = "：[" + eti.TextDifChoice[i] + "] 的剧情";
                    EventTextChoice etc = new EventTextChoice
                    {
                        Indent = eCmd.Indent + 1,
                        ChoicePos = i,
                        Content = message
                    };
                    eventListHard.allListHard.Insert(insertIndex + 1 + (i * 2), new HardItem(etc));
                    eventListHard.allListHard.Insert(insertIndex + 2 + (i * 2), GetOptionItem(eCmd.Indent + 2, eCmd));
                }
                eventListHard.allListHard.Insert(insertIndex + 1 + (eti.TextDifChoice.Count * 2), new HardItem(end));
                eventListHard.listHard.SelectedIndex = insertIndex + 2;
            }
            // This compares the codes as ints, which gives the same result as the direct enum
            // comparison above; this type reads its choice labels from ChoiceText rather than
            // TextDifChoice.
            if ((int)eCmd.Code == (int)EventID.剧情文本分歧扩展1)
            {
                EventTextDifEx eti = eCmd as EventTextDifEx;
                eventListHard.allListHard.Insert(insertIndex, new HardItem(eCmd));
                for (int i = 0; i < eti.ChoiceText.Count; i++)
                {
                    string message = "：[" + eti.ChoiceText[i] + "] 的剧情";
                    EventTextChoice etc = new EventTextChoice
                    {
                        Indent = eCmd.Indent + 1,
                        ChoicePos = i,
                        Content = message
                    };
                    eventListHard.allListHard.Insert(insertIndex + 1 + (i * 2), new HardItem(etc));
                    eventListHard.allListHard.Insert(insertIndex + 2 + (i * 2), GetOptionItem(eCmd.Indent + 2, eCmd));
                }
                eventListHard.allListHard.Insert(insertIndex + 1 + (eti.ChoiceText.Count * 2), new HardItem(end));
                eventListHard.listHard.SelectedIndex = insertIndex + 2;
            }
            // This branch is the same as the one above except for the cast target type.
            if ((int)eCmd.Code == (int)EventID.剧情文本分歧扩展2)
            {
                EventTextDifEx2 eti = eCmd as EventTextDifEx2;
                eventListHard.allListHard.Insert(insertIndex, new HardItem(eCmd));
                for (int i = 0; i < eti.ChoiceText.Count; i++)
                {
                    string message = "：[" + eti.ChoiceText[i] + "] 的剧情";
                    EventTextChoice etc = new EventTextChoice
                    {
                        Indent = eCmd.Indent + 1,
                        ChoicePos = i,
                        Content = message
                    };
                    eventListHard.allListHard.Insert(insertIndex + 1 + (i * 2), new HardItem(etc));
                    eventListHard.allListHard.Insert(insertIndex + 2 + (i * 2), GetOptionItem(eCmd.Indent + 2, eCmd));
                }
                eventListHard.allListHard.Insert(insertIndex + 1 + (eti.ChoiceText.Count * 2), new HardItem(end));
                eventListHard.listHard.SelectedIndex = insertIndex + 2;
            }
        }

        #endregion



        #region 如果……
        /// <summary>
        /// For any code other than 如果 or 如果扩展1 this method returns silently without touching either
        /// list. Only one of eventListHard or eventListEasy is used, chosen by isHard.
        /// </summary>
        public static void AddConditionDiff(EventBase eCmd, int insertIndex, bool isHard,
               EventListHard eventListHard, EventListEasy eventListEasy)
        {
            //起始点
            if ((int)eCmd.Code != (int)EventID.如果 && (int)eCmd.Code != (int)EventID.如果扩展1)
                return;

            // eventIf is eCmd itself, cast to the matching type; a type mismatch gives null and
            // GetDescription then throws.
            EventBase eventIf = null;
            if ((int)eCmd.Code == (int)EventID.如果)
                eventIf = eCmd as EventIF;
            else
                eventIf = eCmd as EventSeniorIF;

            // The collection-initializer indexer writes into the existing Parameter collection, so
            // that collection must already have an element at index 0.
            EventIFEnd end = new EventIFEnd
            {
                Indent = eCmd.Indent,
                Parameter = { [0] = eventIf.GetDescription() }
            };
            if (isHard)
            {
                // The flag is true only while the rows are spliced in, the same pattern used by
                // AddLoop and ChangeBtnDiffEvent.
                eventListHard.isSelecting = true;
                InsertConditionDiffHard(eCmd, insertIndex, eventIf, end, eventListHard);
                eventListHard.isSelecting = false;
            }
            else
                InsertConditionDiffEasy(eCmd, insertIndex, eventIf, end, eventListEasy);
            // The project is marked unsaved after either path, but not on the early return.
            ProjectClass.SetUnSaveText();

        }

        /// <summary>
        /// 插入如果分歧（简易模式）
        /// </summary>
        /// <param name="eCmd"></param>
        /// <param name="insertIndex"></param>
        /// <param name="eventListEasy"></param>
        private static void InsertConditionDiffEasy(EventBase eCmd, int insertIndex, EventBase ei, EventIFEnd end, EventListEasy eventListEasy)
        {
            // The layout is head, a placeholder at +1, then either an else header at +2, a
            // placeholder at +3 and the end at +4, or just the end at +2. For example, insertIndex
            // 4 with else gives rows 4 to 8; without else it gives rows 4 to 6.
            eventListEasy.EasyList.Insert(insertIndex, DiffAdd(ei, 0));
            eventListEasy.EasyList.Insert(insertIndex + 1, GetToolItem(eCmd.Indent + 1, eCmd, EventID.空白行));
            // Both condition types carry an else flag, under different names: IsHaveElse on
            // EventIF and IsElse on EventSeniorIF.
            if ((int)ei.Code == (int)EventID.如果)
            {
                if ((ei as EventIF).IsHaveElse)
                {
                    EventIfChoice eic = new EventIfChoice { Indent = eCmd.Indent };
                    eventListEasy.EasyList.Insert(insertIndex + 2, DiffAdd(eic, 0));
                    eventListEasy.EasyList.Insert(insertIndex + 3, GetToolItem(eCmd.Indent + 1, eCmd, EventID.空白行));
                    eventListEasy.EasyList.Insert(insertIndex + 4, DiffAdd(end, 0));
                }
                else
                    eventListEasy.EasyList.Insert(insertIndex + 2, DiffAdd(end, 0));
            }
            else
            {
                if ((ei as EventSeniorIF).IsElse)
                {
                    EventIfChoice eic = new EventIfChoice { Indent = eCmd.Indent };
                    eventListEasy.EasyList.Insert(insertIndex + 2, DiffAdd(eic, 0));
                    eventListEasy.EasyList.Insert(insertIndex + 3, GetToolItem(eCmd.Indent + 1, eCmd, EventID.空白行));
                    eventListEasy.EasyList.Insert(insertIndex + 4, DiffAdd(end, 0));
                }
                else
                    eventListEasy.EasyList.Insert(insertIndex + 2, DiffAdd(end, 0));
            }

            // This selects the placeholder of the first branch; the index is the same whether or
            // not an else part was added.
            eventListEasy.easyList.SelectedIndex = insertIndex + 1;
        }

        /// <summary>
        /// This mirrors InsertConditionDiffEasy row for row, except that the else header here also
        /// gets the condition's description in Parameter[0].
        /// </summary>
        private static void InsertConditionDiffHard(EventBase eCmd, int insertIndex, EventBase ei, EventIFEnd end, EventListHard eventListHard)
        {
            eventListHard.allListHard.Insert(insertIndex, new HardItem(ei));
            eventListHard.allListHard.Insert(insertIndex + 1, GetOptionItem(eCmd.Indent + 1, eCmd));
            if ((int)ei.Code == (int)EventID.如果)
            {
                var eii = ei as EventIF;
                if (eii.IsHaveElse)
                {
                    EventIfChoice eic = new EventIfChoice
                    {
                        Indent = eCmd.Indent,
                        Parameter = { [0] = eii.GetDescription() }
                    };
                    eventListHard.allListHard.Insert(insertIndex + 2, new HardItem(eic));
                    eventListHard.allListHard.Insert(insertIndex + 3, GetOptionItem(eCmd.Indent + 1, eCmd));
                    eventListHard.allListHard.Insert(insertIndex + 4, new HardItem(end));
                }
                else
                    eventListHard.allListHard.Insert(insertIndex + 2, new HardItem(end));
            }
            else
            {
                var eii = ei as EventSeniorIF;
                if (eii.IsElse)
                {
                    EventIfChoice eic = new EventIfChoice
                    {
                        Indent = eCmd.Indent,
                        Parameter = { [0] = eii.GetDescription() }
                    };
                    eventListHard.allListHard.Insert(insertIndex + 2, new HardItem(eic));
                    eventListHard.allListHard.Insert(insertIndex + 3, GetOptionItem(eCmd.Indent + 1, eCmd));
                    eventListHard.allListHard.Insert(insertIndex + 4, new HardItem(end));
                }
                else
                    eventListHard.allListHard.Insert(insertIndex + 2, new HardItem(end));
            }
            // The selection lands on the placeholder directly under the head row.
            eventListHard.listHard.SelectedIndex = insertIndex + 1;
        }
        #endregion

        #region 循环

        #region 上循环
        /// <summary>
        /// Only the Hard view gets rows; when isHard is false nothing happens and eventListEasy is
        /// not used. Unlike AddConditionDiff, this method does not call SetUnSaveText.
        /// </summary>
        public static void AddLoop(EventBase eventBase, int insertIndex, bool isHard,
               EventListHard eventListHard, EventListEasy eventListEasy)
        {
            if (isHard)
            {
                eventListHard.isSelecting = true;
                InsertLoopHard(eventBase, insertIndex, eventListHard);
                eventListHard.isSelecting = false;
            }
        }

        /// <summary>
        /// 插入上循环（困难模式）
        /// </summary>
        /// <param name="eventBase"></param>
        /// <param name="insertIndex"></param>
        /// <param name="eventListHard"></param>
        private static void InsertLoopHard(EventBase eventBase, int insertIndex, EventListHard eventListHard)
        {
            // The rows are the loop head, a placeholder one level deeper, and an
            // EventLoopAboveStart closing row at the head's indent. For example, insertIndex 5
            // gives rows 5, 6 and 7, with row 6 selected.
            var eel = eventBase as EventLoop;
            EventLoopAboveStart elas = new EventLoopAboveStart
            {
                Indent = eel.Indent
            };
            eventListHard.allListHard.Insert(insertIndex, new HardItem(eel));
            eventListHard.allListHard.Insert(insertIndex + 1, GetOptionItem(eel.Indent + 1, eel));
            eventListHard.allListHard.Insert(insertIndex + 2, new HardItem(elas));

            eventListHard.listHard.SelectedIndex = insertIndex + 1;
        }

        #endregion
        #endregion

        #region 编辑

        /// <summary>
        /// 更换剧情文本分歧的命令
        /// </summary>
        /// <param name="hiList">总的分歧项</param>
        /// <param name="selectIndex">正在选中的位置</param>
        /// <param name="choiceCountBefore">改变前的分歧分支数</param>
        /// <param name="btnChoiceList">改变后的分支结构</param><param name="newEb">改变后的事件命令</param>
        /// <param name="indexList">改变前的分支对应改变后的选项</param>
        /// <param name="eventListHard"></param>
        public static void ChangeBtnDiffEvent(ref List<HardItem> hiList, int selectIndex, int choiceCountBefore, List<List<EventBase>> btnChoiceList
                                                            , EventBase newEb, List<int> indexList, EventListHard eventListHard)
        {
            // Nothing changes when the editor returned null or returned the very object already at
            // the head. Because hiList is passed by ref, on success the caller's variable points
            // to the rebuilt list.
            if (newEb == null || newEb == hiList[0].EventBase)
            {
                return;
            }

            // rootIndex is the position within hiList of the row currently selected in
            // allListHard, so selectIndex - rootIndex is the head's index. For example,
            // selectIndex 12 on hiList[3] gives head 9. If no row matches, rootIndex stays -1 and
            // the rows go in from selectIndex+1.
            int rootIndex = -1;
            for (int i = 0; i < hiList.Count; i++)
            {
                if (hiList[i] == eventListHard.allListHard[selectIndex])
                {
                    rootIndex = i;
                    break;
                }
            }
            // newEb must be an EventButtonDif. Each choice string begins with a button index, and
            // the text before the first comma is used below.
            List<string> choices = (newEb as EventButtonDif).ButtonChoice;

            // Old rows are removed by reference, one Remove call per HardItem, before any new row
            // is inserted, so the later insert index refers to the shortened list.
            eventListHard.isSelecting = true;
            for (int i = 0; i < hiList.Count; i++)
                eventListHard.allListHard.Remove(hiList[i]);

            hiList = new List<HardItem>
            {
                new HardItem(newEb)
            };
            for (int i = 0; i < choices.Count; i++)
            {
                EventButtonDifChoose ebdc = new EventButtonDifChoose
                {
                    Index = i
                };
                // Convert.ToInt32 throws on a non-numeric prefix, and indexing Buttons throws if
                // the number is out of range.
                AvgButton btn = GlobalTempVar.Pdata.System.Buttons[Convert.ToInt32(choices[i].Split(',')[0])];
                ebdc.Indent = newEb.Indent + 1;
                ebdc.IsFold = newEb.IsFold;
                // When IsFold is above zero, the child rows and the end row sit one fold level
                // deeper than the head.
                ebdc.FoldIndent = newEb.IsFold > 0 ? newEb.FoldIndent + 1 : newEb.FoldIndent;
                ebdc.Name = btn.Name;
                ebdc.Description = "：[" + btn.Name + "] 的剧情";
                EventAddItem eai = new EventAddItem
                {
                    Indent = newEb.Indent + 2,
                    IsFold = ebdc.IsFold,
                    FoldIndent = ebdc.FoldIndent,
                    Content = ">"
                };
                hiList.Add(new HardItem(ebdc));
                // When choices shrink, indexList maps new choice i to the old branch it keeps. For
                // example, 3 old choices, 2 new ones and indexList [2,0] give choice 0 the body of
                // old branch 2 and choice 1 the body of old branch 0. Otherwise bodies are copied
                // by position, and extra new choices get empty bodies.
                if (choices.Count < choiceCountBefore)
                {
                    if (indexList != null && indexList[i] < btnChoiceList.Count)
                        foreach (var item in btnChoiceList[indexList[i]])
                        {
                            // Each child event is wrapped in a new HardItem, while the EventBase
                            // objects themselves are carried over.
                            hiList.Add(new HardItem(item));
                        }
                }
                else
                {
                    if (i < btnChoiceList.Count)
                        foreach (var item in btnChoiceList[i])
                        {
                            hiList.Add(new HardItem(item));
                        }
                }
                // This closing row must sit at exactly Indent+2, because EditButtonDiff uses that
                // indent to tell where a branch body ends.
                hiList.Add(new HardItem(eai));
            }
            EventButtonDifEnd ebdEnd = new EventButtonDifEnd
            {
                Indent = newEb.Indent,
                IsFold = newEb.IsFold,
                FoldIndent = newEb.IsFold > 0 ? newEb.FoldIndent + 1 : newEb.FoldIndent
            };
            hiList.Add(new HardItem(ebdEnd));

            // The rows go back as one contiguous block starting at the head's old position, each
            // with a fresh description and marked selected.
            for (int i = 0; i < hiList.Count; i++)
            {
                hiList[i].DescriptionContent = hiList[i].GetDescriptionContent();
                hiList[i].IsSelect = true;
                eventListHard.allListHard.Insert(selectIndex - rootIndex + i, hiList[i]);
            }
            eventListHard.isSelecting = false;
        }

        /// <summary>
        /// This dispatches on the head row's code; other codes do nothing. ShowGoods is passed on
        /// only to EditIf.
        /// </summary>
        public static void SelectEventEdit(List<HardItem> hiList, int selectIndex, EventListHard eventListHard, bool ShowGoods = false)
        {
            switch (hiList[0].EventBase.Code)
            {
                case EventID.按钮分歧:
                    EditButtonDiff(hiList, selectIndex, eventListHard);
                    break;

                case EventID.剧情文本分歧:
                case EventID.剧情文本分歧扩展1:
                case EventID.剧情文本分歧扩展2:
                    EditPlotDiff(hiList, selectIndex, eventListHard);
                    break;

                case EventID.如果:
                case EventID.如果扩展1:
                    EditIf(hiList, selectIndex, eventListHard, ShowGoods);
                    break;
            }
        }

        /// <summary>
        /// Collection runs in row order. An EventButtonDifChoose at head indent+1 opens a new body
        /// list, an EventAddItem at head indent+2 closes it, and the head and end rows at head
        /// indent are skipped. Every other row seen while a body is open, including nested
        /// commands' own start and end rows, goes into the current body. So [head, choose, a, b,
        /// add, choose, add, end] gives bodies [[a,b],[]].
        /// </summary>
        public static void EditButtonDiff(List<HardItem> hiList, int selectIndex, EventListHard eventListHard)
        {
            int choiceCount = (hiList[0].EventBase as EventButtonDif).ButtonChoice.Count;
            List<List<EventBase>> btnChoiceList = new List<List<EventBase>>();
            int btnChoiceCount = -1;
            bool isChoice = false;
            foreach (var item in hiList)
            {
                if (item.EventBase is EventButtonDifChoose && item.EventBase.Indent == hiList[0].EventBase.Indent + 1)
                {
                    isChoice = true;
                    btnChoiceList.Add(new List<EventBase>());
                    btnChoiceCount++;
                }
                else if (item.EventBase is EventAddItem && item.EventBase.Indent == hiList[0].EventBase.Indent + 2)
                {
                    isChoice = false;
                }
                else if ((item.EventBase is EventButtonDif || item.EventBase is EventButtonDifEnd)
                    && item.EventBase.Indent == hiList[0].EventBase.Indent)
                { }
                //包含下一级的开始和结束
                else
                {
                    if (isChoice)//分支之中
                    {
                        btnChoiceList[btnChoiceCount].Add(item.EventBase);
                    }
                }
            }
            // The edited command is returned by Edit, and the old-to-new branch map is read from
            // _tag right after the call.
            var eventBase = EventEditorLoader.Instance.Edit(hiList[0].EventBase, true, 1, false, EventID.按钮分歧选项);
            var list = EventEditorLoader.Instance._tag as List<int>;

            ChangeBtnDiffEvent(ref hiList, selectIndex, choiceCount, btnChoiceList, eventBase, list, eventListHard);
        }

        /// <summary>
        /// This overload uses the same body collection as the one above. When after is non-null it
        /// skips the editor and takes after and listIndex as the new command and branch map.
        /// </summary>
        public static void EditButtonDiff(List<HardItem> hiList, int selectIndex, EventButtonDif after, List<int> listIndex, EventListHard eventListHard)
        {
            int choiceCount = (hiList[0].EventBase as EventButtonDif).ButtonChoice.Count;
            List<List<EventBase>> btnChoiceList = new List<List<EventBase>>();
            int btnChoiceCount = -1;
            bool isChoice = false;
            foreach (var item in hiList)
            {
                if (item.EventBase is EventButtonDifChoose && item.EventBase.Indent == hiList[0].EventBase.Indent + 1)
                {
                    isChoice = true;
                    btnChoiceList.Add(new List<EventBase>());
                    btnChoiceCount++;
                }
                else if (item.EventBase is EventAddItem && item.EventBase.Indent == hiList[0].EventBase.Indent + 2)
                {
                    isChoice = false;
                }
                else if ((item.EventBase is EventButtonDif || item.EventBase is EventButtonDifEnd)
                     && item.EventBase.Indent == hiList[0].EventBase.Indent)
                { }
                //包含下一级的开始和结束
                else
                {
                    if (isChoice)//分支之中
                    {
                        btnChoiceList[btnChoiceCount].Add(item.EventBase);
                    }
                }
            }
            EventBase eventBase;
            List<int> list;
            // A null after falls back to the interactive editor, which gives the same behaviour as
            // the other overload.
            if (after == null)
            {
                eventBase = EventEditorLoader.Instance.Edit(hiList[0].EventBase, true, 1, false, EventID.按钮分歧选项);
                list = EventEditorLoader.Instance._tag as List<int>;
            }
            else
            {
                eventBase = after;
                list = listIndex;
            }
            ChangeBtnDiffEvent(ref hiList, selectIndex, choiceCount, btnChoiceList, eventBase, list, eventListHard);
        }
        #endregion
    }
}

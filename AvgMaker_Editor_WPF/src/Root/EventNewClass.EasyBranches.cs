/*
 * Adds and edits branch commands in the easy event list. Two kinds are handled: button branches
 * and plot-choice branches. Each branch is laid out as a main row, then for each option a choice
 * row followed by a tool row one indent deeper, then a closing row at the main row's indent. The
 * add and edit methods work on the selected row of TempVar.MainForm.eventList.listEasy: they
 * deep-copy the saved events, insert or remove rows through AddEasyDiffSingle, DelEasyItems and
 * GetEasyItemInsertI, renumber choice rows with UpdateEasyItems, and refresh previews and tags.
 * They then deep-copy again and pass both copies to MakeClass_New.AddRecord as one undo step, so
 * the first copy must be taken before any row changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// 用于EVENT的一系列功能(2018.6.16)
    /// </summary>
    public partial class EventNewClass
    {
        /// <summary>
        /// 编辑单个菜单内容事件_按钮对应
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="oldCmd"></param>
        /// <param name="indexList"></param>
        /// <param name="canRef">强制刷新</param>
        public static void EditButtonDiffBtn(EventBase newEvent, EventBase oldCmd, List<int> indexList, bool canRef = false)
        {
            //编辑之前的指令集（DO版本）
            var deCloneBefore = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());

            //选中的项目Index 【原始】
            var oldSelectedIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            // The edited command takes the old command's indent and fold state, so the rebuilt
            // branch rows line up with the rows already in the list.
            if (newEvent != null && oldCmd != null)
            {
                newEvent.Indent = oldCmd.Indent;// --修复在修改到中间的分支指令时

                newEvent.IsFold = oldCmd.IsFold;//──修复指令折叠BUG
                newEvent.FoldIndent = oldCmd.FoldIndent;//────────
            }
            // The selected item is taken out, its event slot 1 is replaced with the new command,
            // and the item is put back at the same position.
            var index = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            var item = TempVar.MainForm.eventList.listEasy.EasyList[index];
            TempVar.MainForm.eventList.listEasy.EasyList.RemoveAt(index);
            item.EventList[1] = newEvent;
            TempVar.MainForm.eventList.listEasy.EasyList.Insert(index, item);


            // The option counts decide whether rows are removed or added; a null old command
            // counts as zero options.
            var oldParameter = oldCmd != null ? oldCmd.Parameter.Length : 0;
            // GetEasyItemInsertI returns the first later row at the branch's own indent, which in
            // this layout is the closing row, so new options go just above it.
            var insertIndex = GetEasyItemInsertI(index, oldCmd.Indent);//从第一个选项后开始增加

            // Fewer buttons than before: DelEasyItems drops each choice row whose stored position
            // is not in indexList, with its body, and decrements oldParameter once per dropped
            // choice. Example: 3 old buttons, 2 new, indexList {0, 2}: choice 1 goes, oldParameter
            // drops from 3 to 2, and the loop below adds nothing. With indexList {0}, two choices
            // go, oldParameter becomes 1, and one choice is added for button 1.
            if (newEvent.Parameter.Length < oldParameter)
            {
                DelEasyItems(EventID.ButtonDifChoose, EventID.ButtonDifEnd, newEvent.Indent, indexList, ref oldParameter);
                // Rows were removed, so the closing row has moved and the insert point is looked
                // up again.
                insertIndex = GetEasyItemInsertI(index, newEvent.Indent);//从第一个选项后开始增加

                for (var i = oldParameter; i < newEvent.Parameter.Length; i++)
                {
                    // The first comma-separated field of each parameter is the button id, used as
                    // the index into the project's Buttons table for the name shown on the choice
                    // row.
                    var btnid = Convert.ToInt32(newEvent.Parameter[i].Split(',')[0]);
                    var data = GlobalObject.GlobalTempVar.Pdata.System.Buttons[btnid];
                    var mm = new EventButtonDifChoose
                    {
                        Indent = oldCmd.Indent + 1,
                        Index = i,
                        Name = data.Name,
                        IsFold = newEvent.IsFold,
                        FoldIndent = newEvent.IsFold > 0 ? newEvent.FoldIndent + 1 : newEvent.FoldIndent,
                        Description = "：[" + data.Name + "] 的剧情",
                    };
                    // Both rows go to the same index, the tool row first and the choice row
                    // second, so the choice ends up above its tool row; advancing by two keeps
                    // later options in ascending order.
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, GetToolItem(mm.Indent + 1, mm, 0));
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, DiffAdd(mm, 0));
                    insertIndex = insertIndex + 2;
                }
            }
            else
            {
                //修改其他参数
                for (var i = newEvent.Parameter.Length - 1; i >= oldParameter; i--)
                {
                    // Same or more buttons: the loop runs from the last new button down to the old
                    // count and inserts each pair at one fixed index, so earlier options end up
                    // above later ones. With equal counts nothing is inserted. Example: old 2, new
                    // 4: button 3 is inserted first, then button 2 above it.
                    var btnid = Convert.ToInt32(newEvent.Parameter[i].Split(',')[0]);
                    var data = GlobalObject.GlobalTempVar.Pdata.System.Buttons[btnid];
                    var mm = new EventButtonDifChoose
                    {
                        Indent = oldCmd.Indent + 1,
                        Index = i,
                        Name = data.Name,
                        IsFold = newEvent.IsFold,
                        FoldIndent = newEvent.IsFold > 0 ? newEvent.FoldIndent + 1 : newEvent.FoldIndent,
                        Description = "：[" + data.Name + "] 的剧情",
                    };
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, GetToolItem(mm.Indent + 1, mm, 0));
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, DiffAdd(mm, 0));
                } //插入额外选项完成
            }
            //修改对应的参数
            UpdateEasyItems(index, newEvent, EventID.ButtonDifChoose);

            // UpdateEasyItems has already rewritten the positions and texts of the choice rows;
            // the previews and the row after the closing row are refreshed before DataToTag
            // rebuilds the tags.
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, index);//修复修改完成后分支不显示剧情预览图
            UpdateUpDownDiff(index);

            TempVar.MainForm.eventList.listEasy.DataToTag();

            UpdateMapInfo();
            // canRef adds one more deselect and reselect before the unsaved mark; the same toggle
            // below runs in every case. Setting SelectedIndex to -1 first makes assigning the same
            // index again count as a new selection.
            if (canRef)
            {
                TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = -1;
                TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = index;
            }
            ProjectClass.SetUnSaveText();
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = -1;
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = index;


            // The index read back from the control after reselection goes to SetCurrentIndex and
            // is also stored in the undo record as the selection after the edit.
            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            SetCurrentIndex(TempVar.MainForm.eventList.listEasy, selectIndex);//----修复切换后参数不对的问题
            var deCloneAfter = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            // The record pairs the map id, the before and after copies and both selections, so
            // undo can restore the events and the highlighted row together.
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), deCloneBefore, deCloneAfter, RecordType.UpdateEvent, oldSelectedIndex, selectIndex)); //记录操作
        }

        /// <summary>
        /// 添加按钮对应事件
        /// </summary>
        /// <param name="eventBase"></param>
        private static void AddEasyButtonDiff(EventBase eventBase)
        {
            // The selected row is the insertion point; the new branch's rows are inserted at it
            // and push that row down, unless it is an end label.
            var index = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            //修改之前的指令集
            var deCloneBefore = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());

            //选中的项目Index 【原始】
            var oldSelectedIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            // A branch added inside an indented block takes that block's indent; when the selected
            // row is at indent 0, the command keeps its own indent.
            if (eventBase != null && TempVar.MainForm.eventList.listEasy.EasyList != null && TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1] != null)
            {
                var preEvent = TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1];
                if (preEvent.Indent > 0)
                {
                    eventBase.Indent = preEvent.Indent;
                }
            }


            // When an end label is selected, the branch goes below it instead of above it.
            if (TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1].Code == EventID.END_LABEL)//如果是END
            {
                index++;
            }

            // The parameters are copied into a separate array; the loop below reads a button id
            // from each entry.
            var Parameter = new string[eventBase.Parameter.Length];

            for (var i = 0; i < Parameter.Length; i++)
            {
                Parameter[i] = eventBase.Parameter[i];
            }

            // Rows are inserted bottom to top at one index: closing row first, then each option
            // from last to first (tool row, then its choice row above it), and the main command
            // last. Example with 2 buttons at index 10: rows 10 to 15 become main, choice 0, tool,
            // choice 1, tool, closing row.
            var mm = new EventButtonDifEnd
            {
                Indent = eventBase.Indent,
                IsFold = eventBase.IsFold,
                FoldIndent = eventBase.IsFold>0?eventBase.FoldIndent+1:eventBase.FoldIndent,
            };

            AddEasyDiffSingle(mm, index);

            for (var i = Parameter.Length - 1; i >= 0; i--)
            {
                // The tool row sits two levels below the main command, one level below its choice
                // row.
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(index, GetToolItem(eventBase.Indent + 2, eventBase, 0));
                var btnid = Convert.ToInt32(Parameter[i].Split(',')[0]);
                var data = GlobalObject.GlobalTempVar.Pdata.System.Buttons[btnid];

                var m = "：[" + data.Name + "] 的剧情";
                var mmm = new EventButtonDifChoose
                {
                    Indent = eventBase.Indent + 1,
                    IsFold = eventBase.IsFold,
                    FoldIndent = eventBase.IsFold > 0 ? eventBase.FoldIndent + 1 : eventBase.FoldIndent,
                    Index = i,
                    Name = data.Name,
                    Description = m,
                };
                AddEasyDiffSingle(mmm, index);
            }
            AddEasyDiffSingle(eventBase, index);//添加主指令
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, index);
            UpdateUpDownDiff(index);
            TempVar.MainForm.eventList.listEasy.DataToTag();
            UpdateMapInfo();
            ProjectClass.SetUnSaveText();

            // After insertion, index points at the main command, which is reselected through the
            // -1 toggle.
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = -1;
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = index;

            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            var deCloneAfter = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), deCloneBefore, deCloneAfter, RecordType.UpdateEvent, oldSelectedIndex, selectIndex)); //记录操作
        }
        /// <summary>
        /// 编辑单个剧情选项事件
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="oldEvent"></param>
        /// <param name="indexList"></param>
        /// <param name="canRef">强制刷新</param>
        private static void EditEasyDiffPlot(EventBase newEvent, EventBase oldEvent, List<int> indexList, bool canRef = false)
        {
            // Returns without recording anything when nothing is selected or the selected row has
            // no event in slot 1.
            var index = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            if (index < 0 || TempVar.MainForm.eventList.listEasy.EasyList[index] == null || TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1] == null)
            {
                return;
            }

            //修改之前的指令集
            var deCloneBefore = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());

            //选中的项目Index 【原始】
            var oldSelectedIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            // The new command takes over the old one's fold state and indent so the branch stays
            // in place within its surrounding block.
            if (newEvent != null && oldEvent != null)
            {
                newEvent.IsFold = oldEvent.IsFold;// --修复在修改到中间的分支指令时
                newEvent.FoldIndent = oldEvent.FoldIndent;//────────
                newEvent.Indent = oldEvent.Indent;//────────
            }

            // Unlike the button edit, the event is replaced in place inside the selected item.
            TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1] = newEvent;

            var insertIndex = GetEasyItemInsertI(index, newEvent.Indent);//第一个 EventTextChoice 的索引+1

            //计算原始选项参数的数量
            var Parameter = GetEasyPlotDiffPars(oldEvent, true, false);
            //计算修改后选项参数的数量
            var oldParameter = GetEasyPlotDiffPars(newEvent, true, false);

            // Parameter holds the old option texts and oldParameter the new ones, both from
            // GetEasyPlotDiffPars; oldparc starts at the old count and DelEasyItems lowers it once
            // per removed choice.
            var oldparc = Parameter.Length;

            // Fewer options: choice rows whose position is not in indexList are removed with their
            // bodies. New options then run from the remaining count up to the new count and are
            // appended in pairs above the closing row.
            if (oldParameter.Length < Parameter.Length)//减少选项，进行变化
            {
                DelEasyItems(EventID.ChoiceText, EventID.TextEnd, newEvent.Indent, indexList, ref oldparc);
                insertIndex = GetEasyItemInsertI(index, newEvent.Indent);//从第一个选项后开始增加

                for (var i = oldparc; i < oldParameter.Length; i++)
                {
                    var mm = new EventTextChoice
                    {
                        Indent = newEvent.Indent + 1,
                        IsFold = newEvent.IsFold,
                        FoldIndent = newEvent.IsFold > 0 ? newEvent.FoldIndent + 1 : newEvent.FoldIndent,
                        ChoicePos = i,
                        Content = "：[" + oldParameter[i] + "] 的剧情",
                    };

                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, GetToolItem(mm.Indent + 1, mm, 0));
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, DiffAdd(mm, 0));
                    insertIndex = insertIndex + 2;
                } //减少完成
            }
            else
            {//正常情况
             //修改其他参数

                if (newEvent.Parameter[0].IndexOf("ORGTEXT") != -1)
                {
                    // When the first parameter contains the ORGTEXT marker, the scan walks up from
                    // the closing row to find the choice row one level deeper whose second
                    // parameter holds the ORGTIMEOVER|结束项 marker. New options go above that row so
                    // it stays last. The scan stops at the first row, other than its start, whose
                    // indent is at or below the branch's own.
                    var wzIndex = insertIndex;
                    for (var i = wzIndex; i >= 0; i--)
                    {
                        var eb = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                        if (eb.Indent <= newEvent.Indent && i != wzIndex)
                        {
                            break;
                        }

                        if (eb.Code == EventID.ChoiceText && eb.Parameter[1].IndexOf("ORGTIMEOVER|结束项") != -1 && eb.Indent == newEvent.Indent + 1)
                        {
                            insertIndex = i;
                            break;
                        }
                    }
                }


                // Added options are inserted from last to first at one index, so they end in
                // ascending order; when the count is unchanged nothing is inserted.
                for (var i = oldParameter.Length - 1; i >= Parameter.Length; i--)
                {
                    var mm = new EventTextChoice
                    {
                        Indent = newEvent.Indent + 1,
                        IsFold = newEvent.IsFold,
                        FoldIndent = newEvent.IsFold > 0 ? newEvent.FoldIndent + 1 : newEvent.FoldIndent,
                        ChoicePos = i,
                        Content = "：[" + oldParameter[i] + "] 的剧情",

                    };

                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, GetToolItem(mm.Indent + 1, mm, 0));
                    TempVar.MainForm.eventList.listEasy.EasyList.Insert(insertIndex, DiffAdd(mm, 0));
                } //插入额外选项完成
            }

            // This rewrites the positions and texts of the choice rows from the new option list
            // before the previews are refreshed.
            UpdateEasyItems(index, newEvent, EventID.ChoiceText);

            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, index);//修复修改完成后分支不显示剧情预览图
            UpdateUpDownDiff(index);

            TempVar.MainForm.eventList.listEasy.DataToTag();

            UpdateMapInfo();


            // Deselecting and then reselecting forces a fresh selection, and the image and main
            // scene are redrawn after it so they match the reselected row.
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = -1;
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = index;//强制刷新项目
            TempVar.MainForm.eventList.listEasy.UpdateEasyImage(true);

            TempVar.MainForm.eventList.listEasy.UpdateMainSence();//200修改背景
            ProjectClass.SetUnSaveText();
            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            var deCloneAfter = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), deCloneBefore, deCloneAfter, RecordType.UpdateEvent, oldSelectedIndex, selectIndex)); //记录操作


            // After the undo record is stored, the three counters on the selected item are reset
            // to zero, but only while a row is selected.
            if (TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex >= 0)
            {
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicMusicCount = 0;
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].GameProcessCount = 0;
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicEffectCount = 0;
            }
        }



        /// <summary>
        /// 依次修改一切EasyItem的值（当修改指令后参数个数不变时）
        /// </summary>
        /// <param name="index">开始修改的索引（包含index）</param>
        /// <param name="newEvent">需要修改的新指令</param>
        /// <param name="code">代表被修改项目的Code</param>
        private static int UpdateEasyItems(int index, EventBase newEvent, EventID code)
        {
            // plusIndex counts the matched choice rows and is written into each as its position;
            // it is also the return value.
            var plusIndex = 0;
            // The scan covers the rows after index, up to index plus the number of selected rows,
            // minus one.
            var count = index + TempVar.MainForm.eventList.listEasy.easyList.SelectedItems.Count;

            // For other commands parArr keeps one empty entry; only the three text-choice codes
            // fill it from GetEasyPlotDiffPars.
            var parArr = new string[] { "" };


            if (newEvent.Code == EventID.TextChoice || newEvent.Code == EventID.DIYTextChoice || newEvent.Code == EventID.TimeTextChoice)
            {
                parArr = EventNewClass.GetEasyPlotDiffPars(newEvent, true, false);
            }

            for (var i = index + 1; i < count; i++)
            {
                var cmd = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                // End labels are passed over without being counted and without ending the scan.
                if (TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Code == EventID.END_LABEL)
                {
                    continue;
                }
                else
                {
                    // Only rows with the given code exactly one level below the edited command are
                    // rewritten; deeper rows inside option bodies are skipped.
                    if (cmd.Code == code && cmd.Indent == newEvent.Indent + 1)
                    {
                        if (code == EventID.ButtonDifChoose)
                        {
                            // For buttons, Parameter[0] gets the position and Parameter[1] gets
                            // the button name, looked up by the id in
                            // newEvent.Parameter[plusIndex]. Parameter[2] and the row text get the
                            // description. Example: plusIndex 1 with parameter "4,…" uses
                            // Buttons[4].
                            var data = GlobalObject.GlobalTempVar.Pdata.System.Buttons[Convert.ToInt32(newEvent.Parameter[plusIndex].Split(',')[0])];
                            TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Parameter[0] = plusIndex.ToString() ?? "";
                            TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Parameter[1] = data.Name;
                            TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Parameter[2] = "：[" + data.Name + "] 的剧情";
                            TempVar.MainForm.eventList.listEasy.EasyList[i].Text = "：[" + data.Name + "] 的剧情";
                        }
                        else
                        {
                            // Text choices beyond the end of parArr are left unchanged but still
                            // counted.
                            if (plusIndex < parArr.Length)
                            {
                                TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Parameter[0] = plusIndex.ToString() ?? "";
                                TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Parameter[1] = "：[" + parArr[plusIndex] + "] 的剧情";
                                TempVar.MainForm.eventList.listEasy.EasyList[i].Text = "：[" + parArr[plusIndex] + "] 的剧情";

                                // A choice carrying the ORGTIMEOVER|结束项 marker shows the
                                // countdown-end label instead of its own text.
                                if (parArr[plusIndex].IndexOf("ORGTIMEOVER|结束项") != -1)
                                {
                                    TempVar.MainForm.eventList.listEasy.EasyList[i].Text = "：[倒计时结束] 的剧情";
                                }
                            }
                        }

                        plusIndex++;
                    }

                    // A row at the edited command's own indent, the closing row, ends the scan.
                    if (cmd.Indent == newEvent.Indent)
                    {
                        break;
                    }
                }
            }
            return plusIndex;
        }
        /// <summary>
        /// 删除分支事件
        /// </summary>
        /// <param name="diffCode"></param>
        /// <param name="endCode"></param>
        /// <param name="indent"></param>
        /// <param name="indexList"></param>
        /// <param name="diffCount"></param>
        private static void DelEasyItems(EventID diffCode, EventID endCode, int indent, List<int> indexList, ref int diffCount)
        {
            // maxCount is taken before any removal, so each pass also checks the current Count as
            // rows disappear.
            var maxCount = TempVar.MainForm.eventList.listEasy.EasyList.Count;

            var isNext = false;
            for (var i = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex; i < maxCount; i++)
            {
                if (i >= TempVar.MainForm.eventList.listEasy.EasyList.Count || isNext)
                {
                    break;
                }

                var eb = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                // A choice row one level deeper is deleted when IsDel finds its stored position
                // missing from indexList, and diffCount drops by one for it.
                if (eb.Code == diffCode && eb.Indent == indent + 1)//删除远方
                {
                    if (IsDel(indexList, Convert.ToInt32(eb.Parameter[0])))
                    {
                        diffCount--;
                        // Removal repeats at the same index, dropping the choice row and then each
                        // following body row, until the row now at i is the next choice or the
                        // closing row. i is stepped back so the outer increment looks at that row
                        // again; reaching the closing row sets isNext to end the outer loop.
                        for (var j = i; j < maxCount; j++)
                        {
                            TempVar.MainForm.eventList.listEasy.EasyList.RemoveAt(i);
                            eb = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                            if (eb.Code == diffCode && eb.Indent == indent + 1)
                            {
                                i--;
                                break;
                            }
                            if (eb.Code == endCode && eb.Indent == indent)
                            {
                                i--;
                                isNext = true;
                                break;
                            }
                        }
                    }
                }
                else if (eb.Code == endCode && eb.Indent == indent)//找到终点
                {
                    // Reaching the closing row after a kept choice ends the scan.
                    break;
                }
                //循环以删除
            }
        }

        /// <summary>
        /// 判断index在handels集合中是否存在
        /// </summary>
        /// <param name="list"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static bool IsDel(List<int> list, int index)
        {
            // Returns false when index appears in the list and true when it is absent, so the list
            // names the positions to keep; an empty list marks every choice for deletion.
            for (var i = 0; i < list.Count; i++)
            {
                if (index == list[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static int GetEasyItemInsertI(int index, int indent)
        {
            // i0 stays 0 when no later row has the given indent. Example: main row 5 at indent 0,
            // choice rows at indent 1, closing row 9 at indent 0 gives 9.
            var i0 = 0;
            for (var j = index + 1; j < TempVar.MainForm.eventList.listEasy.EasyList.Count; j++)
            {
                if (TempVar.MainForm.eventList.listEasy.EasyList[j].EventList[1].Indent == indent)
                {
                    i0 = j;
                    break;
                }
            }
            return i0;
        }



        /// <summary>
        /// 添加剧情选项对应事件
        /// </summary>
        /// <param name="eventBase"></param>
        private static void AddEasyPlotDiff(EventBase eventBase)
        {
            // A null command returns before any snapshot or change.
            if (eventBase == null)
            {
                return;
            }

            var index = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            if (index < 0 || TempVar.MainForm.eventList.listEasy.EasyList[index] == null || TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1] == null)
            {
                return;
            }

            //修改之前的指令集
            var deCloneBefore = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());

            //选中的项目Index 【原始】
            var oldSelectedIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            if (eventBase != null && TempVar.MainForm.eventList.listEasy.EasyList != null && TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1] != null)
            {
                var preEvent = TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1];
                if (preEvent.Indent > 0)//提升指令级别
                {
                    eventBase.Indent = preEvent.Indent;
                }
            }


            if (TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1].Code == EventID.END_LABEL)//如果是END
            {
                index++;
            }

            // The option texts from GetEasyPlotDiffPars decide how many choice rows are built.
            var Parame = GetEasyPlotDiffPars(eventBase, true, false);

            // Same bottom-to-top insertion as for button branches; these choice rows carry only
            // indent, position and text, with no fold fields.
            var mm = new EventTextEnd
            {
                Indent = eventBase.Indent,
            };
            AddEasyDiffSingle(mm, index);

            for (var i = Parame.Length - 1; i >= 0; i--)
            {
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(index, GetToolItem(eventBase.Indent + 2, eventBase, 0));
                var m = "：[" + Parame[i] + "] 的剧情";
                var mmm = new EventTextChoice
                {
                    Indent = eventBase.Indent + 1,
                    ChoicePos = i,
                    Content = m,
                };
                AddEasyDiffSingle(mmm, index);//添加子指令
            }
            AddEasyDiffSingle(eventBase, index);//添加主指令
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, index);
            UpdateUpDownDiff(index);
            // After insertion, index plus 2 is the tool row under the first option, so the
            // selection lands in the first option's body.
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = index + 2;
            TempVar.MainForm.eventList.listEasy.DataToTag();
            TempVar.MainForm.eventList.listEasy.UpdateEasyImage(true);

            UpdateMapInfo();
            ProjectClass.SetUnSaveText();

            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            //修改之后的指令集
            var deCloneAfter = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !EventNewClass.IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), deCloneBefore, deCloneAfter, RecordType.UpdateEvent, oldSelectedIndex, selectIndex)); //记录操作
        }


        /// <summary>
        /// 修正开始导航的索引
        /// </summary>
        /// <param name="index"></param>
        private static void UpdateUpDownDiff(int index)
        {
            int i;
            // Looks for the first closing row after index, as judged by IsDiffEnd, at the same
            // indent as the row at index. The scan stops one short of the last row so that i + 1
            // stays in range.
            for (i = index + 1; i < TempVar.MainForm.eventList.listEasy.EasyList.Count - 1; i++)
            {
                if (IsDiffEnd(TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Code) && TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1].Indent == TempVar.MainForm.eventList.listEasy.EasyList[index].EventList[1].Indent)
                {
                    // Only an END_LABEL directly after the closing row is redrawn through
                    // UpdateSingle.
                    if (TempVar.MainForm.eventList.listEasy.EasyList[i + 1].EventList[1].Code != EventID.END_LABEL)
                    {
                        break;
                    }

                    TempVar.MainForm.eventList.listEasy.UpdateSingle(i + 1);
                    break;
                }
            }
            // i is the closing row when one is found, otherwise the position where the scan
            // stopped; the preview update starts two rows below it.
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, i + 2);
        }
        /// <summary>
        /// 添加剧情选项的单个子选项/主指令
        /// </summary>
        /// <param name="eventBase"></param>
        /// <param name="index"></param>
        /// <param name="bm"></param>
        private static void AddEasyDiffSingle(EventBase eventBase, int index, Bitmap bm = null)
        {
            // The command is stored in slot 1 of an array of MAX_EVENT_LENGTH entries, the slot
            // every method here reads through EventList[1].
            var ebs = new EventBase[MAX_EVENT_LENGTH];
            ebs[1] = eventBase;
            var msg = GetEMsg(eventBase.Code).Message;
            var item = new EasyItem("", "", new List<EventTab>(), ebs, new ViewData(), false, true, true);

            // A TextChoiceStart row shows the message text followed by the parameter at the index
            // its message entry names.
            if (eventBase.Code == EventID.TextChoiceStart)
            {
                item.Text = GetEMsg(eventBase.Code).Message + eventBase.Parameter[GetEMsg(eventBase.Code).Parameter];
                item.PItem = true;
            }
            else if (IsEasyDiffStart(eventBase.Code))
            {
                // Start rows get an upward marker and a link to the preceding row found by
                // GetBeforeIndex, or null when there is none.
                item.DrawUp = true;
                var preEasyIndex = TempVar.MainForm.eventList.listEasy.GetBeforeIndex(index);
                item.PreItem = preEasyIndex >= 0 ? TempVar.MainForm.eventList.listEasy.EasyList[preEasyIndex] : null;
                item.Text = GetEMsg(eventBase.Code).Message;
            }
            else
            {
                // All other rows have IsDraw turned off; their text depends on the code below.
                item.IsDraw = false;
                item.PItem = true;
                if (IsDiffItemE(eventBase.Code))
                {
                    item.PItem = true;
                    if (eventBase.Code == EventID.ButtonDifChoose)
                    {
                        item.Text = ((EventButtonDifChoose)eventBase).Description;
                    }
                    else if (eventBase.Code == EventID.ChoiceText)
                    {
                        // A text choice whose last parameter carries the ORGTIMEOVER|结束项 marker is
                        // labelled as the countdown end instead of showing Content.
                        if (eventBase.Parameter[eventBase.Parameter.Length - 1].IndexOf("ORGTIMEOVER|结束项") != -1)
                        {
                            item.Text = "：[倒计时结束] 的剧情";
                        }
                        else
                        {
                            item.Text = ((EventTextChoice)eventBase).Content;
                        }
                    }
                    else
                    {
                        // Choice kinds other than buttons and text show the message followed by
                        // the parameter named by the message entry, in brackets.
                        item.Text = GetEMsg(eventBase.Code).Message + "(" + eventBase.Parameter[GetEMsg(eventBase.Code).Parameter] + ")";
                    }
                }
                else if (eventBase.Code == EventID.ButtonDif)
                {
                    item.Text = GetEMsg(eventBase.Code).Message + "(" + eventBase.Parameter[GetEMsg(eventBase.Code).Parameter] + ")";
                }
                else
                {
                    item.Text = GetEMsg(eventBase.Code).Message;
                }
            }

            // The item is inserted at index and pushes the row already there down, which is why
            // callers insert a branch from its closing row upward.
            TempVar.MainForm.eventList.listEasy.EasyList.Insert(index, item);
            ProjectClass.SetUnSaveText();
        }
    }
}

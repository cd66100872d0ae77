/*
 * Routes one event edited in the easy event list to the add, edit or delete routine for its code,
 * then refreshes the selected row. All of the work goes through the shared state in
 * TempVar.MainForm.eventList.listEasy: its EasyList rows, where slot 1 of each row's EventList
 * array holds the row's main event, and the easyList control's current selection. Several paths
 * copy the saveable event stream before and after a change and pass both copies to
 * MakeClass_New.AddRecord as a RecordItem. AddEasyConditionDiff builds a new condition block, and
 * EditEasyDiffCon rewrites an existing block and adds or removes its else branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELSAREL.AvgMaker.DataStructure;
using EventClass = MELSAREL.AvgMaker.DataStructure.EventClass;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        /// <summary>
        /// isDelete is honoured only by the cases that branch on it; the RETURN, dialog and
        /// DifferentText cases add or edit no matter what it holds. Whatever case runs, the code
        /// after the switch refreshes the selected row's buttons and zeroes its counters.
        /// </summary>
        public static void AddOrEditEasyEvent(EventBase eventBase, bool isDelete)
        {
            switch (eventBase.Code)
            {
                case EventID.RETURN:
                    #region RETURN
                    // RETURN goes straight to addEvent with both flags true, so a delete request
                    // for it is treated as an add.
                    addEvent(eventBase, true, true);
                    break;
                #endregion

                case EventID.ShowPic:
                case EventID.MovePic:
                case EventID.RotatePic:
                case EventID.DeletePic:
                case EventID.PicShake:
                case EventID.ShowPicEx:
                    #region Pic
                    {
                        // The selected indices are read once, before any change, and the same list
                        // is handed to the bulk add or delete routine so that every selected row
                        // is processed.
                        List<int> selectedIndex = TempVar.MainForm.eventList.listEasy.GetSelectIndex();
                        if (isDelete)
                        {
                            // A delete always passes EventID.ShowPic as the code. picId is read
                            // only when the incoming event is a ShowPic; for MovePic, RotatePic
                            // and the other picture codes it stays 0.
                            var picId = 0;
                            if (eventBase.Code == EventID.ShowPic)
                            {
                                picId = (eventBase as EventClass.EventPicShow).PicId;
                            }

                            DeleteMoreEvent(TempVar.MainForm.eventList.listEasy, selectedIndex, EventID.ShowPic, picId, EventID.Empty);
                        }
                        else
                        {
                            var isFade = PicIsFadeNew(eventBase);
                            // The event is deep-copied before it is stored, so the rows do not
                            // share the caller's object. The fade flag comes from PicIsFadeNew
                            // applied to the incoming event.
                            AddMoreEvent(TempVar.MainForm.eventList.listEasy, selectedIndex, (EventBase)ProjectClass.DeepCopy(eventBase), null, isFade);
                        }
                    }

                    break;
                #endregion

                case EventID.LockQuestion:
                case EventID.LockUrAnswer:
                case EventID.LockOrAnswer:
                case EventID.LockAndAnswer:
                case EventID.ChangeQuestion:
                case EventID.ChangeUrAnswer:
                case EventID.ChangeOrAnswer:
                case EventID.ChangeAndAnswer:
                    #region LockAndAnswer
                    // Each Lock code is paired with a Change code. Deleting either one clears both
                    // slots for that pair on every selected row. For example, deleting
                    // ChangeUrAnswer sets both the LockUrAnswer slot and the ChangeUrAnswer slot
                    // to null.
                    if (isDelete)
                    {
                        var selectedIndex = TempVar.MainForm.eventList.listEasy.GetSelectIndex();
                        for (var i = 0; i < selectedIndex.Count; i++)
                        {
                            var easyItem = TempVar.MainForm.eventList.listEasy.EasyList[selectedIndex[i]];
                            if (eventBase.Code == EventID.LockQuestion || eventBase.Code == EventID.ChangeQuestion)
                            {
                                // GetArrayIndex maps an event code to that code's fixed slot in
                                // the row's EventList array.
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.LockQuestion)] = null;
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.ChangeQuestion)] = null;
                            }
                            else if (eventBase.Code == EventID.LockUrAnswer || eventBase.Code == EventID.ChangeUrAnswer)
                            {
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.LockUrAnswer)] = null;
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.ChangeUrAnswer)] = null;
                            }
                            else if (eventBase.Code == EventID.LockOrAnswer || eventBase.Code == EventID.ChangeOrAnswer)
                            {
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.LockOrAnswer)] = null;
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.ChangeOrAnswer)] = null;
                            }
                            else if (eventBase.Code == EventID.LockAndAnswer || eventBase.Code == EventID.ChangeAndAnswer)
                            {
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.LockAndAnswer)] = null;
                                easyItem.EventList[TempVar.MainForm.eventList.listEasy.GetArrayIndex(EventID.ChangeAndAnswer)] = null;
                            }

                            // The tab list is rebuilt from the slots that remain, so it stays in
                            // step with the cleared array.
                            easyItem.EventTabs = TempVar.MainForm.eventList.listEasy.GetEventTabs(easyItem.EventList);
                        }

                        TempVar.MainForm.eventList.listEasy.easyList.Focus();
                    }
                    else
                    {
                        // This add path passes false directly because the delete branch above has
                        // already handled isDelete.
                        AddEasyNomalEvent(eventBase, false);
                    }

                    break;
                #endregion

                case EventID.EventLock:
                case EventID.ReadComically:
                case EventID.SystemSqlFall:
                case EventID.SystemSqlusion:
                    #region EasyNomalEvent
                    // These four codes pass isDelete straight through to the shared routine for
                    // normal events.
                    AddEasyNomalEvent(eventBase, isDelete);
                    break;
                #endregion

                case EventID.DifferentText:
                case EventID.EventTextDifEx:
                case EventID.EventTextDifEx2:
                    #region DifferentText
                    // When GetEventByCode finds no DifferentText event, a new plot difference
                    // block is created and the case ends. Otherwise the existing block is edited
                    // with a list holding every choice index.
                    var current = GetEventByCode(EventID.DifferentText);
                    if (current == null)
                    {
                        AddEasyPlotDiff(eventBase);
                        break;
                    }

                    var index = new List<int>();
                    if (eventBase.Code == EventID.EventTextDifEx)
                    {
                        #region EventTextDifEx
                        // The index list covers every choice text. For example, three texts give
                        // [0, 1, 2].
                        var count = (eventBase as EventClass.EventTextDifEx).ChoiceText.Count;
                        for (var i = 0; i < count; i++)
                        {
                            index.Add(i);
                        }
                        #endregion
                    }
                    else if (eventBase.Code == EventID.EventTextDifEx2)
                    {
                        #region EventTextDifEx2
                        var count = (eventBase as EventClass.EventTextDifEx2).ChoiceText.Count;
                        for (var i = 0; i < count; i++)
                        {
                            index.Add(i);
                        }
                        #endregion
                    }
                    else
                    {
                        #region DifferentText
                        // The bound i <= Count - 1 is the same as i < Count, so a list with no
                        // choices adds no indices.
                        for (var i = 0; i <= (eventBase as EventClass.EventTextDif).TextDifChoice.Count - 1; i++)
                        {
                            index.Add(i);
                        }

                        #endregion
                    }

                    // The false flag is passed unchanged to EditEasyDiffPlot.
                    EditEasyDiffPlot(eventBase, current, index, false);
                    break;
                #endregion

                case EventID.EventDialogByeByeWord:
                    #region EventDialogByeByeWord
                    // Nothing happens unless a row is selected and an event was given.
                    if (TempVar.MainForm.eventList.listEasy.easyList.SelectedItem != null && eventBase != null)
                    {
                        var eventArray = new EventBase[EventNewClass.MAX_EVENT_LENGTH];
                        var temp = TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex];
                        // The new row takes its indent from the selected row's slot-1 event, so it
                        // lines up with its neighbours.
                        var indent = temp.EventList[1].Indent;
                        eventArray[1] = eventBase;
                        eventBase.Indent = indent;
                        var iEMsg = GetEMsg(eventBase.Code);
                        var _ = iEMsg.Message;
                        // A fresh row is built with the event in slot 1; it is used only if no row
                        // of this code is selected.
                        var easyItem = new EasyItem("", "", new List<EventTab>(), eventArray, new ViewData(), false, true, true);
                        var byeWord = eventBase as EventClass.EventStoryLock;
                        easyItem.Text = byeWord.Description.Trim();
                        // The before snapshot leaves out codes for which IsNotSave returns true.
                        // It is deep-copied so that the changes below cannot alter it.
                        List<EventBase> oldStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                        var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
                        // If the selected row already holds this code, its event and text are
                        // replaced in place. Otherwise the new row is inserted at the selected
                        // index, which pushes the selected row down by one.
                        if (temp.EventList[1].Code == EventID.EventDialogByeByeWord)
                        {
                            temp.EventList[1] = eventBase;
                            temp.Text = byeWord.Description.Trim();
                        }
                        else
                        {
                            TempVar.MainForm.eventList.listEasy.EasyList.Insert(TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex, easyItem);
                            ProjectClass.SetUnSaveText();
                            // After an insert, the picture data, row tags and map info are
                            // refreshed, and the project is marked unsaved.
                            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, 0);
                            TempVar.MainForm.eventList.listEasy.DataToTag();
                            UpdateMapInfo();
                        }
                        var selectIndexNew = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
                        List<EventBase> newStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                        // The before and after streams, together with the selection index before
                        // and after, are recorded as one UpdateEvent.
                        MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), oldStream, newStream, RecordType.UpdateEvent, selectIndex, selectIndexNew));
                    }

                    break;
                #endregion

                case EventID.EventDialogComically:
                    #region EventDialogComically
                    // The steps match the previous case, but the row text is built from the
                    // VitValue number.
                    if (TempVar.MainForm.eventList.listEasy.easyList.SelectedItem != null && eventBase != null)
                    {
                        var eventArray = new EventBase[EventNewClass.MAX_EVENT_LENGTH];
                        var temp = TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex];
                        var indent = temp.EventList[1].Indent;
                        eventArray[1] = eventBase;
                        eventBase.Indent = indent;
                        var iEMsg = GetEMsg(eventBase.Code);
                        var _ = iEMsg.Message;
                        var easyItem = new EasyItem("", "", new List<EventTab>(), eventArray, new ViewData(), false, true, true);
                        var comically = eventBase as EventClass.EventVitLock;
                        string langStr = LangClass.GetResourceByKey("HARD_DANGQINATILIZHI");
                        // With the format "{1}{0}", the resource text comes first and the number
                        // follows it. For example, a VitValue of 5 gives the resource text
                        // immediately followed by "5".
                        var text = string.Format("{1}{0}", comically.VitValue.ToString(), langStr);
                        easyItem.Text = text;
                        List<EventBase> oldStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                        var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
                        if (temp.EventList[1].Code == EventID.EventDialogComically)
                        {
                            temp.EventList[1] = eventBase;
                            temp.Text = text;
                        }
                        else
                        {
                            TempVar.MainForm.eventList.listEasy.EasyList.Insert(TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex, easyItem);
                            ProjectClass.SetUnSaveText();
                            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, 0);
                            TempVar.MainForm.eventList.listEasy.DataToTag();
                            UpdateMapInfo();
                        }

                        var selectIndexNew = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
                        List<EventBase> newStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                        MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), oldStream, newStream, RecordType.UpdateEvent, selectIndex, selectIndexNew));
                    }

                    break;
                #endregion

                case EventID.EventDialogLockAchievement:
                    #region EventDialogLockAchievement
                    // This follows the same replace-or-insert pattern as the dialog cases above.
                    // eventBase is not checked for null here, and no before and after streams are
                    // recorded.
                    if (TempVar.MainForm.eventList.listEasy.easyList.SelectedItem != null)
                    {
                        var eventArray = new EventBase[EventNewClass.MAX_EVENT_LENGTH];
                        var temp = TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex];
                        var indent = temp.EventList[1].Indent;
                        eventArray[1] = eventBase;
                        eventBase.Indent = indent;
                        var iEMsg = GetEMsg(eventBase.Code);
                        var _ = iEMsg.Message;
                        var easyItem = new EasyItem("", "", new List<EventTab>(), eventArray, new ViewData(), false, true, true);
                        var comically = eventBase as EventClass.EventUnlockCollect;
                        // The row text is the resource label, a colon, a space, and then the
                        // event's Description.
                        var text = string.Format("{0}: {1}", LangClass.GetResourceByKey("HARD_JIESUOSHOUJIXIANG"), comically.Description);
                        easyItem.Text = text;
                        if (temp.EventList[1].Code == EventID.EventDialogLockAchievement)
                        {
                            temp.EventList[1] = eventBase;
                            temp.Text = text;
                        }
                        else
                        {
                            TempVar.MainForm.eventList.listEasy.EasyList.Insert(TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex, easyItem);
                            ProjectClass.SetUnSaveText();
                        }
                    }

                    break;
                #endregion

                case EventID.IF:
                    #region LockSelectClickIFEx
                    // When no IF event is found, a new button difference block is created;
                    // otherwise the existing one is edited or shrunk.
                    var currentIf = GetEventByCode(EventID.IF);
                    if (currentIf == null)
                    {
                        AddEasyButtonDiff(eventBase);
                        break;
                    }

                    // The as cast yields null when the current IF event is not an EventButtonDif,
                    // so the single-choice delete applies only to button differences.
                    if (currentIf as EventClass.EventButtonDif != null && (currentIf as EventClass.EventButtonDif).ButtonChoice.Count == 1 && isDelete)
                    {
                        // 如果当前为按钮选项差分，且选项只剩一个，并且是删除选项，则删除差分选项
                        TempVar.MainForm.eventList.listEasy.DeleteSingleButtonDif();
                    }
                    else
                    {
                        // Every parameter slot of the incoming event is listed. For example, a
                        // Parameter array of length 4 gives [0, 1, 2, 3].
                        List<int> parameterIndex = new List<int>();
                        for (var i = 0; i < eventBase.Parameter.Length; i++)
                        {
                            parameterIndex.Add(i);
                        }

                        EditButtonDiffBtn(eventBase, currentIf, parameterIndex, false);
                    }

                    break;
                #endregion

                case EventID.SET:
                case EventID.IncVar:
                case EventID.DecVar:
                case EventID.IFVAR:
                case EventID.IFVARSTR:
                case EventID.FavourPlus:
                case EventID.FavourMinus:
                case EventID.Wait:
                case EventID.CG_ADD:
                    #region NomalEvent
                    // A non-null event is added when isDelete is false and removed by code when
                    // isDelete is true; a null event skips both.
                    if (eventBase != null && !isDelete)
                    {
                        addEvent(eventBase, true, true);
                    }
                    else if (eventBase != null)
                    {
                        // The removal is looked up by the event's code, together with the fixed
                        // arguments 0, true and -1.
                        TempVar.MainForm.eventList.listEasy.DelSingleEvent(eventBase.Code, 0, true, -1);
                    }

                    // The same three counters are cleared again after the switch, so the selected
                    // row always ends with them at zero.
                    if (TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex >= 0)
                    {
                        TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicMusicCount = 0;
                        TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].GameProcessCount = 0;
                        TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicEffectCount = 0;
                    }

                    break;
                #endregion

                case EventID.IIF:
                    #region IIF
                    {
                        // IIF follows the create-or-edit pattern: a new condition block is created
                        // when none exists, and otherwise the block found is rewritten.
                        var iIf = GetEventByCode(EventID.IIF);
                        if (iIf == null)
                        {
                            AddEasyConditionDiff(eventBase);
                            break;
                        }
                        else
                        {
                            EditEasyDiffCon(eventBase, iIf);
                            break;
                        }
                    }
                default:
                    break;
                #endregion
            }

            // This runs after every case, including default, and refreshes the buttons of
            // whichever row is selected once the edit is done.
            if (TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex >= 0)
            {
                TempVar.MainForm.eventList.listEasy.ModifyButton(TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex]);
            }

            // SelectedIndex is read again here because some cases above move the selection.
            if (TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex >= 0)
            {
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicMusicCount = 0;
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].GameProcessCount = 0;
                TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].PicEffectCount = 0;
            }
        }

        /// <summary>
        /// 插入条件选项差分事件
        /// </summary>
        /// <param name="eventBase"></param>
        private static void AddEasyConditionDiff(EventBase eventBase)
        {
            if (eventBase == null)
                // 如果当前转入的事件为空则直接忽略
            {
                return;
            }

            var selected = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            // The method needs a selected row whose slot-1 event exists, because that event
            // provides the indent and the insertion point.
            if (selected < 0 || TempVar.MainForm.eventList.listEasy.EasyList[selected] == null || TempVar.MainForm.eventList.listEasy.EasyList[selected].EventList[1] == null)
            {
                return;
            }

            // The stream is captured before any row is inserted, so the record can hold the state
            // from before the block existed.
            List<EventBase> oldStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;

            if (eventBase != null && TempVar.MainForm.eventList.listEasy.EasyList != null && TempVar.MainForm.eventList.listEasy.EasyList[selected].EventList[1] != null)
            {
                EventBase temp = TempVar.MainForm.eventList.listEasy.EasyList[selected].EventList[1];
                // The selected row's indent is copied only when it is positive; at indent 0 the
                // event keeps its own indent.
                if (temp.Indent > 0)
                {
                    eventBase.Indent = temp.Indent;
                }
            }

            // When the selected row is a FOREND, the block goes in below it rather than above it.
            if (TempVar.MainForm.eventList.listEasy.EasyList[selected].EventList[1].Code == EventID.FOREND)
            {
                selected++;
            }

            // The marker rows use the depth from GetDeep, and each body row is one level deeper.
            var deepCount = GetDeep();

            EventClass.EventIFEnd ifEnd = new EventClass.EventIFEnd();
            ifEnd.Indent = deepCount;
            // The end marker's Parameter[0] comes from the header's Parameter[5], so eventBase
            // must carry at least six parameters.
            ifEnd.Parameter[0] = eventBase.Parameter[5];
            // Every row is placed at the same index selected, so the block is built bottom-up. The
            // end marker goes in first, then the optional else branch, and finally the header with
            // its body row. The rows therefore end up in the order header, body, else, else body,
            // end.
            AddEasyDiffSingle(ifEnd, selected);
            // A Parameter[4] of "1" adds an else branch: an else marker whose Parameter[0] also
            // comes from Parameter[5], followed by its own body row.
            if (eventBase.Parameter[4] == "1")
            {
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(selected, GetToolItem(deepCount + 1, eventBase));
                EventClass.EventIfChoice eventIf = new EventClass.EventIfChoice();
                eventIf.Indent = deepCount;
                eventIf.Parameter[0] = eventBase.Parameter[5];
                AddEasyDiffSingle(eventIf, selected);
            }

            TempVar.MainForm.eventList.listEasy.EasyList.Insert(selected, GetToolItem(deepCount + 1, eventBase));
            AddEasyDiffSingle(eventBase, selected);
            // Difference pictures and up/down state are refreshed starting at the block's first
            // row.
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, selected);
            UpdateUpDownDiff(selected);
            // selected + 1 is the header's body row, so the cursor lands inside the new block.
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = selected + 1;
            TempVar.MainForm.eventList.listEasy.DataToTag();
            UpdateMapInfo();
            ProjectClass.SetUnSaveText();

            var selectIndexNew = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            List<EventBase> newStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), oldStream, newStream, RecordType.UpdateEvent, selectIndex, selectIndexNew));
        }

        /// <summary>
        /// 编辑条件选项差分事件
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="oldEvent"></param>
        private static void EditEasyDiffCon(EventBase newEvent, EventBase oldEvent)
        {
            // The loop treats the selection as a contiguous run of rows that starts at
            // SelectedIndex.
            int selected = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            var count = TempVar.MainForm.eventList.listEasy.easyList.SelectedItems.Count;
            // This is captured before any edits, in the same way as the create path.
            List<EventBase> oldStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
            var selectIndex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            for (int i = selected; i < selected + count; i++)
            {
                var easyItem = TempVar.MainForm.eventList.listEasy.EasyList[i];
                // Only difference rows at the edited header's indent are changed, so blocks nested
                // at other depths are left as they are.
                if (IsEasyDiff(easyItem.EventList[1].Code))
                {
                    if (easyItem.EventList[1].Indent == newEvent.Indent)
                    {
                        if (easyItem.EventList[1].Code == EventID.IIF)
                        {
                            // An IIF header row is replaced with the new event. Marker rows keep
                            // their own event object, and only their Parameter[0] is set to the
                            // new event's parameter at the slot that GetEMsg gives for its code.
                            easyItem.EventList[1] = newEvent;
                        }
                        else
                        {
                            easyItem.EventList[1].Parameter[0] = newEvent.Parameter[GetEMsg(newEvent.Code).Parameter];
                        }

                        if (easyItem.EventList[1].Code == EventID.IIF)
                        {
                            // A header's text is its message followed directly by the parameter; a
                            // marker's text puts the parameter in brackets. For example, a
                            // parameter of "x" gives the marker's message followed by "(x)".
                            easyItem.Text = GetEMsg(easyItem.EventList[1].Code).Message + newEvent.Parameter[GetEMsg(newEvent.Code).Parameter];
                        }
                        else
                        {
                            easyItem.Text = GetEMsg(easyItem.EventList[1].Code).Message + "(" + newEvent.Parameter[GetEMsg(newEvent.Code).Parameter] + ")";
                        }
                    }
                }
            }

            // The selection is reset to the first row of the run before any else branch is added
            // or removed.
            TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = selected;

            if (newEvent.Parameter[4] == "1" && oldEvent.Parameter[4] == "0")//添加else选项
            {
                var newESigle = new EventClass.EventIfChoice();
                // The new else marker copies the header's indent and, as in AddEasyConditionDiff,
                // takes its Parameter[0] from Parameter[5].
                newESigle.Indent = newEvent.Indent;
                newESigle.Parameter[0] = newEvent.Parameter[5];

                // 如果当前are选项有多选的情况下，不能直接插入到当前项，必须插入到最后一个selectIndex
                // 否则将会把选项差分给弄乱
                // 为了安全起见只能选择最后一个差分的selectIndex来插入
                selected = selected + TempVar.MainForm.eventList.listEasy.easyList.SelectedItems.Count - 1;
                // Both rows are inserted at the same index, so the else marker sits above its body
                // row. For example, with selected at 10 the marker lands at 10, its body at 11,
                // and the selection moves to 11.
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(selected, GetToolItem(newESigle.Indent + 1, newESigle));
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(selected, DiffAdd(newESigle));
                TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = selected + 1;
            }
            else if (newEvent.Parameter[4] == "0" && oldEvent.Parameter[4] == "1")//删除else选项
            {
                int easyCount = TempVar.MainForm.eventList.listEasy.EasyList.Count;
                // Searches downward for the else marker at the same indent, so a nested block's else
                // marker is passed over.
                for (int i = selected + 1; i < easyCount; i++)
                {
                    var eventBase = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                    if (eventBase is EventClass.EventIfChoice && eventBase.Indent == newEvent.Indent)
                    {
                        // Rows are always removed at index i, so each removal shifts the next row
                        // into i, and reading EasyList[i] therefore looks at the row that follows.
                        // The first pass, where j equals i, removes the else marker itself. Later
                        // passes remove its rows until a row at the header's indent, such as the
                        // end marker, reaches index i.
                        for (int j = i; j < easyCount; j++)
                        {
                            eventBase = TempVar.MainForm.eventList.listEasy.EasyList[i].EventList[1];
                            if (eventBase.Indent == newEvent.Indent && j != i)
                            {
                                break;
                            }
                            TempVar.MainForm.eventList.listEasy.EasyList.Remove(TempVar.MainForm.eventList.listEasy.EasyList[i]);
                        }

                        // After the removal, selection moves to the row above where the else marker
                        // was found.
                        TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = i - 1;
                        break;
                    }
                }
            }

            // Refresh starts at selected, which in the add-else branch has been moved to the last
            // selected row.
            UpdateDiffMinPic(TempVar.MainForm.eventList.listEasy.EasyList, selected);
            UpdateUpDownDiff(selected);
            TempVar.MainForm.eventList.listEasy.DataToTag();
            UpdateMapInfo();
            ProjectClass.SetUnSaveText();

            var selectIndexNew = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            List<EventBase> newStream = (List<EventBase>)BrineLin.CommonClass.DeepCopy(TempVar.MainForm.eventList.listEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
            // The record pairs the selection index from before the edit with the one that results
            // from it.
            MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), oldStream, newStream, RecordType.UpdateEvent, selectIndex, selectIndexNew));
        }
    }
}

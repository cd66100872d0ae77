using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// The advanced event list of a scene: one row per event (EventNewClass.GetHardList), each
    /// part of a branch or loop ended by an add row ("&gt;"), a text or comment continued over
    /// several rows. The rows are edited, moved, deleted, copied and folded here; a branch's head
    /// brings its whole block with it. The list of the main window (IsHighEventList) records its
    /// changes for undo and shows the scene at the selected row.
    /// </summary>
    public partial class EventListHard : UserControl
    {
        private const string ClipboardFormat = "HardEvents";

        /// <summary>
        /// The rows of the list, shown by listHard in this order.
        /// </summary>
        public List<HardItem> allListHard = new List<HardItem>();

        /// <summary>
        /// Held true while the selection is changed from code: the list then does not react to
        /// it.
        /// </summary>
        public bool isSelecting;

        /// <summary>
        /// The list of the main window: it records undo, keeps GlobalTempVar.allListHard and
        /// shows the scene at the selected row.
        /// </summary>
        public bool IsHighEventList;

        private bool showMini = true;

        /// <summary>
        /// The scene as the events up to the first selected row leave it.
        /// </summary>
        public event Action<List<EventBase>> GetTopSelIndex;

        /// <summary>
        /// The events of the list after a change.
        /// </summary>
        public event Action<List<EventBase>> UpdateStoryTreeData;

        /// <summary>
        /// Whether events can be added at the selected row.
        /// </summary>
        public event Action<bool> SetMenuEnabled;

        public EventListHard()
        {
            InitializeComponent();
            listHard.ItemsSource = allListHard;
        }

        /// <summary>
        /// The small picture of the scene at the selected row is shown.
        /// </summary>
        public bool ShowMini
        {
            get { return showMini; }
            set
            {
                showMini = value;
                imgBrowser.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region 数据

        /// <summary>
        /// Shows these events; they are kept (Tag) and follow every change of the list.
        /// </summary>
        public void InitData(List<EventBase> eventList)
        {
            Tag = eventList ?? new List<EventBase>();
            allListHard = GetRealHardList(eventList);
            bool was = isSelecting;
            isSelecting = true;
            listHard.ItemsSource = allListHard;
            isSelecting = was;
            if (IsHighEventList)
            {
                GlobalTempVar.allListHard = allListHard;
            }
            UpdateBrowserImage();
        }

        /// <summary>
        /// The rows of these events: add rows and continued lines included.
        /// </summary>
        public List<HardItem> GetRealHardList(List<EventBase> eventList)
        {
            return EventNewClass.GetHardList(eventList).ToList();
        }

        /// <summary>
        /// The events of the list without the rows that are only shown.
        /// </summary>
        public List<EventBase> GetAllEventList()
        {
            return allListHard.Where(t => t.EventBase != null && !EventNewClass.IsNotSave(t.EventBase.Code)).Select(t => t.EventBase).ToList();
        }

        /// <summary>
        /// The events of the rows from the first to the first selected one.
        /// </summary>
        public List<EventBase> GetSelectedAndUpEvents()
        {
            int top = GetSelectIndex();
            List<EventBase> list = new List<EventBase>();
            for (int i = 0; i <= top && i < allListHard.Count; i++)
            {
                list.Add(allListHard[i].EventBase);
            }
            return list;
        }

        /// <summary>
        /// The row that shows this event, -1 when none does.
        /// </summary>
        public int GetHardListIndex(EventBase eventBase)
        {
            return allListHard.FindIndex(t => t.EventBase == eventBase);
        }

        /// <summary>
        /// After the event of a text or comment row was replaced: its continued lines are made
        /// again from the new text.
        /// </summary>
        public void SetUpdateNotSelect(EventBase eventBase)
        {
            int index = GetHardListIndex(eventBase);
            if (index < 0)
            {
                return;
            }
            while (index + 1 < allListHard.Count && allListHard[index + 1].EventBase.Code == EventID.Black)
            {
                allListHard.RemoveAt(index + 1);
            }
            string[] lines = null;
            if (eventBase is EventText)
            {
                lines = EventNewClass.MsgWrap((eventBase as EventText).Content);
            }
            else if (eventBase is EventComment)
            {
                lines = EventNewClass.MsgWrap((eventBase as EventComment).Content);
            }
            for (int n = 1; lines != null && n < lines.Length; n++)
            {
                EventNotSelect line = new EventNotSelect(lines[n], eventBase.Indent, eventBase is EventText);
                line.IsFold = eventBase.IsFold;
                line.FoldIndent = eventBase.FoldIndent;
                allListHard.Insert(index + n, new HardItem(line));
            }
            RefreshList();
        }

        #endregion

        #region 选择

        /// <summary>
        /// The first selected row, -1 when none is.
        /// </summary>
        public int GetSelectIndex()
        {
            int top = -1;
            foreach (object item in listHard.SelectedItems)
            {
                int index = allListHard.IndexOf(item as HardItem);
                if (index >= 0 && (top < 0 || index < top))
                {
                    top = index;
                }
            }
            return top;
        }

        /// <summary>
        /// The selected rows in the order of the list.
        /// </summary>
        public List<HardItem> GetSelectHardItem()
        {
            return allListHard.Where(t => listHard.SelectedItems.Contains(t)).ToList();
        }

        /// <summary>
        /// Selects this row alone (-1 selects none).
        /// </summary>
        public void SetSelectIndex(int index)
        {
            RefreshList();
            bool was = isSelecting;
            isSelecting = true;
            listHard.SelectedItems.Clear();
            isSelecting = was;
            if (index >= allListHard.Count)
            {
                index = allListHard.Count - 1;
            }
            if (index >= 0)
            {
                listHard.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Selects this row, shows it and the scene at it.
        /// </summary>
        public void SetListSelection(int index)
        {
            SetSelectIndex(index);
            ScrollToSelect(index);
            if (IsHighEventList && GetSelectIndex() >= 0)
            {
                GetTopSelIndex?.Invoke(GetSelectedAndUpEvents());
            }
        }

        /// <summary>
        /// Selects this row after opening the folded blocks that hide it.
        /// </summary>
        public void SetSelectIndexGJUI(int index)
        {
            if (index >= 0 && index < allListHard.Count && allListHard[index].EventBase.FoldIndent > 0)
            {
                for (int i = index - 1; i >= 0 && allListHard[index].EventBase.FoldIndent > 0; i--)
                {
                    EventBase head = allListHard[i].EventBase;
                    if (IsBlockStart(head.Code) && head.IsFold > 0 && GetUnitEnd(i) >= index)
                    {
                        Fold(i, false);
                    }
                }
            }
            SetListSelection(index);
        }

        /// <summary>
        /// Selects the row, a branch or loop head with all its block.
        /// </summary>
        public void SelectItems(int index, HardItem item)
        {
            if (index < 0 || index >= allListHard.Count)
            {
                return;
            }
            int end = IsBlockStart(allListHard[index].EventBase.Code) ? GetUnitEnd(index) : index;
            bool was = isSelecting;
            isSelecting = true;
            listHard.SelectedItems.Clear();
            for (int i = index; i <= end; i++)
            {
                listHard.SelectedItems.Add(allListHard[i]);
                allListHard[i].IsSelect = true;
            }
            isSelecting = was;
        }

        /// <summary>
        /// Selects the row that shows this event.
        /// </summary>
        public void SetSelectByEvent(EventBase eventBase)
        {
            int index = GetHardListIndex(eventBase);
            if (index >= 0)
            {
                SetListSelection(index);
            }
        }

        public void ScrollToSelect(int index)
        {
            if (index >= 0 && index < allListHard.Count)
            {
                listHard.ScrollIntoView(allListHard[index]);
            }
        }

        /// <summary>
        /// Scrolls the selected row into view.
        /// </summary>
        public void SetScrollPositon()
        {
            if (listHard.SelectedItem != null)
            {
                listHard.ScrollIntoView(listHard.SelectedItem);
            }
        }

        /// <summary>
        /// Shows again the rows and the small picture of the scene at the selected row.
        /// </summary>
        public void UpdateBrowserImage()
        {
            RefreshList();
            int index = GetSelectIndex();
            if (!showMini || index < 0 || GlobalTempVar.Pdata == null)
            {
                imgBrowser.Source = null;
                return;
            }
            try
            {
                List<EventBase> events = allListHard.Select(t => t.EventBase).ToList();
                ViewportBitmap[] pictures = EventNewClass.DrawBitmapFormMapInfoIndexMin(events, index, 160, 90);
                imgBrowser.Source = ViewportBitmap.Combine(pictures, EventNewClass.SetMinZoom(true, 160, 90));
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("EventListHard-UpdateBrowserImage操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        private void listHard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isSelecting)
            {
                return;
            }
            foreach (HardItem item in e.RemovedItems.OfType<HardItem>())
            {
                item.IsSelect = false;
            }
            foreach (HardItem item in e.AddedItems.OfType<HardItem>())
            {
                item.IsSelect = true;
            }
            int index = GetSelectIndex();
            // A head clicked alone brings its block into the selection.
            if (index >= 0 && listHard.SelectedItems.Count == 1 && IsBlockStart(allListHard[index].EventBase.Code))
            {
                SelectItems(index, allListHard[index]);
            }
            if (IsHighEventList)
            {
                GlobalTempVar.allListHard = allListHard;
                if (index >= 0)
                {
                    GetTopSelIndex?.Invoke(GetSelectedAndUpEvents());
                }
            }
            SetMenuEnabled?.Invoke(index >= 0 && !EventNewClass.IsNotSelectAdd(allListHard[index].EventBase.Code));
            UpdateBrowserImage();
        }

        #endregion

        #region 编辑

        private void listHard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSelected();
        }

        private void listHard_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                EditSelected();
                e.Handled = true;
            }
        }

        private void Command_Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetSelectIndex() >= 0;
            e.Handled = true;
        }

        private void Command_Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditSelected();
        }

        /// <summary>
        /// Edits the selected row's event in its editor; a branch head edits its whole block, an
        /// add row picks an event to add there, a continued line edits its text.
        /// </summary>
        private void EditSelected()
        {
            int index = GetSelectIndex();
            if (index < 0)
            {
                return;
            }
            while (index > 0 && allListHard[index].EventBase.Code == EventID.Black)
            {
                index--;
            }
            HardItem item = allListHard[index];
            EventBase old = item.EventBase;
            if (old.Code == EventID.NULL)
            {
                PickEvent(index);
                return;
            }
            if (EventEditorLoader.Instance == null || IsStructural(old))
            {
                return;
            }
            List<EventBase> before = Snapshot();
            if (old.Code == EventID.ButtonDif || EventNewClass.IsDiffStart(old.Code))
            {
                List<HardItem> block = allListHard.GetRange(index, GetUnitEnd(index) - index + 1);
                EventNewClass.SelectEventEdit(block, index, this);
                if (index < allListHard.Count && allListHard[index].EventBase == old)
                {
                    return;
                }
            }
            else
            {
                EventBase edited = EventEditorLoader.Instance.Edit(old, true, 1, false);
                if (edited == null || edited == old)
                {
                    return;
                }
                edited.Indent = old.Indent;
                edited.IsFold = old.IsFold;
                edited.FoldIndent = old.FoldIndent;
                item.EventBase = edited;
                item.DescriptionContent = edited.GetDescription();
                SetUpdateNotSelect(edited);
            }
            Changed(before, index);
            SelectItems(index, allListHard[index]);
        }

        /// <summary>
        /// Picks an event (SelectEventWindow) and adds it at this row.
        /// </summary>
        private void PickEvent(int index)
        {
            SelectEventWindow window = new SelectEventWindow { Owner = Window.GetWindow(this) };
            window.AddEventHandler += (sender, e) =>
            {
                EventBase picked = sender as EventBase;
                if (picked != null)
                {
                    AddEvent(picked, index);
                }
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Adds the event before this row, at its indent; a branch or loop comes with its parts.
        /// </summary>
        private void AddEvent(EventBase eventBase, int index)
        {
            if (IsHighEventList && TempVar.MainForm != null)
            {
                SetSelectIndex(index);
                TempVar.MainForm.eventList.DragEndMakeEvent(eventBase);
                return;
            }
            List<EventBase> before = Snapshot();
            eventBase.Indent = allListHard[index].EventBase.Indent;
            eventBase.FoldIndent = allListHard[index].EventBase.FoldIndent;
            if (!EventNewClass.SelectEventAdd(eventBase, index, true, this, null))
            {
                allListHard.Insert(index, new HardItem(eventBase));
            }
            Changed(before, index);
            SetSelectIndex(EventNewClass.IsDiffStart(eventBase.Code) ? index : index + 1);
        }

        #endregion

        #region 移动、折叠

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            Move(true);
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            Move(false);
        }

        private void btnFold_Click(object sender, RoutedEventArgs e)
        {
            int index = GetSelectIndex();
            if (index < 0 || !IsFoldable(allListHard[index].EventBase.Code))
            {
                return;
            }
            List<EventBase> before = Snapshot();
            Fold(index, allListHard[index].EventBase.IsFold <= 0);
            Changed(before, index);
            SelectItems(index, allListHard[index]);
        }

        /// <summary>
        /// Folds (close) or opens the block of the head at index: every row of it gets one fold
        /// more or less, and the rows after the head one fold indent more or less, so that they
        /// are hidden while any block around them is folded.
        /// </summary>
        private void Fold(int index, bool close)
        {
            int end = GetUnitEnd(index);
            for (int i = index; i <= end; i++)
            {
                EventBase e = allListHard[i].EventBase;
                if (close)
                {
                    e.IsFold += 1;
                    if (i > index)
                    {
                        e.FoldIndent += 1;
                    }
                }
                else
                {
                    e.IsFold = e.IsFold > 1 ? e.IsFold - 1 : 0;
                    if (i > index)
                    {
                        e.FoldIndent = e.FoldIndent > 1 ? e.FoldIndent - 1 : 0;
                    }
                }
            }
            RefreshList();
        }

        /// <summary>
        /// Moves the selected row (a head with its block, a text with its continued lines) past
        /// the row or block above or below it. At the start or end of a part of a branch it goes
        /// into the part before or after, or out of the branch, and takes the indent of the place
        /// it goes to.
        /// </summary>
        private void Move(bool up)
        {
            int start = GetSelectIndex();
            if (start < 0 || IsStructural(allListHard[start].EventBase))
            {
                return;
            }
            int end = GetUnitEnd(start);
            int indent = allListHard[start].EventBase.Indent;
            int before = -1;
            int newIndent = indent;
            if (up)
            {
                if (start == 0)
                {
                    return;
                }
                EventBase above = allListHard[start - 1].EventBase;
                if (above.Indent == indent && (!IsStructural(above) || above.Code == EventID.Black || IsBlockEnd(above.Code)))
                {
                    before = GetUnitStart(start - 1);
                }
                else if (IsBlockStart(above.Code) && above.Indent < indent)
                {
                    before = start - 1;
                    newIndent = above.Indent;
                }
                else if (EventNewClass.IsDiffItemE(above.Code) && start >= 2)
                {
                    EventBase previous = allListHard[start - 2].EventBase;
                    if (IsBlockStart(previous.Code))
                    {
                        before = start - 2;
                        newIndent = previous.Indent;
                    }
                    else if (previous.Code == EventID.NULL)
                    {
                        before = start - 2;
                        newIndent = previous.Indent;
                    }
                }
            }
            else
            {
                if (end + 1 >= allListHard.Count)
                {
                    return;
                }
                EventBase below = allListHard[end + 1].EventBase;
                if (below.Indent == indent && !IsStructural(below))
                {
                    before = GetUnitEnd(end + 1) + 1;
                }
                else if (below.Code == EventID.NULL && end + 2 < allListHard.Count)
                {
                    EventBase next = allListHard[end + 2].EventBase;
                    if (EventNewClass.IsDiffItemE(next.Code))
                    {
                        before = end + 3;
                        newIndent = next.Indent + 1;
                    }
                    else if (IsBlockEnd(next.Code))
                    {
                        before = end + 3;
                        newIndent = next.Indent;
                    }
                }
            }
            if (before < 0)
            {
                return;
            }
            List<EventBase> snapshot = Snapshot();
            int count = end - start + 1;
            List<HardItem> unit = allListHard.GetRange(start, count);
            allListHard.RemoveRange(start, count);
            int at = before > end ? before - count : before;
            foreach (HardItem item in unit)
            {
                item.EventBase.Indent += newIndent - indent;
            }
            allListHard.InsertRange(at, unit);
            Changed(snapshot, start);
            SelectItems(at, allListHard[at]);
            ScrollToSelect(at);
        }

        #endregion

        #region 复制、删除

        private void Command_Selected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetSelectedUnits().Count > 0;
            e.Handled = true;
        }

        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<EventBase> events = new List<EventBase>();
            foreach (int[] unit in GetSelectedUnits())
            {
                for (int i = unit[0]; i <= unit[1]; i++)
                {
                    if (!EventNewClass.IsNotSave(allListHard[i].EventBase.Code))
                    {
                        events.Add(allListHard[i].EventBase);
                    }
                }
            }
            Clipboard.SetData(ClipboardFormat, (List<EventBase>)CommonClass.DeepCopy(events));
        }

        private void Command_Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Command_Copy_Executed(sender, e);
            Command_Delete_Executed(sender, e);
        }

        private void Command_Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            int index = GetSelectIndex();
            e.CanExecute = index >= 0 && Clipboard.ContainsData(ClipboardFormat) && !EventNewClass.IsNotSelectAdd(allListHard[index].EventBase.Code);
            e.Handled = true;
        }

        /// <summary>
        /// Adds the copied events before the selected row, at its indent.
        /// </summary>
        private void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int index = GetSelectIndex();
            List<EventBase> events = Clipboard.GetData(ClipboardFormat) as List<EventBase>;
            if (index < 0 || events == null || events.Count == 0)
            {
                return;
            }
            List<EventBase> before = Snapshot();
            EventBase target = allListHard[index].EventBase;
            int delta = target.Indent - events[0].Indent;
            foreach (EventBase item in events)
            {
                item.Indent += delta;
                item.FoldIndent = target.FoldIndent;
                item.IsFold = target.IsFold;
            }
            List<HardItem> rows = EventNewClass.GetHardList(events, false).ToList();
            allListHard.InsertRange(index, rows);
            Changed(before, index);
            SetSelectIndex(index + rows.Count);
        }

        public void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<int[]> units = GetSelectedUnits();
            if (units.Count == 0)
            {
                return;
            }
            List<EventBase> before = Snapshot();
            int first = units[0][0];
            for (int k = units.Count - 1; k >= 0; k--)
            {
                allListHard.RemoveRange(units[k][0], units[k][1] - units[k][0] + 1);
            }
            Changed(before, first);
            SetSelectIndex(first);
        }

        /// <summary>
        /// The selected rows that can be moved, copied or deleted, each as its first and last
        /// row: a head with its block, a text or comment with its continued lines, one event.
        /// Add rows, choices, elses and ends do not count on their own.
        /// </summary>
        private List<int[]> GetSelectedUnits()
        {
            List<int[]> units = new List<int[]>();
            int covered = -1;
            for (int i = 0; i < allListHard.Count; i++)
            {
                if (i <= covered || !listHard.SelectedItems.Contains(allListHard[i]) || IsStructural(allListHard[i].EventBase))
                {
                    continue;
                }
                covered = GetUnitEnd(i);
                units.Add(new[] { i, covered });
            }
            return units;
        }

        #endregion

        #region 内部

        /// <summary>
        /// Shows the rows again, keeps the scene's events (Tag) as the rows are.
        /// </summary>
        private void RefreshList()
        {
            bool was = isSelecting;
            isSelecting = true;
            List<object> selected = listHard.SelectedItems.Cast<object>().ToList();
            if (listHard.ItemsSource != allListHard)
            {
                listHard.ItemsSource = allListHard;
            }
            else
            {
                listHard.Items.Refresh();
            }
            foreach (object item in selected)
            {
                if (allListHard.Contains(item as HardItem) && !listHard.SelectedItems.Contains(item))
                {
                    listHard.SelectedItems.Add(item);
                }
            }
            isSelecting = was;
            List<EventBase> tag = Tag as List<EventBase>;
            List<EventBase> events = GetAllEventList();
            if (tag != null && (tag.Count != events.Count || tag.Where((e, i) => !ReferenceEquals(e, events[i])).Any()))
            {
                tag.Clear();
                tag.AddRange(events);
            }
        }

        private List<EventBase> Snapshot()
        {
            return (List<EventBase>)CommonClass.DeepCopy(GetAllEventList());
        }

        /// <summary>
        /// After a change of the rows: they are shown again, the project is marked as changed,
        /// the change is recorded for undo (from the events before and the selected row before)
        /// and given to the story tree.
        /// </summary>
        private void Changed(List<EventBase> before, int oldIndex)
        {
            RefreshList();
            ProjectClass.SetUnSaveText();
            if (IsHighEventList)
            {
                GlobalTempVar.allListHard = allListHard;
                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), before, Snapshot(), RecordType.UpdateEvent, oldIndex, GetSelectIndex()));
            }
            UpdateStoryTreeData?.Invoke(GetAllEventList());
        }

        /// <summary>
        /// Places a row by its indent, hides it while it is folded, colours it by its kind and
        /// shows its kind before its text.
        /// </summary>
        private void ListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem container = sender as ListBoxItem;
            HardItem item = container == null ? null : container.DataContext as HardItem;
            if (item == null || item.EventBase == null)
            {
                return;
            }
            EventBase eventBase = item.EventBase;
            container.Padding = new Thickness(4 + eventBase.Indent * 20, 1, 4, 1);
            container.Visibility = eventBase.FoldIndent > 0 ? Visibility.Collapsed : Visibility.Visible;
            EventNewClass.itemMsg msg = EventNewClass.GetEventIteMsg(eventBase.Code);
            if (msg != null)
            {
                container.Foreground = new SolidColorBrush(Color.FromArgb(msg.Color.A, msg.Color.R, msg.Color.G, msg.Color.B));
            }
            if (eventBase.Code != EventID.NULL && eventBase.Code != EventID.Black && msg != null)
            {
                container.ToolTip = msg.Message + item.DescriptionContent;
            }
            if (IsFoldable(eventBase.Code) && eventBase.IsFold > 0)
            {
                container.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// The last row of what the row at index brings with it: a head its block's end, a text
        /// or comment its continued lines.
        /// </summary>
        private int GetUnitEnd(int index)
        {
            EventBase head = allListHard[index].EventBase;
            if (IsBlockStart(head.Code))
            {
                for (int i = index + 1; i < allListHard.Count; i++)
                {
                    EventBase e = allListHard[i].EventBase;
                    if (e.Indent == head.Indent && IsBlockEnd(e.Code))
                    {
                        return i;
                    }
                    if (e.Indent < head.Indent)
                    {
                        return i - 1;
                    }
                }
                return allListHard.Count - 1;
            }
            int end = index;
            while (end + 1 < allListHard.Count && allListHard[end + 1].EventBase.Code == EventID.Black)
            {
                end++;
            }
            return end;
        }

        /// <summary>
        /// The first row of what the row at index belongs to: a block's head for its end, the
        /// text for its continued lines.
        /// </summary>
        private int GetUnitStart(int index)
        {
            EventBase row = allListHard[index].EventBase;
            if (IsBlockEnd(row.Code))
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    EventBase e = allListHard[i].EventBase;
                    if (e.Indent == row.Indent && IsBlockStart(e.Code))
                    {
                        return i;
                    }
                }
                return index;
            }
            int start = index;
            while (start > 0 && allListHard[start].EventBase.Code == EventID.Black)
            {
                start--;
            }
            return start;
        }

        /// <summary>
        /// Rows that only give a block its shape: add rows, continued lines, choices, elses,
        /// ends.
        /// </summary>
        private static bool IsStructural(EventBase eventBase)
        {
            return eventBase.Code == EventID.NULL || eventBase.Code == EventID.Black || EventNewClass.IsDiffItemE(eventBase.Code) || IsBlockEnd(eventBase.Code);
        }

        private static bool IsBlockStart(EventID code)
        {
            return EventNewClass.IsDiffStart(code) || code == EventID.LoopStart;
        }

        private static bool IsBlockEnd(EventID code)
        {
            return EventNewClass.IsDiffEnd(code) || code == EventID.LoopEnd;
        }

        private static bool IsFoldable(EventID code)
        {
            return IsBlockStart(code);
        }

        #endregion
    }
}

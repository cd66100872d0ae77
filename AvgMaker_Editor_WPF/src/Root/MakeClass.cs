/*
 * Keeps an undo and redo history for edits to a tree of map nodes and their event lists, all held
 * in static state. Init creates the record dictionaries, then InitInitialMap stores a clone of the
 * tree as a snapshot that every later lookup searches. Each AddRecord call compares the snapshot
 * with the live selected node, stores the values the step replaces under the step's number, and
 * brings the snapshot up to date. Undo moves the Index cursor back one step and reverses that step
 * on the snapshot, while Redo replays the step at the cursor and moves it forward. Recording after
 * an undo drops the steps that could have been redone, and once the kept range exceeds 21 steps
 * the oldest is dropped.
 */
namespace AvgMaker_Editor_WPF.Root
{
    public class MakeClass
    {
        /// <summary>
        /// Cursor into the history. Steps with keys below Index are applied to the snapshot, Undo
        /// reverses step Index - 1, and Redo replays step Index. Keys from Index to Order - 1 are
        /// undone steps that Redo can still replay.
        /// </summary>
        private static int Index { get; set; }

        /// <summary>
        /// Key the next recorded step is stored under, one past the newest step. Index equals Order
        /// when nothing is left to redo.
        /// </summary>
        private static int Order { get; set; }

        /// <summary>
        /// Key of the oldest step still kept after trimming. It starts at 0 and only grows.
        /// </summary>
        private static int StartOrder { get; set; }

        /// <summary>
        /// Per event step, the events involved: the snapshot's prior events for an update, clones
        /// of the added events for an add, or the caller's deleted events for a delete. Entries
        /// pair by position with the list in EventListIndexes under the same key.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase>> EventList { get; set; }

        /// <summary>
        /// Per map node add or delete, a deep copy of that node, used to rebuild it or to find its
        /// ID and ParentId again on Undo and Redo.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, MELSAREL.AvgMaker.DataStructure.MapNode> SingleMap { get; set; }

        /// <summary>
        /// Collects the ID list passed to each InitInitialMap call.
        /// </summary>
        private static System.Collections.Generic.List<System.Collections.Generic.List<int>> AllMapIDList { get; set; }

        /// <summary>
        /// Per event step, the BaseList positions the step changed, in the order the caller gave
        /// them.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, System.Collections.Generic.List<int>> EventListIndexes { get; set; }

        /// <summary>
        /// For a rename step, the name the step replaced. MapParentID and MapModeIsHard below hold
        /// the replaced parent ID and mode in the same way, and Undo and Redo swap each with the
        /// snapshot's current value.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, string> MapName { get; set; }

        private static System.Collections.Generic.IDictionary<int, int> MapParentID { get; set; }

        private static System.Collections.Generic.IDictionary<int, bool> MapModeIsHard { get; set; }

        /// <summary>
        /// Per step, whether it added, deleted or updated. ChangeData switches on this first.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, OperateType> OperateTypeRecord { get; set; }

        /// <summary>
        /// Per step, whether it touched a node's event list or a map node. This decides which of
        /// the other dictionaries hold the step's data.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, ObjectType> ObjectTypeRecord { get; set; }

        /// <summary>
        /// For a map node update, which property the step changed.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, MapOperateType> MapOperateTypeRecord { get; set; }

        /// <summary>
        /// For a reorder step, the source and destination positions given to AddRecord, as a
        /// two-element list.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, System.Collections.Generic.List<int>> MapChangeOrderRecord { get; set; }

        /// <summary>
        /// Per step, the selectedIndex argument of AddRecord.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, int> EventSelectedIndex { get; set; }

        /// <summary>
        /// Per step, the ID of the map node it targets. ChangeData finds the node in the snapshot
        /// by this ID.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, int> MapSelectedID { get; set; }

        /// <summary>
        /// For adding or deleting a map node, its position among its parent's children, so that
        /// Undo and Redo can put it back at the same place.
        /// </summary>
        private static System.Collections.Generic.IDictionary<int, int> MapChangedOrder { get; set; }

        /// <summary>
        /// Snapshot tree cloned from the live tree. AddRecord updates it with each step, and
        /// ChangeData works only on nodes found in this tree.
        /// </summary>
        private static MELSAREL.AvgMaker.DataStructure.MapNode InitialMapNode { get; set; }

        /// <summary>
        /// Search state shared by the recursive calls of GetMapNodeByMapID: the node found, and
        /// below it whether the search has ended.
        /// </summary>
        private static MELSAREL.AvgMaker.DataStructure.MapNode resultMapNode { get; set; }

        private static bool stop { get; set; }

        /// <summary>
        /// Creates empty record dictionaries. This must run before InitInitialMap and AddRecord,
        /// which add to them. Index, Order and StartOrder are not reset here, so later steps are
        /// numbered on from their current values.
        /// </summary>
        public static void Init()
        {
            EventList = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase>>();
            SingleMap = new System.Collections.Generic.Dictionary<int, MELSAREL.AvgMaker.DataStructure.MapNode>();
            AllMapIDList = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
            MapName = new System.Collections.Generic.Dictionary<int, string>();
            MapModeIsHard = new System.Collections.Generic.Dictionary<int, bool>();
            MapParentID = new System.Collections.Generic.Dictionary<int, int>();
            OperateTypeRecord = new System.Collections.Generic.Dictionary<int, OperateType>();
            ObjectTypeRecord = new System.Collections.Generic.Dictionary<int, ObjectType>();
            MapOperateTypeRecord = new System.Collections.Generic.Dictionary<int, MapOperateType>();
            MapChangeOrderRecord = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
            EventSelectedIndex = new System.Collections.Generic.Dictionary<int, int>();
            MapSelectedID = new System.Collections.Generic.Dictionary<int, int>();
            MapChangedOrder = new System.Collections.Generic.Dictionary<int, int>();
            EventListIndexes = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
        }

        /// <summary>
        /// Stores a clone of mapNode as the snapshot and adds allMapID to AllMapIDList. It must
        /// follow Init, because AllMapIDList is null before that. If Clone returns something other
        /// than a MapNode, the as cast leaves the snapshot null.
        /// </summary>
        public static void InitInitialMap(MELSAREL.AvgMaker.DataStructure.MapNode mapNode, System.Collections.Generic.List<int> allMapID, int selectedMapID)
        {
            InitialMapNode = mapNode.Clone() as MELSAREL.AvgMaker.DataStructure.MapNode;
            AllMapIDList.Add(allMapID);
        }

        /// <summary>
        /// Depth-first search for the node whose Id equals MapID, returning null when no node
        /// matches. Each child's Id is tested before the search goes into it, so the Id test at the
        /// top only matches the node first passed in. Example: root 1 has children 2 and 3, and 2
        /// has child 4. A search for 4 recurses into 2, finds 4 among its children and sets stop,
        /// so the following call for 3 returns the cached 4.
        /// </summary>
        private static MELSAREL.AvgMaker.DataStructure.MapNode GetMapNodeByMapID(MELSAREL.AvgMaker.DataStructure.MapNode mapNode, int MapID)
        {
            // Once a match is found among a node's children, stop is set. From then on the
            // remaining recursive calls return the cached resultMapNode without searching. Every
            // lookup starts at the snapshot's root, where stop is reset.
            if (mapNode == InitialMapNode)
            {
                stop = false;
            }

            if (stop)
            {
                return resultMapNode;
            }

            if (mapNode == null)
            {
                return null;
            }

            if (mapNode.Id == MapID)
            {
                return mapNode;
            }
            else
            {
                MELSAREL.AvgMaker.DataStructure.MapNode result = null;

                for (int i = 0; i < mapNode.ChildNodes.Count; i++)
                {
                    if (mapNode.ChildNodes[i].Id == MapID)
                    {
                        result = mapNode.ChildNodes[i];
                        resultMapNode = result;
                        stop = true;
                        break;
                    }

                    // Each later child's call overwrites result. Without the stop flag, a null
                    // from a later sibling's subtree would replace a match found in an earlier
                    // one.
                    result = GetMapNodeByMapID(mapNode.ChildNodes[i], MapID);
                }

                return result;
            }
        }

        /// <summary>
        /// Counts the nodes below mapNode, not counting mapNode itself: each child adds one plus
        /// the count of its own subtree. Example: a root with children A and B, where A has one
        /// child, gives (1 + 1) + (1 + 0) = 3. A node with no children gives 0.
        /// </summary>
        private static int GetTreeCount(MELSAREL.AvgMaker.DataStructure.MapNode mapNode)
        {
            int result = 0;
            for (int i = 0; i < mapNode.ChildNodes.Count; i++)
            {
                if (mapNode.ChildNodes.Count == 0)
                {
                    result += 1;
                }
                else
                {
                    result = result + 1 + GetTreeCount(mapNode.ChildNodes[i]);
                }
            }

            return result;
        }

        private static System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> GetChangedEventList(System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> treeList, System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> recordList, int selectedIndex)
        {
            return null;
        }

        /// <summary>
        /// Returns the node's position among its parent's children in the snapshot. It gives 0 when
        /// the node is not found, the same result as for a first child, and -1 when the parent is
        /// not found or does not list the node.
        /// </summary>
        private static int GetOrderInChildByMapID(int mapID)
        {
            MELSAREL.AvgMaker.DataStructure.MapNode mapNode = GetMapNodeByMapID(InitialMapNode, mapID);
            if (mapNode != null)
            {
                return GetChildOrder(mapNode.ParentId, mapNode.Id);
            }

            return 0;
        }

        /// <summary>
        /// Scans the parent's ChildNodes in order and returns the first index whose Id equals
        /// childMapID, or -1 when the parent or the child is missing. Example: children with IDs 5,
        /// 7 and 9 and childMapID 7 give 1.
        /// </summary>
        private static int GetChildOrder(int parentMapID, int childMapID)
        {
            MELSAREL.AvgMaker.DataStructure.MapNode mapNode = GetMapNodeByMapID(InitialMapNode, parentMapID);
            int Result = (-1);

            if (mapNode == null)
            {
                return Result;
            }

            for (int i = 0; i < mapNode.ChildNodes.Count; i++)
            {
                if (mapNode.ChildNodes[i].Id == childMapID)
                {
                    Result = i;
                    break;
                }
            }

            return Result;
        }

        public static MELSAREL.AvgMaker.DataStructure.EventBase GetChangedEvent()
        {
            return null;
        }

        /// <summary>
        /// Records one edit as step number Order and applies it to the snapshot. The live node
        /// comes from the story control's selected node and must already show the edit, because its
        /// values are read as the new state while the snapshot still holds the old one.
        /// changedEventIndex lists BaseList positions for event steps, and sourceIndex and
        /// destIndex are used only for reorders. In each case that stores a step, Order and Index
        /// both move forward by one.
        /// </summary>
        public static void AddRecord(int mapNodeID, System.Collections.Generic.List<int> changedEventIndex, System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> deletedEventList, int selectedIndex, OperateType operateType, ObjectType objectType, MapOperateType mapOperateType = MapOperateType.None, int sourceIndex = 0, int destIndex = 0)
        {
            // After one or more Undo calls, Index is below Order. The undone steps at keys Index
            // to Order - 1 are dropped, so they can no longer be redone and the Dictionary.Add
            // calls below do not throw on a key already in use. Example: five steps recorded and
            // two undone give Index 3 and Order 5. Keys 3 and 4 are removed and Order becomes 3.
            if (Index < Order)
            {
                for (int i = Index; i < Order; i++)
                {
                    EventList.Remove(i);
                    SingleMap.Remove(i);
                    MapName.Remove(i);
                    MapModeIsHard.Remove(i);
                    MapParentID.Remove(i);
                    OperateTypeRecord.Remove(i);
                    ObjectTypeRecord.Remove(i);
                    MapOperateTypeRecord.Remove(i);
                    MapSelectedID.Remove(i);
                    EventListIndexes.Remove(i);
                    EventSelectedIndex.Remove(i);
                    MapChangeOrderRecord.Remove(i);
                    MapChangedOrder.Remove(i);
                }

                Order = Index;
            }

            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> changedEvent = new System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase>();
            MELSAREL.AvgMaker.DataStructure.MapNode clonedMapNode = GetMapNodeByMapID(InitialMapNode, mapNodeID);

            // If the target node is not in the snapshot, nothing is recorded and the counters stay
            // as they are. The redo steps have already been removed by this point.
            if (clonedMapNode == null)
            {
                return;
            }

            MELSAREL.AvgMaker.DataStructure.MapNode mapNode = TempVar.MainForm.storyControl.GetSelectedMapNode();
            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> oriEvents = clonedMapNode.BaseList;
            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> curEvents = mapNode.BaseList;
            // Written before the switch; the redo tail cut above removes it with the other records.
            EventSelectedIndex.Add(Order, selectedIndex);

            switch (operateType)
            {
                case OperateType.Update:
                    // Written before Order++, so these entries share the step's key with its
                    // other records, as Del's do.
                    OperateTypeRecord.Add(Order, OperateType.Update);
                    MapSelectedID.Add(Order, mapNodeID);
                    switch (objectType)
                    {
                        case ObjectType.EventList:
                            // The caller's index list is stored as a reference, not a copy, so a
                            // later change to that list also changes this step.
                            EventListIndexes.Add(Order, changedEventIndex);
                            for (int i = 0; i < changedEventIndex.Count; i++)
                            {
                                // The record keeps the snapshot's events from before the step, and
                                // the snapshot gets clones of the live ones. Undo and Redo swap
                                // the two.
                                changedEvent.Add(oriEvents[changedEventIndex[i]]);
                                clonedMapNode.BaseList[changedEventIndex[i]] = (MELSAREL.AvgMaker.DataStructure.EventBase)((curEvents[changedEventIndex[i]]).Clone());
                            }

                            EventList.Add(Order, changedEvent);
                            ObjectTypeRecord.Add(Order, ObjectType.EventList);
                            Order++;
                            Index++;
                            break;
                        case ObjectType.MapNode:
                            switch (mapOperateType)
                            {
                                case MapOperateType.ChangeMode:
                                    // Each map property update stores the snapshot's old value
                                    // first and then copies the live value into the snapshot, so
                                    // the record holds what Undo must restore.
                                    MapModeIsHard.Add(Order, clonedMapNode.IsHard);
                                    ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                                    MapOperateTypeRecord.Add(Order, mapOperateType);
                                    clonedMapNode.IsHard = mapNode.IsHard;
                                    Order++;
                                    Index++;
                                    break;
                                case MapOperateType.ChangeName:
                                    MapName.Add(Order, clonedMapNode.Text);
                                    ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                                    MapOperateTypeRecord.Add(Order, mapOperateType);
                                    clonedMapNode.Text = mapNode.Text;
                                    Order++;
                                    Index++;
                                    break;
                                case MapOperateType.ChangeParent:
                                    MapParentID.Add(Order, clonedMapNode.ParentId);
                                    ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                                    MapOperateTypeRecord.Add(Order, mapOperateType);
                                    clonedMapNode.ParentId = mapNode.ParentId;
                                    Order++;
                                    Index++;
                                    break;
                                case MapOperateType.ChangeOrder:
                                    // Finds the parent by the node's ParentId, inserts a deep copy
                                    // at destIndex and then removes the original, so destIndex
                                    // counts the original as still present. Example: with children
                                    // A, B and C, moving A to 2 gives A, B, A', C after the insert
                                    // and B, A', C once A is removed. The snapshot then holds the
                                    // copy in place of the earlier node object.
                                    MELSAREL.AvgMaker.DataStructure.MapNode changeOrderMapNode = GetMapNodeByMapID(InitialMapNode, clonedMapNode.ParentId);

                                    changeOrderMapNode.ChildNodes.Insert(destIndex, (MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(clonedMapNode));
                                    changeOrderMapNode.ChildNodes.Remove(clonedMapNode);
                                    ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                                    MapOperateTypeRecord.Add(Order, mapOperateType);
                                    MapChangeOrderRecord.Add(Order, new System.Collections.Generic.List<int>() { sourceIndex, destIndex });
                                    Order++;
                                    Index++;
                                    break;
                            }

                            break;
                    }

                    break;
                case OperateType.Add:
                    OperateTypeRecord.Add(Order, OperateType.Add);
                    MapSelectedID.Add(Order, mapNodeID);
                    switch (objectType)
                    {
                        case ObjectType.EventList:
                            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> addedEvent = new System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase>();
                            // Positions are applied in list order and read from the live list
                            // after the add, so each insert lands at the position the event now
                            // has. Example: events added at 2 and 3 are inserted at 2 and then at
                            // 3, giving the live list's order.
                            for (int i = 0; i < changedEventIndex.Count; i++)
                            {
                                addedEvent.Add((MELSAREL.AvgMaker.DataStructure.EventBase)curEvents[changedEventIndex[i]].Clone());
                                clonedMapNode.BaseList.Insert(changedEventIndex[i], (MELSAREL.AvgMaker.DataStructure.EventBase)curEvents[changedEventIndex[i]].Clone());
                            }

                            EventListIndexes.Add(Order, changedEventIndex);
                            EventList.Add(Order, addedEvent);
                            ObjectTypeRecord.Add(Order, ObjectType.EventList);
                            Order++;
                            Index++;
                            break;
                        case ObjectType.MapNode:
                            // The node to record comes from EventNewClass by the live node's
                            // ParentId. The snapshot node with that same ID receives a deep copy
                            // of it.
                            MELSAREL.AvgMaker.DataStructure.MapNode addedMapNode = EventNewClass.GetMapNodeByMapID(mapNode.ParentId);
                            MELSAREL.AvgMaker.DataStructure.MapNode parentMapNode = GetMapNodeByMapID(InitialMapNode, mapNode.ParentId);
                            if (parentMapNode != null)
                            {
                                // The position stored is the child count before the append, which
                                // is the index the copy gets. Example: a parent with three
                                // children stores 3. If the parent is not in the snapshot, no
                                // position is stored and nothing is appended, but the step is
                                // still recorded.
                                MapChangedOrder.Add(Order, parentMapNode.ChildNodes.Count);
                                parentMapNode.ChildNodes.Add((MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(addedMapNode));
                            }

                            ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                            // A second deep copy stays in the record apart from the one placed in
                            // the tree, so Redo can insert fresh copies from it.
                            SingleMap.Add(Order, (MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(addedMapNode));
                            Order++;
                            Index++;
                            break;
                    }

                    break;
                case OperateType.Del:
                    switch (objectType)
                    {
                        case ObjectType.EventList:
                            // The caller supplies the deleted events, because they are already
                            // gone from the live list. The list is stored as given, without a
                            // copy, with the positions they had; the snapshot drops them too,
                            // from the last position to the first.
                            EventList.Add(Order, deletedEventList);
                            EventListIndexes.Add(Order, changedEventIndex);
                            for (int i = changedEventIndex.Count - 1; i >= 0; i--)
                            {
                                clonedMapNode.BaseList.RemoveAt(changedEventIndex[i]);
                            }

                            ObjectTypeRecord.Add(Order, ObjectType.EventList);
                            break;
                        case ObjectType.MapNode:
                            // The parent must be present in the snapshot, because the result of
                            // the lookup is used without a null check. Its place among the
                            // parent's children is kept for Undo.
                            MapChangedOrder.Add(Order, GetChildOrder(clonedMapNode.ParentId, clonedMapNode.Id));
                            GetMapNodeByMapID(InitialMapNode, clonedMapNode.ParentId).ChildNodes.Remove(clonedMapNode);
                            ObjectTypeRecord.Add(Order, ObjectType.MapNode);
                            // Undo reinserts a copy of this record at the position stored above.
                            SingleMap.Add(Order, (MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(clonedMapNode));
                            break;
                    }

                    OperateTypeRecord.Add(Order, OperateType.Del);
                    MapSelectedID.Add(Order, mapNodeID);
                    Order++;
                    Index++;
                    break;
            }

            // Trims the history. When the kept range from StartOrder to Order exceeds 21 steps,
            // the entries at StartOrder in the dictionaries below are removed and StartOrder moves
            // up one. Example: with StartOrder 0, the 22nd step makes Order 22, and since 22 > 21,
            // key 0 goes and StartOrder becomes 1.
            if (Order - StartOrder > 20 + 1)
            {
                EventList.Remove(StartOrder);
                SingleMap.Remove(StartOrder);
                EventListIndexes.Remove(StartOrder);
                MapOperateTypeRecord.Remove(StartOrder);
                ObjectTypeRecord.Remove(StartOrder);
                OperateTypeRecord.Remove(StartOrder);
                MapModeIsHard.Remove(StartOrder);
                MapParentID.Remove(StartOrder);
                MapName.Remove(StartOrder);
                StartOrder++;
            }
        }

        /// <summary>
        /// Applies the step at Index to the snapshot. reform true replays the step for Redo. reform
        /// false reverses it for Undo: recorded adds are removed and recorded deletes are
        /// reinserted. An update swaps the recorded values with the snapshot's, so the record
        /// holds the values to put back by the next Undo or Redo of the step.
        /// </summary>
        private static void ChangeData(bool reform)
        {
            if (reform)
            {
                // Target node of the step. If it is no longer in the snapshot, the step is skipped
                // and Redo still moves the cursor on.
                MELSAREL.AvgMaker.DataStructure.MapNode mapNode = GetMapNodeByMapID(InitialMapNode, MapSelectedID[Index]);
                if (mapNode == null)
                {
                    return;
                }

                // Only event steps record positions.
                System.Collections.Generic.List<int> list = ObjectTypeRecord[Index] == ObjectType.EventList ? EventListIndexes[Index] : null;
                switch (OperateTypeRecord[Index])
                {
                    case OperateType.Add:
                        switch (ObjectTypeRecord[Index])
                        {
                            case ObjectType.EventList:
                                // Recorded events are inserted in their stored order, each as a
                                // deep copy, so the record keeps its own events and the step can
                                // be replayed again after another Undo.
                                for (int i = 0; i < list.Count; i++)
                                {
                                    mapNode.BaseList.Insert(list[i], (MELSAREL.AvgMaker.DataStructure.EventBase)ProjectClass.DeepCopy(EventList[Index][i]));
                                }

                                break;
                            case ObjectType.MapNode:
                                // The node goes back at the position stored when it was first
                                // added, under the snapshot node with its ParentId. That parent
                                // must be present in the snapshot.
                                GetMapNodeByMapID(InitialMapNode, SingleMap[Index].ParentId).ChildNodes.Insert((MapChangedOrder[Index]), (MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(SingleMap[Index]));
                                break;
                        }

                        break;
                    case OperateType.Del:
                        switch (ObjectTypeRecord[Index])
                        {
                            case ObjectType.EventList:
                                // Positions are removed from the last to the first, as when the
                                // step was recorded. Example: positions 1 and 4 remove index 4
                                // first and then 1, so the first removal does not shift the
                                // second.
                                for (int i = 0; i < list.Count; i++)
                                {
                                    mapNode.BaseList.RemoveAt((list[((list.Count - 1) - i)]));
                                }
                                break;
                            case ObjectType.MapNode:
                                MELSAREL.AvgMaker.DataStructure.MapNode changeOrderMapNode = GetMapNodeByMapID(InitialMapNode, SingleMap[Index].ParentId);
                                if (changeOrderMapNode != null)
                                {
                                    // The node is found again by its Id, because the tree holds a
                                    // separate deep copy, not the object kept in SingleMap.
                                    changeOrderMapNode.ChildNodes.Remove(GetMapNodeByMapID(InitialMapNode, SingleMap[Index].Id));
                                }
                                break;
                        }

                        break;
                    case OperateType.Update:
                        // Example of the update swap: a rename from A to B leaves A in the record
                        // and B in the snapshot. Undo turns that into A in the snapshot and B in
                        // the record, and Redo swaps them back.
                        int curID = MapSelectedID[Index];
                        MELSAREL.AvgMaker.DataStructure.MapNode curMapNode = GetMapNodeByMapID(InitialMapNode, curID);
                        switch (ObjectTypeRecord[Index])
                        {
                            case ObjectType.EventList:
                                System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> eventList = EventList[Index];
                                System.Collections.Generic.List<int> indexes = EventListIndexes[Index];
                                for (int i = 0; i < indexes.Count; i++)
                                {
                                    if (curMapNode != null)
                                    {
                                        MELSAREL.AvgMaker.DataStructure.EventBase shown = curMapNode.BaseList[indexes[i]];
                                        curMapNode.BaseList[indexes[i]] = (MELSAREL.AvgMaker.DataStructure.EventBase)ProjectClass.DeepCopy(eventList[i]);
                                        // The event taken out of the snapshot goes into the record
                                        // without a copy.
                                        eventList[i] = shown;
                                    }
                                }

                                break;
                            case ObjectType.MapNode:
                                switch (MapOperateTypeRecord[Index])
                                {
                                    case MapOperateType.ChangeMode:
                                        if (curMapNode != null)
                                        {
                                            bool isHard = curMapNode.IsHard;
                                            curMapNode.IsHard = MapModeIsHard[Index];
                                            MapModeIsHard[Index] = isHard;
                                        }
                                        break;
                                    case MapOperateType.ChangeName:
                                        if (curMapNode != null)
                                        {
                                            string text = curMapNode.Text;
                                            curMapNode.Text = MapName[Index];
                                            MapName[Index] = text;
                                        }
                                        break;
                                    case MapOperateType.ChangeOrder:
                                        System.Collections.Generic.List<int> list1 = MapChangeOrderRecord[Index];
                                        ChangeOrder();
                                        break;
                                    case MapOperateType.ChangeParent:
                                        if (curMapNode != null)
                                        {
                                            int parentId = curMapNode.ParentId;
                                            curMapNode.ParentId = MapParentID[Index];
                                            MapParentID[Index] = parentId;
                                        }

                                        break;
                                }

                                break;
                        }

                        break;
                }

                return;
            }

            // Undo path. Index already points at the step being reversed.
            switch (OperateTypeRecord[Index])
            {
                case OperateType.Add:
                    switch (ObjectTypeRecord[Index])
                    {
                        case ObjectType.EventList:
                            // An added event step is reversed by removing its positions from the
                            // last to the first. The target node must be in the snapshot here.
                            MELSAREL.AvgMaker.DataStructure.MapNode mapNode = GetMapNodeByMapID(InitialMapNode, MapSelectedID[Index]);
                            System.Collections.Generic.List<int> list = EventListIndexes[Index];
                            for (int i = 0; i < list.Count; i++)
                            {
                                mapNode.BaseList.RemoveAt((list[(list.Count - 1) - i]));
                            }

                            break;
                        case ObjectType.MapNode:
                            // An added map node is removed by finding the snapshot node with the
                            // recorded Id under the snapshot node with the recorded ParentId.
                            GetMapNodeByMapID(InitialMapNode, SingleMap[Index].ParentId).ChildNodes.Remove(GetMapNodeByMapID(InitialMapNode, SingleMap[Index].Id));
                            break;
                    }

                    break;
                case OperateType.Del:
                    switch (ObjectTypeRecord[Index])
                    {
                        case ObjectType.EventList:
                            MELSAREL.AvgMaker.DataStructure.MapNode mapNode = GetMapNodeByMapID(InitialMapNode, MapSelectedID[Index]);
                            System.Collections.Generic.List<int> list = EventListIndexes[Index];
                            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> eventList = EventList[Index];
                            for (int i = 0; i < list.Count; i++)
                            {
                                // Deleted events are reinserted in ascending position order
                                // without a copy, so after Undo the snapshot and the record hold
                                // the same event objects.
                                mapNode.BaseList.Insert(list[i], eventList[i]);
                            }

                            break;
                        case ObjectType.MapNode:
                            MELSAREL.AvgMaker.DataStructure.MapNode singleMapNode = SingleMap[Index];
                            MELSAREL.AvgMaker.DataStructure.MapNode changeOrderMapNode = GetMapNodeByMapID(InitialMapNode, singleMapNode.ParentId);
                            if (changeOrderMapNode != null)
                            {

                                // The deleted node goes back as a deep copy at the child position
                                // stored when it was deleted. When its parent is missing, nothing
                                // is inserted.
                                changeOrderMapNode.ChildNodes.Insert(MapChangedOrder[Index], (MELSAREL.AvgMaker.DataStructure.MapNode)ProjectClass.DeepCopy(singleMapNode));

                            }
                            break;
                    }

                    break;
                case OperateType.Update:
                    int curID = MapSelectedID[Index];
                    MELSAREL.AvgMaker.DataStructure.MapNode curMapNode = GetMapNodeByMapID(InitialMapNode, curID);

                    // On this path a missing target node ends the Undo of an update before any
                    // swap is made.
                    if (curMapNode == null)
                    {
                        return;
                    }

                    switch (ObjectTypeRecord[Index])
                    {
                        case ObjectType.EventList:
                            System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> eventList1 = EventList[Index];
                            System.Collections.Generic.List<int> indexes = EventListIndexes[Index];
                            for (int i = 0; i < indexes.Count; i++)
                            {
                                MELSAREL.AvgMaker.DataStructure.EventBase shown = curMapNode.BaseList[indexes[i]];
                                curMapNode.BaseList[indexes[i]] = (MELSAREL.AvgMaker.DataStructure.EventBase)ProjectClass.DeepCopy(eventList1[i]);
                                eventList1[i] = shown;
                            }

                            break;
                        case ObjectType.MapNode:
                            switch (MapOperateTypeRecord[Index])
                            {
                                case MapOperateType.ChangeMode:
                                    bool isHard = curMapNode.IsHard;
                                    curMapNode.IsHard = MapModeIsHard[Index];
                                    MapModeIsHard[Index] = isHard;
                                    break;
                                case MapOperateType.ChangeName:
                                    string text = curMapNode.Text;
                                    curMapNode.Text = MapName[Index];
                                    MapName[Index] = text;
                                    break;
                                case MapOperateType.ChangeOrder:
                                    System.Collections.Generic.List<int> list1 = MapChangeOrderRecord[Index];
                                    ChangeOrder();
                                    break;
                                case MapOperateType.ChangeParent:
                                    int parentId = curMapNode.ParentId;
                                    curMapNode.ParentId = MapParentID[Index];
                                    MapParentID[Index] = parentId;
                                    break;
                            }
                            break;
                    }

                    break;
            }
        }

        private static void ChangeOrder()
        {

        }

        public static void ClearRecord()
        {
        }

        /// <summary>
        /// Moves the cursor back to the newest applied step and reverses it. That step must still
        /// be recorded, so Index must be above StartOrder; otherwise the dictionary lookups in
        /// ChangeData throw KeyNotFoundException.
        /// </summary>
        public static void Undo()
        {
            Index--;
            ChangeData(false);
        }

        /// <summary>
        /// Replays the step at the cursor and then moves the cursor forward one step, to where
        /// it stood before that step was undone. Index must stay below Order.
        /// </summary>
        public static void Redo()
        {
            ChangeData(true);
            Index++;
        }
    }
}

/*
 * Keeps a bounded, linear undo/redo history of edits to the story map tree. Callers build a
 * RecordItem holding a map id, the before and after values and the kind of edit, and pass it to
 * AddRecord. Undo and Redo then write the old or new value back onto the live tree returned by
 * MainForm.storyControl.GetAllMapNode, and refresh the tree selection or event list. All state is
 * static: RecordMapList holds the records, and Index counts how many of them are currently
 * applied. Records before Index can be undone and records from Index on can be redone, which
 * IsOpenUndo and IsOpenRedo report for enabling the commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using static AvgMaker_Editor_WPF.Root.TempVar;
// ReSharper disable All


namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// Index always stays between 0 and RecordMapList.Count. MaxCount caps the list: the oldest
    /// entry is removed once Count reaches 20, so at most 19 records remain after each AddRecord.
    /// </summary>
    public class MakeClass_New
    {
        //可处理的最大数据条数
        private static int MaxCount = 20;
        //处理下标
        private static int Index;


        //所有处理过的数据集合
        public static List<RecordItem> RecordMapList = new List<RecordItem>();

        /// <summary>
        /// 清空记录 
        /// </summary>
        public static void ClearRecord()
        {
            // Index is reset together with the list so it stays within 0..Count, and both
            // IsOpenUndo and IsOpenRedo then return false.
            Index = 0;
            RecordMapList.Clear();
        }

        /// <summary>
        /// 判断是否可以撤销
        /// </summary>
        /// <returns></returns>
        public static bool IsOpenUndo()
        {
            // Index > 0 means at least one applied record lies before it. For example, with 3
            // records and Index 3, record 2 is the next one undone.
            if (RecordMapList != null && RecordMapList.Count > 0 && Index > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断是否可以恢复
        /// </summary>
        /// <returns></returns>
        public static bool IsOpenRedo()
        {
            // Records at positions Index..Count-1 have been undone and can be reapplied. AddRecord
            // leaves Index equal to Count, so this stays false until an Undo.
            if (RecordMapList != null &&  Index < RecordMapList.Count )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <returns></returns>
        public static void AddRecord(RecordItem recordItem)
        {
            //如果剧本是导入的，不再记录操作，清空记录
            if (GlobalTempVar.ImportText==true)
            {
                // While GlobalTempVar.ImportText is true, each call wipes the whole history and
                // drops the passed record, so nothing before or during an imported script can be
                // undone.
                ClearRecord();
                return;
            }

            // 如果当前下标不是集合中的最后一个，那么删除当前之后的记录
            if (Index < RecordMapList.Count)
            {
                // A new edit after some undos discards the undone tail. With 5 records and Index
                // 3, records 3 and 4 are removed before the add, and Redo can no longer reach
                // them.
                RecordMapList.RemoveRange(Index, RecordMapList.Count - Index);
            }

            //添加记录
            RecordMapList.Add(recordItem);

            //如果集合中的数量已经等于最大记录数量，那么删除最早、最旧的记录  
            if (RecordMapList.Count >= MaxCount)
            {
                // Trimming runs after the add at Count >= 20, so the 20th record pushes out the
                // oldest one and the list settles back at 19 entries.
                RecordMapList.RemoveAt(0);
            }

            //重置下标位置为数据集合的数量 
            Index = RecordMapList.Count;


        }

        /// <summary>
        /// 撤销
        /// </summary>
        public static void Undo()
        {
            if (Index > 0)
            {
                // UndoData reads the record at Index - 1, so it must run before the decrement. It
                // catches its own exceptions, so Index still moves back when restoring fails
                // partway.
                UndoData();

                Index--;
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        public static void Redo()
        {
            if (Index <RecordMapList.Count )
            {
                // RedoData reads the record at Index, so the increment comes after it. An
                // exception thrown inside RedoData propagates out of Redo and leaves Index
                // unchanged.
                RedoData();

                Index++;
            }
        }

        /// <summary>
        /// 撤销数据
        /// </summary>
        public static void UndoData()
        {
            try
            {
                // Bounds are checked again here, so a direct call with Index 0 or past the end
                // yields null and nothing is restored.
                RecordItem recordItem = RecordMapList!=null&& (Index - 1)>=0&& (Index-1)<RecordMapList.Count? RecordMapList[Index - 1]:null;

                if (recordItem != null)
                {
                    TreeClass tc = new TreeClass();
                    MapNode rootNode = TempVar.MainForm.storyControl.GetAllMapNode();
                    // Each branch applies OldContent, whose type depends on RecordType: text for
                    // names, an id readable by Convert.ToInt32 for parents, a List<EventBase> for
                    // events, and a MapNode for deletions.
                    switch (recordItem.RecordType)
                    {
                        //修改地图名称的处理
                        case RecordType.UpdateMapName:
                            MapNode mapNode = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                            if (mapNode != null)
                            {
                                // A null OldContent restores an empty name.
                                mapNode.Text = recordItem.OldContent?.ToString()??"";
                                TempVar.MainForm.storyControl.SetSelectMapNode(mapNode.Id);
                            }
                            break;
                        //修改地图的父地图的处理
                        case RecordType.UpdateMapParent:
                            MapNode map1 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                            if (map1 == null)
                            {
                                return;
                            }
                            // Here OldContent and NewContent are parent ids. For example, moving
                            // map 7 from parent 2 to parent 5 is undone by setting ParentId to 2,
                            // removing 7 from 5's children and adding a copy under 2.
                            map1.ParentId = Convert.ToInt32(recordItem.OldContent);
                            MapNode newParentMap1 = TreeClass.FindNodeByRoot(rootNode, Convert.ToInt32(recordItem.NewContent));
                            if (newParentMap1 != null)
                            {
                                newParentMap1.ChildNodes.Remove(map1);
                                // When the parent the map is leaving has no children left, its
                                // expand toggle is hidden.
                                if (newParentMap1.ChildNodes != null)
                                {
                                    if (newParentMap1.ChildNodes.Count == 0)
                                    {
                                        newParentMap1.ShowToggleButton = System.Windows.Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    newParentMap1.ShowToggleButton = System.Windows.Visibility.Collapsed;
                                }
                            }
                            MapNode oldParentMap1 = TreeClass.FindNodeByRoot(rootNode, Convert.ToInt32(recordItem.OldContent));
                            if (oldParentMap1 != null)
                            {
                                // The old parent receives the DeepCopy result rather than the node
                                // found in the tree, whereas RedoData moves the found node itself.
                                oldParentMap1.ChildNodes.Add((MapNode)BrineLin.CommonClass.DeepCopy(map1));
                            }
                            TempVar.MainForm.storyControl.SetSelectMapNode(map1.Id);
                            break;
                        //修改地图事件的处理
                        case RecordType.UpdateEvent:
                            MapNode map2 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                            if (map2 != null)
                            {
                                // BaseList is assigned the DeepCopy result instead of the list
                                // stored in the record.
                                map2.BaseList = (List<EventBase>)BrineLin.CommonClass.DeepCopy((List<EventBase>)recordItem.OldContent);
                                //判断当前地图中的事件是否需要将易模式数据解析到硬模式事件
                                if (!GlobalTempVar.Pdata.HardMode)
                                {
                                    // In easy mode, if any event has Code 253 or 252, the whole
                                    // list goes through listEasy.MakerModeEasy and the result
                                    // replaces BaseList before the event list is redrawn.
                                    EventBase  firstOrDefault1 = map2.BaseList.Where(t => (int)t.Code == 253).FirstOrDefault();
                                    EventBase firstOrDefault2 = map2.BaseList.Where(t => (int)t.Code == 252).FirstOrDefault();
                                    if ((firstOrDefault1 != null && (int)firstOrDefault1.Code == 253) ||
                                        (firstOrDefault2 != null && (int)firstOrDefault2.Code == 252))
                                    {
                                        map2.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(map2.BaseList);
                                    }
                                }
                                // The restored list is shown in the current mode, and the
                                // selection then returns to the index saved before the edit.
                                TempVar.MainForm.eventList.ChangeHardList(GlobalTempVar.Pdata.HardMode, map2.BaseList);
                                TempVar.MainForm.eventList.SetEventIndex(-1);
                                TempVar.MainForm.eventList.SetEventIndex(recordItem.SelOldEventIndex);
                            }
                            TempVar.MainForm.storyControl.SetSelectMapNode(map2.Id);
                            break;
                        //添加地图的处理
                        case RecordType.AddMap:
                            // Undoing an add removes the node found by MapId from its parent's
                            // children, hides the parent's toggle if it is left empty, and selects
                            // the parent.
                            MapNode map3 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                            MapNode pMap3 = TreeClass.FindNodeByRoot(rootNode, map3.ParentId);
                            if (pMap3 != null && map3 != null)
                            {
                                pMap3.ChildNodes.Remove(map3);
                                if (pMap3.ChildNodes != null)
                                {
                                    if (pMap3.ChildNodes.Count == 0)
                                    {
                                        pMap3.ShowToggleButton = System.Windows.Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    pMap3.ShowToggleButton = System.Windows.Visibility.Collapsed;
                                }
                                TempVar.MainForm.storyControl.SetSelectMapNode(pMap3.Id);
                            }
                            break;
                        //删除地图的处理
                        case RecordType.DeleteMap:
                            // For a deletion, OldContent is the removed MapNode itself, and its
                            // ParentId locates the node it is reinserted under.
                            MapNode map4 = (MapNode)recordItem.OldContent;
                            MapNode pMap4 = TreeClass.FindNodeByRoot(rootNode, map4.ParentId);
                            if (pMap4 != null && map4 != null)
                            {
                                MapNode temMap = TreeClass.FindNodeByRoot(rootNode, map4.Id);
                                // If a node with the same id is already in the tree, the branch
                                // returns without inserting, so repeating this undo never adds a
                                // duplicate.
                                if (temMap != null && temMap.Id == map4.Id)
                                {
                                    return;
                                }

                                pMap4.ChildNodes.Add((MapNode)BrineLin.CommonClass.DeepCopy(map4));
                                TempVar.MainForm.storyControl.SetSelectMapNode(pMap4.Id);
                            }
                            break;
                        //修改地图指令显示效果的处理
                        case RecordType.ChangEventList:
                            // ChangEventList works on the currently selected map rather than
                            // recordItem.MapId, and only redraws the event list. RedoData has no
                            // branch for this type, so redoing such a record only advances Index.
                            MapNode map5 = TempVar.MainForm.GetSelectedMapNode();
                            if (map5 != null)
                            {
                                //解析至硬模式
                                if (GlobalTempVar.Pdata.HardMode)
                                {
                                    EventBase firstOrDefault1 = map5.BaseList.Where(t => (int)t.Code == 253).FirstOrDefault();
                                    EventBase firstOrDefault2 = map5.BaseList.Where(t => (int)t.Code == 252).FirstOrDefault();
                                    if ((firstOrDefault1 != null && (int)firstOrDefault1.Code == 253) ||
                                        (firstOrDefault2 != null && (int)firstOrDefault2.Code == 252))
                                    {
                                        map5.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(map5.BaseList);
                                    }
                                    TempVar.MainForm.eventList.ChangeHardList(GlobalTempVar.Pdata.HardMode, map5.BaseList);
                                }
                                else
                                {
                                    TempVar.MainForm.eventList.ChangeHardList(!GlobalTempVar.Pdata.HardMode, map5.BaseList);
                                }
                                TempVar.MainForm.eventList.SetEventIndex(recordItem.SelOldEventIndex);
                            }
                            break;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 恢复数据
        /// </summary>
        public static void RedoData()
        {
            // Index is checked again so that a direct call at the end of the history does nothing.
            if (Index <RecordMapList.Count )
            {
                //最近的修改记录
                RecordItem recordItem = RecordMapList[Index];

                TreeClass tc = new TreeClass();
                MapNode rootNode = TempVar.MainForm.storyControl.GetAllMapNode();
                switch (recordItem.RecordType)
                {
                    //修改地图名称的处理
                    case RecordType.UpdateMapName:
                        MapNode map = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                        map.Text = recordItem.NewContent?.ToString() ?? "";
                        TempVar.MainForm.storyControl.SetSelectMapNode(map.Id);
                        break;
                    //修改地图的父地图的处理
                    case RecordType.UpdateMapParent: 
                        // Redo mirrors the parent change: ParentId takes NewContent, the node
                        // leaves the old parent's children, and the same instance is added to the
                        // new parent.
                        MapNode map1 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                        map1.ParentId = Convert.ToInt32(recordItem.NewContent);
                        MapNode oldParentMap1 = TreeClass.FindNodeByRoot(rootNode, Convert.ToInt32(recordItem.OldContent));
                        if (oldParentMap1 != null) {
                            oldParentMap1.ChildNodes.Remove(map1);
                        }
                        MapNode newParentMap1 = TreeClass.FindNodeByRoot(rootNode, Convert.ToInt32(recordItem.NewContent));
                        if (newParentMap1 != null)
                        {
                            newParentMap1.ChildNodes.Add(map1);
                        }
                        TempVar.MainForm.storyControl.SetSelectMapNode(map1.Id);
                        break;
                    //处理修改地图指令的
                    case RecordType.UpdateEvent:
                        MapNode map2 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                        if (map2 != null)
                        {
                            // NewContent holds the event list after the edit, and the selection
                            // afterwards goes to SelNewEventIndex.
                            map2.BaseList = (List<EventBase>)BrineLin.CommonClass.DeepCopy((List<EventBase>)recordItem.NewContent);
                            //判断当前地图中的事件是否需要将易模式数据解析到硬模式事件
                            if (!GlobalTempVar.Pdata.HardMode)
                            {
                                EventBase  firstOrDefault1 = map2.BaseList.Where(t => (int)t.Code == 253).FirstOrDefault();
                                EventBase firstOrDefault2 = map2.BaseList.Where(t => (int)t.Code == 252).FirstOrDefault();
                                if ((firstOrDefault1 != null && (int)firstOrDefault1.Code == 253) || (firstOrDefault2 != null && (int)firstOrDefault2.Code == 252))
                                {
                                    map2.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(map2.BaseList);
                                }
                            }
                        }
                        TempVar.MainForm.eventList.ChangeHardList(GlobalTempVar.Pdata.HardMode, map2.BaseList);
                        TempVar.MainForm.eventList.SetEventIndex(recordItem.SelNewEventIndex); 
                        TempVar.MainForm.storyControl.SetSelectMapNode(map2.Id);
                        break;
                    //添加一个地图的处理
                    case RecordType.AddMap:
                        // For an add, NewContent is the added MapNode. A DeepCopy of it is
                        // attached under the parent named by its ParentId, then the node is
                        // selected by id.
                        MapNode map3 = (MapNode)recordItem.NewContent;
                        MapNode pMap3 = TreeClass.FindNodeByRoot(rootNode, map3.ParentId);
                        if (pMap3 != null && map3 != null)
                        {
                            pMap3.ChildNodes.Add((MapNode)BrineLin.CommonClass.DeepCopy(map3));
                        }
                        TempVar.MainForm.storyControl.SetSelectMapNode(map3.Id);
                        break;
                    //删除一个地图的处理
                    case RecordType.DeleteMap:
                        // Redoing a deletion looks the node up by MapId, removes it from its
                        // parent, and selects the parent.
                        MapNode map4 = TreeClass.FindNodeByRoot(rootNode, recordItem.MapId);
                        MapNode pMap4 = TreeClass.FindNodeByRoot(rootNode, map4.ParentId);
                        if (pMap4 != null)
                        {
                            pMap4.ChildNodes.Remove(map4);
                            TempVar.MainForm.storyControl.SetSelectMapNode(pMap4.Id);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 地图操作记录
    /// </summary>
    public class RecordItem
    {
        private int mapId;          //当前对地图的ID
        /// <summary>
        /// What oldContent and newContent hold depends on recordType, as read by the switches in
        /// UndoData and RedoData.
        /// </summary>
        private object oldContent;  //修改之前的对象
        private object newContent;  //修改之后的对象

        private int selOldEventIndex;//修改指令之前下标
        private int selNewEventIndex;//修改指令之后下标

        private RecordType recordType; //修改类型
  
        public RecordItem()
        { 
        }

        /// <summary>
        /// mapIndex is stored as the map id that FindNodeByRoot looks up. selOldIndex and
        /// selNewIndex default to 0 and are only read for UpdateEvent and ChangEventList records.
        /// </summary>
        public RecordItem(int mapIndex, object oldC, object newC, RecordType op,int selOldIndex=0,int selNewIndex=0)
        {
            this.mapId = mapIndex;
            this.oldContent = oldC;
            this.newContent = newC;
            this.recordType = op; 

            this.selOldEventIndex = selOldIndex;
            this.selNewEventIndex = selNewIndex;
        }

        public int MapId
        {
            get { return mapId; }
            set { mapId = value; }
        }

        public object OldContent
        {
            get { return oldContent; }
            set { oldContent = value; }
        }

        public object NewContent
        {
            get { return newContent; }
            set { newContent = value; }
        }

        public RecordType RecordType
        {
            get { return recordType; }
            set { recordType = value; }
        }

        public int SelOldEventIndex
        {
            get { return selOldEventIndex; }
            set { selOldEventIndex = value; }
        }

        public int SelNewEventIndex
        {
            get { return selNewEventIndex; }
            set { selNewEventIndex = value; }
        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AvgMaker_Editor_WPF.Dialog.Bubble;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The members of ProjectClass that work with the editor's event lists, bubbles and publishing
    /// (kept apart from opening and saving, which need none of them).
    /// </summary>
    public static partial class ProjectClass
    {
        /// <summary>
        /// The row of the scene's event list that shows the event at index of map.BaseList: the
        /// same index in advanced mode, the easy row holding the event, in its places or its plain
        /// rows (OtherEList), in easy mode (-1 if none).
        /// </summary>
        public static int GetItemIndex(MapNode map, int index, EventBase eventBase)
        {
            if (map.IsHard)
            {
                return index;
            }
            ObservableCollection<EasyItem> items = EventNewClass.GetItemExList(map.BaseList);
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].GetAllEvents().Contains(eventBase) || items[i].OtherEList.Contains(eventBase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gives the old bubbles the picture layers chosen for them in BubbleConvert: every bubble
        /// mode event numbered OldLevel is renumbered to its layer (SelectIndexs + 3).
        /// </summary>
        public static void BubbleCompatibility(List<ShowView> views)
        {
            foreach (EventBubbleMode bubble in AllStoryEvents().OfType<EventBubbleMode>())
            {
                ShowView view = views.FirstOrDefault(v => v.OldLevel == bubble.ID);
                if (view != null && view.SelectIndexs >= 0)
                {
                    bubble.ID = view.SelectIndexs + 3;
                }
            }
        }

        /// <summary>
        /// What the story asks the player to pay: the stamina locks (lock_offset is the event's
        /// place in its scene, lock_index the scene's id) and their stamina in all, whether bubbles
        /// are used, the pay type (1 when a story lock sells goods) and, returned, the flowers that
        /// the goods of the story locks cost in all.
        /// </summary>
        public static int GetUseFlowerMax(ref List<PublishGameClass.VitLockItem> vliList, ref int currentVit, ref bool IsUseBubble, ref int payType)
        {
            vliList = new List<PublishGameClass.VitLockItem>();
            currentVit = 0;
            IsUseBubble = false;
            int flowers = 0;
            foreach (MapInfo map in GlobalTempVar.Pdata.Story_tree.List)
            {
                for (int i = 0; i < map.List.Count; i++)
                {
                    EventBase e = map.List[i];
                    if (e is EventVitLock vit)
                    {
                        vliList.Add(new PublishGameClass.VitLockItem(vit.UniqueId, vit.VitValue, i, map.Id));
                        currentVit += vit.VitValue;
                    }
                    else if (e is EventStoryLock storyLock)
                    {
                        flowers += GoodsPrice(storyLock.CommodityId);
                    }
                    else if (e is EventBubbleMode || e is EventSendAirBubble)
                    {
                        IsUseBubble = true;
                    }
                }
            }
            payType = flowers > 0 ? 1 : 0;
            return flowers;
        }

        private static int GoodsPrice(int goodsId)
        {
            if (GlobalTempVar.Pdata.IsMallNew)
            {
                return GlobalTempVar.GameMallNew?.GoodList.FirstOrDefault(g => g.GoodId == goodsId)?.GoodPrice ?? 0;
            }
            return GlobalTempVar.GameMall?.GoodsList.FirstOrDefault(g => g.GoodsId == goodsId)?.GoodsPrice ?? 0;
        }

        /// <summary>
        /// The events of every scene, as stored and as the story tree holds them while they are
        /// edited.
        /// </summary>
        private static IEnumerable<EventBase> AllStoryEvents()
        {
            foreach (MapInfo map in GlobalTempVar.Pdata.Story_tree.List)
            {
                foreach (EventBase e in map.List)
                {
                    yield return e;
                }
            }
            Stack<MapNode> nodes = new Stack<MapNode>(GlobalTempVar.mainMapList ?? new List<MapNode>());
            while (nodes.Count > 0)
            {
                MapNode node = nodes.Pop();
                foreach (EventBase e in node.BaseList)
                {
                    yield return e;
                }
                foreach (MapNode child in node.ChildNodes)
                {
                    nodes.Push(child);
                }
            }
        }
    }
}

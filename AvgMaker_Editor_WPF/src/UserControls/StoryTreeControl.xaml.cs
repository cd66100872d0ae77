using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// The story tree: the project's scenes (GlobalTempVar.mainMapList, under a root named after
    /// the project). Selecting a scene shows its events in the event list; scenes are added,
    /// renamed (MapEdit), deleted and moved under another scene by dragging, and each of these
    /// is recorded for undo (MakeClass_New).
    /// </summary>
    public partial class StoryTreeControl : UserControl
    {
        /// <summary>
        /// While false, selecting a scene does not show its events: the caller shows them.
        /// </summary>
        public bool IsRefreshData = true;

        /// <summary>
        /// The scene last selected.
        /// </summary>
        private MapNode currentNode;

        /// <summary>
        /// The scene whose events the event list was last given by this control.
        /// </summary>
        private MapNode shownNode;

        private Point dragStart;
        private MapNode dragNode;

        public StoryTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every node of the story tree, the root first, each scene before the scenes under it.
        /// </summary>
        public static List<MapNode> GetAllMapNodeList()
        {
            return new TreeClass().GetAllMapNodeList();
        }

        #region 工程

        /// <summary>
        /// Builds the tree from the open project's scenes, clears the undo records and shows the
        /// game's first scene.
        /// </summary>
        public void Init()
        {
            MakeClass_New.ClearRecord();
            currentNode = null;
            shownNode = null;
            MapNode root = new MapNode
            {
                Id = 0,
                ParentId = -1,
                Text = GlobalTempVar.Pdata.Story_tree.ProjectName,
                IsHard = GlobalTempVar.Pdata.HardMode,
                IsExpanded = true
            };
            Dictionary<int, MapNode> nodes = new Dictionary<int, MapNode>();
            List<MapInfo> infos = GlobalTempVar.Pdata.Story_tree.List.OrderBy(t => t.Order).ToList();
            foreach (MapInfo info in infos)
            {
                nodes[info.Id] = new MapNode
                {
                    Id = info.Id,
                    ParentId = info.ParentId,
                    Text = info.Name,
                    IsHard = info.IsHard,
                    BaseList = info.List ?? new List<EventBase>(),
                    IsExpanded = true
                };
            }
            foreach (MapInfo info in infos)
            {
                MapNode node = nodes[info.Id];
                MapNode parent;
                // A scene whose parent is missing, or is itself, hangs under the root.
                if (info.ParentId == info.Id || !nodes.TryGetValue(info.ParentId, out parent) || IsUnder(parent, node, nodes))
                {
                    parent = root;
                    node.ParentId = 0;
                }
                parent.ChildNodes.Add(node);
            }
            GlobalTempVar.mainMapList = new List<MapNode> { root };
            SetToggleButtons(root);
            stMap.ItemsSource = GlobalTempVar.mainMapList;
            MapNode first = TreeClass.FindNode(root, GlobalTempVar.Pdata.System.StartMapId) ?? root.ChildNodes.FirstOrDefault() ?? root;
            SetSelectMapNode(first.Id);
        }

        /// <summary>
        /// Writes the tree back into the project's scenes (Pdata.Story_tree), with the events the
        /// event list shows.
        /// </summary>
        public void SaveMapNode()
        {
            MapNode root = GetAllMapNode();
            if (GlobalTempVar.Pdata == null || root == null)
            {
                return;
            }
            SaveMapInfo();
            List<MapInfo> list = new List<MapInfo>();
            AddMapInfo(root, list);
            GlobalTempVar.Pdata.Story_tree.List = list;
        }

        /// <summary>
        /// Writes the events the event list shows into their scene.
        /// </summary>
        public void SaveMapInfo()
        {
            MapNode node = GetCurrentMapNode();
            if (GlobalTempVar.Pdata == null || node == null || node.Id == 0 || TempVar.MainForm == null)
            {
                return;
            }
            EventList eventList = TempVar.MainForm.eventList;
            List<EventBase> events = eventList.IsNowHard ? eventList.listHard.GetAllEventList() : eventList.listEasy.ToTagList();
            if (node.BaseList == null)
            {
                node.BaseList = new List<EventBase>();
            }
            node.BaseList.Clear();
            node.BaseList.AddRange(events);
            shownNode = node;
        }

        #endregion

        #region 查找

        /// <summary>
        /// The root of the tree (the project), null while no project is open.
        /// </summary>
        public MapNode GetAllMapNode()
        {
            return GlobalTempVar.mainMapList != null && GlobalTempVar.mainMapList.Count > 0 ? GlobalTempVar.mainMapList[0] : null;
        }

        /// <summary>
        /// The number of scenes, the root not counted.
        /// </summary>
        public int GetAllMapCount()
        {
            return Math.Max(0, GetAllMapNodeList().Count - 1);
        }

        /// <summary>
        /// The scene selected in the tree (the last selected one while none is).
        /// </summary>
        public MapNode GetSelectedMapNode()
        {
            return stMap.SelectedItem as MapNode ?? currentNode;
        }

        /// <summary>
        /// The id of the selected scene, -1 when none is.
        /// </summary>
        public int GetSelectedID()
        {
            MapNode node = GetSelectedMapNode();
            return node == null ? -1 : node.Id;
        }

        /// <summary>
        /// The scene whose events the event list shows: the scene of the tree whose events the
        /// list was given, else the scene this control gave it.
        /// </summary>
        public MapNode GetCurrentMapNode()
        {
            if (TempVar.MainForm != null)
            {
                EventList eventList = TempVar.MainForm.eventList;
                object shown = eventList.IsNowHard ? eventList.listHard.Tag : eventList.listEasy.Tag;
                if (shown != null)
                {
                    MapNode owner = GetAllMapNodeList().FirstOrDefault(t => ReferenceEquals(t.BaseList, shown));
                    if (owner != null)
                    {
                        return owner;
                    }
                }
            }
            return shownNode;
        }

        #endregion

        #region 选择

        /// <summary>
        /// Shows the tree again and selects the scene with this id, opening the scenes above it.
        /// </summary>
        public void SetSelectMapNode(int id)
        {
            MapNode root = GetAllMapNode();
            MapNode node = TreeClass.FindNodeByRoot(root, id);
            if (node == null)
            {
                return;
            }
            List<MapNode> path = new List<MapNode>();
            for (MapNode n = node; n != null; n = n.Id == 0 ? null : TreeClass.FindNodeByRoot(root, n.ParentId))
            {
                path.Insert(0, n);
                if (n != node)
                {
                    n.IsExpanded = true;
                }
            }
            SetToggleButtons(root);
            stMap.ItemsSource = null;
            stMap.ItemsSource = GlobalTempVar.mainMapList;
            ItemsControl container = stMap;
            TreeViewItem item = null;
            foreach (MapNode n in path)
            {
                container.UpdateLayout();
                item = container.ItemContainerGenerator.ContainerFromItem(n) as TreeViewItem;
                if (item == null)
                {
                    break;
                }
                container = item;
            }
            if (item != null && item.DataContext == node)
            {
                item.IsSelected = true;
                item.BringIntoView();
            }
            else
            {
                ShowScene(node);
            }
        }

        /// <summary>
        /// Scrolls the tree to this part of its height (0 the top, 1 the bottom).
        /// </summary>
        public void ScrollToSelect(double offset)
        {
            ScrollViewer viewer = FindChild<ScrollViewer>(stMap);
            if (viewer != null)
            {
                viewer.ScrollToVerticalOffset(offset * viewer.ExtentHeight);
            }
        }

        private void stMap_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            MapNode node = e.NewValue as MapNode;
            if (node != null)
            {
                ShowScene(node);
            }
        }

        /// <summary>
        /// Keeps the events of the scene shown and shows those of node (the root shows the title
        /// page, no list); nothing is shown again while IsRefreshData is false or node is shown.
        /// </summary>
        private void ShowScene(MapNode node)
        {
            if (GlobalTempVar.Pdata == null || TempVar.MainForm == null)
            {
                return;
            }
            SaveMapInfo();
            currentNode = node;
            if (!IsRefreshData || GetCurrentMapNode() == node)
            {
                return;
            }
            shownNode = node;
            if (node.Id == 0)
            {
                TempVar.MainForm.eventList.ChangeHardList(GlobalTempVar.Pdata.HardMode, node.BaseList, true);
                return;
            }
            if (GlobalTempVar.Pdata.HardMode != node.IsHard)
            {
                TempVar.MainForm.eventMenu.ChangeHardMenu(node.IsHard);
            }
            TempVar.MainForm.eventList.ChangeHardList(node.IsHard, node.BaseList);
        }

        #endregion

        #region 剧情的增删改

        /// <summary>
        /// Adds a new scene under the selected one.
        /// </summary>
        private void menuAdd_Click(object sender, RoutedEventArgs e)
        {
            MapNode parent = GetSelectedMapNode() ?? GetAllMapNode();
            if (parent == null || GlobalTempVar.Pdata == null)
            {
                return;
            }
            MapNode node = new MapNode
            {
                Id = TempVar.MainForm.GetNewId(),
                ParentId = parent.Id,
                Text = LangClass.GetResourceByKey("TREE_JVQING") + (GetAllMapCount() + 1),
                IsHard = GlobalTempVar.Pdata.HardMode
            };
            parent.ChildNodes.Add(node);
            MakeClass_New.AddRecord(new RecordItem(node.Id, null, BrineLin.CommonClass.DeepCopy(node), RecordType.AddMap));
            ProjectClass.SetUnSaveText();
            SetSelectMapNode(node.Id);
        }

        /// <summary>
        /// Renames the selected scene (MapEdit); a cancelled edit keeps the old name.
        /// </summary>
        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            MapNode node = GetSelectedMapNode();
            if (node == null || node.Id == 0)
            {
                return;
            }
            string oldName = node.Text;
            MapEdit edit = new MapEdit(node, LangClass.GetResourceByKey("COMMON_CHONGMINGMING")) { Owner = Window.GetWindow(this) };
            edit.ShowDialog();
            if (!edit.IsOk)
            {
                node.Text = oldName;
                return;
            }
            if (node.Text != oldName)
            {
                MakeClass_New.AddRecord(new RecordItem(node.Id, oldName, node.Text, RecordType.UpdateMapName));
                ProjectClass.SetUnSaveText();
            }
        }

        /// <summary>
        /// Deletes the selected scene and the scenes under it, after asking.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            MapNode node = GetSelectedMapNode();
            MapNode root = GetAllMapNode();
            if (node == null || node.Id == 0 || root == null)
            {
                return;
            }
            if (MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "是否删除剧情“" + node.Text + "”？", MELSARELMessageBoxIcon.Question, MELSARELMessageBoxButtons.YesNo) != true)
            {
                return;
            }
            SaveMapInfo();
            MapNode parent = TreeClass.FindNodeByRoot(root, node.ParentId) ?? root;
            parent.ChildNodes.Remove(node);
            MakeClass_New.AddRecord(new RecordItem(node.Id, BrineLin.CommonClass.DeepCopy(node), null, RecordType.DeleteMap));
            ProjectClass.SetUnSaveText();
            SetSelectMapNode(parent.Id);
        }

        private void Undo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalTempVar.Pdata != null && MakeClass_New.IsOpenUndo();
            e.Handled = true;
        }

        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MakeClass_New.Undo();
            ProjectClass.SetUnSaveText();
        }

        private void Redo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalTempVar.Pdata != null && MakeClass_New.IsOpenRedo();
            e.Handled = true;
        }

        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MakeClass_New.Redo();
            ProjectClass.SetUnSaveText();
        }

        #endregion

        #region 拖动

        private void stMap_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(stMap);
            dragNode = NodeAt(e.OriginalSource as DependencyObject);
        }

        private void stMap_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || dragNode == null || dragNode.Id == 0)
            {
                return;
            }
            Vector moved = e.GetPosition(stMap) - dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            MapNode node = dragNode;
            dragNode = null;
            DragDrop.DoDragDrop(stMap, new DataObject(typeof(MapNode), node), DragDropEffects.Move);
        }

        private void stMap_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = CanDrop(e) != null ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Moves the dragged scene under the scene it is dropped on.
        /// </summary>
        private void stMap_Drop(object sender, DragEventArgs e)
        {
            MapNode target = CanDrop(e);
            MapNode node = e.Data.GetData(typeof(MapNode)) as MapNode;
            MapNode root = GetAllMapNode();
            if (target == null || node == null || root == null)
            {
                return;
            }
            int oldParentId = node.ParentId;
            MapNode oldParent = TreeClass.FindNodeByRoot(root, oldParentId);
            if (oldParent != null)
            {
                oldParent.ChildNodes.Remove(node);
            }
            node.ParentId = target.Id;
            target.ChildNodes.Add(node);
            MakeClass_New.AddRecord(new RecordItem(node.Id, oldParentId, target.Id, RecordType.UpdateMapParent));
            ProjectClass.SetUnSaveText();
            SetSelectMapNode(node.Id);
            e.Handled = true;
        }

        /// <summary>
        /// The scene the dragged scene can be dropped on: not itself, not a scene under it, not
        /// its own parent.
        /// </summary>
        private MapNode CanDrop(DragEventArgs e)
        {
            MapNode node = e.Data.GetData(typeof(MapNode)) as MapNode;
            MapNode target = NodeAt(e.OriginalSource as DependencyObject);
            if (node == null || target == null || target == node || target.Id == node.ParentId || TreeClass.FindNode(node, target.Id) != null)
            {
                return null;
            }
            return target;
        }

        #endregion

        #region 内部

        /// <summary>
        /// The scene shown by the tree item that holds element.
        /// </summary>
        private static MapNode NodeAt(DependencyObject element)
        {
            while (element != null && !(element is TreeViewItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element == null ? null : ((TreeViewItem)element).DataContext as MapNode;
        }

        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether candidate lies under node in the scenes being built.
        /// </summary>
        private static bool IsUnder(MapNode candidate, MapNode node, Dictionary<int, MapNode> nodes)
        {
            MapNode parent;
            int steps = 0;
            for (MapNode n = candidate; n != null && steps <= nodes.Count; n = nodes.TryGetValue(n.ParentId, out parent) ? parent : null, steps++)
            {
                if (n == node)
                {
                    return true;
                }
            }
            // A chain of parents that goes round without reaching node is a loop as well.
            return steps > nodes.Count;
        }

        /// <summary>
        /// A scene shows its open/close button only when it has scenes under it.
        /// </summary>
        private static void SetToggleButtons(MapNode node)
        {
            node.ShowToggleButton = node.ChildNodes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            foreach (MapNode child in node.ChildNodes)
            {
                SetToggleButtons(child);
            }
        }

        private static void AddMapInfo(MapNode node, List<MapInfo> list)
        {
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                MapNode child = node.ChildNodes[i];
                list.Add(new MapInfo
                {
                    Id = child.Id,
                    Name = child.Text,
                    ParentId = node.Id,
                    Order = i,
                    IsHard = child.IsHard,
                    List = child.BaseList ?? new List<EventBase>()
                });
                AddMapInfo(child, list);
            }
        }

        #endregion
    }
}

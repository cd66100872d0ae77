using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// Finding scenes in the story tree (GlobalTempVar.mainMapList, whose first node is the root
    /// with id 0).
    /// </summary>
    public class TreeClass
    {
        /// <summary>
        /// The scene with this id among the scenes under node (node itself is not looked at), or
        /// null.
        /// </summary>
        public static MapNode FindNode(MapNode node, int id)
        {
            if (node == null || node.ChildNodes == null)
            {
                return null;
            }
            foreach (MapNode child in node.ChildNodes)
            {
                if (child == null)
                {
                    continue;
                }
                if (child.Id == id)
                {
                    return child;
                }
                MapNode found = FindNode(child, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The scene with this id in the tree that starts at root, root included, or null.
        /// </summary>
        public static MapNode FindNodeByRoot(MapNode root, int id)
        {
            if (root == null)
            {
                return null;
            }
            if (root.Id == id)
            {
                return root;
            }
            return FindNode(root, id);
        }

        /// <summary>
        /// Every node of the story tree, the root first, each scene before the scenes under it.
        /// </summary>
        public List<MapNode> GetAllMapNodeList()
        {
            List<MapNode> list = new List<MapNode>();
            if (GlobalTempVar.mainMapList != null)
            {
                foreach (MapNode node in GlobalTempVar.mainMapList)
                {
                    AddNode(node, list);
                }
            }
            return list;
        }

        private static void AddNode(MapNode node, List<MapNode> list)
        {
            if (node == null)
            {
                return;
            }
            list.Add(node);
            if (node.ChildNodes != null)
            {
                foreach (MapNode child in node.ChildNodes)
                {
                    AddNode(child, list);
                }
            }
        }
    }
}

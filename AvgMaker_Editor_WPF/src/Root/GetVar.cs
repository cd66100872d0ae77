using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The scenes of the story tree as the lists, the undo records and the search windows ask for
    /// them.
    /// </summary>
    public class GetVar
    {
        /// <summary>
        /// The id of the scene whose events the event list shows (-1 when none is open); the undo
        /// records of the event lists are kept under it.
        /// </summary>
        public static int GetMapID()
        {
            MapNode node = TempVar.MainForm == null ? null : TempVar.MainForm.storyControl.GetCurrentMapNode();
            return node == null ? -1 : node.Id;
        }

        /// <summary>
        /// The id of the scene selected in the story tree (-1 when none is).
        /// </summary>
        public static int GetSelectedMapID()
        {
            MapNode node = TempVar.MainForm == null ? null : TempVar.MainForm.storyControl.GetSelectedMapNode();
            return node == null ? -1 : node.Id;
        }

        /// <summary>
        /// Every node of the story tree, the root first, each scene before the scenes under it.
        /// </summary>
        public static List<MapNode> GetAllTreeMapNode()
        {
            return new TreeClass().GetAllMapNodeList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The story tree's scenes as the windows look them up (TreeClass), and the undo history of
    /// the tree and the event lists (MakeClass_New). Replaying a record goes through the main
    /// window's story tree and event list (WPF), which these tests cannot load.
    /// </summary>
    [Collection("Project")]
    public class StoryTreeTests
    {
        [Fact]
        public void ScenesAreFoundAndWalkedFromTheRoot()
        {
            MapNode deep = new MapNode { Id = 3, ParentId = 1, Text = "c" };
            MapNode first = new MapNode { Id = 1, ParentId = 0, Text = "a" };
            first.ChildNodes.Add(deep);
            MapNode root = new MapNode { Id = 0, ParentId = -1, Text = "project" };
            root.ChildNodes.Add(first);
            root.ChildNodes.Add(new MapNode { Id = 2, ParentId = 0, Text = "b" });
            List<MapNode> before = GlobalTempVar.mainMapList;
            GlobalTempVar.mainMapList = new List<MapNode> { root };
            try
            {
                Assert.Equal(new[] { 0, 1, 3, 2 }, new TreeClass().GetAllMapNodeList().Select(n => n.Id).ToArray());
                Assert.Same(deep, TreeClass.FindNodeByRoot(root, 3));
                Assert.Same(root, TreeClass.FindNodeByRoot(root, 0));
                Assert.Null(TreeClass.FindNode(root, 0));
                Assert.Null(TreeClass.FindNodeByRoot(root, 9));
            }
            finally
            {
                GlobalTempVar.mainMapList = before;
            }
        }

        [Fact]
        public void UndoHistoryKeepsTheLastRecordsAndForgetsAnImport()
        {
            MakeClass_New.ClearRecord();
            Assert.False(MakeClass_New.IsOpenUndo());
            for (int i = 0; i < 25; i++)
            {
                MakeClass_New.AddRecord(new RecordItem(1, "name" + i, "name" + (i + 1), RecordType.UpdateMapName));
            }
            Assert.True(MakeClass_New.IsOpenUndo());
            Assert.False(MakeClass_New.IsOpenRedo());
            Assert.Equal(19, MakeClass_New.RecordMapList.Count);
            Assert.Equal("name24", MakeClass_New.RecordMapList.Last().OldContent);

            GlobalTempVar.ImportText = true;
            try
            {
                MakeClass_New.AddRecord(new RecordItem(1, "x", "y", RecordType.UpdateMapName));
            }
            finally
            {
                GlobalTempVar.ImportText = false;
            }
            Assert.Empty(MakeClass_New.RecordMapList);
            Assert.False(MakeClass_New.IsOpenUndo());
        }
    }
}

using System;
using System.IO;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Root;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>The open project (GlobalTempVar) is shared: these tests run alone.</summary>
    [CollectionDefinition("Project", DisableParallelization = true)]
    public class ProjectCollection
    {
    }

    /// <summary>
    /// A local project created, saved, closed and opened through ProjectClass as the main window
    /// does it (the opening steps run as LoadProgressWindow runs them).
    /// </summary>
    [Collection("Project")]
    public class ProjectTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ProjectTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            ProjectClass.CloseProject();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static void Open(string file)
        {
            ProjectClass.OpenProject(file, false);
            ProjectClass.workActionList.ForEach(step => step());
        }

        [Fact]
        public void NewProjectChangedSavedClosedAndOpenedAgain()
        {
            ProjectClass.NewProject(folder, 1);
            GlobalTempVar.Pdata.Story_tree.ProjectName = "测试";
            GlobalTempVar.Pdata.Story_tree.List[0].List.Add(new EventText { RoleName = "A", Content = "你好" });
            GlobalTempVar.EndSetting.EndSetinglist.Add(new EndSetingDetail { Endingid = 2, EndingName = "结局" });
            ProjectClass.SetUnSaveText();
            Assert.True(ProjectClass.IsUnSave);

            ProjectClass.SaveProject();
            Assert.False(ProjectClass.IsUnSave);
            ProjectClass.CloseProject();
            Assert.Null(GlobalTempVar.Pdata);
            Open(Path.Combine(folder, "avgEditor.avgmakerONew"));

            Assert.Equal(folder, GlobalTempVar.ProjectPath);
            Assert.Equal("测试", GlobalTempVar.Pdata.Story_tree.ProjectName);
            Assert.Equal(960, GlobalTempVar.Pdata.Screen_hash.Width);
            EventText text = Assert.IsType<EventText>(Assert.Single(GlobalTempVar.Pdata.Story_tree.List[0].List));
            Assert.Equal("你好", text.Content);
            Assert.Equal("结局", Assert.Single(GlobalTempVar.EndSetting.EndSetinglist).EndingName);
            Assert.False(ProjectClass.IsUnSave);
            // The game's part is written beside the editor's data.
            Assert.Equal("测试", new MainProject(new MELSAREL.AvgMaker.DataStructure.Root.DataReader(Path.Combine(folder, "Data", "Game.bin"))).Story_tree.ProjectName);
        }

        [Fact]
        public void NewProjectsGameFontCanBeComparedOnOk()
        {
            ProjectClass.NewProject(folder, 0);
            // SystemGameWin.FinishSet compares the project's font with that of the window's copy.
            SystemData copy = (SystemData)GlobalTempVar.Pdata.System.DeepCopy();
            copy.FontName = "黑体";

            bool changed = !GlobalTempVar.Pdata.System.FontName.Equals(copy.FontName);
            Assert.True(changed);
        }

        [Fact]
        public void NewProjectHoldsTheFilesPublishingReadsAndItsMalls()
        {
            ProjectClass.NewProject(folder, 0);

            foreach (string file in new[] { "StoryNew.data", "Game.bin", "Story.bin", "Mall.bin", "MallNew.bin", "End.bin" })
            {
                Assert.True(File.Exists(Path.Combine(folder, "Data", file)), file);
            }
            StoryTree story = (StoryTree)new DataReader(Path.Combine(folder, "Data", "Story.bin")).ReadObject();
            Assert.Equal(GlobalTempVar.Pdata.Story_tree.List[0].Name, Assert.Single(story.List).Name);
            // The publish checks the new mall's buy buttons and sends the old mall's goods.
            Assert.All(GlobalTempVar.GameMallNew.GoodList, g => Assert.True(g.BuyBtn.Index < GlobalTempVar.Pdata.System.Buttons.Count));
            Assert.NotEmpty(GlobalTempVar.GameMall.GoodsList);
            Assert.Equal("充值鲜花", GlobalTempVar.Pdata.System.Buttons[GlobalTempVar.GameMall.BuyFlower.Index].Name);
        }

        [Fact]
        public void OpeningAFolderThatIsNotAProjectLeavesNoProjectOpen()
        {
            ProjectClass.NewProject(Path.Combine(folder, "open"), 0);
            string other = Path.Combine(folder, "other");
            Directory.CreateDirectory(Path.Combine(other, "Data"));
            File.WriteAllText(Path.Combine(other, "readme.txt"), "not a project");

            Open(other);

            Assert.Null(GlobalTempVar.Pdata);
            Assert.Null(GlobalTempVar.ProjectPath);
        }
    }
}

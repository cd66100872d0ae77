using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Root;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// A project's data written and read back the ways the editor does it: the whole project through
    /// BinaryFormatter (Data\StoryNew.data, DownPro.SaveStory/loadEntity), the game's part through
    /// MainProject.WriteGameData and new MainProject(new DataReader(...)) (Data\Game.bin), a file list
    /// as DownPro reads Map.bin. The data read back is compared with the original in the form
    /// DataWritter.WriteObject gives them.
    /// </summary>
    public class ProjectDataTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ProjectDataTests" + Guid.NewGuid().ToString("N"));

        public ProjectDataTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void GameDataWrittenAndReadBackUnchanged()
        {
            MainProject project = NewProject();
            string file = Path.Combine(folder, "Game.bin");

            project.WriteGameData(file);
            MainProject read = new MainProject(new DataReader(file));

            Assert.Equal(7, read.gameVersion);
            Assert.Equal(Written(project.Screen_hash), Written(read.Screen_hash));
            Assert.Equal(Written(project.Story_tree), Written(read.Story_tree));
            Assert.Equal(Written(project.System), Written(read.System));
            Assert.IsType<EventText>(read.Story_tree.List[0].List[0]);
            // Not part of the game's data: kept as a new project has it.
            Assert.Null(read.ProjectHeader.ID);
        }

        [Fact]
        public void ProjectFileWrittenAndReadBackUnchanged()
        {
            MainProject project = NewProject();
            string file = Path.Combine(folder, "StoryNew.data");

            using (Stream stream = new FileStream(file, FileMode.Create))
            {
                new BinaryFormatter().Serialize(stream, project);
            }
            MainProject read;
            using (Stream stream = new FileStream(file, FileMode.Open))
            {
                read = (MainProject)new BinaryFormatter().Deserialize(stream);
            }

            Assert.Equal(Written(project), Written(read));
            Assert.Equal("guid-1", read.ProjectHeader.ID);
        }

        [Fact]
        public void FileListReadInTheOrderItWasWritten()
        {
            // Map.bin: the count, then name, size and MD5 of each file.
            List<byte> list = new List<byte>();
            DataWritter.WriteInt(list, 2);
            DataWritter.WriteString(list, "Graphics\\Background\\背景.png");
            DataWritter.WriteInt(list, 2048);
            DataWritter.WriteString(list, "0cc175b9c0f1b6a831c399e269772661");
            DataWritter.WriteString(list, "bin\\Game.bin");
            DataWritter.WriteInt(list, 512);
            DataWritter.WriteString(list, null);

            ReadData read = new ReadData(DataWritter.ListToByte(list));
            Assert.Equal(2, read.ReadInt());
            Assert.Equal("Graphics\\Background\\背景.png", read.ReadString());
            Assert.Equal(2048, read.ReadInt());
            Assert.Equal("0cc175b9c0f1b6a831c399e269772661", read.ReadString());
            Assert.Equal("bin\\Game.bin", read.ReadString());
            Assert.Equal(512, read.ReadInt());
            Assert.Null(read.ReadString());
            Assert.Throws<EndOfStreamException>(() => read.ReadInt());
        }

        [Fact]
        public void NewTextIndexIsAboveEveryTextOfTheProject()
        {
            GlobalTempVar.Pdata = NewProject();

            int first = GlobalTempVar.NewTextIndex();
            int second = GlobalTempVar.NewTextIndex();

            // The text of NewProject has index 40; every call gives a new one.
            Assert.True(first > 40);
            Assert.Equal(first + 1, second);
        }

        private static MainProject NewProject()
        {
            MainProject project = new MainProject { gameVersion = 7 };
            project.ProjectHeader.ID = "guid-1";
            project.Screen_hash = new ScreenHash { Width = 1280, Height = 720, Scale = "16:9" };
            project.Story_tree.ProjectName = "测试";
            MapInfo map = new MapInfo { Id = 1, Name = "第一章", IsHard = true };
            map.List.Add(new EventText { RoleName = "A", Content = "你好", Index = 40 });
            map.List.Add(new EventWait { Time = 30 });
            project.Story_tree.List.Add(map);
            FileName none = new FileName(FileName.typeF.GAMEGRAPHICS, "start1.png");
            project.System.Buttons.Add(new AvgButton(new[] { none, new FileName("start2.png") }, "开始", 10, 20));
            project.System.Title.ButtonsEx[0] = new AvgButtonIndex(0, 100, 200);
            project.System.CG.CGs.Add(new CGItem("cg", new FileName(FileName.typeF.Background, "cg1.png"), "text"));
            project.System.PersonList.Add(new PersonSetting { Id = 3, Name = "B", Location = PersonLocation.Right });
            project.System.FontName = "宋体";
            project.System.StartMapId = 1;
            project.GameVar.Data.Add(new GameVarItem { Name = "好感" });
            return project;
        }

        private static string Written(object value)
        {
            List<byte> list = new List<byte>();
            DataWritter.WriteObject(list, value);
            return Convert.ToBase64String(list.ToArray());
        }
    }
}

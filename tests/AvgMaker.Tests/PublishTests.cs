using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using AvgMaker_Editor_WPF.Root;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Root;
using MELSAREL.User;
using MELSAREL.User.Cloud;
using WebStandIn;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// Publishing a new project (one scene, one picture, the mall tab never opened) through PublishGameClass as
    /// the publish window runs it, against the web stand-in: the checks before publishing, the upload session,
    /// the uploads, the game's address and the end; then what the cloud dialog reads of the published version.
    /// (The window, DownPro, and UploadMapBin/UploadSysFile, which read NewPublishGame.UploadFlag, need WPF: their
    /// uploads are made here as they make them. So does SendGameMall: the map-unlock goods of the default mall
    /// are looked up in the story tree control.)
    /// </summary>
    [Collection("Project")]
    public class PublishTests : IClassFixture<WebStandInFixture>, IDisposable
    {
        private readonly WebStandInFixture web;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PublishTests" + Guid.NewGuid().ToString("N"));
        private readonly byte[] picture = { 0x89, 0x50, 0x4e, 0x47, 1, 2, 3 };

        public PublishTests(WebStandInFixture web)
        {
            this.web = web;
            WebClass.BASE_CG = WebClass.BASE_OSS = WebClass.BASE_REPORT = WebClass.BASE_WEBSITE = WebClass.BASE_CDN = web.BaseUrl;
            GlobalTempVar.ToolVersion = "2.4.11.1204";
            GlobalStaticVar.userInfo = new UserInfo { UID = StandInServer.TestUid, UserName = StandInServer.TestUser, SessionId = web.Server.SessionId };
            ProjectClass.NewProject(Path.Combine(folder, "game"), 0);
            GlobalTempVar.Pdata.Story_tree.ProjectName = "PublishTest";
            GlobalTempVar.Pdata.System.FontName = "黑体";
            ProjectClass.SaveProject();
            File.WriteAllBytes(Path.Combine(folder, "game", "Graphics", "Background", "a.png"), picture);
            GlobalTempVar.mainMapList = new List<MapNode> { new MapNode { Id = 0 } };
            // The fonts the stand-in allows are the files of its fonts folder.
            Directory.CreateDirectory(Path.Combine(web.Folder, "fonts"));
            File.WriteAllText(Path.Combine(web.Folder, "fonts", "黑体.ttf"), "font");
        }

        public void Dispose()
        {
            ProjectClass.CloseProject();
            GlobalStaticVar.userInfo = null;
            GlobalStaticVar.Files.NetDiskFileList.Clear();
            GlobalTempVar.mainMapList = null;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// NewPublishGame.btnPublish_Click once the checks have passed, then NewPublishGame.Finish.
        /// </summary>
        private PublishGameClass Publish()
        {
            PublishGameClass publish = new PublishGameClass();
            publish.HeadVersion = publish.GetHeadVersion();
            Hashtable init = publish.InitUploadAsync();
            string tranId = WebClass.jsonToHash(init["data"].ToString())["tran_id"].ToString();
            string guid = GlobalTempVar.Pdata.ProjectHeader.ID, session = web.Server.SessionId;
            ProjectClass.MakeMapbin();
            Assert.True(GlobalStaticVar.Files.UploadShareFile(GlobalTempVar.ProjectPath + @"\Data\Map.bin", "data/map.bin", false, session, guid, publish.HeadVersion + 1).Result);
            foreach (string file in new[] { "Game.bin", "Mall.bin", "Story.bin" })
            {
                Assert.True(GlobalStaticVar.Files.UploadShareFile(Path.Combine(GlobalTempVar.ProjectPath, "Data", file), "bin/" + file, true, session).Result, file);
            }
            Assert.True(GlobalStaticVar.Files.UploadUserFiles(session, publish.HeadVersion + 1).Result);
            for (int i = 0; !publish.IsToPackGame(); i++)
            {
                Assert.True(i < 100, "the pictures and sounds are not uploaded");
                Thread.Sleep(100);
            }
            string md5 = "", message = "";
            bool published = publish.GetGamePath(ref md5, ref message, 0, 1, 0, 0, tranId, false);
            publish.Stop_timerUpFileCount();
            Assert.True(published, message);
            Assert.True(publish.GetResult(md5));
            publish.PublishGame.downLoadUrl = publish.PublishGame.gameUrl;
            return publish;
        }

        /// <summary>
        /// The checks pass and the game is published to the end: its address is shown (its number depends on the games
        /// the stand-in has published before).
        /// </summary>
        private void CheckedAndPublishedToTheEnd()
        {
            PublishGameClass check = new PublishGameClass();
            check.ProjectFileSize(0);
            check.SetIsRed();
            Assert.False(check.PublishGame.isHaveRed);
            PublishGameClass publish = Publish();
            Assert.StartsWith(web.BaseUrl + "game/debug/", publish.PublishGame.gameUrl);
            Assert.EndsWith("\n" + publish.PublishGame.gameUrl, publish.ShowFinishURL());
        }

        [Fact]
        public void ProjectWithoutItsStartSceneIsRefused()
        {
            GlobalTempVar.Pdata.System.StartMapId = 7;
            PublishGameClass publish = new PublishGameClass();

            publish.ProjectFileSize(0);
            publish.SetIsRed();

            Assert.True(publish.PublishGame.isHaveRed);
            PublishGameClass.DataItem item = Assert.Single(publish.PublishGame.checkList, i => i.isRed);
            Assert.Equal(LangClass.GetResourceByKey("RELEASE_QISHIJUQINGBUCUNZAI"), item.msg);
        }

        [Fact]
        public void PictureOfTenMegabytesIsRefused()
        {
            File.WriteAllBytes(Path.Combine(folder, "game", "Graphics", "Background", "big.png"), new byte[11 * 1024 * 1024]);
            PublishGameClass publish = new PublishGameClass();

            publish.ProjectFileSize(0);
            publish.SetIsRed();

            PublishGameClass.DataItem item = Assert.Single(publish.PublishGame.checkList, i => i.isRed);
            Assert.Equal("graphics/background/big.png", item.file);
            Assert.Equal(LangClass.GetResourceByKey("RELEASE_TUPIANSUCAIDAYU10M"), item.msg);
        }

        [Fact]
        public void UserWithoutABoundPhoneIsAskedToBindOne()
        {
            WebClass.BASE_PASSPORT = web.BaseUrl;
            string uid = StandInServer.TestUid.ToString();
            int code;

            // PublishGameClass.BindPhone: 1 opens BindPhoneTipWindow, 0 goes on, -1 stops.
            Assert.Equal(1, UserFunction.HaveBindedPhone(uid, GlobalTempVar.ToolVersion, out code));
            WebClass.PutUrl(web.BaseUrl + "phone/" + uid, new byte[] { 1 });
            Assert.Equal(0, UserFunction.HaveBindedPhone(uid, GlobalTempVar.ToolVersion, out code));
            GlobalStaticVar.userInfo.SessionId = "lost";
            Assert.Equal(-1, UserFunction.HaveBindedPhone(uid, GlobalTempVar.ToolVersion, out code));
        }

        [Fact]
        public void NewProjectPublishesToTheEndAndShowsTheGamesAddress()
        {
            PublishGameClass check = new PublishGameClass();
            check.ProjectFileSize(0);
            check.SetIsRed();
            Assert.False(check.PublishGame.isHaveRed);

            PublishGameClass publish = Publish();

            Assert.Equal(0, publish.HeadVersion);
            Assert.Equal(web.BaseUrl + "game/debug/1/ver/1", publish.PublishGame.gameUrl);
            Assert.Equal("1", publish.PublishGame.gIndex);
            Assert.EndsWith("\n" + web.BaseUrl + "game/debug/1/ver/1", publish.ShowFinishURL());
        }

        [Fact]
        public void GameAddressThatGetsNoAnswerFailsThePublish()
        {
            ProjectClass.MakeMapbin();
            WebClass.BASE_CG = web.BaseUrl + "down/";
            PublishGameClass publish = new PublishGameClass();
            string md5 = "", message = "";

            bool published = publish.GetGamePath(ref md5, ref message, 0, 1, 0, 0, "", false);
            publish.Stop_timerUpFileCount();

            Assert.False(published);
            Assert.StartsWith(LangClass.GetResourceByKey("DIALOG_WENJIANFABUSHIBAI"), message);
        }

        [Fact]
        public void UpdateLogThatGetsNoAnswerIsNotSent()
        {
            // Nothing listens on port 1, so the request gets no reply.
            WebClass.BASE_CG = "http://127.0.0.1:1/";

            Assert.False(new PublishGameClass().SendUpdateLog("fixed the ending"));
        }

        [Fact]
        public void CallOfTheSaveScreenPassesTheCheckAndPublishes()
        {
            // System screen 10005, as the event picker and the custom UI's save button write it.
            EventCallMenu call = new EventCallMenu { Number = 10005 };
            GlobalTempVar.Pdata.Story_tree.List[0].List.Add(call);
            ProjectClass.SaveProject();
            GlobalTempVar.mainMapList[0].ChildNodes.Add(new MapNode { Id = 1, IsHard = true, BaseList = { call } });

            CheckedAndPublishedToTheEnd();
        }

        /// <summary>
        /// DownPro's row of a version downloads only Data\Game.bin and the newest story (Data\StoryNew.data); the
        /// project is opened as downloaded and saved as the publish window is opened.
        /// </summary>
        [Fact]
        public void VersionOpenedWithoutItsMallFilesPublishesToTheEnd()
        {
            foreach (string file in new[] { "Mall.bin", "MallNew.bin", "End.bin", "Story.bin" })
            {
                File.Delete(Path.Combine(folder, "game", "Data", file));
            }
            ProjectClass.OpenProject(Path.Combine(folder, "game"), true);
            ProjectClass.workActionList.ForEach(step => step());
            ProjectClass.SaveProject();
            GlobalTempVar.mainMapList = new List<MapNode> { new MapNode { Id = 0 } };

            CheckedAndPublishedToTheEnd();
        }

        /// <summary>
        /// CloudOpen lists the user's cloud files of the project (NetDiskFileList, read after sign-in); DownPro's row
        /// of a version reads its Map.bin, downloads each file by md5 (Data\Game.bin from "data/game.bin") and the
        /// newest story of the list; the row of the last save downloads the backups (shared "0") and the files of
        /// the newest version (shared "1", at least one).
        /// </summary>
        [Fact]
        public void PublishedVersionComesBackThroughBothRowsOfTheCloudDialog()
        {
            Publish();
            string guid = GlobalTempVar.Pdata.ProjectHeader.ID;
            int code;
            GlobalStaticVar.Files.NetDiskFileList = new List<FileItem>();

            GlobalStaticVar.Files.LoadNetDiskFileList();
            List<FileItem> files = GlobalStaticVar.Files.NetDiskFileList.Where(f => f.Name.IndexOf(guid) == 0).ToList();
            byte[] map = WebClass.GetURLResponseByte(WebClass.BASE_CDN + "/web/" + guid + "/1/Map.bin", out code);

            ReadData read = new ReadData(map);
            Dictionary<string, string> entries = Enumerable.Range(0, read.ReadInt()).Select(i => new[] { read.ReadString(), read.ReadInt().ToString(), read.ReadString() }).ToDictionary(e => e[0], e => e[2]);
            Assert.Equal(new[] { "data/game.bin", "graphics/background/a.png" }, entries.Keys.OrderBy(k => k));
            string gameBin = Path.Combine(folder, "Game.bin");
            File.WriteAllBytes(gameBin, WebClass.GetURLResponseByte(WebClass.BASE_CDN + "/shareres/" + entries["data/game.bin"].Substring(0, 2) + "/" + entries["data/game.bin"], out code));
            MainProject game = new MainProject(new DataReader(gameBin));
            Assert.Equal("PublishTest", game.Story_tree.ProjectName);
            Assert.Equal(picture, WebClass.GetURLResponseByte(WebClass.BASE_CDN + "/shareres/" + entries["graphics/background/a.png"].Substring(0, 2) + "/" + entries["graphics/background/a.png"], out code));

            FileItem story = Assert.Single(files, f => f.Shared == "0" && f.Name.IndexOf("Story") != -1);
            Assert.Equal(guid + "/other/StoryNew1.data", story.Name);
            // DownPro takes the newest story of the list by its date.
            Assert.True((DateTime)new CloudClass().Get_file_date("ouser", StandInServer.TestUid + "/" + story.Name)[0] > new DateTime(1900, 1, 1));
            using (MemoryStream data = new MemoryStream(new CloudClass().Down_file(StandInServer.TestUid + "/" + story.Name, "ouser")))
            {
                Assert.Equal(guid, ((MainProject)new BinaryFormatter().Deserialize(data)).ProjectHeader.ID);
            }
            Assert.Equal(new[] { guid + "/bin/End.bin", guid + "/bin/Game.bin", guid + "/bin/Mall.bin", guid + "/bin/MallNew.bin" },
                files.Where(f => f.Shared == "0" && f != story).Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
            File.WriteAllBytes(Path.Combine(folder, "Mall.bin"), new CloudClass().Down_file(StandInServer.TestUid + "/" + guid + "/bin/Mall.bin", "ouser"));
            Assert.NotEmpty(((GameMallModel)new DataReader(Path.Combine(folder, "Mall.bin")).ReadObject()).GoodsList);
            Assert.Equal(entries.OrderBy(e => e.Key).Select(e => guid + "/" + e.Key + " " + e.Value), files.Where(f => f.Shared == "1").Select(f => f.Name + " " + f.Md5).OrderBy(n => n));
        }
    }
}

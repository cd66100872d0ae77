using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AvgMaker_Editor_WPF.Root;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.User;
using WebStandIn;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// Publishing through PublishGameClass as the publish window runs it, against the web stand-in:
    /// the checks before publishing, then the upload session and the game's address. (The window
    /// and the uploads that it starts through NewPublishGame.UploadFlag need WPF.)
    /// </summary>
    [Collection("Project")]
    public class PublishTests : IClassFixture<WebStandInFixture>, IDisposable
    {
        private readonly WebStandInFixture web;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PublishTests" + Guid.NewGuid().ToString("N"));

        public PublishTests(WebStandInFixture web)
        {
            this.web = web;
            WebClass.BASE_CG = WebClass.BASE_OSS = WebClass.BASE_REPORT = web.BaseUrl;
            GlobalTempVar.ToolVersion = "2.4.11.1204";
            GlobalStaticVar.userInfo = new UserInfo { UID = StandInServer.TestUid, UserName = StandInServer.TestUser, SessionId = web.Server.SessionId };
            ProjectClass.NewProject(Path.Combine(folder, "game"), 0);
            GlobalTempVar.Pdata.Story_tree.ProjectName = "PublishTest";
            GlobalTempVar.Pdata.System.FontName = "黑体";
            GlobalTempVar.GameMallNew = new GameMallNewModel();
            GlobalTempVar.mainMapList = new List<MapNode> { new MapNode { Id = 0 } };
            // The fonts the stand-in allows are the files of its fonts folder.
            Directory.CreateDirectory(Path.Combine(web.Folder, "fonts"));
            File.WriteAllText(Path.Combine(web.Folder, "fonts", "黑体.ttf"), "font");
        }

        public void Dispose()
        {
            ProjectClass.CloseProject();
            GlobalStaticVar.userInfo = null;
            GlobalTempVar.mainMapList = null;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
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
        public void GoodProjectPassesToTheUploadAndGetsItsAddress()
        {
            PublishGameClass publish = new PublishGameClass();
            publish.ProjectFileSize(0);
            publish.SetIsRed();
            Assert.False(publish.PublishGame.isHaveRed);

            publish.HeadVersion = publish.GetHeadVersion();
            Hashtable init = publish.InitUploadAsync();
            string tranId = WebClass.jsonToHash(init["data"].ToString())["tran_id"].ToString();
            ProjectClass.MakeMapbin();
            string md5 = "", message = "";
            bool published = publish.GetGamePath(ref md5, ref message, 0, 1, 0, 0, tranId, false);
            publish.Stop_timerUpFileCount();

            Assert.Equal(0, publish.HeadVersion);
            Assert.Equal(GlobalTempVar.Pdata.ProjectHeader.ID + "_1", tranId);
            Assert.True(published, message);
            Assert.Equal(web.BaseUrl + "game/debug/1/ver/1", publish.PublishGame.gameUrl);
            Assert.Equal("1", publish.PublishGame.gIndex);
        }
    }
}

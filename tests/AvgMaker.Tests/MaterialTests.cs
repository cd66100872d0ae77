using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Material;
using Material.Common;
using Material.Data;
using Material.Logic;
using Material.UI.Search;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The material library (003/004/021, WinForms under Mono and Xvfb) against the web stand-in: its store packs
    /// store/&lt;category&gt;/&lt;pack&gt; are the goods, activity/&lt;gid&gt;.xls the activity tables.
    /// </summary>
    public class MaterialTests : IClassFixture<WebStandInFixture>
    {
        private readonly WebStandInFixture web;

        public MaterialTests(WebStandInFixture web)
        {
            this.web = web;
            GlobalInfo.AppBaseUrl = web.BaseUrl;
            GlobalInfo.CurrentUserInfo.UID = WebStandIn.StandInServer.TestUid;
            GlobalInfo.CurrentUserInfo.SessionID = web.Server.SessionId;
        }

        [Fact]
        public void SearchPanelListsTheGoodsOfACategory()
        {
            foreach (string pack in new[] { "half/森林背景", "half/城市", "bgm/森林之歌" })
                Directory.CreateDirectory(Path.Combine(web.Folder, "store", pack));
            SysCache.CurrentSelectedType = 1;

            using (SearchWindow window = new SearchWindow())
            {
                window.Show();
                SearchPanel panel = window.Controls.OfType<SearchPanel>().Single();
                panel.SearchText.Text = "森林";
                Category half = new Category { ID = "half" };

                Assert.Equal(1, panel.SearchGoodsCount(half, "", 0).Result);
                Assert.Equal(new[] { "森林背景" }, panel.SearchGoodsList(half, "", 12, 1).Result.Select(g => ((Goods)g).Name));
            }
        }

        [Fact]
        public void ActivityDownloadWritesTheFileSent()
        {
            byte[] table = new byte[3000];
            new Random(7).NextBytes(table);
            Directory.CreateDirectory(Path.Combine(web.Folder, "activity"));
            File.WriteAllBytes(Path.Combine(web.Folder, "activity", "7.xls"), table);
            string path = Path.Combine(web.Folder, "downloaded.xls");
            DownloadEventArgs done = null;
            ManualResetEvent finished = new ManualResetEvent(false);
            Activity activity = new Activity();
            activity.Downloaded += (s, e) => { done = e; finished.Set(); };

            activity.GetRoleStream(7, path);

            Assert.True(finished.WaitOne(20000));
            Assert.Equal(HttpStatusCode.OK, done.Code);
            Assert.Equal(table.Length, done.Size);
            Assert.Equal(table, File.ReadAllBytes(path));
        }

        [Fact]
        public void ActivityDownloadOfAMissingTableReportsTheFailure()
        {
            DownloadEventArgs done = null;
            ManualResetEvent finished = new ManualResetEvent(false);
            Activity activity = new Activity();
            activity.Downloaded += (s, e) => { done = e; finished.Set(); };

            activity.GetRoleStream(404, Path.Combine(web.Folder, "missing.xls"));

            Assert.True(finished.WaitOne(20000));
            Assert.Equal(HttpStatusCode.NotFound, done.Code);
            Assert.Equal(0, done.Size);
        }

        [Fact]
        public void ActivityWindowShowsThePlayersOfTheActivity()
        {
            using (WebClient client = new WebClient())
                client.UploadString(web.BaseUrl + "api/activity/submit_role_setting?gindex=5&cid=31,32", "");
            // Checked first: with no answer the window stops on a message box.
            Assert.NotNull(new Activity().GetActivityLoveRoleDetail(5));

            using (ActivityMessageBox box = new ActivityMessageBox { gid = 5 })
            {
                box.Show();
                Button download = (Button)box.Controls.Find("btnDownload", true).Single();
                TableLayoutPanel players = (TableLayoutPanel)box.Controls.Find("tableLayoutPanel1", true).Single();

                Assert.True(download.Enabled);
                Assert.Equal("5.xls", download.Tag);
                Assert.Equal(2, players.RowCount);
                string[] texts = players.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<TextBox>()).Select(t => t.Text).ToArray();
                Assert.Contains("31", texts);
                Assert.Contains("32", texts);
            }
        }
    }
}

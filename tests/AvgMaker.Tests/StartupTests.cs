using System.IO;
using AvgMaker_Editor_WPF.Root;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.OSS;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The start-up version check as InitLoadingWindow makes it (UpdateToolHelper), against the web stand-in. The
    /// base addresses of WebClass are shared, so this runs with the other tests that set them.
    /// </summary>
    [Collection("Project")]
    public class StartupTests : IClassFixture<WebStandInFixture>
    {
        private readonly WebStandInFixture web;

        public StartupTests(WebStandInFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void ToolVersionCheckTellsNewerVersionFromSame()
        {
            string package = Path.Combine(web.Folder, "tool", "update1.0.0.1.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            File.WriteAllText(package, "update package");
            WebClass.BASE_WEBSITE = web.BaseUrl;

            UpdateInfo newer = UpdateToolHelper.CheckLastVeresion("1.0.0.0");
            UpdateInfo same = UpdateToolHelper.CheckLastVeresion("1.0.0.1");

            Assert.Equal("1.0.0.1", newer.NewToolVersion);
            FileData file = Assert.Single(newer.DownFileList);
            Assert.Equal("update1.0.0.1.zip", file.FileName);
            Assert.Equal(new FileInfo(package).Length, file.FileSize);
            Assert.Null(same);
        }
    }
}

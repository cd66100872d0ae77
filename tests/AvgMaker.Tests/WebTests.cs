using System;
using System.Collections;
using System.IO;
using JalsaRia;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>The editor's web calls through JalsaRia.WebClass, against the web stand-in.</summary>
    public class WebTests : IClassFixture<WebStandInFixture>
    {
        private readonly WebStandInFixture web;

        public WebTests(WebStandInFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void SignedEngineVersionCheckIsAnsweredAndParsed()
        {
            Directory.CreateDirectory(Path.Combine(web.Folder, "h5"));
            File.WriteAllText(Path.Combine(web.Folder, "h5", "1.2.0.zip"), "engine");
            // Built as InitLoadingWindow.CheckH5InterpreterVersion builds it.
            string url = web.BaseUrl + "/api/tool?action=get_local_preview_ver&nver=1.1.5";
            int code;

            Hashtable info = WebClass.jsonToHash(WebClass.RequestURL(url + "&sign=" + WebClass.GetSign(url, "YOUR_API_SECRET"), out code));
            Hashtable preview = WebClass.jsonToHash(WebClass.jsonToHash(info["data"].ToString())["preview"].ToString());
            Hashtable refused = WebClass.jsonToHash(WebClass.RequestURL(url + "&sign=" + WebClass.GetSign(url, "another key"), out code));

            Assert.Equal("1", info["status"].ToString());
            Assert.Equal("1.2.0", preview["version"].ToString());
            Assert.True(WebClass.VersionCompare("1.1.5", preview["version"].ToString()));
            Assert.Equal(web.BaseUrl + "h5/1.2.0.zip", preview["down_url"].ToString());
            Assert.Equal("0", refused["status"].ToString());
        }

        [Fact]
        public void UploadedFileDownloadsBackTheSame()
        {
            byte[] data = new byte[70000];
            new Random(12).NextBytes(data);
            string path = "shareres/7f/7f0e2cbd";

            byte[] stored = WebClass.PutUrl(web.BaseUrl + path, data);
            int code;
            byte[] back = WebClass.GetURLResponseByte(web.BaseUrl + "/" + path, out code);

            Assert.Equal("1", WebClass.jsonToHash(System.Text.Encoding.UTF8.GetString(stored))["ret"].ToString());
            Assert.Equal(200, code);
            Assert.Equal(data, back);
        }
    }
}

using System;
using System.IO;
using WebStandIn;

namespace AvgMaker.Tests
{
    /// <summary>
    /// Starts the web stand-in (stubs/WebStandIn) in this process on a free loopback port, over a fresh temporary
    /// folder, and stops it when done. Use it as IClassFixture&lt;WebStandInFixture&gt;; put the files the stand-in is
    /// to serve into Folder (see the top of StandInServer.cs for its layout).
    /// </summary>
    public sealed class WebStandInFixture : IDisposable
    {
        public WebStandInFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "webstandin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Server = new StandInServer(Folder).Start(0);
        }

        public StandInServer Server { get; private set; }

        public string Folder { get; private set; }

        /// <summary>http://127.0.0.1:port/ , the value every base address setting takes.</summary>
        public string BaseUrl
        {
            get { return Server.BaseUrl; }
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}

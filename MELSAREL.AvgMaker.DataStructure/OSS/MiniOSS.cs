using System.Collections.Generic;

namespace MELSAREL.OSS
{
    /// <summary>
    /// The storage hosts the web service names at start (InitLoadingWindow, get_loadurl): the goods address, the
    /// list of OSS hosts, the index of the one in use and that host.
    /// </summary>
    public static class MiniOSS
    {
        public static string URL = "";

        public static List<string> OSS_LIST = new List<string>();

        public static int NOW_OSS = 0;

        public static string OSS_HOST = "";
    }
}

using System.Collections.Generic;
using MELSAREL.OSS;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A newer version of the editor, as the version check found it: the running and the new version, whether the
    /// update is forced, its description, and the files the updater downloads for it (into the install folder's temp).
    /// </summary>
    public class UpdateInfo
    {
        public string CurrentToolVersion { get; set; }

        public string NewToolVersion { get; set; }

        public bool IsMustUpdate { get; set; }

        public string UpdateDesc { get; set; }

        public List<FileData> DownFileList { get; set; }
    }
}

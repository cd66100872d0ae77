using System.Collections.Generic;

namespace MELSAREL.User.Cloud
{
    /// <summary>
    /// 云端工程的一个版本（CloudOpen的版本列表项）
    /// </summary>
    public class ProjectItem2
    {
        // fileList和time没有读取处，不保存
        public string Guid2 { get; set; }
        public string ProjectName2 { get; set; }
        public string Version2 { get; set; }
        public string GameIndex2 { get; set; }
        /// <summary>
        /// 是否正式发布的版本
        /// </summary>
        public bool IsPmode2 { get; set; }

        public ProjectItem2(string guid, string projectName, List<FileItem> fileList, string version, string time, string gameIndex, bool isPmode)
        {
            Guid2 = guid;
            ProjectName2 = projectName;
            Version2 = version;
            GameIndex2 = gameIndex;
            IsPmode2 = isPmode;
        }
    }
}

using System.Collections.Generic;

namespace MELSAREL.User.Cloud
{
    /// <summary>
    /// 云端工程（CloudOpen的工程列表项）
    /// </summary>
    public class ProjectItem
    {
        public string Guid { get; set; }
        public string ProjectName { get; set; }
        public List<FileItem> FileList { get; set; }

        /// <summary>
        /// time及其后的参数没有读取处，不保存
        /// </summary>
        public ProjectItem(string guid, string projectName, List<FileItem> fileList, string time, string state, string version, string gameIndex, bool isPmode)
        {
            Guid = guid;
            ProjectName = projectName;
            FileList = fileList;
        }
    }
}

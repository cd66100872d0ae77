namespace MELSAREL.User.Cloud
{
    /// <summary>
    /// 云端文件：名称、MD5、是否共享资源（"1"共享，"0"用户文件）
    /// </summary>
    public class FileItem
    {
        public string Name { get; set; }
        public string Md5 { get; set; }
        public string Shared { get; set; }

        /// <summary>
        /// size和最后一个参数没有读取处，不保存
        /// </summary>
        public FileItem(string name, ulong size, string md5, string shared, bool isDown)
        {
            Name = name;
            Md5 = md5;
            Shared = shared;
        }
    }
}

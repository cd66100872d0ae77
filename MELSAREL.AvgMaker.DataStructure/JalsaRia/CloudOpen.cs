namespace JalsaRia
{
    /// <summary>
    /// 云端工程（DownPro只声明了其中的FileItem2列表，不使用成员）
    /// </summary>
    public class CloudOpen
    {
        public class FileItem2
        {
        }
    }
}

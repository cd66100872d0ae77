namespace MELSAREL.User
{
    /// <summary>
    /// 游戏用到的一个文件：本地路径FilePath，发布时的名称Objectname（如graphics/background/a.png）
    /// </summary>
    public class FileActive
    {
        public string FilePath { get; set; }
        public string Objectname { get; set; }
    }
}

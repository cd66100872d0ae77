namespace UpdateSoft
{
    /// <summary>
    /// 需要下载的更新文件信息（版本检查的返回数据）
    /// </summary>
    public class FileInfoData
    {
        public string FileName { get; set; }

        public string FileMd5 { get; set; }

        public long FileSize { get; set; }

        public string DownUrl { get; set; }
    }
}

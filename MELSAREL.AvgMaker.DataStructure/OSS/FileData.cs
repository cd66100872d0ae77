namespace MELSAREL.OSS
{
    /// <summary>
    /// A file to download: its name and size in bytes (the update package of UpdateInfo.DownFileList).
    /// </summary>
    public class FileData
    {
        public string FileName { get; set; }

        public long FileSize { get; set; }
    }
}

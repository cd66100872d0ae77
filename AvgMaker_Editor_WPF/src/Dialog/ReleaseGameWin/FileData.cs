namespace ReleaseGameWin
{
    /// <summary>
    /// One row of the publish check grid (GameCheckPage): the file or item, the message, whether
    /// it blocks publishing, and where it is (scene text and event row) for the jump on
    /// double-click.
    /// </summary>
    public class FileData
    {
        public FileData(bool isRed, string file, string msg, string mapId, int itemIndex)
        {
            this.isRed = isRed;
            this.file = file;
            this.msg = msg;
            this.mapId = mapId;
            this.itemIndex = itemIndex;
        }

        public bool isRed { get; set; }

        public string file { get; set; }

        public string msg { get; set; }

        public string mapId { get; set; }

        public int itemIndex { get; set; }
    }
}

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// An entry of a resource list: the file (or folder) and the text shown for it.
    /// The kind given last (-1 for the list's own entries such as "none" or the parent folder,
    /// 0 for a file or folder) is kept by the lists themselves in their ItemEx.
    /// </summary>
    public class ResItem
    {
        public string FilePath;
        public string Text;

        public ResItem(string filePath, string text, int kind)
        {
            this.FilePath = filePath;
            this.Text = text;
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}

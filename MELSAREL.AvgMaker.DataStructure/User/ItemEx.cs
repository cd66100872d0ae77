namespace MELSAREL.User
{
    /// <summary>
    /// 列表项：显示文字Name，附带数据Tag；IsFloder为项的种类（-1无，0文件夹，1文件，2上一级）
    /// </summary>
    public class ItemEx
    {
        public string Name { get; set; }
        public object Tag { get; set; }
        public int IsFloder { get; set; }

        public ItemEx(string name, object tag)
        {
            Name = name;
            Tag = tag;
        }

        public ItemEx(string name, object tag, int isFloder)
            : this(name, tag)
        {
            IsFloder = isFloder;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// 锁定选项
    /// </summary>
    public class VitLockItem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public VitLockItem()
        {
            
        }
        /// <summary>
        /// 构造函数2
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="value">锁定的改变值</param>
        /// <param name="offset">偏移量</param>
        /// <param name="index">索引</param>
        public VitLockItem(string id, int value, int offset, int index)
        {
            // Stores the values as given, with no checks. The properties below read and write the
            // same fields, so setting them after the parameterless constructor reaches the same
            // state.
            _lock_id = id;
            _lock_value = value;
            _lock_offset = offset;
            _lock_index = index;
        }
        /// <summary>
        /// 锁定选项ID
        /// </summary>
        private string _lock_id;
        /// <summary>
        /// 锁定选项显示值
        /// </summary>
        private int _lock_value;
        /// <summary>
        /// 锁定选项的按钮偏移量
        /// </summary>
        private int _lock_offset;
        /// <summary>
        /// 锁定的选项的索引
        /// </summary>
        private int _lock_index;

        /// <summary>
        /// 锁定选项ID
        /// </summary>
        public string lock_id { get => _lock_id; set => _lock_id = value; }
        /// <summary>
        /// 锁定选项显示值
        /// </summary>
        public int lock_value { get => _lock_value; set => _lock_value = value; }
        /// <summary>
        /// 锁定选项的按钮偏移量
        /// </summary>
        public int lock_offset { get => _lock_offset; set => _lock_offset = value; }
        /// <summary>
        /// 锁定的选项的索引
        /// </summary>
        public int lock_index { get => _lock_index; set => _lock_index = value; }
    }
}

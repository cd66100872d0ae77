using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MELSAREL.User
{
    /// <summary>
    /// 用户习惯设置：皮肤、语言、安全线、批量导入选项、事件菜单布局
    /// </summary>
    [Serializable]
    public class UserTR
    {
        public string SkinPath { get; set; }
        public int LanguageType { get; set; }
        public bool IsBrowser { get; set; }
        public int SafeLineRatio { get; set; }
        public bool NameChangeRow { get; set; }
        public bool UseSetOption { get; set; }
        public bool UseSetStory { get; set; }
        public bool StoryChangeRow { get; set; }
        public ObservableCollection<string> NameIcons { get; set; }
        public ObservableCollection<string> OptionIcons { get; set; }
        public ObservableCollection<string> StoryIcons { get; set; }

        /// <summary>
        /// 高级模式事件菜单：页号 -> 该页上各事件编辑器的位置
        /// </summary>
        public Dictionary<int, List<EventEditorInfo>> UserHabitEventMenuDic { get; set; }
    }

    /// <summary>
    /// 事件菜单中一个事件编辑器的位置
    /// </summary>
    [Serializable]
    public class EventEditorInfo
    {
        public string CurrentEditorTypeStr { get; set; }
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
    }
}

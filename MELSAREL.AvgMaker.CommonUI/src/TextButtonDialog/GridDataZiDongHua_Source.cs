/*
 * GridDataZiDongHua_Source is a bindable row model for a checkable grid. Only IsCheck raises
 * PropertyChanged, so a bound checkbox updates when code changes it. ID, Text and actionNew are
 * plain properties, and later changes to them are not pushed to the UI. VarStrListName is a
 * serializable holder for three string lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELSAREL.AvgMaker.CommonUI.TextButtonDialog
{
    public class GridDataZiDongHua_Source : INotifyPropertyChanged
    {
        private bool _isCheck;
        public bool IsCheck
        {
            get { return this._isCheck; }
            set
            {
                this._isCheck = value;
                // The event stays null until something subscribes, such as a binding. Notification
                // fires on every set, even when the value is unchanged.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCheck"));
                }
            }
        }
        public int ID { get; set; }
        public string Text { get; set; }
        public DataStructure.MELSARELAnimationFormatNew.ActionNew actionNew { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// The three lists start as null until assigned, so readers must check for null before
    /// enumerating.
    /// </summary>
    [System.Serializable]
    public class VarStrListName
    {
        /// <summary>
        /// 变量下一级列表
        /// </summary>
        public List<string> VarNamelist { get; set; }
        /// <summary>
        /// 扩展变量列表
        /// </summary>
        public List<string> VarExNamelist { get; set; }
        /// <summary>
        /// 变量字符串下一集列表
        /// </summary>
        public List<string> StrNamelist { get; set; }
    }
}

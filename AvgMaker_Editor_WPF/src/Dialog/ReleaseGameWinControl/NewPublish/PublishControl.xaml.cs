/*
 * A user control whose constructor only loads its XAML layout. It exposes SetProName, a public
 * field of the SetProjectName delegate type, through which outside code can be handed a project
 * name string. Because it is a plain field rather than an event, assigning it replaces any earlier
 * handler, and it stays null until something is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl.NewPublish
{
    /// <summary>
    /// 剧本上传
    /// </summary>
    public partial class PublishControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PublishControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitLoad()
        {
        }

        #region 按钮命令



        #region 事件
        /// <summary>
        /// 设置字符串的委托
        /// </summary>
        /// <param name="projectName">项目名</param>
        public delegate void SetProjectName(string projectName);
        /// <summary>
        /// 设置字符串的事件
        /// </summary>
        public SetProjectName SetProName;
        #endregion
        #region 初始化完毕



        #endregion
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}

/*
 * A user control with no logic in its code-behind; its constructor just calls InitializeComponent
 * to build the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl.NewPublish
{
    /// <summary>
    /// 选书详细说明
    /// </summary>
    public partial class DetailControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DetailControl()
        {
            InitializeComponent();
        }
    }
}

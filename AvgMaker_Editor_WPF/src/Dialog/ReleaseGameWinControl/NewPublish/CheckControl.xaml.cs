/*
 * A user control whose code-behind only loads its XAML layout through InitializeComponent in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl.NewPublish
{
    /// <summary>
    /// 上传准备
    /// </summary>
    public partial class CheckControl : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckControl()
        {
            InitializeComponent();
        }
    }
}

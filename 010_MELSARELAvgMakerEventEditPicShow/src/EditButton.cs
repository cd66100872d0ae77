namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;

    /// <summary>
    /// EditButton.xaml 的交互逻辑
    /// </summary>
    public partial class EditButton : UserControl
    {
        /// <summary>
        /// 初始化 EditButton 类的新实例。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EditButton()
        {
            // Must run before anything touches MainButton, since that field is only assigned when
            // the XAML is loaded here.
            this.InitializeComponent();
        }
    }
}

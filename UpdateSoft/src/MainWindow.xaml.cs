using System.Windows;

namespace UpdateSoft
{
    /// <summary>
    /// 更新窗口：显示 MainViewModel 的进度，依次验证参数、关闭主程序、检查版本
    /// （检查版本之后的下载、解压、启动新版本由 MainViewModel 自己接着做）
    /// </summary>
    public partial class MainWindow : Window
    {
        private MainViewModel model = new MainViewModel();

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = model;
            this.Loaded += MainWindow_Loaded;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (model.ValidateArgs() && model.KillMainProcess())
            {
                model.CheckVersion();
            }
            else
            {
                this.Close();
            }
        }
    }
}

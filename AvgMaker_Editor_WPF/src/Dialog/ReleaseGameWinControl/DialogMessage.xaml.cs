/*
 * A dialog window that shows the text given to its constructor and closes with a true result when
 * OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    /// <summary>
    /// DialogMessage.xaml 的交互逻辑
    /// </summary>
    public partial class DialogMessage : Window
    {

        //构造函数使用，初始化窗口信息用
        public DialogMessage(string content)
        {
            InitializeComponent();
            txtMessage.Text = content;
        }


        //处理窗口按键
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}

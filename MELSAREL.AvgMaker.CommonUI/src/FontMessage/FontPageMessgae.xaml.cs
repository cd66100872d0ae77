/*
 * Shows a small prompt window that keeps the font name it was given. Clicking the link-style label
 * opens FontDeclaration prefilled with that name, but only when GlobalStaticVar.userInfo is set.
 * Without it, a login prompt appears and this window stays open. The label changes color on hover,
 * and the button simply closes the window.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.MessageBox;
using MELSAREL.User;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace MELSAREL.AvgMaker.CommonUI.FontMessage
{
    public partial class FontPageMessgae : BaseWindow
    {
        private string fontName;

        public FontPageMessgae(string name)
        {
            InitializeComponent();
            fontName = name;
        }

        private void Label_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover turns the label blue, and the leave handler below restores the light-blue
            // #4DBEF0.
            lable.Foreground = Brushes.Blue;
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            lable.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4DBEF0"));
        }       

        private void lable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GlobalStaticVar.userInfo == null)
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "请先登录，再进行字体申报。", 1, 3, false);
                mbx.ShowDialog();
                return;
            }
            FontDeclaration fontShow = new FontDeclaration(fontName);
            // ShowDialog blocks until the declaration window closes. This window then closes
            // whether or not the submission succeeded.
            fontShow.ShowDialog();
            this.Close();           
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

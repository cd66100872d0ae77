/*
 * Collects a real name and an ID card number in a WPF dialog and submits them to a server
 * endpoint, together with the session id and uid passed to the constructor. Both text boxes show
 * grey placeholder text while empty. The focus handlers remove and restore that placeholder, and
 * the OK handler treats it as empty input. The parsed JSON reply decides which message is shown
 * and whether the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using JalsaRia;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.User.Windows
{
    /// <summary>
    /// RealNameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealNameWindow : Window
    {
        /// <summary>
        /// Set once by the constructor and read only when BtnOk_Click builds the request query.
        /// </summary>
        string sessin_id;
        string _uid;
        public RealNameWindow(string sessinid,string uid)
        {
            sessin_id = sessinid;
            _uid = uid;
            this.InitializeComponent();
        }
        
        private void btnCancle_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }



        private void BtnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The LostFocus handler writes the placeholder back into an empty box, so a box the
            // user never filled holds the placeholder rather than an empty string.
            if (this.RealName.Text == "请输入姓名" || this.RealName.Text == "")
            {
                MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "请输入姓名");
                mbex.ShowDialog();
                return;
            }
            if (this.RealNameNo.Text == "请输入身份证号" || this.RealNameNo.Text == "")
            {
                MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "请输入身份证号");
                mbex.ShowDialog();
                return;
            }

            string realno = this.RealNameNo.Text;
            string name = this.RealName.Text;

            // Fields are joined as key=value pairs separated by '&'. The result of
            // RENVALOR.Utils.GetSortString then replaces this string before it is appended to the
            // endpoint path.
            string url = "sessionid=" + sessin_id + "&id_card=" + realno + "&name=" + name + "&uid="+_uid;
            url = RENVALOR.Utils.GetSortString(url);
            url = WebClass.BASE_CG + "interapi/sso/v2/user/set_user_real_name?" + url;
            Hashtable ht;
            int errorType;
            // errorType is not inspected afterwards; a null table from parsing is handled below as
            // a failed verification.
            ht = WebClass.jsonToHash(WebClass.FetchUrl(url, out errorType));

            if (ht != null)
            {
                // A ret of "1" shows the server's msg and closes the dialog. Any other ret shows
                // msg but leaves the dialog open so the input can be corrected and resent.
                if (ht["ret"].ToString() == "1")
                {
                    MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), ht["msg"].ToString());
                    mbex.ShowDialog();
                    this.Close();
                }
                else
                {
                    MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), ht["msg"].ToString());
                    mbex.ShowDialog();
                }
            }
            else
            {
                // With no parsed reply, a fixed failure message is shown and the dialog closes.
                MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "验证失败！");
                mbex.ShowDialog();
                this.Close();
            }
        }



        private void RealName_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.RealName.Text == "请输入姓名")
            {
                this.RealName.Text = "";
                // Typed text is black; the placeholder uses grey (195,195,196), as set in the
                // LostFocus handlers.
                this.RealName.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }

        private void RealName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.RealName.Text == "")
            {
                this.RealName.Text = "请输入姓名";
                this.RealName.Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 196));
            }
        }

        private void RealNameNo_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.RealNameNo.Text == "请输入身份证号")
            {
                this.RealNameNo.Text = "";
                this.RealNameNo.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }

        private void RealNameNo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.RealNameNo.Text == "")
            {
                this.RealNameNo.Text = "请输入身份证号";
                this.RealNameNo.Foreground = new SolidColorBrush(Color.FromRgb(195, 195, 196));
            }
        }

        private void RealNameNo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only top-row and numpad digits, Backspace, Left, Right and X pass through. Even
            // these are blocked while any modifier such as Shift or Ctrl is held, so Ctrl+V paste
            // and shifted keys are rejected.
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.X)
            {
                if (!ModifierKeys.None.Equals(e.KeyboardDevice.Modifiers))
                    e.Handled = true;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}

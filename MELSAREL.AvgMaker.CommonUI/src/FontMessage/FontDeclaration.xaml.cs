using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using System.Collections;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using JalsaRia;

namespace MELSAREL.AvgMaker.CommonUI.FontMessage
{
    public partial class FontDeclaration : BaseWindow
    {
        public FontDeclaration(string fontName)
        {
            InitializeComponent();
            this.fontname.Text = fontName;
        }
        /// <summary>
        /// Failure reason written by addFont and read by BtnOk_Click right after a false return; it
        /// is not cleared between attempts, so it is only meaningful after a failure.
        /// </summary>
        string msg = "";

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "字体申报";
        }

        /// <summary>
        /// Together with the Unchecked handler, this keeps the OK button enabled exactly while the
        /// checkbox is ticked.
        /// </summary>
        private void checkboxOk_Checked(object sender, RoutedEventArgs e)
        {
            this.BtnOk.IsEnabled = true;
        }

        private void checkboxOk_Unchecked(object sender, RoutedEventArgs e)
        {
            this.BtnOk.IsEnabled = false;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in field order and stop at the first empty field, focusing it. Only an
            // exactly empty string fails, so whitespace-only text passes.
            if (this.fontname.Text == "")
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "字体名称不能为空", 1, 3, false);
                mbx.ShowDialog();
                this.fontname.Focus();
                return;
            }
            if (this.fontAddress.Text == "")
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "官方下载地址链接不能为空", 1, 3, false);
                mbx.ShowDialog();
                this.fontAddress.Focus();
                return;
            }
            if (this.fontBanquanAddress.Text == "")
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "免版权说明链接不能为空", 1, 3, false);
                mbx.ShowDialog();
                this.fontBanquanAddress.Focus();
                return;
            }

            // addFont performs a blocking network call, so the window does not respond until the
            // server answers or the request throws.
            if (addFont())
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "字体提交成功！\r\n编辑会在5个工作日内进行审核～有问题请联系客服。", 1, 3, false);
                mbx.ShowDialog();
                this.Close();
            }
            else
            {
                MessageBoxEx mbx = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "字体提交失败！\r\n" + msg, 1, 3, false);
                mbx.ShowDialog();
            }
        }

        /// <summary>
        /// 提交字体审核
        /// </summary>
        /// <returns></returns>
        private bool addFont()
        {
            try
            {
                // Each user-entered value is URL-encoded as UTF-8, so a name such as "A&B" is sent
                // as "A%26B" and cannot split the query string. If userInfo is null, the property
                // access throws and the catch below reports the generic error.
                string reqUrl = JalsaRia.WebClass.BASE_CG + "/interapi/project/v1/file/add_font?sessionid=" + GlobalStaticVar.userInfo.SessionId + "&font_name=" +
                    HttpUtility.UrlEncode(this.fontname.Text, Encoding.UTF8) + "&download_url=" + HttpUtility.UrlEncode(this.fontAddress.Text, Encoding.UTF8) + "&copyright_url=" + HttpUtility.UrlEncode(this.fontBanquanAddress.Text, Encoding.UTF8);
                WebClient client = new WebClient();
                client.Credentials = CredentialCache.DefaultCredentials;
                StringBuilder reqBuilder = new StringBuilder();
                reqBuilder.Append(reqUrl);
              
                // DownloadData issues a GET and returns the response body. An HTTP error status or
                // a network failure throws rather than returning, so it ends up in the catch.
                byte[] responseData = client.DownloadData(reqBuilder.ToString());

                if (responseData != null)
                {
                    Hashtable responceHash = JalsaRia.WebClass.jsonToHash(Encoding.UTF8.GetString(responseData));
                    if (responceHash != null)
                    {
                        // Success requires "ret" to stringify to "1". If the key is absent, the
                        // indexer yields null, ToString throws, and the catch supplies the generic
                        // message.
                        if (responceHash["ret"].ToString() == "1")
                        {
                            return true;
                        }
                        else
                        {
                            // The server's own "msg" text is what the user sees after the failure
                            // prefix.
                            msg = responceHash["msg"].ToString();
                            return false;
                        }
                    }
                    else
                    {
                        msg = "接口返回异常！";
                        return false;
                    }
                }
                else
                {
                    msg = "接口返回异常！";
                    return false;
                }
            }
            catch
            {
                // Every exception collapses into the same generic message used for an unparseable
                // or null response, so the cause is not shown.
                msg = "接口返回异常！";
                return false;
            }
        }
    }
}

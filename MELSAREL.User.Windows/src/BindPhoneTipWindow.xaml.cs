using System.Windows;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;

namespace MELSAREL.User.Windows
{
    /// <summary>
    /// Asks the user to bind a phone to the account before publishing (PublishGameClass.BindPhone):
    /// the account site opens to bind it, and "bound" asks the server again. isBindSuccess tells the
    /// caller whether the account has a bound phone now.
    /// </summary>
    public partial class BindPhoneTipWindow : Window
    {
        public bool isBindSuccess = false;

        public BindPhoneTipWindow()
        {
            this.InitializeComponent();
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnBind_Click(object sender, RoutedEventArgs e)
        {
            WebClass.OpenNetwork(WebClass.BASE_PASSPORT);
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (UserFunction.HaveBindedPhone(GlobalStaticVar.userInfo.UID.ToString(), GlobalTempVar.ToolVersion, out _) == 0)
            {
                isBindSuccess = true;
                this.Close();
                return;
            }
            MessageBoxEx mbex = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_BANGDINGSHIBAI"));
            mbex.ShowDialog();
        }
    }
}

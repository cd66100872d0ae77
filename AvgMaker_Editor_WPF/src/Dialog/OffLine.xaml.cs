using System;
using System.Text;
using System.Windows;
using Material;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.User;

namespace AvgMaker_Editor_WPF.Dialog
{
    public delegate void LogInEventHandler(UserInfo user);

    /// <summary>
    /// Shown where a job needs a signed-in user and there is none. Sign-in goes through the
    /// material library's sign-in window (LoginWindow, the same request to the sign-in service);
    /// its user is handed to logIn (MainWindow.Login keeps it in GlobalStaticVar.userInfo).
    /// </summary>
    public partial class OffLine : BaseWindow
    {
        public event LogInEventHandler logIn;

        public OffLine()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.session = null;
            new LoginWindow().ShowDialog();
            if (string.IsNullOrEmpty(LoginWindow.session))
            {
                return;
            }
            // LoginWindow keeps the name and password Base64-encoded.
            logIn?.Invoke(new UserInfo
            {
                UID = LoginWindow.uid,
                SessionId = LoginWindow.session,
                UserName = Encoding.Default.GetString(Convert.FromBase64String(LoginWindow.user)),
                Password = Encoding.Default.GetString(Convert.FromBase64String(LoginWindow.password))
            });
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

using System.Linq;
using System.Windows.Forms;
using Material;
using WebStandIn;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The editor's sign-in (OffLine, a WPF dialog) goes through the material library's sign-in
    /// window, LoginWindow (WinForms, runs under Mono and Xvfb), against the web stand-in. Alone
    /// in the Project collection: LoginWindow keeps the user in static fields.
    /// </summary>
    [Collection("Project")]
    public class SignInTests : IClassFixture<WebStandInFixture>
    {
        private readonly WebStandInFixture web;

        public SignInTests(WebStandInFixture web)
        {
            this.web = web;
        }

        /// <summary>Signs in as OffLine does (no user before), closing the refusal's message box as the user would.</summary>
        private static void SignIn(string user, string password)
        {
            LoginWindow.session = null;
            using (LoginWindow login = new LoginWindow())
            using (Timer closeMessage = new Timer { Interval = 200 })
            {
                closeMessage.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList().ForEach(f => f.Close());
                closeMessage.Start();
                login.Show();
                login.Controls.Find("txtBoxUser", true).Single().Text = user;
                login.Controls.Find("txtBoxPassWord", true).Single().Text = password;
                ((Button)login.Controls.Find("button1", true).Single()).PerformClick();
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheTestUserSignsIn()
        {
            LoginWindow.BASE_CG = web.BaseUrl;

            SignIn(StandInServer.TestUser, "wrong");
            Assert.Null(LoginWindow.session);

            SignIn(StandInServer.TestUser, StandInServer.TestPassword);
            Assert.Equal(StandInServer.TestUid, LoginWindow.uid);
            Assert.Equal(web.Server.SessionId, LoginWindow.session);
        }
    }
}

/*
 * Lets the user choose between two skin stylesheets. On load it checks the radio button that
 * matches the saved skin path. On OK it applies the chosen stylesheet through the App and stores
 * the same path on the shared user settings before closing. Cancel closes without changes.
 */
using MELSAREL.User;
using AvgMaker_Editor_WPF;
using System.Windows;
using System.Windows.Controls;
/// <summary>
/// 程序皮肤设置窗体
/// </summary>
namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// SetSkinWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetSkinWindow : Window
    {
        public SetSkinWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            // When newskin is not checked, the default common-style stylesheet is applied instead.
            if (newskin.IsChecked.Value)
            {
                ((App)Application.Current).AppSkin("\\StaticResource\\Style\\Skinone.xaml", RECOURCE_TYPE.SKIN);
                // The saved string must match the literal compared in Window_Loaded, or the wrong
                // button is preselected next time.
                GlobalStaticVar.UserTR.SkinPath = "\\StaticResource\\Style\\Skinone.xaml";
            }
            else {
                ((App)Application.Current).AppSkin("\\StaticResource\\Style\\common-style.xaml",RECOURCE_TYPE.SKIN);
                GlobalStaticVar.UserTR.SkinPath = "\\StaticResource\\Style\\common-style.xaml";
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With no user settings or an empty path, neither button is set here.
            if (GlobalStaticVar.UserTR != null && GlobalStaticVar.UserTR.SkinPath != null && GlobalStaticVar.UserTR.SkinPath.Length > 0)
            {
                if (GlobalStaticVar.UserTR.SkinPath == "\\StaticResource\\Style\\common-style.xaml")
                {
                    rad_default.IsChecked = true;
                }
                else {
                    // Any saved path other than common-style, Skinone included, selects newskin.
                    newskin.IsChecked = true;
                }
            }
        }
    }
}

/*
 * Starts the updater only when the first command-line argument holds pipe-separated fields,
 * copying them into GlobalCache's static fields before opening MainWindow; otherwise no window is
 * shown here.
 */
using System.Windows;

namespace UpdateSoft
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // IndexOf must be greater than 0, so an argument that begins with '|' is treated the
            // same as one with no '|' at all.
            if (e.Args != null && e.Args.Length > 0 && e.Args[0].IndexOf("|") > 0)
            {
                try
                {
                    string[] args = e.Args[0].Split('|'); //固件版本,主工具名, 工具Processid , 更新网站 , 错误上报网站，最新固件版本
                    if (args != null && args.Length >= 6)
                    {
                        GlobalCache.CurrentToolVersion = args[0];
                        GlobalCache.MainToolName = args[1];
                        GlobalCache.MainToolProcessId = long.Parse(args[2]);
                        GlobalCache.WebSiteUrl = args[3];
                        GlobalCache.CGSiteUrl = args[4];
                        GlobalCache.NewToolVersion = args[5];
                        new MainWindow().Show();
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception raised in the try block, including one from creating
                    // MainWindow, shows this message and exits with code 0.
                    MessageBox.Show("传入的进程Id不是数字!" + ex.Message);
                    Application.Current.Shutdown();
                    System.Environment.Exit(0);
                }
                base.OnStartup(e);
            }
        }
    }
}

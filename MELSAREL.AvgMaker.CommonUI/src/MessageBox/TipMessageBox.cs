using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.MessageBox
{
    /// <summary>
    /// Tells that a newer version of the editor is out and offers to update. Updating starts the
    /// updater set by SetUpdateExe with the argument "curVer|exe|pid|website|cg|newVer" (the same
    /// one InitLoadingWindow gives it); the updater then closes the editor. IsUpdate tells whether
    /// the updater was started. Without canSkip the box has no "later" button.
    /// </summary>
    public class TipMessageBox : Window
    {
        public bool IsUpdate;

        private readonly string newVersion;
        private readonly string currentVersion;
        private readonly string website;
        private readonly string cg;
        private readonly string processId;
        private string updateExe = "";
        private UpdateInfo updateInfo;
        private readonly Button updateButton;

        public TipMessageBox(string newVersion, string currentVersion, string updateDesc, bool canSkip, string website, string cg, string processId)
        {
            this.newVersion = newVersion;
            this.currentVersion = currentVersion;
            this.website = website;
            this.cg = cg;
            this.processId = processId;

            this.Title = "发现新版本";
            this.Width = 420;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            DockPanel panel = new DockPanel { Margin = new Thickness(12) };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            StackPanel text = new StackPanel();
            text.Children.Add(new TextBlock { Text = "当前版本：" + currentVersion + "    最新版本：" + newVersion, FontWeight = FontWeights.Bold });
            text.Children.Add(new TextBox { Text = updateDesc, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, Height = 160, Margin = new Thickness(0, 8, 0, 0), VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            panel.Children.Add(text);

            this.updateButton = new Button { Content = "立即更新", MinWidth = 90, IsDefault = true };
            this.updateButton.Click += (sender, e) => this.StartUpdate();
            buttons.Children.Add(this.updateButton);
            if (canSkip)
            {
                Button laterButton = new Button { Content = "以后再说", MinWidth = 90, Margin = new Thickness(8, 0, 0, 0), IsCancel = true };
                laterButton.Click += (sender, e) => this.Close();
                buttons.Children.Add(laterButton);
            }
            this.Content = panel;
        }

        public void SetUpdateExe(string exe)
        {
            this.updateExe = exe;
        }

        public void SetUpdateInfo(UpdateInfo info)
        {
            this.updateInfo = info;
        }

        /// <summary>
        /// True when the update package is not downloaded yet: the updater downloads it first.
        /// </summary>
        public void IsMustDownUpdateFile(bool isMustDown)
        {
            this.updateButton.Content = isMustDown ? "下载并更新" : "立即更新";
        }

        private void StartUpdate()
        {
            if (string.IsNullOrEmpty(this.updateExe) || !File.Exists(this.updateExe))
            {
                MessageBoxEx box = new MessageBoxEx(this.Title, "", "找不到更新程序：" + this.updateExe, MELSARELMessageBoxIcon.Error, MELSARELMessageBoxButtons.OK);
                box.ShowDialog();
                return;
            }
            string current = this.updateInfo != null ? this.updateInfo.CurrentToolVersion : this.currentVersion;
            Process.Start(this.updateExe, current + "|" + "AvgMaker_Editor_WPF.exe" + "|" + this.processId + "|" + this.website + "|" + this.cg + "|" + this.newVersion);
            this.IsUpdate = true;
            this.Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI.TextButtonDialog
{
    /// <summary>
    /// Picks a sound of the project: the files under Audio\&lt;folder&gt;, which can be listened
    /// to at the given volume (0-100) before choosing. After ShowDialog, isOk tells whether a
    /// choice was made and selectNamePath is the full path of the file, or "" for "none".
    /// </summary>
    public class MusicDialog : Window
    {
        public bool isOk;
        public string selectNamePath = "";

        private const string NoneName = "（无）";
        private readonly string rootFolder;
        private readonly ListBox listBox;
        private readonly MediaPlayer player = new MediaPlayer();

        public MusicDialog(string folder, string currentFile, int volume)
        {
            this.Title = "选择音乐";
            this.Width = 360;
            this.Height = 440;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.rootFolder = Path.Combine(GlobalTempVar.ProjectPath ?? "", "Audio", folder ?? "");
            this.player.Volume = Math.Min(Math.Max(volume, 0), 100) / 100.0;

            List<string> names = new List<string> { NoneName };
            names.AddRange(PictruesDialog.GetFiles(this.rootFolder, new[] { ".mp3", ".wav", ".ogg", ".wma", ".mid" }));
            this.listBox = new ListBox { ItemsSource = names, Margin = new Thickness(8) };
            this.listBox.MouseDoubleClick += (sender, e) => this.Accept();
            if (!string.IsNullOrEmpty(currentFile) && names.Contains(Path.GetFileName(currentFile)))
            {
                this.listBox.SelectedItem = Path.GetFileName(currentFile);
            }

            Button play = new Button { Content = "试听", Width = 75, Margin = new Thickness(0, 0, 8, 0) };
            play.Click += (sender, e) => this.Play();
            Button stop = new Button { Content = "停止", Width = 75, Margin = new Thickness(0, 0, 8, 0) };
            stop.Click += (sender, e) => this.player.Stop();
            Button ok = new Button { Content = "确定", Width = 75, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            ok.Click += (sender, e) => this.Accept();
            Button cancel = new Button { Content = "取消", Width = 75, IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8, 0, 8, 8) };
            buttons.Children.Add(play);
            buttons.Children.Add(stop);
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(this.listBox);
            this.Content = panel;
            this.Closed += (sender, e) => this.player.Close();
        }

        private void Play()
        {
            string name = this.listBox.SelectedItem as string;
            if (name == null || name == NoneName)
            {
                return;
            }
            this.player.Open(new Uri(Path.Combine(this.rootFolder, name)));
            this.player.Play();
        }

        private void Accept()
        {
            string name = this.listBox.SelectedItem as string;
            if (name == null)
            {
                return;
            }
            this.selectNamePath = name == NoneName ? "" : Path.Combine(this.rootFolder, name);
            this.isOk = true;
            this.DialogResult = true;
        }
    }
}

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The music track of an animation: the name of its music (a path under the project's Audio
    /// folder, or none), which can be listened to.
    /// </summary>
    public class GifBgmControl : UserControl
    {
        private readonly TextBlock name = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        private readonly Button play = new Button { Content = "▶", Width = 24 };
        private readonly MediaPlayer player = new MediaPlayer();
        private string path = "";
        private bool isPlaying;

        public GifBgmControl()
        {
            this.play.Click += (sender, e) => this.Toggle();
            DockPanel panel = new DockPanel { Background = Brushes.Transparent, MinHeight = 24 };
            DockPanel.SetDock(this.play, Dock.Left);
            panel.Children.Add(this.play);
            panel.Children.Add(this.name);
            this.Content = panel;
            this.Unloaded += (sender, e) => this.player.Close();
        }

        /// <summary>Shows the music of the animation ("" or null for none) and stops playing.</summary>
        public void InitBgm(string bgmPath)
        {
            this.player.Stop();
            this.isPlaying = false;
            this.path = bgmPath ?? "";
            this.name.Text = this.path.Length == 0 ? "（无音乐）" : Path.GetFileName(this.path);
            this.play.IsEnabled = this.path.Length > 0;
            this.play.Content = "▶";
        }

        private void Toggle()
        {
            if (this.isPlaying)
            {
                this.player.Stop();
                this.isPlaying = false;
                this.play.Content = "▶";
                return;
            }
            string full = Path.IsPathRooted(this.path) ? this.path : Path.Combine(GlobalTempVar.ProjectPath ?? "", "Audio", this.path);
            if (!File.Exists(full))
            {
                return;
            }
            this.player.Open(new Uri(full));
            this.player.Play();
            this.isPlaying = true;
            this.play.Content = "■";
        }
    }
}

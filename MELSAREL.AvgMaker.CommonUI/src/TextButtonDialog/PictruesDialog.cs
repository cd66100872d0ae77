using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.TextButtonDialog
{
    /// <summary>
    /// Picks a picture of the project: the files under Graphics\&lt;folder&gt; (sub folders
    /// included, or the files named by extensions such as "*.oaf2" when the folder is "Oafs"),
    /// with a preview. After ShowDialog, ok tells whether a choice was made and selectFileName is
    /// the full path of the picture, or "" when "none" was chosen (offered when isCanNone).
    /// The last two arguments are part of the call shape; the callers pass false and the dialog
    /// does not use them.
    /// </summary>
    public class PictruesDialog : Window
    {
        public bool ok;
        public string selectFileName = "";

        private const string NoneName = "（无）";
        private readonly string rootFolder;
        private readonly ListBox listBox;
        private readonly Image preview;

        public PictruesDialog(string folder, string currentFile, bool isCanNone, bool flag, bool flag2)
        {
            this.Title = "选择图片";
            this.Width = 640;
            this.Height = 460;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.rootFolder = Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", folder ?? "");

            List<string> names = new List<string>();
            if (isCanNone)
            {
                names.Add(NoneName);
            }
            names.AddRange(GetFiles(this.rootFolder, folder == "Oafs" ? new[] { ".oaf2" } : new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif" }));

            this.listBox = new ListBox { ItemsSource = names, Width = 220, Margin = new Thickness(8) };
            this.preview = new Image { Stretch = System.Windows.Media.Stretch.Uniform, Margin = new Thickness(8) };
            this.listBox.SelectionChanged += (sender, e) => this.ShowPreview();
            this.listBox.MouseDoubleClick += (sender, e) => this.Accept();
            string current = this.ToName(currentFile);
            if (current != null && names.Contains(current))
            {
                this.listBox.SelectedItem = current;
                this.listBox.ScrollIntoView(current);
            }

            Button okButton = new Button { Content = "确定", Width = 75, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            okButton.Click += (sender, e) => this.Accept();
            Button cancel = new Button { Content = "取消", Width = 75, IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8, 0, 8, 8) };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancel);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(this.listBox, Dock.Left);
            panel.Children.Add(buttons);
            panel.Children.Add(this.listBox);
            panel.Children.Add(new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(0, 8, 8, 8), Child = this.preview });
            this.Content = panel;
        }

        /// <summary>
        /// The files of the folder and its sub folders with one of the extensions, as paths
        /// relative to the folder.
        /// </summary>
        internal static List<string> GetFiles(string folder, string[] extensions)
        {
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => f.Substring(folder.Length).TrimStart('\\', '/'))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private string ToName(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            string full = Path.IsPathRooted(file) ? file : Path.Combine(this.rootFolder, file);
            return full.StartsWith(this.rootFolder, StringComparison.OrdinalIgnoreCase) ? full.Substring(this.rootFolder.Length).TrimStart('\\', '/') : Path.GetFileName(file);
        }

        private void ShowPreview()
        {
            string name = this.listBox.SelectedItem as string;
            this.preview.Source = name == null || name == NoneName || name.EndsWith(".oaf2") ? null : ImageClass.LoadBitmapSource(Path.Combine(this.rootFolder, name));
        }

        private void Accept()
        {
            string name = this.listBox.SelectedItem as string;
            if (name == null)
            {
                return;
            }
            this.selectFileName = name == NoneName ? "" : Path.Combine(this.rootFolder, name);
            this.ok = true;
            this.DialogResult = true;
        }
    }
}

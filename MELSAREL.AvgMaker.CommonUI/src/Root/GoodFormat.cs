using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// Lets the user choose a mall format (a ready-made layout of the mall) for the project's
    /// mall. The formats are the files of the editor's MallFormat folder (placed there with the
    /// mall files of an update), each a FormatModel written by the binary formatter; its preview
    /// picture is a path in that folder or an address. After ShowDialog returns true,
    /// SelectFormat is the chosen format's mall.
    /// </summary>
    public class GoodFormat : Window
    {
        public GameMallNewModel SelectFormat;

        private readonly List<FormatModel> formats = new List<FormatModel>();
        private readonly ListBox list = new ListBox { Width = 220, Margin = new Thickness(8) };
        private readonly Border preview = new Border { Margin = new Thickness(0, 8, 8, 8), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };

        internal static readonly string FormatFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MallFormat");

        public GoodFormat(int goodsCount, GameMallNewModel current)
        {
            this.Title = "选择版式";
            this.Width = 720;
            this.Height = 480;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SelectFormat = current;
            if (Directory.Exists(FormatFolder))
            {
                foreach (string file in Directory.GetFiles(FormatFolder).OrderBy(f => f))
                {
                    try
                    {
                        using (FileStream stream = File.OpenRead(file))
                        {
                            FormatModel format = new BinaryFormatter().Deserialize(stream) as FormatModel;
                            if (format != null && format.MallNewModel != null)
                            {
                                this.formats.Add(format);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A file that is not a format is not offered.
                    }
                }
            }
            this.list.ItemsSource = this.formats.Select(f => (f.Goods_name ?? "") + "（" + f.MallNewModel.GoodList.Count + "件商品" + (f.MallNewModel.GoodList.Count < goodsCount ? "，不足" : "") + "）  " + (f.Author_name ?? "")).ToList();
            this.list.SelectionChanged += (sender, e) =>
            {
                this.preview.Child = this.list.SelectedIndex < 0 ? null : CreatePreview(480, 360, this.formats[this.list.SelectedIndex].Big_preview_image);
            };
            this.list.MouseDoubleClick += (sender, e) => this.Accept();

            Button ok = new Button { Content = "确定", Width = 75, IsDefault = true, Margin = new Thickness(0, 0, 8, 0) };
            ok.Click += (sender, e) => this.Accept();
            Button cancel = new Button { Content = "取消", Width = 75, IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8, 0, 8, 8) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(this.list, Dock.Left);
            panel.Children.Add(buttons);
            panel.Children.Add(this.list);
            panel.Children.Add(this.preview);
            this.Content = panel;
        }

        /// <summary>
        /// The preview picture of a format (a path in the format folder or an address), fitted
        /// into width x height.
        /// </summary>
        public static UIElement CreatePreview(int width, int height, object picture)
        {
            Image image = new Image { Width = Math.Max(1, width), Height = Math.Max(1, height), Stretch = Stretch.Uniform };
            string source = picture as string;
            if (!string.IsNullOrEmpty(source))
            {
                try
                {
                    Uri uri = Uri.IsWellFormedUriString(source, UriKind.Absolute) ? new Uri(source) : new Uri(Path.Combine(FormatFolder, source));
                    image.Source = new BitmapImage(uri);
                }
                catch (Exception)
                {
                    image.Source = null;
                }
            }
            return image;
        }

        private void Accept()
        {
            if (this.list.SelectedIndex < 0)
            {
                return;
            }
            this.SelectFormat = this.formats[this.list.SelectedIndex].MallNewModel;
            this.DialogResult = true;
        }
    }
}

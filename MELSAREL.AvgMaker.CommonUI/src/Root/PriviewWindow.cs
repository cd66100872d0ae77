using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// Shows a finished picture (such as a title screen) at the game screen's size.
    /// </summary>
    public class PriviewWindow : Window
    {
        public PriviewWindow(int width, int height, System.Drawing.Image image)
        {
            this.Title = "预览";
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            BitmapImage bitmap = new BitmapImage();
            if (image != null)
            {
                MemoryStream stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            this.Content = new Image { Source = image == null ? null : bitmap, Width = width, Height = height, Stretch = System.Windows.Media.Stretch.Fill };
        }
    }
}

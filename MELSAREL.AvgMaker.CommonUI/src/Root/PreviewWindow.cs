using System.Windows;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// Shows a preview of a game screen (its Content) in a window of the given size.
    /// </summary>
    public class PreviewWindow : Window
    {
        public PreviewWindow(int width, int height)
        {
            this.Title = "预览";
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Width = width;
            this.Height = height;
        }
    }
}

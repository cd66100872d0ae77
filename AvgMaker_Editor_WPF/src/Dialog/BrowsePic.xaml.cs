/*
 * Pops up an image preview at a given screen position. SetImage sizes the window to the bitmap,
 * capped at 600 pixels wide, sets the image brush and a name label that may be shortened, then
 * makes the window visible. The window hides itself again when it loses focus or the mouse leaves
 * it, so one instance can be shown again by another SetImage call.
 */
using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using AvgMaker_Editor_WPF.Root;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System.Globalization;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// BrowsePic.xaml 的交互逻辑
    /// </summary>
    public partial class BrowsePic : Window
    {
        public BrowsePic(bool isShow = true, string setTitle = "* 可拖拽到屏幕上")
        {
            InitializeComponent();
            showTatle.Text = setTitle;
            // With isShow false, the four grids and both text elements are hidden and only the
            // image stays visible.
            if (!isShow)
            {
                showGrid1.Visibility = Visibility.Hidden;
                showGrid2.Visibility = Visibility.Hidden;
                showGrid3.Visibility = Visibility.Hidden;
                showGrid4.Visibility = Visibility.Hidden;
                showTatle.Visibility = Visibility.Hidden;
                tbImageName.Visibility = Visibility.Hidden;
            }
        }
        #region 显示大图
        /// <summary>
        /// 设置图片
        /// </summary>
        public void SetImage(BitmapImage bi, int left, int top = 90, string name = "")
        {
            int maxWidth = 600;
            if (bi != null)
            {
                Top = top;
                if (bi.PixelWidth <= maxWidth)
                {
                    this.Width = bi.PixelWidth;
                    this.Height = bi.PixelHeight;
                }
                else
                {
                    this.Width = maxWidth;
                    // Keeps the aspect ratio with integer maths: a 1200x800 image becomes 600x400,
                    // since 800 * 600 / 1200 = 400.
                    this.Height = bi.PixelHeight * maxWidth / bi.PixelWidth;
                }
                ShowImage.ImageSource = bi;
                // Called after Width is set, because GetnameString measures the name against the
                // new width.
                this.tbImageName.Text = GetnameString(name);
            }
            else
            {
                ShowImage.ImageSource = null;
                this.tbImageName.Text = "";
            }

            if (this != null)
            {
                this.Visibility = Visibility.Visible;
            }

            // The window opens 3 pixels to the right of the given left edge.
            Left = left + 3;
            Top = top;
            InvalidateVisual();// 刷新 
        }

        /// <summary>
        /// 截取超出预览图宽度的文件名
        /// </summary>
        /// <returns></returns>
        private string GetnameString(string name)
        {
            // Estimates text width as the width of one wide CJK glyph at size 12 times the
            // character count. If a glyph measured 12 px and the window were 600 px wide, 50
            // glyphs would fit, and a 60-character name would become its first 49 characters plus
            // "...".
            FormattedText ft = new FormattedText("槑", CultureInfo.CreateSpecificCulture("zh-cn"),
            System.Windows.FlowDirection.LeftToRight, new Typeface("微软雅黑"), 12, new SolidColorBrush(Colors.IndianRed));
            if (ft.Width * name.Length > this.Width)
            {
                // Returns the full name when not even one glyph fits, so Substring never gets a
                // negative length.
                if ((int)(this.Width / ft.Width) == 0) return name;
                return name.Substring(0, (int)(this.Width / ft.Width) - 1) + "...";
            }
            return name;
        }
        #endregion

        //当本窗口LostFocus时（鼠标选中其他控件时）触发
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this != null)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        //当本窗体失去焦点时（鼠标选中其他窗口时）触发
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this != null)
            {
                this.Visibility = Visibility.Hidden;
            }
        }
    }
}

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.User;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// Pieces shared by the previews of the system screens.
    /// </summary>
    public class MainClass
    {
        /// <summary>
        /// The safe line over a screen preview: a dashed frame around the middle part of the screen
        /// (UserTR.SafeLineRatio percent of its width and height), which shows on every screen
        /// the game is played on.
        /// </summary>
        public static BindItem GetSafeLineBindItem()
        {
            int width = GlobalTempVar.Pdata.Screen_hash.Width;
            int height = GlobalTempVar.Pdata.Screen_hash.Height;
            double ratio = GlobalStaticVar.UserTR.SafeLineRatio / 100.0;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, width, height));
                Pen pen = new Pen(Brushes.Red, 2) { DashStyle = DashStyles.Dash };
                dc.DrawRectangle(null, pen, new Rect(width * (1 - ratio) / 2, height * (1 - ratio) / 2, width * ratio, height * ratio));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return new BindItem(BindType.Image, ImageClass.ConventToBitmapImage(bitmap), new Point(0, 0));
        }
    }
}

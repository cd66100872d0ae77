using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The preview of the old (1.0) in-game mall on the game screen, scaled to fit the control:
    /// its background, the right-hand picture, the flower and its count, its buttons and the
    /// goods; PreviewBuyTip adds the purchase prompt over it.
    /// </summary>
    public class MallContainer : UserControl
    {
        private readonly Canvas screen;

        public MallContainer()
        {
            int width = 800;
            int height = 600;
            if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.Screen_hash != null && GlobalTempVar.Pdata.Screen_hash.Width > 0)
            {
                width = GlobalTempVar.Pdata.Screen_hash.Width;
                height = GlobalTempVar.Pdata.Screen_hash.Height;
            }
            this.screen = new Canvas { Width = width, Height = height, ClipToBounds = true, Background = Brushes.Black };
            this.Content = new Viewbox { Stretch = Stretch.Uniform, Child = this.screen };
        }

        /// <summary>
        /// Draws the mall; with isShowGoods also its goods (each in its box: the box picture, the
        /// goods picture, its name, the flower and its price, and its buy button).
        /// </summary>
        public void DrawAll(GameMallModel mall, bool isShowGoods)
        {
            this.screen.Children.Clear();
            if (mall == null)
            {
                return;
            }
            this.AddPicture("UI", mall.MallBack, 0, 0);
            this.AddPicture("UI", mall.RightHalf, mall.R_x, mall.R_y);
            this.AddPicture("UI", mall.Flower, mall.Fl_x, mall.Fl_y);
            this.AddText("0", mall.RestNum_x, mall.RestNum_y, 0);
            this.AddButton(mall.BuyFlower);
            this.AddButton(mall.CostAuthor);
            this.AddButton(mall.ClosePic);
            if (!isShowGoods)
            {
                return;
            }
            foreach (GoodsDetailModel goods in mall.GoodsList)
            {
                this.AddPicture("UI", goods.GoodsBackPic, goods.X, goods.Y, goods.W, goods.H);
                this.AddPicture("UI", goods.GoodsState == 1 ? goods.GoodsPic : goods.NoUpPic, goods.X + goods.Gp_x, goods.Y + goods.Gp_y, goods.Gp_w, goods.Gp_h);
                this.AddText(goods.GoodsName, goods.X + goods.Gn_x, goods.Y + goods.Gn_y, goods.GoodsFontSize, goods.GoodsFont, goods.GoodsFontColor);
                this.AddPicture("UI", mall.Flower, goods.X + goods.Fl_x, goods.Y + goods.Fl_y);
                this.AddText(goods.GoodsPrice.ToString(), goods.X + goods.Gpr_x, goods.Y + goods.Gpr_y, goods.PriceFontSize);
                if (goods.BuyButton != null)
                {
                    this.AddButton(new AvgButtonIndex(goods.BuyButton.Index, goods.X + goods.BuyButton.X, goods.Y + goods.BuyButton.Y));
                }
            }
        }

        /// <summary>
        /// Shows the purchase prompt (its picture in the middle of the screen with the confirm and
        /// cancel buttons) over the mall.
        /// </summary>
        public void PreviewBuyTip(GameMallModel mall)
        {
            this.DrawAll(mall, true);
            if (mall == null)
            {
                return;
            }
            this.screen.Children.Add(new Border { Width = this.screen.Width, Height = this.screen.Height, Background = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0)) });
            Image tip = this.AddPicture("UI", mall.BuyTips, 0, 0);
            if (tip != null)
            {
                Canvas.SetLeft(tip, (this.screen.Width - tip.Width) / 2);
                Canvas.SetTop(tip, (this.screen.Height - tip.Height) / 2);
            }
            this.AddButton(mall.ConfirmBuy);
            this.AddButton(mall.CancelBuy);
        }

        private Image AddPicture(string folder, FileName file, double x, double y, double width = 0, double height = 0)
        {
            if (file == null || string.IsNullOrEmpty(file.name))
            {
                return null;
            }
            string path = Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", folder, file.name);
            if (!File.Exists(path))
            {
                return null;
            }
            var bitmap = ImageClass.LoadBitmapSource(path);
            if (bitmap == null)
            {
                return null;
            }
            Image image = new Image
            {
                Source = bitmap,
                Stretch = Stretch.Fill,
                Width = width > 0 ? width : bitmap.PixelWidth,
                Height = height > 0 ? height : bitmap.PixelHeight
            };
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);
            this.screen.Children.Add(image);
            return image;
        }

        private void AddButton(AvgButtonIndex button)
        {
            if (button == null || GlobalTempVar.Pdata == null || button.Index < 0 || button.Index >= GlobalTempVar.Pdata.System.Buttons.Count)
            {
                return;
            }
            this.AddPicture("Button", GlobalTempVar.Pdata.System.Buttons[button.Index].NoneImage, button.X, button.Y);
        }

        private void AddText(string text, double x, double y, int fontSize, string fontName = null, string color = null)
        {
            TextBlock block = new TextBlock
            {
                Text = text ?? "",
                Foreground = new SolidColorBrush(string.IsNullOrEmpty(color) ? Colors.White : GameMessageString.StringToColorNew(color))
            };
            if (fontSize > 0)
            {
                block.FontSize = fontSize;
            }
            if (!string.IsNullOrEmpty(fontName))
            {
                block.FontFamily = new FontFamily(fontName);
            }
            Canvas.SetLeft(block, x);
            Canvas.SetTop(block, y);
            this.screen.Children.Add(block);
        }
    }
}

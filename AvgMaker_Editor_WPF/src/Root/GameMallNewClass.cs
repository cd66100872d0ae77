using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using BrineLin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The new (3.0) mall: its default, its conversion from the old (1.0) mall, the resizing of its
    /// goods list, its export and import (.ouisf) and the pictures the mall editors show of it.
    /// Positions of the model are screen positions; a goods' parts lie within its tile (GoodBack).
    /// </summary>
    public class GameMallNewClass
    {
        /// <summary>
        /// What an .ouisf file holds: the mall, the buttons it uses (its indexes point into Buttons)
        /// and its pictures, keyed by their path within the project's Graphics folder.
        /// </summary>
        [Serializable]
        private class MallNewPackage
        {
            public GameMallNewModel Mall;

            public List<AvgButton> Buttons = new List<AvgButton>();

            public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        }

        #region 商城数据
        /// <summary>
        /// Creates the project's new mall (GlobalTempVar.GameMallNew) with six goods laid out for the
        /// screen, and the mall's buttons in the project's button list. With isNotice the open
        /// windows are handed a copy of it (GlobalTempVar.UpdataDeepCopyEvent).
        /// </summary>
        public static void CreateGameMall(bool isNotice)
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            int bt = AddButton();
            GameMallNewModel mall = new GameMallNewModel
            {
                Version = 3,
                MallBack = new FileName(FileName.typeF.GAMEGRAPHICS, "商城背景.png"),
                DecorateBack = new FileName(FileName.typeF.GAMEGRAPHICS, sw > sh ? "商城_立绘.png" : ""),
                Decorate_X = sw * 73 / 100,
                Decorate_Y = sh * 3 / 100,
                GoodAreaBack = new FileName(FileName.typeF.GAMEGRAPHICS, ""),
                GoodAreaBack_X = sw * 6 / 100,
                GoodAreaBack_Y = sh * 20 / 100,
                GoodAreaBack_W = sw * 64 / 100,
                GoodAreaBack_H = sh * 72 / 100,
                ClosePic = new AvgButtonIndex(bt, sw * 90 / 100, sh * 3 / 100),
                PrePic = new AvgButtonIndex(bt + 1, sw * 6 / 100, sh * 93 / 100),
                NextPic = new AvgButtonIndex(bt + 2, sw * 62 / 100, sh * 93 / 100),
                PageX = sw * 36 / 100,
                PageY = sh * 93 / 100,
                PageFont = new FontProperty(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, GlobalTempVar.Pdata.System.FontColor_UI),
                FlowerPic = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_花.png"),
                FlowerFont = new FontProperty(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, GlobalTempVar.Pdata.System.FontColor_UI),
                FlowerOwn_X = sw * 6 / 100,
                FlowerOwn_Y = sh * 5 / 100,
                IsShowGoodName = true,
                IsShowGoodIntro = true,
                IsShowGoodImage = true
            };
            GoodDetailPageModel page = mall.GoodDetailPage;
            page.DetailGraph = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_弹窗背景.png");
            page.PreviewBackGraph = new FileName(FileName.typeF.GAMEGRAPHICS, "");
            page.PreviewBack_X = page.Preview_X = sw * 25 / 100;
            page.PreviewBack_Y = page.Preview_Y = sh * 22 / 100;
            page.PreviewBack_W = page.Preview_W = sw * 20 / 100;
            page.PreviewBack_H = page.Preview_H = sh * 30 / 100;
            page.GoodName_X = sw * 48 / 100;
            page.GoodName_Y = sh * 22 / 100;
            page.GoodIntroView = new Viewport { X = sw * 48 / 100, Y = sh * 30 / 100, Width = sw * 27 / 100, Height = sh * 20 / 100 };
            page.GoodPrice_X = page.Flower_X = sw * 48 / 100;
            page.GoodPrice_Y = page.Flower_Y = sh * 52 / 100;
            page.FlowerTotal_X = sw * 25 / 100;
            page.FlowerTotal_Y = sh * 58 / 100;
            page.BuyCount_X = sw * 48 / 100;
            page.BuyCount_Y = sh * 58 / 100;
            page.Minus_btn = new AvgButtonIndex(bt + 5, sw * 44 / 100, sh * 58 / 100);
            page.Add_btn = new AvgButtonIndex(bt + 6, sw * 54 / 100, sh * 58 / 100);
            page.Ok_btn = new AvgButtonIndex(bt + 3, sw * 56 / 100, sh * 68 / 100);
            page.Cancel_btn = new AvgButtonIndex(bt + 4, sw * 32 / 100, sh * 68 / 100);
            page.IsShowGoodName = true;
            page.IsShowGoodIntro = true;
            page.IsShowGoodImage = true;
            page.IsShowBuyCount = true;
            page.IndexImage = new FileName(FileName.typeF.GAMEGRAPHICS, "");
            for (int i = 1; i <= 6; i++)
            {
                mall.GoodList.Add(NewGood(mall, i, bt + 7));
            }
            mall.GoodList[0].GoodType = GoodsTypeEnum.NITLOCK;
            mall.GoodList[0].IsUnlockSpirit = true;
            mall.GoodList[0].GoodProperty = "2,3,4,5,6";
            mall.GoodList[0].GoodPrice = 25;
            GlobalTempVar.GameMallNew = mall;
            ProjectClass.SetUnSaveText();
            if (isNotice)
            {
                GlobalTempVar.UpdataDeepCopyEvent?.Invoke(ProjectClass.DeepCopy(mall));
            }
        }

        /// <summary>
        /// The old (1.0) mall carried into the new one (GlobalTempVar.GameMallConvert): its pictures,
        /// its close and buy buttons, its purchase prompt and its goods, each goods' parts at their
        /// places on the screen. What the old mall has not (the page buttons, the goods area, the
        /// detail page's layout, the fonts of the page) is taken from gameMallNew, else from the
        /// project's new mall. Neither argument is changed.
        /// </summary>
        public static GameMallNewModel MallToMallNew(GameMallModel gameMall, GameMallNewModel gameMallNew)
        {
            GameMallNewModel mall = (GameMallNewModel)ProjectClass.DeepCopy(gameMallNew ?? GlobalTempVar.GameMallNew);
            if (gameMall == null || mall == null)
            {
                return mall;
            }
            gameMall = (GameMallModel)ProjectClass.DeepCopy(gameMall);
            mall.Version = 3;
            mall.MallBack = gameMall.MallBack;
            mall.DecorateBack = gameMall.RightHalf;
            mall.Decorate_X = gameMall.R_x;
            mall.Decorate_Y = gameMall.R_y;
            mall.IsUseOaf = false;
            mall.FlowerPic = gameMall.Flower;
            mall.FlowerOwn_X = gameMall.Rest_x;
            mall.FlowerOwn_Y = gameMall.Rest_y;
            mall.ClosePic = gameMall.ClosePic;
            mall.GoodDetailPage.DetailGraph = gameMall.BuyTips;
            mall.GoodDetailPage.Ok_btn = gameMall.ConfirmBuy;
            mall.GoodDetailPage.Cancel_btn = gameMall.CancelBuy;
            mall.GoodList = new List<Good>();
            foreach (GoodsDetailModel goods in gameMall.GoodsList ?? new List<GoodsDetailModel>())
            {
                Good good = new Good
                {
                    GoodId = goods.GoodsId,
                    GoodName = goods.GoodsName,
                    GoodIntro = goods.GoodsDescribe,
                    GoodPrice = goods.GoodsPrice,
                    GoodType = goods.GoodsType,
                    Good_Status = goods.GoodsState == 1 ? GoodStatus.NoBuy : GoodStatus.NoUp,
                    CanBuyRepeat = goods.IsRepeatBuy,
                    IsFreeWithTime = goods.IsFree,
                    IsUnlockSpirit = goods.IsNVitLock,
                    GoodProperty = goods.GoodsProperty,
                    PropertyList = (goods.PropertyList ?? new List<GoodsPropertyModel>()).Select(p => new GoodPropertyModel { PropertyId = p.PropertyId, Operation = p.Operation, Number = p.Number }).ToList(),
                    GoodFont = new FontProperty(goods.GoodsFont, goods.GoodsFontSize, goods.GoodsFontColor),
                    GoodIntroFont = new FontProperty(goods.GoodsFont, goods.PriceFontSize, goods.GoodsFontColor),
                    GoodPriceFont = new FontProperty(goods.GoodsFont, goods.PriceFontSize, goods.GoodsFontColor),
                    GoodBack = goods.GoodsBottom,
                    GoodBack_X = goods.X,
                    GoodBack_Y = goods.Y,
                    GoodBack_W = goods.W,
                    GoodBack_H = goods.H,
                    PreviewBack = goods.GoodsBackPic,
                    PreviewBack_X = goods.X + goods.Gp_x,
                    PreviewBack_Y = goods.Y + goods.Gp_y,
                    PreviewBack_W = goods.Gp_w,
                    PreviewBack_H = goods.Gp_h,
                    Preview = goods.GoodsPic,
                    Preview_X = goods.X + goods.Gp_x,
                    Preview_Y = goods.Y + goods.Gp_y,
                    Preview_W = goods.Gp_w,
                    Preview_H = goods.Gp_h,
                    GoodName_X = goods.X + goods.Gn_x,
                    GoodName_Y = goods.Y + goods.Gn_y,
                    Flower_X = goods.X + goods.Fl_x,
                    Flower_Y = goods.Y + goods.Fl_y,
                    GoodPrice_X = goods.X + goods.Gpr_x,
                    GoodPrice_Y = goods.Y + goods.Gpr_y,
                    BuyBtn = new AvgButtonIndex(goods.BuyButton.Index, goods.X + goods.BuyButton.X, goods.Y + goods.BuyButton.Y),
                    BoughtBtn = goods.BeBuyButton,
                    NoUpPic = goods.NoUpPic
                };
                mall.GoodList.Add(good);
            }
            return mall;
        }

        /// <summary>
        /// Gives the mall count goods: new goods take the next free ids and the place of the page
        /// they fall on (the page holds six, laid out as the goods of the first page are); goods
        /// beyond count are removed from the end, and a bundle keeps only the ids of the goods that
        /// remain. upcount is the count before the change.
        /// </summary>
        public static void UpdateGoodsDetail(GameMallNewModel game, int count, int upcount)
        {
            if (count > game.GoodList.Count)
            {
                int buyIndex = game.GoodList.Count > 0 ? game.GoodList[0].BuyBtn.Index : 0;
                for (int i = game.GoodList.Count; i < count; i++)
                {
                    Good good = NewGood(game, i + 1, buyIndex);
                    if (i >= 6)
                    {
                        CopyLayout(game.GoodList[i % 6], good);
                    }
                    good.GoodId = game.GoodList.Count == 0 ? 1 : game.GoodList.Max(g => g.GoodId) + 1;
                    game.GoodList.Add(good);
                }
            }
            else if (count < game.GoodList.Count)
            {
                game.GoodList.RemoveRange(count, game.GoodList.Count - count);
            }
            foreach (Good good in game.GoodList.Where(g => g.GoodType == GoodsTypeEnum.NITLOCK && !string.IsNullOrEmpty(g.GoodProperty)))
            {
                good.GoodProperty = string.Join(",", good.GoodProperty.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(id => game.GoodList.Any(g => g.GoodId.ToString() == id.Trim())));
            }
        }

        /// <summary>
        /// The texts of the mall page (the page number and the flowers) take the game's UI colour.
        /// </summary>
        public static void GetFontColor(GameMallNewModel gameMall, string fontColor)
        {
            if (gameMall == null)
            {
                return;
            }
            if (gameMall.PageFont == null)
            {
                gameMall.PageFont = new FontProperty(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, fontColor);
            }
            if (gameMall.FlowerFont == null)
            {
                gameMall.FlowerFont = new FontProperty(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, fontColor);
            }
            gameMall.PageFont.Font_color = fontColor;
            gameMall.FlowerFont.Font_color = fontColor;
        }

        /// <summary>
        /// The goods of the new mall as the publishing sends them: the same text as for the old
        /// mall (GameMallClass.GetGoodsString), made from the new mall carried back into an old one.
        /// The project's old mall is left as it was.
        /// </summary>
        public static string GetGoodsString()
        {
            GameMallModel old = GlobalTempVar.GameMall;
            try
            {
                GlobalTempVar.GameMall = null;
                GameMallClass.MallNewToMall(GlobalTempVar.GameMallNew);
                if (GlobalTempVar.GameMall == null)
                {
                    GlobalTempVar.GameMall = new GameMallModel();
                }
                return GameMallClass.GetGoodsString();
            }
            finally
            {
                GlobalTempVar.GameMall = old;
            }
        }

        /// <summary>
        /// The project's button of that index (while the game system window is open, of the buttons
        /// it edits), or null when there is none.
        /// </summary>
        public static AvgButton GetAvgButton(int index)
        {
            List<AvgButton> buttons = (GlobalTempVar.EditSystem?.Invoke() ?? GlobalTempVar.Pdata.System).Buttons;
            return index >= 0 && index < buttons.Count ? buttons[index] : null;
        }

        /// <summary>
        /// The zoom (percent) at which the item's picture is width wide.
        /// </summary>
        public static int GetZoomW(BindItem item, int width)
        {
            BitmapSource bitmap = item.ImageContent as BitmapSource;
            return bitmap == null || bitmap.PixelWidth == 0 ? 100 : width * 100 / bitmap.PixelWidth;
        }

        /// <summary>
        /// The zoom (percent) at which the item's picture is height high.
        /// </summary>
        public static int GetZoomH(BindItem item, int height)
        {
            BitmapSource bitmap = item.ImageContent as BitmapSource;
            return bitmap == null || bitmap.PixelHeight == 0 ? 100 : height * 100 / bitmap.PixelHeight;
        }

        /// <summary>
        /// Draws the first frame of the mall's decoration animation (Graphics\Oafs) and keeps it in
        /// the animation picture cache under the animation's path, where the previews take it from.
        /// </summary>
        public static void GetInitOafImage(GameMallNewModel gameMall)
        {
            string path = GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + gameMall.DecorateBack.name;
            if (ImageClass.LoadOafCacheBitmapSource(path) != null || !File.Exists(path))
            {
                return;
            }
            MELSARELAnimationFormatNew oaf = new MELSARELAnimationFormatNew(path);
            if (oaf.Actions.Count == 0 || oaf.Actions[0].Oaf2Frames.Count == 0)
            {
                return;
            }
            GifControl gifControl = new GifControl();
            ImageClass.AddOafImageCache(path, gifControl.GetPicError(oaf.Actions[0].Oaf2Frames[0].Oaf2FramesPic, oaf.Oaf2Width, oaf.Oaf2Height, gifControl.GetBgmItem(oaf)));
        }
        #endregion

        #region 导入导出
        /// <summary>
        /// Writes the mall to path (.ouisf) with the buttons and pictures it uses.
        /// </summary>
        public bool OutMallNew(string path, GameMallNewModel gameMall)
        {
            try
            {
                MallNewPackage package = new MallNewPackage();
                package.Mall = (GameMallNewModel)ProjectClass.DeepCopy(gameMall);
                List<int> indexes = new List<int>();
                foreach (AvgButtonIndex button in Buttons(package.Mall))
                {
                    AvgButton avgButton = GetAvgButton(button.Index);
                    if (avgButton == null)
                    {
                        continue;
                    }
                    if (!indexes.Contains(button.Index))
                    {
                        indexes.Add(button.Index);
                        package.Buttons.Add(avgButton);
                        AddFile(package, "Button", avgButton.NoneImage);
                        AddFile(package, "Button", avgButton.MoveImage);
                    }
                    button.Index = indexes.IndexOf(button.Index);
                }
                foreach (FileName picture in Pictures(package.Mall))
                {
                    AddFile(package, "UI", picture);
                }
                if (package.Mall.IsUseOaf)
                {
                    AddFile(package, "Oafs", package.Mall.DecorateBack);
                }
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    new BinaryFormatter().Serialize(stream, package);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("GameMallNewClass.OutMallNew: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads a mall written by OutMallNew: its pictures go into the project (replacing files of
        /// the same name only when isCover) and, with isAddButton, its buttons are added to the
        /// project's buttons (while the game system window is open, to the buttons it edits);
        /// otherwise its buttons take those of gameMall. Returns the mall, or null when the file
        /// cannot be read.
        /// </summary>
        public GameMallNewModel LoadMallNew(GameMallNewModel gameMall, string path, bool isAddButton, bool isCover)
        {
            try
            {
                MallNewPackage package;
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    package = (MallNewPackage)new BinaryFormatter().Deserialize(stream);
                }
                List<AvgButtonIndex> buttons = Buttons(package.Mall).ToList();
                if (isAddButton)
                {
                    List<AvgButton> avgButtons = (GlobalTempVar.EditSystem?.Invoke() ?? GlobalTempVar.Pdata.System).Buttons;
                    int start = avgButtons.Count;
                    avgButtons.AddRange(package.Buttons);
                    buttons.ForEach(b => b.Index += start);
                }
                else
                {
                    List<AvgButtonIndex> own = Buttons(gameMall).ToList();
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        buttons[i].Index = i < own.Count ? own[i].Index : 0;
                    }
                }
                foreach (KeyValuePair<string, byte[]> file in package.Files)
                {
                    string target = Path.Combine(GlobalTempVar.ProjectPath, "Graphics", file.Key);
                    if (isCover || !File.Exists(target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.WriteAllBytes(target, file.Value);
                    }
                }
                ProjectClass.SetUnSaveText();
                return package.Mall;
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("GameMallNewClass.LoadMallNew: " + ex.Message);
                return null;
            }
        }
        #endregion

        #region 预览图
        /// <summary>
        /// The flower picture with a number after it, and with isShowText the text before it.
        /// </summary>
        public ImageSource GetFlowerBitmap(FontProperty font, string flowerPath, int number, bool isShowText, string text = "")
        {
            font = font ?? new FontProperty(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, GlobalTempVar.Pdata.System.FontColor_UI);
            BitmapSource flower = ImageClass.LoadBitmapSource(flowerPath);
            string before = isShowText ? text : "";
            Size beforeSize = ImageClass.GetTextSize(before, font.Font_name, font.Font_Size);
            Size numberSize = ImageClass.GetTextSize(number.ToString(), font.Font_name, font.Font_Size);
            double flowerW = flower == null ? 0 : flower.PixelWidth;
            double height = Math.Max(Math.Max(beforeSize.Height, numberSize.Height), flower == null ? 0 : flower.PixelHeight);
            double width = beforeSize.Width + flowerW + numberSize.Width;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                Brush brush = new SolidColorBrush(TextColor(font.Font_color));
                dc.DrawText(Text(before, font, brush), new Point(0, (height - beforeSize.Height) / 2));
                if (flower != null)
                {
                    dc.DrawImage(flower, new Rect(beforeSize.Width, (height - flower.PixelHeight) / 2, flower.PixelWidth, flower.PixelHeight));
                }
                dc.DrawText(Text(number.ToString(), font, brush), new Point(beforeSize.Width + flowerW, (height - numberSize.Height) / 2));
            }
            return Render(visual, width, height);
        }

        /// <summary>
        /// The tile of one goods as the mall page shows it: its back with the goods' preview, name,
        /// flower and price, and its buy button (or the picture of a goods not on sale).
        /// </summary>
        public ImageSource CombineBitmap(Good good, GameMallNewModel gameMall)
        {
            Canvas tile = new Canvas { Width = Math.Max(1, good.GoodBack_W), Height = Math.Max(1, good.GoodBack_H) };
            DrawGood(tile, good, gameMall, -good.GoodBack_X, -good.GoodBack_Y);
            tile.Measure(new Size(tile.Width, tile.Height));
            tile.Arrange(new Rect(0, 0, tile.Width, tile.Height));
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)tile.Width, (int)tile.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(tile);
            return bitmap;
        }

        /// <summary>
        /// The mall as the player sees it, fitted into width x height: the page with its goods
        /// (at most six), and with isDetail the detail page of the first goods over it.
        /// </summary>
        public Canvas CreatePreview(GameMallNewModel gameMall, double width, double height, bool isDetail)
        {
            Canvas screen = new Canvas
            {
                Width = GlobalTempVar.Pdata.Screen_hash.Width,
                Height = GlobalTempVar.Pdata.Screen_hash.Height,
                ClipToBounds = true,
                Background = Brushes.Black
            };
            AddPicture(screen, "UI", gameMall.MallBack, 0, 0);
            BitmapSource oaf = gameMall.IsUseOaf ? ImageClass.LoadOafCacheBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + gameMall.DecorateBack.name) : null;
            if (oaf != null)
            {
                AddImage(screen, oaf, gameMall.Decorate_X, gameMall.Decorate_Y);
            }
            else if (!gameMall.IsUseOaf)
            {
                AddPicture(screen, "UI", gameMall.DecorateBack, gameMall.Decorate_X, gameMall.Decorate_Y);
            }
            AddPicture(screen, "UI", gameMall.GoodAreaBack, gameMall.GoodAreaBack_X, gameMall.GoodAreaBack_Y, gameMall.GoodAreaBack_W, gameMall.GoodAreaBack_H);
            foreach (Good good in gameMall.GoodList.Take(6))
            {
                DrawGood(screen, good, gameMall, 0, 0);
            }
            AddButton(screen, gameMall.ClosePic);
            AddButton(screen, gameMall.PrePic);
            AddButton(screen, gameMall.NextPic);
            if (gameMall.PageFont != null)
            {
                AddText(screen, "1 / " + (int)Math.Ceiling(gameMall.GoodList.Count / 6.0), gameMall.PageFont, gameMall.PageX, gameMall.PageY);
            }
            AddImage(screen, GetFlowerBitmap(gameMall.FlowerFont, GlobalTempVar.ProjectPath + @"\Graphics\UI\" + gameMall.FlowerPic.name, 1, true, "剩余鲜花："), gameMall.FlowerOwn_X, gameMall.FlowerOwn_Y);
            if (isDetail && gameMall.GoodList.Count > 0)
            {
                DrawDetailPage(screen, gameMall, gameMall.GoodList[0]);
            }
            Canvas preview = new Canvas { Width = width, Height = height };
            preview.Children.Add(new Viewbox { Width = width, Height = height, Stretch = Stretch.Uniform, Child = screen });
            return preview;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Six buttons for the mall after the last named button of the project, or of the buttons
        /// that the open game system window edits (close, previous page, next page, confirm,
        /// cancel, count down) and two more (count up, buy); returns the index of the first.
        /// </summary>
        private static int AddButton()
        {
            List<AvgButton> buttons = (GlobalTempVar.EditSystem?.Invoke() ?? GlobalTempVar.Pdata.System).Buttons;
            int start = 0;
            for (int i = buttons.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(buttons[i].Name))
                {
                    start = i + 1;
                    break;
                }
            }
            string[][] names =
            {
                new[] { "关闭按钮", "商城_关闭" }, new[] { "上一页", "商城_上一页" }, new[] { "下一页", "商城_下一页" },
                new[] { "确认购买", "商城_购买按钮" }, new[] { "取消购买", "商城_取消购买" }, new[] { "减少", "商城_减少" },
                new[] { "增加", "商城_增加" }, new[] { "购买按钮", "商城_购买" }
            };
            while (buttons.Count < start + names.Length)
            {
                buttons.Add(new AvgButton(new FileName[] { new FileName(FileName.typeF.GAMEGRAPHICS, ""), new FileName(FileName.typeF.GAMEGRAPHICS, "") }, "", 0, 0));
            }
            for (int i = 0; i < names.Length; i++)
            {
                buttons[start + i] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, names[i][1] + "1.png"), new FileName(FileName.DEF_TYPE, names[i][1] + "2.png") }, names[i][0], 0, 0);
            }
            return start;
        }

        /// <summary>
        /// A goods of the default mall: the number-th place of the six on a page of the goods area.
        /// </summary>
        private static Good NewGood(GameMallNewModel gameMall, int number, int buyIndex)
        {
            int column = (number - 1) % 3;
            int row = (number - 1) % 6 / 3;
            int w = gameMall.GoodAreaBack_W / 3;
            int h = gameMall.GoodAreaBack_H / 2;
            int x = gameMall.GoodAreaBack_X + column * w;
            int y = gameMall.GoodAreaBack_Y + row * h;
            string fontName = GlobalTempVar.Pdata.System.FontName;
            string color = GlobalTempVar.Pdata.System.FontColor_UI;
            return new Good
            {
                GoodId = number,
                GoodName = "商品" + number,
                GoodIntro = "",
                GoodPrice = 10,
                GoodType = GoodsTypeEnum.USEMAPLOCK,
                Good_Status = GoodStatus.NoBuy,
                GoodProperty = "",
                GoodFont = new FontProperty(fontName, 21, color),
                GoodIntroFont = new FontProperty(fontName, 16, color),
                GoodPriceFont = new FontProperty(fontName, 18, color),
                GoodBack = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_商品底板.png"),
                GoodBack_X = x + 4,
                GoodBack_Y = y + 4,
                GoodBack_W = w - 8,
                GoodBack_H = h - 8,
                PreviewBack = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_商品背景图.png"),
                PreviewBack_X = x + 8,
                PreviewBack_Y = y + 8,
                PreviewBack_W = w - 16,
                PreviewBack_H = h / 2,
                Preview = new FileName(FileName.typeF.GAMEGRAPHICS, ""),
                Preview_X = x + 8,
                Preview_Y = y + 8,
                Preview_W = w - 16,
                Preview_H = h / 2,
                GoodName_X = x + 12,
                GoodName_Y = y + h / 2 + 12,
                Flower_X = x + 12,
                Flower_Y = y + h - 40,
                GoodPrice_X = x + 40,
                GoodPrice_Y = y + h - 40,
                GoodIntroView = new Viewport { X = x + 12, Y = y + h / 2 + 12, Width = w - 24, Height = h / 4 },
                BuyBtn = new AvgButtonIndex(buyIndex, x + w - 90, y + h - 48),
                BoughtBtn = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_已购买.png"),
                NoUpPic = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_未上架.png")
            };
        }

        /// <summary>
        /// Puts the parts of a goods where those of another goods are.
        /// </summary>
        private static void CopyLayout(Good from, Good to)
        {
            to.GoodBack = from.GoodBack;
            to.GoodBack_X = from.GoodBack_X;
            to.GoodBack_Y = from.GoodBack_Y;
            to.GoodBack_W = from.GoodBack_W;
            to.GoodBack_H = from.GoodBack_H;
            to.PreviewBack = from.PreviewBack;
            to.PreviewBack_X = from.PreviewBack_X;
            to.PreviewBack_Y = from.PreviewBack_Y;
            to.PreviewBack_W = from.PreviewBack_W;
            to.PreviewBack_H = from.PreviewBack_H;
            to.Preview_X = from.Preview_X;
            to.Preview_Y = from.Preview_Y;
            to.Preview_W = from.Preview_W;
            to.Preview_H = from.Preview_H;
            to.GoodName_X = from.GoodName_X;
            to.GoodName_Y = from.GoodName_Y;
            to.GoodPrice_X = from.GoodPrice_X;
            to.GoodPrice_Y = from.GoodPrice_Y;
            to.Flower_X = from.Flower_X;
            to.Flower_Y = from.Flower_Y;
            to.GoodIntroView = new Viewport { X = from.GoodIntroView.X, Y = from.GoodIntroView.Y, Width = from.GoodIntroView.Width, Height = from.GoodIntroView.Height };
            to.BuyBtn = new AvgButtonIndex(from.BuyBtn.Index, from.BuyBtn.X, from.BuyBtn.Y);
        }

        /// <summary>
        /// Every button place of the mall.
        /// </summary>
        private static IEnumerable<AvgButtonIndex> Buttons(GameMallNewModel gameMall)
        {
            GoodDetailPageModel page = gameMall.GoodDetailPage;
            return new[] { gameMall.ClosePic, gameMall.PrePic, gameMall.NextPic, page.Ok_btn, page.Cancel_btn, page.Add_btn, page.Minus_btn }
                .Concat(gameMall.GoodList.Select(g => g.BuyBtn)).Where(b => b != null);
        }

        /// <summary>
        /// Every picture of the mall (in Graphics\UI).
        /// </summary>
        private static IEnumerable<FileName> Pictures(GameMallNewModel gameMall)
        {
            GoodDetailPageModel page = gameMall.GoodDetailPage;
            List<FileName> pictures = new List<FileName> { gameMall.MallBack, gameMall.GoodAreaBack, gameMall.FlowerPic, page.DetailGraph, page.PreviewBackGraph, page.IndexImage };
            if (!gameMall.IsUseOaf)
            {
                pictures.Add(gameMall.DecorateBack);
            }
            else if (gameMall.OafDetailInfo != null)
            {
                pictures.Add(gameMall.OafDetailInfo.FaultTolerantGraph);
            }
            foreach (Good good in gameMall.GoodList)
            {
                pictures.AddRange(new[] { good.GoodBack, good.PreviewBack, good.Preview, good.BoughtBtn, good.NoUpPic });
            }
            return pictures;
        }

        private static void AddFile(MallNewPackage package, string folder, FileName file)
        {
            if (file == null || string.IsNullOrEmpty(file.name))
            {
                return;
            }
            string key = Path.Combine(folder, file.name);
            string source = Path.Combine(GlobalTempVar.ProjectPath, "Graphics", key);
            if (!package.Files.ContainsKey(key) && File.Exists(source))
            {
                package.Files.Add(key, File.ReadAllBytes(source));
            }
        }

        /// <summary>
        /// Draws a goods' parts on the canvas, moved by dx, dy.
        /// </summary>
        private void DrawGood(Canvas canvas, Good good, GameMallNewModel gameMall, double dx, double dy)
        {
            AddPicture(canvas, "UI", good.GoodBack, good.GoodBack_X + dx, good.GoodBack_Y + dy, good.GoodBack_W, good.GoodBack_H);
            AddPicture(canvas, "UI", good.PreviewBack, good.PreviewBack_X + dx, good.PreviewBack_Y + dy, good.PreviewBack_W, good.PreviewBack_H);
            if (gameMall.IsShowGoodImage)
            {
                AddPicture(canvas, "UI", good.Preview, good.Preview_X + dx, good.Preview_Y + dy, good.Preview_W, good.Preview_H);
            }
            if (gameMall.IsShowGoodName && good.GoodFont != null)
            {
                AddText(canvas, good.GoodName, good.GoodFont, good.GoodName_X + dx, good.GoodName_Y + dy);
            }
            if (gameMall.IsShowGoodIntro && good.GoodIntroFont != null && good.GoodIntroView != null)
            {
                TextBlock intro = AddText(canvas, good.GoodIntro, good.GoodIntroFont, good.GoodIntroView.X + dx, good.GoodIntroView.Y + dy);
                intro.Width = Math.Max(0, good.GoodIntroView.Width);
                intro.Height = Math.Max(0, good.GoodIntroView.Height);
                intro.TextWrapping = TextWrapping.Wrap;
            }
            AddImage(canvas, GetFlowerBitmap(good.GoodPriceFont, GlobalTempVar.ProjectPath + @"\Graphics\UI\" + gameMall.FlowerPic.name, good.GoodPrice, false), good.Flower_X + dx, good.Flower_Y + dy);
            if (good.Good_Status == GoodStatus.NoUp)
            {
                AddPicture(canvas, "UI", good.NoUpPic, good.BuyBtn.X + dx, good.BuyBtn.Y + dy);
            }
            else
            {
                AddButton(canvas, new AvgButtonIndex(good.BuyBtn.Index, (int)(good.BuyBtn.X + dx), (int)(good.BuyBtn.Y + dy)));
            }
        }

        /// <summary>
        /// The detail page of a goods over the mall: dimmed page, its picture, the goods' preview,
        /// name, description, price, the total and the count, and its buttons.
        /// </summary>
        private void DrawDetailPage(Canvas screen, GameMallNewModel gameMall, Good good)
        {
            GoodDetailPageModel page = gameMall.GoodDetailPage;
            screen.Children.Add(new Border { Width = screen.Width, Height = screen.Height, Background = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0)) });
            Image detail = AddPicture(screen, "UI", page.DetailGraph, 0, 0);
            if (detail != null)
            {
                Canvas.SetLeft(detail, (screen.Width - detail.Width) / 2);
                Canvas.SetTop(detail, (screen.Height - detail.Height) / 2);
            }
            AddPicture(screen, "UI", page.PreviewBackGraph, page.PreviewBack_X, page.PreviewBack_Y, page.PreviewBack_W, page.PreviewBack_H);
            if (page.IsShowGoodImage)
            {
                AddPicture(screen, "UI", good.Preview, page.Preview_X, page.Preview_Y, page.Preview_W, page.Preview_H);
            }
            if (page.IsShowGoodName && good.GoodFont != null)
            {
                AddText(screen, good.GoodName, good.GoodFont, page.GoodName_X, page.GoodName_Y);
            }
            if (page.IsShowGoodIntro && good.GoodIntroFont != null && page.GoodIntroView != null)
            {
                TextBlock intro = AddText(screen, good.GoodIntro, good.GoodIntroFont, page.GoodIntroView.X, page.GoodIntroView.Y);
                intro.Width = Math.Max(0, page.GoodIntroView.Width);
                intro.Height = Math.Max(0, page.GoodIntroView.Height);
                intro.TextWrapping = TextWrapping.Wrap;
            }
            string flower = GlobalTempVar.ProjectPath + @"\Graphics\UI\" + gameMall.FlowerPic.name;
            AddImage(screen, GetFlowerBitmap(good.GoodPriceFont, flower, good.GoodPrice, false), page.Flower_X, page.Flower_Y);
            AddImage(screen, GetFlowerBitmap(good.GoodPriceFont, flower, good.GoodPrice, true, "总价："), page.FlowerTotal_X, page.FlowerTotal_Y);
            if (page.IsShowBuyCount)
            {
                if (good.GoodPriceFont != null)
                {
                    AddText(screen, "1", good.GoodPriceFont, page.BuyCount_X, page.BuyCount_Y);
                }
                AddButton(screen, page.Minus_btn);
                AddButton(screen, page.Add_btn);
            }
            AddButton(screen, page.Ok_btn);
            AddButton(screen, page.Cancel_btn);
        }

        private static Image AddPicture(Canvas canvas, string folder, FileName file, double x, double y, double width = 0, double height = 0)
        {
            if (file == null || string.IsNullOrEmpty(file.name))
            {
                return null;
            }
            BitmapSource bitmap = ImageClass.LoadBitmapSource(Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics", folder, file.name));
            if (bitmap == null)
            {
                return null;
            }
            Image image = AddImage(canvas, bitmap, x, y);
            image.Width = width > 0 ? width : bitmap.PixelWidth;
            image.Height = height > 0 ? height : bitmap.PixelHeight;
            return image;
        }

        private static void AddButton(Canvas canvas, AvgButtonIndex button)
        {
            AvgButton avgButton = button == null ? null : GetAvgButton(button.Index);
            if (avgButton != null)
            {
                AddPicture(canvas, "Button", avgButton.NoneImage, button.X, button.Y);
            }
        }

        private static Image AddImage(Canvas canvas, ImageSource source, double x, double y)
        {
            Image image = new Image { Source = source, Stretch = Stretch.Fill };
            BitmapSource bitmap = source as BitmapSource;
            if (bitmap != null)
            {
                image.Width = bitmap.PixelWidth;
                image.Height = bitmap.PixelHeight;
            }
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);
            canvas.Children.Add(image);
            return image;
        }

        private static TextBlock AddText(Canvas canvas, string text, FontProperty font, double x, double y)
        {
            TextBlock block = new TextBlock { Text = text ?? "", Foreground = new SolidColorBrush(TextColor(font.Font_color)) };
            if (font.Font_Size > 0)
            {
                block.FontSize = font.Font_Size;
            }
            if (!string.IsNullOrEmpty(font.Font_name))
            {
                block.FontFamily = new FontFamily(font.Font_name);
            }
            Canvas.SetLeft(block, x);
            Canvas.SetTop(block, y);
            canvas.Children.Add(block);
            return block;
        }

        private static Color TextColor(string color)
        {
            return string.IsNullOrEmpty(color) ? Colors.White : GameMessageString.StringToColorNew(color);
        }

        private static FormattedText Text(string text, FontProperty font, Brush brush)
        {
            FontFamily family = string.IsNullOrEmpty(font.Font_name) ? SystemFonts.MessageFontFamily : new FontFamily(font.Font_name);
            return new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), Math.Max(1, font.Font_Size), brush, 1.0);
        }

        private static ImageSource Render(Visual visual, double width, double height)
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height)), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Whether a goods of the new mall can be bought.
    /// </summary>
    public enum GoodStatus
    {
        /// <summary>
        /// Not on sale: the not-on-sale picture stands where the buy button would.
        /// </summary>
        NoUp = 0,
        /// <summary>
        /// On sale and not bought yet: the buy button is shown.
        /// </summary>
        NoBuy = 1
    }

    /// <summary>
    /// The font of a text of the mall.
    /// </summary>
    [Serializable]
    public class FontProperty
    {
        public string Font_name;

        public int Font_Size;

        public string Font_color;

        public FontProperty(string fontName, int fontSize, string fontColor)
        {
            Font_name = fontName;
            Font_Size = fontSize;
            Font_color = fontColor;
        }
    }

    /// <summary>
    /// One goods of the new (3.0) mall: what it is, what it costs, its pictures and fonts, and
    /// where each part of its tile stands (X/Y positions, W/H sizes).
    /// </summary>
    [Serializable]
    public class Good
    {
        public int GoodId;

        public string GoodName;

        public string GoodIntro;

        public int GoodPrice;

        public GoodsTypeEnum GoodType;

        public GoodStatus Good_Status;

        public bool CanBuyRepeat;

        public bool IsFreeWithTime;

        /// <summary>
        /// Unlocks hidden story (bundles).
        /// </summary>
        public bool IsUnlockSpirit;

        /// <summary>
        /// For a bundle: the ids of the goods it holds, separated by commas.
        /// </summary>
        public string GoodProperty;

        /// <summary>
        /// For PROPERTY goods: the variables it changes.
        /// </summary>
        public List<GoodPropertyModel> PropertyList = new List<GoodPropertyModel>();

        public FontProperty GoodFont;

        public FontProperty GoodIntroFont;

        public FontProperty GoodPriceFont;

        public FileName GoodBack;

        public int GoodBack_X;

        public int GoodBack_Y;

        public int GoodBack_W;

        public int GoodBack_H;

        public FileName PreviewBack;

        public int PreviewBack_X;

        public int PreviewBack_Y;

        public int PreviewBack_W;

        public int PreviewBack_H;

        public FileName Preview;

        public int Preview_X;

        public int Preview_Y;

        public int Preview_W;

        public int Preview_H;

        public int GoodName_X;

        public int GoodName_Y;

        public int GoodPrice_X;

        public int GoodPrice_Y;

        public int Flower_X;

        public int Flower_Y;

        /// <summary>
        /// The area the description is written in.
        /// </summary>
        public Viewport GoodIntroView = new Viewport();

        public AvgButtonIndex BuyBtn;

        /// <summary>
        /// The picture shown in place of the buy button once the goods is bought, and the one
        /// shown while it is not on sale.
        /// </summary>
        public FileName BoughtBtn;

        public FileName NoUpPic;
    }

    /// <summary>
    /// A variable change made by a PROPERTY goods: Operation (set, add, ...) Number on the
    /// variable PropertyId.
    /// </summary>
    [Serializable]
    public class GoodPropertyModel
    {
        public int PropertyId;

        public int Operation;

        public int Number;
    }
}

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass
{
    /// <summary>
    /// The new (3.0) mall: its page (background, decoration, goods area, page buttons, flower
    /// count), its goods and the detail page a goods opens.
    /// </summary>
    [Serializable]
    public class GameMallNewModel
    {
        /// <summary>
        /// The version of the mall format (3 for a mall made or imported by this editor).
        /// </summary>
        public int Version;

        public FileName MallBack;

        /// <summary>
        /// The decoration over the page: a picture, or an animation (.oaf2) when IsUseOaf.
        /// </summary>
        public FileName DecorateBack;

        public int Decorate_X;

        public int Decorate_Y;

        public bool IsUseOaf;

        /// <summary>
        /// What the picture picker returned about the decoration animation.
        /// </summary>
        public OafDetailInfo OafDetailInfo;

        public FileName GoodAreaBack;

        public int GoodAreaBack_X;

        public int GoodAreaBack_Y;

        public int GoodAreaBack_W;

        public int GoodAreaBack_H;

        public AvgButtonIndex ClosePic;

        public AvgButtonIndex PrePic;

        public AvgButtonIndex NextPic;

        /// <summary>
        /// The page number ("1/3") and its font.
        /// </summary>
        public int PageX;

        public int PageY;

        public FontProperty PageFont;

        /// <summary>
        /// The flower picture, the player's flower count and the price texts.
        /// </summary>
        public FileName FlowerPic;

        public FontProperty FlowerFont;

        public int FlowerOwn_X;

        public int FlowerOwn_Y;

        public int Flower_X;

        public int Flower_Y;

        public int FlowerPrice_X;

        public int FlowerPrice_Y;

        public bool IsShowGoodName;

        public bool IsShowGoodIntro;

        public bool IsShowGoodImage;

        public List<Good> GoodList = new List<Good>();

        public GoodDetailPageModel GoodDetailPage = new GoodDetailPageModel();
    }

    /// <summary>
    /// The page a goods opens: its pictures, its buttons (buy, cancel, count up and down) and
    /// where the goods' name, picture, description, price and the count to buy stand.
    /// </summary>
    [Serializable]
    public class GoodDetailPageModel
    {
        public FileName DetailGraph;

        public FileName PreviewBackGraph;

        public int PreviewBack_X;

        public int PreviewBack_Y;

        public int PreviewBack_W;

        public int PreviewBack_H;

        public int Preview_X;

        public int Preview_Y;

        public int Preview_W;

        public int Preview_H;

        public int GoodName_X;

        public int GoodName_Y;

        public int GoodPrice_X;

        public int GoodPrice_Y;

        public int Flower_X;

        public int Flower_Y;

        public int FlowerTotal_X;

        public int FlowerTotal_Y;

        public int BuyCount_X;

        public int BuyCount_Y;

        public Viewport GoodIntroView = new Viewport();

        public AvgButtonIndex Ok_btn;

        public AvgButtonIndex Cancel_btn;

        public AvgButtonIndex Add_btn;

        public AvgButtonIndex Minus_btn;

        public bool IsShowGoodName;

        public bool IsShowGoodIntro;

        public bool IsShowGoodImage;

        public bool IsShowBuyCount;

        /// <summary>
        /// The count to buy is drawn with the digit pictures of IndexImage instead of a font.
        /// </summary>
        public bool IsUseImageIndex;

        public FileName IndexImage;

        public int Index;
    }

    /// <summary>
    /// A mall format offered for download: who made it, its name and preview, and the mall.
    /// </summary>
    [Serializable]
    public class FormatModel
    {
        public string Author_id;

        public string Author_name;

        public string Goods_name;

        public string Big_preview_image;

        public GameMallNewModel MallNewModel;
    }
}

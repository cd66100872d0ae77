using System;
using System.Collections.Generic;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// What a mall goods item gives the buyer.
    /// </summary>
    public enum GoodsTypeEnum
    {
        /// <summary>
        /// Unlocks a story branch (a map that uses the goods as its lock).
        /// </summary>
        USEMAPLOCK = 0,
        /// <summary>
        /// Changes variables (PropertyList).
        /// </summary>
        PROPERTY = 1,
        /// <summary>
        /// A bundle of other goods (GoodsProperty lists their ids).
        /// </summary>
        NITLOCK = 2
    }
}

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass
{
    /// <summary>
    /// The old (1.0) mall page: its pictures, its buttons (indexes into SystemData.Buttons with a
    /// position) and its goods.
    /// </summary>
    [Serializable]
    public class GameMallModel
    {
        public FileName MallBack;

        /// <summary>
        /// The half-length portrait shown beside the goods.
        /// </summary>
        public FileName RightHalf;

        public int R_x;

        public int R_y;

        /// <summary>
        /// Where the "flowers left" text and the player's flower count stand.
        /// </summary>
        public int Rest_x;

        public int Rest_y;

        public int RestNum_x;

        public int RestNum_y;

        public FileName Flower;

        public int Fl_x;

        public int Fl_y;

        public AvgButtonIndex BuyFlower;

        public AvgButtonIndex CostAuthor;

        public AvgButtonIndex ClosePic;

        public AvgButtonIndex ConfirmBuy;

        public AvgButtonIndex CancelBuy;

        /// <summary>
        /// The background of the purchase prompt and the success and failure marks.
        /// </summary>
        public FileName BuyTips;

        public FileName BuySuccess;

        public FileName BuyFail;

        public List<GoodsDetailModel> GoodsList = new List<GoodsDetailModel>();
    }

    /// <summary>
    /// One goods item of the old mall and where its parts stand: X, Y, W, H is the item's box;
    /// the others are offsets within it (picture Gp, name Gn, flower Fl, price Gpr).
    /// </summary>
    [Serializable]
    public class GoodsDetailModel
    {
        public int GoodsId;

        public string GoodsName;

        public string GoodsFont;

        public int GoodsFontSize;

        public string GoodsFontColor;

        public GoodsTypeEnum GoodsType;

        public FileName GoodsPic;

        public FileName GoodsBackPic;

        public int PriceFontSize;

        public string GoodsDescribe;

        public bool IsRepeatBuy;

        /// <summary>
        /// 1 when the goods is on sale.
        /// </summary>
        public int GoodsState;

        /// <summary>
        /// Free for a limited time.
        /// </summary>
        public bool IsFree;

        /// <summary>
        /// Unlocks hidden story (bundles).
        /// </summary>
        public bool IsNVitLock;

        public FileName GoodsBottom;

        /// <summary>
        /// The picture shown while the goods is not on sale.
        /// </summary>
        public FileName NoUpPic;

        public AvgButtonIndex BuyButton;

        /// <summary>
        /// The picture shown once the goods is bought.
        /// </summary>
        public FileName BeBuyButton;

        public int GoodsPrice;

        /// <summary>
        /// For a bundle: the ids of the goods it holds, separated by commas.
        /// </summary>
        public string GoodsProperty;

        /// <summary>
        /// For PROPERTY goods: the variables it changes.
        /// </summary>
        public List<GoodsPropertyModel> PropertyList = new List<GoodsPropertyModel>();

        public int X;

        public int Y;

        public int W;

        public int H;

        public int G_w;

        public int G_h;

        public int Gn_x;

        public int Gn_y;

        public int Gp_x;

        public int Gp_y;

        public int Gp_w;

        public int Gp_h;

        public int Fl_x;

        public int Fl_y;

        public int Gpr_x;

        public int Gpr_y;

        public GoodsDetailModel(int goodsId, string goodsName, string goodsFont, int goodsFontSize, string goodsFontColor,
            GoodsTypeEnum goodsType, string goodsPic, string goodsBackPic, int priceFontSize, string goodsDescribe,
            bool isRepeatBuy, int goodsState, bool isFree, bool isNVitLock, string goodsBottom, string noUpPic,
            int buyButtonIndex, string beBuyButton, int goodsPrice, string goodsProperty)
        {
            GoodsId = goodsId;
            GoodsName = goodsName;
            GoodsFont = goodsFont;
            GoodsFontSize = goodsFontSize;
            GoodsFontColor = goodsFontColor;
            GoodsType = goodsType;
            GoodsPic = new FileName(goodsPic);
            GoodsBackPic = new FileName(goodsBackPic);
            PriceFontSize = priceFontSize;
            GoodsDescribe = goodsDescribe;
            IsRepeatBuy = isRepeatBuy;
            GoodsState = goodsState;
            IsFree = isFree;
            IsNVitLock = isNVitLock;
            GoodsBottom = new FileName(goodsBottom);
            NoUpPic = new FileName(noUpPic);
            BuyButton = new AvgButtonIndex(buyButtonIndex, 0, 0);
            BeBuyButton = new FileName(beBuyButton);
            GoodsPrice = goodsPrice;
            GoodsProperty = goodsProperty;
        }
    }

    /// <summary>
    /// A variable change made by a PROPERTY goods: Operation (set, add, ...) Number on the
    /// variable PropertyId.
    /// </summary>
    [Serializable]
    public class GoodsPropertyModel
    {
        public int PropertyId;

        public int Operation;

        public int Number;
    }
}

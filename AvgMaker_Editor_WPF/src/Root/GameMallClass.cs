/*
 * Builds and maintains the editor's in-game mall: one GameMallModel kept in
 * GlobalTempVar.GameMall, holding images, five mall buttons and a list of goods. CreateGameMall
 * first reserves six consecutive entries in the project's system button list through AddButton. It
 * then fills the model from screen-size lookup tables and six built-in goods templates.
 * UpdateGoodsDetail grows or shrinks an existing goods list to a requested count and re-runs
 * SetGoodsLocation, whose values depend on both the exact screen size and the total count.
 * MallNewToMall copies a GameMallNewModel into the same global model, and GetGoodsString and
 * GetGoodsPropertyString turn the goods into strings for export.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using Newtonsoft.Json;
using BrineLin;
using GoodsDetailModel = MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass.GoodsDetailModel;
using GoodsPropertyModel = MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass.GoodsPropertyModel;
using GameSystemData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// All members are static and the class keeps no fields; the state it reads and writes lives in
    /// GlobalTempVar (GameMall, Pdata.Screen_hash, Pdata.System.Buttons, Pdata.GameVar). Pdata must
    /// therefore be loaded before any creation, layout or export method runs, since each one
    /// dereferences it directly.
    /// </summary>
    public class GameMallClass
    {
        /// <summary>
        /// 创建商城
        /// </summary>
        public static void CreateGameMall()
        {
            // AddButton has to run before the model is built, because it returns the first of the
            // six slots it writes, and the indexes below depend on that order: start to start + 4
            // go to the five mall buttons and start + 5 becomes every good's buy button inside
            // CreateGoods. Example: if the last named button sits at index 11, start is 12 and
            // ConfirmBuy uses 15. When the button list is null or empty, AddButton writes nothing
            // and returns 0.
            int btStartIndex = AddButton();
            // Replaces any existing mall model as a whole, so edits made to the previous one are
            // lost. Every coordinate comes from the Get... lookups, which fall back to 0 for
            // screen sizes outside their tables.
            GlobalTempVar.GameMall = new GameMallModel
            {
                MallBack = new FileName(FileName.typeF.GAMEGRAPHICS, "商城背景.png"),  //商城背景
                RightHalf = GetRightHalf(),//商城_立绘图片
                R_x = GetRightHalfX(),              //商城_立绘X坐标
                R_y = GetRightHalfY(),              //商城_立绘Y坐标
                Rest_x = GetRestFlowerX(),//剩余鲜花X位置
                Rest_y = GetRestFlowerY(),//剩余鲜花Y位置
                Flower = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_花.png"),                 //商城_鲜花图片
                Fl_x = GetFlowerX(),                //商城_鲜花X坐标
                Fl_y = GetFlowerY(),                //商城_鲜花Y坐标
                RestNum_x = GetRestNumX(),              //剩余鲜花数量X坐标
                RestNum_y = GetRestNumY(),              //剩余鲜花数量Y坐标
                BuyFlower = new GameSystemData.AvgButtonIndex(btStartIndex, GetBuyFlowerX(), GetBuyFlowerY()),            //购买鲜花按钮
                CostAuthor = new GameSystemData.AvgButtonIndex(btStartIndex + 1, GetCostAuthorX(), GetCostAuthorY()),           //打赏作者按钮
                ClosePic = new GameSystemData.AvgButtonIndex(btStartIndex + 2, GetClosePicX(), GetClosePicY()),             //关闭按钮
                BuyTips = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_弹窗背景.png"),                //商城弹窗背景图片
                ConfirmBuy = new GameSystemData.AvgButtonIndex(btStartIndex + 3, GetConfirmBuyX(), GetConfirmBuyY()),           //确定购买按钮
                CancelBuy = new GameSystemData.AvgButtonIndex(btStartIndex + 4, GetCancelBuyX(), GetCancelBuyY()),            //取消购买按钮
                BuySuccess = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_购买成功.png"),                //商城_购买成功标识
                BuyFail = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_购买失败.png"),                 //商城_购买失败标识
                GoodsList = CreateGoods(btStartIndex)                                  //商品列表
            };
        }

        /// <summary>
        /// Resizes game.GoodsList in place to count goods and then redoes the layout of every good;
        /// upcount is read only when the new count is 1 or 2. The list must hold at least one good
        /// on entry, since new goods are built from template data plus the images and buy-button
        /// index of the current first item. The pre-change copy decides where templates are
        /// inserted and which old items are moved forward.
        /// </summary>
        public static void UpdateGoodsDetail(GameMallModel game, int count, int upcount)
        {
            // The deep copy is taken before any edit because the later steps read the old count,
            // the old first item's images and old items 1 and 2 while GoodsList itself is being
            // inserted into and trimmed.
            var goodsOldList = (List<GoodsDetailModel>)BrineLin.CommonClass.DeepCopy(game.GoodsList);
            // Growth branch: the first two cases handle the single steps from 1 to 2 and from 2 to
            // 3 goods, the third handles jumps from 1 or 2 goods to 3 or more, and the last
            // handles growth from 3 or more.
            if (count > goodsOldList.Count)
            {
                // Going from one good to two appends template 3, not template 2, so the result is
                // [old, 3].
                if (count == 2 && goodsOldList.Count == 1)   //如果是2个商品
                {
                    game.GoodsList.Add(GetGoodsByDetail(goodsOldList, 3));
                }
                else if (count == 3 && goodsOldList.Count == 2)   //如果是3个商品
                {
                    // From two goods to three, template 1 is put at the front and the old pair
                    // moves to the second and third positions.
                    game.GoodsList.Insert(0, GetGoodsByDetail(goodsOldList, 1));
                }
                else if ((goodsOldList.Count == 1 || goodsOldList.Count == 2) && count >= 3)
                {
                    // Template 1 goes to the front first, which is why AddGoodsDetail is then
                    // called with offset 1. Example: old count 1 and count 5 give num = 5 - 1 - 1
                    // = 3, and templates 3, 4 and 5 are appended, giving [1, old, 3, 4, 5].
                    game.GoodsList.Insert(0, GetGoodsByDetail(goodsOldList, 1));
                    // One fewer is appended than the gap because the inserted template 1 already
                    // fills one of the new positions.
                    int num = count - goodsOldList.Count - 1;
                    AddGoodsDetail(game, goodsOldList, num, 1);
                }
                else
                {
                    // From three or more goods, templates follow straight on from the old count
                    // with no offset. Example: old count 3 and count 6 give num2 = 3, so templates
                    // 4, 5 and 6 are appended.
                    int num2 = count - goodsOldList.Count;
                    AddGoodsDetail(game, goodsOldList, num2, 0);
                }

            }
            else if (count < goodsOldList.Count)   //如果是减少
            {
                // Shrinking always drops goods from the end. Each RemoveAt index is the current
                // last position: old count 6 and count 4 remove index 5 and then index 4, keeping
                // the first four.
                int delCount = goodsOldList.Count - count;
                for (int i = 0; i < delCount; i++)
                {
                    game.GoodsList.RemoveAt(goodsOldList.Count - (i + 1));
                }
            }

            if (count < 3)  //如果商品总数小于3
            {
                if (count == 1 && upcount > 2)  //如果总数量等于1且历史商品数量大于2，取第2个商品的内容
                {
                    // This reads goodsOldList[1], so the old list must hold at least two items.
                    // Example: old [1, A, B] cut to one good is first trimmed to [1], and this
                    // line then replaces it with a copy of A, so the leading item is the one
                    // removed.
                    game.GoodsList[0] = (GoodsDetailModel)BrineLin.CommonClass.DeepCopy(goodsOldList[1]);
                }
                // Needs at least three items in the old list. Example: old [1, A, B, C] cut to two
                // is trimmed to [1, A] and then becomes [A, B], so the front item is dropped
                // instead of the last two.
                if (count == 2 && upcount >= 3)  //如果总数量等于2且历史商品数量大于等于3，取第2个和第3个商品的内容
                {
                    game.GoodsList[0] = (GoodsDetailModel)BrineLin.CommonClass.DeepCopy(goodsOldList[1]);
                    game.GoodsList[1] = (GoodsDetailModel)BrineLin.CommonClass.DeepCopy(goodsOldList[2]);
                }
            }

            // Every item is placed again, because SetGoodsLocation chooses its table by the total
            // count and a count change moves all goods. Passing count relies on GoodsList.Count
            // now being equal to it.
            for (int i = 0; i < game.GoodsList.Count; i++)
            {
                SetGoodsLocation(game.GoodsList[i], count, (i + 1));
            }

            // The trimming edits the same model object in place, so the caller sees the change
            // through its own reference; the returned value is the same object.
            game = GmmRemoveMaxPackItem(game);
        }

        /// <summary>
        /// When the first good is a NITLOCK pack, keeps only the IDs in its comma-separated
        /// GoodsProperty that match a GoodsId still in the list; any other type for the first good
        /// leaves everything unchanged. Example: property "2,3,4,5,6" with goods IDs 1, 2 and 3
        /// becomes "2,3". The list must be non-empty, and Convert.ToInt32 throws on an entry that
        /// is not an integer.
        /// </summary>
        private static GameMallModel GmmRemoveMaxPackItem(GameMallModel gmm)
        {
            if (gmm.GoodsList[0].GoodsType == GoodsTypeEnum.NITLOCK)
            {
                // RemoveEmptyEntries drops blank parts, so "2,,3" is read as the two IDs 2 and 3.
                List<string> goodPropertyList = gmm.GoodsList[0].GoodsProperty.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // The set of current IDs is rebuilt for each entry; the order of the remaining IDs
                // matches their order in the original property string.
                goodPropertyList = goodPropertyList.Where(t => gmm.GoodsList.Select(a => a.GoodsId).ToList().Contains(Convert.ToInt32(t))).ToList();
                // Joining an empty result gives an empty string, which GetGoodsString later
                // exports as an empty prop_ids object.
                gmm.GoodsList[0].GoodsProperty = string.Join(",", goodPropertyList.ToArray());
            }

            return gmm;
        }

        /// <summary>
        /// 增加商城商品详情模型
        /// </summary>
        private static void AddGoodsDetail(GameMallModel game, List<GoodsDetailModel> goodsOldList, int cz, int addIndex)
        {
            // Appends cz goods; zero or a negative cz appends nothing. The template number is old
            // count + i + 1 + addIndex, where addIndex 1 makes up for template 1 having been
            // inserted at the front. Example: old count 2 with addIndex 1 gives 2 + 0 + 1 + 1 = 4
            // for the first appended good.
            for (int i = 0; i < cz; i++)
            {
                int index = goodsOldList.Count + i + 1;
                var goodDetail = GetGoodsByDetail(goodsOldList, index + addIndex);
                game.GoodsList.Add(goodDetail);
            }
        }

        /// <summary>
        /// 通过详情获取商城商品详情模型
        /// </summary>
        private static GoodsDetailModel GetGoodsByDetail(List<GoodsDetailModel> goodsOldList, int index)
        {
            // Name, type, picture, description, price and property come from the template number,
            // while the background, bottom and not-listed images and the buy-button index are
            // copied from the old list's first item, so new goods take on the look of existing
            // ones. A null image there becomes an empty name. A number above 6 gets empty name,
            // picture and description, USEMAPLOCK type and price 10. The type is looked up again
            // for the free and NITLOCK flags.
            return new GoodsDetailModel(
                index,//商品ID
                GetGoodsName(index),//商品名称
                GetGoodsFont(),//商品名称字体
                GetGoodsFontSize(),//商品名称字体大小
                GetGoodsFontColor(),//商品名称字体颜色
                GetGoodsType(index), //商品类型
                GetGoodsPic(index), //商品图片
                goodsOldList[0].GoodsBackPic == null ? "" : goodsOldList[0].GoodsBackPic.name, //商品背景图片
                GetPriceFontSize(),            //商品价格字体
                GetGoodsDescribe(index),//商品说明
                GetIsRepeatBuy(index),                 //是否可以重复购买
                GetGoodsState(),                   //商品状态
                GetIsFree(GetGoodsType(index)),                  //是否为限时免费
                GetIsNitLock(GetGoodsType(index)),                 //是否可以解锁隐藏剧情
                goodsOldList[0].GoodsBottom == null ? "" : goodsOldList[0].GoodsBottom.name,      //商品底板图片
                goodsOldList[0].NoUpPic == null ? "" : goodsOldList[0].NoUpPic.name,            //商品未上架图片
                goodsOldList[0].BuyButton.Index,           //购买按钮
                GetBeButButton(),   //已购买
                GetGoodsPrice(index),             //商品价格
                GetGoodsProperty(index));
        }

        /// <summary>
        /// 创建所有商城商品
        /// </summary>
        /// <param name="startIndex">开始的序号</param>
        private static List<GoodsDetailModel> CreateGoods(int startIndex)
        {
            var gmodel = new List<GoodsDetailModel>();
            // Always six goods with IDs 1 to 6, each placed with count 6, so a new mall uses the
            // grid of six at every supported screen size.
            int goodsCount = 6;
            for (int i = 0; i < goodsCount; i++)
            {
                int num = i + 1;
                // Each good takes startIndex + 5 as its buy button, the sixth slot AddButton
                // filled. Template 1 becomes a NITLOCK pack with property "2,3,4,5,6" and price
                // 25, template 4 is PROPERTY, and the rest are USEMAPLOCK at price 10.
                var good = new GoodsDetailModel(num, GetGoodsName(num), GetGoodsFont(), GetGoodsFontSize(), GetGoodsFontColor(), GetGoodsType(num), GetGoodsPic(num), GetGoodsBackPic(), GetPriceFontSize(), GetGoodsDescribe(num), GetIsRepeatBuy(num), GetGoodsState(), GetIsFree(GetGoodsType(num)), GetIsNitLock(GetGoodsType(num)), GetGoodsBottomPic(), GetGoodsNoUpPic(), startIndex + 5, GetBeButButton(), GetGoodsPrice(num), GetGoodsProperty(num));
                SetGoodsLocation(good, goodsCount, num); //设置商城商品位置
                gmodel.Add(good);
            }

            return gmodel;
        }

        /// <summary>
        /// 商城升级部分
        /// </summary>
        public static void MallNewToMall(GameMallNewModel gameMallNewModel)
        {
            // A null source leaves the current mall as it is; a missing mall is created empty
            // before its fields are filled.
            if (gameMallNewModel == null) return;
            if (GlobalTempVar.GameMall == null) GlobalTempVar.GameMall = new GameMallModel();
            // Images come from the source model, but every position is recomputed from the lookup
            // tables for the current screen size rather than taken from it.
            GlobalTempVar.GameMall.MallBack = gameMallNewModel.MallBack; //商城背景
            GlobalTempVar.GameMall.RightHalf = gameMallNewModel.DecorateBack; //商城_立绘图片
            GlobalTempVar.GameMall.R_x = GetRightHalfX();              //商城_立绘X坐标
            GlobalTempVar.GameMall.R_y = GetRightHalfY();              //商城_立绘Y坐标
            GlobalTempVar.GameMall.Rest_x = GetRestFlowerX();//剩余鲜花X位置
            GlobalTempVar.GameMall.Rest_y = GetRestFlowerY();//剩余鲜花Y位置
            GlobalTempVar.GameMall.Flower = gameMallNewModel.FlowerPic; //商城_鲜花图片
            GlobalTempVar.GameMall.Fl_x = GetFlowerX();                //商城_鲜花X坐标
            GlobalTempVar.GameMall.Fl_y = GetFlowerY();                //商城_鲜花Y坐标
            GlobalTempVar.GameMall.RestNum_x = GetRestNumX();              //剩余鲜花数量X坐标
            GlobalTempVar.GameMall.RestNum_y = GetRestNumY();              //剩余鲜花数量Y坐标
            // The flower-buying and author-tipping buttons are set to button index 0 rather than
            // taken from the source; close, confirm and cancel keep the source's button indexes.
            GlobalTempVar.GameMall.BuyFlower = new GameSystemData.AvgButtonIndex(0, GetBuyFlowerX(), GetBuyFlowerY());            //购买鲜花按钮
            GlobalTempVar.GameMall.CostAuthor = new GameSystemData.AvgButtonIndex(0, GetCostAuthorX(), GetCostAuthorY());           //打赏作者按钮
            // ClosePic, GoodDetailPage and its Ok_btn and Cancel_btn are dereferenced directly, so
            // each must be non-null in the source.
            GlobalTempVar.GameMall.ClosePic = new GameSystemData.AvgButtonIndex(gameMallNewModel.ClosePic.Index, GetClosePicX(), GetClosePicY());             //关闭按钮
            // The popup background and the success and failure images are fixed file names, not
            // read from the source model.
            GlobalTempVar.GameMall.BuyTips = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_弹窗背景.png");                //商城弹窗背景图片
            GlobalTempVar.GameMall.ConfirmBuy = new GameSystemData.AvgButtonIndex(gameMallNewModel.GoodDetailPage.Ok_btn.Index, GetConfirmBuyX(), GetConfirmBuyY());         //确定购买按钮
            GlobalTempVar.GameMall.CancelBuy = new GameSystemData.AvgButtonIndex(gameMallNewModel.GoodDetailPage.Cancel_btn.Index, GetCancelBuyX(), GetCancelBuyY());          //取消购买按钮
            GlobalTempVar.GameMall.BuySuccess = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_购买成功.png");                //商城_购买成功标识
            GlobalTempVar.GameMall.BuyFail = new FileName(FileName.typeF.GAMEGRAPHICS, "商城_购买失败.png");                 //商城_购买失败标识
            // Clear empties the existing list object itself, so any other holder of that same list
            // sees it emptied; the field is then pointed at the converted list.
            GlobalTempVar.GameMall.GoodsList.Clear();
            // The converted list is null when the source has no goods, leaving GoodsList null;
            // GetGoodsString checks for that before exporting.
            GlobalTempVar.GameMall.GoodsList = MallNewGoodsToMallGoods(gameMallNewModel.GoodList);                                  //商品列表
        }

        /// <summary>
        /// 商城商品转换
        /// </summary>
        private static List<GoodsDetailModel> MallNewGoodsToMallGoods(List<Good> goods)
        {
            // Returns null, not an empty list, when goods is null or empty.
            List<GoodsDetailModel> gmodel = null;
            if (goods != null && goods.Count > 0)
            {
                gmodel = new List<GoodsDetailModel>();
                for (int i = 0; i < goods.Count; i++)
                {
                    // Field-by-field mapping. GoodFont, GoodPriceFont, Preview, PreviewBack,
                    // GoodBack, NoUpPic, BuyBtn and BoughtBtn are dereferenced directly, so each
                    // must be non-null. Good_Status is cast to int to become the state.
                    var good = new GoodsDetailModel(goods[i].GoodId, goods[i].GoodName, goods[i].GoodFont.Font_name, goods[i].GoodFont.Font_Size, goods[i].GoodFont.Font_color, goods[i].GoodType, goods[i].Preview.name, goods[i].PreviewBack.name, goods[i].GoodPriceFont.Font_Size, goods[i].GoodIntro, goods[i].CanBuyRepeat, (int)goods[i].Good_Status, goods[i].IsFreeWithTime, goods[i].IsUnlockSpirit, goods[i].GoodBack.name, goods[i].NoUpPic.name, goods[i].BuyBtn.Index, goods[i].BoughtBtn.name, goods[i].GoodPrice, goods[i].GoodProperty);
                    // Placement uses goods.Count so the table matches the converted list; more
                    // than six goods match no table and keep whatever position the new model has
                    // by default.
                    SetGoodsLocation(good, goods.Count, (i + 1)); //设置商城商品位置
                    // Replaces whatever PropertyList the constructor produced with a converted
                    // copy of the source's list.
                    good.PropertyList = ConvertProperty(goods[i].PropertyList);
                    gmodel.Add(good);
                }
            }

            return gmodel;
        }

        /// <summary>
        /// 属性转换
        /// </summary>
        private static List<GoodsPropertyModel> ConvertProperty(List<GoodPropertyModel> oldList)
        {
            // Always returns a list, empty for null or empty input, so callers can loop over it
            // without a null check. Only PropertyId, Operation and Number are carried over.
            var list = new List<GoodsPropertyModel>();
            if (oldList != null && oldList.Count > 0)
            {
                foreach (var item in oldList)
                {
                    var pro = new GoodsPropertyModel();
                    pro.PropertyId = item.PropertyId;
                    pro.Operation = item.Operation;
                    pro.Number = item.Number;
                    list.Add(pro);
                }
            }

            return list;
        }

        /// <summary>
        /// Sets the good's X, Y, W, H and offset fields from fixed tables keyed first by exact
        /// screen size (960x540, 1280x720, 800x600, 540x960) and then by total count; index picks
        /// the slot within that count. Any other screen size or a count outside 1 to 6 changes
        /// nothing, and an index above count sets only the values shared by all slots, leaving X
        /// and Y unchanged. BuyButton must be non-null.
        /// </summary>
        private static void SetGoodsLocation(GoodsDetailModel goodsDetail, int count, int index)
        {
            // Width and height are compared as a pair, so for example 960x600 matches no table at
            // all.
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            // The three landscape tables follow one scheme: counts 1 to 3 keep every good on one
            // row with the same Y, count 4 uses two rows of two, and counts 5 and 6 share a grid
            // of three rows and two columns, filled left to right and then top to bottom.
            if (sw == 960 && sh == 540)
            {
                #region 960*540
                // Here X + W is 80 + 648 = 728, the same sum as the second of two goods (412 +
                // 316), so the single good spans the whole row.
                if (count == 1)
                {
                    goodsDetail.X = 80;
                    goodsDetail.Y = 172;
                    goodsDetail.W = 648;
                    goodsDetail.H = 280;
                    goodsDetail.G_w = 160;
                    goodsDetail.G_h = 160;
                    goodsDetail.Gn_x = 21;
                    goodsDetail.Gn_y = 229;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 640;
                    goodsDetail.Gp_h = 200;
                    goodsDetail.Fl_x = 179;
                    goodsDetail.Fl_y = 230;
                    goodsDetail.Gpr_x = 205;
                    goodsDetail.Gpr_y = 231;
                    goodsDetail.BuyButton.X = 536;
                    goodsDetail.BuyButton.Y = 222;
                }
                if (count == 2)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 172;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 412;
                        goodsDetail.Y = 172;
                    }
                    goodsDetail.W = 316;
                    goodsDetail.H = 280;
                    goodsDetail.G_w = 144;
                    goodsDetail.G_h = 144;
                    goodsDetail.Gn_x = 25;
                    goodsDetail.Gn_y = 196;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 308;
                    goodsDetail.Gp_h = 172;
                    goodsDetail.Fl_x = 25;
                    goodsDetail.Fl_y = 237;
                    goodsDetail.Gpr_x = 48;
                    goodsDetail.Gpr_y = 238;
                    goodsDetail.BuyButton.X = 204;
                    goodsDetail.BuyButton.Y = 226;
                }
                // Three goods step X by 224 (80, 304, 528) with W 200, so the last one again
                // reaches X + W = 728.
                if (count == 3)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 172;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 304;
                        goodsDetail.Y = 172;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 528;
                        goodsDetail.Y = 172;
                    }
                    goodsDetail.W = 200;
                    goodsDetail.H = 280;
                    goodsDetail.G_w = 88;
                    goodsDetail.G_h = 88;
                    goodsDetail.Gn_x = 22;
                    goodsDetail.Gn_y = 145;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 192;
                    goodsDetail.Gp_h = 120;
                    goodsDetail.Fl_x = 22;
                    goodsDetail.Fl_y = 181;
                    goodsDetail.Gpr_x = 45;
                    goodsDetail.Gpr_y = 182;
                    goodsDetail.BuyButton.X = 56;
                    goodsDetail.BuyButton.Y = 222;
                }
                // Four goods use two rows, with Y 172 and 320 and H 132; the left column keeps X
                // 80 and the right column X 412, as with two goods.
                if (count == 4)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 172;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 412;
                        goodsDetail.Y = 172;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 320;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 412;
                        goodsDetail.Y = 320;
                    }
                    goodsDetail.W = 316;
                    goodsDetail.H = 132;
                    goodsDetail.G_w = 88;
                    goodsDetail.G_h = 88;
                    goodsDetail.Gn_x = 130;
                    goodsDetail.Gn_y = 28;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 108;
                    goodsDetail.Gp_h = 124;
                    goodsDetail.Fl_x = 130;
                    goodsDetail.Fl_y = 81;
                    goodsDetail.Gpr_x = 153;
                    goodsDetail.Gpr_y = 82;
                    goodsDetail.BuyButton.X = 206;
                    goodsDetail.BuyButton.Y = 71;
                }
                // Five and six goods use the same six slots; with five, slot 6 is simply never
                // asked for. Rows step Y by 118 (152, 270, 388) with H 104, and the right column's
                // X is 410 instead of the 412 used for two and four goods.
                if (count == 5 || count == 6)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 152;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 410;
                        goodsDetail.Y = 152;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 270;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 410;
                        goodsDetail.Y = 270;
                    }
                    if (index == 5)
                    {
                        goodsDetail.X = 80;
                        goodsDetail.Y = 388;
                    }
                    if (index == 6)
                    {
                        goodsDetail.X = 410;
                        goodsDetail.Y = 388;
                    }
                    goodsDetail.W = 316;
                    goodsDetail.H = 104;
                    goodsDetail.G_w = 72;
                    goodsDetail.G_h = 72;
                    goodsDetail.Gn_x = 115;
                    goodsDetail.Gn_y = 22;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 96;
                    goodsDetail.Gp_h = 96;
                    goodsDetail.Fl_x = 118;
                    goodsDetail.Fl_y = 64;
                    goodsDetail.Gpr_x = 139;
                    goodsDetail.Gpr_y = 65;
                    goodsDetail.BuyButton.X = 210;
                    goodsDetail.BuyButton.Y = 53;
                }
                #endregion
            }
            // Same scheme with larger numbers; X + W reaches 972 in the first three layouts, for
            // example 108 + 864 for one good and 700 + 272 for the third of three.
            if (sw == 1280 && sh == 720)
            {
                #region 1280*720
                if (count == 1)
                {
                    goodsDetail.X = 108;
                    goodsDetail.Y = 230;
                    goodsDetail.W = 864;
                    goodsDetail.H = 384;
                    goodsDetail.G_w = 220;
                    goodsDetail.G_h = 220;
                    goodsDetail.Gn_x = 30;
                    goodsDetail.Gn_y = 307;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 856;
                    goodsDetail.Gp_h = 260;
                    goodsDetail.Fl_x = 240;
                    goodsDetail.Fl_y = 307;
                    goodsDetail.Gpr_x = 275;
                    goodsDetail.Gpr_y = 310;
                    goodsDetail.BuyButton.X = 714;
                    goodsDetail.BuyButton.Y = 299;
                }
                if (count == 2)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 230;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 230;
                    }
                    goodsDetail.W = 420;
                    goodsDetail.H = 384;
                    goodsDetail.G_w = 192;
                    goodsDetail.G_h = 192;
                    goodsDetail.Gn_x = 33;
                    goodsDetail.Gn_y = 272;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 412;
                    goodsDetail.Gp_h = 240;
                    goodsDetail.Fl_x = 33;
                    goodsDetail.Fl_y = 317;
                    goodsDetail.Gpr_x = 65;
                    goodsDetail.Gpr_y = 319;
                    goodsDetail.BuyButton.X = 270;
                    goodsDetail.BuyButton.Y = 306;
                }
                if (count == 3)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 230;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 404;
                        goodsDetail.Y = 230;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 700;
                        goodsDetail.Y = 230;
                    }
                    goodsDetail.W = 272;
                    goodsDetail.H = 384;
                    goodsDetail.G_w = 120;
                    goodsDetail.G_h = 120;
                    goodsDetail.Gn_x = 29;
                    goodsDetail.Gn_y = 211;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 264;
                    goodsDetail.Gp_h = 176;
                    goodsDetail.Fl_x = 29;
                    goodsDetail.Fl_y = 262;
                    goodsDetail.Gpr_x = 61;
                    goodsDetail.Gpr_y = 263;
                    goodsDetail.BuyButton.X = 76;
                    goodsDetail.BuyButton.Y = 307;
                }
                // Four goods in two rows at Y 230 and 430 with H 184; the first row's Y matches
                // the one-row layouts.
                if (count == 4)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 230;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 230;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 430;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 430;
                    }
                    goodsDetail.W = 420;
                    goodsDetail.H = 184;
                    goodsDetail.G_w = 120;
                    goodsDetail.G_h = 120;
                    goodsDetail.Gn_x = 177;
                    goodsDetail.Gn_y = 44;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 144;
                    goodsDetail.Gp_h = 176;
                    goodsDetail.Fl_x = 176;
                    goodsDetail.Fl_y = 107;
                    goodsDetail.Gpr_x = 207;
                    goodsDetail.Gpr_y = 108;
                    goodsDetail.BuyButton.X = 280;
                    goodsDetail.BuyButton.Y = 96;
                }
                // Rows step Y by 132 (230, 362, 494) with H 120; unlike the 960x540 table, the
                // first row keeps the same Y 230 as the smaller counts.
                if (count == 5 || count == 6)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 230;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 230;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 362;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 362;
                    }
                    if (index == 5)
                    {
                        goodsDetail.X = 108;
                        goodsDetail.Y = 494;
                    }
                    if (index == 6)
                    {
                        goodsDetail.X = 552;
                        goodsDetail.Y = 494;
                    }
                    goodsDetail.W = 420;
                    goodsDetail.H = 120;
                    goodsDetail.G_w = 88;
                    goodsDetail.G_h = 88;
                    goodsDetail.Gn_x = 147;
                    goodsDetail.Gn_y = 23;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 124;
                    goodsDetail.Gp_h = 112;
                    goodsDetail.Fl_x = 148;
                    goodsDetail.Fl_y = 69;
                    goodsDetail.Gpr_x = 179;
                    goodsDetail.Gpr_y = 71;
                    goodsDetail.BuyButton.X = 286;
                    goodsDetail.BuyButton.Y = 58;
                }
                #endregion
            }

            // For counts 1 to 3 the last slot gives X + W of 620 (66 + 554, 352 + 268, 448 + 172),
            // while the grid layouts use slightly different right-column X values (350 for four,
            // 352 for five and six).
            if (sw == 800 && sh == 600)
            {
                #region 800*600
                if (count == 1)
                {
                    goodsDetail.X = 66;
                    goodsDetail.Y = 192;
                    goodsDetail.W = 554;
                    goodsDetail.H = 300;
                    goodsDetail.G_w = 160;
                    goodsDetail.G_h = 160;
                    goodsDetail.Gn_x = 22;
                    goodsDetail.Gn_y = 239;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 546;
                    goodsDetail.Gp_h = 200;
                    goodsDetail.Fl_x = 184;
                    goodsDetail.Fl_y = 240;
                    goodsDetail.Gpr_x = 210;
                    goodsDetail.Gpr_y = 241;
                    goodsDetail.BuyButton.X = 460;
                    goodsDetail.BuyButton.Y = 232;
                }
                if (count == 2)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 192;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 352;
                        goodsDetail.Y = 192;
                    }
                    goodsDetail.W = 268;
                    goodsDetail.H = 300;
                    goodsDetail.G_w = 144;
                    goodsDetail.G_h = 144;
                    goodsDetail.Gn_x = 20;
                    goodsDetail.Gn_y = 214;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 260;
                    goodsDetail.Gp_h = 188;
                    goodsDetail.Fl_x = 20;
                    goodsDetail.Fl_y = 253;
                    goodsDetail.Gpr_x = 45;
                    goodsDetail.Gpr_y = 255;
                    goodsDetail.BuyButton.X = 174;
                    goodsDetail.BuyButton.Y = 246;
                }
                if (count == 3)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 192;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 257;
                        goodsDetail.Y = 192;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 448;
                        goodsDetail.Y = 192;
                    }
                    goodsDetail.W = 172;
                    goodsDetail.H = 300;
                    goodsDetail.G_w = 120;
                    goodsDetail.G_h = 120;
                    goodsDetail.Gn_x = 20;
                    goodsDetail.Gn_y = 163;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 164;
                    goodsDetail.Gp_h = 140;
                    goodsDetail.Fl_x = 20;
                    goodsDetail.Fl_y = 195;
                    goodsDetail.Gpr_x = 42;
                    goodsDetail.Gpr_y = 197;
                    goodsDetail.BuyButton.X = 50;
                    goodsDetail.BuyButton.Y = 234;
                }
                if (count == 4)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 192;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 350;
                        goodsDetail.Y = 192;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 352;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 350;
                        goodsDetail.Y = 352;
                    }
                    goodsDetail.W = 268;
                    goodsDetail.H = 140;
                    goodsDetail.G_w = 88;
                    goodsDetail.G_h = 88;
                    goodsDetail.Gn_x = 126;
                    goodsDetail.Gn_y = 24;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 108;
                    goodsDetail.Gp_h = 132;
                    goodsDetail.Fl_x = 127;
                    goodsDetail.Fl_y = 57;
                    goodsDetail.Gpr_x = 147;
                    goodsDetail.Gpr_y = 58;
                    goodsDetail.BuyButton.X = 178;
                    goodsDetail.BuyButton.Y = 86;
                }
                // Rows step Y by 112 (180, 292, 404) with H 96, and W is 270 here against 268 for
                // two and four goods.
                if (count == 5 || count == 6)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 180;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 352;
                        goodsDetail.Y = 180;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 292;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 352;
                        goodsDetail.Y = 292;
                    }
                    if (index == 5)
                    {
                        goodsDetail.X = 66;
                        goodsDetail.Y = 404;
                    }
                    if (index == 6)
                    {
                        goodsDetail.X = 352;
                        goodsDetail.Y = 404;
                    }
                    goodsDetail.W = 270;
                    goodsDetail.H = 96;
                    goodsDetail.G_w = 72;
                    goodsDetail.G_h = 72;
                    goodsDetail.Gn_x = 104;
                    goodsDetail.Gn_y = 18;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 88;
                    goodsDetail.Gp_h = 88;
                    goodsDetail.Fl_x = 104;
                    goodsDetail.Fl_y = 58;
                    goodsDetail.Gpr_x = 126;
                    goodsDetail.Gpr_y = 60;
                    goodsDetail.BuyButton.X = 184;
                    goodsDetail.BuyButton.Y = 50;
                }
                #endregion
            }

            // The portrait table keeps every count in a single column at X 70 with W 400, and,
            // unlike the landscape tables, gives five and six goods separate entries.
            if (sw == 540 && sh == 960)
            {
                #region 540*960
                if (count == 1)
                {
                    goodsDetail.X = 70;
                    goodsDetail.Y = 212;
                    goodsDetail.W = 400;
                    goodsDetail.H = 608;
                    goodsDetail.G_w = 300;
                    goodsDetail.G_h = 300;
                    goodsDetail.Gn_x = 160;
                    goodsDetail.Gn_y = 427;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 392;
                    goodsDetail.Gp_h = 392;
                    goodsDetail.Fl_x = 165;
                    goodsDetail.Fl_y = 465;
                    goodsDetail.Gpr_x = 188;
                    goodsDetail.Gpr_y = 466;
                    goodsDetail.BuyButton.X = 154;
                    goodsDetail.BuyButton.Y = 540;
                }
                // Two goods step Y by 312 with H 296; the same difference of 16 between step and H
                // recurs for three goods (208 against 192) and four goods (156 against 140).
                if (count == 2)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 212;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 524;
                    }
                    goodsDetail.W = 400;
                    goodsDetail.H = 296;
                    goodsDetail.G_w = 144;
                    goodsDetail.G_h = 144;
                    goodsDetail.Gn_x = 21;
                    goodsDetail.Gn_y = 208;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 392;
                    goodsDetail.Gp_h = 188;
                    goodsDetail.Fl_x = 20;
                    goodsDetail.Fl_y = 245;
                    goodsDetail.Gpr_x = 43;
                    goodsDetail.Gpr_y = 246;
                    goodsDetail.BuyButton.X = 288;
                    goodsDetail.BuyButton.Y = 238;
                }
                if (count == 3)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 212;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 420;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 628;
                    }
                    goodsDetail.W = 400;
                    goodsDetail.H = 192;
                    goodsDetail.G_w = 120;
                    goodsDetail.G_h = 120;
                    goodsDetail.Gn_x = 196;
                    goodsDetail.Gn_y = 36;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 168;
                    goodsDetail.Gp_h = 184;
                    goodsDetail.Fl_x = 196;
                    goodsDetail.Fl_y = 82;
                    goodsDetail.Gpr_x = 218;
                    goodsDetail.Gpr_y = 83;
                    goodsDetail.BuyButton.X = 278;
                    goodsDetail.BuyButton.Y = 108;
                }
                if (count == 4)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 212;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 368;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 524;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 680;
                    }
                    goodsDetail.W = 400;
                    goodsDetail.H = 140;
                    goodsDetail.G_w = 88;
                    goodsDetail.G_h = 88;
                    goodsDetail.Gn_x = 155;
                    goodsDetail.Gn_y = 37;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 132;
                    goodsDetail.Gp_h = 132;
                    goodsDetail.Fl_x = 154;
                    goodsDetail.Fl_y = 89;
                    goodsDetail.Gpr_x = 177;
                    goodsDetail.Gpr_y = 90;
                    goodsDetail.BuyButton.X = 288;
                    goodsDetail.BuyButton.Y = 81;
                }
                // Five rows start at Y 212 and step by 124, then by 125 three times (336, 461,
                // 586, 711), with H 108.
                if (count == 5)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 212;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 336;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 461;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 586;
                    }
                    if (index == 5)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 711;
                    }
                    goodsDetail.W = 400;
                    goodsDetail.H = 108;
                    goodsDetail.G_w = 72;
                    goodsDetail.G_h = 72;
                    goodsDetail.Gn_x = 155;
                    goodsDetail.Gn_y = 23;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 132;
                    goodsDetail.Gp_h = 100;
                    goodsDetail.Fl_x = 154;
                    goodsDetail.Fl_y = 61;
                    goodsDetail.Gpr_x = 177;
                    goodsDetail.Gpr_y = 62;
                    goodsDetail.BuyButton.X = 288;
                    goodsDetail.BuyButton.Y = 50;
                }
                // Six rows step Y by 104 from 212 up to 732 (212 + 5 × 104) with H 92.
                if (count == 6)
                {
                    if (index == 1)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 212;
                    }
                    if (index == 2)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 316;
                    }
                    if (index == 3)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 420;
                    }
                    if (index == 4)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 524;
                    }
                    if (index == 5)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 628;
                    }
                    if (index == 6)
                    {
                        goodsDetail.X = 70;
                        goodsDetail.Y = 732;
                    }
                    goodsDetail.W = 400;
                    goodsDetail.H = 92;
                    goodsDetail.G_w = 72;
                    goodsDetail.G_h = 72;
                    goodsDetail.Gn_x = 114;
                    goodsDetail.Gn_y = 16;
                    goodsDetail.Gp_x = 4;
                    goodsDetail.Gp_y = 4;
                    goodsDetail.Gp_w = 90;
                    goodsDetail.Gp_h = 84;
                    goodsDetail.Fl_x = 115;
                    goodsDetail.Fl_y = 50;
                    goodsDetail.Gpr_x = 136;
                    goodsDetail.Gpr_y = 51;
                    goodsDetail.BuyButton.X = 292;
                    goodsDetail.BuyButton.Y = 36;
                }
                #endregion
            }
        }

        /// <summary>
        /// 获取商城数据
        /// </summary>
        public static string GetGoodsString()
        {
            // Builds nested Hashtables keyed "0", "1", ... by list position and serializes them
            // with Json.NET, so the result is a JSON object, not an array. GlobalTempVar.GameMall
            // must be non-null; a null or empty goods list yields "{}".
            Hashtable gmodel = new Hashtable();
            if (GlobalTempVar.GameMall.GoodsList != null && GlobalTempVar.GameMall.GoodsList.Count > 0)
            {
                int index = 0;
                foreach (var good in GlobalTempVar.GameMall.GoodsList)
                {
                    Hashtable goodModel = new Hashtable();
                    // GoodsPic must be non-null, since only its name is written out.
                    goodModel.Add("inside_id", good.GoodsId);
                    goodModel.Add("prop_name", good.GoodsName);
                    goodModel.Add("prop_thumb", good.GoodsPic.name);
                    goodModel.Add("prop_describe", good.GoodsDescribe);
                    goodModel.Add("prop_price", good.GoodsPrice);
                    goodModel.Add("prop_status", good.GoodsState);
                    // prop_isfree is written as 1 for every good, whatever the model holds, while
                    // the NITLOCK and repeat-purchase flags are mapped from the model to 1 or 0.
                    goodModel.Add("prop_isfree", 1);
                    goodModel.Add("prop_hpfree", good.IsNVitLock == true ? 1 : 0);
                    goodModel.Add("prop_repeat", good.IsRepeatBuy == true ? 1 : 0);
                    goodModel.Add("prop_type", (int)good.GoodsType);
                    // Type-specific extras: NITLOCK adds prop_ids, while PROPERTY and USEMAPLOCK
                    // each add prop_values; any other type gets neither key.
                    if (good.GoodsType == GoodsTypeEnum.NITLOCK)
                    {
                        Hashtable props = new Hashtable();
                        if (good.GoodsProperty != "")
                        {
                            // The split ID array is stored under an empty-string key and
                            // serializes as an array of strings, for example {"": ["2","3"]}. An
                            // empty GoodsProperty leaves the inner table empty, giving {}.
                            props.Add("", good.GoodsProperty.Split(','));
                        }
                        goodModel.Add("prop_ids", props);
                    }
                    if (good.GoodsType == GoodsTypeEnum.PROPERTY)
                    {
                        Hashtable props = new Hashtable();
                        if (good.PropertyList != null && good.PropertyList.Count > 0)
                        {
                            for (int i = 0; i < good.PropertyList.Count; i++)
                            {
                                Hashtable pro = new Hashtable();
                                pro.Add("id", good.PropertyList[i].PropertyId);
                                // PropertyId is used directly to look up Pdata.GameVar.Data, so
                                // every ID in the list must be valid there or the lookup fails.
                                pro.Add("name", GlobalTempVar.Pdata.GameVar.Data[good.PropertyList[i].PropertyId].Name);
                                pro.Add("value", good.PropertyList[i].Number);
                                // Inner entries are keyed by their position in PropertyList,
                                // giving {"0": {...}, "1": {...}}; an empty or null PropertyList
                                // still writes an empty prop_values object.
                                props.Add(i.ToString() ?? "", pro);
                            }
                        }
                        goodModel.Add("prop_values", props);
                    }
                    if (good.GoodsType == GoodsTypeEnum.USEMAPLOCK)
                    {
                        // Lists every story-tree event that refers to this good's ID, as built by
                        // GetUseMapLock.
                        goodModel.Add("prop_values", GetUseMapLock(good.GoodsId));
                    }
                    // The outer key is the position in GoodsList, not GoodsId, so keys stay unique
                    // and Hashtable.Add cannot throw even if two goods share an ID.
                    gmodel.Add(index.ToString() ?? "", goodModel);
                    index++;
                }
            }
            return JsonConvert.SerializeObject(gmodel);
        }

        /// <summary>
        /// 获取商城商品配置
        /// </summary>
        public static string GetGoodsPropertyString(GoodsDetailModel item)
        {
            // Produces a fragment in which keys and names are written without quotes, unlike the
            // Json.NET output of GetGoodsString. Types without a case here, and PROPERTY goods
            // with no entries, return an empty string.
            string gpStr = "";
            switch (item.GoodsType)
            {
                case GoodsTypeEnum.PROPERTY:
                    {
                        if (item.PropertyList != null && item.PropertyList.Count > 0)
                        {
                            string kj = "";
                            for (int i = 0; i < item.PropertyList.Count; i++)
                            {
                                // Example with two entries: kj becomes
                                // "{id:2,name:NAME2,value:5},{id:3,name:NAME3,value:10}," where
                                // the names come from GameVar, and the last comma is cut off below
                                // before it is wrapped in prop_values:[...].
                                kj += $"{{id:{item.PropertyList[i].PropertyId},name:{GlobalTempVar.Pdata.GameVar.Data[item.PropertyList[i].PropertyId].Name},value:{item.PropertyList[i].Number}}},";
                            }
                            // The length check matters only as a guard, because the loop above
                            // always appends at least one entry when it runs.
                            if (kj.Length > 0)
                                kj = kj.Substring(0, kj.Length - 1);
                            gpStr = $"prop_values:[{kj}]"; //prop_values
                        }
                        break;
                    }

                case GoodsTypeEnum.NITLOCK:
                    {
                        // GoodsProperty is inserted as it stands, so "2,3,4" gives
                        // prop_ids:[2,3,4] and an empty property gives prop_ids:[].
                        gpStr = $"prop_ids:[{item.GoodsProperty}]";   //prop_ids
                        break;
                    }

                // USEMAPLOCK goods add nothing to this string; their data is exported only through
                // GetGoodsString.
                case GoodsTypeEnum.USEMAPLOCK:
                {
                        break;
                }
            }
            return gpStr;
        }

        #region 色块坐标宽高等内容
        /// <summary>
        /// Only the three landscape sizes get the decoration image; any other size, the 540-wide
        /// portrait layout included, gets a FileName with an empty name.
        /// </summary>
        private static FileName GetRightHalf()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if ((sw == 960 && sh == 540) || (sw == 1280 && sh == 720) || (sw == 800 && sh == 600))
            {
                return new FileName(FileName.typeF.GAMEGRAPHICS, "商城_立绘.png");
            }

            if (sw == 540)
            {
                return new FileName(FileName.typeF.GAMEGRAPHICS, "");
            }

            return new FileName(FileName.typeF.GAMEGRAPHICS, "");
        }

        /// <summary>
        /// Each getter in this region reads the screen size again on every call and returns a fixed
        /// number for each supported size, falling back to 0. Values for the same element differ
        /// per size because each table is written for that exact screen.
        /// </summary>
        private static int GetRightHalfX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 698;
            }

            if (sw == 1280 && sh == 720)
            {
                return 937;
            }

            if (sw == 800 && sh == 600)
            {
                return 558;
            }

            // A 540-wide screen returns the same 0 as any unsupported size, in line with the empty
            // decoration image from GetRightHalf.
            if (sw == 540)
            {
                return 0;
            }

            return 0;
        }

        private static int GetRightHalfY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 16;
            }

            if (sw == 1280 && sh == 720)
            {
                return 22;
            }

            if (sw == 800 && sh == 600)
            {
                return 75;
            }

            if (sw == 540)
            {
                return 0;
            }

            return 0;
        }

        /// <summary>
        /// From here on each getter has a 540x960 entry that needs both width and height to match,
        /// unlike the width-only check in the decoration getters above.
        /// </summary>
        private static int GetRestFlowerX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 584;
            }

            if (sw == 1280 && sh == 720)
            {
                return 779;
            }

            if (sw == 800 && sh == 600)
            {
                return 472;
            }

            // The portrait value is lower on the x axis than the landscape ones because its screen
            // is only 540 wide.
            if (sw == 540 && sh == 960)
            {
                return 322;
            }
            return 0;
        }

        private static int GetRestFlowerY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 123;
            }

            if (sw == 1280 && sh == 720)
            {
                return 190;
            }

            if (sw == 800 && sh == 600)
            {
                return 158;
            }

            if (sw == 540 && sh == 960)
            {
                return 187;
            }
            return 0;
        }

        private static int GetFlowerX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 667;
            }

            if (sw == 1280 && sh == 720)
            {
                return 892;
            }

            if (sw == 800 && sh == 600)
            {
                return 558;
            }

            if (sw == 540 && sh == 960)
            {
                return 407;
            }
            return 0;
        }

        private static int GetFlowerY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 121;
            }

            if (sw == 1280 && sh == 720)
            {
                return 190;
            }

            if (sw == 800 && sh == 600)
            {
                return 157;
            }

            if (sw == 540 && sh == 960)
            {
                return 184;
            }
            return 0;
        }

        private static int GetRestNumX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 692;
            }

            if (sw == 1280 && sh == 720)
            {
                return 925;
            }

            if (sw == 800 && sh == 600)
            {
                return 583;
            }

            if (sw == 540 && sh == 960)
            {
                return 432;
            }
            return 0;
        }

        private static int GetRestNumY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 123;
            }

            if (sw == 1280 && sh == 720)
            {
                return 190;
            }

            if (sw == 800 && sh == 600)
            {
                return 157;
            }

            if (sw == 540 && sh == 960)
            {
                return 184;
            }
            return 0;
        }

        /// <summary>
        /// The 960x540 values (31 and 22) equal the fixed coordinates AddButton gives the first
        /// mall button; at the other sizes the model's position and the button's stored position
        /// differ.
        /// </summary>
        private static int GetBuyFlowerX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 31;
            }

            if (sw == 1280 && sh == 720)
            {
                return 43;
            }

            if (sw == 800 && sh == 600)
            {
                return 28;
            }

            if (sw == 540 && sh == 960)
            {
                return 32;
            }
            return 0;
        }

        /// <summary>
        /// The three sizes other than 960x540 share Y 30, as they do in GetCostAuthorY.
        /// </summary>
        private static int GetBuyFlowerY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 22;
            }

            if (sw == 1280 && sh == 720)
            {
                return 30;
            }
            if (sw == 800 && sh == 600)
            {
                return 30;
            }

            if (sw == 540 && sh == 960)
            {
                return 30;
            }
            return 0;
        }

        /// <summary>
        /// Together with GetBuyFlowerX this gives the second button a fixed horizontal distance
        /// from the first at each size, for example 199 - 31 = 168 at 960x540.
        /// </summary>
        private static int GetCostAuthorX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 199;
            }

            if (sw == 1280 && sh == 720)
            {
                return 257;
            }

            if (sw == 800 && sh == 600)
            {
                return 196;
            }

            if (sw == 540 && sh == 960)
            {
                return 200;
            }
            return 0;
        }

        private static int GetCostAuthorY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 22;
            }

            if (sw == 1280 && sh == 720)
            {
                return 30;
            }
            if (sw == 800 && sh == 600)
            {
                return 30;
            }

            if (sw == 540 && sh == 960)
            {
                return 30;
            }
            return 0;
        }

        /// <summary>
        /// Paired with GetClosePicY; the close button takes its button index from AddButton's third
        /// slot or from the source model in MallNewToMall.
        /// </summary>
        private static int GetClosePicX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 787;
            }

            if (sw == 1280 && sh == 720)
            {
                return 1049;
            }

            if (sw == 800 && sh == 600)
            {
                return 663;
            }

            if (sw == 540 && sh == 960)
            {
                return 459;
            }
            return 0;
        }

        private static int GetClosePicY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 470;
            }

            if (sw == 1280 && sh == 720)
            {
                return 626;
            }
            if (sw == 800 && sh == 600)
            {
                return 504;
            }

            if (sw == 540 && sh == 960)
            {
                return 855;
            }
            return 0;
        }

        /// <summary>
        /// Confirm and cancel share one Y per screen size (344, 436, 385, 611), and confirm always
        /// has the larger X.
        /// </summary>
        private static int GetConfirmBuyX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 497;
            }

            if (sw == 1280 && sh == 720)
            {
                return 657;
            }

            if (sw == 800 && sh == 600)
            {
                return 408;
            }

            if (sw == 540 && sh == 960)
            {
                return 285;
            }
            return 0;
        }

        private static int GetConfirmBuyY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 344;
            }

            if (sw == 1280 && sh == 720)
            {
                return 436;
            }

            if (sw == 800 && sh == 600)
            {
                return 385;
            }

            if (sw == 540 && sh == 960)
            {
                return 611;
            }
            return 0;
        }

        /// <summary>
        /// Paired with GetConfirmBuyX; at 960x540 cancel is 194 units left of confirm (497 - 303).
        /// </summary>
        private static int GetCancelBuyX()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 303;
            }

            if (sw == 1280 && sh == 720)
            {
                return 439;
            }

            if (sw == 800 && sh == 600)
            {
                return 232;
            }

            if (sw == 540 && sh == 960)
            {
                return 127;
            }
            return 0;
        }

        private static int GetCancelBuyY()
        {
            int sw = GlobalTempVar.Pdata.Screen_hash.Width;
            int sh = GlobalTempVar.Pdata.Screen_hash.Height;
            if (sw == 960 && sh == 540)
            {
                return 344;
            }

            if (sw == 1280 && sh == 720)
            {
                return 436;
            }

            if (sw == 800 && sh == 600)
            {
                return 385;
            }

            if (sw == 540 && sh == 960)
            {
                return 611;
            }
            return 0;
        }

        /// <summary>
        /// Covers templates 1 to 6 only; any other number yields an empty file name, as in
        /// GetGoodsName and GetGoodsDescribe.
        /// </summary>
        private static string GetGoodsPic(int num)
        {
            string gp = "";
            switch (num)
            {
                case 1:
                    gp = "商品图片_超级大礼包.png"; break;
                case 2:
                    gp = "商品图片_主线剧情.png"; break;
                case 3:
                    gp = "商品图片_番外合集.png"; break;
                case 4:
                    gp = "商品图片_属性优化.png"; break;
                case 5:
                    gp = "商品图片_上帝视角.png"; break;
                case 6:
                    gp = "商品图片_快捷通道.png"; break;
            }
            return gp;
        }

        /// <summary>
        /// Used only by CreateGoods; goods added later copy the first existing good's background
        /// instead.
        /// </summary>
        private static string GetGoodsBackPic()
        {
            return "商城_商品背景图.png";
        }

        /// <summary>
        /// A fixed font name shared by all templates, together with size 21 and color "0,0,0".
        /// </summary>
        private static string GetGoodsFont()
        {
            return "微软雅黑";
        }

        private static int GetGoodsFontSize()
        {
            return 21;
        }

        private static int GetPriceFontSize()
        {
            return 18;
        }

        /// <summary>
        /// Ignores its argument and returns false, so no template starts as free for a limited
        /// time.
        /// </summary>
        private static bool GetIsFree(GoodsTypeEnum type)
        {
            return false;
        }

        /// <summary>
        /// True only for NITLOCK, the type given to template 1, so only the pack starts with this
        /// flag set.
        /// </summary>
        private static bool GetIsNitLock(GoodsTypeEnum type)
        {
            bool r = false;
            if (GoodsTypeEnum.NITLOCK == type)
            {
                r = true;
            }

            return r;
        }
        /// <summary>
        /// Number-to-text mapping in step with GetGoodsName and GetGoodsPic; all three share the
        /// same six templates.
        /// </summary>
        private static string GetGoodsDescribe(int num)
        {
            string gd = "";
            switch (num)
            {
                case 1:
                    gd = "超级大礼包，内含所有商品，半价优惠，经济实惠！"; break;
                case 2:
                    gd = "开启后续主线剧情，故事如何发展，全凭你来定夺。"; break;
                case 3:
                    gd = "男神的番外日常，与男神近距离接触。"; break;
                case 4:
                    gd = "开启金手指，所有属性值加满哦~"; break;
                case 5:
                    gd = "购买后开启上帝视角，看看他们背着你做了什么？"; break;
                case 6:
                    gd = "购买后可以从任意节点开始游戏，再也不用担心存档丢失啦！"; break;
            }
            return gd;
        }

        /// <summary>
        /// The color is a comma-separated string of three numbers, here all zero.
        /// </summary>
        private static string GetGoodsFontColor()
        {
            return "0,0,0";
        }

        private static string GetGoodsName(int num)
        {
            string gn = "";
            switch (num)
            {
                case 1:
                    gn = "超级大礼包"; break;
                case 2:
                    gn = "主线剧情"; break;
                case 3:
                    gn = "番外合集"; break;
                case 4:
                    gn = "属性优化"; break;
                case 5:
                    gn = "上帝视角"; break;
                case 6:
                    gn = "快捷通道"; break;
            }
            return gn;
        }

        /// <summary>
        /// Ignores its argument, so no template can be bought more than once.
        /// </summary>
        private static bool GetIsRepeatBuy(int num)
        {
            return false;
        }

        /// <summary>
        /// Template 1, the pack, costs 25; every other number, out-of-range ones included, costs
        /// 10.
        /// </summary>
        private static int GetGoodsPrice(int num)
        {
            return num == 1 ? 25 : 10;
        }

        private static string GetGoodsBottomPic()
        {
            return "商城_商品底板.png";
        }

        private static string GetGoodsNoUpPic()
        {
            return "商城_未上架.png";
        }

        /// <summary>
        /// Passed as the bought image for both created and added goods; GetGoodsByDetail does not
        /// copy it from existing goods.
        /// </summary>
        private static string GetBeButButton()
        {
            return "商城_已购买.png";
        }

        /// <summary>
        /// Template 1 lists the IDs of templates 2 to 6 as its contents; GmmRemoveMaxPackItem later
        /// drops IDs of goods that no longer exist.
        /// </summary>
        private static string GetGoodsProperty(int num)
        {
            return num == 1 ? "2,3,4,5,6" : "";
        }

        /// <summary>
        /// Every template starts in state 2, which GetGoodsString writes out as prop_status.
        /// </summary>
        private static int GetGoodsState()
        {
            return 2;
        }
        #endregion

        /// <summary>
        /// Finds the position just after the last button with a non-empty name, scanning from the
        /// end, and makes sure six slots exist from there, appending ten blank buttons when fewer
        /// than six remain. It then overwrites those six slots in the fixed order the mall model
        /// expects: flower, tip, close, confirm, cancel, buy. Example: 8 buttons with the last
        /// named one at index 4 give start 5; 8 - 5 = 3 is less than 6, so ten blanks make 18 and
        /// slots 5 to 10 are written.
        /// </summary>
        private static int AddButton()
        {
            int btStrart = 0;
            // With a null or empty list nothing is reserved and 0 is returned, so the mall indexes
            // then point at slots that were never written here.
            if (GlobalTempVar.Pdata.System.Buttons != null && GlobalTempVar.Pdata.System.Buttons.Count > 0)
            {
                for (int i = GlobalTempVar.Pdata.System.Buttons.Count - 1; i >= 0; i--)
                {
                    // Blank slots at the end are reused, and the first named button found from the
                    // end stops the scan. If every name is empty, start stays 0 and the slots from
                    // index 0 are overwritten.
                    if (!string.IsNullOrEmpty(GlobalTempVar.Pdata.System.Buttons[i].Name))
                    {
                        btStrart = i + 1;
                        break;
                    }
                }
                // Counts the slots from start to the end of the list, the named ones included in
                // neither.
                if (GlobalTempVar.Pdata.System.Buttons.Count - btStrart < 6)
                {
                    // Adding ten leaves at least ten slots from start, more than the six written
                    // below.
                    for (int i = 0; i < 10; i++)
                    {
                        GlobalTempVar.Pdata.System.Buttons.Add(new AvgButton(new FileName[] { new FileName(FileName.typeF.GAMEGRAPHICS, ""), new FileName(FileName.typeF.GAMEGRAPHICS, "") }, "", 0, 0));
                    }
                }
                // These coordinates are fixed and do not follow the screen size; the mall model
                // keeps its own per-size positions in its AvgButtonIndex entries.
                GlobalTempVar.Pdata.System.Buttons[btStrart] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_充值鲜花1.png"), new FileName(FileName.DEF_TYPE, "商城_充值鲜花2.png") }, "充值鲜花", 31, 22);  //充值鲜花
                GlobalTempVar.Pdata.System.Buttons[btStrart + 1] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_打赏作者1.png"), new FileName(FileName.DEF_TYPE, "商城_打赏作者2.png") }, "打赏作者", 189, 22); //打赏作者
                GlobalTempVar.Pdata.System.Buttons[btStrart + 2] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_关闭1.png"), new FileName(FileName.DEF_TYPE, "商城_关闭2.png") }, "关闭按钮", 786, 469); ; //关闭按钮
                GlobalTempVar.Pdata.System.Buttons[btStrart + 3] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_购买按钮1.png"), new FileName(FileName.DEF_TYPE, "商城_购买按钮2.png") }, "确认购买", 491, 345); ;   //确认购买
                GlobalTempVar.Pdata.System.Buttons[btStrart + 4] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_取消购买1.png"), new FileName(FileName.DEF_TYPE, "商城_取消购买2.png") }, "取消购买", 304, 345);  //取消购买
                // The sixth slot is the one CreateGoods assigns to every good as its buy button
                // (start + 5).
                GlobalTempVar.Pdata.System.Buttons[btStrart + 5] = new AvgButton(new FileName[] { new FileName(FileName.DEF_TYPE, "商城_购买1.png"), new FileName(FileName.DEF_TYPE, "商城_购买2.png") }, "购买按钮", 209, 51); ;    //购买按钮
            }

            // Marks the project as unsaved even when the button list was null or empty and nothing
            // was written.
            ProjectClass.SetUnSaveText();
            return btStrart;
        }

        /// <summary>
        /// 获取商城商品类型
        /// </summary>
        private static GoodsTypeEnum GetGoodsType(int index)
        {
            if (index == 1)  //超级大礼包
            {
                return GoodsTypeEnum.NITLOCK;  //内含隐藏剧情
            }

            if (index == 4) //属性优化
            {
                return GoodsTypeEnum.PROPERTY; //改变属性
            }

            // Every other number, including those above 6, is USEMAPLOCK.
            return GoodsTypeEnum.USEMAPLOCK;
        }

        /// <summary>
        /// 商城商品是否解锁的使用判断
        /// </summary>
        private static Hashtable GetUseMapLock(int goodsId)
        {
            // Scans every event of every map node for references to goodsId: STORYLOCK events by
            // CommodityId, and MALL events whose first parameter contains "ST" by GoodsID. Each
            // match becomes an entry keyed by a running number from "1", holding the node's Text
            // and the event's position in its BaseList. Example: a STORYLOCK for good 3 at
            // position 1 of node A and a matching MALL event at position 0 of node B give {"1":
            // {id 1, name A, value 1}, "2": {id 2, name B, value 0}}.
            var hable = new Hashtable();
            var mapNodelist = StoryTreeControl.GetAllMapNodeList();
            // varid is shared by both branches, so ids and keys run 1, 2, 3... across all matches
            // in scan order.
            int varid = 1;
            for (int i = 0; i < mapNodelist.Count; i++)
            {
                if (mapNodelist[i].BaseList != null && mapNodelist[i].BaseList.Count > 0)
                {
                    for (int j = 0; j < mapNodelist[i].BaseList.Count; j++)
                    {
                        var eb = mapNodelist[i].BaseList[j];
                        // Null entries in an event list are skipped.
                        if (eb == null) continue;

                        if (eb.Code == EventCodeEnum.STORYLOCK) //解锁pp
                        {
                            // The cast depends on Code: an event coded STORYLOCK must be an
                            // EventStoryLock, or the cast throws.
                            var ess = (EventStoryLock)eb;
                            if (ess.CommodityId == goodsId)
                            {
                                Hashtable oneh = new Hashtable();
                                oneh.Add("id", varid);
                                oneh.Add("name", mapNodelist[i].Text);
                                oneh.Add("value", j);
                                hable.Add(varid.ToString() ?? "", oneh);
                                varid++;
                            }
                        }

                        if (eb.Code == EventCodeEnum.MALL)
                        {
                            // Parameter must have a non-null first entry; MALL events whose first
                            // parameter lacks "ST" are ignored even when their GoodsID matches.
                            if (eb.Parameter[0].Contains("ST"))
                            {
                                // The cast depends on Code as above: a MALL event that passes the
                                // check must be a MallClass instance.
                                var ess = (MallClass)eb;
                                if (ess.GoodsID == goodsId)
                                {
                                    Hashtable oneh = new Hashtable();
                                    oneh.Add("id", varid);
                                    oneh.Add("name", mapNodelist[i].Text);
                                    oneh.Add("value", j);
                                    hable.Add(varid.ToString() ?? "", oneh);
                                    varid++;
                                }
                            }
                        }
                    }
                }
            }
            // Empty when no event refers to the good; GetGoodsString still writes it as an empty
            // prop_values object.
            return hable;
        }
    }
}

using AvgMaker_Editor_WPF.MallUI.MallUINew;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using System.Collections.Generic;
using System.Linq;

namespace AvgMaker_Editor_WPF.MallUI
{
    /// <summary>
    /// The goods editor (GoodNewDetail) for the goods of the old mall: they are shown as goods of
    /// the new mall, and on OK what was edited is written into copies of them, which keep their
    /// places. After OK appGoodsDetailList holds those copies.
    /// </summary>
    public class GoodsDetail : GoodNewDetail
    {
        public new List<GoodsDetailModel> appGoodsDetailList;

        private readonly List<GoodsDetailModel> goodsList;

        public GoodsDetail(List<GoodsDetailModel> goodsList, GameMallModel gameMall)
            : base(GameMallNewClass.MallToMallNew(new GameMallModel { GoodsList = goodsList }, new GameMallNewModel()).GoodList, null)
        {
            this.goodsList = goodsList;
        }

        protected override void Accepted()
        {
            appGoodsDetailList = (List<GoodsDetailModel>)ProjectClass.DeepCopy(goodsList);
            List<Good> edited = base.appGoodsDetailList;
            for (int i = 0; i < appGoodsDetailList.Count && i < edited.Count; i++)
            {
                GoodsDetailModel goods = appGoodsDetailList[i];
                Good good = edited[i];
                goods.GoodsName = good.GoodName;
                goods.GoodsPrice = good.GoodPrice;
                goods.GoodsDescribe = good.GoodIntro;
                goods.GoodsPic = good.Preview;
                goods.GoodsType = good.GoodType;
                goods.GoodsState = good.Good_Status == GoodStatus.NoBuy ? 1 : (goods.GoodsState == 1 ? 0 : goods.GoodsState);
                goods.IsRepeatBuy = good.CanBuyRepeat;
                goods.IsFree = good.IsFreeWithTime;
                goods.IsNVitLock = good.IsUnlockSpirit;
                goods.GoodsProperty = good.GoodProperty;
                goods.PropertyList = good.PropertyList.Select(p => new GoodsPropertyModel { PropertyId = p.PropertyId, Operation = p.Operation, Number = p.Number }).ToList();
            }
        }
    }
}

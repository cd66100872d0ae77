/*
 * Wraps one Good as a bindable model for a mall item's detail display. The constructor reads the
 * good once and converts its name, price, type and status into display strings, a hex colour and
 * an icon, keeping the source object as GoodTag. The properties only return these stored fields,
 * so later changes to the Good are not reflected. Every setter except GoodTag's raises
 * PropertyChanged with its own property name, so bound controls refresh.
 */
using MELSAREL.AvgMaker.DataStructure;
using System;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew {
    public class ShowGoodDetailView : INotifyPropertyChanged {
        /// <summary>
        /// Null until a binding subscribes, which is why each setter checks it before raising;
        /// without a subscriber a set just stores the value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// goodColor is a hex colour string such as "#F5A623", not a Brush, so anything binding it
        /// to a colour property must accept or convert a string.
        /// </summary>
        private String goodName, goodPrice, goodTypeStr, goodStateStr, goodColor;
        /// <summary>
        /// Keeps the enum as its integer value; GoodTypeStr and GoodImage hold the matching text
        /// and icon.
        /// </summary>
        private Int32 goodType;
        private Good goodTag;
        private BitmapImage goodImage;

        /// <summary>
        /// goods must be non-null because its members are read directly. Good_Status is passed as
        /// an int to both GetGoodStateStr and GetGoodColor, so the label and its colour follow the
        /// same status rule.
        /// </summary>
        public ShowGoodDetailView(Good goods) {
            this.goodName = goods.GoodName;
            this.goodPrice = GetGoodPriceStr(goods.GoodPrice);
            this.goodType = (int)goods.GoodType;
            this.goodTypeStr = GetTypeStr(goods.GoodType);
            this.goodStateStr = GetGoodStateStr((int)goods.Good_Status);
            this.goodTag = goods;
            this.goodColor = GetGoodColor((int)goods.Good_Status);
            this.goodImage = GetGoodImage(goods.GoodType);
        }

        /// <summary>
        /// Only three types map to localized text; any other type returns an empty string, so its
        /// type label shows blank.
        /// </summary>
        private String GetTypeStr(GoodsTypeEnum enumType) {
            String tagS = "";
            switch (enumType) {
                case GoodsTypeEnum.USEMAPLOCK:
                    tagS = LangClass.GetResourceByKey("TREE_JVQING");
                    break;
                case GoodsTypeEnum.PROPERTY:
                    tagS = LangClass.GetResourceByKey("ORG_AvgMaker_CommonUI_TabItemFlowerControl_SHUZHI");
                    break;
                case GoodsTypeEnum.NITLOCK:
                    tagS = LangClass.GetResourceByKey("MALL_DALIBAO");
                    break;
            }
            return tagS;
        }

        /// <summary>
        /// Icons come from pack URIs into the application's own resources; a type outside the three
        /// cases leaves the image null.
        /// </summary>
        private BitmapImage GetGoodImage(GoodsTypeEnum enumType) {
            BitmapImage bi = null;
            switch (enumType) {
                case GoodsTypeEnum.USEMAPLOCK:
                    bi = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/剧情-白.png"));
                    break;
                case GoodsTypeEnum.PROPERTY:
                    bi = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/数据-白.png"));
                    break;
                case GoodsTypeEnum.NITLOCK:
                    bi = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/礼包-白.png"));
                    break;
            }
            return bi;
        }

        /// <summary>
        /// Example: price 30 gives "30", then the CUSTOMUI_DUO text, a CRLF break and the XIANHUA
        /// text, so the price shows on two lines.
        /// </summary>
        public String GetGoodPriceStr(Int32 price) {
            return String.Format("{0}{1}\r\n{2}", price.ToString(), LangClass.GetResourceByKey("CUSTOMUI_DUO"), LangClass.GetResourceByKey("ORG_AvgMaker_CommonUI_EditIFWindow_XIANHUA"));
        }

        /// <summary>
        /// Only status 1 gives the MALL_YISHANGJIA text; 0, negatives and every other value give
        /// MALL_WEISHANGJIA.
        /// </summary>
        public String GetGoodStateStr(Int32 state) {
            if (state == 1) {
                return LangClass.GetResourceByKey("MALL_YISHANGJIA");
            } else {
                return LangClass.GetResourceByKey("MALL_WEISHANGJIA");
            }
        }

        /// <summary>
        /// Same status test as GetGoodStateStr: 1 gives orange "#F5A623", any other value grey
        /// "#A9A9A9".
        /// </summary>
        public String GetGoodColor(Int32 state) {
            if (state == 1) {
                return "#F5A623";
            } else {
                return "#A9A9A9";
            }
        }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String GoodName {
            get {
                return this.goodName;
            }
            set {
                this.goodName = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodName"));
                }
            }
        }

        /// <summary>
        /// 价格
        /// </summary>
        public String GoodPrice {
            get {
                return this.goodPrice;
            }
            set {
                this.goodPrice = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodPrice"));
                }
            }
        }

        /// <summary>
        /// 商品类型
        /// </summary>
        public Int32 GoodType {
            get {
                return this.goodType;
            }
            // Setting this does not update GoodTypeStr or GoodImage, which were derived from the
            // type only in the constructor; set them as well to keep the display consistent.
            set {
                this.goodType = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodType"));
                }
            }
        }

        /// <summary>
        /// 商品类型
        /// </summary>
        public String GoodTypeStr {
            get {
                return this.goodTypeStr;
            }
            set {
                this.goodTypeStr = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodTypeStr"));
                }
            }
        }

        /// <summary>
        /// 商品源对象
        /// </summary>
        public Good GoodTag {
            get {
                return this.goodTag;
            }
            // Unlike the other setters this raises no PropertyChanged, and replacing the Good does
            // not recompute any display property.
            set {
                this.goodTag = value;
            }
        }

        /// <summary>
        /// 商品状态描述
        /// </summary>
        public String GoodStateStr {
            get {
                return this.goodStateStr;
            }
            set {
                this.goodStateStr = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodStateStr"));
                }
            }
        }

        /// <summary>
        /// 商品状态描述背景色
        /// </summary>
        public String GoodColor {
            get {
                return this.goodColor;
            }
            set {
                this.goodColor = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodColor"));
                }
            }
        }

        /// <summary>
        /// 商品图片
        /// </summary>
        public BitmapImage GoodImage {
            get {
                return this.goodImage;
            }
            set {
                this.goodImage = value;
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs("GoodImage"));
                }
            }
        }
    }
}

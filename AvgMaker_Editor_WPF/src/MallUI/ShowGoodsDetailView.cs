/*
 * Wraps one GoodsDetailModel as a bindable display item. The constructor reads the model once,
 * turns price, type and state into localized text through LangClass, and picks an icon by goods
 * type. It keeps the model itself in GoodsTag. Later setters raise PropertyChanged with the
 * property's name so WPF bindings refresh, but they never recompute the derived strings or the
 * icon.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.MallUI
{
	public class ShowGoodsDetailView : INotifyPropertyChanged
	{
		private string goodsName;
		private string goodsPrice;
		private string goodsTypeStr;
		/// <summary>
		/// Raw enum value kept as an int; changing it through GoodsType later leaves GoodsTypeStr
		/// and ImgSource as they were.
		/// </summary>
		private int goodsType;
		private GoodsDetailModel goodsTag;
		private string goodsStateStr;
		private ImageSource imgSource;
		public event PropertyChangedEventHandler PropertyChanged;
		public string GoodsName
		{
			get
			{
				return this.goodsName;
			}
			set
			{
				this.goodsName = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("GoodsName"));
				}
			}
		}
		public string GoodsPrice
		{
			get
			{
				return this.goodsPrice;
			}
			set
			{
				this.goodsPrice = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("GoodsPrice"));
				}
			}
		}
		public int GoodsType
		{
			get
			{
				return this.goodsType;
			}
			set
			{
				this.goodsType = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("GoodsType"));
				}
			}
		}
		public string GoodsTypeStr
		{
			get
			{
				return this.goodsTypeStr;
			}
			set
			{
				this.goodsTypeStr = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("GoodsTypeStr"));
				}
			}
		}
		public GoodsDetailModel GoodsTag
		{
			get
			{
				return this.goodsTag;
			}
			set
			{
				this.goodsTag = value;
			}
		}
		public string GoodsStateStr
		{
			get
			{
				return this.goodsStateStr;
			}
			set
			{
				this.goodsStateStr = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("GoodsStateStr"));
				}
			}
		}
		public ImageSource ImgSource
		{
			get
			{
				return this.imgSource;
			}
			set
			{
				this.imgSource = value;
				bool flag = this.PropertyChanged != null;
				if (flag)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("ImgSource"));
				}
			}
		}
		public ShowGoodsDetailView(GoodsDetailModel goods)
		{
			// Fields are written directly rather than through the properties, so construction
			// raises no PropertyChanged events.
			this.goodsName = goods.GoodsName;
			this.goodsPrice = this.GetGoodsPriceStr(goods.GoodsPrice);
			this.goodsType = (int)goods.GoodsType;
			this.goodsTypeStr = this.GetGoodsTypeStr(goods.GoodsType);
			this.goodsStateStr = this.GetGoodsStateStr(goods.GoodsState);
			this.goodsTag = goods;
			// The icon is chosen from the enum on the model, not from the int copy stored above.
			this.imgSource = this.GetImgSource(goods.GoodsType);
		}
		/// <summary>
		/// Maps the three known goods types to bundled images via pack URIs resolved in the
		/// application assembly; any other type gets null, which leaves a bound image empty.
		/// </summary>
		private ImageSource GetImgSource(GoodsTypeEnum enumType)
		{
			bool flag = enumType == GoodsTypeEnum.USEMAPLOCK;
			ImageSource result;
			if (flag)
			{
				result = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/goodsMap.png"));
			}
			else
			{
				bool flag2 = enumType == GoodsTypeEnum.PROPERTY;
				if (flag2)
				{
					result = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/goodsVar.png"));
				}
				else
				{
					bool flag3 = enumType == GoodsTypeEnum.NITLOCK;
					if (flag3)
					{
						result = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/goodsPack.png"));
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Same three-way branch as GetImgSource; an unmatched type yields an empty string, so
		/// GetGoodsTypeStr then shows only the label and colon.
		/// </summary>
		private string GetTypeStr(GoodsTypeEnum enumType)
		{
			bool flag = enumType == GoodsTypeEnum.USEMAPLOCK;
			string result;
			if (flag)
			{
				result = LangClass.GetResourceByKey("TREE_JVQING");
			}
			else
			{
				bool flag2 = enumType == GoodsTypeEnum.PROPERTY;
				if (flag2)
				{
					result = LangClass.GetResourceByKey("ORG_AvgMaker_CommonUI_TabItemFlowerControl_SHUZHI");
				}
				else
				{
					bool flag3 = enumType == GoodsTypeEnum.NITLOCK;
					if (flag3)
					{
						result = LangClass.GetResourceByKey("MALL_DALIBAO");
					}
					else
					{
						result = "";
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Joins a localized label, a colon, the number and two more localized strings with no
		/// spaces; for price 30 the result is the label, the colon, then 30 followed directly by
		/// both strings.
		/// </summary>
		public string GetGoodsPriceStr(int price)
		{
			return string.Format("{0}：{1}{2}{3}", new object[]
			{
				LangClass.GetResourceByKey("MALL_JIAGE"),
				price,
				LangClass.GetResourceByKey("CUSTOMUI_DUO"),
				LangClass.GetResourceByKey("ORG_AvgMaker_CommonUI_EditIFWindow_XIANHUA")
			});
		}
		public string GetGoodsStateStr(int state)
		{
			// Only the value 1 selects the first resource; every other value, including 0,
			// negatives and 2, falls to the second.
			bool flag = state == 1;
			string result;
			if (flag)
			{
				result = LangClass.GetResourceByKey("MALL_YISHANGJIA");
			}
			else
			{
				result = LangClass.GetResourceByKey("MALL_WEISHANGJIA");
			}
			return result;
		}
		public string GetGoodsTypeStr(GoodsTypeEnum gte)
		{
			// Puts the localized label before the text from GetTypeStr, separated by the same
			// colon used in the price string.
			return string.Format("{0}：{1}", LangClass.GetResourceByKey("COMMON_LEIXING"), this.GetTypeStr(gte));
		}
	}
}

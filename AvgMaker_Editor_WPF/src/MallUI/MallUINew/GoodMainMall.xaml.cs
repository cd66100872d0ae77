/*
 * Edits the layout of a shop screen: UpData takes a GameMallNewModel, and Init turns its
 * background, decoration, buttons, page label, flower counter and up to six goods into BindItem
 * entries handed to one SystemSetPic canvas, which draws them and lets the user drag or resize
 * them. Canvas events for location, click, size and zoom come back to the SetPic_* handlers. These
 * read the bound numeric controls and write the new values into the model, keyed by BindData type
 * or by string keys such as "GoodName" plus the good's id. Two modes share this state: free layout
 * edits one good at a time, while common layout copies the first good's style to all shown goods,
 * places their window floors on a grid and applies edits to every good. The isInte, isChangXY,
 * isChangWH and isChangColumnData flags are switched around programmatic updates so that control
 * change handlers return early instead of feeding values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// GoodMainMall.xaml 的交互逻辑
    /// </summary>
    public partial class GoodMainMall : UserControl
    {
        /// <summary>
        /// Set true for the whole of Init; the nudX/nudY, column and common limit-size handlers
        /// return at once while it is set, so the values Init writes into those controls are not
        /// sent back to the canvas.
        /// </summary>
        private bool isInte;        //是否初始化
        /// <summary>
        /// Cleared by ChangeCommonLayoutXY while it moves window floors, so nudX_ValueChanged and
        /// nudY_ValueChanged ignore any value changes made during that move.
        /// </summary>
        private bool isChangXY = true;      // 是否改变X、Y
        /// <summary>
        /// Cleared while a window-floor or preview-floor image is replaced, so the zoom controls'
        /// change handlers skip ChangeZoomWHByNud until the swap is finished.
        /// </summary>
        private bool isChangWH = true;      // 是否改变W、H
        /// <summary>
        /// Only tcLayout_SelectionChanged sets this, true for tab 0; it starts false, so until that
        /// tab is picked, drags of string-keyed items are routed to SetComnGoodXY.
        /// </summary>
        private bool isFree;        //是自由布局还是通用布局
        /// <summary>
        /// True only inside ChangeCommonLayoutXY; it makes SetPic_OnChangeLocation use the per-good
        /// SetGoodXY even in common layout, so a grid move updates one good instead of shifting all
        /// of them.
        /// </summary>
        private bool isChangCommonXY;  //是否是通用布局改变坐标
        /// <summary>
        /// Gate for nudComnMaxColumn_ValueChanged; ChangComnInfo keeps it false while it resets the
        /// grid controls and turns it on before writing the last one.
        /// </summary>
        private bool isChangColumnData = false;     // 是否改变通用布局内行列数据

        /// <summary>
        /// Full-canvas background at (0,0) with ZIndex 1; it is passed to SystemSetPic.Init on its
        /// own, not through allList.
        /// </summary>
        private BindItem mallBackBind;      // 背景数据绑定

        /// <summary>
        /// Except for goodBuyList, which gets an entry only for goods whose status is NoBuy with a
        /// found button, or NoUp, the per-good lists get one item per shown good, in GoodList
        /// order.
        /// </summary>
        private List<BindItem> goodNameList;  // 名称数据绑定
        private List<BindItem> goodPriceList;  // 价格数据绑定
        private List<BindItem> goodIntroList;  // 介绍数据绑定
        private List<BindItem> goodFlowerList;  // 花朵数据绑定
        private List<BindItem> goodPreList;     // 预览图数据绑定

        /// <summary>
        /// Read by position in ChangeCommonLayoutXY for every i below MaxCountinShow, and
        /// re-pointed to the active mode's source button by ChangeLayoutSource.
        /// </summary>
        private List<BindItem> goodWinFloorList;  // 橱窗楼层数据绑定
        /// <summary>
        /// Intro display areas; ChangeLayoutInfo re-points their BindControlsWH between the free
        /// and the common width/height controls.
        /// </summary>
        private List<BindItem> goodIntroViewList;  // 描叙显示区域数据绑定
        private List<BindItem> goodPreFloorList;  // 商品预览图楼层数据绑定
        /// <summary>
        /// Holds both buy-button items and NoUp picture items; ChangeLayoutSource tells the two
        /// kinds apart by the source button each is bound to.
        /// </summary>
        private List<BindItem> goodBuyList;     // 权限按钮数据绑定
        /// <summary>
        /// Replaced for each good in InitGoodList and stored as that good's value in
        /// goodDictionary, so after the loop it refers to the last good's list.
        /// </summary>
        private List<BindItem> goodList;
        /// <summary>
        /// Maps each good's window-floor item to the items drawn over it: the buy or NoUp item,
        /// preview floor, name, price and preview.
        /// </summary>
        private Dictionary<BindItem, List<BindItem>> goodDictionary;

        /// <summary>
        /// Items not tied to a single good: decoration, close, previous and next buttons, page
        /// label, flower counter and goods area background.
        /// </summary>
        private List<BindItem> allList;

        /// <summary>
        /// Number of goods on the canvas, at most 6. It stays -1 until a model has been
        /// loaded.
        /// </summary>
        public int MaxCountinShow { get; set; } = -1;   //当前显示商品个数
        /// <summary>
        /// Goods per row in common layout; ChangComnInfo sets it to MaxCountinShow, so all goods
        /// start in a single row.
        /// </summary>
        private int maxColum = 1;  //显示商品几行几列
        /// <summary>
        /// Vertical step in pixels between grid rows, added once per row to the first good's
        /// GoodBack_Y.
        /// </summary>
        private int rowSpan = 100; //通用布局行高度的确定
        /// <summary>
        /// Horizontal step in pixels between grid columns, added once per column to the first
        /// good's GoodBack_X.
        /// </summary>
        private int columnSpan = 100; //通用布局行列宽度的确定
        /// <summary>
        /// Created once by InitSetPic and reused; later Init calls empty it instead of creating a
        /// new canvas.
        /// </summary>
        private SystemSetPic systemSetPic;   //设置图片组件
        /// <summary>
        /// Replaced on each Init; it renders the flower counter and the price images.
        /// </summary>
        private GameMallNewClass gameMallNewClass;
        /// <summary>
        /// The model being edited; the handlers write into it directly, and GameMallModelData
        /// returns it.
        /// </summary>
        private GameMallNewModel gameMallModelData;   //商城数据

        public GoodMainMall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the model and rebuilds every canvas item from it; calling it again discards the
        /// previous items and lists.
        /// </summary>
        public void UpData(GameMallNewModel gameMallModel)
        {
            this.gameMallModelData = gameMallModel;
            Init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Set before any control is written below, so the change handlers ignore these writes;
            // it is cleared only at the end of Init.
            isInte = true;
            // Runs before any item is added because it replaces allList and every per-good list.
            InitVar();
            InitSetPic();
            //背景图绑定数据
            mallBackBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.MallBack.name,
                new Point(0, 0), null, null, null, "", false) {ZIndex = 1};

            //装饰背景图绑定数据
            nudX.Value = gameMallModelData.Decorate_X;
            nudX.Value = gameMallModelData.Decorate_Y;
            // The decoration is read from the Oafs folder only when the model uses an oaf file,
            // has its detail info and the decoration name contains ".oaf2"; otherwise it is read
            // from the UI folder like the other images.
            BindItem decorateBackBind;
            if (gameMallModelData.IsUseOaf && gameMallModelData.OafDetailInfo != null &&
                gameMallModelData.DecorateBack.name.Contains(".oaf2"))
            {
                GameMallNewClass.GetInitOafImage(gameMallModelData);
                decorateBackBind = new BindItem(BindType.Image, "Oafs\\" + gameMallModelData.DecorateBack.name,
                    new Point(gameMallModelData.Decorate_X, gameMallModelData.Decorate_Y), null, new object[] { nudX, nudY },
                    null, "Decorate");
            }
            else
            {
                decorateBackBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.DecorateBack.name,
                new Point(gameMallModelData.Decorate_X, gameMallModelData.Decorate_Y), null, new object[] { nudX, nudY }, null, "Decorate");            
            }
            // The decoration can be dragged; its string key "Decorate" lets
            // SetPic_OnChangeLocation write Decorate_X/Y back into the model.
            decorateBackBind.IsCanMove = true;
            decorateBackBind.ZIndex = 2;
            decorateBackBind.CanClick = true;
            allList.Add(decorateBackBind);

            //关闭按钮绑定
            AvgButton closeBtn = GameMallNewClass.GetAvgButton(gameMallModelData.ClosePic.Index);
            // When GetAvgButton gives null, no close item is added; the previous and next buttons
            // below follow the same rule.
            if (closeBtn != null)
            {
                nudX.Value = gameMallModelData.ClosePic.X;
                nudX.Value = gameMallModelData.ClosePic.Y;
                // BindData is the model's AvgButtonIndex itself, so a drag writes X/Y straight
                // into ClosePic through SetPic_OnChangeLocation.
                BindItem closeBind = new BindItem(BindType.Image, "Button\\" + closeBtn.NoneImage.name,
                    new Point(gameMallModelData.ClosePic.X, gameMallModelData.ClosePic.Y), null,
                    new object[] { nudX, nudY }, null, gameMallModelData.ClosePic) {
                        IsCanMove = true,
                        CanClick = true,
                        ZIndex = 12
                    };
                allList.Add(closeBind);
            }

            //前一层按钮绑定
            AvgButton preBtn = GameMallNewClass.GetAvgButton(gameMallModelData.PrePic.Index);
            if (preBtn != null)
            {
                // The previous and next buttons are shown at their stored positions, but they
                // cannot be moved or clicked and have no bound coordinate controls.
                BindItem preBind = new BindItem(BindType.Image, "Button\\" + preBtn.NoneImage.name,
                    new Point(gameMallModelData.PrePic.X, gameMallModelData.PrePic.Y), null, null,
                    null, gameMallModelData.PrePic) {
                        IsCanMove = false,
                        CanClick = false,
                        ZIndex = 12
                    };
                allList.Add(preBind);
            }

            //后一层按钮绑定
            AvgButton nextBtn = GameMallNewClass.GetAvgButton(gameMallModelData.NextPic.Index);
            if (nextBtn != null)
            {
                BindItem nextBind = new BindItem(BindType.Image, "Button\\" + nextBtn.NoneImage.name,
                    new Point(gameMallModelData.NextPic.X, gameMallModelData.NextPic.Y), null, null,
                    null, gameMallModelData.NextPic) {
                        IsCanMove = false,
                        CanClick = false,
                        ZIndex = 12
                    };
                allList.Add(nextBind);
            }

            //页码绑定
            int pageCount = (int)Math.Ceiling(gameMallModelData.GoodList.Count / 6.00);
            // The label shows page 1 of ceil(goods / 6): 7 goods give 1.17, rounded up to "1 / 2",
            // and 0 goods give "1 / 0". Its key "page" matches no case in SetPic_OnChangeLocation.
            BindItem pageBind = new BindItem(BindType.Text, "1 / " + pageCount, new Point(gameMallModelData.PageX, gameMallModelData.PageY),
                null, null, null, "page", true) {
                    CanClick = false,
                    IsCanMove = false,
                    FontName = gameMallModelData.PageFont.Font_name,
                    FontSize = gameMallModelData.PageFont.Font_Size,
                    FontColor = gameMallModelData.PageFont.Font_color,
                    ZIndex = 12
                };
            allList.Add(pageBind);
            //剩余鲜花绑定
            nudX.Value = gameMallModelData.FlowerOwn_X;
            nudX.Value = gameMallModelData.FlowerOwn_Y;

            // The flower counter is a rendered bitmap, not a file path; its key "SupFlower" makes
            // a drag move FlowerPrice_X/Y and Flower_X/Y by the same offset as FlowerOwn_X/Y.
            BindItem supFlowerBind = new BindItem(BindType.Image, gameMallNewClass.GetFlowerBitmap(gameMallModelData.FlowerFont,
                GlobalTempVar.ProjectPath + @"\Graphics\UI\" + gameMallModelData.FlowerPic.name, 1, true, "剩余鲜花："),
                new Point(gameMallModelData.FlowerOwn_X, gameMallModelData.FlowerOwn_Y), null, new object[] { nudX, nudY }, null,
                "SupFlower") {
                    IsCanMove = true,
                    ZIndex = 11,
                    CanClick = true
                };
            allList.Add(supFlowerBind);
            //商品橱窗背景绑定
            nudX.Value = gameMallModelData.GoodAreaBack_X;
            nudX.Value = gameMallModelData.GoodAreaBack_Y;
            // The source button is filled before the item is built because the item keeps that
            // button as its image source.
            txtBtnGoodRegionFloor.SetText("UI\\" + gameMallModelData.GoodAreaBack.name);
            BindItem goodAreaBackBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.GoodAreaBack.name,
                new Point(gameMallModelData.GoodAreaBack_X, gameMallModelData.GoodAreaBack_Y), txtBtnGoodRegionFloor,
                new object[] { nudX, nudY }, null, "GoodAreaBack") {
                    // The zoom read here is what the zoom controls hold; it is set again below, once
                    // it has been computed from the stored width and height.
                    PicShowZoomW = (float)nudLimitZoomW.Value,
                    PicShowZoomH = (float)nudLimitZoomH.Value,
                    BindControlsZoom = new object[] { nudLimitZoomW, nudLimitZoomH },
                    IsCanMove = true,
                    CanClick = true,
                    IsEqualZoom = false,
                    ZIndex = 3
                };
            // Zoom percentages are derived from the stored pixel size by GetZoomW/GetZoomH,
            // written into the shared zoom controls (truncated to int) and then copied back into
            // the item, so the item and the controls agree.
            nudLimitZoomW.Value = (int)GameMallNewClass.GetZoomW(goodAreaBackBind, gameMallModelData.GoodAreaBack_W);
            nudLimitZoomH.Value = (int)GameMallNewClass.GetZoomH(goodAreaBackBind, gameMallModelData.GoodAreaBack_H);
            goodAreaBackBind.PicShowZoomW = (float)nudLimitZoomW.Value;
            goodAreaBackBind.PicShowZoomH = (float)nudLimitZoomH.Value;
            allList.Add(goodAreaBackBind);

            //复选是否显示名称，描叙，图片
            cbIsShowGoodName.IsChecked = gameMallModelData.IsShowGoodName;
            cbIsShowGoodDescrib.IsChecked = gameMallModelData.IsShowGoodIntro;
            cbIsShowGoodPic.IsChecked = gameMallModelData.IsShowGoodImage;

            // The check boxes were set just above because InitGoodList reads them for each name,
            // intro and preview item's starting visibility; goods are built before isInte is
            // cleared, so their control writes are ignored too.
            InitGoodList();
            isInte = false;
        }

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitVar()
        {
            // Every list is replaced rather than cleared, so bind items from an earlier Init are
            // no longer referenced here.
            goodNameList = new List<BindItem>();
            goodPriceList = new List<BindItem>();
            goodIntroList = new List<BindItem>();
            goodFlowerList = new List<BindItem>();
            goodPreList = new List<BindItem>();
            goodWinFloorList = new List<BindItem>();
            goodIntroViewList = new List<BindItem>();
            goodPreFloorList = new List<BindItem>();
            goodBuyList = new List<BindItem>();
            goodList = new List<BindItem>();
            goodDictionary = new Dictionary<BindItem, List<BindItem>>();
            allList = new List<BindItem>();
            gameMallNewClass = new GameMallNewClass();
        }

        /// <summary>
        /// Builds the canvas on first use, sized to canvasPre and placed at ZIndex 0; on later
        /// calls it only empties the canvas, so the event handlers are subscribed once.
        /// </summary>
        private void InitSetPic()
        {
            if (systemSetPic == null)
            {
                systemSetPic = new SystemSetPic
                {
                    IsDialogParent = false,
                    Name = "setPic",
                    Width = canvasPre.Width,
                    Height = canvasPre.Height,
                    IsCanvases = true,
                    IsShowImageSource = true
                };
                systemSetPic.OnChangeLocation += SetPic_OnChangeLocation;
                // Click events share the move handler, so clicking an item also pushes the values
                // of its bound X/Y controls into the model and updates which controls are enabled.
                systemSetPic.OnMouseClickEvent += SetPic_OnChangeLocation;
                systemSetPic.OnChangeWH += SetPic_OnChangeWH;
                systemSetPic.OnChangZoom += SetPic_OnChangeZoom;
                canvasPre.Children.Add(systemSetPic);
                Panel.SetZIndex(systemSetPic, 0);
            }
            else
            {
                this.systemSetPic.RemoveAllItems();
            }
        }

        /// <summary>
        /// 初始化商品列表
        /// </summary>
        private void InitGoodList()
        {
            // With no goods, MaxCountinShow becomes 0 and SystemSetPic.Init is not called, so
            // nothing, not even allList, is handed to the canvas.
            if (gameMallModelData.GoodList == null || gameMallModelData.GoodList.Count == 0)
            {
                MaxCountinShow = 0;
                return;
            }
            // Selection starts at the first good; SetFocus at the end of this method uses it.
            systemSetPic.SelectIndex = 0;
            // At most six goods get canvas items: 9 goods give MaxCountinShow = 6, and goods 6 to
            // 8 are neither drawn nor edited here.
            MaxCountinShow = gameMallModelData.GoodList.Count > 6 ? 6 : gameMallModelData.GoodList.Count;
            for (int i = 0; i < MaxCountinShow; i++)
            {
                // A fresh list for each good; it becomes this good's value in goodDictionary.
                goodList = new List<BindItem>();
                //橱窗背景绑定
                nudX.Value = gameMallModelData.GoodList[i].GoodBack_X;
                nudX.Value = gameMallModelData.GoodList[i].GoodBack_Y;
                // String keys are a kind name plus GoodId; SetGoodXY, SetComnGoodXY and
                // SetGoodZoom find the good again by rebuilding these keys, so goods with equal
                // ids resolve to the first of them.
                BindItem goodWinFloorBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.GoodList[i].GoodBack.name,
                    new Point(gameMallModelData.GoodList[i].GoodBack_X, gameMallModelData.GoodList[i].GoodBack_Y),
                    txtBtnGoodWinFloor, new object[] { nudX, nudY }, null, "GoodWinFloor" + gameMallModelData.GoodList[i].GoodId) {
                        Width = gameMallModelData.GoodList[i].GoodBack_W,
                        Height = gameMallModelData.GoodList[i].GoodBack_H,
                        IsCanMove = true,
                        CanClick = true,
                        IsEqualZoom = false,
                        ZIndex = 4,
                        GroupId = 1,
                        ID = i
                    };
                // The zoom controls are shared by all goods; here they only turn this good's
                // stored width and height into a whole-percent zoom, and after the loop they hold
                // the last good's preview values.
                nudLimitZoomW.Value = (int)GameMallNewClass.GetZoomW(goodWinFloorBind, gameMallModelData.GoodList[i].GoodBack_W);
                nudLimitZoomH.Value = (int)GameMallNewClass.GetZoomH(goodWinFloorBind, gameMallModelData.GoodList[i].GoodBack_H);
                goodWinFloorBind.PicShowZoomW = (float)nudLimitZoomW.Value;
                goodWinFloorBind.PicShowZoomH = (float)nudLimitZoomH.Value;
                goodWinFloorBind.BindControlsZoom = new object[] { nudLimitZoomW, nudLimitZoomH };
                goodWinFloorList.Add(goodWinFloorBind);

                //显示描叙区域绑定
                nudX.Value = gameMallModelData.GoodList[i].GoodIntroView.X;
                nudX.Value = gameMallModelData.GoodList[i].GoodIntroView.Y;
                nudLimitWidth.Value = gameMallModelData.GoodList[i].GoodIntroView.Width;
                nudLimitHeight.Value = gameMallModelData.GoodList[i].GoodIntroView.Height;
                // The intro display area has a Viewport as BindData, so moves and resizes write
                // straight into GoodIntroView; its width/height controls depend on the layout mode
                // at build time.
                BindItem goodIntroBind = new BindItem(BindType.Text, "",
                    new Point(gameMallModelData.GoodList[i].GoodIntroView.X, gameMallModelData.GoodList[i].GoodIntroView.Y),
                    null, new object[] { nudX, nudY }, cbIsShowGoodDescrib, gameMallModelData.GoodList[i].GoodIntroView) {
                        BindControlsWH = isFree
                            ? (object)(new object[] { nudLimitWidth, nudLimitHeight })
                            : (new object[] { nudComnLimitWidth, nudComnLimitHeight }),
                        Width = gameMallModelData.GoodList[i].GoodIntroView.Width,
                        Height = gameMallModelData.GoodList[i].GoodIntroView.Height,
                        IsVisible = cbIsShowGoodDescrib.IsChecked.GetValueOrDefault(),
                        IsCanChange = true, IsCanMove = true, ZIndex = 9, GroupId = 8, ID = i,
                        IsLimitXY = true
                    };
                goodIntroViewList.Add(goodIntroBind);

                //商品预览图楼层背景绑定
                nudX.Value = gameMallModelData.GoodList[i].PreviewBack_X;
                nudX.Value = gameMallModelData.GoodList[i].PreviewBack_Y;
                BindItem goodPreFloorBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.GoodList[i].PreviewBack.name,
                    new Point(gameMallModelData.GoodList[i].PreviewBack_X, gameMallModelData.GoodList[i].PreviewBack_Y),
                    txtBtnPreviewFloor, new object[] { nudX, nudY }, null, "PreviewFloor" + gameMallModelData.GoodList[i].GoodId) {
                        IsCanMove = true,
                        CanClick = true,
                        IsEqualZoom = false,
                        ZIndex = 5,
                        GroupId = 2,
                        ID = i,
                        IsLimitXY = true
                    };
                nudLimitZoomW.Value = (int)GameMallNewClass.GetZoomW(goodPreFloorBind, gameMallModelData.GoodList[i].PreviewBack_W);
                nudLimitZoomH.Value = (int)GameMallNewClass.GetZoomH(goodPreFloorBind, gameMallModelData.GoodList[i].PreviewBack_H);
                goodPreFloorBind.PicShowZoomW = (float)nudLimitZoomW.Value;
                goodPreFloorBind.PicShowZoomH = (float)nudLimitZoomH.Value;
                goodPreFloorBind.BindControlsZoom = new object[] { nudLimitZoomW, nudLimitZoomH };
                goodPreFloorList.Add(goodPreFloorBind);

                //购买权限按钮绑定
                if (gameMallModelData.GoodList[i].Good_Status == GoodStatus.NoBuy)
                {
                    // Only goods with status NoBuy reach here; they get a buy-button image from
                    // the system buttons, NoUp goods get their NoUpPic below, and any other status
                    // gets neither.
                    AvgButton buyBtn = GameMallNewClass.GetAvgButton(gameMallModelData.GoodList[i].BuyBtn.Index);
                    if (buyBtn != null)
                    {
                        nudX.Value = gameMallModelData.GoodList[i].BuyBtn.X;
                        nudX.Value = gameMallModelData.GoodList[i].BuyBtn.Y;
                        BindItem buyBind = new BindItem(BindType.Image, "Button\\" + buyBtn.NoneImage.name,
                            new Point(gameMallModelData.GoodList[i].BuyBtn.X, gameMallModelData.GoodList[i].BuyBtn.Y), txtBtnBuy,
                            new object[] { nudX, nudY }, null, gameMallModelData.GoodList[i].BuyBtn) {
                                TextBtnShow = gameMallModelData.GoodList[i].BuyBtn.Index.ToString(),
                                IsCanMove = true,
                                CanClick = true,
                                ZIndex = 7,
                                GroupId = 3,
                                ID = i,
                                IsLimitXY = true
                            };
                        goodBuyList.Add(buyBind);
                        goodList.Add(buyBind);
                    }
                }

                // The NoUp picture is placed at the BuyBtn coordinates, and SetGoodXY writes its
                // drags back into BuyBtn.X/Y.
                if (gameMallModelData.GoodList[i].Good_Status == GoodStatus.NoUp)
                {
                    nudX.Value = gameMallModelData.GoodList[i].BuyBtn.X;
                    nudX.Value = gameMallModelData.GoodList[i].BuyBtn.Y;
                    BindItem buyBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.GoodList[i].NoUpPic.name,
                        new Point(gameMallModelData.GoodList[i].BuyBtn.X, gameMallModelData.GoodList[i].BuyBtn.Y), txtBtnUnonline,
                        new object[] { nudX, nudY }, null,
                        "NoUp" + gameMallModelData.GoodList[i].GoodId) {
                            IsCanMove = true,
                            CanClick = true,
                            ZIndex = 7,
                            GroupId = 3,
                            ID = i,
                            IsLimitXY = true
                        };
                    goodBuyList.Add(buyBind);
                    goodList.Add(buyBind);
                }

                //名称
                nudX.Value = gameMallModelData.GoodList[i].GoodName_X; nudX.Value = gameMallModelData.GoodList[i].GoodName_Y;
                // The name is drawn in the good's own font and hidden when cbIsShowGoodName is
                // unchecked.
                BindItem goodNameBind = new BindItem(BindType.Text, gameMallModelData.GoodList[i].GoodName,
                    new Point(gameMallModelData.GoodList[i].GoodName_X, gameMallModelData.GoodList[i].GoodName_Y),
                    null, new object[] { nudX, nudY }, cbIsShowGoodName, "GoodName" + gameMallModelData.GoodList[i].GoodId,
                    gameMallModelData.GoodList[i].GoodFont.Font_Size,
                    gameMallModelData.GoodList[i].GoodFont.Font_name,
                    gameMallModelData.GoodList[i].GoodFont.Font_color) {
                        IsVisible = cbIsShowGoodName.IsChecked.GetValueOrDefault(),
                        IsCanMove = true, CanClick = true, IsEqualZoom = false, ZIndex = 10, GroupId = 4, ID = i,
                        IsLimitXY = true
                    };
                goodNameList.Add(goodNameBind);

                //价格
                //以显示的鲜花作为价格显示
                nudX.Value = gameMallModelData.GoodList[i].Flower_X; nudX.Value = gameMallModelData.GoodList[i].Flower_Y;
                // The price is drawn as a flower bitmap built from the good's price and placed at
                // Flower_X/Y; dragging it moves GoodPrice_X/Y by the same offset.
                BindItem goodPriceBind = new BindItem(BindType.Image, gameMallNewClass.GetFlowerBitmap(gameMallModelData.GoodList[i].GoodPriceFont,
                    GlobalTempVar.ProjectPath + @"\Graphics\UI\" + gameMallModelData.FlowerPic.name,
                    gameMallModelData.GoodList[i].GoodPrice, false),
                    new Point(gameMallModelData.GoodList[i].Flower_X, gameMallModelData.GoodList[i].Flower_Y),
                    null, new object[] { nudX, nudY }, null, "GoodPrice" + gameMallModelData.GoodList[i].GoodId) {
                        IsCanMove = true, CanClick = true, ZIndex = 8, GroupId = 5, ID = i, IsLimitXY = true
                    };
                goodPriceList.Add(goodPriceBind);

                //描叙
                BindItem goodIntroFontBind = new BindItem(BindType.Text, gameMallModelData.GoodList[i].GoodIntro,
                    new Point(0, 0), null, null,
                    cbIsShowGoodDescrib, "GoodIntro" + gameMallModelData.GoodList[i].GoodId,
                    gameMallModelData.GoodList[i].GoodIntroFont.Font_Size,
                    gameMallModelData.GoodList[i].GoodIntroFont.Font_name,
                    gameMallModelData.GoodList[i].GoodIntroFont.Font_color) {
                        IsVisible = cbIsShowGoodDescrib.IsChecked.GetValueOrDefault(),
                        IsCanMove = false, CanClick = true, IsEqualZoom = false, ZIndex = 9, GroupId = 6, ID = i,
                        IsLimitXY = true
                    };
                // The intro text has no position controls and cannot be moved; it is kept in
                // goodIntroList and handed to the canvas together with the intro areas, not
                // through goodDictionary.
                goodIntroList.Add(goodIntroFontBind);

                //商品预览图
                nudX.Value = gameMallModelData.GoodList[i].Preview_X;
                nudX.Value = gameMallModelData.GoodList[i].Preview_Y;
                BindItem goodPreBind = new BindItem(BindType.Image, "UI\\" + gameMallModelData.GoodList[i].Preview.name,
                    new Point(gameMallModelData.GoodList[i].Preview_X, gameMallModelData.GoodList[i].Preview_Y),
                    null, new object[] { nudX, nudY }, cbIsShowGoodPic,
                    "GoodPreview" + gameMallModelData.GoodList[i].GoodId) {
                        IsVisible = cbIsShowGoodPic.IsChecked.GetValueOrDefault(),
                        IsCanMove = true, CanClick = true, IsEqualZoom = false, ZIndex = 6, GroupId = 7, ID = i,
                        IsLimitXY = true
                    };
                nudLimitZoomW.Value = (int)GameMallNewClass.GetZoomW(goodPreBind, gameMallModelData.GoodList[i].Preview_W);
                nudLimitZoomH.Value = (int)GameMallNewClass.GetZoomH(goodPreBind, gameMallModelData.GoodList[i].Preview_H);
                goodPreBind.PicShowZoomW = (float)nudLimitZoomW.Value;
                goodPreBind.PicShowZoomH = (float)nudLimitZoomH.Value;
                goodPreBind.BindControlsZoom = new object[] { nudLimitZoomW, nudLimitZoomH };
                goodPreList.Add(goodPreBind);

                // The buy or NoUp item was added first, so the order is buy/NoUp, preview floor,
                // name, price, preview; the intro area and intro text are not in this list.
                goodList.Add(goodPreFloorBind);
                goodList.Add(goodNameBind);
                goodList.Add(goodPriceBind);
                goodList.Add(goodPreBind);

                goodDictionary.Add(goodWinFloorBind, goodList);
            }
            // The canvas gets the background, the per-good groups, the shared items and both intro
            // lists in one call, after every list is complete.
            systemSetPic.Init(mallBackBind, goodDictionary, allList, goodIntroViewList, goodIntroList);
            systemSetPic.SetFocus(systemSetPic.SelectIndex);
        }

        /// <summary>
        /// SelectionChanged bubbles up from nested selectors, so events whose source is not a
        /// TabControl are ignored, and marking the event handled stops it from going higher. Tab 0
        /// is free layout; any other tab is common layout.
        /// </summary>
        private void tcLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (systemSetPic == null || !(e.Source is TabControl))
                return;
            if (tcLayout.SelectedIndex == 0)
            {
                isFree = true;
                systemSetPic.IsCanMoveGroup = false;
            }
            else
            {
                //如果自由布局下修改坐标，提示自由布局下的修改坐标会被忽略
                if (isFree)
                {
                    // Leaving free layout asks for confirmation; if the user declines, tab 0 is
                    // selected again, which re-enters this handler through the free branch.
                    if (
                       MELSARELMessageBox.Show(LangClass.GetResourceByKey("MALLNEW_CHENGGUANGXITONG"), LangClass.GetResourceByKey("MALLNEW_TISHI"),
                           LangClass.GetResourceByKey("MALLNEW_QUXIAOZIYOUBUJUNINSHEZHIDEZUOBIAOJIANGHUIDIUSHISHIFOUJIXU")) == false)
                    {
                        tcLayout.SelectedIndex = 0;
                        return;
                    }
                }

                // Order matters: the model is rewritten from the first good, the grid values are
                // reset, the current window-floor items are moved onto the grid, and only then
                // does Init rebuild every item from the model.
                CommonLayeOut();

                ChangComnInfo();
                ChangeCommonLayoutXY();
                Init();

                // isFree is still true while Init runs, so the intro areas were built with the
                // free width/height controls; ChangeLayoutInfo below rebinds them.
                isFree = false;
                systemSetPic.IsCanMoveGroup = true;
            }

            // Both branches end here to refill the active mode's source buttons from the first
            // good and point every item at those buttons.
            ChangeLayoutInfo();
            ChangeLayoutSource();
        }

        private void tcLayout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TabControl)sender).Focus();
        }

        /// <summary>
        /// Only senders whose type is exactly TextButton take focus; subclasses are skipped.
        /// </summary>
        private void TextButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetType() != typeof(TextButton))
                return;

            ((TextButton)sender).Focus();
        }

        /// <summary>
        /// returns[0] holds the picked path; it is stored in the model relative to the project
        /// path, and the canvas image is refreshed from the same button.
        /// </summary>
        private void txtBtnGoodsRegionFloor_SetOver(object sender, EventArgs e)
        {
            string str = txtBtnGoodRegionFloor.returns[0];
            this.gameMallModelData.GoodAreaBack = new FileName(RENVALOR.FileClass.GetSubFileName(str, GlobalTempVar.ProjectPath));
            this.systemSetPic.ChangeImgSource(txtBtnGoodRegionFloor);
        }

        /// <summary>
        /// The visibility change goes to every canvas item bound to this check box before the flag
        /// is saved; an indeterminate state counts as unchecked.
        /// </summary>
        private void cbIsShowGoodName_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            this.systemSetPic.ChangeAllImgVisible(checkBox);
            gameMallModelData.IsShowGoodName = checkBox.IsChecked.GetValueOrDefault();
        }

        private void cbIsShowGoodDescrib_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(checkBox);
            gameMallModelData.IsShowGoodIntro = checkBox.IsChecked.GetValueOrDefault();
        }

        private void cbIsShowGoodPic_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(checkBox);
            gameMallModelData.IsShowGoodImage = checkBox.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Typed X values go to the selected canvas item, except during Init or a grid move;
        /// nudY_ValueChanged differs only in passing nudY and false as the second argument.
        /// </summary>
        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            if (isInte || !isChangXY)
                return;
            this.systemSetPic.ChangeXYByNudMall(this.nudX, true, false, this.systemSetPic.IsSelectCanvas);
        }

        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (isInte || !isChangXY)
                return;
            this.systemSetPic.ChangeXYByNudMall(this.nudY, false, false, this.systemSetPic.IsSelectCanvas);
        }

        /// <summary>
        /// Handles both moves and clicks. The new position is read from the item's bound X/Y
        /// controls, or is (0,0) when it has none, and is stored according to the BindData type:
        /// AvgButtonIndex for close and buy buttons, Viewport for intro areas, or a string key.
        /// </summary>
        private void SetPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            if (sender == null || sender.GetType() != typeof(BindItem))
                return;
            BindItem item = (BindItem)sender;
            int newX = 0, newY = 0;
            if (item.BindControlsXY != null)
            {
                newX = (int)((NumericUpDown)((object[])item.BindControlsXY)[0]).Value;
                newY = (int)((NumericUpDown)((object[])item.BindControlsXY)[1]).Value;
            }
            // The button position is written only when the item has bound controls; zoom and limit
            // controls are disabled because buttons are not resized here.
            if (item.BindData.GetType() == typeof(AvgButtonIndex))
            {
                AvgButtonIndex index = (AvgButtonIndex)item.BindData;
                if (item.BindControlsXY != null)
                {
                    index.X = newX;
                    index.Y = newY;
                }
                this.SetGoodControlEnable(false);
            }
            else if (item.BindData.GetType() == typeof(Viewport))
            {
                // Intro areas enable only the width/height limit controls, not the zoom controls.
                Viewport v = (Viewport)item.BindData;
                if (item.BindControlsXY != null)
                {
                    v.X = newX;
                    v.Y = newY;
                }
                this.SetGoodControlEnable(false, true);
            }
            else if (item.BindData.GetType() == typeof(string))
            {
                string s = item.BindData.ToString(); int subX; int subY;
                switch (s)
                {
                    case "Decorate":
                        this.gameMallModelData.Decorate_X = newX;
                        this.gameMallModelData.Decorate_Y = newY;
                        this.SetGoodControlEnable(false);
                        break;
                    // FlowerOwn at (10,10) dragged to (30,5) gives an offset of (20,-5), which is
                    // added to FlowerPrice_X/Y and Flower_X/Y so they keep their distance from the
                    // counter.
                    case "SupFlower":
                        subX = newX - this.gameMallModelData.FlowerOwn_X;
                        subY = newY - this.gameMallModelData.FlowerOwn_Y;
                        this.gameMallModelData.FlowerOwn_X = newX;
                        this.gameMallModelData.FlowerOwn_Y = newY;
                        this.gameMallModelData.FlowerPrice_X += subX;
                        this.gameMallModelData.FlowerPrice_Y += subY;
                        this.gameMallModelData.Flower_X += subX;
                        this.gameMallModelData.Flower_Y += subY;
                        this.SetGoodControlEnable(false);
                        break;
                    // Among these keys, only the goods area background enables the zoom controls.
                    case "GoodAreaBack":
                        this.gameMallModelData.GoodAreaBack_X = newX;
                        this.gameMallModelData.GoodAreaBack_Y = newY;
                        this.SetGoodControlEnable(true);
                        break;
                }
                // Every string key, including the three above, then goes through the per-good
                // routines; in common layout outside a grid move, the change reaches all goods.
                if (!this.isFree && !this.isChangCommonXY)
                {
                    this.SetComnGoodXY(item, newX, newY);
                }
                else
                {
                    this.SetGoodXY(item, newX, newY);
                }
            }
            // The source-button controls of the active mode are enabled when the canvas
            // SelectIndex is 0 or more, and disabled otherwise.
            if (systemSetPic.SelectIndex < 0)
            {
                this.SetImageSourceEnable(0);
            }
            else
            {
                this.SetImageSourceEnable(1);
            }
        }

        /// <summary>
        /// Width and height come from the item's bound size controls; only Viewport items, the
        /// intro areas, store them, and only when the item also has bound X/Y controls.
        /// </summary>
        private void SetPic_OnChangeWH(object sender, MouseEventArgs e)
        {
            BindItem item = (BindItem)sender;
            int newW = 0, newH = 0;
            if (item.BindControlsWH != null)
            {
                newW = (int)((NumericUpDown)((object[])item.BindControlsWH)[0]).Value;
                newH = (int)((NumericUpDown)((object[])item.BindControlsWH)[1]).Value;
            }
            if (item.BindData.GetType() == typeof(Viewport))
            {
                Viewport v = (Viewport)item.BindData;
                if (item.BindControlsXY != null)
                {
                    v.Width = newW;
                    v.Height = newH;
                }
            }
        }

        /// <summary>
        /// Only image items with zoom controls are handled. The stored size is the image's pixel
        /// size scaled by the zoom percent from GetNewWH; the goods area background writes
        /// GoodAreaBack_W/H, other string keys go to SetGoodZoom, and button items change nothing.
        /// </summary>
        private void SetPic_OnChangeZoom(object sender, MouseEventArgs e)
        {
            if (sender == null || sender.GetType() != typeof(BindItem))
                return;
            BindItem item = (BindItem)sender;
            if (item.BindControlsZoom == null || item.ImageType != BindType.Image)
                return;
            int newW, newH;
            if (!this.GetNewWH(item, out newW, out newH))
                return;
            // 如果绑定类型为string
            if (item.BindData.GetType() == typeof(string))
            {
                if (item.BindData.ToString() == "GoodAreaBack")
                {
                    gameMallModelData.GoodAreaBack_W = newW;
                    gameMallModelData.GoodAreaBack_H = newH;
                    return;
                }
                SetGoodZoom(item, newW, newH);
            }
        }

        /// <summary>
        /// Loads the item's image to get its pixel size and scales it by the zoom controls; it
        /// returns false, leaving 0x0, when no image can be loaded.
        /// </summary>
        private bool GetNewWH(BindItem bindItem, out int newW, out int newH)
        {
            newW = 0; newH = 0;
            // A path that already contains the project path is used as is; otherwise it is taken
            // as relative to the project's Graphics folder. Without a TextButton source, a newly
            // created TextButton is read instead.
            TextButton textButton = new TextButton();
            if (bindItem.BindControlsSoure != null && bindItem.BindControlsSoure.GetType() == typeof(TextButton))
                textButton = (TextButton)bindItem.BindControlsSoure;
            BitmapImage bi = ImageClass.LoadBitmapSource(textButton.TextEX == null ? ""
                : textButton.TextEX.Contains(GlobalTempVar.ProjectPath)
                ? textButton.TextEX
                : GlobalTempVar.ProjectPath + @"\Graphics\" + textButton.TextEX);
            // When the source button yields no image, the item's ImageContent is tried as a path.
            if (bi == null)
                bi = ImageClass.LoadBitmapSource(bindItem.ImageContent.ToString());
            if (bi == null)
                return false;
            if (bi != null)
            {
                BitmapSource bits = bi;
                newW = bits.PixelWidth; newH = bits.PixelHeight;
            }
            else
            {
                newW = (int)bi.Width; newH = (int)bi.Height;
            }
            // Zoom can be a single control for both axes, or an array of one or two controls: a
            // 200x100 image with [150, 50] gives 300x50, and the int casts drop fractions.
            if (bindItem.BindControlsZoom.GetType() == typeof(NumericUpDown))
            {
                newW = (int)(newW * ((NumericUpDown)bindItem.BindControlsZoom).Value / 100.0);
                newH = (int)(newH * ((NumericUpDown)bindItem.BindControlsZoom).Value / 100.0);
            }
            if (bindItem.BindControlsZoom.GetType() == typeof(object[]))
            {
                object[] item = (object[])bindItem.BindControlsZoom;
                if (item == null)
                    return false;
                if (item.Length == 1)
                {
                    newW = (int)(newW * ((NumericUpDown)item[0]).Value / 100.0);
                    newH = (int)(newH * ((NumericUpDown)item[0]).Value / 100.0);
                }
                if (item.Length == 2)
                {
                    newW = (int)(newW * ((NumericUpDown)item[0]).Value / 100.0);
                    newH = (int)(newH * ((NumericUpDown)item[1]).Value / 100.0);
                }
            }
            return true;
        }

        /// <summary>
        /// isChangWH is off while the image is replaced, so zoom control changes made meanwhile do
        /// not reach ChangeZoomWHByNud; the new background goes to the selected good, or to good 0
        /// if the index is past the shown goods.
        /// </summary>
        private void txtBtnGoodWinFloor_SetOver(object sender, EventArgs e)
        {
            this.isChangWH = false;
            string path = this.txtBtnGoodWinFloor.returns[0];
            this.SetGoodBackData(this.systemSetPic.SelectIndex, path);
            this.systemSetPic.ChangeImgSource(this.txtBtnGoodWinFloor, null, "", null, true, true);
            this.isChangWH = true;
        }


        /// <summary>
        /// Same pattern as the window floor, for the selected good's preview floor.
        /// </summary>
        private void txtBtnPreviewFloor_SetOver(object sender, EventArgs e)
        {
            this.isChangWH = false;
            string path = this.txtBtnPreviewFloor.returns[0];
            this.SetPreviewBackData(this.systemSetPic.SelectIndex, path);
            this.systemSetPic.ChangeImgSource(this.txtBtnPreviewFloor);
            this.isChangWH = true;
        }

        /// <summary>
        /// Here returns[0] is a button index, not a path; it is stored as BuyBtn.Index, and the
        /// canvas image is rebuilt from the system button list.
        /// </summary>
        private void txtBtnBuy_SetOver(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(this.txtBtnBuy.returns[0]);
            this.SetBuyBtnData(this.systemSetPic.SelectIndex, index);
            this.systemSetPic.ChangeImgSource(this.txtBtnBuy, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath);
        }

        /// <summary>
        /// Only the model changes, because no canvas item shows the bought button.
        /// </summary>
        private void txtBtnBuyed_SetOver(object sender, EventArgs e)
        {
            string path = this.txtBtnBuyed.returns[0];
            this.SetBoughtBtnData(this.systemSetPic.SelectIndex, path);
        }

        private void txtBtnUnonline_SetOver(object sender, EventArgs e)
        {
            string path = this.txtBtnUnonline.returns[0];
            this.SetNoUpPicData(this.systemSetPic.SelectIndex, path);
            this.systemSetPic.ChangeImgSource(this.txtBtnUnonline);
        }

        /// <summary>
        /// Zoom edits reach the canvas once systemSetPic exists and outside image swaps; unlike the
        /// X/Y handlers these do not check isInte. nudLimitZoomH_ValueChanged differs only in the
        /// control and the false flag.
        /// </summary>
        private void nudLimitZoomW_ValueChanged(object sender, EventArgs e)
        {
            if (systemSetPic == null || !this.isChangWH)
                return;
            this.systemSetPic.ChangeZoomWHByNud(this.nudLimitZoomW, true);
        }

        private void nudLimitZoomH_ValueChanged(object sender, EventArgs e)
        {
            if (systemSetPic == null || !this.isChangWH)
                return;
            this.systemSetPic.ChangeZoomWHByNud(this.nudLimitZoomH, false);
        }

        /// <summary>
        /// Marks wheel events handled so that later handlers on the route skip them.
        /// </summary>
        private void nudNumber_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Common-layout source buttons pass index -1, which writes the choice into every shown
        /// good.
        /// </summary>
        private void txtBtnComnGoodWinFloor_SetOver(object sender, EventArgs e)
        {
            string path = this.txtBtnComnGoodWinFloor.returns[0];
            this.SetGoodBackData(-1, path);
            this.systemSetPic.ChangeImgSource(this.txtBtnComnGoodWinFloor, null, "", null, true);
        }

        /// <summary>
        /// Uses ChangeAllImgSource so every preview floor on the canvas is refreshed, with
        /// isChangWH off meanwhile.
        /// </summary>
        private void txtBtnComnPreviewFloor_SetOver(object sender, EventArgs e)
        {
            this.isChangWH = false;
            string path = this.txtBtnComnPreviewFloor.returns[0];
            this.SetPreviewBackData(-1, path);
            this.systemSetPic.ChangeAllImgSource(this.txtBtnComnPreviewFloor);
            this.isChangWH = true;
        }

        private void txtBtnComnBuy_SetOver(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(this.txtBtnComnBuy.returns[0]);
            this.SetBuyBtnData(-1, index);
            this.systemSetPic.ChangeAllImgSource(this.txtBtnComnBuy, SystemGameWin.systemData.Buttons);
        }

        private void txtBtnComnBuyed_SetOver(object sender, EventArgs e)
        {
            string path = this.txtBtnComnBuyed.returns[0];
            this.SetBoughtBtnData(-1, path);
        }

        private void txtBtnComnUnonline_SetOver(object sender, EventArgs e)
        {
            string path = this.txtBtnComnUnonline.returns[0];
            this.SetNoUpPicData(-1, path);
            this.systemSetPic.ChangeAllImgSource(this.txtBtnComnUnonline);
        }

        /// <summary>
        /// Reads all three grid controls, so any handler wired here re-places every window floor
        /// with the current per-row count and spacing; it is ignored during Init and while
        /// ChangComnInfo resets the controls.
        /// </summary>
        private void nudComnMaxColumn_ValueChanged(object sender, EventArgs e)
        {
            if (isInte || !isChangColumnData)
                return;
            maxColum = (int)nudComnMaxColumn.Value;
            rowSpan = (int)nudComnRowSpace.Value;
            columnSpan = (int)nudComnColumnSpace.Value;
            ChangeCommonLayoutXY();
        }

        /// <summary>
        /// Sends the common intro-area width (or height, below) to the canvas, outside Init only.
        /// </summary>
        private void nudComnLimitWidth_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            systemSetPic.ChangeWHByNud((NumericUpDown)sender, true);
        }

        private void nudComnLimitHeight_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            systemSetPic.ChangeWHByNud((NumericUpDown)sender, false);
        }

        /// <summary>
        /// 进行通用布局
        /// 将第一个项目的样式覆盖到所有
        /// </summary>
        private void CommonLayeOut()
        {
            // Does nothing without goods. For goods 1 to MaxCountinShow-1, it copies good 0's
            // images, buy button index, positions and sizes; goods past the sixth keep their own
            // values.
            if (gameMallModelData.GoodList == null || gameMallModelData.GoodList.Count == 0)
                return;
            MaxCountinShow = gameMallModelData.GoodList.Count > 6 ? 6 : gameMallModelData.GoodList.Count;
            for (int i = 0; i < MaxCountinShow; i++)
            {
                if (i != 0)
                {
                    // Names and types are copied into each good's own FileName objects instead of
                    // sharing good 0's instances.
                    gameMallModelData.GoodList[i].BoughtBtn.name = gameMallModelData.GoodList[0].BoughtBtn.name;
                    gameMallModelData.GoodList[i].BoughtBtn.type = gameMallModelData.GoodList[0].BoughtBtn.type;
                    gameMallModelData.GoodList[i].NoUpPic.name = gameMallModelData.GoodList[0].NoUpPic.name;
                    gameMallModelData.GoodList[i].NoUpPic.type = gameMallModelData.GoodList[0].NoUpPic.type;

                    // Positions become identical to good 0's; ChangeCommonLayoutXY spreads the
                    // window floors out afterwards.
                    gameMallModelData.GoodList[i].BuyBtn.Index = gameMallModelData.GoodList[0].BuyBtn.Index;
                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].BuyBtn.X = gameMallModelData.GoodList[0].BuyBtn.X;
                    gameMallModelData.GoodList[i].BuyBtn.Y = gameMallModelData.GoodList[0].BuyBtn.Y;

                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].Flower_X = gameMallModelData.GoodList[0].Flower_X;
                    gameMallModelData.GoodList[i].Flower_Y = gameMallModelData.GoodList[0].Flower_Y;

                    gameMallModelData.GoodList[i].GoodBack.name = gameMallModelData.GoodList[0].GoodBack.name;
                    gameMallModelData.GoodList[i].GoodBack.type = gameMallModelData.GoodList[0].GoodBack.type;
                    gameMallModelData.GoodList[i].GoodBack_H = gameMallModelData.GoodList[0].GoodBack_H;
                    gameMallModelData.GoodList[i].GoodBack_W = gameMallModelData.GoodList[0].GoodBack_W;
                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].GoodBack_X = gameMallModelData.GoodList[0].GoodBack_X;
                    gameMallModelData.GoodList[i].GoodBack_Y = gameMallModelData.GoodList[0].GoodBack_Y;

                    gameMallModelData.GoodList[i].GoodIntroView.X = gameMallModelData.GoodList[0].GoodIntroView.X;
                    gameMallModelData.GoodList[i].GoodIntroView.Y = gameMallModelData.GoodList[0].GoodIntroView.Y;
                    gameMallModelData.GoodList[i].GoodIntroView.Width = gameMallModelData.GoodList[0].GoodIntroView.Width;
                    gameMallModelData.GoodList[i].GoodIntroView.Height = gameMallModelData.GoodList[0].GoodIntroView.Height;

                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].GoodName_X = gameMallModelData.GoodList[0].GoodName_X;
                    gameMallModelData.GoodList[i].GoodName_Y = gameMallModelData.GoodList[0].GoodName_Y;
                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].GoodPrice_X = gameMallModelData.GoodList[0].GoodPrice_X;
                    gameMallModelData.GoodList[i].GoodPrice_Y = gameMallModelData.GoodList[0].GoodPrice_Y;

                    gameMallModelData.GoodList[i].PreviewBack.name = gameMallModelData.GoodList[0].PreviewBack.name;
                    gameMallModelData.GoodList[i].PreviewBack.type = gameMallModelData.GoodList[0].PreviewBack.type;
                    gameMallModelData.GoodList[i].PreviewBack_H = gameMallModelData.GoodList[0].PreviewBack_H;
                    gameMallModelData.GoodList[i].PreviewBack_W = gameMallModelData.GoodList[0].PreviewBack_W;
                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].PreviewBack_X = gameMallModelData.GoodList[0].PreviewBack_X;
                    gameMallModelData.GoodList[i].PreviewBack_Y = gameMallModelData.GoodList[0].PreviewBack_Y;

                    gameMallModelData.GoodList[i].Preview_H = gameMallModelData.GoodList[0].Preview_H;
                    gameMallModelData.GoodList[i].Preview_W = gameMallModelData.GoodList[0].Preview_W;
                    //通用布局后只修改相对第一个的位置
                    gameMallModelData.GoodList[i].Preview_X = gameMallModelData.GoodList[0].Preview_X;
                    gameMallModelData.GoodList[i].Preview_Y = gameMallModelData.GoodList[0].Preview_Y;
                }
            }
        }

        /// <summary>
        /// 初始化通用布局基本信息
        /// </summary>
        private void ChangComnInfo()
        {
            // Starts with 100-pixel spacing and all goods in one row, so 4 goods give 4 per row.
            rowSpan = 100;
            columnSpan = 100;
            maxColum = MaxCountinShow;
            //通用布局下初始化修改列数（row）为最大显示商品的个数
            isChangColumnData = false;
            nudComnMaxColumn.Value = maxColum;
            nudComnRowSpace.Value = rowSpan;
            isChangColumnData = true;
            nudComnColumnSpace.Value = columnSpan;
        }

        private void ChangeCommonLayoutXY()
        {
            // Moves nothing when more goods per row are requested than are shown, such as 6 per
            // row with 4 goods.
            if (MaxCountinShow - maxColum < 0)
                return;
            // Goods are placed row by row from good 0's position: 5 goods, 2 per row, 100 spacing
            // and good 0 at (10,20) give (10,20), (110,20), (10,120), (110,120) and (10,220).
            int row = 0;
            int column = 0;
            for (int i = 0; i < MaxCountinShow; i++)
            {
                Point point = new Point(gameMallModelData.GoodList[0].GoodBack_X + columnSpan * column,
                    gameMallModelData.GoodList[0].GoodBack_Y + rowSpan * row);
                // These flags make any position events raised by the move skip the X/Y control
                // handlers and take the per-good SetGoodXY path; both are restored after the loop.
                isChangXY = false;
                isChangCommonXY = true;
                systemSetPic.ChangeCanvasXYBindItem(goodWinFloorList[i], point);
                column++;
                if (column >= maxColum)
                {
                    column = 0;
                    row++;
                }
            }
            isChangXY = true; isChangCommonXY = false;
        }

        /// <summary>
        /// 修改布局模式后修改商城信息数据
        /// </summary>
        private void ChangeLayoutInfo()
        {
            // Skipped without goods; otherwise it fills the active mode's source buttons and
            // width/height controls from good 0 and rebinds every intro area to that mode's size
            // controls.
            if (MaxCountinShow == 0)
                return;
            if (isFree)
            {
                txtBtnGoodWinFloor.SetText("UI\\" + gameMallModelData.GoodList[0].GoodBack.name);
                txtBtnPreviewFloor.SetText("UI\\" + gameMallModelData.GoodList[0].PreviewBack.name);
                txtBtnBuy.SetText(gameMallModelData.GoodList[0].BuyBtn.Index);
                txtBtnBuyed.SetText("UI\\" + gameMallModelData.GoodList[0].BoughtBtn.name);
                txtBtnUnonline.SetText("UI\\" + gameMallModelData.GoodList[0].NoUpPic.name);
                nudLimitWidth.Value = gameMallModelData.GoodList[0].GoodIntroView.Width;
                nudLimitHeight.Value = gameMallModelData.GoodList[0].GoodIntroView.Height;
                for (int i = 0; i < goodIntroViewList.Count; i++)
                {
                    this.goodIntroViewList[i].BindControlsWH = new object[] { nudLimitWidth, nudLimitHeight };
                }
            }
            else
            {
                txtBtnComnGoodWinFloor.SetText("UI\\" + gameMallModelData.GoodList[0].GoodBack.name);
                txtBtnComnPreviewFloor.SetText("UI\\" + gameMallModelData.GoodList[0].PreviewBack.name);
                txtBtnComnBuy.SetText(gameMallModelData.GoodList[0].BuyBtn.Index);
                txtBtnComnBuyed.SetText("UI\\" + gameMallModelData.GoodList[0].BoughtBtn.name);
                txtBtnComnUnonline.SetText("UI\\" + gameMallModelData.GoodList[0].NoUpPic.name);
                nudComnLimitWidth.Value = gameMallModelData.GoodList[0].GoodIntroView.Width;
                nudComnLimitHeight.Value = gameMallModelData.GoodList[0].GoodIntroView.Height;
                for (int i = 0; i < goodIntroViewList.Count; i++)
                {
                    goodIntroViewList[i].BindControlsWH = new object[] { nudComnLimitWidth, nudComnLimitHeight };
                }
            }
        }
        /// <summary>
        /// 根据自由布局还是通用布局切换图片源
        /// </summary>
        private void ChangeLayoutSource()
        {
            // Skipped during Init. Window and preview floors are pointed at the active mode's
            // source button, while buy-list items keep their kind, buy or NoUp, by matching the
            // button they currently use.
            if (isInte)
                return;
            for (int i = 0; i < goodWinFloorList.Count; i++)
            {
                goodWinFloorList[i].BindControlsSoure = isFree ? txtBtnGoodWinFloor : txtBtnComnGoodWinFloor;
            }
            for (int i = 0; i < goodPreFloorList.Count; i++)
            {
                goodPreFloorList[i].BindControlsSoure = isFree ? txtBtnPreviewFloor : txtBtnComnPreviewFloor;
            }
            for (int i = 0; i < goodBuyList.Count; i++)
            {
                if (goodBuyList[i].BindControlsSoure.Equals(txtBtnBuy) && !isFree)
                {
                    goodBuyList[i].BindControlsSoure = txtBtnComnBuy;
                }
                else if (goodBuyList[i].BindControlsSoure.Equals(txtBtnUnonline) && !isFree)
                {
                    goodBuyList[i].BindControlsSoure = txtBtnComnUnonline;
                }
                else if (goodBuyList[i].BindControlsSoure.Equals(txtBtnComnBuy) && isFree)
                {
                    goodBuyList[i].BindControlsSoure = txtBtnBuy;
                }
                else if (goodBuyList[i].BindControlsSoure.Equals(txtBtnComnUnonline) && isFree)
                {
                    goodBuyList[i].BindControlsSoure = txtBtnUnonline;
                }
            }
        }
        /// <summary>
        /// 根据自由变化和通用变化设置选中项目后图片View、宽高、描叙Limit启用禁用
        /// </summary>
        /// <param name="isZoomEnable"></param>
        private void SetGoodControlEnable(bool isZoomEnable = false, bool isLimitEnable = false)
        {
            // In common layout the zoom controls are left untouched, and only the intro
            // width/height controls change.
            if (isFree)
            {
                nudLimitZoomW.IsEnabled = isZoomEnable;
                nudLimitZoomH.IsEnabled = isZoomEnable;
                nudLimitWidth.IsEnabled = isLimitEnable;
                nudLimitHeight.IsEnabled = isLimitEnable;
            }
            else
            {
                nudComnLimitWidth.IsEnabled = isLimitEnable;
                nudComnLimitHeight.IsEnabled = isLimitEnable;
            }
        }

        /// <summary>
        /// 根据自由布局和通用布局设置项目图片源
        /// </summary>
        /// <param name="type">0 设置不可用 1 设置可用</param>
        private void SetImageSourceEnable(int type)
        {
            // A type other than 0 or 1 changes nothing.
            if (type == 0)
            {
                if (isFree)
                {
                    SetGoodImageSourceEnable(false);
                }
                else
                {
                    SetComnGoodImageSourceEnable(false);
                }
            }
            if (type == 1)
            {
                if (isFree)
                {
                    SetGoodImageSourceEnable(true);
                }
                else
                {
                    SetComnGoodImageSourceEnable(true);
                }
            }
        }

        /// <summary>
        /// Enables or disables the five free-layout source buttons together;
        /// SetComnGoodImageSourceEnable does the same for the common ones.
        /// </summary>
        private void SetGoodImageSourceEnable(bool isEnable)
        {
            txtBtnGoodWinFloor.IsEnabled = isEnable;
            txtBtnPreviewFloor.IsEnabled = isEnable;
            txtBtnBuy.IsEnabled = isEnable;
            txtBtnBuyed.IsEnabled = isEnable;
            txtBtnUnonline.IsEnabled = isEnable;
        }

        private void SetComnGoodImageSourceEnable(bool isEnable)
        {
            txtBtnComnGoodWinFloor.IsEnabled = isEnable;
            txtBtnComnPreviewFloor.IsEnabled = isEnable;
            txtBtnComnBuy.IsEnabled = isEnable;
            txtBtnComnBuyed.IsEnabled = isEnable;
            txtBtnComnUnonline.IsEnabled = isEnable;
        }


        /// <summary>
        /// Index rules shared by the setters below: -2 does nothing, -1 writes to every shown good,
        /// an index at or past MaxCountinShow writes to good 0, and any other index writes to that
        /// good. Paths are stored relative to the project path.
        /// </summary>
        private void SetGoodBackData(int index, string path)
        {
            if (index == -2)
                return;
            if (index == -1)
            {
                for (int i = 0; i < MaxCountinShow; i++)
                {
                    gameMallModelData.GoodList[i].GoodBack =
                        new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                }
                return;
            }
            if (index >= MaxCountinShow)
            {
                gameMallModelData.GoodList[0].GoodBack =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                return;
            }
            gameMallModelData.GoodList[index].GoodBack =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
        }

        /// <summary>
        /// Same index rules as SetGoodBackData, for the preview floor image.
        /// </summary>
        private void SetPreviewBackData(int index, string path)
        {
            if (index == -2)
                return;
            if (index == -1)
            {
                for (int i = 0; i < MaxCountinShow; i++)
                {
                    gameMallModelData.GoodList[i].PreviewBack =
                        new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                }
                return;
            }
            if (index >= MaxCountinShow)
            {
                gameMallModelData.GoodList[0].PreviewBack =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                return;
            }
            gameMallModelData.GoodList[index].PreviewBack =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
        }

        /// <summary>
        /// Same index rules, but it stores a button index instead of a path.
        /// </summary>
        private void SetBuyBtnData(int index, int btnIndex)
        {
            if (index == -2)
                return;
            if (index == -1)
            {
                for (int i = 0; i < MaxCountinShow; i++)
                {
                    gameMallModelData.GoodList[i].BuyBtn.Index = btnIndex;
                }
                return;
            }
            if (index >= MaxCountinShow)
            {
                gameMallModelData.GoodList[0].BuyBtn.Index = btnIndex;
                return;
            }
            gameMallModelData.GoodList[index].BuyBtn.Index = btnIndex;
        }

        /// <summary>
        /// Same index rules, for the bought-button image.
        /// </summary>
        private void SetBoughtBtnData(int index, string path)
        {
            if (index == -2)
                return;
            if (index == -1)
            {
                for (int i = 0; i < MaxCountinShow; i++)
                {
                    gameMallModelData.GoodList[i].BoughtBtn =
                        new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                }
                return;
            }
            if (index >= MaxCountinShow)
            {
                gameMallModelData.GoodList[0].BoughtBtn =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                return;
            }
            gameMallModelData.GoodList[index].BoughtBtn =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
        }

        /// <summary>
        /// Same index rules, for the NoUp picture.
        /// </summary>
        private void SetNoUpPicData(int index, string path)
        {
            if (index == -2)
                return;
            if (index == -1)
            {
                for (int i = 0; i < MaxCountinShow; i++)
                {
                    gameMallModelData.GoodList[i].NoUpPic =
                        new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                }
                return;
            }
            if (index >= MaxCountinShow)
            {
                gameMallModelData.GoodList[0].NoUpPic =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
                return;
            }
            gameMallModelData.GoodList[index].NoUpPic =
                    new FileName(RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
        }

        /// <summary>
        /// 设置坐标数据
        /// </summary>
        /// <param name="bindItem"></param>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        private void SetGoodXY(BindItem bindItem, int newX, int newY)
        {
            // Finds the good whose key, a kind name plus GoodId, matches the item and writes the
            // position into that good's fields; the return after each match stops the search.
            for (int j = 0; j < MaxCountinShow; j++)
            {
                if (bindItem.BindData.ToString().Equals("GoodWinFloor" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].GoodBack_X = newX;
                    gameMallModelData.GoodList[j].GoodBack_Y = newY;
                    SetGoodControlEnable(true);
                    return;
                }
                // For any item that is not good j's window floor, a negative position resets the
                // matching control to 0 and returns before the remaining keys are checked.
                if (newX < 0)
                {
                    nudX.Value = 0;
                    return;
                }
                if (newY < 0)
                {
                    nudY.Value = 0;
                    return;
                }
                if (bindItem.BindData.ToString().Equals("PreviewFloor" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].PreviewBack_X = newX;
                    gameMallModelData.GoodList[j].PreviewBack_Y = newY;
                    SetGoodControlEnable(true);
                    return;
                }
                if (bindItem.BindData.ToString().Equals("NoUp" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].BuyBtn.X = newX;
                    gameMallModelData.GoodList[j].BuyBtn.Y = newY;
                    SetGoodControlEnable();
                    return;
                }
                if (bindItem.BindData.ToString().Equals("GoodName" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].GoodName_X = newX;
                    gameMallModelData.GoodList[j].GoodName_Y = newY;
                    SetGoodControlEnable();
                    return;
                }
                // A Flower_X of 50 moved to 70 adds 20 to GoodPrice_X, so the price keeps its
                // offset from the flower.
                if (bindItem.BindData.ToString().Equals("GoodPrice" + gameMallModelData.GoodList[j].GoodId))
                {
                    int subX = newX - gameMallModelData.GoodList[j].Flower_X;
                    int subY = newY - gameMallModelData.GoodList[j].Flower_Y;
                    gameMallModelData.GoodList[j].Flower_X = newX;
                    gameMallModelData.GoodList[j].Flower_Y = newY;
                    gameMallModelData.GoodList[j].GoodPrice_X += subX;
                    gameMallModelData.GoodList[j].GoodPrice_Y += subY;
                    SetGoodControlEnable();
                    return;
                }
                if (bindItem.BindData.ToString().Equals("GoodPreview" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].Preview_X = newX;
                    gameMallModelData.GoodList[j].Preview_Y = newY;
                    SetGoodControlEnable(true);
                    return;
                }
            }
        }

        /// <summary>
        /// 通用布局坐标修改
        /// </summary>
        /// <param name="bindItem"></param>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        private void SetComnGoodXY(BindItem bindItem, int newX, int newY)
        {
            // The first pass finds the dragged window floor's offset from its stored position:
            // stored (110,20) moved to (130,30) gives (20,10). For other items the offset stays
            // (0,0).
            int subX = 0; int subY = 0;
            for (int i = 0; i < MaxCountinShow; i++)
            {
                if (bindItem.BindData.ToString().Equals("GoodWinFloor" + gameMallModelData.GoodList[i].GoodId))
                {
                    subX = newX - gameMallModelData.GoodList[i].GoodBack_X;
                    subY = newY - gameMallModelData.GoodList[i].GoodBack_Y;
                    break;
                }
            }
            // For window floors, every shown good's GoodBack is shifted by that offset, which
            // keeps the grid; other kinds match by substring, and the same absolute position is
            // written into every shown good.
            for (int j = 0; j < MaxCountinShow; j++)
            {
                if (bindItem.BindData.ToString().Contains("GoodWinFloor"))
                {
                    gameMallModelData.GoodList[j].GoodBack_X += subX;
                    gameMallModelData.GoodList[j].GoodBack_Y += subY;
                    SetGoodControlEnable(true);
                }
                else
                {
                    if (newX < 0)
                    {
                        nudX.Value = 0;
                        return;
                    }
                    if (newY < 0)
                    {
                        nudY.Value = 0;
                        return;
                    }
                    if (bindItem.BindData.ToString().Contains("PreviewFloor"))
                    {
                        gameMallModelData.GoodList[j].PreviewBack_X = newX;
                        gameMallModelData.GoodList[j].PreviewBack_Y = newY;
                        SetGoodControlEnable(true);
                    }
                    else if (bindItem.BindData.ToString().Contains("NoUp"))
                    {
                        gameMallModelData.GoodList[j].BuyBtn.X = newX;
                        gameMallModelData.GoodList[j].BuyBtn.Y = newY;
                        SetGoodControlEnable();
                    }
                    else if (bindItem.BindData.ToString().Contains("GoodName"))
                    {
                        gameMallModelData.GoodList[j].GoodName_X = newX;
                        gameMallModelData.GoodList[j].GoodName_Y = newY;
                        SetGoodControlEnable();
                    }
                    else if (bindItem.BindData.ToString().Contains("GoodPrice"))
                    {
                        // The offset is recomputed for each good from its own Flower position, so
                        // every price moves with its own flower.
                        subX = newX - gameMallModelData.GoodList[j].Flower_X;
                        subY = newY - gameMallModelData.GoodList[j].Flower_Y;
                        gameMallModelData.GoodList[j].Flower_X = newX;
                        gameMallModelData.GoodList[j].Flower_Y = newY;
                        gameMallModelData.GoodList[j].GoodPrice_X += subX;
                        gameMallModelData.GoodList[j].GoodPrice_Y += subY;
                        SetGoodControlEnable();
                    }
                    else if (bindItem.BindData.ToString().Contains("GoodPreview"))
                    {
                        gameMallModelData.GoodList[j].Preview_X = newX;
                        gameMallModelData.GoodList[j].Preview_Y = newY;
                        SetGoodControlEnable(true);
                    }
                }
            }
        }

        /// <summary>
        /// 设置宽高数据
        /// </summary>
        /// <param name="bindItem"></param>
        /// <param name="newW"></param>
        /// <param name="newH"></param>
        private void SetGoodZoom(BindItem bindItem, int newW, int newH)
        {
            // Matches keys as SetGoodXY does and stores the size for one good's window floor,
            // preview floor or preview; any other key changes nothing.
            for (int j = 0; j < MaxCountinShow; j++)
            {
                if (bindItem.BindData.ToString().Equals("GoodWinFloor" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].GoodBack_W = newW;
                    gameMallModelData.GoodList[j].GoodBack_H = newH;
                    return;
                }
                if (bindItem.BindData.ToString().Equals("PreviewFloor" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].PreviewBack_W = newW;
                    gameMallModelData.GoodList[j].PreviewBack_H = newH;
                    return;
                }
                if (bindItem.BindData.ToString().Equals("GoodPreview" + gameMallModelData.GoodList[j].GoodId))
                {
                    gameMallModelData.GoodList[j].Preview_W = newW;
                    gameMallModelData.GoodList[j].Preview_H = newH;
                    return;
                }
            }
        }
        /// <summary>
        /// Returns the model passed to UpData as the handlers have edited it; it is null before
        /// UpData.
        /// </summary>
        public GameMallNewModel GameMallModelData
        {
            get { return gameMallModelData; }
        }

    }
}

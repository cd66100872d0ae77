/*
 * Builds and edits the layout of a shop's good-detail screen: UpData takes a GameMallNewModel,
 * picks its first good, and Init turns the model's GoodDetailPage settings into BindItem entries
 * (backgrounds, preview picture, intro box and text, name, total price, quantity buttons and
 * counter, confirm and cancel buttons) placed on one SystemSetPic canvas. The page's numeric
 * boxes, check boxes and text buttons are bound into those items, so edits flow both ways: control
 * events ask SystemSetPic to move, resize, zoom or hide items, and SystemSetPic's location, click,
 * size and zoom events write positions and sizes back into GoodDetailPage. The isInte flag mutes
 * the position and limit handlers while Init fills the controls. UpData must run before most
 * handlers, since they read gameMallNewModelData, systemSetPic and the two counter items it
 * creates.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RENVALOR;
using AvgMaker_Editor_WPF.Dialog;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew
{
    /// <summary>
    /// GoodDetailPage.xaml 的交互逻辑
    /// </summary>
    public partial class GoodDetailPage : UserControl
    {
        /// <summary>
        /// True only while Init runs; the X, Y and limit-size handlers return at once while it is
        /// set, so the values Init pushes into those numeric boxes are not sent to systemSetPic as
        /// user edits. The zoom handlers do not check it and only guard against a missing
        /// systemSetPic.
        /// </summary>
        bool isInte = false;

        /// <summary>
        /// Text item that shows the buy quantity; kept in a field with picIndexBind so
        /// cbDPPicIndex_Click can swap the two on the canvas.
        /// </summary>
        BindItem countBind = null;
        /// <summary>
        /// Image item used in place of countBind when GoodDetailPage.IsUseImageIndex is set; both
        /// items carry the key "BuyCount", so either one reports to the same location case.
        /// </summary>
        BindItem picIndexBind = null;
        /// <summary>
        /// Items handed to systemSetPic.Init as the movable set; created anew by InitVar on each
        /// Init, and only one of picIndexBind or countBind is ever added to it.
        /// </summary>
        List<BindItem> allList = null;

        /// <summary>
        /// Created once by InitSetPic and kept; later Init calls clear its items instead of
        /// building a new one.
        /// </summary>
        SystemSetPic systemSetPic = null;
        /// <summary>
        /// Recreated by InitVar on every Init; used here only to render the total-price bitmap.
        /// </summary>
        GameMallNewClass gameMallNewClass = null;
        /// <summary>
        /// Always the first entry of the model's GoodList; its name, intro and preview picture are
        /// what the canvas shows.
        /// </summary>
        Good goodData = null;
        /// <summary>
        /// The model being edited; every handler writes positions, sizes, indexes and show flags
        /// straight into its GoodDetailPage.
        /// </summary>
        GameMallNewModel gameMallNewModelData = null;

        public GoodDetailPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Entry point from the caller. GoodList[0] throws ArgumentOutOfRangeException when the
        /// list is empty. Calling it again rebuilds the page for the new model, because InitSetPic
        /// clears the old canvas items.
        /// </summary>
        public void UpData(GameMallNewModel gameMallNewModel)
        {
            gameMallNewModelData = gameMallNewModel;
            goodData = gameMallNewModelData.GoodList[0];
            Init();
        }

        /// <summary>
        /// 初始化列表后台数据和界面数据
        /// </summary>
        private void Init()
        {
            //一来就要负值，不然会触发相关时间
            isInte = true;
            // Must come first: it creates allList used below and sets the check boxes whose
            // IsChecked values decide each item's starting visibility.
            InitVar();
            // The canvas control must exist before any items are passed to systemSetPic.Init at
            // the end of this method.
            InitSetPic();
            //商品详情页
            string url = "UI\\" + gameMallNewModelData.GoodDetailPage.DetailGraph.name;
            // The detail background has no position boxes and no show check box, and it is passed
            // to systemSetPic.Init as its own first argument rather than through allList.
            BindItem messageImage = new BindItem(BindType.Image, url, new Point(0, 0), txtBtnDPFloor, null, null, "");
            messageImage.ZIndex = 1;

            //商品主图
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.PreviewBack_X;
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.PreviewBack_Y;
            url = "UI\\" + gameMallNewModelData.GoodDetailPage.PreviewBackGraph.name;
            // The string "PreviewFloor" in the data slot is the key SetPic_OnChangeLocation and
            // SetPic_OnChangeZoom switch on to store PreviewBack_X/Y and PreviewBack_W/H.
            BindItem previewBack = new BindItem(BindType.Image, url,
                new Point(gameMallNewModelData.GoodDetailPage.PreviewBack_X
                    , gameMallNewModelData.GoodDetailPage.PreviewBack_Y)
                , txtBtnDPPreviewFloor,
                new object[] { nudDPX, nudDPY }, null, "PreviewFloor", true);
            // The stored pixel width and height are turned into zoom values for the boxes;
            // GetNewWH later reads them as percentages, so pixels equal image size times zoom
            // divided by 100.
            nudDPZoomW.Value = GameMallNewClass.GetZoomW(previewBack, gameMallNewModelData.GoodDetailPage.PreviewBack_W);
            nudDPZoomH.Value = GameMallNewClass.GetZoomH(previewBack, gameMallNewModelData.GoodDetailPage.PreviewBack_H);
            // Both preview images copy the shared zoom boxes at creation, so after Init the boxes
            // hold whatever was written last, which is the good preview's values.
            previewBack.PicShowZoomW = (float)nudDPZoomW.Value;
            previewBack.PicShowZoomH = (float)nudDPZoomH.Value;
            // A two-element array, which GetNewWH reads as separate width and height percentages.
            previewBack.BindControlsZoom = new object[] { nudDPZoomW, nudDPZoomH };//设置缩放的控件地址
            previewBack.IsCanMove = true;
            previewBack.IsEqualZoom = false;
            previewBack.ZIndex = 2;
            previewBack.CanClick = true;
            allList.Add(previewBack);

            //商品预览图
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.Preview_X;
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.Preview_Y;
            url = "UI\\" + goodData.Preview.name;
            // The good's own picture with key "GoodPreview"; it has no source text button, so
            // GetNewWH falls back to its ImageContent when recomputing size.
            BindItem previewMain = new BindItem(BindType.Image, url,
                new Point(gameMallNewModelData.GoodDetailPage.Preview_X
                    , gameMallNewModelData.GoodDetailPage.Preview_Y), null,
                new object[] { nudDPX, nudDPY }, cbIsDPShowGoodPic, "GoodPreview", true);
            nudDPZoomW.Value = GameMallNewClass.GetZoomW(previewMain, gameMallNewModelData.GoodDetailPage.Preview_W);
            nudDPZoomH.Value = GameMallNewClass.GetZoomH(previewMain, gameMallNewModelData.GoodDetailPage.Preview_H);
            previewMain.PicShowZoomW = (float)nudDPZoomW.Value;
            previewMain.PicShowZoomH = (float)nudDPZoomH.Value;
            previewMain.BindControlsZoom = new object[] { nudDPZoomW, nudDPZoomH };
            // Starting visibility follows cbIsDPShowGoodPic, which InitVar has set from
            // IsShowGoodImage.
            previewMain.IsVisible = cbIsDPShowGoodPic.IsChecked.Value;
            previewMain.IsCanMove = true;
            previewMain.CanClick = true;
            previewMain.IsEqualZoom = false;
            previewMain.ZIndex = 3;
            previewMain.GroupId = 7;
            allList.Add(previewMain);

            //商品介绍框
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.GoodIntroView.X;
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.GoodIntroView.Y;
            // The intro box carries the Viewport object itself as its data, so location and size
            // events write X, Y, Width and Height directly into GoodDetailPage.GoodIntroView. It
            // is not added to allList but given to systemSetPic.Init as its own argument.
            BindItem GoodIntroView = new BindItem(BindType.Text, "",
                new Point(gameMallNewModelData.GoodDetailPage.GoodIntroView.X
                    , gameMallNewModelData.GoodDetailPage.GoodIntroView.Y), null,
                new object[] { nudDPX, nudDPY }, cbIsDPShowGoodDescrib, gameMallNewModelData.GoodDetailPage.GoodIntroView, true, true);
            // Links the limit width and height boxes; SetPic_OnChangeWH reads the new size from
            // these two controls.
            GoodIntroView.BindControlsWH = new object[] { nudDPLimitWidth, nudDPLimitHeight };
            GoodIntroView.ZIndex = 4;
            // Width and height are taken from the Viewport, matching the limit boxes InitVar
            // already filled.
            GoodIntroView.Width = gameMallNewModelData.GoodDetailPage.GoodIntroView.Width;
            GoodIntroView.Height = gameMallNewModelData.GoodDetailPage.GoodIntroView.Height;
            GoodIntroView.CanClick = true;
            GoodIntroView.IsCanMove = true;

            ////////////商品介绍
            FontProperty gIFt = gameMallNewModelData.GoodList[0].GoodIntroFont;
            // The intro text is fixed inside the box: it has no position boxes, cannot move, and
            // is passed to systemSetPic.Init in its own list. Its key "GoodIntro" matches no case
            // in the location handler, so nothing is saved when it is clicked.
            BindItem GoodIntro = new BindItem(BindType.Text, goodData.GoodIntro,
                new Point(0, 0), null, null
                , cbIsDPShowGoodDescrib, "GoodIntro", gIFt.Font_Size, gIFt.Font_name, gIFt.Font_color, true, false);
            GoodIntro.IsVisible = cbIsDPShowGoodDescrib.IsChecked.Value;
            GoodIntro.IsCanMove = false;
            GoodIntro.CanClick = true;
            GoodIntro.IsEqualZoom = false;
            GoodIntro.ZIndex = 4;


            //商品名称
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.GoodName_X;
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.GoodName_Y;
            FontProperty gFt = gameMallNewModelData.GoodList[0].GoodFont;
            // Uses the good's own font settings; moving it stores GoodName_X/Y under the
            // "GoodName" key.
            BindItem GoodName = new BindItem(BindType.Text, goodData.GoodName,
                new Point(gameMallNewModelData.GoodDetailPage.GoodName_X
                    , gameMallNewModelData.GoodDetailPage.GoodName_Y), null,
                new object[] { nudDPX, nudDPY }, cbIsDPShowGoodName
                , "GoodName", gFt.Font_Size, gFt.Font_name, gFt.Font_color, true, false);
            GoodName.IsVisible = cbIsDPShowGoodName.IsChecked.Value;
            GoodName.IsCanMove = true;
            GoodName.CanClick = true;
            GoodName.IsEqualZoom = false;
            GoodName.ZIndex = 5;
            allList.Add(GoodName);
            //总价格
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.FlowerTotal_X;
            nudDPX.Value = gameMallNewModelData.GoodDetailPage.FlowerTotal_Y;

            FontProperty gPFt = gameMallNewModelData.GoodList[0].GoodPriceFont;
            // The total price is an Image item whose content is a bitmap rendered by
            // GetFlowerBitmap from the price font, the flower picture and the label text. It has
            // no show check box, so the visibility boxes never hide it.
            BindItem GoodPrice = new BindItem(BindType.Image
                , gameMallNewClass.GetFlowerBitmap(gameMallNewModelData.GoodList[0].GoodPriceFont
                , GlobalTempVar.ProjectPath + "\\Graphics\\UI\\" + gameMallNewModelData.FlowerPic.name
                , 25, true, "总价："),
                new Point(gameMallNewModelData.GoodDetailPage.FlowerTotal_X
                    , gameMallNewModelData.GoodDetailPage.FlowerTotal_Y), null,
                new object[] { nudDPX, nudDPY }, null,
                "GoodPrice", gPFt.Font_Size, gPFt.Font_name, gPFt.Font_color, true, false);
            GoodPrice.IsCanMove = true;
            GoodPrice.CanClick = true;
            GoodPrice.ZIndex = 6;
            allList.Add(GoodPrice);

            //减按钮
            AvgButton temp = GameMallNewClass.GetAvgButton(gameMallNewModelData.GoodDetailPage.Minus_btn.Index);
            if (temp != null)
            {
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Minus_btn.X;
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Minus_btn.Y;
                url = "Button\\" + temp.NoneImage.name;
                // The data slot holds the Minus_btn AvgButtonIndex object itself, so the location
                // handler updates its X and Y in place.
                BindItem Btn_Sub = new BindItem(BindType.Image, url,
                    new Point(gameMallNewModelData.GoodDetailPage.Minus_btn.X
                        , gameMallNewModelData.GoodDetailPage.Minus_btn.Y),
                    txtBtnDPSub, 
                    new object[] { nudDPX, nudDPY },
                    cbIsDPShowCount,
                    gameMallNewModelData.GoodDetailPage.Minus_btn, true);
                Btn_Sub.IsVisible = cbIsDPShowCount.IsChecked.Value;
                Btn_Sub.TextBtnShow = gameMallNewModelData.GoodDetailPage.Minus_btn.Index.ToString();
                Btn_Sub.IsCanMove = true;
                Btn_Sub.CanClick = true;
                // SetPic_OnChangeLocation tests the IDs 100 and 101 to decide which related
                // positions shift along with a dragged button.
                Btn_Sub.ID = 100;
                Btn_Sub.ZIndex = 7;
                // Both quantity buttons and both counter items share GroupId 100, and the canvas
                // is set to allow group moves.
                Btn_Sub.GroupId = 100;
                allList.Add(Btn_Sub);
            }
            temp = GameMallNewClass.GetAvgButton(gameMallNewModelData.GoodDetailPage.Add_btn.Index);
            if (temp != null)
            {
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Add_btn.X;
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Add_btn.Y;
                url = "Button\\" + temp.NoneImage.name;

                BindItem Btn_Add = new BindItem(BindType.Image, url,
                    new Point(gameMallNewModelData.GoodDetailPage.Add_btn.X
                        , gameMallNewModelData.GoodDetailPage.Add_btn.Y),
                    txtBtnDPAdd, new object[] { nudDPX, nudDPY }, 
                    cbIsDPShowCount,
                    gameMallNewModelData.GoodDetailPage.Add_btn, true);

                Btn_Add.TextBtnShow = gameMallNewModelData.GoodDetailPage.Add_btn.Index.ToString();
                Btn_Add.IsVisible = cbIsDPShowCount.IsChecked.Value;
                Btn_Add.IsCanMove = true;
                Btn_Add.CanClick = true;
                Btn_Add.ID = 101;
                Btn_Add.ZIndex = 7;
                Btn_Add.GroupId = 100;
                allList.Add(Btn_Add);
            }

            ////////////图片数量
            BitmapImage img_Index = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\UI\\" + gameMallNewModelData.GoodDetailPage.IndexImage.name);
            Point pic_Index = new Point(gameMallNewModelData.GoodDetailPage.Add_btn.X, gameMallNewModelData.GoodDetailPage.Add_btn.Y);
            if (img_Index != null)
            {
                pic_Index = new Point(gameMallNewModelData.GoodDetailPage.BuyCount_X, gameMallNewModelData.GoodDetailPage.BuyCount_Y);
            }
            // Built even when IsUseImageIndex is off, so the check box can swap it in later
            // without another Init.
            picIndexBind = new BindItem(BindType.Image, "UI\\" + gameMallNewModelData.GoodDetailPage.IndexImage.name
                , pic_Index
                , txtBtnDPPicIndex, new object[] { nudDPX, nudDPY }, cbIsDPShowCount, "BuyCount", true);
            picIndexBind.IsVisible = cbIsDPShowCount.IsChecked.Value;
            picIndexBind.IsCanMove = true;
            picIndexBind.ZIndex = 7;
            picIndexBind.CanClick = true;
            picIndexBind.GroupId = 100;
            ImageClass.GetTextSize("1", gPFt.Font_name, gPFt.Font_Size);
            // Shows GoodDetailPage.Index as text at the BuyCount position, in the price font.
            countBind = new BindItem(BindType.Text, gameMallNewModelData.GoodDetailPage.Index
                , new Point(gameMallNewModelData.GoodDetailPage.BuyCount_X, gameMallNewModelData.GoodDetailPage.BuyCount_Y), null,
                new object[] { nudDPX, nudDPY }, cbIsDPShowCount, "BuyCount", gPFt.Font_Size, gPFt.Font_name, gPFt.Font_color, true, false);
            countBind.IsVisible = cbIsDPShowCount.IsChecked.Value;
            countBind.IsCanMove = true;
            countBind.ZIndex = 7;
            countBind.CanClick = true;
            countBind.IsEqualZoom = false;
            countBind.GroupId = 100;
            //自动根据当前选择的状态进行加载
            if (gameMallNewModelData.GoodDetailPage.IsUseImageIndex)
            {
                // Only the counter form chosen by IsUseImageIndex goes on the canvas, and the
                // picture selector is enabled only for the picture form.
                allList.Add(picIndexBind);
                txtBtnDPPicIndex.IsEnabled = true;
            }
            else
            {
                allList.Add(countBind);
                txtBtnDPPicIndex.IsEnabled = false;
            }

            //确认购买
            temp = GameMallNewClass.GetAvgButton(gameMallNewModelData.GoodDetailPage.Ok_btn.Index);
            if (temp != null)
            {
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Ok_btn.X;
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Ok_btn.Y;
                url = "Button\\" + temp.NoneImage.name;
                // The confirm and cancel buttons have no show check box and no ID, so moving them
                // only updates their own X and Y.
                BindItem Btn_Ok = new BindItem(BindType.Image, url,
                    new Point(gameMallNewModelData.GoodDetailPage.Ok_btn.X
                        , gameMallNewModelData.GoodDetailPage.Ok_btn.Y),
                    txtBtnDPOkBuy,
                    new object[] { nudDPX, nudDPY },
                    null,
                    gameMallNewModelData.GoodDetailPage.Ok_btn, true);
                Btn_Ok.TextBtnShow = gameMallNewModelData.GoodDetailPage.Ok_btn.Index.ToString();
                Btn_Ok.IsCanMove = true;
                Btn_Ok.CanClick = true;
                Btn_Ok.ZIndex = 8;
                allList.Add(Btn_Ok);
            }

            //取消购买
            temp = GameMallNewClass.GetAvgButton(gameMallNewModelData.GoodDetailPage.Cancel_btn.Index);
            if (temp != null)
            {
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Cancel_btn.X;
                nudDPX.Value = gameMallNewModelData.GoodDetailPage.Cancel_btn.Y;
                url = "Button\\" + temp.NoneImage.name;
                BindItem Btn_Cancel = new BindItem(BindType.Image, url,
                    new Point(gameMallNewModelData.GoodDetailPage.Cancel_btn.X
                        , gameMallNewModelData.GoodDetailPage.Cancel_btn.Y),
                    txtBtnDPCancelBuy,
                    new object[] { nudDPX, nudDPY },
                    null,
                    gameMallNewModelData.GoodDetailPage.Cancel_btn, true);
                Btn_Cancel.TextBtnShow = gameMallNewModelData.GoodDetailPage.Cancel_btn.Index.ToString();
                Btn_Cancel.IsCanMove = true;
                Btn_Cancel.CanClick = true;
                Btn_Cancel.ZIndex = 9;
                allList.Add(Btn_Cancel);
            }

            // Hands all items to the canvas in one call: the background, the intro box, the intro
            // text and the movable list. isInte is cleared only after this, so the boxes filled
            // during the build do not trigger edits.
            systemSetPic.Init(messageImage, GoodIntroView, new List<BindItem> { GoodIntro }, allList);
            //一来就要负值，不然会触发相关时间             
            isInte = false;
        }

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitVar()
        {
            // Recreating the list discards items from any earlier Init, matching RemoveAllItems on
            // the canvas.
            allList = new List<BindItem>();
            gameMallNewClass = new GameMallNewClass();

            //商品详情页
            txtBtnDPFloor.SetText("UI\\" + gameMallNewModelData.GoodDetailPage.DetailGraph.name);
            // Image selectors show "UI\\" relative names, while button selectors show the button
            // index; GetNewWH later puts ProjectPath and "\\Graphics\\" in front of these names.
            txtBtnDPPreviewFloor.SetText("UI\\" + gameMallNewModelData.GoodDetailPage.PreviewBackGraph.name);
            txtBtnDPOkBuy.SetText(gameMallNewModelData.GoodDetailPage.Ok_btn.Index);
            txtBtnDPCancelBuy.SetText(gameMallNewModelData.GoodDetailPage.Cancel_btn.Index);
            txtBtnDPAdd.SetText(gameMallNewModelData.GoodDetailPage.Add_btn.Index);
            txtBtnDPSub.SetText(gameMallNewModelData.GoodDetailPage.Minus_btn.Index);
            // The counter picture selector is filled only when the picture form is in use.
            if (gameMallNewModelData.GoodDetailPage.IsUseImageIndex)
            {
                txtBtnDPPicIndex.SetText("UI\\" + gameMallNewModelData.GoodDetailPage.IndexImage.name);
            }

            nudDPLimitWidth.Value = gameMallNewModelData.GoodDetailPage.GoodIntroView.Width;
            nudDPLimitHeight.Value = gameMallNewModelData.GoodDetailPage.GoodIntroView.Height;

            // These check-box states must be set before Init reads IsChecked.Value for item
            // visibility; a null IsChecked would throw there.
            cbIsDPShowGoodName.IsChecked = gameMallNewModelData.GoodDetailPage.IsShowGoodName;
            cbIsDPShowGoodDescrib.IsChecked = gameMallNewModelData.GoodDetailPage.IsShowGoodIntro;
            cbIsDPShowGoodPic.IsChecked = gameMallNewModelData.GoodDetailPage.IsShowGoodImage;
            cbIsDPShowCount.IsChecked = gameMallNewModelData.GoodDetailPage.IsShowBuyCount;
            cbDPPicIndex.IsChecked = gameMallNewModelData.GoodDetailPage.IsUseImageIndex;
        }

        /// <summary>
        /// 初始化图片设置控件
        /// </summary>
        private void InitSetPic()
        {
            ///图片设置
            if (systemSetPic == null)
            {
                // Created only on the first Init, sized to canvasDPPre, so the event handlers
                // below are attached once and never twice.
                systemSetPic = new SystemSetPic();
                systemSetPic.IsDialogParent = false;
                systemSetPic.Name = "setPic";
                systemSetPic.Width = canvasDPPre.Width;
                systemSetPic.Height = canvasDPPre.Height;
                systemSetPic.IsCanvases = true;
                systemSetPic.IsCanMoveGroup = true;
                systemSetPic.IsShowImageSource = true;
                // Location changes and mouse clicks share one handler, so clicking an item also
                // writes its box position back and sets which zoom and limit boxes are enabled.
                systemSetPic.OnChangeLocation += new System.Windows.Input.MouseEventHandler(SetPic_OnChangeLocation);
                systemSetPic.OnMouseClickEvent += new System.Windows.Input.MouseEventHandler(SetPic_OnChangeLocation);
                systemSetPic.OnChangeWH += new MouseEventHandler(SetPic_OnChangeWH);
                systemSetPic.OnChangZoom += new MouseEventHandler(SetPic_OnChangeZoom); ;

                canvasDPPre.Children.Add(systemSetPic);
                // Kept at the bottom of canvasDPPre's stacking order.
                Panel.SetZIndex(systemSetPic, 0);
            }
            else
            {
                // Clears items from the previous Init before the new ones are added.
                systemSetPic.RemoveAllItems();
            }

        }

        #region 界面xaml上的UI事件操作
        /// <summary>
        /// 文字按钮响应鼠标点击获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an exact TextButton gets focus; other sender types are ignored.
            if (sender.GetType() != typeof(TextButton))
                return;
            ((TextButton)sender).Focus();
        }

        private void nudNumber_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the wheel event as handled so it routes no further.
            e.Handled = true;
        }
        /// <summary>
        /// 设置-详情底图
        /// </summary>
        private void txtBtnDPFloor_SetOver(object sender, EventArgs e)
        {
            // returns[0] is the chosen file path; GetSubFileName makes it relative to ProjectPath
            // before it is stored as the new background.
            string filename = txtBtnDPFloor.returns[0];
            gameMallNewModelData.GoodDetailPage.DetailGraph = new FileName(RENVALOR.FileClass.GetSubFileName(filename, GlobalTempVar.ProjectPath)); 
            // Refreshes the canvas item bound to this selector so the new picture shows at once.
            systemSetPic.ChangeImgSource(txtBtnDPFloor, null, "", checkControl: false);
        }

        /// <summary>
        /// 设置-预览底图
        /// </summary>
        private void txtBtnDPPreviewFloor_SetOver(object sender, EventArgs e)
        {
            string filename = txtBtnDPPreviewFloor.returns[0];
            gameMallNewModelData.GoodDetailPage.PreviewBackGraph = new FileName(RENVALOR.FileClass.GetSubFileName(filename, GlobalTempVar.ProjectPath)); 
            systemSetPic.ChangeImgSource(txtBtnDPPreviewFloor, null, "", checkControl: false);
        }
        /// <summary>
        /// 设置-确认购买
        /// </summary>
        private void txtBtnDPOkBuy_SetOver(object sender, EventArgs e)
        {
            // returns[0] holds the button index as text; Convert.ToInt32 throws FormatException if
            // it is not a number.
            gameMallNewModelData.GoodDetailPage.Ok_btn.Index = Convert.ToInt32( txtBtnDPOkBuy.returns[0]);
            // Passes the system button list and project path so the canvas can look up the picture
            // for the new index.
            systemSetPic.ChangeImgSource(txtBtnDPOkBuy, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, checkControl: false);
        }


        /// <summary>
        /// 设置-取消购买
        /// </summary>
        private void txtBtnDPCancelBuy_SetOver(object sender, EventArgs e)
        {
            gameMallNewModelData.GoodDetailPage.Cancel_btn.Index = Convert.ToInt32(txtBtnDPCancelBuy.returns[0]);
            systemSetPic.ChangeImgSource(txtBtnDPCancelBuy, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, checkControl: false);
        }

        /// <summary>
        /// 设置-加按钮
        /// </summary>
        private void txtBtnDPAdd_SetOver(object sender, EventArgs e)
        {
            gameMallNewModelData.GoodDetailPage.Add_btn.Index = Convert.ToInt32(txtBtnDPAdd.returns[0]);
            systemSetPic.ChangeImgSource(txtBtnDPAdd, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, checkControl: false);
        }

        /// <summary>
        /// 设置-减按钮
        /// </summary>
        private void txtBtnDPSub_SetOver(object sender, EventArgs e)
        {
            gameMallNewModelData.GoodDetailPage.Minus_btn.Index = Convert.ToInt32(txtBtnDPSub.returns[0]);
            systemSetPic.ChangeImgSource(txtBtnDPSub, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, checkControl: false);
        }

        /// <summary>
        /// 设置-数量图片
        /// </summary>
        private void txtBtnDPPicIndex_SetOver(object sender, EventArgs e)
        {
            // Stores the counter picture path relative to ProjectPath, as the other image
            // selectors do.
            string filename = txtBtnDPPicIndex.returns[0];
            gameMallNewModelData.GoodDetailPage.IndexImage = new FileName(RENVALOR.FileClass.GetSubFileName(filename, GlobalTempVar.ProjectPath));
            systemSetPic.ChangeImgSource(txtBtnDPPicIndex, null, "", checkControl: false);
        }

        /// <summary>
        /// 打开图片数量显示
        /// </summary>
        private void cbDPPicIndex_Click(object sender, RoutedEventArgs e)
        {
            // Both items are null until the first Init, so a click before then does nothing.
            if (picIndexBind == null || countBind == null)
                return;
            if (cbDPPicIndex.IsChecked.Value)
            {
                txtBtnDPPicIndex.IsEnabled = true;
                // The two counter forms share one spot, so the incoming item is first placed at
                // the saved BuyCount position.
                picIndexBind.ImageLocation = new Point(gameMallNewModelData.GoodDetailPage.BuyCount_X, gameMallNewModelData.GoodDetailPage.BuyCount_Y);
                // Puts the first item on the canvas in place of the second.
                systemSetPic.ReAddMainCanvasMyImag(picIndexBind, countBind);

                // Reloads the counter picture from the selector so it matches the current choice.
                systemSetPic.ChangeImgSource(txtBtnDPPicIndex, null, "", checkControl: false);
            }
            else
            {
                txtBtnDPPicIndex.IsEnabled = false;
                countBind.ImageLocation = new Point(gameMallNewModelData.GoodDetailPage.BuyCount_X, gameMallNewModelData.GoodDetailPage.BuyCount_Y);
                systemSetPic.ReAddMainCanvasMyImag(countBind, picIndexBind);
            }
            // The flag is saved after the swap, so Init on the next UpData picks the same form.
            gameMallNewModelData.GoodDetailPage.IsUseImageIndex = cbDPPicIndex.IsChecked.Value;
        }

        /// <summary>
        /// Not guarded by isInte, so the zoom values Init assigns also reach ChangeZoomWHByNud once
        /// systemSetPic exists.
        /// </summary>
        private void nudDPZoomW_ValueChanged(object sender, EventArgs e)
        {
            if (systemSetPic == null)
                return;
            systemSetPic.ChangeZoomWHByNud(nudDPZoomW, true, true, true);
        }

        private void nudDPZoomH_ValueChanged(object sender, EventArgs e)
        {
            if (systemSetPic == null)
                return;
            systemSetPic.ChangeZoomWHByNud(nudDPZoomH, false, true, true);
        }

        /// <summary>
        /// The sender is cast straight to NumericUpDown, so only numeric boxes may be wired to this
        /// handler.
        /// </summary>
        private void nudDPLimitWidth_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            systemSetPic.ChangeWHByNud((NumericUpDown)sender, true, false, true);
        }

        private void nudDPLimitHeight_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            systemSetPic.ChangeWHByNud((NumericUpDown)sender, false, false, true);
        }

        private void nudDPX_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            // Passes the canvas's own selection state through to the position change.
            systemSetPic.ChangeXYByNud(nudDPX, true, false, systemSetPic.IsSelectCanvas);
        }

        private void nudDPY_ValueChanged(object sender, EventArgs e)
        {
            if (isInte)
                return;
            systemSetPic.ChangeXYByNud(nudDPY, false, false, systemSetPic.IsSelectCanvas);
        }
        /// <summary>
        /// 商品名称打开与关闭改变所有控件
        /// </summary>
        private void cbIsDPShowGoodName_Click(object sender, RoutedEventArgs e)
        {
            // Items were created with this check box as their visibility control, so one click
            // shows or hides every item bound to it; for example cbIsDPShowCount covers both
            // quantity buttons and the counter.
            CheckBox ck = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(ck);
            gameMallNewModelData.GoodDetailPage.IsShowGoodName = ck.IsChecked.Value;
        }

        /// <summary>
        /// 商品介绍打开与关闭改变所有控件
        /// </summary>
        private void cbIsDPShowGoodDescrib_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(ck);
            gameMallNewModelData.GoodDetailPage.IsShowGoodIntro = ck.IsChecked.Value;
        }
        /// <summary>
        /// 商品图片打开与关闭改变所有控件
        /// </summary>
        private void cbIsDPShowGoodPic_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(ck);
            gameMallNewModelData.GoodDetailPage.IsShowGoodImage = ck.IsChecked.Value;
        }
        /// <summary>
        /// 购买数量打开与关闭改变所有控件
        /// </summary>
        private void cbIsDPShowCount_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ck = (CheckBox)sender;
            systemSetPic.ChangeAllImgVisible(ck);
            gameMallNewModelData.GoodDetailPage.IsShowBuyCount = ck.IsChecked.Value;
        }

        #endregion

        /// <summary>
        /// 改变位置的事件
        /// </summary>
        private void SetPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            // Only an exact BindItem sender is handled; the new position is read from the item's
            // bound X/Y boxes, not from the mouse.
            if (sender != null && sender.GetType() == typeof(BindItem))
            {
                BindItem bindItem = (BindItem)sender;
                int x = 0;
                int y = 0;
                int offx = 0;
                int offy = 0;
                // Items without position boxes keep x and y at 0.
                if (bindItem.BindControlsXY != null)
                {
                    x = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[0]).Value;
                    y = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[1]).Value;
                }
                // Saving is chosen by the type of the data slot: a button's index object, the
                // intro Viewport, or a string key.
                if (bindItem.BindData.GetType() == typeof(AvgButtonIndex))//按钮
                {
                    AvgButtonIndex avgBtnIndex = (AvgButtonIndex)bindItem.BindData;
                    if (bindItem.BindControlsXY != null)
                    {
                        // Offsets are measured against the stored position before it is
                        // overwritten; e.g. stored (100,50) with boxes at (110,45) gives offx 10
                        // and offy -5.
                        offx = x - avgBtnIndex.X;
                        offy = y - avgBtnIndex.Y;
                        avgBtnIndex.X = x;
                        avgBtnIndex.Y = y;
                        ///归属于商品详情图片设置的
                        if (bindItem.ID == 100)
                        {
                            gameMallNewModelData.GoodDetailPage.Add_btn.X = gameMallNewModelData.GoodDetailPage.Add_btn.X + offx;
                            gameMallNewModelData.GoodDetailPage.Add_btn.Y = gameMallNewModelData.GoodDetailPage.Add_btn.Y + offy;
                            gameMallNewModelData.GoodDetailPage.BuyCount_X = gameMallNewModelData.GoodDetailPage.BuyCount_X + offx;
                            gameMallNewModelData.GoodDetailPage.BuyCount_Y = gameMallNewModelData.GoodDetailPage.BuyCount_Y + offy;
                        }
                        ///归属于商品详情图片设置的
                        if (bindItem.ID == 101)
                        {
                            gameMallNewModelData.GoodDetailPage.Minus_btn.X = gameMallNewModelData.GoodDetailPage.Minus_btn.X + offx;
                            gameMallNewModelData.GoodDetailPage.Minus_btn.Y = gameMallNewModelData.GoodDetailPage.Minus_btn.Y + offy;
                            gameMallNewModelData.GoodDetailPage.BuyCount_X = gameMallNewModelData.GoodDetailPage.BuyCount_X + offx;
                            gameMallNewModelData.GoodDetailPage.BuyCount_Y = gameMallNewModelData.GoodDetailPage.BuyCount_Y + offy;
                        }
                    }
                    // Buttons are not zoomed or size-limited, so both box pairs are disabled.
                    SetDPControlEnable();
                    return;
                }
                // For the intro box only the limit width and height boxes are enabled.
                if (bindItem.BindData.GetType() == typeof(Viewport))//介绍框
                {
                    Viewport limit = (Viewport)bindItem.BindData;
                    if (bindItem.BindControlsXY != null)
                    {
                        limit.X = x;
                        limit.Y = y;
                    }
                    SetDPControlEnable(false, true);
                    return;
                }
                // String keys set in Init decide which GoodDetailPage fields get the new position.
                if (bindItem.BindData.GetType() == typeof(string))
                {
                    string v = bindItem.BindData.ToString();
                    switch (v)
                    {
                        case "PreviewFloor":
                            gameMallNewModelData.GoodDetailPage.PreviewBack_X = x;
                            gameMallNewModelData.GoodDetailPage.PreviewBack_Y = y;
                            // Only the two preview images enable the zoom boxes.
                            this.SetDPControlEnable(true);
                            break;
                        case "GoodPreview":
                            gameMallNewModelData.GoodDetailPage.Preview_X = x;
                            gameMallNewModelData.GoodDetailPage.Preview_Y = y;
                            this.SetDPControlEnable(true);
                            break;
                        case "GoodName":
                            gameMallNewModelData.GoodDetailPage.GoodName_X = x;
                            gameMallNewModelData.GoodDetailPage.GoodName_Y = y;
                            this.SetDPControlEnable();
                            break;
                        case "GoodPrice":
                            // The price group moves as one: e.g. FlowerTotal at (300,400) moved to
                            // (320,390) gives offx 20 and offy -10, and Flower and GoodPrice are
                            // shifted by that same amount.
                            offx = x - gameMallNewModelData.GoodDetailPage.FlowerTotal_X;
                            offy = y - gameMallNewModelData.GoodDetailPage.FlowerTotal_Y;
                            gameMallNewModelData.GoodDetailPage.FlowerTotal_X = x;
                            gameMallNewModelData.GoodDetailPage.FlowerTotal_Y = y;
                            gameMallNewModelData.GoodDetailPage.Flower_X = gameMallNewModelData.GoodDetailPage.Flower_X + offx;
                            gameMallNewModelData.GoodDetailPage.Flower_Y = gameMallNewModelData.GoodDetailPage.Flower_Y + offy;
                            gameMallNewModelData.GoodDetailPage.GoodPrice_X = gameMallNewModelData.GoodDetailPage.GoodPrice_X + offx;
                            gameMallNewModelData.GoodDetailPage.GoodPrice_Y = gameMallNewModelData.GoodDetailPage.GoodPrice_Y + offy;
                            this.SetDPControlEnable();
                            break;
                        case "BuyCount":
                            // Moving the counter moves both quantity buttons by the same offset,
                            // keeping the three together.
                            offx = x - gameMallNewModelData.GoodDetailPage.BuyCount_X;
                            offy = y - gameMallNewModelData.GoodDetailPage.BuyCount_Y;
                            gameMallNewModelData.GoodDetailPage.BuyCount_X = x;
                            gameMallNewModelData.GoodDetailPage.BuyCount_Y = y;
                            gameMallNewModelData.GoodDetailPage.Add_btn.X = gameMallNewModelData.GoodDetailPage.Add_btn.X + offx;
                            gameMallNewModelData.GoodDetailPage.Add_btn.Y = gameMallNewModelData.GoodDetailPage.Add_btn.Y + offy;
                            gameMallNewModelData.GoodDetailPage.Minus_btn.X = gameMallNewModelData.GoodDetailPage.Minus_btn.X + offx;
                            gameMallNewModelData.GoodDetailPage.Minus_btn.Y = gameMallNewModelData.GoodDetailPage.Minus_btn.Y + offy;
                            this.SetDPControlEnable();
                            break;
                        // Any other key, such as "GoodIntro", saves nothing and leaves the box
                        // enablement as it was.
                        default:
                            break;
                    }
                }

            }
        }
        /// <summary>
        /// 改变宽高的事件
        /// </summary>
        private void SetPic_OnChangeWH(object sender, MouseEventArgs e)
        {
            // A direct cast, so a sender that is not a BindItem throws InvalidCastException.
            BindItem bindItem = (BindItem)sender;//形状替代
            int w = 0;
            int h = 0;
            if (bindItem.BindControlsWH != null)
            {
                w = (int)((NumericUpDown)((object[])bindItem.BindControlsWH)[0]).Value;
                h = (int)((NumericUpDown)((object[])bindItem.BindControlsWH)[1]).Value;
            }

            // Only the intro Viewport stores a size; other item types are left unchanged.
            if (bindItem.BindData.GetType() == typeof(Viewport))//介绍框
            {
                Viewport limit = (Viewport)bindItem.BindData;
                if (bindItem.BindControlsXY != null)
                {
                    limit.Width = w;
                    limit.Height = h;
                }
                return;
            }
        }
        /// <summary>
        /// 改变缩放的事件
        /// </summary>
        private void SetPic_OnChangeZoom(object sender, MouseEventArgs e)
        {
            // Only image items with zoom boxes get a new stored size.
            if (sender == null || sender.GetType() != typeof(BindItem))
                return;
            BindItem bindItem = (BindItem)sender;

            if (bindItem.BindControlsZoom == null || bindItem.ImageType != BindType.Image)
                return;
            //重新计算w和h
            int w = 0, h = 0;
            // If no image can be loaded, nothing is saved.
            if (!GetNewWH(bindItem, out w, out h))
                return;

            //保存宽高
            if (bindItem.BindData.GetType() == typeof(string))
            {
                string imgData = bindItem.BindData.ToString();
                switch (imgData)
                {
                    // Writes the pixel size to PreviewBack_W/H or Preview_W/H, which Init later
                    // turns back into zoom values.
                    case "PreviewFloor":
                        gameMallNewModelData.GoodDetailPage.PreviewBack_W = w;
                        gameMallNewModelData.GoodDetailPage.PreviewBack_H = h;
                        break;
                    case "GoodPreview":
                        gameMallNewModelData.GoodDetailPage.Preview_W = w;
                        gameMallNewModelData.GoodDetailPage.Preview_H = h;
                        break;
                    // Other keys return without saving a size.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// 获取新的宽高
        /// </summary>
        private bool GetNewWH(BindItem bindItem, out int newW, out int newH)
        {
            // Outputs are 0 whenever the method returns false.
            newW = 0;
            newH = 0;
            // A blank TextButton stands in when the item has no TextButton source, so the TextEX
            // reads below need no null check on the button.
            TextButton textbutton = new TextButton();
            if (bindItem.BindControlsSoure != null
                && bindItem.BindControlsSoure.GetType() == typeof(TextButton))
                textbutton = (TextButton)bindItem.BindControlsSoure;
            // A relative name such as "UI\\bg.png" becomes ProjectPath + "\\Graphics\\UI\\bg.png";
            // a path that already contains ProjectPath is used as it is.
            string imgPath = textbutton.TextEX ?? "";
            if (textbutton.TextEX != null)
            {
                if (!textbutton.TextEX.Contains(GlobalTempVar.ProjectPath))
                {
                    imgPath = GlobalTempVar.ProjectPath + "\\Graphics\\" + textbutton.TextEX;
                }
            }
            // If the selector path does not load, the item's own ImageContent is tried as a path.
            BitmapImage img = ImageClass.LoadBitmapSource(imgPath);
            if (img == null)//本项目内图片资源
            {
                img = ImageClass.LoadBitmapSource(bindItem.ImageContent.ToString());
            }
            if (img == null)
                return false;
            int pixelWidth = img.PixelWidth;
            int pixelHeight = img.PixelHeight;
            newW = pixelWidth;
            newH = pixelHeight;
            // A single box applies one percentage to both sides.
            if (bindItem.BindControlsZoom.GetType() == typeof(NumericUpDown))
            {
                NumericUpDown num_w = (NumericUpDown)bindItem.BindControlsZoom;
                newW = (int)(newW * num_w.Value / 100.0);
                newH = (int)(newH * num_w.Value / 100.0);
            }
            // An array of one box scales both sides alike; an array of two scales width by the
            // first and height by the second.
            if (bindItem.BindControlsZoom.GetType() == typeof(object[]))
            {
                object[] nums = (object[])bindItem.BindControlsZoom;
                if (nums == null)
                    return false;
                if (nums.Length == 1)
                {
                    newW = (int)(newW * ((NumericUpDown)nums[0]).Value / 100.0);
                    newH = (int)(newH * ((NumericUpDown)nums[0]).Value / 100.0);
                }
                if (nums.Length == 2)
                {
                    // E.g. a 640x480 image with zoom 50 and 25 gives 320x120; the int casts
                    // truncate, so 333 at 50 gives 166.
                    newW = (int)(newW * ((NumericUpDown)nums[0]).Value / 100.0);
                    newH = (int)(newH * ((NumericUpDown)nums[1]).Value / 100.0);
                }
            }
            return true;
        }

        /// <summary>
        /// 预览界面控件是否可用控制
        /// </summary>
        /// <param name="isZoomEnable"></param>
        /// <param name="isLimitEnable"></param>
        private void SetDPControlEnable(bool isZoomEnable = false, bool isLimitEnable = false)
        {
            // Called from the location handler so the panel enables only the boxes that apply to
            // the item just moved or clicked.
            nudDPZoomW.IsEnabled = isZoomEnable;
            nudDPZoomH.IsEnabled = isZoomEnable;
            nudDPLimitWidth.IsEnabled = isLimitEnable;
            nudDPLimitHeight.IsEnabled = isLimitEnable;
        }
    }
}

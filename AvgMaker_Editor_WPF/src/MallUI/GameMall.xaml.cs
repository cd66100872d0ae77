/*
 * Lets the editor configure a game's in-game mall. Update loads a GameMallModel and shows it in
 * three places: the text-button controls, the goods list box and the mcGoodsLoad preview. The
 * model is then edited in place. Each SetOver handler writes one control's value back into the
 * shared appGameMall field and calls RefreshMain, which redraws the preview and invokes SetApp
 * with true. The goods-count spinner (limited in code to 1–6) and the goods detail dialog both
 * replace or resize GoodsList and then rebuild the list box. The size hint texts are chosen once,
 * in the constructor, from GlobalTempVar.Pdata.Screen_hash.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RENVALOR;

namespace AvgMaker_Editor_WPF.MallUI
{
    /// <summary>
    /// GameMall.xaml 的交互逻辑
    /// </summary>
    public partial class GameMall : UserControl
    {

        /// <summary>
        /// Callback type for SetApp. The parameter defaults to true, and the only call here, in
        /// RefreshMain, passes true explicitly.
        /// </summary>
        public delegate void ExecuteSetApp(Boolean f = true);
        /// <summary>
        /// Model under edit, shared by every handler below. The handlers dereference it directly,
        /// so Update must have run before any SetOver, click, count or preview handler fires.
        /// </summary>
        public GameMallModel appGameMall;
        /// <summary>
        /// Invoked by RefreshMain after each redraw, so it must be assigned before Update or any
        /// edit handler runs.
        /// </summary>
        public GameMall.ExecuteSetApp SetApp;

        /// <summary>
        /// Goods count last applied to the model. nudCount_ValueChanged compares the spinner
        /// against it to skip repeated values, and passes it to GameMallClass.UpdateGoodsDetail as
        /// the previous count.
        /// </summary>
        public int upCount;

        public GameMall()
        {
            InitializeComponent();
            //初始化页面
            ShowBuyToolTip();
            // Both hint methods read GlobalTempVar.Pdata.Screen_hash only here. The texts
            // therefore reflect the project's screen size at construction time; Update does not
            // recompute them.
            ShowSetToolTip();
        }

        /// <summary>
        /// A null argument is replaced by a fresh GameMallModel, so appGameMall is non-null after
        /// this call and the handlers can use it.
        /// </summary>
        public void Update(GameMallModel gameMall)
        {
            if (gameMall == null)
            {
                gameMall = new GameMallModel();
            }
            appGameMall = gameMall;
            // The list box is filled first, then the text buttons and spinner are bound, and
            // finally RefreshMain redraws the preview and notifies through SetApp.
            FillDetailList();
            BindTextButton();
            RefreshMain();//刷新

        }

        #region 绑定/重绑按钮字体

        /// <summary>
        /// 绑定文本
        /// </summary>
        private void BindTextButton()
        {
            if (appGameMall != null)
            {
                // The empty catch swallows any exception, such as a null file or button entry or
                // an Index outside Pdata.System.Buttons. Every assignment after the failing one is
                // then skipped silently.
                try
                {
                    // File-based entries pass their stored name with true. Button entries look up
                    // the display name in GlobalTempVar.Pdata.System.Buttons by the stored Index,
                    // then pass false plus that same index.
                    this.txtBtnMallBack.SetText(appGameMall.MallBack.name, true);
                    this.txtBtnRightHalf.SetText(appGameMall.RightHalf.name, true);
                    this.txtBtnBuyFlower.SetText(GlobalTempVar.Pdata.System.Buttons[appGameMall.BuyFlower.Index].Name, false, appGameMall.BuyFlower.Index);
                    this.txtBtnCostAuthor.SetText(GlobalTempVar.Pdata.System.Buttons[appGameMall.CostAuthor.Index].Name, false, appGameMall.CostAuthor.Index);
                    this.txtBtnClosePic.SetText(GlobalTempVar.Pdata.System.Buttons[appGameMall.ClosePic.Index].Name, false, appGameMall.ClosePic.Index);
                    this.txtBtnBuyTips.SetText(appGameMall.BuyTips.name, true);
                    this.txtBtnBuyTips.SetText(appGameMall.BuyTips.name, true);

                    this.txtBtnConfirmBuy.SetText(GlobalTempVar.Pdata.System.Buttons[appGameMall.ConfirmBuy.Index].Name, false, appGameMall.ConfirmBuy.Index);
                    this.txtBtnCancelBuy.SetText(GlobalTempVar.Pdata.System.Buttons[appGameMall.CancelBuy.Index].Name, false, appGameMall.CancelBuy.Index);
                    this.txtBtnBuySuccess.SetText(appGameMall.BuySuccess.name, true);
                    this.txtBtnBuyFail.SetText(appGameMall.BuyFail.name, true);

                    if (appGameMall.GoodsList != null)
                    {
                        // upCount is set before nudCount.Value. If the spinner raises
                        // ValueChanged, nudCount_ValueChanged then sees an unchanged count and
                        // returns without calling GameMallClass.UpdateGoodsDetail.
                        upCount = appGameMall.GoodsList.Count;
                        this.nudCount.Value = appGameMall.GoodsList.Count;
                    }

                    int w = GlobalTempVar.Pdata.Screen_hash.Width;
                    int h = GlobalTempVar.Pdata.Screen_hash.Height;
                    // On the 540x960 portrait screen the right-half image setting is disabled;
                    // every other size leaves the control as it is.
                    if (w == 540 && h == 960)
                        this.txtBtnRightHalf.IsEnabled = false;
                }
                catch { }
            }
        }

        /// <summary>
        /// 重新绑定名字
        /// </summary>
        private void FillDetailList()
        {
            if (appGameMall != null)
            {
                // With a null or empty goods list, lbGoodsList is given an empty list.
                if (appGameMall.GoodsList != null && appGameMall.GoodsList.Count > 0)
                {
                    // Each goods model is wrapped in a ShowGoodsDetailView in list order. A new
                    // list object is assigned on every call, so the list box rebinds to the
                    // current GoodsList.
                    List<ShowGoodsDetailView> itemsList = new List<ShowGoodsDetailView>();
                    for (int i = 0; i < appGameMall.GoodsList.Count; i++)
                    {
                        itemsList.Add(new ShowGoodsDetailView(appGameMall.GoodsList[i]));
                    }
                    this.lbGoodsList.ItemsSource = itemsList;
                }
                else
                {
                    this.lbGoodsList.ItemsSource = new List<ShowGoodsDetailView>();
                }
            }
        }

        #endregion

        #region 文字提示

        /// <summary>
        /// 显示设置提示文字
        /// </summary>
        private void ShowSetToolTip()
        {

            //1a. 960x540
            if (GlobalTempVar.Pdata.Screen_hash.Width == 960)
            {
                // Only four screen sizes are recognised: 960x540, 1280x720, 800x600 and 540x960.
                // Any other size leaves the five text blocks with their XAML content. Each size
                // line is a localized label, a full-width colon, then width*height. For example,
                // at 960x540 the close-button line ends in 60*60.
                if (GlobalTempVar.Pdata.Screen_hash.Height == 540)
                {
                    ShowSetTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("MALL_SHANGCHENGSHEZHI")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_SHANGCHENGBEIJINGCHICUNWEI"), 960, 540),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_CHONGZHIXIANHUACHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_DASHANGZUOZHECHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GUANBIANNIUCHICUNWEI"), 60, 60));
                    return;
                }
            }
            //1b. 1280x720
            if (GlobalTempVar.Pdata.Screen_hash.Width == 1280)
            {
                // At 1280x720 the sizes scale up: background 1280*720, both top buttons 200*44 and
                // the close button 72*72. The heading uses the CUSTOMUI_GOODSINFO key rather than
                // MALL_SHANGCHENGSHEZHI.
                if (GlobalTempVar.Pdata.Screen_hash.Height == 720)
                {
                    ShowSetTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("CUSTOMUI_GOODSINFO")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_SHANGCHENGBEIJINGCHICUNWEI"), 1280, 720),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_CHONGZHIXIANHUACHICUNWEI"), 200, 44),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_DASHANGZUOZHECHICUNWEI"), 200, 44),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GUANBIANNIUCHICUNWEI"), 72, 72));
                    return;
                }
            }

            //2a. 800x600
            if (GlobalTempVar.Pdata.Screen_hash.Width == 800)
                if (GlobalTempVar.Pdata.Screen_hash.Height == 600)
                    ShowSetTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("CUSTOMUI_GOODSINFO")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_SHANGCHENGBEIJINGCHICUNWEI"), 800, 600),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_CHONGZHIXIANHUACHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_DASHANGZUOZHECHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GUANBIANNIUCHICUNWEI"), 60, 60));


            //2b. 540x960
            if (GlobalTempVar.Pdata.Screen_hash.Width == 540)
            {
                // The 800x600 branch above has no return, but a width of 800 cannot match this
                // check, so at most one branch writes the texts. Portrait 540x960 keeps the 160*36
                // and 60*60 button sizes and swaps the background to 540*960.
                if (GlobalTempVar.Pdata.Screen_hash.Height == 960)
                {
                    ShowSetTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("CUSTOMUI_GOODSINFO")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_SHANGCHENGBEIJINGCHICUNWEI"), 540, 960),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_CHONGZHIXIANHUACHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_DASHANGZUOZHECHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GUANBIANNIUCHICUNWEI"), 60, 60));
                    return;
                }
            }
        }

        /// <summary>
        /// 展示文字
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <param name="s3"></param>
        /// <param name="s4"></param>
        /// <param name="s5"></param>
        private void ShowSetTextTip(string s1, string s2, string s3, string s4, string s5)
        {
            // s1 is the heading and s2 to s5 are the size lines, written in order into txb_text1
            // through txb_text5.
            this.txb_text1.Text = s1;
            this.txb_text2.Text = s2;
            this.txb_text3.Text = s3;
            this.txb_text4.Text = s4;
            this.txb_text5.Text = s5;
        }


        /// <summary>
        /// 显示购买提示文字
        /// </summary>
        private void ShowBuyToolTip()
        {

            //1a. 960x540
            if (GlobalTempVar.Pdata.Screen_hash.Width == 960)
            {
                // Same four-size dispatch as ShowSetToolTip, but for the purchase dialogs, with
                // six lines: heading, tip background, confirm and cancel buttons, and the success
                // and fail images. In every branch the tip background, success image and fail
                // image all use the full screen size.
                if (GlobalTempVar.Pdata.Screen_hash.Height == 540)
                {
                    ShowBuyTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("MALL_GOUMAITISHI")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAITISHICHICUNWEI"), 960, 540),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUERENGOUMAICHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUXIAOGOUMAICHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAICHENGGONGCHICUNWEI"), 960, 540),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAISHIBAICHICUNWEI"), 960, 540));
                    return;
                }
            }
            //1b. 1280x720
            if (GlobalTempVar.Pdata.Screen_hash.Width == 1280)
            {
                if (GlobalTempVar.Pdata.Screen_hash.Height == 720)
                {
                    // Confirm and cancel are 184*40 at this size, unlike the 200*44 top buttons in
                    // the set hints.
                    ShowBuyTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("MALL_GOUMAITISHI")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAITISHICHICUNWEI"), 1280, 720),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUERENGOUMAICHICUNWEI"), 184, 40),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUXIAOGOUMAICHICUNWEI"), 184, 40),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAICHENGGONGCHICUNWEI"), 1280, 720),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAISHIBAICHICUNWEI"), 1280, 720));
                    return;
                }
            }

            //2a. 800x600
            if (GlobalTempVar.Pdata.Screen_hash.Width == 800)
                if (GlobalTempVar.Pdata.Screen_hash.Height == 600)
                    ShowBuyTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("MALL_GOUMAITISHI")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAITISHICHICUNWEI"), 800, 600),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUERENGOUMAICHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUXIAOGOUMAICHICUNWEI"), 160, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAICHENGGONGCHICUNWEI"), 800, 600),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAISHIBAICHICUNWEI"), 800, 600));


            //2b. 540x960
            if (GlobalTempVar.Pdata.Screen_hash.Width == 540)
            {
                if (GlobalTempVar.Pdata.Screen_hash.Height == 960)
                {
                    // Portrait 540x960 narrows confirm and cancel to 128*36, smaller than the
                    // 160*36 used at 960x540 and 800x600.
                    ShowBuyTextTip(
                    string.Format("{0}：", LangClass.GetResourceByKey("MALL_GOUMAITISHI")),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAITISHICHICUNWEI"), 540, 960),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUERENGOUMAICHICUNWEI"), 128, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_QUXIAOGOUMAICHICUNWEI"), 128, 36),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAICHENGGONGCHICUNWEI"), 540, 960),
                    string.Format("{0}：{1}*{2}", LangClass.GetResourceByKey("MALL_GOUMAISHIBAICHICUNWEI"), 540, 960));
                    return;
                }
            }
        }

        /// <summary>
        /// Six-line counterpart of ShowSetTextTip, filling txb_text21 through txb_text26 in
        /// parameter order.
        /// </summary>
        private void ShowBuyTextTip(string s1, string s2, string s3, string s4, string s5, string s6)
        {
            this.txb_text21.Text = s1;
            this.txb_text22.Text = s2;
            this.txb_text23.Text = s3;
            this.txb_text24.Text = s4;
            this.txb_text25.Text = s5;
            this.txb_text26.Text = s6;
        }


        #endregion

        #region 打开/关闭lognListControl

        private void btnMallDetail_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the model's current goods list together with the whole model.
            GoodsDetail bt = new GoodsDetail(appGameMall.GoodsList, appGameMall);
            // Only a true dialog result commits changes. On any other result this handler leaves
            // the model, list box and preview untouched.
            if (bt.ShowDialog().Value)//点击确认
            {
                // The dialog's edited list is deep-copied before it is stored, so the model does
                // not hold the dialog's own list object. The list box and preview are then rebuilt
                // from the stored copy.
                appGameMall.GoodsList = (List<MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass.GoodsDetailModel>)CommonClass.DeepCopy(bt.appGoodsDetailList);
                FillDetailList();
                RefreshMain();
            }
        }
        #endregion

        #region Set前页面文本框逻辑

        private void txtBtnMallBack_SetOver(object sender, EventArgs e)
        {
            // File-based settings are replaced as a whole. A new FileName is built from
            // EventNewClass.GetUIFrom on the control's TextEX and from the name
            // FileClass.GetSubFileName derives from that text and GlobalTempVar.ProjectPath.
            appGameMall.MallBack = new FileName(EventNewClass.GetUIFrom(txtBtnMallBack.TextEX), FileClass.GetSubFileName(txtBtnMallBack.TextEX, GlobalTempVar.ProjectPath));
            this.RefreshMain();
        }

        private void txtBtnRightHalf_SetOver(object sender, EventArgs e)
        {
            // Same rebuild as txtBtnMallBack_SetOver, applied to RightHalf. The control is
            // disabled on the 540x960 screen, so it is not edited there.
            appGameMall.RightHalf = new FileName(EventNewClass.GetUIFrom(txtBtnRightHalf.TextEX), FileClass.GetSubFileName(txtBtnRightHalf.TextEX, GlobalTempVar.ProjectPath));
            this.RefreshMain();
        }
        private void txtBtnBuyFlower_SetOver(object sender, EventArgs e)
        {
            // returns[0] holds the chosen button index. A missing AvgButtonIndex is created with
            // the index and two zeros. An existing one only has Index replaced, so its other
            // values stay as they were.
            int index = Convert.ToInt32(txtBtnBuyFlower.returns[0]);
            if (appGameMall.BuyFlower == null)
                appGameMall.BuyFlower = new AvgButtonIndex(index, 0, 0);
            else
                appGameMall.BuyFlower.Index = index;
            this.RefreshMain();
        }

        private void txtBtnCostAuthor_SetOver(object sender, EventArgs e)
        {
            // Same create-or-update pattern for the CostAuthor button entry.
            int index = Convert.ToInt32(txtBtnCostAuthor.returns[0]);
            if (appGameMall.CostAuthor == null)
                appGameMall.CostAuthor = new AvgButtonIndex(index, 0, 0);
            else
                appGameMall.CostAuthor.Index = index;
            this.RefreshMain();
        }
        private void txtBtnClosePic_SetOver(object sender, EventArgs e)
        {
            // Same create-or-update pattern for the ClosePic button entry.
            int index = Convert.ToInt32(txtBtnClosePic.returns[0]);

            if (appGameMall.ClosePic == null)
                appGameMall.ClosePic = new AvgButtonIndex(index, 0, 0);
            else
                appGameMall.ClosePic.Index = index;
            this.RefreshMain();
        }
        private void txtBtnBuyTips_SetOver(object sender, EventArgs e)
        {
            // BuyTips is rebuilt as a new FileName from the control text, like MallBack.
            appGameMall.BuyTips = new FileName(EventNewClass.GetUIFrom(txtBtnBuyTips.TextEX), FileClass.GetSubFileName(txtBtnBuyTips.TextEX, GlobalTempVar.ProjectPath));
            this.RefreshMain();
        }

        private void txtBtnConfirmBuy_SetOver(object sender, EventArgs e)
        {
            // ConfirmBuy follows the same create-or-update pattern. The preview's buy tip
            // therefore picks up the new index on its next display.
            int index = Convert.ToInt32(txtBtnConfirmBuy.returns[0]);

            if (appGameMall.ConfirmBuy == null)
                appGameMall.ConfirmBuy = new AvgButtonIndex(index, 0, 0);
            else
                appGameMall.ConfirmBuy.Index = index;
            this.RefreshMain();
        }
        private void txtBtnCancelBuy_SetOver(object sender, EventArgs e)
        {
            // CancelBuy follows the same create-or-update pattern as the other button entries.
            int index = Convert.ToInt32(txtBtnCancelBuy.returns[0]);

            if (appGameMall.CancelBuy == null)
                appGameMall.CancelBuy = new AvgButtonIndex(index, 0, 0);
            else
                appGameMall.CancelBuy.Index = index;
            this.RefreshMain();

        }
        private void txtBtnBuySuccess_SetOver(object sender, EventArgs e)
        {
            // The success and fail images are stored as FileName values, like the background.
            appGameMall.BuySuccess = new FileName(EventNewClass.GetUIFrom(txtBtnBuySuccess.TextEX), FileClass.GetSubFileName(txtBtnBuySuccess.TextEX, GlobalTempVar.ProjectPath));
            this.RefreshMain();
        }
        private void txtBtnBuyFail_SetOver(object sender, EventArgs e)
        {
            appGameMall.BuyFail = new FileName(EventNewClass.GetUIFrom(txtBtnBuyFail.TextEX), FileClass.GetSubFileName(txtBtnBuyFail.TextEX, GlobalTempVar.ProjectPath));
            this.RefreshMain();
        }

        #endregion

        #region 改变数量，刷新页面
        /// <summary>
        /// 统一刷新【商城目录】
        /// </summary>
        private void RefreshMain()
        {
            int count = Convert.ToInt32(this.nudCount.Value);
            // Every edit ends here: the preview control redraws from the whole model, not just the
            // changed field, and then SetApp(true) is raised so the owner is notified of the
            // change.
            this.mcGoodsLoad.DrawAll(appGameMall, true);
            SetApp(true);
        }

        private void nudCount_ValueChanged(object sender, EventArgs e)
        {
            Int32 value = Convert.ToInt32(this.nudCount.Value);
            // upCount is the count already applied, so a repeated value returns at once. This
            // includes the value BindTextButton writes into the spinner.
            if (upCount == value)
                return;
            // Counts outside 1–6 are ignored and upCount is left unchanged. For example, going
            // from 3 to 5 calls UpdateGoodsDetail(appGameMall, 5, 3), redraws, rebuilds the list
            // and stores 5. Going from 3 to 7 does nothing, and a later return to 3 then hits the
            // early return.
            if (value >= 1 && value <= 6)
            {
                GameMallClass.UpdateGoodsDetail(appGameMall, value, upCount);
                RefreshMain();
                FillDetailList();
                // upCount changes only after the model has been updated for the new count, so the
                // next change passes the correct previous count.
                upCount = value;
            }
        }

        #endregion

        #region 购买预览(设置)
        /// <summary>
        /// Clicking the preview label shows the purchase tip in the preview control from the
        /// current model's settings.
        /// </summary>
        private void lblPreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mcGoodsLoad.PreviewBuyTip(appGameMall);
        }

        #endregion
    }
}

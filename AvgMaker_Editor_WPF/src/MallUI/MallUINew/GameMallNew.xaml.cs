/*
 * Edits a mall screen model in a WPF user control, with picker buttons and number controls on one
 * side and a drag-and-drop preview built from BindItem entries on the other. Update is the entry
 * point: it stores the model, copies its values into the controls while isInte is raised, then
 * rebuilds the preview through RefreshMain, which refills the goods list and calls Init. Init
 * recreates allList and hands it to one SystemSetPic that lives on canvasPre for the control's
 * lifetime. Edits flow back into the shared appGameMall in two ways: the location callback matches
 * each item's tag string, and the control event handlers write their own fields. Dialogs that
 * return a new or changed model go through Update or RefreshMain again.
 */
using AvgMaker_Editor_WPF.Dialog;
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
using JalsaRia;
using static BrineLin.CommonClass;
using static MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar;

namespace AvgMaker_Editor_WPF.MallUI.MallUINew {
    /// <summary>
    /// GameMallNew.xaml 的交互逻辑
    /// </summary>
    public partial class GameMallNew : UserControl {

        /// <summary>
        /// The model every handler reads and writes; Update replaces it, and btnFormatSelect_Click
        /// swaps it in and may put the previous one back.
        /// </summary>
        public GameMallNewModel appGameMall = null;
        public ExecuteSetApp SetApp;
        /// <summary>
        /// Goods count the preview was last built for; nudCount_ValueChanged compares new values
        /// against it, and Init derives the page count from it.
        /// </summary>
        public int upCount = 0;
        private GameMallNewClass gameMallNewClass = new GameMallNewClass();
        /// <summary>
        /// Recreated empty by InitVar on every Init and passed as is to systemSetPic.Init.
        /// </summary>
        private Dictionary<BindItem, List<BindItem>> goodDictionary = null;
        /// <summary>
        /// Preview items for one Init pass; rebuilt from scratch each time, so items built from an
        /// earlier model do not linger.
        /// </summary>
        private List<BindItem> allList = null;
        /// <summary>
        /// Created once by InitSetPic and reused across every rebuild.
        /// </summary>
        private SystemSetPic systemSetPic = null;
        private BindItem mallBackBind = null;
        /// <summary>
        /// True only while Update fills the controls; the coordinate ValueChanged handlers return
        /// early while it is set, so those assignments neither move preview items nor write back
        /// into the model.
        /// </summary>
        private bool isInte = false;
        public GameMallNew() {
            InitializeComponent();
        }

        public delegate void ExecuteSetApp(bool f = true);

        /// <summary>
        /// 更新显示
        /// </summary>
        public void Update(GameMallNewModel gameMall) {
            // Order matters: BindTextButton runs before RefreshMain because it fills in null
            // PrePic and NextPic and sets upCount, and Init reads all three.
            isInte = true;
            appGameMall = gameMall;
            BindTextButton();
            RefreshMain();
            isInte = false;
        }

        /// <summary>
        /// Copies model values into the controls. An exception at any step inside the try skips the
        /// remaining assignments without notice, leaving those controls with their earlier values.
        /// </summary>
        private void BindTextButton() {
            if (null != appGameMall) {
                try {
                    tbBack.SetText(appGameMall.MallBack.name, true);
                    tbDecorate.SetText(appGameMall.DecorateBack.name, true);
                    // Oaf decorations are looked up under the Oafs folder and others under UI;
                    // tbDecorate_SetOver repeats the same switch when the picker changes.
                    if (appGameMall.IsUseOaf) {
                        tbDecorate.Oaf2 = appGameMall.IsUseOaf;               
                        tbDecorate.Oaf2Info = appGameMall.OafDetailInfo;
                        tbDecorate.FileIn = "Oafs";
                    }
                    else {
                        tbDecorate.FileIn = "UI";
                    }
                    // The close button picker is only set when its index exists in the button list
                    // that the window edits. Init separately falls back to button 0 for an out-of-range
                    // index, so the preview never indexes past the list.
                    if (appGameMall.ClosePic.Index < SystemGameWin.systemData.Buttons.Count) {
                        tbClose.SetText(appGameMall.ClosePic.Index);
                    }
                    nudX.Value = appGameMall.ClosePic.X;
                    nudY.Value = appGameMall.ClosePic.Y;
                    if (appGameMall.GoodList != null) {
                        // upCount is assigned before nudCount.Value, so any ValueChanged raised by
                        // that assignment finds equal counts in nudCount_ValueChanged and returns
                        // without resizing; that handler has no isInte check of its own.
                        upCount = appGameMall.GoodList.Count;
                        nudCount.Value = appGameMall.GoodList.Count;
                    }
                    // After this block and the next, PrePic and NextPic are not null, which the
                    // PrePic/NextPic SetOver and ValueChanged handlers rely on when they write
                    // fields without a null check.
                    if (null != appGameMall.PrePic) {
                        this.PrePicTextBtn.SetText(appGameMall.PrePic.Index);
                        this.PrePicXNumUpDown.Value = appGameMall.PrePic.X;
                        this.PrePicYNumUpDown.Value = appGameMall.PrePic.Y;
                    }
                    else {
                        //编辑器未授权，或者xml解析有误，重置PrePic位置信息
                        appGameMall.PrePic = new AvgButtonIndex(0, 0, 0);
                        this.PrePicTextBtn.SetText(0);
                        this.PrePicXNumUpDown.Value = 0;
                        this.PrePicYNumUpDown.Value = 0;
                    }
                    if (null != appGameMall.NextPic) {
                        this.NextPicTextBtn.SetText(appGameMall.NextPic.Index);
                        this.NextPicXNumUpDown.Value = appGameMall.NextPic.X;
                        this.NextPicYNumUpDown.Value = appGameMall.NextPic.Y;
                    }
                    else {
                        //编辑器未授权，或者xml解析有误，重置NextPic位置信息
                        appGameMall.NextPic = new AvgButtonIndex(0, 0, 0);
                        this.NextPicTextBtn.SetText(0);
                        this.NextPicXNumUpDown.Value = 0;
                        this.NextPicYNumUpDown.Value = 0;
                    }
                    //页数编辑进行初始化
                    appGameMall.PageFont = new FontProperty(Pdata.System.FontName, Pdata.System.FontSize, Pdata.System.FontColor_UI);
                    this.PageXNumUpDown.Value = appGameMall.PageX;
                    this.PageYNumUpDown.Value = appGameMall.PageY;
                }
                catch {
                }
            }
        }

        private void RefreshMain() {
            // The list box is refilled before the preview is rebuilt; both read the current
            // appGameMall.
            FillDetailList();
            Init();
        }
        /// <summary>
        /// Wraps each Good in a ShowGoodDetailView for the list box. With a null or empty list
        /// ItemsSource is not touched, so the list box keeps what it showed before.
        /// </summary>
        private void FillDetailList() {
            if (null != appGameMall && null != appGameMall.GoodList) {
                if (0 < appGameMall.GoodList.Count) {
                    List<ShowGoodDetailView> appGoodList = new List<ShowGoodDetailView>();
                    for (int i = 0; i < appGameMall.GoodList.Count; i++) {
                        appGoodList.Add(new ShowGoodDetailView(appGameMall.GoodList[i]));
                    }
                    //循环结束
                    lbGoodsList.ItemsSource = appGoodList;
                }
            }
        }

        /// <summary>
        /// Builds the preview in layers by ZIndex: mall background 1, decoration 2, goods area
        /// background 3, goods 4, flower count 11, and the close, previous and next buttons and
        /// page label 12. The tag string given to each BindItem, such as "Decorate" or
        /// "GoodWinFloor0", is what SystemSetPic_OnChangeLocation matches to route a drag back into
        /// the model.
        /// </summary>
        private void Init() {
            InitVar();
            InitSetPic();

            // The background item is not added to allList; it goes to systemSetPic.Init as a
            // separate argument.
            mallBackBind = new BindItem(BindType.Image, "UI\\" + appGameMall.MallBack.name, new System.Windows.Point() { X = 0, Y = 0 }, tbBack, null, null, "", false, false) { ZIndex = 1 };

            #region 显示顶层装饰背景图
            //显示顶层装饰背景图            
            if (appGameMall.IsUseOaf && null != appGameMall.OafDetailInfo && appGameMall.DecorateBack.name.Contains(".oaf2")) {
                GameMallNewClass.GetInitOafImage(appGameMall);
                BindItem decBind = new BindItem(BindType.Image, "Oafs\\" + appGameMall.DecorateBack.name, new System.Windows.Point() { X = appGameMall.Decorate_X, Y = appGameMall.Decorate_Y }, tbDecorate, new object[] { nudTempX, nudTempY }, null, "Decorate", true, false);
                decBind.IsCanMove = true;
                decBind.CanClick = true;
                decBind.ZIndex = 2;
                allList.Add(decBind);
            }
            else {
                BindItem decBind = new BindItem(BindType.Image, "UI\\" + appGameMall.DecorateBack.name, new System.Windows.Point() { X = appGameMall.Decorate_X, Y = appGameMall.Decorate_Y }, tbDecorate, new object[] { nudTempX, nudTempY }, null, "Decorate", true, false);
                decBind.IsCanMove = true;
                decBind.CanClick = true;
                decBind.ZIndex = 2;
                allList.Add(decBind);
            }

            #endregion

            #region 显示关闭按钮
            //显示关闭按钮
            AvgButton appCloseTb = SystemGameWin.systemData.Buttons[appGameMall.ClosePic.Index >= SystemGameWin.systemData.Buttons.Count ? 0 : appGameMall.ClosePic.Index];
            BindItem closePicBind = new BindItem(BindType.button, appCloseTb.NoneImage.name, new System.Windows.Point() { X = appGameMall.ClosePic.X, Y = appGameMall.ClosePic.Y }, this.tbClose, new object[] { nudX, nudY }, null, "CloseBtn", true, false);
            closePicBind.IsCanMove = true;
            closePicBind.CanClick = true;
            closePicBind.ZIndex = 12;
            allList.Add(closePicBind);
            #endregion

            #region 显示向前的按钮
            // Same fallback to button 0 as the close button.
            AvgButton appPreTb = SystemGameWin.systemData.Buttons[appGameMall.PrePic.Index >= SystemGameWin.systemData.Buttons.Count ? 0 : appGameMall.PrePic.Index];
            BindItem prePicBind = new BindItem(BindType.Image, "Button\\" + appPreTb.NoneImage.name, new System.Windows.Point() { X = appGameMall.PrePic.X, Y = appGameMall.PrePic.Y }, this.PrePicTextBtn, new object[] { PrePicXNumUpDown, PrePicYNumUpDown }, null, "PrePicBtn", true, false);
            prePicBind.CanClick = true;
            prePicBind.IsCanMove = true;
            prePicBind.ZIndex = 12;
            allList.Add(prePicBind);
            #endregion

            #region 显示向下的按钮
            AvgButton appNextTb = SystemGameWin.systemData.Buttons[appGameMall.NextPic.Index >= SystemGameWin.systemData.Buttons.Count ? 0 : appGameMall.NextPic.Index];
            BindItem nextPicBind = new BindItem(BindType.Image, "Button\\" + appNextTb.NoneImage.name, new System.Windows.Point() { X = appGameMall.NextPic.X, Y = appGameMall.NextPic.Y }, this.NextPicTextBtn, new object[] { NextPicXNumUpDown, NextPicYNumUpDown }, null, "NextPicBtn", true, false);
            nextPicBind.CanClick = true;
            nextPicBind.IsCanMove = true;
            nextPicBind.ZIndex = 12;
            allList.Add(nextPicBind);
            #endregion

            #region 显示页数
            // Pages hold six goods, rounded up: upCount 13 gives 13 / 6 = 2.17, ceiling 3, so the
            // label reads "1 / 3"; upCount 0 gives "1 / 0". The preview always shows page 1.
            int pageNumber = (int)Math.Ceiling((double)upCount / 6);
            // The string "page" stands where the other items pass their picker control.
            BindItem pageBind = new BindItem(BindType.Text, "1 / " + pageNumber, new System.Windows.Point() { X = appGameMall.PageX, Y = appGameMall.PageY }, "page", new object[] { PageXNumUpDown, PageYNumUpDown }, null, "page", true, false) {
                CanClick = true,
                IsCanMove = true,
                FontName = appGameMall.PageFont.Font_name,
                FontSize = appGameMall.PageFont.Font_Size,
                FontColor = appGameMall.PageFont.Font_color,
                ZIndex = 12
            };
            allList.Add(pageBind);
            #endregion

            #region 显示鲜花数目
            //显示鲜花数目
            BindItem flowerCountBind = new BindItem(BindType.Image, gameMallNewClass.GetFlowerBitmap(appGameMall.FlowerFont, GlobalTempVar.ProjectPath + @"\Graphics\UI\" + appGameMall.FlowerPic.name, 1, true, "剩余鲜花："), new System.Windows.Point() { X = appGameMall.FlowerOwn_X, Y = appGameMall.FlowerOwn_Y }, null, null, null, "SupFlower", true, false) {
                ZIndex = 11
            };
            allList.Add(flowerCountBind);
            #endregion

            #region 显示背景图片
            // Width and height come from the model and IsEqualZoom is off, so the zoom factors
            // below are computed for each axis on its own.
            BindItem goodAreaBackBind = new BindItem(BindType.Image, "UI\\" + appGameMall.GoodAreaBack.name, new System.Windows.Point() { X = appGameMall.GoodAreaBack_X, Y = appGameMall.GoodAreaBack_Y }, null, new object[] { nudTempX, nudTempY }, null, "GoodAreaBack", true, false) {
                Width = appGameMall.GoodAreaBack_W,
                Height = appGameMall.GoodAreaBack_H,
                IsCanMove = true,
                CanClick = true,
                IsEqualZoom = false,
                ZIndex = 3
            };
            goodAreaBackBind.PicShowZoomW = (float)GameMallNewClass.GetZoomW(goodAreaBackBind, appGameMall.GoodAreaBack_W);
            goodAreaBackBind.PicShowZoomH = (float)GameMallNewClass.GetZoomH(goodAreaBackBind, appGameMall.GoodAreaBack_H);

            allList.Add(goodAreaBackBind);
            #endregion

            #region 显示商品页的具体内容
            //显示商品页的具体内容
            int judgeCount = appGameMall.GoodList.Count > 6 ? 6 : appGameMall.GoodList.Count;
            for (int i = 0; i < judgeCount; i++) {
                BindItem goodWinFloorBind = new BindItem(BindType.Image, gameMallNewClass.CombineBitmap(appGameMall.GoodList[i], appGameMall), new System.Windows.Point() { X = appGameMall.GoodList[i].GoodBack_X, Y = appGameMall.GoodList[i].GoodBack_Y }, null, new object[] { nudTempX, nudTempY }, null, "GoodWinFloor" + i, true, false) {
                    Width = appGameMall.GoodList[i].GoodBack_W,
                    Height = appGameMall.GoodList[i].GoodBack_H,
                    IsCanMove = true,
                    CanClick = true,
                    ZIndex = 4
                };
                allList.Add(goodWinFloorBind);
            }
            #endregion
            systemSetPic.Init(mallBackBind, goodDictionary, allList);
        }

        /// <summary>
        /// 初始化所有变量
        /// </summary>
        private void InitVar() {
            this.goodDictionary = new Dictionary<BindItem, List<BindItem>>();
            this.allList = new List<BindItem>();
        }

        /// <summary>
        /// 初始化设置图片组件
        /// </summary>
        private void InitSetPic() {
            // Created only once, so the location handler is subscribed a single time and later
            // rebuilds do not add it again. Its size is taken from canvasPre at that moment.
            if (null == systemSetPic) {
                systemSetPic = new SystemSetPic() {
                    IsDialogParent = false,
                    Name = "setPic",
                    Width = this.canvasPre.Width,
                    Height = this.canvasPre.Height
                };
                systemSetPic.OnChangeLocation += SystemSetPic_OnChangeLocation;
                this.canvasPre.Children.Add(systemSetPic);
                Panel.SetZIndex(systemSetPic, 0);
            }
        }

        /// <summary>
        /// Writes a dragged item's position into the model by reading the two NumericUpDown
        /// controls stored in its BindControlsXY, chosen by its tag. Only an object of exactly type
        /// BindItem passes the check. The PrePicBtn, NextPicBtn and page tags match no branch here;
        /// their model fields are written by the ValueChanged handlers of their own number
        /// controls.
        /// </summary>
        private void SystemSetPic_OnChangeLocation(object sender, System.Windows.Input.MouseEventArgs e) {
            if (sender != null && sender.GetType() == typeof(BindItem)) {
                BindItem bindItem = (BindItem)sender;
                //更新装饰、商品区背景、关闭按钮、商品 拖动后的位置参数
                if ("Decorate".Equals(bindItem.BindData.ToString())) {
                    appGameMall.Decorate_X = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[0]).Value;
                    appGameMall.Decorate_Y = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[1]).Value;
                    return;
                }
                else if ("GoodAreaBack".Equals(bindItem.BindData.ToString())) {
                    appGameMall.GoodAreaBack_X = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[0]).Value;
                    appGameMall.GoodAreaBack_Y = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[1]).Value;
                    return;
                }
                else if ("CloseBtn".Equals(bindItem.BindData.ToString())) {
                    appGameMall.ClosePic.X = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[0]).Value;
                    appGameMall.ClosePic.Y = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[1]).Value;
                    return;
                }
                else if (!string.IsNullOrEmpty(bindItem.BindData.ToString()) && bindItem.BindData.ToString().Contains("GoodWinFloor")) {
                    // "GoodWinFloor" is 12 characters long, so the tag "GoodWinFloor3" gives
                    // Substring(12) = "3" and writes GoodList[3].
                    int index = Convert.ToInt32(bindItem.BindData.ToString().Substring("GoodWinFloor".Length));
                    appGameMall.GoodList[index].GoodBack_X = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[0]).Value;
                    appGameMall.GoodList[index].GoodBack_Y = (int)((NumericUpDown)((object[])bindItem.BindControlsXY)[1]).Value;
                    return;
                }
            }
        }

        /// <summary>
        /// 商品数量NumericUpDown值修改事件
        /// </summary>
        private void nudCount_ValueChanged(object sender, EventArgs e) {
            // A value outside MinValue to MaxValue is clamped and the handler returns at once, so
            // no resize is done with the out-of-range value.
            if (nudCount.Value < nudCount.MinValue) {
                this.nudCount.Value = nudCount.MinValue;
                return;
            }
            else if (nudCount.Value > nudCount.MaxValue) {
                this.nudCount.Value = nudCount.MaxValue;
                return;
            }
            else {
                // Example: going from 4 to 7 calls UpdateGoodsDetail(model, 7, 4), then sets
                // upCount to 7 before RefreshMain, so the page label is computed from 7 as "1 /
                // 2".
                int appCount = Convert.ToInt32(nudCount.Value);
                if (upCount == appCount) {
                    return;
                }
                else {
                    GameMallNewClass.UpdateGoodsDetail(appGameMall, appCount, upCount);
                    upCount = appCount;
                    RefreshMain();
                }
            }
        }

        /// <summary>
        /// 打开商城具体设置页面
        /// </summary>
        private void btnGoodSet_Click(object sender, RoutedEventArgs e) {
            // Unless the dialog returns true, the model and the preview are left as they were.
            GoodNewDetail gdDialog = new GoodNewDetail(this.appGameMall.GoodList, this.appGameMall);
            if (gdDialog.ShowDialog() == true) {
                this.appGameMall.GoodList = (List<Good>)CommonClass.DeepCopy(gdDialog.appGoodsDetailList);
                RefreshMain();
            }
        }

        /// <summary>
        /// 该按钮用于 直接选择版式
        /// </summary>
        private void btnFormatSelect_Click(object sender, RoutedEventArgs e) {
            GoodFormat gf = new GoodFormat((int)nudCount.Value, appGameMall);
            if (gf.ShowDialog().Value) {
                GameMallNewModel previousMall = this.appGameMall;
                this.appGameMall = gf.SelectFormat;
                // By this point appGameMall refers to the selected format. When the message below
                // rejects it, the previous model is put back, matching the controls, which keep
                // showing the old data.
                if (appGameMall.GoodList.Count < nudCount.Value) {
                    //版式的商品数量少于本地商品数量，提示无法套用
                    MELSAREL.MessageBox.MessageBoxEx msg = new MELSAREL.MessageBox.MessageBoxEx("", "应用提示", "本地商品数量大于版式商品数量，无法导入");
                    msg.ShowDialog();
                    this.appGameMall = previousMall;
                }
                else {
                    // A format with more goods than the local count is cut down to that count.
                    // With a count of 1 or 2 the first good is dropped before cutting: a six-good
                    // format with count 2 drops item 0, leaving 5, then RemoveRange(2, 3) keeps
                    // the original items 1 and 2. With count 4, RemoveRange(4, 2) keeps items 0 to
                    // 3.
                    if (appGameMall.GoodList.Count > nudCount.Value) {
                        if (nudCount.Value == 2 || nudCount.Value == 1) {
                            //判断是否是单个和两个一模一样的模板 发应该去除之前存在的默认模板					
                            appGameMall.GoodList.RemoveAt(0);
                            appGameMall.GoodList.RemoveRange((int)nudCount.Value, appGameMall.GoodList.Count - (int)nudCount.Value);
                        }
                        else {
                            appGameMall.GoodList.RemoveRange((int)nudCount.Value, appGameMall.GoodList.Count - (int)nudCount.Value);
                        }

                    }
                    // gf.SelectFormat is the object already held in appGameMall, so Update reloads
                    // the controls and the preview from the cut-down model.
                    Update(gf.SelectFormat);
                    this.tbBack.Focus();
                }

            }
        }

        /// <summary>
        /// 当前模式进行预览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFormatPreview_Click(object sender, RoutedEventArgs e) {
            //当前模式进行预览
            SeniorFormatPreview spre = new SeniorFormatPreview(this.appGameMall, chbPreviewGoodDetail.IsChecked.Value);
            // The preview dialog gets the model and the checkbox state; nothing is read back from
            // it.
            spre.ShowDialog();
        }

        /// <summary>
        /// 开启高级添加页面
        /// </summary>
        private void btnFormatSet_Click(object sender, RoutedEventArgs e) {
            SeniorFormat sft = new SeniorFormat(this.appGameMall);
            if (sft.ShowDialog() == true) {
                // Update switches appGameMall to the dialog's model first, so UpdataData receives
                // that new model.
                this.Update(sft.GameMallModelData);
                GlobalTempVar.UpdataData(appGameMall);
            }
        }

        #region 图片控件选中事件方法

        /// <summary>
        /// 点击选择商城背景图
        /// </summary>
        private void tbBack_SetOver(object sender, EventArgs e) {
            // Two helpers split the picked path into a FileName, and the preview background is
            // then swapped from the same picker.
            appGameMall.MallBack = new FileName(EventNewClass.GetUIFrom(this.tbBack.TextEX), RENVALOR.FileClass.GetSubFileName(this.tbBack.TextEX, GlobalTempVar.ProjectPath));
            systemSetPic.ChangeImgSource(this.tbBack);
        }


        /// <summary>
        /// 点击选择装饰背景
        /// </summary>
        private void tbDecorate_SetOver(object sender, EventArgs e) {
            appGameMall.DecorateBack = new FileName(EventNewClass.GetUIFrom(this.tbDecorate.TextEX), RENVALOR.FileClass.GetSubFileName(this.tbDecorate.TextEX, GlobalTempVar.ProjectPath));
            // IsUseOaf follows the picker, but OafDetailInfo is replaced only for an Oaf pick;
            // after a non-Oaf pick the old info stays in the model, and Init skips it because
            // IsUseOaf is false.
            appGameMall.IsUseOaf = tbDecorate.Oaf2; 
            if (appGameMall.IsUseOaf) {
                appGameMall.OafDetailInfo = tbDecorate.Oaf2Info;
                tbDecorate.FileIn = "Oafs";
            }
            else {
                tbDecorate.FileIn = "UI";
            }
            systemSetPic.ChangeImgSource(this.tbDecorate);
        }

        /// <summary>
        /// 点击选择向前按钮，进行
        /// </summary>
        private void PrePicTextBtn_SetOver(object sender, EventArgs e) {
            // returns[0] holds the chosen button index in the window's button list. It is stored
            // as is, with no range check.
            int fbid = Convert.ToInt32(this.PrePicTextBtn.returns[0]);
            appGameMall.PrePic.Index = fbid;
            systemSetPic.ChangeImgSource(this.PrePicTextBtn, SystemGameWin.systemData.Buttons);
        }


        /// <summary>
        /// 点击选择向下按钮
        /// </summary>
        private void NextPicTextBtn_SetOver(object sender, EventArgs e) {
            // Stored without a range check, as for the previous button; Init's fallback to button
            // 0 applies only to what the preview shows.
            int fbid = Convert.ToInt32(this.NextPicTextBtn.returns[0]);
            appGameMall.NextPic.Index = fbid;
            systemSetPic.ChangeImgSource(this.NextPicTextBtn, SystemGameWin.systemData.Buttons);
        }

        /// <summary>
        /// 点击选择关闭按钮
        /// </summary>
        private void tbClose_SetOver(object sender, EventArgs e) {
            int fbid = Convert.ToInt32(this.tbClose.returns[0]);
            // Unlike the previous and next pickers, this one creates ClosePic at position 0, 0
            // when it is null.
            if (null == appGameMall.ClosePic) {
                appGameMall.ClosePic = new AvgButtonIndex(fbid, 0, 0);
            }
            else {
                appGameMall.ClosePic.Index = fbid;
            }
            systemSetPic.ChangeImgSource(this.tbClose, SystemGameWin.systemData.Buttons);
        }
        #endregion

        #region 游标变化方法
        private void nudX_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            // Unlike the handlers below, the two close-button handlers only move the preview item;
            // the model's close position is written in SystemSetPic_OnChangeLocation under the
            // CloseBtn tag.
            systemSetPic.ChangeXYByNud(this.nudX, true, true, systemSetPic.IsSelectCanvas);
        }
        private void nudY_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(nudY, false, true, systemSetPic.IsSelectCanvas);
        }

        /// <summary>
        /// 向前XNumUpDown值修改事件
        /// </summary>
        private void PrePicXNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            // Moves the preview item first, then stores the value in the model; the next-button
            // and page-label handlers repeat the same pair of steps.
            systemSetPic.ChangeXYByNud(this.PrePicXNumUpDown, true);
            appGameMall.PrePic.X = (int)this.PrePicXNumUpDown.Value;
        }

        /// <summary>
        /// 向前YNumUpDown值修改事件
        /// </summary>
        private void PrePicYNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(this.PrePicYNumUpDown, false);
            appGameMall.PrePic.Y = (int)this.PrePicYNumUpDown.Value;
        }

        /// <summary>
        /// 向下XNumUpDown值修改事件
        /// </summary>
        private void NextPicXNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(this.NextPicXNumUpDown, true);
            appGameMall.NextPic.X = (int)this.NextPicXNumUpDown.Value;
        }

        /// <summary>
        ///向下YNumUpDown值修改事件
        /// </summary>
        private void NextPicYNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(this.NextPicYNumUpDown, false);
            appGameMall.NextPic.Y = (int)this.NextPicYNumUpDown.Value;
        }

        /// <summary>
        /// 页面XNumUpDown值修改事件
        /// </summary>
        private void PageXNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(this.PageXNumUpDown, true);
            appGameMall.PageX = (int)this.PageXNumUpDown.Value;
        }

        /// <summary>
        /// 本地页面YNumUpDown值修改事件
        /// </summary>
        private void PageYNumUpDown_ValueChanged(object sender, EventArgs e) {
            if (isInte) {
                return;
            }
            systemSetPic.ChangeXYByNud(this.PageYNumUpDown, false);
            appGameMall.PageY = (int)this.PageYNumUpDown.Value;
        }
        #endregion
        /// <summary>
        /// Tab控件值修改事件
        /// </summary>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Marks the routed SelectionChanged event handled, so handlers further up the tree for
            // the same event do not react to tab changes.
            e.Handled = true;
        }

        private void helpLink_Click(object sender, RoutedEventArgs e) {
            // Any failure opening the help page is logged with its message and stack trace and not
            // rethrown.
            try{
                WebClass.JumpTo6RWeb(318);
            }catch (Exception exp){
                LogClass.RuningLog(@"MainWindow-JIAOCHENGBTN_Click句柄操作异常，详细信息：" + exp.Message + "\r\n堆栈信息：" + exp.StackTrace);
            }
        }
    }
}

/*
 * Edits the layout of a CG viewing screen: a background, a grid of thumbnail slots (each a back
 * button plus a placeholder picture), a close button, a movable test message and a resizable
 * viewport. InitSetPic builds a SystemSetPic canvas scaled to the project screen, and Init, run on
 * Window_Loaded, builds BindItem lists from dataCg and hands them to it. Nud and picker handlers
 * write to dataCg and call into setPic; drags on setPic raise OnChangeLocation and OnChangeWH,
 * which copy the bound nud values back into dataCg. SetPost re-lays out the grid after column,
 * span or zoom changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using AvgMaker_Editor_WPF.Root;

using AvgMaker_Editor_WPF.Dialog.SystemGameWinControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.FileDataClass.ProjectNewDataClass;
using MELSAREL.AvgMaker.DataStructure.Setting_Hash;
using static MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using RENVALOR;
using MELSAREL.User;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// CGUI.xaml 的互動邏輯
    /// </summary>
    public partial class CGUI : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// The CGAppreciate being edited; handlers change it in place, so edits reach the caller's
        /// object until a reset swaps in a copy.
        /// </summary>
        public CGAppreciate dataCg;
        /// <summary>
        /// Deep copy taken in the constructor, used only by btnReset_Click as the state to restore.
        /// </summary>
        CGAppreciate beforeData;
        /// <summary>
        /// Supplies the button list that back and close button indexes point into; Init calls it
        /// unconditionally, so GetSystemData must be assigned before the window loads.
        /// </summary>
        public delegate MELSAREL.AvgMaker.DataStructure.CydeZa.SystemData GetSystem();
        /// <summary>
        /// True while Init runs; the ValueChanged and Click handlers return early while it is set,
        /// so the values Init writes into the controls are not pushed back into dataCg or setPic.
        /// </summary>
        bool isInit;
        public bool IsOK = false;
        /// <summary>
        /// Items passed to setPic as the plain list: the close button, the test message and, when
        /// enabled, the safe line.
        /// </summary>
        List<BindItem> bindList;//不包含圖片
        /// <summary>
        /// One back button item per thumbnail slot, in slot order; SetPost moves entry i to slot i.
        /// </summary>
        List<BindItem> bindBtnList;
        /// <summary>
        /// Placeholder pictures matching bindBtnList by index; SetPost reads both lists with the
        /// same index.
        /// </summary>
        List<BindItem> bindPicList;
        /// <summary>
        /// Buttons and pictures interleaved, as built by InitBackBtn, and passed to setPic.Init.
        /// </summary>
        List<BindItem> bindPicAddBtnList;//包含圖片   用于Set
        SystemSetPic setPic;
        /// <summary>
        /// d_x and d_y are the margins that centre the scaled screen inside gridImg; zoom is the
        /// factor from project screen pixels to gridImg pixels.
        /// </summary>
        double d_x, d_y, zoom = 1;
        public GetSystem GetSystemData;
        /// <summary>
        /// Only builds the canvas here; Init waits for Window_Loaded so that GetSystemData can be
        /// assigned after construction.
        /// </summary>
        public CGUI(CGAppreciate cg)
        {
            this.InitializeComponent();
            this.dataCg = cg;
            // The snapshot is independent of later edits to cg, so Reset can restore it even after
            // many changes.
            this.beforeData = (CGAppreciate)ProjectClass.DeepCopy(cg);
            this.InitSetPic();
        }
        private void InitSetPic()
        {
            // setPic is cleared first, so the block below always creates a fresh canvas and the
            // orange side masks are added on top of it.
            setPic = null;
            gridImg.Children.Clear();
            // Scale fits the screen height to the grid height. Example: gridImg 900x450 and a
            // 1280x720 screen give zoom = 450 / 720 = 0.625.
            zoom = (float)gridImg.Height / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;




            // Horizontal margin of the scaled screen: with the example above, (900 - 1280 * 0.625)
            // / 2 = (900 - 800) / 2 = 50.
            d_x = (gridImg.Width - (MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width) * zoom) / 2;
            // A screen wider than the grid after scaling would give a negative margin; it is
            // clamped to 0 so the masks get no negative width.
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (gridImg.Height - (MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height) * zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;
            if (setPic == null)
            {
                setPic = new SystemSetPic();
                setPic.IsDialogParent = false;
                setPic.Name = "setPic";
                // For a screen width of 540 or 800 the canvas takes just the scaled screen width
                // and is shifted right by d_x; for other widths it fills the whole grid.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setPic.Width = ((float)MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width) * zoom;
                    setPic.Height = gridImg.Height;
                    Canvas.SetLeft(setPic, d_x);
                }
                else
                {
                    setPic.Width = gridImg.Width;
                    setPic.Height = gridImg.Height;
                }
                setPic.Margin = new Thickness(0, 0, 0, 0);
                setPic.IsCanMoveGroup = true;
                // These events are how drags on the canvas reach dataCg; see
                // setPic_OnChangeLocation and setPic_OnChangeWH.
                setPic.OnChangeLocation += setPic_OnChangeLocation;
                setPic.OnChangeWH += setPic_OnChangeWH;
                gridImg.Children.Add(setPic);
                Panel.SetZIndex(setPic, 0);
            }

            // Two translucent rectangles cover the grid outside the scaled screen, each d_x wide,
            // and sit above setPic through ZIndex 1.
            RectangleGeometry rgL = new RectangleGeometry();
            rgL.Rect = new Rect(0, 0, d_x, gridImg.Height);
            System.Windows.Shapes.Path pathL = new System.Windows.Shapes.Path();
            pathL.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            pathL.Data = rgL;
            pathL.SnapsToDevicePixels = true;
            gridImg.Children.Add(pathL);
            Panel.SetZIndex(pathL, 1);
            RectangleGeometry rgR = new RectangleGeometry();
            // Right mask starts where the scaled screen ends: in the example, 50 + 800 = 850,
            // covering 850 to 900.
            rgR.Rect = new Rect(d_x + (int)(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, gridImg.Height);
            System.Windows.Shapes.Path pathR = new System.Windows.Shapes.Path();
            pathR.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            pathR.Data = rgR;
            pathR.SnapsToDevicePixels = true;
            gridImg.Children.Add(pathR);
            Panel.SetZIndex(pathR, 1);
        }
        /// <summary>
        /// Builds every BindItem from dataCg, passes them to setPic, then copies dataCg values into
        /// the controls; it runs again on Reset, so it recreates all lists first.
        /// </summary>
        private void Init()
        {
            isInit = true;
            bindList = new List<BindItem>();
            bindBtnList = new List<BindItem>();
            bindPicList = new List<BindItem>();
            bindPicAddBtnList = new List<BindItem>();
            // The background path is relative to the UI folder; the bound item below uses the same
            // path.
            txtBtnBackPic.SetText("UI\\" + this.dataCg.BackPic.name, true, -1);
            BindItem bindItemBc = new BindItem(BindType.Image, "UI\\" + this.dataCg.BackPic.name, new Point(0, 0), this.txtBtnBackPic, null, null, "", false, false, 0, 0, 0);
            // The close button is only bound inside this check on the back button's index, and
            // only when its own CloseButtonEx.Index is in range too.
            if (this.dataCg.BackButtonEx.Index >= 0 && this.dataCg.BackButtonEx.Index < this.GetSystemData().Buttons.Count)
            {
                // Only the bounds check matters here; ab itself is not read again in this method.
                AvgButton ab = GetSystemData().Buttons[this.dataCg.BackButtonEx.Index];

                this.txtBtnBackBtn.SetText(this.dataCg.BackButtonEx.Index);

                this.txtBtnClose.SetText(this.dataCg.CloseButtonEx.Index);
                if (this.dataCg.CloseButtonEx.Index >= 0 && this.dataCg.CloseButtonEx.Index < this.GetSystemData().Buttons.Count)
                {
                    BindItem bindItemClose = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[this.dataCg.CloseButtonEx.Index].NoneImage.name, new Point(dataCg.CloseButtonEx.X, dataCg.CloseButtonEx.Y), this.txtBtnClose, new object[] { this.nudCloseX, this.nudCloseY }, null, this.dataCg.CloseButtonEx, true, false, 0, 0, 0);
                    bindItemClose.CanClick = true;
                    bindItemClose.IsCanMove = true;
                    bindItemClose.ZIndex = 0;
                    this.bindList.Add(bindItemClose);
                }
            }
            // Must run before setPic.Init, since it fills bindPicAddBtnList, which setPic.Init
            // receives.
            InitBackBtn();

            //"移动字体框"  位置|拉伸
            BindItem bindItemLoc = new BindItem(BindType.Text, "", new Point(this.dataCg.Viewport.X, this.dataCg.Viewport.Y), null, new object[] { this.nudoX, this.nudoY }, null, this.dataCg.Viewport, true, true, 0, 0, 0);
            // The viewport item alone gets width, height and WH nud bindings, which makes it the
            // one item setPic_OnChangeWH can resize.
            bindItemLoc.Width = this.dataCg.Viewport.Width;
            bindItemLoc.Height = this.dataCg.Viewport.Height;
            bindItemLoc.BindControlsWH = new object[] { this.nudWidth, this.nudHeight };

            //"测试文字"  仅移动
            BindItem bindItemMsg = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_CHENGGUANGCESHIWENZI"), new Point(this.dataCg.X, this.dataCg.Y), "msg", new object[] { this.nudMsgX, this.nudMsgY }, chbShowMsg, "text", true, false, 0, 0, 0);
            // Tagged "text" as its bound data, so setPic_OnChangeLocation writes its position to
            // dataCg.X and dataCg.Y.
            bindItemMsg.CanClick = true;
            bindItemMsg.IsCanMove = true;
            bindItemMsg.ZIndex = 0;
            bindItemMsg.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
            this.bindList.Add(bindItemMsg);

            // A safe-line overlay is added only when the user ratio is nonzero.
            if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem bindItemSafeLine = MainClass.GetSafeLineBindItem();
                this.bindList.Add(bindItemSafeLine);
            }
            // Hands over background, viewport, grid items and the other items; the lists are
            // shared, not rebuilt, so later edits to them are seen by setPic.
            setPic.Init(bindItemBc, bindItemLoc, this.bindPicAddBtnList, this.bindList, null);


            // These assignments run while isInit is true, so their ValueChanged handlers do
            // nothing.
            nudMaxCol.Value = this.dataCg.Column;
            nudRowSpan.Value = this.dataCg.SpanRow;
            nudColSpan.Value = this.dataCg.SpanCol;
            nudCloseX.Value = this.dataCg.CloseButtonEx.X;
            nudCloseY.Value = this.dataCg.CloseButtonEx.Y;
            nudMsgX.Value = this.dataCg.X;
            nudMsgY.Value = this.dataCg.Y;
            nudPicX.Value = this.dataCg.Cg_x;
            nudPicY.Value = this.dataCg.Cg_y;
            nudZoom.Value = dataCg.Zoom;
            this.txtBtnNonePic.SetText("System\\" + this.dataCg.Nopic.name, true, -1);
            // The message position nuds are enabled only when the message is shown, matching
            // chbShowMsg_Click.
            this.nudMsgX.IsEnabled = this.dataCg.IsMessage;
            this.nudMsgY.IsEnabled = this.dataCg.IsMessage;
            chbShowMsg.IsChecked = this.dataCg.IsMessage;

            this.nudoX.Value = this.dataCg.Viewport.X;
            this.nudoY.Value = this.dataCg.Viewport.Y;
            this.nudWidth.Value = this.dataCg.Viewport.Width;
            this.nudHeight.Value = this.dataCg.Viewport.Height;


            // Applies the checkbox state to the items after setPic has them, then SetPost places
            // the grid slots, before isInit is cleared.
            setPic.ChangeImgVisible(chbShowMsg);
            SetPost();
            isInit = false;
        }
        /// <summary>
        /// 繪製各圖片Bindata
        /// </summary>
        private void InitBackBtn()
        {
            // Lists are cleared rather than replaced, so setPic still holds the same list objects
            // after a rebuild.
            bindBtnList.Clear();
            bindPicList.Clear();
            bindPicAddBtnList.Clear();
            int XIndex = 0, YIndex = 0;
            Point startLocBtn = new Point(0, 0);
            // At most 20 slots are shown: 25 CGs yield 20 button and picture pairs.
            int maxCnt = this.dataCg.CGs.Count;
            if (maxCnt > 20)
            {
                maxCnt = 20;
            }

            for (int i = 0; i < maxCnt; i++)
            {
                // Slot positions fill row by row. Example: Column 4, SpanCol 150, SpanRow 120,
                // back button at (10, 20): i = 4 lands on column 0, row 1, at (10, 140).
                startLocBtn = this.GetStartXY(XIndex, YIndex);
                XIndex = XIndex + 1;
                // With Column 0 or 1 the index wraps after every item, so each slot gets its own
                // row.
                if (XIndex >= this.dataCg.Column)
                {
                    XIndex = 0;
                    YIndex = YIndex + 1;
                }


                // If the back button index is out of range no slots are built at all, leaving both
                // lists empty and SetPost with nothing to move.
                if (this.dataCg.BackButtonEx.Index >= 0 && this.dataCg.BackButtonEx.Index < this.GetSystemData().Buttons.Count)
                {
                    //添加Btn
                    BindItem btnBackBtn = new BindItem(BindType.Image, "Button\\" + this.GetSystemData().Buttons[this.dataCg.BackButtonEx.Index].NoneImage.name, startLocBtn, this.txtBtnBackBtn, null, null, "", false, false, 0, 0, 0);
                    this.bindBtnList.Add(btnBackBtn);
                    //添加“设置”Btn
                    bindPicAddBtnList.Add(btnBackBtn);
                    //添加Pic
                    BitmapImage src = dataCg.Nopic.name == "" ? SystemSetPic.GetRandomPic(ProjectPath + "\\Graphics\\Background\\") : ImageClass.LoadBitmapSource(ProjectPath + "\\Graphics\\System\\" + dataCg.Nopic.name);
                    // When no image is found the slot gets only its button, and no picture at that
                    // index.
                    if (src != null)
                    {

                        // Tagged "zoomPic", so drags write dataCg.Cg_x and Cg_y; the slot origin
                        // is passed alongside the picture's own offset.
                        BindItem btnBackPic = new BindItem(BindType.Image, src, new Point(this.dataCg.Cg_x, this.dataCg.Cg_y), this.txtBtnNonePic, new object[] { this.nudPicX, this.nudPicY }, null, "zoomPic", true, false, (int)startLocBtn.X, (int)startLocBtn.Y, 3);
                        // Zoom comes from dataCg and stays linked to nudZoom for later changes.
                        btnBackPic.PicShowZoom = (float)dataCg.Zoom;
                        btnBackPic.BindControlsZoom = this.nudZoom;
                        btnBackPic.CanClick = true;
                        btnBackPic.IsCanMove = true;
                        btnBackPic.ZIndex = 1;
                        this.bindPicList.Add(btnBackPic);
                        //添加“设置”Pic
                        this.bindPicAddBtnList.Add(btnBackPic);

                    }

                }
            }
        }

        /// <summary>
        /// Raised by setPic after a drag; the new position is read from the item's bound nuds, not
        /// from the mouse args.
        /// </summary>
        private void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            BindItem bItem = (BindItem)sender;
            if (bItem != null)
            {
                // Items without XY nuds report (0, 0), but every branch below either rechecks for
                // the nuds or matches a tag whose item has them.
                int locX = 0, locY = 0;
                if (bItem.BindControlsXY != null)
                {
                    object[] obj = (object[])bItem.BindControlsXY;
                    locX = (int)(((NumericUpDown)obj[0]).Value);
                    locY = (int)(((NumericUpDown)obj[1]).Value);
                }
                // The bound data selects the target: AvgButtonIndex and Viewport objects are
                // changed in place, while string tags name dataCg fields.
                if (bItem.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex hashData = (AvgButtonIndex)bItem.BindData;//传值
                    if (bItem.BindControlsXY != null)//同步改变nud数值
                    {
                        hashData.X = locX;
                        hashData.Y = locY;
                    }
                }
                else if (bItem.BindData.GetType() == typeof(Viewport))
                {
                    Viewport hashData = (Viewport)bItem.BindData;//传值
                    if (bItem.BindControlsXY != null)//同步改变nud数值
                    {
                        hashData.X = locX;
                        hashData.Y = locY;
                    }
                }

                else if (bItem.BindData.GetType() == typeof(string))
                {
                    // Only "text" and "zoomPic" are handled; the back buttons and background carry
                    // "", which matches no case and changes nothing.
                    string type = bItem.BindData.ToString();
                    switch (type)
                    {
                        case "text":
                            this.dataCg.X = locX;
                            this.dataCg.Y=locY;
                            break;
                        case "zoomPic":
                            this.dataCg.Cg_x = locX;
                            this.dataCg.Cg_y = locY;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Raised by setPic after a resize; only a Viewport item takes the new size, read from its
        /// width and height nuds.
        /// </summary>
        private void setPic_OnChangeWH(object sender, MouseEventArgs e)
        {
            BindItem bItem = (BindItem)sender;
            // Without WH nuds the size stays 0 by 0.
            int locW = 0, locH = 0;
            if (bItem.BindControlsWH != null)
            {
                object[] obj = (object[])bItem.BindControlsWH;
                locW = (int)(((NumericUpDown)obj[0]).Value);
                locH = (int)(((NumericUpDown)obj[1]).Value);
            }
            if (bItem.BindData.GetType() == typeof(Viewport))
            {
                Viewport hashData = (Viewport)bItem.BindData;//传值
                if (bItem.BindControlsXY != null)//同步改变nud数值
                {
                    hashData.Width = locW;
                    hashData.Height = locH;
                }
            }
        }
        /// <summary>
        /// Moves each slot to the grid position for its index, using the current Column and spans,
        /// without rebuilding any items.
        /// </summary>
        private void SetPost()
        {
            // Any exception stops the loop and is discarded, leaving the dialog open.
            try
            {
                int XIndex = 0, YIndex = 0;
                Point startLocBtn = new Point(0, 0);
                // The slot walk matches InitBackBtn, so button i and picture i get the same slot
                // as when they were built.
                for (int i = 0; i < bindBtnList.Count; i++)
                {
                    startLocBtn = this.GetStartXY(XIndex, YIndex);
                    XIndex = XIndex + 1;
                    if (XIndex >= this.dataCg.Column)
                    {
                        XIndex = 0;
                        YIndex = YIndex + 1;
                    }
                    // The button takes the slot point as its position, and its picture takes the
                    // same point through ChangeDxyByBindItem.
                    setPic.ChangeXYByBindItem(bindBtnList[i], startLocBtn, true);
                    setPic.ChangeDxyByBindItem(bindPicList[i], startLocBtn, true);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Slot origin is the back button position plus one span per column and row; spans may be
        /// any int, including 0 or negative values.
        /// </summary>
        private Point GetStartXY(int col, int row)
        {
            int x = this.dataCg.BackButtonEx.X + (this.dataCg.SpanCol * col);
            int Y = this.dataCg.BackButtonEx.Y + (this.dataCg.SpanRow * row);
            return new Point(x, Y);
        }
        #region GUI编辑事件
        /// <summary>
        /// Init runs here rather than in the constructor, after the window exists and GetSystemData
        /// has been assigned.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("SYSGAME_CGJIANSHANGJIEMIANSHEZHI");// "CG鉴赏界面设置";
            this.Init();
        }

        private void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            // The picker returns a full path; only the part below the project path is stored.
            String childpath = txtBtnBackPic.returns[0];
            dataCg.BackPic = new FileName(FileClass.GetSubFileName(childpath, ProjectPath));
            setPic.ChangeImgSource(txtBtnBackPic, null, "", null, false, false);
        }

        private void txtBtnBackBtn_SetOver(object sender, EventArgs e)
        {
            // The picker returns the chosen button index as text; it is stored as is, and later
            // bounds checks decide whether the button is drawn.
            int index = Convert.ToInt32(txtBtnBackBtn.returns[0]);
            this.dataCg.BackButtonEx.Index = index;
            // Updates the image of every item bound to txtBtnBackBtn, from the list GetSystemData
            // returns.
            setPic.ChangeImgSource(txtBtnBackBtn, this.GetSystemData().Buttons, ProjectPath, null, false, false);
        }

        /// <summary>
        /// Column, row span and column span handlers store the new value and re-lay out the slots
        /// with SetPost.
        /// </summary>
        private void nudMaxCol_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            this.dataCg.Column = (int)this.nudMaxCol.Value;
            this.SetPost();

        }

        private void nudRowSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            this.dataCg.SpanRow = (int)this.nudRowSpan.Value;
            this.SetPost();

        }

        private void nudColSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            this.dataCg.SpanCol = (int)this.nudColSpan.Value;
            this.SetPost();
        }

        /// <summary>
        /// Stores the close button index and refreshes its image from
        /// SystemGameWin.systemData.Buttons.
        /// </summary>
        private void txtBtnClose_SetOver(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(txtBtnClose.returns[0]);
            this.dataCg.CloseButtonEx.Index = index;
            setPic.ChangeImgSource(txtBtnClose, SystemGameWin.systemData.Buttons, ProjectPath, null, false, false);

        }

        /// <summary>
        /// The first flag picks the axis: true for X here, false in the Y handlers.
        /// </summary>
        private void nudCloseX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudCloseX, true, true, false, true);

        }

        private void nudCloseY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudCloseY, false, true, false, true);

        }

        private void nudoX_ValueChanged(object sender, EventArgs e)
        {

            if (isInit || setPic == null)
            {
                return;
            }
            // The X and Y handlers for the viewport pass true as the fourth flag, where the close
            // button, message and picture handlers pass false.
            setPic.ChangeXYByNud(nudoX, true, true, true, true);

        }

        private void nudoY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudoY, false, true, true, true);
        }

        /// <summary>
        /// Width passes true and height passes false as the first flag, the same way X and Y do.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeWHByNud(nudWidth, true, true, true);
        }

        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeWHByNud(nudHeight, false, true, true);
        }
        /// <summary>
        /// Previews the current layout held by setPic.
        /// </summary>
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            setPic.PreviewThis(null, false, 0);

        }

        private void txtBtnNonePic_SetOver(object sender, EventArgs e)
        {
            // A null result means the picker was cleared.
            if (txtBtnNonePic.returns != null)
            {
                String childpath = (String)txtBtnNonePic.returns[0];
                dataCg.Nopic = new FileName(FileClass.GetSubFileName(childpath, ProjectPath));
            }
            else
            {
                // Clearing the picker leaves an empty name, as a new CG screen has; InitBackBtn
                // then shows a random background.
                dataCg.Nopic = new FileName("");
            }
            setPic.ChangeImgSource(txtBtnNonePic, null, "", null, false, false);
        }

        /// <summary>
        /// Clamps the zoom to 0 to 1000, hands it to setPic, stores it as an int, then re-lays out
        /// the grid; errors are discarded.
        /// </summary>
        private void nudZoom_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (isInit || setPic == null)
                {
                    return;
                }
                // Example: entering 1500 is set back to 1000 before it reaches setPic or dataCg.
                if (nudZoom.Value > 1000)
                {
                    nudZoom.Value = 1000;
                }
                if (nudZoom.Value < 0)
                {
                    nudZoom.Value = 0;
                }
                setPic.ChangeZoomByNud(nudZoom, false, false);
                dataCg.Zoom = (int)nudZoom.Value;
                SetPost();
            }
            catch
            {
            }

        }

        private void nudMsgX_ValueChanged(object sender, EventArgs e)
        {

            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudMsgX, true, true, false, true);

        }

        private void nudMsgY_ValueChanged(object sender, EventArgs e)
        {

            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudMsgY, false, true, false, true);
        }

        private void nudPicX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudPicX, true, true, false, true);
        }

        private void nudPicY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudPicY, false, true, false, true);

        }

        /// <summary>
        /// IsOK stays false when the window closes any other way, so the caller can tell OK apart.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            IsOK = true;
            this.Close();
        }

        /// <summary>
        /// Keeps IsMessage, the message nuds and the item visibility in step with the checkbox.
        /// </summary>
        private void chbShowMsg_Click(object sender, RoutedEventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }

            NumericUpDown hMsgX = nudMsgX;
            NumericUpDown hMsgY = nudMsgY;
            CheckBox st = (CheckBox)sender;
            bool bo;
            // One chained assignment stores the checked state in dataCg.IsMessage, bo and the Y
            // nud.
            hMsgY.IsEnabled = bo = this.dataCg.IsMessage = chbShowMsg.IsChecked.Value;
            hMsgX.IsEnabled = bo;
            setPic.ChangeImgVisible(st);
        }

        /// <summary>
        /// Restores the snapshot and rebuilds everything from it; Init already calls SetPost, so
        /// the layout is applied twice.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // A fresh copy is made each time, so beforeData stays untouched for later resets;
            // dataCg then no longer refers to the object passed to the constructor.
            this.dataCg = (CGAppreciate)ProjectClass.DeepCopy(beforeData);
            Init();
            SetPost();
        }

        /// <summary>
        /// Closes without setting IsOK, but edits already made to dataCg remain in it.
        /// </summary>
        private void btnQx_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}

/*
 * Runs a WPF dialog for laying out a BGMAppreciate screen: background, a grid of up to 20 track
 * buttons with name text, a close button, a placeholder picture, a message text and a viewport.
 * The constructor keeps a deep-copy snapshot for Reset and builds a scaled SystemSetPic preview.
 * Window_Loaded then calls Init, which wraps each element in a BindItem and hands them to the
 * preview. Numeric controls push edits into the preview, and preview drag events write positions
 * back into dataBgm. GetSystemData must be assigned before the window loads, because Init calls
 * it.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Input;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// BGMUI.xaml 的交互逻辑
    /// </summary>
    public partial class BGMUI : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// The object being edited. It starts as the caller's instance, so edits change it in
        /// place. After Reset it becomes a new copy, so callers should read this field rather than
        /// keep the original reference.
        /// </summary>
        public BGMAppreciate dataBgm;
        /// <summary>
        /// Snapshot taken at construction. Reset copies from it and never edits it, so every Reset
        /// returns to the same state.
        /// </summary>
        private BGMAppreciate beforeData;
        /// <summary>
        /// True while Init fills the controls. Most change handlers return early while it is set,
        /// so loading values does not push them back into the preview.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Set only by the OK button. Cancel and closing the window leave it false, but they do not
        /// undo edits already written to dataBgm.
        /// </summary>
        public bool IsOK = false;
        /// <summary>
        /// Free-standing preview items: the close button, the message text and, when enabled, the
        /// safe line.
        /// </summary>
        private List<BindItem> bindList;
        /// <summary>
        /// Button images for the track grid, in grid order. SetPost walks this list by index
        /// alongside bindMsgList.
        /// </summary>
        private List<BindItem> bindBtnList;
        /// <summary>
        /// Name-text items, one per entry in bindBtnList at the same index, because InitBackBtn
        /// always adds them in pairs.
        /// </summary>
        private List<BindItem> bindMsgList;
        /// <summary>
        /// The button and name items interleaved, in the form passed to setPic.Init.
        /// </summary>
        private List<BindItem> bindMsgAddBtnList;
        private SystemSetPic setPic;
        /// <summary>
        /// Left and top offsets of the scaled screen inside gridImg, clamped to zero.
        /// </summary>
        double d_x = 0, d_y = 0;
        public delegate SystemData GetSystem();

        public GetSystem GetSystemData;
        /// <summary>
        /// Scale from project screen pixels to preview pixels, fitted to the grid height.
        /// </summary>
        private double zoom = 1;
        public BGMUI(BGMAppreciate bgm)
        {
            this.InitializeComponent();
            this.dataBgm = bgm;
            // Copied before any editing, so the snapshot holds the values the dialog opened with.
            this.beforeData = (BGMAppreciate)ProjectClass.DeepCopy(bgm);
            InitSetPic();
        }

        /// <summary>
        /// Builds the preview control and draws the two side bars, clearing gridImg first. Example:
        /// grid 600x400 with a 540x800 screen gives zoom 400/800 = 0.5, a scaled width of 270, d_x
        /// = (600-270)/2 = 165 and d_y = 0.
        /// </summary>
        private void InitSetPic()
        {
            setPic = null;
            this.gridImg.Children.Clear();
            zoom = (float)this.gridImg.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (this.gridImg.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
            d_x = (d_x < 0) ? 0 : d_x;

            d_y = (this.gridImg.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
            d_y = (d_y < 0) ? 0 : d_y;
            //设置图像
            if (setPic == null)
            {
                setPic = new SystemSetPic();
                setPic.IsDialogParent = false;
                setPic.Name = "setPic";
                // For these two screen widths the preview is narrowed to the scaled screen width
                // and shifted right by d_x. Any other width fills the whole grid.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoom;
                    setPic.Height = this.gridImg.Height;

                    Canvas.SetLeft(setPic, d_x);
                }
                else
                {
                    setPic.Width = this.gridImg.Width;
                    setPic.Height = this.gridImg.Height;
                }
                this.setPic.Margin = new Thickness(0, 0, 0, 0);
                setPic.IsCanMoveGroup = true;
                // These events are how drags in the preview reach dataBgm, through
                // setPic_OnChangeLocation and setPic_OnChangeWH.
                setPic.OnChangeLocation += setPic_OnChangeLocation;
                setPic.OnChangeWH += setPic_OnChangeWH;
                this.gridImg.Children.Add(setPic);
                Panel.SetZIndex(setPic, 0);
            }
            //绘制左黑边
            RectangleGeometry rg = new RectangleGeometry();
            // Z-index 1 keeps the bars above the preview at 0. This bar covers the margin from 0
            // to d_x.
            rg.Rect = new Rect(0, 0, d_x, this.gridImg.Height);
            Path path = new Path();
            path.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path.Data = rg;
            path.SnapsToDevicePixels = true;
            this.gridImg.Children.Add(path);
            Panel.SetZIndex(path, 1);

            //绘制右黑边
            RectangleGeometry rg2 = new RectangleGeometry();
            // Starts where the scaled screen ends. With the example numbers it starts at 165 + 270
            // = 435, is 165 wide, and so reaches the grid's right edge at 600.
            rg2.Rect = new Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, this.gridImg.Height);
            Path path2 = new Path();
            path2.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path2.Data = rg2;
            path2.SnapsToDevicePixels = true;
            this.gridImg.Children.Add(path2);
            Panel.SetZIndex(path2, 1);
        }

        /// <summary>
        /// Rebuilds every BindItem from dataBgm and loads the controls. It runs on load and again
        /// on Reset, with isInit set so the control setters do not echo back.
        /// </summary>
        private void Init()
        {
            isInit = true;

            //初始化
            this.bindList = new List<BindItem>();

            this.bindBtnList = new List<BindItem>();
            this.bindMsgList = new List<BindItem>();
            this.bindMsgAddBtnList = new List<BindItem>();

            //背景
            this.txtBtnBackPic.SetText("UI\\" + this.dataBgm.BackPic.name, true);
            // The background is not put in bindList. It is passed to setPic.Init as its own
            // argument.
            BindItem back = new BindItem(BindType.Image, "UI\\" + this.dataBgm.BackPic.name, new Point(0, 0), this.txtBtnBackPic);

            //返回按钮
            if (this.dataBgm.ButtonEx.Index >= 0 && this.dataBgm.ButtonEx.Index < this.GetSystemData().Buttons.Count)
            {
                AvgButton b = this.GetSystemData().Buttons[this.dataBgm.ButtonEx.Index];
                this.txtBtnBackBtn.SetText(this.dataBgm.ButtonEx.Index >= this.GetSystemData().Buttons.Count ? "" : (b.Name), false, this.dataBgm.ButtonEx.Index);

                // The close button needs its own valid index too. Without one, its text is left
                // empty and no preview item is made.
                bool closeValid = this.dataBgm.CloseButtonEx.Index >= 0 && this.dataBgm.CloseButtonEx.Index < this.GetSystemData().Buttons.Count;
                this.txtBtnClose.SetText(!closeValid ? "" : (this.GetSystemData().Buttons[this.dataBgm.CloseButtonEx.Index].Name), false, this.dataBgm.CloseButtonEx.Index);

                if (closeValid)
                {
                    // Carries CloseButtonEx itself as BindData, so setPic_OnChangeLocation can
                    // write dragged coordinates straight into it.
                    BindItem close = new BindItem(BindType.Image, "Button\\" + this.GetSystemData().Buttons[this.dataBgm.CloseButtonEx.Index].NoneImage.name, new Point(dataBgm.CloseButtonEx.X, dataBgm.CloseButtonEx.Y), this.txtBtnClose, new object[] { nudCloseX, nudCloseY }, null, dataBgm.CloseButtonEx, true);
                    close.IsCanMove = true;
                    close.CanClick = true;
                    this.bindList.Add(close);
                }
            }
            //设置无音频图片
            BitmapSource noImgPic = this.dataBgm.NoPic.name == "" ?
                 //背景图片，系统图片设置为空时，随机挑选部分背景作为展示
                 SystemSetPic.GetRandomPic(GlobalTempVar.ProjectPath + @"\Graphics\Background\") :
                 ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\System\" + this.dataBgm.NoPic.name);
            // The "zoomPic" tag is the BindData string that setPic_OnChangeLocation maps to P_x
            // and P_y. cbShowPic ties the item's visibility to that checkbox.
            BindItem noPic = new BindItem(BindType.Image, noImgPic == null ? new BitmapImage() : noImgPic, new Point(this.dataBgm.P_x, this.dataBgm.P_y), this.txtBtnNonePic, new object[] { nudPicX, nudPicY }, cbShowPic, "zoomPic", true);
            noPic.IsCanMove = true;
            noPic.CanClick = true;
            // The "text" tag maps this item's drags to dataBgm.X and Y.
            BindItem font = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_CHENGGUANGCESHIWENZI"), new Point(this.dataBgm.X, this.dataBgm.Y), "msg", new object[] { nudMsgX, nudMsgY }, cbShowInfo, "text", true);
            font.CanClick = true;
            font.IsCanMove = true;
            font.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
            bindList.Add(font);

            InitBackBtn();

            // The viewport carries the Viewport object as BindData, and its size is bound to
            // nudWidth and nudHeight. It is passed to setPic.Init on its own rather than through
            // bindList.
            BindItem vp = new BindItem(BindType.Text, "", new Point(this.dataBgm.Viewport.X, this.dataBgm.Viewport.Y), null, new object[] { nudoX, nudoY }, null, this.dataBgm.Viewport, true, true);
            vp.Width = this.dataBgm.Viewport.Width;
            vp.Height = this.dataBgm.Viewport.Height;
            vp.BindControlsWH = new object[] { nudWidth, nudHeight };
            // A zero ratio means no safe line is drawn.
            if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem safeLine = MainClass.GetSafeLineBindItem();
                bindList.Add(safeLine);
            }
            this.setPic.Init(back, vp, this.bindMsgAddBtnList, this.bindList, noPic);
            this.nudMaxCol.Value = this.dataBgm.Column;
            this.nudRowSpan.Value = this.dataBgm.SpanRow;
            this.nudColSpan.Value = this.dataBgm.SpanCol;

            nudCloseX.Value = this.dataBgm.CloseButtonEx.X;
            nudCloseY.Value = this.dataBgm.CloseButtonEx.Y;
            this.txtNoneName.Text = this.dataBgm.NoName;
            nudMsgX.Value = this.dataBgm.X;
            nudMsgY.Value = this.dataBgm.Y;
            nudPicX.Value = this.dataBgm.P_x;
            nudPicY.Value = this.dataBgm.P_y;
            nudBtnNameX.Value = this.dataBgm.N_x;
            nudBtnNameY.Value = this.dataBgm.N_y;
            this.txtBtnNonePic.SetText("System\\" + this.dataBgm.NoPic.name, true);
            nudMsgX.IsEnabled = this.dataBgm.IsMsg;
            nudMsgY.IsEnabled = this.dataBgm.IsMsg;
            nudPicX.IsEnabled = this.dataBgm.IsPic;
            nudPicY.IsEnabled = this.dataBgm.IsPic;
            txtBtnNonePic.IsEnabled = this.dataBgm.IsPic;
            this.cbShowPic.IsChecked = dataBgm.IsPic;
            this.cbShowInfo.IsChecked = dataBgm.IsMsg;
            this.nudoX.Value = this.dataBgm.Viewport.X;
            this.nudoY.Value = this.dataBgm.Viewport.Y;
            this.nudWidth.Value = this.dataBgm.Viewport.Width;
            this.nudHeight.Value = this.dataBgm.Viewport.Height;

            // Applies the checkbox states just loaded, because the click handlers do not run when
            // IsChecked is set in code.
            this.setPic.ChangeImgVisible(this.cbShowPic);
            this.setPic.ChangeImgVisible(this.cbShowInfo);

            // Places the grid buttons and their name text from the current Column and span values.
            SetPost();
            isInit = false;
        }
        /// <summary>
        /// Rebuilds the paired button and name lists from dataBgm.BGMs. A wrap at Column puts, for
        /// example, 7 tracks with Column 3 in rows of 3, 3 and 1. If Column is zero or less, every
        /// button goes on its own row in column 0.
        /// </summary>
        private void InitBackBtn()
        {
            this.bindBtnList.Clear();
            this.bindMsgList.Clear();
            this.bindMsgAddBtnList.Clear();
            int currentCol = 0;
            int currentRow = 0;

            /*******
             * 不能铺满全屏，最多显示20个按钮
             *     1 2 3 4 5 6 7 8 9 10
             *     1
             *     2
             *     3
             *     4
             *     5
             *     6
             *     7
             *     8
             *     9
             *     10
             */
            Point p = new Point(0, 0);
            int maxCount = dataBgm.BGMs.Count;
            // The preview shows at most 20 buttons however many tracks exist.
            if (maxCount > 20)
            {
                maxCount = 20;
            }
            for (int i = 0; i < maxCount; i++)
            {
                p = GetStartXY(currentCol, currentRow);

                currentCol++;
                if (currentCol >= dataBgm.Column)
                {
                    currentCol = 0;
                    currentRow++;
                }
                // With an invalid button index the loop still runs but adds nothing, so both lists
                // stay empty and SetPost does nothing.
                if (dataBgm.ButtonEx.Index >= 0 && dataBgm.ButtonEx.Index < this.GetSystemData().Buttons.Count)
                {
                    BindItem bgmbtn = new BindItem(BindType.Image, "Button\\" + this.GetSystemData().Buttons[dataBgm.ButtonEx.Index].NoneImage.name, p, this.txtBtnBackBtn);

                    this.bindBtnList.Add(bgmbtn);
                    this.bindMsgAddBtnList.Add(bgmbtn);

                    // The name text keeps its own N_x and N_y offset. The trailing arguments pass
                    // the button's grid position, and the "buttonName" tag maps drags to N_x and
                    // N_y.
                    BindItem font = new BindItem(BindType.Text, this.dataBgm.NoName, new Point(dataBgm.N_x, dataBgm.N_y), this.txtNoneName, new object[] { nudBtnNameX, nudBtnNameY }, null, "buttonName", true,false,(int)p.X,(int)p.Y,3);
                    font.IsCanMove = true;
                    font.CanClick = true;
                    font.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
                    bindMsgList.Add(font);
                    bindMsgAddBtnList.Add(font);
                }
            }
        }

        /// <summary>
        /// Called by the preview after an item moves. It reads the new coordinates from the item's
        /// bound NumericUpDown pair, not from the mouse event. It then stores them by BindData
        /// type: CloseButtonEx for AvgButtonIndex, the Viewport object, or the dataBgm field named
        /// by a string tag.
        /// </summary>
        private void setPic_OnChangeLocation(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BindItem bLs = (BindItem)sender;
            if (bLs != null)
            {
                int xX = 0; int yY = 0;
                // Items without bound controls keep 0,0. For the object types those zeros are
                // never written.
                if (bLs.BindControlsXY != null)
                {
                    xX = (int)((NumericUpDown)((object[])bLs.BindControlsXY)[0]).Value;
                    yY = (int)((NumericUpDown)((object[])bLs.BindControlsXY)[1]).Value;
                }
                if (bLs.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex B = (AvgButtonIndex)bLs.BindData;
                    if (bLs.BindControlsXY != null)
                    {
                        B.X = xX;
                        B.Y = yY;
                    }
                }
                else if (bLs.BindData.GetType() == typeof(Viewport))
                {
                    Viewport VP = (Viewport)bLs.BindData;
                    if (bLs.BindControlsXY != null)
                    {
                        VP.X = xX;
                        VP.Y = yY;
                    }
                }
                else if (bLs.BindData.GetType() == typeof(string))
                {

                    string type = bLs.BindData.ToString();
                    switch (type)
                    {
                        case "text":
                            this.dataBgm.X = xX;
                            this.dataBgm.Y = yY;
                            break;
                        case "zoomPic":
                            this.dataBgm.P_x = xX;
                            this.dataBgm.P_y = yY;
                            break;
                        // A dragged name text sets a single shared offset, which applies to the
                        // name under every grid button.
                        case "buttonName":
                            this.dataBgm.N_x = xX;
                            this.dataBgm.N_y = yY;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Called after a resize in the preview. Only a Viewport item stores its width and height,
        /// taken from the bound width and height controls.
        /// </summary>
        private void setPic_OnChangeWH(object sender, MouseEventArgs e)
        {
            BindItem bLs = (BindItem)sender;

            int W = 0;
            int H = 0;
            if (bLs.BindControlsWH != null)
            {
                W = (int)((NumericUpDown)((object[])bLs.BindControlsWH)[0]).Value;
                H = (int)((NumericUpDown)((object[])bLs.BindControlsWH)[1]).Value;
            }
            if (bLs.BindData.GetType() == typeof(Viewport))
            {
                Viewport VP = (Viewport)bLs.BindData;
                if (bLs.BindControlsXY != null)
                {
                    VP.Width = W;
                    VP.Height = H;
                }
            }
        }
        /// <summary>
        /// Moves existing grid items without rebuilding them, using the same column wrap as
        /// InitBackBtn. The name text at the same index is moved by the same grid point through
        /// ChangeDxyByBindItem.
        /// </summary>
        private void SetPost()
        {
            int currentCol = 0;
            int currentRow = 0;
            Point p = new Point(0, 0);
            for (int i = 0; i < this.bindBtnList.Count; i++)
            {
                p = GetStartXY(currentCol, currentRow);
                currentCol++;
                if (currentCol >= dataBgm.Column)
                {
                    currentCol = 0;
                    currentRow++;
                }
                setPic.ChangeXYByBindItem(this.bindBtnList[i], p);
                setPic.ChangeDxyByBindItem(this.bindMsgList[i],p);
            }
        }

        /// <summary>
        /// Grid cell origin. Example: ButtonEx at (10,20), SpanCol 100 and SpanRow 50 put column 2,
        /// row 1 at (210,70).
        /// </summary>
        private Point GetStartXY(int col, int row)
        {
            int x = dataBgm.ButtonEx.X + dataBgm.SpanCol * col;
            int y = dataBgm.ButtonEx.Y + dataBgm.SpanRow * row;

            return new Point(x, y);
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Init runs here rather than in the constructor, after the caller has had the chance
            // to set GetSystemData.
            this.LblTitle = LangClass.GetResourceByKey("SYSGAME_BGMJIANSHANGSHEZHI");
            Init();
        }

        /// <summary>
        /// 背景图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            // Stores the chosen path relative to the project folder, then refreshes only the
            // preview image.
            string filePath = txtBtnBackPic.returns[0];

            this.dataBgm.BackPic = new FileName(filePath.GetSubFileName(GlobalTempVar.ProjectPath));
            this.setPic.ChangeImgSource(txtBtnBackPic, null, "");
        }
        /// <summary>
        /// The three grid settings each store their value and reposition the buttons through
        /// SetPost, without rebuilding the lists.
        /// </summary>
        private void nudMaxCol_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            dataBgm.Column = (int)nudMaxCol.Value;
            SetPost();
        }
        private void nudRowSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            dataBgm.SpanRow = (int)nudRowSpan.Value;
            SetPost();
        }
        private void nudColSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            dataBgm.SpanCol = (int)nudColSpan.Value;
            SetPost();
        }
        private void txtBtnBackBtn_SetOver(object sender, EventArgs e)
        {
            // The picker returns the button index as text, which is parsed here.
            int index = Convert.ToInt32(txtBtnBackBtn.returns[0]);
            dataBgm.ButtonEx.Index = index;
            setPic.ChangeImgSource(txtBtnBackBtn, this.GetSystemData().Buttons, GlobalTempVar.ProjectPath);
        }

        private void txtBtnClose_SetOver(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(txtBtnClose.returns[0]);
            dataBgm.CloseButtonEx.Index = index;
            // Refreshes the close-button image from SystemGameWin.systemData's button list.
            setPic.ChangeImgSource(txtBtnClose, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath);
        }

        /// <summary>
        /// Coordinate handlers pass their control to the preview, which finds the BindItem bound to
        /// it. The first flag is true for an X control and false for a Y control. The resulting
        /// move reaches dataBgm through setPic_OnChangeLocation.
        /// </summary>
        private void nudCloseX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudCloseX, true, true, false, true);
        }

        private void nudCloseY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudCloseY, false, true, false, true);
        }

        private void nudoX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudoX, true, true, true, true);
        }

        private void nudoY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudoY, false, true, true, true);
        }

        /// <summary>
        /// Size changes follow the same route, reaching the viewport through setPic_OnChangeWH.
        /// </summary>
        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeWHByNud(nudWidth, true, true, true);
        }

        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeWHByNud(nudHeight, false, true, true);
        }


        private void nudMsgX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudMsgX, true, true, false, true);
        }

        private void nudMsgY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudMsgY, false, true, false, true);
        }

        private void nudPicX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudPicX, true, true, false, true);
        }

        private void nudPicY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudPicY, false, true, false, true);
        }

        private void nudBtnNameX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudBtnNameX, true, true, false, true);
        }

        private void nudBtnNameY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null) return;
            setPic.ChangeXYByNud(nudBtnNameY, false, true, false, true);
        }

        /// <summary>
        /// Has no isInit guard, so it also runs when Init loads the text. There it writes back the
        /// NoName just loaded and updates every name item.
        /// </summary>
        private void txtNoneName_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataBgm.NoName = txtNoneName.Text;
            setPic.ChangeBitmapText(txtNoneName);
        }


        /// <summary>
        /// Null returns clear NoPic to an empty name, as a new screen has.
        /// </summary>
        private void txtBtnNonePic_SetOver(object sender, EventArgs e)
        {
            if (this.txtBtnNonePic.returns != null)
            {
                string filePath = txtBtnNonePic.returns[0];

                this.dataBgm.NoPic = new FileName(filePath.GetSubFileName(GlobalTempVar.ProjectPath));
            }
            else
            {
                this.dataBgm.NoPic = new FileName("");
            }
            this.setPic.ChangeImgSource(txtBtnNonePic, null, "");
        }

        /// <summary>
        /// Replaces dataBgm with a new copy of the snapshot, so edits made after this point never
        /// touch beforeData. Init rebuilds the items on the existing preview control.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            this.dataBgm = (BGMAppreciate)ProjectClass.DeepCopy(this.beforeData);
            Init();
            SetPost();
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            setPic.PreviewThis();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close so that code reading IsOK after the dialog returns sees true.
            this.IsOK = true;
            this.Close();
        }

        private void btnQx_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The chained assignment stores IsPic and enables the X control. The Y control and the
        /// picture picker follow the same checked value.
        /// </summary>
        private void cbShowPic_Click(object sender, RoutedEventArgs e)
        {
            if (isInit || setPic == null) return;

            nudPicX.IsEnabled = dataBgm.IsPic = this.cbShowPic.IsChecked.Value;
            nudPicY.IsEnabled = this.cbShowPic.IsChecked.Value;
            txtBtnNonePic.IsEnabled = this.cbShowPic.IsChecked.Value;
            CheckBox cb = (sender as CheckBox);

            // The preview hides or shows the item that was bound to this checkbox in Init.
            this.setPic.ChangeImgVisible(cb);
        }

        private void cbShowInfo_Click(object sender, RoutedEventArgs e)
        {
            if (isInit || setPic == null) return;
            // Stores IsMsg and enables the message position controls, which are greyed out while
            // the message is hidden.
            nudMsgX.IsEnabled = dataBgm.IsMsg = this.cbShowInfo.IsChecked.Value;
            nudMsgY.IsEnabled = this.cbShowInfo.IsChecked.Value;
            CheckBox cb = (sender as CheckBox);

            this.setPic.ChangeImgVisible(cb);
        }
    }
}

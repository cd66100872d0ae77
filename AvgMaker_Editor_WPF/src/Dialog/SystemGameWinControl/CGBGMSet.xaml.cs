/*
 * Edits a project's CG appreciation and BGM appreciation settings and shows a live layout preview
 * of each. The host assigns GetSystemData and usually SetApp, then calls Update with the two
 * settings objects. InitCG and InitBGM turn those objects into layered BindItem lists and hand
 * them to two SystemSetPic previews that InitSetPic builds from the constructor; the lists hold
 * the background, close button, a grid of slot buttons, captions, a viewport frame and an optional
 * safe line. Selecting a list entry fills the detail fields, and edits to those fields write
 * straight back into the selected CGItem or BGMItem and patch the preview by key or index. Layout
 * dialogs work on deep copies and replace dataCG or dataBGM only when confirmed, while cut, copy,
 * paste, delete and resize change the lists in place.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CGData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using BGMData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using User = MELSAREL.User;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// CGBGMSet.xaml 的交互逻辑
    /// </summary>
    public partial class CGBGMSet : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so gridCGImg and gridBGMImg exist for InitSetPic. The
        /// six BindItem lists are created here once and afterwards only cleared and refilled, so
        /// every Init call on a preview receives the same list objects.
        /// </summary>
        public CGBGMSet()
        {
            InitializeComponent();
            bindCGBtnList = new List<BindItem>();
            bindCGList = new List<BindItem>();
            bindCGPicAddBtnList = new List<BindItem>();
            bindBGMBtnList = new List<BindItem>();
            bindBGMList = new List<BindItem>();
            bindBGMPicAddBtnList = new List<BindItem>();
            InitSetPic();
        }
        /// <summary>
        /// Callback the host supplies to apply changed settings; ShowCGUI and ShowBGMUI invoke it
        /// with its default argument true after a layout dialog is confirmed.
        /// </summary>
        public delegate void ExecuteSetApp(bool f = true);
        /// <summary>
        /// Supplies the project's SystemData, whose Buttons list resolves every button image in the
        /// previews.
        /// </summary>
        public delegate SystemData GetSystem();

        /// <summary>
        /// Optional; both dialog paths check it for null before calling it.
        /// </summary>
        public ExecuteSetApp SetApp;
        /// <summary>
        /// Required before Update, InitCG or InitBGM run: it is called without a null check,
        /// including on each pass of the slot loops in InitBackCGBtn and InitBackBGMBtn.
        /// </summary>
        public GetSystem GetSystemData;
        /// <summary>
        /// Settings being edited; replaced wholesale when a layout dialog is confirmed, otherwise
        /// mutated in place by the field handlers and the list commands.
        /// </summary>
        public CGAppreciate dataCG;        //基本数据
        public BGMAppreciate dataBGM;      //基本数据
        CollectTypeEnum appCollectType;     //鉴赏种类
        /// <summary>
        /// Preview scale factors set in InitSetPic: grid height divided by the project screen
        /// height.
        /// </summary>
        double zoomCG = 1, zoomBGM = 1;     //缩放比率
        /// <summary>
        /// Left offsets that centre the scaled screen horizontally inside the preview grid, clamped
        /// at zero.
        /// </summary>
        double d_x_CG, d_x_BGM;              // 起始缩放坐标
        /// <summary>
        /// Created once by InitSetPic; InitCG passes it fresh item lists on each rebuild.
        /// </summary>
        private SystemSetPic setCGPic;           //预览控件
        /// <summary>
        /// CG preview items other than the slot grid: close button, the selected CG's caption and
        /// the safe line.
        /// </summary>
        private List<BindItem> bindCGList;              //背景图片
        private List<BindItem> bindCGBtnList;
        /// <summary>
        /// One frame button and one CG thumbnail per slot, refilled by InitBackCGBtn.
        /// </summary>
        private List<BindItem> bindCGPicAddBtnList; //add到设置区的按钮和背景
        private SystemSetPic setBGMPic;           //预览控件
        /// <summary>
        /// BGM preview items other than the slot grid: close button, per-slot pictures, the
        /// selected item's message and the safe line.
        /// </summary>
        private List<BindItem> bindBGMList;              //背景图片
        private List<BindItem> bindBGMBtnList;
        /// <summary>
        /// One frame button and one name caption per slot, refilled by InitBackBGMBtn.
        /// </summary>
        private List<BindItem> bindBGMPicAddBtnList; //add到设置区的按钮和背景
        /// <summary>
        /// Set by GetShowCountCG to the number of visible rows times the column count.
        /// </summary>
        private int showCount;             //一页最大显示数
        public bool isInit;                 //时候已经刚刚初始化过了

        /// <summary>
        /// Host entry point: stores both settings objects and rebuilds both previews, so
        /// GetSystemData must already be assigned.
        /// </summary>
        public void Update(CGAppreciate cg, BGMAppreciate bgm)
        {
            dataCG = cg;
            dataBGM = bgm;
            InitCG();
            InitBGM();
        }

        /// <summary>
        /// Adapter matching the dialogs' own GetSystem delegate type, so CGUI and BGMUI get
        /// whatever SystemData the host returns at the moment they ask.
        /// </summary>
        private SystemData GetSystemDataCGBGM()
        {
            return GetSystemData();
        }

        /// <summary>
        /// Rebuilds the CG list and preview from dataCG. Order matters: bindCGList is cleared first
        /// because InitBackCGBtn appends the selected caption to it, the list is filled and its
        /// selection set before InitBackCGBtn reads dlcCG.SelectedIndex, and setCGPic.Init comes
        /// last, once every list is complete.
        /// </summary>
        public void InitCG()
        {
            bindCGList.Clear();
            dlcCG.InitList(dataCG.CGs);
            // With an empty list the selection stays as InitList left it; InitBackCGBtn then
            // treats a negative index as 0.
            if (dlcCG.Items.Count > 0)
            {
                dlcCG.SelectedIndex = 0;
            }
            GetShowCountCG();

            //背景
            BindItem b1 = new BindItem(BindType.Image, "UI\\" + dataCG.BackPic.name, new Point(0, 0));
            // The background image sits at the origin with ZIndex -4, the lowest value used here;
            // frames and the close button use -3 and captions -2.
            b1.ZIndex = -4;
            //关闭按钮
            BindItem bindClose;
            // The close button is added only when its index lies inside the project's Buttons
            // list; otherwise the preview shows no close button.
            if (dataCG.CloseButtonEx.Index >= 0 && dataCG.CloseButtonEx.Index < GetSystemData().Buttons.Count)
            {
                BindItem bindBackButton = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[dataCG.CloseButtonEx.Index].NoneImage.name, 
                    new Point(dataCG.CloseButtonEx.X, dataCG.CloseButtonEx.Y));
                bindBackButton.IsCanMove = false;
                bindBackButton.ZIndex = -3;
                bindCGList.Add(bindBackButton);
            }
            // Must follow the selection step above, since the selected index decides which CG's
            // caption is added.
            InitBackCGBtn(dlcCG.SelectedIndex);

            //视区范围
            bindClose = new BindItem(BindType.Text, "", new Point(dataCG.Viewport.X, dataCG.Viewport.Y));
            // Despite its name, bindClose holds the viewport frame: an empty text item sized to
            // dataCG.Viewport, fixed in place and not clickable.
            bindClose.Width = dataCG.Viewport.Width;
            bindClose.Height = dataCG.Viewport.Height;
            bindClose.IsCanMove = false;
            bindClose.CanClick = false;
            // A safe-line overlay is added only when the user's SafeLineRatio is non-zero.
            if (User.GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem safeLine = AvgMaker_Editor_WPF.Root.MainClass.GetSafeLineBindItem();
                bindCGList.Add(safeLine);
            }
            // Background, viewport frame, slot items and the remaining items reach the preview as
            // four separate arguments.
            setCGPic.Init(b1, bindClose, bindCGPicAddBtnList, bindCGList);
        }

        /// <summary>
        /// Lays out one slot per CG in a grid dataCG.Column wide, filling each row left to right;
        /// with Column 3, the fourth CG (i = 3) lands at col 0, row 1. When the back button index
        /// is out of range, col and row still advance but no items are added for any slot.
        /// </summary>
        private void InitBackCGBtn(int selectIndex)
        {
            bindCGPicAddBtnList.Clear();
            int col = 0;
            int row = 0;
            Point s;
            Point p;
            // A negative selection, as from an empty or unselected list, is treated as the first
            // item.
            if (selectIndex < 0)
                selectIndex = 0;
            int i = 0;
            while (i < dataCG.CGs.Count)
            {
                //先初始化缩略图
                s = GetStartCGXY(col, row);
                // s is the slot's frame position and p its thumbnail position, offset by Cg_x and
                // Cg_y. Example: BackButtonEx at (100, 50), SpanCol 200, SpanRow 150 and offset
                // (10, 10) put slot col 1, row 1 at s = (300, 200) and p = (310, 210).
                p = GetStartCGBackXY(col, row);
                col++;
                // A Column of 0 or less makes this true after every slot, so each CG then gets its
                // own row.
                if (col >= dataCG.Column)
                {
                    col = 0;
                    row++;
                }
                // A missing NoneImage yields an empty file name rather than an exception, so a
                // button without an image still produces a slot.
                if (dataCG.BackButtonEx.Index >= 0 && dataCG.BackButtonEx.Index < GetSystemData().Buttons.Count)
                {
                    BindItem bindBackButton = new BindItem(BindType.Image, "Button\\" + (GetSystemData().Buttons[dataCG.BackButtonEx.Index].NoneImage == null ? "" : GetSystemData().Buttons[dataCG.BackButtonEx.Index].NoneImage.name), s);
                    bindBackButton.ZIndex = -3;
                    bindCGPicAddBtnList.Add(bindBackButton);
                    //缩略图
                    BindItem bindCGPic = new BindItem(BindType.Image, "Background\\" + (dataCG.CGs[i].CGpath == null ? "" : dataCG.CGs[i].CGpath.name), p, txtBtnCGPic, null, null, i);
                    // The thumbnail is tied to txtBtnCGPic and its index i, the same pair later
                    // ChangeImgSource calls pass through GetCGIndex, and is scaled by dataCG.Zoom.
                    bindCGPic.PicShowZoom = (float)dataCG.Zoom;
                    bindBackButton.ZIndex = -2;
                    bindCGPicAddBtnList.Add(bindCGPic);
                    //缩略图文字
                    if (dataCG.IsMessage)
                    {
                        // Only the selected CG's message is shown, at the fixed point dataCG.X,
                        // dataCG.Y, keyed "CGMessage" plus its index.
                        if (selectIndex == i)
                        {
                            Point pM = new Point(dataCG.X, dataCG.Y);
                            BindItem bindCGMessage = new BindItem(BindType.Text, (string.IsNullOrEmpty(dataCG.CGs[i].Message) ? "" : dataCG.CGs[i].Message), pM, txtCgMessage, null, null, "CGMessage" + i.ToString());
                            bindCGMessage.ZIndex = -2;
                            bindCGMessage.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
                            bindCGList.Add(bindCGMessage);
                        }
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// BGM counterpart of InitBackCGBtn, using ButtonEx as the grid origin and N_x, N_y as the
        /// name offset. Each slot adds a frame and a name caption keyed "BGMName" plus its index,
        /// which txtBGMName_TextChanged updates through ChangeText; pictures and the selected
        /// message go to bindBGMList instead.
        /// </summary>
        private void InitBackBGMBtn(int selectIndex)
        {
            bindBGMPicAddBtnList.Clear();
            //绘制按钮
            int col = 0;
            int row = 0;
            Point s;
            Point p;
            if (selectIndex < 0)//缺省为0
                selectIndex = 0;
            int i = 0;
            while (i < dataBGM.BGMs.Count)
            {
                //先初始化缩略图
                s = GetStartBGMXY(col, row);
                p = GetStartBGMBackXY(col, row);
                col++;
                if (col >= dataBGM.Column)
                {
                    col = 0;
                    row++;
                }
                if (dataBGM.ButtonEx.Index >= 0 && dataBGM.ButtonEx.Index < GetSystemData().Buttons.Count)
                {
                    BindItem bindButton = new BindItem(BindType.Image, "Button\\" + (GetSystemData().Buttons[dataBGM.ButtonEx.Index].NoneImage == null ? "" : GetSystemData().Buttons[dataBGM.ButtonEx.Index].NoneImage.name), s);
                    bindButton.ZIndex = -3;
                    bindBGMPicAddBtnList.Add(bindButton);
                    //缩略图文字
                    BindItem bindCGMessage = new BindItem(BindType.Text, (string.IsNullOrEmpty(dataBGM.BGMs[i].Name) ? "" : dataBGM.BGMs[i].Name), new Point(p.X, p.Y), txtBGMName, null, null, "BGMName" + i.ToString());
                    bindCGMessage.ZIndex = -2;
                    bindCGMessage.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
                    bindBGMPicAddBtnList.Add(bindCGMessage);

                    // When IsPic is set, every slot adds its picture at the same point P_x, P_y,
                    // each tagged with its own index i, matching the index later ChangeImgSource
                    // calls pass.
                    if (dataBGM.IsPic)
                    {
                        Point pP = new Point(dataBGM.P_x, dataBGM.P_y);
                        BindItem bindPictureMessage = new BindItem(BindType.Image, "System\\" + (dataBGM.BGMs[i].BitmapPath == null ? "" : dataBGM.BGMs[i].BitmapPath.name), pP, txtBtnBGMPic, null, null, i);
                        bindPictureMessage.ZIndex = -1;
                        bindBGMList.Add(bindPictureMessage);
                    }
                    if (dataBGM.IsMsg)
                    {
                        // As with CG, only the selected item's message is added, keyed
                        // "BGMMessage" plus its index.
                        if (selectIndex == i)
                        {
                            Point pB = new Point(dataBGM.X, dataBGM.Y);
                            BindItem bindBGMMessage = new BindItem(BindType.Text, (string.IsNullOrEmpty(dataBGM.BGMs[i].Message) ? "" : dataBGM.BGMs[i].Message), pB, txtBGMMessage, null, null, "BGMMessage" + i.ToString());
                            bindBGMMessage.ZIndex = -2;
                            bindBGMMessage.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
                            bindBGMList.Add(bindBGMMessage);
                        }
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Returns the position of the first CG whose Equals is true, or 0 when the list is null,
        /// empty or has no match, so an unmatched item maps to slot 0.
        /// </summary>
        private int GetCGIndex(CGData.CGItem ci)
        {
            if (dataCG.CGs != null && dataCG.CGs.Count > 0)
            {
                for (int i = 0; i < dataCG.CGs.Count; i++)
                {
                    if (dataCG.CGs[i].Equals(ci))
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same lookup over the BGM list, also falling back to 0.
        /// </summary>
        private int GetBGMIndex(BGMData.BGMItem ci)
        {
            if (dataBGM.BGMs != null && dataBGM.BGMs.Count > 0)
            {
                for (int i = 0; i < dataBGM.BGMs.Count; i++)
                {
                    if (dataBGM.BGMs[i].Equals(ci))
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Frame position of a slot: the BackButtonEx origin plus SpanCol per column and SpanRow
        /// per row.
        /// </summary>
        private Point GetStartCGXY(int col, int row)
        {
            return new Point(dataCG.BackButtonEx.X + dataCG.SpanCol * col, dataCG.BackButtonEx.Y + dataCG.SpanRow * row);
        }

        /// <summary>
        /// The same slot origin shifted by Cg_x and Cg_y, used for the thumbnail.
        /// </summary>
        private Point GetStartCGBackXY(int col, int row)
        {
            return new Point(dataCG.BackButtonEx.X + dataCG.SpanCol * col + dataCG.Cg_x, dataCG.BackButtonEx.Y + dataCG.SpanRow * row + dataCG.Cg_y);
        }

        /// <summary>
        /// Frame position of a BGM slot from ButtonEx, SpanCol and SpanRow.
        /// </summary>
        private Point GetStartBGMXY(int col, int row)
        {
            return new Point(dataBGM.ButtonEx.X + dataBGM.SpanCol * col, dataBGM.ButtonEx.Y + dataBGM.SpanRow * row);
        }

        /// <summary>
        /// BGM slot origin shifted by N_x and N_y, used for the name caption.
        /// </summary>
        private Point GetStartBGMBackXY(int col, int row)
        {
            return new Point(dataBGM.ButtonEx.X + dataBGM.SpanCol * col + dataBGM.N_x, dataBGM.ButtonEx.Y + dataBGM.SpanRow * row + dataBGM.N_y);
        }

        /// <summary>
        /// 初始化预览区编辑框
        /// </summary>
        private void InitSetPic()
        {
            // Both scales come from gridCGImg's Height and Width properties, read in the
            // constructor before layout, not from rendered sizes. Example: a 640 by 360 grid and a
            // 540 by 960 screen give zoom 0.375, a scaled width of 202.5 and an offset of (640 -
            // 202.5) / 2 = 218.75.
            zoomCG = (float)gridCGImg.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x_CG = (gridCGImg.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoomCG) / 2;
            // A scaled screen wider than the grid would give a negative offset; clamping it to 0
            // starts the preview at the left edge.
            d_x_CG = d_x_CG < 0 ? 0 : d_x_CG;
            zoomBGM = (float)gridCGImg.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x_BGM = (gridCGImg.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoomBGM) / 2;
            d_x_BGM = d_x_BGM < 0 ? 0 : d_x_BGM;
            // The null checks keep repeated calls from adding a second preview to the grid.
            if (setCGPic == null)
            {
                setCGPic = new SystemSetPic();
                setCGPic.IsDialogParent = false;
                setCGPic.Name = "setPic";
                // Only screen widths of exactly 540 or 800 get a preview narrowed to the scaled
                // screen width and moved right by the centring offset; any other width fills the
                // whole grid.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setCGPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoomCG;
                    setCGPic.Height = gridCGImg.Height;
                    Canvas.SetLeft(setCGPic, d_x_CG);
                }
                else
                {
                    setCGPic.Width = gridCGImg.Width;
                    setCGPic.Height = gridCGImg.Height;
                }
                setCGPic.Margin = new Thickness(0, 0, 0, 0);
                setCGPic.IsCanMoveGroup = true;
                gridCGImg.Children.Add(setCGPic);
            }
            //BGM
            if (setBGMPic == null)
            {
                setBGMPic = new SystemSetPic();
                setBGMPic.IsDialogParent = false;
                setBGMPic.Name = "setPic";
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setBGMPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoomBGM;
                    setBGMPic.Height = gridBGMImg.Height;
                    Canvas.SetLeft(setBGMPic, d_x_BGM);
                }
                else
                {
                    setBGMPic.Width = gridBGMImg.Width;
                    setBGMPic.Height = gridBGMImg.Height;
                }
                setBGMPic.Margin = new Thickness(0, 0, 0, 0);
                setBGMPic.IsCanMoveGroup = true;
                gridBGMImg.Children.Add(setBGMPic);
            }
        }

        /// <summary>
        /// Rebuilds the BGM list and preview from dataBGM. Unlike InitCG, it selects the first item
        /// only after setBGMPic.Init, so InitBackBGMBtn sees whatever selection InitList left, with
        /// a negative index falling back to 0. Any exception is caught and discarded, leaving the
        /// preview as far as the rebuild got, with no message.
        /// </summary>
        public void InitBGM()
        {
            try
            {
                bindBGMList.Clear();
                dlcBGM.InitList(dataBGM.BGMs);
                //背景
                BindItem b1 = new BindItem(BindType.Image, "UI\\" + dataBGM.BackPic.name, new Point(0, 0));
                b1.ZIndex = -4;
                //关闭按钮
                BindItem bindClose;
                // The close button is added only for an index inside the project's Buttons list.
                if (dataBGM.CloseButtonEx.Index >= 0 && dataBGM.CloseButtonEx.Index < GetSystemData().Buttons.Count)
                {
                    BindItem bindBackButton = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[dataBGM.CloseButtonEx.Index].NoneImage.name,
                        new Point(dataBGM.CloseButtonEx.X, dataBGM.CloseButtonEx.Y), null, null, null, null);
                    bindBackButton.ZIndex = -3;
                    bindBGMList.Add(bindBackButton);
                }
                InitBackBGMBtn(dlcBGM.SelectedIndex);
                //视区范围
                bindClose = new BindItem(BindType.Text, "", new Point(dataBGM.Viewport.X, dataBGM.Viewport.Y));
                // bindClose again holds the viewport frame, fixed and not clickable.
                bindClose.Width = dataBGM.Viewport.Width;
                bindClose.Height = dataBGM.Viewport.Height;
                bindClose.IsCanMove = false;
                bindClose.CanClick = false;
                // Safe-line overlay only for a non-zero SafeLineRatio.
                if (User.GlobalStaticVar.UserTR.SafeLineRatio != 0)
                {
                    BindItem safeLine = AvgMaker_Editor_WPF.Root.MainClass.GetSafeLineBindItem();
                    bindBGMList.Add(safeLine);
                }
                setBGMPic.Init(b1, bindClose, bindBGMPicAddBtnList, bindBGMList);
                //选中第一个
                if (dlcBGM.Items.Count > 0)
                {
                    dlcBGM.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts how many button rows fit in the viewport height and stores rows times Column in
        /// showCount. Row height is the pixel height of a project button image, falling back to
        /// button 0 when BackButtonEx.Index is out of range. Example: viewport 300, button 80,
        /// SpanRow 20 leave space 220, 200, 120, 100, 20, 0 across three rows, so showCount is 3
        /// times Column.
        /// </summary>
        private void GetShowCountCG()
        {
            int _count = 0;
            int space = dataCG.Viewport.Height;
            //用普通按钮获取长宽高度
            BitmapImage bi = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Button\\" + GlobalTempVar.Pdata.System.Buttons[(dataCG.BackButtonEx.Index >= 0 && dataCG.BackButtonEx.Index < GlobalTempVar.Pdata.System.Buttons.Count) ? dataCG.BackButtonEx.Index : 0].Name);
            int _height = bi == null ? 0 : bi.PixelHeight;
            // An image that fails to load or has zero height leaves showCount unchanged.
            if (_height <= 0)
                return;
            while (space > 0)
            {
                space = space - _height;
                // A row counts only if the whole button fits; the spacing after the last counted
                // row need not fit.
                if (space < 0)
                    break;
                _count++;
                space = space - dataCG.SpanRow;
            }
            showCount = _count * dataCG.Column;
        }

        private void ImageInitCG(int index)
        {
        }

        private void GetShowCountBGM()
        {

        }

        private void ImageInitBGM(int index)
        {

        }

        /// <summary>
        /// Opens the CG layout dialog on a deep copy of dataCG, so cancelling leaves the current
        /// settings untouched. On OK the dialog's copy replaces both dataCG and the SystemData's
        /// CG, the preview is rebuilt, and SetApp, if assigned, is told to apply.
        /// </summary>
        private void ShowCGUI()
        {
            CGUI cui = new CGUI((CGAppreciate)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataCG));//clone
            cui.GetSystemData += new CGUI.GetSystem(GetSystemDataCGBGM);
            cui.ShowDialog();
            if (cui.IsOK)
            {
                dataCG = cui.dataCg;
                GetSystemData().CG = cui.dataCg;
                GetShowCountCG();
                ImageInitCG(dlcCG.SelectedIndex);
                InitCG();
                if (SetApp != null)
                {
                    SetApp();
                }
            }
        }

        /// <summary>
        /// Same flow for BGM: a deep copy goes to the dialog, and on OK it replaces dataBGM and the
        /// SystemData's BGM before the rebuild.
        /// </summary>
        private void ShowBGMUI()
        {
            BGMUI bui = new BGMUI((BGMAppreciate)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataBGM));//clone
            bui.GetSystemData += new BGMUI.GetSystem(GetSystemDataCGBGM);
            bui.ShowDialog();
            if (bui.IsOK)
            {
                dataBGM = bui.dataBgm;
                GetSystemData().BGM = dataBGM;
                ImageInitBGM(dlcBGM.SelectedIndex);
                InitBGM();
                //还原取消的地方
                DataListItem listBGM = GetSelectBGMItem();
                // After InitBGM, the selected BGM's picture is pushed again to its preview slot
                // through ChangeImgSource.
                if (listBGM != null)
                {
                    BGMData.BGMItem bgmI = (BGMData.BGMItem)listBGM.ItemTag;
                    if (bgmI != null)
                    {
                        setBGMPic.ChangeImgSource(txtBtnBGMPic, null, "", GetBGMIndex(bgmI), false, false);
                    }
                }
                if (SetApp != null)
                {
                    SetApp();
                }
            }
        }

        /// <summary>
        /// 当前选中的项目
        /// </summary>
        /// <returns></returns>
        private DataListItem GetSelectCGItem()
        {
            // The cast expects each list entry to be a DataListItem whose ItemTag carries the
            // item; the result is null when nothing is selected.
            return (DataListItem)dlcCG.SelectedItem;
        }

        private DataListItem GetSelectBGMItem()
        {
            return (DataListItem)dlcBGM.SelectedItem;
        }
        #region 事件定义
        //CG修改
        private void btnCgSet_Click(object sender, RoutedEventArgs e)
        {
            ShowCGUI();
            // The log entry is written whether or not the dialog was confirmed.
            BrineLin.LogClass.AddLog(BrineLin.LogClass.OperationType.MODIFY, "设置", "CG界面设置");
        }
        //BGM修改
        private void btnBgmSet_Click(object sender, RoutedEventArgs e)
        {
            ShowBGMUI();
            BrineLin.LogClass.AddLog(BrineLin.LogClass.OperationType.MODIFY, "设置", "BGM界面设置");
        }
        //CG选择
        private void dlcCG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Until the control is loaded, selection changes caused by list rebuilds leave the
            // fields alone; e.Handled stops the event from routing further.
            if (!this.IsLoaded)
                return;//未初始化要退出
            e.Handled = true;
            DataListItem item = GetSelectCGItem();
            if (item != null)
            {
                CGData.CGItem ci = (CGData.CGItem)item.ItemTag;
                if (ci != null)
                {
                    // Assigning these text boxes raises their TextChanged handlers, which write
                    // the trimmed text back into this same item and refresh its list label.
                    txtCgName.Text = ci.Name;
                    txtCgMessage.Text = ci.Message;
                    txtBtnCGPic.SetText(ci.CGpath == null ? "" : ci.CGpath.name, true);
                    imgCG.Source = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Background\\" + (ci.CGpath == null ? "" : ci.CGpath.name));
                    // returns slot 0 holds the full path of the current image, which
                    // txtBtnCGPic_SetOver later reads; the array is created on first use with two
                    // slots.
                    if (txtBtnCGPic.returns == null)
                    {
                        txtBtnCGPic.returns = new string[2];
                    }
                    txtBtnCGPic.returns[0] = GlobalTempVar.ProjectPath + "\\Graphics\\Background\\" + (ci.CGpath == null ? "" : ci.CGpath.name);
                }
            }
        }
        //BGM选择
        private void dlcBGM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same load guard as the CG handler.
            if (!this.IsLoaded)
                return;//未初始化要退出
            e.Handled = true;
            DataListItem item = GetSelectBGMItem();
            if (item != null)
            {
                BGMData.BGMItem bi = (BGMData.BGMItem)item.ItemTag;
                if (bi != null)
                {
                    txtBGMName.Text = bi.Name;
                    txtBGMMessage.Text = bi.Message;
                    // The picture and music fields show names relative to their folders, while
                    // returns[0] below keeps the full picture path.
                    txtBtnBGMPic.SetText(bi.BitmapPath == null ? "" : bi.BitmapPath.name, true);
                    txtBtnBGMMusic.SetText("BGM\\" + (bi.BgmPath == null ? "" : bi.BgmPath.name));
                    imgBGM.Source = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\System\\" + (bi.BitmapPath == null ? "" : bi.BitmapPath.name));
                    if (txtBtnBGMPic.returns == null)
                    {
                        txtBtnBGMPic.returns = new string[2];
                    }
                    txtBtnBGMPic.returns[0] = GlobalTempVar.ProjectPath + "\\Graphics\\System\\" + (bi.BitmapPath == null ? "" : bi.BitmapPath.name);
                    // The slot grid is rebuilt for the new selection, then the selected picture
                    // and message are pushed into the existing preview.
                    InitBackBGMBtn(dlcBGM.SelectedIndex);
                    setBGMPic.ChangeImgSource(txtBtnBGMPic, null, "", GetBGMIndex(bi), false, false);
                    setBGMPic.ChangeMessageText("BGMMessage", bi.Message);
                }
            }
        }
        //CG INFO TextChanged
        private void txtCgName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores edits until loaded, including those made while the selection handler fills
            // the fields during setup.
            if (!this.IsLoaded)
                return;
            DataListItem item = GetSelectCGItem();
            if (item != null)
            {
                // The list label is the 1-based index padded to three digits: index 4 named "Hero"
                // shows "005 : Hero". The label keeps the raw text while the item stores it
                // trimmed.
                item.ItemName = string.Format("{0:D3}", dlcCG.SelectedIndex + 1) + " : " + txtCgName.Text;
                CGData.CGItem ci = (CGData.CGItem)item.ItemTag;
                if (ci != null)
                {
                    ci.Name = txtCgName.Text.Trim();
                }
            }
        }

        private void txtCgMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            DataListItem item = GetSelectCGItem();
            if (item != null)
            {
                CGData.CGItem ci = (CGData.CGItem)item.ItemTag;
                if (ci != null)
                {
                    ci.Message = txtCgMessage.Text.Trim();
                    // Updates the caption in the existing preview without a full rebuild.
                    setCGPic.ChangeMessageText("CGMessage", ci.Message);
                }
            }
        }

        /// <summary>
        /// Runs after a picture is chosen: returns[0] holds its absolute path, the item stores it
        /// as a FileName built from GetUIFrom and the path relative to ProjectPath, and the
        /// thumbnail at the item's index is refreshed. The log entry is written even when nothing
        /// is selected.
        /// </summary>
        private void txtBtnCGPic_SetOver(object sender, EventArgs e)
        {
            DataListItem item = GetSelectCGItem();
            if (item != null)
            {
                CGData.CGItem ci = (CGData.CGItem)item.ItemTag;
                if (ci != null)
                {
                    imgCG.Source = BrineLin.ImageClass.LoadBitmapSource(txtBtnCGPic.returns[0]);
                    ci.CGpath = new FileName(AvgMaker_Editor_WPF.Root.EventNewClass.GetUIFrom(txtBtnCGPic.returns[0]), RENVALOR.FileClass.GetSubFileName(txtBtnCGPic.returns[0], GlobalTempVar.ProjectPath));
                    setCGPic.ChangeImgSource(txtBtnCGPic, null, "", GetCGIndex(ci), false, false);
                }
            }
            BrineLin.LogClass.AddLog(BrineLin.LogClass.OperationType.MODIFY, "设置", "选择CG图片");
        }

        /// <summary>
        /// A music choice only changes the item's data; there is nothing in the preview to refresh.
        /// </summary>
        private void txtBtnBGMMusic_SetOver(object sender, EventArgs e)
        {
            DataListItem item = GetSelectBGMItem();
            if (item != null)
            {
                BGMData.BGMItem bgmI = (BGMData.BGMItem)item.ItemTag;
                if (bgmI != null)
                {
                    bgmI.BgmPath = new FileName(AvgMaker_Editor_WPF.Root.EventNewClass.GetUIFrom(txtBtnBGMMusic.returns[0]), RENVALOR.FileClass.GetSubFileName(txtBtnBGMMusic.returns[0], GlobalTempVar.ProjectPath));
                }
            }
        }

        /// <summary>
        /// Same as the CG picture handler: the image, the stored FileName and the preview slot at
        /// the item's index are all updated.
        /// </summary>
        private void txtBtnBGMPic_SetOver(object sender, EventArgs e)
        {
            DataListItem item = GetSelectBGMItem();
            if (item != null)
            {
                BGMData.BGMItem bgmI = (BGMData.BGMItem)item.ItemTag;
                if (bgmI != null)
                {
                    imgBGM.Source = BrineLin.ImageClass.LoadBitmapSource(txtBtnBGMPic.returns[0]);
                    bgmI.BitmapPath = new FileName(AvgMaker_Editor_WPF.Root.EventNewClass.GetUIFrom(txtBtnBGMPic.returns[0]), RENVALOR.FileClass.GetSubFileName(txtBtnBGMPic.returns[0], GlobalTempVar.ProjectPath));
                    setBGMPic.ChangeImgSource(txtBtnBGMPic, null, "", GetBGMIndex(bgmI), false, false);
                }
            }
        }

        /// <summary>
        /// Name edits also update the matching "BGMName" caption in the preview, found by the
        /// selected index.
        /// </summary>
        private void txtBGMName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            DataListItem item = GetSelectBGMItem();
            if (item != null)
            {
                item.ItemName = string.Format("{0:D3}", dlcBGM.SelectedIndex + 1) + " : " + txtBGMName.Text;
                BGMData.BGMItem bgmI = (BGMData.BGMItem)item.ItemTag;
                if (bgmI != null)
                {
                    bgmI.Name = txtBGMName.Text.Trim();
                    setBGMPic.ChangeText("BGMName" + dlcBGM.SelectedIndex.ToString(), bgmI.Name);
                }
            }
        }

        /// <summary>
        /// Message edits store the trimmed text and update the preview message in place.
        /// </summary>
        private void txtBGMMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.IsLoaded)
                return;
            DataListItem item = GetSelectBGMItem();
            if (item != null)
            {
                BGMData.BGMItem bgmI = (BGMData.BGMItem)item.ItemTag;
                if (bgmI != null)
                {
                    bgmI.Message = txtBGMMessage.Text.Trim();
                    setBGMPic.ChangeMessageText("BGMMessage", bgmI.Message);
                }
            }
        }

        /// <summary>
        /// The selection handlers stay inert until loaded; once Loaded fires, both lists are set to
        /// their first item.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            dlcCG.SelectedIndex = 0;
            dlcBGM.SelectedIndex = 0;
        }
        //预览
        private void btnBGMPre_Click(object sender, RoutedEventArgs e)
        {
            // Hands the current layout to the preview's own PreviewThis display.
            setBGMPic.PreviewThis(null);
        }

        private void btnCGPre_Click(object sender, RoutedEventArgs e)
        {
            setCGPic.PreviewThis(null);
        }

        /// <summary>
        /// Resizes the CG list to the count confirmed in ChangeMaxWindow: growing appends blank CGs
        /// with an empty Background file name, shrinking drops items from the end. Example: 10 to
        /// 12 adds two, 10 to 7 removes the last three; cancelling changes nothing.
        /// </summary>
        private void btnCGMax_Click(object sender, RoutedEventArgs e)
        {
            int maxCGCount = dataCG.CGs.Count;
            ChangeMaxWindow w = new ChangeMaxWindow(dataCG.CGs.Count);
            if (w.ShowDialog() == true)
            {
                if (w.ChangedCount > maxCGCount)
                {
                    for (int i = 0; i < w.ChangedCount - maxCGCount; i++)
                    {
                        dataCG.CGs.Add(new CGData.CGItem("", new FileName(FileName.typeF.Background, ""), ""));
                    }
                }
                else if (w.ChangedCount < maxCGCount)
                {
                    for (int i = 0; i < maxCGCount - w.ChangedCount; i++)
                    {
                        dataCG.CGs.RemoveAt(dataCG.CGs.Count - 1);
                    }
                }
                InitCG();
            }
        }

        /// <summary>
        /// Same resize for BGM, appending items built from four empty strings; maxCGCount holds the
        /// BGM count here.
        /// </summary>
        private void btnBGMMax_Click(object sender, RoutedEventArgs e)
        {
            int maxCGCount = dataBGM.BGMs.Count;
            ChangeMaxWindow w = new ChangeMaxWindow(dataBGM.BGMs.Count);
            if (w.ShowDialog() == true)
            {
                if (w.ChangedCount > maxCGCount)
                {
                    for (int i = 0; i < w.ChangedCount - maxCGCount; i++)
                    {
                        dataBGM.BGMs.Add(new BGMData.BGMItem("", "", "", ""));
                    }
                }
                else if (w.ChangedCount < maxCGCount)
                {
                    for (int i = 0; i < maxCGCount - w.ChangedCount; i++)
                    {
                        dataBGM.BGMs.RemoveAt(dataBGM.BGMs.Count - 1);
                    }
                }
                InitBGM();
            }
        }
        //转换界面
        private void btnCG_Click(object sender, RoutedEventArgs e)
        {
            // The active tab button gets the highlight colour and the other turns white; only one
            // grid is visible at a time, and the right-click commands use that visibility to
            // choose which list they act on.
            btnCG.Background = new SolidColorBrush(Color.FromRgb(0xFF, 0xAC, 0x28));
            btnBGM.Background = new SolidColorBrush(Colors.White);
            gridCG.Visibility = Visibility.Visible;
            gridBGM.Visibility = Visibility.Collapsed;
        }
        private void btnBGM_Click(object sender, RoutedEventArgs e)
        {
            btnBGM.Background = new SolidColorBrush(Color.FromRgb(0xFF, 0xAC, 0x28));
            btnCG.Background = new SolidColorBrush(Colors.White);
            gridBGM.Visibility = Visibility.Visible;
            gridCG.Visibility = Visibility.Collapsed;
            // Switching to the BGM tab resets its selection to the first item and logs the switch.
            dlcBGM.SelectedIndex = 0;
            BrineLin.LogClass.AddLog(BrineLin.LogClass.OperationType.MODIFY, "设置", "切换到BGM鉴赏");
        }
        //右键菜单
        private void Delete_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //删除
            if (gridCG.Visibility == Visibility.Visible)
            {
                // Delete blanks the selected slot with a new empty item instead of removing it, so
                // the count and later indices stay the same.
                if (dlcCG.SelectedItem != null)
                {
                    dataCG.CGs[dlcCG.SelectedIndex] = new CGData.CGItem();
                    dlcCG.InitList(dataCG.CGs);
                }
            }
            if (gridBGM.Visibility == Visibility.Visible)
            {
                if (dlcBGM.SelectedItem != null)
                {
                    dataBGM.BGMs[dlcBGM.SelectedIndex] = new BGMData.BGMItem();
                    // The index is saved before InitList and restored after it so the same slot
                    // stays selected, and the cleared slot's name caption is emptied in the
                    // preview.
                    int index = dlcBGM.SelectedIndex;
                    dlcBGM.InitList(dataBGM.BGMs);
                    setBGMPic.ChangeText("BGMName" + index.ToString(), "");
                    dlcBGM.SelectedIndex = index;
                }
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is always enabled; Delete_Click itself checks for a selection.
            e.CanExecute = true;
        }

        private void CommandBinding_CanExecute_1(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only when the visible tab's clipboard holds an item.
            if (gridCG.Visibility == Visibility.Visible)
            {
                if (tempCG != null)
                    e.CanExecute = true;
            }
            if (gridBGM.Visibility == Visibility.Visible)
            {
                if (tempBGM != null)
                    e.CanExecute = true;
            }
        }

        /// <summary>
        /// Paste overwrites the selected slot with a fresh deep copy of the clipboard, so pasting
        /// twice gives independent items. With nothing selected no slot changes, yet the preview is
        /// still rebuilt and the first item selected.
        /// </summary>
        private void Paste_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //CG
            if (gridCG.Visibility == Visibility.Visible)
            {
                if (tempCG != null)
                {
                    int index = 0;
                    if (dlcCG.SelectedItem != null)
                    {
                        index = dlcCG.SelectedIndex;
                        dataCG.CGs[dlcCG.SelectedIndex] = (CGData.CGItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(tempCG);
                        dlcCG.InitList(dataCG.CGs);
                    }
                    InitCG();
                    dlcCG.SelectedIndex = index;
                }
            }
            if (gridBGM.Visibility == Visibility.Visible)
            {
                if (tempBGM != null)
                {
                    int index = 0;
                    if (dlcBGM.SelectedItem != null)
                    {
                        index = dlcBGM.SelectedIndex;
                        dataBGM.BGMs[dlcBGM.SelectedIndex] = (BGMData.BGMItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(tempBGM);
                        dlcBGM.InitList(dataBGM.BGMs);
                    }
                    InitBGM();
                    dlcBGM.SelectedIndex = index;
                }
            }
        }

        private void CommandBinding_CanExecute_3(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; Cut_Click checks for a selection.
            e.CanExecute = true;
        }

        /// <summary>
        /// Cut stores a deep copy in the clipboard, blanks the slot, keeps the same index selected
        /// and rebuilds the preview.
        /// </summary>
        private void Cut_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //剪切
            if (gridCG.Visibility == Visibility.Visible)
            {
                if (dlcCG.SelectedItem != null)
                {
                    int index = 0;
                    tempCG = (CGData.CGItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataCG.CGs[dlcCG.SelectedIndex]);
                    dataCG.CGs[dlcCG.SelectedIndex] = new CGData.CGItem();
                    index = dlcCG.SelectedIndex;
                    dlcCG.InitList(dataCG.CGs);
                    dlcCG.SelectedIndex = index;
                    InitCG();
                }
            }
            if (gridBGM.Visibility == Visibility.Visible)
            {
                if (dlcBGM.SelectedItem != null)
                {
                    int index = 0;
                    tempBGM = (BGMData.BGMItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataBGM.BGMs[dlcBGM.SelectedIndex]);
                    dataBGM.BGMs[dlcBGM.SelectedIndex] = new BGMData.BGMItem();
                    index = dlcBGM.SelectedIndex;
                    dlcBGM.InitList(dataBGM.BGMs);
                    dlcBGM.SelectedIndex = index;
                    InitBGM();
                }
            }
        }

        private void CommandBinding_CanExecute_2(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; Copy_Click checks for a selection.
            e.CanExecute = true;
        }

        /// <summary>
        /// Copy takes a deep-copy snapshot, so later edits to the list item leave the clipboard
        /// unchanged.
        /// </summary>
        private void Copy_Click(object sender, ExecutedRoutedEventArgs e)
        {
            //复制
            if (gridCG.Visibility == Visibility.Visible)
            {
                if (dlcCG.SelectedItem != null)
                {
                    tempCG = (CGData.CGItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataCG.CGs[dlcCG.SelectedIndex]);
                }
            }
            if (gridBGM.Visibility == Visibility.Visible)
            {
                if (dlcBGM.SelectedItem != null)
                {
                    tempBGM = (BGMData.BGMItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataBGM.BGMs[dlcBGM.SelectedIndex]);
                }
            }
        }

        /// <summary>
        /// Clipboard for the CG commands; null until the first copy or cut, and kept for the life
        /// of this control.
        /// </summary>
        private CGData.CGItem tempCG;//CG粘贴板

        /// <summary>
        /// Clipboard for the BGM commands, with the same lifetime as the CG one.
        /// </summary>
        private BGMData.BGMItem tempBGM;//背景音乐粘贴板
        #endregion
    }
}

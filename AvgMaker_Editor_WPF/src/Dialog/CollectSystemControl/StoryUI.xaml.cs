/*
 * Runs a dialog that edits one story-appreciation screen layout. It edits a StoryAppreciateModel
 * in place and mirrors it in a scaled SystemSetPic preview. The constructor keeps the caller's
 * object as dataStory, stores a deep-copied backup and builds the preview. Window_Loaded then runs
 * Init, which turns the model into BindItems, hands them to the preview and fills the input
 * controls. After that, control handlers write edits into dataStory and push them to the preview.
 * Drags in the preview come back through setPic_OnChangeLocation and setPic_OnChangeWH. The isInit
 * flag stops the value handlers from reacting while Init fills the controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using AvgMaker_Editor_WPF.Root;

using BrineLin;

using MELSAREL.MessageBox;
using MELSAREL.User;

using RENVALOR;

using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.StoryData;

using RENVALOR.OfficeEndType;

namespace AvgMaker_Editor_WPF.Dialog.CollectSystemControl
{
    /// <summary>
    /// StoryUI.xaml 的交互逻辑
    /// </summary>
    public partial class StoryUI : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        public StoryAppreciateModel dataStory;//编辑对象
        /// <summary>
        /// Deep copy taken in the constructor and never edited, so btnReset_Click can rebuild
        /// dataStory from it any number of times.
        /// </summary>
        private StoryAppreciateModel beforeData;//备份对象
        /// <summary>
        /// True only while Init runs; the ValueChanged and Click handlers return early while it is
        /// set.
        /// </summary>
        private bool isInit = false;
        public bool IsOK;

        /// <summary>
        /// Items handed to the preview as its general movable layer: the close button, the info
        /// text and, when enabled, the safe line.
        /// </summary>
        private List<BindItem> bindList;
        /// <summary>
        /// bindBtnList and bindMsgList are filled in step by InitBackBtn, so index i in both
        /// belongs to the same grid cell; SetPost depends on that pairing.
        /// </summary>
        List<BindItem> bindBtnList;
        List<BindItem> bindMsgList;
        List<BindItem> bindMsgAddBtnList;

        private SystemSetPic setPic;

        /// <summary>
        /// Preview scale from project screen pixels to gridImg pixels. d_x and d_y are the margins
        /// that centre the scaled screen, never below zero.
        /// </summary>
        private double zoom = 1;
        private double d_x;
        private double d_y;

        /// <summary>
        /// Supplies the project's system data; Init, InitBackBtn and txtBtnBackBtn_SetOver call it,
        /// so the caller must assign GetSystemData before the window loads.
        /// </summary>
        public delegate SystemData GetSystem();

        public GetSystem GetSystemData;

        public StoryUI(StoryAppreciateModel story)
        {
            InitializeComponent();
            dataStory = story;
            beforeData = (StoryAppreciateModel)Root.ProjectClass.DeepCopy(story);
            InitSetPic();
        }

        /// <summary>
        /// 初始化预览控件
        /// </summary>
        private void InitSetPic()
        {
            setPic = null;
            gridImg.Children.Clear();

            // Scale is chosen by height. Example: gridImg 640x480 and screen 540x960 give zoom
            // 0.5, a scaled width of 270 and d_x = (640-270)/2 = 185.
            zoom =(float) gridImg.Height / MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (gridImg.Width - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width*zoom) / 2;
            d_x = d_x < 0 ? 0 : d_x;

            d_y = (gridImg.Height - MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height*zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;
            //预览
            if (setPic == null)
            {
                setPic = new SystemSetPic();
                setPic.IsDialogParent = false;
                setPic.Name = "setPic";
                // For screen widths 540 and 800 the preview is narrowed to the scaled screen width
                // and shifted right by d_x; for any other width it fills the whole grid.
                if(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width==540 ||
                    MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setPic.Width = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width* zoom;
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
                setPic.OnChangeLocation += new MouseEventHandler(setPic_OnChangeLocation);
                setPic.OnChangeWH += new MouseEventHandler(setPic_OnChangeWH);
                gridImg.Children.Add(setPic);

                // The preview sits at Z 0 so the two translucent masks below, at Z 1, are drawn
                // over it.
                Panel.SetZIndex(setPic, 0);
            }

            //添加遮罩
            RectangleGeometry geo1 = new RectangleGeometry();
            // The left mask covers x from 0 to d_x. The right mask below starts at d_x plus the
            // scaled screen width and is also d_x wide, so the two masks shade only the margins
            // outside the project screen.
            geo1.Rect = new Rect(0, 0, d_x, gridImg.Height);
            Path path1 = new Path();
            path1.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path1.Data = geo1;
            path1.SnapsToDevicePixels = true;
            gridImg.Children.Add(path1);
            Panel.SetZIndex(path1, 1);

            RectangleGeometry geo = new RectangleGeometry();
            geo.Rect = new Rect(d_x+(int)(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width*zoom), 0, d_x, gridImg.Height);
            Path path = new Path();
            path.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            path.Data = geo;
            path.SnapsToDevicePixels = true;
            gridImg.Children.Add(path);
            Panel.SetZIndex(path, 1);
        }




        /// <summary>
        /// Builds every preview item from dataStory and loads the controls from it. Reset calls it
        /// again on a fresh copy, so it recreates the lists instead of appending to them.
        /// </summary>
        private void Init()
        {
            isInit = true;
            bindList = new List<BindItem>();
            bindBtnList = new List<BindItem>();
            bindMsgList = new List<BindItem>();
            bindMsgAddBtnList = new List<BindItem>();
            txtBtnBackPic.SetText(@"UI\" + dataStory.BackPic.name, true);
            BindItem back = new BindItem(BindType.Image, @"UI\" + dataStory.BackPic.name, new Point(0, 0), txtBtnBackPic, null, null, "", false, false, 0, 0);
            // Button settings apply only when ButtonEx.Index points into the system button list.
            // The close button is checked inside this branch, so it is previewed only when the
            // grid button index is valid too.
            if (dataStory.ButtonEx.Index >= 0 && dataStory.ButtonEx.Index < GetSystemData().Buttons.Count)
            {
                AvgButton btn = GetSystemData().Buttons[dataStory.ButtonEx.Index];

                txtBtnBackBtn.SetText(dataStory.ButtonEx.Index >= GetSystemData().Buttons.Count ? "" : btn.Name, false, dataStory.ButtonEx.Index);

                bool closeValid = dataStory.CloseButtonEx.Index >= 0 && dataStory.CloseButtonEx.Index < GetSystemData().Buttons.Count;
                txtBtnClose.SetText(!closeValid ? "" : GetSystemData().Buttons[dataStory.CloseButtonEx.Index].Name, false, dataStory.CloseButtonEx.Index);
                if (closeValid)
                {
                    // The close button binds to CloseButtonEx itself, so a drag in the preview
                    // comes back to setPic_OnChangeLocation as an AvgButtonIndex and updates X and
                    // Y on the model.
                    BindItem close = new BindItem(BindType.Image, @"Button\" + GetSystemData().Buttons[dataStory.CloseButtonEx.Index].NoneImage.name, new Point(dataStory.CloseButtonEx.X, dataStory.CloseButtonEx.Y), txtBtnClose, new object[] { nudCloseX, nudCloseY }, null, dataStory.CloseButtonEx, true, false, 0, 0);
                    close.IsCanMove = true;
                    close.CanClick = true;
                    bindList.Add(close);
                }
            }
            BitmapImage bitmap;
            // An empty NoPic name shows a random picture from Graphics\Background as a sample. A
            // failed load falls back to an empty BitmapImage.
            if (dataStory.NoPic.name == "")
                bitmap = SystemSetPic.GetRandomPic(GlobalTempVar.ProjectPath + @"\Graphics\Background\");
            else
                bitmap = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\System\" + dataStory.NoPic.name);

            // The picture item is tagged "zoomPic" and is passed to setPic.Init on its own, not
            // through bindList.
            BindItem pic = new BindItem(BindType.Image, bitmap == null ? new BitmapImage() : bitmap,
                new Point(dataStory.P_x, dataStory.P_y), txtBtnNonePic, new object[] { nudPicX, nudPicY }, cbShowPic, "zoomPic", true, false, 0, 0);
            pic.IsCanMove = true;
            pic.CanClick = true;

            // The info item uses sample text from the language resources. Its "text" tag makes
            // drags write dataStory.X and Y.
            BindItem info = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_CHENGGUANGCESHIWENZI"), new Point(dataStory.X, dataStory.Y), "msg", new object[] { nudMsgX, nudMsgY }, cbShowInfo, "text", true);
            info.CanClick = true;
            info.IsCanMove = true;
            bindList.Add(info);

            InitBackBtn();

            // The viewport item carries the Viewport object and both position and size controls,
            // so drags and resizes in the preview reach dataStory.Viewport.
            BindItem vp = new BindItem(BindType.Text, "", new Point(dataStory.Viewport.X, dataStory.Viewport.Y), null, new object[] { nudoX, nudoY }, null, dataStory.Viewport, true, true, 0, 0);
            vp.Width = dataStory.Viewport.Width;
            vp.Height = dataStory.Viewport.Height;
            vp.BindControlsWH = new object[] { nudWidth, nudHeight };

            if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem safeline = Root.MainClass.GetSafeLineBindItem();
                bindList.Add(safeline);
            }

            // The preview must be initialised before the controls are filled below.
            // txtNoneName_TextChanged has no isInit guard, so assigning txtNoneName.Text also
            // calls setPic.ChangeBitmapText.
            setPic.Init(back, vp, bindMsgAddBtnList, bindList, pic);

            nudMaxCol.Value = dataStory.Column;
            nudRowSpan.Value = dataStory.SpanRow;
            nudColSpan.Value = dataStory.SpanCol;

            nudCloseX.Value = dataStory.CloseButtonEx.X;
            nudCloseY.Value = dataStory.CloseButtonEx.Y;


            txtNoneName.Text = dataStory.NoName;
            
            nudMsgX.Value = dataStory.X;
            nudMsgY.Value = dataStory.Y;
            nudPicX.Value = dataStory.P_x;
            nudPicY.Value = dataStory.P_y;
            nudBtnNameX.Value = dataStory.N_x;
            nudBtnNameY.Value = dataStory.N_y;



            txtBtnNonePic.SetText(@"System\" + dataStory.NoPic.name, true);

            nudMsgX.IsEnabled = dataStory.IsMsg;
            nudMsgY.IsEnabled = dataStory.IsMsg;
            nudPicX.IsEnabled = dataStory.IsPic;
            nudPicY.IsEnabled = dataStory.IsPic;
            txtBtnNonePic.IsEnabled = dataStory.IsPic;

            cbShowPic.IsChecked = dataStory.IsPic;
            cbShowInfo.IsChecked = dataStory.IsMsg;
            nudoX.Value = dataStory.Viewport.X;
            nudoY.Value = dataStory.Viewport.Y;
            nudWidth.Value = dataStory.Viewport.Width;
            nudHeight.Value = dataStory.Viewport.Height;

            setPic.ChangeImgVisible(cbShowPic);
            setPic.ChangeImgVisible(cbShowInfo);


            // SetPost lays out the button grid only after Column and the spans have been loaded
            // into the controls.
            SetPost();
            isInit = false;
        }
        /// <summary>
        /// Builds one button image and one name label per saved story entry, capped at 20. The
        /// cells are filled row by row, wrapping after Column buttons.
        /// </summary>
        private void InitBackBtn()
        {
            bindBtnList.Clear();
            bindMsgList.Clear();
            bindMsgAddBtnList.Clear();
            int col = 0;
            int row = 0;
            Point p = new Point(0, 0);
            // Only the number of BStory entries is used here, not their contents.
            int count = dataStory.BStory.Count;
            if (count > 20)
                count = 20;
            for (int i = 0; i < count; i++)
            {
                //要输出图片，都是纪念图中，数据存储在BStory里面
                p = GetStartXY(col, row);
                col++;
                // Example with Column 3: entries 0 to 4 land at cells (0,0), (1,0), (2,0), (0,1),
                // (1,1). When Column is 0 or 1, col is reset after every entry, so the buttons
                // form one column.
                if (col >= dataStory.Column)
                {
                    col = 0;
                    row++;
                }
                //添加按钮
                if (dataStory.ButtonEx.Index >= 0 && dataStory.ButtonEx.Index < GetSystemData().Buttons.Count)
                {
                    BindItem btnitem = new BindItem(BindType.Image, @"Button\" + GetSystemData().Buttons[dataStory.ButtonEx.Index].NoneImage.name, p, txtBtnBackBtn, null, null,"");
                    bindBtnList.Add(btnitem);
                    bindMsgAddBtnList.Add(btnitem);

                    // Each label keeps the shared offset N_x,N_y and also receives its cell
                    // position (p.X, p.Y), so every name appears at the same place relative to its
                    // own button.
                    BindItem btnName = new BindItem(BindType.Text, dataStory.NoName, new Point(dataStory.N_x, dataStory.N_y), txtNoneName, new object[] { nudBtnNameX, nudBtnNameY }, null, "buttonName", true, false, (int)p.X, (int)p.Y, 3);
                    btnName.IsCanMove = true;
                    btnName.CanClick = true;
                    bindMsgList.Add(btnName);
                    bindMsgAddBtnList.Add(btnName);
                }
            }
        }
        /// <summary>
        /// Called by the preview when an item is moved. The new position is read from the item's
        /// bound X/Y numeric controls, not from the mouse arguments, and is stored on the model by
        /// the runtime type of BindData.
        /// </summary>
        void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            BindItem item = ((BindItem)sender);
            if (item != null)
            {
                int x = 0;
                int y = 0;
                if (item.BindControlsXY != null)
                {
                    x = (int)((NumericUpDown)((Object[])item.BindControlsXY)[0]).Value;
                    y = (int)((NumericUpDown)((Object[])item.BindControlsXY)[1]).Value;
                }

                // Exact type comparison: the close button arrives as an AvgButtonIndex and the
                // viewport as a Viewport. String tags pick which pair of dataStory fields to set.
                if (item.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex btn = (AvgButtonIndex)item.BindData;
                    if (item.BindControlsXY != null)
                    {
                        btn.X = x;
                        btn.Y = y;
                    }
                }
                else if (item.BindData.GetType() == typeof(Viewport))
                {
                    Viewport vp = (Viewport)item.BindData;
                    if (item.BindControlsXY != null)
                    {
                        vp.X = x;
                        vp.Y = y;
                    }
                }
                else if (item.BindData.GetType() == typeof(string))
                {
                    string type = item.BindData.ToString();
                    switch (type)
                    {
                        case "text":
                            dataStory.X = x;
                            dataStory.Y = y;
                            break;
                        case "zoomPic":
                            dataStory.P_x = x;
                            dataStory.P_y = y;
                            break;
                        // "buttonName" stores one shared label offset, N_x and N_y, that applies
                        // to every grid button.
                        case "buttonName":
                            dataStory.N_x = x;
                            dataStory.N_y = y;
                            break;
                        // Tags with no case here, such as the empty string on background and grid
                        // button items, change nothing.
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Only a Viewport item takes size changes. Its width and height come from the nudWidth and
        /// nudHeight controls bound in Init.
        /// </summary>
        void setPic_OnChangeWH(object sender, MouseEventArgs e)
        {
            BindItem item = ((BindItem)sender);
            int w = 0;
            int h = 0;
            if (item.BindControlsWH != null)
            {
                w = (int)((NumericUpDown)((Object[])item.BindControlsWH)[0]).Value;
                h = (int)((NumericUpDown)((Object[])item.BindControlsWH)[1]).Value;
            }
            if (item.BindData.GetType() == typeof(Viewport))
            {
                Viewport vp = (Viewport)item.BindData;
                if (item.BindControlsXY != null)
                {
                    vp.Width = w;
                    vp.Height = h;
                }
            }
        }
        /// <summary>
        /// 设置位置
        /// </summary>
        private void SetPost()
        {
            int col = 0;
            int row = 0;
            Point xy=new Point(0,0);
            for (int i = 0; i < bindBtnList.Count; i++)
            {
                xy = GetStartXY(col, row);
                col++;
                if (col >= dataStory.Column)
                {
                    col = 0;
                    row++;
                }
                setPic.ChangeXYByBindItem(bindBtnList[i], xy, true);
                setPic.ChangeDxyByBindItem(bindMsgList[i], xy, true);
            }
        }
        /// <summary>
        /// Example: ButtonEx at (100,50), SpanCol 120 and SpanRow 80 put cell col 2, row 1 at
        /// (100+240, 50+80) = (340,130).
        /// </summary>
        private Point GetStartXY(int col, int row)
        {
            int x = dataStory.ButtonEx.X + dataStory.SpanCol * col;
            int y = dataStory.ButtonEx.Y + dataStory.SpanRow * row;
            return new Point(x, y);
        }
        /// <summary>
        /// Init runs here rather than in the constructor, because its first steps call
        /// GetSystemData, which the caller assigns after construction.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("SYSGAME_JVQINGJIANSHANGSHEZHI");
            Init();
        }

        private void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            String file = txtBtnBackPic.returns[0];
            // The chosen path is stored relative to the project folder before the preview image is
            // refreshed.
            dataStory.BackPic = new FileName(FileClass.GetSubFileName(file,GlobalTempVar.ProjectPath));
            setPic.ChangeImgSource(txtBtnBackPic, null, "", null, false, false);
        }

        private void nudMaxCol_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            // Changing the column count or either span only moves the existing items through
            // SetPost; the items are not rebuilt.
            dataStory.Column =(int) nudMaxCol.Value;
            SetPost();
        }

        private void nudRowSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            dataStory.SpanRow = (int)nudRowSpan.Value;
            SetPost();
        }

        private void nudColSpan_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            dataStory.SpanCol = (int)nudColSpan.Value;
            SetPost();
        }

        private void txtBtnBackBtn_SetOver(object sender, EventArgs e)
        {
            // The picker returns the button index as text in returns[0]. The grid button images
            // are refreshed from that entry in GetSystemData().Buttons.
            int btny = Convert.ToInt32(txtBtnBackBtn.returns[0]);
            dataStory.ButtonEx.Index = btny;
            setPic.ChangeImgSource(txtBtnBackBtn, GetSystemData().Buttons, GlobalTempVar.ProjectPath, null, false, false);
        }

        private void txtBtnClose_SetOver(object sender, EventArgs e)
        {
            int btny = Convert.ToInt32(txtBtnClose.returns[0]);
            dataStory.CloseButtonEx.Index = btny;
            // The close button image is looked up in SystemGameWin.systemData.Buttons, not through
            // GetSystemData.
            setPic.ChangeImgSource(txtBtnClose, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath, null, false, false);
        }

        private void nudCloseX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            // Each pair of X/Y handlers passes true for the X control and false for the Y control.
            // The viewport handlers differ only in the fourth argument, which is true.
            setPic.ChangeXYByNud(nudCloseX, true, true, false, true);
        }

        private void nudCloseY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudCloseY, false, true, false, true);
        }

        private void nudoX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudoX, true, true, true, true);
        }

        private void nudoY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudoY, false, true, true, true);
        }

        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            // Width passes true and height passes false, matching the X/Y handlers.
            setPic.ChangeWHByNud(nudWidth, true,true,true);
        }

        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeWHByNud(nudHeight, false,true,true);
        }

        private void nudMsgX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudMsgX, true, true, false, true);
        }

        private void nudMsgY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudMsgY, false, true, false, true);
        }

        private void nudPicX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudPicX, true, true, false, true);
        }

        private void nudPicY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudPicY, false, true, false, true);
        }

        private void nudBtnNameX_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudBtnNameX, true, true, false, true);
        }

        private void nudBtnNameY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
                return;

            setPic.ChangeXYByNud(nudBtnNameY, false, true, false, true);
        }

        /// <summary>
        /// Writes the label text straight into the model. It also runs when Init assigns the text,
        /// which is why setPic must exist by then.
        /// </summary>
        private void txtNoneName_TextChanged(object sender, TextChangedEventArgs e)
        {
            dataStory.NoName = txtNoneName.Text;
            setPic.ChangeBitmapText(txtNoneName);
        }

        private void txtBtnNonePic_SetOver(object sender, EventArgs e)
        {
            // When returns is null the picture name is cleared. An empty NoPic makes Init show a
            // random background picture.
            if (txtBtnNonePic.returns != null)
            {
                String file = txtBtnNonePic.returns[0];
                dataStory.NoPic = new FileName(FileClass.GetSubFileName(file, GlobalTempVar.ProjectPath));
            }
            else
                dataStory.NoPic = new FileName("");
            setPic.ChangeImgSource(txtBtnNonePic, null, "", null, false, false);
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // A fresh copy of beforeData, so it stays intact for a later reset; Init reloads
            // every field from it.
            dataStory = (StoryAppreciateModel)Root.ProjectClass.DeepCopy(beforeData);
            // After a reset, dataStory is a new object and no longer the one passed to the
            // constructor, so callers must read the dataStory field rather than their own
            // reference.
            Init();
            SetPost();
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            setPic.PreviewThis(null, false, 0);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Edits are already in dataStory; IsOK only tells the caller the dialog was confirmed.
            IsOK = true;
            Close();
        }

        private void btnQx_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only closes the window. IsOK stays false, and changes already written into
            // dataStory are not undone here.
            Close();
        }

        private void cbShowPic_Click(object sender, RoutedEventArgs e)
        {
            if (isInit || setPic == null)
                return;

            // One chained assignment stores IsPic and enables or disables the picture file and
            // position controls to match the checkbox.
            txtBtnNonePic.IsEnabled = nudPicX.IsEnabled = nudPicY.IsEnabled = dataStory.IsPic = cbShowPic.IsChecked.Value;
            CheckBox cb = (CheckBox)sender;
            setPic.ChangeImgVisible(cb);
        }

        private void cbShowInfo_Click(object sender, RoutedEventArgs e)
        {
            if (isInit || setPic == null)
                return;

            // Same pattern for the info text: IsMsg and the message position controls follow the
            // checkbox, then the preview shows or hides the item.
            nudMsgX.IsEnabled = nudMsgY.IsEnabled = dataStory.IsMsg = cbShowInfo.IsChecked.Value;
            CheckBox cb = (CheckBox)sender;
            setPic.ChangeImgVisible(cb);
        }
    }
}

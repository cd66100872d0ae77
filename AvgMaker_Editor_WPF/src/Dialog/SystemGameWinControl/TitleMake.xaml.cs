/*
 * Lets the user build a title-screen image from a template: the game-name letters, six title
 * buttons, portrait images and a background, all placed on a WinForms PictureBoxEx hosted in this
 * WPF window. The constructor hands the template path to the box, hooks its events and runs init,
 * which sizes the preview, checks the template's fonts against installed ones, collects the letter
 * groups and the background, and deep-copies the button data. Whenever a canvas item is selected,
 * the isInit flag is raised while its values are copied into the controls, so the change handlers
 * (changeName, setFont, changeSelectHalf, setHalfPos and the portrait radio) return early instead
 * of writing those values back. On OK, in default-button mode each visible button's images are
 * written as PNGs and recorded in SystemGameWin.systemData. In every case the combined canvas is
 * then saved as the next free Title_N.jpg, and newName and isOk report the result to the caller.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.ColorDialog;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEditLogic;
using MELSAREL.MessageBox;
using BrineLin;
using System.Drawing.Imaging;
using System.Drawing.Text;
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Windows.Interop;
using TitleTool;
using RENVALOR;
using JalsaRia;
using Image = System.Drawing.Image;
using Color = System.Windows.Media.Color;
using FontFamily = System.Drawing.FontFamily;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using GameSystemData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using SystemData = MELSAREL.AvgMaker.DataStructure.CydeZa.SystemData;
using MapInfo = MELSAREL.AvgMaker.DataStructure.CydeZa.MapInfo;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// TitleMake.xaml 的交互逻辑
    /// </summary>
    public partial class TitleMake : Window
    {

        #region 变量

        /// <summary>
        /// One slot per title button, filled by updateImgButton; a slot is null when its entry is
        /// null or its first image does not load.
        /// </summary>
        private Root.ImageButton[] imgButton = new Root.ImageButton[6];
        public PictureBoxEx pictureBoxEx1;
        /// <summary>
        /// Maps the keys 0 to 5 to the button-name TextButtons, in the order Start, Reload, CG,
        /// BGM, GameSet, Exit. updateImgButton indexes it with the same slot numbers as the button
        /// arrays.
        /// </summary>
        private Hashtable btnHash;          //位置哈希
        /// <summary>
        /// Same slot keys as btnHash, pointing to the matching check boxes.
        /// </summary>
        private Hashtable chbHash;
        /// <summary>
        /// Letter group currently showing the game name. It starts as an empty group so changeName
        /// can use it before any template group has matched.
        /// </summary>
        private ImageViewGroupEx currentTextGroup = new ImageViewGroupEx();


        /// <summary>
        /// Rebuilt by btnChange each time default mode is chosen: six null entries.
        /// </summary>
        public GameSystemData.AvgButtonIndex[] buttonsExDefault;
        /// <summary>
        /// Deep copy of systemData.Title.ButtonsEx taken in init. updateImgButton reads positions
        /// from it and may reset entry indexes to 0 without touching systemData.
        /// </summary>
        public GameSystemData.AvgButtonIndex[] buttonsEx;
        /// <summary>
        /// Deep copy of systemData.Buttons. Every AvgButtonIndex.Index used in updateImgButton is
        /// an index into this list.
        /// </summary>
        private List<AvgButton> allButtons;
        private List<ViewportBitmap> textList;
        private List<ViewportBitmap> otherImage;
        /// <summary>
        /// Filled in init with one string per character of txtGameName as it stands then, e.g. "AB"
        /// gives ["A","B"].
        /// </summary>
        private List<string> textNameList;

        /// <summary>
        /// Full path of the JPEG written by btnOk_Click; set just before the save is attempted.
        /// </summary>
        public string newName;
        /// <summary>
        /// Set to true only after the title image has been saved, right before the window closes.
        /// </summary>
        public bool isOk = false;
        /// <summary>
        /// The data passed to the constructor; init deep-copies its title buttons and button list
        /// from here.
        /// </summary>
        private SystemData systemData;
        /// <summary>
        /// Last ImageViewEx reported by the canvas selection event.
        /// </summary>
        private ImageViewEx currentSelect;
        /// <summary>
        /// True while pictureBoxEx1_SelectionChanged is pushing the selected item's values into the
        /// controls. Handlers that check it return early, so those assignments do not write
        /// half-updated values back into the canvas.
        /// </summary>
        private bool isInit = false;    //是否初始化

        /// <summary>
        /// Image of the template's Bgimage item found by getData; rdoBgSelf_Checked restores a copy
        /// of it when the default background is chosen again.
        /// </summary>
        Image defautBack = null;        //默认背景
        /// <summary>
        /// Colour applied by setFont to the selected letter; loaded from a selected letter or
        /// picked in the colour dialog.
        /// </summary>
        Color fontcolor;                //字体颜色
        #endregion
        #region 初始化
        // 构造函数
        public TitleMake(string name, string path, SystemData data)
        {
            // InitializeComponent must run first, because init reads txtGameName and sizes
            // pictureHost, and the event handlers touch the XAML controls.
            this.InitializeComponent();
            pictureBoxEx1 = new PictureBoxEx();
            // init, getData and checkFont all read pictureBoxEx1.Childrens and Tdc, so the
            // template at path is handed to the box before anything else uses it.
            pictureBoxEx1.DeserializeChildren(path, false);
            pictureBoxEx1.SelectionChanged += new PictureBoxEx.SelectionChangedHandle(pictureBoxEx1_SelectionChanged);
            pictureBoxEx1.MouseMove += new System.Windows.Forms.MouseEventHandler(pictureBoxEx1_MouseMove);
            pictureBoxEx1.Paint += new PaintEventHandler(pictureBoxEx1_Paint);
            pictureBoxEx1.Enabled = false;
            systemData = data;
            // init runs before the game name and the radio buttons are set below, so btnHash,
            // chbHash, buttonsEx and allButtons exist when the button-mode handlers are reached.
            init();
            txtGameName.Text = name;
            rdoDefaultBtn.IsChecked = true;
            rdoBgDefault.IsChecked = true;
            rdoHalfDefault.IsChecked = true;
        }

        private void panelTitleMake_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        // 鼠标移动
        private void pictureBoxEx1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Mirrors the position of the item being dragged into the text or button spin boxes.
            // TextImageEx is tested before ButtonImgViewEx, and other item types change nothing.
            ImageViewEx selectItem = pictureBoxEx1.SelectedItem as ImageViewEx;
            if (selectItem == null)
                return;
            if (selectItem is TextImageEx)
            {
                TextImageEx item = (TextImageEx)selectItem;
                nudTextX.Value = item.Left;
                nudTextY.Value = item.Top;
                return;
            }
            if (selectItem is ButtonImgViewEx)
            {
                ButtonImgViewEx item = (ButtonImgViewEx)selectItem;
                nudBtnX.Value = item.Left;
                nudBtnY.Value = item.Top;
                return;
            }
            if (selectItem.IsFloat)
            {
                return;
            }
        }
        // 选择对象改变
        private void pictureBoxEx1_SelectionChanged(object sender, PictureBoxEx.SelectionChangedEventArgs e)
        {
            // Any exception while copying values ends in the catch, which still clears isInit so
            // the change handlers do not stay muted.
            try
            {
                if (pictureBoxEx1.SelectedItem == null)
                    return;
                ImageViewEx ex = pictureBoxEx1.SelectedItem as ImageViewEx;
                if (ex == null)
                    return;
                // From here to the reset below, every assignment to nudSize, nudTextX, nudHalfX,
                // nudZoom and the like would otherwise call setFont or setHalfPos and write the
                // values straight back.
                isInit = true;
                currentSelect = ex;
                // 文字
                if (ex is TextImageEx)
                {
                    panelBtn.IsEnabled = false;
                    TextImageEx item = (TextImageEx)ex;
                    // The font name goes into the display text and also into objs and returns,
                    // because setFont takes the font name from returns[0].
                    txtBtnFont.SetText(item.TextFont.OriginalFontName, false, -1);
                    txtBtnFont.objs = new string[1] { item.TextFont.OriginalFontName };
                    txtBtnFont.returns = new string[1] { item.TextFont.OriginalFontName };
                    nudSize.Value = (int)item.TextFont.Size;
                    nudTextX.Value = item.Left;
                    nudTextY.Value = item.Top;
                    picColor.Background = new SolidColorBrush(Color.FromArgb(item.ForeBrush.A, item.ForeBrush.R, item.ForeBrush.G, item.ForeBrush.B));
                    // Stored so that a later size or font change in setFont keeps this letter's
                    // own colour instead of the previous one.
                    fontcolor = Color.FromArgb(item.ForeBrush.A, item.ForeBrush.R, item.ForeBrush.G, item.ForeBrush.B);
                }
                else if (ex is ImageViewEx)
                {
                    ImageViewEx item = (ImageViewEx)ex;
                    // The picker shows the item name only in custom-portrait mode; in default mode
                    // it keeps its text.
                    if (rdoHalfDefault.IsChecked == false)
                    {
                        txtBtnHalf.SetText(item.Name, true, -1);
                        txtBtnHalf.returns = new string[1] { item.Name };
                    }
                    nudHalfX.Value = item.Left;
                    nudHalfY.Value = item.Top;
                    // Clamps the zoom box, e.g. PercentX 250 with MaxValue 200 shows 200; the item
                    // itself keeps its size.
                    if (item.PercentX > nudZoom.MaxValue)
                    {
                        nudZoom.Value = nudZoom.MaxValue;
                    }
                    else
                    {
                        nudZoom.Value = item.PercentX;
                    }
                }
                isInit = false;
            }
            catch
            {
                isInit = false;
            }
        }

        private void pictureBoxEx1_Paint(object sender, PaintEventArgs e)
        {
            this.drawAll(e.Graphics, true);
        }
        // 作图
        public void drawAll(Graphics g, bool isTest = false)
        {
        }

        // 初始化
        public void init()
        {
            // Splits the name present when init runs into single-character strings.
            textNameList = new List<string>();
            for (int i = 0; i < txtGameName.Text.Length; i++)
            {
                textNameList.Add(txtGameName.Text.Substring(i, 1));
            }
            pictureBoxEx1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pictureBoxEx1.Dock = DockStyle.Fill;
            pictureBoxEx1.ProjectSize = new System.Drawing.Size(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
            // For a width of 540 the preview is 375 high and its width keeps the project aspect
            // ratio: with a height of 960, 540 * (375 / 960) = 210.9375, truncated to 210.
            if (GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width == 540)
            {
                pictureHost.Width = (pictureBoxEx1.Width = (int)(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * (double)(375f / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)));
                pictureHost.Height = (pictureBoxEx1.Height = 375);
            }
            else
            {
                // Every other screen size gets a fixed 667 x 375 preview, whatever its aspect
                // ratio.
                pictureHost.Width = (pictureBoxEx1.Width = 667);
                pictureHost.Height = (pictureBoxEx1.Height = 375);
            }
            // The box is placed in the host only after its size is set; setZoom and Refresh then
            // run against that size.
            pictureHost.Child = pictureBoxEx1;
            pictureBoxEx1.setZoom();
            pictureBoxEx1.Refresh();
            // 检查已安装字体
            checkFont();
            // 获取现存对象
            getData();

            // 存下系统图标信息
            buttonsEx = (GameSystemData.AvgButtonIndex[])Root.ProjectClass.DeepCopy(systemData.Title.ButtonsEx);
            allButtons = (List<AvgButton>)Root.ProjectClass.DeepCopy(systemData.Buttons);

            // Built last; updateImgButton casts btnHash and chbHash entries by slot, so btnChange
            // must not run before this point.
            btnHash = setTxtBtnHash();
            chbHash = setChbHash();
        }
        private void getData()
        {
            // getData can only read a loaded canvas.
            if (pictureBoxEx1 == null)
            {
                return;
            }
            try
            {
                otherImage = new List<ViewportBitmap>();  //热点区对象
                textList = new List<ViewportBitmap>();
                // Wraps each ImageViewEx of the portrait group in a halfItem. Each getHalfList
                // call builds new halfItem objects, and the combo box holds those from the first
                // call.
                cboHalf.ItemsSource = getHalfList(pictureBoxEx1.Tdc.HalfGroup.Members);
                cboHalf.DisplayMemberPath = "Name";
                if (getHalfList(pictureBoxEx1.Tdc.HalfGroup.Members).Count > 0 && getHalfList(pictureBoxEx1.Tdc.HalfGroup.Members) != null)
                {
                    cboHalf.SelectedIndex = 0;
                }
                // Walks only the top-level children. A letter group that is not a portrait list
                // triggers changeName; a plain item of type Bgimage becomes the default
                // background.
                for (int i = 0; i < pictureBoxEx1.Childrens.Count; i++)
                {
                    if (pictureBoxEx1.Childrens[i] is ImageViewGroupEx)
                    {
                        ImageViewGroupEx group = (ImageViewGroupEx)pictureBoxEx1.Childrens[i];
                        //多文本框组
                        if (!group.Ishalflist)
                        {
                            //字体组合
                            if (group.Isfontlist)
                            {
                                // Lays out the name letters with the text box content at this
                                // moment; isInit is false here, so the call is not skipped.
                                changeName();
                            }
                        }
                    }
                    else
                    {
                        // Non-group children are cast straight to ImageViewEx; any exception in
                        // the scan lands in the empty catch and ends it silently.
                        ImageViewEx item = (ImageViewEx)pictureBoxEx1.Childrens[i];
                        if (item.ItemType == ItemContainerType.Bgimage)
                        {
                            defautBack = item.Image;
                        }
                    }
                }
                pictureBoxEx1.Invalidate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keys are boxed ints, so lookups with an int slot number such as btnHash[i] find them.
        /// </summary>
        public Hashtable setTxtBtnHash()
        {
            Hashtable btn = new Hashtable()
            {
                {0,txtBtnStart},
                {1,txtBtnReload},
                {2,txtBtnCG},
                {3,txtBtnBGM},
                {4,txtBtnGameSet},
                {5,txtBtnExit}
            };
            return btn;
        }
        public Hashtable setChbHash()
        {
            Hashtable chb = new Hashtable()
            {
                {0,chbStart},
                {1,chbReload},
                {2,chbCG},
                {3,chbBGM},
                {4,chbGameSet},
                {5,chbExit}
            };
            return chb;
        }
        // 默认按钮
        GameSystemData.AvgButtonIndex[] getDefaultButton()
        {
            // A null entry means "no button" for updateImgButton: its name box shows allButtons[0]
            // and its check box is cleared.
            GameSystemData.AvgButtonIndex[] defaultBtn = new GameSystemData.AvgButtonIndex[6];
            for (int i = 0; i < defaultBtn.Length; i++)
            {
                defaultBtn[i] = null;
            }
            return defaultBtn;
        }
        #endregion

        #region 其他
        // 隐藏与显示更多设置
        private void lblMoreSet_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the extra-settings grid and grows or shrinks the panel by the same 220, so
            // repeated clicks return it to its starting height.
            if (GridMore.Visibility == Visibility.Visible)
            {
                lblMoreSet.Content = LangClass.GetResourceByKey("DIALOG_SHOUQISHEZHI");
                GridMore.Visibility = Visibility.Hidden;
                panelTitleMake.Height = panelTitleMake.Height - 220;
                return;
            }
            lblMoreSet.Content = LangClass.GetResourceByKey("DIALOG_GENGDUOSHEZHI");
            GridMore.Visibility = Visibility.Visible;
            panelTitleMake.Height = panelTitleMake.Height + 220;
        }
        #endregion
        #region 基本操作
        // 刷新
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // Shows a modal preview of the combined canvas at the project's screen size.
            pictureBoxEx1.ProjectSize = new System.Drawing.Size(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
            PriviewWindow form = new PriviewWindow(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height, pictureBoxEx1.GetCombineImage());
            form.ShowDialog();
        }
        // 游戏名字改变
        public void changeName()
        {
            // Skipped while the selection handler fills the controls, so selecting a letter does
            // not rebuild the name.
            if (isInit)
            {
                return;
            }
            // Uses the trimmed length to find a letter group. When none is found or it has no
            // members, the previously shown group stays in use.
            ImageViewGroupEx imgGroup = getCurrentTextGroup(txtGameName.Text.Trim().Length);
            if (imgGroup != null && imgGroup.Members.Count > 0)
            {
                currentTextGroup = imgGroup;
            }
            currentTextGroup.Visible = true;
            // 游戏名
            List<TextImageEx> list = new List<TextImageEx>();
            int j = 0;
            // Walks the group's TextImageEx members in order. All are hidden, then the first n get
            // one character each and are shown. For "Hero" and a five-letter group, the members
            // get H, e, r, o and the fifth stays hidden.
            for (int i = 0; i < currentTextGroup.Members.Count; i++)
            {
                if (currentTextGroup.Members[i] is TextImageEx)
                {
                    TextImageEx item = (TextImageEx)currentTextGroup.Members[i];
                    item.Visible = false;
                    if (j <= txtGameName.Text.Length - 1)
                    {
                        item.Visible = true;
                        item.Text = item.Name = txtGameName.Text.Substring(j, 1);
                        list.Add(item);
                        j++;
                    }
                }
            }
            // Only the letters actually shown are offered in cboFont for font editing.
            bindText(list);
            pictureBoxEx1.Invalidate();
        }
        // 名字部分更改
        private void txtGameName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.changeName();
        }

        // 保存
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The button group is hidden before the canvas is combined, so the on-canvas buttons
            // do not end up in the saved title image.
            pictureBoxEx1.ProjectSize = new System.Drawing.Size(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
            setButtonBisible(false);

            // Button images are written out only in default-button mode; custom mode leaves
            // SystemGameWin.systemData's buttons unchanged.
            if (rdoDefaultBtn.IsChecked == true)
            {
                // 修正按钮
                if (pictureBoxEx1.Childrens != null)
                {
                    foreach (ItemContainer item in pictureBoxEx1.Childrens)
                    {
                        if (item is ImageViewGroupEx)
                        {
                            ImageViewGroupEx group = (ImageViewGroupEx)item;
                            // Only the first button-list group is processed; its members are
                            // per-button subgroups taken in slot order i, and the break below ends
                            // the outer loop after it.
                            if (group.Isbtnlist)
                            {
                                for (int i = 0; i < group.Members.Count; i++)
                                {
                                    AvgButton btn = null;
                                    GameSystemData.AvgButtonIndex btnIndex = new GameSystemData.AvgButtonIndex(0, 0, 0);
                                    ImageViewGroupEx moveImage = (ImageViewGroupEx)group.Members[i];
                                    // A hidden or empty subgroup clears its slot: index 0 and a
                                    // fresh (0, 0, 0) position.
                                    if (!moveImage.Visible || moveImage.Members.Count == 0)
                                    {
                                        // 取消
                                        SystemGameWin.systemData.Title.BIndex[i] = 0;
                                        SystemGameWin.systemData.Title.ButtonsEx[i] = btnIndex;
                                        continue;
                                    }
                                    // 经过图和默认图
                                    FileName[] btnImage = new FileName[2] { new FileName(FileName.typeF.Graphics, ""), new FileName(FileName.typeF.Graphics, "") };
                                    int count = 0;
                                    // Handles at most two members (the break after j = 1). Each
                                    // member is written as a PNG under Graphics\Button and stored
                                    // as a project-relative path. A third member, if present, is
                                    // ignored.
                                    for (int j = 0; j < moveImage.Members.Count; j++)
                                    {
                                        ImageViewEx btnItem = (ImageViewEx)moveImage.Members[j];
                                        string saveName = GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + btnItem.Name;
                                        if (ImageClass.SaveBitmapImageAsPng(ImageClass.BitmapToBitmapImage(btnItem.EffectImage, "png"), saveName))
                                        {
                                            btnImage[count] = new FileName(FileName.typeF.Graphics, FileClass.GetSubFileName(saveName, GlobalObject.GlobalTempVar.ProjectPath));
                                            count++;
                                        }
                                        // The position is replaced on every pass, even when the
                                        // save failed, so the second member's Left/Top wins.
                                        btnIndex = new GameSystemData.AvgButtonIndex(0, btnItem.Left, btnItem.Top);
                                        if (j >= 1)
                                        {
                                            break;
                                        }
                                    }
                                    // The new button is appended to
                                    // SystemGameWin.systemData.Buttons; the chained assignment
                                    // below stores systemData.Buttons.Count - 1 both in BIndex and
                                    // in the index object.
                                    btn = new AvgButton(btnImage, moveImage.Name, 0, 0);
                                    SystemGameWin.systemData.Buttons.Add(btn);

                                    // 设置系统信息
                                    SystemGameWin.systemData.Title.BIndex[i] = btnIndex.Index = systemData.Buttons.Count - 1;
                                    SystemGameWin.systemData.Title.ButtonsEx[i] = btnIndex;
                                }
                                break;
                            }
                        }
                    }
                }
            }

            // 保存
            Image save = pictureBoxEx1.GetCombineImage();
            string path = GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Background\\";
            // Looks for the smallest free number from 1 upward: with Title_1.jpg and Title_2.jpg
            // present, the name becomes Title_3.jpg.
            int the_count = 1;
            while (File.Exists(path + "Title_" + the_count + ".jpg"))
            {
                the_count++;
            }
            this.newName = path + "Title_" + the_count;
            this.newName += ".jpg";
            // Only a successful save sets isOk and closes the window. On failure a message is
            // shown and the window stays open for another attempt.
            if (ImageClass.SaveImage(save, this.newName))
            {
                MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("RELEASE_BAOCUNCHENGGONG"), 1, 3);
                this.isOk = true;
                this.Close();
                return;
            }
            MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("DIALOG_BAOCUNSHIBAICHONGSHI"), 1, 3);
        }
        #endregion
        #region 字体
        // 选择颜色
        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Colour changes are applied only when the dialog returns with isOk set; setFont then
            // repaints the letter.
            ColorSelectorWindow cd = new ColorSelectorWindow(true);
            cd.ShowDialog();
            if (cd.isOk)
            {
                picColor.Background = new SolidColorBrush(cd.returnColor);
                fontcolor = cd.returnColor;
                setFont();
            }
        }
        // 改变字体
        public void setFont()
        {
            // Applies the font controls to the letter selected in cboFont, not to the canvas
            // selection. It does nothing while isInit is set, before a font has been chosen
            // (returns null) or with no letter selected, and any exception is swallowed.
            try
            {
                if (isInit || txtBtnFont.returns == null)
                {
                    return;
                }
                if (cboFont.SelectedItem == null)
                {
                    return;
                }
                ItemContainer c = cboFont.SelectedItem as ItemContainer;
                if (c is TextImageEx)
                {
                    TextImageEx txt = (TextImageEx)c;
                    // The font size is truncated to int; a new Font is built on every call.
                    txt.TextFont = new Font(txtBtnFont.returns[0], (int)nudSize.Value);
                    // 文本框也要改变
                    txtBtnFont.SetText(txtBtnFont.returns[0], false, -1);
                    // fontcolor holds the colour loaded from the selected letter or picked in
                    // the swatch.
                    txt.ForeBrush = System.Drawing.Color.FromArgb(fontcolor.A, fontcolor.R, fontcolor.G, fontcolor.B);
                    // The position is pushed from the text spin boxes as well, so any font, size
                    // or colour change also moves the letter to nudTextX/nudTextY.
                    txt.Left = (int)nudTextX.Value;
                    txt.Top = (int)nudTextY.Value;
                    pictureBoxEx1.Invalidate();
                }
            }
            catch (Exception)
            {
            }
        }
        private void txtBtnFont_SetOver(object sender, EventArgs e)
        {
            this.setFont();
        }
        private void nudSize_ValueChanged(object sender, EventArgs e)
        {
            this.setFont();
        }


        // 检查字体
        public void checkFont()
        {
            // Goes two levels deep: top-level letter groups whose members are letter groups
            // holding TextImageEx items. Each distinct font name is checked once, by exact string
            // comparison with the installed family names.
            List<string> errorfont = new List<string>();
            List<string> exitFont = new List<string>();
            InstalledFontCollection MyFont = new InstalledFontCollection();
            FontFamily[] MyFontFamilies = MyFont.Families;
            int Count = MyFontFamilies.Length;

            foreach (ItemContainer item in pictureBoxEx1.Childrens)
            {
                if (item is ImageViewGroupEx)
                {
                    ImageViewGroupEx group = (ImageViewGroupEx)item;
                    if (group.Isfontlist)
                    {
                        foreach (ItemContainer item1 in group.Members)
                        {
                            if (item1 is ImageViewGroupEx)
                            {
                                ImageViewGroupEx txt1 = (ImageViewGroupEx)item1;
                                if (txt1.Isfontlist)
                                {
                                    foreach (ItemContainer item2 in txt1.Members)
                                    {
                                        if (item2 is TextImageEx)
                                        {
                                            TextImageEx txt = (TextImageEx)item2;
                                            // exitFont records every name already checked and
                                            // errorfont the missing ones, so a font used by many
                                            // letters is looked up only once.
                                            if (exitFont.IndexOf(txt.TextFont.OriginalFontName) < 0 && errorfont.IndexOf(txt.TextFont.OriginalFontName) < 0)
                                            {
                                                bool have = false;
                                                for (int i = 0; i < Count; i++)
                                                {
                                                    string fontFamilyName = MyFontFamilies[i].Name;
                                                    if (txt.TextFont.OriginalFontName == fontFamilyName)
                                                    {
                                                        have = true;
                                                        break;
                                                    }
                                                }
                                                if (!have)
                                                {
                                                    errorfont.Add(txt.TextFont.OriginalFontName);
                                                }
                                                if (exitFont.IndexOf(txt.TextFont.OriginalFontName) == -1)
                                                {
                                                    exitFont.Add(txt.TextFont.OriginalFontName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Lists each missing font on its own line. If the user confirms, a download page is
            // opened for each font; a failure is logged and the loop goes on with the next font.
            if (errorfont.Count > 0)
            {
                string msg = LangClass.GetResourceByKey("DIALOG_JIANCEWEIANZHUANGZITI");
                foreach (string s in errorfont)
                {
                    msg += "\n【" + s + "】";
                }
                msg += "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUXIAZAIZHENBANZITI") +
                    "\n" + LangClass.GetResourceByKey("DIALOG_YUFANGZHENGWEIHUOBAN") +
                    "\n" + LangClass.GetResourceByKey("DIALOG_QINGWUYONGZUOQITAYONGTU") +
                    "\n\n" + LangClass.GetResourceByKey("DIALOG_XIAZAIWANCHENGCHONGQIGONGJU");
                if (MELSAREL.MessageBox.MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), msg, 1, 2).Value)
                {
                    foreach (string s in errorfont)
                    {
                        try
                        {
                            JalsaRia.WebClass.OpenNetwork(JalsaRia.WebClass.GetFontDownUrl(s), new WindowInteropHelper(this).Handle);
                        }
                        catch (Exception ex)
                        {
                            LogClass.RuningLog("TitleMake-FontDownUrl操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
                        }
                    }
                }
            }
        }
        #endregion
        #region 文字
        // 获取当前范围的文字组
        ImageViewGroupEx getCurrentTextGroup(int count)
        {
            // Returns the letter group holding exactly count letters, falling back one letter at a
            // time. Example: groups of 2, 4 and 6 letters with count 5 find nothing, then count 4
            // returns the second group. With count 1 and groups of 2 and 4, the search reaches 0
            // and returns null.
            if (count <= 0)
            {
                return null;
            }
            // Without a font group there is nothing to choose from, so the caller keeps its
            // current group.
            if ((pictureBoxEx1.Tdc == null || pictureBoxEx1.Tdc.FontGroup == null ||
                    pictureBoxEx1.Tdc.FontGroup.Members == null || pictureBoxEx1.Tdc.FontGroup.Members.Count == 0))
            {
                return null;
            }
            bool f = false;
            // If the group already shown has the right letter count, its members are all made
            // visible and it is kept without touching the others.
            if (this.getFontCount(currentTextGroup.Members) == count)
            {
                foreach (ItemContainer item in currentTextGroup.Members)
                {
                    item.Visible = true;
                }
                return currentTextGroup;
            }
            // Every group is hidden. Groups visited before the match have their members hidden,
            // the matching group and its members are shown, and groups after the match keep their
            // members' visibility.
            ImageViewGroupEx imageViewGroupEx = null;
            foreach (ImageViewGroupEx item2 in pictureBoxEx1.Tdc.FontGroup.Members)
            {
                item2.Visible = false;
                int fontCount = getFontCount(item2.Members);
                if (!f)
                {
                    if (count == fontCount)
                    {
                        item2.Visible = true;
                        f = true;
                        imageViewGroupEx = item2;
                    }
                    foreach (ItemContainer member in item2.Members)
                    {
                        member.Visible = f;
                    }
                }
            }
            if (f)
            {
                return imageViewGroupEx;
            }
            // No exact match: the search repeats with one letter fewer.
            count--;
            return getCurrentTextGroup(count);
        }
        // 获取字数
        int getFontCount(List<ItemContainer> list)
        {
            // Counts only direct TextImageEx members; nested groups and other items are ignored.
            int count = 0;
            foreach (ItemContainer item in list)
            {
                if (item is TextImageEx)
                {
                    count++;
                }
            }
            return count;

        }
        // 绑定文字框
        public void bindText(List<TextImageEx> list)
        {
            // The combo box shows each letter by Name, which changeName sets to the letter's
            // character; the first letter is then selected.
            if (list == null)
            {
                return;
            }
            cboFont.ItemsSource = list;
            cboFont.DisplayMemberPath = "Name";
            if (list.Count > 0 && list != null)
            {
                cboFont.SelectedIndex = 0;
            }
        }
        //初始化字体
        public void initFont()
        {
            // Resets the letter controls to a fixed font name, black, size 12 and position (1, 2).
            txtBtnFont.SetText("宋体", true, -1);
            picColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            nudSize.Value = 12;
            nudTextX.Value = 1;
            nudTextY.Value = 2;
        }
        // 组合选项改变
        private void cboFont_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The same changeSelectHalf serves both combo boxes; it tells letters and portraits
            // apart by the selected item's type.
            changeSelectHalf((ComboBox)sender);
        }
        #endregion
        #region 按钮设置
        // 设置按钮显示或隐藏
        public void setButtonBisible(bool isVisible)
        {
            // Changes only the first button-list group and repaints; a canvas without one is left
            // untouched.
            if (pictureBoxEx1.Childrens == null)
            {
                return;
            }
            foreach (ItemContainer item in pictureBoxEx1.Childrens)
            {
                if (item is ImageViewGroupEx)
                {
                    ImageViewGroupEx group = (ImageViewGroupEx)item;
                    if (group.Isbtnlist)
                    {
                        group.Visible = isVisible;
                        pictureBoxEx1.Invalidate();
                        return;
                    }
                }
            }
        }
        // 添加选择切换
        private void rdoSelfBtn_Checked(object sender, RoutedEventArgs e)
        {
            this.btnChange();
        }
        /// <summary>
        /// 按钮改变
        /// </summary>
        public void btnChange()
        {
            // 使用默认图标
            if (rdoDefaultBtn.IsChecked == true)
            {
                // Default mode locks the button panel and shows six empty slots in the name and
                // check boxes.
                panelBtn.IsEnabled = false;
                buttonsExDefault = this.getDefaultButton();
                updateImgButton(this.buttonsExDefault);

            }
            // 自定义图标
            else if (rdoSelfBtn.IsChecked == true)
            {
                panelBtn.IsEnabled = true;
                updateImgButton(this.buttonsEx);
            }
            // The on-canvas button group is visible only in default mode.
            setButtonBisible((bool)rdoDefaultBtn.IsChecked);
        }

        /// <summary>
        /// 刷新按钮
        /// </summary>
        /// <param name="btn"></param>
        public void updateImgButton(GameSystemData.AvgButtonIndex[] btn)
        {
            // Fills the six name boxes, check boxes and image slots from btn. A null array changes
            // nothing.
            if (btn != null)
            {
                for (int i = 0; i < btn.Length; i++)
                {
                    // A null slot shows allButtons[0]'s name with tag 0; otherwise the name and
                    // tag come from allButtons at the slot's Index.
                    if (btn[i] == null)
                    {
                        ((TextButton)btnHash[i]).SetText(allButtons[0].Name, false, 0);
                    }
                    else
                    {
                        ((TextButton)btnHash[i]).SetText(allButtons[btn[i].Index].Name, false, btn[i].Index);
                    }
                }
                // A slot is checked only when it has an entry and that button's NoneImage name is
                // not empty; e.g. Index 3 with an empty NoneImage name leaves the box unchecked.
                for (int i = 0; i < 6; i++)
                {
                    ((CheckBox)chbHash[i]).IsChecked = btn[i] == null ? false : allButtons[btn[i].Index].NoneImage.name == "" ? false : true;
                }
                for (int i = 0; i < btn.Length; i++)
                {
                    if (btn[i] != null)
                    {
                        // Both images are loaded from Graphics\Button by the file names stored on
                        // the button.
                        System.Windows.Media.Imaging.BitmapImage[] images1 = new System.Windows.Media.Imaging.BitmapImage[2] {
                                ImageClass.ConventToBitmapImage(ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + allButtons[btn[i].Index].NoneImage.name) ),
                            ImageClass.ConventToBitmapImage( ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + allButtons[btn[i].Index].MoveImage.name) )};
                        // When the first image comes back null, the slot's index is reset to 0 in
                        // the passed array and the slot gets no ImageButton.
                        if (images1[0] == null)
                        {
                            btn[i].Index = 0;
                            imgButton[i] = null;
                            continue;
                        }
                        // The position comes from buttonsEx, not from btn, so default-mode slots
                        // are also placed at the copied title positions.
                        imgButton[i] = new Root.ImageButton(images1, this.buttonsEx[i].X, this.buttonsEx[i].Y, true, false);
                    }
                    else
                    {
                        imgButton[i] = null;
                    }
                }
            }
        }
        #endregion
        #region 立绘部分
        // 获得立绘列表
        List<halfItem> getHalfList(List<ItemContainer> listItem)
        {
            // Only ImageViewEx members become halfItems; each one records its view's current image
            // as the default.
            List<halfItem> list = new List<halfItem>();
            listItem.ForEach(item =>
            {
                if (item is ImageViewEx)
                {
                    list.Add(new halfItem((ImageViewEx)item));
                }
            });
            return list;
        }

        // 立绘文字改变
        private void txtBtnHalf_SetOver(object sender, EventArgs e)
        {
            this.setHalf();
        }
        // 设置立绘
        public void setHalf()
        {
            // Applies the file chosen in the portrait picker to the selected portrait. Nothing
            // happens without a selection, and exceptions (e.g. no file chosen yet) are swallowed.
            try
            {
                if (cboHalf.SelectedIndex < 0)
                {
                    return;
                }
                halfItem item = cboHalf.SelectedItem as halfItem;
                if (item == null)
                {
                    return;
                }
                // The display name is stored so that changeSelectHalf and the custom radio can
                // show it again later.
                item.selfImgName = txtBtnHalf.TextEX;
                // A load returning null clears the view's images and the stored custom image, then
                // repaints.
                Image img = ImageClass.loadImage(txtBtnHalf.returns[0].ToString());
                if (img == null)
                {
                    item.halfView.Image = null;
                    item.halfView.EffectImage = null;
                    item.selfImg = null;
                    pictureBoxEx1.Invalidate();
                    return;
                }
                // View and custom slot get separate Bitmap copies, so switching back and forth
                // reuses selfImg independently of the view.
                item.halfView.Visible = true;
                item.halfView.Image = new Bitmap(img);
                item.selfImg = new Bitmap(img);
                // Size is the image size scaled by the view's percentages: 800 x 1200 at 50 %
                // gives 400 x 600.
                item.halfView.Width = (int)(item.halfView.Image.Width * item.halfView.PercentX / 100.0);
                item.halfView.Height = (int)(item.halfView.Image.Height * item.halfView.PercentY / 100.0);
                nudZoom.Value = item.halfView.PercentX;
                pictureBoxEx1.Invalidate();
            }
            catch
            {
            }
        }

        // 猜立绘
        private void btnGuess_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as setHalf, but the file comes from getHalf and the path is built under
            // the project's Graphics folder. Without a selected portrait the null item throws and
            // the catch ends the call.
            try
            {
                lblHalf.Content = getHalf();
                txtBtnHalf.SetText(lblHalf.Content.ToString(), true, -1);
                txtBtnHalf.returns = new string[1] { GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\" + lblHalf.Content.ToString() };
                halfItem item = cboHalf.SelectedItem as halfItem;
                item.selfImgName = txtBtnHalf.TextEX;
                Image img = ImageClass.loadImage(txtBtnHalf.returns[0].ToString());
                if (img == null)
                {
                    item.halfView.Image = null;
                    item.halfView.EffectImage = null;
                    item.selfImg = null;
                    pictureBoxEx1.Invalidate();
                    return;
                }
                item.halfView.Visible = true;
                item.halfView.Image = new Bitmap(img);
                item.selfImg = new Bitmap(img);
                item.halfView.Width = (int)(item.halfView.Image.Width * item.halfView.PercentX / 100.0);
                item.halfView.Height = (int)(item.halfView.Image.Height * item.halfView.PercentY / 100.0);
                nudZoom.Value = item.halfView.PercentX;
                pictureBoxEx1.Invalidate();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Counts how often each picture name is used by add-picture and replace-picture events
        /// across all maps and returns the most used one. Example: a used 3 times and b once gives
        /// a. Ties go to whichever key the Hashtable enumerates first, an order Hashtable does not
        /// define.
        /// </summary>
        public string getHalf()
        {
            string result = "";
            Hashtable hash = new Hashtable();
            // Every event of every map in the story tree is scanned.
            for (int i = 0; i < GlobalObject.GlobalTempVar.Pdata.Story_tree.List.Count; i++)
            {
                MapInfo map = GlobalObject.GlobalTempVar.Pdata.Story_tree.List[i];
                for (int j = 0; j < map.List.Count; j++)
                {
                    EventBase item = map.List[j];
                    // Add events are counted only when they have exactly 11 parameters, or more
                    // than 12 with parameter 11 equal to "0".
                    if (item.Code == ESF_EventCode.Command_AddPicture)
                    {
                        if (item.Parameter[0] != "1" && item.Parameter[0] != "2" && item.Parameter[0] != "23")
                        {
                            if (item.Parameter.Length == 11 || (item.Parameter.Length > 12 && item.Parameter[11] == "0"))
                            {
                                string v = item.Parameter[1];
                                if (hash[v] == null)
                                {
                                    hash.Add(v, 1);
                                    continue;
                                }
                                int value = Convert.ToInt32(hash[v].ToString()) + 1;
                                hash[v] = value;
                            }
                        }

                    }
                    // Replace events are counted only when they name a picture.
                    if (item.Code == ESF_EventCode.Command_ReplacePicture)
                    {
                        if (item.Parameter[0] != "1" && item.Parameter[0] != "2" && item.Parameter[0] != "23")
                        {
                            string v = item.Parameter[1];
                            if (v != "")
                            {
                                if (hash[v] == null)
                                {
                                    hash.Add(v, 1);
                                    continue;
                                }
                                int value = Convert.ToInt32(hash[v].ToString()) + 1;
                                hash[v] = value;
                            }
                        }

                    }
                }
            }
            // Only a count above the current maximum replaces the result, so the first key reached
            // with the top count is kept.
            int max = 0;
            foreach (object k in hash.Keys)
            {
                int v = Convert.ToInt32(hash[k].ToString());
                if (v > max)
                {
                    max = v;
                    result = k.ToString();
                }
            }
            // 随机找一个
            if (result == "")
            {
                // With no counted picture, a random file from Graphics\Half is used; an empty or
                // missing folder leaves the result empty.
                string[] filePath = FileClass.GetFolderFiles(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\Half");
                if (filePath != null && filePath.Length > 0)
                {
                    Random r = new Random();
                    int index = r.Next(0, filePath.Length);
                    result = FileClass.GetFileNameAfter(filePath[index]);
                }
            }
            return result;
        }

        private void cboHalf_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.changeSelectHalf((ComboBox)sender);
        }
        // 选择组件改变
        public void changeSelectHalf(ComboBox cbo)
        {
            // Ignored while the selection handler fills the controls, which keeps the combo box
            // and the canvas selection from setting each other in a loop.
            if (isInit)
            {
                return;
            }
            // 针对文字第一个字体的
            if (cbo.SelectedItem is ItemContainer)
            {
                // Letter entries from cboFont are ItemContainers and are simply selected on the
                // canvas.
                ItemContainer item = cbo.SelectedItem as ItemContainer;
                if (item != null)
                {
                    pictureBoxEx1.SelectedItem = item;
                }
            }
            // 针对立绘
            else
            {
                // Portrait entries select their view and restore their default/custom radios and
                // picker text.
                halfItem item = cbo.SelectedItem as halfItem;
                if (item != null)
                {
                    pictureBoxEx1.SelectedItem = item.halfView;
                    rdoHalfDefault.IsChecked = item.isDefault;
                    rdoHalfSelf.IsChecked = !item.isDefault;
                    if (!item.isDefault && item.selfImgName != null)
                    {
                        txtBtnHalf.SetText(item.selfImgName, true, -1);
                    }
                }
            }
        }
        // 立绘设置
        private void rdoHalfSelf_Checked(object sender, RoutedEventArgs e)
        {
            // Handles both radio states: the default radio shows the template image, and the
            // custom radio shows the stored custom image if there is one.
            if (isInit)
            {
                return;
            }
            // The portrait picker panel can be used only in custom mode.
            panelHalf.IsEnabled = (bool)rdoHalfSelf.IsChecked;
            halfItem item = cboHalf.SelectedItem as halfItem;
            if (item == null)
            {
                return;
            }
            // Restores the template image and resizes it by the view's stored percentages.
            if (rdoHalfDefault.IsChecked == true)
            {
                item.halfView.Visible = true;
                item.halfView.Image = item.defaultImg;
                item.halfView.Width = (int)(item.halfView.Image.Width * item.halfView.PercentX / 100.0);
                item.halfView.Height = (int)(item.halfView.Image.Height * item.halfView.PercentY / 100.0);
                nudZoom.Value = item.halfView.PercentX;
                item.isDefault = true;
            }
            else
            {
                // Without a custom image the picker is cleared and the current image stays until a
                // file is chosen.
                if (item.selfImg != null)
                {
                    item.halfView.Image = item.selfImg;
                    item.halfView.Width = (int)(item.halfView.Image.Width * item.halfView.PercentX / 100.0);
                    item.halfView.Height = (int)(item.halfView.Image.Height * item.halfView.PercentY / 100.0);
                    txtBtnHalf.SetText(item.selfImgName, true, -1);
                    nudZoom.Value = item.halfView.PercentX;
                }
                else
                {
                    txtBtnHalf.SetText("", true, -1);
                }
                item.isDefault = false;
            }
            pictureBoxEx1.Invalidate();
        }
        // 立绘坐标设置
        public void setHalfPos()
        {
            // Moves the selected portrait to the spin-box position. In custom mode a file must
            // have been chosen first (returns not null).
            if (isInit)
            {
                return;
            }
            if (cboHalf.SelectedItem == null)
            {
                return;
            }
            if (rdoHalfDefault.IsChecked == false && txtBtnHalf.returns == null)
            {
                return;
            }
            halfItem item = cboHalf.SelectedItem as halfItem;
            if (item != null && item.halfView != null)
            {
                item.halfView.Left = (int)nudHalfX.Value;
                item.halfView.Top = (int)nudHalfY.Value;
                pictureBoxEx1.Invalidate();
            }
        }
        private void nudHalfX_ValueChanged(object sender, EventArgs e)
        {
            this.setHalfPos();
        }

        private void nudHalfY_ValueChanged(object sender, EventArgs e)
        {
            this.setHalfPos();
        }

        private void nudZoom_ValueChanged(object sender, EventArgs e)
        {
            if (cboHalf.SelectedItem == null)
            {
                return;
            }
            // Only Width and Height change: 80 % of a 500 x 1000 image gives 400 x 800.
            // PercentX/PercentY stay as they were, and setHalf and the default radio size from
            // those.
            int v = (int)nudZoom.Value;
            halfItem item = cboHalf.SelectedItem as halfItem;
            if (item == null || item.halfView.Image == null)
            {
                return;
            }
            item.halfView.Width = (int)((v / 100.0) * item.halfView.Image.Width);
            item.halfView.Height = (int)((v / 100.0) * item.halfView.Image.Height);
            pictureBoxEx1.Invalidate();
        }
        #endregion
        #region 背景设置
        private void rdoBgSelf_Checked(object sender, RoutedEventArgs e)
        {
            // The background picker is usable only in custom mode; a custom background is applied
            // again only if a file was picked before.
            txtBg.IsEnabled = (bool)rdoBgSelf.IsChecked;
            if (rdoBgSelf.IsChecked == true)
            {
                if (txtBg.returns != null)
                {
                    changeBg();
                }
            }
            else
            {
                // Only the first non-floating image in Imageex is treated as the background; it
                // gets a copy of the default background, or null when there is none or the copy
                // fails.
                foreach (ImageViewEx item in pictureBoxEx1.Tdc.Imageex)
                {
                    if (!item.IsFloat)
                    {
                        if (defautBack==null)
                        {
                            item.Image = null;
                            break;
                        }
                        try
                        {
                            item.Image = new Bitmap(defautBack);
                        }
                        catch (Exception)
                        {
                            item.Image = null;
                        }
                        break;
                    }
                }
                pictureBoxEx1.Invalidate();
            }
        }
        // 背景文字改变
        public void changeBg()
        {
            // Loads the picked file into the first non-floating image; a failed load clears both
            // images. txtBg.returns must be set before this runs.
            foreach (ImageViewEx item in pictureBoxEx1.Tdc.Imageex)
            {
                if (!item.IsFloat)
                {
                    Image img = ImageClass.loadImage(txtBg.returns[0].ToString());
                    if (img == null)
                    {
                        item.Image = null;
                        item.EffectImage = null;
                        break;
                    }
                    item.Image = new Bitmap(img);
                    break;
                }
            }
            pictureBoxEx1.Invalidate();
        }
        private void txtBg_SetOver(object sender, EventArgs e)
        {
            this.changeBg();
        }
        #endregion

        #region 立绘类
        /// <summary>
        /// Pairs a portrait view with its template image and an optional custom image; isDefault
        /// says which of the two the view currently shows.
        /// </summary>
        [Serializable]
        public class halfItem
        {
            private string name;
            public ImageViewEx halfView;
            public bool isDefault = false;
            public Bitmap defaultImg = null;
            public Bitmap selfImg = null;
            public string selfImgName = null;

            /// <summary>
            /// Shown by cboHalf through its DisplayMemberPath "Name".
            /// </summary>
            public string Name
            {
                get
                {
                    return name;
                }

                set
                {
                    name = value;
                }

            }

            public halfItem()
            {
            }
            /// <summary>
            /// The view's image at wrapping time is kept as the default; a portrait starts in
            /// default mode with no custom image.
            /// </summary>
            public halfItem(ImageViewEx view)
            {
                this.halfView = view;
                this.name = view.Name;
                this.isDefault = true;
                this.defaultImg = view.Image;
                this.selfImg = null;
            }
        }
        #endregion
    }
}

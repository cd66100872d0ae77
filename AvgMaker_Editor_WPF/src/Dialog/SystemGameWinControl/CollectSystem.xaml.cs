/*
 * Edits a collect-system model inside a WPF user control: a background picture, a back button and
 * a list of collect entries, each with a button position, shown on a scaled SystemSetPic preview.
 * UpdateData keeps the live model plus a deep-copied snapshot, then InitData fills the inputs,
 * rebuilds the preview through InitPicRe and rebinds the list box. Entry buttons are placed either
 * freely one by one through nudFreeX/nudFreeY, or as a group from nudStartX/nudStartY and
 * nudSpacing along a row or a column, which ChangeX and ChangeY compute. Drags, numeric edits,
 * list commands and dialogs all write straight into appCollectSystem and, while isInit is false,
 * report through the SetApp delegate. GetSystemData must be assigned before UpdateData, because
 * button names and images are looked up by index in its Buttons list.
 */
using AvgMaker_Editor_WPF.Dialog.CollectSystemControl;
using AvgMaker_Editor_WPF.Dialog.Const;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// CollectSystem.xaml 的交互逻辑
    /// </summary>
    public partial class CollectSystem : UserControl
    {
        /// <summary>
        /// Model edited in place; every handler writes into it directly, so the caller's object
        /// changes as the user works.
        /// </summary>
        public CollectSystemModel appCollectSystem;
        /// <summary>
        /// Deep copy taken in UpdateData; ReNew reads the starting positions and layout flags back
        /// from it.
        /// </summary>
        public CollectSystemModel appTempCollectSystem;
        /// <summary>
        /// Invoked with true after a change, but only while isInit is false, to tell the owner the
        /// model changed.
        /// </summary>
        public ExecuteSetApp SetApp;
        /// <summary>
        /// Supplies the SystemData whose Buttons list is indexed by each AvgButtonIndex.Index to
        /// get button names and image files.
        /// </summary>
        public GetSystem GetSystemData;
        SystemSetPic setPic;
        /// <summary>
        /// Items handed to setPic.Init. InitPicRe adds the background first, the back button second
        /// and then the entry buttons, and setPic_OnChangeLocation relies on those positions.
        /// </summary>
        List<BindItem> bindList;
        /// <summary>
        /// Offsets that center the scaled screen inside gridPre, clamped at zero when the scaled
        /// screen is wider or taller than the grid.
        /// </summary>
        double d_x, d_y;
        /// <summary>
        /// Set true by UpdateData and public, so the owner decides when edits start being reported;
        /// SetApp is only called while it is false.
        /// </summary>
        public bool isInit = true;
        /// <summary>
        /// While true, the start-position ValueChanged handlers return at once, so rewriting
        /// nudStartX/nudStartY from a drag does not trigger a second layout pass.
        /// </summary>
        bool isCanChangeXY;//是否可以修改坐标
        /// <summary>
        /// When true, the value and checkbox handlers skip their layout work and cbFree_Unchecked
        /// skips its confirmation.
        /// </summary>
        bool isReSet;
        /// <summary>
        /// Clipboard for copy, cut and paste of a single entry; it always holds a deep copy, never
        /// a row of the list.
        /// </summary>
        CollectAppreciateModel tempCollectAppreciate;

        /// <summary>
        /// 代理 添加系统
        /// </summary>
        /// <param name="f"></param>
        public delegate void ExecuteSetApp(bool f = true);
        /// <summary>
        /// 代理 获取系统
        /// </summary>
        /// <returns></returns>
        public delegate SystemData GetSystem();

        public CollectSystem()
        {
            InitializeComponent();
            bindList = new List<BindItem>();
        }
        /// <summary>
        /// The snapshot is taken before InitData, which may append the 快捷选项 placeholder, so
        /// appTempCollectSystem holds the entries exactly as passed in.
        /// </summary>
        public void UpdateData(CollectSystemModel collectSystem)
        {
            isInit = true;
            appCollectSystem = collectSystem;
            appTempCollectSystem = (CollectSystemModel)CommonClass.DeepCopy(appCollectSystem);
            InitData();
        }
        /// <summary>
        /// Scale from screen pixels to preview pixels, recomputed by every InitPicRe call.
        /// </summary>
        double zoom = 1;
        /// <summary>
        /// SetShowValue runs before InitPicRe and SetXYStyle, so the start and spacing boxes
        /// already hold the model's values when the group layout is recomputed.
        /// </summary>
        private void InitData(int selectIndex = 0)
        {
            txtBackPic.SetText(appCollectSystem.BackPic.name);
            // The back button index must be a valid position in GetSystemData().Buttons, or this
            // lookup throws.
            txtBackButton.SetText(GetSystemData().Buttons[appCollectSystem.BackButton.Index].Name, false, appCollectSystem.BackButton.Index);
            SetShowValue();
            InitPicRe();
            cbFree.IsChecked = appCollectSystem.IsFree;
            cbRow.IsChecked = appCollectSystem.IsRow;
            SetXYStyle();
            // InitPicRe has just recreated every item bound to the start boxes, so free mode needs
            // them rebound to the free boxes.
            if (cbFree.IsChecked == true)
            {
                isCheckFree();
            }

            // Keeps one 快捷选项 entry as the row that is double-clicked to add a new entry;
            // AddOrUpdate and Paste_Click keep it at the end of the list.
            if (appCollectSystem.CamList.Where(t => t.CollectType == CollectTypeEnum.快捷选项).Count() <= 0)
            {
                appCollectSystem.CamList.Add(new CollectAppreciateModel(0, CollectTypeEnum.快捷选项, null, LangClass.GetResourceByKey("COLLECT_SHUANGJITIANJIAXINXIANG")));
            }

            RefreshList(selectIndex);
        }

        private void RefreshList(int selectIndex)
        {
            // Clearing ItemsSource first forces the list box to re-read CamList, since the same
            // List instance is reassigned and a plain List raises no change notifications.
            lbCollectSystem.ItemsSource = null;
            lbCollectSystem.ItemsSource = appCollectSystem.CamList;
            lbCollectSystem.SelectedIndex = selectIndex;
        }
        /// <summary>
        /// 设置预览图
        /// </summary>
        private void InitPicRe()
        {
            // The whole preview is thrown away and rebuilt from the model on every call.
            bindList.Clear();
            setPic = null;
            gridPre.Children.Clear();
            // Example: gridPre 900×480 and a 1280×720 screen give zoom 480/720 ≈ 0.667, scaled
            // width ≈ 853, d_x ≈ (900 − 853)/2 ≈ 23 and d_y = 0.
            zoom = (float)gridPre.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (gridPre.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (gridPre.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;

            //创建完成 设置值
            if (appCollectSystem.CamList != null && appCollectSystem.CamList.Count > 0)
            {
                // Start and free boxes show the first entry's position, or 0 when that entry has
                // no button, as the placeholder does; an empty list draws nothing.
                nudStartX.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.X;
                nudStartY.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.Y;
                nudFreeX.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.X;
                nudFreeY.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.Y;
            }
            else
            {
                return;
            }
            new BindItem(BindType.Image, "UI\\" + appCollectSystem.BackPic.name, new Point(0, 0),
                    txtBackPic, null, null, "", false, false);
            // Portrait screens 540 wide get the background cropped from its top-left corner to at
            // most 540×960 and scaled to 540×960; if the file cannot be loaded no background item
            // is added.
            if (GlobalTempVar.Pdata.Screen_hash.Width < GlobalTempVar.Pdata.Screen_hash.Height)
            {
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540)
                {
                    var bitmapImage = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\UI\\" + appCollectSystem.BackPic.name);
                    if (bitmapImage != null)
                    {
                        bitmapImage = (BitmapImage)ImageClass.BitmapSourceToBitmapImage(
                            new CroppedBitmap(bitmapImage, new Int32Rect(0, 0,
                            bitmapImage.PixelWidth > 540 ? 540 : bitmapImage.PixelWidth,
                            bitmapImage.PixelHeight > 960 ? 960 : bitmapImage.PixelHeight)), 540, 960);
                        bindList.Add(new BindItem(BindType.Image, bitmapImage,
                    new Point(0, 0), txtBackPic, null, null, "", false, false));
                    }
                }
                else
                {
                    // Other screens pass the relative path and the centering offsets, leaving the
                    // loading to SystemSetPic.
                    bindList.Add(new BindItem(BindType.Image, "UI\\" + appCollectSystem.BackPic.name, new Point(0, 0),
                   txtBackPic, null, null, "", false, false, (int)d_x, (int)d_y));
                }
                    
            }
            else
            {
                bindList.Add(new BindItem(BindType.Image, "UI\\" + appCollectSystem.BackPic.name, new Point(0, 0),
                   txtBackPic, null, null, "", false, false, (int)d_x, (int)d_y));
            }
            
            // The back button is tied to nudFreeX/nudFreeY and marked with ZIndex 80; that value
            // is how the drag and free-mode code tell it apart from entry buttons.
            var backButton = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[appCollectSystem.BackButton.Index].NoneImage.name,
                   new Point(appCollectSystem.BackButton.X, appCollectSystem.BackButton.Y),
                   txtBackButton, new object[] { nudFreeX, nudFreeY }, null, appCollectSystem.BackButton, true, false);
            backButton.ZIndex = 80;
            backButton.CanClick = true;
            backButton.IsCanMove = true;
            bindList.Add(backButton);

            // Each real entry gets a movable item in group 1 tied to nudStartX/nudStartY; the 快捷选项
            // placeholder has no button and is skipped.
            for (int i = 0; i < appCollectSystem.CamList.Count; i++)
            {
                if (appCollectSystem.CamList[i].CollectType != CollectTypeEnum.快捷选项)
                {
                    var newItem = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[appCollectSystem.CamList[i].CollectButton.Index].NoneImage.name,
                   new Point(appCollectSystem.CamList[i].CollectButton.X, appCollectSystem.CamList[i].CollectButton.Y),
                   null, new object[] { nudStartX, nudStartY }, null, appCollectSystem.CamList[i].CollectButton, true, false);
                    newItem.GroupId = 1;
                    newItem.CanClick = true;
                    newItem.IsCanMove = true;
                    bindList.Add(newItem);
                }
            }
            // setPic was cleared above, so this branch runs on every call, and both the move and
            // drag-end events of the new control go to setPic_OnChangeLocation.
            if (setPic == null)
            {
                setPic = new SystemSetPic();
                setPic.IsDialogParent = false;
                setPic.Name = "setPic";
                setPic.IsCanMoveGroup = true;
                // For widths 540 and 800 the control is sized to the scaled screen and shifted
                // right by d_x; other widths fill gridPre.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoom;
                    setPic.Height = gridPre.Height;
                    Canvas.SetLeft(setPic, d_x);
                }
                else
                {
                    setPic.Width = gridPre.Width;
                    setPic.Height = gridPre.Height;
                }
                setPic.Margin = new Thickness(0, 0, 0, 0);
                setPic.OnChangeLocation += new MouseEventHandler(setPic_OnChangeLocation);
                setPic.OnDragEndMouseUp += new MouseEventHandler(setPic_OnChangeLocation);
                gridPre.Children.Add(setPic);
                Panel.SetZIndex(setPic, 0);
            }
            // A safe-line overlay item is appended last when the user setting's ratio is non-zero.
            if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem item = MainClass.GetSafeLineBindItem();
                bindList.Add(item);
            }
            setPic.Init(bindList);

        }

        /// <summary>
        /// With an empty list the spacing box falls back to 150; otherwise the stored Spacing and
        /// the first entry's position are shown.
        /// </summary>
        private void SetShowValue()
        {
            if (appCollectSystem.CamList != null && appCollectSystem.CamList.Count > 0)
            {

                nudStartX.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.X;
                nudStartY.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.Y;
                nudSpacing.Value = appCollectSystem.Spacing;
            }
            else
            {
                nudSpacing.Value = 150;
            }
        }
        /// <summary>
        /// Runs after an item moves or a drag ends. It copies the bound boxes' values into the
        /// button data, then in grouped mode turns the moved button's position back into a start
        /// position so the whole group follows.
        /// </summary>
        private void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            BindItem item = (BindItem)sender;
            if (item != null)
            {
                int x = 0, y = 0;
                // Items without bound boxes, such as the background, leave the data untouched and
                // x and y stay 0.
                if (item.BindControlsXY != null)
                {
                    x = (int)((NumericUpDown)((object[])item.BindControlsXY)[0]).Value;
                    y = (int)((NumericUpDown)((object[])item.BindControlsXY)[1]).Value;
                }
                if (item.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex at = (AvgButtonIndex)item.BindData;
                    if (item.BindControlsXY != null)
                    {
                        at.X = x;
                        at.Y = y;
                    }
                }
                //因为设置是否自由 是自由的话只设置该图片 不是自由则所有图片一起
                //设置了重设坐标 所以要修改一组
                if (item.ZIndex != 80)
                {
                    if (cbFree.IsChecked == false)
                    {
                        for (int i = 0; i < bindList.Count; i++)
                        {
                            // The dragged item is found by matching image content, and i − 2 is
                            // its place in the group, since the background and back button come
                            // first. Example: row mode, spacing 150, third entry (i = 4) dropped
                            // at X 500 gives start X 500 − 2 × 150 = 200.
                            if (bindList[i].ImageContent == item.ImageContent)
                            {
                                if (cbRow.IsChecked == true)
                                {
                                    // Row mode corrects the start X; isCanChangeXY stays raised
                                    // while the box is rewritten so the ValueChanged handlers do
                                    // not lay out from a half-updated state.
                                    isCanChangeXY = true;
                                    ((NumericUpDown)((object[])item.BindControlsXY)[0]).Value =
                                        ((NumericUpDown)((object[])item.BindControlsXY)[0]).Value - (i - 2) * (int)nudSpacing.Value;
                                    if (i == 1)
                                    {
                                        nudStartX_ValueChanged(null, null);
                                    }
                                    nudStartY_ValueChanged(null, null);
                                    isCanChangeXY = false;
                                    break;
                                }

                                // Column mode corrects the start Y in the same way, using the
                                // second bound box.
                                isCanChangeXY = true;
                                ((NumericUpDown)((object[])item.BindControlsXY)[1]).Value =
                                    ((NumericUpDown)((object[])item.BindControlsXY)[1]).Value - (i - 2) * (int)nudSpacing.Value;
                                nudStartX_ValueChanged(null, null);
                                if (i == 1)
                                {
                                    nudStartY_ValueChanged(null, null);
                                }
                                isCanChangeXY = false;
                                break;
                            }
                        }

                        // Lays every entry out again from the corrected start values, which also
                        // snaps the dragged button back into line with its neighbours.
                        PosChanged();
                    }
                }
            }
        }
        //快速 修改横着的    快速修改竖着的 快速修改量
        /// <summary>
        /// 修改XY的变动 横竖的量
        /// </summary>
        public void PosChanged()
        {
            // Y is applied before X; each of the two calls pushes the new positions to the preview
            // itself.
            ChangeY((int)nudStartY.Value);
            ChangeX((int)nudStartX.Value);
        }
        /// <summary>
        /// 修改X的值
        /// </summary>
        /// <param name="x"></param>
        public void ChangeX(int x)
        {
            // Row mode steps entries right by nudSpacing in list order, skipping the placeholder:
            // start 100, spacing 150 and three entries give X 100, 250 and 400. Column mode gives
            // all of them x. Any exception is swallowed, leaving already-moved entries in place.
            try
            {
                int n = 0;
                if (appCollectSystem.IsRow)
                {
                    for (int i = 0; i < appCollectSystem.CamList.Count; i++)
                    {
                        if (appCollectSystem.CamList[i].CollectType != CollectTypeEnum.快捷选项)
                        {
                            appCollectSystem.CamList[i].CollectButton.X = x + n * (int)nudSpacing.Value;
                            setPic.ChangeXYByAvgBtn(appCollectSystem.CamList[i].CollectButton);
                            n++;
                        }

                    }
                }
                else
                {
                    for (int i = 0; i < appCollectSystem.CamList.Count; i++)
                    {
                        if (appCollectSystem.CamList[i].CollectType != CollectTypeEnum.快捷选项)
                        {
                            appCollectSystem.CamList[i].CollectButton.X = x;
                            setPic.ChangeXYByAvgBtn(appCollectSystem.CamList[i].CollectButton);
                        }

                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// 修改Y的值
        /// </summary>
        /// <param name="y"></param>
        public void ChangeY(int y)
        {
            // Mirror of ChangeX: row mode gives every entry the same Y, column mode steps down by
            // nudSpacing from y, so start 100 and spacing 150 give 100, 250, 400.
            try
            {
                int n = 0;
                if (appCollectSystem.IsRow)
                {
                    for (int i = 0; i < appCollectSystem.CamList.Count; i++)
                    {
                        if (appCollectSystem.CamList[i].CollectType != CollectTypeEnum.快捷选项)
                        {
                            appCollectSystem.CamList[i].CollectButton.Y = y;
                            setPic.ChangeXYByAvgBtn(appCollectSystem.CamList[i].CollectButton);
                        }

                    }
                }
                else
                {
                    for (int i = 0; i < appCollectSystem.CamList.Count; i++)
                    {
                        if (appCollectSystem.CamList[i].CollectType != CollectTypeEnum.快捷选项)
                        {
                            appCollectSystem.CamList[i].CollectButton.Y = y + n * (int)nudSpacing.Value;
                            setPic.ChangeXYByAvgBtn(appCollectSystem.CamList[i].CollectButton);
                            n++;
                        }
                    }
                }
            }
            catch { }
        }

        private void txtBackPic_SetOver(object sender, EventArgs e)
        {
            // The chosen file is stored relative to the project path; the preview is then updated
            // with the same 540-wide portrait cropping as InitPicRe, and before the preview exists
            // only the model changes.
            appCollectSystem.BackPic = new FileName(EventNewClass.GetUIFrom(txtBackPic.TextEX), FileClass.GetSubFileName(txtBackPic.TextEX, GlobalTempVar.ProjectPath));
            if (setPic == null) return;
            if (GlobalTempVar.Pdata.Screen_hash.Width < GlobalTempVar.Pdata.Screen_hash.Height)
            {
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540)
                {
                    var bitmapImage = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\UI\\" + appCollectSystem.BackPic.name);
                    // An unreadable file returns here with the model already holding the new name
                    // and the old image still shown.
                    if (bitmapImage == null) return;
                    bitmapImage = (BitmapImage)ImageClass.BitmapSourceToBitmapImage(
                        new CroppedBitmap(bitmapImage, new Int32Rect(0, 0,
                        bitmapImage.PixelWidth > 540 ? 540 : bitmapImage.PixelWidth,
                        bitmapImage.PixelHeight > 960 ? 960 : bitmapImage.PixelHeight)), 540, 960);
                    setPic.ChangeImgSource(txtBackPic, bitmapImage, null);
                }
                else
                {
                    setPic.ChangeImgSource(txtBackPic, (List<AvgButton>)null, "");
                }
            }
            else
            {
                setPic.ChangeImgSource(txtBackPic, (List<AvgButton>)null, "");
            }
        }

        private void txtBackButton_SetOver(object sender, EventArgs e)
        {
            // returns[0] carries the selected index into the Buttons list; the back button's
            // position is left unchanged.
            int index = Convert.ToInt32(txtBackButton.returns[0]);
            appCollectSystem.BackButton.Index = index;
            setPic?.ChangeImgSource(txtBackButton, GetSystemData().Buttons, GlobalTempVar.ProjectPath);
        }

        private void txtBtnButton_SetOver(object sender, EventArgs e)
        {
            CollectAppreciateModel cs = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (cs != null)
            {
                // The placeholder has no button to change; for a real entry the whole preview is
                // rebuilt through InitPicRe rather than swapping one image as the back button
                // does.
                if (cs.CollectType == CollectTypeEnum.快捷选项)
                {
                    return;
                }
                int index = Convert.ToInt32(txtBtnButton.returns[0]);
                cs.CollectButton.Index = index;
                InitPicRe();
            }
        }

        private void nudStartX_ValueChanged(object sender, EventArgs e)
        {
            // Skips the layout before the control is loaded, while a drag in the preview is moving
            // items, while setPic_OnChangeLocation rewrites the box, or while isReSet is set.
            if (!IsLoaded || (setPic.isMoveing && !isCanChangeXY) || isCanChangeXY || isReSet)
            {
                return;
            }



            ChangeX((int)nudStartX.Value);
            if (!isInit) SetApp(true);
        }

        private void nudStartY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded || (setPic.isMoveing && !isCanChangeXY) || isCanChangeXY || isReSet)
            {
                return;
            }

            ChangeY((int)nudStartY.Value);

            if (!isInit) SetApp(true);
        }

        private void nudSpacing_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded || isReSet)
            {
                return;
            }
            // Spacing is stored first, then the group is laid out again along the axis it applies
            // to: X in row mode, Y otherwise.
            appCollectSystem.Spacing = (int)nudSpacing.Value;

            if (cbRow.IsChecked == true)
            {
                ChangeX((int)nudStartX.Value);
            }
            else
            {
                ChangeY((int)nudStartY.Value);
            }
            if (!isInit) SetApp(true);
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            ReNew();
        }

        /// <summary>
        /// 还原初始的数值
        /// </summary>
        public void ReNew()
        {
            // Entries are matched to the snapshot by CollectIndex, not list position, so moved
            // rows get their own old position back; entries added since UpdateData have no match
            // and stay where they are.
            for (int i = 0; i < appCollectSystem.CamList.Count; i++)
            {
                if (appCollectSystem.CamList[i].CollectType == CollectTypeEnum.快捷选项)
                {
                    continue;
                }
                var temp = appTempCollectSystem.CamList.Where(t => t.CollectIndex == appCollectSystem.CamList[i].CollectIndex).FirstOrDefault();
                if (temp != null)
                {
                    appCollectSystem.CamList[i].CollectButton.X = temp.CollectButton.X;
                    appCollectSystem.CamList[i].CollectButton.Y = temp.CollectButton.Y;
                }
            }
            appCollectSystem.BackButton.X = appTempCollectSystem.BackButton.X;
            appCollectSystem.BackButton.Y = appTempCollectSystem.BackButton.Y;
            appCollectSystem.IsFree = appTempCollectSystem.IsFree;
            appCollectSystem.IsRow = appTempCollectSystem.IsRow;
            // Setting the checkboxes fires their Checked or Unchecked handlers when the value
            // actually changes, before InitPicRe rebuilds the preview.
            cbFree.IsChecked = appCollectSystem.IsFree;
            cbRow.IsChecked = appCollectSystem.IsRow;
            InitPicRe();
        }

        private void lbCollectSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so the routed selection event does not bubble on to parent controls.
            e.Handled = true;
            ChangeItem();
        }
        /// <summary>
        /// 修改项
        /// </summary>
        private void ChangeItem()
        {
            // Fills the name and entry-button boxes from the selection; the placeholder leaves
            // them as they were. Setting txtName.Text raises txtName_TextChanged, which writes the
            // same name back and refreshes the list.
            CollectAppreciateModel cs = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (cs != null)
            {
                if (cs.CollectType == CollectTypeEnum.快捷选项)
                {
                    return;
                }
                txtName.Text = cs.CollectName;
                txtBtnButton.SetText(GetSystemData().Buttons[cs.CollectButton.Index].Name, false, cs.CollectButton.Index);
            }
        }
        private void lbCollectSystem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddOrUpdate();
        }
        /// <summary>
        /// 添加或修改收集项
        /// </summary>
        private void AddOrUpdate()
        {
            // Double-clicking the placeholder opens AddCollect; on OK the placeholder is filtered
            // out, the new entry appended, and InitData adds a fresh placeholder after it. Any
            // other row is edited in CollectSet and replaced by a deep copy of its result.
            CollectAppreciateModel cs = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            int index = lbCollectSystem.SelectedIndex;
            if (cs == null)
            {
                return;
            }
            if (cs.CollectType == CollectTypeEnum.快捷选项)
            {
                AddCollect ac = new AddCollect(appCollectSystem);
                if ((bool)ac.ShowDialog())
                {
                    appCollectSystem.CamList = appCollectSystem.CamList.Where(t => t.CollectType != CollectTypeEnum.快捷选项).ToList();
                    appCollectSystem.CamList.Add(ac.appCollectAppreciate);

                    InitData(index);
                }
            }
            else
            {
                CollectSet cset = new CollectSet(cs, GetSystemData());
                if ((bool)cset.ShowDialog())
                {
                    appCollectSystem.CamList[index] = (CollectAppreciateModel)CommonClass.DeepCopy(cset.tempCollectAppreciate);
                    RefreshList(index);
                }
            }
        }
        //设置XY是什么样子
        public void SetXYStyle()
        {
            // In free mode the free boxes show the first entry's position, or 0 for the
            // placeholder; in grouped mode the entries are laid out from the start boxes instead.
            if (cbFree.IsChecked == true)
            {
                nudFreeX.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.X;
                nudFreeY.Value = appCollectSystem.CamList[0].CollectButton == null ? 0 : appCollectSystem.CamList[0].CollectButton.Y;
            }
            else
            {
                PosChanged();
            }
        }

        private void cbFree_Unchecked(object sender, RoutedEventArgs e)
        {
            // IsFree is cleared before the confirmation; a cancel re-checks the box, which runs
            // cbFree_Checked and sets IsFree back to true.
            appCollectSystem.IsFree = false;
            if (!isReSet)
            {
                MessageBoxEx box = new MessageBoxEx(LangClass.GetResourceByKey("SYSGAME_ANNIUSHEZHI"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_ZUOBIAOXIAOSHI"),
                MELSARELMessageBoxButtons.OKCancel, MELSARELMessageBoxIcon.Warning);
                box.ShowDialog();
                if (!box.IsOk)
                {
                    cbFree.IsChecked = true;
                    return;
                }
            }

            // Back in grouped mode, the entries are laid out from the start boxes, group moving is
            // enabled, and every entry button except the back button is rebound to
            // nudStartX/nudStartY.
            SetXYStyle();
            setPic.IsCanMoveGroup = true;
            for (int i = 0; i < bindList.Count; i++)
            {
                if (bindList[i].BindData.GetType() == typeof(AvgButtonIndex) && bindList[i].ZIndex != 80)
                {
                    setPic.ChangeNudSourceOfXY(bindList[i], new object[] { nudStartX, nudStartY });
                }
            }
            // Enables the grouped inputs and disables the free ones, the reverse of
            // cbFree_Checked.
            nudStartX.IsEnabled = true;
            nudStartY.IsEnabled = true;
            nudSpacing.IsEnabled = true;
            cbRow.IsEnabled = true;
            nudFreeX.IsEnabled = false;
            nudFreeY.IsEnabled = false;
        }
        private void cbFree_Checked(object sender, RoutedEventArgs e)
        {
            appCollectSystem.IsFree = true;
            SetXYStyle();
            isCheckFree();
            nudStartX.IsEnabled = false;
            nudStartY.IsEnabled = false;
            nudSpacing.IsEnabled = false;
            cbRow.IsEnabled = false;
            nudFreeX.IsEnabled = true;
            nudFreeY.IsEnabled = true;
            LogClass.AddLog(LogClass.OperationType.修改, "游戏设置", cbFree.Content.ToString());
        }

        private void isCheckFree()
        {
            // Turns off group moving and ties every preview item except the back button to the
            // free boxes, so a drag moves only that item.
            if (cbFree.IsChecked == true && setPic != null)
            {
                setPic.IsCanMoveGroup = false;
                for (int i = 0; i < bindList.Count; i++)
                {
                    if (bindList[i].ZIndex != 80)
                    {
                        setPic.ChangeNudSourceOfXY(bindList[i], new object[] { nudFreeX, nudFreeY });
                    }
                }
            }
        }

        private void cbRow_Unchecked(object sender, RoutedEventArgs e)
        {
            // IsRow is stored even before load or during a reset so the model always matches the
            // box; only the relayout and the change report are skipped.
            appCollectSystem.IsRow = false;
            if (!IsLoaded || isReSet)
            {
                return;
            }
            PosChanged();
            if (!isInit) SetApp(true);
        }

        private void cbRow_Checked(object sender, RoutedEventArgs e)
        {
            appCollectSystem.IsRow = true;
            if (!IsLoaded || isReSet)
            {
                return;
            }
            PosChanged();

            if (!isInit) SetApp(true);
            LogClass.AddLog(LogClass.OperationType.修改, "游戏设置", "收集系统-使用横向坐标");
        }

        private void nudFreeX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Only the preview item bound to this box is moved; this handler writes nothing into
            // appCollectSystem itself.
            setPic.ChangeXYByNud(nudFreeX, true, false, false, true);
            if (!isInit) SetApp(true);
        }

        private void nudFreeY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            setPic.ChangeXYByNud(nudFreeY, false, false, false, true);
            if (!isInit) SetApp(true);
        }
        private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (item == null)
                return;
            // Delete is refused for the last row and for the placeholder, so the placeholder
            // always stays in the list.
            if (lbCollectSystem.SelectedIndex != lbCollectSystem.Items.Count - 1 && item.CollectType != CollectTypeEnum.快捷选项)
            {
                e.CanExecute = true;
            }
        }

        private void Delete_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // ItemsSource is the CamList instance set by RefreshList, so this removes the row from
            // the model; the CollectIndex filter then drops any other entry sharing that index,
            // and InitData reselects the first row.
            var cam = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            ((List<CollectAppreciateModel>)lbCollectSystem.ItemsSource).RemoveAt(lbCollectSystem.SelectedIndex);
            lbCollectSystem.Items.Refresh();
            appCollectSystem.CamList = appCollectSystem.CamList.Where(t => t.CollectIndex != cam.CollectIndex).ToList();
            InitData();
        }

        private void CommandBindingPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((CollectAppreciateModel)lbCollectSystem.SelectedItem == null)
                return;
            // Paste is only offered after Copy or Cut has filled the clipboard and some row is
            // selected.
            if (tempCollectAppreciate != null)
            {
                e.CanExecute = true;
            }
        }

        private void Paste_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (tempCollectAppreciate != null)
            {
                var selectIndex = lbCollectSystem.SelectedIndex;
                if (lbCollectSystem.SelectedItem != null)
                {
                    // Pasting on an entry overwrites it; pasting on the placeholder inserts before
                    // it, keeping the placeholder last. The copy gets a new CollectIndex because
                    // Delete, Cut and ReNew identify entries by that value.
                    if (((CollectAppreciateModel)lbCollectSystem.SelectedItem).CollectType != CollectTypeEnum.快捷选项)
                    {
                        appCollectSystem.CamList[selectIndex] = (CollectAppreciateModel)CommonClass.DeepCopy(tempCollectAppreciate);
                        appCollectSystem.CamList[selectIndex].CollectIndex = CollectSystemClass.GetNewCollectIndex(appCollectSystem);
                    }
                    else
                    {
                        appCollectSystem.CamList.Insert(selectIndex, (CollectAppreciateModel)CommonClass.DeepCopy(tempCollectAppreciate));
                        appCollectSystem.CamList[selectIndex].CollectIndex = CollectSystemClass.GetNewCollectIndex(appCollectSystem);
                    }
                    InitData(selectIndex);
                    // InitData rebinds the list, so ChangeItem refills the name and button boxes
                    // for the restored selection.
                    ChangeItem();
                }
            }
        }

        private void CommandBindingCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (item == null)
                return;
            if (item.CollectType != CollectTypeEnum.快捷选项)
            {
                e.CanExecute = true;
            }
        }

        private void Cut_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (lbCollectSystem.SelectedItem != null)
            {
                var cam = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
                // Keeps a deep copy for Paste, then removes the entry the same way Delete does and
                // rebuilds with whatever row the list now selects.
                tempCollectAppreciate = (CollectAppreciateModel)CommonClass.DeepCopy(cam);

                ((List<CollectAppreciateModel>)lbCollectSystem.ItemsSource).RemoveAt(lbCollectSystem.SelectedIndex);
                lbCollectSystem.Items.Refresh();
                appCollectSystem.CamList = appCollectSystem.CamList.Where(t => t.CollectIndex != cam.CollectIndex).ToList();
                InitData(lbCollectSystem.SelectedIndex);
            }
        }

        private void CommandBindingCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (item == null)
                return;
            if (item.CollectType != CollectTypeEnum.快捷选项)
            {
                e.CanExecute = true;
            }
        }

        private void Copy_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (lbCollectSystem.SelectedItem != null)
            {
                CollectAppreciateModel of = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
                // Copy leaves the list untouched; only the clipboard field is replaced, so an
                // earlier copied or cut entry is lost.
                tempCollectAppreciate = (CollectAppreciateModel)ProjectClass.DeepCopy(of);
            }
        }

        private void CommandBindingEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var item = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (item == null)
                return;
            if (item.CollectType != CollectTypeEnum.快捷选项)
            {
                e.CanExecute = true;
            }
        }

        private void Edit_Click(object sender, ExecutedRoutedEventArgs e)
        {
            AddOrUpdate();
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectAppreciateModel cs = (CollectAppreciateModel)lbCollectSystem.SelectedItem;
            if (cs != null)
            {
                if (cs.CollectType == CollectTypeEnum.快捷选项)
                {
                    return;
                }
                // Each keystroke is written into the selected entry's name, and the list is
                // rebound so the row text updates with the same row still selected.
                cs.CollectName = txtName.Text;
                RefreshList(lbCollectSystem.SelectedIndex);
            }
        }
    }
}

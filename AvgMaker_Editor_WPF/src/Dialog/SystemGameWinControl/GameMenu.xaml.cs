/*
 * Edits the game menu's six button slots and its background picture inside a scaled preview built
 * on SystemSetPic. Update loads a GameMenuData and infers from the stored positions whether the
 * buttons sit in a row or a column and whether they are placed freely. It then fills the numeric
 * boxes, and Init builds the BindItem list the preview draws. After loading, numeric boxes, slot
 * checkboxes, pickers and drags in the preview all write into data.ButtonsEx in place and push
 * each moved slot back to setPic, mostly reporting through SetApp. The shared flags isInit,
 * isReSet and isCanChangeXY keep changes the code makes itself from re-running layout, prompts or
 * change reports.
 */
using AvgMaker_Editor_WPF.Root;
using Microsoft.Win32;
using MELSAREL.AvgMaker;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Resource;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.MessageBox;
using MELSAREL.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    public partial class GameMenu : UserControl
    {
        /// <summary>
        /// Menu being edited; every layout method reads and writes data.ButtonsEx in place, so
        /// Update must have set it before Init or any handler runs.
        /// </summary>
        private GameMenuData data;
        public delegate void ExecuteSetApp(bool f = true);
        /// <summary>
        /// Called with true after an edit changes data; most handlers skip it while isInit is set,
        /// so loading does not count as an edit.
        /// </summary>
        public ExecuteSetApp SetApp;
        public delegate SystemData GetSystem();
        /// <summary>
        /// Supplies the SystemData whose Buttons list a slot's Index points into; Init, IsFree and
        /// SetButton call it, so it must be assigned before Update.
        /// </summary>
        public GetSystem GetSystemData;

        /// <summary>
        /// Maps slot numbers 0–5 to each slot's TextButton picker; cbHash maps the same numbers to
        /// the slot checkboxes, and GetKey searches it to turn a checkbox back into its slot.
        /// </summary>
        private Hashtable btnHash;
        private Hashtable cbHash;

        /// <summary>
        /// Preview surface; Update and ReNew set it to null and clear gridPre, then Init creates a
        /// new one, so it is null between those steps.
        /// </summary>
        private SystemSetPic setPic;
        /// <summary>
        /// Items handed to setPic in this order: the background at index 0, then one item per slot
        /// with an in-range Index, then the safe line when it is enabled. setPic_OnChangeLocation
        /// depends on the background being first.
        /// </summary>
        private List<BindItem> bindList;

        /// <summary>
        /// Copy of every slot's X and Y taken by Update and used by ReNew to restore positions;
        /// System.Windows.Point is a value type, so later edits to ButtonsEx leave it unchanged.
        /// </summary>
        private List<Point> startPos;

        /// <summary>
        /// Set while setPic_OnChangeLocation writes the start numerics, so their ValueChanged
        /// handlers return without moving buttons.
        /// </summary>
        private bool isCanChangeXY = false;

        /// <summary>
        /// Set while Update or ReNew fill controls from data; the numeric and row handlers then
        /// return early, and cbFree_Unchecked skips its confirmation.
        /// </summary>
        private bool isReSet = false;

        /// <summary>
        /// True during Update, so handlers fired by filling controls do not call SetApp.
        /// </summary>
        public bool isInit = true;
        public GameMenu()
        {
            InitializeComponent();
            bindList = new List<BindItem>();
        }

        /// <summary>
        /// 刷新控件
        /// </summary>
        /// <param name="gameData">全部游戏数据</param>
        public void Update(GameMenuData gameData)
        {
            isInit = true;

            // Dropping setPic and the preview children makes Init build a new preview instead of
            // reusing one bound to the old data.
            setPic = null;
            gridPre.Children.Clear();

            data = gameData;

            // Checkbox states come from the first six slots in fixed order; a slot counts as on
            // only when its Index is above 0, so 0 or a negative index shows as off.
            if (gameData != null && gameData.ButtonsEx != null && gameData.ButtonsEx.Length >= 6)
            {
                cbSave.IsChecked = gameData.ButtonsEx[0].Index > 0;
                cbRead.IsChecked = gameData.ButtonsEx[1].Index > 0;
                cbBackPlay.IsChecked = gameData.ButtonsEx[2].Index > 0;
                cbAuto.IsChecked = gameData.ButtonsEx[3].Index > 0;
                cbSet.IsChecked = gameData.ButtonsEx[4].Index > 0;
                cbBack.IsChecked = gameData.ButtonsEx[5].Index > 0;
                InitCBCheck();
            }

            // Init looks up pickers by slot number in btnHash, and GetKey needs cbHash, so both
            // are rebuilt before any layout code runs.
            btnHash = SetHash();
            cbHash = SetcbHash();

            // Snapshot taken before any layout code moves a button, so ReNew returns to the
            // positions as loaded.
            startPos = GetStartPos();

            // Row mode is inferred first because SetShowValue takes the spacing from the X or Y
            // difference, and IsFree rebuilds expected positions along that axis.
            cbRow.IsChecked = IsRow();
            // IsFree reads nudStartX, nudStartY and nudSpacing, so SetShowValue fills them from the
            // loaded data first; isReSet keeps their handlers from moving buttons meanwhile.
            isReSet = true;
            SetShowValue();
            cbFree.IsChecked = IsFree();
            isReSet = false;

            // Init reads cbFree to decide which numerics each button binds to, so it runs after
            // cbFree has been inferred.
            Init();

            // Free mode moves buttons one by one through nudX/nudY; otherwise they move as a group
            // through the start, spacing and row controls. This needs the setPic made by Init,
            // which returns before creating it when data is null.
            setPic.IsCanMoveGroup = !(bool)cbFree.IsChecked;
            nudStartX.IsEnabled = !(bool)cbFree.IsChecked;
            nudStartY.IsEnabled = !(bool)cbFree.IsChecked;
            nudSpacing.IsEnabled = !(bool)cbFree.IsChecked;
            cbRow.IsEnabled = !(bool)cbFree.IsChecked;
            nudX.IsEnabled = (bool)cbFree.IsChecked;
            nudY.IsEnabled = (bool)cbFree.IsChecked;

            isInit = false;
        }

        #region 初始化显示控件
        /// <summary>
        /// 根据选择状态显示控件内容
        /// </summary>
        private void InitCBCheck()
        {
            txtBtnSave.IsEnabled = (bool)cbSave.IsChecked;
            txtBtnRead.IsEnabled = (bool)cbRead.IsChecked;
            txtBtnBackPlay.IsEnabled = (bool)cbBackPlay.IsChecked;
            txtBtnAuto.IsEnabled = (bool)cbAuto.IsChecked;
            txtBtnSet.IsEnabled = (bool)cbSet.IsChecked;
            txtBtnBack.IsEnabled = (bool)cbBack.IsChecked;
        }
        /// <summary>
        /// 构建auto动态绑定对象
        /// </summary>
        public Hashtable SetHash()
        {
            // Keys are boxed ints 0–5 matching ButtonsEx slot positions; lookups such as
            // btnHash[i] find them because boxed ints compare by value.
            Hashtable hash = new Hashtable
            {
                {0,txtBtnSave},
                {1,txtBtnRead},
                {2,txtBtnBackPlay},
                {3,txtBtnAuto},
                {4,txtBtnSet },
                {5,txtBtnBack }
            };

            return hash;
        }

        public Hashtable SetcbHash()
        {
            Hashtable hash = new Hashtable
            {
                {0,cbSave},
                {1,cbRead},
                {2,cbBackPlay},
                {3,cbAuto},
                {4,cbSet},
                {5,cbBack}
            };

            return hash;
        }

        public List<AvgButtonIndex> GetDataHash()
        {

            // Copies data.ButtonsEx into a new list in slot order; the empty list created first is
            // replaced at once.
            List<AvgButtonIndex> hash = new List<AvgButtonIndex>();
            hash = data.ButtonsEx.ToList();
            return hash;
        }
        #endregion
        #region init
        /// <summary>
        /// 初始化隐藏和显示
        /// </summary>
        private void Init()
        {
            // zoom scales the screen height onto gridPre's height, and d_x centres the scaled
            // width. A 640×360 gridPre and an 800×600 screen give zoom 0.6, scaled width 480 and
            // d_x 80. A screen wider than gridPre's ratio would give a negative margin, which is
            // clamped to 0. d_y comes out at 0 up to rounding, since the height is scaled exactly.
            zoom = (float)gridPre.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (gridPre.Width - ((GlobalTempVar.Pdata.Screen_hash.Width) * zoom)) / 2;
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (gridPre.Height - ((GlobalTempVar.Pdata.Screen_hash.Height) * zoom)) / 2;
            d_y = d_y < 0 ? 0 : d_y;
            if (data == null)
            {
                return;
            }
            txtBtnBackPic.SetText("UI\\" + data.BackPic.name);


            bindList.Clear();

            BindItem item1 = new BindItem(BindType.Image, "UI\\" + data.BackPic.name, new Point(0, 0), txtBtnBackPic);

            bindList.Add(item1);

            // beforeIndex gets one entry for each slot, added in slot order.
            beforeIndex.Clear();
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                AvgButtonIndex item = data.ButtonsEx[i];
                beforeIndex.Add(data.ButtonsEx[i].Index);
                // An Index past the end of Buttons or below 0 falls back to Buttons[0], so returns
                // still gets a name while keeping the original Index.
                AvgButton button = item.Index >= GetSystemData().Buttons.Count || item.Index < 0 ? GetSystemData().Buttons[0] : GetSystemData().Buttons[item.Index];
                if (button != null)
                {
                    ((TextButton)btnHash[i]).returns = new string[] { item.Index.ToString(), button.Name };
                    // An out-of-range index shows empty text, since both branches of the inner
                    // conditional give ""; an in-range index shows the button's name.
                    if (data.ButtonsEx[i].Index >= GetSystemData().Buttons.Count || data.ButtonsEx[i].Index < 0)
                    {
                        ((TextButton)btnHash[i]).SetText(data.ButtonsEx[i].Index >= GetSystemData().Buttons.Count ? "" : "", false, data.ButtonsEx[i].Index);
                    }
                    else
                    {
                        ((TextButton)btnHash[i]).SetText(data.ButtonsEx[i].Index >= GetSystemData().Buttons.Count ? "" : GetSystemData().Buttons[data.ButtonsEx[i].Index].Name, false, data.ButtonsEx[i].Index);
                    }
                    // Only slots whose Index is a valid position in Buttons get a preview image;
                    // index 0 counts as valid here, unlike the checkbox test in Update.
                    if (item.Index < GetSystemData().Buttons.Count && item.Index >= 0)
                    {
                        BindItem newItem = null;
                        // In free mode the item's position is tied to nudX/nudY, otherwise to the
                        // shared start numerics; cbFree_Checked and cbFree_Unchecked later swap
                        // these bindings through ChangeNudSourceOfXY.
                        if ((bool)cbFree.IsChecked)
                        {
                            newItem = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[item.Index].NoneImage.name, new Point(item.X, item.Y), (TextButton)btnHash[i], new object[2] { nudX, nudY }, (CheckBox)cbHash[i], item, true);
                        }
                        else
                        {
                            newItem = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[item.Index].NoneImage.name, new Point(item.X, item.Y), (TextButton)btnHash[i], new object[2] { nudStartX, nudStartY }, (CheckBox)cbHash[i], item, true);
                        }
                        newItem.GroupId = 1;
                        newItem.CanClick = true;
                        newItem.IsCanMove = true;

                        bindList.Add(newItem);
                    }
                }
            }
            //更改安全线
            if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem item3 = MainClass.GetSafeLineBindItem();
                bindList.Add(item3);
            }

            // setPic is null here after Update or ReNew, so a new preview is made and its events
            // are hooked only on creation, which keeps the handlers from being attached twice.
            if (setPic == null)
            {
                setPic = new SystemSetPic()
                {
                    IsDialogParent = false,
                    Name = "setPic",
                    IsCanMoveGroup = true
                };
                setPic.Height = gridPre.Height;
                // For screen widths 540 and 800 the preview is narrowed to the scaled screen width
                // and shifted right by d_x; other widths use gridPre's full width.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
                {
                    setPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoom;
                    Canvas.SetLeft(setPic, d_x);
                }
                else
                {
                    setPic.Width = gridPre.Width;
                }
                setPic.Margin = new Thickness(0, 0, 0, 0);
                // A move and a click on an item go to the same handler, which recomputes the
                // layout from the item's bound numerics.
                setPic.OnChangeLocation += setPic_OnChangeLocation;
                setPic.OnMouseClickEvent += setPic_OnChangeLocation;
                gridPre.Children.Add(setPic);
                Panel.SetZIndex(setPic, 0);
            }
            setPic.Init(bindList);

            // Two half-transparent bands mark the area outside the game screen: one runs from 0 to
            // d_x, the other starts at d_x plus the scaled screen width and is d_x wide. ZIndex 1
            // draws them above setPic at 0. With d_x 80 and scaled width 480, the right band
            // starts at 560.
            RectangleGeometry rg = new RectangleGeometry { Rect = new Rect(0, 0, d_x, gridPre.Height) };
            Path path = new Path
            {
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                Data = rg,
                SnapsToDevicePixels = true,
            };
            gridPre.Children.Add(path);
            Panel.SetZIndex(path, 1);

            RectangleGeometry rg1 = new RectangleGeometry { Rect = new Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, gridPre.Height) };
            Path path1 = new Path
            {
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(150, 255, 150, 60)),
                Data = rg1,
                SnapsToDevicePixels = true,
            };
            gridPre.Children.Add(path1);
            Panel.SetZIndex(path1, 1);
        }

        public List<Point> GetStartPos()
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                points.Add(new Point(data.ButtonsEx[i].X, data.ButtonsEx[i].Y));
            }
            return points;
        }
        private void SetShowValue(bool isRenew = false)
        {
            // Start X and Y always come from slot 0, and the spacing is slot 1 minus slot 0 along
            // the layout axis. Slots at (100,50) and (180,50) in row mode give spacing 80. This
            // needs at least two slots.
            nudStartX.Value = data.ButtonsEx[0].X;
            nudStartY.Value = data.ButtonsEx[0].Y;
            // With isRenew the axis is inferred instead of read: a non-zero X difference turns row
            // mode on, and otherwise the Y difference becomes the spacing.
            if (isRenew)
            {
                int space = data.ButtonsEx[1].X - data.ButtonsEx[0].X;
                cbRow.IsChecked = space != 0;
                if (space == 0)
                {
                    space = data.ButtonsEx[1].Y - data.ButtonsEx[0].Y;
                }
                nudSpacing.Value = space;
                return;
            }
            if (cbRow.IsChecked == true)
            {
                nudSpacing.Value = data.ButtonsEx[1].X - data.ButtonsEx[0].X;
            }
            else
            {
                nudSpacing.Value = data.ButtonsEx[1].Y - data.ButtonsEx[0].Y;
            }
        }

        private bool IsFree()
        {
            // Computes where each slot with a non-zero Index would sit if laid out from the
            // current start and spacing numerics, counting only those slots; a null row state is
            // treated as a column. The fixed bound of 6 needs at least six slots.
            Point[] points = new Point[6];
            int index = 0;
            for (int i = 0; i < 6; i++)
            {
                if (data.ButtonsEx[i].Index != 0)
                {
                    if (cbRow.IsChecked != null)
                    {
                        if ((bool)cbRow.IsChecked)
                        {
                            points[i].X = (int)nudStartX.Value + index * (int)nudSpacing.Value;
                            points[i].Y = (int)nudStartY.Value;
                        }
                        else
                        {
                            points[i].X = (int)nudStartX.Value;
                            points[i].Y = (int)nudStartY.Value + index * (int)nudSpacing.Value;
                        }
                    }
                    else
                    {
                        points[i].X = (int)nudStartX.Value;
                        points[i].Y = (int)nudStartY.Value + index * (int)nudSpacing.Value;
                    }
                    index++;
                }
            }
            // Reports free placement when any slot with a valid positive Index and at least one
            // image name sits away from its expected point. With row start (100,50), spacing 80
            // and active slots 0, 1 and 3, the expected X values are 100, 180 and 260, so slot 3
            // at X 300 returns true.
            for (int i = 0; i < 6; i++)
            {
                if (data.ButtonsEx[i].Index > 0 && data.ButtonsEx[i].Index < GetSystemData().Buttons.Count)
                {
                    if (GetSystemData().Buttons[data.ButtonsEx[i].Index].MoveImage.name != "" ||
                    GetSystemData().Buttons[data.ButtonsEx[i].Index].NoneImage.name != "")
                    {
                        if (points[i].X != data.ButtonsEx[i].X ||
                        points[i].Y != data.ButtonsEx[i].Y)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool IsRow()
        {
            int y = 0;
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                if (data.ButtonsEx[i].Index != 0)
                {
                    y = data.ButtonsEx[i].Y;
                }
            }
            // The loop above keeps the Y of the last slot with a non-zero Index; a Y of 0, or no
            // such slot, counts as a row.
            if (y == 0)
            {
                return true;
            }

            List<int> ys = new List<int>();
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                if (data.ButtonsEx[i].Index != 0)
                {
                    ys.Add(data.ButtonsEx[i].Y);
                }
            }
            // Zero or one active slot counts as a row; otherwise it is a row only when all active
            // Y values match, so 50,50,50 is a row and 50,90 is a column.
            if (ys.Count == 0 || ys.Count == 1)
            {
                return true;
            }
            int s = ys[0];
            for (int i = 1; i < ys.Count; i++)
            {
                if (ys[i] != s)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Last picked system button for each slot, filled in slot order by Init; cb_Checked
        /// restores it when a slot is turned back on after unchecking set its Index to 0.
        /// </summary>
        private List<int> beforeIndex = new List<int>();
        public void SetButton(TextButton txtBtn)
        {
            // Tag holds the slot number and returns[0] the chosen Buttons index as text. Both must
            // be in range to be stored; otherwise data stays as it was, but the preview image is
            // still refreshed and SetApp still fires.
            int my_index = Convert.ToInt32(txtBtn.Tag);
            int btn_index = Convert.ToInt32(txtBtn.returns[0]);
            if (btn_index >= 0 && btn_index < GetSystemData().Buttons.Count && my_index >= 0 && my_index < beforeIndex.Count)
            {
                SetIndexButton(my_index, btn_index);
                beforeIndex[my_index] = btn_index;
            }
            setPic.ChangeImgSource(txtBtn, GetSystemData().Buttons, GlobalTempVar.ProjectPath);
            // Outside free mode the group is reflowed from the start numerics, so the spacing
            // stays even after the pick.
            if (cbFree.IsChecked != true)
            {
                PosChanged();
            }
            SetApp(true);
        }
        private void SetIndexButton(int index, int btnIndex)
        {
            data.ButtonsEx[index].Index = btnIndex;
        }
        /// 获取一个值在hastable里面的key
        private int GetKey(CheckBox cb)
        {
            // Looks the checkbox up by reference under keys 0 to Count-1 and returns -1 when it is
            // not one of the slot checkboxes.
            for (int i = 0; i < cbHash.Count; i++)
            {
                if (cbHash[i] == cb)
                {
                    return i;
                }
            }
            return -1;
        }

        public void SetBackPic(string path)
        {
            data.BackPic = new FileName(EventNewClass.GetUIFrom(path), RENVALOR.FileClass.GetSubFileName(path, GlobalTempVar.ProjectPath));
            SetApp(true);
        }
        public void PosChanged()
        {
            // ChangeY and ChangeX each rewrite the slots and push them to setPic; between them
            // they touch both axes for the current mode.
            ChangeY((int)nudStartY.Value);
            ChangeX((int)nudStartX.Value);
        }
        //cbRow.isCheck为真时，X改变,为假时Y改变
        public void ChangeX(int x)
        {
            int row = 0;
            if (cbRow.IsChecked != null)
            {
                if ((bool)cbRow.IsChecked)
                {
                    // Row layout: each slot whose index is not 0 gets x + row * spacing, where row
                    // counts only those slots.
                    for (int i = 0; i < data.ButtonsEx.Length; i++)
                    {
                        if (data.ButtonsEx[i].Index != 0)
                        {
                            data.ButtonsEx[i].X = x + row * (int)nudSpacing.Value;
                            setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                            row++;
                        }
                    }
                    return;
                }
            }
            // In column mode, or when the row state is null, every slot shares the same X, whether
            // active or not.
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                data.ButtonsEx[i].X = x;
                setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
            }
        }
        public void ChangeY(int y)
        {
            int row = 0;
            if (cbRow.IsChecked != null)
            {
                if ((bool)cbRow.IsChecked)
                {
                    // In row mode every slot shares the same Y; the spacing is applied only along
                    // X.
                    for (int i = 0; i < data.ButtonsEx.Length; i++)
                    {
                        data.ButtonsEx[i].Y = y;
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                    }
                    return;
                }
            }
            // In free mode every slot, active or not, is stacked at y plus its slot position times
            // the spacing.
            if (cbFree.IsChecked != null)
            {
                if ((bool)cbFree.IsChecked)
                {
                    for (int i = 0; i < data.ButtonsEx.Length; i++)
                    {
                        data.ButtonsEx[i].Y = y + row * (int)nudSpacing.Value;
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                        row++;
                    }
                    return;
                }
            }

            // In column mode outside free mode only slots with Index above 0 are stacked, counting
            // only those slots: y 100, spacing 40 and active slots 0, 2 and 4 give 100, 140 and
            // 180.
            if (cbRow.IsChecked != null && cbFree.IsChecked != null && (bool)!cbRow.IsChecked && (bool)!cbFree.IsChecked)
            {
                for (int i = 0; i < data.ButtonsEx.Length; i++)
                {
                    if (data.ButtonsEx[i].Index > 0)
                    {
                        data.ButtonsEx[i].Y = y + row * (int)nudSpacing.Value;
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                        row++;
                    }
                }
            }
        }
        public void ReNew()
        {
            // isReSet keeps the numeric and row handlers idle and lets cbFree switch without its
            // confirmation while the controls are refilled.
            isReSet = true;
            for (int i = 0; i < data.ButtonsEx.Length; i++)
            {
                data.ButtonsEx[i].X = (int)startPos[i].X;
                data.ButtonsEx[i].Y = (int)startPos[i].Y;
            }
            setPic = null;
            gridPre.Children.Clear();
            cbRow.IsChecked = IsRow();
            // Init runs with cbFree still in its old state; when IsFree then changes cbFree, its
            // Checked or Unchecked handler rebinds the items to the matching numerics.
            Init();
            SetShowValue();
            cbFree.IsChecked = IsFree();
            setPic.IsCanMoveGroup = !(bool)cbFree.IsChecked;
            nudStartX.IsEnabled = !(bool)cbFree.IsChecked;
            nudStartY.IsEnabled = !(bool)cbFree.IsChecked;
            nudSpacing.IsEnabled = !(bool)cbFree.IsChecked;
            cbRow.IsEnabled = !(bool)cbFree.IsChecked;
            nudX.IsEnabled = (bool)cbFree.IsChecked;
            nudY.IsEnabled = (bool)cbFree.IsChecked;
            isReSet = false;
        }
        public void SetXYStyle()
        {
            // Free mode shows slot 0's position in nudX/nudY; otherwise the whole group is laid
            // out from the start numerics, which discards individual positions.
            if (cbFree.IsChecked != null && (bool)cbFree.IsChecked)
            {
                nudX.Value = data.ButtonsEx[0].X;
                nudY.Value = data.ButtonsEx[0].Y;
            }
            else
            {
                PosChanged();
            }
        }

        public void ChangeXYbyIndexJia(int index)
        {
            int row = 0;
            if (cbRow.IsChecked != null)
            {
                if ((bool)cbRow.IsChecked)
                {
                    // Opens room for a slot turned back on. In row mode the X of every slot from
                    // index onward, active or not, grows by one spacing.
                    for (int i = index; i < data.ButtonsEx.Length; i++)
                    {
                        data.ButtonsEx[i].X = data.ButtonsEx[i].X + Convert.ToInt32(nudSpacing.Value);
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                    }
                    return;
                }
            }
            if (cbFree.IsChecked != null)
            {
                if ((bool)cbFree.IsChecked)
                {
                    // In free mode the Y of every slot from index onward grows by one spacing.
                    for (int i = index; i < data.ButtonsEx.Length; i++)
                    {
                        data.ButtonsEx[i].Y = data.ButtonsEx[i].Y + Convert.ToInt32(nudSpacing.Value);
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                        row++;
                    }
                    return;
                }
            }

            // In column mode outside free mode only active slots from index on move down. The
            // re-enabled slot moves too, because its Index is restored first, so re-checking slot
            // 2 with spacing 40 moves an active slot 3 from Y 180 to 220.
            if (cbRow.IsChecked != null && cbFree.IsChecked != null && (bool)!cbRow.IsChecked && (bool)!cbFree.IsChecked)
            {
                for (int i = index; i < data.ButtonsEx.Length; i++)
                {
                    if (data.ButtonsEx[i].Index > 0)
                    {
                        data.ButtonsEx[i].Y = data.ButtonsEx[i].Y + Convert.ToInt32(nudSpacing.Value);
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                        row++;
                    }
                }
            }
        }

        public void ChangeXYbyIndex(int index)
        {
            int row = 0;
            if (cbRow.IsChecked != null)
            {
                if ((bool)cbRow.IsChecked)
                {
                    // Closes the gap left by a slot turned off, the reverse of ChangeXYbyIndexJia.
                    // In row mode the X of every slot from index onward shrinks by one spacing.
                    for (int i = index; i < data.ButtonsEx.Length; i++)
                    {
                        data.ButtonsEx[i].X = data.ButtonsEx[i].X - Convert.ToInt32(nudSpacing.Value);
                        setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                    }
                    return;
                }
            }

            // In every other mode the Y of every slot from index onward drops by one spacing,
            // without checking Index or free mode.
            for (int i = index; i < data.ButtonsEx.Length; i++)
            {
                data.ButtonsEx[i].Y = data.ButtonsEx[i].Y - Convert.ToInt32(nudSpacing.Value);
                setPic.ChangeXYByAvgBtn(data.ButtonsEx[i]);
                row++;

            }
        }


        #region event
        /// <summary>
        /// 拖动任一控件，重新计算游戏菜单数据
        /// </summary>
        void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            BindItem bindItem = (BindItem)sender;
            if (bindItem != null)
            {
                int x = 0;
                int y = 0;
                // The position is read back from the numerics the item is bound to: nudX/nudY in
                // free mode, the start numerics otherwise.
                if (bindItem.BindControlsXY != null)
                {
                    x = (int)((NumericUpDown)(bindItem.BindControlsXY as object[])[0]).Value;
                    y = (int)((NumericUpDown)(bindItem.BindControlsXY as object[])[1]).Value;
                }
                if (bindItem.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex item = (AvgButtonIndex)bindItem.BindData;
                    if (bindItem.BindControlsXY != null)
                    {
                        item.X = x;
                        item.Y = y;
                    }
                }

                // Outside free mode the moved item is turned back into a group start. Its position
                // in bindList minus 1, with the background at 0, is its order among the button
                // items. In row mode a third button item (i = 3) dropped at X 260 with spacing 80
                // sets the start X to 100.
                if (cbFree.IsChecked == false)
                {
                    for (int i = 0; i < bindList.Count; i++)
                    {
                        if (bindList[i].ImageContent == bindItem.ImageContent)
                        {
                            if (cbRow.IsChecked == true)
                            {
                                // While isCanChangeXY is set, nudStartX_ValueChanged and
                                // nudStartY_ValueChanged return at once, so writing the start
                                // numeric does not reflow the buttons; PosChanged after the loop
                                // does that once.
                                isCanChangeXY = true;
                                ((NumericUpDown)(bindItem.BindControlsXY as object[])[0]).Value -= (i - 1) * (int)nudSpacing.Value;
                                if (i == 1)
                                {
                                    nudStartX_ValueChanged(null, null);
                                }
                                nudStartY_ValueChanged(null, null);
                                isCanChangeXY = false;
                            }
                            else
                            {
                                isCanChangeXY = true;
                                ((NumericUpDown)(bindItem.BindControlsXY as object[])[1]).Value -= (i - 1) * (int)nudSpacing.Value;
                                nudStartX_ValueChanged(null, null);
                                if (i == 1)
                                {
                                    nudStartY_ValueChanged(null, null);
                                }
                                isCanChangeXY = false;
                            }
                            break;
                        }
                    }
                    PosChanged();
                }
            }
        }
        /// <summary>
        /// 按钮选择成功时触发
        /// </summary>
        void txtBtnSave_SetOver(object sender, EventArgs e)
        {
            SetButton(sender as TextButton);
        }

        void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            // Stores the picked path in data before setPic reloads the background image.
            SetBackPic(txtBtnBackPic.TextEX);
            setPic.ChangeImgSource(txtBtnBackPic);
        }

        private void nudStartX_ValueChanged(object sender, EventArgs e)
        {
            // The condition reduces to skipping when the control is not loaded, during a reset,
            // while setPic is moving, or while isCanChangeXY is set; nudStartY_ValueChanged uses
            // the same test.
            if (!IsLoaded || isReSet || (setPic.isMoveing && !isCanChangeXY) || isCanChangeXY)
            {
                return;
            }
            ChangeX((int)nudStartX.Value);
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void nudStartY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded || isReSet || (setPic.isMoveing && !isCanChangeXY) || isCanChangeXY)
            {
                return;
            }
            ChangeY((int)nudStartY.Value);
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void nudSpacing_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded || isReSet)
            {
                return;
            }
            // The spacing affects only the layout axis: X in row mode, Y otherwise.
            if (cbRow.IsChecked == true)
            {
                ChangeX((int)nudStartX.Value);
            }
            else
            {
                ChangeY((int)nudStartY.Value);
            }
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void cbRow_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded || isReSet)
            {
                return;
            }
            // Switching between row and column lays out all slots again from the current start
            // numerics; cbRow_Checked does the same.
            PosChanged();
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void cbRow_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded || isReSet)
            {
                return;
            }
            PosChanged();
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void cbFree_Checked(object sender, RoutedEventArgs e)
        {
            // During Update setPic is still null at this point, so only the enabled states change.
            // Otherwise every bind item, the background included, is rebound to nudX/nudY so that
            // each item moves on its own.
            if (setPic != null)
            {
                SetXYStyle();
                setPic.IsCanMoveGroup = false;
                for (int i = 0; i < bindList.Count; i++)
                {
                    setPic.ChangeNudSourceOfXY(bindList[i], new object[2] { nudX, nudY });
                }
            }
            nudStartX.IsEnabled = false;
            nudStartY.IsEnabled = false;
            nudSpacing.IsEnabled = false;
            cbRow.IsEnabled = false;
            nudX.IsEnabled = true;
            nudY.IsEnabled = true;
        }

        private void cbFree_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the user unchecks, a confirmation is shown; declining re-checks cbFree, which
            // runs cbFree_Checked and restores free mode before this returns.
            if (!isReSet && !isInit)
            {
                MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("SYSGAME_ANNIUSHEZHI"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_ZUOBIAOXIAOSHI"));
                msg.ShowDialog();
                if (!msg.IsOk)
                {
                    cbFree.IsChecked = true;
                    return;
                }
            }
            if (setPic != null)
            {
                // With cbFree now unchecked, SetXYStyle reflows every slot from the start numerics
                // and drops individual positions; only button items are rebound to the start
                // numerics.
                SetXYStyle();
                setPic.IsCanMoveGroup = true;
                for (int i = 0; i < bindList.Count; i++)
                {
                    if (bindList[i].BindData.GetType() == typeof(AvgButtonIndex))
                    {
                        setPic.ChangeNudSourceOfXY(bindList[i], new object[2] { nudStartX, nudStartY });
                    }
                }
            }
            nudStartX.IsEnabled = true;
            nudStartY.IsEnabled = true;
            nudSpacing.IsEnabled = true;
            cbRow.IsEnabled = true;
            nudX.IsEnabled = false;
            nudY.IsEnabled = false;
        }

        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            CheckBox cb = sender as CheckBox;
            setPic.ChangeImgVisible(cb);
            // Handles both states of a slot checkbox, finding its slot through GetKey.
            int key = GetKey(cb);
            ((TextButton)btnHash[key]).IsEnabled = (bool)cb.IsChecked;
            // Unchecking sets Index to 0 and pulls later slots back by one spacing; checking
            // restores the remembered index and pushes them forward again.
            if (key >= 0 && key < beforeIndex.Count && key < data.ButtonsEx.Length)
            {
                if ((bool)cb.IsChecked)
                {
                    data.ButtonsEx[key].Index = beforeIndex[key];
                    ChangeXYbyIndexJia(key);
                }
                else
                {
                    data.ButtonsEx[key].Index = 0;
                    ChangeXYbyIndex(key);
                }
            }
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            setPic.PreviewThis(null);
        }

        private void btnReLocation_Click(object sender, RoutedEventArgs e)
        {
            ReNew();
            if (!isInit)
            {
                SetApp(true);
            }
        }

        /// <summary>
        /// zoom is preview pixels per game-screen pixel, and d_x and d_y are the preview margins;
        /// Init sets all three before building items.
        /// </summary>
        private double zoom = 1;
        private double d_x = 0;
        private double d_y = 0;

        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            // Moves the selected item in free mode, passing true for nudX and false for nudY.
            setPic.ChangeXYByNud(nudX, true);
            if (!isInit)
            {
                SetApp(true);
            }
        }

        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            setPic.ChangeXYByNud(nudY, false);
            if (!isInit)
            {
                SetApp(true);
            }
        }
        #endregion
    }
}

/*
 * Edits the game's settings-menu layout: which project button fills each of six action slots,
 * where each button and the BGM, SE and voice bars sit, and which background and bar images are
 * used. Update keeps the live GameSettingData, takes a deep-copied snapshot, builds three lookups
 * aligned by slot position 0–5 (text buttons, checkboxes, data entries) and calls Init, which
 * rebuilds a scaled SystemSetPic preview from a list of BindItems. Picker and checkbox handlers
 * write straight into the live data, and drags in the preview come back through
 * setPic_OnChangeLocation, which copies nudX/nudY into the dragged entry. Reset restores the
 * snapshot through ReNew, which ends in Init.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;
using BrineLin;
using AvgMaker_Editor_WPF.Root;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// GameSetting.xaml 的交互逻辑
    /// </summary>
    public partial class GameSetting : UserControl
    {

        /// <summary>
        /// 本页的启动执行委托！
        /// </summary>
        public delegate void ExecuteSetApp(bool f = true);
        /// <summary>
        /// Invoked by btnReset_Click with the default argument true; nothing in this class assigns
        /// it, so it has to be set before a reset.
        /// </summary>
        public ExecuteSetApp SetApp;
        /// <summary>
        /// 获取父类体统对象！
        /// </summary>
        /// <returns></returns>
        public delegate SystemData GetSystem();
        //系统构建委托！
        public GetSystem GetSystemData;
        //数据！
        public GameSettingData settingData;
        //删档数据备份！
        public GameSettingData beforeData;
        //初始化标记！
        bool isInit;
        //绑定项目！
        SystemSetPic setPic;
        /// <summary>
        /// Items handed to setPic.Init, in order: the background, one per non-null button slot, the
        /// three bars, then the safe-line item when enabled.
        /// </summary>
        List<BindItem> bindList;
        //索引哈希值！
        Hashtable btnHash;
        /// <summary>
        /// Checkbox per slot, keyed by the same positions 0–5 as btnHash; GetKey maps a sender back
        /// to that position.
        /// </summary>
        Hashtable chbHash;
        /// <summary>
        /// Data entry per slot, taken by reference from settingData, so writing Index, X or Y here
        /// edits settingData directly; it has to be rebuilt whenever settingData is replaced.
        /// </summary>
        List<AvgButtonIndex> dataBtnHash;

        //预览界面铺满背景图剩余的X,Y!
        private double d_x;
        /// <summary>
        /// Vertical counterpart of d_x; since zoom is derived from the canvas height, it works out
        /// to zero apart from rounding.
        /// </summary>
        private double d_y;
        /// <summary>
        /// Preview pixels per game-screen pixel, set in Init from the canvas height.
        /// </summary>
        private double zoom = 1f;//缩放系数！
        public GameSetting()
        {
            InitializeComponent();
            // Created once for the control's lifetime; Init only clears it.
            bindList = new List<BindItem>();
        }
        /// <summary>
        /// 更新器！
        /// </summary>
        /// <param name="data"></param>
        public void Update(GameSettingData data)
        {
            // Kept by reference, so every edit made in this control lands on the caller's object.
            settingData = data;
            // Snapshot for ReNew; the deep copy keeps later edits to settingData from reaching it.
            beforeData = (GameSettingData)ProjectClass.DeepCopy(data);
            // The lookups are built before Init uses them, and GetDataHash has to follow the
            // assignment above because it reads settingData's fields.
            btnHash = GetBtnHash();
            chbHash = GetChbHash();
            dataBtnHash = GetDataHash();
            Init();
        }
        private void Init()
        {
            // While true, handlers reacting to control values set here return early instead of
            // editing data or a half-built preview.
            isInit = true;
            setPic = null;//清除设置对象！
            // Clearing first keeps repeated Init calls from stacking old previews and padding
            // rectangles.
            canvasPre.Children.Clear();//情况陪题！
            bindList.Clear();
            //预览界面背景图壁纸图宽高设置！
            //计算缩放系数！
            //求背景图在系列界面中的缩放系数！
            zoom = (float)this.canvasPre.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            //缩放系数不变后，融围的左右填充！
            d_x = (this.canvasPre.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2f;
            // Clamped because a screen wider than the canvas at this zoom gives a negative margin;
            // the preview then starts at the left edge.
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (this.canvasPre.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2f;
            d_y = d_y < 0 ? 0 : d_y;
            txtBtnBackPic.SetText("UI\\" + settingData.BackPic.name);
            // The background entry gets no NumericUpDown pair or checkbox, and unlike the entries
            // below, CanClick and IsCanMove are not set on it.
            BindItem item = new BindItem(BindType.Image, "UI\\" + settingData.BackPic.name, new Point(0, 0), this.txtBtnBackPic, null, null, "", false);
            bindList.Add(item);
            // i indexes btnHash and chbHash in step with dataBtnHash, so the three lookups must
            // keep the same slot order.
            for (int i = 0; i < dataBtnHash.Count; i++)
            {
                AvgButtonIndex ind = dataBtnHash[i];
                // A slot missing from settingData gets no preview item and its controls keep their
                // previous state.
                if (ind == null)
                {
                    continue;
                }
                // An Index at or past the end of the project's button list falls back to the first
                // button, e.g. Index 7 with 5 buttons shows Buttons[0].
                AvgButton b = ind.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[ind.Index];
                if (b == null)
                {
                    continue;
                }
                ((TextButton)btnHash[i]).returns = new string[] { ind.Index.ToString(), b.Name };
                ((TextButton)btnHash[i]).SetText(b.Name, false, ind.Index);
                // The checkbox is checked when the button's normal image loads from
                // Graphics\Button; a null result, including any .oaf image, leaves it as it was,
                // so Init never unchecks it.
                if (SpeedLoadImage("Button", b.NoneImage.name) != null)
                {
                    ((CheckBox)chbHash[i]).IsChecked = true;
                }
                // Runs on every pass, enabling the five text buttons other than the close button
                // from their checkboxes' current state.
                InitCBCheck();
                // Placed at the slot's stored X,Y; the slot entry itself is the BindData that
                // setPic_OnChangeLocation writes the dragged position into.
                BindItem ibi = new BindItem(BindType.Image, "Button\\" + b.NoneImage.name, new Point(ind.X, ind.Y), (TextButton)btnHash[i], new object[] { nudX, nudY }, (CheckBox)chbHash[i], ind, true);
                ibi.CanClick = true;
                ibi.IsCanMove = true;
                bindList.Add(ibi);
            }
            //条！
            //背景条不参与XY拖拽定位！
            this.txtBtnBarBack.SetText("UI\\" + settingData.BarNone.name);
            //移动条参与XY拖拽定位！
            this.txtBtnBarMove.SetText("UI\\" + settingData.BarMove.name);
            chbMusic.IsChecked = settingData.IsBGM;
            chbSE.IsChecked = settingData.IsSE;
            chbVoice.IsChecked = settingData.IsVoice;
            // The three bars share the BarMove image and txtBtnBarMove; the string key tells
            // setPic_OnChangeLocation which X/Y pair to update. The bar-back image gets no preview
            // item.
            BindItem itemMusic = new BindItem(BindType.Image, "UI\\" + settingData.BarMove.name, new Point(settingData.X_BGM, settingData.Y_BGM), this.txtBtnBarMove, new object[] { nudX, nudY }, chbMusic, "bgm", true);
            itemMusic.CanClick = true;
            itemMusic.IsCanMove = true;
            // Hidden in the preview while its feature is off; chbMusic_Click toggles it later.
            itemMusic.IsVisible = settingData.IsBGM;
            bindList.Add(itemMusic);
            BindItem itemSE = new BindItem(BindType.Image, "UI\\" + settingData.BarMove.name, new Point(settingData.X_SE, settingData.Y_SE), this.txtBtnBarMove, new object[] { nudX, nudY }, chbSE, "se", true);
            itemSE.CanClick = true;
            itemSE.IsCanMove = true;
            itemSE.IsVisible = settingData.IsSE;
            bindList.Add(itemSE);
            BindItem itemVoice = new BindItem(BindType.Image, "UI\\" + settingData.BarMove.name, new Point(settingData.X_Voice, settingData.Y_Voice), this.txtBtnBarMove, new object[] { nudX, nudY }, chbVoice, "voice", true);
            itemVoice.CanClick = true;
            itemVoice.IsCanMove = true;
            itemVoice.IsVisible = settingData.IsVoice;
            bindList.Add(itemVoice);
            // setPic was cleared at the start of Init, so a new preview is built on every call.
            if (setPic == null)
            {
                setPic = new SystemSetPic();
                setPic.IsDialogParent = false;
                setPic.Name = "setPic";
                // For these two screen widths the preview is narrowed to the scaled width and
                // shifted right by d_x, e.g. 800 at zoom 0.6 gives 480 starting at 80; any other
                // width fills the whole canvas.
                if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)//特殊尺寸！
                {
                    setPic.Width = (GlobalTempVar.Pdata.Screen_hash.Width * zoom);
                    setPic.Height = this.canvasPre.Height;
                    Canvas.SetLeft(setPic, d_x);
                }
                else //此时预览背景图缩放比完美匹配！
                {
                    setPic.Width = this.canvasPre.Width;
                    setPic.Height = this.canvasPre.Height;
                }
                setPic.Margin = new Thickness(0, 0, 0, 0);
                // Drags inside the preview report back through this handler.
                setPic.OnChangeLocation += setPic_OnChangeLocation;
                this.canvasPre.Children.Add(setPic);
                // Z-index 0 keeps the preview under the padding rectangles added at index 1.
                Canvas.SetZIndex(setPic, 0);
            }
            //绘制与系统安全框！
            if (MELSAREL.User.GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                BindItem res = MainClass.GetSafeLineBindItem();
                bindList.Add(res);
            }
            // Comes after every item is in bindList, since the whole list is handed over in one
            // call.
            setPic.Init(bindList);
            isInit = false;//初始化完成！
            //铺满空间的填补！
            //左边填补！
            RectangleGeometry left_rg = new RectangleGeometry();
            // Covers x 0 to d_x at full canvas height; it has zero width when d_x is 0.
            left_rg.Rect = new Rect(0, 0, d_x, canvasPre.Height);
            Path left_pt = new Path();
            // Alpha 150 keeps the padding semi-transparent.
            left_pt.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            left_pt.Data = left_rg;
            left_pt.SnapsToDevicePixels = true;
            this.canvasPre.Children.Add(left_pt);
            Canvas.SetZIndex(left_pt, 1);
            //右边填补！
            RectangleGeometry right_rg = new RectangleGeometry();
            // Starts where the scaled screen ends (d_x plus the width truncated to whole pixels)
            // and is d_x wide; in the example above it spans 560 to 640.
            right_rg.Rect = new Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, canvasPre.Height);
            Path right_pt = new Path();
            right_pt.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            right_pt.Data = right_rg;
            right_pt.SnapsToDevicePixels = true;
            this.canvasPre.Children.Add(right_pt);
            Canvas.SetZIndex(right_pt, 1);
        }
        /// <summary>
        /// 根据选择状态初始化！
        /// </summary>
        private void InitCBCheck()
        {
            // IsChecked.Value is read directly, so none of these checkboxes may be in the
            // indeterminate (null) state.
            txtBtnWin.IsEnabled = chbWin.IsChecked.Value;
            txtBtnFull.IsEnabled = chbFull.IsChecked.Value;
            txtBtnAutoOn.IsEnabled = chbAutoOn.IsChecked.Value;
            txtBtnAutoOff.IsEnabled = chbAutoOff.IsChecked.Value;
            txtBtnReturnTitle.IsEnabled = chbReturnTitle.IsChecked.Value;
        }
        /// <summary>
        /// 数据位置移动时，反。向进行回显！
        /// </summary>
        private void setPic_OnChangeLocation(object sender, MouseEventArgs e)
        {
            // Only BindItem senders are handled; anything else is ignored.
            if (sender != null && sender.GetType() == typeof(BindItem))
            {
                BindItem item = (BindItem)sender;
                int x = 0;
                int y = 0;
                // x and y stay 0 when the item has no NumericUpDown pair; a button slot then keeps
                // its old position, while a bar key is written as 0,0.
                if (item.BindControlsXY != null)//立绘的绑定！
                {
                    // Reads the current values of the item's NumericUpDown pair, truncated to int.
                    x = (int)((NumericUpDown)((object[])item.BindControlsXY)[0]).Value;
                    y = (int)((NumericUpDown)((object[])item.BindControlsXY)[1]).Value;
                }
                //按钮！
                if (item.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex data = (AvgButtonIndex)item.BindData;
                    if (item.BindControlsXY != null)
                    {
                        data.X = x;
                        data.Y = y;
                    }
                }
                //条的移动监听！
                else if (item.BindData.GetType() == typeof(string))
                {
                    string key = item.BindData.ToString();
                    // Keys match the strings given to the bar items in Init; any other string is
                    // ignored.
                    switch (key)
                    {
                        case "bgm":
                            settingData.X_BGM = x;
                            settingData.Y_BGM = y;
                            break;
                        case "se":
                            settingData.X_SE = x;
                            settingData.Y_SE = y;
                            break;
                        case "voice":
                            settingData.X_Voice = x;
                            settingData.Y_Voice = y;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 书写获取所有按钮的HashCode，方便对应XAMLs中按钮控件X坐标选区变化！
        /// 哈希表Key值对应X坐标值，Value值对应按钮控件！
        /// </summary>
        public Hashtable GetBtnHash()
        {
            // Position 0 close, 1 return to title, 2 auto on, 3 auto off, 4 full screen, 5 window;
            // the keys are these positions, matching GetChbHash and GetDataHash.
            return new Hashtable(){
                {0,this.txtBtnClose},
                {1,this.txtBtnReturnTitle},//动作按钮！
                {2,this.txtBtnAutoOn},
                {3,this.txtBtnAutoOff},//动作按钮！
                {4,this.txtBtnFull},
                {5,this.txtBtnWin},//按钮状态！
                };
        }
        /// <summary>
        /// 书写获取所有选择状态CheckBox的HashCode，方便对应XAMLs中按钮控件X坐标选区变化！
        /// 哈希表Key值对应X坐标值，Value值对应按钮控件！
        /// </summary>
        public Hashtable GetChbHash()
        {
            // Same positions as GetBtnHash; GetKey(CheckBox) scans these keys to map a sender back
            // to its slot.
            return new Hashtable(){
                {0,this.chbClose},
               //动作按钮！
                {1,this.chbReturnTitle},
                {2,this.chbAutoOn},
                {3,this.chbAutoOff},
               //动作按钮！
                {4,this.chbFull},
                {5,this.chbWin},
                //按钮状态！
                };
        }
        /// <summary>
        /// 书写获取所有数据的List，方便对应XAMLs中按钮控件X坐标选区变化！
        /// 哈希表Key值对应X坐标值，Value值对应按钮控件！
        /// </summary>
        public List<AvgButtonIndex> GetDataHash()
        {
            // Same order as the other two lookups; the entries are the objects held in
            // settingData, and null entries are skipped by Init.
            return new List<AvgButtonIndex>(){
                
                settingData.CloseEx,
               //动作按钮！
                settingData.TitleEx,
                settingData.AutoText_onEx,
                settingData.AutoText_offEx,
               //动作按钮！
                settingData.FullScreenEx,
                settingData.WinScreenEx,
                //按钮状态！
                };
        }
        public BitmapImage SpeedLoadImage(string x1, string name)
        {
            // Resolves under ProjectPath\Graphics\x1, e.g. x1 "Button" reads from Graphics\Button;
            // the folder is created first if it is missing.
            string path = GlobalTempVar.ProjectPath + "\\Graphics\\" + x1;
            FileClass.BuildDir(path);//自动创建！
            if (FileClass.GetEndFile(name) == "oaf")
            {
                return null;//暂时不支持动态图！
            }
            // Init and ReNew use the result only as a null or non-null check on whether the image
            // loads.
            BitmapImage res = ImageClass.LoadBitmapSource(path + "\\" + name);
            return res;
        }
        //底图！
        private void txtBtnBackPic_SetOver(object sender, EventArgs e)
        {
            // returns[0] holds the picked path; it is stored relative to the project path, then
            // the preview image bound to this picker is refreshed.
            string net = txtBtnBackPic.returns[0];
            settingData.BackPic = new FileName(FileClass.GetSubFileName(net, GlobalTempVar.ProjectPath));
            setPic.ChangeImgSource(txtBtnBackPic, null);
        }
        //按钮！
        private void txtBtnWin_SetOver(object sender, EventArgs e)
        {
            // Shared by the six slot pickers; the sender's position in btnHash selects which slot
            // entry changes.
            TextButton tb = (TextButton)sender;
            //设置按钮数据地址！
            int index = GetKey(tb);
            // The picker reports the chosen button's index as text; it becomes the slot's Index
            // and the preview reloads from the project's button list.
            int x = Convert.ToInt32(tb.returns[0]);
            dataBtnHash[index].Index = x;
            setPic.ChangeImgSource(tb, SystemGameWin.systemData.Buttons, GlobalTempVar.ProjectPath);
        }
        /// <summary>
        /// 按钮复选框触发动作！
        /// </summary>
        private void chbWin_Checked(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked during Init returns here, so only later changes touch the data.
            if (isInit)
            {
                return;
            }
            CheckBox cb = (CheckBox)sender;
            setPic.ChangeImgVisible(cb);
            int key = GetKey(cb);
            TextButton txt = (TextButton)btnHash[key];
            txt.IsEnabled = cb.IsChecked.Value;
            AvgButtonIndex ind = dataBtnHash[key];
            // Checking restores the picker's chosen index; unchecking stores 0, e.g. unchecking
            // chbFull sets FullScreenEx.Index to 0 and disables txtBtnFull.
            if (cb.IsChecked.Value == true)
            {
                int value = Convert.ToInt32(txt.returns[0]);
                ind.Index = value;
            }
            else
            {
                ind.Index = 0;
            }
        }
        //背景条！
        private void txtBtnBarBack_SetOver(object sender, EventArgs e)
        {
            // Only the stored name changes; the bar back has no preview item, so nothing is
            // redrawn.
            string net = this.txtBtnBarBack.returns[0];
            settingData.BarNone = new FileName(FileClass.GetSubFileName(net, GlobalTempVar.ProjectPath));
        }
        //移动条！
        private void txtBtnBarMove_SetOver(object sender, EventArgs e)
        {
            string net = txtBtnBarMove.returns[0];
            settingData.BarMove = new FileName(FileClass.GetSubFileName(net, GlobalTempVar.ProjectPath));
            // The preview is given the shared bar picker, which all three bar items are bound to.
            setPic.ChangeImgSource((TextButton)sender, null);
        }
        private void chbMusic_Click(object sender, RoutedEventArgs e)
        {
            // One handler for the three bar checkboxes, told apart by control Name; the matching
            // flag is written and the bar's preview item shown or hidden.
            CheckBox cb = (CheckBox)sender;
            if (cb.Name == "chbMusic")
            {
                settingData.IsBGM = cb.IsChecked.Value;
            }
            else if (cb.Name == "chbSE")
            {
                settingData.IsSE = cb.IsChecked.Value;
            }
            else if (cb.Name == "chbVoice")
            {
                settingData.IsVoice = cb.IsChecked.Value;
            }
            setPic.ChangeImgVisible(cb);
        }
        //获取下标！
        private int GetKey(CheckBox cb)
        {
            // Linear scan over positions 0 to Count − 1 comparing references; −1 means the sender
            // is not one of the six slots.
            for (int i = 0; i < chbHash.Count; i++)
            {
                if (chbHash[i] == cb)
                {
                    return i;
                }
            }
            return -1;
        }
        private int GetKey(TextButton tb)
        {
            // Same scan over btnHash.
            for (int i = 0; i < btnHash.Count; i++)
            {
                if (btnHash[i] == tb)
                {
                    return i;
                }
            }
            return -1;
        }
        //调整XY！
        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            // Skipped while Init runs and before any preview exists, so values set during set-up
            // are not pushed into the preview.
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudX, true, false, false);
        }
        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (isInit || setPic == null)
            {
                return;
            }
            setPic.ChangeXYByNud(nudY, false, false, false);
        }
        private void btnReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // ReNew ends by calling Init, which sets isInit back to false, so SetApp always runs
            // here. SystemMenu is then pointed at the fresh copy held in settingData, not at
            // beforeData itself.
            ReNew();
            if (!isInit)
            {
                SetApp();
            }
            SystemGameWin.systemData.SystemMenu = settingData;
        }
        public void ReNew()
        {
            // Copies the snapshot again instead of using it, so beforeData stays unchanged and can
            // back any number of resets.
            settingData = (GameSettingData)ProjectClass.DeepCopy(beforeData);
            // Rebuilt so the slot lookups point at the new settingData's entries; the old ones
            // would edit the replaced copy.
            btnHash = GetBtnHash();
            chbHash = GetChbHash();
            dataBtnHash = GetDataHash();
            //#region 快捷按钮开关！
            chbMusic.IsChecked = settingData.IsBGM;
            chbSE.IsChecked = settingData.IsSE;
            chbVoice.IsChecked = settingData.IsVoice;
            // Same fallback as Init: an Index at or beyond the button count resolves to the first
            // button.
            var btn0 = settingData.CloseEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.CloseEx.Index];
            var btn1 = settingData.TitleEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.TitleEx.Index];
            var btn2 = settingData.AutoText_onEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.AutoText_onEx.Index];
            var btn3 = settingData.AutoText_offEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.AutoText_offEx.Index];
            var btn4 = settingData.FullScreenEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.FullScreenEx.Index];
            var btn5 = settingData.WinScreenEx.Index >= SystemGameWin.systemData.Buttons.Count ? SystemGameWin.systemData.Buttons[0] : SystemGameWin.systemData.Buttons[settingData.WinScreenEx.Index];
            // Unlike Init, each checkbox is set both ways, so a slot whose image no longer loads
            // is unchecked.
            if (SpeedLoadImage("Button", btn0.NoneImage.name) != null) { chbClose.IsChecked = true; } else { chbClose.IsChecked = false; };
            if (SpeedLoadImage("Button", btn1.NoneImage.name) != null) { chbReturnTitle.IsChecked = true; } else { chbReturnTitle.IsChecked = false; };
            if (SpeedLoadImage("Button", btn2.NoneImage.name) != null) { chbAutoOn.IsChecked = true; } else { chbAutoOn.IsChecked = false; };
            if (SpeedLoadImage("Button", btn3.NoneImage.name) != null) { chbAutoOff.IsChecked = true; } else { chbAutoOff.IsChecked = false; };
            if (SpeedLoadImage("Button", btn4.NoneImage.name) != null) { chbFull.IsChecked = true; } else { chbFull.IsChecked = false; };
            if (SpeedLoadImage("Button", btn5.NoneImage.name) != null) { chbWin.IsChecked = true; } else { chbWin.IsChecked = false; };
            // Picker labels show the restored buttons before Init rebuilds the preview.
            txtBtnClose.SetText(btn0.Name, false, settingData.CloseEx.Index);
            txtBtnReturnTitle.SetText(btn1.Name, false, settingData.TitleEx.Index);
            txtBtnAutoOn.SetText(btn2.Name, false, settingData.AutoText_onEx.Index);
            txtBtnAutoOff.SetText(btn3.Name, false, settingData.AutoText_offEx.Index);
            txtBtnFull.SetText(btn4.Name, false, settingData.FullScreenEx.Index);
            txtBtnWin.SetText(btn5.Name, false, settingData.WinScreenEx.Index);
            //#endregion
            setPic = null;//清除设置对象！
            Init();
        }

        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            // Needs the preview built by Init, so Update has to have run first.
            setPic.PreviewThis(null);
        }
    }
}

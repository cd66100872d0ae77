/*
 * Edits the in-game talk window. It draws a scaled preview of the message box, name window and
 * face picture on a SystemSetPic surface, and writes drags and resizes back into the
 * TalkMessageData given to Update. Update must run first: it stores the live data, keeps a deep
 * copy for resetting, rebuilds the button lookup tables of ButtonSet and calls Init, which clears
 * the preview grid and rebuilds every BindItem. DialogSet and ButtonSet are owned windows that
 * read the current data and preview surface back through delegates wired in the constructor. Moves
 * and resizes go through SetPic_OnChangeLocation and SetPic_OnChangeWH into data, then
 * SetChangeLimit reclamps the numeric fields of DialogSet; picture pickers and style buttons call
 * Change, which calls SetApp unless isInit is true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using RENVALOR;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData;
using BrineLin;
using System.Windows.Media.Animation;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// DialogMessage.xaml 的互動邏輯
    /// </summary>
    public partial class DialogMessage : UserControl
    {
        /// <summary>
        /// Callback type for SetApp; Change is the only caller here and always passes true.
        /// </summary>
        public delegate void ExecuteSetApp(bool f = true);
        /// <summary>
        /// Slots line up with the entries of data.TalkWin.ButtonsEx, so SetImageButtonInfo needs an
        /// index below six. A slot is set to null when its system button has no NoneImage picture.
        /// </summary>
        public Root.ImageButton[] imageButtons = new Root.ImageButton[6];
        /// <summary>
        /// Delegate type behind GetSystemData; every lookup of system buttons in this class goes
        /// through it.
        /// </summary>
        public delegate SystemData GetSystem();

        /// <summary>
        /// Snapshot of the project's global talk settings, taken once in the constructor before any
        /// Update supplies data.
        /// </summary>
        public TalkMessageData tempData;                //复制一份已用来之后判断是否已更改
        /// <summary>
        /// The live object being edited. Every handler writes into it, and GetMainTalkData hands
        /// this same reference to DialogSet and ButtonSet.
        /// </summary>
        public TalkMessageData data;
        /// <summary>
        /// Deep copy made on each Update; btnReLocation_Click passes it back to Update to undo all
        /// edits since then.
        /// </summary>
        public TalkMessageData beforedata;              //回退用的数据
        /// <summary>
        /// Deep copy made each time DialogSet opens; SetTheCancleDate restores it when that window
        /// is cancelled.
        /// </summary>
        public TalkMessageData tempDataForDialogSet;    //本类中会读取dialogSet对应的数值，为了回退，另添加一个变
        /// <summary>
        /// While true, Change skips SetApp.
        /// </summary>
        public bool isInit;
        /// <summary>
        /// Screen-to-preview scale, recomputed in Init as gridPre height divided by screen height.
        /// </summary>
        private double zoom = 1;
        /// <summary>
        /// Preview surface. Init nulls and recreates it on every call, and DialogSet and ButtonSet
        /// reach the current one through GetSetPic.
        /// </summary>
        private SystemSetPic setPic;
        /// <summary>
        /// Items drawn by setPic. Init refills it, and the face handlers add and remove items here
        /// and on setPic together so both stay in step.
        /// </summary>
        private List<BindItem> bindList;
        public ExecuteSetApp SetApp;
        public GetSystem GetSystemData;     //取得全局的System数据        

        public DialogSet dialogSet;
        public ButtonSet buttonSet;

        /// <summary>
        /// Face picture item. It is kept in a field so that a style change can remove it from both
        /// setPic and bindList.
        /// </summary>
        BindItem tempFaceItem;
        /// <summary>
        /// Frame drawn around the face in the inner-frame style (FaceStyle 1), kept for the same
        /// removal.
        /// </summary>
        BindItem borderItem;
        /// <summary>
        /// Talk window background loaded in InitTalkWin. Its pixel height, read through
        /// GetTalkPicHeight, sets the vertical base of every item.
        /// </summary>
        BitmapImage imgTalkPic;

        //以下都是对话框的一些数据
        int contY;
        /// <summary>
        /// Margins that centre the scaled screen inside gridPre, each clamped at 0.
        /// </summary>
        double d_x, d_y;

        public DialogMessage()
        {
            InitializeComponent();
            bindList = new List<BindItem>();
            dialogSet = new DialogSet();
            //在不等于真的情况下 不关闭
            dialogSet.IsRealClose = false;

            buttonSet = new ButtonSet();
            buttonSet.IsRealClose = false;

            // Both owned windows read data and setPic through these delegates at call time, so
            // they see the objects that Update and Init last set.
            buttonSet.dialogMessageMode = this;
            buttonSet.GetTalkData += GetMainTalkData;
            buttonSet.GetSetPic += GetSetPic;
            buttonSet.GetSystemData += GetSystemDataB;

            dialogSet.GetTalkData += GetMainTalkData;
            dialogSet.GetSetPic += GetSetPic;

            // Root.ProjectClass.DeepCopy gives an independent object, so later edits to data do
            // not change this snapshot.
            tempData = (TalkMessageData)Root.ProjectClass.DeepCopy(GlobalTempVar.Pdata.System.Talk);
            // Read once here; a later change of screen height is only seen by a new instance.
            contY = GlobalTempVar.Pdata.Screen_hash.Height;
        }

        /// <summary>
        /// Calls GetSystemData when invoked, so ButtonSet uses whatever delegate is assigned by
        /// then, even though the wiring happens in the constructor before GetSystemData is set.
        /// </summary>
        SystemData GetSystemDataB()
        {
            return GetSystemData();
        }
        /// <summary>
        /// Returns the surface as it is now. This can be null before the first Init, and each Init
        /// replaces it with a new one.
        /// </summary>
        SystemSetPic GetSetPic()
        {
            return setPic;
        }
        public TalkMessageData GetMainTalkData()
        {
            return data;
        }
        /// <summary>
        /// Order matters here. data must be set before GetDataHash, which reads
        /// data.TalkWin.ButtonsEx, and bindList must be emptied before Init, because Init only
        /// appends to it.
        /// </summary>
        public void Update(TalkMessageData talk)
        {
            data = talk;
            beforedata = (TalkMessageData)Root.ProjectClass.DeepCopy(talk);
            buttonSet.btnHash = SetHash();
            buttonSet.cbHash = SetcbHash();
            buttonSet.dataBtnHash = GetDataHash();
            if (bindList == null) bindList = new List<BindItem>();
            else
                bindList.Clear();
            Init();
            // The face picker is enabled only for the inner-frame style (1); SetFaceStyle and
            // ShowFace change this later.
            if (data.FaceStyle == 1)
                txtBtnFace.IsEnabled = true;
            else
                txtBtnFace.IsEnabled = false;
        }
        /// <summary>
        /// Maps keys 0 to 4 to the text buttons of ButtonSet. GetKey searches it in reverse, from
        /// control to key.
        /// </summary>
        public Hashtable SetHash()
        {
            return new Hashtable()
            {
                {0,buttonSet.txtBtnSave },
                {1,buttonSet.txtBtnRead },
                {2,buttonSet.txtBtnMenu },
                {3,buttonSet.txtBtnBackPlay },
                {4,buttonSet.txtBtnAuto }
            };
        }
        /// <summary>
        /// Uses the same keys as SetHash, so a checkbox and its text button share one index.
        /// </summary>
        public Hashtable SetcbHash()
        {
            return new Hashtable()
            {
                {0,buttonSet.cbSave },
                {1,buttonSet.cbRead },
                {2,buttonSet.cbMenu },
                {3,buttonSet.cbBackPlay },
                {4,buttonSet.cbAuto }
            };
        }
        /// <summary>
        /// ToList builds a new list, so adding or removing entries in the result leaves ButtonsEx
        /// unchanged.
        /// </summary>
        public List<AvgButtonIndex> GetDataHash()
        {
            return data.TalkWin.ButtonsEx.ToList();
        }

        /// <summary>
        /// Rebuilds the preview from data. With gridPre at 800x450 and an 800x600 screen, zoom is
        /// 0.75, the scaled screen is 600 wide, d_x is 100 and d_y is 0.
        /// </summary>
        public void Init()
        {
            setPic = null;
            gridPre.Children.Clear();//清除掉所有的组件
            zoom = (float)gridPre.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            d_x = (gridPre.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (gridPre.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;

            // Must run before the name items are built, because it loads imgTalkPic, which sets
            // GetTalkPicHeight in their offsets.
            InitTalkWin();
            //名字窗口
            txtBtnName.SetText("UI\\" + data.NameWinS.BackPic.name, true);

            // Its base offset is the talk window's top-left (TalkWin.X, contY minus picture height
            // minus TalkWin.Y), so NameWinS.X and Y are measured from the talk window.
            BindItem nameBitem = new BindItem(BindType.Image, "UI\\" + data.NameWinS.BackPic.name, new System.Windows.Point(data.NameWinS.X, data.NameWinS.Y), txtBtnName,
                new object[] { dialogSet.nudDNameX, dialogSet.nudDNameY }, null, "NameBorder", true, false, data.TalkWin.X, contY - GetTalkPicHeight() - data.TalkWin.Y)
            {
                // GroupId 21 is shared with NameStr, so the frame and the name text form one
                // group. SetPic_OnChangeLocation decides whether a drag moves the whole group.
                ZIndex = 18,
                CanClick = true,
                IsCanMove = true,
                GroupId = 21
            };
            bindList.Add(nameBitem);
            // The base adds NameWinS.X and NameWinS.Y to the talk window origin, so P_x and P_y
            // place the text inside the name window.
            BindItem nameStr = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_XINGMING"), new System.Windows.Point(data.NameWinS.P_x, data.NameWinS.P_y), null,
                    new object[] { dialogSet.nudWNameX, dialogSet.nudWNameY }, null, "NameStr", true, false, data.NameWinS.X + data.TalkWin.X, contY - GetTalkPicHeight() + data.NameWinS.Y - data.TalkWin.Y)
            {
                ZIndex = 20,
                CanClick = true,
                IsCanMove = true,
                GroupId = 21,
                FontColor = GlobalTempVar.Pdata.System.FontColor_MSG
            };
            bindList.Add(nameStr);

            // Must run before the viewport item reads P_viewW and P_viewH, so a zero or negative
            // size becomes 700x79 first.
            GetTalkTextView();
            // Text area of the talk window. Its position is bound to the W-dialog fields and its
            // size to the W-rect fields, and the tag "ViewPort" routes moves and resizes back into
            // data.
            BindItem dialog = new BindItem(BindType.Text, "", new System.Windows.Point(data.TalkWin.P_x1, data.TalkWin.P_y1), null,
            new object[] { dialogSet.nudWDialogX, dialogSet.nudWDialogY }, null, "ViewPort", true, true, data.TalkWin.X, contY - GetTalkPicHeight() - data.TalkWin.Y, 2)
            {
                BindControlsWH = new object[] { dialogSet.nudWRectW, dialogSet.nudWRectH },
                ZIndex = 100,
                Width = data.TalkWin.P_viewW,
                Height = data.TalkWin.P_viewH,
                GroupId = 1,
                CanClick = true,
                IsCanMove = true
            };
            // Sample text drawn at (5,5) inside the viewport. It is given to setPic.Init as the
            // viewport's child list.
            BindItem dialogstr = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_DUIHUANEIRONG"), new System.Windows.Point(5, 5), null,
                new object[] { dialogSet.nudWDialogX, dialogSet.nudWDialogY }, null, "ViewPortStr", true, true, 0, 0, 2)
            {
                BindControlsWH = new object[] { dialogSet.nudWRectW, dialogSet.nudWRectH },
                GroupId = 2,
                FontColor = GlobalTempVar.Pdata.System.FontColor_MSG
            };

            // The safe line is added only when the user's ratio is non-zero.
            if (MELSAREL.User.GlobalStaticVar.UserTR.SafeLineRatio != 0)
            {
                //安全线
                BindItem safeLine = Root.MainClass.GetSafeLineBindItem();
                bindList.Add(safeLine);
            }
            //位置调整预览界面
            if (setPic == null)
            {
                setPic = new SystemSetPic()
                {
                    IsDialogParent = true,
                    Name = "setPic",
                    IsCanMoveGroup = true
                };

                //考虑可能会进行通用适应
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

                // These handlers are the only path by which drags on the surface reach data.
                setPic.OnChangeLocation += new System.Windows.Input.MouseEventHandler(SetPic_OnChangeLocation);
                setPic.OnChangeWH += new System.Windows.Input.MouseEventHandler(SetPic_OnChangeWH);
                gridPre.Children.Add(setPic);
                Panel.SetZIndex(setPic, 0);
            }
            // Fills the DialogSet fields before setPic.Init, so the items bound to them start from
            // data's values.
            SetDialogSet();
            setPic.Init(null, dialog, new List<BindItem> { dialogstr }, bindList);

            // Centering is applied after Init because it acts on the name items that Init has just
            // placed.
            if (data.NameWinS.IsCenter) setPic.ChangeNameStrCenter();

            //灰掉非正常区域
            RectangleGeometry rectangleGeometryLeft = new RectangleGeometry { Rect = new System.Windows.Rect(0, 0, d_x, gridPre.Height) };
            System.Windows.Shapes.Path pathLeft = new System.Windows.Shapes.Path
            {
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)150, (byte)255, (byte)150, (byte)60)),
                Data = rectangleGeometryLeft,
                SnapsToDevicePixels = true,
            };
            gridPre.Children.Add(pathLeft);
            Panel.SetZIndex(pathLeft, 1);

            RectangleGeometry rectangleGeometryRight = new RectangleGeometry { Rect = new System.Windows.Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, gridPre.Height) };
            System.Windows.Shapes.Path pathRight = new System.Windows.Shapes.Path
            {
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)150, (byte)255, (byte)150, (byte)60)),
                Data = rectangleGeometryRight,
                SnapsToDevicePixels = true,
            };
            gridPre.Children.Add(pathRight);
            Panel.SetZIndex(pathRight, 1);
        }
        /// <summary>
        /// Writes the 700x79 default into data itself, so the edited settings keep it even if
        /// nothing else changes.
        /// </summary>
        void GetTalkTextView()
        {
            if (data.TalkWin.P_viewW <= 0 || data.TalkWin.P_viewH <= 0)
            {
                data.TalkWin.P_viewW = 700;
                data.TalkWin.P_viewH = 79;
            }
        }

        /// <summary>
        /// Copies data's window positions, text positions, viewport size and centering flag into
        /// DialogSet. SetPic_OnChangeLocation reads these fields back.
        /// </summary>
        void SetDialogSet()
        {
            dialogSet.nudDDialogX.Value = data.TalkWin.X;
            dialogSet.nudDDialogY.Value = data.TalkWin.Y;
            dialogSet.nudDNameX.Value = data.NameWinS.X;
            dialogSet.nudDNameY.Value = data.NameWinS.Y;
            dialogSet.nudDFaceX.Value = data.TalkWin.F_x;
            dialogSet.nudDFaceY.Value = data.TalkWin.F_y;
            dialogSet.nudWNameX.Value = data.NameWinS.P_x;
            dialogSet.nudWNameY.Value = data.NameWinS.P_y;
            dialogSet.nudWDialogX.Value = data.TalkWin.P_x1;
            dialogSet.nudWDialogY.Value = data.TalkWin.P_y1;
            dialogSet.nudWRectW.Value = data.TalkWin.P_viewW;
            dialogSet.nudWRectH.Value = data.TalkWin.P_viewH;
            dialogSet.cbNameCenter.IsChecked = data.NameWinS.IsCenter;
        }

        /// <summary>
        /// Loads the background, then builds the talk and face items. Any exception inside the try
        /// ends the method quietly, and items already added stay in bindList.
        /// </summary>
        void InitTalkWin()
        {
            this.imgTalkPic = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\" + "\\UI\\\\" + data.TalkWin.BackPic.name);
            try
            {
                // An empty name is shown when SelectPic is not below the system button count.
                txtBtnSelect.SetText(GetAvgButton(data.SelectPic) == null ? "" : GetAvgButton(data.SelectPic).Name, false, data.SelectPic);
                txtBtnTalk.SetText("UI\\" + data.TalkWin.BackPic.name, true);
                // The point's Y is negated against a base of contY minus picture height, so
                // raising TalkWin.Y moves the window up.
                BindItem talk = new BindItem(BindType.Image, "UI\\" + data.TalkWin.BackPic.name, new Point(data.TalkWin.X, -data.TalkWin.Y), txtBtnTalk,
                    new object[] { this.dialogSet.nudDDialogX, this.dialogSet.nudDDialogY }, null, "DialogTalk", true, false, 0, (contY - GetTalkPicHeight()))
                {
                    ZIndex = 0,
                    CanClick = true,
                    IsCanMove = true
                };
                bindList.Add(talk);
                // Style 0 adds no face item. Style 1 adds a frame and a face sized to it at F_x
                // and F_y. Style 2 puts the face on top of the talk window at its left edge.
                switch (data.FaceStyle)
                {
                    case 0:
                        rbHalf.IsChecked = true;
                        break;
                    case 1:
                        rbIn.IsChecked = true;
                        txtBtnFace.SetText("UI\\" + data.TalkWin.FacePic.name, true);
                        // In the inner-frame style with no frame picture, neither item is built.
                        if (!String.IsNullOrEmpty(data.TalkWin.FacePic.name))
                        {
                            BitmapImage facebo = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\" + "\\UI\\\\" + data.TalkWin.FacePic.name);
                            borderItem = new BindItem(BindType.Image, facebo, new Point(data.TalkWin.F_x, data.TalkWin.F_y), txtBtnFace, new object[] { this.dialogSet.nudDFaceX, this.dialogSet.nudDFaceY },
                                null, "FaceBorder", true, false, data.TalkWin.X, (contY - GetTalkPicHeight() - data.TalkWin.Y))
                            {
                                ZIndex = 10,
                                CanClick = true,
                                IsCanMove = true,
                                GroupId = 20
                            };
                            bindList.Add(borderItem);
                            // The face is decoded at the frame's pixel size so it fills the frame.
                            BitmapImage facebi = GetFaceImage(facebo.PixelWidth, facebo.PixelHeight);
                            tempFaceItem = new BindItem(BindType.Image, facebi, new Point(data.TalkWin.F_x, data.TalkWin.F_y), null, null, null,
                                        "Face", true, false, data.TalkWin.X, (contY - GetTalkPicHeight() - data.TalkWin.Y))
                            {
                                ZIndex = 11,
                                CanClick = true,
                                IsCanMove = false,
                                GroupId = 20
                            };
                            bindList.Add(tempFaceItem);
                        }
                        break;
                    case 2:
                        rbOut.IsChecked = true;
                        BitmapImage faceoutbi = GetFaceImage();
                        // A base Y lowered by the face height makes the face's bottom edge rest on
                        // the talk window's top edge.
                        tempFaceItem = new BindItem(BindType.Image, faceoutbi, new Point(0, 0), null, null, null,
                            "Face", true, false, data.TalkWin.X, (contY - GetTalkPicHeight() - faceoutbi.PixelHeight - data.TalkWin.Y))
                        {
                            IsCanMove = false,
                            ZIndex = 11
                        };
                        bindList.Add(tempFaceItem);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Tries a random picture from the Face folder and falls back to the embedded
        /// face_null.png. A width or height of 0 leaves that dimension at the image's natural size.
        /// </summary>
        BitmapImage GetFaceImage(double w = 0, double h = 0)
        {
            BitmapImage str = FromRandPic("Face", w, h);
            if (str == null)
            {
                Uri uriBg = new Uri("pack://application:,,,/StaticResource/Bitmap/face_null.png", UriKind.RelativeOrAbsolute);
                var resourceInfo = Application.GetResourceStream(uriBg);

                if (resourceInfo != null && resourceInfo.Stream != null)
                {
                    BitmapImage bitmap = new BitmapImage();
                    using (BinaryReader br = new BinaryReader(resourceInfo.Stream))
                    {
                        // The bytes go into a MemoryStream, so the bitmap does not depend on the
                        // resource stream that the using block closes.
                        byte[] bytes = br.ReadBytes((int)resourceInfo.Stream.Length);

                        bitmap.BeginInit();
                        bitmap.StreamSource = new MemoryStream(bytes);
                        bitmap.DecodePixelWidth = (int)w;
                        bitmap.DecodePixelHeight = (int)h;
                        bitmap.EndInit();
                    }
                    return bitmap;
                }
            }
            // Returns null only if no random picture loads and the embedded resource is not found.
            return str;
        }

        /// <summary>
        /// 选取随机图并返回BitmapImage格式
        /// </summary>
        /// <param name="path"></param>
        /// <param name="w">若不为0会按照两个宽高来进行显示</param>
        /// <param name="h">若不为0会按照两个宽高来进行显示</param>
        /// <returns></returns>
        public BitmapImage FromRandPic(string path, double w = 0, double h = 0)
        {
            string ret = "";
            //获取当前文件以下的 图片，随机挑选一张 作为脸部
            string[] rets = FileClass.GetFolderFiles(GlobalTempVar.ProjectPath + "\\Graphics\\" + path);
            Random ran = new Random();
            if (rets.Length > 0)
            {
                ret = rets[ran.Next(rets.Length)];
            }
            // A file whose path contains this marker is not used; the method draws again.
            if (ret.IndexOf("CG_柳丁") != -1) return FromRandPic(path, w, h);
            // Resizing only happens when both w and h are non-zero; otherwise the picture loads at
            // its natural size.
            if (w != 0 && h != 0)
            {
                return BrineLin.ImageClass.LoadBitmapSource(ret, (int)w, (int)h, false);
            }
            return BrineLin.ImageClass.LoadBitmapSource(ret);
        }

        #region 按钮图片部分
        /// <summary>
        /// ButtonsEx[index].Index selects the system button. Its NoneImage and MoveImage pictures
        /// become the two states of the button, placed at the entry's X and Y.
        /// </summary>
        public void SetImageButtonInfo(int index)
        {
            if (GetSystemData().Buttons[data.TalkWin.ButtonsEx[index].Index].NoneImage.name == "")
            {
                imageButtons[index] = null;
                return;
            }

            BitmapImage[] image = new BitmapImage[2];
            image[0] = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + GetSystemData().Buttons[data.TalkWin.ButtonsEx[index].Index].NoneImage.name);
            image[1] = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + GetSystemData().Buttons[data.TalkWin.ButtonsEx[index].Index].MoveImage.name);
            imageButtons[index] = new Root.ImageButton(image, data.TalkWin.ButtonsEx[index].X, data.TalkWin.ButtonsEx[index].Y, true, false);
        }
        /// <summary>
        /// Compares by reference over keys 0 to Count-1, which matches the consecutive integer keys
        /// built by SetHash and SetcbHash. Returns -1 when the control is not in the table.
        /// </summary>
        public int GetKey(TextButton txtBtn, Hashtable btnHash)
        {
            for (int i = 0; i < btnHash.Count; i++)
            {
                if (btnHash[i] == txtBtn) return i;
            }
            return -1;
        }
        #endregion 按钮图片部分
        /// <summary>
        /// Gives 144 when no background picture is loaded.
        /// </summary>
        int GetTalkPicHeight()
        {
            if (imgTalkPic != null)
                return imgTalkPic.PixelHeight;
            return 144;
        }
        /// <summary>
        /// Returns null for an index at or beyond the number of system buttons.
        /// </summary>
        public AvgButton GetAvgButton(int index)
        {
            if (index < GetSystemData().Buttons.Count)
                return GetSystemData().Buttons[index];

            return null;
        } 
        /// <summary>
        /// Handlers call this after writing into data to report an edit.
        /// </summary>
        public void Change()
        {
            if (isInit == false) SetApp(true);
        }
        /// <summary>
        /// Style 0 clears FacePic, removes both face items and disables the face position fields.
        /// Style 1 rebuilds the frame and face through ShowFace(true). Style 2 goes through
        /// ShowFace(false), which clears FacePic and draws the outer face.
        /// </summary>
        public void SetFaceStyle()
        {
            if (rbHalf.IsChecked == true)
            {
                data.FaceStyle = 0;
                txtBtnFace.IsEnabled = false;

                txtBtnFace.SetText("", true);
                if (txtBtnFace != null && txtBtnFace.returns != null && txtBtnFace.returns.Length > 0)
                    txtBtnFace.returns[0] = "";
                // The face picture is reset to a FileName built from empty input.
                data.TalkWin.FacePic = new FileName(Root.EventNewClass.GetUIFrom(""), FileClass.GetSubFileName("", GlobalTempVar.ProjectPath));
                if (tempFaceItem != null)
                {
                    setPic.RemoveImageItem(tempFaceItem);
                    bindList.Remove(tempFaceItem);
                }
                if (borderItem != null)
                {
                    setPic.RemoveImageItem(borderItem);
                    bindList.Remove(borderItem);
                }

                dialogSet.nudDFaceX.IsEnabled = false;
                dialogSet.nudDFaceY.IsEnabled = false;
            }
            else if (rbIn.IsChecked == true)
            {
                data.FaceStyle = 1;
                ShowFace(rbIn.IsChecked == true);
            }
            else if (rbOut.IsChecked == true)
            {
                data.FaceStyle = 2;
                ShowFace(false);
            }
            // Only the inner-frame style gets its own hint text.
            lblFaceMsg.Content = LangClass.GetResourceByKey(rbIn.IsChecked == true ? "SYSGAME_TISHI_NEIKUANGMESSAGE" : "SYSGAME_TISHI_MESSAGE");

            // Logs the numeric style that was just set.
            LogClass.AddLog(LogClass.OperationType.点击按钮, $"设置", $"对话框{data.FaceStyle}(半身0 内框1  外框2)");
        }

        /// <summary>
        /// 设置当选择了FaceRand按钮，再选择其他样式会出现错误 因为没有脸部图片了
        /// </summary>
        /// <param name="isShow"></param>
        public void ShowFace(bool isShow)
        {
            //可用 显示脸部
            txtBtnFace.IsEnabled = isShow;

            if (isShow == true)
            {
                if (!String.IsNullOrEmpty(data.TalkWin.FacePic.name))
                {
                    // Old items are removed first, so repeated calls do not stack duplicates in
                    // setPic or bindList.
                    if (borderItem != null)
                    {
                        setPic.RemoveImageItem(borderItem);
                        bindList.Remove(borderItem);
                    }
                    if (tempFaceItem != null)
                    {
                        setPic.RemoveImageItem(tempFaceItem);
                        bindList.Remove(tempFaceItem);
                    }

                    txtBtnFace.SetText("UI\\" + data.TalkWin.FacePic.name, true);
                    BitmapImage bi = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\" + "\\UI\\\\" + data.TalkWin.FacePic.name);
                    int x = data.TalkWin.F_x;
                    int y = data.TalkWin.F_y;
                    // Here the frame sits at ZIndex 13, above the face's 12 set in AddFace.
                    borderItem = new BindItem(BindType.Image, "UI\\" + data.TalkWin.FacePic.name, new Point(x, y), txtBtnFace, new object[] { this.dialogSet.nudDFaceX, this.dialogSet.nudDFaceY }, null, "FaceBorder",
                        true, false, data.TalkWin.X, (contY - GetTalkPicHeight() - data.TalkWin.Y))
                    {
                        ZIndex = 13,
                        CanClick = true,
                        IsCanMove = true,
                        GroupId = 20
                    };
                    bindList.Add(borderItem);
                    // setPic already exists at this point, so items are added to it directly
                    // instead of going through Init.
                    setPic.AddImageItem(borderItem);
                    AddFace(false, bi, x, y);
                }
                else
                {
                    txtBtnFace.SetText("", true);
                    if (txtBtnFace != null && txtBtnFace.returns != null && txtBtnFace.returns.Length > 0)
                        txtBtnFace.returns[0] = "";
                    data.TalkWin.FacePic = new FileName(Root.EventNewClass.GetUIFrom(""), FileClass.GetSubFileName("", GlobalTempVar.ProjectPath));
                    if (tempFaceItem != null)
                    {
                        setPic.RemoveImageItem(tempFaceItem);
                        bindList.Remove(tempFaceItem);
                    }
                    if (borderItem != null)
                    {
                        setPic.RemoveImageItem(borderItem);
                        bindList.Remove(borderItem);
                    }
                }
            }
            else
            {
                AddFace(true);
            }
        }
        /// <summary>
        /// With isClear, FacePic and the frame are dropped first. The old face is always removed
        /// before a new one is added. In shown code isClear is true only from ShowFace(false),
        /// which is reached with FaceStyle 2, so the style-1 branch then does not read the cleared
        /// FacePic.
        /// </summary>
        void AddFace(bool isClear, BitmapImage bi = null, int x = 0, int y = 0)
        {
            if (isClear == true)
            {
                txtBtnFace.SetText("", true);
                if (txtBtnFace != null && txtBtnFace.returns != null && txtBtnFace.returns.Length > 0)
                    txtBtnFace.returns[0] = "";
                data.TalkWin.FacePic = new FileName(Root.EventNewClass.GetUIFrom(""), FileClass.GetSubFileName("", GlobalTempVar.ProjectPath));
                if (borderItem != null)
                {
                    setPic.RemoveImageItem(borderItem);
                    bindList.Remove(borderItem);
                }
            }

            if (tempFaceItem != null)
            {
                setPic.RemoveImageItem(tempFaceItem);
                bindList.Remove(tempFaceItem);
            }

            BitmapImage biface;
            if (data.FaceStyle == 1)
            {
                // Reloads the frame file only to learn its pixel size, so the face matches it.
                BitmapImage biborder = BrineLin.ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\" + "\\UI\\\\" + data.TalkWin.FacePic.name);
                biface = GetFaceImage(biborder.PixelWidth, biborder.PixelHeight);
                // In this branch the face is bound to the face position fields and can be dragged;
                // x and y are used only here.
                tempFaceItem = new BindItem(BindType.Image, biface, new Point(x, y), null, new object[] { this.dialogSet.nudDFaceX, this.dialogSet.nudDFaceY }, null,
                    "Face", false, false, data.TalkWin.X, (contY - GetTalkPicHeight() - data.TalkWin.Y))
                {
                    CanClick = true,
                    IsCanMove = true,
                    GroupId = 20
                };
            }
            else
            {
                biface = GetFaceImage();
                // Same outer placement as in InitTalkWin: the face rests on the talk window's top
                // edge.
                tempFaceItem = new BindItem(BindType.Image, biface, new Point(0, 0), null, null, null,
                "Face", false, false, data.TalkWin.X, (contY - GetTalkPicHeight() - biface.PixelHeight - data.TalkWin.Y));
            }
            tempFaceItem.ZIndex = 12;
            bindList.Add(tempFaceItem);
            setPic.AddImageItem(tempFaceItem);

        }

        #region 改变控件位置引发的一系列问题 累加问题已解决
        /// <summary>
        /// sender is the moved item. It sets whether the drag moves the item's whole group, reads
        /// the new position from the item's bound numeric fields, writes it into data under the
        /// item's tag and then reclamps the limits.
        /// </summary>
        private void SetPic_OnChangeLocation(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            BindItem item = (BindItem)sender;
            if (item != null)
            {
                int x = 0, y = 0;
                // Talk and face items always move as a group. Name items do so when the name is
                // centered, and the name frame always does. Dragging the name text when it is not
                // centered moves only that text.
                if (item.BindControlsSoure != null && item.BindControlsSoure.GetType() == typeof(TextButton) && (item.BindControlsSoure.Equals(txtBtnTalk) ||
                    item.BindControlsSoure.Equals(txtBtnFace)) || item.BindData != null && item.BindData.ToString().Equals("Face"))
                    setPic.IsCanMoveGroup = true;
                else if ((data.NameWinS.IsCenter == true && item.BindData != null && item.BindData.ToString().StartsWith("Name")) ||
                    item.BindData != null && item.BindData.ToString().StartsWith("NameBorder"))
                {
                    setPic.IsCanMoveGroup = true;
                }
                else
                    setPic.IsCanMoveGroup = false;

                // Without bound fields, x and y stay 0 and a string tag writes 0 into data.
                if (item.BindControlsXY != null)
                {
                    x = (int)((NumericUpDown)((object[])item.BindControlsXY)[0]).Value;
                    y = (int)((NumericUpDown)((object[])item.BindControlsXY)[1]).Value;
                }
                if (item.BindData.GetType() == typeof(AvgButtonIndex))
                {
                    AvgButtonIndex avg = (AvgButtonIndex)item.BindData;
                    if (item.BindControlsXY != null)
                    {
                        avg.X = x;
                        avg.Y = y;
                    }
                }
                else if (item.BindData.GetType() == typeof(string))
                {
                    // "FaceBorder" and "Face" both write F_x and F_y, so the frame and face share
                    // one position.
                    switch (item.BindData.ToString())
                    {
                        case "DialogTalk":
                            data.TalkWin.X = x;
                            data.TalkWin.Y = y;
                            break;
                        case "NameBorder":
                            data.NameWinS.X = x;
                            data.NameWinS.Y = y;
                            break;
                        case "FaceBorder":
                            data.TalkWin.F_x = x;
                            data.TalkWin.F_y = y;
                            break;
                        case "Face":
                            data.TalkWin.F_x = x;
                            data.TalkWin.F_y = y;
                            break;
                        case "ViewPort":
                            data.TalkWin.P_x1 = x;
                            data.TalkWin.P_y1 = y;
                            break;
                        case "NameStr":
                            data.NameWinS.P_x = x;
                            data.NameWinS.P_y = y;
                            break;
                    }
                }
                SetChangeLimit();
            }
        }
        /// <summary>
        /// Width and height come from the item's bound size fields. A Viewport object takes them
        /// directly, and the "ViewPort" tag writes them into P_viewW and P_viewH. Without bound
        /// size fields both stay 0.
        /// </summary>
        private void SetPic_OnChangeWH(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender != null && sender.GetType() == typeof(BindItem))
            {
                BindItem item = (BindItem)sender;
                int width = 0, height = 0;
                if (item.BindControlsWH != null)
                {
                    width = (int)((NumericUpDown)((object[])item.BindControlsWH)[0]).Value;
                    height = (int)((NumericUpDown)((object[])item.BindControlsWH)[1]).Value;
                    if (item.BindData.GetType() == typeof(Viewport))
                    {
                        Viewport viewport = (Viewport)item.BindData;
                        viewport.Width = width;
                        viewport.Height = height;
                    }
                }

                if (item.BindData.GetType() == typeof(string))
                {
                    switch (item.BindData.ToString())
                    {
                        case "ViewPort":
                            data.TalkWin.P_viewW = width;
                            data.TalkWin.P_viewH = height;
                            break;
                    }
                }
                SetChangeLimit();
            }
        }
        #endregion

        //切换完贴图后发生的事情
        void txtBtnName_SetOver(object sender, EventArgs e)
        {
            // returns[0] holds the picked path, stored as a FileName relative to the project.
            data.NameWinS.BackPic = new FileName(Root.EventNewClass.GetUIFrom(txtBtnName.returns[0]), FileClass.GetSubFileName(txtBtnName.returns[0], GlobalTempVar.ProjectPath));
            if (setPic != null)
            {
                setPic.ChangeImgSource(txtBtnName);
                // With the name picture cleared, name centering is turned off.
                if (data.NameWinS.BackPic.name == "")
                    dialogSet.cbNameCenter.IsChecked = false;
            }
            Change();
        }

        void txtBtnTalk_SetOver(object sender, EventArgs e)
        {
            data.TalkWin.BackPic = new FileName(Root.EventNewClass.GetUIFrom(txtBtnTalk.returns[0]), FileClass.GetSubFileName(txtBtnTalk.returns[0], GlobalTempVar.ProjectPath));
            if (setPic != null)
            {
                setPic.ChangeImgSource(txtBtnTalk);
            }
            Change();
        }
        void txtBtnFace_SetOver(object sender, EventArgs e)
        {
            // ShowFace(true) then reloads the frame from this new name and rebuilds both face
            // items.
            data.TalkWin.FacePic = new FileName(Root.EventNewClass.GetUIFrom(txtBtnFace.returns[0]), FileClass.GetSubFileName(txtBtnFace.returns[0], GlobalTempVar.ProjectPath));
            if (setPic != null)
            {
                ShowFace(true);
            }
            Change();
        }
        void txtBtnSelect_SetOver(object sender, EventArgs e)
        {
            // The picker returns the system button index as text, so it is parsed to an integer.
            data.SelectPic = Convert.ToInt32(txtBtnSelect.returns[0]);
            if (setPic != null)
            {
                setPic.ChangeImgSource(txtBtnSelect, GetSystemData().Buttons);
            }
            Change();
        }


        #region 设置弹出对话框控件事件
        private void btnDialogSet_Click(object sender, RoutedEventArgs e)
        {
            // Places DialogSet 74 below the parent's top and centred horizontally. Without a
            // parent window the position is left as it was.
            Window pwin = BrineLin.CommonClass.GetParentObject<Window>(this);
            if (pwin != null)
            {
                dialogSet.Owner = pwin;
                //考虑屏幕高，对话框定位 Top-74/Width-800
                dialogSet.Top = pwin.Top + 74;
                dialogSet.Left = pwin.Left + ((pwin.Width - dialogSet.Width) / 2);
            }
            dialogSet.ShowInTaskbar = false;
            dialogSet.WindowStartupLocation = WindowStartupLocation.Manual;
            dialogSet.click_CancleButton += SetTheCancleDate;
            // The face position fields are editable only in the inner-frame style; otherwise the
            // message label is shown instead.
            if (this.rbIn.IsChecked == true)
            {
                // 可用 脸部在对话框设置
                dialogSet.nudDFaceX.IsEnabled = true;
                dialogSet.nudDFaceY.IsEnabled = true;
                dialogSet.lblMessage.Visibility = Visibility.Collapsed;
            }
            else
            {
                dialogSet.nudDFaceX.IsEnabled = false;
                dialogSet.nudDFaceY.IsEnabled = false;
                dialogSet.lblMessage.Visibility = Visibility.Visible;
            }
            // The snapshot is taken before the window opens, so cancelling restores the state as
            // it was at opening.
            this.tempDataForDialogSet = (TalkMessageData)Root.ProjectClass.DeepCopy(data);
            dialogSet.Show();
        }
        private void SetTheCancleDate()
        {
            if (tempDataForDialogSet != null)
            {
                // Swaps in the snapshot as the live data and rebuilds the preview from it.
                data = tempDataForDialogSet;
                Update(data);
            }
        }
        #endregion 设置按细控件事件

        #region 当前  按钮设置按钮按下事件
        private void BtnButtonSet_Click(object sender, RoutedEventArgs e)
        {
            Window pwin = BrineLin.CommonClass.GetParentObject<Window>(this);
            if (pwin != null)
            {
                buttonSet.Owner = pwin;
                buttonSet.ShowInTaskbar = false;
                buttonSet.WindowStartupLocation = WindowStartupLocation.Manual;
                // Places ButtonSet 100 above the parent's top and centred horizontally.
                buttonSet.Top = pwin.Top - 100;
                buttonSet.Left = pwin.Left + ((pwin.Width - buttonSet.Width) / 2);
            }
            buttonSet.Show();
        }
        #endregion 当前按钮设置按钮按下事件

        #region 被选择模式与设置背景模式互斥
        private void rbIn_Click(object sender, RoutedEventArgs e)
        {
            // Applies the checked style, then reports the change.
            SetFaceStyle();
            Change();
        }
        #endregion 被选择模式与设置背景模式互斥

        #region 预览按钮事件
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            // Passes the current face style so the preview draws the face the same way.
            setPic.PreviewThis(null, true, data.FaceStyle);
        }
        #endregion 预览按钮事件

        private void btnReLocation_Click(object sender, RoutedEventArgs e)
        {
            // Update makes the old copy the live data and takes a fresh copy, so the global talk
            // settings are pointed at the new object.
            Update(beforedata);
            SystemGameWin.systemData.Talk = data;
        }
        /// <summary>
        /// 处理以修改控件时可能存在的问题
        /// </summary>
        private void SetChangeLimit()
        {
            //1.修改对话框内容  卡死在最大值
            dialogSet.nudWDialogX.MaxValue = GlobalTempVar.Pdata.Screen_hash.Width - data.TalkWin.P_viewW;
            dialogSet.nudWDialogX.Value = dialogSet.nudWDialogX.Value > dialogSet.nudWDialogX.MaxValue ? dialogSet.nudWDialogX.MaxValue : dialogSet.nudWDialogX.Value;

            dialogSet.nudWRectW.MaxValue = GlobalTempVar.Pdata.Screen_hash.Width - dialogSet.nudWDialogX.Value;
            dialogSet.nudWRectW.Value = dialogSet.nudWRectW.Value > dialogSet.nudWRectW.MaxValue ? dialogSet.nudWRectW.MaxValue : dialogSet.nudWRectW.Value;

            double imgHeight;
            double imgWidth;
            // The background's size is read from its file; without a picture the defaults are 144
            // high and screen-width wide.
            if (data.TalkWin.BackPic.name != "")
            {
                using (System.Drawing.Image myImage = System.Drawing.Image.FromFile(GlobalTempVar.ProjectPath + "\\Graphics\\UI\\" + data.TalkWin.BackPic.name))
                {
                    imgHeight = myImage.Height;
                    imgWidth = myImage.Width;
                }
            }
            else
            {
                imgHeight = 144;
                imgWidth = GlobalTempVar.Pdata.Screen_hash.Width;
            }

            // With a 144 picture, window Y of 0, a 79 viewport and a 600 screen, text Y may range
            // from -456 to 65.
            dialogSet.nudWDialogY.MaxValue = imgHeight + dialogSet.nudDDialogY.Value - data.TalkWin.P_viewH;
            dialogSet.nudWDialogY.MinValue = imgHeight + dialogSet.nudDDialogY.Value - GlobalTempVar.Pdata.Screen_hash.Height;
            if (dialogSet.nudWDialogY.Value > dialogSet.nudWDialogY.MaxValue)
            {
                dialogSet.nudWDialogY.Value = dialogSet.nudWDialogY.MaxValue;
            }
            else if (dialogSet.nudWDialogY.Value < dialogSet.nudWDialogY.MinValue)
            {
                dialogSet.nudWDialogY.Value = dialogSet.nudWDialogY.MinValue;
            }

            // The text area's height may not pass the bottom of the background below P_y1.
            dialogSet.nudWRectH.MaxValue = imgHeight + dialogSet.nudDDialogY.Value - data.TalkWin.P_y1;
            dialogSet.nudWRectH.Value = dialogSet.nudWRectH.Value > dialogSet.nudWRectH.MaxValue ? dialogSet.nudWRectH.MaxValue : dialogSet.nudWRectH.Value;


            //2.修改对话框位置  
            double trueH = imgHeight + dialogSet.nudDDialogY.Value - dialogSet.nudWDialogY.Value - dialogSet.nudWRectH.Value;
            if (trueH < dialogSet.nudDDialogY.Value)
                dialogSet.nudDDialogY.MinValue = (int)dialogSet.nudDDialogY.Value - (int)trueH;
            else dialogSet.nudDDialogY.MinValue = 0;

            // A text area starting above the window, with a negative Y, lowers the window's
            // maximum Y by that amount; -30 gives 426 with a 600 screen and a 144 picture.
            if (dialogSet.nudWDialogY.Value < 0)
            {
                dialogSet.nudDDialogY.MaxValue = GlobalTempVar.Pdata.Screen_hash.Height - imgHeight + dialogSet.nudWDialogY.Value;
            }
            else
            {
                dialogSet.nudDDialogY.MaxValue = GlobalTempVar.Pdata.Screen_hash.Height - imgHeight;
            }
            if (dialogSet.nudDDialogY.Value > dialogSet.nudDDialogY.MaxValue)
            {
                dialogSet.nudDDialogY.Value = dialogSet.nudDDialogY.MaxValue;
            }
            else if (dialogSet.nudDDialogY.Value < dialogSet.nudDDialogY.MinValue)
            {
                dialogSet.nudDDialogY.Value = dialogSet.nudDDialogY.MinValue;
            }

            double a = dialogSet.nudWDialogX.Value + dialogSet.nudWRectW.Value;
            double b = dialogSet.nudDDialogY.Value + imgWidth;
            // When the larger of a and b exceeds the screen width, the window's maximum X is 0;
            // otherwise it is the screen width minus that larger value.
            if (Math.Max(a, b) > GlobalTempVar.Pdata.Screen_hash.Width)
            {
                dialogSet.nudDDialogX.MaxValue = 0;
            }
            else
                dialogSet.nudDDialogX.MaxValue = GlobalTempVar.Pdata.Screen_hash.Width - Math.Max(a, b);
        }
    }
}

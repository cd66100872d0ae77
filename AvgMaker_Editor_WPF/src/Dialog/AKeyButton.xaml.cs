/*
 * Offers two batch operations on a project's button and UI images, chosen by the flag passed to
 * the constructor. In clear mode, checkIsDel lists every file in the project's Graphics\Button and
 * Graphics\UI folders and strikes off each one that project data still names, then a background
 * thread deletes what is left. In optimize mode, check confirms that some button image still has
 * the full screen size, then a background thread crops each button's two images to the rectangle
 * that holds their content and adds the crop offset to every stored position that refers to that
 * button. Both workers report through setBar, which moves to the UI thread and closes the dialog
 * after the last item. The clip fields are shared scratch: getXYWH writes them and the crop code
 * and changeData read them straight afterwards.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading;
using MELSAREL.MessageBox;
using RENVALOR;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using AvgMaker_Editor_WPF.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// AKeyButton.xaml 的交互逻辑
    /// </summary>
    public partial class AKeyButton : BaseWindow
    {
        /// <summary>
        /// Created in btn_Sure_Click with starWorkDel or starWork depending on the mode, and
        /// started as a background thread so it does not keep the process alive when the editor
        /// exits.
        /// </summary>
        private Thread thread;          //删除/优化所有按钮的线程
        /// <summary>
        /// Fixed for the dialog's lifetime; it picks the captions, the worker, the progress total
        /// in getV and the last index that addBar waits for.
        /// </summary>
        private bool OneButton;         //是否为单个按钮优化
        /// <summary>
        /// Built by checkIsDel and then read by starWorkDel, getV and addBar in clear mode; after
        /// checkIsDel it holds only files that no project data references.
        /// </summary>
        private System.Collections.Generic.List<string> imageList;              //记录存在过得图片
        /// <summary>
        /// Written only by getXYWH and read by the crop code and changeData right afterwards, so
        /// each getXYWH call overwrites the rectangle of the one before.
        /// </summary>
        private int clipX;
        private int clipW;
        private int clipY;
        private int clipH;      //记录图片裁剪的位置和大小

        /// <summary>
        /// True opens the dialog in optimize mode, false in clear mode.
        /// </summary>
        public AKeyButton(bool oneButonorNot)
        {
            OneButton = oneButonorNot;
            InitializeComponent();
           
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 加载UI
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the captions differ per mode; in clear mode txb_Showtext keeps whatever text
            // the XAML gives it.
            if (OneButton)
            {
                LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("MENU_YOUHUAANNIU");
                btn_Sure.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUHUA");
                txb_Showtext.Text = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_YIJIANYOUHUAANNIU");
                
            }
            else
            {
                LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_YIJIANQINGCHUDUOYUANNIUUI");
                btn_Sure.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_QINGCHU");
                
            }
            btn_Close.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_GUANBI");
        }

        /// <summary>
        /// 查看是否有需要删除的图片
        /// </summary>
        /// <returns></returns>
        private bool checkIsDel()
        {
            // Every call starts a fresh list, so pressing the button again rescans the folders.
            // The list begins with every file of both folders, each removePic call below strikes
            // off one referenced file, and whatever remains is what the clear worker will delete.
            imageList = new System.Collections.Generic.List<string>();
            foreach (string f1 in Directory.GetFiles(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button"))
            {
                imageList.Add(f1);
            }
            foreach (string f1 in Directory.GetFiles(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\UI"))
            {
                imageList.Add(f1);
            }
            // Both state images of every system button are kept.
            for (int i = 0; i < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count; i++)
            {
                removePic("Button", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].MoveImage.name);
                removePic("Button", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].NoneImage.name);
            }
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Title.LogoPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.GameMenu.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Talk.NameWinS.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Talk.TalkWin.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Talk.TalkWin.FacePic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.BackPlay.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.CG.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.BGM.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Sldata.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.BackPic.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.BarMove.name);
            removePic("UI", MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.BarNone.name);
            //商城
            if (GlobalTempVar.Pdata.IsMallNew)
            {
                if (GlobalTempVar.GameMallNew != null)
                {
                    removePic("UI", GlobalTempVar.GameMallNew.MallBack.name);
                    removePic("UI", GlobalTempVar.GameMallNew.DecorateBack.name);
                    removePic("UI", GlobalTempVar.GameMallNew.FlowerPic.name);
                    removePic("UI", GlobalTempVar.GameMallNew.GoodAreaBack.name);
                    removePic("UI", GlobalTempVar.GameMallNew.GoodDetailPage.DetailGraph.name);
                    removePic("UI", GlobalTempVar.GameMallNew.GoodDetailPage.PreviewBackGraph.name);
                    // Optional images are kept only while the feature that shows them is switched
                    // on; when it is off, their files count as unused.
                    if (GlobalTempVar.GameMallNew.IsUseOaf)
                    {
                        removePic("UI", GlobalTempVar.GameMallNew.OafDetailInfo.FaultTolerantGraph.name);
                    }
                    if (GlobalTempVar.GameMallNew.GoodDetailPage.IsUseImageIndex)
                    {
                        removePic("UI", GlobalTempVar.GameMallNew.GoodDetailPage.IndexImage.name);
                    }
                    if (GlobalTempVar.GameMallNew.GoodList != null && GlobalTempVar.GameMallNew.GoodList.Count > 0)
                    {
                        for (int i = 0; i < GlobalTempVar.GameMallNew.GoodList.Count; i++)
                        {
                            removePic("UI", GlobalTempVar.GameMallNew.GoodList[i].BoughtBtn.name);
                            removePic("UI", GlobalTempVar.GameMallNew.GoodList[i].GoodBack.name);
                            removePic("UI", GlobalTempVar.GameMallNew.GoodList[i].NoUpPic.name);
                            removePic("UI", GlobalTempVar.GameMallNew.GoodList[i].Preview.name);
                            removePic("UI", GlobalTempVar.GameMallNew.GoodList[i].PreviewBack.name);
                        }
                    }
                }

            }
            else
            {
                removePic("UI", GlobalTempVar.GameMall.MallBack.name);
                removePic("UI", GlobalTempVar.GameMall.BuyFail.name);
                removePic("UI", GlobalTempVar.GameMall.BuySuccess.name);
                removePic("UI", GlobalTempVar.GameMall.BuyTips.name);
                removePic("UI", GlobalTempVar.GameMall.Flower.name);
                foreach (MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass.GoodsDetailModel modle in GlobalTempVar.GameMall.GoodsList)
                {
                    removePic("UI", modle.GoodsBackPic.name);
                    removePic("UI", modle.BeBuyButton.name);
                    removePic("UI", modle.GoodsBottom.name);
                    removePic("UI", modle.GoodsPic.name);
                    removePic("UI", modle.NoUpPic.name);
                }
            }
            // Event images are gathered from two sources: the node list of the story tree control
            // and the saved story tree in Pdata.
            foreach (MELSAREL.AvgMaker.DataStructure.MapNode map in AvgMaker_Editor_WPF.UserControls.StoryTreeControl.GetAllMapNodeList())
            {
                if (map.BaseList != null)
                {
                    foreach (MELSAREL.AvgMaker.DataStructure.EventBase eventbase in map.BaseList)
                    {
                        // Text events keep their background image and events with code 221 keep
                        // their border image; both are looked up in the UI folder.
                        if (eventbase.Code == MELSAREL.AvgMaker.DataStructure.EventID.Text)
                        {
                            MELSAREL.AvgMaker.DataStructure.EventClass.EventText EText = eventbase as MELSAREL.AvgMaker.DataStructure.EventClass.EventText;
                            removePic("UI", EText.ExtraParam.BkgImagePath);
                        }
                        if ((int)eventbase.Code == 221)
                        {
                            MELSAREL.AvgMaker.DataStructure.EventClass.EventSendAirBubble air = eventbase as MELSAREL.AvgMaker.DataStructure.EventClass.EventSendAirBubble;
                            removePic("UI", air.BorderPath);
                        }
                    }
                }
            }

            foreach(MELSAREL.AvgMaker.DataStructure.CydeZa.MapInfo map in MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Story_tree.List)
            {
                foreach(MELSAREL.AvgMaker.DataStructure.EventBase eb in map.List)
                {
                    // Events with code 1011 keep the UI image named in parameter 10, but only when
                    // parameter 9 is "1".
                    if(eb != null)
                    {
                        if((int)eb.Code == 1011)
                        {
                            if (eb.Parameter[9] == "1")
                            {
                                removePic("UI", eb.Parameter[10]);
                            }
                        }
                    }
                }
            }
            // True when at least one file is left to delete; otherwise btn_Sure_Click shows a
            // notice and closes the dialog.
            return imageList.Count > 0;
        }


        /// <summary>
        /// Rebuilds the full path the same way the folder scan produced it and removes the first
        /// entry that matches it ignoring case. Null or empty names keep nothing. A name that
        /// matches no file, or whose file was already struck off by an earlier reference, changes
        /// nothing, so an image shared by several settings is handled once. Example: type "UI" and
        /// name "a.png" match the entry Project_path\Graphics\UI\A.PNG.
        /// </summary>
        private void removePic(string type, string name)
        {
            if (name == null || name == "")
                return;
            string path = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\" + type + "\\" + name;
            for (int i = 0; i < imageList.Count; i++)
            {
                if (imageList[i].ToLower() == path.ToLower())
                {
                    imageList.RemoveAt(i);

                    return;
                }

            }

        }


        /// <summary>
        /// 确定？
        /// </summary>
        private void btn_Sure_Click(object sender, RoutedEventArgs e)
        {
            // Clear mode scans here on the UI thread before asking for confirmation, and the
            // resulting imageList is exactly what starWorkDel will delete.
            if (!OneButton)
            {
                if (!checkIsDel())
                {
                    // Nothing to delete: an info box is shown and the dialog closes without
                    // starting a thread.
                    MELSARELMessageBox.Show(
                        MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                        MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                        MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_BUYONGJINXINGQINGCHU"),
                        1, 3, false, "", "", "");
                    this.Close();
                    return;
                }

                // The confirmation result is read through Value; when it is false the dialog stays
                // open and no work starts.
                if (!MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_JIANGDUIDUOYUANNIUUIQINGCHU"),
                    1, 2, false, "", "", "").Value)
                    return;
                thread = new Thread(starWorkDel);
            }
            else
            {

                // Optimize mode only asks whether at least one button still has a screen-sized
                // image; the actual cropping decisions are made per button in clipBtnImage.
                if (!check())
                {
                    MELSARELMessageBox.Show(
                       MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                       MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                       MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_BUYONGYOUHUA"),
                       1, 3, false, "", "", "");
                    this.Close();
                    return;
                }

                if (!MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                    MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_SHIFOYIJIANYOUHUASUCAI"),
                    1, 2, false, "", "", "").Value)
                    return; thread = new Thread(starWork);
                // The scenes changed since the last save are written into the project first: the run
                // moves the buttons of the project's events.
                TempVar.MainForm.storyControl.SaveMapNode();
            }

            // Progress controls stay hidden until a run starts; the worker closes the dialog
            // itself through addBar when it reports the last index.
            thread.IsBackground = true;
            thread.Start();
            pro_bar.Visibility = Visibility.Visible;
            txb_ing.Visibility = Visibility.Visible;
           
        }
        /// <summary>
        /// 开始一键优化
        /// </summary>
        private void starWork()
        {
            // Buttons are handled in list order and progress is reported after each one, whether
            // or not clipBtnImage changed anything, so addBar always sees the last index and
            // finishes.
            for (int i = 0; i < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count; i++)
            {
                clipBtnImage(i);
                setBar(getV(i), i);

            }
        }

        /// <summary>
        /// 裁剪按钮图片
        /// </summary>
        private void clipBtnImage(int index)
        {
            // Crops the button's two images in place, then carries the same change over to other
            // buttons that name either of the same files.
            Bitmap bitmap1 = null;
            Bitmap bitmap2 = null;
            MELSAREL.AvgMaker.DataStructure.AvgButton btn = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[index];
            if (btn == null)
                return;
            string path1 = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + btn.MoveImage.name;

            string path2 = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + btn.NoneImage.name;
            // Both files must exist; otherwise the bitmaps stay null and the method returns below
            // without touching anything.
            if (File.Exists(path1) && File.Exists(path2))
            {
                bitmap1 = BrineLin.ImageClass.LoadImage(path1) as Bitmap;
                bitmap2 = BrineLin.ImageClass.LoadImage(path2) as Bitmap;
            }
            if (bitmap1 == null || bitmap2 == null)
            {
                return;
            }
            // Only images exactly the size of the screen are cropped. An image already cropped
            // smaller than the screen fails these checks, so a button handled once, either here or
            // as a sharer below, is skipped on later passes.
            if (bitmap1.Width != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
            {
                return;
            }
            if (bitmap1.Height != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
            {
                return;
            }
            if (bitmap2.Width != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
            {
                return;
            }
            if (bitmap2.Height != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
            {
                return;
            }
            // The rectangle is the union of both images' content, so both states are cut to the
            // same box and stay aligned at one button position.
            getXYWH(bitmap1, bitmap2);          //得到X,Width裁剪坐标和大小
            Bitmap clipbitmap1 = new Bitmap(clipW, clipH, bitmap1.PixelFormat);
            Bitmap clipbitmap2 = new Bitmap(clipW, clipH, bitmap2.PixelFormat);
            System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(clipbitmap1);
            System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(clipbitmap2);
            g1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // Drawing the whole screen-sized image at minus the clip offset moves the rectangle's
            // top-left corner to 0,0, and everything outside clipW by clipH falls off the new
            // bitmap. Example: clip 90,50 with size 220 by 75 copies screen pixels 90 to 309
            // across and 50 to 124 down.
            g1.DrawImage(bitmap1, -clipX, -clipY, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
            g2.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g2.DrawImage(bitmap2, -clipX, -clipY, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
            // The cropped PNG replaces the original file at the same path, so every setting that
            // names this file now gets the smaller image.
            AvgMaker_Editor_WPF.Root.BitmapFontClass.SaveImagePng(clipbitmap1, path1);
            AvgMaker_Editor_WPF.Root.BitmapFontClass.SaveImagePng(clipbitmap2, path2);
            clipbitmap1.Dispose();
            clipbitmap2.Dispose();
            // Must run while clipX and clipY still hold this button's rectangle; it moves the
            // button and every reference to it by that offset.
            changeData(index);
            //檢查其他圖片，如果包含btn現在正在改變的圖片，就一並優化
            for (int i = 0; i < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count; i++)
            {
                // Other buttons that name the same files must be moved too, because their images
                // have just been replaced on disk.
                if (i != index)
                {
                    string tmppath = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].MoveImage.name;
                    // Paths are compared after FileClass.GetSubFileName reduces each of them
                    // against the project path.
                    if (FileClass.GetSubFileName(tmppath, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath) == FileClass.GetSubFileName(path1, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath))
                    {
                        //找到相應的圖片
                        tmppath = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].NoneImage.name;
                        // Both images are shared: the files were already cropped above, so only
                        // the rectangle is recomputed from the in-memory originals and the button
                        // is moved; continue skips the check on its normal image.
                        if (FileClass.GetSubFileName(tmppath, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath) == FileClass.GetSubFileName(path2, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath))
                        {
                            getXYWH(bitmap1, bitmap2);
                            changeData(i);
                            continue;
                        }
                        //加載第二張圖片
                        Bitmap bitmap = BrineLin.ImageClass.LoadImage(tmppath) as Bitmap;
                        if (bitmap != null)
                        {
                            if (bitmap.Width == MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
                            {
                                if (bitmap.Height == MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                                {
                                    getXYWH(bitmap1, bitmap);          //得到X,Width裁剪坐标和大小
                                    Bitmap clip = new Bitmap(clipW, clipH, bitmap.PixelFormat);
                                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(clip);
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                    g.DrawImage(bitmap, -clipX, -clipY, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
                                    bitmap.Dispose();
                                    AvgMaker_Editor_WPF.Root.BitmapFontClass.SaveImagePng(clip, tmppath);
                                    clip.Dispose();
                                    changeData(i);
                                }
                            }
                        }

                    }
                    // Second case: the button's second image is the shared one, so its first image
                    // is cropped against the original of that shared image.
                    tmppath = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].NoneImage.name;
                    if (FileClass.GetSubFileName(tmppath, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath) == FileClass.GetSubFileName(path2, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath))
                    {
                        //找到相應的圖片
                        tmppath = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].MoveImage.name;
                        //加載第二張圖片
                        Bitmap bitmap = BrineLin.ImageClass.LoadImage(tmppath) as Bitmap;
                        if (bitmap != null)
                        {
                            if (bitmap.Width == MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
                            {
                                if (bitmap.Height == MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                                {
                                    clipX = clipW = clipY = clipH = 0;
                                    getXYWH(bitmap2, bitmap);          //得到X,Width裁剪坐标和大小
                                    Bitmap clip = new Bitmap(clipW, clipH, bitmap.PixelFormat);
                                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(clip);
                                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                    g.DrawImage(bitmap, -clipX, -clipY, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width, MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height);
                                    bitmap.Dispose();
                                    AvgMaker_Editor_WPF.Root.BitmapFontClass.SaveImagePng(clip, tmppath);
                                    clip.Dispose();
                                    changeData(i);
                                }
                            }
                        }

                    }
                }
            }
            // The originals stay in memory until here because the sharing checks above still
            // measure them after the files were overwritten.
            bitmap1.Dispose();
            bitmap2.Dispose();
        }

        //所有使用了该按钮的控件内存储的按钮位置，均需更改
        private void changeData(int index)
        {
            // An index of -1 skips all position changes and leaves only the unsaved mark.
            if (index != -1)
            {
                // The button's own position is set to the crop offset, not added to, while every
                // reference below adds the offset to its stored position. Example: clip 90,50 sets
                // the button to 90,50 and moves a title reference stored at 10,20 to 100,70.
                MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].X = clipX;
                MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].Y = clipY;
                // Each menu holds either an array or a single reference; for an array, changeXY
                // moves only the first matching entry.
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Title.ButtonsEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.GameMenu.ButtonsEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Talk.TalkWin.ButtonsEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.BackPlay.CloseEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.CG.CloseButtonEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.BGM.CloseButtonEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Sldata.CloseButtonEx, index);

                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.WinScreenEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.FullScreenEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.AutoText_offEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.AutoText_onEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.TitleEx, index);
                changeXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.CloseEx, index);
                // Events of every saved map are scanned for stored positions of this button.
                for (int ii = 0; ii < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Story_tree.List.Count; ii++)
                {
                    changeEventXY(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Story_tree.List[ii].List, index);
                }
                for (int i = 0; i < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.CUIList.Count; i++)
                {
                    MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData custom = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.CUIList[i];
                    for (int ii = 0; ii < custom.ControlList.Count; ii++)
                    {
                        // Custom UI controls move only when they are buttons with a fixed index
                        // equal to this one; controls whose button comes from a variable are left
                        // alone.
                        if (custom.ControlList[ii].Type == MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIItem.controlType.Button)
                        {
                            if (!custom.ControlList[ii].IsUserVar && custom.ControlList[ii].Index == index)
                            {
                                custom.ControlList[ii].X += clipX;
                                custom.ControlList[ii].Y += clipY;
                            }
                        }
                    }
                }
            }

            // Runs even when index is -1, marking the project as unsaved.
            ProjectClass.SetUnSaveText();
        }

        /// <summary>
        /// 修改X+=图片偏移量
        /// </summary>
        /// <param name="agvList"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool changeXY(MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.AvgButtonIndex[] agvList, int index)
        {
            // Scans in order and shifts only the first entry whose Index matches, returning
            // whether one was found; the callers ignore the result.
            for (int i = 0; i < agvList.Length; i++)
            {
                MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.AvgButtonIndex agvBtn = agvList[i];
                if (agvBtn.Index == index)
                {
                    agvBtn.X = agvBtn.X + clipX;
                    agvBtn.Y = agvBtn.Y + clipY;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 修改X+=图片偏移量
        /// </summary>
        /// <param name="btnEx"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool changeXY(MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.AvgButtonIndex btnEx, int index)
        {
            // Same shift for a single reference; true when its Index matches.
            if (btnEx.Index == index)
            {
                btnEx.X = btnEx.X + clipX;
                btnEx.Y = btnEx.Y + clipY;
                return true;
            }
            return false;
        }

        private void changeEventXY(System.Collections.Generic.List<MELSAREL.AvgMaker.DataStructure.EventBase> list, int index)
        {
            // Only events with code 204 are changed. Each of their parameters is read as
            // "index,x,y"; when the first field equals this button's index, the offset is added
            // and the parameter is rewritten in that form. Example: index 3 with clip 120,40 turns
            // "3,10,5" into "3,130,45".
            for (int i = 0; i < list.Count; i++)
            {
                if ((int)list[i].Code == 204)
                {
                    for (int ii = 0; ii < list[i].Parameter.Length; ii++)
                    {
                        string[] tmpstr = list[i].Parameter[ii].Split(',');
                        if (tmpstr != null)
                        {
                            if (tmpstr[0] == index.ToString())
                            {
                                // Fields after the third are not written back, and an x or y that
                                // is not an integer makes Convert.ToInt32 throw.
                                int x = Convert.ToInt32(tmpstr[1]);
                                int y = Convert.ToInt32(tmpstr[2]);
                                x += clipX;
                                y += clipY;
                                list[i].Parameter[ii] = index.ToString() + "," + x.ToString() + "," + y.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// clipX---------最左侧
        /// clipW---------裁剪宽度
        /// clipY---------上侧
        /// clipH---------裁剪高度
        /// </summary>
        /// <param name="bitmap1"></param>
        /// <param name="bitmap2"></param>
        private void getXYWH(Bitmap bitmap1, Bitmap bitmap2)
        {
            clipX = clipW = clipY = clipH = 0;
            // Each image is measured on all four sides by the ImageClass helpers; the results are
            // used as pixel coordinates, with width taken as right minus left and height as bottom
            // minus top.
            int bitmap1LeftX = BrineLin.ImageClass.getLeftFirstX(bitmap1, 720);
            int bitmap1RightX = BrineLin.ImageClass.getRightFirstX(bitmap1, 720);
            int bitmap1TopY = BrineLin.ImageClass.getTopFirstY(bitmap1);
            int bitmap1BottomY = BrineLin.ImageClass.getBottomFirstY(bitmap1);
            int bitmap2LeftX = BrineLin.ImageClass.getLeftFirstX(bitmap2, 720);
            int bitmap2RightX = BrineLin.ImageClass.getRightFirstX(bitmap2, 720);
            int bitmap2TopY = BrineLin.ImageClass.getTopFirstY(bitmap2);
            int bitmap2BottomY = BrineLin.ImageClass.getBottomFirstY(bitmap2);
            // The rectangle covers the content of both images.
            bitmap1LeftX = Math.Min(bitmap1LeftX, bitmap2LeftX);
            bitmap1RightX = Math.Max(bitmap1RightX, bitmap2RightX);
            bitmap1TopY = Math.Min(bitmap1TopY, bitmap2TopY);
            bitmap1BottomY = Math.Max(bitmap1BottomY, bitmap2BottomY);

            // Example: image one spans x 100 to 300 and y 50 to 120, image two spans x 90 to 310
            // and y 55 to 125; the result is clipX 90, clipW 220, clipY 50, clipH 75.
            clipX = bitmap1LeftX;
            clipW = bitmap1RightX - bitmap1LeftX;
            clipY = bitmap1TopY;
            clipH = bitmap1BottomY - bitmap1TopY;
        }

        private void starWorkDel()
        {
            // Deletes in list order and reports after every file, so the last index always reaches
            // addBar and closes the dialog.
            for (int i = 0; i < imageList.Count; i++)
            {
                delFile(i);
                setBar(getV(i), i);
            }
        }
        /// <summary>
        /// 获取进度条值(WorkIndex/总数)*100
        /// </summary>
        /// <param name="WorkIndex"></param>
        /// <returns></returns>
        private int getV(int WorkIndex)
        {
            // The total is the button count in optimize mode and the file count in clear mode; the
            // float keeps the division fractional. Example: 10 items give 0, 10, up to 90 for
            // indices 0 to 9, since each item reports its own index after it is done.
            float v = OneButton ? MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count : imageList.Count;
            return (int)(WorkIndex / v * 100);
        }
        private void panelDel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }
        /// <summary>
        /// 设置进度条
        /// </summary>
        /// <param name="value"></param>
        /// <param name="index"></param>
        public void setBar(int value, int index)
        {
            // Called from the worker thread; addBar does the switch to the UI thread.
            addBar(value, index);
        }



        private delegate void Flush(int v, int index);

        /// <summary>
        /// 进度条滚动
        /// </summary>
        /// <param name="value"></param>
        public void addBar(int value, int index)
        {
            // Computed on the worker thread before the call over to the UI thread.
            string keyStr = OneButton ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUHUA") : MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_QINGCHU");
            // Dispatcher.Invoke runs the block on the UI thread and makes the worker wait until it
            // returns, so updates arrive in order and the completion box is shown before the
            // worker moves on.
            this.Dispatcher.Invoke(delegate ()
            {
                // Even indices show a longer ellipsis than odd ones, so the text visibly changes
                // with each item.
                txb_ing.Text = index % 2 == 0 ? MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_ZHENGZAI") + keyStr + "……" : MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_ZHENGZAI") + keyStr + "…";
                pro_bar.Value = value;
                //当index为最后一项时，代表全部处理完毕，要有完成提示
                int v = OneButton ? MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count - 1 : imageList.Count - 1;
                // Completion is detected by index alone, so the worker must report every index in
                // order up to the last one.
                if (index == v)
                {

                    // Optimize mode changed positions in project data, so the project is saved
                    // here; clear mode only deleted files and saves nothing.
                    if (OneButton)
                    {
                        ProjectClass.SetUnSaveText();
                        ProjectClass.SaveProject();
                    }
                    MELSARELMessageBox.Show(
                        MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                        keyStr + MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                        MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_WANCHENG"),
                        1, 3, false, "", "", "");

                    this.Close();
                }
            });
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="index"></param>
        private void delFile(int index)
        {
            // Any failure while deleting a file is swallowed, so the loop still reports progress
            // for every index and the dialog still closes.
            try
            {
                FileClass.DelFile(imageList[index]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 检查图片是否合格，符合就继续
        /// </summary>
        /// <returns></returns>
        private bool check()
        {
            // Returns true at the first button where at least one of its two images has exactly
            // the screen size; buttons with missing files, or with both images of other sizes, are
            // skipped. Example: with a 1920 by 1080 screen, a first image of that size paired with
            // a 200 by 80 second image passes.
            Bitmap bitmap1 = null;
            Bitmap bitmap2 = null;
            for (int i = 0; i < MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count; i++)
            {
                string path1 = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].MoveImage.name;

                string path2 = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.System.Buttons[i].NoneImage.name;
                if (File.Exists(path1) && File.Exists(path2))
                {
                    bitmap1 = System.Drawing.Image.FromFile(path1) as Bitmap;
                    bitmap2 = System.Drawing.Image.FromFile(path2) as Bitmap;
                }
                if (bitmap1 == null || bitmap2 == null)
                {
                    continue;
                }
                // The nesting means a screen-sized first image passes on its own, while a smaller
                // first image passes only when the second one is screen-sized.
                if (bitmap1.Width != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width || bitmap1.Height != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                {
                    if (bitmap2.Width != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width)
                    {
                        continue;
                    }
                    if (bitmap2.Height != MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                    {
                        continue;
                    }
                }
                bitmap1.Dispose();
                bitmap2.Dispose();
                return true;
            }
            return false;
        }
    }
}

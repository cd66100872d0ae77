/*
 * Imports a set of picture files as the frames of one action in an animation list, using one of
 * three preset styles chosen by a button. Button_Click stores the style in frame. OpenFileDialog
 * copies the chosen images into the project's Graphics\Oafs\<animation name> folder and collects
 * the copied paths. OAFImport turns those paths into FrameNew entries through GetFrameNew and
 * writes them to the chosen action. A modal OafShowActiveWindow then previews the result; while it
 * is open it can call back to rebuild the frames with a new per-picture count, or to confirm a
 * name. Confirming names the action, raises SetOAFDDelegateName with the whole list and closes
 * this window.
 */
using AvgMaker_Editor_WPF.Animation.OafImport;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfAnimatedGif;
using static MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew;
using BrineLin;
using AvgMaker_Editor_WPF.Animation;
using RENVALOR;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.Animation.OafImport
{
    /// <summary>
    /// OafImportStyleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OafImportStyleWindow
    {

        /// <summary>
        /// Signature of the confirmation event: the edited animation list and the name entered in
        /// the preview.
        /// </summary>
        public delegate void SetOAFDelegate(List<MELSARELAnimationFormatNew> oaf, string NodeName);
        public event SetOAFDelegate SetOAFDDelegateName;
        /// <summary>
        /// Index into OAFS of the animation, and (next field) index into its Actions of the action
        /// whose frames get replaced.
        /// </summary>
        private int currentOAFIndex = 0;//当前动态图索引
        private int currentActionIndex = 0;//当前事件索引
        /// <summary>
        /// Holds the list reference passed to the constructor, so frames and names written here
        /// change the caller's objects.
        /// </summary>
        public List<MELSARELAnimationFormatNew> OAFS = new List<MELSARELAnimationFormatNew>();//动态图
        /// <summary>
        /// Copied file paths of the current import. OAFImport receives this same list, and the
        /// rebuild callback reads it again while the preview is open. It is cleared after the
        /// preview closes.
        /// </summary>
        private List<string> addPicPaths = new List<string>();//图片路径
        /// <summary>
        /// Import style set by Button_Click. Styles 1 and 2 give eight frames per picture plus
        /// twenty closing frames of the first picture. Style 3 gives five frames per picture, or
        /// the preview's count. 0 means no style yet.
        /// </summary>
        private int frame = 0;//参考值
        /// <summary>
        /// Frames built by the latest import or rebuild; this list is assigned to the action
        /// itself.
        /// </summary>
        private List<FrameNew> mOaf2Frames;

        /// <summary>
        /// Preview window of the latest import, kept so the rebuild callback can refresh it.
        /// </summary>
        OafShowActiveWindow oafShowActive;
        /// <summary>
        /// Animation controller of the sample image under the mouse; MouseLeave pauses whichever
        /// one MouseMove picked last.
        /// </summary>
        ImageAnimationController controller;

        /// <summary>
        /// 动态图片一键导入
        /// </summary>
        /// <param name="OAFIndex"></param>
        /// <param name="ActionIndex"></param>
        public OafImportStyleWindow(int OAFIndex, int ActionIndex, List<MELSARELAnimationFormatNew> oRGAnimationFormats, OAFBindItem oAFBindItem)
        {
            currentOAFIndex = OAFIndex;
            currentActionIndex = ActionIndex;
            OAFS = oRGAnimationFormats;
            addPicPaths = new List<string>();
            _oAFBindItem = oAFBindItem;

            InitializeComponent();
        }

        #region 窗口事件
        /// <summary>
        /// 窗口加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "编辑动态图片-一键导入";
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 鼠标移动到示例图上时播放动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image1_MouseMove(object sender, MouseEventArgs e)
        {
            // Sample images are told apart by their Tag strings "1" to "3"; any other tag keeps
            // the controller picked earlier.
            string tag = (sender as Image).Tag as string;
            switch (tag)
            {
                case "1":
                    controller = ImageBehavior.GetAnimationController(image1);
                    break;
                case "2":
                    controller = ImageBehavior.GetAnimationController(image2);
                    break;
                case "3":
                    controller = ImageBehavior.GetAnimationController(image3);
                    break;
                default:
                    break;
            }
            controller.Play(); // Starts the animation
        }
        /// <summary>
        /// 鼠标离开示例图时暂停动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image1_MouseLeave(object sender, MouseEventArgs e)
        {
            controller.Pause();
        }
        #endregion


        private void gif1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// 打开资源
        /// </summary>
        private void OpenFileDialog()
        {
            // No style chosen yet, so there is nothing to import.
            if (frame == 0)
            {
                return;
            }
            // Starts each import from an empty list, dropping paths left by an earlier dialog that
            // stopped early.
            addPicPaths.Clear();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "请选择文件";
            dialog.Filter = "图片文件(*.jpg,*.png,*.bmp)|*.jpg;*.png;*.bmp";
            dialog.Multiselect = true;

            //打开时的初始路径
            string strResStartPath = GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + OAFS[currentOAFIndex].Oaf2Name;
            string strFullPath = System.IO.Path.GetFullPath(strResStartPath);
            // The target folder is created when missing so the dialog can open in it; the second
            // check sets the start folder only if it now exists.
            if (Directory.Exists(strResStartPath) == false)
            {
                RENVALOR.FileClass.BuildDir(strResStartPath);
            }
            if (Directory.Exists(strResStartPath))
            {
                dialog.InitialDirectory = strFullPath;
            }
            bool? result = dialog.ShowDialog();
            if (result == true && dialog.FileName != null)
            {
                foreach (string url in dialog.FileNames)
                {
                    // A selected file that no longer exists shows a warning and stops the whole
                    // import; files already copied stay in the folder but nothing is imported.
                    if (!File.Exists(url))
                    {
                        MELSAREL.MessageBox.MELSARELMessageBox.Show(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("OAF_QINGXUANZHEMOREN"), MELSARELMessageBoxIcon.Warning, MELSARELMessageBoxButtons.OK);

                        return;
                    }
                    // The copy target keeps the file name inside the animation's folder. A file
                    // already there with that name is not overwritten and is used as it is, so
                    // picking images from that folder copies nothing.
                    string prefilename = strFullPath + "\\" + System.IO.Path.GetFileName(url);

                    if (!File.Exists(prefilename))
                    {
                        System.IO.File.Copy(url, prefilename);
                    }

                    addPicPaths.Add(prefilename);
                }
            }
            else
            {
                addPicPaths.Clear();
            }

            // Cancelling the dialog leaves the list empty and skips the import.
            if (addPicPaths.Count > 0)
            {
                OAFImport(addPicPaths);
            }
        }
        private void OAFImport(List<string> paths)
        {
            // Frame count per picture handed to the preview: 3, 2 or 5 by style, and 0 if paths is
            // empty.
            int frames = 0;
            mOaf2Frames = new List<FrameNew>();
            for (int i = 0; i < paths.Count; i++)
            {
                string url = paths[i];
                // A missing file stops before the action is touched, so its old frames stay.
                if (!File.Exists(url))
                {
                    return;
                }

                // Example for styles 1 and 2 with three pictures: 3 × 8 = 24 frames, then 20
                // frames of the first picture after the last one, 44 in all. Style 3 with three
                // pictures gives 3 × 5 = 15.
                if (frame == 1)
                {
                    frames = 3;
                    for (int j = 0; j < 8; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }

                    if (paths.Count - 1 == i)
                    {
                        for (int k = 0; k < 20; k++)
                        {
                            mOaf2Frames.Add(GetFrameNew(paths[0]));
                        }
                    }
                }
                else if (frame == 2)
                {
                    frames = 2;
                    for (int j = 0; j < 8; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }

                    if (paths.Count - 1 == i)
                    {
                        for (int k = 0; k < 20; k++)
                        {
                            mOaf2Frames.Add(GetFrameNew(paths[0]));
                        }
                    }
                }
                else if (frame == 3)
                {
                    frames = 5;
                    for (int j = 0; j < 5; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }
                }
            }

            //动态图
            OAFS[currentOAFIndex].Actions[currentActionIndex].Oaf2Frames = mOaf2Frames;
            // The preview receives a list holding just the edited action.
            List<MELSARELAnimationFormatNew.ActionNew> actionNews = new List<MELSARELAnimationFormatNew.ActionNew>();
            actionNews.Add(OAFS[currentOAFIndex].Actions[currentActionIndex]);

            oafShowActive = new OafShowActiveWindow(actionNews,frames,_oAFBindItem, paths);
            // Both handlers are attached before ShowDialog because the preview calls them while it
            // is modal.
            oafShowActive.GreetingDelegateName += OafShowActive_GreetingDelegateName;
            oafShowActive.SettingFrameDelegate += OafShowActive_SettingFrameDelegate;
            oafShowActive.ShowDialog();
            // Runs after the preview closes; until then addPicPaths still holds the paths the
            // rebuild handler reads.
            addPicPaths.Clear();

        }
        /// <summary>
        /// 加载frame
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private FrameNew GetFrameNew(string path)
        {
            // Builds a one-picture frame from an image file; returns null if the bitmap can't be
            // loaded or any exception occurs.
            try
            {
                BitmapImage bitmap = ImageClass.LoadBitmapSource(path);

                if (bitmap == null)
                {
                    return null;
                }

                // Offsets of minus half the size center the picture on the origin: a 640 × 480
                // image gets X -320 and Y -240.
                int MaterialBgX = -bitmap.PixelWidth / 2;
                int MaterialBgY = -bitmap.PixelHeight / 2;

                // Arguments follow the order SetTween uses. They are: the path passed through
                // FileClass.GetFilePath with the project path, layer 0, X, Y, width, height, zooms
                // 100 and 100, opacity 255, rotation 0, mirror type 0, then "0" and two empty
                // strings.
                FramePicNew fang = new FramePicNew(
                            FileClass.GetFilePath(path, GlobalTempVar.ProjectPath),
                                            0,
                                            MaterialBgX,
                                            MaterialBgY,
                                            bitmap.PixelWidth,
                                            bitmap.PixelHeight,
                                            100,
                                            100,
                                            255,
                                            0,
                                            0,
                                            "0",
                                            "",
                                            "");


                return new FrameNew(new System.Collections.Generic.List<FramePicNew>() { fang });
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 按设置的帧数重新生成动态图
        /// </summary>
        /// <param name="index"></param>
        private void OafShowActive_SettingFrameDelegate(int index)
        {
            // Called by the preview with a new per-picture count, which only style 3 uses. With
            // two pictures and index 12 the action gets 24 frames, while styles 1 and 2 rebuild
            // the same eight-plus-twenty layout.
            mOaf2Frames = new List<FrameNew>();
            for (int i = 0; i < addPicPaths.Count; i++)
            {
                string url = addPicPaths[i];
                if (!File.Exists(url))
                {
                    return;
                }

                if (frame == 1)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }

                    if (addPicPaths.Count - 1 == i)
                    {
                        for (int k = 0; k < 20; k++)
                        {
                            mOaf2Frames.Add(GetFrameNew(addPicPaths[0]));
                        }
                    }
                }
                else if (frame == 2)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }

                    if (addPicPaths.Count - 1 == i)
                    {

                        for (int k = 0; k < 20; k++)
                        {
                            mOaf2Frames.Add(GetFrameNew(addPicPaths[0]));
                        }
                    }
                }
                else if (frame == 3)
                {
                    for (int j = 0; j < index; j++)
                    {
                        mOaf2Frames.Add(GetFrameNew(url));
                    }
                }

            }

            //动态图
            OAFS[currentOAFIndex].Actions[currentActionIndex].Oaf2Frames = mOaf2Frames;
            List<MELSARELAnimationFormatNew.ActionNew> actionNews = new List<MELSARELAnimationFormatNew.ActionNew>();
            actionNews.Add(OAFS[currentOAFIndex].Actions[currentActionIndex]);
            // Refreshes the open preview with the rebuilt action instead of opening a new window.
            oafShowActive.ShowInitOaf(actionNews,_oAFBindItem);
            // Keeps a single subscription of the handler across regenerations, so a later confirm
            // runs it once.
            oafShowActive.GreetingDelegateName -= OafShowActive_GreetingDelegateName;
            oafShowActive.GreetingDelegateName += OafShowActive_GreetingDelegateName;

        }

        /// <summary>
        /// 动态图预览窗口确定当前参数
        /// </summary>
        /// <param name="name"></param>
        private void OafShowActive_GreetingDelegateName(string name)
        {
            // Writes the confirmed name to the action and sets Obligate2 to "1". Then it passes
            // the whole list and the name to any subscriber and closes this import window.
            OAFS[currentOAFIndex].Actions[currentActionIndex].ActionName = name;
            OAFS[currentOAFIndex].Actions[currentActionIndex].Obligate2 = "1";
            if (SetOAFDDelegateName != null)
            {
                SetOAFDDelegateName(OAFS, name);
            }
            this.Close();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the style; an unknown tag keeps the previous style, and the
            // dialog still opens if a style was set before.
            switch (Convert.ToInt32((sender as Button).Tag))
            {
                case 1:
                    frame = 1;
                    break;
                case 2:
                    frame = 2;
                    break;
                case 3:
                    frame = 3;
                    break;
                default:
                    break;
            }
            OpenFileDialog();
        }

        /// <summary>
        /// Replaced by the constructor argument and handed to the preview window on every import
        /// and rebuild.
        /// </summary>
        private OAFBindItem _oAFBindItem = new OAFBindItem();
    }
}

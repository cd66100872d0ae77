/*
 * Shows an animated waiting dialog while the project is saved on a worker thread or loaded on the
 * UI thread. Callers set isSave or isInite, and for loading also openFile, iscloudPen and
 * isOpenProject, before the window loads. Window_Loaded then picks the branch. A save reports
 * completion through SaveSetBar, which closes the window once the total reaches 100. The
 * constructor registers the instance in TempVar.Savebar, and Window_Closed sets isClose, which
 * SaveSetBar checks before closing.
 */
using MELSAREL.AvgMaker.CommonUI.LoadProgressBar;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Threading;
using RENVALOR;
using AvgMaker_Editor_WPF.Root;
namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// SaveProBar.xaml 的交互逻辑
    /// </summary>
    public partial class SaveProBar : Window
    {
        /// <summary>
        /// Started in the constructor at 20 seconds and restarted in Window_Loaded; its Tick
        /// handler is empty.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();  //时间相关
        public string openFile = "";//打开后文件名
        public String[] load = new string[10];  //用于读取加载字样
        public bool isInite;    //是否加载
        public bool isSave;     //是否保存
        public bool isClose;    //保存线程是否关闭
        public bool iscloudPen; //云盘是否打开
        private BrineLin.AnimateImageClass image;  //省略的gif
        private bool _isAutoSave;
        private Image[] im;
        private delegate void Flush1(string msg, int savecount); //刷新保存进度
        /// <summary>
        /// When true, loadProject also shows the modal load-progress window after opening the
        /// project.
        /// </summary>
        public bool isOpenProject;
        #region gif 帧动画
        private List<BitmapFrame> frameList = new List<BitmapFrame>(); //gif 帧列表
        private delegate void Flush3();  //关闭进度条
        #endregion

        /// <param name="isAutoSave">是否为自动保存</param>
        public SaveProBar(bool isAutoSave = false)
        {
            InitializeComponent();
            ShowGifByAnimate("pack://application:,,,/StaticResource/Bitmap/SaveLoading.gif");
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(20);
            timer.Start();
            _isAutoSave = isAutoSave;
            Inite();
        }
        /// <summary>
        /// Kept so that CloseAllThread can stop the looping animation before the window closes.
        /// </summary>
        Storyboard board;

        /// <summary>
        /// gif 图
        /// </summary>
        /// <param name="filePath"></param>
        private void ShowGifByAnimate(string filePath)
        {
            // Decodes every frame of the GIF from an application resource URI.
            GifBitmapDecoder gifbitmap = new GifBitmapDecoder(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (gifbitmap != null && gifbitmap.Frames != null)
            {
                //添加帧列表
                frameList.AddRange(gifbitmap.Frames);

                ObjectAnimationUsingKeyFrames objAnimationKeyFrames = new ObjectAnimationUsingKeyFrames();
                // The key frames keep their default uniform key times, so the frames share one
                // second evenly; 10 frames last 0.1 s each.
                objAnimationKeyFrames.Duration = new Duration(TimeSpan.FromSeconds(1.0));

                foreach (BitmapFrame framedata in frameList)
                {
                    DiscreteObjectKeyFrame objKeyFrame = new DiscreteObjectKeyFrame(framedata);
                    objAnimationKeyFrames.KeyFrames.Add(objKeyFrame);
                }

                imgGifShow.Height = 48;
                imgGifShow.Width = 48;

                // The first frame is shown at once, so the image is not blank before the
                // storyboard starts.
                imgGifShow.Source = frameList[0];
                board = new Storyboard();
                board.RepeatBehavior = RepeatBehavior.Forever;
                board.FillBehavior = FillBehavior.HoldEnd;
                board.Children.Add(objAnimationKeyFrames);

                Storyboard.SetTarget(objAnimationKeyFrames, imgGifShow);
                Storyboard.SetTargetProperty(objAnimationKeyFrames, new PropertyPath("(Image.Source)"));

                board.Begin();
            }
        }

        /// <summary>
        /// 保存或加载工程
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (isSave)
            {
                // Saving runs off the UI thread, so the animation keeps playing while SaveProject
                // works.
                thread = new Thread(saveProject);
                thread.Start();
            }
            else if (isInite)//是否加载
            {
                // Loading runs on the UI thread, so the animation pauses until loadProject
                // returns.
                loadProject();
                for (int i = 0; i < 10; i++)
                {
                    // The array entries start as null, so the first pass turns each entry into
                    // ".".
                    load[i] = load[i] + ".";
                }
                // BeginInvoke queues the close until after Loaded has finished, instead of closing
                // from inside the handler.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }), DispatcherPriority.Normal, null);
                timer.Interval = TimeSpan.FromSeconds(1.6);
            }

            timer.Start();
        }
        //保存线程
        private Thread thread;

        /// <summary>
        /// 保存工程
        /// </summary>
        public void saveProject()
        {
            ProjectClass.SaveProject();
            // Reports the whole 100 in one step, which makes SaveSetBar close the bar.
            SaveSetBar("", 100);
        }
        /// <summary>
        /// 加载工程
        /// </summary>
        public void loadProject()
        {
            ProjectClass.OpenProject(openFile, iscloudPen);
            if (isOpenProject)
            {
                //开启读取进度条
                ProjectClass.loadProgrssWin = new LoadProgressWindow(ProjectClass.workActionList, ProjectClass.showTextList);
                ProjectClass.loadProgrssWin.ShowDialog();
                // A cancelled load collapses the project in the main form.
                if (ProjectClass.loadProgrssWin.IsCancel)
                {
                    TempVar.MainForm.ProjectCollapsed();
                }
            }
        }
        private int currentcount = 0;
        private int loadcount = 0;
        /// <summary>
        /// 初始化全局变量
        /// </summary>
        public void Inite()
        {
            // Registers this bar as the one that SaveSetBar checks; the most recently constructed
            // bar replaces any earlier one.
            TempVar.Savebar = this;
            currentcount = 0;
            loadcount = 0;
        }
        /// <summary>
        /// 保存过程
        /// </summary>
        /// <param name="msg">保存内容</param>
        /// <param name="savecount">保存数量</param>
        public void SaveSetBar(string msg, int savecount)
        {
            // Progress accumulates and is clamped, so 60 followed by 50 gives 100 and triggers the
            // close; later calls keep it at 100.
            count += savecount;
            if (count > 100)
                count = 100;
            if (count == 100)
            {
                isSave = false;
                // This checks the bar held in TempVar.Savebar, not necessarily this instance;
                // after Window_Closed has set isClose, closing is skipped.
                if (TempVar.Savebar != null && !TempVar.Savebar.isClose)
                {
                    CloseAllThread();
                }
            }
        }
        /// <summary>
        /// 关闭线程
        /// </summary>
        public void CloseAllThread()
        {
            try
            {
                // Invoke blocks the calling thread until the window has closed on the UI thread,
                // which owns the storyboard and the timer.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (board != null)
                        board.Stop();
                    timer.Stop();
                    Close();
                }));
                // Holds the calling thread for half a second after the close; any exception from
                // the close is swallowed by the catch.
                Thread.Sleep(500);
            }
            catch { }
        }

        private int count = 0;
        private int count1 = 0;

        private void timer_Tick(object sender, EventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Read by SaveSetBar so that the bar is not closed a second time.
            isClose = true;
        }
    }
}

/*
 * Sets up a new project's asset folders under a target directory while showing progress. Once the
 * window loads, a background thread either copies bundled audio and screen-specific graphics from
 * the application's RTP folder or creates the same folders empty, then always copies the Voice
 * folder. After each copy, setBar marshals a status label and progress value onto the UI thread,
 * with the value taken from GetV. The thread closes the window through the dispatcher when
 * finished.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// ProgressBarWin.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBarWin : Window
    {
        public Thread thread;
        private string Dir;
 
        /// <summary>
        /// Key into ProjectClass.GetScreenHash(); it picks the screen entry whose scale, width and
        /// height locate the graphics source folder.
        /// </summary>
        private int size;
        /// <summary>
        /// True copies the bundled assets; false only creates empty asset folders.
        /// </summary>
        private bool bl;
        /// <summary>
        /// 加载文件夹数量
        /// </summary>
        private int FolderCount =1;
        /// <summary>
        /// 当前工作的文件夹索引
        /// </summary>
        private int WorkIndex;

        /// <summary>
        /// Only stores the arguments; copying starts when the window raises Loaded.
        /// </summary>
        public ProgressBarWin(string dir, int size, bool bl)
        {
            InitializeComponent();
            Dir = dir;
            this.size = size;
            this.bl = bl;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A background thread keeps the UI responsive during copying and does not keep the process
        /// alive if the application exits first.
        /// </summary>
        public void Load()
        {
            thread = new Thread(LoadFile);
            thread.IsBackground = true;
            thread.Start();
        }

        private void LoadFile()
        {
            // Source root is an RTP folder beside the executable; the audio source sits directly
            // under it, and graphics sit under a scale and resolution subfolder.
            string root = AppDomain.CurrentDomain.BaseDirectory + "\\RTP";
            string SrcCommom = root + "\\Audio\\";
            #region 附带图片音频素材
            if (bl)
            {
                RENVALOR.FileClass.CopyDir(SrcCommom + "\\BGM", Dir + "\\Audio\\BGM");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("SCREEN_DRAG_BGM"));
                RENVALOR.FileClass.CopyDir(SrcCommom + "\\BGS", Dir + "\\Audio\\BGS");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_BEIJINGYINXIAO"));
                RENVALOR.FileClass.CopyDir(SrcCommom + "\\SE", Dir + "\\Audio\\SE");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("SCREEN_DRAG_SE"));
                // For example, an entry with Scale "16:9", Width 1280 and Height 720 would give
                // the source RTP\16_9\1280_720\Graphics.
                string scale = GetScale(AvgMaker_Editor_WPF.Root.ProjectClass.GetScreenHash()[size].Scale);
                string src = root + "\\" + scale + "\\" + AvgMaker_Editor_WPF.Root.ProjectClass.GetScreenHash()[size].Width + "_" + AvgMaker_Editor_WPF.Root.ProjectClass.GetScreenHash()[size].Height + "\\Graphics";

                RENVALOR.FileClass.CopyDir(src + "\\Background", Dir + "\\Graphics\\Background");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("SYSGAME_SYSTEMMENU_BACKIMG"));
                RENVALOR.FileClass.CopyDir(src + "\\Button", Dir + "\\Graphics\\Button");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNBTN"));
                RENVALOR.FileClass.CopyDir(src + "\\Half", Dir + "\\Graphics\\Half");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("HARD_LIHUI"));
                RENVALOR.FileClass.CopyDir(src + "\\Face", Dir + "\\Graphics\\Face");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNFACE"));
                RENVALOR.FileClass.CopyDir(src + "\\Mood", Dir + "\\Graphics\\Mood");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_BIAOQING"));
                RENVALOR.FileClass.CopyDir(src + "\\Transitions", Dir + "\\Graphics\\Transitions");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_GUODUXIAOGUO"));
                RENVALOR.FileClass.CopyDir(src + "\\UI", Dir + "\\Graphics\\UI");
                setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_GUODUXIAOGUO"));
            }
            else
            {
                // This branch makes no setBar calls, so the label and bar first change after the
                // Voice copy.
                RENVALOR.FileClass.BuildDir(Dir + "\\Audio\\BGM");
                RENVALOR.FileClass.BuildDir(Dir + "\\Audio\\BGS");
                RENVALOR.FileClass.BuildDir(Dir + "\\Audio\\SE");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Background");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Button");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Half");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Face");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Mood");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\Transitions");
                RENVALOR.FileClass.BuildDir(Dir + "\\Graphics\\UI");
            }
            #endregion
            #region 原创附带
            // Runs in both branches, so Voice is copied even when the other assets are not.
            RENVALOR.FileClass.CopyDir(SrcCommom + "\\Voice", Dir + "\\Audio\\Voice");
            setBar(GetV(), MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNVOICE"));
            #endregion
            #region 关闭窗口
            CloseThis();
            #endregion
        }

        /// <summary>
        /// Replaces colons with underscores so the ratio can serve as a folder name; null, empty or
        /// colon-free input is returned unchanged.
        /// </summary>
        private string GetScale(string sca)
        {
            if (sca != null && sca.Length > 0 && sca.Contains(":"))
            {
                return sca.Replace(':','_');
            }
            return sca;
        }

        /// <summary>
        /// 设置信息
        /// </summary>
        /// <param name="valueMessage"></param>
        /// <param name="msg"></param>
        public void setBar(int valueMessage, string msg)
        {
            #region 设置进度条 标题
            // Controls belong to the UI thread, so the worker sets them through Dispatcher.Invoke
            // instead of directly.
            Action<DependencyProperty, string> actionLblContentVal = (dp, Content) =>
            {
                lblMessage.SetValue(dp, Content);
            };

            // Invoke is synchronous, so the worker waits until the label shows the localized
            // prefix followed by msg.
            this.Dispatcher.Invoke(actionLblContentVal, System.Windows.Threading.DispatcherPriority.Send,
                Label.ContentProperty, string.Format(MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_ZHENGDAORUSUCAI2") +"{0}", msg));
            #endregion

            Action<DependencyProperty, double> actionPbProValue = (dp, value) =>
            {
                pbPro.SetValue(dp, value);
            };

            // Background priority lets pending input and rendering run before the bar value is
            // applied; the call still blocks the worker until then.
            this.Dispatcher.Invoke(actionPbProValue, System.Windows.Threading.DispatcherPriority.Background,
                  ProgressBar.ValueProperty, valueMessage);
        }

        /// <summary>
        /// Each call advances WorkIndex, so it must be called once per finished step; the result is
        /// WorkIndex divided by FolderCount times 100, truncated, so with FolderCount 1 the first
        /// call returns 100.
        /// </summary>
        private int GetV()
        {
            WorkIndex++;
            return (int)((float)WorkIndex / (float)FolderCount * 100);
        }

        /// <summary>
        /// Close must run on the UI thread, so the worker queues it through the dispatcher as its
        /// last step.
        /// </summary>
        private void CloseThis()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Close();
            }));
        }
    }
}

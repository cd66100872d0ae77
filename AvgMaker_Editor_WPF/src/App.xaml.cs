/*
 * Sets up the WPF application: it installs a global handler for unhandled UI-thread exceptions and
 * makes sure the process runs as administrator, relaunching itself elevated if not. It then
 * records the first command-line argument in GlobalTempVar and opens the loading window. errorUp
 * is the shared error path: it writes a daily log file, sends the error through JalsaRia.WebClass
 * and shows a modal CollapseWindow that can close the project. It also swaps merged resource
 * dictionaries for skins and languages, and offers a DoEvents helper that pumps the dispatcher
 * until it is idle.
 */
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Effect;
using AvgMaker_Editor_WPF.Root;
using AvgMaker_Editor_WPF.Structure;
using AvgMaker_Editor_WPF.Structure.Item;
using AvgMaker_Editor_WPF.Structure.Item.Resource;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.Alias;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using JalsaRia;
using static AvgMaker_Editor_WPF.Effect.FliterTool;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();
        /// <summary>
        /// Written by CheckAdministrator; OnStartup only keeps command-line arguments while this is
        /// true.
        /// </summary>
        private bool runAsAdmin = true;

        public App()
        {
            // Asks the next full blocking collection to compact the large object heap once; the
            // setting then resets to the default.
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {

            // A COMException carrying this one HRESULT is marked handled and ignored, with no log
            // and no dialog.
            COMException hr = e.Exception as COMException;
            if (hr != null && hr.ErrorCode == -2147221040)
            {
                e.Handled = true;
                return;
            }
            // Handled stays false here, so WPF still treats the out-of-memory exception as
            // unhandled after the forced collection.
            if (e.Exception is OutOfMemoryException)
            {
                GC.Collect();
                return;
            }

            // Any other exception is logged, reported and shown, then marked handled so the
            // application keeps running unless the user picks exit in the dialog.
            errorUp(e.Exception);
            e.Handled = true;
        }


        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CheckAdministrator();

            // Only the first argument is kept; every other case stores an empty string, so readers
            // never see null.
            if (e.Args.Count() > 0 && runAsAdmin)
            {
                GlobalTempVar.OpenArgs = e.Args[0];
            }
            else
            {
                GlobalTempVar.OpenArgs = "";
            }

            this.StartupUri = new System.Uri("InitLoadingWindow.xaml", System.UriKind.RelativeOrAbsolute);
        }
        /// <summary>
        /// Called both for dispatcher exceptions and for a failed elevated relaunch.
        /// </summary>
        private static void errorUp(Exception e)
        {

            string filelog = AppDomain.CurrentDomain.BaseDirectory + "\\Log\\";
            if (!System.IO.Directory.Exists(filelog))
            {
                System.IO.Directory.CreateDirectory(filelog);
            }
            // DateTime.Now.Date.Ticks is the tick count at midnight, so every error of one day
            // maps to the same file name and is appended to it.
            string filepath = filelog + "error" + DateTime.Now.Date.Year.ToString() + DateTime.Now.Date.Month.ToString() + DateTime.Now.Date.Day.ToString() + "_" + DateTime.Now.Date.Ticks.ToString() + ".txt";
            // IsFileInUse opens with OpenOrCreate, so this check also creates the file when it
            // does not yet exist.
            if (!IsFileInUse(filepath))
            {
                try
                {
                    StreamWriter sw = new StreamWriter(filepath, true, Encoding.Default);
                    sw.WriteLine(DateTime.Now.ToString() + "**************" + e.Message + "\r\n");
                    sw.Write(e.StackTrace + "\r\n\r\n\r\n\r\n\r\n\r\n");
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception)
                {

                }
            }

            // GetErrorMessage fills error by reference, and that text is what CollapseWindow
            // displays.
            string error = "";
            JalsaRia.WebClass.UpErrorMsgNew(ProjectClass.GetErrorMessage(e, ref error), GlobalTempVar.ToolVersion);
            JalsaRia.WebClass.UpErrorMsg(e, GlobalTempVar.ToolVersion);

            CollapseWindow cw = new CollapseWindow(error);
            try
            {
                // The dialog's native owner is set to the current active window so that it stays
                // on top of that window while it is modal.
                if (cw.Owner == null && cw != null)
                {
                    try
                    {
                        WindowInteropHelper wih = new WindowInteropHelper(cw);
                        wih.Owner = GetActiveWindow();
                    }
                    catch (Exception)
                    {
                    }
                }
                cw.ShowInTaskbar = false;
                cw.Topmost = true;
                cw.ShowDialog();
                // Exit reflects the user's choice in the dialog; only then is the project closed.
                if (cw.Exit)
                {
                    ProjectClass.CloseProjectNew();
                }

            }

            catch (System.ComponentModel.Win32Exception)
            {
            }
            catch (OutOfMemoryException)
            {
                GC.Collect();
            }

        }
        /// <summary>
        /// 判断文件是否被占用
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileInUse(string fileName)
        {
            // Starts as true so that any failure to open the file counts as in use.
            bool inUse = true;

            FileStream fs = null;

            try
            {

                // FileShare.ReadWrite lets the open succeed even when another handle shares the
                // file; only an exclusive lock or an I/O error makes it fail.
                fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                inUse = false;
            }

            catch
            {

                inUse = true;
            }

            finally
            {

                if (fs != null)

                    fs.Close();
            }

            return inUse;//true表示正在使用,false没有使用

        }
        /// <summary>
        /// 替换预设资源
        /// </summary>
        /// <param name="path"></param>
        /// <param name="type"></param>
        public void AppSkin(string path, RECOURCE_TYPE type)
        {
            // If path does not load as a ResourceDictionary, resource is null and no merged
            // dictionary is changed.
            ResourceDictionary resource = App.LoadComponent(new Uri(path, System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            Collection<ResourceDictionary> col = this.Resources.MergedDictionaries;

            if (resource != null && col != null && col[1] != null)
            {
                // The second merged dictionary is emptied and the new one is appended at the end,
                // so its keys take precedence over earlier dictionaries.
                col[1].Clear();
                col.Add(resource);
            }
            if (type == RECOURCE_TYPE.LANG)
            {

                if (col != null && col.Count > 0)
                {

                    for (int i = 0; i < col.Count; i++)
                    {

                        // For languages, any merged dictionary with more than 500 entries is
                        // treated as the language table and replaced by the loaded one.
                        if (col[i].Count > 500)
                        {
                            col[i] = resource;
                        }
                    }
                }

            }
        }
        /// <summary>
        /// 检查管理员权限
        /// </summary>
        private void CheckAdministrator()
        {
            WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
            WindowsPrincipal wp = new WindowsPrincipal(wi);
            // When the user is not an administrator, this method never returns: the process exits
            // after trying to relaunch.
            runAsAdmin = wp.IsInRole(WindowsBuiltInRole.Administrator);
            if (!runAsAdmin)
            {
                // Launch the app as administrator in a new process.
                var processInfo = new ProcessStartInfo(Assembly.GetExecutingAssembly().CodeBase);

                // The following properties run the new process as administrator
                processInfo.UseShellExecute = true;
                // The runas verb with UseShellExecute triggers the Windows elevation prompt for
                // the relaunched executable.
                processInfo.Verb = "runas";

                // Start the new process
                try
                {
                    Process.Start(processInfo);
                }
                catch (Exception ex)
                {
                    // If the user declines elevation, Process.Start throws; the error dialog is
                    // shown before the process exits.
                    errorUp(ex);
                }

                // Shut down the current process
                Environment.Exit(0);
            }

        }
        /// <summary>
        /// 强制刷新
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            // A nested frame keeps pumping messages until ExitFrames sets Continue to false.
            DispatcherFrame frame = new DispatcherFrame();
            // ContextIdle priority runs after input and render work, so the frame ends only once
            // the queue has drained to idle.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new DispatcherOperationCallback(ExitFrames), frame);
            try
            {
                // PushFrame throws InvalidOperationException while dispatcher processing is
                // suspended; in that case the pump is skipped.
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException)
            {
            }
            System.Threading.ThreadPool.QueueUserWorkItem(
           new System.Threading.WaitCallback(ExitThreadPool));
        }

        /// <summary>
        /// Runs on a thread-pool thread and calls the WinForms message pump there, then writes a
        /// running-log entry.
        /// </summary>
        private static void ExitThreadPool(object state)
        {
            System.Windows.Forms.Application.DoEvents();
            LogClass.RuningLog("执行完这个，就正常退出啦！");
        }

        /// <summary>
        /// Ending the frame here lets PushFrame in DoEvents return.
        /// </summary>
        private static object ExitFrames(object frame)
        {
            if (frame != null && frame is DispatcherFrame)
            {
                ((DispatcherFrame)frame).Continue = false;
            }

            return null;
        }
    }
}

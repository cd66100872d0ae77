/*
 * Copies a list of project files into a new folder on a background thread and shows the progress
 * in this dialog. The constructor takes a mode and an argument object; only mode 1 starts the copy
 * when the window loads. copyFile and setBar run on that worker thread and share the two counters.
 * After the last file is copied, the project is switched to the new folder and saved, and the
 * dialog closes.
 */
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using RENVALOR;
using AvgMaker_Editor_WPF.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// SaveOtherPro.xaml 的交互逻辑
    /// </summary>
    public partial class SaveOtherPro : Window
    {
        /// <summary>
        /// 0：压缩，1：复制
        /// </summary>
        private int type;
        /// <summary>
        /// Worker that runs copyFile; it is a background thread, so it does not keep the process
        /// alive after the editor exits.
        /// </summary>
        private Thread thread;
        private int fileCount;//总文件数
        private int successCount;//成功复制数
        /// <summary>
        /// For the copy mode, this must be an object[] whose element 0 is a List&lt;string&gt; of
        /// paths relative to the project folder and whose element 1 is the destination folder.
        /// </summary>
        private object objs;

        /// <summary>
        /// 0：压缩，1：复制
        /// </summary>
        /// <param name="type"></param>
        public SaveOtherPro(int type,object objs)
        {
            InitializeComponent();
            this.type = type;//0：压缩，1：复制
            this.objs = objs;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Mode 0 starts nothing here, so only mode 1 does any work in this class.
            if (type == 1)
            {
                thread = new Thread(copyFile);
                thread.IsBackground = true;
                thread.Start(objs);
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="objs">0:文件名List,1:路径</param>
        private void copyFile(object objs)
        {
            try
            {
                // A wrong argument shape throws an invalid cast, which the catch below reports
                // before closing the dialog.
                object[] obj = (object[])objs;
                List<string> files = (List<string>)obj[0];
                fileCount = files.Count;
                successCount = 0;
                string path= obj[1].ToString();
                foreach (var item in files)
                {
                    // Each relative name is joined to the destination, so "a\\b.png" copied to
                    // "D:\\New" becomes "D:\\New\\a\\b.png".
                    string npath = path + "\\" + item;
                    RENVALOR.FileClass.BuildDir(RENVALOR.FileClass.GetFilePath(npath));
                    // The existing target is removed first because File.Copy without the overwrite
                    // flag throws when the target exists.
                    RENVALOR.FileClass.DelFile(npath);
                    // The source is read from the current project path on every pass, so that path
                    // must stay unchanged until setBar finishes the last file.
                    System.IO.File.Copy(GlobalTempVar.Pdata.Project_path + "\\" +item, npath);
                    successCount++;
                    setBar(path);
                }
            }
            catch (Exception ex)
            {
                // The first failure stops the loop, and files copied before it are left in place;
                // the message box must run on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message);
                    Close();
                }));
            }
        }
        private delegate void Flush(string path);

        private void setBar(string path)
        {
            try
            {
                Action<DependencyProperty, double> s = (DependencyProperty dp, double value) =>//刷新进度
                {
                    this.pbPro.SetValue(dp, value);
                };

                // Integer truncation of the ratio: 3 of 8 files gives 37.
                int PER = (int)((double)(successCount) / (double)(fileCount) * 100);
                if (PER > 100)
                    return;
                // The worker thread cannot touch the progress bar, so the value is set through the
                // dispatcher.
                this.Dispatcher.Invoke(s, System.Windows.Threading.DispatcherPriority.Background, new object[] { RangeBase.ValueProperty, PER });
                if (successCount >= fileCount)
                {
                    //设置继续打开原工程
                    new BrineLin.RegistryUser().WriteREG("nextOpenPorjectNew", path + "\\avgEditor.avgmakerONew");
                    // This switch happens only after every copy, because copyFile builds each
                    // source path from Project_path.
                    GlobalTempVar.Pdata.Project_path = GlobalTempVar.ProjectPath = path;
                    ProjectClass.SaveProject();//保存工程
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Close();
                    }));
                }
            }
            catch { }
        }
    }
}

/*
 * Drives a desktop updater that checks a web service for a newer tool version, downloads the
 * announced zip into a temporary folder under the install path, verifies its MD5, extracts it and
 * hands control to the new version. CheckVersion runs a background worker that calls
 * CheckLastVeresion and DownloadFile; its completion handler calls StartDecompression, which runs
 * a second worker that validates, unzips and then migrates shortcuts, the updater path,
 * appConfig.xml and archives. The two stages share installPath, checkResultList and updateFilePath
 * on the instance, plus version strings in GlobalCache. Every failure path goes through Close,
 * which removes the half-installed version, restarts the old tool and ends the process.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml;
using Microsoft.Win32;

namespace UpdateSoft
{
    /// <summary>
    /// View model bound by the updater window; ProcessMsg and ProcessValue carry status text and a
    /// 0–100 progress value, fed from the workers' ProgressChanged handlers.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so setting a property with no
        /// bound view does nothing.
        /// </summary>
        public void ChangeProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string processMsg;
        /// <summary>
        /// 处理提示信息
        /// </summary>
        public string ProcessMsg
        {
            get
            {
                return this.processMsg;
            }
            set
            {
                processMsg = value;
                // Notifying after every assignment lets the bound status text refresh even when
                // the same text is set again.
                ChangeProperty("ProcessMsg");
            }
        }

        private int processValue;
        /// <summary>
        /// 处理进度条的值
        /// </summary>
        public int ProcessValue
        {
            get
            {
                return this.processValue;
            }
            set
            {
                processValue = value;
                ChangeProperty("ProcessValue");
            }
        }

        /// <summary>
        /// installPath always ends with a backslash once set, because both the registry branch and
        /// the fallback branch produce one; every path below is built by plain concatenation onto
        /// it.
        /// </summary>
        private RegistryHelper regHelper;
        private string installPath;
        private bool isMustUpdate;
        /// <summary>
        /// Filled by the check stage and read by the unzip stage to find the expected MD5 of each
        /// downloaded file, so StartDecompression relies on CheckVersion having run first in the
        /// same instance.
        /// </summary>
        private List<FileInfoData> checkResultList;
        /// <summary>
        /// Set by UnZipFile when it extracts a new updater executable, and consumed and cleared
        /// after extraction when the path is written to the registry.
        /// </summary>
        private string updateFilePath;
        private string newVersion;
        /// <summary>
        /// Set to true just before the new tool is launched after a successful unzip.
        /// </summary>
        public bool IsSucess;

        /// <summary>
        /// Empty strings rather than null keep the IsNullOrEmpty checks and string concatenations
        /// below from failing before CheckVersion runs.
        /// </summary>
        public MainViewModel()
        {
            processMsg = "";
            installPath = "";
            updateFilePath = "";
            newVersion = "";
        }

        /// <summary>
        /// 杀掉主程序进程
        /// </summary>
        /// <returns></returns>
        public bool KillMainProcess()
        {
            try
            {
                // Nothing is closed when no process id was passed in; the method still returns
                // true.
                if (GlobalCache.MainToolProcessId > 0)
                {
                    Process[] p = Process.GetProcesses();
                    if (p != null && p.Length > 0)
                    {
                        foreach (var itemP in p)
                        {
                            // A process matches either by the cached id or by having the main tool
                            // name anywhere in its process name, so a longer name containing it
                            // also matches.
                            if (itemP.Id == Convert.ToInt32(GlobalCache.MainToolProcessId) || itemP.ProcessName.Contains(GlobalCache.MainToolName))
                            {
                                if (!itemP.HasExited)
                                {
                                    // Only a close request to the main window is sent, and the
                                    // loop stops after the first live match, so at most one
                                    // process is asked to close.
                                    itemP.CloseMainWindow();
                                    break;
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (ArgumentException aerr)
            {
                // An ArgumentException carrying the system's invalid-id message means the process
                // is already gone, which counts as success; any other failure is shown to the user
                // and yields false.
                if (aerr.Message.Contains("Id 在系统进程中无效。"))
                {
                    return true;
                }

                MessageBox.Show("杀掉父进程出错:" + aerr.Message);
                return false;
            }
            catch(Exception err)
            {
                MessageBox.Show("杀掉父进程出错:" + err.Message);
                return false;
            }
        }

        /// <summary>
        /// 验证启动参数
        /// </summary>
        /// <returns></returns>
        public bool ValidateArgs()
        {
            // Each of the four GlobalCache values must be non-empty; the first empty one makes the
            // method return false without checking the rest.
            if (string.IsNullOrEmpty(GlobalCache.CGSiteUrl))
            {
                return false;
            }

            if (string.IsNullOrEmpty(GlobalCache.WebSiteUrl))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GlobalCache.MainToolName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(GlobalCache.CurrentToolVersion))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// 检查版本
        /// </summary>
        public void CheckVersion()
        {
            // The install path comes from the registry when that value is present, with a trailing
            // backslash appended.
            regHelper=new RegistryHelper();
            object val = regHelper.readREG(RegistryHelper.ToolRegistryName);

            if (val != null && !string.IsNullOrEmpty(val.ToString()))
            {
                installPath = val.ToString() + "\\";
            }
            else
            {
                // Fallback to the parent of the updater's own folder: a base directory of
                // C:\A\Upd\ trims to C:\A\Upd and is cut after the last backslash to C:\A\.
                installPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                installPath = installPath.Substring(0, installPath.LastIndexOf("\\") + 1);
            }

            // The check and download run off the calling thread, and progress and completion come
            // back through the handlers wired here.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(checkWorker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(checkWorker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkWorker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Background stage one: asks the server for a newer version and makes sure every announced
        /// file is fully present in the temporary folder, leaving "Continue", "Error" or "sucess"
        /// in e.Result for the completion handler.
        /// </summary>
        void checkWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                worker.ReportProgress(0, "正在检查版本....");
                // A null or empty list, which covers no newer version, a non-zero server code, a
                // too-short reply and any exception, is treated below as already up to date.
                checkResultList = CheckLastVeresion(out newVersion, out isMustUpdate);

                if (checkResultList != null && checkResultList.Count > 0)
                {
                    if (!Directory.Exists(installPath + RegistryHelper.TempName))
                    {
                        Directory.CreateDirectory(installPath + RegistryHelper.TempName);
                    }

                    foreach (var fileData in checkResultList)
                    {
                        // A file left in the temporary folder by an earlier run is kept and
                        // resumed rather than downloaded again from the start.
                        if (File.Exists(installPath + RegistryHelper.TempName + "\\" + fileData.FileName))
                        {
                            FileInfo fileInfo = new FileInfo(installPath + RegistryHelper.TempName + "\\" + fileData.FileName);

                            // Resuming happens only when the file on disk is shorter than the
                            // announced size; for a 5,000,000-byte file with 3,000,000 bytes on
                            // disk, DownloadFile continues from byte 3,000,000.
                            if (fileInfo.Length < fileData.FileSize)
                            {
                                if (DownloadFile(fileData, worker))
                                {
                                    e.Result = "Continue";
                                }
                                else
                                {
                                    e.Result = "Error";
                                    break;
                                }
                            }
                            else
                            {
                                // A file at least as long as the announced size is taken as
                                // complete here; its contents are checked only later by the MD5
                                // step.
                                e.Result = "Continue";
                            }
                        }
                        else
                        {
                            if (DownloadFile(fileData, worker))
                            {
                                e.Result = "Continue";
                            }
                            else
                            {
                                e.Result = "Error";
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Only this branch reports "sucess"; the completion handler closes with an
                    // up-to-date message and restarts the current tool.
                    worker.ReportProgress(100, "已经是最新版本！");
                    e.Result = "sucess";
                }
            }
        }

        /// <summary>
        /// Copies the worker's text and percentage onto the bound properties; every ReportProgress
        /// call in the check stage passes a string state, which ToString relies on.
        /// </summary>
        void checkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProcessMsg = e.UserState.ToString();
            ProcessValue = e.ProgressPercentage;
        }

        /// <summary>
        /// A null result, for example when the worker could not be cast, matches none of the
        /// branches and leaves the window open.
        /// </summary>
        void checkWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null && e.Result.ToString() == "sucess")
            {
                Close("已经是最新版本！");
                return ;
            }
            else if (e.Result != null && e.Result.ToString() == "Continue")
            {
                ProcessMsg = "检查版本";
                ProcessValue = 0;
                // Progress is reset to 0 first because the unzip handler adds reported values onto
                // ProcessValue instead of replacing it.
                StartDecompression();
            }
            else if (e.Result != null && e.Result.ToString() == "Error")
            {
                Close("文件下载异常，请联系客服！");
            }
        }

        #region "文件下载与解压缩方法"

        /// <summary>
        /// 检查是否有新版本，返回需要下载的文件列表
        /// </summary>
        /// <param name="newVersion"></param>
        /// <param name="isMustUpdate"></param>
        /// <returns></returns>
        private List<FileInfoData> CheckLastVeresion(out string newVersion, out bool isMustUpdate)
        {
            // Starts as an empty list, which is what comes back when the reply is shorter than 3
            // bytes and no branch below returns.
            List<FileInfoData> result = new List<FileInfoData>();
            newVersion = "";
            isMustUpdate = false;

            try
            {
                Hashtable jsonHash = null;
                WebClient wClient = new WebClient();
                wClient.Credentials = CredentialCache.DefaultCredentials;
                StringBuilder urlBuilder = new StringBuilder();
                string strMac = GlobalCache.GetMACmsg();
                // The hardware parameter is the hash code of the MAC string, or 0 when GetMACmsg
                // returns an empty string or "N/A".
                urlBuilder.Append(GlobalCache.WebSiteUrl + "?toolVersion=" + GlobalCache.CurrentToolVersion);
                //hardwareID
                urlBuilder.Append("&hswInfo=" + (strMac == "" || strMac == "N/A" ? 0 : strMac.GetHashCode()));
                // The signature is computed over the URL exactly as built so far, so it must be
                // appended last and the query order above must not change.
                urlBuilder.Append("&sign=" + GlobalCache.GetSign(urlBuilder.ToString(), "settings.ini"));
                byte[] bytes = wClient.DownloadData(urlBuilder.ToString());

                // Replies of 0 to 2 bytes are not parsed and fall through to return the empty
                // list.
                if (bytes.Length >= 3)
                {
                    jsonHash = GlobalCache.JsonToHash(Encoding.UTF8.GetString(bytes));

                    if (jsonHash != null && jsonHash.Count > 0)
                    {
                        if (jsonHash["code"] != null && jsonHash["code"].ToString() == "0")
                        {
                            // The payload is nested: the "data" value is parsed as its own JSON
                            // object, then its "Item" value is parsed again to reach the fields
                            // used below.
                            Hashtable dataHash = GlobalCache.JsonToHash(jsonHash["data"].ToString());
                            dataHash = GlobalCache.JsonToHash(dataHash["Item"].ToString());

                            string nVersion = dataHash["version"].ToString();

                            // A file is announced only when VersionCompare returns true for the
                            // current and server versions; otherwise null is returned.
                            if (GlobalCache.VersionCompare(GlobalCache.CurrentToolVersion, nVersion))
                            {
                                newVersion = nVersion;
                                // Missing or malformed fields here throw, and the catch below
                                // turns that into null, which the caller treats as up to date.
                                isMustUpdate = bool.Parse(dataHash["IsMustUpdate"].ToString());
                                FileInfoData fileData = new FileInfoData();
                                fileData.FileName = dataHash["FileName"].ToString();
                                fileData.FileMd5 = dataHash["FileMd5"].ToString();
                                fileData.FileSize = long.Parse(dataHash["FileSize"].ToString());
                                fileData.DownUrl = dataHash["DownUrl"].ToString();

                                result.Add(fileData);

                                return result;
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Any network, parsing or format failure yields null, which the check stage
                // reports as already up to date.
                return null;
            }

            // Reached only when the reply was shorter than 3 bytes, returning the empty list.
            return result;
        }

        /// <summary>
        /// 下载压缩包
        /// </summary>
        /// <param name="fileData"></param>
        /// <param name="tempSender"></param>
        /// <returns></returns>
        private bool DownloadFile(FileInfoData fileData, BackgroundWorker tempSender)
        {
            // Holds the byte offset already on disk; it doubles as the running total for the
            // percentage.
            long startPos = 0;

            FileStream fs = null;

            if (!Directory.Exists(installPath + RegistryHelper.TempName))
            {
                Directory.CreateDirectory(installPath + RegistryHelper.TempName);
            }

            // An existing partial file is reopened and its length becomes the resume offset.
            if (File.Exists(installPath + RegistryHelper.TempName + "\\" + fileData.FileName))
            {
                fs = new FileStream(installPath + RegistryHelper.TempName + "\\" + fileData.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                startPos = fs.Length;
                tempSender.ReportProgress((int)((startPos * 1.0 / fileData.FileSize) * 100), "检查更新...");
                // Right after opening, the position is 0, so seeking by startPos from Current
                // lands at the end of the file where new bytes are appended.
                fs.Seek(startPos, SeekOrigin.Current);
            }
            else
            {
                tempSender.ReportProgress(0, "开始下载...");
                fs = new FileStream(installPath + RegistryHelper.TempName + "\\" + fileData.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                startPos = 0;
            }

            HttpWebRequest httpRequest = null;

            try
            {
                httpRequest = (HttpWebRequest)WebRequest.Create(fileData.DownUrl);
                httpRequest.ReadWriteTimeout = 10000;
                // Timeout bounds the wait for the response and ReadWriteTimeout bounds each read
                // from the stream, in milliseconds.
                httpRequest.Timeout = 2000;
                if (startPos > 0)
                {
                    // A Range header is sent only when resuming, so the server returns just the
                    // missing tail.
                    httpRequest.AddRange((int)startPos);
                }
                Stream stream = httpRequest.GetResponse().GetResponseStream();

                int chunkSize = 2048;
                byte[] buffer = new byte[chunkSize];
                int readLength = 0;

                // Reads 2,048-byte chunks until Read returns 0; the final zero-length read still
                // writes nothing and reports progress once more.
                do
                {
                    readLength = stream.Read(buffer, 0, chunkSize);
                    fs.Write(buffer, 0, readLength);
                    fs.Flush();
                    startPos += readLength;

                    // Percentage of the announced size: 1,024,000 bytes on disk of 2,048,000 gives
                    // 50; a server sending more than announced can push this past 100.
                    int progressValue = (int)((startPos * 1.0 / fileData.FileSize) * 100);
                    tempSender.ReportProgress(progressValue, "已完成" + progressValue + "%");
                } while (readLength > 0);

                stream.Close();
                fs.Close();
                fs.Dispose();
                // On success the request is aborted only to release the connection; the stream and
                // file have already been closed.
                startPos = 0;
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
                return true;
            }
            catch (Exception err)
            {
                // On failure the partial file is flushed and closed so a later run can resume from
                // its length.
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
                fs.Flush();
                fs.Close();
                fs.Dispose();
                // Close shows the error, removes the temporary folder, restarts the current tool
                // and ends the process.
                Close(err.Message);
                return false;
            }
        }

        /// <summary>
        /// 开始解压安装
        /// </summary>
        public void StartDecompression()
        {
            // Recomputes installPath the same way CheckVersion does, because this method is public
            // and also called from the check completion handler.
            regHelper = new RegistryHelper();
            object val = regHelper.readREG(RegistryHelper.ToolRegistryName);

            if (val != null && !string.IsNullOrEmpty(val.ToString()))
            {
                installPath = val.ToString() + "\\";
            }
            else
            {
                installPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                installPath = installPath.Substring(0, installPath.LastIndexOf("\\") + 1);

                // Only on the fallback path: when no updater location is stored yet, the running
                // executable's path is stored if its file name starts with "Update"; any error
                // there is ignored.
                object val2 = regHelper.readREG(RegistryHelper.UpdateToolRegName);
                if (val2 == null || string.IsNullOrEmpty(val2.ToString()))
                {
                    try
                    {
                        string updateLocation = System.Windows.Forms.Application.ExecutablePath;

                        if (File.Exists(updateLocation) && new FileInfo(updateLocation).Name.StartsWith("Update"))
                        {
                            regHelper.writeREG(RegistryHelper.UpdateToolRegName, updateLocation);
                        }
                    }
                    catch (Exception)
                    {
                        // 只是兼容操作，不抛异常
                    }
                }
            }

            // Extraction and migration run on a second background worker so the window keeps
            // receiving progress updates.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(unzipWorker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(unzipWorker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(unzipWorker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Background stage two: for every file in the temporary folder, check the MD5, extract
        /// into the install path, then migrate shortcuts, updater path, config and archives and
        /// delete the temporary and old version folders.
        /// </summary>
        void unzipWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                try
                {
                    // If the temporary folder is missing or empty nothing is done, e.Result stays
                    // null, and the completion handler still launches the new version.
                    if (Directory.Exists(installPath + RegistryHelper.TempName))
                    {
                        string[] filelist = Directory.GetFiles(installPath + RegistryHelper.TempName);

                        if (filelist != null && filelist.Length > 0)
                        {
                            foreach (var path in filelist)
                            {
                                // The new version folder name is taken from the first file name
                                // longer than 17 characters, as the 10 characters starting at
                                // index 6, and only when GlobalCache does not already hold a
                                // value.
                                if (string.IsNullOrEmpty(GlobalCache.NewToolVersion))
                                {
                                    string fileName = path.Substring(path.LastIndexOf("\\") + 1);
                                    if (fileName.Length > 17)
                                    {
                                        GlobalCache.NewToolVersion = fileName.Substring(6, 10);
                                    }
                                }

                                // Files are matched to the server list by bare file name, so any
                                // file in the temporary folder that the check stage did not
                                // announce fails validation.
                                FileInfoData expected = checkResultList == null ? null : checkResultList.FirstOrDefault(d => d.FileName == Path.GetFileName(path));
                                if (expected == null || !string.Equals(ValidateFileMd5(worker, expected), expected.FileMd5, StringComparison.OrdinalIgnoreCase))
                                {
                                    throw new InvalidDataException("文件校验失败，请联系客服！");
                                }

                                // Extraction targets the install path itself, so the archive's
                                // top-level folders become siblings of the old version folder.
                                UnZipFile(path, installPath, worker);
                            }

                            // Reporting 100 after all archives clamps the displayed progress to
                            // 100 in the unzip handler.
                            worker.ReportProgress(100, "解压完成");
                            UpdateShortcut();

                            // updateFilePath is set only when an archive contained a new updater;
                            // it is stored in the registry and cleared so it is not written twice.
                            if (!string.IsNullOrEmpty(updateFilePath))
                            {
                                regHelper.writeREG(RegistryHelper.UpdateToolRegName, updateFilePath);
                                updateFilePath = "";
                            }

                            // Config and archive migration read from the old version folder, so
                            // they must run before that folder is deleted below.
                            UpdateAppConfig();
                            UpdateH5Archives();
                            GlobalCache.DeleteDir(installPath + RegistryHelper.TempName);
                            // Failing to delete the old version folder, for example because a file
                            // is locked, does not fail the update.
                            try
                            {
                                GlobalCache.DeleteDir(installPath + GlobalCache.CurrentToolVersion);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Catching here keeps the exception in e.Result, which the completion handler
                    // checks to choose between Close and launching the new version.
                    e.Result = err;
                }
            }
        }

        /// <summary>
        /// 更新H5存档
        /// </summary>
        private void UpdateH5Archives()
        {
            try
            {
                // Old and new archive folders sit under the version folders named by
                // GlobalCache.CurrentToolVersion and NewToolVersion.
                string oldPath = installPath + GlobalCache.CurrentToolVersion + "\\Archives";
                string NewPath = installPath + GlobalCache.NewToolVersion + "\\Archives";

                // When the old version folder does not exist at all, archives are read from an
                // Archives folder directly under the install path.
                if (!Directory.Exists(oldPath) && !Directory.Exists(installPath + GlobalCache.CurrentToolVersion))
                {
                    oldPath = installPath + "\\Archives";
                }

                if (Directory.Exists(oldPath))
                {
                    // The new version gets an empty H5Out folder only when there are old archives
                    // to move.
                    if (!Directory.Exists(installPath + GlobalCache.NewToolVersion + "\\H5Out"))
                    {
                        Directory.CreateDirectory(installPath + GlobalCache.NewToolVersion + "\\H5Out");
                    }

                    if (!Directory.Exists(NewPath))
                    {
                        Directory.CreateDirectory(NewPath);
                    }

                    // Existing archive files in the new version are overwritten by the old ones.
                    CopyDir(oldPath, NewPath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recursively copies every file and subfolder of fromDir into toDir, overwriting files of
        /// the same name; a missing source returns silently.
        /// </summary>
        public static void CopyDir(string fromDir, string toDir)
        {
            if (!Directory.Exists(fromDir)) //原始目录不存在，则返回

                return;

            if (!Directory.Exists(toDir))

                Directory.CreateDirectory(toDir); //创建目的目录

            //得到原始目录下所有文件
            string[] files = Directory.GetFiles(fromDir);
            foreach (string formFileName in files)

            {

                string FileName = Path.GetFileName(formFileName);

                string toFileName = Path.Combine(toDir, FileName);

                // The third argument allows overwriting an existing target file.
                File.Copy(formFileName, toFileName, true);

            }

            string[] fromDirs = Directory.GetDirectories(fromDir);

            foreach (string fromDirectoryName in fromDirs)

            {

                string DirectoryName = Path.GetFileName(fromDirectoryName);

                string toDirectoryName = Path.Combine(toDir, DirectoryName);

                // Recursion goes one folder level per call until a folder has no subfolders.
                CopyDir(fromDirectoryName, toDirectoryName);

            }

        }

        /// <summary>
        /// Removes every file in the install path except the two updater executables and the two
        /// names from RegistryHelper, and every subfolder except the temporary folder and the new
        /// version folder.
        /// </summary>
        private void DeleteOldVersionFile()
        {
            // These listings sit outside the try blocks, so a failure to list the install path
            // propagates to the caller.
            string[] files = Directory.GetFiles(installPath);
            string[] dirs = Directory.GetDirectories(installPath);

            try
            {
                if (files != null && files.Length > 0)
                {
                    foreach (var f in files)
                    {
                        FileInfo fInfo = new FileInfo(f);
                        // Names are compared exactly and case-sensitively.
                        if (!fInfo.Name.Equals("Update_new.exe") && !fInfo.Name.Equals("Update.exe") && !fInfo.Name.Equals(RegistryHelper.AutoToolName) && !fInfo.Name.Equals(RegistryHelper.CGVersion))
                        {
                            File.Delete(f);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if (dirs != null && dirs.Length > 0)
                {
                    string logDirPath = installPath + RegistryHelper.TempName;
                    string newToolPath = installPath + GlobalCache.NewToolVersion;

                    foreach (var f in dirs)
                    {
                        // GetDirectories returns paths without a trailing backslash, which matches
                        // installPath plus the folder name because installPath already ends with
                        // one.
                        if ((f != logDirPath) && (f != newToolPath))
                        {
                            // Each delete or listing failure ends only its own loop; the file and
                            // folder passes are caught separately.
                            GlobalCache.DeleteDir(f);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 更新配置文件
        /// </summary>
        private void UpdateAppConfig()
        {
            try
            {
                // When the old version folder is missing, the config is read from directly under
                // the install path.
                string oldPath = installPath + GlobalCache.CurrentToolVersion + "\\appConfig.xml";
                if (!Directory.Exists(installPath + GlobalCache.CurrentToolVersion))
                {
                    oldPath = installPath + "\\appConfig.xml";
                }

                string newPath = installPath + GlobalCache.NewToolVersion + "\\appConfig.xml";

                // With no old config nothing changes; with no new config the old file is copied
                // across unchanged.
                if (File.Exists(oldPath))
                {
                    if (File.Exists(newPath))
                    {
                        XmlDocument oldDoc = new XmlDocument();
                        // A null resolver stops the loader from fetching external DTDs or entities
                        // referenced by the file.
                        oldDoc.XmlResolver = null;
                        oldDoc.Load(oldPath);

                        XmlDocument newDoc = new XmlDocument();
                        newDoc.XmlResolver = null;
                        newDoc.Load(newPath);

                        // Expects the root element at index 1 after the XML declaration; if it is
                        // not named configuration the new file is left untouched.
                        if (oldDoc.ChildNodes != null && oldDoc.ChildNodes.Count > 1 && oldDoc.ChildNodes[1].Name == "configuration")
                        {
                            foreach (XmlNode node in oldDoc.ChildNodes[1].ChildNodes)
                            {
                                // Each top-level element of the old config overwrites the text of
                                // the first same-named element in the new config, e.g. old Port
                                // 8080 over new Port 80 gives 8080; names missing from the new
                                // file are dropped.
                                XmlNode newNode = newDoc.SelectSingleNode(oldDoc.ChildNodes[1].Name + "/" + node.Name);
                                // UpdateUrl keeps the value shipped in the new version.
                                if (newNode != null && newNode.Name != "UpdateUrl")
                                {
                                    newNode.InnerText = node.InnerText;
                                }
                            }

                            newDoc.Save(newPath);
                        }
                    }
                    else
                    {
                        // File.Copy without overwrite is safe here because this branch runs only
                        // when the new file does not exist.
                        File.Copy(oldPath, newPath);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 更新快捷方式
        /// </summary>
        private void UpdateShortcut()
        {
            // Gathers candidate shortcut files from the desktop, the user's Start Menu and one
            // level of its subfolders, and the roaming Start Menu Programs folder with its
            // subfolders, then retargets matching .lnk files to the new version.
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string startMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
            // Despite its name, this folder is built from the roaming application data folder, not
            // a shared one.
            string publicStartMenuPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Windows\\Start Menu\\Programs";

            List<string> lnckList = new List<string>();

            try
            {
                string[] files = Directory.GetFiles(desktopPath);
                string[] files2 = Directory.GetFiles(startMenuPath);
                string[] dirs2 = Directory.GetDirectories(startMenuPath);
                string[] files3 = Directory.GetFiles(publicStartMenuPath);
                string[] dirs3 = Directory.GetDirectories(publicStartMenuPath);

                if (files != null && files.Length > 0)
                {
                    lnckList.AddRange(files.ToList());
                }

                if (files2 != null && files2.Length > 0)
                {
                    lnckList.AddRange(files2.ToList());
                }

                if (files3 != null && files3.Length > 0)
                {
                    lnckList.AddRange(files3.ToList());
                }

                // The foreach keeps iterating the original array even though dirs3 and files3 are
                // reassigned inside it, so reusing those variables does not change which folders
                // are visited.
                if (dirs3 != null && dirs3.Length > 0)
                {
                    foreach (var itemDir in dirs3)
                    {
                        try
                        {
                            files3 = Directory.GetFiles(itemDir);
                            if (files3 != null && files3.Length > 0)
                            {
                                lnckList.AddRange(files3.ToList());
                            }

                            // In each second-level subfolder only a folder with a fixed name is
                            // searched one level further.
                            dirs3 = Directory.GetDirectories(itemDir);
                            if (dirs3 != null && dirs3.Length > 0)
                            {
                                foreach (var itemDir3 in dirs3)
                                {
                                    try
                                    {
                                        // Each nested try lets one unreadable folder be skipped
                                        // without dropping the rest of the list.
                                        if (((new DirectoryInfo(itemDir3)).Name).Equals("CGTool"))
                                        {
                                            files3 = Directory.GetFiles(itemDir3);
                                            if (files3 != null && files3.Length > 0)
                                            {
                                                lnckList.AddRange(files3.ToList());
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Start Menu subfolders contribute their own files plus those in any child folder
                // whose name starts with "Work Location".
                if (dirs2 != null && dirs2.Length > 0)
                {
                    foreach (var dir in dirs2)
                    {
                        try
                        {
                            string[] fs = Directory.GetFiles(dir);
                            string[] ds = Directory.GetDirectories(dir);

                            if (fs != null && fs.Length > 0)
                            {
                                lnckList.AddRange(fs.ToList());
                            }

                            if (ds != null && ds.Length > 0)
                            {
                                foreach (var d in ds)
                                {
                                    try
                                    {
                                        // The prefix check is case-sensitive.
                                        if (new DirectoryInfo(d).Name.StartsWith("Work Location"))
                                        {
                                            string[] fs2 = Directory.GetFiles(d);
                                            if (fs2 != null && fs2.Length > 0)
                                            {
                                                lnckList.AddRange(fs2.ToList());
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            if (lnckList.Count > 0)
            {
                foreach (var path in lnckList)
                {
                    try
                    {
                        FileInfo tempInfo = new FileInfo(path);
                        // Non-shortcut files collected above are skipped here by extension,
                        // compared in lower case.
                        if (tempInfo.Extension.ToLower().Equals(".lnk"))
                        {
                            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell(); //Create a new WshShell Interface
                            IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(path); //Link the interface to our shortcut

                            // Both old layouts are recognised: the executable directly under the
                            // install path and the one inside the current version folder.
                            if (link.TargetPath.Equals(installPath + GlobalCache.MainToolName) || link.TargetPath.Equals(installPath + GlobalCache.CurrentToolVersion + "\\" + GlobalCache.MainToolName))
                            {
                                // Only matching shortcuts are rewritten and saved; arguments, icon
                                // and working directory are left as they were.
                                link.TargetPath = installPath + GlobalCache.NewToolVersion + "\\" + GlobalCache.MainToolName;
                                link.Save();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            #region 创建卸载信息

            // The registry writes run after the shortcut update, and any failure, such as missing
            // rights on the machine-wide key, is ignored.
            try
            {
                //解决卸载器启动可能依赖到UninstallInfo注册表路径，只做兼容操作，防止报错
                RegistryHelper tr = new RegistryHelper(@"Software\galteza\UninstallInfo");
                // The empty value is written only when it is absent, so existing data is kept.
                if (tr != null && tr.readREG("UninstallInst") == null)
                {
                    byte[] bs = new byte[] { };
                    tr.writeREG("UninstallInst", bs, RegistryValueKind.None);
                }

                //写卸载信息注册表
                tr = new RegistryHelper(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\CGTool", Registry.LocalMachine);
                if (tr != null)
                {
                    // The key's default value is set to the quoted path of the new executable
                    // followed by /uninstall.
                    tr.writeREG("", "\"" + installPath + GlobalCache.NewToolVersion + "\\" + GlobalCache.MainToolName + "\" /uninstall");
                }
            }
            catch (Exception)
            {

            }

            #endregion
        }

        /// <summary>
        /// UnZipFile reports 1 every 15 files and the MD5 check reports 0, so progress is
        /// accumulated: 97 plus 1 shows 98, and the final 100 always clamps to 100.
        /// </summary>
        void unzipWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProcessValue + e.ProgressPercentage >= 100)
            {
                ProcessValue = 100;
            }
            else
            {
                ProcessValue += e.ProgressPercentage;
            }

            // The shown message appends the accumulated percentage, e.g. "解压完成 100%".
            ProcessMsg = e.UserState.ToString() + " " + ProcessValue + "%";
        }

        /// <summary>
        /// An exception in e.Result goes to Close, which restarts the old tool; any other result
        /// counts as success.
        /// </summary>
        void unzipWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is Exception)
            {
                Close((e.Result as Exception).Message);
            }
            else
            {
                IsSucess = true;
                ProcessMsg = "启动程序";
                // The new executable lives inside the new version folder; after a one-second pause
                // the updater exits with code 0.
                Process.Start(installPath + GlobalCache.NewToolVersion + "\\" + GlobalCache.MainToolName);
                System.Threading.Thread.Sleep(1000);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Hashes the whole downloaded file through GlobalCache.MD5Encrypt; the caller compares the
        /// result with FileMd5 ignoring case.
        /// </summary>
        private string ValidateFileMd5(BackgroundWorker tempWorker, FileInfoData fileData)
        {
            tempWorker.ReportProgress(0, "检查文件完整性...");
            string md5Str = "";

            // The file is read from the temporary folder by name, the same place DownloadFile
            // wrote it.
            using (FileStream fs = new FileStream(installPath + RegistryHelper.TempName + "\\" + fileData.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                Byte[] fsBytes = new Byte[fs.Length];
                fs.Read(fsBytes, 0, fsBytes.Length);
                fs.Flush();
                // The entire file is held in memory for hashing, so memory use equals the archive
                // size.
                md5Str = GlobalCache.MD5Encrypt(fsBytes);
                fs.Close();
            }

            return md5Str;
        }

        /// <summary>
        /// 解压zip
        /// </summary>
        /// <param name="ZipFile"></param>
        /// <param name="TargetDirectory"></param>
        /// <param name="tempWorker"></param>
        /// <param name="OverWrite"></param>
        public void UnZipFile(string ZipFile, string TargetDirectory, BackgroundWorker tempWorker, bool OverWrite = true)
        {
            // A missing target throws, and the unzip worker's catch turns that into a failed
            // update.
            if (!Directory.Exists(TargetDirectory))
            {
                throw new FileNotFoundException("指定的目录: " + TargetDirectory + " 不存在!");
            }
            // The trailing backslash matters for IsInsideDirectory: C:\A\ will not prefix-match
            // C:\AB\x, while C:\A would.
            if (!TargetDirectory.EndsWith("\\"))
            {
                TargetDirectory += "\\";
            }

            // Resolved once so every entry is checked against the same absolute base.
            string fullTargetDirectory = Path.GetFullPath(TargetDirectory);

            using (ZipInputStream zipFilePath = new ZipInputStream(File.OpenRead(ZipFile)))
            {
                zipFilePath.Password = "";

                ZipEntry theEntry;
                int count = 0;

                while ((theEntry = zipFilePath.GetNextEntry()) != null)
                {
                    String directoryName = "";
                    string pathToZip = "";
                    pathToZip = theEntry.Name;

                    // An entry named a/b.txt gives directoryName a\ and fileName b.txt; a
                    // root-level entry gives a lone backslash, which still concatenates into the
                    // target folder.
                    if (pathToZip != "")
                    {
                        directoryName = Path.GetDirectoryName(pathToZip) + "\\";
                    }

                    String fileName = Path.GetFileName(pathToZip);

                    // An entry whose resolved path leaves the target, such as ..\x.dll, is skipped
                    // rather than extracted.
                    if (!IsInsideDirectory(TargetDirectory + directoryName + fileName, fullTargetDirectory))
                    {
                        continue;
                    }

                    if (!Directory.Exists(TargetDirectory + directoryName))
                    {
                        Directory.CreateDirectory(TargetDirectory + directoryName);
                    }

                    // Folder entries end with a slash and so have an empty file name; they only
                    // create the folder above.
                    if (fileName != "")
                    {
                        // An extracted file inside the folder named by RegistryHelper.TempName
                        // whose name contains UpdateDirName is remembered as the new updater path.
                        if (directoryName.TrimEnd('\\').ToLower() == RegistryHelper.TempName && fileName.Contains(RegistryHelper.UpdateDirName))
                        {
                            updateFilePath = TargetDirectory + directoryName + fileName;
                        }

                        // With OverWrite true, the default, every file is written; with false,
                        // existing files are kept and their entry data is not read.
                        if ((File.Exists(TargetDirectory + directoryName + fileName) && OverWrite) || (!File.Exists(TargetDirectory + directoryName + fileName)))
                        {
                            using (FileStream streamWriter = File.Create(TargetDirectory + directoryName + fileName))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = zipFilePath.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                streamWriter.Close();
                            }

                            count++;

                            // Every 15 written files one progress point is reported, so progress
                            // grows slowly for large archives.
                            if (count == 15)
                            {
                                count = 0;
                                int proVal = 1;
                                tempWorker.ReportProgress(proVal, "正在解压");
                            }

                        }
                    }
                }

                zipFilePath.Close();
            }
        }

        /// <summary>
        /// Normalises the path, resolving any .. segments, and checks that it starts with the base
        /// folder, ignoring case as Windows paths do.
        /// </summary>
        private static bool IsInsideDirectory(string path, string fullBaseDirectory)
        {
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBaseDirectory, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region "关闭程序辅助方法"
        /// <summary>
        /// 关闭窗口前的操作
        /// </summary>
        public void Close(string showMsg)
        {
            try
            {
                if (!string.IsNullOrEmpty(showMsg))
                {
                    MessageBox.Show(showMsg);
                }

                // Close can run before installPath is known, so it falls back to the parent of the
                // updater's folder, as CheckVersion does.
                if (string.IsNullOrEmpty(installPath))
                {
                    installPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
                    installPath = installPath.Substring(0, installPath.LastIndexOf("\\") + 1);
                }

                // Removes the partly installed new version folder so the old version stays the
                // only one present.
                if (!string.IsNullOrEmpty(GlobalCache.NewToolVersion) && Directory.Exists(installPath + GlobalCache.NewToolVersion))
                {
                    GlobalCache.DeleteDir(installPath + GlobalCache.NewToolVersion);
                }

                if (Directory.Exists(installPath + RegistryHelper.TempName))
                {
                    GlobalCache.DeleteDir(installPath + RegistryHelper.TempName);
                }

                // Restarts the previous tool from its version folder when it exists, otherwise
                // from directly under the install path.
                if (Directory.Exists(installPath + GlobalCache.CurrentToolVersion))
                {
                    Process.Start(installPath + GlobalCache.CurrentToolVersion + "\\" + GlobalCache.MainToolName);
                }
                else
                {
                    Process.Start(installPath + GlobalCache.MainToolName);
                }
            }
            catch (Exception)
            {
            }

            // All cleanup errors are swallowed above so this shutdown always runs;
            // Dispatcher.Invoke lets workers call Close off the UI thread, and Environment.Exit
            // ends the process even if shutdown does not return.
            Application.Current.Dispatcher.Invoke(new Action(() => Application.Current.Shutdown()));
            Environment.Exit(0);
        }
        #endregion

    }
}

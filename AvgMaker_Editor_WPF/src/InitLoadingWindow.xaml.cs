using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.MessageBox;
using MELSAREL.OSS;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using RENVALOR;
using JalsaRia;
using System.Windows.Interop;
using AvgMaker_Editor_WPF.Root;
using UpdateSoft;

namespace AvgMaker_Editor_WPF
{
	public partial class InitLoadingWindow : System.Windows.Window
	{
		private string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "/Setting.xml";
		/// <summary>
		/// This stays IntPtr.Zero until Window_Loaded stores the handle.
		/// </summary>
		private static System.IntPtr wpfHwnd;//shwndMainWPF
		private System.Xml.XmlDocument settingxml;
		private List<Action> actionlist = new List<Action>();
		private List<string> liststring = new List<string>();
		private BackgroundWorker updateWorker;
		private int stepIndex = 1;//第几步
		private string updateExeSoftName = "";
		private string h5Version = "";
		private bool isAutoUpdate = true;
		[DllImport("user32.dll", CharSet = CharSet.Auto,
			CallingConvention = CallingConvention.StdCall)]
		public static extern int GetWindowThreadProcessId(IntPtr hwnd,
			out int ID);


		public InitLoadingWindow()
		{
			InitializeComponent();
			GlobalTempVar.SinglePlayer = new NAudio.Wave.WaveOutEvent();
			// The background check starts before the window is shown.
			CheckSoftLastVersion();
			GlobalStaticVar.Files.RecordTrackingLocation("1");
		}

		/// <summary>
		/// Window_Loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{//加载
			try
			{
				WindowInteropHelper wndHelper = new WindowInteropHelper(this);
				wpfHwnd = wndHelper.Handle;
			}
			catch (System.Exception)
			{
			}
		}

		private void CheckSoftLastVersion()
		{
			updateWorker = new BackgroundWorker();
			updateWorker.WorkerReportsProgress = true;
			updateWorker.DoWork += updateWorker_DoWork;
			updateWorker.ProgressChanged += updateWorker_ProgressChanged;
			updateWorker.RunWorkerCompleted += updateWorker_RunWorkerCompleted;
			updateWorker.RunWorkerAsync();
		}

		private void updateWorker_DoWork(object sender, DoWorkEventArgs e)
		{//执行
			if (!e.Cancel && updateWorker != null)
			{
				// The reported value is a step number from 1 to 4, not a percentage.
				// updateWorker_ProgressChanged maps it to 10, 20, 30 and 50.
				this.stepIndex = 1;
				this.updateWorker.ReportProgress(stepIndex);
			}
			// settingxml must be loaded before InitWebUrlConfig and InitRegionConfig, which read
			// it.
			if (System.IO.File.Exists(xmlPath))
			{
				try
				{
					this.settingxml = new System.Xml.XmlDocument();
					this.settingxml.Load(xmlPath);
				}
				catch (System.Exception)
				{
				}
			}
			// This loads GlobalStaticVar.settingconfig, which InitH5InfoData reads later, and sets
			// isAutoUpdate, which the completion handler checks.
			InitCoopertionInfo();
			InitSkinFile();
			// This sets BASE_WEBSITE, so it must run before the version requests below build their
			// URLs.
			InitWebUrlConfig();
			System.Threading.Thread.Sleep(100);
			if (!e.Cancel && this.updateWorker != null)
			{
				this.stepIndex = 2;
				this.updateWorker.ReportProgress(stepIndex);
			}
			InitRegionConfig();
			System.Threading.Thread.Sleep(100);
			if (!e.Cancel && this.updateWorker != null)
			{
				this.stepIndex = 3;
				updateWorker.ReportProgress(stepIndex);
			}

			// Pending mall/H5 archives are applied before any version check.
			UnZipOnceUpdateFile();

			// A null result means there is no tool update; RunWorkerCompleted branches on it.
			UpdateInfo updateInfo = UpdateToolHelper.CheckLastVeresion(GlobalTempVar.ToolVersion);
			CheckH5InterpreterLastVersion();
			if (!e.Cancel && this.updateWorker != null)
			{
				this.stepIndex = 4;
				this.updateWorker.ReportProgress(stepIndex);
			}
			System.Threading.Thread.Sleep(100);
			e.Result = updateInfo;
		}

		/// <summary>
		/// 解压一次性下载的MallandH5zip
		/// </summary>
		private void UnZipOnceUpdateFile()
		{
			try
			{
				List<string> updateZipNameList = new List<string>() { "UpdateMallFiles.zip", "UpdateH5Files.zip" };
				foreach (var item in updateZipNameList)
				{
					var zipfilePath = AppDomain.CurrentDomain.BaseDirectory + item;
					if (File.Exists(zipfilePath))
					{
						var tempMallUpdateDirection = AppDomain.CurrentDomain.BaseDirectory + "updateMallAndH5";
						if (!Directory.Exists(tempMallUpdateDirection))
						{
							Directory.CreateDirectory(tempMallUpdateDirection);
						}
						UnZipFile(zipfilePath, tempMallUpdateDirection, "");
						// The archive must contain a top folder named after the zip; for example,
						// "UpdateMallFiles.zip" unpacks to "updateMallAndH5\UpdateMallFiles".
						// Without it, the staging folder and the zip are left in place.
						var temMallDirectoryName = item.Substring(0, item.LastIndexOf("."));
						if (!Directory.Exists(tempMallUpdateDirection + "\\" + temMallDirectoryName))
						{
							continue;
						}
						string[] exeConfigFiles = Directory.GetDirectories(tempMallUpdateDirection + "\\" + temMallDirectoryName);
						string[] exeConfigSubFiles = Directory.GetFiles(tempMallUpdateDirection + "\\" + temMallDirectoryName);
						if (exeConfigFiles != null && exeConfigFiles.Length > 0)
						{
							foreach (string exeConfigFile in exeConfigFiles)
							{
								string floderDir = exeConfigFile.Substring(exeConfigFile.LastIndexOf("\\") + 1);
								// Each top-level folder is merged into the same-named folder under
								// the application directory.
								CopyDirFile(exeConfigFile, AppDomain.CurrentDomain.BaseDirectory + floderDir + "\\");
							}
						}
						if (exeConfigSubFiles != null && exeConfigSubFiles.Length > 0)
						{
							foreach (string exeConfigSubFile in exeConfigSubFiles)
							{
								string fileName = exeConfigSubFile.Substring(exeConfigSubFile.LastIndexOf("\\") + 1);
								File.Copy(exeConfigSubFile, AppDomain.CurrentDomain.BaseDirectory + fileName, true);
							}
						}
						// Removing the zip means it is applied only once. An exception stops the
						// remaining archives.
						DeleteDir(tempMallUpdateDirection);
						File.Delete(zipfilePath);
					}
				}
			}
			catch (Exception e)
			{
				LogClass.RuningLog("更新UpdateH5AndMallFiles.zip出现异常，详细信息：" + e.Message + "\r\n" + e.StackTrace);
			}
		}

		/// <summary>
		/// 直接移动文件到指定目录
		/// </summary>
		/// <param name="sourceDir"></param>
		/// <param name="targetDir"></param>
		private void CopyDirFile(string sourceDir, string targetDir)
		{
			if (!Directory.Exists(sourceDir))
			{
				return;
			}
			if (!Directory.Exists(targetDir))
			{
				Directory.CreateDirectory(targetDir);
			}

			foreach (string fileOrDir in Directory.GetFileSystemEntries(sourceDir))
			{
				if (File.Exists(fileOrDir))             //如果是文件 则复制文件
				{
					FileInfo info = new FileInfo(fileOrDir);
					// The read-only flag is cleared on the source before it is copied.
					if (info.IsReadOnly)
						info.IsReadOnly = false;
					// targetDir must end with a backslash because names are appended directly.
					System.IO.File.Copy(fileOrDir, targetDir + info.Name, true);
				}
				else                               //否则继续递归操作直到是文件为止
				{
					DirectoryInfo dir = new DirectoryInfo(fileOrDir);
					CopyDirFile(fileOrDir, targetDir + dir.Name + "\\");
				}
			}
		}

		/// <summary>
		/// 检查H5引擎版本
		/// </summary>
		private void CheckH5InterpreterLastVersion()
		{
			try
			{
				InitH5InfoData();
				Hashtable hashObj = CheckH5InterpreterVersion();
				if (hashObj != null)
				{
					var tempPath = AppDomain.CurrentDomain.BaseDirectory + "interpreter\\H5\\";
					// down_url sits under data.preview in the response.
					Hashtable dataInfo = RENVALOR.Utils.JsonToHash(hashObj["data"].ToString());
					dataInfo = RENVALOR.Utils.JsonToHash(dataInfo["preview"].ToString());
					if (dataInfo != null && dataInfo.Count > 0 && dataInfo["down_url"] != null && !string.IsNullOrEmpty(dataInfo["down_url"].ToString()))
					{
						WebClient wc = new WebClient();
						string fileName = dataInfo["down_url"].ToString();
						// The local name is the text after the last '/'. For example,
						// ".../p/v2.zip" gives "v2.zip".
						var downFileName = fileName.Substring(fileName.LastIndexOf("/") + 1);
						if (!Directory.Exists(tempPath + "update"))
						{
							Directory.CreateDirectory(tempPath + "update");
						}

						wc.DownloadFile(fileName, tempPath + "update\\" + downFileName);//下载
						if (File.Exists(tempPath + "update\\" + downFileName))
						{
							UnZipFile(tempPath + "update\\" + downFileName, tempPath + "update\\", "");
							string[] updateFiles = Directory.GetDirectories(tempPath + "update\\");
							if (updateFiles != null && updateFiles.Length > 0)
							{
								foreach (var item in updateFiles)
								{
									string folderName = item.Substring(item.LastIndexOf("\\"));
									bool backedUp = false;
									if (Directory.Exists(tempPath + folderName))
									{
										try
										{
											ZipDirectory(tempPath + folderName, tempPath, folderName + "_backup");//备份之前文件
											backedUp = true;
											DeleteDir(tempPath + folderName);
										}
										catch
										{
											//备份如果出现问题则不强制更新目录
										}
									}
									try
									{
										Directory.Move(item, tempPath + folderName);
									}
									catch (Exception)
									{
										// If the move fails after the old folder was removed, the
										// partial folder is cleared and the backup archive is
										// unpacked into tempPath.
										if (backedUp && Directory.Exists(tempPath + folderName))
										{
											DeleteDir(tempPath + folderName);
										}
										if (File.Exists(tempPath + folderName + "_backup.zip"))
										{
											UnZipFile(tempPath + folderName + "_backup.zip", tempPath, "");
										}
									}
									// The backup archive is removed whether the move succeeded or
									// not.
									if (File.Exists(tempPath + folderName + "_backup.zip"))
									{
										File.Delete(tempPath + folderName + "_backup.zip");
									}
								}
							}
						}
						DeleteDir(tempPath + "update");
						UpdateH5InfoData();
						LogClass.RuningLog("更新H5引擎成功，当前版本为：" + h5Version);
					}
				}
			}
			catch (Exception e)
			{
				LogClass.RuningLog("更新H5引擎出现异常，详细信息：" + e.Message + "\r\n" + e.StackTrace);
			}
		}

		/// <summary>
		/// 递归的方式删除目录下的所有文件
		/// </summary>
		/// <param name="dir">文件夹路径</param>
		private static void DeleteDir(string dir)
		{
			if (Directory.Exists(dir)) //如果存在这个文件夹删除之 
			{
				foreach (string d in Directory.GetFileSystemEntries(dir))
				{
					if (File.Exists(d))
					{
						FileInfo fi = new FileInfo(d);
						// File.Delete refuses read-only files, so the flag is cleared first.
						if (fi.IsReadOnly)
							fi.IsReadOnly = false;
						File.Delete(d); //直接删除其中的文件
					}
					else
						DeleteDir(d); //递归删除子文件夹
				}
				Directory.Delete(dir, true); //删除已空文件夹
			}
		}

		/// <summary>
		/// 创建压缩文件
		/// </summary>
		/// <param name="DirectoryToZip">将要压缩的目录</param>
		/// <param name="ZipedPath">压缩完成之后的文件路径</param>
		/// <param name="ZipedFileName">压缩的文件名称,为空的话则使用文件夹名称</param>
		public static void ZipDirectory(string DirectoryToZip, string ZipedPath, string ZipedFileName = "")
		{
			// A missing source throws, and the caller's catch then skips the backup.
			if (!Directory.Exists(DirectoryToZip))
			{
				throw new FileNotFoundException($"指定的目录: {DirectoryToZip} 不存在!");
			}

			// An empty name uses the folder name. For example, "C:\a\bin" with path "C:\a" gives
			// "C:\a\bin.zip".
			using (FileStream ZipFile = File.Create(string.IsNullOrEmpty(ZipedFileName) ? ZipedPath + @"\" + new DirectoryInfo(DirectoryToZip).Name + ".zip" : ZipedPath + @"\" + ZipedFileName + ".zip"))
			{
				using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream s = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(ZipFile))
				{
					ZipSetp(DirectoryToZip, s, "");
				}
			}

		}

		/// <summary>
		/// 压缩文件
		/// </summary>
		/// <param name="strDirectory"></param>
		/// <param name="s"></param>
		/// <param name="parentPath"></param>
		private static void ZipSetp(string strDirectory, ICSharpCode.SharpZipLib.Zip.ZipOutputStream s, string parentPath)
		{
			// A trailing separator is ensured before entries are listed.
			if (strDirectory[strDirectory.Length - 1] != Path.DirectorySeparatorChar)
			{
				strDirectory += Path.DirectorySeparatorChar;
			}
			ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

			foreach (string fileOrDir in Directory.GetFileSystemEntries(strDirectory))
			{
				if (Directory.Exists(fileOrDir))
				{
					// Entry names are relative and backslash-separated with no top folder. For
					// example, bin\x\y.js under root bin becomes "x\y.js".
					string pPath = parentPath;
					pPath += fileOrDir.Substring(fileOrDir.LastIndexOf("\\") + 1);
					pPath += "\\";
					ZipSetp(fileOrDir, s, pPath);
				}

				else
				{
					//打开压缩文件
					using (FileStream fs = File.OpenRead(fileOrDir))
					{

						// Each file is read whole into memory so that Size and Crc can be set
						// before PutNextEntry.
						byte[] buffer = new byte[fs.Length];
						fs.Read(buffer, 0, buffer.Length);
						ICSharpCode.SharpZipLib.Zip.ZipEntry entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(parentPath + fileOrDir.Substring(fileOrDir.LastIndexOf("\\") + 1));

						entry.DateTime = DateTime.Now;
						entry.Size = fs.Length;

						fs.Close();

						// The checksum is reset per file, so each entry's CRC covers only its own
						// bytes.
						crc.Reset();
						crc.Update(buffer);

						entry.Crc = crc.Value;
						s.PutNextEntry(entry);

						s.Write(buffer, 0, buffer.Length);

					}
				}
			}
		}

		/// <summary>
		/// 解压功能(支持加密解压)
		/// </summary>
		/// <param name="ZipFile">待解压缩文件</param>
		/// <param name="TargetDirectory">解压到的目录</param>
		/// <param name="Password">密码</param>
		/// <param name="OverWrite">存在相同文件是否重写</param>
		public static void UnZipFile(string ZipFile, string TargetDirectory, string Password, bool OverWrite = true)
		{
			// The target must already exist; callers create it first.
			if (!Directory.Exists(TargetDirectory))
			{
				throw new FileNotFoundException($"指定的目录: {TargetDirectory} 不存在!");
			}

			// Both paths end in a backslash so the prefix test cannot match a sibling. For
			// example, root "C:\t\" does not prefix "C:\t2\a\".
			if (!TargetDirectory.EndsWith("\\"))
			{
				TargetDirectory += "\\";
			}
			string targetRoot = Path.GetFullPath(TargetDirectory);
			if (!targetRoot.EndsWith("\\"))
			{
				targetRoot += "\\";
			}

			using (System.IO.Stream fs = File.OpenRead(ZipFile))
			{
				using (ICSharpCode.SharpZipLib.Zip.ZipInputStream ZipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(fs))
				{
					ZipStream.Password = Password;
					ICSharpCode.SharpZipLib.Zip.ZipEntry ZipEntry;
					while ((ZipEntry = ZipStream.GetNextEntry()) != null)
					{
						string directoryName = "";
						string pathToZip = "";
						pathToZip = ZipEntry.Name;

						if (pathToZip != "")
						{
							directoryName = Path.GetDirectoryName(pathToZip) + "\\";
						}

						string fileName = Path.GetFileName(pathToZip);

						// An entry is skipped when its folder or its file resolves outside
						// targetRoot, for example a name like "..\x.dll". Nothing is written for
						// it.
						if (!IsInsideDirectory(targetRoot, TargetDirectory + directoryName) || !IsInsideDirectory(targetRoot, TargetDirectory + directoryName + fileName))
						{
							continue;
						}

						Directory.CreateDirectory(TargetDirectory + directoryName);
						// Directory entries have an empty file name and only create their folder.
						if (fileName != "")
						{
							// An existing file is kept when OverWrite is false.
							if ((File.Exists(TargetDirectory + directoryName + fileName) && OverWrite) || (!File.Exists(TargetDirectory + directoryName + fileName)))
							{

								using (System.IO.FileStream streamWriter = File.Create(TargetDirectory + directoryName + fileName))
								{
									// Content is copied in chunks of 2048 bytes until Read returns
									// 0.
									int size = 2048;
									byte[] data = new byte[2048];
									while (true)
									{
										size = ZipStream.Read(data, 0, data.Length);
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
							}
						}
					}
					ZipStream.Close();
				}
			}
		}

		private static bool IsInsideDirectory(string rootFullPath, string path)
		{
			string fullPath = Path.GetFullPath(path);
			// The separator is appended so the root folder itself counts as inside. The comparison
			// ignores case, as Windows paths do.
			if (!fullPath.EndsWith("\\"))
			{
				fullPath += "\\";
			}
			return fullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		///  检查H5引擎版本
		/// </summary>
		private Hashtable CheckH5InterpreterVersion()
		{
			Hashtable info = null;
			try
			{
				WebClient WC = new WebClient();
				WC.Credentials = CredentialCache.DefaultCredentials;
				StringBuilder url = new StringBuilder();
				url.Append(WebClass.BASE_WEBSITE + "/api/tool?action=get_local_preview_ver&nver=" + h5Version);
				url.Append("&sign=" + WebClass.GetSign(url.ToString(), "YOUR_API_SECRET"));
				byte[] buffer = WC.DownloadData(url.ToString());
				// A body shorter than 3 bytes is treated as no answer, and info stays null.
				if (buffer.Length >= 3)
				{
					info = RENVALOR.Utils.JsonToHash(Encoding.UTF8.GetString(buffer));
					if (info != null && info.Count > 0)
					{
						if (info["status"] != null && info["status"].ToString() == "1")   //返回成功更新
						{
							var dataInfo = RENVALOR.Utils.JsonToHash(info["data"].ToString());
							Hashtable preHashObj = RENVALOR.Utils.JsonToHash(dataInfo["preview"].ToString());
							var nH5Version = preHashObj["version"].ToString();
							// When VersionCompare returns true, h5Version takes the server value
							// before the download starts. UpdateH5InfoData later writes it to the
							// config.
							if (WebClass.VersionCompare(h5Version, nH5Version))
							{
								h5Version = nH5Version;
								return info;
							}
							else
								return null;
						}
						else
							return null;
					}
					else
						return null;
				}
			}
			catch (Exception e)
			{
				LogClass.RuningLog("请求H5引擎出现异常，详细信息：" + e.Message + "\r\n" + e.StackTrace);
				return null;
			}
			return info;
		}

		/// <summary>
		///  初始化H5引擎数值
		/// </summary>
		private void InitH5InfoData()
		{
			try
			{
				if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "interpreter\\H5\\bin"))
				{
					GlobalTempVar.IsUseH5Interpreter = true;
					h5Version = "1.0.0.0";
				}
				else
				{
					var isUseNode = GlobalStaticVar.settingconfig.SelectSingleNode("configuration/IsUse");
					var h5VersionNode = GlobalStaticVar.settingconfig.SelectSingleNode("configuration/Version");
					if (isUseNode != null && h5VersionNode != null)
					{
						GlobalTempVar.IsUseH5Interpreter = bool.Parse(isUseNode.InnerText);
						h5Version = h5VersionNode.InnerText;
					}
					else
					{
						GlobalTempVar.IsUseH5Interpreter = true;
						h5Version = "1.0.0.0";
					}
				}
			}
			catch
			{
				//出现异常则不操作
			}
		}

		/// <summary>
		/// 更新H5引擎数值
		/// </summary>
		public void UpdateH5InfoData()
		{
			try
			{
				var isUseNode = GlobalStaticVar.settingconfig.SelectSingleNode("configuration/IsUse");
				var h5VersionNode = GlobalStaticVar.settingconfig.SelectSingleNode("configuration/Version");
				// Values are written only when both nodes exist, but the file is saved in every
				// case.
				if (isUseNode != null && h5VersionNode != null)
				{
					isUseNode.InnerText = GlobalTempVar.IsUseH5Interpreter.ToString();
					h5VersionNode.InnerText = h5Version;
				}
				GlobalStaticVar.settingconfig.Save(GlobalStaticVar.configPath);
			}
			catch
			{
				//出现异常则不操作
			}
		}

		public void CreateNode(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode parentNode, string name, string value)
		{//创建节点
			System.Xml.XmlNode node = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, name, null);
			node.InnerText = value;
			parentNode.AppendChild(node);
		}

		/// <summary>
		/// 检查软件版本
		/// </summary>
		private Hashtable CheckLastVeresion()
		{
			Hashtable info = null;
			try
			{
				WebClient WC = new WebClient();
				WC.Credentials = CredentialCache.DefaultCredentials;
				StringBuilder url = new StringBuilder();
				url.Append(WebClass.BASE_WEBSITE + "/api/tool?action=get_new_version&version=" + GlobalTempVar.ToolVersion);
				url.Append("&sign=" + WebClass.GetSign(url.ToString(), "YOUR_API_SECRET"));
				byte[] buffer = WC.DownloadData(url.ToString());
				if (buffer.Length >= 3)
				{
					info = RENVALOR.Utils.JsonToHash(Encoding.UTF8.GetString(buffer));
					if (info != null && info.Count > 0)
					{
						if (info["status"] != null && info["status"].ToString() == "1")
						{
							var dataInfo = RENVALOR.Utils.JsonToHash(info["data"].ToString());
							Hashtable toolInfo = RENVALOR.Utils.JsonToHash(dataInfo["info"].ToString());
							var newToolVersion = toolInfo["tool_version"].ToString();
							if (WebClass.VersionCompare(GlobalTempVar.ToolVersion, newToolVersion))
							{
								return info;
							}
							else
								return null;
						}
						else if (info["status"] != null && info["status"].ToString() == "-300")
						{
							return info;
						}
						else
							return null;
					}
					else
						return null;
				}
			}
			catch
			{
				return null;
			}
			return info;
		}

		/// <summary>
		/// 进度变化
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void updateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// The step codes come from updateWorker_DoWork. Any other value leaves the bar
			// unchanged.
			if (e.ProgressPercentage == 1)
			{
				progressBar.Value = 10;
				showLabel.Content = LangClass.GetResourceByKey("DIALOG_ZHENGCHUSHIZIYUAN");
			}
			else if (e.ProgressPercentage == 2)
			{
				progressBar.Value = 20;
				showLabel.Content = LangClass.GetResourceByKey("DIALOG_ZHENGCHUSHIYUYAN");
			}
			else if (e.ProgressPercentage == 3)
			{
				progressBar.Value = 30;
				showLabel.Content = LangClass.GetResourceByKey("DIALOG_ZHENGJIANCHARUANJIANBANBEN");
			}
			else if (e.ProgressPercentage == 4)
			{
				progressBar.Value = 50;
				showLabel.Content = LangClass.GetResourceByKey("DIALOG_JIANCHABANBENWAN");
			}
		}

		/// <summary>
		/// 获取当前窗口所属进程ID
		/// </summary>
		public static int GetCurrentProcessID()
		{
			int processId = 0;
			// The handle stored at load is used to look up the owning process id. The id stays 0
			// if the lookup writes nothing.
			GetWindowThreadProcessId(wpfHwnd, out processId);
			return processId;
		}

		/// <summary>
		/// 完成以后操作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				UpdateInfo updateInfo = e.Result as UpdateInfo;
				if (updateInfo != null)
				{
					string installPath = UpdateToolHelper.GetInstallPathAndUpdateFile(out updateExeSoftName);//更新Info
					// The update path runs only when auto-update is on or the update is mandatory.
					// Otherwise the editor opens directly.
					if (isAutoUpdate || updateInfo.IsMustUpdate)
					{
						#region 发送提示信息，是否需要更新
						string[] tempFiles = null;
						bool isSafeFile = false;
						if (Directory.Exists(installPath + "temp"))
						{//判断是否完成下载
							tempFiles = Directory.GetFiles(installPath + "temp");
							if (tempFiles != null && tempFiles.Length > 0)
							{
								foreach (string itemTempFile in tempFiles)
								{
									FileInfo tempInfo = new FileInfo(itemTempFile);
									FileData fileInfo = updateInfo.DownFileList.Where(t => t.FileName.Equals(tempInfo.Name)).FirstOrDefault();
									// A downloaded file counts only if its name contains "update"
									// plus the new version and DownFileList has the same name with
									// the same byte size.
									if (tempInfo.Name.Contains("update" + updateInfo.NewToolVersion) && fileInfo != null && fileInfo.FileSize == tempInfo.Length)
									{
										isSafeFile = true;
										break;
									}
								}
							}
						}
						if (tempFiles != null && tempFiles.Length > 0 && isSafeFile)
						{
							WriteRegeditData(new StringBuilder(updateInfo.UpdateDesc), new StringBuilder(updateInfo.NewToolVersion));
							if (System.IO.File.Exists(updateExeSoftName))
							{
								// The updater gets six fields joined by '|': current version, exe
								// name, process id, website, CG base and new version.
								Process.Start(updateExeSoftName, updateInfo.CurrentToolVersion + "|" + "AvgMaker_Editor_WPF.exe" + "|" + GetCurrentProcessID() + "|" + WebClass.BASE_WEBSITE + "|" + WebClass.BASE_CG + "|" + updateInfo.NewToolVersion);
								this.Close();
								System.Windows.Application.Current.Shutdown();
								Environment.Exit(0);
							}
							else
							{
								BeginReadFromSetting();
							}
						}
						else
						{
							// A non-mandatory update with no complete download skips the dialog
							// entirely.
							if (updateInfo.IsMustUpdate)
							{
								var tipmessage = new TipMessageBox(updateInfo.NewToolVersion, GlobalTempVar.ToolVersion, updateInfo.UpdateDesc, !updateInfo.IsMustUpdate, WebClass.BASE_WEBSITE, WebClass.BASE_CG, GetCurrentProcessID() + "") { Owner = this, ShowInTaskbar = false };
								tipmessage.SetUpdateExe(updateExeSoftName);
								tipmessage.SetUpdateInfo(updateInfo);
								tipmessage.IsMustDownUpdateFile(true);
								tipmessage.ShowDialog();
								// Declining a mandatory update shows a notice and ends the
								// process.
								if (!tipmessage.IsUpdate)
								{
									if (updateInfo.IsMustUpdate)
									{
										MessageBoxEx forcedUpdatemessage = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_BUGENGXINWUFASHIYONG") + "\n\n", 1, 3);
										forcedUpdatemessage.ShowDialog();
										this.Close();
										tipmessage.Close();
										Environment.Exit(0);
									}
									else
									{
										BeginReadFromSetting();
									}
								}
								else
								{
									WriteRegeditData(new StringBuilder(updateInfo.UpdateDesc), new StringBuilder(updateInfo.NewToolVersion));
								}
							}
							else
							{
								BeginReadFromSetting();
							}
						}
						#endregion
					}
					else
					{
						BeginReadFromSetting();
					}
				}
				else
				{
					UpdateToolHelper.GetUpdateExeName();
					BeginReadFromSetting();
				}
			}
			catch (Exception exp)
			{
				// Any failure while handling the result still opens the editor before logging.
				UpdateToolHelper.GetUpdateExeName();
				BeginReadFromSetting();
				LogClass.RuningLog("InitLoadingWindow-updateWorker_RunWorkerCompleted操作异常，详细信息：" + exp.Message + "\r\n堆栈信息：" + exp.StackTrace);
				if (exp.InnerException != null)
				{
					LogClass.RuningLog("InitLoadingWindow-updateWorker_RunWorkerCompleted操作异常，InnerException详细信息：" + exp.InnerException.Message + "\r\n堆栈信息：" + exp.InnerException.StackTrace);
				}
			}
		}

		//写升级信息
		private void WriteRegeditData(StringBuilder sbVersionDesc, StringBuilder sbVersion)
		{
			RegistryHelper regHelper = new RegistryHelper();
			regHelper.writeREG("ORGNewVersion", sbVersion.ToString());
			regHelper.writeREG("ORGNewVersionDesc", sbVersionDesc.ToString());
			regHelper.writeREG("ORGAutoUpdateStatus", "1");
		}

		private void BeginReadFromSetting()
		{
			#region 进入首页预加载内容
			actionlist = new List<Action>();
			liststring = new List<string>();
			actionlist.Add(async () =>
			{
				await System.Threading.Tasks.Task.Delay(1000);
			});
			liststring.Add(ForFunText());
			actionlist.Add(() =>
			{
				// This runs on the window's thread, which owns this window and must create
				// MainWindow.
				this.Dispatcher.Invoke(() =>
				{
					System.Threading.Thread.Sleep(100);
					this.ShowInTaskbar = false;
					// The window is hidden rather than closed, because Window_Closed exits the
					// whole process.
					this.Hide();
					ProjectClass.ToolName = LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_66RPF_GAMEMAKER");
					// Command-line arguments win over the last opened project. An empty value
					// passes null to MainWindow.
					var lastPath = GlobalTempVar.OpenArgs.Length > 0 ? GlobalTempVar.OpenArgs : ProjectClass.GetBeforeProjectPath();
					MainWindow mainWindow = new MainWindow(lastPath.Length > 0 ? lastPath : null);
					mainWindow.Show();
				});
			});
			liststring.Add(LangClass.GetResourceByKey("ORG_AvgMaker_CommonUI_LoadProgressWindow_JIAZAIWANCHENG"));
			AsyncProgressWorker apw = new AsyncProgressWorker(actionlist, liststring);//进度
			apw.BeginWork(() =>
			{
				// The worker's value is added to the current bar value, which starts at 50 after
				// step 4.
				this.progressBar.Value = progressBar.Value + apw.CurrentValue;
				this.showLabel.Content = apw.CurrentTextMessage;
			});
			#endregion

			// statusInit is async void and is not awaited, so the OSS settings may arrive after
			// the main window opens.
			statusInit();
		}

		private async void statusInit()
		{//获取远程URL
			string url2 = WebClass.BASE_CG + "interapi/conf/v2/url/get_loadurl?sign=";
			url2 = WebString.GetFinalInterface(url2);
			string te = await new RENVALOR.AsyncTask.AsyncFetchurlTask().LoadJson(url2);
			if (!string.IsNullOrEmpty(te))
			{
				statusInitSuccess(te);
			}
		}
		private void statusInitSuccess(string te)
		{
			try
			{
				Hashtable ht_1 = WebClass.jsonToHash(te);
				if (ht_1 != null && ht_1.Count > 0 && ht_1["data"] != null)
				{
					Hashtable ht_baseurl = WebClass.jsonToHash(ht_1["data"].ToString());
					if (ht_baseurl != null && ht_baseurl["orange_goods_url"] != null)
					{
						MiniOSS.URL = ht_baseurl["orange_goods_url"].ToString();
					}
					if (ht_baseurl != null && ht_baseurl["cloud_url"] != null)
					{
						WebClass.BASE_CDN = "http://" + ht_baseurl["cloud_url"].ToString();
					}
					if (ht_baseurl != null && ht_baseurl["oss_url"] != null)
					{
						// Brackets, braces and quotes become spaces and the text is split on
						// commas. For example, ["h1","h2"] gives "h1" and "h2" after trimming.
						MiniOSS.OSS_LIST = new List<string>(ht_baseurl["oss_url"].ToString().Replace('{', ' ').Replace('}', ' ').Replace('[', ' ').Replace(']', ' ').Replace("\n", string.Empty).Replace("\r", string.Empty).Replace('"', ' ').Trim().Split(','));
						for (int i = 0; i < MiniOSS.OSS_LIST.Count; i++)
						{
							MiniOSS.OSS_LIST[i] = MiniOSS.OSS_LIST[i].TrimStart().TrimEnd();
						}
						// An index outside the list throws, and the catch below falls back to the
						// default host.
						if (MiniOSS.OSS_LIST[MiniOSS.NOW_OSS] != null)
						{
							MiniOSS.OSS_HOST = MiniOSS.OSS_LIST[MiniOSS.NOW_OSS];
						}
						else
						{
							MiniOSS.OSS_HOST = "oss.aliyuncs.com";
						}
					}
				}

			}
			catch (Exception)
			{
				MiniOSS.OSS_HOST = "oss.aliyuncs.com";
			}
		}

		#region 预加载信息——IdoObject
		/// <summary>
		/// 初始化Web配置
		/// </summary>
		private void InitWebUrlConfig()
		{
			if (File.Exists(xmlPath))
			{
				try
				{
					System.Xml.XmlNode nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseOss");
					// LastChild is the element's text. An empty element throws here, and the catch
					// stops the remaining assignments.
					WebClass.BASE_OSS = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_OSS;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseCdn");
					WebClass.BASE_CDN = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_CDN;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseWebsite");
					WebClass.BASE_WEBSITE = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_WEBSITE;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseCg");
					WebClass.BASE_CG = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_CG;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseCg");
					WebClass.BASE_SUPPORT = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_SUPPORT;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BasePassport");
					WebClass.BASE_PASSPORT = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_PASSPORT;
					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseReport");
					WebClass.BASE_REPORT = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_REPORT;

					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseSensitiveWord");
					WebClass.BASE_SENWORD = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_SENWORD;

					nodekey = this.settingxml.SelectSingleNode("Setting/WebConfig/BaseReportBadWords");
					WebClass.BASE_SENBADWORDS = nodekey != null ? nodekey.LastChild.Value : WebClass.BASE_SENBADWORDS;

					RENVALOR.Utils.VERSION = GlobalTempVar.ToolVersion;
					WebClass.BASE_CGAPI = WebClass.BASE_CG + "api/";
					WebClass.BASE_API = WebClass.BASE_WEBSITE + "api/";
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// 初始化语言资源配置
		/// </summary>
		private void InitRegionConfig()
		{
			if (File.Exists(xmlPath))
			{
				System.Xml.XmlNode nodelang = this.settingxml.SelectSingleNode("Setting/Language");
				if (nodelang != null)
				{
					if (nodelang.LastChild.Value != null)
					{
						LangClass.SwitchLang(nodelang.LastChild.Value);
					}
				}
			}
		}

		/// <summary>
		/// 初始化皮肤
		/// </summary>
		private void InitSkinFile()
		{
			try
			{
				if (File.Exists(GlobalStaticVar.configPath))
				{
					System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
					//根据该文件名加载一个xml文档
					doc.Load(GlobalStaticVar.configPath);
					var skinNode = doc.SelectSingleNode("configuration/SkinPath");
					if (skinNode == null)
					{
						System.Xml.XmlNode rootnode = doc.DocumentElement;
						System.Xml.XmlNode node = doc.CreateElement("SkinPath");//创建新节点
						// This always yields "0", which selects the common style.
						node.InnerText = string.Format("0", 0);
						rootnode.AppendChild(node);
						doc.Save(GlobalStaticVar.configPath);

						(System.Windows.Application.Current as App).AppSkin("\\StaticResource\\Style\\common-style.xaml", RECOURCE_TYPE.SKIN);
					}
					else
					{
						if ((System.Windows.Application.Current as App) != null)
						{
							// "0" selects the common style; any other value selects Skinone.
							if (skinNode.InnerText == "0")
							{
								(System.Windows.Application.Current as App).AppSkin("\\StaticResource\\Style\\common-style.xaml", RECOURCE_TYPE.SKIN);
							}
							else
							{
								(System.Windows.Application.Current as App).AppSkin("\\StaticResource\\Style\\Skinone.xaml", RECOURCE_TYPE.SKIN);
							}
						}
					}
				}
				else
				{
					(System.Windows.Application.Current as App).AppSkin("\\StaticResource\\Style\\common-style.xaml", RECOURCE_TYPE.SKIN);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 初始化合作方信息
		/// </summary>
		private void InitCoopertionInfo()
		{
			try
			{
				if (File.Exists(GlobalStaticVar.configPath))
				{
					GlobalStaticVar.settingconfig.Load(GlobalStaticVar.configPath);
					// The Coopertion node must exist and hold an integer. Otherwise the exception
					// skips the IsAutoUpdate read and the VERSION assignment, and isAutoUpdate
					// keeps its field default of true.
					GlobalStaticVar.cooperativeInfo = System.Convert.ToInt32(GlobalStaticVar.settingconfig.SelectSingleNode("configuration/Coopertion").LastChild.Value.ToString());
					var isAutoUpdateXmlInfo = GlobalStaticVar.settingconfig.SelectSingleNode("configuration/IsAutoUpdate");
					// bool.TryParse writes false into isAutoUpdate when it fails, so the default
					// of true has to be restored here. A missing node also gets true.
					if (isAutoUpdateXmlInfo == null || !bool.TryParse(isAutoUpdateXmlInfo.InnerText.ToString(), out isAutoUpdate))
					{
						isAutoUpdate = true;
					}
				}
				RENVALOR.Utils.VERSION = GlobalTempVar.ToolVersion;
			}
			catch (Exception)
			{
			}
		}

		private string ForFunText()
		{
			string[] strArray = new string[]{
				LangClass.GetResourceByKey("SUIJI_ZAIOUDABIANJI"),
				LangClass.GetResourceByKey("SUIJI_GUANZHUNENGLIANG"),
				LangClass.GetResourceByKey("SUIJI_ZAIKAIZAOTONGDAO"),
				LangClass.GetResourceByKey("SUIJI_ZAIDIANLIANGPINGMU"),
				LangClass.GetResourceByKey("SUIJI_ZAISONGQIAN"),
				LangClass.GetResourceByKey("SUIJI_ZAICHAKANSIJIAO")
			};
			Random rd = new Random();
			// The upper bound is exclusive, so the index runs from 0 to 5.
			string result = strArray[rd.Next(0, strArray.Length)];
			return result;
		}

		#endregion

		private void Window_Closed(object sender, EventArgs e)
		{
			// Closing this window ends the whole process.
			System.Environment.Exit(0);
		}
	}
}

/*
 * Downloads a cloud-hosted project into SavePath from a dialog that shows progress, then rebuilds
 * the editable story file and raises CompleteLoadDataEvent. When isNew is set, a dedicated thread
 * fetches the user's private files from cloud storage with CloudClass. Once they are all counted,
 * BackgroundWorkers fetch the shared files from the CDN. Otherwise a worker reads the file list
 * from a published Map.bin and fetches the listed files from the CDN, and a second thread merges
 * the newest story with the downloaded Game.bin. All paths share successCount and fileCount for
 * progress, and they finish by closing the window, usually after CopyBaseFile.
 */
using MELSAREL;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.Root;
using MELSAREL.MessageBox;
using MELSAREL.User;
using MELSAREL.User.Cloud;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using AvgMaker_Editor_WPF.Root;
using RENVALOR;
using JalsaRia;

using Application = System.Windows.Forms.Application;
using DataFormats = System.Windows.Forms.DataFormats;
using MessageBox = MELSAREL.MessageBox.MELSARELMessageBox;

namespace AvgMaker_Editor_WPF.Dialog
{
	/// <summary>
	/// Raised by CopyBaseFile with the path of the avgEditor.avgmakerONew marker written into the
	/// save folder, the isInvoke flag passed to CopyBaseFile, and always true for the last
	/// argument.
	/// </summary>
	public delegate void SuccessCompleteLoadCloudData(string projectPath, bool isInvoke, bool IsRefreshTree);

	/// <summary>
	///     DownPro.xaml 的交互逻辑
	/// </summary>
	public partial class DownPro : BaseWindow
	{
		private int UID;
		/// <summary>
		/// Denominator for the progress bar. Each formula divides by fileCount + 1, so one extra
		/// slot is kept for the story file.
		/// </summary>
		private int fileCount;
		/// <summary>
		/// Every worker started by this dialog is added here so that clearTask can cancel them all
		/// when the window closes. Retries remove the failed worker and add its replacement.
		/// </summary>
		private List<BackgroundWorker> downFileTaskList = new List<BackgroundWorker>();

		private string GUID;
		private Hashtable htGUID = new Hashtable();
		private string Version;
		private string SavePath;
		/// <summary>
		/// Set to true only by CopyBaseFile, so callers can tell after the dialog closes whether
		/// the project files were put in place.
		/// </summary>
		public bool isOk = false;
		private bool isNew;
		/// <summary>
		/// When true, only the game data and the story are fetched instead of every project file,
		/// and finishing opens the folder through WebClass.OpenNetwork instead of CopyBaseFile.
		/// </summary>
		private bool isDownStroy = true;
		private ProjectItem projectItem;
		private List<JalsaRia.CloudOpen.FileItem2> allOtherFileList;
		/// <summary>
		/// Incremented from several worker threads through Interlocked. It is also reset and
		/// incremented directly on the download thread and the UI thread.
		/// </summary>
		private int successCount = 0;
		private List<FileItem> DataList;
		private Thread thread;
		private string newStory;

		public DownPro()
		{
			InitializeComponent();
		}

		/// <summary>
		/// For a new project the uid and guid arguments are replaced by the signed-in user's UID
		/// and cpi.Guid, so cpi must be given whenever isNew is true.
		/// </summary>
		public DownPro(int uid, string guid, string ver, string path, bool isNew = false, ProjectItem cpi = null, bool isDownStory = true)
		{
			InitializeComponent();


			UID = uid;
			GUID = guid;
			Version = ver;
			SavePath = path;
			isDownStroy = isDownStory;

			projectItem = cpi;
			if (isNew)
			{
				UID = GlobalStaticVar.userInfo.UID;
				GUID = projectItem.Guid;
				this.isNew = isNew;
			}

			// The bucket field initializer runs before this body, so this override to the test
			// bucket is the value that GetNewDownStoryName and downDataFile later use.
			if (WebClass.BASE_CG.IndexOf("test") != -1)
			{
				bucket = "test-ouser";
			}
		}

		private string bucket = "ouser";

		public event SuccessCompleteLoadCloudData CompleteLoadDataEvent;

		/// <summary>
		/// CancelAsync only sets CancellationPending, and workers check it after their download
		/// returns, so an in-flight request still completes but its bytes are discarded. Both
		/// threads are aborted instead.
		/// </summary>
		private void BaseWindow_Closed(object sender, EventArgs e)
		{
			if (thread != null)
			{
				thread.Abort();
			}

			clearTask();
		}

		private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
		{
			LblTitle = LangClass.GetResourceByKey("DIALOG_XIAZAIJINDU");
			successCount = 0;
			// projectItem is dereferenced in both modes, so a null cpi throws here even when isNew
			// is false.
			files = projectItem.FileList;

			// storyList is built from the project's own file list before either branch runs. The
			// non-new branch later replaces files with the Map.bin list but keeps this storyList.
			GetStoryList();

			if (isNew)
			{
				// Starts as the full count; downNewProject then subtracts one for every private
				// file, leaving the number of files that are not marked "0".
				fileCount = files.Count;
				successCount = 0;
				downNewProject();
			}
			else
			{
				lblText.Content = LangClass.GetResourceByKey("DIALOG_XIAZAIWENJIANLIEBIAO");

				BackgroundWorker bgWorker = new BackgroundWorker();
				bgWorker.WorkerReportsProgress = true;
				bgWorker.WorkerSupportsCancellation = true;
				bgWorker.DoWork += AftMapbin_eventSuccess;
				bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
				bgWorker.RunWorkerAsync();

				downFileTaskList.Add(bgWorker);
			}
		}

		private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Runs on a worker thread. It fetches the published Map.bin for this GUID and version,
		/// turns it into the file list, and starts the per-file downloads.
		/// </summary>
		private void AftMapbin_eventSuccess(object sender, DoWorkEventArgs args)
		{
			if (((BackgroundWorker) sender).CancellationPending)
			{
				args.Cancel = true;
				return;
			}

			string url = WebClass.BASE_CDN + "/web/" + GUID + "/" + Version + "/Map.bin";

			int resultCo = 0;
			byte[] bt = WebClass.GetURLResponseByte(url, out resultCo);
			// A null response means the version could not be fetched. The message and Close must
			// go through the Dispatcher because this code is not on the UI thread.
			if (bt == null)
			{
				Dispatcher.Invoke(() =>
				{
					MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
						LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("COMMON_DAKAISHIBAI") + "\n\n" + LangClass.GetResourceByKey("DIALOG_XIAZAISHIBAIHUOWEIFABU"),
						MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.OK);
					msg.ShowDialog();
					Close();
				});
				return;
			}
			else
			{
				files = GetFileItems(bt);

				fileCount = files.Count;
			}

			DownVerFile(args);
		}

		/// <summary>
		/// Starts one worker per selected file. Each worker receives an array of CDN URL, remote
		/// name and retry count, and the retry count starts at "0".
		/// </summary>
		private void DownVerFile(DoWorkEventArgs args)
		{
			successCount = 0;

			foreach (FileItem file in files)
			{
				// In story mode only the first entry whose name contains the lowercase "game.bin"
				// is downloaded, and the break below stops after it. Otherwise every entry is
				// taken.
				if (!isDownStroy || file.Name.IndexOf("game.bin") != -1)
				{
					BackgroundWorker bgWorker = new BackgroundWorker();
					bgWorker.WorkerReportsProgress = true;
					bgWorker.WorkerSupportsCancellation = true;
					bgWorker.DoWork += aftDownFile_DoWork;
					bgWorker.RunWorkerCompleted += BgWorker_RunWorkerCompleted;
					// Shared files are addressed by content hash. For an Md5 beginning "ab12…",
					// the URL is BASE_CDN/shareres/ab/ab12….
					string[] pars = new string[] {WebClass.BASE_CDN + "/shareres/" + file.Md5.Substring(0, 2) + "/" + file.Md5,
						file.Name, "0"};
					bgWorker.RunWorkerAsync(pars);
					downFileTaskList.Add(bgWorker);

					if (isDownStroy)
					{
						break;
					}
				}
			}
		}

		private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			((BackgroundWorker) sender).Dispose();
		}

		/// <summary>
		/// 已文件内容命名保存文件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void aftDownFile_DoWork(object sender, DoWorkEventArgs args)
		{
			// way holds the URL, the remote file name and the retry count as text, in that order,
			// as built by DownVerFile or reStart.
			string[] way = (string[]) args.Argument;
			int resultCo = 0;
			byte[] bt = WebClass.GetURLResponseByte(way[0], out resultCo);

			// Cancellation is checked only after the blocking download, so a closed window
			// discards the result instead of writing it.
			if (((BackgroundWorker) sender).CancellationPending)
			{
				args.Cancel = true;
				return;
			}

			if (bt != null)
			{
				// Non-new names arrive with forward slashes, so they are converted before only the
				// folder casing is normalised. New-project names also have the GUID prefix removed
				// in GetSaveName.
				string saveName = isNew ? GetSaveName(way[1]) : GetFileSaveName(way[1].Replace('/', '\\'));
				string saveFile = SavePath + saveName;
				FileClass.BuildDir(FileClass.GetFilePath(saveFile));

				if (FileClass.ByteToFile(saveFile, bt))
				{
					// Only a successful write counts. A failed write neither counts nor retries.
					Interlocked.Increment(ref successCount);
					showProResult(saveName);
				}
			}
			else
			{
				// A null download goes to reStart, which either schedules another attempt or gives
				// up and counts the file.
				reStart(way, sender);
			}
		}

		/// <summary>
		/// 如果下載文件失敗重新下載。
		/// </summary>
		/// <param name="urlFileName"></param>
		/// <param name="sender"></param>
		private void reStart(string[] urlFileName, object sender)
		{
			// A null user session is treated as a lost login. All workers are cancelled and the
			// window closes, and isOpen makes sure that the warning is shown at most once even
			// when several workers fail together.
			if (GlobalStaticVar.userInfo == null)
			{
				this.clearTask();

				Dispatcher.Invoke(() =>
				{
					if (!isOpen)
					{
						MessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
							LangClass.GetResourceByKey("RELEASE_LIANJIECHONGDUAN") /*"登陆超时，请重新登陆"*/);
					}

					isOpen = true;
					this.Close();
				});
				return;
			}

			// The retry count travels as the third array element. A value that cannot be parsed
			// leaves i at 0.
			int i = 0;
			int.TryParse(urlFileName[2], out i);
			BackgroundWorker bgWorker = (BackgroundWorker) sender;
			if (bgWorker != null)
			{
				bgWorker.CancelAsync();
				downFileTaskList.Remove(bgWorker);
			}

			// Attempts are numbered 0 to 3. When the attempt carrying "3" fails, i is 3 and the
			// file is given up, so each file gets at most four requests.
			if (i >= 3)
			{
				// A file that is given up is still counted, so the progress total can still be
				// reached and the dialog can finish without that file.
				Interlocked.Increment(ref successCount);

				string saveName = isNew ? GetSaveName(urlFileName[1]) : GetFileSaveName(urlFileName[1].Replace('/', '\\'));

				if (isNew)
				{
					setBarRes(saveName);
				}
				else
				{
					showProResult(saveName);
				}
				return;
			}

			i++;

			BackgroundWorker downAgainWork = new BackgroundWorker();
			downAgainWork.WorkerReportsProgress = true;
			downAgainWork.WorkerSupportsCancellation = true;
			// The retry uses the same handler family as the first attempt, so its success still
			// drives setBarRes for new projects and showProResult otherwise.
			downAgainWork.DoWork += isNew ? (DoWorkEventHandler) aftDownNewFile_DoWork : aftDownFile_DoWork;
			string[] pars = new string[] {urlFileName[0], urlFileName[1], i.ToString()};
			downAgainWork.RunWorkerAsync(pars);
			downFileTaskList.Add(downAgainWork);
		}

		private void showProResult(string name)
		{
			// In story mode exactly one file is fetched. Forcing both counters to 1 gives
			// 1/(1+1)*100 = 50%, shows "1/2" and immediately meets the completion test below.
			if (isDownStroy)
			{
				fileCount = successCount = 1;
			}

			// Example with 10 files after the tenth success: (int)(10/11.0*100) = 90, so the bar
			// never reaches 100 before the story step. A result over 100 means a late extra count
			// and is ignored.
			int result = (int) (successCount / (double) (fileCount + 1) * 100);
			if (result > 100)
			{
				return;
			}

			Dispatcher.Invoke(() =>
			{
				progressBar.Value = result;
				lblMsg.Content = successCount + "/" + (fileCount + 1);
				lblText.Content = LangClass.GetResourceByKey("DIALOG_ZHENGZAIXIAZAI") + name;

				// Once every listed file is in, the label jumps to the full total and the story
				// download and merge start on eeThread, away from the UI thread.
				if (successCount >= fileCount)
				{
					lblMsg.Content = (fileCount + 1) + "/" + (fileCount + 1);
					lblText.Content = LangClass.GetResourceByKey("DIALOG_ZHENGZAIXIAZAI") + "Data/StoryNew.data";
					eeThread = new Thread(GetDownStory);
					eeThread.IsBackground = true;
					eeThread.Start();
				}
			});
		}

		/// <summary>
		/// Must run after Game.bin is on disk, because setBar2 reads Data\Game.bin and the story
		/// file that GetNewDownStoryName has just written.
		/// </summary>
		public void GetDownStory()
		{
			GetNewDownStoryName();

			setBar2();
		}

		/// <summary>
		/// Downloads the newest story from the user's cloud folder and checks that it can be read.
		/// If it cannot, it falls back to the next newest one not yet tried, with up to three
		/// replacements, and returns the last name tried.
		/// </summary>
		public string GetNewDownStoryName()
		{
			CloudClass cc = new CloudClass();
			string story = GetStoryName(storyList);
			List<string> old = new List<string>();
			old.Add(story);

			byte[] bt = cc.Down_file(UID + "/" + story, bucket);
			string savePath = "";

			// The name decides the format: names containing "StoryNew" are stored as
			// Data\StoryNew.data and read by loadEntity, and all others as Data\Story.data and
			// read through DataCompatibility.
			if (story.Contains("StoryNew"))
			{
				savePath = SavePath + "Data\\StoryNew.data";
			}
			else
			{
				savePath = SavePath + "Data\\Story.data";
			}

			FileClass.BuildDir(SavePath + "\\Data");

			FileClass.ByteToFile(savePath, bt);
			int count = 0;

			if (story.Contains("StoryNew"))
			{
				isOldData = false;

				// loadEntity returns null for a missing, empty or unreadable file. Each
				// replacement is written to StoryNew.data whatever its name, and the loop stops
				// after three replacements even if the last one still fails.
				while (loadEntity(savePath) == null)
				{
					story = GetStoryName(storyList, old);
					old.Add(story);
					bt = cc.Down_file(UID + "/" + story, bucket);
					FileClass.BuildDir(SavePath + "\\Data");
					FileClass.ByteToFile(SavePath + "Data\\StoryNew.data", bt);
					count++;
					if (count >= 3)
					{
						break;
					}
				}
			}
			else
			{
				isOldData = true;

				// The old format is checked by DataCompatibility.DataCom on the save folder. Null
				// means the data could not be converted, which triggers the same limit of three
				// replacements.
				while (DataCompatibility.DataCom(SavePath, true) == null)
				{
					story = GetStoryName(storyList, old);
					old.Add(story);
					bt = cc.Down_file(UID + "/" + story, bucket);
					FileClass.BuildDir(SavePath + "\\Data");
					FileClass.ByteToFile(SavePath + "Data\\Story.data", bt);
					count++;
					if (count >= 3)
					{
						break;
					}
				}
			}

			return story;
		}

		private bool isOldData;
		/// <summary>
		/// Reads a binary-serialized object from the file and returns null on any exception, which
		/// callers use as the only failure signal.
		/// </summary>
		public static object loadEntity(string FileName)
		{
			object newObj = null;
			try
			{
				IFormatter objRead = new BinaryFormatter();
				using (Stream objFs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					newObj = objRead.Deserialize(objFs); objFs.Close();
				}
			}
			catch (Exception) { }
			return newObj;
		}

		/// <summary>
		/// Picks, among the entries of the storyList field, the one whose cloud modification date
		/// is latest. The storys argument is only checked for null or emptiness. Names listed in
		/// noCompare are skipped.
		/// </summary>
		private string GetStoryName(List<FileItem> storys, List<string> noCompare = null)
		{
			// This default is returned when the list is empty or when every candidate is excluded,
			// because no date then beats the 1900-01-01 start.
			string storyname = "StoryNew0.data";

			if (storys == null || storys.Count == 0)
			{
				return storyname;
			}

			DateTime dt = new DateTime(1900, 1, 1);
			CloudClass cc = new CloudClass();

			foreach (FileItem s in storyList)
			{
				if (noCompare != null && noCompare.IndexOf(s.Name) != -1)
				{
					continue;
				}

				string bucket = "ouser";
				if (WebClass.BASE_WEBSITE.IndexOf("test") != -1)
				{
					bucket = "test-ouser";
				}

				// One cloud date query is made per candidate. The first element of the returned
				// array is taken as the file's DateTime.
				DateTime dateTime = (DateTime) ((object[]) cc.Get_file_date(bucket, UID + "/" + s.Name))[0];
				if (DateTime.Compare(dateTime, dt) > 0)
				{
					dt = dateTime;
					storyname = s.Name;
				}
			}

			return storyname;
		}

		/// <summary>
		/// Merges the freshly downloaded Game.bin into the downloaded story data. System,
		/// Screen_hash and Story_tree come from the game data, while CUI names and each story
		/// node's IsHard, Order and ParentId come from the old data. The result is saved as
		/// StoryNew.data and the window closes.
		/// </summary>
		private void setBar2()
		{
			try
			{
				// The story data may be absent or unreadable. In that case an empty MainProject
				// stands in, so the merge below still produces a file.
				MainProject newData = new MainProject(new DataReader(SavePath + "Data\\Game.bin"));
				MainProject oldData = null;

				if (isOldData)
				{
					oldData = DataCompatibility.DataCom(SavePath, true);
				}
				else
				{
					oldData = (MainProject)loadEntity(SavePath + "Data\\StoryNew.data");
				}

				if (newData != null)
				{
					if (oldData == null)
					{
						oldData = new MainProject();
					}

					#region 还原cui

					// CUI names are restored by position only up to the shorter list. With 5 new
					// entries and 3 old ones, entries 0–2 get the old names and entries 3–4 keep
					// theirs.
					if (newData.System.CUIList != null)
					{
                        for (int i = 0; i < newData.System.CUIList.Count; i++)
                        {
							if (i >= oldData.System.CUIList.Count)
							{
								break;
							}

							newData.System.CUIList[i].Name = oldData.System.CUIList[i].Name;
                        }
						
					}

					// The whole System block is replaced by a deep copy from the game data after
					// the names above are patched into it, so the restored names survive.
					oldData.System = (SystemData)ProjectClass.DeepCopy(newData.System);

					#endregion

					oldData.gameVersion = newData.gameVersion;

					// A node with no match by Id in the old tree defaults to IsHard true. A node
					// with a match takes back the old IsHard, Order and ParentId.
					for (int i = 0; i < newData.Story_tree.List.Count; i++)
					{
						newData.Story_tree.List[i].IsHard = true;

						for (int j = 0; j < oldData.Story_tree.List.Count; j++)
						{
							if (newData.Story_tree.List[i].Id == oldData.Story_tree.List[j].Id)
							{
								newData.Story_tree.List[i].IsHard = oldData.Story_tree.List[j].IsHard;
								newData.Story_tree.List[i].Order = oldData.Story_tree.List[j].Order;
								newData.Story_tree.List[i].ParentId = oldData.Story_tree.List[j].ParentId;
							}
						}
					}

					// The project ID is always forced to the GUID being downloaded, so only an
					// empty GUID can leave it empty in the check below.
					if (oldData.ProjectHeader.ID == null || oldData.ProjectHeader.ID == "" || oldData.ProjectHeader.ID != GUID)
					{
						oldData.ProjectHeader.ID = GUID;
					}

					// This return skips the final Close, so the dialog stays open behind the error
					// message.
					if (oldData.ProjectHeader.ID == null || oldData.ProjectHeader.ID == "")
					{
						Dispatcher.Invoke(() =>
						{

							Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_DAKAITISHI"), LangClass.GetResourceByKey("COMMON_DAKAISHIBAI"),
								LangClass.GetResourceByKey("DIALOG_HUOQUBIAOSHICUOWU") + "\n\n" + LangClass.GetResourceByKey("DIALOG_GUANBICHONGXINDAKAI"), MELSARELMessageBoxIcon.Error,
								MELSARELMessageBoxButtons.None);
							msg.Owner = this;
							msg.ShowDialog();
						});
						return;
					}

					oldData.Screen_hash = (ScreenHash)ProjectClass.DeepCopy(newData.Screen_hash);

					oldData.Story_tree = (StoryTree)ProjectClass.DeepCopy(newData.Story_tree);

					// A successful save either opens the folder in story mode or writes the base
					// files and raises CompleteLoadDataEvent. Either way the window is then closed
					// at the end.
					if (SaveStory(SavePath + "Data\\StoryNew.data", oldData))
					{
						if (isDownStroy)
						{
							WebClass.OpenNetwork(SavePath);
						}
						else
						{
							CopyBaseFile(true);
						}
					}
					else
					{
						Dispatcher.Invoke(() =>
						{

							Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_DAKAITISHI"), LangClass.GetResourceByKey("DIALOG_QINGCHONGSHI"),
								LangClass.GetResourceByKey("COMMON_DAKAISHIBAI") + "\n\n" + LangClass.GetResourceByKey("DIALOG_XIAZAISNSHIBAI"), MELSARELMessageBoxIcon.Error,
								MELSARELMessageBoxButtons.None);
							msg.Owner = this;
							msg.ShowDialog();
						});
					}
				}
				else
				{
					Dispatcher.Invoke(() =>
					{

						Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_DAKAITISHI"), LangClass.GetResourceByKey("COMMON_DAKAISHIBAI"),
							LangClass.GetResourceByKey("DIALOG_YOUXIBANBENJIU") + "\n\n" + LangClass.GetResourceByKey("DIALOG_WUFAZHAOHUIGONGCHENGSHUJU"), MELSARELMessageBoxIcon.Error,
							MELSARELMessageBoxButtons.None);
						msg.Owner = this;
						msg.ShowDialog();
					});
				}
			}
			catch (Exception)
			{
				Dispatcher.Invoke(() =>
				{
					MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_DAKAITISHI"), LangClass.GetResourceByKey("COMMON_DAKAISHIBAI"),
						LangClass.GetResourceByKey("DIALOG_YOUXIBANBENJIU") + "\n\n" + LangClass.GetResourceByKey("DIALOG_WUFAZHAOHUIGONGCHENGSHUJU"), MELSARELMessageBoxIcon.Error,
						MELSARELMessageBoxButtons.None);
					msg.ShowDialog();
				});
			}

			Dispatcher.Invoke(() =>
			{
				this.Close();
			});
		}

		/// <summary>
		/// Runs on thread for new projects. It fetches the newest story, then downloads each
		/// private file in DataList with CloudClass, updating progress through setBar1. The final
		/// setBar1 call after the loop starts the shared-file phase.
		/// </summary>
		private void downDataFile()
		{
			successCount = 0;
			// 进度按工程的全部文件计：先是用户文件，然后逐个数已有的用户文件和下载完的共享文件
			fileCount = files.Count;

			try
			{
				setBar1(LangClass.GetResourceByKey("DIALOG_ZHONGYAOSHUJUNAIXINDENGDAI"));
				newStory = FileClass.GetFileName(GetNewDownStoryName());
				// If neither story format was written, continuing would leave nothing to open, so
				// the thread aborts itself after the message.
				if (!File.Exists(SavePath + "Data\\StoryNew.data") && !File.Exists(SavePath + "Data\\Story.data"))
				{
					Dispatcher.Invoke(() =>
					{
						Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
							LangClass.GetResourceByKey("FILEEMPTYTIP")/*"状态文件为空，无法继续下载工程，请重新下载！"*/, MELSARELMessageBoxIcon.Information,
							MELSARELMessageBoxButtons.OK);
						msg.Owner = TempVar.MainForm;
						msg.Topmost = true;
						msg.ShowDialog();
					});

					thread.Abort();
					return;
				}
				foreach (FileItem f in DataList)
				{
					string saveName = GetSaveName(f.Name);
					CloudClass cc = new CloudClass();

					// In story mode only Game.bin and the chosen story file are fetched. setBar1
					// closes the window when successCount reaches 2.
					if (isDownStroy)
					{
						if (f.Name.IndexOf("Game.bin") != -1 || f.Name.IndexOf(newStory) != -1)
						{
							setBar1(saveName);
							byte[] bt = cc.Down_file(UID + "/" + f.Name, bucket);
							FileClass.BuildDir(SavePath + "\\" + FileClass.GetFilePath(saveName));
							FileClass.ByteToFile(SavePath + "\\" + saveName, bt);

							successCount++;
						}
					}
					else
					{
						// Story files, web.jpg, Map.bin and font entries are not downloaded here
						// but are counted, so the total still matches DataList.Count.
						bool storyflag = f.Name.IndexOf("other/Story") != -1;
						bool typefalg = f.Name.IndexOf("web/web.jpg") != -1 || f.Name.IndexOf("Map.bin") != -1 || f.Name.IndexOf("font") != -1 || saveName.IndexOf("Font") != -1;

						if (storyflag || typefalg)
						{
							if (isOldData)
							{
								setBar1("Data\\Story.data");
							}
							else
							{
								setBar1("Data\\StoryNew.data");
							}

							successCount++;
						}
						else
						{
							// These names are moved under Data whatever folder they came from. The
							// three checks are independent because "MallNew.bin" does not contain
							// "Mall.bin".
							if (saveName.Contains("Mall.bin"))
							{
								saveName = "Data\\Mall.bin";
							}
							if (saveName.Contains("End.bin"))
							{
								saveName = "Data\\End.bin";
							}
							if (saveName.Contains("MallNew.bin"))
							{
								saveName = "Data\\MallNew.bin";
							}

							setBar1(saveName);

							byte[] bt = cc.Down_file(UID + "/" + f.Name, bucket);
							FileClass.BuildDir(SavePath + "\\" + FileClass.GetFilePath(saveName));
							FileClass.ByteToFile(SavePath + "\\" + saveName, bt);

							successCount++;
						}
					}
				}

				setBar1(LangClass.GetResourceByKey("SAVINGPROJECT"));
			}
			catch
			{
				Dispatcher.Invoke(() =>
				{
					Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
						LangClass.GetResourceByKey("LOADDATAEXCEPTIONALLY"), MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.OK);
					msg.Owner = TempVar.MainForm;
					msg.Topmost = true;
					msg.ShowDialog();
				});
				thread.Abort();
			}
		}

        /// <summary>
        /// setBar1 is called before each successCount++ and once more after the loop. It therefore
        /// sees 0…n-1 during downloads and n on the last call, which is what triggers the
        /// completion branches.
        /// </summary>
        private void setBar1(string msg)
		{
			Dispatcher.Invoke(() =>
			{
				if (isDownStroy)
				{
					// Example: after Game.bin the final call shows 1/2 at 50%. When both files are
					// in, it shows 2/2, opens the folder and closes.
					progressBar.Value = (int) (successCount / 2.0 * 100);
					lblMsg.Content = successCount + "/2";
					lblText.Content = LangClass.GetResourceByKey("DOWNING") + msg;
					if (successCount == 2)
					{
						WebClass.OpenNetwork(SavePath);
						Close();
					}
				}
				else
				{
					int result = (int) (successCount / (double) (fileCount + 1) * 100);
					if (result > 100)
					{
						return;
					}

					progressBar.Value = result;
					lblMsg.Content = successCount + "/" + (fileCount + 1);
					lblText.Content = LangClass.GetResourceByKey("DOWNING") + msg;

					// When every private file has been counted, the count restarts from 0 against
					// the full fileCount. Private files are counted again here without
					// downloading, and shared files are started as CDN workers that report through
					// setBarRes.
					if (successCount >= DataList.Count)
					{
						
						lblMsg.Content = (fileCount + 1) + "/" + (fileCount + 1);
						// After this reset setBarRes counts up to files.Count. Example with 3
						// private and 2 shared files: the private files bring it to 3/5, and the
						// two shared downloads finish it at 5/5.
						successCount = 0;
						if (files.Count - DataList.Count == 0)
						{
							CopyBaseFile(false);
							Close();
						}

						foreach (FileItem file in files)
						{
							if (DataList.IndexOf(file) != -1)
							{
								if (GlobalStaticVar.userInfo == null)
								{
									if (!isOpen)
									{
										MessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
											LangClass.GetResourceByKey("DIALOG_LIANJIEZHONGDUANCHONGXINDENGLU"));
									}

									isOpen = true;
									Close();
									return;
								}

								Interlocked.Increment(ref successCount);
								if (isOldData)
								{
									setBarRes("Data\\Story.data");
								}
								else
								{
									setBarRes("Data\\StoryNew.data");
								}
							}
							else if (file.Shared == "1")
							{
								BackgroundWorker bgWorker1 = new BackgroundWorker();
								bgWorker1.WorkerReportsProgress = true;
								bgWorker1.WorkerSupportsCancellation = true;
								bgWorker1.DoWork += aftDownNewFile_DoWork;
								string[] pars = new string[] {WebClass.BASE_CDN + "/shareres/" + file.Md5.Substring(0, 2) + "/" + file.Md5,
									file.Name, "0"};
								bgWorker1.RunWorkerAsync(pars);
								downFileTaskList.Add(bgWorker1);
							}
						}
					}
				}
			});
		}


		/// <summary>
		///     正在下载的方法，当有文件下载的时候调用此方法显示下载进度和当前文件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void aftDownNewFile_DoWork(object sender, DoWorkEventArgs args)
		{
			// Same as aftDownFile_DoWork, except that success is reported to setBarRes, which
			// finishes the project once the full file count is reached.
			string[] way = (string[]) args.Argument;
			int resultCo = 0;
			byte[] bt = WebClass.GetURLResponseByte(way[0], out resultCo);

			if (((BackgroundWorker) sender).CancellationPending)
			{
				args.Cancel = true;
				return;
			}

			if (bt != null)
			{
				string saveName = isNew ? GetSaveName(way[1]) : GetFileSaveName(way[1].Replace('/', '\\'));
				string saveFile = SavePath + saveName;
				FileClass.BuildDir(FileClass.GetFilePath(saveFile));

				if (FileClass.ByteToFile(saveFile, bt))
				{
					Interlocked.Increment(ref successCount);
					setBarRes(saveName);
				}
			}
			else
			{
				reStart(way, sender);
			}
		}




		private void setBarRes(string msg)
		{
			Dispatcher.Invoke(() =>
			{
				// Runs on the UI thread. Once successCount reaches fileCount the base files are
				// written, CompleteLoadDataEvent is raised without isInvoke, and the window
				// closes.
				int result = (int) (successCount / (double) (fileCount + 1) * 100);
				if (result > 100)
				{
					return;
				}

				progressBar.Value = result;
				lblMsg.Content = successCount + "/" + fileCount;
				lblText.Content = LangClass.GetResourceByKey("DOWNING") + msg;
				if (successCount >= fileCount)
				{
					lblMsg.Content = successCount + "/" + successCount;
					CopyBaseFile(false);
					Close();
				}
			});

		}


		/// <summary>
		/// Runs on the UI thread from BaseWindow_Loaded. It separates private files (Shared "0")
		/// into DataList and storyList and then starts downDataFile on a background thread.
		/// </summary>
		private void downNewProject()
		{
			lblText.Content = LangClass.GetResourceByKey("READYTODOWNLOAD");
			DataList = new List<FileItem>();
			storyList = new List<FileItem>();

			if (files == null || files.Count == 0)
			{
				MessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
					LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DOWNLOADFAILED"));
				Close();
				return;
			}

			foreach (FileItem file in files)
			{
				if (file.Shared == "0")
				{
					// fileCount was set to files.Count, so after this loop it is the number of
					// files not marked "0". With none left, there are no shared files and the
					// download is refused below.
					fileCount--;

					if (DataList.IndexOf(file) == -1)
					{
						DataList.Add(file);
					}

					if (file.Name.IndexOf("Story") != -1 && storyList.IndexOf(file) == -1)
					{
						storyList.Add(file);
					}
				}
			}

			if (fileCount == 0)
			{
				MessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("CUSTOMUI_PROMPT"),
					LangClass.GetResourceByKey("DOWNLOADFAILED"));
				Close();
				return;
			}

			// Any earlier download thread is aborted first so that only one downDataFile runs at a
			// time.
			if (thread != null)
			{
				thread.Abort();
			}
			thread = new Thread(downDataFile);
			thread.IsBackground = true;
			thread.Start();
		}


		#region --获取最新的数据

		/// <summary>
		/// Cancels workers from the end of the list backward. Each worker only stops at its next
		/// CancellationPending check, while eeThread is aborted and any exception from the abort is
		/// swallowed.
		/// </summary>
		private void clearTask()
		{
			if (downFileTaskList != null)
			{
				for (int i = downFileTaskList.Count - 1; i >= 0; i--)
				{
					BackgroundWorker work = downFileTaskList[i];

					if (work != null)
					{
						work.CancelAsync();
					}
				}
			}

			if (eeThread != null)
			{
				try
				{
					eeThread.Abort();
				}
				catch (Exception)
				{
				}
				eeThread = null;
			}
		}

		private List<FileItem> files;
		private List<FileItem> storyList;
		private Thread eeThread;

		/// <summary>
		/// Collects the project's private files whose name contains "Story" as the story candidates
		/// for GetStoryName, without duplicates.
		/// </summary>
		private void GetStoryList()
		{
			storyList = new List<FileItem>();

			foreach (FileItem file in files)
			{
				if (file.Shared == "0" && file.Name.IndexOf("Story") != -1 && storyList.IndexOf(file) == -1)
				{
					storyList.Add(file);
				}
			}
		}

		/// <summary>
		/// 获取文件保存的相对路径
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private string GetSaveName(string name)
		{
			// Example with GUID "g": "g/bin/Game.bin" becomes "bin\Game.bin" and then
			// "Data\Game.bin", and "g/other/x.ttf" becomes "other\x.ttf" and then Font plus the
			// result of FileClass.GetFileName.
			name = name.Replace(GUID + "/", "").Replace("/", "\\");

			if (name.IndexOf("bin\\Game.bin") == 0)
			{
				name = "Data\\Game.bin";
			}
			else if (name.IndexOf("other\\") == 0)
			{
				// Any name under other that contains "data" maps onto the single StoryNew.data, so
				// several such files would overwrite each other.
				if (name.IndexOf("data") != -1)
				{
					name = "Data\\StoryNew.data";
				}
				else
				{
					name = "Font\\" + FileClass.GetFileName(name);
				}
			}
			else
			{
				name = GetFileSaveName(name);
			}

			return name;
		}

		/// <summary>
		/// 获取文件保存的相对路径
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private string GetFileSaveName(string name)
		{
			// Only the first matching folder in this chain has its casing fixed, for example
			// "audio\bgm\a.ogg" becomes "Audio\BGM\a.ogg". Matching is case-sensitive, and names
			// with no listed folder come back unchanged.
			if (name.IndexOf("audio\\bgm\\") != -1)
			{
				name = name.Replace("audio\\bgm\\", "Audio\\BGM\\");
			}
			else if (name.IndexOf("audio\\se\\") != -1)
			{
				name = name.Replace("audio\\se\\", "Audio\\SE\\");
			}
			else if (name.IndexOf("audio\\voice\\") != -1)
			{
				name = name.Replace("audio\\voice\\", "Audio\\Voice\\");
			}
			else if (name.IndexOf("audio\\bgs\\") != -1)
			{
				name = name.Replace("audio\\bgs\\", "Audio\\BGS\\");
			}
			else if (name.IndexOf("data\\game.bin") != -1)
			{
				name = name.Replace("data\\game.bin", "Data\\Game.bin");
			}
			else if (name.IndexOf("data\\map.bin") != -1)
			{
				name = name.Replace("data\\map.bin", "Data\\Map.bin");
			}
			else if (name.IndexOf("font\\") != -1)
			{
				name = name.Replace("font\\", "Font\\");
			}
			else if (name.IndexOf("graphics\\background\\") != -1)
			{
				name = name.Replace("graphics\\background\\", "Graphics\\Background\\");
			}
			else if (name.IndexOf("graphics\\button\\") != -1)
			{
				name = name.Replace("graphics\\button\\", "Graphics\\Button\\");
			}
			else if (name.IndexOf("graphics\\face\\") != -1)
			{
				name = name.Replace("graphics\\face\\", "Graphics\\Face\\");
			}
			else if (name.IndexOf("graphics\\half\\") != -1)
			{
				name = name.Replace("graphics\\half\\", "Graphics\\Half\\");
			}
			else if (name.IndexOf("graphics\\mood\\") != -1)
			{
				name = name.Replace("graphics\\mood\\", "Graphics\\Mood\\");
			}
			else if (name.IndexOf("graphics\\other\\") != -1)
			{
				name = name.Replace("graphics\\other\\", "Graphics\\Other\\");
			}
			else if (name.IndexOf("graphics\\system\\") != -1)
			{
				name = name.Replace("graphics\\system\\", "Graphics\\System\\");
			}
			else if (name.IndexOf("graphics\\transitions\\") != -1)
			{
				name = name.Replace("graphics\\transitions\\", "Graphics\\Transitions\\");
			}
			else if (name.IndexOf("graphics\\ui\\") != -1)
			{
				name = name.Replace("graphics\\ui\\", "Graphics\\UI\\");
			}
			else if (name.IndexOf("graphics\\chat\\") != -1)
			{
				name = name.Replace("graphics\\chat\\", "Graphics\\Chat\\");
			}
			else if (name.IndexOf("graphics\\oafs\\") != -1)
			{
				name = name.Replace("graphics\\oafs\\", "Graphics\\Oafs\\");
			}

			return name;
		}

		#endregion


		#region

		private bool isOpen = false;

		/// <summary>
		///     保存数据
		/// </summary>
		/// <param name="FileName">待存盘的文件</param>
		/// <param name="obj">对象</param>
		/// <returns>操作结果</returns>
		private bool SaveStory(string FileName, Object obj)
		{
			// Returns false instead of throwing when creating or serializing fails.
			// FileMode.Create overwrites any existing story file.
			bool result = false;
			Stream objFs = null;
			try
			{
				objFs = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.None); //序列化服务库
				IFormatter objWrite = new BinaryFormatter();
				objWrite.Serialize(objFs, obj);
				objFs.Flush();
				objFs.Close();
				result = true;
			}
			catch
			{ }

			if (objFs != null)
			{
				objFs.Close();
			}
			return result;
		}

		/// <summary>
		///     用文件复制的方式制造其他系统文件
		/// </summary>
		private void CopyBaseFile(bool isInvoke)
		{
			// SavePath is joined directly to relative names such as "Library", so it is expected
			// to end with a path separator.
			FileClass.BuildDir(SavePath + "Library");
			FileClass.CopyFile(Application.StartupPath + "\\fmodex.dll", SavePath + "\\Library\\fmodex.dll", 1024);
			FileClass.CopyFile(Application.StartupPath + "\\OrangeSim.exe", SavePath + "\\OrangeSim.exe", 1024);

			// The marker file holds only an empty line. Its path is what CompleteLoadDataEvent
			// hands to the listener.
			StreamWriter sw = new StreamWriter(SavePath + "\\avgEditor.avgmakerONew");
			sw.WriteLine();
			sw.Flush();
			sw.Close();

			isOk = true;
			if (CompleteLoadDataEvent != null)
			{
				CompleteLoadDataEvent(SavePath + "avgEditor.avgmakerONew", isInvoke, true);
			}
		}

		/// <summary>
		///     将文件转换为文件列表
		/// </summary>
		/// <param name="bt"></param>
		/// <returns></returns>
		private List<FileItem> GetFileItems(byte[] bt)
		{
			List<FileItem> result = new List<FileItem>();
			ReadData readData = new ReadData(bt);
			// Map.bin layout: an int entry count, then for each entry a name string, an int size
			// and an md5 string. An entry that fails to read is skipped, so the list can be
			// shorter than the count.
			int num = readData.ReadInt();
			for (int i = 0; i < num; i++)
			{
				try
				{
					string name = readData.ReadString();
					int size = readData.ReadInt();
					string md5 = readData.ReadString();

					result.Add(new FileItem(name, (ulong) size, md5, "", false));
				}
				catch
				{ }
			}
			return result;
		}

		#endregion

		private delegate void Flush2();
	}
}

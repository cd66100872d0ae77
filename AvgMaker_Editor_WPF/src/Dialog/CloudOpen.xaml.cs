/*
 * Lets a signed-in user pick a cloud project and one of its saved versions, then either download
 * it to a local folder or open the built game in a browser. Loading starts a worker that fetches
 * the project count. If the count is unchanged, it reuses the shared GlobalStaticVar.ProjectList
 * cache; otherwise it fetches page one. Each page is appended to that cache and lbProject is
 * rebound with a trailing "-1" row (more pages) or "0" row (all loaded). Selecting a project
 * starts a cancellable worker that fills lbProjectList with its versions. The search box scans
 * loaded rows from searchIndex, and when it runs out a worker fetches further pages until a match
 * is found or no rows arrive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.MessageBox;
using MELSAREL.User;
using MELSAREL.User.Cloud;
using BrineLin;
using RENVALOR;
using JalsaRia;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// CloudOpen.xaml 的交互逻辑
    /// </summary>
    public partial class CloudOpen : BaseWindow
    {
        /// <summary>
        /// 数据加载是否成功
        /// </summary>
        /// <returns></returns>
        public delegate bool SuccessCompleteLoadList();

        private int ProjectCount = 0;
        /// <summary>
        /// Page number of the last page requested from get_projectlist. It starts at 1, and each
        /// paging step (a double-click on the "-1" row or a search reaching it) adds one before the
        /// request is built.
        /// </summary>
        private int ProjectPages = 1;
        /// <summary>
        /// Project row last selected in lbProject. The version worker reads it when its request
        /// runs, and the download dialog receives it.
        /// </summary>
        private ProjectItem currentPI = null;
        /// <summary>
        /// Failed project-count requests so far. After three failures, the next attempt shows a
        /// network message and closes the dialog instead of sending another request.
        /// </summary>
        private int loadCountNum = 0;
        /// <summary>
        /// Failed page requests made through load(), capped the same way as loadCountNum.
        /// </summary>
        private int loadListNum = 0;
        /// <summary>
        /// Worker fetching the version list of the selected project. It is replaced each time a
        /// real project is selected.
        /// </summary>
        private BackgroundWorker bgWorker = null;
        /// <summary>
        /// Worker running a search past the loaded rows. It is replaced by each search that needs
        /// more rows.
        /// </summary>
        private BackgroundWorker LoadbgWorker = null;
        /// <summary>
        /// 定位前一个选中的项目
        /// </summary>
        private int beforeIndex = 0;
        /// <summary>
        /// 定位后一个选中项目
        /// </summary>
        private int searchIndex = 0;
        /// <summary>
        /// 查找不到指定的工程名，同时加载最后一页
        /// </summary>
        private int searchNoIndex = 0;
        /// <summary>
        /// 是否搜索到工程名
        /// </summary>
        private bool isSearched = false;
        /// <summary>
        /// Item count of lbProject at the last selection change. It starts at -1, so the first
        /// change can never satisfy the early-return check in lbProject_SelectionChanged.
        /// </summary>
        private int totalIndex = -1;
        private int length = -1;
        /// <summary>
        /// Text of the current search, read by the scans in doLoadItems on the dispatcher.
        /// </summary>
        private string text = string.Empty;
        /// <summary>
        /// lbProject selection taken when a search starts. It is restored when the search reaches
        /// the "0" row, gets a null row, or fails.
        /// </summary>
        private int getBeforeIndex = 0;
        #region 获取数据
        /// <summary>
        /// 数据加载成功事件
        /// </summary>
        public event SuccessCompleteLoadCloudData CompleteLoadDataEvent;
        /// <summary>
        /// 数据加载成功事件
        /// </summary>
        public event SuccessCompleteLoadList CompleteLoadListEvent;
        public CloudOpen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the title from the language resources and hooks SearchName to the search box. The
        /// null check keeps a later load from replacing an existing callback.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("NEW_OPENBEIFENGONGCHENG");
            if (tsbSelectName.search == null)
            {
                tsbSelectName.search = new TextSelectButton.Search(SearchName);
            }
        }

        /// <summary>
        /// Entry point the opener calls to begin loading. It runs DoWorkCount_Handler on a new
        /// local worker, not the bgWorker field, so the version worker is left alone.
        /// </summary>
        public void InitLoad()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
            bgWorker.DoWork += new DoWorkEventHandler(DoWorkCount_Handler);
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs whenever a count worker finishes, whatever happened inside it. A run that only
        /// scheduled a retry or closed the dialog also raises CompleteLoadListEvent.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (CompleteLoadListEvent != null)
            {
                CompleteLoadListEvent();
            }
        }

        /// <summary>
        /// Runs on a worker thread: checks the session, then asks the server for the number of
        /// cloud projects. The reply must have ret equal to "1". Its data field is parsed again as
        /// JSON to read count, which InitProjectData handles on this same worker thread. Any other
        /// reply counts as a failure and starts a fresh worker after a 50 ms pause.
        /// </summary>
        private void DoWorkCount_Handler(object sender, DoWorkEventArgs args)
        {
            if (GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.SessionId == null)
            {
                // UI work goes through the dispatcher because this handler runs off the UI thread.
                // Invoke blocks the worker until the lambda has run.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_LIANJIECHONGDUAN"), 1, 3);
                    this.Close();
                }));
                return;
            }
            if (loadCountNum >= 3)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WANGLUOYICHANGOPEN"), 1, 3);
                    this.Close();
                }));
                return;
            }
            // The count URL carries the session id and an empty sign parameter and passes through
            // Utils.GetFinalInterface before sending. The page requests below send their URL as
            // built.
            string url = WebClass.BASE_CG + "/interapi/project/v1/list/get_projectlist_count?sessionid=" + GlobalStaticVar.userInfo.SessionId + "&source=0&sign=";
            int outint;
            string strJson = WebClass.RequestURL(Utils.GetFinalInterface(url), out outint);
            Hashtable ht = Utils.JsonToHash(strJson);
            if (ht["ret"] != null && ht["ret"].ToString() == "1")
            {
                InitProjectData(Convert.ToInt32(WebClass.jsonToHash(ht["data"].ToString())["count"].ToString()));
            }
            else
            {
                // Records this failure; once the counter reaches 3, the next run stops retrying.
                loadCountNum++;
                Thread.Sleep(50);
                InitLoad();
            }
        }

        /// <summary>
        /// 加载工程名
        /// </summary>
        /// <param name="projectCount"></param>
        private void InitProjectData(int projectCount)
        {
            // Reuses the shared cache when the server count equals the count stored at the last
            // full load and the cache holds rows. ProjectPages is then set from the cache size by
            // integer division: 25 cached rows give page 2, 30 give page 3.
            if (GlobalStaticVar.projectCount == projectCount && GlobalStaticVar.ProjectList != null && GlobalStaticVar.ProjectList.Count > 0)
            {
                ProjectPages = GlobalStaticVar.ProjectList.Count / 10;
                BindItem(true);
            }
            else
            {
                // A changed count empties the shared cache and records the new count. It then
                // fetches page ProjectPages, which is 1 on a newly created dialog.
                GlobalStaticVar.ProjectList.Clear();
                GlobalStaticVar.projectCount = projectCount;
                load();
            }           
        }

        /// <summary>
        /// Starts DoWorkDownLoad_Handler on a new local worker with no completion handler. The
        /// handler itself rebinds lbProject when the page arrives.
        /// </summary>
        private void load()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.WorkerReportsProgress = true;
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(DoWorkDownLoad_Handler);
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Fetches page ProjectPages of the project list on a worker thread and appends it to the
        /// shared cache. A blank project name is replaced by a fixed name. Rows carrying that name
        /// are appended after the named rows of the same page. A reply without ret equal to "1"
        /// counts as a failure and starts another attempt after 50 ms, up to the limit checked
        /// above.
        /// </summary>
        private void DoWorkDownLoad_Handler(object sender, DoWorkEventArgs args)
        {
            if (GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.SessionId == null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_LIANJIECHONGDUAN"), 1, 3);
                    this.Close();
                }));
                return;
            }
            if (loadListNum >= 3)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WANGLUOYICHANGOPEN"), 1, 3);
                    this.Close();
                }));
                return;
            }
            List<ProjectItem> projectList = new List<ProjectItem>();
            string url = WebClass.BASE_CG + "/interapi/project/v1/list/get_projectlist?sessionid=" + GlobalStaticVar.userInfo.SessionId + "&source=0&page=" + ProjectPages.ToString();
            int outint;
            string strJson = WebClass.RequestURL(url, out outint);
            Hashtable list = Utils.JsonToHash(strJson);
            if (list["ret"] != null && list["ret"].ToString() == "1")
            {
                // JsonItemToHash turns the data array into one Hashtable per project.
                List<Hashtable> dataList = WebClass.JsonItemToHash(list["data"].ToString());
                foreach (Hashtable item in dataList)
                {
                    // An empty object in the data array ends the handler at once. Nothing from
                    // this page reaches the cache, and lbProject is not rebound.
                    if (item.Count == 0)
                    {
                        return;
                    }
                    if (item["proj_name"].ToString() == "")
                    {
                        item["proj_name"] = "工程名检索失败";
                    }
                    // Each project row is given the cloud disk files whose names begin with its
                    // gguid.
                    ProjectItem pi = new ProjectItem(item["gguid"].ToString(), item["proj_name"].ToString()
                        , GetFileListByGUID(item["gguid"].ToString()), item["time"].ToString(), "1", "", "0", true);
                    projectList.Add(pi);
                }
                // Server order is kept within each group: a page of A, blank, B is appended as A,
                // B, then the renamed blank row.
                List<ProjectItem> newList = new List<ProjectItem>();
                for (int i = 0; i < projectList.Count; i++)
                {
                    if (projectList[i].ProjectName.IndexOf("工程名检索失败") != -1)
                    {
                        newList.Add(projectList[i]);
                    }
                    else
                    {
                        GlobalStaticVar.ProjectList.Add(projectList[i]);
                    }
                }
                if (newList.Count != 0)
                {
                    GlobalStaticVar.ProjectList.AddRange(newList);
                }
                BindItem(false, dataList.Count);
            }
            else
            {
                loadListNum++;
                Thread.Sleep(50);
                load();
            }
        }

        /// <summary>
        /// Rebinds lbProject from the shared cache on the UI thread, and does nothing when the
        /// cache is null or empty. Rows with Guid "-1" are filtered out and one trailing action row
        /// is added. It gets Guid "-1" when fewer rows are cached than the server count, and Guid
        /// "0" otherwise. For example, a count of 25 with 10 cached rows shows 11 rows ending in
        /// "-1"; with all 25 cached, the list ends in "0".
        /// </summary>
        private void BindItem(bool isInt, int dataListCount = 0)
        {
            if (GlobalStaticVar.ProjectList != null && GlobalStaticVar.ProjectList.Count > 0)
            {
                List<ProjectItem> projectNewList = GlobalStaticVar.ProjectList.Where(t => t.Guid != "-1").ToList();
                if (GlobalStaticVar.ProjectList.Count < GlobalStaticVar.projectCount)
                {
                    projectNewList.Add(new ProjectItem("-1", LangClass.GetResourceByKey("DIALOG_SHUANGJICHAKAN"), null, "", "1", "", "0", true));
                }
                else
                {
                    projectNewList.Add(new ProjectItem("0", LangClass.GetResourceByKey("DIALOG_JIAZAIQUANBU"), null, "", "1", "", "0", true));
                }
                // Invoke blocks the calling worker until the rebind has run. Code that scans
                // lbProject right after a page fetch therefore sees the new rows.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbProject.ItemsSource = null;
                    lbProject.ItemsSource = projectNewList;
                    lbProjectList.ItemsSource = null;
                    if (GlobalStaticVar.ProjectList != null && GlobalStaticVar.ProjectList.Count > 0)
                    {
                        // Selecting the first row fires lbProject_SelectionChanged, which starts a
                        // version fetch for that project.
                        lbProject.SelectedIndex = 0;
                    }
                }), System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Collects the shared cloud disk files whose name begins with guid (IndexOf equal to 0);
        /// an empty guid matches every file. Any exception while walking the shared list restarts
        /// the walk. The loop ends only after a pass completes without one.
        /// </summary>
        private List<FileItem> GetFileListByGUID(string guid)
        {
            List<FileItem> files = new List<FileItem>();
            
            while (true)
            {
                try
                {
                    foreach (FileItem item in GlobalStaticVar.Files.NetDiskFileList)
                    {
                        if (item.Name.IndexOf(guid) == 0)
                        {
                            files.Add(item);
                        }
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }
            return files;
        }
        #endregion

        /// <summary>
        /// Remembers the selected index and item count, then clears the version list. A version
        /// fetch starts only for real projects, not for the "-1" or "0" action rows.
        /// </summary>
        private void lbProject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The early return needs all three conditions: no signed-in user, the same index, and
            // the same item count as at the last change.
            if (GlobalStaticVar.userInfo == null && beforeIndex == lbProject.SelectedIndex && totalIndex == lbProject.Items.Count)
            {
                return;
            }
            beforeIndex = lbProject.SelectedIndex;
            totalIndex = lbProject.Items.Count;
            currentPI = (ProjectItem)lbProject.SelectedItem;
            if (currentPI == null)
            {
                return;
            }
            lbProjectList.ItemsSource = null;
            if (currentPI.Guid != "-1" && currentPI.Guid != "0")
            {
                // The previous version request is cancelled and detached; a cancelled request
                // does not bind its rows.
                if (bgWorker != null)
                {
                    bgWorker.CancelAsync();
                    bgWorker.DoWork -= new DoWorkEventHandler(InitItemList);
                    bgWorker.Dispose();
                    bgWorker = null;
                }
                bgWorker = new BackgroundWorker();
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = true;
                bgWorker.DoWork += new DoWorkEventHandler(InitItemList);
                bgWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Fetches the version list for currentPI on a worker thread. currentPI is read when the
        /// request runs, so it reflects the latest selection, not the one that started the worker.
        /// Each request fills its own list, so an older request still running cannot mix its rows
        /// into a newer one.
        /// </summary>
        private void InitItemList(object sender, DoWorkEventArgs args)
        {
            List<ProjectItem2> projectVerList = new List<ProjectItem2>();
            int intCode = 0;
            // Asks the website for the versions of currentPI. A reply without a status field binds
            // nothing, so the version list stays as cleared on selection.
            Hashtable dicVersion = WebClass.jsonToHash(WebClass.RequestURL(WebClass.BASE_WEBSITE + "api/common/versions?guid=" + currentPI.Guid, out intCode));
            if (dicVersion["status"] != null)
            {
                int status = (int)dicVersion["status"].JPropertyToObj(typeof(int));
                if (status == 1)
                {
                    //成功才能进行版本获取
                    // The JSON array is split into objects by text. All brackets are removed, a
                    // trailing comma is added, and the result is split on "},". Each piece then
                    // gets its closing brace back. Because every "[" and "]" is removed, field
                    // values that contain brackets lose them.
                    string[] jsonArr = Regex.Split(dicVersion["data"].ToString().Replace("{[", "").Replace("]}", "").Replace("[", "").Replace("]", "").Replace("\r\n", "") + ",", "},");
                    for (int i = 0; i < jsonArr.Length; i++)
                    {
                        // The comma appended before splitting leaves an empty last piece, which is
                        // skipped here.
                        if (jsonArr[i] != "")
                        {
                            try
                            {
                                Hashtable v = WebClass.jsonToHash(jsonArr[i] + "}");
                                if (dicVersion.Count != 0)
                                {
                                    string version = v["version"].ToString();
                                    string playtime = v["create_time"].ToString();
                                    string gameIndex = v["gindex"].ToString();
                                    string versionName = v["name"].ToString();
                                    // isPublish is true only when pmode parses to 0.
                                    bool isPublish = Convert.ToInt32(v["pmode"].ToString()) == 0;
                                    projectVerList.Add(new ProjectItem2(currentPI.Guid, versionName, new List<FileItem>(), version, playtime, gameIndex, isPublish));
                                }
                            }
                            catch { }
                        }
                    }
                }
                // Versions are ordered with the TimeCompareble comparer. A header row is then put
                // at index 0, even when status was not 1. It has Guid "-1", the project's name and
                // the latest-save resource text as its version. btnOpenProject_Click treats it as
                // the last saved state rather than a numbered version.
                projectVerList.Sort(new TimeCompareble());
                projectVerList.Insert(0, new ProjectItem2("-1", currentPI.ProjectName, new List<FileItem>(), LangClass.GetResourceByKey("DIALOG_ZUIHOUYICISAVE"), "", "", false));
                if (!((BackgroundWorker)sender).CancellationPending)
                {
                    BindItemList(projectVerList);
                }
            }
        }

        /// <summary>
        /// Binds a version list to lbProjectList on the UI thread and selects its first row. The
        /// backward loop stops at index 1, so the header row at index 0 is never removed. Each
        /// RemoveAt also leaves the rows still to be visited in place. Any exception inside the UI
        /// work is swallowed.
        /// </summary>
        private void BindItemList(List<ProjectItem2> projectItems)
        {
            if (projectItems != null && projectItems.Count > 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        for (int i = projectItems.Count - 1; i > 0; i--)
                        {
                            if (projectItems[i] != null &&
                                !string.IsNullOrEmpty(projectItems[i].Guid2) && projectItems[i].Guid2.Equals("-1")
                                && !string.IsNullOrEmpty(projectItems[i].ProjectName2) && projectItems[i].Guid2.Equals(LangClass.GetResourceByKey("DIALOG_ZUIHOUYICISAVE")))
                            {
                                projectItems.RemoveAt(i);
                            }
                        }
                        if (lbProjectList.HasItems)
                        {
                            lbProjectList.InvalidateVisual();
                        }
                        lbProjectList.ItemsSource = null;

                        lbProjectList.ItemsSource = projectItems;
                        if (projectItems != null && projectItems.Count > 0)
                        {
                            // Index 0 is the header row, so lbProjectList_SelectionChanged
                            // disables the run button after this selection.
                            lbProjectList.SelectedIndex = 0;
                        }
                    }
                    catch (Exception e)
                    {

                    }
                }), System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Downloads the chosen version into a folder the user picks. The target is the chosen
        /// folder, then the version row's project name, then a trailing backslash. The header row
        /// ("-1") is passed with an empty version and the true flag; any other row goes with its
        /// version and false. cbLoadData's state is passed in both cases. This window closes only
        /// when DownPro reports isOk after its modal run.
        /// </summary>
        private void btnOpenProject_Click(object sender, RoutedEventArgs e)
        {
            if (lbProjectList.Items.Count == 0)
            {
                return;
            }
            ProjectItem2 pi = (ProjectItem2)lbProjectList.SelectedItem;
            if (GlobalStaticVar.userInfo == null)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("RELEASE_LIANJIECHONGDUAN"), 2, 2);
                this.Close();
                return;
            }
            int Uid = GlobalStaticVar.userInfo.UID;
            string Guid = pi.Guid2;
            string Version = pi.Version2;
            string openPath = string.Empty;
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The folder browser starts at the user's work directory plus AvgMakerOrange. For the
            // header row, the description gets an extra resource line.
            dialog.SelectedPath = (RegistryUser.GetWorkDir() + "\\AvgMakerOrange");
            dialog.Description = "\n" + LangClass.GetResourceByKey("DIALOG_XUANZEBENDILUJING") + (Guid == "-1" ? LangClass.GetResourceByKey("DIALOG_JIANYIYUANLUJING") : "");
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                openPath = dialog.SelectedPath + "\\" + pi.ProjectName2 + "\\";
                DownPro dp;
                if (Guid != "-1")
                {
                    dp = new DownPro(Uid, Guid, Version, openPath, false, currentPI, cbLoadData.IsChecked.Value);
                }
                else
                {
                    dp = new DownPro(Uid, Guid, "", openPath, true, currentPI, cbLoadData.IsChecked.Value);
                }
                // DownPro's completion is relayed through dp_CompleteLoadDataEvent to this
                // window's own CompleteLoadDataEvent subscribers.
                dp.CompleteLoadDataEvent += new SuccessCompleteLoadCloudData(dp_CompleteLoadDataEvent);
                dp.ShowDialog();
                if (dp.isOk)
                {
                    this.Close();
                    dialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Forwards DownPro's arguments unchanged; with no subscriber nothing happens.
        /// </summary>
        private void dp_CompleteLoadDataEvent(string openPath, bool isInvoke, bool cloudOpen)
        {
            if (CompleteLoadDataEvent != null)
            {
                CompleteLoadDataEvent(openPath, isInvoke, cloudOpen);
            }
        }

        /// <summary>
        /// Opens the selected version in the browser. The URL is BASE_WEBSITE plus "game/", then
        /// "debug/" when IsPmode2 is false, then the game index, "/ver/" and the version. Game
        /// index 42 and version 3 without IsPmode2 give game/debug/42/ver/3. A row whose game index
        /// is null does nothing.
        /// </summary>
        private void btnRunGame_Click(object sender, RoutedEventArgs e)
        {
            if (lbProjectList.Items.Count == 0)
            {
                return;
            }
            ProjectItem2 pi = (ProjectItem2)lbProjectList.SelectedItem;
            if (pi.GameIndex2 == null)
            {
                return;
            }
            WebClass.OpenNetwork(WebClass.BASE_WEBSITE + "game/" + (pi.IsPmode2 ? "" : "debug/") + pi.GameIndex2 + "/ver/" + pi.Version2);
        }

        /// <summary>
        /// The run button stays off for the header row at index 0 and when nothing is selected
        /// (-1). It is on for every later row.
        /// </summary>
        private void lbProjectList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbProjectList.SelectedIndex <= 0)
            {
                btnRunGame.IsEnabled = false;
            }
            else
            {
                btnRunGame.IsEnabled = true;
            }
        }

        /// <summary>
        /// 工程名检索
        /// </summary>
        /// <param name="s"></param>
        private void SearchName(string s)
        {
            // Searches loaded names for the box text, resuming after the last hit. With matches at
            // rows 2 and 5, the first search selects 2 and sets searchIndex to 3. The next selects
            // 5 and sets it to 6. The third finds nothing in the loaded rows and hands off to
            // loadItems with the current selection. Blank input is ignored.
            if (tsbSelectName.InputText.Trim() == "")
            {
                return;
            }
            text = tsbSelectName.InputText;
            length = text.Length;
            getBeforeIndex = lbProject.SelectedIndex;
            isSearched = false;
            ProjectItem piSelect = (ProjectItem)lbProject.SelectedItem;
            // With the "0" row selected (everything loaded), the scan restarts from row 0 and
            // piSelect becomes that first row.
            if (piSelect != null && piSelect.Guid == "0")
            {
                getBeforeIndex = 0;
                searchIndex = 0;
                lbProject.SelectedIndex = getBeforeIndex;
                piSelect = (ProjectItem)lbProject.SelectedItem;
            }
            for (int i = searchIndex; i < lbProject.Items.Count; i++)
            {
                // String.Contains here is an ordinal, case-sensitive match, so "abc" does not find
                // "ABC".
                if (((ProjectItem)lbProject.Items[i]).ProjectName.Contains(text))
                {
                    lbProject.SelectedItem = lbProject.Items[i];
                    lbProject.ScrollIntoView(lbProject.Items[i]);
                    searchIndex = i + 1;
                    this.tsbSelectName.Focus();
                    return;
                }
            }
            // No hit among loaded rows: the content is disabled and a spinner shown.
            // DoLoadItem_Completed or a failure path restores them.
            contentGrid.IsEnabled = false;
            imgGifShow.Visibility = Visibility.Visible;
            ShowGifByAnimate("pack://application:,,,/StaticResource/Bitmap/SaveLoading.gif");
            loadItems(piSelect);
        }

        /// <summary>
        /// 线程加载工程
        /// </summary>
        /// <param name="piSelect"></param>
        private void loadItems(ProjectItem piSelect)
        {
            // A previous search worker gets a cancel request and loses both handlers, so its end
            // no longer runs DoLoadItem_Completed. Cancellation is checked once, at the start of
            // DoLoadItems_Handler, so a run already past that check keeps going.
            if (LoadbgWorker != null)
            {
                LoadbgWorker.CancelAsync();
                LoadbgWorker.DoWork -= new DoWorkEventHandler(DoLoadItems_Handler);
                LoadbgWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(DoLoadItem_Completed);
            }
            LoadbgWorker = new BackgroundWorker();
            LoadbgWorker.WorkerReportsProgress = true;
            LoadbgWorker.WorkerSupportsCancellation = true;
            LoadbgWorker.DoWork += new DoWorkEventHandler(DoLoadItems_Handler);
            LoadbgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DoLoadItem_Completed);
            LoadbgWorker.RunWorkerAsync(piSelect);
        }
        Storyboard board;
        List<BitmapFrame> frameList;
        /// <summary>
        /// Plays an animated GIF in imgGifShow by decoding its frames and cycling them as discrete
        /// key frames of Image.Source. With no key times set, WPF spaces the frames evenly over the
        /// one-second duration; for example, 10 frames show 0.1 s each. The storyboard repeats
        /// until stopped and is kept in board so the completion and failure paths can stop it.
        /// </summary>
        private void ShowGifByAnimate(string filePath)
        {
            frameList = new List<BitmapFrame>();
            GifBitmapDecoder decoder = new GifBitmapDecoder(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (decoder != null && decoder.Frames != null)
            {
                frameList.AddRange(decoder.Frames);
                ObjectAnimationUsingKeyFrames keyAni = new ObjectAnimationUsingKeyFrames();
                keyAni.Duration = new Duration(TimeSpan.FromSeconds(1));
                foreach (var bitmap in frameList)
                {
                    DiscreteObjectKeyFrame ani = new DiscreteObjectKeyFrame(bitmap);
                    keyAni.KeyFrames.Add(ani);
                }
                this.imgGifShow.Height = 48;
                this.imgGifShow.Width = 48;
                this.imgGifShow.Source = frameList[0];
                board = new Storyboard();
                board.RepeatBehavior = RepeatBehavior.Forever;
                board.FillBehavior = FillBehavior.HoldEnd;
                board.Children.Add(keyAni);
                Storyboard.SetTarget(keyAni, this.imgGifShow);
                Storyboard.SetTargetProperty(keyAni, new PropertyPath("(Image.Source)"));
                board.Begin();
            }
        }

        /// <summary>
        /// Ends a search: stops the spinner and re-enables the content. No hit with searchIndex 0
        /// means nothing matched anywhere, so a not-found message appears. No hit after earlier
        /// hits resets searchIndex to 0, so the next search starts from the top without a message.
        /// </summary>
        private void DoLoadItem_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (board != null)
                {
                    board.Stop();
                    board = null;
                }
                imgGifShow.Visibility = Visibility.Collapsed;
                contentGrid.IsEnabled = true;
                if (!isSearched && searchIndex == 0)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("DIALOG_MEIYOUZHAODAOGONGCHENG"), 2, 3);
                }
                else if (!isSearched && searchIndex != 0)
                {
                    searchIndex = 0;
                }
            }));
        }

        /// <summary>
        /// 查找下一页对应项查找
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void DoLoadItems_Handler(object sender, DoWorkEventArgs args)
        {
            // Worker entry of a search. It honours a pending cancel and ends unmatched when there
            // is no session. Otherwise it runs doLoadItems with the row given to RunWorkerAsync.
            // An exception stops the spinner, re-enables the content, restores the start selection
            // and shows a fixed failure text.
            try
            {
                BackgroundWorker worker = (BackgroundWorker)sender;
                if (worker.CancellationPending == true)
                {
                    // Marks the run as cancelled, which RunWorkerCompleted then reports.
                    args.Cancel = true;
                    return;
                }
                if (GlobalStaticVar.userInfo == null || (GlobalStaticVar.userInfo.SessionId == null || GlobalStaticVar.userInfo.SessionId == ""))
                {
                    isSearched = false;
                    return;
                }
                ProjectItem piSelect = (ProjectItem)args.Argument;
                doLoadItems(piSelect);

            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke((Action)(() =>
                {
                    if (board != null)
                    {
                        board.Stop();
                        board = null;
                    }
                    imgGifShow.Visibility = Visibility.Collapsed;
                    contentGrid.IsEnabled = true;
                    lbProject.SelectedIndex = getBeforeIndex;
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_TISHI"), "查找失败！", 2, 3);
                }));
            }
        }

        /// <summary>
        /// 查找下一页的对应项
        /// </summary>
        /// <param name="piSelect"></param>
        private void doLoadItems(ProjectItem piSelect)
        {
            // Continues a search from a row of lbProject and recurses until a match is found, the
            // "0" row or null is reached, or a page adds no rows. A "-1" row first fetches the
            // next page; both it and a real project then scan from searchIndex. A failed scan
            // selects the last row it looked at (searchNoIndex), normally the trailing action row,
            // and recurses with it.
            try
            {
                ProjectItem pi = null;
                if (piSelect != null && piSelect.Guid == "-1")
                {
                    // The cache size before the fetch shows afterwards whether the page added any
                    // rows.
                    int loadedCount = GlobalStaticVar.ProjectList.Count;
                    ProjectPages++;
                    // Runs on this worker thread. doLoadWork rebinds lbProject through BindItem,
                    // which also selects row 0 and starts a version fetch, before the scan below
                    // runs.
                    doLoadWork();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Only rows from searchIndex onward are scanned, so matches already
                        // stepped past are not revisited.
                        for (int i = searchIndex; i < lbProject.Items.Count; i++)
                        {
                            if (((ProjectItem)lbProject.Items[i]).ProjectName.Contains(text))
                            {
                                lbProject.SelectedItem = lbProject.Items[i];
                                lbProject.ScrollIntoView(lbProject.Items[i]);
                                searchIndex = i + 1;
                                tsbSelectName.Focus();
                                isSearched = true;
                                break;
                            }
                            else
                            {
                                searchNoIndex = i;
                            }
                        }
                        if (!isSearched)
                        {
                            lbProject.SelectedIndex = searchNoIndex;
                            pi = (ProjectItem)lbProject.SelectedItem;
                        }
                    }));
                    // A page that failed or came back empty adds no rows, so the search ends
                    // there instead of asking for the next page again.
                    if (!isSearched && GlobalStaticVar.ProjectList.Count > loadedCount)
                        doLoadItems(pi);
                }
                else if (piSelect != null && piSelect.Guid != "0" && piSelect.Guid != "-1")
                {
                    // The return inside this lambda leaves only the lambda. isSearched, set just
                    // before it, keeps the code after Invoke from recursing.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        for (int i = searchIndex; i < lbProject.Items.Count; i++)
                        {
                            if (((ProjectItem)lbProject.Items[i]).ProjectName.Contains(text))
                            {
                                lbProject.SelectedItem = lbProject.Items[i];
                                lbProject.ScrollIntoView(lbProject.Items[i]);
                                searchIndex = i + 1;
                                tsbSelectName.Focus();
                                isSearched = true;
                                return;
                            }
                            else
                            {
                                searchNoIndex = i;
                            }
                        }
                        if (!isSearched)
                        {
                            lbProject.SelectedIndex = searchNoIndex;
                            pi = (ProjectItem)lbProject.SelectedItem;
                        }
                    }));
                    // Trace with 25 projects and 10 cached: the scan fails and row 10 ("-1") is
                    // selected and passed in. ProjectPages goes from 1 to 2, and page 2 grows the
                    // cache to 20. Another failing scan selects row 20 ("-1") and recurses. Page 3
                    // brings the cache to 25, so the last row becomes "0", and the call after that
                    // restores the start selection.
                    if (!isSearched)
                        doLoadItems(pi);
                }
                else
                {
                    // Reached with the "0" row or null: everything is loaded or nothing is
                    // selected. The start selection comes back and the search ends unmatched.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        lbProject.SelectedIndex = getBeforeIndex;
                        isSearched = false;
                    }));
                }
            }
            catch (Exception ex)
            {
                // An exception at any level of the recursion is handled at that level: the spinner
                // stops, the content is re-enabled and the start selection returns.
                this.Dispatcher.Invoke((Action)(() =>
                  {
                      if (board != null)
                      {
                          board.Stop();
                          board = null;
                      }
                      imgGifShow.Visibility = Visibility.Collapsed;
                      contentGrid.IsEnabled = true;
                      lbProject.SelectedIndex = getBeforeIndex;
                      MELSARELMessageBox.Show(LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_TISHI"), "查找失败！", 2, 3);
                  }));
            }
        }

        /// <summary>
        /// Synchronous page fetch used by the search. It requests page ProjectPages, appends it to
        /// the cache the same way as DoWorkDownLoad_Handler, then rebinds through BindItem. It
        /// neither retries nor counts failures. A failed reply, or an empty object in the data,
        /// adds nothing and skips the rebind.
        /// </summary>
        private void doLoadWork()
        {
            List<ProjectItem> projectList = new List<ProjectItem>();
            string url = WebClass.BASE_CG + "/interapi/project/v1/list/get_projectlist?sessionid=" + GlobalStaticVar.userInfo.SessionId + "&source=0&page=" + ProjectPages.ToString();
            int outint;
            string strJson = WebClass.RequestURL(url, out outint);
            Hashtable list = Utils.JsonToHash(strJson);
            if (list["ret"] != null && list["ret"].ToString() == "1")
            {
                List<Hashtable> dataList = WebClass.JsonItemToHash(list["data"].ToString());
                foreach (Hashtable item in dataList)
                {
                    if (item.Count == 0)
                    {
                        return;
                    }
                    if (item["proj_name"].ToString() == "")
                    {
                        item["proj_name"] = "工程名检索失败";
                    }
                    ProjectItem pi = new ProjectItem(item["gguid"].ToString(), item["proj_name"].ToString()
                        , GetFileListByGUID(item["gguid"].ToString()), item["time"].ToString(), "1", "", "0", true);
                    projectList.Add(pi);
                }
                List<ProjectItem> newList = new List<ProjectItem>();
                for (int i = 0; i < projectList.Count; i++)
                {
                    if (projectList[i].ProjectName.IndexOf("工程名检索失败") != -1)
                    {
                        newList.Add(projectList[i]);
                    }
                    else
                    {
                        GlobalStaticVar.ProjectList.Add(projectList[i]);
                    }
                }
                if (newList.Count != 0)
                {
                    GlobalStaticVar.ProjectList.AddRange(newList);
                }
                BindItem(false, dataList.Count);
            }
        }

        private void tsbSelectName_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        //lbProject_MouseDoubleClick双击加载其它工程
        private void lbProject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the "-1" row asks for the next page: ProjectPages goes up and load()
            // fetches it on a worker, which rebinds lbProject when the page arrives. The direct
            // lbProject_SelectionChanged call runs before that, while the "-1" row is still
            // selected, so it only clears the version list. Without a session nothing happens.
            ProjectItem pi = (ProjectItem)lbProject.SelectedItem;
            if (GlobalStaticVar.userInfo == null || (GlobalStaticVar.userInfo.SessionId == null || GlobalStaticVar.userInfo.SessionId == ""))
            {
                return;
            }
            if (pi != null && pi.Guid == "-1")
            {
                ProjectPages++;
                load();                
                lbProject_SelectionChanged(null, null);
            }
        }
    }
}

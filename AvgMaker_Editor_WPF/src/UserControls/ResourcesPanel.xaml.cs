/*
 * Backs a WPF panel that lists a project's assets by category, either from the project folders on
 * disk or from online packs, and lets the user browse, preview, play, drag, import, copy, cut,
 * paste, rename and delete them. A category click sets nowselectpack and selectPath, then BindData
 * rebuilds showItemss, the collection bound to picList. Local folders are scanned by one
 * BackgroundWorker and pack contents fetched by another, with a pool of tasks downloading each
 * pack's files. Icons, durations and thumbnails arrive later through queued dispatcher calls,
 * which StopCloudThread aborts before each rebind. soundPath and selectedShowData track the clip
 * the shared player is playing.
 */
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using AvgMaker_Editor_WPF.UserControls;
using NAudio.Wave;
using Newtonsoft.Json;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using Shell32;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using RENVALOR;
using RENVALOR.AsyncTask;
using JalsaRia;
using MessageBox = System.Windows.MessageBox;
using MaterialShowMode = MELSAREL.AvgMaker.DataStructure.CydeZa.MaterialShowMode;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;


namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// ResourcesPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ResourcesPanel : UserControl
    {
        /// <summary>
        /// Lets the panel's markup bind a bool under the name IsContextMenuVisible; no metadata is
        /// given, so its default is false.
        /// </summary>
        public static readonly DependencyProperty IsContextMenuVisibleProperty = DependencyProperty.Register("IsContextMenuVisible", typeof(bool), typeof(ResourcesPanel));

        [DllImport("Kernel32", EntryPoint = "GetShortPathName", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(string path, StringBuilder shortPath, int shortPathLength);

        [DllImport("winmm.dll", EntryPoint = "mciSendString", CharSet = CharSet.Auto)]
        public static extern int mciSendString(string m_strCmd, StringBuilder m_strReceive, int m_v1, int m_v2);

        /// <summary>
        /// One online pack as read by ResquestOnline. Id goes into the get_resource_list request
        /// when the pack is opened, and Name labels the pack's folder row in BindData. The two base
        /// URLs are the first and second parts of the pack's base_url split on '|'.
        /// </summary>
        public struct PackItem
        {
            public string Id;
            public string Name;
            public string BaseUrlBig;
            public string BaseUrlLittle;

            public PackItem(string id, string name, string baseurlBig, string baseurlLittle)
            {
                this.Id = id;
                this.Name = name;
                this.BaseUrlBig = baseurlBig;
                this.BaseUrlLittle = baseurlLittle;
            }

        }

        #region 素材云

        public class FindObject
        {
            public string[] Tag { set; get; }
            public int Weight { set; get; }
        }

        /// <summary>
        /// Online packs per category, keyed by pack id and filled by ResquestOnline. BindData lists
        /// them by walking the dictionary, and cloudImageBackgroudworker_DoWork later picks a pack
        /// with ElementAt on the same dictionary, so a clicked row index maps to the pack shown at
        /// that index as long as the dictionary is not changed in between.
        /// </summary>
        private Dictionary<string, PackItem> halfPack = new Dictionary<string, PackItem>();
        private Dictionary<string, PackItem> backgroundPack = new Dictionary<string, PackItem>();
        private Dictionary<string, PackItem> sePack = new Dictionary<string, PackItem>();
        private Dictionary<string, PackItem> bgmPack = new Dictionary<string, PackItem>();
        /// <summary>
        /// Tag of the current category button, such as Background, Half, Face, Button, Mood, Other,
        /// SE, BGM or Voice; most branches below switch on it.
        /// </summary>
        private string nowselectpack = "";
        /// <summary>
        /// When true, the next btnMenu_Click rebinds even if the same category is clicked again;
        /// RealInit sets it so its forced click on the Background button always loads.
        /// </summary>
        private bool isLoad = true;
        /// <summary>
        /// Tasks that SearchLocal stops and clears before each search.
        /// </summary>
        private List<AsyncFetchurlTask> asyncFetchurlTaskList = new List<AsyncFetchurlTask>();
        #endregion
        /// <summary>
        /// BindData and SearchLocal return at once until RealInit sets this.
        /// </summary>
        private bool Inited = false;//是否已初始化

        private ScrollViewer lvPicScrollView;
        private bool isAllLoad = false; // 是否全部加载完成
        /// <summary>
        /// Folder shown in local mode, built in btnMenu_Click as ProjectPath plus \Graphics\ or
        /// \Audio\ plus the category, and extended by one segment for each folder opened.
        /// </summary>
        private string selectPath = "";
        /// <summary>
        /// Row whose clip was last started; the stop handlers use it to put the idle music icon
        /// back on that row.
        /// </summary>
        private Root.ShowData selectedShowData = null;
        /// <summary>
        /// The one collection picList shows. Rows are added both on the UI thread and from worker
        /// threads, and picList is detached from it while a worker rebuilds it.
        /// </summary>
        ObservableCollection<AvgMaker_Editor_WPF.Root.ShowData> showItemss = new ObservableCollection<Root.ShowData>();
        /// <summary>
        /// Lock object registered for showItemss with EnableCollectionSynchronization in the
        /// constructor.
        /// </summary>
        object lockObj = new object();

        /// <summary>
        /// True while picList shows search results; a Back click then only leaves search mode
        /// instead of going up a folder, and a view switch reruns the search.
        /// </summary>
        private bool isSearching;
        /// <summary>
        /// Category tag of the last radio-button click, compared in btnMenu_Click to skip a
        /// repeated click.
        /// </summary>
        private string LastTag = "";
        private BrowsePic Browsepic;//图片放大弹窗
        /// <summary>
        /// Only one local-folder worker is kept; LoadLocalImageData cancels and detaches the
        /// previous one before starting the next.
        /// </summary>
        private BackgroundWorker loadLocalBackgroudworker;
        /// <summary>
        /// Only one pack worker is kept; LoadCloudImageData cancels and detaches the previous one
        /// before starting the next.
        /// </summary>
        private BackgroundWorker cloudImageBackgroudworker;
        /// <summary>
        /// Current view mode for image categories; audio categories always use the list style
        /// regardless of this value.
        /// </summary>
        public MaterialShowMode _currentMaterialShowMode;//素材栏表现形式，大图标还是列表视图

        /// <summary>
        /// Set by copy and cut and cleared at the start of paste, so each copy allows one paste.
        /// </summary>
        private bool isCanPaste;//全局变量看是否可以粘贴
        /// <summary>
        /// Set by Cut before it reuses the copy path; paste deletes the source only while this is
        /// true.
        /// </summary>
        private bool isCut;//全局变量看是否可以剪切
        /// <summary>
        /// Full path of the clip now playing, or empty when none. Rows compare against it to choose
        /// the playing icon, and move, copy, delete and rename refuse to act on that path.
        /// </summary>
        private string soundPath = "";

        /// <summary>
        /// True while an online pack's contents are shown rather than the list of packs.
        /// </summary>
        private bool isInPack = false;
        /// <summary>
        /// Position of the opened pack in the current category's dictionary, reused by refresh and
        /// view switches to reopen it.
        /// </summary>
        private int packIndex = 0;//点击的分类

        /// <summary>
        /// Limits passed to SetStringLength for row names: 7 in large-icon view, 20 in list view;
        /// audio rows always use 20.
        /// </summary>
        private int nameLargeLength = 7;
        private int nameListLength = 20;

        /// <summary>
        /// Mouse-down position in picList; the default Point (0,0) means no drag is pending.
        /// </summary>
        private Point startPoint; //ListBox拖动的起始点
        /// <summary>
        /// Folder item pressed or dragged last; dropping onto that same folder item is ignored.
        /// </summary>
        private ListBoxItem LastDropItem = null;
        /// <summary>
        /// UI updates queued by worker_DoWork and LoadImageAndShow that may not have run yet.
        /// StopCloudThread aborts them so results for an old list don't land on a new one. Workers
        /// add to it from other threads, so every access takes its lock.
        /// </summary>
        private List<DispatcherOperation> dispatcherList = new List<DispatcherOperation>();

        /// <summary>
        /// Item the preview popup was last built for, so moving over the same item doesn't rebuild
        /// it.
        /// </summary>
        private ListBoxItem lbiLast;
        /// <summary>
        /// Last category that has online packs, used by ControlCanUse to switch back to it when
        /// online mode is chosen from a local-only category.
        /// </summary>
        private string LastCanOnline = null;//radio上次选择的index

        /// <summary>
        /// Page count for paged loading, reset to 1 by ReloadListScrollData.
        /// </summary>
        private int currentLoadCount = 1; // 默认加载1页，页数加载

        private List<LoadCloudImage> convertList = new List<LoadCloudImage>();
        private List<BackgroundWorker> loadCloudWorkerList = new List<BackgroundWorker>();

        public ResourcesPanel()
        {
            InitializeComponent();
            cboAction.Click += (obj, args) =>
            {
                this.btnExItems.IsOpen = true;
            };
            // Created up front so the mouse handlers always find a preview window to hide or
            // replace.
            this.Browsepic = new BrowsePic(true,"* 可拖拽到屏幕上");

            // ItemsSource is bound once here; later code swaps it to null and back to this same
            // collection around bulk rebuilds.
            picList.ItemsSource = showItemss;
            // Registers lockObj so WPF's binding engine takes that lock while reading showItemss,
            // which worker threads also change.
            BindingOperations.EnableCollectionSynchronization(showItemss, lockObj);
        }

        /// <summary>
        /// Performs the first load: fetch the online catalogue unless only the path is being
        /// refreshed, mark the panel ready, simulate a click on the Background button so a category
        /// is bound, then apply the stored view mode.
        /// </summary>
        private void RealInit(bool isUpdateSelectPath)
        {
            // Skipped for a path refresh; ResquestOnline itself also returns at once when any pack
            // dictionary is already filled.
            if (!isUpdateSelectPath)
                ResquestOnline();
            // Must be set before btnMenu_Click, because BindData returns early without it.
            this.Inited = true;
            // Forces the simulated click through even when LastTag is already Background.
            this.isLoad = true;
            this.picList.Visibility = Visibility.Visible;
            this.btnMenu_Click(this.btnBg, null);
            // A stored mode of 1 means list view; any other value falls back to large icons.
            if (GlobalObject.GlobalTempVar.Pdata.UserRm.CurrentMaterialShowMode == 1)
            {
                this._currentMaterialShowMode = MaterialShowMode.ShowMode_List;
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleList"] as Style;
            }
            else
            {
                this._currentMaterialShowMode = MaterialShowMode.ShowMode_LargeIcon;
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleLargeIcon"] as Style;
            }
            // Any player status change announced elsewhere stops the shared player and resets this
            // panel's playing icon.
            GlobalObject.GlobalTempVar.ChangeMediaPlayerStatusEvent += GlobalTempVar_ChangeMediaPlayerStatusEvent;
        }

        public void Init(bool isUpdateSelectPath = false)
        {
            // May be called from any thread: RealInit always runs on the dispatcher thread, and
            // Invoke returns only after it has finished.
            if (this.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
                this.Dispatcher.Invoke(new Action(() => RealInit(isUpdateSelectPath)));
            else
                RealInit(isUpdateSelectPath);
        }

        private void GlobalTempVar_ChangeMediaPlayerStatusEvent()
        {
            // Stops the shared player and puts the idle icon back on the row of the clip that was
            // playing, if that row is still listed.
            GlobalObject.GlobalTempVar.SinglePlayer.Stop();
            soundPath = "";
            if (selectedShowData != null)
            {
                if (selectedShowData.Type == Root.ShowData.ShowType.Music)
                {
                    foreach (Root.ShowData sd in showItemss)
                    {
                        // Rows are matched by path and name rather than by reference, because a
                        // rebind creates new ShowData objects for the same file.
                        if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                        {
                            sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                            return;
                        }
                    }
                }
            }
        }

        #region 素材云

        /// <summary>
        /// Loads the online catalogue: one request for the category list, then one request per
        /// category for its goods, sorting every pack into the dictionary for that category. It
        /// returns at once if any dictionary already holds packs, so it fills them once; a failed
        /// or empty first response leaves all four empty, and a later call tries again.
        /// </summary>
        private void ResquestOnline()
        {
            if (this.halfPack.Count > 0 || this.backgroundPack.Count > 0 || this.sePack.Count > 0 || this.bgmPack.Count > 0)
                return;
            int state;
            // state receives the request status and is not checked here; success is judged by ret
            // being 1 in the JSON.
            Hashtable list = Utils.JsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(WebClass.BASE_CG + "tool/category_good/get_category_list?sign="), out state));
            if (list == null || list.Count == 0)
                return;
            if (list.ContainsKey("list") && list["ret"] != null  && list["ret"].ToString() == "1")
            {
                List<Hashtable> globalHash = Utils.JsonItemToHash(list["list"].ToString(), true);
                for (int i = 0; i < globalHash.Count; ++i)
                {
                    // Only page 1 of each category's goods is requested, and the tool version is
                    // appended after the part passed through GetFinalInterface.
                    Hashtable tempHash = Utils.JsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(WebClass.BASE_CG + "tool/category_good/get_catgory_good_list?cid=" + globalHash[i]["id"].ToString() + "&page=1&sign=") + "&goods_ver=" + GlobalObject.GlobalTempVar.ToolVersion, out state));
                    if (tempHash.ContainsKey("ret") && tempHash["ret"] != null && tempHash["ret"].ToString() == "1")
                    {
                        // The goods data is nested: the response's list field holds an object
                        // whose own list field holds the packs.
                        Hashtable ht = Utils.JsonToHash(tempHash.ContainsKey("list") && tempHash["list"] != null ? tempHash["list"].ToString() : "");

                        foreach (Hashtable item in Utils.JsonItemToHash(ht.ContainsKey("list") && ht["list"] != null ? ht["list"].ToString() : "", true))
                        {
                            if (item.Count == 0)
                                continue;
                            // base_url holds two URLs separated by '|'; without base_url both
                            // parts are empty strings. A present value must contain the separator,
                            // because index 1 is read below.
                            var baseurl = item.ContainsKey("base_url") && item["base_url"] != null ? item["base_url"].ToString().Split('|') : new string[] { "" ,""};
                            if (globalHash[i].ContainsKey("name") && globalHash[i]["name"] != null && item.ContainsKey("id") && item["id"] != null && item.ContainsKey("name") && item["name"] != null)
                            {
                                // Category names other than half, background, se and bgm are
                                // ignored. Dictionary.Add throws if a pack id repeats within one
                                // category.
                                switch (globalHash[i]["name"].ToString())
                                {
                                    case "half":
                                        this.halfPack.Add(item["id"].ToString(), new PackItem(item["id"].ToString(), item["name"].ToString(), baseurl[0], baseurl[1]));
                                        break;
                                    case "background":
                                        this.backgroundPack.Add(item["id"].ToString(), new PackItem(item["id"].ToString(), item["name"].ToString(), baseurl[0], baseurl[1]));
                                        break;
                                    case "se":
                                        this.sePack.Add(item["id"].ToString(), new PackItem(item["id"].ToString(), item["name"].ToString(), baseurl[0], baseurl[1]));
                                        break;
                                    case "bgm":
                                        this.bgmPack.Add(item["id"].ToString(), new PackItem(item["id"].ToString(), item["name"].ToString(), baseurl[0], baseurl[1]));
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region apple

        /// <summary>
        /// 菜单按键点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            // Switches category. Pending cloud and thumbnail work is stopped first so its results
            // don't land in the list built for the new category.
            StopCloudThread();    //暂停已经执行的线程

            string dirType = "";
            try
            {
                var selectRadioButton = sender as RadioButton;//菜单按钮
                // The cast throws when the sender is a MenuItem, and the catch reads the tag from
                // the MenuItem instead; on that path LastTag and isLoad keep their old values.
                dirType = ((RadioButton)sender).Tag.ToString();
                // Clicking the category already shown does nothing unless isLoad forces a reload,
                // as RealInit does.
                if (dirType == LastTag && !isLoad)
                {
                    isLoad = false;
                    return;
                }
                if (selectRadioButton != null)
                    selectRadioButton.IsChecked = true;
                LastTag = dirType;
                isLoad = false;
            }
            catch
            {
                dirType = ((MenuItem)sender).Tag.ToString();
            }

            nowselectpack = dirType;

            string selectString = @"\Graphics\"; // 本地资源

            // Audio categories live under \Audio\ and have no icon view, so the view toggle is
            // disabled for them.
            if (dirType == "BGM" || dirType == "SE" || dirType == "Voice")
            {
                selectString = @"\Audio\";
                cboViewaslist.IsEnabled = false;
            }
            else
            {
                cboViewaslist.IsEnabled = true;
            }

            // Audio always uses the dedicated list style. Image categories follow
            // _currentMaterialShowMode, and the toggle's header names the mode a click would
            // switch to.
            if (dirType == "SE" || dirType == "BGM" || dirType == "Voice")
            {
                selectString = @"\Audio\";
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleList_ForMic"] as Style;

                cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASLIST");
                cboViewaslist.IsChecked = false;
            }
            else if (_currentMaterialShowMode == MaterialShowMode.ShowMode_List)
            {
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleList"] as Style;
                cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
                cboViewaslist.IsChecked = true;
            }
            else
            {
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleLargeIcon"] as Style;
                cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASLIST");
                cboViewaslist.IsChecked = false;
            }

            // With ProjectPath C:\Proj and tag Half this gives C:\Proj\Graphics\Half; for BGM it
            // gives C:\Proj\Audio\BGM. Because the path is rebuilt here, choosing a category
            // always returns to its root folder.
            selectPath = GlobalObject.GlobalTempVar.ProjectPath + selectString + dirType;

            // Only these four categories have online packs; for them the online button is enabled
            // and the category remembered so ControlCanUse can return to it.
            if (dirType == "Background" || dirType == "Half" || dirType == "BGM" || dirType == "SE")
            {
                rdbOnline.IsEnabled = true;
                LastCanOnline = dirType;
            }

            BindData();
        }

        /// <summary>
        /// Rebuilds showItemss for the current category and source. Local mode adds a Back row when
        /// below the category root and then loads the folder; online mode lists one folder row per
        /// pack followed by a Materials row. A localised title is then built from selectPath and
        /// the scroll position reset.
        /// </summary>
        private void BindData()
        {
            if (!Inited)
                return;

            showItemss.Clear();
            isSearching = false;

            GlobalObject.GlobalTempVar.SinglePlayer.PlaybackStopped += SinglePlayer_PlaybackStopped;

            #region 刷新之前的文件图标变化
            if (GlobalObject.GlobalTempVar.SinglePlayer.PlaybackState == PlaybackState.Playing && selectedShowData != null
                && selectedShowData.Type == Root.ShowData.ShowType.Music)
            {
                foreach (Root.ShowData sd in showItemss)
                {
                    if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                    {
                        sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                        break;
                    }
                }
            }
            #endregion

            // Local mode: folder contents; otherwise the online pack list.
            if (this.rdbLoacl.IsChecked.Value)
            {
                // Depth test with ProjectPath C:\Proj: C:\Proj\Graphics\Half becomes
                // Graphics\Half, 2 parts, so no Back row; C:\Proj\Graphics\Half\Sub becomes 3
                // parts and gets one.
                if (selectPath.Replace(GlobalObject.GlobalTempVar.ProjectPath + @"\", "").Split('\\').Length > 2)
                {
                    // Audio rows show their icon through PicF with Pic null, image rows through
                    // Pic; the same split recurs for every row type below.
                    if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                    {
                        picList.ItemContainerStyle = Resources["MyListBoxStyleList_ForMic"] as Style;
                        Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                        {
                            Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                            PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png"),
                            Pic = null
                        };
                        showItemss.Add(_tmp);
                    }
                    else
                    {
                        Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                        {
                            Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                            Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png")
                        };
                        showItemss.Add(_tmp);
                    }
                }
                // Appends the folder's own rows after the Back row.
                GetShowItemss();
            }
            else
            {
                // Detached while the pack rows are added and reattached at the end, so the list
                // redraws once.
                picList.ItemsSource = null;

                Dictionary<string, PackItem> nowPack = new Dictionary<string, PackItem>();
                switch (nowselectpack)
                {
                    case "Background":
                        nowPack = this.backgroundPack;
                        break;
                    case "Half":
                        nowPack = this.halfPack;
                        break;
                    case "SE":
                        nowPack = this.sePack;
                        break;
                    case "BGM":
                        nowPack = this.bgmPack;
                        break;
                    // Categories without packs show nothing online: the method returns here with
                    // showItemss cleared and picList detached.
                    default: return;
                }

                // Rows are added in the dictionary's order, so row i is the pack ElementAt(i)
                // later resolves; picList_MouseLeftButtonUp passes SelectedIndex as packIndex on
                // that basis.
                for (int i = 0; i < nowPack.Count; i++)
                {
                    var singlePack = nowPack.ElementAt(i);
                    var name = singlePack.Value.Name;
                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Folder, Root.ShowData.DragType.MainScreen) { Name = name };
                    if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                    {
                        picList.ItemContainerStyle = Resources["MyListBoxStyleList_ForMic"] as Style;
                        _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResPack.png");
                        _tmp.Pic = null;
                    }
                    else
                    {
                        _tmp.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResPack.png");
                    }
                    showItemss.Add(_tmp);
                }

                // The Materials row comes after all pack rows, so pack rows keep indexes 0 to
                // Count-1.
                var _data = new Root.ShowData(Root.ShowData.ShowType.Materials, Root.ShowData.DragType.MainScreen)
                {
                    Name = LangClass.GetResourceByKey("MENU_SUCAIKU")
                };
                if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                {
                    _data.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/ico_6.png");
                    _data.Pic = null;
                }
                else
                {
                    _data.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/ico_6.png");
                    _data.PicF = null;
                }
                showItemss.Add(_data);

                // The pack list is the first online level; isInPack becomes true only once a pack
                // is opened.
                isInPack = false;     // 默认打开一级界面
                picList.ItemsSource = showItemss;
            }

            // Builds a title from the category name onward, e.g. C:\Proj\Graphics\Half\Sub gives
            // Half\Sub, then replaces the tag with its localised label. If the tag is not in the
            // path, IndexOf gives -1 and the whole path is used.
            if (!string.IsNullOrEmpty(selectPath))
            {
                int selectIndex = selectPath.IndexOf(nowselectpack);
                var selectTitle = selectPath.Substring(selectIndex >= 0 && selectIndex < selectPath.Length ? selectIndex : 0);
                switch (nowselectpack)
                {
                    case "Background":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNBG"));
                        break;
                    case "Half":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNHALF"));
                        break;
                    case "SE":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNSE"));
                        break;
                    case "BGM":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNBGM"));
                        break;
                    case "Voice":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNVOICE"));
                        break;
                    case "Face":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNFACE"));
                        break;
                    case "Button":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTNBTN"));
                        break;
                    case "Mood":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTN_MENUITEMMOOD"));
                        break;
                    case "Other":
                        selectTitle = selectTitle.Replace(nowselectpack, LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_BTN_MENUITEMOTHER"));
                        break;
                }

                // The title is drawn in light grey in local mode and in a darker grey in online
                // mode.
                if (this.rdbOnline.IsChecked == false)
                    AddToContent(selectTitle, new SolidColorBrush(Color.FromRgb(218, 218, 218)));
                else
                    AddToContent(selectTitle, new SolidColorBrush(Color.FromRgb(109, 109, 109)));

            }
            // Image categories also reset the paging counters; audio categories only scroll back
            // to the top.
            if (nowselectpack != "SE" && nowselectpack != "BGM" && nowselectpack != "Voice")
            {
                ReloadListScrollData();
            }
            else
            {
                if (this.lvPicScrollView != null)
                    this.lvPicScrollView.ScrollToTop();
            }

            if (showItemss != null)
            {
                picList.Focus();
            }
        }

        /// <summary>
        /// Runs when the shared player stops. While the player still reports Playing, a new clip
        /// has already started, so nothing is reset.
        /// </summary>
        private void SinglePlayer_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (GlobalObject.GlobalTempVar.SinglePlayer.PlaybackState == PlaybackState.Playing)
                return;
            soundPath = "";
            if (selectedShowData == null) return;
            if (selectedShowData.Type == Root.ShowData.ShowType.Music)
            {
                foreach (Root.ShowData sd in showItemss)
                {
                    if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                    {
                        sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 在下方状态栏增加当前项目的路径
        /// </summary>
        /// <param name="str"></param>
        private void AddToContent(string str, SolidColorBrush Color)
        {
        }

        /// <summary>
        /// 获得图片资源
        /// </summary>
        public void GetShowItemss(bool isSearch = false, string sreachValue = "")
        {
            // Appends rows for local mode to a list that BindData or SearchLocal has just cleared.
            // While searching, a Back row comes first. Button categories list the project's
            // buttons, filtered by the search text when searching; other categories either search
            // the folder synchronously or hand off to the background folder loader.
            StopAndClearBackgroundWorker();

            #region 为返回添加第一个ShowData

            // Search results are not a folder level, so this Back row only ends search mode; see
            // the Back branch in picList_MouseLeftButtonUp.
            if (isSearch)
            {
                if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                {
                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                    {
                        Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                        PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png"),
                        Pic = null
                    };
                    showItemss.Add(_tmp);
                }
                else
                {
                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                    {
                        Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                        Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png")
                    };
                    showItemss.Add(_tmp);
                }
            }

            #endregion

            // Buttons are not read from files: they come from the project data, and BtnIndex keeps
            // each row's position in that list.
            if (nowselectpack == "Button")
            {
                for (int i = 0; i < GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count; i++)
                {
                    AvgButton button = GlobalObject.GlobalTempVar.Pdata.System.Buttons[i];
                    #region old
                    // Buttons lacking either image name are skipped, and while searching so are
                    // buttons whose name does not contain the search text; an empty search text
                    // matches every name.
                    if (button.MoveImage.name == "" || button.NoneImage.name == "")
                    {
                        continue;
                    }
                    if (button.Name.IndexOf(sreachValue) <= -1 && isSearch)
                    {
                        continue;
                    }
                    #endregion

                    // Path points at the button's idle image inside the current folder; its
                    // thumbnail is loaded later by LoadImageDataByBackground.
                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Button, Root.ShowData.DragType.MainScreen)
                    {
                        Name = FileClass.SetStringLength(button.Name, _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                        Path = selectPath + @"\" + button.NoneImage.name,
                        BtnIndex = i,
                        ResFloderName = nowselectpack
                    };
                    showItemss.Add(_tmp);
                    //异步实现图片加载
                    LoadImageDataByBackground(_tmp);
                }
            }
            else
            {
                #region 本地资源文件加载搜索
                if (isSearch)
                {
                    #region 搜索形式1 从文件夹搜索

                    //获取所有搜索到的文件数组
                    List<string> list = FileClass.GetFileList(selectPath, true);
                    // Each entry returned by GetFileList for selectPath is matched by plain,
                    // case-sensitive substring on the whole entry string.
                    for (int i = 0; i < list.Count; i++)
                    {

                        if (list[i].IndexOf(sreachValue) > -1)
                        {

                            // Image matches are kept only in the five image categories and are
                            // decoded at once, with their pixel size and file size in the tooltip;
                            // a bitmap that fails to load shows as 0X0.
                            if (BrineLin.ImageClass.IsBmpMELSARELSupport(list[i]))
                            {
                                if (nowselectpack == "Background" || nowselectpack == "Half" || nowselectpack == "Face" ||
                                    nowselectpack == "Mood" || nowselectpack == "Other" )
                                {
                                    BitmapImage bmp = ImageClass.LoadBitmapSource(list[i]);
                                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Pic, Root.ShowData.DragType.MainScreen)
                                    {
                                        Name = FileClass.SetStringLength(FileClass.GetFileNameEx(list[i]), _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                                        Pic = ImageClass.LoadBitmapSource(list[i]),
                                        Path = list[i],
                                        ToolTip = LangClass.GetResourceByKey("DIALOG_TUXIANGCHICUN") + (bmp == null ? 0 : (int)bmp.Width) + "X" + (bmp == null ? 0 : (int)bmp.Height) + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(list[i]),
                                        ResFloderName = nowselectpack,
                                    };
                                    showItemss.Add(_tmp);
                                    // An image row is complete; continue skips the audio test for
                                    // this entry.
                                    continue;
                                }
                            }

                            // The pattern matches wav or mp3 anywhere in the text GetEndFile
                            // returns, ignoring case, and audio rows are only made in audio
                            // categories.
                            if (Regex.IsMatch(FileClass.GetEndFile(list[i]), @"((?i)wav)|((?i)mp3)"))
                            {
                                //播放图片和暂停图片换为暂停播放的图片
                                if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                                {
                                    BitmapImage pic;
                                    // The file currently playing keeps the playing icon in the
                                    // search results.
                                    if (soundPath == list[i])
                                    {
                                        pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                                    }
                                    else
                                    {
                                        pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                                    }

                                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Music, Root.ShowData.DragType.MainScreen)
                                    {
                                        Name = FileClass.SetStringLength(FileClass.GetFileNameEx(list[i]), _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                                        Pic = pic,
                                        Path = list[i],
                                        ToolTip = LangClass.GetResourceByKey("DIALOG_SHUANGJISHITING") + "\n" + LangClass.GetResourceByKey("DIALOG_ZAICISHUANGJITING") + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(list[i]),
                                        ResFloderName = nowselectpack,
                                    };

                                    // Skin choice: no skin path gives the default icon, a path
                                    // containing common-style the normal icon, and any other
                                    // non-empty path the high-contrast icon; an empty skin path
                                    // leaves PicF unset.
                                    if (GlobalStaticVar.UserTR.SkinPath != null)
                                    {
                                        //换肤了
                                        if (GlobalStaticVar.UserTR.SkinPath.Length > 0)
                                        {
                                            if (GlobalStaticVar.UserTR.SkinPath.Contains("common-style"))
                                            {
                                                //普通图片
                                                _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                                            }
                                            else
                                            {
                                                //高对比度
                                                _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/BitmapWhite/Music_pic.png");
                                            }
                                        }
                                    }//换肤
                                    else
                                    {
                                        //默认
                                        _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                                    }

                                    showItemss.Add(_tmp);
                                }
                            }
                        }
                    }

                    #endregion
                }
                else
                {
                    #region 搜索形式2 从文件夹加载所有内容到ShowItems里
                    // Without a search, the folder is scanned on a worker thread.
                    LoadLocalImageData();

                    #endregion
                }
                #endregion
            }


        }

        /// <summary>
        /// 加载本地图片数据
        /// </summary>
        private void LoadLocalImageData()
        {
            // Starts a fresh worker that scans selectPath. picList is detached so rows added from
            // the worker don't redraw one at a time; the completion handler reattaches it.
            StopCloudThread();

            picList.ItemsSource = null;

            //异步数据加载
            if (loadLocalBackgroudworker != null)
            {
                // The previous worker is asked to cancel and its handlers are removed, so its late
                // completion can neither reattach the list nor start loads for stale rows; its
                // DoWork stops at the next CancellationPending check.
                loadLocalBackgroudworker.CancelAsync();
                loadLocalBackgroudworker.DoWork -= new DoWorkEventHandler(loadLocalBackgroudworker_DoWork);
                loadLocalBackgroudworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(loadLocalBackgroudworker_RunWorkerCompleted);
            }
            loadLocalBackgroudworker = new BackgroundWorker();
            loadLocalBackgroudworker.WorkerSupportsCancellation = true;
            loadLocalBackgroudworker.DoWork += new DoWorkEventHandler(loadLocalBackgroudworker_DoWork);
            loadLocalBackgroudworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadLocalBackgroudworker_RunWorkerCompleted);
            loadLocalBackgroudworker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread after the scan: reattaches the list and starts a deferred icon,
        /// duration or thumbnail load for each row. The count check ends the loop if showItemss
        /// changes meanwhile, for instance when a new bind clears it.
        /// </summary>
        void loadLocalBackgroudworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            picList.ItemsSource = showItemss;

            var count = showItemss.Count;
            for (int i = 0; i < showItemss.Count; i++)
            {
                if (count != showItemss.Count) break;
                LoadImageDataByBackground(showItemss[i]);
            }
        }

        /// <summary>
        /// Runs off the UI thread. Subfolders come first, then files, each sorted with Array.Sort's
        /// default string order. Each row is built and added through a synchronous
        /// Dispatcher.Invoke, so the ShowData and its icons are created on the UI thread.
        /// </summary>
        void loadLocalBackgroudworker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker localWorker = sender as BackgroundWorker;
            //本地文件夹
            DirectoryInfo folder = new DirectoryInfo(selectPath);
            // A missing folder leaves the list empty; the completion handler still reattaches it.
            if (!folder.Exists)
                return;

            //加载生成所有文件
            string[] files = FileClass.GetFolderFiles(selectPath);
            //加载文件
            string[] folders = Directory.GetDirectories(selectPath);

            if (files.Length > 0)
                Array.Sort(files);

            if (folders.Length > 0)
                Array.Sort(folders);

            #region 显示目录中的文件和文件夹
            //加载文件夹
            for (int i = 0; i < folders.Length; i++)
            {
                // Checked once per entry so a cancelled scan stops adding rows promptly.
                if (localWorker != null && localWorker.CancellationPending) return;
                //显示文件夹里含有的文件和文件夹的内容
                string s1 = "";
                string toolTip = "";
                // Each folder's direct subfolders and files are read to build its tooltip.
                string[] foldersInFolder = Directory.GetDirectories(folders[i]);
                string[] filesInFolder = FileClass.GetFolderFiles(folders[i]);
                if (foldersInFolder != null)
                {
                    // Subfolder summary: a fixed word for none, one or two names, or the first two
                    // names followed by ... when there are more. Names are the full paths with the
                    // parent folder prefix removed.
                    switch (foldersInFolder.Length)
                    {
                        case 0:
                            s1 = "无";
                            break;
                        case 1:
                            s1 = foldersInFolder[0].Replace(folders[i] + @"\", "");
                            break;
                        case 2:
                            s1 = foldersInFolder[0].Replace(folders[i] + @"\", "") + "，" + foldersInFolder[1].Replace(folders[i] + @"\", "");
                            break;
                        default:
                            s1 = foldersInFolder[0].Replace(folders[i] + @"\", "") + "，" + foldersInFolder[1].Replace(folders[i] + @"\", "") + "...";
                            break;
                    }
                }
                // For a folder holding subfolders A, B and C and the single file x.png, the
                // tooltip's first line shows a count of 3 with A，B..., and its second line a count
                // of 1 with x.png.
                toolTip = "文件夹(" + (foldersInFolder == null ? 0 : foldersInFolder.Length) + @"):" + s1;
                if (filesInFolder != null)
                {
                    // File summary works like the subfolder one but lists up to three names before
                    // adding ...
                    switch (filesInFolder.Length)
                    {
                        case 0:
                            s1 = "无";
                            break;
                        case 1:
                            s1 = filesInFolder[0].Replace(folders[i] + @"\", "");
                            break;
                        case 2:
                            s1 = filesInFolder[0].Replace(folders[i] + @"\", "") + "，" + filesInFolder[1].Replace(folders[i] + @"\", "");
                            break;
                        case 3:
                            s1 = filesInFolder[0].Replace(folders[i] + @"\", "") + "，" + filesInFolder[1].Replace(folders[i] + @"\", "") + "，" + filesInFolder[2].Replace(folders[i] + @"\", "");
                            break;
                        default:
                            s1 = filesInFolder[0].Replace(folders[i] + @"\", "") + "，" + filesInFolder[1].Replace(folders[i] + @"\", "") + "，" + filesInFolder[2].Replace(folders[i] + @"\", "") + "...";
                            break;
                    }
                }
                toolTip = toolTip + "\n文件(" + (filesInFolder == null ? 0 : filesInFolder.Length) + @"):" + s1;

                // Invoke blocks until the lambda has run, so the loop variable i it captures still
                // holds this iteration's value when it is read.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Checked again on the UI thread because cancellation can arrive while the
                    // call waits in the dispatcher queue.
                    if (localWorker != null && localWorker.CancellationPending) return;
                    Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Folder, Root.ShowData.DragType.MainScreen)
                    {
                        Name = FileClass.SetStringLength(FileClass.GetFileName(folders[i]), _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                        Path = folders[i],
                        ToolTip = toolTip,
                    };
                    showItemss.Add(_tmp);
                }));
            }
            //加载文件
            for (int i = 0; i < files.Length; i++)
            {
                if (localWorker != null && localWorker.CancellationPending) return;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (localWorker != null && localWorker.CancellationPending) return;
                    // Supported images become picture rows only in the five image categories;
                    // their thumbnails are loaded after the scan.
                    if (BrineLin.ImageClass.IsBmpMELSARELSupport(files[i]))
                    {
                        if (nowselectpack == "Background" || nowselectpack == "Half" || nowselectpack == "Face" ||
                            nowselectpack == "Mood" || nowselectpack == "Other" )
                        {
                            Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Pic, Root.ShowData.DragType.MainScreen)
                            {
                                Name = FileClass.SetStringLength(FileClass.GetFileNameEx(files[i]), _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                                Path = files[i],
                                ResFloderName = nowselectpack,
                            };

                            // ScaleRate is stored on the row: in large-icon view 0.0899 for
                            // Background, 0.158 for Half, 0.2 for Other and 1 for Face and Mood;
                            // list view uses 0.16 for every category.
                            switch (this._currentMaterialShowMode)
                            {
                                case MaterialShowMode.ShowMode_LargeIcon:
                                    if (nowselectpack == "Background")
                                        _tmp.ScaleRate = 0.0899;
                                    else if (nowselectpack == "Half")
                                        _tmp.ScaleRate = 0.158;
                                    else if (nowselectpack == "Other")
                                        _tmp.ScaleRate = 0.2;
                                    else
                                        _tmp.ScaleRate = 1;
                                    break;
                                default:
                                    _tmp.ScaleRate = 0.16;
                                    break;
                            }
                            showItemss.Add(_tmp);
                            // Leaves only the lambda, so an image is never also checked as audio.
                            return;
                        }
                    }

                    //音乐路径是正确的 实现读取对应的文件名存入数据结构
                    if (Regex.IsMatch(FileClass.GetEndFile(files[i]), @"((?i)wav)|((?i)mp3)"))
                    {
                        //播放图片和暂停图片换为暂停播放的图片
                        if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                        {
                            BitmapImage pic = null;
                            if (soundPath == files[i])
                            {
                                pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                            }
                            else
                            {
                                pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                            }

                            // Audio names always use the list-view limit, and MusicTime stays 0:01
                            // until worker_DoWork reads the real duration.
                            Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Music, Root.ShowData.DragType.MainScreen)
                            {
                                Name = FileClass.SetStringLength(FileClass.GetFileNameEx(files[i]), nameListLength),
                                Pic = pic,
                                Path = files[i],
                                ToolTip = LangClass.GetResourceByKey("DIALOG_SHUANGJISHITING") + "\n" + LangClass.GetResourceByKey("DIALOG_ZAICISHUANGJITING") + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(files[i]),
                                ResFloderName = nowselectpack,
                                MusicTime = "0:01"
                            };

                            if (GlobalStaticVar.UserTR.SkinPath != null)
                            {
                                //换肤了
                                if (GlobalStaticVar.UserTR.SkinPath.Length > 0)
                                {
                                    if (GlobalStaticVar.UserTR.SkinPath.Contains("common-style"))
                                    {
                                        //普通图片
                                        _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                                    }
                                    else
                                    {
                                        //高对比度
                                        _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/BitmapWhite/Music_pic.png");
                                    }
                                }
                            }//换肤
                            else
                            {
                                //默认
                                _tmp.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                            }
                            showItemss.Add(_tmp);
                        }
                    }
                }));
            }
            #endregion
        }

        /// <summary>
        /// Reads a clip's length through the Windows shell: GetDetailsOf with column -1 returns the
        /// item's info-tip text, and the first h:mm:ss match in it is used. For 0:03:25 the part
        /// after the first colon is 03:25, and a leading zero is dropped to give 3:25. No match, or
        /// any exception, yields 0:01.
        /// </summary>
        private string GetSongTime(string SongPath)
        {
            try
            {
                var dir = Path.GetDirectoryName(SongPath);
                var filename = Path.GetFileName(SongPath);
                FileInfo logFileInfo = new FileInfo(SongPath);//转换成为file文件格式        
                var shl = new Shell();
                var fol = shl.NameSpace(dir);
                var folderItem = fol.ParseName(filename);
                var s = fol.GetDetailsOf(folderItem, -1);
                var r = new Regex(@"\d:\d{2}:\d{2}");
                var m = r.Match(s);

                if (m.Value != "")
                {
                    var result = m.Value;
                    result = result.Substring(result.IndexOf(":") + 1);
                    // Only one leading zero is removed, so 0:00:07 becomes 0:07.
                    if (result.IndexOf("0") == 0)
                    {
                        result = result.Substring(1);
                    }
                    return result;
                }
                else
                {
                    return "0:01";
                }

            }
            catch
            {
                return "0:01";
            }
        }

        /// <summary>
        /// 开启后台线程实现图片的加载
        /// </summary>
        /// <param name="_tmp"></param>
        private void LoadImageDataByBackground(Root.ShowData _tmp)
        {
            // Each row gets its own short-lived worker; its DoWork only queues a UI-thread update,
            // so the actual loading runs on the dispatcher at Background priority.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync(_tmp);
        }

        private void StopAndClearBackgroundWorker()
        {
        }

        /// <summary>
        /// 线程处理数据并返回
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is disposed once its work has been handed to the dispatcher.
            BackgroundWorker callBackWorker = sender as BackgroundWorker;
            if (callBackWorker != null)
            {
                callBackWorker.Dispose();
                callBackWorker = null;
            }
        }

        /// <summary>
        /// Chooses the deferred update by row type: music rows get their duration, plus the playing
        /// icon if they hold the current clip; folder rows get the folder icon; all other rows get
        /// a thumbnail. Each update is queued with BeginInvoke and recorded in dispatcherList so
        /// StopCloudThread can abort it before it runs.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Root.ShowData tempShowData = e.Argument as Root.ShowData;
            if (tempShowData != null)
            {
                #region 获取音乐播放时间
                if (tempShowData.Type == Root.ShowData.ShowType.Music)
                {
                    DispatcherOperation dispatcherO = this.Dispatcher.BeginInvoke(new Action<Root.ShowData>((Root.ShowData tempData) =>
                    {
                        //播放时长
                        if (tempData != null && !string.IsNullOrEmpty(tempData.Path))
                        {
                            // GetSongTime calls the shell on the UI thread when this update runs.
                            tempData.MusicTime = GetSongTime(tempData.Path);
                            if (tempData.Path.Equals(soundPath))
                            {
                                tempData.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                            }
                        }
                    }), DispatcherPriority.Background, tempShowData);

                    lock (dispatcherList) dispatcherList.Add(dispatcherO);
                    return;
                }
                #endregion

                #region 加载本地资源
                if (tempShowData.Type == Root.ShowData.ShowType.Folder)
                {
                    DispatcherOperation dispatcherO = this.Dispatcher.BeginInvoke(new Action<Root.ShowData>((Root.ShowData tempData) =>
                    {
                        if (tempData != null && !string.IsNullOrEmpty(tempData.Path))
                        {
                            // Folder icons follow the same PicF-for-audio, Pic-for-images split as
                            // in BindData.
                            if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                            {
                                tempData.PicF = new BitmapImage(new Uri(@"pack://application:,,,/StaticResource/Bitmap/cloudResPack.png"));
                                tempData.Pic = null;
                            }
                            else
                            {
                                tempData.Pic = new BitmapImage(new Uri(@"pack://application:,,,/StaticResource/Bitmap/cloudResPack.png"));
                            }
                        }
                    }), DispatcherPriority.Background, tempShowData);
                    lock (dispatcherList) dispatcherList.Add(dispatcherO);
                    return;
                }

                // Remaining rows, such as pictures and buttons, are decoded at 85 by 72; rows
                // without a Path, such as Back rows, are left as they are.
                DispatcherOperation disPatcher = this.Dispatcher.BeginInvoke(new Action<Root.ShowData>((Root.ShowData tempData) =>
                {
                    //原图加载显示
                    if (tempData != null && !string.IsNullOrEmpty(tempData.Path))
                    {
                        tempData.Pic = BrineLin.ImageClass.LoadBitmapSource(tempShowData.Path, 85, 72, true);
                    }
                }), DispatcherPriority.Background, tempShowData);
                lock (dispatcherList) dispatcherList.Add(disPatcher);

                #endregion
            }
        }

        /// <summary>
        /// Resets the paging state and scrolls to the top, once the scroll viewer is known.
        /// </summary>
        private void ReloadListScrollData()
        {
            isAllLoad = false;
            currentLoadCount = 1;

            if (this.lvPicScrollView != null)
                this.lvPicScrollView.ScrollToTop();
        }

        /// <summary>
        /// 通过资源获取路径生成图片并返回
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <returns></returns>
        private BitmapImage LoadResourceStream(string resourcePath)
        {
            // Copies the whole resource into a MemoryStream before creating the image, and returns
            // null when no stream comes back for the URI. Each call makes a new BitmapImage, so
            // rows never share an icon object.
            StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri(resourcePath, UriKind.RelativeOrAbsolute));
            if (info != null && info.Stream != null)
            {
                BitmapImage ret = new BitmapImage();
                using (BinaryReader reader = new BinaryReader(info.Stream))
                {
                    var buffer = reader.ReadBytes((int)info.Stream.Length);
                    ret.BeginInit();
                    ret.StreamSource = new MemoryStream(buffer);
                    ret.EndInit();
                }
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Acts on the selected row when the left button is released. Command_OpenFolder_Executed
        /// calls it with e null, which skips the scrollbar check.
        /// </summary>
        private void picList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            #region 使鼠标放在滚动条上不刷新
            // Releasing the mouse on the scrollbar must not reopen the selected row.
            if (e != null && e.OriginalSource is ScrollViewer)
                return;
            #endregion

            Object item = picList.SelectedItem;

            if (item == null)
                return;

            Root.ShowData curItem = item as Root.ShowData;

            #region 加载文件夹
            if (curItem.Type == Root.ShowData.ShowType.Folder)
            {
                if (rdbLoacl.IsChecked.Value)
                {
                    // Only the last segment of the row's path is appended: selectPath ...\Half
                    // with row path ...\Half\Sub becomes ...\Half\Sub.
                    selectPath = selectPath + "\\" + curItem.Path.Substring(curItem.Path.LastIndexOf("\\") + 1);
                    BindData();
                }
                else
                {
                    // Online folder rows are packs, listed first and in dictionary order by
                    // BindData, so the selected index is the pack's position in the dictionary.
                    packIndex = picList.SelectedIndex;
                    BindDataInPack(packIndex);
                }
            }
            #endregion
            #region 加载返回
            else if (curItem.Type == Root.ShowData.ShowType.Back)
            {
                StopCloudThread();

                // In local mode Back either ends a search or moves up one folder; online it simply
                // rebinds the pack list.
                if (this.rdbLoacl.IsChecked.Value)
                {
                    if (this.isSearching)
                        this.isSearching = false;
                    else
                        selectPath = FileClass.GetPathWithoutLastFolder(selectPath);
                }
                BindData();
            }

            #endregion
            #region 加载音乐点击
            else if (curItem.Type == Root.ShowData.ShowType.Music)
            {
                //防止互斥错误
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (GlobalObject.GlobalTempVar.SinglePlayer != null)
                    {
                        GlobalObject.GlobalTempVar.SinglePlayer.Stop();
                    }
                }));

                // Clicking the row that is playing stops it. Online clips play under their path
                // plus .mp3, so both forms are compared.
                if (soundPath == curItem.Path + ".mp3" || soundPath == curItem.Path)
                {
                    GlobalObject.GlobalTempVar.SinglePlayer.Stop();
                    soundPath = "";
                    if (selectedShowData != null && selectedShowData.Type == Root.ShowData.ShowType.Music)
                    {
                        foreach (Root.ShowData sd in showItemss)
                        {
                            if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                            {
                                sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                                return;
                            }
                        }
                    }
                    return;
                }

                // An online clip may already have been renamed to its .mp3 name by an earlier
                // play, so either name counts as present.
                if (File.Exists(curItem.Path) || File.Exists(curItem.Path + ".mp3"))
                {
                    if (GlobalObject.GlobalTempVar.SinglePlayer.PlaybackState == PlaybackState.Playing)
                    {
                        GlobalObject.GlobalTempVar.SinglePlayer.Stop();
                    }

                    soundPath = "";

                    // Puts the idle icon back on the row of the clip that was playing before.
                    if (selectedShowData != null && selectedShowData.Type == Root.ShowData.ShowType.Music)
                    {
                        foreach (Root.ShowData sd in showItemss)
                        {
                            if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                            {
                                sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                                break;
                            }
                        }
                    }

                    string musicPath = curItem.Path;
                    // The cached online file has no extension; it is renamed to end in .mp3 before
                    // playing, and later clicks and ShowItemsAdd look for that name.
                    if (rdbOnline.IsChecked == true && !musicPath.Contains(".mp3"))
                    {
                        FileClass.Rename(curItem.Path, curItem.Path + ".mp3");
                        musicPath = curItem.Path + ".mp3";
                    }

                    // StopMediaPlayer clears soundPath when the player reports Playing, so it has
                    // to run before soundPath is set to the new clip.
                    StopMediaPlayer();
                    GlobalObject.GlobalTempVar.PlayMusic(musicPath);
                    soundPath = musicPath;
                    selectedShowData = curItem;
                    //播放图片和暂停图片换为暂停播放的图片
                    curItem.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                }
            }
            #endregion
            #region 素材库按钮
            else if (curItem.Type == Root.ShowData.ShowType.Materials)
            {
                // Without a session the offline dialog is shown once, with its logIn event wired
                // to the main window's login; if there is still no session afterwards, the library
                // is not opened.
                if (GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.SessionId == null)
                {
                    OffLine off = new OffLine();
                    off.logIn += TempVar.MainForm.Login;
                    off.ShowDialog();
                }

                if (GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.SessionId == null)
                {
                    return;
                }
                
                MaterialUIClass.SaveSetGameName += MainWindow.SetUnSaveGameName; //给字段赋值
                MaterialUIClass.OpenMateriaLib();
            }
            #endregion
        }

        /// <summary>
        ///  播放完毕之后关闭音乐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void player_MediaEnded(object sender, EventArgs e)
        {
            StopMediaPlayer();
        }

        /// <summary>
        /// 暂停播放音乐
        /// </summary>
        private void StopMediaPlayer()
        {
            // Stops only when the player reports Playing; otherwise soundPath and icons are left
            // as they are.
            if (GlobalObject.GlobalTempVar.SinglePlayer.PlaybackState == PlaybackState.Playing)
            {
                GlobalObject.GlobalTempVar.SinglePlayer.Stop();
                soundPath = "";
                if (selectedShowData != null)
                {
                    if (selectedShowData.Type == Root.ShowData.ShowType.Music)
                    {
                        foreach (Root.ShowData sd in showItemss)
                        {
                            if (sd.Path == selectedShowData.Path && sd.Name == selectedShowData.Name)
                            {
                                sd.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                                return;
                            }
                        }
                    }
                }
            }
        }

        private string GetSignArgument()
        {
            string signResult = string.Empty;

            var loginName = Convert.ToBase64String(Encoding.Default.GetBytes(GlobalStaticVar.userInfo.UserName));
            var loginPwd = Convert.ToBase64String(Encoding.Default.GetBytes(GlobalStaticVar.userInfo.Password));
            var uid = GlobalStaticVar.userInfo.UID.ToString();
            var sid = GlobalStaticVar.userInfo.SessionId;
            var toolVersion = GlobalObject.GlobalTempVar.ToolVersion;
            var projectPath = GlobalObject.GlobalTempVar.Pdata.Project_path;
            var screen = GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width.ToString() + "*" + GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height.ToString();
            var cg_interface = WebClass.BASE_CG;

            signResult = loginName + " " + loginPwd + " " + uid + " " + sid + " " + toolVersion + " \"" + projectPath + "\" " + screen + " " + cg_interface;
            return signResult;
        }

        public void BindDataInPack(int index)
        {
            // Opens the pack at position index in the current category's dictionary: pending cloud
            // work is stopped, the list detached and a worker started to fetch the pack's
            // contents.
            StopCloudThread();

            picList.ItemsSource = null;

            LoadCloudImageData(index);
        }

        private void LoadCloudImageData(int index)
        {
            // A previous pack load is cancelled and detached so that its completion no longer
            // reattaches the list. Its DoWork stops adding rows once it sees CancellationPending.
            if (cloudImageBackgroudworker != null)
            {
                cloudImageBackgroudworker.CancelAsync();
                cloudImageBackgroudworker.DoWork -= new DoWorkEventHandler(cloudImageBackgroudworker_DoWork);
                cloudImageBackgroudworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(cloudImageBackgroudworker_RunWorkerCompleted);

                cloudImageBackgroudworker = null;
            }
            // The index travels as the worker argument, while DoWork reads nowselectpack itself,
            // so the category is whatever is current when it runs.
            cloudImageBackgroudworker = new BackgroundWorker();
            cloudImageBackgroudworker.WorkerSupportsCancellation = true;
            cloudImageBackgroudworker.DoWork += new DoWorkEventHandler(cloudImageBackgroudworker_DoWork);
            cloudImageBackgroudworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(cloudImageBackgroudworker_RunWorkerCompleted);
            // RunWorkerCompleted later reattaches the list and queues the downloads.
            cloudImageBackgroudworker.RunWorkerAsync(index);

            if (nowselectpack == "SE" || nowselectpack == "BGM")
            {
                LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
            }
        }

        private string GetLangType(int type)
        {
            // Maps the user's language setting to the lang query value: 0 gives chinese, 1 gives
            // english, any other value an empty value.
            switch (type)
            {
                case 0:
                    return "chinese";
                case 1:
                    return "english";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Runs off the UI thread: fetches every page of the chosen pack's resource list, then
        /// rebuilds showItemss as a Back row, the resources that suit the project and a Materials
        /// row, each added on the UI thread. Sets isInPack unless it returned early.
        /// </summary>
        void cloudImageBackgroudworker_DoWork(object sender, DoWorkEventArgs e)
        {
            int id = (int)e.Argument;
            BackgroundWorker cloudWorker = sender as BackgroundWorker;

            Dictionary<string, PackItem> nowPack = new Dictionary<string, PackItem>();
            switch (nowselectpack)
            {
                case "Background":
                    nowPack = this.backgroundPack;
                    break;
                case "Half":
                    nowPack = this.halfPack;
                    break;
                case "SE":
                    nowPack = this.sePack;
                    break;
                case "BGM":
                    nowPack = this.bgmPack;
                    break;
                // Categories without packs end the worker without touching the list.
                default: return;
            }

            // id must be below the pack count, since ElementAt throws otherwise.
            var pack = nowPack.ElementAt(id);
            int state;
            Hashtable list = Utils.JsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(WebClass.BASE_CG + "tool/category_good/get_resource_list?gid=" + pack.Value.Id + "&page=1&sign=") + "&lang=" + GetLangType(GlobalStaticVar.UserTR.LanguageType), out state));
            // ret 1 marks success; any other value leaves the list as it was while isInPack still
            // becomes true.
            if (list["ret"] != null && list["ret"].ToString() == "1")
            {
                Hashtable ht = Utils.JsonToHash(list["list"].ToString());

                var totalCount = ht["total_count"];
                int totalPage = 0;
                if (totalCount != null && !string.IsNullOrEmpty(totalCount.ToString()))
                {
                    var num = Convert.ToInt32(totalCount.ToString());
                    // Pages hold 100 entries: a total of 250 gives 3 pages, 200 gives 2, and 0
                    // gives 0, so no further requests.
                    totalPage = num % 100 == 0 ? num / 100 : num / 100 + 1;
                }

                var curData = Utils.JsonItemToHash(ht["list"].ToString(), true);

                if (totalPage > 1)
                {
                    // Pages 2 onward are appended in order to page 1's entries; a page whose ret
                    // is not 1 is skipped without retry.
                    for (int i = 2; i <= totalPage; i++)
                    {
                        Hashtable nextList = Utils.JsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(WebClass.BASE_CG + "tool/category_good/get_resource_list?gid=" + pack.Value.Id + "&page=" + i.ToString() + "&sign=") + "&lang=" + GetLangType(GlobalStaticVar.UserTR.LanguageType), out state));

                        if (nextList["ret"] != null && nextList["ret"].ToString() == "1")
                        {
                            var nextData = Utils.JsonToHash(nextList["list"].ToString());

                            if (curData != null)
                                curData.AddRange(Utils.JsonItemToHash(nextData["list"].ToString(), true));
                        }
                    }
                }

                // Last cancellation check before the list is cleared, so a worker cancelled during
                // the page downloads doesn't wipe a list another load is filling.
                if (cloudWorker != null && cloudWorker.CancellationPending) return;
                showItemss.Clear();

                // Send is the highest dispatcher priority, so the Back row is added ahead of any
                // queued Background-priority updates.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (cloudWorker != null && cloudWorker.CancellationPending) return;
                    if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                    {
                        picList.ItemContainerStyle = Resources["MyListBoxStyleList_ForMic"] as Style;
                        Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                        {
                            Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                            PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png"),
                            Pic = null
                        };
                        showItemss.Add(_tmp);

                    }
                    else
                    {
                        Root.ShowData _tmp = new Root.ShowData(Root.ShowData.ShowType.Back, Root.ShowData.DragType.MainScreen)
                        {
                            Name = LangClass.GetResourceByKey("COMMON_FANHUI"),
                            Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/cloudResBack.png")
                        };
                        showItemss.Add(_tmp);
                    }
                }), DispatcherPriority.Send);

                #region 遍历出resmd5

                if (curData != null)
                {
                    foreach (Hashtable s in curData)
                    {
                        if (cloudWorker != null && cloudWorker.CancellationPending) return;
                        if (s.Count == 0 || !s.ContainsKey("extra"))
                            continue;
                        
                        // For Background and Half only entries whose extra value starts with the
                        // project's screen height before the first '_' are kept: with a height of
                        // 720, 720_x is kept and 1080_x dropped. Other categories keep every entry
                        // that has extra.
                        if (s["extra"].ToString().Split('_')[0] == GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height.ToString() || (nowselectpack != "Background" && nowselectpack != "Half"))
                        {

                            ShowItemsAdd(s);
                        }
                    }
                }

                // The Materials row is added last, after all resources.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (cloudWorker != null && cloudWorker.CancellationPending) return;
                    var _data = new Root.ShowData(Root.ShowData.ShowType.Materials, Root.ShowData.DragType.MainScreen)
                    {
                        Name = LangClass.GetResourceByKey("MENU_SUCAIKU")
                    };
                    if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
                    {
                        _data.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/ico_6.png");
                        _data.Pic = null;
                    }
                    else
                    {
                        _data.Pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/ico_6.png");
                        _data.PicF = null;
                    }
                    showItemss.Add(_data);
                }), DispatcherPriority.Send);
                #endregion

            }
            isInPack = true;
        }

        /// <summary>
        /// Accepts a name only when it is non-empty, contains none of the characters
        /// Path.GetInvalidFileNameChars lists (directory separators among them) and is not . or ..,
        /// so a cache path built from it names a file directly inside the cache folder.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..";
        }

        /// <summary>
        /// Adds one online resource row on the UI thread. The row's Path is the cache folder plus
        /// resmd5, the file the download step writes; entries without an acceptable resmd5 are
        /// dropped.
        /// </summary>
        public void ShowItemsAdd(Hashtable ht)
        {
            if (ht["resmd5"] == null || !IsPlainFileName(ht["resmd5"].ToString()))
                return;
            if (nowselectpack == "BGM" || nowselectpack == "SE" || nowselectpack == "Voice")
            {
                Root.ShowData _tmpshow = null;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BitmapImage pic = new BitmapImage();
                    // Online clips are played under their .mp3 name, so that is the name compared
                    // with soundPath.
                    if (soundPath == ThreadMode.ResCache.GetSavePath() + ht["resmd5"] + ".mp3")
                    {
                        pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Playintmic.png");
                    }
                    else
                    {
                        pic = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/MusicICO.png");
                    }
                    // OnlineShowName keeps the full extra text for the preview title, and
                    // MusicTime converts the music_time seconds with ConvertTime.
                    _tmpshow = new Root.ShowData(Root.ShowData.ShowType.Music, Root.ShowData.DragType.MainScreen)
                    {
                        Name = FileClass.SetStringLength(FileClass.GetFileNameEx(ht["extra"].ToString()), nameListLength),
                        Pic = pic,
                        Path = ThreadMode.ResCache.GetSavePath() + ht["resmd5"],
                        OnlineShowName = ht["extra"].ToString(),
                        ResFloderName = nowselectpack,
                        Md5Data = ht["resmd5"].ToString(),
                        MusicTime = ConvertTime(ht["music_time"].ToString())
                    };

                    if (GlobalStaticVar.UserTR.SkinPath != null)
                    {
                        //换肤了
                        if (GlobalStaticVar.UserTR.SkinPath.Length > 0)
                        {
                            if (GlobalStaticVar.UserTR.SkinPath.Contains("common-style"))
                            {
                                //普通图片
                                _tmpshow.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                            }
                            else
                            {
                                //高对比度
                                _tmpshow.PicF = LoadResourceStream("pack://application:,,,/StaticResource/BitmapWhite/Music_pic.png");
                            }
                        }
                    }//换肤
                    else
                    {
                        //默认
                        _tmpshow.PicF = LoadResourceStream("pack://application:,,,/StaticResource/Bitmap/Music_pic.png");
                    }
                    showItemss.Add(_tmpshow);
                }), DispatcherPriority.Send);
            }
            else
            {
                Root.ShowData _tmpshow = null;
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        // The display name drops a fixed prefix, 4 characters for Background and 8
                        // for the other image categories; for Background, 720_sky.png gives
                        // sky.png.
                        string imageName = nowselectpack == "Background" ? ht["extra"].ToString().Remove(0, 4) : ht["extra"].ToString().Remove(0, 8);

                        _tmpshow = new Root.ShowData(Root.ShowData.ShowType.Pic, Root.ShowData.DragType.MainScreen)
                        {
                            Name = FileClass.SetStringLength(FileClass.GetFileNameEx(imageName), _currentMaterialShowMode == MaterialShowMode.ShowMode_List ? nameListLength : nameLargeLength),
                            Path = ThreadMode.ResCache.GetSavePath() + ht["resmd5"],
                            OnlineShowName = ht["extra"].ToString(),
                            ResFloderName = nowselectpack,
                            Md5Data = ht["resmd5"].ToString()
                        };

                        // Same scale table as the local loader, so online and local thumbnails
                        // match in each view.
                        switch (this._currentMaterialShowMode)
                        {
                            case MaterialShowMode.ShowMode_LargeIcon:
                                if (nowselectpack == "Background")
                                    _tmpshow.ScaleRate = 0.0899;
                                else if (nowselectpack == "Half")
                                    _tmpshow.ScaleRate = 0.158;
                                else if (nowselectpack == "Other")
                                    _tmpshow.ScaleRate = 0.2;
                                else
                                    _tmpshow.ScaleRate = 1;
                                break;
                            default:
                                _tmpshow.ScaleRate = 0.16;
                                break;
                        }

                        showItemss.Add(_tmpshow);
                    }), DispatcherPriority.Send);

            }
        }

        /// <summary>
        /// Runs on the UI thread: reattaches the list, queues one LoadCloudImage per row, Back and
        /// Materials rows included, and then starts the pool that downloads and converts them. The
        /// count check stops queuing if the list changes while looping.
        /// </summary>
        void cloudImageBackgroudworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            picList.ItemsSource = showItemss;

            var count = showItemss.Count;
            for (int i = 0; i < count; i++)
            {
                if (count != showItemss.Count) break;
                LoadRealCloudImageData(showItemss[i]);
            }

            LoadCloudImageTaskPool.GetInstance().StartTask();

        }

        /// <summary>
        /// Copies the row's path, folder, scale and md5 into a job; the result is matched back to a
        /// row by path in loadObject_ConvertComplete.
        /// </summary>
        private void LoadRealCloudImageData(Root.ShowData showData)
        {
            LoadCloudImage loadObject = new LoadCloudImage(showData.Path, showData.ResFloderName, showData.ScaleRate, showData.Md5Data);
            loadObject.ConvertComplete += loadObject_ConvertComplete;
            LoadCloudImageTaskPool.GetInstance().AddValue(loadObject);
        }

        /// <summary>
        /// Called from the pool task that ran the job. The first row whose Path equals the reported
        /// path gets the converted image or, for audio, the new tooltip; rows already replaced by a
        /// rebind are not found and nothing changes.
        /// </summary>
        void loadObject_ConvertComplete(object sender, ConvertEventArgs e)
        {
            if (e != null && !string.IsNullOrEmpty(e.SourcePath))
            {
                var fileShow = (from data in showItemss
                                where !string.IsNullOrEmpty(data.Path) && data.Path.Equals(e.SourcePath)
                                select data).FirstOrDefault();

                if (fileShow != null)
                {
                    if (e.DataType == Root.ShowData.ShowType.Pic)
                    {
                        fileShow.Pic = e.ConvertImage;
                    }
                    else if (e.DataType == Root.ShowData.ShowType.Music)
                    {
                        fileShow.ToolTip = e.MusicToolTip;
                    }
                }
            }
        }

        /// <summary>
        /// One download-and-convert job run by LoadCloudImageTaskPool. StartConvert fetches the
        /// file named by cloudMD5 into the cache when neither it nor its .mp3 copy exists, then
        /// raises ConvertComplete with a scaled image or an audio tooltip.
        /// </summary>
        public class LoadCloudImage : IDisposable
        {
            private string savePath;
            private string resFolder;
            private double scaleRate;
            private string cloudMD5;

            public event EventHandler<ConvertEventArgs> ConvertComplete;

            public LoadCloudImage(string path, string folderName, double tempScale, string tempMd5)
            {
                this.savePath = path;
                this.resFolder = folderName;
                this.scaleRate = tempScale;
                this.cloudMD5 = tempMd5;
            }

            public void StartConvert()
            {
                // A file already cached, either as downloaded or renamed for playback, is not
                // fetched again.
                if (!File.Exists(ThreadMode.ResCache.GetSavePath() + cloudMD5) && !File.Exists(ThreadMode.ResCache.GetSavePath() + cloudMD5 + ".mp3"))
                {
                    // Up to 3 attempts: each request writes its status into i, and the loop ends
                    // early once that status is 200 or a non-empty body has been saved. The URL
                    // uses the first two characters of the md5 as a subfolder, so the name needs
                    // at least two characters.
                    for (int i = 0, count200 = 0; i != 200 && count200 < 3; count200++)//按照md5取资源
                    {
                        if (!IsPlainFileName(cloudMD5))
                            break;
                        byte[] byteRes = WebClass.RequestURLByte(WebClass.BASE_CDN2 + "/sharedlib/" + cloudMD5.ToString().Substring(0, 2) + "/" + cloudMD5.ToString(), out i);

                        if (byteRes != null && byteRes.Length != 0)
                        {
                            FileClass.ByteToFile(ThreadMode.ResCache.GetSavePath() + cloudMD5, byteRes);
                            break;
                        }
                    }
                }

                // Voice never raises the event; BGM and SE report only a tooltip; every other
                // folder reports a picture scaled by scaleRate.
                if (resFolder != "BGM" && resFolder != "SE" && resFolder != "Voice")
                {
                    if (this.ConvertComplete != null)
                    {
                        ConvertEventArgs _args = new ConvertEventArgs
                        {
                            SourcePath = savePath,
                            ConvertImage = BrineLin.ImageClass.GetImageSourceByPath(savePath, scaleRate),
                            DataType = Root.ShowData.ShowType.Pic
                        };
                        this.ConvertComplete(this, _args);
                    }
                }
                else if (resFolder == "BGM" || resFolder == "SE")
                {
                    if (this.ConvertComplete != null)
                    {
                        ConvertEventArgs _args = new ConvertEventArgs
                        {
                            SourcePath = savePath
                        };
                        // The size is read from the plain file or, once it has been renamed for
                        // playback, from its .mp3 copy.
                        if (File.Exists(savePath))
                        {
                            _args.MusicToolTip = LangClass.GetResourceByKey("DIALOG_DANJISHITINGYINYUE") + "\n" + LangClass.GetResourceByKey("DIALOG_ZAICIDANJITINGZHI") + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(savePath);
                        }
                        else
                        {
                            _args.MusicToolTip = LangClass.GetResourceByKey("DIALOG_DANJISHITINGYINYUE") + "\n" + LangClass.GetResourceByKey("DIALOG_ZAICIDANJITINGZHI") + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(savePath + ".mp3");
                        }
                        _args.DataType = Root.ShowData.ShowType.Music;
                        this.ConvertComplete(this, _args);
                    }
                }
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Result of one job: the row path it belongs to, and either the scaled image or the audio
        /// tooltip, with DataType saying which.
        /// </summary>
        public class ConvertEventArgs : EventArgs
        {
            public string SourcePath { get; set; }
            public BitmapImage ConvertImage { get; set; }
            public string MusicToolTip { get; set; }

            public Root.ShowData.ShowType DataType { get; set; }
        }

        /// <summary>
        /// Single queue of LoadCloudImage jobs worked by 16 tasks. Jobs are queued with AddValue
        /// and processed only after StartTask; each task runs until the queue is empty or isStop is
        /// set, so a later batch needs another StartTask.
        /// </summary>
        public class LoadCloudImageTaskPool
        {
            private static LoadCloudImageTaskPool taskPoolInstance;

            private bool isStop = false;
            private CancellationTokenSource tokenSource;
            private CancellationToken token;

            /// <summary>
            /// Lazily creates the single instance without a lock; the calls in this panel all come
            /// from UI-thread handlers.
            /// </summary>
            public static LoadCloudImageTaskPool GetInstance()
            {
                if (taskPoolInstance == null)
                {
                    taskPoolInstance = new LoadCloudImageTaskPool();
                }
                return taskPoolInstance;
            }

            private ConcurrentQueue<LoadCloudImage> sourceDataQueue = new ConcurrentQueue<LoadCloudImage>();

            private LoadCloudImageTaskPool()
            {

            }

            /// <summary>
            /// Each task loops: it quits when the queue is empty or isStop is set, otherwise takes
            /// one job and runs it. The token only stops tasks that have not started yet; a running
            /// task notices a stop through isStop after its current job.
            /// </summary>
            private void TaskWorker()
            {
                Task.Factory.StartNew(() =>
                {
                    while (isStop == false)
                    {
                        if (sourceDataQueue.Count <= 0)
                        {
                            break;
                        }
                        LoadCloudImage tempSourceData;
                        // TryDequeue can fail when another task took the last job after the count
                        // check; the loop then checks the count again.
                        bool dequeueResult = sourceDataQueue.TryDequeue(out tempSourceData);
                        {
                            if (dequeueResult)
                            {
                                tempSourceData.StartConvert();
                            }
                        }
                    }
                }, token);
            }

            public void AddValue(LoadCloudImage addData)
            {
                sourceDataQueue.Enqueue(addData);
            }

            public void StartTask()
            {
                // A fresh token source for each start, because a cancelled one cannot be reset.
                tokenSource = new CancellationTokenSource();
                token = tokenSource.Token;
                isStop = false;
                // Sixteen tasks share the queue, so up to sixteen downloads and conversions run at
                // once.
                for (int i = 0; i < 16; i++)
                {
                    TaskWorker();
                }
            }

            /// <summary>
            /// Stops workers at their next loop check and drops every queued job; a job already
            /// running finishes and may still raise ConvertComplete.
            /// </summary>
            public void StopTask()
            {
                isStop = true;
                if (tokenSource != null)
                {
                    tokenSource.Cancel();
                }
                while (sourceDataQueue.Count > 0)
                {
                    LoadCloudImage tempSourceData;
                    bool dequeueResult = sourceDataQueue.TryDequeue(out tempSourceData);
                }
            }
        }

        /// <summary>
        /// Stops pending cloud and thumbnail work before a rebind: cancels tracked download
        /// workers, aborts every queued dispatcher update that has not run yet, and empties the
        /// pool's queue. Aborting an operation that already completed has no effect, and errors
        /// from either step are ignored.
        /// </summary>
        public void StopCloudThread()
        {
            #region loadCloudImageThread
            if (loadCloudWorkerList != null && loadCloudWorkerList.Count > 0)
            {
                for (int i = loadCloudWorkerList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        loadCloudWorkerList[i].CancelAsync();
                        loadCloudWorkerList[i].DoWork -= new DoWorkEventHandler(saveAndLoadWorker_DoWork);
                        loadCloudWorkerList[i] = null;
                    }
                    catch
                    {

                    }
                }
                loadCloudWorkerList.Clear();
            }
            #endregion

            #region UI thread
            // dispatcherList is filled from worker threads, so it is read and cleared under its
            // own lock.
            lock (dispatcherList)
            if (dispatcherList != null && dispatcherList.Count > 0)
            {
                for (int j = dispatcherList.Count - 1; j >= 0; j--)
                {
                    try
                    {
                        dispatcherList[j].Abort();
                    }
                    catch
                    {

                    }
                }
                dispatcherList.Clear();
            }
            #endregion

            LoadCloudImageTaskPool.GetInstance().StopTask();
        }

        /// <summary>
        /// Downloads a row's resource into the cache by md5 when it is missing, with the same
        /// three-attempt rule as StartConvert, then queues the display update.
        /// </summary>
        void saveAndLoadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Root.ShowData sd = e.Argument as Root.ShowData;
            if (sd != null)
            {
                if (IsPlainFileName(sd.Md5Data) && !File.Exists(ThreadMode.ResCache.GetSavePath() + sd.Md5Data))
                {
                    for (int i = 0, count200 = 0; i != 200 && count200 < 3; count200++)//按照md5取资源
                    {
                        byte[] byteRes = WebClass.RequestURLByte(WebClass.BASE_CDN2 + "/sharedlib/" + sd.Md5Data.Substring(0, 2) + "/" + sd.Md5Data, out i);

                        if (byteRes != null && byteRes.Length != 0)
                        {
                            FileClass.ByteToFile(ThreadMode.ResCache.GetSavePath() + sd.Md5Data, byteRes);
                            break;
                        }
                    }
                }

                LoadImageAndShow(sd);
            }
        }

        private void LoadImageAndShow(Root.ShowData tempShowData)
        {
            // Queued at Background priority and tracked in dispatcherList like the local thumbnail
            // updates, so StopCloudThread can abort it.
            DispatcherOperation disPatcher = this.Dispatcher.BeginInvoke(new Action<Root.ShowData>((Root.ShowData tempData) =>
             {
                 if (tempData != null && !string.IsNullOrEmpty(tempData.Path))
                 {
                     // Image folders get a picture scaled by the row's ScaleRate; audio rows get a
                     // tooltip with the file size.
                     if (tempShowData.ResFloderName != "BGM" && tempShowData.ResFloderName != "SE" && tempShowData.ResFloderName != "Voice")
                     {
                         var cloudImage = BrineLin.ImageClass.GetImageSourceByPath(tempShowData.Path, tempShowData.ScaleRate);
                         tempData.Pic = cloudImage;
                         cloudImage = null;
                     }
                     else if (tempData != null && tempData.Type == Root.ShowData.ShowType.Music)
                     {
                         if (!string.IsNullOrEmpty(tempData.Path))
                         {
                             tempData.ToolTip = LangClass.GetResourceByKey("DIALOG_SHUANGJISHITING") + "\n" + LangClass.GetResourceByKey("DIALOG_ZAICISHUANGJITING") + "\n" + LangClass.GetResourceByKey("DIALOG_WENJIANDAXIAO") + FileClass.FileSize(tempData.Path);
                         }
                     }
                 }
             }), DispatcherPriority.Background, tempShowData);

            lock (dispatcherList) dispatcherList.Add(disPatcher);
        }

        private string ConvertTime(string time)
        {
            int s;
            // Turns a seconds count into m:ss: 205 gives 3:25 and 65 gives 1:05. Empty or
            // non-numeric input gives 00:01.
            if (!string.IsNullOrEmpty(time) && int.TryParse(time, out s))
            {
                TimeSpan ts = new TimeSpan(0, 0, 0, s);
                StringBuilder sbSong = new StringBuilder();
                sbSong.Append(ts.Minutes + ":" + (ts.Seconds <= 9 ? "0" + ts.Seconds : ts.Seconds.ToString()));
                return sbSong.ToString();
            }
            else
            {
                return "00:01";
            }
        }

        /// <summary>
        /// 重新绑定数据，用来处理图片和音乐的删除和重命名（由于abort功能不完善造成的错误）
        /// </summary>
        public void AgainBindData()
        {
            // Rebinds whichever source is active; online it reopens the pack at packIndex.
            if (this.rdbLoacl.IsChecked == true)
                this.BindData();
            else
                this.BindDataInPack(packIndex);
        }

        private void rdbOnline_Checked(object sender, RoutedEventArgs e)
        {
            // Stops cloud work and disables the local-only controls before rebinding, so the
            // online list is built with the restricted menu in place.
            StopCloudThread();
            ControlCanUse(false);
            this.BindData();
        }

        private void rdbLoacl_Checked(object sender, RoutedEventArgs e)
        {
            // Re-enables the local controls and rebinds the current local folder.
            StopCloudThread();
            ControlCanUse(true);
            BindData();
        }

        public void ControlCanUse(bool isOk)
        {
            // If the current category has no online packs, switch back to the last category that
            // had, by simulating its button click, which also rebinds; if none was remembered, the
            // category stays as it is.
            if (nowselectpack != "Background" && nowselectpack != "Half" && nowselectpack != "BGM" && nowselectpack != "SE")
            {
                //上次选择的
                if (LastCanOnline == "Background")
                    this.btnMenu_Click(this.btnBg, null);
                else if (LastCanOnline == "Half")
                    this.btnMenu_Click(this.btnHalf, null);
                else if (LastCanOnline == "BGM")
                    this.btnMenu_Click(this.btnBgm, null);
                else if (LastCanOnline == "SE")
                    this.btnMenu_Click(this.btnSe, null);
            }

            // Face, Voice, Button and Other have only local content, and the file commands act on
            // local paths, so all of them follow isOk.
            this.btnFace.IsEnabled =  isOk;
            this.btnVoice.IsEnabled = isOk;
            this.btnBtn.IsEnabled = isOk;
            this.menuItemOther.IsEnabled = isOk;
            if (this.txbSearch != null) 
                this.txbSearch.IsEnabled = isOk;

            if (this.txbSearch != null)
            {
                if (!isOk)
                {
                    this.txbSearch.IsReadOnly = true;
                    this.txbSearch.Foreground = new SolidColorBrush(Color.FromRgb(109, 109, 109));
                }
                else
                {
                    this.txbSearch.Foreground = new SolidColorBrush(Color.FromRgb(218, 218, 218));
                    this.txbSearch.IsReadOnly = false;
                }
            }

            if (this.imgRefresh != null)
                this.imgRefresh.IsEnabled = isOk;

            if (this.cboAdd != null)
                this.cboAdd.IsEnabled = isOk;

            if (this.cboOpen != null)
                this.cboOpen.IsEnabled = isOk;

            if (this.CopyItem != null)
                this.CopyItem.IsEnabled = isOk;

            if (this.CutItem != null)
                this.CutItem.IsEnabled = isOk;

            if (this.PasteItem != null)
                this.PasteItem.IsEnabled = isOk;

            if (this.DeleteItem != null)
                this.DeleteItem.IsEnabled = isOk;

            if (this.RenameItem != null)
                this.RenameItem.IsEnabled = isOk;

            if (this.NewFolderItem != null)
                this.NewFolderItem.IsEnabled = isOk;

            if (this.AddItem != null)
                this.AddItem.IsEnabled = isOk;

            if (this.OpenLocationItem != null)
                this.OpenLocationItem.IsEnabled = isOk;
        }

        void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //记录ListBoxItem中的内容，便于在拖动的时候传递    
            ListBoxItem li = (sender as ListBoxItem);
            // Folder rows are remembered at press time so dropping a folder onto itself can be
            // ignored.
            Root.ShowData data = li.DataContext as Root.ShowData;
            if (data != null && data.Type == Root.ShowData.ShowType.Folder)
            {
                LastDropItem = li;
            }
            // Start point for the drag-distance test in the move handler.
            this.startPoint = e.GetPosition(picList);
        }

        void ListBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Resetting to the default point cancels a pending drag.
            this.startPoint = new Point();
        }

        void ListBoxItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The default Point marks no press; a drag starts once the move exceeds the system
                // drag distance.
                if (this.startPoint != new Point())
                {
                    //判断是否拖动ListBox时
                    Point point = e.GetPosition(picList);
                    Vector diff = this.startPoint - point;

                    if (e.LeftButton == MouseButtonState.Pressed && Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        ListBoxItem li = sender as ListBoxItem;
                        if (li != null)
                        {
                            Root.ShowData data = li.DataContext as Root.ShowData;
                            if (data.Type == Root.ShowData.ShowType.Back)
                            {
                                return;
                            }
                            DataObject dataObject = new DataObject(data);
                            // The ShowData itself is the drag payload, and Back rows never start a
                            // drag. DoDragDrop blocks until the drop finishes; startPoint is then
                            // reset so the same press cannot start a second drag.
                            DragDrop.DoDragDrop(li, dataObject, DragDropEffects.Move);
                            if (data.Type == Root.ShowData.ShowType.Folder)
                            {
                                LastDropItem = li;
                            }
                        }
                        this.startPoint = new Point();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            // Moves on disk happen only in local mode.
            if (rdbLoacl.IsChecked == false) return;
            ListBoxItem item = (sender as ListBoxItem);
            if (item == null) return;

            Root.ShowData dropData = item.DataContext as Root.ShowData;
            // Dropping a folder onto the item it was dragged from does nothing.
            if (dropData.Type == Root.ShowData.ShowType.Folder)
            {
                if (LastDropItem != null && item != null)
                {
                    if (LastDropItem == item)
                        return;
                }
            }
            // Payloads shaped as an object array with at least 3 entries carry the type name at
            // index 0 and the source path at index 2; any other payload is read as a ShowData in
            // the else branch.
            object[] nowDropData = e.Data.GetData(typeof(object[])) as object[];
            if (item != null && nowDropData != null && nowDropData.Length >= 3)
            {
                string selType = nowDropData[0].ToString();
                string selPath = nowDropData[2].ToString();
                //路径相同
                string Path = dropData.Path;
                if (selPath == Path)
                    return;

                // The clip that is playing cannot be moved; a message is shown instead.
                if (soundPath == selPath && soundPath != "")
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_TUOZHUAIZAIBOFANG"), 1, 3, false, "", "", "");
                    return;
                }

                // Dropping on the Back row moves into the parent of the current folder.
                if (dropData.Type.ToString() == "Back")
                {
                    Path = FileClass.GetPathWithoutLastFolder(selectPath);
                }
                // A folder move is a copy followed by a recursive delete of the source. If the
                // target already holds a folder of that name the user must confirm, and a source
                // that is that same folder is left alone.
                if (selType == "Folder")
                {
                    DirectoryInfo dir = new DirectoryInfo(selPath);
                    if (!Directory.Exists(Path + @"\" + dir.Name))  //检查文件是否存在
                    {
                        FileClass.CopyDirectory(selPath, Path);
                        FileClass.DelFolder(selPath, true);
                        BindData();
                    }
                    else
                    {
                        bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMING") + dir.Name + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "");
                        if ((bool)flag && selPath != Path + @"\" + dir.Name)
                        {
                            FileClass.CopyDirectory(selPath, Path);
                            FileClass.DelFolder(selPath, true);
                            BindData();
                        }
                    }
                }
                else
                {
                    // A file move copies first and deletes the source only when the copy reports
                    // success; a failed copy shows a message and leaves both places as they were.
                    FileInfo file = new FileInfo(selPath);
                    if (!File.Exists(Path + @"\" + file.Name))
                    {
                        //不是文件夹里的文件
                        if (FileClass.CopyFile(selPath, Path + @"\" + file.Name) == false)
                        {
                            MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                            msBox.ShowDialog();
                        }
                        else
                        {
                            FileClass.DelFile(selPath);
                            BindData();
                        }
                    }
                    else
                    {
                        bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMINGWENJIAN") + file.Name + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "");
                        if ((bool)flag)
                        {
                            if (FileClass.CopyFile(selPath, Path + @"\" + file.Name) == false)
                            {
                                MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                msBox.ShowDialog();
                            }
                            else
                            {
                                FileClass.DelFile(selPath);
                                BindData();
                            }
                        }
                    }
                }
            }
            else
            {
                // ShowData payloads are moved only when the target item carries a folder whose
                // directory exists, using the same copy-then-delete steps.
                Root.ShowData data = e.Data.GetData(typeof(Root.ShowData)) as Root.ShowData;
                ListViewItem _item = sender as ListViewItem;
                Root.ShowData folder = null;
                if (_item != null)
                {
                    folder = _item.Content as Root.ShowData;
                }
                if (data != null && folder != null && folder.Type == Root.ShowData.ShowType.Folder)
                {
                    if (Directory.Exists(folder.Path))
                    {
                        if (data.Type == Root.ShowData.ShowType.Folder)
                        {
                            //文件夹
                            DirectoryInfo dir = new DirectoryInfo(data.Path);
                            if (!Directory.Exists(folder.Path + @"\" + dir.Name))  //检查文件是否存在
                            {
                                FileClass.CopyDirectory(data.Path, folder.Path);
                                FileClass.DelFolder(data.Path, true);
                                BindData();
                            }
                            else
                            {
                                bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMING") + dir.Name + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "");
                                if ((bool)flag && data.Path != folder.Path + @"\" + dir.Name)
                                {
                                    FileClass.CopyDirectory(data.Path, folder.Path);
                                    FileClass.DelFolder(data.Path, true);
                                    BindData();
                                }
                            }
                        }
                        else
                        {
                            FileInfo file = new FileInfo(data.Path);
                            if (!File.Exists(folder.Path + @"\" + file.Name))  //检查文件是否存在
                            {
                                //不是文件夹里的文件
                                if (FileClass.CopyFile(data.Path, folder.Path + @"\" + file.Name) == false)
                                {
                                    MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                    msBox.ShowDialog();
                                }
                                else
                                {
                                    FileClass.DelFile(data.Path);
                                    BindData();
                                }
                            }
                            else
                            {
                                bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("MELSAREL_AvgMaker_FAXIANTONGMINGWENJIANJIA") + file.Name + "\n" + LangClass.GetResourceByKey("MELSAREL_AvgMaker_SHIFOUTIHAUN") + "?", 1, 2, false, "", "", "");
                                if ((bool)flag)
                                {
                                    if (FileClass.CopyFile(data.Path, folder.Path + @"\" + file.Name) == false)
                                    {
                                        MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                        msBox.ShowDialog();
                                    }
                                    else
                                    {
                                        FileClass.DelFile(data.Path);
                                        BindData();
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // The preview is suppressed while the context menu is open, built only once per
                // hovered item, and skipped for Other and for rows without a path.
                if (this.contextMenu.IsOpen)
                    return;
                if (sender == null)
                    return;
                ListBoxItem lb = (ListBoxItem)sender;
                if (this.lbiLast == lb)
                    return;
                else
                    this.lbiLast = lb;

                Root.ShowData tempItem = (Root.ShowData)lb.Content;

                if (tempItem.Type == Root.ShowData.ShowType.Pic)
                {
                    if (nowselectpack == "Other")
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(tempItem.Path))
                        return;

                    var point = System.Windows.Forms.Control.MousePosition;//获取主窗体中右边listbox的位置
                    Point currentPoint = e.GetPosition(lb);
                    Point gridPoint = e.GetPosition(grid_linetwo);

                    // left is the screen X of the panel's right edge: screen mouse X minus mouse X
                    // within the panel plus panel width, so with the mouse at 900 on screen, 150
                    // inside a 300-wide panel, left is 1050. top lines the popup up with the
                    // item's top edge.
                    int left = (int)(point.X - e.GetPosition(this).X + this.ActualWidth);
                    int top = (int)(point.Y - currentPoint.Y);

                    // A new popup window is created for each hovered item and the previous one
                    // closed.
                    if (this.Browsepic == null)
                        this.Browsepic = new BrowsePic(true,"* 可拖拽到屏幕上");
                    else
                    {
                        this.Browsepic.Close();
                        this.Browsepic = new BrowsePic(true, "* 可拖拽到屏幕上");
                    }

                    // The image is scaled to fit 450 by 450; online rows are titled from
                    // OnlineShowName, local rows from the file name.
                    this.Browsepic.SetImage(ImageClass.ZoomBitmapEX(tempItem.Path, 450, 450), left, top,
                          rdbOnline.IsChecked == true ? FileClass.GetFileNameEx(tempItem.OnlineShowName) : FileClass.GetFileNameEx(tempItem.Path));
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 鼠标离开图片区域关闭弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the item also cancels any pending drag.
            this.startPoint = new Point();
            if (this.contextMenu.IsOpen)
                return;
            // Clearing lbiLast lets the next hover over the same item rebuild the preview.
            this.lbiLast = null;

            if (this.Browsepic == null)
                this.Browsepic = new BrowsePic(true,"* 可拖拽到屏幕上");
            if (this.Browsepic != null)
            {
                this.Browsepic.Visibility = Visibility.Hidden;
            }
            this.Browsepic.browsePicGrid.Background = null;
        }
        #endregion


        private void txbSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // The box shows a localised placeholder while empty; focusing it removes the
            // placeholder so typing starts from blank.
            if (this.txbSearch.Text == LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_FIND_CONTENTS"))
            {
                this.txbSearch.Text = "";
                this.txbSearch.Foreground = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
            }
        }

        private void txbSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box gets the placeholder back in grey.
            if (this.txbSearch.Text == "" || this.txbSearch.Text == null)
            {
                this.txbSearch.Foreground = new SolidColorBrush(Colors.Gray);
                this.txbSearch.Text = LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_FIND_CONTENTS");
            }

        }

        private void txbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Search is local only: in online mode Enter stops after the title update. An empty
            // query rebinds the folder and ends search mode.
            if (e.Key == Key.Return)
            {
                this.AddToContent(LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_SEARCHING_RESULTS"), new SolidColorBrush(Color.FromRgb(195, 195, 195)));
                if (this.rdbOnline.IsChecked == true)
                    return;
                var searchContent = this.txbSearch.Text.Trim();
                if (string.IsNullOrEmpty(searchContent))
                {
                    BindData();
                    isSearching = false;
                    return;
                }
                SearchLocal(searchContent);
                isSearching = true;
            }
        }

        public void SearchLocal(string sreachValue)
        {
            // Does nothing before RealInit has run.
            if (!Inited)
                return;

            foreach (AsyncFetchurlTask task in asyncFetchurlTaskList)
            {
                task.StopTask();
            }
            asyncFetchurlTaskList.Clear();

            // Cleared here because GetShowItemss appends to the list.
            showItemss.Clear();

            GetShowItemss(true, sreachValue);
        }

        private void cboAdd_Click(object sender, RoutedEventArgs e)
        {
            // Buttons are added through the project's button dialog rather than by copying files.
            if (nowselectpack == "Button")
            {
                SystemGameWin add = new SystemGameWin(3);
                add.SetProName = projectName => ProjectClass.UpdateTitle();
                add.ShowDialog();
                LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "导入至当前分类：" + nowselectpack);
                return;
            }

            var _op = new System.Windows.Forms.OpenFileDialog();
            //选择文件还是文件夹？以文件为例，可进行多选
            _op.Multiselect = true;
            _op.Title = LangClass.GetResourceByKey("DIALOG_DAORUQWNJIANZHI") + nowselectpack;
            // Audio categories accept mp3 and wav files, image categories png and jpg files.
            if (nowselectpack == "BGM" || nowselectpack == "SE" || nowselectpack == "Voice")
            {
                _op.Filter = "(音乐文件) *mp3,*wav | *mp3;*wav";
            }
            else
            {
                _op.Filter = "(图像文件) *png,*jpg | *png;*jpg";
            }
            if (_op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var paths = _op.FileNames;
                // The category folder is created if needed before its existing names are read.
                FileClass.BuildDir(selectPath);

                try
                {
                    // Names of files already directly in the folder decide whether a picked file
                    // is new or a replacement.
                    List<string> TemporaryFileNameList = new List<string>(Directory.GetFiles(selectPath));

                    //遍历出文件名
                    for (int a = 0; a < TemporaryFileNameList.Count; a++)
                    {
                        TemporaryFileNameList[a] = FileClass.GetFileName(TemporaryFileNameList[a]);
                    }
                    foreach (string s_n in paths)
                    {
                        string s_n_2 = FileClass.GetFileName(s_n);
                        // Files over 5 MiB (5,242,880 bytes) need confirmation; declining skips
                        // only that file.
                        if (FileClass.FileSizeByte(s_n) > 1024 * 1024 * 5)//注意文件的大小
                        {
                            if (!MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_NINDAORUDEWENJIAN") + FileClass.GetFileNameEx(s_n) + LangClass.GetResourceByKey("DIALOG_WUANGYEDUANYUNXINGBULIUCHANG"), 1, 2, false, "", "", "").Value)
                                continue;
                        }
                        if (TemporaryFileNameList.IndexOf(s_n_2) != -1)
                        {
                            if (MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMINGWENJIAN") + FileClass.GetFileName(s_n) + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "").Value)
                            {
                                //替换文件
                                if (s_n != selectPath + @"\" + s_n_2)
                                {
                                    // Replacing a file with itself is skipped. A failed copy stops
                                    // the import without rebinding, so files copied earlier in the
                                    // loop appear on the next refresh.
                                    if (FileClass.CopyFile(s_n, selectPath + "\\" + s_n_2) == false)
                                    {
                                        MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                        msBox.ShowDialog();
                                        return; //不bindData()
                                    }
                                }
                            }
                        }
                        else
                        {
                            //增加文件
                            if (FileClass.CopyFile(s_n, selectPath + "\\" + s_n_2) == false)
                            {
                                MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                msBox.ShowDialog();
                                return; //不bindData()
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception during the import shows an error message, and the list is
                    // still rebound below.
                    MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANDAORUCUOWU"), LangClass.GetResourceByKey("DIALOG_ZHENGZAIZANYONGHUOCIPANCUO") + "\n" + LangClass.GetResourceByKey("DIALOG_DAOZHIDAORUSHIBAI"), 0, 0, false, "", "", "", false, false);
                    msBox.ShowDialog();
                }
                this.BindData();
            }

            //添加Log
            LogClass.AddLog( LogClass.OperationType.ProjectOperate, "素材栏右键", "导入至当前分类：" + nowselectpack);
        }
        #region 命令

        private void cboOpen_Click(object sender, RoutedEventArgs e)
        {
            // Opens the current folder through WebClass.OpenNetwork.
            WebClass.OpenNetwork(selectPath, IntPtr.Zero);
        }

        /// <summary>
        /// 切换视图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboViewaslist_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is flipped here and then read to decide the new mode.
            cboViewaslist.IsChecked = !cboViewaslist.IsChecked;

            if (cboViewaslist.IsChecked)
            {
                this._currentMaterialShowMode = MaterialShowMode.ShowMode_List;
                this.picList.ItemContainerStyle = Resources["MyListBoxStyleList"] as Style;
                this.cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
                this.ViewaslistItem.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
            }
            else
            {
                // Audio categories stay in list mode whichever way the toggle goes.
                if (nowselectpack != "SE" && nowselectpack != "BGM" && nowselectpack != "Voice")
                {
                    this._currentMaterialShowMode = MaterialShowMode.ShowMode_LargeIcon;
                    this.picList.ItemContainerStyle = Resources["MyListBoxStyleLargeIcon"] as Style;
                }
                else
                {
                    this._currentMaterialShowMode = MaterialShowMode.ShowMode_List;
                    this.picList.ItemContainerStyle = Resources["MyListBoxStyleList"] as Style;
                }

                this.cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASLIST");
                this.ViewaslistItem.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASLIST");
            }

            // Stored as an int; RealInit reads 1 back as list view, so the round trip holds while
            // ShowMode_List converts to 1. The project is marked unsaved because the setting lives
            // in project data.
            GlobalObject.GlobalTempVar.Pdata.UserRm.CurrentMaterialShowMode = (int)this._currentMaterialShowMode;
            ProjectClass.SetUnSaveText();

            // The list is rebuilt so names and scales follow the new mode: the open pack, the pack
            // list, the current folder or the running search.
            if (this.rdbOnline.IsChecked.Value)
            {
                if (this.isInPack)
                {
                    this.BindDataInPack(this.packIndex);
                }
                else
                    this.BindData();
            }
            else
            {
                if (!this.isSearching)
                    this.BindData();
                else
                {
                    this.SearchLocal(this.txbSearch.Text.Trim());
                }
            }
        }

        private void Command_OpenFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //当没有选定时禁用菜单
            if (picList.SelectedItem == null)
            {
                // Enabled only when a folder row is selected.
                e.CanExecute = false;
                return;
            }
            var selectData = picList.SelectedItem as Root.ShowData;
            if (selectData.Type == Root.ShowData.ShowType.Folder)
            {
                //文件夹选定
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }

        private void Command_OpenFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reuses the click handler, which opens the selected row.
            this.picList_MouseLeftButtonUp(sender, null);
        }

        private void Command_Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //在线界面禁用刷新按钮
            if (this.rdbOnline.IsChecked == true && !this.isInPack)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Command_Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Online this reloads the open pack; locally the current folder.
            if (this.rdbOnline.IsChecked == true)
            {
                this.BindDataInPack(this.packIndex);
            }
            else
            {
                this.BindData();
            }
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "刷新（F5）");
        }

        private void Command_Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //当没有选定时禁用菜单
            if (picList.SelectedItem == null)
            {
                e.CanExecute = false;
                return;
            }

            var selectData = picList.SelectedItem as Root.ShowData;

            // Back and Button rows are not files, so copy is disabled for them.
            if (selectData.Type == Root.ShowData.ShowType.Back || selectData.Type == Root.ShowData.ShowType.Button)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            e.CanExecute = true;
        }

        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only a real Copy command clears isCut; Cut calls this with e null so its flag
            // survives.
            if (e != null)
                isCut = false;
            if (picList.SelectedItem == null)
                return;

            Root.ShowData selectData = picList.SelectedItem as Root.ShowData;
            if (selectData.Type == Root.ShowData.ShowType.Back)
                return;

            string targetPath = selectData.Path;
            if (soundPath == targetPath && soundPath != "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FUZHIYINYUEZAIBOFANG"), 1, 3, false, "", "", "");
                return;
            }
            // The clipboard holds the DirectoryInfo or FileInfo under custom format names, and
            // paste looks for the directory format first. A path that exists as neither leaves the
            // clipboard unchanged, yet paste is still enabled.
            if (Directory.Exists(targetPath))
            {
                DirectoryInfo tempDirectory = new DirectoryInfo(targetPath);
                Clipboard.SetData("DirectoryInfo", tempDirectory);
            }
            else if (File.Exists(targetPath))
            {
                var tempFileInfo = new FileInfo(targetPath);
                Clipboard.SetData("FileInfo", tempFileInfo);
            }
            isCanPaste = true;

            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "复制（Ctrl+C）");
        }

        private void Command_Cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //当没有选定时禁用菜单
            if (picList.SelectedItem == null)
            {
                e.CanExecute = false;
                return;
            }
            var selectData = picList.SelectedItem as Root.ShowData;

            if (selectData.Type == Root.ShowData.ShowType.Back || selectData.Type == Root.ShowData.ShowType.Button)
            {
                e.CanExecute = false;
                isCut = false;
                e.Handled = true;
                return;
            }
            e.CanExecute = true;
        }

        private void Command_Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //复制文件
            isCut = true;
            // Cut is copy with isCut set; the source is deleted only when the paste happens.
            Command_Copy_Executed(sender, null);
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "剪切（Ctrl+X）");
        }

        private void Command_Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste needs a prior copy. With nothing selected it pastes into the current folder; a
            // selected Back or Button row disables it.
            if (isCanPaste)
            {
                //当没有选定时禁用菜单
                if (picList.SelectedItem == null)
                {
                    e.CanExecute = true;
                    return;
                }

                var selectData = picList.SelectedItem as Root.ShowData;

                if (selectData.Type == Root.ShowData.ShowType.Back
                    || selectData.Type == Root.ShowData.ShowType.Button)
                {
                    e.CanExecute = false;
                    e.Handled = true;
                    return;
                }
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
            e.Handled = true;
        }

        private void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Cleared first, so one copy allows one paste even when the paste fails.
                isCanPaste = false;
                object data = Clipboard.GetData("DirectoryInfo");
                if (data != null)
                {
                    DirectoryInfo newDirectory = (DirectoryInfo)data;
                    // The target is always the current folder, whichever row is selected.
                    string tempDirectory = selectPath + "\\" + newDirectory.Name;
                    if (!Directory.Exists(tempDirectory))  //检查文件是否存在
                    {
                        // The source may have been moved or deleted since it was copied.
                        if (!Directory.Exists(newDirectory.FullName))
                        {
                            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_YUANSHIWENJIANGENGGAI"), 1, 3, false, "", "", "");
                            return;
                        }

                        try
                        {
                            FileClass.CopyDirectory(newDirectory.FullName, tempDirectory);
                        }
                        catch (Exception)
                        {
                            isCut = false;
                        }

                        // For a cut, the source folder is deleted after the copy call. A copy
                        // that throws clears isCut above, so the source is then kept.
                        if (isCut)
                        {
                            Directory.Delete(newDirectory.FullName, true);
                            isCut = false;
                        }
                        this.BindData();
                    }
                    else
                    {
                        bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMING") + newDirectory.Name + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "");
                        // On confirmation the folder is copied into selectPath unless source and
                        // target are the same folder, and the list is rebound.
                        if ((bool)flag)
                        {
                            if (tempDirectory != newDirectory.FullName)
                            {
                                FileClass.CopyDirectory(newDirectory.FullName, selectPath);
                            }
                            this.BindData();
                        }
                    }
                }
                else
                {
                    data = Clipboard.GetData("FileInfo");
                    if (data != null)
                    {
                        FileInfo newFileInfo = (FileInfo)data;
                        string tempFileInfo = selectPath + "\\" + newFileInfo.Name;
                        if (!File.Exists(tempFileInfo))  //检查文件是否存在
                        {
                            // For a cut the source file is deleted after the copy.
                            newFileInfo.CopyTo(tempFileInfo, true);
                            if (isCut)
                            {
                                File.Delete(newFileInfo.FullName);
                                isCut = false;
                            }
                            this.BindData();
                        }
                        else
                        {
                            //查看是不是该文件夹下的文件
                            bool? flag = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_FAXIANTONGMING") + newFileInfo.Name + "\n" + LangClass.GetResourceByKey("DIALOG_SHIFOUTIHUAN"), 1, 2, false, "", "", "");
                            if ((bool)flag)
                            {
                                // Confirming a paste of a file onto itself only rebinds; a failed
                                // copy shows a message and stops without rebinding.
                                if (tempFileInfo != newFileInfo.FullName) //覆盖
                                {
                                    if (FileClass.CopyFile(newFileInfo.FullName, tempFileInfo) == false)
                                    {
                                        MessageBoxEx msBox = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANXIAZAISHAOHOUZAIYONG"), 1, 3, false, "", "", "", false, false);
                                        msBox.ShowDialog();
                                        return; //不bindData()
                                    }
                                }
                                this.BindData();
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // Shown when a file to copy is no longer found.
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_WENJIANBUCUNZAIHUOYICHONGMINGMING"), 1, 3, false, "", "", "");
            }
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "粘贴（Ctrl+V）");
        }

        private void Command_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //当没有选定时禁用菜单
            if (picList.SelectedItem == null)
            {
                e.CanExecute = false;
                return;
            }

            var selectData = picList.SelectedItem as Root.ShowData;

            if (selectData.Type == Root.ShowData.ShowType.Back || selectData.Type == Root.ShowData.ShowType.Button)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            e.CanExecute = true;
        }

        private void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (picList.SelectedItems == null)
                    return;

                // Stops playback first, which clears soundPath when a clip was playing.
                CloseMusic();

                // The selection is copied before the confirmation because removing rows below
                // changes SelectedItems.
                int i = picList.SelectedItems.Count;
                List<Root.ShowData> list_selShowData = new List<Root.ShowData>();

                for (int ii = 0; ii < i; ii++)
                {
                    list_selShowData.Add((Root.ShowData)picList.SelectedItems[ii]);
                }

                bool? res = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_QUEDINGSHANCHU"), 1, 2, false, "", "", "");

                if ((bool)res == true)
                {
                    for (int ni = 0; ni < list_selShowData.Count; ni++)
                    {
                        Root.ShowData selData = list_selShowData[ni];
                        // A Back row or the playing clip ends the whole loop; entries handled
                        // before it stay deleted.
                        if (selData.Type == Root.ShowData.ShowType.Back)
                            return;

                        string targetPath = selData.Path;
                        if (soundPath == targetPath && soundPath != "")
                        {
                            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_SHANCHUYINYUEZAIBOFANG"), 1, 3, false, "", "", "");
                            return;
                        }

                        // Folders are deleted recursively; files are also taken out of showItemss
                        // before deletion.
                        if (Directory.Exists(targetPath))    //删除文件夹
                        {
                            Directory.Delete(targetPath, true);
                        }
                        else if (File.Exists(targetPath)) //删除图像文件
                        {
                            showItemss.Remove(selData);
                            File.Delete(targetPath);

                        }


                    }
                }

                // The preview popup is hidden because it may show a deleted image. An exception
                // anywhere ends the handler without rebinding or logging.
                this.lbiLast = null;
                if (this.Browsepic != null)
                {
                    this.Browsepic.Visibility = Visibility.Hidden;
                }
                this.Browsepic.browsePicGrid.Background = null;
                BindData();
                LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "删除（Delete）");
            }
            catch (Exception)
            {

            }

        }

        private void Command_Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //当没有选定时禁用菜单
            if (picList.SelectedItem == null)
            {
                e.CanExecute = false;
                return;
            }

            var selectData = picList.SelectedItem as Root.ShowData;

            if (selectData.Type == Root.ShowData.ShowType.Back || selectData.Type == Root.ShowData.ShowType.Button)
            {
                e.CanExecute = false;
                e.Handled = true;
                return;
            }
            e.CanExecute = true;
        }

        private void Command_Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (picList.SelectedItem == null)
                return;

            Root.ShowData selData = picList.SelectedItem as Root.ShowData;
            if (selData.Type == Root.ShowData.ShowType.Back)
                return;

            string targetPath = selData.Path;
            if (soundPath == targetPath && soundPath != "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_DANGQIANYINYUEZAIBOFANG"), 1, 3, false, "", "", "");
                return;
            }
            // AddFolder with false renames the existing path; the list is rebound only when the
            // dialog reports isOk.
            if (Directory.Exists(targetPath) || File.Exists(targetPath))
            {
                AddFolder add = new AddFolder(targetPath, false);
                add.ShowDialog();
                if (add.isOk)
                    this.BindData();

            }
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "重命名（F2）");
        }

        private void Command_NewFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //按钮新建不能添加文件夹
            if (this.nowselectpack != "Button")
                e.CanExecute = true;
            else
                e.CanExecute = false;
            e.Handled = true;
        }

        private void Command_NewFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // AddFolder with true creates a folder inside the current one.
            AddFolder add = new AddFolder(selectPath, true);
            add.ShowDialog();
            if (add.isOk)
                this.BindData();
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "新建文件夹（Insert）");
        }

        private void Command_Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Command_Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cboAdd_Click(sender, null);
        }

        private void Command_OpenLocation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Command_OpenLocation_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.cboOpen_Click(sender, null);
        }

        private void Command_Viewaslist_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Besides answering CanExecute, this keeps the menu headers in step with the current
            // mode each time WPF queries it; audio categories force the list style and disable the
            // command.
            if (nowselectpack == "SE" || nowselectpack == "BGM" || nowselectpack == "Voice")
            {
                picList.ItemContainerStyle = Resources["MyListBoxStyleList_ForMic"] as Style;
                cboViewaslist.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
                ViewaslistItem.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
                #region 替换右键标题内容
                if (this._currentMaterialShowMode != MaterialShowMode.ShowMode_List)
                {
                    this.ViewaslistItem.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASLIST");
                }
                else
                {
                    this.ViewaslistItem.Header = TryFindResource("RESOURCESPANEL_MENUBTN_COMBOITEM_VIEWASSMALLIMAGE");
                }
                #endregion
            }
            e.Handled = true;
            LogClass.AddLog(LogClass.OperationType.ProjectOperate, "素材栏右键", "切换至缩略图或列表，当前模式" + this._currentMaterialShowMode.ToString());
        }

        private void Command_Viewaslist_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reuses the toggle handler with the context-menu item as sender.
            this.cboViewaslist_Click(this.ViewaslistItem, null);
        }

        private void contextMenu_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click on the menu hides the preview popup, creating one first if none
            // exists.
            if (this.Browsepic == null)
                this.Browsepic = new BrowsePic(true,"* 可拖拽到屏幕上");

            if (this.Browsepic != null)
            {
                this.Browsepic.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region 图片和文件处理方法
        public void CloseMusic()
        {
            // Stops only an active clip; unlike StopMediaPlayer, row icons are not reset here.
            if (GlobalObject.GlobalTempVar.SinglePlayer.PlaybackState == PlaybackState.Playing)
            {
                GlobalObject.GlobalTempVar.SinglePlayer.Stop();
                soundPath = "";
            }
        }

        #endregion

        private void imgRefresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Online this reloads the open pack; locally the current folder.
            if (this.rdbOnline.IsChecked == true)
            {
                this.BindDataInPack(this.packIndex);
            }
            else
            {
                this.BindData();
            }
        }

        #region 素材
        public void SetListSelectedIndex()
        {
            // Clears the selection.
            this.picList.SelectedIndex = -1;
        }
        #endregion


        private void picList_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //右键不选中
            if (nowselectpack == "Background" || nowselectpack == "Face" || nowselectpack == "Half")
            {
                this.picList.SelectedIndex = -1;
            }
            picList.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the panel's first row.
            this.grid_firstline.Height = 0;
        }

        private void MaterialbarToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            this.grid_firstline.Height = 0;
        }

        private void mat_toggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // Restores the first row to a height of 36.
            this.grid_firstline.Height = 36;
        }

        private void txbSearch_MouseEnter(object sender, MouseEventArgs e)
        {
            this.txbSearch.Foreground = new SolidColorBrush(Color.FromArgb(255, 242, 133, 0));
        }

        private void txbSearch_MouseLeave(object sender, MouseEventArgs e)
        {
            this.txbSearch.Foreground = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
        }

        private void imgRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Runs the search box's content; the placeholder text counts as no query and does
            // nothing.
            if (this.txbSearch.Text.ToString().Trim() == LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_FIND_CONTENTS"))
                return;
            this.AddToContent(LangClass.GetResourceByKey("RESOURCESPANEL_MENUBTN_SEARCHING_RESULTS"), new SolidColorBrush(Color.FromRgb(195, 195, 195)));
            if (this.rdbOnline.IsChecked == true)
                return;
            var searchContent = this.txbSearch.Text.Trim();
            if (string.IsNullOrEmpty(searchContent))
            {
                BindData();
                isSearching = false;
                return;
            }
            SearchLocal(searchContent);
            isSearching = true;
        }

        private void imgR_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        /// <summary>
        /// 刷新素材展示
        /// </summary>
        public void RefreshList()
        {
            // The online pack list is left as it is; inside a pack the pack is reloaded, and in
            // local mode the current folder is rebound.
            if (this.rdbOnline.IsChecked == true)
            {
                if (this.isInPack)
                {
                    this.BindDataInPack(this.packIndex);
                }
            }
            else
            {
                this.BindData();
            }
        }

        private void contextMenu_Closed(object sender, RoutedEventArgs e)
        {
        }
    }
}

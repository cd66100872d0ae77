/*
 * Runs the editor's pre-publish checks on the open project and then drives the publish exchange
 * with the server. ProjectFileSize rebuilds PublishGame.checkList from DataItem entries. It checks
 * project settings, walks every map, custom UI and float button through CheckEventCommand, and
 * measures files, moving _uploadRate_p from 0 towards 90. Publishing then asks the server for user
 * status and version, uploads Map.bin, the system files and the cover image, and calls GetGamePath
 * to get a game URL and gindex. A one-second timer polls the upload queue, and GetResult,
 * SendUpdateLog, SendGameMall and SendVitLock post hex-encoded form fields. State passes through
 * fields: HeadVersion (the version sent is HeadVersion + 1), tranId and ServerTime for queue
 * polling, isSuperUser from GetUserStatus, and PublishGame.gameUrl and gIndex, which the later
 * posts need.
 */
using AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl;
using ICSharpCode.SharpZipLib.Zip;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.AvgMaker.EventEdit.TextEvent;
using RENVALOR;
using RENVALOR.AsyncTask;
using MELSAREL.MessageBox;
using MELSAREL.User;
using MELSAREL.User.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using JalsaRia;
using ReleaseGameWin;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;
using CydeZa = MELSAREL.AvgMaker.DataStructure.CydeZa;
using EventClass = MELSAREL.AvgMaker.DataStructure.EventClass;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.Root
{
    public class PublishGameClass
    {
        #region 数据类
        /// <summary>
        /// One row of the pre-publish check list: the file or item text, a message, whether it is
        /// red, the location label (map or UI) and the editor index used to jump to the event, plus
        /// two type codes that the constructor defaults to 0.
        /// </summary>
        public class DataItem
        {
            public string file { get; set; }
            public string msg { get; set; }
            public bool isRed { get; set; }
            public string mapId { get; set; }
            public int itemIndex { get; set; }
            public bool Lablevisbility { get; set; } = true;

            public int typecode { get; set;}
            public int subTypeCode { get; set; }

            // constructor
            public DataItem(string f, string m = "", bool b = false, string mapI = "", int itemI = -1, int Typecode = 0,int Subtypecoe = 0)
            {
                file = f;
                msg = m;
                isRed = b;
                mapId = mapI;
                itemIndex = itemI;
                typecode = Typecode;
                subTypeCode = Subtypecoe;
                // An itemIndex of -1, the default, means there is no event to locate, so the label
                // is hidden. Any other value keeps it visible, including the 0 used by end-of-map
                // entries.
                if (itemI == -1)
                {
                    Lablevisbility = false;
                }
            }
        }

        /// <summary>
        /// Carries results across one publish: the check list and red flag from the checks, gameUrl
        /// and gIndex from GetGamePath, and vliList, which GetCurrentFlower passes by ref.
        /// </summary>
        public class ReleaseGameData
        {
            public bool isHaveRed;
            public List<DataItem> checkList;
            public string webIndex;
            public bool isBindTag;
            public string downLoadUrl;
            public bool tagBind;
            public string activty;
            public bool isEnd;
            public string tags;
            public List<VitLockItem> vliList;
            public string gameUrl;
            public string gIndex;

            // constructor
            public ReleaseGameData(bool ihr, List<DataItem> cl, string wi, bool ibt, string dlu, bool tb, string ac, bool ie, string ts)
            {
                isHaveRed = ihr;
                checkList = cl;
                // The wi and dlu arguments are not stored. webIndex, downLoadUrl, gameUrl and
                // gIndex always start as empty strings, and vliList always starts as a new empty
                // list.
                webIndex = "";
                isBindTag = ibt;
                downLoadUrl = "";
                tagBind = tb;
                activty = ac;
                isEnd = ie;
                tags = ts;
                vliList = new List<VitLockItem>();
                gameUrl = "";
                gIndex = "";
            }
        }

        /// <summary>
        /// Plain holder of a lock id, value, offset and index, exposed through get/set properties
        /// with no further logic.
        /// </summary>
        public class VitLockItem
        {
            private string _lock_id;
            private int _lock_value;
            private int _lock_offset;
            private int _lock_index;

            // constructor
            public VitLockItem()
            {
            }

            public VitLockItem(string id, int value, int offset, int index)
            {
                _lock_id = id;
                _lock_value = value;
                _lock_offset = offset;
                _lock_index = index;
            }

            public string lock_id
            {
                get { return _lock_id; }
                set { _lock_id = value; }
            }

            public int lock_value
            {
                get { return _lock_value; }
                set { _lock_value = value; }
            }

            public int lock_offset
            {
                get { return _lock_offset; }
                set { _lock_offset = value; }
            }

            public int lock_index
            {
                get { return _lock_index; }
                set { _lock_index = value; }
            }
        }
        #endregion

        #region 数据成员
        /// <summary>
        /// One instance per PublishGameClass. ProjectFileSize replaces its checkList on every run
        /// but leaves isHaveRed and the other fields as they were.
        /// </summary>
        public ReleaseGameData PublishGame = new ReleaseGameData(false, new List<DataItem>(), "", false, "", false, "", false, "");
        /// <summary>
        /// Signing key passed to WebClass.GetSign by InitUploadAsync and CheckAudited.
        /// </summary>
        public string key = "YOUR_API_SIGN_KEY";
        //发布类型 1=游戏平台 2=手机
        public int _target = 2;
        //文件上传超时时重起次数
        public int restart_count = 20;
        //调用过的直接剧情列表。
        private List<int> tempCallSubList = new List<int>();
        /// <summary>
        /// Set true by GetUserStatus when the server reports super_flag 1, and never set back to
        /// false in this class. GetGamePath sends client_type 3 while it is true and 0 otherwise.
        /// </summary>
        private bool isSuperUser;
        /// <summary>
        /// The version the publish builds on. InitUploadAsync, UploadSysFile, AddImageFileUP,
        /// GetGamePath and GetResult all send HeadVersion + 1. Nothing in this class assigns it.
        /// </summary>
        public int HeadVersion;
        /// <summary>
        /// currentVit, IsUseBubble and payType are handed by ref to ProjectClass.GetUseFlowerMax in
        /// GetCurrentFlower together with PublishGame.vliList.
        /// </summary>
        public int currentVit;
        public bool IsUseBubble;
        public int payType;
        /// <summary>
        /// Counts timer ticks that still report files in the queue. CheckFiles resets it, and
        /// polling gives up once it reaches 300.
        /// </summary>
        private int qCount;
        /// <summary>
        /// tranId is stored by GetGamePath and ServerTime by CheckFiles. Both go out with every
        /// queue poll, so polling only makes sense after GetGamePath has set tranId.
        /// </summary>
        private string tranId;
        private string ServerTime;
        public string _getmd5_error_list = "";
        public List<string> _downUnSave_list = new List<string>();
        //总量，统一上传，各自上传，错误文件
        public int _successCountLoadTotal, _successCountLoad, _successCountUpLoad, _fileCount, _loadAgainCount;
        //检查不出来
        public List<string> _loadErrorList = new List<string>();
        //需要再品质上传的列表
        public List<string> _loadagain_list = new List<string>();
        //所有下载的文件列表全路径   path typeNum
        public List<string[]> _down_list = new List<string[]>();
        /// <summary>
        /// Progress percent for ProjectFileSize: 10 after the project-level checks, rising to at
        /// most 80 over the maps, 85 after the missing-file checks, up to 90 over the file sizes,
        /// and 0 when any exception aborts the run.
        /// </summary>
        public int _uploadRate_p = 0;
        //黑名单，白名单，敏感词 过滤表
        Hashtable BadWordsTable = new Hashtable();
        Hashtable TempBadWordsTable = new Hashtable();
        List<string> SensitiveWordlist = new List<string>();
        //BadWordsBody 分页
        int NowPage = 1;
        //BadWordsBody 每次查询数量
        int OnceCount = 1000;
        //返回文件下载列表
        public List<AsyncFetchurlTask> _downVerList;
        //返回文件上传列表
        public List<AsyncUploadTask> _downUpLoadList;
        /// <summary>
        /// Starts true and is only ever set false, by a queue poll that returns code "2".
        /// GetGamePath returns its value once CheckFiles has started polling.
        /// </summary>
        private bool _CheckBool = true;
        /// <summary>
        /// A single timer per instance. CheckFiles attaches timerCount_Tick and starts it; the tick
        /// handler and Stop_timerUpFileCount stop it.
        /// </summary>
        private DispatcherTimer _timerUpFileCount = new DispatcherTimer();
        //探测过敏感词
        BadWordsCheck _badword;
        #endregion

        #region  构造方法
        public PublishGameClass()
        {
            qCount = 0;
        }
        #endregion

        #region  方法
        /// <summary>
        /// Raises isHaveRed when at least one entry is red. It never resets the flag to false, so a
        /// true left over from an earlier run stays true.
        /// </summary>
        public void SetIsRed()
        {
            foreach (DataItem checkItem in this.PublishGame.checkList)
            {
                if (checkItem.isRed)
                {
                    this.PublishGame.isHaveRed = true;
                    break;
                }
            }
        }

        private void InitBadWordsTable()
        {
        }

        public void SaveBadWordsTable()
        {
        }

        public void SendBadWordData()
        {
        }
        /// <summary>
        /// 删除本地不良词库
        /// </summary>
        private void GetBadWords()
        {
            try
            {
                //把黑白词删除
                string BasePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\66RPG\GarroTo\badword";

                // The file sits under the roaming application-data folder. It is deleted only if
                // present, and any error is swallowed, so a missing or locked file never
                // interrupts the checks.
                if (System.IO.File.Exists(BasePath))
                {
                    RENVALOR.FileClass.DelFile(BasePath);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 项目文件大小检测
        /// </summary>
        /// <param name="tage">0:微端,1:自动</param>
        public void ProjectFileSize(int tage)
        {
            // Checks run in a fixed order: start map, project name, title screen, font, mall
            // buttons, then events in maps, custom UI and float buttons, missing files, and
            // finally sizes. Every finding is appended to PublishGame.checkList, and red entries
            // mark problems that SetIsRed later folds into isHaveRed.
            try
            {
                _uploadRate_p = 0;
                // A new list is assigned rather than the old one cleared, so anything still
                // holding the previous list keeps its old entries.
                PublishGame.checkList = new List<DataItem>();
                // Taken before the checks start; it is used only by the per-file size check in the
                // non-1 branch of tage.
                List<FileActive> fal = UserFileList.GameUserFiles();
                // A missing start map is red. A default project name and a default title screen
                // are only warnings, because DataItem's isRed defaults to false.
                if (!ProjectClass.ExistsMapId(GlobalObject.GlobalTempVar.Pdata.System.StartMapId))
                {
                    PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_QISHIJUQING") + GlobalObject.GlobalTempVar.Pdata.System.StartMapId, LangClass.GetResourceByKey("RELEASE_QISHIJUQINGBUCUNZAI"), true));
                }
                if (ProjectClass.IsDefaultName())
                {
                    PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_YOUXIBIAOTIWEI") + GlobalObject.GlobalTempVar.Pdata.Story_tree.ProjectName, LangClass.GetResourceByKey("RELEASE_JIANYI")));
                }
                if (ProjectClass.IsDefalutTitle())
                {
                    PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_BIAOTIJIEMIANWEIMOREN"), LangClass.GetResourceByKey("RELEASE_HUANBIAOTIJIEMIAN")));
                }

                // checkFont returns true when the font list cannot be fetched, so this red entry
                // appears only when the server answers and the project font is not in its list.
                if (!checkFont())
                {
                    PublishGame.checkList.Add(new DataItem("作品字体为:"+GlobalObject.GlobalTempVar.Pdata.System.FontName, "请使用蓝鲸官方许可字体", true));
                }

                //检测商城按钮编号是否匹配
                List<int> mallindex = mallBtnIndex();
                // mallBtnIndex always returns a list (or throws), so this test always passes. Each
                // out-of-range buy-button index becomes a separate red entry.
                if (mallindex != null) {
                    foreach (int i in mallindex)
                    {
                        PublishGame.checkList.Add(new DataItem("商城按钮索引不存在:" + i,"请前往商城修改",true));
                    }
                }

                GetBadWords();
                InitBadWordsTable();

                this._uploadRate_p = 10;
                #region 检测事件
                //事件数量统计清0
                EventNewClass.eventCountList = new List<EventCount>();
                TreeClass tree = new TreeClass();
                // If GetAllMapNodeList returns null, the foreach below throws, and the outer catch
                // sets progress to 0 and abandons the remaining checks.
                List<MapNode> mapList = tree.GetAllMapNodeList();
                int allMapCount = 0;
                int currentMapIndex = 0;
                if (mapList != null)
                {
                    allMapCount = mapList.Count();
                }

                foreach (MapNode map in mapList)
                {
                    currentMapIndex++;
                    if (map.BaseList != null && map.BaseList.Count > 0)
                    {
                        // The map is checked before its own CallSubStory targets are recorded
                        // below. A map therefore counts as called only when an earlier map, or an
                        // earlier run, called it, since tempCallSubList is never cleared here.
                        CheckEventCommand(map.BaseList, 0, map);
                        foreach (EventBase eb in map.BaseList)
                        {
                            //记录直播剧情编号
                            int item = 0;
                            if (eb.Code == EventID.CallSubStory)
                            {
                                int id = ((EventClass.EventCallSubStory)eb).MapId;
                                if (!tempCallSubList.Contains(id))
                                {
                                    tempCallSubList.Add(id);
                                }
                            }
                            if (eb is EventClass.EventSendAirBubble)
                            {
                                EventClass.EventSendAirBubble bubble = eb as EventClass.EventSendAirBubble;
                                // Finds the bubble's role by id. When no role matches, a red entry
                                // is added that carries the map label and the event's editor
                                // index.
                                PersonSetting personal = (from t in GlobalObject.GlobalTempVar.Pdata.System.PersonList.ToList() where t.Id == bubble.RoleID select t).FirstOrDefault();
                                if (GlobalObject.GlobalTempVar.Pdata != null)
                                {
                                    item = ProjectClass.GetItemIndex(map, map.BaseList.IndexOf(eb), eb);
                                }

                                if (personal == null)
                                {
                                    PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("BUBBLE_FASHEQIPAO"), LangClass.GetResourceByKey("RELEASE_DANGQIANJUESEBUCUNZAI") + bubble.Name + LangClass.GetResourceByKey("RELEASE_BUCUNZAI"), true, LangClass.GetResourceByKey("RELEASE_JUQINGSHU") + map.Id, item));
                                }
                            }
                        }
                        // Worked example with 4 maps, after the third: 3/4 × 70 = 52.5, and
                        // Convert.ToInt32 rounds half to even, giving 52, so progress is 62. The
                        // last map gives 80. Maps with no events do not update progress, and the
                        // cap keeps it at 80 at most.
                        int temp = (10 + Convert.ToInt32(((double)(currentMapIndex * 1.0) / allMapCount) * 70));
                        _uploadRate_p = temp >= 80 ? 80 : temp;
                    }
                }
                #endregion

                #region 处理UI事件
                // Custom UI uses check types 1 (load event), 2 (after event) and 3 (button
                // events). controlsCount counts every control, not only buttons, so the number in
                // a button's label is its 1-based position among all controls.
                foreach (CustomUIData uiData in GlobalObject.GlobalTempVar.Pdata.System.CUIList)
                {
                    CheckEventCommand(uiData.LoadEvent, 1, null, uiData);
                    CheckEventCommand(uiData.AfterEvent, 2, null, uiData);
                    int controlsCount = 0;
                    foreach (CustomUIItem cuiItem in uiData.ControlList)
                    {
                        controlsCount++;
                        if (cuiItem.Type == CustomUIItem.controlType.Button)
                        {
                            CheckEventCommand(cuiItem.EventList, 3, null, uiData, controlsCount);
                        }
                    }
                }
                #endregion

                #region 处理浮标事件
                foreach (FloatButtonData fbd in GlobalObject.GlobalTempVar.Pdata.System.FBtnList)
                {
                    // Float buttons use check type 4. The map and UI arguments stay null and the
                    // control index stays 0, so these entries use the raw event position as their
                    // index.
                    CheckEventCommand(fbd.EventList, 4, null, null, 0, fbd);
                }
                #endregion

                #region 文件丢失检测
                //打印文件丢失提示页面  上传运行中检测文件丢失 提示功能
                if (UserFileList._missedProjFiles != null && UserFileList._missedProjFiles.Count > 0)
                {
                    try
                    {
                        // The extension is the text after the last dot; a name with no dot is
                        // compared whole. For example, "x.oafx" gives "oafx". Missing .oafx files
                        // are red, and all other missing files are warnings.
                        foreach (string p in UserFileList._missedProjFiles)
                        {
                            if (p.Substring(p.LastIndexOf(".") + 1) == "oafx")
                            {
                                PublishGame.checkList.Add(new DataItem(p, LangClass.GetResourceByKey("RELEASE_QUESHAOBIYAOZUJIAN"), true));
                            }
                            else
                            {
                                PublishGame.checkList.Add(new DataItem(p, LangClass.GetResourceByKey("RELEASE_QUESHAOBIYAOZUJIAN")));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                #endregion
                this._uploadRate_p = 85;
                #region 微端不需要检查文件大小 和图片大小
                // With tage 1, only the total project size is checked. A result of -1, or more
                // than 60 MiB (62,914,560 bytes), adds a warning. Any other tage value runs the
                // image checks below instead.
                if (tage == 1)
                {
                    long size = ProjectClass.ProjectSize();
                    if (size == -1 || size > 60 * 1024 * 1024)
                    {
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_YOUXIDAYU"), LangClass.GetResourceByKey("RELEASE_PCDUANWUFADABAO")));
                    }
                }
                #endregion
                else
                {
                    //大文件检查
                    List<string> fileList = GetPicSize();
                    if (fileList.Count != 0)
                    {
                        foreach (string file in fileList)
                        {
                            // GetPicSize returns paths such as "/Graphics/Half/a.png". Dropping
                            // the first character and turning slashes into backslashes gives
                            // "Graphics\Half\a.png".
                            string f = file.Substring(1, file.Length - 1).Replace("/", @"\");
                            PublishGame.checkList.Add(new DataItem(f, LangClass.GetResourceByKey("RELEASE_TUPIANSUCAIGUODA")));
                        }
                    }
                    #region 文件大小检查
                    if (fal != null)
                    {
                        int currentFileIndex = 0;
                        int fileCount = fal.Count;

                        foreach (FileActive af in fal)
                        {
                            currentFileIndex++;
                            if (System.IO.File.Exists(af.FilePath))
                            {
                                System.IO.FileInfo file = new FileInfo(af.FilePath);
                                if (this.JudgeExtension(file))
                                {
                                    ulong temp2 = (ulong)FileClass.FileSizeByte(af.FilePath);
                                    // Only files that JudgeExtension accepts as images are
                                    // measured. From 5 MiB (5,242,880 bytes) up to but not
                                    // including 10 MiB gives a warning, and 10 MiB or more gives a
                                    // red entry.
                                    if (temp2 >= (5 * 1024 * 1024) && temp2 < (10 * 1024 * 1024))
                                    {
                                        PublishGame.checkList.Add(new DataItem(af.Objectname, LangClass.GetResourceByKey("RELEASE_TUPIANSUCAIDAYU5M")));
                                    }
                                    else if (temp2 >= (10 * 1024 * 1024))
                                    {
                                        PublishGame.checkList.Add(new DataItem(af.Objectname, LangClass.GetResourceByKey("RELEASE_TUPIANSUCAIDAYU10M"), true));
                                    }
                                }
                                // Progress moves from 85 towards 90 across the file list. File 1
                                // of 4 gives 1.25, which rounds to 1, so progress is 86. Files
                                // that no longer exist on disk skip this update.
                                this._uploadRate_p = 85 + Convert.ToInt32(((double)(currentFileIndex * 1.0) / fileCount) * 5);
                            }
                        }
                    }
                    #endregion
                }
            }
            catch
            {
                // Any exception stops the remaining checks and leaves the entries added so far in
                // checkList.
                this._uploadRate_p = 0;
            }
        }

        //返回存在问题的 商城按钮索引
        private List<int> mallBtnIndex() {
            List<int> tempresult = new List<int>();
            for (int i = 0; i < GlobalObject.GlobalTempVar.GameMallNew.GoodList.Count; i++) {
                // A goods button index is flagged when it is not below the number of system
                // buttons (indexes are 0-based).
                if (GlobalObject.GlobalTempVar.Pdata.System.Buttons.Count <= GlobalObject.GlobalTempVar.GameMallNew.GoodList[i].BuyBtn.Index)
                {
                    tempresult.Add(GlobalObject.GlobalTempVar.GameMallNew.GoodList[i].BuyBtn.Index);
                }
            }
            return tempresult;
        }
        //探测字库字体是为可用
        private bool checkFont()
        {
            // Fetches the allowed font list with a blocking WebClient call on the calling thread.
            // The project's FontName must equal one of the returned font_name values exactly,
            // because List.Contains is case-sensitive.
            try
            {
                //先取得所有可用字体。
                string url = WebClass.BASE_CG + "/interapi/project/v1/file/get_allowed_font_list";
                WebClient wc = new WebClient();
                wc.Credentials = CredentialCache.DefaultCredentials;
                StringBuilder url2 = new StringBuilder();
                url2.Append(url);
                Byte[] pageData = wc.DownloadData(url2.ToString());
                //解析返回的json数据
                if (pageData != null)
                {
                    Hashtable h = RENVALOR.Utils.JsonToHash(Encoding.UTF8.GetString(pageData));
                    if (h != null)
                    {
                        List<string> fonts = new List<string>();
                        // Any ret other than "1" leaves the font list empty, so the check returns
                        // false.
                        if (h["ret"].ToString() == "1")
                        {
                            List<Hashtable> list = JalsaRia.WebClass.JsonItemToHash(h["data"].ToString(), false);
                            foreach (Hashtable temp in list)
                            {
                                fonts.Add(temp["font_name"].ToString());
                            }
                        }

                        if (fonts.Contains(GlobalObject.GlobalTempVar.Pdata.System.FontName))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                        
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }
            catch {
                // Network and parsing errors return true, so the font check passes whenever the
                // list cannot be obtained.
                return true;
            }
        }
        //检测字符表中是否存在敏感词
        private bool MatchSensitiveWord(string text) {
            return false;
        }
        //过滤数据
        List<string> GetSensitivelist(string str)
        {
            // Turns a comma-separated list of quoted words into plain strings. For example,
            // "\"foo\",\"bar\"" gives foo and bar. An item with no quotes adds "". An item of
            // exactly two quote characters stays as-is, because only matches longer than 2 are
            // stripped.
            List<string> tempstr = new List<string>();
            try
            {
                string tempValue = "";
                string[] sourceArray = str.Split(',');
                foreach (string item in sourceArray)
                {
                    // The pattern runs from the first quote to the last quote in the item and
                    // cannot cross a '$'. Splitting on commas first means a word that contains a
                    // comma is cut apart.
                    tempValue = System.Text.RegularExpressions.Regex.Match(item, "\"[^$]*\"").Value;
                    if (tempValue.Length > 2)
                    {
                        tempValue = tempValue.Substring(1, tempValue.Length - 2);
                    }
                    tempstr.Add(tempValue);
                }
                return tempstr;
            }
            catch (Exception ex)
            {
                return tempstr;
            }
        }
        //分页获取敏感词
        void GetSensitiveDatalist(String TempUrl, int OnceCount)
        {
            // Fetches one page per call and recurses while words remain. With Count 2500 and
            // OnceCount 1000, pages 1, 2 and 3 are read, and 2500 − 3000 stops the recursion.
            // NowPage stays at the last page afterwards. The list is cleared only when a page-1
            // response reports a non-zero count.
            try
            {
                int result = 0;
                Hashtable Data = JalsaRia.WebClass.jsonToHash(JalsaRia.WebClass.RequestURL(TempUrl + NowPage + "&limit=" + OnceCount, out result));
                if (Data != null)
                {
                    int Count = 0;
                    if (Data.Contains("data"))
                    {
                        Hashtable exData = RENVALOR.Utils.JsonToHash(Data["data"].ToString());
                        Count = Convert.ToInt32(exData["count"].ToString());
                        if (Count != 0)
                        {
                            if (SensitiveWordlist != null && NowPage == 1)
                            {
                                SensitiveWordlist.Clear();
                            }
                            SensitiveWordlist.AddRange(GetSensitivelist(exData["list"].ToString()));

                            if (Count - OnceCount * NowPage > 0)
                            {
                                NowPage++;
                                GetSensitiveDatalist(TempUrl, OnceCount);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        //检测事件
        private void CheckEventCommand(List<EventBase> ecList, int type, MapNode map = null, CustomUIData cuid = null, int cuiiIndex = 0, FloatButtonData fbd = null)
        {
            // Scans one event list and appends a DataItem for each problem found. The type picks
            // the location label: 0 map (map required), 1 UI load event, 2 UI after event, 3 UI
            // control (cuiIndex), 4 float button (fbd). Any other value leaves the label empty.
            EventBase haveBegun = null;
            //直炒子剧情
            bool isChaoZhiJuQing = false;
            string cl = "";
            switch (type)
            {
                case 0:
                    cl = LangClass.GetResourceByKey("RELEASE_JUQINGSHU") + map.Id;
                    break;
                case 1:
                    cl = LangClass.GetResourceByKey("RELEASE_GAOJIUI") + cuid.Name + LangClass.GetResourceByKey("RELEASE_JIEMIANCHUSHIHUASHIJIAN");
                    break;
                case 2:
                    cl = LangClass.GetResourceByKey("RELEASE_GAOJIUI") + cuid.Name + LangClass.GetResourceByKey("RELEASE_JIEMIANSHENGCHENGSHIJIAN");
                    break;
                case 3:
                    cl = LangClass.GetResourceByKey("RELEASE_GAOJIUI") + cuid.Name + LangClass.GetResourceByKey("RELEASE_DEDI") + cuiiIndex + LangClass.GetResourceByKey("RELEASE_KONGJIANSHIJIAN");
                    break;
                case 4:
                    cl = LangClass.GetResourceByKey("RELEASE_XUANFUANNIU") + fbd.Name + LangClass.GetResourceByKey("RELEASE_DESHIJIAN");
                    break;
            }
            // A map already recorded as a called sub-story is treated as having an exit, so it
            // never gets the end-of-map entry.
            if (map != null && tempCallSubList.Contains(map.Id))
            {
                isChaoZhiJuQing = true;
            }
            for (int j = 0; j < ecList.Count; j++)
            {
                EventBase temp = ecList[j];
                //检测加入项目中时间数量统计
                EventCount ec = EventNewClass.eventCountList.Find(t => t.EventId == (int)temp.Code);
                if (ec != null)
                {
                    ec.EventSum += 1;
                }
                else
                {
                    EventCount ec1 = new EventCount((int)temp.Code, 1);
                    EventNewClass.eventCountList.Add(ec1);
                }
                // A JumpStory or ReturnTitle anywhere in the list gives the map an exit for the
                // end-of-map check.
                if (temp.Code == EventID.JumpStory || temp.Code == EventID.ReturnTitle)
                {
                    isChaoZhiJuQing = true;
                }
                //检查丢失的剧情
                if (temp.Code == EventID.JumpStory || temp.Code == EventID.CallSubStory)
                {
                    // A JumpStory or CallSubStory whose target map id does not exist gives a red
                    // entry naming the event's description.
                    if (!ProjectClass.ExistsMapId(temp.Code == EventID.JumpStory ? ((EventClass.EventJumpStory)temp).MapId : ((EventClass.EventCallSubStory)temp).MapId))
                    {
                        //返回编辑器中需要定位的index
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        if (temp.Code == EventID.JumpStory)
                        {
                            PublishGame.checkList.Add(new DataItem("跳转剧情 : " + ((EventClass.EventJumpStory)temp).Description, LangClass.GetResourceByKey("RELEASE_JUQINGBUCUNZAI"), true, cl, item));
                        }
                        if (temp.Code == EventID.CallSubStory)
                        {
                            PublishGame.checkList.Add(new DataItem("呼叫子剧情 : " + ((EventClass.EventCallSubStory)temp).Description, LangClass.GetResourceByKey("RELEASE_JUQINGBUCUNZAI"), true, cl, item));
                        }
                    }
                }
                //检查丢失的UI
                else if (temp.Code == EventID.CallMenu)
                {
                    // The system screens (10001 and up) are in every game; only custom screens can be missing.
                    if (((EventClass.EventCallMenu)temp).Number < 10001 && !ProjectClass.ExistsUI(Convert.ToInt32(((EventClass.EventCallMenu)temp).Number)))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        // The label shows Number + 1 padded to four digits. For example, Number 4
                        // is shown as "0005".
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_HUJIAOYOUXIJIEMIAN") + string.Format("{0:D4}", Convert.ToInt32(((EventClass.EventCallMenu)temp).Number) + 1), LangClass.GetResourceByKey("RELEASE_HUJIAOYOUXIJIEMIANBUCUNZAI"), true, cl, item));

                    }
                }
                //检查丢失的图片
                else if (temp.Code == EventID.ShowPic)
                {
                    EventClass.EventPicShow eps = (EventClass.EventPicShow)temp;
                    // A picture event is not checked when EventLength is over 11 and
                    // IsUserStrAssigned is set. An empty PicPath is reported separately from a
                    // path that does not exist.
                    if (eps.EventLength > 11 && eps.IsUserStrAssigned) continue;
                    if (string.IsNullOrEmpty(eps.PicPath))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(eps.PicPath, LangClass.GetResourceByKey("RELEASE_XIANSHITUPIANBUNENGWEIKONG"), true, cl, item));
                    }

                    else if (!ProjectClass.ExistsFile(eps.PicPath, false))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(eps.PicPath, LangClass.GetResourceByKey("RELEASE_WENJIANBUCUNZAI"), true, cl, item));
                    }
                }
                //检查丢失的表情
                else if (temp.Code == EventID.FaceShow)
                {
                    EventClass.EventMoodShow ems = (EventClass.EventMoodShow)temp;
                    // Nothing is checked when PicPath is empty or when FileClass.GetEndFile
                    // returns a string as long as the whole path.
                    if (ems.PicPath == "" || FileClass.GetEndFile(ems.PicPath).Length == ems.PicPath.Length)
                    {
                        continue;
                    }
                    else if (!ProjectClass.ExistsFile(ems.PicPath, false))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(ems.PicPath, LangClass.GetResourceByKey("RELEASE_WENJIANBUCUNZAI"), true, cl, item));
                    }
                }
                //检查丢失的音乐
                else if (temp.Code == EventID.OpenBGM
                    || temp.Code == EventID.StartSE
                    || temp.Code == EventID.OpenBGS
                    || temp.Code == EventID.StartVoice)
                {
                    string path = "";
                    if (temp.Code == EventID.OpenBGM)
                    {
                        path = ((EventClass.EventStartBGM)temp).Path;
                    }
                    else if (temp.Code == EventID.OpenBGS)
                    {
                        path = ((EventClass.EventStartBGS)temp).Path;
                    }
                    else if (temp.Code == EventID.StartSE)
                    {
                        path = ((EventClass.EventStartSE)temp).Path;
                    }
                    else
                    {
                        path = ((EventClass.EventStartVoice)temp).Path;
                    }
                    // An empty audio path skips the event. Like every continue in this loop, it
                    // also skips the end-of-map check below for this event.
                    if (path == "")
                    {
                        continue;
                    }
                    if (!ProjectClass.ExistsFile(path, true))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(path, LangClass.GetResourceByKey("RELEASE_YINYUEWENJIANBUCUNZAI"), true, cl, item));
                    }
                }
                //检查丢失的气泡icon

                else if (temp.Code == EventID.SendAirBubble)
                {
                    EventClass.EventSendAirBubble bubble = temp as EventClass.EventSendAirBubble;
                    // Only message types 2 and 3 point at files: type 2 at \Chat\ plus MinPicture,
                    // checked with the flag false, and type 3 at \Voice\ plus MessageConten,
                    // checked with the flag true. A missing file is reported only when
                    // MessageConten is not blank.
                    if (bubble.MessageType == 2 || bubble.MessageType == 3)
                    {
                        string file = "";
                        bool isJPG = true;
                        if (bubble.MessageType == 2)
                        {
                            file = "\\Chat\\" + bubble.MinPicture;
                            isJPG = false;
                        }
                        else {
                            file = "\\Voice\\" + bubble.MessageConten;
                        }
                        if (!ProjectClass.ExistsFile(file, isJPG) && bubble.MessageConten.Trim().Length > 0)
                        {
                            int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                            if (bubble.MessageType == 2)
                            {
                                PublishGame.checkList.Add(new DataItem(file, LangClass.GetResourceByKey("RELEASE_WENJIANBUCUNZAI"), true, cl, item));
                            }
                            else {
                                // For type 3, the entry text is the file path followed by
                                // MessageConten again.
                                PublishGame.checkList.Add(new DataItem(file + bubble.MessageConten, LangClass.GetResourceByKey("RELEASE_WENJIANBUCUNZAI"), true, cl, item));
                            }

                            #region 测试不良词发布
                            if (bubble.MessageType == 1)
                            {
                                PersonSetting personal = (from t in GlobalObject.GlobalTempVar.Pdata.System.PersonList.ToList() where t.Id == bubble.RoleID select t).FirstOrDefault();

                                if (MatchSensitiveWord(bubble.MessageConten + personal == null ? "" : personal.Name))
                                {
                                    PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("BUBBLE_FASHEQIPAO"), LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, LangClass.GetResourceByKey("RELEASE_JUQINGSHU") + cl, item));
                                }
                            }
                            #endregion
                        }
                    }
                }
                //检查条件
                else if (EventNewClass.IsDiffStart(temp.Code) || temp.Code == EventID.MultiCity)
                {
                    // A block start (IsDiffStart or MultiCity) is matched by searching forward for
                    // its end code, from ReturnEventEnd, at the same Indent. For example, an IF at
                    // indent 1 matches only an end at indent 1; ends at indent 2 belong to nested
                    // blocks and are passed over.
                    haveBegun = temp;
                    for (int j2 = j + 1; j2 < ecList.Count; j2++)
                    {
                        EventBase temp2 = ecList[j2];
                        if (EventNewClass.ReturnEventEnd(haveBegun.Code) == temp2.Code && temp2.Indent == haveBegun.Indent)
                        {
                            haveBegun = null;
                            break;
                        }
                    }
                    if (haveBegun != null)
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        string wz = "";
                        switch (temp.Code)
                        {
                            case EventID.PictureOption:
                                wz = LangClass.GetResourceByKey("RELEASE_TUPIANXUANXIANGWEIZHAODAO");
                                break;
                            case EventID.TextDivide:
                            case EventID.TextMatch:
                            case EventID.TextMatchArgs:
                                wz = LangClass.GetResourceByKey("RELEASE_WENBENFENQIWEIZHAODAO");
                                break;
                            case EventID.IF:
                            case EventID.SeniorIF:
                                wz = LangClass.GetResourceByKey("RELEASE_TIAOJIANFENQIWEIZHAODAO");
                                break;
                            case EventID.MultiCity:
                                wz = LangClass.GetResourceByKey("RELEASE_XUNHUANWEIZHAODAO");
                                break;
                        }
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_JIESUXIANGDIUSHI"), wz, true, cl, item));
                    }

                    // Only an IF with IsHaveElse set gets a second forward search, for an Else at
                    // the same Indent.
                    if (temp.Code == EventID.IF)
                    {
                        if (temp.Code == EventID.IF && ((EventClass.EventIF)temp).IsHaveElse || temp.Code == EventID.SeniorIF && ((EventClass.EventSeniorIF)temp).IsElse)
                        {
                            haveBegun = temp;
                            for (int j2 = j + 1; j2 < ecList.Count; j2++)
                            {
                                EventBase temp2 = ecList[j2];
                                if (temp2.Code == EventID.Else && temp2.Indent == haveBegun.Indent)
                                {
                                    haveBegun = null;
                                    break;
                                }
                            }
                        }
                    }

                    // haveBegun is non-null here either when the else search failed, or when the
                    // end search failed and no else search reset it. In the second case, both the
                    // missing-end and the missing-branch entries are added.
                    if (haveBegun != null)
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_TIAOJIANFENQIXIANGDIUSHI"), LangClass.GetResourceByKey("RELEASE_TIAOJIANFENQIWEIZHAODAOCHUCIZHIWAI"), true, cl, item));
                    }
                }
                else if (temp.Code == EventID.Case ||
                    temp.Code == EventID.TextAssign ||
                    temp.Code == EventID.Repeat ||
                    temp.Code == EventID.PictureOptionItem)
                {
                    // Searches backwards from the event down to index 0 for its opener at the same
                    // Indent: Case needs IF or SeniorIF, TextAssign needs TextDivide, TextMatch or
                    // TextMatchArgs, Repeat needs MultiCity, and PictureOptionItem needs
                    // PictureOption. If none is found, a red missing-start entry is added.
                    EventBase bcheck = temp;
                    for (int j2 = j; j2 >= 0; j2--)
                    {
                        EventBase temp2 = ecList[j2];
                        if (bcheck.Indent == temp2.Indent)
                        {
                            if (bcheck.Code == EventID.Case)
                            {
                                if (temp2.Code == EventID.IF || temp2.Code == EventID.SeniorIF)
                                {
                                    bcheck = null;
                                    break;
                                }
                            }
                            if (bcheck.Code == EventID.TextAssign)
                            {
                                if (temp2.Code == EventID.TextDivide || temp2.Code == EventID.TextMatch || temp2.Code == EventID.TextMatchArgs)
                                {
                                    bcheck = null;
                                    break;
                                }
                            }
                            if (bcheck.Code == EventID.Repeat && temp2.Code == EventID.MultiCity)
                            {
                                bcheck = null;
                                break;
                            }
                            if (bcheck.Code == EventID.PictureOptionItem && temp2.Code == EventID.PictureOption)
                            {
                                bcheck = null;
                                break;
                            }
                        }
                    }
                    if (bcheck != null)
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        string wz = "";
                        switch (temp.Code)
                        {
                            case EventID.Case:
                                wz = LangClass.GetResourceByKey("RELEASE_TIAOJIANFENQIWEIZHAODAOKAISHIXIANG");
                                break;
                            case EventID.TextAssign:
                                wz = LangClass.GetResourceByKey("RELEASE_WENBENFENQIWEIZHAODAOKAISHIXIANG");
                                break;
                            case EventID.Repeat:
                                wz = LangClass.GetResourceByKey("RELEASE_XUNHUANWEIZHAODAOKAISHIXIANG");
                                break;
                            case EventID.PictureOptionItem:
                                wz = LangClass.GetResourceByKey("RELEASE_TUPIANXUANXIANGWEIZHAODAOKAISHIXIANG");
                                break;
                            case EventID.MultiCity:
                                break;
                            case EventID.PictureOption:
                                break;
                        }
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("RELEASE_KAISHIXIANGDIUSHI"), wz, true, cl, item));
                    }
                }
                else if (temp.Code == EventID.Text)
                {
                    EventClass.EventText et = (EventClass.EventText)temp;
                    // A text event with Index 0 or below gets a new index from
                    // GlobalTempVar.NewTextIndex, so running the checks changes project data.
                    if (et.Index <= 0)
                    {
                        et.Index = GlobalTempVar.NewTextIndex();
                    }

                    //检查图片丢失
                    string Lportrait = et.Portrait;
                    // Portraits are looked up under Face\. An empty portrait continues to the next
                    // event, which also skips the sensitive-word test and the end-of-map check for
                    // this event.
                    if (Lportrait == "")
                    {
                        continue;
                    }
                    else if (!ProjectClass.ExistsFile(@"Face\" + Lportrait, false))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(@"Face\" + Lportrait, LangClass.GetResourceByKey("RELEASE_TOUXIANGBUXUNZAI"), true, cl, item));
                    }

                    #region 测试不良词发布
                    if (MatchSensitiveWord(et.Content + et.RoleName))
                    {
                        int item = type == 0 ? ProjectClass.GetItemIndex(map, j, temp) : j;
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("BUBBLE_FASHEQIPAO"), LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, LangClass.GetResourceByKey("RELEASE_JUQINGSHU") + cl, item));
                    }
                    #endregion
                }
                // Only map lists (type 0) get this check. When the map's last event is reached and
                // the map has no exit, a warning with index 0 is added. map.BaseList.Count is
                // used, and it equals ecList.Count because maps pass their BaseList.
                if (type == 0)
                {
                    if (map != null && tempCallSubList.Contains(map.Id))
                    {
                        isChaoZhiJuQing = true;
                    }

                    if (j == map.BaseList.Count - 1 && !isChaoZhiJuQing)
                    {
                        PublishGame.checkList.Add(new DataItem(map.Text, LangClass.GetResourceByKey("RELEASE_JUQINGBUBAOKUOTIAOZHUAN"), false, cl, 0));
                    }
                }
            }
        }

        //返回超大图片
        private List<string> GetPicSize()
        {
            // The four folders are created first so that DirectoryInfo.GetFiles in AddBorderPic
            // does not fail on a missing folder.
            FileClass.BuildDir(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\Background");
            FileClass.BuildDir(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\Other");
            FileClass.BuildDir(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\Half");
            FileClass.BuildDir(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\Button");
            List<string> temp = new List<string>();

            AddBorderPic(temp, "Background");
            AddBorderPic(temp, "Other");
            AddBorderPic(temp, "Half");
            AddBorderPic(temp, "Button");
            return temp;
        }
        //添加图片文件
        private bool AddBorderPic(List<string> temp, string path)
        {
            try
            {
                // An image is flagged when width + height is 4000 or more. For example, 3000×1200
                // (4200) is flagged and 1920×1080 (3000) is not. An exception on any file ends the
                // scan of that folder, and GetPicSize ignores the false result.
                DirectoryInfo dideryInfo = new DirectoryInfo(GlobalTempVar.ProjectPath + @"\Graphics\" + path);
                FileInfo[] fileArray = dideryInfo.GetFiles();
                for (int i = 0; i < fileArray.Length; i++)
                {
                    if (fileArray.Length != 0 && this.JudgeExtension(fileArray[i]))
                    {
                        Image img = System.Drawing.Image.FromFile(fileArray[i].DirectoryName + @"\" + fileArray[i].Name);
                        if (img.Width + img.Height >= 4000)
                            temp.Add("/Graphics/" + path + "/" + fileArray[i].Name.ToString());
                        img.Dispose();
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        //判断文件后缀名
        private bool JudgeExtension(FileInfo file)
        {
            // The extension must match exactly, so only all-lowercase or all-uppercase forms pass;
            // ".Png" is rejected.
            if (file.Extension == ".jpg" || file.Extension == ".JPG" || file.Extension == ".png" || file.Extension == ".PNG" || file.Extension == ".bmp" || file.Extension == ".BMP" || file.Extension == ".jpeg" || file.Extension == ".JPEG")
                return true;
            else
                return false;
        }

        //返回UI按钮
        public List<int> GetUIButton()
        {
            // Gathers the button indexes used by the title screen, game menu, talk window,
            // backlog, CG and BGM screens, save/load screen and system menu. Duplicates are kept.
            List<int> temp = new List<int>();
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.Title.BIndex);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.GameMenu.BIndex);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.Talk.TalkWin.BIndex);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.BackPlay.CloseEx.Index);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.CG.BtnIndex);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.CG.CloseButtonEx.Index);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.BGM.BtnIndex);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.BGM.CloseButtonEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.BGM.ButtonEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.Sldata.BackButtonEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.Sldata.CloseButtonEx.Index);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.Sldata.BtnIndex);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.AutoText_offEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.AutoText_onEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.CloseEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.FullScreenEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.TitleEx.Index);
            temp.Add(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.WinScreenEx.Index);
            temp.AddRange(GlobalObject.GlobalTempVar.Pdata.System.SystemMenu.ButtonsIndex);
            return temp;
        }

        //返回总花费
        public int GetCurrentFlower()
        {
            // vliList, currentVit, IsUseBubble and payType are passed by ref so the call can
            // update them; the return value is passed back unchanged.
            return ProjectClass.GetUseFlowerMax(ref PublishGame.vliList, ref currentVit, ref IsUseBubble, ref payType);
        }

        /// <summary>
        /// 检测是否可以打包游戏
        /// </summary>
        /// <returns></returns>
        public bool IsToPackGame()
        {
            try
            {
                // Rescans the files the game uses. If the scan throws, packing is refused.
                GlobalStaticVar.Files.ScanGameUsedFiles(true, true);
            }
            catch
            {
                return false;
            }

            // Packing is refused while uploads are still pending. Failed uploads are restarted
            // first so that a later call can succeed.
            if (GlobalStaticVar.Files.IsHaveUploadTask)
            {
                if (GlobalStaticVar.Files.UpErrorList.Count > 0)
                {
                    //重启所有上传出错的文件
                    GlobalStaticVar.Files.ReStartAllErrorTask();
                }
                return false;
            }
            return true;
        }
        //返回user解析的msg
        public int[] ReturnMsgToUserMsg(Hashtable hash, ref string rm)
        {
            // rm receives the url when progress is "7" and msg otherwise, with null turned into
            // "". For example, ret "1", progress "1", wait_count "3" gives [1, 3]; ret "1",
            // progress "7" gives [7] with rm set to the url; any other ret gives [-1].
            hash = ProjectClass.HashToString(hash);

            if ((string)hash["progress"] == "7")
            {
                rm = (string)hash["url"];
            }
            else
            {
                rm = (string)hash["msg"];
            }
            if (rm == null) rm = "";
            int i;
            if ((string)hash["ret"] == "1")
            {
                i = Convert.ToInt32((string)hash["progress"]);
                if (i == 1)
                {
                    return new int[2] { i, int.Parse((string)hash["wait_count"]) };
                }
                return new int[1] { i };
            }
            else
            {
                // With no code in the reply, rm keeps the server message. Otherwise, a non-empty
                // text from GetPackErrorMsg replaces it.
                if (hash["code"] == null) return new int[1] { -1 };
                string tempMsg = ProjectClass.GetPackErrorMsg(Convert.ToInt32(hash["code"].ToString()));
                if (tempMsg != "") rm = tempMsg;
                return new int[1] { -1 };
            }
        }
        //获取发布完成信息
        public string ShowFinishURL()
        {
            // _target 2 selects the "open" wording and any other value the "download" wording,
            // followed by PublishGame.downLoadUrl.
            return "\r\n" + LangClass.GetResourceByKey("RELEASE_YOUXI") + (_target == 2 ? LangClass.GetResourceByKey("RELEASE_DAKAI") : LangClass.GetResourceByKey("RELEASE_XIAZAI")) + LangClass.GetResourceByKey("RELEASE_DIZHI") + "\n" + PublishGame.downLoadUrl;
        }
        public string GetDownLoadUrl(string loadUrl) {
            // The test is on the stored PublishGame.downLoadUrl, not on the argument. When the
            // stored URL contains "test-", "?testPath=true" is appended to the URL that was passed
            // in.
            if (PublishGame.downLoadUrl.Contains("test-")) {
                loadUrl = loadUrl + "?testPath=true";
            }
            return loadUrl;
        }
        //检测游戏名是否可用
        public bool CheckGameName(string gameName)
        {
            // Rejects names containing @, $, /, :, *, ?, a double quote, <, > or |. An empty name
            // is rejected next. Either rejection shows a modal box and returns false.
            if (Regex.IsMatch(gameName, "[@$\\/:*?\"<>|]"))
            {
                MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_YOUXIMINGBUSHIYONG") + " @$\\/:*?\"<>|", 1, 3);
                msg.ShowDialog();
                return false;
            }
            else if (gameName.Length < 1)
            {
                MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_TIANXIEBIAOTI") + ":>", 1, 3);
                msg.ShowDialog();
                return false;
            }
            else
            {
                return true;
            }
        }
        //获取pkgguid初始化session 正式初始化到状态10
        //返回connectid等
        public Hashtable InitUploadAsync()
        {
            try
            {
                // Hashtable enumeration order is not fixed, so the parameter order in the URL can
                // vary. The values are not URL-encoded. The signature is computed over the URL
                // without its trailing '&' and appended as the last parameter. Any exception
                // returns null.
                Hashtable hash = new Hashtable();
                hash.Add("guid", GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID);
                hash.Add("proj_ver", HeadVersion + 1);
                hash.Add("sessionid", GlobalStaticVar.userInfo.SessionId);
                hash.Add("version", GlobalObject.GlobalTempVar.ToolVersion);
                string url = JalsaRia.WebClass.BASE_CG + "/interapi/project/v3/upload/initUpload?";
                foreach (DictionaryEntry d in hash)
                {
                    url += d.Key.ToString() + "=" + d.Value.ToString() + "&";
                }
                url += "sign=" + JalsaRia.WebClass.GetSign(url.TrimEnd('&'), key);
                return JalsaRia.WebClass.FetchUrlAsHash(url);
            }
            catch
            {
                return null;
            }
        }
        //检测绑定手机
        public bool BindPhone()
        {
            int result = 0;
            // A result of -1 means the check itself failed, 0 means a phone is already bound, and
            // any other value opens the binding dialog, which must report success for true to be
            // returned.
            int value = UserFunction.HaveBindedPhone(GlobalStaticVar.userInfo.UID.ToString(), GlobalObject.GlobalTempVar.ToolVersion, out result);
            if (value == -1)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_BANGDINGJIAOYANSHIBAI"), 1, 3, false);
                return false;
            }
            else if (value == 0)
            {
                return true;
            }
            else
            {
                BindPhoneTipWindow bptw = new BindPhoneTipWindow();
                bptw.ShowDialog();
                if (bptw.isBindSuccess)
                {
                    return true;
                }
                else
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_BANGDINGSHIBAI"), 1, 3, false);
                    return false;
                }
            }
        }
        //获取用户状态
        public int GetUserStatus()
        {
            int result = 0;
            // ret 1 returns 1 and may set isSuperUser. ret 0 shows a message chosen by code (182,
            // 28, or any other) and returns -1. A null reply, a missing ret, or any other value
            // shows the generic message and returns -1. Every message box is made topmost.
            Hashtable hash = JalsaRia.WebClass.jsonToHash(JalsaRia.WebClass.RequestURL(ReturnUrl() + "pkg/game/check_proj_auth?guid=" + GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "&sessionid=" + GlobalStaticVar.userInfo.SessionId + "&target=" + _target, out result));
            int value = (hash != null && hash["ret"] != null) ? Convert.ToInt32(hash["ret"].ToString()) : -1;
            switch (value)
            {
                case 1:
                    int va = Convert.ToInt32(hash["ret"].ToString());
                    if (hash["super_flag"] != null && Convert.ToInt32(hash["super_flag"].ToString()) == 1)
                    {
                        isSuperUser = true;
                    }
                    return va;
                case 0:
                    int v = hash["code"] != null ? Convert.ToInt32(hash["code"].ToString()) : -1;
                    if (v == 182)
                    {
                        Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_BUSHICHUANGJIANZHE"), 1, 3);
                        msg.Topmost = true;
                        msg.ShowDialog();
                    }
                    else if (v == 28)
                    {
                        Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_YOUXIBUCUNZAI"), 1, 3);
                        msg.Topmost = true;
                        msg.ShowDialog();
                    }
                    else
                    {
                        Window msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_CHUANGJIANYICHANG"), 1, 3);
                        msg.Topmost = true;
                        msg.ShowDialog();
                    }
                    return -1;
                default:
                    Window message = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("RELEASE_CHUANGJIANYICHANG"), 1, 3);
                    message.Topmost = true;
                    message.ShowDialog();
                    return -1;
            }
        }
        //获取game版本
        public int GetHeadVersion()
        {
            // Returns the version of the first data item when ret is 1. Returns -1 when the
            // request fails, ret differs, or parsing throws. Each call makes a new request.
            int version = -1;
            try
            {
                int result = 0;
                Hashtable hash = JalsaRia.WebClass.jsonToHash(JalsaRia.WebClass.RequestURL(ReturnUrl() + "pkg/game/get_game_version?guid=" + GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "&sessionid=" + GlobalStaticVar.userInfo.SessionId, out result));
                if (hash != null && hash.ContainsKey("ret") && Convert.ToInt32(hash["ret"].ToString()) == 1)
                {
                    version = Convert.ToInt32(JalsaRia.WebClass.JsonItemToHash(hash["data"].ToString(), true)[0]["version"].ToString());
                }
            }
            catch (Exception ex)
            {
            }
            return version;
        }
        //上传map.bin
        public async Task<bool> UploadMapBin()
        {
            bool b = false;
            // Map.bin is generated when it is missing. The upload sends GetHeadVersion() + 1 from
            // a fresh request rather than HeadVersion. When UploadFlag is set, the pre-check's
            // result replaces the upload's result, and GetHeadVersion is requested again for it.
            string _fullpath = GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Map.bin";
            if (!System.IO.File.Exists(_fullpath))
            {
                ProjectClass.MakeMapbin();
            }
            b = await GlobalStaticVar.Files.UploadShareFile(_fullpath, "data/map.bin", false, GlobalStaticVar.userInfo.SessionId, GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID, GetHeadVersion() + 1);
            if (NewPublishGame.UploadFlag)
            {
                b = await GlobalStaticVar.Files.UploadPreCheck("data/map.bin", _fullpath, 3, 0, GetHeadVersion());
            }
            return b;
        }
        //上传系统文件
        public async Task<bool> UploadSysFile()
        {
            // Uploads, in order: Game.bin, the mall file(s), Story.bin, Var.bin, the fonts,
            // OAF.bin, OAF2.bin, and finally the user-file backup, whose result is returned. A
            // false result stops the sequence only where flag is tested. Pre-checks run only when
            // NewPublishGame.UploadFlag is set; they follow the upload for Game.bin and
            // MallNew.bin and precede it for the other files.
            int version = GetHeadVersion();
            bool flag = false;

            //逐个上传
            flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Game.bin", "bin/Game.bin", true, GlobalStaticVar.userInfo.SessionId);
            if (NewPublishGame.UploadFlag)
            {
                flag = await GlobalStaticVar.Files.UploadPreCheck("bin/Game.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Game.bin", 3, 1, version);
            }
            if (!flag) return false;

            // With the new mall, MallNew.bin is uploaded and must succeed, then Mall.bin is also
            // uploaded. The Mall.bin result is not tested before the Story.bin pre-check or upload
            // overwrites flag.
            if (GlobalObject.GlobalTempVar.Pdata.IsMallNew)
            {
                flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\MallNew.bin", "bin/MallNew.bin", true, GlobalStaticVar.userInfo.SessionId);
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/MallNew.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\MallNew.bin", 3, 1, version);
                }
                if (!flag) return false;

                //为了避免不良词库查询失效 上传一份老版本商城 保存不良词库
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/Mall.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Mall.bin", 3, 1, version);
                }
                flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Mall.bin", "bin/Mall.bin", true, GlobalStaticVar.userInfo.SessionId);
            }
            else
            {
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/Mall.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Mall.bin", 3, 1, version);
                }
                flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Mall.bin", "bin/Mall.bin", true, GlobalStaticVar.userInfo.SessionId);
                if (!flag) return false;
            }
            if (NewPublishGame.UploadFlag)
            {
                flag = await GlobalStaticVar.Files.UploadPreCheck("bin/Story.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Story.bin", 3, 1, version);
            }
            flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Story.bin", "bin/Story.bin", true, GlobalStaticVar.userInfo.SessionId);
            if (!flag) return false;
            // Var.bin is sent only when UploadFlag is set and the file exists. Since flag was true
            // after Story.bin, the next test can fail only because of these two steps.
            string varPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Var.bin";
            if (NewPublishGame.UploadFlag)
            {
                if (System.IO.File.Exists(varPath))
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/Var.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Var.bin", 3, 1, version);
                    flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Var.bin", "bin/Var.bin", true, GlobalStaticVar.userInfo.SessionId);
                }
            }
            if (!flag) return false;
            // Every file in the project's Font folder is sent under "other/" with its name
            // lowercased. The result of each upload is not tested, and later steps overwrite flag.
            foreach (string file in Directory.GetFiles(GlobalObject.GlobalTempVar.ProjectPath + "\\Font"))
            {
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("other/" + FileClass.GetFileName(file).ToLower(), file, 3, 1, version);
                }
                flag = await GlobalStaticVar.Files.UploadShareFile(file, "other/" + FileClass.GetFileName(file).ToLower(), true, GlobalStaticVar.userInfo.SessionId);
            }
            if (System.IO.File.Exists(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF.bin"))
            {
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/OAF.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF.bin", 3, 1, version);
                }
                flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF.bin", "bin/OAF.bin", true, GlobalStaticVar.userInfo.SessionId);
                if (!flag) return false;
            }
            if (System.IO.File.Exists(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF2.bin"))
            {
                if (NewPublishGame.UploadFlag)
                {
                    flag = await GlobalStaticVar.Files.UploadPreCheck("bin/OAF2.bin", GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF2.bin", 3, 1, version);
                }
                flag = await GlobalStaticVar.Files.UploadShareFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\OAF2.bin", "bin/OAF2.bin", true, GlobalStaticVar.userInfo.SessionId);
                if (!flag) return false;
            }
            //工程备份（打开云端工程时下载）
            return await GlobalStaticVar.Files.UploadUserFiles(GlobalStaticVar.userInfo.SessionId, HeadVersion + 1);
        }
        //上传剧名图
        public async Task<bool> AddImageFileUP(string faceEx, string filePath, int version)
        {
            // A chosen cover file that exists and is not the default label is recorded as
            // coverImage and copied to filePath, with Graphics\System created first. Otherwise, a
            // default title image is generated and coverImage is set to the default label.
            // filePath is uploaded in both cases.
            if (System.IO.File.Exists(faceEx) && faceEx != LangClass.GetResourceByKey("RELEASE_MOREN"))
            {
                GlobalObject.GlobalTempVar.Pdata.coverImage = faceEx;

                if (!System.IO.Directory.Exists(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\System"))
                {
                    System.IO.Directory.CreateDirectory(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\System");
                }
                await FileClass.CopyFileAsync(faceEx, filePath, 1024);
            }
            else
            {
                ProjectClass.MakeTitleJPG();
                GlobalObject.GlobalTempVar.Pdata.coverImage = LangClass.GetResourceByKey("RELEASE_MOREN");
            }
            return await GlobalStaticVar.Files.UploadTitleImage(GlobalStaticVar.userInfo.SessionId, filePath, GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID, HeadVersion + 1);
        }
        //真正给出path 试验用
        public bool GetGamePath(ref string mapbinmd5, ref string resultMessage, int flowerCount, int type, int payType, int vitCount, string _tranId, bool pGameFlag)
        {
            try
            {
                this.tranId = _tranId;
                //先输出游戏链接
                int result = 0;
                // An empty MD5 for Map.bin means the file is missing or unreadable. The method
                // then returns false with a republish message and does not start queue polling.
                mapbinmd5 = FileClass.GetMD5HashFromFile(GlobalObject.GlobalTempVar.ProjectPath + @"\Data\Map.bin");
                if (string.IsNullOrEmpty(mapbinmd5))
                {
                    resultMessage = LangClass.GetResourceByKey("DIALOG_WENJIANDIUSHICHONGXINFABU");
                    return false;
                }
                int worldCount = 0;
                // The word count is taken from the first main map, the same way GetResult counts
                // it.
                worldCount = EventNewClass.WordAllCount(GlobalObject.GlobalTempVar.mainMapList[0]);
                // Only proj_name is URL-encoded. The version sent is HeadVersion + 1, pmode is the
                // type argument, and the URL goes through GetFinalInterface with a key before the
                // request.
                Hashtable hash = JalsaRia.WebClass.jsonToHash(JalsaRia.WebClass.RequestURL(RENVALOR.Utils.GetFinalInterface(ReturnUrl() + "pkg/game/get_game_path?guid=" + GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "&ver=" + (HeadVersion + 1) + "&target=" + _target + "&width=" + GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width + "&height=" + GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height + "&pmode=" + type + "&word=" + worldCount + "&size=" + Convert.ToInt32(ProjectClass.ProjectSize()) + "&client_type=" + (isSuperUser ? "3" : "0") + "&content_md5=" + mapbinmd5 + "&sessionid=" + GlobalStaticVar.userInfo.SessionId + "&proj_name=" + HttpUtility.UrlEncode(GlobalObject.GlobalTempVar.Pdata.Story_tree.ProjectName) + "&flower_unlock=" + flowerCount + "&channel_id=" + GlobalStaticVar.cooperativeInfo + "&hp_number=" + vitCount + "&pay_type=" + payType, "YOUR_API_SIGN_KEY"), out result));
                if (hash != null && hash.ContainsKey("ret") && Convert.ToInt32(hash["ret"].ToString()) == 1)
                {
                    PublishGame.gameUrl = hash["game_url"].ToString();
                    PublishGame.gIndex = hash["gindex"].ToString();
                    resultMessage = hash["msg"].ToString();
                    // Tracking codes: "5" on success, "15" on failure when pGameFlag is set, and
                    // "7" on any other failure.
                    GlobalStaticVar.Files.RecordTrackingLocation("5");
                }
                else
                {
                    // When the response is null or has no message, the default message is used.
                    resultMessage = (hash != null && hash["msg"] != null) ? hash["msg"].ToString() : "";
                    if (string.IsNullOrEmpty(resultMessage)) resultMessage = LangClass.GetResourceByKey("DIALOG_WENJIANFABUSHIBAI") + "\n有问题请联系蓝鲸客服，或者进QQ群咨询：\n 100000000，感谢您的使用";
                    if (pGameFlag)
                    {
                        GlobalStaticVar.Files.RecordTrackingLocation("15");
                    }
                    else {
                        GlobalStaticVar.Files.RecordTrackingLocation("7");
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
            }
            // Reached after success and also after any exception in the try. It starts queue
            // polling and returns _CheckBool as it stands when CheckFiles returns; later ticks can
            // still set it false.
            this.CheckFiles();
            if (!this._CheckBool) {
                return false;
            }
            return true;
        }
        //检测文件上传情况
        public delegate void GetFilesCount(string Count, string mssage);
        /// <summary>
        /// Static events shared by every instance. The tick handler raises getFilesCount with the
        /// remaining count and message, and raises getShutReturn when the server reports an error.
        /// </summary>
        public static event GetFilesCount getFilesCount;
        public delegate void GetShutReturn();
        public static event GetShutReturn getShutReturn;

        public void CheckFiles()
        {
            // Fetches the server time, resets the tick counter and sends one queue query, whose
            // reply is discarded. It then attaches the tick handler, sets a one-second interval
            // and restarts the timer, so the first poll comes one second later.
            ServerTime = GlobalStaticVar.Files.GetServerTime();
            this.qCount = 0;//重新计数
            GlobalStaticVar.Files.UploadGetQueueInfo(this.tranId, AsyncUploadTask.UploadFileCount + GlobalStaticVar.Files.UploadFileCountBin, this.ServerTime);
            // A new handler is attached on every call, so after n calls each tick runs the handler
            // n times.
            _timerUpFileCount.Tick += new EventHandler(timerCount_Tick);//起个Timer一直刷新显示剩余文件的个数
            _timerUpFileCount.Interval = TimeSpan.FromSeconds(1);
            _timerUpFileCount.Stop(); ;
            _timerUpFileCount.Start();
        }
        //定时检测文件上传情况
        public void timerCount_Tick(object sender, EventArgs e)
        {
            try
            {
                Hashtable hash = GetQueueCounet();
                if (hash != null)
                {
                    // Code "1" reports progress: a queue_count of "0" sends a final notification
                    // and stops the timer, and any other count increments qCount and notifies.
                    // Code "2" stops the timer, notifies subscribers, sets _CheckBool false and
                    // shows the server message.
                    string code = hash["code"].ToString();
                    //文件数量上传有改变。
                    if (code == "1")
                    {
                        Hashtable dhash = RENVALOR.Utils.JsonToHash(hash["data"].ToString());
                        string Count = dhash["queue_count"].ToString();
                        string mssage = dhash["msg"].ToString();
                        if (Count == "0")
                        {
                            if (getFilesCount != null) getFilesCount(Count, mssage);
                            this._timerUpFileCount.Stop();
                        }
                        else
                        {
                            this.qCount++;
                            if (getFilesCount != null) getFilesCount(Count, mssage);
                        }
                    }
                    if (code == "2")
                    {//返回错误。停止检测
                        this._timerUpFileCount.Stop();
                        string mssage = RENVALOR.Utils.JsonToHash(hash["data"].ToString())["msg"].ToString();
                        if (getShutReturn != null)
                        {
                            getShutReturn();
                            getFilesCount("1", mssage);
                        }
                        this._CheckBool = false;
                        MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), mssage + "\n有问题请联系蓝鲸客服，或者进QQ群咨询：\n 100000000，感谢您的使用", 1, 3);
                        msg.ShowDialog();
                    }
                    //检测300次后自动停止上传
                    if (this.qCount >= 300)
                    {
                        this._timerUpFileCount.Stop();
                        MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "网络链接异常，请重新打开工具再次发布！\n有问题请联系蓝鲸客服，或者进QQ群咨询：\n 100000000，感谢您的使用", 1, 3);
                        msg.ShowDialog();
                    }
                }
                else
                {
                    // A null reply, or any exception while reading the reply, stops polling
                    // without notifying subscribers.
                    this._timerUpFileCount.Stop();
                }
            }
            catch
            {
                this._timerUpFileCount.Stop();
            }
        }
        //强制停止获取文件上传状态
        public void Stop_timerUpFileCount() {
            this._timerUpFileCount.Stop();
        }
        //获取Queue数量和Msg信息
        public Hashtable GetQueueCounet()
        {
            // Sends the same query as the first call in CheckFiles, using the tranId and
            // ServerTime stored earlier, with the current upload file counts.
            return GlobalStaticVar.Files.UploadGetQueueInfo(this.tranId, AsyncUploadTask.UploadFileCount + GlobalStaticVar.Files.UploadFileCountBin, this.ServerTime);
        }
        public bool GetResult(string mapbinMd5)
        {
            string url = "";
            int result = 0;
            int worldCount = 0;
            // The game URL is sent inside a small JSON object that is hex-encoded into the info
            // parameter. The URL then goes through GetFinalInterface with a key. gIndex and
            // gameUrl must already be set by GetGamePath.
            url = ReturnUrl() + "pkg/game/get_result?info=" + JalsaRia.WebClass.StrToHex("{\"url\":\"" + PublishGame.gameUrl + "\"}") + "&guid=" + GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "&target=" + _target + "&gindex=" + PublishGame.gIndex + "&content_md5=" + mapbinMd5 + "&cur_version=" + (HeadVersion + 1) + "&sessionid=" + GlobalStaticVar.userInfo.SessionId + "&channel_id=" + GlobalStaticVar.cooperativeInfo;
            url = RENVALOR.Utils.GetFinalInterface(url, "YOUR_API_SIGN_KEY");
            string info = "";
            int picCount = 0, faceCount = 0, modCount = 0, bgmCount = 0, bgsCount = 0, seCount = 0, voiceCount = 0;

            GetArgsInfo(ref info, ref picCount, ref faceCount, ref modCount, ref bgmCount, ref bgsCount, ref seCount, ref voiceCount);
            worldCount = EventNewClass.WordAllCount(GlobalObject.GlobalTempVar.mainMapList[0]);
            // The body is hex-encoded fields joined by '&', in this order: version, project size,
            // project name, data version, game URL, an empty field, a fixed literal, word count,
            // then the info text, followed by the count fields appended below.
            string Data = JalsaRia.WebClass.StrToHex((HeadVersion + 1).ToString() ?? "") + "&" +
                         JalsaRia.WebClass.StrToHex(ProjectClass.ProjectSize().ToString() ?? "") + "&" +
                         JalsaRia.WebClass.StrToHex(GlobalObject.GlobalTempVar.Pdata.Story_tree.ProjectName) + "&" +
                         JalsaRia.WebClass.StrToHex(GlobalObject.GlobalTempVar.Pdata.DataVersion.ToString() ?? "") + "&" +
                         JalsaRia.WebClass.StrToHex(PublishGame.gameUrl) + "&" +
                         "" + "&" + JalsaRia.WebClass.StrToHex("test8.22") + "&" +
                         JalsaRia.WebClass.StrToHex(worldCount.ToString() ?? "");
            // Text of 100 characters or more is sent as hex chunks of 100, the last one shorter;
            // 250 characters send 100, 100 and 50.
            if (info.Length >= 100)
            {
                Data += "&";
                int start = 0;
                while (info.Length - start > 0)
                {
                    string t = info.Substring(start, info.Length - start >= 100 ? 100 : info.Length - start);
                    start += (info.Length - start >= 100 ? 100 : info.Length - start);
                    Data += JalsaRia.WebClass.StrToHex(t);
                }
            }
            else
            {
                Data = Data + "&" + JalsaRia.WebClass.StrToHex(info);
            }
            Data += "&" +
                    JalsaRia.WebClass.StrToHex(GlobalObject.GlobalTempVar.Pdata.System.CG.CGs.Count.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(GlobalObject.GlobalTempVar.Pdata.System.BGM.BGMs.Count.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(picCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(faceCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(modCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(bgmCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(bgsCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(seCount.ToString() ?? "") + "&" +
                    JalsaRia.WebClass.StrToHex(voiceCount.ToString() ?? "");
            // Success requires a non-empty reply whose ret converts to 1. An empty parsed reply
            // counts as failure.
            byte[] returnData = JalsaRia.WebClass.PutUrl(url, System.Text.Encoding.UTF8.GetBytes(Data));

            if (returnData != null && returnData.Length != 0)
            {
                Hashtable hash = JalsaRia.WebClass.jsonToHash(System.Text.Encoding.UTF8.GetString(returnData));
                if (hash.Count == 0)
                {
                    return false;
                }
                else
                {
                    if ((int)RENVALOR.Utils.JPropertyToObj(hash["ret"], typeof(int)) == 1)
                    {
                        return true;
                    }
                    else {
                        return false;
                    }

                }
            }
            else
            {
                return false;
            }
        }

        //游戏历史更新列表
        public bool SendUpdateLog(string updateMsg)
        {
            string url = ReturnUrl() + "pkg/game/add_update_log?sessionid=" + GlobalStaticVar.userInfo.SessionId;
            string data = "log_intro=" + JalsaRia.WebClass.StrToHex(updateMsg) + "&gindex=" + JalsaRia.WebClass.StrToHex(PublishGame.gIndex);
            byte[] returnData = JalsaRia.WebClass.PutUrl(url, System.Text.Encoding.UTF8.GetBytes(data));
            // An empty reply counts as failure.
            if (returnData == null || returnData.Length == 0) return false;
            Hashtable hash = JalsaRia.WebClass.jsonToHash(System.Text.Encoding.UTF8.GetString(returnData));
            // A reply with code "5" shows the server message and is still treated as success.
            // Otherwise, success is ret equal to 1.
            if (hash["code"] != null && hash["code"].ToString() == "5")
            {
                string co = hash["msg"].ToString();
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), co, 1, 3);
                return true;
            }
            else
            {
                if (hash.Count == 0)
                {
                    return false;
                }
                else
                {
                    return ((int)RENVALOR.Utils.JPropertyToObj(hash["ret"], typeof(int)) == 1);
                }
            }
        }

        //上传橙点对应工具商城的物品信息
        public bool SendGameMall(int type)
        {
            // The goods string comes from the new or the old mall, depending on IsMallNew. goods,
            // gindex and pmode are hex-encoded, and success is status equal to 1.
            string url = WebClass.BASE_WEBSITE + "/PropShop/tool/v1/game/addorupdatepropgoods?sessionid=" + GlobalStaticVar.userInfo.SessionId;
            string gameMall;
            if (GlobalObject.GlobalTempVar.Pdata.IsMallNew)
            {
                gameMall = GameMallNewClass.GetGoodsString();
            }
            else
            {
                gameMall = GameMallClass.GetGoodsString();
            }
            string data = "prop_goods=" + JalsaRia.WebClass.StrToHex(gameMall) + "&gindex=" + JalsaRia.WebClass.StrToHex(PublishGame.gIndex) + "&pmode=" + JalsaRia.WebClass.StrToHex(type.ToString() ?? "");
            byte[] returnData = JalsaRia.WebClass.PutUrl(url, System.Text.Encoding.UTF8.GetBytes(data));
            if (returnData == null) return false;
            Hashtable hash = JalsaRia.WebClass.jsonToHash(System.Text.Encoding.UTF8.GetString(returnData));
            if (hash.Count == 0)
            {
                return false;
            }
            else
            {
                if (hash["status"] == null) return false;
                return ((int)RENVALOR.Utils.JPropertyToObj(hash["status"], typeof(int)) == 1);
            }
        }

        //上传耐玩度数据信息
        public bool SendVitLock(string message, int type)
        {
            string url = WebClass.BASE_WEBSITE + "/HpSys/tool/v1/game/add_or_update_lock_lists?sessionid=" + GlobalStaticVar.userInfo.SessionId;
            // Sends the lock list, gindex and pmode hex-encoded, with switch always "1". A null
            // reply, an empty reply or a missing status counts as failure.
            string data = "lists=" + JalsaRia.WebClass.StrToHex(message) +
                "&gindex=" + JalsaRia.WebClass.StrToHex(PublishGame.gIndex) +
                "&pmode=" + JalsaRia.WebClass.StrToHex(type.ToString() ?? "") +
                "&switch=" + JalsaRia.WebClass.StrToHex("1");
            byte[] returnData = JalsaRia.WebClass.PutUrl(url, System.Text.Encoding.UTF8.GetBytes(data));
            if (returnData == null) return false;
            Hashtable hash = JalsaRia.WebClass.jsonToHash(System.Text.Encoding.UTF8.GetString(returnData));
            if (hash.Count == 0)
            {
                return false;
            }
            else
            {
                if (hash["status"] == null) return false;
                return ((int)RENVALOR.Utils.JPropertyToObj(hash["status"], typeof(int)) == 1);
            }
        }

        //设置花费结果
        public void SetFlowersResult(int flowerCount, int vitCount)
        {
            // Stores the chosen flower and stamina amounts in the project data for whatever saves
            // it next.
            GlobalObject.GlobalTempVar.Pdata.UserFowers = flowerCount;
            GlobalObject.GlobalTempVar.Pdata.UserVit = vitCount;
        }
        //返回项目中小图片，人物立绘，表情，音效等信息
        public void GetArgsInfo(ref string allText, ref int picCount, ref int faceCount, ref int modCount, ref int bgmCount, ref int bgsCount, ref int seCount, ref int voiceCount)
        {
            // All counters and the text are reset first, then every event in every story map is
            // counted by code. FaceShow and ActorMoodModeChange both go to modCount, and faceCount
            // counts text events that have a portrait.
            picCount = faceCount = modCount = bgmCount = bgsCount = seCount = voiceCount = 0;
            allText = "";
            foreach (CydeZa.MapInfo mi in GlobalObject.GlobalTempVar.Pdata.Story_tree.List)
            {
                foreach (EventBase eb in mi.List)
                {
                    if (eb != null)
                    {
                        if (eb.Code == EventID.ShowPic)
                        {
                            picCount += 1;
                        }
                        else if (eb.Code == EventID.FaceShow)
                        {
                            modCount += 1;
                        }
                        else if (eb.Code == EventID.ActorMoodModeChange)
                        {
                            modCount += 1;
                        }
                        else if (eb.Code == EventID.OpenBGM)
                        {
                            bgmCount += 1;
                        }
                        else if (eb.Code == EventID.OpenBGS)
                        {
                            bgsCount += 1;
                        }
                        else if (eb.Code == EventID.StartSE)
                        {
                            seCount += 1;
                        }
                        else if (eb.Code == EventID.StartVoice)
                        {
                            voiceCount += 1;
                        }
                        else if (eb.Code == EventID.Text && ((EventClass.EventText)eb).Portrait != "")
                        {
                            faceCount += 1;
                        }
                    }
                }
            }
        }
        //获取用户接口
        private string ReturnUrl()
        {
            // Base address for the pkg/game requests. Callers append a path with no leading slash.
            return WebClass.BASE_CG;
        }

        public string RetutnApiToolURL() {
            return WebClass.BASE_API + "tool?";
        }

        //发布检测审核状态
        public int CheckAudited(int gindex)
        {
            int Result = 0;
            // Stays -2 when the request fails, the data is missing, check_level is absent, or an
            // exception occurs, so -2 means the status is unknown.
            int check_level = -2;
            try
            {
                // The signature is computed over the full query URL and appended as the final
                // parameter.
                string url = RetutnApiToolURL() + "action=game_status&uid=" + GlobalStaticVar.userInfo.UID + "&gindex=" + gindex;
                url = url + "&sign=" + WebClass.GetSign(url, this.key);
                Hashtable Data = JalsaRia.WebClass.jsonToHash(JalsaRia.WebClass.RequestURL(url, out Result));
                if (Data["data"] != null)
                {
                    Hashtable DataEx = JalsaRia.WebClass.jsonToHash(Data["data"].ToString());
                    // check_level ==0 待审核  ==1 基础文字校验
                    if (DataEx["check_level"] != null)
                    {
                        check_level = Convert.ToInt32(Convert.ToInt32(DataEx["check_level"].ToString()));
                    }
                }
            }
            catch
            {
            }
            return check_level;
        }
        //检测游戏作品横竖屏 0 横屏 ，1 竖屏
        public int GetScreenType()
        {
            int type = 0;
            // A width at least as large as the height counts as landscape. For example, 1280×720
            // or a square screen gives 0, and 720×1280 gives 1.
            if (MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width >= MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
            {
                type = 0;
            }
            else
            {
                type = 1;
            }

            return type;
        }

        #endregion
    }
}

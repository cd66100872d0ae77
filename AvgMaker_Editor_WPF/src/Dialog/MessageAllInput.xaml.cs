/*
 * Turns pasted text into story events for the editor, in either plain message mode or chat-bubble
 * mode, chosen by the constructor flag stored in mis2.InputMesage. The first Analyse click parses
 * the text into OrangeMiniItem rows and shows them for editing: GetShowTexts,
 * GetOrangeMiniItemList and DataBind fill mis1 in message mode, and GetMiniBubbleIitemlist fills
 * mis_bubble in bubble mode. The second click turns the rows into one event list per story in
 * itemExList, chains the stories with jump events and starts a BackgroundWorker. Its DoWork
 * marshals each story onto the UI thread and either appends it to the selected map node or creates
 * a new node; the dialog closes when the worker completes. The rows, cols and rows size can be
 * saved to or loaded from an .orgtext file through BinaryFormatter.
 */
using AvgMaker_Editor_WPF.Dialog.MessageAllInputControl;
using AvgMaker_Editor_WPF.Root;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.MessageBox;
using MELSAREL.User;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using SymbolClass = AvgMaker_Editor_WPF.Dialog.MessageAllInputControl.MessageInput_Forbubble;

namespace AvgMaker_Editor_WPF.Dialog
{
    public partial class MessageAllInput : BaseWindow
    {
        private delegate void Flash(int value);

        private delegate void Flash1(int value, ItemEx item);

        #region 变量

        // 导入后的内容
        private List<PersonSetting> rolelist = new List<PersonSetting>();

        // 判断是否已经分析
        private bool Analysebubble;

        /// <summary>
        /// False until the first successful analysis or file load; after that the Analyse button
        /// converts the shown rows into events instead of parsing the input text again.
        /// </summary>
        private bool inputFinish;
        /// <summary>
        /// The row list most recently bound in message mode; loadDataThread and setBar measure
        /// their progress and name scan against it.
        /// </summary>
        public List<OrangeMiniItem> miniList;
        /// <summary>
        /// Batch size for setBar; setBar may lower it to the size of the last partial batch, and
        /// the lowered value stays for later calls.
        /// </summary>
        private int count = 100;
        /// <summary>
        /// Distinct non-empty speaker names, rebuilt from scratch on each bind and pushed to the
        /// name pickers by BindAllName.
        /// </summary>
        public List<string> allName;
        // 进度Thread
        private Thread eThread;

        // 导入内容分割
        private List<string> endDataList;
        /// <summary>
        /// Stays empty unless chb1 is checked when GetShowTexts runs, and GetShowTexts does not
        /// clear it otherwise; a non-empty pattern turns on name-line handling in both GetShowTexts
        /// and GetOrangeMiniItemList.
        /// </summary>
        private string regexStr = "";

        // 判断循环是否执行完毕
        private bool ResourcesLock;
        /// <summary>
        /// Number of existing maps at parse time, used so that generated story names continue the
        /// numbering after the stories already in the tree.
        /// </summary>
        private int baseStoryCount;

        /// <summary>
        /// One ItemEx per story: Name holds the story name and Tag holds its List&lt;EventBase&gt;;
        /// the MakerEndData methods fill it and the worker consumes and clears each list.
        /// </summary>
        private List<ItemEx> itemExList = new List<ItemEx>();
        /// <summary>
        /// A new story name is stamped on every 300th row, so a long paste is split into stories of
        /// at most 300 rows each unless the user edits the names.
        /// </summary>
        private int clipStory = 300;
        /// <summary>
        /// Text window size copied from mis2 at analysis time or read from a loaded file; cols*rows
        /// is the length limit for a single message.
        /// </summary>
        private int cols;
        private int rows;

        #endregion   // 变量

        /// <summary>
        /// Passing bubble = true starts the dialog in bubble mode; every later mode branch reads
        /// mis2.InputMesage rather than this parameter.
        /// </summary>
        public MessageAllInput(bool bubble = false)
        {
            InitializeComponent();
            mis2.InputMesage = !bubble;
            // mis_bubble reports through this event whether its settings are complete, which gates
            // the Analyse button in bubble mode.
            mis_bubble.SetokButtton += Mis_bubble_SetokButtton;
        }

        private Boolean isInputText;

        private void Mis_bubble_SetokButtton()
        {
            // Only in bubble mode does mis_bubble's IsoK state decide whether Analyse can be
            // clicked; in message mode mis2's SetButton event controls it.
            if (!mis2.InputMesage)
            {
                btnAnalyse.IsEnabled = mis_bubble.IsoK;
            }
        }

        #region **************************窗体事件**************************

        // 加载窗体
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The dialog opens on the input page (mis2); the progress panel sp1 stays hidden until
            // conversion starts.
            LblTitle = LangClass.GetResourceByKey("DIALOG_PILIANGDAORUYISHAN");
            mis2.init();
            mis2.Visibility = Visibility.Visible;
            sp1.Visibility = Visibility.Collapsed;
            mis2.tbText.Focus();
            // mis2 raises SetButton to turn the Analyse button on or off as its input changes.
            mis2.SetButton += Mis2_SetButton;
        }

        private void Mis2_SetButton(bool enable)
        {
            btnAnalyse.IsEnabled = enable;
        }

        #endregion   // 窗体事件

        #region **************************控件事件**************************


        // 分析     
        private void btnAnalyse_Click(object sender, RoutedEventArgs e)
        {
            // Second click: the rows already shown are turned into events. The button text changed
            // to the completion label on the first click.
            if (inputFinish)
            {
                if (mis2.InputMesage)
                    MakerEndData();
                else
                    MakerEndDataforBubble();
                return;
            }
            // Whitespace-only input shows a prompt and leaves inputFinish false, so the next click
            // parses again.
            if (mis2.tbText.Text.Trim() == "")
            {
                Window showDialog = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_SHURUWENBENNEIRONG"), 1, 3, false, "", "", "", false, false);
                showDialog.ShowDialog();
                mis2.tbText.Focus();
                return;
            }
            // 创建文本数据
            inputFinish = true;
            btnAnalyse.Content = LangClass.GetResourceByKey("COMMON_WANCHENG");
            // The size is captured here so that all later splitting uses the values mis2 held when
            // analysis started.
            cols = mis2.cols;
            rows = mis2.rows;
            ShowTextPanel();
            if (mis2.InputMesage)
            {
                // Message-mode pipeline: split the text into window-sized chunks, build rows from
                // the chunks, then show them and collect their names.
                GetShowTexts(mis2.tbText.Text);
                DataBind(GetOrangeMiniItemList());
            }
            else
            {
                var lists = GetMiniBubbleIitemlist();
                allName = new List<string>();
                mis_bubble.dgTextIn.ClearValue(ContentProperty);
                mis_bubble.Listsource = lists;
                // Collects each distinct non-empty speaker name once; for rows named A, B, A, ""
                // the list becomes [A, B].
                foreach (var list in lists)
                    if (list.Name != "" && allName.IndexOf(list.Name) == -1)
                        allName.Add(list.Name);
                mis_bubble.GetTotolShow();
                BindAllName();

                // From here on btnOpen opens the person settings window instead of loading a file,
                // because Analysebubble is now true.
                btnOpen.Content = "人物设置";
                Analysebubble = true;

                btnOpen.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds bubble events from the rows in mis_bubble. A row with a non-empty StroyName
        /// closes the pending story and starts a new one. This check runs before the empty-text
        /// skip, so a story name on an empty row still starts a story. Each remaining row with a
        /// non-null Name yields one EventSendAirBubble. The speaker is resolved to a project
        /// person, and a new person is created when no match exists.
        /// </summary>
        private void MakerEndDataforBubble()
        {
            try
            {
                itemExList.Clear();
                var items = mis_bubble.Listsource;
                var eventlist = new List<EventBase>();
                // With no rows the method returns early, and the dialog stays open with nothing
                // imported.
                if (items == null || items.Count <= 0) return;
                var storyName = ""; //剧情名

                for (var i = 0; i < items.Count; i++)
                {
                    if (items[i].StroyName != "")
                    {
                        // eventlist is cleared and reused right after this, so the ItemEx stores
                        // the DeepCopy result and not the list itself.
                        if (eventlist.Count != 0)
                            itemExList.Add(new ItemEx(storyName, ProjectClass.DeepCopy(eventlist)));
                        eventlist.Clear();
                        storyName = items[i].StroyName;
                    }

                    if (items[i].Text == null || items[i].Text.Length == 0) continue;

                    var id = -1;
                    var position = 2;
                    var bordpath = "";
                    var facepath = "";
                    // A row whose Name is null produces no event at all, because the event is
                    // built inside this branch.
                    if (items[i].Name != null)
                    {
                        // An empty name marks a system line, as produced by
                        // GetMiniBubbleIitemlist; it uses the system bubble role at the centre
                        // position 2.
                        if (items[i].Name.Length == 0)
                        {
                            //系统
                            id = GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID;
                            position = 2;
                        }
                        else
                        {
                            // The lookup matches on RoleName, not on the displayed Name. Location
                            // maps Left to 1, Center to 2 and Right to 3; any other location keeps
                            // the default 2.
                            var roleset =
                                GlobalTempVar.Pdata.System.PersonList.ToList()
                                    .Where(t => t.Name == items[i].RoleName)
                                    .FirstOrDefault();
                            if (roleset != null)
                            {
                                id = roleset.Id;
                                if (roleset.Location == PersonLocation.Left) position = 1;
                                if (roleset.Location == PersonLocation.Center) position = 2;
                                if (roleset.Location == PersonLocation.Right) position = 3;
                                bordpath = roleset.BubblePath;
                                facepath = roleset.FacePath;
                                // When the chosen role differs from the typed name, the row's Name
                                // is overwritten with the person's name, so the row itself changes
                                // and the event shows the person's name.
                                if (items[i].RoleName != items[i].Name) items[i].Name = roleset.Name;
                            }
                            else
                            {
                                // An unknown speaker gets a new left-side person with default
                                // bubble metrics, added to the project PersonList. A later row
                                // whose RoleName equals this Name then finds it instead of adding
                                // another person.
                                var person = new PersonSetting
                                {
                                    Id = GlobalTempVar.NewBubbleRoleId(),
                                    Name = items[i].Name,
                                    BubblePath = "左气泡框.png",
                                    FacePath = "",
                                    Location = PersonLocation.Left,
                                    FaceW = 64,
                                    FaceH = 64,
                                    SendEffect = -1,
                                    EffectMPath = "",
                                    CustomUINumber = "",
                                    NameAndFaceSpac = 10,
                                    EdgeAndnameSpac = 5,
                                    EdgeAndFaceSpac = 5,
                                    LineSpace = 10,
                                    NamefontSize = 18,
                                    VoiceHeight = 50,
                                    BuEdgeUp = 50,
                                    BuEdgeDown = 5,
                                    BuEdgeLeft = 14,
                                    BuEdgeRight = 14,
                                    BuSpacUp = 10,
                                    BuSpacDown = 10,
                                    BuSpacLeft = 14,
                                    BuSpacRight = 10,
                                    DialogSpac = 20,
                                    Font = "微软雅黑",
                                    FontSize = 24
                                };
                                // Position 1 matches the Left location given to the new person.
                                position = 1;
                                id = person.Id;
                                bordpath = person.BubblePath;
                                facepath = person.FacePath;
                                GlobalTempVar.Pdata.System.PersonList.Add(person);
                            }
                        }

                        var ebase = new EventSendAirBubble();
                        ebase.RoleID = id;
                        // The layer comes from the mis_bubble setting, so every bubble in this
                        // import shares one layer.
                        ebase.ID = mis_bubble.Bubbellayer;
                        ebase.Position = position;
                        ebase.Name = items[i].Name;
                        ebase.MessageType = 1;
                        ebase.BorderPath = bordpath;
                        ebase.FacePath = facepath;
                        ebase.MessageConten = items[i].Text;
                        eventlist.Add(ebase);
                    }
                }
                // The last story is always added, even with an empty list, so itemExList holds at
                // least one entry; the worker skips entries whose list is empty.
                itemExList.Add(new ItemEx(storyName, ProjectClass.DeepCopy(eventlist)));
                eventlist.Clear();

                // Only one story with more than 500 events is refused. The method returns before
                // any tree change, leaving the dialog open for the user to add story breaks.
                if (itemExList.Count == 1 && ((List<EventBase>) itemExList[0].Tag).Count > 500) //如果导入的剧情太多
                {
                    Window showDialog = new MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"),
                        LangClass.GetResourceByKey("DIALOG_JUQINGDUANGUODUO"),
                        LangClass.GetResourceByKey("DIALOG_ZENGJIAHOUZAISHENG"), 3, 0, false,
                        "", // 4
                        "", // 5
                        "", // 6
                        false,
                        false);
                    showDialog.ShowDialog();
                    showDialog.Owner = this;
                    return;
                }

                // Each story except the last gets a jump to MapId tempId + i, labelled with the
                // next story's name. With three stories and tempId 10, story 0 jumps to 10, story
                // 1 to 11, and story 2 gets no jump.
                var tempId = TempVar.MainForm.GetNewId();
                for (var i = 0; i < itemExList.Count - 1; i++)
                {
                    var ejs = new EventJumpStory();
                    ejs.MapId = tempId + i;
                    ejs.IsFadeOut = false;
                    ejs.Description = itemExList[i + 1].Name;
                    ((List<EventBase>) itemExList[i].Tag).Add(ejs);
                }

                #region 根据导入剧情添加事件

                // The progress panel replaces both input pages while the worker runs.
                mis1.Visibility = Visibility.Collapsed;
                mis2.Visibility = Visibility.Collapsed;
                sp1.Visibility = Visibility.Visible;
                pb1.Value = 0;
                lblProgress.Content = LangClass.GetResourceByKey("DIALOG_WANCHENGJINDU");
                var loadWorker = new BackgroundWorker();
                loadWorker.WorkerReportsProgress = true;
                loadWorker.WorkerSupportsCancellation = true;
                // ImportText stays true for the whole import and is reset in
                // loadWorker_RunWorkerCompleted.
                GlobalTempVar.ImportText = true;
                loadWorker.DoWork += loadWorker_DoWork;
                loadWorker.ProgressChanged += loadWorker_ProgressChanged;
                loadWorker.RunWorkerCompleted += loadWorker_RunWorkerCompleted;
                // The tree edits happen in loadWorker_DoWork, and the dialog closes only in
                // loadWorker_RunWorkerCompleted.
                loadWorker.RunWorkerAsync();

                #endregion   // 根据导入剧情添加事件
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds message-mode events from mis1's rows, using the same story splitting as the
        /// bubble path. Each row may add a BGM start and a background sequence (show, move, wait)
        /// before its EventText. The direct cast relies on DataBind having assigned a
        /// List&lt;OrangeMiniItem&gt; as ItemsSource.
        /// </summary>
        private void MakerEndData()
        {
            itemExList.Clear();
            var eventlist = new List<EventBase>();
            var items = (List<OrangeMiniItem>) mis1.dgTextIn.ItemsSource;
            if (items == null || items.Count <= 0) return;
            var storyName = ""; //剧情名

            for (var i = 0; i < items.Count; i++)
            {
                // Unlike the bubble path, a null StroyName is also treated as "no new story".
                if (items[i].StroyName != null && items[i].StroyName != "")
                {
                    if (eventlist.Count != 0)
                        itemExList.Add(new ItemEx(storyName, ProjectClass.DeepCopy(eventlist)));
                    eventlist.Clear();
                    storyName = items[i].StroyName;
                }

                //背景音乐
                if (items[i].BGM != null && items[i].BGM.Trim() != "")
                {
                    // Resources are referenced by relative path under a fixed folder; a BGM cell
                    // of "rain.ogg" becomes "BGM\rain.ogg".
                    var path = "BGM\\" + items[i].BGM.Trim();
                    var ebase = new EventStartBGM();
                    ebase.Path = path ?? "";
                    eventlist.Add(ebase);
                }

                //添加背景
                if (items[i].Background != null && items[i].Background.Trim() != "")
                {
                    //改成相对路径;
                    var path = "Background\\" + items[i].Background.Trim();
                    // The background is shown as picture 2 at opacity 0, then a move event built
                    // from a fixed argument array targets the same picture and path, and a 30-unit
                    // wait follows.
                    var ept = new EventPicShow();
                    ept.PicId = 2;
                    ept.PicPath = path ?? "";
                    ept.Opacity = 0;
                    eventlist.Add(ept);

                    var eventMovePic = new EventMovePic(
                        new[] { "2", path, "0", "0", "0", "100", "100", "255", "0", "60", "" });
                    eventlist.Add(eventMovePic);

                    var eventWait = new EventWait();
                    eventWait.Time = 30;
                    eventlist.Add(eventWait);
                }

                //台词                 
                var name = items[i].Name;
                // Line breaks become a literal backslash-n. Double breaks are replaced first, so
                // "a\r\n\r\nb" and "a\r\nb" both end up as "a\nb" with one escaped break.
                var content = items[i].Text.Replace("\r\n\r\n", "\\n").Replace("\r\n", "\\n");
                var etxt = new EventText();
                etxt.RoleName = name ?? "";
                etxt.RoleColor = GlobalTempVar.Pdata.System.FontColor_MSG;
                // 根据当前剧情对话框位置显示：FaceIsLeft为true左侧、false右侧
                etxt.PortraitPos = GlobalTempVar.Pdata.UserRm.FaceIsLeft ? 0 : 1;
                etxt.Content = content ?? "";
                etxt.ContentPos = 2;
                etxt.ShowDialog = true;
                etxt.IsPublicwebdisk = true;
                eventlist.Add(etxt);
            }
            // The last story is always added; the 500-event check and the jump chaining below
            // match MakerEndDataforBubble.
            itemExList.Add(new ItemEx(storyName, ProjectClass.DeepCopy(eventlist)));
            eventlist.Clear();

            if (itemExList.Count == 1 && ((List<EventBase>) itemExList[0].Tag).Count > 500) //如果导入的剧情太多
            {
                Window showDialog = new MessageBoxEx(LangClass.GetResourceByKey("COMMON_TISHI"),
                    LangClass.GetResourceByKey("DIALOG_JUQINGDUANGUODUO"),
                    LangClass.GetResourceByKey("DIALOG_ZENGJIAHOUZAISHENG"), 3, 0, false,
                    "", // 4
                    "", // 5
                    "", // 6
                    false,
                    false);
                showDialog.ShowDialog();
                showDialog.Owner = this;
                return;
            }

            var tempId = TempVar.MainForm.GetNewId();
            for (var i = 0; i < itemExList.Count - 1; i++)
            {
                var ejs = new EventJumpStory();
                ejs.MapId = tempId + i;
                ejs.IsFadeOut = false;
                ejs.Description = itemExList[i + 1].Name;
                ((List<EventBase>) itemExList[i].Tag).Add(ejs);
            }

            #region 根据导入剧情添加事件

            mis1.Visibility = Visibility.Collapsed;
            mis2.Visibility = Visibility.Collapsed;
            sp1.Visibility = Visibility.Visible;
            pb1.Value = 0;
            lblProgress.Content = LangClass.GetResourceByKey("DIALOG_WANCHENGJINDU");
            var loadWorker = new BackgroundWorker();
            loadWorker.WorkerReportsProgress = true;
            loadWorker.WorkerSupportsCancellation = true;
            GlobalTempVar.ImportText = true;
            loadWorker.DoWork += loadWorker_DoWork;
            loadWorker.ProgressChanged += loadWorker_ProgressChanged;
            loadWorker.RunWorkerCompleted += loadWorker_RunWorkerCompleted;
            loadWorker.RunWorkerAsync();

            #endregion   // 根据导入剧情添加事件
        }

        /// <summary>
        /// Runs on the UI thread after all stories are placed. It reselects the current node to
        /// rebuild the tree view, marks the project unsaved, clears the records, closes the dialog
        /// and then resets ImportText.
        /// </summary>
        private void loadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var flag = e.Result;
            // 新剧情加在树上后重建剧情树
            TempVar.MainForm.storyControl.SetSelectMapNode(TempVar.MainForm.storyControl.GetSelectedID());
            ProjectClass.SetUnSaveText();
            MakeClass.ClearRecord();
            Close();
            GlobalTempVar.ImportText = false;
            MakeClass_New.ClearRecord();
        }

        private void loadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The bar is increased by each report instead of being set, so its value equals the
            // number of reports; see loadWorker_DoWork for how often they come.
            pb1.Value += e.ProgressPercentage;
            lblProgress.Content = LangClass.GetResourceByKey("DIALOG_WANCHENGJINDU2") + pb1.Value + "%";
        }

        /// <summary>
        /// Places each story in the tree. The worker thread only paces and reports progress; all
        /// tree work runs through Dispatcher.Invoke because it touches MainForm controls. One unit
        /// is reported whenever num reaches Count / 100. With 3 stories the threshold is 0.03, so
        /// every story reports and the bar ends at 3.
        /// </summary>
        private void loadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            if (worker != null && !worker.CancellationPending)
            {
                Thread.Sleep(30);
                double num = 1;
                foreach (ItemEx item in itemExList)
                {
                    if (num >= itemExList.Count/100.0)
                    {
                        worker.ReportProgress(1);
                        num = 1;
                    }
                    Dispatcher.Invoke(delegate
                    {
                        var storyName = item.Name;
                        var blist = (List<EventBase>) item.Tag;
                        if (blist == null || blist.Count == 0) return;
                        var targeMa = TempVar.MainForm.GetSelectedMapNode();
                        // A story is appended to the selected node only when that node is a real
                        // node (Id != 0) with a BaseList, and the story is unnamed or named like
                        // the node. GetOrangeMiniItemList gives the first row the selected node's
                        // name, which is how the first story lands here.
                        if (targeMa != null && targeMa.Id != 0 && (storyName == "" || storyName == targeMa.Text) && targeMa.BaseList != null)
                        {
                            targeMa.BaseList.AddRange(blist);
                            // In easy mode the whole combined list goes through MakerModeEasy
                            // again before the event list view is refreshed.
                            if (!targeMa.IsHard) targeMa.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(targeMa.BaseList);
                            TempVar.MainForm.eventList.ChangeHardList(targeMa.IsHard, targeMa.BaseList);
                        }
                        else
                        {
                            // Otherwise a new top-level node (ParentId 0) is added under the node
                            // from GetAllMapNode. Its Id is the largest existing Id plus 1, and it
                            // takes IsHard from the selected node, or true when nothing is
                            // selected.
                            var mnparent = TempVar.MainForm.GetAllMapNode();
                            var mapList = StoryTreeControl.GetAllMapNodeList();
                            var mn = new MapNode();
                            mn.Id = mapList.Max(t => t.Id) + 1;
                            if (targeMa != null)
                                mn.IsHard = targeMa.IsHard;
                            else
                                mn.IsHard = true;
                            mn.ParentId = 0;
                            // Naming: the story name if there is one, else the fixed label plus
                            // the root's child count + 1; with 4 children the suffix is 5.
                            if (storyName.Length > 0)
                                mn.Text = storyName;
                            else if (mapList != null)
                            {
                                var tnum = Convert.ToInt32(mnparent.ChildNodes.Count) + 1;
                                mn.Text = LangClass.GetResourceByKey("TREE_JVQING") + tnum;
                            }
                            else
                            {
                                mn.Text = LangClass.GetResourceByKey("TREE_JVQING");
                            }
                            if (mn.BaseList == null)
                                mn.BaseList = new List<EventBase>();
                            mn.BaseList.AddRange(blist);
                            mnparent.ChildNodes.Add(mn);
                            if (!mn.IsHard) mn.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(mn.BaseList);
                        }

                        // Clearing the source list does not remove the events from the node, since
                        // AddRange copied the references into BaseList.
                        blist.Clear();
                        // Written on each story, so the worker's Result ends up as the node that
                        // was selected when the last story was placed.
                        e.Result = targeMa;
                    });
                    num++;
                }
            }
        }

        #endregion   // 控件事件

        #region **************************功能类方法**************************

        /// <summary>
        /// Reports a percentage per story through setBar1: with 4 stories the values are 25, 50, 75
        /// and 100, and the call with 100 closes the dialog.
        /// </summary>
        private void makeEventShow()
        {
            var mapcount = 1;
            foreach (var item in itemExList)
            {
                setBar1((int)((mapcount + 0.0)/itemExList.Count*100.0), item);
                mapcount++;
            }
        }

        /// <summary>
        /// Places one story and updates the bar on the UI thread; at 100 or more it marks the
        /// project unsaved, closes the dialog and clears the records. Any exception is swallowed.
        /// </summary>
        private void setBar1(int value, ItemEx item)
        {
            try
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    AddEndEvent(item);
                    pb1.Value = value;
                    lblProgress.Content = LangClass.GetResourceByKey("DIALOG_WANCHENGJINDU2") + value + "%";
                    if (value >= 100)
                    {
                        ProjectClass.SetUnSaveText();
                        Close();
                        MakeClass_New.ClearRecord();
                    }
                }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Variant of the worker body where a new story becomes a child of the selected node
        /// (ParentId = selected Id). It returns without change when nothing is selected, and the
        /// append branch does not check Id != 0.
        /// </summary>
        private void AddEndEvent(ItemEx item)
        {
            var storyName = item.Name;
            var blist = (List<EventBase>) item.Tag;
            if (blist == null || blist.Count == 0) return;
            var targeMa = TempVar.MainForm.GetSelectedMapNode();
            if (targeMa != null && (storyName == "" || storyName == targeMa.Text) && targeMa.BaseList != null)
            {
                targeMa.BaseList.AddRange(blist);

                if (!targeMa.IsHard) targeMa.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(targeMa.BaseList);
                    TempVar.MainForm.eventList.ChangeHardList(targeMa.IsHard, targeMa.BaseList);
            }
            else
            {
                var mnparent = TempVar.MainForm.GetSelectedMapNode();
                // mnparent comes from the same call as targeMa, so past this return the selected
                // node is known to be non-null.
                if (mnparent == null) return;
                var mapList = StoryTreeControl.GetAllMapNodeList();
                var mn = new MapNode();
                mn.Id = mapList.Max(t => t.Id) + 1;
                mn.IsHard = true;
                mn.ParentId = mnparent.Id;
                if (targeMa != null)
                {
                    // The new child is named with the fixed label plus the selected node's child
                    // count + 1.
                    var num = Convert.ToInt32(targeMa.ChildNodes.Count) + 1;
                    mn.Text = LangClass.GetResourceByKey("TREE_JVQING") + num;
                }
                else
                {
                    mn.Text = LangClass.GetResourceByKey("TREE_JVQING");
                }
                if (mn.BaseList == null)
                    mn.BaseList = new List<EventBase>();
                mn.BaseList.AddRange(blist);
                mnparent.ChildNodes.Add(mn);
                // Afterwards it is the selected node's list, not the new child's, that is
                // converted for easy mode and shown.
                if (!targeMa.IsHard) targeMa.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(targeMa.BaseList);
                TempVar.MainForm.eventList.ChangeHardList(targeMa.IsHard, targeMa.BaseList);
            }

            blist.Clear();
        }

        private void ShowTextPanel()
        {
            // btnSave and mis1 take the window's own Visibility value, which is Visible while the
            // dialog is on screen.
            btnSave.Visibility = Visibility;
            mis2.Visibility = Visibility.Collapsed;
            if (mis2.InputMesage)
            {
                // mis1 needs the column count so that formatShowText can lay out text at the
                // analysed width.
                mis1.cols = cols;
                mis1.Visibility = Visibility;
            }
            else
            {
                mis_bubble.Visibility = Visibility.Visible;
            }
        }

        #region 文本分割，适应小窗口

        /// <summary>
        /// Splits the pasted text into message-sized chunks in endDataList. Each trimmed, non-blank
        /// line is either formatted as is or, when longer than cols*rows, cut at punctuation by
        /// GetTextEventBySymbol. With rows of 5 or more, short chunks are then merged into one
        /// message as long as the counted rows still fit.
        /// </summary>
        private void GetShowTexts(string text)
        {
            // Matches the shortest 【…】 span whose inner characters are non-whitespace; such chunks
            // are treated as speaker-name lines.
            if (mis2.chb1.IsChecked == true) regexStr = @"\【[\Ss]+?\】";
            endDataList = new List<string>();
            var strs = text.Split('\n');
            foreach (var str in strs)
            {
                // Splitting on '\n' leaves '\r' at the end of each line, and Trim removes it along
                // with other surrounding whitespace.
                var line = str.Trim();
                if (line.Length == 0) continue; // 空内容直接跳出
                // 判断文本长度是否大于规格设置
                if (GetTextLength(line) > cols*rows)
                    endDataList.AddRange(GetTextEventBySymbol(line));
                else
                    endDataList.Add(mis1.formatShowText(line));
            }
            // 达到行数计算还不足规格
            if (rows >= 5)
            {
                var dataList = new List<string>();
                var pretext = "";
                for (var i = 0; i < endDataList.Count; i++)
                {
                    // With no pattern set, the match is always empty, so no chunk is treated as a
                    // name line. A name line flushes the pending merge and stays on its own.
                    if (Regex.Match(endDataList[i], regexStr).ToString() != "")
                    {
                        if (pretext != "")
                            dataList.Add(pretext);
                        dataList.Add(endDataList[i]);
                        pretext = "";
                        continue;
                    }
                    var allStr = pretext + endDataList[i];
                    // Rows are counted as 1 plus one per removed "\r\n\r\n" plus one per remaining
                    // "\r\n". The three-CRLF separator in "a\r\n\r\n\r\nb" gives "a\r\nb" with 2
                    // rows, then "ab" with 3 rows.
                    var rowsint = 1;
                    while (allStr.IndexOf("\r\n\r\n") != -1)
                    {
                        allStr = allStr.Remove(allStr.IndexOf("\r\n\r\n"), 4);
                        rowsint++;
                    }
                    while (allStr.IndexOf("\r\n") != -1)
                    {
                        allStr = allStr.Remove(allStr.IndexOf("\r\n"), 2);
                        rowsint++;
                    }
                    // On overflow the pending text is emitted without its separator, and the
                    // current chunk starts a new pending text.
                    if (rowsint > rows)
                    {
                        // Every append ends with the separator, so the last occurrence is the
                        // trailing one being removed.
                        if (pretext.LastIndexOf("\r\n\r\n\r\n") != -1)
                            dataList.Add(pretext.Remove(pretext.LastIndexOf("\r\n\r\n\r\n"), 6));
                        else
                            dataList.Add(pretext);

                        pretext = endDataList[i] + "\r\n\r\n\r\n";
                    }
                    else
                        pretext += endDataList[i] + "\r\n\r\n\r\n";
                }
                // Flushes the final merged message, trimmed the same way.
                if (pretext != "")
                {
                    if (pretext.LastIndexOf("\r\n\r\n\r\n") != -1)
                        dataList.Add(pretext.Remove(pretext.LastIndexOf("\r\n\r\n\r\n"), 6));
                    else
                        dataList.Add(pretext);
                }
                endDataList = dataList;
            }
        }

        /// <summary>
        /// 获取文本长度，英文/2
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public int GetTextLength(string text)
        {
            var chineseCount = 0;
            var englishCount = 0;
            while (text.Length > 0)
            {
                var letter = text.Substring(0, 1);
                var byte_len = System.Text.Encoding.Default.GetBytes(letter);
                if (byte_len != null)
                {
                    if (byte_len.Length > 1)
                        chineseCount++;
                    else
                        englishCount++;
                }
                text = text.Remove(0, 1);
            }
            return chineseCount + englishCount/2;
        }

        /// <summary>
        /// Rebuilds an over-long line from the cols-sized pieces of GetSymbolText. When adding the
        /// next piece would exceed cols*rows, the accumulated text is cut after the last suitable
        /// punctuation and the remainder carries over. With no such punctuation the whole
        /// accumulated text becomes one message.
        /// </summary>
        private List<string> GetTextEventBySymbol(string text)
        {
            var reList = new List<string>();
            var strList = GetSymbolText(text);
            var pretext = ""; // 临时文本
            for (var i = 0; i < strList.Count; i++)
            {
                strList[i] = strList[i].Trim();
                if (strList[i] == "") continue;
                if (GetTextLength(pretext) + GetTextLength(strList[i]) > cols*rows) // 如果超过规格，则寻找标点符号截断
                {
                    var preOverStr = "";
                    if (SymbolClass.SymbolOverList.IndexOf(preOverStr) == -1)
                    {
                        // The backwards scan accepts an end symbol directly preceded by an over
                        // symbol, or an over symbol on its own, whichever comes first from the
                        // end.
                        var strlength = 0;
                        for (int z = pretext.Length - 1; z >= 0; z--)
                            if (char.IsPunctuation(pretext, z))
                            {
                                if (SymbolClass.SymbolEndList.IndexOf(pretext.Substring(z, 1)) != -1 && z > 0 &&
                                    SymbolClass.SymbolOverList.IndexOf(pretext.Substring(z - 1, 1)) != -1)
                                {
                                    strlength = z;
                                    break;
                                }
                                if (SymbolClass.SymbolOverList.IndexOf(pretext.Substring(z, 1)) != -1)
                                {
                                    strlength = z;
                                    break;
                                }
                            }
                        // A break found at index 0 counts as not found, because strlength stays 0.
                        if (strlength > 0)
                        {
                            // If the break sits at index 5, the first six characters become one
                            // message and the rest is prepended to the current piece.
                            reList.Add(mis1.formatShowText(pretext.Substring(0, strlength + 1)));
                            pretext = pretext.Substring(strlength + 1) + strList[i];
                            continue;
                        }
                    }
                    // 如果没有找到合适的标点符号，强制结束
                    reList.Add(mis1.formatShowText(pretext));
                    pretext = strList[i];
                }
                else // 如果没有超过规格，向后叠加文本
                {
                    pretext += strList[i];
                }
            }
            if (pretext.Length > 0)
                reList.Add(mis1.formatShowText(pretext));
            return reList;
        }

        /// <summary>
        /// noSymbol starts false and the loop keeps every character, so the text is cut into pieces
        /// of cols characters with a shorter last piece. With cols = 4, "abcdefghij" gives "abcd",
        /// "efgh", "ij", and empty text gives an empty list.
        /// </summary>
        private List<string> GetSymbolText(string text)
        {
            string tempstr = null;
            var noSymbol = false;
            var strList = new List<string>();
            for (var i = 0; i < text.Length; i++)
            {
                if (noSymbol) //如果处于非符号状态
                {
                    tempstr = null;
                }
                else
                {
                    if (tempstr != null)
                    {
                        if (tempstr.Length >= cols)
                        {
                            strList.Add(tempstr);
                            tempstr = null;
                        }
                        // null + string yields the string, so a flushed piece restarts with just
                        // the current character.
                        tempstr += text.Substring(i, 1);
                    }
                    else
                    {
                        tempstr += text.Substring(i, 1);
                    }
                }
            }
            if (tempstr != null)
                strList.Add(tempstr);
            return strList;
        }

        #endregion   // 文本分割，适应小窗口    
        /// <summary>
        /// In message mode it binds the rows to mis1 and rebuilds the name list; both size branches
        /// do the same work. In bubble mode, used for loaded files, it wraps the rows in an
        /// ObservableCollection, gives each one the project PersonList, and switches btnOpen to
        /// person settings. A null list changes nothing in bubble mode.
        /// </summary>
        public void DataBind(List<OrangeMiniItem> list)
        {
            if (mis2.InputMesage)
            {
                allName = new List<string>();
                mis1.dgTextIn.ClearValue(ContentProperty);
                miniList = list;
                if (list.Count < 50)
                {
                    mis1.dgTextIn.ItemsSource = list;
                    foreach (var item in list)
                        if (item.Name != "" && allName.IndexOf(item.Name) == -1)
                            allName.Add(item.Name);
                    mis1.GetTotolShow();
                    BindAllName();
                }
                else
                {
                    mis1.dgTextIn.ItemsSource = list;
                    foreach (var item in list)
                        if (item.Name != "" && allName.IndexOf(item.Name) == -1)
                            allName.Add(item.Name);
                    mis1.GetTotolShow();
                    BindAllName();
                }
                mis1.GetTotolShow();
            }
            else
            {
                var newlist3 = new ObservableCollection<OrangeMiniItem>();

                if (list != null)
                {
                    foreach (var item in list)
                    {
                        item.Personlist = GlobalTempVar.Pdata.System.PersonList;

                        newlist3.Add(item);
                    }
                    btnOpen.Content = "人物设置";
                    Analysebubble = true;
                    btnOpen.Visibility = Visibility.Visible;
                    mis_bubble.Listsource = newlist3;
                    mis_bubble.GetTotolShow();
                }
            }
        }

        /// <summary>
        /// Waits until ResourcesLock is clear, then holds the monitor on this and calls setBar
        /// every count items and once more with the total. With count 100 and 250 items that is
        /// setBar(100), setBar(200), setBar(250). The lock flag is released before the thread is
        /// aborted.
        /// </summary>
        private void loadDataThread()
        {
            do
            {
                Thread.Sleep(10);
            } while (ResourcesLock);
            Monitor.Enter(this);
            ResourcesLock = true;
            for (var i = 0; i < miniList.Count; i++)
            {
                if (i == 0)
                    continue;
                if (i%count == 0)
                    setBar(i);
            }
            setBar(miniList.Count);

            ResourcesLock = false;
            Monitor.Exit(this);
            eThread.Abort();
        }

        /// <summary>
        /// Sets the bar to value / total and scans the last count items for new names. On the final
        /// call for 250 items with count 100, count becomes 50, so only items 200–249 are scanned.
        /// </summary>
        private void setBar(int value)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                pb1.Value = (int) ((value + 0.0)/miniList.Count*100.0);
                lblProgress.Content = LangClass.GetResourceByKey("DIALOG_SHENGCHENGJINDU2") + pb1.Value + "%";
                if (value == miniList.Count && value%count != 0)
                    count = value%count;
                for (var i = value - count; i < value; i++) //处理列表，加入可能不含的人物名
                {
                    if (i < 0 || i >= miniList.Count)
                        continue;
                    var item = miniList[i];
                    if (item.Name != "" && allName.IndexOf(item.Name) == -1)
                        allName.Add(item.Name);
                }
            }));
        }

        // 加载人物名字列表
        public void BindAllName()
        {
            var names = new List<ItemEx>();
            for (var i = 0; i < allName.Count; i++)
                names.Add(new ItemEx(allName[i], i));
            if (mis2.InputMesage)
            {
                mis1.nameList.Clear();
                mis1.nameList.AddRange(names);
                mis1.BindName();
            }
            else
            {
                mis_bubble.nameList.Clear();
                mis_bubble.nameList.AddRange(names);
                mis_bubble.BindName();
            }
        }

        /// <summary>
        /// Turns endDataList into numbered rows and assigns story names. With a pattern set, a
        /// chunk that is exactly a bracketed name becomes the pending speaker for the next chunk.
        /// Two name chunks in a row emit an empty-text row for the first one.
        /// ["【A】","hi","【B】","【C】","yo"] gives (hi, A), ("", B), (yo, C).
        /// </summary>
        public List<OrangeMiniItem> GetOrangeMiniItemList()
        {
            var items = new List<OrangeMiniItem>();
            if (regexStr != "")
            {
                var tempjuese = "";
                for (var i = 0; i < endDataList.Count; i++)
                {
                    var juese = Regex.Match(endDataList[i], regexStr).ToString();
                    if (juese != "" && juese.Length == endDataList[i].Length)
                    {
                        if (tempjuese != "")
                            items.Add(new OrangeMiniItem("", items.Count + 1, "", "", "", tempjuese, false, "", ""));
                        // Strips the first and last characters, the brackets: "【A】" becomes "A".
                        tempjuese = juese.Remove(juese.Length - 1, 1).Remove(0, 1);
                        continue;
                    }
                    items.Add(new OrangeMiniItem("", items.Count + 1, "", "", endDataList[i], tempjuese, false, "", ""));
                    tempjuese = "";
                }
                if (tempjuese != "")
                    items.Add(new OrangeMiniItem("", items.Count + 1, "", "", "", tempjuese, false, "", ""));
            }
            else
                for (var i = 0; i < endDataList.Count; i++)
                {
                    items.Add(new OrangeMiniItem("", i + 1, "", "", endDataList[i], "", false, "", ""));
                }
            // 根据情况添加剧情
            baseStoryCount = TempVar.MainForm.storyControl.GetAllMapCount();
            var targeMa = TempVar.MainForm.storyControl.GetSelectedMapNode();
            var addFirstMap = false;
            if (targeMa != null && targeMa.Id != 0)
            {
                if (items.Count > 0)
                    items[0].StroyName = targeMa.Text;
                baseStoryCount--;
                addFirstMap = true;
            }
            for (var i = addFirstMap ? 1 : 0; i < items.Count; i++)
            {
                if (i%clipStory == 0)
                    items[i].StroyName = "剧情" + (i/clipStory + 1 + baseStoryCount);
            }

            return items;
        }

        /// <summary>
        /// Parses bubble text into rows. A line with 【 and a later 】 is a speaker line, and its
        /// following line becomes the message. Every other line becomes a system row with an empty
        /// name. The system role is ensured in the project PersonList first. Empty input or any
        /// exception returns null.
        /// </summary>
        private ObservableCollection<OrangeMiniItem> GetMiniBubbleIitemlist()
        {
            try
            {
                var mbitemlist = new ObservableCollection<OrangeMiniItem>();
                if (mis2.tbText.Text.Length <= 0) return null;
                // 创建文本数据

                var endtxt = mis2.tbText.Text.Split('\n');
                for (var i = 0; i < endtxt.Length; i++)
                {
                    var name = "";
                    var personname = "";
                    var portraitPos = 2;
                    // A name line has "】" after its "【"; a "】" that only comes before it leaves a
                    // plain line, whose Substring would otherwise fail.
                    if (endtxt[i].Contains("【") && endtxt[i].IndexOf("】", endtxt[i].IndexOf("【")) != -1)
                    {
                        name = endtxt[i];
                        // The name is the text between the first 【 and the next 】; text after the
                        // bracket on the same line is dropped. "【Ann】hi" gives "Ann".
                        name = name.Substring(name.IndexOf("【") + 1, name.IndexOf("】", name.IndexOf("【")) - name.IndexOf("【") - 1);

                        // The role falls back to the typed name when no project person has exactly
                        // that name.
                        foreach (var p in GlobalTempVar.Pdata.System.PersonList)
                        {
                            if (name == p.Name)
                            {
                                personname = p.Name;
                                break;
                            }
                        }

                        if (i + 1 <= endtxt.Length - 1)
                        {
                            // Two speaker lines in a row give the first speaker an empty message
                            // and do not consume the next line, so it is parsed as a speaker line
                            // in turn.
                            if (endtxt[i + 1].Contains("【") && endtxt[i + 1].IndexOf("】", endtxt[i + 1].IndexOf("【")) != -1)
                            {
                                mbitemlist.Add(new OrangeMiniItem("", mbitemlist.Count + 1, 3, 0, "", name,
                                    personname.Length > 0 ? personname : name, ""));
                                i = i + 0;
                            }
                            else
                            {
                                // The next line is consumed as the message with its '\r' removed,
                                // and i skips past it.
                                mbitemlist.Add(new OrangeMiniItem("", mbitemlist.Count + 1, 3, 0, "", name,
                                    personname.Length > 0 ? personname : name,
                                    endtxt[i + 1].Replace("\r", "")));
                                //去掉回车符
                                i = i + 1;
                            }
                        }
                        else
                        {
                            mbitemlist.Add(new OrangeMiniItem("", mbitemlist.Count + 1, 3, 0, "", name,
                                personname.Length > 0 ? personname : name, ""));
                            i = i + 0;
                        }
                    }
                    else
                    {
                        //系统消息
                        if (endtxt[i] != null)
                        {
                            var person = new PersonSetting();
                            // An id of 0 or below means no system role exists yet; a new id is
                            // taken and a centred system person is added to the project.
                            if (GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID <= 0)
                            {
                                GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID =
                                    GlobalTempVar.NewBubbleRoleId();
                                person.Id = GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID;

                                person.Id = GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID;
                                person.Name = "系统消息";
                                person.BubblePath = "中气泡框.png";
                                person.FacePath = "";
                                person.Location = PersonLocation.Center;
                                person.FaceW = 64;
                                person.FaceH = 64;
                                person.SendEffect = -1; //人物气泡发送特效：-1无，0向左移入，1向右移入
                                person.EffectMPath = "";
                                person.CustomUINumber = "";
                                person.NameAndFaceSpac = 10;
                                person.EdgeAndnameSpac = 5;
                                person.EdgeAndFaceSpac = 5;
                                person.LineSpace = 10;
                                person.NamefontSize = 18;
                                person.VoiceHeight = 50;
                                person.BuEdgeUp = 4;
                                person.BuEdgeDown = 4;
                                person.BuEdgeLeft = 4;
                                person.BuEdgeRight = 4;
                                person.BuSpacUp = 10; /*设置气泡状态下上下左右间距和图片与名字间距*/
                                person.BuSpacDown = 10;
                                person.BuSpacLeft = 10;
                                person.BuSpacRight = 10;
                                person.DialogSpac = 20; /*设置人物大立绘对话框下边缘距离*/
                                person.NameAndFaceSpac = 10; /*设置人物大立绘时左右图片与名字间距*/
                                person.EdgeAndFaceSpac = 5; /*设置人物大立绘时上边框与第一行内容间距，及上边距与头像的距离*/
                                person.EdgeAndnameSpac = 5; /*设置人物大立绘时上边框与第一行内容间距，左右边间距与文字的距离*/
                                person.Font = "微软雅黑";
                                person.FontSize = 18;
                                person.NamefontSize = 18;
                                GlobalTempVar.Pdata.System.PersonList.Add(person);
                            }
                            var defaultperson =
                                GlobalTempVar.Pdata.System.PersonList.ToList()
                                    .Where(
                                        t =>
                                            t.Id ==
                                            GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID)
                                    .FirstOrDefault();
                            // Covers an id that is set while no person with that id is in the
                            // list; the same system person is rebuilt under the existing id.
                            if (defaultperson == null)
                            {
                                defaultperson = new PersonSetting();
                                defaultperson.Id = GlobalTempVar.Pdata.UserRm.BubbleSytemRoleID;
                                defaultperson.Name = "系统消息";
                                defaultperson.BubblePath = "中气泡框.png";
                                defaultperson.FacePath = "";
                                defaultperson.Location = PersonLocation.Center;
                                defaultperson.FaceW = 64;
                                defaultperson.FaceH = 64;
                                defaultperson.SendEffect = -1; //人物气泡发送特效：-1无，0向左移入，1向右移入
                                defaultperson.EffectMPath = "";
                                defaultperson.CustomUINumber = "";
                                defaultperson.NameAndFaceSpac = 10;
                                defaultperson.EdgeAndnameSpac = 5;
                                defaultperson.EdgeAndFaceSpac = 5;
                                defaultperson.LineSpace = 10;
                                defaultperson.NamefontSize = 18;
                                defaultperson.VoiceHeight = 50;
                                defaultperson.BuEdgeUp = 4;
                                defaultperson.BuEdgeDown = 4;
                                defaultperson.BuEdgeLeft = 4;
                                defaultperson.BuEdgeRight = 4;
                                defaultperson.BuSpacUp = 10; /*设置气泡状态下上下左右间距和图片与名字间距*/
                                defaultperson.BuSpacDown = 10;
                                defaultperson.BuSpacLeft = 10;
                                defaultperson.BuSpacRight = 10;
                                defaultperson.DialogSpac = 20; /*设置人物大立绘对话框下边缘距离*/
                                defaultperson.NameAndFaceSpac = 10; /*设置人物大立绘时左右图片与名字间距*/
                                defaultperson.EdgeAndFaceSpac = 5; /*设置人物大立绘时上边框与第一行内容间距，及上边距与头像的距离*/
                                defaultperson.EdgeAndnameSpac = 5; /*设置人物大立绘时上边框与第一行内容间距，左右边间距与文字的距离*/
                                defaultperson.Font = "微软雅黑";
                                defaultperson.FontSize = 18;
                                defaultperson.NamefontSize = 18;
                                GlobalTempVar.Pdata.System.PersonList.Add(defaultperson);
                            }

                            personname = "系统消息";
                            // The name stays empty, which is what makes MakerEndDataforBubble
                            // treat the row as a system line.
                            mbitemlist.Add(new OrangeMiniItem("", mbitemlist.Count + 1, 3, portraitPos, "", name,
                                personname, endtxt[i].Replace("\r", "")));
                        }
                    }
                }

                // Story names are assigned exactly as in GetOrangeMiniItemList.
                baseStoryCount = TempVar.MainForm.storyControl.GetAllMapCount();
                var targeMa = TempVar.MainForm.storyControl.GetSelectedMapNode();
                var addFirstMap = false;
                if (targeMa != null && targeMa.Id != 0)
                {
                    if (mbitemlist.Count > 0)
                        mbitemlist[0].StroyName = targeMa.Text;
                    baseStoryCount--;
                    addFirstMap = true;
                }
                for (var i = addFirstMap ? 1 : 0; i < mbitemlist.Count; i++)
                {
                    if (i%clipStory == 0)
                        mbitemlist[i].StroyName = "剧情" + (i/clipStory + 1 + baseStoryCount);
                }
                return mbitemlist;
            }

            catch
            {
                return null;
            }
        }

        #endregion   // 功能类方法

        /// <summary>
        /// After bubble analysis it edits the project persons. Otherwise it loads a saved .orgtext
        /// file into the current mode.
        /// </summary>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (Analysebubble)
            {
                try
                {
                    if (GlobalTempVar.Pdata.System.PersonList != null)
                    {
                        // If PersonList is null, rolelist keeps its previous value, initially an
                        // empty list.
                        rolelist = GlobalTempVar.Pdata.System.PersonList;
                    }

                    // The snapshot is taken before the dialog opens, so cancelling restores the
                    // persons as they were here; accepting adopts the dialog's list.
                    var backlist =
                        ((List<PersonSetting>) ProjectClass.DeepCopy(rolelist));
                    //打开人物设置窗口
                    var wind =
                        new SendAirBubbleSetPerson(
                            (List<PersonSetting>)
                                ProjectClass.DeepCopy(GlobalTempVar.Pdata.System.PersonList),
                            0);

                    wind.ShowDialog();

                    if (wind.IsOK)
                    {
                        GlobalTempVar.Pdata.System.PersonList = wind.Rolelist;
                    }
                    else
                    {
                        GlobalTempVar.Pdata.System.PersonList = backlist;
                    }

                    // The resulting list is copied into BubbleImportPersonList, and each row gets
                    // it as its choice list.
                    GlobalTempVar.Pdata.UserRm.BubbleImportPersonList =
                        GlobalTempVar.Pdata.System.PersonList.ToList();
                    //把窗体赋值给界面人物

                    foreach (var item in mis_bubble.Listsource)
                    {
                        item.Personlist = GlobalTempVar.Pdata.UserRm.BubbleImportPersonList;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                var fdlog = new Forms.OpenFileDialog();
                fdlog.Filter = "(*.orgtext)|*.orgtext";

                // 确定导入文件
                if (fdlog.ShowDialog() == Forms.DialogResult.OK) // 避免跳出提示框后解析
                {
                    try
                    {
                        // Type resolution during deserialization goes through the ImportFileBinder
                        // from MessageAllInput_New. Anything that is not an OrangeMiniClass leaves
                        // the dialog unchanged.
                        var stream = new FileStream(fdlog.FileName, FileMode.Open);
                        var formatter = new BinaryFormatter();
                        formatter.Binder = new MessageAllInput_New.ImportFileBinder();

                        var itemList = formatter.Deserialize(stream) as OrangeMiniClass;
                        if (itemList != null)
                        {
                            // The file's size replaces the current one, so later saves write back
                            // the loaded values.
                            cols = itemList.Cols;
                            rows = itemList.Rows;
                            DataBind(itemList.DataList);
                            // A loaded file counts as analysed: the next Analyse click converts
                            // the rows directly.
                            if (!inputFinish)
                            {
                                inputFinish = true;
                                btnAnalyse.Content = LangClass.GetResourceByKey("COMMON_WANCHENG");
                            }
                            ShowTextPanel();
                            btnAnalyse.IsEnabled = true;
                        }
                        stream.Flush();
                        stream.Dispose();
                    }
                    catch
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                            LangClass.GetResourceByKey("COMMON_TISHI"),
                            LangClass.GetResourceByKey("DIALOG_DAKAISHIBAI"), 1, 3, false, "", "", "");
                    }
                }
            }
        }

        /// <summary>
        /// Saves the shown rows with the current rows and cols as an OrangeMiniClass. The file is
        /// created or overwritten, and any failure shows the save-failed message.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var fdlog = new Forms.SaveFileDialog();
            fdlog.Title = LangClass.GetResourceByKey("TOOL_BAOCUN");
            fdlog.FileName = "橙光剧本";
            fdlog.Filter = "(*.orgtext)|*.orgtext";

            if (fdlog.ShowDialog() == Forms.DialogResult.OK) // 避免跳出提示框后解析
            {
                try
                {
                    var stream = new FileStream(fdlog.FileName, FileMode.Create);
                    var formatter = new BinaryFormatter();
                    OrangeMiniClass messageinputclass = null;
                    if (mis2.InputMesage)
                    {
                        messageinputclass =
                            new OrangeMiniClass((List<OrangeMiniItem>) mis1.dgTextIn.ItemsSource, rows, cols);
                    }
                    else
                    {
                        // Bubble rows are copied into a plain List because OrangeMiniClass takes a
                        // List<OrangeMiniItem>.
                        var OrangeitimList = new List<OrangeMiniItem>();
                        if (mis_bubble.Listsource != null)
                        {
                            foreach (var item in mis_bubble.Listsource)
                            {
                                OrangeitimList.Add(item);
                            }
                            messageinputclass = new OrangeMiniClass(OrangeitimList, rows, cols);
                        }
                    }
                    formatter.Serialize(stream, messageinputclass);
                    stream.Flush();
                    stream.Dispose();
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                        LangClass.GetResourceByKey("COMMON_TISHI"),
                        LangClass.GetResourceByKey("RELEASE_BAOCUNCHENGGONG"), 1, 3, false, "", "", "");
                }
                catch (Exception ex)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                        LangClass.GetResourceByKey("COMMON_TISHI"),
                        LangClass.GetResourceByKey("DIALOG_BAOCUNSHIBAI"), 1, 3, false, "", "", "");
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing imports nothing, but persons already added to the project PersonList during
            // bubble parsing stay there.
            Close();
        }
    }
}

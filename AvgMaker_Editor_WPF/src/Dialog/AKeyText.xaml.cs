/*
 * Reflows the text of every text event in the project's maps so each row fits the talk window.
 * Button_Click copies the checkbox options into fields and starts startWork on a background
 * thread, which walks each map node and passes the kept text events to changeText. changeText
 * rewrites Parameter[2] in place and, on hard maps, may return a copy holding overflow text, which
 * is inserted after the event. Inline codes are lifted out with their plain-text offsets and put
 * back as the text is rebuilt. After the last node reports, addBar refreshes the editor and closes
 * the dialog, and BaseWindow_Closed may open a search for the "★▲" marker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.CommonUI.Message;
using AvgMaker_Editor_WPF.Root;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using RENVALOR;
using BrineLin;
using MELSAREL.User;
using MELSAREL.MessageBox;
using System.Drawing;
using System.Windows.Media.Imaging;
using CydeZa = MELSAREL.AvgMaker.DataStructure.CydeZa;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// AKeyText.xaml 的交互逻辑
    /// </summary>
    public partial class AKeyText : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {

        /// <summary>
        /// Used only through GetTextDrawHeight, to measure how tall a rebuilt text would draw in
        /// the game's message layout; the result is compared with height.
        /// </summary>
        GameMessage message = new GameMessage(GlobalTempVar.Pdata);

        /// <summary>
        /// 是否搜索物网
        /// </summary>
        public bool isSearchS = false;

        List<EventBase> eventList;

        List<int> indexList;

        /// <summary>
        /// Set for each event from the drawn height of its rebuilt text. The split step clears it
        /// once overflow has moved to a new event, so the marker is added only to text that still
        /// does not fit.
        /// </summary>
        private bool isMoreRow = false;
        /// <summary>
        /// These flags are written only in Button_Click, before the worker starts, so the worker
        /// reads fixed values and never touches the checkboxes.
        /// </summary>
        private bool isAddStar = false;
        private bool isDelEnter = false;
        private bool isDelSpace = false;
        private bool isHaveTalk = false;
        private bool isNoTalk = false;
        private bool isReplace = false;
        /// <summary>
        /// Stays true once any event in the run has received the "★▲" marker; addBar reads it to
        /// decide which summary to show.
        /// </summary>
        private bool isSearch = false;

        /// <summary>
        /// When isEnter is set, a break is appended after each character equal to enterStr. Since
        /// the text is compared one character at a time, only a one-character entry can ever match.
        /// </summary>
        private bool isEnter = false;
        private string enterStr = "";
        private bool isSplit = false;
        private bool isAddEnd = false;
        /// <summary>
        /// 多线程处理
        /// </summary>
        private Thread thread = null;

        /// <summary>
        /// The talk window's view size, read once per run; a row breaks when its measured width
        /// exceeds width.
        /// </summary>
        private int width = 0;
        private int height = 0;
        private int d_x = 0;
        /// <summary>
        /// Starting width of each row. It stays 0 unless a face image is drawn beside the text, so
        /// every row reset returns to this offset rather than to zero.
        /// </summary>
        private int face_W = 0;//立绘宽度

        //行数
        private int row = 0;

        private int selectIndex;

        /// <summary>
        /// 字符颜色坐标类
        /// </summary>
        [Serializable]
        public class ColorVarIndex : IComparable
        {
            /// <summary>
            /// index is the number of plain characters (codes removed) that come before the code,
            /// value is the code text itself, and showStr is the text whose width the code takes up
            /// when shown ("" when it takes none).
            /// </summary>
            public int index;
            public string value;
            public string showStr;

            public ColorVarIndex(int i, string c, string s)
            {
                index = i;
                value = c;
                showStr = s;
            }

            /// <summary>
            /// Orders entries by index only; entries with equal offsets compare as 0.
            /// </summary>
            public int CompareTo(object obj)
            {
                int result = 0;
                ColorVarIndex index1 = (ColorVarIndex)obj;
                if (index > index1.index)
                {
                    result = 1;
                }
                else if (index1.index > index)
                {
                    result = -1;
                }
                return result;
            }

        }

        private bool isPart = false;

        /// <summary>
        /// Number of map nodes in the run. Each progress value is a fraction of it, and addBar
        /// treats index == count as the end.
        /// </summary>
        int count = 0;

        CydeZa.MapInfo currentMap;

        public AKeyText()
        {
            InitializeComponent();
        }

        private delegate void Flush(int v, int index);

        /// <summary>
        /// Face image of the event being processed, kept only long enough to read its width.
        /// </summary>
        private System.Windows.Media.ImageSource im;
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// If the user declines the confirmation, the dialog closes with no change. Otherwise the
        /// options are captured and the reflow runs off the UI thread.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_QUEDINGYIJIANPAIBAN"), 1, 2, false, "", "", "").Value)
            {
                Close();
                return;
            }
            isAddStar = chb_Start.IsChecked.Value;

            isDelEnter = chb_Newline.IsChecked.Value;
            isDelSpace = chb_Space.IsChecked.Value;
            isHaveTalk = chb_TalkYes.IsChecked.Value;
            isNoTalk = chb_TalkNo.IsChecked.Value;
            isReplace = chb_Replacen.IsChecked.Value;
            isSplit = chb_TurnTwo.IsChecked.Value;

            isEnter = chb_AutoSpace.IsChecked.Value;
            isAddEnd = chb_AddEndSign.IsChecked.Value;
            enterStr = txb_Char.Text.Trim().ToString();

            // Both limits come from the talk window's view size, so rows are fitted to what the
            // game shows.
            width = GlobalTempVar.Pdata.System.Talk.TalkWin.P_viewW;
            height = GlobalTempVar.Pdata.System.Talk.TalkWin.P_viewH;

            Pro_Progress.Visibility = Visibility.Visible;

            // Both buttons stay disabled for the rest of the run. The dialog closes itself from
            // addBar once the last node has reported.
            btn_Cancel.IsEnabled = btn_Sure.IsEnabled = false;
            thread = new Thread(startWork);
            // A background thread does not keep the process alive if the application exits
            // mid-run.
            thread.IsBackground = true;
            thread.Start();

            Pro_Progress.Visibility = Visibility.Visible;
            lab_ShowProgress.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Processes nodes in list order. Each node's events are changed in place, then one
        /// synchronous progress report is sent to the UI thread.
        /// </summary>
        private void startWork()
        {
            List<MapNode> Node = StoryTreeControl.GetAllMapNodeList();
            count = Node.Count;
            for (int i = 0; i < Node.Count; i++)
            {
                if (Node[i].BaseList != null)
                {
                    MapNode item = Node[i];
                    changeListText(item.BaseList, item, false);
                }

                // Index 5 of 20 nodes, for example, gives getV(5) = 25.
                setBar(getV(i + 1), i + 1, Node);
            }
        }

        /// <summary>
        /// 改变字符串
        /// </summary>
        /// <param name="list">对话地图事件列表</param>
        private void changeListText(List<EventBase> list, MapNode map, bool isShowBar)
        {
            // Skips non-text events and the talk types the user excluded. It measures the face
            // width, reflows the event, and for hard maps inserts any returned overflow event
            // right after the original.
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                EventBase item = list[i];
                if (item.Code == EventID.Text)
                {
                    // Parameter[7] "1" is kept only when chb_TalkYes is checked, "0" only when
                    // chb_TalkNo is checked; other values pass either way.
                    if (!isHaveTalk && item.Parameter[7] == "1")
                    {
                        continue;
                    }
                    if (!isNoTalk && item.Parameter[7] == "0")
                    {
                        continue;
                    }

                    //立绘宽度
                    face_W = 0;
                    // The face image counts only when FaceStyle is 0 and the event names one;
                    // otherwise rows start at width 0.
                    if (GlobalTempVar.Pdata.System.Talk.FaceStyle == 0 && item.Parameter[3] != "")
                    {
                        im = SpeedLoadImage("Face", item.Parameter[3]);
                        if (im != null)
                        {
                            face_W = (int)im.Width;
                        }
                    }

                    EventBase item2 = changeText(item, map.IsHard);
                    index++;
                    if (map.IsHard && item2 != null)
                    {
                        // The inserted copy is visited on the next pass of this loop, so its text
                        // is reflowed in turn and may be split again if it is still too tall.
                        list.Insert(i + 1, item2);
                        if (isShowBar)
                        {
                            // startWork passes false, so the node total behind the progress bar is
                            // never changed here.
                            count++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 快速读取图片(不增加缓冲)
        /// </summary>
        /// <param name="x1">路径类型</param>
        /// <param name="name">文件名</param>
        /// <returns></returns>
        public BitmapImage SpeedLoadImage(string x1, string name)
        {
            // Builds the folder path under the project's Graphics directory and loads the file
            // from it directly. When GetEndFile gives "oaf", null comes back, so the caller keeps
            // face_W at 0.
            string path2 = GlobalTempVar.ProjectPath + "\\Graphics\\" + x1;
            FileClass.BuildDir(path2);
            if (FileClass.GetEndFile(name) == "oaf")
            {
                return null;
            }
            else
            {
                return ImageClass.LoadBitmapSource(path2 + @"\" + name);
            }
        }

        /// <summary>
        /// Rebuilds the text of one event row by row, writes the result back into em.Parameter[2],
        /// and returns a deep copy holding overflow text when a split happens, else null.
        /// </summary>
        private EventBase changeText(EventBase em, bool isHard)
        {
            EventBase result = null;
            string msgnow = em.Parameter[2];
            row = 0;
            if (isDelEnter)
            {
                // Removes the two-character sequence backslash-n, the text's own line break, not a
                // real newline character.
                msgnow = msgnow.Replace("\\n", "");
            }
            if (isDelSpace)
            {
                msgnow = msgnow.Replace(" ", "").Replace("　", "");
            }
            if (isReplace)
            {
                // Each run of "。。" pairs becomes one "……": "。。。。" gives "……", while "。。。" gives
                // "……。".
                msgnow = Regex.Replace(msgnow, @"(。。)+", "……");
            }

            // Code offsets are taken from the text before codes are stripped. The offsets count
            // plain characters only, which is what the loop below rebuilds.
            List<ColorVarIndex> indexList = getColorVarIndexList(msgnow);

            GameMessageString.TextAToNull(ref msgnow);

            // d_x is how far fintxt has moved ahead of the plain text. Each inserted "\n" adds 2, an
            // added comma or full stop 1, and each code put back its own length. It has to start
            // at zero for every event.
            d_x = 0;

            char[] str = msgnow.ToCharArray();
            string fintxt = "";
            // Each row's width starts at the face width, and every break resets to it.
            int nowRowWidth = face_W;
            int total = 0;

            for (int i = 0; i < str.Length; i++)
            {
                string item = str[i].ToString();
                // An existing break is copied as is and starts a new row. The 'n' is skipped so it
                // is not measured as a character.
                if (!isDelEnter && item == "\\" && i < str.Length - 1 && str[i + 1].ToString() == "n")
                {
                    fintxt += "\\n";
                    nowRowWidth = face_W;
                    i++;
                    row++;
                }
                else
                {
                    Font textFont = Font.FromLogFont(new LogFont(GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize));
                    int textWidth = (int)ImageClass.GetTextSize(item, textFont.Name, (int)textFont.Size).Width;
                    nowRowWidth += textWidth;
                    total++;

                    // Closing punctuation that should not start a row. When one of these
                    // overflows, the break moves back so an earlier character travels with it.
                    string twoChars = "[,.，。!！?？\"”'’:：;；…}｝】]";

                    if (nowRowWidth > width)
                    {
                        if (Regex.IsMatch(str[i].ToString(), twoChars) && i - 1 > 0)
                        {
                            // A run of two such characters gets no break here. The next character
                            // decides where the break goes.
                            bool runGoesOn = i + 1 < str.Length && Regex.IsMatch(str[i + 1].ToString(), twoChars);
                            if (!runGoesOn && !Regex.IsMatch(str[i - 1].ToString(), twoChars))
                            {
                                // Example: width 100, every character 20 wide, no face. In
                                // "ABCDE。" the "。" brings the row to 120, so the break goes before
                                // E, giving "ABCD\nE。" and a new row width of 40.
                                int lastRi = fintxt.LastIndexOf(str[i - 1].ToString());
                                fintxt = fintxt.Insert(lastRi, @"\n");
                                // The two characters moved to the new row are counted at the
                                // current character's width.
                                nowRowWidth = face_W + textWidth * 2;
                                d_x += 2;
                                row++;
                            }
                            else if (!runGoesOn && i - 2 > 0 && !Regex.IsMatch(str[i - 2].ToString(), twoChars))
                            {
                                // The previous character is such a mark too, so the break goes in
                                // before the character ahead of it and three move to the new row.
                                int lastRi = fintxt.LastIndexOf(str[i - 2].ToString());
                                fintxt = fintxt.Insert(lastRi, @"\n");
                                nowRowWidth = face_W + (textWidth * 3);
                                d_x += 2;
                                row++;
                            }
                        }
                        else
                        {
                            // Also reached when an overflowing mark is the first or second
                            // character, since there is nothing to pull back.
                            fintxt += @"\n";
                            nowRowWidth = face_W + textWidth;
                            d_x += 2;
                            row++;
                        }
                    }

                    if (isAddEnd)
                    {
                        // Before an opening quote a "，" is added, before a closing one a "。".
                        // Nothing is added when the text just before already ends in punctuation
                        // or in a break.
                        if (item == "“" || item == "”")
                        {
                            if (fintxt.Length > 0)
                            {
                                string vv = fintxt.Substring(fintxt.Length - 1);
                                // If the text ends in 'n', the character before it is tested
                                // instead, so a trailing "\n" break gets no mark.
                                if (vv == "n" && fintxt.Length > 1)
                                {
                                    vv = fintxt.Substring(fintxt.Length - 2, 1);//检查是否为回车
                                    if (vv != "\\" && !Regex.IsMatch(vv, twoChars))
                                    {
                                        fintxt += item == "“" ? "，" : "。";
                                        d_x += 1;
                                        textWidth = (int)ImageClass.GetTextSize("。", GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize).Width;
                                        nowRowWidth += textWidth;
                                    }
                                }
                                else if (!Regex.IsMatch(vv, twoChars))
                                {
                                    fintxt += item == "“" ? "，" : "。";
                                    d_x += 1;
                                    textWidth = (int)ImageClass.GetTextSize("。", GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize).Width;
                                    nowRowWidth += textWidth;
                                }
                            }
                        }
                    }

                    fintxt += item;

                    if (isEnter && enterStr != "" && enterStr == item)
                    {
                        fintxt += @"\n";
                        nowRowWidth = face_W + textWidth;
                        d_x += 2;
                        row++;
                    }

                    // A code is due once the rebuilt text reaches its plain offset plus d_x. The
                    // loop stops at the first match, so each character puts back at most one code.
                    for (int j = 0; j < indexList.Count; j++)
                    {
                        if (indexList[j].index + d_x <= fintxt.Length)
                        {
                            //对这个变量的长度进行判断
                            if (indexList[j].showStr.Length > 0)
                            {
                                textWidth = (int)ImageClass.GetTextSize(indexList[j].showStr, GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize).Width;
                                nowRowWidth += textWidth;
                                total++;
                                if (nowRowWidth > width)
                                {
                                    fintxt += @"\n";
                                    nowRowWidth = face_W + textWidth;
                                    d_x += 2;
                                    row++;
                                }
                            }

                            // When the code's spot is the very end it is appended; otherwise it is
                            // inserted at that position, ahead of the characters added since.
                            if (indexList[j].index + d_x == fintxt.Length)
                            {
                                fintxt += indexList[j].value;
                            }
                            else
                            {
                                fintxt = fintxt.Insert(indexList[j].index + d_x, indexList[j].value);
                            }

                            d_x += indexList[j].value.Length;

                            // Removing the entry keeps later characters from inserting the same
                            // code again.
                            indexList.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            // Codes that no character followed (at the end of the text, or in a text of codes
            // alone) are put back after the last character, in their order.
            foreach (ColorVarIndex code in indexList)
            {
                fintxt += code.value;
            }

            // Height is checked only after all codes are back, since codes can change how the text
            // draws.
            int h = message.GetTextDrawHeight(fintxt);
            isMoreRow = h > height;
            if (isSplit && isHard && isMoreRow)
            {
                // If any sentence-ending mark appears before the last character, the split looks
                // only for those; otherwise it falls back to commas.
                string rex = fintxt.Length > 0 ? (Regex.IsMatch(fintxt.Substring(0, fintxt.Length - 1), "[。!！?？…;；\"”'’}｝】]") ? "[。!！?？…;；\"”'’}｝】]" : "[,，]") : "[,，]";
                // Scanning starts from the second-to-last character and goes backward, so the
                // first prefix that fits is the longest one.
                for (int i = fintxt.Length - 2; i >= 0; i--)
                {
                    if (Regex.IsMatch(fintxt.Substring(i, 1), rex))
                    {
                        string ast = fintxt.Substring(0, i + 1);

                        int txtDrawHei = message.GetTextDrawHeight(ast);

                        if (txtDrawHei <= height)
                        {
                            //不检查是否出界，直接生成新事件
                            string last = fintxt.Substring(i + 1);
                            // A split is skipped when only one character or a lone break would
                            // move to the new event, and the scan goes further back.
                            if (last.Length != 1 && last != @"\n")
                            {
                                //复制出新事件
                                fintxt = ast;
                                // The copy is taken before em gets its new text. Only its
                                // Parameter[2] is replaced with the remainder, so all other
                                // settings are carried over.
                                result = ProjectClass.DeepCopy(em) as EventBase;
                                if (result != null)
                                    result.Parameter[2] = last;

                                isMoreRow = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (fintxt != "")
            {
                string lastR = fintxt.Substring(fintxt.Length - 1);
                // "]" serves as a flag for a trailing break. Since codes also end in "]", text
                // ending in a code gets no added full stop either.
                if (fintxt.Length >= 2 && fintxt.Substring(fintxt.Length - 2) == @"\n")
                    lastR = "]";
                //减去不可使用的尾线，自动添尾句号
                string rex = @"[.。!！?？…""”'’;；~，,}｝】:：]";
                // Example: "Hello" becomes "Hello。", while "Hello!" and "Hi\n" are left as they
                // are.
                if (lastR != "]" && !Regex.IsMatch(lastR, rex))
                {
                    fintxt += "。";
                }
            }

            //最后检测长度是否超过文本框，如果是，则并加标记，并搜索
            if (isAddStar && isMoreRow)
            {
                // The marker is what the follow-up search in BaseWindow_Closed looks for.
                fintxt += "★▲";
                isSearch = true;
            }

            // The event in the map's list is changed in place; the caller decides whether to
            // insert the returned copy.
            em.Parameter[2] = fintxt;
            return result;
        }

        /// <summary>
        /// Called from the worker thread. Invoke blocks until addBar has run on the UI thread, so
        /// progress updates stay in step with the worker.
        /// </summary>
        public void setBar(int value, int index, List<MapNode> nod)
        {
            this.Dispatcher.Invoke(() =>
            {
                addBar(value, index, nod);
            }
                );
        }

        /// <summary>
        /// Runs on the UI thread. It moves the bar, and on the last node it marks the project
        /// unsaved, reports the outcome, rebinds the map tree and reloads the selected map's
        /// events.
        /// </summary>
        public void addBar(int value, int index, List<MapNode> NodeList)
        {
            Pro_Progress.Value = value;
            // Completion is detected when index equals count. Every node reports, with or without
            // an event list, so the wrap-up runs after the last one.
            if (index == count)
            {
                if (currentMap != null && currentMap.IsHard)
                {
                    MapNode stMap = TempVar.MainForm.storyControl.GetSelectedMapNode();
                    TempVar.MainForm.eventList.listHard.InitData(stMap.BaseList);
                }

                // The text was changed outside the editor's normal paths, so the project is
                // flagged as having unsaved work.
                ProjectClass.SetUnSaveText();
                if (isSearch)
                {
                    // Only a yes sets isSearchS, which BaseWindow_Closed reads after Close.
                    if (MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_YOUHUAWANCHENGMOWEIJIABIAOSHI") + "\n" + LangClass.GetResourceByKey("DIALOG_ISQIANWANGCHAZHAO"), 1, 2, false, "", "", "").Value)
                    {
                        isSearchS = true;
                    }
                }
                else
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_YOUHUAWANCHENG"), 1, 2, false, "", "", "");
                }
                this.Dispatcher.Invoke(() =>
                {
                    // Replaces the first root entry and resets ItemsSource, so the tree binds to
                    // the changed nodes.
                    GlobalTempVar.mainMapList[0] = NodeList[0];
                    TempVar.MainForm.storyControl.stMap.ItemsSource = GlobalTempVar.mainMapList;

                }
                );

                // The event list of the currently selected map is reloaded in the map's own mode,
                // so the editor shows the text after reflow.
                int id = TempVar.MainForm.storyControl.GetSelectedID();

                // The selected map's list is loaded through the view that matches its mode.
                foreach (MapNode item in NodeList)
                {
                    if (item.Id == id)
                    {
                        if (item.IsHard)
                            TempVar.MainForm.eventList.listHard.InitData(item.BaseList);
                        else
                            TempVar.MainForm.eventList.listEasy.InitData(item.BaseList);
                    }
                }

                // Closing raises BaseWindow_Closed, which opens the marker search if the user
                // asked for it.
                Close();
            }
        }


        private int getV(int WorkIndex)
        {
            // The float cast avoids integer division: 3 of 12 nodes gives 0.25 × 100 = 25, where
            // integer division would give 0.
            return (int)((float)WorkIndex / count * 100);
        }

        /// <summary>
        /// 获取所有标记坐标
        /// </summary>
        /// <param name="finText"></param>
        /// <returns></returns>
        private List<ColorVarIndex> getColorVarIndexList(string finText)
        {
            // Splits the text in stages, first on colour codes, then on escape marks, then on wait
            // and speed codes, then on variable and string codes. Each code goes to indexes and
            // each plain piece to wv.
            List<ColorVarIndex> result = new List<ColorVarIndex>();
            List<string> wv = new List<string>();//被替换变量
            List<ItemEx> indexes = new List<ItemEx>();//变更变量

            // The pattern has a capturing group, so Regex.Split keeps the matched code in the
            // result between the plain pieces, and each code is preceded by one plain piece, which
            // may be empty.
            string[] arr = Regex.Split(finText, @"(\\[Cc]\[[0-9]+,[0-9]+,[0-9]+\])+");
            foreach (string item in arr)
            {
                if (Regex.IsMatch(item, @"(\\[Cc]\[[0-9]+,[0-9]+,[0-9]+\])+"))
                {
                    indexes.Add(new ItemEx(item, ""));
                    continue;
                }
                string[] arr2 = Regex.Split(item, @"(\\[\|\.\>\=])+");
                foreach (string item1 in arr2)
                {
                    if (Regex.IsMatch(item1, @"(\\[\|\.\>\=])+"))
                    {
                        indexes.Add(new ItemEx(item1, ""));
                        continue;
                    }
                    string[] arr1 = Regex.Split(item1, @"(\\[WwSs]\[[0-9]+])+");
                    foreach (string item2 in arr1)
                    {
                        if (Regex.IsMatch(item2, @"(\\[WwSs]\[[0-9]+])+"))
                        {
                            indexes.Add(new ItemEx(item2, ""));
                            continue;
                        }
                        string[] arr3 = Regex.Split(item2, @"(\\[VvXxTt]\[[0-9]+])+");
                        foreach (string item3 in arr3)
                        {
                            // Variable codes are tagged "0" and string codes a resource text;
                            // these tags become showStr, the width each code takes when drawn.
                            if (Regex.IsMatch(item3, @"(\\[VvXx]\[[0-9]+])+"))
                            {
                                indexes.Add(new ItemEx(item3, "0"));
                                continue;
                            }
                            if (Regex.IsMatch(item3, @"(\\[Tt]\[[0-9]+])+"))
                            {
                                indexes.Add(new ItemEx(item3, LangClass.GetResourceByKey("MELSAREL_AvgMaker_EventEdit_BottonTextDifWindow_ZIFUCHUANNEIRONG")));
                                continue;
                            }
                            wv.Add(item3);
                        }
                    }
                }
            }

            // Running sum of the plain pieces before each code. For "Hi\V[3]there", wv is
            // ["Hi","there"], so the code gets offset 2 and tag "0".
            int totals = 0;
            for (int i = 0; i < indexes.Count; i++)
            {
                totals += wv[i].Length;
                result.Add(new ColorVarIndex(totals, indexes[i].Name, indexes[i].Tag.ToString()));
            }
            return result;
        }

        /// <summary>
        /// Runs after the dialog closes. When the user asked to search, a modal search window opens
        /// already filled with "★▲", and a hit selects the event in the hard event list.
        /// </summary>
        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            if (isSearchS)
            {
                SearchWin x = new SearchWin();
                x.SetHardItem += new SearchWin.DelegateHardSelect(TempVar.MainForm.eventList.listHard.SetSelectByEvent);
                x.ShowInTaskbar = false;
                x.txtContent.Text = "★▲";
                GlobalTempVar.BeforeSerachText = "★▲";
                x.ShowDialog();
            }
        }
    }
}

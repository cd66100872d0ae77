/*
 * Lists every text event from all story nodes in one editable grid, then writes the edits back
 * into the events. BaseWindow_Loaded walks nodes and events in order and builds one DataSource row
 * per text event, taking name, text and face from Parameter and the talk image and coordinates
 * from the "|"-separated Parameter[16]. btn_Sure_Click first confirms and checks that all
 * coordinates parse as integers. It then repeats the same walk with a row counter, so row i must
 * still match the i-th text event. Finally it saves the project and reloads the event list of the
 * selected node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// One grid row per text event. The grid binds to the properties, while btn_Sure_Click reads
    /// both the properties and the talkX/talkY fields behind them.
    /// </summary>
    public class DataSource
    {
        private string jqName = "";
        private string name = "";
        public string data = "";
        public string talk = "";
        public string face = "";
        public string talkX = "";
        public string talkY = "";
        /// <summary>
        /// X coordinate of the talk box as text, or empty when not set. Before saving it must be
        /// empty or parse with int.Parse.
        /// </summary>
        public string TalkX
        {
            get { return talkX; }
            set { talkX = value; }
        }
        public string TalkY
        {
            get { return talkY; }
            set { talkY = value; }
        }
        public string Face
        {
            get { return face; }
            set { face = value; }
        }
        public string Talk
        {
            get { return talk; }
            set { talk = value; }
        }

        /// <summary>
        /// 对话内容
        /// </summary>
        public string Data
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// 剧情名
        /// </summary>
        public string JqName
        {
            get { return jqName; }
            set { jqName = value; }
        }
        /// <summary>
        /// 人名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    /// <summary>
    ///AdjustContentForm.xaml 的交互逻辑
    /// </summary>
    public partial class AdjustContentForm : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        string localJqname = "";
        /// <summary>
        /// Holds the text event currently being padded. It refers to the same object as evClass and
        /// textEvent, so a Parameter array replaced through it is the one evClass.Parameter later
        /// writes into.
        /// </summary>
        EventBase mainEvent;
        /// <summary>
        /// 构造
        /// </summary>
        public AdjustContentForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 窗体加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TempVar.MainForm.storyControl.SaveMapNode();
            List<DataSource> list = new List<DataSource>();
            // Nodes in list order, then events in node order. Only events with code TextEvent
            // produce rows, and btn_Sure_Click relies on this exact order.
            for (int jq = 0; jq < GlobalTempVar.Pdata.Story_tree.List.Count; jq++)
            {
                for (int i = 0; i < GlobalTempVar.Pdata.Story_tree.List[jq].List.Count; i++)
                {
                    EventBase evClass = GlobalTempVar.Pdata.Story_tree.List[jq].List[i] as EventBase;
                    if (evClass.Code == EventID.TextEvent)
                    {
                        // Talk comes from the first "|" section of Parameter[16], shaped
                        // "flag,file.ext". TalkX and TalkY come from the second section,
                        // "flag,x,y". A flag of "0", a missing Parameter[16] or too few comma
                        // parts gives "". For example, "1,box.png|1,10,20|…" gives Talk "box",
                        // TalkX "10" and TalkY "20".
                        list.Add(new DataSource()
                        {
                            JqName = GlobalTempVar.Pdata.Story_tree.List[jq].Name,
                            Name = evClass.Parameter[0],
                            Data = evClass.Parameter[2],
                            Talk = (evClass.Parameter.Length >= 17 && evClass.Parameter[16] != "" ? ((evClass.Parameter[16].Split('|').Length == 0 || evClass.Parameter[16].Split('|')[0].Split(',')[0] != "0") && evClass.Parameter[16].Split('|')[0].Split(',').Length >= 2 ? evClass.Parameter[16].Split('|')[0].Split(',')[1].Split('.')[0] : "") : ""),
                            Face = evClass.Parameter[3],
                            TalkX = (evClass.Parameter.Length >= 17 && evClass.Parameter[16] != "" && evClass.Parameter[16] != "0" ? ((evClass.Parameter[16].Split('|').Length == 0 || evClass.Parameter[16].Split('|')[1].Split(',')[0] != "0") && evClass.Parameter[16].Split('|').Length >= 2 && evClass.Parameter[16].Split('|')[1].Split(',').Length >= 2 ? evClass.Parameter[16].Split('|')[1].Split(',')[1] : "") : ""),
                            TalkY = (evClass.Parameter.Length >= 17 && evClass.Parameter[16] != "" && evClass.Parameter[16] != "0" ? ((evClass.Parameter[16].Split('|').Length == 0 || evClass.Parameter[16].Split('|')[1].Split(',')[0] != "0") && evClass.Parameter[16].Split('|').Length >= 2 && evClass.Parameter[16].Split('|')[1].Split(',').Length >= 3 ? evClass.Parameter[16].Split('|')[1].Split(',')[2] : "") : "")
                        });
                    }
                }
            }
            // The grid is bound to this list object itself, so btn_Sure_Click casts ItemsSource
            // back and reads the rows as the user edited them.
            this.data_MainGrid.ItemsSource = list;
        }

        /// <summary>
        /// 点击取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 点击确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Sure_Click(object sender, RoutedEventArgs e)
        {
            // Declining the confirmation returns before any event is touched.
            if (!MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_SHIFOBAOCUN"), 1, 2, false, "", "", "").Value)
            {
                return;
            }
            List<DataSource> list = this.data_MainGrid.ItemsSource as List<DataSource>;
            TempVar.MainForm.storyControl.SaveMapNode();
            // Index of the grid row for the current text event. It advances once per text event in
            // the same order as BaseWindow_Loaded built the rows.
            int i = 0;
            //检查输入类型
            bool notNum = false;
            // Validation runs over all rows before any writes. One non-empty X or Y that int.Parse
            // rejects, e.g. "1.5" or "abc", aborts the whole save with a message.
            for (int j = 0; j < list.Count; j++)
            {
                try
                {
                    if (list[j].talkX.ToString() != "")
                    {
                        int x = int.Parse(list[j].talkX.ToString());
                    }
                    if (list[j].talkY.ToString() != "")
                    {
                        int x = int.Parse(list[j].talkY.ToString());
                    }
                }
                catch {
                    notNum = true;
                }
            }
            if (notNum)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DUIHUAKUANGZUOBIAOZHIBIXUWEIHEFASHUZI"), 1, 3, false, "", "", "");
                return;
            }
            i = 0;
            //保存到变量
            for (int jq = 0; jq < GlobalTempVar.Pdata.Story_tree.List.Count; jq++)
            {
                for (int j = 0; j < GlobalTempVar.Pdata.Story_tree.List[jq].List.Count; j++)
                {
                    EventBase evClass = GlobalTempVar.Pdata.Story_tree.List[jq].List[j] as EventBase;
                    if (evClass.Code == EventID.TextEvent)
                    {
                        bool isChangeTalk = false;
                        EventText textEvent = evClass as EventText;
                        mainEvent = textEvent;
                        // The array is grown step by step, each time by copying into a new array
                        // of the target size, so indices up to 17 exist before the writes below.
                        // The added values are defaults: "0", "0,0,0" and "".
                        if (mainEvent.Parameter.Length < 16)
                        {
                            List<string> list1 = new List<string>();
                            list1.AddRange(mainEvent.Parameter);
                            list1.Add("0");
                            list1.Add("0");
                            list1.Add("0,0,0");
                            list1.Add("0");
                            list1.Add("0");
                            list1.Add("0");
                            list1.Add("0,0,0");
                            mainEvent.Parameter = new string[16];
                            list1.CopyTo(mainEvent.Parameter);
                        }
                        if (mainEvent.Parameter.Length < 17)
                        {
                            List<string> list1 = new List<string>();
                            list1.AddRange(mainEvent.Parameter);
                            list1.Add("");
                            mainEvent.Parameter = new string[17];
                            list1.CopyTo(mainEvent.Parameter);
                        }
                        if (mainEvent.Parameter.Length < 18)
                        {
                            List<string> list1 = new List<string>();
                            list1.AddRange(mainEvent.Parameter);
                            list1.Add("0");
                            mainEvent.Parameter = new string[18];
                            list1.CopyTo(mainEvent.Parameter);
                        }
                        // Name and text go back to Parameter[0] and Parameter[2], the same slots
                        // they were read from.
                        evClass.Parameter[0] = list[i].Name.ToString() == null ? "" : list[i].Name.ToString();
                        evClass.Parameter[2] = list[i].Data.ToString() == null ? "" : list[i].Data.ToString();
                        // The existing Extra is split on "|" so its third and fourth sections can
                        // be kept.
                        string[] ext = textEvent.Extra.Split('|');
                        string extRe = "";
                        // First section: "0,0|" when Talk is empty, otherwise "1,<Talk>" with
                        // ".png" added if Talk has no dot, e.g. "box" gives "1,box.png|".
                        if (list[i].Talk.ToString() == "")
                        {
                            extRe = "0,0|";
                        }
                        else
                        {
                            extRe = "1," + list[i].Talk.ToString() + (list[i].Talk.ToString().Contains(".") ? "|" : ".png|");
                            isChangeTalk = true;
                        }
                        // Second section: "0,0,0|" when both coordinates are empty, otherwise
                        // "1,x,y|" with an empty side written as "0", e.g. X "10" and Y "" give
                        // "1,10,0|".
                        if (list[i].talkX.ToString() == null || list[i].talkX.ToString() == "")
                        {
                            if (list[i].talkY.ToString() == null || list[i].talkY.ToString() == "")
                            {
                                extRe += "0,0,0|";
                            }
                            else
                            {
                                string talkX = list[i].TalkX.ToString() == null || list[i].TalkX.ToString() == "" ? "0" : list[i].TalkX.ToString();
                                string talkY = list[i].TalkY.ToString() == null || list[i].TalkY.ToString() == "" ? "0" : list[i].TalkY.ToString();
                                extRe += "1," + talkX + "," + talkY + "|";
                            }
                        }
                        else
                        {
                            string talkX = list[i].TalkX.ToString() == null || list[i].TalkX.ToString() == "" ? "0" : list[i].TalkX.ToString();
                            string talkY = list[i].TalkY.ToString() == null || list[i].TalkY.ToString() == "" ? "0" : list[i].TalkY.ToString();
                            extRe += "1," + talkX + "," + talkY + "|";
                        }

                        // An Extra with at most one section gets a fixed default tail. Otherwise
                        // sections 2 and 3 are copied unchanged.
                        if (ext.Length <= 1)
                        {
                            extRe += "0,无|0,0,0";
                        }
                        else
                        {
                            extRe += ext[2] + "|" + ext[3];
                        }
                        // Extra gets the built string only when a talk image is set. Otherwise it
                        // is cleared, so coordinates entered without a Talk are not kept.
                        if (isChangeTalk == true)
                        {
                            textEvent.Extra = extRe;
                        }
                        else
                        {
                            textEvent.Extra = "";
                        }
                        // Face goes back to Parameter[3], its source slot in BaseWindow_Loaded.
                        evClass.Parameter[3] = list[i].Face.ToString();
                        i++;
                    }
                }
            }
            //保存project
            ProjectClass.SaveProject();

            // After saving, the event list of the selected node is rebuilt from its BaseList so it
            // shows the edited values.
            MapNode node = TempVar.MainForm.storyControl.GetSelectedMapNode();
            TempVar.MainForm.eventList.listHard.InitData(node.BaseList);

            ProjectClass.SetUnSaveText();
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_XIUGAIWANCHENG"), 1, 3, false, "", "", "");
            this.Close();
        }

        /// <summary>
        /// 鼠标悬浮时显示文件名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txb_NewMic_SetOver(object sender, EventArgs e)
        {
            // On hover, the button shows only the file name taken from its first returns entry.
            TextButton button = sender as TextButton;

            string name = button.returns[0];
            name = FileClass.GetFileName(name);
            button.Content = name;
        }
    }
}

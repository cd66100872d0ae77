/*
 * Turns script text into editor events through a wizard of four steps, StepIndex 0 to 3. The
 * step-1 Next has Analysis split the text by the user's markers into flat rows with an option
 * depth. The step-2 Next has BindingDetailList expand those rows into grid rows with explicit
 * option start and end rows and wrapped text. The final Next has SaveLoadData group the rows by
 * story into event lists, which a BackgroundWorker adds to the story tree. Change flags decide
 * whether a step recomputes or keeps earlier results and user edits, and the wizard state can be
 * saved to and loaded from a binary file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.IO;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.MessageBox;
using AvgMaker_Editor_WPF.UserControls;
using BrineLin;
using Microsoft.Win32;
using MELSAREL.User;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// 文本导入管理
    /// </summary>
    public partial class MessageAllInput_New : BaseWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _StepIndex;
        /// <summary>
        /// Current wizard step, 0 to 3. The Next and Back handlers keep it in that range and branch
        /// on it, and CloseTips only asks about saving when it is 3.
        /// </summary>
        public int StepIndex
        {
            get { return _StepIndex; }
            set
            {
                _StepIndex = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StepIndex"));
            }
        }

        private int _RowNum = 2;
        /// <summary>
        /// Lines per text page. Together with ColumnNum it sets how BindingDetailList wraps and
        /// splits content; the defaults give 2 × 20 = 40 characters per page. Both are read from
        /// Step2Control on the step-1 Next.
        /// </summary>
        public int RowNum
        {
            get { return _RowNum; }
            set
            {
                _RowNum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("RowNum"));
            }
        }

        private int _ColumnNum = 20;
        public int ColumnNum
        {
            get { return _ColumnNum; }
            set
            {
                _ColumnNum = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ColumnNum"));
            }
        }

        private string _StoryText = "";
        /// <summary>
        /// Setting this always sets StoryTextChanged, even when the value is unchanged, so code
        /// that must not force a new parse assigns it only when the text really differs.
        /// </summary>
        public string StoryText
        {
            get { return _StoryText; }
            set
            {
                StoryTextChanged = true;
                _StoryText = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StoryText"));
            }
        }

        private int _LevelIndex;
        public int LevelIndex
        {
            get { return _LevelIndex; }
            set
            {
                _LevelIndex = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("LevelIndex"));
            }
        }

        private string _StoryCount = "0";
        /// <summary>
        /// Number of story headings, kept as text. BindingDetailList sets it from its own count,
        /// and BtnOpen_Click recounts the rows that have a story name.
        /// </summary>
        public string StoryCount
        {
            get { return _StoryCount; }
            set
            {
                _StoryCount = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("StoryCount"));
            }
        }

        /// <summary>
        /// Recently used marker sets, each made of the marker texts joined by commas: name left and
        /// right, then option start, option and end, then story left and right. The step-1 Next
        /// moves the current set to the front and keeps at most five.
        /// </summary>
        public ObservableCollection<string> NameIcons = new ObservableCollection<string>();
        public ObservableCollection<string> OptionIcons = new ObservableCollection<string>();
        public ObservableCollection<string> StoryIcons = new ObservableCollection<string>();

        /// <summary>
        /// Distinct role names found by Analysis. The Role objects here carry the portrait settings
        /// made in the role step, and the DetailData rows built from them share the same objects.
        /// </summary>
        public ObservableCollection<Role> NameList= new ObservableCollection<Role>();

        //新旧列表缓存
        public ObservableCollection<Role> NameListOld = new ObservableCollection<Role>();

        /// <summary>
        /// Flat result of Analysis: one row per story heading, role line, option or plain line,
        /// each with its option depth. Option start and end markers are not stored as rows; they
        /// appear only as changes in depth.
        /// </summary>
        public ObservableCollection<AnalysisData> analysisDatas = new ObservableCollection<AnalysisData>();
        /// <summary>
        /// Grid rows that BindingDetailList builds from analysisDatas, with explicit option start,
        /// option and end rows and text wrapped to the page size. SaveLoadData turns these rows
        /// into events.
        /// </summary>
        public ObservableCollection<DetailData> detailDatas = new ObservableCollection<DetailData>();
        /// <summary>
        /// The worker reads each ItemEx's Tag back as the event list that was passed in with the
        /// story name.
        /// </summary>
        public List<ItemEx> itemExList = new List<ItemEx>();//将完整剧本按剧情剔分的列表

        //更改参数
        public bool StoryTextChanged;
        /// <summary>
        /// Like StoryTextChanged, this decides whether a step recomputes. It is set after a
        /// successful new parse and cleared once BindingDetailList has run, so the grid is rebuilt
        /// only when the parsed rows changed, and grid edits survive stepping back and forth
        /// otherwise.
        /// </summary>
        public bool AnalysisDataChanged;

        //保存数据
        public bool SaveData_OK = false;
        /// <summary>
        /// True once the final Next has handed the data to the worker, so the Closing handler skips
        /// the save prompt. SaveData_OK records whether the last save to file succeeded.
        /// </summary>
        public bool IsComplete = false;

        /// <summary>
        /// Falls back to built-in marker sets when the user settings hold none. When the settings
        /// do hold lists, those same collection objects are used, so the recent-list edits in the
        /// step-1 Next change them directly.
        /// </summary>
        public MessageAllInput_New()
        {
            this.InitializeComponent();
            LevelIndex = GlobalObject.GlobalTempVar.Pdata.HardMode ? 1 : 0;
            NameIcons = GlobalStaticVar.UserTR.NameIcons ?? new System.Collections.ObjectModel.ObservableCollection<string> { "【,】", "[,]", "「,」" };
            OptionIcons = GlobalStaticVar.UserTR.OptionIcons ?? new System.Collections.ObjectModel.ObservableCollection<string> { "[,|,]", "【,/,】" };
            StoryIcons = GlobalStaticVar.UserTR.StoryIcons ?? new System.Collections.ObjectModel.ObservableCollection<string> { "（,）", "(,)" };
        }

        //剧本解析
        public bool Analysis(string text)
        {
            // Reads the seven markers and four switches from Step2Control. It then classifies each
            // trimmed, non-empty line in this order: story heading, option start, option end,
            // option, role line, plain text. Rows are appended to analysisDatas and role names to
            // NameList, which the caller clears first. On a malformed option block or unbalanced
            // start and end markers it shows an alert and returns false, keeping the rows added so
            // far.
            string NameLeftIcon = Step2Control.SetNameLeftIcon.Text;
            string NameRightIcon = Step2Control.SetNameRightIcon.Text;
            string OptionStartText = Step2Control.OptionStartTextBox.Text;
            string OptionText = Step2Control.OptionTextBox.Text;
            string OptionEndText = Step2Control.OptionEndTextBox.Text;
            string StoryLeftIcon = Step2Control.SetStoryLeftIcon.Text;
            string StoryRightIcon = Step2Control.SetStoryRightIcon.Text;

            // Current option nesting depth: each option start raises it by one, each matching end
            // lowers it, and it is 0 outside any block.
            int DeepIndex = 0;
            bool UseSetOption = (bool)Step2Control.UseSetOptionCheckBox.IsChecked;
            bool UseSetStory = (bool)Step2Control.UseSetStoryCheckBox.IsChecked;
            // When these switches are on, a role or story line holds only the name, and the next
            // plain line becomes its text in the merge pass after the loop. When they are off,
            // whatever follows the closing marker on the same line is the content.
            bool NameChangeRow = (bool)Step2Control.SetNameChangeRowCheckBox.IsChecked;
            bool StoryChangeRow = (bool)Step2Control.SetStoryChangeRowCheckBox.IsChecked;
            //判定是否在选项内
            bool CanIN = true;
            //以换行符作为判断条件拆分剧本
            string[] Strs = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // CanIN is false between an option start and that block's first option line. A
            // heading, role line, plain line or second start appearing there is rejected with an
            // alert.
            for (int i = 0; i < Strs.Length; i++)
            {
                // Because of the trim, markers must sit at the very start of the trimmed line, and
                // option start and end lines must match exactly. A line holding only spaces
                // survives the split and becomes an empty plain row.
                Strs[i] = Strs[i].Trim();
                //判断是否符合剧情名识别符条件    剧情名识别符   剧情名
                if (UseSetStory && Strs[i].IndexOf(StoryLeftIcon) == 0 && Strs[i].Contains(StoryRightIcon))
                {
                    if (!CanIN)
                    {
                        //选项开始与选项之间存在异常内容
                        AlertDialog("选项开始与选项之间存在异常内容");
                        return false;
                    }

                    //续接在后面的内容便是选项名
                    int TempIndex = StoryLeftIcon.Length;
                    // The search for the closing marker begins at index 1. Example with （ and ）:
                    // for the line （第一章）开始, TempIndex 1 and EndIndex 4 give the name 第一章 and the
                    // content 开始.
                    int EndIndex = Strs[i].IndexOf(StoryRightIcon, 1);
                    string StoryName = Strs[i].Substring(TempIndex, EndIndex - TempIndex).Trim();
                    // A heading with an empty name, such as （）, adds no row at all.
                    if (StoryName != "")
                    {
                        if (StoryChangeRow)
                        {
                            AnalysisData analysisData = new AnalysisData()
                            {
                                StoryName = StoryName,
                                DeepIndex = DeepIndex
                            };
                            analysisDatas.Add(analysisData);
                        }
                        else
                        {
                            //续接在后面的内容为剧情名称后续
                            string Content = Strs[i].Substring(EndIndex + StoryRightIcon.Length);
                            AnalysisData analysisData = new AnalysisData()
                            {
                                StoryName = StoryName,
                                Content = Content,
                                DeepIndex = DeepIndex
                            };
                            analysisDatas.Add(analysisData);
                        }
                    }
                }
                //判断是否符合选项开始识别符   选项开始识别符
                else if (UseSetOption && Strs[i].Equals(OptionStartText))
                {
                    if (!CanIN)
                    {
                        //选项开始与选项之间存在异常内容
                        AlertDialog("选项开始与选项之间存在异常内容");
                        return false;
                    }
                    // Stays false until an option line arrives, so every block must begin with an
                    // option.
                    CanIN = false;
                    // A block that follows another one at this depth, with no line between them,
                    // gets an empty line at the outer depth, so that the first block is closed
                    // before this one opens instead of the two merging into one choice.
                    if (analysisDatas.Count > 0 && analysisDatas[analysisDatas.Count - 1].DeepIndex > DeepIndex)
                    {
                        analysisDatas.Add(new AnalysisData() { DeepIndex = DeepIndex });
                    }
                    DeepIndex++;
                }
                //判断是否符合选项结束识别符   选项结束识别符
                else if (UseSetOption && Strs[i].Equals(OptionEndText) && DeepIndex > 0)
                {
                    // An end marker at depth 0 does not match this branch and falls through to the
                    // later checks, where it ends up as a role line or plain text row.
                    DeepIndex--;
                }
                //判断是否符合新选项识别符   新选项识别符 选项名
                else if (UseSetOption && Strs[i].IndexOf(OptionText) == 0 && DeepIndex > 0)
                {
                    // Options are recognised only inside a block. At depth 0, a line starting with
                    // the option marker is handled as a role line or as plain text.
                    int TempIndex = OptionText.Length;
                    //续接在后面的内容便是选项名
                    string OptionName = Strs[i].Substring(TempIndex).Trim();
                    // A blank option name becomes a single space, so later passes, which test
                    // OptionContent against the empty string, still treat the row as an option.
                    if (OptionName == "")
                    {
                        OptionName = " ";
                    }
                    AnalysisData analysisData = new AnalysisData()
                    {
                        OptionContent = OptionName,
                        DeepIndex = DeepIndex
                    };
                    analysisDatas.Add(analysisData);
                    //表示现在在选项内
                    CanIN = true;
                }


                //判断是否符合人物识别符   人物识别符    人物名    分割识别符(可无)         表情    内容
                else if (Strs[i].IndexOf(NameLeftIcon) == 0 && Strs[i].Contains(NameRightIcon))
                {
                    if (!CanIN)
                    {
                        //选项开始与选项之间存在异常内容
                        AlertDialog("选项开始与选项之间存在异常内容");
                        return false;
                    }
                    int TempIndex = NameLeftIcon.Length;
                    //续接在后面的内容便是人物名称
                    int EndIndex = Strs[i].IndexOf(NameRightIcon, 1);
                    string RoleName = Strs[i].Substring(TempIndex, EndIndex - TempIndex).Trim();
                    if (RoleName != "")
                    {
                        //人物不重复添加至RoleList
                        Role role = new Role() { Name = RoleName };
                        // Roles are compared by name only. The first line with a name adds it, and
                        // later lines with the same name add no second entry. Role lines are
                        // recognised whatever the option and story switches are set to.
                        if (!NameList.Any(item => item.Name == role.Name))
                        {
                            NameList.Add(role);
                        }
                        if (NameChangeRow)
                        {
                            AnalysisData analysisData = new AnalysisData()
                            {
                                RoleName = RoleName,
                                DeepIndex = DeepIndex
                            };
                            analysisDatas.Add(analysisData);
                        }
                        else
                        {
                            //续接在后面的内容为人物名称后续
                            string Content = Strs[i].Substring(EndIndex + NameRightIcon.Length);
                            AnalysisData analysisData = new AnalysisData()
                            {
                                RoleName = RoleName,
                                Content = Content,
                                DeepIndex = DeepIndex
                            };
                            analysisDatas.Add(analysisData);
                        }
                    }
                }
                //无识别符内容
                else
                {
                    if (!CanIN)
                    {
                        //选项开始与选项之间存在异常内容
                        AlertDialog("选项开始与选项之间存在异常内容");
                        return false;
                    }

                    AnalysisData analysisData = new AnalysisData()
                    {
                        Content = Strs[i],
                        DeepIndex = DeepIndex
                    };
                    analysisDatas.Add(analysisData);
                }
            }
            // Checked only after the loop, so one missing end marker is reported once for the
            // whole text.
            if (DeepIndex != 0)
            {
                //选项开始数与选项结束数不匹配
                AlertDialog("选项开始数与选项结束数不匹配");
                return false;
            }
            // Runs only when at least one change-row switch is on. tempType records the kind of
            // the last heading row (0 option, 1 role, 2 story) and tempIndex its position. The
            // first plain row after a role or story heading whose switch is on has its text
            // appended to that heading and is queued for removal. tempType is then reset, so a
            // second plain row stays separate.
            if (analysisDatas.Count > 1 && (NameChangeRow || StoryChangeRow))
            {
                List<int> RemoveIndex = new List<int>();
                //将行分割的同深度人物名分割合并
                int tempIndex = 0;
                int tempType = -1;
                for (int i = 0; i < analysisDatas.Count; i++)
                {
                    // Option rows set tempType to 0, so plain text after an option is never merged
                    // into the option.
                    if (analysisDatas[i].OptionContent != "")
                    {
                        tempType = 0;
                        tempIndex = i;
                    }
                    else if (analysisDatas[i].RoleName != "")
                    {
                        tempType = 1;
                        tempIndex = i;
                    }
                    else if (analysisDatas[i].StoryName != "")
                    {
                        tempType = 2;
                        tempIndex = i;
                    }
                    else if ((tempType == 1 && NameChangeRow) || (tempType == 2 && StoryChangeRow))
                    {
                        analysisDatas[tempIndex].Content += analysisDatas[i].Content;
                        tempType = -1;
                        RemoveIndex.Add(i);
                    }
                }

                // RemoveIndex is in ascending order, and each removal shifts later rows down by
                // one, hence the minus i. With 2 and 5 queued, index 2 is removed first, then
                // index 4, which held the original row 5.
                for (int i = 0; i < RemoveIndex.Count; i++)
                {
                    analysisDatas.RemoveAt(RemoveIndex[i] - i);
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds detailDatas from the parsed rows. Option starts and ends, which Analysis keeps
        /// only as depth changes, become explicit rows: a start row where the depth rises at an
        /// option, an end row for each level left where the depth falls, and end rows for every
        /// level still open after the loop. ChioceIndex carries the position of the enclosing
        /// option, or -1 outside any block. Text longer than a line or a page is wrapped or split
        /// by RowNum and ColumnNum, and StoryCount is set at the end.
        /// </summary>
        public void BindingDetailList(ObservableCollection<AnalysisData> analysisDatas)
        {
            detailDatas.Clear();
            // tempDeepIndex is the depth of the previous row, tempIndex is the choice position
            // that new rows take, and tempStoryIndex counts story headings.
            int tempDeepIndex = 0;
            int tempStoryIndex = 0;
            int tempIndex = -1;
            for (int i = 0; i < analysisDatas.Count; i++)
            {
                DetailData detailData = new DetailData()
                {
                    BGM = new BGM(),
                    BGP = new BGP(),
                    RoleName = new Role(),
                    DeepIndex = analysisDatas[i].DeepIndex
                };
                detailData.ChioceIndex = tempIndex;

                if (analysisDatas[i].OptionContent != "")
                {
                    DetailData detailData2;

                    // The depth rises by exactly one and only at the first option of a block,
                    // because Analysis forbids two starts in a row and anything other than an
                    // option after a start. So this is where the block's start row goes, placed
                    // before the option and keeping the outer choice position. The count then
                    // restarts so that the block's first option gets 0.
                    if (analysisDatas[i].DeepIndex > tempDeepIndex)
                    {
                        detailData2 = new DetailData()
                        {
                            BGM = new BGM(),
                            BGP = new BGP(),
                            RoleName = new Role(),
                            OptionTag = Step2Control.OptionStartTextBox.Text,
                            DeepIndex = analysisDatas[i].DeepIndex
                        };
                        detailData2.ChioceIndex = tempIndex;
                        detailDatas.Add(detailData2);

                        //完成一个内部循环，清零选项计数
                        tempIndex = -1;
                    }

                    detailData.OptionTag = Step2Control.OptionTextBox.Text;
                    detailData.OptionContent = analysisDatas[i].OptionContent;
                    detailData.ChioceIndex = ++tempIndex;
                }
                else if (analysisDatas[i].RoleName != "")
                {
                    // Relies on Analysis having added every role name to NameList, since First
                    // requires a match. The row shares that Role object, and with it the portrait
                    // settings.
                    detailData.RoleName = NameList.First(item => item.Name == analysisDatas[i].RoleName);
                    detailData.ChioceIndex = tempIndex;
                    if (analysisDatas[i].Content != "")
                    {
                        detailData.Content = analysisDatas[i].Content;
                    }
                }
                else if (analysisDatas[i].StoryName != "")
                {
                    detailData.StoryName = analysisDatas[i].StoryName;
                    if (analysisDatas[i].Content != "")
                    {
                        detailData.Content = analysisDatas[i].Content;
                    }
                    tempStoryIndex++;
                }
                else
                {
                    detailData.Content = analysisDatas[i].Content;
                    detailData.ChioceIndex = tempIndex;
                }

                // When the depth falls, one end row is added per level closed, innermost first,
                // before the current row. For each level, tempIndex is reset to the choice
                // position of the last option row at the enclosing depth, or to -1 once back at
                // depth 0. Example: going from depth 2 to 0 adds an end row at depth 2 carrying
                // the last depth-1 option's position, then an end row at depth 1 carrying -1.
                if (analysisDatas[i].DeepIndex < tempDeepIndex)
                {
                    for (int j = 0; j < (tempDeepIndex - analysisDatas[i].DeepIndex); j++)
                    {
                        if (tempDeepIndex - j - 1 > 0)
                        {
                            tempIndex = detailDatas.Last(item => item.OptionTag == Step2Control.OptionTextBox.Text && item.DeepIndex == tempDeepIndex - j - 1).ChioceIndex;
                        }
                        else
                        {
                            tempIndex = -1;
                        }

                        DetailData detailData2 = new DetailData()
                        {
                            BGM = new BGM(),
                            BGP = new BGP(),
                            RoleName = new Role(),
                            OptionTag = Step2Control.OptionEndTextBox.Text,
                            DeepIndex = tempDeepIndex - j,
                            ChioceIndex = tempIndex
                        };
                        detailDatas.Add(detailData2);
                    }
                    detailData.ChioceIndex = tempIndex;
                }

                tempDeepIndex = analysisDatas[i].DeepIndex;

                //对目前Content内容进行对应行列分割
                if (detailData.Content != "")
                {
                    // Page size in characters; with the defaults this is 2 × 20 = 40.
                    int index = RowNum * ColumnNum;
                    // Text longer than a page is split into ceil(length / page) new rows, and the
                    // original row is not added. With 40-character pages, 90 characters give three
                    // rows of 40, 40 and 10. Each page is then broken into lines of ColumnNum
                    // characters joined by \r\n.
                    if (detailData.Content.Length > index)
                    {
                        //内容比行提示行宽
                        int tempCount = (int)Math.Ceiling((double)detailData.Content.Length / (double)index);
                        //Content过长
                        string tempContent = analysisDatas[i].Content;
                        for (int j = 0; j < tempCount; j++)
                        {
                            int length = Math.Min(index, tempContent.Length);
                            string SplitContent;
                            SplitContent = tempContent.Substring(0, length);
                            DetailData detailData2 = new DetailData()
                            {
                                BGM = new BGM(),
                                BGP = new BGP(),
                                RoleName = detailData.RoleName,
                                DeepIndex = detailData.DeepIndex,
                                ChioceIndex = detailData.ChioceIndex
                            };
                            do
                            {
                                int length2 = Math.Min(SplitContent.Length, ColumnNum);
                                detailData2.Content += SplitContent.Substring(0, length2);
                                SplitContent = SplitContent.Remove(0, length2);
                                if (SplitContent.Length > 0)
                                    detailData2.Content += "\r\n";
                            }
                            while (SplitContent.Length > 0);

                            tempContent = tempContent.Remove(0, length);
                            // Only the first page keeps the story name, so StoryCount and the
                            // later grouping by story see the heading just once.
                            if (detailData.StoryName != "" && j == 0)
                            {
                                detailData2.StoryName = detailData.StoryName;
                            }
                            detailDatas.Add(detailData2);
                        }
                    }
                    else if (detailData.Content.Length > ColumnNum)
                    {
                        //文本每列字数拆分
                        //行内分割
                        string SplitContent = detailData.Content;
                        // Text longer than one line but within a page is wrapped in place: with 20
                        // columns, 45 characters become lines of 20, 20 and 5 separated by \r\n.
                        detailData.Content = "";
                        do
                        {
                            int length = Math.Min(ColumnNum, SplitContent.Length);
                            detailData.Content += SplitContent.Substring(0, length);
                            SplitContent = SplitContent.Remove(0, length);
                            if (SplitContent.Length > 0)
                                detailData.Content += "\r\n";
                        }
                        while (SplitContent.Length > 0);
                        detailDatas.Add(detailData);
                    }
                    else
                    {
                        //赋值与行提示相同
                        detailDatas.Add(detailData);
                    }
                }
                else
                {
                    //某些特殊标记无内容
                    detailDatas.Add(detailData);
                }
            }

            // Analysis ends at depth 0, but the last row can still sit inside blocks because end
            // markers create no rows. Every level still open is closed here, innermost first, with
            // the same choice-position rule as above.
            for (int j = 0; j < tempDeepIndex; j++)
            {
                DetailData detailData2 = new DetailData()
                {
                    BGM = new BGM(),
                    BGP = new BGP(),
                    RoleName = new Role(),
                    OptionTag = Step2Control.OptionEndTextBox.Text,
                    DeepIndex = tempDeepIndex - j,
                    ChioceIndex = tempDeepIndex - j - 1 > 0 ? detailDatas.Last(item => item.OptionTag == Step2Control.OptionTextBox.Text && item.DeepIndex == tempDeepIndex - j - 1).ChioceIndex : -1
                };
                detailDatas.Add(detailData2);
            }

            StoryCount = tempStoryIndex.ToString();
        }

        //保存所有数据
        public bool SaveLoadData()
        {
            // Converts detailDatas into one event list per story and starts a background worker to
            // insert them. A story row at depth 0 closes the current list and starts a new one,
            // while a story row inside an option fails the whole save. Start and end rows become
            // events at indent 2×(depth−1), options at that plus 1, and content rows at 2×depth.
            // For depth 1 that gives start 0, choice 1, content 2 and end 0. Returns true once the
            // worker has started, before it finishes.
            itemExList.Clear();
            List<EventBase> baseList = new List<EventBase>();
            // tempStoryName names the list being built. tempRoleName is the last role whose
            // portrait was added, so consecutive rows with the same speaker add the picture only
            // once.
            string tempStoryName = "";
            string tempRoleName = "";
            for (int i = 0; i < detailDatas.Count; i++)
            {
                //一行行处理数据
                if (detailDatas[i].StoryName != "")
                {
                    if (detailDatas[i].DeepIndex == 0)
                    {
                        //新剧本
                        if (baseList.Count != 0)
                        {
                            // The stored list comes from DeepCopy rather than baseList itself,
                            // which is cleared and reused right after. An empty list before the
                            // first heading is not stored, so text that starts with a heading
                            // yields no nameless story.
                            itemExList.Add(new ItemEx(tempStoryName, (List<EventBase>)baseList.DeepCopy()));
                        }
                        baseList.Clear();
                        tempStoryName = detailDatas[i].StoryName;
                        // Resetting tempRoleName makes the first speaker of each story get a
                        // portrait again.
                        tempRoleName = "";
                    }
                    else
                    {
                        AlertDialog("选项内不可设置剧情");
                        return false;
                    }
                }

                // Rows are told apart by comparing OptionTag with the current marker texts, so
                // those texts must still hold the values that were used when the rows were built.
                if (detailDatas[i].OptionTag == Step2Control.OptionStartTextBox.Text)
                {
                    EventTextDif eventTextDif = new EventTextDif()
                    {
                        Indent = (detailDatas[i].DeepIndex - 1) * 2,
                        TextDifChoice = new List<string>()
                    };
                    baseList.Add(eventTextDif);
                }
                else if (detailDatas[i].OptionTag == Step2Control.OptionTextBox.Text)
                {
                    // The choice belongs to the last start event at the same indent; for a depth-2
                    // option that indent is 2. That event's choice list grows by one entry per
                    // option row, in order.
                    var index = baseList.FindLastIndex(item => item is EventTextDif && item.Indent == (detailDatas[i].DeepIndex - 1) * 2);
                    var tags = (baseList[index] as EventTextDif).TextDifChoice;
                    tags.Add(detailDatas[i].OptionContent);
                    (baseList[index] as EventTextDif).TextDifChoice = tags;

                    EventTextChoice eventTextChoice = new EventTextChoice()
                    {
                        Indent = (detailDatas[i].DeepIndex - 1) * 2 + 1,
                        ChoicePos = detailDatas[i].ChioceIndex,
                        Content = "：[" + detailDatas[i].OptionContent + "] 的剧情"
                    };
                    baseList.Add(eventTextChoice);
                    // Cleared so that each branch gets its first speaker's portrait again.
                    tempRoleName = "";
                }
                else if (detailDatas[i].OptionTag == Step2Control.OptionEndTextBox.Text)
                {
                    EventTextEnd eventTextEnd = new EventTextEnd()
                    {
                        Indent = (detailDatas[i].DeepIndex - 1) * 2
                    };
                    baseList.Add(eventTextEnd);
                }
                else
                {
                    //BGM   PIC
                    if (detailDatas[i].BGM != null && detailDatas[i].BGM.ShowName != "")
                    {
                        // Paths are stored relative to the project by removing the Audio folder
                        // prefix; a path outside that folder is kept whole.
                        EventStartBGM eventBGM = new EventStartBGM()
                        {
                            Path = detailDatas[i].BGM.Path.Replace(GlobalTempVar.ProjectPath + "\\Audio\\", ""),
                            Indent = detailDatas[i].DeepIndex * 2
                        };
                        baseList.Add(eventBGM);
                    }
                    if (detailDatas[i].BGP != null && detailDatas[i].BGP.ShowName != "")
                    {
                        // The background becomes picture 2, shown at opacity 0, followed by a
                        // move-picture event on the same picture and path and a wait of 30, all at
                        // the row's indent.
                        EventPicShow eventBGP = new EventPicShow()
                        {
                            PicId = 2,
                            PicPath = detailDatas[i].BGP.Path.Replace(GlobalTempVar.ProjectPath + "\\Graphics\\", ""),
                            Opacity = 0,
                            Indent = detailDatas[i].DeepIndex * 2
                        };
                        baseList.Add(eventBGP);

                        EventMovePic eventMovePic = new EventMovePic(new string[] { "2", eventBGP.PicPath, "0", "0", "0", "100", "100", "255", "0", "60", "" })
                        {
                            Indent = eventBGP.Indent
                        };
                        baseList.Add(eventMovePic);

                        EventWait eventWait = new EventWait()
                        {
                            Time = 30,
                            Indent = eventBGP.Indent
                        };
                        baseList.Add(eventWait);
                    }
                    //人物
                    if (detailDatas[i].RoleName != null && detailDatas[i].RoleName.ImagePath != "" && !detailDatas[i].RoleName.Name.Equals(tempRoleName))
                    {
                        // A portrait is added only for a role with an image, and only when the
                        // speaker differs from the last one shown. The role's Position becomes the
                        // picture number, and X and Y its placement.
                        EventPicShow eventRole = new EventPicShow()
                        {
                            PicId = (int)detailDatas[i].RoleName.Position,
                            PicPath = detailDatas[i].RoleName.ImagePath.Replace(GlobalTempVar.ProjectPath + "\\Graphics\\", ""),
                            Indent = detailDatas[i].DeepIndex * 2,
                            X = detailDatas[i].RoleName.X,
                            Y = detailDatas[i].RoleName.Y,
                            IsUserStrAssigned = false,
                            IsAssigned = false
                        };
                        baseList.Add(eventRole);
                        tempRoleName = detailDatas[i].RoleName.Name;
                    }

                    //TEXT
                    if (detailDatas[i].Content != "")
                    {
                        // Line breaks from wrapping are replaced with the two characters backslash
                        // and n in the event text. The portrait side comes from the project's
                        // FaceIsLeft setting.
                        EventText eventText = new EventText()
                        {
                            PortraitPos = GlobalTempVar.Pdata.UserRm.FaceIsLeft ? 0 : 1,
                            ContentPos = 2,
                            ShowDialog = true,
                            IsPublicwebdisk = true,
                            RoleName = detailDatas[i].RoleName.Name,
                            RoleColor = GlobalTempVar.Pdata.System.FontColor_MSG,
                            Content = detailDatas[i].Content.Replace("\r\n", "\\n"),
                            Indent = detailDatas[i].DeepIndex * 2
                        };
                        baseList.Add(eventText);
                    }
                    else if (detailDatas[i].RoleName != null && detailDatas[i].RoleName.Name != "")
                    {
                        // A role row without text still yields a text event carrying the role's
                        // name and empty content.
                        EventText eventText = new EventText()
                        {
                            PortraitPos = GlobalTempVar.Pdata.UserRm.FaceIsLeft ? 0 : 1,
                            ContentPos = 2,
                            ShowDialog = true,
                            IsPublicwebdisk = true,
                            RoleName = detailDatas[i].RoleName.Name,
                            RoleColor = GlobalTempVar.Pdata.System.FontColor_MSG,
                            Content = "",
                            Indent = detailDatas[i].DeepIndex * 2
                        };
                        baseList.Add(eventText);
                    }
                }
            }

            //添加最后一个剧本 因为没有“剧情**”来打包，添加在最后
            itemExList.Add(new ItemEx(tempStoryName, (List<EventBase>)baseList.DeepCopy()));

            //后台进程进行添加
            BackgroundWorker worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // ImportText stays true from here until the completion handler clears it. By this
            // point itemExList holds at least one entry, because the last list is stored even when
            // it is empty, and that entry may be nameless.
            GlobalTempVar.ImportText = true;
            worker.DoWork += LoadWorker_DoWork;
            worker.RunWorkerCompleted += LoadWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();

            return true;
        }

        /// <summary>
        /// Runs on the worker thread and inserts itemExList into the story tree, doing control
        /// reads and tree additions through Dispatcher.Invoke. The first item is appended to the
        /// selected story when its name equals that story's text. Otherwise it, like every later
        /// item, becomes a new top-level node, and a jump to it is added to the node that was last
        /// before it, so imported stories are chained in order. Finally the originally selected
        /// story is shown and selected again.
        /// </summary>
        public void LoadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null && !worker.CancellationPending)
            {
                System.Threading.Thread.Sleep(30);
                MapNode map = null;
                var parentMapNode = TempVar.MainForm.GetAllMapNode();
                List<MapNode> mapNodes = StoryTreeControl.GetAllMapNodeList();
                // New ids count up from the highest id in the tree, so the nodes added here get
                // consecutive ids that no existing node uses.
                int StoryID = mapNodes.Max(t => t.Id);    //取得剧情id 确保id 唯一
                int SelectedID = 0;
                //控件只能在界面线程读取; 先把事件列表存回剧情, 之后只改剧情数据, 最后再显示
                this.Dispatcher.Invoke(() =>
                {
                    map = TempVar.MainForm.GetSelectedMapNode();
                    TempVar.MainForm.storyControl.SaveMapInfo();
                    SelectedID = TempVar.MainForm.storyControl.GetCurrentMapNode().Id;
                });

                if (itemExList.Count > 0)
                {
                    ItemEx itemEx = itemExList[0];
                    List<EventBase> detail = (List<EventBase>)itemEx.Tag;
                    // A missing event list ends the work at once, so later items and the final
                    // redisplay are skipped.
                    if (detail == null)
                        return;

                    // Only the first item can merge into the selected story, and only when the
                    // names match exactly, for example when the text starts with a heading equal
                    // to the selected story's title.
                    if (map != null && map.BaseList != null && itemEx.Name == map.Text)
                    {
                        //新内容放在选中节点里, 内容直接放在选中的节点区里
                        map.BaseList.AddRange(detail);

                        //平滑化处理
                        if (!map.IsHard)
                            this.Dispatcher.Invoke(() =>
                            {
                                // Runs only for a story that is not marked IsHard, and on the UI
                                // thread, replacing the combined list with the converted one
                                // before it is displayed.
                                map.BaseList = TempVar.MainForm.eventList.listEasy.MakerModeEasy(map.BaseList);
                            });
                        this.Dispatcher.Invoke(() =>
                        {
                            TempVar.MainForm.eventList.ChangeHardList(map.IsHard, map.BaseList, false);
                        });
                    }
                    else
                    {
                        //创建新节点
                        MapNode newMapNode = new MapNode
                        {
                            Id = ++StoryID,             //取得剧情最大值并自增 确保id 唯一
                            ParentId = 0,
                            Text = (itemEx.Name == "" ? LangClass.GetResourceByKey("TREE_JVQING") + (parentMapNode.ChildNodes.Count + 1) : itemEx.Name),  //如果没有写剧情名字，名字改成“剧情n”
                            BaseList = detail,
                        };

                        // A new node takes hard mode from the selected story, and is hard when no
                        // story with an event list is selected.
                        newMapNode.IsHard = map == null || map.BaseList == null || map.IsHard;
                        // The description is the id padded to three digits, then a full-width
                        // colon and the title; id 7 titled Intro gives 007：Intro.
                        var eventJump = new EventJumpStory()
                        {
                            MapId = newMapNode.Id,
                            IsFadeOut = false,
                            Description = String.Format("{0:D3}", newMapNode.Id) + "：" + newMapNode.Text
                        };

                        //在现有剧情里插入流程跳转条
                        parentMapNode.ChildNodes.Last().BaseList.Add(eventJump);

                        // The jump is added to the previously last node before the new node is
                        // appended, so each new story is reached from the one that came before it.
                        this.Dispatcher.Invoke(() =>
                        {
                            parentMapNode.ChildNodes.Add(newMapNode);
                        });
                    }
                    // After removal, only the items that always become new nodes are left for the
                    // loop below.
                    itemExList.RemoveAt(0);
                }
                //第一个剧本比较特殊:可能追加到以选中的剧情内
                //后续的剧本继续追加
                foreach (var itemEx in itemExList)
                {
                    List<EventBase> detail = (List<EventBase>)itemEx.Tag;
                    if (detail == null)
                        return;

                    // Items after the first always start at a story heading, whose name is checked
                    // to be non-empty, so no default name is needed here.
                    MapNode newMapNode = new MapNode
                    {
                        IsHard = map == null || map.BaseList == null || map.IsHard,
                        Id = ++StoryID,             //取得剧情最大值并自增 确保id 唯一
                        ParentId = 0,
                        Text = itemEx.Name,
                        BaseList = detail,
                    };

                    var eventJump = new EventJumpStory()
                    {
                        MapId = newMapNode.Id,
                        IsFadeOut = false,
                        Description = String.Format("{0:D3}", newMapNode.Id) + "：" + newMapNode.Text
                    };

                    //在现有剧情里插入流程跳转条
                    parentMapNode.ChildNodes.Last().BaseList.Add(eventJump);

                    this.Dispatcher.Invoke(() =>
                    {
                        parentMapNode.ChildNodes.Add(newMapNode);
                    });
                }
                //重新显示原剧情(可能加了流程跳转条)并重建剧情树
                this.Dispatcher.Invoke(() =>
                {
                    MapNode selected = TreeClass.FindNodeByRoot(parentMapNode, SelectedID);
                    // With SelectedID 0 only the redisplay is skipped; the node is still selected
                    // afterwards.
                    if (SelectedID != 0)
                        TempVar.MainForm.eventList.ChangeHardList(selected.IsHard, selected.BaseList);
                    TempVar.MainForm.storyControl.SetSelectMapNode(SelectedID);
                });
            }
        }

        /// <summary>
        /// Raised after DoWork, including when DoWork threw. An exception is shown as an alert;
        /// then the project is marked unsaved, the record caches are cleared, and the current
        /// markers and switches are stored in the user settings. Clearing ImportText here ends the
        /// import state set before the worker started.
        /// </summary>
        public void LoadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                AlertDialog(e.Error.Message);
            ProjectClass.SetUnSaveText();

            MakeClass.ClearRecord();
            SaveUserData();

            GlobalTempVar.ImportText = false;

            //清空缓存
            MakeClass_New.ClearRecord();
        }

        /// <summary>
        /// Copies the four switches and the recent marker lists into the user settings; the
        /// constructor reads those lists back the next time the dialog opens.
        /// </summary>
        public void SaveUserData()
        {
            GlobalStaticVar.UserTR.NameChangeRow = Step2Control.SetNameChangeRowCheckBox.IsChecked.Value;
            GlobalStaticVar.UserTR.UseSetOption = Step2Control.UseSetOptionCheckBox.IsChecked.Value;
            GlobalStaticVar.UserTR.UseSetStory = Step2Control.UseSetStoryCheckBox.IsChecked.Value;
            GlobalStaticVar.UserTR.StoryChangeRow = Step2Control.SetStoryChangeRowCheckBox.IsChecked.Value;
            GlobalStaticVar.UserTR.NameIcons = NameIcons;
            GlobalStaticVar.UserTR.OptionIcons = OptionIcons;
            GlobalStaticVar.UserTR.StoryIcons = StoryIcons;
        }

        /// <summary>
        /// Returns true at the first string that has already appeared, comparing each one against
        /// those seen so far. Unfilled slots of strs_lj stay null and never equal a marker.
        /// Example: for [, |, ], [ it returns true at the fourth entry.
        /// </summary>
        public bool Have_Same_Item(ref string[] strs)
        {
            string[] strs_lj = new string[strs.Length];
            int j = 0;
            foreach (var str in strs)
            {
                if (!strs_lj.Contains(str))
                {
                    strs_lj[j] = str;
                    j++;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a modal message box with the tool title and the given text, and returns its dialog
        /// result; the callers in this class ignore that result.
        /// </summary>
        public bool AlertDialog(string alertstring)
        {
            MessageBoxEx mess = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), alertstring, 1, 3);
            return (bool)mess.ShowDialog();
        }

        /// <summary>
        /// Only at the last step asks whether to save. Yes allows closing only if the file was
        /// written, No allows closing, and cancel or any other answer keeps the window open.
        /// Earlier steps close without asking.
        /// </summary>
        public bool CloseTips()
        {
            if (StepIndex == 3)
            {
                MessageBoxEx mess = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), String.Format(LangClass.GetResourceByKey("DIALOG_SHIFOUBAOCUNGONGCHENG")), 3, 1);
                mess.ShowDialog();

                if (mess.IsOk)
                {
                    // RaiseEvent runs BtnSave_Click synchronously, so SaveData_OK already reflects
                    // the save attempt when it is checked just below.
                    BtnSave.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    if (SaveData_OK)
                        return true;
                    else
                        return false;
                }
                else if (mess.IsNO)
                {
                    return true;
                }
                else if (mess.IsOtherCancel)
                {
                    return false;
                }
                return false;
            }
            else
            {
                return true;
            }
        }



        /// <summary>
        /// Binds the marker combo boxes to the recent lists, and the grid and its role column to
        /// detailDatas and NameList. Code that replaces these collections must bind again, as
        /// BtnOpen_Click does.
        /// </summary>
        private void ImportStoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = "批量导入文本";

            this.Step2Control.SetNameQuickSelectComboBox.ItemsSource = this.NameIcons;
            this.Step2Control.SetOptionQuickSelectComboBox.ItemsSource = this.OptionIcons;
            this.Step2Control.SetStoryQuickSelectComboBox.ItemsSource = this.StoryIcons;
            this.Step4Control.StoryGrid.ItemsSource = this.detailDatas;

            this.Step4Control.NameColumn.ItemsSource = this.NameList;
        }

        /// <summary>
        /// Restores a saved wizard state from an .orgtext2 file holding a serialized Hashtable,
        /// with ImportFileBinder limiting which types may be created. On success it replaces the
        /// collections, rebuilds the role list and rebinds the grid, then jumps to the last step.
        /// Any failure, including a type the binder rejects, only shows the open-failed message.
        /// </summary>
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "蓝帆剧本|*.orgtext2",
                CheckFileExists = true
            };
            if ((bool)openFileDialog.ShowDialog())
            {
                using (FileStream file = new FileStream(openFileDialog.FileName, FileMode.Open))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new ImportFileBinder();
                    try
                    {
                        var hash = formatter.Deserialize(file) as Hashtable;

                        if (hash != null)
                        {
                            // This assignment sets StoryTextChanged, which is cleared again at the
                            // end so that stepping back and forward reuses the loaded rows instead
                            // of parsing the text anew.
                            StoryText = hash["StoryText"].ToString();
                            analysisDatas = hash["analysisDatas"] as ObservableCollection<AnalysisData>;
                            NameList = hash["NameList"] as ObservableCollection<Role>;
                            detailDatas = hash["detailDatas"] as ObservableCollection<DetailData>;
                            Step3Control.NameList = NameList;
                            Step3Control.Names.Clear();
                            for (int i = 0; i < NameList.Count; i++)
                            {
                                // Roles that already have an image path are listed with the 已设置
                                // suffix, the same as after a parse.
                                string temp = NameList[i].ImagePath == "" ? NameList[i].Name : NameList[i].Name + "[已设置]";
                                Step3Control.Names.Add(temp);
                            }
                            Step3Control.NameListBox.SelectedIndex = 0;
                            //更新详情页数据并修改列表
                            Step4Control.NameColumn.ItemsSource = this.NameList;
                            Step4Control.StoryGrid.ItemsSource = this.detailDatas;
                            // Story headings are counted directly because BindingDetailList, which
                            // normally sets StoryCount, does not run on load.
                            StoryCount = detailDatas.Count(item => item.StoryName != "").ToString();

                            BtnNext.Content = "完成";

                            // Jumps straight to the grid step; clearing IconsChanged and
                            // StoryTextChanged keeps a later step-1 Next from parsing again.
                            StepIndex = 3;
                            Step2Control.IconsChanged = false;
                            StoryTextChanged = false;
                        }
                    }
                    catch
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_DAKAISHIBAI"));
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Writes StoryText, analysisDatas, NameList and detailDatas as one Hashtable with
        /// BinaryFormatter, storing null collections as empty ones and overwriting an existing
        /// file. SaveData_OK is cleared first and set only after a successful write, so a cancelled
        /// dialog or a failure leaves it false for CloseTips.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Title = LangClass.GetResourceByKey("TOOL_BAOCUN"),
                FileName = "蓝帆剧本",
                Filter = "(*.orgtext2)|*.orgtext2"
            };
            SaveData_OK = false;
            if ((bool)saveFileDialog.ShowDialog())
            {
                using (FileStream file = new FileStream(saveFileDialog.FileName, FileMode.Create))
                {
                    Hashtable hash = new Hashtable
                    {
                        { "StoryText", StoryText ?? "" },
                        { "analysisDatas", analysisDatas ?? new ObservableCollection<AnalysisData>() },
                        { "NameList", NameList ?? new ObservableCollection<Role>() },
                        { "detailDatas", detailDatas ?? new ObservableCollection<DetailData>() }
                    };
                    BinaryFormatter formatter = new BinaryFormatter();
                    try
                    {
                        formatter.Serialize(file, hash);
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("RELEASE_BAOCUNCHENGGONG"));
                        SaveData_OK = true;
                    }
                    catch
                    {
                        MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_BAOCUNSHIBAI"));
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Steps back one page, never below 0. Leaving the role step copies each role's name,
        /// image, position and offsets into new objects in NameListOld, so that if the next step-1
        /// Next parses again, roles with the same names get their settings back. Leaving the last
        /// step restores the Next caption.
        /// </summary>
        private void BtnPre_Click(object sender, RoutedEventArgs e)
        {
            switch (StepIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    NameListOld.Clear();

                    foreach (Role role in this.NameList)
                    {
                        Role newRole = new Role()
                        {
                            ImagePath = role.ImagePath,
                            Name = role.Name,
                            Position = role.Position,
                            X = role.X,
                            Y = role.Y
                        };
                        NameListOld.Add(newRole);
                    }

                    break;
                case 3:
                    BtnNext.Content = "下一步";
                    break;
            }

            if (StepIndex > 0)
                StepIndex--;

            e.Handled = true;
        }

        /// <summary>
        /// Advances the wizard. From step 0 it only moves on; step 1 validates the markers, updates
        /// the recent lists and parses the text if needed; step 2 builds the grid rows if the parse
        /// changed; step 3 converts the rows and closes. A return inside a case skips the StepIndex
        /// increment at the end, so the page stays put or has been set back to 0.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            switch (StepIndex)
            {
                case 1:
                    // The page size is read here, but the grid is rebuilt only after a new parse,
                    // so changing only the row and column counts does not re-wrap existing grid
                    // rows.
                    RowNum = (int)Step2Control.NumericUpDownRow.Value;
                    ColumnNum = (int)Step2Control.NumericUpDownColume.Value;
                    string[] strs = new string[]
                        {
                        Step2Control.SetNameLeftIcon.Text,
                        Step2Control.SetNameRightIcon.Text,
                        Step2Control.OptionStartTextBox.Text,
                        Step2Control.OptionTextBox.Text,
                        Step2Control.OptionEndTextBox.Text,
                        Step2Control.SetStoryLeftIcon.Text,
                        Step2Control.SetStoryRightIcon.Text
                        };
                    // All seven markers must be non-empty and pairwise different; either failure
                    // keeps the wizard on this step.
                    if (strs.Contains(""))
                    {
                        //存在未设置的识别符
                        AlertDialog("存在未设置的识别符");
                        return;
                    }
                    else if (Have_Same_Item(ref strs))
                    {
                        //存在相同识别符，请修改
                        AlertDialog("存在相同识别符，请修改");
                        return;
                    }
                    //存储始终要将使用的两个设置放在一个位置

                    string tempNameString = Step2Control.SetNameLeftIcon.Text + "," + Step2Control.SetNameRightIcon.Text;
                    string tempOptionString = Step2Control.OptionStartTextBox.Text + "," + Step2Control.OptionTextBox.Text + "," + Step2Control.OptionEndTextBox.Text;
                    string tempStoryString = Step2Control.SetStoryLeftIcon.Text + "," + Step2Control.SetStoryRightIcon.Text;


                    // Remove followed by Insert at 0 moves an existing set to the front without
                    // duplicating it. A new set makes six entries, and the sixth is dropped: with
                    // A to E stored, adding N leaves N, A, B, C, D.
                    NameIcons.Remove(tempNameString);
                    NameIcons.Insert(0, tempNameString);
                    OptionIcons.Remove(tempOptionString);
                    OptionIcons.Insert(0, tempOptionString);
                    StoryIcons.Remove(tempStoryString);
                    StoryIcons.Insert(0, tempStoryString);
                    if (NameIcons.Count > 5)
                    {
                        NameIcons.RemoveAt(5);
                    }
                    if (OptionIcons.Count > 5)
                    {
                        OptionIcons.RemoveAt(5);
                    }
                    if (StoryIcons.Count > 5)
                    {
                        StoryIcons.RemoveAt(5);
                    }
                    //重置快选按钮位置 防止越界
                    Step2Control.SetNameQuickSelectComboBox.SelectedIndex = 0;
                    Step2Control.SetOptionQuickSelectComboBox.SelectedIndex = 0;
                    Step2Control.SetStoryQuickSelectComboBox.SelectedIndex = 0;

                    // Assigned only when trimming changes the text, because the setter marks the
                    // text as changed and would force a new parse.
                    if (StoryText != StoryText.Trim())
                        StoryText = StoryText.Trim();
                    if (StoryText != "")
                    {
                        //是否修改过识别符      文本是否修改过
                        if (Step2Control.IconsChanged || StoryTextChanged)
                        {
                            // Parsing runs again only when the markers or the text changed;
                            // otherwise the earlier rows and the role settings made since then are
                            // kept.
                            NameList.Clear();
                            analysisDatas.Clear();
                            if (Analysis(StoryText))
                            {
                                //将人物记录邦定在第二步的listbox上
                                Step3Control.Names.Clear();
                                for (int i = 0; i < NameList.Count; i++)
                                {
                                    if (NameListOld.Count > 0)
                                    {
                                        // A role in NameListOld with the same name replaces the
                                        // newly parsed one, carrying its earlier settings over.
                                        Role role = NameListOld.FirstOrDefault(old => old.Name == NameList[i].Name);
                                        if (role != null)
                                        {
                                            NameList[i] = role;
                                        }
                                    }
                                    string temp = NameList[i].ImagePath == "" ? NameList[i].Name : NameList[i].Name + "[已设置]";
                                    Step3Control.Names.Add(temp);
                                }
                                Step3Control.NameList = NameList;

                                Step3Control.NameListBox.SelectedIndex = 0;
                                Step2Control.IconsChanged = false;
                                StoryTextChanged = false;
                                // Tells step 2 to rebuild the grid rows from the new parse.
                                AnalysisDataChanged = true;
                            }
                            else
                            {
                                // A failed parse sends the user back to step 0. The change flags
                                // stay set, so the next attempt parses again from cleared lists.
                                StepIndex = 0;
                                return;
                            }
                        }
                    }
                    else
                    {
                        //文本不可为空
                        AlertDialog(LangClass.GetResourceByKey("DIALOG_SHURUWENBENNEIRONG"));
                        StepIndex = 0;
                        return;
                    }
                    break;
                case 2:
                    // The grid is rebuilt only after a new parse, so edits made in the grid
                    // survive going back to the role step and forward again.
                    if (AnalysisDataChanged)
                    {
                        //对话框设置内容邦定第三步
                        BindingDetailList(analysisDatas);
                        //返回设置后的第二个表
                        NameList = Step3Control.NameList;
                        AnalysisDataChanged = false;
                    }
                    BtnNext.Content = "完成";
                    break;
                case 3:
                    // IsComplete lets the Closing handler close without asking. On failure the
                    // wizard stays on step 3, because the increment below stops at 3.
                    if (SaveLoadData())
                    {
                        IsComplete = true;
                        this.Close();
                    }
                    break;
            }

            if (StepIndex < 3)
                StepIndex++;

            e.Handled = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            e.Handled = true;
        }

        /// <summary>
        /// Cancels any close, from the close button or elsewhere, unless the import finished or
        /// CloseTips allows it.
        /// </summary>
        private void ImportStoryWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!IsComplete && !CloseTips())
            {
                e.Cancel = true;
            }
        }

        //只允许剧本文件中出现的数据类型
        internal sealed class ImportFileBinder : SerializationBinder
        {
            /// <summary>
            /// Assemblies of the data classes; any non-generic type defined in one of them is
            /// accepted.
            /// </summary>
            private static readonly Assembly[] DataAssemblies =
            {
                typeof(AnalysisData).Assembly,
                typeof(DetailData).Assembly,
                typeof(Role).Assembly,
                typeof(BGM).Assembly,
                typeof(BGP).Assembly
            };

            /// <summary>
            /// Called by BinaryFormatter for each type named in the stream. A type that cannot be
            /// resolved or is not allowed raises SerializationException, which ends Deserialize and
            /// falls into the open-failed path.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("不支持的数据类型");
                return type;
            }

            /// <summary>
            /// Accepts arrays by their element type; primitives, enums, string, decimal, DateTime,
            /// object and Hashtable; List, ObservableCollection and Nullable whose type arguments
            /// are all allowed; generic types declared inside ObservableCollection; and other
            /// non-generic types from DataAssemblies. ObservableCollection of Role passes because
            /// Role's assembly is listed, while any Dictionary fails, because generic types return
            /// before the assembly check.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(object) || type == typeof(Hashtable))
                    return true;
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    bool knownDefinition = definition == typeof(List<>)
                        || definition == typeof(ObservableCollection<>)
                        || definition == typeof(Nullable<>)
                        || definition.DeclaringType == typeof(ObservableCollection<>);
                    return knownDefinition && type.GetGenericArguments().All(IsAllowed);
                }
                return DataAssemblies.Contains(type.Assembly);
            }
        }
    }
}

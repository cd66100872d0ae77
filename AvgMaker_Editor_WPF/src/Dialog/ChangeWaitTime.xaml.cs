/*
 * Rewrites one number across every event in the story tree after the user confirms it. The
 * constructor flag picks the mode. That flag decides the title, the prompt text, and which event
 * code and parameter slot get rewritten. Loaded fills in the labels and a default of 10. The
 * confirm click asks for confirmation, stores Isok and WaitTime, then runs ChangeEvent.
 * ChangeEvent edits the events, rebuilds the visible event list of the selected node, marks the
 * project unsaved and reports how many events changed. Callers can read Isok and WaitTime after
 * the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure;
using AvgMaker_Editor_WPF.Root;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.MessageBox;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// ChangeWaitTime.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeWaitTime : BaseWindow
    {

        /// <summary>
        /// Becomes true only once the user accepts the confirmation prompt; cancelling or declining
        /// leaves it false.
        /// </summary>
        bool isok;
        /// <summary>
        /// Set once from the constructor; every later branch in this class reads it to choose
        /// between the two modes.
        /// </summary>
        bool isMove;
        int waitTime;

        public ChangeWaitTime(bool ismove)
        {
            InitializeComponent();

            IsMove = ismove;
        }


        public bool Isok
        {
            get { return isok; }
            set { isok = value; }
        }

        public bool IsMove
        {
            get { return isMove; }
            set { isMove = value; }
        }

        public int WaitTime
        {
            get { return waitTime; }
            set { waitTime = value; }
        }


        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        /// <summary>
        /// Confirm handler: prompt, record the value, apply it to all events, then close in every
        /// path.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (IsMove)
                {
                    // The prompt's last flag (.Value) is false when the user declines; the window
                    // then closes with no change.
                    if (!MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("QUEDINGJINAGSUOYOUDEYIDONGTUPIANSHIJDEYIDONG") + ui_wait.Value.ToString() + LangClass.GetResourceByKey("HARD_ZHEN") + "?", 1, 4, false, "", "", "").Value)
                    {
                        this.Close();
                        return;
                    }
                    Isok = true;
                    // Read after the prompt, so the number applied is the same one shown in the
                    // question.
                    WaitTime = (int)this.ui_wait.Value;
                }
                else
                {
                    if (!MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("QUEDINGJIANGSUOSUOYOUDENGDAISHIJIANDESHIJANXIUGAIWEI") + ui_wait.Value.ToString() + LangClass.GetResourceByKey("HARD_ZHEN") + "?", 1, 4, false, "", "", "").Value)
                    {
                        this.Close();
                        return;
                    }
                    Isok = true;
                    WaitTime = (int)this.ui_wait.Value;
                }
                ChangeEvent();
                this.Close();
            }
            catch (Exception ee)
            {
                // Any exception lands here, including one thrown partway through ChangeEvent.
                // Events already rewritten keep their new value, so the project is still marked
                // unsaved before the message is shown.
                ProjectClass.SetUnSaveText();
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), ee.Message, 1, 3, false, "", "", "");
                this.Close();
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsMove)
            {
                LblTitle = LangClass.GetResourceByKey("PILIANGXIUGAIYIDONGTUPZHENSHU");
                txb_waittime.Text = LangClass.GetResourceByKey("YIDONGSHIJIAN");
            }
            else
            {
                LblTitle = LangClass.GetResourceByKey("PILIANGXIUGAIDENGDAI");
                txb_waittime.Text = LangClass.GetResourceByKey("DENGDAID");
            }


            // Reset on every load, so a previous run's value is not carried over.
            this.ui_wait.Value = 10;
        }

        /// <summary>
        /// Walks every MapNode's BaseList and writes WaitTime as a string into matching events. It
        /// counts each event it writes, then refreshes the event list and reports the total.
        /// </summary>
        private void ChangeEvent()
        {
            int count = 0;
            List<MapNode> l = StoryTreeControl.GetAllMapNodeList();

            for (int i = 0; i < l.Count; i++)
            {
                // Nodes without an event list and null entries in a list are skipped rather than
                // failing.
                if (l[i].BaseList != null)
                {
                    for (int j = 0; j < l[i].BaseList.Count; j++)
                    {
                        EventBase n = l[i].BaseList[j];

                        if (n != null)
                        {
                            if (IsMove == true)
                            {
                                if ((int)n.Code == 402)
                                {

                                    // Overwrites parameter slot 9 of each event whose code is 402;
                                    // slot 0 of code 210 is used in the other mode.
                                    n.Parameter[9] = WaitTime.ToString();
                                    count += 1;
                                }
                            }
                            else
                            {
                                if ((int)n.Code == 210)
                                {
                                    n.Parameter[0] = WaitTime.ToString();
                                    count += 1;
                                }
                            }
                        }
                    }
                }
            }

            // The current selection is read before ChangeHardList runs so it can be put back
            // afterwards.
            int Index = 0;
            if (GlobalTempVar.Pdata.HardMode)
            {
                Index = TempVar.MainForm.eventList.listHard.GetSelectIndex();
            }
            else
            {
                Index = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            }

            MapNode _Nod = TempVar.MainForm.storyControl.GetSelectedMapNode();

            // Reloads the visible list from the selected node so edited parameters show. If no
            // node is selected, _Nod is null and the exception goes to Button_Click's catch.
            TempVar.MainForm.eventList.ChangeHardList(GlobalTempVar.Pdata.HardMode, _Nod.BaseList, false);

            // Only a positive index is restored; 0 or -1 is left as the rebuilt list sets it.
            if (Index > 0)
            {
                if (GlobalTempVar.Pdata.HardMode)
                {
                    TempVar.MainForm.eventList.listHard.listHard.SelectedIndex = Index;
                }
                else
                {
                    TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex = Index;
                }
            }

            ProjectClass.SetUnSaveText();

            // Reports the count, e.g. three matching events across two nodes gives 3.
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("YICHENGGONGXIUGAI") + count.ToString() + LangClass.GetResourceByKey("TIAOSHIJIAN"), 1, 3, false, "", "", "");
        }
    }
}

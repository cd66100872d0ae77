/*
 * Finds and replaces text in the editor's event data, and the scope index chosen in selectContent
 * picks where it looks. Index 0 runs Replace over the events of every map node, 1 runs ReplaceNode
 * over the node that was selected when the dialog opened, and any other index runs ReplaceUI over
 * the Print and Comment events of each CUIList entry. Five checkboxes choose which event kinds are
 * touched. Their states are stored per scope in GlobalTempVar.IsReplaceList, together with the
 * last scope, search text and senior flag, so the next dialog can restore them. Each replace
 * method counts the fields it changed, shows the count, calls ProjectClass.SetUnSaveText when
 * anything changed and closes the window. Single-character keys go through ReplaceT so that
 * backslash escape sequences stay intact.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Web.UI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using AvgMaker_Editor_WPF.Root;
using BrineLin;

namespace AvgMaker_Editor_WPF.Dialog
{
    public partial class ReplaceWin : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// 所有节点
        /// </summary>
        List<MapNode> mapList;
        /// <summary>
        /// 当前节点
        /// </summary>
        MapNode currentMI;
        /// <summary>
        /// 代理
        /// </summary>
        /// <param name="eventList"></param>
        public delegate void DelegateHardInit(List<EventBase> eventList);
        /// <summary>
        /// 高难度节点代理
        /// </summary>
        public DelegateHardInit UpdateHardInit;
        /// <summary>
        /// 代理
        /// </summary>
        /// <param name="eventList"></param>
        public delegate void DelegateEasyInit(List<EventBase> eventList);
        /// <summary>
        /// 普通代理
        /// </summary>
        public DelegateEasyInit UpdateEasyInit;
        /// <summary>
        /// 初始化
        /// </summary>
        public ReplaceWin()
        {
            // InitializeComponent must run first because everything after it reads named controls
            // such as selectContent. mapList and currentMI, read just below, are fetched only
            // once, when the dialog opens. Replace and ReplaceNode work on them, not on anything
            // selected later.
            this.InitializeComponent();

            //遍历所有节点数据
            mapList = GetVar.GetAllTreeMapNode();
            //选中节点
            currentMI = TempVar.MainForm.storyControl.GetSelectedMapNode();
            // The scope flags are seeded only when nothing has been stored yet, so states saved by
            // an earlier dialog survive. Each key is a selectContent index. Each array holds five
            // 0/1 flags in the order cbText, cbQipao, cbWenzi, cbZhushi, cbZifuStr, which both
            // IsSelectCheck and IsCheckIndex depend on.
            if(GlobalTempVar.IsReplaceList == null || GlobalTempVar.IsReplaceList.Count ==0)
            {
                // A fresh dictionary replaces a null one, and an empty one is replaced too, so the
                // three keys below are always present after this block.
                GlobalTempVar.IsReplaceList = new Dictionary<int, int[]>();
                // Scope 0 defaults to the text and bubble boxes checked, the same defaults Ischeck
                // applies without saved state.
                int[] ints = { 1, 1, 0, 0, 0 };
                GlobalTempVar.IsReplaceList.Add(0, ints);
                // Scope 1 gets the same text-and-bubble default as scope 0.
                int[] ints1 = { 1, 1, 0, 0, 0 };
                GlobalTempVar.IsReplaceList.Add(1, ints1);
                // Scope 2 defaults to the comment and string boxes, the only two event kinds
                // ReplaceUI handles.
                int[] ints2 = { 0, 0, 0, 1, 1 };
                GlobalTempVar.IsReplaceList.Add(2, ints2);
            }
           
            // Restores the scope of the previous replace. IsCheckIndex writes BeforeSerachIndex
            // after every replace click.
            selectContent.SelectedIndex = GlobalTempVar.BeforeSerachIndex;
            // Ischeck runs explicitly so the checkboxes match the restored index even when setting
            // SelectedIndex raises no selection change.
            Ischeck(); 
        }

        /// <summary>
        /// 判断空勾选
        /// </summary>
        private void Ischeck()
        {
            // IsReplaceCheck becomes true once a replace click has saved states through
            // IsCheckIndex. Until then, fixed defaults per scope are applied instead of stored
            // flags.
            if (GlobalTempVar.IsReplaceCheck)
            {
                IsSelectCheck( );
            }
            else {
                // Scopes 0 and 1 work on story events, so text and bubble are their defaults.
                // Every other index, including -1 for no selection, takes the branch below.
                if (selectContent.SelectedIndex == 0 || selectContent.SelectedIndex == 1)
                {
                    // When cbText is still null, the defaults are not applied and the checkbox
                    // states stay as they are.
                    if (cbText != null)
                    {
                        cbText.IsChecked = true;
                        cbQipao.IsChecked = true;
                        cbWenzi.IsChecked = false;
                        cbZhushi.IsChecked = false;
                        cbZifuStr.IsChecked = false;

                    }
                }
                else
                {
                    if (cbText != null)
                    {
                        // For the interface scope only the comment and string boxes are checked,
                        // which matches the scope 2 defaults seeded in the constructor.
                        cbText.IsChecked = false;
                        cbQipao.IsChecked = false;
                        cbWenzi.IsChecked = false;
                        cbZhushi.IsChecked = true;
                        cbZifuStr.IsChecked = true;

                    }
                }
            }
            
        }
        /// <summary>
        /// 勾选保存的选项
        /// </summary>
        private void IsSelectCheck()
        {
            // An index without a stored entry, such as -1, leaves every checkbox unchanged.
            if (GlobalTempVar.IsReplaceList.ContainsKey(selectContent.SelectedIndex))
            {
                // Each array position drives one checkbox: 0 unchecks it and any other value
                // checks it. The positions must follow the order IsCheckIndex writes, and position
                // 0 is cbText.
                if (GlobalTempVar.IsReplaceList[selectContent.SelectedIndex][0] == 0)
                {
                    cbText.IsChecked = false;
                }
                else
                {
                    cbText.IsChecked = true;
                }
                // Position 1 drives the bubble box cbQipao.
                if (GlobalTempVar.IsReplaceList[selectContent.SelectedIndex][1] == 0)
                {
                    cbQipao.IsChecked = false;
                }
                else 
                {
                    cbQipao.IsChecked = true;
                }
                // Position 2 drives cbWenzi, which covers both choice events and TextDif choices
                // in Replace.
                if (GlobalTempVar.IsReplaceList[selectContent.SelectedIndex][2] == 0)
                {
                    cbWenzi.IsChecked = false;
                }
                else
                {
                    cbWenzi.IsChecked = true; 
                }
                // Position 3 drives the comment box cbZhushi.
                if (GlobalTempVar.IsReplaceList[selectContent.SelectedIndex][3] == 0)
                {
                    cbZhushi.IsChecked = false;
                }
                else 
                {
                    cbZhushi.IsChecked = true; 
                }
                // Position 4 drives the string box cbZifuStr, which covers Print events.
                if (GlobalTempVar.IsReplaceList[selectContent.SelectedIndex][4] == 0)
                {
                    cbZifuStr.IsChecked = false;
                }
                else
                {
                    cbZifuStr.IsChecked = true;
                }
            }
        }
 
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling IsCheckIndex, so checkbox changes made in this session are
            // not stored and the event data is untouched.
            this.Close();
        }

        /// <summary>
        /// 单个替换
        /// </summary>
        private void btnRelace_Click(object sender, RoutedEventArgs e)
        {
            // The scope picks the target: 0 scans every map node, 1 scans only currentMI, and
            // anything else scans the interface event lists. Passing false tells each method to
            // stop after the first field it changes.
            if (selectContent.SelectedIndex == 0)
            {
                Replace(false);
            }
            else if(selectContent.SelectedIndex == 1)
            {
                ReplaceNode(false);
            }
            else
            {
                ReplaceUI(false);
            }
            // This runs after the replace method has already called Close, or after it returned
            // early on an empty key. It only reads checkbox values and writes globals, so the
            // states are saved in either case. Passing true makes the next Ischeck restore these
            // states instead of the defaults.
            IsCheckIndex(true);
        }
        /// <summary>
        /// 全部替换
        /// </summary>
        private void btnRelaceAll_Click(object sender, RoutedEventArgs e)
        {
            // Same dispatch as the single replace, but true lets every matching field in the scope
            // be changed.
            if (selectContent.SelectedIndex == 0)
            {
                Replace(true);
            }
            else if (selectContent.SelectedIndex == 1)
            {
                ReplaceNode(true);
            }
            else 
            {
                ReplaceUI(true);
            }
            // Saves the checkbox states the same way as after a single replace.
            IsCheckIndex(true);
        }
        /// <summary>
        /// 勾选状态保存
        /// </summary>
        /// <param name="flag"></param>
        private void IsCheckIndex(bool flag)
        {
            // Packs the five checkbox states into 0/1 flags in the fixed order that IsSelectCheck
            // reads back: cbText, cbQipao, cbWenzi, cbZhushi, cbZifuStr.
            int[] ints = new int[5];
            // Each cast requires IsChecked to hold a value. All five boxes are read
            // unconditionally, including the ones disabled for scope 2.
            if ((bool)cbText.IsChecked)
            {
                ints[0] = 1;
            }
            else
            {
                ints[0] = 0;
            }
            if ((bool)cbQipao.IsChecked)
            {
                ints[1] = 1;
            }
            else 
            {
                ints[1] = 0; 
            }
            if ((bool)cbWenzi.IsChecked)
            {
                ints[2] = 1;
            }
            else
            {
                ints[2] = 0;
            }
            if ((bool)cbZhushi.IsChecked)
            {
                ints[3] = 1;
            }
            else
            {
                ints[3] = 0; 
            }
            if ((bool)cbZifuStr.IsChecked)
            {
                ints[4] = 1;
            }
            else 
            {
                ints[4] = 0;
            }
            // Only a scope that already has a key is updated. An index without one, such as -1,
            // stores nothing and leaves the existing entries as they are.
            if (GlobalTempVar.IsReplaceList.ContainsKey(selectContent.SelectedIndex))
            {
                GlobalTempVar.IsReplaceList[selectContent.SelectedIndex] = ints;
            }
            // The scope is saved even when no flags were stored. Setting IsReplaceCheck to flag,
            // which is true at both call sites, switches Ischeck over to stored flags.
            GlobalTempVar.BeforeSerachIndex = selectContent.SelectedIndex;
            GlobalTempVar.IsReplaceCheck = flag;
        }

        /// <summary>
        /// 文本替换
        /// </summary>
        public void Replace(bool isAll=true)
        {
            //获取需要替换内容
            string oldKey = txtContent.Text;
            // String.Replace throws on an empty old value, and IndexOf would report an empty key
            // as found in every field. So the method shows a notice and returns without saving the
            // search text or closing the dialog.
            if (oldKey == "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                LangClass.GetResourceByKey("COMMON_TISHI"),
                LangClass.GetResourceByKey("DIALOG_TIHUANWEIKONG"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
                return;
            }
            //替换字符串
            string newKey = txtReContent.Text;
            //保存替换字符串的值
            GlobalTempVar.BeforeSerachText = oldKey;
            // The search text and senior flag are stored before scanning so that Window_Loaded can
            // restore them in the next dialog. A null IsChecked is stored as false.
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && (bool)cbSenior.IsChecked;
            // //執行替換次數
            int i = 0;
            // i counts changed fields, not occurrences. For example, content "abab" with key "ab"
            // adds one to i. picnameReplaced limits the Picname pass further down to a single run
            // per call.
            bool picnameReplaced = false;
            // Nodes are visited in mapList order. In single mode, the check after each node's
            // event loop stops the search at the first node where something changed.
            for (int nIndex = 0; nIndex < mapList.Count; nIndex++)
            {
                // Nodes with a null or empty event list are skipped.
                if (mapList[nIndex].BaseList != null && mapList[nIndex].BaseList.Count > 0)
                {
                    for (int eventIndex = 0; eventIndex < mapList[nIndex].BaseList.Count; eventIndex++)
                    {

                        EventBase eventbase = mapList[nIndex].BaseList[eventIndex];
                        // Only these six event codes are handled, and every other event is passed
                        // over. At most one of the six typed variables below becomes non-null for
                        // a given event.
                        if (eventbase.Code == EventID.Text || eventbase.Code == EventID.SendChatDialog || eventbase.Code == EventID.TextSelect || eventbase.Code == EventID.Print || eventbase.Code == EventID.Comment || eventbase.Code == EventID.TextDif)
                        {
                            EventText eventText = null;
                            EventSendAirBubble eventBubble = null;
                            EventTextChoice eventSelct = null;
                            EventString eventString = null;
                            EventComment eventComment = null;
                            EventTextDif textDif = null;
                            if (eventbase.Code == EventID.Text)
                            {
                                // A direct cast throws if an event's runtime type does not match
                                // its code. The as casts instead leave the variable null, which
                                // skips that branch.
                                eventText = (EventText)eventbase;
                            }
                            if (eventbase.Code == EventID.SendChatDialog)
                            {
                                eventBubble = eventbase as EventSendAirBubble;
                            }
                            if (eventbase.Code == EventID.TextSelect)
                            {
                                eventSelct = (EventTextChoice)eventbase;
                            }
                            if (eventbase.Code == EventID.TextDif)
                            {
                                textDif = (EventTextDif)eventbase;
                            }
                            if (eventbase.Code == EventID.Print)
                            {
                                eventString = eventbase as EventString;
                            }
                            if (eventbase.Code == EventID.Comment)
                            {
                                eventComment = (EventComment)eventbase;
                            }

                            // The text used for matching is read through the parameter index that
                            // belongs to the event's code. Unless the senior box is checked, it is
                            // reduced as described below, but the replacement is always applied to
                            // the raw Content field.
                            int parameter = EventNewClass.GetEventIteMsg(eventbase.Code).Parameter;
                            //获取选定数据
                            string message = eventbase.GetParameterContentById(parameter);
                            //不阔以
                            if (!cbSenior.IsChecked.HasValue || !(bool)cbSenior.IsChecked)
                            {
                                //去除所有属性，仅保留文本
                                GameMessageString.TextAToNull(ref message);
                            }
                            // Text events test their content against message and their role name
                            // against its raw value. Each changed field adds one to i.
                            if (eventText != null)
                            {
                                if (cbText.IsChecked.Value)
                                {//文本
                                    if (message.IndexOf(oldKey) >= 0)
                                    {
                                        
                                        // A one-character key goes through ReplaceT, so characters
                                        // inside escape sequences are not changed. A longer key
                                        // uses String.Replace on the whole raw content, escape
                                        // sequences included.
                                        if(oldKey.Length == 1)
                                        {
                                            eventText.Content = ReplaceT(eventText.Content, oldKey, newKey);
                                        }
                                        else 
                                        {
                                            string newValue = eventText.Content.Replace(oldKey, newKey);
                                            eventText.Content = newValue;
                                        }
                                        i++;
                                        // This break leaves the event loop, so in single mode the
                                        // role name is not checked once the content has changed.
                                        if (!isAll) break;
                                    }
                                    // RoleName is matched on its raw value without the senior
                                    // stripping, and it always uses String.Replace, even for
                                    // one-character keys.
                                    if (eventText.RoleName.IndexOf(oldKey) >= 0)
                                    {
                                        string newValue = eventText.RoleName.Replace(oldKey, newKey);
                                        eventText.RoleName = newValue;
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }
                            if (eventBubble != null)
                            {
                                if (cbQipao.IsChecked.Value)
                                {//气泡
                                    // Only bubbles whose MessageType is 1 are searched. Bubbles of
                                    // any other type are left alone even when the bubble box is
                                    // checked.
                                    if (eventBubble.MessageType==1)
                                    {
                                        if (message.IndexOf(oldKey) >= 0)
                                        {
                                            
                                            if (oldKey.Length == 1)
                                            {
                                                // Bubble content follows the same one-character rule
                                                // as text content.
                                                eventBubble.MessageConten = ReplaceT(eventBubble.MessageConten, oldKey, newKey);
                                            }
                                            else
                                            {
                                                string newValue = eventBubble.MessageConten.Replace(oldKey, newKey);
                                                eventBubble.MessageConten = newValue;
                                            }
                                            i++;
                                            if (!isAll) break;
                                        }
                                        // The bubble name is matched on its raw value, not on
                                        // message, and a change to it counts as a separate field.
                                        if (eventBubble.Name.IndexOf(oldKey) >= 0)
                                        {
                                            string newValue = eventBubble.Name.Replace(oldKey, newKey);
                                            eventBubble.Name = newValue;
                                            // Besides renaming the bubble, the key is also
                                            // replaced in the first element of every
                                            // UserRm.Picname entry that contains it, once per run.
                                            if (GlobalTempVar.Pdata.UserRm.Picname != null && !picnameReplaced)
                                            {
                                                picnameReplaced = true;
                                                int j = 0;
                                                // Only the first element of each Picname entry is
                                                // tested and rewritten in place. The other elements
                                                // of an entry are not touched.
                                                while (j < GlobalTempVar.Pdata.UserRm.Picname.Count)
                                                {
                                                    if (GlobalTempVar.Pdata.UserRm.Picname[j][0].IndexOf(oldKey) >= 0)
                                                    {
                                                        GlobalTempVar.Pdata.UserRm.Picname[j][0] = GlobalTempVar.Pdata.UserRm.Picname[j][0].Replace(oldKey, newKey);
                                                    }
                                                    j++;
                                                }
                                            }

                                            i++;
                                            if (!isAll) break;
                                        }
                                    }
                                }

                            }
                            // This block is guarded only by the checkbox. Because a single event
                            // has one code, it handles either a choice event or a TextDif event,
                            // never both.
                            if (cbWenzi.IsChecked.Value)
                            {//文字
                                if (eventSelct != null)
                                {
                                    if (message.IndexOf(oldKey) >= 0)
                                    {

                                        if (oldKey.Length == 1)
                                        {
                                            // Choice content follows the same one-character rule
                                            // as text content.
                                            eventSelct.Content = ReplaceT(eventSelct.Content, oldKey, newKey);
                                        }
                                        else
                                        {
                                            string newValue = eventSelct.Content.Replace(oldKey, newKey);
                                            eventSelct.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                                // The empty list is only a placeholder. The event's own list
                                // replaces it when textDif is set.
                                List<string> list = new List<string>();
                                if (textDif != null)
                                {
                                    // The list is changed in place, and every choice gets plain
                                    // String.Replace, even for one-character keys. Each choice
                                    // that contains the key is added to i.
                                    list = textDif.TextDifChoice;
                                    for (int j = 0; j < list.Count; j++)
                                    {
                                        if (list[j].IndexOf(oldKey) >= 0) i++;
                                        string newValue = list[j].Replace(oldKey, newKey);
                                        list[j] = newValue;
                                    }
                                    textDif.TextDifChoice = list;
                                    // Breaks only when a choice of this event matched.
                                    if (!isAll && i > 0) break;
                                }
                            }
                            // Print events test their raw Content with Contains, not message, so
                            // the senior box has no effect on them.
                            if (eventString != null)
                            {
                                if (cbZifuStr.IsChecked.Value)
                                {//字符串
                                    if (eventString.Content.Contains(oldKey))
                                    {
                                        if (oldKey.Length == 1)
                                        {
                                            eventString.Content = ReplaceT(eventString.Content, oldKey, newKey);
                                        }
                                        else 
                                        {
                                            string newValue = eventString.Content.Replace(oldKey, newKey);
                                            eventString.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }

                            // Comment events are matched on message, like text events, and the
                            // change is applied to the raw Content.
                            if (eventComment != null)
                            {
                                if (cbZhushi.IsChecked.Value)
                                {//注释
                                    if (message.IndexOf(oldKey) >= 0)
                                    {

                                        if (oldKey.Length == 1)
                                        {
                                            eventComment.Content = ReplaceT(eventComment.Content, oldKey, newKey);
                                        }
                                        else 
                                        {
                                            string newValue = eventComment.Content.Replace(oldKey, newKey);
                                            eventComment.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }
                        }
                    }
                    // This is the outer stop for single mode: once any field has changed, the
                    // remaining nodes are skipped. In all mode, every node is scanned.
                    if (!isAll && i > 0) break;
                }
            }
            //更新被选中文件
            MapNode nodes = mapList.Find(t => (t.Id == GetVar.GetSelectedMapID()));
            // The node of the currently selected map is looked up by ID and its event list is
            // passed to a delegate. A null result skips that step.
            if (nodes != null)
            {
                if (nodes.IsHard)
                {
                    // UpdateHardInit and UpdateEasyInit are public fields that whoever opens the
                    // dialog must assign. The IsHard flag picks which one receives the list.
                    UpdateHardInit(nodes.BaseList);
                }
                else
                {
                    UpdateEasyInit(nodes.BaseList);
                }
            }
            // The count is shown even when it is 0, which tells the user that nothing matched.
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    LangClass.GetResourceByKey("COMMON_TISHI"),
                    string.Format(LangClass.GetResourceByKey("DIALOG_TIHUANWANGONG") + "{0}" + LangClass.GetResourceByKey("DIALOG_CHU"), i), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
            // SetUnSaveText is called only when at least one field changed.
            if (i > 0)
            {
                ProjectClass.SetUnSaveText();
            }
            // Closing here means each replace needs a new dialog. The click handler still saves
            // the checkbox states afterwards.
            this.Close();
        }
        /// <summary>
        /// 界面文本替换
        /// </summary>
        /// <param name="isAll"></param>
        public void ReplaceUI(bool isAll = true)
        {
            //获取需要替换内容
            string oldKey = txtContent.Text;
            // Same empty-key guard as in Replace: nothing is saved and the dialog stays open.
            if (oldKey == "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                LangClass.GetResourceByKey("COMMON_TISHI"),
                LangClass.GetResourceByKey("DIALOG_TIHUANWEIKONG"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
                return;
            }
            //替换字符串
            string newKey = txtReContent.Text;
            //保存替换字符串的值
            GlobalTempVar.BeforeSerachText = oldKey;
            // Stores the search text and senior flag exactly as Replace does, so both scopes share
            // the restored values.
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && (bool)cbSenior.IsChecked;
            // //執行替換次數
            int i = 0;
            // Scans every entry of GlobalTempVar.Pdata.System.CUIList. Each entry has two event
            // lists, AfterEvent and LoadEvent, which are searched in that order with the same
            // rules.
            for (int nIndex = 0; nIndex < GlobalTempVar.Pdata.System.CUIList.Count; nIndex++)
            {
                // A null or empty AfterEvent list is skipped, and LoadEvent is still checked
                // afterwards.
                if (GlobalTempVar.Pdata.System.CUIList[nIndex].AfterEvent != null && GlobalTempVar.Pdata.System.CUIList[nIndex].AfterEvent.Count > 0)
                {
                    for (int eventIndex = 0; eventIndex < GlobalTempVar.Pdata.System.CUIList[nIndex].AfterEvent.Count; eventIndex++)
                    {

                        EventBase eventbase = GlobalTempVar.Pdata.System.CUIList[nIndex].AfterEvent[eventIndex];
                        // Only Print and Comment events are handled here, the two kinds whose
                        // boxes stay enabled for this scope.
                        if (eventbase.Code == EventID.Print || eventbase.Code == EventID.Comment)
                        {
                            EventString eventString = null;
                            EventComment eventComment = null;
                            if (eventbase.Code == EventID.Print)
                            {
                                eventString = eventbase as EventString;
                            }
                            if (eventbase.Code == EventID.Comment)
                            {
                                eventComment = (EventComment)eventbase;
                            }

                            // message is built as in Replace, but only comment events use it.
                            // Print events test their raw Content.
                            int parameter = EventNewClass.GetEventIteMsg(eventbase.Code).Parameter;
                            //获取选定数据
                            string message = eventbase.GetParameterContentById(parameter);
                            //不阔以
                            if (!cbSenior.IsChecked.HasValue || !(bool)cbSenior.IsChecked)
                            {
                                //去除所有属性，仅保留文本
                                GameMessageString.TextAToNull(ref message);
                            }
                            if (eventString != null)
                            {
                                if (cbZifuStr.IsChecked.Value)
                                {//字符串
                                    // Contains on the raw content means the senior box does not
                                    // change how strings match.
                                    if (eventString.Content.Contains(oldKey))
                                    {
                                        if (oldKey.Length == 1)
                                        {
                                            eventString.Content = ReplaceT(eventString.Content, oldKey, newKey);
                                        }
                                        else
                                        {
                                            string newValue = eventString.Content.Replace(oldKey, newKey);
                                            eventString.Content = newValue;
                                        }
                                        i++;
                                        // This break leaves only the AfterEvent loop of the
                                        // current entry.
                                        if (!isAll) break;
                                    }
                                }
                            }

                            if (eventComment != null)
                            {
                                if (cbZhushi.IsChecked.Value)
                                {//注释
                                    // Comment events are matched on message, and the change is
                                    // applied to the raw Content.
                                    if (message.IndexOf(oldKey) >= 0)
                                    {

                                        if (oldKey.Length == 1)
                                        {
                                            eventComment.Content = ReplaceT(eventComment.Content, oldKey, newKey);
                                        }
                                        else
                                        {
                                            string newValue = eventComment.Content.Replace(oldKey, newKey);
                                            eventComment.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The LoadEvent list of the same entry is searched next, with the same rules and
                // the same counter.
                if (GlobalTempVar.Pdata.System.CUIList[nIndex].LoadEvent != null && GlobalTempVar.Pdata.System.CUIList[nIndex].LoadEvent.Count > 0)
                {
                    for (int eventIndex = 0; eventIndex < GlobalTempVar.Pdata.System.CUIList[nIndex].LoadEvent.Count; eventIndex++)
                    {

                        EventBase eventbase = GlobalTempVar.Pdata.System.CUIList[nIndex].LoadEvent[eventIndex];
                        if (eventbase.Code == EventID.Print || eventbase.Code == EventID.Comment)
                        {
                            EventString eventString = null;
                            EventComment eventComment = null;
                            if (eventbase.Code == EventID.Print)
                            {
                                eventString = eventbase as EventString;
                            }
                            if (eventbase.Code == EventID.Comment)
                            {
                                eventComment = (EventComment)eventbase;
                            }

                            int parameter = EventNewClass.GetEventIteMsg(eventbase.Code).Parameter;
                            //获取选定数据
                            string message = eventbase.GetParameterContentById(parameter);
                            //不阔以
                            if (!cbSenior.IsChecked.HasValue || !(bool)cbSenior.IsChecked)
                            {
                                //去除所有属性，仅保留文本
                                GameMessageString.TextAToNull(ref message);
                            }
                            if (eventString != null)
                            {
                                if (cbZifuStr.IsChecked.Value)
                                {//字符串
                                    // Same raw Contains test as for AfterEvent strings.
                                    if (eventString.Content.Contains(oldKey))
                                    {
                                        if (oldKey.Length == 1)
                                        {
                                            eventString.Content = ReplaceT(eventString.Content, oldKey, newKey);
                                        }
                                        else
                                        {
                                            string newValue = eventString.Content.Replace(oldKey, newKey);
                                            eventString.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }

                            if (eventComment != null)
                            {
                                if (cbZhushi.IsChecked.Value)
                                {//注释
                                    // Same message-based test as for AfterEvent comments.
                                    if (message.IndexOf(oldKey) >= 0)
                                    {

                                        if (oldKey.Length == 1)
                                        {
                                            eventComment.Content = ReplaceT(eventComment.Content, oldKey, newKey);
                                        }
                                        else
                                        {
                                            string newValue = eventComment.Content.Replace(oldKey, newKey);
                                            eventComment.Content = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The single-mode stop runs only after both lists of the current entry have been
                // scanned.
                if (!isAll && i > 0) break;
            }
            // Unlike Replace and ReplaceNode, no delegate is invoked here. Only the count is
            // shown.
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                                LangClass.GetResourceByKey("COMMON_TISHI"),
                                string.Format(LangClass.GetResourceByKey("DIALOG_TIHUANWANGONG") + "{0}" + LangClass.GetResourceByKey("DIALOG_CHU"), i), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
            // SetUnSaveText is called only when at least one interface event changed.
            if (i > 0)
            {
                ProjectClass.SetUnSaveText();
            }
            // Closes the dialog as the other replace methods do.
            this.Close();
        }

        /// <summary>
        /// 只作用当前节点的数据
        /// </summary>
        public void ReplaceNode(bool isAll = true)
        {
            //获取需要替换内容
            string oldKey = txtContent.Text;
            // Same empty-key guard as in Replace: nothing is saved and the dialog stays open.
            if (oldKey == "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                LangClass.GetResourceByKey("COMMON_TISHI"),
                LangClass.GetResourceByKey("DIALOG_TIHUANWEIKONG"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
                return;
            }
            //替换字符串
            string newKey = txtReContent.Text;
            //保存替换字符串的值
            GlobalTempVar.BeforeSerachText = oldKey;
            // Stores the search text and senior flag for the next dialog, as Replace does.
            GlobalTempVar.BeforeSerachHigh = cbSenior.IsChecked.HasValue && (bool)cbSenior.IsChecked;
            // //執行替換次數
            int i = 0;
            // i counts changed fields. picnameReplaced limits the Picname pass to one run per
            // call, as in Replace.
            bool picnameReplaced = false;
            // Works only on currentMI, the node selected when the dialog was created. If that node
            // is null or has no events, the count stays 0, which is still reported before the
            // dialog closes.
            if (currentMI != null && currentMI.BaseList != null && currentMI.BaseList.Count > 0)
            {
                for (int eventIndex = 0; eventIndex < currentMI.BaseList.Count; eventIndex++)
                {

                    EventBase eventbase = currentMI.BaseList[eventIndex];
                    // The per-event rules are the same as in Replace. Only the loop over nodes is
                    // absent.
                    if (eventbase.Code == EventID.Text || eventbase.Code == EventID.SendChatDialog || eventbase.Code == EventID.TextSelect || eventbase.Code == EventID.Print || eventbase.Code == EventID.Comment || eventbase.Code == EventID.TextDif)
                    {
                        EventText eventText = null;
                        EventSendAirBubble eventBubble = null;
                        EventTextChoice eventSelct = null;
                        EventString eventString = null;
                        EventComment eventComment = null;
                        EventTextDif textDif = null;
                        if (eventbase.Code == EventID.Text)
                        {
                            // A direct cast throws if an event's type does not match its code. The
                            // as casts instead leave the variable null.
                            eventText = (EventText)eventbase;
                        }
                        if (eventbase.Code == EventID.SendChatDialog)
                        {
                            eventBubble = eventbase as EventSendAirBubble;
                        }
                        if (eventbase.Code == EventID.TextSelect)
                        {
                            eventSelct = (EventTextChoice)eventbase;
                        }
                        if (eventbase.Code == EventID.TextDif)
                        {
                            textDif = (EventTextDif)eventbase;
                        }
                        if (eventbase.Code == EventID.Print)
                        {
                            eventString = eventbase as EventString;
                        }
                        if (eventbase.Code == EventID.Comment)
                        {
                            eventComment = (EventComment)eventbase;
                        }

                        // message is read through the code's parameter index and reduced unless
                        // the senior box is checked. Matching uses it, while the change goes to
                        // the raw fields.
                        int parameter = EventNewClass.GetEventIteMsg(eventbase.Code).Parameter;
                        //获取选定数据
                        string message = eventbase.GetParameterContentById(parameter);
                        //不阔以
                        if (!cbSenior.IsChecked.HasValue || !(bool)cbSenior.IsChecked)
                        {
                            //去除所有属性，仅保留文本
                            GameMessageString.TextAToNull(ref message);
                        }
                        // Text content is matched on message, and the role name on its raw value.
                        if (eventText != null)
                        {
                            if (cbText.IsChecked.Value)
                            {//文本
                                if (message.IndexOf(oldKey) >= 0)
                                {
                                    if (oldKey.Length == 1)
                                    {
                                        // A one-character key goes through ReplaceT so escape
                                        // sequences are kept.
                                        eventText.Content = ReplaceT(eventText.Content, oldKey, newKey);
                                    }
                                    else 
                                    {
                                        string newValue = eventText.Content.Replace(oldKey, newKey);
                                        eventText.Content = newValue;
                                    }
                                    i++;
                                    // With a single node, this break ends the whole search in
                                    // single mode.
                                    if (!isAll) break;
                                }
                                if (eventText.RoleName.IndexOf(oldKey) >= 0)
                                {
                                    string newValue = eventText.RoleName.Replace(oldKey, newKey);
                                    eventText.RoleName = newValue;
                                    i++;
                                    if (!isAll) break;
                                }
                            }
                        }
                        if (eventBubble != null)
                        {
                            if (cbQipao.IsChecked.Value)
                            {//气泡
                                // Only bubbles whose MessageType is 1 are searched.
                                if (eventBubble.MessageType == 1)
                                {
                                    if (message.IndexOf(oldKey) >= 0)
                                    {
                                        if (oldKey.Length == 1)
                                        {
                                            eventBubble.MessageConten = ReplaceT(eventBubble.MessageConten, oldKey, newKey);
                                        }
                                        else 
                                        {
                                            string newValue = eventBubble.MessageConten.Replace(oldKey, newKey);
                                            eventBubble.MessageConten = newValue;
                                        }
                                        i++;
                                        if (!isAll) break;
                                    }
                                    // The bubble name is matched raw, and renaming it also runs
                                    // the single Picname pass below.
                                    if (eventBubble.Name.IndexOf(oldKey) >= 0)
                                    {
                                        string newValue = eventBubble.Name.Replace(oldKey, newKey);
                                        eventBubble.Name = newValue;
                                        if (GlobalTempVar.Pdata.UserRm.Picname != null && !picnameReplaced)
                                        {
                                            picnameReplaced = true;
                                            int j = 0;
                                            while (j < GlobalTempVar.Pdata.UserRm.Picname.Count)
                                            {
                                                if (GlobalTempVar.Pdata.UserRm.Picname[j][0].IndexOf(oldKey) >= 0)
                                                {
                                                    GlobalTempVar.Pdata.UserRm.Picname[j][0] = GlobalTempVar.Pdata.UserRm.Picname[j][0].Replace(oldKey, newKey);
                                                }
                                                j++;
                                            }
                                        }

                                        i++;
                                        if (!isAll) break;
                                    }
                                }
                            }

                        }
                        // Guarded only by the checkbox, this block covers either a choice event or
                        // a TextDif event.
                        if (cbWenzi.IsChecked.Value)
                        {//文字
                            if (eventSelct != null)
                            {
                                if (message.IndexOf(oldKey) >= 0)
                                {
                                    if (oldKey.Length == 1)
                                    {
                                        eventSelct.Content = ReplaceT(eventSelct.Content, oldKey, newKey);
                                    }
                                    else
                                    {
                                        string newValue = eventSelct.Content.Replace(oldKey, newKey);
                                        eventSelct.Content = newValue;
                                    }
                                    i++;
                                    if (!isAll) break;
                                }
                            }
                            List<string> list = new List<string>();
                            if (textDif != null)
                            {
                                // TextDif choices are edited in place with String.Replace, and i
                                // grows by one for each choice that contains the key.
                                list = textDif.TextDifChoice;
                                for (int j = 0; j < list.Count; j++)
                                {
                                    if (list[j].IndexOf(oldKey) >= 0) i++;
                                    string newValue = list[j].Replace(oldKey, newKey);
                                    list[j] = newValue;
                                }
                                textDif.TextDifChoice = list;
                                // Breaks only when a choice of this event matched.
                                if (!isAll && i > 0) break;
                            }
                        }
                        // Print events use a raw Contains test, independent of the senior box.
                        if (eventString != null)
                        {
                            if (cbZifuStr.IsChecked.Value)
                            {//字符串
                                if (eventString.Content.Contains(oldKey))
                                {
                                    if (oldKey.Length == 1)
                                    {
                                        eventString.Content = ReplaceT(eventString.Content, oldKey, newKey);
                                    }
                                    else
                                    {
                                        string newValue = eventString.Content.Replace(oldKey, newKey);
                                        eventString.Content = newValue;
                                    }
                                    i++;
                                    if (!isAll) break;
                                }
                            }
                        }

                        // Comment events are matched on message.
                        if (eventComment != null)
                        {
                            if (cbZhushi.IsChecked.Value)
                            {//注释
                                if (message.IndexOf(oldKey) >= 0)
                                {

                                    if (oldKey.Length == 1)
                                    {
                                        eventComment.Content = ReplaceT(eventComment.Content, oldKey, newKey);
                                    }
                                    else
                                    {
                                        string newValue = eventComment.Content.Replace(oldKey, newKey);
                                        eventComment.Content = newValue;
                                    }
                                    i++;
                                    if (!isAll) break;
                                }
                            }
                        }
                    }
                }
            }
            // The delegate refresh looks up the currently selected map ID in mapList, the same way
            // Replace does.
            MapNode nodes = mapList.Find(t => (t.Id == GetVar.GetSelectedMapID()));
            if (nodes != null)
            {
                if (nodes.IsHard)
                {
                    UpdateHardInit(nodes.BaseList);
                }
                else
                {
                    UpdateEasyInit(nodes.BaseList);
                }
            }
            // Reports the count, including 0.
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                                LangClass.GetResourceByKey("COMMON_TISHI"),
                                string.Format(LangClass.GetResourceByKey("DIALOG_TIHUANWANGONG") + "{0}" + LangClass.GetResourceByKey("DIALOG_CHU"), i), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
            // SetUnSaveText is called only when at least one field changed.
            if (i > 0)
            {
                ProjectClass.SetUnSaveText();
            }
            this.Close();
        }
        /// <summary>
        /// 含\的文本替换
        /// </summary>
        public string ReplaceT(string text, string oldS, string newS)
        {
            // ishave is true while the loop is inside a property sequence, which runs from a
            // backslash followed by a property letter up to and including the next ']'. Characters
            // in that run are copied unchanged.
            bool ishave = false;
            //顯示屬性
            List<char> propertys = new List<char> { 'C', 'c', 'V', 'v', 'X', 'x', 'T', 't', 'W', 'w', 'S', 's' };
            //正则
            List<char> mark = new List<char> { '|', '.', '>', '=', 'n' };
            // The result is built character by character in str, so an empty text returns an empty
            // string.
            string str = "";
            // text must not be null, because ToCharArray is called on it.
            char[] array = text.ToCharArray();
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    char item = array[i];
                    if (ishave)
                    {
                        // The closing ']' is copied and ends the protected run. If no ']' follows,
                        // the rest of the text is copied unchanged.
                        if (item == ']')
                        {
                            ishave = false;
                        }
                        str += item.ToString();
                    }
                    else
                    {
                        // A backslash is special only when another character follows it. A
                        // trailing backslash is compared with oldS like any other character.
                        if (item == '\\' && i + 1 < array.Length)
                        {
                            //两个字符类
                            if (mark.IndexOf(array[i + 1]) != -1)
                            {
                                // A backslash followed by '|', '.', '>', '=' or n is copied whole,
                                // and the index skips the second character. So a key of "n" never
                                // turns a backslash-n sequence into something else.
                                str += item.ToString();
                                str += array[i + 1].ToString();
                                i++;
                                continue;
                            }
                            //含属性
                            if (propertys.IndexOf(array[i + 1]) != -1)
                            {
                                // Only the backslash is appended here, and the property letter and
                                // its bracketed argument are copied in protected mode. Example:
                                // text \C[2]a2 with oldS "2" and newS "9" keeps \C[2] and gives
                                // \C[2]a9.
                                ishave = true;
                                str += item.ToString();
                                continue;
                            }
                        }
                        // Outside escape sequences, each character equal to oldS is replaced by
                        // newS. Because a single character is compared as a string, this matches
                        // only when oldS has length 1, which is how every caller uses it.
                        if (item.ToString() == oldS)
                        {
                            str += newS;
                        }
                        else
                        {
                            // A character that does not match is copied unchanged, including a
                            // backslash followed by any character not in either list.
                            str += item.ToString();
                        }
                    }
                }
            }
            // The result has the same characters as text wherever nothing matched.
            return str;
        }

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the constructor. The search text and senior flag saved by the last
            // replace are restored here, while the replacement text box is not restored.
            this.LblTitle = LangClass.GetResourceByKey("COMMON_TIHUAN");
            //保存替换字符串的值
            txtContent.Text = GlobalTempVar.BeforeSerachText;
            cbSenior.IsChecked = GlobalTempVar.BeforeSerachHigh;

        }

        /// <summary>
        /// 屏蔽界面文本
        /// </summary>
        private void selectContent_MouseLeftButtonDown(object sender, SelectionChangedEventArgs e)
        {
            // Despite its name, this handler takes SelectionChangedEventArgs, so it reacts to the
            // scope changing. Scope 2 searches only interface events, so the text, bubble and
            // choice boxes are disabled and cleared before Ischeck sets the comment and string
            // boxes.
            if (selectContent.SelectedIndex == 2)
            {
                cbText.IsEnabled = false;
                cbQipao.IsEnabled = false;
                cbWenzi.IsEnabled = false;
                cbText.IsChecked = false;
                cbQipao.IsChecked = false;
                cbWenzi.IsChecked = false;
                // Ischeck restores the stored flags for scope 2 if a replace has saved any, and
                // otherwise applies that scope's defaults.
                Ischeck();
            }
            else
            {
                // The null check skips this branch entirely when cbText does not exist yet.
                if (cbText != null)
                {
                    // All five boxes are re-enabled, which undoes the scope 2 lockout, before
                    // Ischeck applies the stored or default states for the new scope.
                    cbWenzi.IsEnabled = true;
                    cbZhushi.IsEnabled = true;
                    cbZifuStr.IsEnabled = true;
                    cbText.IsEnabled = true;
                    cbQipao.IsEnabled = true;
                    Ischeck();
                }
            }
        }
    }
}

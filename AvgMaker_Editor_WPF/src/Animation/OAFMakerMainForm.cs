/*
 * Manages the editor's tree of OAF entries and their actions: adding, renaming, reordering by menu
 * or drag, copying, pasting and deleting actions, and deleting whole OAF entries along with their
 * files under the project's Graphics\Oafs folder. Each change is applied both to the tree nodes
 * (OAFList, ParentOAFNode and their ChildNodes) and to the data list OAFS, and the two are matched
 * by position, so a node's index among its siblings is used as the index into Actions or OAFS. The
 * right-click handler records the node and sets currentOAFIndex and currentActionIndex, which the
 * rename, copy, move and delete code then reads. Nodes flagged IsActionAdd or IsOafAdd are skipped
 * by the menu and command handlers.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// OAFMakerMainForm.xaml 的交互逻辑
    /// </summary>
    public partial class OAFMakerMainForm : Window
    {
        /// <summary>
        /// 在当前选中的节点下增添动画组；
        /// </summary>
        private void addAction()
        {
            // The selected node is the insertion point, and its ParentId is the index of its OAF
            // node in OAFList.
            OAFNode SeltectNode = (OAFNode)this.listTree.SelectedItem;
            OAFNode ParentActionNode = this.OAFList[SeltectNode.ParentId];

            // ActionIndex is the selected node's position among its siblings, and the new node is
            // inserted there, just before the selected node.
            int ActionIndex = GetNodeIndex(ParentActionNode.ChildNodes, SeltectNode);
            int ActionAddInt = 1;
            string ActionName = "子动画" + ActionAddInt;
            // Tries "子动画1", "子动画2" and so on until CheckActionNameAdd accepts the name, so an OAF
            // that already holds 子动画1 and 子动画2 gets 子动画3.
            while (!CheckActionNameAdd(ActionName)) //新加入的名称检查，判断是否有重名若重名则继续增1
            {
                ActionAddInt++;
                ActionName = "子动画" + ActionAddInt;
            }
            // Count + 1 taken before the Add, so ActionListIndex - 1 below is the position the new
            // action takes in Actions.
            int ActionListIndex = OAFS[currentOAFIndex].Actions.Count + 1;   //动画第几个动画组
            List<string> BoneName = new List<string>();
            BoneName.Add("动画层1");
            // The new action starts with no frames and one layer named 动画层1.
            OAFS[currentOAFIndex].Actions.Add(new MELSARELAnimationFormatNew.ActionNew(ActionName, new List<MELSARELAnimationFormatNew.FrameNew>(), 0, BoneName, "", ""));
            // Appends 360 empty frames to the action at currentActionIndex, the index last set by
            // the right-click handler.
            for (int i = 0; i < 360; i++)
            {
                OAFS[currentOAFIndex].Actions[currentActionIndex].Oaf2Frames.Add(new MELSARELAnimationFormatNew.FrameNew(new List<MELSARELAnimationFormatNew.FramePicNew>()));
            }
            OAFNode ActionNode = new OAFNode();
            // Id is the new action's index in Actions, which is how action nodes map back to the
            // data list.
            ActionNode.Id = ActionListIndex - 1;
            ActionNode.ParentId = SeltectNode.ParentId;
            ActionNode.IsAction = true;
            ActionNode.IsOafAdd = false;
            ActionNode.IsActionAdd = false;
            // Framecount and Name are read from Actions[ActionIndex], the tree position. If the
            // children are the actions in order plus one trailing add node and that add node is
            // selected, ActionIndex equals the old Actions.Count, which is exactly where the new
            // action was appended.
            ActionNode.Framecount = OAFS[currentOAFIndex].Actions[ActionIndex].Oaf2Frames.Count.ToString() + "帧";
            ActionNode.Name = OAFS[currentOAFIndex].Actions[ActionIndex].ActionName;
            ParentActionNode.ChildNodes.Insert(ActionIndex, ActionNode);

        }

        /// <summary>
        /// 弹出重命名，将选择项变成可编辑状态，并且内容自动选中
        /// </summary>
        /// <param name="e">鼠标对象</param>
        private void renameOAF(MouseButtonEventArgs e)
        {
            //重命名项获得焦点并且内容选中
            treeViewitem = this.GetParentObjectEx<TreeViewItem>(e.OriginalSource as DependencyObject);
            // GetParentObjectEx walks up from the clicked element, so a click outside any
            // TreeViewItem leaves treeViewitem null and nothing happens.
            if (treeViewitem != null)
            {
                treeViewitem.Focus();
                // A double click also toggles expansion of the item, in addition to opening the
                // rename box.
                treeViewitem.IsExpanded = !treeViewitem.IsExpanded;
                // The inline TextBox inside the item's template is shown and all of its text
                // selected, so typing replaces the whole name; the result is applied in
                // renametextbox_LostFous once the box loses focus.
                tempTextBox = this.FindVisualChild<TextBox>(treeViewitem);
                tempTextBox.Visibility = Visibility.Visible;
                tempTextBox.SelectAll();
                tempTextBox.Focus();
            }
        }
        /// <summary>
        /// 菜单重命名点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menurename_Click(object sender, RoutedEventArgs e)
        {
            //PreviewMouseRightButtonDown处理时选择的对象赋值给reNameSelectNode
            if (!reNameSelectNode.IsActionAdd && !reNameSelectNode.IsOafAdd && treeViewitem != null && !((OAFNode)treeViewitem.DataContext).IsActionAdd && !((OAFNode)treeViewitem.DataContext).IsOafAdd)
            {
                // Relies on reNameSelectNode and treeViewitem having been set by
                // Menurename_PreviewMouseRightButtonDown; the condition above refuses to rename
                // either the recorded node or the clicked item when it is an add node.
                treeViewitem.Focus();
                tempTextBox = this.FindVisualChild<TextBox>(treeViewitem);
                tempTextBox.Visibility = Visibility.Visible;
                tempTextBox.SelectAll();
                tempTextBox.Focus();
            }
        }
        /// <summary>
        /// 菜单栏的重命名右键处理，选择树形左侧展列的对象
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menurename_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Reads the selection before the right-clicked item is selected below, so this
                // check is made against the previously selected node.
                OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
                // IdList is cleared on every right click, so it is left empty when the click is
                // rejected below.
                IdList.Clear();
                if (seltectNode == null || seltectNode.IsActionAdd || seltectNode.IsOafAdd)
                {
                    return;
                }
                treeViewitem = this.GetParentObjectEx<TreeViewItem>(e.OriginalSource as DependencyObject);
                if (treeViewitem != null)
                {
                    // IdList holds the parent index followed by the node's own Id.
                    IdList.Add(seltectNode.ParentId);
                    IdList.Add(seltectNode.Id);
                    seltectNode.isSelect = true;
                    treeViewitem.Focus();
                    // Selecting the clicked item first makes the SelectedItem read on the next
                    // line return the right-clicked node.
                    treeViewitem.IsSelected = true;
                    reNameSelectNode = (OAFNode)this.listTree.SelectedItem;
                    reNameSelectNode.isSelect = true;
                    // For an action node, ParentId is its OAF index and Id its action index; for
                    // an OAF node, Id is its index in OAFS and currentActionIndex keeps its old
                    // value.
                    if (reNameSelectNode.IsAction)
                    {
                        currentOAFIndex = reNameSelectNode.ParentId;
                        currentActionIndex = reNameSelectNode.Id;
                    }
                    else
                    {
                        currentOAFIndex = reNameSelectNode.Id;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 重命名的TextLostFocus处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void renametextbox_LostFous(object sender, RoutedEventArgs e)
        {
            // Runs when the rename box loses focus and validates in order: no box, add node, empty
            // name, over 15 characters, unchanged OAF name, illegal characters for actions, and
            // duplicate names. Each rejection shows a message, restores the old name and hides the
            // box.
            try
            {
                // tempTextBox is only set by the rename paths, so a focus loss before any rename
                // does nothing.
                if(tempTextBox == null)
                {
                    return;
                }
                if (reNameSelectNode == null || reNameSelectNode.IsActionAdd || reNameSelectNode.IsOafAdd)   //如果为空或者动画添加
                {
                    tempTextBox.Visibility = Visibility.Hidden;
                    return;
                }
                if (tempTextBox.Text.Trim() == "")    //如果为空，需要重命名项输出默认且重命名框消失
                {
                    ReNameErrorReturn();
                    return;
                }
                // The limit applies to the trimmed text, so a name of exactly 15 characters passes
                // and one of 16 is refused.
                if (tempTextBox.Text.Trim().Length > 15)   //重命名长度不得大于15，重命名输出默认且重命名框消失
                {
                    MessageBoxEx m = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("OAF_ZUIDUOLIUZI"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false);
                    m.ShowDialog();
                    ReNameErrorReturn();
                    return;
                }
                // For an OAF node the unchanged-name case returns early and quietly; for an action
                // node it falls through to the checks below.
                if (!reNameSelectNode.IsAction && !reNameSelectNode.IsOafAdd)   //重命名的项 如果不是动画和不是OAF，如果新名字=老名字，因为没有修改名称就失去焦点，不做操作
                {
                    if (tempTextBox.Text.Trim() == OAFS[currentOAFIndex].Oaf2Name)
                    {
                        tempTextBox.Visibility = Visibility.Hidden;
                        return;
                    }

                }
                else //如果是动画或者不是OAF，则也检测非法字符
                {
                    // The pattern is tested on the untrimmed text and matches any one of @ $ / : *
                    // ? " < > |. Only the action branch runs this check.
                    if (System.Text.RegularExpressions.Regex.IsMatch(tempTextBox.Text, @"[@$\/:*?""<>|]"))
                    {
                        MessageBoxEx m2 = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("OAF_BUNENGHANYOUZIFU") + " " + @"@$\/:*?""<>|", MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false);
                        m2.ShowDialog();
                        ReNameErrorReturn();
                        return;
                    }
                }

                if (reNameSelectNode.IsAction)//检测是否有和其他的动画重名，如果有则直接输出老的名字并且提示重名，因为改老的名字就等于和自己名字重名
                {
                    // The current action is left out of the comparison list, so keeping an
                    // action's own name does not count as a duplicate.
                    OldActionsName.Clear();
                    for (int i = 0; i < OAFS[currentOAFIndex].Actions.Count; i++)
                    {
                        if (i != currentActionIndex)
                        {
                            OldActionsName.Add(OAFS[currentOAFIndex].Actions[i].ActionName);
                        }
                    }
                    if (!CheckActionName(tempTextBox.Text.Trim()))
                    {
                        MessageBoxEx m = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("OAF_YIJINGBEISHIYONG"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false);
                        m.ShowDialog();
                        ReNameErrorReturn();
                        return;
                    }
                }
                else//如果不是动画，如果OAF改动作名或者改OAF名。检查重名，如重名则输出原名称
                {
                    // The current OAF is left out of OldOAFSName, so only other OAF names are
                    // compared by CheckName.
                    OldOAFSName.Clear();
                    for (int i = 0; i < OAFS.Count; i++)
                    {
                        if (i != currentOAFIndex)
                        {
                            OldOAFSName.Add(OAFS[i].Oaf2Name);
                        }
                    }
                    if (!CheckName(tempTextBox.Text.Trim()))
                    {
                        MessageBoxEx m = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("OAF_YIJINGBEISHIYONG"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false);
                        m.ShowDialog();
                        ReNameErrorReturn();
                        return;
                    }
                }
                // Every check has passed, so the box is hidden before the new name is written.
                tempTextBox.Visibility = Visibility.Hidden;
                if (reNameSelectNode.IsAction && !reNameSelectNode.IsActionAdd)//如果重名项是动画则改View层的数据
                {
                    // The action name is written in three places, the data list, the OAFList node
                    // and the matching node under ParentOAFNode, and all three must stay equal.
                    OAFS[currentOAFIndex].Actions[currentActionIndex].ActionName = tempTextBox.Text.Trim();
                    OAFList[currentOAFIndex].ChildNodes[currentActionIndex].Name = tempTextBox.Text.Trim();
                    ParentOAFNode.ChildNodes[currentOAFIndex].ChildNodes[currentActionIndex].Name = tempTextBox.Text.Trim();
                    return;
                }
                else if (!reNameSelectNode.IsAction && !reNameSelectNode.IsOafAdd) //如果重名项是OAF则改View层的数据
                {

                    string OldName = OAFS[currentOAFIndex].Oaf2Name;
                    newName = tempTextBox.Text.Trim();
                    if (OldName == newName)
                    {
                        return;
                    }
                    // The asset folder is copied to the new name; the folder under the old name is
                    // not removed here.
                    if (System.IO.Directory.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + OldName))
                    {
                        RENVALOR.FileClass.CopyDirectory(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + OldName + @"\", GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + newName);
                    }
                    // oldNameList and newNameList receive one entry each per rename, so the
                    // entries at the same index form an old and new pair.
                    oldNameList.Add(OldName);
                    OAFS[currentOAFIndex].Oaf2Name = newName;
                    OAFList[currentOAFIndex].Name = newName;
                    ParentOAFNode.ChildNodes[currentOAFIndex].Name = newName;
                    newNameList.Add(newName);

                    //修改素材路径
                    for (int i = 0; i < OAFS[currentOAFIndex].Actions.Count; i++)
                    {
                        for (int j = 0; j < OAFS[currentOAFIndex].Actions[i].Oaf2Frames.Count; j++)
                        {
                            for (int k = 0; k < OAFS[currentOAFIndex].Actions[i].Oaf2Frames[j].Oaf2FramesPic.Count; k++)
                            {

                                // Replace changes every occurrence of the old name anywhere in the
                                // path. For example, renaming Hero to Boss turns
                                // Graphics\Oafs\Hero\Hero_run.png into
                                // Graphics\Oafs\Boss\Boss_run.png, which updates the file name as
                                // well as the folder.
                                string oldMaterPath = OAFS[currentOAFIndex].Actions[i].Oaf2Frames[j].Oaf2FramesPic[k].MaterialPath;

                                string newMaterPath = oldMaterPath.Replace(OldName, newName);
                                OAFS[currentOAFIndex].Actions[i].Oaf2Frames[j].Oaf2FramesPic[k].MaterialPath = newMaterPath;
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception during validation or renaming ends here with a generic
                // rename-failed message.
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_CHONGMINGMINGSHIBAI"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information);
            }

        }
        /// <summary>
        /// 重命名失败时恢复原名称
        /// </summary>
        private void ReNameErrorReturn()
        {
            // Resets the box text from the data list and writes it back to the OAFList node, which
            // undoes any edit already shown in the tree. An add node only has its box hidden.
            if (reNameSelectNode.IsAction && !reNameSelectNode.IsActionAdd)
            {
                tempTextBox.Text = OAFS[currentOAFIndex].Actions[currentActionIndex].ActionName;
                OAFList[currentOAFIndex].ChildNodes[currentActionIndex].Name = tempTextBox.Text;
            }
            else if (!reNameSelectNode.IsAction && !reNameSelectNode.IsOafAdd)
            {
                tempTextBox.Text = OAFS[currentOAFIndex].Oaf2Name;
                OAFList[currentOAFIndex].Name = tempTextBox.Text;
            }
            tempTextBox.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 当前菜单右键小菜单打开，检测能否激活，树的右键菜单打开后处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listTreeMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Menu items are enabled by their position in listTreeMenu; the items at 1, 6 and 10
            // are not touched here, and any exception, for example a cast failure, is swallowed.
            try
            {
                OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
                ((MenuItem)this.listTreeMenu.Items[0]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && !seltectNode.IsOafAdd;
                ((MenuItem)this.listTreeMenu.Items[2]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && seltectNode.IsAction && treeMenuIsEnable(0);
                ((MenuItem)this.listTreeMenu.Items[3]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && seltectNode.IsAction && treeMenuIsEnable(0);
                ((MenuItem)this.listTreeMenu.Items[4]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && seltectNode.IsAction && treeMenuIsEnable(1);
                ((MenuItem)this.listTreeMenu.Items[5]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && seltectNode.IsAction && treeMenuIsEnable(1);
                
                ((MenuItem)this.listTreeMenu.Items[7]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && !seltectNode.IsOafAdd;
                ((MenuItem)this.listTreeMenu.Items[8]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && !seltectNode.IsOafAdd;
                ((MenuItem)this.listTreeMenu.Items[9]).IsEnabled = seltectNode != null && !seltectNode.IsActionAdd && !seltectNode.IsOafAdd;
                ((MenuItem)this.listTreeMenu.Items[11]).IsEnabled = seltectNode != null && seltectNode.IsAction && !seltectNode.IsActionAdd;
            }
            catch (Exception ee)
            {

            }
        }

        /// <summary>
        /// 树的右键菜单四方向菜单启用判断
        /// </summary>
        /// <param name="type">类型【0：启用置顶上移】【1：启用置底下移】</param>
        /// <returns></returns>
        private bool treeMenuIsEnable(int type)
        {
            // OAFList is indexed by ParentId before the null checks run.
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            OAFNode ParentActionNode = this.OAFList[seltectNode.ParentId];
            if (seltectNode == null || ParentActionNode == null || !seltectNode.IsAction || seltectNode.IsActionAdd)
            {
                return false;
            }
            // The position among siblings decides whether a move is possible.
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, seltectNode);
            if (type == 0)
            {
                // Move up or to the top needs a previous sibling, so position 0 is refused.
                if (Index < 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (type == 1)
            {
                // Count - 2 leaves out the last child as well as the current one. For example,
                // with four children (three actions and a trailing add node), positions 0 and 1
                // can move down and position 2 cannot.
                if (Index >= ParentActionNode.ChildNodes.Count - 2)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            // Any type other than 0 or 1 disables the item.
            return false;
        }
        /// <summary>
        /// 鼠标的移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listTree_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag only starts once the pointer has moved more than 2 pixels on either axis from
            // the point saved in listTree_PreviewMouseLeftButtonDown, so plain clicks do not start
            // one.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Get the current mouse position
                Point mousePos = e.GetPosition(listTree);
                // mouse
                if (Math.Abs(mousePos.X - _lastMouseDown.X) > 2.0
                || Math.Abs(mousePos.Y - _lastMouseDown.Y) > 2.0)
                {
                    // Get the dragged ListViewItem
                    OAFNode data = (OAFNode)listTree.SelectedItem;
                    // Only real action nodes can be dragged; OAF nodes and add nodes cannot.
                    if (data != null && data.IsAction && !data.IsActionAdd)
                    {
                        TreeViewItem seltectedItem = GetContainerFromStuff(data);
                        // DoDragDrop returns only after the drop. A result of Move together with
                        // the _targetStuff set by listTree_Drop means the drop was accepted.
                        if (seltectedItem != null && DragDrop.DoDragDrop(seltectedItem, data, DragDropEffects.Move) == DragDropEffects.Move && _targetStuff != null)
                        {
                            InitStopAndNode();
                            OAFNode TargetOAFNode = OAFList[_targetStuff.ParentId];

                            InitStopAndNode();
                            OAFNode CurrOAFNode = OAFList[data.ParentId];

                            // Moves are only carried out within one OAF; a target under another
                            // OAF does nothing.
                            if (TargetOAFNode != null && CurrOAFNode != null && TargetOAFNode.Equals(CurrOAFNode))
                            {
                                // Both positions are taken before the dragged node is removed. For
                                // [A,B,C,D,+], dragging A (0) onto C (2) gives [B,C,A,D,+], so the
                                // node lands after the target, while dragging D (3) onto B (1)
                                // gives [A,D,B,C,+], so it lands before it.
                                int index = GetNodeIndex(TargetOAFNode.ChildNodes, _targetStuff);
                                int ActionIndex = GetNodeIndex(CurrOAFNode.ChildNodes, data);
                        
                                //treeItem节点移动
                                CurrOAFNode.ChildNodes.Remove(data);
                                TargetOAFNode.ChildNodes.Insert(index, data);
                                ItemFocus(data);
                                ChangeID(TargetOAFNode, false);
                                //数据层移动
                                MELSARELAnimationFormatNew.ActionNew actionCur = OAFS[currentOAFIndex].Actions[ActionIndex];

                                // The data list repeats the same remove-then-insert with the same
                                // two indices, so the Actions order keeps matching the child
                                // order. It uses OAFS[currentOAFIndex], not data.ParentId.
                                OAFS[currentOAFIndex].Actions.RemoveAt(ActionIndex);
                                OAFS[currentOAFIndex].Actions.Insert(index, actionCur);

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 记录按下树坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Saves the press point as the starting point for the drag threshold in
            // listTree_MouseMove.
            if (e.ChangedButton == MouseButton.Left)
            {
                //按下时的坐标
                _lastMouseDown = e.GetPosition(listTree);
            }
        }

        /// <summary>
        /// 鼠标拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void listTree_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The drop is refused by default, so any early return or swallowed exception
                // leaves the effect as None and listTree_MouseMove does nothing.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                // Verify that this is a valid drop and then store the drop target
                TreeViewItem container = GetNearestContainer(e.OriginalSource as UIElement);
                if (container != null)
                {
                    // Restores the colours that listTree_DragEnter changed: grey for action and
                    // OAF add nodes, black for the rest.
                    if (((OAFNode)container.DataContext).IsAction || ((OAFNode)container.DataContext).IsOafAdd)
                    {
                        container.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                    }
                    else
                    {
                        container.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                    }
                    OAFNode targetItem = (OAFNode)e.Data.GetData(typeof(OAFNode));
                    OAFNode curTargetStuff = (OAFNode)container.Header;
                    // Dropping a node onto itself keeps the effect as None, so no move takes
                    // place.
                    if (targetItem.Equals(curTargetStuff))
                    {
                        return;
                    }
                    // The target must be a real action under the same OAF. Only then is
                    // _targetStuff set and Move reported back to DoDragDrop.
                    if (targetItem != null && curTargetStuff != null && curTargetStuff.IsAction && !curTargetStuff.IsActionAdd && curTargetStuff.ParentId == targetItem.ParentId)
                    {
                        _targetStuff = curTargetStuff;
                        e.Effects = DragDropEffects.Move;
                    }
                }
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Highlights in orange the rows that listTree_Drop shows in grey, so the user can see
        /// where the pointer is during a drag.
        /// </summary>
        void listTree_DragEnter(object sender, DragEventArgs e)
        {
            // This is necessary    
            TreeViewItem container = GetNearestContainer(e.OriginalSource as UIElement);
            if (container != null)
            {
                if (((OAFNode)container.DataContext).IsAction || ((OAFNode)container.DataContext).IsOafAdd)
                {
                    container.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Orange);
                    return;
                }
                container.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }

        /// <summary>
        /// Puts back the grey or black colour that listTree_DragEnter replaced with orange.
        /// </summary>
        void listTree_DragLeave(object sender, DragEventArgs e)
        {
            TreeViewItem container = GetNearestContainer(e.OriginalSource as UIElement);
            if (container != null)
            {
                if (((OAFNode)container.DataContext).IsAction || ((OAFNode)container.DataContext).IsOafAdd)
                {
                    container.Foreground = new SolidColorBrush(Color.FromRgb(153, 153, 153));
                    return;
                }
                container.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }
        /// <summary>
        /// Copy is offered only for a real action node.
        /// </summary>
        void Command_Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            e.CanExecute = seltectNode != null && seltectNode.IsAction && !seltectNode.IsActionAdd;
            e.Handled = true;
        }

        void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            if (seltectNode == null || !seltectNode.IsAction || seltectNode.IsActionAdd)
            {
                return;
            }
            // Stores references only: clipAcion is the action object itself, so changes made to
            // that action before pasting appear in the pasted copy. The deep copy is made at paste
            // time.
            clipActionData = seltectNode;
            clipAcion = OAFS[currentOAFIndex].Actions[currentActionIndex];
        }

        /// <summary>
        /// Paste needs a stored action and a selected real action under the same OAF as the copied
        /// one.
        /// </summary>
        void Command_Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            e.CanExecute = seltectNode != null && clipActionData != null && clipAcion != null && seltectNode.IsAction && !seltectNode.IsActionAdd
                && seltectNode.ParentId == clipActionData.ParentId;
            e.Handled = true;
        }

        //粘贴动画
        void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            // A negative ParentId marks a top-level node, which has no OAFList entry to index.
            if (seltectNode.ParentId < 0)   //如果选中的是动画组父节点
            {
                return;
            }
            OAFNode ParentActionNode = this.OAFList[seltectNode.ParentId];
            if (seltectNode == null || clipActionData == null || clipAcion == null || ParentActionNode == null || !seltectNode.IsAction || seltectNode.IsActionAdd
                || seltectNode.ParentId != clipActionData.ParentId)
            {
                return;
            }
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, seltectNode);
            // The node is cloned and inserted before the selected node, at the selected node's
            // former position; the data copy below is inserted at the same index.
            OAFNode CopyActionNode = (OAFNode)clipActionData.Clone();
            ParentActionNode.ChildNodes.Insert(Index, CopyActionNode);

            ItemFocus(CopyActionNode);
            ChangeID(ParentActionNode, false);

            //动画层数据复制
            MELSARELAnimationFormatNew.ActionNew CopyAct = (MELSARELAnimationFormatNew.ActionNew)ProjectClass.DeepCopy(clipAcion);
            OAFS[currentOAFIndex].Actions.Insert(Index, CopyAct);

        }
        /// <summary>
        /// Delete is offered for both action nodes and OAF nodes, but not for add nodes.
        /// </summary>
        void Command_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            e.CanExecute = seltectNode != null && !seltectNode.IsOafAdd && !seltectNode.IsActionAdd;
            e.Handled = true;
        }

        void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OAFNode seltectNode = (OAFNode)this.listTree.SelectedItem;
            if (seltectNode == null || seltectNode.IsOafAdd || seltectNode.IsActionAdd)
            {
                return;
            }
            if (seltectNode.IsAction) //选中的树节点是动作节点，删除动画则可以直接删除，最低需要保留一个动画层
            {
                // An OAF must keep at least one action, so deleting its last action only shows a
                // message, displayed on top of other windows.
                if (OAFS[currentOAFIndex].Actions.Count <= 1) //动画层低于1时，保持删除前的数据，当前树节点重新选中回到第一个子节点【保留一个动画层】
                {
                    Window box = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_ZHISHAOBAOLIUYIGE") + "！", MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false)
                    {
                        Topmost = true
                    };
                    box.ShowDialog();
                }
                else
                {
                    OAFNode ParentActionNode = this.OAFList[seltectNode.ParentId];
                    int Index = GetNodeIndex(ParentActionNode.ChildNodes, seltectNode);
                    ParentActionNode.ChildNodes.Remove(seltectNode);
                    // Focus moves to the previous sibling, limited to the valid range: deleting
                    // position 3 focuses position 2, and deleting position 0 focuses the new first
                    // child.
                    int i = (Index - 1 < 0) ? 0 : ((Index - 1 > ParentActionNode.ChildNodes.Count - 1) ? ParentActionNode.ChildNodes.Count - 1 : (Index - 1));
                    ItemFocus(ParentActionNode.ChildNodes[i]);
                    ChangeID(ParentActionNode, false);

                    // Index was taken before the node was removed, so it still matches the
                    // action's position in Actions.
                    OAFS[currentOAFIndex].Actions.RemoveAt(Index);

                    return;
                }
            }
            else//选中节点不是动作节点时
            {
                var m = MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                    LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("OAF_QUEDINGSHANCHULIHUI"),
                   MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Question);
                // An OAF entry is deleted only after the user confirms.
                if (m.Value)
                {
                    // The OAF's position under ParentOAFNode is also its index in OAFS, GetMB and
                    // OAFList, and the same index is removed from all four lists so they stay
                    // aligned. A position past the end of OAFS stops here.
                    int ParentActionIndex = GetNodeIndex(ParentOAFNode.ChildNodes, seltectNode);
                    if (ParentActionIndex >= OAFS.Count) //索引越界，返回
                    {
                        return;
                    }
                    MELSARELAnimationFormatNew o = OAFS[ParentActionIndex];
                    OAFS.RemoveAt(ParentActionIndex);
                    GetMB.RemoveAt(ParentActionIndex);
                    OAFList.RemoveAt(ParentActionIndex);
                    ParentOAFNode.ChildNodes.RemoveAt(ParentActionIndex);

                    ChangeID(ParentOAFNode, true);
                    // Focus goes to the previous OAF node, or to the first when the deleted one
                    // was first.
                    int i = (ParentActionIndex - 1 < 0) ? 0 : ((ParentActionIndex - 1 > OAFS.Count) ? OAFS.Count : (ParentActionIndex - 1));
                    ItemFocus(ParentOAFNode.ChildNodes[i]);
                    // Files are deleted only after the lists are updated: the OAF's asset folder,
                    // its .oaf2 file and its _容错.png file, each only if it exists.
                    if (Directory.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name))
                    {
                        FileClass.DelFolder(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name, true);
                    }
                    if (File.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name + ".oaf2"))
                    {
                        File.Delete(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name + ".oaf2");
                    }
                    if (File.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name + "_容错.png"))
                    {
                        File.Delete(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + o.Oaf2Name + "_容错.png");
                    }
                }
            }
        }

        void MenuSetTopItem_Click(object sender, RoutedEventArgs e)
        {
            OAFNode treeSeltectedNode = (OAFNode)this.listTree.SelectedItem;
            // Moves the selected action to the first position in both the tree and Actions;
            // OAFList is indexed before the null checks run.
            OAFNode ParentActionNode = this.OAFList[treeSeltectedNode.ParentId];
            if (treeSeltectedNode == null || ParentActionNode == null || !treeSeltectedNode.IsAction || treeSeltectedNode.IsActionAdd)
            {
                return;
            }
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, treeSeltectedNode); //实际序列号
            // An action already at position 0 is left where it is.
            if (Index < 1)//无需置顶
            {
                return;
            }
            ParentActionNode.ChildNodes.Remove(treeSeltectedNode);//置顶
            ParentActionNode.ChildNodes.Insert(0, treeSeltectedNode);
            ItemFocus(treeSeltectedNode);
            ChangeID(ParentActionNode, false);

            // Index is the position before the tree move, which is still the action's position in
            // Actions at this point.
            MELSARELAnimationFormatNew.ActionNew actionCur = OAFS[currentOAFIndex].Actions[Index];//置顶图层

            OAFS[currentOAFIndex].Actions.RemoveAt(Index);
            OAFS[currentOAFIndex].Actions.Insert(0, actionCur);
        }

        void MenuUpItem_Click(object sender, RoutedEventArgs e)
        {
            OAFNode treeSeltectedNode = (OAFNode)this.listTree.SelectedItem;
            // Swaps the selected action with its previous sibling, for example moving position 2
            // to 1, in the tree and then in Actions.
            OAFNode ParentActionNode = this.OAFList[treeSeltectedNode.ParentId];
            if (treeSeltectedNode == null || ParentActionNode == null || !treeSeltectedNode.IsAction || treeSeltectedNode.IsActionAdd)
            {
                return;
            }
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, treeSeltectedNode); //实际序列号
            if (Index < 1)//无需上移
            {
                return;
            }
            ParentActionNode.ChildNodes.Remove(treeSeltectedNode);//上移
            ParentActionNode.ChildNodes.Insert(Index - 1, treeSeltectedNode);
            ItemFocus(treeSeltectedNode);
            ChangeID(ParentActionNode, false);

            // Uses the same Index and Index - 1 as the tree move, so both orders stay matched as
            // long as currentOAFIndex refers to this node's OAF.
            MELSARELAnimationFormatNew.ActionNew actionCur = OAFS[currentOAFIndex].Actions[Index];//上移图层

            OAFS[currentOAFIndex].Actions.RemoveAt(Index);
            OAFS[currentOAFIndex].Actions.Insert(Index - 1, actionCur);
        }
    }
}

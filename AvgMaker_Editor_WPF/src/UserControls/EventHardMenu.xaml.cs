/*
 * Builds a side menu of event editors by placing each editor's display control into a Border cell
 * of one of six page grids, and lets the user rearrange the controls by drag and drop. The layout
 * comes from GlobalStaticVar.UserTR.UserHabitEventMenuDic, which maps a page index to a list of
 * EventEditorInfo entries. Each entry holds an editor file name plus a row and column. When that
 * dictionary is empty, each editor type's InfoAttribute supplies the layout, which is then written
 * back into the dictionary. Mouse handlers on every placed control start a drag that carries the
 * control and its grid's Tag, and the drop handler swaps two controls and their stored positions.
 * Drag-enter and drag-leave handlers show or hide outlines on the empty cells of the page being
 * targeted.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// EventHardMenu.xaml 的交互逻辑
    /// </summary>
    public partial class EventHardMenu : UserControl
    {
        /// <summary>
        /// Must be true for mouse movement to start a drag; it is reset to false on left-button
        /// release and after each finished drag.
        /// </summary>
        private bool isCanDrag = false;
        /// <summary>
        /// Position of the last left-button press relative to the window root. The default Point
        /// (0,0) marks that no press is recorded, so a press exactly at (0,0) cannot be told apart
        /// from none.
        /// </summary>
        private Point startPoint;

        /// <summary>
        /// Page radio button most recently entered during a drag. While it is set, it decides which
        /// page's cells are outlined instead of the drag source page. It is cleared when a drag
        /// ends.
        /// </summary>
        private ImageEventMenuRadioButton currentSelectedBtn;

        /// <summary>
        /// Attempt counter for the InitEditors error path. It starts at 1 and is never reset, so it
        /// applies across the whole life of this control.
        /// </summary>
        private int errorIndex = 1;

        public EventHardMenu()
        {
            // Must run first, because InitEditors writes into the page grids and Borders that the
            // XAML creates.
            InitializeComponent();

            InitEditors();//随用户习惯菜单生成UI
        }

        /// <summary>
        /// 随用户习惯菜单生成UI
        /// </summary>
        public void InitEditors()
        {
            // A non-empty saved layout is replayed as it is; otherwise the defaults declared on
            // each editor type are used and then saved.
            if (GlobalStaticVar.UserTR.UserHabitEventMenuDic != null && GlobalStaticVar.UserTR.UserHabitEventMenuDic.Count > 0)
            {
                try
                {
                    // Keys map to page grids as 0 message, 1 logic, 2 effect, 3 picture, 4 music
                    // and 5 user habit; any other key is skipped.
                    foreach (int pageIndex in GlobalStaticVar.UserTR.UserHabitEventMenuDic.Keys)
                    {
                        switch (pageIndex)
                        {
                            case 0: InitUserHabitEventMenu(pageIndex, gridMessageControls); break;
                            case 1: InitUserHabitEventMenu(pageIndex, gridLogicControls); break;
                            case 2: InitUserHabitEventMenu(pageIndex, gridEffectControls); break;
                            case 3: InitUserHabitEventMenu(pageIndex, gridPicControls); break;
                            case 4: InitUserHabitEventMenu(pageIndex, gridMusicControls); break;
                            case 5: InitUserHabitEventMenu(pageIndex, gridUserHabitControls); break;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure, such as an entry naming an editor that GetEditorByType cannot
                    // find, is retried after DeleteAllRightData trims duplicate entries. With
                    // errorIndex starting at 1 there are at most two retries, and the third
                    // failure is swallowed without notice.
                    if (errorIndex < 3)//不可以无限递归，最大3次
                    {
                        errorIndex++;
                        DeleteAllRightData();
                        InitEditors();//重新执行
                    }
                }

            }

            else
            {//初始化为默认的刀片菜单
                // Default layout: each editor loaded by EventEditorLoader is placed according to
                // its InfoAttribute and then recorded into the habit dictionary.
                foreach (EditorBase editor in EventEditorLoader.Instance.HardEditors)
                {
                    // A WPF element can have only one parent, so the display control is first
                    // released from any container it still sits in before it is assigned to a
                    // Border below.
                    DependencyObject parent = editor.DisplayControl.Parent;
                    if (parent != null)
                    {
                        if (parent is Grid)
                        {
                            (parent as Grid).Children.Clear();
                        }

                        // Covers parents that hold the control through a Content property rather
                        // than a Children collection.
                        parent.ClearValue(ContentControl.ContentProperty);//这个方法只有ContentControl有
                        parent.SetValue(ContentPresenter.ContentProperty, null);

                        parent = null;
                    }

                    // Precondition: each hard editor type carries InfoAttribute, because its Page,
                    // RowIndex and ColumnIndex are read directly below.
                    InfoAttribute getEditor = (InfoAttribute)Attribute.GetCustomAttribute(editor.GetType(), typeof(InfoAttribute));
                    editor.DisplayControl.Margin = new Thickness(10, 3, 10, 3);
                    // The Tag holds the editor file name; DeleteControl finds controls by matching
                    // this Tag.
                    editor.DisplayControl.Tag = editor.EditorFileName;

                    // Each placed control gets the press, release, move and drop handlers that
                    // together implement drag-to-swap.
                    editor.DisplayControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DisplayControl_PreviewMouseLeftButtonDown);
                    editor.DisplayControl.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DisplayControl_PreviewMouseLeftButtonUp);
                    editor.DisplayControl.PreviewMouseMove += new MouseEventHandler(DisplayControl_PreviewMouseMove);
                    editor.DisplayControl.Drop += new DragEventHandler(DisplayControl_Drop);

                    // The control goes into the first Border whose Grid.Row and Grid.Column equal
                    // the attribute's cell. If no Border matches, or Page is 5 or out of range,
                    // the control is not placed but is still recorded below. Example: Page 2,
                    // RowIndex 1, ColumnIndex 0 puts it in the row 1, column 0 Border of
                    // gridEffectControls.
                    switch (getEditor.Page)
                    {
                        case 0:
                            // The typed foreach casts each child, so every child of a page grid
                            // must be a Border; any other element throws InvalidCastException.
                            foreach (Border border in gridMessageControls.Children)
                            {
                                if (Grid.GetRow(border) == getEditor.RowIndex && Grid.GetColumn(border) == getEditor.ColumnIndex)
                                {
                                    border.Child = editor.DisplayControl;
                                    break;
                                }
                            }
                            break;
                        case 1:
                            foreach (Border border in gridLogicControls.Children)
                            {
                                if (Grid.GetRow(border) == getEditor.RowIndex && Grid.GetColumn(border) == getEditor.ColumnIndex)
                                {
                                    border.Child = editor.DisplayControl;
                                    break;
                                }
                            }
                            break;
                        case 2:
                            foreach (Border border in gridEffectControls.Children)
                            {
                                if (Grid.GetRow(border) == getEditor.RowIndex && Grid.GetColumn(border) == getEditor.ColumnIndex)
                                {
                                    border.Child = editor.DisplayControl;
                                    break;
                                }
                            }
                            break;
                        case 3:
                            foreach (Border border in gridPicControls.Children)
                            {
                                if (Grid.GetRow(border) == getEditor.RowIndex && Grid.GetColumn(border) == getEditor.ColumnIndex)
                                {
                                    border.Child = editor.DisplayControl;
                                    break;
                                }
                            }
                            break;
                        case 4:
                            foreach (Border border in gridMusicControls.Children)
                            {
                                if (Grid.GetRow(border) == getEditor.RowIndex && Grid.GetColumn(border) == getEditor.ColumnIndex)
                                {
                                    border.Child = editor.DisplayControl;
                                    break;
                                }
                            }
                            break;
                    }

                    #region 添加至刀片菜单配置文件
                    // Records the default position so that the next load, and later drags, work
                    // from the habit dictionary.
                    EventEditorInfo eeInfo = new EventEditorInfo();
                    eeInfo.CurrentEditorTypeStr = editor.EditorFileName;
                    eeInfo.ColumnIndex = getEditor.ColumnIndex;
                    eeInfo.RowIndex = getEditor.RowIndex;

                    // The dictionary is created on the first default editor. Entries are grouped
                    // per page, and each is appended to the existing list when the page key is
                    // already present.
                    if (GlobalStaticVar.UserTR.UserHabitEventMenuDic == null)
                    {
                        GlobalStaticVar.UserTR.UserHabitEventMenuDic = new Dictionary<int, List<EventEditorInfo>>();
                    }

                    if (GlobalStaticVar.UserTR.UserHabitEventMenuDic.ContainsKey(getEditor.Page))
                    {
                        GlobalStaticVar.UserTR.UserHabitEventMenuDic[getEditor.Page].Add(eeInfo);
                    }
                    else
                    {
                        GlobalStaticVar.UserTR.UserHabitEventMenuDic.Add(getEditor.Page, new List<EventEditorInfo>() { eeInfo });
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// 随用户设置的菜单习惯UserHabitEventMenuDic，生成UI
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="gridContainer"></param>
        private void InitUserHabitEventMenu(int pageIndex, Grid gridContainer)
        {
            // Entries are applied in list order. If two entries name the same cell, the later
            // control replaces the earlier one in that Border.
            foreach (EventEditorInfo item in GlobalStaticVar.UserTR.UserHabitEventMenuDic[pageIndex])
            {
                // Returns null when no loaded editor has this file name, which makes the next line
                // throw and sends InitEditors into its retry path.
                var editor = GetEditorByType(item.CurrentEditorTypeStr);

                editor.DisplayControl.Margin = new Thickness(10, 3, 10, 3);
                editor.DisplayControl.Tag = editor.EditorFileName;

                editor.DisplayControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DisplayControl_PreviewMouseLeftButtonDown);
                editor.DisplayControl.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DisplayControl_PreviewMouseLeftButtonUp);
                editor.DisplayControl.PreviewMouseMove += new MouseEventHandler(DisplayControl_PreviewMouseMove);
                editor.DisplayControl.Drop += new DragEventHandler(DisplayControl_Drop);

                // Unlike the default path, the control is not released from a previous parent
                // first. If an editor name appears on two pages, the second assignment throws
                // because the element already has a parent. The retry in InitEditors removes such
                // duplicates through DeleteAllRightData first.
                foreach (Border border in gridContainer.Children)
                {
                    if (Grid.GetRow(border) == item.RowIndex && Grid.GetColumn(border) == item.ColumnIndex)
                    {
                        border.Child = editor.DisplayControl;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 操作功能列表项交换位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayControl_Drop(object sender, DragEventArgs e)
        {
            // Only drops onto a hosted editor control are handled. The payload must be the
            // two-element array built in DisplayControl_PreviewMouseMove: the dragged control and
            // its page grid's Tag.
            if (sender == null || e == null || e.Data == null || !(sender is UserControl))
            {
                return;
            }

            // Set before the payload checks, so even an unusable payload stops other Drop handlers
            // that skip handled events.
            e.Handled = true;

            //object[]获取操作所必须的信息
            object[] objs = e.Data.GetData(typeof(object[])) as object[];

            if (objs == null || objs.Length != 2)
            {
                return;
            }

            UserControl dragDropedControl = objs[0] as UserControl;

            int dragPageIndex;

            // The page index arrives as the source grid's Tag and is parsed from its string form.
            if (dragDropedControl == null || !int.TryParse(objs[1].ToString(), out dragPageIndex))
            {
                return;
            }

            UserControl currentControl = sender as UserControl;

            //获取该控件所在的Border
            Border currentBorder = CommonClass.GetParentObject<Border>(currentControl);

            //获取被拖拽控件所在的Border
            Border dragDropedBorder = CommonClass.GetParentObject<Border>(dragDropedControl);

            // Cell of the drop target; the dragged control's cell is read from dragDropedBorder
            // further down.
            int tempDragDropedRowIndex = Grid.GetRow(currentBorder);
            int tempDragDropedColumnIndex = Grid.GetColumn(currentBorder);

            #region 修改UserHabitEventMenuDic的数据
            //因为操作时的框选，根本不会移动现有的控件，只会更改附加属性，所以UserHabitEventMenuDic初始化时的数据不会保存控件的实际位置
            //因此，操作UserHabitEventMenuDic。若已被初始化，则修改其数据中的位置信息；若没被初始化，则添加对象进去
            if (GlobalStaticVar.UserTR.UserHabitEventMenuDic.ContainsKey(dragPageIndex))
            {
                // eei1 is the entry at the dragged control's cell and eei2 the entry at the target
                // cell, and both are looked up only in the source page's list. Dropping a control
                // onto itself finds eei1 but never eei2, because of the else-if, so nothing
                // changes.
                EventEditorInfo eei1 = null, eei2 = null;

                foreach (var item in GlobalStaticVar.UserTR.UserHabitEventMenuDic[dragPageIndex])
                {
                    if (item.RowIndex == Grid.GetRow(dragDropedBorder) && item.ColumnIndex == Grid.GetColumn(dragDropedBorder))
                    {
                        eei1 = item;
                    }
                    else if (item.RowIndex == tempDragDropedRowIndex && item.ColumnIndex == tempDragDropedColumnIndex)
                    {
                        eei2 = item;
                    }
                }

                // Stored positions are swapped only when both cells have entries; otherwise the
                // stored layout stays as it was while the controls below are still swapped.
                // Example: source (0,1) and target (2,0) make eei1 (2,0) and eei2 (0,1).
                if (eei1 != null && eei2 != null)
                {
                    eei2.RowIndex = Grid.GetRow(dragDropedBorder);
                    eei2.ColumnIndex = Grid.GetColumn(dragDropedBorder);
                    eei1.RowIndex = tempDragDropedRowIndex;
                    eei1.ColumnIndex = tempDragDropedColumnIndex;
                }
            }
            #endregion

            //将currentContent.Parent和currentContent.Parent的Child，都设为null 
            currentBorder.Child = null;
            // Both Borders are emptied before either is reassigned, because a control cannot
            // become one Border's child while it is still the child of the other.
            dragDropedBorder.Child = null;
            //之后交换位置
            currentBorder.Child = dragDropedControl;
            dragDropedBorder.Child = currentControl;
        }

        /// <summary>
        /// 拖拽时立刻获取鼠标起点坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseMove measures the drag distance from this point.
            startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// 判定双击
        /// 立刻将isCanDrag改为false
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DisplayControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isCanDrag = false;//是否拖拽
            // Resetting to the default Point marks that no press is pending, so movement without a
            // new press starts no drag.
            startPoint = new Point();//需要得到鼠标坐标
        }

        private void DisplayControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isCanDrag)
            {
                try
                {
                    // Skips movement that was not preceded by a recorded press, while startPoint
                    // is still at its default.
                    if (startPoint != new Point())
                    {
                        //鼠标当前的位置
                        Point endPoint = e.GetPosition(null);
                        Vector vs = startPoint - endPoint;

                        // Compares movement since the press with the system minimum drag
                        // distances, so small jitters during a click do not start a drag.
                        if (e.LeftButton == MouseButtonState.Pressed && Math.Abs(vs.X) > SystemParameters.MinimumHorizontalDragDistance
                            || Math.Abs(vs.Y) > SystemParameters.MinimumVerticalDragDistance)
                        {
                            Grid gridContainer = CommonClass.GetParentObject<Grid>(sender as UserControl);

                            // The grid's Tag travels with the control; the drop and drag-enter
                            // handlers parse it as the page index.
                            DataObject obj = new DataObject(new object[] { sender as UserControl, gridContainer.Tag });
                            // DoDragDrop blocks until the drop or cancel completes, so everything
                            // after it runs once the drag is over.
                            DragDrop.DoDragDrop(sender as UserControl, obj, DragDropEffects.Move);

                            startPoint = new Point();
                            isCanDrag = false;

                            #region 设置边框
                            // Hides the cell outlines on the page that was highlighted. That is
                            // the page of the radio button entered during the drag if there was
                            // one, otherwise the source page.
                            int pageIndex;

                            if (currentSelectedBtn != null && currentSelectedBtn.Tag != null && int.TryParse(currentSelectedBtn.Tag.ToString(), out pageIndex))
                            {
                                SetBorderStyleVisible(GetGridByPageIndex(pageIndex), false);
                            }
                            else if (gridContainer.Tag != null && int.TryParse(gridContainer.Tag.ToString(), out pageIndex))
                            {
                                SetBorderStyleVisible(GetGridByPageIndex(pageIndex), false);
                            }
                            #endregion

                            currentSelectedBtn = null;

                            // Called after every drag, whether it ended in a drop or a cancel.
                            ProjectClass.SetUnSaveText();
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            int tempType = int.Parse(btn.Tag?.ToString() ?? "");

            // Applies the click style, then logs a layout operation that includes the button's
            // content.
            SetStyle(btn);

            LogClass.AddLog(BrineLin.LogClass.OperationType.格式或布局,"刀片菜单：",btn.Content.ToString()+"选项");
        }

        void SetStyle(Button btn)
        {
            // If the resource key is missing, the indexer yields null and the button falls back to
            // its default style.
            btn.Style = this.Resources["ClickMenuButtonStyle"] as Style;        //设置新选中的按钮的样式
        }

        /// <summary>
        /// Enables or disables each editor control in the five standard page grids. The user habit
        /// grid for page 5 is not touched, and empty Borders are skipped.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            foreach (Border border in gridMessageControls.Children)
            {
                if (border.Child != null && border.Child is UserControl)
                {
                    (border.Child as UserControl).IsEnabled = isEnabled;
                }
            }
            foreach (Border border in gridLogicControls.Children)
            {
                if (border.Child != null && border.Child is UserControl)
                {
                    (border.Child as UserControl).IsEnabled = isEnabled;
                }
            }
            foreach (Border border in gridEffectControls.Children)
            {
                if (border.Child != null && border.Child is UserControl)
                {
                    (border.Child as UserControl).IsEnabled = isEnabled;
                }
            }
            foreach (Border border in gridPicControls.Children)
            {
                if (border.Child != null && border.Child is UserControl)
                {
                    (border.Child as UserControl).IsEnabled = isEnabled;
                }
            }
            foreach (Border border in gridMusicControls.Children)
            {
                if (border.Child != null && border.Child is UserControl)
                {
                    (border.Child as UserControl).IsEnabled = isEnabled;
                }
            }
        }

        #region 右侧菜单部分其它内容
        /// <summary>
        /// 主程序按钮状态变化时，菜单同时动态改变，以相同输出编辑菜单
        /// </summary>
        /// <param name="tempType"></param>
        internal void ChangeMenuItem(int tempType)
        {
            // Values 1 to 5 check the radio buttons mes, logic, effect, pic and mic in that order;
            // any other value leaves the selection unchanged.
            switch (tempType)
            {
                case 1: mes.IsChecked = true; break;
                case 2: logic.IsChecked = true; break;
                case 3: effect.IsChecked = true; break;
                case 4: pic.IsChecked = true; break;
                case 5: mic.IsChecked = true; break;
            }
        }

        private void mes_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering checks the radio button without a click.
            if (sender != null)
            {
                (sender as RadioButton).IsChecked = true;
            }
        }
        #endregion

        /// <summary>
        /// 设置当前刀片菜单项点击切换的页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mes_DragEnter(object sender, DragEventArgs e)
        {
            // During a drag, entering a page button checks it and remembers it. Grid_DragEnter,
            // Grid_DragLeave and the end of the drag then outline that button's page instead of
            // the source page.
            if (sender is ImageEventMenuRadioButton)
            {
                (sender as ImageEventMenuRadioButton).IsChecked = true;
                currentSelectedBtn = (sender as ImageEventMenuRadioButton);
            }
        }

        /// <summary>
        /// Removes the editor whose control Tag equals displayControlName from gridContainer and
        /// from that page's list, and returns the removed entry. The Border is emptied only when a
        /// matching list entry exists. The result is null when no Border holds such a control, when
        /// the grid's Tag is not a number, or when the list has no entry with that name.
        /// </summary>
        private EventEditorInfo DeleteControl(string displayControlName,Grid gridContainer)
        {
            EventEditorInfo returnEEI = null;
            foreach (UIElement item in gridContainer.Children)
            {
                if (item is Border && ((item as Border).Child != null && (item as Border).Child is UserControl &&
                    ((item as Border).Child as UserControl).Tag != null && (((item as Border).Child as UserControl).Tag.ToString().Equals(displayControlName))))
                {
                    int pageIndex;
                    if (gridContainer.Tag == null || !int.TryParse(gridContainer.Tag.ToString(), out pageIndex))
                    {
                        break;
                    }
                    foreach (var eei in GlobalStaticVar.UserTR.UserHabitEventMenuDic[pageIndex])
                    {
                        if (eei.CurrentEditorTypeStr.Equals(displayControlName))
                        {
                            //先保存备份
                            returnEEI = eei;

                            // Removing inside the foreach works only because the loop breaks right
                            // after; continuing would make the list enumerator throw.
                            GlobalStaticVar.UserTR.UserHabitEventMenuDic[pageIndex].Remove(eei);

                            if (item is Border)
                            {
                                (item as Border).Child = null;//将Grid中的Border的Child一个个移出到空
                            }
                            break;
                        }
                    }

                    break;
                }

            }

            return returnEEI;
        }

        private void Border_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// 用户配置无法加载时，删除所有存在右侧的功能编辑器
        /// </summary>
        private void DeleteAllRightData()
        {
            List<int> groupKeys = GlobalStaticVar.UserTR.UserHabitEventMenuDic.Keys.ToList();
            // Sorting ascending and walking backwards visits the highest page first, so page 5,
            // the user habit page, keeps an editor that also appears on a standard page.
            groupKeys.Sort();//将Dictionary排序

            List<string> keepStrList = new List<string>();

            // Keeps the first occurrence of each editor name and removes every later one, whether
            // it is on a lower page or later in the same list. Example: page 5 holds A, and page 0
            // holds A and B, so page 0 is left with only B.
            for (int i = groupKeys.Count - 1; i >= 0; i--)
            {
                List<EventEditorInfo> keepControlInfo = new List<EventEditorInfo>();
                foreach (var eei in GlobalStaticVar.UserTR.UserHabitEventMenuDic[groupKeys[i]])
                {
                    if (keepStrList.Contains(eei.CurrentEditorTypeStr))
                    {
                        keepControlInfo.Add(eei);
                    }
                    else
                    {
                        keepStrList.Add(eei.CurrentEditorTypeStr);
                    }
                }

                // Duplicates are collected first and removed after the foreach has ended, because
                // removing while enumerating the same list would throw.
                if (keepControlInfo.Count > 0)
                {
                    foreach (var eei in keepControlInfo)
                    {
                        GlobalStaticVar.UserTR.UserHabitEventMenuDic[groupKeys[i]].Remove(eei);
                    }
                }

                keepControlInfo.Clear();
            }
            keepStrList.Clear();
            groupKeys.Clear();
        }

        /// <summary>
        /// 设置边框大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts only the same two-element payload as DisplayControl_Drop, so drags of other
            // data change nothing.
            if (e == null || e.Data == null)
            {
                return;
            }

            //object[]获取操作所必须的信息
            object[] objs = e.Data.GetData(typeof(object[])) as object[];

            if (objs == null || objs.Length != 2)
            {
                return;
            }

            int dragPageIndex;

            if (!(objs[0] is UserControl) || !int.TryParse(objs[1].ToString(), out dragPageIndex))
            {
                return;
            }

            // Outlines the empty cells of the button entered during this drag, or of the source
            // page when no button was entered. A button whose Tag is not a number outlines
            // nothing.
            if (currentSelectedBtn == null)
            {
                SetBorderStyleVisible(GetGridByPageIndex(dragPageIndex), true);
            }
            else
            {
                int pageIndex;

                if (currentSelectedBtn.Tag != null && int.TryParse(currentSelectedBtn.Tag.ToString(), out pageIndex))
                {
                    SetBorderStyleVisible(GetGridByPageIndex(pageIndex), true);
                }
            }
        }

        private void Grid_DragLeave(object sender, DragEventArgs e)
        {
            if (e == null || e.Data == null)
            {
                return;
            }

            //object[]获取操作所必须的信息
            object[] objs = e.Data.GetData(typeof(object[])) as object[];

            if (objs == null || objs.Length != 2)
            {
                return;
            }

            int dragPageIndex;

            if (!(objs[0] is UserControl) || !int.TryParse(objs[1].ToString(), out dragPageIndex))
            {
                return;
            }

            // Mirrors Grid_DragEnter, hiding the outlines on the same page where they would have
            // been shown.
            if (currentSelectedBtn == null)
            {
                SetBorderStyleVisible(GetGridByPageIndex(dragPageIndex), false);
            }
            else
            {
                int pageIndex;

                if (currentSelectedBtn.Tag != null && int.TryParse(currentSelectedBtn.Tag.ToString(), out pageIndex))
                {
                    SetBorderStyleVisible(GetGridByPageIndex(pageIndex), false);
                }
            }
        }

        /// <summary>
        /// 由pageIndex获得GridContainer
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        private Grid GetGridByPageIndex(int pageIndex)
        {
            Grid gridContainer = null;
            // Same page mapping as InitEditors, from 0 message to 5 user habit; any other index
            // returns null.
            switch (pageIndex)
            {
                case 0: gridContainer = gridMessageControls;
                    break;
                case 1: gridContainer = gridLogicControls;
                    break;
                case 2: gridContainer = gridEffectControls;
                    break;
                case 3: gridContainer = gridPicControls;
                    break;
                case 4: gridContainer = gridMusicControls;
                    break;
                case 5: gridContainer = gridUserHabitControls;
                    break;
            }

            return gridContainer;
        }

        /// <summary>
        /// 游戏拖拽中设置边框
        /// </summary>
        /// <param name="gridContainer">待调整的Grid</param>
        /// <param name="isShow">是否显示边框</param>
        private void SetBorderStyleVisible(Grid gridContainer, bool isShow)
        {
            // Like the placement loops, this requires every child of the grid to be a Border.
            foreach (Border border in gridContainer.Children)
            {
                if (isShow)
                {
                    // Only empty cells are outlined and given a minimum size, so they become
                    // visible drop areas. A transparent background, unlike a null one, lets the
                    // empty Border receive mouse and drag hit tests.
                    if (border.Child == null)
                    {
                        border.BorderThickness = new Thickness(1.0);
                        border.MinHeight = 32;
                        border.MinWidth = 10;
                        border.Margin = new Thickness(10, 3, 10, 3);
                        border.Background = new SolidColorBrush(Colors.Transparent);
                    }
                }
                else
                {
                    // Hiding resets every Border, occupied or not, to zero thickness, size and
                    // margin. The background set when showing is left in place.
                    border.BorderThickness = new Thickness(0.0);
                    border.MinHeight = 0;
                    border.MinWidth = 0;
                    border.Margin = new Thickness(0.0);
                }
            }
        }

        /// <summary>
        /// 通过序号获取刀片
        /// </summary>
        /// <param name="editorType"></param>
        /// <returns></returns>
        private EditorBase GetEditorByType(string editorType)
        {
            EditorBase retEditor = null;
            // Linear search that returns the first loaded editor whose EditorFileName matches, or
            // null if none does; a null editorType never matches.
            foreach (EditorBase editor in EventEditorLoader.Instance.HardEditors)
            {
                if (editor.EditorFileName.Equals(editorType))
                {
                    retEditor = editor;
                    break;
                }
            }

            return retEditor;
        }
    }
}

/*
 * Manages the editor window for animation files: it loads every .oaf2 file from the project's
 * Graphics\Oafs folder into OAFS and mirrors them as a two-level tree (animation sets, then their
 * actions) in OAFList. Each set also has a trailing "add action" entry, and the tree ends with an
 * "add set" entry. A set's node Id and its position in OAFList equal its index in OAFS, and an
 * action node's ParentId names that set. Tree lookup and the selection handler rely on this when
 * they index OAFS and OAFList directly. Selecting a node sets currentOAFIndex and
 * currentActionIndex and switches the side panels between background/BGM editing and frame
 * editing. Double-clicking a node adds an animation set or action, or starts a rename.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO;
using AvgMaker_Editor_WPF.Dialog;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.User;
using JalsaRia;
using System.Windows.Media.Effects;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;
using ag = MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using Newtonsoft.Json;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using System.Runtime.InteropServices;
using ShowDropData = AvgMaker_Editor_WPF.Root.ShowData;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// OAFMakerMainForm.xaml 的交互逻辑
    /// </summary>
    public partial class OAFMakerMainForm : System.Windows.Window
    {

        #region 再编辑oaf
        /// <summary>
        /// 动画列表
        /// </summary>
        List<MELSARELAnimationFormatNew> OAFS;

        /// <summary>
        /// TreeView数据
        /// </summary>
        ObservableCollection<ag.OAFNode> OAFList;

        /// <summary>
        /// 动画集根节点
        /// </summary>
        ag.OAFNode ParentOAFNode;


        /// <summary>
        /// 右键树控件协助结构
        /// </summary>
        ag.OAFNode oAFNode;

        /// <summary>
        /// 动画文件大小
        /// </summary>
        List<string> GetMB;
        #endregion

        List<int> IdList = new List<int>();

        #region 绑定文件
        /// <summary>
        /// 当前绑定的相对舞台（1280*720）数据index的列表
        /// </summary>
        List<ag.OAFBindItem> bindList;

        /// <summary>
        /// 当前绑定的背景(1280*720)
        /// </summary>
        List<ag.OAFBindItem> bindOAFList;

        /// <summary>
        /// When this is non-null, it is made the selected item on ShowCanvas each time an
        /// animation-set node is selected.
        /// </summary>
        ag.OAFBindItem bingBgItem;

        ag.OAFBindItem bingShowBgItem;
        #endregion

        #region 各种状态变量
        /// <summary>
        /// 是否进入设置bgm的状态
        /// </summary>
        bool isSetBgm;

        /// <summary>
        /// 当前的动作的oaf文件index
        /// </summary>
        int currentOAFIndex;

        /// <summary>
        /// 当前动作在oaf中的index
        /// </summary>
        int currentActionIndex;

        /// <summary>
        /// 当前帧的index
        /// </summary>
        int curentFrameIndex;

        /// <summary>
        /// 当前材质的index
        /// </summary>
        int currentMaterialIndex;

        #endregion

        /// <summary>
        /// 显示数据
        /// </summary>
        ObservableCollection<ShowDropData> showItems;


        List<string> getPicPaths;//获取帧图片用的paths,尊重原顺序，不能被打乱

        List<string> addPicPaths; //已添加的帧图片

        List<string> getAllPicPaths; //扫描得到所有图片用的path,尊重原顺序，不能被打乱

        /// <summary>
        /// In the selection handler each entry is a two-element array holding an animation-set
        /// index and then an action index. Selecting an action clears the list and stores only that
        /// one pair.
        /// </summary>
        List<int[]> playActionHash; //保存所有帧的hashcode

        List<MELSARELAnimationFormatNew.ActionNew> playActionList; //指定播放动画集，当starAction中保存信息播放完成后无触发指定动画，则随机播放

        ag.OAFNode clipActionData; //粘贴的动作临时保存
        MELSARELAnimationFormatNew.ActionNew clipAcion;

        TreeViewItem treeViewitem;

        ag.OAFNode reNameSelectNode;

        List<string> newNameList; // 保存新的动画集名
        List<string> oldNameList; // 保存旧的动画集名
        List<string> OldOAFSName; // //确认后做文件夹（重命名）
        List<string> OldActionsName; // //确认后做文件夹（重命名）

        ShowDropData _showData;
        #region 浏览窗口
        AvgMaker_Editor_WPF.Dialog.BrowsePic Browsepic;
        #endregion

        System.Windows.Point _lastMouseDown;

        ag.OAFNode _targetStuff;

        BackgroundWorker loadLocalBackgroudworker;

        System.Windows.Point startPoint;

        ListBoxItem lbiLast;

        bool isWindowStateMax;

        /// <summary>
        /// Locals named i in InitTree, GetNodeIndex, FindVisualChild and addOAF hide this field, so
        /// those loops never change it.
        /// </summary>
        int i;

        string nodeName = "";

        System.Windows.Controls.TextBox tempTextBox = new System.Windows.Controls.TextBox();

        string newName = string.Empty;

        string _path = string.Empty;

        List<DispatcherOperation> dispatcherList = new List<DispatcherOperation>();

        int nameLargeLength = 7;

        /// <summary>
        /// Imported from user32 so the constructor can make the currently active native window this
        /// window's owner.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();

        public OAFMakerMainForm()
        {
            InitializeComponent();
            var interopHelper = new System.Windows.Interop.WindowInteropHelper(this);
            // The owner is set through the window handle because it may not be a WPF Window, which
            // the Window.Owner property requires; the owner relation keeps this window above its
            // owner.
            interopHelper.Owner = GetActiveWindow(); //Winform事件调用弹主WPF的方法
            //基础列表
            OAFS = new List<MELSARELAnimationFormatNew>();

            // GetMB holds one size label per entry of OAFS, in the same order; InitTree builds
            // nothing when the two counts differ.
            GetMB = new List<string>();

            //动画编辑的列表
            OAFList = new ObservableCollection<ag.OAFNode>();

            //播放设置页面
            showItems = new ObservableCollection<ShowDropData>();

            bindList = new List<ag.OAFBindItem>();

            bindOAFList = new List<ag.OAFBindItem>();

            //改名oaf
            oldNameList = new List<string>();
            newNameList = new List<string>();

            //获取资料内图片相关
            getAllPicPaths = new List<string>();
            getPicPaths = new List<string>();
            addPicPaths = new List<string>();

            //获取图片到内存里，并显示到pic列表里
            playActionList = new List<MELSARELAnimationFormatNew.ActionNew>();
            playActionHash = new List<int[]>();

            //获取到相应图片预览
            Browsepic = new BrowsePic(false, "* 可拖拽到屏幕上");

            oAFNode = new ag.OAFNode();

            OldOAFSName = new List<string>();
            OldActionsName = new List<string>();
        }

        BackgroundWorker saveOafBackgroudworker;
        Storyboard board;
        List<BitmapFrame> frameList;
        /// <summary>
        /// Sets up the window on load: editing stays disabled until a tree node is selected, and
        /// the detail panels stay hidden until then. The files are loaded, and only after that are
        /// the child controls' events wired to this window's handlers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblTitle.Content = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("OAF_BIANJIDONGTAITUPIAN");
            setOperation(false);
            this.frameDetailSet.Visibility = Visibility.Collapsed;
            this.bgmDetailSet.Visibility = Visibility.Collapsed;
            // Only for a 1280-wide project screen are the three background radio buttons given the
            // grey foreground.
            if (GlobalTempVar.Pdata.Screen_hash.Width == 1280)
            {
                this.rbtnTransparent.Foreground = this.rbtnWhite.Foreground = this.rbtnBlack.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
            }

            // Loading comes before the event subscriptions, so the initial tree build raises no
            // detail-control callbacks into this window.
            BindOafListData();
            this.setPicDetails.UpdateMainSenceByFrame += UpdateMainSenceByFrame;
            this.setPicDetails.UpdateLayerNameEvent += UpdateLayerName;
            this.setPicDetails.ChangeLayerOrderEvent += ChangeLayerOrderEvent;
            this.setPicDetails.FrameSetEvent += FrameSetEvent;
            this.setPicDetails.SelectingFrameEvent += SelectingFrameEvent;
            this.setPicDetails.DragOneFrameDataEvent += DragOneFrameDataEvent;
            this.setPicDetails.UpdateSourceDataEvent += UpdateSourceDataEvent;
            this.ShowCanvas.UpdatePlayActionFrame += UpdatePlayActionFrame;

        }

        /// <summary>
        /// 绑定动画列表数据
        /// </summary>
        private void BindOafListData()
        {
            // Both lists are emptied together so that the rescan below keeps them parallel.
            OAFS.Clear();
            GetMB.Clear();

            #region 遍历动画目录
            if (System.IO.Directory.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs"))
            {
                DirectoryInfo dir = new DirectoryInfo(GlobalTempVar.ProjectPath + @"\Graphics\Oafs");

                FileInfo[] oafFis = dir.GetFiles();
                foreach (FileInfo fis in oafFis)
                {
                    // The extension comparison is exact and case-sensitive, so only files ending
                    // in lower-case ".oaf2" are loaded.
                    if (fis.Extension == ".oaf2")
                    {
                        // A file whose constructor throws is skipped, and loading goes on. OAFS
                        // can then hold fewer entries than there are files, and later indices
                        // count only the files that loaded.
                        try
                        {
                            MELSARELAnimationFormatNew oafNew = new MELSARELAnimationFormatNew(fis.FullName);
                            OAFS.Add(oafNew);
                        }
                        catch { 
                            
                        }
                    }
                }
            }
            #endregion

            ChangeXY();
            // InitTree draws nothing unless, after this call, GetMB holds exactly one size entry
            // per loaded file.
            GetAllPicSize(true);
            // The tree is bound to the same collection instance that InitTree clears and refills,
            // so later changes show without rebinding.
            this.listTree.ItemsSource = OAFList;

            InitTree();
        }

        /// <summary>
        /// 初始化treeView的节点数据
        /// </summary>
        /// <param name="flag">是否刷新焦点</param>
        private void InitTree(bool flag = true)
        {
            // Leaves the tree unchanged when sizes and files are out of step, because GetMB[i]
            // below is read for every OAFS index.
            if (OAFS == null || GetMB == null || OAFS.Count != GetMB.Count) return;

            OAFList.Clear();

            // The root node is never shown; it keeps the same set nodes as OAFList so that addOAF
            // can locate the "add set" entry among its children. Id -1 matches the ParentId of
            // every set node.
            ParentOAFNode = new ag.OAFNode();
            ParentOAFNode.Id = -1;
            ParentOAFNode.ParentId = -2; //默认-2

            for (int i = 0; i < OAFS.Count; i++)
            {
                ag.OAFNode oaf = new ag.OAFNode();

                oaf.ChildNodes = new System.Collections.ObjectModel.ObservableCollection<ag.OAFNode>();
                // For example, with three loaded files the sets get Ids 0, 1 and 2, and their
                // actions get ParentId 0, 1 or 2 plus their own list position as Id.
                oaf.Id = i; //动作集的id
                oaf.ParentId = -1; //动作集的id

                oaf.IsAction = false;
                oaf.IsActionAdd = false;
                oaf.IsOafAdd = false;

                oaf.Size = "文件大小[" + GetMB[i].ToString() + "]";
                oaf.Name = OAFS[i].Oaf2Name;

                for (int j = 0; j < OAFS[i].Actions.Count; j++)
                {
                    ag.OAFNode act = new ag.OAFNode();
                    // A stored flag of "1" marks the action as pre-selected in the tree. The flag
                    // is then emptied in the loaded data, so it applies only to this first build.
                    if (OAFS[i].Actions[j].Obligate2 == "1")
                    {
                        act.isSelect = true;
                        OAFS[i].Actions[j].Obligate2 = ""; //清理下数据
                    }

                    act.Id = j;
                    act.ParentId = i;
                    act.IsAction = true;
                    act.IsOafAdd = false;
                    act.IsActionAdd = false;

                    act.Framecount = OAFS[i].Actions[j].Oaf2Frames.Count.ToString() + "帧";
                    act.Name = OAFS[i].Actions[j].ActionName;

                    oaf.ChildNodes.Add(act);
                }

                ag.OAFNode oafActionAdd = new ag.OAFNode();
                // Id 998 and IsActionAdd mark the per-set "add action" entry, which is always the
                // last child of its set; its ParentId is the set index.
                oafActionAdd.Id = 998;
                oafActionAdd.ParentId = i;

                oafActionAdd.IsAction = true;
                oafActionAdd.IsActionAdd = true;
                oafActionAdd.IsOafAdd = false;
                oafActionAdd.Name = "双击加子动画";

                oaf.ChildNodes.Add(oafActionAdd);

                OAFList.Add(oaf);

                ParentOAFNode.ChildNodes.Add(oaf);
            }

            ag.OAFNode onOafAdd = new ag.OAFNode();
            onOafAdd.ChildNodes = new ObservableCollection<ag.OAFNode>();
            // Id 999 and IsOafAdd mark the "add set" entry, which is always last in OAFList.
            onOafAdd.Id = 999;
            onOafAdd.ParentId = -1;

            onOafAdd.IsAction = false;
            onOafAdd.IsOafAdd = true;
            onOafAdd.IsActionAdd = false;

            onOafAdd.Name = "双击添加新项";

            OAFList.Add(onOafAdd);

            ParentOAFNode.ChildNodes.Add(onOafAdd);

            if (flag)
            {
                // OAFList[0] always exists here, because the "add set" entry was just appended
                // even when no files loaded.
                ItemFocus(OAFList[0]);
            }

        }

        /// <summary>
        /// 初始化stop , ResultNode 
        /// </summary>
        public void InitStopAndNode()
        {
            // Resets the search flag and the result to their start values before a tree search.
            stop = false;
            resultNode = null;

        }


        /// <summary>
        /// 示意停止树查询
        /// </summary>
        public bool stop;

        public ag.OAFNode resultNode;

        /// <summary>
        /// 找到节点所在的index
        /// </summary>
        private int GetNodeIndex(ObservableCollection<ag.OAFNode> nodeList, ag.OAFNode mn)
        {
            // Gives 0 both for an empty or null list and when the node is not found, so callers
            // can't tell a miss from a match at index 0.
            if (nodeList == null || nodeList.Count <= 0)
                return 0;

            for (int i = 0; i < nodeList.Count; i++)
            {
                // Comparison uses the node's Equals; with the default reference equality this
                // finds the same instance, not an equal-looking one.
                if (nodeList[i].Equals(mn))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 找到内容节点
        /// </summary>
        /// <param name="stuff"></param>
        /// <returns></returns>
        private TreeViewItem GetContainerFromStuff(ag.OAFNode stuff)
        {
            try
            {
                Stack<ag.OAFNode> _stackStuff = new Stack<ag.OAFNode>();
                _stackStuff.Push(stuff);
                InitStopAndNode();

                // An action's container can be reached only through its set's container, so the
                // set (OAFList[ParentId]) is pushed last and popped first. For a set node,
                // ParentId is -1 and only the node itself is searched from the tree root.
                if (stuff.ParentId >= 0)
                {
                    ag.OAFNode parent = OAFList[stuff.ParentId];
                    _stackStuff.Push(parent);
                    InitStopAndNode();
                }

                var container = listTree as ItemsControl;
                while (_stackStuff.Count > 0 && container != null)
                {
                    var child = _stackStuff.Pop();
                    // ContainerFromItem returns null when the item's container has not been
                    // generated, for example under a collapsed set. The loop then stops, and the
                    // method returns null.
                    container = container.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;
                }

                return container as TreeViewItem;
            }
            catch (Exception)
            {
                return null;
            }

        }


        /// <summary>
        /// 获得需要的节点
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            // Starts with the element itself and climbs visual parents until it reaches a
            // TreeViewItem. It returns null when the top of the tree, or a parent that is not a
            // UIElement, comes first.
            TreeViewItem container = element as TreeViewItem;
            while (container == null && element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }
            return container;
        }

        /// <summary>
        /// 获取父容器，如果没有，返回null
        /// </summary>
        /// <typeparam name="TreeViewItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public TreeViewItem GetParentObjectEx<TreeViewItem>(DependencyObject obj) where TreeViewItem : FrameworkElement
        {
            // The type parameter is named TreeViewItem and hides the WPF class of that name, so
            // this finds the nearest ancestor of any FrameworkElement type given. The search
            // starts at the parent, so obj itself is never returned.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (parent is TreeViewItem)
                {
                    return (TreeViewItem)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);  //使用可视化树节点
            }

            return null;
        }


        /// <summary>
        /// 找到匹配的子元素
        /// </summary>
        /// <typeparam name="childItem"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            // Depth-first search: each child is tested before its own descendants, and the first
            // match in that order is returned; null means no match anywhere below obj.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }


        /// <summary>
        /// 切换节点的展开状态
        /// </summary>
        private void Tree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // If no branch below matches, this detached item has no OAFNode DataContext, so
            // nothing is toggled.
            TreeViewItem currentItem = new TreeViewItem();

            if (sender.GetType() == typeof(System.Windows.Controls.Primitives.ToggleButton))  //for展开按钮  
            {
                System.Windows.Controls.Primitives.ToggleButton btn = (System.Windows.Controls.Primitives.ToggleButton)sender;
                currentItem = (TreeViewItem)((ContentPresenter)(btn.Tag)).TemplatedParent;
            }
            else if (sender.GetType() == typeof(System.Windows.Controls.Border))
            {
                System.Windows.Controls.Border border = (System.Windows.Controls.Border)sender;
                currentItem = (TreeViewItem)((ContentPresenter)(border.Tag)).TemplatedParent;
            }
            else if (e.Source.GetType() == typeof(System.Windows.Controls.TreeViewItem))
            {
                currentItem = (TreeViewItem)sender;
            }


            // Only action nodes and the "add set" entry toggle on click; clicks on animation-set
            // nodes leave their expansion unchanged.
            if (currentItem != null && currentItem.DataContext is ag.OAFNode &&
                (((ag.OAFNode)currentItem.DataContext).IsAction ||
                ((ag.OAFNode)currentItem.DataContext).IsOafAdd))
            {
                currentItem.IsExpanded = !currentItem.IsExpanded;
            }
        }

        /// <summary>
        /// 使得节点获得焦点
        /// </summary>
        /// <param name="sBatch"></param>
        public void ItemFocus(ag.OAFNode sBatch)
        {
            // Does nothing when the node's container hasn't been generated, such as an action
            // inside a collapsed set.
            TreeViewItem item = GetContainerFromStuff(sBatch);
            if (item == null) return;
            item.IsSelected = true;
            item.Focus();
        }


        #region 增删列表动作
        private void listTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double-clicked node is kept in reNameSelectNode, so later steps of the add or
            // rename flow can read it.
            reNameSelectNode = (ag.OAFNode)listTree.SelectedItem; //treeView双击选择的项
            if (reNameSelectNode == null) return;

            #region add操作
            if (reNameSelectNode.IsOafAdd)
            {
                // A new set is appended, so its index is the current count; with three sets
                // loaded, the new set gets index 3.
                currentOAFIndex = OAFS.Count;
                this.addOAF();
            }

            if (reNameSelectNode.IsActionAdd)
            {
                currentOAFIndex = reNameSelectNode.ParentId;
                // A new action is appended to its set, so its index is that set's current action
                // count.
                currentActionIndex = OAFS[currentOAFIndex].Actions.Count;
                addAction();
            }
            #endregion

            // Only real set and action nodes reach renaming. The "add" entries are excluded even
            // after the add above, because reNameSelectNode still refers to the entry that was
            // double-clicked.
            if (!reNameSelectNode.IsActionAdd && !reNameSelectNode.IsOafAdd)
            {

                if (reNameSelectNode.IsAction)
                {
                    //点击自己在父节点中的Id
                    currentOAFIndex = reNameSelectNode.ParentId;
                    currentActionIndex = reNameSelectNode.Id;

                }
                else
                {
                    currentOAFIndex = reNameSelectNode.Id;
                }

                renameOAF(e);
            }
        }

        /// <summary>
        /// 切换选中的树节点
        /// </summary>
        private void listTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Both panels are hidden first, so each branch below only has to show the one it
                // needs; before the window is loaded, the handler stops after this.
                this.frameDetailSet.Visibility = Visibility.Collapsed;
                this.bgmDetailSet.Visibility = Visibility.Collapsed;
                if (!this.IsLoaded) return;

                if (listTree.SelectedItem != null)
                {
                    ag.OAFNode selectNode = listTree.SelectedItem as ag.OAFNode;
                    if (selectNode != null)
                    {
                        if (selectNode.IsOafAdd)
                        {
                            //添加动画集的节点
                            currentOAFIndex = OAFS.Count;
                            // An "add" entry has no data to edit, so editing and the canvas are
                            // turned off.
                            setOperation(false);
                            isSetBgm = false;
                            this.ShowCanvas.IsEnabled = false;
                            this.frameDetailSet.Visibility = Visibility.Collapsed;
                            this.bgmDetailSet.Visibility = Visibility.Collapsed;
                        }
                        else if (!selectNode.IsOafAdd && !selectNode.IsAction)
                        {
                            //动画集节点，设置背景和bgm
                            currentOAFIndex = selectNode.Id;
                            setOperation(true);
                            InitBgmShowCanvas();
                            LoadLocalImageData();
                            lblSelActionName.Content = OAFS[currentOAFIndex].Oaf2Name;
                            showBgmValue();
                            if (bingBgItem != null)
                            {
                                this.ShowCanvas.SetSelectItem(bingBgItem);
                            }
                            // Playback controls are turned off while a set's background and BGM
                            // are edited; isSetBgm records that mode.
                            ckNoOff.IsEnabled = false;
                            playImg.IsEnabled = false;
                            isSetBgm = true;
                            this.ShowCanvas.IsEnabled = true;
                            bgmControl.InitBgm(OAFS[currentOAFIndex].BgmPath);
                            this.frameDetailSet.Visibility = Visibility.Collapsed;
                            this.bgmDetailSet.Visibility = Visibility.Visible;
                        }
                        else if (selectNode.IsActionAdd)
                        {
                            //添加子动画的节点
                            currentOAFIndex = selectNode.ParentId;
                            currentActionIndex = OAFS[currentOAFIndex].Actions.Count;
                            setOperation(false);
                            isSetBgm = false;
                            this.ShowCanvas.IsEnabled = false;
                            this.frameDetailSet.Visibility = Visibility.Collapsed;
                            this.bgmDetailSet.Visibility = Visibility.Collapsed;
                        }
                        else if (!selectNode.IsOafAdd && !selectNode.IsActionAdd && selectNode.IsAction)
                        {
                            //子动画节点，设置帧
                            currentOAFIndex = selectNode.ParentId;
                            currentActionIndex = selectNode.Id;
                            curentFrameIndex = 0;
                            setOperation(true);
                            // The playback list is reset to hold just the selected action's set
                            // and action indices.
                            playActionHash.Clear();
                            int[] actionHash = new int[2];
                            actionHash[0] = currentOAFIndex;
                            actionHash[1] = currentActionIndex;
                            playActionHash.Add(actionHash);
                            InitCanvas();
                            LoadLocalImageData();
                            lblSelActionName.Content = OAFS[currentOAFIndex].Actions[currentActionIndex].ActionName;
                            this.setPicDetails.ClearClipboard();
                            // Frame editing is handed the selected action object and its current
                            // frame count.
                            this.setPicDetails.Init(OAFS[currentOAFIndex].Actions[currentActionIndex], OAFS[currentOAFIndex].Actions[currentActionIndex].Oaf2Frames.Count);
                            ckNoOff.IsChecked = true;
                            isSetBgm = false;
                            this.ShowCanvas.IsEnabled = true;
                            // Only a stored value of 1 checks the box; any other value leaves it
                            // unchecked.
                            if (OAFS[currentOAFIndex].Actions[currentActionIndex].IsSupport == 1)
                            {
                                cbIsSupport.IsChecked = true;
                            }
                            else
                            {
                                cbIsSupport.IsChecked = false;
                            }
                            this.frameDetailSet.Visibility = Visibility.Visible;
                            this.bgmDetailSet.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while switching nodes is logged, not rethrown, so the window stays
                // open and the panels may be left partly updated.
                BrineLin.LogClass.RuningLog("OAFMakerMainForm-listTree_SelectedItemChanged句柄操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 添加新的oaf
        /// </summary>
        private void addOAF()
        {
            // Expects the "add set" entry to be selected. Its index among the root's children
            // equals OAFS.Count before the add, so pos, lastIndex and currentOAFIndex (set by the
            // double-click handler) all name the new set.
            ag.OAFNode onOafAdd = (ag.OAFNode)listTree.SelectedItem;
            int pos = GetNodeIndex(this.ParentOAFNode.ChildNodes, onOafAdd); //当前oaf集合节点的index

            //生成不重名
            int i = 1;
            // Tries "动态立绘1", "动态立绘2" and so on until CheckNameAdd accepts the name; if 1 and 2 are
            // taken, the result is "动态立绘3".
            string addName = "动态立绘" + i.ToString();
            while (!CheckNameAdd(addName))
            {
                i++;
                addName = "动态立绘" + i.ToString();
            }

            int lastIndex = OAFS.Count; //保存最后一个插入的位置
            // The author is the signed-in user's name, or an empty string when there is no user
            // info or no user name.
            OAFS.Add(new MELSARELAnimationFormatNew(addName, GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.UserName == null ? "" : GlobalStaticVar.userInfo.UserName, 0, 0, 0, 0));
            // A size label is added at once, so GetMB keeps one entry per OAFS entry, as InitTree
            // requires.
            GetMB.Add("0B");

            List<string> layerList = new List<string>();
            layerList.Add("动画层1");
            // Every new set starts with one action, "子动画1", that has a single layer, "动画层1".
            OAFS[currentOAFIndex].Actions.Add(new MELSARELAnimationFormatNew.ActionNew("子动画1", new List<MELSARELAnimationFormatNew.FrameNew>(), 0, layerList, "", "")); //保存主动画oaf的格式

            // The first action is filled with 360 empty frames, so its tree node reads "360帧".
            for (int frameIndex = 0; frameIndex < 360; frameIndex++)
            {
                OAFS[currentOAFIndex].Actions[0].Oaf2Frames.Add(new MELSARELAnimationFormatNew.FrameNew(new List<MELSARELAnimationFormatNew.FramePicNew>()));
            }

            // Each set gets a folder named after it under Graphics\Oafs, created only when it
            // doesn't exist yet.
            if (!System.IO.Directory.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + addName))
            {
                RENVALOR.FileClass.BuildDir(GlobalTempVar.ProjectPath + @"\Graphics\Oafs\" + addName);
            }


            //添加树节点
            ag.OAFNode oaf = new ag.OAFNode();

            // The Id is the new index in OAFS, which keeps node Id, OAFList position and OAFS
            // index in step.
            oaf.Id = lastIndex; //动作集的id
            oaf.ParentId = -1; //动作集的id

            oaf.IsAction = false;
            oaf.IsOafAdd = false;
            oaf.IsActionAdd = false;

            // GetMB[pos] and OAFS[pos] are the entries just appended, since pos equals the old
            // count; for example, with three sets, pos is 3 and the label reads "0B".
            oaf.Size = "文件大小[" + GetMB[pos].ToString() + "]";
            oaf.Name = OAFS[pos].Oaf2Name;


            ag.OAFNode act = new ag.OAFNode();
            act.Id = 0;
            act.ParentId = oaf.Id;
            act.IsAction = true;
            act.IsOafAdd = false;
            act.IsActionAdd = false;

            act.Framecount = OAFS[pos].Actions[0].Oaf2Frames.Count.ToString() + "帧";
            act.Name = OAFS[pos].Actions[0].ActionName;

            oaf.ChildNodes.Add(act);


            ag.OAFNode oafActionAdd = new ag.OAFNode();
            oafActionAdd.Id = 998;
            oafActionAdd.ParentId = oaf.Id;

            oafActionAdd.IsAction = true;
            oafActionAdd.IsActionAdd = true;
            oafActionAdd.IsOafAdd = false;
            oafActionAdd.Name = "双击加子动画";

            oaf.ChildNodes.Add(oafActionAdd);

            // Inserting at pos puts the new set just before the "add set" entry. With three sets,
            // the new node goes to index 3 and the entry moves to 4 in both OAFList and the root's
            // children.
            this.OAFList.Insert(pos, oaf);

            this.ParentOAFNode.ChildNodes.Insert(pos, oaf);
            //刷新焦点

            ItemFocus(OAFList[pos]);
        }
        #endregion
    }
}

/*
 * Builds the animation editor window entirely in code and wires its tree, picture list, preview,
 * playback and parameter controls to handlers. The remaining members keep editing state
 * consistent. setOperation turns the editing controls on or off and resets playback and the
 * picture list. ChangeID renumbers tree children after a move. The name checks scan the animation
 * list or saved name snapshots. GetAllPicSize totals the image file sizes per animation into
 * GetMB. The Import menu opens an import dialog whose callback replaces OAFS, recomputes sizes,
 * rebuilds the tree and focuses the first node.
 */
using AvgMaker_Editor_WPF.Animation.OafImport;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RENVALOR;
using WinForm = System.Windows.Forms;
using MessageBox = MELSAREL.MessageBox.MessageBoxEx;

namespace AvgMaker_Editor_WPF.Animation
{
    public partial class OAFMakerMainForm :Window
    {
        #region 界面布局

        private DockPanel TitleBar;
        private Label lblTitle;
        private Button btnMax1;
        private Button btnMax2;
        private Button btnClose;
        private Grid maker;
        private Grid gridListShow;
        private Border oaflist;
        private TreeView listTree;
        private ContextMenu listTreeMenu;
        private MenuItem Menurename;
        private MenuItem MenuSetTopItem;
        private MenuItem MenuUpItem;
        private MenuItem MenuDownItem;
        private MenuItem MenuBottomItem;
        private MenuItem MenuCopyItem;
        private MenuItem MenuPasteItem;
        private MenuItem MenuDeleteItem;
        private MenuItem Import;
        private CommandBinding Command_Copy;
        private CommandBinding Command_Paste;
        private CommandBinding Command_Delete;
        private Border piclist;
        private Grid picShowStart;
        private Border bdSelActionName;
        private ContentControl lblSelActionName;
        private ListView picListView;
        private ContextMenu listViewMenu;
        private MenuItem listViewMenuDeleteItem;
        private CommandBinding listViewCommand_Delete;
        private Border borderMainShow;
        private Border gridPic;
        private System.Windows.Controls.Image BackImage;
        private GifControl ShowCanvas;
        private Grid setRect;
        private Border border_back;
        private CheckBox ckNoOff;
        private Button btnPre;
        private System.Windows.Controls.Image playImg;
        private RadioButton rbtnTransparent;
        private RadioButton rbtnBlack;
        private RadioButton rbtnWhite;
        private Button lblClose;
        private Button lblShow;
        private Border frameDetailSet;
        private GifFrameDetailsControl setPicDetails;
        private Button btnSetTween;
        private Button btnBatchOperation;
        private Border bgmDetailSet;
        private GifBgmControl bgmControl;
        private Grid setParameters;
        private ContentControl lblPicXY;
        private NumericUpDown nudX;
        private NumericUpDown nudY;
        private CheckBox checkBoxUniformScale;
        private NumericUpDown nudW;
        private NumericUpDown nudH;
        private NumericUpDown nudWZoom;
        private NumericUpDown nudHZoom;
        private NumericUpDown nudOpacity;
        private NumericUpDown nudRotate;
        private CheckBox checkBoxHorizontalMirror;
        private CheckBox checkBoxVerticalMirror;
        private CheckBox cbIsSupport;
        private Grid gridBottomBtn;
        private Button btnLoadOldOaf;
        private Label lblLink;
        private Button btnOK;
        private Button btnCancel;
        private System.Windows.Controls.Image imgGifShow;

        /// <summary>
        /// 创建窗口界面并挂接事件
        /// </summary>
        public void InitializeComponent()
        {
            this.WindowStyle = WindowStyle.None;
            this.Loaded += Window_Loaded;
            this.PreviewKeyDown += OnPreviewKeyDown;

            //图片列表项样式
            Style listBoxItemStyle = new Style(typeof(ListBoxItem));
            listBoxItemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonDown)));
            listBoxItemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(ListBoxItem_PreviewMouseLeftButtonUp)));
            listBoxItemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(ListBoxItem_PreviewMouseMove)));
            listBoxItemStyle.Setters.Add(new EventSetter(DragDrop.DropEvent, new DragEventHandler(ListBoxItem_Drop)));
            listBoxItemStyle.Setters.Add(new EventSetter(UIElement.MouseMoveEvent, new MouseEventHandler(Grid_MouseMove)));
            listBoxItemStyle.Setters.Add(new EventSetter(UIElement.MouseLeaveEvent, new MouseEventHandler(Grid_MouseLeave)));

            //树节点样式
            Style treeViewItemStyle = new Style(typeof(TreeViewItem));
            treeViewItemStyle.Setters.Add(new EventSetter(UIElement.DragEnterEvent, new DragEventHandler(listTree_DragEnter)));
            treeViewItemStyle.Setters.Add(new EventSetter(UIElement.DragLeaveEvent, new DragEventHandler(listTree_DragLeave)));
            treeViewItemStyle.Setters.Add(new EventSetter(UIElement.DragOverEvent, new DragEventHandler(listTree_DragEnter)));
            treeViewItemStyle.Setters.Add(new EventSetter(UIElement.DropEvent, new DragEventHandler(listTree_Drop)));
            treeViewItemStyle.Setters.Add(new EventSetter(UIElement.MouseMoveEvent, new MouseEventHandler(listTree_MouseMove)));

            //树节点模板
            FrameworkElementFactory nodeBorder = new FrameworkElementFactory(typeof(Border));
            nodeBorder.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(Tree_MouseDown));
            FrameworkElementFactory nodePanel = new FrameworkElementFactory(typeof(StackPanel));
            nodePanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            FrameworkElementFactory nodePlayButton = new FrameworkElementFactory(typeof(ToggleButton));
            nodePlayButton.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(Tree_MouseDown));
            nodePlayButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(BtnPlay_Click));
            FrameworkElementFactory nodeRenameTextBox = new FrameworkElementFactory(typeof(TextBox));
            nodeRenameTextBox.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(renametextbox_LostFous));
            nodePanel.AppendChild(nodePlayButton);
            nodePanel.AppendChild(nodeRenameTextBox);
            nodeBorder.AppendChild(nodePanel);
            HierarchicalDataTemplate nodeTemplate = new HierarchicalDataTemplate();
            nodeTemplate.ItemsSource = new Binding("ChildNodes");
            nodeTemplate.VisualTree = nodeBorder;

            //标题栏
            TitleBar = new DockPanel();
            TitleBar.MouseDown += TitleBar_MouseDown;
            lblTitle = new Label();
            btnMax1 = new Button();
            btnMax1.Click += btnMax_Click;
            btnMax2 = new Button();
            btnMax2.Click += btnMax_Click;
            btnClose = new Button();
            btnClose.Click += btnClose_Click;
            DockPanel.SetDock(btnClose, Dock.Right);
            DockPanel.SetDock(btnMax2, Dock.Right);
            DockPanel.SetDock(btnMax1, Dock.Right);
            TitleBar.Children.Add(btnClose);
            TitleBar.Children.Add(btnMax2);
            TitleBar.Children.Add(btnMax1);
            TitleBar.Children.Add(lblTitle);

            //动画树
            listTree = new TreeView();
            listTree.AllowDrop = true;
            listTree.ItemContainerStyle = treeViewItemStyle;
            listTree.ItemTemplate = nodeTemplate;
            listTree.MouseDoubleClick += listTree_MouseDoubleClick;
            listTree.SelectedItemChanged += listTree_SelectedItemChanged;
            listTree.PreviewMouseLeftButtonDown += listTree_PreviewMouseLeftButtonDown;
            listTree.PreviewMouseRightButtonDown += Menurename_PreviewMouseRightButtonDown;

            listTreeMenu = new ContextMenu();
            listTreeMenu.Opened += listTreeMenu_Opened;
            Menurename = new MenuItem();
            Menurename.Click += Menurename_Click;
            MenuSetTopItem = new MenuItem();
            MenuSetTopItem.Click += MenuSetTopItem_Click;
            MenuUpItem = new MenuItem();
            MenuUpItem.Click += MenuUpItem_Click;
            MenuDownItem = new MenuItem();
            MenuDownItem.Click += MenuDownItem_Click;
            MenuBottomItem = new MenuItem();
            MenuBottomItem.Click += MenuBottomItem_Click;
            MenuCopyItem = new MenuItem();
            MenuCopyItem.Command = ApplicationCommands.Copy;
            MenuPasteItem = new MenuItem();
            MenuPasteItem.Command = ApplicationCommands.Paste;
            MenuDeleteItem = new MenuItem();
            MenuDeleteItem.Command = ApplicationCommands.Delete;
            Import = new MenuItem();
            Import.Click += Import_Click;
            listTreeMenu.Items.Add(Menurename);
            listTreeMenu.Items.Add(new Separator());
            listTreeMenu.Items.Add(MenuSetTopItem);
            listTreeMenu.Items.Add(MenuUpItem);
            listTreeMenu.Items.Add(MenuDownItem);
            listTreeMenu.Items.Add(MenuBottomItem);
            listTreeMenu.Items.Add(new Separator());
            listTreeMenu.Items.Add(MenuCopyItem);
            listTreeMenu.Items.Add(MenuPasteItem);
            listTreeMenu.Items.Add(MenuDeleteItem);
            listTreeMenu.Items.Add(new Separator());
            listTreeMenu.Items.Add(Import);
            listTree.ContextMenu = listTreeMenu;

            Command_Copy = new CommandBinding(ApplicationCommands.Copy);
            Command_Copy.CanExecute += Command_Copy_CanExecute;
            Command_Copy.Executed += Command_Copy_Executed;
            Command_Paste = new CommandBinding(ApplicationCommands.Paste);
            Command_Paste.CanExecute += Command_Paste_CanExecute;
            Command_Paste.Executed += Command_Paste_Executed;
            Command_Delete = new CommandBinding(ApplicationCommands.Delete);
            Command_Delete.CanExecute += Command_Delete_CanExecute;
            Command_Delete.Executed += Command_Delete_Executed;
            listTree.CommandBindings.Add(Command_Copy);
            listTree.CommandBindings.Add(Command_Paste);
            listTree.CommandBindings.Add(Command_Delete);

            oaflist = new Border();
            oaflist.Child = listTree;

            //图片列表
            lblSelActionName = new ContentControl();
            bdSelActionName = new Border();
            bdSelActionName.Child = lblSelActionName;
            picListView = new ListView();
            picListView.ItemContainerStyle = listBoxItemStyle;
            picListView.MouseLeftButtonUp += picListView_MouseLeftButtonUp;
            picListView.MouseRightButtonDown += picListView_MouseRightButtonDown;
            listViewMenu = new ContextMenu();
            listViewMenuDeleteItem = new MenuItem();
            listViewMenuDeleteItem.Command = ApplicationCommands.Delete;
            listViewMenu.Items.Add(listViewMenuDeleteItem);
            picListView.ContextMenu = listViewMenu;
            listViewCommand_Delete = new CommandBinding(ApplicationCommands.Delete);
            listViewCommand_Delete.CanExecute += listViewCommand_Delete_CanExecute;
            listViewCommand_Delete.Executed += listViewCommand_Delete_Executed;
            picListView.CommandBindings.Add(listViewCommand_Delete);

            picShowStart = new Grid();
            picShowStart.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            picShowStart.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(picListView, 1);
            picShowStart.Children.Add(bdSelActionName);
            picShowStart.Children.Add(picListView);
            piclist = new Border();
            piclist.Child = picShowStart;

            gridListShow = new Grid();
            gridListShow.RowDefinitions.Add(new RowDefinition());
            gridListShow.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(piclist, 1);
            gridListShow.Children.Add(oaflist);
            gridListShow.Children.Add(piclist);

            //预览区
            BackImage = new System.Windows.Controls.Image();
            ShowCanvas = new GifControl();
            ShowCanvas.AllowDrop = true;
            ShowCanvas.Drop += ShowCanvas_Drop;
            Grid picGrid = new Grid();
            picGrid.Children.Add(BackImage);
            picGrid.Children.Add(ShowCanvas);
            gridPic = new Border();
            gridPic.Child = picGrid;
            borderMainShow = new Border();
            borderMainShow.Child = gridPic;

            //播放控制
            ckNoOff = new CheckBox();
            ckNoOff.Checked += ckNoOff_Checked;
            ckNoOff.Unchecked += ckNoOff_Checked;
            btnPre = new Button();
            btnPre.Click += btnPre_Click;
            playImg = new System.Windows.Controls.Image();
            playImg.MouseLeftButtonDown += playImg_MouseLeftButtonDown;
            playImg.MouseEnter += playImg_MouseEnter;
            playImg.MouseLeave += playImg_MouseLeave;
            rbtnTransparent = new RadioButton();
            rbtnTransparent.Content = "透明";
            rbtnTransparent.Click += rbtBgm_Click;
            rbtnBlack = new RadioButton();
            rbtnBlack.Content = "黑色";
            rbtnBlack.Click += rbtBgm_Click;
            rbtnWhite = new RadioButton();
            rbtnWhite.Content = "白色";
            rbtnWhite.Click += rbtBgm_Click;
            lblClose = new Button();
            lblClose.PreviewMouseLeftButtonUp += lblClose_PreviewMouseLeftButtonUp;
            lblShow = new Button();
            lblShow.PreviewMouseLeftButtonUp += lblClose_PreviewMouseLeftButtonUp;
            StackPanel playPanel = new StackPanel();
            playPanel.Orientation = Orientation.Horizontal;
            playPanel.Children.Add(ckNoOff);
            playPanel.Children.Add(btnPre);
            playPanel.Children.Add(playImg);
            playPanel.Children.Add(rbtnTransparent);
            playPanel.Children.Add(rbtnBlack);
            playPanel.Children.Add(rbtnWhite);
            playPanel.Children.Add(lblClose);
            playPanel.Children.Add(lblShow);
            border_back = new Border();
            border_back.Child = playPanel;

            setRect = new Grid();
            setRect.RowDefinitions.Add(new RowDefinition());
            setRect.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(border_back, 1);
            setRect.Children.Add(borderMainShow);
            setRect.Children.Add(border_back);

            //帧设置
            setPicDetails = new GifFrameDetailsControl();
            btnSetTween = new Button();
            btnSetTween.Click += btnSetTween_Click;
            btnBatchOperation = new Button();
            btnBatchOperation.Click += btnBatchOperation_Click;
            StackPanel framePanel = new StackPanel();
            framePanel.Children.Add(setPicDetails);
            framePanel.Children.Add(btnSetTween);
            framePanel.Children.Add(btnBatchOperation);
            frameDetailSet = new Border();
            frameDetailSet.Child = framePanel;

            //背景音乐
            bgmControl = new GifBgmControl();
            bgmControl.AllowDrop = true;
            bgmControl.Drop += bgmControl_Drop;
            ContextMenu bgmControlMenu = new ContextMenu();
            bgmControlMenu.Opened += bgmControlMenu_Opened;
            MenuItem deleteBgmItem = new MenuItem();
            deleteBgmItem.Click += DeleteBgm_Click;
            bgmControlMenu.Items.Add(deleteBgmItem);
            bgmControl.ContextMenu = bgmControlMenu;
            bgmDetailSet = new Border();
            bgmDetailSet.Child = bgmControl;

            //图片参数
            lblPicXY = new ContentControl();
            nudX = new NumericUpDown();
            nudX.ValueChanged += nudX_ValueChanged;
            nudY = new NumericUpDown();
            nudY.ValueChanged += nudY_ValueChanged;
            checkBoxUniformScale = new CheckBox();
            checkBoxUniformScale.Checked += checkBoxUniformScale_Checked;
            checkBoxUniformScale.Unchecked += checkBoxUniformScale_Unchecked;
            nudW = new NumericUpDown();
            nudW.ValueChanged += nudW_ValueChanged;
            nudH = new NumericUpDown();
            nudH.ValueChanged += nudH_ValueChanged;
            nudWZoom = new NumericUpDown();
            nudWZoom.ValueChanged += nudWZoom_ValueChanged;
            nudHZoom = new NumericUpDown();
            nudHZoom.ValueChanged += nudHZoom_ValueChanged;
            nudOpacity = new NumericUpDown();
            nudOpacity.ValueChanged += nudOpacity_ValueChanged;
            nudRotate = new NumericUpDown();
            nudRotate.ValueChanged += nudRotate_ValueChanged;
            checkBoxHorizontalMirror = new CheckBox();
            checkBoxHorizontalMirror.Checked += checkBoxMirror_Checked;
            checkBoxHorizontalMirror.Unchecked += checkBoxMirror_Checked;
            checkBoxVerticalMirror = new CheckBox();
            checkBoxVerticalMirror.Checked += checkBoxMirror_Checked;
            checkBoxVerticalMirror.Unchecked += checkBoxMirror_Checked;
            cbIsSupport = new CheckBox();
            cbIsSupport.Checked += cbIsSupport_Checked;
            cbIsSupport.Unchecked += cbIsSupport_Unchecked;
            StackPanel parametersPanel = new StackPanel();
            parametersPanel.Children.Add(lblPicXY);
            parametersPanel.Children.Add(nudX);
            parametersPanel.Children.Add(nudY);
            parametersPanel.Children.Add(checkBoxUniformScale);
            parametersPanel.Children.Add(nudW);
            parametersPanel.Children.Add(nudH);
            parametersPanel.Children.Add(nudWZoom);
            parametersPanel.Children.Add(nudHZoom);
            parametersPanel.Children.Add(nudOpacity);
            parametersPanel.Children.Add(nudRotate);
            parametersPanel.Children.Add(checkBoxHorizontalMirror);
            parametersPanel.Children.Add(checkBoxVerticalMirror);
            parametersPanel.Children.Add(cbIsSupport);
            setParameters = new Grid();
            setParameters.Children.Add(parametersPanel);

            StackPanel settingPanel = new StackPanel();
            settingPanel.Children.Add(frameDetailSet);
            settingPanel.Children.Add(bgmDetailSet);
            settingPanel.Children.Add(setParameters);

            maker = new Grid();
            maker.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            maker.ColumnDefinitions.Add(new ColumnDefinition());
            maker.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(setRect, 1);
            Grid.SetColumn(settingPanel, 2);
            maker.Children.Add(gridListShow);
            maker.Children.Add(setRect);
            maker.Children.Add(settingPanel);

            //底部按钮
            btnLoadOldOaf = new Button();
            btnLoadOldOaf.Click += btnLoadOldOaf_Click;
            lblLink = new Label();
            lblLink.MouseLeftButtonUp += lblLink_MouseLeftButtonUp;
            btnOK = new Button();
            btnOK.Click += btnOK_Click;
            btnCancel = new Button();
            btnCancel.Click += btnCancel_Click;
            gridBottomBtn = new Grid();
            gridBottomBtn.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridBottomBtn.ColumnDefinitions.Add(new ColumnDefinition());
            gridBottomBtn.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridBottomBtn.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(lblLink, 1);
            Grid.SetColumn(btnOK, 2);
            Grid.SetColumn(btnCancel, 3);
            gridBottomBtn.Children.Add(btnLoadOldOaf);
            gridBottomBtn.Children.Add(lblLink);
            gridBottomBtn.Children.Add(btnOK);
            gridBottomBtn.Children.Add(btnCancel);

            imgGifShow = new System.Windows.Controls.Image();

            Grid root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(maker, 1);
            Grid.SetRow(gridBottomBtn, 2);
            Grid.SetRowSpan(imgGifShow, 3);
            root.Children.Add(TitleBar);
            root.Children.Add(maker);
            root.Children.Add(gridBottomBtn);
            root.Children.Add(imgGifShow);
            this.Content = root;
        }

        #endregion

        #region 操作

        /// <summary>
        /// 开/关选项，只能在选中oafinfo/oaf/actions的时候开，选中regist/oafcategory时候关
        /// </summary>
        /// <param name="set">开还是关</param>
        private void setOperation(bool set)
        {
            // Covers both states. The part that always runs resets playback, the play icon (Tag
            // "1") and the pending picture paths. Only the false branch also clears the preview
            // canvas, the picture list source, bindList (skipped when null) and hides the
            // action-name header.
            this.setParameters.IsEnabled = set;
            lblPicXY.IsEnabled = set;
            this.ckNoOff.IsEnabled = set;
            this.playImg.IsEnabled = set;
            btnPre.IsEnabled=set;
            btnBatchOperation.IsEnabled=set;
            btnSetTween.IsEnabled = set;
            bdSelActionName.Visibility = Visibility.Visible;
            //清除上次添加的图片
            addPicPaths.Clear();
            getPicPaths.Clear();
            playImg.Tag = "1";//按钮改成播放状态
            playImg.Source = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/播放_默认.png"));
            this.ShowCanvas.StopGif();//停止gif播放
            this.setPicDetails.IsEnabled = true;
            if (set == false)
            {
                playImg.Source = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/播放_默认.png"));
                this.ShowCanvas.ClearChild();//清除显示
                this.picListView.ItemsSource = null;//图片列表初始化
                bindList?.Clear();
                bdSelActionName.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region 节点操作

        /// <summary>
        /// 移动可能破坏的结构，用这个纠正
        /// </summary>
        private void ChangeID(OAFNode select,bool isoaf = false)
        {
            // Each child's Id becomes its position. Children with Id 999 or 998 are left unchanged
            // but still use up an index, so for children [A, 999, B] A gets 0 and B gets 2. With
            // isoaf, each renumbered child's own children get ParentId equal to that new index.
            for (int i = 0; i < select.ChildNodes.Count; i++)
            {
                if (select.ChildNodes[i].Id != 999 && select.ChildNodes[i].Id != 998)
                {
                    select.ChildNodes[i].Id = i;//让 xml 里子节点的 id = 当前 顺序
                    if (isoaf) {
                        for (int j = 0; j < select.ChildNodes[i].ChildNodes.Count; j++)
                        {
                            //让 xml 根节点的 id = 当前 顺序 以及 子节点的 parentid = id 
                            select.ChildNodes[i].ChildNodes[j].ParentId = i;
                        }
                    }
                }
            }
        }

        #endregion

        #region 检查文件名称存在状况

        /// <summary>
        /// 检查名称重复
        /// </summary>
        private bool CheckName()
        {
            // Only neighbouring entries are compared. A list of zero or one item returns true
            // without looping, and names [a, b, a] return true because no two adjacent names
            // match.
            for (int i = 0; i < OAFS.Count - 1 ; i++)//最内部都被插入名称及获得插入列表，可以去掉最后一个循环
            {


                if (OAFS[i].Oaf2Name == OAFS[i+1].Oaf2Name )
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 插入的时候检查
        /// </summary>
        private bool CheckNameAdd(string name)
        {
            // Linear scan over every animation. It returns false as soon as a match is found and
            // true for an empty list.
            for (int i = 0; i < OAFS.Count; i++)
            {
                if (OAFS[i].Oaf2Name == name)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 重命名的时候专用
        /// </summary>
        private bool CheckName(string name)
        {
            // Rename checks go against the OldOAFSName snapshot rather than OAFS, so the check
            // depends on that list having been filled before the rename starts.
            for (int i = 0; i < OldOAFSName.Count; i++)
            {
                if (OldOAFSName[i] == name)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 检查名称是否存在，添加名称时使用
        /// </summary>
        private bool CheckActionNameAdd(string name)
        {
            // currentOAFIndex must be a valid index into OAFS; action names are unique only within
            // that one animation.
            for (int i = 0; i < OAFS[currentOAFIndex].Actions.Count; i++)
            {
                if (OAFS[currentOAFIndex].Actions[i].ActionName == name)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// 重命名时使用
        /// </summary>
        private bool CheckActionName(string name)
        {
            for (int i = 0; i < this.OldActionsName.Count; i++)
            {
                if (this.OldActionsName[i] == name)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region 获得当前所有图片及大小

        /// <summary>
        /// With isInit, GetMB is rebuilt with one size string per animation, in OAFS order.
        /// Otherwise only the entry at currentOAFIndex is replaced, so an init pass must have run
        /// first. Any exception is logged and swallowed, which can leave GetMB partly filled.
        /// </summary>
        private void GetAllPicSize(bool isInit)
        {
            try
            {
                if (isInit)
                {
                    this.GetMB.Clear();
                    //导入画龙点睛配置,初始化，获得所有子动画大小
                    ulong picInfoSize;//大小
                                      //每段
                    foreach (MELSARELAnimationFormatNew item in OAFS)
                    {
                        picInfoSize = 0;
                        // getAllPicPaths is a shared field reused for each animation. Paths are
                        // added only if the file exists and is not already listed, so an image
                        // used by several frames is counted once.
                        getAllPicPaths.Clear();
                        foreach (MELSARELAnimationFormatNew.ActionNew item1 in item.Actions)
                        {
                            foreach (MELSARELAnimationFormatNew.FrameNew item2 in item1.Oaf2Frames)
                            {
                                foreach (MELSARELAnimationFormatNew.FramePicNew item3 in item2.Oaf2FramesPic)
                                {
                                    if (FileClass.FileExist(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath) && (!getAllPicPaths.Contains(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath)))
                                    {
                                        getAllPicPaths.Add(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath);
                                    }
                                }
                            }
                        }
                        for (int i = 0; i < getAllPicPaths.Count; i++)
                        {
                            picInfoSize += (ulong)FileClass.FileSizeByte(getAllPicPaths[i]);
                        }
                        this.GetMB.Add(FileClass.FileSizeEXNew(picInfoSize));
                    }
                }
                else
                {
                    ulong picInfoSize;
                    picInfoSize = 0;
                    getAllPicPaths.Clear();
                    foreach (MELSARELAnimationFormatNew.ActionNew item1 in OAFS[currentOAFIndex].Actions)
                    {
                        foreach (MELSARELAnimationFormatNew.FrameNew item2 in item1.Oaf2Frames)
                        {
                            foreach (MELSARELAnimationFormatNew.FramePicNew item3 in item2.Oaf2FramesPic)
                            {
                                if (FileClass.FileExist(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath) && (!getAllPicPaths.Contains(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath)))
                                {
                                    getAllPicPaths.Add(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + item3.MaterialPath);
                                }
                            }
                        }
                    }
                    // Pending added pictures are appended without the existence or duplicate
                    // checks used above, so they are summed even if a path is already in the list.
                    foreach (string item in addPicPaths)
                    {
                        getAllPicPaths.Add(item);
                    }
                    for (int i = 0; i < getAllPicPaths.Count; i++)
                    {
                        picInfoSize += (ulong)FileClass.FileSizeByte(getAllPicPaths[i]);
                    }
                    // Sizes are summed as ulong byte counts, then formatted by FileSizeEXNew
                    // before being stored.
                    this.GetMB[currentOAFIndex] = FileClass.FileSizeEXNew(picInfoSize);
                }
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("GetAllPicSize操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        #endregion

        #region MenuItem单击事件
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            this.setPicDetails.IsEnabled = true;
            this.ckNoOff.IsEnabled = true;
            btnPre.IsEnabled = true;
            playImg.Tag = "1";
            playImg.Source = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/播放_默认.png"));
            this.ShowCanvas.StopGif();
            playImg.Tag = 1;
            // The background-music binding is fetched before any dialog so the import window
            // receives it together with the current animation and action indices.
            OAFBindItem BgmBindItem = getBgmBindItem(currentOAFIndex, false);
            // An action that already has frames needs confirmation before import. An empty action
            // goes straight to the import window. Both paths subscribe the same callback before
            // ShowDialog.
            if (IsZeroFrame(OAFS[currentOAFIndex].Actions[currentActionIndex]) == false)
            {
                MessageBox MBox = new MessageBox(LangClass.GetResourceByKey("DIALOG_WELRIBEXGONGJU"),
                    LangClass.GetResourceByKey("COMMON_TISHI"),//提示
                    "当前子动画已有内容，是否导入替换？",
                    1, 2, false, "", "", "", false, false);
                MBox.ShowDialog();
                if(MBox.IsOk)
                {
                    OafImportStyleWindow OafImportStyle = new OafImportStyleWindow(currentOAFIndex, currentActionIndex, OAFS, BgmBindItem);
                    OafImportStyle.SetOAFDDelegateName += OafImport_SetOAFDDelegateName;
                    OafImportStyle.ShowDialog();
                }
            }
            else
            {
                OafImportStyleWindow OafImportStyle = new OafImportStyleWindow(currentOAFIndex, currentActionIndex, OAFS, BgmBindItem);
                OafImportStyle.SetOAFDDelegateName += OafImport_SetOAFDDelegateName;
                OafImportStyle.ShowDialog();
            }
        }

        private void OafImport_SetOAFDDelegateName(List<MELSARELAnimationFormatNew> oaf, string name)
        {
            // OAFS is replaced with the imported list. Sizes are then recomputed for every
            // animation before the tree is rebuilt, because GetMB is indexed per animation and the
            // old entries may no longer match.
            OAFS = oaf;
            this.nodeName = name;
            this.GetAllPicSize(true);
            InitTree(false);//加载树
            // IdList must contain at least one entry after InitTree, since its first element is
            // used to look up the node to focus.
            this.ItemsFocus(OAFList[IdList[0]]);//选中并到达屏幕顶部
        }

        #endregion
        #region TreeView
        /// <summary>
        /// Expands the container of the given node and moves the tree's scroll position. It returns
        /// quietly when the node is null or its container has not been generated.
        /// </summary>
        public void ItemsFocus(OAFNode sBatch)
        {
            if (sBatch == null)
            {
                return;
            }
            TreeViewItem item = GetContainerFromStuff(sBatch);
            if (item == null)
            {
                return;
            }
            item.IsExpanded = true;
            // The tree's internal ScrollViewer is reached through its automation peer's Scroll
            // pattern. The offset is then nudged by one unit from its current value.
            ScrollViewer t = (new TreeViewAutomationPeer(listTree).GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer).Owner as ScrollViewer;
            t.ScrollToVerticalOffset(t.VerticalOffset + 1d);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AvgMaker_Editor_WPF.CustomUI;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.FloatControl;
using AvgMaker_Editor_WPF.Root;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using MELSAREL.User;
using NAudio.Wave;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// The editor's main window: the story tree, the scene's event list, the scene preview, the
    /// event menu and the resource panel, and the commands of the menu. It sets the hooks through
    /// which the lists, panels and plug-ins reach it.
    /// </summary>
    public partial class MainWindow : Window
    {
        private const string ProjectFileName = "avgEditor.avgmakerONew";

        /// <summary>
        /// The sound that GlobalTempVar.PlayMusic plays.
        /// </summary>
        private static WaveStream music;

        /// <param name="path">the project to open (its avgEditor.avgmakerONew file), or null</param>
        public MainWindow(string path)
        {
            TempVar.MainForm = this;
            // The event menu lists the plug-ins' editors, so they are loaded before it is built.
            EventEditorLoader.Instance = new EventEditorLoader();
            EventEditorLoader.Instance.LoadAllEventEditPlugins();
            InitializeComponent();

            eventList.UpdateStoryTreeData = delegate { storyControl.SaveMapInfo(); };
            eventList.UpdateMainSceneData = gameScene.UpdatSceneImage;
            eventList.SetEnabled = eventMenu.SetMenuEnabled;
            eventList.SetSceneEnabled = isEnabled => gameScene.IsEnabled = isEnabled;
            ProjectClass.UpdateTitle = () => Dispatcher.BeginInvoke(new Action(() => SetTitle(GlobalTempVar.Pdata?.Story_tree.ProjectName)));
            GlobalTempVar.ShowGameSystem = (callback, tab) =>
            {
                ShowGameSystem(tab);
                callback?.Invoke();
            };
            GlobalTempVar.PlayMusic = PlayMusic;
            GlobalTempVar.UpdataData = model => GlobalTempVar.UpdataDeepCopyEvent?.Invoke(ProjectClass.DeepCopy(model));
            GlobalTempVar.GameMallConvert = GameMallNewClass.MallToMallNew;
            BindCommands();
            SetTitle(null);

            if (path != null)
            {
                Loaded += delegate { OpenProjectFile(path); };
            }
        }

        #region 其它窗体调用
        /// <summary>
        /// Marks the project as changed (the material library calls it).
        /// </summary>
        public static void SetUnSaveGameName()
        {
            ProjectClass.SetUnSaveText();
        }

        /// <summary>
        /// Keeps the user who signed in, and reads the user's cloud files.
        /// </summary>
        public void Login(UserInfo user)
        {
            GlobalStaticVar.userInfo = user;
            GlobalStaticVar.Files.LoadNetDiskFileList();
        }

        /// <summary>
        /// The scene selected in the story tree.
        /// </summary>
        public MapNode GetSelectedMapNode()
        {
            return storyControl.GetSelectedMapNode();
        }

        /// <summary>
        /// The root of the story tree.
        /// </summary>
        public MapNode GetAllMapNode()
        {
            return GlobalTempVar.mainMapList != null && GlobalTempVar.mainMapList.Count > 0 ? GlobalTempVar.mainMapList[0] : null;
        }

        /// <summary>
        /// An id that no scene of the story has.
        /// </summary>
        public int GetNewId()
        {
            int max = 0;
            Stack<MapNode> nodes = new Stack<MapNode>();
            if (GetAllMapNode() != null)
            {
                nodes.Push(GetAllMapNode());
            }
            while (nodes.Count > 0)
            {
                MapNode node = nodes.Pop();
                max = Math.Max(max, node.Id);
                node.ChildNodes.ForEach(nodes.Push);
            }
            return max + 1;
        }

        /// <summary>
        /// The opening of a project was cancelled: no project stays open.
        /// </summary>
        public void ProjectCollapsed()
        {
            ProjectClass.CloseProject();
            eventList.ClearItems();
            storyControl.stMap.ItemsSource = null;
        }
        #endregion

        #region 工程
        /// <summary>
        /// Opens a project through the load progress bar and shows it.
        /// </summary>
        private void OpenProjectFile(string file)
        {
            GlobalTempVar.ChangeMediaPlayerStatusEvent?.Invoke();
            SaveProBar bar = new SaveProBar { openFile = file, isInite = true, isOpenProject = true, Owner = this };
            bar.ShowDialog();
            // A cancelled opening has already been undone (SaveProBar calls ProjectCollapsed).
            if (ProjectClass.loadProgrssWin.IsCancel)
            {
                return;
            }
            if (GlobalTempVar.Pdata == null)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_DAKAISHIBAI"), LangClass.GetResourceByKey("DIALOG_MEIYOUZHAODAOGONGCHENG"), MELSARELMessageBoxIcon.Error, MELSARELMessageBoxButtons.OK);
                ProjectCollapsed();
                return;
            }
            ShowProject(Path.Combine(GlobalTempVar.ProjectPath, ProjectFileName));
        }

        /// <summary>
        /// Fills the window with the open project and remembers it for the next start.
        /// </summary>
        private void ShowProject(string file)
        {
            new RegistryUser().WriteREG("nextOpenPorjectNew", file);
            eventMenu.ChangeHardMenu(GlobalTempVar.Pdata.HardMode);
            storyControl.Init();
            resourcesPanel.Init();
            ProjectClass.IsUnSave = false;
            SetTitle(GlobalTempVar.Pdata.Story_tree.ProjectName);
        }

        /// <summary>
        /// Saves the open project through the save progress bar.
        /// </summary>
        private void SaveProject()
        {
            storyControl.SaveMapNode();
            new SaveProBar { isSave = true, Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Asks whether to save a changed project; false when the user cancels.
        /// </summary>
        private bool AskSave()
        {
            if (GlobalTempVar.Pdata == null || !ProjectClass.IsUnSave)
            {
                return true;
            }
            MessageBoxEx box = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_SHIFOUBAOCUNGONGCHENG"), MELSARELMessageBoxIcon.Question, MELSARELMessageBoxButtons.YesNoCancel) { Owner = this };
            box.ShowDialog();
            if (box.IsOk)
            {
                SaveProject();
            }
            return box.IsOk || box.IsNO;
        }

        private void NewProject()
        {
            if (!AskSave())
            {
                return;
            }
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { Description = LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG") };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // A folder that already holds a project is opened rather than written over.
            string file = Path.Combine(dialog.SelectedPath, ProjectFileName);
            if (File.Exists(file))
            {
                OpenProjectFile(file);
                return;
            }
            GlobalTempVar.ChangeMediaPlayerStatusEvent?.Invoke();
            ProjectClass.NewProject(dialog.SelectedPath, 0);
            // The sample pictures and sounds (the RTP folder beside the editor) are copied when the
            // editor has them.
            if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\RTP"))
            {
                new ProgressBarWin(dialog.SelectedPath, 0, true) { Owner = this }.ShowDialog();
            }
            ShowProject(file);
        }

        private void OpenProject()
        {
            if (!AskSave())
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = "(*.avgmakerONew)|*.avgmakerONew" };
            if (dialog.ShowDialog(this) == true)
            {
                OpenProjectFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Copies the project into another folder, which it then is (SaveOtherPro).
        /// </summary>
        private void SaveOtherProject()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { Description = LangClass.GetResourceByKey("DIALOG_XUANZEBAOCUNLUJING") };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK
                || string.Equals(Path.GetFullPath(dialog.SelectedPath).TrimEnd('\\'), Path.GetFullPath(GlobalTempVar.ProjectPath).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            storyControl.SaveMapNode();
            List<string> files = Directory.GetFiles(GlobalTempVar.ProjectPath, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(GlobalTempVar.ProjectPath.Length).TrimStart('\\')).ToList();
            new SaveOtherPro(1, new object[] { files, dialog.SelectedPath }) { Owner = this }.ShowDialog();
        }

        private void SetTitle(string projectName)
        {
            Title = ProjectClass.ToolName + (GlobalTempVar.Pdata == null ? "" : " - " + projectName + (ProjectClass.IsUnSave ? " *" : ""));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !AskSave();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
        #endregion

        #region 命令
        /// <summary>
        /// Binds the menu's commands to the windows and the code they open. The commands of
        /// DataCommands that no code of the editor serves are not bound (see README.md).
        /// </summary>
        private void BindCommands()
        {
            Bind(ApplicationCommands.New, NewProject, false);
            Bind(DataCommands.OpenItem, OpenProject, false);
            Bind(ApplicationCommands.Save, SaveProject);
            Bind(DataCommands.MiSaveOther, SaveOtherProject);
            Bind(DataCommands.CloseApp, Close, false);
            Bind(DataCommands.InsertEvent, InsertEvent);
            Bind(DataCommands.ModeConversion, ChangeMode);
            RoutedUICommand[] blades = { DataCommands.Blade1, DataCommands.Blade2, DataCommands.Blade3, DataCommands.Blade4, DataCommands.Blade5 };
            for (int i = 0; i < blades.Length; i++)
            {
                int menuType = i + 1;
                Bind(blades[i], () => eventMenu.ChangeMenuItem(menuType));
            }
            Bind(DataCommands.GameSet, () => ShowGameSystem(0));
            Bind(DataCommands.SeniorUI, () => new SeniorUIMainWindow(GlobalTempVar.Pdata.System.CUIList, this) { Owner = this }.ShowDialog());
            Bind(DataCommands.FloatButton, () => new FloatEditWindow { Owner = this }.ShowDialog());
            Bind(DataCommands.TextIn, () => new MessageAllInput { Owner = this }.ShowDialog());
            Bind(DataCommands.TextInNew, () => new MessageAllInput_New { Owner = this }.ShowDialog());
            Bind(DataCommands.Optimize, () => new AKeyText { Owner = this }.ShowDialog());
            Bind(DataCommands.OneKeyOptimize, () => new AKeyButton(true) { Owner = this }.ShowDialog());
            Bind(DataCommands.MaterialLibrary, () =>
            {
                MaterialUIClass.SaveSetGameName += SetUnSaveGameName;
                MaterialUIClass.OpenMateriaLib();
            });
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, (sender, e) => MakeClass_New.Undo(), (sender, e) => e.CanExecute = GlobalTempVar.Pdata != null && MakeClass_New.IsOpenUndo()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, (sender, e) => MakeClass_New.Redo(), (sender, e) => e.CanExecute = GlobalTempVar.Pdata != null && MakeClass_New.IsOpenRedo()));
            BindTextToolCommands();
            BindPublishCommands();
        }

        /// <param name="needsProject">the command can only run while a project is open</param>
        private void Bind(ICommand command, Action action, bool needsProject = true)
        {
            CommandBindings.Add(new CommandBinding(command, (sender, e) => action(), (sender, e) => e.CanExecute = !needsProject || GlobalTempVar.Pdata != null));
        }

        /// <summary>
        /// Picks an event (SelectEventWindow) and adds it at the selection of the event list.
        /// </summary>
        private void InsertEvent()
        {
            SelectEventWindow window = new SelectEventWindow { Owner = this };
            window.AddEventHandler += (sender, e) =>
            {
                if (sender is EventBase picked)
                {
                    eventList.DragEndMakeEvent(picked);
                }
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Turns the scene the event list shows from easy to advanced mode or back; the converted
        /// events become that scene's own. The root has no events to convert.
        /// </summary>
        private void ChangeMode()
        {
            MapNode node = storyControl.GetCurrentMapNode();
            if (node == null || node.Id == 0)
            {
                return;
            }
            bool isHard = !GlobalTempVar.Pdata.HardMode;
            List<EventBase> events = isHard ? eventList.listEasy.ToTagList() : eventList.listHard.GetAllEventList();
            node.IsHard = isHard;
            node.BaseList = isHard ? events : eventList.MakerModeEasy(events);
            eventMenu.ChangeHardMenu(isHard);
            eventList.ChangeHardList(isHard, node.BaseList);
        }

        /// <summary>
        /// The game's system settings, opened at a tab.
        /// </summary>
        private void ShowGameSystem(int tab)
        {
            SystemGameWin window = new SystemGameWin(tab) { Owner = this };
            window.SetProName = SetTitle;
            window.ShowDialog();
        }

        /// <summary>
        /// Plays a sound file of the project (mp3, else wav) on the shared player.
        /// </summary>
        private static void PlayMusic(string path)
        {
            GlobalTempVar.SinglePlayer.Stop();
            music?.Dispose();
            music = path.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)
                ? (WaveStream)new WaveFileReader(path)
                : new Mp3FileReaderBase(path, format => new AcmMp3FrameDecompressor(format));
            GlobalTempVar.SinglePlayer.Init(music);
            GlobalTempVar.SinglePlayer.Play();
        }
        #endregion
    }
}

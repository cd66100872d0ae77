using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.LoadProgressBar;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Root;
using Microsoft.Win32;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The open project: opening, creating, saving and closing it, and what the other windows ask
    /// about it. A project is a folder:
    ///   avgEditor.avgmakerONew   the file the editor opens (its folder is the project)
    ///   Data\StoryNew.data       the editor's whole data (MainProject, BinaryFormatter)
    ///   Data\Story.data          the data of the older editor, read when StoryNew.data is missing
    ///   Data\Game.bin            the game's part of the data (MainProject.WriteGameData)
    ///   Data\Story.bin           the game's story, the scenes and their events (DataWritter)
    ///   Data\Mall.bin, MallNew.bin, End.bin   the old and new mall and the endings (DataWritter)
    ///   Data\Map.bin             Data\Game.bin and the game's pictures and sounds with size and MD5,
    ///                            made to publish
    ///   Graphics\, Audio\, Font\ the resources
    /// The data goes to GlobalTempVar (Pdata, ProjectPath, GameMall, GameMallNew, EndSetting).
    /// Opening and saving use no WPF type, so that they also run where WPF does not.
    /// </summary>
    public static partial class ProjectClass
    {
        private const string ProjectFileName = "avgEditor.avgmakerONew";

        /// <summary>
        /// The editor's name, shown in the main window's title.
        /// </summary>
        public static string ToolName;

        /// <summary>
        /// The steps that OpenProject prepares, and the text shown while each runs
        /// (LoadProgressWindow runs them).
        /// </summary>
        public static List<Action> workActionList = new List<Action>();

        public static List<string> showTextList = new List<string>();

        /// <summary>
        /// Called when the title must change: the project, or whether it has unsaved changes
        /// (the main window sets it). It may be called from a worker thread.
        /// </summary>
        public static Action UpdateTitle;

        /// <summary>
        /// Whether the open project has changes that are not saved.
        /// </summary>
        public static bool IsUnSave;

        /// <summary>
        /// Kept as object so that the class loads without WPF.
        /// </summary>
        private static object loadWindow;

        /// <summary>
        /// The window that runs the opening steps.
        /// </summary>
        public static LoadProgressWindow loadProgrssWin
        {
            get { return (LoadProgressWindow)loadWindow; }
            set { loadWindow = value; }
        }

        #region 打开、新建、保存、关闭
        /// <summary>
        /// Prepares the opening of a project (its avgEditor.avgmakerONew file or its folder): the
        /// step in workActionList closes the open project and reads the data, malls and endings of
        /// this one. A folder without project data leaves no project open (GlobalTempVar.Pdata is
        /// null).
        /// </summary>
        /// <param name="isCloud">the project was just downloaded: its data counts as not yet saved</param>
        public static void OpenProject(string fileName, bool isCloud)
        {
            string path = (Directory.Exists(fileName) ? fileName : Path.GetDirectoryName(fileName)).TrimEnd('\\', '/');
            workActionList = new List<Action>();
            showTextList = new List<string>();
            workActionList.Add(() =>
            {
                CloseProject();
                MainProject data = ReadProjectData(path);
                if (data == null)
                {
                    return;
                }
                data.Project_path = path;
                GlobalTempVar.ProjectPath = path;
                GlobalTempVar.Pdata = data;
                GlobalTempVar.GameMall = (GameMallModel)ReadObjectFile(Path.Combine(path, "Data", "Mall.bin"));
                GlobalTempVar.GameMallNew = (GameMallNewModel)ReadObjectFile(Path.Combine(path, "Data", "MallNew.bin"));
                // A project without its mall files (a version downloaded from the cloud) gets the
                // default malls of a new project, made in the same order (see NewProject).
                if (GlobalTempVar.GameMallNew == null)
                {
                    GameMallNewClass.CreateGameMall(false);
                }
                if (GlobalTempVar.GameMall == null)
                {
                    GameMallClass.CreateGameMall();
                }
                GlobalTempVar.EndSetting = (EndSettingModel)ReadObjectFile(Path.Combine(path, "Data", "End.bin")) ?? new EndSettingModel();
                if (isCloud)
                {
                    SetUnSaveText();
                }
                else
                {
                    UpdateTitle?.Invoke();
                }
            });
            showTextList.Add(LangClass.GetResourceByKey("DIALOG_ZHENGCHUSHIZIYUAN"));
        }

        /// <summary>
        /// Creates a project in the folder dir with the screen size GetScreenHash()[size], one scene,
        /// the default malls and empty resource folders, saves it and leaves it open. ProgressBarWin
        /// copies the editor's sample pictures and sounds into it.
        /// </summary>
        public static void NewProject(string dir, int size)
        {
            CloseProject();
            dir = dir.TrimEnd('\\', '/');
            ScreenHash screen = GetScreenHash()[size];
            MainProject data = new MainProject();
            data.ProjectHeader.ID = Guid.NewGuid().ToString();
            data.Screen_hash = new ScreenHash { Width = screen.Width, Height = screen.Height, Scale = screen.Scale };
            data.Story_tree.ProjectName = LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG");
            data.Story_tree.List.Add(new MapInfo { Id = 1, Name = LangClass.GetResourceByKey("TREE_JVQING") + 1, ParentId = 0 });
            data.System.StartMapId = 1;
            data.Project_path = dir;
            foreach (string folder in new[] { "Data", "Font", "Audio\\BGM", "Audio\\BGS", "Audio\\SE", "Audio\\Voice", "Graphics\\Background", "Graphics\\Button",
                "Graphics\\Half", "Graphics\\Face", "Graphics\\Mood", "Graphics\\Transitions", "Graphics\\UI" })
            {
                FileClass.BuildDir(Path.Combine(dir, folder.Replace('\\', Path.DirectorySeparatorChar)));
            }
            File.WriteAllText(Path.Combine(dir, ProjectFileName), Environment.NewLine);
            GlobalTempVar.ProjectPath = dir;
            GlobalTempVar.Pdata = data;
            GlobalTempVar.EndSetting = new EndSettingModel();
            // The new mall first: it adds its buttons to an empty button list too, and the old
            // mall's (which it does not) follow them.
            GameMallNewClass.CreateGameMall(false);
            GameMallClass.CreateGameMall();
            SaveProject();
        }

        /// <summary>
        /// Writes the open project's data files. It runs on a worker thread as well.
        /// </summary>
        public static void SaveProject()
        {
            string dir = Path.Combine(GlobalTempVar.ProjectPath, "Data");
            FileClass.BuildDir(dir);
            using (Stream stream = new FileStream(Path.Combine(dir, "StoryNew.data"), FileMode.Create, FileAccess.Write, FileShare.None))
            {
                new BinaryFormatter().Serialize(stream, GlobalTempVar.Pdata);
            }
            GlobalTempVar.Pdata.WriteGameData(Path.Combine(dir, "Game.bin"));
            WriteObjectFile(Path.Combine(dir, "Story.bin"), GlobalTempVar.Pdata.Story_tree);
            WriteObjectFile(Path.Combine(dir, "Mall.bin"), GlobalTempVar.GameMall);
            WriteObjectFile(Path.Combine(dir, "MallNew.bin"), GlobalTempVar.GameMallNew);
            WriteObjectFile(Path.Combine(dir, "End.bin"), GlobalTempVar.EndSetting);
            IsUnSave = false;
            UpdateTitle?.Invoke();
        }

        /// <summary>
        /// Closes the open project without saving it.
        /// </summary>
        public static void CloseProject()
        {
            GlobalTempVar.Pdata = null;
            GlobalTempVar.ProjectPath = null;
            GlobalTempVar.GameMall = null;
            GlobalTempVar.GameMallNew = null;
            GlobalTempVar.EndSetting = new EndSettingModel();
            GlobalTempVar.mainMapList = null;
            GlobalTempVar.allListHard = null;
            IsUnSave = false;
            UpdateTitle?.Invoke();
        }

        /// <summary>
        /// Closes the project without saving it and ends the editor (the crash dialog's exit).
        /// </summary>
        public static void CloseProjectNew()
        {
            CloseProject();
            Environment.Exit(0);
        }

        /// <summary>
        /// Marks the open project as changed.
        /// </summary>
        public static void SetUnSaveText()
        {
            IsUnSave = true;
            UpdateTitle?.Invoke();
        }

        /// <summary>
        /// The project file opened last (saved as nextOpenPorjectNew), or "" when there is none.
        /// </summary>
        public static string GetBeforeProjectPath()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\AvgMaker"))
            {
                string path = key?.GetValue("nextOpenPorjectNew") as string;
                return path != null && File.Exists(path) ? path : "";
            }
        }

        /// <summary>
        /// The project data of a folder: Data\StoryNew.data, else the older editor's Data\Story.data;
        /// null when there is none.
        /// </summary>
        private static MainProject ReadProjectData(string path)
        {
            string file = Path.Combine(path, "Data", "StoryNew.data");
            if (!File.Exists(file))
            {
                return DataCompatibility.DataCom(path + "\\", false);
            }
            using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return new BinaryFormatter().Deserialize(stream) as MainProject;
            }
        }

        private static object ReadObjectFile(string file)
        {
            return File.Exists(file) ? new DataReader(file).ReadObject() : null;
        }

        private static void WriteObjectFile(string file, object value)
        {
            if (value == null)
            {
                return;
            }
            List<byte> list = new List<byte>();
            DataWritter.WriteObject(list, value);
            DataWritter.WriteFile(DataWritter.ListToByte(list), file);
        }
        #endregion

        #region 工程的数据
        /// <summary>
        /// A copy of an object and everything it holds.
        /// </summary>
        public static object DeepCopy(object obj)
        {
            return CommonClass.DeepCopy(obj);
        }

        /// <summary>
        /// The screen sizes a project can have.
        /// </summary>
        public static List<ScreenHash> GetScreenHash()
        {
            return new List<ScreenHash>
            {
                new ScreenHash { Width = 1280, Height = 720, Scale = "16:9" },
                new ScreenHash { Width = 960, Height = 540, Scale = "16:9" },
                new ScreenHash { Width = 800, Height = 600, Scale = "4:3" },
                new ScreenHash { Width = 540, Height = 960, Scale = "9:16" }
            };
        }

        /// <summary>
        /// Whether a game title may be used: it must hold none of @ $ \ / : * ? " &lt; &gt; |.
        /// </summary>
        public static bool CheckName(string name)
        {
            return name.IndexOfAny("@$\\/:*?\"<>|".ToCharArray()) < 0;
        }

        /// <summary>
        /// Whether a file of the project exists: a sound under Audio, else a picture under Graphics.
        /// </summary>
        public static bool ExistsFile(string path, bool isAudio)
        {
            return File.Exists(GlobalTempVar.ProjectPath + (isAudio ? "\\Audio\\" : "\\Graphics\\") + path.TrimStart('\\'));
        }

        /// <summary>
        /// Whether the story has a scene with this id.
        /// </summary>
        public static bool ExistsMapId(int id)
        {
            return GlobalTempVar.Pdata.Story_tree.List.Exists(m => m.Id == id);
        }

        /// <summary>
        /// Whether the game has the custom UI screen of this number.
        /// </summary>
        public static bool ExistsUI(int number)
        {
            return number >= 0 && number < GlobalTempVar.Pdata.System.CUIList.Count;
        }

        /// <summary>
        /// Whether the game still has the title a new project gets.
        /// </summary>
        public static bool IsDefaultName()
        {
            string name = GlobalTempVar.Pdata.Story_tree.ProjectName;
            return string.IsNullOrEmpty(name) || name == LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG");
        }

        /// <summary>
        /// Whether the title screen has no picture of its own.
        /// </summary>
        public static bool IsDefalutTitle()
        {
            return string.IsNullOrEmpty(GlobalTempVar.Pdata.System.Title.TitlePic?.name);
        }

        /// <summary>
        /// The size in bytes of what is published: the pictures, sounds, fonts and data.
        /// </summary>
        public static long ProjectSize()
        {
            long size = 0;
            foreach (string folder in new[] { "Graphics", "Audio", "Font", "Data" })
            {
                string dir = GlobalTempVar.ProjectPath + "\\" + folder;
                if (Directory.Exists(dir))
                {
                    size += Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                }
            }
            return size;
        }

        /// <summary>
        /// Writes Data\Map.bin: the number of the game's pictures and sounds and of Data\Game.bin,
        /// then for each its name as published (e.g. graphics/background/a.png, data/game.bin), its
        /// size and its MD5.
        /// </summary>
        public static void MakeMapbin()
        {
            List<string> files = new List<string>();
            foreach (string folder in new[] { "Graphics", "Audio" })
            {
                string dir = Path.Combine(GlobalTempVar.ProjectPath, folder);
                if (Directory.Exists(dir))
                {
                    files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                }
            }
            files.Add(Path.Combine(GlobalTempVar.ProjectPath, "Data", "Game.bin"));
            List<byte> list = new List<byte>();
            DataWritter.WriteInt(list, files.Count);
            foreach (string file in files)
            {
                DataWritter.WriteString(list, file.Substring(GlobalTempVar.ProjectPath.Length).TrimStart('\\', '/').Replace('\\', '/').ToLower());
                DataWritter.WriteInt(list, (int)new FileInfo(file).Length);
                DataWritter.WriteString(list, FileClass.GetMD5HashFromFile(file));
            }
            FileClass.BuildDir(GlobalTempVar.ProjectPath + "\\Data");
            DataWritter.WriteFile(DataWritter.ListToByte(list), GlobalTempVar.ProjectPath + "\\Data\\Map.bin");
        }

        /// <summary>
        /// The picture of a system screen: its background (Graphics\folder\picName) with the
        /// buttons on it, zoomed.
        /// </summary>
        public static BitmapImage GetSysBitmapImage(string picName, AvgButtonIndex[] buttons, double zoom, string folder)
        {
            int width = GlobalTempVar.Pdata.Screen_hash.Width;
            int height = GlobalTempVar.Pdata.Screen_hash.Height;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.PushTransform(new ScaleTransform(zoom, zoom));
                dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, width, height));
                BitmapImage back = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\" + folder + "\\" + picName);
                if (back != null)
                {
                    dc.DrawImage(back, new Rect(0, 0, back.PixelWidth, back.PixelHeight));
                }
                foreach (AvgButtonIndex button in buttons ?? new AvgButtonIndex[0])
                {
                    if (button == null || button.Index < 0 || button.Index >= GlobalTempVar.Pdata.System.Buttons.Count)
                    {
                        continue;
                    }
                    BitmapImage image = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Button\\" + GlobalTempVar.Pdata.System.Buttons[button.Index].NoneImage.name);
                    if (image != null)
                    {
                        dc.DrawImage(image, new Rect(button.X, button.Y, image.PixelWidth, image.PixelHeight));
                    }
                }
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)(width * zoom)), Math.Max(1, (int)(height * zoom)), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return ImageClass.ConventToBitmapImage(bitmap);
        }

        /// <summary>
        /// Writes the title screen as the game's cover, Graphics\System\web.jpg.
        /// </summary>
        public static void MakeTitleJPG()
        {
            ImageSource title = GetSysBitmapImage(GlobalTempVar.Pdata.System.Title.TitlePic.name, GlobalTempVar.Pdata.System.Title.ButtonsEx, 1.0, "Background");
            FileClass.BuildDir(GlobalTempVar.ProjectPath + "\\Graphics\\System");
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)title));
            using (FileStream stream = new FileStream(GlobalTempVar.ProjectPath + "\\Graphics\\System\\web.jpg", FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
        #endregion

        #region 网络、错误
        /// <summary>
        /// The same table with every value as a string.
        /// </summary>
        public static Hashtable HashToString(Hashtable hash)
        {
            Hashtable result = new Hashtable();
            foreach (DictionaryEntry entry in hash)
            {
                result[entry.Key] = entry.Value?.ToString();
            }
            return result;
        }

        /// <summary>
        /// The editor's own text for an error code of the packing service; "" keeps the service's
        /// message (no code has a text of its own here).
        /// </summary>
        public static string GetPackErrorMsg(int code)
        {
            return "";
        }

        /// <summary>
        /// The report of an error: what failed and where, with the errors inside it. It is given
        /// back and also put in error.
        /// </summary>
        public static string GetErrorMessage(Exception e, ref string error)
        {
            StringBuilder text = new StringBuilder();
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                text.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                text.AppendLine(ex.StackTrace);
            }
            error = text.ToString();
            return error;
        }
        #endregion
    }
}

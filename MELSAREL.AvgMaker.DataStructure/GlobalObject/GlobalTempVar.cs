using System;
using System.Collections.Generic;
using System.Reflection;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using NAudio.Wave;

namespace MELSAREL.AvgMaker.DataStructure.GlobalObject
{
    /// <summary>
    /// What the editor, its windows and the event-editor plug-ins share while a project is open:
    /// the project's data and folder, the malls and endings, the search settings, and the hooks
    /// through which the plug-ins and panels reach the main window (the main window sets them).
    /// </summary>
    public static class GlobalTempVar
    {
        /// <summary>
        /// The open project's data.
        /// </summary>
        public static MainProject Pdata;

        /// <summary>
        /// The open project's folder.
        /// </summary>
        public static string ProjectPath;

        /// <summary>
        /// The project's mall: the old (1.0) one, and the new (3.0) one used when Pdata.IsMallNew.
        /// </summary>
        public static GameMallModel GameMall;

        public static GameMallNewModel GameMallNew;

        /// <summary>
        /// The endings of the game.
        /// </summary>
        public static EndSettingModel EndSetting = new EndSettingModel();

        /// <summary>
        /// The scenes of the story tree (the root node first), as the tree shows them.
        /// </summary>
        public static List<MapNode> mainMapList;

        /// <summary>
        /// The events of the scene open in the advanced event list.
        /// </summary>
        public static List<HardItem> allListHard;

        /// <summary>
        /// The project given on the command line, or "".
        /// </summary>
        public static string OpenArgs;

        /// <summary>
        /// The version of the editor (its program file's version).
        /// </summary>
        public static string ToolVersion = Assembly.GetEntryAssembly()?.GetName().Version.ToString();

        /// <summary>
        /// Whether games run in the H5 interpreter.
        /// </summary>
        public static bool IsUseH5Interpreter;

        /// <summary>
        /// Set while a text import adds scenes and events.
        /// </summary>
        public static bool ImportText;

        /// <summary>
        /// The player of the resource panel's sounds.
        /// </summary>
        public static WaveOutEvent SinglePlayer;

        /// <summary>
        /// The last search: its text, whether it was an advanced search, and what it searched in.
        /// </summary>
        public static string BeforeSerachText;

        public static bool BeforeSerachHigh;

        public static int BeforeSerachIndex;

        /// <summary>
        /// The replace window's ticked boxes, by what it searches in.
        /// </summary>
        public static Dictionary<int, int[]> IsReplaceList;

        public static bool IsReplaceCheck;

        /// <summary>
        /// The address of the web service's tool requests.
        /// </summary>
        public static string Baseurl
        {
            get { return JalsaRia.WebClass.BASE_API + "tool?"; }
        }

        /// <summary>
        /// Opens the game system window on a tab, and calls back when it closes.
        /// </summary>
        public static Action<Action, int> ShowGameSystem;

        /// <summary>
        /// Plays a sound file.
        /// </summary>
        public static Action<string> PlayMusic;

        /// <summary>
        /// Stores a new mall after its editor changed it.
        /// </summary>
        public static Action<GameMallNewModel> UpdataData;

        /// <summary>
        /// Turns an old mall into a new one (the second argument gives what the old one lacks).
        /// </summary>
        public static Func<GameMallModel, GameMallNewModel, GameMallNewModel> GameMallConvert;

        /// <summary>
        /// Called when the sound player is taken over, so that whoever plays stops.
        /// </summary>
        public static Action ChangeMediaPlayerStatusEvent;

        /// <summary>
        /// Called with a new copy of the data that the open windows work on.
        /// </summary>
        public static Action<object> UpdataDeepCopyEvent;

        /// <summary>
        /// The copy of the game's system that the open game system window edits (set while it is
        /// open): the button pickers and the mall use its buttons instead of Pdata.System's.
        /// </summary>
        public static Func<SystemData> EditSystem;

        private static int lastTextIndex;

        private static int lastBubbleRoleId;

        /// <summary>
        /// A text index that no text of the project has yet.
        /// </summary>
        public static int NewTextIndex()
        {
            int max = lastTextIndex;
            foreach (EventBase e in AllEvents())
            {
                if (e != null && e.Code == EventID.PlainTextFormat && e.Parameter != null && e.Parameter.Length > 18
                    && int.TryParse(e.Parameter[18], out int index) && index > max)
                {
                    max = index;
                }
            }
            lastTextIndex = max + 1;
            return lastTextIndex;
        }

        /// <summary>
        /// An id that no chat role of the project has yet.
        /// </summary>
        public static int NewBubbleRoleId()
        {
            int max = lastBubbleRoleId;
            if (Pdata != null)
            {
                List<CydeZa.GameSystemData.PersonSetting> roles = new List<CydeZa.GameSystemData.PersonSetting>();
                if (Pdata.System?.PersonList != null)
                {
                    roles.AddRange(Pdata.System.PersonList);
                }
                if (Pdata.UserRm?.BubbleImportPersonList != null)
                {
                    roles.AddRange(Pdata.UserRm.BubbleImportPersonList);
                }
                foreach (CydeZa.GameSystemData.PersonSetting role in roles)
                {
                    max = Math.Max(max, role.Id);
                }
                if (Pdata.UserRm != null)
                {
                    max = Math.Max(max, Pdata.UserRm.BubbleSytemRoleID);
                }
            }
            lastBubbleRoleId = max + 1;
            return lastBubbleRoleId;
        }

        /// <summary>
        /// The events of every scene, both as stored and as the story tree and the event list
        /// hold them while they are edited.
        /// </summary>
        private static IEnumerable<EventBase> AllEvents()
        {
            if (Pdata?.Story_tree?.List != null)
            {
                foreach (MapInfo map in Pdata.Story_tree.List)
                {
                    if (map.List != null)
                    {
                        foreach (EventBase e in map.List)
                        {
                            yield return e;
                        }
                    }
                }
            }
            Stack<MapNode> nodes = new Stack<MapNode>(mainMapList ?? new List<MapNode>());
            while (nodes.Count > 0)
            {
                MapNode node = nodes.Pop();
                if (node == null)
                {
                    continue;
                }
                if (node.BaseList != null)
                {
                    foreach (EventBase e in node.BaseList)
                    {
                        yield return e;
                    }
                }
                if (node.ChildNodes != null)
                {
                    foreach (MapNode child in node.ChildNodes)
                    {
                        nodes.Push(child);
                    }
                }
            }
            if (allListHard != null)
            {
                foreach (HardItem item in allListHard)
                {
                    yield return item.EventBase;
                }
            }
        }
    }
}

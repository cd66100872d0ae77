using System;
using System.Collections;
using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.Root;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// The data of a project: the story (scenes and their events), the game's system, the
    /// variables and strings, and what the editor remembers about the project.
    /// The editor keeps it whole in Data\StoryNew.data (BinaryFormatter); the game's part of it
    /// (version, screen, story, system) goes to Data\Game.bin through WriteGameData and comes
    /// back through MainProject(DataReader).
    /// </summary>
    [Serializable]
    public class MainProject
    {
        public ProjectHeader ProjectHeader = new ProjectHeader();

        public ScreenHash Screen_hash = new ScreenHash();

        public StoryTree Story_tree = new StoryTree();

        public SystemData System = new SystemData();

        /// <summary>
        /// The game's number variables, its strings, and the variables the mall uses.
        /// </summary>
        public GameVar GameVar = new GameVar();

        public GameVar GameStr = new GameVar();

        public GameVar GameVarEx = new GameVar();

        public UserRm UserRm = new UserRm();

        /// <summary>
        /// The version of the game's data in Data\Game.bin.
        /// </summary>
        public int gameVersion;

        /// <summary>
        /// The version of the project data.
        /// </summary>
        public int DataVersion;

        /// <summary>
        /// Whether the scenes are edited in advanced mode.
        /// </summary>
        public bool HardMode;

        /// <summary>
        /// Whether the game uses the new (3.0) mall.
        /// </summary>
        public bool IsMallNew;

        public string Project_path;

        /// <summary>
        /// The sign code of the game.
        /// </summary>
        public string sign_encode;

        /// <summary>
        /// The cover picture sent with the last publish.
        /// </summary>
        public string coverImage;

        /// <summary>
        /// The flowers and the stamina chosen at the last publish.
        /// </summary>
        public int UserFowers;

        public int UserVit;

        public MainProject()
        {
        }

        /// <summary>
        /// Reads the game's data that WriteGameData wrote (Data\Game.bin). What the file does not
        /// hold keeps the value of a new project.
        /// </summary>
        public MainProject(DataReader reader)
        {
            gameVersion = reader.ReadInt();
            Screen_hash = (ScreenHash)reader.ReadObject();
            Story_tree = (StoryTree)reader.ReadObject();
            System = (SystemData)reader.ReadObject();
        }

        /// <summary>
        /// Writes the game's data (version, screen size, story, system) to a file, such as
        /// Data\Game.bin.
        /// </summary>
        public void WriteGameData(string fileName)
        {
            List<byte> list = new List<byte>();
            DataWritter.WriteInt(list, gameVersion);
            DataWritter.WriteObject(list, Screen_hash);
            DataWritter.WriteObject(list, Story_tree);
            DataWritter.WriteObject(list, System);
            DataWritter.WriteFile(DataWritter.ListToByte(list), fileName);
        }
    }

    /// <summary>
    /// The project's identity on the web service.
    /// </summary>
    [Serializable]
    public class ProjectHeader
    {
        public string ID;
    }

    /// <summary>
    /// A list of named game values (variables or strings), referred to by their index.
    /// </summary>
    [Serializable]
    public class GameVar
    {
        public List<GameVarItem> Data = new List<GameVarItem>();
    }

    [Serializable]
    public class GameVarItem
    {
        public string Name;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// What the editor remembers for the user about the project.
    /// </summary>
    [Serializable]
    public class UserRm
    {
        /// <summary>
        /// The names given to the picture numbers (number -> name).
        /// </summary>
        public Hashtable NumberName;

        /// <summary>
        /// Picture names, the name first in each entry.
        /// </summary>
        public List<string[]> Picname;

        /// <summary>
        /// The columns and rows of the text import, as "columns,rows".
        /// </summary>
        public string TxtInputRowCol;

        /// <summary>
        /// The roles imported for the chat dialogue, and the role of system messages.
        /// </summary>
        public List<PersonSetting> BubbleImportPersonList;

        public int BubbleSytemRoleID;

        public bool FaceIsLeft;

        /// <summary>
        /// The MD5 of Data\Game.bin at its last check for bad words.
        /// </summary>
        public string LastGamebinMD5;

        /// <summary>
        /// How the resource panel shows the materials (MaterialShowMode).
        /// </summary>
        public int CurrentMaterialShowMode;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa
{
    /// <summary>
    /// The game's system: its pages (title, menu, dialogue box, backlog, CG and music
    /// appreciation, save and load, settings), the buttons they use, the custom UIs and
    /// floating buttons, the chat roles, and the game's fonts and sounds.
    /// </summary>
    [Serializable]
    public class SystemData
    {
        public TitleData Title = new TitleData();

        public GameMenuData GameMenu = new GameMenuData();

        public TalkMessageData Talk = new TalkMessageData();

        public GameReplay BackPlay = new GameReplay();

        public CGAppreciate CG = new CGAppreciate();

        public BGMAppreciate BGM = new BGMAppreciate();

        public SaveLoadData Sldata = new SaveLoadData();

        public GameSettingData SystemMenu = new GameSettingData();

        /// <summary>
        /// The buttons of the pages, referred to by their index.
        /// </summary>
        public List<AvgButton> Buttons = new List<AvgButton>();

        public List<CustomUIData> CUIList = new List<CustomUIData>();

        public List<FloatButtonData> FBtnList = new List<FloatButtonData>();

        /// <summary>
        /// The roles of the chat (bubble) dialogue.
        /// </summary>
        public List<PersonSetting> PersonList = new List<PersonSetting>();

        /// <summary>
        /// The game font and its size (a new project's: the font that the editor's previews take
        /// when none is set).
        /// </summary>
        public string FontName = "SimSun";

        public int FontSize = 24;

        /// <summary>
        /// The text effect of the game font (an index of the effect list).
        /// </summary>
        public int FontStyle;

        /// <summary>
        /// The colour of the system pages' texts and of the dialogue text.
        /// </summary>
        public string FontColor_UI;

        public string FontColor_MSG;

        /// <summary>
        /// The sounds of a button click and of the mouse entering a button.
        /// </summary>
        public MusicItem EnterSE = new MusicItem();

        public MusicItem MoveSE = new MusicItem();

        /// <summary>
        /// The scene the game starts with.
        /// </summary>
        public int StartMapId;

        /// <summary>
        /// Whether the game skips the title page.
        /// </summary>
        public bool IsTitle;

        /// <summary>
        /// Whether the game uses stamina.
        /// </summary>
        public bool OpenVit;

        /// <summary>
        /// Whether the player's saves are cleared when the game is updated.
        /// </summary>
        public bool Init_savedata;

        /// <summary>
        /// Whether the dialogue goes on by itself (auto mode) when the game starts.
        /// </summary>
        public bool Auto;

        /// <summary>
        /// The custom UI shown as the game menu (10001: the built-in menu).
        /// </summary>
        public int MenuIndex = 10001;

        public string AuthorWords;

        /// <summary>
        /// A copy that shares nothing with this one.
        /// </summary>
        public object DeepCopy()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, this);
                ms.Position = 0;
                return bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// count button places, all on button 0 at 0,0.
        /// </summary>
        internal static AvgButtonIndex[] NewButtons(int count)
        {
            AvgButtonIndex[] buttons = new AvgButtonIndex[count];
            for (int i = 0; i < count; i++)
            {
                buttons[i] = new AvgButtonIndex(0, 0, 0);
            }
            return buttons;
        }
    }
}

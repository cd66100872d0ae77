using System;
using System.Linq;
using AvgMaker_Editor_WPF;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData
{
    /// <summary>
    /// The title page: its pictures and its six buttons (start, reload, CG, BGM, settings, exit).
    /// </summary>
    [Serializable]
    public class TitleData
    {
        public FileName TitlePic = new FileName("");

        public FileName LogoPic = new FileName("");

        public AvgButtonIndex[] ButtonsEx = SystemData.NewButtons(6);

        /// <summary>
        /// The indexes of the buttons the page uses.
        /// </summary>
        public int[] BIndex
        {
            get { return ButtonsEx.Select(b => b.Index).ToArray(); }
        }
    }

    /// <summary>
    /// The in-game menu: its background and its six buttons (save, load, backlog, auto,
    /// settings, back to title).
    /// </summary>
    [Serializable]
    public class GameMenuData
    {
        public FileName BackPic = new FileName("");

        public AvgButtonIndex[] ButtonsEx = SystemData.NewButtons(6);

        public int[] BIndex
        {
            get { return ButtonsEx.Select(b => b.Index).ToArray(); }
        }
    }

    /// <summary>
    /// The backlog (replay) page.
    /// </summary>
    [Serializable]
    public class GameReplay
    {
        public FileName BackPic = new FileName("");

        public AvgButtonIndex CloseEx = new AvgButtonIndex(0, 0, 0);

        /// <summary>
        /// The area the past lines are shown in.
        /// </summary>
        public Viewport Viewport = new Viewport();

        public int ButtonIndex;
    }

    /// <summary>
    /// The settings page: its pictures, its buttons and the volume bars.
    /// </summary>
    [Serializable]
    public class GameSettingData
    {
        public FileName BackPic = new FileName("");

        /// <summary>
        /// The slider knob of the volume bars.
        /// </summary>
        public FileName BarMove = new FileName("");

        /// <summary>
        /// The empty volume bar.
        /// </summary>
        public FileName BarNone = new FileName("");

        public AvgButtonIndex WinScreenEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex FullScreenEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex AutoText_onEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex AutoText_offEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex TitleEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex CloseEx = new AvgButtonIndex(0, 0, 0);

        /// <summary>
        /// Further buttons the page uses.
        /// </summary>
        public int[] ButtonsIndex = new int[0];

        public bool IsBGM;

        public bool IsSE;

        public bool IsVoice;

        public int X_BGM;

        public int Y_BGM;

        public int X_SE;

        public int Y_SE;

        public int X_Voice;

        public int Y_Voice;
    }

    /// <summary>
    /// The save and load page.
    /// </summary>
    [Serializable]
    public class SaveLoadData
    {
        public FileName BackPic = new FileName("");

        public AvgButtonIndex BackButtonEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex CloseButtonEx = new AvgButtonIndex(0, 0, 0);

        /// <summary>
        /// Further buttons the page uses.
        /// </summary>
        public int[] BtnIndex = new int[0];

        /// <summary>
        /// The number of save slots.
        /// </summary>
        public int Max;

        /// <summary>
        /// The font of the slot texts.
        /// </summary>
        public string CundangFontName;

        public int CundangFontSize;
    }
}

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A sound the system pages play, with its volume.
    /// </summary>
    [Serializable]
    public class MusicItem
    {
        public FileName Name = new FileName("");

        public int Volume;
    }
}

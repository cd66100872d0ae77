using System;
using System.Collections.Generic;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData
{
    /// <summary>
    /// The CG appreciation page: the pictures the player has unlocked, shown as a grid of
    /// buttons (BackButtonEx gives the first cell, SpanCol and SpanRow the step between cells,
    /// Column the cells in a row).
    /// </summary>
    [Serializable]
    public class CGAppreciate
    {
        public FileName BackPic = new FileName("");

        /// <summary>
        /// The picture of a cell that is still locked.
        /// </summary>
        public FileName Nopic = new FileName("");

        /// <summary>
        /// The button of the first cell.
        /// </summary>
        public AvgButtonIndex BackButtonEx = new AvgButtonIndex(0, 0, 0);

        public AvgButtonIndex CloseButtonEx = new AvgButtonIndex(0, 0, 0);

        public List<CGItem> CGs = new List<CGItem>();

        public int Column;

        public int SpanCol;

        public int SpanRow;

        /// <summary>
        /// The area the cells are shown in.
        /// </summary>
        public Viewport Viewport = new Viewport();

        /// <summary>
        /// Where the picture stands in its cell, and its zoom in percent.
        /// </summary>
        public int Cg_x;

        public int Cg_y;

        public int Zoom;

        /// <summary>
        /// Whether a text is shown with each cell, and where in the cell.
        /// </summary>
        public bool IsMessage;

        public int X;

        public int Y;

        public CGAppreciate()
        {
        }

        /// <summary>
        /// A page whose cells use the first button and whose close button is the second one.
        /// </summary>
        public CGAppreciate(AvgButton[] buttons)
        {
            BackButtonEx = new AvgButtonIndex(IndexOf(buttons[0]), buttons[0].X, buttons[0].Y);
            CloseButtonEx = new AvgButtonIndex(IndexOf(buttons[1]), buttons[1].X, buttons[1].Y);
        }

        /// <summary>
        /// The indexes of the buttons the cells use.
        /// </summary>
        public int[] BtnIndex
        {
            get { return new int[] { BackButtonEx.Index }; }
        }

        /// <summary>
        /// The index in the project's buttons of the button with the same pictures and name.
        /// </summary>
        private static int IndexOf(AvgButton button)
        {
            List<AvgButton> buttons = GlobalTempVar.Pdata?.System?.Buttons;
            if (buttons != null)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    if (buttons[i].Name == button.Name && buttons[i].NoneImage?.name == button.NoneImage?.name
                        && buttons[i].MoveImage?.name == button.MoveImage?.name)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// A picture of the CG page.
    /// </summary>
    [Serializable]
    public class CGItem
    {
        public string Name;

        public FileName CGpath;

        public string Message;

        public CGItem()
        {
        }

        public CGItem(string name, FileName cgPath, string message)
        {
            Name = name;
            CGpath = cgPath;
            Message = message;
        }
    }
}

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData
{
    using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;

    /// <summary>
    /// The music appreciation page: a grid like the CG page whose cells play a BGM.
    /// </summary>
    [Serializable]
    public class BGMAppreciate : CGAppreciate
    {
        public List<BGMItem> BGMs = new List<BGMItem>();

        /// <summary>
        /// The button of the first cell.
        /// </summary>
        public AvgButtonIndex ButtonEx = new AvgButtonIndex(0, 0, 0);

        /// <summary>
        /// Whether each cell shows its picture and its text, and where (P_ picture, N_ name).
        /// </summary>
        public bool IsPic;

        public bool IsMsg;

        public int P_x;

        public int P_y;

        public int N_x;

        public int N_y;

        /// <summary>
        /// What a locked cell shows.
        /// </summary>
        public FileName NoPic = new FileName("");

        public string NoName;

        public BGMAppreciate()
        {
        }

        public BGMAppreciate(AvgButton[] buttons) : base(buttons)
        {
            ButtonEx = new AvgButtonIndex(BackButtonEx.Index, BackButtonEx.X, BackButtonEx.Y);
        }
    }

    /// <summary>
    /// A music of the BGM page.
    /// </summary>
    [Serializable]
    public class BGMItem
    {
        public string Name;

        public FileName BgmPath;

        public FileName BitmapPath;

        public string Message;

        public BGMItem()
        {
        }

        public BGMItem(string name, string bgmPath, string bitmapPath, string message)
        {
            Name = name;
            BgmPath = new FileName(bgmPath);
            BitmapPath = new FileName(bitmapPath);
            Message = message;
        }
    }
}

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.StoryData
{
    using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;

    /// <summary>
    /// The story appreciation page: a grid like the CG page whose cells replay a scene.
    /// </summary>
    [Serializable]
    public class StoryAppreciateModel : CGAppreciate
    {
        public List<StoryItem> BStory = new List<StoryItem>();

        public AvgButtonIndex ButtonEx = new AvgButtonIndex(0, 0, 0);

        public bool IsPic;

        public bool IsMsg;

        public int P_x;

        public int P_y;

        public int N_x;

        public int N_y;

        public FileName NoPic = new FileName("");

        public string NoName;

        public StoryAppreciateModel()
        {
        }

        public StoryAppreciateModel(AvgButton[] buttons) : base(buttons)
        {
            ButtonEx = new AvgButtonIndex(BackButtonEx.Index, BackButtonEx.X, BackButtonEx.Y);
        }
    }

    /// <summary>
    /// A scene of the story page.
    /// </summary>
    [Serializable]
    public class StoryItem
    {
        public string Name;

        /// <summary>
        /// The scene (map id) the cell replays.
        /// </summary>
        public int StoryId;

        public FileName BitmapPath;

        public string Message;

        /// <summary>
        /// Whether the replay keeps the player's variables.
        /// </summary>
        public bool IsSaveVar;

        public StoryItem()
        {
        }

        public StoryItem(string name, int storyId, string bitmapPath, string message)
        {
            Name = name;
            StoryId = storyId;
            BitmapPath = new FileName(bitmapPath);
            Message = message;
        }
    }
}

using System;
using System.Linq;
using AvgMaker_Editor_WPF;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.MessageData
{
    /// <summary>
    /// The dialogue box of the game: the text window, the name window, how the face picture
    /// is shown and the button of the choices.
    /// </summary>
    [Serializable]
    public class TalkMessageData
    {
        public TalkWindow TalkWin = new TalkWindow();

        public NameWindow NameWinS = new NameWindow();

        /// <summary>
        /// How the face picture is shown: 0 half body, 1 inside a frame, 2 outside the box.
        /// </summary>
        public int FaceStyle;

        /// <summary>
        /// The button (index in SystemData.Buttons) the choices are drawn with.
        /// </summary>
        public int SelectPic;
    }

    /// <summary>
    /// The text window of the dialogue box. X and Y place the window (Y measured up from the
    /// bottom of the screen); the other positions are relative to the window.
    /// </summary>
    [Serializable]
    public class TalkWindow
    {
        public FileName BackPic = new FileName("");

        public FileName FacePic = new FileName("");

        public int X;

        public int Y;

        /// <summary>
        /// Where the face picture stands.
        /// </summary>
        public int F_x;

        public int F_y;

        public int P_x;

        public int P_y;

        /// <summary>
        /// Where the text area starts, and its size.
        /// </summary>
        public int P_x1;

        public int P_y1;

        public int P_viewW;

        public int P_viewH;

        /// <summary>
        /// The five buttons of the box: save, load, menu, backlog, auto.
        /// </summary>
        public AvgButtonIndex[] ButtonsEx = SystemData.NewButtons(5);

        public int[] BIndex
        {
            get { return ButtonsEx.Select(b => b.Index).ToArray(); }
        }
    }

    /// <summary>
    /// The name window of the dialogue box, placed relative to the text window.
    /// </summary>
    [Serializable]
    public class NameWindow
    {
        public FileName BackPic = new FileName("");

        public int X;

        public int Y;

        /// <summary>
        /// Where the name text stands in the window.
        /// </summary>
        public int P_x;

        public int P_y;

        public bool IsCenter;
    }
}

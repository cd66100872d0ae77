using System;
using AvgMaker_Editor_WPF;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A button of the game's system pages: its picture, the picture shown while the mouse is
    /// over it, its name and its default position. The pages refer to it by its index in
    /// SystemData.Buttons.
    /// </summary>
    [Serializable]
    public class AvgButton
    {
        public FileName NoneImage;

        public FileName MoveImage;

        public string Name;

        public int X;

        public int Y;

        /// <param name="images">the normal picture first, then the mouse-over picture</param>
        public AvgButton(FileName[] images, string name, int x, int y)
        {
            NoneImage = images[0];
            MoveImage = images[1];
            Name = name;
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A rectangle on the game screen (a text area, a list area).
    /// </summary>
    [Serializable]
    public class Viewport
    {
        public int X;

        public int Y;

        public int Width;

        public int Height;
    }
}

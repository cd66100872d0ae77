using System;
using System.Collections.Generic;
using System.Windows.Media;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton
{
    /// <summary>
    /// A floating button of the game screen: where it stands, the parts it is drawn from and
    /// the events a click runs.
    /// </summary>
    [Serializable]
    public class FloatButtonData
    {
        public string Name;

        public int X;

        public int Y;

        public List<FloatButtonElementData> ElementList = new List<FloatButtonElementData>();

        public List<EventBase> EventList = new List<EventBase>();
    }

    /// <summary>
    /// One part of a floating button, placed at X, Y within it: a picture (from a file, or named
    /// by string IndexOfStr when IsStrImage), a string (StrIndex), a variable (VarIndex), or a
    /// bar (variable VarIndex out of variable StrIndex, drawn with Image).
    /// </summary>
    [Serializable]
    public class FloatButtonElementData
    {
        /// <summary>
        /// The kinds of part; the editor lists their names in this order.
        /// </summary>
        public enum controlType
        {
            picture_type = 0,
            string_type = 1,
            variable_type = 2,
            varBar_type = 3
        }

        public controlType Type;

        public int X;

        public int Y;

        /// <summary>
        /// The picture, relative to the project's Graphics\Other folder.
        /// </summary>
        public string Image;

        public bool IsStrImage;

        public int IndexOfStr;

        public int StrIndex;

        public int VarIndex;

        /// <summary>
        /// The text colour, as "r,g,b".
        /// </summary>
        public string FontColor;

        public FloatButtonElementData(controlType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// What the floating button editors share: the project's font and pictures.
    /// </summary>
    public static class FloatUtils
    {
        /// <summary>
        /// The full path of a picture of the project's Graphics\folder.
        /// </summary>
        public static string GetImageAllPath(string folder, string image)
        {
            return GlobalTempVar.ProjectPath + "\\Graphics\\" + folder + "\\" + image;
        }

        /// <summary>
        /// The game's font, in which the texts of a floating button are drawn.
        /// </summary>
        public static string GetFontName()
        {
            return GlobalTempVar.Pdata.System.FontName;
        }

        public static int GetFontSize()
        {
            return GlobalTempVar.Pdata.System.FontSize;
        }

        /// <summary>
        /// A brush of an "r,g,b" colour.
        /// </summary>
        public static Brush StringToColor(string color)
        {
            return new SolidColorBrush(GameMessageString.StringToColorNew(color));
        }
    }
}

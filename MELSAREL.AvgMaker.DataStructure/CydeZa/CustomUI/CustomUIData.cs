using System;
using System.Collections;
using System.Collections.Generic;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI
{
    /// <summary>
    /// A custom UI screen: its controls, the events run when it is built (LoadEvent) and after
    /// it is shown (AfterEvent), and how the player leaves it.
    /// </summary>
    [Serializable]
    public class CustomUIData
    {
        /// <summary>
        /// What the screen is for.
        /// </summary>
        public enum customUIType
        {
            Normal = 0,
            Mall = 1,
            MallMake = 2,
            VideoCtrl = 3,
            SelectForm = 4,
            Favorability = 5,
            Attitude = 6
        }

        public customUIType Type;

        public string Name;

        public List<CustomUIItem> ControlList = new List<CustomUIItem>();

        public List<EventBase> LoadEvent = new List<EventBase>();

        public List<EventBase> AfterEvent = new List<EventBase>();

        /// <summary>
        /// The screen closes on a key press, on a mouse click.
        /// </summary>
        public bool IsKeyExit;

        public bool IsMouseExit;

        /// <summary>
        /// For a mall screen: the test values of the variables (by variable index) and strings
        /// (by string index) its controls show in the preview.
        /// </summary>
        public Hashtable VarHash = new Hashtable();

        public Hashtable StrHash = new Hashtable();

        public CustomUIData(customUIType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// A control of a custom UI screen, at X, Y (or at the values of variables X and Y when
    /// IsUserVar): a button (SystemData.Buttons[Index], or the button a variable Index names when
    /// IsUserIndex) with the events of a click; a string (Index) or a variable (Index) drawn in
    /// Color, or as digit pictures (ImagePath1) when IsUserIndex; a picture (ImagePath1, or the
    /// file string StringIndex names when IsUserString); a bar showing variable Index out of
    /// variable MaxVar with a back (ImagePath1) and a slider (ImagePath2).
    /// </summary>
    [Serializable]
    public class CustomUIItem
    {
        /// <summary>
        /// The kinds of control; the editor lists their names in this order.
        /// </summary>
        public enum controlType
        {
            Button = 0,
            String = 1,
            Var = 2,
            Picture = 3,
            VarBar = 4
        }

        public controlType Type;

        public int X;

        public int Y;

        public bool IsUserVar;

        public int Index;

        public bool IsUserIndex;

        public bool IsUserString;

        public int StringIndex;

        public int MaxVar;

        public string ImagePath1;

        public string ImagePath2;

        /// <summary>
        /// The text colour, as "r,g,b".
        /// </summary>
        public string Color;

        public List<EventBase> EventList = new List<EventBase>();

        public CustomUIItem(controlType type)
        {
            Type = type;
        }
    }
}

using System;
using System.Collections.Generic;

namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// A line of dialogue. Parameter: 0 speaker, 1 speaker colour, 2 text, 3 portrait,
    /// 4 portrait position, 5 text position, 6 talk speed, 7 spoken by someone, 8 portrait from
    /// the public disk, 9-15 older settings, 16 dialogue box image and position, 17 extra dialogue
    /// settings, 18 text index.
    /// </summary>
    [Serializable]
    public class EventText : EventBase
    {
        public EventText()
            : base(EventID.Text, 19)
        {
            Parameter[9] = "0";
            Parameter[10] = "0";
            Parameter[11] = "0,0,0";
            Parameter[12] = "0";
            Parameter[13] = "0";
            Parameter[14] = "0";
            Parameter[15] = "0,0,0";
            Parameter[17] = "0";
            Parameter[18] = "0";
        }

        public string RoleName
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public string RoleColor
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public string Content
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public string Portrait
        {
            get { return GetString(3); }
            set { SetString(3, value); }
        }

        public int PortraitPos
        {
            get { return GetInt(4); }
            set { SetInt(4, value); }
        }

        public int ContentPos
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }

        public int TalkSpeed
        {
            get { return GetInt(6); }
            set { SetInt(6, value); }
        }

        public bool ShowDialog
        {
            get { return GetBool(7); }
            set { SetBool(7, value); }
        }

        public bool IsPublicwebdisk
        {
            get { return GetBool(8); }
            set { SetBool(8, value); }
        }

        /// <summary>
        /// "flag,image|flag,x,y|..." for the dialogue box of this line; "" uses the project's box.
        /// </summary>
        public string Extra
        {
            get { return GetString(16); }
            set { SetString(16, value); }
        }

        /// <summary>
        /// The double dialogue and stressed speaker settings; all off when the line has none.
        /// </summary>
        public TextExtraParam ExtraParam
        {
            get { return TextExtraParam.Parse(GetString(17)); }
        }

        public int Index
        {
            get { return GetInt(18); }
            set { SetInt(18, value); }
        }

        public override string GetDescription()
        {
            return Content;
        }
    }

    /// <summary>
    /// Extra settings of a dialogue line, stored as
    /// "background image|double dialogue|upper box|hide after click|stress speaker|layer".
    /// </summary>
    [Serializable]
    public class TextExtraParam
    {
        public string BkgImagePath { get; set; }

        public bool IsDoubleDialog { get; set; }

        public bool IsDialogUp { get; set; }

        public bool IsDisapperAfterClick { get; set; }

        public bool IsStressSpeakerOn { get; set; }

        public int LayerID { get; set; }

        public static TextExtraParam Parse(string text)
        {
            TextExtraParam extra = new TextExtraParam();
            if (string.IsNullOrEmpty(text) || text == "0")
            {
                extra.BkgImagePath = "";
                return extra;
            }
            string[] parts = text.Split('|');
            extra.BkgImagePath = parts[0];
            extra.IsDoubleDialog = parts.Length > 1 && parts[1] == "1";
            extra.IsDialogUp = parts.Length > 2 && parts[2] == "1";
            extra.IsDisapperAfterClick = parts.Length > 3 && parts[3] == "1";
            extra.IsStressSpeakerOn = parts.Length > 4 && parts[4] == "1";
            int layer = 0;
            if (parts.Length > 5)
            {
                int.TryParse(parts[5], out layer);
            }
            extra.LayerID = layer;
            return extra;
        }
    }

    /// <summary>
    /// Hides the dialogue box. The simple list puts it where a step's text would be when the step
    /// has no text.
    /// </summary>
    [Serializable]
    public class EventDisposeText : EventBase
    {
        public EventDisposeText()
            : base(EventID.MsgMiss, 1)
        {
        }

        public EventDisposeText(string content, int indent)
            : this()
        {
            Parameter[0] = content ?? "";
            Indent = indent;
        }
    }

    /// <summary>
    /// A comment; Parameter 0 is its text.
    /// </summary>
    [Serializable]
    public class EventComment : EventBase
    {
        public EventComment()
            : base(EventID.Comment, 1)
        {
        }

        public EventComment(string content, int indent)
            : this()
        {
            Content = content;
            Indent = indent;
        }

        public string Content
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public override string GetDescription()
        {
            return Content;
        }
    }

    /// <summary>
    /// A display row that continues a text or comment on the next line of the list. It is not
    /// an event of the story and is never saved.
    /// </summary>
    [Serializable]
    public class EventNotSelect : EventBase
    {
        public EventNotSelect(string content, int indent, bool isText)
            : base(EventID.Black, 2)
        {
            Parameter[0] = content ?? "";
            SetBool(1, isText);
            Indent = indent;
        }

        public override string GetDescription()
        {
            return GetString(0);
        }
    }

    /// <summary>
    /// Text options: Parameter holds one choice text each.
    /// </summary>
    [Serializable]
    public class EventTextDif : EventBase
    {
        public EventTextDif()
            : base(EventID.TextDif, 0)
        {
        }

        public List<string> TextDifChoice
        {
            get { return GetList(0); }
            set { SetList(0, value); }
        }
    }

    /// <summary>
    /// Text options with a countdown and their own position. Parameter: 0 countdown time,
    /// 1 centred, 2 x, 3 y, 4 on the choice texts.
    /// </summary>
    [Serializable]
    public class EventTextDifEx : EventBase
    {
        public const int ChoiceStart = 4;

        public EventTextDifEx()
            : base(EventID.EventTextDifEx, ChoiceStart)
        {
            Parameter[0] = "0";
            Parameter[1] = "1";
            Parameter[2] = "0";
            Parameter[3] = "0";
        }

        public int CountDownTime
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public bool IsCenter
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public int X
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }

        public int Y
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public List<string> ChoiceText
        {
            get { return GetList(ChoiceStart); }
            set { SetList(ChoiceStart, value); }
        }

        public override string GetDescription()
        {
            return string.Join(",", ChoiceText);
        }
    }

    /// <summary>
    /// Text options with a countdown, a map picture and choices placed one by one. Parameter:
    /// 0 countdown time, 1 centred, 2 x, 3 y, 4 custom placement, 5 map x, 6 map y, 7 number of
    /// placed choices, 8 the placed choices, 9 map shown, 10 map image (under Graphics\UI),
    /// 11 on the choice texts.
    /// </summary>
    [Serializable]
    public class EventTextDifEx2 : EventBase
    {
        public const int ChoiceStart = 11;

        public EventTextDifEx2()
            : base(EventID.EventTextDifEx2, ChoiceStart)
        {
            Parameter[0] = "0";
            Parameter[1] = "1";
            Parameter[2] = "0";
            Parameter[3] = "0";
            Parameter[4] = "0";
            Parameter[5] = "0";
            Parameter[6] = "0";
            Parameter[7] = "0";
            Parameter[9] = "0";
        }

        public int CountDownTime
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public bool IsCenter
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public int X
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }

        public int Y
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public bool IsCustomOpen
        {
            get { return GetBool(4); }
            set { SetBool(4, value); }
        }

        public bool IsMapOpen
        {
            get { return GetBool(9); }
            set { SetBool(9, value); }
        }

        public string ImageName
        {
            get { return GetString(10); }
            set { SetString(10, value); }
        }

        public double AbsMapX
        {
            get { return GetDouble(5); }
            set { SetDouble(5, value); }
        }

        public double AbsMapY
        {
            get { return GetDouble(6); }
            set { SetDouble(6, value); }
        }

        public int DifCount
        {
            get { return GetInt(7); }
            set { SetInt(7, value); }
        }

        /// <summary>
        /// One entry per choice, stored as "button,centred,text x,text y,x,y" and joined by '|'.
        /// </summary>
        public List<TextDifPersonalSet> PersonalSet
        {
            get { return TextDifPersonalSet.ParseList(GetString(8)); }
        }

        public List<string> ChoiceText
        {
            get { return GetList(ChoiceStart); }
            set { SetList(ChoiceStart, value); }
        }

        public override string GetDescription()
        {
            return string.Join(",", ChoiceText);
        }
    }

    /// <summary>
    /// Where one choice of an EventTextDifEx2 is drawn and with which button.
    /// </summary>
    [Serializable]
    public class TextDifPersonalSet
    {
        public int ButtonIndex { get; set; }

        public bool IsCenter { get; set; }

        public int RETextX { get; set; }

        public int RETextY { get; set; }

        public int AbsButtonX { get; set; }

        public int AbsButtonY { get; set; }

        public static List<TextDifPersonalSet> ParseList(string text)
        {
            List<TextDifPersonalSet> list = new List<TextDifPersonalSet>();
            if (string.IsNullOrEmpty(text))
            {
                return list;
            }
            foreach (string item in text.Split('|'))
            {
                string[] v = item.Split(',');
                TextDifPersonalSet set = new TextDifPersonalSet();
                set.ButtonIndex = ToInt(v, 0);
                set.IsCenter = v.Length > 1 && v[1] == "1";
                set.RETextX = ToInt(v, 2);
                set.RETextY = ToInt(v, 3);
                set.AbsButtonX = ToInt(v, 4);
                set.AbsButtonY = ToInt(v, 5);
                list.Add(set);
            }
            return list;
        }

        private static int ToInt(string[] values, int index)
        {
            int value = 0;
            if (index < values.Length)
            {
                int.TryParse(values[index], out value);
            }
            return value;
        }
    }

    /// <summary>
    /// Closes a block of text options.
    /// </summary>
    [Serializable]
    public class EventTextEnd : EventBase
    {
        public EventTextEnd()
            : base(EventID.TextEnd, 1)
        {
        }
    }
}

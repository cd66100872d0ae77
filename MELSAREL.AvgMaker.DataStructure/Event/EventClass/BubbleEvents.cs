using System;

namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// Turns the bubble effect of the dialogue box on or off. Parameter: 0 on, 1 text,
    /// 2 dialogue box image, 3-6 margins left, top, right, bottom.
    /// </summary>
    [Serializable]
    public class EventBubble : EventBase
    {
        public EventBubble()
            : base(EventID.AirBubbleEffect, 7)
        {
            Parameter[0] = "1";
            Parameter[3] = "0";
            Parameter[4] = "0";
            Parameter[5] = "0";
            Parameter[6] = "0";
        }

        public bool IsOpen
        {
            get { return GetBool(0); }
            set { SetBool(0, value); }
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public string DialogPath
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public int MarginLeft
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public int MarginTop
        {
            get { return GetInt(4); }
            set { SetInt(4, value); }
        }

        public int MarginRight
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }

        public int MarginBottom
        {
            get { return GetInt(6); }
            set { SetInt(6, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Shows the chat bubble area on the screen. Parameter: 0 id, 1 on, 2 x, 3 y, 4 zoom x,
    /// 5 zoom y, 6 opacity, 7 mirrored, 8-11 margins left, top, right, bottom of the area,
    /// 12 width, 13 height.
    /// </summary>
    [Serializable]
    public class EventBubbleMode : EventBase
    {
        public EventBubbleMode()
            : base(EventID.Bubble, 14)
        {
            Parameter[0] = "0";
            Parameter[1] = "1";
            Parameter[2] = "0";
            Parameter[3] = "0";
            Parameter[4] = "100";
            Parameter[5] = "100";
            Parameter[6] = "255";
            Parameter[7] = "0";
            for (int i = 8; i < 14; i++)
            {
                Parameter[i] = "0";
            }
        }

        public int ID
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int Switch
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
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

        public int ZoomX
        {
            get { return GetInt(4); }
            set { SetInt(4, value); }
        }

        public int ZoomY
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }

        public int Opacity
        {
            get { return GetInt(6); }
            set { SetInt(6, value); }
        }

        public bool IsMirror
        {
            get { return GetBool(7); }
            set { SetBool(7, value); }
        }

        public double AreaLeft
        {
            get { return GetDouble(8); }
            set { SetDouble(8, value); }
        }

        public double AreaTop
        {
            get { return GetDouble(9); }
            set { SetDouble(9, value); }
        }

        public double AreaRight
        {
            get { return GetDouble(10); }
            set { SetDouble(10, value); }
        }

        public double AreaBottom
        {
            get { return GetDouble(11); }
            set { SetDouble(11, value); }
        }

        public double AreaWidth
        {
            get { return GetDouble(12); }
            set { SetDouble(12, value); }
        }

        public double AreaHeight
        {
            get { return GetDouble(13); }
            set { SetDouble(13, value); }
        }

        public override string GetDescription()
        {
            return ID.ToString();
        }
    }

    /// <summary>
    /// Sends a chat bubble. Parameter: 0 id, 1 role id, 2 name, 3 face image, 4 border image,
    /// 5 message type (1 text, 2 picture, 3 voice), 6 message, 7 picture, 8 position.
    /// </summary>
    [Serializable]
    public class EventSendAirBubble : EventBase
    {
        public EventSendAirBubble()
            : base(EventID.SendAirBubble, 9)
        {
            Parameter[0] = "0";
            Parameter[1] = "0";
            Parameter[5] = "1";
            Parameter[8] = "0";
        }

        public int ID
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int RoleID
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public string Name
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public string FacePath
        {
            get { return GetString(3); }
            set { SetString(3, value); }
        }

        public string BorderPath
        {
            get { return GetString(4); }
            set { SetString(4, value); }
        }

        public int MessageType
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }

        public string MessageConten
        {
            get { return GetString(6); }
            set { SetString(6, value); }
        }

        public string MinPicture
        {
            get { return GetString(7); }
            set { SetString(7, value); }
        }

        public int Position
        {
            get { return GetInt(8); }
            set { SetInt(8, value); }
        }

        public override string GetDescription()
        {
            return Name + ":" + MessageConten;
        }
    }

    /// <summary>
    /// Shows or hides a floating control. Parameter: 0 on, 1 the control.
    /// </summary>
    [Serializable]
    public class EventFloatControl : EventBase
    {
        public EventFloatControl()
            : base(EventID.EnableFloat, 2)
        {
            Parameter[0] = "1";
            Parameter[1] = "0";
        }

        public bool IsOpen
        {
            get { return GetBool(0); }
            set { SetBool(0, value); }
        }

        public int SelectID
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }
    }
}

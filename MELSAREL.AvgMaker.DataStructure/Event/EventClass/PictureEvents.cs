using System;

namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// The fields that showing, moving and animating a picture share. Parameter: 0 picture id,
    /// 1 path under Graphics, 2 id taken from a variable, 3 x, 4 y, 5 zoom x (percent), 6 zoom y,
    /// 7 opacity (0-255), 8 mirrored.
    /// </summary>
    [Serializable]
    public abstract class EventPictureBase : EventBase
    {
        protected EventPictureBase(EventID code, int parameterCount)
            : base(code, parameterCount)
        {
            // No layer chosen: EditPicShowWindow then lets a new picture be put on layers 3-22.
            Parameter[0] = "0";
            Parameter[2] = "0";
            Parameter[3] = "0";
            Parameter[4] = "0";
            Parameter[5] = "100";
            Parameter[6] = "100";
            Parameter[7] = "255";
            Parameter[8] = "0";
        }

        public int PicId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string PicPath
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public bool IsAssigned
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }

        public int X
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public int Y
        {
            get { return GetInt(4); }
            set { SetInt(4, value); }
        }

        public int ZoomX
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }

        public int ZoomY
        {
            get { return GetInt(6); }
            set { SetInt(6, value); }
        }

        public int Opacity
        {
            get { return GetInt(7); }
            set { SetInt(7, value); }
        }

        public bool IsMirror
        {
            get { return GetBool(8); }
            set { SetBool(8, value); }
        }

        public override string GetDescription()
        {
            return PicId + ":" + PicPath;
        }
    }

    /// <summary>
    /// Shows a picture. Parameter 0-8 as in EventPictureBase, 9 from the public disk, 10 the
    /// simple list's fade settings, 11 path taken from a string variable, 12 that variable, 13 text.
    /// </summary>
    [Serializable]
    public class EventPicShow : EventPictureBase
    {
        public EventPicShow()
            : base(EventID.PicShow, 14)
        {
            Parameter[9] = "0";
            Parameter[11] = "0";
            Parameter[12] = "0";
        }

        public bool IsPublicwebdisk
        {
            get { return GetBool(9); }
            set { SetBool(9, value); }
        }

        /// <summary>
        /// The 14 comma-separated start and end values of a picture the simple list fades in.
        /// </summary>
        public string EasyCombinPar
        {
            get { return GetString(10); }
            set { SetString(10, value); }
        }

        public bool IsUserStrAssigned
        {
            get { return GetBool(11); }
            set { SetBool(11, value); }
        }

        public int UserAssignedStrID
        {
            get { return GetInt(12); }
            set { SetInt(12, value); }
        }

        public string Description
        {
            get { return GetString(13); }
            set { SetString(13, value); }
        }

        /// <summary>
        /// Number of parameters; events saved by older versions have fewer.
        /// </summary>
        public int EventLength
        {
            get { return Parameter == null ? 0 : Parameter.Length; }
        }
    }

    /// <summary>
    /// Moves a picture. Parameter 0-8 as in EventPictureBase, 9 time in frames, 10 text.
    /// </summary>
    [Serializable]
    public class EventMovePic : EventPictureBase
    {
        public EventMovePic()
            : base(EventID.MovePic, 11)
        {
            Parameter[9] = "0";
        }

        public EventMovePic(string[] parameter)
            : this()
        {
            Parameter = parameter;
        }

        public int Time
        {
            get { return GetInt(9); }
            set { SetInt(9, value); }
        }

        public string Description
        {
            get { return GetString(10); }
            set { SetString(10, value); }
        }
    }

    /// <summary>
    /// Shows an animation (.oaf). Parameter 0-8 as in EventPictureBase, 14 the actions shown,
    /// separated by '|'.
    /// </summary>
    [Serializable]
    public class EventOaf : EventPictureBase
    {
        public EventOaf()
            : base(EventID.Oaf, 15)
        {
        }
    }

    /// <summary>
    /// Shows an animated GIF. Parameter: 0 picture id, 1 path.
    /// </summary>
    [Serializable]
    public class EventGifPicShow : EventBase
    {
        public EventGifPicShow()
            : base(EventKeys.EventGifPicShow, 2)
        {
            Parameter[0] = "1";
        }

        public int PicId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string PicPath
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return PicId + ":" + PicPath;
        }
    }

    /// <summary>
    /// Removes a picture. Parameter: 0 picture id, 1 text.
    /// </summary>
    [Serializable]
    public class EventDisposePic : EventBase
    {
        public EventDisposePic()
            : base(EventID.DisposePic, 2)
        {
            Parameter[0] = "1";
        }

        public int PicId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Rotates a picture. Parameter: 0 picture id, 1 rotation centre mode, 2 angle taken from a
    /// variable (1) or fixed (0), 3 angle, 4 rotation centre.
    /// </summary>
    [Serializable]
    public class EventRotatePic : EventBase
    {
        public EventRotatePic()
            : base(EventID.RotatePic, 5)
        {
            Parameter[0] = "1";
            Parameter[1] = "0";
            Parameter[2] = "0";
            Parameter[3] = "0";
        }

        public int PicId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int PointRate
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public int RationAngleValueOrNot
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }

        public int RationAngle
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public string RotationPoint
        {
            get { return GetString(4); }
            set { SetString(4, value); }
        }
    }

    /// <summary>
    /// Lays a colour over a picture. Parameter: 0 picture id, 1 colour, 2 opacity.
    /// </summary>
    [Serializable]
    public class EventMaskPic : EventBase
    {
        public EventMaskPic()
            : base(EventID.EvPic_MaskPic, 3)
        {
            Parameter[0] = "1";
            Parameter[2] = "0";
        }

        public int PicId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string MaskColor
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public int OpacityValue
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }
    }

    /// <summary>
    /// Shows a mood picture next to the speaker. Parameter: 0 position, 1 path.
    /// </summary>
    [Serializable]
    public class EventMoodShow : EventBase
    {
        public EventMoodShow()
            : base(EventID.FaceShow, 2)
        {
            Parameter[0] = "0";
        }

        public string PicPath
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return PicPath;
        }
    }

    /// <summary>
    /// Flashes the screen; Parameter 0 the colour.
    /// </summary>
    [Serializable]
    public class EventFlash : EventBase
    {
        public EventFlash()
            : base(EventID.Filter, 1)
        {
        }

        public string Color
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }
    }

    /// <summary>
    /// Puts a BGM into the BGM gallery.
    /// </summary>
    [Serializable]
    public class EventBGMAdd : EventBase
    {
        public EventBGMAdd()
            : base(EventID.ShowBGM, 0)
        {
        }
    }

    /// <summary>
    /// Puts a CG into the CG gallery. Parameter: 0 the CG's index, 1 its name.
    /// </summary>
    [Serializable]
    public class EventCGAdd : EventBase
    {
        public EventCGAdd()
            : base(EventID.CG_ADD, 2)
        {
            Parameter[0] = "0";
        }

        public int Index
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }
}

using System;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Where a chat role's bubbles stand on the screen.
    /// </summary>
    public enum PersonLocation
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData
{
    /// <summary>
    /// A role of the chat (bubble) dialogue: its name, face and bubble pictures, where its
    /// bubbles stand, and the spacing and font of its bubbles.
    /// </summary>
    [Serializable]
    public class PersonSetting
    {
        public int Id;

        public string Name;

        public PersonLocation Location;

        public string BubblePath;

        public string FacePath;

        public int FaceW;

        public int FaceH;

        public int SendEffect;

        public string EffectMPath;

        public string CustomUINumber;

        public string Font;

        public int FontSize;

        public int NamefontSize;

        public int LineSpace;

        public int DialogSpac;

        public int VoiceHeight;

        public int EdgeAndFaceSpac;

        public int EdgeAndnameSpac;

        public int NameAndFaceSpac;

        public int BuEdgeUp;

        public int BuEdgeDown;

        public int BuEdgeLeft;

        public int BuEdgeRight;

        public int BuSpacUp;

        public int BuSpacDown;

        public int BuSpacLeft;

        public int BuSpacRight;
    }
}

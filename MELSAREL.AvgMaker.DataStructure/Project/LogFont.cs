using System.Runtime.InteropServices;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A font as Windows describes it (the LOGFONT structure), laid out so that System.Drawing's
    /// Font.FromLogFont can read it: the project's font by its face name and its size in pixels,
    /// normal weight, any character set (so that Chinese faces are found).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class LogFont
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string lfFaceName;

        /// <summary>
        /// size: the height of the characters in pixels.
        /// </summary>
        public LogFont(string faceName, int size)
        {
            lfFaceName = faceName;
            // A negative height asks for that character height (without the line's leading).
            lfHeight = -size;
            lfWeight = 400;
            lfCharSet = 1;
        }
    }
}

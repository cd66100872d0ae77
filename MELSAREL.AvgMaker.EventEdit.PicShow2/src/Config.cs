/*
 * Process-wide static settings that any code can read or change, starting at false and
 * PicType.back.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public static class Config
    {
        public static bool IsEasy = false;

        public static PicType PicType = PicType.back;
    }
}

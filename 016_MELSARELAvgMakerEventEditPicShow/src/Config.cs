/*
 * Holds process-wide mutable settings for picture-show editing: a simple-mode flag, off by
 * default, and a picture type starting at PicType.befor.
 */
using MELSAREL.AvgMaker.DataStructure.Scene;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public static class Config
    {
        /// <summary>
        /// 是否是简洁模式
        /// </summary>
        public static bool IsEasy = false;

        /// <summary>
        /// 放在前面的类型还是放在后面的类型
        /// </summary>
        public static PicType PicType = PicType.befor;

    }
}

/*
 * Enumerates picture kinds with explicit integer values; no member equals zero.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow {
    /// <summary>
    /// 表示图像有多少种类型
    /// </summary>
    public enum PicType {
        far = 1,
        back = 2,
        /// <summary>
        /// Value 23 breaks the 1–5 run of the other members.
        /// </summary>
        befor = 23,
        left = 3,
        right = 4,
        middle = 5,
    }
}

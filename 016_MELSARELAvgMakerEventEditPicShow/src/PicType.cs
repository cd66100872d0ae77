/*
 * Defines picture kinds as fixed integers, starting at one.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    /// <summary>
    /// 图片种类
    /// </summary>
    public enum PicType
    {
        /// <summary>
        /// No member is zero, so default(PicType) matches no name.
        /// </summary>
        far = 1,
        back = 2,
        left = 3,
        right = 4,
        middle = 5,

        /// <summary>
        /// Values 6 through 22 are unnamed.
        /// </summary>
        befor = 23
    }
}

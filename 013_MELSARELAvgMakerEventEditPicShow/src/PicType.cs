/*
 * Gives names to fixed integer codes for picture types.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public enum PicType
    {
        far = 1,
        /// <summary>
        /// With no value given, this member takes 2, the value after far.
        /// </summary>
        back,
        befor = 23,
        right = 4,
        middle = 5,
        left = 3
    }
}

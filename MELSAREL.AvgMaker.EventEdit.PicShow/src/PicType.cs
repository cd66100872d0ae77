/*
 * Defines named picture kinds with fixed integer values.
 */
namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public enum PicType
    {
        far=1,
        /// <summary>
        /// Implicitly 2, one after far.
        /// </summary>
        back,

        befor=23,

        left=3,
        right=4,
        middle=5,
    }
}

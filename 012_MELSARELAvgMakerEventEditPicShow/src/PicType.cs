/*
 * Names picture placement slots, each pinned to an explicit integer value.
 */
using MELSAREL.AvgMaker.DataStructure.Lua;
using System.Diagnostics.CodeAnalysis;

namespace MELSAREL.AvgMaker.EventEdit.PicShow
{
    public enum PicType
    {
        /// <summary>
        /// No member has value 0, so default(PicType) matches no name.
        /// </summary>
        far = 1,
        back = 2,
        befor = 23,

        left = 3,
        middle = 5,
        right = 4,
    }
}

/*
 * Holds two shared, publicly writable static settings whose defaults the static constructor
 * assigns before first use.
 */
#nullable disable

using System.Runtime.CompilerServices;

namespace MELSAREL.AvgMaker.EventEdit.PicShow;

public static class Config
{
    public static bool IsEasy;

    public static PicType PicType;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static Config()
    {
        IsEasy = false;
        // Starts as left until code assigns another PicType.
        PicType = PicType.left;
    }
}

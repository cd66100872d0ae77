using System;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI
{
    /// <summary>
    /// The goods of a custom mall screen (the mall maker keeps one while it edits).
    /// </summary>
    [Serializable]
    public class CustomUIGood
    {
    }

    /// <summary>
    /// One goods of a custom mall screen.
    /// </summary>
    [Serializable]
    public class CustomUIGoodItem
    {
    }
}

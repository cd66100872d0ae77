using System;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData
{
    /// <summary>
    /// A button placed on a system page: the index of the button in SystemData.Buttons and
    /// where the page shows it.
    /// </summary>
    [Serializable]
    public class AvgButtonIndex
    {
        public int Index;

        public int X;

        public int Y;

        public AvgButtonIndex(int index, int x, int y)
        {
            Index = index;
            X = x;
            Y = y;
        }
    }
}

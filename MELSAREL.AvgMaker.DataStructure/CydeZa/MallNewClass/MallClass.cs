using System;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass
{
    /// <summary>
    /// A mall event (EventCodeEnum.MALL): opens the mall, or with a kind that holds "ST" the page
    /// of one goods. Parameter: 0 kind, 1 goods id.
    /// </summary>
    [Serializable]
    public class MallClass : EventBase
    {
        public MallClass()
            : base(EventClass.EventCodeEnum.MALL, 2)
        {
            Parameter[1] = "0";
        }

        public int GoodsID
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }
    }
}

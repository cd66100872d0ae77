using System;
using System.Collections.Generic;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting
{
    /// <summary>
    /// The endings of the game, which the "back to title" event can mark as reached.
    /// </summary>
    [Serializable]
    public class EndSettingModel
    {
        public List<EndSetingDetail> EndSetinglist = new List<EndSetingDetail>();
    }

    /// <summary>
    /// An ending: its id (-1 for an empty place in the list) and its name.
    /// </summary>
    [Serializable]
    public class EndSetingDetail
    {
        public int Endingid { get; set; }

        public string EndingName { get; set; }
    }
}

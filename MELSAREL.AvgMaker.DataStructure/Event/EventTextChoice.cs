using System;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// One choice row of a text option block. Parameter: 0 position of the choice, 1 its text.
    /// </summary>
    [Serializable]
    public class EventTextChoice : EventBase
    {
        public EventTextChoice()
            : base(EventID.ChoiceText, 2)
        {
            Parameter[0] = "0";
        }

        public int ChoicePos
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Content
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return Content;
        }
    }
}

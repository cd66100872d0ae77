namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// Codes compared against events by name of their class.
    /// </summary>
    public static class EventKeys
    {
        public const EventID EventPicShow = EventID.PicShow;

        public const EventID EventGifPicShow = (EventID)406;
    }

    /// <summary>
    /// Codes of the events that the goods of the game shop unlock.
    /// </summary>
    public static class EventCodeEnum
    {
        public const EventID STORYLOCK = EventID.LockPlot;

        public const EventID MALL = (EventID)254;
    }
}

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// Codes of rows that are dropped when a list of events is stored.
    /// </summary>
    public static class EventType
    {
        /// <summary>The empty add row.</summary>
        public const EventID string_empty = EventID.NULL;
    }
}

namespace MELSAREL.AvgMaker.EventEdit.TextEvent
{
    /// <summary>
    /// How many events of one kind (EventId, an EventID's number) the story holds; the publish
    /// check counts them in EventNewClass.eventCountList.
    /// </summary>
    public class EventCount
    {
        public EventCount(int eventId, int eventSum)
        {
            EventId = eventId;
            EventSum = eventSum;
        }

        public int EventId { get; set; }

        public int EventSum { get; set; }
    }
}

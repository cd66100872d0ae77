using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEditLogic
{
    /// <summary>
    /// The codes of the events that put a picture on the screen (the title maker counts the
    /// pictures they show).
    /// </summary>
    public static class ESF_EventCode
    {
        public const EventID Command_AddPicture = EventID.PicShow;

        public const EventID Command_ReplacePicture = EventID.ShowPicEx;
    }
}

using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEdit.Base.CoreClass
{
    /// <summary>
    /// An editor window the loader can open: it takes its texts (the '|'-separated language entry
    /// of its key) and the event to edit. The loader calls both by name.
    /// </summary>
    public interface IEdit
    {
        void SetText(string[] _uitext);

        void SetEvent(EventBase _event);
    }
}

using System.Collections.Generic;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEdit.Base.CoreClass
{
    /// <summary>
    /// The window of an event editor. Init hands it the event to edit; the window sets isOk and
    /// returnEvent when it closes, and the opener reads them through IsOK() and ReturnEvent.
    /// </summary>
    public class EditorWindowBase : BaseWindow
    {
        /// <summary>
        /// True when the window was closed with OK.
        /// </summary>
        public bool isOk;

        /// <summary>
        /// The event being edited; after OK, the edited event.
        /// </summary>
        public EventBase returnEvent;

        /// <summary>
        /// The events of the list being edited, set by the loader before the window opens.
        /// </summary>
        public List<EventBase> EventContext { get; set; }

        public EventBase ReturnEvent
        {
            get { return returnEvent; }
        }

        public bool IsOK()
        {
            return isOk;
        }

        /// <summary>
        /// Takes the event to edit; the window edits this object itself.
        /// </summary>
        public virtual void Init(EventBase _eventBase)
        {
            returnEvent = _eventBase;
        }
    }
}

using System.Collections.Generic;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEdit.Base.CoreClass
{
    /// <summary>
    /// An event editor: a button (DisplayControl) in the advanced-mode event menu, and for some an
    /// extra button for the easy list (DisplayEasyExtraControl). After an edit the editor holds the
    /// result in EditingEvent (IsRemoveEvent when it was cleared) and calls the callback given to
    /// Init.
    /// </summary>
    public abstract class EditorBase
    {
        /// <summary>
        /// Called by an editor when an edit is done.
        /// </summary>
        public delegate void EndEditCallback();

        /// <summary>
        /// Mark added to a button's caption while the events it edits hold its event.
        /// </summary>
        private const string HasEventMark = " ✔";

        private List<EventBase> eventList;

        /// <summary>
        /// The file name of the plug-in that holds the editor, set by the loader.
        /// </summary>
        public string EditorFileName { get; set; }

        public abstract EventBase EditingEvent { get; }

        public abstract UserControl DisplayControl { get; }

        public virtual UserControl DisplayEasyExtraControl
        {
            get { return null; }
        }

        public virtual bool IsRemoveEvent
        {
            get { return false; }
        }

        /// <summary>
        /// The events of the selected easy-list item.
        /// </summary>
        public virtual List<EventBase> EventList
        {
            get { return eventList; }
            set { eventList = value; }
        }

        /// <summary>
        /// Builds the buttons; _uitext is the language entry of the editor's key split at '|'.
        /// </summary>
        public abstract void Init(EndEditCallback _callBack, string[] _uitext = null);

        /// <summary>
        /// Shows on the button whether its event is there (isHas): the caption gets a mark, or
        /// loses it.
        /// </summary>
        public virtual void SetButtonText(Button btn, bool isHas)
        {
            string text = btn.Content as string ?? string.Empty;
            if (text.EndsWith(HasEventMark))
            {
                text = text.Substring(0, text.Length - HasEventMark.Length);
            }
            btn.Content = isHas ? text + HasEventMark : text;
        }
    }
}

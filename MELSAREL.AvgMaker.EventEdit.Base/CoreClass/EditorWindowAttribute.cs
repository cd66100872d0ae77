using System;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.EventEdit.Base.CoreClass
{
    /// <summary>
    /// Marks an editor window (a class derived from EditorWindowBase that implements IEdit): the
    /// language key of its texts, the event list mode it opens in and the event it edits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class EditorWindowAttribute : Attribute
    {
        public EditorWindowAttribute(string descriptionKey, InfoAttribute.ModeType modeBelongType, EventID eventID)
        {
            DescriptionKey = descriptionKey;
            ModeBelongType = modeBelongType;
            EventID = eventID;
        }

        public string DescriptionKey { get; private set; }

        public InfoAttribute.ModeType ModeBelongType { get; private set; }

        public EventID EventID { get; private set; }
    }
}

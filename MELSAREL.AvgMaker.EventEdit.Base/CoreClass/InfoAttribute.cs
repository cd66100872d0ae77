using System;

namespace MELSAREL.AvgMaker.EventEdit.Base.CoreClass
{
    /// <summary>
    /// Marks an event editor (a class derived from EditorBase). DescriptionKey is the language key
    /// of its texts ("caption|title|OK|Cancel|..."), ModeBelongType the event list mode it serves,
    /// and Page, RowIndex, ColumnIndex its default place in the advanced-mode event menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class InfoAttribute : Attribute
    {
        /// <summary>
        /// The event list mode an editor or editor window is loaded for: the advanced list, the
        /// easy list, or both.
        /// </summary>
        public enum ModeType
        {
            Hard,
            Easy,
            Both
        }

        public InfoAttribute(string descriptionKey, ModeType modeBelongType, int page, int rowIndex, int columnIndex)
        {
            DescriptionKey = descriptionKey;
            ModeBelongType = modeBelongType;
            Page = page;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        /// <summary>
        /// Most plug-ins give three more numbers after the menu place (-1 where unused); nothing
        /// in the editor reads them.
        /// </summary>
        public InfoAttribute(string descriptionKey, ModeType modeBelongType, int page, int rowIndex, int columnIndex, int extra1, int extra2, int extra3)
            : this(descriptionKey, modeBelongType, page, rowIndex, columnIndex)
        {
        }

        public string DescriptionKey { get; private set; }

        public ModeType ModeBelongType { get; private set; }

        public int Page { get; private set; }

        public int RowIndex { get; private set; }

        public int ColumnIndex { get; private set; }
    }
}

/*
 * Fixed set of string keys that serve both as command actions and as raised property names. The
 * constructor is private, so only the static instances below exist, and code passes them around
 * and reads Value.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// EpubHighlightCommand actions and SaveHighlightViewModel property names. The command tests
    /// actions with Contains in a fixed order, so no value contains one tested before it.
    /// EPUB_HIGHLIGHT_CHANGE is the "EpubHighlightChange" that HighlightList and NoteList wait for.
    /// </summary>
    public class EpubHighlightEvent
    {
        /// <summary>
        /// Field names such as SAVE_HILIGHT_COODS differ in spelling from their values, and the
        /// string in Value is what gets tested.
        /// </summary>
        public static readonly EpubHighlightEvent SAVE_HILIGHT_COODS = new EpubHighlightEvent("SaveHighlightCoords");
        public static readonly EpubHighlightEvent SAVE_EPUB_NOTES_COODS = new EpubHighlightEvent("SaveEpubNoteCoords");
        public static readonly EpubHighlightEvent EPUB_HIGHLIGHT_EDITADDNOTE = new EpubHighlightEvent("EpubHighlightEditAddNote");
        public static readonly EpubHighlightEvent EPUB_NOTE_EDITADDHIGHLIGHT = new EpubHighlightEvent("EpubNoteEditAddHighlight");
        /// <summary>
        /// EpubEditHighlightColor does not contain EpubHighlightColor because Edit sits between
        /// Epub and Highlight. A new value made by appending to an existing one, such as
        /// EpubHighlightColorX, would contain its stem and upset the Contains order.
        /// </summary>
        public static readonly EpubHighlightEvent EPUB_EDIT_HIGHLIGHT_COLOR = new EpubHighlightEvent("EpubEditHighlightColor");
        public static readonly EpubHighlightEvent EPUB_HIGHLIGHT_CLICKED = new EpubHighlightEvent("EpubHighlightClicked");
        public static readonly EpubHighlightEvent EPUB_HIGHLIGHT_COLOR = new EpubHighlightEvent("EpubHighlightColor");
        public static readonly EpubHighlightEvent EPUB_HIGHLIGHT_DELETESELECTED = new EpubHighlightEvent("EpubHighlightDeleteSelected");
        public static readonly EpubHighlightEvent GETALLHIGHLIGHT = new EpubHighlightEvent("GetAllHighlight");
        public static readonly EpubHighlightEvent DELETE_EPUB_MULTIPLEHIGHLIGHT = new EpubHighlightEvent("DeleteEpubMultipleHighlight");
        public static readonly EpubHighlightEvent GETPAGEHIGHLIGHTS = new EpubHighlightEvent("GetPageHighlights");
        public static readonly EpubHighlightEvent ADDEPUBHIGHLIGHT = new EpubHighlightEvent("AddEpubHighlight");
        /// <summary>
        /// EpubPageHighlightChange likewise has Page between Epub and Highlight, so
        /// EpubHighlightChange is not a substring of it.
        /// </summary>
        public static readonly EpubHighlightEvent EPUB_PAGE_HIGHLIGHT_CHANGE = new EpubHighlightEvent("EpubPageHighlightChange");
        public static readonly EpubHighlightEvent EPUB_HIGHLIGHT_CHANGE = new EpubHighlightEvent("EpubHighlightChange");

        private EpubHighlightEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Fixed set of starting places for an opened book, each one shared static instance read through
 * Value; the private constructor stops any other value being made.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Where a book opens from the shelf context menu (OfflineModel.ContextMenuEvent).
    /// </summary>
    public class ContextMenuEvents
    {
        public static readonly ContextMenuEvents LastPage = new ContextMenuEvents("LastPage");
        public static readonly ContextMenuEvents CoverPage = new ContextMenuEvents("CoverPage");
        public static readonly ContextMenuEvents ContentPage = new ContextMenuEvents("ContentPage");
        /// <summary>
        /// The value keeps the spelling Begenning, so comparisons must use it as written.
        /// </summary>
        public static readonly ContextMenuEvents Begenning = new ContextMenuEvents("Begenning");
        public static readonly ContextMenuEvents GoToPage = new ContextMenuEvents("GoToPage");

        private ContextMenuEvents(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Fixed set of three PDF bookmark actions, each a shared static instance whose Value string names
 * the action; the private constructor allows no others.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// PDF bookmark command actions.
    /// </summary>
    public class PDFBookmarkEvent
    {
        public static readonly PDFBookmarkEvent AddBookmark = new PDFBookmarkEvent("AddBookmark");
        public static readonly PDFBookmarkEvent EditBookmark = new PDFBookmarkEvent("EditBookmark");
        public static readonly PDFBookmarkEvent DeleteBookmark = new PDFBookmarkEvent("DeleteBookmark");

        private PDFBookmarkEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

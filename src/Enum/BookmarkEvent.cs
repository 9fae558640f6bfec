namespace WinOfflineReader.Enum
{
    /// <summary>
    /// BookmarkCommand actions, and the property name BookmarkViewModel raises to reload bookmark lists.
    /// </summary>
    public class BookmarkEvent
    {
        public static readonly BookmarkEvent ADDBOOKMARK = new BookmarkEvent("AddBookmark");
        public static readonly BookmarkEvent DELETEBOOKMARK = new BookmarkEvent("DeleteBookmark");
        public static readonly BookmarkEvent GETALLBOOKMARK = new BookmarkEvent("GetAllBookmark");

        private BookmarkEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

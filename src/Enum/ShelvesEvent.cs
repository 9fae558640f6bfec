/*
 * Fixed set of shelf keys as shared static instances; the private constructor allows no others,
 * and code passes an instance around and reads its Value.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// The shelf on show (OfflineModel.ShelvesEvent) and the BooksDetailsCommand action that loads it.
    /// </summary>
    public class ShelvesEvent
    {
        public static readonly ShelvesEvent ALLBOOKS = new ShelvesEvent("AllBooks");
        public static readonly ShelvesEvent DOWNLOADEDBOOKS = new ShelvesEvent("DownloadedBooks");
        public static readonly ShelvesEvent VIDEOBOOKS = new ShelvesEvent("VideoBooks");
        public static readonly ShelvesEvent READING_NOW = new ShelvesEvent("ReadingNow");
        public static readonly ShelvesEvent PUBLISHERBOOKS = new ShelvesEvent("PublisherBooks");
        /// <summary>
        /// GetShelfBooks and RefreshStatus sit beside the named shelves. All seven share one type,
        /// so any of them can be stored where a ShelvesEvent is expected.
        /// </summary>
        public static readonly ShelvesEvent GETSHELFBOOKS = new ShelvesEvent("GetShelfBooks");
        public static readonly ShelvesEvent REFRESHSTATUS = new ShelvesEvent("RefreshStatus");

        private ShelvesEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Gives each download state a fixed string through a static readonly instance; the private
 * constructor keeps other code from creating more, so states are shared by reference and their
 * text is read through Value.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Download states, stored in ioffline_site_user_book.download_status and held on book and video
    /// models. OFFLINE is the "Offline" that ePubMediaCommand gives downloaded videos; REMOVED is the
    /// 'removed' an expired copy-protected book is given.
    /// </summary>
    public class BookDownloadStatus
    {
        public static readonly BookDownloadStatus READY_TO_DOWNLOAD = new BookDownloadStatus("ready");
        public static readonly BookDownloadStatus QUEUED = new BookDownloadStatus("queued");
        public static readonly BookDownloadStatus WAITING = new BookDownloadStatus("waiting");
        public static readonly BookDownloadStatus CONNECTING = new BookDownloadStatus("connecting");
        public static readonly BookDownloadStatus DOWNLOADING = new BookDownloadStatus("downloading");
        /// <summary>
        /// PAUSE and PAUSED are separate states with different text, "pause" and "paused", so a
        /// match on one does not catch the other.
        /// </summary>
        public static readonly BookDownloadStatus PAUSE = new BookDownloadStatus("pause");
        public static readonly BookDownloadStatus PAUSED = new BookDownloadStatus("paused");
        /// <summary>
        /// Unlike most states, this text starts with a capital letter, as OFFLINE's does, so a
        /// case-sensitive comparison must use it exactly.
        /// </summary>
        public static readonly BookDownloadStatus RESUME = new BookDownloadStatus("Resume");
        public static readonly BookDownloadStatus RETRY = new BookDownloadStatus("retry");
        public static readonly BookDownloadStatus DOWNLOAD_ERROR = new BookDownloadStatus("error");
        public static readonly BookDownloadStatus DOWNLOAD_COMPLETE = new BookDownloadStatus("downloaded");
        public static readonly BookDownloadStatus OFFLINE = new BookDownloadStatus("Offline");
        public static readonly BookDownloadStatus EXPIRED = new BookDownloadStatus("expired");
        public static readonly BookDownloadStatus REMOVED = new BookDownloadStatus("removed");

        private BookDownloadStatus(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The setter is public, so changing the text of a shared instance changes it for every
        /// user of that instance.
        /// </summary>
        public string Value { get; set; }
    }
}

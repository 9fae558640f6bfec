using System;
using System.Collections;
using System.Collections.ObjectModel;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Command object for PDF bookmarks of the open book: callers set action and page_no, then
    /// call execute(), which dispatches on action. Bookmarks are kept one per page, so the page
    /// number is what identifies a bookmark here.
    /// </summary>
    public class PDFBookmarkCommand
    {
        public string action = "";
        public int page_no = 0;

        public PDFBookmarkCommand()
        {
        }

        public void execute()
        {
            // An action matching no PDFBookmarkEvent value does nothing and reports nothing.
            if (action == PDFBookmarkEvent.AddBookmark.Value)
            {
                DBQueryManager.Instance.pdfAddBookmark(page_no.ToString());
            }
            else if (action == PDFBookmarkEvent.EditBookmark.Value)
            {
                // Soft delete of a bookmark the server knows, so the next sync removes it there.
                DBQueryManager.Instance.pdfEditBookmark(getBookmarkId());
            }
            else if (action == PDFBookmarkEvent.DeleteBookmark.Value)
            {
                DBQueryManager.Instance.pdfDeleteBookmark(getBookmarkId());
            }
        }

        private string getBookmarkId()
        {
            Hashtable details = DBQueryManager.Instance.pdfCheckServerdetails(page_no.ToString());
            return details["bookmarkid"].ToString();
        }

        /// <summary>
        /// True when the current user has a bookmark on page_no of the open book.
        /// </summary>
        public bool getBookmark()
        {
            return DBQueryManager.Instance.pdfGetBookmark(page_no.ToString());
        }

        /// <summary>
        /// True when the bookmark on page_no has a server id, that is when it has been synced.
        /// </summary>
        public bool checkServerdetails()
        {
            Hashtable details = DBQueryManager.Instance.pdfCheckServerdetails(page_no.ToString());
            return Convert.ToBoolean(details["serverStatus"]);
        }

        /// <summary>
        /// When bookmarks are disabled this returns an empty collection, never null, and skips the
        /// database query.
        /// </summary>
        public ObservableCollection<PDFBookmark> getBookmarkList(string sortValue)
        {
            ObservableCollection<PDFBookmark> bookmarkList = new ObservableCollection<PDFBookmark>();
            if (OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                bookmarkList = DBQueryManager.Instance.pdfGetBookmarkList(sortValue);
            }
            return bookmarkList;
        }
    }
}

/*
 * Loads bookshelf lists from DBQueryManager for the shelf chosen by action, ordered by the user's
 * sort key, and raises completion after each query. Separate public helpers read or write per-book
 * reader settings and the last read position directly. Those helpers return at once and raise no
 * events.
 */
using System.Collections.Generic;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class BooksDetailsCommand : AbstractCommand
    {

        /// <summary>
        /// Used only by the publisher-books action; every other action ignores it.
        /// </summary>
        public AccountModel account;
        public string action = "";

        private string sortQuery = "";

        public BooksDetailsCommand()
        {
        }

        public override void execute()
        {
            // The sort query is built before dispatch so every list shares one ordering. The
            // status refresh builds it but does not use it.
            string sortBy = OfflineModel.Instance.sortKey.ToString();
            sortQuery = OfflineModel.Instance.BookshelfSortQuery(sortBy);

            // action must equal a ShelvesEvent value; an unknown action raises no completion.
            if (action == ShelvesEvent.PUBLISHERBOOKS.Value)
            {
                getPublisherBooks(account);
            }
            else if (action == ShelvesEvent.ALLBOOKS.Value)
            {
                getAllBooks();
            }
            else if (action == ShelvesEvent.DOWNLOADEDBOOKS.Value)
            {
                getDownloadedBooks();
            }
            else if (action == ShelvesEvent.READING_NOW.Value)
            {
                getReadNowBooks();
            }
            else if (action == ShelvesEvent.VIDEOBOOKS.Value)
            {
                getVideoBooks();
            }
            else if (action == ShelvesEvent.GETSHELFBOOKS.Value)
            {
                getShelfBooks();
            }
            else if (action == ShelvesEvent.REFRESHSTATUS.Value)
            {
                DBQueryManager.Instance.bsUpdateStatus();
                notifyComplete(this, RoutedEventArgs);
            }

        }

        /* Update Last Read Page */
        public void UpdateLastReadPage(int page_no,int chapter_no)
        {
            // Only the page and chapter are passed; no book identifier goes with them.
            DBQueryManager.Instance.bsUpdateLastReadPage(page_no, chapter_no);
        }

        private void getReadNowBooks()
        {
            DBQueryManager.Instance.bsGetReadNowBooks(sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }

        private void getVideoBooks()
        {
            DBQueryManager.Instance.bsGetVideoBooks(sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }

        /// <summary>
        /// Unlike UpdateLastReadPage, each helper from here identifies the book by site id, dams id
        /// and user id.
        /// </summary>
        public List<int> getLastRead(string siteid, string damsid, string userid)
        {
            return DBQueryManager.Instance.bsGetLastRead(siteid, damsid, userid);
        }

        public string getEpubReaderMode(string siteid, string damsid, string userid)
        {
            return DBQueryManager.Instance.bsGetReaderMode(siteid, damsid, userid);
        }
        public string getEpubBrightness(string siteid, string damsid, string userid)
        {
            return DBQueryManager.Instance.bsGetEpubBrightnessLevel(siteid, damsid, userid);
        }
        public void updateEpubBrightness(string siteid, string damsid, string userid,string brightness)
        {
            DBQueryManager.Instance.bsUpdateEpubBrightness(siteid, damsid, userid, brightness);
        }

        public void UpdateEpubReaderMode(string siteid, string damsid, string userid, string mode)
        {
            DBQueryManager.Instance.bsUpdateEpubMode(siteid, damsid, userid, mode);
        }

        private void getAllBooks()
        {
            DBQueryManager.Instance.bsGetAllBooks(sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }

        private void getDownloadedBooks()
        {
            DBQueryManager.Instance.bsGetAllDownloadedBooks(sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }

        private void getShelfBooks()
        {
            DBQueryManager.Instance.bsGetShelfBooks(sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }

        private void getPublisherBooks(AccountModel account)
        {
            DBQueryManager.Instance.bsGetPublisherBooks(account,sortQuery);
            notifyComplete(this, RoutedEventArgs);
        }
        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

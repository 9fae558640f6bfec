/*
 * Adds, deletes or lists EPUB bookmarks through DBQueryManager according to action, and under one
 * publisher branding records a bookmark insight event. Add and delete each reload the list and
 * raise completion before the insight event is built. When the bookmark feature is off, only
 * listing responds, and it does so by clearing the view model's collection.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class BookmarkCommand : AbstractCommand
    {
        private SQLiteConnection dbconn;
        private SQLiteCommand command;

        /// <summary>
        /// The bookmark to add or delete; the listing action ignores it.
        /// </summary>
        public Bookmark item;
        private string userid;
        private string damsid;
        private long site_id;
        /// <summary>
        /// Must equal a BookmarkEvent value; any other value does nothing and raises no event.
        /// </summary>
        public string action = "";

        public BookmarkCommand()
        {
        }

        public override void execute()
        {
            if (OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                if (action == BookmarkEvent.ADDBOOKMARK.Value)
                {
                    addCommand();
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.BOOKMARKADD);
                    }
                }
                else if (action == BookmarkEvent.DELETEBOOKMARK.Value)
                {
                    deleteCommand();
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.BOOKMARKDELETE);
                    }
                }
                else if (action == BookmarkEvent.GETALLBOOKMARK.Value)
                {
                    getBookmarks();
                }
            }
            else
            {
                // With the feature off, add and delete are ignored without completion, and listing
                // empties BookmarkArrColl so no bookmarks show.
                if (action == BookmarkEvent.GETALLBOOKMARK.Value)
                {
                    BookmarkViewModel.Instance.BookmarkArrColl.Clear();
                    notifyComplete(this, RoutedEventArgs);
                }
            }
        }

        private void deleteCommand()
        {
            // Reloading after the change keeps the listed bookmarks in step with the database.
            // Completion is raised inside getBookmarks.
            DBQueryManager.Instance.epubBookmarkDelete(item);
            getBookmarks();
        }

        private void addCommand()
        {
            DBQueryManager.Instance.epubAddBookmark(item);
            getBookmarks();
        }

        private void getBookmarks()
        {

            DBQueryManager.Instance.epubGetBookmarks();
            notifyComplete(this, RoutedEventArgs);
        }

        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }

        /// <summary>
        /// Builds an insight record from the open book, its shelf entry and the first account, then
        /// hands it to SetOfflineInsight rather than calling execute.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("Ixbetor CCR5 Event Call");
            ScholarInsightModel dataModel = new ScholarInsightModel();
            dataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = scholarInsightType.Value;
            dataModel.EventTime = DateConversion.Instance.Millis;

            // local_book can be null when the open book is not on the shelf. No event is then
            // sent.
            BSBookModel local_book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() &&
                                               x.site_id == ReaderViewModel.Instance.Book.site_id);
            if (local_book == null)
                return;
            string isbn = "";

            // The ISBN reported is the shelf book's ISBN13.
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = local_book.ISBN13.ToString();
                dataModel.Isbn = isbn;
            dataModel.TenantId = OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = local_book.published_date_str;
            dataModel.InstitutionId = local_book.institution_id;
            // Reads the first account, so Accounts must not be empty.
            dataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;

            dataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // currPageIndex is zero-based, so index 4 is reported as page "5".
            dataModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            dataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";

            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = dataModel;
            scholarInsightCommand.SetOfflineInsight(dataModel);
        }
    }
}

using System;
using System.Collections;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    /// <summary>
    /// Runs the entitlement chain for a book: the pre-entitlement (EntitlementModel.preEntitleXML
    /// from the shelf, or the .ipef file at preEntitlePath) is read first, since it gives the
    /// entitlement server the device registers with; then the device registration (UUIDCommand:
    /// register a new device or verify the stored uuid); then the entitlement file, which gives the
    /// content pack link and its keys. The book is then stored (with its account, when it is not on
    /// the shelf yet) and queued for download. The first error is passed on and ends the chain.
    /// </summary>
    class UUIDManager
    {
        public delegate void Complete(object sender, EventArgs e);
        public delegate void Error(string msg);
        public event Complete CompleteEvent;
        public event Error ErrorEvent;

        // ReadPreEntitlementCommand can report an error (an expired subscription) and still
        // complete afterwards; the chain does not go on past an error.
        private bool failed = false;

        public void execute()
        {
            ReadPreEntitlementCommand readPreEntitlementCommand = new ReadPreEntitlementCommand();
            readPreEntitlementCommand.CompleteEvent += readPreEntitlementCommand_CompleteEvent;
            readPreEntitlementCommand.ErrorEvent += uuidCommand_ErrorEvent;
            readPreEntitlementCommand.readFile();
            // Both sources are read once, so the next book does not read this one again.
            EntitlementModel.Instance.preEntitlePath = "";
            EntitlementModel.Instance.preEntitleXML = "";
        }

        private void readPreEntitlementCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (failed) return;
            UUIDCommand uuidCommand = new UUIDCommand();
            uuidCommand.CompleteEvent += uuidCommand_CompleteEvent;
            uuidCommand.ErrorEvent += uuidCommand_ErrorEvent;
            uuidCommand.execute();
        }

        private void uuidCommand_CompleteEvent(object sender, EventArgs e)
        {
            EntitlementGetFileCommand entitlementGetFileCommand = new EntitlementGetFileCommand();
            entitlementGetFileCommand.CompleteEvent += entitlementGetFileCommand_CompleteEvent;
            entitlementGetFileCommand.ErrorEvent += uuidCommand_ErrorEvent;
            entitlementGetFileCommand.execute();
        }

        /// <summary>
        /// The book row gets the content pack link (CPFilePath), the key and the end date; an
        /// entitled book downloads with applyrule 1 or 2, which makes DownloadBookCommand take
        /// filepath as the link and bk as the zip password (it adds EntitlementModel.Biv to the
        /// stored key). Shelf and queue are UI work, so this runs on the UI thread.
        /// </summary>
        private void entitlementGetFileCommand_CompleteEvent(object sender, EventArgs e)
        {
            EntitlementModel entitlement = EntitlementModel.Instance;
            string damsId = entitlement.BookID.ToString();
            Hashtable book = new Hashtable();
            book.Add("BID", damsId);
            book.Add("siteID", entitlement.LmSiteID);
            book.Add("userID", entitlement.UserID);
            book.Add("BookName", entitlement.BookName);
            book.Add("Desc", entitlement.BookDescription);
            book.Add("ProductCode", entitlement.BookIdentifier);
            book.Add("CP", true);
            book.Add("download_status", BookDownloadStatus.READY_TO_DOWNLOAD.Value);
            book.Add("ThumbImageURL", entitlement.coverArtURL);
            book.Add("tempStartDate", entitlement.subscriptionStartDate);
            book.Add("tempExpiryDate", entitlement.subscriptionEndDate);
            book.Add("BookFormat", entitlement.BookFormat);
            book.Add("institution_id", entitlement.InstitutionID);
            book.Add("decryption_key", entitlement.Bk);
            book.Add("applyrule", AccountType.intAccountType((sender as EntitlementGetFileCommand).usertype).ToString());
            book.Add("no_of_pages", entitlement.totalPages);
            book.Add("book_path", entitlement.resourceZipPath);

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // A book from a .ipef file that is not stored yet is added with its account; the
                // book counts and the shelf on show are reloaded.
                if (DBQueryManager.Instance.bscheckCPBook(damsId).Rows.Count == 0)
                {
                    new EntitleSyncBookshelfCommand().execute();
                    DBQueryManager.Instance.bsinsertBookToTable(book);
                    DBQueryManager.Instance.bsinsertuserBooks(book);
                    BooksViewModel.Instance.GetBooks(ShelvesEvent.ALLBOOKS.Value, null);
                    if (OfflineModel.Instance.currentPage == Screen.BOOKSHELF.Value)
                        BSShelvesBookPanelView.Instance.loadPaginationView(true);
                }
                else
                {
                    DBQueryManager.Instance.bsUpdateUserBooks(book);
                }
                BSBookModel model = DBQueryManager.Instance.bsGetBook(damsId);
                if (model != null)
                {
                    model.filepath = entitlement.resourceZipPath;
                    model.bk = entitlement.Bk;
                    DownloadQueueManager.Instance.add(model);
                }
            }));

            if (CompleteEvent != null)
            {
                CompleteEvent(this, e);
            }
        }

        private void uuidCommand_ErrorEvent(string msg)
        {
            failed = true;
            if (ErrorEvent != null)
            {
                ErrorEvent(msg);
            }
        }
    }
}

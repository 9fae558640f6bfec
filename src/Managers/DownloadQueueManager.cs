/*
 * Tracks book downloads. A book passed to add is written to the database as queued and given its
 * own DownloadManager. It is also marked queued in both BooksViewModel lists and on the shelf
 * panel. The manager's progress, completion and failure events come back into the private
 * handlers. These find the book by site_id and dams_id in BookArrColl, set its percent, opacity,
 * status text and colour, copy a smaller set of fields into AllBookList, write the outcome through
 * DBQueryManager and notify BSShelvesBookPanelView. Status writes also reorder the shelf on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    internal class DownloadQueueManager
    {
        /// <summary>
        /// Created on first read of Instance; because the field and the constructor are public,
        /// other code can also set it or build separate instances.
        /// </summary>
        public static DownloadQueueManager _instance;

        /// <summary>
        /// Gets every book accepted by add; nothing in this class removes entries, so the list only
        /// grows.
        /// </summary>
        public List<BSBookModel> queueArrColl = new List<BSBookModel>();

        private SQLiteConnection dbconn;

        private SQLiteCommand command;

        /// <summary>
        /// Replaced by a new DownloadManager on every queue or resume call, so it only refers to
        /// the most recent one.
        /// </summary>
        private DownloadManager manager;

        private BSBookModel item;

        private int curIndex;

        public delegate void downloadComplete();

        public delegate void downloadFailed(BSBookModel Data);

        public delegate void downloadProgress(int prg);

        /// <summary>
        /// Creates the shared instance lazily on first access and returns the same object
        /// afterwards.
        /// </summary>
        public static DownloadQueueManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DownloadQueueManager();
                }
                return _instance;
            }
        }

        public RoutedEventArgs RoutedEventArgs
        {
            get;
            set;
        }

        public event downloadComplete downloadCompleteEvent;

        public event downloadFailed downloadFailedEvent;

        public event downloadProgress downloadProgressEvent;

        public DownloadQueueManager()
        {
            curIndex = 0;
        }

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The check reads download_status on the passed object itself. A repeat is blocked only
        /// while that object reads QUEUED, and any other status, such as paused, failed or
        /// complete, is queued again.
        /// </summary>
        public void add(BSBookModel data)
        {
            if (data.download_status != BookDownloadStatus.QUEUED.Value)
            {
                queueArrColl.Add(data);
                startQueueStatusUpdate(data);
            }
        }

        /// <summary>
        /// The database row is set to QUEUED and the shelf reorder is posted before the download is
        /// started. Only then are the matching list entries and the panel marked QUEUED.
        /// </summary>
        private void startQueueStatusUpdate(BSBookModel data)
        {
            updateStatusInDB(BookDownloadStatus.QUEUED.Value, data);
            addToDownloadQueue(data);
            // Books are matched on site_id plus dams_id, with dams_id compared as a string; a book
            // missing from either list is simply not updated there.
            BSBookModel bSBookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault((BSBookModel x) => x.site_id == data.site_id && x.dams_id == data.dams_id.ToString());
            if (bSBookModel != null)
            {
                bSBookModel.download_status = BookDownloadStatus.QUEUED.Value;
                bSBookModel.status = BookDownloadStatus.QUEUED.Value;
            }
            BSBookModel allListBook = BooksViewModel.instance.AllBookList.FirstOrDefault((BSBookModel x) => x.site_id == data.site_id && x.dams_id == data.dams_id.ToString());
            if (allListBook != null)
            {
                allListBook.download_status = BookDownloadStatus.QUEUED.Value;
                allListBook.status = BookDownloadStatus.QUEUED.Value;
            }
            BSShelvesBookPanelView.Instance.Queue(OfflineModel.Instance.BookView, data.dams_id.ToString());
        }

        /// <summary>
        /// Writes PAUSE and the current download_percent to the database only. The progress handler
        /// stops updating a book only once that book's in-memory download_status reads PAUSE.
        /// </summary>
        public void PauseDownload(BSBookModel sender)
        {
            DBQueryManager.Instance.downloadPauseUpdateStausInDB(BookDownloadStatus.PAUSE.Value, sender.download_percent.ToString(), sender.dams_id.ToString(), sender.site_id, sender.user_id, sender.applyrule, sender.institution_id);
        }

        public void ResumeDownload(BSBookModel sender)
        {
            // The database is set to DOWNLOADING with the current time even when the book is not
            // found in BookArrColl below.
            DBQueryManager.Instance.downloadQueueUpdateStausInDB(BookDownloadStatus.DOWNLOADING.Value, sender.dams_id.ToString(), sender.site_id, sender.user_id, sender.applyrule, sender.institution_id, DateConversion.Instance.convertDate(DateTime.Now.ToString()));
            BSBookModel bSBookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault((BSBookModel i) => i.dams_id == sender.dams_id.ToString() && i.site_id == sender.site_id);
            if (bSBookModel != null)
            {
                bSBookModel.download_status = BookDownloadStatus.RESUME.Value;
                // Replays the saved percent so the tile shows it before new reports arrive.
                // Convert.ToInt16 rounds, so a stored 42.6 becomes 43 and passes the handler's
                // percent check, while 42.4 becomes 42, falls below the stored value and is
                // ignored.
                Instance_downloadProgressing(Convert.ToInt16(bSBookModel.download_percent), bSBookModel);
                // A separate DownloadManager is created and wired to the same three handlers as in
                // addToDownloadQueue, then handed the list's own model.
                manager = new DownloadManager();
                manager.downloadCompletelyEvent -= Instance_downloadCompletelyEvent;
                manager.downloadProgressingEvent -= Instance_downloadProgressing;
                manager.downloadCompletelyEvent += Instance_downloadCompletelyEvent;
                manager.downloadProgressingEvent += Instance_downloadProgressing;
                manager.downloadFailedEvent -= Instance_downloadFailed;
                manager.downloadFailedEvent += Instance_downloadFailed;
                manager.addToQueue(bSBookModel);
            }
        }

        /// <summary>
        /// Does nothing at all, including the database write, when the failed book is not present
        /// in BookArrColl.
        /// </summary>
        private void Instance_downloadFailed(BSBookModel Data)
        {
            BSBookModel bSBookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault((BSBookModel x) => x.site_id == Data.site_id && x.dams_id == Data.dams_id.ToString());
            if (bSBookModel != null)
            {
                bSBookModel.download_status = BookDownloadStatus.RETRY.Value;
                // Resets the tile to the dimmed, zero-percent look that also marks the start of a
                // download, so it can be retried.
                bSBookModel.image_opacity = 0.1;
                bSBookModel.download_percent = 0.0;
                string text = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToDouble(bSBookModel.expiry_date)).ToShortDateString();
                bSBookModel.status = "";
                DateConversion.Instance.convertDate(DateTime.Now.ToString());
                bSBookModel.foreground = Brushes.Gray;
                BSBookModel allListBook = BooksViewModel.instance.AllBookList.FirstOrDefault((BSBookModel x) => x.site_id == Data.site_id && x.dams_id == Data.dams_id.ToString());
                if (allListBook != null)
                {
                    allListBook.download_status = BookDownloadStatus.RETRY.Value;
                    allListBook.status = BookDownloadStatus.RETRY.Value;
                }
                ShelvesView.Instance.bookCountShow();
                // The database records DOWNLOAD_ERROR while both in-memory lists show RETRY.
                DBQueryManager.Instance.downloadQueueUpdateStausInDB(BookDownloadStatus.DOWNLOAD_ERROR.Value, Data.dams_id, Data.site_id, Data.user_id, Data.applyrule, Data.institution_id, DateConversion.Instance.convertDate(DateTime.Now.ToString()));
                BSShelvesBookPanelView.Instance.DownloadFailed(OfflineModel.Instance.BookView, Data.dams_id);
            }
        }

        /// <summary>
        /// Each call builds its own DownloadManager. Removing each handler before adding it keeps
        /// any handler from being attached twice to that manager.
        /// </summary>
        private void addToDownloadQueue(BSBookModel data)
        {
            manager = new DownloadManager();
            manager.downloadCompletelyEvent -= Instance_downloadCompletelyEvent;
            manager.downloadProgressingEvent -= Instance_downloadProgressing;
            manager.downloadCompletelyEvent += Instance_downloadCompletelyEvent;
            manager.downloadProgressingEvent += Instance_downloadProgressing;
            manager.downloadFailedEvent -= Instance_downloadFailed;
            manager.downloadFailedEvent += Instance_downloadFailed;
            manager.addToQueue(data);
        }

        /// <summary>
        /// Completion handler: restores full opacity, shows the expiry date, refreshes the key and
        /// counts, and tells the panel the book is downloaded; skipped entirely if the book is not
        /// in BookArrColl.
        /// </summary>
        private void Instance_downloadCompletelyEvent(BSBookModel sender)
        {
            BSBookModel bSBookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault((BSBookModel x) => x.site_id == sender.site_id && x.dams_id == sender.dams_id.ToString());
            if (bSBookModel != null)
            {
                bSBookModel.download_status = BookDownloadStatus.DOWNLOAD_COMPLETE.Value;
                bSBookModel.image_opacity = 1.0;
                bSBookModel.download_percent = 0.0;
                string text = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToDouble(bSBookModel.expiry_date)).ToShortDateString();
                // expiry_date is read as seconds since 1970-01-01 local time, so a value of 86400
                // gives Expires_on followed by 1970 Jan 02.
                bSBookModel.status = Resources.Expires_on + new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToDouble(bSBookModel.expiry_date)).ToString("yyyy MMM dd");
                long now = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                // A book whose expiry_date is already below the current value from convertDate is
                // shown red; an equal or later expiry stays gray.
                if (!(bSBookModel.expiry_date < now))
                {
                    bSBookModel.foreground = Brushes.Gray;
                }
                else
                {
                    bSBookModel.foreground = Brushes.Red;
                }
                bSBookModel.download_date = sender.download_date;
                // The key the download has just stored (for cp books "bk|||biv"), which the read
                // button hands to the reader.
                bSBookModel.decryption_key = DBQueryManager.Instance.bsGetBookKey(sender.dams_id, sender.site_id.ToString(), bSBookModel.user_id);
                // AllBookList only receives the status, reader status and download date, not the
                // percent, opacity or colour.
                BSBookModel allListBook = BooksViewModel.instance.AllBookList.FirstOrDefault((BSBookModel x) => x.site_id == sender.site_id && x.dams_id == sender.dams_id.ToString());
                if (allListBook != null)
                {
                    allListBook.readerStatus = BookDownloadStatus.DOWNLOADING.Value;
                    allListBook.download_status = BookDownloadStatus.DOWNLOAD_COMPLETE.Value;
                    allListBook.status = BookDownloadStatus.DOWNLOAD_COMPLETE.Value;
                    allListBook.download_date = sender.download_date;
                }
                ShelvesView.Instance.bookCountShow();
                BSShelvesBookPanelView.Instance.Downloaded(OfflineModel.Instance.BookView, sender.dams_id);
            }
        }

        /// <summary>
        /// Progress handler: applies a reported percent to the matching BookArrColl entry and the
        /// shelf panel.
        /// </summary>
        private void Instance_downloadProgressing(int prg, BSBookModel modal)
        {
            // Progress only moves forward. With download_percent at 40, a report of 35 is dropped,
            // while 40 or more is applied.
            if (modal.download_percent <= (double)prg)
            {
                BSBookModel bSBookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault((BSBookModel i) => i.dams_id == modal.dams_id.ToString() && i.site_id == modal.site_id);
                // A paused book keeps its last shown values even if reports for it still arrive.
                if (bSBookModel != null && bSBookModel.download_status != BookDownloadStatus.PAUSE.Value)
                {
                    bSBookModel.download_percent = prg;
                    bSBookModel.download_status = BookDownloadStatus.DOWNLOADING.Value;
                    bSBookModel.download_date = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                    // This lookup matches dams_id alone, unlike the site_id plus dams_id match
                    // used for BookArrColl.
                    BSBookModel allListBook = BooksViewModel.instance.AllBookList.FirstOrDefault((BSBookModel i) => i.dams_id == modal.dams_id.ToString());
                    if (allListBook != null)
                    {
                        allListBook.readerStatus = BookDownloadStatus.DOWNLOADING.Value;
                        allListBook.download_date = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                    }
                    // Opacity follows the percent above 10, so 55 gives 0.55 and 100 gives 1.0. At
                    // 10 or less it stays at the 0.1 floor, so 5 also gives 0.1.
                    if (prg > 10)
                    {
                        bSBookModel.image_opacity = (double)prg / 100.0;
                    }
                    else
                    {
                        bSBookModel.image_opacity = 0.1;
                    }
                    bSBookModel.status = Resources.Downloading + " " + prg + "%";
                    BSShelvesBookPanelView.Instance.Downloading(OfflineModel.Instance.BookView, prg, modal.dams_id.ToString());
                }
            }
        }

        /// <summary>
        /// Writes the status with the current time, then posts the shelf rearrangement to the UI
        /// thread.
        /// </summary>
        private void updateStatusInDB(string status, BSBookModel bSBookModel)
        {
            DBQueryManager.Instance.downloadQueueUpdateStausInDB(status, bSBookModel.dams_id, bSBookModel.site_id, bSBookModel.user_id, bSBookModel.applyrule, bSBookModel.institution_id, DateConversion.Instance.convertDate(DateTime.Now.ToString()));
            // BeginInvoke only queues this work on the main window's dispatcher. When the caller
            // is itself on the UI thread, the block runs after the calling method has returned.
            Application.Current.MainWindow.Dispatcher.BeginInvoke((Action)delegate
            {
                // Outside list view, nothing is rearranged while allBooks has index 2 selected.
                if (OfflineModel.Instance.BookView != "ListView" && ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.allBooks.SelectedIndex == 2)
                {
                    return;
                }
                // Setting SelectedIndex to -1 and then back to 2 makes the second assignment a
                // real change, so selection-change handling runs again after ListRefresh.
                if (OfflineModel.Instance.BookView == "ListView")
                {
                    ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.ListRefresh();
                    ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.allBooks.SelectedIndex = -1;
                    ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.allBooks.SelectedIndex = 2;
                    return;
                }
                // Thumbnail view: the first BookArrColl entry with this dams_id is moved to the
                // front with the new status and date.
                BSBookModel collectionBook = BooksViewModel.instance.BookArrColl.Where((BSBookModel x) => x.dams_id == bSBookModel.dams_id).FirstOrDefault();
                if (collectionBook == null)
                {
                    return;
                }
                BooksViewModel.instance.BookArrColl.Remove(collectionBook);
                collectionBook.download_status = status;
                collectionBook.download_date = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                BooksViewModel.instance.BookArrColl.Insert(0, collectionBook);
                // The matching thumbnail is moved to position 0, rebound, selected and scrolled
                // into view. The break is required because Items is changed inside the foreach,
                // and continuing the loop would throw.
                foreach (BSBookThumbItemView item in ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.Items)
                {
                    if (((BSBookModel)item.DataContext).dams_id == collectionBook.dams_id)
                    {
                        ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.Items.Remove(item);
                        item.DataContext = collectionBook;
                        ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.Items.Insert(0, item);
                        ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.UpdateLayout();
                        ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.SelectedItem = ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.Items[0];
                        ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.ScrollIntoView(((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.BookThumbPanel.SelectedItem);
                        break;
                    }
                }
            });
        }
    }
}

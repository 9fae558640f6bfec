/*
 * Runs a book download in the background and reports its progress, failure and completion to
 * subscribers. A call to addToQueue replaces the queue with that one book, marks it as downloading
 * in the database, and starts a DownloadBookCommand on a thread-pool thread. The command's
 * progress, error and failure events are passed on to this class's own events. Failure also
 * deletes the book's local folder. On completion the handlers are detached and
 * downloadCompletelyEvent is raised. Depending on the publisher settings, insight events are then
 * posted and the print and copy limits of PDF books are fetched.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;


namespace WinOfflineReader.Managers
{
    /// <summary>
    /// Keeps the latest book and command in fields, so each new addToQueue call moves them to the
    /// newer download.
    /// </summary>
    class DownloadManager
    {
       
        private SQLiteConnection dbconn;
        private SQLiteCommand command;
        /// <summary>
        /// Replaced by every setToDownloading call; the completion handler uses the sender instead
        /// of this field.
        /// </summary>
        DownloadBookCommand dnldbCmd = null;

        /// <summary>
        /// Set by addToQueue; time_Tick matches shelf entries against it.
        /// </summary>
        BSBookModel item;
       /// <summary>
       /// Raised on completion with a new model that carries only dams_id, site_id and
       /// download_date.
       /// </summary>
       public delegate void downloadCompletely(BSBookModel sender);
        public event downloadCompletely downloadCompletelyEvent;
       public delegate void downloadProgressing(int prg, BSBookModel modal);
       public event downloadProgressing downloadProgressingEvent;
       public delegate void downloadFailed(BSBookModel Data);
        public event downloadFailed downloadFailedEvent;
        DispatcherTimer time;
        /// <summary>
        /// Cleared before each add, so it holds at most one book.
        /// </summary>
        List<BSBookModel> downloadQueue = new List<BSBookModel>();
        public Boolean downloadRunning = false;


        
        private int curIndex = 0;
        public DownloadManager()
        {
    
        }

        //resume and pause
        void time_Tick(object sender, EventArgs e)
        {
            // dams_id is a string on the shelf entry, so the book's id is converted before
            // comparing. The timer stops once that entry's status reads RESUME; any other status
            // is only logged.
            var data = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == item.dams_id.ToString() && x.site_id == item.site_id);
            if (data != null)
            {
                if (data.download_status == BookDownloadStatus.RESUME.Value)
                    time.Stop();
                else
                    Console.WriteLine("Status is not Resume, current status is=" + data.download_status);

            }
        }

        /// <summary>
        /// A call while another download is running starts a second command, and item and dnldbCmd
        /// then refer to the newer book.
        /// </summary>
        public void addToQueue(BSBookModel data)
        {
            item = data;
            downloadQueue.Clear();
            downloadQueue.Add(data);
            startQueue();
        }

        private void startQueue()
        {
            downloadNext();
        }

        private void downloadNext()
        {
            downloadRunning = true;
            // Always starts the entry at index 0, the only one the queue holds.
            setToDownloading(downloadQueue[0]);
        }
        private void setToDownloading(BSBookModel data)
        {
            // The database row is marked before the command exists, and the in-memory status shows
            // CONNECTING until the command reports back.
            DBQueryManager.Instance.downloadSetToDownloading(data.dams_id, data.site_id, data.user_id, data.applyrule, data.institution_id);
            data.download_status = BookDownloadStatus.CONNECTING.Value;
            dnldbCmd = new DownloadBookCommand(data.dams_id,data.site_id, data.user_id, data.institution_id, data.site_url, data.fileformat,data.applyrule,data.filepath, data.bk, data.decryption_key);
            dnldbCmd.CompleteEvent += new AbstractCommand.Complete(dnldbCmd_CompleteEvent);
            dnldbCmd.ErrorEvent += new AbstractCommand.Error(dnldbCmd_ErrorEvent);
            dnldbCmd.ProgressEvent += new AbstractCommand.Progress(dnldbCmd_ProgressEvent);
            dnldbCmd.StateEvent += new AbstractCommand.State(dnldbCmd_StateEvent);
            dnldbCmd.bookdownloadFailedEvent += new DownloadBookCommand.downloadFailedEventHandler(bookdownloadFailed);
            // The lambda captures this local and not the field, so a later addToQueue that
            // replaces dnldbCmd cannot change which command this work item runs.
            DownloadBookCommand queuedCmd = dnldbCmd;
            ThreadPool.QueueUserWorkItem(new WaitCallback(x =>
            {
                queuedCmd.execute();
            }));
            // Runs right after queuing, on the calling thread, while the download goes on in the
            // background.
            Mouse.SetCursor(Cursors.Arrow);
            
        }
        private void bookdownloadFailed(BSBookModel Data)
        {
                // Nothing is deleted when no one subscribes or the model is null.
                if (this.downloadFailedEvent != null && Data != null)
                {
                    string downloadfilepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder
                              + Path.DirectorySeparatorChar + Data.site_id.ToString() + Path.DirectorySeparatorChar + Data.user_id + Path.DirectorySeparatorChar + Data.dams_id;
                    DeleteFile.Instance.deleteFile(downloadfilepath);
                    this.downloadFailedEvent(Data);
                }
        }

        private Task Download(DownloadBookCommand cmd)
        {
            return Task.Factory.StartNew(() => cmd.execute());
        }

        private static void ConcurrentTasksCompleted(Task[] tasks)
        {
            var haveFailedTasks = tasks.Where(t => t.Exception != null).Count();
        }

        private void dnldbCmd_ProgressEvent(int prg, BSBookModel modal)
        {
            // Progress with a null model is dropped.
            if (modal != null)
                downloadProgressingEvent(prg, modal);
        }
        private void dnldbCmd_StateEvent(string state)
        {
            
        }

        private void dnldbCmd_ErrorEvent(string msg)
        {
            // execute runs on a thread-pool thread, so the toast is queued on the UI dispatcher.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                Toast.Show(msg);
            }));
        }

        private void dnldbCmd_CompleteEvent(object sender, EventArgs e)
        {
            // Uses the command that raised the event, which may differ from the dnldbCmd field if
            // another download has started.
            DownloadBookCommand dnldbCmd = (sender as DownloadBookCommand);
            // Removing a new delegate for the same instance method detaches the one added in
            // setToDownloading, because delegates compare by target and method.
            dnldbCmd.CompleteEvent -= new AbstractCommand.Complete(dnldbCmd_CompleteEvent);
            dnldbCmd.ErrorEvent -= new AbstractCommand.Error(dnldbCmd_ErrorEvent);
            dnldbCmd.ProgressEvent -= new AbstractCommand.Progress(dnldbCmd_ProgressEvent);
            dnldbCmd.StateEvent -= new AbstractCommand.State(dnldbCmd_StateEvent);
            dnldbCmd.bookdownloadFailedEvent -= new DownloadBookCommand.downloadFailedEventHandler(bookdownloadFailed);
            downloadCompletelyEvent(new BSBookModel() { dams_id = dnldbCmd.dams_id, site_id = dnldbCmd.site_id, download_date = dnldbCmd.download_Date });
            // Posts a download-complete insight only when the publisher name equals this resource.
            // The user comes from the first shelf account.
            if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
            {
                string Uid = "";
                Uid = BookShelfViewModel.Instance.Accounts[0].username;
                ZallenorInsightModel ZallenorModel = new ZallenorInsightModel();
                ZallenorModel.damsId = dnldbCmd.dams_id.ToString();
                ZallenorModel.userId = Uid;
                ZallenorModel.siteId = dnldbCmd.site_id;
                ZallenorModel.fileFormat = dnldbCmd.fileformat;
                ZallenorModel.event_type = ZallenorInsightsType.DOWNLOADCOMPLETE.Value;
                ZallenorModel.eventTime = DateConversion.Instance.Millis;
                // The ISBN, size and insight ids are read only when the book is still on the shelf.
                BSBookModel _data = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == dnldbCmd.dams_id.ToString() && x.site_id == dnldbCmd.site_id);
                if (_data != null)
                {
                    var isbn = _data.ISBN10.ToString();
                    // An ISBN10 of "0" or empty falls back to ISBN13.
                    if (isbn == "0" || String.IsNullOrEmpty(isbn)) isbn = _data.ISBN13.ToString();
                    ZallenorModel.isbn = isbn;
                    if (_data.filesize != null)
                    {
                        ZallenorModel.fileSize = _data.filesize;
                    }
                    ZallenorModel.tenantId = _data.insightTenantId;
                    ZallenorModel.insight_SiteId = _data.insightsSiteId;
                }
                ZallenorInsightCommand zallenorInsightCmd = new ZallenorInsightCommand();
                zallenorInsightCmd.DataModel = ZallenorModel;
                zallenorInsightCmd.CompleteEvent += new AbstractCommand.Complete(zallenorInsightCmd_CompleteEvent);
                zallenorInsightCmd.ErrorEvent += new AbstractCommand.Error(zallenorInsightCmd_ErrorEvent);
                zallenorInsightCmd.setOfflineInsight(ZallenorModel);
            }
            // Here the user id comes from the command, while tenant and site come from
            // OfflineModel and not from the book. Publish date and institution are filled only
            // when the book is still on the shelf.
            if (OfflineModel.Instance.Scholar)
            {
                string Uid = "";
                Uid = BookShelfViewModel.Instance.Accounts[0].username;
                ScholarInsightModel ScholarInsightModel = new ScholarInsightModel();
                ScholarInsightModel.DamsId = dnldbCmd.dams_id.ToString();
                ScholarInsightModel.UserId = dnldbCmd.user_id;
                ScholarInsightModel.SiteId = dnldbCmd.site_id;
                ScholarInsightModel.FileFormat = dnldbCmd.fileformat;
                ScholarInsightModel.Event_type = ScholarInsightType.DOWNLOADCOMPLETE.Value;
                ScholarInsightModel.EventTime = DateConversion.Instance.Millis;
                BSBookModel _data = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == dnldbCmd.dams_id.ToString() && x.site_id == dnldbCmd.site_id);

                if (_data != null)
                {
                    var isbn = _data.ISBN10.ToString();
                    if (isbn == "0" || String.IsNullOrEmpty(isbn)) isbn = _data.ISBN13.ToString();
                    ScholarInsightModel.Isbn = isbn;
                }
                ScholarInsightModel.TenantId = OfflineModel.Instance.TenantId;
                ScholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                if (_data != null)
                {
                    ScholarInsightModel.PublishDate = _data.published_date_str;
                    ScholarInsightModel.InstitutionId = _data.institution_id;
                }
                ScholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                ScholarInsightModel.ChapterTitle = "";
                ScholarInsightModel.SectitonTitle = "";
                ScholarInsightModel.PageNumber = "";
                ScholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                ScholarInsightModel.SearchKeyword = "";
                ScholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                ScholarInsightModel.SessionID = OfflineModel.Instance.SessionId;
                ScholarInsightModel.ChapterCount = "0";
                ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
                scholarInsightCmd.DataModel = ScholarInsightModel;
                // Reuses the same handlers as the other insight command, and those do nothing.
                scholarInsightCmd.CompleteEvent += new AbstractCommand.Complete(zallenorInsightCmd_CompleteEvent);
                scholarInsightCmd.ErrorEvent += new AbstractCommand.Error(zallenorInsightCmd_ErrorEvent);
                scholarInsightCmd.SetOfflineInsight(ScholarInsightModel);
            }
            // Only PDF books fetch print and copy limits. One publisher name takes the offline
            // model call, Ixbetor gets nothing, and all other publishers run the command.
            if (dnldbCmd.fileformat == BookType.PDF.Value){
                PrintBooksCommand offlinePrintCmd = new PrintBooksCommand();
                offlinePrintCmd.bookId = dnldbCmd.dams_id.ToString();
                offlinePrintCmd.site_url = dnldbCmd.siteURL;
                offlinePrintCmd.userId = dnldbCmd.user_id.ToString();
                offlinePrintCmd.CompleteEvent += new AbstractCommand.Complete(cmd_CompleteEvent);
                offlinePrintCmd.ErrorEvent += new AbstractCommand.Error(cmd_ErrorEvent);
                if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                    offlinePrintCmd.getOfflinePrintmodel(dnldbCmd.dams_id.ToString()); //getting offline pint and cut/copy enabled limit
                else if (OfflineModel.Instance.pub_Name != Properties.Resources.Ixbetor_eBooks && OfflineModel.Instance.pub_Name != Properties.Resources.zalleNor_Reader)

                {
                    // Runs directly on the thread that raised the completion event, not on a new
                    // work item.
                    offlinePrintCmd.execute();
                }

            }

        }

        /// <summary>
        /// The insight and print commands get these empty handlers, so their completion and errors
        /// cause no action here.
        /// </summary>
        private void zallenorInsightCmd_ErrorEvent(string msg)
        {
        }

        private void zallenorInsightCmd_CompleteEvent(object sender, EventArgs e)
        {
        }

        private void cmd_ErrorEvent(string msg)
        {
        }

        private void cmd_CompleteEvent(object sender, EventArgs e)
        {
        }
    }
}

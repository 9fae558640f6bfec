/*
 * Code-behind for the shelf thumbnail of one book, which on a click starts, pauses or resumes that
 * book's download or opens the book in the reader. Most click handlers lead into
 * downloadImg_MouseLeftButtonDown. It reads the bound book, checks the local clock against the
 * server clock and the expiry time, and then either queues a download, sometimes after a
 * pre-entitlement request, or fills shared reader state on OfflineModel.Instance and
 * ReaderViewModel.Instance and raises the bubbling OpenReader event. Context-menu handlers set
 * OfflineModel.Instance.ContextMenuEvent and the clickFromContextMenu flag before that call, so it
 * can pick the starting page, and clear the flag afterwards. Other menu items add the book to a
 * shelf, create a shelf with the book, or remove the book from the current shelf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using WinOfflineReader.Model;
using WinOfflineReader.Commands;
using WinOfflineReader.Services;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using System.Security.Cryptography;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Size = System.Windows.Size;

namespace WinOfflineReader.View
{
    /// <summary>
    /// BSBookThumbItemView.xaml Shelf Colletion ItemTemplate 
    /// </summary>
    /// 
    public partial class BSBookThumbItemView : UserControl
    {
        
        /// <summary>
        /// Builds the control. The body runs through Dispatcher.Invoke, which executes
        /// synchronously, so InitializeComponent has finished before the branding check below reads
        /// expiryDate.
        /// </summary>
        public BSBookThumbItemView()
        {
            this.Dispatcher.Invoke(() => {
               
                // Forces a full garbage collection each time a thumbnail is created, before the
                // handler is attached and the XAML is loaded.
                GC.Collect();
                this.MouseLeftButtonDown += mouseLeftButtonDown;

                InitializeComponent();
            });

            // For one publisher branding taken from resources, the expiry/status text block stays
            // hidden for the control's lifetime, although its Text is still updated by the
            // handlers below.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera)
            {
                this.expiryDate.Visibility = Visibility.Hidden;
            }

            

        }

        /// <summary>
        /// Attached in the constructor, but has an empty body, so plain left clicks on the control
        /// do nothing here; opening is driven by the thumbLogo and bookThumb handlers.
        /// </summary>
        private void mouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private string siteURL;
        private string filename;

        private string bk;
       
        /// <summary>
        /// The shelf model most recently built by menuItemclick or deleteshelf_Click, passed to
        /// BookShelfViewModel to say which shelf is meant.
        /// </summary>
        private AddShlefModel item;

        /// <summary>
        /// Cached from the bound book when a download is started. The reading branch falls back to
        /// these values if reading the ids from DataContext fails, so before any download click
        /// they are still 0.
        /// </summary>
        public long dams_id;
        public long site_id;

        /// <summary>
        /// Set when the thumbnail logo is clicked, so that the double-click handler on bookThumb
        /// can tell the open was already triggered and skip a second call.
        /// </summary>
        private bool itemClicked = false;

        /// <summary>
        /// Raised by downloadImg_MouseLeftButtonDown with the book as the event source, after
        /// ReaderViewModel.Instance.Book is set; because it bubbles, any ancestor element can open
        /// the reader.
        /// </summary>
        public event RoutedEventHandler OpenReader
        {
            add { AddHandler(OpenReaderEvent, value); }
            remove { RemoveHandler(OpenReaderEvent, value); }
        }
        // Register a custom routed event using the Bubble routing strategy.
        public static readonly RoutedEvent OpenReaderEvent = EventManager.RegisterRoutedEvent(
             name: "OpenReader", routingStrategy: RoutingStrategy.Bubble,
             handlerType: typeof(RoutedEventHandler), ownerType: typeof(BSBookThumbItemView));

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void bookThumb_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Once a download finishes, hides all download controls, shows the Read text, and then
        /// runs the normal click routine with null arguments. If the status is now
        /// DOWNLOAD_COMPLETE, that routine opens the book right away.
        /// </summary>
        private void Instance_downloadCompleteEvent()
        {
            downloadImg.Visibility = Visibility.Hidden;
            pauseImg.Visibility = Visibility.Hidden;
            ResumeImg.Visibility = Visibility.Hidden;
            progressRing.Visibility = Visibility.Hidden;
            expiryDate.Text = Properties.Resources.Read;

            downloadImg_MouseLeftButtonDown(null, null);

        }

        /// <summary>
        /// Shows download progress in the status text. For example, prg = 42 shows the Downloading
        /// resource followed by " 42%". Any value of 100 or more shows 100%, and the ring and
        /// download icon are hidden.
        /// </summary>
        private void Instance_downloadProgress(int prg)
        {
            if (prg < 100)
            {
                expiryDate.Text = Properties.Resources.Downloading + " " + prg.ToString() + "%";
                thumbLogo.Opacity = 1;
            }
            else
            {
                expiryDate.Text = Properties.Resources.Downloading + " 100%";
                progressRing.Visibility = Visibility.Hidden;
                downloadImg.Visibility = Visibility.Hidden;

            }
        }

        /// <summary>
        /// Switches the shelves panel to its "SettingsVisibility" view and writes the bound book's
        /// download status to the console next to the ready-to-download value.
        /// </summary>
        private void bookThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");

            // Reads download_status by reflection, so it throws if DataContext is null or has no
            // such property.
            Console.WriteLine(this.DataContext.GetType().GetProperty("download_status").GetValue(this.DataContext, null).ToString() + " == " + BookDownloadStatus.READY_TO_DOWNLOAD.Value);
        }

        /// <summary>
        /// Central click routine, also called with null sender and args by the menu and completion
        /// handlers, since it reads neither argument. It validates time and expiry, then starts a
        /// download for books that are ready or failed, or prepares and opens the reader for
        /// downloaded books. Callers that need a particular start page set OfflineModel state and
        /// clickFromContextMenu first.
        /// </summary>
        public void downloadImg_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Thumb Item Download Clicked");
            // Shuts down the PDF library before any download or reader set-up continues.
            pdftron.PDFNet.Terminate();
            DateTime date = new DateTime(1, 1, 1);
            
            // The cast yields null if DataContext is not a BSBookModel, and the next line would
            // then throw; callers rely on the item template binding a BSBookModel.
            BSBookModel book = this.DataContext as BSBookModel;
            book.title = bookTitle.Text;
            // Refreshes the stored local time with the current converted GMT time before any
            // comparisons.
            DateCheckOffline.Instance.updateLocalTime(DateConversion.Instance.convertDateGMT(null));
            long sdd = Convert.ToInt64(book.subscription_start_date);
            long expirydate = Convert.ToInt64(this.DataContext.GetType().GetProperty("expiry_date").GetValue(this.DataContext, null));
            // local_IST is the converted GMT time plus 100. localPlus and localMinus form a window
            // of 10000 on each side of the current time, which the server clock must fall inside.
            long local_IST = DateConversion.Instance.convertDateGMT(null) + 100;
            long localPlus = DateConversion.Instance.convertDateGMT(null) + 10000;
            long localMinus = DateConversion.Instance.convertDateGMT(null) - 10000;
            long serverTime = OfflineModel.Instance.clockRecentTime;
            // Whole years between subscription start and expiry: the span is added to 1 Jan of
            // year 1 and 1 is subtracted from the year. For example, a span of about 2 years lands
            // in year 3 and gives date_1 = 2.
            int date_1 = (date + (DateConversion.Instance.UnixTimeStampToDateTime(expirydate) - DateConversion.Instance.UnixTimeStampToDateTime(sdd))).Year - 1;

            string preentitlementfileURL = this.DataContext.GetType().GetProperty("preentitlementfileURL").GetValue(this.DataContext, null).ToString();
            // Logs server, local and expiry times. Any I/O error is swallowed so that a failing
            // log write does not stop the click.
            try
            {
              
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Thumb Image Item Clicked" });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "-----------------------------------------------" });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Server Time:" + serverTime });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Local Time:" + local_IST });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Local Plus Time:" + localPlus });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Local Minus Time:" + localMinus });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Book Expiry Time:" + expirydate });
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "-----------------------------------------------" });
                
            }
            catch (Exception ex)
            {

            }

            // Expired or removed books only show the Book_Expired toast and are neither downloaded
            // nor opened.
            if (book.download_status != BookDownloadStatus.EXPIRED.Value && book.download_status != BookDownloadStatus.REMOVED.Value)
            {
                // The clock check passes when the server time lies strictly inside the local
                // window. For example, local 1,000,000 gives 990,000 to 1,010,000. The check is
                // skipped entirely when the subscription spans more than 70 years. A failure shows
                // Clock_Modified and stops.
                if ((localPlus > serverTime && localMinus < serverTime) || date_1 > 70)
                {
                    // An expiry of 0 never counts as expired. Otherwise the book is expired if its
                    // expiry is earlier than either the server time or the local time, and the
                    // status is then persisted as EXPIRED for this site, book and user.
                    if ((expirydate < serverTime || expirydate < local_IST) && expirydate != 0
                        && (OfflineModel.Instance.pub_Name != Properties.Resources.CYLATIX_Reader || OfflineModel.Instance.pub_Name != Properties.Resources.TALVOVEX_ValviRen))
                    {
                        DBQueryManager.Instance.bsUpdateExpiryRemoveStatus(BookDownloadStatus.EXPIRED.Value, book.site_id.ToString(), book.dams_id.ToString(), book.user_id.ToString());
                        Toast.Show(Properties.Resources.Book_Expired);
                    }
                    else
                    {
                        // Ready and retry statuses both start a download; the status is read by
                        // reflection and compared as strings.
                        if (this.DataContext.GetType().GetProperty("download_status").GetValue(this.DataContext, null).ToString() == BookDownloadStatus.READY_TO_DOWNLOAD.Value || this.DataContext.GetType().GetProperty("download_status").GetValue(this.DataContext, null).ToString() == BookDownloadStatus.RETRY.Value)
                        {
                            // Without network access only a toast is shown and the icons are left
                            // unchanged.
                            if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
                            {
                              Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                            }
                            else
                            {
                                // Caches the ids in the fields so the reading branch can use them
                                // as a fallback later.
                                dams_id = Convert.ToInt64(this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString());
                                site_id = Convert.ToInt64(this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString());

                                // Shows the pause icon at once, before the queue or entitlement
                                // request reports anything.
                                downloadImg.Visibility = Visibility.Hidden;
                                pauseImg.Visibility = Visibility.Visible;
                                ResumeImg.Visibility = Visibility.Hidden;
                                // For the two publishers named in resources, when cp is not
                                // "False" and applyrule is not "0", a pre-entitlement request goes
                                // first. Its completion handler starts UUIDManager, and its error
                                // handler restores the download icon.
                                if ((OfflineModel.Instance.pub_Name == Properties.Resources.CYLATIX_Reader || OfflineModel.Instance.pub_Name == Properties.Resources.TALVOVEX_ValviRen) && this.DataContext.GetType().GetProperty("cp").GetValue(this.DataContext, null).ToString() != "False" && this.DataContext.GetType().GetProperty("applyrule").GetValue(this.DataContext, null).ToString() != "0")
                                {
                                    GetPreEntitlementCommand getPreEntitlementCommand = new GetPreEntitlementCommand();
                                    getPreEntitlementCommand.damsId = dams_id;
                                    getPreEntitlementCommand.endPointUrl = this.DataContext.GetType().GetProperty("entitlementEndPoint").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.institutionId = this.DataContext.GetType().GetProperty("institution_id").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.bookFormat = this.DataContext.GetType().GetProperty("fileformat").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.siteCode = this.DataContext.GetType().GetProperty("siteCode").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.apiKey = this.DataContext.GetType().GetProperty("apikey").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.userId = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                                    getPreEntitlementCommand.loadCompelete = false;
                                    getPreEntitlementCommand.CompleteEvent += preEntitlementCommand_CompleteEvent;
                                    getPreEntitlementCommand.ErrorEvent += preEntitlementCommand_ErrorEvent;
                                    getPreEntitlementCommand.execute();

                                }
                                else
                                {
                                  
                                    // In every other case the book is added straight to the
                                    // download queue, which reports back through the progress and
                                    // completion handlers.
                                    DownloadQueueManager.Instance.add((BSBookModel)this.DataContext);
                                }
                            }
                        }
                        else if (this.DataContext.GetType().GetProperty("download_status").GetValue(this.DataContext, null).ToString() == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                        {
                            // Builds the reading-now record for this book. If converting the ids
                            // from DataContext throws, the ids cached by an earlier download click
                            // are used instead.
                            ReadingNowCommand readingNowCmd = new ReadingNowCommand();
                            try
                            {
                                readingNowCmd.dams_id = Convert.ToInt64(this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString());
                                readingNowCmd.site_ID = Convert.ToInt64(this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString());
                                readingNowCmd.user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();

                            }
                            catch
                            {
                                readingNowCmd.dams_id = dams_id;
                                readingNowCmd.site_ID = site_id;
                                readingNowCmd.user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                            }

                            readingNowCmd.execute();
                            // Updates the shelf's book count, records a read count for the book,
                            // and then loads the last read position.
                            ShelvesView.Instance.bookCountShow();
                            ReadCountCommand readCountCmd = new ReadCountCommand();
                            readCountCmd.dams_id = readingNowCmd.dams_id.ToString();
                            readCountCmd.execute();
                            BooksDetailsCommand booksDetailsCmd = new BooksDetailsCommand();
                            string user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                            // getLastRead is assumed to return at least two items: index 0 is the
                            // page and index 1 is the chapter. The code below indexes both without
                            // checks.
                            List<int> lst = booksDetailsCmd.getLastRead(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "lst" + lst.Count.ToString() });
                            var booktype = this.DataContext.GetType().GetProperty("fileformat").GetValue(this.DataContext, null).ToString();
                            if (booktype == BookType.EPUB.Value)
                            {
                                var epubreadermode = booksDetailsCmd.getEpubReaderMode(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                                var epubbrgithness = booksDetailsCmd.getEpubBrightness(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                                // An empty stored brightness falls back to the default brightness
                                // level. Otherwise the stored string is parsed as a double, which
                                // is fetched a second time from the command.
                                if (epubbrgithness != "") OfflineModel.Instance.Epubbrightnesslevel = Convert.ToDouble(booksDetailsCmd.getEpubBrightness(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id));
                                else OfflineModel.Instance.Epubbrightnesslevel = BrightnessLevel.DefaultBrigthtness.Value;
                                // Scroll mode clears epubSwipeMode and swipe mode sets it. Any
                                // other stored value is treated as scroll and written back, so the
                                // next open finds a valid mode.
                                if (epubreadermode == ReaderViewType.SCROLL.Value) OfflineModel.Instance.epubSwipeMode = false;
                                else if (epubreadermode == ReaderViewType.SWIPE.Value) OfflineModel.Instance.epubSwipeMode = true;
                                else
                                {
                                    OfflineModel.Instance.epubSwipeMode = false;
                                    booksDetailsCmd.UpdateEpubReaderMode(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id, ReaderViewType.SCROLL.Value);
                                }
                                // Loads the saved EPUB highlight color into the highlight view
                                // model before the reader opens.
                                SaveHighlightViewModel.Instance.getHighlightColorFromDB(EpubHighlightEvent.EPUB_HIGHLIGHT_COLOR.Value);
                            }
                            else if (booktype == BookType.PDF.Value)
                            {
                                string site_url = this.DataContext.GetType().GetProperty("site_url").GetValue(this.DataContext, null).ToString();
                                // Print settings are handled per publisher: one publisher loads
                                // the print model offline, a second skips printing set-up, and all
                                // others run the print command online. Its completion handler is
                                // empty and its errors only go to the log.
                                PrintBooksCommand printCmd = new PrintBooksCommand();
                                printCmd.bookId = readingNowCmd.dams_id.ToString();
                                printCmd.site_url = site_url;
                                printCmd.userId = user_id;
                                printCmd.CompleteEvent += printCmd_CompleteEvent;
                                printCmd.ErrorEvent += printCmd_ErrorEvent;
                                if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                                {
                                    printCmd.getOfflinePrintmodel(readingNowCmd.dams_id.ToString());
                                }
                                else if (OfflineModel.Instance.pub_Name != Properties.Resources.Ixbetor_eBooks && OfflineModel.Instance.pub_Name != Properties.Resources.zalleNor_Reader)
                                {
                                    printCmd.execute();
                                }
                            }
                            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Start" });

                            string applyRule = this.DataContext.GetType().GetProperty("applyrule").GetValue(this.DataContext, null).ToString();
                            string decryptKey = this.DataContext.GetType().GetProperty("decryption_key").GetValue(this.DataContext, null).ToString();
                            try
                            {
                                // A non-"0" applyrule with Scholar off passes the book's
                                // decryption key to the reader; otherwise the reader gets an empty
                                // key. Failures reading these values were already raised above, so
                                // this catch only covers the assignment.
                                if (applyRule != "0" && OfflineModel.Instance.Scholar == false)
                                {
                                    ReaderViewModel.Instance.cp_encryptKey = decryptKey;
                                }
                                else
                                {
                                    ReaderViewModel.Instance.cp_encryptKey = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Message ::" + ex.ToString() });
                            }


                            // A plain click always starts at the last read page and chapter, and
                            // defaults ContextMenuEvent to LastPage when none has been set yet.
                            if (!clickFromContextMenu) //from menu panel and book search last read
                            {
                                OfflineModel.Instance.gotoPage = lst[0];
                                OfflineModel.Instance.gotoChapter = lst[1];
                                if (OfflineModel.Instance.ContextMenuEvent == null) OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
                                if (booktype == BookType.PDF.Value) OfflineModel.Instance.gotoPage = lst[0];

                            }
                            else                    //from Contextmenu
                            {

                                // For PDFs the context-menu choice maps to a start page: last
                                // read, 1 for the cover, -1 for contents, -2 for the beginning. A
                                // GoToPage value below 1 falls back to the last read page, while a
                                // value of 1 or more entered in the dialog is kept.
                                if (booktype == BookType.PDF.Value)
                                {
                                    switch (OfflineModel.Instance.ContextMenuEvent)
                                    {
                                        case "LastPage":
                                            OfflineModel.Instance.gotoPage = lst[0];
                                            break;
                                        case "CoverPage":
                                            OfflineModel.Instance.gotoPage = 1;
                                            break;
                                        case "ContentPage":
                                            OfflineModel.Instance.gotoPage = -1;
                                            break;
                                        case "Begenning":
                                            OfflineModel.Instance.gotoPage = -2;
                                            break;
                                        case "GoToPage":
                                            if (OfflineModel.Instance.gotoPage < 1) OfflineModel.Instance.gotoPage = lst[0];
                                            break;
                                    }
                                }
                                else if (booktype == BookType.EPUB.Value)
                                {
                                    // EPUB uses the same mapping and also sets the chapter for
                                    // last page and cover. It has no GoToPage case, so the page
                                    // set before the call is left as it is.
                                    switch (OfflineModel.Instance.ContextMenuEvent)
                                    {
                                        case "LastPage":
                                            OfflineModel.Instance.gotoPage = lst[0];
                                            OfflineModel.Instance.gotoChapter = lst[1];
                                            break;
                                        case "CoverPage":
                                            OfflineModel.Instance.gotoPage = 1;
                                            OfflineModel.Instance.gotoChapter = 1;
                                            break;
                                        case "ContentPage":
                                            OfflineModel.Instance.gotoPage = -1;
                                            break;
                                        case "Begenning":
                                            OfflineModel.Instance.gotoPage = -2;
                                            break;
                                    }
                                }
                            }

                            // The shared reader model must hold the book before OpenReader is
                            // raised, so that whatever handles the event can read it.
                            ReaderViewModel.Instance.Book = book;
                            RaiseEvent(new RoutedEventArgs(OpenReaderEvent, book));

                        }
                    }
                }
                else
                {
                    Toast.Show(Properties.Resources.Clock_Modified);
                    return;
                }
            }
            else
            {
                Toast.Show(Properties.Resources.Book_Expired);
            }
        }

        /// <summary>
        /// Print errors are only appended to the log; the book still opens.
        /// </summary>
        private void printCmd_ErrorEvent(string msg)
        {
            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "printCmd_ErrorEvent" + msg });
        }

        private void printCmd_CompleteEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Pauses only a book whose bound status is DOWNLOADING. The matching shelf entry is found
        /// by dams_id and site_id in BooksViewModel.instance.BookArrColl; if none matches, nothing
        /// changes.
        /// </summary>
        private void pauseImg_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Pause clicked");
            BSBookModel book = this.DataContext as BSBookModel;
            book.title = bookTitle.Text;
            if (book.download_status == BookDownloadStatus.DOWNLOADING.Value)
            {
                var site_id = Convert.ToInt64(book.site_id);
                var dams_id = book.dams_id;
                var bookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id && x.site_id == site_id);
                if (bookModel != null)
                {
                    bookModel.download_status = BookDownloadStatus.PAUSE.Value;
                    bookModel.status = BookDownloadStatus.PAUSE.Value;
                    // Setting DataContext to null and then to the entry forces the bindings to
                    // refresh, even if the entry is the same object that was already bound.
                    this.DataContext = null;
                    this.DataContext = bookModel;
                    expiryDate.Text = Properties.Resources.Pause;
                    downloadImg.Visibility = Visibility.Hidden;
                    pauseImg.Visibility = Visibility.Hidden;
                    ResumeImg.Visibility = Visibility.Visible;
                    // Icons and text switch to the paused state before the queue manager is asked
                    // to pause.
                    DownloadQueueManager.Instance.PauseDownload(bookModel);
                }
            }
        }

        /// <summary>
        /// Resumes the matching shelf entry found by dams_id and site_id, without checking its
        /// current status. The status becomes RESUME and the queue manager continues the download.
        /// </summary>
        private void ResumeImg_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            BSBookModel book = this.DataContext as BSBookModel;
            book.title = bookTitle.Text;
            var site_id = Convert.ToInt64(book.site_id);
            var dams_id = book.dams_id;
            var bookModel = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id && x.site_id == site_id);
            if (bookModel != null)
            {
                downloadImg.Visibility = Visibility.Hidden;
                pauseImg.Visibility = Visibility.Visible;
                ResumeImg.Visibility = Visibility.Hidden;
                bookModel.download_status = BookDownloadStatus.RESUME.Value;
                DownloadQueueManager.Instance.ResumeDownload(bookModel);
            }
        }

        /// <summary>
        /// Handles the add-to-shelf menu items, whose Tag holds the shelf id as a number. The id is
        /// stored as currentShelfID, which deleteshelf_Click uses later.
        /// </summary>
        private void menuItemclick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                Console.WriteLine(menuItem.Tag);
                item = new AddShlefModel();
                item.AddShelfId = Convert.ToInt16(menuItem.Tag);
                OfflineModel.Instance.currentShelfID = item.AddShelfId;
                item.AddShelfTitle = menuItem.Header.ToString();
               
                var dams_id = this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString();
                var site_id = this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString();
                var user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                // Tag "0" opens a fixed-size modal dialog that creates a new shelf and adds this
                // book to it; ShowDialog blocks until that dialog closes.
                if (menuItem.Tag.ToString() == "0")//create library
                {
                    BSAddshelfView createShelf = new BSAddshelfView();
                    createShelf.ResizeMode = ResizeMode.NoResize;
                    createShelf.WindowState = WindowState.Normal;
                    createShelf.WindowStyle = WindowStyle.None;
                    createShelf.Width = 374;
                    createShelf.Height = 154;
                    createShelf.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    createShelf.Action.Text = Properties.Resources.Create_Shelf;
                    createShelf.action = AddshelfEvent.ADDSHELFWITHBOOK.Value;
                    createShelf.dams_id = dams_id;
                    createShelf.site_id = site_id;
                    createShelf.user_id = user_id;

                    createShelf.CreateShelf.Content = Properties.Resources.Create;
                    createShelf.shelfName.Focus();
                    createShelf.ShowDialog();
                }
                else
                {
                    // Any other tag adds the book to that existing shelf and then redraws the
                    // panel in the current book view.
                    BookShelfViewModel.Instance.addBooks(dams_id, user_id, site_id, item);
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
            }
        }

        /// <summary>
        /// Ignores the second click of a double click, so a double click on the logo opens only
        /// once. The flag set here tells bookThumb_MouseLeftButtonDown to skip its own open.
        /// </summary>
        private void thumbLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2) return;
            this.itemClicked = true;
            downloadImg_MouseLeftButtonDown(sender, e);
        }

        private void bookThumb_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Removes the book from the shelf last stored in currentShelfID by menuItemclick; any
        /// other shelf id is not used.
        /// </summary>
        private void deleteshelf_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                item = new AddShlefModel();
                item.AddShelfId = OfflineModel.Instance.currentShelfID;
                var dams_id = this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString();
                var site_id = this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString();
                var user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                BookShelfViewModel.Instance.deleteShelfBokk(dams_id, user_id, site_id, item);
            }
        }

        /// <summary>
        /// True only during a synchronous call to downloadImg_MouseLeftButtonDown made by a
        /// context-menu handler. Each handler clears it right after the call, so later plain clicks
        /// see false.
        /// </summary>
        public bool clickFromContextMenu = false;
        /// <summary>
        /// Loads the last read position into shared state up front, then opens through the
        /// context-menu path, which maps LastPage to the same position again.
        /// </summary>
        private void lastPageRead_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
            var dams_id = this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString();
            var site_id = this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString();
            var user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();

            BooksDetailsCommand booksDetailsCmd = new BooksDetailsCommand();
            List<int> lst = booksDetailsCmd.getLastRead(site_id, dams_id, user_id);
            OfflineModel.Instance.gotoPage = lst[0];
            OfflineModel.Instance.gotoChapter = lst[1];

            clickFromContextMenu = true;
            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// Opens at the cover: page 1, and for EPUB also chapter 1.
        /// </summary>
        private void cover_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.CoverPage.Value;
            clickFromContextMenu = true;

            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// Opens at the table of contents by passing page -1 to the reader.
        /// </summary>
        private void toc_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.ContentPage.Value;
            clickFromContextMenu = true;

            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// Opens from the beginning by passing page -2 to the reader.
        /// </summary>
        private void beginning_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.Begenning.Value;
            clickFromContextMenu = true;

            downloadImg_MouseLeftButtonDown(null, null);


            clickFromContextMenu = false;


        }

        /// <summary>
        /// Opens a modal dialog where the user picks a location. The dialog's goToLocationEvent
        /// calls GotoLocationChange, which opens the book only if gotoPage is not 0.
        /// </summary>
        private void pageoflocation_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.GoToPage.Value;
            gotoLocationView gotoWindow = new gotoLocationView();
            var model = this.DataContext;
            gotoWindow.PageCount = 0;
            gotoWindow.goToLocationEvent += GotoLocationChange;
            gotoWindow.ShowDialog();
        }
        /// <summary>
        /// Runs through the context-menu path so the GoToPage mapping applies. With gotoPage 0 the
        /// book is not opened, but the flag is still cleared.
        /// </summary>
        private void GotoLocationChange()
        {
            clickFromContextMenu = true;
            if (OfflineModel.Instance.gotoPage != 0)
                downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }
        /// <summary>
        /// A double click on the thumbnail opens the book unless a logo click already did; in that
        /// case the flag is consumed and reset, so the next double click opens normally.
        /// </summary>
        private void bookThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (!this.itemClicked) downloadImg_MouseLeftButtonDown(sender, e);
                else this.itemClicked = false;
            }
        }
        /// <summary>
        /// Button version of the logo click: it sets the flag and opens with no click-count check.
        /// </summary>
        private void thumbLogo_button_Click(object sender, RoutedEventArgs e)
        {
            itemClicked = true;
            downloadImg_MouseLeftButtonDown(sender, e);
        }
        #region PreentitlementCommand

        /// <summary>
        /// A failed pre-entitlement request puts the download icon back, hides the pause icon and
        /// shows the error message.
        /// </summary>
        private void preEntitlementCommand_ErrorEvent(string msg)
        {

            downloadImg.Visibility = Visibility.Visible;
            pauseImg.Visibility = Visibility.Hidden;

            Toast.Show(msg);
        }

        /// <summary>
        /// On pre-entitlement success, unsubscribes this completion handler from the command and
        /// then runs UUIDManager, whose completion handler here is empty and whose errors are only
        /// shown as a toast.
        /// </summary>
        private void preEntitlementCommand_CompleteEvent(object sender, EventArgs e)
        {

            GetPreEntitlementCommand preEntitlementCommand = sender as GetPreEntitlementCommand;
            preEntitlementCommand.CompleteEvent -= preEntitlementCommand_CompleteEvent;
            Console.WriteLine("preEntitlementCommand_CompleteEvent ---------- ");

            UUIDManager uuIDManger = new UUIDManager();
            uuIDManger.CompleteEvent += UUIdManger_CompleteEvent;
            uuIDManger.ErrorEvent += UUIdManger_ErrorEvent;
            uuIDManger.execute();
        }

        private void UUIdManger_ErrorEvent(string msg)
        {
            Toast.Show(msg);
        }

        private void UUIdManger_CompleteEvent(object sender, EventArgs e)
        {

        }

        #endregion
    }
}

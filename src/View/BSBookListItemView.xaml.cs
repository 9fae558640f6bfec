/*
 * Drives one book row in the shelf's list view: it shows the book's details and acts as both the
 * download control and the launcher for the reader. Clicks on the button, thumbnail or download
 * icon all go through download_PreviewMouseLeftButtonDown. That handler checks the system clock
 * against the server clock and checks the expiry date, then acts on the book's download_status: it
 * starts, pauses or resumes a download, or opens the reader. The row subscribes to the shared
 * DownloadQueueManager progress and completion events, and the bound model's status decides
 * whether a given row reacts. Context-menu items set OfflineModel.ContextMenuEvent and
 * clickFromContextMenu before calling the same handler, so that it picks a starting page. The
 * shelf menu items add the book to a shelf or open a dialog that creates one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System.IO;
using WinOfflineReader.Properties;
using WinOfflineReader.Commands;
using WinOfflineReader.Services;

namespace WinOfflineReader.View
{
    /// <summary>
    /// This Class is Designed to implement the book view in the right navigation pannel
    /// This Book View is of List View stye which diplays thumbnail image, book Name, Author Name , 
    /// Edition, Book Format, File Size , Subscription Expiry , Description and Downloand /Read
    /// </summary>
    public partial class BSBookListItemView : UserControl
    {
        // Book Details
        private string siteURL;
        private string filename;
        private string bk;
        private AddShlefModel item;
        /// <summary>
        /// Set only when this row starts a download, from the bound book's ids. The
        /// DOWNLOAD_COMPLETE branch falls back to these values if converting the model's ids fails.
        /// </summary>
        private long dams_id;
        private long site_id;
        /// <summary>
        /// True only between this row starting a download and its completion. The completion event
        /// is shared by every row, so this flag keeps the other rows from reacting.
        /// </summary>
        private bool downloadStarted = false;


        /// <summary>
        /// Set to true by the context-menu handlers just for the duration of their synchronous call
        /// into the download handler. It tells that handler to use ContextMenuEvent instead of the
        /// last-read position.
        /// </summary>
        public bool clickFromContextMenu = false;
        /// <summary>
        /// Holds the rounded scroll extent of the description text, captured on mouse down.
        /// </summary>
        public long contetnHeight;

        /// <summary>
        /// Every instance subscribes to the singleton queue events, so every row in the list gets
        /// every progress and completion notification, whichever book it belongs to.
        /// </summary>
        public BSBookListItemView()
        {
            InitializeComponent();
            DownloadQueueManager.Instance.downloadProgressEvent += Instance_downloadProgress;
            DownloadQueueManager.Instance.downloadCompleteEvent += Instance_downloadCompleteEvent;

            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(previewMouseLeftButtonDown);

            // With this branding, client image, expiry and format are hidden and their row
            // collapses, leaving edition, publish date and ISBN. Any other branding does the
            // reverse and collapses those three rows to zero height.
            if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.West_academic)
            {
                ClientImage.Visibility = System.Windows.Visibility.Hidden;
                ExpiryDate.Visibility = System.Windows.Visibility.Hidden;
                typImage.Visibility = System.Windows.Visibility.Hidden;
                fileformat.Visibility = System.Windows.Visibility.Hidden;
                ExpiryRow.Height = new System.Windows.GridLength(0);
            }
            else
            {
                edition.Visibility = System.Windows.Visibility.Hidden;
                pdate.Visibility = System.Windows.Visibility.Hidden;
                isbn.Visibility = System.Windows.Visibility.Hidden;
                Edition.Height = new System.Windows.GridLength(0);
                Pdate.Height = new System.Windows.GridLength(0);
                isbnRow.Height = new System.Windows.GridLength(0);

            }
            // The client image stays visible only for one application-name value. This can also
            // hide it a second time after the branding branch above.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value)
            {
                ClientImage.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Any left press inside the row asks the shared panel to update its settings visibility
        /// before the specific child handlers run.
        /// </summary>
        void previewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
        }

        /// <summary>
        /// Runs on every row for every completed download. It proceeds only if this row started a
        /// download and its model now reports DOWNLOAD_COMPLETE.
        /// </summary>
        void Instance_downloadCompleteEvent()
        {
            BSBookModel Book = this.DataContext as BSBookModel;
            if (!downloadStarted || Book == null || Book.download_status != BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                return;
            // Clears the flag first, so that a later completion event for another book is ignored
            // here.
            downloadStarted = false;
            downloadImg.Visibility = System.Windows.Visibility.Hidden;
            pauseImg.Visibility = System.Windows.Visibility.Hidden;
            ResumeImg.Visibility = System.Windows.Visibility.Hidden;
            status.Text = WinOfflineReader.Properties.Resources.Read;
            statusicon.Fill = new SolidColorBrush(Colors.Blue);
            download.IsEnabled = true;
            download.Content = WinOfflineReader.Properties.Resources.Read;
            // Calls the click handler with the status now DOWNLOAD_COMPLETE, which opens the book
            // in the reader as soon as the download finishes.
            download_PreviewMouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// The progress value carries no book identity, so every row whose model is in DOWNLOADING
        /// status shows the same percentage.
        /// </summary>
        void Instance_downloadProgress(int prg)
        {
            //Progress Code Goes Here  
            BSBookModel Book = this.DataContext as BSBookModel;
            // Rows whose book isn't downloading ignore the event, which limits the update to the
            // active row or rows.
            if (Book == null || Book.download_status != BookDownloadStatus.DOWNLOADING.Value)
                return;
            if (prg < 100)
            {
                statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                download.IsEnabled = false;
                status.Text = WinOfflineReader.Properties.Resources.Downloading + " " + prg.ToString() + "%";
                download.Content = WinOfflineReader.Properties.Resources.Downloading;
                // Fades the thumbnail in as the download proceeds, e.g. 45% gives opacity 0.45,
                // with a floor of 0.1 for values up to 10 so the cover never vanishes.
                if(prg>10)
                thumbLogo.Opacity = prg / 100.0;
                else thumbLogo.Opacity = 0.1;
            }
            else
            {
                status.Text = WinOfflineReader.Properties.Resources.Read;
                download.IsEnabled = true;
                download.Content = WinOfflineReader.Properties.Resources.Read;
                statusicon.Fill = new SolidColorBrush(Colors.Blue);
                downloadImg.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Also called directly, with null arguments, from the click handler when the status is
        /// DOWNLOADING. It acts only in that state.
        /// </summary>
        private void pauseImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BSBookModel Book = this.DataContext as BSBookModel;
            if (Book.download_status == BookDownloadStatus.DOWNLOADING.Value)
            {
                long site_id = Convert.ToInt64(Book.site_id);
                string dams_id = Book.dams_id;
                // Looks up the shared model in the view model's collection by dams_id and site_id,
                // so the status change lands on the instance the rest of the app sees.
                BSBookModel Books = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id && x.site_id == site_id);
                if (Books != null)
                {
                    Books.download_status = BookDownloadStatus.PAUSE.Value;
                    // Resetting DataContext to null before assigning it again forces every binding
                    // in the row to re-read the model, even when it is the same object.
                    this.DataContext = null;
                    this.DataContext = Books;
                    downloadImg.Visibility = System.Windows.Visibility.Hidden;
                    pauseImg.Visibility = System.Windows.Visibility.Hidden;
                    ResumeImg.Visibility = System.Windows.Visibility.Visible;
                    download.Content = WinOfflineReader.Properties.Resources.Resume;
                    downloadstatus.Text = "";
                    status.Text = WinOfflineReader.Properties.Resources.Pause;
                    // The status is set to PAUSE before the queue manager is told, so progress
                    // events that arrive meanwhile fail the DOWNLOADING check and leave the row
                    // alone.
                    DownloadQueueManager.Instance.PauseDownload(Books);

                }

            }
        }

        /// <summary>
        /// Reached from the click handler in PAUSE status after the internet check. It marks the
        /// shared model RESUME and shows the pause icon again before asking the queue to continue.
        /// </summary>
        private void ResumeImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BSBookModel Book = this.DataContext as BSBookModel;
            long site_id = Convert.ToInt64(Book.site_id);
            string dams_id = Book.dams_id;
            BSBookModel Books = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id && x.site_id == site_id);
            if (Books != null)
            {
                Books.download_status = BookDownloadStatus.RESUME.Value;
                downloadImg.Visibility = System.Windows.Visibility.Hidden;
                pauseImg.Visibility = System.Windows.Visibility.Visible;
                ResumeImg.Visibility = System.Windows.Visibility.Hidden;
                DownloadQueueManager.Instance.ResumeDownload(Books);
            }
        }

        /// <summary>
        /// Captures the description's full content height, e.g. an ExtentHeight of 123.6 is stored
        /// as 124.
        /// </summary>
        private void BookItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            contetnHeight = Convert.ToInt64(Math.Round(main_desc.ExtentHeight));
        }

        /// <summary>
        /// Clicking the thumbnail behaves exactly like clicking the download/read button.
        /// </summary>
        private void thumbLogo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            download_PreviewMouseLeftButtonDown(sender, null);
        }

        /// <summary>
        /// Public and called with null arguments by the context-menu handlers. It just forwards to
        /// the main click handler.
        /// </summary>
        public void downloadImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            download_PreviewMouseLeftButtonDown(sender, null);
        }

        private void contextMain_Opened(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles the shelf submenu. The item's Tag is a shelf id, and Tag "0" stands for the
        /// create-a-shelf entry.
        /// </summary>
        private void menuItemclick(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = sender as System.Windows.Controls.MenuItem;

            if (menuItem != null)
            {
                Console.WriteLine(menuItem.Tag);

                item = new AddShlefModel();

                // Convert.ToInt16 limits shelf ids to the short range; a Tag outside it, or a
                // non-numeric one, throws here.
                item.AddShelfId = Convert.ToInt16(menuItem.Tag);
                item.AddShelfTitle = menuItem.Header.ToString();
                // The ids are read by reflection, so any DataContext type that exposes dams_id,
                // site_id and user_id properties works here, not only BSBookModel.
                string dams_id = this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString();
                string site_id = this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString();
                string user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
                // For Tag "0" a fixed-size modal dialog creates a new shelf and adds this book to
                // it in one step, through the ADDSHELFWITHBOOK action.
                if (menuItem.Tag.ToString() == "0")
                {
                    BSAddshelfView addShelf = new BSAddshelfView();
                    addShelf.ResizeMode = ResizeMode.NoResize;
                    addShelf.WindowState = WindowState.Normal;
                    addShelf.WindowStyle = WindowStyle.None;
                    addShelf.Width = 374;
                    addShelf.Height = 154;
                    addShelf.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    addShelf.Action.Text = WinOfflineReader.Properties.Resources.Create_Shelf;
                    addShelf.action = WinOfflineReader.Enum.AddshelfEvent.ADDSHELFWITHBOOK.Value;
                    addShelf.dams_id = dams_id;
                    addShelf.site_id = site_id;
                    addShelf.user_id = user_id;
                    addShelf.CreateShelf.Content = WinOfflineReader.Properties.Resources.Create;
                    addShelf.shelfName.Focus();
                    addShelf.ShowDialog();
                }
                else
                {
                    // For an existing shelf the book is added directly, then the panel is redrawn
                    // with the current book view so the change shows.
                    BookShelfViewModel.Instance.addBooks(dams_id, user_id, site_id, item);
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
            }
        }

        private void BookItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        /// <summary>
        /// Loads the stored last-read position: index 0 is the page and index 1 the chapter. It
        /// then opens the book with the LastPage event.
        /// </summary>
        private void lastPageRead_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
            string dams_id = this.DataContext.GetType().GetProperty("dams_id").GetValue(this.DataContext, null).ToString();
            string site_id = this.DataContext.GetType().GetProperty("site_id").GetValue(this.DataContext, null).ToString();
            string user_id = this.DataContext.GetType().GetProperty("user_id").GetValue(this.DataContext, null).ToString();
            BooksDetailsCommand CmdBooksDetails = new BooksDetailsCommand();
            List<int> lastRead = CmdBooksDetails.getLastRead(site_id, dams_id, user_id);
            OfflineModel.Instance.gotoPage = lastRead[0];
            OfflineModel.Instance.gotoChapter = lastRead[1];
            // The flag surrounds a synchronous call, so it is already back to false by the time
            // any other click arrives.
            clickFromContextMenu = true;
            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// The cover, table-of-contents and beginning items differ only in the ContextMenuEvent
        /// they set. The click handler maps each of them to a goto page.
        /// </summary>
        private void cover_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.CoverPage.Value;
            clickFromContextMenu = true;
            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        private void toc_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.ContentPage.Value;
            clickFromContextMenu = true;
            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        private void beginning_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.Begenning.Value;
            clickFromContextMenu = true;
            downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// Opens a modal location dialog. Navigation happens only if the dialog raises
        /// goToLocationEvent, which leads to GotoLocationChange.
        /// </summary>
        private void pageoflocation_Click(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.GoToPage.Value;
            gotoLocationView goToLocation = new gotoLocationView();
            goToLocation.goToLocationEvent += GotoLocationChange;
            goToLocation.ShowDialog();
        }

        /// <summary>
        /// A gotoPage of 0 means no location was chosen, so the book isn't opened.
        /// </summary>
        void GotoLocationChange()
        {
            clickFromContextMenu = true;
            if (OfflineModel.Instance.gotoPage != 0)
                downloadImg_MouseLeftButtonDown(null, null);
            clickFromContextMenu = false;
        }

        /// <summary>
        /// Central action for the row. It validates the clock and the subscription, then branches
        /// on download_status: READY_TO_DOWNLOAD or RETRY starts a download, DOWNLOADING pauses,
        /// PAUSE resumes, and DOWNLOAD_COMPLETE opens the reader.
        /// </summary>
        private void download_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            Console.WriteLine("List Item Download Clicked");
            // Runs on every click, before the status is checked, so PDFNet is terminated even when
            // the click only pauses or resumes a download.
            pdftron.PDFNet.Terminate();
            OfflineModel.Instance.listItemClicked = true;
            // Year 1, January 1, used as a zero point: adding a subscription's duration to it
            // turns the span into a count of whole years.
            DateTime initialTime = new DateTime(1, 1, 1);

            BSBookModel Book = this.DataContext as BSBookModel;
            // Copies the title shown in the row back onto the model before the model is handed on.
            Book.title = bookTitle.Text;

            DateCheckOffline.Instance.updateLocalTime(DateConversion.Instance.convertDateGMT(null));
            long Subscription_Startdate = Convert.ToInt64(Book.subscription_start_date);
            long Subscripton_Enddate = Convert.ToInt64(this.DataContext.GetType().GetProperty("expiry_date").GetValue(this.DataContext, null));
            // Both the expiry check and the clock window are measured against the current GMT
            // value from DateConversion. The expiry check adds 100, and the clock window spans
            // 10000 either way.
            long localTime = DateConversion.Instance.convertDateGMT(null) + 100;
            long localTimePlus = DateConversion.Instance.convertDateGMT(null) + 10000;
            long localTimeMinus = DateConversion.Instance.convertDateGMT(null) - 10000;
            long serverTime = OfflineModel.Instance.clockRecentTime;

            // Whole years of subscription. For example, start and end 80 years apart give Year 81
            // minus 1 = 80, which is over 70, so the clock check below is skipped for such long
            // subscriptions.
            int subscriptionCount = ((initialTime + (DateConversion.Instance.UnixTimeStampToDateTime(Subscripton_Enddate) - DateConversion.Instance.UnixTimeStampToDateTime(Subscription_Startdate))).Year) - 1;

            string previlt = this.DataContext.GetType().GetProperty("preentitlementfileURL").GetValue(this.DataContext, null).ToString();

            // Failures writing the diagnostic log are swallowed, so logging can never stop the
            // book from opening.
            try
            {
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "List View Item Clicked" });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "-----------------------------------------------" });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "Server Time:" + serverTime });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "Local Time:" + localTime });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "Local Plus Time:" + localTimePlus });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "Local Minus Time:" + localTimeMinus });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "Book Expiry Time:" + Subscripton_Enddate });
                File.AppendAllLines(OfflineModel.Instance.LogFile, new String[] { "-----------------------------------------------" });
            }
            catch (Exception)
            {

            }

            // Books already marked EXPIRED or REMOVED only get the expired toast, whatever their
            // download state.
            if (Book.download_status != BookDownloadStatus.EXPIRED.Value && Book.download_status != BookDownloadStatus.REMOVED.Value)
            {

                // The server time must lie strictly within 10000 units of local time. For example,
                // local 1,000,000 accepts server values from 990,001 to 1,009,999. Outside that
                // window the clock-modified toast is shown.
                if ((serverTime < localTimePlus && serverTime > localTimeMinus) || subscriptionCount >70)
                {
                   
                    // An end date of 0 means no expiry. Otherwise, passing either the server time
                    // or the local time marks the book EXPIRED in the database.
                    if ((Subscripton_Enddate < serverTime || Subscripton_Enddate < localTime) && Subscripton_Enddate != 0)
                    {
                        WinOfflineReader.Managers.DBQueryManager.Instance.bsUpdateExpiryRemoveStatus(BookDownloadStatus.EXPIRED.Value, Book.site_id.ToString(), Book.dams_id.ToString(), Book.user_id.ToString());
                        Toast.Show(WinOfflineReader.Properties.Resources.Book_Expired);
                    }
                    else
                    {
                        // READY_TO_DOWNLOAD and RETRY both start a fresh download, but only once
                        // the internet check passes.
                        if (Book.download_status == BookDownloadStatus.READY_TO_DOWNLOAD.Value || Book.download_status == BookDownloadStatus.RETRY.Value)
                        {
                            if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
                            {
                                Toast.Show(WinOfflineReader.Properties.Resources.Please_Check_InternetConnection);
                                return;
                            }
                            else
                            {
                                dams_id = Convert.ToInt64(Book.dams_id);
                                site_id = Convert.ToInt64(Book.site_id);
                                // Setting downloadStarted here lets this row, and only this row,
                                // react to the shared completion event later.
                                downloadStarted = true;
                                download.Content = BookDownloadStatus.PAUSE.Value;
                                downloadImg.Visibility = System.Windows.Visibility.Hidden;
                                pauseImg.Visibility = System.Windows.Visibility.Visible;
                                ResumeImg.Visibility = System.Windows.Visibility.Hidden;
                                // Check for Epub CP
                                if ((WinOfflineReader.Model.OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.CYLATIX_Reader || WinOfflineReader.Model.OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.TALVOVEX_ValviRen) && this.DataContext.GetType().GetProperty("cp").GetValue(this.DataContext, null).ToString() != "False" && this.DataContext.GetType().GetProperty("applyrule").GetValue(this.DataContext, null).ToString() != "0")
                                {
                                    WinOfflineReader.Commands.GetPreEntitlementCommand preEntitlementCommand = new WinOfflineReader.Commands.GetPreEntitlementCommand();
                                    preEntitlementCommand.damsId = dams_id;
                                    preEntitlementCommand.endPointUrl = Book.entitlementEndPoint;
                                    preEntitlementCommand.institutionId = Book.institution_id;
                                    preEntitlementCommand.bookFormat = Book.fileformat;
                                    preEntitlementCommand.siteCode = Book.siteCode;
                                    preEntitlementCommand.apiKey = Book.apikey;
                                    preEntitlementCommand.userId = Book.user_id;
                                    preEntitlementCommand.CompleteEvent += preEntitlementCommand_CompleteEvent;
                                    preEntitlementCommand.ErrorEvent += preEntitlementCommand_ErrorEvent;

                                    preEntitlementCommand.execute();
                                }
                                else
                                {
                                    // Every other book goes straight into the shared download
                                    // queue, which then raises the progress and completion events
                                    // this row listens to.
                                    DownloadQueueManager.Instance.add(Book);
                                }
                            }
                        }
                        else if (Book.download_status == BookDownloadStatus.DOWNLOADING.Value)
                        {
                            download.Content = BookDownloadStatus.RESUME.Value;
                            pauseImg_MouseLeftButtonDown(null, null);
                            Console.WriteLine("Download Status::::" + Book.download_status);
                        }
                        else if (Book.download_status == BookDownloadStatus.PAUSE.Value)
                        {
                            if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
                            {
                                Toast.Show(WinOfflineReader.Properties.Resources.Please_Check_InternetConnection);
                                return;
                            }
                            else
                            {
                                download.Content = BookDownloadStatus.PAUSE.Value;
                                ResumeImg_MouseLeftButtonDown(null, null);
                            }
                        }
                        else if (Book.download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                        {
                            // Records the book as reading now and refreshes the shelf counts
                            // before the reader opens.
                            WinOfflineReader.Commands.ReadingNowCommand readingNowCmd = new WinOfflineReader.Commands.ReadingNowCommand();
                            try
                            {
                                readingNowCmd.dams_id = Convert.ToInt64(Book.dams_id);
                                readingNowCmd.site_ID = Convert.ToInt64(Book.site_id);
                                readingNowCmd.user_id = Book.user_id.ToString();
                            }
                            catch (Exception)
                            {
                                readingNowCmd.dams_id = dams_id;
                                readingNowCmd.site_ID = site_id;
                            }
                            readingNowCmd.execute();
                            ShelvesView.Instance.bookCountShow();

                            WinOfflineReader.Commands.ReadCountCommand readCountCmd = new WinOfflineReader.Commands.ReadCountCommand();
                            readCountCmd.dams_id = readingNowCmd.dams_id.ToString();
                            readCountCmd.execute();


                            BooksDetailsCommand CmdBooksDetails = new BooksDetailsCommand();
                            string user_id = Book.user_id;
                            // Returns page at index 0 and chapter at index 1. Both are used below,
                            // unless a context-menu event overrides them.
                            List<int> LastRead = CmdBooksDetails.getLastRead(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                            string bookType = Book.fileformat;
                            if (bookType == WinOfflineReader.Enum.BookType.EPUB.Value)
                            {
                                string readerModel = CmdBooksDetails.getEpubReaderMode(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                                string brightnessLevel = CmdBooksDetails.getEpubBrightness(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id);
                                // An empty stored brightness falls back to the default level.
                                // Otherwise the value is fetched again and parsed as a double.
                                if (brightnessLevel != "")
                                    OfflineModel.Instance.Epubbrightnesslevel = Convert.ToDouble(CmdBooksDetails.getEpubBrightness(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id));
                                else
                                    OfflineModel.Instance.Epubbrightnesslevel = BrightnessLevel.DefaultBrigthtness.Value;
                                // Reader mode is SCROLL or SWIPE; any other stored value is
                                // treated as SCROLL and SCROLL is saved, so the next open finds a
                                // valid mode.
                                if (readerModel == ReaderViewType.SCROLL.Value)
                                    OfflineModel.Instance.epubSwipeMode = false;
                                else if (readerModel == ReaderViewType.SWIPE.Value)
                                    OfflineModel.Instance.epubSwipeMode = true;
                                else
                                {
                                    OfflineModel.Instance.epubSwipeMode = false;
                                    CmdBooksDetails.UpdateEpubReaderMode(readingNowCmd.site_ID.ToString(), readingNowCmd.dams_id.ToString(), user_id, WinOfflineReader.Enum.ReaderViewType.SCROLL.Value);
                                }
                                // Loads the saved highlight colour before the EPUB reader opens.
                                WinOfflineReader.ViewModel.SaveHighlightViewModel.Instance.getHighlightColorFromDB(EpubHighlightEvent.EPUB_HIGHLIGHT_COLOR.Value);

                            }
                            else
                            {
                                // Print data is only fetched while the network is available.
                                // Ixbetor eBooks never fetches it, and zalleNor Reader uses the
                                // offline print model instead.
                                if (NetworkMonitor.Instance.netAvailable())
                                {
                                    string siteUrl = this.DataContext.GetType().GetProperty("site_url").GetValue(this.DataContext, null).ToString();
                                    WinOfflineReader.Commands.PrintBooksCommand printCmd = new WinOfflineReader.Commands.PrintBooksCommand();
                                    printCmd.bookId = readingNowCmd.dams_id.ToString();
                                    printCmd.site_url = siteUrl;
                                    printCmd.userId = user_id;
                                    printCmd.CompleteEvent += printCmd_CompleteEvent;
                                    printCmd.ErrorEvent += printCmd_ErrorEvent;
                                    // The print handlers attached above are empty, so the print
                                    // data is not used again in this class.
                                    if (WinOfflineReader.Model.OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.zalleNor_Reader)
                                    {
                                        printCmd.getOfflinePrintmodel(readingNowCmd.dams_id.ToString());
                                    }
                                    else if (WinOfflineReader.Model.OfflineModel.Instance.pub_Name != WinOfflineReader.Properties.Resources.Ixbetor_eBooks &&
                                        WinOfflineReader.Model.OfflineModel.Instance.pub_Name != WinOfflineReader.Properties.Resources.zalleNor_Reader)
                                    {
                                        printCmd.execute();
                                    }
                                }

                            }

                            // The decryption key goes to the reader only when applyrule is not "0"
                            // and the app is not in Scholar mode. Otherwise the key is cleared, so
                            // a key left from a previous book isn't reused.
                            string applyrule = this.DataContext.GetType().GetProperty("applyrule").GetValue(this.DataContext, null).ToString();
                            string cp_decrypt_key = this.DataContext.GetType().GetProperty("decryption_key").GetValue(this.DataContext, null).ToString();
                            if (applyrule != "0" && !OfflineModel.Instance.Scholar)
                            {
                                WinOfflineReader.ViewModel.ReaderViewModel.Instance.cp_encryptKey = cp_decrypt_key;
                            }
                            else
                            {
                                WinOfflineReader.ViewModel.ReaderViewModel.Instance.cp_encryptKey = "";
                            }
                            // A normal click opens at the last-read page and chapter, and defaults
                            // ContextMenuEvent to LastPage when none is set.
                            if (!clickFromContextMenu)
                            {
                                OfflineModel.Instance.gotoPage = LastRead[0];
                                OfflineModel.Instance.gotoChapter = LastRead[1];
                                if(OfflineModel.Instance.ContextMenuEvent == null)
                                OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
                                if (bookType == WinOfflineReader.Enum.BookType.PDF.Value)
                                    OfflineModel.Instance.gotoPage = LastRead[0];
                            }
                            else
                            {
                                // From a context menu, PDFs map CoverPage to page 1 and pass -1
                                // and -2 as they stand for ContentPage and Begenning. GoToPage
                                // keeps the page chosen in the dialog unless it is below 1, in
                                // which case the last-read page is used.
                                if (bookType == WinOfflineReader.Enum.BookType.PDF.Value)
                                {
                                    switch (OfflineModel.Instance.ContextMenuEvent)
                                    {
                                        case "LastPage":
                                            OfflineModel.Instance.gotoPage = LastRead[0];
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
                                            if (OfflineModel.Instance.gotoPage < 1)
                                                OfflineModel.Instance.gotoPage = LastRead[0];
                                            break;
                                    }
                                }
                                else if (bookType == WinOfflineReader.Enum.BookType.EPUB.Value)
                                {
                                    // EPUBs also set the chapter for LastPage and CoverPage. There
                                    // is no GoToPage case, so the page set by the location dialog
                                    // passes through unchanged.
                                    switch (OfflineModel.Instance.ContextMenuEvent)
                                    {
                                        case "LastPage":
                                            OfflineModel.Instance.gotoPage = LastRead[0];
                                            OfflineModel.Instance.gotoChapter = LastRead[1];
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

                            ReaderViewModel.Instance.Book = Book;
                            // Raises the thumbnail view's routed OpenReaderEvent with the book, so
                            // an ancestor that handles it opens the reader the same way from
                            // either view.
                            this.RaiseEvent(new RoutedEventArgs(BSBookThumbItemView.OpenReaderEvent, Book));
                            // Assumes the row's parent is a ListView and records its selected item
                            // as the current list item.
                            OfflineModel.Instance.curr_itemList = (BSBookListItemView)((ListView)this.Parent).SelectedItem;
                            return;
                        }
                    }



                }
                else
                {
                    Toast.Show(WinOfflineReader.Properties.Resources.Clock_Modified);
                }
            }
            else
            {
                Toast.Show(WinOfflineReader.Properties.Resources.Book_Expired);
            }

        }

        void printCmd_ErrorEvent(string msg)
        {

        }

        void printCmd_CompleteEvent(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// For one specific error message the row goes back to the Download state, so the user can
        /// try again. Every error message is shown as a toast.
        /// </summary>
        void preEntitlementCommand_ErrorEvent(string msg)
        {
            if (msg == WinOfflineReader.Properties.Resources.TALVOVEX_ES_2008)
            {
                downloadImg.Visibility = System.Windows.Visibility.Visible;
                pauseImg.Visibility = System.Windows.Visibility.Hidden;
                ResumeImg.Visibility = System.Windows.Visibility.Hidden;
                download.Content = WinOfflineReader.Properties.Resources.Download;
            }
            Toast.Show(msg);


        }

        /// <summary>
        /// Detaches itself from the command that raised the event, then starts a UUIDManager
        /// request. The manager's completion handler is empty, while its errors are shown as
        /// toasts.
        /// </summary>
        void preEntitlementCommand_CompleteEvent(object sender, EventArgs e)
        {
            WinOfflineReader.Commands.GetPreEntitlementCommand PreEntitlementCmd = sender as WinOfflineReader.Commands.GetPreEntitlementCommand;
            PreEntitlementCmd.CompleteEvent -= preEntitlementCommand_CompleteEvent;
            WinOfflineReader.Managers.UUIDManager UUIdManger = new WinOfflineReader.Managers.UUIDManager();
            UUIdManger.CompleteEvent += UUIdManger_CompleteEvent;
            UUIdManger.ErrorEvent += UUIdManger_ErrorEvent;
            UUIdManger.execute();
        }

        void UUIdManger_ErrorEvent(string msg)
        {
            Toast.Show(msg);
        }

        void UUIdManger_CompleteEvent(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// A zero expiry date means no expiry, so the expiry text is hidden for such books.
        /// </summary>
        private void Run_Loaded(object sender, RoutedEventArgs e)
        {
            BSBookModel Book = this.DataContext as BSBookModel;
            if (Book.expiry_date == 0)
            {
                ExpiryDate.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}

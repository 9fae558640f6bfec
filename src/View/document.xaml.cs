/*
 * Hosts the reader's EPUB display in the Viewer panel and turns navigation requests into page
 * loads. AddEpubSP chooses a starting chapter from the OfflineModel.gotoPage markers and the
 * spine, then creates an EpubSPView and wires its events to handlers here, most of which raise
 * this control's own events again. Each navigation method raises loadingCompletedEvent(false),
 * calls the controller and then loadPage. loadPage is gated by pageLoaded, which only
 * epubsp_PageLoaded reopens, so one page load runs at a time. Chapter numbers in OfflineModel
 * (curEPubChapter, gotoChapter) count from 1, while ReaderViewModel.currPageIndex counts from 0.
 * Fixed-layout books go through AddEpubView and the Offline.epubView command calls, and the
 * marking methods draw chapter, bookmark and note markers on ver_chapter_grid.
 */
using Gecko;
using Gecko.Events;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using PieControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for document.xaml
    /// </summary>
    public partial class Document: UserControl
    {
        private string randomFilePath;
        private GeckoWebBrowser tmpBrowser;
        /// <summary>
        /// The reflowable view that AddEpubSP creates and reset sets to null. Most public
        /// operations here dereference it directly, so they need AddEpubSP to have run first.
        /// </summary>
        public EpubSPView epubsp;
        /// <summary>
        /// Created once in the constructor and given this control.
        /// </summary>
        private ReaderController _c;
        public event EPUBLoaded EPUBLoadedEvent;
        /// <summary>
        /// Rebuilt on each vertical_sliderMarking call, which replaces the previous Slider in
        /// ver_chapter_grid.
        /// </summary>
        public Slider ver_slider;
        public event EventHandler OnLoadFinishedEvent;
        public event EventHandler HandleVisibilityEvent;

        private GeckoWebBrowser browser;
        private EpubPageInitCommand epubPageInitComn;

        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Starts true so the first loadPage goes ahead. loadPage sets it to false and
        /// epubsp_PageLoaded sets it back to true. While it is false, loadPage does nothing.
        /// </summary>
        private bool pageLoaded = true;
        /// <summary>
        /// Stays true until the first PageLoaded, and while it is true slider value changes are not
        /// forwarded as SliderChangeEvent.
        /// </summary>
        private Boolean startup = true;
        private List<int> pageList = new List<int>();
        /// <summary>
        /// The chapter the vertical slider pointed at when the mouse entered it, compared again
        /// when the mouse leaves.
        /// </summary>
        private int chapterNo = 0;

        public event horizontalSliderHandler horizontalSliderMarking;
        public event loadingStatusHandler loadingCompletedEvent;
        public event DocumentClickedHandler DocumentClickedEvent;
        public event readerToGalleryHandle readerToGalleryEvent;
        public event LastPageHandler LastPageEvent;
        public event bookmarkStatusHandler bookmarkStatusEvent;
        public event SliderMouseLeave verticalSliderMouseLeave;
        public event SliderChangeEventHandler SliderChangeEvent;
        public event currentPagePosition currentPagePositionEvent;

        public delegate void EPUBLoaded(object sender, RoutedEventArgs e);
        public delegate void horizontalSliderHandler();
        public delegate void loadingStatusHandler(bool isCompleted);
        public delegate void DocumentClickedHandler(string s);
        public delegate void readerToGalleryHandle(string val);
        public delegate void LastPageHandler();
        public delegate void bookmarkStatusHandler(bool Enabled);
        public delegate void SliderMouseLeave(int ChapterNo);
        public delegate void SliderChangeEventHandler(object sender, EventArgs e);
        public delegate void currentPagePosition(bool toLastPage);



        public Document()
        {
            Console.WriteLine("Document Const...");
            InitializeComponent();
            _c = new ReaderController(this);
        }

        internal void AddEpubView()
        {
            Console.WriteLine("AddEpubSP...");
            // Only fixed-layout books use the shared Offline.epubView, cast to EpubView. For other
            // books this method adds nothing.
            if (EPUBModel.Instance.isFixLayout)
            {
                int count = Viewer.Children.Count;
                EpubView epubView = (EpubView)Offline.epubView;
                Viewer.Children.Add(epubView);
            }
        }

        void epubView_Loaded(object sender, RoutedEventArgs e)
        {
            loadingCompletedEvent(false);
        }

        internal void AddEpubSP()
        {
            Console.WriteLine("AddEpubSP...");

            // A gotoPage of -1 asks to open at the spine item whose ID is "toc" (trimmed, any
            // case), as a 1-based chapter. If the TOC is the third spine entry, count is 2 and
            // gotoChapter becomes 3. gotoPage is set to 0 whenever a match is found.
            if (OfflineModel.Instance.gotoPage == -1)
            {
                Dictionary<int, WinOfflineReader.Epub.OPFItem> spine= EPUBModel.Instance.Spine;
                int count = 0;
                foreach (var item in EPUBModel.Instance.Spine)
                {
                    if (item.Value.ID.Trim().ToLower() == "toc")
                    {
                        OfflineModel.Instance.gotoPage = 0;
                        OfflineModel.Instance.gotoChapter = count + 1;

                        break;
                    }
                    count++;
                }
                // gotoPage still being -1 means no TOC entry matched, so reading starts at chapter
                // 1.
                if (OfflineModel.Instance.gotoPage == -1)
                {
                    OfflineModel.Instance.gotoPage = 0;
                    OfflineModel.Instance.gotoChapter = 1;
                }

            }
            else if (OfflineModel.Instance.gotoPage == -2)
            {
                // A gotoPage of -2 asks for the chapter just after the TOC. If the TOC is the
                // third entry (count 2), gotoChapter becomes 4.
                int count = 0;
                foreach (var item in EPUBModel.Instance.Spine)
                {
                    if (item.Value.ID.Trim().ToLower() == "toc")
                    {
                        try
                        {
                            OfflineModel.Instance.gotoPage = 0;
                            OfflineModel.Instance.gotoChapter = count + 2;
                        }
                        catch (Exception e)
                        {
                            OfflineModel.Instance.gotoPage = 0;
                            OfflineModel.Instance.gotoChapter = 1;
                        }

                        break;
                    }
                    count++;
                }
                // No TOC entry matched, so reading falls back to chapter 1.
                if (OfflineModel.Instance.gotoPage == -2)
                {
                    OfflineModel.Instance.gotoPage = 0;
                    OfflineModel.Instance.gotoChapter = 1;
                }


            }

            Console.WriteLine(OfflineModel.Instance.gotoChapter);

            // A new view is created on every call. The handlers below connect its events to this
            // control.
            epubsp = new EpubSPView();
            epubsp.LastPageEvent += new EpubSPView.LastPageHandle(LastPageNotification);
            epubsp.documentClickedEvent += new EpubSPView.documentClickedHandle(epubspDocumentClicked);
            epubsp.enhancedMediaClickedEvent += new EpubSPView.enhancedMediaClickedHandle(epubsp_readerToGalleryEvent);
            epubsp.PageLoaded += new EpubSPView.PageLoadedHandler(epubsp_PageLoaded);
            epubsp.prevChapterEvent += new EpubSPView.prevChapterHandle(prevChapterLoad);
            epubsp.nextChapterEvent += new EpubSPView.nextChapterHandle(nextChapterLoad);
            epubsp.Loaded += new System.Windows.RoutedEventHandler(epubsp_Loaded);
            epubsp.documentLoadedEvent += new EpubSPView.documentLoadedHandler(pageCalculation);
            epubsp.HandleVisibilityEvent += new EventHandler(OnHandleVisibility);
            epubsp.loadingCompletedEvent += new EpubSPView.loadingStatusHandler(OnLoadingCompletedEvent);

            // Once either marker branch above has run, gotoChapter is at least 1. The 1-based
            // chapter becomes curEPubChapter and is also turned into the 0-based currPageIndex, so
            // chapter 3 gives index 2. The first path returned for that chapter supplies the
            // folder and extension the view resolves content against.
            if(OfflineModel.Instance.gotoChapter > 0)
            {
                OfflineModel.Instance.curEPubChapter = OfflineModel.Instance.gotoChapter;
                ReaderViewModel.Instance.currPageIndex = OfflineModel.Instance.gotoChapter - 1;
                String[] param = ReaderViewModel.Instance.getPageContentByIndex(OfflineModel.Instance.gotoChapter - 1);
                epubsp.rootDirPath = System.IO.Path.GetDirectoryName(param[0]);
                epubsp.Extension = System.IO.Path.GetExtension(param[0]);
                
            }
            else
            {
                OfflineModel.Instance.curEPubChapter = 1;
                epubsp.rootDirPath = System.IO.Path.GetDirectoryName(_c.getPageContentByIndex()[0]);
                epubsp.Extension = System.IO.Path.GetExtension(_c.getPageContentByIndex()[0]);
                
            }
            // Adding the view to the visual tree raises its Loaded event, which runs epubsp_Loaded
            // and loads the first page.
            Viewer.Children.Add(epubsp);
        }

        void OnHandleVisibility(object sender, EventArgs e)
        {
            if (HandleVisibilityEvent != null)
            {
                HandleVisibilityEvent(sender, e);
            }
        }

        void epubsp_readerToGalleryEvent(string val)
        {
            if (readerToGalleryEvent != null)
            {
                readerToGalleryEvent(val);
            }
        }

        private void LastPageNotification()
        {
            if (LastPageEvent != null)
                LastPageEvent();
        }

        private void epubspDocumentClicked(string s)
        {
            if (DocumentClickedEvent != null)
                DocumentClickedEvent(s);
        }

        private void pageCalculation()
        {
            if (horizontalSliderMarking != null)
                horizontalSliderMarking();
        }


        private void tmpBrowser_DocumentCompleted(object sender, GeckoDocumentCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Draws a red 5x5 marker beside the chapter strip for each bookmark, using the same
        /// spacing as chapterMarking.
        /// </summary>
        public void bookmarkMarking()
        {
            // The strip is split into totalChapter() - 2 slots. Dividing by 1 when that is zero
            // avoids division by zero. ActualHeight is rounded to a whole number and then divided
            // as an integer. For example, 500 and 12 chapters give total 10 and height 50.
            int total = ReaderViewModel.Instance.totalChapter() - 2;
            long height = Convert.ToInt64(ver_sliderLine.ActualHeight) / (total == 0 ? 1 : total);
            for (int i = 0; i < BookmarkViewModel.Instance.BookmarkArrColl.Count; i++)
            {
                // Reset for every bookmark. The first slot sits at 2*height + 12 (112 in the
                // example above), and each later chapter j moves down by height - 2 (48), giving
                // 160 for j = 3.
                double markerTop = (height * 2) + 12;
                for (int j = 2; j < total + 3; j++)
                {
                    // Chapter 1 matches on the first pass. Chapters from 2 to total + 2 match
                    // their own slot. Any other chapter number gets no marker.
                    if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == 1 || BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == j)
                    {
                        System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 5;
                        rect.Height = 5;
                        rect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        rect.Fill = System.Windows.Media.Brushes.Red;
                        double mar = markerTop;
                        // Chapter 1 markers go above the first slot at half its offset plus 6,
                        // which is 62 in the example.
                        if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == 1)
                            mar = (markerTop / 2) + 6;
                        rect.Margin = new System.Windows.Thickness(0, mar + 2, 0, 0);
                        ver_chapter_grid.Children.Add(rect);
                        break;
                    }
                    markerTop = (markerTop + height) - 2;
                }
            }

        }

        public void noteMarking()
        {
            // Same slot arithmetic as bookmarkMarking, but only saved highlights of type "N" get a
            // marker. Markers are yellow and 20 units from the left.
            int total = ReaderViewModel.Instance.totalChapter() - 2;
            long height = Convert.ToInt64(ver_sliderLine.ActualHeight) / (total == 0 ? 1 : total);
            for (int i = 0; i < SaveHighlightViewModel.Instance.SavehighlightArrColl.Count; i++)
            {
                double markerTop = (height * 2) + 12;
                for (int j = 2; j < total + 3; j++)
                {
                    // Unlike bookmarks, a chapter 1 note is drawn at the first slot rather than
                    // above it.
                    if (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].type == "N" && (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number == 1 || SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number == j))
                    {
                        System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle();
                        rect.Width = 5;
                        rect.Height = 5;
                        rect.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        rect.Fill = System.Windows.Media.Brushes.Yellow;
                        double mar = markerTop;
                        rect.Margin = new System.Windows.Thickness(20, mar + 2, 0, 0);
                        ver_chapter_grid.Children.Add(rect);
                        break;
                    }
                    markerTop = (markerTop + height) - 2;
                }
            }

        }


        /// <summary>
        /// The view's next-chapter request goes through NextPage, so in swipe mode the view is
        /// asked about the page step first.
        /// </summary>
        private void nextChapterLoad()
        {
            NextPage();
        }

        private void prevChapterLoad()
        {
            PreviousPage();
        }

        /// <summary>
        /// Runs when the view reports a finished page. It reopens the loadPage gate and clears
        /// startup before notifying listeners.
        /// </summary>
        void epubsp_PageLoaded()
        {
            pageLoaded = true;

            // Passing the font that is already stored reapplies it in the view without storing it
            // again or recalculating pages.
            fontChange(ReaderViewModel.Instance.font);

            startup = false;
            // The vertical chapter strip shows only when swipe mode is off.
            if(OfflineModel.Instance.epubSwipeMode)
            {
                ver_chapter_grid.Visibility = Visibility.Collapsed;
            }
            else
                ver_chapter_grid.Visibility = Visibility.Visible;

            if (OnLoadFinishedEvent != null)
            {
                OnLoadFinishedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Detaches only the PageLoaded and Loaded handlers before dropping the view reference.
        /// </summary>
        internal void reset()
        {
            if (epubsp != null)
            {
                epubsp.PageLoaded -= new EpubSPView.PageLoadedHandler(epubsp_PageLoaded);
                epubsp.Loaded -= new RoutedEventHandler(epubsp_Loaded);
                epubsp = null;
            }
        }

        void epubsp_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so this body runs only for the view's first Loaded event.
            epubsp.Loaded -= new RoutedEventHandler(epubsp_Loaded);
            Console.WriteLine("epubsp_Loaded");
            if (EPUBLoadedEvent != null)
            {
                EPUBLoadedEvent(sender, e);
            }
            // A single path for the current page leads to a load through loadPage. Two paths, or
            // any other count, leave the page unloaded here.
            if (_c.getPageContentByIndex().Length == 1)
            {
                if (loadingCompletedEvent != null)
                    loadingCompletedEvent(false);

                loadPage();
                
            }
            else if (_c.getPageContentByIndex().Length == 2)
            {

            }
            // The zalleNor publisher records one BOOKREAD event. This block is outside the try
            // below, so an exception thrown here propagates to the caller.
            if (OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.zalleNor_Reader)
            {
                string UserName;

                UserName = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;
                ZallenorInsightModel zallenor = new ZallenorInsightModel();
                zallenor.damsId = ReaderViewModel.Instance.Book.dams_id;
                zallenor.userId = UserName;
                zallenor.siteId = ReaderViewModel.Instance.Book.site_id;
                zallenor.fileFormat = ReaderViewModel.Instance.Book.fileformat;
                zallenor.event_type = ZallenorInsightsType.BOOKREAD.Value;
                zallenor.eventTime = DateConversion.Instance.Millis;

                BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                string isbn = book.ISBN10.ToString();
                // An ISBN10 that renders as "0" or as an empty string is replaced by ISBN13.
                if (isbn == "0" || string.IsNullOrEmpty(isbn))
                    isbn = book.ISBN13.ToString();
                zallenor.isbn = isbn;
                zallenor.fileSize = book.filesize;
                zallenor.tenantId = book.insightTenantId;
                zallenor.insight_SiteId = book.insightsSiteId;

                ZallenorInsightCommand zallenorInsightCmd = new ZallenorInsightCommand();
                zallenorInsightCmd.DataModel = zallenor;
                // Both handlers have empty bodies, so this control does not act on the outcome of
                // the insight command.
                zallenorInsightCmd.CompleteEvent += new WinOfflineReader.Commands.AbstractCommand.Complete(zallenorInsightCmd_CompleteEvent);
                zallenorInsightCmd.ErrorEvent += new WinOfflineReader.Commands.AbstractCommand.Error(zallenorInsightCmd_ErrorEvent);
                zallenorInsightCmd.setOfflineInsight(zallenor);



            }
            // Any exception in either block below is written to the console and stops the rest of
            // the block. If the first block fails, the second is skipped.
            try
            {
                // When OfflineModel.Instance.Scholar is set, a BOOKOPEN event with metric
                // ITEMREQUEST is recorded. The page number is the 0-based currPageIndex plus 1,
                // and the user type comes from the first account in the list.
                if (OfflineModel.Instance.Scholar)
                {
                    string UserName;

                    UserName = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;
                    ScholarInsightModel _insight = new ScholarInsightModel();
                    _insight.DamsId = ReaderViewModel.Instance.Book.dams_id;
                    _insight.UserId = ReaderViewModel.Instance.Book.user_id;
                    _insight.SiteId = ReaderViewModel.Instance.Book.site_id;
                    _insight.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                    _insight.Event_type = ScholarInsightType.BOOKOPEN.Value;
                    _insight.EventTime = DateConversion.Instance.Millis;

                    BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                    string isbn = book.ISBN10.ToString();
                    if (isbn == "0" || string.IsNullOrEmpty(isbn))
                        isbn = book.ISBN13.ToString();
                    _insight.Isbn = isbn;
                    _insight.TenantId = OfflineModel.Instance.TenantId;
                    _insight.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                    _insight.PublishDate = book.published_date_str;
                    _insight.InstitutionId = book.institution_id;
                    _insight.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                    _insight.ChapterTitle = ReaderViewModel.Instance.Book.title;
                    _insight.SectitonTitle = ReaderViewModel.Instance.Book.title;
                    _insight.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _insight.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _insight.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                    _insight.SearchKeyword = "";
                    _insight.AppUUID = ReaderViewModel.Instance.encryptKey;
                    _insight.SessionID = OfflineModel.Instance.SessionId;
                    _insight.ChapterCount = "0";
                    ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
                    scholarInsightCmd.DataModel = _insight;
                    scholarInsightCmd.CompleteEvent += new WinOfflineReader.Commands.AbstractCommand.Complete(zallenorInsightCmd_CompleteEvent);
                    scholarInsightCmd.ErrorEvent += new WinOfflineReader.Commands.AbstractCommand.Error(zallenorInsightCmd_ErrorEvent);
                    scholarInsightCmd.SetOfflineInsight(_insight);



                }
                // Records a second event for the same flag, FIRSTPAGECLICK, with the same fields
                // as the BOOKOPEN event above.
                if (OfflineModel.Instance.Scholar)
                {
                    string UserName;

                    UserName = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;
                    ScholarInsightModel _insight1 = new ScholarInsightModel();
                    _insight1.DamsId = ReaderViewModel.Instance.Book.dams_id;
                    _insight1.UserId = ReaderViewModel.Instance.Book.user_id;
                    _insight1.SiteId = ReaderViewModel.Instance.Book.site_id;
                    _insight1.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                    _insight1.Event_type = ScholarInsightType.FIRSTPAGECLICK.Value;
                    _insight1.EventTime = DateConversion.Instance.Millis;

                    BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                    string isbn = book.ISBN10.ToString();
                    if (isbn == "0" || string.IsNullOrEmpty(isbn))
                        isbn = book.ISBN13.ToString();
                    _insight1.Isbn = isbn;
                    _insight1.TenantId = OfflineModel.Instance.TenantId;
                    _insight1.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                    _insight1.PublishDate = book.published_date_str;
                    _insight1.InstitutionId = book.institution_id;
                    _insight1.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                    _insight1.ChapterTitle = ReaderViewModel.Instance.Book.title;
                    _insight1.SectitonTitle = ReaderViewModel.Instance.Book.title;
                    _insight1.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _insight1.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _insight1.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                    _insight1.SearchKeyword = "";
                    _insight1.AppUUID = ReaderViewModel.Instance.encryptKey;
                    _insight1.SessionID = OfflineModel.Instance.SessionId;
                    _insight1.ChapterCount = "0";
                    ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
                    scholarInsightCmd.DataModel = _insight1;
                    scholarInsightCmd.CompleteEvent += new WinOfflineReader.Commands.AbstractCommand.Complete(zallenorInsightCmd_CompleteEvent);
                    scholarInsightCmd.ErrorEvent += new WinOfflineReader.Commands.AbstractCommand.Error(zallenorInsightCmd_ErrorEvent);
                    scholarInsightCmd.SetOfflineInsight(_insight1);



                }
            }
            catch (Exception e3)
            {
                Console.WriteLine("Message  ::--310--::  " + e3.ToString());
            }


        }

        private void zallenorInsightCmd_ErrorEvent(string msg)
        {
            
        }

        private void zallenorInsightCmd_CompleteEvent(object sender, EventArgs e)
        {
            
        }
        internal void loadReaderView()
        {
            _c.loadReaderView();
        }

        /// <summary>
        /// Does nothing while an earlier load is still waiting for PageLoaded. Navigation methods
        /// that call the controller before this can therefore change the controller's position
        /// without starting a load.
        /// </summary>
        internal void loadPage()
        {
            if (pageLoaded)
            {
                pageLoaded = false;
                EpubPageInitCommand epubInitcmd = new EpubPageInitCommand();
                // A pending gotoChapter is used once. It sets curEPubChapter and the 0-based
                // currPageIndex, then goes back to 0 so later loads follow the controller's
                // current position.
                if (OfflineModel.Instance.gotoChapter > 0)
                {
                    String[] param = ReaderViewModel.Instance.getPageContentByIndex(OfflineModel.Instance.gotoChapter-1);
                    epubInitcmd.page = param[0];
                    OfflineModel.Instance.curEPubChapter = OfflineModel.Instance.gotoChapter;
                    ReaderViewModel.Instance.currPageIndex = OfflineModel.Instance.gotoChapter - 1;
                    OfflineModel.Instance.gotoChapter = 0;
                }
                else
                {
                    epubInitcmd.page = _c.getPageContentByIndex()[0];
                }
                // The view always loads by ReaderViewModel.currPageIndex.
                epubsp.loadPage(ReaderViewModel.Instance.currPageIndex);
                try
                {
                    // Tells listeners whether the load came from a previous-page click. Exceptions
                    // thrown by subscribers are caught and ignored, so bookmarkCheck still runs.
                    if (currentPagePositionEvent != null)
                    {
                        currentPagePositionEvent(epubsp.prevClicked);
                    }
                }
                catch (Exception)
                {
                }
                epubsp.bookmarkCheck();
            }
        }

        private void epubPageInitComn_ErrorEvent(string msg)
        {
            
        }

        /// <summary>
        /// Like the other navigation entry points, it tells listeners loading has started, moves
        /// the controller and then asks for a page load.
        /// </summary>
        internal void loadFirstPage()
        {
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);

            _c.gotoFirstPage();
            loadPage();
        }

        internal void loadLastPage()
        {
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);


            _c.gotoLastPage();
            loadPage();
        }

        /// <summary>
        /// The view always receives the font. The font is stored in both models, and pages are
        /// recalculated, only when it differs from the current one.
        /// </summary>
        internal void fontChange(string font)
        {
            epubsp.fontChange(font);
            if(ReaderViewModel.Instance.font != font)
            {
                ReaderViewModel.Instance.font = font;
                OfflineModel.Instance.ePubfont = ReaderViewModel.Instance.font;
                epubsp.PageRecalculation();
            }
        }

        internal void marginChange(ePubMargin margin)
        {
            epubsp.marginChange(margin);
        }

        /// <summary>
        /// Only swipe mode hides the chapter strip here. scrollMode leaves visibility to
        /// epubsp_PageLoaded, which shows the strip when swipe mode is off.
        /// </summary>
        internal void swipeMode()
        {
            epubsp.swipeMode();
            ver_chapter_grid.Visibility = Visibility.Collapsed;
        }
        internal void scrollMode()
        {
            epubsp.scrollMode();
        }
        internal void SetZoom()
        {
            epubsp.SetZoom();
        }

        /// <summary>
        /// The completion flag is ignored. The current font and zoom are applied again after every
        /// completed load.
        /// </summary>
        void OnLoadingCompletedEvent(bool iscompleted)
        {
            fontChange(ReaderViewModel.Instance.font);
            SetZoom();
        }

        internal void gotoPage(int val)
        {
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);

            _c.gotoPage(val);
            loadPage();
        }

        /// <summary>
        /// A target with a fragment is split at '#'. "ch05.xhtml#sec2" loads "ch05.xhtml" and gives
        /// the view "sec2" as the position to scroll to. Only the first two parts are used. fromToc
        /// is set even when there is no fragment.
        /// </summary>
        internal void navigateToEpubPage(string val)
        {

            Console.WriteLine("Val :: " + val);
            epubsp.fromToc = true;
            if ((val.Contains("#")))
            {
                Console.WriteLine("True");
                string[] str = val.Split('#');
                val = str[0];
                Console.WriteLine(str[0] + " // " + str[1]);
                epubsp.currChapterPosition = str[1];


            }
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);

            _c.navigateToPage(val);
            loadPage();
        }

        internal void print()
        {
            epubsp.print();
        }

        private void pageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Slider moves made before the first page has loaded are not passed on.
            if (!startup)
            {
                if (SliderChangeEvent != null)
                    SliderChangeEvent(sender, e);
            }

        }

        private void Line_Loaded(object sender, RoutedEventArgs e)
        {

        }



        /// <summary>
        /// Removes any Slider from the chapter strip before vertical_sliderMarking adds a new one.
        /// </summary>
        private void vertical_sliderCear()
        {
            for (int i = 0; i < ver_chapter_grid.Children.Count; i++)
            {
                UIElement ui = ver_chapter_grid.Children[i];
                if (ui.GetType() == typeof(Slider))
                {
                    ver_chapter_grid.Children.Remove(ui);
                }
            }
        }

        public void ModeChange(ResourceDictionary res)
        {
            // Replaces every merged dictionary on this control with the given one before passing
            // it on to the view.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(res);

            epubsp.ModeChange(res);
        }

        private void vertical_sliderMarking()
        {
            vertical_sliderCear();
            // Loads the toolbar styles from this assembly's component resources by using
            // OfflineModel.AssemblyName.
            ResourceDictionary resdic = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarStyle.xaml", UriKind.RelativeOrAbsolute));
            ver_slider = new Slider();
            ver_slider.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            ver_slider.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            ver_slider.Width = 6;
            ver_slider.Style = (Style)resdic["Vertical_Slider"];
            ver_slider.Orientation = Orientation.Vertical;
            ver_slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(pageSlider_ValueChanged);
            ver_slider.MouseEnter += new System.Windows.Input.MouseEventHandler(verSlider_MouseEnter);
            ver_slider.MouseLeave += new System.Windows.Input.MouseEventHandler(verSlider_MouseLeave);
            ver_slider.Minimum = 0;
            ver_slider.Margin = new Thickness(10, 0, 0, 0);

            // The range runs from 0 to totalChapter() - 1 and starts at the maximum, the top of a
            // vertical slider, which corresponds to chapter 1.
            ver_slider.Maximum = ReaderViewModel.Instance.totalChapter() - 1;
            ver_slider.Value = ver_slider.Maximum;
            ver_slider.Height = ver_sliderLine.ActualHeight;
            ver_chapter_grid.Children.Add(ver_slider);
        }

        void verSlider_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Slider slider = sender as Slider;
            // The chapter number is Maximum - Value + 1 after truncating both to integers. Maximum
            // 11 and Value 8 give chapter 4. The event fires only when the slider now points at a
            // different chapter from the one captured on mouse enter, and it carries that earlier
            // chapter.
            if (chapterNo != ((int)slider.Maximum - (int)slider.Value) + 1)
            {
                if (verticalSliderMouseLeave != null)
                    verticalSliderMouseLeave(chapterNo);
            }
        }

        void verSlider_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Slider slider = sender as Slider;
            // Stores the chapter under the slider on entry, using the same Maximum - Value + 1
            // mapping.
            chapterNo = ((int)slider.Maximum - (int)slider.Value) + 1;
        }

        private void docCompleted(object sender, GeckoDocumentCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Clears earlier markers and then draws one splitter image for each of the totalChapter()
        /// - 2 middle chapters. It starts at 2*height + 12 and moves down by height - 2, matching
        /// bookmarkMarking. A total of zero or less draws nothing.
        /// </summary>
        private void chapterMarking()
        {
            clearNotifications();
            int total = ReaderViewModel.Instance.totalChapter() - 2;
            long height = Convert.ToInt64(ver_sliderLine.ActualHeight) / (total == 0 ? 1 : total);


            double markerTop = (height * 2) + 12;
            
            for (int i = 0; i < total; i++)
            {
                Border border = new Border();
                border.Width = 6;
                border.Height = 10;
                border.Background = System.Windows.Media.Brushes.Transparent;
                border.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                border.BorderThickness = new System.Windows.Thickness(0);
                border.BorderBrush = System.Windows.Media.Brushes.Transparent;

                #region Image Marking
                Image img = new Image();

                // The image is loaded from the application's resources by a pack URI.
                img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgPageSplitterUp.jpg", UriKind.RelativeOrAbsolute));
                img.Width = 6;
                img.Height = 10;
                img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                img.Stretch = System.Windows.Media.Stretch.UniformToFill;

                #endregion
                border.Child = img;
                double mar = markerTop;

                border.Margin = new System.Windows.Thickness(10, mar, 0, 0);
                ver_chapter_grid.Children.Add(border);
                markerTop = (markerTop + height) - 2;
            }
        }

        /// <summary>
        /// A child count of exactly 3 is taken to mean only the fixed children remain. Otherwise
        /// every child that is not a Button, Line or DockPanel is removed.
        /// </summary>
        public void clearNotifications()
        {
            if (ver_chapter_grid.Children.Count != 3)
            {
                // Removing by index inside the forward loop shifts the next child into the slot
                // just checked, so that child is passed over until a later pass. The outer loop
                // repeats the pass three times.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < ver_chapter_grid.Children.Count; j++)
                    {
                        UIElement ui = ver_chapter_grid.Children[j];
                        if (ui.GetType() != typeof(Button) && ui.GetType() != typeof(System.Windows.Shapes.Line) && ui.GetType() != typeof(System.Windows.Controls.DockPanel))
                        {
                            ver_chapter_grid.Children.Remove(ui);
                        }
                    }
                }
            }

        }

        public void NextChapter()
        {
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);

            _c.updateIndexPlus();
            loadPage();

        }

        /// <summary>
        /// Jumps to the page the slider chose, which is held in EPubPageOffset.
        /// </summary>
        public void SliderPage(Boolean chapterLoadReq)
        {
            OfflineModel.Instance.sliderNavigation = true;
            OfflineModel.Instance.gotoPage = OfflineModel.Instance.EPubPageOffset;
            OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.gotoPage;
            // When a chapter load is needed, the current chapter is reloaded through gotoPage.
            // Otherwise the last-read position is saved and the view moves within the loaded
            // chapter to one less than the offset, so offset 5 asks for page 4.
            if (chapterLoadReq)
                gotoPage(OfflineModel.Instance.curEPubChapter);
            else
            {
                BooksDetailsCommand cmd = new BooksDetailsCommand();
                cmd.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);
                epubsp.gotoPage(OfflineModel.Instance.gotoPage-1);
                if (currentPagePositionEvent != null)
                {
                    currentPagePositionEvent(false);
                }
            }


        }



        /// <summary>
        /// In scroll mode every step loads the next chapter from its first page. In swipe mode the
        /// view is asked first.
        /// </summary>
        public void NextPage()
        {
            if (OfflineModel.Instance.epubSwipeMode)
            {
                // A true result means the view has run past the chapter's end. The next chapter is
                // then loaded with the page offset reset to 1.
                if (epubsp.nextPage())
                {
                    if (loadingCompletedEvent != null)
                        loadingCompletedEvent(false);


                    _c.updateIndexPlus();
                    OfflineModel.Instance.EPubPageOffset = 1;
                    loadPage();
                }
                else
                {
                    try
                    {
                        // epubPageList holds each chapter's page count, indexed by chapter - 1. In
                        // a 10-page chapter, offset 4 becomes 5, offset 12 is clamped to 10, and
                        // offset 10 stays at 10. If the lookup throws, for example because the
                        // list is shorter, the offset is simply increased by 1.
                        if (OfflineModel.Instance.EPubPageOffset < OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1])
                        {
                            OfflineModel.Instance.EPubPageOffset += 1;
                        }
                        else if (OfflineModel.Instance.EPubPageOffset > OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1])
                            OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1];

                    }
                    catch(Exception)
                    {
                        OfflineModel.Instance.EPubPageOffset += 1;
                    }

                    BooksDetailsCommand cmd = new BooksDetailsCommand();
                    // Saves the new page and chapter as the last-read position.
                    cmd.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);

                    
                    // Listeners hear about the page change only when the view does not need to
                    // recalculate pages.
                    if (!epubsp.isNeedPageCalculation)
                    {
                        if (currentPagePositionEvent != null)
                        {
                            currentPagePositionEvent(false);
                        }
                    }
                }
            }
            else
            {
                if (loadingCompletedEvent != null)
                    loadingCompletedEvent(false);

                OfflineModel.Instance.EPubPageOffset = 1;

                _c.updateIndexPlus();
                loadPage();
            }
        }

        public void PreviousChapter()
        {
            if (loadingCompletedEvent != null)
                loadingCompletedEvent(false);

            _c.updateIndexMinus();
            loadPage();
        }

        /// <summary>
        /// Mirrors NextPage. In swipe mode a true result from the view loads the previous chapter,
        /// otherwise the page offset drops by one but never below 1. In scroll mode the previous
        /// chapter is always loaded.
        /// </summary>
        public void PreviousPage()
        {
            if (OfflineModel.Instance.epubSwipeMode)
            {
                if (epubsp.prevPage())
                {
                    if (loadingCompletedEvent != null)
                        loadingCompletedEvent(false);


                    _c.updateIndexMinus();
                    OfflineModel.Instance.EPubPageOffset = 1;
                    loadPage();
                }
                else
                {
                    if (OfflineModel.Instance.EPubPageOffset > 1)
                        OfflineModel.Instance.EPubPageOffset--;
                    else 
                    OfflineModel.Instance.EPubPageOffset = 1;
                    BooksDetailsCommand cmd = new BooksDetailsCommand();
                    cmd.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);
                    if (!epubsp.isNeedPageCalculation)
                    {
                        if (currentPagePositionEvent != null)
                        {
                            currentPagePositionEvent(false);
                        }
                    }

                }
            }
            else
            {
                if (loadingCompletedEvent != null)
                    loadingCompletedEvent(false);

                OfflineModel.Instance.EPubPageOffset = 1;
                _c.updateIndexMinus();
                loadPage();
            }
        }

        internal void clearSearchHighlight()
        {
            epubsp.clearSearchHighlight();
        }

        /// <summary>
        /// Each fixed-layout call here sends a command name and an argument string to the shared
        /// Offline.epubView, with an empty string where no argument is needed.
        /// </summary>
        internal void playAudio()
        {
            Offline.epubView.Control("playAudio", "");
        }

        internal void pauseAudio()
        {
            Offline.epubView.Control("pauseAudio", "");
        }

        internal void stopAudio()
        {
            Offline.epubView.Control("stopAudio", "");
        }

        /// <summary>
        /// The zoom value is passed on unchanged as the argument of the ZoomValue command.
        /// </summary>
        internal void ZoomValue(string val)
        {


            Offline.epubView.zoomControl("ZoomValue", val);
        }

        internal void zoomOut()
        {
            Offline.epubView.zoomControl("zoomOut", "");

        }

        internal void zoomIn()
        {
            Offline.epubView.zoomControl("zoomIn", "");
        }

        internal void epubViewGotopage(string idref)
        {

            Offline.epubView.Control("gotoPage", idref);
        }

        internal void volumeChange(string volume)
        {
            Offline.epubView.Control("volumeChange", volume);
        }

        internal void fixLauoutNextPage()
        {
            Offline.epubView.Control("nextPage", "");
        }

        internal void fixLauoutPreviousPage()
        {
            Offline.epubView.Control("previousPage", "");
        }

        internal void epubViewTOCNavigation(string str)
        {
            Offline.epubView.Control("tocNavigation", str);
        }
    }
}

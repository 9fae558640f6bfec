/*
 * Shows one EPUB chapter in an embedded Gecko browser, either as horizontally paged CSS columns in
 * swipe mode or as one vertically scrolled page. loadPage writes the chapter's images and loads
 * its HTML; browser_DocumentCompleted injects scripts and starts a 100 ms timer whose tick lays
 * out the page, counts pages, restores the position and draws stored highlights and notes.
 * nextPage, prevPage and gotoPage keep scrollValue, the one-based page number, in step with the
 * scroll offset. DOM handlers drive a WPF selection popup and in-page note editors, whose controls
 * ClarifyHtmlIds dispatches by element id. State is shared through singletons such as
 * OfflineModel.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;
using WinOfflineReader.Epub;

using Gecko;
using Gecko.DOM;
using Gecko.Events;


using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EpubSPView.xaml
    /// </summary>
    public partial class EpubSPView : UserControl
    {

        #region vars

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool PrintWindow(IntPtr hwnd, IntPtr hDC, uint nFlags);

        /// <summary>
        /// DeleteObject releases the GDI bitmap handle that Bitmap.GetHbitmap creates. GetScreen
        /// and CaptureScreen call it right after copying the pixels into a WPF BitmapSource,
        /// because disposing the Bitmap does not free that handle.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        private bool startup;
        /// <summary>
        /// ShowAutoContext clears toHighlight whenever it opens the menu in its plain form, and
        /// popUpMenuItem_EditPopupClickedEvent reads it to choose the view-model event for a colour
        /// change. Each resize tick sets isSizeChanged; it stays set while page calculation is
        /// busy, and PageCal_CalcualteCompletedEvent then reloads the chapter once the count
        /// finishes.
        /// </summary>
        private bool toHighlight,
            isSizeChanged = false;
        /// <summary>
        /// The Gecko WinForms control that shows the chapter; host wraps it and loadPage puts host
        /// into gridWeb. Every DOM read, style write and script call in this class goes through its
        /// Document and Window.
        /// </summary>
        public GeckoWebBrowser browser;
        /// <summary>
        /// Element under the pointer at the last mouse-up that ended on a non-empty selection, or
        /// the highlight or note span being edited. The note popups compare its client rectangles
        /// with the selection to settle on the element they belong to.
        /// </summary>
        GeckoHtmlElement currentHtmlElement;
        /// <summary>
        /// Browser width, copied from the reader view's browser when a document completes.
        /// GotoIdLocation, the margin-change restore in the timer tick and both note popups use it
        /// for half-width column arithmetic, so it is 0 until the first load completes.
        /// </summary>
        double browserWidth = 0;
        string imgPath = "";
        int zooValue;
        /// <summary>
        /// popUpMenu is the Grid inside popUp1, and popUpMenuItem is that grid's first child, the
        /// selection menu. Its Note, Highlight, Copy, colour and delete clicks reach the three
        /// handlers wired in the constructor.
        /// </summary>
        Grid popUpMenu;
        PromtAutoHighlight popUpMenuItem, customPopUpview = new PromtAutoHighlight();
        /// <summary>
        /// Selection range saved by ShowAutoContext. Closing popups and clicking into the page
        /// clear the live selection, so the highlight, note and textarea paths add this saved range
        /// back before the Hilite script wraps the chosen text.
        /// </summary>
        GeckoRange range;
        /// <summary>
        /// One-based number of the page on screen. nextPage scrolls to the page whose zero-based
        /// offset equals scrollValue, then increments it: with scrollValue 1 and a 1000 px browser
        /// it scrolls to x 1000 (the second page) and leaves scrollValue at 2. The timer tick
        /// resets it to 1 for each new document.
        /// </summary>
        public int scrollValue = 1;
        /// <summary>
        /// Fractional part of a page kept from a paragraph bookmark in scroll mode. nextPage adds
        /// it to the page offset so the paragraph lands at the top of the view. Swipe mode and
        /// percentage bookmarks set it to 0.
        /// </summary>
        public double scrollFloatValue = 0.0;
        /// <summary>
        /// prevPage sets this when the reader steps back past the first page of a chapter. The
        /// timer tick of the next loaded document sees it, clears it and jumps to that document's
        /// last page.
        /// </summary>
        public bool prevClicked = false;
        /// <summary>
        /// Page count of the loaded chapter: the ceiling of scroll width over browser width in
        /// swipe mode, or of scroll height over browser height in scroll mode. It is recomputed at
        /// each timer tick and after font or zoom changes.
        /// </summary>
        public int pages = 1;
        private bool contextMenuDisplaying = false;
        /// <summary>
        /// When true, the next completed load in swipe mode hides the slider and runs
        /// PageCalculation for the whole book. BrowserReload and marginChange set it; a successful
        /// count clears it.
        /// </summary>
        public bool isNeedPageCalculation = true;
        /// <summary>
        /// Both Apply methods read this together with isDocumentLoaded; while it is true they
        /// neither rename the temporary spans nor redraw.
        /// </summary>
        private bool editHighlight = false;
        /// <summary>
        /// False from the moment loadPage starts a new chapter until browser_DocumentCompleted
        /// runs. While it is false, the Apply methods and deleteEpubHighlight leave the page
        /// untouched.
        /// </summary>
        public bool isDocumentLoaded = false;
        /// <summary>
        /// Element id the next loaded document should bring into view when fromToc is set; the
        /// timer tick clears it after use. fromToc also makes that tick call HistoryChecking, and
        /// is then reset.
        /// </summary>
        public string currChapterPosition = "";
        public bool fromToc = false;
        /// <summary>
        /// Class name, such as "hl_42", of a stored highlight or note to scroll to as soon as
        /// ShowHighlightsAndNotesForCurrentPageHLArray draws it. It is cleared after the jump, or
        /// when the page holds no element with that id.
        /// </summary>
        public string gotoLoacation = "";
        double scrollTop = 0;
        /// <summary>
        /// Set when the left arrow key is passed on through leftKeyClicked. In swipe mode the next
        /// CallBack message consumes it by scrolling the window 57 px to the right.
        /// </summary>
        bool leftArrowClicked = false;
        int startIndex;
        /// <summary>
        /// browser_DomMouseScroll sets this when either note popup is in the page, which makes that
        /// handler cancel the wheel event instead of scrolling.
        /// </summary>
        bool noteEnable;
        string randomFilePath,
            tmpPath;
        /// <summary>
        /// Image URIs for the seven colour buttons img0 to img6 of the note popups, in the order
        /// violet, blue, green, yellow, red, underline and no colour. The Nor set is each button's
        /// unselected image; the Sel set below marks the current choice. All point to files under
        /// the application's Images folder.
        /// </summary>
        Uri urlNorViolet = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor100.png");
        Uri urlNorBlue = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor101.png");
        Uri urlNorGreen = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor102.png");
        Uri urlNorYellow = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor103.png");
        Uri urlNorRed = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor104.png");
        Uri urlNorUnderline = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor105.png");
        Uri urlNorNoColor = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor106.png");
        Uri urlSelViolet = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel100.png");
        Uri urlSelBlue = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel101.png");
        Uri urlSelGreen = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel102.png");
        Uri urlSelYellow = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel103.png");
        Uri urlSelRed = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel104.png");
        Uri urlSelUnderline = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel105.png");
        Uri urlSelNocolor = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightSel106.png");
        Uri urlSelNoteIco = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor108.png");
        /// <summary>
        /// urlSelDelete is the image of the img9 delete button, which only the edit note popup
        /// contains.
        /// </summary>
        Uri urlSelDelete = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgHighlightNor109.png");
        EpubNoteWindow notePopupWindow;
        /// <summary>
        /// Reference to SaveHighlightViewModel.Instance.CurrentPageHLArray taken while drawing
        /// highlights. It is the same collection, so entries whose empty colour is changed to
        /// "transparent" are changed in the view model too.
        /// </summary>
        ObservableCollection<EpubHighlightModel> highlightArrCol;
        /// <summary>
        /// Directory of the chapter's first image, as CopyImages last resolved it; CopyImages
        /// creates it when missing.
        /// </summary>
        string imageDirectory = string.Empty;
        int endIndex = 0;
        /// <summary>
        /// Static flag that each constructor sets to whether the reader is in scroll mode at
        /// creation. While it is true, loadPage and the timer tick both raise documentLoadedEvent.
        /// </summary>
        static bool isFirstinScrollMode = false;
        /// <summary>
        /// Base directory passed to LoadHtml with each chapter so that relative references in the
        /// chapter resolve. loadPage also copies it into EPUBModel.Instance.rootDirectory, which
        /// ModeChange uses when it loads the chapter again.
        /// </summary>
        public string rootDirPath { get; set; }
        public string Extension { get; set; }

        /// <summary>
        /// One-shot 100 ms timer. browser_DocumentCompleted starts it; its tick stops it first,
        /// then does the layout, page count and position restore for the new document.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Debounce for window resizes in swipe mode: each size change restarts the 1.5 s interval,
        /// so only the last change of a drag reaches _resizeTimer_Tick.
        /// </summary>
        DispatcherTimer _resizeTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, 1500), IsEnabled = false };

        /// <summary>
        /// WindowsFormsHost that lets the WinForms Gecko control sit in the WPF grid gridWeb;
        /// loadPage adds it to the grid on first use.
        /// </summary>
        private WindowsFormsHost host;
        /// <summary>
        /// Screen coordinates ShowAutoContext chose for the WPF popup. The Highlight click reopens
        /// the popup from them, shifted 50 px left.
        /// </summary>
        double popupX = 0, popupY = 0;
        /// <summary>
        /// Margin shares its name with the inherited FrameworkElement.Margin but has type
        /// ePubMargin, so inside this class Margin means this property. Its Value is added in
        /// pixels when note icons and jump targets are placed in swipe mode.
        /// </summary>
        ePubMargin margin = ePubMargin.Narrow;
        public ePubMargin Margin
        {
            get { return margin; }
            set { margin = value; }
        }
        /// <summary>
        /// myNotElement is the note popup built last, and distAB and yB are the left and top
        /// ShowNotePopup gave it. OnBookPanelVisibleChanged rewrites its style from these values
        /// when the book panel is shown or hidden.
        /// </summary>
        GeckoElement myNotElement;
        double distAB = 0, yB = 0;
        /// <summary>
        /// Style element that each timer tick creates, fills with the zoom rules (plus the column
        /// rules in swipe mode) and appends to head.
        /// </summary>
        GeckoElement commonStyle;
        /// <summary>
        /// Index into EPUBModel.Instance.DictChapters of the loaded chapter. loadPage sets it;
        /// reloads, mode switches and page cache writes use it.
        /// </summary>
        public int chapter = 0;
        /// <summary>
        /// Reading position saved before a reload, as a percentage of the body's width (swipe) or
        /// height (scroll). When MarginChanged is set, the timer tick turns it back into a page or
        /// scroll offset.
        /// </summary>
        double epubPagePercentage = 0;
        public double EpubPagePercentage
        {
            get { return epubPagePercentage; }
            set { epubPagePercentage = value; }
        }
     

        /// <summary>
        /// Completed page counts, each tagged with the window size, browser size, font, margin and
        /// zoom index it was computed for. PageCalculation reuses the last entry whose tags all
        /// match the current layout instead of counting again.
        /// </summary>
        ObservableCollection<PageCalculateEventArgs> readyPages;
        public ObservableCollection<PageCalculateEventArgs> ReadyPages
        {
            get { return readyPages; }
            set { readyPages = value; }
        }

        /// <summary>
        /// The page counter, created on the first PageCalculation call and reused by later calls.
        /// </summary>
        public PageInfo pageCal;

        List<GeckoNode> ListOfGeckoNode = new List<GeckoNode>();

        /// <summary>
        /// isShownSaveNote and isShownUpdateNote record which note popup is open. ShowAutoContext
        /// shows no menu while either is set, and RemoveAllRageInPage clears both. ShowNotePopup
        /// resets isTxtEdited, and the first click into its textarea sets it.
        /// </summary>
        bool isShownUpdateNote = false, isShownSaveNote = false, isTxtEdited = false;
        GeckoHtmlElement CopyOfColorStack;
        /// <summary>
        /// Set before a reload that should keep the reading position. The next timer tick restores
        /// the position from EpubPagePercentage and clears the flag.
        /// </summary>
        public bool MarginChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Head element of the current document, read again at each timer tick before the style
        /// element is appended to it.
        /// </summary>
        GeckoHtmlElement head;
        #endregion

        #region Events

        /// <summary>
        /// Raised with the id of a clicked div whose class contains "ipc" or "IPC". Such click
        /// handlers are attached only when EPUBModel.Instance.tocType is "adv".
        /// </summary>
        public delegate void enhancedMediaClickedHandle(string val);

        public event enhancedMediaClickedHandle enhancedMediaClickedEvent;

        /// <summary>
        /// Raised at the start of every DOM click, before any link handling.
        /// </summary>
        public event EventHandler HandleVisibilityEvent;

        #region Go to Next chapter

        public delegate void nextChapterHandle();

        public event nextChapterHandle nextChapterEvent;

        #endregion

        #region Right key pressed callback

        /// <summary>
        /// Raised when the right arrow key (DOM key code 39) is pressed inside the browser.
        /// </summary>
        public delegate void rightKeyClickedHandler();

        public event rightKeyClickedHandler rightKeyClicked;

        #endregion

        #region Left key pressed callback

        /// <summary>
        /// Raised when the left arrow key (DOM key code 37) is pressed inside the browser;
        /// leftArrowClicked is set first.
        /// </summary>
        public delegate void leftKeyClickedHandler();

        public event leftKeyClickedHandler leftKeyClicked;

        #endregion

        #region Loading status
        /// <summary>
        /// Raised with true at the end of the timer tick, once layout, positioning and the bookmark
        /// check are done.
        /// </summary>
        public delegate void loadingStatusHandler(bool isCompleted);
        public event loadingStatusHandler loadingCompletedEvent;
        #endregion

        #region Slider Visibility
        /// <summary>
        /// Raised with false while a whole-book page count in swipe mode is pending or running, and
        /// with true once the counts are ready or not needed.
        /// </summary>
        public delegate void SliderViewLoading(bool isShow);
        public event SliderViewLoading SliderShowing;
        #endregion

        #region Slider Updation
        /// <summary>
        /// Raised after GotoIdLocation moves the view and after a table-of-contents position is
        /// applied.
        /// </summary>
        public delegate void sliderUpdationHandle();
        public event sliderUpdationHandle sliderUpdationEvent;
        #endregion

        #region documentClick event

        /// <summary>
        /// Raised on each DOM click with the internal file link that was clicked, or with "" when
        /// there is none or the click hit a popup control or a non-HTML target.
        /// </summary>
        public delegate void documentClickedHandle(string s);
        public event documentClickedHandle documentClickedEvent;
        #endregion

        #region Last page event
        /// <summary>
        /// Raised after the timer tick has moved a freshly loaded chapter to its last page because
        /// of a backward move.
        /// </summary>
        public delegate void LastPageHandle();

        public event LastPageHandle LastPageEvent;
        #endregion
        
        #region DocumentLoaded event

        /// <summary>
        /// Raised from several points: loadPage and the timer tick while isFirstinScrollMode is
        /// set, the resize tick in scroll mode, and swipe-mode page caching or a finished page
        /// count.
        /// </summary>
        public delegate void documentLoadedHandler();
        public event documentLoadedHandler documentLoadedEvent;

        #endregion

        //on clicking a bookmark
        #region Bookmark Event
        public delegate void bookmarkHandle(bool bookmark);

        /// <summary>
        /// bookmarkCheck raises this with whether any bookmark of the current chapter lies in the
        /// visible range. It is invoked without a null check, so a handler must be attached before
        /// bookmarkCheck runs.
        /// </summary>
        public event bookmarkHandle bookmarkEvent;
        #endregion

        //Go to Prev chapter
        #region Prev Chapter Event
        public delegate void prevChapterHandle();

        public event prevChapterHandle prevChapterEvent;
        #endregion

        public delegate void PageLoadedHandler();
        /// <summary>
        /// Invoked without a null check in browser_DocumentCompleted, so a handler must be attached
        /// before the first chapter finishes loading.
        /// </summary>
        public event PageLoadedHandler PageLoaded;


        #endregion

        #region EpubView Constructor
        /// <summary>
        /// Builds the Gecko browser and its WindowsFormsHost, wires the browser, popup and
        /// view-model events, prepares the 100 ms layout timer and the resize debounce timer, and
        /// paints the highlight menu background. It reads Application.Current.MainWindow and
        /// OfflineModel.Instance, so both must exist before the control is created. The browser
        /// only enters the visual tree when loadPage adds host to gridWeb.
        /// </summary>
        public EpubSPView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            { }

            #region Initialize Document loaded status

            isDocumentLoaded = false;
            #endregion


            host = new WindowsFormsHost();
            //Reader Window sizechanged
            System.Windows.Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(sizeChanged);

            #region Setting initial Margin type
            // Margin is set to Narrow here and again after the timer set-up; the two assignments
            // have the same effect.
            Margin = ePubMargin.Narrow;

            #endregion

            #region Browser Initialization
            browser = new GeckoWebBrowser();

            // TabStop false takes the browser out of the WinForms tab order.
            browser.TabStop = false; 

            #region Browser events for action
            // This will be called when a document finishes loading in the embedded browser.
            browser.DocumentCompleted += new EventHandler<GeckoDocumentCompletedEventArgs>(browser_DocumentCompleted);
            // context disposes each context menu Gecko prepares, so right-clicking the page shows
            // none.
            browser.ShowContextMenu += new EventHandler<GeckoContextMenuEventArgs>(context);

            // Disposing the browser deletes the chapter image directory that CopyImages wrote.
            browser.Disposed += new EventHandler(browser_Disposed);

            // addListener attaches the DOM mouse and key handlers that drive selection, note
            // popups, wheel scrolling and keyboard paging.
            addListener();
            #endregion

            host.Child = browser;

            #region Margin setting

            gridWeb.Margin = new Thickness(0, 0, 0, 0);

            #endregion
            #endregion

            #region context menu initialization
            // The casts assume popUp1's child is a Grid whose first child is the selection menu.
            popUpMenu = popUp1.Child as Grid;
            popUpMenuItem = popUpMenu.Children[0] as PromtAutoHighlight;
            popUpMenuItem.PopupClickedEvent += new PromtAutoHighlight.ClickedEventHandler(popUpMenuItem_PopupClickedEvent);
            popUpMenuItem.EditPopupClickedEvent += new PromtAutoHighlight.EditClickedEventHandler(popUpMenuItem_EditPopupClickedEvent);
            popUpMenuItem.DeletePopupClickedEvent += new PromtAutoHighlight.DeleteClickedEventHandler(popUpMenuItem_DeletePopupClickedEvent);
            #endregion


            #region Highlight Instance
            // When the view model reports a deleted highlight id, deleteEpubHighlight removes the
            // matching spans from the page.
            SaveHighlightViewModel.Instance.DeletedHighlightIdEvent += new SaveHighlightViewModel.DeletedHighlightIdEventHandler(Instance_DeletedHighlightIdEvent);

            #endregion

            #region Threader Initialization
            // browser_DocumentCompleted starts this timer, and its tick does the layout work for
            // the loaded document.
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            #endregion

            #region Highlight Plugin Initial Rendering

            // The highlight menu background is an embedded image addressed by a pack URI built
            // from OfflineModel.Instance.AssemblyName.
            ImageBrush ib = new ImageBrush();
            System.Windows.Controls.Image im = new System.Windows.Controls.Image();
            im.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightBg.png"));
            ib.ImageSource = im.Source;
            ib.Stretch = Stretch.Fill;
            highlightGrid.Background = ib;
            #endregion
            // isFirstinScrollMode is static, so each new view overwrites it with the mode current
            // at construction.
            isFirstinScrollMode = !OfflineModel.Instance.epubSwipeMode;

            Margin = ePubMargin.Narrow;

            // 'dom.max_script_run_time' limits how long a script may run in the browser.
            GeckoPreferences.User["dom.max_script_run_time"] = 50;
            // The resize timer starts disabled; sizeChanged enables and restarts it.
            _resizeTimer.Tick += _resizeTimer_Tick;
        }



        #endregion

        /// <summary>
        /// Deleting the image directory when the browser goes away removes the files CopyImages
        /// wrote for the last chapter.
        /// </summary>
        private void browser_Disposed(object sender, EventArgs e)
        {
            DeleteImageDirectory();
        }


        /// <summary>
        /// Method to reload the browser
        /// </summary>
        public void BrowserReload()
        {
            // Saves the reading position as a percentage before reloading. In swipe mode the
            // body's first client rectangle moves left by the scroll distance, so its absolute X
            // over the body width gives the share already passed, for example 2400 / 12000 = 20%.
            // Scroll mode uses Y over height the same way. On any failure the previous percentage
            // stays.
            try
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    double left = System.Math.Abs(browser.Document.Body.ClientRects[0].X);
                    double width = browser.Document.Body.OffsetWidth;
                    EpubPagePercentage = (left / width) * 100;
                }
                else
                {
                    double top = System.Math.Abs(browser.Document.Body.ClientRects[0].Y);
                    double height = browser.Document.Body.OffsetHeight;
                    EpubPagePercentage = (top / height) * 100;
                }
            }
            catch
            {
            }
            // MarginChanged makes the next timer tick rebuild the position from EpubPagePercentage
            // instead of leaving the reloaded chapter on its first page.
            MarginChanged = true;
            loadPage(chapter);

            // Scroll mode asks BookmarkViewModel to reload all bookmarks now; in swipe mode that
            // happens once the page count finishes.
            if (!OfflineModel.Instance.epubSwipeMode)
                BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
            // Set after loadPage so that, in swipe mode, the reloaded document recounts pages for
            // the whole book once it completes.
            isNeedPageCalculation = true;

        }

        /// <summary>
        /// Disposes each context menu Gecko is about to show, so the page has no right-click menu;
        /// errors from disposal are ignored.
        /// </summary>
        private void context(object sender, GeckoContextMenuEventArgs e)
        {
            try
            {
                e.ContextMenu.Dispose();
            }
            catch
            { }
        }

        #region Application Size changed

        /// <summary>
        /// Method to resize browser window depending upon Mainwindow size
        /// </summary>
        private void sizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only swipe mode reacts to window resizes, because its column style is built from the
            // browser size. The page is hidden, the debounce timer restarted, and the chapter
            // reloaded once resizing pauses.
            if (OfflineModel.Instance.epubSwipeMode)
            {
                gridWeb.Visibility = Visibility.Hidden;
                _resizeTimer.Stop();
                // The timer is restarted only when the size really changed; an event with equal
                // sizes just hides the page.
                if (e.PreviousSize != e.NewSize)
                {
                    _resizeTimer.IsEnabled = true;
                    _resizeTimer.Start();
                }
               
            }
        }

        /// <summary>
        /// Fires 1.5 s after the last size change; setting IsEnabled to false stops the timer, so
        /// the tick runs once. In swipe mode with no page count running, the chapter reloads at the
        /// new size. If a count is running, isSizeChanged stays true and
        /// PageCal_CalcualteCompletedEvent reloads later. In scroll mode only documentLoadedEvent
        /// is raised.
        /// </summary>
        void _resizeTimer_Tick(object sender, EventArgs e)
        {
            _resizeTimer.IsEnabled = false;
            isSizeChanged = true;
            if (!PageInfo.IsBusy && OfflineModel.Instance.epubSwipeMode)
            {
                _resizeTimer.Stop();
                isSizeChanged = false;
                BrowserReload();
            }
            else if (!OfflineModel.Instance.epubSwipeMode)
            {
                if (documentLoadedEvent != null)
                    documentLoadedEvent();
            }
        }

        #endregion

        #region Get BitMap of current Browser

        /// <summary>
        /// Renders the browser control into a WinForms Bitmap the size of its client area and
        /// returns a frozen WPF BitmapSource copy of it.
        /// </summary>
        public BitmapSource GetScreen()
        {
            Bitmap img = new Bitmap(browser.ClientRectangle.Width,
                                          browser.ClientRectangle.Height);
            RectangleF rect = browser.Bounds;


            browser.DrawToBitmap(img, browser.Bounds);

            // GetHbitmap creates a GDI copy of the image. CreateBitmapSourceFromHBitmap copies its
            // pixels, after which the GDI handle is deleted and the WinForms bitmap disposed.
            IntPtr hBitmap = img.GetHbitmap();
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);

            // Freezing makes the BitmapSource immutable, which lets threads other than the one
            // that created it use it.
            bitmapSource.Freeze();
            img.Dispose();
            img = null;
            return bitmapSource;
        }

        #endregion

        /// <summary>
        /// Removes search marks by calling MyApp_RemoveAllHighlights in the page. If the page has
        /// no such function, or script evaluation fails, the error is swallowed.
        /// </summary>
        public void ClearSearch()
        {
            try
            {
                using (var context = new AutoJSContext(browser.Window))
                {
                    context.EvaluateScript("MyApp_RemoveAllHighlights();", (nsISupports)browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Copies a screen rectangle into a 32-bit ARGB bitmap and returns it as a WPF
        /// BitmapSource. Convert.ToInt32 rounds the doubles half to even, so 10.5 becomes 10 and
        /// 11.5 becomes 12.
        /// </summary>
        public BitmapSource CaptureScreen(double x, double y, double width, double height)
        {
            var left = Convert.ToInt32(x);
            var top = Convert.ToInt32(y);
            var _width = Convert.ToInt32(width);
            var _height = Convert.ToInt32(height);


            Bitmap bitmap = new Bitmap(_width, _height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);
            // Source and destination points are the same, so the copied block keeps its offset
            // inside the bitmap. GetScreenInt passes zero for both, so its copy starts at the
            // bitmap's origin.
            g.CopyFromScreen(left, top, left, top, new System.Drawing.Size(_width, _height), CopyPixelOperation.SourceCopy);
            g.Dispose();


            IntPtr hBitmap = bitmap.GetHbitmap();
            var bitmapsource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // The GDI handle from GetHbitmap is deleted once its pixels are in the BitmapSource.
            DeleteObject(hBitmap);
            bitmap.Dispose();
            return bitmapsource;
        }



        /// <summary>
        /// Captures the screen from its top-left corner to the browser's bottom-right corner by
        /// adding the grid's screen position to the browser size. For a grid at screen point (100,
        /// 80) and an 800 × 600 browser, the capture is 900 × 680 pixels starting at (0, 0).
        /// </summary>
        public BitmapSource GetScreenInt()
        {
            var point = gridWeb.PointToScreen(new System.Windows.Point(0, 0));
            return CaptureScreen(0, 0, ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width + point.X, browser.Height + point.Y);
        }

        #region EPUB Highlights/Note Methods

        /// <summary>
        /// Removes the page spans of a highlight the view model reports as deleted.
        /// </summary>
        private void Instance_DeletedHighlightIdEvent(string formid)
        {

            deleteEpubHighlight(formid);
        }

        /// <summary>
        /// Redraws the highlight or note in SaveHighlightViewModel.Instance.SelectedHLObj after its
        /// colour, type or text changed. The class name is "hl_&lt;id&gt;" for type "H" and
        /// "nt_&lt;id&gt;" for type "N". Spans still carrying the temporary class "highlight gr"
        /// are renamed to it first; then DoHighlight or DoNotes styles the spans and the browser
        /// selection is cleared. Other types only clear the selection.
        /// </summary>
        private void ApplyEPUBHighlightsAndNotesforSelection()
        {
            int highlight_id = SaveHighlightViewModel.Instance.SelectedHLObj.highlightId;
            string highlightvalue = SaveHighlightViewModel.Instance.SelectedHLObj.highlightvalue;
            string class_name = "";
            switch (SaveHighlightViewModel.Instance.SelectedHLObj.type)
            {
                case "H":
                    class_name = "hl_" + SaveHighlightViewModel.Instance.SelectedHLObj.highlightId.ToString();
                    if (!editHighlight && isDocumentLoaded)
                    {
                        GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight gr");
                        // The loop relies on GetElementsByClassName returning a live collection:
                        // giving an element the new class drops it from nodes, so index 0 moves to
                        // the next temporary span, and the loop ends when none is left.
                        while (nodes.Length > 0)
                        {
                            GeckoHtmlElement element = nodes[0] as GeckoHtmlElement;
                            element.Id = class_name;
                            element.ClassName = "highlight " + class_name;
                        }
                        Console.WriteLine(SaveHighlightViewModel.Instance.SelectedHLObj.highlightvalue, "highlight " + class_name, SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color);
                        // DoHighlight runs the Hilite script with the stored range value, then
                        // colours every span of the class.
                        DoHighlight(SaveHighlightViewModel.Instance.SelectedHLObj.highlightvalue, class_name, SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color);

                    }
                    break;
                case "N":
                    class_name = "nt_" + SaveHighlightViewModel.Instance.SelectedHLObj.highlightId.ToString();
                    if (!editHighlight && isDocumentLoaded)
                    {
                        GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight gr");
                        while (nodes.Length > 0)
                        {
                            GeckoHtmlElement element = nodes[0] as GeckoHtmlElement;
                            element.Id = class_name;
                            element.ClassName = "highlight " + class_name;
                        }
                        Console.WriteLine(SaveHighlightViewModel.Instance.SelectedHLObj.highlightvalue, "highlight " + class_name, SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color);
                        // Notes go through DoNotes, which also places the note icon next to the
                        // first span.
                        DoNotes(SaveHighlightViewModel.Instance.SelectedHLObj.highlightvalue, class_name, SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color);

                    }
                    break;
                default:
                    break;
            }

            // Clearing the selection keeps the just-marked text from staying selected after the
            // redraw.
            browser.Window.Selection.RemoveAllRanges();
        }
        /// <summary>
        /// Draws a just-saved highlight or note, taken from
        /// SaveHighlightViewModel.Instance.SaveHighlightObj, the same way as the Selection variant.
        /// It also copies that object into SelectedHLObj, so later colour, note and delete actions
        /// from the menu target the item just created.
        /// </summary>
        private void ApplyEPUBHighlightsAndNotesforSaved()
        {
            int highlight_id = SaveHighlightViewModel.Instance.SaveHighlightObj.highlightId;
            string highlightvalue = SaveHighlightViewModel.Instance.SaveHighlightObj.highlightvalue;
            string class_name = "";

            switch (SaveHighlightViewModel.Instance.SaveHighlightObj.type)
            {
                case "H":
                    class_name = "hl_" + SaveHighlightViewModel.Instance.SaveHighlightObj.highlightId.ToString();
                    if (!editHighlight && isDocumentLoaded)
                    {
                        GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight gr");
                        while (nodes.Length > 0)
                        {
                            GeckoHtmlElement element = nodes[0] as GeckoHtmlElement;
                            element.Id = class_name;
                            element.ClassName = "highlight " + class_name;
                        }
                        // Making the saved object the selected one lets the menu that reopens in
                        // edit form after a highlight act on it directly.
                        SaveHighlightViewModel.Instance.SelectedHLObj = SaveHighlightViewModel.Instance.SaveHighlightObj;
                        Console.WriteLine(SaveHighlightViewModel.Instance.SaveHighlightObj.highlightvalue, "highlight " + class_name, SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color);
                        DoHighlight(SaveHighlightViewModel.Instance.SaveHighlightObj.highlightvalue, class_name, SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color);

                    }
                    break;
                case "N":
                    class_name = "nt_" + SaveHighlightViewModel.Instance.SaveHighlightObj.highlightId.ToString();
                    if (!editHighlight && isDocumentLoaded)
                    {
                        GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight gr");
                        while (nodes.Length > 0)
                        {
                            GeckoHtmlElement element = nodes[0] as GeckoHtmlElement;
                            element.Id = class_name;
                            element.ClassName = "highlight " + class_name;
                        }
                        SaveHighlightViewModel.Instance.SelectedHLObj = SaveHighlightViewModel.Instance.SaveHighlightObj;
                        Console.WriteLine(SaveHighlightViewModel.Instance.SaveHighlightObj.highlightvalue, "highlight " + class_name, SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color);
                        // A note saved without a colour is drawn with a transparent background;
                        // the model object itself is changed to "transparent".
                        if (string.IsNullOrEmpty(SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color))
                        {
                            SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color = "transparent";
                        }
                        DoNotes(SaveHighlightViewModel.Instance.SaveHighlightObj.highlightvalue, class_name, SaveHighlightViewModel.Instance.SaveHighlightObj.highlight_color);
                        // The note-added and note-saved insight records are written only when the
                        // publisher branding equals the branding resource compared here.
                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                        {
                            CCRInsightCall(ScholarInsightType.NOTEADD);
                            CCRInsightCall(ScholarInsightType.NOTESAVE);
                        }

                    }
                    break;
                default:
                    break;
            }

            browser.Window.Selection.RemoveAllRanges();

        }

        /// <summary>
        /// This method get the current page highliths and apply to the browser
        /// </summary>
        private void ShowHighlightsAndNotesForCurrentPageHLArray()
        {
            // Draws every stored highlight and note of the current chapter from
            // CurrentPageHLArray, in collection order. Entries with an empty colour are changed to
            // "transparent" in the model before drawing. If gotoLoacation names one of the drawn
            // items, GotoIdLocation moves the view to it right after it is drawn.
            highlightArrCol = SaveHighlightViewModel.Instance.CurrentPageHLArray;
            for (int i = 0; i < highlightArrCol.Count; i++)
            {
                string class_name = string.Empty;
                // Types other than "H" and "N" leave class_name empty and draw nothing.
                if (highlightArrCol[i].type == "H")
                {
                    class_name = "hl_" + highlightArrCol[i].highlightId.ToString();
                    if (string.IsNullOrEmpty(highlightArrCol[i].highlight_color))
                    {
                        highlightArrCol[i].highlight_color = "transparent";
                    }
                    DoHighlight(highlightArrCol[i].highlightvalue, class_name, highlightArrCol[i].highlight_color);

                }
                else if (highlightArrCol[i].type == "N")
                {
                    class_name = "nt_" + highlightArrCol[i].highlightId.ToString();
                    if (string.IsNullOrEmpty(highlightArrCol[i].highlight_color))
                    {
                        highlightArrCol[i].highlight_color = "transparent";
                    }
                    DoNotes(highlightArrCol[i].highlightvalue, class_name, highlightArrCol[i].highlight_color);

                }
                // The jump target is compared only after that item is drawn, so its spans and id
                // exist when GotoIdLocation measures them.
                if (gotoLoacation != "" && gotoLoacation == class_name)
                {
                    // When no element carries that id, the pending target is dropped and the
                    // method returns at once.
                    if (browser.Document.GetElementById(class_name) == null)
                    {
                        gotoLoacation = "";
                        return;
                    }
                    GotoIdLocation(class_name);
                    gotoLoacation = "";
                }
            }
        }

        /// <summary>
        /// Draw the Note node into the browser
        /// </summary>
        private void DoNotes(string highlightvalue, string formid, string nt_color)
        {
            // Styles the spans of one note and places a 30 px note icon beside them. The Hilite
            // script wraps the stored range in spans of class "highlight <formid>", where formid
            // is "nt_<id>". Each span gets an underline or background style, then an icon whose id
            // and class are "highlight <formid>_ico" is appended inside the first span. Any
            // failure after the script call, including a note with no spans, ends the method
            // through the outer catch.
            try
            {
                try
                {
                    using (var context = new AutoJSContext(browser.Window))
                    {
                        // Script errors here are swallowed; the span lookup below decides what
                        // gets styled.
                        context.EvaluateScript("Hilite.applyHighlight('" + browser.Document + "', '" + highlightvalue + "','" + formid + "');", (nsISupports)browser.Window.DomWindow);
                    }
                }
                catch (Exception ex) { }
                GeckoHtmlElement elemIm = (GeckoHtmlElement)browser.Document.CreateElement("div");

                var uriImgHighlight = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/imgAddNote.png");
                // Matches elements that carry both the "highlight" and the "nt_<id>" class.
                GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight " + formid);


                //If the Highlight club with the page break happen
                if (nodes.Length == 0)
                {
                    // A note first saved as a highlight may still carry the hl_ class. "nt_42"
                    // splits into "nt" and "42", so the fallback looks for "highlight hl_42"
                    // spans.
                    string[] arrFormIds = formid.Split('_');
                    nodes = browser.Document.GetElementsByClassName("highlight hl_" + arrFormIds[1]);

                }
                // Each style attribute replaces the span's whole inline style, and the !important
                // flags let these values win over the chapter's own stylesheets.
                for (int i = 0; i < nodes.Length; i++)
                {
                    GeckoHtmlElement element = (nodes[i] as GeckoHtmlElement);
                    GeckoAttribute att = browser.Document.CreateAttribute("style");

                    att.Value = "pointer-events: initial !important;";
                    // "underline" is stored as the colour value of underlined items; it gives an
                    // underline and no background.
                    if (nt_color == "underline")
                    {
                        Console.WriteLine("**** underline ****");
                        att.Value = "text-decoration: underline !important; line-height: 100% !important;";
                        element.SetAttributeNode(att);

                    }
                    else
                    {
                        string style = "border-Bottom : 0px solid #0000FF !important; ";

                        // A colour made only of spaces counts as empty and gives a transparent
                        // background.
                        if (string.IsNullOrEmpty(nt_color.Trim()))
                        {
                            style += "background-color : transparent !important;";
                        }
                        else
                        {
                            style = style + "background-color: " + nt_color + " !important;";
                        }


                        att.Value = style;
                        element.SetAttributeNode(att);
                    }
                }

                // The icon's class and id are both "highlight nt_<id>_ico". An existing element
                // with that id is removed first, so redrawing a note replaces its icon.
                string className = "highlight " + formid + "_ico";
                // The position is measured from the first span; with no spans this throws, and the
                // outer catch ends the method.
                var rect = (nodes[0] as GeckoHtmlElement).GetBoundingClientRect();
                if (browser.Document.GetHtmlElementById(className) != null)
                {
                    browser.Document.GetHtmlElementById(className).Parent.RemoveChild(browser.Document.GetHtmlElementById(className));
                }
                if (browser.Document.GetHtmlElementById(className) == null)
                {
                    if (true)
                    {
                        int noteTop = 0;
                        Console.WriteLine("formid :: " + formid);
                        Rectangle temRect;
                        // In swipe mode x is measured from "firstElem", the 1 px marker the timer
                        // tick places at the document's left edge; its viewport X is minus the
                        // horizontal scroll. In scroll mode the element with id formid is used,
                        // and only the vertical position matters because left is fixed at 30 px.
                        if (OfflineModel.Instance.epubSwipeMode)
                            temRect = browser.Document.GetHtmlElementById("firstElem").GetBoundingClientRect();
                        else
                            temRect = browser.Document.GetHtmlElementById(formid).GetBoundingClientRect();

                        // headerX is the marker's centre; with a 1 px width the integer division
                        // adds 0, so it equals the marker's left edge.
                        int headerX = temRect.Left + (temRect.Width / 2);

                        // rectX starts as the horizontal centre of the first note span, in
                        // viewport coordinates.
                        int rectX = rect.Left + rect.Width / 2;

                        bool isNegative = false;
                        if (rectX < 0)
                        {
                            isNegative = true;
                        }
                        // Snaps rectX down to the start of the half-browser column it lies in.
                        // With a 1000 px browser, a centre at 700 becomes 700 − 700 % 500 = 500,
                        // and a centre at 300 becomes 0; Margin.Value is added below.
                        rectX -= rectX % (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2);
                        // A centre left of the viewport that snaps to 0 (for example −120 % 500 =
                        // −120, leaving 0) is pushed to −width/64, which is −15 px for a 1000 px
                        // browser, so the next step treats it as negative.
                        if (rectX == 0 && isNegative)
                        {
                            rectX -= ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 64;
                        }
                        // Negative positions move one more half-width left, less the margin: −15
                        // becomes −515 + Margin.Value for a 1000 px browser.
                        if (rectX < 0)
                        {
                            rectX -= (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2) - Margin.Value;
                        }
                        else
                        {
                            rectX += Margin.Value;
                        }

                        // The square root of a square is the absolute distance between the marker
                        // and the column start, i.e. the column's document x. Scrolled 2000 px
                        // right (headerX −2000) with a span centred at 700, rectX is 500 + m and
                        // the icon goes to 2500 + m, the left edge of the right-hand column.
                        var hlX = Math.Sqrt(Math.Pow((headerX - rectX), 2) - Math.Pow((0 - 0), 2));

                        // Icons for spans within 50 px of the browser's bottom are lifted 30 px so
                        // the 30 px icon stays inside the view.
                        noteTop = rect.Top;
                        if (rect.Top > browser.Height - 50)
                        {
                            noteTop -= 30;
                        }

                        // ScrollY is added because the icon is absolutely positioned in document
                        // coordinates, while rect.Top is relative to the viewport.
                        if (OfflineModel.Instance.epubSwipeMode)
                            elemIm.SetAttribute("Style", "background-color:transparent !important; pointer-events: initial !important;background-image:url('" + uriImgHighlight + "')  !important; background-repeat: no-repeat  !important;width:30px  !important; height:30px  !important; position:absolute  !important; cursor:pointer  !important;   z-index: 99999999  !important;  left:" + hlX + "px  !important;top:" + (browser.Window.ScrollY + noteTop) + "px  !important;");
                        else
                            elemIm.SetAttribute("Style", "background-color:transparent !important; pointer-events: initial !important;background-image:url('" + uriImgHighlight + "')  !important; background-repeat: no-repeat  !important;width:30px  !important; height:30px  !important; position:absolute  !important;cursor:pointer  !important; z-index: 9999999  !important; left:30px  !important;top:" + (browser.Window.ScrollY + noteTop) + "px  !important;");

                    }
                    elemIm.ClassName = className;
                    elemIm.Id = elemIm.ClassName;
                    // The icon is appended inside the first element carrying the first span's
                    // class, which places it within the highlighted text.
                    browser.Document.GetElementsByClassName((nodes[0] as GeckoHtmlElement).ClassName)[0].AppendChild(elemIm);

                    #region Image rendering

                    GeckoHtmlElement temNode = (nodes[0] as GeckoHtmlElement);
                    try
                    {
                        // When the span's parent has a UL element as its offsetParent, the icon is
                        // instead positioned in body coordinates and moved to the body;
                        // AppendChild moves the element already appended above.
                        if (temNode.Parent.OffsetParent.GetType().Equals(typeof(GeckoUListElement)))
                        {
                            
                            int CalcY = 0, calcX = 0;
                            // CalcY is the span's viewport top plus the vertical scroll, i.e. its
                            // top in document coordinates.
                            CalcY = (int)Math.Sqrt(Math.Pow(browser.Window.ScrollY, 2) - Math.Pow(0, 2)) + rect.Top;
                            if (OfflineModel.Instance.epubSwipeMode)
                            {
                                // In swipe mode this is the horizontal distance from the left
                                // marker to the span, snapped down to a multiple of half the
                                // browser width: a marker at −2000 and a span at 700 give 2700,
                                // snapped to 2500 for a 1000 px browser.
                                calcX = (int)Math.Sqrt(Math.Pow((browser.Document.GetHtmlElementById("firstElem").GetBoundingClientRect().X - rect.X), 2) - Math.Pow(0, 2));
                                calcX -= calcX % (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2);
                            }
                            else
                            {
                                calcX = 30;
                            }
                            elemIm.SetAttribute("Style", "background-color:transparent !important; pointer-events: initial !important;background-image:url('" + uriImgHighlight + "')  !important; background-repeat: no-repeat  !important;width:30px  !important; height:30px  !important; position:absolute  !important;cursor:pointer  !important; z-index: 9999999  !important; left:" + calcX + "px  !important;top:" + (CalcY) + "px  !important;");

                            elemIm.ClassName = className;
                            elemIm.Id = elemIm.ClassName;
                            browser.Document.Body.AppendChild(elemIm);

                        }
                    }
                    catch { }
                    try
                    {
                        // A noted link loses its href, so clicking the text does not navigate.
                        if (temNode.GetType().Equals(typeof(GeckoAnchorElement)))
                        {
                            GeckoAnchorElement anchElem = (GeckoAnchorElement)temNode;
                            anchElem.RemoveAttribute("href");
                        }
                    }
                    catch { }


                    #endregion
                }


            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// This method draw the HighLighted node into the Browser
        /// </summary>
        private void DoHighlight(string highlightvalue, string formid, string highlight_color)
        {
            // Styles the spans of one highlight. After the Hilite script wraps the stored range in
            // spans of class "highlight hl_<id>", any note icon with the same id is removed, so a
            // note turned back into a highlight loses its icon. Each span then gets the underline
            // or background style. All failures are swallowed.
            browser.Focus();


            try
            {

                try
                {
                    using (var context = new AutoJSContext(browser.Window))
                    {
                        context.EvaluateScript("Hilite.applyHighlight('" + browser.Document + "', '" + highlightvalue + "','" + formid + "');", (nsISupports)browser.Window.DomWindow);

                    }
                }
                catch (Exception ex) { }
                GeckoNodeCollection nodes = browser.Document.GetElementsByClassName("highlight " + formid);
                string[] arrFormIds = formid.Split('_');
                // "hl_42" splits into "hl" and "42", so the icon id to remove is "highlight
                // nt_42_ico".
                string classSearch = "highlight nt_" + arrFormIds[1] + "_ico";

                #region Clearing Image Element

                if (browser.Document.GetElementById(classSearch) != null)
                {
                    browser.Document.GetElementById(classSearch).ParentElement.RemoveChild(browser.Document.GetElementById(classSearch));
                }
                #endregion
                // A highlight that was previously a note may still carry the nt_ class; those
                // spans are styled instead.
                if (nodes.Length == 0)
                {
                    nodes = browser.Document.GetElementsByClassName("highlight nt_" + arrFormIds[1]);
                }
                for (int i = 0; i < nodes.Length; i++)
                {
                    GeckoHtmlElement element = (nodes[i] as GeckoHtmlElement);
                    GeckoAttribute att = browser.Document.CreateAttribute("style");

                    att.Value = "pointer-events: initial !important;pointer-events: initial !important;";
                    // "underline" replaces the background with an underline; any other text is
                    // used as a CSS background colour, and blank means transparent.
                    if (highlight_color == "underline")
                    {
                        Console.WriteLine("**** underline ****");
                        att.Value = "text-decoration: underline  !important; line-height: 100% !important;";
                        element.SetAttributeNode(att);

                    }
                    else
                    {

                        string style1 = "border-Bottom : 0px solid #0000FF  !important; ";

                        if (String.IsNullOrEmpty(highlight_color.Trim()))
                        {
                            style1 += "background-color : transparent  !important;";
                        }
                        else
                        {
                            style1 = style1 + "background-color: " + highlight_color + "  !important;";
                        }


                        att.Value = style1;
                        element.SetAttributeNode(att);
                    }
                }


            }
            catch (Exception exc) { }



        }
        #endregion


        #region Method to scroll to specific Id location

        /// <summary>
        /// To scroll the Browser to desired Id Location
        /// </summary>
        private void GotoIdLocation(string locationId)
        {
            // Moves the view so the element with id locationId is on screen. Swipe mode works out
            // which page holds it from its column position, saves that page as last read and pages
            // there through gotoPage. Scroll mode scrolls so the element's top meets the viewport
            // top. sliderUpdationEvent is raised afterwards unless the swipe measurement failed.
            int marginVal = 0;
            if (OfflineModel.Instance.epubSwipeMode)
            {
                Rectangle elemRect = new Rectangle(0, 0, 0, 0);
                double calcX = 0;
                try
                {
                    // A missing element leaves elemRect empty, so its centre is 0 and the first
                    // visible column is chosen.
                    if (browser.Document.GetElementById(locationId) != null)
                    {
                        elemRect = ((GeckoHtmlElement)browser.Document.GetElementById(locationId)).GetBoundingClientRect();
                    }
                    // The column arithmetic below is the same as in DoNotes: the element's centre
                    // is snapped to its half-browser column and turned into a document x measured
                    // from the "firstElem" marker.
                    Rectangle temRect = browser.Document.GetHtmlElementById("firstElem").GetBoundingClientRect();

                    int headerX = temRect.Left + (temRect.Width / 2);
                    int rectX = elemRect.Left + elemRect.Width / 2;

                    bool isNegative = false;
                    if (rectX < 0)
                    {
                        isNegative = true;
                    }
                    rectX -= rectX % (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2);
                    if (rectX == 0 && isNegative)
                    {
                        rectX -= ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 64;
                    }
                    if (rectX < 0)
                    {
                        rectX -= (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2) - Margin.Value;
                    }
                    else
                    {
                        rectX += Margin.Value;
                    }
                    calcX = Math.Sqrt(Math.Pow((headerX - rectX), 2) - Math.Pow((0 - 0), 2));
                }
                catch (Exception) { return; }

                #region Go to the page that holds the element
                using (var context = new AutoJSContext(browser.Window))
                {
                    string result;
                    // The script result only serves as a success check; the page is derived from
                    // calcX.
                    nsISupports domobject = (nsISupports)browser.Document.GetElementById(locationId).DomObject;
                    if (context.EvaluateScript("this.getBoundingClientRect().left", domobject, out result))
                    {

                        // Snaps calcX to a multiple of half the cached browser width, and integer
                        // division then gives the page. With width 1000 and calcX 2540: 2500, page
                        // (2500 + 1000) / 1000 = 3, and gotoPage(2) scrolls to x 2000, the page
                        // spanning 2000–3000.
                        double floatCalx = (Convert.ToDouble(calcX) - Convert.ToDouble(calcX) % (Convert.ToDouble(browserWidth) / 2));
                        if (floatCalx % (Convert.ToDouble(browserWidth) / 2) == 0)
                        {
                            marginVal = Convert.ToInt32(floatCalx);
                            OfflineModel.Instance.gotoPage = (marginVal + ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width) / ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;
                            BooksDetailsCommand detailsCommand = new BooksDetailsCommand();


                            // The page is stored as the chapter's last-read offset before moving
                            // there.
                            OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.gotoPage;
                            detailsCommand.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);

                            // scrollValue is set here, gotoPage sets it again, and nextPage then
                            // increments it to the one-based page.
                            scrollValue = OfflineModel.Instance.gotoPage - 1;
                            gotoPage(OfflineModel.Instance.gotoPage - 1);
                        }
                        else
                        {
                            Console.WriteLine("Error");
                        }

                    }
                }
                #endregion
            }
            else
            {
                try
                {
                    using (var context = new AutoJSContext(browser.Window))
                    {
                        string result;
                        nsISupports domobject = (nsISupports)browser.Document.GetElementById(locationId).DomObject;
                        // getBoundingClientRect().top is relative to the viewport, so adding
                        // ScrollY gives an absolute scroll target that puts the element at the
                        // top.
                        if (context.EvaluateScript("this.getBoundingClientRect().top", domobject, out result))
                        {
                            double calcY = Convert.ToDouble(result);
                            marginVal = Convert.ToInt32(calcY);

                        }

                    }

                    browser.Window.ScrollTo(0, marginVal + browser.Window.ScrollY);
                }
                catch (Exception ex)
                {

                }
            }
            // The slider is told to refresh from the new position.
            if (sliderUpdationEvent != null)
                sliderUpdationEvent();
        }

        #endregion

        #region Color Conversion
        /// <summary>
        /// Builds a "#RRGGBB" string, parses it with ColorTranslator and drops the first two
        /// characters of Color.Name, which for a colour parsed from hex is its eight-digit
        /// lowercase ARGB value. Example: (46, 160, 255) gives "#2EA0FF", Name "ff2ea0ff", result
        /// "2ea0ff".
        /// </summary>
        private string HexFromRGB(int r, int g, int b)
        {
            return System.Drawing.ColorTranslator.FromHtml(string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b)).Name.Remove(0, 2);
        }
        #endregion

        #region Events

        #region DocumentComleted events

        /// <summary>
        /// Runs when Gecko finishes loading a chapter. It registers the message callbacks, records
        /// a view insight for Scholar books, appends the helper scripts (plus MathJax when needed),
        /// numbers paragraphs, loads the chapter's stored highlights and raises PageLoaded. In
        /// swipe mode it then widens oversized tables and images. Finally it saves the chapter as
        /// last read, starts the layout timer, wires "ipc" div clicks for "adv" books and applies
        /// the colour theme through ModeChange.
        /// </summary>
        private void browser_DocumentCompleted(object sender, GeckoDocumentCompletedEventArgs e)
        {
            // Swipe pages stay hidden until the timer tick has applied the column layout and made
            // gridWeb visible again.
            if (OfflineModel.Instance.epubSwipeMode)
            {
                gridWeb.Visibility = Visibility.Hidden;
            }
            
            #region BrowserActions Eventhandler

            try
            {
                // TOCClick marks the next scroll message as caused by loading or navigation, so in
                // scroll mode CallBack skips one bookmark check.
                OfflineModel.Instance.TOCClick = true;
                // Scripts in the page report back through MessageEvents: "CallBack" carries
                // window.scrollY from the scroll listener the timer tick installs, and
                // "CallBackPopUPView" carries the id of a clicked "ipc" div.
                browser.AddMessageEventListener("CallBack", new Action<string>((scrollY) => CallBack(scrollY)));
                browser.AddMessageEventListener("CallBackPopUPView", new Action<string>((value) => CallBackPopUPView(value)));
            }
            catch { }
            #endregion

            #region insert javascript reference into head element

            // The chapter is expected to have a head element; index 0 throws otherwise.
            GeckoHtmlElement head = browser.Document.GetElementsByTagName("head")[0];
            // curEPubChapter is one-based, so both the title lookup and the spine lookup below
            // subtract 1.
            var chapTitle = ePubChapterTitle.Instance.getChapterTitle(OfflineModel.Instance.curEPubChapter - 1);
            try
            {
                // The insight record is built only for Scholar books. Any failure while gathering
                // its fields, such as a missing account or book entry, is caught and written to
                // the console, and loading continues.
                if (OfflineModel.Instance.Scholar)
                {
                    string username = ""; username = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;

                    ScholarInsightModel _scholarModel = new ScholarInsightModel();


                    _scholarModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                    _scholarModel.UserId = ReaderViewModel.Instance.Book.user_id;
                    _scholarModel.SiteId = ReaderViewModel.Instance.Book.site_id;
                    _scholarModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;

                    _scholarModel.Event_type = ScholarInsightType.EPUBVIEW.Value;
                    _scholarModel.EventTime = DateConversion.Instance.Millis;
                    // The book is matched on dams_id and site_id. ISBN10 is used unless it is "0"
                    // or empty, in which case ISBN13 is taken.
                    BSBookModel _bookModel = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                    string isbn = _bookModel.ISBN10.ToString();
                    if (isbn == "0" || string.IsNullOrEmpty(isbn))
                        isbn = _bookModel.ISBN13.ToString();
                    _scholarModel.Isbn = isbn;
                    _scholarModel.TenantId = OfflineModel.Instance.TenantId;
                    _scholarModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                    _scholarModel.PublishDate = _bookModel.published_date_str;
                    _scholarModel.InstitutionId = _bookModel.institution_id;
                    _scholarModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                    _scholarModel.ChapterTitle = chapTitle;
                    _scholarModel.SectitonTitle = chapTitle;
                    _scholarModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _scholarModel.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _scholarModel.MetricType = ScholarInsightType.ITEMREQUEST.Value.ToString();
                    _scholarModel.SearchKeyword = "";
                    _scholarModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                    _scholarModel.SessionID = OfflineModel.Instance.SessionId;
                    string opfId = "0";
                    // The OPF id of the current spine item feeds GetChapterCount, which reports
                    // "1" the first time this chapter of this book is seen in the session and "0"
                    // afterwards.
                    string opfId1 = EPUBModel.Instance.Spine.ElementAt(OfflineModel.Instance.curEPubChapter - 1).Value.ID;
                    if (opfId1 != null)
                    {
                        opfId = GetChapterCount(ReaderViewModel.Instance.Book.dams_id, opfId1);
                    }
                    else
                    {
                        opfId = "0";
                    }

                    _scholarModel.ChapterCount = opfId;
                    ScholarInsightCommand _ScholarInsCommand = new ScholarInsightCommand();
                    _ScholarInsCommand.DataModel = _scholarModel;
                    _ScholarInsCommand.SetOfflineInsight(_scholarModel);

                }
            }
            catch (Exception e1)
            {
                Console.WriteLine("Message  ::--312--::  " + e1.ToString());
            }

            #region EPubHilite

            GeckoElement jsEpubHilite;
            jsEpubHilite = browser.Document.CreateElement("script");
            jsEpubHilite.SetAttribute("type", "text/javascript");
            jsEpubHilite.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory + "/js/epub_hilite.js");

            head.AppendChild(jsEpubHilite);

            #endregion

            #region Hilitor

            GeckoElement jsHilitor;
            jsHilitor = browser.Document.CreateElement("script");
            jsHilitor.SetAttribute("type", "text/javascript");
            jsHilitor.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory + "/js/hilitor.js");

            head.AppendChild(jsHilitor);


            #endregion

            #region Reader

            GeckoElement jsReader;
            jsReader = browser.Document.CreateElement("script");
            jsReader.SetAttribute("type", "text/javascript");
            jsReader.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory + "/js/Reader.js");

            head.AppendChild(jsReader);
            #endregion

            #region attach for mathML
            // MathJax is linked only when the chapter contains math elements.
            processMathML(head);
            #endregion

            #region Add class to all the <p>
            // Every paragraph gets a numbered class that paragraph bookmarks are matched against.
            applyClassOnParagraph();
            #endregion

            #region Highlight and Note
            // Asks the view model for this chapter's highlights; the timer tick later draws
            // CurrentPageHLArray.
            SaveHighlightViewModel.Instance.getPageHighlight();
            #endregion
            #endregion
            #region Page loaded event
            PageLoaded();
            #endregion
            // From here on, the Apply and delete methods may change the page.
            isDocumentLoaded = true;
            // Cached for column arithmetic until the next load.
            browserWidth = ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;
            ResourceDictionary res = ePubResourceChecking.Instance.getResource();
            if (OfflineModel.Instance.epubSwipeMode)
            {
                // In swipe mode, tables and images at least as wide as half the browser minus
                // epubMargin get an inline width of 100% so they fit one column. With a 1000 px
                // browser and a margin of 40, anything 460 px or wider is changed. SetAttribute
                // replaces the element's whole inline style.
                GeckoElementCollection tables = browser.Document.GetElementsByTagName("table");
                foreach (GeckoHtmlElement tab in tables)
                {
                    if (!(Math.Abs(tab.ScrollWidth) < Math.Abs(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2 - OfflineModel.Instance.epubMargin)))
                    {
                        tab.SetAttribute("Style", "Width:100% !important");
                    }
                }

                // The same variable is reused for the image elements.
                tables = browser.Document.GetElementsByTagName("img");

                foreach (GeckoHtmlElement tab in tables)
                {
                    if (!(Math.Abs(tab.ScrollWidth) < Math.Abs(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 2 - OfflineModel.Instance.epubMargin)))
                    {
                        tab.SetAttribute("Style", "Width:100% !important");
                    }
                }

            }

            Console.WriteLine(OfflineModel.Instance.gotoPage);
            BooksDetailsCommand detailsCommand = new BooksDetailsCommand();
            // The chapter is stored as last read with page 0; a jump in the timer tick may later
            // store a real page.
            detailsCommand.UpdateLastReadPage(0, OfflineModel.Instance.curEPubChapter);
            // The tick fires 100 ms later, after this handler has returned.
            dispatcherTimer.Start();



            #region EnrichedMedia callback

            // For "adv" books, every div whose class contains "ipc" or "IPC" gets a pointer cursor
            // and a click handler that posts its id as a "CallBackPopUPView" message.
            // CallBackPopUPView forwards that id to enhancedMediaClickedEvent.
            if (EPUBModel.Instance.tocType == "adv")
            {
                using (var context = new AutoJSContext(browser.Window))
                {
                    try
                    {

                        JsVal result = context.EvaluateScript("var value = document.body.getElementsByTagName('div');" +
                                                               "for(var i = 0; i < value.length; i++){" +
                                                                  " var divClass  = value[i].className;" +
                                                                  " if(divClass.indexOf('ipc') > -1 || divClass.indexOf('IPC') > -1) {" +
                                                                      " value[i].style.cursor = 'pointer';" +
                                                                      " value[i].addEventListener('click',function (event) { " +
                                                                      "    var event = new MessageEvent('CallBackPopUPView', { 'view': window, 'bubbles': false, 'cancelable': false, 'data': event.currentTarget.id});document.dispatchEvent(event);    " +
                                                                      "}) " +
                                                                  "}}", (nsISupports)browser.Window.DomWindow);

                    }
                    catch (Exception exc)
                    {
                    }
                }
            }

            #endregion

            #region Bind the visible changed callback

            ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).BookPanelVisibleChanged += OnBookPanelVisibleChanged;


            #endregion
            // The theme is applied last, after all the DOM changes above.
            ModeChange(res);
        }
        /// <summary>
        /// Tells whether this chapter (opfId) of this book (dams_id) is opened for the first time
        /// in the session: it returns "1" and records the pair the first time, and "0" afterwards.
        /// Two calls with the same pair return "1", then "0".
        /// </summary>
        public string GetChapterCount(string dams_id, string opfId)
        {
            int count = 0;
            if (ReaderViewModel.Instance.Chpaters != null)
            {
                if (ReaderViewModel.Instance.Chpaters.ContainsKey(dams_id))
                {
                    List<string> chapter = ReaderViewModel.Instance.Chpaters[dams_id];
                    // The list is stored back in the dictionary after the new id is added.
                    if (chapter.Contains(opfId))
                    {
                        count = 0;
                    }
                    else
                    {
                        count = 1;
                        chapter.Add(opfId);
                        ReaderViewModel.Instance.Chpaters[dams_id] = chapter;
                    }
                }
                else
                {
                    // A book seen for the first time gets a new list holding this chapter.
                    List<string> chapter_temp = new List<string>();
                    chapter_temp.Add(opfId);
                    ReaderViewModel.Instance.Chpaters.Add(dams_id, chapter_temp);
                    count = 1;
                }
            }
            else
            {
                List<string> chapter_temp = new List<string>();
                chapter_temp.Add(opfId);
                ReaderViewModel.Instance.Chpaters.Add(dams_id, chapter_temp);
                count = 1;
            }
            return count.ToString();
        }
        /// <summary>
        /// Applies the reading theme from res. The backColor and foreColor brushes become CSS rgb()
        /// strings; for example R 250, G 240, B 230 gives "rgb(250,240,230)". They go into the
        /// body's inline style and, when the document has a stylesheet, into rules added to its
        /// first sheet; night and sepia also force the text colour on every element. Finally the
        /// body style is set to the current mode's overflow and font.
        /// </summary>
        public void ModeChange(ResourceDictionary res)
        {
            SolidColorBrush brush = (SolidColorBrush)res["backColor"];
            string color = "rgb(" + brush.Color.R.ToString() + "," + brush.Color.G.ToString() + "," + brush.Color.B.ToString() + ")";
            brush = (SolidColorBrush)res["foreColor"];
            string fore = "rgb(" + brush.Color.R.ToString() + "," + brush.Color.G.ToString() + "," + brush.Color.B.ToString() + ")";
            // Nothing happens while the browser has no document.
            if (browser.Document != null)
            {
                browser.Document.Body.Style.CssText = "overflow: hidden; background-color: " + color + "; color: " + fore + ";font-family:" + ReaderViewModel.Instance.font + " !important";

                GeckoElement root = browser.Document.DocumentElement;


                GeckoDocument.StyleSheetCollection collection = browser.Document.StyleSheets;


                // Rules can only be added when the chapter has at least one stylesheet; a chapter
                // without one keeps only the inline body style.
                if (browser.Document.StyleSheets.Count > 0)
                {
                    Style sty = new Style();
                    sty = (Style)res["normalTheme"];
                    // IsSealed reports whether the normalTheme style has been sealed. In normal
                    // mode, a sealed style makes the raw chapter HTML load again, which starts
                    // another load cycle.
                    if (OfflineModel.Instance.ePubMode == "normal" && sty.IsSealed)
                    {
                        browser.LoadHtml(EPUBModel.Instance.DictChapters.ElementAt(chapter).Value, EPUBModel.Instance.rootDirectory);
                    }

                    // With an unsealed normalTheme style, the window returns to
                    // ReaderModel.Instance.Scrollpoint, the vertical offset recorded by the last
                    // wheel event.
                    if (!sty.IsSealed)
                    {
                        browser.Window.ScrollTo(0, Convert.ToInt32(ReaderModel.Instance.Scrollpoint));
                    }
                    // Night and sepia force the foreground colour on every element with
                    // !important, so the chapter's own text colours cannot override the theme.
                    if ((OfflineModel.Instance.ePubMode == "night") || (OfflineModel.Instance.ePubMode == "sepia"))
                    {
                        browser.Document.StyleSheets[0].CssRules.Add("* {color:" + fore + "!important ;}");
                    }

                    // The body background rule is added to the first stylesheet in every mode.
                    browser.Document.StyleSheets[0].CssRules.Add("body {background-color:" + color + "!important;}");
                }
                
                // This replaces the inline style set at the start of the method, so afterwards the
                // body's inline style holds only overflow and font-family. Scroll mode lets the
                // body scroll vertically; swipe mode hides vertical overflow.
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    browser.Document.Body.Style.CssText = "overflow-y: scroll; font-family:" + ReaderViewModel.Instance.font + " !important";
                }
                else
                {
                    browser.Document.Body.Style.CssText = "overflow-y: hidden; font-family:" + ReaderViewModel.Instance.font + " !important";
                }
            }
        }

        #endregion

        #region Bookpanel Visiblity changed callback

        /// <summary>
        /// Moves the open note popup when the book panel is shown or hidden. With the table of
        /// contents visible it sits at left 0, otherwise at distAB; the top is yB in both cases.
        /// </summary>
        void OnBookPanelVisibleChanged(object sender, EventArgs e)
        {
            if (myNotElement == null)
                return;
            if (ReaderView.IsTocVisible)
            {
                int calcX = 0;
                myNotElement.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (calcX) + "px !important;top:" + (yB) + "px !important; border-radius: 4px !important");
            }
            else
            {
                myNotElement.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (distAB) + "px !important;top:" + (yB) + "px !important; border-radius: 4px !important");

            }

        }

        #endregion

        #region BrowserClickEvent

        void CallBackPopUPView(string value)
        {
            if (value != "" || (value != null))
            {
                try
                {
                    if (enhancedMediaClickedEvent != null)
                    {
                        enhancedMediaClickedEvent(value);
                    }
                }
                catch (Exception exc)
                {
                    Console.WriteLine("Back to Gallery :: " + exc.Message);
                }
            }
        }

        void CallBack(string scrollY)
        {
            Console.WriteLine("Call Back Value TOC "+OfflineModel.Instance.TOCClick.ToString());
            if (!OfflineModel.Instance.epubSwipeMode)
            {
                if (browser.Document.Body != null)
                {
                   
                    if (OfflineModel.Instance.TOCClick)
                    {
                        Console.WriteLine("Its a TOC Call ");
                       OfflineModel.Instance.TOCClick = false;
                    }
                    else
                    {
                       
                        double top = Math.Abs(browser.Document.Body.ClientRects[0].Top);
                        if (top - 8 != OfflineModel.Instance.scrollPosition)
                            this.bookmarkCheck();
                    }
                    
                }
            }
            else
            {
                if (leftArrowClicked)
                {
                    leftArrowClicked = false;
                    browser.Window.ScrollTo(browser.Window.ScrollX + 57, 0);
                }
            }
        }
        #endregion

        #region Timer callback for update
        /// <summary>
        /// Action done on Timer completion
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            dispatcherTimer.Stop();
            int actualZoom = 100 + (OfflineModel.Instance.ePubZoomIndex * 10);
            double headerZoom = 80 + ((actualZoom - 80) / 3);

            GeckoElement root = browser.Document.DocumentElement;
            if (browser.Document.DocumentElement == null) { }
            else
            {
                head = browser.Document.GetElementsByTagName("head")[0];


                commonStyle = browser.Document.CreateElement("style");

                browser.Focus();
                #region Browser DOM preparation

                if (OfflineModel.Instance.epubSwipeMode)
                {
                    try
                    {
                        commonStyle.TextContent = "html {margin: 0px 0px 0px " + OfflineModel.Instance.epubMargin + "px; " +
                                               "height:" + browser.Height + "px;" +
                                               "-moz-column-height:" + browser.Height + "px;" +
                                               "-moz-column-fill: balance; " +
                                               "-moz-column-gap:" + OfflineModel.Instance.epubMargin + "px; " +
                                               "-moz-column-width:" + (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width / 3) + "px; }";
                        commonStyle.TextContent += " body {font-size: " + actualZoom + "%; overflow: hidden;}";
                        commonStyle.TextContent += " 'table,tr,td' {font-size: " + headerZoom + "%; overflow: hidden;}";

                        GeckoHtmlElement elemIm = (GeckoHtmlElement)browser.Document.CreateElement("div");
                        elemIm.SetAttribute("Style", "background-color:transparent;background-repeat: repeat-y;width:1px; height:" + browser.Height + "px; position:absolute;left:0px;top:0px");
                        elemIm.Id = "firstElem";
                        browser.Document.ActiveElement.AppendChild(elemIm);

                    }

                    catch (Exception exc) { }
                }
                head.AppendChild(commonStyle);
                gridWeb.Visibility = Visibility.Visible;
                #endregion
                #region Finding total pages in the DOM
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    if (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width > 0)
                    {
                        pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollWidth) / Convert.ToDouble(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width)));
                    }
                    else
                    {
                        try
                        {
                            pages = OfflineModel.Instance.epubPageList[chapter];
                        }
                        catch
                        {
                            pages = 0;
                        }
                    }
                }
                else
                {
                    pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollHeight) / Convert.ToDouble(browser.Height)));
                }
                #endregion

                #region Browser Scrolling for Chapter transition and last page

                int temScrollPos = 0;
                scrollValue = 1;
                //Go to last page
                if (fromToc)
                {

                    if (currChapterPosition != "" || currChapterPosition.Length < 0)
                    {
                        #region Get from the Browser DOM
                        if (browser.Document.GetHtmlElementById(currChapterPosition) != null)
                        {
                            GeckoHtmlElement elem = (GeckoHtmlElement)browser.Document.GetHtmlElementById(currChapterPosition);
                            using (var context = new AutoJSContext(browser.Window))
                            {
                                string result;
                                string scrollDirection = "";
                                nsISupports domobject;
                                if (elem.TagName == "DIV")
                                {
                                    domobject = (nsISupports)(browser.Document.GetHtmlElementById(currChapterPosition).GetElementsByTagName("IMG"))[0].DomObject;
                                }
                                else
                                {
                                    domobject = (nsISupports)browser.Document.GetHtmlElementById(currChapterPosition).DOMHtmlElement;
                                }

                                if (OfflineModel.Instance.epubSwipeMode)
                                    scrollDirection = "this.getBoundingClientRect().left";
                                else
                                    scrollDirection = "this.getBoundingClientRect().top";
                                if (context.EvaluateScript(scrollDirection, domobject, out result))
                                {

                                    double calcX = Convert.ToDouble(result);
                                    temScrollPos = Convert.ToInt32(calcX);
                                }

                            }
                        }

                        #endregion

                        OfflineModel.Instance.gotoPage = 0;
                        if (OfflineModel.Instance.epubSwipeMode)
                        {
                            int pageNumber = (temScrollPos + ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width) / ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;

                            OfflineModel.Instance.EPubPageOffset = pageNumber;
                            scrollValue = pageNumber;
                            browser.Window.ScrollTo(temScrollPos - (temScrollPos % browser.Width), 0);

                        }
                        else
                            browser.Window.ScrollTo(0, temScrollPos);
                        currChapterPosition = "";
                    }
                    if (sliderUpdationEvent != null)
                        sliderUpdationEvent();
                }

                if (OfflineModel.Instance.SelectedEpubBookmark != null)
                {
                    string[] splittedBm = OfflineModel.Instance.SelectedEpubBookmark.act_bkmark.Split('|');
                    if (splittedBm.Length == 1)
                    {
                        double calcY = 0.0;
                        GeckoElementCollection pList = browser.Document.GetElementsByTagName("p");
                        int temlen = 0;
                        string bookMark = splittedBm[0].ToString();
                        double divH = browser.Height, divW = browser.Width;
                        foreach (GeckoHtmlElement p in pList)
                        {
                            temlen++;
                            if (p.ClassName == bookMark || (p.ClassName.IndexOf(bookMark + " ") != -1))
                            {
                                if (OfflineModel.Instance.epubSwipeMode)
                                {
                                    calcY = Convert.ToDouble(p.ClientRects[0].X / divW);
                                    scrollFloatValue = 0;
                                }
                                else
                                {
                                    calcY = Convert.ToDouble(p.OffsetTop) / divH;
                                    scrollFloatValue = calcY - Math.Floor(calcY);
                                }
                            }

                        }

                        if (calcY == 0.0)
                        {
                            OfflineModel.Instance.gotoPage = 1;
                        }
                        else
                        {
                            OfflineModel.Instance.gotoPage = (int)(Math.Ceiling(calcY));
                        }
                    }
                    //New Methodology for Epub Book marking
                    else
                    {
                        double calcB = (pages * Convert.ToDouble(splittedBm[0])) / 100;
                        scrollFloatValue = 0;
                        if (calcB == 0.0)
                            OfflineModel.Instance.gotoPage = 1;
                        else
                            OfflineModel.Instance.gotoPage = (int)(Math.Ceiling(calcB));
                    }
                    OfflineModel.Instance.SelectedEpubBookmark = null;
                }
                if (MarginChanged)
                {
                    MarginChanged = false;
                    if ( OfflineModel.Instance.epubSwipeMode)
                    {
                        double width = browser.Document.Body.OffsetWidth;
                        double calcB = width * Convert.ToDouble(EpubPagePercentage) / 100;
                        double floatVal = (Convert.ToDouble(calcB) - Convert.ToDouble(calcB) % (browserWidth / 2));
                        if (floatVal % (browserWidth / 2) == 0)
                        {
                            temScrollPos = Convert.ToInt32(floatVal);
                            try
                            {
                                OfflineModel.Instance.gotoPage = (temScrollPos + ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width) / ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;
                            }
                            catch
                            {
                            }
                        }
                        else
                            OfflineModel.Instance.gotoPage = 1;
                    }
                    else
                    {
                        double height = browser.Document.Body.OffsetHeight;
                        double calcB = height * Convert.ToDouble(EpubPagePercentage) / 100;
                        double floatVal = (Convert.ToDouble(calcB) - Convert.ToDouble(calcB) % (browser.Height / 2));
                        browser.Window.ScrollTo(0, (int)calcB);
                    }
                }
                if (prevClicked)
                {
                    prevClicked = false;
                    OfflineModel.Instance.gotoPage = 0;
                    OfflineModel.Instance.EPubPageOffset = pages;
                    BooksDetailsCommand detailsCommand = new BooksDetailsCommand();
                    detailsCommand.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);
                    lastPage();
                    if (LastPageEvent != null)
                        LastPageEvent();
                }
                if (OfflineModel.Instance.gotoPage > 0)
                {
                    BooksDetailsCommand detailsCommand = new BooksDetailsCommand();
                    OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.gotoPage;
                    detailsCommand.UpdateLastReadPage(OfflineModel.Instance.EPubPageOffset, OfflineModel.Instance.curEPubChapter);
                    scrollValue = OfflineModel.Instance.gotoPage - 1;
                    gotoPage(OfflineModel.Instance.gotoPage - 1);
                }
                #endregion
                OfflineModel.Instance.EPubPageWidth = ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;
                OfflineModel.Instance.EPubPageScrollWidth = ((GeckoDomDocument)browser.Document).DocumentElement.ScrollWidth;
                #region ScrollListener
                using (var context = new AutoJSContext(browser.Window))
                {
                    try
                    {
                        JsVal result = context.EvaluateScript("window.addEventListener('scroll', function(e) {" +
                                                                    "var event = new MessageEvent('CallBack', { 'view': window, 'bubbles': false, 'cancelable': false, 'data': window.scrollY });" +
                                                                    "document.dispatchEvent(event);" +
                                                                "})", (nsISupports)browser.Window.DomWindow);
                    }

                    catch (Exception es)
                    {

                        try
                        {
                            File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=Function webBrowser1_DocumentCompleted ,message=" + es.Message });
                        }

                        catch (Exception err)
                        {
                        }
                    }
                }
                #endregion

                #region MathJax Render


                using (var context1 = new AutoJSContext(browser.Window))
                {
                    try
                    {

                        ((GeckoDomDocument)browser.Document).GetElementsByClassName("");



                        JsVal result = context1.EvaluateScript("window.addEventListener('scroll', function(e) {" +
                                                                 " var event = new MessageEvent('CallBack', { 'view': window, 'bubbles': false, 'cancelable': false, 'data': window.scrollY });" +
                                                                "document.dispatchEvent(event);" +
                                                            "})", (nsISupports)browser.Window.DomWindow);


                    }

                    catch
                    {
                    }
                }


                #endregion
                bookmarkCheck();

                #region Page Loding Completed
                if (loadingCompletedEvent != null)
                    loadingCompletedEvent(true);
                #endregion

                #region Highlight/Note logic

                if (!prevClicked)
                    ShowHighlightsAndNotesForCurrentPageHLArray();

                #endregion

                #region for Search

                if (!string.IsNullOrWhiteSpace(OfflineModel.Instance.currentSearch))
                {
                    searchHighlight(OfflineModel.Instance.currentSearch);
                    GotoIdLocation(OfflineModel.Instance.currentSearchIndex.ToString() + "SEARCH");
                }

                #endregion


                #region Calculating pages for swipe mode

                if (isNeedPageCalculation && OfflineModel.Instance.epubSwipeMode)
                {
                    isNeedPageCalculation = false;
                    if (SliderShowing != null)
                        SliderShowing(false);
                    PageCalculation();
                }


                #endregion

                if (isFirstinScrollMode)
                {
                    if (documentLoadedEvent != null)
                        documentLoadedEvent();
                }
                if (fromToc)
                {
                    fromToc = false;
                    HistoryChecking();
                }
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    //Caching pages
                    try
                    {
                        if (OfflineModel.Instance.epubPageList.Count > 0)
                        {
                            OfflineModel.Instance.epubPageList[chapter] = pages;
                            if ((ReaderViewModel.Instance.font == null)
                                || (ReaderViewModel.Instance.font == ""))
                                ReaderViewModel.Instance.font = "Gandhi Serif";
                            ReadyPages.Add(new PageCalculateEventArgs()
                            {
                                AppWidth = Application.Current.MainWindow.ActualWidth,
                                AppHeight = Application.Current.MainWindow.ActualHeight,
                                BrowserWidth = gridWeb.ActualWidth,
                                BrowserHeight = gridWeb.ActualHeight,
                                Font = ReaderViewModel.Instance.font,
                                Margin = OfflineModel.Instance.epubMargin,
                                ZoomIndex = OfflineModel.Instance.ePubZoomIndex,
                                ListOfChapter = OfflineModel.Instance.epubPageList,
                                MaxPage = OfflineModel.Instance.epubPageList.Sum(),
                                MaxChapter = OfflineModel.Instance.epubPageList.Count,
                                IsBusy = false,
                                IsErrorOccured = false
                            });
                            if (documentLoadedEvent != null)
                                documentLoadedEvent();
                            if (SliderShowing != null)
                                SliderShowing(true);
                        }
                    }
                    catch (Exception exc)
                    {
                    }
                }
                try
                {
                    using (var context1 = new AutoJSContext(browser.Window))
                    {
                        context1.EvaluateScript("addEventToTriggerControls();", (nsISupports)browser.Window.DomWindow);
                    }
                }
                catch (Exception es3) { }

            }
        }

        #endregion

        #endregion

        #region Custom Fuctions
        private void HistoryChecking()
        {
            ReaderView rv = (ReaderView)((Grid)((Grid)((Grid)((Grid)((Grid)((Document)((Grid)((Grid)this.Parent).Parent).Parent).Parent).Parent).Parent).Parent).Parent).Parent;

            if (OfflineModel.Instance.epubSwipeMode && OfflineModel.Instance.epubPageList.Count > 0)
            {
                int pageNo = 0;
                pageNo = Convert.ToInt32(rv.rbottombar.TxtChapterOf);
                while (true)
                {
                    if ((OfflineModel.Instance.epubHistory.Count > 0) &&
                        OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].pageNo == pageNo)
                    {
                        OfflineModel.Instance.epubHistory.RemoveAt(OfflineModel.Instance.epubHistory.Count - 1);
                        continue;
                    }
                    break;
                }
                if (OfflineModel.Instance.epubHistory.Count == 0)
                {
                    rv.rbottombar.backtochapterLabel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rv.rbottombar.backtochapterLabel.Visibility = Visibility.Visible;
                    rv.rbottombar.backtochapter.Text =
                        OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].pageNo.ToString();
                    rv.rbottombar.backtochapterLabel.Tag = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1];
                }
            }
            else if (!OfflineModel.Instance.epubSwipeMode)
            {
                int chapterno = 0;
                chapterno = Convert.ToInt32(rv.rbottombar.TxtChapterOf);
                while (true)
                {
                    if ((OfflineModel.Instance.epubHistory.Count > 0) &&
                        OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].chapterNo == chapterno)
                    {
                        OfflineModel.Instance.epubHistory.RemoveAt(OfflineModel.Instance.epubHistory.Count - 1);
                        continue;
                    }
                    break;
                }
                if (OfflineModel.Instance.epubHistory.Count == 0)
                {
                    rv.rbottombar.backtochapterLabel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rv.rbottombar.backtochapterLabel.Visibility = Visibility.Visible;
                    rv.rbottombar.backtochapter.Text =
                        OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].chapterNo.ToString();
                    rv.rbottombar.backtochapterLabel.Tag = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1];
                }
            }
        }
        /// <summary>
        /// Scrolling to next page
        /// </summary>
        /// <returns>If the Next page is going to the out of currentchapter(End) true else false</returns>
        public bool nextPage()
        {
            #region Remove Tooltip/Edit
            RemoveAllRageInPage();
            #endregion
            prevClicked = false;
            GeckoElement root = browser.Document.DocumentElement;

            if (scrollValue < pages)
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    if (browser.Document.DocumentElement != null)
                    {
                        double scrollX = ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width * (scrollValue);
                        browser.Window.ScrollTo(Convert.ToInt32(scrollX), 0);
                        scrollValue++;


                        double startPosition = (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width + OfflineModel.Instance.epubMargin) * (scrollValue);
                        OfflineModel.Instance.startOffset = startPosition / ((GeckoDomDocument)(browser.Document)).DocumentElement.ScrollWidth;
                        if (OfflineModel.Instance.startOffset >= 1)
                        {
                            OfflineModel.Instance.endOffset = 1;
                            OfflineModel.Instance.startOffset = 1;
                        }
                        else
                        {
                            double endPosition = (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width + OfflineModel.Instance.epubMargin) * (scrollValue + 1);
                            OfflineModel.Instance.endOffset = endPosition / ((GeckoDomDocument)(browser.Document)).DocumentElement.ScrollWidth;
                        }
                    }
                }
                else
                {
                    // Scroll mode adds the fractional offset kept from a paragraph bookmark. The
                    // result is converted to a 32-bit integer.
                    browser.Window.ScrollTo(0, Convert.ToInt32(browser.Height * (scrollValue + scrollFloatValue)));
                    scrollValue++;
                }
                return false;
            }
            else
            {
                OfflineModel.Instance.startOffset = 0;
                OfflineModel.Instance.endOffset = 1;
                scrollValue = 1;
                return true;
            }


        }

        /// <summary>
        /// Scrolling to previous page
        /// </summary>
        /// <returns>If the previous page is going to the out of currentchapter(Begin) true else false</returns>
        public bool prevPage()
        {
            #region Remove Tooltip/Edit
            RemoveAllRageInPage();
            #endregion

            if (scrollValue > 1)
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    scrollValue -= 2;
                    browser.Window.ScrollTo(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width * scrollValue, 0);
                    scrollValue++;




                    double startPosition = (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width + OfflineModel.Instance.epubMargin) * (scrollValue - 1);
                    OfflineModel.Instance.startOffset = startPosition / ((GeckoDomDocument)(browser.Document)).DocumentElement.ScrollWidth;
                    if (OfflineModel.Instance.startOffset >= 1)
                    {
                        OfflineModel.Instance.endOffset = 1;
                        OfflineModel.Instance.startOffset = 1;
                    }
                    else
                    {
                        double endPosition = (((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width + OfflineModel.Instance.epubMargin) * scrollValue;
                        OfflineModel.Instance.endOffset = endPosition / ((GeckoDomDocument)(browser.Document)).DocumentElement.ScrollWidth;
                    }
                }
                else
                {
                    scrollValue -= 2;
                    browser.Window.ScrollTo(0, ((GeckoDomDocument)browser.Document).DocumentElement.ClientHeight * scrollValue);

                    scrollValue++;
                }
                return false;
            }
            else
            {
                OfflineModel.Instance.endOffset = 1;
                OfflineModel.Instance.startOffset = 0;
                prevClicked = true;
                scrollValue = 1;
                return true;
            }

        }

        /// <summary>
        /// Redirect to last
        /// </summary>
        public void lastPage()
        {
            try
            {
                if (OfflineModel.Instance.epubSwipeMode)
                    browser.Window.ScrollTo(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width * pages, 0);
                else
                    browser.Window.ScrollTo(0, ((GeckoDomDocument)browser.Document).DocumentElement.ClientHeight * pages);
                scrollValue = pages;

            }
            catch { }



        }

        /// <summary>
        /// Redirect to specific page number
        /// </summary>
        /// <param name="pagenumber">page number</param>
        public void gotoPage(int pagenumber)
        {
            scrollValue = pagenumber;
            nextPage();
        }
        #endregion

        #region Load the page on chapter transition
        void browser_Load(object sender, DomEventArgs e)
        {
            Console.WriteLine("browser_Load");
        }

        /// <summary>
        /// function to load the page  
        /// </summary>
        public void loadPage(int chapterno)
        {

            RemoveAutoContext();
            if (EPUBModel.Instance.DictChapters.Count == 0) { }

            else
            {
                chapter = (chapterno < 0 || chapterno >= EPUBModel.Instance.DictChapters.Count) ? 1 : chapterno;
                Console.WriteLine(OfflineModel.Instance.curEPubChapter);
                gridWeb.Visibility = Visibility.Hidden;


                isDocumentLoaded = false;

                if (gridWeb.Children.Contains(host) == false)
                {
                    gridWeb.Children.Add(host);
                }
                DeleteImageDirectory();
                CopyImages(chapter);
                string loadHtml = "";
                EPUBModel.Instance.rootDirectory = rootDirPath;

                loadHtml = EPUBModel.Instance.DictChapters.ElementAt(chapter).Value;
                browser.LoadHtml(loadHtml, rootDirPath);
                if (isFirstinScrollMode)
                {
                    if (documentLoadedEvent != null)
                        documentLoadedEvent();
                }
            }


        }
        #endregion

        #region Handle MathML chapterContent

        private void processMathML(GeckoHtmlElement head)
        {
            GeckoElementCollection mathTags = browser.Document.GetElementsByTagName("math");
            if (mathTags.Length > 0)
            {
                GeckoElement jsMathJax;
                jsMathJax = browser.Document.CreateElement("script");
                jsMathJax.SetAttribute("type", "text/javascript");
                jsMathJax.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory + "/js/MathJax.js");

                head.AppendChild(jsMathJax);
            }
        }

        #endregion

        private void applyClassOnParagraph()
        {
            GeckoElementCollection pTags = browser.Document.GetElementsByTagName("p");

            for (int i = 0; i < pTags.Length; i++)
            {
                GeckoHtmlElement p = pTags[i];
                GeckoAttribute att = browser.Document.CreateAttribute("class");
                string className = "IPCPGMAPPER_" + (i + 1).ToString();
                if (p.HasAttribute("class"))
                {
                    className += " " + p.GetAttribute("class");
                }
                att.Value = className;
                p.SetAttributeNode(att);
            }
        }

        #region Calculate page for Each chapter(for swiping mode only)

        public void PageCalculation()
        {
            if (pageCal == null)
            {
                ReadyPages = new ObservableCollection<PageCalculateEventArgs>();
                pageCal = new PageInfo(this);
                PageInfo.CalcualteCompletedEvent += new PageInfo.CalcualteCompleted(PageCal_CalcualteCompletedEvent);
                pageCal.Calculate();
            }
            else
            {
                pageCal.StopCalculation();
                while (!pageCal.Disposed)
                {
                }
                if (pageCal.Disposed)
                {
                    if ((ReaderViewModel.Instance.font == null)
                        || (ReaderViewModel.Instance.font == ""))
                        ReaderViewModel.Instance.font = "Gandhi Serif";
                    PageCalculateEventArgs e = ReadyPages.Where(x => x.AppWidth == Application.Current.MainWindow.ActualWidth && x.AppHeight == Application.Current.MainWindow.ActualHeight && x.BrowserWidth == gridWeb.ActualWidth && x.BrowserHeight == gridWeb.ActualHeight
                                                                    && x.Font != null && x.Font.Equals(ReaderViewModel.Instance.font, StringComparison.OrdinalIgnoreCase) && x.Margin == OfflineModel.Instance.epubMargin && x.ZoomIndex == OfflineModel.Instance.ePubZoomIndex).LastOrDefault();
                    if (e == null)
                    {
                        pageCal.Initialize(this);
                        PageInfo.CalcualteCompletedEvent += new PageInfo.CalcualteCompleted(PageCal_CalcualteCompletedEvent);
                        pageCal.Calculate();
                    }
                    else
                    {
                        EventsGeneratesforSuccessfulCalculation(e);
                    }
                }
            }
        }

        void PageCal_CalcualteCompletedEvent(PageCalculateEventArgs e)
        {
            if (!e.IsErrorOccured)
            {
                ReadyPages.Add(e);
                EventsGeneratesforSuccessfulCalculation(e);
            }
            else
            {
                PageRecalculation();
            }

            if(isSizeChanged && OfflineModel.Instance.epubSwipeMode)
            {
                isSizeChanged = false;
                BrowserReload();
            }
        }

        private void EventsGeneratesforSuccessfulCalculation(PageCalculateEventArgs e)
        {
            OfflineModel.Instance.epubPageList.Clear();
            OfflineModel.Instance.epubPageList.AddRange(e.ListOfChapter);
            isNeedPageCalculation = false;
            DeleteImageDirectory();
            CopyImages(chapter);
            int temScrollPos = GetCurrentSwipePage();
            if (SliderShowing != null)
                SliderShowing(true);
            if (documentLoadedEvent != null)
                documentLoadedEvent();
            bookmarkCheck();
            BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);

        }

        #endregion

        #region Image copying to its path
        private void CopyImages(int ch)
        {
            if (EPUBModel.Instance.tocType != "adv")
            {
                try
                {
                    var find = EPUBModel.Instance.HtmlImages.Where(x => x.ChapterNo == ch);
                    if (find.Count() == 0) return;
                    imageDirectory = Path.GetDirectoryName(find.ElementAt(0).ReferencePath);

                    if (!Directory.Exists(imageDirectory))
                        Directory.CreateDirectory(imageDirectory);
                    foreach (var single in find)
                    {
                        using (var fileStream = File.OpenWrite(single.ReferencePath))
                        {
                            foreach (var imageContent in single.ImageHtml.ToArray())
                            {
                                fileStream.WriteByte(imageContent);
                            }
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// To delete the image directory
        /// </summary>
        public static void DeleteImageDirectory()
        {
            if (EPUBModel.Instance.tocType != "adv")
            {
                if (PageInfo.IsBusy)
                    return;
                try
                {
                    if (Directory.Exists(Path.GetDirectoryName(EPUBModel.Instance.HtmlImages.FirstOrDefault().ReferencePath)))
                    {
                        Directory.Delete(Path.GetDirectoryName(EPUBModel.Instance.HtmlImages.FirstOrDefault().ReferencePath), true);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("DeleteImageDirectory :: " + ex.Message);
                }
            }
        }
        #endregion
        #region Font/Margin/ChangePage changes

        /// <summary>
        /// Font change on chapter page refresh
        /// </summary>
        internal void fontChange(string font)
        {


            GeckoBodyElement gb = browser.Document.Body as GeckoBodyElement;
            if (string.IsNullOrEmpty(font))
                return;
            if (font == "Default" || font == "")
                font = "null";
            try
            {

                using (var context = new AutoJSContext(browser.Window))
                {
                    Console.WriteLine(commonStyle.GetAttributeNode("body")?.ToString() ?? "");
                    JsVal result = context.EvaluateScript("addCSSRule('*', 'font-family:" + font + " !important;');", (nsISupports)browser.Window.DomWindow);
                    ShowHighlightsAndNotesForCurrentPageHLArray();
                }
            }

            catch (Exception exe)
            {

                string style = gb.Style.CssText;
                style = style + "font-family:" + font;
                gb.Style.CssText = style;
            }
            try
            {
                GeckoElement root = browser.Document.DocumentElement;
                if (OfflineModel.Instance.epubSwipeMode)
                    pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollWidth) / Convert.ToDouble(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width)));
                else
                    pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollHeight) / Convert.ToDouble(browser.Height)));
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
                }
            }
            catch { }
        }

        /// <summary>
        /// Method on margin change
        /// </summary>
        internal void marginChange(ePubMargin _margin)
        {
            //Actionspost margin change
            MarginChanged = true;
            Margin = _margin;
            try
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    double left = System.Math.Abs(browser.Document.Body.ClientRects[0].X);
                    double width = browser.Document.Body.OffsetWidth;
                    EpubPagePercentage = (left / width) * 100;
                }
                else
                {
                    double top = System.Math.Abs(browser.Document.Body.ClientRects[0].Y);
                    double height = browser.Document.Body.OffsetHeight;
                    EpubPagePercentage = (top / height) * 100;
                }
            }
            catch
            {
            }
            isNeedPageCalculation = true;
            loadPage(chapter);
            
            if (!OfflineModel.Instance.epubSwipeMode)
                BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
        }

        /// <summary>
        /// Method to bring browser into SWIPNG MODE
        /// </summary>
        internal void swipeMode()
        {
            OfflineModel.Instance.epubSwipeMode = true;
            loadPage(chapter);
            if (isNeedPageCalculation)
            {
                if (SliderShowing != null)
                    SliderShowing(false);
            }
            else
            {
                if (SliderShowing != null)
                    SliderShowing(true);
            }
            BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
        }

        /// <summary>
        /// Method to bring browser into scroll mode
        /// </summary>
        internal void scrollMode()
        {
            OfflineModel.Instance.epubSwipeMode = false;
            loadPage(chapter);
            if (SliderShowing != null)
                SliderShowing(true);
            BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);

        }
        internal void SetZoom()
        {
            int actualZoom = 100 + (OfflineModel.Instance.ePubZoomIndex * 10);
            Console.WriteLine("ZoomIndex::" + OfflineModel.Instance.ePubZoomIndex.ToString() + ":Zoom Value:" + actualZoom.ToString());

            GeckoBodyElement gb = browser.Document.Body as GeckoBodyElement;
            using (var context = new AutoJSContext(browser.Window))
            {
                try
                {
                    JsVal result = context.EvaluateScript("addCSSRule('*', 'font-size: " +
                                                            actualZoom.ToString() + "% !important;');"
                                                        , (nsISupports)browser.Window.DomWindow);
                    result = context.EvaluateScript("addCSSRule('*', 'line-height: 100% !important;');"
                                                         , (nsISupports)browser.Window.DomWindow);

                    if (!OfflineModel.Instance.epubSwipeMode)
                        ShowHighlightsAndNotesForCurrentPageHLArray();

                }

                catch (Exception exe)
                {
                }
            }
            GeckoElement root = browser.Document.DocumentElement;
            if (OfflineModel.Instance.epubSwipeMode)
                pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollWidth) / Convert.ToDouble(((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width)));
            else
                pages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(root.ScrollHeight) / Convert.ToDouble(browser.Height)));
            if (!OfflineModel.Instance.epubSwipeMode)
            {
                BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
            }

        }


        #endregion

        #region Get Text Between
        /// <summary>
        /// Text manipulation
        /// </summary>
        /// <param name="strSource">source</param>
        /// <param name="strStart">start</param>
        /// <param name="strEnd">end</param>
        /// <param name="strReplace">replace</param>
        /// <returns></returns>
        public string ReplaceBetween(string strSource, string strStart, string strEnd, string strReplace)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End, Length;
                string SourceBetween;
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                SourceBetween = strSource.Substring(Start, End - Start);
                Length = End - Start;
                return "";
            }
            else
                return string.Empty;

        }

        /// <summary>
        /// Returns the text between the first strStart and the following strEnd
        /// </summary>
        public string getBetween(string strSource, string strStart, string strEnd)
        {
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;

                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return strSource.Substring(Start, End - Start);
            }
            else
                return "";
        }

        #endregion

        #region Page Re-calculation, in case of Event exception
        public void PageRecalculation()
        {
            if (OfflineModel.Instance.epubSwipeMode)
            {
                if (SliderShowing != null)
                    SliderShowing(false);
                PageCalculation();
            }
        }
        #endregion

        #region Navigation(DOM Events)

        #region add Event Listener
        private void addListener()
        {


            browser.DomClick += new EventHandler<DomMouseEventArgs>(browser_DomClick);
            browser.DomMouseUp += new EventHandler<DomMouseEventArgs>(browser_DomMouseUp);
            browser.DomMouseDown += new EventHandler<DomMouseEventArgs>(browser_DomMouseDown);
            browser.DomMouseOut += new EventHandler<DomMouseEventArgs>(browser_DomMouseOut);
            browser.DomMouseOver += new EventHandler<DomMouseEventArgs>(browser_DomMouseOver);
            browser.DomMouseScroll += new EventHandler<DomMouseEventArgs>(browser_DomMouseScroll);
            browser.DomKeyDown += new EventHandler<DomKeyEventArgs>(browser_DomKeyDown);
            browser.DomKeyUp += new EventHandler<DomKeyEventArgs>(browser_DomKeyUp);
        }

        #endregion

        #region KeyEvent Handling

        void browser_DomKeyUp(object sender, DomKeyEventArgs e)
        {
            GeckoElement elem = e.Target.CastToGeckoElement();
            GeckoHtmlElement element = elem as GeckoHtmlElement;
            if (element.Id != "txtDescription")
                return;
            string value = ((GeckoTextAreaElement)browser.Document.GetElementById("txtDescription")).Value;
            try
            {
                if (value.Trim() != string.Empty)
                {
                    if ((GeckoButtonElement)browser.Document.GetElementById("btnSave") != null)
                    {
                        ((GeckoButtonElement)browser.Document.GetElementById("btnSave")).Disabled = false;
                    }
                }
                else
                {
                    if ((GeckoButtonElement)browser.Document.GetElementById("btnSave") != null)
                    {
                        ((GeckoButtonElement)browser.Document.GetElementById("btnSave")).Disabled = true;
                    }
                }
            }
            catch { }
            try
            {
                if (value.Trim() != string.Empty)
                {
                    if ((GeckoButtonElement)browser.Document.GetElementById("btnUpdate") != null)
                    {
                        ((GeckoButtonElement)browser.Document.GetElementById("btnUpdate")).Disabled = false;
                    }
                }
                else
                {
                    if ((GeckoButtonElement)browser.Document.GetElementById("btnUpdate") != null)
                    {
                        ((GeckoButtonElement)browser.Document.GetElementById("btnUpdate")).Disabled = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// action done on KeyDown event
        /// </summary>
        void browser_DomKeyDown(object sender, DomKeyEventArgs e)
        {
            if (e.CtrlKey && (uint)e.KeyCode == KeyInterop.VirtualKeyFromKey(Key.C))
            {
                e.PreventDefault();
                return;
            }
            if (e.KeyCode==27)//Esc Key used to Escape from Fullscreen mode
            {
                var r = ((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0] as ReaderView;
                if (r != null && r.rtoolbar.btnScreen.IsChecked == true)
                {
                    this.RaiseEvent(new RoutedEventArgs(RToolBar.FullScreenEvent, false));
                }
            }
            //Left arrow key
            else if (e.KeyCode == 37)
            {
                if (leftKeyClicked != null)
                {
                    leftArrowClicked = true;
                    leftKeyClicked();
                }

            }
            //Right arrow key
            else if (e.KeyCode == 39)
            {
                if (rightKeyClicked != null)
                    rightKeyClicked();
            }
        }
        #endregion

        #region MouseEvent Handling

        /// <summary>
        /// action done on MouseScroll event
        /// </summary>
        void browser_DomMouseScroll(object sender, DomMouseEventArgs e)
        {
            ReaderModel.Instance.Scrollpoint = browser.Window.ScrollY;
            Console.WriteLine("Scroll value Is :::"+ browser.Window.ScrollY.ToString());
            noteEnable = false;
            #region highlight/Note edit view checks


            while (browser.DomDocument.GetElementById("notepopup_editDiv") != null)
            {
                noteEnable = true;
                break;
            }
            #endregion

            #region highlight/Note save view checks

            while (browser.DomDocument.GetElementById("notePopupDiv") != null)
            {
                noteEnable = true;
                break;
            }

            #endregion

            if (noteEnable == false)
            {
                #region Remove Tooltip/Edit
                RemoveAllRageInPage();
                #endregion

                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    if (e.Detail > 0)
                    {
                        browser.Window.ScrollTo(0, browser.Window.ScrollY + 57);
                    }
                    else
                    {
                        browser.Window.ScrollTo(0, browser.Window.ScrollY - 57);
                    }
                    bookmarkCheck();
                    this.RemoveAutoContext();
                }
            }
           
             else
            {

                e.PreventDefault();

                return;

            }

        }

        /// <summary>
        /// Page number (Nearer point) of the book based on current scrollY value.
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSwipePage()
        {
            int arrRectCount = 0;
            try
            {
                arrRectCount = browser.Document.Body.ClientRects.Count();
                if (arrRectCount > 0)
                {
                    double CalcX = Math.Abs(browser.Document.Body.ClientRects[0].X - 58);
                    double height = browser.Document.Body.OffsetWidth;
                    double percentage = (CalcX / height) * 100;
                    return Convert.ToInt32(pages * (percentage / 100));
                }
                else
                {
                    return 1;
                }
            }
            catch
            {
                return 1;
            }
        }
        public void bookmarkCheck()
        {
            int arrRectCount = 0;
            try
            {
                arrRectCount = browser.Document.Body.ClientRects.Count();
            }
            catch
            {
                bookmarkEvent(false);
                return;
            }
            if (arrRectCount > 0)
            {
                double top = Math.Abs(browser.Document.Body.ClientRects[0].Top) - 8;
                OfflineModel.Instance.scrollPosition = top;
                double height = browser.Document.Body.OffsetHeight;
                double divh = browser.Height;

                double left = Math.Abs(browser.Document.Body.ClientRects[0].X - 58);
                double width = browser.Document.Body.OffsetWidth;
                double divw = ((ReaderView)((Offline)System.Windows.Application.Current.MainWindow).ViewGrid.Children[0]).doc.epubsp.browser.Width;
                double startPerc = 0, endPerc = 0;

                if (OfflineModel.Instance.epubSwipeMode)
                {
                    startPerc = (left / width) * 100;
                    endPerc = ((left + divw) / width) * 100;
                }
                else
                {
                    startPerc = (top / height) * 100;
                    startPerc = Convert.ToDouble(string.Format("{0:0.00}", startPerc));
                    endPerc = ((top + divh) / height) * 100;
                    endPerc = Convert.ToDouble(string.Format("{0:0.00}", endPerc));
                }
                if (startPerc < 0)
                    startPerc = 0;
                if (endPerc > 100)
                    endPerc = 100;
                IEnumerable<Bookmark> temp = BookmarkViewModel.Instance.BookmarkArrColl.Where(X => X.opf_id ==
                EPUBModel.Instance.Spine.ElementAt(ReaderViewModel.Instance.currPageIndex).Value.ID);
                ObservableCollection<Bookmark> arr = new ObservableCollection<Bookmark>(temp);
                bool isExist = false;
                if (arr.Count > 0)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        Bookmark item = arr[i];
                        if (item.act_bkmark != "")
                        {
                            string[] splittedBm = item.act_bkmark.Split('|');
                            if (splittedBm.Length == 1)
                            {
                                GeckoElementCollection pList = browser.Document.GetElementsByTagName("p");
                                int temlen = 0;
                                string bookMark = splittedBm[0].ToString();

                                foreach (GeckoHtmlElement p in pList)
                                {
                                    temlen++;
                                    if (p.ClassName == bookMark || (p.ClassName.IndexOf(bookMark + " ") != -1))
                                    {
                                        if (OfflineModel.Instance.epubSwipeMode)
                                        {
                                            if (p.ClientRects[0].X + left > left && p.ClientRects[0].X + left < left + divw)
                                            {
                                                isExist = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (p.OffsetTop > top && p.OffsetTop < (top + p.OffsetHeight + 40))
                                            {
                                                isExist = true;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }//New Methodology for Epub Book marking
                            else
                            {
                                double start = Convert.ToDouble(splittedBm[0]) + 0.1;
                                double endR = 0, resrt = 0, endP = 0;
                                if (OfflineModel.Instance.epubSwipeMode)
                                {
                                    endR = (width * (start / 100));
                                    resrt = endR + divw;
                                    endP = ((resrt / width) * 100) - 0.2;
                                }
                                else
                                {
                                    endR = (height * (start / 100));
                                    resrt = endR + divh;
                                    endP = ((resrt / height) * 100) - 0.2;
                                }
                                if (endP > 100)
                                    endP = 100;
                                if ((startPerc <= start && endPerc >= start) ||
                                     (startPerc <= endP && endPerc >= endP))
                                {
                                    isExist = true;
                                }
                            }
                        }
                    }
                }
                if (isExist)
                    bookmarkEvent(true);
                else
                    bookmarkEvent(false);
            }
        }
        /// <summary>
        /// action done on MouseOver event
        /// </summary>
        void browser_DomMouseOver(object sender, DomMouseEventArgs e)
        {

        }

        /// <summary>
        /// action done on MouseDown event
        /// </summary>
        void browser_DomMouseDown(object sender, DomMouseEventArgs e)
        {
           
            RemoveAutoContext();
            
            //Highlight/Note Edit Check for mousedown
            try
            {
                ClarifyHtmlIds((GeckoHtmlElement)e.Target.CastToGeckoElement(), e);
            }
            catch (Exception exec)
            {
            }

        }
        private void browser_DomMouseUp(object sender, DomMouseEventArgs e)
        {
            Console.WriteLine("MouseUp");
            GeckoElement elem = e.Target.CastToGeckoElement();
            GeckoHtmlElement element = elem as GeckoHtmlElement;
            GeckoSelection s = browser.Window.Selection;
            if (browser.Window.Selection.RangeCount >= 1)
            {
                if (browser.Window.Selection.GetRangeAt(0).BoundingClientRect.Width != 0)
                {

                    currentHtmlElement = element;
                    string[] splits = null;
                    try
                    {
                        splits = element.ClassName.Split(' ', '_');
                    }
                    catch (Exception exec)
                    {
                        return;
                    }
                    string selectedText = browser.Window.Selection.GetRangeAt(0).CloneContents().TextContent.Trim();
                    if (splits.Length == 3 && ((splits[1] == "nt") || (splits[1] == "hl")))
                    {
                        EpubHighlightModel obj = SaveHighlightViewModel.Instance.CurrentPageHLArray.FirstOrDefault(x => ((x.type == "N" || x.type == "H") && x.highlightText == browser.Window.Selection.GetRangeAt(0).CloneContents().TextContent.Trim() && x.highlightId == Convert.ToInt32(splits[2].ToString())));
                    }
                    else
                    {
                        popUpMenuItem.CurrentView = "";
                        ShowAutoContext();
                    }
                }
                else
                    RemoveAutoContext();
            }
            Console.WriteLine("MouseUp");
        }

        bool IsExistingHLNT(GeckoHtmlElement item, GeckoSelection select)
        {
            //Check Text is Highlighted or not
            string[] myArray = item.ClassName.Split(new char[] { ' ', '_' });

            bool IsHlNt = false;
            if (myArray != null)
            {
                try
                {
                    if ("gr" == myArray[1].ToLower())
                    {
                        item.ClassName = "";
                        return false;
                    }

                    else if ("hl" == myArray[1].ToLower() || "nt" == myArray[1].ToLower()) //hl  and nt classes
                    {
                        return true;
                    }
                }
                catch { }
            }

            if (IsHlNt)
            {
                if (select.ContainsNode(item, true) || select.ContainsNode(item, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the highlight/note nodes below the given node
        /// </summary>
        private List<GeckoNode> NodeListOf(GeckoNode gknd)
        {
            if (!gknd.HasChildNodes)
            {
                if (IsHLNTClass(gknd))
                {
                    ListOfGeckoNode.Add(gknd);
                }
            }
            foreach (GeckoNode item in gknd.ChildNodes)
            {
                if (IsHLNTClass(item))
                {
                    ListOfGeckoNode.Add(item);
                }

                if (item.HasChildNodes)
                {
                    NodeListOf(item);
                }
            }

            return ListOfGeckoNode;
        }

        private bool IsHLNTClass(GeckoNode item)
        {
            if (item is GeckoHtmlElement)
            {
                if (!string.IsNullOrEmpty(((GeckoHtmlElement)item).ClassName))
                {
                    string classname = ((GeckoHtmlElement)item).ClassName;
                    string[] myArray = classname.Split(new char[] { ' ', '_' });

                    if (myArray != null)
                    {
                        try
                        {
                            if ("gr" == myArray[1].ToLower())
                            {
                                RemoveSelection();
                                return false;
                            }

                            else if ("hl" == myArray[1].ToLower() || "nt" == myArray[1].ToLower())
                            {
                                return true;
                            }
                        }
                        catch { return false; }
                    }
                }
            }
            else
            {
                return false;
            }
            return false;

        }

        private void OnSelectionChangeHtml()
        {
            browser.Window.Selection.RemoveAllRanges();
            browser.Window.Selection.AddRange(range);
            if (isShownUpdateNote)
            {
           
            }
            else
            {
                try
                {
                    GeckoNodeCollection nodes = (browser.Document).GetElementsByClassName("highlight gr");
                    for (int i = 0; i < nodes.Length; i++)
                    {
                        GeckoHtmlElement element = (nodes[i] as GeckoHtmlElement);
                        GeckoAttribute att = browser.Document.CreateAttribute("style");
                        string style = "border-Bottom : 0px solid #0000FF !important; ";

                        style += "background-color : #2EA0FF !important;";
                        style += "color : #FFFFFF !important;";

                        att.Value = style;
                        element.SetAttributeNode(att);
                    }
                }
                catch (Exception ex)
                { }
            }
        }

        /// <summary>
        /// action done on MouseOut event
        /// </summary>
        void browser_DomMouseOut(object sender, DomMouseEventArgs e)
        {

        }

        private void ShowAutoContext()
        {
            if ((isShownSaveNote || isShownUpdateNote)
                || (!OfflineModel.Instance.noteFeautureEnabled
               && !OfflineModel.Instance.highlightFeautureEnabled
               && !OfflineModel.Instance.copyFeautureEnabled))
            {
                return;
            }
            else
            {
                range = browser.Window.Selection.GetRangeAt(0);
                selectedText = browser.Window.Selection.GetRangeAt(0).CloneContents().TextContent.Trim();
                RemoveAutoContext();

                popupX = (browser.RectangleToScreen(browser.Window.Selection.GetRangeAt(0).BoundingClientRect).Right
                    - ((browser.RectangleToScreen(browser.Window.Selection.GetRangeAt(0).BoundingClientRect).Width) / 2))-100;
                popupY = browser.RectangleToScreen(browser.Window.Selection.GetRangeAt(0).BoundingClientRect).Top;



                if (popUpMenuItem.CurrentView == "EditHighlightView")
                {
                    popupX = (browser.RectangleToScreen(browser.Window.Selection.GetRangeAt(0).BoundingClientRect).Right
                   - ((browser.RectangleToScreen(browser.Window.Selection.GetRangeAt(0).BoundingClientRect).Width) / 2))-150;
                    popUpMenuItem.toNoteColumn.Width = new GridLength(35);
                    popUpMenuItem.deleteColumn.Width = new GridLength(35);
                    popUpMenuItem.editHighlightWindow(SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color);
                }
                else
                {
                    toHighlight = false;
                    popUpMenuItem.toNoteColumn.Width = new GridLength(0);
                    popUpMenuItem.deleteColumn.Width = new GridLength(0);
                }

                popUp1.IsOpen = true;
                popUp1.HorizontalOffset = popupX;
                popUp1.VerticalOffset = popupY - highlightGrid.ActualHeight;
                contextMenuDisplaying = true;
            }
        }

        public void RemoveAutoContext()
        {
            popUp1.IsOpen = false;
            contextMenuDisplaying = false;
        }

        /// <summary>
        /// action done while the pop up menu items are clicked
        /// </summary>
        void popUpMenuItem_PopupClickedEvent(object sender, EventArgs e)
        {
            string methodName = (sender as TextBlock).Name;
            if (methodName == "Note")
            {
                isShownUpdateNote = false;
                isShownSaveNote = true;
                ShowNotePopup();
            }
            else if (methodName == "Highlight")
            {
                if (SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color == null)
                {
                    OfflineModel.Instance.epubhilightColor = "#ffff55";
                }
                else
                {
                    switch (SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color.ToLower())
                    {
                        case "#dfbdf9":
                            OfflineModel.Instance.epubhilightColor = "#dfbdf9";
                            break;

                        case "#ff0000":
                            OfflineModel.Instance.epubhilightColor = "#ff0000";
                            break;

                        case "#91ec88":
                            OfflineModel.Instance.epubhilightColor = "#91ec88";
                            break;

                        case "#78b4f3":
                            break;

                        case "#ffff55":
                            OfflineModel.Instance.epubhilightColor = "#ffff55";
                            break;
                        case "underline":
                            OfflineModel.Instance.epubhilightColor = "underline";
                            break;
                        default:
                            OfflineModel.Instance.epubhilightColor = "#ffff55";
                            break;
                    }
                }
                try
                {
                    using (var context = new AutoJSContext(browser.Window))
                    {
                        //application of highlight
                        browser.Window.Selection.RemoveAllRanges();
                        browser.Window.Selection.AddRange(range);
                        JsVal result = context.EvaluateScript("Hilite.getNodesInDocument('" + browser.Document + "', 'gr');", (nsISupports)browser.Window.DomWindow);

                        if (result.ToString() != "invalid: no text")
                        {
                            hilightVal = result.ToString();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                catch { }

                SaveHighlightViewModel.Instance.saveEpubHighlight(selectedText, hilightVal, EpubHighlightEvent.SAVE_HILIGHT_COODS.Value);
                ApplyEPUBHighlightsAndNotesforSaved();
                browser.Window.Selection.RemoveAllRanges();
                popUp1.InvalidateVisual();
                popUpMenuItem.CurrentView = "EditHighlightView";
                popUpMenuItem.toNoteColumn.Width = new GridLength(35);
                popUpMenuItem.deleteColumn.Width = new GridLength(35);
                popUpMenuItem.editHighlightWindow(OfflineModel.Instance.epubhilightColor);
                popUp1.IsOpen = true;
                popUp1.HorizontalOffset = popupX-50;
                popUp1.VerticalOffset = popupY - highlightGrid.ActualHeight;
                contextMenuDisplaying = true;

                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.HIGHLIGHTADD);
                    CCRInsightCall(ScholarInsightType.HIGHLIGHTSAVE);
                }
            }
            else if (methodName == "Copy")
            {
                System.Windows.Clipboard.SetText(selectedText);
                browser.Window.Selection.RemoveAllRanges();
                RemoveAutoContext();
            }
        }

        private void DeleteNoteandHighlights()
        {
            SaveHighlightViewModel.Instance.deleteEpubHighlightFromDB(SaveHighlightViewModel.Instance.SelectedHLObj.type, SaveHighlightViewModel.Instance.SelectedHLObj.highlightId, EpubHighlightEvent.EPUB_HIGHLIGHT_DELETESELECTED.Value);
            try
            {
                ((GeckoNode)browser.Document.Body).RemoveChild((GeckoNode)((GeckoDomDocument)browser.Document).GetElementById("highlight nt_" + SaveHighlightViewModel.Instance.SelectedHLObj.highlightId.ToString() + "_ico"));
            }
            catch (Exception exw)
            {
            }

            try
            {
                deleteEpubHighlight(SaveHighlightViewModel.Instance.SelectedHLObj.highlightId.ToString());
            }
            catch (Exception ex)
            {
            }
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.NOTEDELETE);
            }
        }
        private void SaveNote(Dictionary<string, string> val)
        {
            if (val != null)
            {
                SaveHighlightViewModel.Instance.saveEpubNote(val, EpubHighlightEvent.SAVE_EPUB_NOTES_COODS.Value);
                ApplyEPUBHighlightsAndNotesforSaved();
            }
        }
        private void UpdateNote(Dictionary<string, string> val)
        {
            if (val == null)
                return;
            if(!(val["NoteDecs"] == string.Empty))
            SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription = val["NoteDecs"];
            if(!(val["NoteHlColor"] == string.Empty))
            SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = val["NoteHlColor"];
            if (string.IsNullOrEmpty(val["NoteDecs"].Trim()))
            {
                SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription = string.Empty;
                SaveHighlightViewModel.Instance.SelectedHLObj.type = "H";
                SaveHighlightViewModel.Instance.editEpubHighlightColor(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_NOTE_EDITADDHIGHLIGHT.Value);

            }
            else
            {
                SaveHighlightViewModel.Instance.SelectedHLObj.type = "N";
                SaveHighlightViewModel.Instance.editEpubNote(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_HIGHLIGHT_EDITADDNOTE.Value);
            }
            ApplyEPUBHighlightsAndNotesforSelection();
        }
        private void deleteEpubHighlight(string hid)
        {
            try
            {
                if (isDocumentLoaded)
                {
                    using (var context = new AutoJSContext(browser.Window))
                    {
                        context.EvaluateScript("Hilite.removeHilite('', '" + hid + "');", (nsISupports)browser.Window.DomWindow);
                    }
                }
            }
            catch { }
        }

      
        /// <summary>
        /// action done on Click event
        /// </summary>
        void browser_DomClick(object sender, DomMouseEventArgs e)
        {
            ReaderView.isCitationShown = true;
            ReaderView.isSettingsShown = true;
            if (this.HandleVisibilityEvent != null)
            {
                this.HandleVisibilityEvent(this, EventArgs.Empty);
            }
            GeckoWebBrowser sourceBrowser = sender as GeckoWebBrowser;
            string externalLink = sourceBrowser.StatusText;

            string internalLink = "";
            GeckoElement elem;
            GeckoHtmlElement element;
            if ((sourceBrowser.StatusText != null))//External Link(Quotes)
            {
                string protocolHttp = "http://";
                string protocolWww = "www.";
                string internalText = "file:";
                if (externalLink.IndexOf(protocolHttp) > -1 || externalLink.IndexOf(protocolWww) > -1)
                {
                    Console.WriteLine("Epub External Link Clicked" );
                    e.PreventDefault();
                    Uri webLink;
                    if (TryGetWebLink(externalLink, out webLink))
                    {
                        System.Diagnostics.Process.Start(webLink.AbsoluteUri);
                    }
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.EXTERNALLINK);
                    }
                }
                else if (externalLink.IndexOf(internalText) > -1)
                {
                    Console.WriteLine("Epub Internal Link Clicked");
                    e.PreventDefault();
                    internalLink = externalLink;
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.INTERNALLINK);
                    }
                }
                try
                {
                    string[] myArray = ((GeckoHtmlElement)((DomEventArgs)e).Target.CastToGeckoElement()).ClassName.Split(new char[] { ' ', '_', '_' });
                    Console.WriteLine("IPCPGMAPPER" + myArray.Length);
                    if (myArray.Length > 3)
                    {
                        if (myArray[3] == "ico" && myArray[1] == "nt")
                        {
                            //Epub Image bullets Id handling(Editing highlight/note)
                            e.PreventDefault();
                            internalLink = "";
                        }
                    }
                }
                catch { }
                //Id wise action cases Note(Edit/Saving)/Highlight/External-Internal Quote handling
                try
                {
                    switch (((GeckoHtmlElement)((DomEventArgs)e).Target.CastToGeckoElement()).Id)
                    {
                        case "imgNotePopup":
                        case "imgNotePopupEdit":
                        case "notepopupColorStack":
                        case "notepopupEditColorStack":
                        case "popupImg":
                        case "btnSave":
                        case "btnUpdate":
                        case "img0":
                        case "img1":
                        case "img2":
                        case "img3":
                        case "img4":
                        case "img5":
                        case "img6":
                        case "img8":
                        case "img9":
                        case "txtDescription":
                            e.PreventDefault();
                            internalLink = "";
                            break;
                        default:
                            
                            break;
                    }
                }
                catch { }

            }
            if (documentClickedEvent != null)
            {
                documentClickedEvent(internalLink);
            }
            Console.WriteLine("domclicked");

            #region Find Element by Id and Touch=Test event
            elem = ((DomEventArgs)e).Target.CastToGeckoElement();
            element = elem as GeckoHtmlElement;

            if (element == null)
            {
                if (documentClickedEvent != null)
                    documentClickedEvent("");
                return;
            }

            //Highlight Startuts with span id
            if (((GeckoElement)element).TagName.ToLowerInvariant().Contains("span"))
            {
                ((DomEventArgs)e).Handled = true;

                string S = element.Style.GetPropertyValue("background-color");
                if (S != "")
                {
                    string[] splits1 = element.Style.GetPropertyValue("background-color").Split(new char[] { '(', ')', ',' });
                    string color = splits1.Length > 3 ? "#" + HexFromRGB(Convert.ToInt16(splits1[1]), Convert.ToInt16(splits1[2]), Convert.ToInt16(splits1[3])) : S;
                }
                if (element.ClassName == "highlight gr")
                {
                    return;
                }

                string[] splitedClassIds = element.ClassName.Split(' ', '_');
                int hid = 0;
                if (splitedClassIds != null && splitedClassIds.Length > 2)
                {
                    int.TryParse(splitedClassIds[2], out hid);
                }
                if (hid != 0)
                {
                    //setting current view as edit/note view

                    SaveHighlightViewModel.Instance.getSelectedHighlight(hid, EpubHighlightEvent.EPUB_HIGHLIGHT_CLICKED.Value);
                    if (SaveHighlightViewModel.Instance.SelectedHLObj.type == "H")
                    {
                        currentHtmlElement = element;
                        popUpMenuItem.CurrentView = "EditHighlightView";
                        ShowAutoContext();
                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                        {
                            CCRInsightCall(ScholarInsightType.HIGHLIGHTEDIT);
                        }
                    }


                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Resolves a clicked link to an absolute http/https address
        /// </summary>
        private static bool TryGetWebLink(string link, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(link))
                return false;
            link = link.Trim();
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri) && link.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
            {
                Uri.TryCreate("http://" + link, UriKind.Absolute, out uri);
            }
            return uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        #region Action done after the event

        /// <summary>
        /// action done after the event captured
        /// </summary>
        void NotePopupWindow_EpubEditNoteEventHandler(object sender, EventArgs e, Dictionary<string, string> val)
        {
            if (val == null)
                return;
            SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription = val["NoteDecs"];
            if (!(val["NoteHlColor"] == string.Empty))
                SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = val["NoteHlColor"];
            if (SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription == string.Empty)
                SaveHighlightViewModel.Instance.SelectedHLObj.type = "H";
            else
                SaveHighlightViewModel.Instance.SelectedHLObj.type = "N";
            SaveHighlightViewModel.Instance.editEpubNote(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_HIGHLIGHT_EDITADDNOTE.Value);
            ApplyEPUBHighlightsAndNotesforSelection();
        }

        #endregion
        #region Note Methods

        /// <summary>
        /// To show save Note popup
        /// </summary>
        private void ShowNotePopup(GeckoHtmlElement elem = null)
        {
            isTxtEdited = false;
            browser.Window.Selection.RemoveAllRanges();
            browser.Window.Selection.AddRange(range);
            RemoveNotePopup();
            browser.Window.Selection.RemoveAllRanges();
            browser.Window.Selection.AddRange(range);
            Rectangle domRect = elem == null ? browser.Window.Selection.GetRangeAt(0).BoundingClientRect : elem.GetBoundingClientRect();
            Rectangle browserRectangle = OfflineModel.Instance.epubSwipeMode ? ((GeckoDomDocument)browser.Document).GetHtmlElementById("firstElem").GetBoundingClientRect() :
                new Rectangle(0, domRect.Top, 0, domRect.Height);

            Uri notePopupImgURIPath = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images//windowsCloseBtn.png");
            Uri btnCancelURI = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/windowsCloseBtn.png");

            GeckoElement imgnotePopUp = ((GeckoDomDocument)browser.Document).CreateElement("NotePopupView");

            myNotElement = imgnotePopUp;

            double imgpopNoteW = 490;


            yB = (int)Math.Sqrt(Math.Pow(browser.Window.ScrollY, 2) - Math.Pow(0, 2));
            if (OfflineModel.Instance.epubSwipeMode)
            {
                if (domRect.Left + (domRect.Width / 2) < browserWidth / 2)
                {
                    distAB = (int)Math.Sqrt(Math.Pow(browser.Window.ScrollX, 2) - Math.Pow(0, 2)) + OfflineModel.Instance.epubMargin;
                }
                else
                {
                    distAB = browser.Window.ScrollX + browserWidth - imgpopNoteW;
                }
            }
            else
            {
                distAB = (browserWidth / 2) - (imgpopNoteW / 2);
            }
            Uri uriImg = btnCancelURI;
            if (yB <= 0)
            {
                yB = 10;
            }
            else
            {
                yB += 10;
            }

            if (ReaderView.IsTocVisible)
            {
                int calcX = 0;
                imgnotePopUp.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (calcX) + "px !important;top:" + (yB) + "px !important; border-radius: 4px !important");
            }
            else
            {
                imgnotePopUp.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (distAB) + "px !important;top:" + (yB) + "px !important; border-radius: 4px !important");
            }

            GeckoButtonElement notePopSpan = (GeckoButtonElement)((GeckoDomDocument)browser.Document).CreateElement("button");

            notePopSpan.SetAttribute("Style", "z-index: 2147483647 !important; width:55px !important;height:25px !important; position:absolute !important;margin-left:395px !important; color:black !important; font-size:12px !important;font-family:helvetica !important; border-radius: 3px !important; text-align:center !important; background-color: #f1eeee; border:1px solid #4ca8bb; vertical-align:middle !important; line-height:0px !important;");
            notePopSpan.Id = "btnSave";
            notePopSpan.Disabled = true;
            notePopSpan.InnerHtml = Properties.Resources.Save;
            GeckoTextAreaElement txtAreaNote = (GeckoTextAreaElement)((GeckoDomDocument)browser.Document).CreateElement("textarea");
            txtAreaNote.SetAttribute("Style", "pointer-events: initial !important; z-index: 2147483647 !important;font-family:helvetica !important; font-size:18px !important; margin-top:37px !important;margin-right:5px !important;background: #FFF !important;position:relative !important; margin-left:5px !important;outline: none !important;Width:480px !important; Height:402px !important;overflow:hidden !important;Border-width:0px !important;Border-color:darkgray !important;border-style:solid !important;overflow-y:auto !important;resize:none !important;-moz-border-radius: 1px !important; border-radius: 1px !important; -webkit-box-shadow: none !important;-moz-box-shadow: none !important;box-shadow: none !important;color:black !important;");
            txtAreaNote.Id = "txtDescription";
            GeckoElement noteColorStack = ((GeckoDomDocument)browser.Document).CreateElement("colorStackDiv");
            noteColorStack.SetAttribute("id", "notepopupColorStack");
            noteColorStack.SetAttribute("Style", "text-align:initial !important;z-index: 2147483647 !important;background-color:transparent !important; position:absolute !important; width:490px !important;height:60px !important;margin:0px !important; left:0px; top:0px; display:block;");
            GeckoImageElement imgnotePopUp1 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp1.SetAttribute("Style", "background:transparent !important;z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:460px !important;margin-top:5px !important;");
            imgnotePopUp1.Src = uriImg.AbsoluteUri;
            imgnotePopUp1.Id = "btnCancel";
            GeckoImageElement imgnotePopUp4 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp4.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;position:absolute !important;margin-left:0px !important;height:25px !important; ");
            imgnotePopUp4.SetAttribute("onclick", "changeImage()");
            imgnotePopUp4.SetAttribute("id", "img0");
            imgnotePopUp4.Src = urlNorViolet.AbsoluteUri;
            GeckoImageElement imgnotePopUp5 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp5.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:40px !important;");
            imgnotePopUp5.SetAttribute("onclick", "changeImage()");
            imgnotePopUp5.SetAttribute("id", "img1");
            imgnotePopUp5.Src = urlNorBlue.AbsoluteUri;
            GeckoImageElement imgnotePopUp6 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp6.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:82px !important;");
            imgnotePopUp6.SetAttribute("onclick", "changeImage()");
            imgnotePopUp6.SetAttribute("id", "img2");
            imgnotePopUp6.Src = urlNorGreen.AbsoluteUri;
            GeckoImageElement imgnotePopUp7 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp7.SetAttribute("onclick", "changeImage()");
            imgnotePopUp7.SetAttribute("id", "img3");
            imgnotePopUp7.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;position:absolute !important;margin-left:122px !important;height:25px !important; ");
            imgnotePopUp7.Src = urlNorYellow.AbsoluteUri;
            GeckoImageElement imgnotePopUp8 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp8.SetAttribute("onclick", "changeImage()");
            imgnotePopUp8.SetAttribute("id", "img4");
            imgnotePopUp8.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:162px !important;");
            imgnotePopUp8.Src = urlNorRed.AbsoluteUri;
            GeckoImageElement imgnotePopUp9 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp9.SetAttribute("onclick", "changeImage()");
            imgnotePopUp9.SetAttribute("id", "img5");
            imgnotePopUp9.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:202px !important;");
            imgnotePopUp9.Src = urlNorUnderline.AbsoluteUri;
            GeckoImageElement imgnotePopUp10 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp10.SetAttribute("onclick", "changeImage()");
            imgnotePopUp10.SetAttribute("id", "img6");
            imgnotePopUp10.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:242px !important;");
            imgnotePopUp10.Src = urlNorNoColor.AbsoluteUri;
            if (SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color == null)
            {
                OfflineModel.Instance.epubhilightColor = "#ffff55"; imgnotePopUp7.Src = urlSelYellow.AbsoluteUri;
            }
            else
            {
                switch (SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color.ToLower())
                {
                    case "#dfbdf9":
                        OfflineModel.Instance.epubhilightColor = "#dfbdf9"; imgnotePopUp4.Src = urlSelViolet.AbsoluteUri;
                        break;

                    case "#ff0000":
                        OfflineModel.Instance.epubhilightColor = "#ff0000"; imgnotePopUp8.Src = urlSelRed.AbsoluteUri;
                        break;

                    case "#91ec88":
                        OfflineModel.Instance.epubhilightColor = "#91ec88"; imgnotePopUp6.Src = urlSelGreen.AbsoluteUri;
                        break;

                    case "#78b4f3":
                        OfflineModel.Instance.epubhilightColor = "#78b4f3"; imgnotePopUp5.Src = urlSelBlue.AbsoluteUri;
                        break;

                    case "#ffff55":
                        OfflineModel.Instance.epubhilightColor = "#ffff55"; imgnotePopUp7.Src = urlSelYellow.AbsoluteUri;
                        break;

                    case "underline":
                        OfflineModel.Instance.epubhilightColor = "underline"; imgnotePopUp9.Src = urlSelUnderline.AbsoluteUri;
                        break;
                    case "":
                        OfflineModel.Instance.epubhilightColor = "";
                        imgnotePopUp10.Src = urlSelNocolor.AbsoluteUri; break;
                    default:
                        OfflineModel.Instance.epubhilightColor = "#ffff55";
                        imgnotePopUp7.Src = urlSelYellow.AbsoluteUri;
                        break;
                }
            }
            noteColorStack.AppendChild(imgnotePopUp4);
            noteColorStack.AppendChild(imgnotePopUp5);
            noteColorStack.AppendChild(imgnotePopUp6);
            noteColorStack.AppendChild(imgnotePopUp7);
            noteColorStack.AppendChild(imgnotePopUp8);
            noteColorStack.AppendChild(imgnotePopUp9);
            noteColorStack.AppendChild(imgnotePopUp10);
            noteColorStack.AppendChild(notePopSpan);

            GeckoElement noteNodeDiv = ((GeckoDomDocument)browser.Document).CreateElement("bottomDiv");

            noteNodeDiv.SetAttribute("Style", "background-color:transparent !important; z-index: 2147483647 !important; position:absolute !important; margin:0px; bottom:0px; left:10px; height:35px; width:450px; display:block; !important;");
            noteNodeDiv.AppendChild(noteColorStack);


            imgnotePopUp.AppendChild(imgnotePopUp1);

            GeckoHtmlElement h5 = (GeckoHtmlElement)((GeckoDomDocument)browser.Document).CreateElement("h5");
            h5.SetAttribute("Style", "background-color:transparent !important; z-index:99999999999 !important;color:gray !important;position:absolute !important;margin-top:10px !important;left:200px !important;font-size:14 !important;font-family:helvetica!important; background-color : transparent  !important;");
            h5.InnerHtml = Properties.Resources.CreateNote;
            imgnotePopUp.AppendChild(h5);
            imgnotePopUp.AppendChild(txtAreaNote);
            imgnotePopUp.AppendChild(noteNodeDiv);
            imgnotePopUp.SetAttribute("id", "notePopupDiv");

            int arrOffSetTop = 0;
            foreach (Rectangle item in range.ClientRects)
            {
                IEnumerable<Rectangle> arrayTemp = currentHtmlElement.ClientRects.Where(a => a.IntersectsWith(item));
                if (arrayTemp.Count() > 0)
                {
                    arrOffSetTop = arrayTemp.FirstOrDefault().Y;
                    GeckoHtmlElement domtemp = null;
                    domtemp = ((GeckoNode)browser.Document).FindFirstChildInTree<GeckoHtmlElement>(q => q.GetBoundingClientRect().Y == arrOffSetTop);
                    currentHtmlElement = domtemp == null ? currentHtmlElement : domtemp;
                    break;
                }
            }
            browser.Document.Body.AppendChild(imgnotePopUp);
        }

        /// <summary>
        /// To show edit note popup
        /// </summary>
        private void ShowNotePopupEdit(GeckoHtmlElement elem = null)
        {
            RemoveNotePopup();
            browser.Window.Selection.RemoveAllRanges();
            if (range != null)
                browser.Window.Selection.AddRange(range);

            Rectangle domRect = elem == null ? browser.Window.Selection.GetRangeAt(0).BoundingClientRect : elem.GetBoundingClientRect();

            int calcX = 0;
            double calc = 0;
            Uri notePopupImgURIPath = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images//windowsCloseBtn.png");
            Uri btnCancelURI = new Uri("file:///" + AppDomain.CurrentDomain.BaseDirectory + "/Images/windowsCloseBtn.png");


            GeckoElement imgnotePopUp = ((GeckoDomDocument)browser.Document).CreateElement("NotePopupView");

            double imgpopNoteW = 490;
            calcX = (int)Math.Sqrt(Math.Pow(browser.Window.ScrollY, 2) - Math.Pow(0, 2));
            if (OfflineModel.Instance.epubSwipeMode)
            {
                if (domRect.Left + (domRect.Width / 2) < browserWidth / 2)
                {
                    calc = (int)Math.Sqrt(Math.Pow(browser.Window.ScrollX, 2) - Math.Pow(0, 2));
                }
                else
                {
                    calc = browser.Window.ScrollX + browserWidth - imgpopNoteW;
                }
            }
            else
            {
                calc = (browserWidth / 2) - (imgpopNoteW / 2);
            }
            Uri uriImg = btnCancelURI;
            if (calcX == 0 || calcX < 0)
            {
                calcX = 10;
            }
            else
            {
                calcX += 10;
            }
            myNotElement = imgnotePopUp;
            if (ReaderView.IsTocVisible)
            {
                int calcA = 0;
                imgnotePopUp.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (calcA) + "px !important;top:" + (calcX) + "px !important; border-radius: 4px !important");
            }
            else
            {
                imgnotePopUp.SetAttribute("Style", "-moz-user-select: none !important; user-select: none !important;pointer-events: initial !important;font-size:initial !important;text-align:initial !important;background:lightgray !important;z-index: 2147483647 !important;border:1px solid transparent !important;width:490px !important;Height:490px !important;position:absolute !important;z-index: 2147483647 !important;left:" + (calc) + "px !important;top:" + (calcX) + "px !important; border-radius: 4px !important");
            }



            GeckoButtonElement notePopSpan = (GeckoButtonElement)((GeckoDomDocument)browser.Document).CreateElement("button");


            #region Note Edit
            //Logic for edit note
            notePopSpan.SetAttribute("Style", "z-index: 2147483647 !important; width:55px !important;height:25px !important; position:absolute !important;margin-left:395px !important; color:black !important; font-size:12px !important;font-family:helvetica !important; border-radius: 3px !important; text-align:center !important; background-color: #f1eeee; border:1px solid #4ca8bb; vertical-align:middle !important; line-height:0px !important;");
            GeckoHtmlElement notePopDiv = (GeckoHtmlElement)((GeckoDomDocument)browser.Document).CreateElement("div");
            notePopDiv.SetAttribute("Style", "text-align:initial !important;margin-top:20px !important;margin-bottom:initial !important;margin-right:5px !important;z-index: 2147483647 !important;font-family:helvetica !important;background-color:transparent !important;position:relative !important;height:50px !important; margin-left:0px !important; ");

            notePopSpan.Id = "btnUpdate";
            notePopSpan.InnerHtml = Properties.Resources.Save;
            GeckoTextAreaElement txtAreaNote = (GeckoTextAreaElement)((GeckoDomDocument)browser.Document).CreateElement("textarea");
            txtAreaNote.SetAttribute("Style", "pointer-events: initial !important; z-index: 2147483647 !important;font-family:helvetica !important; font-size:18px !important; margin-top:37px !important;margin-right:5px !important;background: #FFF !important;position:relative !important; margin-left:5px !important;outline: none !important;Width:480px !important; Height:402px !important;overflow:hidden !important;Border-width:0px !important;Border-color:darkgray !important;border-style:solid !important;overflow:hidden !important;resize:none !important;-moz-border-radius: 1px !important; border-radius: 1px !important;     -webkit-box-shadow: none !important;-moz-box-shadow: none !important;box-shadow: none !important;color:black !important;");
            txtAreaNote.Id = "txtDescription";
            txtAreaNote.InnerHtml = SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription;
            if (String.IsNullOrWhiteSpace(SaveHighlightViewModel.Instance.SelectedHLObj.noteDescription))
                notePopSpan.Disabled = true;
            GeckoElement noteEditColorStack = ((GeckoDomDocument)browser.Document).CreateElement("colorStackDiv");
            noteEditColorStack.SetAttribute("id", "notepopupColorStack");
            noteEditColorStack.SetAttribute("Style", "text-align:initial !important;z-index: 2147483647 !important;background-color:transparent !important; position:absolute !important;  width:490px !important;height:60px !important;margin:0px !important; left:0px; top:0px; display:block;");
            GeckoImageElement imgnotePopUp1 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgnotePopUp1.SetAttribute("Style", "background:transparent !important;z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:460px !important;margin-top:5px !important;");
            imgnotePopUp1.Src = uriImg.AbsoluteUri;
            imgnotePopUp1.Id = "btnCancel";
            GeckoImageElement imgEditnotePopUp5 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp5.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;position:absolute !important;margin-left:0px !important;height:25px !important; ");
            imgEditnotePopUp5.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp5.SetAttribute("id", "img0");
            imgEditnotePopUp5.Src = urlNorViolet.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp6 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp6.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:40px !important;");
            imgEditnotePopUp6.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp6.SetAttribute("id", "img1");
            imgEditnotePopUp6.Src = urlNorBlue.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp7 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp7.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:82px !important;");
            imgEditnotePopUp7.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp7.SetAttribute("id", "img2");
            imgEditnotePopUp7.Src = urlNorGreen.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp8 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp8.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp8.SetAttribute("id", "img3");
            imgEditnotePopUp8.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;position:absolute !important;margin-left:122px !important;height:25px !important; ");
            imgEditnotePopUp8.Src = urlNorYellow.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp9 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp9.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp9.SetAttribute("id", "img4");
            imgEditnotePopUp9.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:162px !important;");
            imgEditnotePopUp9.Src = urlNorRed.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp10 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp10.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp10.SetAttribute("id", "img5");
            imgEditnotePopUp10.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:202px !important;");
            imgEditnotePopUp10.Src = urlNorUnderline.AbsoluteUri;
            GeckoImageElement imgEditnotePopUp11 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp11.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp11.SetAttribute("id", "img6");
            imgEditnotePopUp11.SetAttribute("Style", "z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:242px !important;");
            imgEditnotePopUp11.Src = urlNorNoColor.AbsoluteUri;

            GeckoImageElement imgEditnotePopUp16 = (GeckoImageElement)((GeckoDomDocument)browser.Document).CreateElement("img");
            imgEditnotePopUp16.SetAttribute("onclick", "changeImage()");
            imgEditnotePopUp16.SetAttribute("id", "img9");
            imgEditnotePopUp16.SetAttribute("Style", "background-color:transparent !important; z-index: 2147483647 !important;width:25px !important;height:25px !important;position:absolute !important;margin-left:282px; !important;");
            imgEditnotePopUp16.Src = urlSelDelete.AbsoluteUri;
            switch (SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color.ToLower())
            {
                case "#dfbdf9":
                    imgEditnotePopUp5.Src = urlSelViolet.AbsoluteUri;
                    break;

                case "#ff0000":
                    imgEditnotePopUp9.Src = urlSelRed.AbsoluteUri;
                    break;

                case "#91ec88":
                    imgEditnotePopUp7.Src = urlSelGreen.AbsoluteUri;
                    break;

                case "#78b4f3":
                    imgEditnotePopUp6.Src = urlSelBlue.AbsoluteUri;
                    break;

                case "#ffff55":
                    imgEditnotePopUp8.Src = urlSelYellow.AbsoluteUri;
                    break;

                case "":
                    imgEditnotePopUp11.Src = urlSelNocolor.AbsoluteUri;
                    break;
                case "underline":
                    imgEditnotePopUp10.Src = urlSelUnderline.AbsoluteUri;
                    break;
                default:
                    OfflineModel.Instance.epubhilightColor = "#ffff55";
                    imgEditnotePopUp8.Src = urlSelYellow.AbsoluteUri;
                    break;
            }
            noteEditColorStack.AppendChild(imgEditnotePopUp5);
            noteEditColorStack.AppendChild(imgEditnotePopUp6);
            noteEditColorStack.AppendChild(imgEditnotePopUp7);
            noteEditColorStack.AppendChild(imgEditnotePopUp8);
            noteEditColorStack.AppendChild(imgEditnotePopUp9);
            noteEditColorStack.AppendChild(imgEditnotePopUp10);
            noteEditColorStack.AppendChild(imgEditnotePopUp11);
            noteEditColorStack.AppendChild(imgEditnotePopUp16);
            noteEditColorStack.AppendChild(notePopSpan);
            GeckoElement noteEditNodeDiv = ((GeckoDomDocument)browser.Document).CreateElement("bottomDiv");

            noteEditNodeDiv.SetAttribute("Style", "background-color:transparent !important; z-index: 2147483647 !important; position:absolute !important; margin:0px; bottom:0px; left:10px; height:35px; width:450px; display:block; background-color:transparent  !important;");
            noteEditNodeDiv.AppendChild(noteEditColorStack);
            imgnotePopUp.AppendChild(imgnotePopUp1);

            #region TitleElement
            GeckoHtmlElement h5 = (GeckoHtmlElement)((GeckoDomDocument)browser.Document).CreateElement("h5");
            h5.SetAttribute("Style", "background-color:transparent !important; z-index:99999999999 !important;color:gray !important;position:absolute !important;margin-top:10px !important;left:200px !important;font-size:14 !important;font-family:helvetica!important;  ");
            h5.InnerHtml = Properties.Resources.CreateNote;
            imgnotePopUp.AppendChild(h5);
            #endregion TitleElement

            imgnotePopUp.AppendChild(txtAreaNote);
            imgnotePopUp.AppendChild(noteEditNodeDiv);
            imgnotePopUp.SetAttribute("id", "notePopupDiv");
            #endregion
            int arrOffSetTop = 0;
            if (elem == null)
            {
                foreach (Rectangle item in range.ClientRects)
                {
                    IEnumerable<Rectangle> arrayTemp = currentHtmlElement.ClientRects.Where(a => a.IntersectsWith(item));
                    if (arrayTemp.Count() > 0)
                    {
                        arrOffSetTop = arrayTemp.FirstOrDefault().Y;
                        GeckoHtmlElement domtemp = null;
                        domtemp = ((GeckoNode)browser.Document).FindFirstChildInTree<GeckoHtmlElement>(q => q.GetBoundingClientRect().Y == arrOffSetTop);
                        currentHtmlElement = domtemp == null ? currentHtmlElement : domtemp;
                        break;
                    }
                }
            }
            else
            {
                foreach (Rectangle item in elem.ClientRects)
                {
                    IEnumerable<Rectangle> arrayTemp = currentHtmlElement.ClientRects.Where(a => a.IntersectsWith(item));
                    if (arrayTemp.Count() > 0)
                    {
                        arrOffSetTop = arrayTemp.FirstOrDefault().Y;
                        GeckoHtmlElement domtemp = null;
                        domtemp = ((GeckoNode)browser.Document).FindFirstChildInTree<GeckoHtmlElement>(q => q.GetBoundingClientRect().Y == arrOffSetTop);
                        currentHtmlElement = domtemp == null ? currentHtmlElement : domtemp;
                        break;
                    }
                }
            }
            browser.Document.Body.AppendChild(imgnotePopUp);
        }

        /// <summary>
        /// To remove Note/Highlight Pop-ups from the browser
        /// </summary>
        private void RemoveNotePopup()
        {
            RemoveAutoContext();
            while (browser.DomDocument.GetElementById("notepopup_editDiv") != null)
            {
                try
                {
                    GeckoElement _this = ((GeckoDomDocument)browser.Document).GetElementById("notepopup_editDiv");
                    _this.ParentNode.RemoveChild(_this);
                }
                catch { }
            }
            while (browser.DomDocument.GetElementById("notePopupDiv") != null)
            {
                try
                {
                    GeckoElement _this = ((GeckoDomDocument)browser.Document).GetElementById("notePopupDiv");
                    _this.ParentNode.RemoveChild(_this);
                }
                catch { }
            }
        }


        public void RemoveSelection()
        {
            try
            {
                GeckoNodeCollection nodes = (browser.Document).GetElementsByClassName("highlight gr");
                for (int i = 0; i < nodes.Length; i++)
                {
                    GeckoHtmlElement element = (nodes[i] as GeckoHtmlElement);
                    ((GeckoElement)element).RemoveAttribute("Style");
                    element.ClassName = "";
                }
            }
            catch (Exception ex)
            {

            }
        }

        public void RemoveAllRageInPage()
        {
            #region Remove Selection
            browser.Window.Selection.RemoveAllRanges();

            //Flags to Log To show Note/Highlights and Over Scroll Condition Check
            isShownSaveNote = false;
            isShownUpdateNote = false;
            RemoveAutoContext();
            RemoveNotePopup();
            RemoveSelection();
            #endregion
        }
        #endregion
        #endregion

        #region Method to Alterate image base in the current colorstack
        /// <summary>
        /// Method to color highlight, note, no color
        /// </summary>
        private void FillColorStackInNormalmode(GeckoImageElement elem)
        {
            for (int i = 0; i < ((GeckoHtmlElement)elem).Parent.ChildNodes.Length; i++)
            {
                string imgIds = "";

                try
                {
                    imgIds = ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Id;
                }
                catch
                {
                    return;
                }
                switch (imgIds)
                {
                    case "img0":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorViolet.AbsoluteUri;
                        break;
                    case "img1":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorBlue.AbsoluteUri;
                        break;
                    case "img2":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorGreen.AbsoluteUri;
                        break;
                    case "img3":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorYellow.AbsoluteUri;
                        break;
                    case "img4":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorRed.AbsoluteUri;
                        break;
                    case "img5":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorUnderline.AbsoluteUri;
                        break;
                    case "img6":
                        ((GeckoImageElement)((GeckoHtmlElement)elem).Parent.ChildNodes[i]).Src = urlNorNoColor.AbsoluteUri;
                        break;
                    case "img8": break;
                    case "img9": break;
                    default:
                        break;
                }
            }

        }

        #endregion

        #region Clear id field for Edit Highlight/Note
        /// <summary>
        /// Action done on MOUSEDOWN/MOUSEUP event to clear id for edit
        /// </summary>
        void ClarifyHtmlIds(GeckoHtmlElement elem, DomEventArgs e)
        {
            string CurrentHtmlElementId = elem.Id;
            #region Note Edit (Node Id handling)
            try
            {
                string[] myArray = elem.ClassName.Split(new char[] { ' ', '_', '_' });
                Console.WriteLine(myArray.Length+"");
                if (myArray.Length > 3)
                {
                    //Epub Image bullets Id handling(Editing highlight/note)
                    if (myArray[3] == "ico" && myArray[1] == "nt")
                    {
                        SaveHighlightViewModel.Instance.getSelectedHighlight(Convert.ToInt32(myArray[2]), EpubHighlightEvent.EPUB_HIGHLIGHT_CLICKED.Value);
                        if (currentHtmlElement == elem.Parent && isShownUpdateNote == true && isShownSaveNote == false)
                            return;
                        if (elem.Parent.GetType().Equals(typeof(GeckoBodyElement)))
                        {
                            currentHtmlElement = (GeckoHtmlElement)((GeckoDomDocument)browser.Document).GetElementsByClassName(("highlight nt_" + myArray[2]))[0];
                            SaveHighlightViewModel.Instance.getSelectedHighlight(Convert.ToInt32(myArray[2]), EpubHighlightEvent.EPUB_HIGHLIGHT_CLICKED.Value);
                        }
                        else
                            currentHtmlElement = elem.Parent;
                        isShownUpdateNote = true;
                        isShownSaveNote = false;
                        ShowNotePopupEdit(currentHtmlElement);
                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                        {
                            CCRInsightCall(ScholarInsightType.NOTEEDIT);
                        }
                        return;
                    }
                }
            }
            catch
            {
            }
            #endregion Note Edit (Node Id handling)

            switch (CurrentHtmlElementId)
            {
                case "imgNotePopup":

                case "imgNotePopupEdit":

                case "notepopupColorStack":

                case "notepopupEditColorStack":

                case "popupImg":
                    break;
                case "btnSave":
                    if (((GeckoButtonElement)browser.Document.GetElementById("btnSave")).Disabled == true)
                        return;
                    string desc1 = ((GeckoTextAreaElement)browser.Document.GetElementById("txtDescription")).Value;
                    Dictionary<string, string> Notedata = new Dictionary<string, string>();
                    Notedata.Add("NoteDecs", desc1);
                    Notedata.Add("NoteHlColor", OfflineModel.Instance.epubhilightColor);
                    Notedata.Add("Privacy", "private");
                    Notedata.Add("SelectedText", selectedText);
                    Notedata.Add("highlgihtValue", hilightVal);
                    SaveNote(Notedata);
                    RemoveNotePopup();
                    break;
                case "btnUpdate":
                    if (((GeckoButtonElement)browser.Document.GetElementById("btnUpdate")).Disabled == true)
                        return;
                    string desc = ((GeckoTextAreaElement)browser.Document.GetElementById("txtDescription")).Value;

                    Dictionary<string, string> Noteeditdata = new Dictionary<string, string>();
                    Noteeditdata.Add("NoteDecs", desc);
                    Noteeditdata.Add("NoteHlColor", OfflineModel.Instance.epubhilightColor);
                    UpdateNote(Noteeditdata);
                    RemoveNotePopup();
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.NOTEUPDATE);
                    }
                    break;
                case "btnCancel":
                    RemoveAllRageInPage();
                    browser.Window.Selection.RemoveAllRanges();
                    break;
                case "img0":
                    OfflineModel.Instance.epubhilightColor = "#dfbdf9";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);

                    ((GeckoImageElement)elem).Src = urlSelViolet.AbsoluteUri;
                    break;
                case "img1":
                    OfflineModel.Instance.epubhilightColor = "#78b4f3";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelBlue.AbsoluteUri;
                    break;
                case "img2":
                    OfflineModel.Instance.epubhilightColor = "#91ec88";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelGreen.AbsoluteUri;
                    break;
                case "img3":
                    OfflineModel.Instance.epubhilightColor = "#ffff55";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelYellow.AbsoluteUri;
                    break;
                case "img4":
                    OfflineModel.Instance.epubhilightColor = "#ff0000";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelRed.AbsoluteUri;
                    break;
                case "img5":
                    OfflineModel.Instance.epubhilightColor = "underline";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelUnderline.AbsoluteUri;
                    break;
                case "img6":
                    OfflineModel.Instance.epubhilightColor = "";
                    SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = OfflineModel.Instance.epubhilightColor;
                    FillColorStackInNormalmode((GeckoImageElement)elem);
                    ((GeckoImageElement)elem).Src = urlSelNocolor.AbsoluteUri;
                    break;
                case "img8":
                    isShownUpdateNote = true;
                    isShownSaveNote = false;
                    ShowNotePopupEdit(currentHtmlElement);

                    break;
                case "img9":
                    DeleteNoteandHighlights();
                    RemoveNotePopup();
                    break;
                case "txtDescription":

                    if (isTxtEdited == true)
                    {
    
                        break;
                    }

                    isTxtEdited = true;

                    if (isShownUpdateNote ==true  )
                        return;
                    try
                    {
                        using (var context = new AutoJSContext(browser.Window))
                        {
                            RemoveSelection();
                            JsVal result = context.EvaluateScript("Hilite.getNodesInDocument('" + browser.Document + "', 'gr');", (nsISupports)browser.Window.DomWindow);

                            if (result.ToString() != "invalid: no text")
                            {
                                hilightVal = result.ToString();
                                OnSelectionChangeHtml();
                            }
                        }
                    }
                    catch (Exception ex)
                    { }

                    break;
                default:
                    RemoveAllRageInPage();
                    browser.Window.Selection.RemoveAllRanges();
                    break;
            }
        }
    

        #endregion
        
        #region Action done after the edit popup menu item clicked
        /// <summary>
        /// action done after the edit popup menu item clicked
        /// </summary>
        void popUpMenuItem_EditPopupClickedEvent(object sender, EventArgs e)
        {
            SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = (sender as System.Windows.Controls.Image).Tag.ToString();
            if (toHighlight)
            {
                SaveHighlightViewModel.Instance.editEpubHighlightColor(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_NOTE_EDITADDHIGHLIGHT.Value);
            }
            else
            {
                SaveHighlightViewModel.Instance.editEpubHighlightColor(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_EDIT_HIGHLIGHT_COLOR.Value);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);
                }
            }
            RemoveAutoContext();
            ApplyEPUBHighlightsAndNotesforSelection();
        }

        private string selectedText = "";
        private string hilightVal = "";
        #endregion

        #region Action done after the delete popup menu item clicked
        /// <summary>
        /// action done after the delete popup menu item clicked
        /// </summary>
        void popUpMenuItem_DeletePopupClickedEvent(object sender, EventArgs e)
        {
            string name = (sender as System.Windows.Controls.Image).Name;
            if (name == "underLine")
            {
                SaveHighlightViewModel.Instance.SelectedHLObj.highlight_color = "underline";
                SaveHighlightViewModel.Instance.editEpubHighlightColor(SaveHighlightViewModel.Instance.SelectedHLObj, EpubHighlightEvent.EPUB_EDIT_HIGHLIGHT_COLOR.Value);
                ApplyEPUBHighlightsAndNotesforSelection();
            }
            else if (name == "removeHighlight")
            {
                SaveHighlightViewModel.Instance.deleteEpubHighlightFromDB(SaveHighlightViewModel.Instance.SelectedHLObj.type, SaveHighlightViewModel.Instance.SelectedHLObj.highlightId, EpubHighlightEvent.EPUB_HIGHLIGHT_DELETESELECTED.Value);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.HIGHLIGHTDELETE);
                }
            }
            else if (name == "addNote")
            {
                isShownUpdateNote = true;
                isShownSaveNote = false;
                ShowNotePopupEdit();
            }
            RemoveAutoContext();
        }
        #endregion

        #region Print functionality
        internal void print()
        {
            browser.Window.Print();
        }
        #endregion

        public string rootFilePath { get; set; }

        #region Search highlight

        private void searchHighlight(string searchTerm)
        {
            try
            {
                string escapedTerm = searchTerm.Replace("\\", "\\\\").Replace("'", "\\'");
                using (var context = new AutoJSContext(browser.Window))
                {
                    context.EvaluateScript("window.getSelection().removeAllRanges();", (nsISupports)browser.Window.DomWindow);
                    context.EvaluateScript("setSearchKey(1)", (nsISupports)browser.Window.DomWindow);
                    context.EvaluateScript("MyApp_HighlightVEAllOccurencesOfString('" + escapedTerm + "')", (nsISupports)browser.Window.DomWindow);
                    context.EvaluateScript("addCSSRule('highlight', 'background-color: yellow;')", (nsISupports)browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
            }
        }

        internal void clearSearchHighlight()
        {
            try
            {
                using (var context = new AutoJSContext(browser.Window))
                {
                    context.EvaluateScript("myHilitor.remove();", (nsISupports)browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("::CCRInsightCall::" + scholarInsightType.Value);
            ScholarInsightModel _scholarModel = new ScholarInsightModel();

            _scholarModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            _scholarModel.UserId = ReaderViewModel.Instance.Book.user_id;
            _scholarModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            _scholarModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            _scholarModel.Event_type = scholarInsightType.Value;
            _scholarModel.EventTime = DateConversion.Instance.Millis;
            BSBookModel _bookModel = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = _bookModel.ISBN13.ToString();
            _scholarModel.Isbn = isbn;
            _scholarModel.TenantId = OfflineModel.Instance.TenantId;
            _scholarModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            _scholarModel.PublishDate = _bookModel.published_date_str;
            _scholarModel.InstitutionId = _bookModel.institution_id;
            _scholarModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            _scholarModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            _scholarModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            _scholarModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            _scholarModel.MetricType = ScholarInsightType.ITEMREQUEST.Value.ToString();
            _scholarModel.SearchKeyword = "";
            _scholarModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            _scholarModel.SessionID = OfflineModel.Instance.SessionId;
            _scholarModel.ChapterCount = "0";
            ScholarInsightCommand _ScholarInsCommand = new ScholarInsightCommand();
            _ScholarInsCommand.DataModel = _scholarModel;
            _ScholarInsCommand.SetOfflineInsight(_scholarModel);

        }
    }
}

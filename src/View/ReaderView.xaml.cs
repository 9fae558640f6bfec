/*
 * Runs the reader screen for an EPUB book. It connects the document host (doc), the top toolbar
 * (rtoolbar) and the bottom bar (rbottombar), and it opens, places and closes the floating windows
 * for settings, search, citation, thumbnails, media and the book panel. Position state lives in
 * shared singletons, mainly OfflineModel.Instance's curEPubChapter, EPubPageOffset and
 * epubPageList. The slider, buttons, table of contents, bookmarks and history all update these
 * before asking doc to move. In scroll mode the bottom slider counts chapters from zero; in swipe
 * mode it counts pages across the whole book, built from per-chapter page counts. When mode, pages
 * or bookmarks change, the bottom-bar markers are rebuilt in a fixed order: clear the old markers,
 * set pageCount, draw chapter, bookmark and note markers, then add a fresh slider on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Shell;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using Gecko;
using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for ReaderView.xaml
    /// </summary>
    public partial class ReaderView : UserControl
    {

        #region Variable Declaration..
        /// <summary>
        /// Floating book-panel window. It stays null until the panel is first floated, and it is
        /// kept 30 pixels left of and 30 pixels below the toolbar's BookPanel button. Being
        /// non-null does not mean it is open: callers also check IsLoaded or IsVisible.
        /// </summary>
        ePubPopOutView pop;
        /// <summary>
        /// The citation, search, settings and thumbnail flags are static, so every ReaderView
        /// shares them. A toolbar click flips the flag before calling the matching open/close
        /// method, which opens its window only when the flag is then false. So true means "the next
        /// click opens"; the mouse-down handlers near the end reset the flags to true.
        /// </summary>
        public static bool isCitationShown = true;
        public static bool isSearchShown = true;
        public static bool isSettingsShown = true;
        /// <summary>
        /// Each BookPanel click sets this from the docked panel's visibility. It is forced to false
        /// when focus is lost, or at load for the advanced table of contents. bookPanelClicked
        /// opens the panel only when it is false.
        /// </summary>
        public static bool isBookpanelShown = true;
        public static bool isThumbpanelShown = true;

        /// <summary>
        /// Created in the constructor so that settingsClicked's IsLoaded test has an object to
        /// read. A closed WPF window cannot be shown again, so each reopening builds a new
        /// instance.
        /// </summary>
        ePubSettingsView ePubSettings;


        /// <summary>
        /// Settings window for fixed-layout books. Like ePubSettings, it is replaced by a new
        /// instance each time fixedlayoutSetting opens it.
        /// </summary>
        ePubFixlayoutSettingsView ePubFixlayoutSetting;
        /// <summary>
        /// Null until the first search click. This class only ever hides it and never closes it, so
        /// the same window, still holding its last search, can be shown again.
        /// </summary>
        ePubSearchView ePubSearch;
        /// <summary>
        /// Citation window. citationClicked replaces it each time it opens, and closeViews and
        /// closeAllViews close it.
        /// </summary>
        ePubCitationView ePubCitation;
        /// <summary>
        /// Strip of page thumbnails for fixed-layout books. It sits along the bottom of appGrid and
        /// is rebuilt each time it is opened.
        /// </summary>
        EpubPageThumbView thumbnailView;

        /// <summary>
        /// Bookpanel View..
        /// </summary>
        private BookPanel BP;
        public bool popinview = false;
        /// <summary>
        /// True from the thumb's DragStarted until its DragCompleted. While true, slider value
        /// changes show and activate the page tooltip; otherwise the tooltip text is only updated.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// Set when the slider thumb itself is pressed, so the slider's mouse-up handler does not
        /// treat the release as a click-to-jump. That handler clears it again.
        /// </summary>
        private bool thumbClicked = false;
        /// <summary>
        /// Divisor for marker spacing, and the slider Maximum. In swipe mode it is the page total
        /// of the whole book; in scroll mode it is the chapter count minus one. It must be set
        /// before any marking method runs, because all of them divide the slider width by it.
        /// </summary>
        private int pageCount = 0;
        /// <summary>
        /// Screen Y of the pointer when it entered the slider, in the pixel units of WinForms
        /// MousePosition. The page tooltip is placed above this point.
        /// </summary>
        private double pointY = 0;
        /// <summary>
        /// Media window opened from the reader or the book panel. Its EnhAncillaryEnable flag, not
        /// its existence, decides whether the next request closes it or opens a new one.
        /// </summary>
        private BSEnhAncillaryView enhAncillary;
        /// <summary>
        /// Gate for SliderMarking. loadReader clears it and the ReadInitCommand completion sets it;
        /// SliderMarking also sets it itself once page counts are ready.
        /// </summary>
        private bool bookmarklistloaded = false;
        bool isReaderMediaShown = false;
        /// <summary>
        /// Last theme dictionary received by ModeChanged. Each newly built slider takes its
        /// Horizontal_Slider style from it, so the slider keeps the current theme after a rebuild.
        /// </summary>
        ResourceDictionary resDictionary;
        /// <summary>
        /// Full-screen state set by the toolbar screen buttons. RePopin subtracts 150 instead of
        /// 190 from the window height while this or OfflineModel.Instance.isfullScreen is true.
        /// </summary>
        public bool isFullScreen = false;
        /// <summary>
        /// Chapter number shared by two handlers. The vertical slider's mouse-leave stores it, and
        /// tocClickedEvent overwrites it only when the picked entry has an OPF id.
        /// </summary>
        int chapterNo;
        /// <summary>
        /// Reference to OfflineModel.Instance.epubPageList, taken whenever markers are rebuilt.
        /// Entry i is the page count of chapter i+1. It is null until the first rebuild.
        /// </summary>
        List<int> pageList;
        /// <summary>
        /// Tooltip that shows the slider's page number and chapter title.
        /// rbottombar_PageSliderChangeEvent fills and places it; thumb release and drag end hide
        /// it.
        /// </summary>
        EpubToolTipPopup epubtoolTip;
        #endregion


        /// <summary>
        /// Wires every event of the document, toolbar and bottom bar, chooses fixed-layout or
        /// reflowable controls, and creates the settings, citation, tooltip and thumbnail windows
        /// up front. App.Current.MainWindow must already exist, because its StateChanged and
        /// LocationChanged events are hooked here.
        /// </summary>
        public ReaderView()
        {
            System.Console.WriteLine("ReaderView Const...");
            InitializeComponent();

            doc.EPUBLoadedEvent += new Document.EPUBLoaded(doc_EPUBLoadedEvent);
            doc.DocumentClickedEvent += new Document.DocumentClickedHandler(DocumentClicked);
            doc.LastPageEvent += new Document.LastPageHandler(gotolastPageNotification);
            doc.currentPagePositionEvent += new Document.currentPagePosition(doc_currentPagePositionEvent);
            doc.SliderChangeEvent += new Document.SliderChangeEventHandler(vertical_PageSliderChange);
            doc.verticalSliderMouseLeave += new Document.SliderMouseLeave(VerticalSliderMouseLeave);
            doc.bookmarkStatusEvent += new Document.bookmarkStatusHandler(BookmarkStatus);
            doc.horizontalSliderMarking += new Document.horizontalSliderHandler(SliderMarking);
            doc.loadingCompletedEvent += new Document.loadingStatusHandler(DocumentLoadingCompleted);
            doc.readerToGalleryEvent += new Document.readerToGalleryHandle(doc_readerToGalleryEvent);


            // Only Button senders are forwarded to the toolbar dispatcher, which picks its action
            // from the button's Name.
            doc.HandleVisibilityEvent += delegate (object sender, EventArgs e)
            {
                if (sender is Button)
                {
                    this.rtoolbar_ToolBarClickedEvent(sender, e);
                }
            };

            rtoolbar.ToolBarClickedEvent += new RToolBar.ClickedEventHandler(rtoolbar_ToolBarClickedEvent);
            rtoolbar.BookmarkClickEvent += new RToolBar.BookmarkEventHandler(rtoolbar_BookmarkClickEvent);
            rtoolbar.ZoomChangeEvent += new RToolBar.ZoomChangeEventHandler(rtoolbar_ZoomChangeEvent);


            // Fixed-layout books use only the Previous/Next page buttons and hide the bottom bar.
            // This branch reads Offline.epubView, so that shared view must already be assigned
            // when the reader is built.
            if (EPUBModel.Instance.isFixLayout)
            {
                rbottombar.Visibility = System.Windows.Visibility.Collapsed;
                NextChapter.Visibility = System.Windows.Visibility.Collapsed;
                PreviousChapter.Visibility = System.Windows.Visibility.Collapsed;
                Previous.Visibility = System.Windows.Visibility.Visible;
                Next.Visibility = System.Windows.Visibility.Visible;
                // The fixed-layout view reports each loaded page, so Previous/Next and the
                // bookmark toggle can be updated in epubView_pageLoaded.
                Offline.epubView.pageLoaded += new EpubView.epubPageLoaded(epubView_pageLoaded);
                Offline.epubView.closeViews += new EpubView.closeOtherViews(epubView_closeViews);
            }
            else
            {
                rbottombar.Visibility = System.Windows.Visibility.Visible;
                Previous.Visibility = System.Windows.Visibility.Visible;
                Next.Visibility = System.Windows.Visibility.Visible;
            }
            //Connect bottombar events..
            rbottombar.BottomBarClickedEvent += new RBottomBar.ClickedEventHandler(rbottombar_BottomBarClickedEvent);
            rbottombar.PageSliderChangeEvent += new RBottomBar.SliderChangeEventHandler(rbottombar_PageSliderChangeEvent);
            rbottombar.PreviewMouseLeftButtonUp += Rbottombar_PreviewMouseLeftButtonUp;
            rbottombar.GotoPageEvent += new RBottomBar.GotoPageEventHandler(rbottombar_GotoPageEvent);
            // The bottom bar's back-to-page link hands back a HistoryModel entry, and backtopage
            // restores that position.
            rbottombar.backToPaage += backtopage;
            // A minimize or maximize of the main window hides every floating view, because they
            // are positioned in screen coordinates.
            App.Current.MainWindow.StateChanged += stateChanged;

            // The settings window's events feed back into this control: theme, margin, zoom, font,
            // swipe mode and scroll mode.
            ePubSettings = new ePubSettingsView();
            ePubSettings.KeyDownEvent += FullScreen_KeyDownEvent;
            ePubSettings.ModeChangedEvent += new ePubSettingsView.ModeChanged(ModeChanged);
            ePubSettings.marginClickedEvent += new ePubSettingsView.MarginEventHandler(marginClickedEvent);
            ePubSettings.zoomClickedEvent += new ePubSettingsView.ClickedEventHandler(zoomClicked);
            ePubSettings.fontChangedEvent += new ePubSettingsView.fontChangedEventHandler(fontChanged);
            ePubSettings.swipeClickedEvent += new ePubSettingsView.SwipeEventHandler(swipeMode);
            ePubSettings.scrollClickedEvent += new ePubSettingsView.scrollEventHandler(scrollMode);  

            // Created here only so that the IsLoaded test in fixedlayoutSetting has an object; it
            // is replaced on each opening.
            ePubFixlayoutSetting = new ePubFixlayoutSettingsView();

            ePubCitation = new ePubCitationView();
            ePubCitation.KeyDownEvent += FullScreen_KeyDownEvent;

            if (EPUBModel.Instance.isFixLayout)
            {
                bottomgrid.Height = new GridLength(0);
            }
            else
            {
                bottomgrid.Height = new GridLength(25);
            }
            bottomgrid.Height = new GridLength(25);

            // The horizontal slider row starts with zero height. SliderMarking, swipeMode and
            // gridSettings raise it to 40 once there is something to show.
            rbottombar.horSliderGrid.Height = new GridLength(0);
            // Moving the main window repositions all floating views relative to their toolbar
            // anchors.
            App.Current.MainWindow.LocationChanged += new EventHandler(locationChanged);

            // In swipe mode the document keeps a right margin of epubMargin; in scroll mode it has
            // none. marginClickedEvent applies the same rule later.
            if (OfflineModel.Instance.epubSwipeMode)
            {
                doc.Margin = new System.Windows.Thickness(0, 0, OfflineModel.Instance.epubMargin, 0);
            }
            else
            {
                doc.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            }
            epubtoolTip = new EpubToolTipPopup();
            thumbnailView = new EpubPageThumbView();

            // When the document finishes loading, focus goes back to the floating book panel if it
            // is showing.
            doc.OnLoadFinishedEvent += OnDocumentLoadFinished;
            // Toolbar visibility requests from Button senders are routed through the same
            // dispatcher as toolbar clicks.
            rtoolbar.HandleVisibilityEvent += delegate (object sender, EventArgs e)
            {
                this.OnHandleVisibility(sender, e);
            };
        }

        /// <summary>
        /// Logs a slider-change insight event through CCRInsightCall, only when the publisher
        /// branding equals the resource compared here. It is attached to the whole bottom bar, so
        /// any left-button release inside it counts.
        /// </summary>
        private void Rbottombar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.SLIDERVALUECHANGE);
            }
        }

        /// <summary>
        /// Forwards Button senders to rtoolbar_ToolBarClickedEvent, which acts on the button's
        /// Name; other senders are ignored.
        /// </summary>
        private void OnHandleVisibility(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                this.rtoolbar_ToolBarClickedEvent(sender, e);
            }
        }

        /// <summary>
        /// Returns focus to the floating book panel after a document load, but only while that
        /// window is visible.
        /// </summary>
        private void OnDocumentLoadFinished(object sender, EventArgs e)
        {
            if (pop != null && pop.IsVisible)
            {
                pop.SetFocus();
            }
        }

        /// <summary>
        /// Called by the fixed-layout view. It closes that layout's settings window and then runs
        /// closeViews for the rest.
        /// </summary>
        private void epubView_closeViews()
        {
            if (ePubFixlayoutSetting != null)
            {
                ePubFixlayoutSetting.Close();
            }
            closeViews("");
        }


        /// <summary>
        /// The zoom ComboBox keeps the zoom value as text in each item's Tag, and doc.ZoomValue
        /// receives that text unchanged.
        /// </summary>
        private void rtoolbar_ZoomChangeEvent(object sender, EventArgs e)
        {
            ComboBoxItem zoomItem = (sender as ComboBox).SelectedItem as ComboBoxItem;
            doc.ZoomValue(zoomItem.Tag.ToString());
        }

        /// <summary>
        /// Jumps to the position the bottom bar has already put into pageSlider, for example after
        /// text entry. Scroll mode treats the slider value as a zero-based chapter index; swipe
        /// mode treats it as a page of the whole book. Any exception is swallowed.
        /// </summary>
        private void rbottombar_GotoPageEvent(object sender, EventArgs e)
        {
            var textBox = sender as TextBox;
            try
            {
                var normalSlider = rbottombar.pageSlider;
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    // Nothing happens when the slider already points at the chapter shown in
                    // TxtChapterOf. history() runs before curEPubChapter changes, so the entry it
                    // records is the chapter being left.
                    if ((normalSlider.Value + 1).ToString() != rbottombar.TxtChapterOf)
                    {
                        history();
                        OfflineModel.Instance.curEPubChapter = Convert.ToInt32(normalSlider.Value + 1);
                        // Chapters left after the target. With 12 chapters and slider value 4
                        // (chapter 5), this gives 12 - 4 - 1 = 7; it shows "0" when nothing is
                        // left.
                        if (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(normalSlider.Value) - 1 > 0)
                            rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(normalSlider.Value) - 1).ToString();
                        else
                            rbottombar.leftchapter.Text = "0";
                        rbottombar.TxtChapterOf = (Convert.ToInt32(normalSlider.Value) + 1).ToString();
                        doc.gotoPage(OfflineModel.Instance.curEPubChapter);
                    }
                }
                else
                {
                    int pageTotal = 0;
                    int pagesBefore = 0;
                    int chapNo = 0;
                    // The value is rounded to a whole page before mapping. The loop then finds the
                    // first chapter whose running page total reaches it.
                    normalSlider.Value = Convert.ToInt32(normalSlider.Value);
                    // Example with epubPageList [3,5,4] and value 6. Chapter 1 gives total 3,
                    // which is below 6. Chapter 2 gives total 8, which reaches 6, so pagesBefore
                    // is 3, the offset is 6 - 3 = 3 and chapNo is 2. If the value is above the sum
                    // of all counts, nothing matches and chapNo stays 0.
                    for (int k = 0; k < OfflineModel.Instance.epubPageList.Count; k++)
                    {
                        pagesBefore = pageTotal;
                        pageTotal = pageTotal + OfflineModel.Instance.epubPageList[k];
                        if (pageTotal >= Convert.ToInt32(normalSlider.Value))
                        {
                            OfflineModel.Instance.EPubPageOffset = Convert.ToInt32(normalSlider.Value) - pagesBefore;
                            // Offsets are 1-based. Value 0 would give offset 0 in chapter 1, so it
                            // is raised to 1.
                            if (OfflineModel.Instance.EPubPageOffset <= 0)
                                OfflineModel.Instance.EPubPageOffset = 1;
                            chapNo = k + 1;
                            break;
                        }
                    }
                    // The offset is capped at doc.epubsp.pages only when the target is the chapter
                    // already loaded; for another chapter that count is not used.
                    if (doc.epubsp != null)
                    {
                        if (OfflineModel.Instance.EPubPageOffset >= doc.epubsp.pages && chapNo == OfflineModel.Instance.curEPubChapter)
                            OfflineModel.Instance.EPubPageOffset = doc.epubsp.pages;
                    }

                    // SliderPage(true) is used when the chapter changes and SliderPage(false) when
                    // only the page within the current chapter changes. History is recorded only
                    // if the displayed page number differs.
                    if (OfflineModel.Instance.curEPubChapter != chapNo)
                    {
                        OfflineModel.Instance.curEPubChapter = chapNo;
                        if (normalSlider.Value.ToString() != rbottombar.TxtChapterOf)
                            history();
                        doc.SliderPage(true);
                    }
                    else
                    {
                        if (normalSlider.Value.ToString() != rbottombar.TxtChapterOf)
                            history();
                        doc.SliderPage(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Enables the navigation controls only when the document loading is completed.
        /// </summary>
        /// <param name="isCompleted"></param>
        /// 
        private void DocumentLoadingCompleted(bool isCompleted)
        {
            // gridSettings runs first, so button visibility reflects the current position before
            // the buttons are enabled or disabled.
            gridSettings();
            // While a document is loading, every navigation control is disabled: page and chapter
            // buttons, First/Last, and the slider. This blocks a second navigation in the middle
            // of a load.
            if (isCompleted)
            {
                this.Next.IsEnabled = true;
                this.NextChapter.IsEnabled = true;
                this.Previous.IsEnabled = true;
                this.PreviousChapter.IsEnabled = true;

                rbottombar.Last.IsEnabled = true;
                rbottombar.First.IsEnabled = true;
                // pageSlider is created only by sliderMarking, so it can still be null here.
                if (rbottombar.pageSlider != null)
                    rbottombar.pageSlider.IsEnabled = true;
            }
            else
            {
                this.Next.IsEnabled = false;
                this.NextChapter.IsEnabled = false;
                this.Previous.IsEnabled = false;
                this.PreviousChapter.IsEnabled = false;
                rbottombar.Last.IsEnabled = false;
                rbottombar.First.IsEnabled = false;
                if (rbottombar.pageSlider != null)
                    rbottombar.pageSlider.IsEnabled = false;
            }
        }

        /// <summary>
        /// Puts the bookmark state of the shown page onto the toolbar toggle. It does nothing when
        /// the bookmark feature is switched off.
        /// </summary>
        private void bookmarkevent(Boolean bookmark)
        {
            if (!OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                return;
            }
            //Bookmark available...
            if (bookmark)
            {
                rtoolbar.toggleBookmark.IsChecked = true;
            }
            else
            {
                rtoolbar.toggleBookmark.IsChecked = false;
            }
        }

        /// <summary>
        /// Handles the document reaching its last page. In swipe mode it places the slider at pages
        /// of earlier chapters plus the current offset. Example: epubPageList [3,5,4], chapter 2,
        /// offset 5: the slider goes to 3 + 5 = 8 and pages left are 5 - 5 = 0. Scroll mode is left
        /// unchanged.
        /// </summary>
        void gotolastPageNotification()
        {
            if (rbottombar.pageSlider == null)
                return;
            if (OfflineModel.Instance.epubSwipeMode)
            {
                int totalPages = 0;
                Console.WriteLine("Current chapter " + OfflineModel.Instance.curEPubChapter.ToString());
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    for (int i = 0; i < OfflineModel.Instance.curEPubChapter - 1; i++)
                    {
                        totalPages += OfflineModel.Instance.epubPageList[i];
                    }
                    rbottombar.pageSlider.Value = totalPages + OfflineModel.Instance.EPubPageOffset;
                }
                // The floor to 1 is applied after the slider value is set, so only the label and
                // the pages-left count below use the corrected offset.
                if (OfflineModel.Instance.EPubPageOffset <= 0)
                    OfflineModel.Instance.EPubPageOffset = 1;

                rbottombar.TxtChapterOf = (totalPages + OfflineModel.Instance.EPubPageOffset).ToString();
                // The total comes from pageList, which SliderMarking, swipeMode or scrollMode
                // assigned.
                rbottombar.TxtTotalChapter = pageList.Sum().ToString();
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    // Pages left in the current chapter is the chapter's count minus the offset,
                    // never below "0". curEPubChapter is 1-based, hence the -1 index.
                    if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset > 0)
                        rbottombar.leftchapter.Text = (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                }
            }
        }

        /// <summary>
        /// An empty value only closes the floating views. Otherwise everything up to the last '/'
        /// is dropped before navigating, so "Text/ch03.xhtml" becomes "ch03.xhtml"; history is
        /// recorded before the jump.
        /// </summary>
        private void DocumentClicked(string val)
        {
            closeViews("");
            if (val != "")
            {
                history();
                val = val.Substring(val.LastIndexOf('/') + 1);
                doc.navigateToEpubPage(val);
            }
        }

        /// <summary>
        /// Any main-window state change hides every floating view and the document's popup. The
        /// windows are hidden, not closed, so existing instances remain.
        /// </summary>
        void stateChanged(object sender, EventArgs e)
        {
            if (pop != null)
                pop.Hide();
            if (ePubSettings != null)
                ePubSettings.Hide();
            if (ePubSearch != null)
                ePubSearch.Hide();
            if (ePubCitation != null)
                ePubCitation.Hide();
            if (doc.epubsp != null)
            {
                if (doc.epubsp.popUp1.IsOpen)
                    doc.epubsp.popUp1.IsOpen = false;
            }
            if (ePubFixlayoutSetting != null)
            {
                ePubFixlayoutSetting.Hide();
            }
            if (thumbnailView != null)
            {
                thumbnailView.Hide();
            }
        }

        /// <summary>
        /// Restores a history entry. In scroll mode the entry's chapterNo drives everything:
        /// chapter 5 puts the slider at 4 and shows total - 5 chapters left. In swipe mode the
        /// entry's pageNo is placed on the slider and mapped to a chapter and offset, the same way
        /// as in rbottombar_GotoPageEvent.
        /// </summary>
        private void backtopage(HistoryModel historyData)
        {
            if (OfflineModel.Instance.epubSwipeMode == false)
            {
                OfflineModel.Instance.curEPubChapter = historyData.chapterNo;
                rbottombar.pageSlider.Value = historyData.chapterNo - 1;
                if (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(historyData.chapterNo) > 0)
                    rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(historyData.chapterNo)).ToString();
                else
                    rbottombar.leftchapter.Text = "0";
                rbottombar.TxtChapterOf = historyData.chapterNo.ToString();
                doc.gotoPage(historyData.chapterNo);
            }
            else
            {
                rbottombar.pageSlider.Value = historyData.pageNo;
                int pageTotal = 0;
                int pagesBefore = 0;
                int chapNo = 0;
                for (int k = 0; k < OfflineModel.Instance.epubPageList.Count; k++)
                {

                    pagesBefore = pageTotal;
                    pageTotal = pageTotal + OfflineModel.Instance.epubPageList[k];
                    // Same running-total search: the first chapter whose cumulative page count
                    // reaches the restored page, with the remainder as the 1-based offset.
                    if (pageTotal >= Convert.ToInt32(rbottombar.pageSlider.Value))
                    {
                        OfflineModel.Instance.EPubPageOffset = Convert.ToInt32(rbottombar.pageSlider.Value - pagesBefore);
                        if (OfflineModel.Instance.EPubPageOffset <= 0)
                            OfflineModel.Instance.EPubPageOffset = 1;
                        chapNo = k + 1;
                        break;
                    }
                }

                if (OfflineModel.Instance.curEPubChapter != chapNo)
                {
                    OfflineModel.Instance.curEPubChapter = chapNo;
                    doc.SliderPage(true);
                }
                else
                    doc.SliderPage(false);

                // A second guard against a zero offset before the labels are built; the mapping
                // above already raised values of 0 or less to 1.
                if (OfflineModel.Instance.EPubPageOffset == 0)
                    OfflineModel.Instance.EPubPageOffset = 1;
                rbottombar.TxtChapterOf = (historyData.pageNo).ToString();
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset > 0)
                        rbottombar.leftchapter.Text = (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                }
            }

        }

        /// <summary>
        /// Called when the pointer leaves the document's vertical slider. It stores the chapter and
        /// shows it as the back-to target on the bottom bar.
        /// </summary>
        private void VerticalSliderMouseLeave(int ChapterNo)
        {
            chapterNo = ChapterNo;
            rbottombar.HistoryString = chapterNo.ToString();
            rbottombar.HistoryTag = chapterNo;
        }

        /// <summary>
        /// Applies a new theme dictionary to every part of the reader. If the docked book panel is
        /// open, it reloads whichever tab is visible. Then the slider and bottom bar are restyled,
        /// the document is told, and outside high-contrast mode the toolbar and backgrounds follow
        /// the ePubMode value.
        /// </summary>
        private void ModeChanged(ResourceDictionary res)
        {
            resDictionary = res;
            // A zero-pixel GridLength prints as "0", so the panel counts as open for any other
            // width. Only one visible tab is refreshed, in the order TOC, bookmarks, notes,
            // highlights.
            if (bookPanelView.Width.ToString() != "0")
            {
                if (BP.tocView.IsVisible)
                {
                    BP.ModeChange(null);
                    BP.loadToc();
                }
                else if (BP.bookmarkView.IsVisible)
                {
                    BP.Bookmarks_MouseLeftButtonDown(null, null);
                    BP.bookmarkView.modeChange();
                }
                else if (BP.noteView.IsVisible)
                {
                    BP.Notes_MouseLeftButtonDown(null, null);
                    BP.noteView.modeChange();
                }
                else if (BP.highlightView.IsVisible)
                {
                    BP.Highlight_MouseLeftButtonDown(null, null);
                    BP.highlightView.modeChange();
                }
            }
            // The popped-out panel, when there is one, follows the new mode too.
            if (pop != null)
                pop.UpdateOnModeChange();
            if (rbottombar.pageSlider != null)
                rbottombar.pageSlider.Style = (Style)res["Horizontal_Slider"];
            // Replaces the bottom bar's merged dictionaries rather than adding to them, so styles
            // from the previous theme do not linger.
            rbottombar.Resources.MergedDictionaries.Clear();
            rbottombar.Resources.MergedDictionaries.Add(res);

            // A failure inside doc.ModeChange is swallowed so that the toolbar and background
            // still change.
            try
            {
                doc.ModeChange(res);
            }
            catch (Exception)
            {
            }

            // In high-contrast mode the toolbar and panel keep system colors; only the steps above
            // run.
            if (!SystemParameters.HighContrast)
            {
                rtoolbar.ModeChange(res);
                if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                    bookPanelGrid.Background = System.Windows.Media.Brushes.White;
                else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    bookPanelGrid.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#f9eccf"));
                else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    bookPanelGrid.Background = System.Windows.Media.Brushes.Black;
                // The control's own background copies the panel's, so both sides of the reader
                // match the theme: white, sepia or black.
                this.Background = bookPanelGrid.Background;
    
            }

        }

        /// <summary>
        /// Rebuilds all bottom-bar markers once the data is ready. In swipe mode it waits until a
        /// page count exists for every chapter, that is until epubPageList.Count equals
        /// DictChapters.Count, and returns early before then. When ready it sizes the bar, sets
        /// pageCount, rebuilds markers and the slider, and raises ReaderLoadedEvent.
        /// </summary>
        void SliderMarking()
        {
            if (OfflineModel.Instance.epubSwipeMode)
            {
                if (OfflineModel.Instance.epubPageList.Count == EPUBModel.Instance.DictChapters.Count)
                    bookmarklistloaded = true;
                else
                    return;
            }
            else
            {
                bookmarklistloaded = true;
            }
            // The flag was just set to true, so the loop body runs once and ends at the break.
            while (true)
            {
                if (bookmarklistloaded)
                {
                    bookmarklistloaded = false;
                    if (OfflineModel.Instance.epubSwipeMode)
                    {
                        // Swipe mode always shows the 65-pixel bar with a 40-pixel slider row.
                        // Scroll mode shows it only when the spine has more than one chapter.
                        bottomgrid.Height = new GridLength(65);
                        rbottombar.horSliderGrid.Height = new GridLength(40);
                    }
                    else
                    {
                        if (EPUBModel.Instance.Spine.Count > 1)
                        {
                            bottomgrid.Height = new GridLength(65);
                            rbottombar.horSliderGrid.Height = new GridLength(40);
                        }
                    }
                    pageList = OfflineModel.Instance.epubPageList;
                    pageCount = pageList.Sum();
                    // Scroll mode overrides the page sum with chapter count minus one, because its
                    // slider runs from 0 to the last chapter index.
                    if (!OfflineModel.Instance.epubSwipeMode)
                        pageCount = ReaderViewModel.Instance.totalChapter() - 1;
                    // Order matters: old markers are removed first, then chapter, bookmark and
                    // note markers are added, and sliderMarking adds the slider last so it is
                    // drawn above them.
                    clearNotifications();
                    chapterMarking();
                    bookmarkMarking();
                    noteMarking();
                    sliderMarking();
                    // Raised only after the slider exists, so listeners can rely on the bottom bar
                    // being complete.
                    ReaderLoadedEvent();
                    break;
                }
            }
        }

        /// <summary>
        /// Responsible for Bookmark Notification in Slider..
        /// </summary>
        /// 
        public void bookmarkMarking()
        {
            int chap = ReaderViewModel.Instance.totalChapter() - 2;
            // Width per unit of the slider. A 600-pixel line with pageCount 12 gives 50 pixels per
            // page. Zero width over zero count gives NaN, which the checks below turn into 0.
            double progress = rbottombar.sliderLine.ActualWidth / pageCount;
            // A red 5×5 square is placed for each saved bookmark whose chapter_number falls in the
            // range scanned below.
            for (int i = 0; i < BookmarkViewModel.Instance.BookmarkArrColl.Count; i++)
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    // The loop includes pageList.Count itself, so chapter numbers 0 through Count
                    // can match.
                    for (int k = 0; k < pageList.Count + 1; k++)
                    {
                        if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == k)
                        {
                            Rectangle r = new Rectangle();
                            r.Width = 5;
                            r.Height = 5;
                            r.HorizontalAlignment = HorizontalAlignment.Left;
                            r.Fill = System.Windows.Media.Brushes.Red;
                            // Position is one unit plus 3 pixels, plus the pages of every chapter
                            // before this one. With 50 pixels per page and counts [3,5,4], a
                            // bookmark in chapter 3 lands at 50 + 3 + 150 + 250 = 453.
                            double matg = (progress) + 3;
                            for (int j = 0; j < k - 1; j++)
                            {
                                matg = matg + (progress * pageList[j]);
                            }
                            // Chapter 1 is pinned at 6 pixels instead of using the formula.
                            if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == 1)
                                matg = 6;
                            if (double.IsNaN(matg))
                                matg = 0;
                            // A top margin of -15 lifts bookmark squares above the line. Note
                            // squares use +15, so the two kinds sit on opposite sides.
                            r.Margin = new Thickness(matg, -15, 0, 0);
                            rbottombar.hor_chapter_grid.Children.Add(r);
                            
                            break;
                        }
                    }
                }
                else //Normal
                {
                    // In scroll mode only chapter numbers from 0 up to pageCount - 1 are matched.
                    for (int k = 0; k < pageCount; k++)
                    {
                        if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == k)
                        {
                            Rectangle r = new Rectangle();
                            r.Width = 5;
                            r.Height = 5;
                            r.HorizontalAlignment = HorizontalAlignment.Left;
                            r.Fill = System.Windows.Media.Brushes.Red;
                            // Equals progress × (chapter − 1) + 3. With 50 pixels per chapter,
                            // chapter 4 lands at 153.
                            double matg = (progress) * Convert.ToInt32(BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number) + 3 - (progress);
                            if (BookmarkViewModel.Instance.BookmarkArrColl[i].chapter_number == 1)
                                matg = 6;
                            if (double.IsNaN(matg))
                                matg = 0;
                            r.Margin = new Thickness(matg, -15, 0, 0);
                            rbottombar.hor_chapter_grid.Children.Add(r);
                            break;
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Responsible for Note Notification in Slider..
        /// </summary>
        /// 
      public void noteMarking()
        {
            int chap = ReaderViewModel.Instance.totalChapter() - 2;
            // Same spacing as bookmarkMarking: slider width divided by pageCount.
            double progress = rbottombar.sliderLine.ActualWidth / pageCount;
            for (int i = 0; i < SaveHighlightViewModel.Instance.SavehighlightArrColl.Count; i++)
            {
                // Only entries of type "N" (notes) get a yellow marker; highlights stored in the
                // same collection are skipped.
                if (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].type == "N")
                {
                    if (OfflineModel.Instance.epubSwipeMode)
                    {
                        for (int k = 0; k < pageList.Count + 1; k++)
                        {
                            if (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number == k)
                            {
                                Rectangle r = new Rectangle();
                                r.Width = 5;
                                r.Height = 5;
                                r.HorizontalAlignment = HorizontalAlignment.Left;
                                r.Fill = System.Windows.Media.Brushes.Yellow;
                                // Same formula as bookmarks, but chapter 1 is not pinned here: it
                                // lands at one unit plus 3 pixels.
                                double matg = (progress) + 3;
                                for (int j = 0; j < k - 1; j++)
                                {
                                    matg = matg + (progress * pageList[j]);
                                }
                                if (double.IsNaN(matg))
                                    matg = 0;
                                r.Margin = new Thickness(matg, 15, 0, 0);
                                rbottombar.hor_chapter_grid.Children.Add(r);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int k = 0; k < pageCount; k++)
                        {
                            if (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number == k)
                            {
                                Rectangle r = new Rectangle();
                                r.Width = 5;
                                r.Height = 5;
                                r.HorizontalAlignment = HorizontalAlignment.Left;
                                r.Fill = System.Windows.Media.Brushes.Yellow;
                                // Scroll-mode position progress × (chapter − 1) + 3, with chapter
                                // 1 pinned at 6, as for bookmarks.
                                double matg = (progress) * Convert.ToInt32(SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number) + 3 - (progress);
                                if (SaveHighlightViewModel.Instance.SavehighlightArrColl[i].chapter_number == 1)
                                    matg = 6;
                                if (double.IsNaN(matg))
                                    matg = 0;
                                r.Margin = new Thickness(matg, 15, 0, 0);
                                rbottombar.hor_chapter_grid.Children.Add(r);
                                break;
                            }
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Replaces the bottom-bar slider with a new one. It attaches every mouse, key, focus and
        /// value handler, loads the slider style from the EPubToolbarStyle.xaml resource, sets the
        /// value from the current position, and adds the slider to hor_chapter_grid. Callers must
        /// set pageCount and pageList first, because Maximum comes from pageCount.
        /// </summary>
        void sliderMarking()
        {
            // Old Slider children are removed first, so only one slider at a time stays in the
            // grid.
            sliderClear();
            rbottombar.leftDetails.Visibility = System.Windows.Visibility.Visible;
            rbottombar.pageDetails.Visibility = System.Windows.Visibility.Visible;
            rbottombar.sliderLine.Visibility = System.Windows.Visibility.Visible;
            if (OfflineModel.Instance.epubSwipeMode)
                gridSettings();
            // The handlers attached below belong to this new instance.
            // rbottombar_PageSliderChangeEvent detaches itself from the current slider, so
            // attaching it here is what lets it run again.
            rbottombar.pageSlider = new Slider();
            rbottombar.pageSlider.Focusable = true;
            rbottombar.pageSlider.SmallChange = 1;
            rbottombar.pageSlider.LargeChange = 2;
            rbottombar.pageSlider.PreviewMouseLeftButtonDown += sliderPreviewMouseleftButtonDown;
            rbottombar.pageSlider.PreviewMouseLeftButtonUp += sliderPreviewMouseleftButtonUp;
            rbottombar.pageSlider.VerticalAlignment = VerticalAlignment.Center;
            ResourceDictionary HorzSliderStyle1 = (ResourceDictionary)Application.LoadComponent(new System.Uri(OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarStyle.xaml", UriKind.RelativeOrAbsolute));
            rbottombar.pageSlider.Style = (Style)HorzSliderStyle1["Horizontal_Slider"];
            rbottombar.pageSlider.FocusVisualStyle = (Style)HorzSliderStyle1["AccessibilityFocusVisual"];
            rbottombar.pageSlider.GotKeyboardFocus += pageSlider_GotKeyboardFocus;
            rbottombar.pageSlider.Margin = new Thickness(0, 0, 0, 0);
            // Registered with handledEventsToo set to true, so the arrow keys still reach
            // pageSlider_KeyDownEvent after the Slider has handled them.
            rbottombar.pageSlider.AddHandler(System.Windows.Controls.Slider.KeyDownEvent, new KeyEventHandler(pageSlider_KeyDownEvent), true);
            rbottombar.pageSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(rbottombar_PageSliderChangeEvent);
            rbottombar.pageSlider.MouseLeave += new MouseEventHandler(sliderMouseLeave);
            rbottombar.pageSlider.MouseEnter += new MouseEventHandler(sliderMouseEnter);
            rbottombar.pageSlider.MouseMove += new MouseEventHandler(sliderMouseMove);
            rbottombar.pageSlider.Loaded += pageSlider_Loaded;
            rbottombar.pageSlider.Minimum = 0;
            if (!OfflineModel.Instance.epubSwipeMode)
            {
                // Scroll mode: chapter n sits at slider value n-1; a chapter of 0 or less maps to
                // 0.
                if (OfflineModel.Instance.curEPubChapter > 0)
                    rbottombar.pageSlider.Value = OfflineModel.Instance.curEPubChapter - 1;
                else
                    rbottombar.pageSlider.Value = 0;
            }
            else
            {
                // Swipe mode start value. Chapter 1 starts from 0. Otherwise it is 1 plus the
                // pages of earlier chapters, minus one when that sum is above 1. Example: counts
                // [3,5,4], chapter 2, offset 2: 1 + 3 = 4, reduced to 3, so the slider shows 5.
                int totalPages = 1;
                Console.WriteLine("Current chapter " + OfflineModel.Instance.curEPubChapter.ToString());
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    if (OfflineModel.Instance.curEPubChapter == 1)
                    {
                        totalPages = 0;
                    }
                    for (int i = 0; i < OfflineModel.Instance.curEPubChapter - 1; i++)
                    {
                        totalPages += OfflineModel.Instance.epubPageList[i];
                    }
                    if (totalPages > 1)
                        totalPages--;

                    // An offset beyond the chapter's page count is reduced to that count.
                    // doc.epubsp.scrollValue is updated as well, so the document and the slider
                    // agree.
                    if (OfflineModel.Instance.EPubPageOffset > OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1])
                    {
                        OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1];
                        doc.epubsp.scrollValue = OfflineModel.Instance.EPubPageOffset;
                    }

                    Console.WriteLine(OfflineModel.Instance.EPubPageOffset);

                    rbottombar.pageSlider.Maximum = pageCount;
                    rbottombar.pageSlider.Value = totalPages + OfflineModel.Instance.EPubPageOffset;
                    rbottombar.TxtChapterOf = (totalPages + OfflineModel.Instance.EPubPageOffset).ToString();
                    rbottombar.TxtTotalChapter = pageCount.ToString();
                }
                // Chapter and offset are both raised from 0 to 1 before being used as 1-based
                // indexes below.
                if (OfflineModel.Instance.curEPubChapter == 0)
                    OfflineModel.Instance.curEPubChapter = 1;
                if (OfflineModel.Instance.EPubPageOffset == 0)
                    OfflineModel.Instance.EPubPageOffset = 1;
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset > 0)
                        rbottombar.leftchapter.Text = (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                }

            }
            rbottombar.pageSlider.Maximum = pageCount;

            // Added after all markers so that, at equal z-order, the slider is drawn above them.
            rbottombar.hor_chapter_grid.Children.Add(rbottombar.pageSlider);
            // A theme chosen earlier through ModeChanged overrides the default style just loaded.
            if (resDictionary != null)
                rbottombar.pageSlider.Style = (Style)resDictionary["Horizontal_Slider"];
            // The thumb only exists once the template is applied, so its handlers are attached in
            // SliderLoaded.
            rbottombar.pageSlider.Loaded += SliderLoaded;
        }

        /// <summary>
        /// Gives screen readers the slider's accessible name when it receives keyboard focus.
        /// </summary>
        private void pageSlider_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            rbottombar.pageSlider.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.EpubReader_PageSlider);
        }

        /// <summary>
        /// The slider is rebuilt after key navigation changes the page. This handler returns
        /// keyboard focus to the new slider when the last key pressed on the old one was Left or
        /// Right.
        /// </summary>
        private void pageSlider_Loaded(object sender, RoutedEventArgs e)
        {
            if (pageSliderkeyFocus)
                if (rbottombar.pageSlider != null)
                {
                    System.Windows.Input.Keyboard.Focus(rbottombar.pageSlider);
                }

        }
        /// <summary>
        /// True when the last key on the slider was Left or Right; read by pageSlider_Loaded.
        /// </summary>
        bool pageSliderkeyFocus = false;
        /// <summary>
        /// Left and Right on the slider turn pages through the same methods as the on-screen
        /// buttons, instead of only moving the slider value.
        /// </summary>
        private void pageSlider_KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Left)
            {
                Previous_Click(null, null);
                pageSliderkeyFocus = true;
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                Next_MouseLeftButtonDown(null, null);
                pageSliderkeyFocus = true;
            }
            else
            {
                pageSliderkeyFocus = false;
            }
        }

        /// <summary>
        /// WinForms preview handler that marks the four arrow keys as input keys, so a WinForms
        /// control would receive them rather than treat them as focus navigation.
        /// </summary>
        private void pageSlider_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Left:
                case System.Windows.Forms.Keys.Right:
                case System.Windows.Forms.Keys.Up:
                case System.Windows.Forms.Keys.Down:
                    e.IsInputKey = true;
                    return;
            }
        }

        /// <summary>
        /// Looks up PART_Track in the slider's template and hooks its Thumb for press, release and
        /// drag. If the template or track is missing, nothing is hooked; any exception is
        /// swallowed.
        /// </summary>
        void SliderLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Slider slider = sender as Slider;
                Thumb thumb = (sender as Slider).Template == null ? null : (sender as Slider).Template.FindName("PART_Track", slider) == null ? null : ((sender as Slider).Template.FindName("PART_Track", slider) as Track).Thumb;

                if (thumb != null)
                {
                    thumb.PreviewMouseLeftButtonDown += thumb_mouseleftbuttonDown;
                    thumb.PreviewMouseLeftButtonUp += thumb_mouseleftbuttonUp;
                    thumb.DragStarted += thumb_DragStarted;
                    thumb.DragCompleted += thumb_DragCompleted;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releasing the thumb hides the page tooltip.
        /// </summary>
        private void thumb_mouseleftbuttonUp(object sender, MouseButtonEventArgs e)
        {
            epubtoolTip.Hide();
        }

        /// <summary>
        /// Tells sliderPreviewMouseleftButtonUp that this press started on the thumb, so that
        /// release is not handled as a click on the track.
        /// </summary>
        private void thumb_mouseleftbuttonDown(object sender, MouseButtonEventArgs e)
        {
            thumbClicked = true;
        }

        /// <summary>
        /// Drag end is where the slider position becomes navigation; dragging itself only moves the
        /// tooltip. fromToc is cleared first so the document treats this as a slider move.
        /// </summary>
        private void thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            doc.epubsp.fromToc = false;
            Thumb _thumb = sender as Thumb;
            Slider _slider = _thumb.TemplatedParent as Slider;
            if (_thumb == null || _slider == null) return;
            dragging = false;
            epubtoolTip.Hide();
            if (!OfflineModel.Instance.epubSwipeMode)
            {
                // Scroll mode truncates the value to a chapter index. A drag ending at 4.7 gives
                // 4, which is chapter 5, and nothing happens if chapter 5 is already shown.
                _slider.Value = (int)_slider.Value;
                if ((_slider.Value + 1).ToString() != rbottombar.TxtChapterOf)
                {
                    history();
                    OfflineModel.Instance.curEPubChapter = Convert.ToInt32(_slider.Value + 1);
                    if (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(_slider.Value) - 1 > 0)
                        rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(_slider.Value) - 1).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                    rbottombar.TxtChapterOf = (Convert.ToInt32(_slider.Value) + 1).ToString();
                    doc.gotoPage(OfflineModel.Instance.curEPubChapter);
                }
            }
            else
            {
                int pageTotal = 0;
                int pagesBefore = 0;
                int chapNo = 0;
                // Swipe mode rounds to a whole page and maps it through the running page totals,
                // exactly as in rbottombar_GotoPageEvent.
                _slider.Value = Convert.ToInt32(_slider.Value);
                for (int k = 0; k < OfflineModel.Instance.epubPageList.Count; k++)
                {
                    pagesBefore = pageTotal;
                    pageTotal = pageTotal + OfflineModel.Instance.epubPageList[k];
                    if (pageTotal >= Convert.ToInt32(_slider.Value))
                    {
                        OfflineModel.Instance.EPubPageOffset = Convert.ToInt32(_slider.Value) - pagesBefore;
                        if (OfflineModel.Instance.EPubPageOffset <= 0)
                            OfflineModel.Instance.EPubPageOffset = 1;
                        chapNo = k + 1;
                        break;
                    }
                }

                if (doc.epubsp != null)
                {
                    if (OfflineModel.Instance.EPubPageOffset >= doc.epubsp.pages && chapNo == OfflineModel.Instance.curEPubChapter)
                        OfflineModel.Instance.EPubPageOffset = doc.epubsp.pages;
                }

                if (OfflineModel.Instance.curEPubChapter != chapNo)
                {
                    OfflineModel.Instance.curEPubChapter = chapNo;
                    if (_slider.Value.ToString() != rbottombar.TxtChapterOf)
                        history();
                    doc.SliderPage(true);
                }
                else
                {
                    if (_slider.Value.ToString() != rbottombar.TxtChapterOf)
                        history();
                    doc.SliderPage(false);
                }
            }
        }

        /// <summary>
        /// Starts drag mode so value changes show and activate the tooltip.
        /// </summary>
        private void thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            Thumb _thumb = sender as Thumb;
            Slider _slider = _thumb.TemplatedParent as Slider;
            dragging = true;
        }

        /// <summary>
        /// Click-to-jump on the track, skipped when the press began on the thumb. The value comes
        /// from the click's X position times Maximum/ActualWidth. With Maximum 9 and width 600, a
        /// click at X 300 gives 4.5, which scroll mode truncates to chapter index 4, that is
        /// chapter 5.
        /// </summary>
        private void sliderPreviewMouseleftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!thumbClicked)
            {
                System.Windows.Controls.Slider slider = sender as Slider;
                System.Windows.Point position = e.GetPosition(slider);
                double pixelsPerValue = slider.Maximum / slider.ActualWidth;
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    slider.Value = (int)(pixelsPerValue * position.X);
                    if ((slider.Value + 1).ToString() != rbottombar.TxtChapterOf)
                    {
                        history();
                        OfflineModel.Instance.curEPubChapter = Convert.ToInt32(slider.Value + 1);
                        if (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(slider.Value) - 1 > 0)
                            rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(slider.Value) - 1).ToString();
                        else
                            rbottombar.leftchapter.Text = "0";
                        rbottombar.TxtChapterOf = (Convert.ToInt32(slider.Value) + 1).ToString();
                        doc.gotoPage(OfflineModel.Instance.curEPubChapter);
                    }
                }
                else
                {
                    // In swipe mode history is taken before the move without checking whether the
                    // page changes; history() itself skips a duplicate of its last entry.
                    history();
                    slider.Value = pixelsPerValue * position.X;
                    int pageTotal = 0;
                    int pagesBefore = 0;
                    int chapNo = 0;
                    for (int k = 0; k < OfflineModel.Instance.epubPageList.Count; k++)
                    {

                        pagesBefore = pageTotal;
                        pageTotal = pageTotal + OfflineModel.Instance.epubPageList[k];
                        if (pageTotal >= Convert.ToInt32(slider.Value))
                        {
                            OfflineModel.Instance.EPubPageOffset = Convert.ToInt32(slider.Value - pagesBefore);
                            if (OfflineModel.Instance.EPubPageOffset <= 0)
                                OfflineModel.Instance.EPubPageOffset = 1;
                            chapNo = k + 1;
                            break;
                        }
                    }

                    if (OfflineModel.Instance.curEPubChapter != chapNo)
                    {
                        OfflineModel.Instance.curEPubChapter = chapNo;
                        doc.SliderPage(true);
                    }
                    else
                        doc.SliderPage(false);
                }
            }
            else thumbClicked = false;
        }

        private void sliderPreviewMouseleftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void sliderMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Appends the position currently shown to OfflineModel.Instance.epubHistory, unless the
        /// last entry already matches it. Scroll mode compares and stores chapter numbers; swipe
        /// mode compares and stores the page number in TxtChapterOf. Callers invoke it before
        /// changing the position, so the entry is where the reader was. TxtChapterOf must hold an
        /// integer, or Convert.ToInt32 throws.
        /// </summary>
        void history()
        {
            if (!OfflineModel.Instance.epubSwipeMode)
            {
                if (OfflineModel.Instance.epubHistory.Count > 0)
                {
                    if (OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].chapterNo != Convert.ToInt32(rbottombar.TxtChapterOf))
                        OfflineModel.Instance.epubHistory.Add(new HistoryModel() { chapterNo = OfflineModel.Instance.curEPubChapter, pageNo = 0, pagePer = 0 });
                }
                else
                    OfflineModel.Instance.epubHistory.Add(new HistoryModel() { chapterNo = OfflineModel.Instance.curEPubChapter, pageNo = 0, pagePer = 0 });
            }
            else
            {
                if (OfflineModel.Instance.epubHistory.Count > 0)
                {
                    if (OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].pageNo != Convert.ToInt32(rbottombar.TxtChapterOf))
                        OfflineModel.Instance.epubHistory.Add(new HistoryModel() { chapterNo = OfflineModel.Instance.curEPubChapter, pageNo = Convert.ToInt32(rbottombar.TxtChapterOf), pagePer = 0 });
                }
                else
                    OfflineModel.Instance.epubHistory.Add(new HistoryModel() { chapterNo = OfflineModel.Instance.curEPubChapter, pageNo = Convert.ToInt32(rbottombar.TxtChapterOf), pagePer = 0 });
            }
            // The newest entry becomes the back link's Tag and label text, which is how backtopage
            // receives it later.
            if (OfflineModel.Instance.epubHistory.Count > 0)
            {
                rbottombar.backtochapterLabel.Tag = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1];
                if (!OfflineModel.Instance.epubSwipeMode)
                    rbottombar.HistoryString = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].chapterNo.ToString();
                else
                    rbottombar.HistoryString = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].pageNo.ToString();
            }
        }

        /// <summary>
        /// Maps a zero-based spine index to a display title. It finds the spine item's raw source
        /// and uses the title of the first TOC entry with that source, or the spine ID if none
        /// matches. Any exception, such as an out-of-range index, returns "".
        /// </summary>
        string getChapterTitle(int spineIndex)
        {
            try
            {
                string source = EPUBModel.Instance.Spine.ElementAt(spineIndex).Value.rawSource;
                var tocEntry = EPUBModel.Instance.tocList.Where(x => x.Source == source).FirstOrDefault();
                if (tocEntry != null)
                {
                    source = tocEntry.Title;
                }
                else
                {
                    source = EPUBModel.Instance.Spine.ElementAt(spineIndex).Value.ID;
                }
                return source;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Records the pointer's screen Y when it enters the slider, so the tooltip can be placed
        /// 20 pixels above it.
        /// </summary>
        private void sliderMouseEnter(object sender, MouseEventArgs e)
        {
            Console.WriteLine("Mouse Enter");
            System.Drawing.Point vCurPoint = System.Windows.Forms.Control.MousePosition;
            pointY = vCurPoint.Y;
        }

        private void sliderMouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Removes Slider children from hor_chapter_grid before sliderMarking adds a new one;
        /// markers and other children stay.
        /// </summary>
        void sliderClear()
        {
            for (int a = 0; a < rbottombar.hor_chapter_grid.Children.Count; a++)
            {
                UIElement element = rbottombar.hor_chapter_grid.Children[a];
                if (element.GetType() == typeof(Slider))
                {
                    rbottombar.hor_chapter_grid.Children.Remove(element);
                }
            }

        }

        /// <summary>
        /// Adds an invisible 10×6 placeholder for each chapter boundary. In swipe mode each margin
        /// is the running sum of page widths: counts [3,5,4] at 50 pixels per page give 150, 400
        /// and 600. In scroll mode the markers are evenly spaced at progress, 2×progress, and so
        /// on.
        /// </summary>
        void chapterMarking()
        {
            double progress = rbottombar.sliderLine.ActualWidth / pageCount;
            double matg = 0;
            if (OfflineModel.Instance.epubSwipeMode)
            {
                for (int i = 0; i < pageList.Count; i++)
                {
                    Border img = new Border();
                    img.Width = 10;
                    img.Height = 6;
                    img.Background = System.Windows.Media.Brushes.Transparent;
                    img.HorizontalAlignment = HorizontalAlignment.Left;
                    img.BorderThickness = new Thickness(0, 0, 0, 0);
                    img.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    image.Source = null;
                    image.Width = 10;
                    image.Height = 6;
                    image.HorizontalAlignment = HorizontalAlignment.Center;
                    image.VerticalAlignment = VerticalAlignment.Center;
                    image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    img.Child = image;
                    double mat = matg + (progress * pageList[i]);
                    if (double.IsNaN(mat))
                        mat = 0;
                    img.Margin = new Thickness(mat, 0, 0, 0);
                    rbottombar.hor_chapter_grid.Children.Add(img);
                    matg = mat;
                }
            }
            else
            {
                for (int i = 0; i < pageCount; i++)
                {
                    Border img = new Border();
                    img.Width = 10;
                    img.Height = 6;
                    img.Background = System.Windows.Media.Brushes.Transparent;
                    img.HorizontalAlignment = HorizontalAlignment.Left;
                    img.BorderThickness = new Thickness(0, 0, 0, 0);
                    img.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    image.Source = null;
                    image.Width = 10;
                    image.Height = 6;
                    image.HorizontalAlignment = HorizontalAlignment.Center;
                    image.VerticalAlignment = VerticalAlignment.Center;
                    image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    img.Child = image;
                    double mat = matg + progress;
                    if (double.IsNaN(mat))
                        mat = 0;
                    img.Margin = new Thickness(mat, 0, 0, 0);
                    rbottombar.hor_chapter_grid.Children.Add(img);
                    matg = mat;
                }
            }
        }

        /// <summary>
        /// Removes marker elements from the bottom-bar grid, keeping Buttons, Lines and DockPanels.
        /// A child count of exactly three is taken to mean nothing needs removing.
        /// </summary>
        public void clearNotifications()
        {
            if (rbottombar.hor_chapter_grid.Children.Count != 3)
            {
                // Each sweep walks backward, so a removal skips no element.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = rbottombar.hor_chapter_grid.Children.Count - 1; j >= 0; j--)
                    {
                        UIElement element = rbottombar.hor_chapter_grid.Children[j];
                        // The type test is exact, so subclasses of the kept types are removed as
                        // well.
                        if (element.GetType() != typeof(System.Windows.Controls.Button) && element.GetType() != typeof(System.Windows.Shapes.Line) && element.GetType() != typeof(System.Windows.Controls.DockPanel))
                        {
                            rbottombar.hor_chapter_grid.Children.Remove(element);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same mirroring as bookmarkevent, but driven by the document's own bookmarkStatusEvent.
        /// </summary>
        void BookmarkStatus(Boolean Enabled)
        {
            if (!OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                return;
            }
            //Bookmark available...
            if (Enabled)
            {
                rtoolbar.toggleBookmark.IsChecked = true;
            }
            else
            {
                rtoolbar.toggleBookmark.IsChecked = false;
            }
        }
        /// <summary>
        /// Switches the reader to swipe (paged) mode. The choice is stored for the current book,
        /// bar labels and heights change, the document repaginates, pageCount becomes the sum of
        /// all chapter page counts, and markers and slider are rebuilt in the usual order.
        /// </summary>
        void swipeMode()
        {
            BooksDetailsCommand command = new BooksDetailsCommand();
            // Persists the reader mode for this site, book and user through BooksDetailsCommand.
            command.UpdateEpubReaderMode(ReaderViewModel.Instance.Book.site_id.ToString(), 
                ReaderViewModel.Instance.Book.dams_id.ToString(), ReaderViewModel.Instance.Book.user_id, ReaderViewType.SWIPE.Value);
            rbottombar.horSliderGrid.Height = new GridLength(40);
            rbottombar.leftText.Text = Properties.Resources.Pages_left_in_this_chapter;
            rbottombar.backtochapterLabel.Visibility = System.Windows.Visibility.Collapsed;
            rbottombar.backtoHeading.Text = Properties.Resources.Back_to_page;
            bottomgrid.Height = new GridLength(65);
            OfflineModel.Instance.gotoPage = 0;
            doc.swipeMode();
            gridSettings();
            // Swipe mode gives the document a right margin of epubMargin, as in the constructor
            // and marginClickedEvent.
            doc.Margin = new System.Windows.Thickness(0, 0, OfflineModel.Instance.epubMargin, 0);
            pageList = OfflineModel.Instance.epubPageList;
            // Summed explicitly. Counts [3,5,4] give a pageCount and slider Maximum of 12.
            pageCount = 0;
            for (int i = 0; i < pageList.Count; i++)
            {
                pageCount += pageList[i];
            }
            clearNotifications();
            chapterMarking();
            bookmarkMarking();
            noteMarking();
            sliderMarking();
        }

        /// <summary>
        /// Turns the docked book panel into a floating window. The docked panel's handlers are
        /// detached so it stops driving navigation, its column is collapsed to 0, and an
        /// ePubPopOutView is shown next to the toolbar's BookPanel button. The browser reloads
        /// after layout because the document area has just grown.
        /// </summary>
        void popoutClicked()
        {

            // Removing a newly built delegate still works, because C# delegate removal matches on
            // target and method rather than on the instance.
            BP.BookpanelEvent -= new BookPanel.BookpanelEventHandler(bookPanel_BookpanelEvent);
            BP.TOCClickedEvent -= new BookPanel.TOCClicked(tocClickedEvent);
            BP.popoutClickedEvent -= new BookPanel.popoutClicked(popoutClicked);
            BP.BorderThickness = new Thickness(0, 0, 0, 0);
            bookPanelView.Width = new GridLength(0, GridUnitType.Pixel);
            pop = new ePubPopOutView();
            pop.Owner = Window.GetWindow(this);
            pop.ShowInTaskbar = false;
            pop.WindowStyle = WindowStyle.None;
            pop.KeyDownEvent += FullScreen_KeyDownEvent;
            pop.TOCClickedEvent += new ePubPopOutView.tocClicked(tocClickedEvent);
            pop.popinBookpanelEvent += new ePubPopOutView.popinBookpanelEventHandler(bookPanel_BookpanelEvent);
            // Removing before adding ensures the handler is attached only once.
            pop.EnhAncillaryEvent -= new ePubPopOutView.enhAncillaryEventHandler(enhAncillary_ClickedEvent);
            pop.EnhAncillaryEvent += new ePubPopOutView.enhAncillaryEventHandler(enhAncillary_ClickedEvent);
            pop.popInClickedEvent += new ePubPopOutView.popInClicked(popinClicked);
            // Placed 30 pixels left of and 30 pixels below the BookPanel button's top-left corner
            // in screen coordinates.
            pop.Left = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).X - 30;
            pop.Top = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
            pop.Show();
            pop.Activate();
            UpdateLayout();
            if (doc.epubsp != null)
                doc.epubsp.BrowserReload();
        }

        /// <summary>
        /// Sizes the docked panel's lists from the main window height minus 150 in full screen or
        /// 190 otherwise. A 900-pixel window that is not full screen gives grids of 710, a TOC view
        /// of 700 and a note scroll of 620. It does nothing before a BookPanel exists.
        /// </summary>
        private void RePopin()
        {
            double minus = 0;
            if (OfflineModel.Instance.isfullScreen || isFullScreen)
            {
                minus = 150;
            }
            else
            {
                minus = 190;
            }
            if (BP != null)
            {
                BP.tocView.Height = Application.Current.MainWindow.ActualHeight - (minus + 10);
                BP.TocGrid.Height = Application.Current.MainWindow.ActualHeight - minus;
                BP.BkGrid.Height = Application.Current.MainWindow.ActualHeight - minus;
                BP.noteView.noteScroll.Height = Application.Current.MainWindow.ActualHeight - (minus + 80);
                BP.NoteGrid.Height = Application.Current.MainWindow.ActualHeight - minus;
                BP.HighlightGrid.Height = Application.Current.MainWindow.ActualHeight - minus;
            }
        }

        /// <summary>
        /// Docks the book panel into the side column, 370 pixels wide for fixed layout and 465
        /// otherwise. Any old child is cleared, a new BookPanel is built with the theme's
        /// background, the table of contents is loaded, handlers are attached and a floating popout
        /// is closed. Listeners are then told whether the TOC tab is visible.
        /// </summary>
        void popinClicked()
        {
            if (EPUBModel.Instance.isFixLayout)
            {
                bookPanelView.Width = new GridLength(370, GridUnitType.Pixel);
            }
            else
            {
                bookPanelView.Width = new GridLength(465, GridUnitType.Pixel);
            }
            bookPanelGrid.Children.Clear();

            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                bookPanelGrid.Background = System.Windows.Media.Brushes.White;
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                bookPanelGrid.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#f9eccf"));
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                bookPanelGrid.Background = System.Windows.Media.Brushes.Black;

            BP = new BookPanel();
            BP.BorderThickness = new Thickness(1, 1, 1, 1);
            BP.popoutgrid.Visibility = System.Windows.Visibility.Visible;
            BP.loadToc();

            // The popout control is hidden for the branding compared here; every other branding
            // can float the panel again.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera)
            {
                BP.txtPopout.Visibility = System.Windows.Visibility.Collapsed;
                BP.imgPopout.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                BP.imgPopout.Visibility = System.Windows.Visibility.Visible;
                BP.popoutgrid.Visibility = Visibility.Visible;
                BP.txtPopout.Visibility = System.Windows.Visibility.Visible;
            }
            // Sized before insertion so the panel appears at the current window height.
            RePopin();
            bookPanelGrid.Children.Add(BP);
            BP.BookpanelEvent += new BookPanel.BookpanelEventHandler(bookPanel_BookpanelEvent);
            BP.TOCClickedEvent += new BookPanel.TOCClicked(tocClickedEvent);
            BP.popoutClickedEvent += new BookPanel.popoutClicked(popoutClicked);
            if (pop != null)
            {
                pop.Close();
            }

            UpdateLayout();
            // Read after UpdateLayout, so IsVisible reflects the panel that was just added.
            IsTocVisible = BP != null && BP.tocView.IsVisible;
            OnBookPanelVisibleChanged();
        }

        /// <summary>
        /// Static: whether the docked book panel's TOC tab was visible after the last dock or
        /// toggle. It is updated together with BookPanelVisibleChanged.
        /// </summary>
        public static bool IsTocVisible { get; private set; }
        /// <summary>
        /// Raised after the book panel is docked, opened or closed. Listeners read IsTocVisible.
        /// </summary>
        public event EventHandler BookPanelVisibleChanged;
        private void OnBookPanelVisibleChanged()
        {
            if (BookPanelVisibleChanged != null)
            {
                BookPanelVisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When the main window moves, each floating view is moved back to its anchor: the popout
        /// and citation next to their toolbar buttons, search and settings through the DPI-aware
        /// helpers, thumbnails along the bottom of appGrid, and media inset inside appGrid.
        /// Exceptions, such as PointToScreen on an element that is not connected, are swallowed.
        /// </summary>
        private void locationChanged(object sender, EventArgs e)
        {
            try
            {
                if (pop != null)
                {
                    pop.Left = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).X - 30;
                    pop.Top = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                }
                if (ePubSettings != null)
                {
                    SetOrUpdateSettingsViewLocation();
                }
                if (ePubSearch != null)
                {
                    SetOrUpdateSearchViewLocation();
                }
                if (ePubCitation != null)
                {
                    ePubCitation.Left = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).X - 330;
                    ePubCitation.Top = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                }
                if (ePubFixlayoutSetting != null)
                {
                    ePubFixlayoutSetting.Left = rtoolbar.Settings.PointToScreen(new System.Windows.Point(0, 0)).X - 254;
                    ePubFixlayoutSetting.Top = rtoolbar.Settings.PointToScreen(new System.Windows.Point(0, 0)).Y + 27;
                }
                if (thumbnailView != null)
                {
                    // The thumbnail strip spans appGrid's width and sits 115 pixels above its
                    // bottom edge.
                    thumbnailView.Width = appGrid.ActualWidth;
                    thumbnailView.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X - 2;
                    thumbnailView.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + (appGrid.ActualHeight) - (18 + 97);
                }
                if (enhAncillary != null)
                {
                    // The media window fills appGrid less 20 pixels on each side, 40 at the top
                    // and 55 at the bottom.
                    enhAncillary.Width = appGrid.ActualWidth - 40;
                    enhAncillary.Height = appGrid.ActualHeight - 95;
                    enhAncillary.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X + 20;
                    enhAncillary.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + 40;
                }
            }
            catch { }
        }

        /// <summary>
        /// Closes the document's selection popup when the main window loses activation, so the
        /// popup does not float over other windows.
        /// </summary>
        public void MainWindowDeactivated()
        {
            if (doc.epubsp != null)
            {
                if (doc.epubsp.popUp1.IsOpen)
                    doc.epubsp.popUp1.IsOpen = false;
            }
        }

        /// <summary>
        /// Like stateChanged, but the thumbnail window is closed rather than hidden, so the next
        /// toggle builds a new one.
        /// </summary>
        public void modechanged(WindowState mode)
        {
            if (pop != null)
                pop.Hide();
            if (ePubSettings != null)
                ePubSettings.Hide();
            if (ePubSearch != null)
                ePubSearch.Hide();
            if (ePubCitation != null)
                ePubCitation.Hide();
            if (doc.epubsp != null)
            {
                if (doc.epubsp.popUp1.IsOpen)
                    doc.epubsp.popUp1.IsOpen = false;
            }
            if (thumbnailView != null)
            {
                thumbnailView.Close();
            }
        }
        /// <summary>
        /// Relocates and reactivates each floating view whose ShowActivated is true, after RePopin
        /// resizes the docked panel. The left and top arguments are not used; positions come from
        /// the anchor controls. Exceptions are swallowed.
        /// </summary>
        public void locationChanges(double left, double top)
        {
            try
            {
                RePopin();
                if (pop != null)
                {
                    if (pop.ShowActivated)
                    {
                        pop.Left = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).X - 30;
                        pop.Top = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                        pop.Activate();
                        pop.resizeMediaView();
                    }
                }
                

                if (ePubSettings != null)
                {
                    if (ePubSettings.ShowActivated)
                    {
                        SetOrUpdateSettingsViewLocation();
                        ePubSettings.Activate();
                    }
                }
                
                if (ePubSearch != null)
                {
                    if (ePubSearch.ShowActivated)
                    {
                        SetOrUpdateSearchViewLocation();
                        ePubSearch.Activate();
                    } 
                }
                if (ePubCitation != null)
                {
                    if (ePubCitation.ShowActivated)
                    {
                        ePubCitation.Left = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).X - 330;
                        ePubCitation.Top = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                        ePubCitation.Activate();
                    }
                }

                if (thumbnailView != null)
                {
                    if (thumbnailView.ShowActivated)
                    {
                        thumbnailView.Width = appGrid.ActualWidth;
                        thumbnailView.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X - 2;
                        thumbnailView.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + (appGrid.ActualHeight) - (18 + 97);
                        thumbnailView.Activate();
                    }
                }

                if (enhAncillary != null)
                {
                    if (enhAncillary.ShowActivated)
                    {
                        enhAncillary.Width = appGrid.ActualWidth - 40;
                        enhAncillary.Height = appGrid.ActualHeight - 95;
                        enhAncillary.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X + 20;
                        enhAncillary.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + 40;
                        enhAncillary.Activate();
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// Hides the floating book panel when the reader is deactivated, if that window's
        /// ShowActivated is set.
        /// </summary>
        public void deactivation()
        {
            if (pop != null)
            {
                if (pop.ShowActivated)
                {
                    pop.Hide();
                }
            }
        }

        /// <summary>
        /// Navigates to the table-of-contents entry picked in the book panel. The entry's NavPoint
        /// is kept in the TreeViewItem's Tag. Every pick resets the offset to page 1. Fixed-layout
        /// books navigate through the epub view by source; reflowable books resolve the chapter
        /// number, update slider and history, then navigate doc.
        /// </summary>
        void tocClickedEvent(object sender, RoutedPropertyChangedEventArgs<Object> e, string action)
        {
            TreeViewItem tocItem = (TreeViewItem)e.NewValue;
            if (tocItem != null)
            {
                OfflineModel.Instance.EPubPageOffset = 1;
                Epub.NavPoint navPoint = (Epub.NavPoint)tocItem.Tag;

                if (EPUBModel.Instance.isFixLayout)
                {
                    doc.epubViewTOCNavigation(navPoint.Source);
                }
                else
                {
                    // An entry without an OPF id leaves chapterNo holding its previous value.
                    if (navPoint.OpfId != "")
                    {
                        chapterNo = ePubChapterTitle.Instance.getChapterNumber(navPoint.OpfId);
                    }
                    // fromToc marks this navigation as coming from the table of contents;
                    // thumb_DragCompleted clears it for slider moves.
                    doc.epubsp.fromToc = true;
                #region backtobookmark
                    // Scroll mode moves the slider to the chapter and records history only when
                    // the chapter changes. Swipe mode always records history and leaves the slider
                    // to the document's position events.
                    if (!OfflineModel.Instance.epubSwipeMode)
                    {
                        // chapterNo here is the picked entry's chapter; an entry with no OPF id
                        // keeps the last value.
                        if (rbottombar.pageSlider != null)
                            rbottombar.pageSlider.Value = chapterNo - 1;
                        if (chapterNo.ToString() != rbottombar.TxtChapterOf)
                        {
                            history();
                            OfflineModel.Instance.curEPubChapter = chapterNo;
                            if (ReaderViewModel.Instance.totalChapter() - chapterNo > 0)
                                rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - chapterNo).ToString();
                            else
                                rbottombar.leftchapter.Text = "0";
                            rbottombar.TxtChapterOf = chapterNo.ToString();
                        }
                    }
                    else
                    {
                        history();
                        OfflineModel.Instance.curEPubChapter = chapterNo;
                    }
                    doc.navigateToEpubPage(navPoint.Source);
                    #endregion
                }
                // Refreshes button visibility for the new chapter, then returns focus to the
                // floating panel if there is one, so several entries can be picked in a row.
                gridSettings();
                if (pop != null)
                    pop.Activate();
            }
        }

        /// <summary>
        /// Returns "1" the first time a given opfId is reported for a book's dams_id, and "0" for
        /// repeats. The ids seen are kept in ReaderViewModel.Instance.Chpaters, which is created on
        /// first use. Example: "a" then "b" then "a" for one book return "1", "1", "0".
        /// </summary>
        public string GetChapterCount(string dams_id, string opfId)
        {
            int res = 0;
            if (ReaderViewModel.Instance.Chpaters != null)
            {
                if (ReaderViewModel.Instance.Chpaters.ContainsKey(dams_id))
                {
                    List<string> chap = ReaderViewModel.Instance.Chpaters[dams_id];
                    if (chap.Contains(opfId))
                    {
                        res = 0;
                    }
                    else
                    {
                        res = 1;

                        chap.Add(opfId);
                        ReaderViewModel.Instance.Chpaters[dams_id] = chap;
                    }
                }
                else
                {
                    List<string> chap = new List<string>();
                    chap.Add(opfId);
                    ReaderViewModel.Instance.Chpaters.Add(dams_id, chap);
                    res = 1;
                }
            }
            else
            {
                List<string> chap = new List<string>();
                chap.Add(opfId);
                ReaderViewModel.Instance.Chpaters = new Dictionary<string, List<string>>();
                ReaderViewModel.Instance.Chpaters.Add(dams_id, chap);
                res = 1;
            }
            return res.ToString();

        }

        /// <summary>
        /// Handles a selection in a book-panel list. Action "" or "gotoPage" navigates to the
        /// picked fixed-layout thumbnail, bookmark, highlight or note, or TOC entry; any other
        /// action deletes the picked bookmark or highlight. Returns at once when nothing is
        /// selected.
        /// </summary>
        void bookPanel_BookpanelEvent(object sender, EventArgs e, string action)
        {
            if (doc.epubsp != null)
                doc.epubsp.fromToc = true;

            if ((sender as ListView).SelectedItem == null)
            {
                return;
            }
            // Each as-cast gives null unless the selected item is of that type, so at most one of
            // these models is set for a given list.
            EpubHighlightModel hightlightModel = (sender as ListView).SelectedItem as EpubHighlightModel;
            Epub.NavPoint navPoint = (sender as ListView).SelectedItem as Epub.NavPoint;
            Bookmark bookmarkModel = (sender as ListBox).SelectedItem as Bookmark;
            FixlayoutThumb fixLayoutThumb = (sender as ListView).SelectedItem as FixlayoutThumb;

            if (action == "" || action == "gotoPage")
            {
                if (EPUBModel.Instance.isFixLayout)
                {
                    if (fixLayoutThumb != null)
                    {
                        string selectedPage = "";
                        if (fixLayoutThumb != null)
                        {
                            // A thumbnail can hold a two-page spread. The right page is chosen
                            // unless it is empty, null or the text "null", in which case the left
                            // page is used.
                            if ((fixLayoutThumb.RightPage == "" || fixLayoutThumb.RightPage == "null") || fixLayoutThumb.RightPage == null)
                            {
                                selectedPage = fixLayoutThumb.LeftPage;
                            }
                            else if ((fixLayoutThumb.LeftPage == "" || fixLayoutThumb.LeftPage == "null") || fixLayoutThumb.LeftPage == null)
                            {
                                selectedPage = fixLayoutThumb.RightPage;
                            }
                            else
                            {
                                selectedPage = fixLayoutThumb.RightPage;
                            }
                            System.Console.WriteLine(fixLayoutThumb.LeftPage + " // " + fixLayoutThumb.RightPage);
                        }
                        doc.epubViewGotopage(selectedPage);
                    }
                }
                else
                {
                    if (bookmarkModel != null)
                    {
                        // Swipe mode compares the bookmark's location, and scroll mode its chapter
                        // number, with the label, so history is only recorded for a real move.
                        if (OfflineModel.Instance.epubSwipeMode)
                        {
                            if (bookmarkModel.location != rbottombar.TxtChapterOf)
                            {
                                history();
                            }
                        }
                        else
                        {
                            if (bookmarkModel.chapter_number.ToString() != rbottombar.TxtChapterOf)
                            {
                                history();
                            }
                        }
                        // The bookmark is matched to a spine item by OPF id. SelectedEpubBookmark
                        // is set before navigating, and the loop stops at the first match.
                        for (int i = 0; i < EPUBModel.Instance.Spine.Count; i++)
                        {
                            if (EPUBModel.Instance.Spine.ElementAt(i).Value.ID == bookmarkModel.opf_id)
                            {
                                OfflineModel.Instance.SelectedEpubBookmark = bookmarkModel;
                                doc.navigateToEpubPage(EPUBModel.Instance.Spine.ElementAt(i).Value.rawSource);
                                return;
                            }
                        }
                    }
                    else if (hightlightModel != null)
                    {
                        if (OfflineModel.Instance.epubSwipeMode)
                        {
                            history();
                        }
                        else
                        {
                            if (hightlightModel.chapter_number.ToString() != rbottombar.TxtChapterOf)
                            {
                                history();
                            }
                        }

                        for (int i = 0; i < EPUBModel.Instance.Spine.Count; i++)
                        {
                            if (EPUBModel.Instance.Spine.ElementAt(i).Value.ID == hightlightModel.opfid)
                            {
                                // gotoLoacation tells the page which mark to bring into view:
                                // "hl_" plus the id for a highlight and "nt_" plus the id for a
                                // note.
                                if (hightlightModel.type == "H")
                                {
                                    doc.epubsp.gotoLoacation = "hl_" + hightlightModel.highlightId;
                                }
                                else
                                {
                                    doc.epubsp.gotoLoacation = "nt_" + hightlightModel.highlightId;
                                }
                                doc.navigateToEpubPage(EPUBModel.Instance.Spine.ElementAt(i).Value.rawSource);
                            }
                        }
                    }
                    else
                    {
                        // The remaining case is a TOC NavPoint, navigated by its Source, after
                        // which the floating views close.
                        doc.navigateToEpubPage(navPoint.Source);
                        closeViews("");

                    }
                }
            }
            else
            {
                // Any other action removes the item. A bookmark goes to BookmarkViewModel.Bookmark
                // and bookmarkCheck refreshes the toggle; a highlight or note is deleted by type
                // and id through SaveHighlightViewModel.
                if (bookmarkModel != null)
                {
                    BookmarkViewModel.Instance.Bookmark(bookmarkModel, String.Empty, 0.0, 0.0, false, true);
                    doc.epubsp.bookmarkCheck();
                }
                else if (hightlightModel != null)
                {
                    SaveHighlightViewModel.Instance.deleteEpubHighlightFromDB(hightlightModel.type, hightlightModel.highlightId, Enum.EpubHighlightEvent.EPUB_HIGHLIGHT_DELETESELECTED.Value);
                }
            }

        }

        /// <summary>
        /// Syncs the bottom bar to the document's current position. When tolastpage is true it
        /// returns at once, leaving that case to gotolastPageNotification. The bar is visible only
        /// once a slider exists.
        /// </summary>
        void doc_currentPagePositionEvent(bool tolastpage)
        {
            if (tolastpage)
                return;
            if (rbottombar.pageSlider != null)
            {
                rbottombar.MainGridVisiblity = Visibility.Visible;
                if (OfflineModel.Instance.epubSwipeMode)
                    gridSettings();
            }
            else
            {
                rbottombar.MainGridVisiblity = Visibility.Hidden;
            }
            // Swipe mode uses the same start formula as sliderMarking. The offset is capped at the
            // chapter's page count before pages left are counted, and the bookmark toggle is then
            // refreshed for the new page.
            if (OfflineModel.Instance.epubSwipeMode)
            {
                int totalPages = 1;
                Console.WriteLine("Current chapter " + OfflineModel.Instance.curEPubChapter.ToString());
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    if (OfflineModel.Instance.curEPubChapter == 1)
                    {
                        totalPages = 0;
                    }
                    for (int i = 0; i < OfflineModel.Instance.curEPubChapter - 1; i++)
                    {
                        totalPages += OfflineModel.Instance.epubPageList[i];
                    }
                    if (totalPages > 1)
                        totalPages--;
                    rbottombar.pageSlider.Value = totalPages + OfflineModel.Instance.EPubPageOffset;
                }

                rbottombar.TxtChapterOf = (totalPages + OfflineModel.Instance.EPubPageOffset).ToString();
                rbottombar.TxtTotalChapter = pageCount.ToString();
                if (OfflineModel.Instance.epubPageList.Count > 0)
                {
                    if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] < OfflineModel.Instance.EPubPageOffset)
                        OfflineModel.Instance.EPubPageOffset = OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1];
                    if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset > 0)
                        rbottombar.leftchapter.Text = (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                }
                doc.epubsp.bookmarkCheck();
            }
            else
            {
                // Scroll mode puts the slider at chapter − 1 and shows chapters left as total −
                // chapter, never below 0.
                if (rbottombar.pageSlider != null)
                {
                    rbottombar.pageSlider.Value = OfflineModel.Instance.curEPubChapter - 1;
                    rbottombar.TxtChapterOf = OfflineModel.Instance.curEPubChapter.ToString();
                    if (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter > 0)
                        rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                }
            }
        }

        /// <summary>
        /// Runs once the EPUB is loaded. It moves keyboard focus to the back button, applies the
        /// stored theme, sizes the vertical slider to the chapter count minus one and clears old
        /// markers. It then subscribes to the page view's bookmark, slider, key, loading and
        /// slider-visibility events, each time this event fires.
        /// </summary>
        void doc_EPUBLoadedEvent(object sender, RoutedEventArgs e)
        {
            if (rtoolbar.BacktoBookshelf != null)
            {
                System.Windows.Input.Keyboard.Focus(rtoolbar.BacktoBookshelf);
            }

            ResourceDictionary res = ePubResourceChecking.Instance.getResource();
            ModeChanged(res);
            if (doc.ver_slider != null)
                doc.ver_slider.Maximum = ReaderViewModel.Instance.totalChapter() - 1;
            clearNotifications();
            doc.epubsp.bookmarkEvent += new EpubSPView.bookmarkHandle(bookmarkevent);
            doc.epubsp.sliderUpdationEvent += new EpubSPView.sliderUpdationHandle(SliderUpdationFromReader);
            doc.epubsp.leftKeyClicked += new EpubSPView.leftKeyClickedHandler(documentLeftKeyClicked);
            doc.epubsp.rightKeyClicked += new EpubSPView.rightKeyClickedHandler(documentRightKeyClicked);
            doc.epubsp.loadingCompletedEvent += new EpubSPView.loadingStatusHandler(DocumentLoadingCompleted);
            doc.epubsp.SliderShowing += SliderShownig;
        }

        /// <summary>
        /// Records whether the slider is shown in OfflineModel.Instance.isSliderLoded and shows or
        /// collapses the bottom bar's main grid to match.
        /// </summary>
        private void SliderShownig(bool isShow)
        {
            gridSettings();
            if (isShow)
            {
                OfflineModel.Instance.isSliderLoded = true;
                rbottombar.MainGridVisiblity = Visibility.Visible;
            }
            else
            {
                OfflineModel.Instance.isSliderLoded = false;
                rbottombar.MainGridVisiblity = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Right and left keys inside the document page use the same methods as the Next and
        /// Previous buttons.
        /// </summary>
        private void documentRightKeyClicked()
        {
            Next_MouseLeftButtonDown(null, null);
        }

        private void documentLeftKeyClicked()
        {
            Previous_Click(null, null);
        }

        /// <summary>
        /// Syncs slider, labels and pages left after the document itself moved, using the same
        /// formulas as sliderMarking. It does nothing before a slider exists.
        /// </summary>
        private void SliderUpdationFromReader()
        {
            if (rbottombar.pageSlider != null)
            {
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    if (OfflineModel.Instance.curEPubChapter > 0)
                        rbottombar.pageSlider.Value = OfflineModel.Instance.curEPubChapter - 1;
                    else
                        rbottombar.pageSlider.Value = 0;
                    if (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(rbottombar.pageSlider.Value) - 1 > 0)
                        rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - Convert.ToInt16(rbottombar.pageSlider.Value) - 1).ToString();
                    else
                        rbottombar.leftchapter.Text = "0";
                    rbottombar.TxtChapterOf = (Convert.ToInt32(rbottombar.pageSlider.Value) + 1).ToString();
                }
                else
                {
                    int totalPages = 1;
                    Console.WriteLine("Current chapter " + OfflineModel.Instance.curEPubChapter.ToString());
                    if (OfflineModel.Instance.epubPageList.Count > 0)
                    {
                        if (OfflineModel.Instance.curEPubChapter == 1)
                        {
                            totalPages = 0;
                        }
                        for (int i = 0; i < OfflineModel.Instance.curEPubChapter - 1; i++)
                        {
                            totalPages += OfflineModel.Instance.epubPageList[i];
                        }
                        if (totalPages > 1)
                            totalPages--;
                        rbottombar.pageSlider.Value = totalPages + OfflineModel.Instance.EPubPageOffset;
                        rbottombar.TxtChapterOf = (totalPages + OfflineModel.Instance.EPubPageOffset).ToString();
                        rbottombar.TxtTotalChapter = pageCount.ToString();
                    }
                    if (OfflineModel.Instance.curEPubChapter == 0)
                        OfflineModel.Instance.curEPubChapter = 1;
                    if (OfflineModel.Instance.EPubPageOffset == 0)
                        OfflineModel.Instance.EPubPageOffset = 1;
                    if (OfflineModel.Instance.epubPageList.Count > 0)
                    {
                        if (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset > 0)
                            rbottombar.leftchapter.Text = (OfflineModel.Instance.epubPageList[OfflineModel.Instance.curEPubChapter - 1] - OfflineModel.Instance.EPubPageOffset).ToString();
                        else
                            rbottombar.leftchapter.Text = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the first value change after it is attached: it detaches itself from both events
        /// at once, and sliderMarking attaches it to each new slider. It fills the tooltip with
        /// value + 1 and a chapter title, and shows and activates it only while the thumb is
        /// dragged.
        /// </summary>
        void rbottombar_PageSliderChangeEvent(object sender, EventArgs e)
        {
            rbottombar.PageSliderChangeEvent -= rbottombar_PageSliderChangeEvent;
            rbottombar.pageSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(rbottombar_PageSliderChangeEvent);
            Slider slider = sender as Slider;
            if (dragging)
                epubtoolTip.Show();
            epubtoolTip.PageNo.Text = ((int)slider.Value + 1).ToString();
            epubtoolTip.ChapterName.Visibility = Visibility.Hidden;
            int chapno = 0;
            if (OfflineModel.Instance.epubSwipeMode)
            {
                int pageTotal = 0;
                // In swipe mode chapno is the index of the first chapter whose running total
                // exceeds the value, raised to 1 when it is 0; the title is read for spine index
                // chapno − 1.
                for (int i = 0; i < OfflineModel.Instance.epubPageList.Count; i++)
                {
                    pageTotal = pageTotal + OfflineModel.Instance.epubPageList[i];
                    if (pageTotal > Convert.ToInt32(slider.Value))
                    {
                        chapno = i;
                        if (chapno == 0)
                            chapno = 1;
                        epubtoolTip.ChapterName.Text = getChapterTitle(chapno - 1);
                        break;
                    }
                }
            }
            else
                epubtoolTip.ChapterName.Text = getChapterTitle((int)slider.Value);
            System.Drawing.Point vCurPoint = System.Windows.Forms.Control.MousePosition;
            Console.WriteLine("point value *** " + vCurPoint.X.ToString());
            // Centers the tooltip on the pointer, then clamps it between the right edge of the
            // book panel and the right edge of the bottom bar. Example: panel 465, window at
            // screen X 100, pointer at 500, tooltip width 200: Left is 400, which is under 565, so
            // it becomes 565.
            epubtoolTip.Left = vCurPoint.X - epubtoolTip.ActualWidth / 2;
            var xAxis = Math.Abs(Application.Current.MainWindow.PointFromScreen(new System.Windows.Point(0, 0)).X);
            if (epubtoolTip.Left < bookPanelView.ActualWidth + xAxis)
            {
                epubtoolTip.Left = bookPanelView.ActualWidth + xAxis;
            }
            else if (epubtoolTip.Left + epubtoolTip.ActualWidth > rbottombar.ActualWidth + bookPanelView.ActualWidth + xAxis)
            {
                epubtoolTip.Left = rbottombar.ActualWidth + bookPanelView.ActualWidth + xAxis - epubtoolTip.ActualWidth;
            }


            // Placed 20 pixels above the Y stored when the pointer entered the slider.
            epubtoolTip.Top = pointY - epubtoolTip.ActualHeight - 20;
            if (dragging)
                epubtoolTip.Activate();
        }

        /// <summary>
        /// The document's vertical slider is read inverted: the chapter passed to gotoPage is
        /// Maximum − Value, so Maximum 9 and Value 2 go to 7. Exceptions are swallowed.
        /// </summary>
        void vertical_PageSliderChange(object sender, EventArgs e)
        {
            Slider slider = sender as Slider;
            try
            {
                Console.WriteLine(Convert.ToInt32(slider.Value).ToString() + "---- " + slider.Value.ToString() + " :: " + ReaderViewModel.Instance.totalChapter().ToString());
                doc.gotoPage(Convert.ToInt32(slider.Maximum - slider.Value));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Bottom-bar buttons are told apart by Name. First goes to the previous chapter and Last
        /// to the next, both starting on page 1.
        /// </summary>
        void rbottombar_BottomBarClickedEvent(object sender, EventArgs e)
        {
            string sendertag = (sender as System.Windows.Controls.Button).Name;
            Console.WriteLine(sendertag);
            switch (sendertag)
            {
                case "First":
                    OfflineModel.Instance.EPubPageOffset = 1;
                    doc.PreviousChapter();
                    break;
                case "Last":
                    OfflineModel.Instance.EPubPageOffset = 1;
                    doc.NextChapter();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The document asked for the media gallery; this marks reader media as shown and toggles
        /// the media window for that id.
        /// </summary>
        private void doc_readerToGalleryEvent(string val)
        {
            isReaderMediaShown = true;
            enhAncillaryClicked(val);
        }

        private void enhAncillary_ClickedEvent(EnhancedThumbModel val)
        {
            String MediaId = val.MediaId;
            if (MediaId.LastIndexOf("_1") != -1 && val.MediaType != "Video")
            {
                enhAncillaryClicked(MediaId);
            }
            else
            {
                enhAncillaryClicked(MediaId);
            }

        }
        /// <summary>
        /// Central toolbar dispatcher, keyed on the sender's Name; the sender must be a Button or a
        /// ToggleButton. Toggle flags flip before their handler runs, which is how those handlers
        /// tell opening from closing.
        /// </summary>
        private void rtoolbar_ToolBarClickedEvent(object sender, EventArgs e)
        {
            string sendertag = "";
            if (sender is System.Windows.Controls.Button)
            {
                sendertag = (sender as System.Windows.Controls.Button).Name;
            }
            else
            {
                sendertag = (sender as ToggleButton).Name;
            }
            switch (sendertag)
            {
                // Leaving the reader resets the shared position state: empty page list, chapter 1,
                // page 1, zoom index 0 and no font. Floating views close and media video stops;
                // fixed-layout books drop their thumbnail list and the shared epub view instead.
                case "BacktoBookshelf":
                    if (!EPUBModel.Instance.isFixLayout)
                    {
                        OfflineModel.Instance.backtoshelfClicked = true;
                        OfflineModel.Instance.epubPageList.Clear();
                        OfflineModel.Instance.EPubPageOffset = 1;
                        OfflineModel.Instance.curEPubChapter = 1;
                        EPUBModel.Instance.EpubThumbListColl = null;
                        if (ReaderViewModel.Instance.font != null)
                        {
                            ReaderViewModel.Instance.font = "";
                        }


                        closeViews("");
                        if (doc.epubsp != null && doc.epubsp.popUp1.IsOpen)
                            doc.epubsp.popUp1.IsOpen = false;
                        OfflineModel.Instance.ePubZoomIndex = 0;
                        stopEnhVideo();
                    }
                    else
                    {
                        EPUBModel.Instance.isThumbLoaded = false;
                        EPUBModel.Instance.EpubThumbListColl.Clear();
                        if (Offline.epubView != null && Offline.epubView.popUp1.IsOpen)
                            Offline.epubView.popUp1.IsOpen = false;
                        Offline.epubView = null;
                        closeViews("");
                    }
                    EPUBModel.Instance.ePubPopOutState = "";
                    // ReaderEvent tells the owner to leave the reader; the shared state above is
                    // already reset by then.
                    ReaderEvent(sender, e);
                    break;
                case "BookPanel":
                case "BookPanelOpened":
                    // Reduces to BP != null && BP.IsVisible: "shown" only when a docked panel
                    // exists and is visible, which makes bookPanelClicked close it.
                    isBookpanelShown = (BP != null) && (BP == null || BP.IsVisible);
                    bookPanelClicked(sendertag);
                    break;
                case "Settings":                 
                    isSettingsShown = !isSettingsShown;
                    settingsClicked();

                    // The settings click is logged as an insight event, only for the branding
                    // compared here. The event carries the book's identity from the shelf
                    // collection, the first account's user type and gotoPage as the page number.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        ScholarInsightModel model = new ScholarInsightModel();
                        model.DamsId = ReaderViewModel.Instance.Book.dams_id;
                        model.UserId = ReaderViewModel.Instance.Book.user_id;
                        model.SiteId = ReaderViewModel.Instance.Book.site_id;
                        model.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                        model.Event_type = ScholarInsightType.SETTINGCLICK.Value;
                        model.EventTime = DateConversion.Instance.Millis;
                        var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                        string ISBN13 = "";
                        if (ISBN13 == "0" || string.IsNullOrEmpty(ISBN13))
                            ISBN13 = book.ISBN13.ToString();
                        model.Isbn = ISBN13;
                        model.TenantId = OfflineModel.Instance.TenantId;
                        model.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                        model.PublishDate = book.published_date_str;
                        model.InstitutionId = book.institution_id;
                        model.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                        model.ChapterTitle = ReaderViewModel.Instance.Book.title;
                        model.SectitonTitle = ReaderViewModel.Instance.Book.title;
                        model.PageNumber = OfflineModel.Instance.gotoPage.ToString();
                        model.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                        model.SearchKeyword = "";
                        model.AppUUID = ReaderViewModel.Instance.encryptKey;
                        model.SessionID = OfflineModel.Instance.SessionId;
                        model.ChapterCount = "0";

                        ScholarInsightCommand abstractCommand = new ScholarInsightCommand();
                        abstractCommand.DataModel = model;
                        abstractCommand.SetOfflineInsight(model);
                    }
                    break;
                case "Search":
                    isSearchShown = !isSearchShown;
                    searchClicked();
                    break;
                case "Citation":
                    isCitationShown = !isCitationShown;
                    citationClicked();
                    break;
                // Fixed-layout books zoom in fixed steps through doc; reflowable books call
                // doc.SetZoom for both zoom buttons.
                case "ZoomOut":
                    if (EPUBModel.Instance.isFixLayout)
                    {
                        doc.zoomOut();
                    }
                    else
                    {
                        doc.SetZoom();
                    }
                    break;

                case "ZoomIn":
                    if (EPUBModel.Instance.isFixLayout)
                    {
                        doc.zoomIn();
                    }
                    else
                    {
                        doc.SetZoom();
                    }
                    break;

                case "Print":
                    doc.print();

                    break;


                // Leaving full screen resizes the docked panel for the taller 190-pixel allowance
                // and closes floating views.
                case "btnNormalScreen":
                    isFullScreen = false;
                    RePopin();
                    closeViews("");
                    break;
                case "playAudio":
                    doc.playAudio();
                    break;
                case "pauseAudio":
                    doc.pauseAudio();
                    break;
                case "stopAudio":
                    doc.stopAudio();
                    break;
                // Flips the thumbnail toggle, then opens or closes the fixed-layout thumbnail
                // strip.
                case "Thumbnail":
                    isThumbpanelShown = !isThumbpanelShown;
                    ThumbnailClicked();
                    break;
                case "btnFullScreen":
                    isFullScreen = true;
                    RePopin();
                    break;

                // The screen toggle's checked state sets full screen. Entering full screen also
                // stops and closes an open media window. The docked panel is resized either way.
                case "btnScreen":
                    ToggleButton btnScreen = sender as ToggleButton;
                    if (btnScreen.IsChecked.Value)
                    {
                        isFullScreen = true;
                        if (enhAncillary != null && enhAncillary.EnhAncillaryEnable)
                        {
                            stopEnhVideo();
                            enhAncillary.Close();
                            enhAncillary.EnhAncillaryEnable = false;
                        }
                    }
                    else
                    {
                        isFullScreen = false;
                    }
                    RePopin();
                    break;
            }
        }
        /// <summary>
        /// Opens or closes the citation window. A loaded window is closed, with an insight event
        /// for the branding compared here. Otherwise a new one is built when the flipped flag is
        /// false, shown and then placed 330 pixels left of and 30 below the Citation button.
        /// </summary>
        private void citationClicked()
        {
            if (doc.epubsp.popUp1.IsOpen)
                doc.epubsp.popUp1.IsOpen = false;
            closeViews("");
            // The document's selection popup and all other floating views close first, so only one
            // view is open at a time.
            if (ePubCitation.IsLoaded && ePubCitation != null)
            {
                ePubCitation.Close();
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.CITATIONCLOSED);
                }


            }
            else
            {
                if (isCitationShown == false)
                {
                    ePubCitation = new ePubCitationView();
                    ePubCitation.KeyDownEvent += FullScreen_KeyDownEvent;
                    ePubCitation.Owner = Application.Current.MainWindow;
                    ePubCitation.Show();
                    ePubCitation.Activate();
                    ePubCitation.Left = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).X - 330;
                    ePubCitation.Top = rtoolbar.Citation.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                    ePubCitation.Show();
                    ePubCitation.Activate();
                }
            }
        }

        /// <summary>
        /// Shows or hides the search window. It is reused when a search term is active; otherwise a
        /// new window with fresh handlers is created. A failure while reusing it also builds a new
        /// one. Every path places the window and then toggles it through
        /// HandleSearchViewVisibility.
        /// </summary>
        private void searchClicked()
        {
            if (doc.epubsp.popUp1.IsOpen)
                doc.epubsp.popUp1.IsOpen = false;
            closeViews("");
            // The window is reused only when OfflineModel.Instance.currentSearch holds a term, so
            // earlier results stay with it.
            if (ePubSearch != null && OfflineModel.Instance.currentSearch != "")
            {
                try
                {
                    ePubSearch.Owner = Application.Current.MainWindow;
                    ePubSearch.IsVisibleChanged += OnVisibilityChanged;
                    double width = Application.Current.MainWindow.Width;
                    if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
                    {
                        width = SystemParameters.FullPrimaryScreenWidth;
                    }
                    SetOrUpdateSearchViewLocation();
                }
                catch (Exception)
                {
                    ePubSearch = new ePubSearchView();
                    ePubSearch.Owner = Application.Current.MainWindow;
                    ePubSearch.IsVisibleChanged += OnVisibilityChanged;
                    ePubSearch.searchCloseEvent += new ePubSearchView.searchCloseHandler(SearchClose);
                    ePubSearch.KeyDownEvent += FullScreen_KeyDownEvent;
                    ePubSearch.searchNavigationEvent += new ePubSearchView.searchNavigation(searchNavigation);
                    SetOrUpdateSearchViewLocation();
                }
            }
            else
            {
                // A new search window gets its close, key, navigation and clear-button handlers
                // before it is placed next to the Search button.
                ePubSearch = new ePubSearchView();
                ePubSearch.Owner = Application.Current.MainWindow;
                ePubSearch.searchCloseEvent += new ePubSearchView.searchCloseHandler(SearchClose);
                ePubSearch.KeyDownEvent += FullScreen_KeyDownEvent;
                ePubSearch.searchNavigationEvent += new ePubSearchView.searchNavigation(searchNavigation);
                ePubSearch.SearchClear.Click += new RoutedEventHandler(SearchClear_Click);
                SetOrUpdateSearchViewLocation();
            }
            HandleSearchViewVisibility();
        }

        /// <summary>
        /// Check the visibility of search window since the popup is not closing by toggle button.
        /// </summary>
        private void HandleSearchViewVisibility()
        {
            // Toggles on Visibility rather than IsVisible: a window left Collapsed is shown and
            // activated, and a visible one is collapsed and hidden.
            if (ePubSearch.Visibility != Visibility.Visible)
            {
                ePubSearch.Visibility = Visibility.Visible;
                ePubSearch.Show();
                ePubSearch.Activate();
            }
            else
            {
                ePubSearch.Visibility = Visibility.Collapsed;
                ePubSearch.Hide();
            }
        }

        /// <summary>
        /// Whenever the search window becomes visible, it is moved back to its anchor beside the
        /// Search button.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ePubSearch.IsVisible)
                SetOrUpdateSearchViewLocation();
        }

        /// <summary>
        /// Closing search clears the search marks in the current page.
        /// </summary>
        private void SearchClose()
        {
            if (doc.epubsp != null)
                doc.epubsp.ClearSearch();
        }

        /// <summary>
        /// Key presses reported by floating windows close every floating view.
        /// </summary>
        void FullScreen_KeyDownEvent()
        {
            closeViews("");
        }

        void SearchClear_Click(object sender, RoutedEventArgs e)
        {
            doc.clearSearchHighlight();
        }

        /// <summary>
        /// A search hit is opened by navigating doc to the hit's source.
        /// </summary>
        void searchNavigation(string source)
        {
            doc.navigateToEpubPage(source);
        }

        /// <summary>
        /// Opens or closes the thumbnail strip for fixed-layout books. A loaded strip is closed.
        /// Otherwise, when the flipped flag is false, a new one is built across appGrid's width,
        /// 115 pixels above its bottom edge, owned by this window.
        /// </summary>
        private void ThumbnailClicked()
        {
            closeViews("");
            if (thumbnailView.IsLoaded && thumbnailView != null)
            {
                thumbnailView.Close();
            }
            else
            {
                if (isThumbpanelShown == false)
                {
                    thumbnailView = new EpubPageThumbView();
                    thumbnailView.EpubNavigatePageEvent += new EpubPageThumbView.EpubNavigatePageEventHandler(thumbnailView_EpubNavigatePageEvent);
                    thumbnailView.Width = appGrid.ActualWidth;
                    thumbnailView.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X - 2;
                    thumbnailView.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + (appGrid.ActualHeight) - (18 + 97);
                    thumbnailView.Owner = Window.GetWindow(this);
                    thumbnailView.Show();
                    thumbnailView.Activate();
                }
            }
        }

        /// <summary>
        /// A picked thumbnail opens its right page, unless that side is empty, null or "null", in
        /// which case the left page opens. With no selection, an empty page name is sent.
        /// </summary>
        private void thumbnailView_EpubNavigatePageEvent(object sender, EventArgs e)
        {
            FixlayoutThumb selectedThumb = thumbnailView.thumbList.thumbListView.SelectedItem as FixlayoutThumb;
            string selectedPage = "";
            if (selectedThumb != null)
            {
                if ((selectedThumb.RightPage == "" || selectedThumb.RightPage == "null") || selectedThumb.RightPage == null)
                {
                    selectedPage = selectedThumb.LeftPage;
                }
                else if ((selectedThumb.LeftPage == "" || selectedThumb.LeftPage == "null") || selectedThumb.LeftPage == null)
                {
                    selectedPage = selectedThumb.RightPage;
                }
                else
                {
                    selectedPage = selectedThumb.RightPage;
                }
                System.Console.WriteLine(selectedThumb.LeftPage + " // " + selectedThumb.RightPage);
            }
            doc.epubViewGotopage(selectedPage);
        }

        /// <summary>
        /// Opens or closes settings. Fixed-layout books use fixedlayoutSetting. Reflowable books
        /// close a loaded settings window, or build a new one when the flipped flag is false,
        /// attach its handlers, place it beside the Settings button and show it owned by this
        /// window.
        /// </summary>
        private void settingsClicked()
        {
            if (EPUBModel.Instance.isFixLayout)
            {
                fixedlayoutSetting();
            }
            else
            {
                if (doc.epubsp != null && doc.epubsp.popUp1.IsOpen)
                    doc.epubsp.popUp1.IsOpen = false;
                closeViews("");
                if (ePubSettings.IsLoaded && ePubSettings != null)
                {
                    ePubSettings.Close();
                }
                else
                {
                    if (!isSettingsShown)
                    {
                        ePubSettings = new ePubSettingsView();
                        ePubSettings.ModeChangedEvent += new ePubSettingsView.ModeChanged(ModeChanged);
                        ePubSettings.marginClickedEvent += new ePubSettingsView.MarginEventHandler(marginClickedEvent);
                        ePubSettings.zoomClickedEvent += new ePubSettingsView.ClickedEventHandler(zoomClicked);
                        ePubSettings.fontChangedEvent += new ePubSettingsView.fontChangedEventHandler(fontChanged);
                        ePubSettings.swipeClickedEvent += new ePubSettingsView.SwipeEventHandler(swipeMode);
                        ePubSettings.KeyDownEvent += FullScreen_KeyDownEvent;
                        ePubSettings.scrollClickedEvent += new ePubSettingsView.scrollEventHandler(scrollMode);
                        Console.WriteLine(OfflineModel.Instance.windowLeft);
                        SetOrUpdateSettingsViewLocation();
                        ePubSettings.Owner = Window.GetWindow(this);
                        ePubSettings.Show();
                        ePubSettings.Activate();
                    }
                }
            }
        }

        /// <summary>
        /// Opens or closes the fixed-layout settings window, placed 254 pixels left of and 27 below
        /// the Settings button; it only reports volume changes.
        /// </summary>
        private void fixedlayoutSetting()
        {
            if (ePubFixlayoutSetting.IsLoaded && ePubFixlayoutSetting != null)
            {
                ePubFixlayoutSetting.Close();
            }
            else
            {
                if (!isSettingsShown)
                {
                    ePubFixlayoutSetting = new ePubFixlayoutSettingsView();
                    ePubFixlayoutSetting.volumeEvent += new ePubFixlayoutSettingsView.VolumeEventHandler(ePubFixlayoutSetting_volumeEvent);
                    ePubFixlayoutSetting.Left = rtoolbar.Settings.PointToScreen(new System.Windows.Point(0, 0)).X - 254;
                    ePubFixlayoutSetting.Top = rtoolbar.Settings.PointToScreen(new System.Windows.Point(0, 0)).Y + 27;
                    ePubFixlayoutSetting.Owner = Window.GetWindow(this);
                    ePubFixlayoutSetting.Show();
                    ePubFixlayoutSetting.Activate();
                }
            }
        }

        /// <summary>
        /// Slider volume is sent with one decimal place, so a value of 1 becomes "1.0".
        /// </summary>
        private void ePubFixlayoutSetting_volumeEvent(object sender, EventArgs e)
        {
            Slider slider = sender as Slider;
            doc.volumeChange(slider.Value.ToString("0.0"));
        }

        /// <summary>
        /// Recomputes the document's right margin from the swipe-mode rule before forwarding the
        /// margin choice to doc.
        /// </summary>
        private void marginClickedEvent(ePubMargin margin)
        {
            if (OfflineModel.Instance.epubSwipeMode)
            {
                doc.Margin = new System.Windows.Thickness(0, 0, OfflineModel.Instance.epubMargin, 0);
            }
            else
            {
                doc.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            }
            doc.marginChange(margin);
        }

        /// <summary>
        /// Switches to scroll mode. The choice is stored for the current book, doc resets its
        /// margin and pagination, pageCount becomes chapter count minus one, and markers and slider
        /// are rebuilt. Labels then change to chapter wording, and the slider and counts are placed
        /// on the current chapter, which starts at page 1.
        /// </summary>
        private void scrollMode()
        {
            BooksDetailsCommand command = new BooksDetailsCommand();
            command.UpdateEpubReaderMode(ReaderViewModel.Instance.Book.site_id.ToString(), ReaderViewModel.Instance.Book.dams_id.ToString(), ReaderViewModel.Instance.Book.user_id, ReaderViewType.SCROLL.Value);
            doc.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            doc.scrollMode();
            gridSettings();
            pageList = OfflineModel.Instance.epubPageList;
            // Scroll mode's slider runs over zero-based chapter indexes, so 10 chapters give a
            // Maximum of 9.
            pageCount = ReaderViewModel.Instance.totalChapter() - 1;
            clearNotifications();
            chapterMarking();
            bookmarkMarking();
            noteMarking();
            sliderMarking();
            rbottombar.leftText.Text = Properties.Resources.Chapters_left_in_this_Book;
            rbottombar.backtochapterLabel.Visibility = System.Windows.Visibility.Collapsed;
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera)
            {
                rbottombar.backtoHeading.Text = Properties.Resources.Back_to_Section;
            }
            else
            {
                rbottombar.backtoHeading.Text = Properties.Resources.Back_to_chapter;
            }
            rbottombar.TxtChapterOf = OfflineModel.Instance.curEPubChapter.ToString();
            rbottombar.TxtTotalChapter = ReaderViewModel.Instance.totalChapter().ToString();
            if (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter > 0)
                rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter).ToString();
            else
                rbottombar.leftchapter.Text = "0";
            // Slider value is chapter − 1; this follows sliderMarking, so the new slider receives
            // it.
            rbottombar.pageSlider.Value = OfflineModel.Instance.curEPubChapter - 1;
            OfflineModel.Instance.EPubPageOffset = 1;
        }



        /// <summary>
        /// Sets the bottom bar's labels, heights and button visibility from the mode and position.
        /// Fixed-layout books hide the bar. Swipe mode uses First/Last and Previous/Next by page,
        /// and scroll mode uses Previous/Next chapter. Many handlers call it after moving.
        /// </summary>
        public void gridSettings()
        {
            if (EPUBModel.Instance.isFixLayout)
            {
                rbottombar.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    rbottombar.backtoHeading.Text = Properties.Resources.Back_to_page;
                    rbottombar.leftText.Text = Properties.Resources.Pages_left_in_this_chapter;
                    this.PreviousChapter.Visibility = Visibility.Collapsed;
                    this.NextChapter.Visibility = System.Windows.Visibility.Collapsed;
                    this.Next.Visibility = System.Windows.Visibility.Visible;
                    bottomgrid.Height = new GridLength(65);
                    rbottombar.horSliderGrid.Height = new GridLength(40);
                    // First is hidden on chapter 1 (or 0), and Last on the final chapter.
                    if (OfflineModel.Instance.curEPubChapter == 1 || OfflineModel.Instance.curEPubChapter == 0)
                        rbottombar.First.Visibility = Visibility.Hidden;
                    else
                        rbottombar.First.Visibility = Visibility.Visible;
                    if (OfflineModel.Instance.curEPubChapter == ReaderViewModel.Instance.totalChapter())
                        rbottombar.Last.Visibility = Visibility.Hidden;
                    else
                        rbottombar.Last.Visibility = Visibility.Visible;
                    // Previous is hidden only on page 1 (or 0) of chapter 1 (or 0).
                    if ((OfflineModel.Instance.curEPubChapter == 1 || OfflineModel.Instance.curEPubChapter == 0) && (OfflineModel.Instance.EPubPageOffset == 1 || OfflineModel.Instance.EPubPageOffset == 0))
                        this.Previous.Visibility = Visibility.Hidden;
                    else
                        this.Previous.Visibility = Visibility.Visible;

                    if (OfflineModel.Instance.epubPageList.Count > 0)
                    {
                        // Single-chapter books hide Next when offset + 1 equals the page view's
                        // page count. Other books hide it on the final chapter once the offset
                        // reaches that chapter's page count. If the lookup throws, Next stays
                        // visible.
                        if (ReaderViewModel.Instance.totalChapter() == 1)
                        {
                            if (OfflineModel.Instance.EPubPageOffset + 1 == doc.epubsp.pages)
                                this.Next.Visibility = Visibility.Hidden;
                            else
                                this.Next.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            try
                            {
                                if (OfflineModel.Instance.EPubPageOffset >= OfflineModel.Instance.epubPageList[ReaderViewModel.Instance.totalChapter() - 1] && OfflineModel.Instance.curEPubChapter == ReaderViewModel.Instance.totalChapter())
                                    this.Next.Visibility = Visibility.Hidden;
                                else
                                    this.Next.Visibility = Visibility.Visible;
                            }
                            catch (Exception)
                            {
                                this.Next.Visibility = Visibility.Visible;
                            }
                        }
                    }

                }
                else
                {
                    // Scroll mode. The back heading reads "section" for the branding compared here
                    // and "chapter" otherwise, and the 65-pixel bar appears only for books with
                    // more than one spine item.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera)
                    {
                        rbottombar.backtoHeading.Text = Properties.Resources.Back_to_Section;
                    }
                    else
                    {
                        rbottombar.backtoHeading.Text = Properties.Resources.Back_to_chapter;
                    }
                    rbottombar.leftText.Text = Properties.Resources.Chapters_left_in_this_Book;
                    if (EPUBModel.Instance.Spine.Count > 1)
                    {
                        bottomgrid.Height = new GridLength(65);
                        rbottombar.horSliderGrid.Height = new GridLength(40);
                    }
                    rbottombar.First.Visibility = Visibility.Collapsed;
                    rbottombar.Last.Visibility = Visibility.Collapsed;
                    this.PreviousChapter.Visibility = Visibility.Visible;
                    this.NextChapter.Visibility = System.Windows.Visibility.Visible;
                    this.Previous.Visibility = Visibility.Collapsed;
                    this.Next.Visibility = Visibility.Collapsed;
                    // Previous chapter is hidden on chapter 1 (or 0), and Next chapter on the last
                    // chapter.
                    if (OfflineModel.Instance.curEPubChapter == 1 || OfflineModel.Instance.curEPubChapter == 0)
                        this.PreviousChapter.Visibility = Visibility.Collapsed;
                    else
                        this.PreviousChapter.Visibility = Visibility.Visible;
                    if (OfflineModel.Instance.curEPubChapter == ReaderViewModel.Instance.totalChapter())
                        this.NextChapter.Visibility = Visibility.Collapsed;
                    else
                        this.NextChapter.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The font choice is passed to doc unchanged.
        /// </summary>
        void fontChanged(object sender, EventArgs e, string font)
        {
            doc.fontChange(font);
        }

        /// <summary>
        /// Both zoom directions call doc.SetZoom. For the branding compared here, font-size and
        /// zoom insight events are logged as well.
        /// </summary>
        private void zoomClicked(object sender, EventArgs e, string action, int zoomval)
        {
            if (action == "zoomin")
                doc.SetZoom();
            else if (action == "zoomout")
                doc.SetZoom();
            Console.WriteLine("Ixbetor CCR5 Events ");

            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                FontsizeInsightCall();
                ZoomInsightCall();
            }
        }


        /// <summary>
        /// Builds a font-size insight event for the open book, with page number "0", and stores it
        /// through ScholarInsightCommand.SetOfflineInsight. Book details come from the shelf entry
        /// that matches dams_id and site_id, and the user type from the first account.
        /// </summary>
        private void FontsizeInsightCall()
        {
            ScholarInsightModel model = new ScholarInsightModel();
            model.DamsId = ReaderViewModel.Instance.Book.dams_id;
            model.UserId = ReaderViewModel.Instance.Book.user_id;
            model.SiteId = ReaderViewModel.Instance.Book.site_id;
            model.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            model.Event_type = ScholarInsightType.FONTSIZECHANGE.Value;
            model.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string ISBN13 = "";
            if (ISBN13 == "0" || string.IsNullOrEmpty(ISBN13))
                ISBN13 = book.ISBN13.ToString();
            model.Isbn = ISBN13;
            model.TenantId = OfflineModel.Instance.TenantId;
            model.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            model.PublishDate = book.published_date_str;
            model.InstitutionId = book.institution_id;
            model.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            model.ChapterTitle = ReaderViewModel.Instance.Book.title;
            model.SectitonTitle = ReaderViewModel.Instance.Book.title;
            model.PageNumber = "0";
            model.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            model.SearchKeyword = "";
            model.AppUUID = ReaderViewModel.Instance.encryptKey;
            model.SessionID = OfflineModel.Instance.SessionId;
            model.ChapterCount = "0";

            ScholarInsightCommand abstractCommand = new ScholarInsightCommand();
            abstractCommand.DataModel = model;
            abstractCommand.SetOfflineInsight(model);
        }
        /// <summary>
        /// Same as FontsizeInsightCall but with the zoom event type.
        /// </summary>
        private void ZoomInsightCall()
        {
            ScholarInsightModel model = new ScholarInsightModel();
            model.DamsId = ReaderViewModel.Instance.Book.dams_id;
            model.UserId = ReaderViewModel.Instance.Book.user_id;
            model.SiteId = ReaderViewModel.Instance.Book.site_id;
            model.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            model.Event_type = ScholarInsightType.ZOOM.Value;
            model.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string ISBN13 = "";
            if (ISBN13 == "0" || string.IsNullOrEmpty(ISBN13))
                ISBN13 = book.ISBN13.ToString();
            model.Isbn = ISBN13;
            model.TenantId = OfflineModel.Instance.TenantId;
            model.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            model.PublishDate = book.published_date_str;
            model.InstitutionId = book.institution_id;
            model.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            model.ChapterTitle = ReaderViewModel.Instance.Book.title;
            model.SectitonTitle = ReaderViewModel.Instance.Book.title;
            model.PageNumber = "0";
            model.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            model.SearchKeyword = "";
            model.AppUUID = ReaderViewModel.Instance.encryptKey;
            model.SessionID = OfflineModel.Instance.SessionId;
            model.ChapterCount = "0";

            ScholarInsightCommand abstractCommand = new ScholarInsightCommand();
            abstractCommand.DataModel = model;
            abstractCommand.SetOfflineInsight(model);
        }

        /// <summary>
        /// Toggles the media window. The document popups close first. An enabled window is closed;
        /// otherwise a new one for MediaId is built inside appGrid (inset 20 at the sides, 40 at
        /// the top, 55 at the bottom), shown, made topmost and activated.
        /// </summary>
        private void enhAncillaryClicked(String MediaId)
        {
            if (doc.epubsp != null && doc.epubsp.popUp1.IsOpen)
                doc.epubsp.popUp1.IsOpen = false;
            if (Offline.epubView != null && Offline.epubView.popUp1.IsOpen)
                Offline.epubView.popUp1.IsOpen = false;
            if (enhAncillary != null && enhAncillary.EnhAncillaryEnable)
            {
                enhAncillary.Close();
                enhAncillary.EnhAncillaryEnable = false;
            }
            else
            {
                enhAncillary = new BSEnhAncillaryView();
                enhAncillary.MediaId = MediaId;
                enhAncillary.EnhAncillaryEnable = true;
                enhAncillary.GotoChapterEvent += new BSEnhAncillaryView.GotoChapterClicked(gotoChapterEvent);
                enhAncillary.Closed += enhAncillary_Closed;
                enhAncillary.Width = appGrid.ActualWidth - 40;
                enhAncillary.Height = appGrid.ActualHeight - 95;
                enhAncillary.Left = appGrid.PointToScreen(new System.Windows.Point(0, 0)).X + 20;
                enhAncillary.Top = appGrid.PointToScreen(new System.Windows.Point(0, 0)).Y + 40;
                enhAncillary.Show();
                enhAncillary.Topmost = true;
                enhAncillary.Activate();
            }
        }

        /// <summary>
        /// On close, the enabled flag and the reader-media flag are cleared, so the next request
        /// opens a new window.
        /// </summary>
        void enhAncillary_Closed(object sender, EventArgs e)
        {
            isReaderMediaShown = false;
            enhAncillary.EnhAncillaryEnable = false;
            enhAncillary.Close();
        }

        /// <summary>
        /// The media window can jump to a chapter. doc navigates to the given source, the window is
        /// marked disabled, and the floating views are closed.
        /// </summary>
        void gotoChapterEvent(object sender, RoutedEventArgs e, string action)
        {
            doc.navigateToEpubPage(action);
            enhAncillary.EnhAncillaryEnable = false;
            closeViews("");
        }

        /// <summary>
        /// Opens or closes the book panel. Valmera branding docks it in the side column; other
        /// brandings show it as a floating window under the toolbar button.
        /// </summary>
        private void bookPanelClicked(string val)
        {
            // Popups and an enabled media window close first, then every floating view, so the
            // panel opens alone.
            if (doc.epubsp != null && doc.epubsp.popUp1.IsOpen)
                doc.epubsp.popUp1.IsOpen = false;
            if (Offline.epubView != null && Offline.epubView.popUp1.IsOpen)
                Offline.epubView.popUp1.IsOpen = false;
            if (enhAncillary != null && enhAncillary.EnhAncillaryEnable)
            {
                enhAncillary.EnhAncillaryEnable = false;
                enhAncillary.Close();
            }
            closeViews("");
            // If the floating panel is loaded, the docked column is just kept at zero width.
            if (pop != null && pop.IsLoaded)
            {
                bookPanelView.Width = new GridLength(0);
            }
            else
            {
                // A visible docked panel is collapsed along with its column.
                if (isBookpanelShown && BP != null)
                {
                    bookPanelView.Width = new GridLength(0, GridUnitType.Pixel);
                    BP.Visibility = Visibility.Collapsed;
                }
                // Opening: for the branding compared here the panel is docked through
                // popinClicked; otherwise a floating ePubPopOutView is built with its handlers and
                // placed at the BookPanel button's 30-pixel offset.
                if (!isBookpanelShown)
                {
                    if (bookPanelView.Width.Value > 0)
                    {
                        bookPanelView.Width = new GridLength(0);
                    }
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera)
                    {
                        popinClicked();
                    }
                    else
                    {
                        GC.Collect();
                        pop = new ePubPopOutView();
                        pop.Owner = Window.GetWindow(this);
                        pop.popInClickedEvent += new ePubPopOutView.popInClicked(popinClicked);
                        pop.popinBookpanelEvent += new ePubPopOutView.popinBookpanelEventHandler(bookPanel_BookpanelEvent);
                        pop.TOCClickedEvent += new ePubPopOutView.tocClicked(tocClickedEvent);
                        pop.KeyDownEvent += FullScreen_KeyDownEvent;
                        pop.EnhAncillaryEvent -= new ePubPopOutView.enhAncillaryEventHandler(enhAncillary_ClickedEvent);
                        pop.EnhAncillaryEvent += new ePubPopOutView.enhAncillaryEventHandler(enhAncillary_ClickedEvent);
                        pop.Left = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).X - 30;
                        pop.Top = rtoolbar.BookPanel.PointToScreen(new System.Windows.Point(0, 0)).Y + 30;
                        pop.Show();
                        pop.Activate();
                        IsTocVisible = BP != null && BP.tocView.IsVisible;
                        OnBookPanelVisibleChanged();
                    }
                }
                // IsTocVisible is refreshed and BookPanelVisibleChanged raised after every open or
                // close in this branch.
                IsTocVisible = BP != null && BP.tocView.IsVisible;
                OnBookPanelVisibleChanged();
            }
        }

        /// <summary>
        /// Closes or hides every floating view. Settings windows are closed. Search is only hidden
        /// so it can be reused. The floating panel is closed unless the advanced TOC is active
        /// while media is enabled. Citation closes, logging an insight event when visible for the
        /// branding compared here. Thumbnails close. The argument is not read.
        /// </summary>
        public void closeViews(string value)
        {
            if (ePubSettings != null)
            {
                ePubSettings.Close();
            }
            if (ePubFixlayoutSetting != null)
            {
                ePubFixlayoutSetting.Close();
            }
            if (ePubSearch != null && OfflineModel.Instance.currentSearch == "")
            {
                ePubSearch.Hide();
            }
            else if (ePubSearch != null)
            {
                ePubSearch.Hide();
            }

            // With the advanced table of contents, the floating panel stays open while the media
            // window is enabled, so media opened from the panel does not close it.
            if (EPUBModel.Instance.tocType != "adv")
            {
                if (pop != null)
                {
                    pop.Close();
                    // Read after Close(); the toolbar's BookPanel style is reset only when the
                    // window still reports IsLoaded.
                    if (rtoolbar != null && pop.IsLoaded)
                    {
                        rtoolbar.bookPanelStyleChange(true);
                    }

                }
            }
            else
            {
                if (enhAncillary != null && enhAncillary.EnhAncillaryEnable)
                {

                }
                else
                {
                    if (pop != null)
                    {
                        pop.Close();
                        if (rtoolbar != null && pop.IsLoaded)
                        {
                            rtoolbar.bookPanelStyleChange(true);
                        }

                    }
                }

            }

            if (ePubCitation != null)
            {
                if (ePubCitation.IsVisible)
                {
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.CITATIONCLOSED);
                    }

                }
                ePubCitation.Close();
            }
            if (thumbnailView != null)
            {
                thumbnailView.Close();
            }
        }

        /// <summary>
        /// Like closeViews, but the floating panel is closed whatever the table-of-contents type or
        /// media state.
        /// </summary>
        public void closeAllViews()
        {
            if (ePubSettings != null)
            {
                ePubSettings.Close();
            }
            if (ePubFixlayoutSetting != null)
            {
                ePubFixlayoutSetting.Close();
            }
            if (ePubSearch != null)
            {
                ePubSearch.Hide();
            }
            if (pop != null)
            {
                pop.Close();
            }
            if (ePubCitation != null)
            {
                if (ePubCitation.IsVisible)
                {
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(ScholarInsightType.CITATIONCLOSED);
                    }

                }
                ePubCitation.Close();
            }
            if (thumbnailView != null)
            {
                thumbnailView.Close();
            }
        }

        /// <summary>
        /// Stops playback in the media window if one exists.
        /// </summary>
        internal void stopEnhVideo()
        {
            if (enhAncillary != null)
                enhAncillary.stopVideo();
        }
        /// <summary>
        /// Builds an insight event of the given type for the open book and stores it through
        /// SetOfflineInsight. The page number is the zero-based currPageIndex plus one.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine(" ::Scholar CCR Insight ::" + scholarInsightType.Value.ToString());
            ScholarInsightModel model = new ScholarInsightModel();
            model.DamsId = ReaderViewModel.Instance.Book.dams_id;
            model.UserId = ReaderViewModel.Instance.Book.user_id;
            model.SiteId = ReaderViewModel.Instance.Book.site_id;
            model.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            model.Event_type = scholarInsightType.Value;
            model.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string ISBN13 = "";
            if (ISBN13 == "0" || string.IsNullOrEmpty(ISBN13))
                ISBN13 = book.ISBN13.ToString();
            model.Isbn = ISBN13;
            model.TenantId = OfflineModel.Instance.TenantId;
            model.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            model.PublishDate = book.published_date_str;
            model.InstitutionId = book.institution_id;
            model.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            model.ChapterTitle = ReaderViewModel.Instance.Book.title;
            model.SectitonTitle = ReaderViewModel.Instance.Book.title;
            model.PageNumber = (ReaderViewModel.Instance.currPageIndex+1).ToString();
            model.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            model.SearchKeyword = "";
            model.AppUUID = ReaderViewModel.Instance.encryptKey;
            model.SessionID = OfflineModel.Instance.SessionId;
            model.ChapterCount = "0";

            ScholarInsightCommand abstractCommand = new ScholarInsightCommand();
            abstractCommand.DataModel = model;
            abstractCommand.SetOfflineInsight(model);
        }

        /// <summary>
        /// Places the search window under the Search button in DIPs. The DPI comes from the
        /// composition transform (96 × M11), and each DPI band gets fixed device-pixel offsets.
        /// Example at 144 DPI (else band): a button at screen X 1500 gives (1500 − 430) × 96 / 144
        /// ≈ 713.
        /// </summary>
        private void SetOrUpdateSearchViewLocation()
        {
            if (ePubSearch == null)
                return;
            PresentationSource source = PresentationSource.FromVisual(rtoolbar.Search);
            double dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            double dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            System.Windows.Point searchPosition = rtoolbar.Search.PointToScreen(new System.Windows.Point(0, 0));
            double offsetX = 0;
            double offsetY = 0;
            // A band matches only when both axes are under its limit; standard 96 DPI falls in the
            // first band.
            if (dpiX < 110 && dpiY < 110)
            {
                offsetX = 280;
                offsetY = 30;
            }
            else if (dpiX < 115 && dpiY < 115)
            {
                offsetX = 320;
                offsetY = 30;
            }
            else if (dpiX < 120 && dpiY < 120)
            {
                offsetX = 325;
                offsetY = 30;
            }
            else if (dpiX < 125 && dpiY < 125)
            {
                offsetX = 350;
                offsetY = 30;
            }
            else if (dpiX < 130 && dpiY < 130)
            {
                offsetX = 360;
                offsetY = 30;
            }
            else if (dpiX < 135 && dpiY < 135)
            {
                offsetX = 390;
                offsetY = 40;
            }
            else if (dpiX < 140 && dpiY < 140)
            {
                offsetX = 420;
                offsetY = 40;
            }
            else
            {
                offsetX = 430;
                offsetY = 50;
            }
            // Offsets are subtracted in device pixels before the result is divided back into DIPs.
            ePubSearch.Left = (searchPosition.X - offsetX) * 96.0 / dpiX;
            ePubSearch.Top = (searchPosition.Y + offsetY) * 96.0 / dpiY;
        }

        /// <summary>
        /// Places the settings window the same way as search, with its own offsets from the
        /// Settings button. The DPI is read from the Search button's source, and nothing moves when
        /// that source is null.
        /// </summary>
        private void SetOrUpdateSettingsViewLocation()
        {
            if (ePubSettings == null)
                return;
            PresentationSource source = PresentationSource.FromVisual(rtoolbar.Search);
            if (source != null)
            {
                double dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                double dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;
                System.Windows.Point settingsPosition = rtoolbar.Settings.PointToScreen(new System.Windows.Point(0, 0));
                double offsetX = 0;
                double offsetY = 0;
                if (dpiX < 110 && dpiY < 110)
                {
                    offsetX = 250;
                    offsetY = 30;
                }
                else if (dpiX < 115 && dpiY < 115)
                {
                    offsetX = 290;
                    offsetY = 30;
                }
                else if (dpiX < 120 && dpiY < 120)
                {
                    offsetX = 290;
                    offsetY = 30;
                }
                else if (dpiX < 125 && dpiY < 125)
                {
                    offsetX = 300;
                    offsetY = 30;
                }
                else if (dpiX < 130 && dpiY < 130)
                {
                    offsetX = 320;
                    offsetY = 30;
                }
                else if (dpiX < 135 && dpiY < 135)
                {
                    offsetX = 340;
                    offsetY = 40;
                }
                else if (dpiX < 140 && dpiY < 140)
                {
                    offsetX = 350;
                    offsetY = 40;
                }
                else
                {
                    offsetX = 370;
                    offsetY = 50;
                }
                ePubSettings.Left = (settingsPosition.X - offsetX) * 96.0 / dpiX;
                ePubSettings.Top = (settingsPosition.Y + offsetY) * 96.0 / dpiY;
            }
        }

        #region EventHandlers

        /// <summary>
        /// For the advanced table of contents the book panel opens on load. The flag is forced to
        /// false so bookPanelClicked treats the call as an open.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (EPUBModel.Instance.tocType == "adv")
            {
                if (isBookpanelShown)
                    isBookpanelShown = false;
                bookPanelClicked("BookPanelOpened");
            }
        }

        internal void loadReader()
        {
            bookmarklistloaded = false;  // Set to true when ReadInitCommand completes..
            // The shelf search shares this field; the book opens with no search term.
            OfflineModel.Instance.currentSearch = "";
            // doc loads the book first. For books with more than one chapter, scroll mode then
            // fills the chapter labels, clamped so a chapter of 0 shows as 1; single-chapter books
            // hide the bottom bar.
            doc.loadReaderView();
            if (ReaderViewModel.Instance.totalChapter() > 1)
            {
                if (!OfflineModel.Instance.epubSwipeMode)
                {
                    rbottombar.backtochapterLabel.Visibility = Visibility.Collapsed;
                    if (OfflineModel.Instance.curEPubChapter > 0)
                    {
                        rbottombar.TxtChapterOf = OfflineModel.Instance.curEPubChapter.ToString();
                        if (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter > 0)
                            rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - OfflineModel.Instance.curEPubChapter).ToString();
                        else
                            rbottombar.leftchapter.Text = "0";
                    }
                    else
                    {
                        rbottombar.TxtChapterOf = "1";
                        if (ReaderViewModel.Instance.totalChapter() - 1 > 0)
                            rbottombar.leftchapter.Text = (ReaderViewModel.Instance.totalChapter() - 1).ToString();
                        else
                            rbottombar.leftchapter.Text = "0";
                    }
                    rbottombar.TxtTotalChapter = ReaderViewModel.Instance.totalChapter().ToString();
                }

            }
            else
                rbottombar.Visibility = System.Windows.Visibility.Collapsed;
            // Button visibility is set before background initialization starts.
            gridSettings();
            // ReadInitCommand runs on a thread-pool thread. Its completion only sets
            // bookmarklistloaded.
            ThreadPool.QueueUserWorkItem(delegate
            {
                ReadInitCommand abstractCommand = new ReadInitCommand();
                abstractCommand.CompleteEvent += readInitCommand_CompleteEvent;
                abstractCommand.execute();
            });

        }

        private void readInitCommand_CompleteEvent(object sender, EventArgs e)
        {
            bookmarklistloaded = true;
        }

        /// <summary>
        /// ReaderEvent is raised when the back-to-bookshelf button is pressed, after reader state
        /// has been reset.
        /// </summary>
        public delegate void ReaderEventHandler(object sender, EventArgs e);
        public event ReaderEventHandler ReaderEvent;

        /// <summary>
        /// ReaderLoadedEvent is raised by SliderMarking once markers and slider are built.
        /// </summary>
        public delegate void ReaderLoadedEventHandler();
        public event ReaderLoadedEventHandler ReaderLoadedEvent;

        /// <summary>
        /// Fixed-layout page update. The loaded page is found in the spine by ID. Previous is
        /// hidden on the first spine item and Next on the last; if no ID matches, the default pair
        /// has Key 0 and is treated as the first. The bookmark toggle follows whether a bookmark
        /// exists for currPageIndex + 1.
        /// </summary>
        private void epubView_pageLoaded()
        {
            var spineEntry = EPUBModel.Instance.Spine.Where(x => x.Value.ID == EPUBModel.Instance.currentPage).FirstOrDefault();
            Previous.IsEnabled = true;
            Next.IsEnabled = true;
            Previous.Visibility = Visibility.Visible;
            Next.Visibility = Visibility.Visible;
            if (spineEntry.Key == 0)
            {
                Previous.IsEnabled = false;
                Previous.Visibility = Visibility.Collapsed;
            }
            else if (spineEntry.Key == EPUBModel.Instance.Spine.Count - 1)
            {
                Next.IsEnabled = false;
                Next.Visibility = Visibility.Collapsed;
            }

            int ind = ReaderViewModel.Instance.currPageIndex + 1;
            var bookmark = BookmarkViewModel.Instance.BookmarkArrColl.Where(c => c.chapter_number == ind).FirstOrDefault();

            if (bookmark != null)
                bookmarkevent(true);
            else
                bookmarkevent(false);
        }

        /// <summary>
        /// Toggles a bookmark for the visible part of a reflowable page, as a percentage range of
        /// the document. Scroll mode measures vertically and swipe mode horizontally. Example:
        /// offset 500, body height 5000, view 800 gives 10 to 26. The range is clamped to 0..100.
        /// Fixed-layout books send an empty text and 0..0.
        /// </summary>
        private void rtoolbar_BookmarkClickEvent(object sender, EventArgs e)
        {
            string txt = "";
            double from = 0, till = 0;
            if (EPUBModel.Instance.isFixLayout)
            {

            }
            else
            {
                double offsetTop = Math.Abs((double)doc.epubsp.browser.Document.Body.ClientRects[0].Top) - 8;
                // The scroll position is saved on the shared model along with the bookmark.
                OfflineModel.Instance.scrollPosition = offsetTop;
                double setHeight = doc.epubsp.browser.Document.Body.OffsetHeight;
                double clientHeight = doc.epubsp.browser.Height;
                double offsetTopB = Math.Abs(doc.epubsp.browser.Document.Body.ClientRects[0].X - 58);
                double setWidth = doc.epubsp.browser.Document.Body.OffsetWidth;
                double clientWidth = doc.epubsp.browser.Width;
                txt = calculateVisibleElement();

                if (OfflineModel.Instance.epubSwipeMode)
                {
                    from = (offsetTopB / setWidth) * 100;
                    till = ((offsetTopB + clientWidth) / setWidth) * 100;
                }
                else
                {
                    from = (offsetTop / setHeight) * 100;
                    till = ((offsetTop + clientHeight) / setHeight) * 100;
                }
                if (from < 0)
                    from = 0;
                if (till > 100)
                    till = 100;
            }

            // The toggle's new checked state tells BookmarkViewModel whether to add or remove.
            BookmarkViewModel.Instance.Bookmark(null, txt, from, till, rtoolbar.toggleBookmark.IsChecked.Value, false);
        }

        /// <summary>
        /// Finds the first &lt;p&gt; element past the current scroll offset: by OffsetTop in scroll
        /// mode, by its first client rect's X in swipe mode. It returns "IPCPGMAPPER_" plus that
        /// element's 1-based position among all &lt;p&gt; elements, or "" when none is past the
        /// offset.
        /// </summary>
        string calculateVisibleElement()
        {
            double offsetTop = Math.Abs((double)doc.epubsp.browser.Document.Body.ClientRects[0].Top) - 8;
            double setHeight = doc.epubsp.browser.Document.Body.OffsetHeight;
            double clientHeight = doc.epubsp.browser.Height;
            double offsetTopB = Math.Abs((double)doc.epubsp.browser.Document.Body.ClientRects[0].X);
            double setWidth = doc.epubsp.browser.Document.Body.OffsetWidth;
            double clientWidth = doc.epubsp.browser.Width;
            double scrollOffset = 0;
            string Elemt = string.Empty;
            if (OfflineModel.Instance.epubSwipeMode)
            {
                scrollOffset = offsetTopB;
            }
            else
            {
                scrollOffset = offsetTop;
            }
            Gecko.GeckoElementCollection allNodes = doc.epubsp.browser.Document.GetElementsByTagName("p");
            int countEle = 0;
            foreach (GeckoHtmlElement element in allNodes)
            {
                countEle++;
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    if (element.ClientRects.Length != 0)
                    {
                        if (element.ClientRects[0].X + offsetTopB > scrollOffset)
                        {
                            Elemt = "IPCPGMAPPER_" + countEle.ToString();
                            break;
                        }
                    }
                }
                else
                {
                    if (element.OffsetTop > scrollOffset)
                    {
                        Elemt = "IPCPGMAPPER_" + countEle.ToString();
                        break;
                    }
                }
            }
            return Elemt;
        }

        /// <summary>
        /// Next page. Scroll point resets and views close; fixed-layout books use their own paging.
        /// Reflowable books clear gotoPage and refresh buttons immediately unless the page view
        /// still needs a page calculation.
        /// </summary>
        private void Next_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ReaderModel.Instance.Scrollpoint = 0;
            closeViews("");
            if (EPUBModel.Instance.isFixLayout)
            {
                doc.fixLauoutNextPage();
            }
            else
            {
                OfflineModel.Instance.gotoPage = 0;
                doc.NextPage();
                if (!doc.epubsp.isNeedPageCalculation)
                    gridSettings();
            }
        }

        /// <summary>
        /// Mirror of Next_MouseLeftButtonDown for the previous page.
        /// </summary>
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            ReaderModel.Instance.Scrollpoint = 0;
            closeViews("");
            if (EPUBModel.Instance.isFixLayout)
            {
                doc.fixLauoutPreviousPage();
            }
            else
            {
                OfflineModel.Instance.gotoPage = 0;
                doc.PreviousPage();
                if (!doc.epubsp.isNeedPageCalculation)
                    gridSettings();
            }
        }

        /// <summary>
        /// A click anywhere in the reader closes floating views and resets the citation, settings
        /// and thumbnail flags, so the next toolbar click opens them. The book-panel flag is left
        /// alone here.
        /// </summary>
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            closeViews("");
            isCitationShown = true;
            isSettingsShown = true;
            isThumbpanelShown = true;
        }

        /// <summary>
        /// Same reset for the reading area, which also resets the book-panel flag.
        /// </summary>
        private void readerGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            closeViews("");
            isCitationShown = true;
            isSettingsShown = true;
            isBookpanelShown = true;
            isThumbpanelShown = true;
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            closeViews("");
        }

        private void rbottombar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            closeViews("");
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Custom tab order: Tab from Previous goes to Next in swipe mode and to NextChapter in
        /// scroll mode.
        /// </summary>
        private void Previous_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    System.Windows.Input.Keyboard.Focus(Next);
                }
                else
                {
                    System.Windows.Input.Keyboard.Focus(NextChapter);
                }
            }
        }

        /// <summary>
        /// Shift+Tab from Next goes back to Previous in swipe mode and to PreviousChapter in scroll
        /// mode.
        /// </summary>
        private void Next_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    System.Windows.Input.Keyboard.Focus(Previous);
                }
                else
                {
                    System.Windows.Input.Keyboard.Focus(PreviousChapter);
                }
            }
        }

        /// <summary>
        /// Losing focus marks the book panel as not shown, so the next BookPanel click goes down
        /// the opening path.
        /// </summary>
        private void OnFocusLost(object sender, RoutedEventArgs e)
        {
            isBookpanelShown = false;
        }

        #endregion
    }
}

/*
 * Hosts a PDFViewWPF viewer inside a WPF user control and adds e-book reader features around it: a
 * horizontal and a vertical page slider, chapter, bookmark and note markers along those sliders, a
 * back-to-page history and chapter-jump buttons. OpenPDF loads a file, or wraps an image as a
 * one-page document, and then redraws stored highlights and notes as PDF annotations tagged
 * "highlight#id" or "note#id". The highlight and note methods turn selections into records through
 * command objects and rely on those tags to find, recolor, convert or delete annotations. Most
 * shared state sits in OfflineModel.Instance (target page, page history, view type) and in
 * PDFViewModel.Instance (stored highlights and notes). Slider and marker setup is queued from
 * Line_Loaded, so any handler that touches hor_slider or ver_slider needs sliderMarking to have
 * run first.
 */
using pdftron.Common;
using pdftron.PDF;
using pdftron.PDF.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Pdf;
using WinOfflineReader.ViewModel;
using Action = System.Action;
using Convert = System.Convert;
using Image = System.Windows.Controls.Image;
using Page = pdftron.PDF.Page;
using Point = System.Windows.Point;
using Rect = pdftron.PDF.Rect;
using Selection = pdftron.PDF.PDFViewWPF.Selection;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PDFViewControl.xaml
    /// </summary>
    public partial class PDFViewControl : UserControl
    {
        /// <summary>
        /// Path passed to the last OpenPDF call; it is stored before the open is attempted, so it
        /// is set even when the open fails.
        /// </summary>
        string fileName;
        public bool backClicked = false;
        public delegate void scrollViewChanged();
        public event scrollViewChanged scrollViewChangedEvent;
        public delegate void popOut();
        public event popOut popOutEvent;
        /// <summary>
        /// Last result delivered by FindTextFinished; HighlightSelection redraws it after every
        /// zoom or layout change until ClearSearchSelection(true) sets it to null.
        /// </summary>
        private Selection _currentSearchSelection;
        public delegate void LayoutChanged();
        public event LayoutChanged LayoutChangedEvent;
        public delegate void pageChanged(PDFViewWPF viewer, int curPage);
        public event pageChanged pageChangedEvent;
        /// <summary>
        /// Owning reader window; handlers use it for the page and zoom text boxes, the zoom
        /// buttons, the side view's table of contents and hideScreeens.
        /// </summary>
        private PdfView Current_Main { get; set; }
        public PDFViewWPF Current_View { get; set; }
        /// <summary>
        /// Document opened by OpenPDF; the annotation methods read and change pages through this
        /// reference, and it is null until a document has been opened.
        /// </summary>
        public PDFDoc _pdfdoc = null;
        private ToolManager _ToolManager;
        /// <summary>
        /// Width the navigation column had before CloseNavibar collapsed it to zero.
        /// </summary>
        GridLength _oldwidth = new GridLength(200);
        /// <summary>
        /// Built in code by sliderMarking rather than in XAML, so it stays null until the queued
        /// sliderMarking call has run after Line_Loaded.
        /// </summary>
        private Slider hor_slider;
        /// <summary>
        /// Runs from 0 at the bottom to the page count at the top, so a page p is shown as
        /// PageCount - p; with 100 pages, page 30 puts the thumb at 70.
        /// </summary>
        private Slider ver_slider;
        /// <summary>
        /// Horizontal track width set by Line_Loaded (border width minus 80 in scroll mode, minus
        /// 120 otherwise); chapterMarking uses it to place chapter markers.
        /// </summary>
        double horSliderWidth;
        public bool IsNaviOpen { get; set; }
        /// <summary>
        /// Width in device-independent pixels of the first column of DocViewerGrd, the column that
        /// holds the side navigation panel.
        /// </summary>
        public double NaviWidth
        {
            get
            {
                return DocViewerGrd.ColumnDefinitions[0].Width.Value;
            }
            set
            {
                DocViewerGrd.ColumnDefinitions[0].Width = new GridLength(value);
            }
        }
        /// <summary>
        /// Passes straight through to the viewer's zoom, so 1.0 means 100 percent.
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                return Current_View.GetZoom();
            }
            set
            {
                Current_View.SetZoom(value);
            }
        }
        /// <summary>
        /// Blue rectangles that HighlightSelection put on the viewer canvas; ClearSearchSelection
        /// takes them off the canvas again.
        /// </summary>
        private List<Rectangle> _onScreenSelection = new List<Rectangle>();
        public string _safeDocName { get; set; }

        /// <summary>
        /// Gets  ToolManager.
        /// </summary>
        public ToolManager ToolManager
        {
            get { return _ToolManager; }
        }
        /// <summary>
        /// Start page of each top-level bookmark in document order, filled by chapterListing;
        /// chapter navigation, remaining-page counts and markers read it by index.
        /// </summary>
        ArrayList lstPageNo = new ArrayList();
        /// <summary>
        /// Title of each top-level bookmark, filled by chapterListing; ChapterSearch reads it at
        /// the same index as lstPageNo.
        /// </summary>
        ArrayList lstHeader = new ArrayList();
        /// <summary>
        /// Last measured size of pdfLayout; PDFLayout_SizeChanged compares against it so the
        /// sliders are rebuilt only when the size really changes.
        /// </summary>
        double view_width = 0;
        double view_height = 0;
        /// <summary>
        /// Page that sliderMarking uses for the initial thumb positions; the chapter buttons and
        /// the vertical track click also store the target page here.
        /// </summary>
        int sliderValue = 1;
        bool isDragged = false;
        /// <summary>
        /// False while sliderMarking is replacing the sliders and true once both have been added.
        /// </summary>
        bool isPageViewChanged;
        /// <summary>
        /// Page to return to when a slider or page jump moves away; it is pushed onto
        /// OfflineModel.Instance.History unless it already sits on top.
        /// </summary>
        int backPage = 0;
        /// <summary>
        /// Set when a slider thumb is pressed. Drag-completed handlers act only when it is set,
        /// track-click handlers only when it is clear, and scroll and layout changes reset it.
        /// </summary>
        bool thumbClicked = false;
        /// <summary>
        /// Last page of the selection covered by the most recent textHighlight call that had no
        /// existing annotation.
        /// </summary>
        int EndPageForLastHiglight = 0;
        /// <summary>
        /// Accumulates pages and annotation tags from textHighlight. It is a field that is never
        /// cleared, so the list returned by textHighlight also holds entries from earlier calls.
        /// </summary>
        List<string> lst = new List<string>();
        /// <summary>
        /// Builds and configures the viewer, wires every viewer, keyboard and tool-manager event,
        /// and applies a target page above 1 from OfflineModel before the first layout pass.
        /// </summary>
        public PDFViewControl(PdfView main_window)
        {
            InitializeComponent();
            // Reads the main window's device scale so the viewer renders at the monitor's pixel
            // density; if the window has no presentation source yet, the factor stays 1.
            var source = PresentationSource.FromVisual(Application.Current.MainWindow);
            double dpi = 1;
            if (source != null)
            {
                // TransformFromDevice.M11 is 96 divided by the screen DPI, so its inverse is the
                // scale factor: at 144 DPI, M11 is about 0.667 and dpi becomes 1.5.
                dpi = 1.0 / source.CompositionTarget.TransformFromDevice.M11;
            }
            Current_Main = main_window;
            Current_View = new PDFViewWPF();
            Current_View.PreviewKeyDown += previewKeyDown;
            // Cancels every clipboard copy that starts from the viewer; together with the Ctrl+C
            // handler below, this keeps document text out of the clipboard.
            DataObject.AddCopyingHandler(Current_View, CancelCopyCommand);


            Current_View.PixelsPerUnitWidth = dpi;
            // Caps the viewer's cache of rendered content at 16 (the unit is defined by the
            // library); larger values use more memory.
            Current_View.SetRenderedContentCacheSize(16);
            Current_View.UseLayoutRounding = true;
            Current_View.SetAntiAliasing(true);
            Current_View.SetPathHinting(true);
            Current_View.SetThinLineAdjustment(true, false);
            // With progressive rendering off, a page appears only once it is fully rendered.
            Current_View.SetProgressiveRendering(false);
            Current_View.SetPageBorderVisibility(true);
            Current_View.SetBackgroundColor(Color.FromArgb(0,0, 0, 0));
            // Two wheel handlers run in the order they were added: pdfMousewheel first updates the
            // sliders, then MouseWheelChanged can mark the event handled in swipe mode.
            Current_View.PreviewMouseWheel += pdfMousewheel;
            Current_View.PreviewMouseWheel += MouseWheelChanged;
            PDFGrid.Children.Add(Current_View);
            _ToolManager = new ToolManager(Current_View);
            // The tool manager drives selection and annotation tools on the viewer; its mode
            // changes are forwarded to UpdateToolButtonStates.
            _ToolManager.ToolModeChanged += ToolManager_ToolModeChanged;


            Current_View.Loaded += _pdfviewWpf_Loaded;
            Current_View.OnSetDoc += Current_View_OnSetDoc;
            Current_View.FindTextFinished += Current_View_FindTextFinished;
            Current_View.LayoutChanged += Current_View_LayoutChanged;
            Current_View.MouseMove += documentMouseMove;
            // The unload handler records the last read page unless the user is going back to the
            // shelf.
            Current_View.Unloaded += ViewControlunloaded;


            // Scroll, zoom and page-number events keep the sliders, the page boxes and the search
            // highlight in step with the viewer.
            Current_View.CurrentScrollChanged += _pdfviewWpf_ScollChanged;
            Current_View.CurrentZoomChanged += _pdfviewWpf_CurrentZoomChanged;
            Current_View.CurrentPageNumberChanged += Current_View_CurrentPageNumberChanged;
            KeyDown += new KeyEventHandler(OnViewKeyDown);
            KeyUp += new KeyEventHandler(OnViewKeyUp);

            PDFGrid.Margin = new Thickness(45, 0, 45, 0);
            PDFGrid.Background= Brushes.White;

            

            Current_View.SetPageBorderVisibility(true);
            Current_View.BorderThickness = new Thickness(1);

            Current_View.SetUrlExtraction(false);
            Current_View.IsManipulationEnabled = true;


            ToolManager.SelectedAnnotationsChanged += ToolManager_SelectedAnnotationsChanged;
            // Keeps the tool manager from showing its own context menu.
            ToolManager.SuppressContextMenu = true;

            // Both chapter lists start empty so ViewLoaded knows to fill them from the document's
            // bookmarks.
            lstPageNo = new ArrayList();
            lstHeader = new ArrayList();

            this.Loaded += ViewLoaded;


            backtoPageLabel.Visibility = Visibility.Collapsed;


            // Only targets above 1 are applied here; -1 and -2 are resolved from the table of
            // contents in _pdfviewWpf_Loaded once the viewer has loaded.
            if (OfflineModel.Instance.gotoPage > 1) {
                sliderValue = OfflineModel.Instance.gotoPage;
                Current_View.SetCurrentPage(sliderValue);
            }
        }

        /// <summary>
        /// When the control unloads for any reason other than a back-to-shelf click, stores the
        /// current page as the last read page and, for the branding checked here, logs two insight
        /// events; the back-to-shelf flag is cleared on either path.
        /// </summary>
        private void ViewControlunloaded(object sender, RoutedEventArgs e)
        {

            if(!OfflineModel.Instance.backtoshelfClicked)
            {
                OfflineModel.Instance.backtoshelfClicked = false;
                 BooksDetailsCommand cmd = new BooksDetailsCommand();
                 cmd.UpdateLastReadPage(Current_View.CurrentPageNumber, 0);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    LastreadInsightCall();
                    LastPageclickInsightCall();
                }
            }
            else
            {
                OfflineModel.Instance.backtoshelfClicked = false;
            }
        }

        /// <summary>
        /// Cancels the copy command, so nothing reaches the clipboard when the viewer starts a
        /// copy.
        /// </summary>
        private void CancelCopyCommand(object sender, DataObjectEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// Marks Ctrl+C as handled before the viewer sees it, which stops the viewer's own copy
        /// shortcut.
        /// </summary>
        private void previewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }

        #region "General Events"

        private void documentMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// In swipe view the wheel event is marked handled, so the wheel does not scroll the
        /// viewer; in other view types it passes through.
        /// </summary>
        private void MouseWheelChanged(object sender, MouseWheelEventArgs e)
        {
            if (OfflineModel.Instance.PDFViewType == ReaderViewType.SWIPE.Value)
                e.Handled = true;
        }




        /// <summary>
        /// Keeps both sliders on the current page while the wheel scrolls. It needs the sliders
        /// created by sliderMarking; with 100 pages on page 30 the horizontal value is 30 and the
        /// vertical 70.
        /// </summary>
        private void pdfMousewheel(Object sender, MouseWheelEventArgs e)
        {
            Console.WriteLine(Current_View.GetCurrentPage());
            hor_slider.Value = (double)Current_View.GetCurrentPage();
            ver_slider.Value = Current_View.GetPageCount() - Current_View.GetCurrentPage();

        }

        /// <summary>
        /// Fills the chapter lists from the top-level bookmarks on the first load only, then shows
        /// pages left in the chapter; with fewer than two chapter pages the chapter-jump buttons
        /// are hidden.
        /// </summary>
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            if (lstPageNo.Count == 0)
                chapterListing(Current_View.GetDoc().GetFirstBookmark());
            ReturnChapterRemainsPages();
            if (!(lstPageNo.Count > 1)) // If there is no chapters / only a signle chapter
            {
                btnprev.Visibility = Visibility.Hidden;
                btnnext.Visibility = Visibility.Hidden;
                ver_btnLast.Visibility = Visibility.Hidden;
                ver_btnFisrt.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Draws a red 5x5 marker above the horizontal slider and beside the vertical one for each
        /// stored chapter bookmark. The width of 5 is what clearNotesandBookmarks looks for when it
        /// removes markers.
        /// </summary>
        public void bookmarkMarking()
        {
            PDFBookmarkCommand bmcmd = new PDFBookmarkCommand();
            ObservableCollection<PDFBookmark> bookmarklist = bmcmd.getBookmarkList(SideViewSort.Bookmark_chapter.Value);
            for (int index = 0; index < bookmarklist.Count; index++)
            {
                // PageNo goes through ToString before conversion, so a record with a non-numeric
                // page number throws here and stops the loop.
                var page_no = Convert.ToInt64(bookmarklist[index].PageNo.ToString());
                Rectangle cpt = new Rectangle();
                cpt.Width = 5;
                cpt.Height = 5;
                cpt.HorizontalAlignment = HorizontalAlignment.Left;
                cpt.Fill = Brushes.Red;
                // Maps a page to an x offset: track width divided by page count plus 5, times the
                // page, plus 65. For a 600-wide track and 95 pages that is 6 per page, so page 10
                // lands at 60 + 65 = 125.
                double marginLeft = sliderLine.ActualWidth / (Current_View.GetPageCount() + 5) * page_no + 65;
                cpt.Margin = new Thickness(marginLeft, -8, 0, 0);
                // A negative z-index keeps the marker behind the slider, so it does not take the
                // slider's mouse input.
                Panel.SetZIndex(cpt, -100);
                hor_chapter_grid.Children.Add(cpt);

                Rectangle cptver = new Rectangle();
                cptver.Width = 5;
                cptver.Height = 5;
                cptver.VerticalAlignment = VerticalAlignment.Top;
                cptver.Fill = Brushes.Red;
                // Same scale on the vertical track with a fixed 50 offset: a 500-high line with 95
                // pages gives 5 per page, so page 10 sits at 100.
                double marginTop = ver_sliderLine.ActualHeight / (Current_View.GetPageCount() + 5) * page_no + 50;
                cptver.Margin = new Thickness(-10, marginTop, 0, 0);
                Panel.SetZIndex(cptver, -100);
                ver_chapter_grid.Children.Add(cptver);

            }
        }

        /// <summary>
        /// Draws yellow 5x5 note markers with the same page-to-offset mapping as bookmarkMarking,
        /// below the horizontal slider (top margin 17 against -8 for bookmarks) and to the other
        /// side of the vertical slider.
        /// </summary>
        public void NoteMarking()
        {
            PDFNoteCommand ncmd = new PDFNoteCommand();
            // Empty strings are passed as the last two filter arguments of getNoteList.
            ObservableCollection<PDFNoteModel> notelist = ncmd.getNoteList(SideViewSort.Note_chapter.Value, "", "");
            for (int index = 0; index < notelist.Count; index++)
            {
                var page_no = Convert.ToInt64(notelist[index].PageNo.ToString());
                Rectangle cpt = new Rectangle();
                cpt.Width = 5;
                cpt.Height = 5;
                cpt.HorizontalAlignment = HorizontalAlignment.Left;
                cpt.Fill = Brushes.Yellow;
                double marginLeft = sliderLine.ActualWidth / (Current_View.GetPageCount() + 5) * page_no + 65;
                cpt.Margin = new Thickness(marginLeft, +17, 0, 0);
                Panel.SetZIndex(cpt, -100);
                hor_chapter_grid.Children.Add(cpt);

                Rectangle cptver = new Rectangle();
                cptver.Width = 5;
                cptver.Height = 5;
                cptver.VerticalAlignment = VerticalAlignment.Top;
                cptver.HorizontalAlignment = HorizontalAlignment.Center;
                cptver.Fill = Brushes.Yellow;
                double marginTop = ver_sliderLine.ActualHeight / (Current_View.GetPageCount() + 5) * page_no + 50;
                cptver.Margin = new Thickness(15, marginTop, 0, 0);
                Panel.SetZIndex(cptver, -100);
                ver_chapter_grid.Children.Add(cptver);
            }
        }

        /// <summary>
        /// Adds a transparent chapter-start hit area on each slider for every entry in lstPageNo,
        /// tagged with that page. These are Borders, not 5-wide Rectangles, so
        /// clearNotesandBookmarks leaves them in place.
        /// </summary>
        private void chapterMarking()
        {
            for (int index = 0; index < lstPageNo.Count; index++)
            {
                Border cBorder = new Border();
                cBorder.Width = 10;
                cBorder.Height = 6;
                cBorder.Background = Brushes.Transparent;
                cBorder.HorizontalAlignment = HorizontalAlignment.Left;
                cBorder.BorderThickness = new Thickness(0);
                cBorder.BorderBrush = Brushes.Transparent;
                cBorder.Tag = lstPageNo[index];

                Image ci = new Image();
                // The image has no source, so each chapter marker draws nothing visible.
                ci.Source = null;
                ci.Width = 10;
                ci.Height = 6;
                ci.HorizontalAlignment = HorizontalAlignment.Center;
                ci.VerticalAlignment = VerticalAlignment.Center;
                ci.Stretch = Stretch.UniformToFill;
                cBorder.Child = ci;
                // Horizontal placement uses horSliderWidth from Line_Loaded rather than the line's
                // ActualWidth, so Line_Loaded must run first.
                var marginLeft = horSliderWidth / (Current_View.GetPageCount() + 5) * Convert.ToInt64(lstPageNo[index]) + 65;
                cBorder.Margin = new Thickness(marginLeft, 4, 0, 0);
                hor_chapter_grid.Children.Add(cBorder);

                // The second Border is the vertical twin: 6 by 10 instead of 10 by 6, offset from
                // the top instead of the left.
                cBorder = new Border();
                cBorder.Width = 6;
                cBorder.Height = 10;
                cBorder.Background = Brushes.Transparent;
                cBorder.VerticalAlignment = VerticalAlignment.Top;
                cBorder.BorderThickness = new Thickness(0);
                cBorder.BorderBrush = Brushes.Transparent;
                cBorder.Tag = lstPageNo[index];
                ci = new Image();
                ci.Source = null;
                ci.Width = 6;
                ci.Height = 10;
                ci.HorizontalAlignment = HorizontalAlignment.Center;
                ci.VerticalAlignment = VerticalAlignment.Center;
                ci.Stretch = Stretch.UniformToFill;
                cBorder.Child = ci;
                var marginTop = ver_sliderLine.ActualHeight / (Current_View.GetPageCount() + 5) * Convert.ToInt64(lstPageNo[index]) + 50;
                cBorder.Margin = new Thickness(0, marginTop, 0, 0);
                ver_chapter_grid.Children.Add(cBorder);
            }
        }

        /// <summary>
        /// Moves both sliders to the chapter page stored in the clicked Border's Tag; the vertical
        /// value is total pages minus that page, taken from the totalPage text.
        /// </summary>
        void cBorder_Click(object sender, MouseButtonEventArgs e)
        {
            Border selctedChapter = sender as Border;
            string data = selctedChapter.Tag.ToString();
            hor_slider.Value = Convert.ToInt64(data);
            ver_slider.Value = Convert.ToInt64(totalPage.Text) - Convert.ToInt64(data);
            toolTipGridHorizontal.Visibility = Visibility.Visible;
            this.Focus();
        }

        public double getViewWidth()
        {
            return Current_View.GetViewWidth();
        }


        void ToolManager_SelectedAnnotationsChanged()
        {
            List<Annot> selectedAnnotations = ToolManager.SelectedAnnotations;
        }

        #endregion

        #region "PDFViewWPF Events"

        /// <summary>
        /// Resolves the start page once the viewer has loaded. gotoPage -1 means the page of the
        /// top-level bookmark titled "contents" and -2 the bookmark after it; both fall back to
        /// page 1, and a target beyond the last page is clamped to the last page.
        /// </summary>
        private void _pdfviewWpf_Loaded(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.gotoPage == -1)
            {
                // Each TOC tree item's Tag holds its bookmark; the title match trims and
                // lowercases, so " Contents " matches as well.
                for (int i = 0; i < Current_Main.sideView.TOC_Tree.Items.Count; i++)
                {
                    TreeViewItem item = Current_Main.sideView.TOC_Tree.Items[i] as TreeViewItem;
                    pdftron.PDF.Bookmark tbookmark = (pdftron.PDF.Bookmark)item.Tag;
                    if (tbookmark.GetTitle().Trim().ToLower() == "contents")
                    {
                        OfflineModel.Instance.gotoPage = tbookmark.GetAction().GetDest().GetPage().GetIndex();
                        sliderValue = OfflineModel.Instance.gotoPage;
                        break;
                    }
                }
                if (OfflineModel.Instance.gotoPage == -1)
                    OfflineModel.Instance.gotoPage = 1;
            }
            else if (OfflineModel.Instance.gotoPage == -2)
            {
                for (int i = 0; i < Current_Main.sideView.TOC_Tree.Items.Count; i++)
                {
                    TreeViewItem item = Current_Main.sideView.TOC_Tree.Items[i] as TreeViewItem;
                    pdftron.PDF.Bookmark tbookmark = (pdftron.PDF.Bookmark)item.Tag;
                    if (tbookmark.GetTitle().Trim().ToLower() == "contents")
                    {
                        // When "contents" is the last top-level item there is no following item,
                        // so the loop continues and gotoPage keeps -2 until the fallback below
                        // sets it to 1.
                        if (Current_Main.sideView.TOC_Tree.Items.Count > i + 1)
                        {
                            TreeViewItem nextitem = Current_Main.sideView.TOC_Tree.Items[i + 1] as TreeViewItem;
                            pdftron.PDF.Bookmark nexttbookmark = (pdftron.PDF.Bookmark)nextitem.Tag;
                            OfflineModel.Instance.gotoPage = nexttbookmark.GetAction().GetDest().GetPage().GetIndex();
                            sliderValue = OfflineModel.Instance.gotoPage;
                            break;
                        }
                    }
                }
                if (OfflineModel.Instance.gotoPage == -2)
                    OfflineModel.Instance.gotoPage = 1;
            }

            // A target of 1 falls through to the else branch, which only shows whatever page the
            // viewer is on.
            if (OfflineModel.Instance.gotoPage > 1)
            {
                // Example: gotoPage 250 in a 200-page book takes the else branch, which opens page
                // 200 and puts 200 into the page box.
                if (Current_View.GetPageCount() >= OfflineModel.Instance.gotoPage)
                {
                    Current_View.SetCurrentPage(OfflineModel.Instance.gotoPage);
                    Current_Main.txtbox_pagenum.Text = OfflineModel.Instance.gotoPage.ToString();
                }
                else
                {
                    sliderValue = Current_View.GetPageCount();
                    Current_View.SetCurrentPage(sliderValue);
                    Current_Main.txtbox_pagenum.Text = sliderValue.ToString();
                }
            }
            else
                Current_Main.txtbox_pagenum.Text = Current_View.GetCurrentPage().ToString();

            // The reader window's zoom display is synced once the viewer has a size to report a
            // zoom for.
            Current_Main.SetZoomValue(Current_View.GetZoom());
        }

        /// <summary>
        /// Fires when a document is attached to the viewer; the window's page box, zoom slider and
        /// zoom value are synced to the viewer's current state.
        /// </summary>
        private void Current_View_OnSetDoc(PDFViewWPF viewer)
        {
            Current_Main.txtbox_pagenum.Text = Current_View.GetCurrentPage().ToString();
            Current_Main.slider_zoom.Value = Current_View.GetZoom();

            Current_Main.SetZoomValue(Current_View.GetZoom());
        }

        private void ToolManager_ToolModeChanged(ToolManager.ToolType toolType)
        {
            UpdateToolButtonStates();
        }

        /// <summary>
        /// Removes the 5-wide bookmark and note Rectangles from both slider grids and leaves other
        /// children in place. A grid with exactly three children is skipped.
        /// </summary>
        public void clearNotesandBookmarks()
        {
            if (!(hor_chapter_grid.Children.Count == 3))
            {
                // The scan repeats three times because removing a child moves the next child into
                // the current index, and the forward loop then steps past it; extra passes pick up
                // markers skipped that way.
                for (int index = 0; index < 3; index++)
                {
                    for (int itemIndex = 0; itemIndex < hor_chapter_grid.Children.Count; itemIndex++)
                    {
                        UIElement child = hor_chapter_grid.Children[itemIndex];
                        if (child.GetType() == typeof(Rectangle))
                        {
                            Rectangle item = (Rectangle)child;
                            if (item.Width == 5)
                                hor_chapter_grid.Children.Remove(child);
                        }
                    }
                }

            }
            if (!(ver_chapter_grid.Children.Count == 3))
            {
                for (int index = 0; index < 3; index++)
                {
                    for (int itemIndex = 0; itemIndex < ver_chapter_grid.Children.Count; itemIndex++)
                    {
                        UIElement child = ver_chapter_grid.Children[itemIndex];
                        if (child.GetType() == typeof(Rectangle))
                        {
                            Rectangle item = (Rectangle)child;
                            if (item.Width == 5)
                                ver_chapter_grid.Children.Remove(child);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Removes every child from both slider grids that is not a Button, Line or DockPanel,
        /// which takes out markers, chapter Borders and the sliders together; a grid with exactly
        /// three children is skipped.
        /// </summary>
        public void clearNotifications()
        {
            if (!(hor_chapter_grid.Children.Count == 3))
            {
                // Three passes for the same reason as in clearNotesandBookmarks: a removal shifts
                // later children down one index past the loop counter.
                for (int index = 0; index < 3; index++)
                {
                    for (int itemIndex = 0; itemIndex < hor_chapter_grid.Children.Count; itemIndex++)
                    {
                        UIElement child = hor_chapter_grid.Children[itemIndex];
                        if (child.GetType() != typeof(Button) && child.GetType() != typeof(Line) && child.GetType() != typeof(DockPanel))
                        {
                            hor_chapter_grid.Children.Remove(child);
                        }
                    }
                }

            }
            if (!(ver_chapter_grid.Children.Count == 3))
            {
                for (int index = 0; index < 3; index++)
                {
                    for (int itemIndex = 0; itemIndex < ver_chapter_grid.Children.Count; itemIndex++)
                    {
                        UIElement child = ver_chapter_grid.Children[itemIndex];
                        if (child.GetType() != typeof(Button) && child.GetType() != typeof(Line) && child.GetType() != typeof(DockPanel))
                        {
                            ver_chapter_grid.Children.Remove(child);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Removes the current Slider controls from both grids so that sliderMarking can add fresh
        /// ones.
        /// </summary>
        private void sliderCear()
        {
            for (int itemIndex = 0; itemIndex < hor_chapter_grid.Children.Count; itemIndex++)
            {
                UIElement child = hor_chapter_grid.Children[itemIndex];
                if (child.GetType() == typeof(Slider))
                {
                    hor_chapter_grid.Children.Remove(child);
                }
            }
            for (int itemIndex = 0; itemIndex < ver_chapter_grid.Children.Count; itemIndex++)
            {
                UIElement child = ver_chapter_grid.Children[itemIndex];
                if (child.GetType() == typeof(Slider))
                {
                    ver_chapter_grid.Children.Remove(child);
                }
            }

        }
        public void UpdateToolButtonStates()
        {

        }

        /// <summary>
        /// Screen positions change with the layout, so the search highlight is redrawn. Any pending
        /// thumb press is dropped, and LayoutChangedEvent is raised, which needs a subscriber.
        /// </summary>
        private void Current_View_LayoutChanged(PDFViewWPF viewer)
        {
            thumbClicked = false;
            LayoutChangedEvent();
            HighlightSelection();
        }

        /// <summary>
        /// Scroll view shows the vertical slider in a 40-wide column and hides the bottom row;
        /// every other view type hides that column and shows a 40-high bottom row for the
        /// horizontal slider.
        /// </summary>
        public void UpdatePresentationModeButtonStates()
        {
            if (OfflineModel.Instance.PDFViewType == ReaderViewType.SCROLL.Value)
            {
                pdfLayout.ColumnDefinitions[1].Width = new GridLength(40);
                pdfLayout.RowDefinitions[1].Height = new GridLength(0);
            }
            else
            {
                pdfLayout.ColumnDefinitions[1].Width = new GridLength(0);
                pdfLayout.RowDefinitions[1].Height = new GridLength(40);
            }
        }
        #endregion

        private void SideWindowSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            Current_Main.UpdateSidewindowButtons();
        }

        /// <summary>
        /// Goes through the CurrentPageNumber property rather than SetCurrentPage; any resulting
        /// page change arrives in Current_View_CurrentPageNumberChanged.
        /// </summary>
        public void SetCurrentPage(int page)
        {
            Current_View.CurrentPageNumber = page;
        }


        /// <summary>
        /// Pushes the new zoom to the reader window and redraws the search boxes, which are placed
        /// in screen coordinates and would otherwise keep the old zoom's size.
        /// </summary>
        private void _pdfviewWpf_CurrentZoomChanged(PDFViewWPF viewer)
        {
            var zoom = Current_View.GetZoom();

            Current_Main.SetZoomValue(zoom);
            HighlightSelection();
            this.Focus();
        }



        /// <summary>
        /// Drops any pending thumb press and raises scrollViewChangedEvent; an exception from the
        /// handlers, or from raising the event with no subscriber, is absorbed by the empty catch.
        /// </summary>
        private void _pdfviewWpf_ScollChanged(PDFViewWPF viewer, System.Windows.Controls.ScrollChangedEventArgs e)
        {          
            try
            {
                thumbClicked = false;
                scrollViewChangedEvent();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Central sync point for page changes: refreshes the back-to-page label, both page boxes,
        /// the shared current page, remaining chapter pages and both sliders, then raises
        /// pageChangedEvent, which needs a subscriber.
        /// </summary>
        private void Current_View_CurrentPageNumberChanged(PDFViewWPF viewer, int currentPage, int totalPages)
        {
            Console.WriteLine(OfflineModel.Instance.gotoPage);
            if (OfflineModel.Instance.History.Count > 0)
                BackToPage();
            Current_Main.txtbox_pagenum.Text = currentPage.ToString();
            txtPage.Text = currentPage.ToString();
            ReaderViewModel.Instance.currentPageNumber = currentPage.ToString();
            ReturnChapterRemainsPages();
            // The sliders can still be null here because the viewer can change page before the
            // queued sliderMarking call has created them.
            if (hor_slider != null)
                hor_slider.Value = currentPage;
            if (ver_slider != null)
                ver_slider.Value = totalPages - currentPage;
            pageChangedEvent(viewer, currentPage);
        }

        /// <summary>
        /// Enter in the reader window's page box jumps to the typed page; text that int.TryParse
        /// rejects is ignored.
        /// </summary>
        private void txtbox_pagenum_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !String.IsNullOrWhiteSpace(Current_Main.txtbox_pagenum.Text))
            {
                int pageNumber;
                if (int.TryParse(Current_Main.txtbox_pagenum.Text, out pageNumber))
                    Current_View.SetCurrentPage(pageNumber);
            }
        }

        /// <summary>
        /// The box holds a whole percentage: 150 becomes a zoom of 1.5; non-integer text such as
        /// 150.5 fails TryParse and is ignored.
        /// </summary>
        private void txtbox_zoom_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !String.IsNullOrWhiteSpace(Current_Main.txtbox_zoom.Text))
            {
                int zoomPercent;
                if (int.TryParse(Current_Main.txtbox_zoom.Text, out zoomPercent))
                    Current_View.SetZoom((double)zoomPercent / 100);
            }
        }

        /// <summary>
        /// Ctrl+F opens one find dialog and later reuses it; Ctrl+S saves only when a document is
        /// loaded and reports unsaved changes.
        /// </summary>
        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Key == Key.F)
                {
                    if (Current_Main.FindTextDialog == null)
                    {
                        Current_Main.FindTextDialog = new FindTextDialog();
                        Current_Main.FindTextDialog.Show();
                    }
                    else
                    {
                        Current_Main.FindTextDialog.ActivateFindText();
                    }
                }

                if (e.Key == Key.S)
                {
                    if (_pdfdoc != null && Current_View != null && _pdfdoc.IsModified())
                        Save(_pdfdoc.GetFileName());
                }
            }
        }

        private void OnViewKeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Sets the navigation column to a fixed 400 and adds the side panel to sidebarGrid on each
        /// call, so repeated calls add it again.
        /// </summary>
        public void OpenNavibar(PDFSideView sideBar)
        {
            DocViewerGrd.ColumnDefinitions[0].Width = new GridLength(400);
            sidebarGrid.Children.Add(sideBar);
            IsNaviOpen = true;
        }

        /// <summary>
        /// Stores the current column width before collapsing it to zero.
        /// </summary>
        public void CloseNavibar()
        {
            _oldwidth = DocViewerGrd.ColumnDefinitions[0].Width;
            DocViewerGrd.ColumnDefinitions[0].Width = new GridLength(0);
            IsNaviOpen = false;
        }

        /// <summary>
        /// Opens a file as a PDF or, if that throws, as a single image page, then replays every
        /// stored highlight and note onto the document as annotations. It returns false when the
        /// security handler does not initialise or when a PDFNet or other exception escapes the
        /// outer try.
        /// </summary>
        public bool OpenPDF(string filename)
        {
            fileName = filename;
            try
            {
                ReadInitCommand cmd;

                try
                {
                    _pdfdoc = new PDFDoc(filename);
                }
                catch(Exception e)
                {
                    // Any exception from the PDF constructor leads to an attempt to read the file
                    // as an image; if that fails too, a line is appended to the log file and
                    // _pdfdoc stays null.
                    _pdfdoc = OpenImage(filename);
                    
                    if (_pdfdoc == null)
                    {
                        try
                        {
                            File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=_pdfdoc Nuull ,message=" + e.Message });

                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                // A document whose security handler does not initialise is never shown, and the
                // method returns false.
                if (!_pdfdoc.InitSecurityHandler())
                {
                    return false;
                }
                // URL extraction is turned on for opened documents; the constructor turned it off.
                Current_View.SetUrlExtraction(true);
                Current_View.SetDoc(_pdfdoc);
               


                // The three command calls load notes, highlights and bookmarks into
                // PDFViewModel.Instance; the loops below read PdfHighlightArrColl and
                // PdfNoteArrColl from there.
                cmd = new ReadInitCommand();
                cmd.getPDFNotes();
                cmd.getPDFHighlights();
                cmd.getPDFBookMarks();
                int i = 0;
                // Each stored highlight is rebuilt inside its own try, so a record that fails to
                // parse or select is skipped and the rest still load.
                while (i < PDFViewModel.Instance.PdfHighlightArrColl.Count)
                {   
                    try
                    {
                        Page pg = _pdfdoc.GetPage(Convert.ToInt32(PDFViewModel.Instance.PdfHighlightArrColl[i].PageNo));
                        var annotCount = pg.GetNumAnnots();
                        SolidColorBrush HighLightColor = null;
                    // When color_code equals the underline code no brush is made and colorPt1
                    // stays null; whether an underline or a highlight annotation is created is
                    // decided later by the record's underline field.
                    if (PDFViewModel.Instance.PdfHighlightArrColl[i].color_code == ColorCode.underline.Value)
                        Console.WriteLine(PDFViewModel.Instance.PdfHighlightArrColl[i].color_code);
                    else
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(PDFViewModel.Instance.PdfHighlightArrColl[i].color_code));
                        // WPF colour bytes become PDF colour components in 0..1: a byte of 255
                        // maps to 1.0 and 128 to about 0.502.
                        ColorPt colorPt1 = HighLightColor == null ? null : new ColorPt(HighLightColor.Color.R/255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);
                        double x1 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].X1);
                        double x2 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].X2);
                        double y1 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Y1);
                        double y2 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Y2);
                            int pageNumber;
                        int nextpageNumber;
                        pageNumber = Convert.ToInt32(PDFViewModel.Instance.PdfHighlightArrColl[i].PageNo);
                        nextpageNumber = Convert.ToInt32(PDFViewModel.Instance.PdfHighlightArrColl[i].NextPageNo);
                        // The viewer's text selection is used to turn the stored corner points
                        // back into text quads, so earlier selections are cleared first.
                        Current_View.ClearSelection();
                        // The start page is selected first. A part on NextPageNo is rebuilt below
                        // from the Page2 coordinates.
                        if (Current_View.Select(x1, y1, pageNumber, x2, y2, pageNumber))
                        {
                            // Quads come back as 8 doubles per quad, x and y for four corners in
                            // turn, so the quad count is the array length divided by 8.
                            Selection selection = Current_View.GetSelection(pageNumber);
                            double[] quads = selection.GetQuads();
                            int textQuadCount = quads.Count() / 8;
                            if (quads.Count() == 8)
                                textQuadCount = 1;
                        for (int j = 1; j <= textQuadCount; ++j)
                        {

                            Rect quadRect = new Rect();
                            // From each quad the annotation rectangle takes the first corner's x
                            // and y, the second corner's x and the fourth corner's y; for quad 2
                            // those are indices 8, 9, 10 and 15.
                            quadRect.x1 = Convert.ToDouble(quads[(j * 8) - 8]);
                            quadRect.x2 = Convert.ToDouble(quads[(j * 8) - 6]);
                            quadRect.y1 = Convert.ToDouble(quads[(j * 8) - 7]);
                            quadRect.y2 = Convert.ToDouble(quads[(j * 8) - 1]);
                            PdfHighlight hignLighter = new PdfHighlight();
                            annotCount++;
                            if (PDFViewModel.Instance.PdfHighlightArrColl[i].underline == ColorCode.underline.Value)
                            {
                                // The contents string "highlight#" plus the record id is the tag
                                // that RemoveHighlight, ToNote and EditHighlight later use to find
                                // these annotations.
                                pg.AnnotPushBack(hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, "highlight#" + PDFViewModel.Instance.PdfHighlightArrColl[i].highlightid.ToString()));
                            }
                            else
                            {
                                pg.AnnotPushBack(hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, colorPt1, "highlight#" + PDFViewModel.Instance.PdfHighlightArrColl[i].highlightid.ToString()));
                            }
                        }
                    }
                        // A highlight that runs onto a following page stores that page's part in
                        // the Page2 fields, and the same quad-to-annotation step is applied to
                        // NextPageNo.
                        if (nextpageNumber != pageNumber)
                        {
                            Page nextpg = _pdfdoc.GetPage(nextpageNumber);
                            double nx1 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Page2_X1);
                            double nx2 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Page2_X2);
                            double ny1 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Page2_Y1);
                            double ny2 = Convert.ToDouble(PDFViewModel.Instance.PdfHighlightArrColl[i].Page2_Y2);
                            Current_View.ClearSelection();
                            if (Current_View.Select(nx1, ny1, nextpageNumber, nx2, ny2, nextpageNumber))
                            {
                                double[] quads = Current_View.GetSelection(nextpageNumber).GetQuads();
                                for (int j = 1; j <= quads.Count() / 8; ++j)
                                {
                                    Rect quadRect = new Rect();
                                    quadRect.x1 = Convert.ToDouble(quads[(j * 8) - 8]);
                                    quadRect.x2 = Convert.ToDouble(quads[(j * 8) - 6]);
                                    quadRect.y1 = Convert.ToDouble(quads[(j * 8) - 7]);
                                    quadRect.y2 = Convert.ToDouble(quads[(j * 8) - 1]);
                                    PdfHighlight hignLighter = new PdfHighlight();
                                    if (PDFViewModel.Instance.PdfHighlightArrColl[i].underline == ColorCode.underline.Value)
                                        nextpg.AnnotPushBack(hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, "highlight#" + PDFViewModel.Instance.PdfHighlightArrColl[i].highlightid.ToString()));
                                    else
                                        nextpg.AnnotPushBack(hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, colorPt1, "highlight#" + PDFViewModel.Instance.PdfHighlightArrColl[i].highlightid.ToString()));
                                }
                            }
                        }
                        // Clears the temporary selection and repaints after each record so the
                        // next record starts from an empty selection.
                        Current_View.ClearSelection();
                        Current_View.Update();
                        _pdfdoc.RefreshFieldAppearances();
                }
                    catch (Exception ex)
                    {
                    }
                    i++;
                }

                // Notes are replayed in the same way as highlights, tagged "note#" plus the note
                // id, with the brush always taken from note_color.
                int noteIndex = 0;
                while (noteIndex < PDFViewModel.Instance.PdfNoteArrColl.Count)
                {
                    try
                    {
                        Page pg = _pdfdoc.GetPage(Convert.ToInt32(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].PageNo));
                        var annotCount = pg.GetNumAnnots();
                        SolidColorBrush HighLightColor = null;
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].note_color));
                        ColorPt colorPt1 = new ColorPt(HighLightColor.Color.R / 255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);
                        double x1 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].x1);
                        double x2 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].x2);
                        double y1 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].y1);
                        double y2 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].y2);

                        // Second-page coordinates default to 0 and stay 0 for any Page2 field that
                        // is empty; a parse failure is only written to the console.
                        double nx1 = 0;
                        double nx2 = 0;
                        double ny1 = 0;
                        double ny2 = 0;
                        try
                        {
                            if (!String.IsNullOrEmpty(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_X1)) {
                                nx1 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_X1);
                            }
                            if (!String.IsNullOrEmpty(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_x2))
                            {
                                nx2 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_x2);
                            }
                            if (!String.IsNullOrEmpty(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_y1))
                            {
                                ny1 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_y1);
                            }
                            if (!String.IsNullOrEmpty(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_y2))
                            {
                                ny2 = Convert.ToDouble(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].Page2_y2);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-99-: " + ex.ToString());
                        }
                        int pageNumber;
                        int nextpageNumber;
                        pageNumber = Convert.ToInt32(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].PageNo);
                        nextpageNumber = Convert.ToInt32(PDFViewModel.Instance.PdfNoteArrColl[noteIndex].NextPageNo);
                        Current_View.ClearSelection();
                        if (Current_View.Select(x1, y1, pageNumber, x2, y2, pageNumber))
                        {
                            Selection selection = Current_View.GetSelection(pageNumber);
                            double[] quads = selection.GetQuads();
                            int textQuadCount = quads.Count() / 8;
                            if (quads.Count() == 8)
                                textQuadCount = 1;

                            for (int j = 1; j <= textQuadCount; j++)
                            {
                                Rect quadRect = new Rect();
                                quadRect.x1 = Convert.ToDouble(quads[(j * 8) - 8]);
                                quadRect.x2 = Convert.ToDouble(quads[(j * 8) - 6]);
                                quadRect.y1 = Convert.ToDouble(quads[(j * 8) - 7]);
                                quadRect.y2 = Convert.ToDouble(quads[(j * 8) - 1]);
                                PdfHighlight hignLighter = new PdfHighlight();
                                annotCount++;
                                if (PDFViewModel.Instance.PdfNoteArrColl[noteIndex].underline == ColorCode.underline.Value)
                                {
                                    pg.AnnotPushBack(hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, "note#" + PDFViewModel.Instance.PdfNoteArrColl[noteIndex].note_id));
                                }
                                else
                                {
                                    pg.AnnotPushBack(hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, colorPt1, "note#" + PDFViewModel.Instance.PdfNoteArrColl[noteIndex].note_id));
                                }
                            }
                        }


                        // Unlike the highlight loop, the second-page pass here runs whatever the
                        // value of nextpageNumber; when the Page2 fields are blank, both corners
                        // are (0,0).
                        Current_View.ClearSelection();

                        Page nextpg = _pdfdoc.GetPage(nextpageNumber);
                        if (Current_View.Select(nx1, ny1, nextpageNumber, nx2, ny2, nextpageNumber))
                        {
                            Selection selection = Current_View.GetSelection(nextpageNumber);
                            double[] quads = selection.GetQuads();
                            int textQuadCount = quads.Count() / 8;
                            if (quads.Count() == 8)
                                textQuadCount = 1;

                            for (int j = 1; j <= textQuadCount; j++)
                            {
                                Rect quadRect = new Rect();
                                quadRect.x1 = Convert.ToDouble(quads[(j * 8) - 8]);
                                quadRect.x2 = Convert.ToDouble(quads[(j * 8) - 6]);
                                quadRect.y1 = Convert.ToDouble(quads[(j * 8) - 7]);
                                quadRect.y2 = Convert.ToDouble(quads[(j * 8) - 1]);
                                PdfHighlight hignLighter = new PdfHighlight();
                                if (PDFViewModel.Instance.PdfNoteArrColl[noteIndex].underline == ColorCode.underline.Value)
                                {
                                    nextpg.AnnotPushBack(hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, "note#" + PDFViewModel.Instance.PdfNoteArrColl[noteIndex].note_id));
                                }
                                else
                                {
                                    nextpg.AnnotPushBack(hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, colorPt1, "note#" + PDFViewModel.Instance.PdfNoteArrColl[noteIndex].note_id));
                                }
                            }
                        }

                        Current_View.ClearSelection();
                        Current_View.Update();
                        _pdfdoc.RefreshFieldAppearances();

                    }
                    catch (Exception ex)
                    {
                    }
                    noteIndex++;
                }
            }
            catch (pdftron.Common.PDFNetException ex)
            {
                Console.WriteLine("Message  ::--313--::  " + ex.ToString());
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a one-page PDF around an image file and returns null on any failure. The page is
        /// scaled so that a taller-than-wide image is 792 high and any other image is 612 wide,
        /// keeping the aspect ratio.
        /// </summary>
        public PDFDoc OpenImage(string filename)
        {
            try
            {
                var doc = new PDFDoc();
                ElementBuilder builder = new ElementBuilder();
                ElementWriter writer = new ElementWriter();
                Page page = doc.PageCreate();
                writer.Begin(page);

                var image = pdftron.PDF.Image.Create(doc, filename);

                //Rearranging page using aspect ratio
                Rect old_page = new Rect(0, 0, image.GetImageWidth(), image.GetImageHeight());

                Rect rsn = new Rect();
                double zoom;

                // Example: a 1224 by 1584 image has a ratio above 1, so zoom is 1584 / 792 = 2 and
                // the page becomes 612 by 792; a 2000 by 1000 image gives zoom 2000 / 612, about
                // 3.27, and a page of about 612 by 306.
                if ((old_page.Height() / old_page.Width()) > 1)
                    zoom = old_page.Height() / 792;
                else
                    zoom = old_page.Width() / 612;

                // rsn keeps its default origin, so the crop and media boxes both start at (0,0)
                // and end at the scaled width and height.
                rsn.x2 = (old_page.x2) / zoom;
                rsn.y2 = (old_page.y2) / zoom;
                page.SetCropBox(rsn);
                page.SetMediaBox(rsn);
                int width = (int)rsn.Width();
                int height = (int)rsn.Height();
                int x = 0;
                int y = 0;
                // The matrix scales the unit-square image to the page's whole width and height,
                // placed at the origin.
                Element element = builder.CreateImage(image, new Matrix2D(width, 0, 0, height, x, y));
                writer.WritePlacedElement(element);

                writer.End();
                doc.PagePushBack(page);
                return doc;
            }
            catch (Exception e)
            {
                return null;
            }

        }

        /// <summary>
        /// Starts an asynchronous open of a URL, with an empty second argument and the given
        /// password, and turns the tool manager off during the open. Only the exception paths turn
        /// it back on, and they return false.
        /// </summary>
        public bool OpenURL(string url, string password)
        {
            try
            {
                _ToolManager.IsEnabled = false;
                Current_View.OpenURLAsync(url, "", password);
            }
            catch (PDFNetException e)
            {
                Console.WriteLine("Message :-44-: " + e.ToString());
                _ToolManager.IsEnabled = true;
                return false;
            }
            catch (Exception ex)
            {
                _ToolManager.IsEnabled = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null until OpenPDF has set _pdfdoc; after that it returns the viewer's document
        /// rather than the field.
        /// </summary>
        public PDFDoc GetPDFDoc()
        {
            if (_pdfdoc == null)
                return null;
            else
                return Current_View.GetDoc();
        }

        public void SetPageViewMode(PDFViewWPF.PageViewMode mode)
        {
            Current_View.SetPageViewMode(mode);
        }

        public PDFViewWPF.PageViewMode GetPageViewMode()
        {
            return Current_View.GetPageViewMode();
        }

        public void FitPage()
        {
            Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_page);
        }

        public void FitWidth()
        {
            Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_width);
        }

        public double GetZoom()
        {
            return Current_View.GetZoom();
        }

        /// <summary>
        /// Skips the call when the requested zoom equals the current one exactly, so no
        /// zoom-changed event fires for a no-op.
        /// </summary>
        public void SetZoom(double zoom)
        {
            var prezoom = Current_View.GetZoom();
            if (zoom == prezoom)
            {
                return;
            }
            Current_View.SetZoom(zoom);
        }

        /// <summary>
        /// Below 2.7 the zoom grows by a factor of 1.25 (1.0 becomes 1.25) and both buttons are
        /// enabled; from 2.7 up the zoom is set to 3 and zoom-in is disabled.
        /// </summary>
        public void ZoomIn()
        {
            if (Current_View.GetZoom() < 2.7)
            {
                Current_Main.btnZoomIn.IsEnabled = true;
                Current_Main.btnZoomOut.IsEnabled = true;
                Current_View.SetZoom(Current_View.GetZoom() * 1.25);
                Current_View.UpdateLayout();
            }
            else
            {
                Current_View.SetZoom(3);
                Current_Main.btnZoomIn.IsEnabled = false;
                Current_Main.btnZoomOut.IsEnabled = true;
                Current_View.UpdateLayout();
            }
        }

        /// <summary>
        /// Above 0.55 the zoom shrinks by a factor of 1.25 (1.0 becomes 0.8); at 0.55 or below it
        /// is set to 0.5 and zoom-out is disabled.
        /// </summary>
        public void ZoomOut()
        {
            if (Current_View.GetZoom()>0.55)
            {
                Current_Main.btnZoomIn.IsEnabled = true;
                Current_Main.btnZoomOut.IsEnabled = true;
                Current_View.SetZoom(Current_View.GetZoom() / 1.25);
            }
            else
            {
                Current_View.SetZoom(.5);
                Current_Main.btnZoomIn.IsEnabled = true;
                Current_Main.btnZoomOut.IsEnabled = false;
                Current_View.UpdateLayout();
            }
        }

        public int GetCurrentPageNumber()
        {
            return Current_View.GetCurrentPage();
        }

        public void FirstPage()
        {
            Current_View.GotoFirstPage();
        }

        /// <summary>
        /// After moving back, page 1 puts the horizontal slider at 0 and the vertical one at the
        /// page count; other pages use the usual p and PageCount - p.
        /// </summary>
        public void PrevPage()
        {
            Current_View.GotoPreviousPage();
            int cp = Current_View.GetCurrentPage();
            if (cp == 1)
            {
                hor_slider.Value = 0;
                ver_slider.Value = Current_View.GetPageCount();
            }
            else
            {
                hor_slider.Value = cp;
                ver_slider.Value = Current_View.GetPageCount() - cp;
            }
        }

        /// <summary>
        /// Moves forward and puts both sliders on the new page; with 100 pages, arriving on page 31
        /// gives 31 and 69.
        /// </summary>
        public void NextPage()
        {
            Current_View.GotoNextPage();
            var page = Convert.ToDouble(Current_View.GetCurrentPage());
            hor_slider.Value = page;
            hor_slider.UpdateLayout();
            ver_slider.Value = Current_View.GetPageCount() - page;
        }

        public void LastPage()
        {
            Current_View.GotoLastPage();
        }

        /// <summary>
        /// Single Page
        /// </summary>
        public void PageSingle()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_single_page);
        }

        /// <summary>
        /// Scroll Continuous
        /// </summary>
        public void PageSingleContinuous()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_single_continuous);
        }

        /// <summary>
        /// Double Page
        /// </summary>
        public void PageFacingContinuous()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_facing_continuous);
        }

        public void PageFacing()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_facing);
        }

        public void PageFacingCover()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_facing_cover);
        }

        public void PageFacingCoverContinous()
        {
            Current_View.SetPagePresentationMode(PDFViewWPF.PagePresentationMode.e_facing_continuous_cover);
        }

        /// <summary>
        /// Only the clockwise rotation forces a page-layout update and a repaint here.
        /// </summary>
        public void RotateClockwise()
        {
            Current_View.RotateClockwise();
            Current_View.UpdatePageLayout();
            Current_View.Update();
        }

        public void RotateCounterClockwise()
        {
            Current_View.RotateCounterClockwise();
        }

        public Page.Rotate GetRotation()
        {
            return Current_View.GetRotation();
        }

        public void SetAntiAliasing(bool anti_alias)
        {
            Current_View.SetAntiAliasing(anti_alias);
            Current_View.Update();
        }

        /// <summary>
        /// true selects the library's built-in rasterizer and false selects GDI+, followed by a
        /// repaint.
        /// </summary>
        public void SetRasterizer(bool built_in)
        {
            if (built_in)
                Current_View.SetRasterizerType(PDFRasterizer.Type.e_BuiltIn);
            else
                Current_View.SetRasterizerType(PDFRasterizer.Type.e_GDIPlus);
            Current_View.Update();
        }

        public void SetSmoothImages(bool smooth_images)
        {
            Current_View.SetImageSmoothing(smooth_images);
            Current_View.Update();
        }

        /// <summary>
        /// Returns at once when no document is open or when the target file exists and is
        /// read-only. Otherwise it takes the viewer's document lock and releases it in the finally
        /// block, also after an exception.
        /// </summary>
        public void Save(string filename)
        {
            if (_pdfdoc == null)
                return;
            FileInfo file = new FileInfo(filename);
            if (file.Exists && file.IsReadOnly)
            {
                return;
            }

            bool locked = false;
            try
            {
                Current_View.DocLock(true);
                locked = true;
               
                if (_pdfdoc.IsModified())
                {
                    Current_View.DocUnlock();             
                    Current_View.Update();
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (locked)
                {
                    Current_View.DocUnlock();
                }
            }
        }

        /// <summary>
        /// Offers the document's current file name in a save dialog filtered to PDF, calls Save
        /// with the chosen path and returns the short file name; a cancelled dialog returns null.
        /// </summary>
        public string SaveAs()
        {
            if (_pdfdoc != null && Current_View != null)
            {
                var sfd = new Microsoft.Win32.SaveFileDialog();
                sfd.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";
                sfd.DefaultExt = ".pdf";
                sfd.FileName = _pdfdoc.GetFileName();
                var result = sfd.ShowDialog();
                if (result == true)
                {
                    Save(sfd.FileName);
                    return sfd.SafeFileName;
                }
            }
            return null;
        }

        /// <summary>
        /// When there are unsaved changes the user is asked Yes, No or Cancel. Yes calls Save and
        /// disposes, No disposes, and Cancel returns false with the document still open; with no
        /// changes the method disposes and returns true.
        /// </summary>
        public bool CloseFile()
        {
            if (_pdfdoc != null && Current_View != null)
            {
                if (_pdfdoc.IsModified())
                {
                    string msg = Properties.Resources.Would_you_like_to_save_changes_to + " " + _safeDocName + "?";
                    string caption = "";
                    MessageBoxButton button = MessageBoxButton.YesNoCancel;
                    MessageBoxImage icon = MessageBoxImage.Question;
                    MessageBoxResult defaultResult = MessageBoxResult.Yes;
                    MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly;
                    // DefaultDesktopOnly shows the message box on the active desktop without an
                    // owner window.
                    MessageBoxResult result = MessageBox.Show(msg, caption, button, icon, defaultResult, options);
                    if (result == MessageBoxResult.Yes) // save file
                    {
                        Save(_pdfdoc.GetFileName());
                        Dispose();
                        return true;
                    }
                    else if (result == MessageBoxResult.No) // don't save file
                    {
                        Dispose();
                        return true;
                    }
                    else
                        return false;
                }
            }
            Dispose();
            return true;
        }

        /// <summary>
        /// Closes the viewer's document before disposing the viewer, then disposes the document
        /// object if one was opened.
        /// </summary>
        public void Dispose()
        {
            Current_View.CloseDoc();
            Current_View.Dispose();
            if (_pdfdoc != null)
                _pdfdoc.Dispose();
        }

        /// <summary>
        /// Deletes a note's annotations from its page and from its second page, if any, then
        /// records the change and reloads notes. The id comes from the annotation's "note#id"
        /// contents, or from annotid when no annotation is given.
        /// </summary>
        public void RemoveNote(Annot Annot_ed,string annotid =null)
        {
            if (Annot_ed != null)
            {
                string[] data = Annot_ed.GetContents().Split('#');
                annotid = data[1];
            }
            PDFNoteCommand cmd = new PDFNoteCommand();
            PDFNoteModel note = cmd.getSingleNote(annotid);
            cmd.noteid = Convert.ToInt64(annotid);
            // If the server check passes, the record gets an edit action instead of a delete
            // action.
            if (!cmd.checkServerdetails())
                cmd.action = PDFNoteEvent.DeleteNote.Value;
            else
                cmd.action = PDFNoteEvent.EditNote.Value;
            Page page1 = Annot_ed.GetPage();
            List<Annot> UnderlineAnnots = new List<Annot>();
            // Without a stored record only the clicked page is scanned; with one, PagesOfRecord
            // adds the record's other page.
            List<Page> notePages = note == null ? new List<Page> { page1 } : PagesOfRecord(page1, note.PageNo, note.NextPageNo);
            foreach (Page scanPage in notePages)
            for (int i = 0; i < scanPage.GetNumAnnots(); ++i)
            {
                Annot annot = scanPage.GetAnnot(i);
                // Invalid, hidden, link, widget, popup and 3D annotations are skipped; only the
                // remaining ones have their contents compared against the tag.
                if (!(annot.IsValid() && !annot.GetFlag(Annot.Flag.e_hidden) && annot.GetType() != Annot.Type.e_Link && annot.GetType() != Annot.Type.e_Widget && annot.GetType() != Annot.Type.e_Popup) || (annot.GetType() == Annot.Type.e_3D))
                {
                    continue;
                }
                else
                {
                    // Annotations on both pages of the note are matched by its tag.
                    if (annot.GetContents()== "note#" + cmd.noteid.ToString())
                    {
                        UnderlineAnnots.Add(annot);
                    }
                }
            }

            // Annotations are collected first and removed afterwards, so removing from a page does
            // not shift the indices of the page scan while it runs.
            foreach (Annot annot in UnderlineAnnots)
            {
                Page page = annot.GetPage();
                page.AnnotRemove(annot);
            }
            Current_View.Update();
            // The record is updated only after the annotations are gone, and the note list is then
            // reloaded into the view model.
            cmd.execute();
            ReadInitCommand cmd1 = new ReadInitCommand();
            cmd1.getPDFNotes();
        }

        /// <summary>
        /// Counterpart of RemoveNote for highlights: the id comes from the "highlight#id" contents,
        /// which must contain a '#', and the server check chooses between an edit and a delete
        /// action.
        /// </summary>
        public void RemoveHighlight(Annot Annot_ed)
        {
            string[] data = Annot_ed.GetContents().Split('#');
            PDFHighlightCommand cmd = new PDFHighlightCommand();

            PDFHighlight highlight = cmd.getHighlight(data[1]);
            cmd.highlightid = Convert.ToInt64(data[1]);
            if (!cmd.checkServerdetails())
                cmd.action = PDFHighlightEvents.DeleteHighlight.Value;
            else
                cmd.action = PDFHighlightEvents.EditHighlight.Value;
            Page page1 = Annot_ed.GetPage();
            List<Annot> HighlightAnnots = new List<Annot>();
            List<Page> highlightPages = highlight == null ? new List<Page> { page1 } : PagesOfRecord(page1, highlight.PageNo, highlight.NextPageNo);
            foreach (Page scanPage in highlightPages)
            for (int i = 0; i < scanPage.GetNumAnnots(); ++i)
            {
                Annot annot = scanPage.GetAnnot(i);
                if (!(annot.IsValid() && !annot.GetFlag(Annot.Flag.e_hidden) && annot.GetType() != Annot.Type.e_Link && annot.GetType() != Annot.Type.e_Widget && annot.GetType() != Annot.Type.e_Popup) || (annot.GetType() == Annot.Type.e_3D))
                {
                    continue;
                }
                else
                {
                    // The exact tag text decides membership, so every quad annotation of the
                    // highlight on its pages is removed together.
                    if (annot.GetContents()== "highlight#" + cmd.highlightid.ToString())
                    {
                        HighlightAnnots.Add(annot);
                    }
                }
            }
            foreach (Annot annot in HighlightAnnots)
            {
                Page page = annot.GetPage();
                page.AnnotRemove(annot);
            }
            Current_View.Update();
            cmd.execute();
            ReadInitCommand cmd1 = new ReadInitCommand();
            cmd1.getPDFHighlights();
        }

        /// <summary>
        /// Returns the clicked page plus the record's other page. Clicked 7 with PageNo 7 and
        /// NextPageNo 8 gives 7 and 8; clicked 8 with the same record swaps to PageNo and gives 8
        /// and 7; a same-page record, an unparsable value or a page outside 1..PageCount gives the
        /// clicked page alone.
        /// </summary>
        private List<Page> PagesOfRecord(Page page1, object pageNo, object nextPageNo)
        {
            List<Page> pages = new List<Page> { page1 };
            int otherPageNo;
            if (int.TryParse(Convert.ToString(nextPageNo), out otherPageNo) && otherPageNo == page1.GetIndex())
                int.TryParse(Convert.ToString(pageNo), out otherPageNo);
            if (otherPageNo > 0 && otherPageNo <= _pdfdoc.GetPageCount() && otherPageNo != page1.GetIndex())
                pages.Add(_pdfdoc.GetPage(otherPageNo));
            return pages;
        }

        /// <summary>
        /// Turns a note into a highlight of the chosen colour: deletes the note record, creates a
        /// highlight record from the note's coordinates and text, then retags and recolours the
        /// note's annotations on both pages. Any exception makes it return false.
        /// </summary>
        public bool ToHighlight(int color, Annot annot)
        {
            
            try
            {
                string[] data = annot.GetContents().Split('#');

                PDFNoteCommand note1 = new PDFNoteCommand();
                PDFNoteModel notedata1 = note1.getSingleNote(data[1]);
                note1.noteid = Convert.ToInt64(data[1]);
                note1.action = PDFNoteEvent.DeleteNote.Value;
                note1.execute();

                PDFHighlightCommand cmd = new PDFHighlightCommand();
                cmd.page_no = Convert.ToInt32(notedata1.PageNo);
                cmd.nextpage_no = Convert.ToInt32(notedata1.NextPageNo);
                cmd.x1 = notedata1.x1;
                cmd.x2 = notedata1.x2;
                cmd.y1 = notedata1.y1;
                cmd.y2 = notedata1.y2;
                cmd.Page2_x1 = notedata1.Page2_X1;
                cmd.Page2_x2 = notedata1.Page2_x2;
                cmd.Page2_y1 = notedata1.Page2_y1;
                cmd.Page2_y2 = notedata1.Page2_y2;
                cmd.action = PDFHighlightEvents.AddHighlight.Value;
                cmd.highlight_text = notedata1.selectedtext;
                SolidColorBrush HighLightColor = null;
                // Colour choices: 1 purple, 2 light blue, 3 light green, 4 yellow, 5 red, 6
                // underline (stored as "underline" with a white brush), and anything else yellow.
                switch (color)
                {
                    case 1:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.purple.Value));
                        cmd.color_code = ColorCode.purple.Value;
                        break;
                    case 2:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightBlue.Value));
                        cmd.color_code = ColorCode.lightBlue.Value;
                        break;
                    case 3:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightGreen.Value));
                        cmd.color_code = ColorCode.lightGreen.Value;
                        break;
                    case 4:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        cmd.color_code = ColorCode.yellow.Value;
                        break;
                    case 5:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.red.Value));
                        cmd.color_code = ColorCode.red.Value;
                        break;
                    case 6:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        cmd.color_code = "underline";
                        break;
                    default:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        cmd.color_code = ColorCode.yellow.Value;
                        break;
                }

                cmd.execute();
                pdftron.PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                // The new tag uses the id of the record just inserted, so execute must run before
                // getLastInsertedID.
                string tempdata = "highlight#" + cmd.getLastInsertedID();
                ColorPt colorPt1 = new ColorPt(HighLightColor.Color.R / 255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);
                Page pg = _pdfdoc.GetPage(cmd.page_no);
                var annotCount = pg.GetNumAnnots();

                for (int i = 0; i < annotCount; ++i)
                {
                    Annot annot1 = pg.GetAnnot(i);
                    if (!(annot1.IsValid() && !annot1.GetFlag(Annot.Flag.e_hidden) && annot1.GetType() != Annot.Type.e_Link && annot1.GetType() != Annot.Type.e_Widget && annot1.GetType() != Annot.Type.e_Popup) || (annot1.GetType() == Annot.Type.e_3D))
                    {
                        continue;
                    }
                    else
                    {
                        string[] linqdata2 = annot1.GetContents().Split('#');

                        // Only annotations tagged "note" with the old note id are changed; each
                        // keeps its rectangle and annotation type but gets the new tag and colour.
                        if (linqdata2[0].ToString() == "note" && linqdata2[1].ToString() == data[1].ToString())
                        {
                            annot1.SetContents(tempdata);
                            annot1.SetColor(colorPt1);
                            
                            annot1.RefreshAppearance();
                            _pdfdoc.RefreshFieldAppearances();
                        }
                    }
                }
                Current_View.Update();


                // The second page is visited only when the record spans two pages; annotations
                // there get the same retagging.
                if (cmd.page_no != cmd.nextpage_no)
                {

                    Page pg1 = _pdfdoc.GetPage(cmd.nextpage_no);
                    annotCount = pg1.GetNumAnnots();


                    for (int i = 0; i < annotCount; ++i)
                    {
                        Annot annot1 = pg1.GetAnnot(i);
                        if (!(annot1.IsValid() && !annot1.GetFlag(Annot.Flag.e_hidden) && annot1.GetType() != Annot.Type.e_Link && annot1.GetType() != Annot.Type.e_Widget && annot1.GetType() != Annot.Type.e_Popup) || (annot1.GetType() == Annot.Type.e_3D))
                        {
                            continue;
                        }
                        else
                        {
                            string[] linqdata2 = annot1.GetContents().Split('#');

                            if (linqdata2[0].ToString() == "note" && linqdata2[1].ToString() == data[1].ToString())
                            {
                                annot1.SetContents(tempdata);
                                annot1.SetColor(colorPt1);
                                annot1.RefreshAppearance();
                                _pdfdoc.RefreshFieldAppearances();

                            }
                        }
                    }
                    Current_View.Update();
                }
                // Markers are rebuilt only when the slider line is loaded; the old markers are
                // removed now and new ones are drawn later through the dispatcher, after the
                // reloaded data.
                if (sliderLine.IsLoaded)
                {
                    clearNotesandBookmarks();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NoteMarking();
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bookmarkMarking();
                    }));
                }
                ToolManager.ClearSelectedTextHighlighting();


                ReadInitCommand cmd1 = new ReadInitCommand();
                cmd1.getPDFNotes();
                cmd1.getPDFHighlights();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Highlights the current selection, or recolours an existing highlight when annot is
        /// given, and returns the shared lst field. With no selection the current page is used; any
        /// exception returns lst as it stands.
        /// </summary>
        public List<string> textHighlight(int color, Annot annot)
        {

            try
            {

                string tempdata;
                int pgno = Current_View.GetSelectionBeginPage();
                if (pgno < 0)
                    pgno = Current_View.GetCurrentPage();
                lst.Add(pgno.ToString());
                PDFHighlightCommand cmd = new PDFHighlightCommand();
                cmd.page_no = pgno;
                Page pg = _pdfdoc.GetPage(pgno);
                // The page index read here is not used later in the method.
                if (annot != null)
                {
                   int pageIndex = annot.GetPage().GetIndex();
                }
                pdftron.PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                PdfHighlight hignLighter = new PdfHighlight();
                SolidColorBrush HighLightColor = null;
                switch (color)
                {
                    case 1:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.purple.Value));
                        cmd.color_code = ColorCode.purple.Value;
                        break;
                    case 2:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightBlue.Value));
                        cmd.color_code = ColorCode.lightBlue.Value;
                        break;
                    case 3:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightGreen.Value));
                        cmd.color_code = ColorCode.lightGreen.Value;
                        break;
                    case 4:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        cmd.color_code = ColorCode.yellow.Value;
                        break;
                    case 5:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.red.Value));
                        cmd.color_code = ColorCode.red.Value;
                        break;
                    case 6:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        cmd.color_code = "underline";
                        break;
                    default:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        cmd.color_code = ColorCode.yellow.Value;
                        break;
                }
                ColorPt colorPt1 = new ColorPt(HighLightColor.Color.R/255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);
                
                // Recolour path: the highlight is looked up on the selection page and on one page
                // either side, because a highlight can cover two pages.
                if (annot != null)
                {

                    string[] data = annot.GetContents().Split('#');
                    int annotCount = annot.GetPage().GetNumAnnots();

                    int pageno = annot.GetPage().GetIndex();
                    ObservableCollection<AnnotListToAdd> AnnotToAdd = new ObservableCollection<AnnotListToAdd>();
                    ObservableCollection<AnnotListToRemove> AnnotToRemove = new ObservableCollection<AnnotListToRemove>();

                    EditHighlight(pgno, data,AnnotToAdd,AnnotToRemove,cmd,colorPt1);
                    if (pgno > 1)
                        EditHighlight(pgno - 1, data, AnnotToAdd, AnnotToRemove, cmd, colorPt1);
                    if (pgno < Current_View.GetPageCount())
                        EditHighlight(pgno + 1, data, AnnotToAdd, AnnotToRemove, cmd, colorPt1);
                    // All removals run before any additions, so newly added annotations are never
                    // matched and removed in the same pass.
                    for (int i = 0; i < AnnotToRemove.Count; i++)
                    {
                        Annot annotToRemove = AnnotToRemove[i].annot;
                        Page pgs = annotToRemove.GetPage();
                        pgs.AnnotRemove(annotToRemove);
                    }
                    for (int i = 0; i < AnnotToAdd.Count; i++)
                    {
                        Page pgs = _pdfdoc.GetPage(AnnotToAdd[i].pageNo);
                        Annot annotToAdd;

                        if (AnnotToAdd[i].isUnderline)
                            annotToAdd = hignLighter.CreateUnderLineAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].contents);
                        else
                            annotToAdd = hignLighter.CreateHighlightAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].highlight_color, AnnotToAdd[i].contents);

                        pgs.AnnotPushBack(annotToAdd);
                    }

                    Current_View.UpdateLayout();
                    cmd.highlightid = Convert.ToInt64(data[1].ToString());

                    // Reselects the annotation's visible box on the record's page to recompute its
                    // quads, which are stored as a comma-separated string with the new colour.
                    Current_View.Select(annot.GetVisibleContentBox().x1, annot.GetVisibleContentBox().y1, cmd.page_no, annot.GetVisibleContentBox().x2, annot.GetVisibleContentBox().y2, cmd.page_no);

                    StringBuilder sb = new StringBuilder();
                    try
                    {
                        double[] quads = null;
                        quads = Current_View.GetSelection(cmd.page_no).GetQuads();
                        if (quads.Length != 0)
                        {
                            for (int i = 0; i < quads.Length; i++)
                            {
                                sb.Append(quads[i]);
                                if (!((quads.Length - 1) == i))
                                {
                                    sb.Append(",");
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Message :-68-: " + e.ToString());
                    }
                    cmd.XFDFCoordinates = sb.ToString();
                    cmd.editHighlightColor(sb.ToString());
                }
                else
                {
                    // New-highlight path: one record and its annotations are created for each page
                    // from the selection's first page to its last page, and each tag is added to
                    // lst.
                    string edattaet;
                    int currentPage = Current_View.GetSelectionBeginPage();
                      EndPageForLastHiglight = Current_View.GetSelectionEndPage();
                    for (int index = currentPage; index <= EndPageForLastHiglight; index++)
                    {
                        edattaet = Highlighting(index, color, "", colorPt1, cmd);
                        lst.Add(edattaet);
                    }
                }
                Current_View.Update();
                _pdfdoc.RefreshFieldAppearances();
                Current_View.ClearSelection();
                ToolManager.ClearSelectedTextHighlighting();

                ReadInitCommand cmd1 = new ReadInitCommand();
                cmd1.getPDFHighlights();
                return lst;
            }
            catch (Exception ex)
            {
                return lst;
            }

        }

        /// <summary>
        /// Finds annotations on one page whose tag matches data (prefix and id) and plans changes:
        /// an underline is queued to be replaced by a highlight in the new colour, a highlight is
        /// queued to become an underline when the colour code is "underline", and otherwise it is
        /// recoloured at once.
        /// </summary>
        public void EditHighlight(int pageNo, string[] data, ObservableCollection<AnnotListToAdd> annotlisttoadd, ObservableCollection<AnnotListToRemove> annotlisttoremove, PDFHighlightCommand hcmd, ColorPt highlight_color)
        {
            Page pg = _pdfdoc.GetPage(pageNo);
            int annotCount = pg.GetNumAnnots();

            for (int i = 0; i < annotCount; ++i)
            {
                Annot annot = pg.GetAnnot(i);
                if (!annot.IsValid())
                {
                    continue;
                }
                try
                {
                    // Annotations whose contents contain no '#' throw on the index and are passed
                    // over by the empty catch.
                    string[] neweditdata = annot.GetContents().Split('#');
                    if (data[0] == neweditdata[0] && data[1] == neweditdata[1])
                    {
                        Rect annotRect = annot.GetRect();
                        string annotData = annot.GetContents();
                        if (annot.GetType() == Annot.Type.e_Underline)
                        {
                            annotlisttoremove.Add(new AnnotListToRemove { annot = annot, PageNo = pageNo });
                            annotlisttoadd.Add(new AnnotListToAdd { pageNo = pageNo, isUnderline = false, rect = annotRect, highlight_color = highlight_color, contents = annotData });

                        }
                        else
                        {
                            if (hcmd.color_code == "underline")
                            {
                                annotlisttoremove.Add(new AnnotListToRemove { annot = annot, PageNo = pageNo });
                                annotlisttoadd.Add(new AnnotListToAdd { pageNo = pageNo, isUnderline = true, rect = annotRect, contents = annotData });
                            }
                            else
                            {
                                annot.SetColor(highlight_color);
                                Current_View.Update();
                            }
                            annot.RefreshAppearance();
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Turns the viewer's selection on one page into annotations and a record. With empty
        /// hlt_content a new record is added and its tag returned; otherwise the existing tag's
        /// record gets this page as its second page. An empty selection returns "" and creates
        /// nothing.
        /// </summary>
        public string Highlighting(int PageNo, int color, string hlt_content, ColorPt highlight_color, PDFHighlightCommand hcmd)
        {

            PdfHighlight hignLighter = new PdfHighlight();
            double[] quads = Current_View.GetSelection(PageNo).GetQuads();
            StringBuilder sb = new StringBuilder();
            if (quads.Length != 0)
            {
                for (int i = 0; i < quads.Length; i++)
                {
                    sb.Append(quads[i]);
                    if (!((quads.Length - 1) == i))
                    {
                        sb.Append(",");
                    }
                }
            }

            int textQuadCount = quads.Length / 8;
            if (textQuadCount == 0)
            {
                return "";
            }
            // The stored box runs from the first quad's first x and third y to the last quad's
            // second x and first y; with two quads (16 values) that is indices 0, 5, 10 and 9.
            Rect highlightAreaRect = new Rect(quads[0], quads[5], quads[(quads.Length - 6)], quads[(quads.Length - 7)]);


            string tempdata = "";
            // A new record starts and ends on this page; the quads are also stored as a
            // comma-separated string.
            if (hlt_content == "")
            {
                hcmd.page_no = PageNo;
                hcmd.nextpage_no = PageNo;
                hcmd.x1 = highlightAreaRect.x1.ToString();
                hcmd.x2 = highlightAreaRect.x2.ToString();
                hcmd.y1 = highlightAreaRect.y1.ToString();
                hcmd.y2 = highlightAreaRect.y2.ToString();
                hcmd.action = PDFHighlightEvents.AddHighlight.Value;
                hcmd.highlight_text = Current_View.GetSelection(PageNo).GetAsUnicode();
                hcmd.XFDFCoordinates = sb.ToString();
                hcmd.execute();
                tempdata = "highlight#" + hcmd.getLastInsertedID();
            }
            else
            {
                tempdata = hlt_content;
                string[] tempdata1 = tempdata.Split('#');
                hcmd.highlightid = Convert.ToInt64(tempdata1[1]);
                hcmd.nextpage_no = PageNo;
                hcmd.Page2_x1 = highlightAreaRect.x1.ToString();
                hcmd.Page2_x2 = highlightAreaRect.x2.ToString();
                hcmd.Page2_y1 = highlightAreaRect.y1.ToString();
                hcmd.Page2_y2 = highlightAreaRect.y2.ToString();
                hcmd.action = PDFHighlightEvents.EditHighlightRange.Value;
                hcmd.execute();
            }

            Page pg = null;
            PageIterator pgitr = null;
            for (int pos = 0; pos < textQuadCount; ++pos)
            {
                // Each quad becomes a rectangle from its first corner's x and y to its second
                // corner's x and third corner's y.
                int i = pos * 8;
                double x1 = quads[i];
                double y1 = quads[i + 1];
                double x2 = quads[i + 2];
                double y2 = quads[i + 5];

                Rect quadRect = new Rect(x1, y1, x2, y2);
                pgitr = _pdfdoc.GetPageIterator(PageNo);
                pg = pgitr.Current();


                Annot annotToAdd;

                // Colour 6 means underline; every other value draws a highlight in
                // highlight_color.
                if (color == 6)
                    annotToAdd = hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, tempdata);
                else
                    annotToAdd = hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, highlight_color, tempdata);

                pg.AnnotPushBack(annotToAdd);
                Current_View.Update();
            }
            return tempdata;
        }

        /// <summary>
        /// Turns a highlight into a note with the given text and colour: updates or deletes the
        /// highlight record, creates a note from the highlight's coordinates and text, then moves
        /// the annotations to the new "note#id" tag. Any exception returns false.
        /// </summary>
        public bool ToNote(string Note, int note_color, Annot annot)
        {
            try
            {
               
                string[] data = annot.GetContents().Split('#');

                PDFHighlightCommand highlightcmd = new PDFHighlightCommand();
                PDFHighlight highlightdata = highlightcmd.getHighlight(data[1]);
                highlightcmd.highlightid = Convert.ToInt64(data[1]);
                bool servedflag = highlightcmd.checkServerdetails();
                if (servedflag)
                    highlightcmd.action = PDFHighlightEvents.EditHighlight.Value;
                else
                    highlightcmd.action = PDFHighlightEvents.DeleteHighlight.Value;
                highlightcmd.execute();
                // The side view's highlight list is refreshed right after the highlight record
                // changes.
                Current_Main.sideView.addHighlight();

                PDFNoteCommand ncmd = new PDFNoteCommand();

                ncmd.page_no = Convert.ToInt32(highlightdata.PageNo);
                ncmd.NextPage_no = Convert.ToInt32(highlightdata.NextPageNo);
                PDFViewWPF.Selection NoteSelection = Current_View.GetSelection(ncmd.page_no);
                
                    ncmd.x1 = Convert.ToDouble(highlightdata.X1);
                ncmd.x2 = Convert.ToDouble(highlightdata.X2);
                ncmd.y1 = Convert.ToDouble(highlightdata.Y1);
                ncmd.y2 = Convert.ToDouble(highlightdata.Y2);

                // A highlight with no second page has empty Page2 values; if conversion throws,
                // the remaining Page2 fields keep their defaults.
                try
                {
                    ncmd.Page2_x1 = Convert.ToDouble(highlightdata.Page2_X1);
                    ncmd.Page2_x2 = Convert.ToDouble(highlightdata.Page2_X2);
                    ncmd.Page2_y1 = Convert.ToDouble(highlightdata.Page2_Y1);
                    ncmd.Page2_y2 = Convert.ToDouble(highlightdata.Page2_Y2);
                }catch(Exception e)
                {

                }
                ncmd.action = PDFNoteEvent.AddNote.Value;
                ncmd.Highlight_text = highlightdata.selectedtext;
                ncmd.Note = Note;
                SolidColorBrush HighLightColor = null;
                // Same colour table as for highlights, except that 7 and the default both give
                // white.
                switch (note_color)
                {
                    case 1:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.purple.Value));
                        ncmd.color_code = ColorCode.purple.Value;
                        break;
                    case 2:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightBlue.Value));
                        ncmd.color_code = ColorCode.lightBlue.Value;
                        break;
                    case 3:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightGreen.Value));
                        ncmd.color_code = ColorCode.lightGreen.Value;
                        break;
                    case 4:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        ncmd.color_code = ColorCode.yellow.Value;
                        break;
                    case 5:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.red.Value));
                        ncmd.color_code = ColorCode.red.Value;
                        break;
                    case 6:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        ncmd.color_code = "underline";
                        break;
                    case 7:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        ncmd.color_code = ColorCode.white.Value;
                        break;
                    default:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        ncmd.color_code = ColorCode.white.Value;
                        break;
                }


                ncmd.execute();
                // All notes are reloaded into the view model before the side view adds the note,
                // so the new note is included.
                PDFViewModel.Instance.PdfNoteArrColl = ncmd.getAllNotes();
                Current_Main.sideView.addNote();
               
                pdftron.PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                string tempdata = "note#" + ncmd.getLastInsertedID();

                ColorPt colorPt1 = new ColorPt(HighLightColor.Color.R / 255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);
                Page pg = _pdfdoc.GetPage(ncmd.page_no);
                var annotCount = pg.GetNumAnnots();

                ObservableCollection<AnnotListToAdd> AnnotToAdd = new ObservableCollection<AnnotListToAdd>();
                ObservableCollection<AnnotListToRemove> AnnotToRemove = new ObservableCollection<AnnotListToRemove>();
                // When the annotation type changes (from an underline, or to an underline with
                // colour 6), matching annotations on the record's first page are removed and
                // rebuilt with the new tag; otherwise they are retagged and recoloured in place.
                if (annot.GetType() == Annot.Type.e_Underline || note_color == 6)
                {

                    for (int i = 0; i < annotCount; ++i)
                    {
                        Annot annot1 = pg.GetAnnot(i);
                        if (!(annot1.IsValid() && !annot1.GetFlag(Annot.Flag.e_hidden) && annot1.GetType() != Annot.Type.e_Link && annot1.GetType() != Annot.Type.e_Widget && annot1.GetType() != Annot.Type.e_Popup) || (annot1.GetType() == Annot.Type.e_3D))
                        {
                            continue;
                        }
                        else
                        {
                            string[] linqdata2 = annot1.GetContents().Split('#');

                            if (linqdata2[0].ToString() == "highlight" && linqdata2[1].ToString() == data[1].ToString())
                            {
                                AnnotToRemove.Add(new AnnotListToRemove { annot = annot1, PageNo = ncmd.page_no });

                                if(note_color==6)
                                    AnnotToAdd.Add(new AnnotListToAdd { contents = tempdata, highlight_color = colorPt1, isUnderline = true, pageNo = ncmd.page_no, rect = annot1.GetRect() });
                                else
                                    AnnotToAdd.Add(new AnnotListToAdd { contents = tempdata, highlight_color = colorPt1, isUnderline = false, pageNo = ncmd.page_no, rect = annot1.GetRect() });
                            }
                        }
                    }
                    for (int i = 0; i < AnnotToRemove.Count; i++)
                    {
                        Annot annotToRemove1 = AnnotToRemove[i].annot;
                        annotToRemove1.GetPage().AnnotRemove(annotToRemove1);
                    }


                    Current_View.Update();
                    for (int i = 0; i < AnnotToAdd.Count; i++)
                    {


                        PdfHighlight hignLighter = new PdfHighlight();
                        Annot annotToAdd;
                        if (AnnotToAdd[i].isUnderline)
                            annotToAdd = hignLighter.CreateUnderLineAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].contents);
                        else
                            annotToAdd = hignLighter.CreateHighlightAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].highlight_color, AnnotToAdd[i].contents);

                         pg.AnnotPushBack(annotToAdd);
                    }

                    Current_View.Update();
                    // Note icons are removed and set again so the icons on the page follow the new
                    // note.
                    Current_Main.RemoveNoteIcons();
                    Current_Main.NoteIconSet();
                }
                else
                {
                    for (int i = 0; i < annotCount; ++i)
                    {
                        Annot annot1 = pg.GetAnnot(i);
                        if (!(annot1.IsValid() && !annot1.GetFlag(Annot.Flag.e_hidden) && annot1.GetType() != Annot.Type.e_Link && annot1.GetType() != Annot.Type.e_Widget && annot1.GetType() != Annot.Type.e_Popup) || (annot1.GetType() == Annot.Type.e_3D))
                        {
                            continue;
                        }
                        else
                        {
                            string[] linqdata2 = annot1.GetContents().Split('#');

                            if (linqdata2[0].ToString() == "highlight" && linqdata2[1].ToString() == data[1].ToString())
                            {
                                annot1.SetContents(tempdata);
                                annot1.SetColor(colorPt1);
                                annot1.RefreshAppearance();
                                _pdfdoc.RefreshFieldAppearances();
                                _pdfdoc.RefreshFieldAppearances();
                            }
                            Current_View.Update();
                        }

                    }
                }
                if (sliderLine.IsLoaded)
                {
                    clearNotesandBookmarks();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NoteMarking();
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bookmarkMarking();
                    }));
                }
                _ToolManager.ClearSelectedTextHighlighting();
                ReadInitCommand cmd1 = new ReadInitCommand();
                cmd1.getPDFNotes();
                cmd1.getPDFHighlights();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Adds a note for the current selection, or recolours an existing note when annot is
        /// given. With no annot and no selection it recolours the note with noteID instead. Any
        /// exception returns false.
        /// </summary>
        public bool textNote(string Note, int note_color, Annot annot, string noteID)
        {

            try
            {
                int currentPage = Current_View.GetSelectionBeginPage();
                if (currentPage < 0)
                    currentPage = Current_View.GetCurrentPage();
                PDFNoteCommand cmd = new PDFNoteCommand();
                cmd.page_no = currentPage;

                Page pg = _pdfdoc.GetPage(currentPage);

                pdftron.PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                PdfHighlight hignLighter = new PdfHighlight();
                SolidColorBrush HighLightColor = null;
                switch (note_color)
                {
                    case 1:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.purple.Value));
                        cmd.color_code = ColorCode.purple.Value;
                        break;
                    case 2:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightBlue.Value));
                        cmd.color_code = ColorCode.lightBlue.Value;
                        break;
                    case 3:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.lightGreen.Value));
                        cmd.color_code = ColorCode.lightGreen.Value;
                        break;
                    case 4:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.yellow.Value));
                        cmd.color_code = ColorCode.yellow.Value;
                        break;
                    case 5:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.red.Value));
                        cmd.color_code = ColorCode.red.Value;
                        break;
                    case 6:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        cmd.color_code = "underline";
                        break;
                    case 7:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        cmd.color_code = ColorCode.white.Value;
                        break;
                    default:
                        HighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ColorCode.white.Value));
                        cmd.color_code = ColorCode.white.Value;
                        break;
                }

                ColorPt colorPt1 = new ColorPt(HighLightColor.Color.R / 255.0, HighLightColor.Color.G / 255.0, HighLightColor.Color.B / 255.0);

                int begodtextpage = Current_View.GetSelectionBeginPage();

                int endOldTextPage =  Current_View.GetSelectionEndPage();

                // The note text snapshot and quad string come from the selection's first page
                // only, even when the selection spans several pages.
                Selection selection = Current_View.GetSelection(begodtextpage);
                double[] quads = selection.GetQuads();
                StringBuilder sb = new StringBuilder();
                if (quads.Length != 0)
                {
                    for (int i = 0; i < quads.Length; i++)
                    {
                        sb.Append(quads[i]);
                        if (!((quads.Length - 1) == i))
                        {
                            sb.Append(",");
                        }
                    }
                }
                int textQuadCount = quads.Length / 8;

                cmd.action = PDFNoteEvent.AddNote.Value;
                cmd.Highlight_text = selection.GetAsUnicode();
                cmd.XFDFStringNote = sb.ToString();
                cmd.Note = Note;

                if (annot != null)
                {

                    string[] data = annot.GetContents().Split('#');
                    int annotCount = annot.GetPage().GetNumAnnots();


                    ObservableCollection<AnnotListToAdd> AnnotToAdd = new ObservableCollection<AnnotListToAdd>();
                    ObservableCollection<AnnotListToRemove> AnnotToRemove = new ObservableCollection<AnnotListToRemove>();

                    // Recolour path: the current page and its two neighbours are scanned, since a
                    // note can cover two pages.
                    EditNote(currentPage, data, AnnotToAdd, AnnotToRemove, cmd, colorPt1);
                    if (currentPage>1)
                        EditNote(currentPage - 1, data, AnnotToAdd, AnnotToRemove, cmd, colorPt1);
                    if(currentPage < Current_View.GetPageCount())
                        EditNote(currentPage + 1, data, AnnotToAdd, AnnotToRemove, cmd, colorPt1);

                    for (int i = 0; i < AnnotToRemove.Count; i++)
                    {
                        Annot annotToRemove = AnnotToRemove[i].annot;
                        Page pgs = annotToRemove.GetPage();
                        pgs.AnnotRemove(annotToRemove);
                    }
                    for (int i = 0; i < AnnotToAdd.Count; i++)
                    {
                        Page pgs = _pdfdoc.GetPage(AnnotToAdd[i].pageNo);
                        Annot annotToAdd;
                        if (AnnotToAdd[i].isUnderline)
                            annotToAdd = hignLighter.CreateUnderLineAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].contents);
                        else
                            annotToAdd = hignLighter.CreateHighlightAnnot(_pdfdoc, AnnotToAdd[i].rect, AnnotToAdd[i].highlight_color, AnnotToAdd[i].contents);

                        pgs.AnnotPushBack(annotToAdd);
                    }

                    Current_View.Update();
                    _pdfdoc.RefreshFieldAppearances();

                    ((UIElement)Current_View).UpdateLayout();
                    cmd.noteid = Convert.ToInt64(data[1].ToString());
                    cmd.editNoteColor();

                }
                else
                {
                    // A selection gives positive begin and end pages, and each page from begin to
                    // end gets its own note record through addNote.
                    int begintextpage = Current_View.GetSelectionBeginPage();
                    int endtextpage = Current_View.GetSelectionEndPage();
                    if (begintextpage > 0 && endtextpage > 0)
                    {
                        for (int index = begintextpage; index <= endtextpage; index++)
                        {
                            string edattaet = addNote(index, note_color, "", colorPt1, cmd);
                        }
                    }
                    else
                    {
                        cmd.noteid = Convert.ToInt64(noteID);
                        cmd.editNoteColor();
                    }
                    if (sliderLine.IsLoaded)
                    {
                        clearNotesandBookmarks();

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            NoteMarking();
                        }));

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            bookmarkMarking();
                        }));
                    }

                }
                // The selection object is disposed once the annotation work is done, before the
                // final repaint.
                selection.Dispose();

                Current_View.Update();
                _pdfdoc.RefreshFieldAppearances();
                Current_View.ClearSelection();
                ToolManager.ClearSelectedTextHighlighting();

                ReadInitCommand cmd1 = new ReadInitCommand();
                cmd1.getPDFNotes();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Note version of EditHighlight. An underline is always rebuilt, as an underline when the
        /// colour code is "underline" and as a highlight otherwise; a highlight becomes an
        /// underline or is recoloured at once.
        /// </summary>
        public void EditNote(int pageNo,string[] data, ObservableCollection<AnnotListToAdd> annotlisttoadd, ObservableCollection<AnnotListToRemove> annotlisttoremove, PDFNoteCommand NCmd, ColorPt highlight_color)
        {
            Page pg = _pdfdoc.GetPage(pageNo);
            int annotCount = pg.GetNumAnnots();

            for (int i = 0; i < annotCount; ++i)
            {
                Annot annot = pg.GetAnnot(i);
                if (!annot.IsValid())
                {
                    continue;
                }
                try
                {
                    string[] neweditdata = annot.GetContents().Split('#');
                    if (data[0] == neweditdata[0] && data[1] == neweditdata[1])
                    {
                        Rect annotRect = annot.GetRect();
                        string annotData = annot.GetContents();
                        if (annot.GetType() == Annot.Type.e_Underline)
                        {
                            annotlisttoremove.Add(new AnnotListToRemove { annot = annot });
                            if(NCmd.color_code!= "underline")
                                annotlisttoadd.Add(new AnnotListToAdd { pageNo = pageNo, isUnderline = false, rect = annotRect, highlight_color = highlight_color, contents = annotData });
                            else
                                annotlisttoadd.Add(new AnnotListToAdd { pageNo = pageNo, isUnderline = true, rect = annotRect, highlight_color = highlight_color, contents = annotData });
                        }
                        else
                        {
                            if (NCmd.color_code == "underline")
                            {
                                annotlisttoremove.Add(new AnnotListToRemove { annot = annot });
                                annotlisttoadd.Add(new AnnotListToAdd { pageNo = pageNo, isUnderline = true, rect = annotRect, contents = annotData });
                            }
                            else
                                annot.SetColor(highlight_color);
                            annot.RefreshAppearance();
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Like Highlighting but for notes: stores the selection box as the note's range (new
        /// record) or as its Page2 range (existing tag) and adds one annotation per quad. An empty
        /// selection throws at the corner indexing, which textNote's catch turns into false.
        /// </summary>
        public string addNote(int PageNo, int color, string note_content, ColorPt highlight_color, PDFNoteCommand NCmd)
        {

            PdfHighlight hignLighter = new PdfHighlight();
            PDFViewWPF.Selection currentSelection = Current_View.GetSelection(PageNo);
            double[] quads = currentSelection.GetQuads();
            int textQuadCount = quads.Length / 8;
            int i = 0;

            // The same corner choice as Highlighting: first quad's x1 and y3, last quad's x2 and
            // y1.
            double x1 = quads[0];
            double x2 = quads[(quads.Length - 6)];
            double y1 = quads[5];
            double y2 = quads[(quads.Length - 7)];


            string tempdata = "";
            if (note_content == "")
            {
                NCmd.page_no = PageNo;
                NCmd.NextPage_no = PageNo;
                NCmd.x1 = x1;
                NCmd.x2 = x2;
                NCmd.y1 = y1;
                NCmd.y2 = y2;
                NCmd.action = PDFNoteEvent.AddNote.Value;
                NCmd.Highlight_text = currentSelection.GetAsUnicode();
                NCmd.execute();
                tempdata = "note#" + NCmd.getLastInsertedID();
            }
            else
            {
                tempdata = note_content;
              
                string[] tempdata1 = tempdata.Split('#');
                NCmd.noteid = Convert.ToInt64(tempdata1[1]);
                NCmd.NextPage_no = PageNo;
                NCmd.Page2_x1 = x1;
                NCmd.Page2_x2 = x2;
                NCmd.Page2_y1 = y1;
                NCmd.Page2_y2 = y2;
                NCmd.action = PDFNoteEvent.EditNoteRange.Value;
                NCmd.execute();
            }

            Page pg = null;
            PageIterator pgitr = null;
            for (int pos = 0; pos < textQuadCount; ++pos)
            {
                 i = pos * 8;
                 x1 = quads[i];
                 y1 = quads[i + 1];
                 x2 = quads[i + 2];
                 y2 = quads[i + 5];

               Rect quadRect = new Rect(x1, y1, x2, y2);
                pgitr = _pdfdoc.GetPageIterator(PageNo);
                pg = pgitr.Current();
                if (color == 6)
                    pg.AnnotPushBack(hignLighter.CreateUnderLineAnnot(_pdfdoc, quadRect, tempdata));
                    else
                     pg.AnnotPushBack(hignLighter.CreateHighlightAnnot(_pdfdoc, quadRect, highlight_color, tempdata));



            }
            
            currentSelection.Dispose();
            return tempdata;
        }

        public void SelectAll()
        {
            _ToolManager.CurrentTool.SelectAll();
        }

        public void DeselectAll()
        {
            _ToolManager.CurrentTool.DeselectAll();
        }

        /// <summary>
        /// Starts a search in the viewer; the result arrives later in
        /// Current_View_FindTextFinished.
        /// </summary>
        public void FindText(String str, bool match_case, bool match_whole_word, bool search_up, bool reg_exp)
        {
            // perform the appropriate search
            Current_View.FindText(str, match_case, match_whole_word, search_up, reg_exp);
        }

        /// <summary>
        /// Passes the result to the reader window, keeps the match for redrawing as blue boxes, and
        /// then clears the viewer's own selection so only the drawn boxes mark the match.
        /// </summary>
        private void Current_View_FindTextFinished(PDFViewWPF viewer, bool found, Selection selection)
        {
            Current_Main.FindTextFinishedHandler(viewer, found, selection);

            // highlight matches
            _currentSearchSelection = selection;
            HighlightSelection();
            viewer.ClearSelection();
            _ToolManager.ClearSelectedTextHighlighting();
        }

        /// <summary>
        /// Draws the current search match as translucent boxes on the viewer canvas and returns
        /// whether any quad was drawn. Old boxes are removed first, but the match is kept, so zoom
        /// and layout changes can redraw it.
        /// </summary>
        private bool HighlightSelection()
        {
            ClearSearchSelection(false);

            if (_currentSearchSelection == null)
            {
                return false;
            }

            double[] quads = _currentSearchSelection.GetQuads();
            int textQuadCount = quads.Length / 8;

            int page_num = _currentSearchSelection.GetPageNum();
            int i = 0;
            List<System.Windows.Rect> selectionBoxes = new List<System.Windows.Rect>();
            for (int pos = 0; pos < textQuadCount; ++pos)
            {
                i = pos * 8;
                double x1 = quads[i];
                double y1 = quads[i + 1];
                double x2 = quads[i + 2];
                double y2 = quads[i + 3];
                double x3 = quads[i + 4];
                double y3 = quads[i + 5];
                double x4 = quads[i + 6];
                double y4 = quads[i + 7];
                // All four corners are converted because a rotated page can give a quad that is
                // not axis-aligned on screen; the box then covers the converted corners.
                Current_View.ConvPagePtToScreenPt(ref x1, ref y1, page_num);
                Current_View.ConvPagePtToScreenPt(ref x2, ref y2, page_num);
                Current_View.ConvPagePtToScreenPt(ref x3, ref y3, page_num);
                Current_View.ConvPagePtToScreenPt(ref x4, ref y4, page_num);

                double minx = Math.Min(x1, Math.Min(x2, Math.Min(x3, x4)));
                double maxx = Math.Max(x1, Math.Max(x2, Math.Max(x3, x4)));
                double miny = Math.Min(y1, Math.Min(y2, Math.Min(y3, y4)));
                double maxy = Math.Max(y1, Math.Max(y2, Math.Max(y3, y4)));

                selectionBoxes.Add(new System.Windows.Rect(minx, miny, maxx - minx, maxy - miny));
            }

            Canvas canvas = Current_View.GetCanvas();
            foreach (System.Windows.Rect selectionBox in selectionBoxes)
            {
                Rectangle rect = new Rectangle
                {
                    Fill = new SolidColorBrush { Color = Colors.Blue },
                    Width = selectionBox.Width,
                    Height = selectionBox.Height
                };
                rect.Fill.Opacity = 0.3;

                // The canvas scrolls with the content, so scroll offsets are added to screen
                // positions: a box at screen x 100 with a horizontal scroll of 200 sits at canvas
                // x 300.
                Canvas.SetLeft(rect, selectionBox.Left + Current_View.GetHScrollPos());
                Canvas.SetTop(rect, selectionBox.Top + Current_View.GetVScrollPos());

                canvas.Children.Add(rect);
                _onScreenSelection.Add(rect);
            }

            return textQuadCount > 0;
        }

        /// <summary>
        /// Takes the drawn boxes off their canvas; passing true also forgets the match, so the next
        /// HighlightSelection draws nothing.
        /// </summary>
        public void ClearSearchSelection(bool deleteSelection = false)
        {
            foreach (Rectangle rect in _onScreenSelection)
            {
                Canvas canvasParent = rect.Parent as Canvas;
                if (canvasParent != null)
                {
                    canvasParent.Children.Remove(rect);
                }
            }
            if (deleteSelection)
            {
                _currentSearchSelection = null;
            }
        }

        public PDFViewWPF.PagePresentationMode getPresentationMode()
        {
            return Current_View.GetPagePresentationMode();
        }

        public int GetPageCount()
        {
            return Current_View.GetPageCount();
        }

        public object Selection_changed { get; set; }


        private void imgPopout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popOutEvent();
        }

        /// <summary>
        /// Attached to the vertical slider's Loaded event: finds the thumb in the slider template
        /// and wires the press, release and drag handlers for the vertical slider.
        /// </summary>
        private void chapter_horizontal_slider_Loaded(object sender, RoutedEventArgs e)
        {
            Slider slider = sender as Slider;
            Thumb myThumb = (slider.Template.FindName("PART_Track", slider) as Track)?.Thumb;
            if (myThumb != null)
            {
                myThumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(thumb_mouseleftbuttonDown);
                myThumb.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(thumb_mouseleftbuttonUp);
                myThumb.DragStarted += new DragStartedEventHandler(ver_thumb_DragStarted);
                myThumb.DragCompleted += new DragCompletedEventHandler(ver_thumb_DragCompleted);
            }
        }

        /// <summary>
        /// After a vertical thumb drag, goes to total pages minus the slider value, records the
        /// page left in the history and shows the back label. A value equal to the total gives page
        /// 0, which becomes page 1.
        /// </summary>
        private void ver_thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (thumbClicked)
            {
                thumbClicked = false;
                Thumb myThumb = sender as Thumb;
                Slider slider = myThumb.TemplatedParent as Slider;
                toolTipGridVertical.Visibility = Visibility.Collapsed;
                int currentPage = Convert.ToInt32(totalPage.Text) - Convert.ToInt32(slider.Value);
                // Nothing changes when the drag ends on the page already shown in txtPage.
                if (!(currentPage == Convert.ToInt32(txtPage.Text)))
                {
                    if (OfflineModel.Instance.History.Count > 0)
                    {
                        // The page left is pushed only when it differs from the top of the
                        // history, so repeated jumps from the same page add one entry.
                        if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == backPage))
                            OfflineModel.Instance.History.Add(backPage);
                    }
                    else
                        OfflineModel.Instance.History.Add(backPage);
                    BackToPage();

                    if (currentPage == 0)
                    {
                        currentPage = currentPage + 1;
                    }
                    try
                    {
                        Current_View.SetCurrentPage(currentPage);
                        hor_slider.Value = currentPage;
                        txtPage.Text = currentPage.ToString();
                    }
                    catch
                    {
                        hor_slider.Value = 1;
                        Current_View.SetCurrentPage(1);
                        ver_slider.Value = Convert.ToInt32(totalPage.Text) - 1;
                        txtPage.Text = "1";
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the page shown when the vertical drag starts and swaps the horizontal tooltip
        /// for the vertical one.
        /// </summary>
        private void ver_thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {
                backPage = Convert.ToInt32(txtPage.Text);
                if (!toolTipGridVertical.IsVisible)
                    toolTipGridVertical.Visibility = Visibility.Visible;
                toolTipGridHorizontal.Visibility = Visibility.Collapsed;
            }
            catch (Exception E)
            {
            }
        }

        /// <summary>
        /// Replaces both sliders with new ones styled from the toolbar resource dictionary and
        /// wired to this control's handlers, with thumbs placed at sliderValue. Line_Loaded queues
        /// it, so it runs after the grids have been measured.
        /// </summary>
        private void sliderMarking()
        {
            ResourceDictionary r = (ResourceDictionary)Application.LoadComponent(
                  new Uri( OfflineModel.Instance.AssemblyName + ";component/Style/EPubToolbarStyle.xaml", UriKind.RelativeOrAbsolute));

            isPageViewChanged = false;
            sliderCear();
            hor_slider = new Slider();
            hor_slider.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(hor_sliderPreviewMouseLeftUp);
            hor_slider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(sliderPreviewMouseLeftDown);           
            hor_slider.VerticalAlignment = VerticalAlignment.Center;
            hor_slider.Style = (Style)r["Horizontal_Slider"];
            DockPanel.SetDock(hor_slider, Dock.Right);
            hor_slider.Margin = new Thickness(53, 3, 57, 0);
            hor_slider.Loaded += hor_sliderLoaded;
            hor_slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(chapter_horizontal_slider_ValueChanged);
            hor_slider.MouseLeftButtonDown += new MouseButtonEventHandler(chapter_horizontal_slider_MouseLeftButtonDown);
            hor_slider.PreviewMouseDown += new MouseButtonEventHandler(SliderPreviewMouseDown);
            hor_slider.MouseLeave += new MouseEventHandler(chapter_horizontal_Vertical_slider_MouseLeave);
            hor_slider.MouseMove += new MouseEventHandler(HorizontalSliderMouseMove);
            // Horizontal range is 1 to the page count, so the slider value is the page number.
            hor_slider.Minimum = 1;
            hor_slider.Maximum = Current_View.GetPageCount();
            hor_slider.Value = sliderValue;
            hor_chapter_grid.Children.Add(hor_slider);
          
            ver_slider = new Slider();

            ver_slider.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(sliderPreviewMouseLeftDown);
            ver_slider.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(verticalSlider_PreviewMouseLeftButtonUp);
            ver_slider.HorizontalAlignment = HorizontalAlignment.Center;
            ver_slider.Style = (Style)r["Vertical_Slider"];
            DockPanel.SetDock(ver_slider, Dock.Bottom);
            ver_slider.Orientation = Orientation.Vertical;
            ver_slider.Margin = new Thickness(0, 45, 0, 45);

            ver_slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(chapter_vertical_slider_ValueChanged);
            ver_slider.PreviewMouseDown += new MouseButtonEventHandler(SliderPreviewMouseDown);
            ver_slider.MouseLeave += new MouseEventHandler(chapter_horizontal_Vertical_slider_MouseLeave);
            ver_slider.Loaded += new RoutedEventHandler(chapter_horizontal_slider_Loaded);
            ver_slider.MouseMove +=new MouseEventHandler(VerticalSliderMouseMove);
            // Vertical range is 0 to the page count and the value is PageCount - page, which puts
            // page 1 at the top.
            ver_slider.Maximum = Current_View.GetPageCount();
            ver_slider.Minimum = 0;
            ver_slider.Value = Current_View.GetPageCount() - sliderValue;          
            ver_chapter_grid.Children.Add(ver_slider);
       
            isPageViewChanged = true;

        }
        /// <summary>
        /// Finds the horizontal slider's thumb once its template exists and wires the press,
        /// release and horizontal drag handlers.
        /// </summary>
        private void hor_sliderLoaded(object sender, RoutedEventArgs e)
        {
            Slider slider = sender as Slider;
            Thumb myThumb = (slider.Template.FindName("PART_Track", slider) as Track)?.Thumb;
            if (myThumb != null)
            {
                myThumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(thumb_mouseleftbuttonDown);
                myThumb.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(thumb_mouseleftbuttonUp);
                myThumb.DragStarted += new DragStartedEventHandler(hor_thumb_DragStarted);
                myThumb.DragCompleted += new DragCompletedEventHandler(hor_thumb_DragCompleted);
            }
        }

        /// <summary>
        /// After a horizontal thumb drag, goes to the slider's page, records the page left in the
        /// history and moves the vertical slider to total pages minus that page.
        /// </summary>
        private void hor_thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (thumbClicked)
            {
                thumbClicked = false;
                Thumb myThumb = sender as Thumb;
                Slider slider = myThumb.TemplatedParent as Slider;
                toolTipGridHorizontal.Visibility = Visibility.Collapsed;
                if (!(slider.Value == Convert.ToInt32(txtPage.Text)))
                {
                    if (OfflineModel.Instance.History.Count > 0)
                    {
                        if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == backPage))
                            OfflineModel.Instance.History.Add(backPage);
                    }
                    else
                        OfflineModel.Instance.History.Add(backPage);
                    BackToPage();
                    int currentPage = (int)slider.Value;
                    if (currentPage == 0)
                    {
                        currentPage = currentPage + 1;
                    }
                    try
                    {
                        Current_View.SetCurrentPage(currentPage);
                        ver_slider.Value = Convert.ToInt32(totalPage.Text) - currentPage;
                        txtPage.Text = currentPage.ToString();
                    }
                    catch
                    {
                        slider.Value = 1;
                        Current_View.SetCurrentPage(1);
                        ver_slider.Value = Convert.ToInt32(totalPage.Text) - 1;
                        txtPage.Text = "1";
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the page shown at the start of a horizontal drag so it can be pushed onto the
        /// history.
        /// </summary>
        private void hor_thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            backPage = Convert.ToInt32(txtPage.Text);
            if (!toolTipGridHorizontal.IsVisible)
                toolTipGridHorizontal.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Releasing a thumb hides both page tooltips.
        /// </summary>
        private void thumb_mouseleftbuttonUp(object sender, MouseButtonEventArgs e)
        {
            toolTipGridHorizontal.Visibility = Visibility.Collapsed;
            toolTipGridVertical.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Marks the gesture as a thumb drag, so the track-click handlers skip it and the
        /// drag-completed handlers act on it.
        /// </summary>
        private void thumb_mouseleftbuttonDown(object sender, MouseButtonEventArgs e)
        {
            thumbClicked = true;
        }

        private void SliderPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void VerticalSliderMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }
        /// <summary>
        /// Handles a click on the vertical track, that is a release with no thumb press: maps the
        /// click height to a page, jumps there and records the page left.
        /// </summary>
        private void verticalSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!thumbClicked)
            {
                if (OfflineModel.Instance.History.Count > 0)
                {
                    if(!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count-1]==backPage))
                        OfflineModel.Instance.History.Add(backPage);
                }
                else
                    OfflineModel.Instance.History.Add(backPage);
                BackToPage();
                Slider chapter_verSlider = sender as Slider;
                Point p = e.GetPosition(ver_slider);
                // Converts the click's height to a value: with maximum 200 and a 400-high slider,
                // a click 100 from the top gives 200 - 0.5 * 100 = 150, which is page 200 - 150 =
                // 50.
                var size = ver_slider.Maximum / ver_slider.ActualHeight;

                chapter_verSlider.Value = (ver_slider.Maximum - (size) * p.Y);

                sliderValue = Current_View.GetPageCount() - (int)chapter_verSlider.Value;
                if (sliderValue == 0)
                {
                    sliderValue = sliderValue + 1;
                }
                try
                {
                    Current_View.SetCurrentPage(sliderValue);
                    hor_slider.Value = sliderValue;
                    txtPage.Text = sliderValue.ToString();
                }
                catch
                {
                    // On failure the thumb goes to the top and the view to page 1, but the
                    // horizontal slider takes sliderValue.
                    chapter_verSlider.Value = chapter_verSlider.Maximum;
                    Current_View.SetCurrentPage(1);
                    hor_slider.Value = sliderValue;
                    txtPage.Text = "1";
                }
              
                // The insight event is logged only for the branding checked here.
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    SliderInsightCall();
                }
            }
        }
        private void VerticalSliderMouseMove(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Shows the page and chapter under the vertical thumb while its value changes; value 0
        /// maps to page PageCount and a computed page of 0 shows as 1.
        /// </summary>
        private void chapter_vertical_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider chapter_verSlider = sender as Slider;
            int currentPage = Current_View.GetPageCount() - (int)chapter_verSlider.Value;
            if (currentPage == 0)
            {
                currentPage = currentPage + 1;
            }
            tooltipVer(currentPage);
        }

        /// <summary>
        /// Places the vertical tooltip in step with the page: for a 400-high line and 200 pages,
        /// page 50 sits 400 / 200 * 50 + 20 = 120 from the top.
        /// </summary>
        private void tooltipVer(int page_no)
        {
            if (!(toolTipGridHorizontal.Visibility == Visibility.Collapsed))
                toolTipGridHorizontal.Visibility = Visibility.Collapsed;
            Thickness margin;
            tooltip_ver_PageNo.Text = page_no.ToString();
            margin = new Thickness();
            margin.Right = toolTipGridVertical.Margin.Right;
            margin.Left = 0;
            margin.Top = ver_sliderLine.ActualHeight / Current_View.GetPageCount() * page_no + 20;
            margin.Bottom = 0;

            toolTipGridVertical.Margin = margin;

            string chapterName = ChapterSearch(Current_View.GetDoc().GetFirstBookmark(), page_no);
            int number = lstHeader.LastIndexOf(chapterName);
            tooltip_ver_ChapterName.Text = chapterName;
        }
       
        /// <summary>
        /// Remembers the page shown when either slider is pressed, before a track click moves it.
        /// </summary>
        private void sliderPreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            backPage = Current_View.CurrentPageNumber;
        }

        /// <summary>
        /// Handles a click on the horizontal track: maps the x position to a page, jumps there,
        /// records the page left and logs the slider insight for the checked branding.
        /// </summary>
        private void hor_sliderPreviewMouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            if (!thumbClicked)
            {
                if (OfflineModel.Instance.History.Count > 0)
                {
                    if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == backPage))
                        OfflineModel.Instance.History.Add(backPage);
                }
                else
                    OfflineModel.Instance.History.Add(backPage);
                BackToPage();
                Slider sliderDown = sender as Slider;
                Point p = e.GetPosition(sliderDown);
                // With maximum 200 and a 400-wide slider, a click at x 100 gives value 0.5 * 100 =
                // 50, which opens page 50.
                var size = sliderDown.Maximum / sliderDown.ActualWidth;

                sliderDown.Value = size * p.X;

                int currentPage = (int)sliderDown.Value;

                if (currentPage == 0)
                {
                    currentPage = currentPage + 1;
                }
                try
                {
                    Current_View.SetCurrentPage(currentPage);
                    ver_slider.Value = Convert.ToInt32(totalPage.Text) - currentPage;
                    txtPage.Text = currentPage.ToString();
                }
                catch
                {
                    sliderDown.Value = 1;
                    Current_View.SetCurrentPage(1);
                    ver_slider.Value = Convert.ToInt32(totalPage.Text) - 1;
                    txtPage.Text = "1";
                }
                
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    SliderInsightCall();
                }
            }
        }

        private void HorizontalSliderMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Shows the page and chapter under the horizontal thumb while its value changes; a value
        /// of 0 shows as page 1.
        /// </summary>
        private void chapter_horizontal_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider chapter_horSlider = sender as Slider;
            int currentPage = (int)chapter_horSlider.Value;
            if (currentPage == 0)
            {
                currentPage = currentPage + 1;
            }
            tooltip_Hor(currentPage);
        }

        private void chapter_horizontal_slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void chapter_horizontal_Vertical_slider_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Places the horizontal tooltip 40 left of the page's position along the line and clamps
        /// it. On an 800-wide line with 200 pages, page 100 gives 360; page 5 gives -20, which is
        /// below 40 and becomes 0, and anything beyond 720 becomes 720.
        /// </summary>
        private void tooltip_Hor(int page_no)
        {
            if (!(toolTipGridVertical.Visibility == Visibility.Collapsed))
                toolTipGridVertical.Visibility = Visibility.Collapsed;
            Thickness margin;
            tooltip_hor_PageNo.Text = page_no.ToString();
            System.Drawing.Point p = System.Windows.Forms.Control.MousePosition;
            margin = new Thickness();
            margin.Bottom = toolTipGridHorizontal.Margin.Bottom;
            margin.Top = 0;
            margin.Left = sliderLine.ActualWidth / Current_View.GetPageCount() * page_no - 40;
            margin.Right = 0;
            if (margin.Left > sliderLine.ActualWidth - 80)
            {
                margin.Left = sliderLine.ActualWidth - 80;
            }
            if (margin.Left < 40)
            {
                margin.Left = 0;
            }
            toolTipGridHorizontal.Margin = margin;
            pdftron.PDF.Bookmark bmark = Current_View.GetDoc().GetFirstBookmark();
            ArrayList headers = new ArrayList();
            headers.Clear();
            // The chapter name comes from the shared chapter lists; the bookmark and the local
            // headers list built here do not affect the result.
            string chapterName = ChapterSearch(Current_View.GetDoc().GetFirstBookmark(), page_no);
            int number = headers.LastIndexOf(chapterName);
            tooltip_hor_ChapterName.Text = chapterName;
        }
        /// <summary>
        /// Writes into leftpage how many pages remain before the next chapter starts. With chapters
        /// at 5, 20 and 40, page 12 gives 20 - 12 - 1 = 7, page 3 gives 5 - 3 - 1 = 1, and pages
        /// from 40 on reach the end and give 0.
        /// </summary>
        private void ReturnChapterRemainsPages()
        {
            int pageno = Current_View.CurrentPageNumber;
            if (lstPageNo.Count > 1)
            {
                if (!(pageno < (int)lstPageNo[0]))
                {
                    for (int index = 1; index < lstPageNo.Count; index++)
                    {
                        if ((int)lstPageNo[index - 1] <= pageno && (int)lstPageNo[index] > pageno)
                        {
                            // The condition is always true inside this loop, so the count is the
                            // next chapter start minus the page.
                            int currentpage = (index <= lstPageNo.Count - 1) ? (int)lstPageNo[index] - pageno : Current_View.GetPageCount() - pageno;
                            leftpage.Text = (currentpage - 1).ToString();

                            // Negative results are shown as 0.
                            if (Convert.ToInt32(leftpage.Text) < 0)
                            {
                                leftpage.Text = "0";
                            }
                            return;
                        }
                    }
                }
                else
                {
                    leftpage.Text = ((int)lstPageNo[0] - pageno - 1).ToString();
                    return;
                }
            }
            else
            {
                // With no more than one chapter start the remainder is the pages left in the whole
                // book: page 30 of 100 gives 70.
                leftpage.Text = (Current_View.GetPageCount() - pageno).ToString();
                return;
            }
            leftpage.Text = "0";
        }

        /// <summary>
        /// Walks the top-level bookmarks only (children are just logged) and appends each title to
        /// lstHeader and each destination page to lstPageNo. A page is added only when the action,
        /// destination and page are all present, and ChapterSearch pairs the two lists by index.
        /// </summary>
        private void chapterListing(pdftron.PDF.Bookmark item)
        {
            if (!item.IsValid())
            {

                btnprev.Visibility = Visibility.Hidden;
                btnnext.Visibility = Visibility.Hidden;
                ver_btnLast.Visibility = Visibility.Hidden;
                ver_btnFisrt.Visibility = Visibility.Hidden;
            }
            else
            {
                btnprev.Visibility = Visibility.Visible;
                btnnext.Visibility = Visibility.Visible;
                ver_btnLast.Visibility = Visibility.Visible;
                ver_btnFisrt.Visibility = Visibility.Visible;
            }
            // The loop reuses the parameter as its cursor and moves with GetNext, so sibling order
            // sets chapter order.
            for (; item.IsValid(); item = item.GetNext())
            {
                lstHeader.Add(item.GetTitle());
                if (item.GetAction().IsValid()) // Check the Action 
                {
                    if (item.GetAction().GetDest().IsValid()) // check the Destination
                    {
                        if (item.GetAction().GetDest().GetPage() != null) // Check the Page
                        {
                            lstPageNo.Add(item.GetAction().GetDest().GetPage().GetIndex());
                        }
                    }
                }
                if (item.HasChildren())
                    Console.WriteLine(" Children ::: " + item.GetFirstChild());
            }
        }

        /// <summary>
        /// Returns the title of the chapter that contains pageno, or an empty string before the
        /// first chapter. With starts 5, 20, 40 titled A, B, C, page 25 gives B, page 45 gives C
        /// and page 3 gives "".
        /// </summary>
        private string ChapterSearch(pdftron.PDF.Bookmark item, long pageno)
        {
            string result = string.Empty;
            // A chapter is the last start page not greater than pageno. Pages at or after the
            // final chapter start are given the last chapter's name after the loop.
            for (int index = 1; index < lstPageNo.Count; index++)
            {
                if ((int)lstPageNo[index - 1] <= pageno && (int)lstPageNo[index] > pageno)
                {
                    result = (string)lstHeader[index - 1];
                    break;
                }
            }
            if (result == string.Empty && lstPageNo.Count > 0 && (int)lstPageNo[lstPageNo.Count - 1] <= pageno)
                result = (string)lstHeader[lstPageNo.Count - 1];
            return result;
        }

        /// <summary>
        /// Sizes the horizontal track to its border and rebuilds everything on both sliders.
        /// Markers and sliders are queued through the dispatcher so they run after layout with
        /// measured sizes, in the order queued: chapters, bookmarks, notes, then the sliders.
        /// </summary>
        public void Line_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                totalPage.Text = Current_View.GetPageCount().ToString();
                // Scroll view leaves 80 pixels of the border for surrounding controls and other
                // view types leave 120; a non-positive width leaves the line as it is.
                if (OfflineModel.Instance.PDFViewType == ReaderViewType.SCROLL.Value)
                    horSliderWidth = horizontalBorder.ActualWidth - 80;
                else
                    horSliderWidth = horizontalBorder.ActualWidth - 120;
                try
                {
                    if (horSliderWidth > 0)
                    {
                        sliderLine.Width = horSliderWidth;
                    }
                }
                catch (Exception le)
                {
                    Console.WriteLine("Message :-46-: " + le.ToString());
                }
                    // Clearing runs at once so the queued marker calls never draw on top of old
                    // markers or sliders.
                    clearNotifications();
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        chapterMarking();
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        bookmarkMarking();
                    }));

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        NoteMarking();
                    }));
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        sliderMarking();
                    }));

            }
            catch (Exception se)
            {
            }
        }

        /// <summary>
        /// Jumps to a typed page, shows a back label for the page left and pushes that page onto
        /// the history unless it is already on top; the target then becomes the new backPage.
        /// </summary>
        private void navigatePage(int page_no)
        {
            backtoPageLabel.Visibility = Visibility.Visible;
            if (OfflineModel.Instance.History.Count > 0)
            {
                if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == backPage))
                    OfflineModel.Instance.History.Add(backPage);
            }
            else
                OfflineModel.Instance.History.Add(backPage);
            backtopage.Text = backPage.ToString();
            backtoPageLabel.Tag = backPage.ToString();
            Current_View.SetCurrentPage(page_no);
            hor_slider.Value = page_no;
            ver_slider.Value = Current_View.GetPageCount() - page_no;
            backPage = page_no;
        }

        /// <summary>
        /// Enter in the page box jumps to the page. A range such as "12-15" uses its first number,
        /// a number beyond the total shows a toast and restores the current page, and unparsable
        /// text shows an invalid-number toast. Enter also logs a go-to-page insight for the checked
        /// branding.
        /// </summary>
        private void txtPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    int page_no;
                    if (txtPage.Text.Contains("-"))
                    {
                        // Only the part before the first '-' is used, and the box is rewritten to
                        // that number.
                        page_no = Convert.ToInt32((txtPage.Text.Trim().Split('-')).First());
                        txtPage.Text = page_no.ToString();
                        navigatePage(page_no);
                    }
                    else
                    {
                        if (Convert.ToInt32(txtPage.Text) > Convert.ToInt32(totalPage.Text))
                        {
                            txtPage.Text = Current_View.GetCurrentPage().ToString();
                            Utils.Toast.Show(Properties.Resources.Page_number_does_not_exist);
                        }
                        else
                        {
                            page_no = Convert.ToInt32(txtPage.Text);

                            navigatePage(page_no);
                        }
                    }
                }
                catch (Exception e1)
                {
                    txtPage.Text = Current_View.GetCurrentPage().ToString();
                    Utils.Toast.Show(Properties.Resources.Please_enter_a_valid_number);
                }
                Console.WriteLine(":: GOTOPAGECLICK");

                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    ScholarInsightModel DataModel = new ScholarInsightModel();
                    DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                    DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
                    DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
                    DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                    DataModel.Event_type = ScholarInsightType.GOTOPAGECLICK.Value;
                    DataModel.EventTime = Utils.DateConversion.Instance.Millis;
                    BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.
                                                     FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() &&
                                                                         x.site_id == ReaderViewModel.Instance.Book.site_id);
                    // ISBN starts empty, so the ISBN13 of the matching shelf book is always used;
                    // that book must exist in BookArrColl.
                    var ISBN = "";
                    if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                        ISBN = bsBook.ISBN13.ToString();
                    DataModel.Isbn = ISBN;
                    DataModel.TenantId = OfflineModel.Instance.TenantId;
                    DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                    DataModel.PublishDate = bsBook.published_date_str;
                    DataModel.InstitutionId = bsBook.institution_id;
                    DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                    DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
                    DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
                    // The logged page number is parsed from the box again, taking the part before
                    // any '-'.
                    DataModel.PageNumber = (Convert.ToInt32((txtPage.Text.Trim()).Split('-').First())).ToString();
                    DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                    DataModel.SearchKeyword = "";
                    DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                    DataModel.SessionID = OfflineModel.Instance.SessionId;
                    DataModel.ChapterCount = "0";

                    ScholarInsightCommand cmd = new ScholarInsightCommand();
                    cmd.DataModel = DataModel;
                    cmd.SetOfflineInsight(DataModel);
                }
            }
        }

        /// <summary>
        /// Returns to the page stored in the back label's Tag, removes the top history entry and
        /// updates the label from the entry now on top.
        /// </summary>
        private void backtoPageLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
            txtPage.Text = backtoPageLabel.Tag.ToString();
            Current_View.SetCurrentPage(Convert.ToInt32(txtPage.Text));
            hor_slider.Value = Convert.ToInt32(txtPage.Text);
            ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(txtPage.Text);
            if (OfflineModel.Instance.History.Count > 0)
                OfflineModel.Instance.History.RemoveAt(OfflineModel.Instance.History.Count - 1);
            BackToPage();
        }

        /// <summary>
        /// Jumps to the next chapter start after the current page. With starts 5, 20, 40: page 3
        /// goes to 5, page 12 to 20, page 25 to 40, and pages from 40 on stay at the last start,
        /// 40. With no starts the view goes to the horizontal slider's current value.
        /// </summary>
        private void btnnext_Click(object sender, RoutedEventArgs e)
        {
            Current_Main.hideScreeens();
            int cp = Current_View.GetCurrentPage();

            for (int i = 0; i < lstPageNo.Count; i++)
            {
                // Every entry except the last is compared with the page; the last entry is used
                // only when the loop reaches it without breaking out.
                if (i != lstPageNo.Count - 1)
                {
                    if (cp < Convert.ToInt32(lstPageNo[i].ToString()))
                    {
                        if (OfflineModel.Instance.History.Count > 0)
                        {
                            if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == Current_View.GetCurrentPage()))
                                OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        }
                        else
                            OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        BackToPage();
                        hor_slider.Value = Convert.ToInt32(lstPageNo[(i)]);
                        ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(lstPageNo[(i)]);
                        break;
                    }
                    else if (cp >= Convert.ToInt32(lstPageNo[i].ToString()) && (cp < Convert.ToInt32(lstPageNo[i + 1].ToString())))
                    {
                        if (OfflineModel.Instance.History.Count > 0)
                        {
                            if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == Current_View.GetCurrentPage()))
                                OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        }
                        else
                            OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        BackToPage();
                        hor_slider.Value = Convert.ToInt32(lstPageNo[(i + 1)]);
                        ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(lstPageNo[(i + 1)]);
                        break;
                    }
                }
                else
                {
                    hor_slider.Value = Convert.ToInt32(lstPageNo[(i)]);
                    ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(lstPageNo[(i)]);
                }
            }
            // The slider value set above is the jump target, so the viewer follows the slider
            // instead of the slider following the viewer.
            sliderValue = Convert.ToInt32(hor_slider.Value);
            Current_View.SetCurrentPage(sliderValue);
        }

        /// <summary>
        /// Shows the back label with the top history page, or hides and clears it when the history
        /// is empty; every history push or pop is followed by a call here.
        /// </summary>
        public void BackToPage()
        {
            if (OfflineModel.Instance.History.Count > 0)
            {
                int lastvisitedpagenumber = OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1];
                backtoPageLabel.Visibility = Visibility.Visible;
                backtopage.Text = lastvisitedpagenumber.ToString();
                backtoPageLabel.Tag = lastvisitedpagenumber.ToString();
            }
            else
            {
                backtoPageLabel.Visibility = Visibility.Collapsed;
                backtopage.Text = "";
                backtoPageLabel.Tag = "";
            }
        }

        /// <summary>
        /// Jumps to the start of the current chapter, or of the previous one when the page is a
        /// chapter start. With starts 5, 20, 40: page 12 goes to 5, page 20 to 5, page 30 to 20 and
        /// page 45 to 40; pages up to 5 go to page 1. lstPageNo must hold at least one entry.
        /// </summary>
        private void btnprev_Click(object sender, RoutedEventArgs e)
        {
            Current_Main.hideScreeens();
            int cp = Current_View.GetCurrentPage();
            if (cp <= Convert.ToInt32(lstPageNo[0].ToString()))
            {
                hor_slider.Value = 1;
                ver_slider.Value = Current_View.GetPageCount();
            }
            else
            {
                for (int i = 0; i < lstPageNo.Count; i++)
                {
                    if (i != lstPageNo.Count - 1)
                    {
                        // Chapter i is the target when the page is after its start and no later
                        // than the next start, which is why a page exactly on a start goes back
                        // one chapter.
                        if (cp > Convert.ToInt32(lstPageNo[i].ToString()) && (cp <= Convert.ToInt32(lstPageNo[i + 1].ToString())))
                        {
                            if (OfflineModel.Instance.History.Count > 0)
                            {
                                if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == Current_View.GetCurrentPage()))
                                    OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                            }
                            else
                                OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                            BackToPage();
                            hor_slider.Value = Convert.ToInt32(lstPageNo[(i)]);
                            ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(lstPageNo[(i)]);
                            break;
                        }
                    }
                    else
                    {
                        if (OfflineModel.Instance.History.Count > 0)
                        {
                            if (!(OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] == Current_View.GetCurrentPage()))
                                OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        }
                        else
                            OfflineModel.Instance.History.Add(Current_View.GetCurrentPage());
                        BackToPage();
                        hor_slider.Value = Convert.ToInt32(lstPageNo[(i)]);
                        ver_slider.Value = Current_View.GetPageCount() - Convert.ToInt32(lstPageNo[(i)]);
                        break;
                    }
                }
            }
            sliderValue = Convert.ToInt32(hor_slider.Value);
            Current_View.SetCurrentPage(sliderValue);
        }

        /// <summary>
        /// The vertical bar's last button uses the same next-chapter jump as btnnext.
        /// </summary>
        private void ver_btnLast_Click(object sender, RoutedEventArgs e)
        {
            Current_Main.hideScreeens();
            btnnext_Click(null, null);
        }

        /// <summary>
        /// The vertical bar's first button uses the same previous-chapter jump as btnprev.
        /// </summary>
        private void ver_btnFisrt_Click(object sender, RoutedEventArgs e)
        {
            Current_Main.hideScreeens();
            btnprev_Click(null, null);
        }

        /// <summary>
        /// Rejects any typed text that contains characters other than digits and '-'; pasted text
        /// is not checked here.
        /// </summary>
        private void txtPage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9-]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void txtPage_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void ver_chapter_grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void PDFGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            toolTipGridHorizontal.Visibility = Visibility.Collapsed;
            toolTipGridVertical.Visibility = Visibility.Collapsed;
            Current_Main.hideScreeens();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }

        private void txtPage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Current_Main.hideScreeens();
        }
        /// <summary>
        /// Escape leaves full screen, but only while the normal-screen button is visible.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (Current_Main.btnNormalcreen.IsVisible)
                    Current_Main.btnNormalScreen_Click(null, null);
            }
        }

        /// <summary>
        /// Stores the first measured layout size as the baseline for PDFLayout_SizeChanged.
        /// </summary>
        private void PDFLayoutLoaded(object sender, RoutedEventArgs e)
        {
            view_width = pdfLayout.ActualWidth;
            view_height = pdfLayout.ActualHeight;
        }

        /// <summary>
        /// Rebuilds the sliders and markers only when the measured size really changes to a
        /// non-zero value, and not while the user is going back to the shelf.
        /// </summary>
        private void PDFLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (pdfLayout.IsLoaded)
            {
                if (pdfLayout.ActualWidth > 0 && pdfLayout.ActualHeight > 0)
                {
                    if ((view_width != pdfLayout.ActualWidth) || !(view_height == pdfLayout.ActualHeight))
                    {
                        view_width = pdfLayout.ActualWidth;
                        view_height = pdfLayout.ActualHeight;
                        if (sliderLine.IsLoaded && !OfflineModel.Instance.backtoshelfClicked)
                            Line_Loaded(null, null);
                    }
                }
            }
        }

        private void verticalSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Returns the selected text on one page as Unicode; this is separate from clipboard
        /// copying, which the control blocks.
        /// </summary>
        public string getCopyText(int PageNo)
        {
            return Current_View.GetSelection(PageNo).GetAsUnicode();
        }

        /// <summary>
        /// Logs a last-read-location event for the open book through the offline insight store. The
        /// page number is "0", and the shelf book and the first account must exist.
        /// </summary>
        void LastreadInsightCall()
        {
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = ScholarInsightType.LASTREADLOCATION.Value;
            DataModel.EventTime = Utils.DateConversion.Instance.Millis;
            BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.
                                                         FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() &&
                                                                             x.site_id == ReaderViewModel.Instance.Book.site_id);
            var ISBN = "";
            if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                ISBN = bsBook.ISBN13.ToString();
            DataModel.Isbn = ISBN;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = bsBook.published_date_str;
            DataModel.InstitutionId = bsBook.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";

            ScholarInsightCommand cmd = new ScholarInsightCommand();
            cmd.DataModel = DataModel;
            cmd.SetOfflineInsight(DataModel);
        }

        /// <summary>
        /// Same as LastreadInsightCall but logs a last-page-click event.
        /// </summary>
        void LastPageclickInsightCall()
        {
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = ScholarInsightType.LASTPAGECLICK.Value;
            DataModel.EventTime = Utils.DateConversion.Instance.Millis;
            BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.
                                                         FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() &&
                                                                             x.site_id == ReaderViewModel.Instance.Book.site_id);
            var ISBN = "";
            if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                ISBN = bsBook.ISBN13.ToString();
            DataModel.Isbn = ISBN;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = bsBook.published_date_str;
            DataModel.InstitutionId = bsBook.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";

            ScholarInsightCommand cmd = new ScholarInsightCommand();
            cmd.DataModel = DataModel;
            cmd.SetOfflineInsight(DataModel);
        }

        /// <summary>
        /// Same fields as the other insight calls but logs a slider value change; the page number
        /// is always "0" and not the page chosen on the slider.
        /// </summary>
        void SliderInsightCall()
        {
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = ScholarInsightType.SLIDERVALUECHANGE.Value;
            DataModel.EventTime = Utils.DateConversion.Instance.Millis;
            BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.
                                                         FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() &&
                                                                             x.site_id == ReaderViewModel.Instance.Book.site_id);
            var ISBN = "";
            if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                ISBN = bsBook.ISBN13.ToString();
            DataModel.Isbn = ISBN;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = bsBook.published_date_str;
            DataModel.InstitutionId = bsBook.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";

            ScholarInsightCommand cmd = new ScholarInsightCommand();
            cmd.DataModel = DataModel;
            cmd.SetOfflineInsight(DataModel);
        }
    }
}

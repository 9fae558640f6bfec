/*
 * Hosts a PDF reader page built on PDFNet. The constructor starts the library and registers a
 * security handler. It then builds the path of the downloaded book under the user's Documents
 * folder, decrypting a copy when the book's rule asks for it, and wires a PDFViewControl that the
 * rest of the class reaches by casting PDFGrid.Children[0]. That viewer must therefore stay at
 * index 0, and RemoveNoteIcons removes every child after it. Feature flags in OfflineModel decide
 * which popup actions and the bookmark grid show, while ViewLoaded reads print permission and
 * sends insight events. The side panel reports deleted bookmarks and notes back, and the view then
 * redraws the markers on the viewer's slider line.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Managers;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Pdf;
using pdftron;
using pdftron.PDF;
using pdftron.PDF.Tools;
using pdftron.PDF.Annots;
using pdftron.SDF;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : UserControl
    {
        /// <summary>
        /// Wraps the routed FullScreenEvent so handlers attach through the element tree;
        /// btnNormalScreen_Click raises it with false to leave full screen.
        /// </summary>
        public event RoutedEventHandler FullScreen
        {
            add { AddHandler(FullScreenEvent, value); }
            remove { RemoveHandler(FullScreenEvent, value); }
        }
        bool dragged = false;
        TimeSpan clicktime;
        Button clickedNoteButton;
        private PDFViewWPF.Selection _currentSearchSelection;
        /// <summary>
        /// Set by onMousemove when the pointer is over a non-link annotation on a page that already
        /// holds a text selection.
        /// </summary>
        bool overlapped = false;
        /// <summary>
        /// Set to true by popOut once the side view has been moved out of the viewer into this
        /// control's own sidebar.
        /// </summary>
        bool popoutClicked = false;
        bool ToNote = false;
        bool ToHighlight = false;
        double x, y;
        public bool clickfromLink = false;
        public PDFSideView sideView;
        bool isSideBarVisible = false;
        bool bookmarked = false;
        bool note_clicked = false;
        bool copy_clicked = false;
        /// <summary>
        /// Set to true by single_MouseLeftButtonDown when single page layout is chosen.
        /// </summary>
        bool isSinglePage = false;
        bool coverEnable = false;
        /// <summary>
        /// Picks the layout in single_MouseLeftButtonDown: true gives one page at a time, false one
        /// continuous column.
        /// </summary>
        bool swipeEnable = false;
        ObservableCollection<PdfSettings> settingsItems = new ObservableCollection<PdfSettings>();
        int note_color = 6;
        private FindTextDialog _findTextDialog;
        private Annot annot;
        System.Windows.Point ViewPoint;
        bool _sliderShouldForwardValue = true;
        List<System.Windows.Shapes.Rectangle> _onScreenSelection = new List<System.Windows.Shapes.Rectangle>();
        float remainPercentage;
        int percentageToPages;
        bool annotEdit = false;
        string annotType = "";
        string annotid = "";
        /// <summary>
        /// Holds the path of the decrypted temporary copy; it stays empty when the book file is
        /// opened directly.
        /// </summary>
        private string cpPdfPath = "";
        /// <summary>
        /// Copied from OfflineModel once, when the view is built.
        /// </summary>
        private string[] stopWords = OfflineModel.Instance.stopWords;

        public PdfView()
        {
            // A PDFNetException from starting the library is only written to the console, and
            // construction goes on.
            try
            {
                PDFNet.Initialize("YOUR_PDFNET_LICENSE_KEY");
                PDFNet.SetViewerCache(104857600, false);
            }
            catch (pdftron.Common.PDFNetException ex)
            {
                Console.WriteLine("MCG::-----" + ex);
            }
            dragged = false;
            // Clears the History kept in OfflineModel each time a view is built, so it does not
            // carry entries from a previously opened book.
            OfflineModel.Instance.History.Clear();
            // The handler gets this view before the descriptor is registered under "Standard", so
            // documents using the standard security filter are opened through
            // PDFViewWPFSecurityHandler.Create.
            PDFViewWPFSecurityHandler.MainWindow = this;
            SecurityDescriptor securityDescriptor = new SecurityDescriptor("Standard Security", new CreateDelegate(PDFViewWPFSecurityHandler.Create));
            SecurityManagerSingleton.Instance().RegisterSecurityHandler("Standard", securityDescriptor);
            // Named elements such as slider_zoom and txtbox_pagenum exist only after
            // InitializeComponent, so the event wiring must come after it.
            InitializeComponent();
            this.Loaded += ViewLoaded;
            slider_zoom.ValueChanged += slider_zoom_ValueChanged;
            txtbox_zoom.KeyDown += txtbox_zoom_KeyDown;
            txtbox_pagenum.KeyDown += txtbox_pagenum_KeyDown;

            // The viewer is given this view as its owner, and its pop-out, layout, scroll and page
            // events, along with its mouse events, are routed to handlers in this class.
            PDFViewControl pdfView = new PDFViewControl(this);
            pdfView.popOutEvent += new PDFViewControl.popOut(popOut);
            pdfView.LayoutChangedEvent += new PDFViewControl.LayoutChanged(LayoutChanged);
            pdfView.scrollViewChangedEvent += new PDFViewControl.scrollViewChanged(PDFScroll_changed);
            pdfView.pageChangedEvent += new PDFViewControl.pageChanged(pageChanged);
            pdfView.SizeChanged += size_changed;
            pdfView.MouseLeftButtonUp += ViewMouseLeftbuttonUp;
            pdfView.MouseLeftButtonDown += ViewMouseLeftbuttonDown;
            pdfView.PreviewMouseMove += onMousemove;
            // The path has the form
            // Documents\<ApplicationFolder>\<site_id>\<user_id>\<dams_id>\pdf-<dams_id>.pdf, so
            // site 12, user 34 and book 56 end in \12\34\56\pdf-56.pdf.
            string documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = documentsFolder + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\" + Path.DirectorySeparatorChar;
            string filePath = path + ReaderViewModel.Instance.Book.site_id + @"\" + ReaderViewModel.Instance.Book.user_id + @"\" + ReaderViewModel.Instance.Book.dams_id + @"\" + "pdf-" + ReaderViewModel.Instance.Book.dams_id + ".pdf";
            // Decryption runs only when applyrule is not "0" and the app is not in Scholar mode;
            // filePath then points at the decrypted copy, which is also kept in cpPdfPath.
            if (ReaderViewModel.Instance.Book.applyrule != "0" && !OfflineModel.Instance.Scholar)
            {
                filePath = decryptCPPdfContent(filePath);
                cpPdfPath = filePath;
            }

            // LoadViewer runs only when OpenPDF returns true; if PDFGrid.Children[0] then can't be
            // read, the catch in ViewLoaded returns the user to the shelf.
            if (pdfView.OpenPDF(filePath))
            {
                LoadViewer(pdfView, filePath);
            }

            // Paints the highlight popup with a packed image, scaled with UniformToFill so it
            // covers the grid while keeping its aspect ratio.
            ImageBrush myBrush = new ImageBrush();
            System.Windows.Controls.Image earthImage = new System.Windows.Controls.Image();
            earthImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightBg.png"));
            myBrush.ImageSource = earthImage.Source;
            myBrush.Stretch = Stretch.UniformToFill;
            gridhighlight.Background = myBrush;

            // The side panel is built from the viewer's Current_View and placed in sidebarGrid;
            // its delete events come back to bookmarkDeleted and noteDeleted.
            sideView = new PDFSideView();
            sideView.bookmarkDeletedEvent += new PDFSideView.bookmarkDeleted(bookmarkDeleted);
            sideView.noteDeletedEvent += new PDFSideView.noteDeleted(noteDeleted);
            sideView.createTabs(pdfView.Current_View);
            sidebarGrid.Children.Add(sideView);
            // Marks sorting by relevancy as the active choice, with the chapter list collapsed and
            // the relevancy list shown.
            ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            OfflineModel.Instance.chapterVisibilty = Visibility.Collapsed;
            OfflineModel.Instance.relevencyVisibilty = Visibility.Visible;
            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                note.Visibility = Visibility.Visible;
            }
            else
            {
                note.Visibility = Visibility.Collapsed;
            }

            if (OfflineModel.Instance.highlightFeautureEnabled)
            {
                Txthighlight.Visibility = Visibility.Visible;
            }
            else
            {
                Txthighlight.Visibility = Visibility.Collapsed;
            }
            if (OfflineModel.Instance.copyFeautureEnabled)
            {
                TxtCopy.Visibility = Visibility.Visible;
            }
            else
            {
                TxtCopy.Visibility = Visibility.Collapsed;
            }
            // A separator shows only when the buttons on both sides of it are enabled: HLine needs
            // note and highlight, and CLine needs copy and highlight. With note on and highlight
            // off, HLine is collapsed.
            if (OfflineModel.Instance.noteFeautureEnabled && OfflineModel.Instance.highlightFeautureEnabled)
            {
                HLine.Visibility = Visibility.Visible;
            }
            else
            {
                HLine.Visibility = Visibility.Collapsed;
            }
            if (OfflineModel.Instance.copyFeautureEnabled && OfflineModel.Instance.highlightFeautureEnabled)
            {
                CLine.Visibility = Visibility.Visible;
            }
            else
            {
                CLine.Visibility = Visibility.Collapsed;
            }

            if (OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                bookmarkGrid.Visibility = Visibility.Visible;
            }
            else
            {
                bookmarkGrid.Visibility = Visibility.Collapsed;
            }
            // The citation button is hidden only for the publisher named by the zalleNor_Reader
            // resource.
            if(OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
            {
                btnCitation.Visibility= Visibility.Collapsed;
            }

        }

        private string decryptCPPdfContent(string pdfPath)
        {
            if (pdfPath.Contains("file://"))
            {
                pdfPath = pdfPath.Remove(0, 7);
            }
            string directoryPath = Path.GetDirectoryName(pdfPath);
            // The copy is named "tp" plus the original extension in the same folder, so C:\b\x.pdf
            // is decrypted to C:\b\tp.pdf.
            string tempPdfPath = directoryPath + @"\tp" + Path.GetExtension(pdfPath);
            SymetricDEncrypt.DecryptFile(pdfPath, tempPdfPath);
            return tempPdfPath;
        }

        public pdftron.PDF.Annots.Markup CurrentMarkup
        {
            get;
            set;
        }
        public Visibility HighlightpopupVisiblity
        {
            get
            {
                return gridhighlight.Visibility;
            }
            set
            {
                // While the note popup is open, this setter forces the highlight popup to Hidden
                // whatever value is passed, so the two can't be shown together through it.
                if (gridNote.Visibility == Visibility.Visible)
                {

                    gridhighlight.Visibility = Visibility.Hidden;
                }

                else
                    gridhighlight.Visibility = value;
            }
        }

        public FindTextDialog FindTextDialog
        {
            get { return _findTextDialog; }
            set { _findTextDialog = value; }
        }
        private void ViewLoaded(object sender, RoutedEventArgs e)
        {
            // Appends a marker line to the log file on each load.
            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "ViewLoaded" });
            try
            {
                // Any failure here is logged, shows a toast and returns to the shelf; execution
                // then goes on to the print and insight steps below.
                PDFViewControl pdfView = (PDFViewControl)PDFGrid.Children[0];
                pdfView.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                Focus();
            }
            catch (Exception ex)
            {
                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "ViewLoaded Catch Error" + ex.ToString() });
                Toast.Show(Properties.Resources.Book_Error);
                btnPdfShelf_Click(null, null);
            }
            // Printing is enabled if either printEnabled or print_enabled is true, and a DBNull
            // column counts as false. For example, printEnabled DBNull with print_enabled true
            // enables it; a null table or zero rows leave the button disabled at 0.2 opacity.
            bool printEnabled = false;
            DataTable dt = DBQueryManager.Instance.pdfPrintEnabled(ReaderViewModel.Instance.Book.user_id, ReaderViewModel.Instance.Book.dams_id);
            Console.WriteLine((dt != null ? dt.Rows.Count : 0) + "");
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    bool printenabled = false;
                    bool print_enabled = false;
                    Console.WriteLine(dt.Rows[0]["printEnabled"] + " // " + dt.Rows[0]["print_enabled"]);
                    if (dt.Rows[0]["print_enabled"] != DBNull.Value)
                        print_enabled = Convert.ToBoolean(dt.Rows[0]["print_enabled"]);
                    if (dt.Rows[0]["printEnabled"] != DBNull.Value)
                        printenabled = Convert.ToBoolean(dt.Rows[0]["printEnabled"]);
                    Console.WriteLine(printenabled + " || " + print_enabled);
                    if (printenabled || print_enabled)
                    {
                        printEnabled = true;
                    }
                }
            }
            if (printEnabled)
            {
                btnPrint.IsEnabled = true;
                btnPrint.Opacity = 1;
            }
            else
            {
                btnPrint.IsEnabled = false;
                btnPrint.Opacity = 0.2;
            }


            // Sends a book-read insight for this publisher, using the first account's username as
            // the user id.
            if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
            {
                string user_id = "";
                user_id = BookShelfViewModel.Instance.Accounts[0].username.ToString();
                ZallenorInsightModel zallenorInsightModel = new ZallenorInsightModel();
                zallenorInsightModel.damsId = ReaderViewModel.Instance.Book.dams_id;
                zallenorInsightModel.userId = user_id;
                zallenorInsightModel.siteId = ReaderViewModel.Instance.Book.site_id;
                zallenorInsightModel.fileFormat = ReaderViewModel.Instance.Book.fileformat;
                zallenorInsightModel.event_type = ZallenorInsightsType.BOOKREAD.Value;
                zallenorInsightModel.eventTime = DateConversion.Instance.Millis;
                // Finds the shelf entry by dams_id and site_id to fill the ISBN, file size and
                // insight ids.
                BSBookModel bSBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                string isbn = bSBook.ISBN10.ToString();
                // ISBN10 is used unless it is "0" or empty, in which case ISBN13 is sent; an
                // ISBN10 of 0 therefore sends the ISBN13.
                if (isbn == "0" || String.IsNullOrEmpty(isbn))
                    isbn = bSBook.ISBN13.ToString();
                zallenorInsightModel.isbn = isbn;
                zallenorInsightModel.fileSize = bSBook.filesize;
                zallenorInsightModel.tenantId = bSBook.insightTenantId;
                zallenorInsightModel.insight_SiteId = bSBook.insightsSiteId;
                ZallenorInsightCommand zallenorInsightCmd = new ZallenorInsightCommand();
                zallenorInsightCmd.DataModel = zallenorInsightModel;
                zallenorInsightCmd.CompleteEvent += zallenorInsightCmd_CompleteEvent;
                zallenorInsightCmd.ErrorEvent += zallenorInsightCmd_ErrorEvent;
                zallenorInsightCmd.setOfflineInsight(zallenorInsightModel);

            }

            // In Scholar mode a book-open event is sent with the ITEMREQUEST metric, the book id
            // of the loaded book and the page from gotoPage. The chapter and section titles both
            // take the book title, and a FIRSTPAGECLICK event follows through CCRInsightCall.
            if (OfflineModel.Instance.Scholar)
            {
                string user_id = "";
                user_id = BookShelfViewModel.Instance.Accounts[0].username.ToString();
                ScholarInsightModel zallenorInsightModel = new ScholarInsightModel();
                zallenorInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                zallenorInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
                zallenorInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
                zallenorInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                zallenorInsightModel.Event_type = ScholarInsightType.BOOKOPEN.Value;
                zallenorInsightModel.EventTime = DateConversion.Instance.Millis;
                BSBookModel bSBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                string isbn = bSBook.ISBN10.ToString();
                if (isbn == "0" || String.IsNullOrEmpty(isbn))
                    isbn = bSBook.ISBN13.ToString();
                zallenorInsightModel.Isbn = isbn;
                zallenorInsightModel.TenantId = OfflineModel.Instance.TenantId;
                zallenorInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                zallenorInsightModel.PublishDate = bSBook.published_date_str;
                zallenorInsightModel.InstitutionId = bSBook.institution_id;
                zallenorInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                zallenorInsightModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
                zallenorInsightModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
                zallenorInsightModel.PageNumber = Model.OfflineModel.Instance.gotoPage.ToString();
                zallenorInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                zallenorInsightModel.SearchKeyword = "";
                zallenorInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                zallenorInsightModel.SessionID = OfflineModel.Instance.SessionId;
                zallenorInsightModel.ChapterCount = "0";


                // Both insight commands share the same completion and error handlers.
                ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
                scholarInsightCmd.DataModel = zallenorInsightModel;
                scholarInsightCmd.CompleteEvent += zallenorInsightCmd_CompleteEvent;
                scholarInsightCmd.ErrorEvent += zallenorInsightCmd_ErrorEvent;
                scholarInsightCmd.SetOfflineInsight(zallenorInsightModel);

                CCRInsightCall(ScholarInsightType.FIRSTPAGECLICK);

            }

        }
        private void onMousemove(Object sender, MouseEventArgs e)
        {
            try
            {

                PDFViewControl pdfView = (PDFViewControl)PDFGrid.Children[0];

                if (pdfView.Current_View == null) return;
                if (pdfView.Current_View.CurrentDocument == null) return;
                System.Windows.Point p = e.GetPosition(pdfView);
                // Current_View is hit-tested in its own coordinates, so the width of a visible
                // side view is taken off the x position before asking for an annotation or page.
                double sideView_width = 0;
                if (sideView.IsVisible)
                    sideView_width = sideView.ActualWidth;
                Obj markup = pdfView.Current_View.GetAnnotationAt(p.X - sideView_width, p.Y);
                int page_num = pdfView.Current_View.GetPageNumberFromScreenPt(p.X - sideView_width, p.Y);
                if (markup != null)
                {
                    Annot annot = new Annot(markup);
                    // Over a link with a valid action, the Link tool is chosen so a click follows
                    // it, unless the page already holds a selection, which the current tool keeps.
                    if (annot.GetType() == Annot.Type.e_Link)
                    {
                        Link link = new Link(annot);
                        pdftron.PDF.Action action = link.GetAction();
                        if (action.IsValid())
                        {
                            if (!pdfView.Current_View.HasSelectionOnPage(page_num))
                                pdfView.ToolManager.CreateTool(ToolManager.ToolType.Link, null);
                        }
                    }
                    else
                    {
                        if (pdfView.Current_View.HasSelectionOnPage(page_num))
                            overlapped = true;
                    }
                }
                else
                {
                    // Leaving every annotation switches a Link tool back to TextSelect so dragging
                    // selects text again.
                    if (pdfView.ToolManager.CurrentTool.ToolMode == ToolManager.ToolType.Link)
                    {
                        pdfView.ToolManager.CreateTool(ToolManager.ToolType.TextSelect, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public event ReaderEventHandler ReaderEvent;


        public void RemoveNoteIcons()
        {
            try
            {
                // Keeps child 0, the viewer, and removes the rest; with one child, RemoveRange(1,
                // 0) removes nothing.
                PDFViewControl pdfView = PDFGrid.Children.Count > 0 ? (PDFViewControl)PDFGrid.Children[0] : null;
                if (pdfView != null)
                {
                    PDFGrid.Children.RemoveRange(1, PDFGrid.Children.Count - 1);
                }
            }
            catch (Exception)
            {

            }


        }
        private void noteDeleted()
        {
            // Icons are removed and set again so the deleted note's icon disappears from the page.
            RemoveNoteIcons();
            NoteIconSet();
            PDFViewControl pdfView = (PDFViewControl)PDFGrid.Children[0];
            // Slider markers are redrawn only once the slider line is loaded. The two BeginInvoke
            // calls queue bookmark and then note marking to run after the current dispatcher work,
            // in that order.
            if (pdfView.sliderLine.IsLoaded)
            {
                pdfView.clearNotesandBookmarks();
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    pdfView.bookmarkMarking();
                }));
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    pdfView.NoteMarking();
                }));
            }
            this.Focus();
        }

        private void bookmarkDeleted()
        {
            // Puts the toolbar back to the not-bookmarked state before the slider markers are
            // redrawn.
            btnBookmark.Visibility = Visibility.Visible;
            btnBookmarked.Visibility = Visibility.Hidden;
            PDFViewControl pdfView = (PDFViewControl)PDFGrid.Children[0];
            if (pdfView.sliderLine.IsLoaded)
            {
                pdfView.clearNotesandBookmarks();
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    pdfView.bookmarkMarking();
                }));
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    pdfView.NoteMarking();
                }));
            }
            this.Focus();
        }

        private void popOut()
        {
            PDFViewControl pdfView = (PDFViewControl)PDFGrid.Children[0];
            if (pdfView != null)
            {
                // Moves the side view from the viewer's sidebar into this control's sidebarGrid.
                // Both containers are cleared first because a WPF element can have only one visual
                // parent.
                popoutClicked = true;
                pdfView.CloseNavibar();
                isSideBarVisible = false;
                prevgrid.Margin = new Thickness(10, 0, 0, 0);
                sidebarGrid.Children.Clear();
                pdfView.sidebarGrid.Children.Clear();
                // Gives the panel and its lists fixed sizes for the popped-out layout.
                sideView.TOC_Tree.Height = 400;
                sideView.Width = 470;
                sideView.width = 390;
                sideView.noteScroll.Height = 360;
                sideView.searchBorder.Width = 450;
                sideView.SearchToc.Width = 410;
                sideView.BkGrid.Height = 445;
                sideView.HighlightGrid.Height = 445;
                sideView.NoteGrid.Height = 445;
                sidebarGrid.Children.Add(sideView);
                // Opens the sidebar through the same handler as the toolbar button, then shows its
                // border.
                btnSidebar_Click(null, null);
                sidebarBorder.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Single page in the settings panel: one page at a time when swiping, one continuous
        /// column when scrolling. The choice is saved as the book's page view.
        /// </summary>
        private void single_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isSinglePage = true;
            singleTick.Visibility = Visibility.Visible;
            doubleTick.Visibility = Visibility.Hidden;
            PDFViewControl pdfview = PDFGrid.Children.Count > 0 ? (PDFViewControl)PDFGrid.Children[0] : null;
            if (pdfview != null)
            {
                if (swipeEnable)
                    pdfview.PageSingle();
                else
                    pdfview.PageSingleContinuous();
                pdfview.UpdatePresentationModeButtonStates();
            }
            // The page view is saved even when no viewer is loaded yet.
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATEPAGEVIEW.Value;
            command.pageview = PageType.SINGLE.Value;
            command.execute();
        }

        /// <summary>
        /// Leaves full screen: the window listens to FullScreenEvent, and false asks it to restore
        /// its bounds.
        /// </summary>
        public void btnNormalScreen_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(FullScreenEvent, false));
            btnNormalcreen.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// screenFit: index 0 fits the page width, index 1 the whole page. A typed zoom text
        /// selects no item and changes nothing here.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PDFViewControl pdfview = PDFGrid.Children.Count > 0 ? (PDFViewControl)PDFGrid.Children[0] : null;
            if (pdfview == null)
                return;
            if (screenFit.SelectedIndex == 0)
                pdfview.FitWidth();
            else if (screenFit.SelectedIndex == 1)
                pdfview.FitPage();
        }

        /// <summary>
        /// Clears the boxes drawn on the page for the previous search match.
        /// </summary>
        private void removeSearchHighlight()
        {
            // Does nothing when PDFGrid has no children yet.
            PDFViewControl pdfview = PDFGrid.Children.Count > 0 ? (PDFViewControl)PDFGrid.Children[0] : null;
            if (pdfview != null)
                pdfview.ClearSearchSelection(true);
        }

    }
}

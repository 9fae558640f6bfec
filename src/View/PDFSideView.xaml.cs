/*
 * Drives a PDF reader's side panel with four tabs: the outline (table of contents), bookmarks,
 * highlights and notes. createTabs must run first, since it stores the viewer and document that
 * most other methods use. It reads each top-level outline title and start page into two parallel
 * lists, builds the outline tree on the dispatcher, and hooks tree selection to page navigation.
 * The three annotation lists are rebuilt from shared PDFViewModel collections for the book open in
 * ReaderViewModel. The rebuild uses this control's color filter index, search box text and sort
 * choice, and each row gets alternating backgrounds and a chapter name from ChapterSearch. Delete
 * handlers run a command, remove matching annotations from the pages, reload the data through
 * ReadInitCommand, redraw the list and record usage events through ScholarInsightCommand.
 */
using pdftron.PDF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PDFSideView.xaml
    /// </summary>
    public partial class PDFSideView : UserControl
    {

        #region Variable & Declarations

        /// <summary>
        /// bkDelete_Click raises this event after the delete command runs and before the bookmark
        /// list is reloaded. It is invoked with no null check, so a handler must be attached before
        /// any bookmark can be deleted from this panel.
        /// </summary>
        public delegate void bookmarkDeleted();
        public event bookmarkDeleted bookmarkDeletedEvent;

        /// <summary>
        /// NoteDelete_Click raises this event after the note list has been rebuilt. As with the
        /// bookmark event, it is invoked directly, so a subscriber must be attached before a note
        /// is deleted.
        /// </summary>
        public delegate void noteDeleted();
        public event noteDeleted noteDeletedEvent;

        /// <summary>
        /// Set only by createTabs and null before that. The list builders check it before focusing,
        /// but the navigation, zoom and delete handlers use it directly.
        /// </summary>
        PDFViewWPF _current_viewer;
        /// <summary>
        /// The document from the viewer, taken in createTabs. The outline builders lock it while
        /// they read bookmarks, and the delete handlers scan its pages for annotations.
        /// </summary>
        PDFDoc _current_doc;

        /// <summary>
        /// Color filter index for the highlight list, set by the H0 to H6 buttons. 0 means no color
        /// filter, 1 to 5 map to the ColorCode colors in addHighlight's switch, and 6 selects
        /// underlines.
        /// </summary>
        public int highlight_color;
        /// <summary>
        /// Color filter index for the note list, set by the N0 to N6 buttons and mapped to a
        /// ColorCode value by the same 0 to 6 switch in addNote and DeleteNote.
        /// </summary>
        int Note_color;
        /// <summary>
        /// Panel width used to size top-level outline rows. With the 470 set in the constructor,
        /// each row grid is 450 wide and its title text 380 wide.
        /// </summary>
        public double width;

        /// <summary>
        /// Sorted, striped copy of the shared bookmark collection made by addBookmark.
        /// SearchBookmark_TextChanged filters from this field, so addBookmark must have run before
        /// any search text is typed.
        /// </summary>
        ObservableCollection<PDFBookmark> BookmarkList;

        // ********** Searching Parameter Variables *************

        ArrayList lstHeader = new ArrayList();
        /// <summary>
        /// Parallel to lstHeader and filled by chapterListing: a title is added for every top-level
        /// outline entry, but a page only when its destination is valid. The two indices line up
        /// only when each entry has a valid destination.
        /// </summary>
        ArrayList lstPageNo = new ArrayList();

        #endregion

        #region Initialisation

        /// <summary>
        /// Sets the default panel state: the outline tab and the "all" filters take the active
        /// color, each list starts with sort index 0 and no color filter, privacy controls follow
        /// the model flag, and one branding gets other labels.
        /// </summary>
        public PDFSideView()
        {
            InitializeComponent();
            lstHeader = new System.Collections.ArrayList();

            // Fixed before any outline is built, because BuildTOC_Tree and TOCSearch derive row
            // widths from this value.
            this.width = 470;
            // Height is read once here, so the tree's height does not follow later resizes of the
            // control.
            TOC_Tree.Height = this.Height - 100;

            // Only these three labels start in the active color, matching the outline tab shown
            // first and the "all" filter on the bookmark and highlight tabs.
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            HighlightAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));

            // New Bookmark 
            bkSort.SelectedIndex = 0;

            //New Highlight
            HighlightSort.SelectedIndex = 0;
            // Index 0 gives an empty color, which addHighlight treats as no color filter. The
            // SelectedIndex assignments above can raise the sort handlers, which rebuild a list
            // only when the shared collection already holds items.
            this.highlight_color = 0;

            //New Note
            NoteSort.SelectedIndex = 0;
            // Note filter starts at 0, so addNote shows notes of every color until an N button is
            // clicked.
            this.Note_color = 0;


            // Side Tabing Privacy

            if (OfflineModel.Instance.privacyEnabled)
            {
                // Privacy controls on all three annotation tabs are shown or collapsed together,
                // following the single privacyEnabled flag.
                BKPrivacy.Visibility = Visibility.Visible;
                HighlightPrivacy.Visibility = Visibility.Visible;
                NotePrivacy.Visibility = Visibility.Visible;

            }
            else
            {
                HighlightPrivacy.Visibility = Visibility.Collapsed;
                NotePrivacy.Visibility = Visibility.Collapsed;
                BKPrivacy.Visibility = Visibility.Collapsed;
            }


            // When the branding matches this resource, the note and highlight tabs take labels
            // from resources and all four tab labels are set to font size 12.5.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
            {
                Notes.Text = Properties.Resources.TALVOVEX_Notes;
                Highlight.Text = Properties.Resources.TALVOVEX_Highlights;
                TOC.FontSize = 12.5;
                Notes.FontSize = 12.5;
                Highlight.FontSize = 12.5;
                Bookmarks.FontSize = 12.5;
            }
        }

        /// <summary>
        /// Tab click for the outline. It returns at once when the outline is already showing, so
        /// repeat clicks neither recolor nor log an event. It does not rebuild the tree; the tree
        /// comes from createTabs and the search methods.
        /// </summary>
        private void TOC_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same guard as the other tab handlers: the visible grid marks the active tab.
            if (TocGrid.Visibility == Visibility.Visible)
                return;
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));

            TocGrid.Visibility = Visibility.Visible;
            BkGrid.Visibility = Visibility.Collapsed;
            HighlightGrid.Visibility = Visibility.Collapsed;
            NoteGrid.Visibility = Visibility.Collapsed;
            // The usage event for tab clicks is recorded only under this one branding; other
            // brandings switch tabs silently.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.TOCLISTCLICK);
            }

        }

        /// <summary>
        /// Opening the notes tab rebuilds the list with addNote each time, so notes added or
        /// changed since the last visit appear, filtered by the current color and search text.
        /// </summary>
        private void Notes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (NoteGrid.Visibility == Visibility.Visible)
                return;
            Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            TocGrid.Visibility = Visibility.Collapsed;
            BkGrid.Visibility = Visibility.Collapsed;
            HighlightGrid.Visibility = Visibility.Collapsed;
            NoteGrid.Visibility = Visibility.Visible;

            // Rebuild happens after the grid is made visible and before the usage event.
            this.addNote();
            Console.WriteLine(" Notes List Click ");
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.NOTELISTCLICK);
            }


        }

        /// <summary>
        /// Opening the bookmarks tab calls addBookmark, which re-sorts, fills chapter names and
        /// applies any search text still in the box.
        /// </summary>
        private void Bookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BkGrid.Visibility == Visibility.Visible)
                return;
            Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            TocGrid.Visibility = Visibility.Collapsed;
            BkGrid.Visibility = Visibility.Visible;
            HighlightGrid.Visibility = Visibility.Collapsed;
            NoteGrid.Visibility = Visibility.Collapsed;

            this.addBookmark();
            Console.WriteLine("BOOKMARKLISTCLICK");
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.BOOKMARKLISTCLICK);
            }
        }

        /// <summary>
        /// Opening the highlights tab calls addHighlight with the current color filter, search text
        /// and sort order.
        /// </summary>
        private void Highlight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (HighlightGrid.Visibility == Visibility.Visible)
                return;
            Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            TocGrid.Visibility = Visibility.Collapsed;
            BkGrid.Visibility = Visibility.Collapsed;
            HighlightGrid.Visibility = Visibility.Visible;
            NoteGrid.Visibility = Visibility.Collapsed;

            this.addHighlight();
            Console.WriteLine(" HIGHLIGHTLISTCLICK -:");
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.HIGHLIGHTLISTCLICK);
            }
        }

        #endregion

        #region Pdf Tabs Loading
        /// <summary>
        /// Entry point that ties the panel to a viewer; a null viewer returns without change. It
        /// records the viewer and document, fills the chapter lists, builds the tree if it is empty
        /// and hooks selection to navigation. Any exception in this sequence is swallowed, so a
        /// failure leaves the panel partly set up with no error shown.
        /// </summary>
        public void createTabs(PDFViewWPF viewer)
        {

            try
            {
                if (viewer == null)
                    return;

                _current_viewer = viewer;

                _current_doc = viewer.GetDoc();

                // chapterListing walks only the siblings of this first entry, so only top-level
                // outline entries become chapters for ChapterSearch.
                pdftron.PDF.Bookmark bm = _current_doc.GetFirstBookmark();
                chapterListing(bm);

                // Building only when the tree is empty keeps a second call from adding a second
                // copy of the outline.
                if (!TOC_Tree.HasItems)
                {
                    TOC_Tree.Items.Clear();
                    // BeginInvoke queues the build on the tree's dispatcher, so it runs after
                    // createTabs has returned. The Lock and Unlock pair wraps every outline read
                    // in that queued work.
                    this.TOC_Tree.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        _current_doc.Lock();
                        pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                        // An invalid first bookmark means the document has no outline, which shows
                        // the NoTOCResult message instead of an empty tree.
                        if (TOCHolder.IsValid())
                        {
                            // BeginInit and EndInit wrap the recursive build so the tree takes in
                            // the new items as one batch.
                            TOC_Tree.BeginInit();
                            BuildTOC_Tree(TOCHolder, TOC_Tree.Items, width);
                            TOC_Tree.EndInit();

                            if (TOC_Tree.HasItems)
                            {
                                NoTOCResult.Visibility = Visibility.Collapsed;
                                NoTOCSearchResult.Visibility = Visibility.Collapsed;
                            }

                            else
                                NoTOCResult.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            NoTOCResult.Visibility = Visibility.Visible;
                        }
                        _current_doc.Unlock();
                    }));

                }
                // Selecting any node, including ones made later by search or clear, goes through
                // this handler to jump to the entry's page.
                this.TOC_Tree.SelectedItemChanged += TOC_Tree_SelectedItemChanged;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles a click on an outline node. It saves the page being left in History and jumps to
        /// the bookmark's page, then records usage events for the Scholar flag or the branding. A
        /// null new value, seen when the tree is cleared and rebuilt, returns before the lock is
        /// taken.
        /// </summary>
        private void TOC_Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Read before navigation so History keeps the page the reader leaves, not the one the
            // entry points to.
            int currentPage = _current_viewer.GetCurrentPage();
            TreeViewItem selectedTreeViewItem = sender as TreeViewItem;

            if (e.NewValue == null)
                return;

            // The document lock is taken before reading the bookmark action and released in the
            // finally block at the end of the method, so an exception in the usage-event code
            // below does not leave it held.
            _current_doc.Lock();
            try
            {

            // Tag holds the pdftron Bookmark that BuildTOC_Tree or TOCSearch stored on the node.
            TreeViewItem newItem = (TreeViewItem)e.NewValue;
            pdftron.PDF.Bookmark bitem = (pdftron.PDF.Bookmark)newItem.Tag;

            pdftron.PDF.Action bitemAction = bitem.GetAction();
            // An entry with no valid action does not move the view, but the usage events below are
            // still recorded.
            if (bitemAction.IsValid())
            {
                // History gets the current page unless it already ends with that page. For
                // example, with History [3, 7], a click from page 7 adds nothing and a click from
                // page 9 gives [3, 7, 9].
                if (OfflineModel.Instance.History.Count > 0)
                {
                    if (OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] != currentPage)
                        OfflineModel.Instance.History.Add(currentPage);
                }
                else
                    OfflineModel.Instance.History.Add(currentPage);

                // The destination's page index goes straight to SetCurrentPage, the same call
                // bkGoto_Click uses with a stored page number.
                int page = bitem.GetAction().GetDest().GetPage().GetIndex();
                _current_viewer.SetCurrentPage(page);

            }


            // With the Scholar flag set, a full PDFVIEW record is built for the clicked entry and
            // stored offline through ScholarInsightCommand.
            if (OfflineModel.Instance.Scholar)
            {
                string uname = "";
                uname = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == System.Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;

                ScholarInsightModel DataModel = new ScholarInsightModel();
                DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
                DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
                DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                DataModel.Event_type = ScholarInsightType.PDFVIEW.Value;
                DataModel.EventTime = DateConversion.Instance.Millis;

                // The book is found by dams_id as a string plus site id; the fields below read it
                // without a null check, so the open book must be in BookArrColl.
                var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                string isbn = book.ISBN10.ToString();
                // ISBN10 is used unless it is "0" or empty, in which case ISBN13 is sent. For
                // example, an ISBN10 of 0 falls back to the ISBN13 value.
                if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = book.ISBN13.ToString();
                DataModel.Isbn = isbn;

                DataModel.TenantId = OfflineModel.Instance.TenantId;
                DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                DataModel.PublishDate = book.published_date_str;
                DataModel.InstitutionId = book.institution_id;
                DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                // The tooltip was set from the plain title before a top-level header was replaced
                // by a grid, so ToString here yields the entry title for every node.
                DataModel.ChapterTitle = newItem.ToolTip.ToString();
                DataModel.SectitonTitle = newItem.ToolTip.ToString();
                // One is added to currPageIndex, so an index of 0 is reported as page "1".
                DataModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                DataModel.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                DataModel.SearchKeyword = "";
                DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                DataModel.SessionID = OfflineModel.Instance.SessionId;
                // Returns "1" the first time this title is clicked for the book and "0" after
                // that, and records the title as clicked.
                DataModel.ChapterCount = GetChapterCount(ReaderViewModel.Instance.Book.dams_id, newItem.ToolTip.ToString());
                ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
                scholarInsightCommand.DataModel = DataModel;
                scholarInsightCommand.SetOfflineInsight(DataModel);
            }
            // The branding event is recorded in addition to, not instead of, the Scholar record
            // above.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.TOCITEMCLICK);
            }
            }
            finally
            {
                // Releases the lock taken before the try, on both normal and exceptional exit.
                _current_doc.Unlock();
            }
        }

        /// <summary>
        /// Counts first clicks on a chapter per book using ReaderViewModel.Chpaters, a map from
        /// dams_id to the titles already clicked. For example, the first click on "Intro" returns
        /// "1" and adds it; a second click on "Intro" returns "0"; a new book id starts a new list.
        /// </summary>
        private string GetChapterCount(string dams_id, string ChapterTitle)
        {
            int ChapterCount = 0;
            if (ReaderViewModel.Instance.Chpaters != null)
            {
                if (ReaderViewModel.Instance.Chpaters.ContainsKey(dams_id))
                {
                    List<string> ChapterClickList = ReaderViewModel.Instance.Chpaters[dams_id];
                    // Title comparison is exact and case-sensitive, so titles that differ only in
                    // case count as separate chapters.
                    if (ChapterClickList.Contains(ChapterTitle))
                    {
                        ChapterCount = 0;
                    }
                    else
                    {
                        ChapterCount = 1;
                        ChapterClickList.Add(ChapterTitle);
                        ReaderViewModel.Instance.Chpaters[dams_id] = ChapterClickList;
                    }
                }
                else
                {
                    List<string> ChapterClickList = new List<string>();
                    ChapterClickList.Add(ChapterTitle);
                    ReaderViewModel.Instance.Chpaters.Add(dams_id, ChapterClickList);
                    ChapterCount = 1;
                }
            }
            else
            {
                List<string> ChapterClickList = new List<string>();
                ChapterClickList.Add(ChapterTitle);
                ReaderViewModel.Instance.Chpaters.Add(dams_id, ChapterClickList);
                ChapterCount = 1;
            }
            return ChapterCount.ToString();
        }

        /// <summary>
        /// Recursively fills nodes with one TreeViewItem per bookmark, walking siblings with
        /// GetNext and descending through GetFirstChild. Entries whose parent title is empty get a
        /// grid header with a small gray badge and the title. Deeper entries are indented by their
        /// parent's indent level and italic past level two. Each node keeps its Bookmark in Tag for
        /// navigation.
        /// </summary>
        private static void BuildTOC_Tree(pdftron.PDF.Bookmark item, ItemCollection nodes, double width)
        {
            // i counts siblings at this level only, so stripes restart with gray at the first
            // child of each node.
            int i = 0;
            for (; item.IsValid(); item = item.GetNext(), i++)
            {
                TreeViewItem node = new TreeViewItem();
                // Null characters in titles are turned into spaces and the ends trimmed before
                // display and tooltip.
                node.Header = item.GetTitle().Replace('\0', ' ').Trim();
                node.Margin = new Thickness(0, 1, 0, 1);

                // The tooltip is set while Header is still the plain string; it keeps the title
                // after Header is swapped for a grid, and TOC_Tree_SelectedItemChanged reads
                // titles from it.
                ToolTipService.SetToolTip(node, node.Header);

                nodes.Add(node);

                // An empty cleaned parent title is what marks an entry as top level here; such
                // entries get the badge layout below.
                string parentItem = item.GetParent().GetTitle().Replace('\0', ' ').Trim();
                if (parentItem == "")
                {
                    Grid g = new Grid();
                    g.VerticalAlignment = VerticalAlignment.Top;
                    // Row sizes follow the width field: with width 470 the grid is 450 wide and
                    // the title block 380.
                    g.Width = width - 20;
                    g.Height = 35;
                    g.Margin = new Thickness(0, -5, 0, 0);
                    g.Background = Brushes.Transparent;
                    TextBlock t = new TextBlock();
                    t.Background = Brushes.Transparent;

                    Border b = new Border();
                    b.Width = 29;
                    b.Height = 29;
                    b.HorizontalAlignment = HorizontalAlignment.Left;
                    b.VerticalAlignment = VerticalAlignment.Top;
                    b.Background = Brushes.Gray;
                    b.Margin = new Thickness(0, 0, 0, 2);
                    b.CornerRadius = new CornerRadius(3);

                    t.TextAlignment = TextAlignment.Center;
                    string title = item.GetTitle();
                    // The badge shows the first two characters of the raw title. Math.Min guards
                    // short titles: "A" gives "A", and an empty title gives "".
                    t.Text = title.Substring(0, Math.Min(2, title.Length));
                    t.Padding = new Thickness(0, 6, 0, 0);

                    TextBlock itemTitle = new TextBlock();
                    itemTitle.Width = width - 90;
                    itemTitle.Text = item.GetTitle().Replace('\0', ' ').Trim();
                    // Titles longer than the title block's width are cut with an ellipsis instead
                    // of wrapping.
                    itemTitle.TextTrimming = TextTrimming.CharacterEllipsis;
                    itemTitle.Margin = new Thickness(0, 0, 0, 0);
                    itemTitle.Padding = new Thickness(0, 6, 0, 0);

                    b.Child = t;
                    g.Children.Add(b);
                    g.Children.Add(itemTitle);

                    node.Header = g;
                }
                else
                {
                    // Entries with indent 3 or more are italic; levels 1 and 2 stay upright.
                    if (item.GetIndent() > 2)
                    {
                        node.FontStyle = FontStyles.Italic;
                    }
                    // Left padding is 35 plus ten per parent indent level. For example, a parent
                    // at indent 1 gives 45, and top padding is 7.5.
                    node.Padding = new Thickness(35 + ((item.GetParent().GetIndent() * 10)), 7.5, 0, 0);
                }

                node.Tag = item;

                // Even positions among siblings get the gray brush and odd ones white, so adjacent
                // rows alternate.
                if (i % 2 == 0)
                {
                    node.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C7C7C7"));
                }
                else
                {
                    node.Background = Brushes.White;
                }
                if (item.IsOpen())
                    node.IsExpanded = false;
                // Children are built into this node's Items, so the tree mirrors the outline's
                // nesting.
                if (item.HasChildren())
                {
                    BuildTOC_Tree(item.GetFirstChild(), node.Items, width);
                }
            }
        }

        /// <summary>
        /// Builds the same rows as BuildTOC_Tree but keeps only matches for a trimmed,
        /// case-insensitive substring search. A leaf stays when its title contains the text. A
        /// parent stays when its own title matches or any descendant stayed. The return value is
        /// true only when a leaf at this level matched. For example, searching "intro" keeps a leaf
        /// "Introduction" and drops a sibling "Methods".
        /// </summary>
        private static bool TOCSearch(pdftron.PDF.Bookmark item, ItemCollection nodes, double width, string search)
        {
            bool status = false;
            int i = 0;
            for (; item.IsValid(); item = item.GetNext(), i++)
            {
                TreeViewItem node = new TreeViewItem();
                node.Header = item.GetTitle().Replace('\0', ' ').Trim();
                node.Margin = new Thickness(0, 1, 0, 1);
                ToolTipService.SetToolTip(node, node.Header);
                // Each node is added first and removed afterward if neither it nor any descendant
                // matches.
                nodes.Add(node);

                string parentItem = item.GetParent().GetTitle().Replace('\0', ' ').Trim();
                if (parentItem == "")
                {
                    Grid g = new Grid();
                    g.VerticalAlignment = VerticalAlignment.Top;
                    g.Width = width - 20;
                    g.Height = 35;
                    g.Margin = new Thickness(0, -5, 0, 0);
                    g.Background = Brushes.Transparent;
                    TextBlock t = new TextBlock();
                    t.Background = Brushes.Transparent;

                    Border b = new Border();
                    b.Width = 29;
                    b.Height = 29;
                    b.HorizontalAlignment = HorizontalAlignment.Left;
                    b.VerticalAlignment = VerticalAlignment.Top;
                    b.Background = Brushes.Gray;
                    b.Margin = new Thickness(0, 0, 0, 2);
                    b.CornerRadius = new CornerRadius(3);

                    t.TextAlignment = TextAlignment.Center;
                    string title = item.GetTitle();
                    t.Text = title.Substring(0, Math.Min(2, title.Length));
                    t.Padding = new Thickness(0, 6, 0, 0);

                    TextBlock itemTitle = new TextBlock();
                    itemTitle.Width = width - 90;
                    itemTitle.Text = item.GetTitle().Replace('\0', ' ').Trim();
                    itemTitle.TextTrimming = TextTrimming.CharacterEllipsis;
                    itemTitle.Margin = new Thickness(0, 0, 0, 0);
                    itemTitle.Padding = new Thickness(0, 6, 0, 0);

                    b.Child = t;
                    g.Children.Add(b);
                    g.Children.Add(itemTitle);
                    node.Header = g;
                }
                else
                {
                    if (item.GetIndent() > 2)
                    {
                        node.FontStyle = FontStyles.Italic;
                    }
                    node.Padding = new Thickness(35 + ((item.GetParent().GetIndent() * 10)), 7.5, 0, 0);
                }

                node.Tag = item;

                if (i % 2 == 0)
                {
                    node.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C7C7C7"));
                }
                else
                {
                    node.Background = Brushes.White;
                }
                // Every built node is expanded so the matches are visible without opening parents
                // by hand.
                node.IsExpanded = true;
                if (item.HasChildren())
                {
                    // The parent is removed only when its children reported no leaf match, none of
                    // its children survived, and its own title does not contain the text. Checking
                    // Items.Count keeps parents whose matches lie deeper than one level.
                    if (!TOCSearch(item.GetFirstChild(), node.Items, width, search) && node.Items.Count == 0)
                    {
                        if (!item.GetTitle().Trim().ToLower().Contains(search.Trim().ToLower()))
                        {
                            nodes.Remove(node);
                        }
                    }
                }
                else
                {
                    // Leaf test: trimmed, lower-cased title contains the trimmed, lower-cased
                    // search text; a match also sets the level's return value.
                    if (!item.GetTitle().Trim().ToLower().Contains(search.Trim().ToLower()))
                    {
                        nodes.Remove(node);
                    }
                    else
                    {
                        status = true;
                    }
                }
            }

            return status;

        }

        #endregion


        # region Bookmarks

        /// <summary>
        /// Shared by the goto buttons on bookmark, highlight and note rows; the button Name selects
        /// which usage event is recorded. Tag holds the page number and is parsed with
        /// Convert.ToInt16, so it must fit in a 16-bit signed value.
        /// </summary>
        private void bkGoto_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            // Same History rule as outline navigation: the current page is appended unless it is
            // already the last entry.
            if (OfflineModel.Instance.History.Count > 0)
            {
                if (OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1]
                    != _current_viewer.GetCurrentPage())
                    OfflineModel.Instance.History.Add(_current_viewer.GetCurrentPage());
            }
            else
                OfflineModel.Instance.History.Add(_current_viewer.GetCurrentPage());

            _current_viewer.SetCurrentPage(System.Convert.ToInt16(b.Tag.ToString()));
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                // The three button names map to the note, highlight and bookmark item-click
                // events; any other name records nothing.
                if (b.Name == "NoteGoto")
                {
                    GotoInsightCall(ScholarInsightType.NOTEITEMCLICK.Value);
                }
                else if (b.Name == "HighlightGoto")
                {
                    GotoInsightCall(ScholarInsightType.HIGHLIGHTITEMCLICK.Value);
                }
                else if (b.Name == "bkGoto")
                {
                    GotoInsightCall(ScholarInsightType.BOOKMARKITEMCLICK.Value);
                }
            }


        }

        /// <summary>
        /// Deletes the bookmark for the page in the button's Tag. The action is EditBookmark when
        /// checkServerdetails returns true and DeleteBookmark otherwise. After execute, the deleted
        /// event fires, ReadInitCommand reloads the bookmarks, and addBookmark redraws the list.
        /// The reload comes before the redraw so the list reflects the change.
        /// </summary>
        private void bkDelete_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            PDFBookmarkCommand bookmarkcommand = new PDFBookmarkCommand();
            bookmarkcommand.page_no = System.Convert.ToInt16(b.Tag.ToString());

            bool isBookMarkExist = bookmarkcommand.checkServerdetails();
            if (isBookMarkExist) bookmarkcommand.action = PDFBookmarkEvent.EditBookmark.Value;
            else
            {
                bookmarkcommand.action = PDFBookmarkEvent.DeleteBookmark.Value;
            }

            bookmarkcommand.execute();
            // Raised before the reload, so handlers see the state right after the command runs.
            bookmarkDeletedEvent.Invoke();
            ReadInitCommand readInitCommand = new ReadInitCommand();
            readInitCommand.getPDFBookMarks();
            addBookmark();

            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.BOOKMARKDELETE);
            }

        }
        /// <summary>
        /// A sort change rebuilds only when bookmarks exist, which also skips the rebuild raised
        /// while the constructor sets the first index.
        /// </summary>
        private void bkSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PDFViewModel.Instance.PdfBookmarkArrColl.Count > 0)
                addBookmark();
        }

        /// <summary>
        /// Rebuilds the bookmark list from PDFViewModel.PdfBookmarkArrColl. Sort index 0 shows
        /// newest first by bookmarkid; any other index sorts by PageNo ascending. Each row is
        /// striped, and when a document is loaded it gets its chapter from ChapterSearch. Then any
        /// search text is applied again, or the empty-list message for the feature state is
        /// updated.
        /// </summary>
        public void addBookmark()
        {

            this.BookmarkList = PDFViewModel.Instance.PdfBookmarkArrColl;
            // Page order is the default and is replaced by newest-first only when index 0 is
            // selected.
            var sorted = BookmarkList.OrderBy(x => x.PageNo);
            if (bkSort.SelectedIndex == 0) sorted = BookmarkList.OrderByDescending(x => x.bookmarkid);

            // A new collection leaves the view-model's order untouched, but the PDFBookmark
            // objects are shared, so backColor and Chapter set below also show through
            // PDFViewModel.
            this.BookmarkList = new ObservableCollection<PDFBookmark>(sorted);

            for (int i = 0; i < BookmarkList.Count; i++)
            {
                // Each row is wrapped on its own, so a page number that fails to convert leaves
                // that row without a chapter and the loop continues.
                try
                {

                    // Even rows get the light gray brush and odd rows white.
                    if (i % 2 == 0)
                        BookmarkList[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                    else
                        BookmarkList[i].backColor = Brushes.White;

                    // PageNo is converted to long for ChapterSearch; a value that cannot convert
                    // throws and is caught above.
                    long pageno = System.Convert.ToInt64(BookmarkList[i].PageNo);

                    if (_current_doc != null)
                    {
                        pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                        BookmarkList[i].Chapter = ChapterSearch(TOCHolder, pageno);
                    }
                }
                catch (Exception)
                {
                }
            }


            BaseList.ItemsSource = BookmarkList;

            // With search text present, the filter is applied again to the freshly sorted list by
            // calling the text handler directly with null arguments.
            if (SearchBookmark.Text.Trim() != "") SearchBookmark_TextChanged(null, null);
            else
            {
                // When the bookmark feature is off, the CP_NO_B panel marks an empty list;
                // otherwise NoBookmarkResult does.
                if (!OfflineModel.Instance.bookmarkFeautureEnabled)
                {
                    if (BaseList.Items.Count > 0)
                        CP_NO_B.Visibility = Visibility.Collapsed;
                    else
                        CP_NO_B.Visibility = Visibility.Visible;
                }
                else
                {
                    if (BaseList.Items.Count > 0)
                        NoBookmarkResult.Visibility = Visibility.Collapsed;
                    else
                        NoBookmarkResult.Visibility = Visibility.Visible;
                }
            }

            // Focus goes back to the viewer so keyboard input reaches the document after the list
            // changes.
            if (_current_viewer != null)
                _current_viewer.Focus();

        }

        #endregion

        #region Highlight

        /// <summary>
        /// A sort change rebuilds only when highlights exist.
        /// </summary>
        private void HighlightSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PDFViewModel.Instance.PdfHighlightArrColl.Count > 0)
                addHighlight();
        }

        /// <summary>
        /// Deletes a highlight: it picks the stored action, removes the matching annotations from
        /// the row's pages, runs the command, reloads highlights and redraws. The button's Uid holds
        /// the highlight id and its Tag holds the page.
        /// </summary>
        private void HighlightDelete_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            PDFHighlightCommand pdfhighlightcommand = new PDFHighlightCommand();
            // Uid carries the highlight id. It is parsed to long and is also what the command
            // checks and what annotation contents are matched against.
            pdfhighlightcommand.highlightid = System.Convert.ToInt64(b.Uid.ToString());
            bool ishighlightExist = pdfhighlightcommand.checkServerdetails();
            if (ishighlightExist)
            {
                pdfhighlightcommand.action = PDFHighlightEvents.EditHighlight.Value;
            }
            else
            {
                pdfhighlightcommand.action = PDFHighlightEvents.DeleteHighlight.Value;
            }


            List<pdftron.PDF.Annot> annotations = new List<pdftron.PDF.Annot>();
            // The pages scanned are the Tag page and the row's NextPageNo, with duplicates
            // removed. For example, Tag 5 with NextPageNo 5 scans page 5 once, while 5 and 6 scan
            // both pages.
            foreach (int pageNo in new[] { System.Convert.ToInt32(b.Tag.ToString()), (int)((PDFHighlight)b.DataContext).NextPageNo }.Distinct())
            for (int i = 0; i < _current_doc.GetPage(pageNo).GetNumAnnots(); i++)
            {
                pdftron.PDF.Annot annot = _current_doc.GetPage(pageNo).GetAnnot(i);
                // Invalid, hidden, link, widget, 3D and popup annotations are skipped before their
                // contents are read.
                if (!annot.IsValid() || annot.GetFlag(pdftron.PDF.Annot.Flag.e_hidden) || annot.GetType() == pdftron.PDF.Annot.Type.e_Link ||
                       annot.GetType() == pdftron.PDF.Annot.Type.e_Widget ||
                      annot.GetType() == pdftron.PDF.Annot.Type.e_3D || annot.GetType() == pdftron.PDF.Annot.Type.e_Popup
                    )
                {
                    continue;
                }
                string content = annot.GetContents() as string;
                // A highlight's annotations carry contents "highlight#" plus the id. For id 42
                // that is "highlight#42", and only exact matches are collected.
                if (content.Equals("highlight#" + pdfhighlightcommand.highlightid.ToString()))
                    {
                        annotations.Add(annot);
                    }
            }

            // Annotations are collected first and removed in a second pass, so removing one does
            // not shift the indices the scan loop uses.
            try
            {
                foreach (pdftron.PDF.Annot values in annotations)
                {
                    // Each annotation is removed from its own page, which covers highlights split
                    // across two pages.
                    pdftron.PDF.Page _current_page = values.GetPage();
                    _current_page.AnnotRemove(values);
                }

                // Update redraws the viewer so the removed marks disappear. A failure here is
                // swallowed, and the command below still runs.
                _current_viewer.Update();
            }
            catch (Exception)
            {
            }


            // The command runs after the page annotations are gone. ReadInitCommand then reloads
            // highlights, and DeleteHighlight redraws the list from the new data.
            pdfhighlightcommand.execute();
            ReadInitCommand readInitCommand = new ReadInitCommand();
            readInitCommand.getPDFHighlights();
            DeleteHighlight();
            Console.WriteLine("HighlightDelete Click");
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.HIGHLIGHTDELETE);
            }
        }

        /// <summary>
        /// Appends every top-level outline title to lstHeader and, when its destination is valid,
        /// the start page index to lstPageNo, in outline order. The lists are only appended to,
        /// never cleared here, and ChapterSearch reads them as chapter start pages.
        /// </summary>
        void chapterListing(pdftron.PDF.Bookmark item)
        {
            for (; item.IsValid(); item = item.GetNext())
            {
                lstHeader.Add(item.GetTitle());
                Destination destination = item.GetAction().GetDest();
                if (destination.IsValid())
                {
                    lstPageNo.Add(item.GetAction().GetDest().GetPage().GetIndex());
                }
            }
        }

        /// <summary>
        /// Returns the chapter containing pageno using lstPageNo and lstHeader. With start pages
        /// [1, 5, 12] and titles [A, B, C], page 7 falls in the pair (5, 12) and gives B. Page 12
        /// matches no pair and falls back to C. Page 0 gives the empty string.
        /// </summary>
        string ChapterSearch(pdftron.PDF.Bookmark item, long pageno)
        {
            string chapter = string.Empty;
            // The loop starts at 1 so each pair of adjacent start pages forms a half-open range
            // [previous, current). A page on or after the last start page matches no pair and is
            // given the last chapter's name after the loop.
            for (int i = 1; i < lstPageNo.Count; i++)
            {
                if (((int)lstPageNo[i - 1]) <= pageno && ((int)lstPageNo[i]) > pageno)
                {
                    chapter = (string)lstHeader[i - 1];
                    break;
                }
            }
            // Count above zero guards the fallback, so a document without outline entries gives an
            // empty chapter for every row.
            if (chapter == string.Empty && lstPageNo.Count > 0 && ((int)lstPageNo[lstPageNo.Count - 1]) <= pageno)
                chapter = (string)lstHeader[lstPageNo.Count - 1];
            return chapter;
        }

        /// <summary>
        /// Redraws the highlight list after a delete. It applies the same color, search and sort
        /// rules as addHighlight, but does not set Chapter or the CP_NO_H panel. It updates
        /// NoHighlightResult only when the highlight feature is enabled.
        /// </summary>
        public void DeleteHighlight()
        {
            string color = "";
            // Index to color: 0 none, 1 purple, 2 light blue, 3 light green, 4 yellow, 5 red, 6
            // underline. Any other index keeps the empty string, the same as no filter.
            switch (this.highlight_color)
            {
                case 0:
                    {
                        color = "";
                        break;
                    }
                case 1:
                    {
                        color = ColorCode.purple.Value;
                        break;
                    }

                case 2:
                    {
                        color = ColorCode.lightBlue.Value;
                        break;
                    }

                case 3:
                    {
                        color = ColorCode.lightGreen.Value;
                        break;
                    }
                case 4:
                    {
                        color = ColorCode.yellow.Value;
                        break;
                    }
                case 5:
                    {
                        color = ColorCode.red.Value;
                        break;
                    }
                case 6:
                    {
                        color = ColorCode.underline.Value;
                        break;
                    }
            }

            // The query with "where false" only gives highlite its type; each branch below assigns
            // a real query.
            var highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                           where false
                           select x;

            // The underline filter tests the underline field instead of color_code, so underlines
            // show whatever their color.
            if (color == ColorCode.underline.Value) // when color == underline only get underlines
            {
                if (SearchHighlight.Text == "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                               && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               && x.underline.ToLower().Equals((ColorCode.underline.Value).ToLower())
                               select x;
                }
                else if (SearchHighlight.Text != "")
                {
                    // Search is a case-insensitive substring test on the highlighted text, with
                    // the search text trimmed.
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                               && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               && x.underline.ToLower().Equals((ColorCode.underline.Value).ToLower())
                               && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                               select x;
                }
            }
            else // colorcode
            {
                // The three branches cover color only, search only, and both; with neither, the
                // last branch keeps every highlight of the current book.
                if (color != "" && SearchHighlight.Text == "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                              && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                              && x.color_code.ToLower().Equals(color.ToLower())
                               select x;
                }
                else if (color == "" && SearchHighlight.Text != "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                    && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                    && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                               select x;
                }
                else if (color != "" && SearchHighlight.Text != "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                    && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                    && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                    && x.color_code.ToLower().Equals(color.ToLower())
                               select x;
                }
                else
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                              && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               select x;
            }

            // The OrderBy(false) result is never used; it only gives sorted the ordered type both
            // branches assign.
            var sorted = highlite.OrderBy(x => false);
            // Index 0 orders newest first by highlightid; any other index orders by PageNo
            // ascending.
            if (HighlightSort.SelectedIndex == 0) sorted = highlite.OrderByDescending(x => x.highlightid);
            else sorted = highlite.OrderBy(x => x.PageNo);

            // The query runs here, once, against the shared collection's current contents.
            ObservableCollection<PDFHighlight> _coll = new ObservableCollection<PDFHighlight>(sorted);

            for (int i = 0; i < _coll.Count; i++)
            {
                try
                {
                    if (i % 2 == 0)
                    {
                        _coll[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        // An underline row on an even stripe gets its color_code set to the
                        // even-row background value. The object is shared, so the change is kept
                        // in the view-model collection.
                        if (_coll[i].underline == "underline")
                            _coll[i].color_code = "#E8E8E8";
                    }

                    else
                        _coll[i].backColor = Brushes.White;
                }
                catch { }
            }

            // Binding the new collection replaces the previous rows.
            HighlightListview.ItemsSource = _coll;

            // NoHighlightResult shows when the feature is enabled and nothing matched; with the
            // feature off this method leaves the message as it is.
            if (OfflineModel.Instance.highlightFeautureEnabled)
            {
                if (HighlightListview.Items.Count > 0)
                    NoHighlightResult.Visibility = Visibility.Collapsed;
                else
                    NoHighlightResult.Visibility = Visibility.Visible;
            }

            if (_current_viewer != null)
                _current_viewer.Focus();

        }

        /// <summary>
        /// Builds the highlight list shown on the tab, with color, search and sort rules matching
        /// DeleteHighlight. It also fills each row's chapter from ChapterSearch when a document is
        /// loaded. The empty-list panel depends on the feature flag: CP_NO_H when the feature is
        /// off, NoHighlightResult when it is on.
        /// </summary>
        public void addHighlight()
        {
            // Same 0 to 6 mapping as DeleteHighlight, driven by highlight_color from the H
            // buttons.
            string color = "";
            switch (this.highlight_color)
            {
                case 0:
                    {
                        color = "";
                        break;
                    }
                case 1:
                    {
                        color = ColorCode.purple.Value;
                        break;
                    }

                case 2:
                    {
                        color = ColorCode.lightBlue.Value;
                        break;
                    }

                case 3:
                    {
                        color = ColorCode.lightGreen.Value;
                        break;
                    }
                case 4:
                    {
                        color = ColorCode.yellow.Value;
                        break;
                    }
                case 5:
                    {
                        color = ColorCode.red.Value;
                        break;
                    }
                case 6:
                    {
                        color = ColorCode.underline.Value;
                        break;
                    }
            }

            var highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                           where false
                           select x;

            // When the underline filter is chosen, the underline field decides membership and the
            // search text, if any, narrows it further.
            if (color == ColorCode.underline.Value) // when color == underline only get underlines
            {
                if (SearchHighlight.Text == "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                               && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               && x.underline.ToLower().Equals((ColorCode.underline.Value).ToLower())
                               select x;
                }
                else if (SearchHighlight.Text != "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                               && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               && x.underline.ToLower().Equals((ColorCode.underline.Value).ToLower())
                               && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                               select x;
                }
            }
            else // colorcode
            {
                // For real colors, color_code is compared case-insensitively with the mapped
                // ColorCode value.
                if (color != "" && SearchHighlight.Text == "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                              && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                              && x.color_code.ToLower().Equals(color.ToLower())
                               select x;
                }
                else if (color == "" && SearchHighlight.Text != "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                    && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                    && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                               select x;
                }
                else if (color != "" && SearchHighlight.Text != "")
                {
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                    && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                    && x.selectedtext.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0
                    && x.color_code.ToLower().Equals(color.ToLower())
                               select x;
                }
                else
                    highlite = from x in PDFViewModel.Instance.PdfHighlightArrColl
                               where x.user_id == ReaderViewModel.Instance.Book.user_id
                              && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                               select x;
            }

            var sorted = highlite.OrderBy(x => false);
            // Index 0 shows newest first by highlightid; any other index sorts by PageNo
            // ascending.
            if (HighlightSort.SelectedIndex == 0) sorted = highlite.OrderByDescending(x => x.highlightid);
            else sorted = highlite.OrderBy(x => x.PageNo);

            ObservableCollection<PDFHighlight> _coll = new ObservableCollection<PDFHighlight>(sorted);

            for (int i = 0; i < _coll.Count; i++)
            {
                try
                {
                    if (i % 2 == 0)
                    {
                        _coll[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        if (_coll[i].underline == "underline")
                            _coll[i].color_code = "#E8E8E8";
                    }

                    else
                        _coll[i].backColor = Brushes.White;

                    // PageNo must convert to long; a failure lands in the catch below and leaves
                    // that row without a chapter.
                    long pageno = System.Convert.ToInt64(_coll[i].PageNo);

                    if (_current_doc != null)
                    {
                        pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                        // ChapterSearch runs twice, once for the console trace and once for the
                        // row. The chapter lists do not change between the two calls, so both
                        // return the same name.
                        Console.WriteLine("Highlight :: " + ChapterSearch(TOCHolder, pageno));
                        _coll[i].Chapter = ChapterSearch(TOCHolder, pageno);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Mmg :: " + ex.ToString());
                }
            }

            HighlightListview.ItemsSource = _coll;

            // With the highlight feature off, CP_NO_H marks an empty list; with it on,
            // NoHighlightResult does.
            if (!OfflineModel.Instance.highlightFeautureEnabled)
            {
                if (HighlightListview.Items.Count > 0)
                    CP_NO_H.Visibility = Visibility.Collapsed;
                else
                    CP_NO_H.Visibility = Visibility.Visible;
            }
            else
            {
                if (HighlightListview.Items.Count > 0)
                    NoHighlightResult.Visibility = Visibility.Collapsed;
                else
                    NoHighlightResult.Visibility = Visibility.Visible;
            }

            if (_current_viewer != null)
                _current_viewer.Focus();

        }

        /// <summary>
        /// Each color button shows its own selected image and the normal image on the other six,
        /// sets highlight_color and rebuilds the list. H0 sets 0, which removes the color filter.
        /// </summary>
        private void H0_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 0;
            this.addHighlight();


        }
        /// <summary>
        /// Sets filter index 1, which addHighlight maps to the purple ColorCode.
        /// </summary>
        private void H1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 1;
            this.addHighlight();
        }

        /// <summary>
        /// Sets filter index 2, mapped to light blue.
        /// </summary>
        private void H2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 2;
            this.addHighlight();
        }

        /// <summary>
        /// Sets filter index 3, mapped to light green.
        /// </summary>
        private void H3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 3;
            this.addHighlight();
        }

        /// <summary>
        /// Sets filter index 4, mapped to yellow.
        /// </summary>
        private void H4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 4;
            this.addHighlight();
        }

        /// <summary>
        /// Sets filter index 5, mapped to red.
        /// </summary>
        private void H5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            highlight_color = 5;
            this.addHighlight();
        }
        /// <summary>
        /// Sets filter index 6, which switches addHighlight to the underline field instead of
        /// color_code.
        /// </summary>
        private void H6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            H0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            H1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            H2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            H3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            H4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            H5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            H6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
            highlight_color = 6;
            this.addHighlight();
        }

        /// <summary>
        /// The list is rebuilt on every text change. addHighlight ends by focusing the viewer, so
        /// focus is put back in the search box to let typing continue.
        /// </summary>
        private void SearchHighlight_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.addHighlight();
            SearchHighlight.Focus();
        }
        /// <summary>
        /// The All, My and Public highlight labels only change which label is in the active color;
        /// the list shown does not change.
        /// </summary>
        private void HighlightAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HighlightAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            HighlightPubHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            HighlightMyHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void HighlightMyHighlight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HighlightMyHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            HighlightPubHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            HighlightAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void HighlightPubHighlight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HighlightPubHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            HighlightMyHighlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            HighlightAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }



        #endregion


        #region Bookmark
        /// <summary>
        /// The bookmark filter labels only recolor; none of the three handlers changes the bookmark
        /// list.
        /// </summary>
        private void BkAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void BkMyBookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void BkPubBookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        #endregion



        #region Note
        /// <summary>
        /// Note color buttons follow the highlight pattern: one selected image, Note_color set from
        /// 0 to 6, then addNote rebuilds. N0 clears the color filter.
        /// </summary>
        private void N0_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 0;
            this.addNote();

        }

        /// <summary>
        /// Sets note filter index 1, mapped to purple.
        /// </summary>
        private void N1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 1;
            this.addNote();
        }

        /// <summary>
        /// Sets note filter index 2, mapped to light blue.
        /// </summary>
        private void N2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 2;
            this.addNote();
        }

        /// <summary>
        /// Sets note filter index 3, mapped to light green.
        /// </summary>
        private void N3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 3;
            this.addNote();
        }

        /// <summary>
        /// Sets note filter index 4, mapped to yellow.
        /// </summary>
        private void N4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 4;
            this.addNote();
        }

        /// <summary>
        /// Sets note filter index 5, mapped to red.
        /// </summary>
        private void N5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightnor105.png"));
            Note_color = 5;
            this.addNote();
        }
        /// <summary>
        /// Sets note filter index 6; with no search text addNote then also matches notes whose
        /// underline field reads "underline".
        /// </summary>
        private void N6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
            Note_color = 6;
            this.addNote();
        }

        /// <summary>
        /// A sort change rebuilds only when notes exist.
        /// </summary>
        private void NoteSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PDFViewModel.Instance.PdfNoteArrColl.Count > 0)
                addNote();
        }

        /// <summary>
        /// The My, All and Public note labels only recolor and do not filter the note list.
        /// </summary>
        private void MyNotes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void NoteAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        private void PublicNotes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        }

        /// <summary>
        /// Rebuilds on each keystroke and puts focus back in the box, because addNote focuses the
        /// viewer when it finishes.
        /// </summary>
        private void SearchNote_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.addNote();
            SearchNote.Focus();
        }

        /// <summary>
        /// Deletes the note whose id is in the button's Uid. The command runs first (EditNote when
        /// checkServerdetails is true, DeleteNote otherwise), then annotations with contents
        /// "note#" plus the id are removed from the Tag page and NextPageNo. After that the viewer
        /// redraws, notes reload, the list is rebuilt and noteDeletedEvent fires. Unlike the
        /// highlight delete, annotation removal is not wrapped in a try.
        /// </summary>
        private void NoteDelete_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            PDFNoteCommand notecommand = new PDFNoteCommand();
            notecommand.noteid = System.Convert.ToInt64(b.Uid.ToString());
            bool isNoteExist = notecommand.checkServerdetails();

            if (isNoteExist)
            {
                notecommand.action = PDFNoteEvent.EditNote.Value;
            }
            else
            {
                notecommand.action = PDFNoteEvent.DeleteNote.Value;
            }


            notecommand.execute();


            List<pdftron.PDF.Annot> annotations = new List<pdftron.PDF.Annot>();
            // Tag page and NextPageNo are scanned once each, or once in all when they are equal.
            foreach (int pageNo in new[] { System.Convert.ToInt32(b.Tag.ToString()), (int)((PDFNoteModel)b.DataContext).NextPageNo }.Distinct())
            for (int i = 0; i < _current_doc.GetPage(pageNo).GetNumAnnots(); i++)
            {
                pdftron.PDF.Annot annot = _current_doc.GetPage(pageNo).GetAnnot(i);
                if (!annot.IsValid() || annot.GetFlag(pdftron.PDF.Annot.Flag.e_hidden) || annot.GetType() == pdftron.PDF.Annot.Type.e_Link ||
                       annot.GetType() == pdftron.PDF.Annot.Type.e_Widget ||
                      annot.GetType() == pdftron.PDF.Annot.Type.e_3D || annot.GetType() == pdftron.PDF.Annot.Type.e_Popup
                    )
                {
                    continue;
                }
                string content = annot.GetContents() as string;

                // Exact match on "note#" plus the id; for note id 7 the contents must be "note#7".
                if (content.Equals("note#" + notecommand.noteid.ToString()))
                {
                    annotations.Add(annot);
                }
            }

            // Removal happens after the scan so the page's annotation indices stay stable while
            // scanning.
            foreach (pdftron.PDF.Annot values in annotations)
            {
                pdftron.PDF.Page _current_page = values.GetPage();
                _current_page.AnnotRemove(values);
            }
            _current_viewer.Update();
            ReadInitCommand readInitCommand = new ReadInitCommand();
            readInitCommand.getPDFNotes();
            // DeleteNote redraws from the reloaded notes before subscribers are told through
            // noteDeletedEvent.
            DeleteNote();
            noteDeletedEvent.Invoke();
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                DeleteNoteInsightCall();
            }
        }
        /// <summary>
        /// Stores a NOTEDELETE usage record with the book title as chapter and section, page "0"
        /// and chapter count "0". isbn starts empty, so the test always holds and ISBN13 is the
        /// value sent. The book must be present in BookArrColl for the field reads that follow.
        /// </summary>
        private void DeleteNoteInsightCall()
        {
            Console.WriteLine("Ixbetor CCR5 Events Font Size Changes");
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = ScholarInsightType.NOTEDELETE.Value;            
            DataModel.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = book.ISBN13.ToString();
            DataModel.Isbn = isbn;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = book.published_date_str;
            DataModel.InstitutionId = book.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = DataModel;
            scholarInsightCommand.SetOfflineInsight(DataModel);
        }
        /// <summary>
        /// Each call multiplies zoom by 1.25. For example, 1.0 becomes 1.25, then 1.5625.
        /// </summary>
        public void ZoomIn()
        {
            _current_viewer.SetZoom(_current_viewer.GetZoom() * 1.25);
        }

        /// <summary>
        /// Divides by the same factor, so one ZoomIn followed by one ZoomOut gives back the
        /// starting zoom, apart from floating-point rounding.
        /// </summary>
        public void ZoomOut()
        {
            _current_viewer.SetZoom(_current_viewer.GetZoom() / 1.25);
        }

        /// <summary>
        /// Redraws the note list after a delete, using the Note_color mapping. A color matches only
        /// when note_color equals the mapped value, and search tests only the selected text. Index
        /// 0 sorts ascending by note_id and any other index by PageNo. It does not set Chapter, and
        /// it updates NoNoteResult only when the note feature is on.
        /// </summary>
        public void DeleteNote()
        {
            string color = "";
            switch (this.Note_color)
            {
                case 0:
                    {
                        color = "";
                        break;
                    }
                case 1:
                    {
                        color = ColorCode.purple.Value;
                        break;
                    }

                case 2:
                    {
                        color = ColorCode.lightBlue.Value;
                        break;
                    }

                case 3:
                    {
                        color = ColorCode.lightGreen.Value;
                        break;
                    }
                case 4:
                    {
                        color = ColorCode.yellow.Value;
                        break;
                    }
                case 5:
                    {
                        color = ColorCode.red.Value;
                        break;
                    }
                case 6:
                    {
                        color = ColorCode.underline.Value;
                        break;
                    }
            }

            var notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where false
                           select x;

            // Four cases by whether a color and search text are set; the last keeps every note of
            // the current book.
            if (color != "" && SearchNote.Text == "")
            {
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                          && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                          && x.note_color.Equals(color)
                           select x;
            }
            else if (color == "" && SearchNote.Text != "")
            {
                // Case-insensitive substring match on the trimmed search text within selectedtext
                // only.
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                && x.selectedtext.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                           select x;
            }
            else if (color != "" && SearchNote.Text != "")
            {
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                && x.selectedtext.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                && x.note_color.Equals(color)
                           select x;
            }
            else
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                          && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                           select x;


            // The filtered notes are materialized first, and the sort below then reads from that
            // copy.
            ObservableCollection<PDFNoteModel> notecollection = new ObservableCollection<PDFNoteModel>(notelist);
            var sorted = notecollection.OrderBy(x => false);
            if (NoteSort.SelectedIndex == 0) sorted = notecollection.OrderBy(x => x.note_id);
            else sorted = notecollection.OrderBy(x => x.PageNo);

            notecollection = new ObservableCollection<PDFNoteModel>(sorted);

            for (int i = 0; i < notecollection.Count; i++)
            {
                try
                {
                    if (i % 2 == 0)
                    {
                        notecollection[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        // Underlined notes on even rows get note_color set to the even-row
                        // background value, changing the shared object.
                        if (notecollection[i].underline == "underline")
                            notecollection[i].note_color = "#E8E8E8";
                    }
                    else
                        notecollection[i].backColor = Brushes.White;
                }
                catch { }
            }
            NoteListview.ItemsSource = notecollection;

            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                if (NoteListview.Items.Count > 0)
                    NoNoteResult.Visibility = Visibility.Collapsed;
                else
                    NoNoteResult.Visibility = Visibility.Visible;
            }


            if (_current_viewer != null)
                _current_viewer.Focus();

        }


        /// <summary>
        /// Builds the note list shown on the tab. The color filter matches note_color, or with the
        /// underline choice, notes whose underline field is "underline" in any case. Search matches
        /// selected text or note description, ignoring case. Index 0 shows newest first by note_id;
        /// any other index sorts by PageNo. Rows get stripes and chapter names, and the empty panel
        /// follows the note feature flag.
        /// </summary>
        public void addNote()
        {
            string color = "";
            switch (this.Note_color)
            {
                case 0:
                    {
                        color = "";
                        break;
                    }
                case 1:
                    {
                        color = ColorCode.purple.Value;
                        break;
                    }

                case 2:
                    {
                        color = ColorCode.lightBlue.Value;
                        break;
                    }

                case 3:
                    {
                        color = ColorCode.lightGreen.Value;
                        break;
                    }
                case 4:
                    {
                        color = ColorCode.yellow.Value;
                        break;
                    }
                case 5:
                    {
                        color = ColorCode.red.Value;
                        break;
                    }
                case 6:
                    {
                        color = ColorCode.underline.Value;
                        break;
                    }
            }

            var notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where false
                           select x;

            // Color-only filtering is the one branch that also admits underlined notes when the
            // underline choice is active.
            if (color != "" && SearchNote.Text == "")
            {
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                          && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                          && (x.note_color == color || (color == ColorCode.underline.Value &&  (x.underline.ToLower().Equals("underline"))))
                           select x;
            }
            else if (color == "" && SearchNote.Text != "")
            {
                // Search without color tests both the selected text and the note's own
                // description.
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                && (x.selectedtext.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                || x.note_description.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                           select x;
            }
            else if (color != "" && SearchNote.Text != "")
            {
                // With both color and search text set, color is matched only through note_color,
                // not the underline field.
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                && (x.selectedtext.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                || x.note_description.IndexOf(SearchNote.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                && x.note_color.Equals(color)
                           select x;
            }
            else
                notelist = from x in PDFViewModel.Instance.PdfNoteArrColl
                           where x.user_id == ReaderViewModel.Instance.Book.user_id
                          && x.dams_id == ReaderViewModel.Instance.Book.dams_id && x.site_id == ReaderViewModel.Instance.Book.site_id.ToString()
                           select x;


            ObservableCollection<PDFNoteModel> notecollection = new ObservableCollection<PDFNoteModel>(notelist);
            var sorted = notecollection.OrderBy(x => false);
            if (NoteSort.SelectedIndex == 0) sorted = notecollection.OrderByDescending(x => x.note_id);
            else sorted = notecollection.OrderBy(x => x.PageNo);

            notecollection = new ObservableCollection<PDFNoteModel>(sorted);

            for (int i = 0; i < notecollection.Count; i++)
            {
                try
                {

                    if (i % 2 == 0)
                    {
                        notecollection[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        if (notecollection[i].underline == "underline")
                            notecollection[i].note_color = "#E8E8E8";
                    }

                    else
                        notecollection[i].backColor = Brushes.White;

                    // A page number that fails to convert skips the chapter for that row only.
                    long pageno = System.Convert.ToInt64(notecollection[i].PageNo);

                    if (_current_doc != null)
                    {
                        pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                        Console.WriteLine("Note :: " + ChapterSearch(TOCHolder, pageno));
                        notecollection[i].Chapter = ChapterSearch(TOCHolder, pageno);
                    }
                }
                catch
                {
                }
            }


            // The list is unbound before the new collection is bound, so it starts empty before
            // taking the new rows.
            NoteListview.ItemsSource = null;
            NoteListview.ItemsSource = notecollection;

            // With the note feature off, CP_NO_N marks an empty list; with it on, NoNoteResult
            // does.
            if (!OfflineModel.Instance.noteFeautureEnabled)
            {
                if (NoteListview.Items.Count > 0)
                    CP_NO_N.Visibility = Visibility.Collapsed;
                else
                    CP_NO_N.Visibility = Visibility.Visible;
            }
            else
            {
                if (NoteListview.Items.Count > 0)
                    NoNoteResult.Visibility = Visibility.Collapsed;
                else
                    NoNoteResult.Visibility = Visibility.Visible;

            }


            if (_current_viewer != null)
                _current_viewer.Focus();
        }

        #endregion

        /// <summary>
        /// Runs when a note row's description grid loads. The grid's parent StackPanel must hold
        /// the link grid at index 1, and the grid's first child must be the description TextBlock.
        /// When the laid-out text is taller than 50, the link grid's first child is shown and its
        /// second hidden; otherwise both are hidden.
        /// </summary>
        private void desc_grid_Loaded(object sender, RoutedEventArgs e)
        {
            var gridItem = sender as Grid;
            var parentPanel = gridItem.Parent as StackPanel;
            Grid linkGrid = parentPanel.Children[1] as Grid;
            TextBlock descText = (TextBlock)gridItem.Children[0];
            // ActualHeight is the measured height at load, so the 50 threshold is tested against
            // the rendered text.
            if (descText.ActualHeight > 50)
            {
                linkGrid.Children[0].Visibility = Visibility.Visible;
                linkGrid.Children[1].Visibility = Visibility.Collapsed;
            }
            else
            {
                linkGrid.Children[0].Visibility = Visibility.Collapsed;
                linkGrid.Children[1].Visibility = Visibility.Collapsed;
            }
        }

        private void desc_grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Filters the bookmark list by chapter name, not page or bookmark text. The box text is
        /// used as a case-insensitive regular expression, so "a.c" matches "abc". A pattern that
        /// fails to parse, such as "(", throws on each row and is caught, leaving no rows and
        /// showing NoBookmarkResult. Empty text restores the full BookmarkList and hides the
        /// message.
        /// </summary>
        private void SearchBookmark_TextChanged(object sender, TextChangedEventArgs e)
        {
            ObservableCollection<PDFBookmark> bookmarkCollection = new ObservableCollection<PDFBookmark>();
            bookmarkCollection.Clear();
            if (SearchBookmark.Text != "")
            {
                for (int i = 0; i < BookmarkList.Count; i++)
                {
                    try
                    {
                        // A row with a null Chapter also throws inside IsMatch and is left out by
                        // the catch.
                        if (System.Text.RegularExpressions.Regex.IsMatch(BookmarkList[i].Chapter, SearchBookmark.Text, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            bookmarkCollection.Add(BookmarkList[i]);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                BaseList.ItemsSource = (ObservableCollection<PDFBookmark>)bookmarkCollection;

                if (BaseList.Items.Count > 0)
                    NoBookmarkResult.Visibility = Visibility.Collapsed;
                else
                    NoBookmarkResult.Visibility = Visibility.Visible;
            }

            else
            {
                bookmarkCollection.Clear();
                BaseList.ItemsSource = BookmarkList;
                NoBookmarkResult.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilds the full outline after a search is cleared, using the same locked, queued build
        /// as createTabs. It hides the search message and shows NoTOCResult only when the rebuilt
        /// tree is empty.
        /// </summary>
        private void ClearTocSearch()
        {

            // Clearing runs at once, while the rebuild waits on the dispatcher, so the tree is
            // briefly empty.
            TOC_Tree.Items.Clear();
            this.TOC_Tree.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                _current_doc.Lock();
                pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                if (TOCHolder.IsValid())
                {
                    TOC_Tree.BeginInit();
                    BuildTOC_Tree(TOCHolder, TOC_Tree.Items, width);
                    TOC_Tree.EndInit();

                    NoTOCSearchResult.Visibility = Visibility.Collapsed;
                    if (TOC_Tree.HasItems)
                        NoTOCResult.Visibility = Visibility.Collapsed;
                    else
                        NoTOCResult.Visibility = Visibility.Visible;

                }
                _current_doc.Unlock();
            }));

        }

        #region Toc Search

        private void SearchToc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
            }
        }

        /// <summary>
        /// Runs on every change to the outline search box. Blank or whitespace-only text restores
        /// the full tree through ClearTocSearch. Any other text rebuilds the tree with TOCSearch.
        /// The filter runs in queued work, so it reads the box text at the time the queued action
        /// runs.
        /// </summary>
        private void search()
        {
            if (SearchToc.Text.Trim() == "")
            {
                ClearTocSearch();
            }
            else
            {
                TOC_Tree.Items.Clear();
                this.TOC_Tree.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _current_doc.Lock();
                    pdftron.PDF.Bookmark TOCHolder = _current_doc.GetFirstBookmark();
                    if (TOCHolder.IsValid())
                    {
                        TOC_Tree.BeginInit();
                        TOCSearch(TOCHolder, TOC_Tree.Items, width, SearchToc.Text.Trim());
                        TOC_Tree.EndInit();

                        // NoTOCSearchResult shows when nothing matched, leaving NoTOCResult for
                        // documents with no outline.
                        if (TOC_Tree.HasItems)
                            NoTOCSearchResult.Visibility = Visibility.Collapsed;
                        else
                            NoTOCSearchResult.Visibility = Visibility.Visible;

                    }
                    _current_doc.Unlock();
                }));
            }
        }

        /// <summary>
        /// Clearing the text raises SearchToc_TextChanged, which runs search and restores the full
        /// tree; focus stays in the box for a new query.
        /// </summary>
        private void TOCsearchclose(object sender, RoutedEventArgs e)
        {
            SearchToc.Text = "";
            SearchToc.Focus();
        }

        /// <summary>
        /// Clearing raises SearchHighlight_TextChanged, which rebuilds the highlight list without
        /// the search filter.
        /// </summary>
        private void Highlightsearchclose(object sender, RoutedEventArgs e)
        {
            SearchHighlight.Text = "";
            SearchHighlight.Focus();
        }

        /// <summary>
        /// Clearing raises SearchNote_TextChanged, which rebuilds the note list without the search
        /// filter.
        /// </summary>
        private void NoteSearchclose(object sender, RoutedEventArgs e)
        {
            SearchNote.Text = "";
            SearchNote.Focus();
        }

        private void SearchToc_TextChanged(object sender, TextChangedEventArgs e)
        {
            search();

        }

        #endregion

        /// <summary>
        /// Scrolls the note list one line per wheel event: up for positive Delta, down otherwise.
        /// Handled is set so the default wheel scrolling does not also run. The scroll bar is made
        /// visible on the first wheel use.
        /// </summary>
        private void noteScroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            noteScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            var scrollviewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollviewer.LineUp();
            }
            else
            {
                scrollviewer.LineDown();
            }
            e.Handled = true;
        }

        /// <summary>
        /// A page label's Run text is replaced with the Page_No resource unless the publisher name
        /// equals the Valmera resource, in which case the XAML text stays.
        /// </summary>
        private void ladelData_Loaded(object sender, RoutedEventArgs e)
        {
            var data = sender as System.Windows.Documents.Run;
            if (OfflineModel.Instance.pub_Name != Properties.Resources.Valmera)
            {
                data.Text = Properties.Resources.Page_No;
            }
        }

        /* IxbetorCSR-Event-6 Highlight Delete */
        private void HighlightDeleteInsightCall()
        {
            // Builds a HIGHLIGHTDELETE record with the same fields as the note delete record: book
            // title as chapter and section, page "0", ISBN13 as the ISBN.
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = ScholarInsightType.HIGHLIGHTDELETE.Value;
            DataModel.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = book.ISBN13.ToString();
            DataModel.Isbn = isbn;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = book.published_date_str;
            DataModel.InstitutionId = book.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = DataModel;
            scholarInsightCommand.SetOfflineInsight(DataModel);
        }

        /// <summary>
        /// Records the item-click event named by the caller, with the book title as chapter, page
        /// "0" and the ISBN13 value, since isbn starts empty. bkGoto_Click passes the note,
        /// highlight or bookmark click type.
        /// </summary>
        private void GotoInsightCall(string scholarInsightType)
        {
            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = scholarInsightType;
            DataModel.EventTime = DateConversion.Instance.Millis;
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString()  && x.site_id== ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" ||string.IsNullOrEmpty(isbn)) isbn = book.ISBN13.ToString();
            DataModel.Isbn = isbn;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = book.published_date_str;
            DataModel.InstitutionId = book.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            DataModel.PageNumber = "0";
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = DataModel;
            scholarInsightCommand.SetOfflineInsight(DataModel);
        }

        /// <summary>
        /// Common usage record for tab clicks, outline clicks and deletes under the checked
        /// branding. It differs from GotoInsightCall in taking the type object and in reporting
        /// OfflineModel.gotoPage as the page number.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("CCR Insight Call " + scholarInsightType.Value.ToString());

            ScholarInsightModel DataModel = new ScholarInsightModel();
            DataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            DataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            DataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            DataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            DataModel.Event_type = scholarInsightType.Value;
            DataModel.EventTime = DateConversion.Instance.Millis;
            // The open book must have an entry in BookArrColl; the ISBN and date reads below use
            // the result without a null check.
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = book.ISBN13.ToString();
            DataModel.Isbn = isbn;
            DataModel.TenantId = OfflineModel.Instance.TenantId;
            DataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            DataModel.PublishDate = book.published_date_str;
            DataModel.InstitutionId = book.institution_id;
            DataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            DataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            DataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // The page comes from the model's gotoPage value rather than from the viewer's current
            // page.
            DataModel.PageNumber = OfflineModel.Instance.gotoPage.ToString();
            DataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            DataModel.SearchKeyword = "";
            DataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            DataModel.SessionID = OfflineModel.Instance.SessionId;
            DataModel.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = DataModel;
            scholarInsightCommand.SetOfflineInsight(DataModel);
        }
    }
}

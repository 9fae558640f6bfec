/*
 * Builds the reader's side panel with four tabs (table of contents, notes, bookmarks, highlights),
 * each shown in its own grid, and forwards clicks from the embedded views to the host through its
 * events. The constructor chooses the bookmark view by layout type and applies the theme
 * dictionary. It then reopens the tab named in EPUBModel.Instance.ePubPopOutState and hides tabs
 * or the popout control based on layout, TOC type and publisher branding. Each tab handler,
 * reached by mouse or by Space/Return, raises BookpanelTabEvent, recolors the four labels for the
 * current ePubMode, writes its tab name back to ePubPopOutState and shows only its grid.
 * ModeChange swaps the shared resource dictionary and recolors the labels from whichever view is
 * visible.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.Epub;
using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BookPanel.xaml
    /// </summary>
    public partial class BookPanel : UserControl
    {
        /// <summary>
        /// Set to true by tocView_Loaded.
        /// </summary>
        private bool tocViewLoaded = false;
        /// <summary>
        /// List-style bookmark view, created by updateBookmarkView only for reflowable books; it
        /// stays null for fixed-layout books, which is why ModeChange, UserControl_Loaded and
        /// GetSelectedTextBlock test it for null.
        /// </summary>
        public BookmarkList bookmarkView;
        /// <summary>
        /// Thumbnail bookmark view, used in place of the list for fixed-layout books and null
        /// otherwise.
        /// </summary>
        public BookmarkThumView bookmarkThumbView;

        /// <summary>
        /// Raised with the tab name ("TOC", "NOTE", "BOOKMARK" or "HIGHLIGHT") when a tab is
        /// activated; the tab handlers check it for null before raising it.
        /// </summary>
        public event BookpanelTabEventHandler BookpanelTabEvent;
        /// <summary>
        /// Raised with the sender, args and action string passed up unchanged from the note,
        /// highlight and bookmark views.
        /// </summary>
        public event BookpanelEventHandler BookpanelEvent;
        /// <summary>
        /// Raised when a node in the TOC view is chosen, always with an empty action string.
        /// </summary>
        public event TOCClicked TOCClickedEvent;
        /// <summary>
        /// Raised after the popout image is clicked, once the margin and pop-in flags have been
        /// updated.
        /// </summary>
        public event popoutClicked popoutClickedEvent;


        public BookPanel()
        {
            // InitializeComponent must run first, because every step below uses named XAML
            // elements.
            InitializeComponent();

            // Builds the bookmark view before ModeChange runs, so a list view created here also
            // gets the theme dictionary.
            updateBookmarkView();

            List<NavPoint> tocList = EPUBModel.Instance.tocList;
            
            // Routes clicks from the child views to this panel's own events.
            tocView.TocClickeEvent += tocView_TocClickeEvent;
            highlightView.HihlightClickedEvent += highlightView_HihlightClickedEvent;
            noteView.NoteClickedEvent += noteView_NoteClickedEvent;
            // Initial TOC label color; the tab handler called below replaces it whenever ePubMode
            // is Normal, Sepia or Night.
            TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            // The control is not displayed yet at this point, so GetSelectedTextBlock may find no
            // visible view, and then only the dictionaries are swapped.
            ModeChange();

            // Reopens the tab whose name the tab handlers last stored in ePubPopOutState; an empty
            // or unknown value falls back to the TOC. Null sender and args are passed because the
            // handlers never read them.
            switch (EPUBModel.Instance.ePubPopOutState)
            {
                case "TOC":
                    TOC_MouseLeftButtonDown(null, null);
                    break;
                case "NOTES":
                    Notes_MouseLeftButtonDown(null, null);
                    break;
                case "BOOKMARK":
                    Bookmarks_MouseLeftButtonDown(null, null);
                    break;
                case "HIGHLIGHT":
                    Highlight_MouseLeftButtonDown(null, null);
                    break;
                default:
                    TOC_MouseLeftButtonDown(null, null);
                    break;
            }

            // Fixed-layout books get no notes or highlights tabs.
            updateView(EPUBModel.Instance.isFixLayout);

            // For one publisher branding the popout image is hidden.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
            {
                imgPopout.Visibility = Visibility.Collapsed;
            }
            // Collapses the popout grid and removes the TOC grid's margin only when the TOC type
            // is "adv" and the grid is currently visible.
            if (EPUBModel.Instance.tocType == "adv" && popoutgrid.Visibility == Visibility.Visible)   // dont show popout for advanced epub
            {
                popoutgrid.Visibility = Visibility.Collapsed;
                TocGrid.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                // Every other case shows the popout grid and gives the TOC grid a margin of 10 at
                // top and bottom.
                popoutgrid.Visibility = Visibility.Visible;
                TocGrid.Margin = new Thickness(0, 10, 0, 10);
            }
            // For one publisher branding the notes and highlights labels take branded text, and
            // all four labels use font size 12.5.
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
        /// Rebuilds the bookmark area. It clears BkGrid and adds either a thumbnail view (fixed
        /// layout) or a list view (reflowable), both wired to bookmarkView_BookmarkClickEvent. Each
        /// call creates a new view, and the field for the other kind keeps whatever value it had.
        /// </summary>
        private void updateBookmarkView()
        {
            this.BkGrid.Children.Clear();
            if (EPUBModel.Instance.isFixLayout)
            {
                // In fixed layout the highlight grid is also emptied, which fits with updateView
                // hiding the highlights tab.
                bookmarkThumbView = new BookmarkThumView();
                bookmarkThumbView.HorizontalAlignment = HorizontalAlignment.Center;
                bookmarkThumbView.BookmarkClickEvent += bookmarkView_BookmarkClickEvent;
                // Only the thumbnail view gets a margin of 5.
                bookmarkThumbView.Margin = new Thickness(5);
                this.BkGrid.Children.Add(bookmarkThumbView);
                // Clear higlist list
                this.HighlightGrid.Children.Clear();
            }
            else
            {
                bookmarkView = new BookmarkList();
                bookmarkView.HorizontalAlignment = HorizontalAlignment.Center;
                bookmarkView.BookmarkClickEvent += bookmarkView_BookmarkClickEvent;
                this.BkGrid.Children.Add(bookmarkView);
            }
        }

        /// <summary>
        /// p is the fixed-layout flag: true collapses the Notes and Highlight labels and their
        /// separator lines, false shows them. Each element is null-checked before use.
        /// </summary>
        private void updateView(bool p)
        {
            if (p)
            {
                if (Notes != null) Notes.Visibility = Visibility.Collapsed;
                if (Highlight != null) Highlight.Visibility = Visibility.Collapsed;
                if (noteLine != null) noteLine.Visibility = Visibility.Collapsed;
                if (highlightLine != null) highlightLine.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (Notes != null) Notes.Visibility = Visibility.Visible;
                if (Highlight != null) Highlight.Visibility = Visibility.Visible;
                if (noteLine != null) noteLine.Visibility = Visibility.Visible;
                if (highlightLine != null) highlightLine.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Applies a resource dictionary, by default the one from
        /// ePubResourceChecking.Instance.getResource, to this panel and to the highlight, note and
        /// list bookmark views, then recolors the tab labels. Clearing MergedDictionaries before
        /// adding keeps a single theme dictionary instead of stacking them.
        /// </summary>
        public void ModeChange(ResourceDictionary res = null)
        {
            if (res == null)
            {
                res = ePubResourceChecking.Instance.getResource();
            }
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(res);
            highlightView.Resources.MergedDictionaries.Clear();
            highlightView.Resources.MergedDictionaries.Add(res);
            noteView.Resources.MergedDictionaries.Clear();
            noteView.Resources.MergedDictionaries.Add(res);

            if (bookmarkView != null)
            {
                bookmarkView.Resources.MergedDictionaries.Clear();
                bookmarkView.Resources.MergedDictionaries.Add(res);
            }
            // The TOC view updates its own mode through modeChange and is not given res.
            tocView.modeChange();
            
            // Update view
            try
            {
                // The selected label is inferred from which view is visible; when none is, the
                // labels keep their colors. Any exception while recoloring is ignored, so the
                // dictionary swap above still stands.
                var selectedTextBlock = GetSelectedTextBlock();
                if (selectedTextBlock == null)
                {
                    return;
                }

                // Example: with the highlights view visible, Highlight gets the selected color,
                // and TOC, Notes and Bookmarks get GetNonSelectedColor's value for the current
                // mode.
                var allTextBlocks = new List<TextBlock> { TOC, Highlight, Notes, Bookmarks };
                var nonSelectedTextBlocks = allTextBlocks.Except(new List<TextBlock> { selectedTextBlock }).ToList();

                UpdateViewForecolor(selectedTextBlock, nonSelectedTextBlocks);

            }
            catch
            {

            }
            
        }
  
        /// <summary>
        /// Forwards a note click unchanged; BookpanelEvent is invoked directly, so the host must
        /// subscribe before any note is clicked.
        /// </summary>
        void noteView_NoteClickedEvent(object sender, EventArgs e,string action)
        {
            BookpanelEvent(sender, e, action);
        }

        /// <summary>
        /// Forwards a highlight click unchanged, with the same subscriber requirement as for notes.
        /// </summary>
        void highlightView_HihlightClickedEvent(object sender, EventArgs e,string action)
        {
            BookpanelEvent(sender, e, action);
        }

        /// <summary>
        /// Shared by both bookmark view types, so the host cannot tell list and thumbnail clicks
        /// apart by the event alone.
        /// </summary>
        void bookmarkView_BookmarkClickEvent(object sender, EventArgs e,string action)
        {
            BookpanelEvent(sender, e, action);
        }

        /// <summary>
        /// Passes the tree view's selection change on with an empty action; TOCClickedEvent must
        /// have a subscriber.
        /// </summary>
        void tocView_TocClickeEvent(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
                TOCClickedEvent(sender, e, "");
        }
        /// <summary>
        /// Lets the host fill the TOC tree on demand; this class never calls it itself.
        /// </summary>
        internal void loadToc()
        {
            tocView.loadContent();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tb = sender as TabControl;
           
        }

        /// <summary>
        /// Keyboard path for the TOC tab: Space or Return acts as a click, and other keys do
        /// nothing. Passing null args is fine because the click handler never reads them.
        /// </summary>
        private void TOC_MouseLeftKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                TOC_MouseLeftButtonDown(sender, null);
            }
        }
        
        /// <summary>
        /// Unlike the other three tab handlers, this one has no early return when its grid is
        /// already visible, so clicking the active TOC tab raises BookpanelTabEvent again and
        /// repaints. If ePubMode matches none of the three modes, the label colors are left as they
        /// are.
        /// </summary>
        private void TOC_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            if (BookpanelTabEvent != null)
            {
                BookpanelTabEvent("TOC");
                
            }

            // Unselected labels get the same per-mode colors that GetNonSelectedColor returns,
            // while the selected label always gets the accent color used by UpdateViewForecolor.
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
                Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {

                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
                Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
            // Stored so that the next BookPanel constructor reopens this tab.
            EPUBModel.Instance.ePubPopOutState = "TOC";
            TocGrid.Visibility = Visibility.Visible;
            BkGrid.Visibility = Visibility.Collapsed;
            HighlightGrid.Visibility = Visibility.Collapsed;
            NoteGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Keyboard path for the notes tab, with the same Space/Return rule as the TOC tab.
        /// </summary>
        private void Notes_MouseLeftKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                Notes_MouseLeftButtonDown(sender, null);
            }
        }
        /// <summary>
        /// Public, so the host can open the notes tab directly. It returns early if the notes grid
        /// is already showing, so a repeat click triggers no event, recolor or reload.
        /// </summary>
        public void Notes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (NoteGrid.Visibility == Visibility.Visible)
                return;
            // The event carries "NOTE", while the state stored below is "NOTES", the value the
            // constructor's switch expects.
            if (BookpanelTabEvent != null)
                BookpanelTabEvent("NOTE");

            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
               TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
               TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            } else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
            EPUBModel.Instance.ePubPopOutState = "NOTES";
           BkGrid.Visibility = Visibility.Collapsed;
           TocGrid.Visibility = Visibility.Collapsed;
           NoteGrid.Visibility = Visibility.Visible;
           HighlightGrid.Visibility = Visibility.Collapsed;
            // The note list is reloaded each time the tab opens.
            noteView.loadNoteList();

            //// HYPLIGHT INSIGHT: CCR INSIGHT
           if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
           {
               // For one publisher branding, the opening of the note list is logged through
               // CCRInsightCall.
               CCRInsightCall(ScholarInsightType.NOTELISTCLICK);
           }
        }

        private void Bookmarks_MouseLeftKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                Bookmarks_MouseLeftButtonDown(sender, null);
            }
        }
        /// <summary>
        /// Public entry to the bookmarks tab; it follows the same order as the notes handler:
        /// guard, event, recolor, state, grids, data, insight.
        /// </summary>
        public void Bookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //if Open popup then skip present BOOKMARK popup
            if (BkGrid.Visibility == Visibility.Visible)
                return;

            if (BookpanelTabEvent != null)
                BookpanelTabEvent("BOOKMARK");
            
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
               TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
               TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
                Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
            EPUBModel.Instance.ePubPopOutState = "BOOKMARK";
           BkGrid.Visibility = Visibility.Visible;
           TocGrid.Visibility = Visibility.Collapsed;
           NoteGrid.Visibility = Visibility.Collapsed;
           HighlightGrid.Visibility = Visibility.Collapsed;
            // Raises the GETALLBOOKMARK property-changed notification on BookmarkViewModel each
            // time the tab opens.
            BookmarkViewModel.Instance.RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);

           if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
           {
               // Logs the opening of the bookmark list for the same branding as the notes tab.
               CCRInsightCall(ScholarInsightType.BOOKMARKLISTCLICK);
           }
        }


        /// <summary>
        /// Keyboard path for the highlights tab: Space or Return acts as a click.
        /// </summary>
        private void Highlight_MouseLeftKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Return)
                Highlight_MouseLeftButtonDown(sender, null);
            
        }

        /// <summary>
        /// Public entry to the highlights tab, guarded against re-opening when its grid is already
        /// visible.
        /// </summary>
        public void Highlight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //if Open popup then skip present HIGHLIGHT popup
            if (HighlightGrid.Visibility == Visibility.Visible)
                return;
            if (BookpanelTabEvent != null)
            {
                BookpanelTabEvent("HIGHLIGHT");
            }
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
               TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
               Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                TOC.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Notes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Bookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                Highlight.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#77add9"));
            }
            EPUBModel.Instance.ePubPopOutState = "HIGHLIGHT";
           BkGrid.Visibility = Visibility.Collapsed;
           TocGrid.Visibility = Visibility.Collapsed;
           NoteGrid.Visibility = Visibility.Collapsed;
           HighlightGrid.Visibility = Visibility.Visible;
            // The highlight list is reloaded each time the tab opens.
            highlightView.loadHighlightListData();

           if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
           {
               // Logs the opening of the highlight list for the same branding.
               CCRInsightCall(ScholarInsightType.HIGHLIGHTLISTCLICK);
           }
        }

        /// <summary>
        /// Before raising popoutClickedEvent, raises epubMargin from Medium to Wide when the margin
        /// mode is Wide, and clears isPopIn. Example: mode Wide with margin Medium becomes margin
        /// Wide; any other margin is left unchanged. Any exception, including one thrown by a
        /// handler, is swallowed.
        /// </summary>
        private void imgPopout_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OfflineModel.Instance.ePubMarginMode == ePubMarginModes.Wide.Value
                    && OfflineModel.Instance.epubMargin == ePubMargin.Medium.Value)
                    OfflineModel.Instance.epubMargin = ePubMargin.Wide.Value;
                OfflineModel.Instance.isPopIn = false;

                popoutClickedEvent();
            }
            catch (Exception ex)  
            {
            }

        }

        /// <summary>
        /// Once the tree has loaded, marks it initialized and, if a TOC list exists and the TOC tab
        /// is active, selects the current node.
        /// </summary>
        private void tocView_Loaded(object sender, RoutedEventArgs e)
        {
            tocViewLoaded = true;
            tocView.TOCinitialized = true;
            if (EPUBModel.Instance.tocList != null && EPUBModel.Instance.ePubPopOutState == "TOC")
                tocView.setSelectNode();
        }

        /// <summary>
        /// Sizes the views from the panel's rendered height when Loaded fires, not on later size
        /// changes. Example: ActualHeight 600 gives the TOC view 528 and the highlight, note and
        /// list bookmark views 540; the thumbnail bookmark view is not resized here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tocView.Height = this.ActualHeight - 72;
           highlightView.Height = this.ActualHeight - 60;
           noteView.Height = this.ActualHeight - 60;
            if (bookmarkView != null)
            {
                bookmarkView.Height = this.ActualHeight - 60;
            }
        }

		/// <summary>
		/// Paints the selected label with the accent color and gives each other label its own new
		/// brush from GetNonSelectedColor.
		/// </summary>
		private void UpdateViewForecolor(TextBlock selectedTextBlock, List<TextBlock> nonSelectedTextBlocks)
        {
            Color hexColor = (Color)ColorConverter.ConvertFromString("#77add9");
            selectedTextBlock.Foreground = new SolidColorBrush(hexColor);

            foreach (var nonSelectedTextBlock in nonSelectedTextBlocks)
            {
                nonSelectedTextBlock.Foreground = new SolidColorBrush(GetNonSelectedColor());
            }
            
        }

        /// <summary>
        /// Unselected label color by mode: Sepia and Night each have their own value, and Normal or
        /// any unrecognized mode gets the final default.
        /// </summary>
        private System.Windows.Media.Color GetNonSelectedColor()
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                return (Color)ColorConverter.ConvertFromString("#cc5b23");
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                return (Color)ColorConverter.ConvertFromString("#FFFFFF");
            }

            return (Color)ColorConverter.ConvertFromString("#808080");

        }
        /// <summary>
        /// Checks the views in the order TOC, list bookmarks, thumbnail bookmarks, notes,
        /// highlights and returns the label of the first match, or null. IsVisible is true only
        /// when a view and its ancestors are displayed, while the thumbnail view is tested by its
        /// own Visibility property alone.
        /// </summary>
        private TextBlock GetSelectedTextBlock()
        {
            if (tocView.IsVisible) return TOC;
            if (bookmarkView != null)
            {
                if (bookmarkView.IsVisible)
                {
                    return Bookmarks;
                }
            }
            if (bookmarkThumbView != null)
            {
                if (bookmarkThumbView.Visibility == Visibility.Visible)
                {
                    return Bookmarks;
                }
            }
            if (noteView.IsVisible) return Notes;
            if (highlightView.IsVisible) return Highlight;
            return null;
        }

         /// <summary>
         /// Builds an insight record for a list-tab click from the open book, its matching shelf
         /// entry, the first account and session values, then hands it to ScholarInsightCommand
         /// through SetOfflineInsight. The event comes from scholarInsightType, while MetricType is
         /// always ITEMREQUEST.
         /// </summary>
         void CCRInsightCall(ScholarInsightType scholarInsightType)
         {
             // CompleteLog - Creating request model
             ScholarInsightModel scholarInsightModel = new ScholarInsightModel();

             scholarInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
             scholarInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
             scholarInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
             scholarInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
             scholarInsightModel.Event_type = scholarInsightType.Value;
             scholarInsightModel.EventTime = DateConversion.Instance.Millis;
             // The shelf entry is matched on dams_id, compared as a string, and on site_id; the
             // ISBN, publish date and institution are taken from it.
             BSBookModel isbnBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
             string isbn = "";
             // Because isbn starts empty, the value always comes from the matched entry's ISBN13.
             if (isbn == "0" || String.IsNullOrEmpty(isbn)) isbn = isbnBook.ISBN13.ToString();
             scholarInsightModel.Isbn = isbn;
             scholarInsightModel.TenantId = OfflineModel.Instance.TenantId; //TENANT ID (SITE ID)
             scholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;//PUBLISHER ID (TENANT)
             scholarInsightModel.PublishDate = isbnBook.published_date_str;
             scholarInsightModel.InstitutionId = isbnBook.institution_id;
             // The user type is read from the first account in BookShelfViewModel.
             scholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
             // The chapter and section titles both take the book title, and the page number comes
             // from OfflineModel.gotoPage.
             scholarInsightModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
             scholarInsightModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
             scholarInsightModel.PageNumber = OfflineModel.Instance.gotoPage.ToString();
             scholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
             scholarInsightModel.SearchKeyword = "";


             scholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;

             scholarInsightModel.SessionID = OfflineModel.Instance.SessionId;
             // The chapter count is sent as "0" and the search keyword as empty, since a tab click
             // involves neither.
             scholarInsightModel.ChapterCount = "0";

             // CompleteLog - Implementing interface in command and transferring the request model to the command
             ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
             // The same model is set as DataModel and passed to SetOfflineInsight.
             scholarInsightCommand.DataModel = scholarInsightModel;
             scholarInsightCommand.SetOfflineInsight(scholarInsightModel);
         }

        /// <summary>
        /// Signatures for the panel's events; action carries either the string forwarded from a
        /// child view or the tab name.
        /// </summary>
        public delegate void BookpanelEventHandler(object sender, EventArgs e, string action);
        public delegate void BookpanelTabEventHandler(string action);
        public delegate void TOCClicked(object sender, RoutedPropertyChangedEventArgs<object> e, string action);
        public delegate void popoutClicked();
    }
}

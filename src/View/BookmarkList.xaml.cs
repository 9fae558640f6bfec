/*
 * Code-behind for a WPF bookmark panel that lists the current book's bookmarks from the shared
 * bookmark view model, sorted by the bkSort choice and optionally filtered by the search box.
 * Whenever the view model raises PropertyChanged, the list is rebound and loadBookmark recomputes
 * each item's row colour, displayed location and title before binding a freshly sorted sequence.
 * UI elements are touched through Application.Current.Dispatcher.Invoke, while the bookmark items
 * themselves are rewritten in place. A button inside a row resolves its ListViewItem, selects it,
 * sets the page offset from the bookmark's stored fraction, raises BookmarkClickEvent with the
 * button's name, and may then record a usage event. The mode-specific style dictionary is swapped
 * by modeChange, and the three tab handlers only recolour tab text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using System.ComponentModel;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BookmarkList.xaml
    /// </summary>
    public partial class BookmarkList : UserControl
    {
        /// <summary>
        /// Raised by Clicked after the target row is selected and the page offset is set;
        /// subscribers get the list control as sender and the clicked button's Name as the action.
        /// </summary>
        public event BookmarkClickedEventHandler BookmarkClickEvent;

        /// <summary>
        /// Holds the sender of the last SelectionChanged, i.e. the list control itself rather than
        /// the selected bookmark; it stays null until a selection change has happened.
        /// </summary>
        private object listSelectedObj = null; 

        /// <summary>
        /// The action string is the Name of the button that was clicked, which Clicked also uses to
        /// choose between the item-click and delete usage events.
        /// </summary>
        public delegate void BookmarkClickedEventHandler(object sender, EventArgs e, string action);

        public BookmarkList()
        {
            InitializeComponent();
            // The view model is a shared singleton, so this handler fires for property changes
            // raised anywhere in the app, possibly from a non-UI thread.
            BookmarkViewModel.Instance.PropertyChanged += Instance_PropertyChanged;
            BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            // The merged dictionaries are cleared before adding, so only this dictionary supplies
            // the control's styles until modeChange replaces it.
            ResourceDictionary dict = ePubResourceChecking.Instance.getResource();
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);
            // The privacy element is shown or collapsed once here from the model flag; later
            // changes to the flag are not picked up by this control.
            if (OfflineModel.Instance.privacyEnabled)
                bkPrivacy.Visibility = Visibility.Visible;
            else
                bkPrivacy.Visibility = Visibility.Collapsed;
        }

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Invoke is synchronous, so the list has been rebound before loadBookmark runs
                // below; any exception inside it is swallowed by the empty catch.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    if (OfflineModel.Instance.bookmarkFeautureEnabled)
                    {
                        if (BookmarkViewModel.Instance.BookmarkArrColl.Count > 0)
                            NoEpubResult.Visibility = Visibility.Collapsed;
                        else
                            NoEpubResult.Visibility = Visibility.Visible;
                    }
                    // The final order is decided by bkSort: index 0 puts the highest bookmarkid
                    // first, any other index sorts by chapter_number ascending. The query is
                    // deferred, so it enumerates the collection when the list binds.
                    var sortedBookmarks = BookmarkViewModel.Instance.BookmarkArrColl.OrderByDescending(c => c.bookmarkid);
                    if (bkSort.SelectedIndex == 0)
                        sortedBookmarks = sortedBookmarks.OrderByDescending(c => c.bookmarkid);
                    else
                        sortedBookmarks = sortedBookmarks.OrderBy(c => c.chapter_number);
                    bmkListBox.DataContext = sortedBookmarks;
                }));
            }
            catch { }
            // Runs on whatever thread raised PropertyChanged; loadBookmark marshals its own UI
            // writes to the dispatcher.
            loadBookmark();
        }

        private void bmkListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listSelectedObj = sender;
        }

        private void Clicked(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            // Buttons live inside the row template, so the visual tree is walked upward to reach
            // the row that contains this button.
            DependencyObject DpObj = findParentTreeItem(btn, typeof(ListViewItem));
            if (DpObj != null)
            {
                ListViewItem lstitm = DpObj as ListViewItem;
                // Selecting the row raises bmkListBox_SelectionChanged when the row was not
                // already selected, so listSelectedObj is set before the event is raised below.
                lstitm.IsSelected = true;
            }

            if (BookmarkClickEvent != null)
            {
                var data = (Bookmark)((DpObj as ListViewItem).Content);
                try
                {
                    if (OfflineModel.Instance.epubPageList.Count > 0)
                    {
                        // chapter_number is 1-based while epubPageList is 0-based; chapter 3 reads
                        // epubPageList[2]. The offset is only updated when page counts are known,
                        // and parse or index errors leave it unchanged.
                        var totalBkPages = OfflineModel.Instance.epubPageList[int.Parse(data.chapter_number.ToString()) - 1];
                        // The part of act_bkmark before the first '|' is a percentage through the
                        // chapter. With "40|..." and a 25-page chapter, 25 × 0.40 = 10,
                        // Math.Ceiling keeps 10, and EPubPageOffset becomes 10.
                        double chapterFraction = double.Parse(data.act_bkmark.Split('|')[0]) / 100;

                        OfflineModel.Instance.EPubPageOffset = (int)Math.Ceiling(totalBkPages * chapterFraction);
                    }
                }
                catch (Exception) { }

                BookmarkClickEvent(listSelectedObj, e, btn.Name);

                 // Usage events are only recorded when the branding matches the Ixbetor_eBooks
                 // resource string, and only after the event handlers have run.
                 if(OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {                    
                    // An empty name or "gotoPage" counts as opening the bookmark; any other button
                    // name is recorded as a delete.
                    if (btn.Name == "" || btn.Name == "gotoPage")
                    {
                        BookmarkItemInsightCall();
                    }
                    else
                    {                        
                        BookmarkDeleteInsightCall();
                    }
                }
                
                
            }
        }

        /// <summary>
        /// Walks up VisualTreeHelper parents until one's runtime type name equals ParentType.Name.
        /// The match is on the short name only, so a subclass with a different name is not matched.
        /// </summary>
        private DependencyObject findParentTreeItem(DependencyObject CurrentControl, Type ParentType)
        {
            bool bContinue = true;
            while (bContinue)
            {
                DependencyObject CurrentControlParent = VisualTreeHelper.GetParent(CurrentControl);

                string strControlName = ParentType.Name;

                if (CurrentControlParent == null)
                {
                    // Reaching the top of the tree without a match breaks into an attached
                    // debugger, then the loop ends and null is returned.
                    System.Diagnostics.Debugger.Break();
                    bContinue = false;
                }
                else
                {
                    if (CurrentControlParent.GetType().Name == strControlName)
                    {
                        return CurrentControlParent;
                    }
                    else
                    {
                        CurrentControl = CurrentControlParent;
                        continue;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Only reflowable books get a per-mode style; for fixed-layout books the current
        /// dictionaries are left as they are.
        /// </summary>
        public void modeChange()
        {
            if (!EPUBModel.Instance.isFixLayout)
            {
                ResourceDictionary dict = null;
                if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                {
                    dict = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchStyle.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                }
                else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                {
                    dict = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchSepiaStyle.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                }
                else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                {
                    dict = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchNightStyle.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                }
                // Clearing first means only the dictionary for the current mode is merged.
                this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(dict);
            }
        }

        /// <summary>
        /// Refreshes the empty-state message, row colours, locations and titles of every bookmark,
        /// then rebinds the sorted list.
        /// </summary>
        public void loadBookmark()
        {
            if (!OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                // When the bookmark feature is off, the CP_NO_B message is used instead of
                // NoEpubResult. This write is marshalled to the dispatcher.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    CP_NO_B.Visibility = BookmarkViewModel.Instance.BookmarkArrColl.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                    NoEpubResult.Visibility = BookmarkViewModel.Instance.BookmarkArrColl.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
            // Rows alternate shades: even indices get the first shade for the mode and odd indices
            // the second. If ePubMode matches none of the three modes, backColor keeps its earlier
            // value.
            for (int i = 0; i < BookmarkViewModel.Instance.BookmarkArrColl.Count; i++)
            {
                if (i % 2 == 0)
                {
                    Console.WriteLine(OfflineModel.Instance.ePubMode);
                    if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9E0A7"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1A1A"));
                }
                else
                {
                    if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = Brushes.White;
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9ECCF"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                        BookmarkViewModel.Instance.BookmarkArrColl[i].backColor = Brushes.Black;
                }
            }

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The list shows nothing while the loop below rewrites location and title on the
                // bound items; a new sorted sequence is bound at the end.
                bmkListBox.DataContext = null;
            }));
             var sortedBookmarks = BookmarkViewModel.Instance.BookmarkArrColl.OrderByDescending(c => c.bookmarkid);
            foreach (var item in BookmarkViewModel.Instance.BookmarkArrColl)
            {
                // In swipe mode the location is a page number across the whole book; otherwise it
                // is just the chapter number.
                if (OfflineModel.Instance.epubSwipeMode)
                {
                    try
                    {
                        int prevPages = 0;
                        // Sums the page counts of all chapters before this one. With epubPageList
                        // [10, 20, 25] and chapter 3, prevPages = 10 + 20 = 30.
                        for (int i = 0; i < item.chapter_number - 1; i++)
                        {
                            if (OfflineModel.Instance.epubPageList.Count > 0)
                            {
                                prevPages = prevPages + OfflineModel.Instance.epubPageList[i];
                            }
                        }
                        // Any exception in this block (missing page counts, a bad chapter number
                        // or a non-numeric fraction) is swallowed, and the item keeps its previous
                        // location.
                        int totalBkPages = OfflineModel.Instance.epubPageList[int.Parse(item.chapter_number.ToString()) - 1];
                        var parts = item.act_bkmark.Split('|');
                        // A bookmark string without '|' has no stored fraction, so the chapter
                        // number is shown instead of a page.
                        if(parts.Length == 1)
                        {
                            item.location = item.chapter_number.ToString(); ;
                        }
                        else
                        {
                            var chapterFraction = double.Parse(item.act_bkmark.Split('|')[0]) / 100;
                            // Continuing the example, "40|..." in chapter 3 gives 30 + ceil(25 ×
                            // 0.40) = 30 + 10, so location becomes "40".
                            item.location = (prevPages + (int)Math.Ceiling(totalBkPages * chapterFraction)).ToString();
                        }

                    }
                    catch { }
                }
                else
                {
                    item.location = item.chapter_number.ToString();
                }
                if(item.bookmarktitle != null)
                {
                    // Removes line breaks from the title in place on the shared item, so the
                    // stored title changes, not just its display.
                    item.bookmarktitle = item.bookmarktitle.Replace("\n", "");
                }
            }
            // bkSort is read on the dispatcher thread because this method may be running
            // elsewhere.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                if (bkSort.SelectedIndex == 0)
                    sortedBookmarks = sortedBookmarks.OrderByDescending(c => c.bookmarkid);
                else
                    sortedBookmarks = sortedBookmarks.OrderBy(c => c.chapter_number);
                bmkListBox.DataContext = sortedBookmarks;
            }));
        }

        //SeachBookMark
        private void BookmarkSearch()
        {
            ObservableCollection<Bookmark> al = new ObservableCollection<Bookmark>();

            // Matching is case-insensitive, and leading and trailing spaces in the search box are
            // ignored. An empty box matches every bookmark. A bookmark with a null title is
            // matched as an empty title.
            var textSearch = from x in BookmarkViewModel.Instance.BookmarkArrColl
                             where (x.bookmarktitle ?? "").IndexOf(SearchBookmark.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0
                             select x;

            // The same sort rule as the other bindings: index 0 is newest bookmarkid first, any
            // other index is ascending chapter_number.
            if (bkSort.SelectedIndex == 0)
                textSearch = textSearch.OrderByDescending(c => c.bookmarkid);
            else
                textSearch = textSearch.OrderBy(c => c.chapter_number);

            // The filtered result is copied into a new collection, so later changes to the view
            // model's collection do not show until the next search or reload.
            foreach (Bookmark bm in textSearch)
                al.Add(bm);
            bmkListBox.DataContext = al;
        }

        /// <summary>
        /// The tab handlers only recolour tab text: the selected tab gets the accent colour and the
        /// others a mode-specific colour. The bound list is not filtered. If ePubMode matches none
        /// of the modes, nothing changes.
        /// </summary>
        private void BkAll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        private void BkMyBookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        private void BkPubBookmarks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                BkAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                BkMyBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                BkPubBookmarks.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
        }

        private void bkSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only once the control has loaded does a sort change rerun the search and rebind the
            // list.
            if (IsLoaded)
                BookmarkSearch();
        }

        private void SearchBookmark_TextChanged(object sender, TextChangedEventArgs e)
        {
            BookmarkSearch();
        }
        /// <summary>
        /// Records an item-click usage event for the open book. The book is looked up in the
        /// bookshelf by dams_id, compared as a string, and by site_id, and its ISBN13, publish date
        /// and institution fill the record.
        /// </summary>
        private void BookmarkItemInsightCall()
        {
            ScholarInsightModel scholarInsight = new ScholarInsightModel();
            scholarInsight.DamsId = ReaderViewModel.Instance.Book.dams_id;
            scholarInsight.UserId = ReaderViewModel.Instance.Book.user_id;
            scholarInsight.SiteId = ReaderViewModel.Instance.Book.site_id;
            scholarInsight.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            scholarInsight.Event_type = ScholarInsightType.BOOKMARKITEMCLICK.Value;
            scholarInsight.EventTime = DateConversion.Instance.Millis;
            BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            // ISBN starts empty, so the check below always passes and the value always comes from
            // the matched book's ISBN13.
            string ISBN = "";
            //to get isbn code for the corressponding dams
            if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                ISBN=book.ISBN13.ToString();
            scholarInsight.Isbn = ISBN;
            scholarInsight.TenantId = OfflineModel.Instance.TenantId;
            scholarInsight.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            scholarInsight.PublishDate = book.published_date_str;
            scholarInsight.InstitutionId = book.institution_id;
            // The user type is taken from the first account in the bookshelf view model.
            scholarInsight.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            scholarInsight.ChapterTitle = ReaderViewModel.Instance.Book.title;
            scholarInsight.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // Page number and chapter count are fixed at "0", and both title fields get the book's
            // title.
            scholarInsight.PageNumber = "0";
            scholarInsight.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            scholarInsight.SearchKeyword = "";
            scholarInsight.AppUUID = ReaderViewModel.Instance.encryptKey;
            scholarInsight.SessionID = OfflineModel.Instance.SessionId;
            scholarInsight.ChapterCount = "0";
            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = scholarInsight;
            // The record goes through SetOfflineInsight after being assigned as the command's
            // DataModel.
            command.SetOfflineInsight(scholarInsight);

        }

        /// <summary>
        /// Builds the same record as BookmarkItemInsightCall with the delete event type, but
        /// returns without recording anything when no bookshelf book matches.
        /// </summary>
        private void BookmarkDeleteInsightCall()
        {
            ScholarInsightModel scholarInsight = new ScholarInsightModel();
            scholarInsight.DamsId = ReaderViewModel.Instance.Book.dams_id;
            scholarInsight.UserId = ReaderViewModel.Instance.Book.user_id;
            scholarInsight.SiteId = ReaderViewModel.Instance.Book.site_id;
            scholarInsight.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            scholarInsight.Event_type = ScholarInsightType.BOOKMARKDELETE.Value;
            scholarInsight.EventTime = DateConversion.Instance.Millis;
            BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            if (book == null)
                return;
            string ISBN = "";
            //to get isbn code for the corressponding dams
            if (ISBN == "0" || String.IsNullOrEmpty(ISBN))
                ISBN = book.ISBN13.ToString();

            scholarInsight.Isbn = ISBN;
            scholarInsight.TenantId = OfflineModel.Instance.TenantId;
            scholarInsight.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            scholarInsight.PublishDate = book.published_date_str;
            scholarInsight.InstitutionId = book.institution_id;
            scholarInsight.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            scholarInsight.ChapterTitle = ReaderViewModel.Instance.Book.title;
            scholarInsight.SectitonTitle = ReaderViewModel.Instance.Book.title;
            scholarInsight.PageNumber = "0";
            scholarInsight.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            scholarInsight.SearchKeyword = "";
            scholarInsight.AppUUID = ReaderViewModel.Instance.encryptKey;
            scholarInsight.SessionID = OfflineModel.Instance.SessionId;
            scholarInsight.ChapterCount = "0";
            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = scholarInsight;
            // The metric type here is the same item-request value used for the item-click event.
            command.SetOfflineInsight(scholarInsight);
        }
    }
}

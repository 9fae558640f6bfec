/*
 * Drives the side panel of the reader's bookshelf screen: fixed shelves (all or downloaded books,
 * videos, reading now), a publisher account list and a list of custom shelves. The constructor
 * subscribes to the two view-model singletons, so their PropertyChanged notifications rebuild the
 * account and custom-shelf panels and refresh the book counts. Choosing an entry in any of the
 * three lists clears the selection in the others, resets the pagination window, records the choice
 * in OfflineModel and asks BooksViewModel for the matching books. GetBooks_Click leaves the
 * shelves for the Get Books page, which loads the publisher list through GetBooksCommand.
 */
namespace WinOfflineReader.View { using System; using System.Collections.Generic; using System.Linq; using System.Windows; using System.Windows.Controls; using System.Windows.Data; using System.Windows.Documents; using System.Windows.Input; using System.Windows.Media; using System.Windows.Media.Imaging; using System.Windows.Navigation; using System.Windows.Shapes; using System.Collections.ObjectModel; using Model; using ViewModel; using System.ComponentModel; using System.Diagnostics; using System.Windows.Automation; using System.Collections.Specialized; using Managers; using System.Globalization;
    using System.Windows.Threading; using WinOfflineReader.Enum; using Commands; /// <summary> 
    /// Interaction logic for ShelvesView.xaml 
    /// </summary> 
    public partial class ShelvesView : UserControl { private AddShlefModel shelfItem; public BSAddshelf addShelfView; public ShelvesPublisherListView RetailLogin; private ShelvesPublisherListView InstitutionalLogin; public static readonly RoutedEvent LoginScreenEvent = EventManager.RegisterRoutedEvent("LoginScreen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShelvesView)); public event GetBooksClickedEventHandler GetBooksClickedEvent; private static ShelvesView _instance = null; private delegate void EmptyDelegate(); private Boolean startup = true; ObservableCollection<AccountModel> acc = new ObservableCollection<AccountModel>(); private int shelfIndex = -1; private Boolean shelvesListInt = true; public ShelvesView() { InitializeComponent();
            // The video shelf is hidden for ZalmeLio, or when videoShelfVisibility is off.
            if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value || !OfflineModel.Instance.videoShelfVisibility)
                videoItem.Visibility = Visibility.Collapsed;
            // Assigning _instance here makes the control built from XAML the one that Instance
            // returns, and each later construction replaces it. BookShelfViewModel notifications
            // rebuild the account and custom-shelf panels, while BooksViewModel notifications only
            // refresh the counts.
            _instance = this; BookShelfViewModel.Instance.PropertyChanged += new PropertyChangedEventHandler(Instance_PropertyChanged);
            BooksViewModel.Instance.PropertyChanged += new PropertyChangedEventHandler(BooksViewModel_Instance_PropertyChanged);
            // Branding other than ZalmeLio shows the publisher logo from pub_Logo (relative or
            // absolute URI), shrinks the get-books row to 8 and labels the main shelf as Books.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.ZalmeLio.Value) { logo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(OfflineModel.Instance.pub_Logo, UriKind.RelativeOrAbsolute)); 
                // Valmera branding also makes the logo visible and tightens the fonts and margins
                // of the count labels.
                getBookRow.Height = new GridLength(8); bookLabel.Content = Properties.Resources.Books; } if (OfflineModel.Instance.publisher_branding == Properties.Resources.Valmera) { logo.Visibility = Visibility.Visible; 
                bookCount.FontSize = 12; bookCount.Margin = new Thickness(-5, 0, 0, -1); ReadingNow.FontSize = 12; 
                ReadingNow.Margin = new Thickness(-5, 0, 0, -2); logo.Margin = new Thickness(0, 0, 0, 5); } Version.Visibility = Visibility.Visible; 
            // Instance builds a control only when none exists yet, so normally it returns the one
            // created from XAML.
            Version.Text = Properties.Resources.Reader_Version + " " + Constants.version; } public static ShelvesView Instance {
            get { // instance initialization 
                if (_instance == null) { _instance = new ShelvesView(); } return _instance; } } public void bookCountShow() {
            // Counts are written on the UI thread through a synchronous Invoke, so the caller
            // waits until the labels are updated.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
     new Action(
         delegate {
             // Before the control is loaded, nothing is written, and the counts appear only on a
             // later notification.
             if (this.IsLoaded) {
                 var selected = BooksViewModel.instance.AllBookList.Where(x => x.readerStatus.Equals(BookDownloadStatus.DOWNLOADING.Value)); ObservableCollection<BSBookModel> observableCollection = new ObservableCollection<BSBookModel>(selected);
                 // While a search is active on the shelf being counted, the label shows the view
                 // model's filtered count; otherwise it shows the total from DBQueryManager. Under
                 // ZalmeLio the main label counts downloaded books, and other brandings show
                 // AllBooksCount and also set its automation name.
                 if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value) 
                 { if (!String.IsNullOrEmpty(OfflineModel.Instance.SearchContent) && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value) bookCount.Content = "(" + BooksViewModel.instance.AllBooksCount.ToString() + ")"; else bookCount.Content = "(" + DBQueryManager.Instance.BSGetDowloadedBooksCount().ToString() + ")"; } else { bookCount.Content = "(" + BooksViewModel.Instance.AllBooksCount.ToString() + ")";
                     // Automation names join a prefix, the count in parentheses, a period and the
                     // arrow-key hint. The reading-now and video names below always use the
                     // database counts, even when the label shows a filtered count.
                     bookItem.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_ShelvesBooks + " (" + BooksViewModel.Instance.AllBooksCount.ToString() + ")." + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey); 
                 } if (!String.IsNullOrEmpty(OfflineModel.Instance.SearchContent) && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value) ReadingNow.Content = "(" + BooksViewModel.Instance.ReadingNowCount.ToString() + ")"; else ReadingNow.Content = "(" + DBQueryManager.Instance.BSGetReadingNowCount().ToString() + ")"; readingItem.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_ShelvesReading + " (" + DBQueryManager.Instance.BSGetReadingNowCount().ToString() + ")." + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey); if (!String.IsNullOrEmpty(OfflineModel.Instance.SearchContent) && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value) VideoBook.Content = "(" + BooksViewModel.Instance.VideoBookCount.ToString() + ")"; else VideoBook.Content = "(" + DBQueryManager.Instance.BSGetVideoBookCount().ToString() + ")"; videoItem.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_ShelvesVideos + " (" + DBQueryManager.Instance.BSGetVideoBookCount().ToString() + ")." + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey); } })); } private void BooksViewModel_Instance_PropertyChanged(Object sender, PropertyChangedEventArgs e) { bookCountShow(); } private void Instance_PropertyChanged(Object sender, PropertyChangedEventArgs e) {
            // Both panels are rebuilt synchronously on the UI thread, because the notification may
            // come from another thread.
            System.Windows.Application.Current.Dispatcher.
                Invoke(DispatcherPriority.Normal,
         new Action(
             delegate
             {
                 // The NORMAL property name rebuilds the publisher account list; any other
                 // property name rebuilds the custom-shelf list.
                 if (e.PropertyName == AccountTypeEvent.NORMAL.Value)
                 {
                     // The panel is cleared first so that repeated notifications do not stack
                     // entries. Within this class, RetailLogin is assigned only here: under
                     // ZalmeLio with at least one account. Otherwise it stays null.
                     PublisherView.Children.Clear(); if (BookShelfViewModel.Instance.AccountsNor.Count > 0)
                     { if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value) { RetailLogin = new ShelvesPublisherListView(); RetailLogin.Name = "Retail"; RetailLogin.Cursor = Cursors.Hand; RetailLogin.DataContext = BookShelfViewModel.Instance.AccountsNor; RetailLogin.PublisherListViewClickedEvent += PublisherListViewClickedEventHandler; PublisherView.Children.Add(RetailLogin); } }
                 }
                 else
                 {
                     // A fresh BSAddshelf with the Add Shelf header replaces the old one each
                     // time, so references to the previous addShelfView and its edList selection
                     // are lost.
                     ShelveView.Children.Clear(); addShelfView = new BSAddshelf(); addShelfView.AddshelfListViewClickedEvent += addShelfView_AddshelfListViewClickedEvent; addShelfView.setHeader(Properties.Resources.Add_Shelf); addShelfView.Cursor = Cursors.Hand; ShelveView.Children.Add(addShelfView); if (BookShelfViewModel.Instance.AddShelfColl.Count > 0) {
                         Console.WriteLine("::Place AddShelfColl::");
                         ObservableCollection<AddShlefModel> adShelfArr = BookShelfViewModel.Instance.AddShelfColl; ObservableCollection<AddShlefModel> tempArr = new ObservableCollection<AddShlefModel>();
                         // Each shelf is copied into a new AddShlefModel whose AccessibilityText
                         // joins the custom-shelf prefix, title, book count, ". " and the
                         // arrow-key hint. The copies become the DataContext, and the source
                         // collection is left unchanged.
                         for (int j = 0; j < adShelfArr.Count; j++) { AddShlefModel addShlefModel = adShelfArr[j]; String accessibilityText = AccessibilityViewModel.Instance.BSA_ShelvesCustomShelf + addShlefModel.AddShelfTitle + addShlefModel.AddShelfBookCount + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey; tempArr.Add(new AddShlefModel { AddShelfTitle = addShlefModel.AddShelfTitle, AddShelfBookCount = addShlefModel.AddShelfBookCount, AddShelfId = addShlefModel.AddShelfId, DuplicateCount = addShlefModel.DuplicateCount, AccessibilityText = accessibilityText }); } addShelfView.DataContext = tempArr;
                     }
                         // The last custom-shelf index is restored only when no fixed shelf is
                         // selected; shelfIndex starts at -1, which leaves nothing selected.
                         if (addShelfView.edList.SelectedIndex != shelfIndex && shelvesList.SelectedIndex == -1) addShelfView.edList.SelectedIndex = shelfIndex;
                 }
             }));
        }
        private void PublisherListViewClickedEventHandler(object sender, EventArgs e, string type)
        {
            // The selected account is copied into the single-entry acc collection, which becomes
            // curAccount. The custom-shelf handler assigns the same acc later, so shelf browsing
            // keeps the last chosen account. The pagination window is reset before the books load.
            BSToolBar.Instance.SearchTextBox.Text = ""; OfflineModel.Instance.SearchContent = ""; Keyboard.ClearFocus(); AccountModel account = (sender as ListBox).SelectedItem as AccountModel; if (RetailLogin.publisherList.SelectedIndex == -1) { 
            } else { acc.Clear(); if (account != null) { OfflineModel.Instance.bookHeader = account.publishername; acc.Add(new AccountModel() { publishername = account.publishername, site_logo = account.site_logo, site_id = account.site_id, auth_message = account.auth_message, user_id = account.user_id, auth_status = account.auth_status, encryption_id = account.encryption_id, firstname = account.firstname, last_auth_date = account.last_auth_date, lastname = account.lastname, last_sync_date = account.last_sync_date, password = account.password, site_status = account.site_status, site_url = account.site_url, sync_message = account.sync_message, sync_status = account.sync_status, username = account.username, usertype = account.usertype, subscript = account.subscript }); } resertBookShelfPagination(); BookShelfViewModel.Instance.curAccount = acc; if (OfflineModel.Instance.sortKey != null) Console.WriteLine(OfflineModel.Instance.sortKey.ToString()); OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value;
                // Only the list that raised the click keeps its selection, and its index is stored
                // as currentShelfIndex, while the other lists are set to -1.
                if (type == "Retail") {
                    if (RetailLogin != null) { if (RetailLogin.publisherList.SelectedIndex > -1) { OfflineModel.Instance.currentShelfIndex = RetailLogin.publisherList.SelectedIndex; if (InstitutionalLogin != null) { InstitutionalLogin.publisherList.SelectedIndex = -1; } if (addShelfView != null) { addShelfView.edList.SelectedIndex = -1; }
                        if (shelvesList != null) { shelvesList.SelectedIndex = -1; } } }
                } else if (type == "Inst") { if (InstitutionalLogin.publisherList.SelectedIndex > -1) { OfflineModel.Instance.currentShelfIndex = InstitutionalLogin.publisherList.SelectedIndex; if (RetailLogin != null) { RetailLogin.publisherList.SelectedIndex = -1; } if (addShelfView != null) { addShelfView.edList.SelectedIndex = -1; } if (shelvesList != null) { shelvesList.SelectedIndex = -1; } } }
                // Books load only when an account was selected; the ShelvesEvent is set before
                // GetBooks so the view model and the count logic see the publisher shelf.
                if (account != null) { OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value; BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, account); BSShelvesBookPanelView.Instance.loadPaginationView(false); }
            } }
        /// <summary>
        /// Selects a publisher by index when the account list exists; otherwise nothing happens.
        /// </summary>
        public void PublishershelfSelection(int index)
        {
            if (RetailLogin != null)
            {
                RetailLogin.publisherList.SelectedIndex = index;
            }
        }
        /// <summary>
        /// Selects a custom shelf by index after clearing the publisher and fixed-shelf selections.
        /// addShelfView must already have been built by a custom-shelf notification.
        /// </summary>
        public void shelfSelection(int index)
        {
            if (RetailLogin != null) RetailLogin.publisherList.SelectedIndex = -1; shelvesList.SelectedIndex = -1;
            addShelfView.edList.SelectedIndex = index; }
        /// <summary>
        /// The clicked index is stored in shelfIndex before anything else changes, so it can be
        /// reapplied after the other lists are cleared.
        /// </summary>
        private void addShelfView_AddshelfListViewClickedEvent() { BSToolBar.Instance.SearchTextBox.Text = ""; OfflineModel.Instance.SearchContent = ""; Keyboard.ClearFocus(); OfflineModel.Instance.ShelvesEvent = ShelvesEvent.GETSHELFBOOKS.Value; BookShelfViewModel.Instance.curAccount = acc; shelfIndex = addShelfView.edList.SelectedIndex;
            // Clearing shelvesList can run shelvesList_SelectionChanged, which resets
            // currentShelfID to -1, so the header and shelf ID are written only after it. If
            // SelectedItem is null, the values fall back to shelfItem. The recorded index is then
            // reapplied so edList ends on the clicked shelf.
            resertBookShelfPagination(); if (addShelfView.edList.SelectedIndex > -1) { if (InstitutionalLogin != null) { InstitutionalLogin.publisherList.SelectedIndex = -1; } if (RetailLogin != null) { RetailLogin.publisherList.SelectedIndex = -1; } if (shelvesList != null) { shelvesList.SelectedIndex = -1; OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; BSToolBar.Instance.SearchTextBox.Text = ""; OfflineModel.Instance.SearchContent = ""; Keyboard.ClearFocus(); AddShlefModel item = addShelfView.edList.SelectedItem as AddShlefModel; if (item != null) { OfflineModel.Instance.bookHeader = item.AddShelfTitle; OfflineModel.Instance.currentShelfID = item.AddShelfId; } else if (shelfItem != null) { OfflineModel.Instance.bookHeader = shelfItem.AddShelfTitle; OfflineModel.Instance.currentShelfID = shelfItem.AddShelfId; } BooksViewModel.instance.GetAllBooks(); BooksViewModel.instance.GetShelfBooks(ShelvesEvent.GETSHELFBOOKS.Value); addShelfView.edList.SelectedIndex = shelfIndex; } 
                // On load every branding selects the first fixed shelf and marks the bookshelf
                // page, which runs shelvesList_SelectionChanged and loads the first shelf.
                BSShelvesBookPanelView.Instance.loadPaginationView(false); } } private void updateShelvesLayout(object sender, NotifyCollectionChangedEventArgs e) { } private void UserControl_Loaded(object sender, RoutedEventArgs e) { if (OfflineModel.Instance.publisher_branding != ApplicationName.ZalmeLio.Value) { shelvesList.SelectedIndex = 0; OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; } else { Console.WriteLine("UserControl_Loaded :: " + BookShelfViewModel.Instance.Accounts.Count.ToString() + " // " + BooksViewModel.instance.AllBooksCount.ToString() + " // " + BooksViewModel.instance.BookArrColl.Count.ToString()); if (BookShelfViewModel.Instance.Accounts.Count == 0 && BooksViewModel.instance.AllBooksCount == 0) { shelvesList.SelectedIndex = 0; OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; } else { shelvesList.SelectedIndex = 0; OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; } } 
        }
        /// <summary>
        /// Runs for every change, including the -1 written when another list takes over. In that
        /// case it still marks the bookshelf page, resets pagination, queues the panel rebuild and
        /// clears currentShelfID and the search, then returns early.
        /// </summary>
        public void shelvesList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value) { ((TextBlock)BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark)).Text = Properties.Resources.Search; ((TextBlock)BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark)).Width = 150; }
            OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; resertBookShelfPagination();
            // Queued with BeginInvoke, so the book panel is rebuilt after this handler and the
            // selection change have finished.
            this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
            // The custom-shelf index is saved before edList is cleared, so the panel rebuild can
            // restore it later.
            OfflineModel.Instance.currentShelfID = -1; BSToolBar.Instance.SearchTextBox.Text = ""; OfflineModel.Instance.SearchContent = ""; Keyboard.ClearFocus(); if (shelvesList.SelectedIndex == -1) return; if (addShelfView != null) shelfIndex = addShelfView.edList.SelectedIndex; OfflineModel.Instance.ShelvesEvent = ShelvesEvent.GETSHELFBOOKS.Value; if (addShelfView != null) { addShelfView.edList.SelectedIndex = -1; }
            if (shelvesList.SelectedIndex > -1) { OfflineModel.Instance.currentPage = Screen.BOOKSHELF.Value; 
                if (InstitutionalLogin != null) { InstitutionalLogin.publisherList.SelectedIndex = -1; } if (RetailLogin != null) { RetailLogin.publisherList.SelectedIndex = -1; } if (addShelfView != null) { addShelfView.edList.SelectedIndex = -1; } } 
            // The indexes follow the ListBoxItem order in the XAML: 0 is all books (downloaded
            // books under ZalmeLio), 1 is videos and 2 is reading now. A collapsed videoItem still
            // holds index 1.
            if (shelvesList.SelectedIndex == 0) {
                // DOWNLOADEDBOOKS is the default for index 0; other brandings overwrite it with
                // ALLBOOKS and load every book instead of only the downloaded ones.
                OfflineModel.Instance.ShelvesEvent = ShelvesEvent.DOWNLOADEDBOOKS.Value; if (OfflineModel.Instance.publisher_branding != ApplicationName.ZalmeLio.Value) {
                    OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value; OfflineModel.Instance.bookHeader = Properties.Resources.Books; 
                    // shelvesListInt is set by shelvesList_Initialized and cleared on the first
                    // selection of index 0.
                    if (shelvesListInt && shelvesList.SelectedIndex == 0) { shelvesListInt = false; }
                    BooksViewModel.instance.GetAllBooks(); } else { OfflineModel.Instance.ShelvesEvent = ShelvesEvent.DOWNLOADEDBOOKS.Value;
                    OfflineModel.Instance.bookHeader = Properties.Resources.DownloadedBooks; BooksViewModel.instance.GetDownloadedBooks(ShelvesEvent.DOWNLOADEDBOOKS.Value); } } 
                    else if (shelvesList.SelectedIndex == 1) { OfflineModel.Instance.bookHeader = Properties.Resources.VideoBook; OfflineModel.Instance.ShelvesEvent = ShelvesEvent.VIDEOBOOKS.Value; BooksViewModel.instance.GetBooks(ShelvesEvent.VIDEOBOOKS.Value); } else if (shelvesList.SelectedIndex == 2) { OfflineModel.Instance.bookHeader = Properties.Resources.ReadingNow; OfflineModel.Instance.ShelvesEvent = ShelvesEvent.READING_NOW.Value; BooksViewModel.instance.GetBooks(ShelvesEvent.READING_NOW.Value); }
            // Only when startup is still true and the publisher login check passes, other
            // brandings raise the bubbling LoginScreenEvent if the app is not associated, unless
            // the branding is zalleNor_Reader. Under ZalmeLio the first index 0 selection is
            // queued again. In every other case a selected shelf loads its pagination. The main
            // window's all-books control is enabled only while BookArrColl has items.
            GetBooksCommand getBooksCommand = new GetBooksCommand();
            // Only this handler (ZalmeLio branch) and GetBooks_Click set startup to false. For
            // other brandings the login check therefore repeats on every selection until Get Books
            // is opened.
            if (startup && getBooksCommand.checkPublisherLogin()) { if (OfflineModel.Instance.publisher_branding != ApplicationName.ZalmeLio.Value) { if (!OfflineModel.Instance.isAppAssociated) { if (OfflineModel.Instance.publisher_branding != Properties.Resources.zalleNor_Reader) { this.RaiseEvent(new RoutedEventArgs(ShelvesView.LoginScreenEvent, this)); } } else { if (shelvesList.SelectedIndex > -1) { BSShelvesBookPanelView.Instance.loadPaginationView(false); } } } else { startup = false; this.Dispatcher.BeginInvoke(new Action(() => { Instance.shelvesList.SelectedIndex = 0; })); } } else { if (shelvesList.SelectedIndex > -1) { BSShelvesBookPanelView.Instance.loadPaginationView(false); } } if (BooksViewModel.Instance.BookArrColl.Count == 0) { Offline mainWindow = (Offline)Application.Current.MainWindow; mainWindow.bsView.bsshelbookview.BsBooksView.allBooks.IsEnabled = false; } else { Offline mainWindow = (Offline)Application.Current.MainWindow; mainWindow.bsView.bsshelbookview.BsBooksView.allBooks.IsEnabled = true; } }
        /// <summary>
        /// Runs only when the Get Books page is not already showing, so repeated clicks do nothing.
        /// </summary>
        public delegate void GetBooksClickedEventHandler(); public void GetBooks_Click(object sender, MouseButtonEventArgs e) {
            if (OfflineModel.Instance.currentPage != Screen.GETBOOKS.Value) {
                    BSToolBar.Instance.SearchTextBox.Text = ""; OfflineModel.Instance.SearchContent = ""; Keyboard.ClearFocus();
                    // Clearing shelvesList runs its SelectionChanged handler, which sets
                    // currentPage to BOOKSHELF. currentPage is therefore set to GETBOOKS only
                    // after all three lists are cleared.
                    shelvesList.SelectedIndex = -1; if ((RetailLogin != null) && !(RetailLogin.publisherList.SelectedIndex < 0)) { RetailLogin.publisherList.SelectedIndex = -1; } if ((addShelfView != null) && !(addShelfView.edList.SelectedIndex < 0)) { addShelfView.edList.SelectedIndex = -1; } OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value; startup = false;
                    // Both BeginInvoke calls share the default priority and run in order: the Get
                    // Books views first, then the publisher list request. DoEvents then lets the
                    // dispatcher process the pending work before returning.
                    this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBooksViews(); }));
                    this.Dispatcher.BeginInvoke(new Action(() => { getPublisherList();})); DoEvents(); } } public void getPublisherList()
        {
            // A new command is built for each request. Its ListCompletedEvent is wired to
            // ListCompleted before execute, and checkReloadRequired decides whether the list is
            // fetched again.
            GetBooksCommand getBooksCommand = new GetBooksCommand();
            getBooksCommand.ListCompletedEvent += ListCompleted;
            getBooksCommand.execute(getBooksCommand.checkReloadRequired());
        }

        /// <summary>
        /// Same as the overload without parameters, but the caller decides whether a reload is
        /// required.
        /// </summary>
        public void getPublisherList(bool required)
        {
            GetBooksCommand getBooksCommand = new GetBooksCommand();
            getBooksCommand.ListCompletedEvent += ListCompleted;
            getBooksCommand.execute(required);
        }

        /// <summary>
        /// After pending dispatcher work runs, listeners of GetBooksClickedEvent are notified if
        /// any are attached, and the loading indicator is then closed in every case.
        /// </summary>
        private void ListCompleted()
        {
                    DoEvents();
                    if (GetBooksClickedEvent != null)
                    {
                        GetBooksClickedEvent();
                    }
            BSShelvesBookPanelView.Instance.getBooksLoadingClose();
        }

        /// <summary>
        /// A synchronous Invoke of an empty delegate at Background priority returns only after the
        /// current dispatcher has run the pending work of higher priority, such as layout and
        /// rendering.
        /// </summary>
        public static void DoEvents()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new EmptyDelegate(delegate { }));
        }
        /// <summary>
        /// Pagination always restarts at booksFrom 0 and booksTo 20, so a new shelf, account or
        /// search begins at the first books.
        /// </summary>
        private void shelvesList_Initialized(object sender, EventArgs e) { shelvesListInt = true; } private void resertBookShelfPagination() { OfflineModel.Instance.booksFrom = 0; OfflineModel.Instance.booksTo = 20; }
    }
}

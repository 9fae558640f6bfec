/*
 * Runs the bookshelf toolbar: a search box with a watermark overlay, thumbnail and list view
 * toggles, a side panel toggle and a settings image, all sharing state through
 * OfflineModel.Instance and the BooksViewModel singleton. Button clicks go to Btn_Click, which
 * dispatches on the control's Name, updates the buttons and raises ToolBarClickedEvent for the
 * host to act on. Searches run live from SearchTextBox_TextChanged or from SearchButton_Click.
 * Both snapshot SearchBooksColl into lstBooks, filter it by the current shelf through
 * getFilterBooks and publish the first 20 hits to BookArrColl; loadSearchPage later cuts further
 * pages from the same filterCollection. The watermark and the text box swap visibility so one of
 * them is shown, and most swaps are queued on the Dispatcher so they run after the focus or input
 * event that caused them. Under Ixbetor branding, searches also send analytics records built in
 * CCRInsightCall.
 */
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Specialized;
using PieControls;
using System.Windows.Input;
using System.Windows.Threading;
using SubtitlesParser.Classes.Parsers;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using Newtonsoft.Json;
using WinOfflineReader.Commands;
using System.Data;
using System.Windows.Media.Imaging;

namespace WinOfflineReader.View
{
    public partial class BSToolBar : System.Windows.Controls.UserControl
    {
        public BSToolBar()
        {
            InitializeComponent();
            // Starts the shelf in thumbnail mode. BSToolBar_Loaded matches this by disabling the
            // ThumbnailView button, and Btn_Click only redraws icons when the chosen mode differs
            // from BookView.
            OfflineModel.Instance.BookView = bookView.Thumbnailview.Value;
            // Every construction overwrites _instance, so Instance returns the most recently built
            // toolbar instead of making another one.
            _instance = this;

            // SidePanel has no case of its own in Btn_Click's switch, so its clicks take the
            // default branch, which toggles the side panel template.
            SidePanel.Click += Btn_Click;

            // Settings is an Image, which has no Click event, so Settings_MouseLeftButtonDown
            // adapts its mouse-down into a Btn_Click call.
            Settings.MouseLeftButtonDown += Settings_MouseLeftButtonDown;
            ThumbnailView.Click += Btn_Click;
            ListView.Click += Btn_Click;
            // GetBooks also has no named case in Btn_Click and takes the default branch, the same
            // as SidePanel.
            GetBooks.Click += Btn_Click;
            SearchTextBox.KeyUp += SearchTextBox_KeyUp;
            // One Image object is shared by both view toggles to show the unselected icon;
            // Btn_Click moves it between the two buttons.
            img = new System.Windows.Controls.Image();

            this.Loaded += BSToolBar_Loaded;



            SearchTextBox.GotFocus += SearchTextBox_GotFocus;
            SearchTextBox.LostFocus += SearchTextBox_LostFocus;
            txtWatermark.PreviewTextInput += txtWatermark_PreviewTextInput;
            txtWatermark.PreviewMouseLeftButtonUp += txtWatermark_MouseLeftButtonUp;
            txtWatermark.GotKeyboardFocus += txtWatermark_GotKeyboardFocus;
            // The text box shares the watermark's mouse-up handler, so clicking either one can
            // start the book load in txtWatermark_MouseLeftButtonUp.
            SearchTextBox.PreviewMouseLeftButtonUp += txtWatermark_MouseLeftButtonUp;

            // The settings control is hidden when the publisher name equals the zalleNor_Reader
            // resource string.
            if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
               Settings.Visibility = Visibility.Collapsed;

            // Any change to SearchBooksColl replaces the watermark with the live text box and
            // focuses it.
            ViewModel.BooksViewModel.Instance.SearchBooksColl.CollectionChanged += SearchBooksColl_CollectionChanged;
        }

        private void SearchTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return runs the same search as the search button. SearchButton_Click never reads its
            // event arguments, so passing null is acceptable.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                SearchButton_Click(this, null);

            }
        }

        /// <summary>
        /// Also called directly with null arguments, which it never reads.
        /// </summary>
        private void SearchBooksColl_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            txtWatermark.Visibility = Visibility.Collapsed;
            SearchTextBox.Visibility = Visibility.Visible;
            SearchTextBox.Focus();
        }

        #region private

        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SearchButton.Visibility = Visibility.Visible;

            // getFilterBooks reads addShelfBookItems for GETSHELFBOOKS. The box must therefore
            // gain focus at least once on that shelf before a search there, because the field
            // stays null until this runs.
            if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.GETSHELFBOOKS.Value)
            {
                // Reads the ids of the books that belong to currentShelfID from the database.
                var addShelfItems = new ObservableCollection<AddShelfBookModel>(DBQueryManager.Instance.getAddshelfBookIds(WinOfflineReader.Model.OfflineModel.Instance.currentShelfID).ToList());
                // Keeps only the SearchBooksColl books whose dams_id appears among those ids, so a
                // search on this shelf sees only its own books. Each book scans the whole id list,
                // so the cost grows with books times ids.
                addShelfBookItems = ViewModel.BooksViewModel.instance.SearchBooksColl.Where(a => addShelfItems.Any(b => b.damsId == a.dams_id)).ToList();
            }
        }

        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Queued on the Dispatcher so the visibility swap runs after the focus change that
            // raised this event has finished.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // An empty box gives way to the watermark and hides the search button. A box with
                // text stays visible with its button, so the query remains on screen.
                if (string.IsNullOrEmpty(SearchTextBox.Text))
                {
                    // myControl is set only after txtWatermark_MouseLeftButtonUp has looked it up;
                    // until then the watermark keeps the text its template draws.
                    if (myControl != null)
                    {
                        // Undoes the black " Loading..." text that txtWatermark_MouseLeftButtonUp
                        // puts in the watermark.
                        myControl.Foreground = new SolidColorBrush(Colors.LightSteelBlue);
                        myControl.Text = Properties.Resources.Search;
                    }
                    txtWatermark.Visibility = Visibility.Visible;
                    SearchTextBox.Visibility = Visibility.Collapsed;
                    SearchButton.Visibility = Visibility.Collapsed;

                }
                else
                {
                    txtWatermark.Visibility = Visibility.Collapsed;
                    SearchTextBox.Visibility = Visibility.Visible;
                    SearchButton.Visibility = Visibility.Visible;
                }
               
            }));
        }

        private void txtWatermark_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // On the GETBOOKS page a click only swaps in the text box and starts no local book
            // load.
            if (OfflineModel.Instance.currentPage == Screen.GETBOOKS.Value)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    txtWatermark.Visibility = Visibility.Collapsed;
                    SearchTextBox.Visibility = Visibility.Visible;
                    SearchButton.Visibility = Visibility.Visible;
                    SearchTextBox.Focus();
                }));
            }
            else
            {
                // With no books loaded yet, the watermark shows a loading message and the load
                // waits 100 ms on a one-shot timer. The text box appears later, when
                // SearchBooksColl changes.
                if (ViewModel.BooksViewModel.Instance.SearchBooksColl.Count == 0)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        var controlTemplate = txtWatermark.Template;
                        // FindName searches the watermark's applied template, so that template
                        // needs a TextBlock part named txtSearch; the cast requires the part to be
                        // a TextBlock.
                        myControl = (TextBlock)controlTemplate.FindName("txtSearch", txtWatermark);
                        myControl.Text = " Loading...";
                        myControl.Foreground = new SolidColorBrush(Colors.Black);
                    }));
                    // Each click creates a new timer, and dispatcherTimer_Tick stops whichever
                    // timer fired, so each timer ticks once. A DispatcherTimer ticks on the UI
                    // thread, so the query runs after the work already queued, including the
                    // loading text.
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    dispatcherTimer.Start();
                }
                else
                {
                    // Books are already present here. The load is still refreshed through the
                    // timer, and the text box is shown at once instead of waiting for a collection
                    // change.
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                    dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    dispatcherTimer.Start();
                    SearchBooksColl_CollectionChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Stops the sender, not the dispatcherTimer field, so a timer already replaced by a later
        /// click still stops after its single tick.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            // Runs the all-books search query; any change it makes to SearchBooksColl reaches
            // SearchBooksColl_CollectionChanged.
            DBQueryManager.Instance.bsGetSearchAllBooks();
            Console.WriteLine("Its Called . bsGetSearchAllBooks");
        }

        /// <summary>
        /// Typing while the watermark holds input swaps in the real text box and focuses it, queued
        /// until the current input event finishes.
        /// </summary>
        private void txtWatermark_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                txtWatermark.Visibility = Visibility.Collapsed;
                SearchTextBox.Visibility = Visibility.Visible;
                SearchButton.Visibility = Visibility.Visible;
                SearchTextBox.Focus();
            }));
        }

        #endregion

        /// <summary>
        /// Settings is an Image, so a new Button carrying the image's Name lets Btn_Click dispatch
        /// on it like any toolbar button. A sender that is not an Image makes the cast give null
        /// and the Name read throw.
        /// </summary>
        private void Settings_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var c = new System.Windows.Controls.Button();
            c.Name = (sender as System.Windows.Controls.Image).Name;
            Btn_Click(c, e);
        }

        #region Properties
        /// <summary>
        /// Matches the watermark and text box to whatever the box holds when the control loads, and
        /// resets the view toggles to thumbnail mode.
        /// </summary>
        private void BSToolBar_Loaded(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrEmpty(SearchTextBox.Text))
            {
                txtWatermark.Visibility = Visibility.Visible;
                SearchTextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtWatermark.Visibility = Visibility.Collapsed;
                SearchTextBox.Visibility = Visibility.Visible;
                // Focus is queued instead of set at once, so it runs after the load pass that made
                // the box visible.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    SearchTextBox.Focus();
                }));
            }

            // Disabling the button of the active mode means a second click on it raises no Click
            // and never reaches Btn_Click.
            ThumbnailView.IsEnabled = false;
            ListView.IsEnabled = true;
            // For social login the settings image is replaced with another icon, sized 35 by 22
            // and stretched to fill.
            if (OfflineModel.Instance.socialLogin)
            {
                var im = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/imgGigyaSettings.png", System.UriKind.RelativeOrAbsolute));
                Settings.Width = 35;
                Settings.Height = 22;
                var i = new System.Windows.Controls.Image();
                Settings.Source = im;
                Settings.Stretch = Stretch.Fill;
            }

        }

        /// <summary>
        /// Set by the constructor, and by the Instance getter only while it is still null.
        /// </summary>
        private static BSToolBar _instance;

        /// <summary>
        /// Builds a toolbar on first use only when none has been constructed yet; otherwise returns
        /// the last one built.
        /// </summary>
        public static BSToolBar Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BSToolBar();
                }
                return _instance;
            }
        }

        #endregion
        public delegate void ClickedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised for the toolbar buttons handled in Btn_Click. Subscribers tell the buttons apart
        /// by the sender's Name.
        /// </summary>
        public event ClickedEventHandler ToolBarClickedEvent;
        /// <summary>
        /// Picks which side panel template the next toggle applies. It starts true, so the first
        /// toggle applies the plain SidePanel template.
        /// </summary>
        bool sidePanelVisible = true;
        /// <summary>
        /// Dispatches on the sender's Name, so the sender must be a Button. With no subscriber on
        /// ToolBarClickedEvent nothing happens at all, not even the icon or enabled-state changes.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (ToolBarClickedEvent != null)
            {

                var buttonName = (sender as System.Windows.Controls.Button).Name;
                switch (buttonName)
                {
                    // Enabled states change on every call; icons, the page window and the event
                    // change only when BookView is not already thumbnail.
                    case "ThumbnailView":
                        ThumbnailView.IsEnabled = false;
                        ListView.IsEnabled = true;
                        if (OfflineModel.Instance.BookView != bookView.Thumbnailview.Value)
                        {
                            var im = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/icon_thubnail_selected.png", System.UriKind.RelativeOrAbsolute));
                            var i = new System.Windows.Controls.Image();
                            i.Source = im;
                            ThumbnailView.Background = null;
                            // Replacing this content first releases the shared img if it was shown
                            // here. A WPF element can have only one parent, and img goes into
                            // ListView just below.
                            ThumbnailView.Content = i;
                            btm = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/icon_list-view.png", System.UriKind.RelativeOrAbsolute));
                            img.Source = btm;
                            ListView.Background = null;
                            ListView.Content = img;
                            // Resets the page window to 20 books from the current start; with
                            // booksFrom 0, booksTo becomes 20. The event is raised after this so
                            // handlers see the new window.
                            OfflineModel.Instance.booksTo = OfflineModel.Instance.booksFrom + 20;
                            ToolBarClickedEvent(sender, e);
                        }
                        break;
                    // Mirrors the thumbnail case: enabled states always change, and the icons,
                    // page window and event change only when BookView is not already list.
                    case "ListView":
                        ThumbnailView.IsEnabled = true;
                        ListView.IsEnabled = false;
                        if (OfflineModel.Instance.BookView != bookView.Listview.Value)
                        {
                            var lm = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/icon_list-view_selected.png", System.UriKind.RelativeOrAbsolute));
                            var l = new System.Windows.Controls.Image();
                            l.Source = lm;
                            ListView.Background = null;
                            // ListView gets its fresh selected icon first, which frees the shared
                            // img before ThumbnailView takes it.
                            ListView.Content = l;
                            btm = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Images/icon_thubnail.png", System.UriKind.RelativeOrAbsolute));
                            img.Source = btm;
                            ThumbnailView.Background = null;
                            ThumbnailView.Content = img;

                            OfflineModel.Instance.booksTo = OfflineModel.Instance.booksFrom + 20;
                            ToolBarClickedEvent(sender, e);
                        }
                        break;
                    // Both settings names only forward the click. The Image-based Settings arrives
                    // here with the Button made in Settings_MouseLeftButtonDown as sender.
                    case "Settings":
                        ToolBarClickedEvent(sender, e);
                        break;

                    case "Settings_Button":
                        ToolBarClickedEvent(sender, e);
                        break;

                    // Every other name, including SidePanel and GetBooks, toggles the side panel
                    // look and then forwards the click.
                    default:
                        // Same request that SearchTextBox_MouseLeftButtonDown sends with this key.
                        BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
                        // Reloads BookShelfStyle.xaml from the assembly named by AssemblyName on
                        // each toggle. LoadComponent throws if that assembly holds no such
                        // resource.
                        ResourceDictionary dict = (ResourceDictionary)System.Windows.Application.LoadComponent(new System.Uri(OfflineModel.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", System.UriKind.RelativeOrAbsolute));
                        // Alternates templates: true applies SidePanel and sets false, and the
                        // next toggle applies SidePanelSelected and sets true.
                        if (sidePanelVisible)
                        {
                            SidePanel.Template = (ControlTemplate)dict["SidePanel"];
                            sidePanelVisible = false;
                        }
                        else
                        {
                            SidePanel.Template = (ControlTemplate)dict["SidePanelSelected"];
                            sidePanelVisible = true;
                        }
                        ToolBarClickedEvent(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Live search on each text change. It follows SearchButton_Click's path for non-empty
        /// text, also runs when the box is cleared, and sends no analytics.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            OfflineModel.Instance.SearchContent = SearchTextBox.Text;
            Console.WriteLine("SearchTextBox Book Search");
            Console.WriteLine(" *** *** *** " + OfflineModel.Instance.ShelvesEvent);
            // Only the BOOKSHELF page filters locally; other pages pass the query to BooksViews
            // with GETBOOKSEARCH.
            if (OfflineModel.Instance.currentPage == Screen.BOOKSHELF.Value)
            {
                OfflineModel.Instance.currentSearch = Search.EBOOKSEARCH.Value;
                // lstBooks is a snapshot taken on the first keystroke and reused while text
                // remains, so each later keystroke filters the same base list.
                if (lstBooks.Count == 0)
                {
                    lstBooks = ViewModel.BooksViewModel.Instance.SearchBooksColl.ToList();
                }
                // IndexOf finds an empty string at index 0, so clearing the box matches every book
                // that passes the shelf's own condition.
                filterBooks = getFilterBooks(SearchTextBox.Text);
                filterCollection = new ObservableCollection<BSBookModel>(filterBooks);
                ObservableCollection<BSBookModel> temp = new ObservableCollection<BSBookModel>(lstBooks);
                // Any non-empty text takes this branch even with no matches, which gives an empty
                // page and zero counts. The else branch needs both an empty box and no filtered
                // books.
                if (filterBooks.Count > 0 || !string.IsNullOrEmpty(SearchTextBox.Text))
                {
                    // Only the count for the current shelf is overwritten; DOWNLOADEDBOOKS and
                    // ALLBOOKS both write AllBooksCount.
                    if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                        ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
                        ViewModel.BooksViewModel.Instance.VideoBookCount = filterBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
                        ViewModel.BooksViewModel.Instance.ReadingNowCount = filterBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
                        ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;
                    ViewModel.BooksViewModel.Instance.SearchBookCount = filterCollection.Count;
                    // Always shows the first page. With 45 hits, books 1 to 20 are shown and
                    // loadPaginationView(false) lays out paging for the new result.
                    var pageFilter = filterCollection.Skip(0).Take(20);
                    ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                    ViewModel.BooksViewModel.instance.BookArrColl = pageLst;
                    BSShelvesBookPanelView.Instance.loadPaginationView(false);
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                    }
                }
                else
                {
                    if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                        ViewModel.BooksViewModel.instance.AllBooksCount = lstBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
                        ViewModel.BooksViewModel.Instance.VideoBookCount = lstBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
                        ViewModel.BooksViewModel.Instance.ReadingNowCount = lstBooks.Count;
                    else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
                        ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;

                    var pageFilter = filterCollection.Skip(0).Take(20);
                    ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                    ViewModel.BooksViewModel.instance.BookArrColl = pageLst;
                    BSShelvesBookPanelView.Instance.loadPaginationView(false);
                }
                // Dropping the snapshot after the empty-box results were built from it makes the
                // next typed search take a fresh copy of SearchBooksColl.
                if (SearchTextBox.Text == "")
                    lstBooks.Clear();
                // Redraws the book panel in the current view mode from the new BookArrColl.
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }
            else
            {
                OfflineModel.Instance.currentSearch = Search.GETBOOKSEARCH.Value;
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.currentPage);
            }
        }
        /// <summary>
        /// Shows another page of the last local search. It needs filterCollection and filterBooks
        /// from an earlier search with text on the BOOKSHELF page, since both are null before that.
        /// </summary>
        internal void loadSearchPage()
        {
            if (filterBooks.Count > 0 || !string.IsNullOrEmpty(SearchTextBox.Text))
            {
                // With booksFrom 40 and booksTo 60 this skips 40 books and passes the next 20 to
                // the view.
                var pageFilter = filterCollection.Skip(OfflineModel.Instance.booksFrom).Take(OfflineModel.Instance.booksTo - OfflineModel.Instance.booksFrom);
                ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                ViewModel.BooksViewModel.instance.BookArrColl = pageLst;


            }
            else
            {
                var pageFilter = filterCollection.Skip(OfflineModel.Instance.booksFrom).Take(OfflineModel.Instance.booksTo - OfflineModel.Instance.booksFrom);
                ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                ViewModel.BooksViewModel.instance.BookArrColl = pageLst;
            }
            // Same cleanup as the search paths: an empty box drops the lstBooks snapshot.
            if (SearchTextBox.Text == "")
                lstBooks.Clear();
            BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
        }

        private void ThumbnailView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void ThumbnailView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ListView_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ListView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ListViewimg_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ListViewimg_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Shows the search button when the box is pressed and sends the same SettingsVisibility
        /// request as the side panel toggle.
        /// </summary>
        private void SearchTextBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            SearchButton.Visibility = System.Windows.Visibility.Visible;
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
        }

        /// <summary>
        /// Last bitmap given to the shared img as an unselected view icon.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage btm;
        private System.Windows.Controls.Image img;
        /// <summary>
        /// Snapshot of SearchBooksColl used as the search base; an empty list means no snapshot is
        /// held.
        /// </summary>
        List<BSBookModel> lstBooks = new List<BSBookModel>();
        /// <summary>
        /// Books of the current shelf, rebuilt in SearchTextBox_GotFocus and searched for
        /// GETSHELFBOOKS.
        /// </summary>
        private List<BSBookModel> addShelfBookItems;
        /// <summary>
        /// Most recently created load timer.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// TextBlock from the watermark's template, found on the first click that starts a load.
        /// </summary>
        TextBlock myControl;
        /// <summary>
        /// Full result of the last local search, from which every shown page is cut.
        /// </summary>
        private ObservableCollection<BSBookModel> filterCollection;
        private List<BSBookModel> filterBooks;
        /// <summary>
        /// Fixed identity values: the name and the id are both the constant "appIPC".
        /// </summary>
        public string ApplicationNames
        {
            get
            {
                return "appIPC";
            }
        }

        public string ApplicationID
        {
            get
            {
                return "appIPC";
            }
        }

        /// <summary>
        /// Returns the assembly that contains this code.
        /// </summary>
        public System.Reflection.Assembly ApplicationAssembly
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly();
            }
        }

        /// <summary>
        /// Supplies no icon; Context below likewise returns null.
        /// </summary>
        public System.Drawing.Icon ApplicationIcon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Built on every read from pub_UpdateURL. A null or malformed value makes the Uri
        /// constructor throw.
        /// </summary>
        public Uri UpdateXmlLocation
        {
            get
            {
                return new Uri(OfflineModel.Instance.pub_UpdateURL);
            }
        }

        public System.Windows.Forms.Form Context
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Acts only when Tab is held as focus arrives, so tabbing onto the watermark moves focus
        /// straight to the real box; mouse clicks are handled by txtWatermark_MouseLeftButtonUp.
        /// </summary>
        private void txtWatermark_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (e.KeyboardDevice.IsKeyDown(System.Windows.Input.Key.Tab))
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    txtWatermark.Visibility = System.Windows.Visibility.Collapsed;
                    SearchTextBox.Visibility = System.Windows.Visibility.Visible;
                    SearchButton.Visibility = Visibility.Visible;
                    SearchTextBox.Focus();
                }));
            }
        }

        /// <summary>
        /// Filters by the current shelf in up to three passes: title, then author, then
        /// description, stopping at the first pass with a hit. Each test is a case-insensitive
        /// substring match. For example, "smith" in no title but in two authors returns those two
        /// books, and descriptions are never checked.
        /// </summary>
        private List<BSBookModel> getFilterBooks(string typedString)
        {
            List<BSBookModel> lst = new List<BSBookModel>();
            // ALLBOOKS adds no condition besides the text match.
            if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
            {
                lst = lstBooks.Where(b => b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
            {
                // The downloaded shelf keeps only books whose status is complete or paused.
                lst = lstBooks.Where(b => (b.download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value || b.download_status == BookDownloadStatus.PAUSED.Value) && b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => (b.download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value || b.download_status == BookDownloadStatus.PAUSED.Value) && b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => (b.download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value || b.download_status == BookDownloadStatus.PAUSED.Value) && b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
            {
                // READING_NOW keeps books whose read_count is above zero.
                lst = lstBooks.Where(b => b.read_count > 0 && b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.read_count > 0 && b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.read_count > 0 && b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
            {
                // VIDEOBOOKS keeps books whose isVideoBook is exactly "YES"; the comparison is
                // case-sensitive.
                lst = lstBooks.Where(b => b.isVideoBook == "YES" && b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.isVideoBook == "YES" && b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.isVideoBook == "YES" && b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.GETSHELFBOOKS.Value)
            {
                // Searches addShelfBookItems instead of lstBooks, and that list is null until
                // SearchTextBox_GotFocus has run on this shelf.
                lst = addShelfBookItems.Where(b => b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = addShelfBookItems.Where(b => b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = addShelfBookItems.Where(b => b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else if(OfflineModel.Instance.ShelvesEvent==ShelvesEvent.PUBLISHERBOOKS.Value)
            {
                // Compares the first curAccount entry's user_id, as a string, with each book's
                // user_id; curAccount must hold at least one entry.
                var publisherUserId = ViewModel.BookShelfViewModel.Instance.curAccount[0].user_id.ToString();
                lst = lstBooks.Where(b => b.user_id==publisherUserId && b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.user_id == publisherUserId && b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.user_id == publisherUserId && b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }
            else
            {
                // Any other shelf event searches the whole snapshot with no extra condition.
                lst = lstBooks.Where(b => b.title.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.author_name.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                if (lst.Count == 0)
                {
                    lst.Clear();
                    lst = lstBooks.Where(b => b.main_desc.IndexOf(typedString, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }
            }

            return lst;
        }

        /// <summary>
        /// Runs a search over the current shelf. Ixbetor branding sends a click event first, then
        /// found or not found.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            // This click event is sent before SearchContent is updated, but CCRInsightCall reads
            // the keyword from the box itself, so it still carries the current text.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.SEARCHBUTTONCLICK);
            }
            OfflineModel.Instance.SearchContent = SearchTextBox.Text;
            Console.WriteLine("SearchTextBox Book Search");
            Console.WriteLine(" *** *** *** " + OfflineModel.Instance.ShelvesEvent);
            if (OfflineModel.Instance.currentPage == Screen.BOOKSHELF.Value)
            {
                // An empty box resets to the unfiltered list; text is filtered as in
                // SearchTextBox_TextChanged.
                if (!string.IsNullOrEmpty(SearchTextBox.Text.ToString()))
                {
                    OfflineModel.Instance.currentSearch = Search.EBOOKSEARCH.Value;

                    if (lstBooks.Count == 0)
                    {
                        lstBooks = ViewModel.BooksViewModel.Instance.SearchBooksColl.ToList();
                    }
                    filterBooks = getFilterBooks(SearchTextBox.Text);
                    filterCollection = new ObservableCollection<BSBookModel>(filterBooks);
                    ObservableCollection<BSBookModel> temp = new ObservableCollection<BSBookModel>(lstBooks);
                    // The text is non-empty at this point, so this branch runs for every button
                    // search, with or without matches.
                    if (filterBooks.Count > 0 || !string.IsNullOrEmpty(SearchTextBox.Text))
                    {
                        if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                            ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
                            ViewModel.BooksViewModel.Instance.VideoBookCount = filterBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
                            ViewModel.BooksViewModel.Instance.ReadingNowCount = filterBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
                            ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;
                        ViewModel.BooksViewModel.Instance.SearchBookCount = filterCollection.Count;
                        var pageFilter = filterCollection.Skip(0).Take(20);
                        ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                        ViewModel.BooksViewModel.instance.BookArrColl = pageLst;
                        BSShelvesBookPanelView.Instance.loadPaginationView(false);
                        // Found or not found is decided by the filtered count, after the view has
                        // already been updated.
                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                        {
                            if (filterBooks.Count > 0)
                            {
                                CCRInsightCall(ScholarInsightType.SEARCHFOUND);
                            }
                            else
                            {
                                CCRInsightCall(ScholarInsightType.SEARCHNOTFOUND);
                            }
                        }
                    }
                    else
                    {
                        if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                            ViewModel.BooksViewModel.instance.AllBooksCount = lstBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
                            ViewModel.BooksViewModel.Instance.VideoBookCount = lstBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
                            ViewModel.BooksViewModel.Instance.ReadingNowCount = lstBooks.Count;
                        else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
                            ViewModel.BooksViewModel.instance.AllBooksCount = filterBooks.Count;

                        var pageFilter = filterCollection.Skip(0).Take(20);
                        ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                        ViewModel.BooksViewModel.instance.BookArrColl = pageLst;
                        BSShelvesBookPanelView.Instance.loadPaginationView(false);

                    }
                    if (SearchTextBox.Text == "")
                        lstBooks.Clear();
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
                else
                {
                    // Resets the stored search text and takes keyboard focus off the box.
                    WinOfflineReader.Model.OfflineModel.Instance.SearchContent = "";
                    Keyboard.ClearFocus();
                    // With no search made, or after the box was cleared, the snapshot is empty.
                    var pageFilter = (lstBooks.Count > 0 ? lstBooks : ViewModel.BooksViewModel.Instance.SearchBooksColl.ToList()).Skip(0).Take(20);
                    ObservableCollection<BSBookModel> pageLst = new ObservableCollection<BSBookModel>(pageFilter);
                    ViewModel.BooksViewModel.instance.BookArrColl = pageLst;

                    BSShelvesBookPanelView.Instance.loadPaginationView(false);
                }
            }
            else
            {
                OfflineModel.Instance.currentSearch = Search.GETBOOKSEARCH.Value;
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.currentPage);
            }
        }

        /// <summary>
        /// Builds one Ixbetor analytics record for the current search and hands it to
        /// ScholarInsightCommand. It requires at least one account in Accounts.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            // The record combines the first account's user id and type, the site, tenant,
            // institution and session from OfflineModel, the current time in milliseconds and the
            // box's text. Fields that have no meaning for a search are empty strings, and
            // ChapterCount is "0".
            Console.WriteLine("Ixbetor CCR Insight:: " + scholarInsightType.Value.ToString());
            ScholarInsightModel insight = new ScholarInsightModel();
            insight.DamsId = "";
            insight.UserId = ViewModel.BookShelfViewModel.Instance.Accounts[0].user_id.ToString();
            // Convert.ToInt64 throws FormatException when pub_SiteId is not a whole number, and
            // gives 0 for null.
            insight.SiteId = Convert.ToInt64(OfflineModel.Instance.pub_SiteId);
            insight.FileFormat = "";
            insight.Event_type = scholarInsightType.Value;
            insight.EventTime = DateConversion.Instance.Millis;
            insight.Isbn = "";
            insight.TenantId = OfflineModel.Instance.TenantId;
            insight.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            insight.PublishDate = "";
            insight.InstitutionId = OfflineModel.Instance.currentInstitutionId;
            insight.UserType = ViewModel.BookShelfViewModel.Instance.Accounts[0].usertype;
            insight.ChapterTitle = "";
            insight.SectitonTitle = "";
            insight.PageNumber = "";
            // MetricType is ITEMREQUEST for every event type.
            insight.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            insight.SearchKeyword = SearchTextBox.Text.ToString();
            insight.AppUUID = ViewModel.ReaderViewModel.Instance.encryptKey;
            insight.SessionID = OfflineModel.Instance.SessionId;
            insight.ChapterCount = "0";

            // The same record is given to the command twice: as DataModel and as the argument to
            // SetOfflineInsight.
            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = insight;
            command.SetOfflineInsight(insight);
        }


    }

}

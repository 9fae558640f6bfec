/*
 * Drives the bookshelf control's main screens: the books layout (thumbnail or list), the settings
 * or logout panel chosen by branding and login type, the switch between shelf and get-books
 * panels, and sorting or reloading from the sort combo. BooksView is the entry point, and its
 * string argument selects the branch. Screens share state through the OfflineModel, BooksViewModel
 * and BookShelfViewModel singletons, mainly BookView, ShelvesEvent, sortKey and BookArrColl. The
 * combo handlers call addAccountModel to fill citem before BooksViewModel.GetBooks, then rebuild
 * the shelf through ListAddItem or BooksView.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System;

using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookThumbView.xaml
    /// </summary>
    public partial class BSBookThumbView : UserControl
    {
        /// <summary>
        /// Dispatches on value: the thumbnail value, the list value, "Settings", "OpenShelf" and
        /// "SettingsVisibility" each have a branch. Any other string falls through to getbooks.
        /// </summary>
        public void BooksView(string value)
        {
            // This runs before the null check, so the sort combo's screen-reader name is refreshed
            // even when BookThumbPanel is null and nothing else happens.
            allBooks.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_BooksViewSortBy);
            if (BookThumbPanel != null)
            {
                if (value == bookView.Thumbnailview.Value)
                {
                    // BookViewIconClicked is a one-shot flag. Clearing it here means focus jumps
                    // to the count label only on the first BooksView call after an icon click, not
                    // on later refreshes.
                    if(OfflineModel.Instance.BookViewIconClicked)
                    {
                        OfflineModel.Instance.BookViewIconClicked = false;
                        totalBookCount.Focus();
                    }
                    // During a search, the announced count is the search result count rather than
                    // the full collection size. For example, 3 matches out of 10 books announces
                    // the thumbnail prefix, the header, the available text and 3.
                    if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    {
                        totalBookCount.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_BooksViewHeaderThumb +
                          OfflineModel.Instance.bookHeader + AccessibilityViewModel.Instance.BSA_CommonAvailable + BooksViewModel.Instance.SearchBookCount);
                    }
                    else
                        totalBookCount.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_BooksViewHeaderThumb +
                          OfflineModel.Instance.bookHeader + AccessibilityViewModel.Instance.BSA_CommonAvailable + BooksViewModel.instance.BookArrColl.Count);
                    tag.Text = OfflineModel.Instance.bookHeader;
                    BookThumbPanel.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
                    // The thumbnail branch records the layout and always rebuilds the items
                    // through ListAddItem. The list branch below instead tries to reuse rows that
                    // already exist.
                    OfflineModel.Instance.BookView = bookView.Thumbnailview.Value;
                    ListAddItem();
                }
                else if (value == bookView.Listview.Value)
                {
                    if (OfflineModel.Instance.BookViewIconClicked)
                    {
                        OfflineModel.Instance.BookViewIconClicked = false;
                        totalBookCount.Focus();
                    }
                    // The list header always announces the full BookArrColl count, even during a
                    // search.
                    totalBookCount.SetValue(AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BSA_BooksViewHeaderList +
                        OfflineModel.Instance.bookHeader + AccessibilityViewModel.Instance.BSA_CommonAvailable + BooksViewModel.instance.BookArrColl.Count);
                    tag.Text = OfflineModel.Instance.bookHeader;
                
                  // A full rebuild happens only when switching into list view from another layout.
                  // If list view is already showing, the existing rows are reconciled against
                  // BookArrColl instead.
                  if (OfflineModel.Instance.BookView != bookView.Listview.Value)
                  {
                    OfflineModel.Instance.BookView = bookView.Listview.Value;
                    ListAddItem();
                  }
                  else
                  {
                    try
                    {
                        // The as-cast yields null when the first panel item is not a list view,
                        // and then only the count label is updated. An empty Items collection
                        // throws on index 0, which lands in the catch below.
                        BSBookListView innListView = BookThumbPanel.Items[0] as BSBookListView;
                        // On the publisher-books shelf with a current account, the count label
                        // shows that account's subscript field. Otherwise it shows the value from
                        // bookViewCount.
                        if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.PUBLISHERBOOKS.Value && BookShelfViewModel.Instance.curAccount.Count > 0)
                        {
                            totalBookCount.Content = BookShelfViewModel.Instance.curAccount[0].subscript;
                        }
                        else
                        {
                            totalBookCount.Content = bookViewCount();
                        }
                      // The handler is removed before it is added, so repeated BooksView calls
                      // leave exactly one subscription instead of stacking duplicates that would
                      // fire several times per change.
                      if(innListView != null)
                      {
                        ((INotifyCollectionChanged)innListView.InnerListView.Items).CollectionChanged -= BookThumbPanel_CollectionChanged;
                        ((INotifyCollectionChanged)innListView.InnerListView.Items).CollectionChanged += BookThumbPanel_CollectionChanged;
                        Console.WriteLine("List BookColl Count :: " + BooksViewModel.instance.BookArrColl.Count);
                        // When the list holds at least as many rows as there are books, stale rows
                        // are pruned. For example, 5 rows and 4 books, with one row whose dams_id
                        // is not in BookArrColl, leaves 4 rows and no rebuild. With fewer rows
                        // than books, the else branch rebuilds.
                        if (innListView.InnerListView.Items.Count >= BooksViewModel.instance.BookArrColl.Count)
                        {
                            int lbItemCount = innListView.InnerListView.Items.Count;
                            // Stale rows are collected first and removed in a second loop.
                            // Removing during the forward index loop would shift later rows down
                            // and skip some of them.
                            List<BSBookListItemView> removeLbItemCount = new List<BSBookListItemView>();
                            for (int i = 0; i < lbItemCount; i++)
                            {
                                BSBookListItemView lbItem = innListView.InnerListView.Items[i] as BSBookListItemView;
                                if (lbItem != null)
                                {
                                    // Rows that are not list item views, or that have no
                                    // BSBookModel data context, are never removed.
                                    BSBookModel bookData = lbItem.DataContext as BSBookModel;
                                    if (bookData != null)
                                    {
                                        // Each row does a linear search of BookArrColl, so the
                                        // cost grows with rows times books.
                                        BSBookModel item = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == bookData.dams_id);
                                        if (item == null)
                                            removeLbItemCount.Add(lbItem);
                                    }
                                }
                            }
                            for (int i = 0; i < removeLbItemCount.Count; i++)
                            {
                                innListView.InnerListView.Items.Remove(removeLbItemCount[i]);
                            }
                            // Pruning can leave too few rows. For example, 5 rows and 5 books with
                            // 2 stale rows leaves 3 rows, and since 5 > 3 the list is rebuilt.
                            if (BooksViewModel.instance.BookArrColl.Count > innListView.InnerListView.Items.Count)
                                ListAddItem();
                        }
                        else
                        {
                              tag.Text = OfflineModel.Instance.bookHeader;
                              ListAddItem();
                        }
                      }
                    }
                    catch (Exception ex)
                    {
                        // Any failure during reconciliation only restores the header text and
                        // leaves the list as it was.
                        tag.Text = OfflineModel.Instance.bookHeader;
                    }
                  }
                }
                else if (value == "Settings")
                {
                    // "Settings" takes one of three paths. Social-login users get the logout panel
                    // or login dialogs. One specific branding gets a modal logout screen. Everyone
                    // else gets the inline settings panel.
                    if (OfflineModel.Instance.socialLogin)
                    {
                        // For the two brandings in this condition, the settings button toggles an
                        // inline logout panel. Nothing happens when accountsArrColl is empty.
                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.CYLATIX_Reader || OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                        {
                            if (BookShelfViewModel.Instance.accountsArrColl.Count > 0)
                            {

                                // A second press collapses the panel. Each opening clears
                                // gridSettings first, so a freshly built logout view is always its
                                // only child.
                                if (SettingsBorder.IsVisible)
                                    SettingsBorder.Visibility = Visibility.Collapsed;
                                else
                                {
                                    SettingsBorder.Visibility = Visibility.Visible;
                                    gridSettings.Children.Clear();
                                    // The view is constructed with the AccountsNor count, while
                                    // its user type and account data come from accountsArrColl.
                                    // The user type and account data are assigned before AddItems
                                    // is called.
                                    ELSLogoutView eLSLogout = new ELSLogoutView(BookShelfViewModel.Instance.AccountsNor.Count);
                                    eLSLogout.userType = BookShelfViewModel.Instance.accountsArrColl[0].usertype;
                                    eLSLogout.accountData = BookShelfViewModel.Instance.accountsArrColl;
                                    eLSLogout.AddItems();
                                    // Institutional users get the institution logout section and a
                                    // taller panel: 475 for TALVOVEX_ValviRen, 380 for the other
                                    // brand. Other users get the common logout section at 375 or
                                    // 275.
                                    if (BookShelfViewModel.Instance.accountsArrColl[0].usertype == AccountType.INSTITUTIONAL.Value)
                                    {
                                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                                        {
                                            eLSLogout.Height = 475;
                                        }
                                        else
                                        {
                                            eLSLogout.Height = 380;
                                        }
                                        eLSLogout.els_common_logout.Visibility = Visibility.Collapsed;
                                        eLSLogout.els_Inst_logout.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                                        {
                                            eLSLogout.Height = 375;
                                            eLSLogout.msg1.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            eLSLogout.Height = 275;
                                            eLSLogout.msg1.Visibility = Visibility.Collapsed;
                                        }
                                        eLSLogout.els_common_logout.Visibility = Visibility.Visible;
                                        eLSLogout.els_Inst_logout.Visibility = Visibility.Collapsed;
                                        eLSLogout.els_institute_personalization.Visibility = Visibility.Collapsed;
                                        eLSLogout.msg2.Visibility = Visibility.Collapsed;
                                    }
                                    gridSettings.Children.Add(eLSLogout);

                                }

                            }
                        }
                        else
                        {
                            // With no accounts, the social login dialog is shown. Otherwise the
                            // account screen opens as a modal dialog.
                            if (BookShelfViewModel.Instance.AccountsNor.Count == 0 && (OfflineModel.Instance.publisher_branding != Properties.Resources.CYLATIX_Reader || OfflineModel.Instance.publisher_branding != Properties.Resources.TALVOVEX_ValviRen))
                            {
                                OfflineModel.Instance.SociallogWin.IsGotUserId = false;
                                if (!OfflineModel.Instance.SociallogWin.IsGotUserId)
                                {
                                    if (!OfflineModel.Instance.SociallogWin.IsActive)
                                    {
                                        // A new login window is created only when the existing one
                                        // is not active. Otherwise the current instance is reset
                                        // and reused.
                                        OfflineModel.Instance.SociallogWin = new SocialLogin();
                                    }
                                    OfflineModel.Instance.SociallogWin.IsLogOut = false;
                                    // ReInit points the window at socialLoginURL. ShowDialog then
                                    // blocks this method until the dialog closes.
                                    OfflineModel.Instance.SociallogWin.ReInit(OfflineModel.Instance.socialLoginURL);
                                    OfflineModel.Instance.SociallogWin.LoginScreenCloseEvent += new WinOfflineReader.SocialLogin.ClickedEventHandler(((Offline)App.Current.MainWindow).LoginScreenClose);
                                    OfflineModel.Instance.SociallogWin.ShowDialog();
                                }
                            }
                            else
                            {
                                GigyaAcountScreen nd = new GigyaAcountScreen();
                                nd.ShowDialog();
                            }
                        }
                    }
                    else if (OfflineModel.Instance.publisher_branding == Properties.Resources.BRIVILIO)
                    {
                        // This branding shows its logout screen modally, and the inline settings
                        // panel is not touched.
                        BRIVILIO_LogoutScreen LogoutScreen = new BRIVILIO_LogoutScreen();
                        LogoutScreen.ShowDialog();
                    }
                    else
                    {
                        // Default branding toggles the inline settings view the same way the
                        // logout panel is toggled.
                        if (SettingsBorder.IsVisible)
                            SettingsBorder.Visibility = Visibility.Collapsed;
                        else
                        {
                            SettingsBorder.Visibility = Visibility.Visible;
                            gridSettings.Children.Clear();
                            BSSettingsView bs = new BSSettingsView();
                            // Closing the login from inside the settings view raises
                            // LoginCloseEvent, which collapses the panel through
                            // bs_LoginCloseEvent.
                            bs.LoginCloseEvent += bs_LoginCloseEvent;
                            bs.AddItems();
                            // Custom-login setups get a wider panel: 310 instead of 250.
                            if (OfflineModel.Instance.customLogin)
                            {
                                bs.Width = 310;
                            }
                            else
                            {
                                bs.Width = 250;
                            }
                            bs.HorizontalAlignment = HorizontalAlignment.Left;
                            Console.WriteLine(bs.itemGrid.Children.Count);
                            gridSettings.Children.Add(bs);
                        }
                    }
                }
                else if(value == "OpenShelf")
                {
                    // The settings panel is hidden, then BooksView re-enters itself with the
                    // stored layout value, so that layout's branch runs again and refreshes the
                    // shelf.
                    SettingsBorder.Visibility = Visibility.Collapsed;
                    BooksView(OfflineModel.Instance.BookView);
                }
                else if (value == "SettingsVisibility")
                {
                    // Only hides the settings panel; the shelf is left unchanged.
                    SettingsBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Every unrecognised value ends here and shows the get-books view.
                    getbooks();
                }
            }
        }

        /// <summary>
        /// Collapses the settings panel only when it is visible, so repeated close events are
        /// harmless.
        /// </summary>
        private void bs_LoginCloseEvent(object sender, EventArgs e)
        {
            if (SettingsBorder.IsVisible)
                SettingsBorder.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Stops the progress ring that getBooksScreen starts.
        /// </summary>
        public void loadingClosed()
        {
            progressRing.IsActive=false;
        }
        /// <summary>
        /// Switches back from the get-books panel to the shelf and restores the layout buttons on
        /// the toolbar. EmptyShelf is made visible here only when the collection is empty;
        /// getBooksScreen is what hides it.
        /// </summary>
        public void getBookshelfScreen()
        {
            // Removing deleted items is skipped for zalleNor_Reader.
            if (removeFNExec && OfflineModel.Instance.pub_Name != Properties.Resources.zalleNor_Reader)
                itemDeleteCPRemoved();
            SettingsBorder.Visibility = Visibility.Collapsed;
            BookPanel.Visibility = Visibility.Visible;
            GetBookPanel.Visibility = Visibility.Collapsed;
            // The count is read once at the start and decides below whether the empty-shelf note
            // appears.
            int bCount = BooksViewModel.instance.BookArrColl.Count;
            BSToolBar.Instance.ThumbnailView.Visibility = Visibility.Visible;
            BSToolBar.Instance.ListView.Visibility = Visibility.Visible;
            BSToolBar.Instance.GetBooks.Visibility = Visibility.Collapsed;
            // Zero books shows the empty-shelf note. For ZalmeLio on the downloaded shelf with no
            // accounts, the note adds an explanatory second line.
            if (bCount <= 0)
            {
                if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value &&
                    OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value && BookShelfViewModel.Instance.AccountsNor.Count <= 0)
                {
                    EmptyShelf.Text = Properties.Resources.Your_bookshelf_is_empty + "\n" + Properties.Resources.Your_bookshelf_is_empty_Message;
                }
                else
                {
                    EmptyShelf.Text = Properties.Resources.Your_bookshelf_is_empty;
                    }
                EmptyShelf.Visibility = Visibility.Visible;
                }
        }
        /// <summary>
        /// The counterpart of getBookshelfScreen. It records GETBOOKS as the current page, hides
        /// the layout buttons, shows the GetBooks button and starts the progress ring until
        /// loadingClosed is called.
        /// </summary>
        public void getBooksScreen()
        {
            OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value;
            SettingsBorder.Visibility = Visibility.Collapsed;
            BSToolBar.Instance.ThumbnailView.Visibility = Visibility.Collapsed;
            BSToolBar.Instance.ListView.Visibility = Visibility.Collapsed;
            BSToolBar.Instance.GetBooks.Visibility = Visibility.Visible;
            progressRing.IsActive = true;
            BookPanel.Visibility = Visibility.Collapsed;
            GetBookPanel.Visibility = Visibility.Visible;
            allBooks.IsEnabled = true;
            EmptyShelf.Visibility = Visibility.Collapsed;
            // UpdateLayout forces an immediate measure and arrange pass, so the panel swap is laid
            // out before this method returns.
            UpdateLayout();
        }
        /// <summary>
        /// Only ZalmeLio switches to the store screen here. Every call builds a fresh store view in
        /// the panel and hides the shelf loading overlay.
        /// </summary>
        public void getbooks()
        {
            if (OfflineModel.Instance.publisher_branding == ApplicationName.ZalmeLio.Value)
            {
                getBooksScreen();
            }
            // Clearing first keeps a single store view in the panel. The new instance replaces the
            // one held in getbooksView.
            GetBookPanel.Children.Clear();
            getbooksView = new BSGetBooksView();
            GetBookPanel.Children.Add(getbooksView);
            ShelvesView.Instance.imgLoading.Visibility = Visibility.Collapsed;
            ShelvesView.Instance.LoadingBg.Visibility=Visibility.Collapsed;
        }
        /// <summary>
        /// A synchronous Invoke at Background priority returns only after the current thread's
        /// dispatcher has processed queued work of higher priority, such as input and rendering.
        /// This lets the UI repaint partway through a long method.
        /// </summary>
        public static void DoEvents()
        {
            Dispatcher.CurrentDispatcher.Invoke(
               DispatcherPriority.Background,
               new EmptyDelegate(delegate () { })
           );
        }
        /// <summary>
        /// citem is rebuilt first because GetBooks receives it below. After reloading, BooksView is
        /// called with the current layout so the shelf is rebuilt in that layout.
        /// </summary>
        private void allBooks_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            addAccountModel();
            // The raw combo text is the default sort key. Each match against a localized resource
            // replaces it with a fixed English key; for example, text equal to the localized
            // Title_AZ resource becomes "Title (A-Z)". Unmatched text keeps the raw value.
            OfflineModel.Instance.sortKey = allBooks.Text;
            if (allBooks.Text.ToString() == Properties.Resources.All_Books.ToString())
                OfflineModel.Instance.sortKey = allBooks.Text.ToString();
            else if (allBooks.Text.ToString() == Properties.Resources.Title_AZ.ToString())
                OfflineModel.Instance.sortKey = "Title (A-Z)";
            else if (allBooks.Text.ToString() == Properties.Resources.Title_ZA.ToString())
                OfflineModel.Instance.sortKey = "Title (Z-A)";
            else if (allBooks.Text.ToString() == Properties.Resources.Time_of_Download.ToString())
                OfflineModel.Instance.sortKey = "Time of Download";
            else if (allBooks.Text.ToString() == Properties.Resources.Most_Read.ToString())
                OfflineModel.Instance.sortKey = "Most Read";
            else if (allBooks.Text.ToString() == Properties.Resources.Last_Read.ToString())
                OfflineModel.Instance.sortKey = "Last Read";
            else if (allBooks.Text.ToString() == Properties.Resources.Expiry_Date.ToString())
                OfflineModel.Instance.sortKey = "Expiry Date";
            else if (allBooks.Text.ToString() == Properties.Resources.Book_Format.ToString())
                OfflineModel.Instance.sortKey = "Expiry Date";

            // The combo text is also stored as ShelvesEvent, so the displayed label doubles as the
            // shelf selector passed to GetBooks.
            OfflineModel.Instance.ShelvesEvent = allBooks.Text;
            BooksViewModel.instance.GetBooks(OfflineModel.Instance.ShelvesEvent, citem);
            BooksView(OfflineModel.Instance.BookView);
        }
        public void allBooks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex -1 means nothing is selected, and the handler does nothing.
            if(allBooks.SelectedIndex == -1)
            {
            }
            else
            {
                if(allBooks.SelectedValue != null)
                {
                    // The raw selected value is stored as the sort key here. Only the default
                    // branch remaps it to a fixed English key.
                    OfflineModel.Instance.sortKey = allBooks.SelectedValue.ToString(); 
                }
                // Choosing from an open dropdown clears the search box, so the sort applies to the
                // whole shelf.
                if(allBooks.IsDropDownOpen)
                {
                    BSToolBar.Instance.SearchTextBox.Text = "";
                }
                // Indexes 0, 1, 2, 5 and 6 reorder BookArrColl in memory. Indexes 3 and 4, and any
                // other index, fall to default, which reloads from GetBooks.
                switch (allBooks.SelectedIndex)
                {
                    case 0:

                        // The query is deferred. The ObservableCollection constructor enumerates
                        // it into a new collection before Clear runs, so clearing the source does
                        // not empty the sorted copy.
                        var sortedList = from x in BooksViewModel.instance.BookArrColl
                                         orderby x.title
                                         select x;
                        ObservableCollection<BSBookModel> items = new ObservableCollection<BSBookModel>(sortedList);
                        BooksViewModel.instance.BookArrColl.Clear();
                        // When the sorted copy is empty, BookArrColl keeps its own cleared
                        // instance instead of being replaced.
                        if (items.Count != 0)
                            BooksViewModel.instance.BookArrColl = items;
                        break;
                    case 1:
                        // Title descending. LINQ ordering is stable, so books with equal titles
                        // keep their previous relative order.
                        var sortedListItem = from x in BooksViewModel.instance.BookArrColl
                                             orderby x.title descending
                                             select x;
                        ObservableCollection<BSBookModel> itemss = new ObservableCollection<BSBookModel>(sortedListItem);
                        BooksViewModel.instance.BookArrColl.Clear();
                        if (itemss.Count != 0)
                            BooksViewModel.instance.BookArrColl = itemss;
                        break;
                    case 2:
                        // Newest downloads first.
                        var recentList = from x in BooksViewModel.instance.BookArrColl
                                         orderby x.download_date descending
                                         select x;
                        ObservableCollection<BSBookModel> recentItems = new ObservableCollection<BSBookModel>(recentList);
                        BooksViewModel.instance.BookArrColl.Clear();
                        if (recentItems.Count != 0)
                            BooksViewModel.instance.BookArrColl = recentItems;
                        break;
                    case 5:
                        // Earliest expiry date first.
                        var expirylist = from x in BooksViewModel.instance.BookArrColl
                                         orderby x.expiry_date
                                         select x;
                        ObservableCollection<BSBookModel> expiryItems = new ObservableCollection<BSBookModel>(expirylist);
                        BooksViewModel.instance.BookArrColl.Clear();
                        if (expiryItems.Count != 0)
                            BooksViewModel.instance.BookArrColl = expiryItems;
                        break;
                    case 6:
                        // Groups books by file format in ascending order.
                        var formatlist = from x in BooksViewModel.instance.BookArrColl
                                         orderby x.fileformat
                                         select x;
                        ObservableCollection<BSBookModel> formatItems = new ObservableCollection<BSBookModel>(formatlist);
                        BooksViewModel.instance.BookArrColl.Clear();
                        if (formatItems.Count != 0)
                            BooksViewModel.instance.BookArrColl = formatItems;
                        break;
                    // Refreshes citem, maps the selection to a fixed English sort key as in the
                    // mouse handler, normalises the shelf event, then reloads through GetBooks.
                    default:
                        if (allBooks.IsDropDownOpen)
                        {
                            BSToolBar.Instance.SearchTextBox.Text = "";
                        }
                        addAccountModel();
                        if (allBooks.SelectedValue != null)
                        {
                            OfflineModel.Instance.sortKey = allBooks.SelectedValue.ToString();
                            if (allBooks.SelectedValue.ToString() == Properties.Resources.All_Books.ToString())
                                OfflineModel.Instance.sortKey = allBooks.SelectedValue.ToString();
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Title_AZ.ToString())
                                OfflineModel.Instance.sortKey = "Title (A-Z)";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Title_ZA.ToString())
                                OfflineModel.Instance.sortKey = "Title (Z-A)";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Time_of_Download.ToString())
                                OfflineModel.Instance.sortKey = "Time of Download";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Most_Read.ToString())
                                OfflineModel.Instance.sortKey = "Most Read";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Last_Read.ToString())
                                OfflineModel.Instance.sortKey = "Last Read";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Expiry_Date.ToString())
                                OfflineModel.Instance.sortKey = "Expiry Date";
                            else if (allBooks.SelectedValue.ToString() == Properties.Resources.Book_Format.ToString())
                                OfflineModel.Instance.sortKey = "Expiry Date";
                        }
                        // For this branding, the downloaded shelf is widened to all books before
                        // reloading.
                        if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;

                        // The publisher-books shelf is widened to all books for every branding
                        // before reloading.
                        if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.PUBLISHERBOOKS.Value)
                        {
                            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
                        }
                        BooksViewModel.instance.GetBooks(OfflineModel.Instance.ShelvesEvent, citem);
                        break;
                }
                // A selection change can fire before the control has loaded. The header and items
                // are rebuilt only after loading.
                if (IsLoaded)
                {
                    tag.Text = OfflineModel.Instance.bookHeader;
                    ListAddItem();
                }
            }
        }
        /// <summary>
        /// Copies the first current account, field by field, into a fresh citem object, so GetBooks
        /// receives a separate copy rather than the account in curAccount. When curAccount is
        /// empty, citem stays a new blank AccountModel rather than null.
        /// </summary>
        private void addAccountModel()
        {
            ObservableCollection<AccountModel> Items = new ObservableCollection<AccountModel>();
            citem = new AccountModel();
            // Items now refers to the curAccount collection itself, and only its first entry is
            // read.
            Items = BookShelfViewModel.Instance.curAccount;
            if (Items.Count > 0)
            {
                citem.usertype = Items[0].usertype;
                citem.username = Items[0].username;
                citem.user_id = Items[0].user_id;
                citem.sync_status = Items[0].sync_status;
                citem.sync_message = Items[0].sync_message;
                citem.site_url = Items[0].site_url;
                citem.site_title = Items[0].site_title;
                citem.site_status = Items[0].site_status;
                citem.site_logo = Items[0].site_logo;
                citem.site_id = Items[0].site_id;
                citem.site_description = Items[0].site_description;
                citem.publishername = Items[0].publishername;
                citem.publisher_id = Items[0].publisher_id;
                citem.password = Items[0].password;
                citem.num_books = Items[0].num_books;
                citem.lastname = Items[0].lastname;
                citem.last_sync_date = Items[0].last_sync_date;
                citem.last_auth_date = Items[0].last_auth_date;
                citem.firstname = Items[0].firstname;
                citem.encryption_id = Items[0].encryption_id;
                citem.auth_status = Items[0].auth_status;
                citem.auth_message = Items[0].auth_message;
            }

        }

    }
}

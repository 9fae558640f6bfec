/*
 * Builds the screen where the user picks a publisher to get books from. UserControl_Loaded fills
 * four fixed banner images and a scrolling banner list from GetBooksViewModel.Instance.BannerList.
 * It also groups GetBooksViewModel.Instance.PublisherList by category, keeping only names that
 * contain the shared search text, and offers the groups in the categories combo box, whose
 * selection fills PublisherList. A publisher or banner shows a tick or login icon when
 * BookShelfViewModel.Instance.accountsArrColl holds an account whose site_id, as text, equals its
 * accountId. Clicking a ticked entry asks BooksViewModel for that publisher's books and switches
 * the book panel; clicking an unticked one copies the publisher's details into four fields and
 * opens BSGetBooksLoginScreen in LoginGrid. When that screen closes with "Success", the whole load
 * runs again, so ticks and icons reflect the new account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Commands;
using Newtonsoft.Json;
using Amazon.Kinesis.Model;
using System.Windows.Media.Animation;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Windows.Input;

namespace WinOfflineReader.View
{
    public partial class BSGetBooksView : UserControl
    {
        /// <summary>
        /// Signature for subscribers of AuthRetailUserEvent, which receive sign-in details as a
        /// string dictionary keyed by name.
        /// </summary>
        public delegate void ClickedEventHandler(Dictionary<string, string> loginDetails);
        public event ClickedEventHandler? AuthRetailUserEvent;
        string[] site_ids = new string[] { "200", "98", "64", "175", "120", "149", "164" };
        /// <summary>
        /// dynamicButton and gbbtn_Click both dereference this with the null-forgiving operator, so
        /// it must be assigned before either of them runs.
        /// </summary>
        BSGetBooksPublisherDetailsModel? bsMod;
        /// <summary>
        /// The login screen currently shown in LoginGrid. showLogin replaces it with a new
        /// instance, and loginScreen_LoginScreenCloseEvent sets it back to null.
        /// </summary>
        BSGetBooksLoginScreen? loginScreen;
        bool AllClicked = false;
         /// <summary>
         /// Category groups rebuilt on every UserControl_Loaded call, using the search text current
         /// at that moment. categories_SelectionChanged filters these groups into PublisherList, so
         /// it always shows the groups of the latest load.
         /// </summary>
         public ObservableCollection<publisherListwithCategory>? publishers;
        /// <summary>
        /// Reassigned for every tile in dynamicButton. A result above 0 from execute(accountId)
        /// marks that tile as signed in.
        /// </summary>
        WinOfflineReader.Commands.AccountCheckCommand? Ac_Check;
        /// <summary>
        /// logoURL, portalURL, accountName and accountID hold the publisher that was clicked last.
        /// showLogin packs these four values into the dictionary it gives the login screen, so
        /// every caller sets them before calling showLogin.
        /// </summary>
        private string? logoURL;
        private string? portalURL;
        private string? accountName;
        private string? accountID;

        public BSGetBooksView()
        {
            InitializeComponent();
            this.KeyDown += publisherList_KeyDown;
            // Loaded fires each time the control enters the visual tree, so the banner and
            // publisher rebuild repeats on every return to this screen. The constructor also hooks
            // PublisherList.Items, so the empty-state text follows the item count.
            this.Loaded += UserControl_Loaded;

            ((INotifyCollectionChanged)PublisherList.Items).CollectionChanged += PublisherList_CollectionChanged;
        }

        
        /// <summary>
        /// Shows EmptyPublisher when PublisherList has no items, for example when the search text
        /// matches no publisher name, and hides it otherwise. The ItemCollection also raises a
        /// reset when ItemsSource is swapped, so rebinding in categories_SelectionChanged updates
        /// this state too.
        /// </summary>
        private void PublisherList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (PublisherList.Items.Count > 0)
                EmptyPublisher.Visibility = Visibility.Collapsed;
            else
                EmptyPublisher.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds the publisher tiles from bsMod.sitePubDetails by delegating to dynamicButton.
        /// </summary>
        private void bsMod_LoadDynamicButtonEvent()
        {
            dynamicButton();
        }

        /// <summary>
        /// Creates one tile per entry in bsMod.sitePubDetails. Each tile is a white, rounded
        /// 160×184 Border holding a Grid, with the logo and name stacked in the middle and a 32×32
        /// login icon on top at the right. The method also writes each entry's isLogin, which
        /// gbbtn_Click later reads to choose between showing the login screen and listing books.
        /// </summary>
        private void dynamicButton()
        {
            Console.WriteLine("dynamicButton" + bsMod!.sitePubDetails.Count.ToString());
            for (int i = 0; i < bsMod.sitePubDetails.Count; i++)
            {
                Console.WriteLine(bsMod.sitePubDetails[i].logoUrl);
                Border bb1 = new Border();
                bb1.CornerRadius = new CornerRadius(8);
                bb1.Width = 160;
                bb1.Height = 184;
                bb1.Background = Brushes.White;
                bb1.HorizontalAlignment = HorizontalAlignment.Left;
                bb1.Margin = new Thickness(12, 12, 12, 12);
                bb1.BorderThickness = new Thickness(0, 0, 0, 0);
                bb1.BorderBrush = Brushes.Transparent;
                // The tile keeps its loop index so gbbtn_Click can read the same sitePubDetails
                // entry. If the list is reordered or shortened after the tiles are built, a click
                // reads a different entry or an index that no longer exists.
                bb1.Tag = i;
                bb1.MouseLeftButtonDown += new MouseButtonEventHandler(gbbtn_Click);

                StackPanel s = new StackPanel();
                s.Orientation = Orientation.Vertical;
                s.Width = bb1.Width;
                Image i1 = new Image();

                // An empty, null or "no_value" logo is replaced with a path to noCoverImage.jpg
                // under the application base directory. The path is written back into the model,
                // so gbbtn_Click later copies this path into logoURL.
                if (bsMod.sitePubDetails[i].logoUrl == "" || bsMod.sitePubDetails[i].logoUrl == null || bsMod.sitePubDetails[i].logoUrl == "no_value")
                {
                    bsMod.sitePubDetails[i].logoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
                }
                Ac_Check = new WinOfflineReader.Commands.AccountCheckCommand();
                try{
                // The Uri constructor throws on a relative or malformed string. Catching that
                // leaves i1 without a Source, and the rest of the tile is still built.
                i1.Source = new BitmapImage(new Uri(bsMod.sitePubDetails[i].logoUrl!));
                }catch (Exception)
                {
                   
            }
                i1.Height = 125;
                Image i2 = new Image();

                // The same check sets both the icon's visibility and isLogin, so the visible icon
                // and the click behaviour agree. For example, execute returning 1 shows the icon,
                // and a later click lists books instead of opening the login screen.
                if (Ac_Check.execute(bsMod.sitePubDetails[i].accountId!) > 0)
                {
                    i2.Visibility = Visibility.Visible;
                    bsMod.sitePubDetails[i].isLogin = true;
                }
                else
                {
                    i2.Visibility = Visibility.Collapsed;
                    bsMod.sitePubDetails[i].isLogin = false;
                }

                // A pack URI loads login_icon.png from the application's own resources, not from
                // disk.
                i2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/login_icon.png", UriKind.RelativeOrAbsolute));
                i2.Width = 32;
                i2.Height = 32;
                i2.HorizontalAlignment = HorizontalAlignment.Right;
                i2.VerticalAlignment = VerticalAlignment.Top;
                i2.Margin = new Thickness(8);
                // Uniform fill on a 32×32 square keeps the icon's aspect ratio and crops any
                // overflow.
                i2.Stretch = Stretch.UniformToFill;
                i1.VerticalAlignment = VerticalAlignment.Center;
                i1.HorizontalAlignment = HorizontalAlignment.Center;
                // Stretch.None draws the logo at its own pixel size, centered in the 125-high box,
                // without scaling it.
                i1.Stretch = Stretch.None;

                TextBlock t1 = new TextBlock();
                t1.HorizontalAlignment = HorizontalAlignment.Center;
                t1.TextAlignment = TextAlignment.Center;
                t1.Text = bsMod.sitePubDetails[i].accountName;
                t1.TextWrapping = TextWrapping.Wrap;
                t1.Margin = new Thickness(5, 10, 5, 5);
                t1.Height = 50;

                // Both the stack and i2 sit in the Grid's single cell. i2 is added last, so it is
                // drawn over the stack, pinned to the top-right by its alignment.
                Grid g = new Grid();
                g.Height = 184;
                g.Width = 160;

                s.Children.Add(i1);
                s.Children.Add(t1);
                s.VerticalAlignment = VerticalAlignment.Center;
                s.HorizontalAlignment = HorizontalAlignment.Center;

                g.Children.Add(s);
                g.Children.Add(i2);

                bb1.Child = g;
            }
        }

        /// <summary>
        /// Handles a tile click. It reads the entry index from the Border's Tag and copies that
        /// entry into the four shared fields. Then it either opens the login screen or loads the
        /// publisher's books, depending on the isLogin value that dynamicButton stored.
        /// </summary>
        private void gbbtn_Click(object sender, RoutedEventArgs e)
        {
            Border gbbtn = (Border)sender;
            int i = (int)gbbtn.Tag;
            logoURL = bsMod!.sitePubDetails[i].logoUrl;
            portalURL = bsMod.sitePubDetails[i].portalUrl;
            accountName = bsMod.sitePubDetails[i].accountName;
            accountID = bsMod.sitePubDetails[i].accountId;
            if (!bsMod.sitePubDetails[i].isLogin)
            {
                showLogin();
            }
            else
            {
                AccountModel accountModel = new AccountModel();
                // Convert.ToInt64 turns a null id into 0 and throws FormatException on non-numeric
                // text. For example, "175" becomes 175.
                accountModel.site_id = Convert.ToInt64(accountID);
                if (accountModel != null)
                {
                    // The shared ShelvesEvent is set to PUBLISHERBOOKS before GetBooks is called
                    // with the same value, so both agree on which shelf is being filled.
                    OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                    BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);
                }

                // Shows the fetched books using the view mode stored in
                // OfflineModel.Instance.BookView.
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }
        }

        /// <summary>
        /// Opens the login dialog for the publisher held in the four shared fields. Nothing happens
        /// when GetBookPanel already lists loginScreen among its direct children.
        /// </summary>
        private void showLogin()
        {
            if (!GetBookPanel.Children.Contains(loginScreen))
            {
                try
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("logoURL", logoURL!);
                    dictionary.Add("portalURL", portalURL!);
                    dictionary.Add("accountName", accountName!);
                    dictionary.Add("accountID", accountID!);

                    // The screen is built from the dictionary. txtConnect is read only after
                    // construction, so the height decision uses whatever text the constructor put
                    // there.
                    loginScreen = new BSGetBooksLoginScreen(dictionary);
                    LoginGrid.Visibility = Visibility.Visible;
                    loginScreen.Width = 520;

                    // Screens whose txtConnect text is longer than 71 characters get 400 pixels of
                    // height, others 370. For example, 80 characters gives 400 and 71 characters
                    // gives 370.
                    if (loginScreen.txtConnect.Text.Length > 71)
                        loginScreen.Height = 400;
                    else
                        loginScreen.Height = 370;
                    loginScreen.VerticalAlignment = VerticalAlignment.Center;
                    loginScreen.HorizontalAlignment = HorizontalAlignment.Center;
                    // Closing the screen calls loginScreen_LoginScreenCloseEvent, which removes
                    // the screen, hides LoginGrid, and rebuilds the view after a successful
                    // sign-in.
                    loginScreen.LoginScreenCloseEvent += loginScreen_LoginScreenCloseEvent;
                    LoginGrid.Visibility = Visibility.Visible;
                    // Clearing before adding keeps at most one login screen inside LoginGrid.
                    LoginGrid.Children.Clear();
                    LoginGrid.Children.Add(loginScreen);

                    // Focus is requested from a pool thread after 100 ms, giving the newly added
                    // screen time to load. Dispatcher.Invoke moves the Focus call back to the UI
                    // thread that owns the text box. The lambda reads the loginScreen field when
                    // it runs, not when it is queued.
                    ThreadPool.QueueUserWorkItem(a =>
                    {
                        Thread.Sleep(100);
                        loginScreen.UserNameTxt.Dispatcher.Invoke(() =>
                        {
                            loginScreen.UserNameTxt.Focus();
                        });
                    });
                }
                catch (Exception)
                {
                    // Any exception while building or showing the screen puts the Please_Check
                    // resource text into the screen's ErrorMsg.
                    loginScreen!.ErrorMsg.Text = WinOfflineReader.Properties.Resources.Please_Check;
                }
            }
        }

        /// <summary>
        /// The status must equal the string "Success" exactly, or the list is not rebuilt. A rebuild
        /// refreshes the sign-in ticks.
        /// </summary>
        private void loginScreen_LoginScreenCloseEvent(string msg)
        {
            GetBookPanel.Children.Remove(loginScreen);

            if (msg == "Success")
            {
                // Banners 2 to 4 are filled only while empty; emptied here so the reload sets their sign-in icons again.
                banner2.Source = banner3.Source = banner4.Source = null;
                // Neither argument is read by UserControl_Loaded, so nulls are enough. The rebuild
                // only runs if currentPage is still GETBOOKS.
                UserControl_Loaded(null, null);
            }

            // Clearing the field makes the next showLogin build a fresh screen with the publisher
            // details current at that time.
            loginScreen = null;
            LoginGrid.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // _contentLoaded is the flag that the generated InitializeComponent sets once the XAML
            // has been loaded; here it is only logged.
            Console.WriteLine("UserControl_Initialized **** " + _contentLoaded.ToString());
        }
        /// <summary>
        /// Rebuilds the whole screen, but only while OfflineModel.Instance.currentPage is GETBOOKS;
        /// otherwise it only closes the loading overlay. It is also called directly after a
        /// successful sign-in and when "All" is chosen in categories. On every path it ends by
        /// closing the loading overlay.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.currentPage != Screen.GETBOOKS.Value)
            {
                BSShelvesBookPanelView.Instance.getBooksLoadingClose();
                return;
            }
            // Looks up the search box's placeholder text inside the toolbar's template. FindName
            // returns null until that template has been applied, so this needs the toolbar to be
            // loaded first.
            TextBlock txt1 = (TextBlock)(BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark));
            txt1.Text = WinOfflineReader.Properties.Resources.Search_Publishers;
            txt1.Width = 150;

            OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value;

            ObservableCollection<BannerModel> keyWordList = new ObservableCollection<BannerModel>();
            // Sorts banners by bannerType. Type "0" fills banner1 from position 0, and type "1"
            // fills banners 2 to 4 from positions 1 to 3, whatever i is. Type "2" entries go to
            // the scrolling list, and any other type is ignored. A type "1" entry therefore needs
            // BannerList to hold at least four entries.
            for (int i = 0; i < GetBooksViewModel.Instance.BannerList.Count; i++)
            {
                switch (GetBooksViewModel.Instance.BannerList[i].bannerType)
                {
                    case "0":
                        // With no usable landscape URL, the bundled banner-1 image is shown and
                        // Tag is cleared. A click then gets a null BannerModel, no publisher
                        // matches, and banner1_MouseLeftButtonDown does nothing.
                        if (GetBooksViewModel.Instance.BannerList[0].bannerURLLandscape == "" || GetBooksViewModel.Instance.BannerList[0].bannerURLLandscape == null ||
                        GetBooksViewModel.Instance.BannerList[0].bannerURLLandscape == "no_value")
                        {
                            banner1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Banner/banner-1.png", UriKind.RelativeOrAbsolute));
                            banner1.Tag = null;
                            login_icon1.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            banner1.Source = new BitmapImage(new Uri(GetBooksViewModel.Instance.BannerList[0].bannerURLLandscape!));
                            banner1.Tag = GetBooksViewModel.Instance.BannerList[0];

                            // The icon appears when any account's site_id, as text, equals the
                            // banner's accountId. For example, site_id 175 matches "175", but not
                            // "0175". Unlike the publisher lists, this check does not filter on
                            // usertype.
                            var result = from a in BookShelfViewModel.Instance.accountsArrColl where a.site_id.ToString().Equals(GetBooksViewModel.Instance.BannerList[0].accountId) select a;
                            var accountsArrColl = new ObservableCollection<AccountModel>(result);
                            if (accountsArrColl.Count > 0)
                                login_icon1.Visibility = Visibility.Visible;
                            else
                                login_icon1.Visibility = Visibility.Collapsed;
                        }

                        // A null or "1" value for enable gives full opacity, and any other value,
                        // such as "0", dims the banner to 0.33. The banner image click handlers do
                        // not read enable, so a dimmed banner still responds to clicks.
                        if (GetBooksViewModel.Instance.BannerList[0].enable == null || GetBooksViewModel.Instance.BannerList[0].enable == "1")
                            banner1.Opacity = 1.0;
                        else
                            banner1.Opacity = 0.33;
                        break;
                    case "1":
                        // Filled only while Source is null, so a later reload or a second type "1"
                        // entry leaves banners 2 to 4 as first set. A sign-in empties them first.
                        if (banner2.Source == null)
                        {
                            if (GetBooksViewModel.Instance.BannerList[1].bannerURLLandscape == "" || GetBooksViewModel.Instance.BannerList[1].bannerURLLandscape == null ||
                            GetBooksViewModel.Instance.BannerList[1].bannerURLLandscape == "no_value")
                            {
                                banner2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Banner/banner-2.png", UriKind.RelativeOrAbsolute));
                                banner2.Tag = null;
                                login_icon2.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                banner2.Source = new BitmapImage(new Uri(GetBooksViewModel.Instance.BannerList[1].bannerURLLandscape!));
                                banner2.Tag = GetBooksViewModel.Instance.BannerList[1];

                                var result = from a in BookShelfViewModel.Instance.accountsArrColl where a.site_id.ToString().Equals(GetBooksViewModel.Instance.BannerList[1].accountId) select a;
                                var accountsArrColl = new ObservableCollection<AccountModel>(result);
                                if (accountsArrColl.Count > 0)
                                    login_icon2.Visibility = Visibility.Visible;
                                else
                                    login_icon2.Visibility = Visibility.Collapsed;
                            }

                            if (GetBooksViewModel.Instance.BannerList[1].enable == null || GetBooksViewModel.Instance.BannerList[1].enable == "1")
                                banner2.Opacity = 1.0;
                            else
                                banner2.Opacity = 0.33;
                        }

                        if (banner3.Source == null)
                        {
                            if (GetBooksViewModel.Instance.BannerList[2].bannerURLLandscape == "" || GetBooksViewModel.Instance.BannerList[2].bannerURLLandscape == null ||
                            GetBooksViewModel.Instance.BannerList[2].bannerURLLandscape == "no_value")
                            {
                                banner3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Banner/banner-3.png", UriKind.RelativeOrAbsolute));
                                banner3.Tag = null;
                                login_icon3.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                banner3.Source = new BitmapImage(new Uri(GetBooksViewModel.Instance.BannerList[2].bannerURLLandscape!));
                                banner3.Tag = GetBooksViewModel.Instance.BannerList[2];

                                var result = from a in BookShelfViewModel.Instance.accountsArrColl where a.site_id.ToString().Equals(GetBooksViewModel.Instance.BannerList[2].accountId) select a;
                                var accountsArrColl = new ObservableCollection<AccountModel>(result);
                                if (accountsArrColl.Count > 0)
                                    login_icon3.Visibility = Visibility.Visible;
                                else
                                    login_icon3.Visibility = Visibility.Collapsed;
                            }

                            if (GetBooksViewModel.Instance.BannerList[2].enable == null || GetBooksViewModel.Instance.BannerList[2].enable == "1")
                                banner3.Opacity = 1.0;
                            else
                                banner3.Opacity = 0.33;
                        }

                        if (banner4.Source == null)
                        {
                            if (GetBooksViewModel.Instance.BannerList[3].bannerURLLandscape == "" || GetBooksViewModel.Instance.BannerList[3].bannerURLLandscape == null ||
                            GetBooksViewModel.Instance.BannerList[3].bannerURLLandscape == "no_value")
                            {
                                banner4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/Banner/banner-4.png", UriKind.RelativeOrAbsolute));
                                banner4.Tag = null;
                                login_icon4.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                banner4.Source = new BitmapImage(new Uri(GetBooksViewModel.Instance.BannerList[3].bannerURLLandscape!));
                                banner4.Tag = GetBooksViewModel.Instance.BannerList[3];

                                var result = from a in BookShelfViewModel.Instance.accountsArrColl where a.site_id.ToString().Equals(GetBooksViewModel.Instance.BannerList[3].accountId) select a;
                                var accountsArrColl = new ObservableCollection<AccountModel>(result);
                                if (accountsArrColl.Count > 0)
                                    login_icon4.Visibility = Visibility.Visible;
                                else
                                    login_icon4.Visibility = Visibility.Collapsed;
                            }

                            if (GetBooksViewModel.Instance.BannerList[3].enable == null || GetBooksViewModel.Instance.BannerList[3].enable == "1")
                                banner4.Opacity = 1.0;
                            else
                                banner4.Opacity = 0.33;
                        }
                        break;
                    case "2":

                        // The fallback cover path is written back into the shared BannerModel, so
                        // later loads see a path instead of "no_value".
                        if (GetBooksViewModel.Instance.BannerList[i].bannerURLLandscape == "" || GetBooksViewModel.Instance.BannerList[i].bannerURLLandscape == null ||
                        GetBooksViewModel.Instance.BannerList[i].bannerURLLandscape == "no_value")
                            GetBooksViewModel.Instance.BannerList[i].bannerURLLandscape = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";

                        // Sets the list item's tick with the same text match on site_id used for
                        // the fixed banners, also without a usertype filter.
                        var accountsWithSiteId = from a in BookShelfViewModel.Instance.accountsArrColl where a.site_id.ToString().Equals(GetBooksViewModel.Instance.BannerList[i].accountId) select a;
                        var matchingAccounts = new ObservableCollection<AccountModel>(accountsWithSiteId);
                        if (matchingAccounts.Count > 0)
                            GetBooksViewModel.Instance.BannerList[i].tickVisibility = Visibility.Visible;
                        else
                            GetBooksViewModel.Instance.BannerList[i].tickVisibility = Visibility.Collapsed;

                        keyWordList.Add(GetBooksViewModel.Instance.BannerList[i]);
                        break;
                }
            }
            // Clearing ItemsSource first detaches the old list before the freshly built
            // keyWordList is bound.
            BannerList.ItemsSource = null;
            BannerList.ItemsSource = keyWordList;

            // A null search becomes "", and IndexOf("") returns 0, so every publisher passes the
            // name filter. For example, the search "OPEN" matches "Delta Open Books" at index 6,
            // ignoring case.
            string Search = OfflineModel.Instance.SearchContent == null ? "" : OfflineModel.Instance.SearchContent;
            string category = "";

            publishers = new ObservableCollection<publisherListwithCategory>();
            // A remembered category rebuilds only that one group. The combo box then holds that
            // group and "All", and the group is selected again, which fills PublisherList.
            if (OfflineModel.Instance.currentCategory != null)
            {
                category = OfflineModel.Instance.currentCategory;
                // catlist1[0] needs the remembered name to exist in CategoryList. Any name other
                // than "General" that is missing from CategoryList makes the indexer throw.
                var catlist = from x in GetBooksViewModel.Instance.CategoryList where x.categoryName.Equals(category) select x;
                var catlist1 = new ObservableCollection<CategoryModel>(catlist);
                if (category != "General")
                {
                    // Keeps publishers whose categoryId equals that category's id and whose
                    // accountName contains the search text.
                    var list = from x in GetBooksViewModel.Instance.PublisherList where x.categoryId.Equals(catlist1[0].categoryId) && (x.accountName.IndexOf(Search, StringComparison.OrdinalIgnoreCase) >= 0) select x;
                    var tempList = new ObservableCollection<PublisherModel>(list);

                    for (int j = 0; j < tempList.Count; j++)   
                    {
                        // A missing logo falls back to noCoverImage.jpg, and the path is written
                        // back into the shared PublisherModel.
                        if (tempList[j].logoUrl == null || tempList[j].logoUrl == "no_value" || tempList[j].logoUrl == "")
                        {
                            tempList[j].logoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
                        }
                        // A tick here needs an account whose usertype is NORMAL and whose site_id,
                        // as text, equals the publisher's accountId.
                        var accArrCollresult = from a in BookShelfViewModel.Instance.accountsArrColl where a.usertype.Equals(AccountType.NORMAL.Value) && a.site_id.ToString().Equals(tempList[j].accountId) select a;
                        var accountsArrColl = new ObservableCollection<AccountModel>(accArrCollresult);
                        if (accountsArrColl.Count > 0)
                            tempList[j].tickVisibility = Visibility.Visible;
                        else
                            tempList[j].tickVisibility = Visibility.Collapsed;

                        // Only an enable of exactly "0" dims the publisher; null or any other
                        // value stays fully opaque. This differs from the banner rule, where
                        // anything except null or "1" dims.
                        if (tempList[j].enable == "0")
                            tempList[j].Opacity = 0.33;
                        else
                            tempList[j].Opacity = 1.0;
                    }
                    // Groups with no publishers are dropped, so a search matching nothing leaves
                    // publishers empty.
                    if (tempList.Count > 0)
                        publishers.Add(new publisherListwithCategory { category = category, category_order = 2, publisherList = tempList });

                }
                else
                {
                    // The General group holds publishers whose categoryId is exactly the empty
                    // string.
                    var general_list = from x in GetBooksViewModel.Instance.PublisherList where x.categoryId.Equals("") && (x.accountName.IndexOf(Search, StringComparison.OrdinalIgnoreCase) >= 0) select x;
                    var genaralList = new ObservableCollection<PublisherModel>(general_list);
                    for (int j = 0; j < genaralList.Count; j++)
                    {
                        if (genaralList[j].logoUrl == null || genaralList[j].logoUrl == "no_value" || genaralList[j].logoUrl == "")
                        {
                            genaralList[j].logoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
                        }
                        var accArrCollresult = from a in BookShelfViewModel.Instance.accountsArrColl where a.usertype.Equals(AccountType.NORMAL.Value) && a.site_id.ToString().Equals(genaralList[j].accountId) select a;
                        var accountsArrColl = new ObservableCollection<AccountModel>(accArrCollresult);
                        if (accountsArrColl.Count > 0)
                            genaralList[j].tickVisibility = Visibility.Visible;
                        else
                            genaralList[j].tickVisibility = Visibility.Collapsed;

                        if (genaralList[j].enable == "0")
                            genaralList[j].Opacity = 0.33;
                        else
                            genaralList[j].Opacity = 1.0;
                    }
                    if(genaralList.Count > 0)
                    publishers.Add(new publisherListwithCategory { category = "General", category_order = 1, publisherList = genaralList });
                }
                // The combo box gets a copy of the groups plus an "All" entry. The "All" entry
                // carries no publisherList and never enters publishers itself.
                var publisher = new ObservableCollection<publisherListwithCategory>();
                for (int i = 0; i < publishers.Count; i++)
                {
                    publisher.Add(publishers[i]);
                }
                publisher.Add(new publisherListwithCategory { category = "All", category_order = -1 });

                categories.ItemsSource = null;
                // Ascending order puts "All" (order -1) first, then General (order 1), then
                // category groups (order 2). Because OrderBy is stable, category groups keep their
                // CategoryList order.
                categories.ItemsSource = (from a in publisher orderby a.category_order ascending select a);
                categories.SelectedIndex = 1;
            }
            else
            {
                for (int i = 0; i < GetBooksViewModel.Instance.CategoryList.Count; i++)
                {
                    var list = from x in GetBooksViewModel.Instance.PublisherList where x.categoryId.Equals(GetBooksViewModel.Instance.CategoryList[i].categoryId) && (x.accountName.IndexOf(Search, StringComparison.OrdinalIgnoreCase) >= 0) select x;
                    var tempList = new ObservableCollection<PublisherModel>(list);
                    // In this branch category is still "", so each group takes its name from
                    // CategoryList.
                    var categoryName = string.IsNullOrEmpty(category) || category == "All" ? GetBooksViewModel.Instance.CategoryList[i].categoryName : category;
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        if (tempList[j].logoUrl == null || tempList[j].logoUrl == "no_value" || tempList[j].logoUrl == "")
                        {
                            tempList[j].logoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
                        }
                        var result = from a in BookShelfViewModel.Instance.accountsArrColl where a.usertype.Equals(AccountType.NORMAL.Value) && a.site_id.ToString().Equals(tempList[j].accountId) select a;
                        var accountsArrColl = new ObservableCollection<AccountModel>(result);
                        if (accountsArrColl.Count > 0)
                            tempList[j].tickVisibility = Visibility.Visible;
                        else
                            tempList[j].tickVisibility = Visibility.Collapsed;

                        if (tempList[j].enable == "0")
                            tempList[j].Opacity = 0.33;
                        else
                            tempList[j].Opacity = 1.0;
                    }
                    if (tempList.Count > 0)
                        publishers.Add(new publisherListwithCategory { category = categoryName, category_order = 2, publisherList = tempList });
                }
                var general_list = from x in GetBooksViewModel.Instance.PublisherList where x.categoryId.Equals("") && (x.accountName.IndexOf(Search, StringComparison.OrdinalIgnoreCase) >= 0) select x;
                var genaralList = new ObservableCollection<PublisherModel>(general_list);
                for (int j = 0; j < genaralList.Count; j++)
                {
                    if (genaralList[j].logoUrl == null || genaralList[j].logoUrl == "no_value" || genaralList[j].logoUrl == "")
                    {
                        genaralList[j].logoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
                    }
                    var accArrCollresult = from a in BookShelfViewModel.Instance.accountsArrColl where a.usertype.Equals(AccountType.NORMAL.Value) && a.site_id.ToString().Equals(genaralList[j].accountId) select a;
                    var accountsArrColl = new ObservableCollection<AccountModel>(accArrCollresult);
                    if (accountsArrColl.Count > 0)
                        genaralList[j].tickVisibility = Visibility.Visible;
                    else
                        genaralList[j].tickVisibility = Visibility.Collapsed;

                    if (genaralList[j].enable == "0")
                        genaralList[j].Opacity = 0.33;
                    else
                        genaralList[j].Opacity = 1.0;
                }
                if(genaralList.Count > 0)
                publishers.Add(new publisherListwithCategory { category = "General", category_order = 1, publisherList = genaralList });

                var publisher = new ObservableCollection<publisherListwithCategory>();
                for (int i = 0; i < publishers.Count; i++)
                {
                    publisher.Add(publishers[i]);
                }
                // Same combo box layout as the remembered-category branch: the built groups plus a
                // trailing "All" entry with order -1.
                publisher.Add(new publisherListwithCategory { category = "All", category_order = -1 });

                categories.ItemsSource = null;
                categories.ItemsSource = (from a in publisher orderby a.category_order ascending select a);
                // Index 0 is "All". When categories_SelectionChanged is attached, selecting it
                // clears the remembered category and runs this method once more before
                // PublisherList is bound to every group.
                categories.SelectedIndex = 0;
            }

            // The loading overlay is closed after the combo box and list are rebound.
            BSShelvesBookPanelView.Instance.getBooksLoadingClose();
        }
        private void GetBookStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("GetBookStackPanel_Loaded");
        }
        /// <summary>
        /// Handles a click on banner1. A banner with a placeholder image has a null Tag, so site_id
        /// is null, nothing matches, and the click does nothing. Otherwise the first publisher with
        /// the banner's accountId supplies the four shared fields. A visible login icon loads that
        /// publisher's books; a hidden one opens the login screen.
        /// </summary>
        private void banner1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            BannerModel bannerModel = (BannerModel)image!.Tag;
            string site_id = bannerModel?.accountId!;
            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && bannerModel != null)
            {
                logoURL = matchingPublishers[0].logoUrl;
                portalURL = matchingPublishers[0].portalUrl;
                accountID = matchingPublishers[0].accountId;
                accountName = matchingPublishers[0].accountName;
                // IsVisible is false whenever the icon or any of its ancestors is hidden, not only
                // when the icon itself is collapsed.
                if (login_icon1.IsVisible == true)
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.site_id = Convert.ToInt64(site_id);
                    if (accountModel != null)
                    {
                        // Selects the account's position in RetailLogin.publisherList, taking the
                        // index from accountsArrColl. This assumes both lists hold the accounts in
                        // the same order.
                        for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                        {
                            if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                            {
                                ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                break;
                            }
                        }

                        OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                        BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);

                    }

                    // BeginInvoke queues getBookPanelViews until after this handler returns, so
                    // the call on the next line runs first. This banner calls BookListAdd, while
                    // banners 2 to 4 call BooksViews.
                    this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                    BSShelvesBookPanelView.Instance.BookListAdd();
                }
                else
                {
                    showLogin();
                }
            }

        }
        /// <summary>
        /// Same flow as banner1, keyed on login_icon2, and it shows books through BooksViews with
        /// the stored view mode.
        /// </summary>
        private void banner2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            BannerModel bannerModel = (BannerModel)image!.Tag;
            string site_id = bannerModel?.accountId!;
            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && bannerModel != null)
            {
                logoURL = matchingPublishers[0].logoUrl;
                portalURL = matchingPublishers[0].portalUrl;
                accountID = matchingPublishers[0].accountId;
                accountName = matchingPublishers[0].accountName;
                // The choice between loading books and showing the login screen rests on the
                // icon's current visibility, set during the last load.
                if (login_icon2.IsVisible == true)
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.site_id = Convert.ToInt64(site_id);
                    if (accountModel != null)
                    {
                        for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                        {
                            if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                            {
                                ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                break;
                            }
                        }

                        // The shared ShelvesEvent is set before GetBooks so both carry
                        // PUBLISHERBOOKS.
                        OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                        BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);
                    }

                    this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
                else
                {
                    showLogin();
                }
            }
        }
        /// <summary>
        /// Same flow as banner2, for banner3 and login_icon3.
        /// </summary>
        private void banner3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            BannerModel bannerModel = (BannerModel)image!.Tag;
            string site_id = bannerModel?.accountId!;
            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && bannerModel != null)
            {
                logoURL = matchingPublishers[0].logoUrl;
                portalURL = matchingPublishers[0].portalUrl;
                accountID = matchingPublishers[0].accountId;
                accountName = matchingPublishers[0].accountName;
                // A hidden login_icon3 sends the click to showLogin with the details copied above.
                if (login_icon3.IsVisible == true)
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.site_id = Convert.ToInt64(site_id);
                    if (accountModel != null)
                    {
                        for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                        {
                            if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                            {
                                ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                break;
                            }
                        }

                        OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                        BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);

                    }

                    this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
                else
                {
                    showLogin();
                }
            }
        }
        /// <summary>
        /// Same flow as banner2, for banner4 and login_icon4.
        /// </summary>
        private void banner4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            BannerModel bannerModel = (BannerModel)image!.Tag;
            string site_id = bannerModel?.accountId!;
            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && bannerModel != null)
            {
                logoURL = matchingPublishers[0].logoUrl;
                portalURL = matchingPublishers[0].portalUrl;
                accountID = matchingPublishers[0].accountId;
                accountName = matchingPublishers[0].accountName;
                // A hidden login_icon4 sends the click to showLogin with the details copied above.
                if (login_icon4.IsVisible == true)
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.site_id = Convert.ToInt64(site_id);
                    if (accountModel != null)
                    {
                        for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                        {
                            if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                            {
                                ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                break;
                            }
                        }

                        OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                        BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);

                    }

                    this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
                else
                {
                    showLogin();
                }
            }
        }

        /// <summary>
        /// Handles a click inside the banner list. OriginalSource is the innermost element clicked,
        /// and its DataContext is inherited from the item container, so any part of an item yields
        /// that item's BannerModel. Only banners with enable "1" react, unlike the fixed banner
        /// images.
        /// </summary>
        private void bannerList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BannerModel bannerModel = ((FrameworkElement)e.OriginalSource).DataContext as BannerModel;
            string site_id = bannerModel!.accountId!;

            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && bannerModel != null)
            {
                if (bannerModel.enable == "1")
                {
                    logoURL = matchingPublishers[0].logoUrl;
                    portalURL = matchingPublishers[0].portalUrl;
                    accountID = matchingPublishers[0].accountId;
                    accountName = matchingPublishers[0].accountName;
                    // The tick comes from the matching publisher's tickVisibility, which
                    // UserControl_Loaded sets with the NORMAL usertype filter. The banner's own
                    // tickVisibility is not used here.
                    if (matchingPublishers[0].tickVisibility != System.Windows.Visibility.Visible)
                    {
                        showLogin();
                        // Focus is requested here right away, in addition to the delayed focus
                        // that showLogin queues.
                        loginScreen!.UserNameTxt.Focus();
                    }
                    else
                    {
                        AccountModel accountModel = new AccountModel();
                        accountModel.site_id = Convert.ToInt64(site_id);
                        if (accountModel != null)
                        {
                            for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                            {
                                if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                                {
                                    ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                    break;
                                }
                            }

                            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                            BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);
                        }

                        // Queued after this handler; BooksViews on the next line runs first.
                        this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                        BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click inside a publisher group. The clicked element's inherited DataContext
        /// gives the PublisherModel. It proceeds only when enable is "1", and the first publisher
        /// with the same accountId decides between login and loading books.
        /// </summary>
        private void publisherList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PublisherModel publisherModel = ((FrameworkElement)e.OriginalSource).DataContext as PublisherModel;
            string site_id = publisherModel!.accountId!;

            var result = from x in GetBooksViewModel.Instance.PublisherList where x.accountId.Equals(site_id) select x;
            var matchingPublishers = new ObservableCollection<PublisherModel>(result);
            if (matchingPublishers.Count > 0 && publisherModel != null)
            {
                if (publisherModel.enable == "1")
                {
                    logoURL = matchingPublishers[0].logoUrl;
                    portalURL = matchingPublishers[0].portalUrl;
                    accountID = matchingPublishers[0].accountId;
                    accountName = matchingPublishers[0].accountName;
                    // tickVisibility was set by UserControl_Loaded, so this reflects accounts as
                    // they were at the last load.
                    if (matchingPublishers[0].tickVisibility != System.Windows.Visibility.Visible)
                    {
                        showLogin();
                    }
                    else
                    {
                        AccountModel accountModel = new AccountModel();
                        accountModel.site_id = Convert.ToInt64(site_id);
                        if (accountModel != null)
                        {
                            // Selects the same index in RetailLogin.publisherList that the account
                            // holds in accountsArrColl.
                            for (int i = 0; i < BookShelfViewModel.Instance.accountsArrColl.Count; i++)
                            {
                                if (BookShelfViewModel.Instance.accountsArrColl[i].site_id == accountModel.site_id)
                                {
                                    ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = i;
                                    break;
                                }
                            }

                            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                            BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, accountModel);
                        }

                        // Queued after this handler; BooksViews on the next line runs first.
                        this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBookPanelViews(); }));
                        BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                    }
                }
            }
        }

        /// <summary>
        /// The handler detaches itself while it works, so selection changes made inside, such as
        /// the SelectedIndex set by UserControl_Loaded, do not run it again. It reattaches at the
        /// end.
        /// </summary>
        private void categories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            categories.SelectionChanged -= categories_SelectionChanged;
            publisherListwithCategory? selecteditem = categories.SelectedItem as publisherListwithCategory;
            if (selecteditem != null)
            {
                 // A real group is remembered in OfflineModel.Instance.currentCategory, so the
                 // next load rebuilds only that group. PublisherList is then bound to the groups
                 // with that name.
                 if (selecteditem.category_order != -1)
                {
                    AllClicked = false;
                    OfflineModel.Instance.currentCategory = selecteditem.category;
                    var result = from x in publishers where x.category.Equals(selecteditem.category) select x;
                    PublisherList.ItemsSource = null;
                    PublisherList.ItemsSource = from x in publishers where x.category.Equals(selecteditem.category) select x;
                }
                 else
                {
                    // Choosing "All" forgets the category and rebuilds everything. The call
                    // recreates publishers, so the binding below uses the new groups in order:
                    // General first, then categories.
                    OfflineModel.Instance.currentCategory = null;
                    UserControl_Loaded(null, null);
                    PublisherList.ItemsSource = null;
                    PublisherList.ItemsSource = (from a in publishers orderby a.category_order ascending select a);
                } 
            }
            categories.SelectionChanged += categories_SelectionChanged;
        }

        /// <summary>
        /// Each wheel event scrolls exactly one line up or down, whatever the size of Delta, and it
        /// makes the vertical scrollbar visible. Marking the event handled stops the default wheel
        /// scrolling.
        /// </summary>
        private void scroller_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollViewer!.LineUp();
            }
            else
            {
                scrollViewer!.LineDown();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Attached to the control's KeyDown in the constructor; it only logs the key pressed.
        /// </summary>
        private void publisherList_KeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine("Key Event Clicked.............................." + e.Key.ToString());
        }
    }
}

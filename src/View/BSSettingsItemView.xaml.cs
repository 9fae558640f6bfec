/*
 * Builds one account row for the bookshelf settings panel and runs that account's sync and logout.
 * The constructor reads the account at the given index from BookShelfViewModel: Accounts in
 * Scholar mode, otherwise AccountsNor. It fills the labels and logos, formats the last sync time,
 * and copies the site and user ids into fields. Sync is a chain of commands, each started from the
 * previous one's CompleteEvent: SiteConfiguration and SyncBookshelf, then AccountQueue and a
 * REFRESHSTATUS BooksDetails, then an ALLBOOKS BooksDetails, then a UI refresh, a pooled
 * SyncCommand and a thumbnail fetch. Logout asks for confirmation, then runs LogoutCommand or the
 * local Scholarlogout, and finishes in logoutUserCommand_CompleteEvent, which resets the shelves.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using WinOfflineReader.Commands;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using Newtonsoft.Json;

using System.Windows.Input;
using WinOfflineReader.Enum;
using System.Windows.Threading;
using System.Linq;
using System.Collections.ObjectModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSSettingsItemView.xaml
    /// </summary>
    public partial class BSSettingsItemView : UserControl
    {
        /// <summary>
        /// Bubbling routed event raised by logoutUserCommand_CompleteEvent when the branding is not
        /// IPCReader and no books remain, so an ancestor element can return to the login screen.
        /// </summary>
        public static readonly RoutedEvent LoginScreenEvent =
                     EventManager.RegisterRoutedEvent("LoginScreen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BSSettingsItemView));
        /// <summary>
        /// Copied as strings from the selected account in the constructor. Read later by the logout
        /// commands and by updatedbookDetails_CompleteEvent, which converts site_id back to a
        /// number.
        /// </summary>
        private string site_id;
        /// <summary>
        /// Passed on to LogoutCommand. It is "normal" when no publisher accounts exist.
        /// </summary>
        private string user_type;
        /// <summary>
        /// Passed to LogoutCommand as siteUrl.
        /// </summary>
        private string site_URL;
        /// <summary>
        /// Set only in the two branches that read an account; the AccountsNor.Count == 0 branch
        /// leaves it unset.
        /// </summary>
        private string user_id;
        /// <summary>
        /// Set to the current time when sync starts. Replaced by the server's lastSyncTime when
        /// that is positive, and shown as hh:mm tt once the bookshelf reload completes.
        /// </summary>
        private DateTime syncTime;
        /// <summary>
        /// Set from sync.Tag when sync is clicked, not from the constructor argument. Every later
        /// handler in the sync chain indexes the account lists with it.
        /// </summary>
        private int indx;

        /// <summary>
        /// indx is a position in Accounts when Scholar mode is on and that list is non-empty,
        /// otherwise a position in AccountsNor.
        /// </summary>
        public BSSettingsItemView(int indx)
        {
            InitializeComponent();

            // Scholar rows use the bundled Institution and Profile images from the application's
            // Images folder, picked by the Wiley resource name.
            if (OfflineModel.Instance.Scholar && BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                imgLogo.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Wiley + "/Institution.png", UriKind.RelativeOrAbsolute));
                ProfileLogo.Visibility = Visibility.Visible;
                ProfileLogo.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Wiley + "/Profile.png", UriKind.RelativeOrAbsolute));
                user_type = BookShelfViewModel.Instance.Accounts[indx].usertype.ToString();
                site_id = BookShelfViewModel.Instance.Accounts[indx].site_id.ToString();
                user_id = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                site_URL = BookShelfViewModel.Instance.Accounts[indx].site_url.ToString();
                // The row index is stored on both buttons so the click handlers can read it back
                // with Convert.ToInt32.
                logout.Tag = indx;
                sync.Tag = indx;
                Title.Text = BookShelfViewModel.Instance.Accounts[indx].username.ToString();
                user.Text = BookShelfViewModel.Instance.Accounts[indx].firstname.ToString();
                // A first name of "Imp" or an empty first name hides both the profile icon and the
                // name text.
                if (BookShelfViewModel.Instance.Accounts[indx].firstname.ToString() == "Imp" || BookShelfViewModel.Instance.Accounts[indx].firstname.ToString() == "")
                {
                    ProfileLogo.Visibility = Visibility.Hidden;
                    user.Visibility = Visibility.Hidden;
                }
                // The current token is parsed into a JSON string and deserialized. A null AuthType
                // makes the first name the title and swaps the main logo to Profile.png.
                string app = UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token);
                Scholar_Token_Parser item = JsonConvert.DeserializeObject<Scholar_Token_Parser>(app);
                if (item.AuthType == null)
                {
                    Title.Text = BookShelfViewModel.Instance.Accounts[indx].firstname.ToString();
                    imgLogo.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Wiley + "/Profile.png", UriKind.RelativeOrAbsolute));
                    ProfileLogo.Visibility = Visibility.Hidden;
                    user.Visibility = Visibility.Hidden;
                }
                syncDtae.Text = BookShelfViewModel.Instance.Accounts[indx].last_sync_date.ToString();
                user.ToolTip = BookShelfViewModel.Instance.Accounts[indx].username.ToString();
                if (BookShelfViewModel.Instance.Accounts[indx].last_sync_date == "")
                {
                    BookShelfViewModel.Instance.Accounts[indx].last_sync_date = "0";
                }
                DateTime dtsync = new DateTime();
                // A value of "0" skips the Scholar parsing and goes to the Unix-seconds branch
                // below.
                if (OfflineModel.Instance.Scholar && (BookShelfViewModel.Instance.Accounts[indx].last_sync_date != "0"))
                {
                        // eLibrary institutional accounts store last_sync_date as Unix seconds,
                        // and their sync button is hidden.
                        if (OfflineModel.Instance.Elibrary && AccountType.INSTITUTIONAL.Value == AccountType.ScholarAccounttype(JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token))))
                        {
                            dtsync = DateConversion.Instance.UnixTimeStampToDateTime(Convert.ToDouble(BookShelfViewModel.Instance.Accounts[indx].last_sync_date));
                            sync.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // The string is read as yyyyMMdd, one separator character, then
                            // HHmmss. Each insert index counts the characters already added, so
                            // the inserts at 4, 7, 13 and 16 produce yyyy-MM-dd?HH:mm:ss, which
                            // DateTime.Parse reads.
                            string synTime = BookShelfViewModel.Instance.Accounts[indx].last_sync_date.ToString();
                            synTime = synTime.Insert(4, "-");
                            synTime = synTime.Insert(7, "-");
                            synTime = synTime.Insert(13, ":");
                            synTime = synTime.Insert(16, ":");
                            dtsync = DateTime.Parse(synTime);
                        }
                }
                else
                {
                    // The value is Unix seconds. "0" lands at the epoch, so the row takes the
                    // date-only branch below.
                    dtsync = DateConversion.Instance.UnixTimeStampToDateTime(Convert.ToDouble(BookShelfViewModel.Instance.Accounts[indx].last_sync_date));
                }


                // Both sides are formatted as dd-MM-yyyy strings, so only the calendar day is
                // compared.
                var histDate = dtsync.Date;
                var histDate1 = histDate.ToString("dd-MM-yyyy");
                var currentDate = DateTime.Today;
                currentDate = currentDate.Date;
                // Synced today: the message row collapses to zero height and only the time is
                // shown, or the full date and time in Scholar mode. Any other day: the 42-pixel
                // message row is shown with the date only.
                if (histDate1 == currentDate.ToString("dd-MM-yyyy"))
                {
                    messageRow.Height = new GridLength(0);
                    syncDtae.Text = dtsync.ToString("hh:mm tt");
                    if (OfflineModel.Instance.Scholar)
                    {
                        syncDtae.Text = dtsync.ToString("MMM dd, yyyy, hh:mm:ss tt");
                    }
                }
                else
                {
                    messageRow.Height = new GridLength(42);
                    syncDtae.Text = dtsync.ToString("dd-MM-yyyy");
                }
                // The open-shelf button appears only when there is more than one publisher
                // account. Even in this Scholar branch the check uses AccountsNor.
                if (BookShelfViewModel.Instance.AccountsNor.Count == 1)
                {
                    openShelf.IsEnabled = false;
                    openShelf.Visibility = Visibility.Collapsed;
                }
                else
                {
                    openShelf.IsEnabled = true;
                    openShelf.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // With no publisher accounts, the site and URL come from OfflineModel's current
                // values. No labels are filled and neither button gets a Tag.
                if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                {
                    site_id = OfflineModel.Instance.currentSiteID;
                    user_type = "normal";
                    site_URL = OfflineModel.Instance.pub_SiteURL;
                }
                else
                {
                    AccountModel item = BookShelfViewModel.Instance.AccountsNor[indx];
                    // Logo loading is wrapped so that a URI that cannot be parsed or loaded leaves
                    // the default image and the row still builds.
                    try
                    {
                        // Branded readers other than IPCReader show the publisher logo. IPCReader
                        // shows the account's own site_logo and hides the profile icon.
                        if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value)
                        {
                            imgLogo.Source = new BitmapImage(new Uri(OfflineModel.Instance.pub_LogoURL, UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            imgLogo.Source = new BitmapImage(new Uri(item.site_logo));
                            ProfileLogo.Visibility = Visibility.Hidden;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    site_id = item.site_id.ToString();
                    user_id = item.user_id.ToString();
                    site_URL = item.site_url.ToString();
                    user_type = item.usertype.ToString();
                    logout.Tag = indx;
                    sync.Tag = indx;
                    Title.Text = item.publishername.ToString();
                    syncDtae.Text = item.last_sync_date.ToString();
                    // West Academic branding renames the logout button and shows the bare
                    // username. Other brandings prefix the name with the User_Name label.
                    if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.West_academic)
                    {
                        logout.Content = WinOfflineReader.Properties.Resources.Sign_out;
                        user.Text = item.username.ToString();
                    }
                    else
                    {
                        user.Text = Properties.Resources.User_Name + " : " + item.username.ToString();
                    }
                    user.ToolTip = item.username.ToString();

                    // Same empty-to-"0" rewrite as in the Scholar branch, done on the shared
                    // AccountModel.
                    if (item.last_sync_date == "") item.last_sync_date = "0";

                    // Publisher accounts always store Unix seconds; there is no yyyyMMdd parsing
                    // on this path.
                    DateTime dtsync = DateConversion.Instance.UnixTimeStampToDateTime(Convert.ToDouble(item.last_sync_date));


                    var histDate = dtsync.Date;
                    var histDate1 = histDate.ToString("dd-MM-yyyy");
                    var currentDate = DateTime.Today;
                    currentDate = currentDate.Date;
                    // Same day test as in the Scholar branch: time only when synced today,
                    // otherwise the date with the 42-pixel message row.
                    if (histDate1 == currentDate.ToString("dd-MM-yyyy"))
                    {
                        messageRow.Height = new GridLength(0);
                        syncDtae.Text = dtsync.ToString("hh:mm tt");
                    }
                    else
                    {
                        messageRow.Height = new GridLength(42);
                        syncDtae.Text = dtsync.ToString("dd-MM-yyyy");
                    }

                    if (BookShelfViewModel.Instance.AccountsNor.Count == 1)
                    {
                        openShelf.IsEnabled = false;
                        openShelf.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        openShelf.IsEnabled = true;
                        openShelf.Visibility = Visibility.Visible;
                    }

                    // Lexis branding loads BookShelfStyle.xaml from this assembly's component
                    // resources and applies its LexusLogoutButton style. If that key is not a
                    // Style, the cast gives null.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Lexis_Reader)
                    {
                        ResourceDictionary LexisStyle = new ResourceDictionary();
                        LexisStyle.Source = new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", UriKind.RelativeOrAbsolute);
                        logout.Style = LexisStyle["LexusLogoutButton"] as Style;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an AccountModel carrying only site_id and usertype and makes it the single
        /// CurrentAccount. It then loads that site's publisher books and switches the panel to the
        /// OpenShelf view.
        /// </summary>
        private void openShelf_Click(object sender, RoutedEventArgs e)
        {
            AccountModel item = new AccountModel();
            item.site_id = Convert.ToInt32(site_id);
            item.usertype = user_type;
            if (item != null)
            {
                // sync.Tag holds the row index set in the constructor. When no Tag was set,
                // Convert.ToInt32 of null yields 0.
                OfflineModel.Instance.currentShelfIndex = Convert.ToInt32(sync.Tag);
                BookShelfViewModel.Instance.CurrentAccount.Clear();
                BookShelfViewModel.Instance.CurrentAccount.Add(item);
                OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                BooksViewModel.instance.GetBooks(ShelvesEvent.PUBLISHERBOOKS.Value, item);
            }
            BSShelvesBookPanelView.Instance.BooksViews("OpenShelf");
        }

        public RoutedEventArgs RoutedEventArgs
        {
            get;
            set;
        }

        /// <summary>
        /// Returns silently when no connection is reported. Otherwise it reads the row index from
        /// sync.Tag, starts site configuration, and queues the bookshelf sync that begins the
        /// completion chain.
        /// </summary>
        public void sync_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                return;
            }
            try
            {
                indx = Convert.ToInt32(sync.Tag);
                string siteUrl = "";
                string uid = "";
                string numi = "";
                // The ids read here are captured by the dispatcher lambda below and used for the
                // SyncBookshelfCommand.
                if (OfflineModel.Instance.Scholar)
                {
                    // Scholar mode lists every account, so the row's indx picks it in Accounts.
                    siteUrl = BookShelfViewModel.Instance.Accounts[indx].site_url.ToString();
                    uid = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                    numi = BookShelfViewModel.Instance.Accounts[indx].site_id.ToString();
                }
                else
                {
                    siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
                    uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                    numi = BookShelfViewModel.Instance.AccountsNor[indx].site_id.ToString();
                }

                // Global flag set before any command starts.
                OfflineModel.Instance.syncClicked = true;

                // Invoke is synchronous, so the label change and command setup finish on the UI
                // thread before this handler returns.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    sync.Content = Properties.Resources.Syncing;
                    // Provisional sync time: the current time, converted by convertDate to
                    // seconds, added to the Unix epoch. syncBookDetails_CompleteEvent replaces it
                    // when the server sends a positive value.
                    syncTime = new DateTime(1970, 1, 1);
                    syncTime = syncTime.AddSeconds(DateConversion.Instance.convertDate(System.DateTime.Now.ToString()));

                    // Forces a layout pass after the label changes to Syncing.
                    this.UpdateLayout();
                    SiteConfigurationCommand siteConfigCommand = new SiteConfigurationCommand();

                    if (OfflineModel.Instance.Scholar)
                    {
                        siteConfigCommand.siteUrl = BookShelfViewModel.Instance.Accounts[indx].site_url.ToString();
                        siteConfigCommand.uid = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                        siteConfigCommand.userID = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                        siteConfigCommand.siteID = BookShelfViewModel.Instance.Accounts[indx].site_id;
                        siteConfigCommand.userType = BookShelfViewModel.Instance.Accounts[indx].usertype.ToString();
                    }
                    else
                    {
                        siteConfigCommand.siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
                        siteConfigCommand.uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                        siteConfigCommand.userID = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                        siteConfigCommand.siteID = BookShelfViewModel.Instance.AccountsNor[indx].site_id;
                        siteConfigCommand.userType = BookShelfViewModel.Instance.AccountsNor[indx].usertype.ToString();
                    }
                    // Handlers are attached before the command starts, so a completion raised
                    // during execute or setOfflineCongif is still received.
                    siteConfigCommand.CompleteEvent += siteConfigCommand_CompleteEvent;
                    siteConfigCommand.ErrorEvent += new WinOfflineReader.Commands.AbstractCommand.Error(siteConfigCommand_ErrorEvent);
                    // Scholar accounts go through setOfflineCongif with the site id, user id and
                    // user type instead of execute.
                    if (OfflineModel.Instance.Scholar)
                    {
                        siteConfigCommand.setOfflineCongif(BookShelfViewModel.Instance.Accounts[indx].site_id, BookShelfViewModel.Instance.Accounts[indx].user_id.ToString(), BookShelfViewModel.Instance.Accounts[indx].usertype);
                    }
                    else
                    {
                        siteConfigCommand.execute();
                    }

                    //Get Books with Progress from SyncBookshelf
                    SyncBookshelfCommand syncBookDetails = new SyncBookshelfCommand();
                    if (OfflineModel.Instance.Scholar)
                    {
                        Title.Text = BookShelfViewModel.Instance.Accounts[indx].username.ToString();
                        syncBookDetails.uid = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                        syncBookDetails.siteID = Convert.ToInt32(BookShelfViewModel.Instance.Accounts[indx].site_id);
                        // The global current site is switched to the account being synced before
                        // the bookshelf sync runs.
                        OfflineModel.Instance.currentSiteID = syncBookDetails.siteID.ToString();
                        syncBookDetails.siteUrl = siteUrl;
                        syncBookDetails.userID = uid;
                    }
                    else
                    {
                        Title.Text = BookShelfViewModel.Instance.AccountsNor[indx].publishername.ToString();
                        syncBookDetails.uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                        syncBookDetails.siteID = Convert.ToInt32(BookShelfViewModel.Instance.AccountsNor[indx].site_id);
                        OfflineModel.Instance.currentSiteID = syncBookDetails.siteID.ToString();
                        syncBookDetails.siteUrl = siteUrl;
                        syncBookDetails.userID = uid;
                    }

                    // Completion of this command continues the chain in
                    // syncBookDetails_CompleteEvent.
                    syncBookDetails.CompleteEvent += syncBookDetails_CompleteEvent;
                    syncBookDetails.ErrorEvent += syncBookDetails_ErrorEvent;

                    // The bookshelf sync runs on a thread-pool thread so this UI-thread lambda can
                    // return.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        syncBookDetails.execute();
                    });

                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Errors from site configuration are ignored; the bookshelf sync proceeds independently.
        /// </summary>
        private void siteConfigCommand_ErrorEvent(string msg)
        {
        }

        private void siteConfigCommand_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("siteConfigCommand_CompleteEvent");
        }

        /// <summary>
        /// Second stage. A positive lastSyncTime is taken as Unix seconds in UTC and converted to
        /// local time; zero or negative keeps the provisional time. It then runs the account queue
        /// and a REFRESHSTATUS BooksDetailsCommand, whose completion continues the chain.
        /// </summary>
        private void syncBookDetails_CompleteEvent(object sender, EventArgs e)
        {
            try
            {
                // If sender is not a SyncBookshelfCommand, the cast gives null and the resulting
                // exception is caught and logged below.
                SyncBookshelfCommand command = sender as SyncBookshelfCommand;
                if (command.lastSyncTime > 0)
                {
                    syncTime = new DateTime(1970, 1, 1);
                    syncTime = syncTime.AddSeconds(command.lastSyncTime);
                    TimeZone localZone = TimeZone.CurrentTimeZone;
                    syncTime = localZone.ToLocalTime(syncTime);
                }
                
                BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
                AccountQueueCommand cmd = new AccountQueueCommand();
                cmd.execute();
                BooksDetailsCommand updatedbookDetails = new BooksDetailsCommand();
                updatedbookDetails.action = ShelvesEvent.REFRESHSTATUS.Value;
                updatedbookDetails.CompleteEvent += updatedbookDetails_CompleteEvent;
                updatedbookDetails.execute();
            }
            catch (Exception ex)
            {
                // Any failure here ends the chain, so the later stages do not run.
                Console.WriteLine("Message :-87-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Third stage. Reloads all books for this row's site, using only site_id from the field.
        /// IPCReader branding also switches the shelf mode to publisher books.
        /// </summary>
        private void updatedbookDetails_CompleteEvent(object sender, EventArgs e)
        {
            try
            {
                BooksDetailsCommand command1 = new BooksDetailsCommand();
                if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
                {
                    OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                }
                command1.action = ShelvesEvent.ALLBOOKS.Value;
                AccountModel acc = new AccountModel();
                // Convert.ToInt64 of a null site_id gives 0. A non-numeric value throws and is
                // swallowed below.
                acc.site_id = Convert.ToInt64(site_id);
                command1.account = acc;
                command1.CompleteEvent += bookshelf_CompleteEvent;
                command1.ErrorEvent += bookshelf_ErrorEvent;
                command1.execute();
            }
            catch (Exception)
            {
            }
        }

        // refresh the bookshelf when sync event is completed
        private void bookshelf_CompleteEvent(object sender, EventArgs e)
        {
            // UI work is marshalled to the dispatcher. The label returns to SyncNow, the sync time
            // is shown, the search box is cleared and the book list is refreshed; failures in this
            // block are ignored.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                sync.Content = Properties.Resources.SyncNow;
                syncDtae.Text = syncTime.ToString("hh:mm tt");
                try
                {
                    BSToolBar.Instance.SearchTextBox.Text = "";
                    (((Offline)Application.Current.MainWindow).bsView.bsshelbookview as BSShelvesBookPanelView).BsBooksView.ListRefresh();
                }
                catch { }
            }));

            // Non-PublisherReader brandings select this row's publisher shelf, or just redraw when
            // it is already selected. PublisherReader resets the shelves list to its first entry,
            // or redraws when it is already there.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.PublisherReader.Value)
            {
                if (ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex == indx)
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                else
                    ShelvesView.Instance.PublishershelfSelection(indx);
            }
            else
            {
                if (ShelvesView.Instance.shelvesList.SelectedIndex == 0)
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                else
                    ShelvesView.Instance.shelvesList.SelectedIndex = 0;
            }

            // Account fields are read on the calling thread so the pooled lambda captures plain
            // strings rather than indexing the lists later.
            string siteUrl = "";
            string uid = "";
            string siteid = "";
            if (OfflineModel.Instance.Scholar)
            {
                siteUrl = BookShelfViewModel.Instance.Accounts[indx].site_url.ToString();
                uid = BookShelfViewModel.Instance.Accounts[indx].user_id.ToString();
                siteid = BookShelfViewModel.Instance.Accounts[indx].site_id.ToString();
            }
            else
            {
                siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
                uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                siteid = BookShelfViewModel.Instance.AccountsNor[indx].site_id.ToString();
            }

            // The final sync runs on its own pool thread.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // This local SyncCommand named sync hides the sync button field inside the lambda.
                SyncCommand sync = new SyncCommand();
                sync.siteUrl = siteUrl;
                sync.uid = uid;
                sync.site_id = siteid;
                sync.action = "";
                sync.execute();
            });

            // Thumbnail fetching starts after the sync is queued, not after it finishes.
            ThumbnailDetailsCommand thumbnailCmd = new ThumbnailDetailsCommand();
            thumbnailCmd.CompleteEvent += thumbnailCmd_CompleteEvent;
            thumbnailCmd.ErrorEvent += thumbnailCmd_ErrorEvent;
            thumbnailCmd.execute();
        }

        private void publisherlogoCmd_ErrorEvent(string msg)
        {
        }

        private void publisherlogoCmd_CompleteEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Thumbnail errors are ignored.
        /// </summary>
        private void thumbnailCmd_ErrorEvent(string msg)
        {
        }

        /// <summary>
        /// Dispatches to the UI thread, then hands updateThumb to a new dedicated thread with the
        /// command's dams_id and thumbFile. The try covers only the cast and thread start, not the
        /// work inside the thread.
        /// </summary>
        private void thumbnailCmd_CompleteEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    ThumbnailDetailsCommand data = sender as ThumbnailDetailsCommand;
                    Thread t = new Thread(() => BSShelvesBookPanelView.Instance.updateThumb(data.dams_id, data.thumbFile));
                    t.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-1-: " + ex.ToString());
                }
            }));
        }

        private void authUserCommand_ErrorEvent(string msg)
        {
            Console.WriteLine("Error:::" + msg);
        }

        /// <summary>
        /// An ALLBOOKS failure is ignored, so bookshelf_CompleteEvent does not run and the label is
        /// not reset here.
        /// </summary>
        private void bookshelf_ErrorEvent(string msg)
        {
        }

        /// <summary>
        /// A bookshelf sync failure is ignored, so none of the later stages run.
        /// </summary>
        private void syncBookDetails_ErrorEvent(string msg)
        {
        }

        /// <summary>
        /// Clears the search box and asks for Yes/No confirmation. On Yes, a LogoutCommand is built
        /// from the fields copied in the constructor. Scholar mode does not run that command: it
        /// removes the account locally and calls the completion handler directly with null
        /// arguments.
        /// </summary>
        private void logout_Click(object sender, RoutedEventArgs e)
        {
            BSToolBar.Instance.SearchTextBox.Text = "";
            string mess = WinOfflineReader.Properties.Resources.txtAlltheDataRemove;
            MessageBoxButton button = MessageBoxButton.YesNo;
            MessageBoxImage icon = MessageBoxImage.Exclamation;
            MessageBoxResult messBoxResult = System.Windows.MessageBox.Show(mess, "", button, icon);
            switch (messBoxResult)
            {
                case MessageBoxResult.Yes:
                    {
                        BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
                        LogoutCommand cmd1 = new LogoutCommand();
                        cmd1.site_id = site_id;
                        cmd1.user_id = user_id;
                        cmd1.user_type = user_type;
                        cmd1.siteUrl = site_URL;
                        cmd1.CompleteEvent += logoutUserCommand_CompleteEvent;
                        if (OfflineModel.Instance.Scholar == true)
                        {
                            Scholarlogout();
                            // Called directly because no command raises CompleteEvent on the
                            // Scholar path. The handler ignores its arguments.
                            logoutUserCommand_CompleteEvent(null, null);
                        }
                        else
                        {
                            cmd1.execute();
                        }
                        break;
                    }
                case MessageBoxResult.No:
                    break;
                case MessageBoxResult.Cancel:
                    break;
            }
        }

        /// <summary>
        /// With no publisher accounts left, the main window is told to close the login screen with
        /// the IsLogOut status. Otherwise the same LogoutCommand as logout_Click runs for this row.
        /// </summary>
        private void SociallogWin_LoginScreenCloseEvent(string status)
        {
            if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
            {
                ((Offline)Application.Current.MainWindow).LoginScreenClose("IsLogOut");
            }
            else
            {
                LogoutCommand cmd1 = new LogoutCommand();
                cmd1.site_id = site_id;
                cmd1.user_id = user_id;
                cmd1.user_type = user_type;
                cmd1.siteUrl = site_URL;
                cmd1.CompleteEvent += logoutUserCommand_CompleteEvent;
                cmd1.execute();
            }
        }

        /// <summary>
        /// Ignores sender and e, so it can be called with nulls. It restores the main window after
        /// a social login, then chooses one of three screens from the remaining account and book
        /// counts.
        /// </summary>
        public void logoutUserCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (OfflineModel.Instance.socialLogin)
            {
                // The main window is re-enabled, and the overlay text and progress ring are
                // hidden, only when txtBlk is still a child of mainGrid.
                if (((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                {
                    ((Offline)Application.Current.MainWindow).IsEnabled = true;
                    ((Offline)Application.Current.MainWindow).txtBlk.Visibility = Visibility.Hidden;
                    ((Offline)Application.Current.MainWindow).UpdateLayout();
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                }
            }
            // Non-IPCReader brandings with no books left re-sort the panel and raise
            // LoginScreenEvent for ancestors to handle.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value && BooksViewModel.instance.AllBooksCount == 0)
            {
                BSShelvesBookPanelView.Instance.SortRefresh();
                this.RaiseEvent(new RoutedEventArgs(LoginScreenEvent));
            }
            else
            {
                // No accounts and no books: selections are cleared to -1, the page becomes
                // GETBOOKS, and the view and publisher-list reloads are queued on the dispatcher.
                // DoEvents then runs after them.
                if (BookShelfViewModel.Instance.Accounts.Count == 0 && BooksViewModel.instance.AllBooksCount == 0)
                {
                    // Each list is null-checked before its selection is cleared.
                    if (ShelvesView.Instance.shelvesList != null)
                    {
                        ShelvesView.Instance.shelvesList.SelectedIndex = -1;
                    }
                    if (ShelvesView.Instance.RetailLogin != null)
                    {
                        ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = -1;
                    }
                    OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value;
                    this.Dispatcher.BeginInvoke((Action)(() => { BSShelvesBookPanelView.Instance.getBooksViews(); }));
                    this.Dispatcher.BeginInvoke((Action)(() => { ShelvesView.Instance.getPublisherList(); }));
                    ShelvesView.DoEvents();
                }
                else
                {
                    // Otherwise the shelf mode becomes ALLBOOKS while downloaded books are loaded.
                    // The first shelf is selected, and the counts and view are refreshed.
                    OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
                    BooksViewModel.instance.GetBooks(ShelvesEvent.DOWNLOADEDBOOKS.Value, null);
                    ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                    ShelvesView.Instance.bookCountShow();
                    BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                }
            }
        }

        /// <summary>
        /// Local logout for a Scholar account. It removes the site and user from the database,
        /// re-queries the user table and books, recounts each account's books, updates the shelf,
        /// and deletes the site's local folder.
        /// </summary>
        public void Scholarlogout()
        {
            // site_id and user_id are the fields copied in the constructor for this row.
            DBQueryManager.Instance.bsLogout(site_id, user_id);
            DBQueryManager.Instance.accQueryUserTable();
            // PublisherReader reloads all books; other brandings reload only downloaded books.
            // Both calls pass "b.title".
            if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
                DBQueryManager.Instance.bsGetAllBooks("b.title");
            else
                DBQueryManager.Instance.bsGetAllDownloadedBooks("b.title");
            // The book list and its count are both taken from BookArrColl after the query.
            BooksViewModel.instance.AllBookList = BooksViewModel.Instance.BookArrColl;
            BooksViewModel.Instance.AllBooksCount = BooksViewModel.Instance.BookArrColl.Count;

            // Each account's subscript becomes its book count in parentheses. For example, three
            // books whose site_id matches that account give "(3)".
            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
            {
                var dtbList = BooksViewModel.instance.AllBookList.Where(x => x.site_id.Equals(BookShelfViewModel.Instance.Accounts[i].site_id));
                ObservableCollection<BSBookModel> nBookList = new ObservableCollection<BSBookModel>(dtbList);
                BookShelfViewModel.Instance.Accounts[i].subscript = "(" + nBookList.Count.ToString() + ")";
            }
            DBQueryManager.Instance.bsShelfUpdate();
            // Folder under the user's Documents path: the application folder, then this site's id.
            string dsiteid_thumb_ID = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\" + site_id;
            try
            {
                if (Directory.Exists(dsiteid_thumb_ID))
                {
                    Directory.Delete(dsiteid_thumb_ID, true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-85-: " + ex.ToString());

                // A failed delete is retried once, and a second failure is ignored.
                try
                {
                    if (Directory.Exists(dsiteid_thumb_ID))
                    {
                        Directory.Delete(dsiteid_thumb_ID, true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

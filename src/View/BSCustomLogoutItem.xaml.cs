/*
 * Renders one signed-in account as a bookshelf row with its username, last sync time, a sync
 * button and a logout button. Sync is a chain of command callbacks: the click runs the site
 * configuration step and queues a bookshelf sync on the thread pool. Completing that sync
 * refreshes book status, then reloads all books for the site. That reload resets the label,
 * reselects the shelf, queues a full sync and fetches thumbnails. The handlers share the indx,
 * syncTime and site_id fields, so each step reads values left by an earlier one. Logout asks for
 * confirmation, checks connectivity, runs the logout command, and on completion chooses between
 * the login screen, the get-books screen and the remaining shelf.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Linq;
using System.Windows.Controls.Primitives;

using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.Services;
using WinOfflineReader.Commands;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;
using WinOfflineReader.Enum;
using WinOfflineReader.View;

namespace WinOfflineReader.View
{
    public partial class BSCustomLogoutItem : UserControl
    {

        /// <summary>
        /// Bubbling routed event named LoginScreen, so any ancestor element can handle it.
        /// </summary>
        public static readonly RoutedEvent LoginScreenEvent = EventManager.RegisterRoutedEvent("LoginScreen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BSCustomLogoutItem));

        /// <summary>
        /// These four are copied as strings when the row is built, so logout uses the account
        /// values from construction time rather than re-reading the list.
        /// </summary>
        String site_id;
        String user_type;
        String site_URL;
        String user_id;
        DateTime syncTime;
        /// <summary>
        /// Assigned only in the sync handler, from sync.Tag; the constructor parameter of the same
        /// name does not set it, and the completion handlers read it to locate the account and the
        /// publisher list entry.
        /// </summary>
        int indx;

        public BSCustomLogoutItem(int indx)
        {
            InitializeComponent();

            // The index must be valid for AccountsNor, or the indexer throws before any field is
            // set.
            AccountModel accMdl = BookShelfViewModel.Instance.AccountsNor[indx];

            site_id = accMdl.site_id.ToString();
            user_id = accMdl.user_id.ToString();
            site_URL = accMdl.site_url.ToString();
            user_type = accMdl.usertype.ToString();

            // Both buttons carry the account index in Tag so their handlers can look the account
            // up again.
            logout.Tag = indx;
            sync.Tag = indx;
            user.Text = accMdl.username.ToString();
            user.ToolTip = accMdl.username.ToString();

            //if last synced date was empty then asssign it as 12AM, 01-01-1970
            if (accMdl.last_sync_date == "")
                accMdl.last_sync_date = "0";

            DateTime time = DateConversion.Instance.UnixTimeStampToDateTime(Convert.ToDouble(accMdl.last_sync_date));
            // Compares formatted date strings to decide whether the sync happened today: a sync at
            // 15:45 today shows "03:45 PM", while one on an earlier day shows something like
            // "07-03-2024".
            if (time.Date.ToString("dd-MM-yyyy") == DateTime.Today.Date.ToString("dd-MM-yyyy"))
            {
                syncDtae.Text = time.ToString("hh:mm tt");
            }
            else
            {
                syncDtae.Text = time.ToString("dd-MM-yyyy");
            }

            ResourceDictionary res = new ResourceDictionary();
            // Builds a component URI from the assembly name so the style dictionary can be loaded
            // and indexed for the branded button style below.
            res.Source = new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", UriKind.RelativeOrAbsolute);
            //Available only for CYLATIX and TALVOVEX_ValviRen
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.CYLATIX_Reader  || OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
            {
                // For the two listed brandings the extra logout text is hidden and the logout
                // button takes the style keyed CYLATIXCustomLoginButton; other brandings keep the
                // defaults.
                customeLogoutText.Visibility = Visibility.Collapsed;
                // code for set logout button style
                logout.Style = res["CYLATIXCustomLoginButton"] as System.Windows.Style;
            }

        }

        public void sync_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Recovers the account index from the button Tag and stores it in the field that
                // the later completion handlers depend on.
                indx = Convert.ToInt32(sync.Tag);
                String siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
                String uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                String siteid = BookShelfViewModel.Instance.AccountsNor[indx].site_id.ToString();
                // Sets a model-wide flag recording that this sync was started by the user.
                OfflineModel.Instance.syncClicked = true;
                // Invoke runs the delegate synchronously on the UI thread, so the label change and
                // the configuration command happen before the click handler returns.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                 new Action(delegate ()
                 {
                     sync.Content = Properties.Resources.Syncing;
                     // Provisional sync time: epoch plus the seconds value DateConversion gives
                     // for now; it is shown at the end only if the server returns no positive
                     // lastSyncTime.
                     syncTime = new DateTime(1970, 1, 1);
                     syncTime = syncTime.AddSeconds(DateConversion.Instance.convertDate(DateTime.Now.ToString()));
                     this.UpdateLayout();
                    // Getting Offline Config.
                    SiteConfigurationCommand config = new SiteConfigurationCommand();
                     config.siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
                     config.uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                     config.userID = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                     config.siteID = BookShelfViewModel.Instance.AccountsNor[indx].site_id;
                     config.userType = BookShelfViewModel.Instance.AccountsNor[indx].usertype.ToString();

                     config.CompleteEvent += new AbstractCommand.Complete(siteConfigCommand_CompleteEvent);
                     config.ErrorEvent += new AbstractCommand.Error(siteConfigCommand_ErrorEvent);

                     // In Scholar mode the configuration is set directly from the Accounts list at
                     // the same index instead of executing the network command.
                     if (OfflineModel.Instance.Scholar)
                     {
                         config.setOfflineCongif(BookShelfViewModel.Instance.Accounts[indx].site_id, BookShelfViewModel.Instance.Accounts[indx].user_id.ToString(), BookShelfViewModel.Instance.Accounts[indx].usertype);
                     }
                     else
                     {
                         config.execute();
                     }


                     // Sync the books in the particular account
                     SyncBookshelfCommand syncBookDetails = new SyncBookshelfCommand();
                     syncBookDetails.uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
                     syncBookDetails.siteID = Convert.ToInt32(BookShelfViewModel.Instance.AccountsNor[indx].site_id);

                     // CurrentSiteID tracks the sync clicked account siteID
                     OfflineModel.Instance.currentSiteID = syncBookDetails.siteID.ToString();

                     syncBookDetails.siteUrl = siteUrl;
                     syncBookDetails.userID = uid;
                     syncBookDetails.CompleteEvent += new AbstractCommand.Complete(syncBookDetails_CompleteEvent);
                     syncBookDetails.ErrorEvent += new AbstractCommand.Error(syncBookDetails_ErrorEvent);
                     // Only the bookshelf sync runs on a pool thread; its completion handler may
                     // therefore run off the UI thread, which is why later UI updates go through
                     // the dispatcher.
                     ThreadPool.QueueUserWorkItem(delegate
                     {
                         syncBookDetails.execute();
                     });
                 }));
            }
            catch (Exception ex) { }
        }

        private void syncBookDetails_ErrorEvent(string msg)
        {
        }

        //syncBookshelf Completed
        private void syncBookDetails_CompleteEvent(Object sender, EventArgs e)
        {
            try
            {
                SyncBookshelfCommand data = sender as SyncBookshelfCommand;
                // A positive lastSyncTime is read as seconds after the epoch and converted to
                // local time; for example 86400 gives 2 January 1970 00:00 UTC before conversion.
                // Zero or less keeps the provisional value set at click time.
                if (data.lastSyncTime > 0)
                {
                    syncTime = new DateTime(1970, 1, 1);
                    syncTime = syncTime.AddSeconds(data.lastSyncTime);
                    TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
                    syncTime = currentTimeZone.ToLocalTime(syncTime);
                }

                BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");

                // Runs the account queue command before book status is refreshed.
                AccountQueueCommand cmd = new AccountQueueCommand();
                cmd.execute();

                // Update Book Status
                BooksDetailsCommand command = new BooksDetailsCommand();
                // First stage of the refresh: the REFRESHSTATUS action, whose completion starts
                // the ALLBOOKS load in the next handler.
                command.action = ShelvesEvent.REFRESHSTATUS.Value;
                command.CompleteEvent += new AbstractCommand.Complete(updatedbookDetails_CompleteEvent);
                command.execute();
            }
            catch (Exception ex) { }
        }

        //refreshBook Details Completed
        private void updatedbookDetails_CompleteEvent(Object sender, EventArgs e)
        {
            try
            {
                BooksDetailsCommand cmd = new BooksDetailsCommand();
                // The shelves event and the command action differ here: the model is set to
                // PUBLISHERBOOKS while the command loads ALLBOOKS.
                OfflineModel.Instance.ShelvesEvent = ShelvesEvent.PUBLISHERBOOKS.Value;
                cmd.action = ShelvesEvent.ALLBOOKS.Value;
                // A fresh AccountModel carries only the site id, parsed back from the string
                // stored at construction, to scope the book load.
                AccountModel accMdl = new AccountModel();
                accMdl.site_id = Convert.ToInt64(site_id);
                cmd.account = accMdl;
                cmd.CompleteEvent += new AbstractCommand.Complete(bookshelf_CompleteEvent);
                cmd.ErrorEvent += new AbstractCommand.Error(bookshelf_ErrorEvent);
                cmd.execute();
            }
            catch (Exception ex) { }
        }

        private void bookshelf_ErrorEvent(string msg)
        {
        }

        //got All Books
        private void bookshelf_CompleteEvent(Object sender, EventArgs e)
        {
            // Control updates are marshalled to the UI thread because this callback is not
            // guaranteed to run there.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(delegate ()
                        {
                            // On Sync Complete Change the sync label name from "Syncing..." To "Sync Now"
                            sync.Content = Properties.Resources.SyncNow;
                            // Shows the time from syncTime without a date.
                            syncDtae.Text = syncTime.ToString("hh:mm tt");
                            try
                            {
                                // The search box is cleared before the list refresh; any failure
                                // in this block is swallowed so the label update above still
                                // stands.
                                BSToolBar.Instance.SearchTextBox.Text = "";
                                ((Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.ListRefresh();
                            }
                            catch (Exception)
                            {

                            }
                        }));

            // For brandings other than PublisherReader, if the synced publisher is already
            // selected the view is refreshed directly; otherwise selecting it triggers the
            // refresh. PublisherReader instead uses the first shelf.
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

            // Account values are read into locals here so the pool thread works with strings taken
            // now, not with the shared list later.
            String siteUrl = BookShelfViewModel.Instance.AccountsNor[indx].site_url.ToString();
            String uid = BookShelfViewModel.Instance.AccountsNor[indx].user_id.ToString();
            String siteid = BookShelfViewModel.Instance.AccountsNor[indx].site_id.ToString();
            // The full sync runs in the background while thumbnail details are fetched on this
            // thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                SyncCommand c = new SyncCommand();
                c.siteUrl = siteUrl;
                c.uid = uid;
                c.site_id = siteid;
                c.action = "";
                c.execute();
            });
            // Get Thumbnail DamsID.
            ThumbnailDetailsCommand snycThumbnailCmd = new ThumbnailDetailsCommand();
            snycThumbnailCmd.CompleteEvent += new AbstractCommand.Complete(thumbnailCmd_CompleteEvent);
            snycThumbnailCmd.ErrorEvent += new AbstractCommand.Error(thumbnailCmd_ErrorEvent);
            snycThumbnailCmd.execute();
        }

        private void thumbnailCmd_ErrorEvent(string msg)
        {

        }

        private void thumbnailCmd_CompleteEvent(Object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
             new Action(delegate ()
             {
                try
                {
                    // Sync Thumbnails
                    ThumbnailDetailsCommand data = sender as ThumbnailDetailsCommand;
                    // A dedicated thread updates the thumbnail for the returned dams id and file,
                    // so the work runs outside the dispatcher call that started it.
                    System.Threading.Thread t = new System.Threading.Thread(() => BSShelvesBookPanelView.Instance.updateThumb(data.dams_id, data.thumbFile));
                    t.Start();
                }
                catch (Exception)
                {
                }
             }));
        }

        #region number 7 , 8, 9
        /// <summary>
        /// To do a siteConfigCommand
        /// </summary>
        //7
        private void siteConfigCommand_ErrorEvent(string msg)
        {

        }
        //8
        private void siteConfigCommand_CompleteEvent(Object sender, EventArgs e)
        {

        }
        #endregion

        #region number 21 , 22
        /// <summary>
        /// Logouting the User
        /// </summary>
        //Logout User
        private void logout_Click(object sender, RoutedEventArgs e)
        {
            BSToolBar.Instance.SearchTextBox.Text = "";
            string msg = "";
            // The wording depends on customLogin: "Sign out" for custom login, "Logout" otherwise.
            if (OfflineModel.Instance.customLogin)
            {
                msg = Properties.Resources.txtAlltheDataRemove + " " + Properties.Resources.Sign_out + "?";
            }
            else
            {
                msg = Properties.Resources.txtAlltheDataRemove + " " + Properties.Resources.Logout + "?";
            }
            MessageBoxButton MsgBtnbox = MessageBoxButton.YesNo;
            MessageBoxImage image = MessageBoxImage.Warning;
            // The dialog comes before the connectivity check, so without a connection the user
            // answers and then sees only the toast, whatever the answer was.
            MessageBoxResult result = MessageBox.Show(msg, "", MsgBtnbox, image);
            //21
            if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
            {
                Toast.Show(Properties.Resources.Please_Check_InternetConnection);
            }
            else
                switch (result)
                {
                    //21

                    case MessageBoxResult.Yes:
                        // Yes switches the panel to its settings view and sends a logout for this
                        // row's account using the fields captured at construction.
                        BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
                        LogoutCommand command1 = new LogoutCommand();
                        command1.site_id = site_id;
                        command1.user_id = user_id;
                        command1.user_type = user_type;
                        command1.siteUrl = site_URL;
                        command1.CompleteEvent += new WinOfflineReader.Commands.AbstractCommand.Complete(logoutUserCommand_CompleteEvent);
                        command1.execute();

                        break;
                    //22
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        break;
                }
        }

        //22
        private void logoutUserCommand_CompleteEvent(Object sender, EventArgs e)
        {
            if (OfflineModel.Instance.socialLogin)
            {
                // Only when the overlay text block is in the main grid does this re-enable the
                // window, hide the overlay and stop the progress ring.
                if (((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                {
                    ((Offline)Application.Current.MainWindow).IsEnabled = true;
                    ((Offline)Application.Current.MainWindow).txtBlk.Visibility = Visibility.Collapsed;
                    ((Offline)Application.Current.MainWindow).UpdateLayout();
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                }
            }
            // Three outcomes: any branding other than IPCReader with no books left goes to the
            // login screen; no accounts and no books clears both selections and opens the
            // get-books screen; otherwise the downloaded books are shown on the first shelf.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value && BooksViewModel.instance.AllBooksCount == 0)
            {
                BSShelvesBookPanelView.Instance.SortRefresh();
                // The raised event is the one registered on BSSettingsItemView, bubbling up from
                // this control.
                this.RaiseEvent(new RoutedEventArgs(BSSettingsItemView.LoginScreenEvent));
            }
            else if (BookShelfViewModel.Instance.Accounts.Count == 0 && BooksViewModel.instance.AllBooksCount == 0)
            {
                // Both lists are null-checked before being cleared; -1 leaves nothing selected.
                if (ShelvesView.Instance.shelvesList != null)
                {
                    ShelvesView.Instance.shelvesList.SelectedIndex = -1;
                }
                if (ShelvesView.Instance.RetailLogin != null)
                {
                    ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = -1;
                }
                OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value;

                // BeginInvoke queues these two updates to run later, in order, on this control's
                // dispatcher.
                this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    BSShelvesBookPanelView.Instance.getBooksViews();
                }));
                this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   ShelvesView.Instance.getPublisherList();
               }));
                ShelvesView.DoEvents();
            }
            else
            {
                // The shelves event is set to ALLBOOKS while the fetch asks for downloaded books;
                // the shelf is then reset to index 0, the counts updated and the view refreshed.
                OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
                BooksViewModel.instance.GetBooks(ShelvesEvent.DOWNLOADEDBOOKS.Value, null);
                ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                ShelvesView.Instance.bookCountShow();
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }
        }

        #endregion

        private void supportConact_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the hyperlink address with the system's default handler; marking the event
            // handled stops WPF from processing the navigation further.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}

/*
 * Shows the signed-in account's name and username in a dialog owned by the main window, and offers
 * sync, logout and close actions. Sync is delegated to a settings item view, and its button's
 * content is watched to reset the sync highlight. Logout asks for confirmation; for social logins
 * it opens a hidden social login window on the logout URL and shows a progress overlay on the main
 * window. When that window closes, a logout command is built and run, and its completion restores
 * the main window and reloads the shelves or raises the login screen event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.Properties;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Services;
using System.Windows.Automation;
using System.Reflection;
using WinOfflineReader.Enum;
using WinOfflineReader.Commands;
using System.Linq;

namespace WinOfflineReader.View
{
    public partial class GigyaAcountScreen : Window
    {
        /// <summary>
        /// Fixed identity values, the running assembly and the update URI from the model; the icon
        /// and the Forms context are always null.
        /// </summary>
        public string ApplicationNames { get { return "appIPC"; } }
        public string ApplicationID { get { return "appIPC"; } }
        public Assembly ApplicationAssembly { get { return Assembly.GetExecutingAssembly(); } }
        public System.Drawing.Icon ApplicationIcon { get { return null; } }
        public Uri UpdateXmlLocation { get { return new Uri(OfflineModel.Instance.pub_UpdateURL); } }
        public System.Windows.Forms.Form Context { get { return null; } }

        public GigyaAcountScreen()
        {
            InitializeComponent();
            this.Loaded += GigyaAcountScreen_Loaded;
            // Making the main window the owner keeps this dialog tied to it.
            this.Owner = Application.Current.MainWindow;
        }

        
        /// <summary>
        /// Settings item view created on each sync click; sync_LayoutUpdated reads its button
        /// through this field.
        /// </summary>
        BSSettingsItemView sett;
        private void GigyaAcountScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the first entry of AccountsNor, so at least one account must exist when the
            // window loads.
            txtAcc.Text = BookShelfViewModel.Instance.AccountsNor[0].firstname + " " + BookShelfViewModel.Instance.AccountsNor[0].lastname;
            txtUser.Text = BookShelfViewModel.Instance.AccountsNor[0].username;
        }

        private void syncimg_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The view is built only to reuse its sync handler and sync button; the border is
            // highlighted until that button's content turns back to the SyncNow text.
            sett = new BSSettingsItemView(0);
            sett.sync_MouseLeftButtonDown(sett.sync, null);
            sett.sync.LayoutUpdated += sync_LayoutUpdated;
            syncBorder.Background = Brushes.LightBlue;
        }

        void sync_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass of the sync button; the highlight is cleared once the
            // button shows the SyncNow text again.
            if (sett.sync.Content.ToString() == Properties.Resources.SyncNow)
            {
                syncBorder.Background = Brushes.Transparent;
            }
        }



        public void LogoutSocial()
        {
            
            // A window already marked as logging out means a logout is in progress, so a second
            // request does nothing.
            if (OfflineModel.Instance.SociallogWin.IsLogOut)
                return;
            else
            {
                // A new social login window loads the logout URL while hidden; its close event
                // continues the logout in SociallogWin_LoginScreenCloseEvent.
                OfflineModel.Instance.SociallogWin = new SocialLogin();
                OfflineModel.Instance.SociallogWin.IsLogOut = true;
                OfflineModel.Instance.SociallogWin.ReInit(OfflineModel.Instance.socialLogOutURL);
                OfflineModel.Instance.SociallogWin.Hide();
                OfflineModel.Instance.SociallogWin.LoginScreenCloseEvent += SociallogWin_LoginScreenCloseEvent;
                ((Offline)Application.Current.MainWindow).IsEnabled = false;
                ((Offline)Application.Current.MainWindow).txtBlk.Text = "Signing\u00A0out...";
                ((Offline)Application.Current.MainWindow).txtBlk.Focusable = true;
                ((Offline)Application.Current.MainWindow).txtBlk.SetValue(AutomationProperties.NameProperty, "Signing out in progress");
                ((Offline)Application.Current.MainWindow).txtBlk.Visibility = Visibility.Visible;
                ((Offline)Application.Current.MainWindow).txtBlk.FontSize = 25;
                ((Offline)Application.Current.MainWindow).txtBlk.Width = 400;
                ((Offline)Application.Current.MainWindow).txtBlk.Height = 100;
                ((Offline)Application.Current.MainWindow).txtBlk.Background = Brushes.Transparent;
                ((Offline)Application.Current.MainWindow).txtBlk.TextAlignment = TextAlignment.Center;
                ((Offline)Application.Current.MainWindow).txtBlk.Margin = new Thickness(50,100,0,0);
                ((Offline)Application.Current.MainWindow).txtBlk.VerticalAlignment = VerticalAlignment.Center;
                // The status text block is added to the grid only once, so repeated logouts do not
                // add it twice.
                if (!((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                    ((Offline)Application.Current.MainWindow).mainGrid.Children.Add(((Offline)Application.Current.MainWindow).txtBlk);
                ((Offline)Application.Current.MainWindow).UpdateLayout();
                // The progress ring is switched on through the dispatcher after the main window
                // has been disabled and relaid out.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = true;
                }));
            }
        }

        private void SociallogWin_LoginScreenCloseEvent(string status)
        {
            // Nothing is done once the main window is gone.
            if (Application.Current.MainWindow != null)
            {
                string userid;
                if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                {
                    userid = OfflineModel.Instance.currentUserID;
                }
                else
                {
                    // Picks the first normal account for the current site; with no match, or no
                    // accounts at all, the model's current user ID is used instead.
                    AccountModel account = BookShelfViewModel.Instance.AccountsNor.FirstOrDefault(i => i.site_id.ToString() == OfflineModel.Instance.pub_SiteId && i.usertype == AccountType.NORMAL.Value);
                    userid = account != null ? account.user_id.ToString() : OfflineModel.Instance.currentUserID;
                }
                // The command is wired to logoutUserCommand_CompleteEvent before execute so that
                // completion is not missed.
                LogoutCommand logoutUserCommand = new LogoutCommand();
                logoutUserCommand.site_id = OfflineModel.Instance.pub_SiteId;
                logoutUserCommand.user_id = userid;
                logoutUserCommand.user_type = AccountType.NORMAL.Value;
                logoutUserCommand.siteUrl = OfflineModel.Instance.pub_SiteURL;
                logoutUserCommand.CompleteEvent += logoutUserCommand_CompleteEvent;
                logoutUserCommand.execute();
            }
        }


        /// <summary>
        /// Completion handler: for social logins it re-enables the main window and hides the
        /// overlay, and with no accounts left it closes to the login screen.
        /// </summary>
        public void logoutUserCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (OfflineModel.Instance.socialLogin)
            {
                if (((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                {
                    ((Offline)Application.Current.MainWindow).IsEnabled = true;
                    ((Offline)Application.Current.MainWindow).txtBlk.Visibility = Visibility.Collapsed;
                    ((Offline)Application.Current.MainWindow).UpdateLayout();
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                }
                if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                {
                    ((Offline)Application.Current.MainWindow).LoginScreenClose("IsLogOut");
                }
            }

            // Outside IPCReader branding with no books left, the shelf is refreshed and the login
            // screen event is raised; otherwise the shelf is set to all books, downloaded books
            // are loaded and the first shelf is selected.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value && BooksViewModel.instance.AllBooksCount == 0)
            {
                BSShelvesBookPanelView.Instance.SortRefresh();
                this.RaiseEvent(new RoutedEventArgs(BSSettingsItemView.LoginScreenEvent));
            }
            else
            {
                OfflineModel.Instance.ShelvesEvent = WinOfflineReader.Enum.ShelvesEvent.ALLBOOKS.Value;
                BooksViewModel.instance.GetBooks(WinOfflineReader.Enum.ShelvesEvent.DOWNLOADEDBOOKS.Value, null);
                ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                ShelvesView.Instance.bookCountShow();
            }
            // Runs in both branches so the panel reflects the current book view setting.
            BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView); 
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only a YES answer continues; only social logins start LogoutSocial, then the dialog
            // is hidden rather than closed.
            MessageBoxResultUI result = MessageBoxUI.Show();
            if (result == MessageBoxResultUI.YES)
            {
                if (OfflineModel.Instance.socialLogin)
                {
                    LogoutSocial();
                }
                this.Hide();
            }
        }
        private void TextBlock_MouseDown(object sender, RoutedEventArgs e)
        {
            // Only checks connectivity and shows a toast when offline; no other action follows.
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                return;
            }
        }

        void OnMoveWindowUsingMouseDown(object sender, RoutedEventArgs e)
        {
            // DragMove lets the borderless dialog be moved by dragging with the mouse.
            this.DragMove();
        }

        void OnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Close command handler; closes the dialog just like OnClose.
        /// </summary>
        void OnCloseExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Close();
        }

        
    }
}

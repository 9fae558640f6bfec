/*
 * A logout dialog owned by the main window that shows the first normal account's username when it
 * loads. On a YES confirmation it hides itself and sends a LogoutCommand built from that account.
 * LogoutSocial instead opens a hidden SocialLogin window on the social logout URL and covers the
 * main window with a "Signing out" overlay; when that window closes, a LogoutCommand is sent for
 * the current publisher site. Both paths end in logoutUserCommand_CompleteEvent, which removes the
 * overlay and sends the main window to the login screen, the get-books page or the downloaded
 * books. The sync image drives a settings view's sync handler and clears its own highlight when
 * that view's sync button reads SyncNow again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using WinOfflineReader.Utils;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using System.Windows.Input;
using WinOfflineReader.Properties;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BRIVILIO_LogoutScreen.xaml
    /// </summary>

    public partial class BRIVILIO_LogoutScreen : Window
    {
        /// <summary>
        /// Set on each sync click and kept so that sync_LayoutUpdated can read the sync button of
        /// that same view.
        /// </summary>
        BSSettingsItemView sett;
        public BRIVILIO_LogoutScreen()
        {
            InitializeComponent();
            Loaded += BRIVILIO_LogoutScreen_Loaded;
            // Setting the owner in the constructor, before the window is shown, keeps this dialog
            // above the main window.
            this.Owner = Application.Current.MainWindow;
        }

        private void BRIVILIO_LogoutScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads entry 0 of AccountsNor, so that list must hold at least one account by the
            // time the window loads.
            txtUser.Text = BookShelfViewModel.Instance.AccountsNor[0].username;
        }

        private void OnMoveWindowUsingMouseDown(object sender, RoutedEventArgs e)
        {
            // DragMove moves the window with the mouse and must run while the primary mouse button
            // is pressed.
            DragMove();
        }

        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TextBlock_MouseDown(object sender, RoutedEventArgs e)
        {
            // An empty string is passed as the host; when no connection is reported, a toast is
            // shown and the handler returns.
            if (RESTService.Instance.IsInternetAvailable("") == false)
            {
                Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                return;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only a YES result signs the user out; any other answer leaves the window open and
            // the state unchanged.
            MessageBoxResultUI result = MessageBoxUI.Show();
            if (result == MessageBoxResultUI.YES)
            {
                OfflineModel.Instance.Login = false;
                LogoutCommand logoutUserCommand = new LogoutCommand();
                // The site, user, type and URL all come from the same first entry of AccountsNor
                // that supplied the displayed username.
                logoutUserCommand.site_id = BookShelfViewModel.Instance.AccountsNor[0].site_id.ToString();
                logoutUserCommand.user_id = BookShelfViewModel.Instance.AccountsNor[0].user_id.ToString();
                logoutUserCommand.user_type = BookShelfViewModel.Instance.AccountsNor[0].usertype.ToString();
                logoutUserCommand.siteUrl = BookShelfViewModel.Instance.AccountsNor[0].site_url;
                // The handler is attached before execute(), so a completion raised during execute
                // is still received.
                logoutUserCommand.CompleteEvent += logoutUserCommand_CompleteEvent;
                logoutUserCommand.execute();
                // Hide rather than Close keeps this window alive, because the completion handler
                // later calls this.RaiseEvent and this.Dispatcher.
                Hide();
            }
        }

        public void LogoutSocial()
        {
            // If the stored social window is already in logout mode, nothing happens; otherwise it
            // is replaced by a new hidden logout window.
            if (OfflineModel.Instance.SociallogWin.IsLogOut)
            { }
            else
            {
                OfflineModel.Instance.SociallogWin = new SocialLogin();

                // IsLogOut is set before ReInit, so the window is in logout mode when the logout
                // URL is loaded; Hide keeps it off screen.
                OfflineModel.Instance.SociallogWin.IsLogOut = true;
                OfflineModel.Instance.SociallogWin.ReInit(OfflineModel.Instance.socialLogOutURL);
                OfflineModel.Instance.SociallogWin.Hide();
                // Closing the social window starts the server-side logout in
                // SociallogWin_LoginScreenCloseEvent.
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
                ((Offline)Application.Current.MainWindow).txtBlk.Margin = new Thickness(50, 100, 0, 0);
                ((Offline)Application.Current.MainWindow).txtBlk.VerticalAlignment = VerticalAlignment.Center;
                // The check stops txtBlk from being added to mainGrid twice; adding an element
                // that is already a child of the panel would throw.
                if (!((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                    ((Offline)Application.Current.MainWindow).mainGrid.Children.Add(((Offline)Application.Current.MainWindow).txtBlk);
                ((Offline)Application.Current.MainWindow).UpdateLayout();
                // Invoke runs the progress-ring change synchronously on the UI thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = true;
                }));
            }
        }

        private void SociallogWin_LoginScreenCloseEvent(string status)
        {
            // Without a main window nothing is sent, because the completion handler casts and uses
            // that window.
            if (Application.Current.MainWindow != null)
            {
                string user_id;
                // With no normal accounts, currentUserID is used; otherwise the normal account
                // whose site_id matches pub_SiteId is used, e.g. site_id 12 matches "12", and
                // currentUserID is the fallback when none matches.
                if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                    user_id = OfflineModel.Instance.currentUserID;
                else
                {
                    AccountModel account = BookShelfViewModel.Instance.AccountsNor.FirstOrDefault(i => i.site_id.ToString() == OfflineModel.Instance.pub_SiteId && i.usertype == AccountType.NORMAL.Value);
                    user_id = account != null ? account.user_id.ToString() : OfflineModel.Instance.currentUserID;
                }
                LogoutCommand logoutUserCommand = new LogoutCommand();
                logoutUserCommand.site_id = OfflineModel.Instance.pub_SiteId;
                logoutUserCommand.user_id = user_id;
                logoutUserCommand.user_type = AccountType.NORMAL.Value;
                logoutUserCommand.siteUrl = OfflineModel.Instance.pub_SiteURL;
                logoutUserCommand.CompleteEvent += logoutUserCommand_CompleteEvent;
                logoutUserCommand.execute();
            }
        }

        /// <summary>
        /// Shared completion handler for the button logout and the social logout.
        /// </summary>
        public void logoutUserCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (OfflineModel.Instance.socialLogin)
            {
                // The overlay is undone only when it is still in mainGrid, which re-enables the
                // main window and stops the progress ring.
                if (((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk))
                {
                    ((Offline)Application.Current.MainWindow).IsEnabled = true;
                    ((Offline)Application.Current.MainWindow).txtBlk.Visibility = Visibility.Collapsed;
                    ((Offline)Application.Current.MainWindow).UpdateLayout();
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                }
            }

            // Three outcomes. A non-ZalmeLio brand with no books goes to the login screen. No
            // accounts and no books opens the get-books page. Otherwise the downloaded books are
            // shown.
            if (OfflineModel.Instance.publisher_branding != ApplicationName.ZalmeLio.Value && BooksViewModel.instance.AllBooksCount == 0)
            {
                // The shelf panel is refreshed before switching to the login screen, and then
                // LoginScreenEvent is raised from this window.
                BSShelvesBookPanelView.Instance.SortRefresh();
                ((Offline)Application.Current.MainWindow).LoginScreen(null, null);
                this.RaiseEvent(new RoutedEventArgs(BSSettingsItemView.LoginScreenEvent));
            }
            else if (BookShelfViewModel.Instance.Accounts.Count == 0 && BooksViewModel.instance.AllBooksCount == 0)
            {
                if (ShelvesView.Instance.shelvesList != null)
                {
                    // -1 clears the selection in both lists; each list is checked for null first
                    // because it may not exist yet.
                    ShelvesView.Instance.shelvesList.SelectedIndex = -1;
                }
                if (ShelvesView.Instance.RetailLogin != null)
                {
                    ShelvesView.Instance.RetailLogin.publisherList.SelectedIndex = -1;
                }
                // currentPage is set before the queued calls run, so they see GETBOOKS.
                OfflineModel.Instance.currentPage = Screen.GETBOOKS.Value;

                // BeginInvoke only queues these two calls on this window's dispatcher; they run in
                // order after the current work.
                this.Dispatcher.BeginInvoke(new Action(() => { BSShelvesBookPanelView.Instance.getBooksViews(); }));
                this.Dispatcher.BeginInvoke(new Action(() => { ShelvesView.Instance.getPublisherList(); }));

                ShelvesView.DoEvents();
            }
            else
            {
                OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
                BooksViewModel.instance.GetBooks(ShelvesEvent.DOWNLOADEDBOOKS.Value, null);

                // Selects the first shelf entry, then refreshes the book count and redraws the
                // panel in the current BookView layout.
                ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                ShelvesView.Instance.bookCountShow();
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }
        }

        private void syncimg_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A new settings view is built with argument 0, and its sync handler is called
            // directly with that view's sync control as the sender.
            sett = new BSSettingsItemView(0);
            sett.sync_MouseLeftButtonDown(sett.sync, null);
            // LayoutUpdated fires on every layout pass, so the highlight set below stays until the
            // check in sync_LayoutUpdated passes.
            sett.sync.LayoutUpdated += sync_LayoutUpdated;
            syncBorder.Background = Brushes.LightBlue;
        }

        private void sync_LayoutUpdated(object sender, EventArgs e)
        {
            // Compares the button's content text with the SyncNow resource string, so the
            // highlight clears once the button shows that text again.
            if (sett.sync.Content.ToString() == Properties.Resources.SyncNow)
            {
                syncBorder.Background = Brushes.Transparent;
            }
        }
    }
}

using System;
using System.Collections;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// The whole publisher login behind the login screen: sign in, store the account, then load
    /// its bookshelf for the first time. execute() signs in with username and password through
    /// AuthenticateUserCommand; execute(userId, userName) is for a user who has already signed in
    /// on the publisher's web page. CompleteEvent is raised once the bookshelf is loaded;
    /// ErrorEvent carries the message to show.
    /// </summary>
    class LogInActionCommand : AbstractCommand
    {
        public string username;
        public string password;
        public string siteUrl;
        public string site_id;
        public string publisherID = "0";
        public string siteLogoUrl;
        public string userType;
        public string publisherName;

        public delegate void Loginmessage(string val);
        /// <summary>
        /// Progress text for the login screen, raised on the UI thread.
        /// </summary>
        public event Loginmessage UpdateLoginMessage;

        public RoutedEventArgs RoutedEventArgs { get; set; }

        private AuthenticateUserCommand authCommand;
        private string userId;

        public override void execute()
        {
            authCommand = new AuthenticateUserCommand();
            authCommand.username = username;
            authCommand.password = password;
            authCommand.siteUrl = siteUrl;
            authCommand.site_id = site_id;
            authCommand.publisherID = publisherID;
            authCommand.siteLogoUrl = siteLogoUrl;
            authCommand.userType = userType;
            authCommand.publisherName = publisherName;
            authCommand.CompleteEvent += new AbstractCommand.Complete(authCommand_CompleteEvent);
            authCommand.ErrorEvent += new AbstractCommand.Error(login_ErrorEvent);
            authCommand.execute();
        }

        /// <summary>
        /// The web sign-in gives only the user's id and name; the first and last name are read
        /// with UserInfoCommand, as AuthenticateUserCommand does for social logins, and the
        /// account is stored from them.
        /// </summary>
        public void execute(string userId, string userName)
        {
            this.userId = userId;
            username = userName;
            UserInfoCommand uicmd = new UserInfoCommand();
            uicmd.UID = userId;
            uicmd.CompleteEvent += new AbstractCommand.Complete(userInfo_CompleteEvent);
            uicmd.execute();
        }

        private void authCommand_CompleteEvent(object sender, EventArgs e)
        {
            // addData stores the account collected by the login and configures the site.
            authCommand.addData();
            userId = authCommand.userId;
            siteUrl = authCommand.siteUrl;
            syncBookshelf();
        }

        private void userInfo_CompleteEvent(object sender, EventArgs e)
        {
            UserInfoResponseJParser info = (UserInfoResponseJParser)sender;
            if (info.S != "1")
            {
                notifyError(info.E);
                return;
            }

            Hashtable data = new Hashtable();
            data.Add("userId", userId);
            data.Add("site_id", site_id);
            data.Add("publisherID", publisherID);
            data.Add("password", "");
            data.Add("userType", userType);
            data.Add("siteUrl", siteUrl);
            data.Add("siteLogoUrl", siteLogoUrl);
            data.Add("publisherName", publisherName);
            data.Add("institutionId", 0);
            data.Add("last_sync_time", "0");
            data.Add("username", username);
            data.Add("firstname", info.Data[0].firstName);
            data.Add("lastname", info.Data[0].lastName);
            data.Add("CoverType", "");

            DBQueryManager.Instance.accAddUserAccounts(data);
            SiteConfigurationCommand siteConfigCommand = new SiteConfigurationCommand();
            siteConfigCommand.siteUrl = siteUrl;
            siteConfigCommand.uid = userId;
            siteConfigCommand.userID = userId;
            siteConfigCommand.siteID = Convert.ToInt64(site_id);
            siteConfigCommand.userType = userType;
            if (OfflineModel.Instance.Scholar)
                siteConfigCommand.setOfflineCongif(Convert.ToInt64(site_id), userId, userType);
            else
                siteConfigCommand.execute();

            syncBookshelf();
        }

        /// <summary>
        /// First sync of the new account's bookshelf, then the All Books shelf is loaded.
        /// </summary>
        private void syncBookshelf()
        {
            updateLoginMessage(Properties.Resources.Bookshelf_Waiting);
            SyncBookshelfCommand action = new SyncBookshelfCommand();
            action.userType = userType;
            action.uid = userId;
            action.userID = userId;
            action.siteID = Convert.ToInt64(site_id);
            action.siteUrl = siteUrl;
            action.firstlogin = true;
            // The sync writes each book under the model's current site, not its own siteID.
            OfflineModel.Instance.currentSiteID = site_id;
            // As after a token login, sync and list errors are not reported here: the account is
            // already stored by then.
            action.CompleteEvent += new AbstractCommand.Complete(syncBookshelf_CompleteEvent);
            action.execute();
        }

        private void syncBookshelf_CompleteEvent(object sender, EventArgs e)
        {
            OfflineModel.Instance.sortKey = "";
            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
            // Loads the first 20 books of the All Books shelf with no sort key.
            OfflineModel.Instance.booksTo = 20;
            BooksDetailsCommand action = new BooksDetailsCommand();
            action.action = ShelvesEvent.ALLBOOKS.Value;
            action.CompleteEvent += new AbstractCommand.Complete(bookshelf_CompleteEvent);
            action.execute();
        }

        private void bookshelf_CompleteEvent(object sender, EventArgs e)
        {
            notifyComplete(this, RoutedEventArgs);
        }

        /// <summary>
        /// The message has already been turned into display text by the command that failed.
        /// </summary>
        private void login_ErrorEvent(string msg)
        {
            notifyError(msg);
        }

        private void updateLoginMessage(string message)
        {
            if (UpdateLoginMessage != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    UpdateLoginMessage(message);
                }));
            }
        }
    }
}

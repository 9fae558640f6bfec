using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Signs one account out: the device is deregistered for the user at the site's
    /// "webcall/deregisterdevice", then the account, its books and its folder are removed
    /// locally. CompleteEvent is raised on the UI thread once the local removal is done, and the
    /// account lists and book counts are already reloaded by then.
    /// </summary>
    class LogoutCommand : AbstractCommand
    {
        public string site_id;
        public string user_id;
        public string user_type;
        public string siteUrl;

        public RoutedEventArgs RoutedEventArgs { get; set; }

        /// <summary>
        /// Without a connection the server call is skipped and the account is only removed
        /// locally. The reply is not checked: the local removal follows whatever the server
        /// answers.
        /// </summary>
        public override void execute()
        {
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                logoutCompleted();
                return;
            }

            var logoutUrl = new System.Text.StringBuilder();
            if (!string.IsNullOrEmpty(siteUrl) && !siteUrl.EndsWith("/") && !siteUrl.EndsWith("\\"))
                siteUrl += "/";
            logoutUrl.Append(siteUrl).Append(APIsConstants.APIsWebcall).Append(APIsConstants.APIsLogoutURL);
            // The order of values must match APIsConstants.APIsLogoutParaName.
            string[] paraValues = { "en_IN", ReaderViewModel.Instance.physicalKey, "1", Constants.version, user_id };

            RESTService.Instance.AuthCompletedEvent += new RESTService.AuthCompletedEventHandler(resultHandler);
            // The request is sent from the thread pool, so the window keeps painting while it
            // connects.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    RESTService.Instance.HttpPost(logoutUrl.ToString(), APIsConstants.APIsLogoutParaName, paraValues);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Logout :: " + ex.Message);
                    resultHandler(null);
                }
            });
        }

        private void resultHandler(AuthResponseJParser response)
        {
            RESTService.Instance.AuthCompletedEvent -= resultHandler;
            logoutCompleted();
        }

        /// <summary>
        /// Runs on the UI thread, because the account and book collections it reloads are bound
        /// to the shelf.
        /// </summary>
        private void logoutCompleted()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                removeAccount();
                notifyComplete(this, RoutedEventArgs);
            }));
        }

        /// <summary>
        /// The same local steps as BSSettingsItemView.Scholarlogout: delete the account's rows,
        /// reload accounts and books, recount each account's books, refresh the shelves and
        /// delete Documents/&lt;ApplicationFolder&gt;/&lt;site_id&gt;.
        /// </summary>
        private void removeAccount()
        {
            DBQueryManager.Instance.bsLogout(site_id, user_type);
            DBQueryManager.Instance.accQueryUserTable();
            if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
                DBQueryManager.Instance.bsGetAllBooks("b.title");
            else
                DBQueryManager.Instance.bsGetAllDownloadedBooks("b.title");
            BooksViewModel.Instance.AllBookList = BooksViewModel.Instance.BookArrColl;
            BooksViewModel.Instance.AllBooksCount = BooksViewModel.Instance.BookArrColl.Count;

            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
            {
                var accountBooks = BooksViewModel.Instance.AllBookList.Where(x => x.site_id.Equals(BookShelfViewModel.Instance.Accounts[i].site_id));
                ObservableCollection<BSBookModel> bookList = new ObservableCollection<BSBookModel>(accountBooks);
                BookShelfViewModel.Instance.Accounts[i].subscript = "(" + bookList.Count.ToString() + ")";
            }
            DBQueryManager.Instance.bsShelfUpdate();

            string siteFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\" + site_id;
            // A file can still be locked for a moment, for example by a cover being shown, so the
            // delete is tried twice; a second failure leaves the folder in place.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    if (Directory.Exists(siteFolder))
                        Directory.Delete(siteFolder, true);
                    break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Logout :: " + ex.Message);
                }
            }
        }
    }
}

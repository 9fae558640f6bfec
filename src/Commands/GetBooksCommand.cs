using System;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Fills GetBooksViewModel with the Get Books catalogue: banners, categories, publishers and
    /// their platforms. execute(true) fetches the list from the server and stores it in the
    /// ioffline_BSBanner, ioffline_BSCategory, ioffline_publishers and ioffline_BSPlatformSupport
    /// tables; execute(false) reads it back from those tables. ListCompletedEvent is raised on the
    /// UI thread when the lists are filled.
    /// </summary>
    class GetBooksCommand
    {
        /// <summary>
        /// The Get Books list. The code names no address for it, so this is a placeholder beside
        /// publisherList.xml (PublisherListCommand). Its Last-Modified header is kept in
        /// publisher_list.last_sync_date to tell when the list has changed.
        /// </summary>
        private const string publisherListURL = "http://offline.reader.example/reader/publisherList.json";

        public delegate void ListCompleted();
        public event ListCompleted ListCompletedEvent;

        public GetBooksCommand()
        {
        }

        /// <summary>
        /// True when no account is stored yet, so the user still has to log in to a publisher.
        /// </summary>
        public bool checkPublisherLogin()
        {
            DataTable dt = DBQueryManager.Instance.checkAccountLogin();
            bool loginRequired = dt.Rows.Count == 0 || Convert.ToInt32(dt.Rows[0]["cnt"]) == 0;
            dt.Dispose();
            return loginRequired;
        }

        /// <summary>
        /// True when the list has to be fetched: nothing is stored yet, or the server's
        /// Last-Modified differs from the stored one. Offline, or when the server does not answer,
        /// the stored list is used.
        /// </summary>
        public bool checkReloadRequired()
        {
            if (!RESTService.Instance.IsInternetAvailable(""))
                return false;
            if (DBQueryManager.Instance.BSGetGetPublisher().Rows.Count == 0)
                return true;
            WebResponse response = NetworkMonitor.Instance.publisherUrlCheck(publisherListURL);
            if (response == null)
                return false;
            string serverDate = response.Headers["Last-Modified"];
            return serverDate == null || serverDate != getStoredDate();
        }

        public void execute(bool reload)
        {
            if (reload)
            {
                RESTService.Instance.ListCompletedEvent += new RESTService.ListCompletedEventHandler(resultHandler);
                RESTService.Instance.HttpGetPublisherList(publisherListURL, getStoredDate());
            }
            else
            {
                loadFromDB();
                notifyListCompleted();
            }
        }

        /// <summary>
        /// RESTService has filled GetBooksViewModel from the reply. A failed request leaves the
        /// lists as they were: when they hold no publishers the stored list is loaded instead,
        /// and nothing is written.
        /// </summary>
        private void resultHandler(string lastModified)
        {
            RESTService.Instance.ListCompletedEvent -= resultHandler;
            if (GetBooksViewModel.Instance.PublisherList.Count > 0)
            {
                DBQueryManager.Instance.BSDeleteBanner();
                DBQueryManager.Instance.BSInsertBanner();
                DBQueryManager.Instance.BSDeleteCategory();
                DBQueryManager.Instance.BSInsertCategory();
                DBQueryManager.Instance.BSDeletePlatforms();
                DBQueryManager.Instance.BSInsertPlatformSupport();
                DBQueryManager.Instance.BSDeletePublisher();
                DBQueryManager.Instance.BSInsertPublisher();
                // bsUpdateModifiedDate only updates, so the row is created first on a new database.
                if (DBQueryManager.Instance.BSGetBooksChecking().Rows.Count == 0)
                    DBQueryManager.Instance.bsupdatePublisherList(0, 0);
                DBQueryManager.Instance.bsUpdateModifiedDate(lastModified);
            }
            else
            {
                loadFromDB();
            }
            notifyListCompleted();
        }

        private string getStoredDate()
        {
            DataTable dt = DBQueryManager.Instance.BSGetBooksChecking();
            string storedDate = "";
            if (dt.Rows.Count > 0)
                storedDate = dt.Rows[0]["last_sync_date"].ToString();
            dt.Dispose();
            return storedDate;
        }

        /// <summary>
        /// Rebuilds the four lists from the stored tables. A banner is dimmed when its publisher
        /// is disabled, as RESTService does for a fetched list.
        /// </summary>
        private void loadFromDB()
        {
            DataTable publishers = DBQueryManager.Instance.BSGetGetPublisher();
            DataTable banners = DBQueryManager.Instance.BSGetBannerList();
            DataTable categories = DBQueryManager.Instance.BSGetCategory();
            DataTable platforms = DBQueryManager.Instance.BSGetPlatforms();

            GetBooksViewModel.Instance.PublisherList.Clear();
            foreach (DataRow row in publishers.Rows)
            {
                GetBooksViewModel.Instance.PublisherList.Add(new PublisherModel()
                {
                    accountId = row["accountId"].ToString(),
                    accountName = row["accountName"].ToString(),
                    categoryId = row["categoryId"].ToString(),
                    description = row["description"].ToString(),
                    enable = row["enable"].ToString(),
                    portalUrl = row["portalUrl"].ToString(),
                    logoUrl = row["logoUrl"].ToString()
                });
            }

            GetBooksViewModel.Instance.BannerList.Clear();
            foreach (DataRow row in banners.Rows)
            {
                string enable = row["enable"].ToString();
                GetBooksViewModel.Instance.BannerList.Add(new BannerModel()
                {
                    bannerId = row["bannerId"].ToString(),
                    accountId = row["accountId"].ToString(),
                    bannerType = row["bannerType"].ToString(),
                    bannerURLLandscape = row["bannerURLLandscape"].ToString(),
                    bannerURLPortrait = row["bannerURLPortrait"].ToString(),
                    enable = enable,
                    Opacity = enable != "1" ? 0.3 : 1,
                });
            }

            GetBooksViewModel.Instance.CategoryList.Clear();
            foreach (DataRow row in categories.Rows)
            {
                GetBooksViewModel.Instance.CategoryList.Add(new CategoryModel()
                {
                    categoryId = row["categoryId"].ToString(),
                    categoryLevel = row["categoryLevel"].ToString(),
                    categoryDescription = row["categoryDescription"].ToString(),
                    categoryName = row["categoryName"].ToString(),
                });
            }

            GetBooksViewModel.Instance.PlatformList.Clear();
            foreach (DataRow row in platforms.Rows)
            {
                GetBooksViewModel.Instance.PlatformList.Add(new SupportedPlatformModel()
                {
                    accountId = row["accountId"].ToString(),
                    an_phone = row["an_phone"].ToString(),
                    an_tablet = row["an_tablet"].ToString(),
                    ap_desktop = row["ap_desktop"].ToString(),
                    ap_phone = row["ap_phone"].ToString(),
                    ap_tablet = row["ap_tablet"].ToString(),
                    lx_desktop = row["lx_desktop"].ToString(),
                    ws_desktop = row["ws_desktop"].ToString(),
                    ws_phone = row["ws_phone"].ToString(),
                    ws_tablet = row["ws_tablet"].ToString()
                });
            }

            publishers.Dispose();
            banners.Dispose();
            categories.Dispose();
            platforms.Dispose();
        }

        /// <summary>
        /// The fetched reply arrives on a pool thread, and the listeners update the Get Books
        /// view, so the event is raised through the UI dispatcher.
        /// </summary>
        private void notifyListCompleted()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (ListCompletedEvent != null)
                    ListCompletedEvent();
            }));
        }
    }
}

/*
 * Keeps one shared set of banner, category, publisher and platform collections behind a lazily
 * created singleton, so every caller that goes through Instance reads and fills the same lists.
 */
using System.Collections.ObjectModel;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Model;

namespace WinOfflineReader.ViewModel
{
    class GetBooksViewModel
    {
        private ObservableCollection<BannerModel> bannerList = new ObservableCollection<BannerModel>();
        private ObservableCollection<CategoryModel> categoryList = new ObservableCollection<CategoryModel>();
        private ObservableCollection<PublisherModel> publisherList = new ObservableCollection<PublisherModel>();
        private ObservableCollection<SupportedPlatformModel> platformList = new ObservableCollection<SupportedPlatformModel>();
        private static GetBooksViewModel _instance;

        /// <summary>
        /// The instance is built on the first read and returned on every later read; nothing here
        /// ever resets it.
        /// </summary>
        public static GetBooksViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GetBooksViewModel();
                }
                return _instance;
            }
        }

        public ObservableCollection<BannerModel> BannerList
        {
            get { return bannerList; }
            // Assigning a new collection raises no change notification, because this class does
            // not implement one, so a view bound earlier keeps the old collection; only adds and
            // removes on the current collection are reported.
            set 
            {
                bannerList = value;
            }
        }
        public ObservableCollection<CategoryModel> CategoryList
        {
            get { return categoryList; }
            set
            {
                categoryList = value;
            }
        }
        public ObservableCollection<PublisherModel> PublisherList
        {
            get { return publisherList; }
            set
            {
                publisherList = value;
            }
        }
        public ObservableCollection<SupportedPlatformModel> PlatformList
        {
            get { return platformList; }
            set
            {
                platformList = value;
            }
        }
    }
}

/*
 * Keeps one shared set of EPUB media collections, covering videos, a play list, downloads and a
 * queue, plus a CurrentMediaState, all behind a lazily created Instance. Callers fill and read
 * these lists directly through the properties. Assigning new collections raises no notification,
 * since the class implements none, so bound views keep whatever collection they first received.
 */
using System.Collections.ObjectModel;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.ViewModel
{
    public class ePubMediaViewModel
    {
        private ObservableCollection<ePubMediaModel> videoList = new ObservableCollection<ePubMediaModel>();
        private ObservableCollection<ePubMediaModel> playList = new ObservableCollection<ePubMediaModel>();        
        private ObservableCollection<ePubMediaModel> videoDownloadList = new ObservableCollection<ePubMediaModel>();
        private ObservableCollection<ePubMediaModel> videoQueueList = new ObservableCollection<ePubMediaModel>();        
        /// <summary>
        /// Created together with the view model, so MediaList is never null unless a caller assigns
        /// null.
        /// </summary>
        private CurrentMediaState mediaList = new CurrentMediaState();
        private static ePubMediaViewModel instance;

        public CurrentMediaState MediaList
        {
            get
            {
                return mediaList;
            }
            set
            {
                mediaList = value;
            }
        }
        public ObservableCollection<ePubMediaModel> VideoList
        {
            get
            {
                return videoList;
            }
            set
            {
                videoList = value;
            }
        }
        public ObservableCollection<ePubMediaModel> PlayList
        {
            get
            {
                return playList;
            }
            set
            {
                playList = value;
            }
        }        
        /// <summary>
        /// Exposes videoDownloadList under the name VdeoDownloadList; bindings and callers must use
        /// that exact name.
        /// </summary>
        public ObservableCollection<ePubMediaModel> VdeoDownloadList
        {
            get
            {
                return videoDownloadList;
            }
            set
            {
                videoDownloadList = value;
            }
        }
        public ObservableCollection<ePubMediaModel> VideoQueueList
        {
            get
            {
                return videoQueueList;
            }
            set
            {
                videoQueueList = value;
            }
        }
        /// <summary>
        /// Built on first access and returned on every later access, so every screen that uses it
        /// shares the same lists and media state.
        /// </summary>
        public static ePubMediaViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ePubMediaViewModel();
                }
                return instance;
            }
        }
    }
}

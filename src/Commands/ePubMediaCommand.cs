/*
 * Loads and stores the media (video) list of an EPUB through DBQueryManager. execute picks an
 * operation by exact match of action. addMedia writes every entry of ePubMediaViewModel.VideoList,
 * getMedia rebuilds VideoList from the media and media detail tables, and updateStatus saves the
 * status of item. Adding and loading notify completion, but a status update does not. The public
 * helpers at the end call the database directly and are not reached through execute.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class ePubMediaCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        public ePubMediaModel item;
        public string action = "";
        public ePubMediaCommand()
        {
        }

        public override void execute()
        {
            // action must equal an ePubMediaEvents value exactly; any other value does nothing and
            // raises no notification.
            if (action == ePubMediaEvents.addMedia.Value)
            {
                addMedia();
                notifyComplete(this, RoutedEventArgs);
            }
            else if (action == ePubMediaEvents.getMedia.Value)
            {
                getMedia();
                notifyComplete(this, RoutedEventArgs);
            }
            else if (action == ePubMediaEvents.updateStatus.Value)
            {
                updateStatus();
            }
        }

        private void updateStatus()
        {
            DBQueryManager.Instance.epubMediaUpdateStatus(item);
        }

        private void getMedia()
        {
            DataTable dtMedia = DBQueryManager.Instance.epubGetMedia();
            ObservableCollection<ePubMediaModel> media = new ObservableCollection<ePubMediaModel>();

            // Each media row is joined with its detail rows by mediaid, so one extra query runs
            // per media item.
            for (int i = 0; i < dtMedia.Rows.Count; i++)
            {
                String id = dtMedia.Rows[i]["mediaid"].ToString();
                // mediaOrder must fit a 16-bit integer and nextvideoPlay must read as "True" or
                // "False"; other values throw and stop the load.
                int order = Convert.ToInt16(dtMedia.Rows[i]["mediaOrder"].ToString());
                Boolean nextVideoPlay = Convert.ToBoolean(dtMedia.Rows[i]["nextvideoPlay"].ToString());
                String thumbnail = dtMedia.Rows[i]["mediaThumbImageURl"].ToString();
                String title = dtMedia.Rows[i]["mediaTitle"].ToString();
                String replay = dtMedia.Rows[i]["replay"].ToString();
                String sequence = dtMedia.Rows[i]["sequence"].ToString();
                String interaction = dtMedia.Rows[i]["interaction"].ToString();
                String state = dtMedia.Rows[i]["state"].ToString();
                String description = dtMedia.Rows[i]["mediaDesc"].ToString();
                // The book title is written to the shared model for each row, so after the loop it
                // holds the last row's title; each item copies its own row's title below.
                OfflineModel.Instance.videoBookTitle = dtMedia.Rows[i]["booktitle"].ToString();

                int downladStatus = Convert.ToInt32(dtMedia.Rows[i]["mediaDownloadStatus"].ToString());
                String status = "";
                // Only the downloaded status shows "Offline"; every other status leaves the label
                // empty.
                if (downladStatus == ePubMediaDownloadTypes.downloaded.Value)
                    status = "Offline";
                DataTable dtMediaDetails = DBQueryManager.Instance.epubGetMediaDetails(id);

                ObservableCollection<mediaDetailsModel> mdm = new ObservableCollection<mediaDetailsModel>();
                for (int j = 0; j < dtMediaDetails.Rows.Count; j++)
                {

                    String mediaSrtURL = dtMediaDetails.Rows[j]["mediaSrtURL"].ToString();
                    String mediaURL = dtMediaDetails.Rows[j]["mediaURL"].ToString();
                    String downloadUrl = dtMediaDetails.Rows[j]["downloadURL"].ToString();
                    mdm.Add(new mediaDetailsModel()
                    {
                        mediasrtURL = mediaSrtURL,
                        mediaURL = mediaURL,
                        downloadUrl = downloadUrl
                    });
                }


                ePubMediaModel item = new ePubMediaModel()
                {
                    nextvideoPlayDefault= nextVideoPlay,
                    description= description,
                    id= id,
                    order = order,
                    thumbnail = thumbnail,
                    titleDefault = title,
                    downloadStatus = downladStatus,
                    status = status,
                    BookTitle = OfflineModel.Instance.videoBookTitle,
                    media = mdm,
                    sequence = sequence,
                    interaction = interaction,
                    replayDefault= replay,
                    ipanelStateDefault = state
                };
                media.Add(item);

            }
            // VideoList is replaced with a new collection rather than refilled, so anything
            // holding the old collection does not see the new items.
            ePubMediaViewModel.Instance.VideoList = media;
        }

        private void addMedia()
        {
            try
            {
                ePubMediaViewModel.Instance.VideoList.CollectionChanged += VideoList_CollectionChanged;
                // Items are written in list order. An exception is logged and swallowed, so items
                // after a failing one are not saved, while execute still raises completion.
                foreach (ePubMediaModel item in ePubMediaViewModel.Instance.VideoList)
                {
                    DBQueryManager.Instance.epubAddMedia(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-67-: " + ex.ToString());
            }
        }

        void VideoList_CollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
        public void checkMedia()
        {
            DBQueryManager.Instance.epubGetPlaylist();
        }

        public void deleteAll(String dams_id)
        {
            DBQueryManager.Instance.mediaDeleteAll(dams_id);
        }

        public void updateMediaStatus(int Status, String ID)
        {

            DBQueryManager.Instance.updateMediaStatus(Status, ID);
        }
    }
}

/*
 * Runs queued media downloads one at a time through a single FileDownloader, treating the head of
 * ePubMediaViewModel.Instance.VdeoDownloadList as the item in progress. addQueue and addQueues
 * mark items as waiting, add them to the view-model lists and the database, and start the
 * downloader when VdeoDownloadList holds exactly one item. The downloader's Completed,
 * ProgressChanged, FileDownloadFailed and FileDownloadNotEnoughSpace events call back into the
 * handlers here. Those handlers update the item's status fields, raise this class's own events and
 * call nextItemToDownload to start the new head. Network address changes either restart the head
 * item or pause the current one. The handlers share currentItem, currentIndex, mediaCount and the
 * percentage fields, and startDownload resets them for each item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
namespace WinOfflineReader.Managers
{
    public class DownloadMediaManager
    {
        /// <summary>
        /// A single downloader is reused for every file. Its Files list is cleared and given
        /// exactly one entry before each Start.
        /// </summary>
        private FileDownloader downloader;
        /// <summary>
        /// The item being downloaded. stop("") sets it to null, and startDownload replaces it.
        /// </summary>
        private ePubMediaModel currentItem;
        /// <summary>
        /// The highest truncated percentage reported so far for the current file. Progress is only
        /// pushed when a new value exceeds it, and it is reset to 0 for each file.
        /// </summary>
        private double percentage = 0;
        /// <summary>
        /// The number of files in the current item. It is 1 unless the item's sequence is "yes", in
        /// which case it is media.Count.
        /// </summary>
        private int mediaCount = 1;
        /// <summary>
        /// The downloadPer already reached by the finished files of a multi-file item. The current
        /// file's share is added on top of it.
        /// </summary>
        private int mediaPercentage = 0;
        /// <summary>
        /// The 1-based position in media of the file being fetched. media[currentIndex - 1] is the
        /// file in progress.
        /// </summary>
        private int currentIndex = 0;
        /// <summary>
        /// Set when a failure carrying an exception is handled, so that the next Completed event is
        /// skipped once instead of advancing or finishing the item.
        /// </summary>
        private bool isFailed = false;
        /// <summary>
        /// Set by stop. downloadMediaFailed shows its failure toast only while this is false.
        /// </summary>
        private bool isManualStop = false;
        /// <summary>
        /// Each handler is removed before it is added, so each one ends up attached once. The
        /// network subscription is on a static event, so it keeps this instance reachable for the
        /// life of the process.
        /// </summary>
        public DownloadMediaManager()
        {
       
                if (downloader == null)
                {
                    downloader = new FileDownloader();
                    downloader.ProgressChanged -= new EventHandler(download_ProgressChanged);
                    downloader.ProgressChanged += new EventHandler(download_ProgressChanged);
                    downloader.FileDownloadFailed -= new FileDownloader.FailEventHandler(downloadMediaFailed);
                    downloader.FileDownloadFailed += new FileDownloader.FailEventHandler(downloadMediaFailed);
                    downloader.Completed -= new EventHandler(download_Completed);
                    downloader.Completed += new EventHandler(download_Completed);
                    downloader.FileDownloadNotEnoughSpace -= new EventHandler(downloader_FileDownloadNotEnoughSpace);
                    downloader.FileDownloadNotEnoughSpace += new EventHandler(downloader_FileDownloadNotEnoughSpace);
                    // NetworkAddressChanged can fire off the UI thread. AddressChangedCallback
                    // therefore hands its work to the dispatcher before touching view-model
                    // collections.
                    System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += AddressChangedCallback;
                }
          

        }
      

        /// <summary>
        /// Stops everything when the disk is full. It empties both view-model lists so nothing
        /// further starts, then reports the item that was running.
        /// </summary>
        private void downloader_FileDownloadNotEnoughSpace(object sender, EventArgs e)
        {
            Toast.Show(Properties.Resources.User_Drivce_Enough_Space);
            // The item is saved first because stop("") sets currentItem to null.
            var stoppedItem = currentItem;
            stop("");
            ePubMediaViewModel.Instance.VdeoDownloadList.Clear();
            ePubMediaViewModel.Instance.VideoQueueList.Clear();

            if (downloadStopedNotEnoughSpaceEvent != null)
            {
                downloadStopedNotEnoughSpaceEvent(stoppedItem);
            }
        }
        /// <summary>
        /// When the internet is reachable, the head of VdeoDownloadList restarts from 0 percent and
        /// listeners get true. When it is not, the current item is paused and listeners get false.
        /// If the internet is back but the list is empty, no event is raised.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (RESTService.Instance.IsInternetAvailable(""))
                {
                    if (ePubMediaViewModel.Instance.VdeoDownloadList.Count > 0)
                    {
                        ePubMediaViewModel.Instance.VdeoDownloadList[0].status = BookDownloadStatus.DOWNLOADING.Value;
                        ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                        ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadPer = 0;
                        currentItem = null;
                        currentItem = ePubMediaViewModel.Instance.VdeoDownloadList[0];
                        startDownload(currentItem);
                        if (YesNetworkChangedEvent != null)
                        {
                            YesNetworkChangedEvent(currentItem, true);
                        }
                    }
                }
                else
                {
                    Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                    InternetNotAvailableSoPuase();
                    if (YesNetworkChangedEvent != null)
                    {
                        YesNetworkChangedEvent(currentItem, false);
                    }
                }
            }));

        }
        /// <summary>
        /// The pause status is written to the database before the downloader stops. The item is
        /// marked paused and downloadStopEvent is raised. Nothing happens when no item is current.
        /// Exceptions go to the log file, and a failure to log is swallowed.
        /// </summary>
        private void InternetNotAvailableSoPuase()
        {
            try
            {
                if (currentItem != null)
                {
                    DBQueryManager.Instance.updateMediaStatus(Convert.ToInt32(ePubMediaDownloadTypes.pause.Value), currentItem.id);
                    downloader.Stop();
                    currentItem.downloadStatus = ePubMediaDownloadTypes.pause.Value;
                    currentItem.status = BookDownloadStatus.PAUSE.Value;
                    if (downloadStopEvent != null) downloadStopEvent(currentItem);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "log function=InternetNotAvailableSoPuase ,message=" + ex.Message });
                }
                catch (Exception) { }

            }
        
        }
        /// <summary>
        /// Called on application close. The pause write for the current item is skipped once the
        /// item has reached OFFLINE, meaning it finished. It runs before the bulk update that
        /// receives the downloading and normal codes.
        /// </summary>
        public void UpdateAppClose()
        {
           
            if (currentItem != null && currentItem.status != BookDownloadStatus.OFFLINE.Value)
            {
                DBQueryManager.Instance.updateMediaStatusPauseOnClose(Convert.ToInt32(ePubMediaDownloadTypes.pause.Value), currentItem.id);
            }
            DBQueryManager.Instance.updateMediaStatusNormalOnClose(Convert.ToInt32(ePubMediaDownloadTypes.downloading.Value), Convert.ToInt32(ePubMediaDownloadTypes.normal.Value));
        }
        /// <summary>
        /// Builds one OR-joined condition so the database gets a single status update after the
        /// loop. For ids a and b it becomes " mediaid='a' or  mediaid='b'". Only the item whose add
        /// leaves VdeoDownloadList at a count of 1 is started. Adding three items to an empty list
        /// therefore starts the first and leaves the other two waiting.
        /// </summary>
        public void addQueues(List<ePubMediaModel> items)
        {
            string mediaids = "";
            foreach (var item in items)
            {

                if (!string.IsNullOrEmpty(mediaids))
                {
                    mediaids = mediaids + " or  mediaid='" + EscapeSqlValue(item.id) + "'";
                }
                else {
                    mediaids = " mediaid='" + EscapeSqlValue(item.id) + "'";
                }
                item.status = BookDownloadStatus.WAITING.Value;
                item.downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                // An item is added to each list only when no entry with the same id is there
                // already, so re-queuing does not duplicate it.
                var Task_Video_Queue_Item = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id == item.id);
                if (Task_Video_Queue_Item == null) { ePubMediaViewModel.Instance.VideoQueueList.Add(item); }
                var Task_Video_Item = ePubMediaViewModel.Instance.VdeoDownloadList.FirstOrDefault(x => x.id == item.id);
                if (Task_Video_Item == null) { ePubMediaViewModel.Instance.VdeoDownloadList.Add(item); }
                // The count is also 1 when the only queued item is added again, and in that case
                // it is started again from 0 percent.
                if (ePubMediaViewModel.Instance.VdeoDownloadList.Count == 1)
                {
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].status = BookDownloadStatus.DOWNLOADING.Value;
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadPer = 0;
                    item.status = BookDownloadStatus.DOWNLOADING.Value;
                    startDownload(item);
                }
            }
            // If items is empty, mediaids stays "" and the empty condition is passed on.
            DBQueryManager.Instance.updateMediaStatusFromQuery(Convert.ToInt32(ePubMediaDownloadTypes.downloading.Value), mediaids);
        }

        /// <summary>
        /// Doubles each single quote so the id stays inside the quoted SQL literal; for example O'B
        /// becomes O''B. A null id gives null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The single-item form of addQueues. Here the database status is written before the lists
        /// are touched, and the same count-of-1 rule decides whether the download starts.
        /// </summary>
        public void addQueue(ePubMediaModel item)
        {
            DBQueryManager.Instance.updateMediaStatus(Convert.ToInt32(ePubMediaDownloadTypes.downloading.Value), item.id);
            item.status = BookDownloadStatus.WAITING.Value;
            item.downloadStatus = ePubMediaDownloadTypes.downloading.Value;
            var Task_Video_Queue_Item = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id == item.id);
                if (Task_Video_Queue_Item == null) { ePubMediaViewModel.Instance.VideoQueueList.Add(item); }
            var Task_Video_Item = ePubMediaViewModel.Instance.VdeoDownloadList.FirstOrDefault(x => x.id == item.id);

            if (Task_Video_Item == null ) { ePubMediaViewModel.Instance.VdeoDownloadList.Add(item); }
            if (ePubMediaViewModel.Instance.VdeoDownloadList.Count == 1)
            {
                ePubMediaViewModel.Instance.VdeoDownloadList[0].status = BookDownloadStatus.DOWNLOADING.Value;
                ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadPer = 0;
                item.status = BookDownloadStatus.DOWNLOADING.Value;

                startDownload(item);
            }
        }

        /// <summary>
        /// Only the downloader is paused. The item's status fields and the progress state of this
        /// class are left as they are.
        /// </summary>
        public void pause()
        {
            downloader.Pause();

        }
        public void resume()
        {
            downloader.Resume();
        }
        /// <summary>
        /// Unlike stop, this leaves currentItem set and raises no event.
        /// </summary>
        public void StopDownloader() {
            downloader.Stop();
        }
        /// <summary>
        /// An empty id stops whatever is running, raises downloadStopEvent with it (which may be
        /// null) and clears currentItem. A matching id pauses the current item and moves on to the
        /// next item unless cancel-all was clicked. Any other id is looked up in VideoList and
        /// reset to normal at 0 percent while the current download continues.
        /// </summary>
        public void stop(string id)
        {
            this.isManualStop = true;
            if (id == "")
            {
                if (downloader != null)
                {
                    downloader.Stop();
                    if (downloadStopEvent != null)
                    {
                        downloadStopEvent(currentItem);
                    }
                    currentItem = null;
                }
            }
            else
            {

                if (currentItem != null)
                {
                    if (currentItem.id == id)
                    {
                        downloader.Stop();
                        currentItem.downloadStatus = ePubMediaDownloadTypes.pause.Value;
                        currentItem.status = "";
                        if (downloadStopEvent != null) downloadStopEvent(currentItem);
                        if (!OfflineModel.Instance.vdpCancelAllClicked)
                        {
                            nextItemToDownload();
                        }
                    }
                    else
                    {
                        var item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id == id);
                        item.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                        item.status = "";
                        item.downloadPer = 0;
                        if (downloadStopEvent != null)
                        {
                            downloadStopEvent(item);
                        }
                    }
                }
                else
                {
                    var item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id == id);
                    item.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                    item.status = "";
                    item.downloadPer = 0;
                    if (downloadStopEvent != null) downloadStopEvent(item);
                    if (!OfflineModel.Instance.vdpCancelAllClicked)
                    {
                        nextItemToDownload();
                    }
                }
            }
        }

        /// <summary>
        /// Resets the per-item progress state and queues the item's first file only. For sequence
        /// items, download_Completed fetches the rest one by one. Other items use media[0] alone.
        /// </summary>
        public void startDownload(ePubMediaModel item)
        {
            percentage = 0;
            mediaPercentage = 0;
            currentItem = null;
            currentItem = item;

            mediaCount = 1;
            currentIndex = 1;

            string filename = "";
            // currentIndex is 1 at this point, so every branch names the first file id_1 plus an
            // extension.
            if(currentItem.sequence=="yes")
            {
                mediaCount = currentItem.media.Count;
                filename = item.id + "_" + currentIndex.ToString() + Path.GetExtension(item.media[0].downloadUrl);
            }
            else
            {

                // For these publishers the query part is stripped from the extension. If
                // Path.GetExtension returns ".mp4?t=1", GetExtension yields ".mp4".
                if (OfflineModel.Instance.pub_Name == Properties.Resources.AHA || OfflineModel.Instance.pub_Name == Properties.Resources.BRIVILIO)
                {
                    filename = item.id + "_1" + GetExtension(item.media[0].downloadUrl);
                }
                else
                {
                    filename = item.id + "_1" + Path.GetExtension(item.media[0].downloadUrl);
                }
               
            }
            // Files go in a Video folder next to the thumbnail's folder. For a thumbnail at
            // C:\Books\123\Images\t.jpg, the parent of C:\Books\123\Images gives
            // C:\Books\123/Video.
            downloader.LocalDirectory = Directory.GetParent(Path.GetDirectoryName(item.thumbnail)).FullName + "/Video";
            if (!Directory.Exists(downloader.LocalDirectory)) Directory.CreateDirectory(downloader.LocalDirectory);
            downloader.Files.Clear();
            downloader.Files.Add(new FileDownloader.FileInfo(item.media[0].downloadUrl, filename));
            downloader.Start();
        }

        private string GetExtension(string downloadUrl)
        {
            // Keeps what comes before the first '?' of the extension. If the extension has no '?',
            // it is returned whole.
            return Path.GetExtension(downloadUrl).Split('?')[0];
        }

        #region DOWNLOADER DELEGATE
        /// <summary>
        /// The item passed can be null when the network drops while nothing is being downloaded.
        /// </summary>
        public delegate void YesNetworkChanged(ePubMediaModel data, bool isAvailable);
        public event YesNetworkChanged YesNetworkChangedEvent;

       
        public delegate void downloadCompletely(ePubMediaModel data);
        public event downloadCompletely downloadCompletelyEvent;


        public delegate void downloadProgressing(ePubMediaModel data);
        public event downloadProgressing downloadProgressingEvent;


        public delegate void downloadFailed(ePubMediaModel data);
        public event downloadFailed downloadFailedEvent;


        /// <summary>
        /// Raised by stop and by the offline pause. After stop("") the argument is whatever was
        /// current, which may be null.
        /// </summary>
        public delegate void downloadStop(ePubMediaModel data);
        public event downloadStop  downloadStopEvent;

        public delegate void downloadStopedNotEnoughSpace(ePubMediaModel data);
        public event downloadStopedNotEnoughSpace downloadStopedNotEnoughSpaceEvent;


        #endregion
        /// <summary>
        /// A null exception restarts the same file list. Otherwise the current item is taken out of
        /// the queue and reset to normal at 0 percent, and the next item is tried whether or not an
        /// item was current.
        /// </summary>
        private void downloadMediaFailed(object sender, Exception ex)
        {
            if (ex == null)
            {
                downloader.Start();
            }
            else {

                if (currentItem != null)
                {
                    if (!isManualStop)
                    {
                        isManualStop = false;
                        Toast.Show(Properties.Resources.Download_failed);
                    }
                    ePubMediaViewModel.Instance.VdeoDownloadList.Remove(currentItem);
                    currentItem.downloadPer = 0;
                    currentItem.status = "";
                    currentItem.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                    // The next Completed event then only clears this flag and does not count as
                    // success.
                    isFailed = true;
                    if (downloadFailedEvent != null)
                    {
                        downloadFailedEvent(currentItem);
                    }
                }
                nextItemToDownload();
            }
        }

        /// <summary>
        /// There are three cases: skip after a handled failure, move to the next file of a
        /// multi-file item, or finish the item. The completeness check applies only after the last
        /// file.
        /// </summary>
        private void download_Completed(object sender, EventArgs e)
        {
            if (isFailed)
            {
                isFailed = false;
            }
            else if (currentIndex < mediaCount)
            {

                // For mediaCount 3 after the first file, currentIndex becomes 2 and media[1] is
                // saved as id_2 plus its extension. The downloadPer reached so far becomes the
                // base for the next file's share.
                currentIndex++;
                mediaPercentage = currentItem.downloadPer;
                percentage = 0;
                string filename = currentItem.id + "_" + currentIndex.ToString() + Path.GetExtension(currentItem.media[currentIndex - 1].downloadUrl);
                downloader.LocalDirectory = Directory.GetParent(Path.GetDirectoryName(currentItem.thumbnail)).FullName + "/Video";
                if (!Directory.Exists(downloader.LocalDirectory)) Directory.CreateDirectory(downloader.LocalDirectory);
                downloader.Files.Clear();
                downloader.Files.Add(new FileDownloader.FileInfo(currentItem.media[currentIndex - 1].downloadUrl, filename));
                downloader.Start();

            }
            else
            {
                // A file counts as complete only if its size is known and the bytes received reach
                // it. Anything else is treated as an interrupted download.
                if (((FileDownloader)sender).CurrentFileSize > 0 && ((FileDownloader)sender).CurrentFileProgress >= ((FileDownloader)sender).CurrentFileSize)
                {
                    currentItem.downloadPer = 100;
                    ePubMediaViewModel.Instance.VdeoDownloadList.Remove(currentItem);
                    currentItem.downloadStatus = ePubMediaDownloadTypes.downloaded.Value;
                    currentItem.status = BookDownloadStatus.OFFLINE.Value;
                    if (downloadCompletelyEvent != null)
                    {
                        downloadCompletelyEvent(currentItem);
                    }
                }
                else
                {
                    // When online, the same file is restarted and the method returns without
                    // moving on. When offline, failure is reported but the item stays in
                    // VdeoDownloadList. nextItemToDownload then also finds no internet and starts
                    // nothing.
                    if (RESTService.Instance.IsInternetAvailable(""))
                    {
                        downloader.Start();
                        return;
                    }
                    else
                    {
                        if (downloadFailedEvent != null)
                        {
                            downloadFailedEvent(currentItem);
                        }
                    }
                }
                nextItemToDownload();
            }
        }
        /// <summary>
        /// Starts the head of VdeoDownloadList from 0 percent. It does nothing while offline or
        /// when the list is empty.
        /// </summary>
        private void nextItemToDownload()
        {
            if (RESTService.Instance.IsInternetAvailable(""))
            {
                if (ePubMediaViewModel.Instance.VdeoDownloadList.Count > 0)
                {
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].status = BookDownloadStatus.DOWNLOADING.Value;
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                    ePubMediaViewModel.Instance.VdeoDownloadList[0].downloadPer = 0;
                    currentItem = null;
                    startDownload(ePubMediaViewModel.Instance.VdeoDownloadList[0]);
                }
            }
        }
        /// <summary>
        /// Each file of a multi-file item contributes up to 100 divided by mediaCount. With
        /// mediaCount 4 and a file at 50 percent, the share truncates to 12. Added to a base of 25,
        /// it gives a downloadPer of 37. Because events fire only when the truncated value rises,
        /// listeners get at most one update per whole step, and errors while updating are
        /// swallowed.
        /// </summary>
        private void download_ProgressChanged(object sender, EventArgs e)
        {
            if (mediaCount > 1)
            {
                double dummyPercentage = Math.Truncate((downloader.CurrentFilePercentage() / mediaCount));
                if (dummyPercentage > percentage)
                {
                    try
                    {
                        percentage = dummyPercentage;
                        currentItem.status = BookDownloadStatus.DOWNLOADING.Value;
                        currentItem.downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                        currentItem.downloadPer = mediaPercentage + Convert.ToInt16(Math.Truncate(percentage));
                        if (downloadProgressingEvent != null) downloadProgressingEvent(currentItem);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // With a single file, the truncated percentage is used directly; for example 73.9
                // gives a downloadPer of 73.
                double dummyPercentage = Math.Truncate(downloader.CurrentFilePercentage());
                if (dummyPercentage > percentage)
                {
                    try
                    {
                        percentage = dummyPercentage;
                        currentItem.status = BookDownloadStatus.DOWNLOADING.Value;
                        currentItem.downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                        currentItem.downloadPer = int.Parse(Math.Truncate(percentage).ToString());
                       
                       
                        if (downloadProgressingEvent != null) downloadProgressingEvent(currentItem);
                    }
                    catch 
                    {
                    }
                }
            }
        }
    }
    /// <summary>
    /// Holds one shared DownloadMediaManager, created when this type is first used. Its constructor
    /// subscribes to the downloader and network events at that point.
    /// </summary>
    public static class DownloadVedioManager
    {
        public static DownloadMediaManager downloadManager = new DownloadMediaManager();
    }
}

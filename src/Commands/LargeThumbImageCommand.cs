using System;
using System.Data;
using System.Linq;
using System.Windows;
using WinOfflineReader.Services;
using WinOfflineReader.Managers;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using System.ComponentModel;
using System.Windows.Threading;
using System.Text;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// For each stored account, fetches the bookshelf, saves the large cover URLs and marks the
    /// cover type as "L".
    /// </summary>
    class LargeThumbImageCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        private SyncBookShelfParser response;
        /// <summary>
        /// These fields are shared by every account in the loop. The response handler reads siteId
        /// and userId after the loop has moved on, so they hold the last account's values.
        /// </summary>
        int leng = 0, records;
        string userId = "";
        string siteURL = "";
        String coverTypt = "";
        long siteId;
        /// <summary>
        /// Always "0", so the server is asked for the whole shelf.
        /// </summary>
        String lastUpdate = "0";
        Boolean resReceived = false;
        public override void execute()
        {
            DataTable coverTypeDT = DBQueryManager.Instance.getCoverType();
            leng = coverTypeDT.Rows.Count;
            for (int i = 0; i < leng; i++)
            {
                userId = coverTypeDT.Rows[i]["user_id"].ToString();
                siteURL = coverTypeDT.Rows[i]["site_url"].ToString();
                coverTypt = coverTypeDT.Rows[i]["coverType"].ToString();
                siteId = Convert.ToInt64(coverTypeDT.Rows[i]["site_id"].ToString());

                syncBookshelfCommand(siteURL, userId, siteId);
               
            }
        }

        private void syncBookshelfCommand(String site_url,  String user_id, long site_id)
        {
            try
            {
                // Reset for each request. Since one instance handles all accounts, a later account
                // can reset the flag before an earlier response arrives.
                resReceived = false;
                StringBuilder endPointUrl = new StringBuilder();
                endPointUrl.Append(site_url);

                if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
                {
                    endPointUrl.Append("/custom/Applogin/wsbookshelf");
                }else if (OfflineModel.Instance.Scholar)
                {
                    // The path of this endpoint does not follow the site URL directly, so the
                    // builder is restarted. The page-number query parameter is left without a
                    // value.
                    endPointUrl = new StringBuilder();
                    endPointUrl.Append(site_url);
                    endPointUrl.Append("/catalog/v1/advancedSearch?page-number=");
                }
                else
                {
                    endPointUrl.Append("webcall/");
                    endPointUrl.Append("mybookshelf");
                }
                String[] syncBookshelfPara = { user_id.ToString(), WinOfflineReader.ViewModel.ReaderViewModel.Instance.physicalKey, "en_IN", "1", lastUpdate };
                RESTService.Instance.SyncCompletedEvent += Instance_SyncCompletedEvent;
                RESTService.Instance.HttpPostSyncBookshelf(endPointUrl.ToString(), APIsConstants.APIsSyncBookShelfParaName, syncBookshelfPara);
            }
            catch (Exception e)
            {
                Console.WriteLine("syncBookshelfCommand :: " + e.Message);
            }
        }

        private void Instance_SyncCompletedEvent(SyncBookShelfParser res)
        {
            try
            { 
                // The handler is never detached, so later responses are ignored only through this
                // flag.
                if (resReceived==false)
                {
                    if (res.S == "1")
                    {
                        // Only the first book is checked. An empty Data list throws here and is
                        // caught below, without any completion or error being raised.
                        if (string.IsNullOrEmpty(res.Data[0].LargeImageURL) || res.Data[0].LargeImageURL == "" || res.Data[0].LargeImageURL == null)
                        {
                            notifyComplete(this, RoutedEventArgs);
                        }
                        else
                        {
                            this.response = res;
                            // TotalRecords is used as the loop bound, capped at the number of
                            // items returned in Data.
                            records = Math.Min(Convert.ToInt32(response.TotalRecords), response.Data.Count());
                            BackgroundWorker backgroundworker = new BackgroundWorker();
                            backgroundworker.WorkerReportsProgress = true;
                            backgroundworker.DoWork += worker_DoWork;
                            backgroundworker.RunWorkerCompleted += worker_RunWorkerCompleted;
                            backgroundworker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        notifyError(res.E);
                    }
                    resReceived = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Instance_SyncCompletedEvent :: " + e.Message);
            }
        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Completion is raised on the UI thread, because the worker completes on the thread
            // that started it, and that thread may not be the dispatcher.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                try
                {
                    notifyComplete(this, RoutedEventArgs);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-61-: " + ex.ToString());
                }
           }));
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < records; i++)
            {
                String bid = response.Data[i].BID;
                String LargeImageURL = response.Data[i].LargeImageURL;
                DBQueryManager.Instance.updateBookImage(bid, siteId, userId, LargeImageURL);
            }
            DBQueryManager.Instance.updateCoverType(siteId, userId, "L");
        }
    }
}

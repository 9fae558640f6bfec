using System;
using System.Collections.Concurrent;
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
        /// <summary>
        /// These fields are shared by every account in the loop. The response handler and the
        /// worker take the account's ids from pendingAccounts instead.
        /// </summary>
        int leng = 0;
        string userId = "";
        string siteURL = "";
        String coverTypt = "";
        long siteId;
        /// <summary>
        /// Always "0", so the server is asked for the whole shelf.
        /// </summary>
        String lastUpdate = "0";
        /// <summary>
        /// The ids of each request sent, in order. The reply carries no account, so each reply
        /// takes the oldest account still waiting.
        /// </summary>
        ConcurrentQueue<(long siteId, string userId)> pendingAccounts = new ConcurrentQueue<(long siteId, string userId)>();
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
                pendingAccounts.Enqueue((site_id, user_id));
                // One subscription for all accounts, so each reply is handled once.
                RESTService.Instance.SyncCompletedEvent -= Instance_SyncCompletedEvent;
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
                // The handler is never detached; a reply with no account waiting is ignored.
                if (pendingAccounts.TryDequeue(out var account))
                {
                    if (res.S == "1")
                    {
                        // Only the first book is checked. An empty Data list throws here and is
                        // caught below, without any completion or error being raised.
                        if (string.IsNullOrEmpty(res.Data[0].LargeImageURL) || res.Data[0].LargeImageURL == "" || res.Data[0].LargeImageURL == null)
                        {
                            if (pendingAccounts.IsEmpty)
                                notifyComplete(this, RoutedEventArgs);
                        }
                        else
                        {
                            // TotalRecords is used as the loop bound, capped at the number of
                            // items returned in Data.
                            int records = Math.Min(Convert.ToInt32(res.TotalRecords), res.Data.Count());
                            BackgroundWorker backgroundworker = new BackgroundWorker();
                            backgroundworker.WorkerReportsProgress = true;
                            backgroundworker.DoWork += (s, args) => worker_DoWork(res, records, account.siteId, account.userId);
                            backgroundworker.RunWorkerCompleted += worker_RunWorkerCompleted;
                            backgroundworker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        notifyError(res.E);
                    }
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
            // that started it, and that thread may not be the dispatcher. It is raised once, when
            // no account is still waiting for its reply.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                try
                {
                    if (pendingAccounts.IsEmpty)
                        notifyComplete(this, RoutedEventArgs);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-61-: " + ex.ToString());
                }
           }));
        }
        private void worker_DoWork(SyncBookShelfParser response, int records, long siteId, string userId)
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

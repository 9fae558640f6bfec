/*
 * Asks the server of the first bookshelf account for its current time and passes that time to
 * DateCheckOnline. The request URL depends on the branding: West academic, Scholar, or the default
 * path. Completion is raised once in each of these cases: when there are no accounts, when
 * building the request throws, on the first valid timestamp, or on a reply without a timestamp
 * that arrives before any valid one.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Resources;
using WinOfflineReader.Utils;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Json;

namespace WinOfflineReader.Commands
{
    class SetServerTimeCommand : AbstractCommand
    {

        public RoutedEventArgs RoutedEventArgs { get; set; }
        string siteUrl = "";
        int leng = 0;
        private bool resReceive = false;
        public override void execute()
        {
            leng = BookShelfViewModel.Instance.Accounts.Count();
            if (leng > 0)
            {
                // lastServerTime is set before the request and cleared in resultHandler when a
                // reply brings no usable timestamp.
                OfflineModel.Instance.lastServerTime=true;
                siteUrl = BookShelfViewModel.Instance.Accounts[0].site_url;
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(siteUrl);
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
                    {
                        sb.Append("/custom/Applogin/wsbookshelf");
                    }
                    else if (OfflineModel.Instance.Scholar)
                    {
                        // For Scholar the builder is started again from siteUrl, and the query
                        // ends with "page-number=" with no value after it.
                        sb = new StringBuilder();
                        sb.Append(siteUrl);
                        sb.Append("/catalog/v1/advancedSearch?page-number=");
                    }
                    else
                    {
                        // Unlike the other two paths, this one starts without a slash, so it
                        // depends on siteUrl already ending in one.
                        sb.Append("webcall/");
                        sb.Append("mybookshelf");
                    }

                    string[] physicalkey = { "@", ReaderViewModel.Instance.physicalKey, "en_IN", "1", "0" };

                    // The handler is never removed, so later SyncCompletedEvent raises still reach
                    // it. The resReceive flag stops them from updating the time or raising
                    // completion again.
                    RESTService.Instance.SyncCompletedEvent += resultHandler;
                    RESTService.Instance.HttpPostSyncBookshelf(sb.ToString(), APIsConstants.APIsSyncBookShelfParaName, physicalkey);
                }
                catch
                {
                    notifyComplete(this, RoutedEventArgs);
                }
            }
            else
            {
                notifyComplete(this, RoutedEventArgs);
            }
        }

        private void resultHandler(SyncBookShelfParser results)
        {

            if (results != null && results.TimeStamp != null && !resReceive)
            {
                resReceive = true;
                Console.WriteLine("Sever Time :: " + results.TimeStamp);
                // TimeStamp is converted with Convert.ToInt32, so a value that is not numeric
                // throws here.
                DateCheckOnline.Instance.systemTimeUpdate(Convert.ToInt32(results.TimeStamp));
                notifyComplete(this, RoutedEventArgs);
            }
            else
            {
                OfflineModel.Instance.lastServerTime = false;
                if (!resReceive)
                    notifyComplete(this, RoutedEventArgs);
            }
        }
    }
}

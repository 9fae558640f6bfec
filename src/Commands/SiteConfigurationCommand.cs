using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Model;
using WinOfflineReader.Json;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Loads per-site reader permissions from the server. When the server call fails or returns
    /// nothing usable, it stores fixed defaults for the user type instead.
    /// </summary>
    class SiteConfigurationCommand:AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        public string uid;
        private SiteConfigurationParser response;
        Hashtable data;
        public string siteUrl = "";
        public long siteID = 0;
        public string userID = "0";
        public string userType="";
        private bool resReceived = false;

        public override void execute()
        {
            try
            {
                resReceived = false;
                StringBuilder sb = new StringBuilder();
                sb.Append(siteUrl);
                // No slash is inserted, so siteUrl must end with "/".
                sb.Append("api/v2.0/epub/getOfflineConfiguration");

                string[] apiPara = { "config", uid };
                RESTService.Instance.SiteConfigurationResponseEvent += Instance_SiteConfigurationResponseEvent;
                RESTService.Instance.HttpSiteConfiguration(sb.ToString(), APIsConstants.APIsSiteConfigParaName, apiPara);

            }
            catch { 
            }
        }

        void Instance_SiteConfigurationResponseEvent(SiteConfigurationParser res)
        {
            try
            {
                // Only the first usable response is applied. A null response leaves resReceived
                // false, so a later response can still be processed.
                if (!resReceived)
                {
                    if (res != null)
                    {
                        if (res.S == "1")
                        {
                            response = res;
                            // DoWork does nothing, so the worker only moves the write to its
                            // completion callback, which then returns to the UI dispatcher.
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.WorkerReportsProgress = true;
                            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                            setOfflineCongif(Convert.ToInt64(siteID), userID, userType);
                        }
                        resReceived = true;
                    }
                    else
                    {
                        setOfflineCongif(Convert.ToInt64(siteID), userID, userType);
                    }
                }
            }
            catch (Exception es)
            {
                Console.WriteLine("Message :-69-: " + es.ToString());
            }
        }

        /// <summary>
        /// Institutional users get every feature off. Other users get bookmarks, notes and
        /// highlights on. Either way the error is raised after the defaults are saved.
        /// </summary>
        public void setOfflineCongif(Int64 siteID, string userID, string userType)
        {
            if (userType == WinOfflineReader.Enum.AccountType.INSTITUTIONAL.Value)
            {
                data = new Hashtable();
                data.Add("siteId", Convert.ToInt64(siteID));
                data.Add("userId", userID);
                data.Add("userType", userType);
                data.Add("CreatedDate", 0);
                data.Add("copyEnabled", "off");
                data.Add("bookmarkEnabled", "off");
                data.Add("noteEnabled", "off");
                data.Add("highlightEnabled", "off");
                data.Add("Enabled", "off");
                data.Add("dictionaryEnabled", "off");
                data.Add("citationsEnabled", "off");
                data.Add("defaultPageEnabled", "off");
                data.Add("defaultFittoEnabled", "off");
                data.Add("printEnabled", "off");
                data.Add("copyTextLength", 0);
            }
            else
            {
                data = new Hashtable();
                data.Add("siteId", Convert.ToInt64(siteID));
                data.Add("userId", userID);
                data.Add("userType", userType);
                data.Add("CreatedDate", 0);
                data.Add("copyEnabled", "off");
                data.Add("bookmarkEnabled", "on");
                data.Add("noteEnabled", "on");
                data.Add("highlightEnabled", "on");
                data.Add("Enabled", "on");
                data.Add("dictionaryEnabled", "off");
                data.Add("citationsEnabled", "off");
                data.Add("defaultPageEnabled", "off");
                data.Add("defaultFittoEnabled", "off");
                data.Add("printEnabled", "off");
                data.Add("copyTextLength", 0);
            }
            DBQueryManager.Instance.setSiteConfiguration(data);
            notifyError("Invalid api request" + siteUrl + "api/v2.0/epub/getOfflineConfiguration" + "config " + uid);
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    Console.WriteLine("*** ::: " + response?.ToString()); 
                    Hashtable ctxData = new Hashtable();
                    ctxData.Add("siteId", Convert.ToInt64(siteID));
                    ctxData.Add("userId", userID);
                    ctxData.Add("userType", userType);
                    // response holds the server reply saved before the worker started. copyEnabled
                    // comes from copyText in lower case, and a null copyText throws into the catch
                    // below, so completion is never reported in that case.
                    ctxData.Add("CreatedDate", Convert.ToDouble(response.TimeStamp));
                    ctxData.Add("copyEnabled", response.Data.copyText.ToLower());
                    ctxData.Add("bookmarkEnabled", "on");
                    ctxData.Add("noteEnabled", "on");
                    ctxData.Add("highlightEnabled", "on");
                    ctxData.Add("Enabled", "on");
                    ctxData.Add("dictionaryEnabled", "off");
                    ctxData.Add("citationsEnabled", "off");
                    ctxData.Add("defaultPageEnabled", "off");
                    ctxData.Add("defaultFittoEnabled", "off");
                    ctxData.Add("printEnabled", "off");
                    ctxData.Add("copyTextLength", Convert.ToInt64(response.Data.copyTextLength));
                    DBQueryManager.Instance.setSiteConfiguration(ctxData);

                    notifyComplete(this, RoutedEventArgs);

                }
                catch (Exception es)
                {
                    Console.WriteLine("Message :-72-: " + es.ToString());
                }
            }
            ));

        }
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
        }
    }
}

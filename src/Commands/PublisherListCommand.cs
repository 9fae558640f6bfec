/*
 * Keeps a local copy of the publisher list XML in step with the server. execute compares the
 * server file's Last-Modified time, turned into a number by DateConversion, with the
 * last_sync_date stored locally; when they differ it downloads the XML, saves it beside the
 * executable and records both dates, otherwise it only raises completion.
 */
using System;
using System.IO;
using System.Net;
using System.Management;
using System.Xml;
using System.Windows;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using System.Data;

namespace WinOfflineReader.Commands
{
    class PublisherListCommand : AbstractCommand
    {
        private long localPublisherListXml_Date;
        private long ServerPublisherListXml_Date;
        private bool getPublisherList;
        private XmlDocument xmlDoc;
        /// <summary>
        /// Resolved from the application base directory, so the saved copy sits beside the program.
        /// </summary>
        private string publisterListXmlPath = AppDomain.CurrentDomain.BaseDirectory + "publisherList.xml";

        public PublisherListCommand()
        {
              
        }
        public override void execute()
        {
            //serverside API call
            WebResponse webresponse = NetworkMonitor.Instance.publisherUrlCheck("http://offline.reader.example/reader/publisherList.xml");
            // This request and the header read sit outside the try block below, so an exception
            // here leaves execute without raising completion.
            ServerPublisherListXml_Date = DateConversion.Instance.convertDate(webresponse.Headers["Last-Modified"].ToString());

            //local DB API call
            DataTable datatable_res = DBQueryManager.Instance.bsGetPublisherList();
            // Only the last row's date survives the loop; with no rows the field stays 0, which
            // differs from any nonzero server date and forces a download.
            for (int i = 0; i < datatable_res.Rows.Count; i++)
            {
                localPublisherListXml_Date = Convert.ToInt64(datatable_res.Rows[i]["last_sync_date"]);
            }
            xmlDoc = new XmlDocument();
            try
            {
                getPublisherList = localPublisherListXml_Date.Equals(ServerPublisherListXml_Date);
                Console.WriteLine(getPublisherList+" UNIX "+localPublisherListXml_Date+" &&& "+ ServerPublisherListXml_Date);
                if (!getPublisherList)
                {
                    // An existing copy is deleted before the new one is loaded and saved.
                    if (System.IO.File.Exists(publisterListXmlPath))
                    {
                        System.IO.File.Delete(publisterListXmlPath);
                    }
                    xmlDoc.Load("http://offline.reader.example/reader/publisherList.xml");
                    xmlDoc.Save(publisterListXmlPath);
                    Console.WriteLine(publisterListXmlPath + " *** " + localPublisherListXml_Date);
                    updatePublisherListDB();
                }
                else
                {
                    notifyComplete(this, RoutedEventArgs);
                }
            }
            catch (Exception ex)
            {
                // On failure the completion event is still raised so the caller does not wait.
                Console.WriteLine("Error Loading XML file" + ex.Message);
                notifyComplete(this, RoutedEventArgs);
            }

        }
        void updatePublisherListDB()
        {
            DBQueryManager.Instance.bsupdatePublisherList(localPublisherListXml_Date, ServerPublisherListXml_Date);
            notifyComplete(this, RoutedEventArgs);
        }
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

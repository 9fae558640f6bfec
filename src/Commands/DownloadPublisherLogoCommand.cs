/*
 * Downloads a publisher logo into the application's images folder and, once the download succeeds,
 * records its file name for the site. The constructor makes sure the folders exist, and execute
 * trims the URL and starts an asynchronous WebClient download. The completion handler then writes
 * to the database.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Net;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Commands
{
    internal class DownloadPublisherLogoCommand : AbstractCommand
    {
        private readonly string publisherlogoURL;        
        private int site_id;
        private SQLiteConnection dbconn;
        private SQLiteCommand command;
        string pubLogo;

        /// <summary>
        /// Creates the application folder and its "images" subfolder if either is missing.
        /// </summary>
        public DownloadPublisherLogoCommand(int siteid, string url)
        {            
            site_id = siteid;
            publisherlogoURL = url;
            //Creating Offline folder path
            string offlineDirpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\";
            if (!Directory.Exists(offlineDirpath))
            {
                Directory.CreateDirectory(offlineDirpath);                
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/";
                Directory.CreateDirectory(path);
            }
            else
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }  
            }
        }

        public override void execute()
        {            
            startDownload(publisherlogoURL.Trim());
        }

        /// <summary>
        /// Starts donwloading the file from the web
        /// </summary>
        private void startDownload(string publisherlogoURL)
        {
            // The saved name is the last segment of the URL; for example, ".../logos/pub.png" is
            // saved as "images/pub.png". pubLogo keeps that name for the completion handler.
            pubLogo = Path.GetFileName(publisherlogoURL);
            var SaveTo = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + pubLogo;
            Console.WriteLine("Save to ::" + SaveTo);
            WebClient wc = new WebClient();
            wc.DownloadFileCompleted += DownloadPublisherLogoImageCompleted;
            wc.DownloadFileAsync(new Uri(publisherlogoURL), SaveTo);
        }

        private void DownloadPublisherLogoImageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Only a finished download records the file name; a failed one leaves the URL.
            if (e.Error == null)
                DBQueryManager.Instance.bsDownloadPublisherLogoImageCompleted(pubLogo, site_id.ToString());
        }
                
    }
}

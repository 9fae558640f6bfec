/*
 * Fetches a book's cover image into the images folder under a site-user-book name and marks the
 * book's image in the database. It falls back to the bundled no-cover image when there is no
 * usable URL or the download fails. execute calls startDownload, which reuses a file already on
 * disk, starts an asynchronous download, or completes at once through the completion handler.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Windows;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;


namespace WinOfflineReader.Commands
{
    internal class DownloadThumbnailsCommand : AbstractCommand
    {
        private string thumbnailURL;
        public int dams_id;
        private string user_id;
        private int site_id;
        public String SaveTo;

        /// <summary>
        /// Ensures the application folder and its "images" subfolder exist.
        /// </summary>
        public DownloadThumbnailsCommand(int id,  int siteid, string url, string userid)
        {
            thumbnailURL = url;
            dams_id = id;
            site_id = siteid;
            user_id = userid;

            //Creating Offline folder path
            string offlineDirpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\";
            if (!Directory.Exists(offlineDirpath))
            {
                Directory.CreateDirectory(offlineDirpath);
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/";
                if (Directory.Exists(path))
                {
                    Directory.Delete(path);
                }
                Directory.CreateDirectory(path);
            }
            else
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/";
                if(!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

            }
        }

        public override void execute()
        {
            startDownload(thumbnailURL);
        }
        
        private void startDownload(string thumbnailURL)
        {
            Console.WriteLine("Cover Image URL ::::::::::" + thumbnailURL);
            // An empty URL goes straight to the completion handler with null arguments, which
            // selects the no-cover image.
            if (string.IsNullOrEmpty(thumbnailURL))
            {
                DownloadThumbImageCompleted(null, null);
            }
            else
            { 
            // For example, site 3, user "u7" and book 42 give "3-u7-42.jpg".
            SaveTo = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + site_id + "-" + user_id + "-" + dams_id + ".jpg";
            Console.WriteLine("Save to ::" + SaveTo);
            var localImgPath = DBQueryManager.Instance.getBookImagePath(dams_id.ToString(),site_id.ToString());
            // When the database has no image path for the book, any file already at SaveTo is
            // deleted so the cover is fetched again. A failed delete is only logged.
            if ((File.Exists(SaveTo) && string.IsNullOrEmpty(localImgPath)) || (localImgPath == null || localImgPath==""))
            {
                try
                {
                    File.Delete(SaveTo);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            // A URL containing "nocover" after its first character uses the fallback image without
            // downloading.
            if (thumbnailURL.IndexOf("nocover") > 0)
            {
                DownloadThumbImageCompleted(null, null);
                return;
            }

            // An existing file, kept only because the database already has a path, is reused, and
            // only the database row is updated.
            if (File.Exists(SaveTo))
            {
                bsThumbnailUpdate(dams_id.ToString(), site_id.ToString(), user_id);
            }
            else
            {
                try
                {
                    WebClient wc = new WebClient();
                    wc.Proxy = null;
                    wc.DownloadFileCompleted += DownloadThumbImageCompleted;
                    // Errors raised while starting the download, such as an invalid URL, are
                    // logged here. Errors during the download itself reach the completion handler.
                    wc.DownloadFileAsync(new Uri(thumbnailURL), SaveTo);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-17-: " + e.ToString());
                }
                
            }
            GC.Collect();
            }
        }

        /// <summary>
        /// Updates the book row matched on dams_id and site_id inside a transaction. Completion is
        /// signalled whether the update succeeds or throws.
        /// </summary>
        public void bsThumbnailUpdate(string dams_id, string site_id, string user_id)
        {
            try
            {
                DBManager DLM = new DBManager();
                DBQueryManager DLM1 = new DBQueryManager();
                // Do your stuff that affects the DB, then:
                using (SQLiteConnection cnn = new SQLiteConnection(DBManager.Instance.ConnectionString))
                {
                    cnn.Open();
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Connection = cnn; 
                        var tran = cnn.BeginTransaction();
                        command.CommandText = "UPDATE ioffline_book SET bookimage = '@' WHERE dams_id=@dams_id AND site_id=@site_id";
                        command.Parameters.AddWithValue("@dams_id", dams_id);
                        command.Parameters.AddWithValue("@site_id", site_id);
                        command.ExecuteNonQuery();
                        tran.Commit();
                    }
                    notifyComplete(this, RoutedEventArgs); 
                }          
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-6-: " + ex.ToString());
                notifyComplete(this, RoutedEventArgs);
            }
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }

        private void DownloadThumbImageCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Null arguments mean a direct call from startDownload. In that case, and for a failed
            // or cancelled download, SaveTo is pointed at the bundled large_nocover.jpg and
            // completion is signalled without touching the database.
            if (sender == null || e == null || e.Error != null || e.Cancelled)
            {
                SaveTo = System.AppDomain.CurrentDomain.BaseDirectory + "/Images/large_nocover.jpg";
                
                notifyComplete(this, RoutedEventArgs);
                return;
            }
            // The update is retried at once, with no delay or limit, as long as the error text is
            // exactly the doubled "database is locked" message. Any other error ends the loop
            // without a completion signal.
            while (true)
            {
                try
                {
                    DBManager DLM = new DBManager();
                    DBQueryManager DLM1 = new DBQueryManager();
                    // Do your stuff that affects the DB, then:
                    using (SQLiteConnection cnn = new SQLiteConnection(DBManager.Instance.ConnectionString))
                    {
                        cnn.Open();
                        using (SQLiteCommand command = new SQLiteCommand())
                        {
                            command.Connection = cnn;
                            var tran = cnn.BeginTransaction();
                            command.CommandText = "UPDATE ioffline_book SET bookimage = '@' WHERE dams_id=@dams_id AND site_id=@site_id";
                            command.Parameters.AddWithValue("@dams_id", dams_id.ToString());
                            command.Parameters.AddWithValue("@site_id", site_id.ToString());
                            command.ExecuteNonQuery();
                            tran.Commit();
                        }
                        notifyComplete(this, RoutedEventArgs);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message == "database is locked\r\ndatabase is locked")
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }

            }
        }
    }
}

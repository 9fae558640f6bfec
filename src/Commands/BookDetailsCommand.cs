/*
 * Finds books whose bookimage is an empty string, together with their site-user-book rows, and
 * passes them to a thumbnail download manager. The query joins the book, site-user-book and user
 * tables, so a book shows up only when a matching user row exists for its site and user. Each time
 * the manager reports a finished thumbnail, completed overwrites dams_id and thumbFile and then
 * raises the command's completion. Listeners should therefore read those fields during the
 * notification. Any failure while querying or handing off is appended to the log file and
 * otherwise swallowed.
 */
using System;
using System.IO;
using System.Data.SQLite;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;
using System.Data;
using System.Windows;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Holds a book id, a book format and an institution id as plain strings.
    /// </summary>
    public class Bookdata
    {
        public string bookId
        {
            get;
            set;
        }
        public string bookFormat
        {
            get;
            set;
        }
        public string InstituionId
        {
            get;
            set;
        }
    }

    class ThumbnailDetailsCommand : AbstractCommand
    {
        public String dams_id;
        public String thumbFile;

        public override void execute()
        {
            bsThumbnailDetails();
        }

        private void bsThumbnailDetails()
        {
            string sqlstr = "SELECT b.dams_id" +
                ", b.site_id" +
                ", sub.bookthumbnailimage" +
                ", sub.user_id" +
                ", sub.download_site_status FROM ioffline_book as b" +
                ", ioffline_site_user_book as sub" +
                ", ioffline_user as u" +
                " WHERE b.dams_id = sub.dams_id" +
                " AND u.site_id = sub.site_id" +
                " AND u.user_id = sub.user_id" +
                " AND b.bookimage=''";
            DBManager dbmanager = new DBManager();

            using (var connection = new SQLiteConnection(DBManager.Instance.ConnectionString))
            {
                connection.Open();

                using (var command = new SQLiteCommand())
                {
                    using (var result = new DataTable())
                    {
                        try
                        {
                            command.Connection = connection;
                            command.CommandText = sqlstr;

                            using (var adapter = new SQLiteDataAdapter(command))
                            {
                                adapter.Fill(result);
                            }

                            // When no row matches, no manager is created and this command raises
                            // no completion at all.
                            if (result.Rows.Count > 0)
                            {
                                ThumbnailDownloadManager dldMgr = new ThumbnailDownloadManager();
                                // Subscribing before addMultiple means any thumbnail reported
                                // while addMultiple runs still reaches completed.
                                dldMgr.thumbCompletedEvent += completed;
                                dldMgr.addMultiple(result);
                            }

                        }
                        catch (Exception ex)
                        {

                            // The inner try keeps a failure to write the log file from escaping
                            // this catch block.
                            try
                            {
                                string[] logLines = { "Database Return table error! " + command.CommandText + " exception " + ex?.ToString() };
                                File.AppendAllLines(OfflineModel.Instance.LogFile, logLines);
                            }
                            catch (Exception) { }

                        }

                    }
                }
            }

        }

        /// <summary>
        /// Each call replaces the previous dams_id and thumbFile, so only the most recent thumbnail
        /// is held.
        /// </summary>
        private void completed(string dams_id, string thumbFile)
        {
            this.dams_id = dams_id;
            this.thumbFile = thumbFile;

            notifyComplete(this, RoutedEventArgs);
        }

        /// <summary>
        /// Passed unchanged to notifyComplete; it stays null unless the caller sets it before
        /// execute.
        /// </summary>
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

/*
 * Persists and reads the SQLite rows behind an offline reader: book download state, device
 * registration, ePub media playlists, a one-row system-time tracker, per-site feature and copy
 * settings, cover types, book images and insight events. Most writers build an SQLiteCommand with
 * named parameters, hand it to DBManager.Instance.ExecuteQueryCommand and then dispose it. Readers
 * either pass raw SQL to DBManager.Instance.returnDataTable or go through the private
 * queryDataTable, which opens its own connection and disposes both command and connection. The
 * media methods take the current book's dams_id and user_id from ReaderViewModel.Instance.Book, so
 * a book must be loaded in the reader first. alterTable adds columns that updateInstituionUser,
 * updateCoverType and InsightInsertOrReplace rely on, so it has to run before they touch an older
 * database.
 */
using System;
using System.Collections;
using System.Linq;


using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

using WinOfflineReader.Enum;
using WinOfflineReader.Properties;
using System.Data;


namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region

        /// <summary>
        /// Sets the download status and percent for one site/user/book row, and in the same
        /// statement resets last read date, page, chapter and read count to '0', so a re-downloaded
        /// book starts with no reading progress.
        /// </summary>
        public void updateBookDownloadStatus(string dams_id, string site_id, string user_id, string status, string percent, long download_date)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_site_user_book SET download_date=" + download_date + ",download_status = @p1,download_percent= @p2,lastread_date='0', lastread_page='0' , lastread_chapter='0' , read_count='0' WHERE dams_id=@p3 AND site_id = @p4 AND user_id = @p5;";
            command.Parameters.Add(new SQLiteParameter("@p1", status));
            command.Parameters.Add(new SQLiteParameter("@p2", percent));
            command.Parameters.Add(new SQLiteParameter("@p3", dams_id));
            command.Parameters.Add(new SQLiteParameter("@p4", site_id));
            command.Parameters.Add(new SQLiteParameter("@p5", user_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        #endregion

        #region

        /// <summary>
        /// Returns every row of ioffline_device_details, the table that setRevokeStatus inserts
        /// into on registration and later updates by uuid.
        /// </summary>
        internal DataTable getUUIDValue()
        {
            string sql = "SELECT * FROM ioffline_device_details;";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Chooses between insert and update by comparing UUIDModel.Instance.appState with its
        /// reg_action, ver_action and upg_action values. Hashtable entries go through
        /// Convert.ToString, so a missing key binds an empty string instead of throwing.
        /// </summary>
        internal void setRevokeStatus(Hashtable data)
        {
            SQLiteCommand command = new SQLiteCommand();

            if (UUIDModel.Instance.appState == UUIDModel.Instance.reg_action)
            {
                // Registration stores a new row holding the app id, created date, revoke status,
                // uuid, signature and endpoint taken from the response data.
                command.CommandText = "INSERT INTO ioffline_device_details" +
                    "(app_id,created_date,revokestatus,uuid,signature,es_endpoint)" +
                    "VALUES(@p1,@p2,@p3,@p4,@p5,@p6);";
                command.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(data["AppId"])));
                command.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(data["CreatedDate"])));
                command.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(data["RevokeStatus"])));
                command.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(data["Uuid"])));
                command.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(data["Signature"])));
                command.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(data["EsEndpoint"])));

            }
            else if (UUIDModel.Instance.appState == UUIDModel.Instance.ver_action || UUIDModel.Instance.appState == UUIDModel.Instance.upg_action)
            {
                // Verify and upgrade refresh only the app id, last verified date and revoke
                // status. The row is matched by the uuid already held in UUIDModel, not by any
                // uuid in data.
                command.CommandText = "UPDATE ioffline_device_details SET app_id=@p1" +
                    ",  last_verified_date=@p2" +
                    ", revokestatus=@p3 WHERE uuid =@p4;";
                command.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(data["AppId"])));
                command.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(data["LastVerifiedDate"])));
                command.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(data["RevokeStatus"])));
                command.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(UUIDModel.Instance.uuid)));
                Console.WriteLine(command.CommandText);
            }

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        #endregion
        #region Entitlement P0 bug Error Handle
        internal DataTable EntitlementP0ErrorHandler()
        {
            string sql = "";
            return DBManager.Instance.returnDataTable(sql);
        }

        #endregion
        #region

        /// <summary>
        /// Lists the saved media rows for the book open in the reader, filtered by both its dams_id
        /// and its user_id.
        /// </summary>
        public DataTable epubGetMedia()
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "select * from ePubMedia where dams_id=@p1 and user_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.dams_id));
            command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.user_id));
            return queryDataTable(command);
        }
        /// <summary>
        /// Filters by the open book's dams_id and the given media id, but not by user, so rows
        /// stored for any user of that book match.
        /// </summary>
        public DataTable epubGetMediaDetails(string mediaid)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "select * from ePubMediaDetails where dams_id=@p1 and mediaid=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.dams_id));
            command.Parameters.Add(new SQLiteParameter("@p2", mediaid));
            return queryDataTable(command);
        }
        /// <summary>
        /// Deletes the media rows of the given book for all users; unlike the other media methods,
        /// it takes dams_id from its argument rather than from the reader.
        /// </summary>
        public void mediaDeleteAll(string dams_id)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "delete from ePubMedia where dams_id=@p1";
            command.Parameters.Add(new SQLiteParameter("@p1", dams_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Rebuilds ePubMediaViewModel.Instance.PlayList from the database, adding one
        /// ePubMediaModel per row with its media id and an integer download status. Convert.ToInt32
        /// throws if mediaDownloadStatus holds text that is not a number.
        /// </summary>
        public void epubGetPlaylist()
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "select mediaid,mediaDownloadStatus from ePubMedia where dams_id=@p1";
            command.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.dams_id));
            // The list is cleared before the query runs. If the query fails, queryDataTable logs
            // the error and returns an empty table, so the playlist ends up empty rather than
            // keeping stale entries.
            ePubMediaViewModel.Instance.PlayList.Clear();
            DataTable dt = queryDataTable(command);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ePubMediaViewModel.Instance.PlayList.Add(new ePubMediaModel()
                {
                    id = dt.Rows[i]["mediaid"].ToString(),
                    downloadStatus = Convert.ToInt32(dt.Rows[i]["mediaDownloadStatus"])
                });
            }
            dt.Dispose();
        }
        /// <summary>
        /// Sets the status of one media item of the open book; for Status 2 the column receives the
        /// quoted literal '2'.
        /// </summary>
        public void updateMediaStatus(int Status, string id)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ePubMedia set mediaDownloadStatus='" + Status + "' where mediaid=@p1 and dams_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", id));
            command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Runs the same update as updateMediaStatus, under a separate name.
        /// </summary>
        public void updateMediaStatusPauseOnClose(int Status1, string id)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ePubMedia set mediaDownloadStatus='" + Status1 + "' where mediaid=@p1 and dams_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", id));
            command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        /// <summary>
        /// Matches on status alone, so it rewrites rows of every book and user. For example,
        /// Status2 1 and Status3 0 turn every row holding '1' into '0'.
        /// </summary>
        public void updateMediaStatusNormalOnClose(int Status2, int Status3)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ePubMedia set mediaDownloadStatus='" + Status3 + "' where mediaDownloadStatus='" + Status2 + "' ";
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        public void updateMediaStatusFromQuery(int Status, string query)
        {
            SQLiteCommand command = new SQLiteCommand();
            if (string.IsNullOrEmpty(query))
            {

            }
            else
            {
                command.CommandText = "update ePubMedia set mediaDownloadStatus='" + Status + "' where " + query + " and dams_id=@damsId";
                command.Parameters.Add(new SQLiteParameter("@damsId", ReaderViewModel.Instance.Book.dams_id));
                DBManager.Instance.ExecuteQueryCommand(command);
                command.Dispose();
            }
        }

        /// <summary>
        /// Inserts one media row keyed by the open book, its user and item.id, without checking for
        /// an existing row; epubMediaUpdateStatus performs that check before calling here.
        /// </summary>
        public void epubAddMedia(ePubMediaModel item)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "INSERT INTO ePubMedia(dams_id,user_id,mediaid,mediaDownloadStatus) VALUES(@p1,@p2,@p3,@p4)";
            command.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.dams_id));
            command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.user_id));
            command.Parameters.Add(new SQLiteParameter("@p3", item.id));
            command.Parameters.Add(new SQLiteParameter("@p4", item.downloadStatus));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        /// <summary>
        /// Works as an upsert. It looks up the row for this media id and the open book, inserts one
        /// through epubAddMedia when none is found, and then runs the update in every case. After a
        /// fresh insert the update writes the same status again, so a single row ends up holding
        /// item.downloadStatus. Exceptions from the lookup or the insert are swallowed, and the
        /// update still runs.
        /// </summary>
        public void epubMediaUpdateStatus(ePubMediaModel item)
        {
            SQLiteCommand command = new SQLiteCommand();
            try
            {
                SQLiteCommand selectCommand = new SQLiteCommand();
                selectCommand.CommandText = "Select * from ePubMedia where mediaid=@p1 and  dams_id=@p2";
                selectCommand.Parameters.Add(new SQLiteParameter("@p1", item.id));
                selectCommand.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
                DataTable dt = queryDataTable(selectCommand);
                // A failed lookup comes back from queryDataTable as an empty table, which this
                // check treats the same as a missing row, leading to an insert.
                if (dt.Rows.Count == 0)
                {
                    epubAddMedia(item);
                }

            }
            catch
            {

            }
            command.CommandText = " update ePubMedia set mediaDownloadStatus=" + item.downloadStatus + "  where mediaid=@p1 and  dams_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", item.id));
            command.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        #endregion

        #region iOffline System time operation
        /// <summary>
        /// Writes the tracker's only row with id 1 and the value
        /// DateConversion.Instance.convertDate returns for null. systemTimeGet and systemTimeUpdate
        /// both address the same id 1.
        /// </summary>
        public void systemTimeInsert()
        {
            long date = DateConversion.Instance.convertDate(null);
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "INSERT INTO ioffline_systemtime_tracker(" +
                   "systemtime_id, " +
                   "recent_date) VALUES(@p1,@p2)";
            command.Parameters.Add(new SQLiteParameter("@p1", 1));
            command.Parameters.Add(new SQLiteParameter("@p2", date));

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Returns 0 when the tracker has no row yet. Otherwise it parses recent_date from the
        /// first row as Int64, which throws FormatException on text that is not a number.
        /// </summary>
        public Int64 systemTimeGet()
        {
            string query = "SELECT *  FROM ioffline_systemtime_tracker where systemtime_id='1';";
            DataTable dtSysTime = new DataTable();
            dtSysTime = DBManager.Instance.returnDataTable(query);

            if (dtSysTime.Rows.Count == 0) return 0;
            return Convert.ToInt64(dtSysTime.Rows[0]["recent_date"].ToString());
        }
        /// <summary>
        /// Overwrites recent_date of row 1. If systemTimeInsert has never run, no row matches and
        /// nothing changes.
        /// </summary>
        public void systemTimeUpdate(Int64 recentDate)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_systemtime_tracker SET recent_date='" + recentDate + "' WHERE systemtime_id='1'";
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        #endregion

        #region Alter Table
        /// <summary>
        /// Brings an older database up to the current schema. For each table it probes the new
        /// columns with a SELECT, and a returned table with no columns is taken to mean they are
        /// absent, which triggers ALTER TABLE. Everything sits in one try block, so the first
        /// failure skips all later checks, and the catch only logs.
        /// </summary>
        internal void alterTable()
        {
            try
            {
                DataTable dt;
                SQLiteCommand command = new SQLiteCommand();

                command.CommandText = "SELECT coverType from  ioffline_sites_master ;";
                dt = DBManager.Instance.returnDataTable(command.CommandText.ToString());
                // The added coverType defaults to 'M', which is the value getCoverType later
                // selects on.
                if (!(dt.Columns.Count > 0))
                {
                    command.CommandText = "ALTER TABLE ioffline_sites_master ADD coverType TEXT DEFAULT 'M'";
                    DBManager.Instance.ExecuteQueryCommand(command);
                }

                command.CommandText = "SELECT preentitlementfileURL from  ioffline_book ;";
                DataTable dtQuery = DBManager.Instance.returnDataTable(command.CommandText.ToString());
                if (!(dtQuery.Columns.Count > 0))
                {
                    command.CommandText = "ALTER TABLE ioffline_book ADD preentitlementfileURL TEXT";
                    DBManager.Instance.ExecuteQueryCommand(command);
                }

                // Only three of the seven user columns are probed. When the probe finds them, all
                // seven are assumed present; otherwise all seven are added one by one in array
                // order.
                command.CommandText = "SELECT apikey,institutionName,entitlementEndPoint from  ioffline_user ;";
                DataTable dt1 = DBManager.Instance.returnDataTable(command.CommandText.ToString());
                if (!(dt1.Columns.Count > 0))
                {
                    foreach (string column in new[] { "apikey", "institutionName", "entitlementEndPoint", "portalSecEndPoint", "deleteContent", "deleteUserPersonalization", "siteCode" })
                    {
                        command.CommandText = "ALTER TABLE ioffline_user ADD " + column + " TEXT";
                        DBManager.Instance.ExecuteQueryCommand(command);
                    }
                }

                // Adds the two insight id columns that InsightInsertOrReplace writes and that
                // zallenor_Insight rows copy.
                command.CommandText = "SELECT insightsSite_id, insightTenant_id from  ioffline_site_user_book ;";
                DataTable dt2 = DBManager.Instance.returnDataTable(command.CommandText.ToString());
                if (!(dt2.Columns.Count > 0))
                {
                    foreach (string column in new[] { "insightsSite_id", "insightTenant_id" })
                    {
                        command.CommandText = "ALTER TABLE ioffline_site_user_book ADD " + column + " TEXT";
                        DBManager.Instance.ExecuteQueryCommand(command);
                    }
                }

                command.Dispose();
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.ToString() ?? "");
            }

        }
        #endregion

        #region Cover Type Handling
        /// <summary>
        /// Returns the site rows whose coverType is still 'M', the default that alterTable gives
        /// the column. A row drops out of this list once updateCoverType sets another value for it.
        /// </summary>
        public DataTable getCoverType()
        {

            string sql = "select  site_id, user_id, site_url, coverType from ioffline_sites_master where coverType = 'M'";
            return DBManager.Instance.returnDataTable(sql);


        }
        /// <summary>
        /// Binds siteId as its decimal string, for example 42 becomes "42", and matches on both
        /// site and user.
        /// </summary>
        public void updateCoverType(Int64 siteId, string userId, string type)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_sites_master SET coverType = @p1 WHERE  site_id=@p2 AND user_id= @p3";
            command.Parameters.Add(new SQLiteParameter("@p1", type));
            command.Parameters.Add(new SQLiteParameter("@p2", siteId.ToString()));
            command.Parameters.Add(new SQLiteParameter("@p3", userId));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        #endregion
        #region BookImage handle
        /// <summary>
        /// Runs two separate statements without a transaction. First it clears
        /// ioffline_book.bookimage for the book on that site, which affects all users. Then it
        /// stores LImageURL as bookthumbnailimage on this user's row. If the second statement
        /// fails, the first has already been applied.
        /// </summary>
        internal void updateBookImage(string BID, Int64 siteId, string userId, string LImageURL)
        {
            SQLiteCommand command1 = new SQLiteCommand();
            command1.CommandText = "UPDATE ioffline_book SET bookimage = '' WHERE dams_id=@p1 AND site_id=@p2";
            command1.Parameters.Add(new SQLiteParameter("@p1", BID));
            command1.Parameters.Add(new SQLiteParameter("@p2", siteId.ToString()));
            DBManager.Instance.ExecuteQueryCommand(command1);
            command1.Dispose();
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_site_user_book SET bookthumbnailimage = @p1 WHERE dams_id=@p2 AND site_id=@p3 AND user_id= @p4;";
            command.Parameters.Add(new SQLiteParameter("@p1", LImageURL));
            command.Parameters.Add(new SQLiteParameter("@p2", BID));
            command.Parameters.Add(new SQLiteParameter("@p3", siteId.ToString()));
            command.Parameters.Add(new SQLiteParameter("@p4", userId));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Returns the stored bookimage, or "" when no row matches. After updateBookImage has run,
        /// the stored value is also '', so callers get the same empty string in both cases.
        /// </summary>
        internal string getBookImagePath(string BID, string siteId)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "select  bookimage from ioffline_book where dams_id=@p1 AND site_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", BID));
            command.Parameters.Add(new SQLiteParameter("@p2", siteId));
            DataTable dt = queryDataTable(command);
            if (dt.Rows.Count > 0) return dt.Rows[0]["bookimage"].ToString();
            else return "";

        }
        /// <summary>
        /// Looks the title up under the site in OfflineModel.Instance.pub_SiteId and returns ""
        /// when no book matches.
        /// </summary>
        public string getBookTitle(string productId)
        {

            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "select  title from ioffline_book where dams_id=@p1 AND site_id=@p2";
            command.Parameters.Add(new SQLiteParameter("@p1", productId));
            command.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(OfflineModel.Instance.pub_SiteId)));
            DataTable dt = queryDataTable(command);
            if (dt.Rows.Count > 0) return dt.Rows[0]["title"].ToString();
            else return "";
        }
        #endregion
        #region New Configuration table for setting bookmarko
        /// <summary>
        /// Upserts the feature flags for one site and user. Every value is read with
        /// data[...].ToString(), so a missing key throws NullReferenceException, and siteId,
        /// CreatedDate and copyTextLength must also parse as numbers.
        /// </summary>
        internal void setSiteConfiguration(Hashtable data)
        {
            DBManager db = new DBManager();
            SQLiteConnection conn = db.Openconn();
            DBQueryManager dbObj = new DBQueryManager();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string bookmarkStatus, noteStatus, highlightStatus, copyStatus, dictionaryStatus, userType, defaultPageStatus, defaultFittoStatus, printStatus;
            string tempBookmark = "";
            string userId;
            Int64 siteId;
            Int64 copyLength = 0;
            siteId = Convert.ToInt64(data["siteId"].ToString());
            userId = data["userId"].ToString();
            userType = data["userType"].ToString();
            double createDate = Convert.ToDouble(data["CreatedDate"].ToString());
            bookmarkStatus = data["bookmarkEnabled"].ToString();
            noteStatus = data["noteEnabled"].ToString();
            highlightStatus = data["highlightEnabled"].ToString();
            copyStatus = data["copyEnabled"].ToString();
            copyLength = Convert.ToInt64(data["copyTextLength"].ToString());
            dictionaryStatus = data["dictionaryEnabled"].ToString();
            // The citationsEnabled entry is held in tempBookmark and ends up in citations_enabled.
            tempBookmark = data["citationsEnabled"].ToString();
            defaultPageStatus = data["defaultPageEnabled"].ToString();
            defaultFittoStatus = data["defaultFittoEnabled"].ToString();
            printStatus = data["printEnabled"].ToString();

            // All fourteen parameters are bound before the SQL text is chosen. The insert and both
            // updates share them by name, and the update that leaves usertype unchanged simply
            // never references @p3.
            cmd.Parameters.Add(new SQLiteParameter("@p1", siteId));
            cmd.Parameters.Add(new SQLiteParameter("@p2", userId));
            cmd.Parameters.Add(new SQLiteParameter("@p3", userType));
            cmd.Parameters.Add(new SQLiteParameter("@p4", createDate));
            cmd.Parameters.Add(new SQLiteParameter("@p5", bookmarkStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p6", noteStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p7", highlightStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p8", copyStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p9", copyLength));
            cmd.Parameters.Add(new SQLiteParameter("@p10", dictionaryStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p11", tempBookmark));
            cmd.Parameters.Add(new SQLiteParameter("@p12", defaultPageStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p13", defaultFittoStatus));
            cmd.Parameters.Add(new SQLiteParameter("@p14", printStatus));

            // The existing row, if any, decides the statement: with no row an insert stores
            // created_date, and with a row an update writes the same CreatedDate value into
            // modified_date instead.
            DataTable dtQuery = getSiteConfiguration(siteId, userId);
            if (dtQuery.Rows.Count == 0)
            {
                cmd.CommandText = "INSERT INTO ioffline_sites_Configuration" +
                "(site_id,user_id,usertype,created_date,bookmarks_enabled,note_enabled,highlight_enabled,copyText_enabled,copyTextLength,dictionary_enabled,citations_enabled,defaultPage_enabled,defaultFitto_enabled,print_enabled)" +
                "VALUES(@p1,@p2,@p3,@p4,@p5,"
                + "@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14);";

            }
            else
            {

                // When the stored usertype equals the incoming one, the update leaves usertype
                // out. Otherwise the else branch also rewrites it.
                if (dtQuery.Rows[0]["usertype"].ToString() == data["userType"].ToString())
                {
                    cmd.CommandText = "UPDATE ioffline_sites_Configuration SET modified_date = @p4"
                  + ",bookmarks_enabled = @p5,note_enabled = @p6,highlight_enabled = @p7,"
                  + "copyText_enabled = @p8,copyTextLength = @p9,dictionary_enabled = @p10,citations_enabled =@p11,defaultPage_enabled ="
                   + "@p12,defaultFitto_enabled =@p13,print_enabled =@p14 WHERE site_id = @p1 AND user_id = @p2;";
                }
                else
                {
                    cmd.CommandText = "UPDATE ioffline_sites_Configuration SET usertype =@p3,modified_date = @p4"
                     + ",bookmarks_enabled = @p5,note_enabled = @p6,highlight_enabled = @p7,"
                     + "copyText_enabled = @p8,copyTextLength = @p9,dictionary_enabled = @p10,citations_enabled =@p11,defaultPage_enabled ="
                      + "@p12,defaultFitto_enabled =@p13,print_enabled =@p14 WHERE site_id = @p1 AND user_id = @p2;";
                }
            }

            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
        }
        internal DataTable getSiteConfiguration(Int64 siteId, string userId)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "SELECT * FROM ioffline_sites_Configuration where site_id = @p1 AND user_id = @p2;";
            command.Parameters.Add(new SQLiteParameter("@p1", siteId));
            command.Parameters.Add(new SQLiteParameter("@p2", userId));
            return queryDataTable(command);
        }
        #endregion
        /// <summary>
        /// Writes the institution fields onto the user row identified by site and user; these
        /// columns exist only after alterTable has run. The keys must match the caller's spelling
        /// exactly, including InstituionName and siteID. A missing key binds an empty string.
        /// </summary>
        internal void updateInstituionUser(Hashtable userData)
        {

            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_user SET apikey = @p1, siteCode = @p2, institutionName = @p3, entitlementEndPoint = @p4, portalSecEndPoint = @p5, deleteContent = @p6, deleteUserPersonalization = @p7 WHERE site_id=@p8 AND user_id= @p9;";
            command.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(userData["Apikey"])));
            command.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(userData["SiteCode"])));
            command.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(userData["InstituionName"])));
            command.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(userData["EntitlementEndPoint"])));
            command.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(userData["PortalSecEndPoint"])));
            command.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(userData["DeleteContent"])));
            command.Parameters.Add(new SQLiteParameter("@p7", Convert.ToString(userData["DeleteUserPersonalization"])));
            command.Parameters.Add(new SQLiteParameter("@p8", Convert.ToString(userData["siteID"])));
            command.Parameters.Add(new SQLiteParameter("@p9", Convert.ToString(userData["UserId"])));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Updates download status, expiry, decryption key, book path and brightness for the user's
        /// book. The WHERE clause has no site_id, so the matching row is updated on every site. The
        /// update runs on its own connection inside a transaction. Any exception is caught, the
        /// command and connection are released, and the method returns normally.
        /// </summary>
        internal void bsUpdateUserBooks(Hashtable data)
        {
            DBManager db = new DBManager();
            SQLiteConnection conn = db.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction myTransaction = conn.BeginTransaction())
                {
                    cmd.CommandText = "UPDATE ioffline_site_user_book set download_status=@p1,subscription_end_date=@p2,decryption_key=@p3,BrightnessLevel=@p4,CPFilePath=@p5 WHERE user_id=@p6 AND dams_id=@p7";
                    cmd.Parameters.Add(new SQLiteParameter("@p1", data["download_status"]));
                    // Convert.ToInt64 turns a missing tempExpiryDate entry into 0, so the row
                    // would get a subscription end date of 0.
                    cmd.Parameters.Add(new SQLiteParameter("@p2", Convert.ToInt64(data["tempExpiryDate"])));
                    cmd.Parameters.Add(new SQLiteParameter("@p3", data["decryption_key"]));
                    // Brightness is always reset to BrightnessLevel.DefaultBrigthtness.Value,
                    // whatever data contains.
                    cmd.Parameters.Add(new SQLiteParameter("@p4", BrightnessLevel.DefaultBrigthtness.Value));
                    cmd.Parameters.Add(new SQLiteParameter("@p5", data["book_path"]));
                    cmd.Parameters.Add(new SQLiteParameter("@p6", data["userID"]));
                    cmd.Parameters.Add(new SQLiteParameter("@p7", data["BID"]));
                    cmd.ExecuteNonQuery();
                    myTransaction.Commit();
                }
                cmd.Dispose();

                conn.Close();
                conn.Dispose();


            }
            catch (Exception)
            {
                cmd.Dispose();

                conn.Close();
                conn.Dispose();


            }



        }
        /// <summary>
        /// Matches on site, institution_id and dams_id only, so it finds the book for any user of
        /// that institution. An empty table means no such book is stored.
        /// </summary>
        internal DataTable bscheckInstBook(string dams_id, string siteID, string userID, int acountType, string bookFormet, int institutionId)
        {
            string sql;

            sql = sql = "SELECT site_id, user_id, dams_id FROM ioffline_site_user_book WHERE site_id=@p1 AND institution_id=@p2 AND dams_id=@p3;";
            Console.WriteLine("sql " + sql);
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = sql;
            command.Parameters.Add(new SQLiteParameter("@p1", siteID));
            command.Parameters.Add(new SQLiteParameter("@p2", institutionId));
            command.Parameters.Add(new SQLiteParameter("@p3", dams_id));
            return queryDataTable(command);

        }
        #region Copy feauture DB 

        /// <summary>
        /// For the zalleNor reader, the site id and copy settings come from pub_SiteId and
        /// EntitlementModel. Otherwise they come from the current site in OfflineModel. Parameter
        /// order does not matter because the values are bound by name.
        /// </summary>
        public void CopystatusInsertOrReplace()
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "INSERT INTO ioffline_Copystatus(" +
                   "book_id," +
                   "site_id," +
                   "user_id," +
                   "copyEnabled,copyLimit)VALUES(@p1,@p2,@p3,@p4,@p5)";
            // Book and user always come from PrintModel.Instance; only the site and copy values
            // depend on the reader branch below.
            command.Parameters.Add(new SQLiteParameter("@p1", PrintModel.Instance.bookid));
            command.Parameters.Add(new SQLiteParameter("@p3", PrintModel.Instance.userId));
            if (OfflineModel.Instance.pub_Name == Resources.zalleNor_Reader)
            {
                command.Parameters.Add(new SQLiteParameter("@p2", OfflineModel.Instance.pub_SiteId));
                command.Parameters.Add(new SQLiteParameter("@p4", EntitlementModel.Instance.copyStatus));
                command.Parameters.Add(new SQLiteParameter("@p5", EntitlementModel.Instance.copyLength));
            }
            else
            {
                command.Parameters.Add(new SQLiteParameter("@p2", OfflineModel.Instance.currentSiteID));
                command.Parameters.Add(new SQLiteParameter("@p4", OfflineModel.Instance.copyFeautureEnabled));
                command.Parameters.Add(new SQLiteParameter("@p5", OfflineModel.Instance.copyLimit));
            }

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Reads the copy row for one site, book and user. SQLite table names are case-insensitive,
        /// so ioffline_CopyStatus refers to the same table that CopystatusInsertOrReplace fills.
        /// </summary>
        internal DataTable getCopyConfiguration(Int64 site_ID, string user_id, Int64 dams_id)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "SELECT * FROM ioffline_CopyStatus where site_id = @p1 AND book_id = @p2 AND user_id = @p3;";
            command.Parameters.Add(new SQLiteParameter("@p1", site_ID));
            command.Parameters.Add(new SQLiteParameter("@p2", dams_id));
            command.Parameters.Add(new SQLiteParameter("@p3", user_id));
            return queryDataTable(command);
        }
        /// <summary>
        /// Records the current copy count on one copy row. Site and book ids are Int64 values
        /// placed directly in the SQL, while the user id is bound; for currentcopycount 3 the
        /// column receives '3'.
        /// </summary>
        internal void UpdateeLibroCopyCount(Int64 site_ID, string user_id, Int64 dams_id, Int64 currentcopycount)
        {

            SQLiteCommand command = new SQLiteCommand();
            command.CommandText ="UPDATE ioffline_CopyStatus SET currentCopy='"+ currentcopycount + "'  where site_id = " + site_ID + " AND book_id = " + dams_id + " AND user_id = @p1;";
            command.Parameters.Add(new SQLiteParameter("@p1", user_id));

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        #endregion

        #region Insight Call action offline storage DB handling

        /// <summary>
        /// Performs an update only: it copies the insight site and tenant ids from EntitlementModel
        /// onto every ioffline_site_user_book row for PrintModel.Instance.bookid, across all sites
        /// and users. If no such row exists, nothing is stored.
        /// </summary>
        public void InsightInsertOrReplace()
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_site_user_book SET insightsSite_id=@p1, insightTenant_id=@p2   WHERE " +
                "dams_id=@p3";
            command.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(EntitlementModel.Instance.insightsSiteId)));
            command.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(EntitlementModel.Instance.insightsTenantId)));
            command.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(PrintModel.Instance.bookid)));

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Appends one event row per call with no duplicate check, so recording the same event
        /// twice stores two rows. Each row carries its own server_synced flag.
        /// </summary>
        internal void setOfflineInsightValue(ZallenorInsightModel data)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "INSERT INTO zallenor_Insight" +
                "(dams_id,site_id,user_id,event_name,event_timestamp,server_synced,insightsSite_id,insightTenant_id,fileFormat,ISBN,filesize)" +
                "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11)";
            command.Parameters.Add(new SQLiteParameter("@p1", data.damsId));
            command.Parameters.Add(new SQLiteParameter("@p2", data.siteId));
            command.Parameters.Add(new SQLiteParameter("@p3", data.userId));
            command.Parameters.Add(new SQLiteParameter("@p4", data.event_type));
            command.Parameters.Add(new SQLiteParameter("@p5", data.eventTime));
            command.Parameters.Add(new SQLiteParameter("@p6", data.severSynced));
            command.Parameters.Add(new SQLiteParameter("@p7", data.insight_SiteId));
            command.Parameters.Add(new SQLiteParameter("@p8", data.tenantId));
            command.Parameters.Add(new SQLiteParameter("@p9", data.fileFormat));
            command.Parameters.Add(new SQLiteParameter("@p10", data.isbn));
            command.Parameters.Add(new SQLiteParameter("@p11", data.fileSize));

            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        #endregion

        /// <summary>
        /// Opens a fresh connection through a new DBManager, attaches it to the command and fills a
        /// DataTable through SQLiteDataAdapter. On error it logs and returns an empty or partly
        /// filled table, so callers cannot tell a failure from no rows.
        /// </summary>
        private DataTable queryDataTable(SQLiteCommand command)
        {
            DataTable dt = new DataTable();
            DBManager db = new DBManager();
            SQLiteConnection conn = db.Openconn();
            try
            {
                command.Connection = conn;
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                {
                    adapter.Fill(dt);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // The command is disposed here, so a command passed to this helper must not be
                // reused, and callers such as getSiteConfiguration do not dispose it themselves.
                command.Dispose();
                conn.Close();
                conn.Dispose();
            }
            return dt;
        }

    }
}

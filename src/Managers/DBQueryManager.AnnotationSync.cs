/*
 * Keeps the local SQLite tables for EPUB bookmarks, EPUB highlights and notes, PDF notes and PDF
 * bookmarks in step with a server, and serves the reader's PDF bookmark list. Every method ending
 * in Sync opens its own connection through a new DBManager and runs parameterized statements for
 * each item inside one transaction. These methods write server ids and the ON status onto local
 * rows, overwrite or insert rows from server data, or delete rows by server id. The PDF bookmark
 * methods without that suffix work for the open book: pdfAddBookmark asks pdfCheckServerdetails
 * whether to insert a row or revive an existing one, pdfEditBookmark marks a row with the DELETE
 * status, and pdfGetBookmarkList leaves such rows out. Both readers go through
 * fillBookmarkDataTable, which holds its own short-lived connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        /// <summary>
        /// Runs after local EPUB bookmarks have been sent to the server. For each item, the row
        /// whose local bookmarkid equals offlineId receives the server id and the ON status. If an
        /// item matches no row, the update changes zero rows and raises no error.
        /// </summary>
        public void epubUpdateBookmarkSync(string user_id, string site_id, ObservableCollection<SynEpubBookmarkDetailedParameters> Data, string lastsynctime)
        {

            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            // One command object is reused for every row. Its Parameters collection is cleared on
            // each pass so that values bound for the previous item do not carry over.
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                // All of the updates share one transaction, so they become visible together when
                // Commit runs.
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        // Each row has its own try. A failing update is skipped, the loop moves
                        // on, and the rows that succeeded are still committed.
                        try
                        {
                            sql_cmd.CommandText = "update ioffline_epub_bookmark set serverbookmarkid=@serverId,dataStatus=@dataStatus  where bookmarkid=@offlineId";
                            sql_cmd.Parameters.Clear();
                            sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i].serverId));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@offlineId", Data[i].offlineId));
                            sql_cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    dbTrans.Commit();

                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                // This path runs if opening the transaction, the loop outside the inner try, or
                // Commit throws. It performs the same cleanup as the success path and does not
                // rethrow, so the caller sees no error.
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Removes local EPUB highlight rows whose serverhighlightid matches one of the given
        /// server ids. There is no try per row. If one delete throws, control leaves the using
        /// block before Commit, disposing the uncommitted transaction rolls back every delete in
        /// the batch, and the outer catch closes the connection. An empty list commits an empty
        /// transaction.
        /// </summary>
        public void epubDeleteNoteSync(List<string> data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        sql_cmd.CommandText = "delete from ioffline_epub_highlight where serverhighlightid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", data[i]));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Sets the ON status on the highlight rows named by server id and leaves their text, color
        /// and type untouched. Like epubDeleteNoteSync, the batch is kept entirely or not at all.
        /// </summary>
        public void epubUpdateNoteOfflineSync(List<string> data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        sql_cmd.CommandText = "update ioffline_epub_highlight set dataStatus=@dataStatus where serverhighlightid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", data[i]));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Inserts server highlights and notes that are not yet stored locally. Whether a row
        /// exists is decided by serverhighlightid, and userid and site_id come from the arguments
        /// rather than from each item.
        /// </summary>
        public void epubAddNoteSync(string user_id, string site_id, ObservableCollection<SynEpubNoteDetailedParameters> Data, string lastsynctime)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        // A fresh DataTable is created for each item and receives only that item's
                        // existence check.
                        DataTable dt = new DataTable();
                        sql_cmd.CommandText = "select userid from ioffline_epub_highlight where serverhighlightid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i].serverId));
                        // The adapter runs the SELECT through the same command and connection,
                        // inside the open transaction. It therefore sees rows inserted earlier in
                        // this loop, so a serverId that appears twice in Data is inserted only
                        // once.
                        SQLiteDataAdapter sql_da = new SQLiteDataAdapter(sql_cmd);
                        sql_da.Fill(dt);
                        // Rows that already exist are left unchanged. epubUpdateNoteOnlineSync is
                        // the method that overwrites their color, type and note text.
                        if (dt.Rows.Count == 0)
                        {
                            try
                            {
                                // The date conversion sits inside the per-item try, so an
                                // exception here skips only this item.
                                long datevalue = DateConversion.Instance.convertDate(Data[i].createdDate.ToString());
                                // Colors are stored with a leading '#'. For example, "ffcc00"
                                // becomes "#ffcc00" and "#ffcc00" stays as it is. The change is
                                // written back onto the caller's item object.
                                if (!Data[i].colorCode.Contains("#"))
                                    Data[i].colorCode = "#" + Data[i].colorCode;
                                // Several columns get fixed values: chapter_number and
                                // highlightwordcount are "0", flag and privacy are empty, and
                                // dataStatus is ON because the row comes from the server.
                                sql_cmd.CommandText = "INSERT INTO ioffline_epub_highlight(userid,damsid,highlightText,opf_id,chapter_number,flag,highlight_value,highlight_color,privacy,type,note_text,site_id,createddate,serverhighlightid,highlightwordcount,dataStatus,selectionTitle)" +
                                    "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17)";
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p1", user_id));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].damsId));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p3", Data[i].highlightText));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p4", Data[i].opfId));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p7", Data[i].highlightValue));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p8", Data[i].colorCode));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p9", ""));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p10", Data[i].type));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p11", Data[i].noteText));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p12", site_id));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p13", datevalue));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p14", Data[i].serverId));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p15", "0"));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p16", SyncdataStatus.ON.Value));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p17", Data[i].selectionTitle));
                                sql_cmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        // The adapter and the table are disposed on every pass, whether or not an
                        // insert happened.
                        sql_da.Dispose();
                        dt.Dispose();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }


        /// <summary>
        /// Overwrites the color, type and note text of the local highlight whose serverhighlightid
        /// matches each item, and sets the ON status. Items with no local row change nothing. A
        /// failure on one item is caught, and the others are still committed.
        /// </summary>
        public void epubUpdateNoteOnlineSync(ObservableCollection<SynEpubNoteDetailedParameters> Data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        try
                        {
                            long datevalue = DateConversion.Instance.convertDate(Data[i].createdDate.ToString());
                            // Uses the same '#' prefix rule as epubAddNoteSync and likewise
                            // changes the caller's item.
                            if (!Data[i].colorCode.Contains("#"))
                                Data[i].colorCode = "#" + Data[i].colorCode;
                            sql_cmd.CommandText = "UPDATE ioffline_epub_highlight set highlight_color=@p1,type=@p2,note_text=@p3,dataStatus=@p4 where serverhighlightid=@p5";
                            sql_cmd.Parameters.Clear();
                            sql_cmd.Parameters.Add(new SQLiteParameter("@p1", Data[i].colorCode));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].type));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@p3", Data[i].noteText));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@p4", SyncdataStatus.ON.Value));
                            sql_cmd.Parameters.Add(new SQLiteParameter("@p5", Data[i].serverId));
                            sql_cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Runs after local highlights have been uploaded. The row whose local highlightid equals
        /// offlineId receives serverhighlightid and the ON status. The delete, status and
        /// online-update methods key on serverhighlightid, so they can only reach a row once this
        /// has run. There is no per-row try, so one failure rolls back the whole batch.
        /// </summary>
        public void epubUpdateNoteSync(ObservableCollection<SynEpubNoteDetailedParameters> Data, string lastsynctime)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        sql_cmd.CommandText = "update ioffline_epub_highlight set serverhighlightid =@serverId,dataStatus=@dataStatus where highlightid=@offlineId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i].serverId));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@offlineId", Data[i].offlineId));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Inserts server PDF bookmarks whose serverbookmarkid is not yet stored locally and stamps
        /// each new row with lastsynctime. Here the try sits inside the using block and Commit
        /// follows the catch. If the loop stops partway, the rows inserted before the failure are
        /// still committed.
        /// </summary>
        public void pdfAddBookmarkSync(string user_id, string site_id, ObservableCollection<SynPDFBookmarDetailedParameters> Data, string lastsynctime)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
            {
                try
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        DataTable dt = new DataTable();
                        // The existence check runs inside the transaction, so duplicate serverIds
                        // within Data produce a single row.
                        sql_cmd.CommandText = "select userid from ioffline_pdf_bookmark where serverbookmarkid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i].serverId));
                        SQLiteDataAdapter sql_da = new SQLiteDataAdapter(sql_cmd);
                        sql_da.Fill(dt);
                        if (dt.Rows.Count == 0)
                        {
                            try
                            {
                                sql_cmd.CommandText = "INSERT INTO ioffline_pdf_bookmark(userid,damsid,site_id,bookmarktitle,bookmarkdescription,bookmarkpagenumber,createddate,modifieddate,serverbookmarkid,serverbookmarktitle,serverbookmarkdescription,flag,action_code,deleteflag,dataStatus,origin,lastsynctime)" +
                                    "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17)";
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p1", user_id));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].damsId));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p3", site_id));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p4", Data[i].bookmarktitle));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p5", Data[i].bookmarkDescription));
                                // The page number is converted to a 64-bit integer, so "12"
                                // becomes 12. A non-numeric value throws, is caught by the
                                // per-item catch, and the item is skipped.
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p6", Convert.ToInt64(Data[i].bookmarkPageNumber)));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p7", Data[i].createddate));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p8", Data[i].modifieddate));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p9", Data[i].serverId));
                                // The server's title and description are written into both the
                                // local columns and the server columns.
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p10", Data[i].bookmarktitle));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p11", Data[i].bookmarkDescription));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p12", ""));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p13", ""));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p15", SyncdataStatus.ON.Value));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p16", Data[i].origin));
                                sql_cmd.Parameters.Add(new SQLiteParameter("@p17", lastsynctime));
                                sql_cmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        sql_da.Dispose();
                        dt.Dispose();
                    }
                }
                catch (Exception ex)
                {
                }
                // Commit runs whatever happened in the loop, committing every insert that
                // succeeded.
                dbTrans.Commit();
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Maps local PDF bookmarks to their server ids. The row whose bookmarkid equals
        /// offlinebookmarkid gets the server id, the ON status and lastsynctime. One failure rolls
        /// back the whole batch.
        /// </summary>
        public void pdfUpdateBookmarkSync(ObservableCollection<SynPDFBookmarDetailedParameters> Data, string lastsynctime)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        sql_cmd.CommandText = "UPDATE ioffline_pdf_bookmark set serverbookmarkid=@serverId,dataStatus=@dataStatus,lastsynctime=@lastsynctime where bookmarkid=@offlineId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i].serverId));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@lastsynctime", lastsynctime));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@offlineId", Data[i].offlinebookmarkid));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();

                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Deletes local EPUB bookmarks by server id. If any statement fails, none of the deletes
        /// are kept.
        /// </summary>
        public void epubDeleteBookmarkSync(List<string> data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        sql_cmd.CommandText = "delete from ioffline_epub_bookmark where serverbookmarkid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", data[i]));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Deletes local PDF notes whose servernoteid is in the list, with all-or-nothing
        /// behaviour.
        /// </summary>
        public void pdfDeleteNoteSync(List<string> data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        sql_cmd.CommandText = "delete from ioffline_pdf_notes where servernoteid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", data[i]));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Only sets the ON status on PDF notes matched by servernoteid. The note contents are not
        /// touched.
        /// </summary>
        public void pdfUpdateNoteSync(List<string> data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            try
            {
                using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        sql_cmd.CommandText = "UPDATE ioffline_pdf_notes set dataStatus=@dataStatus where servernoteid=@serverId";
                        sql_cmd.Parameters.Clear();
                        sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                        sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", data[i]));
                        sql_cmd.ExecuteNonQuery();
                    }
                    dbTrans.Commit();
                }
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
            catch (Exception ex)
            {
                sql_cmd.Dispose();
                sql_con.Close();
                sql_con.Dispose();
            }
        }

        /// <summary>
        /// Adds a bookmark on a PDF page. With isServerData false, the identity comes from the book
        /// open in ReaderViewModel. With isServerData true, it comes from the arguments plus the
        /// site from OfflineModel. pdfCheckServerdetails looks up any existing row for that page
        /// first.
        /// </summary>
        public void pdfAddBookmark(string page_no, string userId = null, int bookmarkServerId = 0, string damsId = null, bool isServerData = false)
        {
            Hashtable ht = null;
            if (!isServerData)
            {
                ht = pdfCheckServerdetails(page_no);
            }
            else
            {
                ht = pdfCheckServerdetails(page_no, userId, damsId, true);
            }
            bool serverstatus = Convert.ToBoolean(ht["serverStatus"]);
            // The value is 0 both when no row exists for the page and when the row has not yet
            // received a server id.
            int serverbookmarkid = Convert.ToInt32(ht["serverbookmarkid"]);
            SQLiteCommand sql_cmd = new SQLiteCommand();
            // Some traces: no row gives 0, so a new row is inserted. A row with serverbookmarkid 0
            // also gives 0, so a second local row is inserted for the same page. A row with server
            // id 42 and isServerData false takes the update branch. isServerData true always
            // inserts.
            if (serverbookmarkid == 0 || isServerData)
            {
                // The same timestamp is used as both the created date and the modified date.
                long datevalue = DateConversion.Instance.convertDate(DateTime.Now.ToString());

                if (isServerData)
                {
                    // The server path stores the given server id. The local path stores "0", which
                    // pdfCheckServerdetails later reads as 0, meaning the row is not yet on the
                    // server.
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p1", userId));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p2", damsId));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p3", OfflineModel.Instance.pub_SiteId));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p9", bookmarkServerId));

                }
                else
                {
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.user_id));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p3", ReaderViewModel.Instance.Book.site_id));
                    sql_cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                }
               

                // The title, the description and the server-side text and flag columns are left
                // empty.
                sql_cmd.Parameters.Add(new SQLiteParameter("@p4", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p5", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p6", page_no));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p7", datevalue));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p8", datevalue));
                
                sql_cmd.Parameters.Add(new SQLiteParameter("@p10", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p11", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p12", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p13", ""));
                sql_cmd.Parameters.Add(new SQLiteParameter("@p14", ""));



                // Parameters are bound by name when the command executes, so adding @p15 after
                // setting CommandText and adding the others out of order makes no difference.
                sql_cmd.CommandText = "INSERT INTO ioffline_pdf_bookmark(userid,damsid,site_id,bookmarktitle,bookmarkdescription,bookmarkpagenumber,createddate,modifieddate,serverbookmarkid,serverbookmarktitle,serverbookmarkdescription,flag,action_code,deleteflag,dataStatus)" +
                    "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15)";
                // Both the local path and the server path insert with the OFF status.
                sql_cmd.Parameters.Add(new SQLiteParameter("@p15", SyncdataStatus.OFF.Value));

                DBManager.Instance.ExecuteQueryCommand(sql_cmd);
            }
            else
            {
                // Revives a bookmark that already has a server id. It clears deleteflag, sets the
                // ON status and refreshes modifieddate, matching on both server id and page. A row
                // that pdfEditBookmark had marked with the DELETE status becomes visible again in
                // pdfGetBookmarkList.
                sql_cmd.CommandText = "update ioffline_pdf_bookmark set modifieddate=@modifieddate,deleteflag='',dataStatus=@dataStatus where serverbookmarkid=@serverId and bookmarkpagenumber = @pageNo;";
                sql_cmd.Parameters.Add(new SQLiteParameter("@modifieddate", DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString()));
                sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.ON.Value));
                sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", serverbookmarkid.ToString()));
                sql_cmd.Parameters.Add(new SQLiteParameter("@pageNo", page_no));
                DBManager.Instance.ExecuteQueryCommand(sql_cmd);

            }
            sql_cmd.Dispose();
        }


        /// <summary>
        /// Removes the row with the given local bookmarkid outright, so unlike pdfEditBookmark
        /// nothing of the row remains.
        /// </summary>
        public void pdfDeleteBookmark(string bookmarkid)
        {
            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.CommandText = "Delete from ioffline_pdf_bookmark where bookmarkid=@bookmarkid;";
            sql_cmd.Parameters.Add(new SQLiteParameter("@bookmarkid", bookmarkid));
            DBManager.Instance.ExecuteQueryCommand(sql_cmd);
            sql_cmd.Dispose();
        }


        /// <summary>
        /// Deletes PDF bookmarks by server id in one transaction. There is no catch here, so an
        /// exception reaches the caller. The using block disposes the uncommitted transaction,
        /// which rolls back all of the deletes in the batch.
        /// </summary>
        public void pdfDeleteBookmarkSync(List<string> Data)
        {
            DBManager dBManager = new DBManager();
            SQLiteConnection sql_con = dBManager.Openconn();
            SQLiteCommand sql_cmd = new SQLiteCommand();

            sql_cmd.Connection = sql_con;
            using (SQLiteTransaction dbTrans = sql_con.BeginTransaction())
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    sql_cmd.CommandText = "Delete from ioffline_pdf_bookmark where serverbookmarkid=@serverId;";
                    sql_cmd.Parameters.Clear();
                    sql_cmd.Parameters.Add(new SQLiteParameter("@serverId", Data[i]));
                    sql_cmd.ExecuteNonQuery();
                }
                dbTrans.Commit();
            }
            sql_cmd.Dispose();
            sql_con.Close();
            sql_con.Dispose();
        }

        /// <summary>
        /// Despite its name, this marks the bookmark as deleted: deleteflag becomes "True"
        /// (bool.ToString), the status becomes DELETE and modifieddate is refreshed. The row stays
        /// in the table, pdfGetBookmarkList filters it out, and pdfAddBookmark's update branch can
        /// restore it.
        /// </summary>
        public void pdfEditBookmark(string bookmarkid)
        {
            SQLiteCommand sql_cmd = new SQLiteCommand();
            sql_cmd.CommandText = "update ioffline_pdf_bookmark set modifieddate=@modifieddate,deleteflag=@deleteflag,dataStatus=@dataStatus where bookmarkid=@bookmarkid;";
            sql_cmd.Parameters.Add(new SQLiteParameter("@modifieddate", DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString()));
            sql_cmd.Parameters.Add(new SQLiteParameter("@deleteflag", true.ToString()));
            sql_cmd.Parameters.Add(new SQLiteParameter("@dataStatus", SyncdataStatus.DELETE.Value));
            sql_cmd.Parameters.Add(new SQLiteParameter("@bookmarkid", bookmarkid));
            DBManager.Instance.ExecuteQueryCommand(sql_cmd);
            sql_cmd.Dispose();

        }

        /// <summary>
        /// Looks up the bookmark on one page for one user, product and site. It returns a Hashtable
        /// with "serverbookmarkid" (long), "serverStatus" (bool) and "bookmarkid" (long). When no
        /// row matches, the values are 0, false and 0. When several rows match, only the first one
        /// read is used.
        /// </summary>
        public Hashtable pdfCheckServerdetails(string page_no, string userId = null, string productId = null, bool isServerData = false)
        {
            string query = "SELECT serverbookmarkid,bookmarkid from ioffline_pdf_bookmark where userid=@userId and damsid=@damsId and site_id=@siteId and bookmarkpagenumber=@pageNo;";
            string queryUserId;
            string queryDamsId;
            string querySiteId;
            // The identity sources mirror pdfAddBookmark: arguments plus OfflineModel for server
            // data, the open book otherwise. Null ids become empty strings.
            if (isServerData)
            {
                queryUserId = userId ?? "";
                queryDamsId = productId ?? "";
                querySiteId = Convert.ToString(OfflineModel.Instance.pub_SiteId) ?? "";
            }
            else
            {
                queryUserId = Convert.ToString(ReaderViewModel.Instance.Book.user_id) ?? "";
                queryDamsId = Convert.ToString(ReaderViewModel.Instance.Book.dams_id) ?? "";
                // On this path the site id is read with ToString, so ReaderViewModel.Instance.Book
                // must be set.
                querySiteId = ReaderViewModel.Instance.Book.site_id.ToString();
            }
            DataTable dt = new DataTable();
            // A null page number is matched as an empty string.
            dt = fillBookmarkDataTable(query,
                new SQLiteParameter("@userId", queryUserId),
                new SQLiteParameter("@damsId", queryDamsId),
                new SQLiteParameter("@siteId", querySiteId),
                new SQLiteParameter("@pageNo", page_no ?? ""));
            bool serverstatus = false;
            long bookmarkid = 0;
            long serverbookmarkid = 0;
            if (dt.Rows.Count > 0)
            {
                // serverStatus is true only when the stored server id is nonzero. For example, 0
                // gives false and 42 gives true.
                if (Convert.ToInt64(dt.Rows[0]["serverbookmarkid"]) == 0)
                    serverstatus = false;
                else
                    serverstatus = true;
                bookmarkid = Convert.ToInt64(dt.Rows[0]["bookmarkid"]);
                serverbookmarkid = Convert.ToInt64(dt.Rows[0]["serverbookmarkid"]);
            }
            Hashtable ht = new Hashtable();
            ht.Add("serverbookmarkid", serverbookmarkid);
            ht.Add("serverStatus", serverstatus);
            ht.Add("bookmarkid", bookmarkid);
            dt.Dispose();
            return ht;
        }

        /// <summary>
        /// Builds the bookmark list for the open book and leaves out rows with the DELETE status.
        /// sortValue is pasted into the SQL text after ORDER BY rather than bound as a parameter.
        /// It must therefore be an ordering expression that SQLite accepts, such as a column name
        /// optionally followed by desc.
        /// </summary>
        public ObservableCollection<PDFBookmark> pdfGetBookmarkList(string sortValue)
        {
            string query = "SELECT * from ioffline_pdf_bookmark where userid=@userId and damsid=@damsId and site_id=@siteId and dataStatus<>@dataStatus order by " + sortValue + ";";
            DataTable dt = new DataTable();
            dt = fillBookmarkDataTable(query,
                new SQLiteParameter("@userId", Convert.ToString(ReaderViewModel.Instance.Book.user_id) ?? ""),
                new SQLiteParameter("@damsId", Convert.ToString(ReaderViewModel.Instance.Book.dams_id) ?? ""),
                new SQLiteParameter("@siteId", ReaderViewModel.Instance.Book.site_id.ToString()),
                new SQLiteParameter("@dataStatus", Convert.ToString(SyncdataStatus.DELETE.Value) ?? ""));
            ObservableCollection<PDFBookmark> list = new ObservableCollection<PDFBookmark>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The epoch is rebuilt on each pass so that the seconds added for one row do not
                // accumulate into the next.
                DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Local);
                int id = Convert.ToInt32(dt.Rows[i]["bookmarkid"].ToString());
                string pageno = dt.Rows[i]["bookmarkpagenumber"].ToString();
                string serverTitle = dt.Rows[i]["serverbookmarktitle"].ToString();
                string deleteflag = dt.Rows[i]["deleteflag"].ToString();
                string flag = dt.Rows[i]["flag"].ToString();
                string datetime = dt.Rows[i]["createddate"].ToString();
                string modifieddate = dt.Rows[i]["modifieddate"].ToString();
                int serverbookmarkid = Convert.ToInt32(dt.Rows[i]["serverbookmarkid"].ToString());
                // createddate is read as a count of seconds since 1970-01-01 local time. For
                // example, "86400" yields 1970-01-02, which is displayed as "02-01-1970".
                dateTime = dateTime.AddSeconds(Convert.ToDouble(datetime.ToString()));
                // Privacy visibility comes from one global setting, so every item in the list gets
                // the same value.
                Visibility privacyStatus = Visibility.Collapsed;
                if (OfflineModel.Instance.privacyEnabled)
                    privacyStatus = Visibility.Visible;
                else
                    privacyStatus = Visibility.Collapsed;
                // user_id, dams_id and site_id are taken from the open book rather than from each
                // row. They match anyway, because the query filters on those same values.
                list.Add(new PDFBookmark()
                {
                    bookmarkid = id,
                    PageNo = Convert.ToInt64(pageno),
                    Date = dateTime.ToString("dd-MM-yyyy"),
                    deleteflag = deleteflag,
                    flag = flag,
                    serverbookmarkid = serverbookmarkid,
                    serverbookmarktitle = serverTitle,
                    privacy = privacyStatus,
                    user_id = ReaderViewModel.Instance.Book.user_id,
                    dams_id = ReaderViewModel.Instance.Book.dams_id,
                    site_id = ReaderViewModel.Instance.Book.site_id.ToString()
                });
            }
            dt.Dispose();
            return list;
        }

        /// <summary>
        /// Runs a query on its own connection and returns the filled table. The using blocks
        /// dispose the adapter, the command and the connection in that order. The DataTable keeps
        /// its rows after the connection closes, and the caller disposes it.
        /// </summary>
        private DataTable fillBookmarkDataTable(string query, params SQLiteParameter[] parameters)
        {
            DataTable dt = new DataTable();
            DBManager dBManager = new DBManager();
            using (SQLiteConnection sql_con = dBManager.Openconn())
            using (SQLiteCommand sql_cmd = new SQLiteCommand(query, sql_con))
            {
                sql_cmd.Parameters.AddRange(parameters);
                using (SQLiteDataAdapter sql_da = new SQLiteDataAdapter(sql_cmd))
                {
                    sql_da.Fill(dt);
                }
            }
            return dt;
        }
    }
}

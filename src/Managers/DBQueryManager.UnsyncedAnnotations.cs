/*
 * Moves PDF and ePub annotations between the local SQLite tables and the sync models for one user
 * and site. The five get methods (PDF highlights, notes and bookmarks, ePub notes and bookmarks)
 * read rows that are waiting to be sent. Each maps its rows into models with origin "OFFLINE" and
 * returns an empty collection when nothing matches, or null on any failure. The add and update
 * methods take batches from the server and write each batch in one transaction per call, and the
 * short pdfUpdateNotesSync overload writes server ids back onto local notes. No fields of the
 * class are used: most methods build their own DBManager, connection and command, while
 * pdfGetBookmark reads the current book from ReaderViewModel.Instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Data;
using System.Globalization;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Json;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region SyncCodes

        #region PDFHighlightSync

        /// <summary>
        /// Returns this user's PDF highlights for the site whose dataStatus is OFF or DELETE, one
        /// model per row. User and site are bound as parameters, while the status values are joined
        /// into the SQL as quoted literals. The method returns null when the query or any row
        /// mapping throws, so callers must check for null apart from an empty result. Openconn is
        /// called before the try, so a failure while opening the connection reaches the caller
        /// instead of giving null.
        /// </summary>
        public ObservableCollection<PDFSyncHighlightModel> pdfGetunSyncedHighlights(string user_id, string site_id)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string SelectQuery = "SELECT * from ioffline_pdf_highlights where userid=@userid and site_id=@siteid and (dataStatus='" + SyncdataStatus.OFF.Value + "' or dataStatus='" + SyncdataStatus.DELETE.Value + "');";
            DataTable DataTable = new DataTable();
            try
            {
                cmd.CommandText = SelectQuery;
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(DataTable);
                ObservableCollection<PDFSyncHighlightModel> unsyncededHighlights = new ObservableCollection<PDFSyncHighlightModel>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    // Several highlight fields reuse PDF note columns: the word count comes from
                    // notenumber, the colour from notewindowcolor, and the start and end positions
                    // from the x and y coordinate columns. serverId is always empty here, and
                    // dataStatus is passed on exactly as stored.
                    unsyncededHighlights.Add(new PDFSyncHighlightModel()
                    {
                        createdDate = DataTable.Rows[i]["createddate"].ToString(),
                        damsId = DataTable.Rows[i]["damsid"].ToString(),
                        highlightWordCount = DataTable.Rows[i]["notenumber"].ToString(),
                        modifiedDate = DataTable.Rows[i]["modifieddate"].ToString(),
                        highlightColor = DataTable.Rows[i]["notewindowcolor"].ToString(),
                        offlineId = DataTable.Rows[i]["highlightid"].ToString(),
                        origin = "OFFLINE",
                        highlightText = DataTable.Rows[i]["selectedtext"].ToString(),
                        serverId = "",
                        pageNumber = DataTable.Rows[i]["notepagenumber"].ToString(),
                        tag = DataTable.Rows[i]["tag"].ToString(),
                        startCood = DataTable.Rows[i]["notexcoordinate"].ToString(),
                        endCood = DataTable.Rows[i]["noteycoordinate"].ToString(),
                        dataStatus = DataTable.Rows[i]["dataStatus"].ToString()
                    });
                }
                // There is no finally block, so the same disposal calls are written in both the
                // success and the catch branch; any new exit path needs them too.
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return unsyncededHighlights;
            }
            catch (Exception ex)
            {
                // The exception is discarded here, and the null return is the only sign of
                // failure.
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return null;
            }
        }

        #endregion

        #region ePubBookmarkSync

        /// <summary>
        /// Returns this user's ePub bookmarks for the site whose dataStatus is OFF or DELETE. Like
        /// the other getters, it returns an empty collection for no rows and null on any exception,
        /// including a bad act_bkmark value in a single row.
        /// </summary>
        public ObservableCollection<ePubSyncBookmarkModel> epubGetunSyncedBookmarks(string user_id, string site_id)
        {
            DBManager dbManager = new DBManager();

            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string SelectQuery = "SELECT * from ioffline_epub_bookmark where userid=@userid and site_id=@siteid and (dataStatus='" + SyncdataStatus.OFF.Value + "' or dataStatus='" + SyncdataStatus.DELETE.Value + "');";
            DataTable DataTable = new DataTable();
            try
            {
                cmd.CommandText = SelectQuery;
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(DataTable);
                ObservableCollection<ePubSyncBookmarkModel> unsyncededBookmarks = new ObservableCollection<ePubSyncBookmarkModel>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    Console.WriteLine(DataTable.Rows[i]["serverbookmarkid"].ToString());
                    string serverBookmarkId = "";
                    // Empty text and "0" in serverbookmarkid are treated alike and sent as an
                    // empty serverId; any other value is passed through.
                    if (DataTable.Rows[i]["serverbookmarkid"].ToString() != "" && DataTable.Rows[i]["serverbookmarkid"].ToString() != "0")
                        serverBookmarkId = DataTable.Rows[i]["serverbookmarkid"].ToString();

                    string[] split = DataTable.Rows[i]["act_bkmark"].ToString().Split('|');

                    string act_bkmark = string.Empty;
                    if (split.Length == 1)
                    {
                        act_bkmark = split[0].ToString();
                    }
                    else
                    {
                        act_bkmark = (Convert.ToDouble(split[0]) / 100).ToString();

                    }

                    // devId is fixed at "5" and path is always empty for every bookmark built
                    // here.
                    unsyncededBookmarks.Add(new ePubSyncBookmarkModel()
                    {

                        actBookmark = act_bkmark,
                        createdDate = DataTable.Rows[i]["createddate"].ToString(),
                        damsId = DataTable.Rows[i]["damsid"].ToString(),
                        devId = "5",
                        modifiedDate = DataTable.Rows[i]["modifieddate"].ToString(),
                        opfId = DataTable.Rows[i]["opf_id"].ToString(),
                        offlineId = DataTable.Rows[i]["bookmarkid"].ToString(),
                        origin = "OFFLINE",
                        selectionTitle = DataTable.Rows[i]["bookmarktitle"].ToString(),
                        serverId = serverBookmarkId,
                        path = "",
                        dataStatus = DataTable.Rows[i]["dataStatus"].ToString()
                    });
                }
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return unsyncededBookmarks;
            }
            catch (Exception ex)
            {
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return null;
            }
        }

        #endregion

        #region ePubNotesSync

        /// <summary>
        /// Selects ePub highlight and note rows with flag IOFF, deleteflag DOFF or dataStatus
        /// UPDATE. The loop then works out each row's outgoing status before deciding whether to
        /// send it. The method returns an empty collection when nothing qualifies and null on any
        /// exception.
        /// </summary>
        public ObservableCollection<ePubSyncNoteModel> epubGetunSyncedNotes(string user_id, string site_id)
        {
            DBManager dbManager = new DBManager();

            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string SelectQuery = "SELECT * from ioffline_epub_highlight where userid=@userid and site_id=@siteid and (flag='IOFF' or deleteflag='DOFF' or dataStatus='" + SyncdataStatus.UPDATE.Value + "');";

            DataTable DataTable = new DataTable();
            try
            {
                cmd.CommandText = SelectQuery;
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(DataTable);
                ObservableCollection<ePubSyncNoteModel> unsyncededNotes = new ObservableCollection<ePubSyncNoteModel>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    string serverhighlightId = "";

                    string dataStatus = DataTable.Rows[i]["dataStatus"].ToString();
                    // As with bookmarks, a serverhighlightid of empty text or "0" counts as no
                    // server id.
                    if (DataTable.Rows[i]["serverhighlightid"].ToString() != "" && DataTable.Rows[i]["serverhighlightid"].ToString() != "0")
                        serverhighlightId = DataTable.Rows[i]["serverhighlightid"].ToString();

                    // Status is derived in order: a blank status with no server id becomes OFF,
                    // and then a DOFF delete flag with a server id overrides the status to DELETE.
                    // For example, flag IOFF with a blank status and serverhighlightid "0" gives
                    // OFF. DOFF with serverhighlightid "77" gives DELETE whatever was stored. DOFF
                    // with no server id and a blank status stays OFF.
                    if (dataStatus == "" && serverhighlightId == "")
                        dataStatus = SyncdataStatus.OFF.Value;

                    if (DataTable.Rows[i]["deleteflag"].ToString() == "DOFF" && serverhighlightId != "")
                        dataStatus = SyncdataStatus.DELETE.Value;

                    // Rows whose derived status equals ON are left out, so a row matched only
                    // through its flag columns but already stored as ON is not sent.
                    if (dataStatus != SyncdataStatus.ON.Value)
                    {
                        // act_highlight is sent exactly as stored, while the bookmark method
                        // rescales act_bkmark.
                        unsyncededNotes.Add(new ePubSyncNoteModel()
                        {
                            actHighlight = DataTable.Rows[i]["act_highlight"].ToString(),
                            createdDate = DataTable.Rows[i]["createddate"].ToString(),
                            damsId = DataTable.Rows[i]["damsid"].ToString(),
                            devId = "5",
                            modifiedDate = DataTable.Rows[i]["modifieddate"].ToString(),
                            opfId = DataTable.Rows[i]["opf_id"].ToString(),
                            offlineId = DataTable.Rows[i]["highlightid"].ToString(),
                            highlightText = DataTable.Rows[i]["highlightText"].ToString(),
                            highlightValue = DataTable.Rows[i]["highlight_value"].ToString(),
                            noteText = DataTable.Rows[i]["note_Text"].ToString(),
                            colorCode = DataTable.Rows[i]["highlight_color"].ToString(),
                            type = DataTable.Rows[i]["type"].ToString(),
                            origin = "OFFLINE",
                            serverId = serverhighlightId,
                            path = "",
                            dataStatus = dataStatus,
                            selectionTitle = DataTable.Rows[i]["selectionTitle"].ToString()
                        });
                    }
                }
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return unsyncededNotes;
            }
            catch (Exception ex)
            {
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return null;
            }
        }

        #endregion

        #region PDFNotesSync

        /// <summary>
        /// Returns this user's PDF notes for the site whose dataStatus is OFF, DELETE or UPDATE. A
        /// bad coordinate does not fail the call, because it is caught per row below. Any other
        /// exception returns null.
        /// </summary>
        public ObservableCollection<PDFSyncNoteModel> pdfGetunSyncedNotes(string user_id, string site_id)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string SelectQuery = "SELECT * from ioffline_pdf_notes where userid=@userid and site_id=@siteid and (dataStatus='" + SyncdataStatus.OFF.Value + "' or dataStatus='" + SyncdataStatus.DELETE.Value + "' or dataStatus='" + SyncdataStatus.UPDATE.Value + "');";
            DataTable DataTable = new DataTable();
            try
            {
                cmd.CommandText = SelectQuery;
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(DataTable);
                ObservableCollection<PDFSyncNoteModel> unsyncededNotes = new ObservableCollection<PDFSyncNoteModel>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    // Writes the raw servernoteid to the console before the "" / "0" check below
                    // blanks those two values.
                    Console.WriteLine(DataTable.Rows[i]["servernoteid"].ToString());
                    string serverNoteId = "";
                    if (DataTable.Rows[i]["servernoteid"].ToString() != "" && DataTable.Rows[i]["servernoteid"].ToString() != "0")
                        serverNoteId = DataTable.Rows[i]["servernoteid"].ToString();

                    // Width and height are rebuilt from the stored corners: width is x2 minus x,
                    // and height is y minus y2. For example, x=100, x2=300, y=500, y2=450 gives
                    // 200 and 50, sent as "200,50". If a corner doesn't parse, the empty catch
                    // keeps whatever was already computed. A failing width leaves "0,0", and a
                    // failing height alone keeps the width with a height of 0.
                    double width = 0, height = 0;
                    try
                    {
                        width = Convert.ToDouble(DataTable.Rows[i]["notex2coordinate"].ToString()) - Convert.ToDouble(DataTable.Rows[i]["notexcoordinate"].ToString());
                        height = Convert.ToDouble(DataTable.Rows[i]["noteycoordinate"].ToString()) - Convert.ToDouble(DataTable.Rows[i]["notey2coordinate"].ToString());
                    }
                    catch { }

                    // The size is sent as a "width,height" text pair. double.ToString uses the
                    // invariant culture, so the decimal mark is always a dot.
                    string notePageWidth = width.ToString(CultureInfo.InvariantCulture) + "," + height.ToString(CultureInfo.InvariantCulture);

                    // The note text is read from selectedtext and the title from notedescription,
                    // which matches how the two add and update methods fill those columns. The
                    // stored notepagewidth column is not read; the size is always recomputed from
                    // the corners.
                    unsyncededNotes.Add(new PDFSyncNoteModel()
                    {
                        noteDescription = DataTable.Rows[i]["selectedtext"].ToString(),
                        createdDate = DataTable.Rows[i]["createddate"].ToString(),
                        damsId = DataTable.Rows[i]["damsid"].ToString(),
                        noteNumber = DataTable.Rows[i]["notenumber"].ToString(),
                        modifiedDate = DataTable.Rows[i]["modifieddate"].ToString(),
                        noteWindowColor = DataTable.Rows[i]["notewindowcolor"].ToString(),
                        offlineId = DataTable.Rows[i]["noteid"].ToString(),
                        origin = "OFFLINE",
                        selectionTitle = DataTable.Rows[i]["notedescription"].ToString(),
                        serverId = serverNoteId,
                        notePageNumber = DataTable.Rows[i]["notepagenumber"].ToString(),
                        notenextPageNumber = DataTable.Rows[i]["notenextpagenumber"].ToString(),
                        notePageWidth = notePageWidth,
                        noteXcoordinate = DataTable.Rows[i]["notexcoordinate"].ToString(),
                        noteYcoordinate = DataTable.Rows[i]["noteycoordinate"].ToString(),
                        dataStatus = DataTable.Rows[i]["dataStatus"].ToString()
                    });
                }
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return unsyncededNotes;
            }
            catch (Exception ex)
            {
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return null;
            }
        }

        #endregion

        #region PDFBookmarkSync

        /// <summary>
        /// Returns this user's PDF bookmarks for the site whose dataStatus is OFF or DELETE. A
        /// server id of empty text or "0" is sent as an empty serverId.
        /// </summary>
        public ObservableCollection<PDFSyncBookmarkModel> pdfGetunSyncedBookmarks(string user_id, string site_id)
        {
            DBManager dbManager = new DBManager();

            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            string SelectQuery = "SELECT * from ioffline_pdf_bookmark where userid=@userid and site_id=@siteid and (dataStatus='" + SyncdataStatus.OFF.Value + "' or dataStatus='" + SyncdataStatus.DELETE.Value + "');";
            DataTable DataTable = new DataTable();
            try
            {
                cmd.CommandText = SelectQuery;
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                da.Fill(DataTable);
                ObservableCollection<PDFSyncBookmarkModel> unsyncededBookmarks = new ObservableCollection<PDFSyncBookmarkModel>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    string serverBookmarkId = "";
                    if (DataTable.Rows[i]["serverbookmarkid"].ToString() != "" && DataTable.Rows[i]["serverbookmarkid"].ToString() != "0")
                        serverBookmarkId = DataTable.Rows[i]["serverbookmarkid"].ToString();

                    // Each row is added inside its own try, so a row that fails to map is skipped
                    // silently and the rest are still returned. Both the description and the title
                    // come from serverbookmarktitle, and noteWindowColor is always empty.
                    try
                    {
                        unsyncededBookmarks.Add(new PDFSyncBookmarkModel()
                        {
                            bookmarkDescription = DataTable.Rows[i]["serverbookmarktitle"].ToString(),
                            bookmarkPageNumber = DataTable.Rows[i]["bookmarkpagenumber"].ToString(),
                            createdDate = DataTable.Rows[i]["createddate"].ToString(),
                            damsId = DataTable.Rows[i]["damsid"].ToString(),
                            modifiedDate = DataTable.Rows[i]["modifieddate"].ToString(),
                            noteWindowColor = "",
                            offlineId = DataTable.Rows[i]["bookmarkid"].ToString(),
                            origin = "OFFLINE",
                            selectionTitle = DataTable.Rows[i]["serverbookmarktitle"].ToString(),
                            serverId = serverBookmarkId,
                            dataStatus = DataTable.Rows[i]["dataStatus"].ToString()
                        });
                    }
                    catch (Exception ex) { }
                }
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return unsyncededBookmarks;
            }
            catch (Exception ex)
            {
                DataTable.Dispose();
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
                return null;
            }
        }

        #endregion

        #region PDFSaveBookmark

        /// <summary>
        /// Returns true when the current book in ReaderViewModel.Instance has at least one bookmark
        /// on page_no for its user, DAMS id and site. Unlike the other methods, the values are
        /// placed into the SQL text, each one passed through EscapeSqlText, and the query runs
        /// through DBManager.Instance.returnDataTable. page_no is compared as quoted text, not as a
        /// number.
        /// </summary>
        public bool pdfGetBookmark(string page_no)
        {
            string SelectQuery = "SELECT bookmarkid from ioffline_pdf_bookmark where userid='" + EscapeSqlText(ReaderViewModel.Instance.Book.user_id) + "' and damsid='" + EscapeSqlText(ReaderViewModel.Instance.Book.dams_id) + "' and site_id='" + EscapeSqlText(ReaderViewModel.Instance.Book.site_id.ToString()) + "' and bookmarkpagenumber='" + EscapeSqlText(page_no) + "';";
            DataTable DataTable = new DataTable();
            DataTable = DBManager.Instance.returnDataTable(SelectQuery);
            bool value;
            if (DataTable.Rows.Count == 0)
                value = false;
            else
                value = true;
            DataTable.Dispose();
            return value;
        }

        /// <summary>
        /// Converts any value to text and doubles each single quote so the value can sit inside a
        /// quoted SQL literal; for example, a'b becomes a''b.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #endregion

        #region ServerTimeUpdate

        /// <summary>
        /// Writes lastsynctime into server_sync_time on the ioffline_sites_master row for the user
        /// and site. This method opens no connection itself; the command is handed to
        /// DBManager.ExecuteQueryCommand as built. Any exception is swallowed, so the caller can't
        /// tell whether the time was written.
        /// </summary>
        public void UpdateServerSyncTime(string user_id, string site_id, string lastsynctime)
        {
            DBManager dbManager = new DBManager();
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                object syncTime = lastsynctime;
                long parsedSyncTime;
                // Numeric text is bound as a long and anything else as the original string. For
                // example, "12345" is stored as the integer 12345, but "12.5" stays text. A null
                // value fails TryParse and is passed through unchanged.
                if (long.TryParse(lastsynctime, out parsedSyncTime))
                    syncTime = parsedSyncTime;

                cmd.CommandText = "update ioffline_sites_master set server_sync_time=@synctime where user_id=@userid and site_id=@siteid";
                cmd.Parameters.Add(new SQLiteParameter("@synctime", syncTime));
                cmd.Parameters.Add(new SQLiteParameter("@userid", user_id));
                cmd.Parameters.Add(new SQLiteParameter("@siteid", site_id));
                dbManager.ExecuteQueryCommand(cmd);
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                cmd.Dispose();
            }
        }

        #endregion

        #region PDFSync

        /// <summary>
        /// Inserts notes received from the server into ioffline_pdf_notes, skipping any whose
        /// serverId already matches a stored servernoteid. All inserts share one transaction. If
        /// any item throws, for example when Convert.ToInt64 can't read notePageNumber, control
        /// leaves the using block before Commit and the transaction is rolled back on dispose. The
        /// whole batch is then lost and the exception is swallowed.
        /// </summary>
        public void pdfAddNotesSync(string user_id, string site_id,
            ObservableCollection<SynPDFNoteDetailedParameters> Data, string lastsynctime)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction mytransaction = conn.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        // One command object is reused for the lookup and the insert, so its
                        // parameters are cleared before each new CommandText is used.
                        DataTable DataTableTemp = new DataTable();
                        // The existence check matches servernoteid alone, not user or site, so a
                        // note stored under any user blocks the insert.
                        cmd.CommandText = "select userid from ioffline_pdf_notes where servernoteid=@serverid";
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@serverid", Data[i].serverId));
                        SQLiteDataAdapter daTemp = new SQLiteDataAdapter(cmd);
                        daTemp.Fill(DataTableTemp);
                        if (DataTableTemp.Rows.Count == 0)
                        {
                            // Inserted notes are always typed "N", while the full
                            // pdfUpdateNotesSync chooses "H" for an empty description.
                            string noteType = "N";
                            // Missing right and bottom corners are written back onto the caller's
                            // objects: x2 becomes x plus 360.742 and y2 becomes y plus 100. For
                            // example, x "50" and y "20" give "410.742" and "120". A non-numeric x
                            // or y throws and rolls back the batch.
                            if (string.IsNullOrEmpty(Data[i].noteX2coordinate))
                                Data[i].noteX2coordinate = (Convert.ToDouble(Data[i].noteXcoordinate) + 360.742).ToString();

                            if (string.IsNullOrEmpty(Data[i].noteY2coordinate))
                                Data[i].noteY2coordinate = (Convert.ToDouble(Data[i].noteYcoordinate) + 100).ToString();

                            // noteDescription fills notetitle, selectedtext and
                            // servernotedescription, and selectionTitle fills notedescription and
                            // servernotetitle. Each row is stored with dataStatus ON and with
                            // empty action_code and deleteflag.
                            cmd.CommandText = "INSERT INTO ioffline_pdf_notes(userid,damsid,site_id,notetitle,notedescription,notenumber,selectedtext,notepagenumber,notexcoordinate,noteycoordinate,notex2coordinate,notey2coordinate,notepagewidth,createddate,modifieddate,servernoteid,servernotetitle,servernotedescription,type,action_code,deleteflag,dataStatus,origin,lastsynctime)VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24);";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SQLiteParameter("@p1", user_id));
                            cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].damsId));
                            cmd.Parameters.Add(new SQLiteParameter("@p3", site_id));
                            cmd.Parameters.Add(new SQLiteParameter("@p4", Data[i].noteDescription));
                            cmd.Parameters.Add(new SQLiteParameter("@p5", Data[i].selectionTitle));
                            cmd.Parameters.Add(new SQLiteParameter("@p6", Data[i].noteNumber));
                            cmd.Parameters.Add(new SQLiteParameter("@p7", Data[i].noteDescription));
                            cmd.Parameters.Add(new SQLiteParameter("@p8", Convert.ToInt64(Data[i].notePageNumber)));
                            cmd.Parameters.Add(new SQLiteParameter("@p9", Data[i].noteXcoordinate));
                            cmd.Parameters.Add(new SQLiteParameter("@p10", Data[i].noteYcoordinate));
                            cmd.Parameters.Add(new SQLiteParameter("@p11", Data[i].noteX2coordinate));
                            cmd.Parameters.Add(new SQLiteParameter("@p12", Data[i].noteY2coordinate));
                            cmd.Parameters.Add(new SQLiteParameter("@p13", Data[i].notePageWidth));
                            cmd.Parameters.Add(new SQLiteParameter("@p14", Data[i].createdDate));
                            cmd.Parameters.Add(new SQLiteParameter("@p15", Data[i].modifiedDate));
                            cmd.Parameters.Add(new SQLiteParameter("@p16", Data[i].serverId));
                            cmd.Parameters.Add(new SQLiteParameter("@p17", Data[i].selectionTitle));
                            cmd.Parameters.Add(new SQLiteParameter("@p18", Data[i].noteDescription));
                            cmd.Parameters.Add(new SQLiteParameter("@p19", noteType));
                            cmd.Parameters.Add(new SQLiteParameter("@p20", ""));
                            cmd.Parameters.Add(new SQLiteParameter("@p21", ""));
                            cmd.Parameters.Add(new SQLiteParameter("@p22", SyncdataStatus.ON.Value));
                            cmd.Parameters.Add(new SQLiteParameter("@p23", Data[i].origin));
                            // lastsynctime is bound here as the given string, whereas
                            // UpdateServerSyncTime turns numeric text into an integer.
                            cmd.Parameters.Add(new SQLiteParameter("@p24", lastsynctime));
                            cmd.ExecuteNonQuery();
                        }
                        daTemp.Dispose();
                        DataTableTemp.Dispose();
                    }
                    // Commit is reached only if no item in the loop threw.
                    mytransaction.Commit();
                }
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex3)
            {
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Overwrites stored PDF notes with the server's versions, matching rows by servernoteid. A
        /// serverId with no stored row changes nothing, and no insert takes its place. Each matched
        /// row is marked ON and gets the new lastsynctime. As in pdfAddNotesSync, one failing item
        /// rolls back the whole batch and the exception is swallowed.
        /// </summary>
        public void pdfUpdateNotesSync(string user_id, string site_id, ObservableCollection<SynPDFNoteDetailedParameters> Data, string lastsynctime)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction mytransaction = conn.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        // Only an exactly empty description gives type "H"; any other value, null
                        // included, keeps "N".
                        string noteType = "N";
                        if (Data[i].noteDescription == "")
                            noteType = "H";

                        // @p1 and @p2 each appear twice in the SQL, so one bound value fills two
                        // columns. The description goes to notetitle and servernotedescription,
                        // and the title goes to notedescription and servernotetitle. createddate
                        // is not changed.
                        cmd.CommandText = "UPDATE ioffline_pdf_notes set notetitle=@p1,notedescription=@p2,notenumber=@p3,selectedtext=@p4,notepagenumber=@p5,notexcoordinate=@p6,noteycoordinate=@p7,notex2coordinate=@p8,notey2coordinate=@p9,notepagewidth=@p10,modifieddate=@p11,servernotetitle=@p2,servernotedescription=@p1,type=@p12,dataStatus=@p13,lastsynctime=@p14 WHERE servernoteid=@p15";
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@p1", Data[i].noteDescription));
                        cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].selectionTitle));
                        cmd.Parameters.Add(new SQLiteParameter("@p3", Data[i].noteNumber));
                        cmd.Parameters.Add(new SQLiteParameter("@p4", Data[i].noteDescription));
                        cmd.Parameters.Add(new SQLiteParameter("@p5", Convert.ToInt64(Data[i].notePageNumber)));
                        cmd.Parameters.Add(new SQLiteParameter("@p6", Data[i].noteXcoordinate));
                        cmd.Parameters.Add(new SQLiteParameter("@p7", Data[i].noteYcoordinate));
                        cmd.Parameters.Add(new SQLiteParameter("@p8", Data[i].noteX2coordinate));
                        cmd.Parameters.Add(new SQLiteParameter("@p9", Data[i].noteY2coordinate));
                        cmd.Parameters.Add(new SQLiteParameter("@p10", Data[i].notePageWidth));
                        cmd.Parameters.Add(new SQLiteParameter("@p11", Data[i].modifiedDate));
                        cmd.Parameters.Add(new SQLiteParameter("@p12", noteType));
                        cmd.Parameters.Add(new SQLiteParameter("@p13", SyncdataStatus.ON.Value));
                        cmd.Parameters.Add(new SQLiteParameter("@p14", lastsynctime));
                        cmd.Parameters.Add(new SQLiteParameter("@p15", Data[i].serverId));
                        cmd.ExecuteNonQuery();
                    }
                    mytransaction.Commit();
                }
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Runs after an upload: each local note whose noteid equals offlineId gets serverId as its
        /// servernoteid and dataStatus ON. An offlineId that matches no row updates nothing.
        /// </summary>
        public void pdfUpdateNotesSync(
            ObservableCollection<SynPDFNoteDetailedParameters> Data)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction mytransaction = conn.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        // Each item has its own try, so a failed update is skipped and the rest of
                        // the batch is still committed.
                        try
                        {

                            cmd.CommandText = "update ioffline_pdf_notes set servernoteid=@serverid,dataStatus='" + SyncdataStatus.ON.Value + "' where noteid=@noteid";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SQLiteParameter("@serverid", Data[i].serverId));
                            cmd.Parameters.Add(new SQLiteParameter("@noteid", Data[i].offlineId));
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex) { }
                    }
                    mytransaction.Commit();
                }
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }
        #endregion

        #region ePubSync

        /// <summary>
        /// Inserts ePub bookmarks received from the server, skipping any whose serverId already
        /// matches a stored serverbookmarkid, across all users and sites. New rows are stored with
        /// dataStatus ON, chapter_number "0", modifieddate "0", and the title in both bookmarktitle
        /// and serverbookmarktitle.
        /// </summary>
        public void epubAddBookmarkSync(string user_id, string site_id,
            ObservableCollection<SynEpubBookmarkDetailedParameters> Data, string lastsynctime)
        {
            DBManager dbManager = new DBManager();
            SQLiteConnection conn = dbManager.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction mytransaction = conn.BeginTransaction())
                {
                    for (int i = 0; i < Data.Count; i++)
                    {
                        try
                        {
                            DataTable DataTableTemp = new DataTable();
                            cmd.CommandText = "select * from ioffline_epub_bookmark where serverbookmarkid=@serverid";
                            cmd.Parameters.Clear();
                            cmd.Parameters.Add(new SQLiteParameter("@serverid", Data[i].serverId));
                            SQLiteDataAdapter daTemp = new SQLiteDataAdapter(cmd);
                            daTemp.Fill(DataTableTemp);
                            if (DataTableTemp.Rows.Count == 0)
                            {
                                long serverCreatedDate;
                                // The server's createdDate text is converted by
                                // DateConversion.Instance.convertDate and stored as a long. A null
                                // createdDate throws at ToString, so that bookmark is skipped.
                                serverCreatedDate = DateConversion.Instance.convertDate(Data[i].createdDate.ToString());

                                // For example, "25.34|abc" is stored as 2534, while a value
                                // without '|' is stored exactly as received.
                                string[] split = Data[i].actBookmark.Split('|');

                                string act_bkmark = "";
                                if (split.Length == 1)
                                {
                                    act_bkmark = split[0];
                                }
                                else
                                {
                                    // This reverses the division done on upload, so a server value
                                    // is multiplied by 100 before it is stored. It converts only
                                    // split[0], not the whole actBookmark string. Any error for one
                                    // bookmark is caught inside the loop, so that bookmark is
                                    // skipped and the rest of the batch still commits.
                                    act_bkmark = (Convert.ToDouble(split[0]) * 100).ToString();

                                }
                                cmd.CommandText = "INSERT INTO ioffline_epub_bookmark(userid,damsid,chapter_number,bookmarktitle,opf_id,dataStatus,site_id,createddate,modifieddate,serverbookmarkid,act_bkmark,serverbookmarktitle,origin)VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)";
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SQLiteParameter("@p1", user_id));
                                cmd.Parameters.Add(new SQLiteParameter("@p2", Data[i].damsId));
                                cmd.Parameters.Add(new SQLiteParameter("@p3", "0"));
                                cmd.Parameters.Add(new SQLiteParameter("@p4", Data[i].selectionTitle));
                                cmd.Parameters.Add(new SQLiteParameter("@p5", Data[i].opfId));
                                cmd.Parameters.Add(new SQLiteParameter("@p6", SyncdataStatus.ON.Value));
                                cmd.Parameters.Add(new SQLiteParameter("@p7", site_id));
                                cmd.Parameters.Add(new SQLiteParameter("@p8", serverCreatedDate));
                                cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                                cmd.Parameters.Add(new SQLiteParameter("@p10", Data[i].serverId)); //ServerID
                                cmd.Parameters.Add(new SQLiteParameter("@p11", act_bkmark));
                                cmd.Parameters.Add(new SQLiteParameter("@p12", Data[i].selectionTitle));
                                cmd.Parameters.Add(new SQLiteParameter("@p13", Data[i].origin));
                                cmd.ExecuteNonQuery();
                            }
                            daTemp.Dispose();
                            DataTableTemp.Dispose();
                        }
                        catch (Exception ex) { }
                    }
                    // Commit runs once after the loop. An exception outside the per-item try, for
                    // example from BeginTransaction, goes to the outer catch without committing.
                    mytransaction.Commit();
                }
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex3)
            {
                cmd.Dispose();
                conn.Close();
                conn.Dispose();
            }
        }

        #endregion

        #endregion
    }
}

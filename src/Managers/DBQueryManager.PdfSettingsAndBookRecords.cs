/*
 * Reads and writes the reader's local SQLite tables for PDF notes, per-book PDF display settings,
 * publisher and site sync data, shelf membership, and book and user-book records, as part of the
 * partial class DBQueryManager. Reads build a SQL string and pass it to
 * DBManager.Instance.returnDataTable; writes build an SQLiteCommand and pass it to
 * ExecuteQueryCommand. The note and settings methods scope every statement to the book open in
 * ReaderViewModel.Instance.Book by its user_id, dams_id and site_id, so that book must be set
 * before they run. pdfAddSettings creates the settings row that the pdfUpdate methods and
 * pdfGetSettings later match on those same three keys. The download-status updates match a
 * user-book row on dams_id, site_id, user_id, applyrule and institution_id together.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using WinOfflineReader.Model;
using System.Data;
using WinOfflineReader.Enum;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;

using WinOfflineReader.ViewModel;
using WinOfflineReader.Utils;
using System.Windows.Media.Animation;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region PDF NOTE

        /// <summary>
        /// Builds one of four SELECTs over type 'N' rows for the open book and maps each row to a
        /// PDFNoteModel. A non-empty color_code adds an exact notewindowcolor filter, and a
        /// non-empty search adds a substring match on selectedtext. sortValue is appended after
        /// ORDER BY exactly as given, so it must be a valid column expression. Only the empty
        /// string means "no filter": a null color_code or search takes a filtered branch, and
        /// QuoteLiteral(null) then adds nothing inside the quotes.
        /// </summary>
        public ObservableCollection<PDFNoteModel> pdfGetNoteList(string sortValue, string color_code, string search)
        {
            string query = "";
            // The four branches cover every combination of empty and non-empty arguments, nulls
            // included, so query is always replaced before it is run.
            if (color_code == "" && search == "")
                query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' order by " + sortValue + ";";
            else if (color_code != "" && search == "")
                query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and notewindowcolor='" + QuoteLiteral(color_code) + "' order by " + sortValue + ";";
            else if (color_code == "" && search != "")
                query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and selectedtext like '%" + QuoteLiteral(search) + "%' order by " + sortValue + ";";
            else if (color_code != "" && search != "")
                query = "SELECT * from ioffline_pdf_notes where type='N' and userid='" + ReaderViewModel.Instance.Book.user_id + "' and damsid='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id.ToString() + "' and notewindowcolor='" + QuoteLiteral(color_code) + "' and selectedtext like '%" + QuoteLiteral(search) + "%' order by " + sortValue + ";";

            DataTable UserTable = new DataTable();
            // The table from returnDataTable replaces the one created on the previous line; it is
            // read row by row by index below.
            UserTable = DBManager.Instance.returnDataTable(query);
            ObservableCollection<PDFNoteModel> PDFNote = new ObservableCollection<PDFNoteModel>();
            // Each row is converted inside its own try block. A row whose page, id or date column
            // fails to convert is left out, and the remaining rows are still returned.
            for (int i = 0; i < UserTable.Rows.Count; i++)
            {
                try
                {
                    // Epoch base for createddate, which is read as seconds. The base is marked
                    // DateTimeKind.Local, so no time-zone shift is applied. Example: createddate
                    // 86400 becomes 02-01-1970 in the dd-MM-yyyy format used below.
                    System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Local);
                    string noteid = UserTable.Rows[i]["noteid"].ToString();

                    string pagenumber = UserTable.Rows[i]["notepagenumber"].ToString();
                    string nextpagenumber = UserTable.Rows[i]["notenextpagenumber"].ToString();
                    // A note with no stored end page is treated as lying on its start page only.
                    // Example: notepagenumber 12 with an empty notenextpagenumber gives PageNo 12
                    // and NextPageNo 12.
                    if (nextpagenumber == "")
                        nextpagenumber = pagenumber;
                    string selectedtext = UserTable.Rows[i]["selectedtext"].ToString();
                    string servernotetitle = UserTable.Rows[i]["servernotetitle"].ToString();
                    string notetitle = UserTable.Rows[i]["notetitle"].ToString();
                    string notedescription = UserTable.Rows[i]["notedescription"].ToString();
                    string x1 = UserTable.Rows[i]["notexcoordinate"].ToString();
                    string x2 = UserTable.Rows[i]["notex2coordinate"].ToString();
                    string y1 = UserTable.Rows[i]["noteycoordinate"].ToString();
                    string y2 = UserTable.Rows[i]["notey2coordinate"].ToString();
                    string deleteflag = UserTable.Rows[i]["deleteflag"].ToString();
                    string flag = UserTable.Rows[i]["flag"].ToString();
                    string date = UserTable.Rows[i]["createddate"].ToString();
                    string modifieddate = UserTable.Rows[i]["modifieddate"].ToString();
                    string note_color = "";
                    string underline = "";
                    // A note stored with the underline code is shown on a white background, and
                    // the underline code moves into its own field. Any other stored colour passes
                    // through unchanged, with underline left empty.
                    if (UserTable.Rows[i]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                    {
                        note_color = ColorCode.white.Value;
                        underline = ColorCode.underline.Value;
                    }
                    else
                    {
                        note_color = UserTable.Rows[i]["notewindowcolor"].ToString();
                        underline = "";
                    }
                    // servernoteid must hold an integer string. An empty or non-numeric value
                    // throws here, and the catch below drops the whole row.
                    int servernoteID = Convert.ToInt32(UserTable.Rows[i]["servernoteid"].ToString());
                    // createddate is parsed as a double, so fractional seconds are accepted; a
                    // non-numeric value drops the row the same way.
                    dateTime = dateTime.AddSeconds(Convert.ToDouble(date.ToString()));
                    Visibility notetag;
                    // The privacy marker is set the same way for every note in the result, from
                    // the global privacyEnabled flag and not from any column of the row.
                    if (OfflineModel.Instance.privacyEnabled == true)
                        notetag = Visibility.Visible;
                    else
                        notetag = Visibility.Collapsed;

                    // PageNo and NextPageNo use Convert.ToInt64, so a non-numeric page column also
                    // throws at this point and the row is skipped.
                    PDFNote.Add(new PDFNoteModel
                    {
                        note_id = noteid,

                        note_color = note_color,
                        selectedtext = selectedtext,
                        NextPageNo = Convert.ToInt64(nextpagenumber),
                        PageNo = Convert.ToInt64(pagenumber),
                        Date = dateTime.ToString("dd-MM-yyyy"),
                        deleteflag = deleteflag,
                        flag = flag,
                        servernoteid = servernoteID,
                        servernotetitle = servernotetitle,
                        privacy = notetag,
                        underline = underline,
                        note_description = notedescription,
                        x1 = x1, x2 = x2, y1 = y1, y2 = y2
                    });
                }
                catch (Exception)
                {
                }
            }
            // The table is disposed only after every row has been copied. The models hold copied
            // strings and numbers, not DataRow references.
            UserTable.Dispose();
            return PDFNote;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. Null is returned unchanged. Percent and underscore are
        /// not escaped, so inside the LIKE clause they still act as wildcards.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        #endregion


        #region PDF Settings
        /// <summary>
        /// Inserts the starting settings row for the open book: default brightness, SCROLL view,
        /// cover "Off" and SINGLE page view. No existing row is looked up first, so callers decide
        /// when this runs.
        /// </summary>
        public void pdfAddSettings()
        {
            // Every value here is bound as a parameter, so the book ids need no quoting.
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "INSERT INTO ioffline_pdf_settings(user_id,dams_id,site_id,brightness,pdfView,coverView,pageView)VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7)";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.user_id)); //user_id
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id)); //dams_id
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p3", ReaderViewModel.Instance.Book.site_id)); //siteid
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p4", BrightnessLevel.DefaultBrigthtness.Value)); //default bright
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p5", ReaderViewType.SCROLL.Value)); // pdfView
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p6", "Off")); // cover
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p7", PageType.SINGLE.Value)); // pageview
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
        public void pdfUpdateBrightness(double brightness)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            // Matches the open book's settings row on user_id, dams_id and site_id. If
            // pdfAddSettings has not run for this book, no row matches and nothing changes.
            sqlite_cmd.CommandText = "update ioffline_pdf_settings set brightness='" + brightness + "' where user_id='" + ReaderViewModel.Instance.Book.user_id + "' and dams_id='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id + "'";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
        /// <summary>
        /// Changes only the pdfView column of the open book's settings row. The value is bound as a
        /// parameter, while the three keys are placed in the SQL text.
        /// </summary>
        public void pdfUpdateViewPage(string pdfView)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "update ioffline_pdf_settings set pdfView=@pdfView where user_id='" + ReaderViewModel.Instance.Book.user_id + "' and dams_id='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id + "'";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@pdfView", Convert.ToString(pdfView)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Uses the same row match as pdfUpdateViewPage and changes only coverView, which
        /// pdfAddSettings starts at "Off".
        /// </summary>
        public void pdfUpdateCoverView(string coverView)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "update ioffline_pdf_settings set coverView=@coverView where user_id='" + ReaderViewModel.Instance.Book.user_id + "' and dams_id='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id + "'";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@coverView", Convert.ToString(coverView)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
        /// <summary>
        /// Writes PageView. SQLite column names are case-insensitive, so this is the same pageView
        /// column that pdfAddSettings fills and pdfGetSettings reads.
        /// </summary>
        public void pdfupdatePageView(string pageview)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "update ioffline_pdf_settings set PageView=@pageview where user_id='" + ReaderViewModel.Instance.Book.user_id + "' and dams_id='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id + "'";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@pageview", Convert.ToString(pageview)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Returns one PdfSettings for each row matching the open book. An empty collection means
        /// no settings row exists for that book yet.
        /// </summary>
        public ObservableCollection<PdfSettings> pdfGetSettings()
        {
            string query = "SELECT * from ioffline_pdf_settings where user_id='" + ReaderViewModel.Instance.Book.user_id + "' and dams_id='" + ReaderViewModel.Instance.Book.dams_id + "' and site_id='" + ReaderViewModel.Instance.Book.site_id + "';";

            DataTable UserTable = new DataTable();
            UserTable = DBManager.Instance.returnDataTable(query);
            ObservableCollection<PdfSettings> PDFSetting = new ObservableCollection<PdfSettings>();

            for (int i = 0; i < UserTable.Rows.Count; i++)
            {

                // brightness is parsed as a double and then rounded with Convert.ToInt32, which
                // uses banker's rounding: 2.5 becomes 2 and 3.5 becomes 4. Unlike the note loop,
                // there is no per-row catch here, so a bad value throws out of the method.
                int brightness = Convert.ToInt32(Convert.ToDouble(UserTable.Rows[i]["brightness"].ToString()));
                string pdfView = UserTable.Rows[i]["pdfView"].ToString();
                string coverView = UserTable.Rows[i]["coverView"].ToString();
                string pageView = UserTable.Rows[i]["pageView"].ToString();

                PDFSetting.Add(new PdfSettings { brightness = brightness, pdfView = pdfView, coverView = coverView, pageView = pageView, });
            }
            UserTable.Dispose();
            return PDFSetting;
        }
        #endregion

        #region PUBLISHER
        public void bsGetPublisherDetails(string siteId)
        {
            // siteId is concatenated unquoted, so it must be a numeric string to form valid SQL.
            string query = "SELECT site_id,site_url,site_logo FROM ioffline_sites_master WHERE site_logo LIKE '%http://%' AND site_id = "+ siteId;
            DataTable dt = DBManager.Instance.returnDataTable(query);
            if (dt.Rows.Count > 0)
            {
                PublisherLogoDownloadManager.Instance.addMultiple(ref dt);
                
            }
        }

        #endregion

        #region BOOKSHELF
        /// <summary>
        /// Stamps the current time, converted by DateConversion, into lastread_date for this book
        /// on this site. user_id is not part of the match, so every user's row for the book is
        /// updated.
        /// </summary>
        public void bsUpdateLastRead(long dams_id, long site_ID)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            // Once lastread_date is non-zero, the row is counted by BSGetReadingNowCount.
            sqlite_cmd.CommandText = "update ioffline_site_user_book set lastread_date='" + DateConversion.Instance.convertDate(DateTime.Now.ToString()).ToString() + "'  WHERE dams_id=" + dams_id.ToString() + " AND site_id=" + site_ID.ToString() + ";";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
        /// <summary>
        /// Counts distinct site, user and book combinations whose lastread_date is not 0.
        /// bsinsertuserBooks starts that column at "0", and bsUpdateLastRead replaces it with a
        /// timestamp.
        /// </summary>
        public int BSGetReadingNowCount()
        {
            string query = "select distinct site_id,user_id,dams_id from ioffline_site_user_book where lastread_date!=0 ;";
            DataTable dt = DBManager.Instance.returnDataTable(query);
            // A null table yields 0 instead of throwing.
            if (dt != null)
                return dt.Rows.Count;
            return 0;
        }
        public int BSGetDowloadedBooksCount()
        {
            // Paused and in-progress downloads are counted together with completed ones; each
            // status value is placed in its own quoted literal.
            string query = "select distinct site_id,user_id,dams_id from ioffline_site_user_book where download_status IN ('" + BookDownloadStatus.DOWNLOAD_COMPLETE.Value + "','" + BookDownloadStatus.DOWNLOADING.Value + "','" + BookDownloadStatus.PAUSED.Value + "');";
            DataTable dt = DBManager.Instance.returnDataTable(query);
            if (dt != null)
                return dt.Rows.Count;
            return 0;
        }
        public int BSGetVideoBookCount()
        {
            // isVideoBook is compared with the exact text 'YES' (== is equality in SQLite). Rows
            // inserted by bsinsertuserBooks start as "NO" and are not counted until that column
            // changes.
            string query = "select distinct site_id,user_id,dams_id from ioffline_site_user_book where isVideoBook=='YES';";
            DataTable dt = DBManager.Instance.returnDataTable(query);
            if (dt != null)
                return dt.Rows.Count;
            return 0;
        }

        /// <summary>
        /// Adds a book to a shelf unless the same shelf, book, site and user combination is already
        /// stored. Returns false for a duplicate without writing anything, and true once the insert
        /// has been issued.
        /// </summary>
        public bool bsUpdateShelfBooks(AddShlefModel itemShelfModel, BSBookModel itemBookModel)
        {

            // The ids are concatenated unquoted, so they must be numeric for the duplicate check
            // to run.
            string sqlSelect = "SELECT * FROM addshelf_books where shelf_id=" + itemShelfModel.AddShelfId + " AND dams_id=" + itemBookModel.dams_id + " AND site_id=" + itemBookModel.site_id + " AND user_id=" + itemBookModel.user_id;
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(sqlSelect);
            if (dt.Rows.Count > 0)
            {
                dt.Dispose();
                return false;
            }
            else
            {
                SQLiteCommand sqlite_cmd = new SQLiteCommand();
                sqlite_cmd.CommandText = "INSERT INTO addshelf_books(shelf_id,dams_id,site_id,user_id) VALUES(@p1,@p2,@p3,@p4)";
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p1", itemShelfModel.AddShelfId));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p2", itemBookModel.dams_id));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p3", itemBookModel.site_id));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p4", itemBookModel.user_id));
                DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
                sqlite_cmd.Dispose();
                return true;
            }
        }
        #endregion

        #region PUBLISHER LIST
        /// <summary>
        /// Returns the whole publisher_list table; the caller receives the DataTable and decides
        /// when to dispose it.
        /// </summary>
        public DataTable bsGetPublisherList()
        {
            string query = "SELECT * FROM publisher_list";
            return DBManager.Instance.returnDataTable(query);
        }
        /// <summary>
        /// The local date decides between updating and inserting. A local date above 0 overwrites
        /// last_sync_date on every row; otherwise a first row is inserted. Example: local 0 and
        /// server 1700 inserts 1700, and a later call with local 1700 and server 1800 sets it to
        /// 1800. publisher_List and publisher_list name the same table, because SQLite table names
        /// are case-insensitive.
        /// </summary>
        public void bsupdatePublisherList(long localPublisherListXml_Date, long ServerPublisherListXml_Date)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            if (localPublisherListXml_Date > 0)
            {
                sqlite_cmd.CommandText = "Update publisher_List set last_sync_date=" + ServerPublisherListXml_Date.ToString() + ";";
            }
            else
            {
                sqlite_cmd.CommandText = "INSERT INTO publisher_List ( last_sync_date)VALUES(" + ServerPublisherListXml_Date.ToString() + ");";
            }
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
        #endregion

        #region SITE MASTER
        /// <summary>
        /// Writes only the caller's timeStamp string as the site's last_sync_date; bsGetSyncDate
        /// reads the value back.
        /// </summary>
        public void bsupdateSyncDate(string siteID, string timeStamp)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            long timestampLong = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            sqlite_cmd.CommandText = "update ioffline_sites_master set last_sync_date=@timeStamp where  site_id=@siteID;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@timeStamp", Convert.ToString(timeStamp)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@siteID", Convert.ToString(siteID)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Updates the applyrule, owning user and subscription end date of one book on one site,
        /// matched by the siteID and BID entries of the hashtable; every user's row for that book
        /// and site changes. A missing key becomes an empty string through Convert.ToString(null),
        /// so it matches or writes "" rather than NULL.
        /// </summary>
        public void bsUpdateCpUsertype(Hashtable data)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            long timestampLong = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            sqlite_cmd.CommandText = "update ioffline_site_user_book set applyrule=@applyrule, user_id=@userID, subscription_end_date=@subEndDate where  site_id=@siteID AND dams_id=@BID;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@applyrule", Convert.ToString(data["applyrule"])));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@userID", Convert.ToString(data["userID"])));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@subEndDate", Convert.ToString(data["subEndDate"])));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@siteID", Convert.ToString(data["siteID"])));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@BID", Convert.ToString(data["BID"])));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Returns the site's last_sync_date as text, or "0" when the site has no row, so an
        /// unknown site reads as never synced. A stored NULL date comes back as an empty string,
        /// not "0".
        /// </summary>
        public string bsGetSyncDate(string siteID)
        {

            // siteID is quoted here, while bsupdateSyncDate binds it as a text parameter.
            string query = "select last_sync_date from ioffline_sites_master where  site_id='" + siteID + "';";
            DataTable dt = DBManager.Instance.returnDataTable(query);
            if (dt.Rows.Count > 0)
                return dt.Rows[0]["last_sync_date"].ToString();
            return "0";
        }
        #endregion

        #region BOOK LIST
        /// <summary>
        /// Returns the dams_id and site_id of every catalogue book stored for the site. siteID goes
        /// into the SQL unquoted and must be numeric.
        /// </summary>
        public DataTable bsGetAccountBooks(string siteID)
        {
            string query = "SELECT dams_id,site_id FROM ioffline_book WHERE site_id=" + siteID + ";";
            return DBManager.Instance.returnDataTable(query);
        }
        /// <summary>
        /// Existence check on ioffline_book: an empty table means this book is not stored for that
        /// site.
        /// </summary>
        public DataTable bschkBookExists(string dams_id, string siteID)
        {
            string query = "SELECT dams_id,site_id FROM ioffline_book WHERE dams_id=" + dams_id + " AND site_id=" + siteID + ";";
            return DBManager.Instance.returnDataTable(query);
        }
        #endregion

        #region CP ACCOUNT
        /// <summary>
        /// Returns matching account rows. institution_id is compared as quoted text, while site_id
        /// is unquoted.
        /// </summary>
        public DataTable bsCPAccountExists(string siteID, string instId)
        {
            string query = "SELECT site_id,institution_id FROM ioffline_user WHERE site_id=" + siteID + " AND institution_id='" + instId + "';";
            return DBManager.Instance.returnDataTable(query);
        }

        /// <summary>
        /// Returns every user's row for this book on this site and writes the query text to the
        /// console.
        /// </summary>
        public DataTable getExistingCPBook(string siteID, string dams_id)
        {
            string query = "SELECT * FROM ioffline_site_user_book WHERE site_id=" + siteID + " AND dams_id=" + dams_id + ";";
            System.Console.WriteLine("sql "+query);
            return DBManager.Instance.returnDataTable(query);
        }

        #endregion
        /// <summary>
        /// Looks the book up by dams_id alone, across every site in ioffline_book.
        /// </summary>
        public DataTable bscheckCPBook1(string dams_id)
        {
            string query;
            query = "SELECT dams_id FROM ioffline_book WHERE dams_id='" + dams_id + "';";
            return DBManager.Instance.returnDataTable(query);
        }
        /// <summary>
        /// Returns every user-book row for this dams_id on any site and for any user. The selected
        /// columns are enough to tell the rows apart by file format, rule and institution.
        /// </summary>
        public DataTable bscheckCPBook(string dams_id)
        {
            string query;
            query = "SELECT site_id, user_id, dams_id, fileformat, applyrule, institution_id FROM ioffline_site_user_book WHERE dams_id='" + dams_id + "';";
            System.Console.WriteLine("sql " + query);
            return DBManager.Instance.returnDataTable(query);
        }

        /// <summary>
        /// Returns the user-book row for this exact site, user and book. An empty table means that
        /// user has no record of the book on that site.
        /// </summary>
        public DataTable bscheckBook(string dams_id, string siteID, string userID, int acountType, int institutionId)
        {
            string query;
            query = "SELECT site_id, user_id, dams_id FROM ioffline_site_user_book WHERE site_id=" + siteID + " AND user_id='" + userID + "' AND dams_id='" + dams_id + "';";
            System.Console.WriteLine("sql " + query);
            return DBManager.Instance.returnDataTable(query);

        }

        /// <summary>
        /// Inserts or replaces the catalogue row for a book from a hashtable of server fields. BID
        /// fills both dams_id and product_id, and ProductCode fills both ISBN columns. small_desc,
        /// edition, bookimage, encryption_version, tocpath and md5_value start empty, while
        /// updated_date and site_rating_summary start at "0". INSERT OR REPLACE overwrites any
        /// existing row that collides on a unique key instead of adding a second one.
        /// </summary>
        public void bsinsertBookToTable(Hashtable data)
        {

            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            // Any exception while building or running the insert is caught here, so the caller
            // gets no signal and no row is written.
            try
            {
                sqlite_cmd.CommandText = "INSERT OR REPLACE INTO ioffline_book(dams_id,site_id,product_id,title,subtitle,small_desc,main_desc,published_date,edition,ISBN10,ISBN13,bookimage,updated_date,site_rating_summary,encryption_version,tocpath,md5_value,author_name,By,CP,product_url) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21);";
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p1", data["BID"]));//dams_id
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p2", data["siteID"]));//siteid
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p3", data["BID"]));//productid
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p4", data["BookName"]));//title
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p5", data["SortTitleName"]));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p6", ""));//small_desc
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p7", data["Desc"]));//main_desc
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p8", data["published_date"]));
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p9", ""));//edition
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p10", data["ProductCode"]));//ISBN10
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p11", data["ProductCode"]));//ISBN13
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p12", ""));//bookimage
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p13", "0"));//updated_date
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p14", "0"));//site_rating_summary
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p15", ""));//encryption_version
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p16", ""));//tocpath
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p17", ""));//md5_value
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p18", data["author"]));//author_name
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p19", data["By"]));//By
                // A missing CP key is stored as false rather than as a null parameter, because
                // Hashtable returns null for an absent key.
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p20", (data["CP"] == null) ? false : data["CP"]));//cp
                sqlite_cmd.Parameters.Add(new SQLiteParameter("@p21", data["product_url"]));//product_url
                System.Console.WriteLine(sqlite_cmd.CommandText);
                DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
                sqlite_cmd.Dispose();
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Inserts the per-user record for a book. download_date, download_percent, lastread_date,
        /// lastread_page, read_count, expiry_date, filesize and lastread_chapter start at "0". Site
        /// status is "Active", brightness is the default and isVideoBook is "NO". Status,
        /// subscription dates, format, institution, key, rule, page count and CP file path come
        /// from the hashtable. There is no existence check here; bscheckBook can tell whether the
        /// row is already present.
        /// </summary>
        public void bsinsertuserBooks(Hashtable data)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "INSERT INTO ioffline_site_user_book(site_id,user_id,dams_id,download_date,download_percent,download_status,lastread_date,lastread_page,read_count,bookthumbnailimage,download_site_status,subscription_start_date,subscription_end_date,expiry_date,fileformat,institution_id,decryption_key,applyrule,filesize,no_of_pages,lastread_chapter,BrightnessLevel,CPFilePath,isVideoBook) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24);";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p1", data["siteID"]));//siteid
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p2", data["userID"]));//user_id
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p3", data["BID"]));//dams_id
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p4", "0"));//download_date
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));//download_percent
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p6", data["download_status"]));//download_status
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p7", "0"));//last_read_date
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p8", "0"));//last_readpage
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));//readcount
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p10", data["ThumbImageURL"]));//bookthumbnailimage
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p11", "Active"));//download_site_status
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p12", data["tempStartDate"]));//subscription_start_date
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p13", data["tempExpiryDate"]));//subscription_end_date
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p14", "0"));//expirydate
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p15", data["BookFormat"]));//fileformat
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p16", data["institution_id"]));//institution_id
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p17", data["decryption_key"]));//decryption_key
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p18", data["applyrule"]));//applyrule
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p19", "0"));//filesize
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p20", data["no_of_pages"]));//no_of_pages
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p21", "0"));//lastreadchapter
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p22", BrightnessLevel.DefaultBrigthtness.Value));//brightness
            
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p23", data["book_path"]));//cp file path
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@p24", "NO"));//video
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Removes one user's copy of a book. It may first delete the user row, then the site row,
        /// and always deletes that user's book row, followed by the catalogue row, shelf entries,
        /// copy status and print status for the book.
        /// </summary>
        public void removeBookFromTablet(String dams_id, String site_id, String user_id)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();

            string query1 = "SELECT * FROM ioffline_site_user_book WHERE user_id='" + user_id + "' and site_id ='" + site_id + "';";
            DataTable dt = DBManager.Instance.returnDataTable(query1);
            string query2 = "SELECT user_id FROM ioffline_user where site_id='" + site_id + "'";
            DataTable acountlist = DBManager.Instance.returnDataTable(query2);
            // Both counts are taken before any delete, so the book being removed is still
            // included. A count of 1 or less therefore means this is the user's last book on the
            // site. Example: 1 row deletes the user, while 3 rows keep it.
            if (dt.Rows.Count <= 1)
            {
                sqlite_cmd.CommandText = "delete from ioffline_user where user_id = '" + user_id + "';";
                DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            }
            // The site row is deleted only when the user is losing their last book and no more
            // than one account is registered for the site.
            if (dt.Rows.Count <= 1 && acountlist.Rows.Count <= 1)
            {
                sqlite_cmd.CommandText = "delete from ioffline_sites_master where site_id = '" + site_id + "';";
                DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            }


            query1 = "SELECT * FROM ioffline_book where site_id = '" + site_id + "' and dams_id = '" + dams_id + "';";
            DataTable dt1 = DBManager.Instance.returnDataTable(query1);
            // Only this first delete filters on user_id. The catalogue, shelf and copy-status
            // deletes after it apply to the book on this site for every user, and
            // ioffline_PrintStatus is matched on the book id alone.
            sqlite_cmd.CommandText = "delete from ioffline_site_user_book where site_id = '" + site_id + "' and dams_id = '" + dams_id + "' and user_id='" + user_id + "';";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.CommandText = "delete from ioffline_book where site_id = '" + site_id + "' and dams_id = '" + dams_id + "';";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.CommandText = "delete from addshelf_books where site_id = '" + site_id + "' and dams_id = '" + dams_id + "';";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.CommandText = "delete from ioffline_CopyStatus where site_id = '" + site_id + "' and book_id = '" + dams_id + "';";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.CommandText = "delete from ioffline_PrintStatus where bookid = '" + dams_id + "';";
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
        }

        /// <summary>
        /// Writes the status p and the percentage per to the single user-book row matched on all
        /// five keys. applyrule and institution_id must equal the stored text exactly, or no row
        /// changes.
        /// </summary>
        public void downloadPauseUpdateStausInDB(string p, string per, string dams_id, long site_id, string user_id, string applyrule, string institution_id)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "UPDATE ioffline_site_user_book SET  download_status = @status,download_percent = @percent WHERE dams_id = @dams_id AND site_id = @site_id AND user_id = @user_id AND applyrule = @applyrule AND institution_id=@institution_id;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@status", Convert.ToString(p)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@percent", Convert.ToString(per)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@dams_id", Convert.ToString(dams_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@site_id", site_id));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@user_id", Convert.ToString(user_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@applyrule", Convert.ToString(applyrule)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@institution_id", Convert.ToString(institution_id)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Uses the same five-key match as downloadPauseUpdateStausInDB, but sets the status
        /// together with the caller's download date instead of a percentage.
        /// </summary>
        public void downloadQueueUpdateStausInDB(string p, string dams_id, long site_id, string user_id, string applyrule, string institution_id, long dwonload_date)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "UPDATE ioffline_site_user_book SET  download_status = @status , download_date = @download_date WHERE dams_id = @dams_id AND site_id = @site_id AND user_id = @user_id AND applyrule = @applyrule AND institution_id=@institution_id;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@status", Convert.ToString(p)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@download_date", dwonload_date));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@dams_id", Convert.ToString(dams_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@site_id", site_id));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@user_id", Convert.ToString(user_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@applyrule", Convert.ToString(applyrule)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@institution_id", Convert.ToString(institution_id)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// Sets the matched row to DOWNLOADING. That status is one of the three that
        /// BSGetDowloadedBooksCount includes, so from this point the book is counted there.
        /// </summary>
        public void downloadSetToDownloading(string dams_id, long site_id, string user_id, string applyrule, string institution_id)
        {
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "UPDATE ioffline_site_user_book SET download_status = '" + BookDownloadStatus.DOWNLOADING.Value + "'   WHERE dams_id=@dams_id AND site_id = @site_id AND user_id = @user_id AND applyrule = @applyrule AND institution_id=@institution_id;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@dams_id", Convert.ToString(dams_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@site_id", site_id));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@user_id", Convert.ToString(user_id)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@applyrule", Convert.ToString(applyrule)));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@institution_id", Convert.ToString(institution_id)));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }
    }

}

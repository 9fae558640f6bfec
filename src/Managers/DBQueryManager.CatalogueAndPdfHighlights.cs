/*
 * Reads and writes the reader's local SQLite tables for PDF bookmarks, the home-screen catalogue
 * (banners, categories, platform support, publishers), per-book and per-user print settings, and
 * PDF highlights. Reads go through DBManager.Instance.returnDataTable and writes through
 * DBManager.Instance.ExecuteQueryCommand. Row values come from the singletons GetBooksViewModel,
 * PrintModel, ReaderViewModel and OfflineModel, and OfflineModel.Instance.pub_SiteId scopes the
 * per-user queries to the current site. Most catalogue inserts only append, so callers pair them
 * with the matching delete first. Highlights are either removed outright or marked deleted, and
 * the GetDeleted methods later collect the server ids of marked rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Enum;
using System.Windows;
using System.Collections.ObjectModel;
using WinOfflineReader.Model;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {

        #region ..Get Selected PDF Bookmark..
        /// <summary>
        /// Builds a view-model list of the user's PDF bookmarks in the current site. It skips rows
        /// marked deleted by either dataStatus or deleteflag, and keeps only rows whose
        /// serverbookmarkid is '0'. No matching rows gives an empty collection, not null.
        /// </summary>
        public ObservableCollection<PDFBookmark> pdfGetOfflineBookmarkList(string uid)
            {
            // uid and the site id go through QuoteSqlText so a quote inside them cannot end the
            // SQL string literal early; the status value is concatenated as it is.
            string query = "SELECT * from ioffline_pdf_bookmark where userid='" + QuoteSqlText(uid) + "' and site_id='" + QuoteSqlText(OfflineModel.Instance.pub_SiteId) + "' and dataStatus!='" + SyncdataStatus.DELETE.Value + "' and deleteflag!= 'True' and serverbookmarkid= '0';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            ObservableCollection<PDFBookmark> myPDFBookmarkList = new ObservableCollection<PDFBookmark>();
            for (int i = 0; i < dtbl.Rows.Count; i++)
            {
                // The epoch is rebuilt for each row because AddSeconds returns a new value, and
                // createddate is read as seconds after local midnight of 1970-01-01. For example,
                // createddate "86400" gives 02-01-1970 once formatted as dd-MM-yyyy.
                DateTime currTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                // bookmarkid must fit the Int32 range, otherwise the conversion
                // throws and the whole list fails to load.
                int bookmarkid = Convert.ToInt32(dtbl.Rows[i]["bookmarkid"].ToString());
                string bookmarkpagenumber = dtbl.Rows[i]["bookmarkpagenumber"].ToString();
                string dams_id = dtbl.Rows[i]["damsid"].ToString();
                string serverbookmarktitle = dtbl.Rows[i]["serverbookmarktitle"].ToString();
                string deleteflag = dtbl.Rows[i]["deleteflag"].ToString();
                string flag = dtbl.Rows[i]["flag"].ToString();
                string createdDate = dtbl.Rows[i]["createddate"].ToString();
                string modifiedDate = dtbl.Rows[i]["modifieddate"].ToString();
                // Like bookmarkid, this must parse as an Int32; because of the query filter it
                // holds zero for every row returned.
                int serverbookmarkid = Convert.ToInt32(dtbl.Rows[i]["serverbookmarkid"].ToString());
                currTime = currTime.AddSeconds(Convert.ToDouble(createdDate.ToString()));

                // Privacy visibility comes from one global flag, so every bookmark in the list
                // gets the same value.
                Visibility privacyvalue = Visibility.Collapsed;
                if (OfflineModel.Instance.privacyEnabled)
                    privacyvalue = Visibility.Visible;
                else
                    privacyvalue = Visibility.Collapsed;

                dynamic PDFBookmrk = new PDFBookmark
                {
                    bookmarkid = bookmarkid,
                    PageNo = Convert.ToInt64(bookmarkpagenumber),
                    Date = currTime.ToString("dd-MM-yyyy"),
                    deleteflag = deleteflag,
                    flag = flag,
                    serverbookmarkid = serverbookmarkid,
                    serverbookmarktitle = serverbookmarktitle,
                    privacy = privacyvalue,
                    user_id = uid,
                    dams_id = dams_id,
                    site_id = OfflineModel.Instance.pub_SiteId
                };

                myPDFBookmarkList.Add(PDFBookmrk);
            }

            dtbl.Dispose();
            return myPDFBookmarkList;
            }
        #endregion

        #region ..Home Screen..

        /**
     * Home Screen-- Bookself
     */
        public DataTable BSGetBooksChecking()
        {
            // Returns last_sync_date for every publisher_list row; an empty table means no
            // publisher row exists yet.
            string sql = "SELECT last_sync_date FROM publisher_list;";
            return DBManager.Instance.returnDataTable(sql);
        }
        public void bsUpdateModifiedDate(String LastModified)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            // The UPDATE has no WHERE clause, so every publisher_list row receives the same
            // last_sync_date.
            objSQLiteCommand.CommandText = "update  publisher_list set last_sync_date=@p1";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(LastModified)));
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }
        /// <summary>
        /// Empties the banner table. BSInsertBanner only appends, so calling it without this first
        /// leaves duplicate banners.
        /// </summary>
        public void BSDeleteBanner()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            objSQLiteCommand.CommandText = "delete from ioffline_BSBanner";
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }
        public void BSInsertBanner()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            // One command object is reused for every banner. Parameters.Clear runs each pass so
            // the previous banner's values are not bound again. An empty BannerList inserts
            // nothing.
            for (int i = 0; i < GetBooksViewModel.Instance.BannerList.Count; i++)
            {

                objSQLiteCommand.CommandText = "INSERT INTO ioffline_BSBanner(accountId,enable,bannerId,bannerType,bannerURLPortrait,bannerURLLandscape)" +
                "VALUES(@p1,@p2,@p3,@p4,@p5,@p6)";
                objSQLiteCommand.Parameters.Clear();
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(GetBooksViewModel.Instance.BannerList[i].accountId)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(GetBooksViewModel.Instance.BannerList[i].enable)));
                // bannerId is bound as its own type, while the other columns are converted to
                // strings first.
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", GetBooksViewModel.Instance.BannerList[i].bannerId));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(GetBooksViewModel.Instance.BannerList[i].bannerType)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(GetBooksViewModel.Instance.BannerList[i].bannerURLPortrait)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(GetBooksViewModel.Instance.BannerList[i].bannerURLLandscape)));
                DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

            }
            objSQLiteCommand.Dispose();
        }
        public DataTable BSGetBannerList()
        {
            string sql = "SELECT * FROM ioffline_BSBanner;";
            return DBManager.Instance.returnDataTable(sql);
        }

        /// <summary>
        /// Empties the category table ahead of BSInsertCategory, which only appends.
        /// </summary>
        public void BSDeleteCategory()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            objSQLiteCommand.CommandText = "delete from ioffline_BSCategory";
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }
        public void BSInsertCategory()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            // Each CategoryList entry becomes one row, with every field bound as a string; the
            // cleared parameter list keeps rows from mixing.
            for (int i = 0; i < GetBooksViewModel.Instance.CategoryList.Count; i++)
            {

                objSQLiteCommand.CommandText = "INSERT INTO ioffline_BSCategory(categoryId,categoryLevel,categoryName,categoryDescription)" +
                "VALUES(@p1,@p2,@p3,@p4)";
                objSQLiteCommand.Parameters.Clear();
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(GetBooksViewModel.Instance.CategoryList[i].categoryId)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(GetBooksViewModel.Instance.CategoryList[i].categoryLevel)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(GetBooksViewModel.Instance.CategoryList[i].categoryName)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(GetBooksViewModel.Instance.CategoryList[i].categoryDescription)));
                DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

            }
            objSQLiteCommand.Dispose();
        }
        public DataTable BSGetCategory()
        {
            string sql = "SELECT * FROM ioffline_BSCategory;";
            return DBManager.Instance.returnDataTable(sql);
        }

        /// <summary>
        /// Empties the platform-support table ahead of BSInsertPlatformSupport, which only appends.
        /// </summary>
        public void BSDeletePlatforms()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            objSQLiteCommand.CommandText = "delete from ioffline_BSPlatformSupport";
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }
        public void BSInsertPlatformSupport()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            // One row per PlatformList entry. The ten flag columns map by name to @p1 through
            // @p10, so the column list and the parameter list must stay in step.
            for (int i = 0; i < GetBooksViewModel.Instance.PlatformList.Count; i++)
            {

                objSQLiteCommand.CommandText = "INSERT INTO ioffline_BSPlatformSupport(accountId,ws_tablet,ws_phone,an_tablet,an_phone,ap_tablet,ws_desktop,ap_phone,lx_desktop,ap_desktop)" +
                "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";
                objSQLiteCommand.Parameters.Clear();
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].accountId)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ws_tablet)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ws_phone)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].an_tablet)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].an_phone)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ap_tablet)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p7", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ws_desktop)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p8", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ap_phone)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p9", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].lx_desktop)));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p10", Convert.ToString(GetBooksViewModel.Instance.PlatformList[i].ap_desktop)));
                DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

            }
            objSQLiteCommand.Dispose();
        }

        /// <summary>
        /// Empties the publisher table. BSInsertPublisher does not need this because it updates
        /// existing accountIds in place.
        /// </summary>
        public void BSDeletePublisher()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            objSQLiteCommand.CommandText = "delete from ioffline_publishers";
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }


        public DataTable BSGetPlatforms()
        {

            string sql = "SELECT * FROM ioffline_BSPlatformSupport;";
            return DBManager.Instance.returnDataTable(sql);
        }

        /// <summary>
        /// Upserts each PublisherList entry by accountId: a lookup decides between INSERT and
        /// UPDATE, and both statements bind the same seven parameters. An exception for one
        /// publisher is swallowed, so the loop goes on with the next one and the failure stays
        /// silent.
        /// </summary>
        public void BSInsertPublisher()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            for (int i = 0; i < GetBooksViewModel.Instance.PublisherList.Count; i++)
            {
                try
                {
                    // The lookup runs as plain text through returnDataTable, with the id quoted by
                    // QuoteSqlText. The same command's text is then replaced by the INSERT or
                    // UPDATE.
                    objSQLiteCommand.CommandText = "SELECT accountId  FROM ioffline_publishers WHERE accountId ='" + QuoteSqlText(GetBooksViewModel.Instance.PublisherList[i].accountId) + "'";
                    if (DBManager.Instance.returnDataTable(objSQLiteCommand.CommandText).Rows.Count == 0)
                    {
                        objSQLiteCommand.CommandText = "INSERT INTO ioffline_publishers(accountId,accountName,logoUrl,portalUrl,categoryId,enable,description)" +
                            "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7)";
                    }
                    else
                    {
                        // accountId (@p1) is the key in the WHERE clause here, so the update never
                        // changes the id itself.
                        objSQLiteCommand.CommandText = "UPDATE ioffline_publishers SET accountName=@p2, logoUrl=@p3, portalUrl=@p4, categoryId= @p5, enable=@p6 , description=@p7 WHERE accountId=@p1";
                    }
                    objSQLiteCommand.Parameters.Clear();
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].accountId)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].accountName)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].logoUrl)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].portalUrl)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].categoryId)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].enable)));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p7", Convert.ToString(GetBooksViewModel.Instance.PublisherList[i].description)));
                    DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

                }
                catch (Exception)
                {
                }
            }
            objSQLiteCommand.Dispose();
        }
        public DataTable checkAccountLogin()
        {
            // Returns one row with column cnt. Zero means no site has been stored in
            // ioffline_sites_master.
            string sql = "SELECT count(*) as cnt FROM ioffline_sites_master;";
            return DBManager.Instance.returnDataTable(sql);
        }

        /**
        * Home Screen.. Get Publisher 
        */
        public DataTable BSGetGetPublisher()
        {
            string sql = "SELECT * FROM ioffline_publishers;";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Inserts one publisher directly and always leaves logoUrl as an empty string. Unlike
        /// BSInsertPublisher, it does not check for an existing accountId first.
        /// </summary>
        public void BSGetGetPublisherInsert(int pubId, string pubName, string pubUrl, string pubCatId, string pubEn, string desc)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            objSQLiteCommand.CommandText = "INSERT INTO ioffline_publishers(accountId,accountName,logoUrl,portalUrl,categoryId,enable,description)" +
            "VALUES(@p1,@p2,'',@p3,@p4,@p5,@p6)";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", pubId.ToString()));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", pubName));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", pubUrl));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", pubCatId));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", pubEn));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", desc));
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }

        #endregion

        public DataTable pdfPrintstatusExists(string bookId)
        {
            // Returns every print-status row for the book; an empty table means none is stored.
            string sql = "SELECT * FROM ioffline_printstatus WHERE bookId='" + QuoteSqlText(bookId) + "';";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Replaces the print settings of PrintModel.Instance.bookid. Deleting first keeps this
        /// method from adding a second row for the same book. The insert then binds all ten fields
        /// from PrintModel.
        /// </summary>
        public void pdfPrintstatusInsertOrReplace()
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();


            objSQLiteCommand.CommandText = "DELETE FROM ioffline_printstatus WHERE bookid=@p1";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(PrintModel.Instance.bookid)));
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            // Clearing is needed because the INSERT adds @p1 again; otherwise the old delete
            // parameter would stay on the command.
            objSQLiteCommand.Parameters.Clear();

            objSQLiteCommand.CommandText = "INSERT INTO ioffline_printstatus(bookid,printEnabled,watermarkText,watermarkTextSource,watermarkTextPosition,pageRangeType,pageRange,watermarkImage,watermarkImageName,watermarkImagePosition)"
                + "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)";

            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", PrintModel.Instance.bookid));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", PrintModel.Instance.printEnabled));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", PrintModel.Instance.watermarkText));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", PrintModel.Instance.watermarkTextSource));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", PrintModel.Instance.watermarkTextPosition));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", PrintModel.Instance.pageRangeType));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p7", PrintModel.Instance.pageRange));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p8", PrintModel.Instance.watermarkImage));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p9", PrintModel.Instance.watermarkImageName));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p10", PrintModel.Instance.watermarkImagePosition));

            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }

        /// <summary>
        /// Stores the same switch in two tables in two forms: ioffline_user gets bool.ToString
        /// ("True"/"False") and ioffline_sites_Configuration gets "on"/"off". For example, true
        /// writes "True" and then "on".
        /// </summary>
        public void pdfPrintStatusUserTableUpdate(string user_id, bool printstatus)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();

            objSQLiteCommand.CommandText = "update ioffline_user set print_enabled=@p1 where user_id=@p2;";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", printstatus.ToString()));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", user_id));
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

            // The default "off" is replaced only when printstatus is true.
            string printEnabled = "off";
            if (printstatus)
            {
                printEnabled = "on";
            }
            objSQLiteCommand.Parameters.Clear();
            objSQLiteCommand.CommandText = "update ioffline_sites_Configuration set print_enabled=@p1 where user_id=@p2;";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", printEnabled));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", user_id));
            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);

            objSQLiteCommand.Dispose();
        }

        public DataTable pdfPrintstatusUserTableExists(string user_id)
        {
            string sql = "SELECT print_enabled FROM ioffline_user WHERE user_id='" + QuoteSqlText(user_id) + "';";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Joins the user row with the book's print-status row with no join condition, so it
        /// returns both flags side by side. If either row is missing, the result is empty.
        /// </summary>
        public DataTable pdfPrintEnabled(string user_id, string bookId)
        {
            string sql = "SELECT u.print_enabled, sm.printEnabled FROM ioffline_user as u,ioffline_PrintStatus as sm WHERE sm.bookid = '" + QuoteSqlText(bookId) + "' AND u.user_id = '" + QuoteSqlText(user_id) + "';";
            return DBManager.Instance.returnDataTable(sql);
        }

        public DataTable getPDFNativeEncryption()
        {
            // Picks downloaded or expired books with fileformat '8' whose decryption_key is NULL
            // or empty, and returns their dams, site and user ids.
            string sql = "SELECT dams_id, site_id, user_id  FROM ioffline_site_user_book WHERE (download_status='" + BookDownloadStatus.DOWNLOAD_COMPLETE.Value + "' OR download_status='" + BookDownloadStatus.EXPIRED.Value + "') AND fileformat='8' AND ifnull(decryption_key, '') = '';";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Inserts one highlight, marked with type "H", into ioffline_pdf_notes. With isServerData
        /// the owner comes from the userId and damsId arguments, the site from OfflineModel and the
        /// server id from serverId. Otherwise it comes from the book open in ReaderViewModel, with
        /// server id "0". Any exception is written to the console and swallowed, so the caller
        /// cannot tell the insert failed.
        /// </summary>
        public void pdfAddHighlight(string page_no, string nextpage_no, string highlight_text, string color_code, string x1, string y1, string x2, string y2, string Page2_x1, string Page2_y1, string Page2_x2, string Page2_y2, string XFDFCoordinates = null, string userId = null, String damsId = null, String serverId = null, Boolean isServerData = false, string annotationid = null, string xfdf = null)
        {
            try
            {

                // Both createddate and modifieddate get this single value, so a new highlight
                // starts with equal dates.
                long todaysdate = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                SQLiteCommand objSQLiteCommand = new SQLiteCommand();


                // Parameters are bound by name, so they can be added in a different order from the
                // VALUES list; each name must still appear exactly once.
                objSQLiteCommand.CommandText = "INSERT INTO ioffline_pdf_notes(userid,damsid,site_id,notepagenumber,notenextpagenumber,notedescription,selectedtext,notewindowcolor,notetitle,notenumber,notexcoordinate,noteycoordinate,notex2coordinate,notey2coordinate,notepage2xcoordinate,notepage2ycoordinate,notepage2x2coordinate,notepage2y2coordinate,notepagewidth,createddate,modifieddate,servernoteid,servernotetitle,servernotedescription,flag,action_code,deleteflag,dataStatus,type,xfdfcoordinate)" +
                              "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22,@p23,@p24,@p25,@p26,@p27,@p28,@p29,@p30)";


                if (isServerData)
                {
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", userId));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", damsId));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", OfflineModel.Instance.pub_SiteId));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p22", serverId));
                }
                else
                {
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", ReaderViewModel.Instance.Book.user_id));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", ReaderViewModel.Instance.Book.dams_id));
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", ReaderViewModel.Instance.Book.site_id));
                    // A server id of "0" marks a highlight that exists only locally;
                    // pdfEditHighlightColor uses this to choose its update.
                    objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p22", "0"));
                }
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", page_no)); // notepagenumber
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", nextpage_no));// notenextpagenumber
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p6", ""));// notedescription
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p7", highlight_text));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p8", color_code));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p9", ""));// notetitle
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p10", "0"));// notenumber
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p11", x1)); // notexcoordinate
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p12", y1));// noteycoordinate
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p13", x2));// notex2coordinate
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p14", y2));// notey2coordinate
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p15", Page2_x1));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p16", Page2_y1));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p17", Page2_x2));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p18", Page2_y2));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p19", "0"));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p20", todaysdate));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p21", todaysdate));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p23", annotationid)); // servernotetitle
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p24", xfdf));// servernotedescription
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p25", ""));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p26", ""));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p27", ""));
                // New highlights start with dataStatus SyncdataStatus.OFF, and their flag,
                // action_code and deleteflag are empty.
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p28", SyncdataStatus.OFF.Value));

                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p29", "H"));
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p30", XFDFCoordinates));

                DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
                objSQLiteCommand.Dispose();
            }
            catch (Exception exe)
            {
                Console.WriteLine("Message :-56-: " + exe.ToString());
            }
        }
        /// <summary>
        /// Despite the name, this marks the note deleted rather than editing it. It sets deleteflag
        /// to "True" and dataStatus to DELETE and refreshes modifieddate. The row stays in the
        /// table, so GetDeletedPdfAnnotations can still report its server id.
        /// </summary>
        public void pdfEditHighlight(long noteid)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();

            objSQLiteCommand.CommandText = "update ioffline_pdf_notes set modifieddate='" + (DateConversion.Instance.convertDate(DateTime.Now.ToString())).ToString() + "',deleteflag='" + (true.ToString()) + "',dataStatus='" + SyncdataStatus.DELETE.Value + "' where noteid='" + noteid.ToString() + "';";

            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }


        /// <summary>
        /// Rewrites only the second-page end of a highlight: notenextpagenumber and the four
        /// notepage2 coordinates. The first-page coordinates are left as they are. Arguments map
        /// x1→notepage2xcoordinate, y1→notepage2ycoordinate, x2→notepage2x2coordinate and
        /// y2→notepage2y2coordinate.
        /// </summary>
        public void pdfEditHighlightRange(long noteid, string x1, string y1, string x2, string y2, string page_no)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();

            objSQLiteCommand.CommandText = "update ioffline_pdf_notes set notenextpagenumber=@p1,notepage2x2coordinate=@p2, notepage2y2coordinate =@p3,notepage2xcoordinate=@p4, notepage2ycoordinate =@p5 where noteid='" + noteid.ToString() + "';";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", page_no));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", x2));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p3", y2));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p4", x1));
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p5", y1));

            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }

        public void pdfEditHighlightColor(long noteid, string color_code, string xfdf = "")
        {
            string query = "SELECT servernoteid from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);

            SQLiteCommand objSQLiteCommand = new SQLiteCommand();
            // An unknown noteid returns no rows, so Rows[0] throws. A servernoteid that is not an
            // Int32 makes the conversion throw.
            if (Convert.ToInt32(dtbl.Rows[0]["servernoteid"].ToString()) > 0)
            {
                objSQLiteCommand.CommandText = "update ioffline_pdf_notes set modifieddate='" + (DateConversion.Instance.convertDate(DateTime.Now.ToString())).ToString() + "',notewindowcolor=@p1,dataStatus='" + SyncdataStatus.UPDATE.Value + "' ,xfdfcoordinate=@p2  where noteid='" + noteid.ToString() + "';";
                objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(xfdf)));
            }
            else
                objSQLiteCommand.CommandText = "update ioffline_pdf_notes set modifieddate='" + (DateConversion.Instance.convertDate(DateTime.Now.ToString())).ToString() + "',notewindowcolor=@p1 where noteid='" + noteid.ToString() + "';";
            objSQLiteCommand.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(color_code)));

            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }

        /// <summary>
        /// Removes every note for the user in the current site for good, not by flag. The statement
        /// runs through returnDataTable and the returned table is discarded.
        /// </summary>
        public void DeleteAllPdfAnnotations(string uid)
        {
            string query = "DELETE FROM ioffline_pdf_Notes where userid='" + QuoteSqlText(uid) + "' and site_id='" + QuoteSqlText(OfflineModel.Instance.pub_SiteId) + "';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            dtbl.Dispose();
        }

        /// <summary>
        /// Collects servernoteid from the user's notes in the current site that have deleteflag
        /// 'True' and dataStatus 'delete'. A value that does not parse as an Int32 is skipped by
        /// the empty catch. Notes marked deleted before they got a server id add 0 to the list.
        /// </summary>
        public List<int> GetDeletedPdfAnnotations(string uid)
        {
            List<int> returnValue = new List<int>();
            string query = "SELECT * from ioffline_pdf_Notes where userid='" + QuoteSqlText(uid) + "' and site_id='" + QuoteSqlText(OfflineModel.Instance.pub_SiteId) + "' and deleteflag= 'True' and dataStatus= 'delete';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            for (int i = 0; i < dtbl.Rows.Count; i++)
            {
                try
                {
                    int serverAnnotationId = Convert.ToInt32(dtbl.Rows[i]["servernoteid"].ToString());
                    returnValue.Add(serverAnnotationId);
                }
                catch (Exception)
                {

                }
            }
            return returnValue;
        }

        /// <summary>
        /// Same collection for PDF bookmarks, using serverbookmarkid; rows that cannot be parsed
        /// are skipped.
        /// </summary>
        public List<int> GetDeletedPdfBookmarks(string uid)
        {
            List<int> returnValue = new List<int>();
            string query = "SELECT * from ioffline_pdf_bookmark where userid='" + QuoteSqlText(uid) + "' and site_id='" + QuoteSqlText(OfflineModel.Instance.pub_SiteId) + "' and deleteflag= 'True' and dataStatus= 'delete';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            for (int i = 0; i < dtbl.Rows.Count; i++)
            {
                try
                {
                    int serverAnnotationId = Convert.ToInt32(dtbl.Rows[i]["serverbookmarkid"].ToString());
                    returnValue.Add(serverAnnotationId);
                }
                catch (Exception)
                {

                }
            }
            return returnValue;
        }
        /// <summary>
        /// For EPUB bookmarks only dataStatus is checked; deleteflag plays no part in this filter.
        /// </summary>
        public List<int> GetDeletedEpubBookmarks(string uid)
        {
            List<int> returnValue = new List<int>();
            string query = "SELECT * from ioffline_epub_bookmark where userid='" + QuoteSqlText(uid) + "' and site_id='" + QuoteSqlText(OfflineModel.Instance.pub_SiteId) + "' and dataStatus= 'delete';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            for (int i = 0; i < dtbl.Rows.Count; i++)
            {
                try
                {
                    int serverAnnotationId = Convert.ToInt32(dtbl.Rows[i]["serverbookmarkid"].ToString());
                    returnValue.Add(serverAnnotationId);
                }
                catch (Exception)
                {

                }
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the note's stored color, or an empty string when no note has that id.
        /// </summary>
        public string pdfGetHighlightColor(long noteid)
        {
            string query = "SELECT notewindowcolor from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";
            DataTable dtbl = new DataTable();
            dtbl = DBManager.Instance.returnDataTable(query);
            string returnvalue = "";
            if (dtbl.Rows.Count > 0)
                returnvalue = dtbl.Rows[0]["notewindowcolor"].ToString();

            dtbl.Dispose();
            return returnvalue;
        }

        /// <summary>
        /// Removes the row for good, unlike pdfEditHighlight, so nothing about this note is left
        /// for GetDeletedPdfAnnotations.
        /// </summary>
        public void pdfDeleteHighlight(long noteid)
        {
            SQLiteCommand objSQLiteCommand = new SQLiteCommand();

            objSQLiteCommand.CommandText = "Delete from ioffline_pdf_notes where noteid='" + noteid.ToString() + "';";

            DBManager.Instance.ExecuteQueryCommand(objSQLiteCommand);
            objSQLiteCommand.Dispose();
        }

        /// <summary>
        /// Returns the largest noteid in the whole table across all users, not an id tied to a
        /// particular insert. On an empty table MAX gives one row holding NULL, and DBNull's
        /// ToString makes the result an empty string.
        /// </summary>
        public string pdfGetLastInsertedID()
        {
            string query = "SELECT max(noteid) as id from ioffline_pdf_notes;";
            DataTable dtbl = new DataTable();
            string id = "";
            dtbl = DBManager.Instance.returnDataTable(query);
            if (dtbl.Rows.Count > 0)
                id = dtbl.Rows[0]["id"].ToString();

            dtbl.Dispose();
            return id;
        }

        /// <summary>
        /// Converts the value to text and doubles each single quote, so it can sit inside a quoted
        /// SQL literal: it's becomes it''s. Convert.ToString on a null object gives an empty
        /// string.
        /// </summary>
        private static string QuoteSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}

/*
 * Reads the local SQLite shelf tables into BooksViewModel and stores or fetches reading positions,
 * expiry and removal counts, the Scholar sync date and unsynced EPUB bookmarks. The two shelf
 * lists go through bsGetBooksPage, which counts every match and then selects only the row window
 * between OfflineModel.Instance.booksFrom and booksTo. Rows from it and from bsGetBook pass
 * through bsReadBooks, which turns each into a BSBookModel and may write an expired or removed
 * status back through bsUpdateExpiryRemoveStatus. Shared state is read from OfflineModel.Instance
 * and ReaderViewModel.Instance.Book and written to BooksViewModel.Instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region BOOKSHELF

        /// <summary>
        /// Columns that bsUpdateData reads, over the aliases b, sub, u and sm.
        /// </summary>
        private const string bsBookColumns = "b.dams_id, b.site_id, ifnull(b.title,'')title, ifnull(b.main_desc,'')main_desc, ifnull(b.published_date,'0')published_date, ifnull(b.product_url,'')product_url, ifnull(b.edition,'')edition, ifnull(b.ISBN10,'')ISBN10, ifnull(b.ISBN13,'0')ISBN13, ifnull(sub.no_of_pages,0)no_of_pages, ifnull(sub.filesize,'0')filesize, ifnull(b.bookimage,'')bookimage, ifnull(b.author_name,'')author_name, ifnull(b.By,'')By, ifnull(b.preentitlementfileURL,'')preentitlementfileURL, b.CP, ifnull(sub.bookthumbnailimage,'')bookthumbnailimage, ifnull(sub.download_date,0)download_date, ifnull(sub.download_percent,0)download_percent, ifnull(sub.download_status,'')download_status, ifnull(sub.fileformat,'')fileformat, ifnull(sub.isVideoBook,'NO')isVideoBook, ifnull(sub.read_count,0)read_count, ifnull(sub.subscription_end_date,0)subscription_end_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, sub.insightsSite_id, sub.insightTenant_id, u.apikey, u.institutionName, u.entitlementEndPoint, u.portalSecEndPoint, u.deleteContent, u.deleteUserPersonalization, u.siteCode, sm.publishername, sm.site_url";

        /// <summary>
        /// The join of bsGetAllBooks: one row per book of each user on each site.
        /// </summary>
        private const string bsBookJoin = "FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE sm.site_id=u.site_id AND sm.site_id = sub.site_id AND sm.site_id = b.site_id AND u.user_id = sub.user_id AND u.user_id = sm.user_id AND b.dams_id = sub.dams_id";

        /// <summary>
        /// Lists one page (booksFrom to booksTo) of the books read at least once, and sets
        /// ReadingNowCount to all of them. sortQuery is an ORDER BY expression, as in bsGetAllBooks,
        /// and an empty one orders by title.
        /// </summary>
        public void bsGetReadNowBooks(string sortQuery)
        {
            System.Console.WriteLine("bsGetReadNowBooks");
            // Rows whose lastread_date is NULL are left out as well as those at 0, since a
            // comparison with NULL is never true in SQL.
            BooksViewModel.Instance.ReadingNowCount = bsGetBooksPage("sub.lastread_date!=0", sortQuery, "bsGetReadNowBooks");
        }

        /// <summary>
        /// Lists one page of the video books and sets VideoBookCount to all of them.
        /// </summary>
        public void bsGetVideoBooks(string sortQuery)
        {
            System.Console.WriteLine("bsGetVideoBooks");
            // The match is on the exact text 'YES'; a NULL isVideoBook is left out here, although
            // the column list shows it as 'NO'.
            BooksViewModel.Instance.VideoBookCount = bsGetBooksPage("sub.isVideoBook='YES'", sortQuery, "bsGetVideoBooks");
        }

        /// <summary>
        /// Puts the page of books matching filter into BookArrColl and returns how many match in
        /// all. filter and sortQuery are SQL text from this class and its callers; the page window
        /// goes in as parameters.
        /// </summary>
        private int bsGetBooksPage(string filter, string sortQuery, string caller)
        {
            // A null or empty sort falls back to the title, so ROW_NUMBER always has an ORDER BY.
            if (string.IsNullOrEmpty(sortQuery))
                sortQuery = "b.title";

            // The count uses the same join and filter but no window, so the returned number covers
            // every page, not just the one shown.
            DataTable dtBooks = QueryTable("SELECT COUNT(*) " + bsBookJoin + " AND " + filter + ";");
            // COUNT(*) yields one row; the guard only gives 0 if the table comes back empty.
            int count = dtBooks.Rows.Count > 0 ? Convert.ToInt32(dtBooks.Rows[0][0]) : 0;
            dtBooks.Dispose();

            // Rows are numbered in sort order and kept when booksFrom < rowvalue <= booksTo; with
            // booksFrom 20 and booksTo 40 that is rows 21 to 40, twenty books. The outer ORDER BY
            // rowvalue keeps the sort after the subquery.
            string query = "SELECT T.* FROM (SELECT DISTINCT ROW_NUMBER() OVER(ORDER BY " + sortQuery + ") AS Rowvalue, " + bsBookColumns + " " + bsBookJoin + " AND " + filter + " order by " + sortQuery + ")T Where rowvalue>@booksFrom and rowvalue<=@booksTo order by rowvalue;";
            dtBooks = QueryTable(query, new SQLiteParameter("@booksFrom", OfflineModel.Instance.booksFrom), new SQLiteParameter("@booksTo", OfflineModel.Instance.booksTo));
            // BookArrColl is replaced by this page before the table is disposed.
            bsUpdateData(dtBooks, caller);
            dtBooks.Dispose();
            return count;
        }

        /// <summary>
        /// The stored book with this dams_id, whatever page of the shelf is shown; null when none
        /// is stored.
        /// </summary>
        public BSBookModel bsGetBook(string damsId)
        {
            // No page window here; when the dams_id is stored for several users or sites,
            // FirstOrDefault keeps the first row SQLite returns.
            DataTable dt = QueryTable("SELECT " + bsBookColumns + " " + bsBookJoin + " AND b.dams_id=@damsId;", new SQLiteParameter("@damsId", damsId));
            // Going through bsReadBooks means this lookup can also mark the book expired or
            // removed in the database.
            BSBookModel book = bsReadBooks(dt, "bsGetBook").FirstOrDefault();
            dt.Dispose();
            return book;
        }

        /// <summary>
        /// Puts the books of a shelf query into BooksViewModel.BookArrColl.
        /// </summary>
        public void bsUpdateData(DataTable dt, string caller)
        {
            // The whole collection is replaced, so any view bound to the old one must rebind
            // through the property.
            BooksViewModel.Instance.BookArrColl = bsReadBooks(dt, caller);
        }

        /// <summary>
        /// Builds a BSBookModel for each row. Status, cover and expiry are worked out as in
        /// bsGetSearchAllBooks: a row whose subscription has ended is marked expired (removed when
        /// CP is set) in the database too, except for the three named readers. caller only goes
        /// to the log.
        /// </summary>
        private ObservableCollection<BSBookModel> bsReadBooks(DataTable dt, string caller)
        {
            Console.WriteLine("bsUpdateData <= " + caller);
            // The reference "now" is the recorded clock time, never earlier than today.
            DateTime newDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(Convert.ToDouble(systemTimeGet().ToString()));
            // systemTimeGet is read as seconds since 1970 in local time; a stored value of 0 gives
            // 1 Jan 1970, which is earlier than today, so today is used.
            if (DateTime.Compare(newDate, DateTime.Today) < 0)
                newDate = DateTime.Today;

            ObservableCollection<BSBookModel> model = new ObservableCollection<BSBookModel>();
            // One model per row, in the order of the table.
            for (int ind = 0; ind < dt.Rows.Count; ind++)
            {
                DataRow row = dt.Rows[ind];
                // A column the query did not select reads as empty.
                Func<string, string> col = name => dt.Columns.Contains(name) ? row[name].ToString() : "";

                // Authors stored as "A::B" are shown as "A,B"; with no author name the By column
                // is used and the display type switches to By.
                string authorDisp = AuthorDisplayTypes.Author.Value;
                string autherName = col("author_name").Replace("::", ",");
                if (autherName == "")
                {
                    autherName = col("By");
                    authorDisp = AuthorDisplayTypes.By.Value;
                }

                // Seconds since 1970 in local time; an end of 0 gives 1 Jan 1970, which is always
                // before newDate, so such a book enters the expiry branch below.
                Int64 expDate = col("subscription_end_date") == "" ? 0 : Convert.ToInt64(col("subscription_end_date"));
                DateTime expireDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(expDate);
                Int64 pDate = col("published_date") == "" ? 0 : Convert.ToInt64(col("published_date"));
                // A published date of 0 becomes "01 Jan 1970", with the month name in the current
                // culture.
                string yearOfPub = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(pDate).ToString("dd MMM yyyy");

                // Only plain digits convert; an ISBN written with hyphens or a trailing X becomes
                // 0.
                Int64 isbn10 = checkNumeric(col("ISBN10")) ? Convert.ToInt64(col("ISBN10")) : 0;
                Int64 isbn13 = checkNumeric(col("ISBN13")) ? Convert.ToInt64(col("ISBN13")) : 0;

                bool bisCPEnabled = false;
                try
                {
                    // Convert.ToBoolean accepts only "True" or "False" in any case; text such as
                    // "1" throws, is caught, and leaves CP false.
                    bisCPEnabled = col("CP") != "" && Convert.ToBoolean(col("CP"));
                }
                catch { }

                string damsId = col("dams_id");
                Int64 siteId = col("site_id") == "" ? 0 : Convert.ToInt64(col("site_id"));
                string userId = col("user_id");
                string dStatus = col("download_status");
                // Stored as a percentage, so 50 gives an opacity of 0.5; only the EXPIRED and
                // REMOVED branches keep this value.
                double downPercent = col("download_percent") == "" ? 0.0 : Convert.ToDouble(col("download_percent"));
                double down_val = downPercent / 100;
                string insti_id = col("institution_id");
                // The expiry text stays as the status only for completed downloads; every other
                // branch replaces it.
                string status = Properties.Resources.Expires_on + expireDate.ToString("yyyy MMM dd");
                string readerState = "";
                Brush forground = Brushes.Gray;
                // IPCReader leaves the reader state of books not yet downloaded empty.
                string notReadyState = OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value ? "" : BookDownloadStatus.DOWNLOADING.Value;

                // A completed book is drawn at full opacity.
                if (dStatus == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 1.0;
                }
                else if (dStatus == BookDownloadStatus.READY_TO_DOWNLOAD.Value)
                {
                    status = "";
                    readerState = notReadyState;
                    // Ready, paused and downloading books share notReadyState, so IPCReader shows
                    // no reader state for any of them.
                    down_val = 0.1;
                }
                else if (dStatus == BookDownloadStatus.PAUSE.Value)
                {
                    status = Properties.Resources.Pause;
                    readerState = notReadyState;
                    // Paused and downloading books both start at 0.4 opacity here.
                    down_val = 0.4;
                }
                else if (dStatus == BookDownloadStatus.DOWNLOADING.Value)
                {
                    status = Properties.Resources.Downloading;
                    readerState = notReadyState;
                    down_val = 0.4;
                }
                else if (dStatus == BookDownloadStatus.QUEUED.Value)
                {
                    // A queued book shows as ready to download.
                    status = "";
                    // Rewriting dStatus makes the model's download_status and the check further
                    // down treat a queued book exactly like a ready one; readerState stays empty.
                    dStatus = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                    down_val = 0.1;
                }
                else if (dStatus == BookDownloadStatus.EXPIRED.Value)
                {
                    // Expired and removed books are red and keep the opacity derived from their
                    // stored percentage.
                    forground = Brushes.Red;
                    status = Properties.Resources.Expired;
                    readerState = BookDownloadStatus.EXPIRED.Value;
                }
                else if (dStatus == BookDownloadStatus.REMOVED.Value)
                {
                    forground = Brushes.Red;
                    status = "removed";
                    readerState = BookDownloadStatus.REMOVED.Value;
                }
                else
                {
                    // Any other stored status, including an empty one, is shown as ready to
                    // download.
                    status = "";
                    dStatus = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                    readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 0.1;
                }

                // Codes other than "7" and "8" pass through unchanged.
                string book_Type = col("fileformat");
                // File formats are stored as codes: "7" is EPUB and "8" is PDF.
                if (book_Type == "7")
                    book_Type = BookType.EPUB.Value;
                else if (book_Type == "8")
                    book_Type = BookType.PDF.Value;

                // With no cover path, or the "@" placeholder, the cover is
                // documents/<app folder>/images/<site>-<user>-<dams>.jpg, else the no-cover image.
                string bookimage = col("bookimage");
                // The fallback path joins the user's documents folder, the application folder and
                // <site>-<user>-<dams>.jpg, for example images/12-u1-D9.jpg.
                if (string.IsNullOrEmpty(bookimage) || bookimage == "@")
                {
                    bookimage = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar
                        + OfflineModel.Instance.ApplicationFolder + "/images/" + siteId + "-" + userId + "-" + damsId + ".jpg";
                    if (!System.IO.File.Exists(bookimage))
                    {
                        // The no-cover image is read from the folder the application runs from.
                        bookimage = System.AppDomain.CurrentDomain.BaseDirectory + "/Images/large_nocover.jpg";
                    }
                }

                // This runs after the mapping above, so a downloading book at 60% ends with
                // download_percent 0.1 and opacity 0.1, not 0.4.
                if (dStatus == BookDownloadStatus.READY_TO_DOWNLOAD.Value || dStatus == BookDownloadStatus.DOWNLOADING.Value)
                {
                    downPercent = 0.1;
                    down_val = 0.1;
                }
                else if (dStatus == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    // download_percent is set to 1 here, not 100.
                    downPercent = 1;
                }

                // An end date on or after newDate makes the row gray, even if its stored status
                // was EXPIRED or REMOVED.
                if (!(expireDate < newDate))
                {
                    forground = Brushes.Gray;
                }
                else if (status != BookDownloadStatus.EXPIRED.Value
                        && status != BookDownloadStatus.REMOVED.Value
                        && OfflineModel.Instance.pub_Name != Properties.Resources.CYLATIX_Reader
                        && OfflineModel.Instance.pub_Name != Properties.Resources.TALVOVEX_ValviRen
                        && OfflineModel.Instance.pub_Name != Properties.Resources.zalleNor_Reader)
                {
                    // The test before this compares the display text in status, not dStatus. CP
                    // books become REMOVED and others EXPIRED, and writing that back means the
                    // next read takes the matching branch above.
                    status = bisCPEnabled ? BookDownloadStatus.REMOVED.Value : BookDownloadStatus.EXPIRED.Value;
                    forground = Brushes.Red;
                    bsUpdateExpiryRemoveStatus(status, siteId.ToString(), damsId, userId);
                }

                // image_opacity takes down_val and download_percent takes downPercent, both as
                // adjusted by the status steps above.
                model.Add(new BSBookModel
                {
                    cp = bisCPEnabled,
                    title = col("title"),
                    read_count = col("read_count") == "" ? 0 : Convert.ToInt32(col("read_count")),
                    author_name = autherName,
                    expiry_date = expDate,
                    published_date = Convert.ToInt32(pDate),
                    published_date_str = yearOfPub,
                    expiry = expireDate.ToString("yyyy MMM dd"),
                    edition = col("edition"),
                    ISBN13 = isbn13,
                    ISBN10 = isbn10,
                    dams_id = damsId,
                    bookimage = bookimage,
                    site_id = siteId,
                    user_id = userId,
                    download_status = dStatus,
                    fileformat = book_Type,
                    site_url = col("site_url"),
                    publishername = col("publishername"),
                    product_url = col("product_url"),
                    download_percent = downPercent,
                    status = status,
                    main_desc = col("main_desc"),
                    no_of_pages = col("no_of_pages") == "" ? 0 : Convert.ToInt16(col("no_of_pages")),
                    filesize = col("filesize"),
                    image_opacity = down_val,
                    applyrule = col("applyrule"),
                    institution_id = insti_id,
                    foreground = forground,
                    readerStatus = readerState,
                    author_disp_type = authorDisp,
                    imageUrl = col("bookthumbnailimage"),
                    download_date = col("download_date") == "" ? 0 : Convert.ToInt64(col("download_date")),
                    decryption_key = col("decryption_key"),
                    filepath = col("CPFilePath"),
                    isVideoBook = col("isVideoBook"),
                    apikey = col("apikey"),
                    deleteContent = col("deleteContent"),
                    deleteUserPersonalization = col("deleteUserPersonalization"),
                    entitlementEndPoint = col("entitlementEndPoint"),
                    institutionName = col("institutionName"),
                    preentitlementfileURL = col("preentitlementfileURL"),
                    portalSecEndPoint = col("portalSecEndPoint"),
                    siteCode = col("siteCode"),
                    insightsSiteId = col("insightsSite_id"),
                    insightTenantId = col("insightTenant_id"),
                });
            }
            // The collection is new for each call and is not tied to the DataTable, which the
            // caller disposes.
            return model;
        }

        /// <summary>
        /// True for digits only; an empty text is not numeric.
        /// </summary>
        public bool checkNumeric(string value)
        {
            // A null is treated like an empty text and is not numeric.
            if (string.IsNullOrEmpty(value))
                return false;
            foreach (char c in value)
            {
                // Only ASCII 0 to 9 pass, so "0012" is true, while "-5", " 12" and "1.0" are
                // false.
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The books marked expired, with the subscription end that bsUpdateStatus checks.
        /// </summary>
        public DataTable bsGetExpiredBooks()
        {
            // The caller owns the returned table and has to dispose of it.
            return QueryTable("SELECT site_id, dams_id, user_id, subscription_end_date FROM ioffline_site_user_book WHERE download_status=@status;", new SQLiteParameter("@status", BookDownloadStatus.EXPIRED.Value));
        }

        /// <summary>
        /// How many books are marked removed.
        /// </summary>
        public int bsGetRemovedBooks()
        {
            // The status is passed as a parameter, so it must equal the stored text exactly.
            DataTable dt = QueryTable("SELECT COUNT(*) FROM ioffline_site_user_book WHERE download_status=@status;", new SQLiteParameter("@status", BookDownloadStatus.REMOVED.Value));
            int count = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
            dt.Dispose();
            return count;
        }

        /// <summary>
        /// Stores the reading position of the open book (ReaderViewModel.Instance.Book).
        /// </summary>
        public void bsUpdateLastReadPage(int page_no, int chapter_no)
        {
            // Only an existing row for the open book is updated; if none matches, nothing is
            // written and no row is added.
            SQLiteCommand sqlite_cmd = new SQLiteCommand();
            sqlite_cmd.CommandText = "update ioffline_site_user_book set lastread_page=@page, lastread_chapter=@chapter WHERE dams_id=@damsid AND site_id=@siteid AND user_id=@userid;";
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@page", page_no));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@chapter", chapter_no));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@damsid", ReaderViewModel.Instance.Book.dams_id));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@siteid", ReaderViewModel.Instance.Book.site_id));
            sqlite_cmd.Parameters.Add(new SQLiteParameter("@userid", ReaderViewModel.Instance.Book.user_id));
            DBManager.Instance.ExecuteQueryCommand(sqlite_cmd);
            sqlite_cmd.Dispose();
        }

        /// <summary>
        /// The stored reading position: the page at index 0 and the chapter at index 1, both 0
        /// when the book has none.
        /// </summary>
        public List<int> bsGetLastRead(string siteid, string damsid, string userid)
        {
            // These zeros remain when no row matches.
            List<int> lastRead = new List<int> { 0, 0 };
            DataTable dt = QueryTable("SELECT ifnull(lastread_page,0)lastread_page, ifnull(lastread_chapter,0)lastread_chapter FROM ioffline_site_user_book WHERE dams_id=@damsid AND site_id=@siteid AND user_id=@userid;",
                new SQLiteParameter("@damsid", damsid), new SQLiteParameter("@siteid", siteid), new SQLiteParameter("@userid", userid));
            if (dt.Rows.Count > 0)
            {
                // The ifnull in the query turns stored NULLs into 0 before the conversion.
                lastRead[0] = Convert.ToInt32(dt.Rows[0]["lastread_page"]);
                lastRead[1] = Convert.ToInt32(dt.Rows[0]["lastread_chapter"]);
            }
            dt.Dispose();
            return lastRead;
        }

        #endregion

        #region SITE MASTER

        /// <summary>
        /// The site's stored Scholar sync date, as bsupdateSyncDate wrote it; "0" when the site is
        /// not stored.
        /// </summary>
        public string GetSyncdate_Scholar(string siteID)
        {
            // A missing site gives "0"; a stored NULL reads as the empty string, because DBNull
            // converts to "".
            DataTable dt = QueryTable("select last_sync_date from ioffline_sites_master where site_id=@siteID;", new SQLiteParameter("@siteID", siteID));
            string syncDate = dt.Rows.Count > 0 ? dt.Rows[0]["last_sync_date"].ToString() : "0";
            dt.Dispose();
            return syncDate;
        }

        #endregion

        #region EPUB BOOKMARK

        /// <summary>
        /// The EPUB bookmarks of this user and publisher site that exist only on this device: no
        /// server id and not deleted.
        /// </summary>
        public ObservableCollection<Bookmark> epubGetOfflineBookmarks(string uid)
        {
            // serverbookmarkid=0 picks bookmarks never synced; rows whose deleteflag or dataStatus
            // is NULL are also left out, as SQL comparisons with NULL fail.
            string query = "SELECT * from ioffline_epub_bookmark where userid=@userid and site_id=@siteid and dataStatus!=@deleted and deleteflag!='True' and serverbookmarkid=0;";
            // The site comes from OfflineModel.Instance.pub_SiteId, not from the caller, so only
            // the current publisher's bookmarks are returned.
            DataTable dt = QueryTable(query, new SQLiteParameter("@userid", uid), new SQLiteParameter("@siteid", OfflineModel.Instance.pub_SiteId), new SQLiteParameter("@deleted", SyncdataStatus.DELETE.Value));
            ObservableCollection<Bookmark> bookmarks = new ObservableCollection<Bookmark>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                // Empty or NULL chapter numbers and creation dates become 0; serverbookmarkid is
                // set to 0 to match the filter.
                bookmarks.Add(new Bookmark
                {
                    bookmarkid = Convert.ToInt32(row["bookmarkid"]),
                    userid = row["userid"].ToString(),
                    damsid = row["damsid"].ToString(),
                    site_id = Convert.ToInt64(row["site_id"]),
                    chapter_number = row["chapter_number"].ToString() == "" ? 0 : Convert.ToInt64(row["chapter_number"]),
                    bookmarktitle = row["bookmarktitle"].ToString(),
                    opf_id = row["opf_id"].ToString(),
                    act_bkmark = row["act_bkmark"].ToString(),
                    createddate = row["createddate"].ToString() == "" ? 0 : Convert.ToInt64(row["createddate"]),
                    serverbookmarkid = 0,
                    flag = row["flag"].ToString(),
                    deleteflag = row["deleteflag"].ToString(),
                    dataStatus = row["dataStatus"].ToString()
                });
            }
            // The rows are copied into the models first, so the table can be disposed before
            // returning.
            dt.Dispose();
            return bookmarks;
        }

        #endregion
    }
}

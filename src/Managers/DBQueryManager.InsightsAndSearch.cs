/*
 * Reads and writes the local SQLite store for insight events, the book search list, shelves, login
 * tokens and PDF highlights, always through DBManager.Instance. Insight events are inserted one
 * row at a time into Scholar_Insight and read back as whole tables. Callers can then delete them
 * by event_timestamp once they have handled them. bsGetSearchAllBooks joins the book, user-book,
 * user and site tables and turns each row into a BSBookModel with display status, cover opacity,
 * text color and cover path. It replaces BooksViewModel.Instance.SearchBooksColl with the result,
 * and it writes back an expired or removed status for subscriptions that have lapsed. The
 * remaining methods count a publisher's books, list a shelf's entries, update tokens and stored
 * file formats, and load PDF highlights that are waiting to be synced.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        internal void SetOfflineScholarInsightValue(ScholarInsightModel data)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "INSERT INTO Scholar_Insight(dams_id,site_id,user_id,event_name,event_timestamp, server_synced,insightsSite_id,insightTenant_id, fileFormat, ISBN, usertype, yearofpublication, institutionid, chaptertitle, sectiontitle, pagedisplaynumber, pagenumber, metrictype, searchkeyword, appUUID,sessionid, chaptercount)" +
                "VALUES ( @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19, @p20, @p21, @p22)";
            command.Parameters.Add(new SQLiteParameter("@p1", data.DamsId));
            command.Parameters.Add(new SQLiteParameter("@p2", data.SiteId));
            command.Parameters.Add(new SQLiteParameter("@p3", data.UserId));
            command.Parameters.Add(new SQLiteParameter("@p4", data.Event_type));
            command.Parameters.Add(new SQLiteParameter("@p5", data.EventTime));
            command.Parameters.Add(new SQLiteParameter("@p6", data.SeverSynced));
            command.Parameters.Add(new SQLiteParameter("@p7", data.Insight_SiteId));
            command.Parameters.Add(new SQLiteParameter("@p8", data.TenantId));
            command.Parameters.Add(new SQLiteParameter("@p9", data.FileFormat));
            command.Parameters.Add(new SQLiteParameter("@p10", data.Isbn));
            command.Parameters.Add(new SQLiteParameter("@p11", data.UserType));
            command.Parameters.Add(new SQLiteParameter("@p12", data.PublishDate));
            command.Parameters.Add(new SQLiteParameter("@p13", data.InstitutionId));
            command.Parameters.Add(new SQLiteParameter("@p14", data.ChapterTitle));
            command.Parameters.Add(new SQLiteParameter("@p15", data.SectitonTitle));
            command.Parameters.Add(new SQLiteParameter("@p16", data.PageDiplayNumber));
            command.Parameters.Add(new SQLiteParameter("@p17", data.PageNumber));
            command.Parameters.Add(new SQLiteParameter("@p18", data.MetricType));
            command.Parameters.Add(new SQLiteParameter("@p19", data.SearchKeyword));
            command.Parameters.Add(new SQLiteParameter("@p20", data.AppUUID));
            command.Parameters.Add(new SQLiteParameter("@p21", data.SessionID));
            command.Parameters.Add(new SQLiteParameter("@p22", data.ChapterCount));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }
        /// <summary>
        /// Reads the whole zallenor_Insight table with no filter or ordering. Rows leave this table
        /// only through deleteOfflineInsightRecord, keyed by their event_timestamp.
        /// </summary>
        internal DataTable getOfflineInsightValues()
        {
            string sql = "SELECT * FROM zallenor_Insight;";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Reads every row of Scholar_Insight, the table filled by SetOfflineScholarInsightValue,
        /// without filtering on server_synced. Rows stay in the table until
        /// deleteScholarOfflineInsightRecord removes them.
        /// </summary>
        internal DataTable getScholarInsightValues()
        {
            string sql = "SELECT * FROM Scholar_Insight;";
            return DBManager.Instance.returnDataTable(sql);
        }
        /// <summary>
        /// Deletes by event_timestamp alone, so all rows sharing that timestamp are removed
        /// together, not just one event. The argument is a long, so the SQL text only ever receives
        /// a number.
        /// </summary>
        internal void deleteOfflineInsightRecord(long val)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "delete from zallenor_Insight where event_timestamp = " + val.ToString() + ";";
            DBManager.Instance.ExecuteQueryCommand(command);
        }
        /// <summary>
        /// Works like deleteOfflineInsightRecord but targets Scholar_Insight; two events recorded
        /// with the same timestamp are deleted together.
        /// </summary>
        internal void deleteScholarOfflineInsightRecord(long val)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "delete from Scholar_Insight where event_timestamp = " + val.ToString() + ";";
            DBManager.Instance.ExecuteQueryCommand(command);
        }
        /// <summary>
        /// Rebuilds the search list from one join query: a book appears only if its site_id matches
        /// across all four tables and its user_id matches across the user, user-book and
        /// site-master rows. The ifnull defaults in the query turn most NULLs into '' or 0, so the
        /// ToString and Convert calls below usually see text or numbers rather than DBNull. Expiry
        /// is judged against a reference time computed once before the loop, and the finished
        /// collection replaces the view model's list at the end.
        /// </summary>
        public void bsGetSearchAllBooks()
        {
            Console.WriteLine("bsGetSearchAllBooks");
            string sql = "SELECT DISTINCT ifnull( b.dams_id,'0')dams_id, ifnull( b.site_id,'0')site_id, ifnull(b.product_id,'0')product_id, ifnull(b.title,'')title,ifnull(b.subtitle,'')subtitle, ifnull(b.small_desc,'')small_desc,ifnull(b.main_desc,'')main_desc, ifnull(b.published_date,'0')published_date, ifnull(b.product_url,'')product_url, ifnull(b.edition,'')edition, ifnull(b.ISBN10,'')ISBN10,ifnull(b.ISBN13,'0')ISBN13, ifnull(sub.no_of_pages,0)no_of_pages, ifnull(sub.filesize,'0')filesize, ifnull(b.bookimage,'')bookimage, ifnull(b.author_name,'')author_name, ifnull(b.By,'')By, ifnull(b.updated_date,'0')updated_date, ifnull(b.site_rating_summary,'')site_rating_summary, ifnull(b.encryption_version,'')encryption_version,ifnull(sub.filesize,'0')filesize,ifnull(b.tocpath,'')tocpath,ifnull(b.md5_value,'')md5_value, ifnull(b.preentitlementfileURL, '')preentitlementfileURL, ifnull(sub.bookthumbnailimage,'')bookthumbnailimage, ifnull( sub.download_date,0)download_date, ifnull( sub.download_percent,0)download_percent, ifnull( sub.download_status,'')download_status, ifnull( sub.download_site_status,'')download_site_status, ifnull( sub.lastread_date,0)lastread_date, ifnull( sub.fileformat,'')fileformat, ifnull( sub.isVideoBook,'NO')isVideoBook,sub.lastread_page,ifnull( sub.read_count,  0 )read_count, ifnull(sub.subscription_start_date,0), sub.insightsSite_id, sub.insightTenant_id, sub.subscription_end_date, sub.insightsSite_id, sub.insightTenant_id, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.apikey, u.institutionName, u.entitlementEndPoint, u.portalSecEndPoint, u.deleteContent, u.deleteUserPersonalization, u.siteCode, u.username, sm.publishername, sm.site_url,b.CP " +
         "FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm " +
         "WHERE sm.site_id=u.site_id  AND sm.site_id = sub.site_id AND sm.site_id = b.site_id AND u.user_id = sub.user_id AND u.user_id = sm.user_id AND b.dams_id = sub.dams_id";

            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(sql);

            // The reference time starts at the 1970 epoch in local kind and adds the seconds
            // returned by systemTimeGet(); for example, 86400 gives 2 Jan 1970 00:00. If that time
            // falls before midnight today it is raised to DateTime.Today, so expiry is never
            // judged against a date earlier than today.
            DateTime newDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
            newDate = newDate.AddSeconds(Convert.ToDouble(systemTimeGet().ToString()));

            if (DateTime.Compare(newDate, DateTime.Today) < 0)
            {
                newDate = DateTime.Today;
            }

            ObservableCollection<BSBookModel> model = new ObservableCollection<BSBookModel>();
            string yearOfPub;
            string authorDisp = "";
            string autherName;
            // The text color defaults to gray and is reset to gray for every row; it turns red in
            // the expired and removed branches or in the expiry check further down.
            SolidColorBrush forground = Brushes.Gray;
            for (int ind = 0; ind < dt.Rows.Count; ind++)
            {
                // Both dates start at the local epoch and are advanced by stored seconds, so a
                // stored 0 leaves them on 1 Jan 1970.
                DateTime expireDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                DateTime PubDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);

                string title = dt.Columns.Contains("title") == false ? "" : (dt.Rows[ind]["title"]).ToString();

                // The label defaults to Author. When author_name is empty, the By column is used
                // instead and the label switches to By. The "::" separators in author_name become
                // commas, so "A::B" is shown as "A,B".
                authorDisp = AuthorDisplayTypes.Author.Value;
                autherName = dt.Columns.Contains("author_name") == false ? "" : (dt.Rows[ind]["author_name"]).ToString().Replace("::", ",");
                forground = Brushes.Gray;
                if (autherName == "")
                {
                    autherName = dt.Columns.Contains("By") == false ? "" : (dt.Rows[ind]["By"]).ToString();
                    authorDisp = AuthorDisplayTypes.By.Value;
                }

                // subscription_end_date has no ifnull default in the query, so every row needs a
                // numeric value here. The raw seconds are kept as expiry_date on the model, and
                // the derived date drives both the expiry text and the lapse check.
                Int64 expDate = dt.Columns.Contains("subscription_end_date") == false ? Convert.ToInt64(0) : Convert.ToInt64(dt.Rows[ind]["subscription_end_date"]);
                expireDate = expireDate.AddSeconds(expDate);

                // published_date defaults to '0' in the query, and an empty string is also treated
                // as 0. For example, 0 is shown as "01 Jan 1970" and 86400 as "02 Jan 1970".
                Int64 pDate = dt.Columns.Contains("published_date") == false || dt.Rows[ind]["published_date"].ToString() == "" ? Convert.ToInt64(0) : Convert.ToInt64(dt.Rows[ind]["published_date"]);
                PubDate = PubDate.AddSeconds(pDate);
                yearOfPub = PubDate.ToString("dd MMM yyyy");

                string edition;
                if (dt.Columns.Contains("edition").ToString() == "")
                {
                    edition = "1";
                }
                else
                {
                    // The query's ifnull turns a NULL edition into an empty string, so the model
                    // receives "" rather than a null.
                    edition = (dt.Rows[ind]["edition"]).ToString();
                }

                // An ISBN is converted only when its text is non-empty and checkNumeric accepts
                // it; any other value leaves 0. ISBN13 already defaults to '0' in the query, and
                // the single & still evaluates both sides, but checkNumeric has run beforehand
                // anyway.
                Int64 isbn10 = 0;
                bool is_numeric = checkNumeric(dt.Rows[ind]["ISBN10"].ToString());
                if (dt.Rows[ind]["ISBN10"].ToString() != "" & is_numeric)
                {
                    isbn10 = dt.Columns.Contains("ISBN10") == false ? Convert.ToInt64(0) : Convert.ToInt64(dt.Rows[ind]["ISBN10"]);
                }

                Int64 isbn13 = 0;
                bool is_numeric13 = checkNumeric(dt.Rows[ind]["ISBN13"].ToString());
                if (dt.Rows[ind]["ISBN13"].ToString() != "" & is_numeric13)
                {
                    isbn13 = dt.Columns.Contains("ISBN13") == false ? Convert.ToInt64(0) : Convert.ToInt64(dt.Rows[ind]["ISBN13"]);
                }

                // Convert.ToBoolean on a string accepts only "True" or "False" in any letter case.
                // Any other text, such as "1", throws, and the empty catch leaves the flag false;
                // a DBNull prints as "" and also leaves it false.
                bool bisCPEnabled = false;
                try
                {
                    bisCPEnabled = dt.Columns.Contains("CP") && dt.Rows[ind]["CP"] != null && dt.Rows[ind]["CP"].ToString() != string.Empty ? Convert.ToBoolean(dt.Rows[ind]["CP"].ToString()) : false;
                }
                catch { }

                // The expiry text uses the "yyyy MMM dd" pattern, for example "1970 Jan 01", and
                // is shown both on its own and after the Expires_on prefix.
                string expiry = expireDate.ToString("yyyy MMM dd");
                string status = Properties.Resources.Expires_on + expireDate.ToString("yyyy MMM dd");

                string damsId = dt.Columns.Contains("dams_id") == false ? "" : (dt.Rows[ind]["dams_id"]).ToString();
                string bookimage = dt.Columns.Contains("bookimage") == false ? "" : (dt.Rows[ind]["bookimage"]).ToString();
                string bookthumbnailimage = dt.Columns.Contains("bookthumbnailimage") == false ? "" : (dt.Rows[ind]["bookthumbnailimage"]).ToString();
                Int64 siteId = dt.Columns.Contains("site_id") == false ? Convert.ToInt64(0) : Convert.ToInt64(dt.Rows[ind]["site_id"]);
                string userId = dt.Columns.Contains("user_id") == false ? "" : (dt.Rows[ind]["user_id"]).ToString();
                string dStatus = dt.Columns.Contains("download_status") == false ? "" : (dt.Rows[ind]["download_status"]).ToString();

                // down_val is the cover opacity. It starts as download_percent divided by 100, so
                // 40 gives 0.4, and the status branches below usually overwrite it.
                double downPercent = dt.Columns.Contains("download_percent") == false ? 0.0 : Convert.ToDouble(dt.Rows[ind]["download_percent"]);
                double down_val = downPercent / 100;
                string insti_id = dt.Columns.Contains("institution_id") == false ? "" : (dt.Rows[ind]["institution_id"]).ToString();
                string isVideo = dt.Columns.Contains("isVideoBook") == false ? "" : (dt.Rows[ind]["isVideoBook"]).ToString();

                string readerState = "";

                // Each branch sets the display status, readerState and opacity from the stored
                // download status: a completed download gets full opacity and the DOWNLOADING
                // reader state. Ready, paused and downloading books get an empty reader state when
                // the branding is IPCReader, and the DOWNLOADING state otherwise. Expired and
                // removed books are colored red.
                if (dStatus == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    status = Properties.Resources.Expires_on + expireDate.ToString("yyyy MMM dd");
                    readerState = BookDownloadStatus.DOWNLOADING.Value;

                    down_val = 1.0;
                }
                else if (dStatus == BookDownloadStatus.READY_TO_DOWNLOAD.Value)
                {
                    status = "";
                    if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
                        readerState = "";
                    else
                        readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 0.1;
                }
                else if (dStatus == BookDownloadStatus.PAUSE.Value)
                {
                    status = Properties.Resources.Pause;
                    readerState = "";
                    if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
                        readerState = "";
                    else
                        readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 0.4;

                }
                else if (dStatus == BookDownloadStatus.DOWNLOADING.Value)
                {
                    status = Properties.Resources.Downloading;
                    readerState = "";
                    if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
                        readerState = "";
                    else
                        readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 0.4;
                }
                else if (dStatus == BookDownloadStatus.QUEUED.Value)
                {
                    // A queued book that has an institution id other than "" or "0" is treated as
                    // ready to download with no status text; otherwise the status text becomes the
                    // QUEUED value. Both cases then end with an empty readerState and an opacity
                    // of 0.1.
                    if (insti_id != "" && insti_id != "0")
                    {
                        status = "";
                        dStatus = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                        readerState = BookDownloadStatus.DOWNLOADING.Value;
                        down_val = 0.1;
                    }
                    else
                    {
                        status = BookDownloadStatus.QUEUED.Value;
                    }
                    readerState = "";
                    down_val = 0.1;
                }
                else if (dStatus == BookDownloadStatus.EXPIRED.Value)
                {
                    // The EXPIRED and REMOVED branches leave down_val at download_percent / 100,
                    // because neither branch assigns it.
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
                    // Any other stored status, including an empty one, reaches the model as
                    // READY_TO_DOWNLOAD with opacity 0.1.
                    status = "";
                    dStatus = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                    readerState = BookDownloadStatus.DOWNLOADING.Value;
                    down_val = 0.1;
                }

                string applyRule = dt.Columns.Contains("applyrule") == false ? "" : (dt.Rows[ind]["applyrule"]).ToString();
                string book_Type = dt.Columns.Contains("fileformat") == false ? "" : (dt.Rows[ind]["fileformat"]).ToString();
                int readcnt = dt.Columns.Contains("read_count") == false ? 0 : Convert.ToInt32(dt.Rows[ind]["read_count"].ToString());
                // fileformat is stored as a numeric code: "7" becomes the EPUB name and "8" the
                // PDF name, and any other value passes through unchanged. updateBookFileFormat
                // writes these codes.
                if (book_Type == "7")
                {
                    book_Type = BookType.EPUB.Value;
                }
                else if (book_Type == "8")
                {
                    book_Type = BookType.PDF.Value;
                }
                string physical_url = dt.Columns.Contains("site_url") == false ? "" : (dt.Rows[ind]["site_url"]).ToString();
                string desc = dt.Columns.Contains("main_desc") == false ? "" : (dt.Rows[ind]["main_desc"]).ToString();
                string fileSize = dt.Columns.Contains("filesize") == false ? "" : (dt.Rows[ind]["filesize"]).ToString();
                string pubName = dt.Columns.Contains("publishername") == false ? "" : (dt.Rows[ind]["publishername"]).ToString();
                // Converting through Int16 means a page count above 32767 throws an
                // OverflowException, which ends the whole method rather than just this row.
                int no_of_pages = dt.Columns.Contains("no_of_pages") == false || dt.Rows[ind]["no_of_pages"] == null || dt.Rows[ind]["no_of_pages"].ToString() == "" ? 0 : Convert.ToInt16(dt.Rows[ind]["no_of_pages"]);
                Int64 dwnld_date = dt.Columns.Contains("download_date") == false ? 0 : Convert.ToInt64(dt.Rows[ind]["download_date"]);

                // The cover falls back to a local file when bookimage is null, empty or "@". The
                // path is built as the Personal folder, then ApplicationFolder, then
                // images/{siteId}-{userId}-{damsId}.jpg; for example, site 5, user "u1" and dams
                // "d9" give ".../images/5-u1-d9.jpg". If that file does not exist, the bundled
                // large_nocover.jpg under the application base directory is used.
                if (!(!string.IsNullOrEmpty(bookimage) && bookimage != "") || bookimage == "@")
                {
                    bookimage = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar
                        + OfflineModel.Instance.ApplicationFolder + "/images/" + siteId + "-" + userId + "-" + damsId + ".jpg";
                    if (!System.IO.File.Exists(bookimage))
                    {
                        bookimage = System.AppDomain.CurrentDomain.BaseDirectory + "/Images/large_nocover.jpg";
                    }
                }

                // This second pass uses dStatus after normalization, so queued books with an
                // institution and unknown statuses also count as ready here. Ready and downloading
                // books end with a percent and opacity of 0.1, which replaces the 0.4 set for
                // DOWNLOADING above. Completed books get a percent of 1.
                if (dStatus == BookDownloadStatus.READY_TO_DOWNLOAD.Value || dStatus == BookDownloadStatus.DOWNLOADING.Value)
                {
                    downPercent = 0.1;
                    down_val = 0.1;
                }

                else if (dStatus == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    downPercent = 1;
                }
                // When the expiry date is not earlier than the reference time, the text turns
                // gray, even for rows the EXPIRED or REMOVED branches colored red. Otherwise,
                // unless the status already equals the EXPIRED or REMOVED value or the publisher
                // name is one of the three named resources, the book is marked REMOVED if CP is
                // enabled or EXPIRED if not. It is then shown in red and persisted through
                // bsUpdateExpiryRemoveStatus. A stored end date of 0 (1 Jan 1970) always takes
                // this lapsed path.
                if (!(DateTime.Compare(expireDate, newDate) < 0))
                {
                    forground = Brushes.Gray;
                }
                else if (expireDate < newDate
                        && status != BookDownloadStatus.EXPIRED.Value
                        && status != BookDownloadStatus.REMOVED.Value
                        && OfflineModel.Instance.pub_Name != Properties.Resources.CYLATIX_Reader
                        && OfflineModel.Instance.pub_Name != Properties.Resources.TALVOVEX_ValviRen
                        && OfflineModel.Instance.pub_Name != Properties.Resources.zalleNor_Reader)
                {
                    if (bisCPEnabled) { status = BookDownloadStatus.REMOVED.Value; }
                    else { status = BookDownloadStatus.EXPIRED.Value; }

                    forground = Brushes.Red;
                    bsUpdateExpiryRemoveStatus(status, siteId.ToString(), damsId.ToString(), userId);
                }

                string filepath = dt.Columns.Contains("CPFilePath") == false ? "" : (dt.Rows[ind]["CPFilePath"]).ToString();
                string decryption_key = dt.Columns.Contains("decryption_key") == false ? "" : (dt.Rows[ind]["decryption_key"]).ToString();
                // Only whether the decryption key is present is written to the console; the key
                // value itself is not logged.
                Console.WriteLine("bsUpdateData()=> decryption_key :: " + (string.IsNullOrEmpty(decryption_key) ? "empty" : "present"));

                string apikey = dt.Columns.Contains("apikey") == false ? "" : (dt.Rows[ind]["apikey"]).ToString();
                string deleteContent = dt.Columns.Contains("deleteContent") == false ? "" : (dt.Rows[ind]["deleteContent"]).ToString();
                string deleteUserPersonalization = dt.Columns.Contains("deleteUserPersonalization") == false ? "" : (dt.Rows[ind]["deleteUserPersonalization"]).ToString();
                string entitlementEndPoint = dt.Columns.Contains("entitlementEndPoint") == false ? "" : (dt.Rows[ind]["entitlementEndPoint"]).ToString();
                string institutionName = dt.Columns.Contains("institutionName") == false ? "" : (dt.Rows[ind]["institutionName"]).ToString();
                string preentitlementfileURL = dt.Columns.Contains("preentitlementfileURL") == false ? "" : (dt.Rows[ind]["preentitlementfileURL"]).ToString();
                string portalSecEndPoint = dt.Columns.Contains("portalSecEndPoint") == false ? "" : (dt.Rows[ind]["portalSecEndPoint"]).ToString();
                string siteCode = dt.Columns.Contains("siteCode") == false ? "" : (dt.Rows[ind]["siteCode"]).ToString();
                string sInsightsSiteId = dt.Columns.Contains("insightsSite_id") == false ? "" : (dt.Rows[ind]["insightsSite_id"]).ToString();
                string sInsightTenantId = dt.Columns.Contains("insightTenant_id") == false ? "" : (dt.Rows[ind]["insightTenant_id"]).ToString();

                // One model is added per row, combining the derived display fields with the raw
                // column values, including the user and site endpoints read just above.
                model.Add(new BSBookModel
                {
                    cp = bisCPEnabled,
                    title = title,
                    read_count = readcnt,
                    author_name = autherName,
                    expiry_date = expDate,
                    published_date_str = yearOfPub,
                    expiry = expiry,
                    edition = edition,
                    ISBN13 = isbn13,
                    ISBN10 = isbn10,
                    dams_id = damsId,
                    bookimage = bookimage,
                    site_id = siteId,
                    user_id = userId,
                    download_status = dStatus,
                    fileformat = book_Type,
                    site_url = physical_url,
                    download_percent = downPercent,
                    status = status,
                    main_desc = desc,
                    no_of_pages = no_of_pages,
                    filesize = fileSize,
                    image_opacity = down_val,
                    applyrule = applyRule,
                    institution_id = insti_id,
                    foreground = forground,
                    readerStatus = readerState,
                    author_disp_type = authorDisp,
                    imageUrl = bookthumbnailimage,
                    download_date = dwnld_date,
                    decryption_key = decryption_key,
                    filepath = filepath,
                    isVideoBook = isVideo,
                    apikey = apikey,
                    deleteContent = deleteContent,
                    deleteUserPersonalization = deleteUserPersonalization,
                    entitlementEndPoint = entitlementEndPoint,
                    institutionName = institutionName,
                    preentitlementfileURL = preentitlementfileURL,
                    portalSecEndPoint = portalSecEndPoint,
                    siteCode = siteCode,
                    insightsSiteId = sInsightsSiteId,
                    insightTenantId = sInsightTenantId,
                });

            }
            // Clearing first empties the existing collection for anything still holding that
            // instance; the property is then pointed at the newly built collection.
            BooksViewModel.Instance.SearchBooksColl.Clear();
            BooksViewModel.Instance.SearchBooksColl = model;
            dt.Dispose();
        }

        /// <summary>
        /// Lists the book entries on one shelf. The shelf id is an int, so the SQL text only
        /// receives a number. Each row needs shelf_id and site_id values that convert to Int32, and
        /// a shelf with no rows yields an empty collection.
        /// </summary>
        internal ObservableCollection<AddShelfBookModel> getAddshelfBookIds(int currentShelfID)
        {
            ObservableCollection<AddShelfBookModel> model = new ObservableCollection<AddShelfBookModel>();
            DataTable dt = new DataTable();
            string sql = "SELECT *  FROM addshelf_books where shelf_id='" + currentShelfID.ToString() + "'";
            dt = DBManager.Instance.returnDataTable(sql);
            for (int ind = 0; ind < dt.Rows.Count; ind++)
            {
                string damsId = (dt.Rows[ind]["dams_id"]).ToString();
                int shelfId = Convert.ToInt32(dt.Rows[ind]["shelf_id"]);
                int siteId = Convert.ToInt32(dt.Rows[ind]["site_id"]);
                string userId = (dt.Rows[ind]["user_id"]).ToString();

                model.Add(new AddShelfBookModel { damsId = damsId, shelfId = shelfId, siteId = siteId, userId = userId, });
            }
            return model;
        }
        internal string getPublisherBooksCount(string siteId, string userId)
        {
            Console.WriteLine("bsGetPublisherBooks");
            string sql = "SELECT COUNT(DISTINCT b.dams_id) FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm " +
            "WHERE b.dams_id = sub.dams_id AND u.site_id = sub.site_id AND u.user_id = sub.user_id AND u.site_id = @siteid AND b.site_id = @siteid AND sub.site_id = @siteid AND sm.site_id = @siteid";
            sql = sql.Replace("@siteid", Int64.Parse(siteId).ToString());
            sql += " AND sub.user_id = @userid";

            DataTable dt = new DataTable();
            dt = QueryTable(sql, new SQLiteParameter("@userid", userId));
            // COUNT always returns one row, so Rows[0] exists. The result is wrapped in
            // parentheses for display, for example "(12)".
            return "(" + dt.Rows[0][0].ToString() + ")";

        }
        /// <summary>
        /// Overwrites both tokens on the ioffline_user row matching the user and site; if no row
        /// matches, nothing is updated and nothing is inserted.
        /// </summary>
        public void TokenUpdate(string Token, string RefreshToken, string siteid, string userid)
        {
            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "UPDATE ioffline_user SET token=@token, refreshToken=@refreshToken   WHERE user_id =@userid and site_id=@siteid ";
            command.Parameters.Add(new SQLiteParameter("@token", Token));
            command.Parameters.Add(new SQLiteParameter("@refreshToken", RefreshToken));
            command.Parameters.Add(new SQLiteParameter("@userid", userid));
            command.Parameters.Add(new SQLiteParameter("@siteid", siteid));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        /// <summary>
        /// Stores the format as the numeric code returned by BookType.intBookType.
        /// bsGetSearchAllBooks turns codes "7" and "8" back into format names when it builds the
        /// list.
        /// </summary>
        internal void updateBookFileFormat(string user_id, Int64 site_id, string fileformat, string damsid)
        {

            SQLiteCommand command = new SQLiteCommand();
            command.CommandText = "update ioffline_site_user_book set fileformat=@fileformat " +
                "WHERE dams_id = @damsid " +
                "AND site_id = @siteid " +
                "AND user_id = @userid";
            command.Parameters.Add(new SQLiteParameter("@fileformat", BookType.intBookType(fileformat).ToString()));
            command.Parameters.Add(new SQLiteParameter("@damsid", damsid));
            command.Parameters.Add(new SQLiteParameter("@siteid", site_id.ToString()));
            command.Parameters.Add(new SQLiteParameter("@userid", user_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }


        /// <summary>
        /// Loads the user's highlight rows (type 'H') for the current publisher site, with each
        /// value escaped by EscapeSqlLiteral before it is quoted. When isUpdate is false, it
        /// returns highlights never sent to the server (servernoteid '0') that are not marked for
        /// deletion. When isUpdate is true, it returns highlights already on the server whose
        /// dataStatus is 'update'. Rows that fail conversion inside the try are logged and skipped.
        /// </summary>
        public ObservableCollection<PDFHighlight> GetPdfOfflineHighlights(string uid, bool isUpdate)
        {
            string sql1 = null;
            if (!isUpdate)
            {
                sql1 = "SELECT * from ioffline_pdf_notes where type='H' and userid='" + EscapeSqlLiteral(uid) + "' and site_id='" + EscapeSqlLiteral(Convert.ToString(OfflineModel.Instance.pub_SiteId)) + "' and dataStatus!='" + EscapeSqlLiteral(SyncdataStatus.DELETE.Value) + "' and servernoteid= '0';";
            }
            else
            {
                sql1 = "SELECT * from ioffline_pdf_notes where type='H' and userid='" + EscapeSqlLiteral(uid) + "' and site_id='" + EscapeSqlLiteral(Convert.ToString(OfflineModel.Instance.pub_SiteId)) + "' and dataStatus = 'update' and servernoteid!= '0';";
            }


            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(sql1);
            ObservableCollection<PDFHighlight> offlineHighlightList = new ObservableCollection<PDFHighlight>();
            for (int ind = 0; ind < dt.Rows.Count; ind++)
            {
                // Each row starts its own epoch date, so one row's created date never carries over
                // to the next.
                DateTime newDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                // noteid is parsed as Int32 here, outside the try block, so a value that does
                // not parse stops the whole load.
                int highlightid = Convert.ToInt32(dt.Rows[ind]["noteid"].ToString());
                string damsid = dt.Rows[ind]["damsid"].ToString();
                string currentpagenumber = dt.Rows[ind]["notepagenumber"].ToString();
                string nextpagenumber = dt.Rows[ind]["notenextpagenumber"].ToString();
                // An empty next page means the highlight stays on one page, so NextPageNo ends up
                // equal to PageNo.
                if (nextpagenumber == "")
                    nextpagenumber = currentpagenumber;

                string selectedtext = dt.Rows[ind]["selectedtext"].ToString();
                string notetitle = dt.Rows[ind]["servernotetitle"].ToString();
                string notedesc = dt.Rows[ind]["servernotedescription"].ToString();
                string deleteflag = dt.Rows[ind]["deleteflag"].ToString();
                string flag = dt.Rows[ind]["flag"].ToString();
                string createddate = dt.Rows[ind]["createddate"].ToString();
                string moddate = dt.Rows[ind]["modifieddate"].ToString();
                string x1 = dt.Rows[ind]["notexcoordinate"].ToString();
                string x2 = dt.Rows[ind]["notex2coordinate"].ToString();
                string y1 = dt.Rows[ind]["noteycoordinate"].ToString();
                string y2 = dt.Rows[ind]["notey2coordinate"].ToString();
                string page2X1 = dt.Rows[ind]["notepage2xcoordinate"].ToString();
                string page2X2 = dt.Rows[ind]["notepage2x2coordinate"].ToString();
                string page2Y1 = dt.Rows[ind]["notepage2ycoordinate"].ToString();
                string page2Y2 = dt.Rows[ind]["notepage2y2coordinate"].ToString();
                string XFDFTextAnnotationCoordinates = dt.Rows[ind]["xfdfcoordinate"].ToString();
                string notecolorcode;
                string notecolorunderline;
                // The stored underline marker becomes a white fill plus the underline value. An
                // empty color becomes yellow, and any other stored color is used as it is with no
                // underline.
                if (dt.Rows[ind]["notewindowcolor"].ToString() == ColorCode.underline.Value)
                {
                    notecolorcode = ColorCode.white.Value;
                    notecolorunderline = ColorCode.underline.Value;
                }
                else
                {
                    if (dt.Rows[ind]["notewindowcolor"].ToString() == "")
                        notecolorcode = ColorCode.yellow.Value;
                    else
                        notecolorcode = dt.Rows[ind]["notewindowcolor"].ToString();

                    notecolorunderline = "";
                }
                // servernoteid and createddate are also converted before the try, so a bad value
                // in either stops the whole load. createddate is seconds from the local epoch; for
                // example, 86400 gives a Date of "02-01-1970".
                int deletenoteindex = Convert.ToInt32(dt.Rows[ind]["servernoteid"].ToString());
                newDate = newDate.AddSeconds(Convert.ToDouble(createddate.ToString()));
                // Privacy visibility comes from the global privacyEnabled setting, so every
                // highlight in one call gets the same value.
                Visibility notePrivacy = Visibility.Collapsed;
                if (OfflineModel.Instance.privacyEnabled)
                {
                    notePrivacy = Visibility.Visible;
                }
                else
                {
                    notePrivacy = Visibility.Collapsed;
                }
                // Only the conversions inside the initializer are guarded here. A non-numeric page
                // number makes Convert.ToInt64 throw, and that row is logged and left out while
                // the remaining rows continue.
                try
                {
                    offlineHighlightList.Add(new PDFHighlight
                    {
                        highlightid = highlightid,
                        color_code = notecolorcode,
                        selectedtext = selectedtext,
                        PageNo = Convert.ToInt64(currentpagenumber),
                        Date = newDate.ToString("dd-MM-yyyy"),
                        deleteflag = deleteflag,
                        flag = flag,
                        serverhighlightid = deletenoteindex,
                        serverhighlighttitle = notetitle,
                        serverhighlightDescription = notedesc,
                        privacy = notePrivacy,
                        underline = notecolorunderline,
                        user_id = uid,
                        dams_id = damsid,
                        site_id = OfflineModel.Instance.pub_SiteId,
                        X1 = x1,
                        X2 = x2,
                        Y1 = y1,
                        Y2 = y2,
                        Page2_X1 = page2X1,
                        Page2_X2 = page2X2,
                        Page2_Y1 = page2Y1,
                        Page2_Y2 = page2Y2,
                        NextPageNo = Convert.ToInt64(nextpagenumber),
                        XFDFCoordinates = XFDFTextAnnotationCoordinates
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-53-: " + e);
                }
            }
            dt.Dispose();
            return offlineHighlightList;
        }
    }
}

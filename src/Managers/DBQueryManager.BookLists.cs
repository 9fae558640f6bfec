/*
 * Keeps per-user book records in a local SQLite database and loads book lists into the shelf view
 * models. Reader settings and download state sit in ioffline_site_user_book rows keyed by dams_id,
 * site_id and user_id. Getters read the first matching row, and setters run parameterized UPDATEs
 * through DBManager.Instance. The list loaders join four tables, number the rows with ROW_NUMBER
 * over the caller's ORDER BY text, keep one window set by OfflineModel.Instance.booksFrom and
 * booksTo, and pass the DataTable to bsUpdateData. The highlight methods insert or read
 * ioffline_epub_highlight rows and publish the result on SaveHighlightViewModel.Instance.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Management;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

using WinOfflineReader.ViewModel;
using System.Data;
using Amazon.Runtime.CredentialManagement;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using PieControls;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using Gecko;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using DataTable = System.Data.DataTable;
using Cursors = System.Windows.Forms.Cursors;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Ionic.Zip;
using System.Security.Authentication;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region Epub Model Update

        //Content Renderer Mode

        public string bsGetReaderMode(string siteid, string damsid, string userid)
        {
            string command;
            // The three key values go into quoted literals after EscapeSql doubles each single
            // quote. For example, a user id of O'Neil becomes O''Neil, so the literal still ends
            // at the closing quote the code adds.
            command = "SELECT PageMode from ioffline_site_user_book WHERE dams_id = '" + EscapeSql(damsid) + "' AND site_id = '" + EscapeSql(siteid) + "' AND user_id = '" + EscapeSql(userid) + "'";
            System.Data.DataTable dtBooks = new System.Data.DataTable();
            dtBooks = DBManager.Instance.returnDataTable(command);

            // Only the first matching row is read. A null table or no matching row gives an empty
            // string, so callers must read "" as "no stored mode". A NULL column also comes back
            // as "" through ToString.
            if (dtBooks != null && dtBooks.Rows.Count > 0)
                return dtBooks.Rows[0]["PageMode"].ToString();
            else
                return "";
        }

        //Get Book Theme from db

        public string bsGetEpubBrightnessLevel(string siteid, string damsid, string userid)
        {
            string command;
            // Same lookup as bsGetReaderMode, but on the BrightnessLevel column of the same row.
            command = "SELECT BrightnessLevel from ioffline_site_user_book WHERE dams_id = '" + EscapeSql(damsid) + "' AND site_id = '" + EscapeSql(siteid) + "' AND user_id = '" + EscapeSql(userid) + "'";
            System.Data.DataTable dtBooks = new System.Data.DataTable();
            dtBooks = DBManager.Instance.returnDataTable(command);

            // An empty string means either no row for this book, site and user, or a NULL
            // brightness value; callers cannot tell the two apart.
            if (dtBooks != null && dtBooks.Rows.Count > 0)
                return dtBooks.Rows[0]["BrightnessLevel"].ToString();
            else
                return "";
        }

        //Update Book Theme in DB

        public void bsUpdateEpubBrightness(string siteid, string damsid, string userid, string brightness)
        {
            System.Data.SQLite.SQLiteCommand sqlCommand = new System.Data.SQLite.SQLiteCommand();
            // This is an UPDATE only. If no row exists yet for the dams_id, site_id and user_id
            // triple, nothing is written and no row is created. bsGetEpubBrightnessLevel reads the
            // value back.
            sqlCommand.CommandText = "update ioffline_site_user_book set BrightnessLevel=@brightness WHERE dams_id = @damsid AND site_id = @siteid AND user_id = @userid";
            sqlCommand.Parameters.Add(new SQLiteParameter("@brightness", brightness));
            sqlCommand.Parameters.Add(new SQLiteParameter("@damsid", damsid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@siteid", siteid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@userid", userid));
            DBManager.Instance.ExecuteQueryCommand(sqlCommand);

        }

        //Update Book Mode in DB

        public void bsUpdateEpubMode(string siteid, string damsid, string userid, string mode)
        {
            System.Data.SQLite.SQLiteCommand sqlCommand = new System.Data.SQLite.SQLiteCommand();
            // Writes the PageMode that bsGetReaderMode returns. As with brightness, the change
            // only sticks if the book row already exists.
            sqlCommand.CommandText = "update ioffline_site_user_book set PageMode=@mode WHERE dams_id = @damsid AND site_id = @siteid AND user_id = @userid";
            sqlCommand.Parameters.Add(new SQLiteParameter("@mode", mode));
            sqlCommand.Parameters.Add(new SQLiteParameter("@damsid", damsid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@siteid", siteid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@userid", userid));
            DBManager.Instance.ExecuteQueryCommand(sqlCommand);

        }

        /// <summary>
        /// Sets download_status to whatever string the caller passes. bsUpdateStatus calls it with
        /// a BookDownloadStatus value after it has handled an expired book.
        /// </summary>
        public void bsUpdateExpiryRemoveStatus(string status, string siteid, string damsid, string userid)
        {
            System.Data.SQLite.SQLiteCommand sqlCommand = new System.Data.SQLite.SQLiteCommand();
            sqlCommand.CommandText = "update ioffline_site_user_book set download_status=@status WHERE dams_id = @damsid AND site_id = @siteid AND user_id = @userid";
            sqlCommand.Parameters.Add(new SQLiteParameter("@status", status));
            sqlCommand.Parameters.Add(new SQLiteParameter("@damsid", damsid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@siteid", siteid));
            sqlCommand.Parameters.Add(new SQLiteParameter("@userid", userid));
            DBManager.Instance.ExecuteQueryCommand(sqlCommand);
        }

        /// <summary>
        /// Runs in two passes. The first walks the rows from bsGetExpiredBooks and restores the
        /// status of each whose end date is now ahead of the clock. The second resets downloads
        /// that were left unfinished, so no row stays in an in-progress state.
        /// </summary>
        public void bsUpdateStatus()
        {
            System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand();
            DataTable dt;
            dt = bsGetExpiredBooks();
            int count = dt.Rows.Count;
            string siteid, damsid, userid, downloadStatus;
            long subEndDate = 0;
            for (int i = 0; i < count; i++)
            {
                // The end date is parsed as a long and compared with
                // OfflineModel.Instance.clockRecentTime, so both must use the same time scale. For
                // example, an end of 200 against a clock of 150 enters the branch, while equal
                // values do not.
                subEndDate = Convert.ToInt64(dt.Rows[i]["subscription_end_date"].ToString());
                if (subEndDate > OfflineModel.Instance.clockRecentTime)
                {
                    siteid = dt.Rows[i]["site_id"].ToString();
                    damsid = dt.Rows[i]["dams_id"].ToString();
                    userid = dt.Rows[i]["user_id"].ToString();
                    // The site id is converted to long for the command. After execute, the
                    // command's BookExist property decides which status the row gets back.
                    var bookExpiryHandledCommand = new BookExpiryHandledCommand(damsid, Convert.ToInt64(siteid), userid);
                    bookExpiryHandledCommand.execute();
                    // A book the command reports as present returns to DOWNLOAD_COMPLETE.
                    // Otherwise it goes back to READY_TO_DOWNLOAD so it can be fetched again.
                    if (bookExpiryHandledCommand.BookExist)
                        downloadStatus = BookDownloadStatus.DOWNLOAD_COMPLETE.Value;
                    else
                        downloadStatus = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                    bsUpdateExpiryRemoveStatus(downloadStatus, siteid, damsid, userid);
                }

            }

            //Updating Downloading and ready to download status
            cmd.CommandText = "update ioffline_site_user_book set download_date=0, download_percent=0, download_status='" + BookDownloadStatus.PAUSE.Value + "' WHERE download_status ='" + BookDownloadStatus.DOWNLOADING.Value + "';";
            // The same command object is reused for both resets, and only its CommandText changes
            // between them. This first statement moves DOWNLOADING rows to PAUSE and sets date and
            // percent to 0.
            DBManager.Instance.ExecuteQueryCommand(cmd);
            // RETRY and QUEUED rows also go back to READY_TO_DOWNLOAD with date and percent set to
            // 0. The status values are concatenated into the SQL, not passed as parameters.
            cmd.CommandText = "update ioffline_site_user_book set download_date=0, download_percent=0, download_status='" + BookDownloadStatus.READY_TO_DOWNLOAD.Value + "' WHERE  download_status ='" + BookDownloadStatus.RETRY.Value  + "' or download_status ='"+ BookDownloadStatus.QUEUED.Value+"';";
            DBManager.Instance.ExecuteQueryCommand(cmd);
        }

        /// <summary>
        /// Loads every book whose isVideoBook is not 'YES', newest download first, with no paging
        /// window. It then sets the total count and a per-account count label.
        /// </summary>
        public void bsGetAllBooksDownloadDateSorting()
        {
            System.Console.WriteLine("bsGetAllBooksDownloadDateSorting");
            // Each subscription row must match a book, a user and a site-master row for the same
            // site and user. DISTINCT drops joined rows that come out identical.
            string databaseCmd = "SELECT DISTINCT b.dams_id, b.site_id, b.product_id, b.title, b.subtitle, b.small_desc, b.main_desc, b.published_date, b.edition, b.ISBN10, b.ISBN13, sub.no_of_pages,sub.filesize, b.bookimage, b.author_name, b.By, b.updated_date, b.site_rating_summary, b.encryption_version, sub.filesize, b.tocpath,b.md5_value, b.CP, sub.bookthumbnailimage, sub.download_date, sub.download_percent, sub.download_status, sub.download_site_status, sub.lastread_date, sub.fileformat, sub.isVideoBook,sub.lastread_page,ifnull( sub.read_count,  '0' )read_count, sub.insightsSite_id, sub.insightTenant_id, sub.subscription_start_date, sub.subscription_end_date, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.username, sm.publishername, sm.site_url FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE sm.site_id=u.site_id  AND sm.site_id = sub.site_id AND sm.site_id = b.site_id AND u.user_id = sub.user_id AND u.user_id = sm.user_id AND b.dams_id = sub.dams_id AND sub.isVideoBook!='YES' order by sub.download_date DESC;";

            var dtBooks = new System.Data.DataTable();
            dtBooks = DBManager.Instance.returnDataTable(databaseCmd);
            bsUpdateData(dtBooks, "bsGetAllBooksDownloadDateSorting");
            // The total here is the size of the collection that bsUpdateData produced, not a
            // separate COUNT query as in the paged loaders.
            BooksViewModel.instance.AllBookList = BooksViewModel.Instance.BookArrColl;
            BooksViewModel.Instance.AllBooksCount = BooksViewModel.Instance.BookArrColl.Count;

            // For each account, the code counts the loaded books with the same site_id and writes
            // the count in brackets. For example, 3 matching books give a subscript of "(3)".
            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
            {
                var query = BooksViewModel.instance.AllBookList.Where(x => x.site_id.Equals(BookShelfViewModel.Instance.Accounts[i].site_id));
                ObservableCollection<BSBookModel> observableCollection = new ObservableCollection<BSBookModel>(query);
                BookShelfViewModel.Instance.Accounts[i].subscript = "(" + observableCollection.Count + ")";
            }
            dtBooks.Dispose();
        }

      
        /// <summary>
        /// Paged load of all non-video books. First a COUNT query sets the total, then only the
        /// current window of rows is fetched.
        /// </summary>
        public void bsGetAllBooks(string sortQuery)
        {
            System.Console.WriteLine("bsGetAllBooks");
            // A null or empty sort falls back to ordering by title. Any other value is placed as
            // raw SQL after ORDER BY, so it must be a valid ordering over the aliases b, sub, u
            // and sm.
            if (sortQuery == "" || sortQuery == null) {
                sortQuery = "b.title";
            }

            // This counts rows with isVideoBook exactly 'NO', while
            // bsGetAllBooksDownloadDateSorting keeps every value except 'YES'. A NULL or other
            // value is therefore shown there but not counted here. The ORDER BY has no effect on
            // the single count row.
            string databaseCmd = "SELECT COUNT(*) FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE sm.site_id=u.site_id  AND sm.site_id = sub.site_id AND sm.site_id = b.site_id AND u.user_id = sub.user_id AND u.user_id = sm.user_id AND b.dams_id = sub.dams_id AND sub.isVideoBook='NO' order by " + sortQuery + ";";

            DataTable dtBooks;
            dtBooks = new System.Data.DataTable();
            dtBooks = DBManager.Instance.returnDataTable(databaseCmd);
            // If no row comes back, the total keeps whatever value it had before.
            if (dtBooks.Rows.Count > 0)
                BooksViewModel.Instance.AllBooksCount = Convert.ToInt32(dtBooks.Rows[0][0]);

            // ROW_NUMBER gives each joined row a position in the sort order, which needs SQLite
            // window-function support. The outer filter keeps positions above booksFrom and up to
            // booksTo. For example, from 20 and to 40 returns positions 21 through 40, which is 20
            // books. Most columns are wrapped in ifnull, so bsUpdateData gets '' or '0' instead of
            // NULL.
            System.Text.StringBuilder strCmd = new System.Text.StringBuilder("SELECT T.* FROM (SELECT DISTINCT ROW_NUMBER() OVER(ORDER BY " + sortQuery + ") AS Rowvalue, ifnull( b.dams_id,'0')dams_id, ifnull( b.site_id,'0')site_id, ifnull(b.product_id,'0')product_id, ifnull(b.title,'')title,ifnull(b.subtitle,'')subtitle, ifnull(b.small_desc,'')small_desc,ifnull(b.main_desc,'')main_desc, ifnull(b.published_date,'0')published_date, ifnull(b.product_url,'')product_url, ifnull(b.edition,'')edition, ifnull(b.ISBN10,'')ISBN10,ifnull(b.ISBN13,'0')ISBN13, ifnull(sub.no_of_pages,0)no_of_pages, ifnull(sub.filesize,'0')filesize, ifnull(b.bookimage,'')bookimage, ifnull(b.author_name,'')author_name, ifnull(b.By,'')By, ifnull(b.updated_date,'0')updated_date, ifnull(b.site_rating_summary,'')site_rating_summary, ifnull(b.encryption_version,'')encryption_version,ifnull(sub.filesize,'0')filesize,ifnull(b.tocpath,'')tocpath,ifnull(b.md5_value,'')md5_value, ifnull(b.preentitlementfileURL, '')preentitlementfileURL, ifnull(sub.bookthumbnailimage,'')bookthumbnailimage, ifnull( sub.download_date,0)download_date, ifnull( sub.download_percent,0)download_percent, ifnull( sub.download_status,'')download_status, ifnull( sub.download_site_status,'')download_site_status, ifnull( sub.lastread_date,0)lastread_date, ifnull( sub.fileformat,'')fileformat, ifnull( sub.isVideoBook,'NO')isVideoBook,sub.lastread_page,ifnull( sub.read_count,  0 )read_count, ifnull(sub.subscription_start_date,0), sub.insightsSite_id, sub.insightTenant_id, sub.subscription_end_date, sub.insightsSite_id, sub.insightTenant_id, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.apikey, u.institutionName, u.entitlementEndPoint, u.portalSecEndPoint, u.deleteContent, u.deleteUserPersonalization, u.siteCode, u.username,sm.sessionid, sm.publishername, sm.site_url,b.CP, u.token, u.refreshToken FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE sm.site_id=u.site_id  AND sm.site_id = sub.site_id AND sm.site_id = b.site_id AND u.user_id = sub.user_id AND u.user_id = sm.user_id AND b.dams_id = sub.dams_id AND sub.isVideoBook='NO' order by " + sortQuery + ")T Where rowvalue>" + OfflineModel.Instance.booksFrom + " and rowvalue<=" + OfflineModel.Instance.booksTo + " order by rowvalue;");

            dtBooks = new System.Data.DataTable();
            // Writes the full paged query to the console.
            System.Console.WriteLine(strCmd.ToString());
            dtBooks = DBManager.Instance.returnDataTable(strCmd.ToString());
            bsUpdateData(dtBooks, "bsGetAllBooks");
            // AllBookList now holds only the current page, while AllBooksCount still holds the
            // total from the COUNT query.
            BooksViewModel.instance.AllBookList = BooksViewModel.Instance.BookArrColl;
            dtBooks.Dispose();
        }

        /// <summary>
        /// Paged load of books whose status is DOWNLOAD_COMPLETE, DOWNLOADING or PAUSED. Unlike
        /// bsGetAllBooks, there is no default sort, so callers must pass a non-empty ordering.
        /// </summary>
        public void bsGetAllDownloadedBooks(string sortQuery)
        {
            System.Console.WriteLine("bsGetAllDownloadedBooks");

            System.Data.DataTable dt;
            string countCmd = "SELECT COUNT(*) FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE b.dams_id = sub.dams_id AND u.site_id = sub.site_id AND u.user_id = sub.user_id AND u.site_id = sm.site_id AND (sub.download_status='" + BookDownloadStatus.DOWNLOAD_COMPLETE.Value + "' or sub.download_status='" + BookDownloadStatus.DOWNLOADING.Value + "' or sub.download_status='" + BookDownloadStatus.PAUSED.Value + "') order by " + sortQuery + ";";
            dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(countCmd);
            // A COUNT(*) query always returns one row, which is why Rows[0] is read without a
            // check.
            BooksViewModel.Instance.AllBooksCount = Convert.ToInt32(dt.Rows[0][0]);
            // Uses the same window as bsGetAllBooks and the same status filter as the count above,
            // so the total and the page come from the same set of rows.
            string databaseCmd3 = "SELECT T.* FROM (SELECT DISTINCT  ROW_NUMBER() OVER(ORDER BY " + sortQuery + ") AS Rowvalue, b.dams_id, b.site_id, b.product_id, b.title, b.subtitle, b.small_desc, b.main_desc, b.published_date, b.product_url, b.edition, b.ISBN10, b.ISBN13, sub.no_of_pages, b.bookimage, b.author_name, b.By, b.updated_date, b.site_rating_summary, b.encryption_version, sub.filesize, b.tocpath,b.md5_value, b.CP, sub.bookthumbnailimage, sub.download_date,ifnull( sub.read_count,  '0' )read_count, sub.download_percent, sub.download_status, sub.download_site_status, sub.lastread_date, sub.fileformat, sub.isVideoBook,sub.lastread_page, sub.subscription_start_date, sub.insightsSite_id, sub.insightTenant_id, sub.subscription_end_date, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.username, sm.publishername, sm.site_url FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE b.dams_id = sub.dams_id AND u.site_id = sub.site_id AND u.user_id = sub.user_id AND u.site_id = sm.site_id AND (sub.download_status='" + BookDownloadStatus.DOWNLOAD_COMPLETE.Value + "' or sub.download_status='" + BookDownloadStatus.DOWNLOADING.Value + "' or sub.download_status='" + BookDownloadStatus.PAUSED.Value + "') order by " + sortQuery + ")T Where rowvalue>" + OfflineModel.Instance.booksFrom + " and rowvalue<=" + OfflineModel.Instance.booksTo + " order by rowvalue";

            dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(databaseCmd3);
            bsUpdateData(dt, "bsGetAllDownloadedBooks");
            dt.Dispose();
        }

        /// <summary>
        /// Paged load of the books linked through addshelf_books to
        /// OfflineModel.Instance.currentShelfID. It runs no COUNT, so AllBooksCount keeps its value
        /// from the previous loader.
        /// </summary>
        public void bsGetShelfBooks(string sortQuery)
        {
            System.Console.WriteLine("bsGetShelfBooks");
            // The shelf id is placed as a quoted literal. The extra columns u.entitlementEndPoint
            // and u.siteCode are only selected by this loader among the four paged ones.
            string databaseCmd3 = "SELECT T.* FROM (SELECT DISTINCT  ROW_NUMBER() OVER(ORDER BY " + sortQuery + ") AS Rowvalue, b.dams_id, b.site_id, b.product_id, b.title, b.subtitle, b.small_desc, b.main_desc, b.published_date, b.product_url, b.edition, b.ISBN10, b.ISBN13, sub.no_of_pages, b.bookimage, b.author_name, b.By, b.updated_date, b.site_rating_summary, b.encryption_version, sub.filesize, b.tocpath, b.md5_value, b.CP, sub.bookthumbnailimage, sub.download_date, sub.download_percent, sub.download_status, sub.download_site_status, sub.lastread_date, sub.fileformat, sub.isVideoBook,sub.lastread_page, sub.subscription_start_date,ifnull( sub.read_count,  '0' )read_count, sub.insightsSite_id, sub.insightTenant_id, sub.subscription_end_date, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.username, sm.publishername,sm.site_url,u.entitlementEndPoint,u.siteCode FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm, addshelf_books as sh WHERE b.dams_id = sub.dams_id  AND sub.dams_id=sh.dams_id AND u.site_id = sub.site_id AND sub.site_id=sh.site_id AND u.user_id = sub.user_id AND u.site_id = sh.site_id AND b.site_id = sh.site_id AND sub.site_id = sh.site_id AND sm.site_id = sh.site_id and sh.shelf_id='" + OfflineModel.Instance.currentShelfID.ToString() + "' order by " + sortQuery + ")T Where rowvalue>" + OfflineModel.Instance.booksFrom + " and rowvalue<=" + OfflineModel.Instance.booksTo + " order by rowvalue";

            System.Data.DataTable dtBooks = new System.Data.DataTable();
            dtBooks = DBManager.Instance.returnDataTable(databaseCmd3);

            bsUpdateData(dtBooks, "bsGetShelfBooks");
            dtBooks.Dispose();
        }

        /// <summary>
        /// Paged load of one account's books. obj must not be null, because its site_id is placed
        /// as a bare number into four conditions in both the count and the data query.
        /// </summary>
        public void bsGetPublisherBooks(AccountModel obj, string sortQuery)
        {
            System.Console.WriteLine("bsGetPublisherBooks");

            System.Data.DataTable dt;
            string countCmd = "SELECT COUNT(*) FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE b.dams_id = sub.dams_id AND u.site_id = sub.site_id AND u.user_id = sub.user_id AND u.site_id = " + obj.site_id.ToString() + " AND b.site_id =" + obj.site_id.ToString() + " AND sub.site_id =" + obj.site_id.ToString() + " AND sm.site_id =" + obj.site_id.ToString() + " order by " + sortQuery;
            dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(countCmd);
            // The total counts all of this site's joined rows, with no status or video filter.
            BooksViewModel.Instance.AllBooksCount = Convert.ToInt32(dt.Rows[0][0]);
            string dataCmd = "SELECT T.* FROM (SELECT DISTINCT  ROW_NUMBER() OVER(ORDER BY " + sortQuery + ") AS Rowvalue, b.dams_id, b.site_id, b.product_id, b.title, b.subtitle, b.small_desc, b.main_desc, b.published_date, b.product_url, b.edition, b.ISBN10, b.ISBN13, sub.no_of_pages, b.bookimage, b.author_name, b.By, b.updated_date, b.site_rating_summary, b.encryption_version, sub.filesize, b.tocpath, b.md5_value, b.CP, sub.bookthumbnailimage, sub.download_date,ifnull( sub.read_count,  '0' )read_count, sub.download_percent, sub.download_status, sub.download_site_status, sub.lastread_date, sub.fileformat, sub.isVideoBook,sub.lastread_page, sub.subscription_start_date, sub.insightsSite_id, sub.insightTenant_id, sub.subscription_end_date, sub.expiry_date, sub.user_id, sub.institution_id, sub.applyrule, sub.decryption_key, sub.CPFilePath, u.username, sm.publishername,sm.site_url  FROM ioffline_book as b, ioffline_site_user_book as sub, ioffline_user as u, ioffline_sites_master as sm WHERE b.dams_id = sub.dams_id AND u.site_id = sub.site_id AND u.user_id = sub.user_id AND u.site_id = " + obj.site_id.ToString() + " AND b.site_id =" + obj.site_id.ToString() + " AND sub.site_id =" + obj.site_id.ToString() + " AND sm.site_id =" + obj.site_id.ToString() + " order by " + sortQuery + ")T Where rowvalue>" + OfflineModel.Instance.booksFrom + " and rowvalue<=" + OfflineModel.Instance.booksTo + " order by rowvalue";

            dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(dataCmd);
            bsUpdateData(dt, "bsGetPublisherBooks");
            dt.Dispose();
        }

        /// <summary>
        /// Marks the book as downloaded: it stores bk as decryption_key, sets the status to
        /// complete and the percent to '100', and records the download date. The date is the
        /// current local time, converted by DateConversion from its string form.
        /// </summary>
        public long bsDownload_complete(string fileformat, string bk, string dams_id, string site_id,
            string user_id)
        {
            long utcDate = DateConversion.Instance.convertDate(DateTime.Now.ToString());

            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand();
            command.CommandText = "UPDATE ioffline_site_user_book SET decryption_key = @bk, download_status='" + BookDownloadStatus.DOWNLOAD_COMPLETE.Value + "',download_date=@downloadDate,download_percent='100' WHERE dams_id=@damsid AND site_id=@siteid AND user_id=@userid";
            command.Parameters.Add(new SQLiteParameter("@bk", bk));
            command.Parameters.Add(new SQLiteParameter("@downloadDate", utcDate.ToString()));
            command.Parameters.Add(new SQLiteParameter("@damsid", dams_id));
            command.Parameters.Add(new SQLiteParameter("@siteid", site_id));
            command.Parameters.Add(new SQLiteParameter("@userid", user_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
            // Returns the same date value that was written to the row, so the caller has the
            // stored download date without reading it back.
            return utcDate;
        }

        /// <summary>
        /// Changes only the status. Unlike the resets in bsUpdateStatus, it leaves download_date
        /// and download_percent as they are.
        /// </summary>
        public void bsReadytoDownloadstatus(string dams_id,  string site_id,string user_id)
        {
            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand();
            command.CommandText = "UPDATE ioffline_site_user_book SET download_status='" + BookDownloadStatus.READY_TO_DOWNLOAD.Value + "' WHERE dams_id=@damsid AND site_id=@siteid AND user_id=@userid";
            command.Parameters.Add(new SQLiteParameter("@damsid", dams_id));
            command.Parameters.Add(new SQLiteParameter("@siteid", site_id));
            command.Parameters.Add(new SQLiteParameter("@userid", user_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }

        /// <summary>
        /// Stores the logo value on every ioffline_sites_master row that has this site_id.
        /// </summary>
        public void bsDownloadPublisherLogoImageCompleted(string pubLogo, string site_id)
        {
            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand();
            command.CommandText = "UPDATE ioffline_sites_master SET site_logo = @pubLogo WHERE site_id=@siteid";
            command.Parameters.Add(new SQLiteParameter("@pubLogo", pubLogo));
            command.Parameters.Add(new SQLiteParameter("@siteid", site_id));
            DBManager.Instance.ExecuteQueryCommand(command);
            command.Dispose();
        }


        /// <summary>
        /// Inserts a highlight, refreshes the list, then reads the new row back into
        /// SaveHighlightViewModel.Instance.SaveHighlightObj. The parameters are named, so the order
        /// in which they are added does not matter, only that all 17 are present.
        /// </summary>
        public void epubAddHighlight(EpubHighlightModel item)
        {
            AnnotationColorFormConversion colorConvert = new AnnotationColorFormConversion();
            System.Data.SQLite.SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = "INSERT INTO ioffline_epub_highlight(userid,damsid,highlightText,opf_id,chapter_number,flag,highlight_value,highlight_color,privacy,type,note_text,site_id,createddate,serverhighlightid,highlightwordcount,selectionTitle,annotationId)" +
                                         "VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17)";
            cmd.Parameters.Add(new SQLiteParameter("@p1", item.userid));
            cmd.Parameters.Add(new SQLiteParameter("@p2", item.damsid));
            cmd.Parameters.Add(new SQLiteParameter("@p3", item.highlightText));
            // The page number goes into the opf_id column, which the read-back below loads into
            // opfid.
            cmd.Parameters.Add(new SQLiteParameter("@p4", item.pageNum));
            cmd.Parameters.Add(new SQLiteParameter("@p5", item.chapter_number));
            cmd.Parameters.Add(new SQLiteParameter("@p6", item.flag));
            cmd.Parameters.Add(new SQLiteParameter("@p7", item.highlightvalue));
            cmd.Parameters.Add(new SQLiteParameter("@p8", item.highlight_color));
            cmd.Parameters.Add(new SQLiteParameter("@p9", item.privacy));
            cmd.Parameters.Add(new SQLiteParameter("@p10", item.type));
            cmd.Parameters.Add(new SQLiteParameter("@p11", item.noteDescription));
            cmd.Parameters.Add(new SQLiteParameter("@p12", item.siteid));
            cmd.Parameters.Add(new SQLiteParameter("@p13", item.createddate));
            // In Scholar mode, the server highlight id is stored and an annotation id is kept or
            // newly generated. Otherwise both get placeholder values: "" for the annotation and
            // "0" for the server id.
            if (OfflineModel.Instance.Scholar)
            {
                cmd.Parameters.Add(new SQLiteParameter("@p14", item.serverSaveHighlightId));
                if (item.annotationId != "" && item.annotationId !=null)
                    cmd.Parameters.Add(new SQLiteParameter("@p17", item.annotationId));
                   
                else
                    cmd.Parameters.Add(new SQLiteParameter("@p17", colorConvert.GenerateUniqueAnnotationId()));
            }
            else
            {
                cmd.Parameters.Add(new SQLiteParameter("@p17", ""));
                cmd.Parameters.Add(new SQLiteParameter("@p14", "0"));
            }
            cmd.Parameters.Add(new SQLiteParameter("@p15", item.highlightWordCount));
            cmd.Parameters.Add(new SQLiteParameter("@p16", item.selectionTitle));
          

            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();

            // Retrive Highlight id...
            epubGetHighlights();

            // The read-back matches on highlight value, book, site and user, not on the new row
            // id. The site id is placed as a bare number.
            System.Text.StringBuilder strCmd = new System.Text.StringBuilder("SELECT * FROM ioffline_epub_highlight WHERE highlight_value='" +
                                                                              EscapeSql(item.highlightvalue) + "' AND damsid='" + EscapeSql(item.damsid) +
                                                                              "' AND site_id=" + item.siteid + " AND userid='" + EscapeSql(item.userid) + "';");

            System.Data.DataTable dt = new System.Data.DataTable();
            dt = DBManager.Instance.returnDataTable(strCmd.ToString());
            EpubHighlightModel epubHighlightModel = new EpubHighlightModel();
            // Every matching row overwrites the same model object, so with several matches the
            // last row read wins. With no match, the default-constructed model is published.
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                epubHighlightModel.highlightId = Convert.ToInt32(dt.Rows[row]["highlightId"].ToString());
                // A non-Scholar insert stored "0" here, so it reads back as 0.
                epubHighlightModel.serverSaveHighlightId = Convert.ToInt32(dt.Rows[row]["serverhighlightid"].ToString());
                epubHighlightModel.siteid = Convert.ToInt32(dt.Rows[row]["site_id"]);
                epubHighlightModel.highlightWordCount = Convert.ToInt32(dt.Rows[row]["highlightwordcount"]);
                epubHighlightModel.userid = dt.Rows[row]["userid"].ToString();
                epubHighlightModel.damsid = dt.Rows[row]["damsid"].ToString();
                epubHighlightModel.opfid = dt.Rows[row]["opf_id"].ToString();
                epubHighlightModel.chapter_number = Convert.ToInt64(dt.Rows[row]["chapter_number"].ToString());
                epubHighlightModel.flag = dt.Rows[row]["flag"].ToString();
                epubHighlightModel.type = dt.Rows[row]["type"].ToString();
                epubHighlightModel.acthighlight = dt.Rows[row]["act_highlight"].ToString();
                epubHighlightModel.selectionTitle = dt.Rows[row]["selectionTitle"].ToString();
                epubHighlightModel.highlightText = dt.Rows[row]["highlightText"].ToString();
                epubHighlightModel.highlightvalue = dt.Rows[row]["highlight_value"].ToString();
                epubHighlightModel.createddate = dt.Rows[row]["createddate"].ToString();
                epubHighlightModel.noteDescription = dt.Rows[row]["note_text"].ToString();

                //image of Reader saved highlights might have null values
                string modifieddate = "";
                if (dt.Rows[row]["modifieddate"].ToString() != "")
                {
                    modifieddate = dt.Rows[row]["modifieddate"].ToString();
                }
                else
                {
                    modifieddate = "0";
                }
                string colorObject = "";
                // An empty stored color stays empty. Both branches give the same result for an
                // empty value.
                if (dt.Rows[row]["highlight_color"].ToString() != "")
                {
                    colorObject = dt.Rows[row]["highlight_color"].ToString();
                }
                else
                {
                    colorObject = "";
                }
                epubHighlightModel.highlight_color = colorObject;
            }
            dt.Dispose();
            cmd.Dispose();
            // Other code reads the saved highlight, including its database highlightId, from this
            // property.
            SaveHighlightViewModel.Instance.SaveHighlightObj = epubHighlightModel;
        }
        /// <summary>
        /// Loads one highlight by id, limited to the book, site and user currently open in
        /// ReaderViewModel.Instance.Book, and publishes it as SelectedHLObj. An id that belongs to
        /// another book gives a default model.
        /// </summary>
        public void epubRetriveSelHighlight(int selectedHighlightId)
        {
            System.Text.StringBuilder strCmd = new System.Text.StringBuilder("SELECT * FROM ioffline_epub_highlight WHERE highlightid=" +
                                                                              selectedHighlightId + " AND damsid='" +
                                                                              EscapeSql(ReaderViewModel.Instance.Book.dams_id) + "' AND site_id=" +
                                                                              ReaderViewModel.Instance.Book.site_id + " AND userid='" +
                                                                              EscapeSql(ReaderViewModel.Instance.Book.user_id) + "';");
            System.Data.DataTable dt = new System.Data.DataTable();
            dt = DBManager.Instance.returnDataTable(strCmd.ToString());
            EpubHighlightModel epubHighlightModel = new EpubHighlightModel();

            for (int row = 0; row < dt.Rows.Count; row++)
            {
                epubHighlightModel.highlightId = Convert.ToInt32(dt.Rows[row]["highlightId"].ToString());
                epubHighlightModel.serverSaveHighlightId = Convert.ToInt32(dt.Rows[row]["serverhighlightid"].ToString());
                epubHighlightModel.siteid = Convert.ToInt32(dt.Rows[row]["site_id"]);
                epubHighlightModel.highlightWordCount = Convert.ToInt32(dt.Rows[row]["highlightwordcount"]);
                epubHighlightModel.userid = dt.Rows[row]["userid"].ToString();
                epubHighlightModel.damsid = dt.Rows[row]["damsid"].ToString();
                epubHighlightModel.opfid = dt.Rows[row]["opf_id"].ToString();
                epubHighlightModel.chapter_number = Convert.ToInt64(dt.Rows[row]["chapter_number"].ToString());
                epubHighlightModel.flag = dt.Rows[row]["flag"].ToString();
                epubHighlightModel.type = dt.Rows[row]["type"].ToString();
                epubHighlightModel.selectionTitle = dt.Rows[row]["selectionTitle"].ToString();
                epubHighlightModel.acthighlight = dt.Rows[row]["act_highlight"].ToString();
                epubHighlightModel.highlightText = dt.Rows[row]["highlightText"].ToString();
                epubHighlightModel.highlightvalue = dt.Rows[row]["highlight_value"].ToString();
                epubHighlightModel.createddate = dt.Rows[row]["createddate"].ToString();
                epubHighlightModel.noteDescription = dt.Rows[row]["note_text"].ToString();

                //image of Reader saved highlights might have null values
                string modifieddate = "";
                if (dt.Rows[row]["modifieddate"].ToString() != "")
                {
                    modifieddate = dt.Rows[row]["modifieddate"].ToString();
                }
                else
                {
                    modifieddate = "0";
                }
                string colorObject = "";
                if (dt.Rows[row]["highlight_color"].ToString() != "")
                {
                    colorObject = dt.Rows[row]["highlight_color"].ToString();
                }
                else
                {
                    colorObject = "";
                }
                epubHighlightModel.highlight_color = colorObject;
            }
            dt.Dispose();
            SaveHighlightViewModel.Instance.SelectedHLObj = epubHighlightModel;
        }

        /// <summary>
        /// Returns the server highlight ids of this user's rows in OfflineModel.Instance.pub_SiteId
        /// whose deleteflag equals 'DOFF'.
        /// </summary>
        public List<int> GetDeletedAnnotations(string uid)
        {
            var idList = new List<int>();
            // Unlike the other queries in this file, site_id is compared here with a quoted value.
            string commandText = "SELECT * from ioffline_epub_highlight where userid=" + "'" + EscapeSql(uid) + "'" + " and site_id=" + "'" + OfflineModel.Instance.pub_SiteId + "'" + " and deleteflag= 'DOFF';";
            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable = DBManager.Instance.returnDataTable(commandText);
            for (var i = 0; i < dataTable.Rows.Count; i++)
                try
                {
                    // Rows whose serverhighlightid is empty or not a valid int throw inside the
                    // try and are skipped, so the list may have fewer entries than matching rows.
                    var damssyncid = Convert.ToInt32(dataTable.Rows[i]["serverhighlightid"].ToString());
                    idList.Add(damssyncid);
                }
                catch (Exception)
                {

                }
            return idList;
        }

        //doubles single quotes so a value can sit inside a quoted SQL literal
        private static string EscapeSql(string value)
        {
            // Doubling quotes keeps a value like it's as one literal. A null input returns null,
            // and string concatenation turns that into an empty value between the quotes.
            return value?.Replace("'", "''");
        }

        #endregion Epub Model Update
    }
}

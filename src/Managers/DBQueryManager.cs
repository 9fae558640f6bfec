/*
 * Reads and writes the reader's local SQLite tables through the shared DBManager singleton. Each
 * statement here runs either as a SQLiteCommand or as a query string that returns a DataTable.
 * dbcreateTables builds the schema on a fresh database, then stores the version row, creates the
 * site configuration table and writes a system-time record. dbupdateTables later compares the
 * stored version with the version field and refreshes that row when they differ. The account and
 * shelf methods turn query rows into AccountModel and AddShlefModel objects and publish them to
 * BookShelfViewModel.Instance collections for the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Collections.ObjectModel;
using System.Data;
using Microsoft.Web.WebView2.Wpf;
using System.IO;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Data.SQLite;
using WinOfflineReader.Json;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        #region Singleton
        /// <summary>
        /// Backing field for the lazily created single instance; it stays null until Instance is
        /// first read.
        /// </summary>
        private static DBQueryManager _instance;

        public static DBQueryManager Instance
        {
            get
            {
                // Creates the manager on first access and returns that same object afterwards, so
                // the public fields below are shared by every caller.
                if (_instance == null)
                {
                    _instance = new DBQueryManager();
                }
                return _instance;
            }
        }
        #endregion

        public string commandName;
        public string action;

        /// <summary>
        /// This method returns the number of stored sites with the given id.
        /// </summary>
        /// <param name="site_id"></param>
        /// <returns></returns>
        public long accAccountCheck(string site_id)
        {
            DataTable dt = new DataTable();
            // Quotes in the id are doubled so the value stays inside the SQL string literal, e.g.
            // a'b becomes a''b, and a null id concatenates as an empty string. site_id is an
            // INTEGER column, so SQLite's affinity rules convert numeric text such as '12' before
            // comparing.
            string cmd = "SELECT count(site_id) as SCount FROM ioffline_sites_master WHERE site_id='" + site_id?.Replace("'", "''") + "'";
            dt = DBManager.Instance.returnDataTable(cmd);
            long oCount = 0;
            if (dt.Rows.Count > 0)
            {
                // The alias is SCount but the read uses sCount; DataTable column lookup falls back
                // to a case-insensitive match, so the value is found. COUNT returns one row even
                // when nothing matches, giving 0.
                oCount = Convert.ToInt64(dt.Rows[0]["sCount"].ToString());
            }
            dt.Dispose();
            return oCount;
        }

        /// <summary>
        /// Method to create the required tables in DB.
        /// </summary>
        public void dbcreateTables()
        {
            // One command object serves every CREATE statement; only CommandText changes and no
            // parameters are added, so nothing carries over between statements.
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            //iOffline Tables

            // VERSION LOG
            cmd.CommandText = "CREATE TABLE ioffline_app_version_log (version_id INTEGER PRIMARY KEY, version TEXT);";
            // Most CREATE TABLE statements here lack IF NOT EXISTS, so this method expects a
            // database without these tables. The version log must exist before
            // dpupdateInsertCurVer runs at the end.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // SETTINGS
            cmd.CommandText = "CREATE TABLE ioffline_settings (name TEXT, value TEXT, servertimebookmark INTEGER, servertimenote INTEGER);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // SITES_MASTER
            cmd.CommandText = "CREATE TABLE ioffline_sites_master (site_id INTEGER PRIMARY KEY, user_id TEXT, publisher_id INTEGER, site_title TEXT, site_url TEXT, logo_url TEXT, site_description TEXT, site_logo TEXT, created_date INTEGER, modified_date INTEGER, site_status TEXT, usertype TEXT, publishername TEXT, last_auth_date INTEGER, server_sync_time INTEGER, last_sync_date TEXT, sessionid TEXT, coverType TEXT DEFAULT 'M'); ";
            // coverType falls back to 'M' for rows inserted without it.
            DBManager.Instance.ExecuteQueryCommand(cmd);
           
            // iOfflineBook
            cmd.CommandText = "CREATE TABLE ioffline_book (dams_id TEXT PRIMARY KEY, site_id INTEGER, product_id INTEGER, product_url TEXT,title TEXT, author_name TEXT, By TEXT, subtitle TEXT, small_desc TEXT, main_desc TEXT, published_date INTEGER, edition TEXT, ISBN10 TEXT, ISBN13 TEXT, bookimage TEXT, updated_date INTEGER, site_rating_summary INTEGER, encryption_version TEXT, tocpath TEXT, md5_value TEXT, CP Boolean, preentitlementfileURL Text);";
            // dams_id is the primary key, so each book id can be stored only once, whatever its
            // site.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // THEMES
            cmd.CommandText = "CREATE TABLE ioffline_themes (theme_id INTEGER PRIMARY KEY, theme TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);
            
            // iOffline_Encryption
            cmd.CommandText = "CREATE TABLE ioffline_encryption (encryption_id INTEGER PRIMARY KEY, version TEXT, dams_id TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // iOffline_Bookmark
            cmd.CommandText = "CREATE TABLE ioffline_epub_bookmark (bookmarkid INTEGER PRIMARY KEY AUTOINCREMENT, userid TEXT, damsid TEXT, site_id INTEGER, chapter_number INTEGER, page_no INTEGER, bookmarktitle TEXT DEFAULT '', bookmarkdescription TEXT DEFAULT '', act_bkmark TEXT, opf_id TEXT DEFAULT '', createddate INTEGER, modifieddate INTEGER, origin TEXT DEFAULT '', device_id INTEGER, serverbookmarkid INTEGER, serverbookmarktitle TEXT DEFAULT '', serverbookmarkdescription TEXT DEFAULT '', dataStatus TEXT, flag TEXT DEFAULT '', deleteflag TEXT DEFAULT '');";
            // Each bookmark gets a local AUTOINCREMENT id that is kept apart from serverbookmarkid
            // and the server title and description columns, so local and server values can be held
            // side by side.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Epub_Hightlight
            cmd.CommandText = "CREATE TABLE ioffline_epub_highlight (highlightid INTEGER PRIMARY KEY AUTOINCREMENT, userid TEXT, highlighttext TEXT DEFAULT ' ', damsid TEXT, site_id INTEGER,  act_highlight TEXT DEFAULT '', opf_id TEXT DEFAULT '',chapter_number INTEGER, highlight_value TEXT DEFAULT '', note_text TEXT DEFAULT '', type TEXT DEFAULT '', highlight_color TEXT DEFAULT '', pageno INTEGER, highlightwordcount INTEGER, createddate TEXT, selectionTitle TEXT, modifieddate TEXT, serverhighlightid INTEGER, flag TEXT DEFAULT '',dataStatus TEXT, deleteflag TEXT DEFAULT '', institution_id TEXT DEFAULT '0', privacy TEXT DEFAULT '', annotationId TEXT DEFAULT '');";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // User pref
            cmd.CommandText = @"CREATE TABLE IF NOT EXISTS ioffline_user(user_id TEXT,site_id INTEGER, institution_id TEXT, usertype TEXT, username TEXT, password TEXT, title TEXT, firstname TEXT, lastname TEXT, print_enabled BOOLEAN DEFAULT FALSE NOT NULL, last_sync_date INTEGER,auth_status TEXT,auth_message TEXT,sync_status TEXT,sync_message TEXT,lastreadpage TINYINT DEFAULT '0',encryption_id INTEGER DEFAULT 1, apikey TEXT,siteCode TEXT, institutionName TEXT, entitlementEndPoint TEXT, portalSecEndPoint TEXT, deleteContent TEXT, deleteUserPersonalization TEXT, token TEXT DEFAULT '', refreshToken TEXT DEFAULT '');";
            // print_enabled defaults to FALSE and cannot be NULL, and encryption_id starts at 1.
            // token and refreshToken start as empty strings, which is what getScholarToken returns
            // for a user whose token was never set.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Site_user_book
            cmd.CommandText = @"CREATE TABLE IF NOT EXISTS ioffline_site_user_book(site_id INTEGER, user_id TEXT, dams_id TEXT, download_date INTEGER,download_percent INTEGER, download_status TEXT, download_site_status TEXT, lastread_date INTEGER, lastread_page INTEGER DEFAULT '0', lastread_chapter INTEGER DEFAULT '0', read_count INTEGER, bookthumbnailimage TEXT, subscription_start_date INTEGER, subscription_end_date INTEGER, expiry_date INTEGER,decryption_key TEXT,delete_flag TEXT,fileformat TEXT, isVideoBook TEXT, action_code TEXT, applyrule TEXT,filesize TEXT, no_of_pages INTEGER, PageMode TEXT, BrightnessLevel TEXT, CPFilePath TEXT, institution_id TEXT ,insightsSite_id TEXT ,insightTenant_id TEXT)";
            // Holds download and reading state per site, user and book. No key is declared, so the
            // schema does not reject duplicate rows for the same combination.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Page mapping
            cmd.CommandText = "CREATE TABLE IF NOT EXISTS ioffline_page_mapping(dams_id TEXT, pdf_page_number INTEGER, print_page_number TEXT)";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Device Details
            cmd.CommandText = "CREATE TABLE ioffline_device_details (app_id TEXT, created_date INTEGER, last_verified_date INTEGER, revokestatus TEXT, uuid TEXT, signature TEXT, es_endpoint TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // System Time Tracker
            cmd.CommandText = "CREATE TABLE ioffline_systemtime_tracker (systemtime_id INTEGER PRIMARY KEY, recent_date INTEGER);";
            // systemtime_id is the primary key; systemTimeInsert writes into this table at the end
            // of dbcreateTables.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Shelf
            cmd.CommandText = "CREATE TABLE addshelf (shelf_id INTEGER PRIMARY KEY AUTOINCREMENT, shelf_title TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Links shelves in addshelf to books by shelf_id. bsGetShef counts these rows, and
            // bsDeleteBook and bsDeleteShelf remove them.
            cmd.CommandText = "CREATE TABLE addshelf_books (shelf_id INTEGER, dams_id TEXT, site_id INTEGER, user_id TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Publisher List
            cmd.CommandText = "CREATE TABLE publisher_list (last_sync_date INTEGER);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Duplicate shelf
            cmd.CommandText = "CREATE TABLE duplicateShelf(dup_id INTEGER PRIMARY KEY AUTOINCREMENT, dup_shelf_id INTEGER, shelf_id INTEGER);";
            // bsGetShef counts these rows per shelf_id and reports the total as DuplicateCount.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //PDF Settings
            cmd.CommandText = "CREATE TABLE ioffline_pdf_settings(set_id INTEGER PRIMARY KEY AUTOINCREMENT, user_id TEXT, dams_id TEXT, site_id TEXT, brightness INTEGER, pdfView TEXT, coverView TEXT, PageView TEXT);";
            // Rows are keyed only by an AUTOINCREMENT set_id, so the schema allows more than one
            // settings row for the same user, book and site.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Print & Copy Text (Individual Print and copy permission)
            cmd.CommandText = "CREATE TABLE ioffline_PrintStatus(prn_id INTEGER PRIMARY KEY AUTOINCREMENT, bookid TEXT, printEnabled BOOLEAN DEFAULT FALSE NOT NULL, watermarkText BOOLEAN, watermarkTextSource TEXT, watermarkTextPosition TEXT, pageRangeType TEXT, pageRange TEXT,watermarkImage BOOLEAN,watermarkImageName TEXT,watermarkImagePosition TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //PDF Bookmark
            cmd.CommandText = "CREATE TABLE ioffline_pdf_bookmark (bookmarkid INTEGER PRIMARY KEY AUTOINCREMENT, userid TEXT, damsid TEXT, site_id TEXT, bookmarktitle TEXT DEFAULT '', bookmarkdescription TEXT DEFAULT '', bookmarkpagenumber INTEGER, createddate INTEGER, modifieddate INTEGER, serverbookmarkid TEXT, serverbookmarktitle TEXT DEFAULT '', serverbookmarkdescription TEXT DEFAULT '', flag TEXT DEFAULT '', action_code TEXT, lastsynctime TEXT, origin TEXT, dataStatus TEXT, deleteflag TEXT DEFAULT '');";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //PDF Note
            cmd.CommandText = "CREATE TABLE ioffline_pdf_notes (noteid	INTEGER PRIMARY KEY AUTOINCREMENT,userid	TEXT,notetitle	TEXT DEFAULT ' ',notedescription	TEXT DEFAULT '',damsid	TEXT,site_id	INTEGER,notenumber	INTEGER,selectedtext	TEXT,notepagenumber	INTEGER,notenextpagenumber	INTEGER,notexcoordinate	REAL,noteycoordinate	REAL,notex2coordinate	REAL,notey2coordinate	REAL,notepage2xcoordinate	REAL,notepage2ycoordinate	REAL,notepage2x2coordinate	REAL,notepage2y2coordinate	REAL,notewindowcolor	TEXT,notepagewidth	REAL,createddate	INTEGER,modifieddate	INTEGER,servernoteid	INTEGER,servernotetitle	TEXT DEFAULT '',servernotedescription	TEXT DEFAULT '',flag	TEXT DEFAULT '',type TEXT,action_code	TEXT,dataStatus TEXT, origin TEXT, lastsynctime TEXT, xfdfcoordinate TEXT, deleteflag	TEXT DEFAULT '');";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Brand Space banner
            cmd.CommandText = "CREATE TABLE ioffline_BSBanner (bannerId INTEGER PRIMARY KEY,accountId TEXT,enable TEXT,bannerType TEXT,bannerURLPortrait TEXT,bannerURLLandscape TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //BS publisher category
            cmd.CommandText = "CREATE TABLE ioffline_BSCategory (categoryId INTEGER PRIMARY KEY,categoryLevel TEXT,categoryName TEXT,categoryDescription TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //New bookshell service
            cmd.CommandText = "CREATE TABLE ioffline_publishers (accountId INTEGER PRIMARY KEY,accountName TEXT,logoUrl TEXT,portalUrl TEXT,categoryId TEXT,description TEXT,enable TEXT);";
            // accountId is the primary key, so each publisher account can appear only once.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //New bookshell service platformsupport
            cmd.CommandText = "CREATE TABLE ioffline_BSPlatformSupport (sp_id INTEGER PRIMARY KEY AUTOINCREMENT,accountId TEXT,ws_tablet TEXT,ws_phone TEXT,an_tablet TEXT,an_phone TEXT,ap_tablet TEXT,ws_desktop TEXT,ap_phone TEXT,lx_desktop TEXT,ap_desktop TEXT);";
            DBManager.Instance.ExecuteQueryCommand(cmd);            

            //ePub Media Files            
            cmd.CommandText = "CREATE TABLE ePubMedia (id INTEGER PRIMARY KEY AUTOINCREMENT,dams_id TEXT,user_id TEXT,mediaid TEXT,mediaDownloadStatus INTEGER);";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Audit log Events
            cmd.CommandText = "CREATE TABLE zallenor_Insight (site_id TEXT,user_id TEXT,dams_id TEXT,event_name TEXT,event_timestamp INTEGER DEFAULT '0',server_synced TEXT DEFAULT OFFLINE ,insightsSite_id TEXT,insightTenant_id TEXT ,ISBN TEXT ,filesize TEXT DEFAULT 0,fileFormat TEXT );";
            // event_timestamp defaults to '0' and filesize to 0 for events stored without them.
            DBManager.Instance.ExecuteQueryCommand(cmd);
           

            //Copy Text Length
            cmd.CommandText = "CREATE TABLE ioffline_CopyStatus( book_id TEXT,site_id TEXT, user_id TEXT, copyEnabled BOOLEAN DEFAULT FALSE NOT NULL, copyLimit INTEGER DEFAULT 0, currentCopy INTEGER DEFAULT '0');";
            // Copying starts disabled with copyLimit and currentCopy both at 0, unless a row
            // supplies other values.
            DBManager.Instance.ExecuteQueryCommand(cmd);

            //Scholar Audit insight
            cmd.CommandText = "CREATE TABLE Scholar_Insight (site_id TEXT,user_id TEXT,dams_id TEXT,event_name TEXT,event_timestamp INTEGER DEFAULT '0',server_synced TEXT DEFAULT OFFLINE ,insightsSite_id TEXT,insightTenant_id TEXT ,ISBN TEXT ,fileFormat TEXT ,yearofpublication TEXT ,chaptertitle TEXT ,sectiontitle TEXT ,pagenumber TEXT ,pagedisplaynumber TEXT ,usertype TEXT ,metrictype TEXT ,searchkeyword TEXT ,appUUID TEXT ,sessionid TEXT ,chaptercount TEXT ,institutionid TEXT );";
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // Disposed before the follow-up calls, which build their own commands.
            cmd.Dispose();
            // The order is required: the version row is inserted only after
            // ioffline_app_version_log exists. Then the site configuration table is created and
            // systemTimeInsert writes its record.
            dpupdateInsertCurVer();
            creatIofflineSiteSettings();
            systemTimeInsert();
        }

        internal void UpdateSessionId(Scholar_Token_Parser dataresponse)
        {
        }

        internal string getScholarToken(string userID, long siteID)
        {
            System.Console.WriteLine("bsGetPublisherBooks");
            // The user id has its quotes doubled, while the numeric site id is embedded directly.
            string cmdText = "SELECT token FROM ioffline_user WHERE user_id = '" + userID?.Replace("'", "''") + "' AND site_id = " + siteID.ToString() + ";";
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(cmdText);
            // Returns the first column of the first matching row. A user row for this site must
            // exist, because with no rows the Rows indexer throws. A NULL token becomes an empty
            // string through DBNull.ToString.
            return dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// Brings the stored application version up to date.
        /// </summary>
        public void dbupdateTables()
        { 
            // Gets "0.0" back when no version row exists, so a missing row leads to an insert
            // rather than an update.
            string version_no = dpupdateCheckCurVer();
            if (version_no == "0.0")
            {
                dpupdateInsertCurVer();
            }
            else
            {
                // Versions are compared as strings: a stored "2.1" against a current "2.2"
                // triggers the update, and equal strings do nothing. The configuration table
                // statement uses IF NOT EXISTS, so running it on each version change leaves an
                // existing table untouched.
                if (version_no != this.version.ToString())
                {
                    dpupdateUpdateCurVer();
                    this.creatIofflineSiteSettings();
                }
            }
        }

        /// <summary>
        /// ioffline_sites_Settings
        /// </summary>
        private void creatIofflineSiteSettings()
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // Bookmarks, notes and highlights default to 'on', the other feature switches default
            // to 'off', and copyTextLength defaults to 0.
            cmd.CommandText = "CREATE TABLE IF NOT EXISTS ioffline_sites_Configuration (site_id INTEGER , user_id TEXT, usertype TEXT, created_date INTEGER, modified_date INTEGER, bookmarks_enabled TEXT DEFAULT 'on', note_enabled TEXT DEFAULT 'on', highlight_enabled TEXT DEFAULT 'on', copyText_enabled TEXT DEFAULT 'off', copyTextLength  INTEGER  DEFAULT 0,dictionary_enabled TEXT DEFAULT 'off', citations_enabled TEXT DEFAULT 'off', defaultPage_enabled TEXT DEFAULT 'off', defaultFitto_enabled TEXT DEFAULT 'off', print_enabled TEXT DEFAULT 'off'); ";
            DBManager.Instance.ExecuteQueryCommand(cmd);
        }

        /// <summary>
        /// This method inserts current offlinebrowser version in to local database
        /// </summary>
        private void dpupdateInsertCurVer()
        {            
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // version_id is fixed at 1, the row that the check and update methods address. Because
            // it is the primary key, only one such row can exist.
            cmd.CommandText = "INSERT INTO ioffline_app_version_log(version_id, version) VALUES(@p1, @p2)";
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p1", 1));
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p2", this.version));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();            
        }

        private void dpupdateUpdateCurVer()
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // The version is embedded as text, and a null version becomes an empty string.
            // version_id='1' matches the INTEGER key because SQLite converts the text to a number
            // before comparing.
            cmd.CommandText = "UPDATE ioffline_app_version_log SET version='" + this.version?.ToString() + "' WHERE version_id='1'";
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose(); 
        }

        /// <summary>
        /// This method returns current apllication version present in ioffline_app_version_log table
        /// </summary>
        /// <returns></returns>
        private string dpupdateCheckCurVer()
        {
            string cmd = "SELECT *  FROM ioffline_app_version_log where version_id='1';";
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(cmd);
            // An empty result means no version has been recorded yet.
            if (dt.Rows.Count == 0)
            {
                return "0.0";
            }
            else
            {
                return dt.Rows[0]["version"].ToString();
            }
        }

        public void accGetAccounts()
        {
            DataTable dt = new DataTable();
            ObservableCollection<AccountModel> Accounts = new ObservableCollection<AccountModel>();
            ObservableCollection<AccountModel> AccountsInstitu = new ObservableCollection<AccountModel>();
            // Inner join on site_id gives one row per stored user of each stored site. Sites
            // without users and users without a site are left out.
            string cmd = "SELECT sm.site_id,sm.site_url,sm.logo_url,sm.site_status, sm.site_logo, sm.last_auth_date,sm.last_sync_date, u.user_id,u.username,u.password,u.firstname,u.lastname,u.usertype,u.last_sync_date,u.auth_status,u.auth_message,u.sync_status,u.sync_message, sm.publishername,u.encryption_id,u.institution_id FROM ioffline_sites_master as sm, ioffline_user as u WHERE sm.site_id=u.site_id";
            dt = DBManager.Instance.returnDataTable(cmd);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string publishername = dt.Rows[i]["publishername"].ToString();
                string site_logo = dt.Rows[i]["logo_url"].ToString(); ;
                // Prefers a cached logo: if a file with the URL's file name exists in the images
                // folder under the Personal folder and the application folder, that local path
                // replaces the URL. Otherwise the stored URL is kept. For example, a URL ending in
                // logo.png resolves to the cached images/logo.png when that file is present.
                if (System.IO.File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + System.IO.Path.GetFileName(site_logo)))
                {
                    site_logo = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + System.IO.Path.GetFileName(site_logo);
                }
                int site_id = Convert.ToInt32(dt.Rows[i]["site_id"]);
                // user_id is stored as TEXT but converted to int here. A non-numeric id makes
                // Convert.ToInt32 throw, which stops the whole load.
                int user_id = Convert.ToInt32(dt.Rows[i]["user_id"]);
                string auth_status = dt.Rows[i]["auth_status"].ToString();
                string auth_message = dt.Rows[i]["auth_message"].ToString();
                int encryption_id = Convert.ToInt32(dt.Rows[i]["encryption_id"]);
                string firstname = dt.Rows[i]["firstname"].ToString();
                string last_auth_date = dt.Rows[i]["last_auth_date"].ToString();
                string lastname = dt.Rows[i]["lastname"].ToString();
                string last_sync_date = dt.Rows[i]["last_sync_date"].ToString();
                string password = dt.Rows[i]["password"].ToString();
                string site_status = dt.Rows[i]["site_status"].ToString();
                string site_url = dt.Rows[i]["site_url"].ToString();
                string sync_message = dt.Rows[i]["sync_message"].ToString();
                string sync_status = dt.Rows[i]["sync_status"].ToString();
                string usertype = dt.Rows[i]["usertype"].ToString();
                string username = dt.Rows[i]["username"].ToString();
                string InstitutionID = "";
                // Each row with a non-empty institution id overwrites
                // OfflineModel.Instance.currentInstitutionId, so after the loop it holds the value
                // from the last such row.
                if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[i]["institution_id"])))
                {
                    OfflineModel.Instance.currentInstitutionId = dt.Rows[i]["institution_id"].ToString();
                    InstitutionID = Convert.ToString(dt.Rows[i]["institution_id"]);
                }
                // Repeats the cached-logo lookup with the file name trimmed. When the first lookup
                // already matched, this produces the same path.
                if (System.IO.File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + System.IO.Path.GetFileName(site_logo.Trim())))
                {
                    site_logo = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "/images/" + System.IO.Path.GetFileName(site_logo);
                }
                // Rows are split by usertype. NORMAL accounts go to one list and get a book count
                // from getPublisherBooksCount for their site and user. INSTITUTIONAL and
                // INSTITUTIONAL_USER accounts go to the other list without that count. Any other
                // usertype is dropped.
                if (dt.Rows[i]["usertype"].ToString() == Enum.AccountType.NORMAL.Value)
                {
                    Accounts.Add(new AccountModel
                    {
                        publishername = publishername,
                        site_logo = site_logo,
                        site_id = site_id,
                        auth_message = auth_message,
                        user_id = user_id,
                        auth_status = auth_status,
                        encryption_id = encryption_id,
                        firstname = firstname,
                        last_auth_date = last_auth_date,
                        lastname = lastname,
                        last_sync_date = last_sync_date,
                        password = password,
                        site_status = site_status,
                        site_url = site_url,
                        sync_message = sync_message,
                        sync_status = sync_status,
                        username = username,
                        usertype = usertype,
                        Institution_id = InstitutionID,
                        subscript = getPublisherBooksCount(site_id.ToString(),user_id.ToString())
                    });
                }
                else if (dt.Rows[i]["usertype"].ToString() == Enum.AccountType.INSTITUTIONAL.Value || dt.Rows[i]["usertype"].ToString() == Enum.AccountType.INSTITUTIONAL_USER.Value)
                {
                    AccountsInstitu.Add(new AccountModel
                    {
                        publishername = publishername,
                        site_logo = site_logo,
                        site_id = site_id,
                        auth_message = auth_message,
                        user_id = user_id,
                        auth_status = auth_status,
                        encryption_id = encryption_id,
                        firstname = firstname,
                        last_auth_date = last_auth_date,
                        lastname = lastname,
                        last_sync_date = last_sync_date,
                        password = password,
                        site_status = site_status,
                        site_url = site_url,
                        sync_message = sync_message,
                        sync_status = sync_status,
                        username = username,
                        Institution_id = InstitutionID,
                        usertype = usertype
                    });
                }
            }          
            // Each list is sorted by publisher name and published only when it is non-empty, so an
            // empty result leaves the earlier AccountsNor or accountsArrCollInst in place.
            // bsGetAllBooks("") runs only when normal accounts exist.
            if (Accounts.Count > 0)
            {
                Accounts = new ObservableCollection<AccountModel>(Accounts.OrderBy(i => i.publishername));
                BookShelfViewModel.Instance.AccountsNor = Accounts;
                bsGetAllBooks("");
            }
            if (AccountsInstitu.Count > 0)
            {
                AccountsInstitu = new ObservableCollection<AccountModel>(AccountsInstitu.OrderBy(i => i.publishername));
                BookShelfViewModel.Instance.accountsArrCollInst = AccountsInstitu;
            }
            // Accounts is cleared and refilled in place, so anything bound to that
            // ObservableCollection is notified. Normal accounts come first, then institutional
            // ones; Union drops any item the default comparer treats as equal to an earlier one.
            BookShelfViewModel.Instance.Accounts.Clear();
            foreach(var item in Accounts.Union(AccountsInstitu))
            {
                BookShelfViewModel.Instance.Accounts.Add(item);
            }
            dt.Dispose();           
        }
        
        public void bsAddShef(AddShlefModel item)
        {
            // shelf_id comes from AUTOINCREMENT, and the title is bound as a parameter, so quotes
            // in it need no escaping.
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            cmd.CommandText = "INSERT INTO addshelf(shelf_title) VALUES(@p1)";
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p1", item.AddShelfTitle));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();                      
        }

        public bool checkBookExist(AddShlefModel item, string dams_id, string user_id, string site_id)
        {
            // Looks for the book in the given shelf and site and returns true when at least one
            // row matches. Text ids have their quotes doubled, and the quoted shelf and site ids
            // compare numerically through INTEGER affinity.
            string cmd = "SELECT *  FROM addshelf_books where shelf_id='" + item.AddShelfId.ToString() + "' and dams_id='" + dams_id?.Replace("'", "''") + "' and  site_id='" + site_id?.Replace("'", "''") + "';";
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(cmd);
            if (dt.Rows.Count == 0)
                return false;
            else
                return true;
        }

        public void bsGetShef()
        {
            // Shelves are read in id order and are re-sorted by title before publishing.
            String cmd = "SELECT shelf_id, shelf_title from addshelf order by shelf_id;";
            ObservableCollection<AddShlefModel> ObjCollection = new ObservableCollection<AddShlefModel>();
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(cmd);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int shelfID = Convert.ToInt32(dt.Rows[i]["shelf_id"]);
                string shelftitle = dt.Rows[i]["shelf_title"].ToString();

                // Two count queries run for each shelf: duplicateShelf rows for the shelf become
                // DuplicateCount, and addshelf_books rows become the book count.
                cmd = "select count(*) as DCount from duplicateShelf where shelf_id='" + shelfID.ToString() + "'";
                DataTable dt1 = new DataTable();
                dt1 = DBManager.Instance.returnDataTable(cmd);
                int dupCount = 0;
                if (dt1.Rows.Count > 0)
                    dupCount = Convert.ToInt32(dt1.Rows[0]["DCount"]);
                dt1.Clear();

                cmd = "select count(*) as BCount from addshelf_books where shelf_id='" + shelfID.ToString() + "'";
                dt1 = DBManager.Instance.returnDataTable(cmd);
                int bookCount = 0;
                if (dt1.Rows.Count > 0)
                    bookCount = Convert.ToInt32(dt1.Rows[0]["BCount"]);

                // The book count is shown in parentheses, e.g. a shelf with 3 books gives "(3)"
                // and an empty shelf gives "(0)".
                ObjCollection.Add(new AddShlefModel()
                {
                    AddShelfTitle = shelftitle,
                    AddShelfBookCount = "(" + bookCount.ToString() + ")",
                    AddShelfId = shelfID,
                    DuplicateCount = dupCount
                });
                dt1.Dispose();                
            }
            dt.Dispose();           
            // Sorted by title with the default string comparer. The new collection replaces
            // AddShelfColl rather than updating the existing one.
            ObjCollection = new ObservableCollection<AddShlefModel>(ObjCollection.OrderBy(i => i.AddShelfTitle));
            BookShelfViewModel.Instance.AddShelfColl = ObjCollection;
        }

        public void bsEditShef(AddShlefModel item)
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // The title is bound as a parameter, while the numeric shelf id is embedded directly.
            cmd.CommandText = "UPDATE addshelf SET shelf_title=@p1 WHERE shelf_id=" + item.AddShelfId.ToString();
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p1", item.AddShelfTitle));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
        }

        public void bsDeleteBook(AddShlefModel item, string dams_id, string site_id)
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // Removes only this book's link in this shelf and site, so the same book stays in
            // other shelves. site_id is bound as text, and the column's INTEGER affinity converts
            // it before comparing.
            cmd.CommandText = "DELETE FROM addshelf_books where shelf_id='" + item.AddShelfId.ToString() + "' and dams_id=@p1 and  site_id=@p2;";
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p1", dams_id));
            cmd.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@p2", site_id));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
        }

        public void bsDeleteShelf(AddShlefModel item)
        {
            System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand();
            // Book links are deleted before the shelf row. Both statements run through the same
            // command object, with its text swapped between runs.
            cmd.CommandText = "DELETE FROM addshelf_books where shelf_id='" + item.AddShelfId.ToString() + "';";
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.CommandText = "DELETE FROM addshelf WHERE shelf_id=" + item.AddShelfId.ToString();
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
        }

        public int bsDuplicateCount(string shelfName)
        {
            // Counts shelves whose title equals the name exactly, using SQLite's default
            // case-sensitive comparison. With one shelf named Fiction, "Fiction" gives 1 and
            // "fiction" gives 0. addShelf resolves to addshelf because SQLite table names are
            // case-insensitive.
            string cmd = "select count(shelf_id) as dup_count from addShelf where shelf_title='" + shelfName?.Replace("'", "''") + "'";
            DataTable dt = new DataTable();
            dt = DBManager.Instance.returnDataTable(cmd);
            int dupCount = 0;
            if (dt.Rows.Count > 0)
                dupCount = Convert.ToInt32(dt.Rows[0]["dup_count"]);
            dt.Dispose();
            return dupCount;
        }   
    }
}

/*
 * Keeps a local SQLite store of shelves, user accounts and epub bookmarks, and rebuilds the
 * collections that the view models show from it. The shelf methods copy a shelf row and the book
 * rows mapped to it, or add one book to a shelf. accAddUserAccounts is the entry point for account
 * data. It inserts or refreshes the site row, queues a background sync for new non-institutional
 * sites, then calls accValidateUserTable, which chooses between accInsertUserTable and
 * accQueryUserTable. When the account gate lets the data through, both paths end by reloading the
 * account lists into BookShelfViewModel. The bookmark methods insert, soft- or hard-delete, and
 * load the bookmarks of the book held by ReaderViewModel, and parameterized reads go through
 * returnParamDataTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Windows;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Managers
{
    public partial class DBQueryManager
    {
        /// <summary>
        /// Creates a new addshelf row with item's title and records in duplicateShelf that this new
        /// shelf copies item.AddShelfId. It returns the new shelf's id, or 0 if the max query
        /// returns no rows.
        /// </summary>
        public int bsDuplicateShelf(AddShlefModel item)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = "INSERT INTO addshelf(shelf_title) VALUES(@p1)";
            cmd.Parameters.Add(new SQLiteParameter("@p1", item.AddShelfTitle));
            DBManager.Instance.ExecuteQueryCommand(cmd);

            // The new id is taken as the highest shelf_id, so it names the row just inserted only
            // if ids grow and no other insert lands in between.
            string getDamsId = "select max(shelf_id) as shelf_id from addShelf";
            DataTable Dt = new DataTable();
            Dt = DBManager.Instance.returnDataTable(getDamsId);
            int Dshelf_id = 0;
            if (Dt.Rows.Count > 0)
                Dshelf_id = Convert.ToInt32(Dt.Rows[0]["shelf_id"]);
            Dt.Dispose();
            // dup_shelf_id gets the newly created shelf and shelf_id gets the source shelf.
            cmd.CommandText = "INSERT INTO duplicateShelf(dup_shelf_id,shelf_id) VALUES(@p1,@p2)";
            cmd.Parameters.Add(new SQLiteParameter("@p1", Dshelf_id));
            cmd.Parameters.Add(new SQLiteParameter("@p2", item.AddShelfId));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
            return Dshelf_id;
        }

        /// <summary>
        /// Copies every addshelf_books row of shelf_id to dup_shelf_id, keeping dams_id, site_id
        /// and user_id. Passing bsDuplicateShelf's return value as dup_shelf_id gives the new shelf
        /// the same books as its source.
        /// </summary>
        public void bsBookMapping(int shelf_id, int dup_shelf_id)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            // All source rows are read first and then inserted one by one. A shelf with no books
            // writes nothing.
            string epubDamsQuery = "SELECT dams_id, site_id, user_id from addshelf_books where shelf_id='" + shelf_id.ToString() + "';";
            DataTable epubDamsQueryDt = new DataTable();
            epubDamsQueryDt = DBManager.Instance.returnDataTable(epubDamsQuery);
            for (int i = 0; i < epubDamsQueryDt.Rows.Count; i++)
            {
                cmd.CommandText = "insert into addshelf_books(shelf_id,dams_id,site_id,user_id) values(@p1,@p2,@p3,@p4)";
                cmd.Parameters.Add(new SQLiteParameter("@p1", dup_shelf_id));
                cmd.Parameters.Add(new SQLiteParameter("@p2", epubDamsQueryDt.Rows[i]["dams_id"].ToString()));
                cmd.Parameters.Add(new SQLiteParameter("@p3", epubDamsQueryDt.Rows[i]["site_id"].ToString()));
                cmd.Parameters.Add(new SQLiteParameter("@p4", epubDamsQueryDt.Rows[i]["user_id"].ToString()));
                DBManager.Instance.ExecuteQueryCommand(cmd);
            }
            epubDamsQueryDt.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Adds one book to a shelf unless a row with the same shelf, dams_id and site_id already
        /// exists. user_id is not part of the check, so a second call for the same book under
        /// another user_id is skipped.
        /// </summary>
        public void bsAddBook(AddShlefModel item, string dams_id, string site_id, string user_id)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            string statusQuery = "SELECT * FROM addshelf_books where shelf_id=@shelf_id and dams_id=@dams_id and  site_id=@site_id;";
            DataTable statusDt = new DataTable();
            statusDt = returnParamDataTable(statusQuery, new SQLiteParameter("@shelf_id", item.AddShelfId.ToString()), new SQLiteParameter("@dams_id", dams_id), new SQLiteParameter("@site_id", site_id));
            // Inserts only when the lookup is empty; a duplicate request leaves the table
            // unchanged and throws nothing.
            if (statusDt.Rows.Count == 0)
            {
                cmd.CommandText = "INSERT INTO addshelf_books(shelf_id,dams_id,site_id,user_id) VALUES(@p1,@p2,@p3,@p4)";
                cmd.Parameters.Add(new SQLiteParameter("@p1", item.AddShelfId));
                cmd.Parameters.Add(new SQLiteParameter("@p2", dams_id));
                cmd.Parameters.Add(new SQLiteParameter("@p3", site_id));
                cmd.Parameters.Add(new SQLiteParameter("@p4", user_id));
                DBManager.Instance.ExecuteQueryCommand(cmd);
            }

            statusDt.Dispose();
            cmd.Dispose();
        }

        //Insert account details

        public void accAddUserAccounts(Hashtable data)
        {
            // The data table must hold site_id, userType, userId, siteUrl, siteLogoUrl,
            // publisherName, last_sync_time, publisherID and CoverType. It also needs
            // institutionId, because accValidateUserTable calls ToString on it, and sessionid in
            // Scholar mode. A missing userType or site_id throws a NullReferenceException, because
            // ToString is called on a null entry.
            SQLiteCommand cmd = new SQLiteCommand();

            string queryToCheckSiteDetails = "SELECT site_id, usertype, publishername FROM ioffline_sites_master where site_id=@site_id";
            DataTable sitedataTable = new DataTable();
            sitedataTable = returnParamDataTable(queryToCheckSiteDetails, new SQLiteParameter("@site_id", data["site_id"]));

            // There are three cases. With no site row, the row is inserted and a sync is queued.
            // With exactly one row where the stored usertype is INSTITUTIONAL or the incoming type
            // is INSTITUTIONAL_USER, the row is refreshed. Otherwise the site row stays as it is.
            // accValidateUserTable runs in all three cases.
            if (sitedataTable.Rows.Count == 0)
            {
                // A new site starts as ACTIVE with server_sync_time "0". logo_url and site_logo
                // both get siteLogoUrl, and last_auth_date and last_sync_date both get
                // last_sync_time.
                cmd.CommandText = "INSERT INTO ioffline_sites_master(site_id,site_status,publisher_id,user_id,site_url,logo_url, site_logo, publishername,last_auth_date,last_sync_date,server_sync_time,usertype, coverType,sessionid) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14)";
                cmd.Parameters.Add(new SQLiteParameter("@p1", data["site_id"]));
                cmd.Parameters.Add(new SQLiteParameter("@p2", "ACTIVE"));
                cmd.Parameters.Add(new SQLiteParameter("@p3", data["publisherID"]));
                cmd.Parameters.Add(new SQLiteParameter("@p4", data["userId"]));
                cmd.Parameters.Add(new SQLiteParameter("@p5", data["siteUrl"]));
                cmd.Parameters.Add(new SQLiteParameter("@p6", data["siteLogoUrl"]));
                cmd.Parameters.Add(new SQLiteParameter("@p7", data["siteLogoUrl"]));
                cmd.Parameters.Add(new SQLiteParameter("@p8", data["publisherName"]));
                cmd.Parameters.Add(new SQLiteParameter("@p9", data["last_sync_time"]));
                cmd.Parameters.Add(new SQLiteParameter("@p10", data["last_sync_time"]));
                cmd.Parameters.Add(new SQLiteParameter("@p11", "0"));
                cmd.Parameters.Add(new SQLiteParameter("@p12", data["userType"]));
                cmd.Parameters.Add(new SQLiteParameter("@p13", data["CoverType"]));
                // sessionid is stored only in Scholar mode; otherwise the column gets an empty
                // string.
                if (OfflineModel.Instance.Scholar)
                {
                    cmd.Parameters.Add(new SQLiteParameter("@p14", data["sessionid"]));
                }
                else
                {
                    cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                }

                DBManager.Instance.ExecuteQueryCommand(cmd);

                // The sync target's strings are read on the calling thread. The worker closure
                // still reads data["userType"] later, so that entry must stay in the table.
                SyncCommand sync = new SyncCommand();
                sync.siteUrl = data["siteUrl"].ToString();
                sync.uid = data["userId"].ToString();
                sync.site_id = data["site_id"].ToString();

                // The sync runs on a thread-pool thread, so this method returns before it
                // finishes. Any exception from the sync is only written to the console, so the
                // caller never sees a sync failure.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        // INSTITUTIONAL accounts get no sync here, but their site row is still
                        // inserted above.
                        if (data["userType"].ToString() != AccountType.INSTITUTIONAL.Value) // For normal user
                        {
                            sync.execute();
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Message :-138-: " + e.ToString());
                    }
                });
            }
            else if (sitedataTable.Rows.Count == 1 && ((sitedataTable.Rows[0]["usertype"].ToString() == AccountType.INSTITUTIONAL.Value) || (data["userType"].ToString() == AccountType.INSTITUTIONAL_USER.Value)))
            {
                // @p3 and @p5 each appear twice in the SQL but are bound once, so the two logo
                // columns and the two date columns get the same values.
                cmd.CommandText = "UPDATE ioffline_sites_master set user_id=@p1, site_url=@p2, logo_url =@p3, site_logo =@p3" +
                    ", publishername =@p4, last_auth_date =@p5, last_sync_date =@p5, server_sync_time = 0, usertype =@p6 WHERE site_id=@p7";
                // Convert.ToString turns a missing key (null) into an empty string instead of
                // throwing, unlike the insert branch, which binds the raw values.
                cmd.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(data["userId"])));
                cmd.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(data["siteUrl"])));
                cmd.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(data["siteLogoUrl"])));
                cmd.Parameters.Add(new SQLiteParameter("@p4", Convert.ToString(data["publisherName"])));
                cmd.Parameters.Add(new SQLiteParameter("@p5", Convert.ToString(data["last_sync_time"])));
                cmd.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(data["userType"])));
                cmd.Parameters.Add(new SQLiteParameter("@p7", data["site_id"]));
                DBManager.Instance.ExecuteQueryCommand(cmd);
            }

            cmd.Dispose();
            sitedataTable.Dispose();

            // Runs after every branch, including the one that left the site row untouched, so the
            // user table is checked on each call.
            accValidateUserTable(data);
        }

        //Validate user table before insert
        private void accValidateUserTable(Hashtable data)
        {
            // The user lookup and write happen only when bsCPAccountExists returns a table for
            // this site and institutionId. A null result means no user write and no reload of the
            // account lists.
            SQLiteCommand cmd = new SQLiteCommand();
            String usertype = data["userType"].ToString();
            string queryToCheckUserDetails = "";

            DataTable cpdataTbale = bsCPAccountExists(data["site_id"].ToString(), data["institutionId"].ToString());
            if (cpdataTbale == null)
            {
                //DO nothing
            }
            else
            {
                // NORMAL accounts match on user_id, INSTITUTIONAL_USER accounts on user_id and
                // institution_id, and INSTITUTIONAL accounts on institution_id alone, always
                // within the site.
                if (usertype == AccountType.NORMAL.Value)
                {
                    queryToCheckUserDetails = "SELECT site_id, usertype, user_id FROM ioffline_user where site_id=@site_id AND usertype=@usertype AND user_id=@user_id;";
                }
                else if (usertype == AccountType.INSTITUTIONAL_USER.Value)
                {
                    queryToCheckUserDetails = "SELECT site_id, usertype, user_id, institution_id FROM ioffline_user where site_id=@site_id AND usertype=@usertype AND user_id=@user_id AND institution_id=@institution_id;";
                }
                else if (usertype == AccountType.INSTITUTIONAL.Value)
                {
                    queryToCheckUserDetails = "SELECT site_id, usertype, institution_id FROM ioffline_user where site_id=@site_id AND usertype=@usertype AND institution_id=@institution_id;";
                }

                DataTable dataTable = new DataTable();
                // All four parameters are bound for each query; each query names only the ones it
                // needs.
                dataTable = returnParamDataTable(queryToCheckUserDetails, new SQLiteParameter("@site_id", data["site_id"]), new SQLiteParameter("@usertype", Convert.ToString(data["userType"])), new SQLiteParameter("@user_id", Convert.ToString(data["userId"])), new SQLiteParameter("@institution_id", Convert.ToString(data["institutionId"])));
                // With no match the user row is written by accInsertUserTable, which reloads the
                // lists itself. With a match only the lists are reloaded, and the stored row is
                // not refreshed.
                if (dataTable.Rows.Count == 0)
                    accInsertUserTable(data);
                else
                    accQueryUserTable();

                dataTable.Dispose();
                cmd.Dispose();
            }
        }
        //Insert Useraccdata
        private void accInsertUserTable(Hashtable data)
        {
            // Despite its name, this method decides on its own between updating and inserting,
            // based on its own lookup. For the two publisher brandings compared against Resources,
            // rows are keyed by institution_id. For all others they are keyed by user_id.
            // updateKey carries that choice into the UPDATE.
            SQLiteCommand cmd = new SQLiteCommand();
            // One command on a connection from DBManager serves both the lookup and the write that
            // follows.
            cmd.Connection = DBManager.Instance.Openconn();
            string updateKey = "user_id=@p1";

            if (OfflineModel.Instance.publisher_branding == Resources.CYLATIX_Reader || OfflineModel.Instance.publisher_branding == Resources.TALVOVEX_ValviRen)
            {
                cmd.CommandText = "SELECT *  FROM ioffline_user WHERE institution_id=@institution_id AND site_id=@site_id";
                cmd.Parameters.Add(new SQLiteParameter("@institution_id", Convert.ToString(data["institutionId"])));
                updateKey = "institution_id=@p6";
            }
            else
            {
                cmd.CommandText = "SELECT *  FROM ioffline_user WHERE user_id=@user_id AND site_id=@site_id";
                cmd.Parameters.Add(new SQLiteParameter("@user_id", Convert.ToString(data["userId"])));
            }
            cmd.Parameters.Add(new SQLiteParameter("@site_id", Convert.ToString(data["site_id"])));
            SQLiteDataAdapter sda = new SQLiteDataAdapter();
            sda.SelectCommand = cmd;
            DataTable dataTable = new DataTable();
            sda.Fill(dataTable);
            // The same command is reused for the write. Without clearing, the lookup parameters
            // would still be attached to it.
            cmd.Parameters.Clear();
            // With institution keying, the existing row can take a new user_id. For example, a
            // stored row with institution 7 and user 3, called with userId 5 and institutionId 7,
            // becomes user 5. @p6 is bound in both keying cases but named only in the institution
            // WHERE clause.
            if (dataTable.Rows.Count > 0)
            {
                // The update matches on site and on the same key used by the lookup.
                cmd.CommandText = "UPDATE ioffline_user set user_id=@p1, usertype =@p2, username =@p3, last_sync_date =@p4 WHERE site_id=@p5 AND " + updateKey + ";";
                cmd.Parameters.Add(new SQLiteParameter("@p1", Convert.ToString(data["userId"])));
                cmd.Parameters.Add(new SQLiteParameter("@p2", Convert.ToString(data["userType"])));
                cmd.Parameters.Add(new SQLiteParameter("@p3", Convert.ToString(data["username"])));
                cmd.Parameters.Add(new SQLiteParameter("@p4", data["last_sync_time"]));
                cmd.Parameters.Add(new SQLiteParameter("@p5", data["site_id"]));
                cmd.Parameters.Add(new SQLiteParameter("@p6", Convert.ToString(data["institutionId"])));
            }
            else
            {
                // New rows get an empty password, title "Mr", and the literal "Imp" for any
                // missing firstname or lastname. lastreadpage and encryption_id start at "0", and
                // the tokens come from OfflineModel.
                cmd.CommandText = "INSERT INTO ioffline_user(user_id,site_id,institution_id,usertype,username,password,title,firstname,lastname,lastreadpage,encryption_id,token,refreshToken) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13)";
                cmd.Parameters.Add(new SQLiteParameter("@p1", data["userId"]));
                cmd.Parameters.Add(new SQLiteParameter("@p2", data["site_id"]));
                cmd.Parameters.Add(new SQLiteParameter("@p3", data["institutionId"]));
                cmd.Parameters.Add(new SQLiteParameter("@p4", data["userType"]));
                cmd.Parameters.Add(new SQLiteParameter("@p5", data["username"]));
                cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                cmd.Parameters.Add(new SQLiteParameter("@p7", "Mr"));
                if (data.ContainsKey("firstname"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@p8", data["firstname"]));
                }
                else
                { cmd.Parameters.Add(new SQLiteParameter("@p8", "Imp")); }
                if (data.ContainsKey("lastname"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@p9", data["lastname"]));
                }
                else
                { cmd.Parameters.Add(new SQLiteParameter("@p9", "Imp")); }
                cmd.Parameters.Add(new SQLiteParameter("@p10", "0"));
                cmd.Parameters.Add(new SQLiteParameter("@p11", "0"));
                cmd.Parameters.Add(new SQLiteParameter("@p12", OfflineModel.Instance.Token));
                cmd.Parameters.Add(new SQLiteParameter("@p13", OfflineModel.Instance.RefreshToken));
            }

            // One execute serves either branch. The reload after it makes the new or changed row
            // appear in the account lists.
            DBManager.Instance.ExecuteQueryCommand(cmd);
            accQueryUserTable();
            cmd.Dispose();
        }

        /// <summary>
        /// Rebuilds the account lists from the inner join of users and sites, so a user with no
        /// site row is left out. Each row goes into the full list; NORMAL and INSTITUTIONAL rows
        /// also go into their own lists, while INSTITUTIONAL_USER rows appear only in the full
        /// list. Each list is sorted by publisher name and assigned to BookShelfViewModel.
        /// </summary>
        public void accQueryUserTable()
        {
            ObservableCollection<AccountModel> _tempAccountArrColl = new ObservableCollection<AccountModel>();
            ObservableCollection<AccountModel> _tempAccountNor = new ObservableCollection<AccountModel>();
            ObservableCollection<AccountModel> _tempAccountIns = new ObservableCollection<AccountModel>();
            DataTable dataTable = new DataTable();

            // Both tables supply a last_sync_date column. When the adapter fills the table it
            // renames the second copy, so the name lookups below read the site's value.
            string query = "SELECT sm.site_id,sm.site_url,sm.site_status, sm.site_logo, sm.logo_url, sm.last_auth_date,sm.last_sync_date,sm.sessionid, u.user_id,u.username,u.password,u.firstname,u.lastname,u.usertype,u.last_sync_date,u.auth_status,u.auth_message,u.sync_status,u.sync_message, sm.publishername,u.encryption_id,u.institution_id FROM ioffline_sites_master as sm, ioffline_user as u WHERE sm.site_id=u.site_id";
            dataTable = DBManager.Instance.returnDataTable(query);

            String userType = "";
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                String userId = dataTable.Rows[i]["user_id"].ToString();
                String username = dataTable.Rows[i]["username"].ToString();
                String last_sync_date = dataTable.Rows[i]["last_sync_date"].ToString();
                String siteUrl = dataTable.Rows[i]["site_url"].ToString();
                String publisherName = dataTable.Rows[i]["publishername"].ToString();
                String siteLogo = dataTable.Rows[i]["logo_url"].ToString();
                Int32 siteId = Convert.ToInt32(dataTable.Rows[i]["site_id"]);
                Int32 uid = 0;
                // In Scholar mode, a "CP" row keeps uid 0 instead of parsing user_id. Every other
                // row must hold a numeric user_id, or the conversion throws and the reload stops.
                if (OfflineModel.Instance.Scholar && dataTable.Rows[i]["usertype"].ToString() == "CP")
                {
                }
                else
                {
                    uid = Convert.ToInt32(dataTable.Rows[i]["user_id"]);
                }

                String authStatus = dataTable.Rows[i]["auth_status"].ToString();
                string authMessage = dataTable.Rows[i]["auth_message"].ToString();
                // encryption_id must also convert to an int for every row.
                int encryptionId = Convert.ToInt32(dataTable.Rows[i]["encryption_id"]);
                string firstname = dataTable.Rows[i]["firstname"].ToString();
                string last_auth_date = dataTable.Rows[i]["last_auth_date"].ToString();
                string lastname = dataTable.Rows[i]["lastname"].ToString();
                string last_sync_time = dataTable.Rows[i]["last_sync_date"].ToString();
                string password = dataTable.Rows[i]["password"].ToString();
                string site_status = dataTable.Rows[i]["site_status"].ToString();
                string siteURL = dataTable.Rows[i]["site_url"].ToString();
                string syncMessage = dataTable.Rows[i]["sync_message"].ToString();
                string syncStatus = dataTable.Rows[i]["sync_status"].ToString();
                userType = dataTable.Rows[i]["usertype"].ToString();
                String institution_Id = "";
                // A null or empty institution_id leaves Institution_id as an empty string.
                if (!string.IsNullOrEmpty(Convert.ToString(dataTable.Rows[i]["institution_id"])))
                {
                    institution_Id = Convert.ToString(dataTable.Rows[i]["institution_id"]);
                }
                if (userType == AccountType.NORMAL.Value)
                {
                    // Only NORMAL accounts get subscript, from getPublisherBooksCount with the
                    // site id and uid, which adds one call per normal account.
                    _tempAccountNor.Add(new AccountModel { publishername = publisherName, site_logo = siteLogo, site_id = siteId, auth_message = authMessage, user_id = uid, auth_status = authStatus, encryption_id = encryptionId, firstname = firstname, last_auth_date = last_auth_date, lastname = lastname, last_sync_date = last_sync_time, password = password, site_status = site_status, site_url = siteURL, sync_message = syncMessage, sync_status = syncStatus, username = username, usertype = userType, Institution_id = institution_Id, subscript = getPublisherBooksCount(siteId.ToString(), uid.ToString()) });
                }
                else if (userType == AccountType.INSTITUTIONAL.Value)
                {
                    // Institutional entries show firstname as their username.
                    _tempAccountIns.Add(new AccountModel { publishername = publisherName, site_logo = siteLogo, site_id = siteId, auth_message = authMessage, user_id = uid, auth_status = authStatus, encryption_id = encryptionId, firstname = firstname, last_auth_date = last_auth_date, lastname = lastname, last_sync_date = last_sync_time, password = password, site_status = site_status, site_url = siteURL, sync_message = syncMessage, sync_status = syncStatus, username = firstname, Institution_id = institution_Id, usertype = userType });
                }

                // Every joined row is added here whatever its type, without subscript.
                _tempAccountArrColl.Add(new AccountModel { publishername = publisherName, site_logo = siteLogo, site_id = siteId, auth_message = authMessage, user_id = uid, auth_status = authStatus, encryption_id = encryptionId, firstname = firstname, last_auth_date = last_auth_date, lastname = lastname, last_sync_date = last_sync_time, password = password, site_status = site_status, site_url = siteURL, sync_message = syncMessage, sync_status = syncStatus, username = username, Institution_id = institution_Id, usertype = userType });
            }

            // OrderBy is a stable sort, so accounts with the same publisher name keep their query
            // order.
            _tempAccountNor = new ObservableCollection<AccountModel>(_tempAccountNor.OrderBy(i => i.publishername));
            BookShelfViewModel.Instance.AccountsNor = _tempAccountNor;


            _tempAccountIns = new ObservableCollection<AccountModel>(_tempAccountIns.OrderBy(i => i.publishername));
            BookShelfViewModel.Instance.AccountsIns = _tempAccountIns;

            _tempAccountArrColl = new ObservableCollection<AccountModel>(_tempAccountArrColl.OrderBy(i => i.publishername));
            // The old collection instance is emptied before the property is replaced, so anything
            // still holding the old instance sees it empty.
            BookShelfViewModel.Instance.Accounts.Clear();
            BookShelfViewModel.Instance.Accounts = _tempAccountArrColl;
            dataTable.Dispose();
        }

        /// <summary>
        /// Looks up the stored serverbookmarkid. A positive id keeps the row and only writes
        /// item.dataStatus; when that value is SyncdataStatus.DELETE, epubGetBookmarks stops
        /// listing the bookmark. An id of zero or less removes the row, and an unknown bookmarkid
        /// does nothing.
        /// </summary>
        public void epubBookmarkDelete(Bookmark item)
        {

            String queryToGetServerBookmark = "select serverbookmarkid FROM ioffline_epub_bookmark WHERE  bookmarkid=" + item.bookmarkid.ToString();
            DataTable dataTableServerBookmarkId = DBManager.Instance.returnDataTable(queryToGetServerBookmark);
            if (dataTableServerBookmarkId.Rows.Count > 0)
            {
                int serverBookmarkId = Convert.ToInt32(dataTableServerBookmarkId.Rows[0]["serverbookmarkid"]);
                SQLiteCommand cmd = new SQLiteCommand();
                if (serverBookmarkId > 0)
                {
                    cmd.CommandText = "UPDATE ioffline_epub_bookmark set dataStatus=@dataStatus WHERE bookmarkid=" + item.bookmarkid.ToString();
                    cmd.Parameters.Add(new SQLiteParameter("@dataStatus", item.dataStatus));
                }
                else
                    cmd.CommandText = "DELETE FROM ioffline_epub_bookmark WHERE bookmarkid=" + item.bookmarkid.ToString();

                DBManager.Instance.ExecuteQueryCommand(cmd);
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Inserts a bookmark row from item's fields. Outside Scholar mode serverbookmarkid is
        /// stored as "0", so a later epubBookmarkDelete removes such a row outright instead of
        /// marking it.
        /// </summary>
        public void epubAddBookmark(Bookmark item)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.CommandText = "INSERT INTO ioffline_epub_bookmark(userid,damsid,chapter_number,bookmarktitle,opf_id,flag,site_id,createddate,serverbookmarkid,act_bkmark,dataStatus)VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11)";
            cmd.Parameters.Add(new SQLiteParameter("@p1", item.userid));
            cmd.Parameters.Add(new SQLiteParameter("@p2", item.damsid));
            cmd.Parameters.Add(new SQLiteParameter("@p3", item.chapter_number));
            cmd.Parameters.Add(new SQLiteParameter("@p4", item.bookmarktitle));
            cmd.Parameters.Add(new SQLiteParameter("@p5", item.opf_id));
            cmd.Parameters.Add(new SQLiteParameter("@p6", item.flag));
            cmd.Parameters.Add(new SQLiteParameter("@p7", item.site_id));
            cmd.Parameters.Add(new SQLiteParameter("@p8", item.createddate));
            if (OfflineModel.Instance.Scholar)
            {
                cmd.Parameters.Add(new SQLiteParameter("@p9", item.serverbookmarkid));
            }
            else
            {
                cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
            }
            cmd.Parameters.Add(new SQLiteParameter("@p10", item.act_bkmark));
            cmd.Parameters.Add(new SQLiteParameter("@p11", item.dataStatus));
            DBManager.Instance.ExecuteQueryCommand(cmd);
            cmd.Dispose();
        }

        /// <summary>
        /// Loads the bookmarks of ReaderViewModel's current book, matched by user, dams_id and
        /// site, and skips rows whose dataStatus is DELETE. The rows are sorted by chapter and
        /// assigned to BookmarkViewModel. Any exception, such as a missing Book or a non-numeric
        /// column, is logged and leaves the previous list in place.
        /// </summary>
        public void epubGetBookmarks()
        {
            try
            {
                // The DELETE status value is written into the SQL text; the user, book and site
                // values are bound as parameters.
                string queryToCheckBookmarkDetails = "SELECT * from ioffline_epub_bookmark where userid=@userid and damsid=@damsid and site_id=@site_id and dataStatus!='" + SyncdataStatus.DELETE.Value + "';";
                DataTable dataTable = new DataTable();
                dataTable = returnParamDataTable(queryToCheckBookmarkDetails, new SQLiteParameter("@userid", Convert.ToString(ReaderViewModel.Instance.Book.user_id)), new SQLiteParameter("@damsid", Convert.ToString(ReaderViewModel.Instance.Book.dams_id)), new SQLiteParameter("@site_id", ReaderViewModel.Instance.Book.site_id.ToString()));

                ObservableCollection<Bookmark> _tempBookmarkArr = new ObservableCollection<Bookmark>();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    int bookmarkid = Convert.ToInt32(dataTable.Rows[i]["bookmarkid"].ToString());
                    string userd = dataTable.Rows[i]["userid"].ToString();
                    string damid = dataTable.Rows[i]["damsid"].ToString();
                    string bookmarktitle = dataTable.Rows[i]["bookmarktitle"].ToString();
                    string opfId = dataTable.Rows[i]["opf_id"].ToString();
                    string act_bkmark = dataTable.Rows[i]["act_bkmark"].ToString();
                    String serverbookmarktitle = dataTable.Rows[i]["serverbookmarktitle"].ToString();
                    String flag = dataTable.Rows[i]["flag"].ToString();
                    String deleteflag = dataTable.Rows[i]["deleteflag"].ToString();
                    int siteId = Convert.ToInt32(dataTable.Rows[i]["site_id"]);
                    int chapter_number = Convert.ToInt32(dataTable.Rows[i]["chapter_number"]); ;
                    // A stored chapter_number of 0 is resolved from opf_id through
                    // ePubChapterTitle for display only and is not written back. Without an opf_id
                    // it stays 0.
                    if (opfId != "")
                    {
                        if (chapter_number == 0)
                            chapter_number = ePubChapterTitle.Instance.getChapterNumber(dataTable.Rows[i]["opf_id"].ToString());
                    }
                    String page_no = dataTable.Rows[i]["page_no"].ToString();
                    String createddate = dataTable.Rows[i]["createddate"].ToString();
                    String modifieddate = "";
                    // An empty modifieddate becomes "0" so that Convert.ToInt64 below succeeds.
                    // createddate has no such fallback and must be numeric.
                    if (dataTable.Rows[i]["modifieddate"].ToString() != "")
                    {
                        modifieddate = dataTable.Rows[i]["modifieddate"].ToString();
                    }
                    else
                    {
                        modifieddate = "0";
                    }
                    // createddate counts seconds from 1970-01-01, added to a local-kind midnight
                    // with no time-zone conversion. For example, 86400 gives a displayDate of
                    // 02-01-1970.
                    DateTime displayDate = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Local);
                    displayDate = displayDate.AddSeconds(Convert.ToDouble(createddate.ToString()));
                    // The privacy marker is shown on every bookmark only while privacyEnabled is
                    // set.
                    Visibility visibilityMode = Visibility.Collapsed;
                    if (OfflineModel.Instance.privacyEnabled)
                        visibilityMode = Visibility.Visible;
                    else
                        visibilityMode = Visibility.Collapsed;
                    int serverbookmarkid = Convert.ToInt32(dataTable.Rows[i]["serverbookmarkid"].ToString());
                    _tempBookmarkArr.Add(new Bookmark { act_bkmark = act_bkmark, bookmarkid = bookmarkid, page_no = page_no, bookmarktitle = bookmarktitle, createddate = Convert.ToInt64(createddate), damsid = damid, deleteflag = deleteflag, flag = flag, modifieddate = Convert.ToInt64(modifieddate), opf_id = opfId, serverbookmarkid = serverbookmarkid, serverbookmarktitle = serverbookmarktitle, site_id = siteId, userid = userd, privacy = visibilityMode, displayDate = displayDate.ToString("dd-MM-yyyy"), chapter_number = chapter_number });
                }
                Console.WriteLine("get bookmarks items completed");
                // Stable sort by chapter, so bookmarks in the same chapter keep their query order.
                var _templateBookmarkArr = new ObservableCollection<Bookmark>(_tempBookmarkArr.OrderBy(x => x.chapter_number));
                BookmarkViewModel.Instance.BookmarkArrColl = _templateBookmarkArr;
                dataTable.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("Message :-59-: " + e.ToString());
            }
        }

        /// <summary>
        /// Runs a parameterized select on a connection from DBManager.Openconn and returns the
        /// filled table. The command and adapter are disposed here, and the caller owns the
        /// returned table and disposes it.
        /// </summary>
        private DataTable returnParamDataTable(string query, params SQLiteParameter[] parameters)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = DBManager.Instance.Openconn();
            cmd.CommandText = query;
            cmd.Parameters.AddRange(parameters);
            SQLiteDataAdapter sda = new SQLiteDataAdapter();
            sda.SelectCommand = cmd;
            DataTable dataTable = new DataTable();
            sda.Fill(dataTable);
            sda.Dispose();
            cmd.Dispose();
            return dataTable;
        }

    }
}

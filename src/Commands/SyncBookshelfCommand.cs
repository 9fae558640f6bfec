using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Works as an AbstractCommand whose results reach the caller through notifyComplete and
    /// notifyError rather than return values. On a first login, the firstlogin branch of execute
    /// uses siteUrl, uid, siteID and userType without setting them, so the caller must fill those
    /// fields before calling execute. One instance carries the state of one run: the account
    /// cursor, the reply objects and the batch counters are fields shared by the UI thread, the
    /// network callbacks and the background workers.
    /// </summary>
    internal class SyncBookshelfCommand : AbstractCommand
    {
        /// <summary>
        /// siteUrl is the prefix of every endpoint URL built for the account in flight. uid is the
        /// user id sent in requests and used in deletes. lastUpdate is the stamp sent with the
        /// request. instWorker_DoWork also writes lastUpdate back as the stored sync date when an
        /// institutional write fails.
        /// </summary>
        public string siteUrl = "", uid, lastUpdate = "0";
        /// <summary>
        /// Holds the last successful standard reply. resultHandler sets it and worker_DoWork reads
        /// it on a pool thread. A new value can only arrive after the next request, and that
        /// request is sent from the worker's completion handler.
        /// </summary>
        private SyncBookShelfParser response;
        /// <summary>
        /// Holds the institutional reply that instWorker_DoWork and every InstitutBookData batch
        /// read. The batches index its Data list from currentCount.
        /// </summary>
        private SyncInstBookShelfParser instresponse;
        /// <summary>
        /// siteID is the key for the stored sync date of the current account. lastSyncTime is the
        /// reply stamp as a number. Convert.ToInt64 and long.Parse throw on a non-numeric stamp,
        /// and the surrounding catch then drops that reply or that request without notifying
        /// anyone.
        /// </summary>
        public long siteID = 0, lastSyncTime = 0;
        /// <summary>
        /// Number of rows worker_DoWork loops over: TotalRecords for a standard reply and the
        /// product count for a Scholar page. Indexes past the end of the reply's list fail inside
        /// the per-row catch.
        /// </summary>
        private int records;
        public string userID = "0";
        /// <summary>
        /// Guards the standard and Scholar reply handlers. It is cleared before each request and
        /// set once a non-null reply has been handled. Extra subscriptions of the same handler
        /// therefore do nothing until the next request clears it.
        /// </summary>
        private bool resReceived = false;
        private bool largeImg = false;
        /// <summary>
        /// type records whether the last written row took a large or a medium image URL. userType
        /// is the numeric account type as a string, and intAccountType turns it back into the
        /// applyrule value stored with each row.
        /// </summary>
        public string type = "", userType = "";
        public string token, refreshtoken;
        /// <summary>
        /// leng is the account count taken by execute, and i is the index of the account being
        /// synced. Both outlive the asynchronous hops: the worker completion handlers and the skip
        /// path advance i, and syncCompleted sets it back to 0 for the next Scholar page.
        /// </summary>
        private int leng = 0, i = 0;
        /// <summary>
        /// Selects the first-login write paths. The institutional writer then inserts rows without
        /// looking for them first. The standard writer still updates existing ioffline_book rows
        /// but never updates an existing ioffline_site_user_book row.
        /// </summary>
        public bool firstlogin = false;
        private int insertIndex = 0;
        private SyncBookShelfParser_Scholar Scholar_response;
        /// <summary>
        /// Batch cursor for institutional replies. currentCount is the next row to read, setCount
        /// is the exclusive end of the current batch and totalCount is the reply's row count. Each
        /// batch is 500 rows wide.
        /// </summary>
        private int totalCount = 0, currentCount = 0, setCount = 500;

        public delegate void Loginmessage(string val);

        public event Loginmessage UpdateLoginMessage;

        /// <summary>
        /// Passed unchanged to notifyComplete each time the run reports completion.
        /// </summary>
        public RoutedEventArgs RoutedEventArgs { get; set; }

        public SyncBookshelfCommand()
        {
        }

        /// <summary>
        /// Entry point. With firstlogin false it walks the accounts list from the current i. With
        /// firstlogin true it sends one request for the account already in the fields, and picks
        /// the institutional or the standard endpoint by branding and user type.
        /// </summary>
        public override void execute()
        {
            // i is not reset here. A second call on a finished instance finds leng <= i and
            // reports completion at once. The Scholar page loop sets i back to 0 before it runs
            // execute again.
            if (firstlogin == false)
            {
                leng = BookShelfViewModel.Instance.Accounts.Count();
                if (leng > i)
                {
                    // The dispatcher hop is needed because execute can run on a pool thread
                    // through Excutebackground_DoWork, while the main window's controls belong to
                    // the UI thread. The preloader is hidden and the shelf view enabled before the
                    // request goes out.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ((Offline)Application.Current.MainWindow).BookshelfProgressRing.IsActive = false;
                        ((Offline)Application.Current.MainWindow).BookshelfPreoaderText.Visibility = Visibility.Collapsed;
                        ((Offline)Application.Current.MainWindow).bsView.IsEnabled = true;
                    }));
                    // Only the first account starts here. Each later account starts from a
                    // worker's completion handler, after the previous account's rows have been
                    // written.
                    syncBoolshelfPreExecute(i);
                }
                else
                    notifyComplete(this, RoutedEventArgs);
            }
            else
            {
                // The institutional endpoint is used only for the two brandings tested here and
                // only when userType, as the caller set it, is not the normal account type. Every
                // other case goes to the standard endpoint below. userType is recomputed just
                // below from the account at i.
                if ((OfflineModel.Instance.publisher_branding == Resources.CYLATIX_Reader || OfflineModel.Instance.publisher_branding == Resources.TALVOVEX_ValviRen) && userType != AccountType.NORMAL.Value)
                {
                    try
                    {
                        Console.WriteLine("SyncInstBookshelf...");
                        resReceived = false;
                        largeImg = false;
                        StringBuilder url = new StringBuilder();
                        url.Append(siteUrl);
                        url.Append("webcall/");
                        url.Append("mybookshelf");
                        // A first-login institutional request sends the stamp "0" instead of the
                        // stored sync date.
                        lastUpdate = "0";
                        // The account type is read from the account at index i, which is 0 on a
                        // fresh instance. This overwrites the value the caller set.
                        userType = AccountType.intAccountType(BookShelfViewModel.Instance.Accounts[i].usertype).ToString();
                        if (BookShelfViewModel.Instance.Accounts[i].usertype == AccountType.INSTITUTIONAL_USER.Value)
                        {
                            // The institutional user type is sent as "2" whatever intAccountType
                            // returns. Clearing firstlogin means InstitutBookData later looks for
                            // existing rows and updates them instead of inserting blindly.
                            userType = "2";
                            firstlogin = false;
                        }
                        // This request sends a sixth value, userType, which the standard request
                        // below does not send; the first five values have the same order in both.
                        string[] paramVal = { uid, ReaderViewModel.Instance.physicalKey, "en_IN", "1", lastUpdate, userType };
                        lastSyncTime = 0;
                        // The handler is added to the shared RESTService instance.
                        // Instance_SyncInstCompletedEvent removes it again only after a successful
                        // reply.
                        RESTService.Instance.SyncInstCompletedEvent += new RESTService.SyncInstCompletedEventHandler(Instance_SyncInstCompletedEvent);
                        // The result comes back through SyncInstCompletedEvent, not as a return
                        // value, so the rest of the work happens in the handler.
                        RESTService.Instance.HttpPostSyncInstBookshelf(url.ToString(), APIsConstants.APIsSyncInstBookShelfParaName, paramVal);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        // Standard sync. The endpoint depends on branding and on the Scholar flag,
                        // and the stored sync date for siteID is sent as the fifth value.
                        Console.WriteLine("SyncBookshelf...");
                        resReceived = false;
                        largeImg = false;
                        StringBuilder url = new StringBuilder();
                        url.Append(siteUrl);

                        // The path differs by branding. Valmera uses a leading slash, while
                        // webcall/ expects the site URL to already end in a slash.
                        if (OfflineModel.Instance.publisher_branding == Resources.Valmera)
                        {
                            url.Append("/custom/Applogin/wsbookshelf");
                        }
                        else if (OfflineModel.Instance.Scholar)
                        {
                            // The Scholar branch replaces the builder, dropping the siteUrl
                            // appended above, and builds a catalog search URL from siteUrl, the
                            // current page number and a page size of 100.
                            url = new StringBuilder();
                            url.Append(siteUrl).Append("/catalog/v1/advancedSearch?page-number=").Append(OfflineModel.Instance.pagenumber).Append("&page-size=100&q=(isSubscribed==true or isUserLibrary==true)&(isActive==true)&entireCatalog=true&order-by=createdTime,asc");
                        }
                        else
                        {
                            url.Append("webcall/").Append("mybookshelf");
                        }
                        // bsGetSyncDate reads the stamp that updateSyncDate stored for this siteID
                        // after the last successful reply.
                        lastUpdate = DBQueryManager.Instance.bsGetSyncDate(siteID.ToString());
                        string[] paramVal = { uid, ReaderViewModel.Instance.physicalKey, "en_IN", "1", lastUpdate };
                        // Both reply events are hooked because standard and Scholar replies come
                        // through different events. For each one the compiler binds the
                        // resultHandler overload that matches that delegate type. Neither
                        // subscription is removed after a reply, and resReceived is what stops a
                        // second invocation from redoing the work.
                        RESTService.Instance.SyncCompletedEvent += new RESTService.SyncCompletedEventHandler(resultHandler);
                        RESTService.Instance.SyncCompletedEventScholar += new RESTService.SyncCompletedEventHandlerScholar(resultHandler);

                        lastSyncTime = 0;
                        RESTService.Instance.HttpPostSyncBookshelf(url.ToString(), APIsConstants.APIsSyncBookShelfParaName, paramVal);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Message  ::--302--::  " + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Handles the institutional reply. A null reply is ignored and nothing further happens. A
        /// success hands the rows to a background worker. That error code or that message ends the
        /// run as complete. Any other failure goes to notifyError. Exceptions, such as a
        /// non-numeric TimeStamp, are swallowed by the outer catch.
        /// </summary>
        private void Instance_SyncInstCompletedEvent(SyncInstBookShelfParser results)
        {
            try
            {
                if (results != null)
                {
                    if (results.S == "1")
                    {
                        // Removing with a newly created delegate works because delegates compare
                        // equal when they have the same target and method. This unhooks one of the
                        // subscriptions added before the request.
                        RESTService.Instance.SyncInstCompletedEvent -= new RESTService.SyncInstCompletedEventHandler(Instance_SyncInstCompletedEvent);

                        lastSyncTime = Convert.ToInt64(results.TimeStamp);
                        // The stamp is stored before any row is written. If the worker later
                        // fails, instWorker_DoWork writes lastUpdate back over it.
                        updateSyncDate(results.TimeStamp);
                        insertIndex = 0;
                        currentCount = 0;
                        setCount = 500;
                        instresponse = results;
                        // totalCount, insertIndex, currentCount and setCount are reset per reply.
                        totalCount = results.Data.Count;

                        // The worker keeps the SQLite writes off the thread that raised the event.
                        // Its completion handler moves to the UI thread on its own through the
                        // dispatcher.
                        BackgroundWorker worker = new BackgroundWorker();
                        worker.WorkerReportsProgress = true;
                        // On a fresh worker the removal finds nothing, so exactly one DoWork
                        // handler is attached.
                        worker.DoWork -= new DoWorkEventHandler(instWorker_DoWork);
                        worker.DoWork += new DoWorkEventHandler(instWorker_DoWork);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(instWorker_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                    }
                    else if (results.ErrorCode == "REN3039" || results.Message == "titles are not subscribe for Institution")
                    {
                        // This reply arrives on a network thread, and syncCompleted touches the
                        // main window, so it runs on the UI thread as the worker hand-off does.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(syncCompleted));
                    }
                    else
                    {
                        // On this path the account cursor i is not advanced, and no further
                        // account is started.
                        notifyError(results.ErrorCode);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs after an institutional reply has been written. The body runs on the UI thread
        /// because syncCompleted touches the main window. Any exception inside is swallowed, so a
        /// failure when starting the next step ends the run without a report.
        /// </summary>
        private void instWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    // Advancing i is what moves the run to the next account. Example: with leng 3,
                    // after the account at index 2 finishes, i becomes 3 and syncCompleted runs.
                    // On a first-login run on a fresh instance leng is still 0, so the check fails
                    // after one account.
                    i++;
                    if (leng > i)
                    {
                        syncBoolshelfPreExecute(i);
                    }
                    else
                    {
                        syncCompleted();
                    }
                }
                catch (Exception) { }
            }));
        }

        /// <summary>
        /// Writes an institutional reply in 500-row batches by calling InstitutBookData and then
        /// calling itself until setCount reaches totalCount. Each call first deletes every id in
        /// booksToBeDeleted, so the same deletes run once per batch and find nothing to remove
        /// after the first.
        /// </summary>
        private void instWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This connection serves only the deletes below. InstitutBookData opens its own
            // connection for the rows.
            DBManager ed = new DBManager();
            SQLiteConnection conn = ed.Openconn();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;
            try
            {
                if (instresponse.booksToBeDeleted != null)
                {
                    for (int i = 0; i < instresponse.booksToBeDeleted.Count; i++)
                    {
                        // Parameters are cleared for each id, so each pair of deletes binds only
                        // the current three values.
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@damsId", Convert.ToString(instresponse.booksToBeDeleted[i])));
                        cmd.Parameters.Add(new SQLiteParameter("@siteId", OfflineModel.Instance.currentSiteID));
                        cmd.Parameters.Add(new SQLiteParameter("@userId", uid));
                        // The book row is removed for the site whatever the user, while the
                        // user-book row is removed only for uid.
                        cmd.CommandText = "DELETE FROM ioffline_book where dams_id=@damsId and site_id=@siteId";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM ioffline_site_user_book where dams_id=@damsId and site_id=@siteId and user_id=@userId";
                        cmd.ExecuteNonQuery();
                    }
                }
                // Example with 1200 rows, when the last row of each batch is written: the first
                // call writes rows 0 to 499 and sets setCount to 1000. The second writes 500 to
                // 999 and sets setCount to 1500, which is clamped to 1200. The third writes 1000
                // to 1199 and returns because setCount equals totalCount. A reply of 300 rows
                // takes the else branch and is written in one call.
                if (totalCount >= setCount)
                {
                    InstitutBookData(setCount);
                    if (setCount == totalCount)
                    {
                        return;
                    }
                    else
                    {
                        // setCount is derived from currentCount, not from the old setCount.
                        // currentCount moves only on rows that get written, so the next batch
                        // starts right after the last such row.
                        setCount = currentCount + 500;
                        if (currentCount > totalCount)
                        {
                        }
                        else
                        {
                            if (setCount > totalCount)
                            {
                                setCount = totalCount;
                            }
                            // Recursion depth grows by one per 500 rows. The null arguments are
                            // fine because the method reads neither.
                            instWorker_DoWork(null, null);
                        }
                    }
                }
                else
                {
                    InstitutBookData(totalCount);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-89-: " + ex.ToString());
                // Rolls the stored sync date back to the stamp this request sent, replacing the
                // one the reply handler stored before the worker started.
                updateSyncDate(lastUpdate);
            }
        }

        /// <summary>
        /// Writes rows currentCount up to length - 1 of instresponse inside one transaction. A
        /// "delete" row is removed. Any other row with format code 7 or 8 is inserted or updated in
        /// ioffline_book and then in ioffline_site_user_book. The institution account record is
        /// refreshed at the end. Before the rows, it may rename the site's download folder to
        /// userID.
        /// </summary>
        private void InstitutBookData(int length)
        {
            DateTime start_instres = DateTime.Now;
            // htb collects a row's values by column name before binding. It is rebuilt for each
            // book row and cleared before the user-book row.
            Hashtable htb = new Hashtable();

            DBManager ed = new DBManager();
            SQLiteConnection conn = ed.Openconn();
            DBQueryManager db = new DBQueryManager();
            SQLiteCommand cmd = new SQLiteCommand();
            // Every user-book row this method inserts gets isVideoBook "NO".
            string isvideo = "NO";
            cmd.Connection = conn;
            List<Bookdata> booksadded = new List<Bookdata>();
            string currentuserid = OfflineModel.Instance.currentUserID;
            // Deletes below use the reply's UserId, while written rows use the userID field.
            string newuserid = instresponse.UserId;
            // The site folder is the Personal special folder, then ApplicationFolder, then
            // pub_SiteId. The check and any rename run on every batch call.
            if (Directory.Exists(
                        System.Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.ApplicationFolder + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.pub_SiteId))
            {
                DirectoryInfo dir = new DirectoryInfo(
                     System.Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.ApplicationFolder + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.pub_SiteId);
                DirectoryInfo[] directories = dir.GetDirectories();
                // When the site folder holds a single sub-folder, it is taken as the previous
                // user's folder. It is renamed to the current user id so that files downloaded
                // earlier stay with the account. GetDirectories throws here if the site folder has no
                // sub-folders. Directory.Move throws if the target folder already exists.
                string olduserid = directories.Length > 1 ? userID : directories[0].ToString();
                string newuserId = userID;
                // With two or more sub-folders olduserid is set to userID, so this test fails and
                // nothing is moved.
                if (olduserid != newuserId)
                {
                    string oldpath = System.Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.ApplicationFolder + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.pub_SiteId + System.IO.Path.DirectorySeparatorChar + olduserid;
                    string newpath = System.Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.ApplicationFolder + System.IO.Path.DirectorySeparatorChar +
                        OfflineModel.Instance.pub_SiteId + System.IO.Path.DirectorySeparatorChar + newuserId;
                    Console.WriteLine("old path:" + oldpath);
                    Console.WriteLine("new path:" + newpath);
                    Directory.Move(oldpath, newpath);
                }
            }

            // One transaction covers one batch of rows. The deletes done earlier in
            // instWorker_DoWork run outside it.
            using (SQLiteTransaction transaction = conn.BeginTransaction())
            {
                // This i is a local loop index that hides the account cursor field, so the cursor
                // is not touched.
                for (int i = currentCount; i < length; i++)
                {
                    // A "delete" row removes the book for this site and the reply's user. It does
                    // not advance currentCount.
                    if (instresponse.Data[i].State == "delete")
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@damsId", instresponse.Data[i].BID));
                        cmd.Parameters.Add(new SQLiteParameter("@siteId", OfflineModel.Instance.currentSiteID));
                        cmd.Parameters.Add(new SQLiteParameter("@userId", newuserid));
                        cmd.CommandText = "DELETE FROM ioffline_book where dams_id=@damsId and site_id=@siteId";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM ioffline_site_user_book where dams_id=@damsId and site_id=@siteId and user_id=@userId";
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // A row is skipped when an earlier row in this batch has the same book id,
                        // format and institution. The match compares whole values. The list is
                        // local to one batch, so
                        // duplicates that fall in different batches are not caught.
                        var existbook = booksadded.Find(x => x.bookId == instresponse.Data[i].BID && x.bookFormat == instresponse.Data[i].BookFormat && x.InstituionId == instresponse.InstituionId);

                        if (existbook == null)
                        {
                            booksadded.Add(new Bookdata { bookId = instresponse.Data[i].BID, bookFormat = instresponse.Data[i].BookFormat, InstituionId = instresponse.InstituionId });
                        }
                        else
                        {
                            continue;
                        }
                        // currentCount moves before the writes, and a failing row is caught below.
                        // A row whose statements fail is therefore not read again by the next
                        // batch.
                        currentCount = i + 1;
                        Console.WriteLine("Current Record :: " + i.ToString());
                        try
                        {
                            // pageCount is never changed here. The insert outside first login
                            // writes it to no_of_pages, while the first-login insert writes an
                            // empty string there.
                            string pageCount = "0";

                            // Only the format codes 7 and 8 from BookType.intBookType are stored.
                            // Rows with other formats are passed over after currentCount has
                            // already moved.
                            if (BookType.intBookType(instresponse.Data[i].BookFormat) == 8 || BookType.intBookType(instresponse.Data[i].BookFormat) == 7)
                            {
                                // A fresh table for each row stops the previous row's values from
                                // leaking into this one. Hashtable.Add throws on a duplicate key,
                                // so each key is added only once.
                                htb = new Hashtable();
                                htb.Add("BID", instresponse.Data[i].BID);
                                htb.Add("BookFormat", instresponse.Data[i].BookFormat);
                                htb.Add("ProductCode", instresponse.Data[i].ProductCode);
                                htb.Add("BookName", instresponse.Data[i].BookName);
                                htb.Add("Desc", instresponse.Data[i].Desc);
                                htb.Add("PreentitlementfileURL", instresponse.Data[i].PreentitlementfileURL);
                                htb.Add("LargeImageURL", instresponse.Data[i].LargeImageURL);
                                htb.Add("Enc", instresponse.Data[i].Enc);
                                htb.Add("State", instresponse.Data[i].State);
                                htb.Add("UserType", instresponse.UserType);
                                // The site id comes from OfflineModel.Instance.currentSiteID.
                                // syncBoolshelfPreExecute set it for the account in flight, and it
                                // has to still name that account while this worker runs.
                                htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                                htb.Add("ProductURL", instresponse.Data[i].ProductURL);
                                // "@" in the bookimage column marks that a cached thumbnail
                                // already exists under Documents/<ApplicationFolder>/images as site-user-book.jpg. An
                                // empty value leaves the thumbnail to be fetched again.
                                if (File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"/images/" + htb["siteID"]?.ToString() + "-" + userID + "-" + htb["BID"]?.ToString() + ".jpg"))
                                    htb.Add("ThumbImageURL", "@");
                                else
                                    htb.Add("ThumbImageURL", "");

                                // On first login the ioffline_book row is inserted without a
                                // lookup. Any SQLite error from that insert is absorbed by the
                                // catch further down.
                                if (firstlogin)
                                {
                                    // product_id takes the book id, ISBN10 and ISBN13 both take
                                    // ProductCode, bookimage takes the thumbnail marker and CP is
                                    // set to "1"; the date and hash columns get "0" or empty
                                    // strings.
                                    cmd.CommandText = "INSERT INTO ioffline_book(dams_id,site_id,product_id,title,subtitle,small_desc,main_desc,published_date,ISBN10,ISBN13,bookimage,updated_date,site_rating_summary,encryption_version,tocpath,md5_value,author_name,By,edition,CP,preentitlementfileURL,product_url) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";
                                    cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p2", htb["siteID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BookName"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p5", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p7", htb["Desc"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p8", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p9", htb["ProductCode"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p10", htb["ProductCode"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p11", htb["ThumbImageURL"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p12", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p13", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p15", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p16", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p17", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p18", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p19", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p20", "1"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p21", htb["PreentitlementfileURL"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p22", htb["ProductURL"]));
                                }
                                else
                                {
                                    // Outside first login the row is looked up by book id and
                                    // site, then inserted if missing or updated in place.
                                    DataTable ins = db.bschkBookExists(instresponse.Data[i].BID, OfflineModel.Instance.currentSiteID);
                                    if (ins.Rows.Count == 0)
                                    {
                                        cmd.CommandText = "INSERT INTO ioffline_book(dams_id,site_id,product_id,title,subtitle,small_desc,main_desc,published_date,ISBN10,ISBN13,bookimage,updated_date,site_rating_summary,encryption_version,tocpath,md5_value,author_name,By,edition,CP,preentitlementfileURL,product_url) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p20", "1"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p21", htb["PreentitlementfileURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p22", htb["ProductURL"]));
                                    }
                                    else
                                    {
                                        // The update refreshes the title, description, product
                                        // code, thumbnail marker, CP and the pre-entitlement URL.
                                        // All other columns keep their stored values.
                                        cmd.CommandText = "UPDATE ioffline_book set title=@p1,main_desc=@p2,ISBN10=@p3,ISBN13=@p4,bookimage=@p5,CP=@p6,PreentitlementfileURL=@p7 WHERE dams_id=@p8 and site_id=@p9;";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", "1"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["PreentitlementfileURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["siteID"]));
                                    }
                                }
                                try
                                {
                                    // Only this statement's failure is absorbed; every
                                    // SQLiteException, constraint or not, ends in the same empty
                                    // branch with nothing logged. The loop goes on to the
                                    // user-book row for the same book.
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException exSql)
                                {
                                    if (exSql.ResultCode == SQLiteErrorCode.Constraint)
                                    {
                                    }
                                }

                                // applyrule is the numeric account type from userType and is
                                // stored with the user-book row.
                                int applyrule = AccountType.intAccountType(userType);
                                // fileformat stores the numeric format code as text, such as "7",
                                // rather than the reply's own format string.
                                int format = BookType.intBookType(instresponse.Data[i].BookFormat);
                                string bookformat = format.ToString();

                                // Account type 0 stores institution 0. Otherwise the reply's
                                // InstituionId is used. A non-numeric id throws into the per-row
                                // catch, and the user-book write for this row is skipped.
                                int instituionid = 0;
                                if (AccountType.intAccountType(userType) == 0)
                                {
                                    instituionid = 0;
                                }
                                else
                                {
                                    // The institution id is read as a 32-bit integer, matching the
                                    // type of instituionid.
                                    instituionid = Convert.ToInt32(instresponse.InstituionId);
                                }

                                // Clearing lets the same table serve the user-book row. The
                                // book-row keys are gone after this.
                                htb.Clear();
                                htb.Add("BID", instresponse.Data[i].BID);
                                htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                                htb.Add("userID", userID);
                                // A new entry starts as ready to download. The first-login insert
                                // writes this status, while the insert outside first login below
                                // writes an empty download_status.
                                htb.Add("status", BookDownloadStatus.READY_TO_DOWNLOAD.Value);
                                htb.Add("BookFormat", bookformat);
                                // For institutional rows, bookthumbnailimage takes the large image
                                // URL.
                                htb.Add("imageUrl", instresponse.Data[i].LargeImageURL);
                                type = "L";
                                htb.Add("applyrule", applyrule);
                                htb.Add("no_of_pages", pageCount);
                                htb.Add("institution_id", instituionid);
                                if (firstlogin)
                                {

                                    // The download and reading fields start at "0",
                                    // download_site_status is "Active", expiry_date is "0", and
                                    // the subscription dates, file size, page count and last
                                    // chapter are empty strings.
                                    cmd.CommandText = "INSERT INTO ioffline_site_user_book(site_id,user_id,dams_id,download_date,download_percent,download_status,lastread_date,lastread_page,read_count,bookthumbnailimage,download_site_status,subscription_start_date,subscription_end_date,expiry_date,fileformat,institution_id,applyrule,filesize,no_of_pages,lastread_chapter,BrightnessLevel,isVideoBook) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";
                                    cmd.Parameters.Add(new SQLiteParameter("@p1", htb["siteID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p2", htb["userID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p4", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p6", htb["status"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p7", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p8", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p10", htb["imageUrl"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p11", "Active"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p12", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p13", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p14", "0"));
                                    cmd.Parameters.Add(new SQLiteParameter("@p15", htb["BookFormat"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p16", htb["institution_id"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p17", htb["applyrule"]));
                                    cmd.Parameters.Add(new SQLiteParameter("@p18", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p19", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p20", ""));
                                    cmd.Parameters.Add(new SQLiteParameter("@p21", BrightnessLevel.DefaultBrigthtness.Value));
                                    cmd.Parameters.Add(new SQLiteParameter("@p22", isvideo));
                                }
                                else
                                {
                                    // The lookup is given book, site, user, applyrule, format code
                                    // and institution. An empty result leads to the insert, and
                                    // any match leads to the update.
                                    DataTable bkins = db.bscheckInstBook(instresponse.Data[i].BID, OfflineModel.Instance.currentSiteID, userID, applyrule, bookformat, instituionid);
                                    string query = "SELECT * FROM ioffline_site_user_book WHERE site_id=" + OfflineModel.Instance.currentSiteID +
                                        " AND dams_id='" + (instresponse.Data[i].BID ?? "").Replace("'", "''") + "';";
                                    DataTable insbooks = DBManager.Instance.returnDataTable(query);


                                    if (bkins.Rows.Count == 0)
                                    {
                                        cmd.CommandText = "INSERT INTO ioffline_site_user_book(site_id,user_id,dams_id,download_date,download_percent,download_status,lastread_date,lastread_page,read_count,bookthumbnailimage,download_site_status,subscription_start_date,subscription_end_date,expiry_date,fileformat,institution_id,applyrule,filesize,no_of_pages,lastread_chapter,BrightnessLevel,isVideoBook) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["userID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["imageUrl"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", "Active"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", htb["BookFormat"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", htb["institution_id"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", htb["applyrule"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", htb["no_of_pages"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p20", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p21", BrightnessLevel.DefaultBrigthtness.Value));
                                        cmd.Parameters.Add(new SQLiteParameter("@p22", isvideo));
                                    }
                                    else
                                    {
                                        // An existing user-book row for this site and book is
                                        // reassigned to the current user and rule. The WHERE
                                        // clause does not test user_id, so a row from another user
                                        // of the same site is updated as well.
                                        cmd.CommandText = "UPDATE ioffline_site_user_book set user_id=@p1,applyrule=@p2 WHERE site_id=@p3 and dams_id = @p4;";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["userID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["applyrule"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BID"]));
                                    }
                                }
                                System.Console.WriteLine(siteID.ToString() + " // Instworker_DoWork // " + userID);
                                if (!largeImg)
                                {
                                    largeImg = true;
                                }
                                try
                                {
                                    // As with the book row, any SQLite error here is absorbed and
                                    // the loop moves to the next row.
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException exSql)
                                {
                                    if (exSql.ResultCode == SQLiteErrorCode.Constraint)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
                try
                {
                    // If Commit throws, the error is swallowed and disposing the transaction rolls
                    // back this batch's rows.
                    transaction.Commit();
                }
                catch (Exception) { }

                // The institution account record is refreshed from the reply's header fields: user
                // id and name, API key, institution name, the two endpoints, site code and the two
                // deletion flags. This runs once per batch call.
                htb = new Hashtable();
                htb.Add("UserId", instresponse.UserId);
                htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                htb.Add("Apikey", instresponse.Apikey);
                htb.Add("InstituionName", instresponse.InstituionName);
                htb.Add("EntitlementEndPoint", instresponse.EntitlementEndPoint);
                htb.Add("PortalSecEndPoint", instresponse.PortalSecEndPoint);
                htb.Add("SiteCode", instresponse.SiteCode);
                htb.Add("DeleteContent", instresponse.DeleteContent);
                htb.Add("DeleteUserPersonalization", instresponse.DeleteUserPersonalization);
                htb.Add("UserName", instresponse.UserName);
                db.updateInstituionUser(htb);
            }
            // The connection is closed after the transaction block has ended. The command is
            // disposed after that.
            conn.Close();
            conn.Dispose();
            cmd.Dispose();
            TimeSpan elapsed = DateTime.Now - start_instres;
            int elapsedMs = (int)elapsed.TotalMilliseconds;
        }

        /// <summary>
        /// This sets up the account at accountIndex in the shared fields and starts its request. The
        /// reply handlers later advance i and call this again for the next account.
        /// </summary>
        private void syncBoolshelfPreExecute(int accountIndex)
        {
            // Later steps read these fields rather than the account, so they are set before the
            // request and stay unchanged until the reply's rows are written. currentSiteID is
            // global state that the writers and the delete handlers also read.
            siteUrl = BookShelfViewModel.Instance.Accounts[accountIndex].site_url;
            // uid and userID both take the account's user id. uid goes into requests and deletes,
            // and userID goes into written rows and thumbnail file names.
            uid = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            userID = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            siteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id;
            OfflineModel.Instance.currentSiteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id.ToString();
            // This test reads the account at the field i. Every caller passes i as accountIndex,
            // so both name the same account.
            if ((OfflineModel.Instance.publisher_branding == Resources.CYLATIX_Reader || OfflineModel.Instance.publisher_branding == Resources.TALVOVEX_ValviRen) && BookShelfViewModel.Instance.Accounts[i].usertype != AccountType.NORMAL.Value)
            {
                try
                {
                    Console.WriteLine("SyncInstBookshelf...");
                    resReceived = false;
                    largeImg = false;
                    StringBuilder url = new StringBuilder();
                    url.Append(siteUrl);
                    url.Append("webcall/");
                    url.Append("mybookshelf");
                    // Unlike a first login, this institutional request sends the stored sync date.
                    // Example: a stored "12345" gives lastSyncTime 12345 and sends "12345", while
                    // a stored "0" sends "0". A non-numeric stored value makes long.Parse throw,
                    // the empty catch swallows it and no request is sent.
                    lastUpdate = DBQueryManager.Instance.bsGetSyncDate(siteID.ToString());
                    userType = AccountType.intAccountType(BookShelfViewModel.Instance.Accounts[i].usertype).ToString();
                    // As in execute, the institutional user type is sent as "2".
                    if (BookShelfViewModel.Instance.Accounts[i].usertype == AccountType.INSTITUTIONAL_USER.Value)
                    {
                        userType = "2";
                    }
                    if (lastUpdate != "0")
                        lastSyncTime = long.Parse(lastUpdate);
                    else
                        lastSyncTime = 0;
                    string[] paramVal = { uid, ReaderViewModel.Instance.physicalKey, "en_IN", "1", Convert.ToString(lastSyncTime), userType };
                    // Each account adds the handler again, and each successful reply removes one
                    // subscription.
                    RESTService.Instance.SyncInstCompletedEvent += new RESTService.SyncInstCompletedEventHandler(Instance_SyncInstCompletedEvent);
                    RESTService.Instance.HttpPostSyncInstBookshelf(url.ToString(), APIsConstants.APIsSyncInstBookShelfParaName, paramVal);
                }
                catch { }
            }
            else
            {
                // Normal accounts use the standard endpoint. An account that fails both tests is
                // skipped in the else branch below.
                if (BookShelfViewModel.Instance.Accounts[i].usertype == AccountType.NORMAL.Value)
                {
                    try
                    {
                        Console.WriteLine("SyncBookshelf...");
                        resReceived = false;
                        largeImg = false;
                        StringBuilder url = new StringBuilder();
                        // The Scholar catalog search replaces the webcall path and also hooks the
                        // Scholar reply event.
                        if (OfflineModel.Instance.Scholar)
                        {
                            url = new StringBuilder();
                            url.Append(siteUrl).Append("/catalog/v1/advancedSearch?page-number=").Append(OfflineModel.Instance.pagenumber).Append("&page-size=100&q=(isSubscribed==true or isUserLibrary==true)&(isActive==true)&entireCatalog=true&order-by=createdTime,asc");
                            RESTService.Instance.SyncCompletedEventScholar += new RESTService.SyncCompletedEventHandlerScholar(resultHandler);
                        }
                        else
                        {
                            url.Append(siteUrl);
                            url.Append("webcall/");
                            url.Append("mybookshelf");
                        }
                        lastUpdate = DBQueryManager.Instance.bsGetSyncDate(siteID.ToString());
                        string[] paramVal = { uid, ReaderViewModel.Instance.physicalKey, "en_IN", "1", lastUpdate };
                        RESTService.Instance.SyncCompletedEvent += new RESTService.SyncCompletedEventHandler(resultHandler);
                        // In Scholar mode the removed and added subscription lists are requested
                        // before the catalog request. Each list reply goes to the handler bound to
                        // its own event.
                        lastSyncTime = 0;
                        if (OfflineModel.Instance.Scholar == true)
                        {
                            ScholarSubscribtion(accountIndex);
                        }
                        // The catalog or bookshelf request is posted last. Its reply starts
                        // worker_DoWork through resultHandler.
                        RESTService.Instance.HttpPostSyncBookshelf(url.ToString(), APIsConstants.APIsSyncBookShelfParaName, paramVal);
                    }
                    catch { }
                }
                else
                {
                    // A skipped account advances the cursor and recurses straight away. A run of
                    // skipped accounts therefore recurses once per account without any network
                    // call.
                    i++;
                    if (leng > i)
                    {
                        syncBoolshelfPreExecute(i);
                    }
                    else
                    {
                        // When the last account is skipped in Scholar mode outside a first login,
                        // the removed and added subscription lists for the account at accountIndex
                        // are requested here instead of ending the run.
                        if (OfflineModel.Instance.Scholar && !firstlogin)
                        {
                            // These repeat the assignments at the top of the method for the same
                            // accountIndex.
                            siteUrl = BookShelfViewModel.Instance.Accounts[accountIndex].site_url;
                            uid = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
                            userID = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
                            siteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id;
                            OfflineModel.Instance.currentSiteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id.ToString();

                            try
                            {
                                Console.WriteLine("SyncBookshelf.....");
                                resReceived = false;
                                largeImg = false;
                                StringBuilder url = new StringBuilder();
                                url = new StringBuilder();
                                url.Append(siteUrl).Append("/catalog/v1/advancedSearch?page-number=");
                                string[] paramName = { };
                                RESTService.Instance.SyncCompletedEventScholar += new RESTService.SyncCompletedEventHandlerScholar(resultHandler);
                                // A missing token is read from the database, and the Elibrary flag
                                // is derived from the user information parsed out of it. Elibrary
                                // decides how worker_DoWork computes Scholar expiry dates.
                                if (OfflineModel.Instance.Token == "")
                                {
                                    OfflineModel.Instance.Token = DBQueryManager.Instance.getScholarToken(userID, siteID);
                                    OfflineModel.Instance.Elibrary = AccountType.ScholarBussinessmodel(Newtonsoft.Json.JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token)));
                                }

                                StringBuilder removeproducts = new StringBuilder();
                                StringBuilder addproducts = new StringBuilder();

                                // The stored stamp is compact and is expanded by inserting
                                // separators. Example: a value shaped like YYYYMMDDThhmmss becomes
                                // YYYY-MM-DDThh:mm:ss, because each Insert index counts the
                                // separators already added.
                                string synctime = DBQueryManager.Instance.GetSyncdate_Scholar(siteID.ToString());
                                synctime = synctime.Insert(4, "-"); synctime = synctime.Insert(7, "-"); synctime = synctime.Insert(13, ":"); synctime = synctime.Insert(16, ":");

                                // Both list URLs carry the same page number, a page size of 100
                                // and the expanded stamp. The removed list is requested before the
                                // added list.
                                removeproducts.Append(siteUrl).Append("/catalog/v1/subscriptions:removed").Append("?").Append("page-number=" + OfflineModel.Instance.pagenumber.ToString()).Append("&pagesize=100").Append("&timeStamp=" + synctime);
                                RESTService.Instance.RemovedProductsComplete += new RESTService.RemovedProductsCompleteCompletedEventHandler(resultHandler);
                                RESTService.Instance.HttpPostSyncBookshelfgetRemovedProducts(removeproducts.ToString());

                                addproducts.Append(siteUrl).Append("/catalog/v1/subscriptions:added").Append("?").Append("page-number=" + OfflineModel.Instance.pagenumber.ToString()).Append("&pagesize=100").Append("&timeStamp=" + synctime);
                                RESTService.Instance.AddedProductsComplete += new RESTService.AddedProductsCompleteCompletedEventHandler(resultHandler);
                                RESTService.Instance.HttpPostSyncBookshelfgetAddedProducts(addproducts.ToString());

                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("MMessage  ::--303--::  " + ex.ToString());
                            }
                        }
                        else
                        {
                            // execute may run this on a pool thread, and syncCompleted touches the
                            // main window, so it runs on the UI thread.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(syncCompleted));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a pass over the accounts. It reports completion. In Scholar mode it then queues the
        /// next catalog page or, on the last page, resets the page number, restores the main window
        /// controls and starts the thumbnail command. Outside Scholar mode it does the last two
        /// directly. It touches the main window, and every caller runs it on the UI thread.
        /// </summary>
        private void syncCompleted()
        {
            // Completion is reported before the page check, so in Scholar mode notifyComplete
            // fires once for every page, not only after the last one.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    notifyComplete(this, RoutedEventArgs);
                }
                catch (Exception ex) { Console.WriteLine("syncCompleted :: " + ex.Message); }
            }));
            if (OfflineModel.Instance.Scholar)
            {
                // When more pages remain, the whole execute runs again on a background worker for
                // the next page. The shared account index goes back to the first account so the
                // page loop continues.
                if (Convert.ToBoolean(Scholar_response.Data._Pagination.IsLast) == false)
                {
                    // Example: a reply with PageNumber 2 and IsLast false sets pagenumber to 3,
                    // and the next execute builds its URLs with page number 3.
                    OfflineModel.Instance.pagenumber = Convert.ToInt64(Scholar_response.Data._Pagination.PageNumber) + 1;
                    i = 0;
                    // Running execute on a worker keeps the next page's request off the UI thread.
                    // execute's own Dispatcher.Invoke takes care of the window updates it makes.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.DoWork += new DoWorkEventHandler(Excutebackground_DoWork);
                    worker.RunWorkerAsync();

                }
                // Both tests read Scholar_response, so in Scholar mode a catalog reply must have
                // been handled in this run before syncCompleted is reached.
                if (Convert.ToBoolean(Scholar_response.Data._Pagination.IsLast) == true)
                {
                    ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                    ((Offline)Application.Current.MainWindow).BookshelfProgressRing.IsActive = false;
                    ((Offline)Application.Current.MainWindow).BookshelfPreoaderText.Visibility = Visibility.Collapsed;
                    ((Offline)Application.Current.MainWindow).bsView.IsEnabled = true;
                    // pagenumber is global state, so resetting it to 1 makes the next sync start
                    // from the first page.
                    OfflineModel.Instance.pagenumber = 1;
                    // The thumbnail command runs after the shelf rows are written. Its completion
                    // passes a book id and a thumbnail file to the shelf panel.
                    ThumbnailDetailsCommand thumbnailCmd = new ThumbnailDetailsCommand();
                    thumbnailCmd.CompleteEvent += new AbstractCommand.Complete(thumbnailCmd_CompleteEvent);
                    thumbnailCmd.execute();
                }
            }
            else
            {
                ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                ((Offline)Application.Current.MainWindow).BookshelfProgressRing.IsActive = false;
                ((Offline)Application.Current.MainWindow).BookshelfPreoaderText.Visibility = Visibility.Collapsed;
                ((Offline)Application.Current.MainWindow).bsView.IsEnabled = true;
                ThumbnailDetailsCommand thumbnailCmd = new ThumbnailDetailsCommand();
                thumbnailCmd.CompleteEvent += new AbstractCommand.Complete(thumbnailCmd_CompleteEvent);
                thumbnailCmd.execute();
            }
        }

        /// <summary>
        /// Runs when the thumbnail command completes, and forces a full garbage collection first.
        /// The sender must be the ThumbnailDetailsCommand. Its dams_id and thumbFile are read on
        /// the new thread when that thread runs, not when the event fires.
        /// </summary>
        public void thumbnailCmd_CompleteEvent(object sender, EventArgs e)
        {
            GC.Collect();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var data = sender as ThumbnailDetailsCommand;

                Thread MyThread = new Thread(() => BSShelvesBookPanelView.Instance.updateThumb(data.dams_id, data.thumbFile));
                MyThread.Start();
            }));
        }

        /// <summary>
        /// Handles a standard bookshelf reply. Only the first non-null reply after a request is
        /// acted on. S "1" stores the stamp, keeps the reply and starts worker_DoWork. Any other S
        /// reports res.E through notifyError and leaves the cursor where it is. A null reply leaves
        /// resReceived false, so a later invocation can still be handled.
        /// </summary>
        private void resultHandler(SyncBookShelfParser res)
        {
            try
            {
                if (resReceived == false)
                {
                    if (res != null)
                    {
                        if (res.S == "1")
                        {
                            lastSyncTime = Convert.ToInt64(res.TimeStamp);
                            // The stamp is stored before the rows are written. A failure in
                            // worker_DoWork does not restore the previous stamp.
                            updateSyncDate(res.TimeStamp);

                            response = res;

                            // TotalRecords decides how many rows worker_DoWork reads. A
                            // non-numeric value throws into the catch below, and no worker starts.
                            records = Convert.ToInt32(response.TotalRecords);

                            System.Console.WriteLine("AccountsNor::" + BookShelfViewModel.Instance.AccountsNor.Count.ToString() + "::AllBookList::" + BooksViewModel.instance.AllBookList.Count.ToString());

                            BackgroundWorker worker = new BackgroundWorker();
                            worker.WorkerReportsProgress = true;
                            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                            notifyError(res.E);
                        }
                        // Set after either outcome, so another invocation for the same request is
                        // ignored.
                        resReceived = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-81-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the seconds since the Unix epoch as a double, fractions included. A Local or
        /// Unspecified value is first converted from the local time zone, and a Utc value is used
        /// as it is. Example: a Utc value 90 seconds after the epoch gives 90.0.
        /// </summary>
        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (TimeZoneInfo.ConvertTimeToUtc(dateTime) -
                   new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// Handles a Scholar catalog reply under the same resReceived guard. Status "200" stores
        /// the server time in compact form, copies it to every account with this siteID, keeps the
        /// reply and starts worker_DoWork over its products. Any other status goes to notifyError.
        /// </summary>
        private void resultHandler(SyncBookShelfParser_Scholar result)
        {
            try
            {
                if (resReceived == false)
                {
                    if (result != null)
                    {
                        if (result.Status == "200")
                        {
                            // Removing "-" and ":" stores a compact stamp. Example: a ServerTime
                            // text shaped like YYYY-MM-DDThh:mm:ss is stored as YYYYMMDDThhmmss.
                            updateSyncDate(result.Data.ServerTime.ToString().Replace("-", "").Replace(":", ""));
                            // This loop's i hides the account cursor field, so the cursor is not
                            // touched.
                            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
                            {
                                if (BookShelfViewModel.Instance.Accounts[i].site_id == siteID) { BookShelfViewModel.Instance.Accounts[i].last_sync_date = result.Data.ServerTime.ToString().Replace("-", "").Replace(":", ""); }
                            }
                            Scholar_response = result;
                            // records is this page's product count, so worker_DoWork writes every
                            // product on the page.
                            records = Convert.ToInt32(result.Data.Products.Count);

                            Console.WriteLine(":-:" + BookShelfViewModel.Instance.AccountsNor.Count.ToString() + ":-:" + BooksViewModel.instance.AllBookList.Count.ToString());

                            BackgroundWorker worker = new BackgroundWorker();
                            worker.WorkerReportsProgress = true;
                            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                            worker.RunWorkerAsync();
                        }
                        else
                        {
                            notifyError(result.Error.ToString());
                        }
                        resReceived = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-73-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Lets syncCompleted run the whole of execute again on a pool thread for the next Scholar
        /// page.
        /// </summary>
        private void Excutebackground_DoWork(object sender, DoWorkEventArgs e)
        {
            execute();
        }

        /// <summary>
        /// Deletes each removed product from ioffline_book for the site, and from
        /// ioffline_site_user_book for uid, inside one transaction. The commit runs only when the
        /// product list is not null. With a null list nothing is written and the transaction has
        /// nothing to roll back. The connection is closed inside the using block, before the
        /// transaction is disposed.
        /// </summary>
        private void resultHandler(BookshelfRemovedBooks result)
        {
            DBManager mg = new DBManager();
            SQLiteConnection conn = mg.Openconn();
            DBQueryManager db = new DBQueryManager();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = conn;

            using (SQLiteTransaction transaction = conn.BeginTransaction())
            {

                if (result.Data.Products != null)
                {
                    for (int i = 0; i < result.Data.Products.Count; i++)
                    {
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SQLiteParameter("@damsId", Convert.ToString(result.Data.Products[i].ID)));
                        cmd.Parameters.Add(new SQLiteParameter("@siteId", OfflineModel.Instance.currentSiteID));
                        cmd.Parameters.Add(new SQLiteParameter("@userId", uid));
                        cmd.CommandText = "DELETE FROM ioffline_book where dams_id=@damsId and site_id=@siteId";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM ioffline_site_user_book where dams_id=@damsId and site_id=@siteId and user_id=@userId";
                        cmd.ExecuteNonQuery();
                    }
                    try
                    {
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-74-: " + ex.ToString());
                    }
                }

                conn.Close();
                conn.Dispose();
                cmd.Dispose();

            }
            System.Console.WriteLine("result ::" + result);
        }

        /// <summary>
        /// The same hand-off as instWorker_RunWorkerCompleted, for standard and Scholar replies: on
        /// the UI thread it advances i and either starts the next account or finishes the run. It
        /// runs whether or not the worker's writes succeeded.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    Console.WriteLine(siteID.ToString() + " // worker_RunWorkerCompleted // " + userID);
                    i++;
                    if (leng > i)
                    {
                        syncBoolshelfPreExecute(i);
                    }
                    else
                    {
                        syncCompleted();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-78-: " + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// Writes a standard or Scholar reply in one transaction. Standard deletions come first.
        /// Then, for each of records rows, ioffline_book is inserted or updated, followed by
        /// ioffline_site_user_book. A row that throws is logged and skipped without stopping the
        /// other rows.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            DateTime start_res = DateTime.Now;
            DBManager mg = new DBManager();
            SQLiteConnection conn = mg.Openconn();
            DBQueryManager db = new DBQueryManager();
            SQLiteCommand cmd = new SQLiteCommand();
            Hashtable htb = new Hashtable();
            cmd.Connection = conn;
            try
            {
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    // Scholar replies carry no deletion list. Removed Scholar products are deleted
                    // by the BookshelfRemovedBooks handler instead.
                    if (OfflineModel.Instance.Scholar == false)
                    {
                        if (response.booksToBeDeleted != null)
                        {
                            for (int i = 0; i < response.booksToBeDeleted.Count; i++)
                            {
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add(new SQLiteParameter("@damsId", Convert.ToString(response.booksToBeDeleted[i])));
                                cmd.Parameters.Add(new SQLiteParameter("@siteId", OfflineModel.Instance.currentSiteID));
                                cmd.Parameters.Add(new SQLiteParameter("@userId", uid));
                                cmd.CommandText = "DELETE FROM ioffline_book where dams_id=@damsId and site_id=@siteId";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM ioffline_site_user_book where dams_id=@damsId and site_id=@siteId and user_id=@userId";
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                    for (int i = 0; i < records; i++)
                    {

                        Console.WriteLine("Current Record :: " + i.ToString());
                        try
                        {
                            string typeofManifest = ""; string defaultManifest = ""; string endUserLicense = "";
                            string pageCount = "0";
                            string isvideo = "";
                            string only_bookformat = "";
                            string bookid = "";
                            // Every Scholar product is treated as format "7" and stored with
                            // isVideoBook "NO".
                            if (OfflineModel.Instance.Scholar == true)
                            {
                                only_bookformat = "7";
                                isvideo = "NO";
                                bookid = Scholar_response.Data.Products[i].ID;
                            }
                            else
                            {
                                only_bookformat = response.Data[i].BookFormat;
                                bookid = response.Data[i].BID;
                            }

                            // Only the formats "7" and "8" are written. The comparison is on raw
                            // strings, so a value such as "07" is skipped.
                            if (only_bookformat == "7" || only_bookformat == "8")
                            {
                                if (OfflineModel.Instance.Scholar == true)
                                {
                                    htb = new Hashtable();
                                    htb.Add("BID", bookid);
                                    htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                                    htb.Add("author", typeofManifest);
                                    htb.Add("By", defaultManifest);
                                    htb.Add("filesize", endUserLicense);
                                    htb.Add("pages", pageCount);
                                    long expirydate = 0;
                                    // Elibrary accounts take the expiry from the product's
                                    // check-in time. When the product has no ELibrary block, they
                                    // take a date one hundred years from today, which the log
                                    // calls unlimited. Other accounts use SubscriptionEnd. Each
                                    // value goes through ToString and DateTime.Parse, so the
                                    // current culture must be able to read back what it wrote.
                                    if (OfflineModel.Instance.Elibrary)
                                    {
                                        if (Scholar_response.Data.Products[i].ELibrary != null)
                                        {
                                            expirydate = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(Scholar_response.Data.Products[i].ELibrary.CheckInAt.ToString()));

                                        }
                                        else
                                        {
                                            expirydate = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(DateTime.Now.AddYears(100).Date.ToString()));
                                            Console.WriteLine("Unlimited Book ");
                                        }
                                    }
                                    else
                                    {
                                        expirydate = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(Scholar_response.Data.Products[i].SubscriptionEnd.ToString()));
                                    }
                                    htb.Add("subscription_end_date", expirydate);
                                    htb.Add("BookName", Scholar_response.Data.Products[i].Name);
                                    htb.Add("SortTitleName", Scholar_response.Data.Products[i].Name);
                                    // The HTML description is reduced to plain text before it is
                                    // stored.
                                    htb.Add("Desc", ConvertToPlainText.StripHTML(Scholar_response.Data.Products[i].Description));
                                    htb.Add("published_date", DateConversion.Instance.convertDate(Scholar_response.Data.Products[i].AvailableAt));
                                    htb.Add("ProductCode", Scholar_response.Data.Products[i].ProductId);
                                    if (File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"/images/" + htb["siteID"]?.ToString() + "-" + userID + "-" + htb["BID"]?.ToString() + ".jpg"))
                                        htb.Add("ThumbImageURL", "@");
                                    else
                                        htb.Add("ThumbImageURL", "");
                                }
                                else
                                {
                                    //get authors 
                                    if (response.Data[i].additionalInfo != null)
                                    {
                                        // The loop stops at the first entry with a non-empty
                                        // author or By. Example: entries [{By: ["X"]}, {author:
                                        // ["A"]}] stop at the first entry, with defaultManifest
                                        // "X" and typeofManifest still empty. When author is an
                                        // empty list, author[0] throws and the catch tries By[0]
                                        // of the same entry.
                                        for (int j = 0; j < response.Data[i].additionalInfo.Count; j++)
                                        {
                                            try
                                            {
                                                if (response.Data[i].additionalInfo[j].author != null)
                                                {
                                                    typeofManifest = (response.Data[i].additionalInfo[j].author[0].ToString());
                                                    if (typeofManifest != "")
                                                    {
                                                        break;
                                                    }
                                                }

                                                if (response.Data[i].additionalInfo[j].By != null)
                                                {
                                                    defaultManifest = (response.Data[i].additionalInfo[j].By[0].ToString());
                                                    if (defaultManifest != "")
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception er)
                                            {

                                                try
                                                {
                                                    defaultManifest = (response.Data[i].additionalInfo[j].By[0].ToString());
                                                    if (defaultManifest != "")
                                                    {
                                                        break;
                                                    }
                                                }
                                                catch (Exception errr)
                                                {

                                                }
                                            }
                                        }
                                    }

                                    //get file size 
                                    if (response.Data[i].additionalInfo != null)
                                    {
                                        // endUserLicense takes the first non-empty filesize[0]
                                        // across the entries. Entries without it, or where reading
                                        // it throws, are passed over.
                                        for (int j = 0; j < response.Data[i].additionalInfo.Count; j++)
                                        {
                                            try
                                            {
                                                if (response.Data[i].additionalInfo[j].filesize != null)
                                                {
                                                    endUserLicense = (response.Data[i].additionalInfo[j].filesize[0].ToString());
                                                    if (endUserLicense != "")
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception er)
                                            {
                                            }
                                        }
                                    }
                                    if (response.Data[i].additionalInfo != null)
                                    {
                                        // pageCount starts at "0", but an entry whose pages[0] is
                                        // empty sets it to "" and the loop goes on. A row whose
                                        // only pages value is empty therefore stores an empty page
                                        // count.
                                        for (int j = 0; j < response.Data[i].additionalInfo.Count; j++)
                                        {
                                            try
                                            {
                                                if (response.Data[i].additionalInfo[j].pages != null)
                                                {
                                                    pageCount = (response.Data[i].additionalInfo[j].pages[0].ToString());
                                                    if (pageCount != "")
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception er)
                                            {
                                            }
                                        }
                                    }
                                    // extraMeta is read dynamically. Any exception while reading
                                    // video-enabled is caught and leaves isvideo at "NO". Example:
                                    // "yes" is stored as "YES".
                                    dynamic extramet = response.Data[i].extraMeta;
                                    isvideo = "NO";
                                    if (extramet != null)
                                    {
                                        try
                                        {
                                            isvideo = extramet["video-enabled"].Value.ToUpper().ToString();
                                        }
                                        catch (Exception vex)
                                        {
                                            Console.WriteLine("Message :-115-: " + vex.ToString());
                                        }
                                    }

                                    htb = new Hashtable();
                                    htb.Add("BID", bookid);
                                    htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                                    htb.Add("author", typeofManifest);
                                    htb.Add("By", defaultManifest);
                                    htb.Add("filesize", endUserLicense);
                                    htb.Add("pages", pageCount);
                                    // convertExpiryDate turns the reply's ExpiryDate into the
                                    // stored number, and the log shows both values side by side.
                                    long expirydate = DateConversion.Instance.convertExpiryDate(response.Data[i].ExpiryDate.ToString());
                                    Console.WriteLine("ExpiryDate form server :: " + response.Data[i].ExpiryDate.ToString() + " // " + expirydate.ToString());

                                    htb.Add("subscription_end_date", expirydate);
                                    htb.Add("BookName", response.Data[i].BookName);
                                    htb.Add("SortTitleName", response.Data[i].SortTitleName);
                                    htb.Add("Desc", ConvertToPlainText.StripHTML(response.Data[i].Desc));
                                    htb.Add("published_date", DateConversion.Instance.convertDate(response.Data[i].published_date));
                                    htb.Add("ProductCode", response.Data[i].ProductCode);
                                    // product_url is set only for standard rows. For Scholar rows
                                    // the Hashtable indexer returns null for the missing key, so
                                    // the first-login insert binds null to product_url.
                                    htb.Add("product_url", response.Data[i].ProductURL);
                                    if (File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"/images/" + htb["siteID"]?.ToString() + "-" + userID + "-" + htb["BID"]?.ToString() + ".jpg"))
                                        htb.Add("ThumbImageURL", "@");
                                    else
                                        htb.Add("ThumbImageURL", "");
                                }
                                // On first login an existing ioffline_book row is updated, as on
                                // later syncs. The first-login insert differs only in also writing
                                // product_url.
                                if (firstlogin)
                                {
                                    DataTable ins = db.bschkBookExists(bookid, OfflineModel.Instance.currentSiteID);
                                    if (ins.Rows.Count == 0)
                                    {
                                        cmd.CommandText = "INSERT INTO ioffline_book(dams_id,site_id,product_id,title,subtitle,small_desc,main_desc,published_date,ISBN10,ISBN13,bookimage,updated_date,site_rating_summary,encryption_version,tocpath,md5_value,author_name,By,edition,product_url) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20);";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["SortTitleName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["published_date"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", htb["author"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", htb["By"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p20", htb["product_url"]));
                                    }
                                    else
                                    {
                                        Console.WriteLine("Book Alreday Exist Duplicate Book ID ::::::::::::: " + bookid);
                                        // ISBN10 and ISBN13 both bind @p5, so this update writes
                                        // the same ProductCode to both.
                                        cmd.CommandText = "UPDATE ioffline_book set title=@p1,subtitle=@p2,main_desc=@p3,published_date=@p4,ISBN10=@p5,ISBN13=@p5,bookimage=@p6,author_name=@p7,By=@p8 WHERE dams_id=@p9 and site_id=@p10;";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["SortTitleName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["published_date"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["author"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["By"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["siteID"]));
                                    }
                                }
                                else
                                {
                                    DataTable ins = db.bschkBookExists(bookid, OfflineModel.Instance.currentSiteID);
                                    if (ins.Rows.Count == 0)
                                    {
                                        // This insert lists 19 columns and leaves product_url out.
                                        cmd.CommandText = "INSERT INTO ioffline_book(dams_id,site_id,product_id,title,subtitle,small_desc,main_desc,published_date,ISBN10,ISBN13,bookimage,updated_date,site_rating_summary,encryption_version,tocpath,md5_value,author_name,By,edition) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19);";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["SortTitleName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["published_date"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", htb["author"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", htb["By"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", ""));
                                    }
                                    else
                                    {
                                        // Book Already Added
                                        Console.WriteLine("My Book Alredy Is There ::" + bookid);
                                        cmd.CommandText = "UPDATE ioffline_book set title=@p1,subtitle=@p2,main_desc=@p3,published_date=@p4,ISBN10=@p5,ISBN13=@p5,bookimage=@p6,author_name=@p7,By=@p8 WHERE dams_id=@p9 and site_id=@p10;";
                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["BookName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["SortTitleName"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["Desc"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", htb["published_date"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["ProductCode"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", htb["ThumbImageURL"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["author"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["By"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["siteID"]));
                                        Console.WriteLine("Duplicate Book Updated::" + bookid);
                                    }
                                }

                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException exSql)
                                {
                                    if (exSql.ResultCode == SQLiteErrorCode.Constraint)
                                    {
                                    }
                                }


                                // start and end become the user-book row's subscription start and
                                // end dates, as numbers from DateConversion.
                                long start = 0;
                                long end = 0;

                                int applyrule = AccountType.intAccountType(userType);
                                string bookformat = only_bookformat;

                                // institution_id is 0 for account type 0, EntitlementModel's
                                // InstitutionID for Scholar accounts of a non-zero type, and stays
                                // 0 for standard accounts of a non-zero type.
                                int instituionid = 0;
                                if (AccountType.intAccountType(userType) == 0)
                                {
                                    instituionid = 0;
                                }
                                else if (OfflineModel.Instance.Scholar == true && AccountType.intAccountType(userType) != 0)
                                {
                                    instituionid = Convert.ToInt32(EntitlementModel.Instance.InstitutionID);
                                }
                                if (OfflineModel.Instance.Scholar == true)
                                {
                                    start = DateConversion.Instance.convertDate(Scholar_response.Data.Products[i].AvailableAt);
                                    if (OfflineModel.Instance.Elibrary)
                                    {
                                        if (Scholar_response.Data.Products[i].ELibrary != null)
                                        {
                                            end = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(Scholar_response.Data.Products[i].ELibrary.CheckInAt.ToString()));

                                        }
                                        else
                                        {
                                            end = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(DateTime.Now.AddYears(100).Date.ToString()));
                                            Console.WriteLine("Unlimited");
                                        }
                                    }
                                    else
                                    {
                                        end = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(Scholar_response.Data.Products[i].SubscriptionEnd.ToString()));
                                    }
                                }
                                else
                                {
                                    // Standard rows take the start from StartDate and the end from
                                    // ExpiryDate, converted the same way as for the book row.
                                    start = DateConversion.Instance.convertDate(response.Data[i].StartDate);
                                    end = DateConversion.Instance.convertExpiryDate(response.Data[i].ExpiryDate.ToString());
                                }
                                htb.Clear();
                                htb.Add("BID", bookid);
                                htb.Add("siteID", OfflineModel.Instance.currentSiteID);
                                htb.Add("userID", userID);
                                htb.Add("status", BookDownloadStatus.READY_TO_DOWNLOAD.Value);
                                htb.Add("tempStartDate", start);
                                htb.Add("tempExpiryDate", end);
                                htb.Add("filesize", endUserLicense);

                                if (OfflineModel.Instance.Scholar == true)
                                {
                                    // Scholar rows carry an empty format. The Scholar update below
                                    // therefore leaves fileformat out, and the stored value is
                                    // kept.
                                    htb.Add("BookFormat", "");
                                    if (Scholar_response.Data.Products[i].PreviewPath != null)
                                    {
                                        System.Console.WriteLine("************* IF ****************");
                                        htb.Add("imageUrl", Scholar_response.Data.Products[i].PreviewPath);
                                        type = "L";
                                    }
                                    else
                                    {
                                        System.Console.WriteLine("************* ELSE ****************");
                                        htb.Add("imageUrl", "");
                                        type = "L";
                                    }
                                }
                                else
                                {
                                    htb.Add("BookFormat", bookformat);
                                    // Standard rows prefer the large image. An empty or null
                                    // LargeImageURL falls back to MediumImageURL, and type records
                                    // which one was used.
                                    if (string.IsNullOrEmpty(response.Data[i].LargeImageURL))
                                    {
                                        System.Console.WriteLine("************* IF ****************");
                                        htb.Add("imageUrl", response.Data[i].MediumImageURL);
                                        type = "M";
                                    }
                                    else
                                    {
                                        System.Console.WriteLine("************* ELSE ****************");
                                        htb.Add("imageUrl", response.Data[i].LargeImageURL);
                                        type = "L";
                                    }
                                }
                                htb.Add("applyrule", applyrule);
                                htb.Add("no_of_pages", pageCount);
                                htb.Add("isVideoBook", isvideo);
                                htb.Add("institution_id", instituionid);
                                // On first login an existing user-book row is left as it is, and
                                // only a missing row is inserted. bscheckBook is given book, site,
                                // user, applyrule and institution.
                                if (firstlogin)
                                {
                                    DataTable bkins = db.bscheckBook(bookid, OfflineModel.Instance.currentSiteID, userID, applyrule, instituionid);

                                    if (bkins.Rows.Count == 0)
                                    {
                                        // download_status takes the ready-to-download status,
                                        // bookthumbnailimage takes the image URL, and
                                        // subscription_start_date and subscription_end_date take
                                        // start and end. expiry_date is empty, and the download
                                        // and reading fields start at "0".
                                        cmd.CommandText = "INSERT INTO ioffline_site_user_book(site_id,user_id,dams_id,download_date,download_percent,download_status,lastread_date,lastread_page,read_count,bookthumbnailimage,download_site_status,subscription_start_date,subscription_end_date,expiry_date,fileformat,institution_id,applyrule,filesize,no_of_pages,lastread_chapter,BrightnessLevel,isVideoBook) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";

                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["userID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", htb["status"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["imageUrl"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", "Active"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", htb["tempStartDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", htb["tempExpiryDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", htb["BookFormat"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", htb["institution_id"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", htb["applyrule"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", htb["filesize"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", htb["no_of_pages"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p20", htb["0"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p21", BrightnessLevel.DefaultBrigthtness.Value));
                                        cmd.Parameters.Add(new SQLiteParameter("@p22", htb["isVideoBook"]));
                                    }
                                }
                                else
                                {
                                    DataTable bkins = db.bscheckBook(bookid, OfflineModel.Instance.currentSiteID, userID, applyrule, instituionid);

                                    if (bkins.Rows.Count == 0)
                                    {
                                        // The same insert as on first login, used when the lookup
                                        // finds no row.
                                        cmd.CommandText = "INSERT INTO ioffline_site_user_book(site_id,user_id,dams_id,download_date,download_percent,download_status,lastread_date,lastread_page,read_count,bookthumbnailimage,download_site_status,subscription_start_date,subscription_end_date,expiry_date,fileformat,institution_id,applyrule,filesize,no_of_pages,lastread_chapter,BrightnessLevel,isVideoBook) VALUES(@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10,@p11,@p12,@p13,@p14,@p15,@p16,@p17,@p18,@p19,@p20,@p21,@p22);";

                                        cmd.Parameters.Add(new SQLiteParameter("@p1", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["userID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["BID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p4", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", htb["status"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", "0"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["imageUrl"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", "Active"));
                                        cmd.Parameters.Add(new SQLiteParameter("@p12", htb["tempStartDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p13", htb["tempExpiryDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p14", ""));
                                        cmd.Parameters.Add(new SQLiteParameter("@p15", htb["BookFormat"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p16", htb["institution_id"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p17", htb["applyrule"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p18", htb["filesize"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p19", htb["no_of_pages"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p20", htb["0"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p21", BrightnessLevel.DefaultBrigthtness.Value));
                                        cmd.Parameters.Add(new SQLiteParameter("@p22", htb["isVideoBook"]));
                                    }
                                    else
                                    {
                                        // An existing row gets the new image URL, dates,
                                        // institution, rule, size and page count, matched on site,
                                        // user and book. Download and reading progress columns
                                        // keep their values.
                                        if (OfflineModel.Instance.Scholar == true)
                                        {
                                            cmd.CommandText = "UPDATE ioffline_site_user_book set bookthumbnailimage=@p1,subscription_start_date=@p2,subscription_end_date=@p3,institution_id=@p5,applyrule=@p6,filesize=@p7,no_of_pages=@p8 WHERE site_id=@p9 and user_id=@p10 and dams_id = @p11;";
                                        }
                                        else
                                        {
                                            // Standard rows also refresh fileformat, so @p4 is
                                            // bound only on this branch.
                                            cmd.CommandText = "UPDATE ioffline_site_user_book set bookthumbnailimage=@p1,subscription_start_date=@p2,subscription_end_date=@p3,fileformat=@p4,institution_id=@p5,applyrule=@p6,filesize=@p7,no_of_pages=@p8 WHERE site_id=@p9 and user_id=@p10 and dams_id = @p11;";
                                            cmd.Parameters.Add(new SQLiteParameter("@p4", htb["BookFormat"]));
                                        }
                                        if (!htb.ContainsKey("ThumbImageURL") || string.IsNullOrEmpty(htb["ThumbImageURL"].ToString()))
                                        {
                                            cmd.Parameters.Add(new SQLiteParameter("@p1", htb["imageUrl"]));
                                        }
                                        else
                                        {
                                            cmd.Parameters.Add(new SQLiteParameter("@p1", htb["ThumbImageURL"]));
                                        }
                                        cmd.Parameters.Add(new SQLiteParameter("@p2", htb["tempStartDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p3", htb["tempExpiryDate"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p5", htb["institution_id"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p6", htb["applyrule"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p7", htb["filesize"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p8", htb["no_of_pages"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p9", htb["siteID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p10", htb["userID"]));
                                        cmd.Parameters.Add(new SQLiteParameter("@p11", htb["BID"]));
                                    }
                                }
                                Console.WriteLine(siteID.ToString() + " // worker_DoWork // " + userID);
                                if (!largeImg)
                                {
                                    largeImg = true;
                                }
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException exSql)
                                {
                                    if (exSql.ResultCode == SQLiteErrorCode.Constraint)
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message  ::--304--::  " + ex.ToString());
                        }
                        // A full garbage collection runs after every row, while the transaction is
                        // still open.
                        GC.Collect();
                    }

                    try
                    {
                        // One commit covers the deletions and every row. If it throws, the error
                        // is logged and disposing the transaction rolls all of them back.
                        transaction.Commit();
                    }
                    catch (Exception res)
                    {
                        Console.WriteLine("Message :-88-: " + res.ToString());
                    }
                }
                conn.Close();
                conn.Dispose();
                cmd.Dispose();
                GC.Collect();
                TimeSpan elapsed = DateTime.Now - start_res;
                int elapsedMs = (int)elapsed.TotalMilliseconds;
            }
            catch (Exception re)
            {
                // An exception outside the per-row catch, such as a failure to open the connection
                // or to begin the transaction, is logged here. The completion handler still
                // advances to the next account afterwards.
                Console.WriteLine("Message :-90-: " + re.ToString());
            }   
        }

        /// <summary>
        /// Stores timeStamp as the sync date of the account in siteID. Callers run it in a reply
        /// handler, before the worker starts and before the cursor moves, so siteID still names the
        /// account the reply belongs to.
        /// </summary>
        private void updateSyncDate(string timeStamp)
        {
            DBQueryManager.Instance.bsupdateSyncDate(siteID.ToString(), timeStamp);
        }

        /// <summary>
        /// This fetches the removed and added subscription lists since the last Scholar sync for
        /// the account at accountIndex. It uses the current pagenumber and 100 items per page.
        /// </summary>
        private void ScholarSubscribtion(int accountIndex)
        {
            // Loads the account into the shared fields again. The values match the ones
            // syncBoolshelfPreExecute has just set for the same index.
            siteUrl = BookShelfViewModel.Instance.Accounts[accountIndex].site_url;
            uid = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            userID = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            siteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id;
            OfflineModel.Instance.currentSiteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id.ToString();
            try
            {
                Console.WriteLine("SyncBookshelf.....");
                resReceived = false;
                largeImg = false;
                string[] paramName = { };
                // syncBoolshelfPreExecute has already hooked this event for the account, so the
                // handler is now attached twice. resReceived stops the second invocation from
                // acting.
                RESTService.Instance.SyncCompletedEventScholar += new RESTService.SyncCompletedEventHandlerScholar(resultHandler);
                // A missing token is read from the database for this user and site. Unlike the
                // end-of-list path in syncBoolshelfPreExecute, this path does not recompute the
                // Elibrary flag.
                if (OfflineModel.Instance.Token == "")
                {
                    OfflineModel.Instance.Token = DBQueryManager.Instance.getScholarToken(userID, siteID);
                }
                StringBuilder removeproducts = new StringBuilder();
                StringBuilder addproducts = new StringBuilder();

                // After three inserts the length is the original length plus 3, and Insert at
                // index 16 needs at least 16 characters. A stored value shorter than 13 characters
                // therefore throws, and the catch below logs it without sending either request.
                string synctime = DBQueryManager.Instance.GetSyncdate_Scholar(siteID.ToString());
                synctime = synctime.Insert(4, "-"); synctime = synctime.Insert(7, "-"); synctime = synctime.Insert(13, ":"); synctime = synctime.Insert(16, ":");

                removeproducts.Append(siteUrl).Append("/catalog/v1/subscriptions:removed").Append("?").Append("page-number=" + OfflineModel.Instance.pagenumber.ToString()).Append("&pagesize=100").Append("&timeStamp=" + synctime);
                RESTService.Instance.RemovedProductsComplete += new RESTService.RemovedProductsCompleteCompletedEventHandler(resultHandler);
                RESTService.Instance.HttpPostSyncBookshelfgetRemovedProducts(removeproducts.ToString());

                addproducts.Append(siteUrl).Append("/catalog/v1/subscriptions:added").Append("?").Append("page-number=" + OfflineModel.Instance.pagenumber.ToString()).Append("&pagesize=100").Append("&timeStamp=" + synctime);
                RESTService.Instance.AddedProductsComplete += new RESTService.AddedProductsCompleteCompletedEventHandler(resultHandler);
                RESTService.Instance.HttpPostSyncBookshelfgetAddedProducts(addproducts.ToString());

            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-3-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Key of the per-batch duplicate check in InstitutBookData: book id, format string and
        /// institution id, compared as whole strings.
        /// </summary>
        class Bookdata
        {
            public string bookId;
            public string bookFormat;
            public string InstituionId;
        }
    }
}

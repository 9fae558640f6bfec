/*
 * Runs the start-up chain: it sets a session ID, loads the encryption key, initialises the
 * database and the account queue. Offline, it works from the local time and stored books; online,
 * it syncs the bookshelf and optional insight data on pool threads. The key command's completion
 * handler fills in device, locale and OS details and builds APIsCommonValues. The account
 * command's handler hides the bookshelf preloader and starts thumbnail and PDF encryption work. A
 * bookshelf sync, whether it succeeds or fails, leads through a book details refresh to
 * getBooksDetails, which raises this command's completion and starts per-account site
 * configuration and bookmark sync.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Text.RegularExpressions;
using WinOfflineReader.Utils;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Services;
using WinOfflineReader.Properties;
using WinOfflineReader.Enum;
using WinOfflineReader.View;
using System.Net.NetworkInformation;
using System.Management;

namespace WinOfflineReader.Commands
{
    class ApplicationInitCommand : AbstractCommand
    {
        private SyncBookshelfCommand syncBookshelfCommand;
        private SiteConfigurationCommand siteConfigCommand;
        
        private int leng = 0;
        int i = 0;
      
        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }

        public ApplicationInitCommand()
	    {
	    }
        
        /// <summary>
        /// Commands start in the order key, database, account queue, and each handler is attached
        /// before execute so that a completion raised inside execute is caught. SessionId is the
        /// whole number of seconds since the Unix epoch as text: 1700000000.7 seconds gives
        /// "1700000000".
        /// </summary>
        public override void execute()
        {
            // For Session ID
            OfflineModel.Instance.SessionId = Convert.ToString((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);

            AppSecurityCommand asCmd = new AppSecurityCommand();
            asCmd.CompleteEvent += new Complete(asCmd_CompleteEvent);
            asCmd.execute();

            DatabaseInitCommand dbaseInitCommand = new DatabaseInitCommand();
            dbaseInitCommand.CompleteEvent += new Complete(dbaseInitCommand_CompleteEvent);
            dbaseInitCommand.ErrorEvent += new Error(dbaseInitCommand_ErrorEvent);
            dbaseInitCommand.execute();
            
            AccountQueueCommand accAuthCmd = new AccountQueueCommand();
            accAuthCmd.CompleteEvent += new Complete(accAuthCmd_CompleteEvent);
            accAuthCmd.ErrorEvent += new Error(accAuthCmd_ErrorEvent);
            accAuthCmd.execute();

            // Without a network, DateCheckOffline reads its recent app time and is given the
            // current GMT timestamp from convertDateGMT(null). Stored books are then handled by
            // getBooksDetails, which also raises this command's completion.
            if (!NetworkMonitor.Instance.netAvailable())
            {
                DateCheckOffline.Instance.getAppRecentTime();
                long currentTimeStamp = DateConversion.Instance.convertDateGMT(null);
                DateCheckOffline.Instance.updateLocalTime(currentTimeStamp);
                getBooksDetails();
                // No sync runs to stop the busy ring that App.Application_Startup starts after
                // this chain; it stops once the start has finished.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => ((Offline)Application.Current.MainWindow).progressRing.IsActive = false));
            }
            else
            {
                SetServerTimeCommand serverTimeCom = new SetServerTimeCommand();
                serverTimeCom.CompleteEvent += new Complete(serverTimeCom_CompleteEvent);

                syncBookshelfCommand = new SyncBookshelfCommand();
                syncBookshelfCommand.CompleteEvent += new Complete(syncBookshelfCommand_CompleteEvent);
                syncBookshelfCommand.ErrorEvent += new Error(syncBookshelfCommand_ErrorEvent);
                // With exactly one account the bookshelf sync runs on this thread. With none or
                // several it is queued to the thread pool, where an exception is only written to
                // the console and its handlers then run off the UI thread.
                if (BookShelfViewModel.Instance.Accounts.Count == 1)
                {
                    syncBookshelfCommand.execute();
                }
                else
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            syncBookshelfCommand.execute();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Bookshelf Sync Exception " + ex.Message);
                        }
                    });
                }
                // Insight data is fetched on a pool thread only when pub_Name matches the
                // zalleNor_Reader resource. Its handlers are empty, so nothing here waits for it.
                if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                {
                    ZallenorInsightCommand zallenorInsightCommand = new ZallenorInsightCommand();
                    zallenorInsightCommand.CompleteEvent += new Complete(zallenorInsightCommand_CompleteEvent);
                    zallenorInsightCommand.ErrorEvent += new Error(zallenorInsightCommand_ErrorEvent);
                     System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                        try {
                            zallenorInsightCommand.executeAll();
                        }
                        catch (Exception ex) { Console.WriteLine("zallenor Insight Exception " + ex.Message); }
                    });
                }
                // This check is separate from the pub_Name one, so both insight commands can be
                // queued in the same start.
                if (OfflineModel.Instance.Scholar)
                {
                    ScholarInsightCommand ScholarInsightCommand = new ScholarInsightCommand();
                    // Shares the zallenor handlers, which do nothing, so completion or error of
                    // this command has no effect here.
                    ScholarInsightCommand.CompleteEvent += new Complete(zallenorInsightCommand_CompleteEvent);
                    ScholarInsightCommand.ErrorEvent += new Error(zallenorInsightCommand_ErrorEvent);
                    System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            ScholarInsightCommand.ExecuteAll();
                        }
                        catch (Exception ex) { Console.WriteLine("zallenor Insight Exception " + ex.Message); }
                    });
                }

            }

                // Runs after either branch, on the calling thread, asking for all shelves; its
                // completion handler does nothing.
                AddshelfCommand addshelf = new AddshelfCommand();
                addshelf.action = Enum.AddshelfEvent.GETALLSHELF.Value;
                addshelf.CompleteEvent += new Complete(addshelf_CompleteEvent);
                addshelf.execute();
        }

        private void zallenorInsightCommand_ErrorEvent(string msg)
        {
            
        }

        private void zallenorInsightCommand_CompleteEvent(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Runs when the key command completes. physicalKey is the physical address of the first
        /// interface that is up and not loopback. If that address text is empty, the first group of
        /// the same interface's Id is used instead: an Id of {1A2B3C4D-0000-1111-2222-333344445555}
        /// gives 1A2B3C4D.
        /// </summary>
        private void asCmd_CompleteEvent(object sender, EventArgs e)
        {
            if (NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault() == "")
            {
                string id = NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).FirstOrDefault().Id;
                string[] list = id.Replace("{", "").Replace("}", "").ToString().Split('-');
                ReaderViewModel.Instance.physicalKey = list[0].ToString();
            }
            else
            {
                ReaderViewModel.Instance.physicalKey = NetworkInterface.GetAllNetworkInterfaces()
                 .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                 .Select(nic => nic.GetPhysicalAddress().ToString())
                 .FirstOrDefault();
            }
            // Locale comes from the current culture and region: an English culture gives "EN", and
            // a US region gives country "United States" and countryCode "US". Country and code are
            // appended to LogFile as one line.
            OfflineModel.Instance.language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToUpper();
            OfflineModel.Instance.country = System.Globalization.RegionInfo.CurrentRegion.EnglishName.ToString();
            OfflineModel.Instance.countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName.ToString();
           File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "country ::"+ OfflineModel.Instance.country.ToString()+ "::countryCode::"+ OfflineModel.Instance.countryCode.ToString() });

            // osName holds the machine name, not an OS name; it is the first value in the common
            // API parameters.
            string osName = Environment.MachineName;
            OfflineModel.Instance.SystemManufacturer = GetOSFriendlyName("ComputerSystem");
            OfflineModel.Instance.systemOs = GetOSFriendlyName("OperatingSystem");
            // The pattern removes each two-character run whose first character is a dot, plus or
            // non-digit and whose second is a non-digit. For "Windows 10 Pro" it removes "Wi",
            // "nd", "ow", "s ", " P" and "ro", leaving "10".
            OfflineModel.Instance.osVersion = Regex.Replace(OfflineModel.Instance.systemOs, @"[.\D+][^0-9]", "");

            string client_tp = "Desktop";
            string client_vs = WinOfflineReader.ViewModel.Constants.version;
            string commonAPI_support_version = "1";
            char quote = '\"';
            // Each name in APIsCommonParaName is paired with the value at the same index of
            // APIsCommonValue, so the two arrays must keep the same order. The loop length comes
            // from the name array.
            int codeLength = APIsConstants.APIsCommonParaName.Length;
            string[] APIsCommonValue = { osName, OfflineModel.Instance.osVersion, OfflineModel.Instance.systemOs, client_tp, client_vs, commonAPI_support_version };
            var sb = new StringBuilder();
            // Each pass appends "name":"value", so every pair, including the last, is followed by
            // a comma, and no braces enclose the result.
            for (int Count = 0; Count < codeLength; Count++)
            {
                sb.Append(quote+APIsConstants.APIsCommonParaName[Count]+ quote);
                sb.Append(":");
                sb.Append(quote+APIsCommonValue[Count]+ quote);
                sb.Append(",");
            }
            // The built string is stored only when pub_Name equals the AHA resource; otherwise
            // APIsCommonValues keeps its earlier value.
            if (OfflineModel.Instance.pub_Name == Properties.Resources.AHA)
            {
                OfflineModel.Instance.APIsCommonValues = sb.ToString();
            }
        }

        /// <summary>
        /// Queries the WMI class Win32_ plus wmiClass and reads only the first object returned. For
        /// OperatingSystem it reads Caption; for any other class it refreshes the object with Get
        /// and reads Manufacturer. An empty result set returns the empty string.
        /// </summary>
        private string GetOSFriendlyName(string wmiClass)
        {
            string result = string.Empty;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_" + wmiClass);
            foreach (ManagementObject os in searcher.Get())
            {
                if (wmiClass == "OperatingSystem")
                    result = os["Caption"].ToString();
                else
                {
                    os.Get();
                    result = os["Manufacturer"].ToString();
                }
                break;
            }
            return result;
        }

        void serverTimeCom_CompleteEvent(object sender, EventArgs e)
        {
            DateCheckOnline.Instance.getSeverTime();
        }

        /// <summary>
        /// Sync failure and sync success both go on to the book details refresh, so the chain
        /// reaches getBooksDetails either way.
        /// </summary>
        private void syncBookshelfCommand_ErrorEvent(string msg)
        {
            updateBookDetails();
        }

        private void syncBookshelfCommand_CompleteEvent(object sender, EventArgs e)
        {
            updateBookDetails();
        }
        
        /// <summary>
        /// The action depends on branding: DOWNLOADEDBOOKS when publisher_branding equals the
        /// IPCReader value, and REFRESHSTATUS otherwise. Both outcomes of this command end in
        /// getBooksDetails, but only success redraws the shelf.
        /// </summary>
        private void updateBookDetails()
        {
            BooksDetailsCommand booksCommand = new BooksDetailsCommand();
            if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
            {
               booksCommand.action = ShelvesEvent.DOWNLOADEDBOOKS.Value;
            }else
            {
                booksCommand.action = ShelvesEvent.REFRESHSTATUS.Value;
            }
            booksCommand.CompleteEvent += new Complete(updatedbooksDetails_CompleteEvent);
            booksCommand.ErrorEvent += new Error(updatedbooksDetails_ErrorEvent);

            booksCommand.execute();
        }

        private void updatedbooksDetails_ErrorEvent(string msg)
        {
            getBooksDetails();
        }

        /// <summary>
        /// BeginInvoke is needed because this handler can run on a pool thread when the bookshelf
        /// sync was queued there.
        /// </summary>
        private void updatedbooksDetails_CompleteEvent(object sender, EventArgs e)
        {
            // The shelf on show is reloaded and drawn with what the sync stored.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OfflineModel.Instance.currentPage == Screen.BOOKSHELF.Value)
                    BSShelvesBookPanelView.Instance.loadPaginationView(true);
            }));
            getBooksDetails();
        }

        /// <summary>
        /// First raises this command's completion through booksDetailsCommand_CompleteEvent with
        /// null arguments. Then, for each account that is not institutional, it starts site
        /// configuration on the calling thread and queues a bookmark SyncCommand. The network check
        /// is repeated for each account, so if the connection drops midway the remaining accounts
        /// are skipped.
        /// </summary>
        private void getBooksDetails()
        {
            booksDetailsCommand_CompleteEvent(null, null);
            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
            {
                if (BookShelfViewModel.Instance.Accounts[i].usertype != AccountType.INSTITUTIONAL.Value && NetworkMonitor.Instance.netAvailable())
                {
                    addSiteConfiguration(i);

                    // The sync takes the account's site URL, user ID and site ID, and its
                    // completion goes to the empty PDFBookmarkSyncCompleted.
                    SyncCommand sync = new SyncCommand();
                    sync.siteUrl = BookShelfViewModel.Instance.Accounts[i].site_url;
                    sync.uid = BookShelfViewModel.Instance.Accounts[i].user_id.ToString();
                    sync.site_id = BookShelfViewModel.Instance.Accounts[i].site_id.ToString();
                    sync.CompleteEvent += new WinOfflineReader.Commands.AbstractCommand.Complete(this.PDFBookmarkSyncCompleted);
                    Console.WriteLine(i.ToString()+ " uid :: "+ sync.uid + " site_id :: "+ sync.site_id);
                    // Each account's bookmark sync runs on its own pool thread, and exceptions are
                    // only written to the console.
                    System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try
                        {
                            sync.execute();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-135-: " + ex.ToString());
                        }
                    });
                }
            }
        }

        private void PDFBookmarkSyncCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds a site configuration command for one account and keeps it in siteConfigCommand,
        /// which each call overwrites. When Scholar is set, setOfflineCongif is called with the
        /// account's site ID, user ID and user type instead of execute.
        /// </summary>
        private void addSiteConfiguration(int accountIndex)
        {
            siteConfigCommand = new SiteConfigurationCommand();
            siteConfigCommand.siteUrl = BookShelfViewModel.Instance.Accounts[accountIndex].site_url;
            siteConfigCommand.uid = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            siteConfigCommand.userID = BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString();
            
            siteConfigCommand.siteID = BookShelfViewModel.Instance.Accounts[accountIndex].site_id;
            siteConfigCommand.userType = BookShelfViewModel.Instance.Accounts[accountIndex].usertype;
            siteConfigCommand.CompleteEvent += new Complete(siteConfigCommand_CompleteEvent);
            siteConfigCommand.ErrorEvent += new Error(siteConfigCommand_ErrorEvent);
            if (OfflineModel.Instance.Scholar)
            {
                siteConfigCommand.setOfflineCongif(BookShelfViewModel.Instance.Accounts[accountIndex].site_id, BookShelfViewModel.Instance.Accounts[accountIndex].user_id.ToString(), BookShelfViewModel.Instance.Accounts[accountIndex].usertype);
            }
            else
            {
                siteConfigCommand.execute();
            }
        }
        /// <summary>
        /// Errors are appended to LogFile, and any exception from that write is swallowed so that
        /// logging cannot break start-up.
        /// </summary>
        private void siteConfigCommand_ErrorEvent(string msg)
        {
            try
            {
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=getOfflineConfiguration API ,message=" + msg });
            }
            catch (Exception)
            {
            }
        }
        private void siteConfigCommand_CompleteEvent(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Runs when the account queue finishes. After the preloader checks, thumbnail work starts
        /// only when at least one account exists, while PDF native encryption starts in every case.
        /// </summary>
        private void accAuthCmd_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("Auth Complete");
            // Two separate checks: the preloader is hidden when there is no internet or when the
            // branding is not Ixbetor_eBooks. Ixbetor_eBooks online leaves the preloader up for
            // other code to hide.
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                // Invoke waits for the UI thread, so the preloader is hidden before the thumbnail
                // and encryption commands below start.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    (Application.Current.MainWindow as Offline).BookshelfProgressRing.IsActive = false;
                    (Application.Current.MainWindow as Offline).BookshelfPreoaderText.Visibility = System.Windows.Visibility.Collapsed;
                    (Application.Current.MainWindow as Offline).bsView.IsEnabled = true;
                }));
            }
            if (OfflineModel.Instance.publisher_branding != Resources.Ixbetor_eBooks)
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    (Application.Current.MainWindow as Offline).BookshelfProgressRing.IsActive = false;
                    (Application.Current.MainWindow as Offline).BookshelfPreoaderText.Visibility = System.Windows.Visibility.Collapsed;
                    (Application.Current.MainWindow as Offline).bsView.IsEnabled = true;
                }));
            }

            if (BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                LargeThumbImageCommand largeThumbImageCommand = new LargeThumbImageCommand();
                largeThumbImageCommand.CompleteEvent += new Complete(largeThumbImageCommand_CompleteEvent);
                largeThumbImageCommand.ErrorEvent += new Error(largeThumbImageCommand_ErrorEvent);
                largeThumbImageCommand.execute();
            }
            PDFNativeEncryptionCommand pdfNativeEncrptCmd = new PDFNativeEncryptionCommand();
            pdfNativeEncrptCmd.CompleteEvent += new Complete(pdfNativeEncrptCmd_CompleteEvent);
            pdfNativeEncrptCmd.ErrorEvent += new Error(pdfNativeEncrptCmd_ErrorEvent);
            pdfNativeEncrptCmd.execute();

        }

        private void accAuthCmd_ErrorEvent(string msg)
        {
        }

        private void pdfNativeEncrptCmd_CompleteEvent(object sender, EventArgs e)
        {
        }

        private void pdfNativeEncrptCmd_ErrorEvent(string msg)
        {
        }

        private void booksDetailsCommand_ErrorEvent(string msg)
        {
            Console.WriteLine("Book Details Error" + msg);
        }

        /// <summary>
        /// Called directly by getBooksDetails with null arguments. This is where the init command
        /// raises its own completion, passing the RoutedEventArgs set by its caller.
        /// </summary>
        private void booksDetailsCommand_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("Book Details Completed");
            notifyComplete(this, RoutedEventArgs);
        }

        private void addshelf_CompleteEvent(object sender, EventArgs e)
        {

        }

        //Database commands
        private void dbaseInitCommand_ErrorEvent(string msg)
        {
        }

        private void dbaseInitCommand_CompleteEvent(object sender, EventArgs e)
        {
        }

        // Thumb commands
        private void largeThumbImageCommand_ErrorEvent(string msg)
        {
            Console.WriteLine(":::largeThumbImageCommand_ErrorEvent:::");
        }
        /// <summary>
        /// Thumbnail details are fetched only after large thumbnails succeed; a large-thumbnail
        /// error is only written to the console.
        /// </summary>
        private void largeThumbImageCommand_CompleteEvent(object sender, EventArgs e)
        {
            ThumbnailDetailsCommand thumbnailCmd = new ThumbnailDetailsCommand();
            thumbnailCmd.CompleteEvent += new Complete(thumbnailCmd_CompleteEvent);
            thumbnailCmd.ErrorEvent += new Error(thumbnailCmd_ErrorEvent);
            thumbnailCmd.execute();
        }

        /// <summary>
        /// On the UI thread the sender is read as the finished ThumbnailDetailsCommand. updateThumb
        /// is then called with its dams_id and thumbFile on a new thread, so the update runs off
        /// the UI thread.
        /// </summary>
        private void thumbnailCmd_CompleteEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
               delegate ()
               {
                   ThumbnailDetailsCommand thumbnailcmd = sender as ThumbnailDetailsCommand;
                   System.Threading.Thread Thum = new System.Threading.Thread(() => View.BSShelvesBookPanelView.Instance.updateThumb(thumbnailcmd.dams_id, thumbnailcmd.thumbFile));
                   Thum.Start();
               }));
        }

        private void thumbnailCmd_ErrorEvent(string msg)
        {
        }
    }
}

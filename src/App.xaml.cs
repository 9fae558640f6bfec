/*
 * Starts the reader, makes sure only one instance runs, registers the file type and URL scheme,
 * and logs the application's lifecycle. Application_Startup registers the file type and exception
 * handlers, resets the log and sets default fonts. It then either hands its arguments to an
 * instance that is already running, through OfflineModel.Instance.ParameterFile, or shows the main
 * window and opens an .ipef/.ipe file or applies a login token itself. Application_Activated later
 * reads that parameter file, so a second launch is acted on by the first instance. Activation,
 * deactivation, startup and exit each send a ScholarInsight event through CCRInsightCall, but only
 * for the Ixbetor_eBooks branding and only when at least one account exists.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public string Tokenn = "";
        /// <summary>
        /// The main window, created at the start of Application_Startup; both startup and
        /// Application_Activated open content files through its loadCp method.
        /// </summary>
        public Offline wnd;

        /// <summary>
        /// Win32 ShowWindow command values, passed to ShowWindowAsync for the other instance's main
        /// window.
        /// </summary>
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Used by Associate to tell the shell that file associations changed, so Explorer
        /// refreshes icons and handlers.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Writes the short (8.3) form of a path into the supplied buffer; ToShortPathName wraps
        /// it.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private extern static uint GetShortPathName(
                    string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);

        void Application_Startup(object sender, StartupEventArgs e)
        {
            // Exceptions on the UI dispatcher are logged and marked handled in
            // App_DispatcherUnhandledException; other threads are only logged in
            // CurrentDomain_UnhandledException.
            this.Exit += new ExitEventHandler(App_Exit);
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);//added to look into the error messges that are unhandled
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            wnd = new WinOfflineReader.View.Offline();
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Makes the UI culture follow the thread's formatting culture, so localized resources
            // match the user's regional settings.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture.Name);

            // Increase the number of workers for network requests - essential for when multiple network devices are used as we might not get any responses
            System.Net.ServicePointManager.DefaultConnectionLimit = 1000;
            // With no default proxy, web requests go out directly instead of through a system
            // proxy.
            System.Net.WebRequest.DefaultWebProxy = null;


            //ADDING PROGRAM SETTINGS.

            Associate();

            // Re-registers the .ipef association on every start, labelled with the current
            // publisher branding and its open-with icon, and pointing at this executable.
            AF_FileAssociator association = new AF_FileAssociator(".ipef");
            association.Create(
                    "WinOfflineReader",
                    OfflineModel.Instance.publisher_branding + " File",
                    new ProgramIcon(OfflineModel.Instance.openWithIcon),
                    new ExecApplication(Assembly.GetExecutingAssembly().Location),
                    new OpenWithList(new string[] { "WinOfflineReader" })
                );
            try
            {
                // Truncates the log file instead of deleting it, so each session's log begins
                // empty while the file itself stays in place.
                if (File.Exists(OfflineModel.Instance.LogFile))
                {
                    File.WriteAllText(OfflineModel.Instance.LogFile, string.Empty);
                }
            }
            catch (Exception timeex)
            {

            }

            try
            {
                // Replaces the default font for all text elements and TextBlocks with Tahoma.
                // Overriding metadata for a type that already has it throws, so failures are
                // swallowed and startup carries on.
                TextElement.FontFamilyProperty.OverrideMetadata(
                   typeof(TextElement),
                   new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily("Tahoma"))
               );
                System.Windows.Controls.TextBlock.FontFamilyProperty.OverrideMetadata(
                                    typeof(System.Windows.Controls.TextBlock),
                                    new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily("Tahoma"))
                                );
            }
            catch (Exception texter)
            {

            }


            if (e.Args.Length > 0)
            {
                // For the Ixbetor_eBooks branding the first argument is a login token that may
                // carry the URL-scheme prefix. The prefix is stripped before the token is stored.
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    File.AppendAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My WinOffline Books\\iofflineLog.txt", new string[] { "App Args Place 1." + " Publisher ::" + OfflineModel.Instance.publisher_branding.ToString() });
                    Console.WriteLine("Args" + e.Args[0].ToString());
                    OfflineModel.Instance.LoginTokenKey = e.Args[0].ToString().Replace("wileysgp:", "");
                }
            }
            //Stop the application If it is already running

            string currentProcess = Process.GetCurrentProcess().ProcessName;

            // Every process with this assembly's name, this one included; a count above one means
            // another instance is already running, and this launch only forwards its arguments.
            Process[] PROCESSES = Process.GetProcessesByName(GetType().Assembly.GetName().Name);
            if (PROCESSES.Length > 1)
            {
                // A leftover parameter file is removed first, so the running instance never reads
                // arguments from an earlier launch.
                if (File.Exists(OfflineModel.Instance.ParameterFile))
                {
                    try
                    {
                        File.Delete(OfflineModel.Instance.ParameterFile);
                    }
                    catch (Exception teks)
                    {

                    }
                }

                if (e.Args.Length > 0)
                {
                    // The arguments are joined with single spaces because the open command
                    // registered by Associate passes %1 unquoted, so a path with spaces is split.
                    // For example, C:\My Books\a.ipef arrives as "C:\My" and "Books\a.ipef", and
                    // the loop rebuilds the full path.
                    if (OfflineModel.Instance.publisher_branding != WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        String joinedArgs = "";
                        for (int i = 0; i < e.Args.Length; i++)
                        {
                            joinedArgs += e.Args[i] + " ";
                        }

                        try
                        {
                            // The running instance reads this file in Application_Activated and
                            // opens the file from it.
                            File.WriteAllText(OfflineModel.Instance.ParameterFile, joinedArgs.Trim());
                        }
                        catch (Exception xt)
                        {

                        }
                    }
                    else
                    {
                        String joinedArgs = "";
                        Console.WriteLine("Args" + e.Args[0].ToString());
                        // The token is stored here unstripped, but what the other instance uses is
                        // the file's first line, which Application_Activated strips of the scheme
                        // prefix.
                        OfflineModel.Instance.LoginTokenKey = e.Args[0].ToString();

                        for (int i = 0; i < e.Args.Length; i++)
                        {
                            joinedArgs += e.Args[i] + " ";
                        }

                        try
                        {
                            File.WriteAllText(OfflineModel.Instance.ParameterFile, joinedArgs.Trim());
                        }
                        catch (Exception ext)
                        {

                        }
                    }
                }

                Process proc = Process.GetCurrentProcess();
                int otherInstanceIndex = 0;
                // Chooses the process that is not this one. Length is above one here, so index 1
                // exists. With the list [current, other], index 1 is chosen.
                if (PROCESSES[0].Id == proc.Id)
                    otherInstanceIndex = 1;
                IntPtr window_handle = PROCESSES[otherInstanceIndex].MainWindowHandle;

                // A minimized window is restored first; the window is then sent a minimize
                // command.
                if (IsIconic(window_handle))
                    ShowWindowAsync(window_handle, SW_RESTORE);
                ShowWindowAsync(window_handle, SW_SHOWMINIMIZED);

                // Shutdown only requests the exit, so the rest of this method still runs in this
                // process, including the check below and the final insight block.
                Current.Shutdown();
                if (e.Args.Length == 0)
                    Application_Activated(null, null);
            }
            else
            {
                if (e.Args.Length > 0)
                {
                    // For branding other than Ixbetor_eBooks, command-line arguments mean a file
                    // was opened through the association. isAppAssociated then drives the
                    // file-opening block further down.
                    if (OfflineModel.Instance.publisher_branding != WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        OfflineModel.Instance.isAppAssociated = true;
                        System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                    }
                    else
                    {
                        OfflineModel.Instance.isAppAssociated = false;
                        System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);

                    }
                }
                else
                {
                    OfflineModel.Instance.isAppAssociated = false;
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                }

                //Publisher Title Change

                if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
                {
                    // Titles the window with the publisher reader name for that branding and the
                    // IPC reader name for every other branding.
                    wnd.Title = ApplicationName.PublisherReader.Value;
                }
                else
                {
                    wnd.Title = ApplicationName.IPCReader.Value;
                }

                if (OfflineModel.Instance.socialLogin)
                {
                    GetBooksCommand _GetBooksCommand = new GetBooksCommand();
                    // When checkPublisherLogin succeeds, the window starts minimized and
                    // IsGotUserId is cleared. Otherwise a user id is expected and the window is
                    // shown normally.
                    if (_GetBooksCommand.checkPublisherLogin())
                    {
                        OfflineModel.Instance.SociallogWin.IsGotUserId = false;
                        wnd.WindowState = WindowState.Minimized;
                        wnd.Show();
                    }
                    else
                    {
                        if (OfflineModel.Instance.currentPage == null)
                        {
                            // With no current page yet, the progress ring stays visible while
                            // content loads.
                            wnd.progressRing.IsActive = true;
                        }
                        OfflineModel.Instance.SociallogWin.IsGotUserId = true;
                        wnd.Show();
                        if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.TALVOVEX_ValviRen)
                        {
                            // Indexes the first account directly, so accountsArrColl must hold at
                            // least one entry here. Institutional users get a custom alert, and
                            // VDPMessage is switched off afterward.
                            if (BookShelfViewModel.Instance.accountsArrColl[0].usertype == AccountType.INSTITUTIONAL.Value)
                            {
                                MessageBoxCustom custom = new MessageBoxCustom();
                                custom.messagedesc.Text = WinOfflineReader.Properties.Resources.TALVOVEX_Inst_bookshelf_alert_messgae;
                                custom.imgIcon.Visibility = System.Windows.Visibility.Hidden;
                                custom.imgBorder.Visibility = System.Windows.Visibility.Visible;
                                custom.okBtn.Visibility = System.Windows.Visibility.Visible;
                                custom.TALVOVEX_BS_Alert = true;
                                custom.Height = 180;
                                custom.Show();
                                Settings.Default.VDPMessage = false;
                            }
                        }
                    }
                }
                else
                {
                    if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        // Signs out the stored first account when a new token came in on the
                        // command line, so the new token replaces that user. Without a token the
                        // existing session is kept.
                        if (BookShelfViewModel.Instance.Accounts.Count > 0 && !string.IsNullOrEmpty(OfflineModel.Instance.LoginTokenKey)) //Override the existing user and get new Token from the xml.
                        {
                            LogoutExistinguser(Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.site_id).FirstOrDefault()), Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.user_id).FirstOrDefault()));
                            wnd.Show();
                        }
                        else
                        {
                            wnd.Show();
                        }
                    }
                    else
                    {
                        wnd.Show();
                    }
                }
                // Does the same replacement for the social-login path, which skips the block
                // above.
                if (OfflineModel.Instance.socialLogin && BookShelfViewModel.Instance.Accounts.Count > 0 && !string.IsNullOrEmpty(OfflineModel.Instance.LoginTokenKey) && OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    LogoutExistinguser(Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.site_id).FirstOrDefault()), Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.user_id).FirstOrDefault()));
                    wnd.Show();
                }

                //Open the ipe File

                if (OfflineModel.Instance.isAppAssociated && OfflineModel.Instance.publisher_branding != WinOfflineReader.Properties.Resources.Valmera)
                {
                    // Without a connection, the file is not opened. The return also skips the
                    // APPOPEN insight at the end of this method.
                    if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
                    {
                        Utils.Toast.Show(WinOfflineReader.Properties.Resources.Please_Check_InternetConnection);
                        return;
                    }

                    Console.WriteLine(IsAssociated().ToString() + " // " + e.Args.Length);

                    // Rebuilds a path that is split across several arguments, as in the
                    // second-instance branch above. The untrimmed and trimmed forms are both
                    // logged so that path problems can be traced.
                    String filePath = "";
                    for (int i = 0; i < e.Args.Length; i++)
                    {
                        filePath += e.Args[i] + " ";
                    }

                    String untrimmedPath = filePath;

                    filePath = filePath.Trim();

                    try
                    {
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "APP XML - CP Opening - Place 1" });
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "-----------------------------------------------" });
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "String Before Triming: " + untrimmedPath });
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "String After Triming: " + filePath });
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "File Exists: " + File.Exists(filePath).ToString() });
                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Extention Check: " + Path.GetExtension(filePath).ToLower() });
                    }
                    catch (Exception vbe)
                    {

                    }

                    // The extension check ignores case, so .IPEF and .Ipe are accepted. Any other
                    // path produces a toast that names it.
                    if (Path.GetExtension(filePath).ToLower() == ".ipef" || Path.GetExtension(filePath).ToLower() == ".ipe")
                    {
                        System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);

                        File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Application_Startup:::: wnd.loadCp" });
                        wnd.loadCp(filePath);
                    }
                    else
                    {
                        Toast.Show(WinOfflineReader.Properties.Resources.Incorrect_file_path + " " + filePath);
                    }
                }
            }

            // Runs after both branches above. The APPOPEN event needs the Ixbetor_eBooks branding
            // and at least one account, because CCRInsightCall reads Accounts[0].
            if (BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.APPOPEN);
                }
            }
        }

        /// <summary>
        /// Signs out the given site/user and resets the bookshelf. Order matters: the database
        /// logout and user-table query come first, then the books are reloaded into BookArrColl,
        /// then the per-account counts are rebuilt, then the account's files are deleted, and
        /// finally the login screen is shown.
        /// </summary>
        private void LogoutExistinguser(string site_id, string user_id)
        {
            File.AppendAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My WinOffline Books\\iofflineLog.txt", new string[] { "Logout User" });
            DBQueryManager.Instance.bsLogout(site_id, user_id);
            DBQueryManager.Instance.accQueryUserTable();
            // The publisher reader branding lists every book, and other brandings list only
            // downloaded ones. Both are sorted by title.
            if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
                DBQueryManager.Instance.bsGetAllBooks("b.title");
            else
                DBQueryManager.Instance.bsGetAllDownloadedBooks("b.title");

            // Copies the reloaded collection reference and its count into the list used for
            // filtering and display.
            BooksViewModel.instance.AllBookList = BooksViewModel.Instance.BookArrColl;
            BooksViewModel.Instance.AllBooksCount = BooksViewModel.Instance.BookArrColl.Count;

            string AccountFolderPath;
            //For multiple accounts
            for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
            {
                // Counts the reloaded books whose site_id matches each account. An account with 3
                // matching books gets the subscript "(3)", and one with none gets "(0)".
                var siteBooks = from x in BooksViewModel.instance.AllBookList where x.site_id.Equals(BookShelfViewModel.Instance.Accounts[i].site_id) select x;
                ObservableCollection<BSBookModel> collection = new ObservableCollection<BSBookModel>(siteBooks);
                BookShelfViewModel.Instance.Accounts[i].subscript = "(" + collection.Count + ")";
            }
            DBQueryManager.Instance.bsShelfUpdate();
            // The account's local data lives in a folder named after its site_id, under the
            // application folder in the user's Documents directory.
            AccountFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\" + site_id;

            try
            {
                if (Directory.Exists(AccountFolderPath))
                {
                    // Deletes the folder recursively, with all downloaded content. If the first
                    // attempt throws, the error is written to the console and one more attempt is
                    // made, and any failure of that second attempt is ignored.
                    Directory.Delete(AccountFolderPath, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Message : : : :" + e.ToString());
                try
                {
                    if (Directory.Exists(AccountFolderPath))
                    {
                        Directory.Delete(AccountFolderPath, true);
                    }
                }
                catch (Exception es)
                {

                }
            }

            // Re-sorts the shelf view after the book list changed, before control moves to the
            // login screen.
            BSShelvesBookPanelView.Instance.SortRefresh();

            ((Offline)Application.Current.MainWindow).LoginScreen(null, null);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only writes the exception to the log; the runtime's handling of the failure is not
            // changed.
            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "CurrentDomain_UnhandledException ::::" + e.ExceptionObject.ToString() });
        }

        // Most of the EXCEPTION will be handled here
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // InnerException can be null, so the text falls back to empty. GetBaseException adds
            // the innermost cause to the log line.
            string innerExceptionText = "";
            if (e.Exception.InnerException != null)
            {
                innerExceptionText = e.Exception.InnerException.ToString();
            }
            File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "App_DispatcherUnhandledException" + e.Exception.Message + "::::" + innerExceptionText.ToString() + "::::" + e.Exception.GetBaseException().ToString() });

            // Marking the exception handled keeps the dispatcher running, so the app stays open
            // instead of terminating.
            e.Handled = true;
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // The stored clock time is only ever advanced. If the stored value is 1000 and now
            // converts to 1500, 1500 is saved; if the clock now reads 900, the stored 1000 is
            // kept.
            long newTime = DateConversion.Instance.convertDate(null);
            if (OfflineModel.Instance.clockRecentTime < newTime)
            {
                DateCheckOffline.Instance.updateLocalTime(newTime);
            }
            // Records the application close with the video download manager before the APPCLOSE
            // insight is sent.
            DownloadVedioManager.downloadManager.UpdateAppClose();
            if (BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.APPCLOSE);
                }
            }
        }

        /// <summary>
        /// Compares the names from Process.GetProcesses exactly and case-sensitively. Those names
        /// have no .exe suffix, so the name should be passed without one.
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                Console.WriteLine(clsProcess.ProcessName);
                if (clsProcess.ProcessName == name)  //check the process name
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the FileExts key for .ipef under the current user cannot be opened,
        /// and false when it exists. Startup only writes the result to the console.
        /// </summary>
        public static bool IsAssociated()
        {
            return (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsorft\\windows\\CurrentVersion\\Explorer\\FileExts\\.ipef", false) == null);
        }

        /// <summary>
        /// Writes the per-user registry entries for .ipef and the application's open command.
        /// Because everything goes under HKEY_CURRENT_USER, no administrator rights are needed, and
        /// the keys are rewritten on each call.
        /// </summary>
        public static void Associate()
        {
            Microsoft.Win32.RegistryKey extensionKey,
            applicationKey;
            extensionKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\classes\\.ipef");
            applicationKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\classes\\Applications\\WinOfflineReader.exe");
            Microsoft.Win32.RegistryKey fileExtsKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsorft\\windows\\CurrentVersion\\Explorer\\FileExts\\.ipef");

            Uri uri;

            // The IPC reader branding uses its own icon, and every other branding uses the
            // publisher icon.
            if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
            {
                uri = new Uri(OfflineModel.Instance.ipc_Icon, UriKind.RelativeOrAbsolute);
            }
            else
            {
                uri = new Uri(OfflineModel.Instance.pub_Icon, UriKind.RelativeOrAbsolute);
            }

            extensionKey.CreateSubKey("DefaultIcon").SetValue("", uri);
            extensionKey.CreateSubKey("PerceivedType").SetValue("", "xml");
            // The open command passes the file as %1, so Explorer hands the path as the argument
            // that Application_Startup reassembles.
            applicationKey.CreateSubKey(@"shell\open\command").SetValue("", "\"" + Assembly.GetExecutingAssembly().Location + "\" %1");
            applicationKey.CreateSubKey("DefaultIcon").SetValue("", uri);
            // The UserChoice Progid names the application key above, so .ipef files open with this
            // executable for this user.
            fileExtsKey.CreateSubKey("UserChoice").SetValue("Progid", "Applications\\WinOfflineReader.exe");
            // The first argument is the shell's association-changed event, which makes Explorer
            // reload icons and handlers right away instead of after a restart.
            SHChangeNotify(0x8000000, 0, IntPtr.Zero, IntPtr.Zero);

            //Register WileysgP App as URL Protocol.
            Microsoft.Win32.RegistryKey protocolKey;
            protocolKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Classes\\wileysgp");
            // The empty "URL Protocol" value is what marks the key as a URL scheme. Links with
            // this scheme then start the command below with the link as %1, which is where the
            // token prefix stripped in startup comes from.
            protocolKey.SetValue("", "URL:wileysgp Protocol");
            protocolKey.SetValue("URL Protocol", "");
            protocolKey.CreateSubKey(@"shell\open\command").SetValue("", "C:\\Program Files (x86)\\Ixbetor\\Ixbetor eText\\Ixbetor\\WileyeText.exe %1");
        }

        public static bool IsAssociatedToApp(string extension)
        {
            // The extension is opened relative to the HKEY_CURRENT_USER root, not under
            // Software\Classes. The result is true only when that key exists.
            return (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(extension, false) != null); // read 
        }

        private static string ToShortPathName(string longName)
        {
            // A 1000-character buffer is passed to the API, and whatever the API wrote into it is
            // returned.
            StringBuilder shortNameBuffer = new StringBuilder(1000);
            uint bufferSize = (uint)shortNameBuffer.Capacity;
            uint result = GetShortPathName(longName, shortNameBuffer, bufferSize);
            return shortNameBuffer.ToString();
        }
        /// <summary>
        /// Writes the ProgID as the extension key's default value, then creates the ProgID key with
        /// its description, icon and open command. Each is written only when it is not null.
        /// Example: AppAssociate(".x", "X.Doc", "X file", icon, exe) sets .x to "X.Doc", and
        /// X.Doc's open command becomes the short exe path followed by a quoted %1.
        /// </summary>
        public static void AppAssociate(string extension, string progID, string description, string icon, string application)
        {
            Microsoft.Win32.Registry.CurrentUser.CreateSubKey(extension).SetValue("", progID);
            // An empty or null progID still gets written to the extension key, but no ProgID key
            // is created.
            if (progID != null && progID.Length > 0)
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(progID))
                {
                    if (description != null)
                        key.SetValue("", description);
                    if (icon != null)
                        key.CreateSubKey("DefaultIcon").SetValue("", ToShortPathName(icon));
                    if (application != null)
                        key.CreateSubKey("Shell\\Open\\Command").SetValue("", ToShortPathName(application) + " \"%1\"");
                }
        }

        // To show the view
        private void Application_Activated(object sender, EventArgs e)
        {
            if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
            {
                RegisterUriScheme("wileysgp", @"C:\Program Files (x86)\Wiley\Ixbetor eText\Ixbetor\WileyeText.exe");
            }

            // Arguments forwarded by a second launch are read once. The file is deleted straight
            // after reading, so later activations do not act on the same arguments again.
            if (File.Exists(OfflineModel.Instance.ParameterFile))
            {
                String[] parameterLines = File.ReadAllLines(OfflineModel.Instance.ParameterFile);
                try
                {
                    File.Delete(OfflineModel.Instance.ParameterFile);
                }
                catch
                {

                }
                try
                {
                    if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        // The first line holds the token, stripped of its URL-scheme prefix. An
                        // empty file makes parameterLines[0] throw, which the catch below writes
                        // to the console.
                        OfflineModel.Instance.LoginTokenKey = parameterLines[0].ToString().Replace("wileysgp:", "");
                        // A non-empty token replaces the stored first account through
                        // LogoutExistinguser, and the login screen is then shown so the new token
                        // can be used.
                        if (BookShelfViewModel.Instance.Accounts.Count > 0 && !string.IsNullOrEmpty(OfflineModel.Instance.LoginTokenKey) && OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                        {
                            LogoutExistinguser(Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.site_id).FirstOrDefault()), Convert.ToString(BookShelfViewModel.Instance.Accounts.Select(x => x.user_id).FirstOrDefault()));

                        }
                        if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                        {
                            File.AppendAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My WinOffline Books\\iofflineLog.txt", new string[] { "::::Login Token :::::" + "::Publishername : -: " + OfflineModel.Instance.publisher_branding });

                            ((Offline)Application.Current.MainWindow).LoginScreen(null, null);
                        }
                    }
                    // For other brandings, the forwarded lines form a file path. They are joined
                    // with spaces and trimmed, as the startup arguments are, before the extension
                    // check.
                    if (string.IsNullOrEmpty(OfflineModel.Instance.LoginTokenKey) && OfflineModel.Instance.publisher_branding != WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        {
                            if (!RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
                            {
                                Toast.Show(WinOfflineReader.Properties.Resources.Please_Check_InternetConnection);
                                return;
                            }

                            String filePath = "";
                            for (int i = 0; i < parameterLines.Length; i++)
                            {
                                filePath += parameterLines[i] + " ";
                            }

                            String untrimmedPath = filePath;

                            filePath = filePath.Trim();

                            try
                            {
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "APP XML - CP Opening - Place 2" });
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "-----------------------------------------------" });
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "String Before Triming: " + untrimmedPath });
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "String After Triming: " + filePath });
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "File Exists: " + File.Exists(filePath).ToString() });
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Extention Check: " + Path.GetExtension(filePath).ToLower() });
                            }
                            catch (Exception vbe)
                            {

                            }

                            if (Path.GetExtension(filePath).ToLower() == ".ipef" || Path.GetExtension(filePath).ToLower() == ".ipe")
                            {
                                System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                                // Marks the app as opened through the association and refreshes
                                // the registry entries before loading the file into the main
                                // window.
                                OfflineModel.Instance.isAppAssociated = true;
                                Associate();
                                File.AppendAllLines(OfflineModel.Instance.LogFile, new string[] { "Application_Activated:::: wnd.loadCp" });
                                wnd.loadCp(filePath);
                            }
                            else
                            {
                                OfflineModel.Instance.isAppAssociated = false;
                                Toast.Show(WinOfflineReader.Properties.Resources.Incorrect_file_path);
                            }
                        }
                    }
                }
                catch (Exception s)
                {
                    Console.WriteLine("The Error Msg here " + s.ToString());
                }
            }
            // The foreground insight follows the same rule as at startup: the Ixbetor_eBooks
            // branding and at least one account.
            if (BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.APPFOREGROUND);
                }
            }
        }

        private static void RegisterUriScheme(string protocolName, string applicationPath)
        {
        }

        /// <summary>
        /// The Deactivated here 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Deactivated(object sender, EventArgs e)
        {
            // Sends the background insight whenever the application loses activation, under the
            // same branding and account conditions as the other lifecycle events.
            if (BookShelfViewModel.Instance.Accounts.Count > 0)
            {
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.APPBACKGROUND);
                }
            }
        }

        /// <summary>
        /// Builds a lifecycle insight record and hands it to
        /// ScholarInsightCommand.SetOfflineInsight. Every caller checks that Accounts is not empty
        /// first, because the user id and user type come from Accounts[0].
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            ScholarInsightModel insightModel = new ScholarInsightModel();
            // The book-specific fields (ISBN, chapter, section, page, search keyword) stay empty
            // because these events are app-level, not tied to any book.
            insightModel.DamsId = "";

            insightModel.UserId = BookShelfViewModel.Instance.Accounts[0].user_id.ToString();
            // Convert.ToInt64 throws a FormatException if pub_SiteId is not numeric; the same
            // value is also stored unchanged as Insight_SiteId.
            insightModel.SiteId = Convert.ToInt64(OfflineModel.Instance.pub_SiteId);
            insightModel.FileFormat = "";
            insightModel.Event_type = scholarInsightType.Value;
            // The event time is taken when the record is built, in milliseconds.
            insightModel.EventTime = DateConversion.Instance.Millis;
            insightModel.Isbn = "";
            insightModel.TenantId = OfflineModel.Instance.TenantId;
            insightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            insightModel.PublishDate = "";
            insightModel.InstitutionId = OfflineModel.Instance.currentInstitutionId;
            insightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            insightModel.ChapterTitle = "";
            insightModel.SectitonTitle = "";
            insightModel.PageNumber = "";
            // Every lifecycle event is sent with the ITEMREQUEST metric type; only Event_type
            // tells the open, close, foreground and background events apart.
            insightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            insightModel.SearchKeyword = "";
            insightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            insightModel.SessionID = OfflineModel.Instance.SessionId;
            insightModel.ChapterCount = "0";

            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = insightModel;
            command.SetOfflineInsight(insightModel);
        }
    }
}

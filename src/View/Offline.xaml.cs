/*
 * Main window of the offline reader, holding a bookshelf and a reader area in two grid columns and
 * switching between them by changing the column widths. Routed events from nested controls land
 * here: open-reader requests, full-screen toggles and login requests. Opening a book clears the
 * reader grid. EPUB and video books then pass through a background EPUBCommand whose completion
 * calls LoadReader, while a PDF gets a PdfView directly. Login controls go into LoginGrid or a
 * separate social login window, and LoginScreenClose reacts to the status string each reports.
 * Shared state sits in singleton models; window geometry goes to the registry on closing and is
 * read back on load.
 */
using Amazon.Kinesis;
using Amazon.Runtime;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Commands;
using WinOfflineReader.Utils;
using System.IO;
using Image = System.Drawing.Image;
using System.Threading;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;
using Amazon.Kinesis.Model;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for Offline.xaml
    /// </summary>
    public partial class Offline : Window
    {
        /// <summary>
        /// Set when Alt arrives as a system key while the reader is full screen. The next
        /// activation or deactivation then sends the window position to the reader view and clears
        /// the flag, but only when a reader view exists.
        /// </summary>
        bool altPressed = false;
        private BSController controller;
        private ObservableCollection<Window> WindowsList = new ObservableCollection<Window>();        
        /// <summary>
        /// Video-book view built by LoadReader. It is kept so that entering full screen can focus
        /// its media element and Escape can return it to normal screen.
        /// </summary>
        private ePubMediaView media;
        /// <summary>
        /// Reader view for books that are not video books, built by LoadReader. It is null until
        /// the first such book opens, so every window handler checks it before use.
        /// </summary>
        ReaderView rView;
        /// <summary>
        /// Window left, top, width and height saved when entering full screen and written back when
        /// leaving it.
        /// </summary>
        double L, T, W, H;
        /// <summary>
        /// Set when the publisher login control is shown and cleared again by LoginScreen. While
        /// true, LoginScreenClose treats any status after the two social-login cases as a success,
        /// including "Cancel".
        /// </summary>
        bool publisherLoginViewEnabled = false;
        /// <summary>
        /// EpubView built for the most recent fixed-layout EPUB in epub_CompleteEvent.
        /// epubView_parsingCompeleteEvent reads its parseCompeleted flag.
        /// </summary>
        public static EpubView epubView;
        /// <summary>
        /// Single "Loading bookshelf" overlay reused across calls. LoginScreenClose adds it to
        /// mainGrid at most once and hides it again when a login is retried or accounts already
        /// exist.
        /// </summary>
        public TextBlock txtBlk = new TextBlock();
        /// <summary>
        /// Window state captured on entering full screen, so that leaving it can return to
        /// maximised or to the earlier state.
        /// </summary>
        private WindowState state = WindowState.Normal;
        /// <summary>
        /// Folder of the open fixed-layout EPUB, built in epub_CompleteEvent and handed to the
        /// page-snapshot command in ExecuteThread.
        /// </summary>
        private string bookPath = "";

        public Offline()
        {
            // Set before InitializeComponent and before any handler is attached, because
            // KeyDownPublisher and Window_Loaded compare the branding with this value.
            Enum.ApplicationName.IPCReader.Value = Properties.Resources.IPC_Reader;
            // The bookshelf controls built by InitializeComponent load their styles through it.
            OfflineModel.Instance.AssemblyName = this.GetType().Assembly.GetName().Name;
            InitializeComponent();
            // The handlers are attached on the window itself, so these routed events reach this
            // class from nested shelf, reader, settings and video controls, whichever child raises
            // them.
            AddHandler(BSBookThumbItemView.OpenReaderEvent, new RoutedEventHandler(OpenReader));
            AddHandler(PdfView.FullScreenEvent, new RoutedEventHandler(Fullscreen));
            AddHandler(RToolBar.FullScreenEvent, new RoutedEventHandler(Fullscreen));
            AddHandler(ePubMediaView.FullScreenEvent, new RoutedEventHandler(Fullscreen));
            AddHandler(BSEnhVideosView.FullScreenEvent, new RoutedEventHandler(Fullscreen));
            AddHandler(ShelvesView.LoginScreenEvent, new RoutedEventHandler(LoginScreen));
            // Registered as a routed handler, so it receives key presses bubbling up from any
            // focused element inside the window.
            this.AddHandler(Keyboard.KeyDownEvent, new RoutedEventHandler(KeyDownPublisher));
            AddHandler(BSSettingsItemView.LoginScreenEvent, new RoutedEventHandler(LoginScreen));
            AddHandler(BSSettingsView.PublisherLoginEvent, new RoutedEventHandler(publisherLogin));


            // Only the ValmeRa assembly gets a folder named after itself. All other builds share
            // one folder name.
            if (OfflineModel.Instance.AssemblyName != "ValmeRa")
                OfflineModel.Instance.ApplicationFolder = "My WinOffline Books";
            else
                OfflineModel.Instance.ApplicationFolder = OfflineModel.Instance.AssemblyName + " Offline Books";

            OfflineModel.Instance.LogFile = (Environment.GetFolderPath(Environment.SpecialFolder.Personal)) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "//iofflineLog.txt";
            OfflineModel.Instance.ParameterFile = (Environment.GetFolderPath(Environment.SpecialFolder.Personal)) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "//iofflineParams.txt";
            // The controller switches the visible screen when returning to the shelf, and for one
            // branding it receives the bookshelf reference in Window_Loaded.
            controller = new BSController();
            // Hooked to Closing rather than Closed, so the geometry is written while the window
            // still has its final size and position.
            Closing += Offline_Closing;
        }
        private void Offline_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RegisterAllWindowInfo();
        }

        /// <summary>
        /// Handles the settings view's publisher-login request. With social login on, it does
        /// nothing. Otherwise it hosts a fresh user-name login control in LoginGrid and sets
        /// publisherLoginViewEnabled so that LoginScreenClose accepts that control's closing as
        /// success.
        /// </summary>
        private void publisherLogin(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.socialLogin)
            {
            }
            else
            {
            publisherLoginViewEnabled = true;
            var loginView = new BSGetBooksLoginScreen();
            loginView.LoginScreenCloseEvent += LoginScreenClose;
            // Clearing first keeps at most one login control in the grid, and UpdateLayout runs
            // before Focus so the text box is laid out and can take focus.
            LoginGrid.Children.Clear();
            LoginGrid.Visibility = Visibility.Visible;
            LoginGrid.Children.Add(loginView);
            this.UpdateLayout();
            loginView.UserNameTxt.Focus();
        }
        }

        /// <summary>
        /// Opens the portal shortcut login on any key press made while both Ctrl and Shift are
        /// held. Only the modifier state is inspected, not the key that raised the event. It also
        /// needs the GetBooks page and the branding value set in the constructor.
        /// </summary>
        private void KeyDownPublisher(object sender, RoutedEventArgs e)
        {
            bool isShiftKeyDown = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
            bool isControlKeyDown = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            bool isLeftKeyDown = (Keyboard.IsKeyDown(Key.L) || Keyboard.IsKeyDown(Key.L));

            // The single & on two bools evaluates both sides but gives the same result as && here.
            if ((isShiftKeyDown & isControlKeyDown) && OfflineModel.Instance.currentPage == "GetBooks" && OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
            {
                var loginView = new BSGetBooksShortcutLoginScreen();
                LoginGrid.Visibility = System.Windows.Visibility.Visible;
                loginView.VerticalAlignment = VerticalAlignment.Center;
                loginView.HorizontalAlignment = HorizontalAlignment.Center;
                loginView.LoginScreenCloseEvent += LoginScreenClose;
                LoginGrid.Visibility = Visibility.Visible;
                LoginGrid.Children.Clear();
                LoginGrid.Children.Add(loginView);
                this.UpdateLayout();
                loginView.portalName.Focus();
            }
        }

        /// <summary>
        /// Public entry point that only stops the busy ring; it does not re-enable the window or
        /// hide the loading text.
        /// </summary>
        public void progressclose()
        {
            progressRing.IsActive = false;
        }

        /// <summary>
        /// Handles login requests from the shelf and settings views. Nothing happens when the app
        /// is associated or when AccountsNor already has an entry. Otherwise, with social login on,
        /// it reuses or recreates the separate social login window. With social login off, it
        /// shrinks this window to the login grid, centres it and hosts the user-name login control.
        /// </summary>
        public void LoginScreen(object sender, RoutedEventArgs e)
        {


            if (OfflineModel.Instance.isAppAssociated)
            {
            }

            else
            {
                if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                {
                    publisherLoginViewEnabled = false;
                    if (OfflineModel.Instance.socialLogin)
                    {
                        // Once the social window has a user id, the whole block is skipped, so
                        // repeated requests do not reopen it.
                        if (!OfflineModel.Instance.SociallogWin.IsGotUserId)
                        {
                            // A new SocialLogin is created only when the stored one is not the
                            // active window; an active one is kept and just re-initialised below.
                            if (!OfflineModel.Instance.SociallogWin.IsActive)
                            {
                                OfflineModel.Instance.SociallogWin = new SocialLogin();
                                if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_BravilioLaw)
                                { }
                            }
                            OfflineModel.Instance.SociallogWin.IsLogOut = false;
                            OfflineModel.Instance.SociallogWin.ReInit(OfflineModel.Instance.socialLoginURL);
                            // The social window reports its closing status to LoginScreenClose
                            // through this event.
                            OfflineModel.Instance.SociallogWin.LoginScreenCloseEvent += LoginScreenClose;

                            // With AccountsIns empty, the main window is hidden so only the login
                            // window is visible. With entries, the main window stays behind it.
                            if (BookShelfViewModel.Instance.AccountsIns.Count == 0)
                            {
                                this.Hide();
                            }
                            if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_BravilioLaw)
                            {
                                OfflineModel.Instance.SociallogWin.Left = 20;
                            }
                            OfflineModel.Instance.SociallogWin.Show();
                        }



                    }
                    else
                    {
                        // The minimum size drops to 0 so the window can shrink to the login grid.
                        // LoginScreenClose later restores 600 by 800.
                        this.MinHeight = 0;
                        this.MinWidth = 0;

                        this.Height = LoginGrid.Height;
                        this.Width = LoginGrid.Width;

                        WindowState = WindowState.Normal;
                        ResizeMode = ResizeMode.NoResize;
                        WindowStartupLocation = WindowStartupLocation.Manual;
                        // Centres on the primary screen. On a 1920 by 1080 screen with a 650 by
                        // 525 grid: Left = 960 - 325 = 635 and Top = 540 - 262.5 = 277.5.
                        Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - LoginGrid.Width / 2;
                        Top = System.Windows.SystemParameters.PrimaryScreenHeight / 2 - LoginGrid.Height / 2;

                        if (OfflineModel.Instance.publisher_branding == Properties.Resources.BRIVILIO)
                        {
                            // This branding positions by thirds instead of halves, using the grid
                            // size from before the resize below. On a 1920-wide screen with a
                            // 650-wide grid: Left = 640 - 216.7 = 423.3.
                            Left = System.Windows.SystemParameters.PrimaryScreenWidth / 3 - LoginGrid.Width / 3;
                            Top = System.Windows.SystemParameters.PrimaryScreenHeight / 3 - LoginGrid.Height / 3;
                            // The grid and window get a fixed 650 by 525 size only after the
                            // position has been computed.
                            LoginGrid.Height = 525;
                            LoginGrid.Width = 650;
                            this.Height = 525;
                            this.Width = 650;

                            //Hot fix for opening login screen when the window.socialLogin = FALSE
                            var loginView = new BSGetBooksLoginScreen();
                            loginView.LoginScreenCloseEvent += LoginScreenClose;
                            LoginGrid.Children.Clear();
                            LoginGrid.Visibility = Visibility.Visible;
                            LoginGrid.Children.Add(loginView);
                            this.UpdateLayout();
                        }
                        else if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks || OfflineModel.Instance.publisher_branding == Properties.Resources.Telbeno_Reader)
                        {
                            // Sixths of the screen: on a 1920-wide screen with a grid already 1000
                            // wide, Left = 320 - 166.7 = 153.3.
                            Left = System.Windows.SystemParameters.PrimaryScreenWidth / 6 - LoginGrid.Width / 6;
                            Top = System.Windows.SystemParameters.PrimaryScreenHeight / 6 - LoginGrid.Height / 6;
                            LoginGrid.Height = 620;
                            LoginGrid.Width = 1000;
                            this.Height = 620;
                            this.Width = 1000;

                            //Hot fix for opening login screen when the window.socialLogin = FALSE
                            var loginView = new BSGetBooksLoginScreen();
                            loginView.LoginScreenCloseEvent += LoginScreenClose;
                            LoginGrid.Children.Clear();
                            LoginGrid.Visibility = Visibility.Visible;
                            LoginGrid.Children.Add(loginView);
                            this.UpdateLayout();
                            loginView.UserNameTxt.Focus();
                        }
                        else
                        {
                            // Other brandings keep the grid size from the markup and the centred
                            // position computed above.
                            var loginView = new BSGetBooksLoginScreen();
                            loginView.LoginScreenCloseEvent += LoginScreenClose;
                            LoginGrid.Children.Clear();
                            LoginGrid.Visibility = Visibility.Visible;
                            LoginGrid.Children.Add(loginView);
                            this.UpdateLayout();
                            loginView.UserNameTxt.Focus();
                        }

                      
                    }
                }
            }

        }

        /// <summary>
        /// Receives the status a login window reports on closing. "IsLogOut" opens a fresh social
        /// login. "LoadingSocialLogin" maximises this window behind a loading overlay. "Success",
        /// or any later status while the publisher login is up, maximises and reloads the shelf.
        /// "UserIdGet" is ignored and "Cancel" shuts the application down. Any other status
        /// re-enables the shelf when AccountsIns has entries, or shuts down otherwise.
        /// </summary>
        public void LoginScreenClose(string status)
        {
            if (status == "IsLogOut")
            {
                // When the social window is still the active window, the logout status is dropped
                // and nothing is reopened.
                if (!OfflineModel.Instance.SociallogWin.IsActive)
                {
                    OfflineModel.Instance.SociallogWin = new SocialLogin();
                    OfflineModel.Instance.SociallogWin.IsLogOut = false;
                    progressRing.IsActive = false;
                    this.IsEnabled = true;
                    txtBlk.Visibility = Visibility.Hidden;
                    OfflineModel.Instance.SociallogWin.ReInit(OfflineModel.Instance.socialLoginURL);
                    OfflineModel.Instance.SociallogWin.LoginScreenCloseEvent += LoginScreenClose;
                    // With no AccountsIns, the login window shows in the taskbar while this window
                    // hides, so the application stays reachable. Otherwise the main window keeps
                    // the taskbar entry.
                    if (BookShelfViewModel.Instance.AccountsIns.Count == 0)
                    {
                        OfflineModel.Instance.SociallogWin.ShowInTaskbar = true;
                        this.Hide();
                    }
                    else
                    {
                        OfflineModel.Instance.SociallogWin.ShowInTaskbar = false;
                    }
                    OfflineModel.Instance.SociallogWin.Show();
                }
            }
            else if (status == "LoadingSocialLogin")
            {
                // The social window hides and this window becomes visible before being maximised,
                // so the loading overlay appears in the full window.
                OfflineModel.Instance.SociallogWin.Hide();

                if (!this.IsVisible)
                    this.Show();

                ResizeMode = ResizeMode.CanResize;
                WindowState = WindowState.Maximized;
                // The model records the virtual-screen origin, because the window is maximised and
                // its own Left and Top no longer describe where it is drawn.
                OfflineModel.Instance.windowTop = SystemParameters.VirtualScreenTop;
                OfflineModel.Instance.windowLeft = SystemParameters.VirtualScreenLeft;

                this.UpdateLayout();

                // Restores the minimum size that LoginScreen dropped to 0 for the compact login
                // layout.
                this.MinHeight = 600;
                this.MinWidth = 800;
                LoginGrid.Children.Clear();
                LoginGrid.Visibility = Visibility.Hidden;

                // Invoke from the UI thread runs the action at once, so the ring is active before
                // the window is disabled below.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    progressRing.IsActive = true;
                }));

                // The window stays disabled while the shelf loads. It is re-enabled by the logout
                // branch or by the fallback branch when accounts exist.
                this.IsEnabled = false;
                txtBlk.Name = "txtLoadBook";
                txtBlk.Text = "Loading bookshelf...";

                var nameProperty = System.Windows.Automation.AutomationProperties.NameProperty;
                // The automation name gives screen readers a fuller label than the visible text.
                txtBlk.SetValue(nameProperty, "Loading bookshelf in progress");
                txtBlk.Visibility = Visibility.Visible;
                txtBlk.FontSize = 25;
                txtBlk.Width = 400;
                txtBlk.Height = 100;
                // A white background covers the empty window when no AccountsIns exist; a
                // transparent one lets the existing shelf show through.
                if (BookShelfViewModel.Instance.AccountsIns.Count == 0)
                {
                    txtBlk.Background = Brushes.White;
                }
                else
                {
                    txtBlk.Background = Brushes.Transparent;
                }
                
                txtBlk.TextAlignment = TextAlignment.Center;
                txtBlk.Margin = new Thickness(50, 100, 0, 0);
                txtBlk.VerticalAlignment = VerticalAlignment.Center;
                txtBlk.HorizontalAlignment = HorizontalAlignment.Center;
                // The same TextBlock instance is reused on every call, so it is added to mainGrid
                // only the first time.
                if (!mainGrid.Children.Contains(txtBlk))
                    mainGrid.Children.Add(txtBlk);
                this.UpdateLayout();
            }
            else if (status == "Success" || publisherLoginViewEnabled)
            {
                // Shows the window when it is hidden, and also calls Show when it is already the
                // active window.
                if (!this.IsVisible || this.IsActive)
                    this.Show();


                ResizeMode = ResizeMode.CanResize;
                WindowState = WindowState.Maximized;
                OfflineModel.Instance.windowTop = SystemParameters.VirtualScreenTop;
                OfflineModel.Instance.windowLeft = SystemParameters.VirtualScreenLeft;

                this.UpdateLayout();

                this.MinHeight = 600;
                this.MinWidth = 800;
                LoginGrid.Children.Clear();
                LoginGrid.Visibility = Visibility.Hidden;

               // Reloads the shelf's pagination view after login so newly available books appear.
               bsView.bsshelbookview.loadPaginationView(false);

                this.UpdateLayout();
            }
            else
            {
                // "UserIdGet" is an intermediate status that needs no change to this window.
                if (status == "UserIdGet")
                    return;

                if (status == "Cancel")
                {
                    LoginGrid.Children.Clear();
                    LoginGrid.Visibility = Visibility.Hidden;
                    Application.Current.Shutdown();
                }
                else if (BookShelfViewModel.Instance.AccountsIns.Count > 0)
                {
                    txtBlk.Visibility = Visibility.Hidden;
                    progressRing.IsActive = false;
                    this.IsEnabled = true;
                    if (this.IsActive)
                    {
                        this.Show();
                    }
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// OriginalSource carries a bool whose text form decides the direction: "True" enters full
        /// screen and "False" leaves it. Window_KeyDown raises the toolbar event with false on
        /// Escape, which lands here. Entering saves geometry, makes the window borderless and
        /// covers the first screen's working area. Leaving restores border, state and size.
        /// </summary>
        void Fullscreen(object sender, RoutedEventArgs e)
        {
            if (Convert.ToBoolean(e.OriginalSource.ToString()))
            {
                // The working area of the first entry in AllScreens excludes that screen's
                // taskbar.
                System.Drawing.Rectangle r = System.Windows.Forms.Screen.AllScreens[0].WorkingArea;
                L = this.Left;
                T = this.Top;
                W = this.Width;
                H = this.Height;
                state = this.WindowState;
                this.Left = r.Left;
                this.Top = r.Top;
                this.Width = r.Width;
                this.Height = r.Height;
                // The state goes to Normal before the style change and back to Maximized after, so
                // the maximise happens with the borderless style in place.
                this.WindowState = WindowState.Normal;
                this.ResizeMode = ResizeMode.NoResize;
                this.WindowStyle = WindowStyle.None;
                this.WindowState = WindowState.Maximized;
                // Only the video-book view exists in some cases, so each view is touched only when
                // it is set.
                if (media != null)
                    media.Media.Focus();
                this.Focus();
                this.UpdateLayout();
                if (rView != null)
                    rView.isFullScreen = true;
                OfflineModel.Instance.isfullScreen = true;
            }
            else
            {
                if (rView != null)
                    rView.isFullScreen = false;
                OfflineModel.Instance.isfullScreen = false;
                this.Topmost = false;
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.ResizeMode = ResizeMode.CanResize;
                // Cycling through Normal before Maximized re-applies the maximise with the
                // restored border. Any other saved state is set directly.
                if (state == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = state;
                }
                this.Left = L;
                this.Top = T;
                this.Width = W;
                this.Height = H;
                // An empty ViewGrid makes Children[0] throw ArgumentOutOfRangeException, which the
                // empty catch absorbs.
                try
                {
                    // Only a ReaderView gets its side views closed and its full-screen toggle
                    // unchecked, keeping its toolbar in step with the window.
                    if (ViewGrid.Children[0] != null && ViewGrid.Children[0].GetType() == typeof(ReaderView))
                    {
                        ((ReaderView)ViewGrid.Children[0]).closeAllViews();
                        ((ReaderView)ViewGrid.Children[0]).rtoolbar.btnScreen.IsChecked = false;
                    }
                }
                catch
                {
                }
               
            }
        }


        /// <summary>
        /// Runs when a reader, PDF or media view returns to the shelf. It shows the shelf,
        /// refreshes the list when the sort order depends on reading, resets the brightness and
        /// collapses the reader column. The shelf column then takes the whole width again.
        /// </summary>
        void rView_ReaderEvent(object sender, EventArgs e)
        {
            if (bsView != null)
            {
                bsView.Visibility = Visibility.Visible;
                
            }
            
            
            // A non-empty search box leaves the list as it is, so filtered results are not
            // replaced by a refresh.
            if (string.IsNullOrEmpty(bsView.bstoolbar.SearchTextBox.Text))
            {
                if (OfflineModel.Instance.sortKey == "Last Read")
                {
                    bsView.bsshelbookview.BsBooksView.ListRefresh();
                }
                // For "Most Read", the refresh runs only once at least one book has a read_count
                // above 0.
                if (OfflineModel.Instance.sortKey == "Most Read")
                {
                    if (BooksViewModel.instance.BookArrColl.Count(x => x.read_count > 0) > 0)
                    {
                        bsView.bsshelbookview.BsBooksView.ListRefresh();
                    }

                }
            }
            // The stored reader brightness is reset to the default as well as the screen.
            // Window_Activated and Window_StateChanged reapply the stored level later, and at this
            // point it is the default.
            OfflineModel.Instance.Epubbrightnesslevel = (short)Enum.BrightnessLevel.DefaultBrigthtness.Value;
            Brightness br = new Brightness();
            br.SetBrightness(Convert.ToInt16(Enum.BrightnessLevel.DefaultBrigthtness.Value));
            // Reverses the widths set in LoadReader and OpenReader: the reader column goes to 0
            // and the shelf to 2 stars.
            rGridColumn.Width = new GridLength(0);
            bsGridColumn.Width = new GridLength(2, GridUnitType.Star);
            controller.screenVisiblity(Enum.Screen.BOOKSHELF.Value);
            Title = OfflineModel.Instance.publisher_branding;
            progressRing.IsActive = false;
            if (OfflineModel.Instance.pdfBacktoshelfClicked)
            {
                OfflineModel.Instance.pdfBacktoshelfClicked = false;
            }
        }

        /// <summary>
        /// Sets the title and icon by branding and copies the window geometry into the model. Then,
        /// when checkPublisherLogin returns false, it restores size, position and maximised state
        /// saved by RegisterAllWindowInfo. Any failure in that path is swallowed, leaving the
        /// markup defaults.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Window_Loaded Default::" + ((short)Enum.BrightnessLevel.DefaultBrigthtness.Value).ToString());
            Console.WriteLine("Window_Loaded Reader::" + ((short)OfflineModel.Instance.Epubbrightnesslevel).ToString());
            Title = OfflineModel.Instance.publisher_branding;
            if (OfflineModel.Instance.publisher_branding == (Enum.ApplicationName.IPCReader.Value))
            {
                if (controller != null)
                {
                    controller.BookShelfRef = bsView;
                }
                Uri iconUri = new Uri(OfflineModel.Instance.ipc_Icon, UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            else
            {
                Uri iconUri = new Uri(OfflineModel.Instance.pub_Icon, UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            // The model gets the current geometry before any registry restore;
            // Window_LocationChanged keeps it current afterwards.
            OfflineModel.Instance.windowHeight = this.Height;
            OfflineModel.Instance.windowWidth = this.Width;
            OfflineModel.Instance.windowLeft = this.Left;
            OfflineModel.Instance.windowTop = this.Top;
            try
            {
                GetBooksCommand getBooksCommand = new GetBooksCommand();

                              if (!getBooksCommand.checkPublisherLogin())
                {
                          
                                try
                                {
                                    // Each value is read by name directly under the current-user
                                    // root. A negative value is clamped to 0, so a saved Left of
                                    // -8 becomes 0.
                                    if (Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Height") != null)
                                    {
                                        this.Height = Convert.ToDouble(Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Height"));
                                        if (this.Height < 0)
                                            this.Height = 0;
                                    }
                                    if (Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Width") != null)
                                    {
                                        this.Width = Convert.ToDouble(Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Width"));
                                        if (this.Width < 0)
                                            this.Width = 0;
                                    }
                                    if (Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Left") != null)
                                    {
                                        this.Left = Convert.ToDouble(Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Left"));
                                        if (this.Left < 0)
                                            this.Left = 0;
                                    }
                                    if (Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Top") != null)
                                    {
                                        this.Top = Convert.ToDouble(Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\Top"));
                                        if (this.Top < 0)
                                        this.Top = 0;
                                    }
                                    // Only Maximized is restored. Any other saved state leaves the
                                    // window in its current state.
                                    if (Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\State") != null)
                                    {
                                         string state = Convert.ToString(Registry.CurrentUser.GetValue("Ipc-reader-win" + @"\State"));
                                        if (System.Windows.WindowState.Maximized.ToString() == state)
                                        {
                                            this.WindowState = System.Windows.WindowState.Maximized;
                                        }
                                    }

                        
                                }
                                catch
                                {
                                }
              


                }
            
                
            }
            catch { }
            
        }

        private void RegisterAllWindowInfo()
        {
            try
                {
                    Registry.CurrentUser.CreateSubKey("Ipc-reader-win" + @"\Height");
                    Registry.CurrentUser.CreateSubKey("Ipc-reader-win" + @"\Width");
                    Registry.CurrentUser.CreateSubKey("Ipc-reader-win" + @"\Left");
                    Registry.CurrentUser.CreateSubKey("Ipc-reader-win" + @"\Top");
                    Registry.CurrentUser.CreateSubKey("Ipc-reader-win" + @"\State");
                    Registry.CurrentUser.SetValue("Ipc-reader-win" + @"\Height", this.Height);
                    Registry.CurrentUser.SetValue("Ipc-reader-win" + @"\Width", this.Width);
                    Registry.CurrentUser.SetValue("Ipc-reader-win" + @"\Left", this.Left);
                    Registry.CurrentUser.SetValue("Ipc-reader-win" + @"\Top", this.Top);
                    // The state is stored as the enum name, such as "Maximized", which matches the
                    // text comparison in Window_Loaded.
                    Registry.CurrentUser.SetValue("Ipc-reader-win" + @"\State", this.WindowState.ToString());
                }
                catch
                {
                }
        }

        /// <summary>
        /// Raised by a shelf thumbnail, with ReaderViewModel.Instance.Book already holding the
        /// chosen book. It logs, shows the ring and clears the reader grid. It then resets the
        /// video download queues when the book differs from the last one and starts loading by file
        /// format. Each stage has its own try, so a failure in one still lets the later ones run.
        /// </summary>
        void OpenReader(object source, RoutedEventArgs args)
        {
            try
            {
                // A failure to write the log goes only to the console, so a missing log folder
                // does not block opening.
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "OpenReader" });
            }
            catch (Exception tetx) { Console.WriteLine("MCGGG::-----" + tetx.ToString()); }


            try
            {
                if (progressRing.IsActive)
                {
                }
                OfflineModel.Instance.backtoshelfClicked = false; 
               
            }
            catch (Exception tetxD) { Console.WriteLine("MCG::-----" + tetxD.ToString()); }
          

            try
            {
                    // Invoke runs this synchronously, so the grid is empty and fileFormat is set
                    // before the format branches below run.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
               (Action)(() =>
               {
                   progressRing.IsActive = true;
                   ReaderViewModel.Instance.fileFormat = ReaderViewModel.Instance.Book.fileformat;

                   ViewGrid.Children.Clear();
               }));
            }
            catch (Exception tetx1) { Console.WriteLine("MeCG::-----" + tetx1.ToString()); }



            try
            {
                    // Opening a different book clears the video download and queue lists and stops
                    // the download manager. Reopening the same book keeps them running.
                    if (ReaderViewModel.Instance.Book.dams_id != OfflineModel.Instance.Current_Video_damsId)
                    {
                        OfflineModel.Instance.Current_Video_damsId = ReaderViewModel.Instance.Book.dams_id;
                        ePubMediaViewModel.Instance.VdeoDownloadList.Clear();
                        ePubMediaViewModel.Instance.VideoQueueList.Clear();
                        DownloadVedioManager.downloadManager.stop("");
                    }
            }
            catch (Exception iError)
            {
                Console.WriteLine("MSG :--:--:" + iError.ToString());
            }

            try
            {

                // EPUB and video books both run EPUBCommand on the thread pool. Its completion or
                // error handler decides what to show next.
                if (ReaderViewModel.Instance.Book.fileformat == BookType.EPUB.Value || ReaderViewModel.Instance.Book.fileformat == BookType.VideoBook.Value)
                {
                    OfflineModel.Instance.epubPageList.Clear();
                    EPUBCommand epub = new EPUBCommand();
                    epub.CompleteEvent += new EPUBCommand.Complete(epub_CompleteEvent);
                    epub.ErrorEvent += new EPUBCommand.Error(epub_ErrorEvent);
                    ThreadPool.QueueUserWorkItem(_ => epub.execute());
                }
                else if (ReaderViewModel.Instance.Book.fileformat == BookType.PDF.Value)
                {
                    PdfView pview;
                    OfflineModel.Instance.Epubbrightnesslevel = (short)Enum.BrightnessLevel.DefaultBrigthtness.Value;
                    // For a PDF, the columns switch to the reader at once on the calling thread,
                    // before the view exists.
                    rGridColumn.Width = new GridLength(2, GridUnitType.Star);
                    bsGridColumn.Width = new GridLength(0);

                    // The queued work only marshals back to the UI thread, so the PdfView is
                    // created after OpenReader has returned.
                    ThreadPool.QueueUserWorkItem(_ =>
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                            (Action)(() =>
                            {
                                pview = new PdfView();
                                pview.ReaderEvent += new PdfView.ReaderEventHandler(rView_ReaderEvent);

                            ViewGrid.Children.Clear();
                            ViewGrid.Children.Add(pview);
                            progressRing.IsActive = false;
                            this.Title = ReaderViewModel.Instance.Book.title;
                            }));

                        }
                    );
                }
            }

            catch (Exception tetx1)
            {
                Console.WriteLine("MSG99::-" + tetx1.ToString());
            }


        }

        /// <summary>
        /// Called when EpubView reports the book as loaded; it shows the reader through the same
        /// path as reflowable books.
        /// </summary>
        private void epubView_epubBookLoaded()
        {
                LoadReader();
        }

        /// <summary>
        /// Called once EpubView has parsed the book. For a fixed-layout book with parsing complete,
        /// page snapshots are built on a background thread. Otherwise EPUBCommand runs again on the
        /// thread pool, and its completion leads to LoadReader.
        /// </summary>
        private void epubView_parsingCompeleteEvent()
        {
            OfflineModel.Instance.epubPageList.Clear();

            if (EPUBModel.Instance.isFixLayout)
            {
                if (epubView.parseCompeleted)
                {
                    // A background thread does not keep the process alive, so shutting down need
                    // not wait for snapshots.
                    Thread t = new Thread(new ThreadStart(() => ExecuteThread()));
                    t.IsBackground = true;
                    t.Start();
                }
            }
            else
            {
                EPUBCommand epub = new EPUBCommand();
                epub.CompleteEvent += new EPUBCommand.Complete(epub_CompleteEvent);
                epub.ErrorEvent += new EPUBCommand.Error(epub_ErrorEvent);
                ThreadPool.QueueUserWorkItem(_ => epub.execute());
            }
        }

        /// <summary>
        /// Runs on the snapshot thread, and execute is called synchronously there. The command
        /// works on bookPath as set in epub_CompleteEvent.
        /// </summary>
        private void ExecuteThread()
        {
            EpubPageSnapshotCommand sanpshotCommand = new EpubPageSnapshotCommand(bookPath);
            sanpshotCommand.CompleteEvent += new EpubPageSnapshotCommand.Complete(sanpshotCommand_CompleteEvent);
            sanpshotCommand.ErrorEvent += new EpubPageSnapshotCommand.Error(sanpshotCommand_ErrorEvent);
            sanpshotCommand.execute();
        }
        private void sanpshotCommand_ErrorEvent(string msg)
        {
        }


        /// <summary>
        /// Turns the snapshot pages into two-page spreads with 1-based page numbers. Index 0 sits
        /// alone on the right. Each later pair fills left then right. With five pages (0 to 4) the
        /// spreads are [-,1], [2,3], [4,5]. With four they are [-,1], [2,3], [4,-], because the
        /// right half is filled only while i stays within Count - 1.
        /// </summary>
        private void sanpshotCommand_CompleteEvent(object sender, EventArgs e)
        {
            EpubPageSnapshotCommand splashCommand = sender as EpubPageSnapshotCommand;
            // The collection is replaced before the count check, so a book with no pages still
            // ends up with an empty list.
            EPUBModel.Instance.EpubThumbListColl = new ObservableCollection<FixlayoutThumb>();
            if (splashCommand.pageArry.Count != 0)
            {
                ObservableCollection<FixlayoutThumb> FixLayoutColl = new ObservableCollection<FixlayoutThumb>();
                // pageArry is looked up by key using the loop index, so its keys must run from 0
                // to Count - 1 without gaps; otherwise the lookup throws KeyNotFoundException.
                Dictionary<int, ValueObj> thumbArry = splashCommand.pageArry;
                int count = splashCommand.pageArry.Count;
                for (int i = 0; i < count; i++)
                {
                    FixlayoutThumb fthumb;
                    int j = i;
                    if (i == 0)
                    {
                        fthumb = new FixlayoutThumb();
                        fthumb.LeftImgPath = "";
                        fthumb.LeftPage = "";
                        fthumb.LeftNum = 0;

                        fthumb.RightImgPath = thumbpath(splashCommand.pageArry[i].Path);
                        fthumb.RightPage = splashCommand.pageArry[i].Name;
                        fthumb.RightNum = j + 1;
                    }
                    else
                    {
                        fthumb = new FixlayoutThumb();
                        fthumb.LeftImgPath = thumbpath(splashCommand.pageArry[i].Path);
                        fthumb.LeftPage = splashCommand.pageArry[i].Name;
                        fthumb.LeftNum = j + 1;
                        // Advancing i inside the body, together with the loop's own increment,
                        // moves two pages per spread after the first.
                        i++;

                        Console.WriteLine(i + " ! " + splashCommand.pageArry.Count);

                        if (i <= splashCommand.pageArry.Count - 1)
                        {
                            j = i;
                            fthumb.RightImgPath = thumbpath(splashCommand.pageArry[i].Path);
                            fthumb.RightPage = splashCommand.pageArry[i].Name;
                            fthumb.RightNum = j + 1;
                        }


                    }

                    // This handler runs on the snapshot thread, so each spread is added on the UI
                    // thread.
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        EPUBModel.Instance.EpubThumbListColl.Add(fthumb);
                    }));
                }

                Console.WriteLine(EPUBModel.Instance.EpubThumbListColl.Count + " // " + BookmarkViewModel.Instance.BookmarkArrColl.Count);
                // The thumb-loaded flag and the bookmark query are set only when at least one page
                // exists.
                EPUBModel.Instance.isThumbLoaded = true;
                DBQueryManager.Instance.epubGetBookmarks();
            }
        }

        /// <summary>
        /// Decrypts one page image into a thumb folder under the random directory and returns that
        /// file's path. The file keeps its original name. The folder is created on first use, and
        /// the reader's encryption key from ReaderViewModel is used.
        /// </summary>
        private string thumbpath(string encryptedPath)
        {
            string path = RandomDirectory.createRandomDirectory() + @"\thumb\";
            DirectoryInfo imgFolder = new DirectoryInfo(path);
            if (!imgFolder.Exists)
            {
                imgFolder.Create();
            }
            path += Path.GetFileName(encryptedPath);
            bool firstDecrypted = SymetricDEncrypt.DecryptImgFile(encryptedPath, path, ReaderViewModel.Instance.encryptKey);
            try
            {
                bool decrypted = SymetricDEncrypt.DecryptImgFile(encryptedPath, path, ReaderViewModel.Instance.encryptKey);

                if (decrypted)
                {
                    return path;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ex.Message;
            }
            return path;
        }

        /// <summary>
        /// Puts the screen back to the default brightness before ending the application, because
        /// the reader may have changed it. Errors are ignored.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Brightness br = new Brightness();
                br.SetBrightness(Convert.ToInt16(Enum.BrightnessLevel.DefaultBrigthtness.Value));
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Takes an entitlement path and returns early on an empty string. It logs the call and
        /// records the virtual-screen origin. It then stores the path in EntitlementModel just
        /// before running UUIDManager, whose errors appear as a toast.
        /// </summary>
        internal void loadCp(string val)
        {
            if (val.Length < 1) { return; }
            Console.WriteLine("loadCp........");
            File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { " loadCp........" });

            OfflineModel.Instance.windowTop = SystemParameters.VirtualScreenTop;
            OfflineModel.Instance.windowLeft = SystemParameters.VirtualScreenLeft;
            UUIDManager uuidmanger = new UUIDManager();
            uuidmanger.CompleteEvent += new UUIDManager.Complete(UUIdManger_CompleteEvent);
            uuidmanger.ErrorEvent += new UUIDManager.Error(UUIdManger_ErrorEvent);
            EntitlementModel.Instance.preEntitlePath = val;
            uuidmanger.execute();
        }
        void UUIdManger_ErrorEvent(string msg)
        {
             Toast.Show(msg);
        }

        void UUIdManger_CompleteEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Called from the thread-pool EPUBCommand. Reflowable books go straight to LoadReader.
        /// Fixed-layout books get an EpubView built on the UI thread, and the flow continues in its
        /// parsed and loaded events.
        /// </summary>
        void epub_CompleteEvent(object sender, EventArgs e)
        {
            if (!EPUBModel.Instance.isFixLayout)
                LoadReader();
            else
            {

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                (Action)(() =>
                {
                    // The book folder is Documents\<application
                    // folder>\<site_id>\<user_id>\<dams_id>. For example, site 12, user 34 and
                    // dams 56 gives ...\My WinOffline Books\12\34\56.
                    bookPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + @"\" + ReaderViewModel.Instance.Book.site_id.ToString() + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.user_id + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.dams_id;

                    epubView = new EpubView();
                    epubView.contentPath = bookPath;
                    epubView.parsingCompeleteEvent += new EpubView.epubParsingCompeleted(epubView_parsingCompeleteEvent);
                    epubView.epubBookLoaded += new EpubView.epubLoaded(epubView_epubBookLoaded);
                    epubView.loadPage();
                }));
            }
        }

        /// <summary>
        /// Switches the columns to the reader, clears ViewGrid and adds a media view for video
        /// books or a ReaderView for all others. The window title becomes the book title. Invoke
        /// from the UI thread runs the nested actions at once and in order.
        /// </summary>
        private void LoadReader()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
            (Action)(() =>
            {
                
            rGridColumn.Width = new GridLength(2, GridUnitType.Star);
            bsGridColumn.Width = new GridLength(0);
            ViewGrid.Children.Clear();
           
                if (ReaderViewModel.Instance.Book.fileformat == BookType.VideoBook.Value)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                   (Action)(() =>
                       { 
                   progressRing.IsActive = true;
                   this.UpdateLayout();
                   media = new ePubMediaView();
                   // The media view decrypts content from the folder that holds the cover page,
                   // and only when a cover page is set.
                   if (ReaderViewModel.Instance.Book.mediaCoverPage != null)
                       media.decryptContent(Directory.GetParent(ReaderViewModel.Instance.Book.mediaCoverPage).FullName);
                   media.ReaderEvent += new ePubMediaView.ReaderEventHandler(rView_ReaderEvent);
                   // The reader state is reset to empty before the media browser loads.
                   ReaderViewModel.Instance.state = "";
                   media.BookShelfRef = bsView;
                   media.loadBrowser();
                   ViewGrid.Children.Add(media);
                   progressRing.IsActive = false;
                   this.UpdateLayout();
                       }));
                   
                }
                else
                {
                     Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                   (Action)(() =>
                       {
                   progressRing.IsActive = true;
                   this.UpdateLayout();
                   rView = new ReaderView();
                   rView.ReaderEvent += new ReaderView.ReaderEventHandler(rView_ReaderEvent);

                   Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                   (Action)(() =>
                       {
                           // Subscribing before loadReader means a loaded event raised during that
                           // call still reaches ReaderLoaded.
                           rView.ReaderLoadedEvent += new ReaderView.ReaderLoadedEventHandler(ReaderLoaded);  
                           rView.loadReader();
                           ViewGrid.Children.Add(rView);
                           Brightness br = new Brightness();
                           // Applies the stored reader brightness once the reader is in place.
                           br.SetBrightness(Convert.ToInt16(OfflineModel.Instance.Epubbrightnesslevel));
                       }));
                       }));
                }
                Title = ReaderViewModel.Instance.Book.title;
            }));
        }

        /// <summary>
        /// Stops the ring and hides the shelf once the reader reports it has loaded;
        /// rView_ReaderEvent shows the shelf again.
        /// </summary>
        private void ReaderLoaded()
        {
            progressRing.IsActive = false;
            if (bsView != null)
            {
                bsView.Visibility = Visibility.Hidden;
            }
        }

        void readInitCommand_ErrorEvent(string msg)
        {

        }

        /// <summary>
        /// EPUBCommand reports errors from the thread pool, so the ring stop and toast are
        /// marshalled to the UI thread.
        /// </summary>
        void epub_ErrorEvent(string msg)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
            (Action)(() =>
            {
                progressRing.IsActive = false;
                Toast.Show(msg);
            }));
        }

        void readInitCommand_CompleteEvent(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
            (Action)(() =>
            {
                progressRing.IsActive = false;
            }));
        }

        /// <summary>
        /// Acts only while a ReaderView exists and its full-screen toggle is checked. Escape raises
        /// the toolbar's full-screen event with false, which Fullscreen handles as leaving full
        /// screen, and also returns a media view to normal screen. Alt as a system key sets
        /// altPressed. Focus then moves to the toggle.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (rView != null)
            {
                if (rView.rtoolbar.btnScreen.IsChecked.Value)
                {
                    if (e.Key == Key.Escape)
                    {
                        RaiseEvent(new RoutedEventArgs(RToolBar.FullScreenEvent, false));
                    }
                    if (e.Key == Key.Escape)
                    {
                        if (media != null)
                            media.toNormalScreen();
                    }
                    if (e.Key == System.Windows.Input.Key.System && (e.SystemKey == System.Windows.Input.Key.LeftAlt || e.SystemKey == System.Windows.Input.Key.RightAlt))
                        altPressed = true;
                    if (rView != null)
                    {
                        rView.rtoolbar.btnScreen.Focus();
                    }
                }

            }
        }

        /// <summary>
        /// Keeps the model's geometry current and tells the reader its new position whenever the
        /// window moves.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            OfflineModel.Instance.windowHeight = this.Height;
            OfflineModel.Instance.windowWidth = this.Width;
            OfflineModel.Instance.windowLeft = this.Left;
            OfflineModel.Instance.windowTop = this.Top;
            if (rView != null)
                rView.locationChanges(this.Left, this.Top);

        }

        /// <summary>
        /// Reapplies the reader brightness whenever the window regains focus, undoing the default
        /// set in Window_Deactivated. A pending Alt press makes the reader take the current
        /// position again.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Brightness br = new Brightness();
            br.SetBrightness(Convert.ToInt16(OfflineModel.Instance.Epubbrightnesslevel));
            foreach (Window item in WindowsList)
            {
                Console.WriteLine(item.Name);
            }
            WindowsList.Clear();
            if (altPressed)
            {
                if (rView != null)
                {
                    rView.locationChanges(this.Left, this.Top);
                    altPressed = false;
                }
            }

        }

        /// <summary>
        /// Minimising puts the screen back to the default brightness; any other state reapplies the
        /// reader level. The reader is then told the new state and position.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (rView != null)
                rView.locationChanges(this.Left, this.Top);
            Brightness br = new Brightness();
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                br.SetBrightness(Convert.ToInt16(Enum.BrightnessLevel.DefaultBrigthtness.Value));
            }
            else
                br.SetBrightness(Convert.ToInt16(OfflineModel.Instance.Epubbrightnesslevel));
            if (rView != null)
                rView.modechanged(this.WindowState);
        }

        /// <summary>
        /// While another window has focus, the screen returns to the default brightness and the
        /// reader is notified. A pending Alt press sends the position and clears the flag.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Brightness br = new Brightness();
            br.SetBrightness(Convert.ToInt16(Enum.BrightnessLevel.DefaultBrigthtness.Value));
            if (rView != null)
                rView.MainWindowDeactivated();
            if (altPressed)
            {
                if (rView != null)
                {
                    rView.locationChanges(this.Left, this.Top);
                    altPressed = false;
                }
            }
        }

        /// <summary>
        /// The reader gets the window position again after every resize.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (rView != null)
                rView.locationChanges(this.Left, this.Top);

        }




        /// <summary>
        /// Public entry point that stops enhanced videos in the reader view, if one exists.
        /// </summary>
        public void stopEhnVideos()
        {
            if (rView != null)
            {
                rView.stopEnhVideo();
            }
        }

        /// <summary>
        /// Runs once the shelf has loaded. It looks up processes named like this assembly and shuts
        /// down when the first one's first thread is waiting. It also shuts down when more than one
        /// match exists, deleting the parameter file first. One branding then sends a reader-loaded
        /// usage event.
        /// </summary>
        private void bsView_Loaded(object sender, RoutedEventArgs e)
        {
            string CurrentProcess  = Process.GetCurrentProcess().ProcessName;
            // The match set includes this process, so a length above 1 means another copy is
            // running.
            Process[] existingProcess = Process.GetProcessesByName(this.GetType().Assembly.GetName().Name);
            try
            {
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { " Existing Thread State :::: " + existingProcess[0].Threads[0].ThreadState.ToString() });


                if (existingProcess[0].Threads[0].ThreadState == System.Diagnostics.ThreadState.Wait)
                {
                    Application.Current.Shutdown();
                }
            }
            catch(Exception tetxD){
                Console.WriteLine("MCSG::-----" + tetxD.ToString());
            }
            if (existingProcess.Length > 1)
            {
                if (File.Exists(OfflineModel.Instance.ParameterFile))
                {
                    try
                    {
                        File.Delete(OfflineModel.Instance.ParameterFile);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                Process currentProcess = Process.GetCurrentProcess();
                int ThreadId=0;
                // Index 1 is chosen when the first match is this process and index 0 otherwise, so
                // iptr is the other copy's main window handle.
                if (existingProcess[0].Id == currentProcess.Id)
                    ThreadId = 1;
                IntPtr iptr = existingProcess[ThreadId].MainWindowHandle;
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "Application.Current.Shutdown :: Thread Ststus ::" + existingProcess[0].Threads[0].ThreadState.ToString() + existingProcess[0].Threads[0].WaitReason.ToString() });
                Application.Current.Shutdown();
            }
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                ReaderloadedInsightCall();
            }

        }

        /// <summary>
        /// Sends a reader-loaded usage event for the Ixbetor eBooks branding only. Book-specific
        /// fields are left empty because no book is open at startup.
        /// </summary>
        private void ReaderloadedInsightCall()
        {
            ScholarInsightModel model = new ScholarInsightModel();
            model.DamsId = "";
            model.UserId = "";
            // Convert.ToInt64 turns a null pub_SiteId into 0 and throws FormatException on a
            // non-numeric one. The string form is also kept in Insight_SiteId.
            model.SiteId = Convert.ToInt64(OfflineModel.Instance.pub_SiteId);
            model.FileFormat = "";
            model.Event_type = ScholarInsightType.READERLOADED.Value;
            // The event time comes from DateConversion's Millis value at the moment of the call.
            model.EventTime = DateConversion.Instance.Millis;
            model.Isbn = "";
            model.TenantId = OfflineModel.Instance.TenantId;
            model.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            model.PublishDate = "";
            model.InstitutionId = OfflineModel.Instance.currentInstitutionId;
            model.UserType = "";
            model.ChapterTitle = "";
            model.SectitonTitle = "";
            model.PageNumber = "";
            model.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            model.SearchKeyword = "";
            // The encryption key held by ReaderViewModel doubles as the app identifier in the
            // event.
            model.AppUUID = ReaderViewModel.Instance.encryptKey;
            model.SessionID = OfflineModel.Instance.SessionId;
            model.ChapterCount = "0";
            // The model is both assigned to DataModel and passed to SetOfflineInsight.
            ScholarInsightCommand insightCommand = new ScholarInsightCommand();
            insightCommand.DataModel = model;
            insightCommand.SetOfflineInsight(model);
        }
    }
}

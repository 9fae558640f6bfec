/*
 * Drives a WPF login panel that takes a username and password, or a one-time token, and passes
 * them to LogInActionCommand or TokenLoginCommand. The parameterless constructor, which Instance
 * also uses, reads publisher details from the shared OfflineModel and rearranges the panel for the
 * current publisher_branding. The dictionary constructor takes those details from the caller.
 * Button clicks and the Return key lead into Btn_Click, which picks a path from
 * Model.Instance.Scholar and the field contents and then calls signIn; signIn runs the command on
 * a thread pool thread, and the command's events come back through the dispatcher. LoginClicked is
 * set while a request is out, and LoginScreenCloseEvent reports Success or Cancel to the host.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using WinOfflineReader.Enum;
using WinOfflineReader.Services;
using WinOfflineReader.Commands;
using WinOfflineReader.Json;
using WinOfflineReader.ViewModel;
using System.Reflection;
using System.Windows.Threading;

namespace WinOfflineReader.View
{
    using Model = WinOfflineReader.Model.OfflineModel;

    /// <summary>
    /// Interaction logic for BSGetBooksLoginScreen.xaml
    /// </summary>
    public partial class BSGetBooksLoginScreen : UserControl
    {
        /// <summary>
        /// Backing field for Instance. It is created on first read through the parameterless
        /// constructor, so the shared panel takes its publisher data from OfflineModel rather than
        /// from a dictionary.
        /// </summary>
        private static BSGetBooksLoginScreen instance;

        public static BSGetBooksLoginScreen Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BSGetBooksLoginScreen();
                }
                return instance;
            }
        }

        /// <summary>
        /// Signature of LoginScreenCloseEvent. The status this class passes is either "Cancel" or
        /// "Success".
        /// </summary>
        public delegate void ClickedEventHandler(string status);

        public event ClickedEventHandler LoginScreenCloseEvent;

        /// <summary>
        /// Logo URL, portal URL and account name set by a constructor and copied into each
        /// LogInActionCommand. loadStyle may replace imgLogoUrl with the path of the bundled
        /// placeholder image.
        /// </summary>
        private string imgLogoUrl;
        private string portalURL;
        private string accountName;


        /// <summary>
        /// Starts as "0" and is overwritten by both constructors. login_CompleteEvent compares it
        /// as a string with each account's site_id.
        /// </summary>
        private string _accountId = "0";

        private string accountId
        {
            get { return _accountId; }
            set { _accountId = value; }
        }
        /// <summary>
        /// Set true only when signIn actually starts a request. While it is true, the sign-in cases
        /// of Btn_Click and both Return handlers do nothing, so a second request is not queued
        /// before the first reports back. It is cleared on error, on cancel, after a failed
        /// validation and on success when a listener is attached.
        /// </summary>
        private bool LoginClicked = false;
        /// <summary>
        /// Copies of the field values, taken just before signIn is called. signIn checks these
        /// copies, not the text boxes, so every caller must assign them first.
        /// </summary>
        private string Username = "";
        private string Password = "";

        /// <summary>
        /// Builds the panel from publisher details supplied by the caller. The dictionary must hold
        /// logoURL, portalURL, accountID and accountName, because indexing a Dictionary with a
        /// missing key throws KeyNotFoundException. loadStyle runs after imgLogoUrl is set because
        /// it replaces an empty or "no_value" URL with the placeholder.
        /// </summary>
        public BSGetBooksLoginScreen(Dictionary<string, string> PubDet)
        {
            InitializeComponent();
            System.Console.WriteLine(" LogoURL:" + PubDet["logoURL"] + " PortalURL:" + PubDet["portalURL"] + " AccountName:" + PubDet["accountName"]);
            imgLogoUrl = PubDet["logoURL"];
            portalURL = PubDet["portalURL"];
            accountId = PubDet["accountID"];
            accountName = PubDet["accountName"];

            loadStyle();

            txtTitle.Text = PubDet["accountName"];
            // Both prompts join localized resource strings with the account name wrapped in single
            // quotes.
            txtConnect.Text = WinOfflineReader.Properties.Resources.The_app_IPC_Connect + " '" + accountName + "'.";
            txtLogin.Text = WinOfflineReader.Properties.Resources.Please_login_with_your + " '" + accountName + "' " + WinOfflineReader.Properties.Resources.Retail_username_and_password;

            ErrorMsgCustomLogin.Visibility = Visibility.Collapsed;
            PubLogo.Visibility = Visibility.Collapsed;
            LoginSignIn.Background = new SolidColorBrush(Colors.White);
            // Loads BookShelfStyle.xaml as a component resource of the application assembly.
            // Styles are looked up by key and cast with as, so a missing key gives that element a
            // null Style instead of throwing.
            ResourceDictionary Resource = new ResourceDictionary();
            Resource.Source = new Uri(Model.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", UriKind.RelativeOrAbsolute);
            txtborder.Style = Resource["IPCBorder"] as Style;
            Passwordborder.Style = Resource["IPCBorder"] as Style;
            Userpanel.Style = Resource["IPCStackPanel"] as Style;
            Passwordpanel.Style = Resource["IPCStackPanel"] as Style;
            UserNameTxt.Style = Resource["IPCTextBox"] as Style;
            PasswordTxt.Style = Resource["IPCPasswordBox"] as Style;
            LoginSignIn.Style = Resource["IPCDefaultButton"] as Style;

            // Cancel and sign-in share Btn_Click, which tells them apart by the button's Name.
            LoginCancel.Click += Btn_Click;
            LoginSignIn.Click += Btn_Click;
            UserNameTxt.Focus();

        }

        /// <summary>
        /// Builds the shared panel from the publisher fields on OfflineModel and then adjusts it
        /// for publisher_branding. The branding blocks run in order and can overwrite the same
        /// properties, so LoginSignIn ends up with whichever style was set last.
        /// </summary>
        public BSGetBooksLoginScreen()
        {
            InitializeComponent();
            imgLogoUrl = Model.Instance.pub_LogoURL;
            // Appends a marker line to the model's log file each time this constructor runs.
            File.AppendAllLines(WinOfflineReader.Model.OfflineModel.Instance.LogFile, new[] { "\n BSGetBooksLoginScreen......." });
            portalURL = Model.Instance.pub_SiteURL;
            accountId = Model.Instance.pub_SiteId;
            accountName = Model.Instance.pub_Name;
            loadStyle();
            // pub_Login_Image is read as a relative or absolute URI. The Uri constructor throws if
            // the value is null.
            PubLogo.Source = new BitmapImage(new Uri(Model.Instance.pub_Login_Image, UriKind.RelativeOrAbsolute));

            PubLogo.Margin = new System.Windows.Thickness(0, 45, 0, 10);
            ButtonStack.Margin = new System.Windows.Thickness(0, 20, 115, 0);

            // This layout shows the custom-login message line and hides the title, the connect
            // text and the plain error line that the dictionary constructor shows.
            ErrorMsgCustomLogin.Visibility = Visibility.Visible;
            horizontalLine.Visibility = Visibility.Collapsed;
            ErrorMsg.Visibility = Visibility.Collapsed;

            PubLogo.Visibility = Visibility.Visible;
            txtTitle.Visibility = Visibility.Collapsed;
            logoGrid.Visibility = Visibility.Collapsed;
            txtConnect.Visibility = Visibility.Collapsed;
            txtLogin.Visibility = Visibility.Collapsed;

            txtLogin.Visibility = Visibility.Collapsed;

            // EU_Login shares Btn_Click with the standard buttons. The reset, forgotten-password
            // and cancel buttons of the BRIVILIO panel have their own handlers.
            LoginCancel.Click += Btn_Click;
            LoginSignIn.Click += Btn_Click;
            EU_ResetPassword.Click += EU_ResetPassword_Click;
            EU_ForgetPassword.Click += EU_ForgetPassword_Click;
            EU_Cancel.Click += EU_Cancel_Click;
            EU_Login.Click += Btn_Click;




            ResourceDictionary Resource = new ResourceDictionary();
            Resource.Source = new Uri(Model.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", UriKind.RelativeOrAbsolute);
            txtborder.Style = Resource["IPCBorder"] as Style;
            Passwordborder.Style = Resource["IPCBorder"] as Style;
            Userpanel.Style = Resource["IPCStackPanel"] as Style;
            Passwordpanel.Style = Resource["IPCStackPanel"] as Style;
            UserNameTxt.Style = Resource["IPCTextBox"] as Style;
            PasswordTxt.Style = Resource["IPCPasswordBox"] as Style;
            LoginSignIn.Style = Resource["IPCDefaultButton"] as Style;
            // CustomLoginButton replaces IPCDefaultButton. The Ixbetor, CYLATIX and BRIVILIO
            // blocks below may replace it again.
            LoginSignIn.Style = Resource["CustomLoginButton"] as Style;
            UserNameTxt.Focus();

            // In signIn and in the error handlers, customLogin also decides whether messages go to
            // ErrorMsgCustomLogin or to ErrorMsg.
            if (Model.Instance.customLogin)
                CustomLoginMsg.Visibility = Visibility.Visible;
            else
                CustomLoginMsg.Visibility = Visibility.Collapsed;

            if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks || Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Lexis_Reader)
            {
                // A pending LoginTokenKey turns the panel into a splash screen. The form is
                // hidden, a launch image and an initializing text are shown on black, and
                // UserControl_Loaded later hands the token to Btn_Click.
                if (!string.IsNullOrEmpty(Model.Instance.LoginTokenKey))
                {
                    progressRing.Foreground = Brushes.White;
                    ErrorMsgCustomLogin.Text = "Intializing...";
                    ErrorMsgCustomLogin.Foreground = Brushes.White;
                    ErrorMsgCustomLogin.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                    LoginScreenGrid.Background = Brushes.Black;
                    // The launch image is read from Images under the application base directory,
                    // in a folder named by the Ixbetor resource.
                    PubLogo.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "/Images/" + WinOfflineReader.Properties.Resources.Ixbetor + "/IxbetorLaunch.png", UriKind.RelativeOrAbsolute));
                    PubLogo.Margin = new System.Windows.Thickness(0, 0, 0, 0);


                    CustomLoginMsg.Visibility = Visibility.Collapsed;
                    Nouncepanel.Visibility = Visibility.Collapsed;
                    ButtonStack.Visibility = Visibility.Collapsed;
                    Userpanel.Visibility = Visibility.Collapsed;
                    Passwordpanel.Visibility = Visibility.Collapsed;
                    PasswordLabelpanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Without a token, the form gets the branded panel, border, box and button
                    // styles, and the alternative label panels are shown instead of the standard
                    // labels.
                    CustomLoginMsg.Visibility = Visibility.Collapsed;
                    LoginCancel.Visibility = Visibility.Collapsed;
                    Usernamelabel.Visibility = Visibility.Collapsed;
                    PasswordLabel.Visibility = Visibility.Collapsed;
                    Nouncepanel.Visibility = Visibility.Collapsed;
                    ButtonStack.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    ButtonStack.Margin = new System.Windows.Thickness(20, 10, 20, 0);
                    UsernameLabelpanel.Visibility = Visibility.Visible;
                    PasswordLabelpanel.Visibility = Visibility.Visible;
                    ScholarUsernamelabel.Visibility = Visibility.Visible;
                    ScholarPasswordLabel.Visibility = Visibility.Visible;

                    Passwordpanel.Style = Resource["IxbetorPanel"] as Style;
                    Userpanel.Style = Resource["IxbetorPanel"] as Style;
                    txtborder.Style = Resource["IxbetorBorder"] as Style;
                    UserNameTxt.Style = Resource["IxbetorTextBox"] as Style;
                    Passwordborder.Style = Resource["IxbetorBorder"] as Style;
                    PasswordTxt.Style = Resource["IxbetorPasswordBox"] as Style;
                    LoginSignIn.Content = WinOfflineReader.Properties.Resources.LOGIN_Caps;
                    LoginSignIn.Style = Resource["IxbetorLoginButton"] as Style;
                    NounceLabelpanel.Visibility = Visibility.Collapsed;
                    ScholarOrlable.Visibility = Visibility.Hidden;
                }
                if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Lexis_Reader)
                {
                    // Set as a local value after the style, so this red overrides the
                    // IxbetorLoginButton background.
                    LoginSignIn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c20e12"));
                }
                

            }
            else
            {
                // Other brandings limit the logo to 260 by 100 device-independent units. The
                // branch above sets no such limit.
                PubLogo.MaxHeight = 100;
                PubLogo.MaxWidth = 260;
            }

            // These two brandings replace the custom message text and the button style. This block
            // runs after the ones above, so its style wins.
            if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.CYLATIX_Reader || Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.TALVOVEX_ValviRen)
            {
                CustomLoginMsg.Text = WinOfflineReader.Properties.Resources.CYLATIX_login_message;
                LoginSignIn.Style = Resource["CYLATIXCustomLoginButton"] as Style;
            }
            // BRIVILIO restyles LoginSignIn, but BRIVILIO_Loginscreen then collapses it, so the
            // sign-in button the user sees is EU_Login.
            if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.BRIVILIO)
            {
                System.Console.WriteLine("AHA EU Login Screen Intialization.");
                LoginSignIn.Content = WinOfflineReader.Properties.Resources.LOGIN_Caps;
                LoginSignIn.Style = Resource["IxbetorLoginButton"] as Style;
                BRIVILIO_Loginscreen();
            }
        }

        /// <summary>
        /// Replaces the control's Resources with BSGetBooksStyle.xaml. An empty, null or "no_value"
        /// logo URL becomes the bundled placeholder path. For the ApplicationName.IPCReader
        /// branding only, the logo is then loaded into cimg.
        /// </summary>
        private void loadStyle()
        {
            ResourceDictionary Resource = new ResourceDictionary();
            Resource.Source = new Uri(Model.Instance.AssemblyName + ";component/Style/BSGetBooksStyle.xaml", UriKind.RelativeOrAbsolute);
            this.Resources = Resource;

            if ((imgLogoUrl == "") || (imgLogoUrl == null) || imgLogoUrl == "no_value")
            {
                imgLogoUrl = AppDomain.CurrentDomain.BaseDirectory + "/Images/noCoverImage.jpg";
            }

            // Any failure while building the image, such as a relative path that new Uri cannot
            // parse as absolute, is caught and ignored, and cimg keeps its previous source.
            try
            {
                if (Model.Instance.publisher_branding == ApplicationName.IPCReader.Value)
                    cimg.ImageSource = new BitmapImage(new Uri(imgLogoUrl));
            }
            catch (Exception)
            {
            }
        }

        public void updateData()
        {

        }

        /// <summary>
        /// Picks one of four paths, in this order. With Scholar set and either field filled, the
        /// button name chooses standard sign-in, BRIVILIO sign-in or cancel. With Scholar set, both
        /// fields empty and text in ScholarToken, a token login runs if the network is available.
        /// With Scholar set and everything empty, a username error is shown. Without Scholar, the
        /// button name decides as in the first path. Typed credentials therefore take priority over
        /// a token.
        /// </summary>
        public void Btn_Click(object sender, RoutedEventArgs e)
        {

            string tagvalue = "";
            // A pending token key is moved into ScholarToken and cleared, so it is used only once.
            // tagvalue stays empty, so no switch case matches and only the token branch below can
            // act. UserControl_Loaded calls in with the control itself as sender.
            if (!string.IsNullOrEmpty(Model.Instance.LoginTokenKey))
            {
                ScholarToken.Text = Model.Instance.LoginTokenKey;
                // This log path is built from the user's documents folder, not from
                // Model.Instance.LogFile, which is used elsewhere.
                File.AppendAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My WinOffline Books\\iofflineLog.txt", new string[] { "Landing Button Click" });
                Model.Instance.LoginTokenKey = "";
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    progressRing.IsActive = true;
                }));

            }
            else
            {
                // Name of the clicked button, matched below against LoginSignIn, EU_Login and
                // LoginCancel.
                tagvalue = (sender as Button).Name;
            }
            System.Console.WriteLine("Login....");
            System.Console.WriteLine(tagvalue);
            // The checks compare against the empty string, so a field holding only spaces counts
            // as filled here and also passes signIn's checks.
            if (Model.Instance.Scholar == true && (UserNameTxt.Text != "" || PasswordTxt.Password != ""))
            {
                switch (tagvalue)
                {
                    case "LoginSignIn":
                        if (!LoginClicked)
                        {
                            Username = UserNameTxt.Text;
                            Password = PasswordTxt.Password;
                            signIn();
                        }
                        break;
                    case "EU_Login":
                        if (!LoginClicked)
                        {
                            Username = Username_Txt.Text;
                            Password = Password_Txt.Password;
                            // Only the BRIVILIO fields set Model.Instance.Login before signing in.
                            // The standard fields never set it.
                            Model.Instance.Login = true;
                            signIn();
                        }
                        break;
                    // Cancel clears the busy flag and reports Cancel only when a listener is
                    // attached. With no listener, clicking does nothing.
                    case "LoginCancel":
                        if (LoginScreenCloseEvent != null)
                        {
                            LoginClicked = false;
                            LoginScreenCloseEvent.Invoke("Cancel");
                        }

                        break;
                }

            }
            else if (Model.Instance.Scholar == true && ScholarToken.Text != "")
            {
                // Without connectivity, the message is shown in red, no command is created and
                // LoginClicked is left as it was.
                if (RESTService.Instance.IsInternetAvailable(""))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        progressRing.IsActive = true;
                    }));
                    // The token command is executed on the calling thread here, unlike signIn,
                    // which queues its command on the thread pool. Its results go to the TLC
                    // handlers.
                    TokenLoginCommand tokenlogin = new TokenLoginCommand();
                    tokenlogin.noncekey = ScholarToken.Text.ToString();
                    tokenlogin.CompleteEvent += TLC_CompleteEvent;
                    tokenlogin.ErrorEvent += TLC_ErrorEvent;
                    tokenlogin.execute();
                }
                else
                {
                    ErrorMsg.Visibility = Visibility.Visible;
                    ErrorMsg.Text = WinOfflineReader.Properties.Resources.Please_Check_InternetConnection;
                    ErrorMsg.Foreground = new SolidColorBrush(Colors.Red);
                }
            }
            else if (Model.Instance.Scholar == true && ScholarToken.Text == "" && UserNameTxt.Text == "" && PasswordTxt.Password == "")
            {
                // Only ErrorMsgCustomLogin gets the message on this path, whatever the value of
                // customLogin.
                ErrorMsgCustomLogin.Text = WinOfflineReader.Properties.Resources.User_Name_cannot_be_empty;
                LoginClicked = false;
                UserNameTxt.Focus();
            }
            else
            {
                // Non-Scholar path. It mirrors the Scholar dispatch above case for case.
                switch (tagvalue)
                {
                    case "LoginSignIn":
                        if (!LoginClicked)
                        {
                            Username = UserNameTxt.Text;
                            Password = PasswordTxt.Password;
                            signIn();
                        }
                        break;
                    case "EU_Login":
                        if (!LoginClicked)
                        {
                            Username = Username_Txt.Text;
                            Password = Password_Txt.Password;
                            Model.Instance.Login = true;
                            signIn();
                        }
                        break;
                    case "LoginCancel":
                        if (LoginScreenCloseEvent != null)
                        {
                            LoginClicked = false;
                            LoginScreenCloseEvent.Invoke("Cancel");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the saved Username, then Password, shows one error at a time and moves focus to
        /// the matching box. When both are present, it marks the panel busy and starts
        /// LogInActionCommand on a thread pool thread. Results arrive through login_CompleteEvent,
        /// login_ErrorEvent and login_UpdateLoginMessage.
        /// </summary>
        public void signIn()
        {
            if (Username == "")
            {
                // BRIVILIO shows its inline EU_ error fields instead of ErrorMsg, and it does so
                // whether or not customLogin is set.
                if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.BRIVILIO)
                {
                    if (!Model.Instance.customLogin)
                    {
                        EU_UsernameError.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        EU_UsernameError.Visibility = Visibility.Visible;
                    }
                    LoginClicked = false;
                    Username_Txt.Focus();

                }
                else
                {

                    if (!Model.Instance.customLogin)
                        ErrorMsg.Text = WinOfflineReader.Properties.Resources.User_Name_cannot_be_empty;
                    else
                        ErrorMsgCustomLogin.Text = WinOfflineReader.Properties.Resources.User_Name_cannot_be_empty;

                    LoginClicked = false;
                    UserNameTxt.Focus();


                }
            }
            else if (Password == "")
            {
                // Hides any username error left from an earlier attempt before showing the
                // password error.
                if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.BRIVILIO)
                {
                    EU_UsernameError.Visibility = Visibility.Hidden;
                    if (!Model.Instance.customLogin)
                    {
                        EU_PasswordError.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        EU_PasswordError.Visibility = Visibility.Visible;
                    }
                    LoginClicked = false;
                    Password_Txt.Focus();

                }
                else
                {
                    if (!Model.Instance.customLogin)
                        ErrorMsg.Text = WinOfflineReader.Properties.Resources.Password_cannot_be_empty;
                    else
                        ErrorMsgCustomLogin.Text = WinOfflineReader.Properties.Resources.Password_cannot_be_empty;

                    LoginClicked = false;
                    PasswordTxt.Focus();
                }
            }
            else
            {
                // Set before the command starts, so repeat clicks during the request are ignored
                // until an error handler or the completion handler clears it.
                LoginClicked = true;
                // Shows the busy state: the ring turns on, the sign-in button is disabled, and a
                // blue "Authenticating..." line appears in the message element that customLogin
                // selects. UpdateLayout forces a layout pass at once.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    progressRing.IsActive = true;
                    LoginSignIn.IsEnabled = false;
                    if (!Model.Instance.customLogin)
                    {
                        ErrorMsg.Visibility = Visibility.Visible;
                        ErrorMsg.Text = WinOfflineReader.Properties.Resources.Authenticating + "...";
                        ErrorMsg.Foreground = new SolidColorBrush(Colors.Blue);
                    }
                    else
                    {
                        ErrorMsgCustomLogin.Visibility = Visibility.Visible;
                        ErrorMsgCustomLogin.Text = WinOfflineReader.Properties.Resources.Authenticating + "...";
                        ErrorMsgCustomLogin.Foreground = new SolidColorBrush(Colors.Blue);                        
                    }
                    this.UpdateLayout();
                }));

                // accountId is passed as both site_id and publisherID, and the account type is
                // always NORMAL.
                LogInActionCommand login = new LogInActionCommand();
                login.username = this.Username;
                login.password = this.Password;
                login.siteUrl = portalURL;
                login.site_id = accountId;
                login.publisherID = accountId;
                login.siteLogoUrl = imgLogoUrl;
                login.userType = AccountType.NORMAL.Value;
                login.publisherName = accountName;
                login.CompleteEvent += new AbstractCommand.Complete(login_CompleteEvent);
                login.ErrorEvent += new AbstractCommand.Error(login_ErrorEvent);
                login.UpdateLoginMessage += login_UpdateLoginMessage;
                // execute runs off the UI thread, which is why the completion and error handlers
                // go back through the dispatcher before touching controls.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    login.execute();
                });
            }
        }

        /// <summary>
        /// Shows progress text from the command in ErrorMsgCustomLogin whatever the value of
        /// customLogin, and writes it to the console.
        /// </summary>
        private void login_UpdateLoginMessage(string val)
        {
            ErrorMsgCustomLogin.Text = val.ToString();
            System.Console.WriteLine(val.ToString());
        }

        /// <summary>
        /// Starts a login for a user who signed in through another service. It first writes the
        /// user id and name to the model log. The password is empty, and the two-argument execute
        /// overload receives the id and name. Unlike signIn, it does not set LoginClicked, start
        /// the ring or subscribe to UpdateLoginMessage, but it uses the same completion and error
        /// handlers.
        /// </summary>
        public void SocialLogin(string userId, string userName)
        {
            File.AppendAllLines(Model.Instance.LogFile, new[] { "\n SocialLogin :: USERID ::" + userId + " \n USER NAME::" + userName });
            LogInActionCommand login = new LogInActionCommand();
            login.username = userName;
            login.password = "";
            login.siteUrl = portalURL;
            login.site_id = accountId;
            login.publisherID = accountId;
            login.siteLogoUrl = imgLogoUrl;
            login.userType = AccountType.NORMAL.Value;
            login.publisherName = accountName;
            login.CompleteEvent += new AbstractCommand.Complete(login_CompleteEvent);
            login.ErrorEvent += new AbstractCommand.Error(login_ErrorEvent);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                login.execute(userId, userName);
            });
        }

        private delegate void EmptyDelegate();

        /// <summary>
        /// Invokes an empty delegate at Background priority on the current thread's dispatcher. The
        /// call returns only after queued work of higher priority, such as rendering and input, has
        /// been processed.
        /// </summary>
        public static void DoEvents()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, (EmptyDelegate)delegate { });
        }

        /// <summary>
        /// Resets the busy state on any failure so the user can retry. BRIVILIO hides
        /// ErrorMsgCustomLogin and shows the message under the password field instead.
        /// </summary>
        private void login_ErrorEvent(string msg)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {

                // customLogin chooses the message element, the same one in which signIn showed the
                // Authenticating text.
                if (!Model.Instance.customLogin)
                {

                    ErrorMsg.Foreground = new SolidColorBrush(Colors.Red);
                    ErrorMsg.Text = msg;
                }
                else
                {
                    ErrorMsgCustomLogin.Foreground = new SolidColorBrush(Colors.Red);

                    if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.BRIVILIO)
                    {
                        System.Console.WriteLine(":: Password Error Setup  For AHA EU  ::");

                        ErrorMsgCustomLogin.Visibility = Visibility.Collapsed;
                        EU_PasswordError.Visibility = Visibility.Visible;
                        EU_PasswordError.Foreground = Brushes.Red;

                        EU_PasswordError.Text = msg;


                    }
                    else
                    {

                        ErrorMsgCustomLogin.Text = msg;
                    }
                }
                LoginClicked = false;
                progressRing.IsActive = false;
                LoginSignIn.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Runs its body on the UI thread. It first reports Success to the host, then refreshes the
        /// shelves. For brandings other than ApplicationName.IPCReader, it selects the first shelf
        /// and redraws the books using Model.Instance.BookView. Otherwise it calls
        /// PublishershelfSelection for each AccountsNor index whose site_id text equals accountId.
        /// It does not read sender or e.
        /// </summary>
        private void login_CompleteEvent(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (LoginScreenCloseEvent != null)
                {
                    LoginClicked = false;
                    progressRing.IsActive = false;
                    LoginScreenCloseEvent.Invoke("Success");

                }
                if (Model.Instance.publisher_branding != ApplicationName.IPCReader.Value)
                {
                    ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                    BSShelvesBookPanelView.Instance.BooksViews(Model.Instance.BookView);
                    // After a social login, if the main window's overlay text is in mainGrid and
                    // visible, it is cleared and collapsed, that window's ring is stopped and the
                    // window is enabled again.
                    if (Model.Instance.socialLogin)
                    {
                        if (((Offline)System.Windows.Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)System.Windows.Application.Current.MainWindow).txtBlk) && ((Offline)System.Windows.Application.Current.MainWindow).txtBlk.Visibility == Visibility.Visible)
                        {
                            ((Offline)System.Windows.Application.Current.MainWindow).progressRing.IsActive = false;
                            ((Offline)System.Windows.Application.Current.MainWindow).IsEnabled = true;
                            ((Offline)System.Windows.Application.Current.MainWindow).txtBlk.Text = "";
                            ((Offline)System.Windows.Application.Current.MainWindow).txtBlk.Visibility = Visibility.Collapsed;
                            ((Offline)System.Windows.Application.Current.MainWindow).UpdateLayout();
                        }
                    }
                }
                else
                {

                    // Example: with accountId "12" and accounts whose site_id values are 7 and 12,
                    // only index 1 is passed to PublishershelfSelection. The loop does not stop at
                    // the first match.
                    for (int i = 0; i < BookShelfViewModel.Instance.AccountsNor.Count; i++)
                    {
                        if (BookShelfViewModel.Instance.AccountsNor[i].site_id.ToString() == accountId)
                            ShelvesView.Instance.PublishershelfSelection(i);
                    }
                }
            }));

        }

        /// <summary>
        /// Return raises a Click on LoginSignIn, so it goes through Btn_Click with tagvalue
        /// "LoginSignIn" and reads the text boxes there.
        /// </summary>
        private void signIn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (!LoginClicked)
                        LoginSignIn.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }));
            }
        }

        /// <summary>
        /// Return in the username box signs in straight from the boxes when a password has been
        /// typed and no request is out. It skips Btn_Click and its Scholar checks.
        /// </summary>
        private void UserNameTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (PasswordTxt.Password != "")
                    if (!LoginClicked)
                    {
                        Username = UserNameTxt.Text;
                        Password = PasswordTxt.Password;
                        signIn();
                    }
                    else
                        PasswordTxt.Focus();
            }
        }

        /// <summary>
        /// For the Valmera branding, the custom message is made visible, overriding the
        /// constructor's choice. A token key still pending at load is then passed to Btn_Click
        /// through the dispatcher at Loaded priority, with the control itself as sender.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Model.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Valmera)
            {
                CustomLoginMsg.Visibility = Visibility.Visible;
            }
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (!string.IsNullOrEmpty(Model.Instance.LoginTokenKey))
                {
                    Btn_Click(this, null);
                }
            }));
        }

        /// <summary>
        /// Leaves the reset confirmation and rebuilds the BRIVILIO login view, returning EU_MSG to
        /// the margin used there.
        /// </summary>
        private void EU_BackToLogin_Click(object sender, RoutedEventArgs e)
        {
            EU_BackToLogin.Visibility = Visibility.Collapsed;
            EU_MSG2.Visibility = Visibility.Collapsed;
            EU_MSG.Margin = new Thickness(80, 30, 0, 0);

            BRIVILIO_Loginscreen();
        }

        /// <summary>
        /// Swaps the standard username and password boxes for the BRIVILIO set. From here on input
        /// comes from Username_Txt and Password_Txt through EU_Login.
        /// </summary>
        private void BRIVILIO_Loginscreen()
        {
            EU_PasswordError.Visibility = Visibility.Hidden;
            EU_UsernameError.Visibility = Visibility.Hidden;
            BRIVILIO_Panel.Visibility = Visibility.Visible;
            EU_UsernameError.Visibility = Visibility.Hidden;
            EU_PasswordError.Visibility = Visibility.Hidden;
            EU_Login.Visibility = Visibility.Visible;
            PubLogo.Visibility = Visibility.Visible;
            CustomLoginMsg.Text = "";
            Usernamelabel.Visibility = Visibility.Collapsed;
            txtborder.Visibility = Visibility.Collapsed;
            UserNameTxt.Visibility = Visibility.Collapsed;
            PubLogo.MaxWidth = 250;
            PubLogo.Margin = new System.Windows.Thickness(0, 10, 0, 25);
            EU_MSG.Visibility = Visibility.Visible;
            PasswordLabel.Visibility = Visibility.Collapsed;
            Passwordborder.Visibility = Visibility.Collapsed;
            PasswordTxt.Visibility = Visibility.Collapsed;
            LoginSignIn.Visibility = Visibility.Collapsed;
            LoginCancel.Visibility = Visibility.Collapsed;
            EU_Required.Visibility = Visibility.Visible;
            EU_Username.Visibility = Visibility.Visible;
            Username_Txt.Visibility = Visibility.Visible;
            EU_Password.Visibility = Visibility.Visible;
            Password_Txt.Visibility = Visibility.Visible;
            EU_ForgetPassword.Visibility = Visibility.Visible;
            LoginSignIn.Background = Brushes.Red;

            // BaseLogo shows Model.Instance.pub_Logo in addition to PubLogo. The Uri constructor
            // throws if that value is null.
            BaseLogo.Source = new BitmapImage(new Uri(Model.Instance.pub_Logo, UriKind.RelativeOrAbsolute));
            BaseLogo.Visibility = Visibility.Visible;


        }

        /// <summary>
        /// Turns the BRIVILIO panel into the reset form, reusing Username_Txt as the e-mail field.
        /// Both boxes are cleared so no typed password remains.
        /// </summary>
        private void EU_ForgetPassword_Click(object sender, RoutedEventArgs e)
        {
            EU_MSG.Visibility = Visibility.Collapsed;
            EU_Password.Visibility = Visibility.Collapsed;
            Password_Txt.Visibility = Visibility.Collapsed;
            EU_ForgetPassword.Visibility = Visibility.Collapsed;
            LoginSignIn.Visibility = Visibility.Collapsed;
            EU_Username.Visibility = Visibility.Collapsed;
            BaseLogo.Visibility = Visibility.Collapsed;
            EU_Required.Visibility = Visibility.Collapsed;
            EU_Login.Visibility = Visibility.Collapsed;
            EU_UsernameError.Visibility = Visibility.Hidden;
            EU_PasswordError.Visibility = Visibility.Collapsed;
            PubLogo.Visibility = Visibility.Collapsed;
            EU_EmailId.Visibility = Visibility.Collapsed;

            Username_Txt.Text = "";
            Password_Txt.Password = "";

            Username_Txt.Visibility = Visibility.Visible;
            EU_EmailId_Forgetpassword.Visibility = Visibility.Visible;
            EU_Cancel.Visibility = Visibility.Visible;
            EU_ResetPassword.Visibility = Visibility.Visible;
            EU_Required1.Visibility = Visibility.Visible;
            EU_MSG1.Visibility = Visibility.Visible;
            EU_MSG2.Visibility = Visibility.Visible;
            // These margins position the required note and the message for the reset layout.
            // EU_Cancel_Click and EU_BackToLogin_Click bring back the login view.
            EU_Required1.Margin = new Thickness(150, 50, 0, 0);
            EU_MSG1.Margin = new Thickness(75, 50, 0, 0);

        }

        /// <summary>
        /// Requires a non-empty e-mail address in Username_Txt. The URL is pub_SiteCustomURL with a
        /// relative API path appended directly, so the base must end with a slash. resultHandler is
        /// subscribed before each request and removes itself when the reply arrives, so each click
        /// adds one subscription that lasts for one reply.
        /// </summary>
        private void EU_ResetPassword_Click(object sender, RoutedEventArgs e)
        {
            if (Username_Txt.Text == "")
            {
                EU_UsernameError.Text = WinOfflineReader.Properties.Resources.Email_Required;
                EU_UsernameError.Visibility = Visibility.Visible;
            }
            else
            {
                string post_url = Model.Instance.pub_SiteCustomURL + "api/v1/user/offlineforgetpassword";
                // A one-element value array, matched with the parameter names from APIsConstants.
                string[] paraVal = { Username_Txt.Text.ToString() };
                RESTService.Instance.ResetPasswordCompletedEvent_BRIVILIO += new RESTService.BRIVILIO_ResetPasswordCompletedEvent(resultHandler);
                RESTService.Instance.Resetpassword(post_url, APIsConstants.APIsResetpasswordParaNameBRIVILIO, paraVal);




            }
        }

        /// <summary>
        /// Handles the reset reply. The status must equal "Success" exactly for the mail-sent
        /// confirmation and the back button to appear. Any other status puts the server's Message
        /// under the e-mail box, and a null response is only written to the console.
        /// </summary>
        public void resultHandler(ResetpasswordResponse_BRIVILIO response)
        {
            // Removing a newly created delegate works because delegates with the same target and
            // method compare as equal.
            RESTService.Instance.ResetPasswordCompletedEvent_BRIVILIO -= new RESTService.BRIVILIO_ResetPasswordCompletedEvent(resultHandler);

            // The reply arrives on a network thread; the form is changed on the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
            if (response != null)
            {
                if (response.Status == "Success")
                {
                    EU_Cancel.Visibility = Visibility.Collapsed;
                    Username_Txt.Visibility = Visibility.Collapsed;
                    EU_Required1.Visibility = Visibility.Collapsed;
                    EU_EmailId.Visibility = Visibility.Collapsed;
                    EU_EmailId_Forgetpassword.Visibility = Visibility.Collapsed;
                    EU_ResetPassword.Visibility = Visibility.Collapsed;
                    EU_BackToLogin.Visibility = Visibility.Visible;
                    Username_Txt.Text = "";

                    EU_MSG2.Text = WinOfflineReader.Properties.Resources.Mail_Sent;
                    EU_MSG1.Text = WinOfflineReader.Properties.Resources.Forgot_Password_Confirmation;
                    EU_MSG1.Width = 400;
                    System.Console.WriteLine("Mail Sent Successfully for Reset Password." + response.Message.ToString());
                }


                else
                {

                    EU_UsernameError.Text = response.Message.ToString();
                    EU_UsernameError.Visibility = Visibility.Visible;
                }



            }
            else
            {
                System.Console.WriteLine("Error Message Of forget password.");

            }
            }));
        }

        /// <summary>
        /// Returns from the reset form to the BRIVILIO login view and clears the e-mail text. Both
        /// inline errors are hidden, not collapsed, so their space is kept.
        /// </summary>
        private void EU_Cancel_Click(object sender, RoutedEventArgs e)
        {
            PubLogo.Visibility = Visibility.Visible;
            EU_MSG.Visibility = Visibility.Visible;
            EU_Required.Visibility = Visibility.Visible;
            EU_Username.Visibility = Visibility.Visible;
            EU_UsernameError.Visibility = Visibility.Hidden;
            EU_Password.Visibility = Visibility.Visible;
            EU_PasswordError.Visibility = Visibility.Hidden;
            Username_Txt.Visibility = Visibility.Visible;
            Username_Txt.Text = "";
            EU_MSG.Visibility = Visibility.Visible;

            Password_Txt.Visibility = Visibility.Visible;
            EU_ForgetPassword.Visibility = Visibility.Visible;

            BaseLogo.Visibility = Visibility.Visible;
            EU_Login.Visibility = Visibility.Visible;
            EU_EmailId_Forgetpassword.Visibility = Visibility.Collapsed;
            EU_MSG1.Visibility = Visibility.Collapsed;
            EU_MSG2.Visibility = Visibility.Collapsed;
            EU_ResetPassword.Visibility = Visibility.Collapsed;
            EU_Required1.Visibility = Visibility.Collapsed;
            EU_Cancel.Visibility = Visibility.Collapsed;
            EU_EmailId.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Starts a token login straight from ScholarToken on the calling thread. It skips the
        /// connectivity check and the busy ring that Btn_Click uses.
        /// </summary>
        private void ScholarTokenSignIn_Click(object sender, RoutedEventArgs e)
        {
            TokenLoginCommand tokenlogin = new TokenLoginCommand();
            tokenlogin.noncekey = ScholarToken.Text.ToString();
            tokenlogin.CompleteEvent += TLC_CompleteEvent;
            tokenlogin.ErrorEvent += TLC_ErrorEvent;
            tokenlogin.execute();
        }

        /// <summary>
        /// Same recovery as login_ErrorEvent for token login, without the BRIVILIO special case.
        /// </summary>
        private void TLC_ErrorEvent(string msg)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {

                if (!Model.Instance.customLogin)
                {

                    ErrorMsg.Foreground = new SolidColorBrush(Colors.Red);
                    ErrorMsg.Text = msg;
                }
                else
                {
                    ErrorMsgCustomLogin.Foreground = new SolidColorBrush(Colors.Red);
                    ErrorMsgCustomLogin.Text = msg;
                }
                LoginClicked = false;
                progressRing.IsActive = false;
                LoginSignIn.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Token login success goes through the same handler as password login. That handler does
        /// not read the null arguments.
        /// </summary>
        private void TLC_CompleteEvent(object sender, EventArgs e)
        {
            login_CompleteEvent(null, null);
        }

        /// <summary>
        /// Stops the progress ring. It touches a control, so it must run on the UI thread.
        /// </summary>
        private void updatett()
        {
            progressRing.IsActive = false;
        }
    }
}

/*
 * Holds the reader's shared runtime state in one lazily created OfflineModel, seeded from a table
 * of publisher settings. A static Hashtable is filled once by getPublisherValues, using a
 * publisher name fixed in the HT initializer. Each time an instance is constructed, its field
 * initializers copy branding, addresses, feature flags, keys and the Kinesis region out of that
 * table. The remaining fields are mutable session, paging, search, ePub and window state that
 * other code reads and writes directly through Instance. BookshelfSortQuery turns a shelf sort
 * label into an SQL ordering fragment, and bookHeader is the only property here that raises
 * PropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Enum;
using WinOfflineReader.Epub;
using WinOfflineReader.View;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Globalization;
using System.Threading;
using System.Configuration;
using Amazon;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Model
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that bindings can observe bookHeader. Every other
    /// member is a plain public field or an accessor pair with no notification, so bound views do
    /// not hear about changes to them unless something else refreshes the binding.
    /// </summary>
    public class OfflineModel : INotifyPropertyChanged
    {
        #region [ Defining Properties ]
        
        public string Current_Video_damsId = "";

        /// <summary>
        /// Created together with the model, and shared by every caller that reads the field. Once
        /// Cancel has been called, a CancellationTokenSource stays cancelled, so its token cannot
        /// govern a later download until this field is replaced with a new source.
        /// </summary>
        public CancellationTokenSource tokenSourceForBookDownLoad = new CancellationTokenSource();
       

        /// <summary>
        /// Like every HT read below, this runs in the instance constructor after the static HT
        /// table is complete. If a key is absent, the Hashtable indexer returns null and ToString
        /// throws NullReferenceException, which aborts construction of the model.
        /// </summary>
        public string publisher_branding = HT["publisher_branding"].ToString();
        /// <summary>
        /// Read from the table key "SiteCode". The field name differs from the key, so search for
        /// the key string when tracing where the value is set.
        /// </summary>
        public string publisherSiteCode = HT["SiteCode"].ToString();
        public BSBookListItemView curr_itemList;
        /// <summary>
        /// Convert.ToBoolean(object) returns false for null, so a missing flag does not throw. The
        /// selected TALVOVEXAspenLaw case adds no customLogin key, so customLogin starts out false
        /// for it.
        /// </summary>
        public bool customLogin = Convert.ToBoolean(HT["customLogin"]);
        public bool downloadButtonsClicked;
        /// <summary>
        /// Uses the same null-tolerant conversion as customLogin. The table stores a boxed bool,
        /// and Convert.ToBoolean(object) unboxes it, returning false when the key is absent.
        /// </summary>
        public bool videoShelfVisibility = Convert.ToBoolean(HT["videoShelfVisibility"]);
        /// <summary>
        /// Converted like videoShelfVisibility. Only the value stored by the case that ran at type
        /// initialization is ever seen here.
        /// </summary>
        public bool socialLogin = Convert.ToBoolean(HT["socialLogin"]);
        public int curlistIndex;
        /// <summary>
        /// Declared as long, not int, and starts at 1 rather than 0.
        /// </summary>
        public long pagenumber = 1;
        public string ChapterName = "";
        public string SessionId = "";
        /// <summary>
        /// Takes the Properties.Resources string looked up inside getPublisherValues. It therefore
        /// reflects the resource culture in effect when that case line ran, not any culture set
        /// later.
        /// </summary>
        public string pub_Name = HT["pub_Name"].ToString();
        public string pub_SiteId = HT["pub_SiteId"].ToString();
        /// <summary>
        /// In every case the stored site address ends with a slash.
        /// </summary>
        public string pub_SiteURL = HT["pub_SiteURL"].ToString();
        public string pub_UpdateURL = HT["pub_UpdateURL"].ToString();
        /// <summary>
        /// Some cases store an empty string here rather than an address, so code using this field
        /// has to allow for a blank value.
        /// </summary>
        public string pub_SiteCustomURL = HT["pub_SiteCustomURL"].ToString();
        /// <summary>
        /// Built by joining AppDomain.CurrentDomain.BaseDirectory with a relative path, so the
        /// result is a file-system location that depends on where the app runs from.
        /// </summary>
        public string pub_LogoURL = HT["pub_LogoURL"].ToString();
        public string pub_Logo = HT["pub_Logo"].ToString();
        public string pub_Icon = HT["pub_Icon"].ToString();
        public string ipc_Icon = HT["ipc_Icon"].ToString();
        public string pub_Login_Image = HT["pub_Login_Image"].ToString();
        /// <summary>
        /// Unlike the pack URIs, this is a file-system path under the executing assembly's folder.
        /// The icon must exist on disk at that location for the path to resolve.
        /// </summary>
        public string openWithIcon = HT["openWithIcon"].ToString();
        /// <summary>
        /// Read from the key "LoginURL" and the next field from "LogoutURL". The field names differ
        /// from the keys, and several cases store empty strings for both.
        /// </summary>
        public string socialLoginURL = HT["LoginURL"].ToString();
        public string socialLogOutURL = HT["LogoutURL"].ToString();
        /// <summary>
        /// An empty string in most cases. Where a case reads it from app settings, a missing
        /// setting leaves null in the table, and the ToString call here then throws.
        /// </summary>
        public string KinesisStreamName = HT["KinesisStreamName"].ToString();
        public bool listItemClicked = false;
        /// <summary>
        /// Backing value for sortKey. The default "Most Read" is one of the labels that
        /// BookshelfSortQuery recognizes, so the initial shelf order sorts by read count and then
        /// by newest download.
        /// </summary>
        private string _sortKey = "Most Read";
        public int defaultColorCode = 4;
        public string curVidID;
        public bool BookViewIconClicked = false;
        public bool searchCleared = false;
        public bool pdfBacktoshelfClicked = false;
        public bool backtoshelfClicked = false;
        public bool sliderNavigation = false;
        /// <summary>
        /// Starts as an empty list owned by the model. All code that uses Instance shares this one
        /// list, so entries added anywhere are visible everywhere.
        /// </summary>
        public List<int> History = new List<int>();
        /// <summary>
        /// Starts empty and, like History, is shared through the singleton.
        /// </summary>
        public List<HistoryModel> epubHistory = new List<HistoryModel>();
       
        /// <summary>
        /// The key is "accessKeyId" with a lower-case first letter. Hashtable string keys compare
        /// case-sensitively, so "AccessKeyId" would miss and the ToString call would throw.
        /// </summary>
        public string AccessKeyId = HT["accessKeyId"].ToString();
        /// <summary>
        /// Read from "InsightSecretKey". Most cases store an empty string here.
        /// </summary>
        public String InsightSecretKey = HT["InsightSecretKey"].ToString();
        
        /// <summary>
        /// A case with no insight stream stores "" here, which gives null, as an absent key does.
        /// The key is spelled "KinesisRegionEngPoint" and has to match that spelling where it is
        /// added.
        /// </summary>
        public RegionEndpoint KinesisRegionEndPoint = HT["KinesisRegionEngPoint"] as RegionEndpoint;
        /// <summary>
        /// The table holds a boxed bool. ToString turns it into "True" or "False", and
        /// Convert.ToBoolean(string) parses that text back without regard to letter case: a stored
        /// false gives "False" and then false. Unlike customLogin, a missing key throws here,
        /// because ToString is called on null.
        /// </summary>
        public bool Scholar = Convert.ToBoolean(HT["Scholar"].ToString());
        /// <summary>
        /// A string copied as stored. No case converts it to a number.
        /// </summary>
        public string TenantId = HT["TenantId"].ToString();
        /// <summary>
        /// Starts empty on each new instance. Nothing in this class fills it or RefreshToken, so
        /// another part of the app must set both.
        /// </summary>
        public string Token = "";
        public string RefreshToken = "";
        public string SecretKey = HT["SecretKey"].ToString();
        /// <summary>
        /// Read from "ZipKey". The next field reads from the upper-case key "ZIPIV", and both
        /// spellings must match their Add calls exactly.
        /// </summary>
        public string ZipKey = HT["ZipKey"].ToString();
        public string ZipIv = HT["ZIPIV"].ToString();
        public string BookView;
        public string currentPage;
        public string currentSearch;
        /// <summary>
        /// Defaults to 0, alongside a currentSearch that starts as null.
        /// </summary>
        public int currentSearchIndex;
        public string ContextMenuEvent;
        public int gotoPage;
        public int gotoChapter;
        public int ContextMenuPageNo;
        public int curEPubChapter;
        public int EPubPageOffset;
        public int EPubPageWidth;
        public int EPubPageScrollWidth;
        public double startOffset;
        public double endOffset;
        public string SearchContent;
        /// <summary>
        /// Starts from the default brightness constant. The separate brightnesslevel field below
        /// starts at 0.0 until something assigns it.
        /// </summary>
        public double Epubbrightnesslevel = BrightnessLevel.DefaultBrigthtness.Value;
        public double brightnesslevel;
        /// <summary>
        /// Initialized from ePubFont.DefaultBrigthtness.Value, a member of the ePubFont type used
        /// as it stands.
        /// </summary>
        public string ePubfont = ePubFont.DefaultBrigthtness.Value;
        public bool Elibrary = false;
        public string currentSiteID;
        public string currentUserID;
        public string currentInstitutionId;
        public string currentCategory;
        public int currentShelfID;
        public int currentShelfIndex;
        private string _ShelvesEvent;
        /// <summary>
        /// Visibility is a WPF enum whose zero value is Visible. This field and relevencyVisibilty
        /// therefore start as Visible until assigned.
        /// </summary>
        public Visibility chapterVisibilty;
        public Visibility relevencyVisibilty;
        public bool privacyEnabled = false;
        public bool categorizedSearch = false;
        public string PDFViewType;
        public string pdfSelectedText;
        public bool BSCategory = false;
        public bool colorTheme = false;
        public string videoBookTitle;
        public bool isSliderLoded = false;
        public bool databaseLock = false;
        public bool syncClicked = false;
        public bool vdpCancelAllClicked = false;
        public bool isPopIn = false;
        /// <summary>
        /// Starts empty and is shared through the singleton.
        /// </summary>
        public List<string> EpubContents = new List<string>();
        public string LogFile = "";
        public string ParameterFile = "";
        /// <summary>
        /// The window left, top, width and height fields all start at 0.0. A caller restoring
        /// window placement from them gets a zero-sized window at the origin unless they were
        /// filled first.
        /// </summary>
        public double windowLeft;
        public double windowTop;
        public double windowWidth;
        public double windowHeight;
        /// <summary>
        /// A SocialLogin object is constructed whenever an OfflineModel is constructed. Creating
        /// the singleton therefore also runs that type's constructor, on whichever thread first
        /// reads Instance.
        /// </summary>
        public SocialLogin SociallogWin = new SocialLogin();
        /// <summary>
        /// This flag and the four that follow start enabled. Nothing in this class turns them off.
        /// </summary>
        public bool bookmarkFeautureEnabled = true;
        public bool highlightFeautureEnabled = true;
        public bool noteFeautureEnabled = true;
        public bool copyFeautureEnabled = true;
        public bool printFeautureEnabled = true;
        /// <summary>
        /// Both counters are long and start at 0.
        /// </summary>
        public long copyTextLength = 0;
        public long copyLimit = 0;
        public bool TOCClick = false;
        public string APIsCommonValues = "";
        /// <summary>
        /// 36 lower-case English function words, none repeated. Entries are stored in lower case
        /// only.
        /// </summary>
        public string[] stopWords = { "a", "an", "and", "are", "as", "at", "be", "but", "by", "for", "if", "in", "into", "is", "it", "no", "not", "of", "on", "or", "such", "that", "the", "their", "then", "there", "these", "they", "this", "to", "was", "will", "with", "were", "has", "have" };
        /// <summary>
        /// Nested struct used only as a holder for constants, referenced as
        /// OfflineModel.Epubcolors.Red and so on. Const values are copied into the code that uses
        /// them when that code is compiled, so changing one here needs callers in other assemblies
        /// to be rebuilt.
        /// </summary>
        public struct Epubcolors
        {
            /// <summary>
            /// Five of these constants are #rrggbb hex strings. Underline is a style word and
            /// NoColor holds no colour code, so not every entry can be parsed as a colour.
            /// </summary>
            public const string Red = "#ff0000";
            public const string Green = "#91ec88";
            public const string Blue = "#78b4f3";
            public const string Violet = "#dfbdf9";
            public const string Yellow = "#ffff55";
            /// <summary>
            /// Stored alongside the colours but names a text decoration rather than a colour.
            /// </summary>
            public const string Underline = "underline";
            public const string NoColor = "";
        }
        /// <summary>
        /// Starts empty and is shared through the singleton.
        /// </summary>
        public List<int> epubPageList = new List<int>();
        public bool epubSwipeMode = false;
        public double scrollPosition = 0;
        /// <summary>
        /// Starts in the Normal mode value. Narrow is the starting margin in the next setting.
        /// </summary>
        public string ePubMode = ePubModes.Normal.Value;

        public int epubMargin = ePubMargin.Narrow.Value;
        public string ePubMarginMode;
        /// <summary>
        /// Holds a WPF TreeViewItem, which is a DependencyObject tied to the thread that created
        /// it. Reading its properties from another thread throws InvalidOperationException.
        /// </summary>
        public TreeViewItem currentTocItem;
        private string _bookHeader = "";
        public NavPoint enhancedTocItem;
        public object dataValueObj;
        public Bookmark SelectedEpubBookmark;
        public bool isAppAssociated = false;
        /// <summary>
        /// Matches Epubcolors.Yellow only when compared ignoring case, because this value uses
        /// upper-case hex digits and the constant uses lower case.
        /// </summary>
        public string epubhilightColor = "#FFFF55";
        public int ePubZoomIndex = 0;
        public bool isfullScreen = false;
        public bool lastServerTime = false;
        public long clockRecentTime;
        public string language = "";
        public string country = "";
        public string countryCode = "";
        public long LastSyncTime;
        public string osVersion = "";
        public string systemOs = "";
        public string SystemManufacturer = "";
        public string LoginTokenKey;
        public string AssemblyName = "";
        public string ApplicationFolder = "";
        /// <summary>
        /// This counter and the shelf paging fields that follow start at 0, and are updated by code
        /// outside this class.
        /// </summary>
        public int BooksCount = 0;
        public int booksFrom = 0;
        public int booksTo = 0;
        public int bookshelfCurrentpageNum = 0;
        public int totalshelfPage = 0;
        /// <summary>
        /// Starts true on each new instance.
        /// </summary>
        public bool Login = true;
        /// <summary>
        /// Holds the single instance handed out by Instance. It stays null until the first
        /// successful read of Instance.
        /// </summary>
        private static OfflineModel _instance = null;
        /// <summary>
        /// Static field initializers run in textual order before the type is first used, so the
        /// table is built once, before any instance exists. The publisher is fixed by the string
        /// passed here. If getPublisherValues throws, for example because of a duplicate Add, the
        /// type initializer fails, and every later use of OfflineModel throws
        /// TypeInitializationException.
        /// </summary>
        private static Hashtable HT = getPublisherValues("TALVOVEXAspenLaw");
        #endregion [ Defining Properties ]

        /// <summary>
        /// Lazily creates the model on the first read and returns that same object on every later
        /// read. If the constructor throws, _instance stays null and the next read tries again.
        /// </summary>
        public static OfflineModel Instance
        {
            get
            {
                // The null check is the only guard. Creation and storage are two separate steps,
                // with no lock around them.
                if (_instance == null)
                {
                    _instance = new OfflineModel();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Accepts any string, including null, and raises no change notification. An unrecognized
        /// label or null still works with BookshelfSortQuery, which falls back to ordering by
        /// title.
        /// </summary>
        public string sortKey
        { 
            get {
                return _sortKey;
            }
            set {
                _sortKey = value;
            }
        } 
        /// <summary>
        /// The only property in this class that notifies listeners. The value is stored first and
        /// then PropertyChanged is raised with the name "bookHeader".
        /// </summary>
        public string bookHeader
        { 
            get {
                return _bookHeader;
            }
            set 
            {
                _bookHeader = value;
                // Raised after the assignment, so handlers that read bookHeader see the new text.
                // It fires even when the new value equals the old one.
                NotifyPropertyChanged("bookHeader");
            }
        } 
        /// <summary>
        /// A plain wrapper around _ShelvesEvent, with no notification. It starts as null.
        /// </summary>
        public string ShelvesEvent
        {
            get
            {
                return _ShelvesEvent;
            }
            set
            {
                _ShelvesEvent = value;
            }
        }

        /// <summary>
        /// Maps a shelf sort label to an SQL ordering fragment that names the table aliases b and
        /// sub, so the fragment only fits a query that defines those aliases. Example: "Title
        /// (Z-A)" gives " b.title desc", and "Expiry Date" gives "sub.subscription_end_date".
        /// </summary>
        public string BookshelfSortQuery(string type)
        {
            string query;
            // C# string switches match exactly and case-sensitively. A null type matches no case,
            // so it reaches default, as "title (a-z)" would.
            switch (type)
            {
                case "Title (A-Z)":
                    query = " b.title";
                    break;
                case "Title (Z-A)":
                    query = " b.title desc";
                    break;
                case "Time of Download":
                    // Orders by most recent download first, because of DESC.
                    query = " sub.download_date DESC";
                    break;
                case "Most Read":
                    // Primary key is read count, highest first. Books with equal counts are then
                    // ordered by newest download.
                    query = " sub.read_count DESC ,sub.download_date DESC ";
                    break;
                case "Last Read":
                    // Most recently read first, with ties broken by newest download. This fragment
                    // and the ones that follow have no leading space, unlike the first four.
                    query = "sub.lastread_date DESC, sub.download_date DESC";
                    break;
                case "Expiry Date":
                    // No direction is given, so SQL's default ascending order applies and the
                    // earliest subscription end date comes first.
                    query = "sub.subscription_end_date";
                    break;
                case "Book Format":
                    // Ascending by the format column, grouping books of the same format together.
                    query = "sub.fileformat";
                    break;
                default:
                    // Same ordering as "Title (A-Z)": ascending by title, but without the leading
                    // space.
                    query = "b.title";
                    break;
            }
            return query;
        }

        #region [ Publisher Configuration ]
        /// <summary>
        /// Builds the per-publisher table that the OfflineModel field initializers read. Each case
        /// may add a key only once, because Hashtable.Add throws ArgumentException on a duplicate.
        /// Every key that is read with ToString or the RegionEndpoint cast must be present in the
        /// case that runs. Values are boxed: booleans for the three flags and Scholar, a
        /// RegionEndpoint for the Kinesis region, strings elsewhere. Cases also write global state
        /// directly: Constants.version in every case, the resource culture in ELSBRlive, and the
        /// entitlement and device API paths in zalleNor. Calling this again with another name
        /// therefore changes those values for the whole app, even if the returned table is ignored.
        /// </summary>
        public static Hashtable getPublisherValues(string value)
        {

            // A new table is built on each call, so callers never share or mutate one another's
            // table. Global side effects in the cases still apply, though.
            Hashtable appConfiguration = new Hashtable();
            // String switch matching is exact and case-sensitive: "BRIVILIO" and "BRIVILIOLive" are
            // separate cases, and a name that differs only in letter case goes to default.
            switch (value)
            {
                // Turns all three login and video flags off. It leaves the site code, custom login
                // address, login and logout addresses, stream name and insight keys empty. Its
                // entries match the default case except for Scholar, which is false here.
                case "IPC":
                    appConfiguration.Add("customLogin", false);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.IPC_Reader);
                    appConfiguration.Add("pub_SiteId", "200");
                    appConfiguration.Add("pub_SiteURL", @"http://ebooks.portal-one.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://offline-updates.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/logourl.png");
                    appConfiguration.Add("pub_Logo", "pack://application:,,,/Images/ipc_logo.png");
                    appConfiguration.Add("pub_Icon", "pack://application:,,,/Icon/IPC_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/IPC_icon.ico");
                    appConfiguration.Add("pub_Login_Image", "pack://application:,,,/Images/login-logo-IPC.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\Icon\IPC_icon.ico");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.IPCReader.Value);
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version= "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Turns on custom login, the video shelf and social login. It also fills a site
                // code and login, logout and custom-login addresses.
                case "AHAlive":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", true);
                    appConfiguration.Add("socialLogin", true);
                    appConfiguration.Add("pub_Name", Properties.Resources.AHA);
                    appConfiguration.Add("pub_SiteId", "200");
                    appConfiguration.Add("pub_SiteURL", @"https://ebooks.portal-one.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://ebooks.portal-one.example/updates/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.AHA + "/aha-ipad-logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/aha_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/AHA_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/AHA_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/login-logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.AHA + "\\AHA_icon.ico");
                    appConfiguration.Add("SiteCode", "ahainst");
                    appConfiguration.Add("pub_SiteCustomURL", "https://ebooks.portal-one.example/custom/applogin/login");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("LoginURL", "https://ebooks.portal-one.example/custom/saml/samllogin");
                    appConfiguration.Add("LogoutURL", "https://ebooks.portal-one.example/custom/saml/samllogout");
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Mirrors the case above with different addresses. Its region entry is an empty
                // string, so the as-cast leaves KinesisRegionEndPoint null.
                case "AHAstaging":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", true);
                    appConfiguration.Add("socialLogin", true);
                    appConfiguration.Add("pub_Name", Properties.Resources.AHA);
                    appConfiguration.Add("pub_SiteId", "200");
                    appConfiguration.Add("pub_SiteURL", @"https://redesign.portal-one.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://qa-beta.example/updates/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.AHA + "/aha-ipad-logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/aha_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/AHA_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/AHA_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.AHA + "/login-logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.AHA + "\\AHA_icon.ico");
                    appConfiguration.Add("SiteCode", "ahainst");
                    appConfiguration.Add("pub_SiteCustomURL", "https://redesign.portal-one.example/custom/applogin/login");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("LoginURL", "https://redesign.portal-one.example/custom/saml/samllogin");
                    appConfiguration.Add("LogoutURL", "https://redesign.portal-one.example/custom/saml/samllogout");
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Turns all three flags off. It points the logo, icon and login image at the
                // folder named by Properties.Resources.FADAVIS, not by FA_Briverel.
                case "FABriverel":
                    appConfiguration.Add("customLogin", false);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.FA_Briverel);
                    appConfiguration.Add("pub_SiteId", "344");
                    appConfiguration.Add("pub_SiteURL", @"http://staging.portal-two.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://qa-beta.example/updates/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.FADAVIS + "/FADAVIS_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.FADAVIS + "/FA_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.FADAVIS + "/FADAVIS_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.FADAVIS + "/FADAVIS_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.FADAVIS + "/FA_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.FADAVIS + "\\FADAVIS_icon.ico");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Enables custom login only. Its images come from the folder named by
                // Properties.Resources.WA.
                case "ValmeRa":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Valmera);
                    appConfiguration.Add("pub_SiteId", "210");
                    appConfiguration.Add("pub_SiteURL", @"https://portal-three.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://offline-updates.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.WA + "/WA_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WC_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WA_icon.ico"); ;
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WA_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WC_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.WA + "\\WA_icon.ico");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "https://portal-three.example/custom/Applogin/wslogin");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    // Sets the global version to "8.0" rather than the "7.4.7" used by most cases.
                    Constants.version = "8.0";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Adds no customLogin key, so customLogin reads as false. Social login is on.
                case "ELSBRstaging":
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", true);
                    appConfiguration.Add("pub_Name", Properties.Resources.CYLATIX_Reader);
                    appConfiguration.Add("pub_SiteId", "401");
                    appConfiguration.Add("pub_SiteURL", @"http://staging.portal-four.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://offline-updates.example/elsbrazilreader/windows/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.evolution + "/cylatix_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "cylatix_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "/cylatix_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "/cylatix_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.evolution + "\\cylatix_icon.ico");
                    appConfiguration.Add("SiteCode", "evolution-staging");
                    appConfiguration.Add("pub_SiteCustomURL", @"http://www.portal-four.example/webcall/login");
                    appConfiguration.Add("LoginURL", @"http://staging.portal-four.example/applogin");
                    appConfiguration.Add("LogoutURL", @"http://staging.portal-four.example/home/logout");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Like the staging case above, it adds no customLogin key, so customLogin reads as
                // false. It sets a live site identifier and a USEast1 region.
                case "ELSBRlive":
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", true);
                    // Properties.Resources is looked up here, before the culture change further
                    // down in this case. pub_Name therefore comes from the culture in effect at
                    // this point.
                    appConfiguration.Add("pub_Name", Properties.Resources.CYLATIX_Reader);
                    appConfiguration.Add("pub_SiteId", "700");
                    appConfiguration.Add("pub_SiteURL", @"https://www.portal-four.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://offline-updates.example/elsbrazilreader/windows/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.evolution + "/cylatix_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "/cylatix_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "/cylatix_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.evolution + "/cylatix_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.evolution + "\\favicon_cylatix.ico");
                    appConfiguration.Add("SiteCode", "evolution");
                    appConfiguration.Add("pub_SiteCustomURL", @"http://www.portal-four.example/webcall/login");
                    appConfiguration.Add("LoginURL", @"https://www.portal-four.example/applogin");
                    appConfiguration.Add("LogoutURL", @"https://www.portal-four.example/home/logout");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    // Sets the culture used by later Properties.Resources lookups for the whole
                    // app to Brazilian Portuguese. Resource strings fetched after this line, in
                    // this case and elsewhere, use that culture where a translation exists.
                    Properties.Resources.Culture = new CultureInfo("pt-BR");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Enables custom login only. Its open-with icon comes from the shared Images\Icon
                // folder, not from a publisher folder.
                case "BRAVOVEX":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Bravovex);
                    appConfiguration.Add("pub_SiteId", "949");
                    appConfiguration.Add("pub_SiteURL", @"https://portal-five.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://portal-five.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Bravovex + "/bravovex_app_logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.Bravovex + "/bravovex_login_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Bravovex + "/favicon_bravovex.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/favicon_bravovex.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.Bravovex + "/bravovex_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\Icon\favicon_bravovex.ico");
                    appConfiguration.Add("SiteCode", "bravovex");
                    appConfiguration.Add("pub_SiteCustomURL", @"https://portal-five.example/webcall/login");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Adds no customLogin key, so customLogin reads as false. This case also
                // configures other singletons, before it adds its stream and key entries.
                case "zalleNor":
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.zalleNor_Reader);
                    appConfiguration.Add("pub_SiteId", "700");
                    appConfiguration.Add("pub_SiteURL", @"https://es.portal-six.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://offline-updates.example/elsbrazilreader/windows/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.zalleNor + "/zalleNor_icon.ico.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.zalleNor + "/zalleNor_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.zalleNor + "/zalleNor_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/zalleNor_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.zalleNor + "/zalleNor_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.zalleNor + "\\zalleNor_icon.ico");
                    appConfiguration.Add("SiteCode", "zallenor");
                    appConfiguration.Add("pub_SiteCustomURL", @"http://www.portal-four.example/webcall/login");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    // Reading EntitlementModel.Instance and UUIDModel.Instance here constructs
                    // those models, if needed, during OfflineModel's static initialization. Their
                    // API paths and portal endpoint are overwritten for the whole app.
                    EntitlementModel.Instance.entitleApiPath = "api/2.0/entitlement/";
                    UUIDModel.Instance.apiPath = "api/2.0/device/";
                    EntitlementModel.Instance.portalEndPoint = "https://portal-six.example/";
                    // ConfigurationManager.AppSettings returns null for a missing key. Hashtable
                    // accepts the null, and the KinesisStreamName field initializer then throws
                    // when it calls ToString.
                    appConfiguration.Add("KinesisStreamName", ConfigurationManager.AppSettings["KinesisStreamName-live"]);
                    Constants.version = "7.4.8.4";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    // The only case with Scholar false that supplies insight access key values.
                    // Its region entry is an empty string, so KinesisRegionEndPoint is null for
                    // it.
                    appConfiguration.Add("accessKeyId", "<AWS_ACCESS_KEY_ID>");
                    appConfiguration.Add("InsightSecretKey", "<AWS_SECRET_ACCESS_KEY>");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Enables custom login only. Every image entry, including the icons, points to the
                // same Logo.png except the login image.
                case "BRIVILIO":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.BRIVILIO);
                    appConfiguration.Add("pub_SiteId", "210");
                    appConfiguration.Add("pub_SiteURL", @"https://eu.portal-one.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://offline-updates.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/EULogin_Logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.BRIVILIO + "\\Logo.png");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "https://qa-learning.portal-seven.example/");
                    appConfiguration.Add("LoginURL", "https://qa-learning.portal-seven.example/api/v1/user/offlinelogin");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7.0";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Differs from the case above in turning the video shelf on, using live addresses,
                // and setting version "7.4.8".
                case "BRIVILIOLive":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", true);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.BRIVILIO);
                    appConfiguration.Add("pub_SiteId", "210");
                    appConfiguration.Add("pub_SiteURL", @"https://ebooks.portal-seven.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://offline-updates.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/Logo.png");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.BRIVILIO + "/EULogin_Logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.BRIVILIO + "\\Logo.png");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "https://learning.portal-seven.example/");
                    appConfiguration.Add("LoginURL", "https://learning.portal-seven.example/api/v1/user/offlinelogin");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.8";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // One of the cases that set Scholar true and a non-empty TenantId. It reuses the
                // image folder named by Properties.Resources.WA.
                case "ScholarIxbetorBeta":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Ixbetor);
                    appConfiguration.Add("pub_SiteId", "949");
                    appConfiguration.Add("pub_SiteURL", @"https://apibeta.platform.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://portal-five.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.WA + "/WA_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WC_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WA_icon.ico"); ;
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WA_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.WA + "/WC_login_logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.WA + "\\WA_icon.ico");
                    appConfiguration.Add("SiteCode", "Ixbetor");
                    appConfiguration.Add("pub_SiteCustomURL", "https://apibeta.platform.example/account/v1/login?userData=true");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "2.0";
                    appConfiguration.Add("Scholar", true);
                    appConfiguration.Add("TenantId", "87");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", "");
                    break;
                // Scholar case whose site identifier and TenantId hold the same string. It reads
                // its stream name from the app setting "KinesisStreamName-Schdev", which must
                // exist for construction to succeed.
                case "ScholarWileydev":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Ixbetor_eBooks);
                    appConfiguration.Add("pub_SiteId", "181141");
                    appConfiguration.Add("pub_SiteURL", @"https://apidev.platform.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://platform.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Ixbetor + "/icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/Logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/icon.ico"); ;
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/Login_Logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.Ixbetor + "\\icon.ico");
                    appConfiguration.Add("SiteCode", "Ixbetor");
                    appConfiguration.Add("pub_SiteCustomURL", "https://apidev.platform.example/account/v1/login?userData=true");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    // A missing app setting stores null here, and the KinesisStreamName field
                    // initializer then throws on ToString.
                    appConfiguration.Add("KinesisStreamName", ConfigurationManager.AppSettings["KinesisStreamName-Schdev"]);
                    Constants.version = "2.0";
                    appConfiguration.Add("Scholar", true);
                    appConfiguration.Add("TenantId", "181141");
                    appConfiguration.Add("SecretKey", "<SECRET_KEY_DEV>");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY_DEV>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV_DEV>");
                    appConfiguration.Add("accessKeyId", "<AWS_ACCESS_KEY_ID_DEV>");
                    appConfiguration.Add("InsightSecretKey", "<AWS_SECRET_ACCESS_KEY_DEV>");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Scholar case whose site identifier and TenantId are both "15". Its stream name
                // comes from the app setting "KinesisStreamName-Schlive".
                case "ScholarIxbetorLive":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Ixbetor_eBooks);
                    appConfiguration.Add("pub_SiteId", "15");
                    appConfiguration.Add("pub_SiteURL", @"https://api-apsouth.platform.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://platform.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Ixbetor + "/icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/Logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/icon.ico"); ;
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.Ixbetor + "/Login_Logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.Ixbetor + "\\icon.ico");
                    appConfiguration.Add("SiteCode", "Ixbetor");
                    appConfiguration.Add("pub_SiteCustomURL", "https://api-apsouth.platform.example/account/v1/login?userData=true");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", ConfigurationManager.AppSettings["KinesisStreamName-Schlive"]);
                    Constants.version = "2.0";
                    appConfiguration.Add("Scholar", true);
                    appConfiguration.Add("TenantId", "15");
                    appConfiguration.Add("SecretKey", "<SECRET_KEY_LIVE>");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY_LIVE>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV_LIVE>");
                    appConfiguration.Add("accessKeyId", "<AWS_ACCESS_KEY_ID_LIVE>");
                    appConfiguration.Add("InsightSecretKey", "<AWS_SECRET_ACCESS_KEY_LIVE>");
                    // The only case that selects the APSouth1 region. The others store USEast1, an
                    // empty string, or no entry at all.
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.APSouth1);
                    break;
                // This is the case that the HT initializer selects. Its entries are the values
                // every OfflineModel instance starts with: social login on, the video shelf off,
                // Scholar false, no stream name and the USEast1 region.
                case "TALVOVEXAspenLaw":
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", true);
                    appConfiguration.Add("pub_Name", Properties.Resources.TALVOVEX_AspenLaw);
                    appConfiguration.Add("pub_SiteId", "267");
                    appConfiguration.Add("pub_SiteURL", @"https://portal-eight.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://platform.example/ipcreader/update.xml");
                    // The logo, icons and login image in this case use the literal folder name
                    // "TALVOVEXAspenLaw".
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/TALVOVEXAspenLaw/talvovex_icon.ico");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/TALVOVEXAspenLaw/talvovex_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/TALVOVEXAspenLaw/talvovex_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/TALVOVEXAspenLaw/talvovex_logo.png");
                    // Builds the folder from the resource string
                    // Properties.Resources.TALVOVEX_AspenLaw rather than the literal folder name
                    // used above. The file is found only if that resource text names an existing
                    // folder.
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\" + Properties.Resources.TALVOVEX_AspenLaw + "\\talvovex_logo.png");
                    appConfiguration.Add("SiteCode", "cch-us");
                    appConfiguration.Add("pub_SiteCustomURL", @"https://portal-eight.example/webcall/login");
                    appConfiguration.Add("LoginURL", @"https://portal-eight.example/applogin");
                    appConfiguration.Add("LogoutURL", @"https://portal-eight.example/home/logout");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Enables custom login only. Its site identifier is a nine-digit string, and its
                // open-with icon comes from the shared Images\Icon folder.
                case "TelbenoNexis":
                    appConfiguration.Add("customLogin", true);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.Telbeno_Reader);
                    appConfiguration.Add("pub_SiteId",  "100500171");
                    appConfiguration.Add("pub_SiteURL", @"https://portal-nine.example/");
                    appConfiguration.Add("pub_UpdateURL", @"https://portal-nine.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/" + Properties.Resources.Telbeno + @"/Telbeno_Logo.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/" + Properties.Resources.Telbeno + @"/PubLogo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/" + Properties.Resources.Telbeno + "/TelbenoIcon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/TelbenoIcon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/" + Properties.Resources.Telbeno + @"/Login_Logo.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\Icon\TelbenoIcon.ico");
                    appConfiguration.Add("SiteCode", "lnhkg");
                    appConfiguration.Add("pub_SiteCustomURL", @"https://portal-nine.example/webcall/login");
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.PublisherReader.Value);
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", false);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    appConfiguration.Add("KinesisRegionEngPoint", RegionEndpoint.USEast1);
                    break;
                // Used for any name not matched above. It matches the case with the same images
                // but sets Scholar true. It also adds no KinesisRegionEngPoint key, so the indexer
                // returns null and KinesisRegionEndPoint is null.
                default:
                    appConfiguration.Add("customLogin", false);
                    appConfiguration.Add("videoShelfVisibility", false);
                    appConfiguration.Add("socialLogin", false);
                    appConfiguration.Add("pub_Name", Properties.Resources.IPC_Reader);
                    appConfiguration.Add("pub_SiteId", "200");
                    appConfiguration.Add("pub_SiteURL", @"http://ebooks.portal-one.example/");
                    appConfiguration.Add("pub_UpdateURL", @"http://offline-updates.example/ipcreader/update.xml");
                    appConfiguration.Add("pub_LogoURL", AppDomain.CurrentDomain.BaseDirectory + @"/Images/logourl.png");
                    appConfiguration.Add("pub_Logo", @"pack://application:,,,/Images/ipc_logo.png");
                    appConfiguration.Add("pub_Icon", @"pack://application:,,,/Images/Icon/IPC_icon.ico");
                    appConfiguration.Add("ipc_Icon", @"pack://application:,,,/Images/Icon/IPC_icon.ico");
                    appConfiguration.Add("pub_Login_Image", @"pack://application:,,,/Images/login-logo-IPC.png");
                    appConfiguration.Add("openWithIcon", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Images\Icon\IPC_icon.ico");
                    appConfiguration.Add("SiteCode", "");
                    appConfiguration.Add("pub_SiteCustomURL", "");
                    appConfiguration.Add("publisher_branding", ApplicationName.IPCReader.Value);
                    appConfiguration.Add("LoginURL", "");
                    appConfiguration.Add("LogoutURL", "");
                    appConfiguration.Add("KinesisStreamName", "");
                    Constants.version = "7.4.7";
                    appConfiguration.Add("Scholar", true);
                    appConfiguration.Add("TenantId", "");
                    appConfiguration.Add("SecretKey", "");
                    appConfiguration.Add("ZipKey", "<ZIP_KEY>");
                    appConfiguration.Add("ZIPIV", "<ZIP_IV>");
                    appConfiguration.Add("accessKeyId", "");
                    appConfiguration.Add("InsightSecretKey", "");
                    break;
            }
            // The caller owns the returned table. The static HT field keeps the one built at type
            // initialization and never reassigns it.
            return appConfiguration;
        }
        #endregion [ Publisher Configuration ]
        #region [ Notify Property Changed ]
        /// <summary>
        /// Raised only by NotifyPropertyChanged, and only from the bookHeader setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Sends this model as the sender, with the given property name, to every current
        /// subscriber.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            // With no subscribers the event field is null, and the method does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion [ Notify Property Changed ]
    }
}

/*
 * Holds the relative endpoint paths and the parameter-name lists for login, logout, account info,
 * bookshelf, book download, annotation sync, site configuration, entitlement and password
 * requests. All members are const strings or static readonly string arrays, so nothing here needs
 * an instance. A static readonly array cannot be replaced, but any caller can still overwrite its
 * elements, and that change is seen everywhere the array is used.
 */
using System.Configuration;

public class APIsConstants
{
    //Constants Key word
    public const string APIsKeyword = "<api-keyword>";
    public const string APIsWebcall = "webcall/";

    /// <summary>
    /// Six names that every request shares. The endpoint-specific lists below never repeat them.
    /// </summary>
    public static readonly string[] APIsCommonParaName = { "deviceName", "deviceOS", "deviceOSName", "deviceModel", "applicationVersion", "buildVersion" };

    //Login API
    public const string APIsLoginURL = "login";
    /// <summary>
    /// The last two names carry the credentials. The logout list below keeps the first four names
    /// and has uid in place of uname and pass.
    /// </summary>
    public static readonly string[] APIsLoginParaName = { "local", "deviceId", "appVer", "version", "uname", "pass" };

    //Custom URL
    public const string APIs_WA_CustomLoginURL = "/custom/Applogin/wslogin";
    public const string APIs_WA_CustomBookShelf = "/custom/Applogin/wsbookshelf";

    //Logout API
    public const string APIsLogoutURL = "deregisterdevice";
    public static readonly string[] APIsLogoutParaName = { "local", "deviceId", "appVer", "version", "uid" };

    //User Info
    public const string APIsUserInfoURL = "getuseraccountinfo";
    public static readonly string[] APIsUserInfoParaNames = { "uid", "deviceId", "local", "appVer" };

    //Sync Bookshelf
    public const string APIsBookShelf = "mybookshelf";
    public static readonly string[] APIsSyncBookShelfParaName = { "uid", "deviceId", "local", "appVer", "lastUpdated" };

    //Download Book
    public const string APIsDownloadBookURL = "bookdownloadurl";
    public static readonly string[] APIsDownloadBookParaName = { "bid", "uid", "appVer", "local", "deviceId", "version" };

    //Print
    public static readonly string[] APIsPrintParaName = { "userId", "bookId" };

    //Sync Offline Bookmark
    public static readonly string[] APIsPDFSyncParaName = { "deviceId", "local", "appVer", "IPCAccountId", "devId", "uid", "lastsynctime" };
    /// <summary>
    /// The bookmark and highlight lists have the same nine names apart from their payload field.
    /// The note list has only six names and leaves out appVer, local and version.
    /// </summary>
    public static readonly string[] APIsPDFofflineBookmarkSyncParameters = { "deviceId", "uid", "bookmarks", "appVer", "IPCAccountId", "devId", "lastsynctime", "local", "version" };
    public static readonly string[] APIsPDFofflinenoteSyncParameters = { "deviceId", "uid", "IPCAccountId", "devId", "lastsynctime", "notes" };
    public static readonly string[] APIsPDFofflineHighlightSyncParameters = { "deviceId", "uid", "highlights", "appVer", "IPCAccountId", "devId", "lastsynctime", "local", "version" };

    /// <summary>
    /// Each online/offline pair differs only in its prefix, so choosing between the two paths is a
    /// choice of mode.
    /// </summary>
    public const string APIsOnlineBookmarkSync = "synconlineuserbookmarks";
    public const string APIsOfflineBookmarkSync = "syncofflineuserbookmarks";
    public const string APIsOnlineNoteSync = "synconlineusernotes";
    public const string APIsOfflineNoteSync = "syncofflineusernotes";
    public const string APIsOnlineHighlightSync = "synconlineuserhighlights";
    public const string APIsOfflineHighlightSync = "syncofflineuserhighlights";



    /// <summary>
    /// Unlike the older names above, these paths carry a versioned api/v2.0 prefix and no leading
    /// slash.
    /// </summary>
    public const string APIsOnlineEpubBookmarkSync = "api/v2.0/epub/syncOnlineBookmarks";
    public const string APIsOfflineEpubBookmarkSync = "api/v2.0/epub/syncOfflineBookmarks";
    /// <summary>
    /// Both note constants point at highlight paths, and the matching parameter list at the next
    /// line but one ends in highlights.
    /// </summary>
    public const string APIsOnlineEpubNoteSync = "api/v2.0/epub/syncOnlineHighlights";
    public const string APIsOfflineEpubNoteSync = "api/v2.0/epub/syncOfflineHighlights";
    public static readonly string[] APIsEpubofflineBookmarkSyncParameters = { "IPCAccountId", "devId", "deviceId", "lastsynctime", "userId", "bookmarks" };
    public static readonly string[] APIsEpubofflineNoteSyncParameters = { "IPCAccountId", "devId", "deviceId", "lastsynctime", "userId", "highlights" };
    /// <summary>
    /// Contains both userId and uid. It spells lastSyncTime with capitals, unlike the lowercase
    /// lastsynctime in the other sync lists.
    /// </summary>
    public static readonly string[] APIsEPUBSyncParaName = { "apiKey", "deviceId", "userId", "appVer", "IPCAccountId", "devId","local", "lastSyncTime", "version", "uid" };

    //Site Configuration
    public const string APIsOfflineSiteConfiguration = "api/v2.0/epub/getOfflineConfiguration";
    public static readonly string[] APIsSiteConfigParaName = { "request", "userId" };

    //Shareddrive

    public static readonly string[] APIsSyncInstBookShelfParaName = { "uid", "deviceId", "local", "appVer", "lastUpdated", "userType" };

    //Pre-Entitlement
    public static readonly string[] APIsPreEntitlementParaName = { "userDetails", "apiKey", "deviceId", "appVer", "local", "version" };
    public static readonly string[] APIsPreEntitlementUserDetailsParaName = { "bookId", "siteCode", "institutionId", "userId", "bookFormat", "coverartURL" };

    //Username Decryption
    public const string APIsUsernameEncrytedData = "/api/2.0/entitlement/entitlementencryption";
    public static readonly string[] APIsUsernameDecryption = { "encryptedData" };

    //Forget password
    public const string APIsForgetpasswordpath = "api/v1/user/offlineforgetpassword";
    public static readonly string[] APIsLoginParaNameBRIVILIO = { "username", "password" };
    public static readonly string[] APIsResetpasswordParaNameBRIVILIO = { "email" };

    /// <summary>
    /// The same three names as APIsTokenParaName in APIsConstantsScholar.
    /// </summary>
    public static readonly string[] APIsLoginParaNameScholar = { "username", "password", "tenantId" };

	public APIsConstants()
	{
	}
}

/*
 * Keeps relative paths and query fragments for catalog, account and reader endpoints. Two methods
 * build paged highlight and bookmark query strings, and two convert between UTF-8 text and Base64.
 * Some paths are split into two constants so that a page number or product id can be placed
 * between the parts.
 */
using System;
using System.Data;
using System.Text;

public class APIsConstantsScholar
{
    //Constants Key word
    public const string APIs_Scholar_BookShelf = "/catalog/v1/advancedSearch?page-number=";
    /// <summary>
    /// Follows a page number. For example, APIs_Scholar_BookShelf + 2 + this gives
    /// "...page-number=2&amp;page-size=100&amp;q=...", which sorts by createdTime ascending.
    /// </summary>
    public const string APIs_Scholar_BookShelf_p2 = "&page-size=100&q=(isSubscribed==true or isUserLibrary==true)&(isActive==true)&entireCatalog=true&order-by=createdTime,asc";

    public const string APIs_Scholar_Bookdownload_part1 = "/catalog/v1/products/";
    /// <summary>
    /// A product id goes between part1 and this part.
    /// </summary>
    public const string APIs_Scholar_Bookdownload_part2 = "/subscriptionContentUrl?type=offline";
    public const string APIs_Scholar_Token = "/account/v1/token";
    public const string APIs_Scholar_GetLaunch_Token = "/account/v1/launchToken/";
    public const string APIs_Scholar_RefreashToken = "/account/v1/tokenRefresh?userData=false";
    public static readonly string[] APIsTokenParaName = { "username", "password","tenantId" };
    public static readonly string[] APIsRefreshTokenParaName = { "expiredToken", "refreshToken" };
    public const string APIs_Scholar_RemovedBook = "/catalog/v1/subscriptions:removed";
    public const string APIs_Scholar_AddedBook = "/catalog/v1/subscriptions:added";
    public const string APIs_Scholar_GetInstitutionData = "/account/v1/institutions/";
    public const string APIs_Scholar_GetDataInstParam = "?settingsData=true&contactData=true&userData=true";

    /// <summary>
    /// The page size is fixed at 500, and userId is concatenated without encoding. For userId "u1"
    /// and page 3, the result is
    /// "reader/v1/highlights?page-number=3&amp;page-size=500&amp;userId=u1".
    /// </summary>
    public string GetHighlightsBaseURL(string userId, int pageNumber)
    {
        return "reader/v1/highlights?page-number=" + pageNumber + "&page-size=500&userId=" + userId;
    }
    public string BookmarkFetchBaseURL(string uid, int pageNumber)
    {
        return "reader/v1/bookmarks?page-number=" + pageNumber + "&page-size=500&userId=" + uid;

    }
    /// <summary>
    /// The bytes are decoded as UTF-8. Null input throws ArgumentNullException, and
    /// input that isn't valid Base64 throws FormatException.
    /// </summary>
    public string Base64ToUtf8(string data)
    {
        byte[] encodedDataAsBytes = System.Convert.FromBase64String(data);

        System.Text.Encoding target = System.Text.Encoding.UTF8;
        return target.GetString(encodedDataAsBytes);

    }
    /// <summary>
    /// The inverse of Base64ToUtf8: "hi" becomes "aGk=", and Base64ToUtf8 turns that back into
    /// "hi". Null input throws ArgumentNullException from GetBytes.
    /// </summary>
    public string Utf8ToBase64(string decodedData)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(decodedData);
        return System.Convert.ToBase64String(bytes);
    }
    // Custom settings
    public const string TenantIdKey = "tenantId";
    public const string TokenHeaderKey = "X-Jwt-Token";
    /// <summary>
    /// The same path as in GetHighlightsBaseURL, without the query string. PostBookmarkApi likewise
    /// matches BookmarkFetchBaseURL.
    /// </summary>
    public const string PostAnnotationData = "reader/v1/highlights";
    public const string PostBookmarkApi = "reader/v1/bookmarks";

    public APIsConstantsScholar()
    {
    }
}

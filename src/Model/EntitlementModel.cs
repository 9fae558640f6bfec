/*
 * Keeps one shared, process-wide record of an entitlement request and its result. It holds the
 * book being opened, the user, site and institution, service paths, subscription dates, and the
 * print and copy permissions. Every field is public and mutable, so the last code to write a value
 * decides what others read, and the class itself never resets anything between books.
 */
using System.Web;
using WinOfflineReader.Properties;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace WinOfflineReader.Model
{
    public class EntitlementModel
    {

        private static EntitlementModel _instance = null;
        /// <summary>
        /// Created on the first read and returned unchanged on every later read, so all callers
        /// share one instance.
        /// </summary>
        public static EntitlementModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EntitlementModel();
                }
                return _instance;
            }
        }
        public string preEntitleXML = "";
        public string preEntitlePath = "";

        public string service = "normal";
        /// <summary>
        /// entitleApiPath, getEntitlement_action and service are ordinary defaults that callers may
        /// overwrite, unlike the readonly values in UUIDModel.
        /// </summary>
        public string entitleApiPath = "api/1.0/entitlement/";
        public string getEntitlement_action = "getentitlementfile";
        public string BookName = "";
        public string BookDescription = "";
        public string BookIdentifier = "";
        /// <summary>
        /// This is the Site ID.
        /// </summary>
        public string SiteID = "";
        public string BookFormat = "";

        public string coverArtURL = "";
        /// <summary>
        /// UserID is a plain property over _UserID, which starts as an empty string;
        /// Transactiontime, publisher and userName have no initializer and start null.
        /// </summary>
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        private string _UserID = "";
        public string siteURL = "";
        public string InstitutionID = "";
        public string nonce = "";
        public string entitlementEndPoint = "";
        public string portalEndPoint = "";
        public string resourceZipPath = "";
        public string insightsSiteId = "";
        public string insightsTenantId = "";
        /// <summary>
        /// The subscription dates and copyLength default to 0, so a zero means the value has not
        /// been set here.
        /// </summary>
        public long subscriptionStartDate = 0;
        public long subscriptionEndDate = 0;
        public long BookID;
        public long LmSiteID;
        public bool printStatus = false;
        public bool copyStatus = false;
        public string printValue = "";
        public string printType = "";
        public long copyLength = 0;
        public string InstitutionInfo = "";
        public string Bk = "";
        public string Biv = "";
        public string Et = "";
        public string Ev = "";
        public string Transactiontime;
        public long ancillary;
        public long totalPages;
        public string publisher;
        public string userName;
        public string itemType = "CP";
        public bool updateRecord_CP = false;
        public string citation_url = "";
    }
}

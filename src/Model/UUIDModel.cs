/*
 * Keeps one shared set of device-registration values: the server path, API path, fixed key, app
 * and device type strings, the current uuid, signature and app state. It also holds ordered lists
 * of request parameter names. The name arrays are readonly references, but their elements can
 * still be changed, and any such change is seen by every caller.
 */
using System.Management;
using System.Windows;
using WinOfflineReader.Properties;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace WinOfflineReader.Model
{
    public class UUIDModel
    {
        private static UUIDModel _instance = null;

        public string appState { get; set; }
        /// <summary>
        /// Created on the first read of Instance and shared after that.
        /// </summary>
        public static UUIDModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UUIDModel();
                }
                return _instance;
            }
        }
        public string serverPath { get; set; }
        /// <summary>
        /// apiPath is the only plain field here that is not readonly, so callers may change it.
        /// serverPath, signature, uuid and appState are settable properties that start null.
        /// </summary>
        public string apiPath = "api/1.0/device/";
        public readonly string apiKey = "YOUR_API_KEY";
        public readonly string decryptKey = "YOUR_DECRYPT_KEY";

        public string signature { get; set; }
        public string uuid { get; set; }
        public readonly string reg_action = "register";
        public readonly string upg_action = "upgrade";
        public readonly string ver_action = "verify";
        public readonly string appId = "YOUR_APP_ID";
        public readonly string deviceTypeId = "6";
        /// <summary>
        /// Parameter names for the register call, in order. "uuid" is lower-case here but "UUID" in
        /// the entitlement arrays, so the two spellings are not interchangeable.
        /// </summary>
        public readonly string[] APIsAppRegisterParaName =
            new string[] { "apiKey",
                           "appDetails",
                           "appId",
                           "deviceTypeId",
                           "uuid" };

        public readonly string[] getEntitlementFile =
            new string[] { "apiKey",
                           "nonceKey",
                           "UUID",
                           "signature",
                           "userDetails",
                           "userId",
                           "institutionId",
                           "bookId",
                           "FileFormat",
                           "siteCode" };
        /// <summary>
        /// Repeats all ten names of getEntitlementFile in the same order and appends five more, so
        /// the two lists share their first ten entries.
        /// </summary>
        public readonly string[] eliobrogetEntitlementFile =
            new string[] { "apiKey",
                           "nonceKey",
                           "UUID",
                           "signature",
                           "userDetails",
                           "userId",
                           "institutionId",
                           "bookId",
                           "FileFormat",
                           "siteCode",
                           "user",
                           "institutionInfo",
                           "deviceOS",
                           "osVersion",
                           "deviceType"
            };

    }
}

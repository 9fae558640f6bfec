/*
 * Requests the entitlement file for the current book from the entitlement service and unpacks it
 * into EntitlementModel. execute builds the endpoint URL and a positional argument list, calls
 * RESTService synchronously and passes the response to the result handler. On success the handler
 * base64-decodes the display fields, AES-decrypts the protected fields with the response's
 * transaction time as IV, derives the subscription end date and notifies completion. Otherwise it
 * notifies an error with the service error code. In both cases a received server timestamp can be
 * used to sync local time.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using WinOfflineReader.Utils;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using System.Windows;
using WinOfflineReader.Properties;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class EntitlementGetFileCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }

        /// <summary>
        /// Account values copied from EntitlementModel on a successful response; in the shown code
        /// they are only written to the console.
        /// </summary>
        private long siteId;
        private string userId;
        private long lastSyncDate;
        internal String usertype;
        private String username;
        private String password;
        private long damsId;



        public override void execute()
        {

            StringBuilder apiUrl = new StringBuilder();

            // The URL is the endpoint, a slash, then the API path and action appended as they are,
            // so the path and action must carry their own separators.
            apiUrl.Append(EntitlementModel.Instance.entitlementEndPoint + "/");

            apiUrl.Append(EntitlementModel.Instance.entitleApiPath);
            apiUrl.Append(EntitlementModel.Instance.getEntitlement_action);

            // The order is positional and must match the request template sent with it: key,
            // nonce, uuid, signature, user, institution, book id, format and site id.
            String[] argsArray = {
                                    UUIDModel.Instance.apiKey,
			                        EntitlementModel.Instance.nonce,
			                        UUIDModel.Instance.uuid,
                                    UUIDModel.Instance.signature,
                                    EntitlementModel.Instance.UserID, //UserID
			                        EntitlementModel.Instance.InstitutionID, //InstitutionID
			                        EntitlementModel.Instance.BookID.ToString(), //bookId
                                    EntitlementModel.Instance.BookFormat, // Format
			                        EntitlementModel.Instance.SiteID //SiteId
			                  };

            GetEntitlementFileResponse result;


            // For this reader build the request carries four extra values after SiteID: user name,
            // institution info, OS name and OS version. It also uses a different request template.
            if (OfflineModel.Instance.pub_Name == Resources.zalleNor_Reader)
            {
                String[] argsArray1 = {
                                    UUIDModel.Instance.apiKey,
			                        EntitlementModel.Instance.nonce,
			                        UUIDModel.Instance.uuid,
                                    UUIDModel.Instance.signature,
                                    EntitlementModel.Instance.UserID, //UserID
			                        EntitlementModel.Instance.InstitutionID, //InstitutionID
			                        EntitlementModel.Instance.BookID.ToString(), //bookId
                                    EntitlementModel.Instance.BookFormat, // Format
			                        EntitlementModel.Instance.SiteID, //SiteId
                                    EntitlementModel.Instance.userName,
                                    EntitlementModel.Instance.InstitutionInfo,
                                    OfflineModel.Instance.systemOs,
            					    OfflineModel.Instance.osVersion
			                  };

                Console.WriteLine("EntitlementGetFileCommand() :: GetEntitlementFile :: " + apiUrl + " :: " + argsArray);
                result = RESTService.Instance.HttpGetEntitlementFile(apiUrl.ToString(), UUIDModel.Instance.eliobrogetEntitlementFile, argsArray1);

            }
            else
            {
                Console.WriteLine("EntitlementGetFileCommand() :: GetEntitlementFile :: " + apiUrl + " :: " + argsArray);
                result = RESTService.Instance.HttpGetEntitlementFile(apiUrl.ToString(), UUIDModel.Instance.getEntitlementFile, argsArray);
            }
            GetEntitlementFileResultHandler(result);

        }

        private void GetEntitlementFileResultHandler(GetEntitlementFileResponse result)
        {
            // Success requires a response whose Status is the string "1"; a null response or any
            // other status goes to the error branch.
            if (result != null && result.Status == "1")
            {
                // Name, description and cover URL are plain base64 UTF-8 text; the description
                // also has its HTML stripped before storage.
                EntitlementModel.Instance.BookName = Base64Decode(result.EntitlementFileData.Item.ItemName);
                EntitlementModel.Instance.BookDescription =  ConvertToPlainText.StripHTML(Base64Decode(result.EntitlementFileData.Item.ItemDescription));

                EntitlementModel.Instance.coverArtURL = Base64Decode(result.EntitlementFileData.Item.ItemResource.ItemCoverArtURL);
                // The item system id is decrypted and then parsed as a long; a non-numeric result
                // throws here and stops the handler.
                EntitlementModel.Instance.BookID = Convert.ToInt64(decryptEntitlementValues(result.EntitlementFileData.Item.ItemSystemID, result.EntitlementFileData.EntitlementInfo.Transactiontime));
                // Item type and site id overwrite the model only when the response carries them,
                // so earlier values survive otherwise.
                if (result.EntitlementFileData.Item.ItemType != null) { EntitlementModel.Instance.itemType = decryptEntitlementValues(result.EntitlementFileData.Item.ItemType, result.EntitlementFileData.EntitlementInfo.Transactiontime); }
                if (result.EntitlementFileData.Item.ItemSiteID != null) { EntitlementModel.Instance.SiteID = result.EntitlementFileData.Item.ItemSiteID; }

                EntitlementModel.Instance.resourceZipPath =  decryptEntitlementValues(result.EntitlementFileData.Item.ItemResource.ItemContentPack, result.EntitlementFileData.EntitlementInfo.Transactiontime);

                // The expiry from the file is used only when no subscription end date is set yet
                // (0), so an existing end date is kept.
                if (EntitlementModel.Instance.subscriptionEndDate == 0)
                {
                    EntitlementModel.Instance.subscriptionEndDate = getEntileUnixTime(decryptEntitlementValues(result.EntitlementFileData.EntitlementInfo.Expires, result.EntitlementFileData.EntitlementInfo.Transactiontime));
                }



                // Bk and Biv go through decryptEntitlementBK, which tries the two decrypt modes in
                // the reverse order from the other fields.
                EntitlementModel.Instance.Bk =  decryptEntitlementBK(result.EntitlementFileData.EntitlementInfo.Bk, result.EntitlementFileData.EntitlementInfo.Transactiontime);
                EntitlementModel.Instance.Biv = decryptEntitlementBK(result.EntitlementFileData.EntitlementInfo.Biv, result.EntitlementFileData.EntitlementInfo.Transactiontime);
                EntitlementModel.Instance.Et =  decryptEntitlementValues(result.EntitlementFileData.EntitlementInfo.Et, result.EntitlementFileData.EntitlementInfo.Transactiontime);
                EntitlementModel.Instance.Ev =  decryptEntitlementValues(result.EntitlementFileData.EntitlementInfo.Ev, result.EntitlementFileData.EntitlementInfo.Transactiontime);
                EntitlementModel.Instance.Transactiontime = result.EntitlementFileData.EntitlementInfo.Transactiontime;                
                

                siteId = EntitlementModel.Instance.LmSiteID;
                userId = EntitlementModel.Instance.UserID;
               
                Console.WriteLine("Et :: " + EntitlementModel.Instance.Et + " ev :: " + EntitlementModel.Instance.Ev + " transactiontime ::" + EntitlementModel.Instance.Transactiontime);


                // Item types LIBRARY and CP-USER map to "instUser" and keep the user name; every
                // other type maps to "inst" with an empty user name.
                if ( EntitlementModel.Instance.itemType == "LIBRARY" || EntitlementModel.Instance.itemType == "CP-USER")
                {
                    usertype = "instUser";
                    username = EntitlementModel.Instance.userName;
                }
                else
                {
                    usertype = "inst";
                    username = "";
                }
                password = "";

                damsId = Convert.ToInt64(EntitlementModel.Instance.BookID);

                long timestamp = Convert.ToInt64(result.TimeStamp);
                long currentTime = DateConversion.Instance.convertDateGMT(null);

                // When the server timestamp differs from local GMT time by 10000 or more in either
                // direction, it replaces the subscription end date. Example: with local 1,000,000,
                // a server value of 1,015,000 or 985,000 overwrites it, while 1,005,000 leaves it.
                if (currentTime + 10000 <= timestamp || !(currentTime - 10000 < timestamp))
                {
                    EntitlementModel.Instance.subscriptionEndDate = timestamp;
                }


                Console.WriteLine("BookName :: " + EntitlementModel.Instance.BookName);
                Console.WriteLine("BookDescription :: " + EntitlementModel.Instance.BookDescription);
                Console.WriteLine("BookID :: " + EntitlementModel.Instance.BookID.ToString());
                Console.WriteLine("itemType :: " + EntitlementModel.Instance.itemType);
                Console.WriteLine("SiteID :: " + EntitlementModel.Instance.LmSiteID.ToString ());
                Console.WriteLine("coverArtURL :: " + EntitlementModel.Instance.coverArtURL);
                Console.WriteLine("resourceZipPath :: " + EntitlementModel.Instance.resourceZipPath);

                Console.WriteLine("siteId :: " + siteId.ToString());
                Console.WriteLine("userId :: " + userId);
                Console.WriteLine("damsId :: " + damsId.ToString());
                Console.WriteLine("username :: " + username);
                Console.WriteLine("password :: " + password);

                notifyComplete(this, RoutedEventArgs);
            }
            else
            {
               
                    Console.WriteLine(result == null ? "GetEntitlementFile :: no response" : result.ErrorCode + " *** " + result.Message);
                    // A null response reports an empty error code, so listeners cannot tell it
                    // apart from a response with an empty code.
                    notifyError(result == null ? "" : result.ErrorCode);
               
            }

            // Local time is synced to the server time only until lastServerTime is set, and only
            // when a response was received.
            if (OfflineModel.Instance.lastServerTime == false && result != null)
            {
                DateCheckOnline.Instance.systemTimeUpdate(Convert.ToInt32(result.TimeStamp));

            }
        }


        /// <summary>
        /// Parses a "day-month-year|..." string into a Unix time for the start of that day,
        /// ignoring everything after the first '|'. A two-digit year gets "20" prefixed and a
        /// three-digit year gets "2", so "05-03-24|10:30" becomes 5 March 2024. Too few date parts
        /// or an invalid date throws. The date is passed to convertDate as a short date string in
        /// the current culture.
        /// </summary>
        private long getEntileUnixTime(String val)
        {

            string dateString = (string)val;
            string[] dateParts = dateString.Split('|');

            string[] datePart = dateParts[0].Split('-');
            String yr="";
            if (datePart[2].Length == 2)
            {
                yr = "20" + datePart[2];
            }
            else if (datePart[2].Length == 3)
            {
                yr = "2" + datePart[2];
            }
            else
            {
                yr = datePart[2];
            }

            String month = datePart[1];
            String day = datePart[0];


            DateTime dt = new DateTime(Convert.ToInt32(yr), Convert.ToInt32(month), Convert.ToInt32(day));


            long unixTime = DateConversion.Instance.convertDate(dt.ToShortDateString());

            return unixTime;
        }


        /// <summary>
        /// The bytes are read as UTF-8; text that is not valid base64 throws FormatException.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Decrypts a field with the shared ZipKey in CBC mode using iv as the IV. It tries the
        /// final flag as true first and retries with false if that throws; a failure on the retry
        /// reaches the caller.
        /// </summary>
        private String decryptEntitlementValues(string val, string iv)
        {
            String path = "";
            try
            {
                path = AESEncryption.Instance.DecryptCp(val, OfflineModel.Instance.ZipKey, iv, "CBC", true);
                return path;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message :-7-: " + e.ToString());
                path = AESEncryption.Instance.DecryptCp(val, OfflineModel.Instance.ZipKey, iv, "CBC", false);
                return path;
            }
        }

        /// <summary>
        /// Works like decryptEntitlementValues with the flag order reversed: false first, then
        /// true.
        /// </summary>
        private String decryptEntitlementBK(string val, string iv)
        {
            String path = "";
            try
            {
                path = AESEncryption.Instance.DecryptCp(val, OfflineModel.Instance.ZipKey, iv, "CBC", false);
                return path;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message ::--301--:: " + e.ToString());
                path = AESEncryption.Instance.DecryptCp(val, OfflineModel.Instance.ZipKey, iv, "CBC", true);
                return path;
            }
        }


        /// <summary>
        /// Works like getEntileUnixTime but also reads "hour:minute" after the '|', with seconds
        /// fixed at 0, so "05-03-24|10:30" gives 5 March 2024 10:30:00. A value with no '|' part
        /// throws IndexOutOfRangeException. The full DateTime.ToString output in the current
        /// culture is passed to convertDate.
        /// </summary>
        public long getUnixTime(String val)
        {

            string dateString = (string)val;
            string[] dateParts = dateString.Split('|');

            string[] datePart = dateParts[0].Split('-');

            String yr = "";
            if (datePart[2].Length == 2)
            {
                yr = "20" + datePart[2];
            }
            else if (datePart[2].Length == 3)
            {
                yr = "2" + datePart[2];
            }
            else
            {
                yr = datePart[2];
            }

            String month = datePart[1];
            String day = datePart[0];

            string[] timePart = dateParts[1].Split(':');
            String hr = timePart[0].ToString();
            String min = timePart[1].ToString();
            String secs = "00";

            DateTime dt = new DateTime(Convert.ToInt32(yr), Convert.ToInt32(month), Convert.ToInt32(day), Convert.ToInt32(hr), Convert.ToInt32(min), Convert.ToInt32(secs));
            long unixTime = DateConversion.Instance.convertDate(dt.ToString());

            return unixTime;
        }

    }
}

/*
 * Signs a user in against one of three login services, chosen by publisher branding and the
 * Scholar flag, and collects the resulting account fields into a hashtable. execute builds the
 * request and subscribes a resultHandler overload to a RESTService event. The delegate type picks
 * the overload, so each response parser type reaches its own handler. On success a handler fills
 * data and then either raises completion at once or, for social login, first asks UserInfoCommand
 * for the user's names. After completion, callers call addData, which needs the filled data, to
 * save the account and start site configuration.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Newtonsoft.Json;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class AuthenticateUserCommand : AbstractCommand
    {
        private SQLiteConnection dbconn;
        private SQLiteCommand command;

        /// <summary>
        /// Sent with the login request and stored under "username" unless social login supplies the
        /// name instead.
        /// </summary>
        public string username;
        /// <summary>
        /// Sent with the login request only; every handler stores an empty string under "password".
        /// </summary>
        public string password;

        /// <summary>
        /// Must be non-empty on the generic, non-custom path because its last character is read; a
        /// trailing "/" is appended in place when missing.
        /// </summary>
        public string siteUrl;
        public string userType;
        /// <summary>
        /// Only the generic handler stores this field; addData converts the stored value with
        /// Convert.ToInt64, so it must be numeric or null, and null becomes 0.
        /// </summary>
        public string site_id;
        public string publisherName;
        public string userId;
        public string siteLogoUrl;

        private SiteConfigurationCommand siteConfigCommand;
        /// <summary>
        /// Recreated on each successful response. Hashtable.Add throws on a repeated key, so each
        /// key may be added only once per login; cmd_CompleteEvent guards "username" for that
        /// reason.
        /// </summary>
        private System.Collections.Hashtable data;

        /// <summary>
        /// Default stored under "publisherID" by the generic handler; the other two handlers store
        /// an empty string instead.
        /// </summary>
        public string publisherID = "0";
        public string coverType = "";
        public string token = "";
        public string refreshtoken = "";
        public AuthenticateUserCommand()
        {
            // Points at content.db in the application folder under the user's Personal folder, the
            // same file that DatabaseInitCommand creates.
            dbconn = new SQLiteConnection("Data Source=" + Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\content.db; Version=3;");
        }

        public override void execute()
        {
            // Only normal accounts send a request. For any other userType, execute returns without
            // raising complete or error.
            if (userType == AccountType.NORMAL.Value)
            {
                var authUrl = new System.Text.StringBuilder();

                // A custom login URL is used exactly as given, with no "webcall/login" path added.
                if (OfflineModel.Instance.customLogin)
                    authUrl.Append(OfflineModel.Instance.pub_SiteCustomURL);
                else
                {
                    // A URL that ends in neither "/" nor "\" gets a "/", so the final URL ends in
                    // "/webcall/login" either way.
                    if (siteUrl[siteUrl.Length - 1].ToString() != "/" && siteUrl[siteUrl.Length - 1].ToString() != "\\")
                        siteUrl += "/";

                    authUrl.Append(siteUrl).Append("webcall/").Append("login");
                }

                string[] paraValues;
                // Brivilio branding discards whatever URL was built above, custom login included,
                // and posts to the social login URL.
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.BRIVILIO)
                {

                    authUrl = new System.Text.StringBuilder();
                    authUrl.Append(OfflineModel.Instance.socialLoginURL);
                    // The values go positionally into HttpPost. Here the password goes in as
                    // entered, while the generic branch encrypts it with AESEncryption.
                    paraValues = new string[] { "en_IN", ReaderViewModel.Instance.physicalKey, "1", Constants.version, username, password };
                    // This delegate type binds the overload that takes AuthResponse_AHAEUJParser.
                    RESTService.Instance.AuthCompletedEvent_BRIVILIO += new RESTService.BRIVILIO_AuthCompletedEvent(resultHandler);
                }
                else if(OfflineModel.Instance.Scholar)
                {
                    paraValues = new string[] { username, password, OfflineModel.Instance.TenantId};
                    // This delegate type binds the overload that takes
                    // AuthResponse_ScholarJParser.
                    RESTService.Instance.AuthCompletedEventScholar += new RESTService.AuthCompletedEvent_Scholar(resultHandler);
                }
                else
                {
                    paraValues = new string[] { "en_IN", ReaderViewModel.Instance.physicalKey, "1", Constants.version, username, AESEncryption.Instance.Encrypt(password, "YOUR_AES_KEY") };
                }
                Console.WriteLine(authUrl.ToString() + " // " + APIsConstants.APIsLoginParaName + " // " + paraValues);

                // Subscribed in every branch. It binds the AuthResponseJParser overload, which
                // removes this subscription before doing anything else.
                RESTService.Instance.AuthCompletedEvent += new RESTService.AuthCompletedEventHandler(resultHandler);
                RESTService.Instance.HttpPost(authUrl.ToString(), APIsConstants.APIsLoginParaName, paraValues);
            }
        }

        /// <summary>
        /// Handles the generic response, where S equal to "1" means success and the account fields
        /// come from this command's public fields. After success or failure, unless lastServerTime
        /// is set, it also passes the server timestamp to DateCheckOnline.
        /// </summary>
        public void resultHandler(AuthResponseJParser response)
        {
            // RESTService is a shared singleton, so unsubscribing first stops this command from
            // handling later responses.
            RESTService.Instance.AuthCompletedEvent -= resultHandler;

            if (response != null)
            {
                if (response.S == "1")
                {
                    // Stored as a long 0 under "institutionId" on this path, whatever
                    // InstitutionId the response carries.
                    long inId = 0;
                    data = new System.Collections.Hashtable();
                    userId = response.Data.ID;
                    // An empty user id is rejected only under Brivilio branding with Login set.
                    // The early return also skips the server-time update below.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.BRIVILIO && OfflineModel.Instance.Login)
                    {
                        if (userId == "" || userId == null)
                        {
                            notifyError("Please try again later...");
                            return;
                        }
                    }
                    Console.WriteLine("*** " + string.IsNullOrEmpty(response.Data.InstitutionId).ToString());

                    // Rounds to a whole-number string: "12.6" becomes "13", and Math.Round's
                    // default banker's rounding turns "12.5" into "12". A null timestamp converts
                    // to 0 and becomes "0".
                    response.TimeStamp = Math.Round(Convert.ToDouble(response.TimeStamp)).ToString();

                    data.Add("userId", userId);
                    data.Add("site_id", site_id);
                    data.Add("publisherID", publisherID);
                    data.Add("password", "");
                    data.Add("userType", userType);
                    data.Add("siteUrl", siteUrl);
                    data.Add("siteLogoUrl", siteLogoUrl);
                    data.Add("publisherName", publisherName);
                    data.Add("institutionId", inId);
                    data.Add("last_sync_time", response.TimeStamp);


                    // Without social login, the typed username is stored and completion is raised
                    // now. With social login, completion waits for cmd_CompleteEvent.
                    if (!OfflineModel.Instance.socialLogin)
                    {
                        data.Add("username", this.username);

                        notifyComplete(this, RoutedEventArgs);
                    }
                    else
                    {
                        UserInfoCommand uicmd = new UserInfoCommand();
                        uicmd.UID = userId;
                        uicmd.CompleteEvent += new AbstractCommand.Complete(cmd_CompleteEvent);
                        uicmd.execute();
                    }
                }
                else
                {
                    notifyError(response.E);

                    // AppendAllLines creates the log file if it is missing.
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + response.E.ToString() });
                }

                // Runs after both success and failure. On success the timestamp was already
                // rounded and has no '.'; on failure a value like "12.6" is cut to "12" before
                // Convert.ToInt64.
                if (!OfflineModel.Instance.lastServerTime && response.TimeStamp != null)
                {
                    string[] strTime = response.TimeStamp.Split('.');
                    string stTime = "";
                    if (strTime.Length > 1)
                    {
                        stTime = strTime[0];
                    }
                    else
                    {
                        stTime = response.TimeStamp;
                    }
                    DateCheckOnline.Instance.systemTimeUpdate(Convert.ToInt64(stTime));
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + Properties.Resources.Error + "....." });
            }
        }
        /// <summary>
        /// Handles the Brivilio response, where STATUS "Success" means success. Account fields come
        /// from OfflineModel publisher settings, not from this command's fields; userType is fixed
        /// to "normal" and last_sync_time to "0". No server-time update follows.
        /// </summary>
        public void resultHandler(AuthResponse_AHAEUJParser response)
        {
            RESTService.Instance.AuthCompletedEvent_BRIVILIO -= resultHandler;

            if (response != null)
            {
                if(response.STATUS == "Success")
                {
                    data = new System.Collections.Hashtable();
                    userId = response.USERID;
                    // An empty or null USERID leaves data as a new, empty table and raises an
                    // error, so addData must not follow.
                    if (userId == "" || userId == null)
                    {
                        notifyError("Please try again later...");
                        return;
                    }
                    Console.WriteLine("*** " + string.IsNullOrEmpty(response.USERID).ToString());
                    data.Add("userId", userId);
                    data.Add("site_id", OfflineModel.Instance.pub_SiteId);
                    data.Add("publisherID", "");
                    data.Add("password", "");
                    data.Add("userType", "normal");
                    data.Add("siteUrl", OfflineModel.Instance.pub_SiteURL);
                    data.Add("siteLogoUrl", OfflineModel.Instance.pub_LogoURL);
                    data.Add("publisherName", OfflineModel.Instance.publisher_branding);
                    data.Add("institutionId", OfflineModel.Instance.pub_SiteId);
                    data.Add("last_sync_time", "0");

                    if (!OfflineModel.Instance.socialLogin)
                    {
                        data.Add("username", this.username);
                        notifyComplete(this, RoutedEventArgs);
                    }
                    else
                    {
                        UserInfoCommand uicmd = new UserInfoCommand();
                        uicmd.UID = userId;
                        uicmd.CompleteEvent += new AbstractCommand.Complete(cmd_CompleteEvent);
                        uicmd.execute();
                    }
                }
                else
                {
                    notifyError(response.MESSAGE);

                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + response.MESSAGE.ToString() });
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + Properties.Resources.Error + "....." });
            }
        }
        /// <summary>
        /// Handles the Scholar response, where STATUS "200" means success. The account type, the
        /// e-library flag and the entitlement item type all come from JSON that UserTokenParser
        /// extracts from the returned token.
        /// </summary>
        public void resultHandler(AuthResponse_ScholarJParser response)
        {
            RESTService.Instance.AuthCompletedEventScholar -= resultHandler;

            if (response != null)
            {
                if (response.STATUS == "200")
                {
                    // The token is parsed before the user id is checked, so a malformed token
                    // fails here first.
                    string type = AccountType.ScholarAccounttype(JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(response.Data.TOKEN)));
                    data = new System.Collections.Hashtable();

                    userId = response.Data.UserData.ID;
                    if (userId == "" || userId == null)
                    {
                        notifyError("Please try again later...");
                        return;
                    }
                    Console.WriteLine("*** " + string.IsNullOrEmpty(response.Data.UserData.ID).ToString());
                    data.Add("userId", userId);
                    data.Add("site_id", OfflineModel.Instance.pub_SiteId);
                    data.Add("publisherID", "");
                    data.Add("password", "");
                    data.Add("userType", type);
                    data.Add("siteUrl", OfflineModel.Instance.pub_SiteURL);
                    data.Add("siteLogoUrl", OfflineModel.Instance.pub_LogoURL);
                    data.Add("publisherName", OfflineModel.Instance.publisher_branding);
                    data.Add("institutionId", OfflineModel.Instance.pub_SiteId);
                    // The login time becomes the sync time with '-' and ':' removed, so
                    // "YYYY-MM-DD hh:mm:ss" becomes "YYYYMMDD hhmmss". With Scholar off it is "0".
                    if (OfflineModel.Instance.Scholar)
                    {
                        data.Add("last_sync_time", response.Data.UserData.LoginAt.Replace("-", "").Replace(":", ""));
                    }
                    else {
                        data.Add("last_sync_time", "0");
                    }
                    data.Add("token", response.Data.TOKEN);


                // Token and refresh token are written to OfflineModel before the institutional
                // check below, so they stay set even when that check refuses the login.
                OfflineModel.Instance.Token = response.Data.TOKEN.ToString();



                    OfflineModel.Instance.Elibrary =AccountType.ScholarBussinessmodel(JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token)));





                    data.Add("refreshtoken", response.Data.REFRESHTOKEN);



                     OfflineModel.Instance.RefreshToken = response.Data.REFRESHTOKEN.ToString();


                    System.Console.WriteLine("Token::" + (string.IsNullOrEmpty(OfflineModel.Instance.Token) ? "" : "[hidden]"));
                    // Parses the stored token again; Elibrary is recomputed from it, replacing the
                    // value set just above with the same calculation.
                    Scholar_Token_Parser scholar_token_parser = JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token));
                    EntitlementModel.Instance.itemType = AccountType.ScholarAccounttype(scholar_token_parser);

                    OfflineModel.Instance.Elibrary = AccountType.ScholarBussinessmodel(scholar_token_parser);
                    // An e-library account whose type is institutional is turned away with a
                    // message through notifyError. data stays filled, but completion is never
                    // raised.
                    if (OfflineModel.Instance.Elibrary == true && EntitlementModel.Instance.itemType == AccountType.INSTITUTIONAL.Value)
                    {
                        notifyError("Welcome to " + scholar_token_parser.SUB.ToString() + ". You will have to login with your sub-user account on the portal and check-out the titles to access the Books on the App.");
                    }
                    else if (!OfflineModel.Instance.socialLogin)
                    {
                        data.Add("username", this.username);
                        notifyComplete(this, RoutedEventArgs);
                    }
                    else
                    {
                        UserInfoCommand uicmd = new UserInfoCommand();
                        uicmd.UID = userId;
                        uicmd.CompleteEvent += new AbstractCommand.Complete(cmd_CompleteEvent);
                        uicmd.execute();
                    }
                }
                else
                {
                    notifyError(response.Error.ToString());

                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + response.Error.ToString() });
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "response error 1" + Properties.Resources.Error + "....." });
            }
        }

        /// <summary>
        /// Runs when UserInfoCommand completes. sender is cast to UserInfoResponseJParser, so any
        /// other sender type throws. The ContainsKey check stops a repeated completion from adding
        /// "username" twice. On S equal to "1" it takes the first record's names, so Data must hold
        /// at least one entry.
        /// </summary>
        private void cmd_CompleteEvent(object sender, EventArgs e)
        {
            if (!data.ContainsKey("username") && sender != null)
            {
                UserInfoResponseJParser infoJParser = (UserInfoResponseJParser)sender;
                if (infoJParser.S == "1")
                {
                    data.Add("username", infoJParser.Data[0].uname);
                    data.Add("firstname", infoJParser.Data[0].firstName);
                    data.Add("lastname", infoJParser.Data[0].lastName);

                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(infoJParser.E);
                }
            }
        }

        /// <summary>
        /// Must follow a successful completion because it reads data; a second call throws on the
        /// repeated "CoverType" key. The account is saved before configuration starts, so it stays
        /// saved whatever configuration does.
        /// </summary>
        public void addData()
        {
            data.Add("CoverType", coverType);
            DBQueryManager.Instance.accAddUserAccounts(data);
            siteConfigCommand = new SiteConfigurationCommand();
            siteConfigCommand.siteUrl = data["siteUrl"].ToString();
            siteConfigCommand.uid = data["userId"].ToString();
            siteConfigCommand.userID = data["userId"].ToString();
            // Convert.ToInt64 accepts a numeric string or a long. Null gives 0, and non-numeric
            // text throws FormatException.
            siteConfigCommand.siteID = Convert.ToInt64(data["site_id"]);
            siteConfigCommand.userType = data["userType"].ToString();
            siteConfigCommand.CompleteEvent += new AbstractCommand.Complete(siteConfigCommand_CompleteEvent);
            siteConfigCommand.ErrorEvent += new AbstractCommand.Error(siteConfigCommand_ErrorEvent);

            // For Scholar, the site id, user id and user type go to setOfflineCongif; execute is
            // not called.
            if (OfflineModel.Instance.Scholar)
            {
                siteConfigCommand.setOfflineCongif(Convert.ToInt64(data["site_id"]), data["userId"].ToString().ToString(), data["userType"].ToString());
            }
            else
            {
                siteConfigCommand.execute();
            }
        }
        private void siteConfigCommand_ErrorEvent(string msg)
        {

        }

        private void siteConfigCommand_CompleteEvent(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Passed to notifyComplete and stays null unless the caller assigns it.
        /// </summary>
        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

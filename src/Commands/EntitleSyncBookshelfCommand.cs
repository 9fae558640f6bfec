/*
 * Records the signed-in entitlement account in the local user accounts table and starts site
 * configuration for it. Account fields are gathered from EntitlementModel into a Hashtable, which
 * both fills a SiteConfigurationCommand and is passed to DBQueryManager. In Scholar mode the
 * session id and first name come from the decoded user token and the offline site configuration is
 * applied; otherwise the session id is empty and the configuration command is executed. Completion
 * is notified right after the account is saved, without waiting for the site configuration events.
 */
using System;
using System.Collections;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.Json;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using System.Windows.Threading;
using System.Windows;
using WinOfflineReader.ViewModel;
using System.Data.SQLite;
using WinOfflineReader.Enum;
using System.Resources;
using Newtonsoft.Json;

namespace WinOfflineReader.Commands
{
    class EntitleSyncBookshelfCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }

        public override void execute()
        {
            Hashtable accounts = new Hashtable();

            accounts.Add("userId", EntitlementModel.Instance.UserID);
            accounts.Add("site_id", EntitlementModel.Instance.LmSiteID);
            accounts.Add("publisherID", 0);
            // A null user name is stored as an empty string, so the "username" entry always holds
            // a value.
            if (EntitlementModel.Instance.userName == null)
                accounts.Add("username", "");
            else
                accounts.Add("username", EntitlementModel.Instance.userName);
            accounts.Add("password", "");
            accounts.Add("userType", EntitlementModel.Instance.itemType);
            accounts.Add("siteUrl", EntitlementModel.Instance.portalEndPoint);
            accounts.Add("siteLogoUrl", EntitlementModel.Instance.coverArtURL);
            accounts.Add("publisherName", EntitlementModel.Instance.SiteID);
            accounts.Add("institutionId", EntitlementModel.Instance.InstitutionID);
            // last_sync_time is the current local time as converted by DateConversion, so each
            // sync stamps the moment this command ran.
            accounts.Add("last_sync_time", DateConversion.Instance.convertDate(System.DateTime.Now.ToString()));


            SiteConfigurationCommand s = new SiteConfigurationCommand();
            // The configuration command reuses the hashtable values: userId fills both uid and
            // userID, and site_id is converted to a long, which throws if LmSiteID is not numeric.
            s.siteUrl = accounts["siteUrl"].ToString();
            s.uid = accounts["userId"].ToString();
            s.userID = accounts["userId"].ToString();
            s.siteID = System.Convert.ToInt64(accounts["site_id"]);
            s.userType = accounts["userType"].ToString();
            s.CompleteEvent += siteConfigCommand_CompleteEvent;
            s.ErrorEvent += siteConfigCommand_ErrorEvent;


            if (OfflineModel.Instance.Scholar)
            {
                // The session id is the EXP value of the token as parsed by UserTokenParser and
                // deserialized into Scholar_Token_Parser.
                accounts.Add("sessionid", JsonConvert.DeserializeObject<Json.Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token)).EXP.ToString());
                s.setOfflineCongif(Convert.ToInt64(accounts["site_id"]), accounts["userId"].ToString().ToString(), accounts["userType"].ToString());

                // The first name key is added only when the token carries one, so code reading the
                // saved account must allow it to be absent.
                if (JsonConvert.DeserializeObject<Json.Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token)).FirstName != null)
                {
                    accounts.Add("firstname", JsonConvert.DeserializeObject<Json.Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token)).FirstName.ToString());
                }
            }
            else
            {
                accounts.Add("sessionid", "");
                s.execute();
            }
            DBQueryManager.Instance.accAddUserAccounts(accounts);


            notifyComplete(this, RoutedEventArgs);
        }

        void siteConfigCommand_ErrorEvent(string msg)
        {

        }

        void siteConfigCommand_CompleteEvent(object sender, EventArgs e)
        {
        }
    }
}

/*
 * Logs in with a nonce key through a chain of asynchronous steps. execute requests a launch token.
 * resulthandeler stores the tokens and the account type, then either reports an error or requests
 * the institution data. resulthandler stores the institution and tenant ids and runs
 * EntitleSyncBookshelfCommand. When that completes, SyncBookshelfCommand runs (or is skipped for
 * e-library institutional accounts), and then BooksDetailsCommand loads all books. Steps pass
 * state through the OfflineModel and EntitlementModel singletons, and each REST handler detaches
 * itself from the shared RESTService event as its first action.
 */
using System;
using System.Linq;
using System.Text;
using WinOfflineReader.Model;
using System.Windows;
using System.Windows.Threading;
using WinOfflineReader.Services;
using WinOfflineReader.Managers;
using WinOfflineReader.Utils;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using WinOfflineReader.View;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Data.SQLite;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace WinOfflineReader.Commands
{
    class TokenLoginCommand : AbstractCommand
    {
        /// <summary>
        /// Must be set before execute; a null key throws on ToString during the first log line.
        /// </summary>
        public string noncekey;

        public override void execute()
        {
            Console.WriteLine("Get Token From Nonce Key ::" + noncekey.ToString());
            StringBuilder url = new StringBuilder();
            url.Append(OfflineModel.Instance.pub_SiteURL);
            url.Append("/account/v1/launchToken/");
            url.Append(noncekey);
            // The handler is attached before the request so the completion is not missed.
            // Detaching later with a new delegate works because delegates compare equal by target
            // and method.
            RESTService.Instance.GetTokenCompletedEventScholar += new RESTService.GetTokenCompletedEvent_Scholar(resulthandeler);
            string data1 = RESTService.Instance.HttpGetToken(url.ToString());
        }

        private void resulthandeler(AuthResponse_ScholarJParser results)
        {
            RESTService.Instance.GetTokenCompletedEventScholar -= new RESTService.GetTokenCompletedEvent_Scholar(resulthandeler);
            // Success is recognized only when the status string is exactly "200"; anything else
            // goes to the error branch.
            if (results.STATUS == "200")
            {
                // The token's user claims are extracted by UserTokenParser and then deserialized
                // into the claim fields used below.
                Scholar_Token_Parser tokenresults = JsonConvert.DeserializeObject<Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(results.Data.TOKEN));
                OfflineModel.Instance.Token = results.Data.TOKEN.ToString();
                OfflineModel.Instance.RefreshToken = results.Data.REFRESHTOKEN.ToString();
                // Account type and the e-library flag both come from the token claims, and
                // together they decide which branch runs next.
                EntitlementModel.Instance.itemType = AccountType.ScholarAccounttype(tokenresults);
                OfflineModel.Instance.Elibrary = AccountType.ScholarBussinessmodel(tokenresults);

                // Only institutional-user and normal accounts keep their real user id; every other
                // account type gets the user id "0".
                if (EntitlementModel.Instance.itemType == AccountType.INSTITUTIONAL_USER.Value || EntitlementModel.Instance.itemType == AccountType.NORMAL.Value)
                {
                    EntitlementModel.Instance.UserID = tokenresults.USERID.ToString();
                    StringBuilder acc_myInstitutionURL = new StringBuilder();
                    acc_myInstitutionURL.Append(OfflineModel.Instance.pub_SiteURL);
                    acc_myInstitutionURL.Append("/account/v1/institutions/");
                    acc_myInstitutionURL.Append(tokenresults.InstitutionId);
                    acc_myInstitutionURL.Append("?settingsData=true&contactData=true&userData=true");
                    RESTService.Instance.GetInstdataCompletedEventScholar += new RESTService.GetInstdataCompletedEvent_Scholar(resulthandler);
                    RESTService.Instance.GetInstituiondata(acc_myInstitutionURL.ToString());
                    OfflineModel.Instance.Token = results.Data.TOKEN.ToString();
                    OfflineModel.Instance.RefreshToken = results.Data.REFRESHTOKEN.ToString();
                }
                else
                {
                    EntitlementModel.Instance.UserID = "0";
                    // E-library accounts of other types stop the chain here: no institution
                    // request is made and CompleteEvent never fires.
                    if (OfflineModel.Instance.Elibrary)
                    {
                        // This text matches no ErrorType code, so notifyError passes it to
                        // subscribers unchanged.
                        notifyError("Welcome to " + tokenresults.SUB.ToString() + ". You will have to login with your sub-user account on the portal and check-out the titles to access the Books on the App.");
                    }
                    else
                    {
                        StringBuilder acc_myInstitutionURL = new StringBuilder();
                        acc_myInstitutionURL.Append(OfflineModel.Instance.pub_SiteURL);
                        acc_myInstitutionURL.Append("/account/v1/institutions/");
                        acc_myInstitutionURL.Append(tokenresults.InstitutionId);
                        acc_myInstitutionURL.Append("?settingsData=true&contactData=true&userData=true");
                        RESTService.Instance.GetInstdataCompletedEventScholar += new RESTService.GetInstdataCompletedEvent_Scholar(resulthandler);
                        RESTService.Instance.GetInstituiondata(acc_myInstitutionURL.ToString());
                        OfflineModel.Instance.Token = results.Data.TOKEN.ToString();
                        OfflineModel.Instance.RefreshToken = results.Data.REFRESHTOKEN.ToString();
                    }
                }
            }
            else
            {
                Console.WriteLine("Error ::" + results.Error.Message);
                // The server's message goes through notifyError and is translated if it equals a
                // known code.
                notifyError(results.Error.Message);
            }
        }

        private void resulthandler(Scholar_Institution_Data results)
        {
            RESTService.Instance.GetInstdataCompletedEventScholar -= new RESTService.GetInstdataCompletedEvent_Scholar(resulthandler);
            // The tenant id is stored in three places; LmSiteID holds it as a 64-bit integer for
            // SyncBookshelfCommand.siteID.
            EntitlementModel.Instance.portalEndPoint = OfflineModel.Instance.pub_SiteURL;
            EntitlementModel.Instance.InstitutionID = results.data.institution.ID;
            OfflineModel.Instance.currentSiteID = results.data.institution.TenantId;
            EntitlementModel.Instance.userName = results.data.institution.Name;
            EntitlementModel.Instance.SiteID = results.data.institution.TenantId;
            EntitlementModel.Instance.LmSiteID = Convert.ToInt64(results.data.institution.TenantId);
            EntitleSyncBookshelfCommand action = new EntitleSyncBookshelfCommand();
            // Only CompleteEvent is attached, so errors raised by the entitlement sync are not
            // forwarded to this command's subscribers.
            action.CompleteEvent += new Complete(EntitleSyncBookshelf_CompleteEvent);
            action.execute();
        }

        private void EntitleSyncBookshelf_CompleteEvent(object sender, EventArgs e)
        {
            // The progress ring is switched on through the dispatcher, which reaches the main
            // window from whichever thread raised the event; Invoke waits until this is done.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).progressRing.IsActive = true;
            }));
            SyncBookshelfCommand action = new SyncBookshelfCommand();
            action.userType = EntitlementModel.Instance.itemType;
            action.uid = EntitlementModel.Instance.UserID;
            action.siteID = EntitlementModel.Instance.LmSiteID;
            // firstlogin is set to true for this sync run.
            action.firstlogin = true;
            OfflineModel.Instance.currentSiteID = OfflineModel.Instance.currentSiteID;
            action.siteUrl = OfflineModel.Instance.pub_SiteURL;
            action.userID = EntitlementModel.Instance.UserID;
            // For e-library institutional accounts no sync runs: book loading starts directly with
            // this command as sender, and the bookshelf preloader is hidden and the view enabled
            // here.
            if (OfflineModel.Instance.Elibrary && EntitlementModel.Instance.itemType == AccountType.INSTITUTIONAL.Value)
            {
                syncBookDetails_CompleteEvent(this, null);
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).BookshelfPreoaderText.Visibility = Visibility.Collapsed;
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).BookshelfProgressRing.IsActive = false;
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).bsView.IsEnabled = true;
            }
            else
            {
                action.CompleteEvent += new Complete(syncBookDetails_CompleteEvent);
                action.execute();
            }
        }
        private void syncBookDetails_CompleteEvent(object sender, EventArgs e)
        {
            // as yields null when the sender is not a SyncBookshelfCommand, as in the direct call
            // from the e-library path.
            SyncBookshelfCommand CmdSender = sender as SyncBookshelfCommand;
            OfflineModel.Instance.sortKey = "";
            BooksDetailsCommand action = new BooksDetailsCommand();
            OfflineModel.Instance.ShelvesEvent = ShelvesEvent.ALLBOOKS.Value;
            OfflineModel.Instance.booksTo = 20;
            action.action = ShelvesEvent.ALLBOOKS.Value;
            // Both events are attached, so either a completed list load or its error continues the
            // chain.
            action.CompleteEvent += new Complete(bookshelf_CompleteEvent);
            action.ErrorEvent += new Error(bookshelf_ErrorEvent);
            action.execute();
        }

        private void bookshelf_CompleteEvent(object sender, EventArgs e)
        {
            // UI refresh failures are swallowed so notifyComplete still runs below.
            try
            {
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.ListRefresh();
                BSToolBar.Instance.SearchTextBox.Text = "";
                ((WinOfflineReader.View.Offline)Application.Current.MainWindow).bsView.bsshelbookview.BsBooksView.UpdateLayout();
            }
            catch { }
            // The final step of the chain; subscribers get this command as sender and the
            // caller-set RoutedEventArgs.
            notifyComplete(this, RoutedEventArgs);
        }

        /// <summary>
        /// List-loading errors are passed on through ErrorEvent; CompleteEvent does not fire on that path.
        /// </summary>
        private void bookshelf_ErrorEvent(String msg)
        {
            notifyError(msg);
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

/*
 * Registers the application with a server, or verifies an existing registration, depending on
 * whether the local database holds a stored UUID. With no stored row, it sends the API key, app id
 * and device type id to the register action. On success it stores the returned UUID and signature
 * and marks the app ACTIVE. With stored rows, it loads uuid and signature into UUIDModel and sends
 * the API key, app id and uuid to the verify action. It then records ACTIVE or INACTIVE with the
 * server timestamp. Each REST call returns its response directly, and the matching handler decides
 * whether completion or error is raised.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows;
using System.Data;

using WinOfflineReader.Services;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Commands
{
    internal class UUIDCommand : AbstractCommand
    {
        /// <summary>
        /// Set to true by a successful verify and to false by a revoked verify; the register path
        /// leaves it unchanged.
        /// </summary>
        private bool status = false;

        public override void execute()
        {
            DataTable uuidList = DBQueryManager.Instance.getUUIDValue();
            if (uuidList.Rows.Count == 0)
            {
                doRegister();
            }
            else
            {
                // With several rows, each pass overwrites the model, so the last row's uuid and
                // signature are the ones verified.
                for (int i = 0; i < uuidList.Rows.Count; i++)
                {
                    UUIDModel.Instance.uuid = uuidList.Rows[i]["uuid"].ToString();
                    UUIDModel.Instance.signature = uuidList.Rows[i]["signature"].ToString();
                }
                doVerify();
            }
        }

        void preEntitle_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("preEntitle_CompleteEvent");
        }

        private void doVerify()
        {
            Console.WriteLine("doVerify() $$$$$$$$$$$ ");

            // appState is set to the verify action before the request goes out.
            UUIDModel.Instance.appState = UUIDModel.Instance.ver_action;

            StringBuilder baseUrl = new StringBuilder();
            baseUrl.Append(UUIDModel.Instance.serverPath);
            baseUrl.Append(UUIDModel.Instance.apiPath);
            baseUrl.Append(UUIDModel.Instance.ver_action);

            // These values are sent with the same parameter-name list, APIsAppRegisterParaName,
            // that register uses.
            String[] apiValues = { UUIDModel.Instance.apiKey, UUIDModel.Instance.appId, UUIDModel.Instance.uuid };

            AppRegisterResponse verifyObj = RESTService.Instance.HttpAppVerify(
                baseUrl.ToString(),
                UUIDModel.Instance.APIsAppRegisterParaName,
                apiValues
            );

            doVerifyResultHandler(verifyObj);
        }

        private void doVerifyResultHandler(AppRegisterResponse result)
        {
            // A status other than "1" or "0" raises neither completion nor error.
            if (result == null)
            {
                notifyError("No response from server");
                return;
            }
            // Status "1" stores ACTIVE together with the server's timestamp, then raises
            // completion.
            if (result.Status == "1")
            {
                Hashtable rsHash = new Hashtable();
                status = true;
                rsHash.Add("AppId", UUIDModel.Instance.appId);
                rsHash.Add("LastVerifiedDate", result.TimeStamp);
                rsHash.Add("RevokeStatus", "ACTIVE");
                DBQueryManager.Instance.setRevokeStatus(rsHash);
                notifyComplete(this, RoutedEventArgs);
            }
            else if (result.Status == "0")
            {//user was revoked
                Hashtable rsHash = new Hashtable();

                status = false;
                rsHash.Add("AppId", UUIDModel.Instance.appId);
                rsHash.Add("LastVerifiedDate", result.TimeStamp);
                rsHash.Add("RevokeStatus", "INACTIVE");
                DBQueryManager.Instance.setRevokeStatus(rsHash);
                // The error goes through handleError rather than straight to notifyError, so
                // ES_2003 can be handled separately.
                handleError(result);
            }
        }

        private void handleError(AppRegisterResponse result)
        {
            // On the ES_2003 path both handlers are empty, so this command raises neither
            // completion nor error.
            if (result.ErrorCode == "ES_2003")
            { //Preemptively call entitlement first if revoking a user, since the PO 
                //will not download a new entitlement file if the device has revoked status
                EntitlementP0ErrorHandler poError = new EntitlementP0ErrorHandler();

                poError.CompleteEvent += poError_CompleteEvent;
                poError.ErrorEvent += poError_ErrorEvent;
                poError.execute();
            }
            else
            {
                // The message joins the code and the text with one space; for example, code E1 and
                // message Denied give "E1 Denied".
                notifyError(result.ErrorCode + " " + result.Message);
            }
        }

        void poError_ErrorEvent(string msg)
        {

        }

        void poError_CompleteEvent(object sender, EventArgs e)
        {

        }

        private void doRegister()
        {
            Console.WriteLine("doRegister() $$$$$$$$$$$ ");

            // appState is set to the register action before the request goes out.
            UUIDModel.Instance.appState = UUIDModel.Instance.reg_action;

            StringBuilder baseUrl = new StringBuilder();
            baseUrl.Append(UUIDModel.Instance.serverPath);
            baseUrl.Append(UUIDModel.Instance.apiPath);
            baseUrl.Append(UUIDModel.Instance.reg_action);

            // The third value is the device type id, where verify sends the uuid instead.
            String[] apiValues;
            apiValues = new string[] {UUIDModel.Instance.apiKey,
                                      UUIDModel.Instance.appId,
                                      UUIDModel.Instance.deviceTypeId};

            Console.WriteLine(" :: AppRegiterURL :: " + baseUrl?.ToString() + apiValues);


            AppRegisterResponse registerObj = RESTService.Instance.HttpAppRegister(
                baseUrl.ToString(),
                UUIDModel.Instance.APIsAppRegisterParaName,
                apiValues
            );

            doRegisterResultHandler(registerObj);
        }

        /// <summary>
        /// For a non-null response whose status is neither "1" nor "0", nothing is stored and no
        /// event is raised.
        /// </summary>
        void doRegisterResultHandler(AppRegisterResponse result)
        {
            if (result != null)
            {
                if (result.Status == "1")
                {
                    // The model is updated first, so the hash below and later callers both see the
                    // new uuid and signature.
                    UUIDModel.Instance.uuid = result.UUID;
                    UUIDModel.Instance.signature = result.Signature;

                    Hashtable hash = new Hashtable();
                    hash.Add("AppId", UUIDModel.Instance.appId);
                    hash.Add("Uuid", UUIDModel.Instance.uuid);
                    hash.Add("Signature", UUIDModel.Instance.signature);
                    hash.Add("CreatedDate", result.TimeStamp);
                    hash.Add("EsEndpoint", UUIDModel.Instance.serverPath);
                    hash.Add("RevokeStatus", "ACTIVE");
                    DBQueryManager.Instance.setRevokeStatus(hash);
                    notifyComplete(this, RoutedEventArgs);
                }
                else if (result.Status == "0")
                {
                    // A refused registration stores INACTIVE with whatever uuid and signature the
                    // model already held, then reports only the error code.
                    Hashtable hash = new Hashtable();
                    hash.Add("AppId", UUIDModel.Instance.appId);
                    hash.Add("Uuid", UUIDModel.Instance.uuid);
                    hash.Add("Signature", UUIDModel.Instance.signature);
                    hash.Add("CreatedDate", result.TimeStamp);
                    hash.Add("EsEndpoint", UUIDModel.Instance.serverPath);
                    hash.Add("RevokeStatus", "INACTIVE");
                    DBQueryManager.Instance.setRevokeStatus(hash);
                    notifyError(result.ErrorCode);
                }
            }
            else
            {
                // With no response there is no server timestamp, so CreatedDate is stored as null
                // alongside INACTIVE.
                Hashtable hash = new Hashtable();
                hash.Add("AppId", UUIDModel.Instance.appId);
                hash.Add("Uuid", UUIDModel.Instance.uuid);
                hash.Add("Signature", UUIDModel.Instance.signature);
                hash.Add("CreatedDate", null);
                hash.Add("EsEndpoint", UUIDModel.Instance.serverPath);
                hash.Add("RevokeStatus", "INACTIVE");
                DBQueryManager.Instance.setRevokeStatus(hash);
                notifyError("No response from server");
            }
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }

    }
}

/*
 * Refreshes the Scholar access token by posting the current token and refresh token to the site's
 * tokenRefresh endpoint. When the response status is "200", the new pair is stored in the database
 * row for site_id and user_id and also in OfflineModel. Any other status is logged to the console
 * and the log file. No completion notification is raised.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Model;
using WinOfflineReader.Json;

namespace WinOfflineReader.Commands
{
    class ScholarTokenAPICommand : AbstractCommand
    {

        public string site_id;
        public string user_id;

        public override void execute()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(OfflineModel.Instance.pub_SiteURL);
            sb.Append("/account/v1/tokenRefresh?userData=false");
            
            string[] apiPara = { OfflineModel.Instance.Token, OfflineModel.Instance.RefreshToken };

            // The handler is added on every execute and removed again when its response arrives.
            RESTService.Instance.TokenResponseEvent += resultHandler;
            RESTService.Instance.HttpTokenAPI(sb.ToString(), APIsConstantsScholar.APIsRefreshTokenParaName, apiPara);
        }

        private void resultHandler(TokenParser results)
        {
            // Removing the handler first means each subscription handles exactly one response.
            RESTService.Instance.TokenResponseEvent -= resultHandler;
            if (results.Status == "200")
            {
                // site_id and user_id are used only here, to select which stored row receives the
                // new tokens.
                DBQueryManager.Instance.TokenUpdate(results.Data.Token, results.Data.RefreshToken, site_id, user_id);

                //Scholar Token set in offline model
                OfflineModel.Instance.Token = results.Data.Token;
                OfflineModel.Instance.RefreshToken = results.Data.RefreshToken;
           }
            else
            {
                    // On a non-200 status the stored tokens and the OfflineModel tokens stay
                    // unchanged.
                    Console.WriteLine(results.Error.Message);
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { ":::: Token API Error::::" + results.Error.Message });
                    
            }
          
        }

    }
}

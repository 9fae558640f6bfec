/*
 * Posts the user id, the reader's physical key and two fixed values ("en_IN" and "1") to the
 * getuseraccountinfo endpoint. CompleteEvent is then raised with the parsed response as its
 * sender.
 */
using System;
using System.Linq;
using System.Text;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Json;

namespace WinOfflineReader.Commands
{
    class UserInfoCommand : AbstractCommand
    {
        #region Properties
        public String UID { get; set; }
        #endregion Properties

        public override void execute()
        {
            StringBuilder url = new StringBuilder();
            url.Append(OfflineModel.Instance.pub_SiteURL);
            url.Append("webcall/");
            url.Append("getuseraccountinfo");
            // Values are matched to APIsUserInfoParaNames by position, so their order must follow
            // that list.
            string[] values = { UID, ViewModel.ReaderViewModel.Instance.physicalKey, "en_IN", "1" };
            RESTService.Instance.UserInfoCompletedEvent += new RESTService.UserInfoCompletedEventHandler(resultHandler);
            RESTService.Instance.HttpPostUserInfo(url.ToString(), APIsConstants.APIsUserInfoParaNames, values);
        }
        void resultHandler(UserInfoResponseJParser response)
        {
            // A null response leaves the handler attached and raises nothing, so the caller never
            // gets a completion for that request.
            if (response != null)
            {
                RESTService.Instance.UserInfoCompletedEvent -= new RESTService.UserInfoCompletedEventHandler(resultHandler);
                // The response object, not the command, is passed as sender, and the arguments are
                // null.
                notifyComplete(response, null);
            }
        }
    }
}

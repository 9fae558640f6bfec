/*
 * Sends a pre-entitlement request for one book and user, building the JSON body by hand, and
 * stores the returned entitlement data. The caller fills the public fields and endPointUrl, then
 * calls execute. execute subscribes to RESTService's completion event before posting. The handler
 * unsubscribes on the first reply and raises either completion or an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WinOfflineReader.Services;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using System.Text;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class GetPreEntitlementCommand:AbstractCommand
    {
        public long damsId;
        public string userId;
        public string institutionId;
        public string bookFormat;
        public string apiKey;
        public string siteCode;
        public Boolean loadCompelete;
        public RoutedEventArgs RoutedEventArgs { get; set; }
        public String endPointUrl = "";

        public override void execute()
        {
            Console.WriteLine("GetPreEntitlementCommand :: " + damsId.ToString());
            StringBuilder sb = new StringBuilder();
            sb.Append(endPointUrl);
            // Both value arrays hold six entries and are indexed by position in the name lists, so
            // a name list longer than six throws IndexOutOfRangeException.
            string[] paraame = new string[]{ damsId.ToString(), siteCode, institutionId, userId, bookFormat, "" };
            string[] paravalue = { paraame.ToString(), UUIDModel.Instance.apiKey, ReaderViewModel.Instance.physicalKey, "1", "en_IN", "1" };

            char c = '\u0022';
            StringBuilder sb1 = new StringBuilder();
            string[] APIsPreEntitlement = APIsConstants.APIsPreEntitlementUserDetailsParaName;
            int APIsPreEntitlementLength = APIsPreEntitlement.Length;
            sb1.Append("{");
            // Each pair is written as quoted name, colon, quoted value and comma; the last comma
            // is then dropped, so names a and b with values x and y give {"a":"x","b":"y"}.
            for (int i = 0; i < APIsPreEntitlementLength; i++)
            {
                sb1.Append(c + APIsPreEntitlement[i] + c);
                sb1.Append(":");
                sb1.Append(c+ paraame[i] +c);
                sb1.Append(",");
            }
            sb1.Remove(sb1.Length - 1, 1);
            sb1.Append("}");

            string[] temp = APIsConstants.APIsPreEntitlementParaName;
            int inputPreEntitlementResPara = temp.Length;
            StringBuilder headParm = new StringBuilder();

            headParm.Append("{");
            for (int i = 0; i < inputPreEntitlementResPara; i++)
            {
                headParm.Append(c + temp[i] + c);
                headParm.Append(":");
                // The first outer field takes the user-details object unquoted, as a nested
                // object; the others take quoted values from paravalue at the same index.
                if (i == 0)
                {
                    headParm.Append(sb1.ToString());
                }else
                {
                    headParm.Append(c + paravalue[i] + c);
                }
                headParm.Append(",");
            }
            headParm.Remove(headParm.Length - 1, 1);

            headParm.Append("}");
            Console.WriteLine("HttpPostUserInfo :: " + endPointUrl);
            RESTService.Instance.PreEntitlementCompletedEvent += Instance_PreEntitlementCompletedEvent;
            RESTService.Instance.HttpGetPreEntitlement(endPointUrl, headParm.ToString());
        }

        private void Instance_PreEntitlementCompletedEvent(PreEntitlementParser results)
        {
            // Unsubscribing first means each execute handles only the next reply from the shared
            // singleton service.
            RESTService.Instance.PreEntitlementCompletedEvent -= Instance_PreEntitlementCompletedEvent;
            try { 
                if (results != null)
                {
                    if (results.Status == "1")
                    {
                        // Status "1" is success: the response data is kept as the pre-entitlement
                        // XML string before completion is raised.
                        EntitlementModel.Instance.preEntitleXML = results.Data.ToString();
                        notifyComplete(this, RoutedEventArgs);
                    }
                    else
                    {
                        Console.WriteLine("ErrorCode :: " + results.ErrorCode);
                        // For ES_2008 the branded message is reported only when the publisher
                        // branding matches; with other branding neither completion nor an error is
                        // raised.
                        if (results.ErrorCode == "ES_2008")
                        {
                            if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                            {
                                notifyError(Properties.Resources.TALVOVEX_ES_2008);
                            }
                        }else{
                            notifyError(results.Message);
                        }
                    }
                }
            }catch(Exception e)
            {
                Console.WriteLine("Message :-63-: " + e.ToString());
            }
        }
    }
}

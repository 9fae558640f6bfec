/*
 * Holds, for one account id, a string setting for each of nine platform and device kinds, one
 * property each, with no defaults or checks.
 */
using System.Web;
using WinOfflineReader.Properties;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace WinOfflineReader.Model
{
    public class SupportedPlatformModel
    {
        public SupportedPlatformModel()
        {
        }

        public string accountId { get; set; }

        public string ws_tablet { get; set; }

        public string ws_phone { get; set; }

        public string an_tablet { get; set; }

        public string an_phone { get; set; }

        public string ap_tablet { get; set; }

        /// <summary>
        /// The properties are not grouped by prefix; ws_desktop sits between ap_tablet and
        /// ap_phone, and reflection over the type returns them in that order.
        /// </summary>
        public string ws_desktop { get; set; }

        public string ap_phone { get; set; }

        public string lx_desktop { get; set; }

        public string ap_desktop { get; set; }
    }
}

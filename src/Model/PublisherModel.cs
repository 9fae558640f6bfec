/*
 * Holds one publisher account: its id, name, description, logo and portal addresses, category id
 * and an enable string. Opacity and tickVisibility are display values, so a list can bind to them
 * directly.
 */
using System.Web;
using WinOfflineReader.Properties;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Security.Policy;

namespace WinOfflineReader.Model
{
    public class PublisherModel
    {
        public PublisherModel()
        {
        }
        public string accountId { get; set; }

        public string accountName { get; set; }

        public string description { get; set; }

        public string logoUrl { get; set; }

        public string portalUrl { get; set; }

        public string categoryId { get; set; }

        /// <summary>
        /// enable is a string, not a bool, so checks compare its text.
        /// </summary>
        public string enable { get; set; }

        public double Opacity { get; set; }

        public Visibility tickVisibility { get; set; } 
    }
}

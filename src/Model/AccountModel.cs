/*
 * Holds one account's details as plain settable properties with no logic of its own. These cover
 * identity and name fields, site and publisher details, book counts, and the status and message
 * text from authentication and sync. Nothing is validated or defaulted, so every string starts
 * null and every number starts at zero until a caller assigns it.
 */
using System;
using System.Web;
using WinOfflineReader.Properties;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;

namespace WinOfflineReader.Model
{
    public class AccountModel
    {
        public AccountModel()
        {

        }

        public string auth_message { get; set; }

        public string auth_status { get; set; }

        /// <summary>
        /// created_date is an unsigned integer, while last_auth_date, last_sync_date and
        /// modified_date are strings, so dates are held here in two different forms.
        /// </summary>
        public uint created_date { get; set; }

        public string downloaded_num_books { get; set; }

        public int encryption_id { get; set; }

        public string firstname { get; set; }

        public string last_auth_date { get; set; }

        public string lastname { get; set; }

        public string last_sync_date { get; set; }

        public string modified_date { get; set; }

        public int num_books { get; set; }

        public string subscript { get; set; }

        public string password { get; set; }

        public int publisher_id { get; set; }

        public string publishername { get; set; }

        public string site_description { get; set; }

        public Int64 site_id { get; set; }

        public string site_logo { get; set; }

        public string site_status { get; set; }

        public string site_title { get; set; }

        public string site_url { get; set; }

        public string sync_message { get; set; }

        public string sync_status { get; set; }

        public int user_id { get; set; }

        public string Institution_id { get; set; }

        public string username { get; set; }

        public string usertype { get; set; }

    }


}

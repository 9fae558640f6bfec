/*
 * A flat, mutable record of one book's catalog, download, reading and site data. It has an empty
 * constructor and only auto-properties, so every member holds its type default (null strings, zero
 * numbers, false flags) until a caller sets it. It has no validation or behaviour of its own. The
 * System.Windows.Media import is there for the Brush property, which places a WPF UI object inside
 * the record.
 */
using System.Windows.Media;

namespace WinOfflineReader.Model
{
    public class BSBookModel
    {
        public BSBookModel()
        {
           
        }
        public string dams_id { get; set; }
        /// <summary>
        /// site_id is a long, while AddShelfBookModel.siteId is an int, so copying it across needs
        /// an explicit cast, which wraps in an unchecked context for values above int.MaxValue.
        /// </summary>
        public long site_id { get; set; }
        public string publishername { get; set; }
        public int product_id { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string small_desc { get; set; }
        public string main_desc { get; set; }
        /// <summary>
        /// published_date and published_date_str are separate properties, and nothing here keeps
        /// them in step.
        /// </summary>
        public int published_date { get; set; }
        public string published_date_str { get; set; }
        public string edition { get; set; }
        public long ISBN10 { get; set; }
        public long ISBN13 { get; set; }
        public int no_of_pages { get; set; }
        public string bookimage { get; set; }
        public string imageUrl { get; set; }
        /// <summary>
        /// download_date and expiry_date are longs, while the other date-like fields are ints;
        /// nothing here converts between the two.
        /// </summary>
        public long download_date { get; set; }
        public int updated_date { get; set; }
        public int site_rating_summary { get; set; }
        public double download_percent { get; set; }
        public double image_opacity { get; set; }
        public string download_status { get; set; }
        public string download_site_status { get; set; }
        public int lastread_date { get; set; }
        public int lastread_page { get; set; }
        public string encryption_version { get; set; }
        public int subscription_start_date { get; set; }
        public int subscription_end_date { get; set; }
        public string filesize { get; set; }
        public long expiry_date { get; set; }
        public string swfpath { get; set; }
        public string tocpath { get; set; }
        public string md5_value { get; set; }
        public string user_id { get; set; }
        public string username { get; set; }
        public string flag { get; set; }
        /// <summary>
        /// deleteflag and delete_flag are two distinct properties, so setting one leaves the other
        /// unchanged.
        /// </summary>
        public string deleteflag { get; set; }

        /// <summary>
        /// pauseDownload is only a stored flag; the record itself starts or stops nothing.
        /// </summary>
        public bool pauseDownload { get; set; }
        public bool cp { get; set; }

        public string decryption_key { get; set; }
        public string delete_flag { get; set; }
        public string fileformat { get; set; }
        public string institution_id { get; set; }
        public string site_url { get; set; }
        public string applyrule { get; set; }
        public int recent_date { get; set; }
        public string author_name { get; set; }
        public string author_disp_type { get; set; }
        public string expiry { get; set; }
        public string status { get; set; }
        public string imgBookType { get; set; }
        public bool listExpanded { get; set; }
        public string readerStatus { get; set; }
        /// <summary>
        /// A WPF Brush is bound to the thread that created it unless it is frozen, so a record
        /// carrying one should be filled and read on that thread.
        /// </summary>
        public Brush foreground { get; set; }
        public string mediaCoverPage { get; set; }
        public string xmlPath { get; set; }
        public int read_count { get; set; }
        public string filepath { get; set; }
        public string bk { get; set; }
        public string isVideoBook { get; set; }
        public string accessiabilityText { get; set; }
        public int accessSelectedIndex { get; set; }
        public string preentitlementfileURL { get; set; }
        public string apikey { get; set; }
        public string institutionName { get; set; }
        public string entitlementEndPoint { get; set; }
        public string portalSecEndPoint { get; set; }
        public string deleteContent { get; set; }
        public string deleteUserPersonalization { get; set; }
        public string siteCode { get; set; }

        public string insightsSiteId { get; set; }
        public string insightTenantId { get; set; }
        public string product_url { get; set; }
    }
}

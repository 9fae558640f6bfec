using System;
using System.Data;
using WinOfflineReader.Commands;

namespace WinOfflineReader.Managers
{
    /// <summary>
    /// Starts a DownloadPublisherLogoCommand for each site row (site_id, site_logo); each
    /// command records its logo in ioffline_sites_master when the file is in.
    /// </summary>
    class PublisherLogoDownloadManager
    {
        private static PublisherLogoDownloadManager _instance;
        public static PublisherLogoDownloadManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PublisherLogoDownloadManager();
                }
                return _instance;
            }
        }

        public void addMultiple(ref DataTable sites)
        {
            foreach (DataRow row in sites.Rows)
            {
                DownloadPublisherLogoCommand logoCmd = new DownloadPublisherLogoCommand(
                    Convert.ToInt32(row["site_id"].ToString()),
                    row["site_logo"].ToString());
                logoCmd.execute();
            }
        }
    }
}

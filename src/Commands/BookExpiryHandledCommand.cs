using System;
using System.IO;
using System.Linq;
using WinOfflineReader.Model;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Used when an expired book is valid again: execute() looks for the book's downloaded files
    /// under Documents/&lt;ApplicationFolder&gt;/&lt;site&gt;/&lt;user&gt;/&lt;book&gt;, where DownloadBookCommand
    /// puts them, and sets BookExist. DBQueryManager.bsUpdateStatus then marks the book complete
    /// when they are there and ready to download when they are not.
    /// </summary>
    class BookExpiryHandledCommand : AbstractCommand
    {
        private string dams_id;
        private long site_id;
        private string user_id;

        public bool BookExist = false;

        public BookExpiryHandledCommand(string damsId, long siteId, string userId)
        {
            dams_id = damsId;
            site_id = siteId;
            user_id = userId;
        }

        /// <summary>
        /// An empty book folder counts as missing: DownloadBookCommand creates the folder before
        /// the download starts.
        /// </summary>
        public override void execute()
        {
            string bookPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\" + site_id.ToString() + "\\" + user_id + "\\" + dams_id;
            BookExist = Directory.Exists(bookPath) && Directory.EnumerateFileSystemEntries(bookPath).Any();
        }
    }
}

using System;
using System.Data;
using WinOfflineReader.Commands;

namespace WinOfflineReader.Managers
{
    /// <summary>
    /// Starts a DownloadThumbnailsCommand for each bookshelf row (dams_id, site_id,
    /// bookthumbnailimage, user_id) and reports each cover as it is done, with the file it was
    /// saved to.
    /// </summary>
    class ThumbnailDownloadManager
    {
        public delegate void thumbCompleted(string dams_id, string thumbFile);
        public event thumbCompleted thumbCompletedEvent;

        public void addMultiple(DataTable books)
        {
            foreach (DataRow row in books.Rows)
            {
                DownloadThumbnailsCommand thumbCmd = new DownloadThumbnailsCommand(
                    Convert.ToInt32(row["dams_id"].ToString()),
                    Convert.ToInt32(row["site_id"].ToString()),
                    row["bookthumbnailimage"].ToString(),
                    row["user_id"].ToString());
                thumbCmd.CompleteEvent += thumbCmd_CompleteEvent;
                thumbCmd.execute();
            }
        }

        private void thumbCmd_CompleteEvent(object sender, EventArgs e)
        {
            DownloadThumbnailsCommand thumbCmd = sender as DownloadThumbnailsCommand;
            if (thumbCompletedEvent != null)
            {
                thumbCompletedEvent(thumbCmd.dams_id.ToString(), thumbCmd.SaveTo);
            }
        }
    }
}

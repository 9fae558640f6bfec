using WinOfflineReader.Managers;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Reads the stored decryption key of one book for one user on one site. Callers set the three
    /// ids, then call execute(), which returns the key as stored, or "" when there is no such row.
    /// </summary>
    public class GetBookKeyCommand
    {
        public string dams_id, site_id, user_id;

        public GetBookKeyCommand()
        {
        }

        public string execute()
        {
            return DBQueryManager.Instance.bsGetBookKey(dams_id, site_id, user_id);
        }
    }
}

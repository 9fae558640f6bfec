using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Sets the clock record (OfflineModel.clockRecentTime, stored in
    /// ioffline_systemtime_tracker) from the timestamps that server replies carry. The server
    /// time replaces the stored time whether it is earlier or later.
    /// </summary>
    public class DateCheckOnline
    {
        private static DateCheckOnline _instance;
        public static DateCheckOnline Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DateCheckOnline();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Loads the stored server time into OfflineModel.clockRecentTime.
        /// </summary>
        public long getSeverTime()
        {
            OfflineModel.Instance.clockRecentTime = DBQueryManager.Instance.systemTimeGet();
            return OfflineModel.Instance.clockRecentTime;
        }

        public void systemTimeUpdate(long serverTime)
        {
            DBQueryManager.Instance.systemTimeUpdate(serverTime);
            OfflineModel.Instance.clockRecentTime = serverTime;
        }
    }
}

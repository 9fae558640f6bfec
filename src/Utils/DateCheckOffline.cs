using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Keeps the clock record (OfflineModel.clockRecentTime, stored in
    /// ioffline_systemtime_tracker) from the local clock. The record only moves forward, so a
    /// clock set back stays behind it and fails the expiry and clock checks that read it.
    /// </summary>
    public class DateCheckOffline
    {
        private static DateCheckOffline _instance;
        public static DateCheckOffline Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DateCheckOffline();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Loads the stored time into OfflineModel.clockRecentTime (0 when none is stored).
        /// </summary>
        public long getAppRecentTime()
        {
            OfflineModel.Instance.clockRecentTime = DBQueryManager.Instance.systemTimeGet();
            return OfflineModel.Instance.clockRecentTime;
        }

        /// <summary>
        /// Stores localTime when it is later than the stored time; either way clockRecentTime is
        /// left at the later of the two.
        /// </summary>
        public void updateLocalTime(long localTime)
        {
            long recorded = DBQueryManager.Instance.systemTimeGet();
            if (localTime > recorded)
            {
                DBQueryManager.Instance.systemTimeUpdate(localTime);
                recorded = localTime;
            }
            OfflineModel.Instance.clockRecentTime = recorded;
        }
    }
}

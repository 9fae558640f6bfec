using System.Threading;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// The lock shared by the code that must not run its database work at the same time as
    /// other such code. It is a semaphore so that it can be held across an await (see
    /// AsyncLock).
    /// </summary>
    public class DbLock
    {
        private static DbLock _instance;
        public static DbLock Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DbLock();
                }
                return _instance;
            }
        }

        public SemaphoreSlim LockObject { get; } = new SemaphoreSlim(1, 1);
    }
}

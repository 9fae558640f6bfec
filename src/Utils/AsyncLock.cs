using System;
using System.Threading;
using System.Threading.Tasks;

namespace WinOfflineReader.Utils
{
    public static class AsyncLock
    {
        /// <summary>
        /// Waits for the lock without blocking the thread, runs the action and releases the lock
        /// when the action's task ends, also when it throws. The action goes on in the caller's
        /// context (on the UI thread for a UI caller).
        /// </summary>
        public static async Task RunWithAsyncLockAsync(SemaphoreSlim lockObject, Func<Task> action)
        {
            await lockObject.WaitAsync();
            try
            {
                await action();
            }
            finally
            {
                lockObject.Release();
            }
        }
    }
}

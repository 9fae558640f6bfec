using System;
using System.IO;
using WinOfflineReader.Model;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Appends a time-stamped line to the application log file (OfflineModel.LogFile). A failure
    /// to write is ignored, so logging never throws into the caller.
    /// </summary>
    public static class LogUtil
    {
        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message });
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Returns the full path of an "ipcc" folder in the system temp directory, creating it when
 * missing; the same path comes back on every call.
 */
using System.IO;

namespace WinOfflineReader.Utils
{
    static class RandomDirectory
    {
        public static string createRandomDirectory()
        {
            string sysTemp = Path.GetTempPath();
            DirectoryInfo di = new DirectoryInfo(sysTemp + Path.DirectorySeparatorChar + "ipcc");
            if (!Directory.Exists(di.FullName))
            {
                //Create a sub-folder containing our files
                Directory.CreateDirectory(di.FullName);
            }
            return di.FullName;
        }
    }
}

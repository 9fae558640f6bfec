/*
 * Builds a short key string from the first processor's WMI processorID and the string form of
 * DateConversion.Instance.convertDate(null).
 */
using System.Management;

namespace WinOfflineReader.Utils
{
    static class NIKey
    {
        public static string GenerateKey()
        {
            string processorId = string.Empty;
            string key = string.Empty;


            ManagementClass managementClass = new ManagementClass("win32_processor");

            ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();

            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                if (processorId == "")
                {
                    // The break means only the first processor instance is read; a null
                    // processorID value makes ToString throw.
                    processorId = managementObject.Properties["processorID"].Value.ToString();
                    break;
                }
            }

            // An ID of five or fewer characters is replaced by "DIGIT", and a longer one is cut to
            // its first five, so the prefix is always five characters.
            processorId = (processorId.Length > 5 ? processorId.Substring(0, 5) : "DIGIT");

            string temp = (DateConversion.Instance.convertDate(null).ToString());

            // Keeps the last three characters, so a date string ending in "123" adds "123"; a
            // string of two characters or fewer is used whole.
            string temp2 = (temp.Length > 2 ? temp.Substring(temp.Length - 3, 3) : temp);

            key = processorId + temp2;
            return key;
        }
    }
}

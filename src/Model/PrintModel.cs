/*
 * Keeps one shared print state for a book: watermark options, page range settings, and counts and
 * lists of printed and printable pages. It also stores a set of per-user print properties as JSON
 * in the application settings. Both property methods go through Settings.Default.printUserInfo, so
 * a dictionary saved in one run can be read back in a later one.
 */
using System.Collections.Generic;
using WinOfflineReader.Properties;
using Newtonsoft.Json;

namespace WinOfflineReader.Model
{
    public class PrintModel
    {
        /// <summary>
        /// Created on the first read of Instance and shared after that.
        /// </summary>
        private static PrintModel _instance = null;
        public static PrintModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PrintModel();
                }
                return _instance;
            }
        }
        public bool watermarkImage { get; set; }
        public string watermarkImageName { get; set; }
        public string watermarkImagePosition { get; set; }
        public string bookid { get; set; }
        public string userId { get; set; }
        public bool printEnabled { get; set; }
        public bool watermarkText { get; set; }
        public string watermarkTextSource { get; set; }
        public string watermarkTextPosition { get; set; }
        public string pageRangeType { get; set; }
        public string pageRange { get; set; }
        /// <summary>
        /// The page lists start null, because nothing here creates them; a caller must assign a
        /// List before adding pages.
        /// </summary>
        public List<int> userPrintedPageArray { get; set; }
        public List<int> userUpdatedPageArray { get; set; }
        public int userPrintedPage { get; set; }
        public int userPrintablePages { get; set; }
        public int startPage { get; set; }
        public int endPage { get; set; }
        /// <summary>
        /// Deserializes the JSON text written by setPrintUserProperties into a string-to-string
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> getPrintUserProperties()
        {
            string jsonString = Settings.Default.printUserInfo;
            Dictionary<string, string> value = new Dictionary<string, string>();
            value = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
            return value;
        }
        /// <summary>
        /// Serializes the dictionary and calls Save straight away, so the value is persisted
        /// without any later save of the settings.
        /// </summary>
        public void setPrintUserProperties(Dictionary<string, string> val)
        {
            Settings.Default.printUserInfo = JsonConvert.SerializeObject(val);
            Settings.Default.Save();
        }
        public int totalBookPages { get; set; }

    }
}

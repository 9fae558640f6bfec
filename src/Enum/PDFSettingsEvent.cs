/*
 * Fixed set of PDF settings actions, one get, one add and four updates, each a shared static
 * instance carried by its Value string.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// PDFSettingsCommand actions.
    /// </summary>
    public class PDFSettingsEvent
    {
        public static readonly PDFSettingsEvent GETSETTINGS = new PDFSettingsEvent("GetSettings");
        public static readonly PDFSettingsEvent ADDSETTINGS = new PDFSettingsEvent("AddSettings");
        /// <summary>
        /// UpdateView is no substring of UpdatePageView, as Page sits between its words, so a
        /// Contains test keeps them apart.
        /// </summary>
        public static readonly PDFSettingsEvent UPDATEBRIGHTNESS = new PDFSettingsEvent("UpdateBrightness");
        public static readonly PDFSettingsEvent UPDATEVIEW = new PDFSettingsEvent("UpdateView");
        public static readonly PDFSettingsEvent UPDATECOVER = new PDFSettingsEvent("UpdateCover");
        public static readonly PDFSettingsEvent UPDATEPAGEVIEW = new PDFSettingsEvent("UpdatePageView");

        private PDFSettingsEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Three actions on a book's media, add, get and update status, as shared static instances carried
 * by their Value strings; no others can be made.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// ePubMediaCommand actions.
    /// </summary>
    public class ePubMediaEvents
    {
        public static readonly ePubMediaEvents addMedia = new ePubMediaEvents("AddMedia");
        public static readonly ePubMediaEvents getMedia = new ePubMediaEvents("GetMedia");
        public static readonly ePubMediaEvents updateStatus = new ePubMediaEvents("UpdateStatus");

        private ePubMediaEvents(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

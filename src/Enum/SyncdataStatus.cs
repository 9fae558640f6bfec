namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Sync state of a bookmark, highlight or note, stored in the dataStatus columns: off is local and
    /// unsent, on is synced, update and delete wait to be sent.
    /// </summary>
    public class SyncdataStatus
    {
        public static readonly SyncdataStatus OFF = new SyncdataStatus("off");
        public static readonly SyncdataStatus ON = new SyncdataStatus("on");
        public static readonly SyncdataStatus UPDATE = new SyncdataStatus("update");
        public static readonly SyncdataStatus DELETE = new SyncdataStatus("delete");

        private SyncdataStatus(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

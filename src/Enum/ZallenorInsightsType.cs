namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Usage events sent to the insight stream (event_type) and kept in zallenor_Insight.event_name;
    /// ONLINE_SYNC and OFFLINE_SYNC mark its server_synced column, whose default is OFFLINE.
    /// </summary>
    public class ZallenorInsightsType
    {
        public static readonly ZallenorInsightsType BOOKREAD = new ZallenorInsightsType("BookRead");
        public static readonly ZallenorInsightsType DOWNLOADCOMPLETE = new ZallenorInsightsType("DownloadComplete");
        public static readonly ZallenorInsightsType ONLINE_SYNC = new ZallenorInsightsType("ONLINE");
        public static readonly ZallenorInsightsType OFFLINE_SYNC = new ZallenorInsightsType("OFFLINE");

        private ZallenorInsightsType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

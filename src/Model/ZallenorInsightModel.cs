namespace WinOfflineReader.Model
{
    /// <summary>
    /// One usage event for the Zallenor stream, as ZallenorInsightCommand sends it and the
    /// zallenor_Insight table queues it. severSynced holds the ZallenorInsightsType sync flag.
    /// </summary>
    public class ZallenorInsightModel
    {
        public string damsId { get; set; }

        public long siteId { get; set; }

        public string userId { get; set; }

        public string event_type { get; set; }

        public long eventTime { get; set; }

        public string severSynced { get; set; }

        public string insight_SiteId { get; set; }

        public string tenantId { get; set; }

        public string fileFormat { get; set; }

        public string isbn { get; set; }

        public string fileSize { get; set; }
    }
}

namespace WinOfflineReader.Model
{
    /// <summary>
    /// One reading-analytics event for the Scholar stream, as ScholarInsightCommand sends it and
    /// the Scholar_Insight table queues it. SeverSynced holds the ScholarInsightType sync flag.
    /// </summary>
    public class ScholarInsightModel
    {
        public string DamsId { get; set; }

        public long SiteId { get; set; }

        public string UserId { get; set; }

        public string Event_type { get; set; }

        public long EventTime { get; set; }

        public string SeverSynced { get; set; }

        public string Insight_SiteId { get; set; }

        public string TenantId { get; set; }

        public string FileFormat { get; set; }

        public string Isbn { get; set; }

        public string UserType { get; set; }

        public string PublishDate { get; set; }

        public string InstitutionId { get; set; }

        public string ChapterTitle { get; set; }

        public string SectitonTitle { get; set; }

        public string PageNumber { get; set; }

        public string PageDiplayNumber { get; set; }

        public string MetricType { get; set; }

        public string SearchKeyword { get; set; }

        public string AppUUID { get; set; }

        public string SessionID { get; set; }

        public string ChapterCount { get; set; }
    }
}

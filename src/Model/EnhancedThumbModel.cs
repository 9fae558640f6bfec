namespace WinOfflineReader.Model
{
    /// <summary>
    /// One thumb of the enhanced media list: a media element together with the nav point that
    /// holds it.
    /// </summary>
    public class EnhancedThumbModel
    {
        public string ID { get; set; }

        public string MediaId { get; set; }

        public string Title { get; set; }

        public string Desc { get; set; }

        public string Href { get; set; }

        public string Src { get; set; }

        public string ThumbSrc { get; set; }

        public string MediaType { get; set; }

        public string OpfId { get; set; }

        public string ParentId { get; set; }

        public string Source { get; set; }

        public int Index { get; set; }

        public int Level { get; set; }

        public int LevelUpIndex { get; set; }

        public int Order { get; set; }
    }
}

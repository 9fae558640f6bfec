namespace WinOfflineReader.Epub
{
    /// <summary>
    /// One media file of an enhanced TOC mediaPoint, as AdvParser reads it: the mediaPoint's id,
    /// title, order and href, the mediaPath's src and thumbSrc, the media type and the desc text.
    /// </summary>
    public class AdvMediaPoint
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public string Order { get; set; }

        public string Href { get; set; }

        public string Src { get; set; }

        public string ThumbSrc { get; set; }

        public string MediaType { get; set; }

        public string Desc { get; set; }
    }
}

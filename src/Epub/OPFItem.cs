namespace WinOfflineReader.Epub
{
    /// <summary>
    /// One spine entry of the book: the manifest id, the chapter file on disk and the href as the
    /// OPF gives it.
    /// </summary>
    class OPFItem
    {
        /// <summary>
        /// The manifest id the spine itemref points at; the key of the chapter in DictChapters.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Full path of the chapter file on disk. Its folder is the base the page loads against.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The href relative to the OPF, as written in the manifest; TOC sources are matched
        /// against it.
        /// </summary>
        public string rawSource { get; set; }

        public OPFItem(string id, string fullPath, string href)
        {
            ID = id;
            Source = fullPath;
            rawSource = href;
        }
    }
}

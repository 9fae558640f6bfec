using System.Collections.Generic;

namespace WinOfflineReader.Epub
{
    /// <summary>
    /// One table of contents entry. The parsers fill it from the ncx, nav or adv file (or the
    /// fixed-layout JSON); formatted lists hang the deeper entries under TOC.
    /// </summary>
    public class NavPoint
    {
        /// <summary>
        /// Left null until a parser sets it; NavParser and NcxParser skip entries whose ID is null.
        /// </summary>
        public string ID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The target href, with its #fragment when the parser keeps one.
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// ID of the spine item the entry points into.
        /// </summary>
        public string OpfId { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Depth in the TOC, 1 for top-level entries.
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 1-based number of the top-level entry this one belongs to.
        /// </summary>
        public int LevelUpIndex { get; set; }
        /// <summary>
        /// Position in the flat list the tree was built from.
        /// </summary>
        public int Index { get; set; }
        public string ParentId { get; set; }
        public string CoverArtPath { get; set; }
        /// <summary>
        /// The formatters point it at the entry itself.
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// Child entries; starts empty so the formatters can Add to it.
        /// </summary>
        public List<NavPoint> TOC { get; set; } = new List<NavPoint>();
        /// <summary>
        /// Media of an adv entry; null unless the entry has media.
        /// </summary>
        public List<AdvMediaPoint> MElement { get; set; }
        public bool MediaExist { get; set; }
    }
}

/*
 * Describes the nested JSON shape of an EPUB bookmark. The root holds the bookmark object, which
 * carries ids, the page number and timestamps. That object holds a "data" object that places the
 * mark within the spine, and "data" in turn holds the contents entry under "chapterDetails". Only
 * members marked DataMember are read or written.
 */
using System;
using System.Runtime.Serialization;

namespace WinOfflineReader.Model
{
    /// <summary>
    /// An EPUB bookmark as posted to reader/v1/bookmarks, the EPUB counterpart of
    /// Utils.PdfBookMarkObject. The Name values are the JSON keys exchanged with the server.
    /// </summary>
    [DataContract]
    public class EpubBookmarkRoot
    {
        /// <summary>
        /// Renaming a C# property leaves the exchanged JSON unchanged; editing a Name changes the
        /// key the server sees.
        /// </summary>
        [DataMember(Name = "bookmark")]
        public ScholarEpubBookmark Bookmark { get; set; }
    }

    [DataContract]
    public class ScholarEpubBookmark
    {
        [DataMember(Name = "tenantId")]
        public int TenantId { get; set; }
        [DataMember(Name = "userId")]
        public int UserId { get; set; }
        [DataMember(Name = "productId")]
        public int ProductId { get; set; }
        [DataMember(Name = "format")]
        public string Format { get; set; }
        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }
        [DataMember(Name = "type")]
        public string Type { get; set; }
        [DataMember(Name = "createdTime")]
        public DateTimeOffset CreatedTime { get; set; }
        [DataMember(Name = "updatedTime")]
        public DateTimeOffset UpdatedTime { get; set; }
        [DataMember(Name = "data")]
        public EpubBookmarkData Data { get; set; }
    }

    [DataContract]
    public class EpubBookmarkData
    {
        /// <summary>
        /// With spineItemPageIndex, this locates the mark as a page within one spine item.
        /// </summary>
        [DataMember(Name = "spineItemIndex")]
        public int SpineItemIndex { get; set; }
        [DataMember(Name = "spineItemPageIndex")]
        public int SpineItemPageIndex { get; set; }
        [DataMember(Name = "idref")]
        public string Idref { get; set; }
        [DataMember(Name = "chapTitle")]
        public string ChapTitle { get; set; }
        [DataMember(Name = "actBkmark")]
        public string ActBkmark { get; set; }
        /// <summary>
        /// This "type" is a separate key from the bookmark's own "type" one level up.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }
        [DataMember(Name = "chapterDetails")]
        public EpubChapterDetails ChapterDetails { get; set; }
    }

    [DataContract]
    public class EpubChapterDetails
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
        [DataMember(Name = "navLabel")]
        public string NavLabel { get; set; }
        /// <summary>
        /// playOrder is typed as a string, so its value is written as a JSON string even when it
        /// holds a number.
        /// </summary>
        [DataMember(Name = "playOrder")]
        public string PlayOrder { get; set; }
        [DataMember(Name = "src")]
        public string Src { get; set; }
    }
}

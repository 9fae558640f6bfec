using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Reply of the reader highlights list (reader/v1/highlights). Status is 200 and Error null on
    /// success. It holds PDF and EPUB annotations alike.
    /// </summary>
    [DataContract]
    public class AnnotationRootObject
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "error")]
        public object Error { get; set; }

        [DataMember(Name = "data")]
        public AnnotationRootData Data { get; set; }
    }

    [DataContract]
    public class AnnotationRootData
    {
        [DataMember(Name = "highlights")]
        public List<JSONAnnotationResponse> HighlightsList { get; set; }

        [DataMember(Name = "pagination")]
        public AnnotationPagination Pagination { get; set; }
    }

    /// <summary>
    /// SyncCommand reads PageNumber as the number of pages (it fetches the next page while it is
    /// larger than the last page fetched), so it takes the reply's "totalPages", as in the
    /// catalogue's pagination (DataParameters_Pagination).
    /// </summary>
    [DataContract]
    public class AnnotationPagination
    {
        [DataMember(Name = "totalPages")]
        public int PageNumber { get; set; }
    }

    /// <summary>
    /// One saved annotation, with the keys the highlight payloads are posted under.
    /// </summary>
    [DataContract]
    public class JSONAnnotationResponse
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "userId")]
        public int UserId { get; set; }

        [DataMember(Name = "productId")]
        public int ProductId { get; set; }

        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }

        [DataMember(Name = "createdTime")]
        public string CreatedTime { get; set; }

        [DataMember(Name = "data")]
        public JSONAnnotationData HighlightData { get; set; }
    }

    /// <summary>
    /// The annotation's own data. A PDF annotation carries xfdx, annotationType and note; an EPUB
    /// one carries the note fields that Note posts.
    /// </summary>
    [DataContract]
    public class JSONAnnotationData
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "annotationType")]
        public string AnnotationType { get; set; }

        [DataMember(Name = "xfdx")]
        public string XFDX { get; set; }

        [DataMember(Name = "highlightText")]
        public string HighlightText { get; set; }

        [DataMember(Name = "note")]
        public string Notes { get; set; }

        [DataMember(Name = "noteContent")]
        public string NoteContent { get; set; }

        /// <summary>
        /// Sent either as a colour name ("colorbx_...") or as an object with R, G and B; read as
        /// the matching hex code.
        /// </summary>
        [DataMember(Name = "noteColor")]
        [JsonConverter(typeof(AnnotationColourConverter))]
        public string NoteColor { get; set; }

        [DataMember(Name = "pageIndex")]
        public int PageIndex { get; set; }

        [DataMember(Name = "idref")]
        public string Idref { get; set; }

        [DataMember(Name = "noteXpath")]
        public List<string> NoteXpath { get; set; }
    }

    /// <summary>
    /// Reply of the reader bookmarks list (reader/v1/bookmarks). status is 200 and error null on
    /// success.
    /// </summary>
    [DataContract]
    public class BookmarkRootObject
    {
        [DataMember(Name = "status")]
        public int status { get; set; }

        [DataMember(Name = "error")]
        public object error { get; set; }

        [DataMember(Name = "data")]
        public BookmarkRootData data { get; set; }
    }

    [DataContract]
    public class BookmarkRootData
    {
        [DataMember(Name = "bookmarks")]
        public List<JsonEpubBookmarkParser> bookmarks { get; set; }

        [DataMember(Name = "pagination")]
        public AnnotationPagination Pagination { get; set; }
    }

    /// <summary>
    /// One saved bookmark, with the keys the bookmark payloads are posted under: the JSON "id"
    /// maps to ServerId and "pageNumber" to PageIndex.
    /// </summary>
    [DataContract]
    public class JsonEpubBookmarkParser
    {
        [DataMember(Name = "id")]
        public int ServerId { get; set; }

        [DataMember(Name = "userId")]
        public int UserId { get; set; }

        [DataMember(Name = "productId")]
        public int ProductId { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "pageNumber")]
        public int PageIndex { get; set; }

        [DataMember(Name = "createdTime")]
        public DateTimeOffset CreatedTime { get; set; }

        [DataMember(Name = "data")]
        public JsonEpubBookmarkData BookmarkData { get; set; }
    }

    [DataContract]
    public class JsonEpubBookmarkData
    {
        [DataMember(Name = "actBkmark")]
        public string ActBkmark { get; set; }

        [DataMember(Name = "idref")]
        public string Idref { get; set; }

        [DataMember(Name = "chapTitle")]
        public string ChapTitle { get; set; }
    }

    /// <summary>
    /// An EPUB highlight or note as posted to reader/v1/highlights.
    /// </summary>
    [DataContract]
    public class RootObject
    {
        [DataMember(Name = "highlight")]
        public NoteModel Highlight { get; set; }
    }

    [DataContract]
    public class NoteModel
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "userId")]
        public int UserId { get; set; }

        [DataMember(Name = "productId")]
        public int ProductId { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "data")]
        public Note NoteData { get; set; }
    }

    [DataContract]
    public class Note
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "noteColor")]
        public string NoteColor { get; set; }

        [DataMember(Name = "highlightText")]
        public string HighlightText { get; set; }

        [DataMember(Name = "noteContent")]
        public string NoteContent { get; set; }

        [DataMember(Name = "pageIndex")]
        public int PageIndex { get; set; }

        [DataMember(Name = "idref")]
        public string Idref { get; set; }

        [DataMember(Name = "noteXpath")]
        public List<string> NoteXpath { get; set; }

        [DataMember(Name = "createdDate")]
        public string CreatedDate { get; set; }

        [DataMember(Name = "updatedDate")]
        public string UpdatedDate { get; set; }
    }
}

/*
 * Serialization contracts for bookmark data: a root with a status code, an error of any shape and
 * a data wrapper around the payload, plus a separate object holding the payload directly under
 * "bookmark".
 */
using System.Runtime.Serialization;

namespace WinOfflineReader.Utils
{
    [DataContract]
    public class PdfBookmarkRoot
    {
        [DataMember(Name = "status")]
        public int status { get; set; }
        [DataMember(Name = "error")]
        public object error { get; set; }
        [DataMember(Name = "data")]
        public BookmarkData data { get; set; }
    }

    [DataContract]
    public class PdfBookMarkObject
    {
        [DataMember(Name = "bookmark")]
        public PdfBookmarkPayload Bookmark { get; set; }
    }
}

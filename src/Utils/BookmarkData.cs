/*
 * Serialization contract holding one bookmark payload under the member name "bookmark".
 */
using System.Runtime.Serialization;

namespace WinOfflineReader.Utils
{
    [DataContract]
    public class BookmarkData
    {
        [DataMember(Name = "bookmark")]
        public PdfBookmarkPayload Bookmark { get; set; }
    }
}

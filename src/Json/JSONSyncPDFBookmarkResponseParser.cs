/*
 * Data contracts for the reply to a PDF bookmark sync. The "s"/"e" envelope wraps "data", which
 * holds a uid, a message and a "result" object whose insert, update and delete outcomes are
 * untyped.
 */
namespace WinOfflineReader.Json
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using System.Runtime.Serialization.Json;

    [DataContract()]
    public class SyncPDFBookmarkResponseParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue=false)]
        public SyncPDFBookmarkResponseData Data { get; set; }
    }

    [DataContract()]
    public class SyncPDFBookmarkResponseData
    {
        [DataMember(Name = "uid")]
        public string uid { get; set; }

        [DataMember(Name = "message")]
        public string message { get; set; }

        /// <summary>
        /// The outcomes sit one level deeper than in the EPUB replies: under data.result rather
        /// than directly under data.
        /// </summary>
        [DataMember(Name = "result")]
        public SyncPDFBookmarkResponseResult result { get; set; }
    }

    [DataContract()]
    public class SyncPDFBookmarkResponseResult
    {

        [DataMember(Name = "insertRecord")]
        public object insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public object updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public object deleteRecord { get; set; }
    }
}

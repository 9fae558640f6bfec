/*
 * Data contracts for the reply to a PDF note sync. An "s"/"e" envelope with a timestamp wraps
 * "data", which holds a uid, a message and a "result" whose insert, update and delete outcomes are
 * untyped objects.
 */
namespace WinOfflineReader.Json
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using System.Runtime.Serialization.Json;

    [DataContract()]
    public class SyncPDFNoteResponseParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncPDFNoteResponseData Data { get; set; }
    }

    [DataContract()]
    public class SyncPDFNoteResponseData
    {
        [DataMember(Name = "uid")]
        public string uid { get; set; }

        [DataMember(Name = "message")]
        public string message { get; set; }

        /// <summary>
        /// Uses the same nesting as the PDF bookmark and highlight replies, so the outcomes are
        /// read from data.result in each case.
        /// </summary>
        [DataMember(Name = "result")]
        public SyncPDFNoteResponseResult result { get; set; }
    }

    [DataContract()]
    public class SyncPDFNoteResponseResult
    {

        [DataMember(Name = "insertRecord")]
        public object insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public object updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public object deleteRecord { get; set; }
    }
}

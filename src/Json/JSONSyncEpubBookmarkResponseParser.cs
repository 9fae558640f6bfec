/*
 * Data contracts for the replies to EPUB bookmark and EPUB note syncs. Both envelopes pair a
 * "status" key with a short "e" key and a timestamp. Both put the insert, update and delete
 * outcomes directly under "data" as untyped object values.
 */
using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    [DataContract()]
    public class SyncEpubBookmarkResponseParser
    {

        [DataMember(Name = "status")]
        public string status { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncEpubBookmarkResponseResult Data { get; set; }
    }

    [DataContract()]
    public class SyncEpubNoteResponseParser
    {
        [DataMember(Name = "status")]
        public string status { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncEpubNoteResponseResult Data { get; set; }
    }

    [DataContract()]
    public class SyncEpubNoteResponseResult
    {
        /// <summary>
        /// Typed object, so whatever JSON shape the reply gives each outcome is accepted without a
        /// fixed class, and its contents must be inspected at runtime.
        /// </summary>
        [DataMember(Name = "insertRecord")]
        public object insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public object updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public object deleteRecord { get; set; }
    }

    /// <summary>
    /// Has the same three keys as SyncEpubNoteResponseResult, but it is a separate type so the
    /// bookmark and note replies can change independently.
    /// </summary>
    [DataContract()]
    public class SyncEpubBookmarkResponseResult
    {
        [DataMember(Name = "insertRecord")]
        public object insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public object updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public object deleteRecord { get; set; }
    }
}

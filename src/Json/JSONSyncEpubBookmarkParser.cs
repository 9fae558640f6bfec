/*
 * Data contracts for an EPUB bookmark sync payload. SyncEpubBookmarkParser is the
 * status/totalResults/errorCode/message envelope. Its "data" holds two lists, insertRecord and
 * deleteRecord, of SynEpubBookmarkDetailedParameters entries. Each entry carries server and
 * offline identifiers, selection title, path, bookmark value, OPF id, origin, device id and
 * created/modified times, all as strings.
 */
namespace WinOfflineReader.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract()]
    public class SyncEpubBookmarkParser
    {
        [DataMember(Name = "status")]
        public string S { get; set; }

        [DataMember(Name = "totalResults")]
        public string totalResults { get; set; }

        /// <summary>
        /// E takes the "errorCode" key here, while most sync envelopes in this namespace bind E to
        /// "e".
        /// </summary>
        [DataMember(Name = "errorCode")]
        public string E { get; set; }

        [DataMember(Name = "message")]
        public string message { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncEpubBookmarkDataParameters Data { get; set; }
    }

    public class SyncEpubBookmarkDataParameters
    {

        /// <summary>
        /// This data block has no updateRecord list, unlike the PDF bookmark, highlight and note
        /// data.
        /// </summary>
        [DataMember(Name = "insertRecord")]
        public List<SynEpubBookmarkDetailedParameters> insertRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public List<SynEpubBookmarkDetailedParameters> deleteRecord { get; set; }
    }

    [DataContract()]
    public class SynEpubBookmarkDetailedParameters
    {
        [DataMember(Name = "serverId")]
        public string serverId { get; set; }

        [DataMember(Name = "damsId")]
        public string damsId { get; set; }

        [DataMember(Name = "selectionTitle")]
        public string selectionTitle { get; set; }

        [DataMember(Name = "path")]
        public string path { get; set; }

        [DataMember(Name = "actBookmark")]
        public string actBookmark { get; set; }

        [DataMember(Name = "opfId")]
        public string opfId { get; set; }

        [DataMember(Name = "origin")]
        public string origin { get; set; }

        [DataMember(Name = "devId")]
        public string devId { get; set; }

        [DataMember(Name = "offlineId")]
        public string offlineId { get; set; }

        [DataMember(Name = "createdDate")]
        public string createdDate { get; set; }

        [DataMember(Name = "modifiedDate")]
        public string modifiedDate { get; set; }
    }

}

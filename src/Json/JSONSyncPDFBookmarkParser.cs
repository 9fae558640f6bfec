/*
 * Data contracts for a PDF bookmark sync payload. The "s"/"e" envelope holds, under "data", a uid
 * and three lists of SynPDFBookmarDetailedParameters for insert, update and delete. Each entry
 * gives server and offline ids, title, description, page number, origin and dates, all as strings.
 */
namespace WinOfflineReader.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract()]
    public class SyncPDFBookmarkParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncPDFBookmarkDataParameters Data { get; set; }
    }

    [DataContract()]
    public class SyncPDFBookmarkDataParameters
    {
        [DataMember(Name = "uid")]
        public string uid { get; set; }

        [DataMember(Name = "insertRecord")]
        public List<SynPDFBookmarDetailedParameters> insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public List<SynPDFBookmarDetailedParameters> updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public List<SynPDFBookmarDetailedParameters> deleteRecord { get; set; }
    }

    [DataContract()]
    public class SynPDFBookmarDetailedParameters
    {
        [DataMember(Name = "serverId")]
        public string serverId { get; set; }

        [DataMember(Name = "damsId")]
        public string damsId { get; set; }

        /// <summary>
        /// bookmarktitle binds to the JSON key "selectionTitle", so renaming the property leaves
        /// the wire format unchanged, but editing Name does not.
        /// </summary>
        [DataMember(Name = "selectionTitle")]
        public string bookmarktitle { get; set; }

        [DataMember(Name = "bookmarkDescription")]
        public string bookmarkDescription { get; set; }

        [DataMember(Name = "bookmarkPageNumber")]
        public string bookmarkPageNumber { get; set; }

        /// <summary>
        /// offlinebookmarkid likewise maps to "offlineId". The two date properties differ from
        /// their keys only in letter case.
        /// </summary>
        [DataMember(Name = "offlineId")]
        public string offlinebookmarkid { get; set; }

        [DataMember(Name = "origin")]
        public string origin { get; set; }

        [DataMember(Name = "createdDate")]
        public string createddate { get; set; }

        [DataMember(Name = "modifiedDate")]
        public string modifieddate { get; set; }
    }
}

/*
 * Data contracts for a PDF highlight sync payload. The "s"/"e" envelope carries, under "data", a
 * uid and three lists of SynPDFHighlightDetailedParameters for insert, update and delete. Each
 * highlight records its text and word count, page number, start and end positions, colour, tag,
 * ids, origin, dates and an active flag, all as strings.
 */
namespace WinOfflineReader.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract()]
    public class SyncHighlightParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncPDFHighlightDataParameters Data { get; set; }
    }

    public class SyncPDFHighlightDataParameters
    {
        [DataMember(Name = "uid")]
        public string uid { get; set; }

        [DataMember(Name = "insertRecord")]
        public List<SynPDFHighlightDetailedParameters> insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public List<SynPDFHighlightDetailedParameters> updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public List<SynPDFHighlightDetailedParameters> deleteRecord { get; set; }
    }

    [DataContract()]
    public class SynPDFHighlightDetailedParameters
    {
        [DataMember(Name = "serverId")]
        public string serverId { get; set; }

        [DataMember(Name = "userId")]
        public string userId { get; set; }

        [DataMember(Name = "damsId")]
        public string damsId { get; set; }

        [DataMember(Name = "highlightText")]
        public string highlightText { get; set; }

        [DataMember(Name = "highlightWordCount")]
        public string highlightWordCount { get; set; }

        [DataMember(Name = "pageNumber")]
        public string pageNumber { get; set; }

        /// <summary>
        /// startCood and endCood match the keys exactly as spelled, so changing the spelling in
        /// Name would stop these values binding.
        /// </summary>
        [DataMember(Name = "startCood")]
        public string startCood { get; set; }

        [DataMember(Name = "endCood")]
        public string endCood { get; set; }

        [DataMember(Name = "highlightColor")]
        public string highlightColor { get; set; }

        [DataMember(Name = "tag")]
        public string tag { get; set; }

        [DataMember(Name = "offlineId")]
        public string offlineId { get; set; }

        [DataMember(Name = "origin")]
        public string origin { get; set; }

        [DataMember(Name = "createdDate")]
        public string createdDate { get; set; }

        [DataMember(Name = "modifiedDate")]
        public string modifiedDate { get; set; }

        /// <summary>
        /// isActive is text rather than a bool, so any truth test must compare strings.
        /// </summary>
        [DataMember(Name = "isActive")]
        public string isActive { get; set; }
    }
}

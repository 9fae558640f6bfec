/*
 * Declares the data contracts for a note sync reply: an envelope with status, result count, error,
 * message and timestamp fields, and a payload that splits note records into inserted, updated and
 * deleted lists.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Keys are matched by the DataMember names rather than the property names, so S binds to
    /// status and E binds to errorCode.
    /// </summary>
    [DataContract]
    public class SyncEpubNoteParser
    {
        [DataMember(Name = "status")]
        public string S { get; set; }
        [DataMember(Name = "totalResults")]
        public string totalResults { get; set; }
        [DataMember(Name = "errorCode")]
        public string E { get; set; }
        [DataMember(Name = "message")]
        public string message { get; set; }
        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }
        /// <summary>
        /// Because EmitDefaultValue is false, a null Data is left out when the object is written
        /// instead of being emitted as null.
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)] 
        public SyncEpubNoteDataParameters Data { get; set; }
    }

   
   /// <summary>
   /// This class has no DataContract attribute, so the data contract serializer maps its public
   /// properties by their own names; those names equal the DataMember names, which gives the same
   /// keys.
   /// </summary>
   public class SyncEpubNoteDataParameters
    {
        /// <summary>
        /// All three lists share one record shape, with one record per inserted, updated or deleted
        /// item.
        /// </summary>
        [DataMember(Name = "insertRecord")]
        public List<SynEpubNoteDetailedParameters> insertRecord { get; set; }
        [DataMember(Name = "updateRecord")]
        public List<SynEpubNoteDetailedParameters> updateRecord { get; set; }
        [DataMember(Name = "deleteRecord")]
        public List<SynEpubNoteDetailedParameters> deleteRecord { get; set; }
        
    }
    /// <summary>
    /// Every field of a record, including ids, dates and the color code, is typed as a string, so
    /// callers parse or compare it as text.
    /// </summary>
    [DataContract]
    public class SynEpubNoteDetailedParameters
    {
        [DataMember(Name = "serverId")]
        public string serverId { get; set; }
        [DataMember(Name = "damsId")]
        public string damsId { get; set; }
        [DataMember(Name = "selectionTitle")]
        public string selectionTitle { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        [DataMember(Name = "actHighlight")]
        public string actHighlight { get; set; }
        [DataMember(Name = "highlightValue")]
        public string highlightValue { get; set; }
        [DataMember(Name = "highlightText")]
        public string highlightText { get; set; }
        [DataMember(Name = "opfId")]
        public string opfId { get; set; }
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "noteText")]
        public string noteText { get; set; }
        [DataMember(Name = "colorCode")]
        public string colorCode { get; set; }
        [DataMember(Name = "origin")]
        public string origin { get; set; }
        [DataMember(Name = "devId")]
        public string devId { get; set; }
        [DataMember(Name = "offlineId")]
        public string offlineId { get; set; }
        [DataMember(Name = "status")]
        public string status { get; set; }
        [DataMember(Name = "createdDate")]
        public string createdDate { get; set; }
        [DataMember(Name = "modifiedDate")]
        public string modifiedDate { get; set; }
        
    }
}

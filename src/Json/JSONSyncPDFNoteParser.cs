/*
 * Data contracts for a PDF note sync payload. SyncNoteParser is the "s"/"e" envelope, with a
 * SyncPDFnoteDataParameters under "data" that holds a uid and insert, update and delete record
 * sets. SynPDFNoteDetailedParameters lists the fields of a single note: ids, title, description,
 * number, page, two coordinate pairs, window colour, page width, origin and dates.
 */
namespace WinOfflineReader.Json
{
    using System.Runtime.Serialization;

    [DataContract()]
    public class SyncNoteParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SyncPDFnoteDataParameters Data { get; set; }
    }

    [DataContract()]
    public class SyncPDFnoteDataParameters
    {
        [DataMember(Name = "uid")]
        public string uid { get; set; }

        /// <summary>
        /// Unlike the PDF bookmark and highlight payloads, these record sets are typed object
        /// rather than lists of a detailed type, so their contents are not shaped here.
        /// </summary>
        [DataMember(Name = "insertRecord")]
        public object insertRecord { get; set; }

        [DataMember(Name = "updateRecord")]
        public object updateRecord { get; set; }

        [DataMember(Name = "deleteRecord")]
        public object deleteRecord { get; set; }
    }

    [DataContract()]
    public class SynPDFNoteDetailedParameters
    {
        [DataMember(Name = "serverId")]
        public string serverId { get; set; }

        [DataMember(Name = "damsId")]
        public string damsId { get; set; }

        [DataMember(Name = "selectionTitle")]
        public string selectionTitle { get; set; }

        [DataMember(Name = "noteDescription")]
        public string noteDescription { get; set; }

        [DataMember(Name = "noteNumber")]
        public string noteNumber { get; set; }

        [DataMember(Name = "notePageNumber")]
        public string notePageNumber { get; set; }

        /// <summary>
        /// A note's position is given as two points, (noteXcoordinate, noteYcoordinate) and
        /// (noteX2coordinate, noteY2coordinate), all as strings. notePageWidth travels alongside
        /// them.
        /// </summary>
        [DataMember(Name = "noteXcoordinate")]
        public string noteXcoordinate { get; set; }

        [DataMember(Name = "noteYcoordinate")]
        public string noteYcoordinate { get; set; }

        [DataMember(Name = "noteX2coordinate")]
        public string noteX2coordinate { get; set; }

        [DataMember(Name = "noteY2coordinate")]
        public string noteY2coordinate { get; set; }

        [DataMember(Name = "noteWindowColor")]
        public string noteWindowColor { get; set; }

        [DataMember(Name = "notePageWidth")]
        public string notePageWidth { get; set; }

        [DataMember(Name = "offlineId")]
        public string offlineId { get; set; }

        [DataMember(Name = "origin")]
        public string origin { get; set; }

        [DataMember(Name = "createdDate")]
        public string createdDate { get; set; }

        [DataMember(Name = "modifiedDate")]
        public string modifiedDate { get; set; }
    }
}

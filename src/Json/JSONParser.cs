/*
 * Data contracts for JSON payloads. JSONPrintParser is a response envelope with status, result
 * count, error code, message and timestamp, and it nests the print settings in PrintDataParameters
 * under the "data" key. subPlayList wraps a single playlist string. Every value, flags and counts
 * included, is held as text.
 */
namespace WinOfflineReader.Json
{
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// With no Name given, the data member binds to the JSON key "playlist", which is the
    /// property's own name.
    /// </summary>
    [DataContract()]
    public class subPlayList  
    {  
        [DataMember()]  
        public string playlist { get; set; }

    }

    internal class JSONPrintResponse
    {

    }

    [DataContract()]
    public class JSONPrintParser
    {
        [DataMember(Name = "status")]
        public string S { get; set; }

        [DataMember(Name = "totalResults")]
        public string totalResults { get; set; }

        /// <summary>
        /// EmitDefaultValue = false leaves "data" out of written JSON when Data is null. Reading is
        /// not affected, and a missing key leaves Data null.
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public PrintDataParameters Data { get; set; }

        [DataMember(Name = "errorCode")]
        public string errorCode { get; set; }
        [DataMember(Name = "message")]
        public string message { get; set; }
        [DataMember(Name = "timeStamp")]
        public string timeStamp { get; set; }
    }

    [DataContract()]
    public class PrintDataParameters
    {
        /// <summary>
        /// printEnabled is a string rather than a bool, so a truth test has to compare text.
        /// </summary>
        [DataMember(Name = "printEnabled")]
        public string printEnabled { get; set; }

        [DataMember(Name = "watermarkText")]
        public string watermarkText { get; set; }

        [DataMember(Name = "watermarkTextSource")]
        public string watermarkTextSource { get; set; }

        [DataMember(Name = "watermarkTextPosition")]
        public string watermarkTextPosition { get; set; }

        [DataMember(Name = "watermarkImage")]
        public string watermarkImage { get; set; }

        [DataMember(Name = "watermarkImageName")]
        public string watermarkImageName { get; set; }

        [DataMember(Name = "watermarkImagePosition")]
        public string watermarkImagePosition { get; set; }

        /// <summary>
        /// pageRangeType and pageRange are both plain text, so any range syntax is interpreted by
        /// the code that reads them.
        /// </summary>
        [DataMember(Name = "pageRangeType")]
        public string pageRangeType { get; set; }

        [DataMember(Name = "pageRange")]
        public string pageRange { get; set; }
    }
}

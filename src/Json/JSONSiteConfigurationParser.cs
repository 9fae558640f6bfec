/*
 * Data contract for a site configuration response: a status/message/timestamp envelope, with
 * copyText and copyTextLength settings under "data", all held as strings.
 */
namespace WinOfflineReader.Json
{
    using System.Runtime.Serialization;

    [DataContract()]
    public class SiteConfigurationParser
    {
        [DataMember(Name = "status")]
        public string S { get; set; }
        [DataMember(Name = "totalResults")]
        public string totalResults { get; set; }
        /// <summary>
        /// E has no [DataMember] inside a [DataContract] type, so data contract serializers neither
        /// read nor write it.
        /// </summary>
        public string E { get; set; }
        [DataMember(Name = "message")]
        public string message { get; set; }
        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public SiteConfigurationparmeters Data { get; set; }
    }

    public class SiteConfigurationparmeters
    {
        [DataMember(Name = "copyText")]
        public string copyText { get; set; }
        [DataMember(Name = "copyTextLength")]
        public string copyTextLength { get; set; }
    }
}

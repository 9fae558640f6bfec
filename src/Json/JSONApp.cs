/*
 * Maps a JSON reply with seven string keys onto AppRegisterResponse, and every value stays a
 * string, including timestamp and the identifiers. A key missing from the input leaves its
 * property null.
 */
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    class JSONAppResponse
    {

    }


    /// <summary>
    /// Only members marked DataMemberAttribute take part, and each is matched by the Name given,
    /// such as "errorCode" for ErrorCode.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AppRegisterResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "message")]
        public string Message { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "errorCode")]
        public string ErrorCode { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "timestamp")]
        public string TimeStamp { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "uuid")]
        public string UUID { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "signature")]
        public string Signature { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "appId")]
        public string AppId { get; set; }
    }

}

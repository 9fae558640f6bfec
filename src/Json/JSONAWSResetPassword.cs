/*
 * Maps a JSON reply with two string keys, "status" and "message", onto a data contract, and a key
 * missing from the input leaves its property null.
 */
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    class JSONResetpasswordResponse_BRIVILIO
    {
    }


    [System.Runtime.Serialization.DataContractAttribute()]
    public class ResetpasswordResponse_BRIVILIO
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "message")]
        public string Message { get; set; }
    }
}

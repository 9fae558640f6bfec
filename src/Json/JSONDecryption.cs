using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Reply of the entitlement service's username decryption, read by DataContractJsonSerializer,
    /// so the keys are case-sensitive. Like the other entitlement replies it carries its payload,
    /// the Base64 user name, under "data"; Status is "1" on success and "0" on failure.
    /// </summary>
    [DataContract]
    public class DecryptionResponse
    {
        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "data")]
        public string UsernameDecrypted { get; set; }
    }
}

using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Social sign-in reply. STATUS is "Success" when USERID is set; otherwise MESSAGE says why.
    /// </summary>
    [DataContract]
    public class AuthResponse_AHAEUJParser
    {
        [DataMember(Name = "status")]
        public string STATUS { get; set; }

        [DataMember(Name = "userId")]
        public string USERID { get; set; }

        [DataMember(Name = "message")]
        public string MESSAGE { get; set; }
    }

    /// <summary>
    /// Body of a failed social sign-in.
    /// </summary>
    [DataContract]
    public class JSONErrorLoginResponseData
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}

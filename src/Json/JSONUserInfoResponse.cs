/*
 * Maps a JSON reply with the keys "s", "e" and "timeStamp" plus an optional "data" array. Each
 * element of the array becomes a JSONUserInfo of twelve string fields whose names match their JSON
 * keys exactly, including the snake_case is_trial, start_date and end_date.
 */
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class UserInfoResponseJParser
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "s")]
        public string S { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "e")]
        public string E { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// This is an array even for a single record, so that record is Data[0]. A missing key
        /// leaves Data null and an empty array gives length 0, so check both before indexing.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public JSONUserInfo[] Data { get; set; }

    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class JSONUserInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "uid")]
        public string uid { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "uname")]
        public string uname { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "email")]
        public string email { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "firstName")]
        public string firstName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "lastName")]
        public string lastName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "gender")]
        public string gender { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "country")]
        public string country { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "postalCode")]
        public string postalCode { get; set; }

        /// <summary>
        /// is_trial, start_date and end_date are plain strings, so any flag test or date comparison
        /// depends on parsing their text.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "is_trial")]
        public string is_trial { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "start_date")]
        public string start_date { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "end_date")]
        public string end_date { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "accountstatus")]
        public string accountstatus { get; set; }
    }
}

/*
 * Maps a JSON reply with the keys "s", "e" and "timeStamp", plus an optional nested "data" object,
 * onto two data contracts.
 */
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    class JSONAuthResponse    
    {  
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class AuthResponseJParser  //This class will be used to get all the values from the authentication responce and save those values for furture reference Processed
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "s")]
        public string S { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "e")]
        public string E { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// EmitDefaultValue = false only affects writing, where a null Data is left out of the
        /// output. On reading, a reply without "data" leaves Data null, so ID, AccountStatus and
        /// InstitutionId need a null check on it first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public DataParameters Data { get; set; }
    }

     [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters
    {
         [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
         public string ID { get; set; }

         [System.Runtime.Serialization.DataMemberAttribute(Name = "accountstatus")]
         public string AccountStatus { get; set; }

         [System.Runtime.Serialization.DataMemberAttribute(Name = "institutionId")]
         public string InstitutionId { get; set; }
    }
}

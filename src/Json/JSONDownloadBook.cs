/*
 * Holds two unrelated reply shapes. DownloadBookParser maps a flat reply whose "data" key is a
 * single string, alongside "s", "e", "timeStamp" and "bk". Scholar_DownloadBookParser maps a
 * nested reply: a status, an optional Scholar_DownloadError, and data containing contentUrl. That
 * holds several strings and an optional chain meta, then offline, then encryption.
 */
using System.Runtime.Serialization.Json;
using System.Windows;

using System.IO;

namespace WinOfflineReader.Json
{
    class JSONDownloadBookResponse
    {

    }


    [System.Runtime.Serialization.DataContractAttribute()]
    public class DownloadBookParser
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "s")] 
        public string S { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "e")]
        public string E { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "data")]
        public string DownloadPath { get; set; }  ///Path to the zip file to download

        [System.Runtime.Serialization.DataMemberAttribute(Name = "bk")]
        public string UnzipPassword { get; set; }  ///Unzip password fotr the zip file
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Scholar_DownloadBookParser
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Uses its own Scholar_DownloadError rather than the shared Error, though both map "code"
        /// and "message", and a reply without "error" leaves it null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "error", EmitDefaultValue = false)]
        public Scholar_DownloadError Error { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public DataParameters_Download Data { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class Scholar_DownloadError
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "code")]
        public string Code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "message")]
        public string Message { get; set; }
    }
    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_Download
    {
       /// <summary>
       /// The content values sit at Data.ContentUrl, and each link is null when its key is absent,
       /// so every step needs a check.
       /// </summary>
       [System.Runtime.Serialization.DataMemberAttribute(Name = "contentUrl", EmitDefaultValue = false)]
        public DataParameters_ContentUrl ContentUrl { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_ContentUrl
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "offline")]
        public string Offine { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "cdnType")]
        public string CdnType { get; set; }

		/// <summary>
		/// Reading the encryption string takes Meta.offline.Encryption, and Meta and offline are
		/// each optional, so either can be null while ContentUrl itself is set.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute(Name = "meta", EmitDefaultValue = false)]
        public DataParameters_meta Meta { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "callbackUrl")]
        public string CallBackUrl { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "assetRevisionId")]
        public string AssetRevisionId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "contentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// This is a string like every scalar here, so it is tested as text, not as a boolean.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "isResponsive")]
        public string IsResponsive { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "contentToken")]
        public string ContentToken { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "deliveryFormat")]
        public string DeliveryFormat { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "readingFormat")]
        public string ReadingFormat { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_meta
    {
        /// <summary>
        /// The key "offline" maps to a string inside contentUrl but to an object here inside meta;
        /// the two are separate properties on separate types.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "offline", EmitDefaultValue = false)]
        public DataParameters_offline offline { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_offline
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "encryption")]
        public string Encryption { get; set; }
    }
}

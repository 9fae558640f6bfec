/*
 * Declares the data contracts for two replies. SyncInstBookShelfParser carries status fields, user
 * and institution details, endpoint addresses, deletion flags, a list of SyncInstDataParameters
 * book entries and a booksToBeDeleted string list. PreEntitlementParser is a flat status envelope
 * whose data is a single string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    [DataContract]
    public class SyncInstBookShelfParser
    {
        /// <summary>
        /// The short keys s and e bind to S and E here, while the errorCode key binds to ErrorCode.
        /// </summary>
        [DataMember(Name = "s")]
        public string S { get; set; }
        [DataMember(Name = "e")]
        public string E { get; set; }
        [DataMember(Name = "message")]
        public string Message { get; set; }
        [DataMember(Name = "errorCode")]
        public string ErrorCode { get; set; }
        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }
        [DataMember(Name = "apiKey")]
        public string Apikey { get; set; }
        [DataMember(Name = "userId")]
        public string UserId { get; set; }
        [DataMember(Name = "userName")]
        public string UserName { get; set; }
        [DataMember(Name = "institutionId")]
        public string InstituionId { get; set; }
        [DataMember(Name = "institutionName")]
        public string InstituionName { get; set; }
        [DataMember(Name = "siteCode")]
        public string SiteCode { get; set; }
        [DataMember(Name = "entitlementEndPoint")]
        public string EntitlementEndPoint { get; set; }
        [DataMember(Name = "portalSecEndPoint")]
        public string PortalSecEndPoint { get; set; }
        /// <summary>
        /// The deletion flags are strings, so callers compare their text rather than reading a
        /// bool.
        /// </summary>
        [DataMember(Name = "deleteContent")]
        public string DeleteContent { get; set; }
        [DataMember(Name = "deleteUserPersonalization")]
        public string DeleteUserPersonalization { get; set; }
        [DataMember(Name = "userType")]
        public string UserType { get; set; }
        /// <summary>
        /// Because EmitDefaultValue is false, each of these two lists is omitted when it is null at
        /// write time.
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<SyncInstDataParameters> Data { get; set; }
        [DataMember(Name = "booksToBeDeleted", EmitDefaultValue = false)]
        public List<string> booksToBeDeleted { get; set; }

    }
    /// <summary>
    /// One book entry; every field, including Enc and State, is typed as a string.
    /// </summary>
    [DataContract]
    public class SyncInstDataParameters
    {
        [DataMember(Name = "bid")]
        public string BID { get; set; }
        [DataMember(Name = "bookFormat")]
        public string BookFormat { get; set; }
        [DataMember(Name = "productCode")]
        public string ProductCode { get; set; }
        [DataMember(Name = "bookname")]
        public string BookName { get; set; }
        [DataMember(Name = "desc")]
        public string Desc { get; set; }
        [DataMember(Name = "preentitlementfileURL")]
        public string PreentitlementfileURL { get; set; }
        [DataMember(Name = "largeImageURL")]
        public string LargeImageURL { get; set; }
        [DataMember(Name = "enc")]
        public string Enc { get; set; }
        [DataMember(Name = "state")]
        public string State { get; set; }
        [DataMember(Name = "productUrl")]
        public string ProductURL { get; set; }


    }

    [DataContract]
    public class PreEntitlementParser
    {
        [DataMember(Name = "status")]
        public string Status { get; set; }
        [DataMember(Name = "message")]
        public string Message { get; set; }
        [DataMember(Name = "errorCode")]
        public string ErrorCode { get; set; }
        /// <summary>
        /// The key here is the lower-case timestamp, while the other contracts use timeStamp; key
        /// matching is case-sensitive, so a reply must use this exact spelling.
        /// </summary>
        [DataMember(Name = "timestamp")]
        public string TimeStamp { get; set; }
        /// <summary>
        /// Data binds to a single string rather than a structured object.
        /// </summary>
        [DataMember(Name = "data")]
        public string Data { get; set; }
    }

}

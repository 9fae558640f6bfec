/*
 * Data contracts for a PDF bookmark: PdfBookmarkPayload holds the record fields and nests
 * PdfBookmarkDataPayload for chapter and product details. Each DataMember name sets the serialized
 * key, so a property can be renamed while its key stays fixed.
 */
using System;
using System.Runtime.Serialization;

namespace WinOfflineReader.Utils
{
    [DataContract]
    public class PdfBookmarkDataPayload
    {
        [DataMember(Name = "chapTitle")]
        public string ChapTitle { get; set; }
        [DataMember(Name = "productName")]
        public string ProductName { get; set; }
        [DataMember(Name = "productType")]
        public string ProductType { get; set; }
        [DataMember(Name = "readerType")]
        public string ReaderType { get; set; }
    }
    [DataContract]
    public class PdfBookmarkPayload
    {

        /// <summary>
        /// The serialized key is id; ServerId is only the .NET property name.
        /// </summary>
        [DataMember(Name = "id")]        
        public int ServerId { get; set; }
        [DataMember(Name = "tenantId")]
        public int TenantId { get; set; }
        [DataMember(Name = "userId")]
        public int UserId { get; set; }
        [DataMember(Name = "productId")]
        public int ProductId { get; set; }
        [DataMember(Name = "format")]
        public string Format { get; set; }
        [DataMember(Name = "version")]
        public string Version { get; set; }
        [DataMember(Name = "title")]
        public string Title { get; set; }
        [DataMember(Name = "pageNumber")]
        public int PageNumber { get; set; }
        [DataMember(Name = "pageName")]
        public string PageName { get; set; }
        [DataMember(Name = "type")]
        public string Type { get; set; }
        /// <summary>
        /// These two are typed as object rather than string, so their values are not limited to one
        /// type.
        /// </summary>
        [DataMember(Name = "productType")]
        public object ProductType { get; set; }
        [DataMember(Name = "productTitle")]
        public object ProductTitle { get; set; }
        [DataMember(Name = "data")]
        public PdfBookmarkDataPayload Data { get; set; }
    }
    public class PdfBookmark
    {
    }
}

/*
 * Describes a paged JSON reply that lists products. SyncBookShelfParser_Scholar holds a status
 * string, an optional Error and an optional data object. That object holds the server time, a list
 * of DataParameters_Product and a DataParameters_Pagination block under "_pagination", and each
 * product may carry a nested ElibraryData of two strings. Every scalar, counts, flags and
 * timestamps included, is declared as string, so any numeric, boolean or date conversion happens
 * outside these types. Error and DataParameters_Product are shared with the replies in
 * JsonParserFile.cs, so changing either affects those too.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SyncBookShelfParser_Scholar
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Error and Data are both optional, and a reply carrying only one of them leaves the other
        /// null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "error", EmitDefaultValue = false)]
        public Error Error { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public DataParameters_Bookshelf Data { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_Bookshelf
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "serverTime")]
        public string ServerTime { get; set; }

        /// <summary>
        /// This is null rather than empty when the key is absent, while an empty JSON array gives
        /// an empty list, so loops over Products must check for null first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "products", EmitDefaultValue = false)]
        public List<DataParameters_Product> Products { get; set; }

        /// <summary>
        /// The key here is "_pagination" with a leading underscore, while
        /// DataParameters_RemovedBook maps the same type from "pagination". Keys are matched
        /// exactly, so swapping them would leave the property null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "_pagination", EmitDefaultValue = false)]
        public DataParameters_Pagination _Pagination { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_Product
    {
        /// <summary>
        /// Carries "id", "productId" and "parentId" as three separate strings, and nothing here
        /// ties them together.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public string ID { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productId")]
        public string ProductId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "parentId")]
        public string ParentId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "tenantId")]
        public string TentantId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "subscriptionEndAt")]
        public string SubscriptionEnd { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productTypeId")]
        public string ProductTypeId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "accessType")]
        public string AccessType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productType")]
        public string ProductType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "code")]
        public string Code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "name")]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "url")]
        public string Url { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "description")]
        public string Description { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "summary")]
        public string Summary { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "previewPath")]
        public string PreviewPath { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "assetsCount")]
        public string AssetsCount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "publisher")]
        public string Publisher { get; set; }

        /// <summary>
        /// The isActive, isPublished, isDeleted and related flags are read into string properties,
        /// so any test on them depends on their exact text.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "isActive")]
        public string Isactive { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isPublished")]
        public string IsPublished { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isDeleted")]
        public string isDeleted { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isExternalPublished")]
        public string IsExternalPublished { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isSubscriptionPublished")]
        public string IsSubscriptionPublished { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "availableAt")]
        public string AvailableAt { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "createdTime")]
        public string CreatedTime { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "updatedTime")]
        public string UpdatedTime { get; set; }

        /// <summary>
        /// Optional nested object, null when the product has no "eLibrary" key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "eLibrary", EmitDefaultValue = false)]
        public ElibraryData ELibrary { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_Pagination
    {
        /// <summary>
        /// All pagination values are strings, so deciding whether another page exists means parsing
        /// pageNumber and totalPages, or comparing isLast as text.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "totalCount")]
        public string TotalCount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "totalPages")]
        public string TotalPages { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isFirst")]
        public string IsFirst { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "isLast")]
        public string IsLast { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "pageNumber")]
        public string PageNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "pageSize")]
        public string PageSize { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class ElibraryData
    {
        /// <summary>
        /// Both values are strings, so daysRemaining must be parsed before any arithmetic.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "daysRemaining")]
        public string DaysRemaining { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "checkInAt")]
        public string CheckInAt { get; set; }
    }
}

/*
 * Data contracts for a bookshelf sync response. SyncBookShelfParser is the envelope and uses the
 * short keys "s" and "e". Under "data" it carries a list of book entries, under "booksToBeDeleted"
 * a list of strings, and it also holds a record total as text. Each SyncDataParameters entry holds
 * one book's identifiers, titles, image links, ratings, dates and format, with optional
 * additionalInfo blocks and an untyped extra-meta value.
 */
namespace WinOfflineReader.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    internal class JSONSyncBookshelfResponse
    {

    }

    [DataContract()]
    public class SyncBookShelfParser
    {
        [DataMember(Name = "s")]
        public string S { get; set; }

        [DataMember(Name = "e")]
        public string E { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// Both lists are omitted from written JSON when they are null. After reading, either list
        /// may be null if its key was absent.
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<SyncDataParameters> Data { get; set; }

        [DataMember(Name = "booksToBeDeleted", EmitDefaultValue = false)]
        public List<string> booksToBeDeleted { get; set; }

        /// <summary>
        /// TotalRecords is held as text like the other counts here, so a numeric comparison needs
        /// parsing first.
        /// </summary>
        [DataMember(Name = "totalRecords")]
        public string TotalRecords { get; set; }
    }

    [DataContract()]
    public class SyncDataParameters
    {
        [DataMember(Name = "bid")]
        public string BID { get; set; }

        [DataMember(Name = "productCode")]
        public string ProductCode { get; set; }

        [DataMember(Name = "free")]
        public string Free { get; set; }

        [DataMember(Name = "bookname")]
        public string BookName { get; set; }

        [DataMember(Name = "productForm")]
        public string ProductForm { get; set; }

        [DataMember(Name = "productURL")]
        public string ProductURL { get; set; }

        [DataMember(Name = "sortTitleName")]
        public string SortTitleName { get; set; }

        [DataMember(Name = "desc")]
        public string Desc { get; set; }

        [DataMember(Name = "thumbImageURL")]
        public string ThumbImageURL { get; set; }

        [DataMember(Name = "mediumImageURL")]
        public string MediumImageURL { get; set; }

        [DataMember(Name = "largeImageURL")]
        public string LargeImageURL { get; set; }

        [DataMember(Name = "rating")]
        public string Rating { get; set; }

        [DataMember(Name = "myRating")]
        public string MyRating { get; set; }

        /// <summary>
        /// Categories is a list of plain strings. The other multi-valued field on an entry is
        /// additionalInfo.
        /// </summary>
        [DataMember(Name = "categories")]
        public List<string> Categories { get; set; }

        [DataMember(Name = "pd_action_code")]
        public string Pd_Action_Code { get; set; }

        [DataMember(Name = "bookFormat")]
        public string BookFormat { get; set; }

        [DataMember(Name = "edition")]
        public string Edition { get; set; }

        [DataMember(Name = "startDate")]
        public string StartDate { get; set; }

        [DataMember(Name = "expiryDate")]
        public string ExpiryDate { get; set; }

        [DataMember(Name = "published_date")]
        public string published_date { get; set; }

        [DataMember(Name = "additionalInfo", EmitDefaultValue = false)]
        public List<additionalParameters> additionalInfo { get; set; }

        [DataMember(Name = "no_of_pages")]
        public string No_of_pages { get; set; }

        /// <summary>
        /// The key contains a hyphen, which a C# name cannot, so Name maps it explicitly. The value
        /// is typed object, which leaves its shape open.
        /// </summary>
        [DataMember(Name = "extra-meta", EmitDefaultValue = false)]
        public object extraMeta { get; set; }
    }

    /// <summary>
    /// Each Name maps its key verbatim, including spaces and parentheses. Every value is a list of
    /// strings. "By (author)" and "By" are distinct keys with separate lists.
    /// </summary>
    [DataContract()]
    public class additionalParameters
    {
        [DataMember(Name = "Pages")]
        public List<string> pages { get; set; }

        [DataMember(Name = "File Size")]
        public List<string> filesize { get; set; }

        [DataMember(Name = "By (author)")]
        public List<string> author { get; set; }

         [DataMember(Name = "By")]
        public List<string> By { get; set; }
    }


}

/*
 * Defines shared reply contracts. TokenParser maps a status, an optional Error and an optional
 * data object holding token and refreshToken strings. Error, with code and message strings, is
 * also used by SyncBookShelfParser_Scholar and BookshelfRemovedBooks. BookshelfRemovedBooks has
 * the same outer shape as the bookshelf reply and reuses DataParameters_Product and
 * DataParameters_Pagination, but its own data type reads pagination from a different key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class TokenParser  //This class will be used to get all the values from the authentication responce and save those values for furture reference Processed
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Error and Data are independent, so a reply may carry either, both or neither, and each
        /// absent key leaves its property null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "error", EmitDefaultValue = false)]
        public Error Error { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public TokenParserData Data { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class Error
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "code")]
        public string Code { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "message")]
        public string Message { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class TokenParserData
    {
        /// <summary>
        /// Token and RefreshToken come from the same nested object, so both are unreachable
        /// whenever Data is null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "token")]
        public string Token { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "refreshToken")]
        public string RefreshToken { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class UnzipPasswordData
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "iv")]
        public string IV { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "key")]
        public string KEY { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "vesrsion")]
        public string Version { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "password")]
        public string Password { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class BookshelfRemovedBooks
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "error", EmitDefaultValue = false)]
        public Error Error { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public DataParameters_RemovedBook Data { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class DataParameters_RemovedBook
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "serverTime")]
        public string ServerTime { get; set; }

        /// <summary>
        /// This is the same product type as the bookshelf list, so each product here carries every
        /// DataParameters_Product field, including the optional ELibrary.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "products", EmitDefaultValue = false)]
        public List<DataParameters_Product> Products { get; set; }

        /// <summary>
        /// The key here is "pagination", without the leading underscore used by
        /// DataParameters_Bookshelf. Keys are matched exactly, so a reply using the other spelling
        /// leaves this null.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "pagination", EmitDefaultValue = false)]
        public DataParameters_Pagination Pagination { get; set; }
    }
}

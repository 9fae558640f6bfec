/*
 * Models a nested JSON annotation record as plain classes. PdfRootObject holds one
 * JsonPdfAnnotationResponse in highlight, its data property holds an AnnotData, and that holds a
 * Colorname in colorname. The outer record carries integer identifiers, page details and two
 * DateTimeOffset timestamps, while AnnotData carries the annotation's text, position and locator
 * strings. The types form a chain read from the outside in, so a null at any level leaves
 * everything below it unreachable.
 */
using System;
using System.Runtime.Serialization.Json;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// Outer record where id, tenantId, pageNumber, userId and productId are int, so one that is
    /// not filled reads as 0, not null.
    /// </summary>
    public class JsonPdfAnnotationResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public int id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "tenantId")]
        public int tenantId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "format")]
        public string format { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "version")]
        public string version { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "title")]
        public string title { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "type")]
        public string type { get; set; }

        /// <summary>
        /// Nested payload that is null when not filled, so each access to note, x, y or colorname
        /// below it needs a null check here first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "data")]
        public AnnotData data { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "pageNumber")]
        public int pageNumber { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "pageName")]
        public string pageName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "userId")]
        public int userId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productId")]
        public int productId { get; set; }

        /// <summary>
        /// These two are DateTimeOffset, unlike the string createdDate and updatedDate inside
        /// AnnotData, so they carry a UTC offset along with the instant.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "createdTime")]
        public DateTimeOffset createdTime { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "updatedTime")]
        public DateTimeOffset updatedTime { get; set; }
    }

    /// <summary>
    /// Holds several independent ways to place an annotation: pageNo with the x and y doubles, and
    /// the string locators xpath, cfi and idref. Nothing here requires any one of them to be
    /// filled.
    /// </summary>
    public class AnnotData
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "annotationType")]
        public string annotationType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "highlightText")]
        public string highlightText { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public string id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "note")]
        public string note { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "pageNo")]
        public int pageNo { get; set; }

        /// <summary>
        /// These dates are plain strings, so no format is enforced and comparing them means parsing
        /// their text first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "createdDate")]
        public string createdDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "updatedDate")]
        public string updatedDate { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "Xpath")]
        public string xpath { get; set; }

        /// <summary>
        /// Nested Colorname object, which is null when absent, so its four members are then
        /// unavailable rather than 0.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "colorname")]
        public Colorname colorname { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "X")]
        public double x { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "Y")]
        public double y { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "cfi")]
        public string cfi { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "idref")]
        public string idref { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "xfdx")]
        public string xfdx { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productName")]
        public string productName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "productType")]
        public string productType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "type")]
        public string type { get; set; }
    }

    /// <summary>
    /// Four int members, R, G, B and A, each defaulting to 0 when not filled, so an all-zero
    /// instance looks the same as one never set.
    /// </summary>
    public class Colorname
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "R")]
        public int R { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "G")]
        public int G { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "B")]
        public int B { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "A")]
        public int A { get; set; }
    }

    /// <summary>
    /// Wrapper whose single highlight property holds the whole annotation record, one level above
    /// JsonPdfAnnotationResponse.
    /// </summary>
    public class PdfRootObject
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "highlight")]
        public JsonPdfAnnotationResponse highlight { get; set; }
    }

}

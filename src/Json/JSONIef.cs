/*
 * Maps a JSON reply with status, message, errorCode and timestamp strings plus an optional "data"
 * object. That object holds an optional "item" typed ItemDataParameters and an optional
 * "entitlementInfo" block of six strings. Every scalar is a string, so callers compare or parse
 * text.
 */
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    class JSONIefResponse
    {

    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class GetEntitlementFileResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "status")]
        public string Status { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "message")]
        public string Message { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "errorCode")]
        public string ErrorCode { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "timestamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// This is null when "data" is absent, and both of its own members are optional too, so
        /// reading EntitlementInfo needs a null check on EntitlementFileData first.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "data", EmitDefaultValue = false)]
        public EntitlementFileDataParameters EntitlementFileData { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class EntitlementFileDataParameters
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "item", EmitDefaultValue = false)]
        public ItemDataParameters Item { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "entitlementInfo", EmitDefaultValue = false)]
        public EntitlementInfoParameters EntitlementInfo { get; set; }
    }

    /// <summary>
    /// Two string members, matched by the exact keys "itemCoverArtURL" and "itemContentPack".
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ItemResourceParameters
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "itemCoverArtURL")]
        public string ItemCoverArtURL { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "itemContentPack")]
        public string ItemContentPack { get; set; }
    }

    /// <summary>
    /// Every field is a string, so Expires and Transactiontime must be parsed before they can be
    /// compared as times.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class EntitlementInfoParameters
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "expires")]
        public string Expires { get; set; }  ////Entitlement Expires

        [System.Runtime.Serialization.DataMemberAttribute(Name = "bk")]
        public string Bk { get; set; }  ////password to zip file

        [System.Runtime.Serialization.DataMemberAttribute(Name = "biv")]
        public string Biv { get; set; }  ////initialisation vector

        [System.Runtime.Serialization.DataMemberAttribute(Name = "et")]
        public string Et { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "ev")]
        public string Ev { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "transactiontime")]
        public string Transactiontime { get; set; }
    }
}

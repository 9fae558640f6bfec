using System.Runtime.Serialization;

namespace WinOfflineReader.Json
{
    /// <summary>
    /// The item of an entitlement reply, read by DataContractJsonSerializer. Name, description and
    /// cover URL are Base64 text; the system id, type and content pack are encrypted text.
    /// ItemType and ItemSiteID stay null when the reply leaves them out.
    /// </summary>
    [DataContract]
    public class ItemDataParameters
    {
        [DataMember(Name = "itemName")]
        public string ItemName { get; set; }

        [DataMember(Name = "itemDescription")]
        public string ItemDescription { get; set; }

        [DataMember(Name = "itemResource", EmitDefaultValue = false)]
        public ItemResourceParameters ItemResource { get; set; }

        [DataMember(Name = "itemSiteID")]
        public string ItemSiteID { get; set; }

        [DataMember(Name = "itemSystemID")]
        public string ItemSystemID { get; set; }

        [DataMember(Name = "itemType")]
        public string ItemType { get; set; }
    }
}

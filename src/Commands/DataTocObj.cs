/*
 * Serializable table-of-contents entry mapping the JSON keys label, href, level, levelUpIndex and
 * parentId; every value, including the level and indices, is kept as a string.
 */
using System.Runtime.Serialization;

namespace WinOfflineReader.Commands
{
    [DataContract]
    class DataTocObj
    {
        [DataMember(Name = "label")]
        public string Label { get; set; }
        [DataMember(Name = "href")]
        public string Href { get; set; }
        [DataMember(Name = "level")]
        public string Level { get; set; }
        [DataMember(Name = "levelUpIndex")]
        public string LevelUpIndex { get; set; }
        [DataMember(Name = "parentId")]
        public string ParentId { get; set; }
    }
}

/*
 * Defines contracts whose members are all typed object, so no structure is fixed for the
 * "publisherData", "banner", "category" or "account" values.
 */
using System.Runtime.Serialization.Json;
using System.Windows;


namespace WinOfflineReader.Json
{
    class JSONGetbookResponse
    {

    }


    [System.Runtime.Serialization.DataContractAttribute()]
    public class JSONGetbookParser
    {
        /// <summary>
        /// JSONGetbookParser has no typed link to JSONGetbookDataParameters, so turning Data into
        /// that type needs a separate step.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "publisherData", EmitDefaultValue = false)]
        public object Data { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class JSONGetbookDataParameters
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "banner", EmitDefaultValue = false)]
        public object banners { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "category", EmitDefaultValue = false)]
        public object categories { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "account", EmitDefaultValue = false)]
        public object accounts { get; set; }
    }
}

/*
 * Offers two models for one nested JSON shape. The first three classes are attribute-free types
 * forming a tree: JSONMediaResponse holds a playlist of PlayListData, each PlayListData holds
 * SubSectionData children that can nest SubSectionData again to any depth, and media entries are
 * lists of strings. MediaParser, PlayList and SubSection map the same keys but type playlist,
 * subsections and medias as object, leaving their shape open.
 */
using System.Runtime.Serialization.Json;
using System.Collections.ObjectModel;

namespace WinOfflineReader.Json
{
      public class JSONMediaResponse
        {
            public string state { get; set; }
            public string selectedVideo { get; set; }
            public string caption { get; set; }
            /// <summary>
            /// ObservableCollection raises change notifications on add and remove, so a bound view
            /// can follow edits to the list after it is filled.
            /// </summary>
            public ObservableCollection<PlayListData> playlist { get; set; }
        }

        public class PlayListData
        {
            public string title { get; set; }
            public string id { get; set; }
            public ObservableCollection<SubSectionData> subsections { get; set; }
            public string ipanel_State { get; set; }
            public string replay { get; set; }
            public string nextvideoPlay { get; set; }
            public string type { get; set; }
            public ObservableCollection<string> medias { get; set; }
        }

        public class SubSectionData
        {
            public string title { get; set; }
            public string id { get; set; }
            public string ipanel_State { get; set; }
            public string replay { get; set; }
            public string nextvideoPlay { get; set; }
            public string type { get; set; }
            /// <summary>
            /// This is self-referencing, so depth is set only by the input. For example, a playlist
            /// of 2 sections with 3 subsections each yields 2 PlayListData and 6 SubSectionData
            /// objects.
            /// </summary>
            public ObservableCollection<SubSectionData> subsections { get; set; }
            public ObservableCollection<string> medias { get; set; }
        }
        

          [System.Runtime.Serialization.DataContractAttribute()]
          public class MediaParser
          {
              [System.Runtime.Serialization.DataMemberAttribute(Name = "state")]
              public string state { get; set; }

              [System.Runtime.Serialization.DataMemberAttribute(Name = "selectedVideo")]
              public string selectedVideo { get; set; }

              [System.Runtime.Serialization.DataMemberAttribute(Name = "caption")]
              public string caption { get; set; }


              /// <summary>
              /// EmitDefaultValue = true is the default anyway, so a null playlist is written out
              /// as null rather than left out.
              /// </summary>
              [System.Runtime.Serialization.DataMemberAttribute(Name = "playlist", EmitDefaultValue = true)]
              public object playlist { get; set; }
          }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class PlayList
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "title")]
        public string title { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public string id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "subsections", EmitDefaultValue = false)]
        public object subsections { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    public class SubSection
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "title")]
        public string title { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public string id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "subsections", EmitDefaultValue = false)]
        public object subsections { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Name = "medias", EmitDefaultValue = false)]
        public object medias { get; set; }
    }

}

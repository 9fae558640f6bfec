/*
 * Describes ePub media items. ePubMediaModel holds one item's title, ordering, playback and panel
 * settings, download status and progress, list index and header flag. It owns a collection of
 * mediaDetailsModel entries, each holding media, subtitle and download addresses.
 */
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace WinOfflineReader.Model
{
    public class ePubMediaModel
    {

        public string BookTitle { get; set; }

        public string id { get; set; }

        public string interaction { get; set; }

        public string sequence { get; set; }

        public string replay { get; set; }

        public string replayDefault { get; set; }

        public bool nextvideoPlay { get; set; }

        public bool nextvideoPlayDefault { get; set; }

        public int order { get; set; }

        public string ipanelStateDefault { get; set; }
        
        public string thumbnail { get; set; }

        public string title { get; set; }

        public string subSectionTitle { get; set; }

        public string titleDefault { get; set; }

        public string description { get; set; }

        public int downloadStatus { get; set; }

        public string status { get; set; }

        public int downloadPer { get; set; }

        public int listindex { get; set; }

        public bool isHeader { get; set; }

        public string ipanel_State { get; set; }

        /// <summary>
        /// media is a public field that starts null. It must be given a collection before items are
        /// added, and because it is a field, WPF data binding cannot use it as a source.
        /// </summary>
        public ObservableCollection<mediaDetailsModel> media;

    }


    public class mediaDetailsModel
    {
        public string mediaURL { get; set; }

        public string mediasrtURL { get; set; }

        public string downloadUrl { get; set; }

        /// <summary>
        /// puaseAt is a list of time points left null until assigned; like JSat, it is a field
        /// rather than a property.
        /// </summary>
        public System.Collections.Generic.List<System.TimeSpan> puaseAt;

        public string JSat;

    }
}

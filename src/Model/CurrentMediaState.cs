using System.Collections.Generic;

namespace WinOfflineReader.Model
{
    /// <summary>
    /// What the video list shows: the subsections of the chosen disc and the id of the selected
    /// video.
    /// </summary>
    public class CurrentMediaState
    {
        public List<SubSection> Playlist { get; set; } = new List<SubSection>();

        public string SelectedVideo { get; set; }
    }
}

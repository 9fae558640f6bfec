// Stand-in for the SubtitlesParser library (not served by any registry here):
// one subtitle cue, its times in milliseconds from the start of the video.
using System.Collections.Generic;

namespace SubtitlesParser.Classes
{
    public class SubtitleItem
    {
        public int StartTime { get; internal set; }
        public int EndTime { get; internal set; }
        public List<string> Lines { get; }

        internal SubtitleItem()
        {
            Lines = new List<string>();
        }
    }
}

// Stand-in for the SubtitlesParser library (not served by any registry here):
// a subtitle format, known by the file extension it is recognised by. SubRip (.srt) is the one
// format the video books download.
namespace SubtitlesParser.Classes
{
    public class SubtitlesFormat
    {
        internal string Extension { get; private set; }

        private SubtitlesFormat(string extension)
        {
            Extension = extension;
        }

        internal static readonly SubtitlesFormat SubRipFormat = new SubtitlesFormat(".srt");
    }
}

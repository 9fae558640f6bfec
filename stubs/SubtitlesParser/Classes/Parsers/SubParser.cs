// Stand-in for the SubtitlesParser library (not served by any registry here):
// SubParser guesses the format from the file name and parses SubRip (.srt) files:
// numbered cues, a "hh:mm:ss,mmm --> hh:mm:ss,mmm" line, then the text lines up to a blank line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SubtitlesParser.Classes.Parsers
{
    public class SubParser
    {
        private static readonly Regex TimeLine = new Regex(
            @"^\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})\s*-->\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})");

        /// <summary>The format whose extension the file name ends with; null if none is known.</summary>
        public SubtitlesFormat GetMostLikelyFormat(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? "");
            if (string.Equals(SubtitlesFormat.SubRipFormat.Extension, extension, StringComparison.OrdinalIgnoreCase))
                return SubtitlesFormat.SubRipFormat;
            return null;
        }

        /// <summary>
        /// Reads the whole stream in the given encoding and returns its cues in file order.
        /// Throws if the format is not one it parses or if the stream holds no cue.
        /// </summary>
        public List<SubtitleItem> ParseStream(Stream stream, Encoding encoding, SubtitlesFormat format)
        {
            if (format != SubtitlesFormat.SubRipFormat)
                throw new ArgumentException("Unsupported subtitles format", "format");

            List<SubtitleItem> items = new List<SubtitleItem>();
            SubtitleItem current = null;
            using (StreamReader reader = new StreamReader(stream, encoding, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        current = null;
                        continue;
                    }
                    Match m = TimeLine.Match(line);
                    if (m.Success)
                    {
                        current = new SubtitleItem
                        {
                            StartTime = Milliseconds(m, 1),
                            EndTime = Milliseconds(m, 5)
                        };
                        items.Add(current);
                    }
                    else if (current != null)
                    {
                        current.Lines.Add(line);
                    }
                    // A line outside a cue is its sequence number: nothing to keep.
                }
            }

            if (items.Count == 0)
                throw new FormatException("No SubRip cue found in the stream");
            return items;
        }

        private static int Milliseconds(Match m, int first)
        {
            int hours = int.Parse(m.Groups[first].Value, CultureInfo.InvariantCulture);
            int minutes = int.Parse(m.Groups[first + 1].Value, CultureInfo.InvariantCulture);
            int seconds = int.Parse(m.Groups[first + 2].Value, CultureInfo.InvariantCulture);
            int millis = int.Parse(m.Groups[first + 3].Value.PadRight(3, '0'), CultureInfo.InvariantCulture);
            return ((hours * 60 + minutes) * 60 + seconds) * 1000 + millis;
        }
    }
}

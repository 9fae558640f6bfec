/*
 * Holds one ePub highlight or note: its owner, site, book and chapter, the highlighted text and
 * color, note text, local and server ids, sync flags and dates. It also carries the WPF brush and
 * visibility values used for display.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WinOfflineReader.Model
{
    public class EpubHighlightModel
    {
        public EpubHighlightModel()
        {
        }

        public string userid { get; set; }

        public Int64 siteid { get; set; }

        public string damsid { get; set; }

        public int highlightId { get; set; }

        public string noteDescription { get; set; }

        public string highlight_color { get; set; }

        public string highlightText { get; set; }

        public string type { get; set; }

        public string pageNum { get; set; }

        public Int64 chapter_number { get; set; }

        public int productid { get; set; }
        public string opfid { get; set; }
        public string highlightvalue { get; set; }
        public string acthighlight { get; set; }
        /// <summary>
        /// createddate and displaydate are strings, while modifieddate is a 64-bit number, so the
        /// three dates are stored in different forms.
        /// </summary>
        public string createddate { get; set; }
        public string displaydate { get; set; }
        public int highlightWordCount { get; set; }
        public int serverSaveHighlightId { get; set; }
        public string flag { get; set; }

        public string deleteflag { get; set; }

        /// <summary>
        /// privacy holds a string and privacy_visible holds a WPF Visibility; the model itself does
        /// not keep the two in step.
        /// </summary>
        public string privacy { get; set; }

        public Int64 modifieddate { get; set; }

        public string selectionTitle { get; set; }

        public string location { get; set; }

        public SolidColorBrush backColor { get; set; }

        public Visibility privacy_visible { get; set; }
        public string annotationId { get; set; }
    }
}

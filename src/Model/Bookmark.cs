/*
 * Holds one ePub bookmark: its owner, book and chapter, title, page and position, local and server
 * ids, and sync flags. It also carries the WPF values used when the bookmark is shown in a list.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WinOfflineReader.Model
{
    public class Bookmark
    {
        public Bookmark()
        {
        }

        public string userid { get; set; }

        public string damsid { get; set; }

        public Int64 site_id { get; set; }

        public Int64 chapter_number { get; set; }

        public string bookmarktitle { get; set; }

        public string page_no { get; set; }

        /// <summary>
        /// createddate and modifieddate are 64-bit numbers, while displayDate is a separate string,
        /// so the shown date must be set alongside them rather than taken from them here.
        /// </summary>
        public Int64 createddate { get; set; }

        public Double pagePer { get; set; }

        public int bookmarkid { get; set; }

        public Int64 modifieddate { get; set; }

        public string opf_id { get; set; }

        public string act_bkmark { get; set; }

        public int serverbookmarkid { get; set; }

        public string serverbookmarktitle { get; set; }

        public string flag { get; set; }

        public string deleteflag { get; set; }

        /// <summary>
        /// privacy holds a WPF Visibility rather than a flag, so the view can bind to it directly.
        /// </summary>
        public Visibility privacy { get; set; }

        public string displayDate { get; set; }
        public string location { get; set; }
        public string dataStatus { get; set; }
        public SolidColorBrush backColor { get; set; }
    }
}

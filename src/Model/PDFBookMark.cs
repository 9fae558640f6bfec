/*
 * Holds one PDF bookmark: user, book and site ids as strings, the page number, a date string,
 * local and server ids, sync flags, a chapter label, and WPF brush and visibility values for
 * display.
 */
using System;
using System.Web;
using WinOfflineReader.Properties;
using System.Windows.Media;
using System.Windows;

namespace WinOfflineReader.Model
{
    public class PDFBookmark
    {
        public PDFBookmark()
        {
        }

        public string user_id { get; set; }

        public string dams_id { get; set; }

        public string site_id { get; set; }

        public Int64 PageNo { get; set; }

        public string Date { get; set; }

        public int bookmarkid { get; set; }

        public int serverbookmarkid { get; set; }

        public string serverbookmarktitle { get; set; }

        public string flag { get; set; }

        public string deleteflag { get; set; }

        public string Chapter { get; set; }

        public SolidColorBrush backColor { get; set; }

        public Visibility privacy { get; set; }
    }
}

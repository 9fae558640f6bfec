/*
 * Holds one PDF highlight: owner and book ids, two page numbers, two groups of coordinates, the
 * selected text and color, local and server ids, and sync flags. It also carries XFDF coordinate
 * text and WPF display values.
 */
using System;
using System.Web;
using WinOfflineReader.Properties;
using System.Windows.Media;
using System.Windows;

namespace WinOfflineReader.Model
{
    public class PDFHighlight
    {
        public PDFHighlight()
        {
        }

        public string user_id { get; set; }

        public string dams_id { get; set; }

        public string site_id { get; set; }

        public Int64 PageNo { get; set; }

        public Int64 NextPageNo { get; set; }

        public string Date { get; set; }

        public int highlightid { get; set; }

        public string color_code { get; set; }

        public string selectedtext { get; set; }

        /// <summary>
        /// Every coordinate is kept as a string, so any arithmetic on them needs parsing first. The
        /// Page2_ fields form a second, separate group of four.
        /// </summary>
        public string X1 { get; set; }

        public string Y1 { get; set; }

        public string X2 { get; set; }

        public string Y2 { get; set; }

        public string Page2_X1 { get; set; }

        public string Page2_Y1 { get; set; }

        public string Page2_X2 { get; set; }

        public string Page2_Y2 { get; set; }

        public int serverhighlightid { get; set; }

        public string serverhighlighttitle { get; set; }

        public string serverhighlightDescription { get; set; }

        public string flag { get; set; }

        public string deleteflag { get; set; }

        public string Chapter { get; set; }

        /// <summary>
        /// underline is a string, not a bool, so checks compare its text.
        /// </summary>
        public string underline { get; set; }

        public Visibility privacy { get; set; }

        public SolidColorBrush backColor { get; set; }

        /// <summary>
        /// XFDFCoordinates holds coordinate text apart from the X1 to Page2_Y2 fields; the class
        /// does not keep the two in step.
        /// </summary>
        public string XFDFCoordinates { get; set; }

    }
}

/*
 * Holds one PDF note: owner and book ids, the note's id, text and color, two page numbers with
 * coordinate strings, the selected text, server ids, sync flags and display values, plus a PDFTron
 * annotation object.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WinOfflineReader.Model
{
    public class PDFNoteModel
    {
        public PDFNoteModel()
        {
        }

        public string user_id { get; set; }

        public string dams_id { get; set; }

        public string site_id { get; set; }

        public string note_id { get; set; }

        public string note_description { get; set; }

        public string note_color { get; set; }

        public string x1 { get; set; }

        public string y1 { get; set; }

        public string x2 { get; set; }

        public string y2 { get; set; }

        /// <summary>
        /// The Page2_ names mix case (Page2_X1, but Page2_y1, Page2_x2 and Page2_y2), unlike
        /// PDFHighlight. Any mapping or binding by name must use these exact spellings.
        /// </summary>
        public string Page2_X1 { get; set; }

        public string Page2_y1 { get; set; }

        public string Page2_x2 { get; set; }

        public string Page2_y2 { get; set; }

        public Int64 PageNo { get; set; }

        public Int64 NextPageNo { get; set; }

        public string Date { get; set; }

        public string selectedtext { get; set; }

        public int servernoteid { get; set; }

        public string servernotetitle { get; set; }

        public string servernoteDescription { get; set; }

        public string flag { get; set; }

        public string deleteflag { get; set; }

        public string Chapter { get; set; }

        public string underline { get; set; }

        public Visibility privacy { get; set; }

        /// <summary>
        /// annot keeps a PDFTron annotation object inside the model, so this type cannot be used
        /// without the PDFTron library.
        /// </summary>
        public pdftron.PDF.Annot annot { get; set; }

        public SolidColorBrush backColor { get; set; }

        public string Origin { get; set; }

    }
}

/*
 * Holds one PDF search hit: a chapter label, the result text, a ready-made WPF TextBlock to show
 * it, page and chapter numbers, three visibility values, and the PDFTron Highlights for the match.
 */
using System;
using System.Windows.Controls;

namespace WinOfflineReader.Model
{
    public class PDFSearchModel
    {
        public PDFSearchModel()
        {
        }

        public string Chapter { get; set; }

        public string resultText { get; set; }

        public TextBlock diplayText { get; set; }

        public Int64 PageNo { get; set; }

        public Int64 ChapterNo { get; set; }

        public System.Windows.Visibility ChapterVisibilty { get; set; }

        public System.Windows.Visibility RelevencyVisibilty { get; set; }

        public System.Windows.Visibility visible { get; set; }

        public pdftron.PDF.Highlights highlights { get; set; }
    }
}

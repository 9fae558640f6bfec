namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Reading mode; stored in ioffline_pdf_settings.pdfView and as the EPUB reader mode of a book.
    /// </summary>
    public class ReaderViewType
    {
        public static readonly ReaderViewType SCROLL = new ReaderViewType("scroll");
        public static readonly ReaderViewType SWIPE = new ReaderViewType("swipe");

        private ReaderViewType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

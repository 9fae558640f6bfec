using System;

namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Book formats as held on BSBookModel.fileformat; the book list maps the stored codes 7 and 8
    /// to EPUB and PDF, and citationView compares with "epub" and "pdf".
    /// </summary>
    public class BookType
    {
        public static readonly BookType EPUB = new BookType("epub");
        public static readonly BookType PDF = new BookType("pdf");
        public static readonly BookType VideoBook = new BookType("videobook");

        private BookType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        /// <summary>
        /// The numeric code a format is stored under in ioffline_site_user_book.fileformat: 7 for
        /// EPUB and 8 for PDF, the codes the book list maps back to names. A format already given
        /// as a number keeps it; anything else is 0.
        /// </summary>
        public static int intBookType(string format)
        {
            if (string.Equals(format, EPUB.Value, StringComparison.OrdinalIgnoreCase))
                return 7;
            if (string.Equals(format, PDF.Value, StringComparison.OrdinalIgnoreCase))
                return 8;
            int code;
            return int.TryParse(format, out code) ? code : 0;
        }
    }
}

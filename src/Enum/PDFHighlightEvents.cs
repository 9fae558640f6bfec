/*
 * Fixed set of PDF highlight actions as shared static instances, carried by their Value strings;
 * the private constructor allows no others.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// PDF highlight command actions.
    /// </summary>
    public class PDFHighlightEvents
    {
        public static readonly PDFHighlightEvents AddHighlight = new PDFHighlightEvents("AddHighlight");
        public static readonly PDFHighlightEvents EditHighlight = new PDFHighlightEvents("EditHighlight");
        /// <summary>
        /// EditHighlightRange begins with EditHighlight, so a prefix or Contains test must check it
        /// first.
        /// </summary>
        public static readonly PDFHighlightEvents EditHighlightRange = new PDFHighlightEvents("EditHighlightRange");
        public static readonly PDFHighlightEvents DeleteHighlight = new PDFHighlightEvents("DeleteHighlight");

        private PDFHighlightEvents(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Holds the PDF view, cover view and page view settings as strings and brightness as an integer,
 * with no defaults or checks.
 */
namespace WinOfflineReader.Model
{
    public class PdfSettings
    {
        public PdfSettings()
        {
        }

        public string pdfView { get; set; }

        public int brightness { get; set; }

        public string coverView { get; set; }

        public string pageView { get; set; }
    }
}

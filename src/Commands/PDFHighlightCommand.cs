using System.Collections.ObjectModel;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Command object for PDF highlights: callers set the public fields, then call execute(),
    /// which dispatches on action. Highlights are rows of type 'H' in the PDF notes table, so
    /// highlightid is a note id there.
    /// </summary>
    public class PDFHighlightCommand
    {
        public string action = "";
        public int page_no = 0, nextpage_no = 0;
        public string x1, y1, x2, y2, Page2_x1, Page2_y1, Page2_x2, Page2_y2;
        public string color_code;
        public string highlight_text = "";
        public string XFDFCoordinates;
        public long highlightid;

        public PDFHighlightCommand()
        {
        }

        public void execute()
        {
            // An action matching no PDFHighlightEvents value does nothing and reports nothing.
            if (action == PDFHighlightEvents.AddHighlight.Value)
            {
                DBQueryManager.Instance.pdfAddHighlight(page_no.ToString(), nextpage_no.ToString(), highlight_text, color_code, x1, y1, x2, y2, Page2_x1, Page2_y1, Page2_x2, Page2_y2, XFDFCoordinates);
            }
            else if (action == PDFHighlightEvents.EditHighlight.Value)
            {
                // Soft delete of a highlight the server knows, so the next sync removes it there.
                DBQueryManager.Instance.pdfEditHighlight(highlightid);
            }
            else if (action == PDFHighlightEvents.EditHighlightRange.Value)
            {
                DBQueryManager.Instance.pdfEditHighlightRange(highlightid, Page2_x1, Page2_y1, Page2_x2, Page2_y2, nextpage_no.ToString());
            }
            else if (action == PDFHighlightEvents.DeleteHighlight.Value)
            {
                DBQueryManager.Instance.pdfDeleteHighlight(highlightid);
            }
        }

        /// <summary>
        /// Reads the newest highlight id from the database, so it should be called right after an
        /// add with no other insert in between.
        /// </summary>
        public string getLastInsertedID()
        {
            return DBQueryManager.Instance.pdfGetLastInsertedID();
        }

        public PDFHighlight getHighlight(string id)
        {
            return DBQueryManager.Instance.pdfGetHighlight(id);
        }

        /// <summary>
        /// True when the highlight has a server id, that is when it has been synced.
        /// </summary>
        public bool checkServerdetails()
        {
            return DBQueryManager.Instance.pdfcheckNoteServerdetails(highlightid);
        }

        public string getHighlightColor()
        {
            return DBQueryManager.Instance.pdfGetHighlightColor(highlightid);
        }

        public void editHighlightColor(string xfdf)
        {
            DBQueryManager.Instance.pdfEditHighlightColor(highlightid, color_code, xfdf);
        }

        /// <summary>
        /// Used by ReadInitCommand.getPDFHighlights to fill PDFViewModel; it is empty while
        /// highlightFeautureEnabled is false.
        /// </summary>
        public ObservableCollection<PDFHighlight> getAllHighlights()
        {
            ObservableCollection<PDFHighlight> highlightList = new ObservableCollection<PDFHighlight>();
            if (OfflineModel.Instance.highlightFeautureEnabled)
            {
                highlightList = DBQueryManager.Instance.pdfGetAllHighlights();
            }
            return highlightList;
        }
    }
}

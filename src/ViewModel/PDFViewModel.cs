/*
 * Holds the shared PDF bookmark, note and highlight collections behind a lazily created singleton,
 * and defines VDPPlayItem, a plain record for one video entry. ReaderViewModel keeps a list of
 * VDPPlayItem in AllVideoPanelState and the one in play in currentVideo.
 */
using System.Collections.ObjectModel;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Epub;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.ViewModel
{
    public class PDFViewModel
    {
        private ObservableCollection<PDFBookmark> pdfbookmarkArrColl = new ObservableCollection<PDFBookmark>();
        private ObservableCollection<PDFNoteModel> pdfnoteArrColl = new ObservableCollection<PDFNoteModel>();
        private ObservableCollection<PDFHighlight> pdfhighlightArrColl = new ObservableCollection<PDFHighlight>();
        private static PDFViewModel instance;

        /// <summary>
        /// Created on first access and reused afterwards, so all callers share one set of PDF
        /// collections.
        /// </summary>
        public static PDFViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PDFViewModel();
                }
                return instance;
            }
        }

        public ObservableCollection<PDFBookmark> PdfBookmarkArrColl
        {
            get
            {
                return pdfbookmarkArrColl;
            }
            // Swapping in a new collection sends no notification; code that holds the old
            // reference keeps working on the old list.
            set
            {
                pdfbookmarkArrColl = value;
            }
        }
        public ObservableCollection<PDFNoteModel> PdfNoteArrColl
        {
            get
            {
                return pdfnoteArrColl;
            }
            set
            {
                pdfnoteArrColl = value;
            }
        }
        public ObservableCollection<PDFHighlight> PdfHighlightArrColl
        {
            get
            {
                return pdfhighlightArrColl;
            }
            set
            {
                pdfhighlightArrColl = value;
            }
        }
    }
    /// <summary>
    /// Only the panel state has an explicit backing field; the other three are auto-properties with
    /// no checks.
    /// </summary>
    public class VDPPlayItem
    {
        public string title { get; set; }
        public string id { get; set; }
        /// <summary>
        /// The field is public too, so the panel state can be read or set either through the field
        /// or through ipanel_State, and both see the same value.
        /// </summary>
        public string _ipanel_State;
        public string ipanel_State { get
            {
                return _ipanel_State;
            }
            set 
            {
                 _ipanel_State = value;
            }
        }
        public string type { get; set; }
    }
}

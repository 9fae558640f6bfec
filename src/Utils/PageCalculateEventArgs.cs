/*
 * Carries the outcome of an ePub page count to listeners: the zoom, margin and font it was
 * measured with, the window and browser sizes, whether it failed, and each chapter's page count
 * with their total.
 */
using System.Collections.Generic;

namespace WinOfflineReader.Utils
{
    public class PageCalculateEventArgs : System.EventArgs
    {
        public long ZoomIndex { get; set; }
        public int Margin { get; set; }
        public double AppHeight { get; set; }
        public double AppWidth { get; set; }
        public double BrowserHeight { get; set; }
        public double BrowserWidth { get; set; }
        public string Font { get; set; }
        public bool IsBusy { get; set; }
        public bool IsErrorOccured { get; set; }
        public int MaxPage { get; set; }
        public int MaxChapter { get; set; }
        public List<int> ListOfChapter { get; set; }
    }
}

namespace WinOfflineReader.Model
{
    /// <summary>
    /// One step of the EPUB back history: the chapter in scroll mode, the book-wide page in swipe
    /// mode.
    /// </summary>
    public class HistoryModel
    {
        public int chapterNo { get; set; }

        public int pageNo { get; set; }

        public double pagePer { get; set; }
    }
}

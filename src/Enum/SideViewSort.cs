namespace WinOfflineReader.Enum
{
    /// <summary>
    /// ORDER BY columns of the PDF side lists: bookmarks and notes in page order.
    /// </summary>
    public class SideViewSort
    {
        public static readonly SideViewSort Bookmark_chapter = new SideViewSort("bookmarkpagenumber");
        public static readonly SideViewSort Note_chapter = new SideViewSort("notepagenumber");

        private SideViewSort(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

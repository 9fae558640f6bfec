namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Bookshelf layout (OfflineModel.BookView), the same names as the toolbar buttons.
    /// </summary>
    public class bookView
    {
        public static readonly bookView Thumbnailview = new bookView("ThumbnailView");
        public static readonly bookView Listview = new bookView("ListView");

        private bookView(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

namespace WinOfflineReader.Enum
{
    /// <summary>
    /// The screen on show (OfflineModel.currentPage, BSController.screenVisiblity); GETBOOKS is the
    /// "GetBooks" that Offline.xaml.cs compares with.
    /// </summary>
    public class Screen
    {
        public static readonly Screen BOOKSHELF = new Screen("Bookshelf");
        public static readonly Screen GETBOOKS = new Screen("GetBooks");
        public static readonly Screen READER = new Screen("Reader");

        private Screen(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

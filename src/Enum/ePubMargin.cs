namespace WinOfflineReader.Enum
{
    /// <summary>
    /// EPUB page margin in pixels: the left margin and column gap of the page and the right margin
    /// of the document in swipe mode.
    /// </summary>
    public class ePubMargin
    {
        public static readonly ePubMargin Narrow = new ePubMargin(20);
        public static readonly ePubMargin Medium = new ePubMargin(40);
        public static readonly ePubMargin Wide = new ePubMargin(60);

        private ePubMargin(int value)
        {
            Value = value;
        }

        public int Value { get; set; }
    }
}

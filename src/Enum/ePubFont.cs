namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Default EPUB font (OfflineModel.ePubfont), the one PageInfo and the reader fall back to.
    /// </summary>
    public class ePubFont
    {
        public static readonly ePubFont DefaultBrigthtness = new ePubFont("Gandhi Serif");

        private ePubFont(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

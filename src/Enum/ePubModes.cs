namespace WinOfflineReader.Enum
{
    /// <summary>
    /// EPUB reading themes (OfflineModel.ePubMode), compared with "normal", "sepia" and "night".
    /// </summary>
    public class ePubModes
    {
        public static readonly ePubModes Normal = new ePubModes("normal");
        public static readonly ePubModes Sepia = new ePubModes("sepia");
        public static readonly ePubModes Night = new ePubModes("night");

        private ePubModes(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

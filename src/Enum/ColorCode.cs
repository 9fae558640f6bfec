namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Highlight and note colours of the PDF reader, as hex strings ColorConverter reads; the same
    /// palette as the EPUB reader. underline marks an underline instead of a colour.
    /// </summary>
    public class ColorCode
    {
        public static readonly ColorCode purple = new ColorCode("#dfbdf9");
        public static readonly ColorCode lightBlue = new ColorCode("#78b4f3");
        public static readonly ColorCode lightGreen = new ColorCode("#91ec88");
        public static readonly ColorCode yellow = new ColorCode("#ffff55");
        public static readonly ColorCode red = new ColorCode("#ff0000");
        public static readonly ColorCode white = new ColorCode("#ffffff");
        public static readonly ColorCode underline = new ColorCode("underline");

        private ColorCode(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

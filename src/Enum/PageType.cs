namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Pages shown at once; stored in ioffline_pdf_settings.PageView.
    /// </summary>
    public class PageType
    {
        public static readonly PageType SINGLE = new PageType("single");
        public static readonly PageType DOUBLE = new PageType("double");

        private PageType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

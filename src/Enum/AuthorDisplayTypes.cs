namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Label shown before a book's author line: Author when author_name is stored, By when the
    /// "By" column is shown instead (DBQueryManager.InsightsAndSearch).
    /// </summary>
    public class AuthorDisplayTypes
    {
        public static readonly AuthorDisplayTypes Author = new AuthorDisplayTypes("Author: ");
        public static readonly AuthorDisplayTypes By = new AuthorDisplayTypes("By: ");

        private AuthorDisplayTypes(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

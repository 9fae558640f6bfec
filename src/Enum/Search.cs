/*
 * Two search modes as shared static instances carried by their Value strings; the private
 * constructor allows no others.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Which search is active (OfflineModel.currentSearch).
    /// </summary>
    public class Search
    {
        public static readonly Search EBOOKSEARCH = new Search("EbookSearch");
        public static readonly Search GETBOOKSEARCH = new Search("GetBookSearch");

        private Search(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

/*
 * Names the shelf actions as a closed set of shared static instances: the private constructor lets
 * only the fields below exist, and callers pass an instance around and read its action string
 * through Value.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Actions of AddshelfCommand and UpdateShelfBookCommand, compared exactly.
    /// </summary>
    public class AddshelfEvent
    {
        public static readonly AddshelfEvent ADDSHELF = new AddshelfEvent("AddShelf");
        public static readonly AddshelfEvent ADDSHELFWITHBOOK = new AddshelfEvent("AddShelfWithBook");
        public static readonly AddshelfEvent RENAMESHELF = new AddshelfEvent("RenameShelf");
        public static readonly AddshelfEvent DELETESHELF = new AddshelfEvent("DeleteShelf");
        public static readonly AddshelfEvent DELETESHELFBOOK = new AddshelfEvent("DeleteShelfBook");
        public static readonly AddshelfEvent GETALLSHELF = new AddshelfEvent("GetAllShelf");
        /// <summary>
        /// Only the Value strings reach the commands, so the field names DUPICATECOUNT and
        /// DUPICATESHELF can be renamed freely, while editing a string such as DuplicateCount
        /// changes what gets matched.
        /// </summary>
        public static readonly AddshelfEvent DUPICATECOUNT = new AddshelfEvent("DuplicateCount");
        public static readonly AddshelfEvent DUPICATESHELF = new AddshelfEvent("DuplicateShelf");
        public static readonly AddshelfEvent ADDBOOK = new AddshelfEvent("AddBook");
        public static readonly AddshelfEvent UPDATESHELFBOOK = new AddshelfEvent("UpdateShelfBook");

        private AddshelfEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

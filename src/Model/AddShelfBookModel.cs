
/*
 * A mutable record of four identifiers (shelf, dams, site and user), with no logic of its own.
 */
namespace WinOfflineReader.Model
{
    public class AddShelfBookModel
    {
        public AddShelfBookModel()
        {

        }
        public int shelfId { get; set; }
        public string damsId { get; set; }
        public int siteId { get; set; }
        public string userId { get; set; }

    }
}

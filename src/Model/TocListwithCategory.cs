using System.Collections.ObjectModel;

namespace WinOfflineReader.Model
{
    /// <summary>
    /// A category header of the enhanced media list with its thumbs, ordered by category_order.
    /// </summary>
    public class TocListwithCategory
    {
        public string category { get; set; }

        public int category_order { get; set; }

        public ObservableCollection<EnhancedThumbModel> MediaArr { get; set; }
    }
}

/*
 * Holds pie segments in an observable list that raises change notifications, with a settable name.
 */
using System.Collections.ObjectModel;



namespace WinOfflineReader.View
{
    public class DataCollection<T> : ObservableCollection<T> where T : PieControls.PieSegment
    {
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public string CollectionName { get; set; }

        public DataCollection()
            : base()
        {
        }
    }
}

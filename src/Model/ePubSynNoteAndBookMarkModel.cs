/*
 * Shapes ePub bookmark and highlight sync data. Each record class holds one item's ids, text,
 * position and dates as strings. Each offline class wraps account and device ids, a last sync
 * time, and a container that splits records into insert, delete and update collections. The
 * containers create their collections on construction, so a new envelope always starts with three
 * empty, non-null lists.
 */
using System.Windows;
using WinOfflineReader.Model;
using System.Collections.ObjectModel;

namespace WinOfflineReader.Model
{
    #region ePub Book Mark Sync Service Model

    /// <summary>
    /// Uses public fields rather than properties, so WPF data binding cannot reach its members;
    /// every value, dates included, is a string.
    /// </summary>
    public class ePubSyncBookmarkModel
    {

        public string serverId;

        public string damsId;

        public string selectionTitle;

        public string path;

        public string actBookmark;

        public string opfId;

        public string origin;

        public string devId;

        public string offlineId;

        public string createdDate;

        public string modifiedDate;

        public string  dataStatus;
    };

    public class ePubSyncBookmarksOfflineModel
    {
        public string IPCAccountId;
        public string devId;
        public string deviceId;
        public string lastsynctime;
        public string userId;
        public string uid;

        /// <summary>
        /// bookmarks is created together with the envelope, so callers can add records straight
        /// away without a null check.
        /// </summary>
        public ePubsyncBookmarksModel bookmarks = new ePubsyncBookmarksModel();

    }

    public class ePubsyncBookmarksModel
    {
        /// <summary>
        /// The three collections are separate, and nothing here stops one record from being placed
        /// in more than one of them.
        /// </summary>
        public ObservableCollection<ePubSyncBookmarkModel> insertRecord = new ObservableCollection<ePubSyncBookmarkModel>();

        public ObservableCollection<ePubSyncBookmarkModel> deleteRecord = new ObservableCollection<ePubSyncBookmarkModel>();

        public ObservableCollection<ePubSyncBookmarkModel> updateRecord = new ObservableCollection<ePubSyncBookmarkModel>();
    }


    #endregion

    #region ePub Notes Sync Service Model

    /// <summary>
    /// Unlike the bookmark record, this class uses properties, so its members can be bound. It also
    /// carries highlight, note and color values alongside the shared sync fields.
    /// </summary>
    public class ePubSyncNoteModel
    {

        public string serverId { get; set; }

        public string damsId { get; set; }

        public string selectionTitle { get; set; }

        public string path { get; set; }

        public string actHighlight { get; set; }

        public string highlightValue { get; set; }

        public string highlightText { get; set; }

        public string opfId { get; set; }

        public string type { get; set; }

        public string noteText { get; set; }

        public string colorCode { get; set; }

        public string origin { get; set; }

        public string devId { get; set; }

        public string offlineId { get; set; }

        public string status { get; set; }

        public string createdDate { get; set; }

        public string modifiedDate { get; set; }

        public string dataStatus { get; set; }

    };



    public class ePubSyncNoteOfflineModel
    {
        public string IPCAccountId;
        public string devId;
        public string deviceId;
        public string lastsynctime;
        public string userId;
        public string uid;

        /// <summary>
        /// highlights holds ePubSyncNoteModel records, so notes and highlights share one container.
        /// </summary>
        public ePubsyncHighlightsModel highlights = new ePubsyncHighlightsModel();

    }

    public class ePubsyncHighlightsModel
    {
        public ObservableCollection<ePubSyncNoteModel> insertRecord = new ObservableCollection<ePubSyncNoteModel>();

        public ObservableCollection<ePubSyncNoteModel> deleteRecord = new ObservableCollection<ePubSyncNoteModel>();

        public ObservableCollection<ePubSyncNoteModel> updateRecord = new ObservableCollection<ePubSyncNoteModel>();
    }

    #endregion ePub Notes Sync Service Model.
}

/*
 * Shapes PDF bookmark, highlight and note sync data as public string fields. There are record
 * classes for a bookmark, a highlight and a note. The offline envelopes for bookmarks and notes
 * hold account, device and sync-time ids, plus insert, delete and update collections that are
 * created with the container.
 */
using System.Windows;
using WinOfflineReader.Model;
using System.Collections.ObjectModel;

namespace WinOfflineReader.Model
{
    #region pdf Book Mark Sync Service Model

    public class PDFSyncBookmarkModel
    {

        public string damsId;

        public string origin;

        public string createdDate;

        public string selectionTitle;

        public string bookmarkPageNumber;

        public string bookmarkDescription;

        public string modifiedDate;

        public string serverId;

        public string noteWindowColor;

        public string offlineId;

        public string dataStatus;

    };

    /// <summary>
    /// The bookmark envelope also carries appVer, local and version, which the note envelope lacks;
    /// neither has the userId that the ePub envelopes carry.
    /// </summary>
    public class pdfSyncBookmarkOfflineModel
    {
        public string IPCAccountId;
        public string devId;
        public string deviceId;
        public string lastsynctime;
        public string uid;
        public string appVer;
        public string local;
        public string version;

        /// <summary>
        /// Created together with the envelope, so its three collections exist from the start.
        /// </summary>
        public pdfSyncBookmarksModel bookmarks = new pdfSyncBookmarksModel();

    }

    public class pdfSyncBookmarksModel
    {
        public ObservableCollection<PDFSyncBookmarkModel> insertRecord = new ObservableCollection<PDFSyncBookmarkModel>();

        public ObservableCollection<PDFSyncBookmarkModel> deleteRecord = new ObservableCollection<PDFSyncBookmarkModel>();

        public ObservableCollection<PDFSyncBookmarkModel> updateRecord = new ObservableCollection<PDFSyncBookmarkModel>();

    }

    #endregion


    #region pdf Notes Sync Service Model

    /// <summary>
    /// Every field is a string, including highlightWordCount, pageNumber and isActive, so counts
    /// and flags need parsing before numeric or boolean use.
    /// </summary>
    public class PDFSyncHighlightModel
    {

        public string serverId;

        public string damsId;

        public string userId;

        public string highlightText;

        public string highlightWordCount;

        public string pageNumber;

        public string startCood;

        public string endCood;

        public string highlightColor;

        public string tag;

        public string offlineId;

        public string origin;

        public string createdDate;

        public string modifiedDate;

        public string isActive;

        public string dataStatus;
    };

    /// <summary>
    /// Page numbers, coordinates and page width are kept as strings, so any numeric use needs
    /// conversion first.
    /// </summary>
    public class PDFSyncNoteModel
    {

        public string serverId;

        public string selectionTitle;

        public string noteDescription;

        public string damsId;

        public string noteNumber;

        public string notePageNumber;

        public string notenextPageNumber;

        public string noteXcoordinate;

        public string noteYcoordinate;

        public string noteWindowColor;

        public string notePageWidth;

        public string modifiedDate;

        public string offlineId;

        public string origin;

        public string createdDate;

        public string dataStatus;

    };

    public class pdfSyncNoteOfflineModel
    {
        public string IPCAccountId;
        public string devId;
        public string deviceId;
        public string lastsynctime;
        public string uid;

        /// <summary>
        /// Created together with the envelope, so its insert, delete and update collections are
        /// never null on a new instance.
        /// </summary>
        public pdfSyncNotesModel notes = new pdfSyncNotesModel();

    }

    public class pdfSyncNotesModel
    {
        public ObservableCollection<PDFSyncNoteModel> insertRecord = new ObservableCollection<PDFSyncNoteModel>();

        public ObservableCollection<PDFSyncNoteModel> deleteRecord = new ObservableCollection<PDFSyncNoteModel>();

        public ObservableCollection<PDFSyncNoteModel> updateRecord = new ObservableCollection<PDFSyncNoteModel>();
    }
    #endregion
}

/*
 * Holds the fixed vocabulary of reading-analytics events, one shared static instance per event
 * with its string in Value; the private constructor allows no others. The event names are
 * PascalCase and cover the app lifecycle, opening and loading a book, moving through it,
 * bookmarks, highlights, notes, search, reader settings and citations. ITEMREQUEST, ONLINE_SYNC
 * and OFFLINE_SYNC are labels used alongside those events rather than user actions. Because Value
 * is what gets stored and sent, editing a string changes what new rows and events carry, while
 * rows already written keep the old string.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Reading-analytics events: each Value is the event_type sent to the insight stream and kept in
    /// Scholar_Insight.event_name. ITEMREQUEST is the metricType of every event. ONLINE_SYNC and
    /// OFFLINE_SYNC mark Scholar_Insight.server_synced, whose column default is OFFLINE.
    /// </summary>
    public class ScholarInsightType
    {
        /// <summary>
        /// The four app lifecycle names differ only in their last word: Open, Close, Background and
        /// Foreground.
        /// </summary>
        public static readonly ScholarInsightType APPOPEN = new ScholarInsightType("AppOpen");
        public static readonly ScholarInsightType APPCLOSE = new ScholarInsightType("AppClose");
        public static readonly ScholarInsightType APPBACKGROUND = new ScholarInsightType("AppBackground");
        public static readonly ScholarInsightType APPFOREGROUND = new ScholarInsightType("AppForeground");
        /// <summary>
        /// BookOpen and ReaderLoaded are followed by one view event per format, EpubView and
        /// PdfView; no other format has a view name here.
        /// </summary>
        public static readonly ScholarInsightType BOOKOPEN = new ScholarInsightType("BookOpen");
        public static readonly ScholarInsightType READERLOADED = new ScholarInsightType("ReaderLoaded");
        public static readonly ScholarInsightType EPUBVIEW = new ScholarInsightType("EpubView");
        public static readonly ScholarInsightType PDFVIEW = new ScholarInsightType("PdfView");
        public static readonly ScholarInsightType DOWNLOADCOMPLETE = new ScholarInsightType("DownloadComplete");
        public static readonly ScholarInsightType BACKTOBOOKSHELF = new ScholarInsightType("BackToBookshelf");
        public static readonly ScholarInsightType LASTREADLOCATION = new ScholarInsightType("LastReadLocation");
        /// <summary>
        /// Each way of moving through a book has its own name: first, last and go-to page clicks,
        /// slider changes, navigation, and internal or external links.
        /// </summary>
        public static readonly ScholarInsightType FIRSTPAGECLICK = new ScholarInsightType("FirstPageClick");
        public static readonly ScholarInsightType LASTPAGECLICK = new ScholarInsightType("LastPageClick");
        public static readonly ScholarInsightType GOTOPAGECLICK = new ScholarInsightType("GoToPageClick");
        public static readonly ScholarInsightType SLIDERVALUECHANGE = new ScholarInsightType("SliderValueChange");
        public static readonly ScholarInsightType NAVIGATION = new ScholarInsightType("Navigation");
        public static readonly ScholarInsightType INTERNALLINK = new ScholarInsightType("InternalLink");
        public static readonly ScholarInsightType EXTERNALLINK = new ScholarInsightType("ExternalLink");
        /// <summary>
        /// Side lists come in pairs of a ListClick and an ItemClick name: the TOC here, and the
        /// same pattern for bookmarks, highlights and notes below.
        /// </summary>
        public static readonly ScholarInsightType TOCLISTCLICK = new ScholarInsightType("TocListClick");
        public static readonly ScholarInsightType TOCITEMCLICK = new ScholarInsightType("TocItemClick");
        public static readonly ScholarInsightType BOOKMARKADD = new ScholarInsightType("BookmarkAdd");
        public static readonly ScholarInsightType BOOKMARKDELETE = new ScholarInsightType("BookmarkDelete");
        public static readonly ScholarInsightType BOOKMARKLISTCLICK = new ScholarInsightType("BookmarkListClick");
        public static readonly ScholarInsightType BOOKMARKITEMCLICK = new ScholarInsightType("BookmarkItemClick");
        /// <summary>
        /// Highlights and notes each use the same seven verbs, Add, Save, Edit, Update, Delete,
        /// ListClick and ItemClick, so Add and Save, and Edit and Update, are separate event names.
        /// </summary>
        public static readonly ScholarInsightType HIGHLIGHTADD = new ScholarInsightType("HighlightAdd");
        public static readonly ScholarInsightType HIGHLIGHTSAVE = new ScholarInsightType("HighlightSave");
        public static readonly ScholarInsightType HIGHLIGHTEDIT = new ScholarInsightType("HighlightEdit");
        public static readonly ScholarInsightType HIGHLIGHTUPDATE = new ScholarInsightType("HighlightUpdate");
        public static readonly ScholarInsightType HIGHLIGHTDELETE = new ScholarInsightType("HighlightDelete");
        public static readonly ScholarInsightType HIGHLIGHTLISTCLICK = new ScholarInsightType("HighlightListClick");
        public static readonly ScholarInsightType HIGHLIGHTITEMCLICK = new ScholarInsightType("HighlightItemClick");
        public static readonly ScholarInsightType NOTEADD = new ScholarInsightType("NoteAdd");
        public static readonly ScholarInsightType NOTESAVE = new ScholarInsightType("NoteSave");
        public static readonly ScholarInsightType NOTEEDIT = new ScholarInsightType("NoteEdit");
        public static readonly ScholarInsightType NOTEUPDATE = new ScholarInsightType("NoteUpdate");
        public static readonly ScholarInsightType NOTEDELETE = new ScholarInsightType("NoteDelete");
        public static readonly ScholarInsightType NOTELISTCLICK = new ScholarInsightType("NoteListClick");
        public static readonly ScholarInsightType NOTEITEMCLICK = new ScholarInsightType("NoteItemClick");
        /// <summary>
        /// Search has four names: the button click, the item, the result, and found and not found
        /// as two separate outcomes.
        /// </summary>
        public static readonly ScholarInsightType SEARCHBUTTONCLICK = new ScholarInsightType("SearchButtonClick");
        public static readonly ScholarInsightType SEARCHITEM = new ScholarInsightType("SearchItem");
        public static readonly ScholarInsightType SEARCHRESULT = new ScholarInsightType("SearchResult");
        public static readonly ScholarInsightType SEARCHFOUND = new ScholarInsightType("SearchFound");
        public static readonly ScholarInsightType SEARCHNOTFOUND = new ScholarInsightType("SearchNotFound");
        /// <summary>
        /// Font size has a general FontSizeChange as well as separate Increased and Decreased
        /// names.
        /// </summary>
        public static readonly ScholarInsightType SETTINGCLICK = new ScholarInsightType("SettingClick");
        public static readonly ScholarInsightType FONTSIZECHANGE = new ScholarInsightType("FontSizeChange");
        public static readonly ScholarInsightType FONTSIZEINCREASED = new ScholarInsightType("FontSizeIncreased");
        public static readonly ScholarInsightType FONTSIZEDECREASED = new ScholarInsightType("FontSizeDecreased");
        public static readonly ScholarInsightType FONTTYPECHANGE = new ScholarInsightType("FontTypeChange");
        public static readonly ScholarInsightType COLORTHEMECHANGED = new ScholarInsightType("ColorThemeChanged");
        /// <summary>
        /// The field MARGINESETTING carries the value MarginSetting, and the value is the stored
        /// string.
        /// </summary>
        public static readonly ScholarInsightType MARGINESETTING = new ScholarInsightType("MarginSetting");
        public static readonly ScholarInsightType ZOOM = new ScholarInsightType("Zoom");
        /// <summary>
        /// One name marks closing the citation view, and one per style carries its own value:
        /// ApaCitation, MlaCitation and ChicagoCitation.
        /// </summary>
        public static readonly ScholarInsightType CITATIONCLOSED = new ScholarInsightType("CitationClosed");
        public static readonly ScholarInsightType APACITATION = new ScholarInsightType("ApaCitation");
        public static readonly ScholarInsightType MLACITATION = new ScholarInsightType("MlaCitation");
        public static readonly ScholarInsightType CHICAGOCITATION = new ScholarInsightType("ChicagoCitation");
        public static readonly ScholarInsightType ITEMREQUEST = new ScholarInsightType("ItemRequest");
        /// <summary>
        /// Unlike the event names, these two values are upper case. A row written without
        /// server_synced holds OFFLINE, which compares equal to OFFLINE_SYNC.Value.
        /// </summary>
        public static readonly ScholarInsightType ONLINE_SYNC = new ScholarInsightType("ONLINE");
        public static readonly ScholarInsightType OFFLINE_SYNC = new ScholarInsightType("OFFLINE");

        private ScholarInsightType(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

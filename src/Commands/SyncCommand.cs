/*
 * Synchronises a reader's PDF and EPUB bookmarks, highlights and notes between the local database
 * and the server, as one command whose execute method branches on the action field. Each of the
 * four named actions posts one kind of pending local record. Any other action runs a full sync: in
 * Scholar mode it deletes, uploads, wipes the local tables and then pages the server copies back
 * in; otherwise it starts a set of online and offline requests and finally runs a
 * PrintBooksCommand. Requests go through the RESTService singleton, and replies arrive in handlers
 * attached to its events just before each call. Those handlers write through DBQueryManager, move
 * the stored sync time and raise notifyComplete or notifyError, so uid, site_id, siteUrl and
 * action must be set before execute is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WinOfflineReader.Utils;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.ViewModel;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Sync Command class of Command Pattern
    /// </summary>
    class SyncCommand : AbstractCommand
    {
        /// <summary>
        /// Base address for the non-Scholar request URLs. Paths such as
        /// "webcall/syncofflineusernotes" or "api/v2.0/epub/syncOfflineBookmarks" are appended by
        /// plain concatenation, so the joined URL has a slash between the parts only if this value
        /// ends with one.
        /// </summary>
        public string siteUrl;
        /// <summary>
        /// User id as text. It keys every local query and every UpdateServerSyncTime call, and the
        /// Scholar mappers run int.Parse on it. There it must be a decimal integer, or mapping
        /// throws: MapPdfBookmarkData and MapPdfAnnotationsData catch that, MapDataFromDbToServer
        /// does not.
        /// </summary>
        public string uid;
        /// <summary>
        /// Site id passed to the pending-record queries, the request parameters and
        /// UpdateServerSyncTime. The Scholar mappers and the download handlers take the tenant and
        /// site id from OfflineModel.Instance.pub_SiteId instead, so the two values are never
        /// compared here.
        /// </summary>
        public string site_id;
        public Hashtable data;
        /// <summary>
        /// Selects the branch in execute. The four post names are matched case-sensitively. Any
        /// other value, including null, since a switch on a null string falls to default, runs the
        /// full sync.
        /// </summary>
        public string action;

        /// <summary>
        /// Page-1 fetch URLs for Scholar annotations and bookmarks. Execute sets both only in
        /// Scholar mode and uses them for the first fetch after the local wipe. Later pages build
        /// their own URLs through GetURL with the incremented page count.
        /// </summary>
        public string personalizationBaseUrl;
        public string bookmarkBaseUrl;

        /// <summary>
        /// Passed unchanged as the event arguments of each notifyComplete call in the reply
        /// handlers. The command never reads or changes it, so the caller decides what listeners
        /// receive.
        /// </summary>
        public System.Windows.RoutedEventArgs RoutedEventArgs { get; set; }

        /// <summary>
        /// Executes the command
        /// </summary>
        public override void execute()
        {
            // With no connectivity, execute returns without sending anything and without raising
            // completion or an error. Callers see no event at all in that case. The check targets
            // a fixed outside address, not siteUrl, so a reachable internet with an unreachable
            // sync server still passes.
            if (RESTService.Instance.IsInternetAvailable("http://www.google.com/"))
            {
                // sb is filled only on the non-Scholar full-sync path, where it becomes siteUrl +
                // "webcall/" + "synconlineuserbookmarks". In Scholar mode it stays empty and is
                // never sent. The named post actions build their own builders instead.
                StringBuilder sb = new StringBuilder();
                if (OfflineModel.Instance.Scholar)
                {
                    // In Scholar mode both page-1 fetch URLs are computed before the switch, from
                    // pub_SiteURL and uid through GetURL. They are only used by the full-sync
                    // branch, but they are computed for every action.
                    personalizationBaseUrl = GetURL(1, "annotation");
                    bookmarkBaseUrl = GetURL(1, "bookmark");
                }
                else
                {
                    sb.Append(siteUrl);
                    sb.Append("webcall/");
                }
                // The stored sync time for this user and site is read once and sent with every
                // request below. Most of the sync reply handlers replace it afterwards with the
                // reply's TimeStamp through UpdateServerSyncTime, so the value sent by a later
                // sync depends on which replies succeeded.
                string lastServerSyncTime = DBQueryManager.Instance.getLastServerSynctime(uid, site_id);
                switch (action)
                {
                    // Posts the PDF bookmarks still pending for this user and site to the
                    // syncofflineuserbookmarks call. With none pending, no request is made and no
                    // handler runs, so neither notifyComplete nor notifyError is raised for this
                    // action.
                    case "PDFBookmarkSyncPost":
                        {
                            ObservableCollection<PDFSyncBookmarkModel> UnsyncedBookmarks = DBQueryManager.Instance.pdfGetunSyncedBookmarks(uid, site_id);

                            if (UnsyncedBookmarks.Count > 0)
                            {
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("webcall/");
                                sb1.Append("syncofflineuserbookmarks");
                                string[] parameters1 = { ReaderViewModel.Instance.physicalKey, uid, "", "1", site_id, "5", lastServerSyncTime, "en_IN", Constants.version };
                                // The handler is attached before the request, so it is in place
                                // whenever RESTService raises the reply event.
                                // syncOfflineBookmarkCompleted then records the server ids against
                                // the offline ids, deletes what the server lists and advances the
                                // sync time.
                                RESTService.Instance.SyncPDFBookmarkEvent += new RESTService.SyncPDFBookmarkEventHandler(syncOfflineBookmarkCompleted);
                                RESTService.Instance.PDFOfflineSyncBookmark(sb1.ToString(), UnsyncedBookmarks, ReaderViewModel.Instance.physicalKey, uid, "1", site_id, "5", lastServerSyncTime, "en_IN", Constants.version);
                            }
                        }
                        break;
                    case "PDFNoteSyncPost":
                        {
                            ObservableCollection<PDFSyncNoteModel> UnsyncedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            ObservableCollection<PDFSyncNoteModel> SyncedUpdatedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            // Both collections created above are replaced: UnsyncedNotes by the
                            // query result and SyncedUpdatedNotes by a fresh empty collection that
                            // the loop below fills.
                            UnsyncedNotes = DBQueryManager.Instance.pdfGetunSyncedNotes(uid, site_id);
                            SyncedUpdatedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            int count = UnsyncedNotes.Count;
                            for (int i = 0; i < count; i++)
                            {
                                // The guard after the loop tests the unfiltered list, so three
                                // pending notes that all have an empty selectionTitle still cause
                                // a request, carrying an empty collection. A null selectionTitle
                                // is not equal to "" and is kept.
                                if (UnsyncedNotes[i].selectionTitle != "")// TO avoid same note being saved multiple time
                                {
                                    SyncedUpdatedNotes.Add(UnsyncedNotes[i]);
                                }
                            }
                            if (UnsyncedNotes.Count > 0)
                            {
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("webcall/");
                                sb1.Append("syncofflineusernotes");
                                string[] parameters1 = { ReaderViewModel.Instance.physicalKey, uid, "", "1", site_id, "5", lastServerSyncTime, "en_IN", Constants.version };
                                // SyncPDFofflineNoteCompleted pairs the returned server ids with
                                // the offline ids, removes the rows the server lists for deletion,
                                // marks updated rows and advances the sync time.
                                RESTService.Instance.SyncPDFofflineNoteEvent += new RESTService.SyncPDFNoteResponseEventHandler(SyncPDFofflineNoteCompleted);
                                RESTService.Instance.HttpPostSyncOfflinePDFNotes(sb1.ToString(), SyncedUpdatedNotes, ReaderViewModel.Instance.physicalKey, uid, site_id, "5", lastServerSyncTime);
                            }
                        }
                        break;
                    // EPUB bookmarks follow the same pattern on the v2.0 EPUB endpoint instead of
                    // webcall: query the pending rows, post only if any exist, and handle the
                    // reply in epubOfflineBookmarkCompleted. The parameters are sent in a
                    // different order from the PDF calls.
                    case "epubBookmarkSyncPost":
                        {
                            ObservableCollection<ePubSyncBookmarkModel> epubUnsyncedBookmarks = DBQueryManager.Instance.epubGetunSyncedBookmarks(uid, site_id);

                            if (epubUnsyncedBookmarks.Count > 0)
                            {
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("api/v2.0/epub/syncOfflineBookmarks");
                                string[] parameters1 = { site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid };
                                RESTService.Instance.SyncEpubOfflineBookmarkEvent += new RESTService.SyncEpubBookmarkHandler(epubOfflineBookmarkCompleted);
                                RESTService.Instance.HttpPostSyncePubBookmark(sb1.ToString(), epubUnsyncedBookmarks, site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid);
                            }
                        }
                        break;
                    // EPUB highlights and notes share one pending query and one endpoint,
                    // syncOfflineHighlights. epubOfflineHighlightCompleted stores the returned
                    // server ids, deletes listed rows and marks updates.
                    case "epubNoteSyncPost":
                        {
                            ObservableCollection<ePubSyncNoteModel> epubUnsyncedNotes = DBQueryManager.Instance.epubGetunSyncedNotes(uid, site_id);

                            if (epubUnsyncedNotes.Count > 0)
                            {
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("api/v2.0/epub/syncOfflineHighlights");
                                string[] parameters1 = { site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid };
                                RESTService.Instance.SyncEpubOfflineNoteEvent += new RESTService.SyncEpubNoteHandler(epubOfflineHighlightCompleted);
                                RESTService.Instance.HttpSyncOfflineePubNote(sb1.ToString(), epubUnsyncedNotes, site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid);
                            }
                        }
                        break;

                    // Any other action runs a full two-way sync. Scholar mode sends deletions and
                    // uploads through REST calls, the uploads returning a success flag, and then
                    // fetches the server state through paged events. The other mode starts a set
                    // of online and offline requests whose results each arrive in their own
                    // handler.
                    default:
                        if (OfflineModel.Instance.Scholar)
                        {
                            // Server-side deletions come first. The id of each annotation deleted
                            // offline is sent in its own call. Their results are not folded into
                            // uploaded, so a delete that fails on the server does not stop the
                            // wipe and refetch below, and the refetch can bring that record back.
                            List<int> id = DBQueryManager.Instance.GetDeletedAnnotations(uid);
                            if (id != null)
                            {
                                if (id.Count > 0)
                                {
                                    for (int i = 0; i < id.Count; i++)
                                    {
                                        RESTService.Instance.DeleteAnnotationsFromServer(id[i]);
                                    }
                                }
                            }

                            // PDF annotation deletions use the same DeleteAnnotationsFromServer
                            // call as the EPUB ones above, with the same null and empty guard,
                            // written as one condition.
                            List<int> PdfAnnotationIdList = DBQueryManager.Instance.GetDeletedPdfAnnotations(uid);
                            if (PdfAnnotationIdList != null && PdfAnnotationIdList.Count > 0)
                            {
                                for (int i = 0; i < PdfAnnotationIdList.Count; i++)
                                {
                                    RESTService.Instance.DeleteAnnotationsFromServer(PdfAnnotationIdList[i]);
                                }
                            }


                            // DeleteBookmarks tolerates a null or empty list, so both bookmark
                            // kinds are passed straight from their queries without checks here.
                            List<int> PdfBookmarkIdList = DBQueryManager.Instance.GetDeletedPdfBookmarks(uid);
                            DeleteBookmarks(PdfBookmarkIdList);

                            List<int> epubBookmarkIdList = DBQueryManager.Instance.GetDeletedEpubBookmarks(uid);
                            DeleteBookmarks(epubBookmarkIdList);


                            // Stays true only while the server confirms each insert and update below.
                            bool uploaded = true;

                            // The false flag selects the EPUB annotations sent as inserts. The
                            // same query with true later selects the ones sent as updates. Inserts
                            // of every kind run before any update.
                            ObservableCollection<EpubHighlightModel> epubHighlights = DBQueryManager.Instance.GetOfflineEpubAnnotations(uid, false);
                            if (epubHighlights != null && epubHighlights.Count > 0)
                            {
                                // MapDataFromDbToServer has no catch. A row with a non-numeric
                                // damsid or chapter_number, or a non-numeric uid, throws out of
                                // execute before the wipe, and the later uploads in this sync are
                                // not sent.
                                var jsonObjectEpubAnnotations = MapDataFromDbToServer(epubHighlights);

                                foreach (Json.RootObject item in jsonObjectEpubAnnotations)
                                {
                                    String epubAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                                    // The &= keeps uploaded false once any call fails, while the
                                    // remaining records are still sent. For example, results true,
                                    // false, true leave it false, so the local tables are kept for
                                    // the next sync.
                                    uploaded &= RESTService.Instance.SyncAnnotationsData(epubAnnotationJson);
                                }
                            }

                            // Offline PDF bookmarks are sent as inserts. Records that fail to map
                            // are dropped by MapPdfBookmarkData before this loop, so they never
                            // clear uploaded and are lost in the later wipe.
                            ObservableCollection<PDFBookmark> pdfOfflineBookmarklist = DBQueryManager.Instance.pdfGetOfflineBookmarkList(uid);
                            if (pdfOfflineBookmarklist != null && pdfOfflineBookmarklist.Count > 0)
                            {
                                var jsonObjectofPdfBookmark = MapPdfBookmarkData(pdfOfflineBookmarklist);

                                foreach (Utils.PdfBookMarkObject item in jsonObjectofPdfBookmark)
                                {
                                    var pdfBookmarkJson = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                                    uploaded &= RESTService.Instance.InsertBookmarkData(pdfBookmarkJson);

                                }

                            }

                            // EPUB bookmarks use the same InsertBookmarkData call as PDF ones.
                            // Only the payload shape differs: format "epub", a spine item index
                            // and an idref instead of a PDF page.
                            ObservableCollection<WinOfflineReader.Model.Bookmark> epubBookmarklist = DBQueryManager.Instance.epubGetOfflineBookmarks(uid);
                            if (epubBookmarklist != null && epubBookmarklist.Count > 0)
                            {
                                var jsonObjectofEpubBookmark = MapEpubBookmarkData(epubBookmarklist);

                                foreach (Model.EpubBookmarkRoot item in jsonObjectofEpubBookmark)
                                {
                                    var pdfBookmarkJson = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                                    uploaded &= RESTService.Instance.InsertBookmarkData(pdfBookmarkJson);

                                }
                            }

                            // Each PDF highlight is mapped on its own. A null from
                            // MapPdfAnnotationsData skips just that record, leaves uploaded
                            // unchanged and lets the loop go on.
                            ObservableCollection<PDFHighlight> pdfOfflineHighlights = DBQueryManager.Instance.GetPdfOfflineHighlights(uid, false);
                            if (pdfOfflineHighlights != null && pdfOfflineHighlights.Count > 0)
                            {
                                foreach (var item in pdfOfflineHighlights)
                                {
                                    // Only X1 and Y2 become the payload's x and y. The XFDF string
                                    // inside the payload is built from the whole highlight model
                                    // passed as highlightModel.
                                    var jsonObject = MapPdfAnnotationsData(item.PageNo, item.dams_id, item.selectedtext, item.X1, item.Y2, "", "H", highlightModel: item);
                                    if (jsonObject == null)
                                        continue;
                                    var pdfHighlightAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject);
                                    uploaded &= RESTService.Instance.SyncAnnotationsData(pdfHighlightAnnotationJson);
                                }
                            }

                            // Each note is mapped with its note_description as noteData. That text
                            // lands in data.note, and for a note that already has a server title
                            // it also replaces the old text inside the stored XFDF.
                            ObservableCollection<PDFNoteModel> pdfOfflineNotes = DBQueryManager.Instance.GetPdfOfflineNotes(uid, false);
                            if (pdfOfflineNotes != null && pdfOfflineNotes.Count > 0)
                            {
                                foreach (var item in pdfOfflineNotes)
                                {
                                    // The "N" type makes MapPdfAnnotationsData read noteModel.
                                    // Passing a note with "H", or the reverse, would hit a null
                                    // model, and the catch there would return no payload.
                                    var jsonObject = MapPdfAnnotationsData(item.PageNo, item.dams_id, item.selectedtext, item.x1, item.y2, item.note_description, "N", noteModel: item);
                                    if (jsonObject == null)
                                        continue;
                                    var pdfNoteAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject);
                                    Console.WriteLine("pdf Notes :"+ pdfNoteAnnotationJson);
                                    uploaded &= RESTService.Instance.SyncAnnotationsData(pdfNoteAnnotationJson);

                                }
                            }

                            // Updated EPUB annotations are sent after all inserts and addressed by
                            // item.Highlight.Id, which MapDataFromDbToServer fills from
                            // serverSaveHighlightId.
                            ObservableCollection<EpubHighlightModel> updatedEpubHighlights = DBQueryManager.Instance.GetOfflineEpubAnnotations(uid, true);
                            if (updatedEpubHighlights != null && updatedEpubHighlights.Count > 0)
                            {
                                var jsonObjectEpubAnnotations = MapDataFromDbToServer(updatedEpubHighlights);

                                foreach (Json.RootObject item in jsonObjectEpubAnnotations)
                                {
                                    String epubAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(item);
                                    Console.WriteLine("::UpdateAnnotationDataToServer :: EpubAnnotations::" + epubAnnotationJson);
                                    uploaded &= RESTService.Instance.UpdateAnnotationDataToServer(epubAnnotationJson, item.Highlight.Id);
                                }
                            }


                            // Updated PDF highlights go to the update call keyed by
                            // jsonObject.highlight.id, which MapPdfAnnotationsData sets from
                            // serverhighlightid in both of its "H" branches.
                            ObservableCollection<PDFHighlight> pdfUpdatedHighlights = DBQueryManager.Instance.GetPdfOfflineHighlights(uid, true);
                            if (pdfUpdatedHighlights != null && pdfUpdatedHighlights.Count > 0)
                            {
                                foreach (var item in pdfUpdatedHighlights)
                                {
                                    var jsonObject = MapPdfAnnotationsData(item.PageNo, item.dams_id, item.selectedtext, item.X1, item.Y2, "", "H", highlightModel: item);
                                    if (jsonObject == null)
                                        continue;
                                    var pdfHighlightAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject);
                                    Console.WriteLine("Offline PDF Data pdfUpdatedHighlights::" + pdfHighlightAnnotationJson);
                                    uploaded &= RESTService.Instance.UpdateAnnotationDataToServer(pdfHighlightAnnotationJson, jsonObject.highlight.id);
                                }
                            }

                            // The null fills highlightModel by position. MapPdfAnnotationsData
                            // sets highlight.id from servernoteid only when servernotetitle is
                            // non-empty; otherwise the update call receives whatever id a new
                            // JsonPdfAnnotationResponse starts with.
                            ObservableCollection<PDFNoteModel> pdfUpdatedNotes = DBQueryManager.Instance.GetPdfOfflineNotes(uid, true);
                            if (pdfUpdatedNotes != null && pdfUpdatedNotes.Count > 0)
                            {
                                foreach (var item in pdfUpdatedNotes)
                                {
                                    var jsonObject = MapPdfAnnotationsData(item.PageNo, item.dams_id, item.selectedtext, item.x1, item.y2, item.note_description, "N", null, item);
                                    if (jsonObject == null)
                                        continue;
                                    var pdfNoteAnnotationJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject);
                                    Console.WriteLine("PDF Post Data Json Object ::" + pdfNoteAnnotationJson);
                                    uploaded &= RESTService.Instance.UpdateAnnotationDataToServer(pdfNoteAnnotationJson, jsonObject.highlight.id);
                                }
                            }

                            // The local annotation and bookmark tables for this user are emptied
                            // only after the server has confirmed every upload. The server copies
                            // fetched next become the new local state. If an upload failed, the
                            // offline rows are kept for the next sync and nothing is fetched over
                            // them. A record that can't be mapped is never sent and goes with the wipe.
                            if (!uploaded)
                                break;
                            // The four wipes run in this order and are all keyed by uid alone, not
                            // by site_id. They clear both new and updated rows that were just
                            // uploaded, so the fetch below rebuilds the tables from the server
                            // copies.
                            DBQueryManager.Instance.DeleteAllEpubAnnotations(uid);
                            DBQueryManager.Instance.DeleteAllPdfAnnotations(uid);
                            DBQueryManager.Instance.DeleteAllPdfBookmarks(uid);
                            DBQueryManager.Instance.DeleteAllEpubBookmarks(uid);
                            
                            // Annotations and bookmarks are fetched as two independent chains,
                            // each starting at page 1 with the URL computed at the top of execute.
                            // Each handler is attached before its first fetch and follows later
                            // pages on its own.
                            RESTService.Instance.EpubPersonalizationEvent += EpubPersonalizationDataHandler;
                            RESTService.Instance.FetchAnnotationData(personalizationBaseUrl, 1);

                            RESTService.Instance.EpubBookmarkPersonalizationEvent += EpubBookmarkPersonalizationDataHandler;
                            RESTService.Instance.FetchBookmarkData(bookmarkBaseUrl, 1);
                        }
                        else
                        {
                            // Non-Scholar full sync. The online PDF bookmark call goes first, with
                            // the form parameter names from APIsPDFSyncParaName and the values
                            // array below. resultHandler adds the returned bookmarks, deletes the
                            // listed ones and advances the sync time.
                            sb.Append("synconlineuserbookmarks");//post

                            //post - Sync Bookmarks - Online
                           
                            string[] parameters = { ReaderViewModel.Instance.physicalKey, "en_IN", "1", site_id, "5", uid, lastServerSyncTime };
                            RESTService.Instance.SyncPDFBookmarkCompletedEvent += new RESTService.SyncPDFBookmarkCompletedEventHandler(resultHandler);
                            RESTService.Instance.HttpPostSyncPDFBookmark(sb.ToString(), APIsConstants.APIsPDFSyncParaName, parameters);

                            // Pending offline PDF bookmarks are then posted exactly as in the
                            // PDFBookmarkSyncPost case, to the same call with the same handler.
                            ObservableCollection<PDFSyncBookmarkModel> UnsyncedBookmarks = DBQueryManager.Instance.pdfGetunSyncedBookmarks(uid, site_id);

                            if (UnsyncedBookmarks.Count > 0)
                            {
                                
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("webcall/");
                                sb1.Append("syncofflineuserbookmarks");
                                string[] parameters1 = { ReaderViewModel.Instance.physicalKey, uid, "", "1", site_id, "5", lastServerSyncTime, "en_IN", Constants.version };
                                RESTService.Instance.SyncPDFBookmarkEvent += new RESTService.SyncPDFBookmarkEventHandler(syncOfflineBookmarkCompleted);
                                RESTService.Instance.PDFOfflineSyncBookmark(sb1.ToString(), UnsyncedBookmarks, ReaderViewModel.Instance.physicalKey, uid, "1", site_id, "5", lastServerSyncTime, "en_IN", Constants.version);
                            }

                            // Online PDF notes are requested next. NoteResponseHandler adds and
                            // updates note rows, falling back to yellow for short colour values,
                            // and deletes the ones the server lists.
                            StringBuilder sb2 = new StringBuilder();
                            sb2.Append(siteUrl);
                            sb2.Append("webcall/");
                            sb2.Append("synconlineusernotes");
                            //post - Sync Notes - Online
                            string[] parameters2 = { ReaderViewModel.Instance.physicalKey, "en_IN", "1", site_id, "5", uid, lastServerSyncTime };
                            RESTService.Instance.SyncPDFNoteEvent += new RESTService.SyncPDFNoteEventHandler(NoteResponseHandler);
                            RESTService.Instance.HttpPostSyncPDFNote(sb2.ToString(), APIsConstants.APIsPDFSyncParaName, parameters2);


                            // Unlike the PDFNoteSyncPost case, every pending note is copied and
                            // posted here, including notes whose selectionTitle is empty.
                            ObservableCollection<PDFSyncNoteModel> UnsyncedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            ObservableCollection<PDFSyncNoteModel> SyncedUpdatedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            UnsyncedNotes = DBQueryManager.Instance.pdfGetunSyncedNotes(uid, site_id);
                            SyncedUpdatedNotes = new ObservableCollection<PDFSyncNoteModel>();
                            int count = UnsyncedNotes.Count;
                            for (int i = 0; i < count; i++)
                            {
                                SyncedUpdatedNotes.Add(UnsyncedNotes[i]);

                            }
                            Console.WriteLine("SYNC uid :: " + uid + " site_id :: " + site_id);
                            

                            if (UnsyncedNotes.Count > 0)
                            {
                                
                                StringBuilder sb1 = new StringBuilder();
                                sb1.Append(siteUrl);
                                sb1.Append("webcall/");
                                sb1.Append("syncofflineusernotes");
                                // The note call receives its values as separate arguments, in the
                                // same order as the PDFNoteSyncPost case.
                                string[] parameters1 = { ReaderViewModel.Instance.physicalKey, uid, site_id, "5", lastServerSyncTime };
                                RESTService.Instance.SyncPDFofflineNoteEvent += new RESTService.SyncPDFNoteResponseEventHandler(SyncPDFofflineNoteCompleted);
                                RESTService.Instance.HttpPostSyncOfflinePDFNotes(sb1.ToString(), SyncedUpdatedNotes, ReaderViewModel.Instance.physicalKey, uid, site_id, "5", lastServerSyncTime);

                            }


                            
                            //post - synconlineuserbookmarks - using epub
                            StringBuilder sb5 = new StringBuilder();
                            // Online EPUB bookmark sync with the parameter names from
                            // APIsEPUBSyncParaName. OnlineEpubBookmarkCompleted adds the returned
                            // bookmarks and deletes the listed ones.
                            sb5.Append(siteUrl);
                            sb5.Append("api/v2.0/epub/syncOnlineBookmarks");
                            string[] parameters5 = { "2546", ReaderViewModel.Instance.physicalKey, uid, "1", site_id, "5", "en_IN", lastServerSyncTime, Constants.version, uid };
                            RESTService.Instance.SyncEPUBBookmarkEvent += new RESTService.SyncEpubBookmarkEventHandler(OnlineEpubBookmarkCompleted);
                            RESTService.Instance.HttpEpubBookmarkSync(sb5.ToString(), APIsConstants.APIsEPUBSyncParaName, parameters5);


                            // Pending offline EPUB bookmarks are posted as in the
                            // epubBookmarkSyncPost case, with epubOfflineBookmarkCompleted as the
                            // handler.
                            ObservableCollection<ePubSyncBookmarkModel> epubUnsyncedBookmarks = DBQueryManager.Instance.epubGetunSyncedBookmarks(uid, site_id);
                            
                            if (epubUnsyncedBookmarks.Count > 0)
                            {
                                //post - synconflineuserbookmarks - using epub
                                StringBuilder sb3 = new StringBuilder();
                                sb3.Append(siteUrl);
                                sb3.Append("api/v2.0/epub/syncOfflineBookmarks");
                                string[] parameters3 = { site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid };
                                RESTService.Instance.SyncEpubOfflineBookmarkEvent += new RESTService.SyncEpubBookmarkHandler(epubOfflineBookmarkCompleted);
                                RESTService.Instance.HttpPostSyncePubBookmark(sb3.ToString(), epubUnsyncedBookmarks, site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid);
                            }
                            

                            //post - synconlineuserhighlights - using epub
                            StringBuilder sb6 = new StringBuilder();
                            // Online EPUB highlight sync. EpubNoteResponseHandler adds, deletes
                            // and updates local highlight and note rows from the reply.
                            sb6.Append(siteUrl);
                            sb6.Append("api/v2.0/epub/syncOnlineHighlights");
                            string[] parameters6 = { "2546", ReaderViewModel.Instance.physicalKey, uid, "1", site_id, "5", "en_IN", lastServerSyncTime, Constants.version, uid };
                            RESTService.Instance.SyncEPUBNoteEvent += new RESTService.SyncepubNoteEventHandler(EpubNoteResponseHandler);
                            RESTService.Instance.HttpPostSyncepubNote(sb6.ToString(), APIsConstants.APIsEPUBSyncParaName, parameters6);

                            // Pending offline EPUB highlights and notes are posted as in the
                            // epubNoteSyncPost case.
                            ObservableCollection<ePubSyncNoteModel> epubUnsyncedNotes = DBQueryManager.Instance.epubGetunSyncedNotes(uid, site_id);
 
                            if (epubUnsyncedNotes.Count > 0)
                            {
                                //post - synconflineuserhighlights - using epub
                                StringBuilder sb4 = new StringBuilder();
                                sb4.Append(siteUrl);
                                sb4.Append("api/v2.0/epub/syncOfflineHighlights");
                                string[] parameters4 = { site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid };
                                RESTService.Instance.SyncEpubOfflineNoteEvent += new RESTService.SyncEpubNoteHandler(epubOfflineHighlightCompleted);
                                RESTService.Instance.HttpSyncOfflineePubNote(sb4.ToString(), epubUnsyncedNotes, site_id, "5", ReaderViewModel.Instance.physicalKey, lastServerSyncTime, uid);

                            }
                            // After the requests are started, a PrintBooksCommand runs for this
                            // site and user with a null bookId. Each reply handler above calls
                            // notifyComplete on its own success, so listeners can be told of
                            // completion several times in one non-Scholar sync.
                            PrintBooksCommand cmd = new PrintBooksCommand();
                            cmd.bookId = null;
                            cmd.site_url = this.siteUrl;
                            cmd.userId = uid.ToString();
                            // Only the complete event is unsubscribed, and only by
                            // cmd_CompleteEvent itself when it fires.
                            cmd.CompleteEvent += cmd_CompleteEvent;
                            cmd.ErrorEvent += cmd_ErrorEvent;
                            // When pub_Name equals the zalleNor_Reader resource string,
                            // getOfflinePrintmodel runs with the null bookId instead of execute.
                            // Which path runs decides whether the CompleteEvent handler attached
                            // above can fire.
                            if (OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                                cmd.getOfflinePrintmodel(cmd.bookId);
                            else
                                cmd.execute();
                        }
                        break;
                }
            }


        }

        /// <summary>
        /// Builds a Scholar fetch URL from pub_SiteURL, not the siteUrl field, plus a path from
        /// APIsConstantsScholar for uid and the page. Page numbers start at 1: execute asks for
        /// page 1 and the download handlers count up from there. Any type other than "annotation"
        /// or "bookmark" gives null.
        /// </summary>
        public string GetURL(int pageCount, string type)
        {
            StringBuilder urlStringBuilder = new StringBuilder();
            urlStringBuilder.Append(OfflineModel.Instance.pub_SiteURL);

            APIsConstantsScholar apIsConstantsScholar = new APIsConstantsScholar();
            string url = null;
            switch (type)
            {
                case "annotation":
                    url = apIsConstantsScholar.GetHighlightsBaseURL(uid, pageCount);
                    return urlStringBuilder.Append(url).ToString();
                case "bookmark":
                    url = apIsConstantsScholar.BookmarkFetchBaseURL(uid, pageCount);
                    return urlStringBuilder.Append(url).ToString();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sends one server delete per id, in list order. Null and empty lists do nothing. No
        /// result is checked, so a delete that fails is neither retried nor reported, and it does
        /// not affect the uploaded flag in execute.
        /// </summary>
        public void DeleteBookmarks(List<int> serverIdList)
        {
            if (serverIdList!=null && serverIdList.Count > 0)
            {
                for (int i = 0; i < serverIdList.Count; i++)
                {
                    RESTService.Instance.DeleteBookmarkFromServer(serverIdList[i]);
                }

            }
        }

        /// <summary>
        /// We need to map the data we status from db for highlights to Server sync format
        /// Code Si for updating the highlights and notes added while Offline
        /// The method is only called in this case
        /// </summary>
        /// <param name="epubHighlights"></param>
        /// <returns></returns>
        public List<Json.RootObject> MapDataFromDbToServer(ObservableCollection<EpubHighlightModel> epubHighlights)
        {
            // Builds one server payload per local EPUB highlight or note, in input order. Nothing
            // is kept between calls, and since there is no catch, one bad row stops the whole
            // mapping and the exception reaches the caller.
            AnnotationColorFormConversion annotationColorFormConversion = new AnnotationColorFormConversion();
            APIsConstantsScholar apIsConstantsScholar = new APIsConstantsScholar();
            var jsonAnnotations = new List<Json.RootObject>();

            foreach (var item in epubHighlights)
            {
                var noteXpath = new List<string>();
                var jsonObject = new Json.RootObject();
                jsonObject.Highlight = new Json.NoteModel();
                jsonObject.Highlight.NoteData = new Json.Note();
                jsonObject.Highlight.Id = item.serverSaveHighlightId; //For uptate, serverSaveHighlightId is required else un_created.
                // A stored annotationId is reused, so an updated annotation keeps the id it has on
                // the server. An empty one gets a fresh id from GenerateUniqueAnnotationId. A null
                // annotationId is not equal to "", so it is sent as null.
                if (item.annotationId != "")
                {
                    jsonObject.Highlight.NoteData.Id = item.annotationId;
                }
                else
                {
                    jsonObject.Highlight.NoteData.Id = annotationColorFormConversion.GenerateUniqueAnnotationId();
                }

                // highlightvalue holds a Base64 XPath. Local XPaths carry an extra span step that
                // EpubPersonalizationDataHandler adds when it stores a download, and it is removed
                // here before re-encoding. For example "/html/body/section/span/p[2]" becomes
                // "/html/body/section/p[2]". A string with "span/" but not "section/span/" is
                // re-encoded without change.
                string strFromBase64Encode = apIsConstantsScholar.Base64ToUtf8(item.highlightvalue);
                if (strFromBase64Encode.Contains("span/"))
                {
                    string serverXpath = strFromBase64Encode.Replace("section/span/", "section/");
                    string base64Encode = apIsConstantsScholar.Utf8ToBase64(serverXpath);
                    noteXpath.Add(base64Encode);
                }
                else
                {
                    // Without any "span/" the stored Base64 text is sent as it is, with no decode
                    // and encode round trip.
                    noteXpath.Add(item.highlightvalue);
                }

                jsonObject.Highlight.NoteData.Type = item.type;
                jsonObject.Highlight.NoteData.NoteColor = annotationColorFormConversion.GetColorInformation(item.highlight_color);
                jsonObject.Highlight.NoteData.HighlightText = item.highlightText;
                jsonObject.Highlight.NoteData.NoteContent = item.noteDescription;
                // Server page indexes are zero-based, so chapter_number 5 is sent as 4.
                // EpubPersonalizationDataHandler adds 1 back on download, so a round trip keeps
                // the local number. Convert.ToInt32 throws on text that is not a number.
                jsonObject.Highlight.NoteData.PageIndex = Convert.ToInt32(item.chapter_number) - 1;
                jsonObject.Highlight.NoteData.Idref = item.opfid;
                jsonObject.Highlight.NoteData.NoteXpath = noteXpath;
                // int.Parse throws on a non-numeric uid or damsid, which ends the mapping for all
                // rows because nothing here catches it.
                jsonObject.Highlight.UserId = int.Parse(uid);
                jsonObject.Highlight.ProductId = int.Parse(item.damsid);
                jsonObject.Highlight.Format = "html";
                jsonObject.Highlight.Version = "1";
                jsonObject.Highlight.Title = "string";
                jsonObject.Highlight.PageNumber = Convert.ToInt32(item.chapter_number) - 1;
                jsonObject.Highlight.Type = "highlight";

                // Both dates are the first 13 digits of the current DateTime tick count as text.
                // For present-day clocks the tick count has more than 13 digits, so Substring does
                // not throw. The two values come from separate DateTime.Now reads and may differ
                // slightly.
                jsonObject.Highlight.NoteData.CreatedDate = DateTime.Now.Ticks.ToString().Substring(0, 13);
                jsonObject.Highlight.NoteData.UpdatedDate = DateTime.Now.Ticks.ToString().Substring(0, 13);

                jsonAnnotations.Add(jsonObject);
            }
            return jsonAnnotations;
        }

        /// <summary>
        /// Mapping Data to Json format for pdf Bookmarks
        /// </summary>
        /// <param name="pDFBookmarks"></param>
        /// <returns></returns>
        public List<PdfBookMarkObject> MapPdfBookmarkData(ObservableCollection<PDFBookmark> pDFBookmarks)
        {
            // A record that throws, for example on a non-numeric page or id, is left out. The
            // records after it are still mapped.
            var pdfBookmarkList = new List<PdfBookMarkObject>();
            foreach (var item in pDFBookmarks)
            {
                try
                {
                    var pdfBookmark = new PdfBookMarkObject();
                    pdfBookmark.Bookmark = new PdfBookmarkPayload();
                    pdfBookmark.Bookmark = new PdfBookmarkPayload();
                    pdfBookmark.Bookmark.Data = new PdfBookmarkDataPayload();
                    pdfBookmark.Bookmark.Format = "pdf";
                    // Page, product id and user id are parsed here. A failure in any of them jumps
                    // to the catch, and that bookmark is not added to the list.
                    pdfBookmark.Bookmark.PageNumber = Convert.ToInt32(item.PageNo);
                    pdfBookmark.Bookmark.ProductId = int.Parse(item.dams_id);
                    // serverbookmarkid is copied unchanged into the payload, so a bookmark with a
                    // server id keeps it.
                    pdfBookmark.Bookmark.ServerId = item.serverbookmarkid;
                    pdfBookmark.Bookmark.UserId = int.Parse(uid);
                    pdfBookmark.Bookmark.Data.ProductType = "eBook";
                    pdfBookmarkList.Add(pdfBookmark);
                }

                catch (Exception ex)
                {
                    Console.WriteLine("Messagge :: " + ex.ToString());
                }
            }
            return pdfBookmarkList;

        }

        /// <summary>
        /// To Map pdf Notes and highlight Annotations
        /// </summary>
        public Json.PdfRootObject MapPdfAnnotationsData(long pageNumber, string damsId, string selectedText, string x, string y, string noteData, string annotationType, PDFHighlight highlightModel = null, PDFNoteModel noteModel = null)
        {
            // Builds one PDF highlight ("H") or sticky note (any other type) payload. When a step
            // throws, the exception is written to the console and null is returned.
            var pdfAnnotationsList = new List<Json.PdfRootObject>();
            var jsonObject = new Json.PdfRootObject();
            XfdfParser xfdfParser = new XfdfParser();
            int[] colors = null;
            // The payload keeps pageNum as given, while the XFDF builders below receive pageNum -
            // 1. Page 7 is therefore written as index 6 inside the XFDF.
            int pageNum = (int)pageNumber;
            try
            {
                jsonObject.highlight = new Json.JsonPdfAnnotationResponse();
                jsonObject.highlight.data = new Json.AnnotData();
                jsonObject.highlight.data.colorname = new Json.Colorname();
                // A fresh id is generated on every call. It is used only when serverhighlighttitle
                // or servernotetitle is empty; otherwise the stored title takes its place.
                string id = xfdfParser.GeneratePdfAnnotationId();
                jsonObject.highlight.format = "html";
                jsonObject.highlight.pageName = "string";
                jsonObject.highlight.pageNumber = pageNum;
                jsonObject.highlight.productId = int.Parse(damsId);
                // The tenant id comes from OfflineModel.Instance.pub_SiteId, not the site_id
                // field. A non-numeric value throws and no payload is returned.
                jsonObject.highlight.tenantId = int.Parse(OfflineModel.Instance.pub_SiteId);
                jsonObject.highlight.title = "string";
                jsonObject.highlight.type = "highlight";
                jsonObject.highlight.userId = int.Parse(uid);
                jsonObject.highlight.version = "1.0";
                jsonObject.highlight.createdTime = DateTimeOffset.Now;
                jsonObject.highlight.updatedTime = DateTimeOffset.Now;
                jsonObject.highlight.data.cfi = "";
                jsonObject.highlight.data.highlightText = selectedText;
                jsonObject.highlight.data.idref = "";
                jsonObject.highlight.data.pageNo = pageNum;
                jsonObject.highlight.data.productType = "eBook";
                // The type set here is replaced below: "H" stays "H" and any other value becomes
                // "N".
                jsonObject.highlight.data.type = annotationType;
                // x and y are parsed with the current culture. A stored value with a different
                // decimal separator throws here, and no payload is returned.
                jsonObject.highlight.data.x = double.Parse(x);
                jsonObject.highlight.data.xpath = "";
                jsonObject.highlight.data.y = double.Parse(y);
                // Dates use the first 13 digits of the current tick count, as in
                // MapDataFromDbToServer, next to the DateTimeOffset times set above.
                jsonObject.highlight.data.createdDate = DateTime.Now.Ticks.ToString().Substring(0, 13);
                jsonObject.highlight.data.updatedDate = DateTime.Now.Ticks.ToString().Substring(0, 13);

                // Equals is case-sensitive, so "h" takes the note branch and needs noteModel. A
                // null annotationType throws before either branch.
                if (annotationType.Equals("H"))
                {
                    // An empty serverhighlighttitle puts the generated id into both data.id and
                    // the XFDF. Otherwise the stored title is reused in both places, so a
                    // highlight that already has a server title keeps its annotation id.
                    // highlight.id comes from serverhighlightid in both cases.
                    if (highlightModel.serverhighlighttitle == "")
                    {
                        jsonObject.highlight.id = highlightModel.serverhighlightid;
                        jsonObject.highlight.data.id = id;
                        jsonObject.highlight.data.xfdx = xfdfParser.GetHighlightXfdfString(highlightModel, id, pageNum - 1);
                    }
                    else
                    {
                        jsonObject.highlight.id = highlightModel.serverhighlightid;
                        jsonObject.highlight.data.id = highlightModel.serverhighlighttitle;
                        jsonObject.highlight.data.xfdx = xfdfParser.GetHighlightXfdfString(highlightModel, highlightModel.serverhighlighttitle, pageNum - 1);
                    }
                    jsonObject.highlight.data.type = "H";
                    jsonObject.highlight.data.note = "";
                    jsonObject.highlight.data.annotationType = "highlight";
                    colors = xfdfParser.HexToColor(highlightModel.color_code);
                }
                else
                {
                    // For a note that has a server title, the stored server XFDF is edited rather
                    // than rebuilt. Its colour is swapped for note_color and its old text for
                    // noteData. For example, a stored colour "#FFFF00" with text "old" ends up
                    // with the note's colour and the new description. String Replace changes every
                    // occurrence, so matching text elsewhere in the XFDF changes too.
                    if (noteModel.servernotetitle != "")
                    {
                        jsonObject.highlight.id = noteModel.servernoteid;
                        jsonObject.highlight.data.id = noteModel.servernotetitle;
                        string oldColor = xfdfParser.GetColorFromXfdf(noteModel.servernoteDescription);
                        string newColor = noteModel.servernoteDescription.Replace(oldColor, noteModel.note_color);
                        string oldNoteContent = xfdfParser.GetOldNoteContent(newColor);
                        jsonObject.highlight.data.xfdx = newColor.Replace(oldNoteContent, noteData);

                    }
                    else
                    {
                        // A note without a server title gets the generated id and an XFDF built
                        // from the note model. highlight.id is not set on this path.
                        jsonObject.highlight.data.id = id;
                        jsonObject.highlight.data.xfdx = xfdfParser.GetNoteXfdfString(noteModel, id, pageNum - 1);
                    }
                    jsonObject.highlight.data.note = noteData;
                    jsonObject.highlight.data.type = "N";
                    jsonObject.highlight.data.annotationType = "stickyNote";
                    // HexToColor turns the hex colour code into the integer channels read below.
                    colors = xfdfParser.HexToColor(noteModel.note_color);
                }

                // Alpha is always 1. R, G and B come from HexToColor, and if that produced fewer
                // than three values no payload is returned.
                jsonObject.highlight.data.colorname = new Json.Colorname()
                {
                    A = 1,
                    R = colors[0],
                    G = colors[1],
                    B = colors[2]
                };

            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-8-: " + ex.ToString());
                return null;
            }
            return jsonObject;
        }
        /// <summary>
        /// Map Data for epub Bookmaks
        /// </summary>
        /// <param name="epubBookmarks"></param>
        /// <returns></returns>
        public List<EpubBookmarkRoot> MapEpubBookmarkData(ObservableCollection<Bookmark> epubBookmarks)
        {
            // Maps local EPUB bookmarks to the server shape. As with the PDF mapper, a bookmark
            // that throws is left out and the others are still mapped.
            var bookmarks = new List<EpubBookmarkRoot>();
            foreach (var item in epubBookmarks)
            {
                try
                {
                    var epubBookMark = new EpubBookmarkRoot();
                    epubBookMark.Bookmark = new ScholarEpubBookmark();
                    epubBookMark.Bookmark.Data = new EpubBookmarkData();
                    epubBookMark.Bookmark.Data.ChapterDetails = new EpubChapterDetails();
                    // chapter_number is cast to int and used unchanged as both PageNumber and
                    // SpineItemIndex. EpubBookmarkPersonalizationDataHandler writes the server
                    // PageIndex back into chapter_number, so no offset is applied either way.
                    int chapNumber = (int)item.chapter_number;
                    epubBookMark.Bookmark.ProductId = int.Parse(item.damsid);
                    epubBookMark.Bookmark.PageNumber = chapNumber;
                    epubBookMark.Bookmark.Type = "bookmark";
                    epubBookMark.Bookmark.Format = "epub";
                    epubBookMark.Bookmark.UserId = int.Parse(uid);
                    epubBookMark.Bookmark.TenantId = int.Parse(OfflineModel.Instance.pub_SiteId);
                    epubBookMark.Bookmark.Data.SpineItemIndex = (int)item.chapter_number;
                    epubBookMark.Bookmark.Data.SpineItemPageIndex = 0;
                    epubBookMark.Bookmark.Data.Idref = item.opf_id;
                    epubBookMark.Bookmark.Data.ChapTitle = item.bookmarktitle;
                    // A local act_bkmark "IPCPGMAPPER_n" becomes server "pgId" with n - 1. For
                    // example "IPCPGMAPPER_12" trims to "12", minus 1 gives "pgId11". TrimStart
                    // removes any leading run of those letters and the underscore, so the first
                    // digit stops it. Any other value leaves ActBkmark unset.
                    if (item.act_bkmark != null && item.act_bkmark.Contains("IPCPGMAPPER_"))
                    {
                        var act = int.Parse(item.act_bkmark.TrimStart('I', 'P', 'C', 'P', 'G', 'M', 'A', 'P', 'P', 'E', 'R', '_')) - 1;
                        epubBookMark.Bookmark.Data.ActBkmark = "pgId"+act.ToString();
                    }

                    epubBookMark.Bookmark.Data.Type = "newBookmark";
                    // ChapterDetails always carries the same fixed cover entry, whatever chapter
                    // the bookmark is in.
                    epubBookMark.Bookmark.Data.ChapterDetails.Id = "navpoint-1";
                    epubBookMark.Bookmark.Data.ChapterDetails.NavLabel = "Cover";
                    epubBookMark.Bookmark.Data.ChapterDetails.PlayOrder = "1";
                    epubBookMark.Bookmark.Data.ChapterDetails.Src = "cover.html";
                    epubBookMark.Bookmark.CreatedTime = DateTimeOffset.Now;
                    epubBookMark.Bookmark.UpdatedTime = DateTimeOffset.Now;
                    bookmarks.Add(epubBookMark);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-13-: " + ex.ToString());
                }
            }
            return bookmarks;
        }
        /// <summary>
        /// Populate Data in Database
        /// </summary>
        /// <param name="response"></param>
        /// <param name="pageCount"></param>
        private void EpubPersonalizationDataHandler(Json.AnnotationRootObject response, int pageCount)
        {
            // The handler detaches before any work, so a second firing of the event does not reach
            // it. It attaches again only to fetch the next page, and the detach at the end removes
            // it if that fetch raised nothing.
            RESTService.Instance.EpubPersonalizationEvent -= EpubPersonalizationDataHandler;
            ObservableCollection<Json.SynEpubNoteDetailedParameters> synEpubNoteDetailedParametersPayload = new ObservableCollection<Json.SynEpubNoteDetailedParameters>();
            ObservableCollection<EpubHighlightModel> epubHighlightModels = new ObservableCollection<EpubHighlightModel>();
            XfdfParser xfdfParser = new XfdfParser();
            // A null response, a status other than 200 or a set Error writes nothing and ends the
            // chain, since no further page is requested.
            if (response != null)
            {

                if (response.Status == 200 && response.Error == null)
                {
                    try
                    {
                        // Each item is written into the local database as soon as it is read.
                        // Execute emptied the tables just before, so these rows become the new
                        // local state.
                        var JSONAnnotationResponse = new ObservableCollection<Json.JSONAnnotationResponse>(response.Data.HighlightsList);
                        foreach (var data in JSONAnnotationResponse)
                        {
                            // An item with an XFDF string is stored as a PDF annotation. One
                            // without is stored as an EPUB highlight or note.
                            if (data.HighlightData.XFDX != null)
                            {
                                string currentPageNumber = data.PageNumber.ToString();
                                string selectedText = data.HighlightData.HighlightText;
                                // GetCoordinates supplies the four rectangle values used in order
                                // as the coordinate arguments. Fewer than four throws, and the
                                // catch below drops the rest of the page together with the
                                // next-page request.
                                string[] boundingRectangle = xfdfParser.GetCoordinates(data.HighlightData.XFDX);
                                string noteColor = xfdfParser.GetColorFromXfdf(data.HighlightData.XFDX);
                                string colorCode = "";
                                // A PDF item with no note text and a highlight type is stored as a
                                // highlight. For example AnnotationType "H" with Notes "" goes to
                                // pdfAddHighlight. A null AnnotationType throws here, and the
                                // catch ends the page.
                                if ((data.HighlightData.Notes == null || data.HighlightData.Notes == "") && (data.HighlightData.AnnotationType.Equals("AnnotationCreateTextHighlight") || (data.HighlightData.AnnotationType.Equals("highlight")) || data.HighlightData.AnnotationType.Equals("H")))
                                {
                                    DBQueryManager.Instance.pdfAddHighlight(currentPageNumber, currentPageNumber, selectedText, noteColor, boundingRectangle[0], boundingRectangle[1], boundingRectangle[2], boundingRectangle[3], null, null, null, null, colorCode, uid, data.ProductId.ToString(), data.Id.ToString(), true, data.HighlightData.Id, null);

                                }
                                else if ((data.HighlightData.Notes != null || data.HighlightData.AnnotationType.Equals("AnnotationCreateSticky")) || (data.HighlightData.AnnotationType.Equals("stickyNote")) || data.HighlightData.AnnotationType.Equals("N"))
                                {


                                    // Anything with note text or a sticky-note type is stored as a
                                    // note, with the raw XFDF passed as the last argument. An item
                                    // that matches neither branch is skipped.
                                    string note = data.HighlightData.Notes;
                                    DBQueryManager.Instance.pdfAddNote(currentPageNumber, currentPageNumber, note, selectedText, noteColor, boundingRectangle[0], boundingRectangle[1], boundingRectangle[2], boundingRectangle[3], null, null, null, null, data.ProductId.ToString(), uid, data.Id.ToString(), true, data.HighlightData.Id, data.HighlightData.XFDX);
                                }

                            }
                            else
                            {
                                // The EPUB page index from the server is zero-based. Adding 1
                                // gives the local chapter_number, the inverse of the subtraction
                                // in MapDataFromDbToServer.
                                int page = data.HighlightData.PageIndex + 1;
                                EpubHighlightModel epubHighlightModel = new EpubHighlightModel();
                                epubHighlightModel.userid = data.UserId.ToString();
                                epubHighlightModel.productid = data.ProductId;
                                epubHighlightModel.damsid = data.ProductId.ToString();
                                epubHighlightModel.highlight_color = data.HighlightData.NoteColor;
                                epubHighlightModel.highlightText = data.HighlightData.HighlightText;
                                epubHighlightModel.type = data.HighlightData.Type;
                                epubHighlightModel.pageNum = data.HighlightData.Idref;
                                epubHighlightModel.createddate = data.CreatedTime;
                                // serverSaveHighlightId keeps the server record id, which
                                // MapDataFromDbToServer later sends back as Highlight.Id for
                                // updates.
                                epubHighlightModel.serverSaveHighlightId = data.Id;
                                epubHighlightModel.opfid = data.HighlightData.Idref;
                                if (data.HighlightData != null)
                                {
                                    if (data.HighlightData.NoteXpath != null)
                                    {
                                        if (data.HighlightData.NoteXpath.Count > 0)
                                        {
                                            APIsConstantsScholar apIsConstantsScholar = new APIsConstantsScholar();
                                            // Server XPaths lack the span step that local XPaths
                                            // carry, so it is added back, and only the first
                                            // NoteXpath entry is used.
                                            // "/body/section/section/p[1]" becomes
                                            // "/body/section/section/span/p[1]" and
                                            // "/body/section/p[3]" becomes
                                            // "/body/section/span/p[3]". An XPath already
                                            // containing "section/span", or with no "section/", is
                                            // kept as it is. Replace changes every match.
                                            string strFromBase64Encode = apIsConstantsScholar.Base64ToUtf8(data.HighlightData.NoteXpath[0]);
                                            if (strFromBase64Encode.Contains("section/section/"))
                                            {
                                                string localXpath = strFromBase64Encode.Replace("section/section/", "section/section/span/");
                                                epubHighlightModel.highlightvalue = apIsConstantsScholar.Utf8ToBase64(localXpath);
                                            }
                                            else if (strFromBase64Encode.Contains("section/") && !strFromBase64Encode.Contains("section/span"))
                                            {
                                                string localXpath = strFromBase64Encode.Replace("section/", "section/span/");
                                                epubHighlightModel.highlightvalue = apIsConstantsScholar.Utf8ToBase64(localXpath);
                                            }
                                            else
                                            {
                                                epubHighlightModel.highlightvalue = data.HighlightData.NoteXpath[0];
                                            }
                                        }
                                    }

                                }

                                // siteid comes from pub_SiteId. A non-numeric value throws and
                                // ends the page.
                                epubHighlightModel.siteid = long.Parse(OfflineModel.Instance.pub_SiteId);
                                epubHighlightModel.selectionTitle = data.HighlightData.Idref;
                                epubHighlightModel.chapter_number = page;
                                epubHighlightModel.annotationId = data.HighlightData.Id;
                                // Only types "H" and "N" are stored, and "N" also copies
                                // NoteContent into noteDescription. Any other type is skipped
                                // without an error. A null Type throws, and the catch ends the
                                // page.
                                if (data.HighlightData.Type.Equals("H"))
                                {
                                    DBQueryManager.Instance.epubAddHighlight(epubHighlightModel);
                                }
                                else if (data.HighlightData.Type.Equals("N"))
                                {
                                    epubHighlightModel.noteDescription = data.HighlightData.NoteContent;
                                    DBQueryManager.Instance.epubAddHighlight(epubHighlightModel);
                                }

                            }
                        }
                        // After page pageCount is handled, the next page is requested while
                        // Pagination.PageNumber is greater. With PageNumber 3, page 1 asks for 2,
                        // page 2 asks for 3, and page 3 stops.
                        if (response.Data.Pagination.PageNumber > pageCount)
                        {
                            pageCount++;
                            string url = GetURL(pageCount, "annotation");
                            // The handler detached itself above, so it is attached again for the
                            // next page's reply.
                            RESTService.Instance.EpubPersonalizationEvent += EpubPersonalizationDataHandler;
                            RESTService.Instance.FetchAnnotationData(url, pageCount);
                        }

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message  ::--305--::  " + ex.ToString());
                    }
                }
                RESTService.Instance.EpubPersonalizationEvent -= EpubPersonalizationDataHandler;

            }

        }
        /// <summary>
        /// Save Data to Database
        /// </summary>
        /// <param name="response"></param>
        /// <param name="pageCount"></param>
        private void EpubBookmarkPersonalizationDataHandler(Json.BookmarkRootObject response, int pageCount)
        {
            // The handler detaches first, so a repeat of the event does not re-enter it. It
            // attaches again only to follow a further page, in the same way as the annotation
            // handler.
            RESTService.Instance.EpubBookmarkPersonalizationEvent -= EpubBookmarkPersonalizationDataHandler;

            // Null, non-200 or error replies write nothing and end the bookmark chain.
            if (response != null)
            {
                if (response.status == 200 && response.error == null)
                {
                    try
                    {
                        var JSONBookmarkResponse = new ObservableCollection<Json.JsonEpubBookmarkParser>(response.data.bookmarks);
                        foreach (var data in JSONBookmarkResponse)
                        {
                            // Format "pdf" rows go to the PDF bookmark table with PageIndex as the
                            // page, and every other format is treated as EPUB. A null Format
                            // throws, and the catch drops the rest of the page.
                            if (data.Format.Equals("pdf"))
                            {
                                DBQueryManager.Instance.pdfAddBookmark(data.PageIndex.ToString(), data.UserId.ToString(), data.ServerId, data.ProductId.ToString(), true);

                            }
                            else
                            {
                                Bookmark bm = new Bookmark();
                                bm.damsid = data.ProductId.ToString();
                                bm.userid = data.UserId.ToString();
                                bm.site_id = long.Parse(OfflineModel.Instance.pub_SiteId);
                                if (data.BookmarkData.ActBkmark != null && data.BookmarkData.ActBkmark.Contains("pgId"))
                                {
                                    var act = int.Parse(data.BookmarkData.ActBkmark.TrimStart('p', 'g', 'I', 'd')) + 1;
                                    bm.act_bkmark = "IPCPGMAPPER_" + act.ToString();
                                }
                                else
                                {
                                    bm.act_bkmark = data.BookmarkData.ActBkmark;
                                }

                                bm.opf_id = data.BookmarkData.Idref;
                                bm.page_no = data.PageIndex.ToString();
                                bm.serverbookmarkid = data.ServerId;
                                // PageIndex is stored both as page_no text and as chapter_number,
                                // which MapEpubBookmarkData later sends as the page number and the
                                // spine index.
                                bm.chapter_number = data.PageIndex;
                                bm.bookmarktitle = data.BookmarkData.ChapTitle;
                                // CreatedTime goes through text and DateTime.Parse under the
                                // current culture before ConvertToUnixTime. Text that does not
                                // parse back throws and ends the page.
                                bm.createddate = DateConversion.Instance.ConvertToUnixTime(DateTime.Parse(data.CreatedTime.ToString()));
                                bm.dataStatus = "off";
                                DBQueryManager.Instance.epubAddBookmark(bm);
                            }
                        }
                        // As for annotations, the next page is requested while the server reports
                        // more pages than pageCount.
                        if (response.data.Pagination.PageNumber > pageCount)
                        {
                            pageCount++;
                            RESTService.Instance.EpubBookmarkPersonalizationEvent += EpubBookmarkPersonalizationDataHandler;
                            RESTService.Instance.FetchBookmarkData(GetURL(pageCount, "bookmark"), pageCount);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Messsage :: " +ex.ToString());
                    }
                }
                RESTService.Instance.EpubBookmarkPersonalizationEvent -= EpubBookmarkPersonalizationDataHandler;
            }
        }


        private void cmd_ErrorEvent(string msg)
        {
        }

        void cmd_CompleteEvent(object sender, EventArgs e)
        {
            // sender is the PrintBooksCommand started by execute, and the handler detaches itself
            // from it so it runs once per command. A sender of another type makes the as-cast
            // null, and the next line throws.
            PrintBooksCommand printBooksCommand = sender as PrintBooksCommand;
            printBooksCommand.CompleteEvent -= cmd_CompleteEvent;
        }

        #region EPUB Responce Handlers (ePub)

        /// <summary>
        /// epubOfflineHighlightCompleted illed on Sync Offline Highlights Complete
        /// Method to update SyncStatus in DataBase after offline notes sync completed
        /// </summary>
        /// <param name="results"></param>
        private void epubOfflineHighlightCompleted(Json.SyncEpubNoteResponseParser results)
        {
            // Runs only for a non-null reply with status "1". Any other reply returns without
            // notifyError, and no completion is raised either, so the caller hears nothing.
            if (results != null)
            {
                if (results.status == "1")
                {
                    if (results.Data != null)
                    {
                        // Insert, delete and update lists are handled in three separate try
                        // blocks. A missing or malformed list, for example a null deleteRecord,
                        // skips only that list, and the others still update the database.
                        try
                        {
                            dynamic insertRecordJsonColletion = JArray.Parse(results.Data.insertRecord.ToString());
                            ObservableCollection<Json.SynEpubNoteDetailedParameters> syncEpubNoteParameters = new ObservableCollection<Json.SynEpubNoteDetailedParameters>();
                            for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                            {
                                // Records without a serverId are skipped. Each kept record pairs
                                // its serverId with its offlineId, and a record missing either
                                // field is dropped by the inner catch.
                                if (insertRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {

                                        syncEpubNoteParameters.Add(
                                            new Json.SynEpubNoteDetailedParameters()
                                            {
                                                serverId = insertRecordJsonColletion[i]["serverId"].ToString(),
                                                offlineId = insertRecordJsonColletion[i]["offlineId"].ToString()

                                            });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-0: " + ex.ToString());
                                    }
                                }

                            }

                            // epubUpdateNoteSync runs even when no pair was collected, and it is
                            // given the reply time.
                            DBQueryManager.Instance.epubUpdateNoteSync(syncEpubNoteParameters, results.TimeStamp);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-100-: " + ex.ToString());
                        }
                        try
                        {
                            // Server ids listed for deletion are removed from the local table. The
                            // call is skipped when none remain after the empty-id filter.
                            dynamic deleteRecordJsonColletion = JArray.Parse(results.Data.deleteRecord.ToString());
                            List<string> ids = new List<string>();
                           
                            for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                            {
                                if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(deleteRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-9-: " + ex.ToString());
                                    }
                                }

                            }
                            if (ids.Count > 0)
                                DBQueryManager.Instance.epubDeleteNoteSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-99-: " + ex.ToString());
                        }
                        try
                        {
                            // Server ids of updated records go to epubUpdateNoteOfflineSync, only
                            // when at least one was collected.
                            dynamic updateRecordJsonColletion = JArray.Parse(results.Data.updateRecord.ToString());
                            ObservableCollection<Json.SynEpubNoteDetailedParameters> synNoteParameters = new ObservableCollection<Json.SynEpubNoteDetailedParameters>();
                            List<string> ids = new List<string>();
                            for (int i = 0; i < updateRecordJsonColletion.Count; i++)
                            {
                                if (updateRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(updateRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-10-: " + ex.ToString());
                                    }
                                }

                            }

                            if (ids.Count > 0)
                                DBQueryManager.Instance.epubUpdateNoteOfflineSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-106-: " + ex.ToString());
                        }
                    }
                    // The sync time advances and completion is raised even when Data is null or a
                    // list failed to apply.
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, results.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
            }
        }

        private void EpubNoteResponseHandler(Json.SyncEpubNoteParser response)
        {
            // Online EPUB highlight reply. Status "1" applies inserts, deletes and updates in
            // separate try blocks, then stores the time and notifies completion. Any other status
            // raises the reply's message as an error, and a null reply raises a generic one.
            if (response != null)
            {
                if (response.S == "1")
                {
                    ObservableCollection<Json.SynEpubNoteDetailedParameters> synNoteParameters = new ObservableCollection<Json.SynEpubNoteDetailedParameters>();
                    try
                    {
                        // A null insertRecord throws inside the try, so no inserts are added, but
                        // deletes and updates still run.
                        for (int i = 0; i < response.Data.insertRecord.Count; i++)
                        {
                            if (response.Data.insertRecord[i].serverId != "")
                                synNoteParameters.Add(response.Data.insertRecord[i]);
                        }

                        Console.WriteLine("epubAddNoteSync :: " + uid + " // " + site_id);
                        // epubAddNoteSync is called only when at least one record has a non-empty
                        // serverId.
                        if (synNoteParameters.Count > 0)
                            DBQueryManager.Instance.epubAddNoteSync(uid, site_id, synNoteParameters, response.TimeStamp);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-11-: " + ex.ToString());
                    }
                    List<string> epubNoteId = new List<string>();
                    try
                    {
                        if (response.Data.deleteRecord != null)
                        {
                            // Delete ids are not filtered for empty values here, and
                            // epubDeleteNoteSync runs even with an empty list whenever
                            // deleteRecord is present.
                            for (int i = 0; i < response.Data.deleteRecord.Count; i++)
                            {
                                epubNoteId.Add(response.Data.deleteRecord[i].serverId.ToString());
                            }
                            DBQueryManager.Instance.epubDeleteNoteSync(epubNoteId);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-82-: " + ex.ToString());
                    }
                    ObservableCollection<Json.SynEpubNoteDetailedParameters> synUpdatedNoteParameters = new ObservableCollection<Json.SynEpubNoteDetailedParameters>();
                    try
                    {
                        if (response.Data.updateRecord != null)
                        {
                            // Updates with a serverId go to epubUpdateNoteOnlineSync, only if at
                            // least one remains after the filter.
                            for (int i = 0; i < response.Data.updateRecord.Count; i++)
                            {
                                if (response.Data.updateRecord[i].serverId != "")
                                    synUpdatedNoteParameters.Add(response.Data.updateRecord[i]);
                            }
                            if (synUpdatedNoteParameters.Count > 0)
                                DBQueryManager.Instance.epubUpdateNoteOnlineSync(synUpdatedNoteParameters);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-21-: " + ex.ToString());
                    }
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, response.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(response.message);
                }

            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }

        private void epubOfflineBookmarkCompleted(Json.SyncEpubBookmarkResponseParser results)
        {
            // Same three-list structure as epubOfflineHighlightCompleted, applied to bookmarks,
            // except that a non-"1" status or a null reply raises notifyError.
            if (results != null)
            {
                if (results.status == "1")
                {
                    if (results.Data != null)
                    {
                        try
                        {
                            dynamic insertRecordJsonColletion = JArray.Parse(results.Data.insertRecord.ToString());
                            ObservableCollection<Json.SynEpubBookmarkDetailedParameters> syncPDFBookmarkParameters = new ObservableCollection<Json.SynEpubBookmarkDetailedParameters>();
                            for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                            {
                                // Each record with a serverId is copied field by field. A missing
                                // field makes its ToString call throw on null, and the inner catch
                                // drops only that record.
                                if (insertRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        syncPDFBookmarkParameters.Add(
                                            new Json.SynEpubBookmarkDetailedParameters()
                                            {
                                                createdDate = insertRecordJsonColletion[i]["createdDate"].ToString(),
                                                damsId = insertRecordJsonColletion[i]["damsId"].ToString(),
                                                modifiedDate = insertRecordJsonColletion[i]["modifiedDate"].ToString(),
                                                actBookmark = insertRecordJsonColletion[i]["actBookmark"].ToString(),
                                                serverId = insertRecordJsonColletion[i]["serverId"].ToString(),
                                                selectionTitle = insertRecordJsonColletion[i]["selectionTitle"].ToString(),
                                                origin = insertRecordJsonColletion[i]["origin"].ToString(),
                                                offlineId = insertRecordJsonColletion[i]["offlineId"].ToString(),
                                            });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-14-: " + ex.ToString());
                                    }
                                }
                            }
                            Console.WriteLine("epubUpdateBookmarkSync :: " + uid + " // " + site_id);
                            // epubUpdateBookmarkSync runs even with an empty list, and it receives
                            // the reply time.
                            DBQueryManager.Instance.epubUpdateBookmarkSync(uid, site_id, syncPDFBookmarkParameters, results.TimeStamp);
                            
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-101-: " + ex.ToString());
                        }
                        try
                        {
                            dynamic deleteRecordJsonColletion = JArray.Parse(results.Data.deleteRecord.ToString());
                            List<string> ids = new List<string>();
                            for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                            {
                                if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(deleteRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-15-: " + ex.ToString());
                                    }
                                }

                            }

                            // Local rows are deleted only when the filtered id list is non-empty.
                            if (ids.Count > 0)
                                DBQueryManager.Instance.epubDeleteBookmarkSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-102-: " + ex.ToString());
                        }
                        try
                        {
                            dynamic updateRecordJsonColletion = JArray.Parse(results.Data.updateRecord.ToString());
                            for (int i = 0; i < updateRecordJsonColletion.Count; i++)
                            {
                                if (updateRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-16-: " + ex.ToString());
                                    }
                                }

                            }
                            
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-103-: " + ex.ToString());
                        }
                    }
                    // As in the highlight handler, the time advances and completion is raised
                    // whether or not each list applied.
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, results.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(results.E);
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }

        private void OnlineEpubBookmarkCompleted(Json.SyncEpubBookmarkParser response)
        {
            // Online EPUB bookmark reply: status "1" adds the returned bookmarks and deletes the
            // listed ones, then stores the time and notifies. Otherwise the reply's message, or a
            // generic error for null, is raised.
            if (response != null)
            {
                if (response.S == "1")
                {
                    ObservableCollection<Json.SynEpubBookmarkDetailedParameters> synBookmarkParameters = new ObservableCollection<Json.SynEpubBookmarkDetailedParameters>();
                    try
                    {
                        // Only records with a non-empty serverId are added. A null insertRecord
                        // throws inside the try and skips all adds.
                        for (int i = 0; i < response.Data.insertRecord.Count; i++)
                        {
                            if (response.Data.insertRecord[i].serverId != "")
                                synBookmarkParameters.Add(response.Data.insertRecord[i]);
                        }
                        Console.WriteLine("epubAddBookmarkSync :: " + uid + " // " + site_id);
                        if (synBookmarkParameters.Count > 0)
                            DBQueryManager.Instance.epubAddBookmarkSync(uid, site_id, synBookmarkParameters, response.TimeStamp);
                        
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-18-: " + ex.ToString());
                    }

                    try
                    {
                        List<string> epubBookmarks = new List<string>();
                        if (response.Data.deleteRecord != null)
                        {
                            // Delete ids are not filtered for empty values, but the call is
                            // skipped when the list is empty.
                            for (int i = 0; i < response.Data.deleteRecord.Count; i++)
                            {
                                epubBookmarks.Add(response.Data.deleteRecord[i].serverId.ToString());
                            }
                            if (epubBookmarks.Count > 0)
                                DBQueryManager.Instance.epubDeleteBookmarkSync(epubBookmarks);
                        }

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-89-: " + ex.ToString());
                    }
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, response.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(response.message);
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }

        }
        #endregion EPUB Responce Handlers (ePub)

        #region Responce Handlers (Scholar)
        private void SyncPDFofflineHighlightCompleted(Json.SyncPDFHighlightResponseParser results)
        {
            // Any reply with status "1" ends in notifyComplete, whether or not Data.result is set,
            // and the sync time is not touched. JArray.Parse runs outside any try here, so a
            // malformed list throws out of the handler.
            if (results != null)
            {
                if (results.S == "1")
                {
                    if (results.Data.result != null)
                    {
                        dynamic insertRecordJsonColletion = JArray.Parse(results.Data.result.insertRecord.ToString());
                        List<int> synHighlightParameters = new List<int>();
                        for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                        {
                            if (insertRecordJsonColletion[i]["serverId"].ToString() != "")
                            {
                                try
                                {
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Message :-19-: " + ex.ToString());
                                }
                            }

                        }

                        dynamic deleteRecordJsonColletion = JArray.Parse(results.Data.result.deleteRecord.ToString());
                        for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                        {
                            if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                            {
                                try
                                {
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Message :-20-: " + ex.ToString());
                                }
                            }

                        }

                    }
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(results.E);
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        } // END SyncPDFofflineHighlightCompleted


        private void SyncPDFHighlightCompleted(Json.SyncHighlightParser response)
        {
            // PDF highlight replies are stored through the note sync calls: each highlight record
            // is reshaped into SynPDFNoteDetailedParameters, with inserts, deletes and updates
            // applied in separate try blocks.
            if (response != null)
            {
                if (response.S == "1")
                {
                    try
                    {
                        ObservableCollection<Json.SynPDFNoteDetailedParameters> SyncPDFNoteDetailedParametersPayload = new ObservableCollection<Json.SynPDFNoteDetailedParameters>();
                        for (int i = 0; i < response.Data.insertRecord.Count; i++)
                        {
                            if (response.Data.insertRecord[i].ToString() != "")
                            {
                                var highlightData = response.Data.insertRecord[i];
                                string colorCode = highlightData.highlightColor.ToString();
                                if (highlightData.highlightColor.Length < 6)
                                    colorCode = ColorCode.yellow.Value;
                                // highlightText becomes noteDescription, and startCood and endCood
                                // become the x and y coordinates. noteNumber and notePageWidth are
                                // fixed "0", and selectionTitle, noteWindowColor and the second
                                // coordinate pair are empty.
                                SyncPDFNoteDetailedParametersPayload.Add(
                                    new Json.SynPDFNoteDetailedParameters()
                                    {
                                        createdDate = highlightData.createdDate.ToString(),
                                        damsId = highlightData.damsId.ToString(),
                                        modifiedDate = highlightData.modifiedDate.ToString(),
                                        noteDescription = highlightData.highlightText.ToString(),
                                        noteNumber = "0",
                                        notePageNumber = highlightData.pageNumber.ToString(),
                                        notePageWidth = "0",
                                        noteWindowColor = "",
                                        noteXcoordinate = highlightData.startCood.ToString(),
                                        noteYcoordinate = highlightData.endCood.ToString(),
                                        serverId = highlightData.serverId.ToString(),
                                        selectionTitle = "",
                                        offlineId = highlightData.offlineId.ToString(),
                                        origin = highlightData.origin.ToString(),
                                        noteX2coordinate = "",
                                        noteY2coordinate = ""

                                    });
                            }


                        }
                        Console.WriteLine("pdfAddNotesSync :: " + uid + " // " + site_id);
                        // pdfAddNotesSync runs with the reply time even if no record was kept.
                        DBQueryManager.Instance.pdfAddNotesSync(uid, site_id, SyncPDFNoteDetailedParametersPayload, response.TimeStamp);
                        
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-33-: " + ex.ToString());
                    }

                    try
                    {
                        List<string> id = new List<string>();
                        // Delete ids skip empty values, and pdfDeleteNoteSync runs even with an
                        // empty list.
                        for (int i = 0; i < response.Data.deleteRecord.Count; i++)
                        {
                            if (response.Data.deleteRecord[i].serverId.ToString()!="")
                            {
                                id.Add(response.Data.deleteRecord[i].serverId.ToString());
                            }
                            
                        }
                        DBQueryManager.Instance.pdfDeleteNoteSync(id);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-24-: " + ex.ToString());
                    }

                    try
                    {
                       
                        // Updated records are reshaped the same way as inserts and passed to
                        // pdfUpdateNotesSync with the reply time.
                        ObservableCollection<Json.SynPDFNoteDetailedParameters> SyncPDFNoteDetailedParametersPayload = new ObservableCollection<Json.SynPDFNoteDetailedParameters>();
                        for (int i = 0; i < response.Data.updateRecord.Count; i++)
                        {
                            if (response.Data.updateRecord[i].ToString()!="")
                            {
                               var highlightData = response.Data.updateRecord[i];
                                string colorCode = highlightData.highlightColor.ToString();
                                if (highlightData.highlightColor.Length < 6)
                                    colorCode = ColorCode.yellow.Value;
                                SyncPDFNoteDetailedParametersPayload.Add(
                                    new Json.SynPDFNoteDetailedParameters()
                                    {
                                        createdDate = highlightData.createdDate.ToString(),
                                        damsId = highlightData.damsId.ToString(),
                                        modifiedDate = highlightData.modifiedDate.ToString(),
                                        noteDescription = highlightData.highlightText.ToString(),
                                        noteNumber = "0",
                                        notePageNumber = highlightData.pageNumber.ToString(),
                                        notePageWidth = "0",
                                        noteWindowColor = "",
                                        noteXcoordinate = highlightData.startCood.ToString(),
                                        noteYcoordinate = highlightData.endCood.ToString(),
                                        serverId = highlightData.serverId.ToString(),
                                        selectionTitle = "",
                                        offlineId = highlightData.offlineId.ToString(),
                                        origin = highlightData.origin.ToString(),
                                        noteX2coordinate = "",
                                        noteY2coordinate = ""

                                    });
                            }
                            
                        }
                        Console.WriteLine("pdfUpdateNotesSync :: " + uid + " // " + site_id);
                        DBQueryManager.Instance.pdfUpdateNotesSync(uid, site_id, SyncPDFNoteDetailedParametersPayload, response.TimeStamp);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-23-: " + ex.ToString());
                    }

                    // Success here raises notifyComplete without calling UpdateServerSyncTime.
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(response.E);
                }
            }

            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }

        private void SyncPDFofflineNoteCompleted(Json.SyncPDFNoteResponseParser results)
        {
            // Offline PDF note reply. On status "1" with a result, it pairs server and offline
            // ids, deletes and marks updated rows in separate try blocks. Then it advances the
            // time and notifies, and a non-"1" status raises E.
            if (results != null)
            {
                if (results.S == "1")
                {
                    if (results.Data.result != null)
                    {
                        try
                        {
                            dynamic insertRecordJsonColletion = JArray.Parse(results.Data.result.insertRecord.ToString());
                            ObservableCollection<Json.SynPDFNoteDetailedParameters> synNoteParameters = new ObservableCollection<Json.SynPDFNoteDetailedParameters>();
                            for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                            {
                                if (insertRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        synNoteParameters.Add(
                                          new Json.SynPDFNoteDetailedParameters()
                                          {
                                              serverId = insertRecordJsonColletion[i]["serverId"].ToString(),
                                              offlineId = insertRecordJsonColletion[i]["offlineId"].ToString()

                                          });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-25-: " + ex.ToString());
                                    }
                                }

                            }
                            // This pdfUpdateNotesSync overload takes only the id pairs, without
                            // the user, site or time, and it runs even with an empty list.
                            DBQueryManager.Instance.pdfUpdateNotesSync(synNoteParameters);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-104-: " + ex.ToString());
                        }
                        try
                        {
                            dynamic deleteRecordJsonColletion = JArray.Parse(results.Data.result.deleteRecord.ToString());
                            List<string> ids = new List<string>();
                            for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                            {
                                if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(deleteRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-22-: " + ex.ToString());
                                    }
                                }

                            }
                            // pdfDeleteNoteSync runs even when no id was collected.
                            DBQueryManager.Instance.pdfDeleteNoteSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-105-: " + ex.ToString());
                        }
                        try
                        {
                            // Server ids of updated records go to pdfUpdateNoteSync, again without
                            // an emptiness check.
                            dynamic updateRecordJsonColletion = JArray.Parse(results.Data.result.updateRecord.ToString());
                            List<string> ids = new List<string>();
                            for (int i = 0; i < updateRecordJsonColletion.Count; i++)
                            {
                                if (updateRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(updateRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-27-: " + ex.ToString());
                                    }
                                }

                            }
                            DBQueryManager.Instance.pdfUpdateNoteSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-107-: " + ex.ToString());
                        }


                    }

                    // Reached for any status "1" reply, so the time moves on even when Data.result
                    // is null.
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, results.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(results.E);
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        } // END SyncPDFofflineNoteCompleted

        /// <summary>
        /// Pdf Notes sync Complete
        /// Populate the database
        /// </summary>
        /// <param name="response"></param>
        private void NoteResponseHandler(Json.SyncNoteParser response)
        {
            if (response != null)
            {
                if (response.S == "1")
                {

                    // Online PDF note reply. Each list is parsed from the reply's text into a
                    // JArray, so a null list throws inside its own try and skips only that list.
                    if (response.Data != null)
                    {
                        try
                        {
                            dynamic insertRecordJsonColletion = JArray.Parse(response.Data.insertRecord.ToString());
                            ObservableCollection<Json.SynPDFNoteDetailedParameters> synNoteParameters = new ObservableCollection<Json.SynPDFNoteDetailedParameters>();
                            for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                            {
                                if (insertRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        // Colours shorter than six characters fall back to
                                        // ColorCode.yellow: "" or "F00" become yellow, while
                                        // "FF0000" is kept.
                                        string colorCode = insertRecordJsonColletion[i]["noteWindowColor"].ToString();
                                        if (insertRecordJsonColletion[i]["noteWindowColor"].ToString().Length < 6)
                                            colorCode = ColorCode.yellow.Value;
                                        synNoteParameters.Add(
                                            new Json.SynPDFNoteDetailedParameters()
                                            {
                                                createdDate = insertRecordJsonColletion[i]["createdDate"].ToString(),
                                                damsId = insertRecordJsonColletion[i]["damsId"].ToString(),
                                                modifiedDate = insertRecordJsonColletion[i]["modifiedDate"].ToString(),
                                                noteDescription = insertRecordJsonColletion[i]["noteDescription"].ToString(),
                                                notePageNumber = insertRecordJsonColletion[i]["notePageNumber"].ToString(),
                                                noteNumber = insertRecordJsonColletion[i]["noteNumber"].ToString(),
                                                serverId = insertRecordJsonColletion[i]["serverId"].ToString(),
                                                selectionTitle = insertRecordJsonColletion[i]["selectionTitle"].ToString(),
                                                notePageWidth = insertRecordJsonColletion[i]["notePageWidth"].ToString(),
                                                noteWindowColor = colorCode,
                                                noteXcoordinate = insertRecordJsonColletion[i]["noteXcoordinate"].ToString(),
                                                noteYcoordinate = insertRecordJsonColletion[i]["noteYcoordinate"].ToString(),
                                                origin = insertRecordJsonColletion[i]["origin"].ToString()
                                            });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-28-: " + ex.ToString());
                                    }
                                }
                            }
                            Console.WriteLine("pdfAddNotesSync :: " + uid + " // " + site_id);
                            // pdfAddNotesSync runs with the reply time even if every record was
                            // skipped.
                            DBQueryManager.Instance.pdfAddNotesSync(uid, site_id, synNoteParameters, response.TimeStamp);
                          
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-108-: " + ex.ToString());
                        }

                        try
                        {
                            dynamic deleteRecordJsonColletion = JArray.Parse(response.Data.deleteRecord.ToString());
                            List<string> ids = new List<string>();
                            for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                            {
                                if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(deleteRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-29-: " + ex.ToString());
                                    }
                                }

                            }
                            DBQueryManager.Instance.pdfDeleteNoteSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-109-: " + ex.ToString());
                        }

                        try
                        {
                            // Updated records get the same colour fallback and field mapping as
                            // inserts, and are passed to the four-argument pdfUpdateNotesSync.
                            dynamic updateRecordJsonColletion = JArray.Parse(response.Data.updateRecord.ToString());
                            ObservableCollection<Json.SynPDFNoteDetailedParameters> synNoteParameters = new ObservableCollection<Json.SynPDFNoteDetailedParameters>();

                            for (int i = 0; i < updateRecordJsonColletion.Count; i++)
                            {
                                if (updateRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        string colorCode = updateRecordJsonColletion[i]["noteWindowColor"].ToString();
                                        if (updateRecordJsonColletion[i]["noteWindowColor"].ToString().Length < 6)
                                            colorCode = ColorCode.yellow.Value;
                                        synNoteParameters.Add(
                                            new Json.SynPDFNoteDetailedParameters()
                                            {
                                                createdDate = updateRecordJsonColletion[i]["createdDate"].ToString(),
                                                damsId = updateRecordJsonColletion[i]["damsId"].ToString(),
                                                modifiedDate = updateRecordJsonColletion[i]["modifiedDate"].ToString(),
                                                noteDescription = updateRecordJsonColletion[i]["noteDescription"].ToString(),
                                                notePageNumber = updateRecordJsonColletion[i]["notePageNumber"].ToString(),
                                                noteNumber = updateRecordJsonColletion[i]["noteNumber"].ToString(),
                                                serverId = updateRecordJsonColletion[i]["serverId"].ToString(),
                                                selectionTitle = updateRecordJsonColletion[i]["selectionTitle"].ToString(),
                                                notePageWidth = updateRecordJsonColletion[i]["notePageWidth"].ToString(),
                                                noteWindowColor = colorCode,
                                                noteXcoordinate = updateRecordJsonColletion[i]["noteXcoordinate"].ToString(),
                                                noteYcoordinate = updateRecordJsonColletion[i]["noteYcoordinate"].ToString(),
                                                origin = updateRecordJsonColletion[i]["origin"].ToString()
                                            });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-30-: " + ex.ToString());
                                    }
                                }
                            }
                            Console.WriteLine("pdfAddNotesSync :: " + uid + " // " + site_id);
                            DBQueryManager.Instance.pdfUpdateNotesSync(uid, site_id, synNoteParameters, response.TimeStamp);

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-110-: " + ex.ToString());
                        }
                    }
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, response.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(response.E);
                }

            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }

        private void syncOfflineBookmarkCompleted(Json.SyncPDFBookmarkResponseParser results)
        {

            // When Data.result is null, nothing is written and neither completion nor an error is
            // raised, because the sync time and notifyComplete sit inside that check.
            if (results != null)
            {
                if (results.S == "1")
                {
                    if (results.Data.result != null)
                    {
                        try
                        {
                            dynamic insertRecordJsonColletion = JArray.Parse(results.Data.result.insertRecord.ToString());
                            ObservableCollection<Json.SynPDFBookmarDetailedParameters> syncPDFBookmarkParameters = new ObservableCollection<Json.SynPDFBookmarDetailedParameters>();
                            for (int i = 0; i < insertRecordJsonColletion.Count; i++)
                            {
                                if ((insertRecordJsonColletion[i]["serverId"].ToString()) != "")
                                {
                                    try
                                    {
                                        // offlineId is stored as offlinebookmarkid so the local
                                        // row can be matched, and bookmarktitle is always empty.
                                        syncPDFBookmarkParameters.Add(
                                             new Json.SynPDFBookmarDetailedParameters()
                                             {
                                                 bookmarkDescription = insertRecordJsonColletion[i]["bookmarkDescription"].ToString(),
                                                 bookmarkPageNumber = insertRecordJsonColletion[i]["bookmarkPageNumber"].ToString(),
                                                 bookmarktitle = "",
                                                 createddate = insertRecordJsonColletion[i]["createdDate"].ToString(),
                                                 damsId = insertRecordJsonColletion[i]["damsId"].ToString(),
                                                 modifieddate = insertRecordJsonColletion[i]["modifiedDate"].ToString(),
                                                 origin = insertRecordJsonColletion[i]["origin"].ToString(),
                                                 serverId = insertRecordJsonColletion[i]["serverId"].ToString(),
                                                 offlinebookmarkid = insertRecordJsonColletion[i]["offlineId"].ToString()
                                             });
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-31-: " + ex.ToString());
                                    }
                                }
                            }

                            // A failure anywhere in this block is caught without a log line, and
                            // the delete block still runs.
                            DBQueryManager.Instance.pdfUpdateBookmarkSync(syncPDFBookmarkParameters, results.TimeStamp);
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            dynamic deleteRecordJsonColletion = JArray.Parse(results.Data.result.deleteRecord.ToString());
                            List<string> ids = new List<string>();
                            for (int i = 0; i < deleteRecordJsonColletion.Count; i++)
                            {
                                if (deleteRecordJsonColletion[i]["serverId"].ToString() != "")
                                {
                                    try
                                    {
                                        ids.Add(deleteRecordJsonColletion[i]["serverId"].ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("Message :-32-: " + ex.ToString());
                                    }
                                }

                            }

                            // pdfDeleteBookmarkSync runs even with an empty id list.
                            DBQueryManager.Instance.pdfDeleteBookmarkSync(ids);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Message :-34-: " + ex.ToString());
                        }
                        DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, results.TimeStamp);
                        notifyComplete(this, RoutedEventArgs);
                    }
                }
                else
                {
                    notifyError(results.E);
                }
            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }

        private void resultHandler(Json.SyncPDFBookmarkParser response)
        {
            // Online PDF bookmark reply: status "1" adds returned bookmarks, deletes listed ones,
            // stores the time and notifies. Otherwise it raises E, or a generic error for a null
            // reply.
            if (response != null)
            {
                if (response.S == "1")
                {
                    try
                    {
                        ObservableCollection<Json.SynPDFBookmarDetailedParameters> synBookmarkParameters = new ObservableCollection<Json.SynPDFBookmarDetailedParameters>();

                        for (int i = 0; i < response.Data.insertRecord.Count; i++)
                        {
                            var item = response.Data.insertRecord[i];
                            // Duplicates by page and damsId within one reply are dropped: two
                            // records for page "12" of damsId "845" keep only the first. Count()
                            // runs the query before the Add, so each record is checked against the
                            // ones kept so far.
                            var dupItems = synBookmarkParameters.Where(X=>(X.bookmarkPageNumber == item.bookmarkPageNumber && X.damsId == item.damsId));
                            if (response.Data.insertRecord[i].ToString() != "" && dupItems.Count()==0)
                                synBookmarkParameters.Add(response.Data.insertRecord[i]);
                        }
                        Console.WriteLine("pdfAddBookmarkSync :: " + uid + " // " + site_id);
                        if (synBookmarkParameters.Count > 0)
                            DBQueryManager.Instance.pdfAddBookmarkSync(uid, site_id, synBookmarkParameters, response.TimeStamp);

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-35-: " + ex.ToString());
                    }

                    try
                    {
                        List<string> ids = new List<string>();

                        // Delete ids are not filtered for empty values, but the call is skipped
                        // when none were listed.
                        if (response.Data.deleteRecord != null)
                        {
                            for (int i = 0; i < response.Data.deleteRecord.Count; i++)
                            {
                                ids.Add(response.Data.deleteRecord[i].serverId.ToString());
                            }
                            if (ids.Count > 0)
                                DBQueryManager.Instance.pdfDeleteBookmarkSync(ids);

                        }


                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Message :-36-: " + ex.ToString());
                    }
                    DBQueryManager.Instance.UpdateServerSyncTime(uid, site_id, response.TimeStamp);
                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    notifyError(response.E);
                }

            }
            else
            {
                notifyError(Properties.Resources.Error + ".....");
            }
        }
        #endregion Responce Handlers for (Scholar)
        #region Common methods


        #endregion Common methods



    }

}

/*
 * Builds EPUB highlight and note records from the open book and the current spine page, and hands
 * each request to a new EpubHighlightCommand together with an action string before calling
 * execute. Every request method subscribes the same error handler and, except for delete, the same
 * empty completion handler. Delete instead stores a prefixed id and raises DeletedHighlightIdEvent
 * when its command completes. Three of the property setters raise named EpubHighlightEvent values,
 * so listeners filter on those values rather than on property names. ReaderViewModel.Instance.Book
 * and the EPUB spine must already be loaded before saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.ViewModel
{
    class SaveHighlightViewModel : ObservableObject
    {
        public delegate void DeletedHighlightIdEventHandler(string ID);
        /// <summary>
        /// Raised after a delete started by deleteEpubHighlightFromDB completes, carrying the
        /// prefixed id held in deletedHighlightId.
        /// </summary>
        public event DeletedHighlightIdEventHandler DeletedHighlightIdEvent;

        private ObservableCollection<EpubHighlightModel> savehighlightArrColl = new ObservableCollection<EpubHighlightModel>();
        private ObservableCollection<EpubHighlightModel> currentPageHLArray = new ObservableCollection<EpubHighlightModel>();
        private EpubHighlightModel selectedHLObj = new EpubHighlightModel();
        private EpubHighlightModel saveHighlightObj = new EpubHighlightModel();
        private static SaveHighlightViewModel instance;
        /// <summary>
        /// Shared by all deletes: each call overwrites it before execute, and the completion
        /// handler reports whatever value it holds at that moment.
        /// </summary>
        private string deletedHighlightId = "";
        public EpubHighlightModel SaveHighlightObj
        {
            get { return saveHighlightObj; }
            set
            {
                saveHighlightObj = value;
                // The notification uses the ADDEPUBHIGHLIGHT event value instead of the property
                // name, so subscribers must compare against that value.
                RaisePropertyChangedEvent(EpubHighlightEvent.ADDEPUBHIGHLIGHT.Value);
            }
        }
        public EpubHighlightModel SelectedHLObj
        {
            get { return selectedHLObj; }
            // Unlike the other settable properties here, this one raises no notification.
            set
            {
                selectedHLObj = value;
            }
        }
        public ObservableCollection<EpubHighlightModel> CurrentPageHLArray
        {
            get
            {
                return currentPageHLArray;
            }
            // Replacing the current-page list raises EPUB_PAGE_HIGHLIGHT_CHANGE; the full list
            // setter below raises EPUB_HIGHLIGHT_CHANGE.
            set
            {
                currentPageHLArray = value;
                RaisePropertyChangedEvent(EpubHighlightEvent.EPUB_PAGE_HIGHLIGHT_CHANGE.Value);
            }
        }
        public ObservableCollection<EpubHighlightModel> SavehighlightArrColl
        {
            get
            {
                return savehighlightArrColl;
            }
            set
            {
                savehighlightArrColl = value;
                RaisePropertyChangedEvent(EpubHighlightEvent.EPUB_HIGHLIGHT_CHANGE.Value);
            }
        }
        public static SaveHighlightViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SaveHighlightViewModel();
                }
                return instance;
            }
        }
        /// <summary>
        /// Builds a highlight stamped with the current time converted by DateConversion and the
        /// book's ids, then runs the command with the caller's action. highlightWordCount receives
        /// SelectedText.Length, a character count: "two words" gives 9. A null SelectedText throws
        /// here.
        /// </summary>
        internal void saveEpubHighlight(string SelectedText, string hilightVal, string action)
        {
            long date = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            EpubHighlightModel eHLM = new EpubHighlightModel();
            eHLM.damsid = ReaderViewModel.Instance.Book.dams_id;
            eHLM.siteid = ReaderViewModel.Instance.Book.site_id;
            eHLM.userid = ReaderViewModel.Instance.Book.user_id;
            eHLM.createddate = date.ToString();
            eHLM.highlightText = SelectedText;
            eHLM.highlightWordCount = SelectedText.Length;
            eHLM.highlightvalue = hilightVal;
            // pageNum stores the ID of the spine item at currPageIndex; chapter_number is that
            // index plus one, so index 0 becomes chapter 1.
            eHLM.pageNum = EPUBModel.Instance.Spine.ElementAt(ReaderViewModel.Instance.currPageIndex).Value.ID;
            eHLM.selectionTitle = ePubChapterTitle.Instance.getChapterTitle(ReaderViewModel.Instance.currPageIndex);
            // Plain highlights are fixed to type H, flag IOFF, private and server id 0, and take
            // the color currently held in OfflineModel.
            eHLM.type = "H";
            eHLM.flag = "IOFF";
            eHLM.highlight_color = OfflineModel.Instance.epubhilightColor;
            eHLM.privacy = "private";
            eHLM.serverSaveHighlightId = 0;
            eHLM.chapter_number=ReaderViewModel.Instance.currPageIndex + 1;
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.item = eHLM;
            // Each call creates its own command object and attaches both handlers before execute,
            // so that call's outcome reaches them.
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Command errors arrive here, and nothing further is done with the message.
        /// </summary>
        private void saveHighlightCommand_ErrorEvent(string msg)
        {

        }

        private void saveHighlightCommand_CompleteEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sends the id array exactly as given and leaves the command's item unset.
        /// </summary>
        internal void deleteEpubMultipleHighlights(string[] removehighlightIds,string action)
        {
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.removehighlightIds= removehighlightIds;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Uses the fixed GETPAGEHIGHLIGHTS action and sends neither an item nor an id.
        /// </summary>
        internal void getPageHighlight()
        {
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = EpubHighlightEvent.GETPAGEHIGHLIGHTS.Value;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        internal void getSelectedHighlight(int hlid,string action)
        {
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.selectedHighlightId = hlid;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Copies the record's color into OfflineModel first, so the next saveEpubHighlight uses
        /// it, then stamps modifieddate and sends the existing record.
        /// </summary>
        internal void editEpubHighlightColor(EpubHighlightModel saveHighlightModel, string action)
        {
            OfflineModel.Instance.epubhilightColor = saveHighlightModel.highlight_color;
            saveHighlightModel.modifieddate = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.item = saveHighlightModel;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Type H produces "hl_" plus the id, and any other type produces "nt_": type N with id 42
        /// gives "nt_42".
        /// </summary>
        internal void deleteEpubHighlightFromDB(string type, int highlightId,string action)
        {
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.selectedHighlightId = highlightId;
            if (type == "H")
            {
                deletedHighlightId = "hl_" + highlightId.ToString();
            }
            else
            {
                deletedHighlightId = "nt_" + highlightId.ToString();
            }
            // Only this method attaches the delete completion handler that raises
            // DeletedHighlightIdEvent.
            eAni.CompleteEvent += saveHighlightDeleteCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }

        private void saveHighlightDeleteCommand_CompleteEvent(object sender, EventArgs e)
        {
            // With no subscribers the event is skipped instead of invoking a null delegate.
            if (DeletedHighlightIdEvent != null)
            {
                DeletedHighlightIdEvent(deletedHighlightId);
            }
        }
        /// <summary>
        /// Reads five required keys from val, and the last must be the exact string
        /// "highlgihtValue"; a missing key throws KeyNotFoundException before any command is built.
        /// </summary>
        internal void saveEpubNote(Dictionary<string, string> val, string action)
        {
            long date = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            string NoteDecs = val["NoteDecs"];
            string Colour = val["NoteHlColor"];
            string Privacy = val["Privacy"];
            string SelectedText = val["SelectedText"];
            string highlightValue = val["highlgihtValue"];
            EpubHighlightModel eHLM = new EpubHighlightModel();
            eHLM.damsid = ReaderViewModel.Instance.Book.dams_id;
            eHLM.siteid = ReaderViewModel.Instance.Book.site_id;
            eHLM.userid = ReaderViewModel.Instance.Book.user_id;
            eHLM.createddate = date.ToString();
            eHLM.noteDescription = NoteDecs;
            eHLM.highlightText = SelectedText;
            eHLM.highlightWordCount = SelectedText.Length;
            eHLM.highlightvalue = highlightValue;
            eHLM.pageNum = EPUBModel.Instance.Spine.ElementAt(ReaderViewModel.Instance.currPageIndex).Value.ID;
            eHLM.selectionTitle = ePubChapterTitle.Instance.getChapterTitle(ReaderViewModel.Instance.currPageIndex);
            // Only an empty description makes a plain highlight (type H); any other text makes a
            // note (type N). A null description also becomes N, since only the empty string is
            // compared.
            if (eHLM.noteDescription != "")
            {
                eHLM.type = "N";
            }
            else
            {
                eHLM.type = "H";
            }
            eHLM.flag = "IOFF";
            // Unlike saveEpubHighlight, color and privacy come from the caller, and OfflineModel's
            // color is neither read nor changed.
            eHLM.highlight_color = Colour;
            eHLM.serverSaveHighlightId = 0;
            eHLM.privacy = Privacy;
            eHLM.chapter_number = ReaderViewModel.Instance.currPageIndex + 1;
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.item = eHLM;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Same steps as editEpubHighlightColor: stamps modifieddate and copies the record's color
        /// into OfflineModel before executing.
        /// </summary>
        internal void editEpubNote(EpubHighlightModel saveHighlightModel, string action)
        {
            saveHighlightModel.modifieddate = DateConversion.Instance.convertDate(DateTime.Now.ToString());
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            OfflineModel.Instance.epubhilightColor = saveHighlightModel.highlight_color;
            eAni.item = saveHighlightModel;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
        /// <summary>
        /// Sends only the action string, with no item or id, like getPageHighlight.
        /// </summary>
        internal void getHighlightColorFromDB(string action) {
            EpubHighlightCommand eAni = new EpubHighlightCommand();
            eAni.action = action;
            eAni.CompleteEvent += saveHighlightCommand_CompleteEvent;
            eAni.ErrorEvent += saveHighlightCommand_ErrorEvent;
            eAni.execute();
        }
    }
}

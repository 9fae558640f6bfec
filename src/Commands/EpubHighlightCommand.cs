/*
 * Handles EPUB highlight and note actions by routing the action string to DBQueryManager calls and
 * notifying listeners. The caller sets action, plus whichever of item, selectedHighlightId or
 * removehighlightIds the action needs, before calling execute. Most write actions reload all
 * highlights through getHighlights, which also raises completion; some lookups only call the
 * database and raise nothing. When highlight or note features are disabled, only the
 * full-highlights request is answered, with empty collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WinOfflineReader.Model;
using System.Windows;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class EpubHighlightCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }
        public EpubHighlightModel item;
        public string action = "";
        public string[] removehighlightIds;
        public int selectedHighlightId;
        private String userid;
        private String damsid;
        private long site_id;

        public override void execute()
        {
            // Both features must be enabled; otherwise every action except GETALLHIGHLIGHT is
            // ignored without any notification.
            if (OfflineModel.Instance.highlightFeautureEnabled && OfflineModel.Instance.noteFeautureEnabled)
            {
                // Matches are substring checks tried from top to bottom, so the first event value
                // contained in action wins even if a later one also appears.
                if (action.Contains(EpubHighlightEvent.SAVE_HILIGHT_COODS.Value))
                {
                    addEpubHighlighCommand();
                }
                else if (action.Contains(EpubHighlightEvent.SAVE_EPUB_NOTES_COODS.Value))
                {
                    addEpubNoteCommand();
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_HIGHLIGHT_EDITADDNOTE.Value))
                {
                    editEpubNote();
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_NOTE_EDITADDHIGHLIGHT.Value))
                {
                    editEpubHighlight();
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_EDIT_HIGHLIGHT_COLOR.Value))
                {
                    editHighlightColor(item);
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_HIGHLIGHT_CLICKED.Value))
                {
                    retriveSelEpubHighlight(selectedHighlightId);
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_HIGHLIGHT_COLOR.Value))
                {
                    getHighlightColorFromDB();
                }
                else if (action.Contains(EpubHighlightEvent.EPUB_HIGHLIGHT_DELETESELECTED.Value))
                {
                    deleteEpubHighlightFromDB(selectedHighlightId);
                }
                else if (action.Contains(EpubHighlightEvent.GETALLHIGHLIGHT.Value))
                {
                    getHighlights();
                }
                else if (action.Contains(EpubHighlightEvent.DELETE_EPUB_MULTIPLEHIGHLIGHT.Value))
                {
                    deleteEpubMultipleHighlights(removehighlightIds);
                }
                else if (action.Contains(EpubHighlightEvent.GETPAGEHIGHLIGHTS.Value))
                {
                    retrieveHighlight();
                }
            }
            else
            {
                if (action.Contains(EpubHighlightEvent.GETALLHIGHLIGHT.Value))
                {
                    // With the features off, the full list and the current page's highlights are
                    // emptied so views show none.
                    SaveHighlightViewModel.Instance.SavehighlightArrColl.Clear();
                    SaveHighlightViewModel.Instance.CurrentPageHLArray.Clear();
                    notifyComplete(this, RoutedEventArgs);
                }
            }
        }

        private void getHighlightColorFromDB()
        {
            DBQueryManager.Instance.retrieveEpubHighlightColor();
        }
        private void retrieveHighlight()
        {
            DBQueryManager.Instance.epubRetrieveHighlight();
        }
        /// <summary>
        /// Notes are saved with the same insert call as highlights; unlike addEpubHighlighCommand,
        /// the full list is reloaded before completion.
        /// </summary>
        private void addEpubNoteCommand()
        {
            DBQueryManager.Instance.epubAddHighlight(item);
            getHighlights();
        }

        private void editEpubHighlight()
        {
            // Turning a note back into a plain highlight clears its text and sets type "H", then
            // saves it through the note edit call.
            item.noteDescription = "";
            item.type = "H";
            DBQueryManager.Instance.epubEditNote(item);
            getHighlights();
        }

        private void editEpubNote()
        {
            DBQueryManager.Instance.epubEditNote(item);
            getHighlights();
        }

        private void deleteEpubHighlightFromDB(int selectedHighlightId)
        {
            DBQueryManager.Instance.epubDeleteHighlight(selectedHighlightId);
            // Completion is raised here and again inside getHighlights, so listeners receive two
            // notifications for one delete.
            notifyComplete(this, RoutedEventArgs);
            getHighlights();
        }

        private void editHighlightColor(EpubHighlightModel item)
        {
            DBQueryManager.Instance.epubEditHighlightColor(item);
            getHighlights();
        }

        /// <summary>
        /// Each id is expected as "prefix_number". If any entry equals "gr", the method returns
        /// before deleting anything, including ids already collected. An entry without '_' throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void deleteEpubMultipleHighlights(string[] removehighlightIds)
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < removehighlightIds.Length; i++)
            {
                if (removehighlightIds[i] == "gr")
                    return;
                int id;
                // NumberStyles.None accepts digits only, so entries with signs, spaces or other
                // text are skipped; formatting with the invariant culture keeps the list to digits
                // and commas.
                if (int.TryParse(removehighlightIds[i].Split('_')[1], NumberStyles.None, CultureInfo.InvariantCulture, out id))
                    ids.Add(id.ToString(CultureInfo.InvariantCulture));


            }
            // Example: ["hl_12", "hl_7"] gives "(12,7)"; an empty array gives "()".
            string idList = "(" + string.Join(",", ids) + ")";
            DBQueryManager.Instance.epubDeleteMultipleHighlights(idList);
            getHighlights();
        }

        private void addEpubHighlighCommand()
        {
            // A new highlight raises completion without reloading the list.
            DBQueryManager.Instance.epubAddHighlight(item);
            notifyComplete(this, RoutedEventArgs);
        }

        private void retriveSelEpubHighlight(int selectedHighlightId)
        {
            DBQueryManager.Instance.epubRetrieveSelHighlight(selectedHighlightId);
        }

        private void getHighlights()
        {
            DBQueryManager.Instance.epubGetHighlights();
            notifyComplete(this, RoutedEventArgs);
        }
    }
}

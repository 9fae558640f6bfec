/*
 * Wraps PDF note storage for the reader around the DBQueryManager singleton. A caller fills the
 * public fields, sets action to one of the PDFNoteEvent values and calls execute, which runs the
 * matching add, edit, range edit or delete; an action that matches none of them does nothing.
 * Reads and the colour edit are plain public methods called directly. The single-note, list and
 * all-notes getters return a new empty model or collection when
 * OfflineModel.Instance.noteFeautureEnabled is false, so the database is not queried then.
 */
using System.Collections.ObjectModel;
using WinOfflineReader.View;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System.Windows;
using WinOfflineReader.Json;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using WinOfflineReader.Managers;
using WinOfflineReader.Enum;
using WinOfflineReader.Services;
using WinOfflineReader.Model;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using System.Web;

namespace WinOfflineReader.Commands
{
   public  class PDFNoteCommand
    {
        public string action = "";
        public string userid, damsid, Highlight_text = "", Note, XFDFStringNote = "";
        public long site_id;
        public int page_no = 0, NextPage_no = 0;
        public string color_code;
        /// <summary>
        /// x1 to y2 hold the rectangle on page_no; the Page2_ values hold a second rectangle that
        /// is sent together with NextPage_no.
        /// </summary>
        public double x1, y1, x2, y2, Page2_x1, Page2_y1, Page2_x2,Page2_y2;
        public long noteid;

        public PDFNoteCommand()
        {

        }
        public void execute()
        {
            if (action == PDFNoteEvent.AddNote.Value)
            {
                addNote();
            }
            else if (action == PDFNoteEvent.EditNote.Value)
            {
                editNote();
            }
            else if (action == PDFNoteEvent.EditNoteRange.Value)
            {
                editNoteRange();
            }
            else if (action == PDFNoteEvent.DeleteNote.Value)
            {
                deleteNote();
            }
        }
        private void addNote()
        {
            // Every number is sent as its ToString text, so page 0 and coordinate 0 arrive as "0";
            // the trailing null and false arguments are the same for every note added here.
            DBQueryManager.Instance.pdfAddNote(page_no.ToString(), NextPage_no.ToString(), Note, Highlight_text, color_code, x1.ToString(), y1.ToString(), x2.ToString(), y2.ToString(), Page2_x1.ToString(), Page2_y1.ToString(), Page2_x2.ToString(), Page2_y2.ToString(), null, null, null, false, null, null);
        }
        public string getLastInsertedID()
        {
            return DBQueryManager.Instance.pdfGetLastInsertedNoteID();
        }
        public ObservableCollection<PDFNoteModel> getNote(int pageno)
        {
            return DBQueryManager.Instance.pdfGetNote(pageno);
        }
        public PDFNoteModel getSingleNote(string id)
        {
            return DBQueryManager.Instance.pdfGetSingleNote(id);
        }
        private void editNote()
        {
            DBQueryManager.Instance.pdfEditNote(noteid);
        }
        private void editNoteRange()
        {
            // Only the second rectangle and NextPage_no are sent for the note with noteid; x1 to
            // y2 and page_no are not passed.
            DBQueryManager.Instance.pdfEditNoteRange(noteid, Page2_x1.ToString(), Page2_y1.ToString(), Page2_x2.ToString(), Page2_y2.ToString(), NextPage_no.ToString());
        }
        /// <summary>
        /// Not reachable through execute; callers set Note, color_code and noteid and call it
        /// directly.
        /// </summary>
        public void editNoteColor()
        {
            DBQueryManager.Instance.pdfEditNoteColor(Note, color_code, noteid);
        }
        private void deleteNote()
        {
           DBQueryManager.Instance.pdfDeleteNote(noteid);
        }
        public bool checkServerdetails()
        {
            return DBQueryManager.Instance.pdfcheckNoteServerdetails(noteid);
        }
        public PDFNoteModel getNote()
        {
            PDFNoteModel pdfNoteModel = new PDFNoteModel();
            // With notes disabled the caller gets a fresh PDFNoteModel rather than null.
            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                pdfNoteModel=DBQueryManager.Instance.pdfgetNote(noteid);
            }

            return pdfNoteModel;
        }
        public ObservableCollection<PDFNoteModel> getNoteList(string sortValue, string color_code, string search)
        {
             ObservableCollection<PDFNoteModel> NoteList=new ObservableCollection<PDFNoteModel>();
            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                NoteList = DBQueryManager.Instance.pdfGetNoteList(sortValue, color_code, search);
            }

            return NoteList;
        }
        public ObservableCollection<PDFNoteModel> getAllNotes()
        {
            ObservableCollection<PDFNoteModel> NoteList = new ObservableCollection<PDFNoteModel>();
            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                NoteList = DBQueryManager.Instance.pdfGetAllNotes();
            }
            return NoteList;
        }
    }
}

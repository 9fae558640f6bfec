/*
 * Fixed set of PDF note actions as shared static instances carried by their Value strings; no
 * others can be made.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// PDFNoteCommand actions.
    /// </summary>
    public class PDFNoteEvent
    {
        public static readonly PDFNoteEvent AddNote = new PDFNoteEvent("AddNote");
        public static readonly PDFNoteEvent EditNote = new PDFNoteEvent("EditNote");
        /// <summary>
        /// EditNoteRange starts with EditNote, so a prefix or Contains test must check it first.
        /// </summary>
        public static readonly PDFNoteEvent EditNoteRange = new PDFNoteEvent("EditNoteRange");
        public static readonly PDFNoteEvent DeleteNote = new PDFNoteEvent("DeleteNote");

        private PDFNoteEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}

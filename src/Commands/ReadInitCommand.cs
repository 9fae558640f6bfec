/*
 * Loads a book's annotations before reading starts. execute runs a bookmark command for all
 * bookmarks and, once it completes, an EPUB highlight command for all highlights; only when that
 * also completes does this command raise its own completion, and an error from either step is
 * forwarded and ends the chain. The three getPDF methods are separate synchronous loads into
 * PDFViewModel collections, and only the notes one raises pdfNoteListCompleteEvent.
 */
using System;
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Json;
using WinOfflineReader.Utils;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace WinOfflineReader.Commands
{
    class ReadInitCommand : AbstractCommand
    {
        public delegate void Complete();
        /// <summary>
        /// Has no arguments; raised after PdfNoteArrColl is assigned, and skipped when nobody has
        /// subscribed.
        /// </summary>
        public event Complete pdfNoteListCompleteEvent;
        public RoutedEventArgs RoutedEventArgs { get; set; }
        public ReadInitCommand()
        {
        }
        public override void execute()
        {
            BookmarkCommand bookmarkCommand = new BookmarkCommand();
            bookmarkCommand.action = BookmarkEvent.GETALLBOOKMARK.Value;
            // The next step is chained on the completion event; a failure stops the chain and is
            // passed on through ErrorEvent.
            bookmarkCommand.CompleteEvent += new AbstractCommand.Complete(bookmarkCommand_CompleteEvent);
            bookmarkCommand.ErrorEvent += new AbstractCommand.Error(bookmarkCommand_ErrorEvent);
            bookmarkCommand.execute();
        }

        public void getPDFNotes()
        {
            PDFNoteCommand pdfNoteCommand = new PDFNoteCommand();
            // Gets an empty collection when notes are disabled in OfflineModel.
            PDFViewModel.Instance.PdfNoteArrColl=pdfNoteCommand.getAllNotes();
            if (pdfNoteListCompleteEvent != null)
                pdfNoteListCompleteEvent();
        }
        public void getPDFHighlights()
        {
            PDFHighlightCommand pdfHighlightCommand = new PDFHighlightCommand();
            // No event follows the highlight or bookmark loads, unlike the note load.
            PDFViewModel.Instance.PdfHighlightArrColl = pdfHighlightCommand.getAllHighlights();
        }
        public void getPDFBookMarks()
        {
            PDFBookmarkCommand pdfBookmarkCommand = new PDFBookmarkCommand();
            PDFViewModel.Instance.PdfBookmarkArrColl= pdfBookmarkCommand.getBookmarkList("bookmarkid");
        }
        private void bookmarkCommand_ErrorEvent(string msg)
        {
            notifyError(msg);
        }

        /// <summary>
        /// Second link of the chain: starts the highlight load only after the bookmarks are in
        /// BookmarkViewModel.
        /// </summary>
        private void bookmarkCommand_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine(" /// " + BookmarkViewModel.Instance.BookmarkArrColl.Count.ToString());
             EpubHighlightCommand saveHighlightCommand = new EpubHighlightCommand();
            saveHighlightCommand.action = EpubHighlightEvent.GETALLHIGHLIGHT.Value;
            saveHighlightCommand.CompleteEvent += new AbstractCommand.Complete(saveHighlightCommand_CompleteEvent);
            saveHighlightCommand.ErrorEvent += new AbstractCommand.Error(saveHighlightCommand_ErrorEvent);
            saveHighlightCommand.execute();
        }

        private void saveHighlightCommand_ErrorEvent(string msg)
        {
            notifyError(msg);
        }

        /// <summary>
        /// Last link: completion here means both bookmarks and highlights have loaded.
        /// </summary>
        private void saveHighlightCommand_CompleteEvent(object sender, EventArgs e)
        {
            notifyComplete(this, RoutedEventArgs);
        }

    }
}

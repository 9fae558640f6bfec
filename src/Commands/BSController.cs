/*
 * Coordinates the bookshelf and reader views. Constructing the controller runs application init.
 * Opening an EPUB runs a chain of commands that ends by showing the reader. Both view properties
 * must be assigned before that chain finishes, because showing the reader touches both views.
 */
using System;
using WinOfflineReader.Enum;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Commands
{
    class BSController
    {
        private View.BookshelfView bsRef;
        private View.ReaderView rRef;

        public View.BookshelfView BookShelfRef
        {
            get { return bsRef; }
            set { bsRef = value; }
        }

        public View.ReaderView readerRef
        {
            get { return rRef; }
            set { rRef = value; }
        }

        /// <summary>
        /// Application init starts as soon as the controller is built, and its completion only
        /// writes a log line.
        /// </summary>
        public BSController()
        {
            ApplicationInitCommand appInitCmd = new ApplicationInitCommand();
            appInitCmd.CompleteEvent += new AbstractCommand.Complete(appInitCmd_CompleteEvent);
            appInitCmd.execute();
        }

        public void ReaderLoadActivity()
        {
            // Only EPUB starts the reader chain; PDF and any other format do nothing here.
            if (ReaderViewModel.Instance.Book.fileformat == BookType.EPUB.Value)
            {
                EPUBCommand epubCmd = new EPUBCommand();
                epubCmd.CompleteEvent += new AbstractCommand.Complete(epub_CompleteEvent);
                epubCmd.ErrorEvent += new AbstractCommand.Error(epub_ErrorEvent);
                epubCmd.execute();
            }
            else if (ReaderViewModel.Instance.Book.fileformat == BookType.PDF.Value)
            {
            }
        }

        /// <summary>
        /// A failed step raises no completion, so later steps never start; the user sees the
        /// message as a toast.
        /// </summary>
        private void epub_ErrorEvent(string msg)
        {
            Utils.Toast.Show(msg);
        }

        /// <summary>
        /// The reader setup chain runs EPUB first, then read-init, then the reader view. A failure
        /// at any step stops the chain, and the error handlers report the message.
        /// </summary>
        private void epub_CompleteEvent(object sender, EventArgs e)
        {
            ReadInitCommand readInitCommand = new ReadInitCommand();
            readInitCommand.CompleteEvent += new AbstractCommand.Complete(readInitCommand_CompleteEvent);
            readInitCommand.ErrorEvent += new AbstractCommand.Error(readInitCommand_ErrorEvent);
            readInitCommand.execute();
        }

        private void readInitCommand_ErrorEvent(string msg)
        {
            Utils.Toast.Show(msg);
        }

        private void readInitCommand_CompleteEvent(object sender, EventArgs e)
        {
            loadReaderAcitivity();
        }

        private void bookmarkCommand_ErrorEvent(string msg)
        {
        }

        private void bookmarkCommand_CompleteEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Visibility is switched before loading, so readerRef and BookShelfRef must both be
        /// non-null here.
        /// </summary>
        private void loadReaderAcitivity()
        {
            screenVisiblity(Screen.READER.Value);
            this.readerRef.loadReader();
        }

        private void appInitCmd_CompleteEvent(object sender, EventArgs e)
        {
            Console.WriteLine("Init Completed");
        }

        /// <summary>
        /// Based on the flag it will set opacity 1.0 or 0.0
        /// </summary>
        /// <param name="scr"></param>
        public void screenVisiblity(string scr)
        {
            // Any value other than the bookshelf or reader screen changes nothing.
            if (scr == Screen.BOOKSHELF.Value)
            {
                EnableBookShelf();
                DisableReader();

            }
            else if (scr == Screen.READER.Value)
            {
                EnableReader();
                DisableBookShelf();
            }
        }

        public void EnableBookShelf()
        {
        }

        public void EnableReader()
        {
            readerRef.Opacity = 1.0;
        }

        public void DisableBookShelf()
        {
            BookShelfRef.Opacity = 0.0;
        }

        public void DisableReader()
        {
        }
    }
}

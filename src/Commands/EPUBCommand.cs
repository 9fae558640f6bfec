/*
 * Opens a downloaded EPUB book from local storage and reports the outcome through the command's
 * completion or error notifications. execute sets the reader's page type, then builds the book
 * folder from the shared reader state, checks for the EPUB container file and hands parsing to an
 * EPUB parser. The parser's completion and error events are mapped back onto this command. A
 * missing folder or container gives the book-not-found error, and parser errors map to not-found
 * or not-supported.
 */
using System;
using System.IO;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Utils;
using System.Windows;
using WinOfflineReader.Managers;
using WinOfflineReader.Enum;
using WinOfflineReader.Epub;
using WinOfflineReader.Properties;

namespace WinOfflineReader.Commands
{
    class EPUBCommand : AbstractCommand
    {
        public RoutedEventArgs RoutedEventArgs { get; set; }

        public EPUBCommand()
        {
        }

        public override void execute()
        {
            // The page type is set to single as soon as the work has started, whatever the parse
            // result turns out to be. It comes first because completion, raised before
            // getRootFiles returns, already loads the reader, which reads it.
            ReaderViewModel.Instance.pageType = PageType.SINGLE.Value;

            getRootFiles();           
        }

        private void getRootFiles()
        {

            // The folder is nested as application folder, site id, user id and dams id of the
            // current book under the user's Personal (Documents) folder, so all three ids must be
            // set on ReaderViewModel.Instance.Book before execute.
            string bookpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder + "\\" +
                ReaderViewModel.Instance.Book.site_id + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.user_id + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.dams_id;

            if (Directory.Exists(bookpath))
            {

                getContainer(bookpath);

            }
            else
            {
                bookNotFound();
            }

        }

        private void getContainer(string bookpath)
        {
            // container.xml under META-INF is the EPUB entry point; without it the folder is not
            // treated as a book.
            string container = bookpath + Path.DirectorySeparatorChar + "META-INF" + Path.DirectorySeparatorChar + "container.xml";
            Console.WriteLine("Container::" + File.Exists(container).ToString() + " ," + container);

            if (File.Exists(container))
            {
                EPUB epub = new EPUB();
                // Both handlers are attached before Document() starts parsing, so outcomes raised
                // during that call reach this command.
                epub.OnParseComplete += new EPUB.EPUBParserCompletedHandler(epub_OnParseComplete);
                epub.OnParseError += new EPUB.EPUBParserErrorHandler(epub_OnParseError);
                epub.containerPath = container;
                // rootPath gets a trailing slash, so the parser can append relative paths from the
                // container directly.
                epub.rootPath = bookpath + "/";
                epub.Document();
            }
            else
            {
                bookNotFound();
            }
        }

        private void epub_OnParseError(string val)
        {

            // Only the exact message "File not found" counts as a missing book; any other parser
            // message is reported as an unsupported book.
            if (val == "File not found")
            {
                bookNotFound();
            }
            else
            {
                bookNotSupport();
            }

        }

        private void epub_OnParseComplete()
        {
            Console.WriteLine("****EPUB parsing Competed...");
            // The RoutedEventArgs set by the caller are passed unchanged to completion listeners.
            notifyComplete(this, RoutedEventArgs);
        }

        private void bookNotFound()
        {
            notifyError(Resources.BookNotFound);
        }

        private void bookNotSupport()
        {
            notifyError(Resources.BookNotSupport);
        }
    }
}

/*
 * Runs a shorter sync: the account queue command first, then, on its completion, a
 * BooksDetailsCommand with no action set. Every handler here is empty, so this class passes on
 * neither results nor errors.
 */
using System;
using System.Data.SQLite;

namespace WinOfflineReader.Commands
{
    class ApplicationSyncCommand : AbstractCommand
    {
        private SQLiteConnection dbconn;
        private SQLiteCommand command;

        public ApplicationSyncCommand()
        {
        }

        public override void execute()
        {
            AccountQueueCommand accAuthCmd = new AccountQueueCommand();
            accAuthCmd.CompleteEvent += new Complete(accAuthCmd_CompleteEvent);
            accAuthCmd.ErrorEvent += new Error(accAuthCmd_ErrorEvent);
            accAuthCmd.execute();
        }

        private void accAuthCmd_ErrorEvent(string msg)
        {
        }

        /// <summary>
        /// Book details start only after the account command succeeds; an account error ends the
        /// chain here.
        /// </summary>
        private void accAuthCmd_CompleteEvent(object sender, EventArgs e)
        {
            BooksDetailsCommand booksCommand = new BooksDetailsCommand();
            booksCommand.CompleteEvent += new Complete(bookShelf_CompleteEvent);
            booksCommand.ErrorEvent += new Error(bookShelf_ErrorEvent);
            booksCommand.execute();
        }

        private void bookShelf_ErrorEvent(string msg)
        {
        }

        private void bookShelf_CompleteEvent(object sender, EventArgs e)
        {
        }
    }
}

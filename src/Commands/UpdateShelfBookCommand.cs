/*
 * Depending on action, it either updates a shelf-book record in the database and then reloads
 * shelf books, or it only reloads them. Any other action value does nothing. The reload sets the
 * global ShelvesEvent and runs a BooksDetailsCommand whose completion and error handlers are
 * empty.
 */
using System;
using System.Data.SQLite;
using WinOfflineReader.Model;
using WinOfflineReader.Managers;
using WinOfflineReader.Enum;

namespace WinOfflineReader.Commands
{
	class UpdateShelfBookCommand : AbstractCommand
	{
		public AddShlefModel itemShelfModel;
		public BSBookModel itemBookModel;
		public string action = "";

		public override void execute()
		{
			if (action == AddshelfEvent.UPDATESHELFBOOK.Value)
			{
				updateShelfBookCommand();
			}
			else if (action == ShelvesEvent.GETSHELFBOOKS.Value)
			{
				GetShelfBooks();
			}
		}

		private void updateShelfBookCommand()
		{
			// The reload runs only when the update reports true.
			if (DBQueryManager.Instance.bsUpdateShelfBooks(itemShelfModel, itemBookModel))
				GetShelfBooks();
		}

		public void GetShelfBooks()
		{
			BooksDetailsCommand shelfBooksDetailsCommand = new BooksDetailsCommand();

			// The global ShelvesEvent is set before the details command executes.
			OfflineModel.Instance.ShelvesEvent = ShelvesEvent.GETSHELFBOOKS.Value;
			shelfBooksDetailsCommand.action = ShelvesEvent.GETSHELFBOOKS.Value;

			shelfBooksDetailsCommand.CompleteEvent += shelfBooksDetailsCommand_CompleteEvent;
			shelfBooksDetailsCommand.ErrorEvent += shelfBooksDetailsCommand_ErrorEvent;

			shelfBooksDetailsCommand.execute();
		}

		void shelfBooksDetailsCommand_ErrorEvent(string msg)
		{
		}

		void shelfBooksDetailsCommand_CompleteEvent(object sender, EventArgs e)
		{
		}
	}
}

using System;
using System.Collections.ObjectModel;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.View;

namespace WinOfflineReader.ViewModel
{
    /// <summary>
    /// Singleton holding the bookshelf's accounts and custom shelves. The shelf methods run an
    /// AddshelfCommand, whose queries put the reloaded shelves back through AddShelfColl.
    /// </summary>
    class BookShelfViewModel : ObservableObject
    {
        private static BookShelfViewModel instance;
        private ObservableCollection<AccountModel> accountsNor = new ObservableCollection<AccountModel>();
        private ObservableCollection<AddShlefModel> addShelfColl = new ObservableCollection<AddShlefModel>();
        private ObservableCollection<BSBookModel> books = new ObservableCollection<BSBookModel>();
        private bool shelfOnShowDeleted;

        /// <summary>
        /// Every account of every type; Accounts reads and replaces this same collection.
        /// </summary>
        public ObservableCollection<AccountModel> accountsArrColl = new ObservableCollection<AccountModel>();
        /// <summary>
        /// The institutional accounts; AccountsIns reads and replaces this same collection.
        /// </summary>
        public ObservableCollection<AccountModel> accountsArrCollInst = new ObservableCollection<AccountModel>();
        /// <summary>
        /// The account whose books are on show (at most one entry); CurrentAccount reads this
        /// same collection.
        /// </summary>
        public ObservableCollection<AccountModel> curAccount = new ObservableCollection<AccountModel>();

        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static BookShelfViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BookShelfViewModel();
                }
                return instance;
            }
        }

        public ObservableCollection<AccountModel> Accounts
        {
            get { return accountsArrColl; }
            set { accountsArrColl = value; }
        }

        /// <summary>
        /// The setter raises AccountTypeEvent.NORMAL, which makes ShelvesView rebuild its
        /// publisher list.
        /// </summary>
        public ObservableCollection<AccountModel> AccountsNor
        {
            get { return accountsNor; }
            set
            {
                accountsNor = value;
                RaisePropertyChangedEvent(AccountTypeEvent.NORMAL.Value);
            }
        }

        public ObservableCollection<AccountModel> AccountsIns
        {
            get { return accountsArrCollInst; }
            set { accountsArrCollInst = value; }
        }

        public ObservableCollection<AccountModel> CurrentAccount
        {
            get { return curAccount; }
        }

        /// <summary>
        /// The setter raises a name other than AccountTypeEvent.NORMAL, which makes ShelvesView
        /// rebuild the custom shelves.
        /// </summary>
        public ObservableCollection<AddShlefModel> AddShelfColl
        {
            get { return addShelfColl; }
            set
            {
                addShelfColl = value;
                RaisePropertyChangedEvent("AddShelfColl");
            }
        }

        /// <summary>
        /// The books selected for a new shelf; addShelf hands them to ADDSHELFWITHBOOK.
        /// </summary>
        public ObservableCollection<BSBookModel> Books
        {
            get { return books; }
            set { books = value; }
        }

        /// <summary>
        /// Reloads every custom shelf with its book count.
        /// </summary>
        internal void getShelf()
        {
            AddshelfCommand addshelfCommand = new AddshelfCommand();
            addshelfCommand.action = AddshelfEvent.GETALLSHELF.Value;
            execute(addshelfCommand);
        }

        /// <summary>
        /// Adds, renames, deletes or duplicates the given shelf, as action says. With
        /// ADDSHELFWITHBOOK the books set in Books are put on the new shelf.
        /// </summary>
        internal void addShelf(string action, AddShlefModel item)
        {
            AddshelfCommand addshelfCommand = new AddshelfCommand();
            addshelfCommand.action = action;
            addshelfCommand.item = item;
            if (action == AddshelfEvent.ADDSHELFWITHBOOK.Value)
            {
                addshelfCommand.SelectedBooks = Books;
            }
            // Read before the command runs: the shelves' rebuild that follows a delete reselects
            // another shelf.
            shelfOnShowDeleted = action == AddshelfEvent.DELETESHELF.Value && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.GETSHELFBOOKS.Value && OfflineModel.Instance.currentShelfID == item.AddShelfId;
            execute(addshelfCommand);
        }

        /// <summary>
        /// Puts one book on the shelf. The shelf list is not reloaded here; callers follow with
        /// getShelf.
        /// </summary>
        internal void addBooks(string dams_id, string user_id, string site_id, AddShlefModel item)
        {
            shelfBook(AddshelfEvent.ADDBOOK.Value, dams_id, user_id, site_id, item);
        }

        /// <summary>
        /// Takes one book off the shelf; the command then reloads the shelves.
        /// </summary>
        internal void deleteShelfBokk(string dams_id, string user_id, string site_id, AddShlefModel item)
        {
            shelfBook(AddshelfEvent.DELETESHELFBOOK.Value, dams_id, user_id, site_id, item);
        }

        private void shelfBook(string action, string dams_id, string user_id, string site_id, AddShlefModel item)
        {
            AddshelfCommand addshelfCommand = new AddshelfCommand();
            addshelfCommand.action = action;
            addshelfCommand.item = item;
            addshelfCommand.dams_id = dams_id;
            addshelfCommand.user_id = user_id;
            addshelfCommand.site_id = site_id;
            execute(addshelfCommand);
        }

        private void execute(AddshelfCommand addshelfCommand)
        {
            addshelfCommand.CompleteEvent += addshelfCommand_CompleteEvent;
            addshelfCommand.ErrorEvent += addshelfCommand_ErrorEvent;
            addshelfCommand.execute();
        }

        /// <summary>
        /// Raised for DELETESHELF alone: once the shelf on show is deleted, the shelf view goes
        /// back to Books.
        /// </summary>
        private void addshelfCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (shelfOnShowDeleted)
                ShelvesView.Instance.shelvesList.SelectedIndex = 0;
        }

        private void addshelfCommand_ErrorEvent(string msg)
        {

        }
    }
}

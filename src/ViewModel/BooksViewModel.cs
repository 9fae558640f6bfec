using System;
using System.Collections.ObjectModel;
using System.Windows;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.View;

namespace WinOfflineReader.ViewModel
{
    /// <summary>
    /// Singleton holding the books of the shelf on show and the shelf counts. Each Get method runs
    /// a BooksDetailsCommand for one shelf event; its query replaces BookArrColl with the current
    /// page and sets the count of that shelf. Every setter raises PropertyChanged, which
    /// ShelvesView uses to refresh the counts.
    /// </summary>
    class BooksViewModel : ObservableObject
    {
        private static BooksViewModel _instance;
        private ObservableCollection<BSBookModel> bookArrColl = new ObservableCollection<BSBookModel>();
        private ObservableCollection<BSBookModel> allBookList = new ObservableCollection<BSBookModel>();
        private ObservableCollection<BSBookModel> searchBooksColl = new ObservableCollection<BSBookModel>();
        private int allBooksCount;
        private int videoBookCount;
        private int readingNowCount;
        private int searchBookCount;
        private bool drawQueued;

        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static BooksViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BooksViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The same object as Instance.
        /// </summary>
        public static BooksViewModel instance
        {
            get { return Instance; }
        }

        /// <summary>
        /// The books of the current page of the shelf on show.
        /// </summary>
        public ObservableCollection<BSBookModel> BookArrColl
        {
            get { return bookArrColl; }
            set
            {
                bookArrColl = value;
                RaisePropertyChangedEvent("BookArrColl");
            }
        }

        public ObservableCollection<BSBookModel> AllBookList
        {
            get { return allBookList; }
            set
            {
                allBookList = value;
                RaisePropertyChangedEvent("AllBookList");
            }
        }

        /// <summary>
        /// Every book, whatever its shelf, for the search box to filter.
        /// </summary>
        public ObservableCollection<BSBookModel> SearchBooksColl
        {
            get { return searchBooksColl; }
            set
            {
                searchBooksColl = value;
                RaisePropertyChangedEvent("SearchBooksColl");
            }
        }

        public int AllBooksCount
        {
            get { return allBooksCount; }
            set
            {
                allBooksCount = value;
                RaisePropertyChangedEvent("AllBooksCount");
            }
        }

        public int VideoBookCount
        {
            get { return videoBookCount; }
            set
            {
                videoBookCount = value;
                RaisePropertyChangedEvent("VideoBookCount");
            }
        }

        public int ReadingNowCount
        {
            get { return readingNowCount; }
            set
            {
                readingNowCount = value;
                RaisePropertyChangedEvent("ReadingNowCount");
            }
        }

        public int SearchBookCount
        {
            get { return searchBookCount; }
            set
            {
                searchBookCount = value;
                RaisePropertyChangedEvent("SearchBookCount");
            }
        }

        /// <summary>
        /// Loads the books of a shelf picked in the shelf list and draws them once loaded.
        /// </summary>
        internal void GetBooks(string shelvesEvent)
        {
            GetBooks(shelvesEvent, null, true);
        }

        /// <summary>
        /// Loads the books of the shelf event; its callers draw them. Only PUBLISHERBOOKS reads
        /// the account, and needs one; the other events take null. An event no branch of
        /// BooksDetailsCommand knows loads nothing.
        /// </summary>
        internal void GetBooks(string shelvesEvent, AccountModel account)
        {
            GetBooks(shelvesEvent, account, false);
        }

        private void GetBooks(string shelvesEvent, AccountModel account, bool draw)
        {
            BooksDetailsCommand booksDetailsCommand = new BooksDetailsCommand();
            booksDetailsCommand.action = shelvesEvent;
            booksDetailsCommand.account = account;
            if (draw)
                booksDetailsCommand.CompleteEvent += booksDetailsCommand_CompleteEvent;
            booksDetailsCommand.ErrorEvent += booksDetailsCommand_ErrorEvent;
            booksDetailsCommand.execute();
        }

        /// <summary>
        /// Loads every book; AllBookList then holds the same page as BookArrColl.
        /// </summary>
        internal void GetAllBooks()
        {
            GetBooks(ShelvesEvent.ALLBOOKS.Value);
        }

        /// <summary>
        /// Loads the books of OfflineModel.Instance.currentShelfID.
        /// </summary>
        internal void GetShelfBooks(string shelvesEvent)
        {
            GetBooks(shelvesEvent);
        }

        internal void GetDownloadedBooks(string shelvesEvent)
        {
            GetBooks(shelvesEvent);
        }

        /// <summary>
        /// The draw is queued once, so a pick that loads twice (a custom shelf loads all books,
        /// then its own) draws once, from the books then in BookArrColl.
        /// </summary>
        private void booksDetailsCommand_CompleteEvent(object sender, EventArgs e)
        {
            if (drawQueued)
                return;
            drawQueued = true;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                drawQueued = false;
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }));
        }

        private void booksDetailsCommand_ErrorEvent(string msg)
        {

        }
    }
}

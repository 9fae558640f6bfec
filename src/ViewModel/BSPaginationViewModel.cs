using System;
using System.Windows.Input;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.View;

namespace WinOfflineReader.ViewModel
{
    /// <summary>
    /// Pager of the bookshelf. A page is the window OfflineModel.booksFrom to booksTo (20 books)
    /// that the shelf queries read; the page arithmetic is BookshelfPagination's.
    /// </summary>
    class BSPaginationViewModel : ObservableObject
    {
        /// <summary>
        /// Set by the shelf before it creates or updates the pager: the number of books on the
        /// shelf.
        /// </summary>
        public static int itemcount;

        /// <summary>
        /// The window size the shelf views reset booksFrom/booksTo to.
        /// </summary>
        private const int PageSize = 20;

        private BookshelfPagination pagination = new BookshelfPagination();
        private int itemCount;
        private int currentPageIndex;
        private int totalPages;

        public BSPaginationViewModel()
        {
            NextPage = new NextPageCommand(this);
            PreviousPage = new PreviousPageCommand(this);
            ItemCount = itemcount;
        }

        public ICommand NextPage { get; private set; }
        public ICommand PreviousPage { get; private set; }

        /// <summary>
        /// The setter recounts the pages; it leaves the current page and the window alone.
        /// </summary>
        public int ItemCount
        {
            get { return itemCount; }
            set
            {
                itemCount = value;
                RaisePropertyChangedEvent("ItemCount");
                countPages();
            }
        }

        /// <summary>
        /// Zero-based.
        /// </summary>
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            set
            {
                currentPageIndex = value;
                RaisePropertyChangedEvent("CurrentPageIndex");
            }
        }

        public int TotalPages
        {
            get { return totalPages; }
            private set
            {
                totalPages = value;
                RaisePropertyChangedEvent("TotalPages");
            }
        }

        /// <summary>
        /// With loadBooks, moves the window to CurrentPageIndex and loads that page's books.
        /// Without, only the pages are recounted: the shelf views put the window back to the
        /// first 20 books whenever they rebuild (bookViewCount), so the current page is kept here
        /// and not read back from booksFrom. The shelf resets it when the count changes.
        /// </summary>
        internal void updatePageView(bool loadBooks)
        {
            if (loadBooks)
            {
                OfflineModel.Instance.booksFrom = CurrentPageIndex * PageSize;
                OfflineModel.Instance.booksTo = OfflineModel.Instance.booksFrom + PageSize;
                loadPage();
            }
            countPages();
        }

        /// <summary>
        /// page is the picked entry of the page list, a one-based page number.
        /// </summary>
        internal void ListSelectionChanged(object page)
        {
            CurrentPageIndex = Convert.ToInt32(page.ToString()) - 1;
            updatePageView(true);
        }

        internal void ShowNextPage()
        {
            CurrentPageIndex++;
            updatePageView(true);
        }

        internal void ShowPreviousPage()
        {
            CurrentPageIndex--;
            updatePageView(true);
        }

        private void countPages()
        {
            TotalPages = pagination.getTotalPageCount(PageSize, ItemCount);
        }

        /// <summary>
        /// During a search the page is cut from the search result; otherwise the shelf on show is
        /// queried again for the new window.
        /// </summary>
        private void loadPage()
        {
            if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
            {
                BSToolBar.Instance.loadSearchPage();
            }
            else
            {
                AccountModel account = BookShelfViewModel.Instance.curAccount.Count > 0 ? BookShelfViewModel.Instance.curAccount[0] : null;
                BooksViewModel.Instance.GetBooks(OfflineModel.Instance.ShelvesEvent, account);
                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
            }
        }
    }
}

/*
 * Works out how many books the current bookshelf view holds and drives the pager control from that
 * number. bookViewCount picks the count from OfflineModel's ShelvesEvent. While a search is active
 * it uses in-memory view-model counts, and for several events it uses database counts otherwise.
 * It stores the result in OfflineModel.BooksCount, resets the 20-book fetch window and queues a
 * rebuild of the book panel. LoadPagination makes a similar selection, adds publisher books, and
 * feeds the result to a BSPaginationViewModel that it creates once and then reuses.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Net.WebSockets;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using MultiBinding = System.Windows.Data.MultiBinding;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookThumbView.xaml
    /// </summary>
    /// 
    public partial class BSBookThumbView : UserControl
    {
        /// <summary>
        /// Returns the count formatted for display as "(N)", for example "(12)". BookCount stays 0
        /// when no branch below matches the current event.
        /// </summary>
        private string bookViewCount()
        {
            int BookCount = 0;
            // With IPCReader branding a count is taken first. Any of the shelf-event branches
            // below replaces it, so it is kept only when the event matches none of them.
            if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent) && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                    BookCount = BooksViewModel.instance.AllBooksCount;
                else
                    BookCount = DBQueryManager.Instance.BSGetDowloadedBooksCount();
            }
            if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value || OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    BookCount = BooksViewModel.instance.AllBooksCount;
                else
                    BookCount = BooksViewModel.instance.AllBooksCount;
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
            {
                // While a search is active, the filtered count held by BooksViewModel is used;
                // otherwise the total comes from the database.
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    BookCount = BooksViewModel.Instance.ReadingNowCount;
                else
                    BookCount = DBQueryManager.Instance.BSGetReadingNowCount();
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    BookCount = BooksViewModel.Instance.VideoBookCount;
                else
                    BookCount = DBQueryManager.Instance.BSGetVideoBookCount();
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.GETSHELFBOOKS.Value)
            {
                // The shelf's count is read from its label text: the number between the first '('
                // and ')', so "Shelf (12)" gives 12. A label without parentheses throws here; a
                // shelf id not found in AddShelfColl leaves the count at 0.
                var shelf = BookShelfViewModel.Instance.AddShelfColl.FirstOrDefault(x => x.AddShelfId == OfflineModel.Instance.currentShelfID);
                if (shelf != null)
                    BookCount = Convert.ToInt32(shelf.AddShelfBookCount.Split('(', ')')[1]);
            }
            // Pager state follows AllBooksCount, not BookCount. With 12 books the pager is shown
            // but disabled, since one page of 20 holds them all; 35 enables it; 0 hides it through
            // the check below, which overrides the visible setting made here.
            if (BooksViewModel.instance.AllBooksCount > 0 && BooksViewModel.instance.AllBooksCount < 20)
            {
                paginationView.Visibility = Visibility.Visible;
                paginationView.IsEnabled = false;
            }
            else
            {
                paginationView.Visibility = Visibility.Visible;
                paginationView.IsEnabled = true;
            }
            if (BooksViewModel.instance.AllBooksCount == 0)
            {
                paginationView.Visibility = Visibility.Hidden;
            }
            OfflineModel.Instance.BooksCount = BookCount;

            Console.WriteLine(@"Count The Books " + BookCount.ToString());
            // The loading ring, its text and the disabled bsView are released only in an e-library
            // session whose token, decoded to its user info and parsed as a scholar token, reports
            // an institutional account.
            if (OfflineModel.Instance.Elibrary == true && AccountType.INSTITUTIONAL.Value == AccountType.ScholarAccounttype
               (Newtonsoft.Json.JsonConvert.DeserializeObject<Json.Scholar_Token_Parser>(UserTokenParser.Instance.ParseUserInfoFromToken(OfflineModel.Instance.Token))))
            {
                ((Offline)Application.Current.MainWindow).BookshelfProgressRing.IsActive = false;
                ((Offline)Application.Current.MainWindow).BookshelfPreoaderText.Visibility = Visibility.Hidden;
                ((Offline)Application.Current.MainWindow).bsView.IsEnabled = true;
            }
            GC.Collect();
            // Resets the fetch window to the first page, items 0 to 20, so a new count starts from
            // the beginning instead of from an earlier offset.
            OfflineModel.Instance.booksFrom = 0;
            OfflineModel.Instance.booksTo = 20;

            // Queued on the UI dispatcher rather than called directly, so the panel rebuild and
            // the pager reload run after this method has returned and the state above is already
            // set.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BSShelvesBookPanelView.Instance.getBookPanelViews();
                BSShelvesBookPanelView.Instance.loadPaginationView(false);

            }), null);
            return "(" + BookCount.ToString() + ")";
        }
        private delegate void EmptyDelegate();
        /// <summary>
        /// Recomputes the item total for the current shelf event and pushes it into the pager. The
        /// val argument reaches updatePageView only on calls after the view model has been created.
        /// </summary>
        internal void LoadPagination(bool val)
        {
            int itemCount = 0;
            if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value || OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    itemCount = BooksViewModel.instance.AllBooksCount;
                else
                    itemCount = BooksViewModel.instance.AllBooksCount;
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.READING_NOW.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    itemCount = BooksViewModel.Instance.ReadingNowCount;
                else
                    itemCount = DBQueryManager.Instance.BSGetReadingNowCount();
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.VIDEOBOOKS.Value)
            {
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                    itemCount = BooksViewModel.Instance.VideoBookCount;
                else
                    itemCount = DBQueryManager.Instance.BSGetVideoBookCount();
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.GETSHELFBOOKS.Value)
            {
                // A shelf id not found in AddShelfColl, such as a negative one, leaves itemCount at 0,
                // so the pager resets to an empty list.
                var shelf = BookShelfViewModel.Instance.AddShelfColl.FirstOrDefault(x => x.AddShelfId == OfflineModel.Instance.currentShelfID);
                // As with the shelf count in bookViewCount, a label such as "Shelf (7)" gives 7,
                // and a label without parentheses throws here.
                if (shelf != null)
                    itemCount = Convert.ToInt32(shelf.AddShelfBookCount.Split('(', ')')[1]);
            }
            else if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.PUBLISHERBOOKS.Value)
            {
                // In the publisher view, a search uses SearchBookCount. Otherwise the number is
                // parsed from the first account's subscript text, so "Name (40)" gives 40. It
                // stays 0 when there is no account or no subscript.
                if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                {
                    itemCount = BooksViewModel.Instance.SearchBookCount;
                }
                else
                {
                    if (BookShelfViewModel.Instance.curAccount.Count > 0 && BookShelfViewModel.Instance.curAccount[0].subscript != null)
                        itemCount = Convert.ToInt32(BookShelfViewModel.Instance.curAccount[0].subscript.Split('(', ')')[1]);
                }
            }
            // A changed total sends the pager back to the first page, because the old index could
            // point past the new last page; an index valid for 100 items may not exist for 10.
            if (viewModel != null)
            {
                if (viewModel.ItemCount != itemCount)
                {
                    viewModel.CurrentPageIndex = 0;
                }
            }
            // The shared static itemcount is updated on every call, whether or not a view model
            // exists yet.
            BSPaginationViewModel.itemcount = itemCount;

            // The first call creates and binds the view model without calling updatePageView.
            // Later calls reuse the same instance, rebind it and refresh the page view with val.
            if (viewModel == null)
            {
                viewModel = new BSPaginationViewModel();
                viewModel.ItemCount = itemCount;
                paginationView.DataContext = viewModel;
                paginationView.Visibility = Visibility.Visible;
            }
            else
            {
                viewModel.ItemCount = itemCount;
                paginationView.DataContext = viewModel;
                paginationView.Visibility = Visibility.Visible;
                viewModel.updatePageView(val);
            }
        }
        /// <summary>
        /// Writes the main window's bsView to the console and shows a toast with the books text
        /// appended. It then blocks on a modal message box until the user closes it.
        /// </summary>
        internal void BookshelfWaiting(string books)
        {
            Console.WriteLine(((Offline)Application.Current.MainWindow).bsView);
                Toast.Show("Loading Bookshelf Please Wait" + books.ToString());
                System.Windows.MessageBox.Show("The update download was cancelled. \nThis program not been modified.", "Update Download Cancelled");
        }

    }
}

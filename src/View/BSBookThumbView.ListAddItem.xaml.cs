/*
 * Rebuilds the book shelf from BooksViewModel's BookArrColl. It builds either one
 * BSBookThumbItemView tile per book, or a single BSBookListView filled with BSBookListItemView
 * rows, chosen by OfflineModel's BookView value. ListAddItem starts a task that at once hands all
 * of its work to the control's dispatcher, so every UI object is created and changed on the UI
 * thread while the caller returns immediately. For each book, download_status picks the visible
 * icon, progress ring and status text. Most states also write a spoken accessibility sentence and
 * a 0-based index back onto the book object. The book count is read once before each loop.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Enum;
using System.Windows.Media.Imaging;
using PieControls;
using WinOfflineReader.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;
using System.Windows.Shapes;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookThumbView.xaml
    /// </summary>
    public partial class BSBookThumbView : UserControl
    {
        /// <summary>
        /// Returns as soon as the task is started; the shelf is filled later, when the UI thread
        /// runs the queued work. Each path clears the panel before adding, so calling this again
        /// rebuilds the shelf rather than stacking a second copy of it. The thumbnail path also
        /// skips any tile whose dams_id is already in the panel.
        /// </summary>
        public void ListAddItem()
        {
            // The task body only passes one delegate to Dispatcher.Invoke, so the pool thread
            // blocks until the UI thread has run the whole rebuild. The task reference is kept in
            // a local and never awaited. An exception thrown during the rebuild therefore ends up
            // on this task and does not reach the caller of ListAddItem.
            Task t = new TaskFactory().StartNew(() =>
            {
                // Everything inside runs on the UI thread that owns this control. The nested
                // Dispatcher.Invoke calls below target child controls of the same thread, and each
                // returns only after its delegate has run. The steps therefore still execute
                // strictly in the written order.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    // When BookView equals the Thumbnailview value, a tile is built per book
                    // inside BookThumbPanel. Any other value, including an unset one, takes the
                    // list layout in the else branch.
                    if (OfflineModel.Instance.BookView == Enum.bookView.Thumbnailview.Value)
                    {
                        BookThumbPanel.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            // ItemsSource has to be detached first. WPF makes Items read-only
                            // while an ItemsSource is attached, and Items.Clear would then throw
                            // InvalidOperationException.
                            BookThumbPanel.ItemsSource = null;
                            // Forces a synchronous layout pass after the source is detached and
                            // before the remaining items are cleared.
                            BookThumbPanel.UpdateLayout();
                            BookThumbPanel.Items.Clear();
                        }));
                        // The settings area and GetBookPanel are hidden and the book panel shown,
                        // so the rebuilt shelf is what the user sees.
                        SettingsBorder.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            SettingsBorder.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                        BookPanel.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            BookPanel.Visibility = System.Windows.Visibility.Visible;
                        }));
                        GetBookPanel.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            GetBookPanel.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                        // Read once: it bounds the loop and is the total in every "N of M"
                        // accessibility phrase. Books added to BookArrColl after this point are
                        // not shown by this pass.
                        int bookarrcount = BooksViewModel.instance.BookArrColl.Count;
                        // All the lambdas below share the single loop variable i. They still see
                        // the intended book because Dispatcher.Invoke runs each delegate before
                        // the loop advances. Queuing them with BeginInvoke instead would let every
                        // delegate read the value i has after the loop ends.
                        for (var i = 0; i < bookarrcount; i++)
                        {
                            if (i > bookarrcount) break;
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                            {


                                Console.WriteLine("BOOK VIew::" + i);
                                // A new tile for each book. IsTabStop false keeps the tile control
                                // itself out of the Tab order.
                                BSBookThumbItemView bookItem = new BSBookThumbItemView();
                                bookItem.IsTabStop = false;

                                // Fills the tile from the book at index i. Any early return inside
                                // this delegate skips the remaining setup, but not the add step
                                // that follows. Such a tile still reaches the dams_id duplicate
                                // check with whatever dams_id it holds at that point.
                                bookItem.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    // Guards the indexer against a collection that has been
                                    // emptied since the count was read. In that case the tile
                                    // stays blank.
                                    if (BooksViewModel.instance.BookArrColl.Count == 0)
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        // DataContext is assigned before the dams_id check. A book
                                        // with a null or empty dams_id therefore still gets a
                                        // bound tile, but it keeps the tile's default dams_id and
                                        // none of the status icons set below.
                                        bookItem.DataContext = BooksViewModel.instance.BookArrColl[i];
                                        if (string.IsNullOrEmpty(BooksViewModel.instance.BookArrColl[i].dams_id)) return;
                                        // dams_id is held as text on the book and parsed here.
                                        // Text that is not a whole number in Int64 range makes
                                        // Convert.ToInt64 throw, and the exception ends the whole
                                        // rebuild.
                                        bookItem.dams_id = Convert.ToInt64(BooksViewModel.instance.BookArrColl[i].dams_id);
                                        // File.Exists returns false for a missing file and also
                                        // for a null or empty path. In those cases the backcover
                                        // placeholder is shown and thumbLogo is collapsed. The two
                                        // are always set as opposites, so exactly one of them is
                                        // visible.
                                        if (System.IO.File.Exists(BooksViewModel.instance.BookArrColl[i].bookimage))
                                        {
                                            bookItem.backcover.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.thumbLogo.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        else
                                        {
                                            bookItem.backcover.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.thumbLogo.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                        // READY_TO_DOWNLOAD and RETRY share one look: only the
                                        // download icon is shown, and there is no progress ring
                                        // because nothing has downloaded yet.
                                        if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                                BookDownloadStatus.READY_TO_DOWNLOAD.Value ||
                                                BooksViewModel.instance.BookArrColl[i].download_status ==
                                                 BookDownloadStatus.RETRY.Value)
                                        {
                                            bookItem.downloadImg.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.readImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                                            // The spoken text is built from the action prefix, the
                                            // title, an optional author part, the arrow-key hint,
                                            // then the position. For the third of five books (i =
                                            // 2, count 5) it ends with BSA_CommonSelected + 3 +
                                            // BSA_CommonOf + 5. The spoken position is 1-based,
                                            // while accessSelectedIndex stores the 0-based 2.
                                            string accessiabilityText;
                                            // An empty author_name drops author_disp_type and
                                            // author_name together with their ". " separator. A
                                            // null author_name is not equal to the empty string,
                                            // so it takes the author branch.
                                            if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemDownload + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                                ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            else
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemDownload + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            // The sentence and index are stored on the book object
                                            // in BookArrColl, not on the tile, so they stay with
                                            // the book data that the tile is bound to.
                                            BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                            BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                        }
                                        else if (
                                            BooksViewModel.instance.BookArrColl[i].download_status ==
                                            BookDownloadStatus.DOWNLOADING.Value ||
                                            BooksViewModel.instance.BookArrColl[i].download_status ==
                                            BookDownloadStatus.QUEUED.Value ||
                                                        BooksViewModel.instance.BookArrColl[i].download_status ==
                                                         BookDownloadStatus.CONNECTING.Value
                                            )
                                        {
                                            // DOWNLOADING, QUEUED and CONNECTING all show the
                                            // pause icon and a live progress ring. The tile's date
                                            // line reads the Downloading resource instead of an
                                            // expiry date.
                                            bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.pauseImg.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.readImg.Visibility = System.Windows.Visibility.Collapsed;
                                            // The ring is a two-slice pie: a green slice for
                                            // download_percent and a transparent slice for the
                                            // rest of 100. At 35 percent the slices are 35 and 65,
                                            // so the green arc covers a little over a third of the
                                            // circle.
                                            DataCollection<PieSegment> data = new DataCollection<PieSegment>();
                                            data.Add(new PieSegment
                                            {
                                                Color = Colors.Green,
                                                Value = (BooksViewModel.instance.BookArrColl[i].download_percent)
                                            });
                                            data.Add(new PieSegment
                                            {
                                                Color = Colors.Transparent,
                                                Value = (100 - BooksViewModel.instance.BookArrColl[i].download_percent)
                                            });
                                            bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.progressRing.Data = data;
                                            string accessiabilityText;
                                            if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemPause + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                                ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            else
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemPause + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                            BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                            bookItem.expiryDate.Text = Properties.Resources.Downloading;
                                        }
                                        else if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                                    BookDownloadStatus.PAUSE.Value)
                                        {
                                            // PAUSE keeps the ring at the percent reached so far,
                                            // replaces the pause icon with the resume icon, and
                                            // shows the Pause resource on the date line. The
                                            // spoken text starts with the resume prefix.
                                            bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.ResumeImg.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.readImg.Visibility = System.Windows.Visibility.Collapsed;
                                            DataCollection<PieSegment> data = new DataCollection<PieSegment>();
                                            data.Add(new PieSegment
                                            {
                                                Color = Colors.Green,
                                                Value = (BooksViewModel.instance.BookArrColl[i].download_percent)
                                            });
                                            data.Add(new PieSegment
                                            {
                                                Color = Colors.Transparent,
                                                Value = (100 - BooksViewModel.instance.BookArrColl[i].download_percent)
                                            });
                                            bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.progressRing.Data = data;
                                            bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                            // A paused tile's cover is drawn at full opacity.
                                            bookItem.thumbLogo.Opacity = 1.0;
                                            string accessiabilityText;
                                            if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemResume + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                                ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            else
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemResume + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                            BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                            bookItem.expiryDate.Text = Properties.Resources.Pause;
                                        }
                                        else if (BooksViewModel.instance.BookArrColl[i].download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                                        {
                                            // A finished download shows only the read icon and
                                            // hides the ring. Its date line shows either the
                                            // expiry sentence or the book's preserved expired or
                                            // removed status.
                                            bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                            bookItem.readImg.Visibility = System.Windows.Visibility.Visible;
                                            bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                                            // expiry_date is read as seconds counted from the 1970
                                            // epoch midnight in local time, not UTC. A value of
                                            // 86400 lands exactly one day after that epoch, and 0
                                            // lands on the epoch itself.
                                            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                                            dtDateTime = dtDateTime.AddSeconds((double)BooksViewModel.instance.BookArrColl[i].expiry_date);
                                            var expirydate = dtDateTime.ToShortDateString();
                                            // The visible date is a four-digit year, the current
                                            // culture's abbreviated month name and a two-digit
                                            // day. It follows the Expires_on resource and a space.
                                            string strexpdate1 = "" + Properties.Resources.Expires_on + " " + dtDateTime.ToString("yyyy MMM dd");
                                            // status is replaced with the expiry sentence unless
                                            // it is exactly "expired" or "removed"; the comparison
                                            // is case-sensitive. From here on, a completed book's
                                            // status holds display text rather than a code.
                                            if (BooksViewModel.instance.BookArrColl[i].status != "expired" &&
                                                BooksViewModel.instance.BookArrColl[i].status != "removed")
                                            {
                                                BooksViewModel.instance.BookArrColl[i].status = strexpdate1;
                                            }
                                            // Shows the new expiry sentence or the preserved
                                            // "expired" or "removed" word.
                                            bookItem.expiryDate.Text = BooksViewModel.instance.BookArrColl[i].status;
                                            string accessiabilityText;
                                            // For a readable book, the spoken text also carries
                                            // the computed expiry sentence after the author part.
                                            // This happens even when the displayed status was kept
                                            // as expired or removed.
                                            if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRead + BooksViewModel.instance.BookArrColl[i].title
                                                + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                                ". " + strexpdate1 + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            else
                                                accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRead + BooksViewModel.instance.BookArrColl[i].title + ". " +
                                                strexpdate1 + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                    + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                            BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                            BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                        }
                                    }

                                }));
                                // The tile is added only if no item already in the panel has the
                                // same dams_id. The panel was emptied at the start of this pass,
                                // so the cast to BSBookThumbItemView holds for every entry. Two
                                // books that share a dams_id leave only the first tile.
                                BookThumbPanel.Dispatcher.Invoke(new Action(() =>
                                {
                                    var test = (from x in BookThumbPanel.Items.Cast<object>()
                                                where (((BSBookThumbItemView)x).dams_id == bookItem.dams_id)
                                                select x);
                                    if (test.Count() == 0)
                                    {
                                        BookThumbPanel.Items.Add(bookItem);
                                    }
                                }));
                            }));


                        }

                        // Once all tiles are built, the main window is cast to Offline and shown
                        // when AccountsNor has at least one entry. The cast throws if MainWindow
                        // is another type.
                        if (BookShelfViewModel.Instance.AccountsNor.Count > 0)
                            ((Offline)App.Current.MainWindow).Show();
                        // A full garbage collection is forced here, after the old tiles have been
                        // cleared from the panel.
                        GC.Collect();
                        // The panel and then the whole control are measured and arranged now, so
                        // the new tiles are laid out without waiting for the next layout pass.
                        BookThumbPanel.UpdateLayout();
                        this.UpdateLayout();
                        tag.Text = OfflineModel.Instance.bookHeader;
                        // For a publisher's books, with at least one current account, the count
                        // label depends on the search. While a search is active it shows the
                        // search count in parentheses, so 12 becomes "(12)". Otherwise it shows
                        // the first current account's subscript. Every other shelf event uses
                        // bookViewCount().
                        if (OfflineModel.Instance.ShelvesEvent == Enum.ShelvesEvent.PUBLISHERBOOKS.Value && BookShelfViewModel.Instance.curAccount.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(OfflineModel.Instance.SearchContent))
                            {
                                totalBookCount.Content = "(" + BooksViewModel.Instance.SearchBookCount + ")";
                            }
                            else
                            {
                                totalBookCount.Content = BookShelfViewModel.Instance.curAccount[0].subscript;
                            }
                        }
                        else { totalBookCount.Content = bookViewCount(); }
                    }
                    else
                    {
                        // Items.Clear throws if an ItemsSource is attached to BookThumbPanel. This
                        // path therefore needs the panel to be in direct Items mode, which is how
                        // the thumbnail path leaves it.
                        BookThumbPanel.Items.Clear();
                        BookThumbPanel.UpdateLayout();
                        SettingsBorder.Visibility = System.Windows.Visibility.Collapsed;
                        BookPanel.Visibility = System.Windows.Visibility.Visible;
                        GetBookPanel.Visibility = System.Windows.Visibility.Collapsed;
                        int bookarrcount = BooksViewModel.instance.BookArrColl.Count;
                        // Both view toggles on the toolbar singleton become visible, and the
                        // GetBooks button is hidden while the list is shown.
                        BSToolBar.Instance.ThumbnailView.Visibility = System.Windows.Visibility.Visible;
                        BSToolBar.Instance.ListView.Visibility = System.Windows.Visibility.Visible;
                        BSToolBar.Instance.GetBooks.Visibility = System.Windows.Visibility.Collapsed;
                        // All rows go into one new BSBookListView. At the end that view is added
                        // to BookThumbPanel as the panel's only item.
                        BSBookListView ListitemView = new BSBookListView();
                        ((System.Collections.Specialized.INotifyCollectionChanged)ListitemView.InnerListView.Items).CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BookThumbPanel_CollectionChanged);
                        ((System.Collections.Specialized.INotifyCollectionChanged)ListitemView.InnerListView.Items).CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(BookThumbPanel_CollectionChanged);
                        // The list view is pulled out by 10 on every side and the outer panel's
                        // margin is reset to 0.
                        ListitemView.Margin = new System.Windows.Thickness(-10);
                        BookThumbPanel.Margin = new System.Windows.Thickness(0);
                        // This loop builds rows directly, with no nested dispatcher calls and no
                        // dams_id check. Every book in range gets a row, including books that
                        // share a dams_id.
                        for (int i = 0; i < bookarrcount; i++)
                        {
                            Console.WriteLine("BSBookListItemView" + i);
                            BSBookListItemView bookItem = new BSBookListItemView();
                            // DataContext is set now and set again after the icons, which
                            // re-evaluates the bindings once the row is configured.
                            bookItem.DataContext = BooksViewModel.instance.BookArrColl[i];
                            if (System.IO.File.Exists(BooksViewModel.instance.BookArrColl[i].bookimage))
                            {
                                bookItem.backcover.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.thumbLogo.Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                bookItem.backcover.Visibility = System.Windows.Visibility.Visible;
                                bookItem.thumbLogo.Visibility = System.Windows.Visibility.Collapsed;
                            }

                            bookItem.AutherText.Text = BooksViewModel.instance.BookArrColl[i].author_disp_type;
                            // An empty author_name collapses the author row to zero height.
                            if (BooksViewModel.instance.BookArrColl[i].author_name == "")
                                bookItem.AuthorRow.Height = new GridLength(0);
                            else
                                bookItem.PagesRow.Height = new GridLength(20);
                            // For the pages row, height 0 hides it for books with no page count
                            // and 20 shows it. This assignment sets the row's final height.
                            if (BooksViewModel.instance.BookArrColl[i].no_of_pages == 0)
                                bookItem.PagesRow.Height = new GridLength(0);
                            else
                                bookItem.PagesRow.Height = new GridLength(20);
                            // The size row is hidden when filesize is the empty string or the text
                            // "0". Any other value, including "0.0" or null, gets a row 20 high.
                            if (BooksViewModel.instance.BookArrColl[i].filesize == "" || BooksViewModel.instance.BookArrColl[i].filesize == "0")
                                bookItem.SizeRow.Height = new GridLength(0);
                            else
                                bookItem.SizeRow.Height = new GridLength(20);
                            // ActualWidth stays 0 until BookPanel has been laid out. In that case
                            // the width is the Value of a star GridLength, which is the plain
                            // number 1. After layout it is the panel width less 20, so 820 gives
                            // 800.
                            if (BookPanel.ActualWidth <= 0)
                            {
                                bookItem.itemGrid.Width = new GridLength(1, GridUnitType.Star).Value;
                            }
                            else
                            {
                                bookItem.itemGrid.Width = BookPanel.ActualWidth - 20;
                            }
                            // Finds the first account with the book's site_id and sets the client
                            // image from it. When no account matches, ClientImage is left as the
                            // row's default. The break stops the search at the first match.
                            for (int j = 0; j < BookShelfViewModel.Instance.Accounts.Count; j++)
                            {
                                if (BookShelfViewModel.Instance.Accounts[j].site_id == BooksViewModel.instance.BookArrColl[i].site_id)
                                {
                                    // Any exception while building the image is caught and
                                    // ignored, for example a UriFormatException from a logo string
                                    // that is not an absolute URI. The row keeps whatever image
                                    // source it had before.
                                    try
                                    {
                                        // When cp is true, the client image depends on the book's
                                        // own cover file. A missing cover gets coverArt.png from
                                        // the Images folder, and an existing cover gets an empty
                                        // BitmapImage.
                                        if (BooksViewModel.instance.BookArrColl[i].cp)
                                        {

                                            if (!System.IO.File.Exists(BooksViewModel.instance.BookArrColl[i].bookimage.ToString()))
                                            {
                                                // GetDirectoryName of the executing assembly's
                                                // Location gives the folder the program runs from.
                                                // Appending "/Images/coverArt.png" to it forms an
                                                // absolute file path that Uri accepts.
                                                Uri targetUri = new Uri(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "/Images/coverArt.png");
                                                bookItem.ClientImage.Source = new BitmapImage(targetUri);
                                            }
                                            else
                                            {
                                                bookItem.ClientImage.Source = new BitmapImage();
                                            }

                                        }
                                        else
                                        {
                                            // When cp is false, the account's site_logo is loaded
                                            // as an absolute URI. An empty logo string gives an
                                            // empty BitmapImage instead.
                                            if (string.IsNullOrEmpty(BookShelfViewModel.Instance.Accounts[j].site_logo.ToString()))
                                            {
                                                bookItem.ClientImage.Source = new BitmapImage();
                                            }
                                            else
                                            {
                                                bookItem.ClientImage.Source = new BitmapImage(new Uri(BookShelfViewModel.Instance.Accounts[j].site_logo.ToString()));

                                            }

                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                    break;
                                }
                            }

                            // Type icons come from application pack resources. A fileformat that
                            // is neither the PDF value nor the EPUB value keeps the row's default
                            // icon.
                            if (BooksViewModel.instance.BookArrColl[i].fileformat == BookType.PDF.Value)
                                bookItem.typImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/pdf_icon.png", UriKind.RelativeOrAbsolute));
                            if (BooksViewModel.instance.BookArrColl[i].fileformat == BookType.EPUB.Value)
                                bookItem.typImage.Source = new BitmapImage(new Uri("pack://application:,,,/Images/e-pub_icon.png", UriKind.RelativeOrAbsolute));
                            // Setting DataContext to null and then back to the same book makes WPF
                            // register two changes and re-evaluate every binding. Assigning the
                            // same reference it already holds would not raise a change.
                            bookItem.DataContext = null;
                            bookItem.DataContext = BooksViewModel.instance.BookArrColl[i];
                            // Each branch below is chosen by download_status; the last one also
                            // checks status. A CONNECTING book whose status is not the EXPIRED or
                            // REMOVED value matches none of them and keeps the row's default look.
                            // The thumbnail path treats CONNECTING like DOWNLOADING.
                            if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.READY_TO_DOWNLOAD.Value)
                            {
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Visible;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                // The date is converted from the same local-time epoch as in the
                                // tile path.
                                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                                dtDateTime = dtDateTime.AddSeconds((double)BooksViewModel.instance.BookArrColl[i].expiry_date);
                                Console.WriteLine(BooksViewModel.instance.BookArrColl[i].download_status + " listview Expiry date::" + dtDateTime);
                                // The comparison is against today's midnight, so an expiry at any
                                // time today still counts as in date. An expiry_date of 0 maps to
                                // the epoch and falls into the else branch.
                                if (DateTime.Compare(dtDateTime, DateTime.Today) >= 0)
                                {
                                    {
                                        bookItem.status.Text = Properties.Resources.Download;
                                        bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);

                                        // Uses the same sentence layout as the tile's download
                                        // text, written as a conditional expression. The position
                                        // is i + 1 of bookarrcount.
                                        var accessiabilityText = (BooksViewModel.instance.BookArrColl[i].author_name != "") ?
                                          AccessibilityViewModel.Instance.BSA_BooksItemDownload + BooksViewModel.instance.BookArrColl[i].title
                                                   + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                                   ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                       + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount) :
                                           AccessibilityViewModel.Instance.BSA_BooksItemDownload + BooksViewModel.instance.BookArrColl[i].title
                                                   + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                       + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                        BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                        BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                    }
                                }
                                else
                                {
                                    // A past expiry is labelled Expired when either status or
                                    // download_status holds the EXPIRED value. Otherwise it is
                                    // labelled Removed, unless the branding rule below applies.
                                    if (BooksViewModel.instance.BookArrColl[i].status == BookDownloadStatus.EXPIRED.Value
                                        || BooksViewModel.instance.BookArrColl[i].download_status ==
                                        BookDownloadStatus.EXPIRED.Value
                                        )
                                    {
                                        bookItem.status.Text = Properties.Resources.Expired;
                                        bookItem.download.Content = Properties.Resources.Expired;
                                        bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                    }
                                    else
                                    {
                                        // For the two publisher brandings named in the resources,
                                        // an expiry_date of exactly 0 keeps the row in the yellow
                                        // Download state. With any other branding, or any nonzero
                                        // past date, the row is shown as Removed in red.
                                        if ((OfflineModel.Instance.publisher_branding == Properties.Resources.CYLATIX_Reader
                                            || OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                                            && BooksViewModel.instance.BookArrColl[i].expiry_date == 0)
                                        {
                                            bookItem.status.Text = Properties.Resources.Download;
                                            bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                                        }
                                        else
                                        {
                                            bookItem.status.Text = Properties.Resources.Removed;
                                            bookItem.download.Content = Properties.Resources.Removed;
                                            bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                        }
                                    }
                                }

                                // After the expiry checks, the button reads Download, the
                                // secondary status text is emptied, and the ring is hidden,
                                // whichever branch ran above.
                                bookItem.download.Content = Properties.Resources.Download;
                                bookItem.downloadstatus.Text = "";
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.RETRY.Value)
                            {
                                // RETRY uses the same expiry check. In date it shows Retry with a
                                // yellow dot and a retry-prefixed spoken sentence; past expiry it
                                // shows Expired or Removed with a red dot.
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Visible;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                                dtDateTime = dtDateTime.AddSeconds((double)BooksViewModel.instance.BookArrColl[i].expiry_date);
                                if (DateTime.Compare(dtDateTime, DateTime.Today) >= 0)
                                {
                                    bookItem.status.Text = Properties.Resources.Retry;
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                                    string accessiabilityText;
                                    if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRetry + BooksViewModel.instance.BookArrColl[i].title
                                            + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                            ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                    else
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRetry + BooksViewModel.instance.BookArrColl[i].title
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                    BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                    BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                }
                                else
                                {
                                    if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                        BookDownloadStatus.EXPIRED.Value
                                        || BooksViewModel.instance.BookArrColl[i].status ==
                                        BookDownloadStatus.EXPIRED.Value)
                                    {
                                        bookItem.status.Text = Properties.Resources.Expired;
                                        bookItem.download.Content = Properties.Resources.Expired;
                                    }
                                    else
                                    {
                                        bookItem.status.Text = Properties.Resources.Removed;
                                        bookItem.download.Content = Properties.Resources.Removed;
                                    }
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                }
                                // Whichever expiry branch ran, the button and the secondary status
                                // text both read Retry afterwards.
                                bookItem.download.Content = Properties.Resources.Retry;
                                bookItem.downloadstatus.Text = Properties.Resources.Retry;
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.QUEUED.Value)
                            {
                                // QUEUED uses the same expiry check. In date it shows Queued in
                                // yellow, and the spoken text starts with the pause prefix,
                                // matching the tile's pause look for queued books.
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Visible;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                                Console.WriteLine(BooksViewModel.instance.BookArrColl[i].download_status + " listview Expiry date::" + dtDateTime);
                                dtDateTime = dtDateTime.AddSeconds((double)BooksViewModel.instance.BookArrColl[i].expiry_date);
                                if (DateTime.Compare(dtDateTime, DateTime.Today) >= 0)
                                {
                                    bookItem.status.Text = Properties.Resources.Queued;
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                                    string accessiabilityText;
                                    if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemPause + BooksViewModel.instance.BookArrColl[i].title
                                            + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                            ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                    else
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemPause + BooksViewModel.instance.BookArrColl[i].title
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                                + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount)
                                        ;
                                    BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                    BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                }
                                else
                                {
                                    if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                        BookDownloadStatus.EXPIRED.Value
                                        || BooksViewModel.instance.BookArrColl[i].status ==
                                        BookDownloadStatus.EXPIRED.Value)
                                    {
                                        bookItem.status.Text = Properties.Resources.Expired;
                                        bookItem.download.Content = Properties.Resources.Expired;
                                    }
                                    else
                                    {
                                        bookItem.status.Text = Properties.Resources.Removed;
                                        bookItem.download.Content = Properties.Resources.Removed;
                                    }
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                }
                                // After the checks the button reads Queued. The ring stays hidden
                                // for a queued row, whereas a queued tile shows it.
                                bookItem.download.Content = Properties.Resources.Queued;
                                bookItem.downloadstatus.Text = "";
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else if (
                                BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.DOWNLOADING.Value)
                            {
                                // DOWNLOADING makes no expiry check and writes no spoken text in
                                // this view, so the book keeps any accessibility text it already
                                // had. The row shows the Downloading text, the pause icon and the
                                // same two-slice progress ring as the tile.
                                bookItem.status.Text = Properties.Resources.Downloading;
                                bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                                bookItem.download.Content = Properties.Resources.Downloading;
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Visible;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                DataCollection<PieSegment> data = new DataCollection<PieSegment>();
                                data.Add(new PieSegment
                                {
                                    Color = Colors.Green,
                                    Value = (BooksViewModel.instance.BookArrColl[i].download_percent)
                                });
                                data.Add(new PieSegment
                                {
                                    Color = Colors.Transparent,
                                    Value = (100 - BooksViewModel.instance.BookArrColl[i].download_percent)
                                });
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                bookItem.progressRing.Data = data;
                            }
                            else if (BooksViewModel.instance.BookArrColl[i].download_status == BookDownloadStatus.PAUSE.Value)
                            {
                                // PAUSE shows Pause with a yellow dot and a Resume button, and
                                // keeps the ring at the percent reached. As for the tile, no
                                // expiry check is made.
                                bookItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                                bookItem.download.Content = Properties.Resources.Resume;
                                bookItem.status.Text = Properties.Resources.Pause;
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Visible;
                                DataCollection<PieSegment> data = new DataCollection<PieSegment>();
                                data.Add(new PieSegment
                                {
                                    Color = Colors.Green,
                                    Value = (BooksViewModel.instance.BookArrColl[i].download_percent)
                                });
                                data.Add(new PieSegment
                                {
                                    Color = Colors.Transparent,
                                    Value = (100 - BooksViewModel.instance.BookArrColl[i].download_percent)
                                });
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                bookItem.progressRing.Data = data;
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Visible;
                                bookItem.thumbLogo.Opacity = 1.0;
                                string accessiabilityText;
                                if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                    accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemResume + BooksViewModel.instance.BookArrColl[i].title
                                        + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                        ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                else
                                    accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemResume + BooksViewModel.instance.BookArrColl[i].title
                                        + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;

                            }
                            else if (BooksViewModel.instance.BookArrColl[i].download_status == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                            {
                                // A completed book that is in date gets an enabled Read button, a
                                // blue dot and a spoken sentence that includes its expiry date.
                                // Past its expiry it is shown as Expired or Removed in red.
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);
                                dtDateTime = dtDateTime.AddSeconds((double)BooksViewModel.instance.BookArrColl[i].expiry_date);
                                Console.WriteLine(BooksViewModel.instance.BookArrColl[i].download_status + " listview Expiry date:: " + dtDateTime.ToString());
                                if (DateTime.Compare(dtDateTime, DateTime.Today) >= 0)
                                {
                                    bookItem.download.Content = Properties.Resources.Read;
                                    bookItem.download.IsEnabled = true;
                                    bookItem.status.Text = Properties.Resources.Read;
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Blue);
                                    // This spoken expiry sentence uses fixed text, where the tile
                                    // uses the Expires_on resource. The date format is the same as
                                    // the tile's.
                                    string strexpdate1 = "Expires on: " + dtDateTime.ToString("yyyy MMM dd");
                                    string accessiabilityText;
                                    if (BooksViewModel.instance.BookArrColl[i].author_name != "")
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRead + BooksViewModel.instance.BookArrColl[i].title
                                        + ". " + BooksViewModel.instance.BookArrColl[i].author_disp_type + BooksViewModel.instance.BookArrColl[i].author_name +
                                        ". " + strexpdate1 + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                    else
                                        accessiabilityText = AccessibilityViewModel.Instance.BSA_BooksItemRead + BooksViewModel.instance.BookArrColl[i].title + ". " +
                                        strexpdate1 + ". " + AccessibilityViewModel.Instance.BSA_CommonUseArrowKey
                                            + ". " + AccessibilityViewModel.Instance.BSA_CommonSelected + (i + 1) + AccessibilityViewModel.Instance.BSA_CommonOf + (bookarrcount);
                                    BooksViewModel.instance.BookArrColl[i].accessiabilityText = accessiabilityText;
                                    BooksViewModel.instance.BookArrColl[i].accessSelectedIndex = i;
                                }
                                else
                                {
                                    if (BooksViewModel.instance.BookArrColl[i].status ==
                                        BookDownloadStatus.EXPIRED.Value
                                        || BooksViewModel.instance.BookArrColl[i].download_status ==
                                        BookDownloadStatus.EXPIRED.Value)
                                    {
                                        bookItem.status.Text = Properties.Resources.Expired;
                                        bookItem.download.Content = Properties.Resources.Expired;
                                    }
                                    else
                                    {
                                        bookItem.status.Text = Properties.Resources.Removed;
                                        bookItem.download.Content = Properties.Resources.Removed;
                                    }
                                    bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                }

                                bookItem.downloadstatus.Text = "";

                                bookItem.thumbLogo.Opacity = 1.0;
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else if (
                                BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.EXPIRED.Value ||
                                BooksViewModel.instance.BookArrColl[i].download_status ==
                                BookDownloadStatus.REMOVED.Value ||
                                BooksViewModel.instance.BookArrColl[i].status ==
                                BookDownloadStatus.EXPIRED.Value ||
                                BooksViewModel.instance.BookArrColl[i].status ==
                                BookDownloadStatus.REMOVED.Value
                                )
                            {

                                // Books whose status or download_status holds the EXPIRED or
                                // REMOVED value get a disabled action button and a red dot. The
                                // label first defaults to Expired, then becomes Expired or Removed
                                // depending on which value matched.
                                bookItem.downloadImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.pauseImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.ResumeImg.Visibility = System.Windows.Visibility.Collapsed;
                                bookItem.status.Text = Properties.Resources.Expired;
                                bookItem.download.IsEnabled = false;
                                if (BooksViewModel.instance.BookArrColl[i].download_status ==
                                    BookDownloadStatus.EXPIRED.Value
                                    || BooksViewModel.instance.BookArrColl[i].status ==
                                    BookDownloadStatus.EXPIRED.Value
                                    )
                                {
                                    bookItem.status.Text = Properties.Resources.Expired;
                                    bookItem.download.Content = Properties.Resources.Expired;
                                }
                                else
                                {
                                    bookItem.status.Text = Properties.Resources.Removed;
                                    bookItem.download.Content = Properties.Resources.Removed;
                                }
                                bookItem.statusicon.Fill = new SolidColorBrush(Colors.Red);
                                bookItem.downloadstatus.Text = "";

                                bookItem.thumbLogo.Opacity = 1.0;
                                bookItem.progressRing.Visibility = System.Windows.Visibility.Collapsed;
                            }

                            // Rows are added in BookArrColl order, and each Add raises the
                            // CollectionChanged handler attached above.
                            ListitemView.InnerListView.Items.Add(bookItem);
                        }
                        ContextMenu();
                        // The outer panel's vertical scroll bar is turned off, so the room for
                        // rows is set by the inner list's own size below.
                        ScrollViewer.SetVerticalScrollBarVisibility(BookThumbPanel, ScrollBarVisibility.Disabled);
                        // Widths come from BookPanel's current ActualWidth. With 820, the view is
                        // 820 wide and the inner list 808.
                        ListitemView.Width = BookPanel.ActualWidth;
                        ListitemView.InnerListView.Width = BookPanel.ActualWidth - 12;
                        ListitemView.InnerListView.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        // bookRow.ActualHeight is read once here, so the list does not follow
                        // later changes in that row's height.
                        ListitemView.InnerListView.Height = bookRow.ActualHeight;
                        // The finished list view becomes the panel's only item. The thumbnail path
                        // casts every panel item to BSBookThumbItemView, so it relies on clearing
                        // this view out first.
                        BookThumbPanel.Items.Add(ListitemView);
                    }
                }));
            });
            // StartNew does not wait for the task. This collection runs on the calling thread as
            // soon as the task is queued, before or while the rebuild happens, not after it.
            GC.Collect();
        }
    }
}

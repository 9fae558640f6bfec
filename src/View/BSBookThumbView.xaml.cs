/*
 * Keeps the bookshelf's tiles (thumbnail layout) or list rows (list layout) in step with download
 * events and with covers as they arrive. Each download update takes a book's dams_id and a layout
 * name, "ThumbnailView" or "ListView". It finds the tile with findThumbItem, or the row inside the
 * BSBookListView that is the panel's first item with findListItem. It then switches that control's
 * download, pause, resume and read icons, its progress ring and its status text. Book models come
 * from BooksViewModel.instance.BookArrColl, and controls are rebound by clearing and resetting
 * DataContext. thumbCompleted reads the layout from OfflineModel.Instance.BookView instead, and
 * changes to the panel's items show or hide the empty-shelf note.
 */
using MahApps.Metro.Controls;
using PieControls;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookThumbView.xaml
    /// </summary>
    public partial class BSBookThumbView : UserControl
    {
        private BSPaginationViewModel viewModel;
        /// <summary>
        /// Copy of the current account that the sort box passes to GetBooks (addAccountModel).
        /// </summary>
        private AccountModel citem;
        /// <summary>
        /// Set until books whose status is "removed" have been purged from the shelf, which
        /// getBookshelfScreen does once.
        /// </summary>
        private bool removeFNExec = true;
        /// <summary>
        /// Entry highlighted in the open sort box while it is moved with the arrow keys.
        /// </summary>
        private int tempSelectionIndex;
        private gotoLocationView Loc;
        private BSGetBooksView getbooksView;

        public BSBookThumbView()
        {
            // InitializeComponent creates BookThumbPanel and the other named controls from the
            // XAML, so it has to run before the handler is attached. ItemCollection exposes
            // CollectionChanged through the INotifyCollectionChanged interface, hence the cast.
            InitializeComponent();
            ((System.Collections.Specialized.INotifyCollectionChanged)BookThumbPanel.Items).CollectionChanged += BookThumbPanel_CollectionChanged;
        }

        /// <summary>
        /// Shows the new-shelf entries again for the rebuilt shelf: the menu hides them while it
        /// is open on an expired book and nothing else brings them back. West academic keeps the
        /// entry for a new shelf from the selection hidden (contextMain_Loaded).
        /// </summary>
        private void ContextMenu()
        {
            newShelf.Visibility = Visibility.Visible;
            // The branding string is compared with the resource text; any other branding, null
            // included, shows the multi-select entry as well.
            if (OfflineModel.Instance.publisher_branding != Properties.Resources.West_academic)
                newSelfforMultiSelect.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Tiles of the panel, or rows of the list layout, were added or removed: as when the sort
        /// box loads, an empty shelf shows its note and disables sorting. In the list layout the
        /// panel's one item is the list control, so its rows are counted.
        /// </summary>
        private void BookThumbPanel_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the panel's item collection is handled; any other sender is ignored.
            ItemCollection rows = sender as ItemCollection;
            if (rows == null)
                return;
            BSBookListView list = rows.Count > 0 ? rows[0] as BSBookListView : null;
            // Example: a list layout whose one BSBookListView holds 0 rows counts 0, so the shelf
            // shows as empty although the panel has an item; a thumbnail layout with 5 tiles
            // counts 5.
            if ((list != null ? list.InnerListView.Items.Count : rows.Count) > 0)
            {
                EmptyShelf.Visibility = Visibility.Hidden;
                allBooks.IsEnabled = true;
            }
            else
            {
                EmptyShelf.Text = Properties.Resources.Your_bookshelf_is_empty;
                EmptyShelf.Visibility = Visibility.Visible;
                allBooks.IsEnabled = false;
            }
        }

        /// <summary>
        /// Marks the book with this dams_id as queued in the layout named by value; any other value
        /// does nothing. The model is looked up in BookArrColl first; when it is missing no tile or
        /// row matches, so only the list header text can change.
        /// </summary>
        public void DownloadQueueUpdates(string value, string dams_id)
        {
            BSBookModel model = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id);

            if (value == "ThumbnailView")
            {
                Int32 bookThumbPanelCount = BookThumbPanel.Items.Count;
                // Tiles are searched only when the panel holds at least as many items as
                // BookArrColl, and then only the first BookArrColl.Count of them. Example: 10
                // books and 12 tiles scan tiles 0 to 9; 10 books and 8 tiles scan none, and the
                // queued state is not shown.
                if (BookThumbPanel.Items.Count >= BooksViewModel.instance.BookArrColl.Count)
                {
                    bookThumbPanelCount = BooksViewModel.instance.BookArrColl.Count;

                    for (int i = 0; i < bookThumbPanelCount; i++)
                    {
                        BSBookThumbItemView gridItem = BookThumbPanel.Items[i] as BSBookThumbItemView;
                        if (gridItem == null)
                            continue;
                        BSBookModel bookObj = gridItem.DataContext as BSBookModel;
                        if (bookObj == null)
                            continue;

                        // The first tile bound to the same dams_id is updated and the loop stops.
                        if (model != null && model.dams_id == bookObj.dams_id)
                        {
                            // A cover file on disk shows the cover; otherwise the back-cover
                            // placeholder shows.
                            if (File.Exists(model.bookimage))
                            {
                                gridItem.backcover.Visibility = Visibility.Hidden;
                                gridItem.thumbLogo.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                gridItem.backcover.Visibility = Visibility.Visible;
                                gridItem.thumbLogo.Visibility = Visibility.Hidden;
                            }

                            gridItem.downloadImg.Visibility = Visibility.Visible;
                            gridItem.pauseImg.Visibility = Visibility.Hidden;
                            gridItem.ResumeImg.Visibility = Visibility.Hidden;
                            gridItem.readImg.Visibility = Visibility.Hidden;
                            gridItem.progressRing.Visibility = System.Windows.Visibility.Hidden;
                            // The ring gets two equal segments, green then transparent, but stays
                            // hidden while the book is queued.
                            var Ds = new DataCollection<PieSegment>(){
                                        new PieSegment(){
                                             Color = Colors.Green,
                                             Value = 100.0
                                        },
                                        new PieSegment(){
                                            Color = Colors.Transparent,
                                            Value = 100.0
                                        }
                                    };
                            gridItem.progressRing.Data = Ds;
                            // Clearing DataContext before setting the model again makes WPF see a
                            // change, so the bindings re-read the model even when the same object
                            // was already bound.
                            gridItem.DataContext = null;
                            gridItem.DataContext = model;
                            // The tile's expiry slot is reused for the queued status word.
                            gridItem.expiryDate.Text = WinOfflineReader.Properties.Resources.Queued;
                            break;
                        }
                    }
                }
            }
            else if (value == "ListView")
            {
                // The header text is refreshed from OfflineModel on every list-layout call, even
                // when no row matches.
                tag.Text = Model.OfflineModel.Instance.bookHeader;
                if (BookThumbPanel.Items.Count > 0)
                {
                    // In the list layout the panel's only item is the BSBookListView that holds
                    // all rows.
                    BSBookListView itemsControl = BookThumbPanel.Items[0] as BSBookListView;
                    Int32 i = itemsControl.InnerListView.Items.Count;
                    // Rows are scanned only when there are no more of them than books. Example: 6
                    // rows and 6 books scan all 6; 7 rows and 6 books scan none.
                    if (i <= BooksViewModel.instance.BookArrColl.Count)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            BSBookListItemView contentPresenter = itemsControl.InnerListView.Items[j] as BSBookListItemView;
                            if (contentPresenter == null)
                                continue;
                            BSBookModel bookObj = contentPresenter.DataContext as BSBookModel;
                            if (bookObj == null)
                                continue;
                            if (model != null && model.dams_id == bookObj.dams_id)
                            {
                                if (File.Exists(model.bookimage))
                                {
                                    contentPresenter.backcover.Visibility = Visibility.Hidden;
                                    contentPresenter.thumbLogo.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    contentPresenter.backcover.Visibility = Visibility.Visible;
                                    contentPresenter.thumbLogo.Visibility = Visibility.Hidden;
                                }

                                contentPresenter.downloadImg.Visibility = Visibility.Visible;
                                contentPresenter.pauseImg.Visibility = Visibility.Hidden;
                                contentPresenter.ResumeImg.Visibility = Visibility.Hidden;
                                contentPresenter.download.Content = WinOfflineReader.Properties.Resources.Queued;
                                contentPresenter.progressRing.Visibility = System.Windows.Visibility.Hidden;
                                var Ds = new DataCollection<PieSegment>(){
                                        new PieSegment(){
                                             Color = Colors.Green,
                                             Value = 100.0
                                        },
                                        new PieSegment(){
                                            Color = Colors.Transparent,
                                            Value = 100.0
                                        }
                                    };
                                contentPresenter.progressRing.Data = Ds;
                                contentPresenter.DataContext = null;
                                contentPresenter.DataContext = model;

                                break;
                            }
                        }

                    }
                }
                else
                {
                    // With nothing in the panel, BooksView is called with the list layout name
                    // instead of updating a row.
                    BooksView("ListView");
                }
            }
        }

        /// <summary>
        /// Download progress for the book with this dams_id, in the layout "value" names: pause
        /// button and a ring filled to per percent.
        /// </summary>
        public void DownloadingUpdates(string value, int per, string dams_id)
        {
            // Segment values are per and 100 - per, so they add up to 100. Example: per = 40 gives
            // 40 green and 60 transparent, and the tile reads the Downloading text followed by "
            // 40%".
            var Ds = new DataCollection<PieSegment>(){
                        new PieSegment(){
                             Color = Colors.Green,
                             Value = per
                        },
                        new PieSegment(){
                            Color = Colors.Transparent,
                            Value = 100 - per
                        }
                    };
            // Any value other than the two layout names leaves the view unchanged; a book with no
            // tile or row returns quietly.
            if (value == "ThumbnailView")
            {
                BSBookThumbItemView gridItem = findThumbItem(dams_id);
                if (gridItem == null)
                    return;
                // While downloading, only the pause icon and the ring are visible on the tile.
                gridItem.downloadImg.Visibility = Visibility.Collapsed;
                gridItem.pauseImg.Visibility = Visibility.Visible;
                gridItem.ResumeImg.Visibility = Visibility.Collapsed;
                gridItem.readImg.Visibility = Visibility.Collapsed;
                gridItem.progressRing.Data = Ds;
                gridItem.progressRing.Visibility = Visibility.Visible;
                gridItem.expiryDate.Text = WinOfflineReader.Properties.Resources.Downloading + " " + per + "%";
            }
            else if (value == "ListView")
            {
                BSBookListItemView listItem = findListItem(dams_id);
                if (listItem == null)
                    return;
                // The row shows the state as status text, a yellow status dot and the button
                // caption; the percentage appears only in the ring.
                listItem.status.Text = WinOfflineReader.Properties.Resources.Downloading;
                listItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                listItem.download.Content = WinOfflineReader.Properties.Resources.Downloading;
                listItem.downloadImg.Visibility = Visibility.Collapsed;
                listItem.pauseImg.Visibility = Visibility.Visible;
                listItem.ResumeImg.Visibility = Visibility.Collapsed;
                listItem.progressRing.Data = Ds;
                listItem.progressRing.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The book with this dams_id has finished downloading: it shows as readable, with the
        /// expiry text DownloadQueueManager has put in its status.
        /// </summary>
        public void DownloadedUpdates(string value, string dams_id)
        {
            // The model is looked up once for both layouts; when the book is missing from
            // BookArrColl the icons still switch to read, but the control is not rebound.
            BSBookModel model = BooksViewModel.instance.BookArrColl.FirstOrDefault(x => x.dams_id == dams_id);
            if (value == "ThumbnailView")
            {
                BSBookThumbItemView gridItem = findThumbItem(dams_id);
                if (gridItem == null)
                    return;
                gridItem.downloadImg.Visibility = Visibility.Collapsed;
                gridItem.pauseImg.Visibility = Visibility.Collapsed;
                gridItem.ResumeImg.Visibility = Visibility.Collapsed;
                gridItem.readImg.Visibility = Visibility.Visible;
                gridItem.progressRing.Visibility = Visibility.Collapsed;
                if (model != null)
                {
                    gridItem.DataContext = null;
                    gridItem.DataContext = model;
                    // The expiry slot takes the model's status text as it is at the moment of this
                    // call.
                    gridItem.expiryDate.Text = model.status;
                }
            }
            else if (value == "ListView")
            {
                BSBookListItemView listItem = findListItem(dams_id);
                if (listItem == null)
                    return;
                listItem.downloadImg.Visibility = Visibility.Collapsed;
                listItem.pauseImg.Visibility = Visibility.Collapsed;
                listItem.ResumeImg.Visibility = Visibility.Collapsed;
                // The download button turns into an enabled Read button, the status dot turns blue
                // and the progress text below is cleared.
                listItem.download.Content = WinOfflineReader.Properties.Resources.Read;
                listItem.download.IsEnabled = true;
                listItem.status.Text = WinOfflineReader.Properties.Resources.Read;
                listItem.statusicon.Fill = new SolidColorBrush(Colors.Blue);
                listItem.downloadstatus.Text = "";
                listItem.progressRing.Visibility = Visibility.Collapsed;
                if (model != null)
                {
                    listItem.DataContext = null;
                    listItem.DataContext = model;
                }
            }
        }

        /// <summary>
        /// The download of the book with this dams_id failed: it offers Retry, which downloads it
        /// again.
        /// </summary>
        public void DownloadFailed(string value, string dams_id)
        {
            // Failure brings back the download icon and hides the ring; the model and the
            // control's DataContext are left as they are.
            if (value == "ThumbnailView")
            {
                BSBookThumbItemView gridItem = findThumbItem(dams_id);
                if (gridItem == null)
                    return;
                gridItem.downloadImg.Visibility = Visibility.Visible;
                gridItem.pauseImg.Visibility = Visibility.Collapsed;
                gridItem.ResumeImg.Visibility = Visibility.Collapsed;
                gridItem.readImg.Visibility = Visibility.Collapsed;
                gridItem.progressRing.Visibility = Visibility.Collapsed;
                gridItem.expiryDate.Text = WinOfflineReader.Properties.Resources.Retry;
            }
            else if (value == "ListView")
            {
                BSBookListItemView listItem = findListItem(dams_id);
                if (listItem == null)
                    return;
                listItem.downloadImg.Visibility = Visibility.Visible;
                listItem.pauseImg.Visibility = Visibility.Collapsed;
                listItem.ResumeImg.Visibility = Visibility.Collapsed;
                listItem.status.Text = WinOfflineReader.Properties.Resources.Retry;
                // The dot stays yellow as while downloading, but status, button caption and
                // progress text all read Retry.
                listItem.statusicon.Fill = new SolidColorBrush(Colors.Yellow);
                listItem.download.Content = WinOfflineReader.Properties.Resources.Retry;
                listItem.downloadstatus.Text = WinOfflineReader.Properties.Resources.Retry;
                listItem.progressRing.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The tile of the book with this dams_id in the thumbnail layout, or null.
        /// </summary>
        private BSBookThumbItemView findThumbItem(string dams_id)
        {
            // Items that are not tiles, or not bound to a BSBookModel, are skipped; the first
            // matching tile is returned.
            foreach (object item in BookThumbPanel.Items)
            {
                BSBookThumbItemView gridItem = item as BSBookThumbItemView;
                BSBookModel bookObj = gridItem == null ? null : gridItem.DataContext as BSBookModel;
                if (bookObj != null && bookObj.dams_id == dams_id)
                    return gridItem;
            }
            return null;
        }

        /// <summary>
        /// The row of the book with this dams_id in the list layout, whose rows all sit in the
        /// BSBookListView that is the panel's first item; or null.
        /// </summary>
        private BSBookListItemView findListItem(string dams_id)
        {
            // An empty panel, or a first item that is not a BSBookListView as in the thumbnail
            // layout, yields null.
            BSBookListView itemsControl = BookThumbPanel.Items.Count > 0 ? BookThumbPanel.Items[0] as BSBookListView : null;
            if (itemsControl == null)
                return null;
            foreach (object item in itemsControl.InnerListView.Items)
            {
                BSBookListItemView listItem = item as BSBookListItemView;
                BSBookModel bookObj = listItem == null ? null : listItem.DataContext as BSBookModel;
                if (bookObj != null && bookObj.dams_id == dams_id)
                    return listItem;
            }
            return null;
        }

        /// <summary>
        /// Moves the sort box to its entry at index 1, the second one. Setting the index it already
        /// has is no change in WPF, so in that case no SelectionChanged is raised.
        /// </summary>
        public void SortRefresh()
        {
            allBooks.SelectedIndex = 1;
        }

        /// <summary>
        /// Applies a finished cover image, at path ThumbFile, to the book with this dams_id in
        /// whichever layout OfflineModel.Instance.BookView names. A book not found in BookArrColl,
        /// or a layout value matching neither layout, changes nothing.
        /// </summary>
        public void thumbCompleted(String dams_id, String ThumbFile)
        {
            // A blocking full garbage collection runs on every call, before any lookup.
            GC.Collect();

            BSBookModel model = BooksViewModel.instance.BookArrColl.FirstOrDefault(i => i.dams_id == dams_id);
            if (model == null)
                return;
            if (OfflineModel.Instance.BookView == WinOfflineReader.Enum.bookView.Thumbnailview.Value)
            {
                for (int i = 0; i < BookThumbPanel.Items.Count; i++)
                {
                    BSBookThumbItemView item = BookThumbPanel.Items[i] as BSBookThumbItemView;
                    if (item != null)
                    {
                        BSBookModel itemBook = item.DataContext as BSBookModel;
                        if (itemBook != null)
                        {
                            // Any exception while updating this tile is caught and dropped; the
                            // tile keeps whatever was already set and the loop goes on to the next
                            // tile.
                            try
                            {
                                if (itemBook.dams_id == model.dams_id)
                                {

                                    Console.WriteLine("&&&&& " + ThumbFile);
                                    // A thumbnail path with no file behind it is replaced by the
                                    // bundled no-cover image under the application's base
                                    // directory.
                                    if (!File.Exists(ThumbFile))
                                    {
                                        ThumbFile = AppDomain.CurrentDomain.BaseDirectory + "/Images/large_nocover.jpg";
                                    }

                                    // The path is written into the shared model in BookArrColl, so
                                    // later rebinds of this book see it as well.
                                    model.bookimage = ThumbFile;

                                    item.DataContext = null;
                                    item.DataContext = model;
                                    // With a path now stored, the cover replaces the back-cover
                                    // placeholder.
                                    item.backcover.Visibility = System.Windows.Visibility.Hidden;
                                    item.thumbLogo.Visibility = System.Windows.Visibility.Visible;
                                    break;
                                }
                            }
                            catch(Exception ex)
                            {

                            }

                        }

                    }
                }
            }
            else if (OfflineModel.Instance.BookView == WinOfflineReader.Enum.bookView.Listview.Value)
            {
                // An empty panel has no list control to update.
                if (BookThumbPanel.Items.Count == 0)
                {
                    return;
                }
                // The first item must be the BSBookListView; anything else is skipped without a
                // change.
                BSBookListView item = BookThumbPanel.Items[0] as BSBookListView;
                if (item != null)
                {
                    var count = item.InnerListView.Items.Count;
                    for (int i = 0; i < count; i++)
                    {
                        BSBookListItemView itemsControl = item.InnerListView.Items[i] as BSBookListItemView;
                        if (itemsControl != null)
                        {
                            BSBookModel itemBook = (itemsControl.DataContext as BSBookModel);
                            if (itemBook != null && itemBook.dams_id == model.dams_id)
                            {

                                Console.WriteLine("@@@@@ " + ThumbFile);
                                if (!File.Exists(ThumbFile))
                                {
                                    ThumbFile = AppDomain.CurrentDomain.BaseDirectory + "/Images/large_nocover.jpg";
                                }
                                model.bookimage = ThumbFile;

                                // For books with cp set, the row's ClientImage is also loaded from
                                // the path. new Uri needs an absolute path, and any failure to
                                // build the URI or the image is swallowed so the rest of the row
                                // still updates.
                                if (model.cp)
                                {
                                    try
                                    {
                                        itemsControl.ClientImage.Source = new BitmapImage(new Uri(ThumbFile));
                                    }
                                    catch (Exception ex) { 
                                    }
                                }

                                // Rebinding through null makes the row's bindings pick up the new
                                // bookimage path before the cover is shown.
                                itemsControl.DataContext = null;
                                itemsControl.DataContext = model;
                                itemsControl.backcover.Visibility = System.Windows.Visibility.Hidden;
                                itemsControl.thumbLogo.Visibility = System.Windows.Visibility.Visible;
                                break;

                            }
                        }
                    }
                }
            }
        }
    }
}

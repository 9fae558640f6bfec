/*
 * Drives the right-click menu of the book panel in both thumbnail and list layouts. On opening, it
 * rebuilds the add-to-shelf submenu from BookShelfViewModel.Instance.AddShelfColl, then shows or
 * collapses each entry from the selection count and from each selected book's download_status,
 * file format and video flag. The click handlers read the same selection again:
 * BookThumbPanel.SelectedItems directly in thumbnail mode, and the InnerListView of the
 * BSBookListView held at BookThumbPanel.Items[0] in list mode. A book's identity is its dams_id,
 * site_id and user_id, read by reflection from the item's DataContext and passed to the shelf view
 * model, the database manager or the reading command. Shared state lives in OfflineModel.Instance:
 * BookView picks the layout, currentShelfID marks the shelf being shown and is left out of the
 * submenu, and ContextMenuEvent, gotoPage and gotoChapter are set before an item's own open
 * handler is called.
 */
using System;
using System.Linq;
using WinOfflineReader.Managers;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System.Collections.ObjectModel;

namespace WinOfflineReader.View
{
    public partial class BSBookThumbView : UserControl
    {
        #region Variable Declaration
        /// <summary>
        /// Shelf target of the most recent add or remove action. menuItemclick and
        /// deleteshelf_Click each replace it with a new instance, so it never carries data from an
        /// earlier click into a later one.
        /// </summary>
        AddShlefModel item;
        /// <summary>
        /// Book behind the current selection, assigned while the menu opens. It is only overwritten
        /// when an item is selected, so with nothing selected it keeps the value from an earlier
        /// opening.
        /// </summary>
        BSBookModel mdl;
        #endregion

        #region Context menu Opening
        /// <summary>
        /// Context menu Opening
        /// </summary>
        private void book_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // While the main window's progress ring is active, the menu is collapsed and the
            // method returns before any rule below runs. The next opening that passes this check
            // sets the menu back to Visible.
            if ((Application.Current.MainWindow as Offline).progressRing.IsActive)
            {
                (sender as ListView).ContextMenu.Visibility = Visibility.Collapsed;
                return;
            }

            (sender as ListView).ContextMenu.Visibility = Visibility.Visible;
            // Runs before the rules below, so wherever it and those rules touch the same entry,
            // the rules below decide the final visibility.
            ContextMenu();
            // With no shelves there is nothing to add a book to or remove it from. Both shelf
            // entries are collapsed and the submenu is not rebuilt, so it keeps whatever items it
            // held before.
            if (WinOfflineReader.ViewModel.BookShelfViewModel.Instance.AddShelfColl.Count == 0)
            {
                addCollection.Visibility = Visibility.Collapsed;
                deleteshelf.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The submenu is rebuilt from scratch on each opening, because shelves and the
                // current shelf can change between openings. Without the Clear, generated items
                // from earlier openings would accumulate.
                addCollection.Items.Clear();
                addCollection.Visibility = Visibility.Visible;
                // The focus style is looked up once before the loop and applied to every generated
                // item. FindResource throws if the key cannot be found in the resource lookup.
                var resource = FindResource("AccessibilityFocusVisual") as Style;
                for (int i = 0; WinOfflineReader.ViewModel.BookShelfViewModel.Instance.AddShelfColl.Count > i; i++)
                {
                    // The shelf currently shown is skipped. Example: shelves with ids 3, 5 and 7
                    // and a currentShelfID of 5 give a submenu with only shelves 3 and 7.
                    if (OfflineModel.Instance.currentShelfID != WinOfflineReader.ViewModel.BookShelfViewModel.Instance.AddShelfColl[i].AddShelfId)
                    {
                        MenuItem mI = new MenuItem();
                        mI.Background = System.Windows.Media.Brushes.White;
                        mI.Padding = new Thickness(0, 0, 0, 0);

                        mI.Background = System.Windows.Media.Brushes.White;
                        // The shelf id travels in Tag and the title in Header. menuItemclick reads
                        // both back to build its AddShlefModel.
                        mI.Tag = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.AddShelfColl[i].AddShelfId;
                        mI.Header = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.AddShelfColl[i].AddShelfTitle;
                        mI.SetValue(FocusVisualStyleProperty, resource);
                        // All generated items share menuItemclick, which tells them apart only by
                        // their Tag.
                        mI.Click += new RoutedEventHandler(menuItemclick);
                        addCollection.Items.Add(mI);
                    }
                }
            }

            //Custom ContextMenu
            if ((OfflineModel.Instance.BookView == bookView.Thumbnailview.Value && BookThumbPanel.SelectedItems.Count == 1) || (OfflineModel.Instance.BookView == bookView.Listview.Value && (BookThumbPanel.Items[0] as BSBookListView).InnerListView.SelectedItems.Count == 1))
            {
                // Exactly one book is selected in the active layout. The reading entries start
                // visible here and are narrowed below by download status, file format and video
                // flag.
                lastPageRead.Visibility = Visibility.Visible;
                cover.Visibility = Visibility.Visible;
                beginning.Visibility = Visibility.Visible;
                pageoflocation.Visibility = Visibility.Visible;
                sep1.Visibility = Visibility.Visible;
                // Removing a book from a shelf is offered only while at least one shelf exists and
                // ShelvesEvent equals GETSHELFBOOKS.
                if (ViewModel.BookShelfViewModel.Instance.AddShelfColl.Count > 0 && OfflineModel.Instance.ShelvesEvent == Enum.ShelvesEvent.GETSHELFBOOKS.Value)
                    deleteshelf.Visibility = Visibility.Visible;
                else
                    deleteshelf.Visibility = Visibility.Collapsed;

                // The thumbnail and list branches apply identical status rules. They differ only
                // in how the selected item is found.
                if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                {
                    BSBookThumbItemView selctedItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                    BSBookModel eleMdl = selctedItem.DataContext as BSBookModel;

                    // download_status is read by reflection from the DataContext's runtime type
                    // and compared as a string, so the DataContext must expose a property of that
                    // name. Not yet downloaded: Download is offered, while Delete and the reading
                    // entries are hidden.
                    if (selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.READY_TO_DOWNLOAD.Value) 
                    {
                        download.Visibility = Visibility.Visible;
                        delete.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                    }
                    else if (selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                    {
                        // Downloaded: Delete replaces Download and the reading entries stay
                        // visible. The exception is EPUB, which hides the page-of-location entry.
                        download.Visibility = Visibility.Collapsed;
                        delete.Visibility = Visibility.Visible;
                        if (eleMdl.fileformat == BookType.EPUB.Value)
                            pageoflocation.Visibility = Visibility.Collapsed;
                    }
                    else if(selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.EXPIRED.Value)
                    {
                        // Expired: the book can only be deleted, so Download and every reading
                        // entry are hidden.
                        delete.Visibility = Visibility.Visible;
                        download.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                        // Only the expired branch hides the new-shelf entries. They are made
                        // visible again at the start of each opening.
                        newShelf.Visibility = Visibility.Collapsed;
                        newSelfforMultiSelect.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Any other status value hides Download, Delete and every reading entry,
                        // which leaves only the shelf entries.
                        download.Visibility = Visibility.Collapsed;
                        delete.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                    }
                }
                else if (OfflineModel.Instance.BookView == bookView.Listview.Value)
                {
                    // In the list layout the outer panel's first item is the BSBookListView. Its
                    // InnerListView holds the rows and their selection, so Items[0] must exist in
                    // this mode.
                    BSBookListView bSBookListView = BookThumbPanel.Items[0] as BSBookListView;
                    BSBookListItemView selctedItem = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                    BSBookModel eleMdl = selctedItem.DataContext as BSBookModel;

                    // Same rules as the thumbnail branch, applied to the DataContext of the
                    // selected list row.
                    if (selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.READY_TO_DOWNLOAD.Value)
                    {
                        download.Visibility = Visibility.Visible;
                        delete.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                    }
                    else if (selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                    {
                        download.Visibility = Visibility.Collapsed;
                        delete.Visibility = Visibility.Visible;
                        if (eleMdl.fileformat == BookType.EPUB.Value)
                            pageoflocation.Visibility = Visibility.Collapsed;
                    }
                    else if (selctedItem.DataContext.GetType().GetProperty("download_status").GetValue(selctedItem.DataContext, null).ToString() == BookDownloadStatus.EXPIRED.Value)
                    {
                        delete.Visibility = Visibility.Visible;
                        download.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                        // As in the thumbnail branch, expiry also hides both new-shelf entries
                        // here.
                        newShelf.Visibility = Visibility.Collapsed;
                        newSelfforMultiSelect.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        download.Visibility = Visibility.Collapsed;
                        delete.Visibility = Visibility.Collapsed;
                        lastPageRead.Visibility = Visibility.Collapsed;
                        cover.Visibility = Visibility.Collapsed;
                        beginning.Visibility = Visibility.Collapsed;
                        pageoflocation.Visibility = Visibility.Collapsed;
                        sep1.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else if ((OfflineModel.Instance.BookView == bookView.Thumbnailview.Value && BookThumbPanel.SelectedItems.Count > 1) || (OfflineModel.Instance.BookView == bookView.Listview.Value && (BookThumbPanel.Items[0] as BSBookListView).InnerListView.SelectedItems.Count > 1))
            {
                // Several books are selected. The single-book reading entries, Download and
                // removal from the shelf are not offered for a multi-selection.
                lastPageRead.Visibility = Visibility.Collapsed;
                cover.Visibility = Visibility.Collapsed;
                beginning.Visibility = Visibility.Collapsed;
                pageoflocation.Visibility = Visibility.Collapsed;
                sep1.Visibility = Visibility.Collapsed;
                download.Visibility = Visibility.Collapsed;
                deleteshelf.Visibility = Visibility.Collapsed;
                // Delete stays offered only if every selected book is DOWNLOAD_COMPLETE, and a
                // single other status turns it off. Example: statuses complete, complete and
                // ready-to-download leave deleteMenu false.
                bool deleteMenu = true;
                if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                {
                    foreach (BSBookThumbItemView book in BookThumbPanel.SelectedItems)
                    {
                        BSBookModel eleMdl = book.DataContext as BSBookModel;
                        if (eleMdl.download_status != BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                            deleteMenu = false;
                    }
                }
                else if (OfflineModel.Instance.BookView == bookView.Listview.Value)
                {
                    // List-layout variant of the loop above; it reads the selection from the inner
                    // list instead of the outer panel.
                    BSBookListView bSBookListView = BookThumbPanel.Items[0] as BSBookListView;
                    foreach (BSBookListItemView book in bSBookListView.InnerListView.SelectedItems)
                    {
                        BSBookModel eleMdl = book.DataContext as BSBookModel;
                        if (eleMdl.download_status != BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                            deleteMenu = false;
                    }
                }
                if (deleteMenu)
                    delete.Visibility = Visibility.Visible;
                else
                    delete.Visibility = Visibility.Collapsed;
            }
            else
            {
                // No book is selected. Marking the event handled stops WPF from opening the menu,
                // although the code below still runs.
                e.Handled = true;
            }

            // Assign mdl
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                // SelectedItem gives the first selected item, so on a multi-selection mdl takes
                // the first book.
                BSBookThumbItemView selctedItem = (BSBookThumbItemView)BookThumbPanel.SelectedItem;
                if (selctedItem != null)
                {
                    mdl = (BSBookModel)selctedItem.DataContext;
                }
            }
            else
            {
                // Any layout other than thumbnail is treated as the list layout here, unlike the
                // explicit Listview checks above.
                BSBookListView bSBookListView = BookThumbPanel.Items[0] as BSBookListView;
                BSBookListItemView selctedItem = (BSBookListItemView)(bSBookListView.InnerListView.SelectedItem);
                if (selctedItem != null)
                {
                    mdl = (BSBookModel)selctedItem.DataContext;
                }
            }

            // The check runs after the status rules, so for a video book it overrides them and
            // hides the reading entries even when the book is downloaded. isVideoBook must equal
            // the exact string "YES".
            if (mdl != null && mdl.isVideoBook == "YES")
            {
                pageoflocation.Visibility = Visibility.Collapsed;
                beginning.Visibility = Visibility.Collapsed;
                lastPageRead.Visibility = Visibility.Collapsed;
                cover.Visibility = Visibility.Collapsed;
            }

            // When a shelf is selected, adding the book to another shelf is not offered
            if ((((BSAddshelf)((ShelvesView)((Grid)this.Parent).Children[0]).ShelveView.Children[0]).edList.SelectedItem) != null)
            {
                // The lookup above assumes two things: this control's Parent is a Grid whose first
                // child is a ShelvesView, and the first child of that view's ShelveView is a
                // BSAddshelf with edList. Any other arrangement makes the casts throw.
                addCollection.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Add Shelf context menu click functionality
        /// <summary>
        /// Add Shelf context menu click functionality
        /// </summary>
        private void menuItemclick(object sender, RoutedEventArgs e)
        {
            // The local item shadows the field of the same name, which is why the field is written
            // through this.item.
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                // The Tag of every clicked shelf entry is written to the console.
                System.Console.WriteLine(item.Tag);
                this.item = new AddShlefModel();
                // Convert.ToInt16 turns the Tag into a 16-bit shelf id. A null Tag gives 0, and
                // values outside -32768 to 32767 throw OverflowException.
                this.item.AddShelfId = Convert.ToInt16(item.Tag);
                this.item.AddShelfTitle = item.Header.ToString();

                // A Tag whose text is "0" selects the create-a-shelf path. Any other Tag names an
                // existing shelf, which the selected books are added to.
                if (item.Tag.ToString() == "0")
                {
                    string id = ""; string site_id = ""; string user_id = ""; 
                    ObservableCollection<BSBookModel> books = new ObservableCollection<BSBookModel>();
                    // Only the entry named newSelfforMultiSelect passes the selected books on. Any
                    // other create entry opens the dialog with an empty books collection.
                    if (item.Name == "newSelfforMultiSelect")
                    {
                        if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                        {
                            if (BookThumbPanel.SelectedItems.Count > 1)
                            {
                                foreach (BSBookThumbItemView book in BookThumbPanel.SelectedItems)
                                {
                                    // Each book is copied into a minimal BSBookModel that carries
                                    // only dams_id, site_id and user_id. site_id is turned from
                                    // string to Int64, so a non-numeric value throws
                                    // FormatException.
                                    id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                    site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                    user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                    books.Add(new BSBookModel { dams_id = id, site_id = Convert.ToInt64(site_id), user_id= user_id });
                                }
                            }
                            else
                            {
                                // A single book is taken from SelectedItem and added as the
                                // collection's only entry.
                                BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                                id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                books.Add(new BSBookModel() { dams_id = id, site_id = Convert.ToInt64(site_id), user_id = user_id });
                            }
                        }
                        else
                        {
                            // List-layout variant: the same collection is built from the inner
                            // list's selection.
                            BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                            if (bSBookListView.InnerListView.SelectedItems.Count > 1)
                            {
                                foreach (BSBookListItemView book in bSBookListView.InnerListView.SelectedItems)
                                {
                                    id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                    site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                    user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                    books.Add(new BSBookModel { dams_id = id, site_id = Convert.ToInt64(site_id), user_id = user_id });
                                }
                            }
                            else
                            {
                                BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                                id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                books.Add(new BSBookModel() { dams_id = id, site_id = Convert.ToInt64(site_id), user_id = user_id });
                            }
                        }
                    }
                    // The dialog is fixed at 374 by 154, borderless, not resizable and centered.
                    // It receives ADDSHELFWITHBOOK as its action and the collected books as
                    // SelectedBooks.
                    BSAddshelfView bSAddshelfView = new BSAddshelfView();
                    bSAddshelfView.ResizeMode = ResizeMode.NoResize;
                    bSAddshelfView.WindowState = WindowState.Normal;
                    bSAddshelfView.WindowStyle = WindowStyle.None;
                    bSAddshelfView.Width = 374;
                    bSAddshelfView.Height = 154;
                    bSAddshelfView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    bSAddshelfView.Action.Text = Properties.Resources.Create_Shelf;
                    bSAddshelfView.action = Enum.AddshelfEvent.ADDSHELFWITHBOOK.Value;
                    bSAddshelfView.SelectedBooks = books;
                    bSAddshelfView.CreateShelf.Content = Properties.Resources.Create;
                    bSAddshelfView.shelfName.Focus();
                    // ShowDialog is modal, so this handler does not return until the dialog
                    // closes.
                    bSAddshelfView.ShowDialog();
                }
                else
                {
                    // Existing shelf: each selected book is added unless checkBookExist reports
                    // that it is already in that shelf.
                    if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                    {
                        // With several books, duplicates are skipped without notice. The shelf
                        // list and book panel are refreshed once, after the whole loop.
                        if (BookThumbPanel.SelectedItems.Count > 1)
                        {
                            string id = ""; string site_id = ""; string user_id = "";
                            foreach (BSBookThumbItemView book in BookThumbPanel.SelectedItems)
                            {
                                id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                if(!DBQueryManager.Instance.checkBookExist(this.item, id, user_id, site_id))
                                BookShelfViewModel.Instance.addBooks(id, user_id, site_id, this.item);
                            }
                            BookShelfViewModel.Instance.getShelf();
                            BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                        }
                        else
                        {
                            // With one book, a duplicate shows a toast and returns before the
                            // shelf selection below. In that case currentShelfID and the selected
                            // shelf stay unchanged.
                            BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                            string id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                            string site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                            string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();

                            if (!DBQueryManager.Instance.checkBookExist(this.item, id, user_id, site_id))
                            {
                                // getShelf and BooksViews run only when the book was actually
                                // added.
                                BookShelfViewModel.Instance.addBooks(id, user_id, site_id, this.item);

                                BookShelfViewModel.Instance.getShelf();
                                BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                            }
                            else
                            {
                                Toast.Show(Properties.Resources.Book_already_exist_in_shelf);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The list layout follows the same steps but refreshes only the shelf list
                        // through getShelf; BooksViews is not called here.
                        BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                        if (bSBookListView.InnerListView.SelectedItems.Count > 1)
                        {
                            string id = ""; string site_id = ""; string user_id = "";
                            foreach (BSBookListItemView book in bSBookListView.InnerListView.SelectedItems)
                            {
                                id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                                site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                                user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                                if (!DBQueryManager.Instance.checkBookExist(this.item, id, user_id, site_id))
                                    BookShelfViewModel.Instance.addBooks(id, user_id, site_id, this.item);
                            }
                            BookShelfViewModel.Instance.getShelf();
                        }
                        else
                        {
                            BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                            string id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                            string site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                            string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();

                            if (!DBQueryManager.Instance.checkBookExist(this.item, id, user_id, site_id))
                            {
                                BookShelfViewModel.Instance.addBooks(id, user_id, site_id, this.item);
                                BookShelfViewModel.Instance.getShelf();
                            }
                            else
                            {
                                Toast.Show(Properties.Resources.Book_already_exist_in_shelf);
                                return;
                            }
                        }
                    }

                    // Finds the chosen shelf's position in AddShelfColl. Example: ids 2, 9 and 4
                    // with shelf 4 chosen give i = 2. If the id is missing, the loop ends with i
                    // equal to Count.
                    int i = 0;
                    for(; i < BookShelfViewModel.Instance.AddShelfColl.Count; i ++)
                    {
                        if(BookShelfViewModel.Instance.AddShelfColl[i].AddShelfId == this.item.AddShelfId)
                        {
                            break;
                        }
                    }
                    // The chosen shelf becomes the current shelf once it is selected, so the
                    // submenu built next time leaves it out.
                    OfflineModel.Instance.currentShelfID = this.item.AddShelfId;
                    // shelfSelection receives the position in AddShelfColl, not the shelf id.
                    ShelvesView.Instance.shelfSelection(i);
                }
            }
        }
        #endregion

        #region Selection Changed
        /// <summary>
        /// Selection Changed
        /// </summary>
        private void BookThumbPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selection change, in either layout, refreshes BSShelvesBookPanelView with the
            // fixed key "SettingsVisibility" rather than the BookView value used elsewhere.
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
        }
        #endregion

        #region Delete Shelf Click Funcitonality
        /// <summary>
        /// Delete Shelf Click Funcitonality
        /// </summary>
        private void deleteshelf_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                // Only AddShelfId is set, and it comes from currentShelfID, so the book is removed
                // from the shelf being shown and the title stays unset.
                this.item = new AddShlefModel();
                this.item.AddShelfId = OfflineModel.Instance.currentShelfID;

                if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                {
                    // Only the single SelectedItem is used. The opening handler collapses this
                    // entry whenever several books are selected.
                    BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                    string id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                    string site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                    string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                    BookShelfViewModel.Instance.deleteShelfBokk(id, user_id, site_id, this.item);
                }
                else
                {
                    // List-layout variant: the book comes from the inner list's selected row.
                    BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                    BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                    string id = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                    string site_id = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                    string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                    BookShelfViewModel.Instance.deleteShelfBokk(id, user_id, site_id, this.item);
                }                
            }
        }
        #endregion

        #region Last page Read Click Funcitonality
        /// <summary>
        /// Last page Read Click Funcitonality
        /// </summary>
        private void lastPageRead_Click(object sender, RoutedEventArgs e)
        {
            // A book whose status string is "expired" or "removed" is ignored, and nothing is
            // opened or changed.
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    // ContextMenuEvent, gotoPage and gotoChapter are all set in OfflineModel
                    // before the item's own handler is called.
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
                    string bookId = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                    string siteId = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                    string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                    //Retrieving last read position from local storage
                    Commands.BooksDetailsCommand command = new Commands.BooksDetailsCommand();
                    // getLastRead returns the stored position as an indexed result. Element 0
                    // becomes gotoPage and element 1 becomes gotoChapter, so it must hold at least
                    // two entries.
                    var data = command.getLastRead(siteId, bookId, user_id);
                    // Last page read data setting
                    OfflineModel.Instance.gotoPage = data[0];
                    OfflineModel.Instance.gotoChapter = data[1];
                    // clickFromContextMenu is true only while the item's mouse handler runs. That
                    // handler is called directly with a null sender and null event arguments.
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
            else
            {
                BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                // Unlike the thumbnail branch, the list branch sets ContextMenuEvent before the
                // status check, so it changes even for an expired or removed book.
                OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.LastPage.Value;
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    string bookId = book.DataContext.GetType().GetProperty("dams_id").GetValue(book.DataContext, null).ToString();
                    string siteId = book.DataContext.GetType().GetProperty("site_id").GetValue(book.DataContext, null).ToString();
                    string user_id = book.DataContext.GetType().GetProperty("user_id").GetValue(book.DataContext, null).ToString();
                    //Retrieving last read position from local storage
                    Commands.BooksDetailsCommand command = new Commands.BooksDetailsCommand();
                    var data = command.getLastRead(siteId, bookId, user_id);
                    // Last page read data setting
                    OfflineModel.Instance.gotoPage = data[0];
                    OfflineModel.Instance.gotoChapter = data[1];
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
        }
        #endregion

        #region Cover Page Click Functionality
        /// <summary>
        /// Cover Page Click Functionality
        /// </summary>
        private void cover_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as lastPageRead_Click with CoverPage as the event. No stored position
            // is loaded, so gotoPage and gotoChapter keep whatever values they held.
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.CoverPage.Value;
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
            else
            {
                BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                // The list branch checks the status before setting ContextMenuEvent, as the
                // thumbnail branch does.
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.CoverPage.Value;
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
        }
        #endregion

        #region Table of content page functionality
        /// <summary>
        /// Table of content page functionality
        /// </summary>
        private void toc_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern with ContentPage as the event. Like cover_Click, it loads no stored
            // position.
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView book = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.ContentPage.Value;
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
            else
            {
                BSBookListView bSBookListView = (BookThumbPanel.Items[0] as BSBookListView);
                BSBookListItemView book = bSBookListView.InnerListView.SelectedItem as BSBookListItemView;
                // Expired or removed rows are ignored here as well, and the event is set only
                // after the check passes.
                if (book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "expired" && book.DataContext.GetType().GetProperty("status").GetValue(book.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.ContentPage.Value;
                    book.clickFromContextMenu = true;
                    book.downloadImg_MouseLeftButtonDown(null, null);
                    book.clickFromContextMenu = false;
                }
            }
        }
        #endregion
    }
}

/*
 * Context-menu, toolbar and load handlers for the bookshelf control act on the selected books in
 * either of two layouts. In thumbnail mode, the selection comes straight from BookThumbPanel. In
 * list mode, BookThumbPanel's first item is a BSBookListView whose InnerListView holds the
 * selection. Opening, page jumps and downloads are passed on to each item's own
 * downloadImg_MouseLeftButtonDown. Shelf creation and deletion go through AddshelfCommand,
 * DBQueryManager and DeleteFile. State is shared through the OfflineModel singleton (view mode,
 * context-menu event, go-to page) and the Loc dialog field. Deletions and sort changes end in
 * ListRefresh, which queries the books again for the current header and sort.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Windows.Threading;
using WinOfflineReader.Utils;
using WinOfflineReader.Properties;
 
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookThumbView.xaml
    /// </summary>
    public partial class BSBookThumbView : UserControl
    {
        #region <<try with View-Only Mode Contextmenue Events>>
        /// <summary>
        /// Opens the selected book from the start, but only when its status is neither "expired"
        /// nor "removed". The status is read through reflection, so any DataContext type that has a
        /// "status" property works here.
        /// </summary>
        private void beginning_Click(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView thumbItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                if (thumbItem.DataContext.GetType().GetProperty("status").GetValue(thumbItem.DataContext, null).ToString() != "expired" && thumbItem.DataContext.GetType().GetProperty("status").GetValue(thumbItem.DataContext, null).ToString() != "removed")
                {
                    // The context-menu event is recorded on the shared model before the item
                    // handler runs, so that handler can tell why it was invoked.
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.Begenning.Value;

                    // The flag is raised only for the length of the call and cleared at once, so a
                    // later real mouse click on the item is not mistaken for a menu action. The
                    // handler is called with null sender and args, so it must not depend on them.
                    thumbItem.clickFromContextMenu = true;
                thumbItem.downloadImg_MouseLeftButtonDown(null, null);
                thumbItem.clickFromContextMenu = false;
            }
            }
            else
            {
            // In list mode, BookThumbPanel's first item is a BSBookListView, and the selected book
            // lives in its inner list.
            BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
            BSBookListItemView listItem = BooklistView.InnerListView.SelectedItem as BSBookListItemView;
                if (listItem.DataContext.GetType().GetProperty("status").GetValue(listItem.DataContext, null).ToString() != "expired" && listItem.DataContext.GetType().GetProperty("status").GetValue(listItem.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.Begenning.Value;

                    listItem.clickFromContextMenu = true;
                listItem.downloadImg_MouseLeftButtonDown(null, null);
                listItem.clickFromContextMenu = false;
            }
            }
        }

        /// <summary>
        /// Shows the go-to-location dialog for the selected book, with the same "expired"/"removed"
        /// status guard as beginning_Click. The actual jump happens later, in GotoLocationChange.
        /// </summary>
        private void pageoflocation_Click(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView thumbItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                if (thumbItem.DataContext.GetType().GetProperty("status").GetValue(thumbItem.DataContext, null).ToString() != "expired" && thumbItem.DataContext.GetType().GetProperty("status").GetValue(thumbItem.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.GoToPage.Value;
                    // Loc is a field, not a local, so that GotoLocationChange can read the item
                    // stored on it after the dialog raises its event.
                    Loc = new gotoLocationView();
                    BSBookModel bkModal = thumbItem.DataContext as BSBookModel;
                    // A page count is passed only when the model reports more than zero pages;
                    // otherwise the dialog keeps its own default.
                    if (bkModal.no_of_pages > 0) Loc.PageCount = bkModal.no_of_pages;
                    Loc.selectedThumbItem = thumbItem;
                    // The handler is attached before the modal ShowDialog call, because the dialog
                    // raises goToLocationEvent while it is still open.
                    Loc.goToLocationEvent += new gotoLocationView.goToLocation(GotoLocationChange);
                    Loc.ShowDialog();
            }
            }

            else
            {
            BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
            BSBookListItemView listItem = BooklistView.InnerListView.SelectedItem as BSBookListItemView;
                if (listItem.DataContext.GetType().GetProperty("status").GetValue(listItem.DataContext, null).ToString() != "expired" && listItem.DataContext.GetType().GetProperty("status").GetValue(listItem.DataContext, null).ToString() != "removed")
                {
                    OfflineModel.Instance.ContextMenuEvent = ContextMenuEvents.GoToPage.Value;
                    Loc = new gotoLocationView();
                    // Unlike the thumbnail branch, the list branch sets no PageCount on the
                    // dialog.
                    Loc.selectedListItem = listItem;
                    Loc.goToLocationEvent += new gotoLocationView.goToLocation(GotoLocationChange);
                    Loc.ShowDialog();

                }
        }
        }

        /// <summary>
        /// Runs when the go-to dialog raises its event, and opens the book through the item's
        /// download/open handler.
        /// </summary>
        private void GotoLocationChange()
        {
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView thumbItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                // The panel selection can be empty by the time the dialog fires, so the item saved
                // on Loc when the dialog opened is used instead.
                if (thumbItem == null)
                {
                    thumbItem = Loc.selectedThumbItem;
                }
            thumbItem.clickFromContextMenu = true;
            // The open is skipped when OfflineModel.Instance.gotoPage is zero. The
            // clickFromContextMenu flag is still set and then reset around the check.
            if (OfflineModel.Instance.gotoPage != 0)
                    thumbItem.downloadImg_MouseLeftButtonDown(null, null);
            thumbItem.clickFromContextMenu = false;
        }
            else
            {
            // Same fallback as the thumbnail branch, using the list item stored on Loc.
            BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
            BSBookListItemView listItem = BooklistView.InnerListView.SelectedItem as BSBookListItemView;
                if (listItem == null)
                {
                    listItem = Loc.selectedListItem;
                }
            listItem.clickFromContextMenu = true;
            if (OfflineModel.Instance.gotoPage != 0)
                    listItem.downloadImg_MouseLeftButtonDown(null, null);
            listItem.clickFromContextMenu = false;
                
        }
        }
        /// <summary>
        /// Creates a shelf with the first free name in the sequence "New", "New-1", "New-2", and so
        /// on. It adds every selected book to that shelf, refreshes the shelf list, and selects the
        /// new shelf.
        /// </summary>
        private void newSelfforMultiSelect_Click(object sender, RoutedEventArgs e)
        {

            string damsid;
            string siteid;
            string userid;
            // Only the three key fields (dams_id, site_id, user_id) are copied into each new
            // BSBookModel, because addBooks needs only these values.
            List<BSBookModel> addToNewshefSelectedBooks = new List<BSBookModel>();//for adding in case of multiple selection of books in Thumnails view
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                if (BookThumbPanel.SelectedItems.Count > 1)
                {
                    // The selection is enumerated through the non-generic IEnumerable, so each
                    // element is cast to BSBookThumbItemView as the loop runs.
                    foreach (BSBookThumbItemView thumbItem in BookThumbPanel.SelectedItems as System.Collections.IEnumerable)
                    {
                        damsid = thumbItem.DataContext.GetType().GetProperty("dams_id").GetValue(thumbItem.DataContext, null).ToString();
                        siteid = thumbItem.DataContext.GetType().GetProperty("site_id").GetValue(thumbItem.DataContext, null).ToString();
                        userid = thumbItem.DataContext.GetType().GetProperty("user_id").GetValue(thumbItem.DataContext, null).ToString();
                        // site_id is read as a string through reflection and converted with
                        // Convert.ToInt64. A value that is not numeric would throw here, before
                        // any shelf is created.
                        addToNewshefSelectedBooks.Add(new BSBookModel { dams_id = damsid, site_id = Convert.ToInt64(siteid), user_id = userid });
                    }
                    BookShelfViewModel.Instance.getShelf();//for refershing  list of all shelfs
                }
                else
                {
                    BSBookThumbItemView thumbItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                    damsid = thumbItem.DataContext.GetType().GetProperty("dams_id").GetValue(thumbItem.DataContext, null).ToString();
                    siteid = thumbItem.DataContext.GetType().GetProperty("site_id").GetValue(thumbItem.DataContext, null).ToString();
                    userid = thumbItem.DataContext.GetType().GetProperty("user_id").GetValue(thumbItem.DataContext, null).ToString();
                    addToNewshefSelectedBooks.Add(new BSBookModel { dams_id = damsid, site_id = Convert.ToInt64(siteid), user_id = userid });
                }
            }
            else
            {
                BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;

                if (BooklistView.InnerListView.SelectedItems.Count > 1)
                {
                    foreach (BSBookListItemView listItem in BooklistView.InnerListView.SelectedItems as System.Collections.IEnumerable)
                    {
                        damsid = listItem.DataContext.GetType().GetProperty("dams_id").GetValue(listItem.DataContext, null).ToString();
                        siteid = listItem.DataContext.GetType().GetProperty("site_id").GetValue(listItem.DataContext, null).ToString();
                        userid = listItem.DataContext.GetType().GetProperty("user_id").GetValue(listItem.DataContext, null).ToString();
                        addToNewshefSelectedBooks.Add(new BSBookModel { dams_id = damsid, site_id = Convert.ToInt64(siteid), user_id = userid });
                    }
                    BookShelfViewModel.Instance.getShelf();//for refershing  list of all shelfs
                }
                else
                {
                    BSBookListItemView listItem = BooklistView.InnerListView.SelectedItem as BSBookListItemView;
                    damsid = listItem.DataContext.GetType().GetProperty("dams_id").GetValue(listItem.DataContext, null).ToString();
                    siteid = listItem.DataContext.GetType().GetProperty("site_id").GetValue(listItem.DataContext, null).ToString();
                    userid = listItem.DataContext.GetType().GetProperty("user_id").GetValue(listItem.DataContext, null).ToString();
                    addToNewshefSelectedBooks.Add(new BSBookModel { dams_id = damsid, site_id = Convert.ToInt64(siteid), user_id = userid });
                }

            }
            item = new AddShlefModel();
            AddshelfCommand newshelfbookmove = new AddshelfCommand();
            // duplicateShelfcount returns how many shelves already use a title; zero means the
            // title is free.
            int command = newshelfbookmove.duplicateShelfcount("New");
            var exit = false;
            if (command > 0)
            {
                // The title is assigned before each check, so when the loop exits the title holds
                // the first free name. For example, if "New" and "New-1" exist, i=1 finds "New-1"
                // taken and i=2 finds "New-2" free, so the title stays "New-2".
                for (var i = 1; !exit; i++)
                {
                    item.AddShelfTitle = "New" + "-" + i.ToString();
                    command = newshelfbookmove.duplicateShelfcount("New" + "-" + i.ToString());
                    if (command == 0)
                        exit = true;
                }
            }
            else
                item.AddShelfTitle = "New";
            // The shelf must be created first, because addBooks below needs the ID returned here
            // on item.
            item.AddShelfId = newshelfbookmove.addShelfWithID(item);
            for (int k = 0; k < addToNewshefSelectedBooks.Count; k++)
            {
                newshelfbookmove.addBooks(item, addToNewshefSelectedBooks[k].dams_id, addToNewshefSelectedBooks[k].site_id.ToString(), addToNewshefSelectedBooks[k].user_id);
            }

            BookShelfViewModel.Instance.getShelf();//for refershing  list of all shelfs

            // Finds the position of the new shelf in the refreshed collection by ID. If it is not
            // found, j ends equal to the collection's Count.
            int j = 0;
            for (; j < BookShelfViewModel.Instance.AddShelfColl.Count; j++)
            {
                if (BookShelfViewModel.Instance.AddShelfColl[j].AddShelfId == item.AddShelfId)
                {
                    break;
                }
            }

            ShelvesView.Instance.shelfSelection(j);//newly added shelf will be on selected state
            
        }
        /// <summary>
        /// PreviewMouseDown tunnels, so this runs before any child item handles the press.
        /// </summary>
        private void BookThumbPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
        }
        #endregion
        /// <summary>
        /// Starts a download for the selected book unless its download_status already equals
        /// DOWNLOAD_COMPLETE. Otherwise it reuses the item's own download handler.
        /// </summary>
        private void itemDownload(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            {
                BSBookThumbItemView thumbItem = BookThumbPanel.SelectedItem as BSBookThumbItemView;
                BSBookModel bookModel = thumbItem.DataContext as BSBookModel;
                if (thumbItem.DataContext.GetType().GetProperty("download_status").GetValue(thumbItem.DataContext, null).ToString() != BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    thumbItem.downloadImg_MouseLeftButtonDown(null, null);
                }
                
            }
            else
            {
                BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
                BSBookListItemView listItem = BooklistView.InnerListView.SelectedItem as BSBookListItemView;
                BSBookModel bookModel = listItem.DataContext as BSBookModel;
                if (listItem.DataContext.GetType().GetProperty("download_status").GetValue(listItem.DataContext, null).ToString() != BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                {
                    listItem.downloadImg_MouseLeftButtonDown(null, null);
                }
                
            }
        }
        #region <<delete Context Menu Events>>
        /// <summary>
        /// Removes from disk and database every book whose status is "removed", across the whole
        /// BooksViewModel collection rather than just the selection. It does this only when the
        /// database reports at least one removed book.
        /// </summary>
        private void itemDeleteCPRemoved()
        {
            string path = "";
            int isRemoved = DBQueryManager.Instance.bsGetRemovedBooks();
            // check for removed  books 
            if (isRemoved > 0)
            {
                // CollCount is taken once before the loop, and nothing in the loop adds to or
                // removes from bookList, so the index stays valid.
                ObservableCollection<BSBookModel> bookList = BooksViewModel.Instance.BookArrColl;
                var CollCount = bookList.Count;
                    if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
                    {
                        for (int x = 0; x < CollCount; x++)
                        {
                            BSBookModel bookModel = bookList[x];
                            // make download date zero
                            bookModel.download_date = 0;
                            // Only books whose status is "removed" are deleted from disk and from
                            // the device table. Media rows are deleted only for those books.
                            if (bookModel.status == "removed")
                            {
                                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "My WinOffline Books" + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;

                                // remove from disk as well
                                try
                                {
                                    // Any exception from the two delete calls is swallowed, so the
                                    // database cleanup below still runs when the file removal
                                    // fails.
                                    DeleteFile.Instance.deleteFile(path);
                                    DeleteFile.Instance.deleteFile(path);
                                }
                                catch
                                {

                                }
                                // The book row is removed first and its media rows second, both
                                // keyed by the same dams_id.
                                DBQueryManager.Instance.removeBookFromTablet(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id);
                                DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                            }
                        }
                        BookThumbPanel.SelectedItems.Clear();
                    }
                    else
                    {
                        // The list layout is processed only when the first panel item really is a
                        // BSBookListView. ListRefresh still runs when it is not.
                        BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
                        if (BooklistView != null)
                        {
                            for (int x = 0; x < CollCount; x++)
                            {
                                BSBookModel bookModel = bookList[x];
                                // make download date zero
                                bookModel.download_date = 0;
                                if (bookModel.status == "removed")
                                {
                                    // This branch has no try/catch around the delete, so an
                                    // exception here would stop the loop and skip the remaining
                                    // books and the refresh.
                                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "My WinOffline Books" + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;

                                    // remove from disk as well
                                    DeleteFile.Instance.deleteFile(path);
                                    DBQueryManager.Instance.removeBookFromTablet(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id);
                                    DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                                }
                            }
                            BooklistView.InnerListView.SelectedItems.Clear();

                        }
                    }

                // The field is reset only on the path where removed books were found.
                removeFNExec = false;

                // refresh the view.
                ListRefresh();
                
            }
            
        }

        /// <summary>
        /// Deletes the selected books. Some are only reset to not-downloaded, while others are
        /// removed from disk, the database and the panel. Which action applies depends on the
        /// book's applyrule, the publisher name and the Scholar flag.
        /// </summary>
        private void itemDelete(object sender, RoutedEventArgs e)
        {
            string path = "";

            if (OfflineModel.Instance.BookView == bookView.Thumbnailview.Value)
            { 
                // Removing an item from the panel changes the collections that the foreach is
                // walking. After each full removal, the loop breaks and the while starts a fresh
                // pass over what is still selected.
                bool restart = true;
                while (restart)
                {
                    restart = false;
                    foreach (BSBookThumbItemView thumbItem in BookThumbPanel.SelectedItems)
                    {
                    BSBookModel bookModel = thumbItem.DataContext as BSBookModel;
                    // download_date is cleared in memory for every selected book, whichever branch
                    // follows.
                    bookModel.download_date = 0;
                            // A book is kept on the shelf when applyrule is "0", when the
                            // publisher name matches either the ELSBR_Reader or the CCHUS_AspenLaw
                            // resource string, or when Scholar is set. Any other book is removed
                            // completely.
                            if (bookModel.applyrule == "0" || (OfflineModel.Instance.pub_Name == Properties.Resources.ELSBR_Reader || OfflineModel.Instance.pub_Name == Properties.Resources.CCHUS_AspenLaw) || OfflineModel.Instance.Scholar)
                            {
                                // Only a fully downloaded kept book has its files deleted and its
                                // state reset; a kept book in any other download state is left as
                                // it is.
                                if (thumbItem.DataContext.GetType().GetProperty("download_status").GetValue(thumbItem.DataContext, null).ToString() == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                                {
                                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + OfflineModel.Instance.ApplicationFolder + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;

                                    try
                                    {
                                        DeleteFile.Instance.deleteFile(path);
                                        DeleteFile.Instance.deleteFile(path);
                                    }
                                    catch
                                    {

                                    }
                                    bookModel.download_percent = 0;
                                    bookModel.download_status = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                                    bookModel.image_opacity = 1;
                                    // Setting DataContext to null and then back to the same object
                                    // makes WPF re-evaluate the item's bindings. Assigning the
                                    // same reference alone would raise no change.
                                    thumbItem.DataContext = null;
                                    thumbItem.DataContext = bookModel;

                                    // The database row is set to READY_TO_DOWNLOAD with "0" and 0
                                    // as its last two arguments. This matches the in-memory
                                    // download_percent of 0, so both agree after a restart.
                                    DBQueryManager.Instance.updateBookDownloadStatus(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id, BookDownloadStatus.READY_TO_DOWNLOAD.Value, "0", 0);
                                    // The item's download/pause/resume icons and expiry text are
                                    // set directly as well as through the rebinding.
                                    thumbItem.thumbLogo.Opacity = 1;
                                    thumbItem.downloadImg.Visibility = Visibility.Visible;
                                    thumbItem.pauseImg.Visibility = Visibility.Hidden;
                                    thumbItem.ResumeImg.Visibility = Visibility.Hidden;
                                    thumbItem.expiryDate.Text = "";
                                }
                            }
                            else
                            {
                                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + OfflineModel.Instance.ApplicationFolder + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;

                                try
                                {
                                    DeleteFile.Instance.deleteFile(path);
                                    DeleteFile.Instance.deleteFile(path);
                                }
                                catch
                                {

                                }
                                DBQueryManager.Instance.removeBookFromTablet(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id);
                                DBQueryManager.Instance.bsGetShef();
                                // The item is removed from the panel's Items, which also drops it
                                // from SelectedItems. This is why the break and restart above are
                                // needed.
                                BookThumbPanel.Items.Remove(thumbItem);
                                DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                                restart = true;
                                break;
                            }
                            DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                        }
                }
                // Any kept items are still selected when the loop ends, so the selection is
                // cleared before the view is rebuilt.
                BookThumbPanel.SelectedItems.Clear();
                BooksView("ThumbnailView");

                /// refresh the view. ///
            }
            else
            {
                // The list-layout branch mirrors the thumbnail branch. Its file deletes are not
                // wrapped in try/catch, and it sets the Download button's text and enabled state
                // as well as the icons.
                BSBookListView BooklistView = BookThumbPanel.Items[0] as BSBookListView;
                if (BooklistView != null)
                {
                    bool restart = true;
                    while (restart)
                    {
                        restart = false;
                        foreach (BSBookListItemView listItem in BooklistView.InnerListView.SelectedItems)
                        {
                            BSBookModel bookModel = listItem.DataContext as BSBookModel;
                            bookModel.download_date = 0;
                            // As in the thumbnail branch, Scholar books keep their shelf entry
                            // and only their downloaded copy is reset.
                            if (bookModel.applyrule == "0" || (OfflineModel.Instance.pub_Name == Properties.Resources.ELSBR_Reader || OfflineModel.Instance.pub_Name == Properties.Resources.CCHUS_AspenLaw) || OfflineModel.Instance.Scholar)
                            {
                                if (listItem.DataContext.GetType().GetProperty("download_status").GetValue(listItem.DataContext, null).ToString() == BookDownloadStatus.DOWNLOAD_COMPLETE.Value)
                                {
                                    listItem.downloadImg.Visibility = Visibility.Visible;
                                    listItem.pauseImg.Visibility = Visibility.Hidden;
                                    listItem.ResumeImg.Visibility = Visibility.Hidden;
                                    listItem.download.IsEnabled = true;
                                    listItem.download.Content = Properties.Resources.Download;
                                    listItem.thumbLogo.Opacity = 1;
                                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + OfflineModel.Instance.ApplicationFolder + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;
                                    // The files are deleted after the UI has already been switched
                                    // to the not-downloaded state.
                                    DeleteFile.Instance.deleteFile(path);

                                    bookModel.download_percent = 0;
                                    bookModel.download_status = BookDownloadStatus.READY_TO_DOWNLOAD.Value;
                                    bookModel.image_opacity = 1;
                                    listItem.DataContext = null;
                                    listItem.DataContext = bookModel;

                                    DBQueryManager.Instance.updateBookDownloadStatus(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id, BookDownloadStatus.READY_TO_DOWNLOAD.Value, "0", 0);

                                    listItem.thumbLogo.Opacity = 1;
                                }
                            }
                            else
                            {
                                //Remove Book Completely

                                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + OfflineModel.Instance.ApplicationFolder + "\\" + bookModel.site_id + "\\" + bookModel.user_id + "\\" + bookModel.dams_id;
                                DeleteFile.Instance.deleteFile(path);

                                DBQueryManager.Instance.removeBookFromTablet(bookModel.dams_id, bookModel.site_id.ToString(), bookModel.user_id);
                                DBQueryManager.Instance.bsGetShef();
                                // The list item is removed from InnerListView.Items, so the inner
                                // foreach breaks here and the while loop runs another pass.
                                BooklistView.InnerListView.Items.Remove(listItem);
                            DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                                restart = true;
                                break;
                            }
                        DBQueryManager.Instance.mediaDeleteAll(bookModel.dams_id);
                        }
                    }
                    BooklistView.InnerListView.SelectedItems.Clear();
                    BooksView("ListView");
                    /// refresh the view. ///
                    
                }
            }
            // Runs for both layouts, after the view has been rebuilt, and queries the book list
            // again.
            ListRefresh();

        }
        #endregion
        /// <summary>
        /// Queries the books again, sorted by the current value in the allBooks combo box, choosing
        /// the query from the shelf event and the header. When nothing is selected, an empty string
        /// is passed to BookshelfSortQuery.
        /// </summary>
        public void ListRefresh()
        {
                // The "b.title" default is always replaced by the value that BookshelfSortQuery
                // returns for the selected text.
                string sortKeyAs = "b.title";//name ASC
                string currentText = allBooks.SelectedValue == null ? "" : allBooks.SelectedValue.ToString();
                // The raw combo text is also stored on the model as sortKey, so other code can
                // read the current sort choice.
                OfflineModel.Instance.sortKey = currentText;
                sortKeyAs= OfflineModel.Instance.BookshelfSortQuery(currentText);
                // This check is independent of the header chain below. With ALLBOOKS and a
                // ReadingNow header, both a full-list query and the reading-now query run, in that
                // order.
                if (OfflineModel.Instance.ShelvesEvent == ShelvesEvent.ALLBOOKS.Value || OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                {
                    // For ALLBOOKS or DOWNLOADEDBOOKS, only the PublisherReader branding lists all
                    // books; every other branding lists downloaded books.
                    if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
                    {
                        DBQueryManager.Instance.bsGetAllBooks(sortKeyAs);
                    }
                    else
                    {
                        DBQueryManager.Instance.bsGetAllDownloadedBooks(sortKeyAs);
                    }
                }

                if (OfflineModel.Instance.bookHeader == Properties.Resources.ReadingNow)
                {
                    DBQueryManager.Instance.bsGetReadNowBooks(sortKeyAs);
                }
                else if (OfflineModel.Instance.bookHeader == Properties.Resources.VideoBook)
                {
                    DBQueryManager.Instance.bsGetVideoBooks(sortKeyAs);
                }
                else if (OfflineModel.Instance.bookHeader == Properties.Resources.DownloadedBooks)
                {
                    DBQueryManager.Instance.bsGetAllDownloadedBooks(sortKeyAs);
                }
                else if (OfflineModel.Instance.bookHeader != Properties.Resources.Books)
                {
                    if (BookShelfViewModel.Instance.curAccount.Count > 0)
                    {
                        // When the header equals the first account's publisher name, that
                        // publisher's books are listed; otherwise the current shelf's books are
                        // listed.
                        if (OfflineModel.Instance.bookHeader == BookShelfViewModel.Instance.curAccount[0].publishername)
                            DBQueryManager.Instance.bsGetPublisherBooks(BookShelfViewModel.Instance.curAccount[0], sortKeyAs);
                        else
                            DBQueryManager.Instance.bsGetShelfBooks(sortKeyAs);
                    }
                    else
                        DBQueryManager.Instance.bsGetShelfBooks(sortKeyAs);
                    // The view is rebuilt in its current mode only in this branch. The fixed
                    // headers rely on their queries alone.
                    BooksView(OfflineModel.Instance.BookView);
                }

        }
        #region thumbnailView
        /// <summary>
        /// Creates a thumbnail-details command, subscribes to its completion, and executes it. The
        /// handler is attached before execute so a completion raised during execute is not missed.
        /// </summary>
        private void BookThumbPanel_Loaded(object sender, RoutedEventArgs e)
        {
            ThumbnailDetailsCommand thumbnailCmd = new ThumbnailDetailsCommand();
            /* Add onCompletion event */
            thumbnailCmd.CompleteEvent -= new AbstractCommand.Complete(thumbnailCmd_CompleteEvent);
            thumbnailCmd.CompleteEvent += new AbstractCommand.Complete(thumbnailCmd_CompleteEvent);

            thumbnailCmd.execute();
        }

        /// <summary>
        /// Dispatcher.Invoke runs thumbCompleted on the application's UI thread and waits for it to
        /// finish, so GC.Collect runs only after the thumbnail has been handed over.
        /// </summary>
        void thumbnailCmd_CompleteEvent(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                ThumbnailDetailsCommand thumbnailCmd = sender as ThumbnailDetailsCommand;
                thumbCompleted(thumbnailCmd.dams_id,thumbnailCmd.thumbFile);
            }));
            GC.Collect();
        }
        #endregion

        /// <summary>
        /// Sets the sort combo's starting selection and trims its items for the West_academic
        /// branding. It then enables the combo and hides the empty-shelf text only when the panel
        /// has books.
        /// </summary>
        private void allBooks_Loaded(object sender, RoutedEventArgs e)
        {
            allBooks.SelectedIndex = 2;
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
            {
                // The higher index is removed first, so index 5 still points at the original sixth
                // entry. Removing 5 first would shift the old index 6 down to 5 and delete the
                // wrong item.
                allBooks.Items.RemoveAt(6);
                allBooks.Items.RemoveAt(5);
            }
            if (BookThumbPanel.Items.Count > 0)
            {
                EmptyShelf.Visibility = Visibility.Hidden;
                allBooks.IsEnabled = true;
            }
            else
            {
                allBooks.IsEnabled = false;
                
                EmptyShelf.Text = Properties.Resources.Your_bookshelf_is_empty;
                // The extra empty-shelf message is appended only for IPCReader branding on the
                // downloaded-books shelf, and only when AccountsNor is empty.
                if (OfflineModel.Instance.publisher_branding == ApplicationName.IPCReader.Value && OfflineModel.Instance.ShelvesEvent == ShelvesEvent.DOWNLOADEDBOOKS.Value)
                {
                    if (BookShelfViewModel.Instance.AccountsNor.Count <= 0)
                    {
                        EmptyShelf.Text = Properties.Resources.Your_bookshelf_is_empty + "\n" + Properties.Resources.Your_bookshelf_is_empty_Message;
                    }
                }
            }


        }
        /// <summary>
        /// Drives the sort combo from the keyboard. Down opens it and remembers the current index;
        /// while open, Up and Down move a pending index, and Return or Space commit it and close
        /// the list.
        /// </summary>
        private void allBooks_KeyDown(object sender, KeyEventArgs e)
        {
            if (!allBooks.IsDropDownOpen &&
                (e.Key == Key.Down)
                )
            {
                tempSelectionIndex = allBooks.SelectedIndex;

                allBooks.IsDropDownOpen = true;
            }
            else if (allBooks.IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    // The pending index is clamped to the range 0 to 7. For example, pressing Up
                    // at 0 stays at 0, and pressing Down at 7 stays at 7.
                    if (tempSelectionIndex > 0)
                    {
                        tempSelectionIndex--;
                    }
                }

                if (e.Key == Key.Down)
                {
                    if (tempSelectionIndex < 7)
                    {
                        tempSelectionIndex++;
                    }
                }
                if (e.Key == Key.Return || (e.Key == Key.Space))
                {
                    // The selection changes only on commit, so browsing with the arrows does not
                    // apply each sort along the way.
                    allBooks.SelectedIndex = tempSelectionIndex;

                    allBooks.IsDropDownOpen = false;
                }
            }
        }

        
        /// <summary>
        /// Hides the "new shelf from selection" menu entry for the West_academic branding each time
        /// the context menu loads.
        /// </summary>
        private void contextMain_Loaded(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
            {
                newSelfforMultiSelect.Visibility = Visibility.Collapsed;
            }
        }
}
}

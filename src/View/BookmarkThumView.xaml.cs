/*
 * Shows bookmark thumbnails in a list and reports when one is picked. At construction, and on any
 * property change of the bookmark view model, the list's data context is rebuilt by mapping each
 * bookmark to a page-spread thumbnail from the EPUB model. Selecting an item raises
 * BookmarkClickEvent with the action "gotoPage".
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using WinOfflineReader.Model;
using System.Collections.Specialized;
using System.ComponentModel;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BookmarkThumView.xaml
    /// </summary>
    public partial class BookmarkThumView : UserControl
    {
        public delegate void BookmarkClickedEventHandler(object sender, System.EventArgs e, string action);
        /// <summary>
        /// The action string tells subscribers what to do; the only value sent here is "gotoPage".
        /// </summary>
        public event BookmarkClickedEventHandler BookmarkClickEvent;

        public BookmarkThumView()
        {
            InitializeComponent();
          
            bookmarkList.DataContext = null;

            // The subscription is added before the first load, so changes after this point also
            // rebuild the list.
            BookmarkViewModel.Instance.PropertyChanged += Instance_PropertyChanged;
            bookmarkList.DataContext = loadBookmarkThumb(BookmarkViewModel.Instance.BookmarkArrColl);
        }

        private void BookmarkArrColl_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bookmarkList.DataContext = BookmarkViewModel.Instance.bookmarkThumbArrColl;
        }

        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Invoke runs the rebuild synchronously on the UI thread, because the list may
                // only be updated there even if the view model raises the event from another
                // thread.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
              () =>
              {
                  bookmarkList.DataContext = null;

                  bookmarkList.DataContext = loadBookmarkThumb(BookmarkViewModel.Instance.BookmarkArrColl);
              }
              ));
            }
            catch
            {

            }
        }

        ObservableCollection<FixlayoutThumb> val;
        private ObservableCollection<FixlayoutThumb> loadBookmarkThumb(ObservableCollection<Bookmark> bookmarks)
        {
            val = new ObservableCollection<FixlayoutThumb>();
            FixlayoutThumb thumb;
            foreach (Bookmark bookmark in bookmarks)
            {
                // A thumbnail matches when either its left or right page number equals the
                // bookmark's chapter number. For example, chapter 7 matches a spread with LeftNum
                // 6 and RightNum 7. If nothing matches, null is added, so the list keeps one entry
                // per bookmark.
                thumb = EPUBModel.Instance.EpubThumbListColl.Where(x => x.LeftNum == bookmark.chapter_number || x.RightNum  == bookmark.chapter_number).FirstOrDefault();
                val.Add(thumb);
            }
            return val;
        }

            private void bookmarkList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops the list's own keyboard navigation, so the
            // keyboard cannot change the selection and trigger a jump.
            e.Handled = true;
        }

        private void bookmarkList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BookmarkClickEvent != null)
            BookmarkClickEvent(sender, e, "gotoPage");
        }

        private void leftImge_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Image i = sender as System.Windows.Controls.Image;
        }
    }
}

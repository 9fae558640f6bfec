/*
 * Hosts the shelves list beside a books panel and relays UI requests and download progress into
 * the embedded BsBooksView. The shelves view's "get books" click picks a books layout from the
 * publisher branding in OfflineModel. OpenCloseShelves collapses or restores the 200-pixel shelves
 * column and resizes the books panel to match. The download, queue and thumbnail callbacks marshal
 * onto the UI thread with Invoke. The screen-switching methods queue their work with BeginInvoke.
 * A static field keeps the most recently constructed panel for the Instance property.
 */
using MahApps.Metro.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using WinOfflineReader.Model;


namespace WinOfflineReader.View
{
    public partial class BSShelvesBookPanelView : UserControl
    {
        /// <summary>
        /// Set by every constructor call, so Instance returns the latest panel created rather than
        /// the first.
        /// </summary>
        private static BSShelvesBookPanelView _instance;
        private BSGetBooksView getbooksView;
        private System.Windows.Threading.DispatcherTimer time;

        public BSShelvesBookPanelView()
        {
            InitializeComponent();
            _instance = this;
            // Subscribed once per instance; each click of the shelves view's get-books action
            // lands in shelvesView_GetBooksClickedEvent.
            shelvesView.GetBooksClickedEvent += new ShelvesView.GetBooksClickedEventHandler(shelvesView_GetBooksClickedEvent);
        }

        void shelvesView_GetBooksClickedEvent()
        {

            // The publisher-reader branding opens the "ThumbnailView" layout; any other branding
            // opens the "GetBooks" screen.
            if (OfflineModel.Instance.publisher_branding == Enum.ApplicationName.PublisherReader.Value)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BsBooksView.BooksView("ThumbnailView");

                }), new object[] { });
            }
            else
            {

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BsBooksView.BooksView("GetBooks");

                }), new object[] { });
            }

            Console.WriteLine(" *** shelvesView_GetBooksClickedEvent *** ");
        }

        public void SortRefresh()
        {
            BsBooksView.SortRefresh();
        }

        private void time_Tick(object sender, EventArgs e)
        {
            Console.WriteLine("time_Tick ----- ");

            // Stopping first makes the tick act once, so only one BSGetBooksView is added to
            // column 1 of BookShelfGrid per start of the timer.
            time.Stop();
            getbooksView = new BSGetBooksView();
            getbooksView.Loaded += new RoutedEventHandler(getbooksView_Loaded);
            getbooksView.AuthRetailUserEvent += new BSGetBooksView.ClickedEventHandler(getbooksView_AuthRetailUserEvent);
            Grid.SetColumn((UIElement)getbooksView, 1);
            BookShelfGrid.Children.Add(getbooksView);

        }



        void getbooksView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void time_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        void getbooksView_AuthRetailUserEvent(Dictionary<string, string> loginDetails)
        {
            // Only the username is logged and the password is masked; indexing requires a
            // "username" key, or the dictionary throws KeyNotFoundException.
            Console.WriteLine("Auth User::" + loginDetails["username"]);
            Console.WriteLine("Auth Pass::****");

        }

        internal void OpenCloseShelves()
        {
            try
            {
                // A positive width for column 0 means the shelves are showing, so this branch
                // hides them and gives their 200 pixels to the books panel.
                if (BookShelfGrid.ColumnDefinitions[0].Width.Value > 0)
                {

                    // For example, an ActualWidth of 800 becomes 1000, the inner list becomes 985
                    // and each item grid becomes 980.
                    double newwidhts = BsBooksView.BookPanel.ActualWidth + 200;
                    // Inner rows are resized only when the first thumbnail item is a
                    // BSBookListView, meaning the list layout is shown.
                    BSBookListView lview = ((BsBooksView.BookThumbPanel.Items.Count > 0) ? BsBooksView.BookThumbPanel.Items[0] : null) as BSBookListView;

                    GridLength grdlen = new GridLength(0);
                    BookShelfGrid.ColumnDefinitions[0].Width = grdlen;
                    BsBooksView.BookPanel.Width = newwidhts;
                    BsBooksView.BookThumbPanel.Width = newwidhts;
                    if (lview != null)
                    {
                        lview.Width = newwidhts;
                        lview.InnerListView.Width = newwidhts - 15;
                        for (int i = 0; i < lview.InnerListView.Items.Count; i++)
                        {
                            BSBookListItemView lgridview = lview.InnerListView.Items[i] as BSBookListItemView;
                            lgridview.itemGrid.Width = newwidhts - 20;
                            lgridview.UpdateLayout();
                        }
                    }


                    // Forces a synchronous layout pass so the new widths take effect at once.
                    this.UpdateLayout();
                }

                else if (BookShelfGrid.ColumnDefinitions[0].Width.Value == 0)
                {

                    double newwidht = 0;
                    // Restoring the shelves takes 200 pixels back, so 1000 returns to 800, with
                    // 785 for the list and 780 for each row.
                    newwidht = BsBooksView.BookPanel.ActualWidth - 200;
                    if (newwidht < 0)
                        newwidht = BsBooksView.GetBookPanel.ActualWidth - 200;

                    BSBookListView lview = ((BsBooksView.BookThumbPanel.Items.Count > 0) ? BsBooksView.BookThumbPanel.Items[0] : null) as BSBookListView;

                    GridLength grdlen = new GridLength(200);
                    BookShelfGrid.ColumnDefinitions[0].Width = grdlen;
                    BsBooksView.BookPanel.Width = newwidht;
                    BsBooksView.BookThumbPanel.Width = newwidht;
                    if (lview != null)
                    {
                        lview.Width = newwidht;

                        lview.InnerListView.Width = newwidht - 15;
                        for (int i = 0; i < lview.InnerListView.Items.Count; i++)
                        {
                            BSBookListItemView lgridview = lview.InnerListView.Items[i] as BSBookListItemView;
                            lgridview.itemGrid.Width = newwidht - 20;
                            lgridview.UpdateLayout();
                        }
                    }
                    this.UpdateLayout();
                }
            }
            catch
            {

            }
        }

        public void Downloading(string value, int per, string dams_id)
        {
            // Invoke blocks the calling download thread until the UI thread has applied the
            // progress, so updates reach the view in call order.
            this.Dispatcher.Invoke(new Action(() =>
            {
                BsBooksView.DownloadingUpdates(value, per, dams_id);
            }));
        }

        public void Downloaded(string value, string dams_id)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                BsBooksView.DownloadedUpdates(value, dams_id);
            }));
        }


        public void DownloadFailed(string value, string dams_id)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                BsBooksView.DownloadFailed(value, dams_id);
            }));
        }


        public void Queue(string value, string dams_id)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                BsBooksView.DownloadQueueUpdates(value, dams_id);
            }));
        }


        public void updateThumb(string dams_id, string thumbFile)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                BsBooksView.thumbCompleted(dams_id, thumbFile);
            }));
        }

        /// <summary>
        /// BeginInvoke only queues the switch, so the method returns before BooksView runs.
        /// </summary>
        public void BooksViews(string value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BsBooksView.BooksView(value);

            }), new object[] { });
        }

        public void BookListAdd()
        {
            // The header text is written directly on the calling thread, so this method must be
            // called from the UI thread, even though ListAddItem is queued for later.
            BsBooksView.tag.Text = OfflineModel.Instance.bookHeader;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BsBooksView.ListAddItem();

            }), new object[] { });
        }

        public void getBooksViews()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BsBooksView.getBooksScreen();

            }), new object[] { });
        }

        public void getBookPanelViews()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BsBooksView.getBookshelfScreen();
            }), new object[] { });
        }

        public void getBooksLoadingClose()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                BsBooksView.loadingClosed();
            }), new object[] { });
        }

        /// <summary>
        /// The call to LoadPagination is not marshalled, so callers must already be on the UI
        /// thread; the same holds for loadBookshelfWait.
        /// </summary>
        internal void loadPaginationView(bool val)
        {
            this.BsBooksView.LoadPagination(val);
        }

        internal void loadBookshelfWait(string Books)
        {
            BsBooksView.BookshelfWaiting(Books);
        }


        public static BSShelvesBookPanelView Instance
        {
            get
            {
                // A panel is created here only when none has been constructed yet; the constructor
                // stores itself, so creating one also fills the field.
                if (_instance == null)
                {
                    _instance = new BSShelvesBookPanelView();
                }

                return _instance;
            }
        }
    }
}

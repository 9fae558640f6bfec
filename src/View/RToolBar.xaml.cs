/*
 * Builds the reader's toolbar and turns its button clicks into events for the hosting view. The
 * constructor picks which buttons show from the book's layout and publisher settings, and in fixed
 * layout it listens for zoom changes to enable or disable the zoom buttons. rTollbar_Click
 * dispatches on the clicked button's Name, updates local button state and shared OfflineModel
 * reading state, then forwards the click through ToolBarClickedEvent. Full-screen changes also go
 * out as the bubbling FullScreen routed event. Leaving for the bookshelf, and closing the book
 * panel under one branding, first record insight models through ScholarInsightCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for RToolBar.xaml
    /// </summary>
    public partial class RToolBar : UserControl
    {
        /// <summary>
        /// All three delegates have the EventHandler shape, so listeners tell clicks apart by the
        /// sender, which is the original toolbar control.
        /// </summary>
        public delegate void ClickedEventHandler(object sender, EventArgs e);

        public delegate void BookmarkEventHandler(object sender, EventArgs e);

        public delegate void ZoomChangeEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Bubbles from the toolbar to its ancestors. The raisers put the wanted full-screen state
        /// in RoutedEventArgs.Source as a boxed bool (false from btnNormalScreen, the toggle's
        /// IsChecked from btnScreen), so handlers read Source rather than the sender.
        /// </summary>
        public static readonly RoutedEvent FullScreenEvent = EventManager.RegisterRoutedEvent("Fullscreen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RToolBar));
        /// <summary>
        /// Wrapper that lets code and XAML attach with += while the handlers are stored by the
        /// routed event system through AddHandler and RemoveHandler.
        /// </summary>
        public event RoutedEventHandler FullScreen
        {
            add { AddHandler(FullScreenEvent, value); }
            remove { RemoveHandler(FullScreenEvent, value); }
        }

        /// <summary>
        /// Holds the dictionary last passed to ModeChange.
        /// </summary>
        private System.Windows.ResourceDictionary resours;
        public event ClickedEventHandler ToolBarClickedEvent;
        public event BookmarkEventHandler BookmarkClickEvent;
        public event ZoomChangeEventHandler ZoomChangeEvent;
        public event EventHandler HandleVisibilityEvent;

        /// <summary>
        /// Reads the EPUBModel and OfflineModel singletons once, so they must describe the current
        /// book before the toolbar is created; later changes to those flags do not redo this
        /// layout.
        /// </summary>
        public RToolBar()
        {
            InitializeComponent();
            Console.WriteLine("Reader Toolbar....");
            // Print stays hidden in every layout.
            Print.Visibility = Visibility.Collapsed;
            // Fixed layout shows thumbnail and zoom controls and hides citation and search;
            // reflowable layout does the reverse. The audio panel is collapsed either way.
            if (WinOfflineReader.Model.EPUBModel.Instance.isFixLayout)
            {
                Citation.Visibility = Visibility.Collapsed;
                Search.Visibility = Visibility.Collapsed;
                Thumbnail.Visibility = Visibility.Visible;
                audiseePanel.Visibility = Visibility.Collapsed;
                zoomPanel.Visibility = Visibility.Visible;
                // Only fixed layout subscribes to zoom changes, so ZoomIn and ZoomOut enablement
                // is kept in step with the zoom value only there.
                Offline.epubView.zoomChangeEvent += new EpubView.zoomValueChanged(epubView_zoomChangeEvent);
            }
            else
            {
                Thumbnail.Visibility = Visibility.Collapsed;
                zoomPanel.Visibility = Visibility.Collapsed;
                audiseePanel.Visibility = Visibility.Collapsed;
                Citation.Visibility = Visibility.Visible;
                Search.Visibility = Visibility.Visible;
            }
            // This branding check runs after the layout choice, so it hides Citation even in
            // reflowable layout where it was just made visible.
            if (WinOfflineReader.Model.OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Valmera)
            {
                Citation.Visibility = Visibility.Collapsed;
            }
            if (WinOfflineReader.Model.OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                toggleBookmark.Visibility = Visibility.Visible;
            }
            else
            {
                toggleBookmark.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enables the zoom buttons from the shared zoom value: at 300 or above only ZoomOut works,
        /// at 25 or below only ZoomIn, otherwise both. For example 300 disables ZoomIn, 150 enables
        /// both, and 20 disables ZoomOut.
        /// </summary>
        void epubView_zoomChangeEvent()
        {
            Console.WriteLine("epubZoomValue :: " + WinOfflineReader.Model.EPUBModel.Instance.epubZoomValue.ToString());
            if (WinOfflineReader.Model.EPUBModel.Instance.epubZoomValue >= 300)
            {
                ZoomIn.IsEnabled = false;
                ZoomOut.IsEnabled = true;

            }
            else if (WinOfflineReader.Model.EPUBModel.Instance.epubZoomValue <= 25)
            {
                ZoomIn.IsEnabled = true;
                ZoomOut.IsEnabled = false;
            }
            else
            {
                ZoomIn.IsEnabled = true;
                ZoomOut.IsEnabled = true;
            }
        }

        /// <summary>
        /// Swaps the toolbar's styles by clearing every merged dictionary and adding res alone, so
        /// resources from an earlier call do not linger; entries placed directly in Resources are
        /// untouched.
        /// </summary>
        public void ModeChange(System.Windows.ResourceDictionary res)
        {
            resours = res;
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(res);
        }


        /// <summary>
        /// Shared Click handler that casts sender to Button and matches its Name, so it must only
        /// be wired to Buttons whose x:Name is one of the strings below. A name that matches
        /// nothing raises no event. Each handled branch forwards the original sender and args,
        /// letting the listener switch on the same name.
        /// </summary>
        public void rTollbar_Click(object sender, RoutedEventArgs e)
        {
            string name = (sender as Button).Name;
            if (name == "btnFullScreen")
            {
            }
            else if (name == "btnNormalScreen")
            {
                // Source carries false, telling FullScreen handlers to leave full screen; the
                // routed event goes out before the plain click event.
                this.RaiseEvent(new RoutedEventArgs(FullScreenEvent, false));
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "playAudio")
            {
                // Play and pause swap visibility so only one of them shows at a time.
                pauseAudio.Visibility = Visibility.Visible;
                playAudio.Visibility = Visibility.Collapsed;
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "pauseAudio")
            {
                pauseAudio.Visibility = Visibility.Collapsed;
                playAudio.Visibility = Visibility.Visible;
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "stopAudio")
            {
                // Stopping resets to the play button, the same state pause leaves behind.
                pauseAudio.Visibility = Visibility.Collapsed;
                playAudio.Visibility = Visibility.Visible;
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "ZoomIn")
            {
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "ZoomOut")
            {
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "Thumbnail")
            {
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }
            else if (name == "BacktoBookshelf" || name == "BookPanel" || name == "Bookmark" || name == "BookPanelOpened" || 
                name == "Print" || name == "Settings" || name == "Search" || name == "Citation")
            {
                // The two book panel buttons replace each other: clicking BookPanelOpened shows
                // BookPanel, clicking BookPanel shows BookPanelOpened.
                if (name == "BookPanelOpened")
                {
                    bookPanelStyleChange(true);
                }
                else if (name == "BookPanel")
                {
                    bookPanelStyleChange(false);
                }
                
                if (name == "BacktoBookshelf")
                {
                    // A borderless window means full screen is on, so the border and resizing are
                    // restored before leaving the reader.
                    if (Application.Current.MainWindow.WindowStyle == WindowStyle.None)
                    {
                        Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                        Application.Current.MainWindow.ResizeMode = ResizeMode.CanResize;
                    }
                    // Fixed layout clears only EpubView's image directory; reflowable layout
                    // clears both EpubSPView's and EpubView's.
                    if (WinOfflineReader.Model.EPUBModel.Instance.isFixLayout)
                    {
                        EpubView.DeleteImageDirectory();
                    }
                    else
                    {
                        EpubSPView.DeleteImageDirectory();
                        EpubView.DeleteImageDirectory();
                    }

                    // Resets the shared reading state (history emptied, page offset back to 1,
                    // search text emptied, search-cleared flag off) so the next opened book starts
                    // from a clean state.
                    WinOfflineReader.Model.OfflineModel.Instance.epubHistory.Clear();
                    WinOfflineReader.Model.OfflineModel.Instance.EPubPageOffset = 1;
                    WinOfflineReader.Model.OfflineModel.Instance.currentSearch = "";
                    WinOfflineReader.Model.OfflineModel.Instance.searchCleared = false;
                    // Under this branding three insight records are written in order: back to
                    // bookshelf, last read location, last page click.
                    if (WinOfflineReader.Model.OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        BacktoBookshelfInsightCall();
                        LastreadInsightCall();
                        LastPageclickInsightCall();
                    }
                }
                // The listener is told last, after the window, image folders and model state have
                // been reset.
                if (ToolBarClickedEvent != null)
                {
                    ToolBarClickedEvent(sender, e);
                }
            }

        }

        /// <summary>
        /// Toggles which of the two book panel buttons is visible: true shows BookPanel, false
        /// shows BookPanelOpened and, under one branding, records a table-of-contents click insight
        /// whose page comes from OfflineModel.gotoPage.
        /// </summary>
        public void bookPanelStyleChange(bool val)
        {

            if (val)
            {
                BookPanelOpened.Visibility = Visibility.Collapsed;
                this.BookPanel.Visibility = Visibility.Visible;
            }
            else
            {
                this.BookPanel.Visibility = Visibility.Collapsed;
                BookPanelOpened.Visibility = Visibility.Visible;
                Console.WriteLine("TOCLISTCLICK::: ");
                if (WinOfflineReader.Model.OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {

                    //Scholar Insights TOCLISTCLICK Event
                    WinOfflineReader.Model.ScholarInsightModel dataModel = new WinOfflineReader.Model.ScholarInsightModel();
                    dataModel.DamsId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id;
                    dataModel.UserId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.user_id;
                    dataModel.SiteId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id;
                    dataModel.FileFormat = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.fileformat;
                    dataModel.Event_type = WinOfflineReader.Enum.ScholarInsightType.TOCLISTCLICK.Value;
                    dataModel.EventTime = WinOfflineReader.Utils.DateConversion.Instance.Millis;

                    // Finds the open book on the shelf by dams_id, compared as a string, and
                    // site_id; the fields read from bookObj below rely on such an entry existing.
                    WinOfflineReader.Model.BSBookModel bookObj = WinOfflineReader.ViewModel.BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id);
                    string isbn = "";
                    // isbn starts empty, so this condition holds and the shelf entry's ISBN13 is
                    // the value used.
                    if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = bookObj.ISBN13.ToString();

                    dataModel.Isbn = isbn;
                    dataModel.TenantId = WinOfflineReader.Model.OfflineModel.Instance.TenantId;
                    dataModel.Insight_SiteId = WinOfflineReader.Model.OfflineModel.Instance.pub_SiteId;
                    dataModel.PublishDate = bookObj.published_date_str;
                    dataModel.InstitutionId = bookObj.institution_id;
                    // The user type comes from the first account, so at least one account must be
                    // loaded.
                    dataModel.UserType = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.Accounts[0].usertype;
                    dataModel.ChapterTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
                    // Chapter and section titles both carry the book title.
                    dataModel.SectitonTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
                    dataModel.PageNumber = WinOfflineReader.Model.OfflineModel.Instance.gotoPage.ToString();
                    dataModel.MetricType = WinOfflineReader.Enum.ScholarInsightType.ITEMREQUEST.Value;
                    dataModel.SearchKeyword = "";
                    dataModel.AppUUID = WinOfflineReader.ViewModel.ReaderViewModel.Instance.encryptKey;
                    dataModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
                    dataModel.ChapterCount = "0";

                    WinOfflineReader.Commands.ScholarInsightCommand cmd = new WinOfflineReader.Commands.ScholarInsightCommand();
                    cmd.DataModel = dataModel;
                    cmd.SetOfflineInsight(dataModel);
                }


            }
        }

        /// <summary>
        /// When the search box loses focus, the reader's citation, settings and thumbnail flags are
        /// set and the host is asked through HandleVisibilityEvent to reapply panel visibility.
        /// </summary>
        private void Search_LostFocus(object sender, RoutedEventArgs e)
        {
            ReaderView.isCitationShown = true;
            ReaderView.isSettingsShown = true;
            ReaderView.isThumbpanelShown = true;
            if (HandleVisibilityEvent != null)
            {
                HandleVisibilityEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Listeners see the new selection first; then a selected item whose Tag reads "3.0"
        /// disables ZoomIn. Other selections leave both buttons as they were. The selected item
        /// must be a ComboBoxItem with a Tag.
        /// </summary>
        private void zoomCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ZoomChangeEvent != null)
            {
                ZoomChangeEvent(sender, e);
            }
            ComboBoxItem item = (sender as ComboBox).SelectedItem as ComboBoxItem;
            if (item.Tag.ToString() == "3.0")
            {
                ZoomIn.IsEnabled = false;
                ZoomOut.IsEnabled = true;
            }
        }

        /// <summary>
        /// Forwards the toggle's click; the listener reads the checked state from the sender.
        /// </summary>
        private void toggleBookmark_Click(object sender, RoutedEventArgs e)
        {
            if (BookmarkClickEvent != null)
            {
                BookmarkClickEvent(sender, e);
            }
        }

        /// <summary>
        /// Sets the screen reader name from the checked state when focus arrives, so the current
        /// bookmark state is announced. IsChecked.Value requires the toggle not to be
        /// indeterminate.
        /// </summary>
        void toggleBookmark_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (toggleBookmark.IsChecked.Value) toggleBookmark.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.instance.EpubReader_Bookmarked);
            else toggleBookmark.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.instance.EpubReader_Bookmark);
        }

        /// <summary>
        /// Marks the citation, search, settings and thumbnail panels as shown, then raises
        /// FullScreen with the toggle's checked state in Source before notifying
        /// ToolBarClickedEvent. The sender must be a ToggleButton.
        /// </summary>
        private void btnScreen_Click(object sender, RoutedEventArgs e)
        {
            ReaderView.isCitationShown = true;
            ReaderView.isSearchShown = true;
            ReaderView.isSettingsShown = true;
            ReaderView.isThumbpanelShown = true;
            this.RaiseEvent(new RoutedEventArgs(FullScreenEvent, (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value));
            if (ToolBarClickedEvent != null)
            {
                ToolBarClickedEvent(sender, e);
            }
        }

        /// <summary>
        /// Names the toggle for screen readers by the action it will take: checked announces the
        /// normal-screen name, unchecked the full-screen name.
        /// </summary>
        void btnScreen_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (btnScreen.IsChecked.Value) btnScreen.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.instance.EpubReader_Normalscreen);
            else btnScreen.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.instance.EpubReader_Fullscreen);
        }

        /// <summary>
        /// Escape unchecks the bookmark toggle. Setting IsChecked in code raises no Click, so
        /// BookmarkClickEvent is not raised here.
        /// </summary>
        private void OnToggleBookMarkKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                toggleBookmark.IsChecked = false;
            }
        }

        /// <summary>
        /// Builds and stores a back-to-bookshelf insight for the open book from the reader, shelf,
        /// account and session singletons.
        /// </summary>
        private void BacktoBookshelfInsightCall()
        {
            //Scholar Insights btBookshelf Event
            WinOfflineReader.Model.ScholarInsightModel dataModel = new WinOfflineReader.Model.ScholarInsightModel();
            dataModel.DamsId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = WinOfflineReader.Enum.ScholarInsightType.BACKTOBOOKSHELF.Value;
            dataModel.EventTime = WinOfflineReader.Utils.DateConversion.Instance.Millis;

            WinOfflineReader.Model.BSBookModel bookObj = WinOfflineReader.ViewModel.BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = bookObj.ISBN13.ToString();

            dataModel.Isbn = isbn;
            dataModel.TenantId = WinOfflineReader.Model.OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = WinOfflineReader.Model.OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = bookObj.published_date_str;
            dataModel.InstitutionId = bookObj.institution_id;
            dataModel.UserType = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.Accounts[0].usertype;
            dataModel.ChapterTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            // Turns the zero-based currPageIndex into a one-based page string, for example index 4
            // gives "5".
            dataModel.PageNumber = (WinOfflineReader.ViewModel.ReaderViewModel.Instance.currPageIndex + 1).ToString();
            dataModel.MetricType = WinOfflineReader.Enum.ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = WinOfflineReader.ViewModel.ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";

            // The model is both assigned to DataModel and passed to SetOfflineInsight.
            WinOfflineReader.Commands.ScholarInsightCommand cmd = new WinOfflineReader.Commands.ScholarInsightCommand();
            cmd.DataModel = dataModel;
            cmd.SetOfflineInsight(dataModel);
        }

        /// <summary>
        /// Same record as BacktoBookshelfInsightCall except for the last-read-location event type
        /// and a fixed page number of "0".
        /// </summary>
        private void LastreadInsightCall()
        {
            //Scholar Insights Lastread Event
            WinOfflineReader.Model.ScholarInsightModel dataModel = new WinOfflineReader.Model.ScholarInsightModel();
            dataModel.DamsId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = WinOfflineReader.Enum.ScholarInsightType.LASTREADLOCATION.Value;
            dataModel.EventTime = WinOfflineReader.Utils.DateConversion.Instance.Millis;

            WinOfflineReader.Model.BSBookModel bookObj = WinOfflineReader.ViewModel.BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = bookObj.ISBN13.ToString();

            dataModel.Isbn = isbn;
            dataModel.TenantId = WinOfflineReader.Model.OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = WinOfflineReader.Model.OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = bookObj.published_date_str;
            dataModel.InstitutionId = bookObj.institution_id;
            dataModel.UserType = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.Accounts[0].usertype;
            dataModel.ChapterTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            dataModel.PageNumber = "0";
            dataModel.MetricType = WinOfflineReader.Enum.ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = WinOfflineReader.ViewModel.ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";

            WinOfflineReader.Commands.ScholarInsightCommand cmd = new WinOfflineReader.Commands.ScholarInsightCommand();
            cmd.DataModel = dataModel;
            cmd.SetOfflineInsight(dataModel);

        }

        /// <summary>
        /// Same record again, with the last-page-click event type and page number "0".
        /// </summary>
        private void LastPageclickInsightCall()
        {
            //Scholar Insights LastPageclick Event
            WinOfflineReader.Model.ScholarInsightModel dataModel = new WinOfflineReader.Model.ScholarInsightModel();
            dataModel.DamsId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = WinOfflineReader.Enum.ScholarInsightType.LASTPAGECLICK.Value;
            dataModel.EventTime = WinOfflineReader.Utils.DateConversion.Instance.Millis;

            WinOfflineReader.Model.BSBookModel bookObj = WinOfflineReader.ViewModel.BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.site_id);
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn)) isbn = bookObj.ISBN13.ToString();

            dataModel.Isbn = isbn;
            dataModel.TenantId = WinOfflineReader.Model.OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = WinOfflineReader.Model.OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = bookObj.published_date_str;
            dataModel.InstitutionId = bookObj.institution_id;
            dataModel.UserType = WinOfflineReader.ViewModel.BookShelfViewModel.Instance.Accounts[0].usertype;
            dataModel.ChapterTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = WinOfflineReader.ViewModel.ReaderViewModel.Instance.Book.title;
            dataModel.PageNumber = "0";
            dataModel.MetricType = WinOfflineReader.Enum.ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = WinOfflineReader.ViewModel.ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";

            WinOfflineReader.Commands.ScholarInsightCommand cmd = new WinOfflineReader.Commands.ScholarInsightCommand();
            cmd.DataModel = dataModel;
            cmd.SetOfflineInsight(dataModel);

        }
    }

}

/*
 * Lists a video book's media items under subsection headers, plays the selected one, and shows
 * each item's download state in its row. Items that are not downloaded stream through an embedded
 * Gecko browser page that is driven by script calls and posts messages back. Downloaded items are
 * decrypted into a random temporary directory and played by the WPF MediaElement, with a 1 ms
 * DispatcherTimer updating the time labels, the slider and the subtitle text from parsed SRT cues.
 * Row buttons raise routed events that update the row and hand the item to the shared download
 * manager, whose progress, completion, stop and failure events come back here and rewrite the
 * matching row. loadBrowser must run first to build VideoBook and fill the disc selector; choosing
 * a disc calls SwitchDisc, which rebuilds the list through loadMedia, and each selection change
 * loads the item through toPlayer. Many handlers share selecteditem, the sequence counters,
 * randomDir and the fullscreen flag.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using WinOfflineReader.Services;
using WinOfflineReader.Model;
using System.Text;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Threading;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Gecko;
using Gecko.Events;
using mshtml;
using WinOfflineReader.Managers;
using System.Windows.Forms.Integration;
using SubtitlesParser.Classes.Parsers;
using SubtitlesParser.Classes;


namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for ePubMediaView.xaml
    /// </summary>
    public partial class ePubMediaView : UserControl
    {


        /// <summary>
        /// Flattened playlist in display order: one model per header row and one per media row.
        /// Each model's listindex equals its position here, which StopDownload uses to replace an
        /// entry in place and Search_TextChanged uses to find a header by position.
        /// </summary>
        private ObservableCollection<WinOfflineReader.Model.ePubMediaModel> _ListCollection = new ObservableCollection<WinOfflineReader.Model.ePubMediaModel>();
        private ObservableCollection<WinOfflineReader.Model.ePubMediaModel> ListCollection
        {
            get
            {
                return this._ListCollection;
            }
            set
            {
                this._ListCollection = value;
            }
        }
        /// <summary>
        /// Bookshelf view that UserControl_Loaded disables while this view is active and that the
        /// back action re-enables and refocuses; it must be set before either runs.
        /// </summary>
        private BookshelfView bsRef = null;
        public BookshelfView BookShelfRef { get { return bsRef; } set { bsRef = value; } }
        /// <summary>
        /// True between fullScreen_MouseLeftButtonDown and NormalScreen_MouseLeftButtonDown; while
        /// set, SetMediaGridHeight does nothing, mouse moves reveal the control bar, and subtitles
        /// are offset for the larger layout.
        /// </summary>
        bool myIsWindowsMaximizedState = false;
        /// <summary>
        /// Number of subtitle files to fetch for the selected item and the 1-based index of the one
        /// being fetched; DownloadSRTCompleted advances currentSrt until it passes srtcount.
        /// </summary>
        int srtcount = 1;
        int currentSrt = 1;

        /// <summary>
        /// Set while the search box rebuilds the rows, so the SelectionChanged raised by clearing
        /// the rows is swallowed once instead of loading a video.
        /// </summary>
        bool searching = false;


        public static readonly RoutedEvent FullScreenEvent =
        EventManager.RegisterRoutedEvent("Fullscreen", RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(ePubMediaView));

        /// <summary>
        /// Raised by the back action with the click's sender and arguments; it is invoked directly,
        /// so a subscriber must be attached before the user can go back.
        /// </summary>
        public delegate void ReaderEventHandler(object sender, EventArgs e);
        public event ReaderEventHandler ReaderEvent;

        private bool backClicked = false;
        /// <summary>
        /// 1-based index into selecteditem.media for items split into several parts; code reads
        /// media[currentSequence - 1], so 1 means the first part.
        /// </summary>
        private int sequenceCount = 1;
        private int currentSequence = 1;

        /// <summary>
        /// Path of the current subtitle file: the parent of the thumbnail's folder joined with a
        /// media entry's mediasrtURL. Play_MouseLeftButtonDown tests it with File.Exists, and
        /// srtParsing reads it.
        /// </summary>
        private string srtFile;

        /// <summary>
        /// Parsed subtitle cues for the current media; null when parsing failed, which VideoPlaying
        /// treats the same as an empty list and hides the CC toggle.
        /// </summary>
        private List<SubtitleItem> _srtData = null;
        private List<SubtitleItem> srtData  {
            get { return _srtData; }
            set { _srtData = value; }
        }

        /// <summary>
        /// Ticks VideoPlaying every millisecond (as often as the dispatcher allows); started in
        /// Media_MediaOpened and stopped by StopMedia or when playback reaches the end.
        /// </summary>
        private DispatcherTimer PlayTimer = null;
        /// <summary>
        /// Timer that PopupTiming stops before closing the alert popup.
        /// </summary>
        private DispatcherTimer popupTimer = null;

        /// <summary>
        /// Id of the video the current media state marks as selected; loadMedia uses it to choose
        /// the row to select after rebuilding.
        /// </summary>
        private string selectedID = "";
        private bool val = false;
        /// <summary>
        /// Time the MediaElement opened its source, set in Media_MediaOpened.
        /// </summary>
        private DateTime TimerStart;
        /// <summary>
        /// Start of the current buffering stall; Media_BufferingEnded subtracts it from the current
        /// time and adds the result to buffTime.
        /// </summary>
        private DateTime buffStart;

        /// <summary>
        /// Last playback position seen by VideoPlaying, in milliseconds. Zero means playback has
        /// not started, which Play_MouseLeftButtonDown uses to choose a fresh start over a resume
        /// and the buffering handlers use to skip timing.
        /// </summary>
        private double playtime = 0;
        private double buffTime = 0;
        /// <summary>
        /// Natural duration in milliseconds, set in Media_MediaOpened. VideoPlaying treats a
        /// position at or past it as the end; when the duration is unknown it stays 0, so the first
        /// tick takes the end-of-media branch.
        /// </summary>
        private double duration = 0;
        private double _sliderWidth = 0;

        /// <summary>
        /// Model of the selected media row, set in InnerListView_SelectionChanged; toPlayer, the
        /// delete and replay handlers dereference it, so they expect a row to have been selected
        /// first.
        /// </summary>
        public ePubMediaModel selecteditem;

        /// <summary>
        /// Media grid height saved on entering fullscreen; SetMediaGridHeight uses it once after
        /// leaving fullscreen and then clears it, so later resizes compute the height from the
        /// window again.
        /// </summary>
        private double? LastHeight;

        /// <summary>
        /// Setter acts only when the value changes. It hides the CC toggle until VideoPlaying finds
        /// cues; for a remote source it shows a toast when offline or starts the progress ring,
        /// which Media_MediaOpened or Media_BufferingEnded stop; a local file stops the ring at
        /// once. A null source only hides the toggle.
        /// </summary>
        public Uri MediaSource
        {
            get { return Media.Source; }
            set
            {
                if (Media.Source != value)
                {
                    Media.Source = value;
                    ToggoleCC.Visibility = Visibility.Hidden;
                    if (Media.Source != null && Media.Source.IsFile == false)
                    {
                        if (!RESTService.Instance.IsInternetAvailable(""))
                        {
                            Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                        }
                        else
                        {
                            progressRing.IsActive = true;
                        }

                    }
                    else if (Media.Source != null && Media.Source.IsFile == true)
                    {
                        progressRing.IsActive = false;
                    }
                }

            }
        }

        /// <summary>
        /// Shows remaining time with a "- " prefix. Input is "hh:mm:ss" and null becomes
        /// "00:00:00". When the hour part is "00" the value is parsed as a time of day and shown as
        /// mm:ss, so "00:04:05" shows "- 04:05"; otherwise the text is kept, so "01:04:05" shows "-
        /// 01:04:05".
        /// </summary>
        public string PlayTimeText
        {
            get { return PlayTime.Text; }
            set
            {
                if (value == null)
                {
                    value = "00:00:00";
                }
                var total = value.Split(':');
                if (total[0] == "00")
                {
                    PlayTime.Text = "- " + Convert.ToDateTime(value).ToString("mm\\:ss");
                }
                else
                {
                    PlayTime.Text = "- " + value.ToString();
                }
            }
        }

        /// <summary>
        /// Elapsed time, formatted like PlayTimeText but without the prefix: "00:01:05" shows
        /// "01:05", and null shows "00:00".
        /// </summary>
        public string TxtElapsedTimeText
        {
            get { return TxtElapsedTime.Text; }
            set
            {
                if (value == null)
                {
                    value = "00:00:00";
                }
                var total = value.Split(':');
                if (total[0] == "00")
                {
                    TxtElapsedTime.Text = Convert.ToDateTime(value).ToString("mm\\:ss");
                }
                else
                {
                    TxtElapsedTime.Text = value.ToString();
                }
            }
        }
        /// <summary>
        /// Showing the replay button also shows the "click or tap" hint, resets the button's margin
        /// and hides the MediaElement. Hiding it collapses only the hint; the MediaElement stays
        /// hidden until toPlayer or the replay handler makes it visible again.
        /// </summary>
        public Visibility ReplayButtonVisiblity
        {
            get { return replayButton.Visibility; }
            set
            {
                replayButton.Visibility = value;
                if (replayButton.Visibility == Visibility.Visible)
                {
                    txtclickortap.Visibility = Visibility.Visible;
                    replayButton.Margin = new Thickness(0, 0, 0, 0);
                    Media.Visibility = Visibility.Hidden;
                    txtclickortap.Text = Properties.Resources.Click_or_tap_Replay_to_continue;
                }
                else
                {
                    txtclickortap.Visibility = Visibility.Collapsed;

                }
            }
        }

        public double SliderWidth
        {
            get { return slider.Width; }
            set { }
        }

        /// <summary>
        /// Wires the view. Several handlers are attached to Application.Current.MainWindow, so that
        /// window must exist when the view is built; the back action detaches the mouse and key
        /// handlers.
        /// </summary>
        public ePubMediaView()
        {
            InitializeComponent();

            MediaControlBorder.SizeChanged += MediaControlBorder_SizeChanged;

            PlayTimer = new DispatcherTimer();
            // One-millisecond interval, so VideoPlaying runs as fast as the dispatcher can
            // schedule it.
            PlayTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
            PlayTimer.Tick += VideoPlaying;

            // Subtitles start enabled, so the first HTML player page is told showHideSubtitles(1)
            // when its document completes.
            SubTitleEnabled = true;

            togglePlayBtn.IsChecked = false;

            // MediaLoaded subscribes to the download manager's events each time the control is
            // loaded.
            this.Loaded += MediaLoaded;

            Application.Current.MainWindow.MouseMove += ePubMediaView_MouseMove;
            Application.Current.MainWindow.KeyUp += ePubMediaView_KeyUp;
            Application.Current.MainWindow.SizeChanged += WindowResized;

            setTheme();

            // Item views raise these bubbling events with the row's ePubMediaModel as
            // OriginalSource, which each handler reads back.
            this.AddHandler(ePubMediaItemView.DownloadVideoEvent, new RoutedEventHandler(DownloadVideo));
            this.AddHandler(ePubMediaItemView.StopDownloadEvent, new RoutedEventHandler(StopDownload));
            this.AddHandler(ePubMediaItemView.DeleteVideoEvent, new RoutedEventHandler(DeleteVideo));
            this.AddHandler(ePubMediaItemView.ItemSelectionEvent, new RoutedEventHandler(ItemSelection));

            // The manager reports which item to show as downloading again when the network
            // returns; NetworkAddressChanged is raised off the UI thread, so
            // AddressChangedCallback marshals its work to the dispatcher.
            DownloadVedioManager.downloadManager.YesNetworkChangedEvent += new DownloadMediaManager.YesNetworkChanged(downloadManager_YesNetworkChangedEvent);
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(AddressChangedCallback);

        }


        /// <summary>
        /// Recalculates the media height only when at least 50 ms passed since the previous resize
        /// event. LastResizeEvent is updated on every event, so the gap between events counts:
        /// events at 0, 30 and 60 ms only run at 0 (if that event came 50 ms or more after the last
        /// one), because 30 and 60 each follow a 30 ms gap.
        /// </summary>
        void WindowResized(object sender, SizeChangedEventArgs e)
        {

            var now = DateTime.UtcNow;
            if (now.Subtract(LastResizeEvent).TotalMilliseconds >= 50)
            {
                SetMediaGridHeight();
            }
            LastResizeEvent = now;
        }

        /// <summary>
        /// Sizes the media area to the window outside fullscreen. A height saved by
        /// fullScreen_MouseLeftButtonDown is used once; otherwise the height is computed inside
        /// BeginInvoke, after pending layout has updated the ActualHeight values it reads.
        /// </summary>
        private void SetMediaGridHeight()
        {
            if (myIsWindowsMaximizedState) return;

            // LastHeight is copied and cleared before the deferred work is queued, so a second
            // resize before it runs computes a fresh height.
            double? height = null;
            if (LastHeight.HasValue)
            {
                height = LastHeight.Value;
                LastHeight = null;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!height.HasValue)
                {
                    // Window height minus toolbar, content border and a 40 px margin; with the
                    // native player the control bar is subtracted too. Window 900, toolbar 114,
                    // border 60, control bar 50 gives 686 for the browser player or 636 for the
                    // MediaElement.
                    height = Application.Current.MainWindow.ActualHeight - toolbarRow.ActualHeight - ContentGridBorder.ActualHeight - 40;
                    if (HTMLPlayerGrid.Visibility != Visibility.Visible)
                    {
                        height = height - MediaControlBorder.ActualHeight;
                    }
                }
                mediaGrid.Height = height.Value;
                // The browser player fills the grid width and sits 40 px shorter than the media
                // grid (646 in the example above); the screenshot image is sized to match so
                // swapping between them does not shift the layout.
                if (HTMLPlayerGrid.Visibility == Visibility.Visible)
                {
                    HTMLPlayerGrid.Width = mediaGrid.Width;
                    HTMLPlayerGrid.Height = height.Value - 40;
                    HTMLPlayerImage.Width = HTMLPlayerGrid.Width;
                    HTMLPlayerImage.Height = HTMLPlayerGrid.Height;
                }
            }));
        }

        /// <summary>
        /// Item the download manager last reported on a network change. It is static, so it is
        /// shared by every instance of the view; loadMedia consumes it to show that paused item as
        /// downloading once.
        /// </summary>
        static ePubMediaModel currentPuasedDownloading = null;
        /// <summary>
        /// Walks the rows after a network change. The row for x, when the network is available,
        /// gets the downloading look and status; rows already downloaded get the completed look.
        /// Any error on a row returns from the whole method, and a null x skips the walk.
        /// </summary>
        void downloadManager_YesNetworkChangedEvent(ePubMediaModel x, bool isnetWorkAvailable)
        {

            currentPuasedDownloading = x;
            if (x != null)
            {

                int count = 0;

                try
                {
                    bool val = false;
                    for (int i = 0; i < InnerListView.Items.Count; i++)
                    {
                        try
                        {
                            ePubMediaItemView item = InnerListView.Items[i] as ePubMediaItemView;
                            ePubMediaModel mItem = item.DataContext as ePubMediaModel;
                            if (mItem != null)
                            {
                                if (mItem.isHeader == false)
                                {
                                    if (mItem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value) count++;

                                    if (mItem.id == x.id && isnetWorkAvailable)
                                    {
                                        // Setting DataContext to null and back to the same model
                                        // makes the row's bindings read the changed values again.
                                        mItem.status = BookDownloadStatus.DOWNLOADING.Value;

                                        item.downloading.Visibility = Visibility.Visible;
                                        item.status.Visibility = Visibility.Visible;
                                        item.status.Text = Properties.Resources.Downloading.ToUpper();
                                        item.waiting.Visibility = Visibility.Collapsed;
                                        item.delete.Visibility = Visibility.Collapsed;
                                        item.download.Visibility = Visibility.Collapsed;
                                        item.resume.Visibility = Visibility.Collapsed;
                                        item.progressRing.Visibility = Visibility.Visible;
                                        item.DataContext = null;
                                        item.DataContext = mItem;
                                        count++;

                                    }
                                    else if (mItem.downloadStatus == ePubMediaDownloadTypes.normal.Value || mItem.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                                    {
                                        val = true;
                                    }
                                    else if (mItem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                                    {
                                        mItem.status = BookDownloadStatus.DOWNLOAD_COMPLETE.Value;
                                        item.delete.Visibility = Visibility.Visible;
                                        item.status.Text = Properties.Resources.Downloading.ToUpper();
                                        item.waiting.Visibility = Visibility.Collapsed;
                                        item.download.Visibility = Visibility.Collapsed;
                                        item.resume.Visibility = Visibility.Collapsed;
                                        item.progressRing.Visibility = Visibility.Collapsed;
                                        item.downloading.Visibility = Visibility.Collapsed;
                                        item.status.Visibility = Visibility.Collapsed;
                                        item.DataContext = null;
                                        item.DataContext = mItem;
                                        count++;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            return;
                        }


                    }

                }
                catch (Exception ee)
                {
                    Console.WriteLine("Message :-43-: " + ee.ToString());
                }
            }
        }


        /// <summary>
        /// Handles key-up on the main window once the player has been loaded. Space sets the play
        /// toggle on after a pause and off otherwise; Escape leaves fullscreen through
        /// toNormalScreen.
        /// </summary>
        void ePubMediaView_KeyUp(object sender, KeyEventArgs e)
        {
            IInputElement focused = FocusManager.GetFocusedElement(this);
            IInputElement keyboardFocus = Keyboard.FocusedElement;
            System.Console.WriteLine(focused + " ******* " + keyboardFocus);
            if (e.Key == Key.Space && playerLoadedOnScreen)
            {
                if (pauseClicked)
                {
                    togglePlayBtn.IsChecked = true;
                }
                else if (!pauseClicked)
                {
                    togglePlayBtn.IsChecked = false;
                }
            }
            if (e.Key == Key.Escape && playerLoadedOnScreen)
            {
                toNormalScreen();
            }
        }
        /// <summary>
        /// In fullscreen with the native player, a mouse move shows a hidden control bar and starts
        /// a 3 second timer whose tick hides it again. Removing the handler before adding it keeps
        /// exactly one subscription however often the mouse moves.
        /// </summary>
        void ePubMediaView_MouseMove(object sender, MouseEventArgs e)
        {
            if (myIsWindowsMaximizedState && HTMLPlayerGrid.Visibility != Visibility.Visible && MediaControlBorder.Visibility != Visibility.Visible && replayButton.Visibility != Visibility.Visible)
            {
                timerforSlider.Interval = new TimeSpan(0, 0, 0, 3);
                MediaControlBorder.Visibility = Visibility.Visible;
                MediaControlBorder.Opacity = 1;
                timerforSlider.Tick -= new EventHandler(timerforSlider_Tick);
                timerforSlider.Tick += new EventHandler(timerforSlider_Tick);
                timerforSlider.Start();
            }
        }


        /// <summary>
        /// MediaItemDownloadStopped
        /// </summary>
        void StopDownload(object sender, RoutedEventArgs e)
        {
            ePubMediaModel item;
            try
            {
                ePubMediaModel data = e.OriginalSource as ePubMediaModel;
                ePubMediaModel item_ = ListCollection.FirstOrDefault(x => x.id.Equals(data.id));
                ListCollection.RemoveAt(item_.listindex);
                data.listindex = item_.listindex;
                data.title = item_.title;
                data.isHeader = item_.isHeader;
                ListCollection.Insert(item_.listindex, data);
                item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(data.id));
                item = data;
                var itemTodel = ePubMediaViewModel.Instance.VdeoDownloadList.FirstOrDefault(x => x.id.Equals(data.id));
                if (itemTodel != null) ePubMediaViewModel.Instance.VdeoDownloadList.Remove(itemTodel);
                var itemTodelQue = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id.Equals(data.id));
                if (itemTodelQue != null) ePubMediaViewModel.Instance.VideoQueueList.Remove(itemTodelQue);

                WinOfflineReader.Managers.DownloadVedioManager.downloadManager.stop(data.id);
                allDownloadedcheck();
            }
            catch (Exception exception)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaItemDownloadCompleted ,message="+exception.Message
                            });
                }
                catch (Exception exception1) { }
            }
        }

     

        /// <summary>
        /// Starts a download only for a row whose model status is normal. With nothing in the
        /// download list the row shows Downloading at once; otherwise it shows Waiting. In both
        /// cases the model becomes downloading at 0 percent and is queued with the manager. Rows in
        /// any other state are left alone.
        /// </summary>
        void DownloadVideo(object sender, RoutedEventArgs e)
        {
            ePubMediaModel data = e.OriginalSource as ePubMediaModel;


            try
            {
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView item = null;

                    item = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel Nitem = null;
                    Nitem = item.DataContext as ePubMediaModel;
                    if (Nitem != null)
                    {
                        if (Nitem.id == data.id)
                        {
                            if (data.downloadStatus == ePubMediaDownloadTypes.normal.Value)
                            {
                                if (ePubMediaViewModel.Instance.VdeoDownloadList.Count == 0)
                                {
                                    data.status = BookDownloadStatus.DOWNLOADING.Value;
                                    item.downloading.Visibility = Visibility.Visible;
                                    item.status.Visibility = Visibility.Visible;
                                    item.status.Text = Properties.Resources.Downloading.ToUpper();
                                    item.waiting.Visibility = Visibility.Collapsed;
                                    item.delete.Visibility = Visibility.Collapsed;
                                    item.download.Visibility = Visibility.Collapsed;
                                    item.resume.Visibility = Visibility.Collapsed;
                                    item.progressRing.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    data.status = BookDownloadStatus.WAITING.Value;
                                    item.status.Text = Properties.Resources.Waiting.ToUpper();
                                    item.status.Visibility = Visibility.Visible;
                                    item.waiting.Visibility = Visibility.Visible;
                                    item.download.Visibility = Visibility.Collapsed;
                                    item.downloading.Visibility = Visibility.Collapsed;
                                    item.resume.Visibility = Visibility.Collapsed;
                                    item.delete.Visibility = Visibility.Collapsed;
                                    item.progressRing.Visibility = Visibility.Collapsed;
                                }
                                data.downloadStatus = ePubMediaDownloadTypes.downloading.Value;
                                data.downloadPer = 0;
                                item.DataContext = null;
                                // The row is given its model again and re-laid out before the
                                // manager is told, so the row shows its new state before any
                                // progress event arrives.
                                DataCollection<PieControls.PieSegment> sl = new DataCollection<PieControls.PieSegment>();
                                item.DataContext = data;
                                item.UpdateLayout();
                                WinOfflineReader.Managers.DownloadVedioManager.downloadManager.addQueue(data);
                                break;
                            }
                        }
                    }
                }
                allDownloadedcheck();
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=Download ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Only opens the delete confirmation: it shows the title, stores the model in delete.Tag
        /// for delete_MouseLeftButtonDown, and pauses playback. Windows Forms content hosted in WPF
        /// draws over WPF elements, so in browser mode the live player is swapped for a screenshot
        /// while the panel is open.
        /// </summary>
        void DeleteVideo(object sender, RoutedEventArgs e)
        {

            try
            {
                ePubMediaModel data = e.OriginalSource as ePubMediaModel;
                title.Text = data.title.Trim();
                delete.Tag = data;

                pause_MouseLeftButtonDown(null, null);
                if (HTMLPlayerGrid.Visibility == Visibility.Visible)
                {
                    playerCreateImageFrame();
                }
                deleteBorder.Visibility = System.Windows.Visibility.Visible;
                deleteingVideo.Focus();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-47-: " + ex.ToString());
            }


            allDownloadedcheck();


        }

        #region WEBPlayer methods

        /// <summary>
        /// Restores the live browser in place of any screenshot, then calls the page's onPlayClick
        /// and setVolume. The volume is formatted with the invariant culture so the script receives
        /// a dot decimal, for example setVolume(0.5). Script errors are only logged.
        /// </summary>
        public void html5Play()
        {
            playerHideImageFrame();
            try
            {
                using (var jsContext = new AutoJSContext(webBrowserVideo.Window))
                {

                    jsContext.EvaluateScript("onPlayClick()", webBrowserVideo.Window.DomWindow);
                    jsContext.EvaluateScript("setVolume(" + Media.Volume.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")", webBrowserVideo.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Dash Player Play :: " + ex.Message);
            }

        }

        /// <summary>
        /// Asks the page to stop playback through its onStopClick function; errors are only logged.
        /// </summary>
        public void html5Stop()
        {
            try
            {


                using (var jsContext = new AutoJSContext(webBrowserVideo.Window))
                {
                    jsContext.EvaluateScript("onStopClick()", webBrowserVideo.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Dash Player Stop :: " + ex.Message);
            }
        }

        /// <summary>
        /// The host and browser are created once and reused; every later load only navigates the
        /// existing browser.
        /// </summary>
        private WindowsFormsHost html5Host = null;
        private GeckoWebBrowser webBrowserVideo = null;
        /// <summary>
        /// Loads the streaming player page. The URL's "http:/" is turned back into "https:/"
        /// because toPlayer stores the MediaSource with "http:/".
        /// </summary>
        public void loadHTML5Player(Uri vUrl)
        {
            
            if (html5Host == null)
            {
                html5Host = new WindowsFormsHost();
                html5Host.Focusable = false;
            }
            


            if (webBrowserVideo == null)
            {
                webBrowserVideo = new GeckoWebBrowser();
                webBrowserVideo.ShowContextMenu += webBrowser1_ShowContextMenu;
                GeckoPreferences.User["full-screen-api.enabled"] = true;
            }

            string turl = vUrl.ToString();
            turl = turl.Replace("http:/", "https:/");
            // Subscribed on every load; webBrowserPlayer_DocumentCompleted removes itself on first
            // firing, so each navigation gets one call.
            webBrowserVideo.DocumentCompleted += webBrowserPlayer_DocumentCompleted;
            html5Host.Child = webBrowserVideo;


            // The grid is cleared before the host is added so the host appears in it only once
            // across repeated loads.
            HTMLPlayerGrid.Children.Clear();
            HTMLPlayerGrid.Children.Add(html5Host);
            webBrowserVideo.Navigate(turl);

            HTMLPlayerGrid.Focusable = false;

            HTMLPlayerGrid.Visibility = Visibility.Visible;
            togglePlayBtn.IsChecked = false;
            Console.WriteLine("Media Load Completed >>>>>");
            // Shows a one-time notice for video books; the setting flag is set afterwards so later
            // loads skip it.
            if (ReaderViewModel.Instance.Book.fileformat == BookType.VideoBook.Value && !Properties.Settings.Default.VDPMessage)
            {
                MessageBoxCustom Msg = new MessageBoxCustom();
                Msg.Show();
                Msg.messagedesc.Text = Properties.Resources.VDP_MESSAGE.ToString();
                Msg.imgIcon.Visibility = System.Windows.Visibility.Collapsed;
                Msg.imgBorder.Visibility = System.Windows.Visibility.Collapsed;
                Msg.okBtn.Visibility = System.Windows.Visibility.Collapsed;
                Msg.Height = 150;

                Msg.Show();
                Properties.Settings.Default.VDPMessage = true;
            }
        }

        /// <summary>
        /// Parsed from the book's XML in loadBrowser; it supplies theme colours and discs, and
        /// ApplyThemeToInnerListViewItems needs it to be set.
        /// </summary>
        private VideoBook VideoBook
        {
            get;
            set;
        }
        /// <summary>
        /// Entry point for opening a book. A missing XML file runs the back action straight away.
        /// Otherwise the reader grid stays hidden and the disc selector is filled; choosing a disc
        /// runs SwitchDisc, which shows the grid and loads the list.
        /// </summary>
        public void loadBrowser()
        {
            backClicked = false;

            if (!File.Exists(ReaderViewModel.Instance.Book.xmlPath))
            {
                backShelf_MouseLeftButtonDown(null, null);
            }
            else
            {
                readerGrid.Visibility = Visibility.Hidden;
                backShelf.Visibility = Visibility.Visible;
                DiscSelector.Visibility = Visibility.Visible;

                VideoBook = new VideoBook(ReaderViewModel.Instance.Book.xmlPath);

                CourseName.Foreground = VideoBook.Theme.ThemePrimaryColor;
                ChapterName.Foreground = VideoBook.Theme.ThemePrimaryColor;
                BookTitle.Foreground = VideoBook.Theme.ForegroundColor;

                foreach (Disc item in VideoBook.Discs)
                {
                    DiscSelector.Items.Add(item);
                }

            }
        }

        /// <summary>
        /// Disposes the browser's context menu so none is shown over the player; failures are
        /// ignored.
        /// </summary>
        private void webBrowser1_ShowContextMenu(object sender, GeckoContextMenuEventArgs e)
        {
            try
            {
                e.ContextMenu.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when the page posts FOCUS; only in fullscreen is focus moved to the fullscreen
        /// button, a WPF element that the key handlers can receive from.
        /// </summary>
        private void SetFocus()
        {
            if (myIsWindowsMaximizedState) fullscreen.Focus();
        }

        /// <summary>
        /// Mirrors the caption state. The page's SHOW_HIDE_CC message updates it, and its value is
        /// sent to each newly completed page.
        /// </summary>
        private bool SubTitleEnabled { get; set; }
        /// <summary>
        /// Runs once per navigation. It registers listeners for the page's messages, then tells the
        /// page whether to show subtitles.
        /// </summary>
        private void webBrowserPlayer_DocumentCompleted(object sender, GeckoDocumentCompletedEventArgs e)
        {
            webBrowserVideo.DocumentCompleted -= webBrowserPlayer_DocumentCompleted;

            webBrowserVideo.AddMessageEventListener("PLAYBACK_ENDED_NOW", m =>
            {
                playerEndedEvent(m);
            });
            webBrowserVideo.AddMessageEventListener("SHOW_HIDE_CC", m =>
            {
                // Only the exact string "SHOW" turns captions on; any other message turns them
                // off. A checked ToggoleCC means captions are hidden, matching how VideoPlaying
                // reads it.
                if (m == "SHOW")
                {
                    ToggoleCC.IsChecked = false;
                    SubTitleEnabled = true;
                }
                else
                {
                    ToggoleCC.IsChecked = true;
                    SubTitleEnabled = false;
                }
            });

            webBrowserVideo.AddMessageEventListener("FOCUS", m =>
            {
                SetFocus();
            });

            try
            {
                using (var jsContext = new AutoJSContext(webBrowserVideo.Window))
                {
                    if (SubTitleEnabled)
                    {
                        jsContext.EvaluateScript("showHideSubtitles(1)", webBrowserVideo.Window.DomWindow);
                    }
                    else
                    {
                        jsContext.EvaluateScript("showHideSubtitles(0)", webBrowserVideo.Window.DomWindow);        
                    }
                   
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Initital onSubTitleEnabled :: " + ex.Message);
            }
        }

        private void initLoadEvent(String s)
        {
        }

        /// <summary>
        /// Page playback ended: time labels reset, the cover is shown in place of the browser and
        /// the replay button takes focus. When a row is selected its thumbnail fills the cover and
        /// LastVideoCase either moves to the next item or leaves the replay button visible.
        /// </summary>
        private void playerEndedEvent(string s)
        {

            slider.Value = 0;
            PlayTimeText = "00:00:00";
            TxtElapsedTimeText = "00:00:00";
            gridCoverImg.Visibility = System.Windows.Visibility.Visible;
            HTMLPlayerGrid.Visibility = Visibility.Hidden;
            Keyboard.Focus(replayButton);
            replayButton.Focus();
            if (InnerListView.SelectedIndex > -1)
            {
                ePubMediaItemView item = (InnerListView.Items[InnerListView.SelectedIndex] as ePubMediaItemView);
                ePubMediaModel Nitem = item.DataContext as ePubMediaModel;
                BitmapImage bitmap = new BitmapImage(new Uri(Nitem.thumbnail));

                ImageBrush Pimage = new ImageBrush(bitmap);
                imgThumnail.Stretch = Stretch.Uniform;
                imgThumnail.Source = bitmap;
                LastVideoCase(Nitem);
            }

        }
        /// <summary>
        /// Expects "milliseconds|time". For "125000|02:05" the time is shorter than 6 characters
        /// and becomes "00:02:05", shown as "- 02:05", and the slider maximum becomes 125000.
        /// </summary>
        private void playerLoadedEvent(string videoDuration)
        {
            togglePlayBtn.IsChecked = true;
            if (HTMLPlayerGrid.Visibility == Visibility.Visible)
            {
            }

            else if (string.IsNullOrEmpty(selecteditem.media[currentSequence - 1].mediasrtURL))
            {

                ToggoleCC.Visibility = Visibility.Hidden;
            }

            var durationParts = videoDuration.Split('|');
            string totalTime = durationParts[1];
            if (totalTime.Count() < 6)
            {
                totalTime = "00:" + totalTime;
            }
            PlayTimeText = totalTime;
            playtime = 0;
            duration = 0;
            slider.Maximum = Convert.ToDouble(durationParts[0]);


        }
        /// <summary>
        /// Win32 calls used to test whether this process owns the foreground window.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        static extern nint GetForegroundWindow();

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern Int32 GetWindowThreadProcessId(nint handle, out Int32 processId);

        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Check is the app is currently in focus
        /// </summary>
        /// <returns></returns>
        public static bool appIsActivated()
        {
            // A zero handle means no window is foreground, which counts as not active.
            var activatedHandle = GetForegroundWindow();
            if (activatedHandle == IntPtr.Zero)
            {
                return false;       // No window is currently activated
            }

            // The app is active when the process that owns the foreground window is this process.
            var procId = Process.GetCurrentProcess().Id;
            int activeProcId;
            GetWindowThreadProcessId(activatedHandle, out activeProcId);

            return activeProcId == procId;
        }
        /// <summary>
        /// Freezes the browser player as a picture. CopyFromScreen copies whatever is on screen at
        /// the browser's location, so a new capture is taken only while this app is in front;
        /// otherwise the previous image is reused. The image is then shown and the browser grid
        /// collapsed.
        /// </summary>
        private void playerCreateImageFrame()
        {
            if (appIsActivated())
            {
                HTMLPlayerImage.Source = GetScreen();
            }
            HTMLPlayerImage.Visibility = Visibility.Visible;
            HTMLPlayerGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Undoes playerCreateImageFrame: hides the still image and shows the live browser again.
        /// </summary>
        private void playerHideImageFrame()
        {
            HTMLPlayerImage.Visibility = Visibility.Collapsed;
            HTMLPlayerGrid.Visibility = Visibility.Visible;
        }
        #region HTML Screen grab

        /// <summary>
        /// Capture variant that asks the browser control to paint itself into a bitmap instead of
        /// reading screen pixels.
        /// </summary>
        public BitmapSource GetScreenInt()
        {
            var bmp = new System.Drawing.Bitmap(webBrowserVideo.ClientRectangle.Width, webBrowserVideo.ClientRectangle.Height);
            var bounds = webBrowserVideo.Bounds;
            webBrowserVideo.DrawToBitmap(bmp, webBrowserVideo.Bounds);
            BitmapSource Pimage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bmp.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            Pimage.Freeze();
            bmp.Dispose();
            bmp = null;
            return Pimage;
        }


        /// <summary>
        /// Copies the screen pixels covered by the browser, measured from its top-left corner in
        /// screen coordinates, into a bitmap the size of the control.
        /// </summary>
        public BitmapSource GetScreen()
        {
            var bmp = new System.Drawing.Bitmap(webBrowserVideo.Width, webBrowserVideo.Height);
            var bounds = webBrowserVideo.Bounds;
            var g = System.Drawing.Graphics.FromImage(bmp);
            g.CopyFromScreen(webBrowserVideo.PointToScreen(System.Drawing.Point.Empty).X, webBrowserVideo.PointToScreen(System.Drawing.Point.Empty).Y, 0, 0, bounds.Size);
            g.Dispose();
            IntPtr hBitmap = bmp.GetHbitmap();
            BitmapSource Pimage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            // GetHbitmap returns a new GDI object that the caller owns, so it is freed once WPF
            // has made its own copy.
            DeleteObject(hBitmap);
            // Freezing makes the BitmapSource read-only so it can be shared across threads.
            Pimage.Freeze();
            bmp.Dispose();
            bmp = null;
            return Pimage;
        }
        #endregion








        /// <summary>
        /// Expects "positionMs|elapsed|total". For "65000|01:05|10:00", elapsed becomes "00:01:05"
        /// and shows "01:05", total becomes "00:10:00" and shows "- 10:00", and the slider moves to
        /// 65000.
        /// </summary>
        private void playerTimerUpdate(string runningTime)
        {
            var timeParts = runningTime.Split('|');


            string playTime = timeParts[0];
            string eleTime = timeParts[1];

            string totalTime = timeParts[2];

            // Strings shorter than 6 characters are taken as mm:ss and get a zero hour part so the
            // label setters can split them.
            if (eleTime.Count() < 6)
            {
                eleTime = "00:" + eleTime;
            }

            if (totalTime.Count() < 6) totalTime = "00:" + totalTime;


            TxtElapsedTimeText = eleTime;
            PlayTimeText = totalTime;
            slider.Value = Convert.ToDouble(timeParts[0]);
            // Unlocks the slider so later updates may move it again.
            SliderLocked = false;
        }




        #endregion



        /// <summary>
        /// Walks every file under path. HTML-like files are decrypted into a sibling whose name has
        /// an "i" appended (page.html becomes page.htmli), and the last one handled becomes the
        /// book's cover page. Images are decrypted in place with the book key. Extension matching
        /// is case-sensitive, so ".JPG" is skipped.
        /// </summary>
        public void decryptContent(string path)
        {
            try
            {
                DirectoryInfo Dir = new DirectoryInfo(path);

                FileInfo[] files = Dir.GetFiles("*.*", SearchOption.AllDirectories);

                string[] fileExtensions = new[] { ".html", ".xhtml", ".htm" };
                string[] imageExtensions = new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

                foreach (var file in files)
                {
                    if (fileExtensions.Contains(file.Extension))
                    {
                        SymetricDEncrypt.DecryptFile(file.FullName, file.FullName + "i");
                        ReaderViewModel.Instance.Book.mediaCoverPage = file.FullName + "i";
                    }
                    else if (imageExtensions.Contains(file.Extension))
                    {
                        Console.WriteLine("Image decrypt :::" + file.FullName.ToString());
                        SymetricDEncrypt.DecryptImgFile(file.FullName, file.FullName, ReaderViewModel.Instance.encryptKey);
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function= decryptContent ,message="+ex.Message+path
                            });
                }
                catch (Exception exe) { }
            }
        }



        /// <summary>
        /// Logs the id of the clicked HTML element, if it has one, and returns true.
        /// </summary>
        private bool ClickEventHandler(IHTMLEventObj e)
        {
            IHTMLElement elem = e.srcElement;
            if (elem.id != null)
                Console.WriteLine(elem.id);

            return true;
        }

        /// <summary>
        /// Leaves fullscreen only when the media grid is taller than 370 px;
        /// NormalScreen_MouseLeftButtonDown still checks the fullscreen flag itself.
        /// </summary>
        public void toNormalScreen()
        {
            if (mediaGrid.Height > 370)
            {
                NormalScreen_MouseLeftButtonDown(null, null);
            }
        }


        /// <summary>
        /// Clears downloadButtonsClicked, so the next selection change is handled as a real
        /// selection and not snapped back to the playing row.
        /// </summary>
        void ItemSelection(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.downloadButtonsClicked = false;
        }

        /// <summary>
        /// Acts only when the reported model's status is normal: the row returns to showing the
        /// download button, the status is saved through UpdateStatus, and the id is removed from
        /// both the download and queue lists.
        /// </summary>
        void MediaItemDownloadFailed(ePubMediaModel data)
        {
            try
            {
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView item = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel Nitem = item.DataContext as ePubMediaModel;
                    if (Nitem != null)
                    {
                        if (Nitem.id == data.id)
                        {
                            if (data.downloadStatus == ePubMediaDownloadTypes.normal.Value)
                            {
                                ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(data.id));
                                data.status = "";
                                Item = data;
                                item.DataContext = null;
                                item.DataContext = data;
                                UpdateStatus(data);
                                DataCollection<PieControls.PieSegment> sl = new DataCollection<PieControls.PieSegment>();
                                item.progressRing.Visibility = Visibility.Collapsed;
                                item.resume.Visibility = Visibility.Collapsed;
                                item.waiting.Visibility = Visibility.Collapsed;
                                item.download.Visibility = Visibility.Visible;
                                item.downloading.Visibility = Visibility.Collapsed;
                                item.delete.Visibility = Visibility.Collapsed;
                                item.status.Text = "";
                                item.status.Visibility = Visibility.Collapsed;

                                var itemTodel = ePubMediaViewModel.Instance.VdeoDownloadList.FirstOrDefault(x => x.id.Equals(data.id));
                                if (itemTodel != null) ePubMediaViewModel.Instance.VdeoDownloadList.Remove(itemTodel);
                                var itemTodelQue = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id.Equals(data.id));
                                if (itemTodelQue != null) ePubMediaViewModel.Instance.VideoQueueList.Remove(itemTodelQue);

                                break;

                            }
                        }
                    }
                }
                allDownloadedcheck();
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaItemDownloadCompleted ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }
        /// <summary>
        /// Updates the row of a stopped download. A paused model shows the resume button and
        /// Paused; any other status shows the download button. The status text is cleared unless
        /// the model is downloaded or paused.
        /// </summary>
        void MediaItemDownloadstop(ePubMediaModel data)
        {
            try
            {
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView item = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel Nitem = item.DataContext as ePubMediaModel;
                    if (Nitem != null)
                    {
                        if (Nitem.id == data.id)
                        {
                            UpdateStatus(data);
                            if (data.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                            {
                                item.download.Visibility = Visibility.Collapsed;
                                item.resume.Visibility = Visibility.Visible;
                                item.status.Visibility = Visibility.Visible;
                                item.status.Text = Properties.Resources.Paused.ToUpper();
                             }
                            else
                            {
                                item.download.Visibility = Visibility.Visible;
                                item.resume.Visibility = Visibility.Collapsed;
                                item.status.Visibility = Visibility.Collapsed;
                                item.status.Text = "";
                            }
                            item.progressRing.Visibility = Visibility.Collapsed;
                            item.downloading.Visibility = Visibility.Collapsed;
                            item.waiting.Visibility = Visibility.Collapsed;
                            if (data.downloadStatus != ePubMediaDownloadTypes.downloaded.Value && data.downloadStatus != ePubMediaDownloadTypes.pause.Value) data.status = "";
                           

                            ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(data.id));
                            Item = data;
                            item.DataContext = null;
                            item.DataContext = data;
                            item.UpdateLayout();
                            break;
                        }
                    }
                }
                // After the matching row changes, the whole list is refreshed and re-laid out.
                InnerListView.Items.Refresh();
                InnerListView.UpdateLayout();
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaItemDownloadstop ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Moves the progress ring of the matching row. Events are ignored while cancel-all is
        /// active, and only a model marked DOWNLOADING below 100 percent is shown; the completed
        /// look is set by MediaItemDownloadCompleted.
        /// </summary>
        void MediaItemDownloadprogress(ePubMediaModel data)
        {
            try
            {
                if (OfflineModel.Instance.vdpCancelAllClicked)
                    return;
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView item = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel Nitem = item.DataContext as ePubMediaModel;

                    if (Nitem != null)
                    {
                        if (Nitem.id == data.id && data.status == BookDownloadStatus.DOWNLOADING.Value && data.downloadPer < 100)
                        {
                            item.progressRing.Visibility = Visibility.Visible;
                            item.progressRingData = data.downloadPer;
                            item.download.Visibility = Visibility.Collapsed;
                            item.downloading.Visibility = Visibility.Visible;
                            item.waiting.Visibility = Visibility.Collapsed;
                            item.resume.Visibility = Visibility.Collapsed;

                            item.delete.Visibility = Visibility.Collapsed;
                            item.status.Visibility = Visibility.Visible;
                            item.status.Text = Properties.Resources.Downloading.ToUpper();
                            item.UpdateLayout();
                            InnerListView.UpdateLayout();


                            ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(data.id));
                            Item = data;
                            item.DataContext = null;
                            item.DataContext = data;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaItemDownloadprogress ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Finishes a download by encrypting each part. Folders come from the thumbnail path: a
        /// thumbnail in book\Images gives book/Video. Part n of item 7 goes from Video/7_n.ext to
        /// Video/D_7_n.ext and the plain file is deleted. The loop is outside the try, so its
        /// exceptions reach whoever raised the event.
        /// </summary>
        void MediaItemDownloadCompleted(ePubMediaModel data)
        {
            for (int i = 0; i < data.media.Count; i++)
            {
                string downloadPath = Directory.GetParent(Path.GetDirectoryName(data.thumbnail)).FullName + "/Video/" + data.id + "_" + (i + 1) + GetExtension(data.media[i].downloadUrl);
                string decryptFilePath = Directory.GetParent(Path.GetDirectoryName(data.thumbnail)).FullName + "/Video/D_" + data.id + "_" + (i + 1) + GetExtension(data.media[i].downloadUrl);

                // A D_ file next to a fresh download is replaced; a D_ file with no download
                // beside it stops the loop and leaves the remaining parts as they are.
                if (File.Exists(decryptFilePath) && File.Exists(downloadPath))
                {
                    File.Delete(decryptFilePath);
                }
                else if (File.Exists(decryptFilePath) && !File.Exists(downloadPath))
                {
                    break;
                }
                SymetricDEncrypt.EncryptVideoFile(downloadPath, decryptFilePath, data.id);

                File.Delete(downloadPath);
            }
            // Saves the new status and removes the item from the download and queue lists before
            // the row is updated.
            UpdateStatus(data);


            var itemTodel = ePubMediaViewModel.Instance.VdeoDownloadList.FirstOrDefault(x => x.id.Equals(data.id));
            if (itemTodel != null) ePubMediaViewModel.Instance.VdeoDownloadList.Remove(itemTodel);
            var itemTodelQue = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id.Equals(data.id));
            if (itemTodelQue != null) ePubMediaViewModel.Instance.VideoQueueList.Remove(itemTodelQue);

            try
            {
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView item = null;

                    item = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel Nitem = null;
                    Nitem = item.DataContext as ePubMediaModel;
                    if (Nitem != null)
                    {
                        if (Nitem.id == data.id)
                        {
                            // Only a model marked downloaded gets the offline look with the delete
                            // button; the ring is reset to 0 so a later download starts empty.
                            if (data.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                            {
                                ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(data.id));
                                Item = data;
                                item.progressRingData = 0;
                                item.progressRing.Visibility = Visibility.Collapsed;
                                item.waiting.Visibility = Visibility.Collapsed;
                                item.download.Visibility = Visibility.Collapsed;
                                item.downloading.Visibility = Visibility.Collapsed;
                                item.resume.Visibility = Visibility.Collapsed;
                                item.status.Text = BookDownloadStatus.OFFLINE.Value.ToUpper();
                                item.delete.Visibility = Visibility.Visible;
                                item.status.Visibility = Visibility.Visible;
                                item.DataContext = null;
                                item.DataContext = data;
                                item.UpdateLayout();
                                InnerListView.UpdateLayout();
                                break;
                            }
                        }
                    }
                }
                allDownloadedcheck();
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaItemDownloadCompleted ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }

        }

        /// <summary>
        /// Fixed light colours for the list, search box and toolbar. The subtitle and hint
        /// backgrounds are black at 0.42 alpha, and the subtitle size matches the one
        /// NormalScreen_MouseLeftButtonDown restores.
        /// </summary>
        private void setTheme()
        {
            Listgrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            searchGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            toolbar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            searchBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f2f2f2"));
            searchBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            watermark.Foreground = Brushes.DarkGray;
            txtSearch.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));

            srtText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffeb3b"));
            srtText.Background = new SolidColorBrush(Color.FromScRgb(0.42f, 0, 0, 0));
            txtclickortap.Background = new SolidColorBrush(Color.FromScRgb(0.42f, 0, 0, 0));

            srtText.FontSize = 16.2;
        }






        /// <summary>
        /// Temporary folder holding the decrypted copy of the current downloaded video; toPlayer
        /// creates a new one per load, and the back action deletes it.
        /// </summary>
        private string randomDir;
        /// <summary>
        /// Each download event is unsubscribed before it is subscribed, so repeated Loaded events
        /// leave one subscription per handler.
        /// </summary>
        private void MediaLoaded(object sender, RoutedEventArgs e)
        {
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadCompletelyEvent -= new DownloadMediaManager.downloadCompletely(this.MediaItemDownloadCompleted);
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadCompletelyEvent += new DownloadMediaManager.downloadCompletely(this.MediaItemDownloadCompleted);

            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadProgressingEvent -= new DownloadMediaManager.downloadProgressing(this.MediaItemDownloadprogress);
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadProgressingEvent += new DownloadMediaManager.downloadProgressing(this.MediaItemDownloadprogress);

            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadStopEvent -= new DownloadMediaManager.downloadStop(this.MediaItemDownloadstop);
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadStopEvent += new DownloadMediaManager.downloadStop(this.MediaItemDownloadstop);

            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadFailedEvent -= new DownloadMediaManager.downloadFailed(this.MediaItemDownloadFailed);
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadFailedEvent += new DownloadMediaManager.downloadFailed(this.MediaItemDownloadFailed);

            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadStopedNotEnoughSpaceEvent -= new DownloadMediaManager.downloadStopedNotEnoughSpace(downloadManager_downloadStopedNotEnoughSpaceEvent);
            WinOfflineReader.Managers.DownloadVedioManager.downloadManager.downloadStopedNotEnoughSpaceEvent += new DownloadMediaManager.downloadStopedNotEnoughSpace(downloadManager_downloadStopedNotEnoughSpaceEvent);
            try
            {

                // Switches the hosting window's render target to software rendering; this affects
                // the whole window, not only this control.
                System.Windows.Interop.HwndTarget hwt = (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource)?.CompositionTarget;
                if (hwt != null) hwt.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                Media.BeginInit();
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=MediaLoaded ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        void downloadManager_downloadStopedNotEnoughSpaceEvent(ePubMediaModel data)
        {
        }

        /// <summary>
        /// Clears downloadButtonsClicked only when no media row is in the normal or paused state.
        /// The method returns as soon as one such row is found, and also returns on any error,
        /// leaving the flag as it was.
        /// </summary>
        private void allDownloadedcheck()
        {
            try
            {
                int pending = 0;
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    try
                    {
                        ePubMediaItemView item = InnerListView.Items[i] as ePubMediaItemView;
                        ePubMediaModel mItem = item.DataContext as ePubMediaModel;
                        if (mItem != null)
                        {
                            if (mItem.isHeader == false)
                            {
                                if (mItem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value) pending++;

                                if (mItem.downloadStatus == ePubMediaDownloadTypes.normal.Value || mItem.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    catch
                    {
                        return;
                    }


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-52-: " + ex.ToString());
                return;
            }
            OfflineModel.Instance.downloadButtonsClicked = false;
        }

        /// <summary>
        /// Rebuilds the list from the current media state. Each subsection adds a header row and a
        /// header model; each media reference adds a row built from the matching VideoList model,
        /// whose per-reference overrides are first reset to their defaults and then replaced by any
        /// non-empty MediaPoint values. Rows get their download state from the model and from files
        /// on disk, and queued items are then matched against the download lists.
        /// </summary>
        private void loadMedia()
        {

            try
            {
                ListCollection.Clear();
                InnerListView.DataContext = null;
                InnerListView.Items.Clear();
                ObservableCollection<ePubMediaModel> VideoList = new ObservableCollection<ePubMediaModel>(ePubMediaViewModel.Instance.VideoList.OrderBy(x => x.order));

                CurrentMediaState state = ePubMediaViewModel.Instance.MediaList;

                selectedID = state.SelectedVideo;
                OfflineModel.Instance.curVidID = selectedID;
                // Counts every row added, headers included, so currentIndex is the InnerListView
                // index of the selected video. Rows Header, A, B, Header, C make C index 4.
                int i = 0;
                int currentIndex = 0;
                foreach (SubSection subSection in state.Playlist)
                {
                    ePubMediaItemView header = new ePubMediaItemView();
                    header.header.Text = subSection.Title;

                    header.MediaGrid.Visibility = System.Windows.Visibility.Collapsed;
                    header.HeaderGrid.Visibility = System.Windows.Visibility.Visible;

                    ListCollection.Add(new ePubMediaModel()
                    {
                        listindex = ListCollection.Count,
                        title = subSection.Title,
                        isHeader = true
                    });
                    InnerListView.Items.Add(header);
                    i++;
                    if (subSection.MediaRefs != null)
                        foreach (MediaRef mediaref in subSection.MediaRefs)
                        {
                            ePubMediaItemView item = new ePubMediaItemView();
                            var jsonVideoItem = ePubMediaViewModel.Instance.VideoList.First(x => x.id.Equals(mediaref.IdRef));


                            ePubMediaModel obj  = new WinOfflineReader.Model.ePubMediaModel();
                            obj = jsonVideoItem;
                            obj.ipanel_State= obj.ipanelStateDefault;
                            obj.nextvideoPlay = obj.nextvideoPlayDefault;
                            obj.replay = obj.replayDefault;
                            obj.title = obj.titleDefault;
                            obj.subSectionTitle = subSection.Title;


                            if (!String.IsNullOrEmpty(mediaref.MediaPoint.NextVideoPlay))
                            {
                                // "OFF" turns autoplay of the next video off; any other non-empty
                                // value turns it on.
                                obj.nextvideoPlay = (mediaref.MediaPoint.NextVideoPlay == "OFF") ? false : true;
                            }
                            if (!String.IsNullOrEmpty(mediaref.MediaPoint.Replay))
                            {
                                obj.replay =  mediaref.MediaPoint.Replay;
                            }

                            if (!String.IsNullOrEmpty(mediaref.MediaPoint.IPanelState))
                            {
                                obj.ipanel_State = mediaref.MediaPoint.IPanelState;
                            }
                            if (!String.IsNullOrEmpty(mediaref.MediaPoint.Label))
                            {
                                obj.title = mediaref.MediaPoint.Label;
                            }
                            
                            
                            // listindex is taken before the model is appended, so it equals the
                            // model's position in ListCollection.
                            obj.listindex = ListCollection.Count;
                            ePubMediaViewModel.Instance.VideoList.Add(obj);

                            jsonVideoItem = ePubMediaViewModel.Instance.VideoList.First(x => x.id.Equals(mediaref.IdRef));

                            jsonVideoItem.isHeader = false;
                            // The decrypted thumbnail is written beside the encrypted one with a
                            // D_ prefix (dir\t.jpg becomes dir\D_t.jpg). Because it stays in the
                            // same folder, every path later derived from the thumbnail's folder
                            // still points to the same book.
                            string file = System.IO.Path.GetDirectoryName(jsonVideoItem.thumbnail) + "\\D_" + System.IO.Path.GetFileName(jsonVideoItem.thumbnail);
                            try
                            {
                                Console.WriteLine("Video Thumbnail ::" + file.ToString());
                                bool decryptSuccess = WinOfflineReader.Utils.SymetricDEncrypt.DecryptImgFile(jsonVideoItem.thumbnail, file, ReaderViewModel.Instance.encryptKey);

                                if (decryptSuccess)
                                {
                                    jsonVideoItem.thumbnail = file;
                                }
                            }
                            catch (Exception e1) { }





                            item.download.Visibility = Visibility.Collapsed;
                            item.resume.Visibility = Visibility.Collapsed;
                            item.downloading.Visibility = Visibility.Collapsed;
                            item.waiting.Visibility = Visibility.Collapsed;
                            item.delete.Visibility = Visibility.Collapsed;
                            item.status.Visibility = Visibility.Collapsed;
                            item.progressRing.Visibility = Visibility.Collapsed;

                            // A model marked downloaded whose first encrypted part,
                            // Video/D_{id}_1{ext}, is missing is reset to normal and saved; only
                            // part 1 is checked.
                            if (jsonVideoItem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                            {
                                string file1 = Directory.GetParent(Path.GetDirectoryName(jsonVideoItem.thumbnail)).FullName + "/Video/D_" + jsonVideoItem.id + "_1" + GetExtension(jsonVideoItem.media[0].downloadUrl);
                                if (!File.Exists(file1))
                                {
                                    jsonVideoItem.downloadPer = 0;
                                    jsonVideoItem.status = "";
                                    jsonVideoItem.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                                    item.download.Visibility = Visibility.Visible;
                                    item.status.Text = "";
                                    ePubMediaModel Item1 = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(jsonVideoItem.id));
                                    if (Item1 != null)
                                    {
                                        Item1 = jsonVideoItem;
                                        UpdateStatus(Item1);
                                    }
                                }
                                else
                                {
                                    jsonVideoItem.status = BookDownloadStatus.OFFLINE.Value;
                                    jsonVideoItem.downloadPer = 100;
                                    item.delete.Visibility = Visibility.Visible;
                                    item.status.Visibility = Visibility.Visible;
                                    item.status.Text = BookDownloadStatus.OFFLINE.Value.ToUpper();


                                }

                            }
                            else if (jsonVideoItem.downloadStatus == ePubMediaDownloadTypes.downloading.Value && ePubMediaViewModel.Instance.VideoQueueList.Select(x => x.id.Equals(jsonVideoItem.id)).Count() == 1)
                            {
                                // Queued item: shown as Waiting until the second pass below
                                // decides which queued item is active.
                                jsonVideoItem.status = BookDownloadStatus.WAITING.Value;
                                item.waiting.Visibility = Visibility.Visible;
                                item.status.Visibility = Visibility.Visible;
                                item.status.Text = BookDownloadStatus.WAITING.Value.ToUpper();
                            }
                            else if (jsonVideoItem.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                            {
                                // A paused item that the network-change handler just resumed shows
                                // as downloading once, and the record is cleared so later rebuilds
                                // show it as paused.
                                if (currentPuasedDownloading != null && currentPuasedDownloading.id == jsonVideoItem.id)
                                {
                                    currentPuasedDownloading = null;
                                    item.progressRing.Visibility = Visibility.Visible;
                                    item.downloading.Visibility = Visibility.Visible;
                                    item.status.Text = Properties.Resources.Downloading.ToUpper();
                                    item.status.Visibility = Visibility.Visible;
                                }
                                else
                                {
                                    item.resume.Visibility = Visibility.Visible;
                                    item.status.Text = Properties.Resources.Paused.ToUpper();
                                    item.status.Visibility = Visibility.Visible;
                                }
                                
                            }
                            else
                            {
                                // Every other status is reset to normal, with the download button
                                // shown.
                                jsonVideoItem.downloadPer = 0;
                                jsonVideoItem.status = "";
                                jsonVideoItem.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                                item.download.Visibility = Visibility.Visible;
                                item.status.Text = "";
                            }


                            // An item without a download URL for its first part can only stream,
                            // so its download button is hidden.
                            if (string.IsNullOrEmpty(jsonVideoItem.media[0].downloadUrl))
                            {
                                item.download.Visibility = Visibility.Hidden;
                            }

                            item.DataContext = null;
                            item.DataContext = jsonVideoItem;
                            InnerListView.Items.Add(item);
                            ListCollection.Add(jsonVideoItem);
                            // The last row whose id matches selectedID becomes the selection; with
                            // no match the first row, index 0 (a header), is selected.
                            if (selectedID == jsonVideoItem.id) currentIndex = i;

                            i++;
                        }
                }
                InnerListView.SelectedIndex = currentIndex;

                ApplyThemeToInnerListViewItems();

                // Second pass, run only when items are queued: the head of the download list shows
                // Downloading or, when paused, Resume; every other queued row shows Waiting and is
                // handed back to the manager in row order.
                List<ePubMediaModel> DownloadNextQueue = new List<ePubMediaModel>();
                if (ePubMediaViewModel.Instance.VideoQueueList.Count > 0)
                {
                    for (int count = 0; count < InnerListView.Items.Count; count++)
                    {
                        ePubMediaItemView item = null;

                        item = InnerListView.Items[count] as ePubMediaItemView;
                        ePubMediaModel Nitem = null;
                        Nitem = item.DataContext as ePubMediaModel;
                        if (Nitem != null)
                        {
                            ePubMediaModel Item = ePubMediaViewModel.Instance.VideoQueueList.FirstOrDefault(x => x.id.Equals(Nitem.id));

                            // Assumes VdeoDownloadList has a first entry whenever the queue is not
                            // empty; Item is the queued model with the same id.
                            if (ePubMediaViewModel.Instance.VdeoDownloadList[0].id == Nitem.id && Item.downloadStatus != ePubMediaDownloadTypes.pause.Value)
                            {
                                Nitem.downloadStatus = ePubMediaDownloadTypes.downloading.Value;

                                item.download.Visibility = Visibility.Collapsed;
                                item.waiting.Visibility = Visibility.Collapsed;
                                item.downloading.Visibility = Visibility.Visible;
                                item.delete.Visibility = Visibility.Collapsed;
                                item.status.Visibility = Visibility.Visible;
                                item.status.Text = BookDownloadStatus.DOWNLOADING.Value.ToUpper();

                                Item.status = BookDownloadStatus.DOWNLOADING.Value;
                                item.DataContext = null;
                                item.DataContext = Nitem;

                            }
                            else if (ePubMediaViewModel.Instance.VdeoDownloadList[0].id == Nitem.id && Item.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                            {
                                Nitem.downloadStatus = ePubMediaDownloadTypes.pause.Value;

                                item.resume.Visibility = Visibility.Visible;
                                item.download.Visibility = Visibility.Collapsed;
                                item.waiting.Visibility = Visibility.Collapsed;
                                item.downloading.Visibility = Visibility.Collapsed;
                                item.delete.Visibility = Visibility.Collapsed;
                                item.status.Visibility = Visibility.Visible;
                                item.status.Text = Properties.Resources.Paused.ToUpper();

                                Item.status = BookDownloadStatus.PAUSED.Value;
                                item.DataContext = null;
                                item.DataContext = Nitem;
                            }
                            else if (Item != null)
                            {
                                Nitem.downloadStatus = ePubMediaDownloadTypes.downloading.Value;

                                item.download.Visibility = Visibility.Collapsed;
                                item.waiting.Visibility = Visibility.Visible;
                                item.downloading.Visibility = Visibility.Collapsed;
                                item.delete.Visibility = Visibility.Collapsed;
                                item.status.Visibility = Visibility.Visible;
                                item.status.Text = BookDownloadStatus.WAITING.Value.ToUpper();

                                Item.status = BookDownloadStatus.WAITING.Value;
                                item.DataContext = null;
                                item.DataContext = Nitem;
                                DownloadNextQueue.Add(Item);
                            }
                        }


                    }

                    WinOfflineReader.Managers.DownloadVedioManager.downloadManager.addQueues(DownloadNextQueue);
                }

                allDownloadedcheck();
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=loadMedia ,message="+ ex.Message
                            });
                }
                catch (Exception exc) { }
            }

        }

        /// <summary>
        /// Styles rows and links neighbouring media rows. The stripe counter restarts at 0 after
        /// each header, and PreviousMediaIndex and NextMediaIndex skip headers. Rows H0, a1, b2,
        /// H3, c4 give a prev none / next 2, b prev 1 / next 4, c prev 2 / next none, with a and c
        /// striped as even.
        /// </summary>
        private void ApplyThemeToInnerListViewItems()
        {
            int consecutiveIndex = 0;
            ePubMediaItemView curItem = null;
            int? preIndex = null;
            for (int i = 0; i < InnerListView.Items.Count; i++)
            {
                var item = InnerListView.Items[i] as ePubMediaItemView;
                var mediaItem = item.DataContext as ePubMediaModel;
                // Header rows have no DataContext, so the type test is false for them and they
                // take the header style.
                if (mediaItem is ePubMediaModel)
                {
                    VideoBook.Theme.ApplyThemeToVideoItem(item, (mediaItem.id == OfflineModel.Instance.curVidID), consecutiveIndex % 2 == 0, false);
                    consecutiveIndex++;
                    item.PreviousMediaIndex = preIndex;
                    if (preIndex.HasValue)
                    {
                        (InnerListView.Items[preIndex.Value] as ePubMediaItemView).NextMediaIndex = i;
                    }
                    preIndex = i;
                }
                else
                {
                    VideoBook.Theme.ApplyThemeToVideoItem(item, false, false, true);
                    consecutiveIndex = 0;
                }
                if (mediaItem is ePubMediaModel && mediaItem.id == OfflineModel.Instance.curVidID)
                {
                    curItem = item;
                }
            }

            // Previous and next buttons stay hidden unless the current video's row has a neighbour
            // in that direction.
            prevVideo.Visibility = System.Windows.Visibility.Hidden;
            nextVideo.Visibility = System.Windows.Visibility.Hidden;

            if (curItem is ePubMediaItemView)
            {
                if (curItem.PreviousMediaIndex.HasValue)
                {
                    prevVideo.Visibility = System.Windows.Visibility.Visible;
                }
                if (curItem.NextMediaIndex.HasValue)
                {
                    nextVideo.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Moves the selection to the next media row; InnerListView_SelectionChanged then loads and
        /// plays it. Returns false when no row is selected or there is no next media row.
        /// </summary>
        private bool PlayNextMedia()
        {

            ePubMediaItemView curItem = InnerListView.SelectedItem as ePubMediaItemView;

            if (!(curItem is ePubMediaItemView)) return false;

            if (curItem.NextMediaIndex.HasValue)
            {
                InnerListView.SelectedIndex = curItem.NextMediaIndex.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as PlayNextMedia, but towards the previous media row.
        /// </summary>
        private bool PlayPreviousMedia()
        {

            ePubMediaItemView curItem = InnerListView.SelectedItem as ePubMediaItemView;

            if (!(curItem is ePubMediaItemView)) return false;

            if (curItem.PreviousMediaIndex.HasValue)
            {
                InnerListView.SelectedIndex = curItem.PreviousMediaIndex.Value;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Rebuilds the visible rows from ListCollection whenever the search text changes. An empty
        /// query shows everything. A header whose title matches brings all its items; an item that
        /// matches brings its header once, then itself. Matching is case-insensitive and by
        /// substring.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool clear = false;
            if (txtSearch.Text.Trim() != "")
            {
                searchIcon.Visibility = System.Windows.Visibility.Collapsed;
                clearSearchIcon.Visibility = System.Windows.Visibility.Visible;
                searching = true;
            }
            else
            {
                searchIcon.Visibility = System.Windows.Visibility.Visible;
                clearSearchIcon.Visibility = System.Windows.Visibility.Collapsed;
                searching = false;
                clear = true;
            }




            // Clearing the rows can raise SelectionChanged, which the searching flag set above
            // makes that handler skip.
            InnerListView.Items.Clear();
            bool val = false;
            int currheader = 0;
            // Keys are the ListCollection positions of headers already added, so a header is not
            // added twice when several of its items match.
            Dictionary<int, int> headerIndex = new Dictionary<int, int>();
            int i = -1;
            List<ePubMediaModel> models = new List<ePubMediaModel>();
            foreach (ePubMediaModel model in ListCollection)
            {
                i++;
                if (clear)
                {
                    models.Add(model);
                }
                else
                {

                    if (model.isHeader)
                    {
                        currheader = i;
                    }

                    // After a matching header, items are added without testing until the next
                    // header ends the run. Query "intro" with Intro(0), Setup(1), Tour(2),
                    // Advanced(3) shows Intro, Setup, Tour.
                    if (val)
                    {
                        if (model.isHeader)
                        {
                            val = false;
                        }
                        else
                        {
                            models.Add(model);
                            continue;
                        }

                    }

                    // For query "setup" with Intro(0), Setup(1), Tour(2), Advanced(3), Setup
                    // tips(4), item 1 adds Intro then itself, and item 4 adds Advanced then
                    // itself.
                    if (model.title.IndexOf(txtSearch.Text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        if (model.isHeader)
                        {
                            val = true;
                            headerIndex.Add(currheader, currheader);
                        }
                        else
                        {
                            if (!headerIndex.ContainsKey(currheader))
                            {
                                headerIndex.Add(currheader, currheader);
                                models.Add(ListCollection[currheader]);
                            }
                        }
                        models.Add(model);
                    }
                }
            }
            // Prev/next links and stripes are recomputed on the filtered rows, so previous and
            // next move only through rows that are visible.
            this.BindEpubModelToInnerListView(models);
            ApplyThemeToInnerListViewItems();
            searching = false;
            allDownloadedcheck();
        }

        /// <summary>
        /// Creates fresh row views for the given models. The row state is chosen from status and
        /// downloadStatus: offline or downloaded (checking that the first encrypted part exists),
        /// downloading with its percentage, paused, or waiting; any other model keeps the download
        /// button shown by default.
        /// </summary>
        private void BindEpubModelToInnerListView(List<ePubMediaModel> models)
        {
            foreach (ePubMediaModel model in models)
            {
                if (model.isHeader)
                {
                    ePubMediaItemView header = new ePubMediaItemView();
                    header.header.Text = model.title;
                    header.MediaGrid.Visibility = System.Windows.Visibility.Collapsed;
                    header.HeaderGrid.Visibility = System.Windows.Visibility.Visible;
                    InnerListView.Items.Add(header);
                }
                else
                {
                    ePubMediaItemView item = new ePubMediaItemView();
                    item.DataContext = model;
                    item.MediaGrid.Visibility = System.Windows.Visibility.Visible;
                    item.HeaderGrid.Visibility = System.Windows.Visibility.Collapsed;
                    item.download.Visibility = System.Windows.Visibility.Visible;
                    item.resume.Visibility = System.Windows.Visibility.Collapsed;
                    item.status.Visibility = System.Windows.Visibility.Collapsed;
                    item.delete.Visibility = System.Windows.Visibility.Collapsed;
                    item.waiting.Visibility = System.Windows.Visibility.Collapsed;
                    item.downloading.Visibility = System.Windows.Visibility.Collapsed;

                    if (model.status == BookDownloadStatus.OFFLINE.Value || model.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                    {
                        // A row marked offline whose first encrypted part is missing is reset to
                        // normal and saved, so it can be downloaded again.
                        string file = Directory.GetParent(Path.GetDirectoryName(model.thumbnail)).FullName + "/Video/D_" + model.id + "_1" + GetExtension(model.media[0].downloadUrl);
                        if (!File.Exists(file))
                        {
                            model.downloadPer = 0;
                            model.status = "";
                            model.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                            item.download.Visibility = System.Windows.Visibility.Visible;
                            item.resume.Visibility = System.Windows.Visibility.Collapsed;
                            item.status.Visibility = System.Windows.Visibility.Collapsed;
                            item.delete.Visibility = System.Windows.Visibility.Collapsed;
                            item.waiting.Visibility = System.Windows.Visibility.Collapsed;
                            item.status.Text = "";
                            ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(model.id));
                            Item = model;
                            UpdateStatus(Item);
                        }
                        else
                        {
                            item.download.Visibility = System.Windows.Visibility.Collapsed;
                            item.resume.Visibility = System.Windows.Visibility.Collapsed;
                            item.status.Visibility = System.Windows.Visibility.Visible;
                            item.delete.Visibility = System.Windows.Visibility.Visible;
                            item.waiting.Visibility = System.Windows.Visibility.Collapsed;
                            item.status.Text = BookDownloadStatus.OFFLINE.Value.ToUpper();

                        }
                    }
                    else if (model.status == BookDownloadStatus.DOWNLOADING.Value)
                    {
                        item.download.Visibility = System.Windows.Visibility.Collapsed;
                        item.downloading.Visibility = System.Windows.Visibility.Visible;
                        item.waiting.Visibility = System.Windows.Visibility.Collapsed;
                        item.status.Visibility = System.Windows.Visibility.Visible;
                        item.resume.Visibility = System.Windows.Visibility.Collapsed;
                        item.delete.Visibility = System.Windows.Visibility.Collapsed;
                        item.status.Text = BookDownloadStatus.DOWNLOADING.Value.ToUpper();
                        item.progressRing.Visibility = Visibility.Visible;
                        item.progressRingData = model.downloadPer;
                    }
                    else if (model.status == BookDownloadStatus.PAUSE.Value || model.downloadStatus == ePubMediaDownloadTypes.pause.Value)
                    {
                        item.download.Visibility = System.Windows.Visibility.Collapsed;
                        item.status.Visibility = System.Windows.Visibility.Visible;
                        item.resume.Visibility = System.Windows.Visibility.Visible;
                        item.delete.Visibility = System.Windows.Visibility.Collapsed;
                        item.waiting.Visibility = System.Windows.Visibility.Collapsed;
                        item.downloading.Visibility = System.Windows.Visibility.Collapsed;
                        item.status.Text = Properties.Resources.Paused.ToUpper();
                        item.progressRing.Visibility = Visibility.Collapsed;
                    }

                    else if (model.status == BookDownloadStatus.WAITING.Value)
                    {
                        item.download.Visibility = System.Windows.Visibility.Collapsed;

                        item.downloading.Visibility = System.Windows.Visibility.Collapsed;
                        item.waiting.Visibility = System.Windows.Visibility.Visible;
                        item.status.Visibility = System.Windows.Visibility.Visible;
                        item.resume.Visibility = System.Windows.Visibility.Collapsed;
                        item.delete.Visibility = System.Windows.Visibility.Collapsed;
                        item.status.Text = BookDownloadStatus.WAITING.Value.ToUpper();
                        item.progressRing.Visibility = Visibility.Collapsed;
                    }

                    // Streaming-only items, with no download URL for their first part, lose the
                    // download button.
                    if (model.media != null)
                    {
                        if (model.media.FirstOrDefault() != null)
                        {
                            if (string.IsNullOrEmpty(model.media.FirstOrDefault().downloadUrl))
                            {
                                item.download.Visibility = System.Windows.Visibility.Collapsed;
                            }

                        }
                    }
                    InnerListView.Items.Add(item);
                }
            }
        }


        /// <summary>
        /// When a row loses focus and no row download button was just used, its highlight is
        /// cleared unless it is the current video. Rows hold the item views directly, so the
        /// ListViewItem's DataContext is the view.
        /// </summary>
        private void ListViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!OfflineModel.Instance.downloadButtonsClicked)
                {
                    var listItem = sender as ListViewItem;
                    var itemView = listItem.DataContext as ePubMediaItemView;
                    if (itemView != null)
                    {
                        Console.WriteLine("Media Name " + itemView);
                        var item = itemView.DataContext as ePubMediaModel;
                        if (OfflineModel.Instance.curVidID != null)
                        {
                            if (item.id != OfflineModel.Instance.curVidID)
                            {
                                itemView.Background = Brushes.Transparent;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=ListViewItem_LostFocus ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Loads the newly selected item. One selection change during a search is swallowed. After
        /// a row's download button was used, the selection is put back to the playing row and the
        /// flag is cleared, so the click does not switch video. Otherwise the player is reset,
        /// titles and counters are set, the subtitle path is chosen and toPlayer loads the media.
        /// </summary>
        private void InnerListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (InnerListView.Items.Count > 0)
            {
                if (searching) searching = false;
                else
                {
                    if (OfflineModel.Instance.downloadButtonsClicked)
                    {
                        InnerListView.SelectedIndex = OfflineModel.Instance.curlistIndex;
                        OfflineModel.Instance.downloadButtonsClicked = false;
                    }
                    else
                    {
                        ReplayButtonVisiblity = Visibility.Collapsed;


                        ePubMediaItemView item = InnerListView.SelectedItem as ePubMediaItemView;
                        if (item is ePubMediaItemView)
                        {

                            replayButton.Tag = InnerListView.SelectedIndex;
                            // Header rows have no DataContext, so selecting one only hides the
                            // replay button.
                            if (item.DataContext != null)
                            {
                                selecteditem = null;
                                selecteditem = item.DataContext as ePubMediaModel;
                                OfflineModel.Instance.curVidID = selecteditem.id;
                                OfflineModel.Instance.curlistIndex = InnerListView.SelectedIndex;

                                // Clears timing, subtitle text and labels, and stops the current
                                // media before the new item is loaded.
                                if (PlayTimer != null)
                                {
                                    buffTime = 0;
                                    playtime = 0;
                                    srtText.Text = "";
                                    slider.Value = 0;
                                    PlayTimeText = "00:00:00";
                                    TxtElapsedTimeText = "00:00:00";
                                    StopMedia();
                                }

                                BookTitle.Text = selecteditem.title;
                                ChapterName.Text = selecteditem.subSectionTitle;
                                #region Sequence State Resest
                                currentSequence = 1;
                                currentSrt = 1;
                                sequenceCount = 1;
                                srtcount = 1;
                                #endregion


                                #region checkSequnceOrNot
                                srtFile = "";
                                // For a multi-part item the counters become the number of parts,
                                // and a subtitle path is built when any part has a subtitle URL.
                                if (selecteditem.sequence == "yes")
                                {
                                    sequenceCount = selecteditem.media.Count;
                                    srtcount = selecteditem.media.Count;

                                    for (int index = 0; index < srtcount; index++)
                                    {
                                        if (!String.IsNullOrEmpty(selecteditem.media[index].mediasrtURL))
                                        {
                                            srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[0].mediasrtURL;
                                            break;
                                        }
                                    }
                                }
                                else
                                    srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[0].mediasrtURL;
                                #endregion

                                if (string.IsNullOrEmpty(srtFile))
                                {
                                    toPlayer();
                                }
                                else
                                {
                                    // Makes sure the subtitle's folder exists before a download
                                    // writes into it.
                                    if (!Directory.Exists(Directory.GetParent(srtFile).FullName)) Directory.CreateDirectory(Directory.GetParent(srtFile).FullName);
                                    toPlayer();
                                    // Local subtitles are used only for downloaded items. An
                                    // existing file is parsed; if parsing fails, or the file or
                                    // URL is missing, the file is downloaded and
                                    // DownloadSRTCompleted takes over when it finishes.
                                    if (selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                                    {
                                        if (File.Exists(srtFile) && !string.IsNullOrEmpty(selecteditem.media[0].mediasrtURL))
                                        {

                                            srtData = srtParsing();
                                            if (srtData == null)
                                            {
                                                var rest = new RESTService();
                                                srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[0].mediasrtURL;
                                                rest.DownloadSrtCompletedEvent += new RESTService.downloadSrtCompletedEventHandler(DownloadSRTCompleted);
                                                rest.downloadSrt(selecteditem.media[0].mediasrtURL, srtFile, Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName);
                                            }
                                        }
                                        else
                                        {
                                            var rest = new RESTService();
                                            srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[0].mediasrtURL;
                                            rest.DownloadSrtCompletedEvent += new RESTService.downloadSrtCompletedEventHandler(DownloadSRTCompleted);
                                            rest.downloadSrt(selecteditem.media[0].mediasrtURL, srtFile, Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName);
                                        }
                                    }

                                }
                            }
                        }
                        try
                        {
                            InnerListView.ScrollIntoView(InnerListView.SelectedItem);
                        }
                        catch
                        { }
                    }
                }
                // Runs for every selection change, swallowed ones included, so height and
                // highlighting follow the current state.
                SetMediaGridHeight();
                ApplyThemeToInnerListViewItems();
            }

        }

        /// <summary>
        /// Certificate callback that returns true only when there are no SSL policy errors.
        /// </summary>
        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate
                                                        certification, System.Security.Cryptography.X509Certificates.X509Chain chain,
                                                        System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }


        /// <summary>
        /// Loads selecteditem into the right player. The loop lets a downloaded item whose file is
        /// missing be reset to normal and go round again through the streaming branch.
        /// </summary>
        private void toPlayer()
        {
            playerLoadedOnScreen = true;
            foucsedMediadView = true;
            gridCoverImg.Visibility = System.Windows.Visibility.Collapsed;


            try
            {
                while (true)
                {
                    // Streaming branch: the MediaElement is hidden, the control bar collapsed, and
                    // the browser page loads the URL.
                    if (selecteditem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value)
                    {
                        // The quality parameter is appended to the stored URL only once.
                        // MediaSource holds the URL with "https:/" changed to "http:/";
                        // loadHTML5Player changes it back for the browser.
                        string quality = "?quality=720p";
                        // When the same stream is already loaded, only the position is moved to
                        // the slider; otherwise the player is stopped and given the new source.
                        if (this.MediaSource == new Uri(selecteditem.media[0].mediaURL.Replace("https:/", "http:/"), UriKind.Absolute))
                        {
                            Media.Position = TimeSpan.FromMilliseconds(slider.Value);
                        }
                        else
                        {
                            StopMedia();
                            if (!selecteditem.media[0].mediaURL.EndsWith(quality))
                                selecteditem.media[0].mediaURL = selecteditem.media[0].mediaURL + quality;
                            MediaSource = new Uri(selecteditem.media[0].mediaURL.Replace("https:/", "http:/"), UriKind.Absolute);
                        }
                        Media.Visibility = Visibility.Collapsed;
                        HTMLPlayerGrid.Visibility = System.Windows.Visibility.Visible;
                        MediaControlBorder.Visibility = System.Windows.Visibility.Collapsed;

                        loadHTML5Player(MediaSource);

                        break;


                    }

                    if (selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                    {

                        MediaControlBorder.Visibility = System.Windows.Visibility.Visible;

                        string downloadPath = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/Video/D_" + selecteditem.id + "_1" + GetExtension(selecteditem.media[0].downloadUrl);
                        // Downloaded but first part missing: the model is reset and saved, the row
                        // shows the download button, and continue sends the item through the
                        // streaming branch.
                        if (!File.Exists(downloadPath))
                        {

                            selecteditem.downloadPer = 0;
                            selecteditem.status = "";
                            selecteditem.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                            var item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(selecteditem.id));
                            item = selecteditem;
                            UpdateStatus(item);
                            ePubMediaItemView tItem = InnerListView.SelectedItem as ePubMediaItemView;
                            if (tItem is ePubMediaItemView)
                            {
                                tItem.download.Visibility = Visibility.Visible;
                                tItem.downloading.Visibility = Visibility.Collapsed;
                                tItem.delete.Visibility = Visibility.Collapsed;
                                tItem.status.Visibility = Visibility.Collapsed;
                                tItem.resume.Visibility = Visibility.Collapsed;
                                tItem.progressRing.Visibility = Visibility.Collapsed;
                                tItem.status.Text = "";
                            }
                            continue;
                        }
                        else
                        {
                            // Decrypts part 1 into a new random folder under a GUID name ending
                            // "_1" plus the part's extension, then plays that copy.
                            string randomVideoFile = "";
                            randomDir = WinOfflineReader.Utils.RandomDirectory.createRandomDirectory();
                            randomVideoFile = randomDir + "\\" + Guid.NewGuid().ToString() + "_1" + GetExtension(selecteditem.media[0].downloadUrl);


                            string decryptFilePath = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "\\Video\\D_" + selecteditem.id + "_1" + GetExtension(selecteditem.media[0].downloadUrl);

                            SymetricDEncrypt.DecryptVideoFile(decryptFilePath, randomVideoFile, selecteditem.id);

                            StopMedia();

                            MediaSource = new Uri(randomVideoFile, UriKind.Absolute);


                            // Items that are not multi-part always restart at part 1.
                            if (selecteditem.sequence != "yes")
                            {
                                currentSequence = 1;
                                currentSrt = 1;
                            }
                            Media.Visibility = Visibility.Visible;

                            HTMLPlayerGrid.Visibility = Visibility.Collapsed;
                            // Navigating the browser to a blank page stops any stream still
                            // playing there.
                            if (webBrowserVideo != null)
                            {
                                webBrowserVideo.Navigate("about:blank");
                            }

                        }

                        // Recomputes the height now that the control bar is visible again.
                        SetMediaGridHeight();
                        break;

                    }
                }


            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=toPlayer, Download Status="+ selecteditem.downloadStatus+" ,message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Closes the alert popup when its timer fires, stopping the timer so it fires once.
        /// </summary>
        private void PopupTiming(object sender, EventArgs e)
        {
            popupTimer.Stop();
            alert.IsOpen = false;
        }

        /// <summary>
        /// Deletes the temporary folder of decrypted video; failures, such as a file still open,
        /// are only logged.
        /// </summary>
        private void videoFileDelete()
        {
            try
            {
                System.IO.Directory.Delete(randomDir, true);
            }
            catch (Exception exc) {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=videoFileDelete, message="+ exc.Message
                            });
                }
                catch (Exception exc2) { }
            }
        }

        /// <summary>
        /// Turns a path into a flat subtitle file name: slashes, backslashes, colons and dots are
        /// removed, and ".srt" is added. "subs/ep1.srt" becomes "subsep1srt.srt", then the
        /// "srt.srt" replacement gives "subsep1.srt".
        /// </summary>
        private string TrimURL(string str)
        {
            str = str.Replace('/', ' ').Trim().Replace('\\', ' ').Trim().Replace(':', ' ').Trim().Trim().Replace('.', ' ').Replace(" ", "").Trim();
            str = str + ".srt";
            str = str.Replace("srt.srt", ".srt");
            return str;
        }


        /// <summary>
        /// Called when a subtitle download finishes. While parts remain, it starts the next part
        /// that has a URL and returns; parts with an empty URL are skipped by looping. Once past
        /// srtcount, it parses the subtitle of the part being played. With srtcount 3 and part 2
        /// empty, after part 1 it skips 2 and fetches 3; after part 3 it parses.
        /// </summary>
        public void DownloadSRTCompleted()
        {
            gridCoverImg.Visibility = System.Windows.Visibility.Collapsed;
            try
            {

                while (true)
                {
                    currentSrt++;
                    if (srtcount >= currentSrt)
                    {

                        if (selecteditem.media[currentSrt - 1].mediasrtURL != "")
                        {
                            var rest = new RESTService();
                            srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[currentSrt - 1].mediasrtURL;
                            // Each download gets its own RESTService whose completion calls back
                            // here, so the fetches run one after another, not in parallel.
                            rest.DownloadSrtCompletedEvent += new RESTService.downloadSrtCompletedEventHandler(DownloadSRTCompleted);

                            rest.downloadSrt(selecteditem.media[currentSrt - 1].mediasrtURL, srtFile, Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName);
                            break;
                        }
                    }
                    else
                    {
                        srtFile = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/" + selecteditem.media[currentSequence - 1].mediasrtURL;
                        if (File.Exists(srtFile))
                        {
                            srtData = srtParsing();
                        }

                        ReplayButtonVisiblity = Visibility.Collapsed;
                        Media.UpdateLayout();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {

                                "log function=DownloadSRTCompleted message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Takes the extension from the last dot and drops any query: "v.mp4?token=a" gives ".mp4".
        /// A URL without an extension gives an empty string.
        /// </summary>
        private string GetExtension(string downloadUrl)
        {
           return  Path.GetExtension(downloadUrl).Split('?')[0];
        }

        /// <summary>
        /// Parses srtFile, choosing the subtitle format from its file name. If the first attempt
        /// fails, the file is copied to temp.srt in the same folder and that copy is parsed, with
        /// the format chosen from that name. Any failure of the second attempt returns null.
        /// </summary>
        private List<SubtitleItem> srtParsing()
        {
            SubParser subParser = new SubParser();
            string name = Path.GetFileName(srtFile);


            try
            {
                try
                {
                    using (FileStream fileStream = File.OpenRead(srtFile))
                    {
                        SubtitlesFormat format = subParser.GetMostLikelyFormat(name);
                        return subParser.ParseStream(fileStream, Encoding.UTF8, format);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Message :-49-: " + ex.ToString());

                    if (File.Exists(srtFile))
                    {
                        File.Copy(srtFile, Path.Combine(Path.GetDirectoryName(srtFile), "temp.srt"), true);
                    }
                    using (FileStream fileStream = File.OpenRead(Path.Combine(Path.GetDirectoryName(srtFile), "temp.srt")))
                    {
                        SubtitlesFormat format = subParser.GetMostLikelyFormat("temp.srt");
                        return subParser.ParseStream(fileStream, Encoding.UTF8, format);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("srtParsing ::: - :: " + ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// A failed local playback, or one with nothing selected, clears the source and reloads
        /// through toPlayer, which decrypts the file again; playback resumes when the toggle is on.
        /// Streaming failures are not handled here.
        /// </summary>
        private void Media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (this.selecteditem == null || this.selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
            {

                MediaSource = null;
                toPlayer();
                if (togglePlayBtn.IsChecked.Value == true)
                {
                    Media.Play();
                }
            }
        }

        /// <summary>
        /// On a network change, an online result reloads a stream or an empty player; an offline
        /// result shows a toast and reloads a downloaded item. Both branches run on the dispatcher,
        /// because this event is raised off the UI thread.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            var isAvail = RESTService.Instance.IsInternetAvailable("");
            if (isAvail)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MediaSource == null || !MediaSource.IsFile)
                    {
                        MediaSource = null;
                        toPlayer();
                    }
                }));
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Toast.Show(WinOfflineReader.Properties.Resources.Please_Check_InternetConnection);

                    if (this.selecteditem != null && this.selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                    {
                        MediaSource = null;
                        toPlayer();
                    }
                }));
            }
        }

        /// <summary>
        /// Resets timing for the newly opened source and starts the tick timer. A 2 min 5 s file
        /// sets duration to 125000, the slider to 0..125000 and the remaining label to "- 02:05";
        /// with no known duration the slider maximum is 0.
        /// </summary>
        private void Media_MediaOpened(object sender, RoutedEventArgs e)
        {
            progressRing.IsActive = false;
            playtime = 0;
            buffTime = 0;
            TimerStart = DateTime.Now;
            duration = 0;
            if (Media.NaturalDuration.HasTimeSpan)
            {

                duration = Media.NaturalDuration.TimeSpan.TotalMilliseconds;
                PlayTimeText = Media.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss");
            }
            else
            {
                duration = 0;
            }
            slider.Maximum = duration;
            slider.Value = 0;
            TxtElapsedTimeText = Media.Position.ToString(@"hh\:mm\:ss");
            SliderLocked = false;
            PlayTimer.Start();
        }

        /// <summary>
        /// At the end of an item, autoplay moves the selection to the next media row, whose loading
        /// is done by SelectionChanged; otherwise the replay button is shown. When autoplay is on
        /// and there is no next row, nothing else changes.
        /// </summary>
        private void LastVideoCase(ePubMediaModel Obj)
        {
            togglePlayBtn.IsChecked = false;
            if (Obj.nextvideoPlay)
            {
                PlayNextMedia();
            }
            else
            {
                ReplayButtonVisiblity = Visibility.Visible;
            }
        }

        /// <summary>
        /// Per-tick update for the native player. It reads and parses srtFile again on every tick,
        /// then updates the labels, the slider and the subtitle text while playing, or runs the
        /// end-of-media steps once the position reaches the duration.
        /// </summary>
        private void VideoPlaying(object sender, EventArgs e)
        {


            srtData = srtParsing();


            if (MediaSource != null && MediaSource.IsFile)
            {
                string filename = System.IO.Path.GetFileName(MediaSource.LocalPath);
                // A local source with this file name returns before any update.
                if (filename == "Sample.wmv") { return; }
            }

            // A checked CC toggle means captions are hidden.
            Boolean play = !ToggoleCC.IsChecked.Value;
            try
            {

                srtText.Text = "";

                if (duration > Media.Position.TotalMilliseconds)
                {
                    // Nothing is updated while buffering, so the labels stay at the last position.
                    if (Media.IsBuffering != true)
                    {
                        // Remaining time is the slider maximum minus the position: maximum 125000
                        // and position 65000 leave 60000, shown as "- 01:00".
                        TimeSpan duration1 = TimeSpan.FromMilliseconds(slider.Maximum);
                        TimeSpan TL = duration1 - Media.Position;
                        playtime = Media.Position.TotalMilliseconds;

                        // The slider is not moved while the user drags it, so the thumb does not
                        // jump away from the pointer.
                        if (!SliderLocked)
                        { slider.Value = Media.Position.TotalMilliseconds; }

                        TxtElapsedTimeText = Media.Position.ToString(@"hh\:mm\:ss");
                        PlayTimeText = TL.ToString(@"hh\:mm\:ss");
                        TimeSpan s = Media.Position;
                        if (srtData == null || srtData.Count == 0)
                        {
                            ToggoleCC.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            ToggoleCC.Visibility = Visibility.Visible;
                            if (play)
                            {
                                if (srtData != null)
                                {
                                    // Cue times are in milliseconds and both ends are inclusive;
                                    // only the first matching cue's lines are shown, joined by new
                                    // lines.
                                    var Matches = from x in srtData
                                                  where playtime >= x.StartTime && playtime <= x.EndTime
                                                  select x;

                                    List<SubtitleItem> activeCues = new List<SubtitleItem>(Matches);

                                    if (activeCues.Count > 0)
                                    {
                                        for (int i = 0; i < activeCues[0].Lines.Count; i++)
                                        {
                                            if (string.IsNullOrEmpty(srtText.Text))
                                                srtText.Text = srtText.Text + activeCues[0].Lines[i].ToString();
                                            else
                                                srtText.Text += Environment.NewLine + activeCues[0].Lines[i].ToString();

                                            // Subtitles are lifted above the control bar: in
                                            // fullscreen by the bar's height plus 10 (a 50 px bar
                                            // gives -60), in normal view by 30, and by 10 when the
                                            // bar is hidden.
                                            if (myIsWindowsMaximizedState)
                                            {
                                                if (MediaControlBorder.Visibility == Visibility.Visible)
                                                    srtText.RenderTransform = new TranslateTransform() { Y = -1.0 * (MediaControlBorder.Height + 10) };
                                                else
                                                    srtText.RenderTransform = new TranslateTransform() { Y = -10 };
                                            }
                                            else
                                            {
                                                if (MediaControlBorder.Visibility == Visibility.Visible)
                                                    srtText.RenderTransform = new TranslateTransform() { Y = -30 };
                                                else
                                                    srtText.RenderTransform = new TranslateTransform() { Y = -10 };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // End of media: labels reset and the timer stops, so this branch runs once;
                    // then the cover with the thumbnail is shown and LastVideoCase decides what
                    // follows.
                    buffTime = 0;
                    slider.Value = 0;
                    PlayTimeText = "00:00:00";
                    TxtElapsedTimeText = "00:00:00";
                    playtime = 0;
                    PlayTimer.Stop();


                    gridCoverImg.Visibility = System.Windows.Visibility.Visible;
                    Keyboard.Focus(replayButton);
                    replayButton.Focus();
                    if (InnerListView.SelectedIndex > -1)
                    {
                        txtclickortap.Visibility = Visibility.Collapsed;
                        ePubMediaItemView item = (InnerListView.Items[InnerListView.SelectedIndex] as ePubMediaItemView);
                        ePubMediaModel Nitem = item.DataContext as ePubMediaModel;
                        BitmapImage bitmap = new BitmapImage(new Uri(Nitem.thumbnail));

                        ImageBrush Pimage = new ImageBrush(bitmap);
                        imgThumnail.Stretch = Stretch.Uniform;
                        imgThumnail.Source = bitmap;
                        LastVideoCase(Nitem);
                    }
                    else
                    {
                        ePubMediaModel Nitem = selecteditem;
                        if (Nitem != null) LastVideoCase(Nitem);
                    }


                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {

                                "log function=VideoPlaying message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }

        /// <summary>
        /// Switches to another part of a multi-part item. The temporary decrypted files are deleted
        /// on the thread pool, playback is stopped, a streaming item gets the part's URL, and the
        /// replay button is shown with pauseClicked set so the play path resumes.
        /// </summary>
        private void SequencePlay(ePubMediaModel mdl, int currentSequence)
        {

            try
            {
                string downloadPath = Directory.GetParent(Path.GetDirectoryName(selecteditem.thumbnail)).FullName + "/Video/" + TrimURL(selecteditem.media[currentSequence - 1].mediasrtURL);
                ThreadPool.QueueUserWorkItem(_ => { try { System.IO.Directory.Delete(randomDir, true); } catch (Exception exception) { Console.WriteLine("Message :-137-: " + exception.ToString()); } });
                StopMedia();
                if (selecteditem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value)
                {
                    MediaSource = new Uri(selecteditem.media[currentSequence - 1].mediaURL.Replace("https:/", "http:/"), UriKind.Absolute);
                }

                pauseClicked = true;
                ReplayButtonVisiblity = Visibility.Visible;
                replayButton.Margin = new Thickness(0, 0, 0, 0);
                progressRing.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                                "log function=SequencePlay message="+ex.Message
                            });
                }
                catch (Exception exc) { }
            }
        }
        private void MediaControlBorder_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds the length of a stall to buffTime, counting only stalls after playback has started;
        /// a 1.5 s stall adds 1500.
        /// </summary>
        private void Media_BufferingEnded(object sender, RoutedEventArgs e)
        {
            if (playtime > 0)
            {
                TimeSpan buffDiff = DateTime.Now - buffStart;
                buffTime += buffDiff.TotalMilliseconds;
            }
            progressRing.IsActive = false;
        }

        private void Media_BufferingStarted(object sender, RoutedEventArgs e)
        {
            if (playtime > 0) buffStart = DateTime.Now;
            progressRing.IsActive = true;
        }

        /// <summary>
        /// The 0..100 slider maps to MediaElement volume 0..1, so 35 gives 0.35. volume.Tag records
        /// which icon is shown (0 muted, 1 not) so the image is replaced only when that state
        /// changes. In browser mode the same value is sent to the page.
        /// </summary>
        private void volslider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Media.Volume = volslider.Value / 100;
            if (Media.Volume == 0)
            {
                volume.Tag = 0;
                volume.Source = new BitmapImage(new Uri("/Images/mute.png", UriKind.RelativeOrAbsolute));
            }
            else if (volume != null && Convert.ToInt32(volume.Tag) == 0)
            {
                volume.Tag = 1;
                volume.Source = new BitmapImage(new Uri("/Images/Volume.png", UriKind.RelativeOrAbsolute));
            }

            try
            {
                if (HTMLPlayerGrid.Visibility == Visibility.Visible)
                {
                    try
                    {
                        if (webBrowserVideo != null)
                        {
                            using (var jsContext = new AutoJSContext(webBrowserVideo.Window))
                            {
                                jsContext.EvaluateScript("setVolume(" + Media.Volume.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")", webBrowserVideo.Window.DomWindow);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("setVolume :: " + ex.Message);
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine("Message :-86-: " + ex.ToString()); }
        }

        /// <summary>
        /// Clicking the video flips the play toggle.
        /// </summary>
        private void Media_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            togglePlayBtn.IsChecked = !togglePlayBtn.IsChecked;
        }

        private void mediaGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Leaves fullscreen only when the flag is set: it restores the toolbar row, the 400 px
        /// list column and the star-sized media column, and brings back the control bar for the
        /// native player. The routed event's second argument is its Source, so listeners receive
        /// false there.
        /// </summary>
        private void NormalScreen_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (myIsWindowsMaximizedState)
            {
                myIsWindowsMaximizedState = false;
                srtText.FontSize = 16.2;
                this.RaiseEvent(new RoutedEventArgs(PdfView.FullScreenEvent, false));
                MediaGridBorder.BorderThickness = new Thickness(0, 0, 0, 0);
                double height = System.Windows.SystemParameters.FullPrimaryScreenWidth;

                toolbarRow.Height = new GridLength(114);
                ListColumn.Width = new GridLength(400);
                MediaColumn.Width = new GridLength(1, GridUnitType.Star);
                ListgridBorder.Margin = new Thickness(0, 0, 0, 0);
                MediaControlBorder.Margin = new Thickness(0, 0, 0, 0);
                if (HTMLPlayerGrid.Visibility != Visibility.Visible && replayButton.Visibility != Visibility.Visible)
                {
                    MediaControlBorder.Opacity = 1;
                    MediaControlBorder.Visibility = System.Windows.Visibility.Visible;
                }

                // Simulates a window resize so that the buttons respond to the Escape key again.
                Application.Current.MainWindow.Height = Application.Current.MainWindow.Height - 1;
            }



        }

        /// <summary>
        /// True while the slider thumb is dragged; VideoPlaying then leaves the slider alone.
        /// </summary>
        private bool SliderLocked = false;
        /// <summary>
        /// Set by a pause, and by SequencePlay; the play handler then resumes instead of starting
        /// over, and Space checks the toggle.
        /// </summary>
        private bool pauseClicked = false;

        /// <summary>
        /// Set once toPlayer has run; the main-window key handler ignores Space and Escape until
        /// then.
        /// </summary>
        private bool playerLoadedOnScreen = false;
        private bool foucsedMediadView = false;
        /// <summary>
        /// Time of the last window resize event, used by WindowResized to measure the gap between
        /// events.
        /// </summary>
        private DateTime LastResizeEvent = DateTime.UtcNow;
        /// <summary>
        /// Hides the fullscreen control bar after the mouse stops; ePubMediaView_MouseMove sets its
        /// interval and starts it.
        /// </summary>
        private DispatcherTimer timerforSlider = new DispatcherTimer();


        /// <summary>
        /// Enters fullscreen. The current height is saved for the return, and the flag is set
        /// before the layout changes so SetMediaGridHeight leaves the new size alone.
        /// </summary>
        private void fullScreen_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            LastHeight = mediaGrid.ActualHeight;
            togglePlayBtn.Focus();

            myIsWindowsMaximizedState = true;

            srtText.FontSize = 22;
            this.RaiseEvent(new RoutedEventArgs(PdfView.FullScreenEvent, true));
            MediaGridBorder.BorderThickness = new Thickness(0, 0, 0, 0);

            double height = System.Windows.SystemParameters.FullPrimaryScreenHeight;
            double width = System.Windows.SystemParameters.FullPrimaryScreenWidth;
            // Toolbar and list are collapsed to zero and the media column is given the primary
            // screen's full width.
            toolbarRow.Height = new GridLength(0);
            MediaColumn.Width = new GridLength(width);
            ListColumn.Width = new GridLength(0);


            SliderWidth = width - 265;

            // The grid is made taller than the screen by the content border height plus 10 px.
            height = height + ContentGridBorder.ActualHeight + 10;

            mediaGrid.Height = height;

            MediaControlBorder.Visibility = System.Windows.Visibility.Collapsed;
            // A negative top margin equal to its height pulls the hidden bar up over the video,
            // where a mouse move reveals it.
            MediaControlBorder.Margin = new Thickness(0, -1.0 * MediaControlBorder.Height, 0, 0);

            if (HTMLPlayerGrid.Visibility == Visibility.Visible)
            {
                // The browser player is sized to the new grid, 10 px shorter, with the screenshot
                // image matched to it.
                HTMLPlayerGrid.Height = mediaGrid.Height - 10;
                HTMLPlayerGrid.Width = mediaGrid.Width;
                HTMLPlayerImage.Width = HTMLPlayerGrid.Width;
                HTMLPlayerImage.Height = HTMLPlayerGrid.Height;
            }
            Toast.Show(Properties.Resources.ToExitFullScreen);
        }

        /// <summary>
        /// Records that captions are turned off; the value is sent to the browser page when its
        /// next document completes.
        /// </summary>
        private void ControlCCEnabled_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            SubTitleEnabled = false;
        }



        private void ControlCC_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            SubTitleEnabled = true;
        }

        /// <summary>
        /// In fullscreen the tick hides the control bar; in normal view it shows the bar again for
        /// the native player when the replay button is not visible.
        /// </summary>
        private void timerforSlider_Tick(object sender, EventArgs e)
        {
            if (myIsWindowsMaximizedState)
            {
                MediaControlBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (HTMLPlayerGrid.Visibility != Visibility.Visible && replayButton.Visibility != Visibility.Visible)
            {
                MediaControlBorder.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void MediaControlBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!myIsWindowsMaximizedState)
            {
                // Outside fullscreen, the slider width is the media border width minus 225 px for
                // the other controls.
                var width = MediaGridBorder.ActualWidth - 225;
                _sliderWidth = width;
                SliderWidth = width;
            }
        }

        /// <summary>
        /// Returns to the bookshelf: re-enables it, detaches the main-window handlers, stops
        /// playback in the player in use, deletes the temporary decrypted folder (trying once more
        /// after a failure), forces a garbage collection, raises ReaderEvent, then closes the media
        /// and clears the list before giving the shelf focus.
        /// </summary>
        private void backShelf_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            BookShelfRef.IsEnabled = true;
            this.IsEnabled = false;

            Application.Current.MainWindow.MouseMove -= ePubMediaView_MouseMove;
            Application.Current.MainWindow.KeyUp -= ePubMediaView_KeyUp;

            if (selecteditem != null)
            {
                if (selecteditem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value)
                {
                    html5Stop();
                }
                else
                {
                    Media.Stop();
                }
                StopMedia();
            }

            try
            {
                if (randomDir != null)
                {
                    System.IO.Directory.Delete(randomDir, true);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Message :-139-: " + exc.ToString());
                try
                {
                    if (randomDir != null)
                    {
                        System.IO.Directory.Delete(randomDir, true);
                    }
                }
                catch (Exception exc2)
                {
                    Console.WriteLine("Message :-96-: " + exc2.ToString());
                }
            }


            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            ReaderEvent(sender, e);
            Media.Close();
            InnerListView.Items.Clear();
            InnerListView.DataContext = null;
            InnerListView.Items.Refresh();
            InnerListView.UpdateLayout();
            this.UpdateLayout();
            BookShelfRef.Focusable = true;
            BookShelfRef.Focus();
            Keyboard.Focus(BookShelfRef);
        }
        /// <summary>
        /// Resets the player: null labels become "00:00" and "- 00:00", the slider returns to 0,
        /// the timer stops, the toggle is cleared and the source is dropped.
        /// </summary>
        private void StopMedia()
        {
            TxtElapsedTimeText = null;
            PlayTimeText = null;
            slider.Value = 0;
            PlayTimer.Stop();
            togglePlayBtn.IsChecked = false;
            Media.Stop();
            Media.Position = new TimeSpan(0);
            MediaSource = null;
            Media.Clock = null;
        }

        /// <summary>
        /// When playback has not started and the subtitle file exists, the cover is hidden and
        /// playback starts in the player in use. After a pause it resumes; the native player seeks
        /// back to the last recorded position. In any other case only the pause flag is cleared.
        /// </summary>
        private void Play_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            togglePlayBtn.Focus();
            if (playtime == 0 && File.Exists(srtFile))
            {
                gridCoverImg.Visibility = System.Windows.Visibility.Collapsed;
                togglePlayBtn.IsChecked = true;
                if (HTMLPlayerGrid.Visibility == Visibility.Visible)
                {
                    html5Play();
                }
                else
                {
                    Media.Play();
                }
            }
            else if (pauseClicked)
            {
                if (HTMLPlayerGrid.Visibility == Visibility.Visible)
                {
                    html5Play();
                }
                else
                {
                    Media.Play();
                    Media.Position = TimeSpan.FromMilliseconds(playtime);
                }
            }
            pauseClicked = false;

        }

        /// <summary>
        /// Uses the same width rule as MediaControlBorder_SizeChanged once the control has a width;
        /// before layout the width is left automatic (NaN).
        /// </summary>
        private void MediaControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MediaControl.ActualWidth > 0)
            {
                var width = MediaGridBorder.ActualWidth - 225;
                _sliderWidth = width;
                SliderWidth = width;
            }
            else SliderWidth = double.NaN;
        }

        private void slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            SliderLocked = true;
        }

        /// <summary>
        /// Releasing the thumb unlocks the slider and seeks to where it was dropped.
        /// </summary>
        private void slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            SliderLocked = false;
            Media.Position = TimeSpan.FromMilliseconds(slider.Value);
        }

        private void pause_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            pause_MouseLeftButtonDown(sender, e, false);
        }

        /// <summary>
        /// Marks the player paused and clears the toggle and the ring. Only the native player is
        /// paused here; with fromJSEvent true, or in browser mode, no pause call is made.
        /// </summary>
        private void pause_MouseLeftButtonDown(object sender, RoutedEventArgs e, Boolean fromJSEvent)
        {
            pauseClicked = true;
            togglePlayBtn.IsChecked = false;
            progressRing.IsActive = false;
            if (selecteditem != null && !fromJSEvent)
            {
                if (HTMLPlayerGrid.Visibility != Visibility.Visible)
                {
                    Media.Pause();
                }
            }
        }

        /// <summary>
        /// Each wheel event changes the volume by one slider step, whatever the size of the delta;
        /// volslider_ValueChanged applies it.
        /// </summary>
        private void MediaGridBorder_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                volslider.Value += 1;
            else
                volslider.Value -= 1;

        }
        #region DiscSelector_SelectionChanged

        /// <summary>
        /// Replaces the media state with the disc's subsections and selects the first media
        /// reference of the first subsection. Errors while building the state are logged; if the
        /// playlist has entries, the reader grid is shown and loadMedia rebuilds the list.
        /// </summary>
        internal void SwitchDisc(Disc disc)
        {
            CourseName.Text = disc.Title;
            try
            {

                ePubMediaViewModel.Instance.MediaList = null;

                try
                {
                    if (disc != null)
                    {
                        ePubMediaViewModel.Instance.MediaList = new CurrentMediaState();
                        ePubMediaViewModel.Instance.MediaList.Playlist = disc.SubSections.ToList();
                        ePubMediaViewModel.Instance.MediaList.SelectedVideo = ePubMediaViewModel.Instance.MediaList.Playlist.First().MediaRefs.First().IdRef;
                    }

                }
                catch (Exception ex)
                {
                    try
                    {
                        File.AppendAllLines(OfflineModel.Instance.LogFile,
                            new string[]
                                {

                                    "log function= JSonConvert ,message="+ex.Message
                                });
                    }
                    catch (Exception exc) { }
                }

                if (ePubMediaViewModel.Instance.MediaList.Playlist.Any())
                {

                    readerGrid.Visibility = Visibility.Visible;
                    backShelf.Visibility = Visibility.Visible;
                    if (!ReaderViewModel.Instance.srtEnabled)
                    {
                        ToggoleCC.IsChecked = false;
                    }
                    else
                    {
                        ToggoleCC.IsChecked = true;
                    }

                    loadMedia();
                    ReplayButtonVisiblity = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    File.AppendAllLines(OfflineModel.Instance.LogFile,
                        new string[]
                            {
                            "log function=CallBack message="+ex.Message}
                            );
                }
                catch (Exception exc) { }
            }

        }
        #endregion DiscSelector_SelectionChanged


        #region KEY BUTTON EVENTS
        /// <summary>
        /// Escape leaves fullscreen when the key reaches this control.
        /// </summary>
        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                NormalScreen_MouseLeftButtonDown(null, null);
            }

            IInputElement focused = FocusManager.GetFocusedElement(this);
            IInputElement keyboardFocus = Keyboard.FocusedElement;
            DumpFocus();
        }

        /// <summary>
        /// Finds the name or type name of the element that has keyboard focus.
        /// </summary>
        private void DumpFocus()
        {

            var ie = Keyboard.FocusedElement;
            if (ie == null) return;
            var fe = ie as FrameworkElement;
            string name;
            if (fe != null)
            {
                name =
                !string.IsNullOrWhiteSpace(fe.Name) ?

                    fe.Name : fe.GetType().ToString();
            }
            else
            {
                var fce = ie as FrameworkContentElement;
                if (fce != null)
                {
                    name =
                    !string.IsNullOrWhiteSpace(fce.Name)
                        ? fce.Name : fce.GetType().ToString();
                }
            }
        }
        #endregion



        #region DELETE THE VIDEO Event



        /// <summary>
        /// Cancels the delete panel; for a streaming item, the live browser replaces the screenshot
        /// that was shown while the panel was open.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            deleteBorder.Visibility = Visibility.Collapsed;
            if (selecteditem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value)
            {

                playerHideImageFrame();
            }

        }

        /// <summary>
        /// Saves the model's download state by running an ePubMediaCommand with the updateStatus
        /// action.
        /// </summary>
        private void UpdateStatus(ePubMediaModel item)
        {
            ePubMediaCommand Ecommand = new ePubMediaCommand();
            Ecommand.action = ePubMediaEvents.updateStatus.Value;
            Ecommand.item = item;
            Ecommand.execute();
        }

        /// <summary>
        /// Confirms deletion of the item stored in delete.Tag: the model is reset to normal and
        /// saved, the encrypted file of every part, Video/D_{id}_{n}{ext}, is deleted, and the row
        /// shows the download button. File.Delete does not fail for a file that does not exist.
        /// </summary>
        private void delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ePubMediaModel item = delete.Tag as ePubMediaModel;

            try
            {
                for (int i = 0; i < InnerListView.Items.Count; i++)
                {
                    ePubMediaItemView Nitem = InnerListView.Items[i] as ePubMediaItemView;
                    ePubMediaModel mItem = Nitem.DataContext as ePubMediaModel;
                    if (mItem != null)
                    {
                        if (item.id.Equals(mItem.id))
                        {
                            item.status = "";

                            item.downloadPer = 0;
                            item.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                            Nitem.DataContext = null;
                            Nitem.DataContext = item;
                            UpdateStatus(item);

                            for (int z = 0; z < item.media.Count; z++)
                            {
                                string file = Directory.GetParent(Path.GetDirectoryName(item.thumbnail)).FullName + "/Video/D_" + item.id + "_" + (z + 1) + GetExtension(item.media[z].downloadUrl);
                                File.Delete(file);
                            }

                            Nitem.delete.Visibility = System.Windows.Visibility.Collapsed;
                            Nitem.download.Visibility = System.Windows.Visibility.Visible;
                            Nitem.downloading.Visibility = System.Windows.Visibility.Collapsed;
                            Nitem.resume.Visibility = System.Windows.Visibility.Collapsed;
                            Nitem.waiting.Visibility = System.Windows.Visibility.Collapsed;
                            Nitem.status.Text = "";
                            Nitem.status.Visibility = System.Windows.Visibility.Collapsed;
                            ePubMediaModel Item = ePubMediaViewModel.Instance.VideoList.FirstOrDefault(x => x.id.Equals(item.id));
                            Item = item;

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Message  ::--311--::  " + ex.ToString());
            }
            deleteBorder.Visibility = Visibility.Collapsed;
            allDownloadedcheck();
            // When the deleted item is the one selected, toPlayer reloads it, now through the
            // streaming branch.
            if (selecteditem.id == item.id)
            {
                toPlayer();
            }
            if (selecteditem.downloadStatus != ePubMediaDownloadTypes.downloaded.Value)
            {
                playerHideImageFrame();
            }
        }

        /// <summary>
        /// Volume kept from before muting, restored on unmute: at 0.6, muting stores 0.6 and sets
        /// the slider to 0; unmuting sets volume 0.6 and the slider 60, which also runs
        /// volslider_ValueChanged.
        /// </summary>
        private double prevVolume = 0;
        private void volume_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (Media.Volume == 0)
            {
                Media.Volume = prevVolume;
                volslider.Value = Media.Volume * 100;
                volume.Tag = 1;
                volume.Source = new BitmapImage(new Uri("/Images/Volume.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                prevVolume = Media.Volume;
                Media.Volume = 0;
                volslider.Value = Media.Volume * 100;
                volume.Tag = 0;
                volume.Source = new BitmapImage(new Uri("/Images/mute.png", UriKind.RelativeOrAbsolute));
            }
        }



        /// <summary>
        /// Forces software rendering for the hosting window, disables the bookshelf so input stays
        /// in this view, and puts focus on the course name.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Interop.HwndTarget hwt = (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource)?.CompositionTarget;
                if (hwt != null) hwt.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Message :-50-: " + ex.ToString());
            }
            BookShelfRef.IsEnabled = false;
            this.IsEnabled = true;
            CourseName.Focus();


        }

        #endregion


        /// <summary>
        /// Clears the search first, which rebuilds the rows from the old list, then SwitchDisc
        /// loads the chosen disc's playlist.
        /// </summary>
        private void DiscSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            txtSearch.Text = "";
            SwitchDisc(cb.SelectedItem as Disc);


        }
        private void PrevVideo_Click(object sender, RoutedEventArgs e)
        {
            PlayPreviousMedia();
        }

        private void NextVideo_Click(object sender, RoutedEventArgs e)
        {
            PlayNextMedia();
        }

        /// <summary>
        /// Hides the replay button and sets the toggle on. A downloaded item keeps its source, is
        /// stopped (which clears the source) and is given the same source again, so the
        /// MediaElement reopens it from the start; a streaming item is told to play through the
        /// page.
        /// </summary>
        private void replayButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ReplayButtonVisiblity = Visibility.Collapsed;
            togglePlayBtn.IsChecked = true;
            if (selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
            {
                var source = MediaSource;
                StopMedia();
                Media.Visibility = Visibility.Visible;
                MediaSource = source;
                Media.Play();
            }
            else
            {
                html5Play();
            }
        }

        private void ClearSearchIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtSearch.Text = String.Empty;
        }

        /// <summary>
        /// Enter or Space confirms the delete, as a click does.
        /// </summary>
        private void Delete_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == Key.Return || e.Key == Key.Space) || e.Key == Key.Return)
            {
                delete_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Enter or Space cancels the delete panel, as a click does.
        /// </summary>
        private void TextBlock_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == Key.Return || e.Key == Key.Space) || e.Key == Key.Return)
            {
                TextBlock_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Each value change seeks the MediaElement to the new value in milliseconds.
        /// </summary>
        private void Seek_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Media.Position = TimeSpan.FromMilliseconds(e.NewValue);
        }
    }
}

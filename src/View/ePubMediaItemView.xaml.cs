/*
 * A list-row control for one ePub media entry: it shows that entry's download state through the
 * download, downloading, resume and delete borders, a status label and a two-segment pie progress
 * ring. Mouse clicks and Enter/Space presses on those borders become bubbling routed events
 * carrying the row's ePubMediaModel, taken from DataContext. Each button handler first sets the
 * shared OfflineModel.Instance.downloadButtonsClicked flag. UserControl_MouseLeftButtonDown raises
 * no item selection while that flag is set. The Theme and Selected properties decide the colors of
 * the ring and icons.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PieControls;
using WinOfflineReader.Managers;
using WinOfflineReader.Utils;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using WinOfflineReader.Services;
using WinOfflineReader.Properties;
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for ePubMediaItemView.xaml
    /// </summary>
    public partial class ePubMediaItemView : UserControl
    {
        public delegate void downloadHandler(ePubMediaModel data);
        public delegate void downloadCancelHandler(ePubMediaModel data);
        public event downloadHandler videoDownloadEvent;
        public event downloadCancelHandler videoDownloadCancelEvent;

        /// <summary>
        /// Each of these events is raised with the ePubMediaModel as the RoutedEventArgs source, so
        /// ancestor handlers read the item from e.Source.
        /// </summary>
        public static readonly RoutedEvent DownloadVideoEvent = EventManager.RegisterRoutedEvent(
    "DownloadVideo", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ePubMediaItemView));

        public static readonly RoutedEvent DeleteVideoEvent = EventManager.RegisterRoutedEvent(
    "DeleteVideo", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ePubMediaItemView));

        public static readonly RoutedEvent StopDownloadEvent = EventManager.RegisterRoutedEvent(
    "StopDownload", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ePubMediaItemView));

        public static readonly RoutedEvent ItemSelectionEvent = EventManager.RegisterRoutedEvent(
    "ItemSelection", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ePubMediaItemView));

        public static readonly RoutedEvent DownloadAllCompletedEvent = EventManager.RegisterRoutedEvent(
       "DownloadAllCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ePubMediaItemView));

        /// <summary>
        /// Reads the first pie segment's value, or 0 when the ring has no segments. Setting it
        /// replaces the ring data with two segments: a filled one holding the value and a
        /// transparent one holding the rest of 100. For example, 30 gives segments of 30 and 70, so
        /// the value works as a percentage.
        /// </summary>
        public double progressRingData
        {
            get
            {
                if (this.progressRing.Data.Any())
                    return this.progressRing.Data.First().Value;
                else
                    return 0;
            }
            set
            {
                DataCollection<PieSegment> data = new DataCollection<PieSegment>();
                // The filled segment is white while the row is selected and has a theme, uses the
                // theme's primary color when it is not selected, and is green when no theme is
                // set.
                if (this.Theme != null)
                {
                    if (this.Selected)
                    {
                        data.Add(new PieSegment() { Color = System.Windows.Media.Colors.White, Value = value});
                    }
                    else
                    {
                        data.Add(new PieSegment() { Color = this.Theme.ThemePrimaryColor.Color, Value = value });
                    }
                }
                else
                {
                    data.Add(new PieSegment() { Color = System.Windows.Media.Colors.Green, Value = value });
                }
                data.Add(new PieSegment() { Color = System.Windows.Media.Colors.Transparent, Value = (100 - value) });     
                this.progressRing.Data = data;
            }
        }

        public int? PreviousMediaIndex { get; set; }
        public int? NextMediaIndex { get; set; }

        public ePubMediaItemView()
        {
            InitializeComponent();
            // Hooked on the whole control, so it runs for clicks anywhere in the row, including on
            // the buttons.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ePubMediaItemView_MouseLeftButtonDown);
        }

        private void ePubMediaItemView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Climbs from the owning ListView through five more Parent links (Listgrid,
                // ListgridBorder, readerGrid, the root grid, then the ePubMediaView itself). Any
                // change to that nesting makes a cast throw, and the empty catch then turns this
                // handler into a no-op.
                DependencyObject parent = (ListView)this.Parent;
                for (int level = 0; level < 5; level++)
                {
                    parent = ((FrameworkElement)parent).Parent;
                }
                ePubMediaView epubMediaView = (ePubMediaView)parent;

                // Applies only when the media view's source is not a file and its selected item is
                // already downloaded. Setting SelectedIndex to -1 and back makes the ListView
                // report a selection change even when the same row is clicked again, which it
                // otherwise would not.
                if (!epubMediaView.MediaSource.IsFile && epubMediaView.selecteditem != null && epubMediaView.selecteditem.downloadStatus == ePubMediaDownloadTypes.downloaded.Value)
                {
                    int index = (this.Parent as ListView).SelectedIndex;
                    (this.Parent as ListView).SelectedIndex = -1;
                    (this.Parent as ListView).SelectedIndex = index;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs only when RESTService reports internet access; otherwise it just shows a toast. It
        /// resets the model to normal status, an empty status string and 0 percent. It then puts
        /// the row into its downloading look before raising DownloadVideoEvent.
        /// </summary>
        void download_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OfflineModel.Instance.downloadButtonsClicked = true;
            if (!RESTService.Instance.IsInternetAvailable(""))
            {
                Toast.Show(Properties.Resources.Please_Check_InternetConnection);
            }
            else
            {
                ePubMediaModel mediaModel = this.DataContext as ePubMediaModel;
                mediaModel.downloadStatus = ePubMediaDownloadTypes.normal.Value;
                mediaModel.status = string.Empty;
                mediaModel.downloadPer = 0;
                resume.Visibility = Visibility.Collapsed;
                downloading.Visibility = Visibility.Visible;
                download.Visibility = Visibility.Collapsed;
                delete.Visibility = Visibility.Collapsed;
                status.Visibility = Visibility.Visible;
                status.Text = Properties.Resources.Downloading.ToUpper();
                this.RaiseEvent(new RoutedEventArgs(ePubMediaItemView.DownloadVideoEvent, mediaModel));
            }
        }

        public override string ToString()
        {
            // Shows the header text when there is any, and falls back to the title.
            if (!string.IsNullOrEmpty(this.header.Text))
            {
                return this.header.Text;
            }
            return this.title.Text;
        }

        /// <summary>
        /// A visible waiting indicator is treated as a queued item. Stopping it returns the row to
        /// the download button with an empty status. Otherwise the download is paused: the pause
        /// status is saved in the database under the model's id and mirrored on the model, and the
        /// resume button appears with the PAUSED label.
        /// </summary>
        private void downloading_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool downloadStatus = false;
            ePubMediaModel mediaModel = this.DataContext as ePubMediaModel;
            if (waiting.Visibility == Visibility.Visible)
            { 
                downloadStatus = false;
            }
            else
            {
                downloadStatus = true;
                DBQueryManager.Instance.updateMediaStatus(Convert.ToInt32(ePubMediaDownloadTypes.pause.Value), mediaModel.id);
                mediaModel.downloadStatus = ePubMediaDownloadTypes.pause.Value;
                mediaModel.status = BookDownloadStatus.PAUSE.Value;
            }
            // StopDownloadEvent is raised in both cases, before the buttons are switched.
            this.RaiseEvent(new RoutedEventArgs(ePubMediaItemView.StopDownloadEvent, mediaModel));
            this.progressRing.Visibility = Visibility.Visible;
            downloading.Visibility = Visibility.Collapsed;
            delete.Visibility = Visibility.Collapsed;
            if (!downloadStatus)
            {
                resume.Visibility = Visibility.Collapsed;
                download.Visibility = Visibility.Visible;
                status.Text = string.Empty;
            }
            else
            {
                resume.Visibility = Visibility.Visible;
                download.Visibility = Visibility.Collapsed;
                status.Text = Properties.Resources.Paused.ToUpper();
            }
            status.Visibility = Visibility.Visible;
            this.UpdateLayout();
        }

        private void resume_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resuming reuses the full download path, so the model's downloadPer is set back to 0
            // and the status back to normal before DownloadVideoEvent is raised again.
            download_MouseLeftButtonDown(null, null);
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A button handler that already ran for this press has set the flag, so the press is
            // not also treated as selecting the row.
            if (OfflineModel.Instance.downloadButtonsClicked)
                return;

            ePubMediaModel mediaModel = this.DataContext as ePubMediaModel;
            if(mediaModel == null) 
            {
                OfflineModel.Instance.downloadButtonsClicked = true;
            }
            // ItemSelectionEvent is raised only when the row's id differs from
            // OfflineModel.Instance.curVidID, so clicking the current video raises nothing. A row
            // with no model only sets the flag.
            if (mediaModel != null && mediaModel.id != OfflineModel.Instance.curVidID)
            {
                OfflineModel.Instance.downloadButtonsClicked = true;
                RaiseEvent(new RoutedEventArgs(ePubMediaItemView.ItemSelectionEvent, mediaModel));
            }
        }

        bool Selected { get; set; }
        public Theme Theme { get; set; }
        /// <summary>
        /// Setting Selected makes later writes to progressRingData use white. The segment already
        /// on screen is recolored only when the ring is visible, a theme is set and data exists.
        /// All three icons switch to white images, and resume reuses the download image.
        /// </summary>
        internal void ApplySelectedItemTheme()
        {
            Selected = true;
            if (this.progressRing.Visibility == System.Windows.Visibility.Visible)
            {
                if (this.Theme != null)
                {
                    if (this.progressRing.Data != null)
                    {
                        this.progressRing.Data.First().Color = System.Windows.Media.Colors.White;
                    }
                }
            }
            this.imgDelete.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-delete-white.png", UriKind.Relative));
            this.imgDownload.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-dowload-white.png", UriKind.Relative));
            this.imgResume.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-dowload-white.png", UriKind.Relative));
        }

        /// <summary>
        /// The mirror of ApplySelectedItemTheme: it clears Selected, recolors the visible ring's
        /// first segment with the theme's primary color, and restores the default icon images.
        /// </summary>
        internal void ApplyDefaultItemTheme()
        {
            Selected = false;
            if (this.progressRing.Visibility == System.Windows.Visibility.Visible)
            {
                if (this.Theme != null)
                {
                    if (this.progressRing.Data != null)
                    {
                        this.progressRing.Data.First().Color = this.Theme.ThemePrimaryColor.Color;
                    }
                }
            }
            this.imgDelete.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-delete.png", UriKind.Relative));
            this.imgDownload.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-dowload.png", UriKind.Relative));
            this.imgResume.Source = new BitmapImage(new Uri("/WinOfflineReader;component/Images/aha-dowload.png", UriKind.Relative));
        }

        void delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is set before raising DeleteVideoEvent so the same press does not also
            // select the row.
            OfflineModel.Instance.downloadButtonsClicked = true;
            ePubMediaModel mediaModel = this.DataContext as ePubMediaModel;
            this.RaiseEvent(new RoutedEventArgs(ePubMediaItemView.DeleteVideoEvent, mediaModel));
        }

        /// <summary>
        /// Lets keyboard users trigger the buttons. Enter or Space on a Border runs the matching
        /// mouse handler, chosen by the border's Name. Null arguments are passed because those
        /// handlers never read sender or e. Borders with other names are ignored.
        /// </summary>
        private void Border_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Border border = sender as Border;
            if (border == null) return;
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space
                || e.Key == System.Windows.Input.Key.Return)
            {
                switch (border.Name)
                {
                    case "delete":
                        delete_MouseLeftButtonDown(null, null);
                        break;
                    case "resume":
                        resume_MouseLeftButtonDown(null, null);
                        break;
                    case "downloading":
                        downloading_MouseLeftButtonDown(null, null);
                        break;
                    case "download":
                        download_MouseLeftButtonDown(null, null);
                        break;
                }
            }
        }
    }
}

/*
 * Plays the current enhancement asset's video in the mediaPlayer element with custom controls, and
 * shows its description in the webDesc browser with the context menu suppressed. initiate sets the
 * source and starts playback. When the media opens, its duration in milliseconds becomes the
 * slider maximum and a DispatcherTimer starts. Each tick then updates player size, slider position
 * and the elapsed and remaining time labels. SliderLocked is shared between the drag handlers and
 * the timer so that a drag in progress is not overwritten. Seeking is done by dragging or clicking
 * the slider, volume toggles between mute and the last level, and a button raises
 * GotoChapterEventVideo with the asset's Href.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhVideosView.xaml
    /// </summary>
    public partial class BSEnhVideosView : UserControl
    {
        public delegate void GotoChapterClickedVideo(object sender, RoutedEventArgs e, string action);
        public event GotoChapterClickedVideo GotoChapterEventVideo;

        /// <summary>
        /// Registered as a bubbling routed event owned by this control under the name "Fullscreen".
        /// </summary>
        public static readonly RoutedEvent FullScreenEvent = EventManager.RegisterRoutedEvent("Fullscreen", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BSEnhVideosView));
        /// <summary>
        /// True while the user drags the slider thumb; the timer then leaves slider.Value alone.
        /// </summary>
        private bool SliderLocked = false;
        /// <summary>
        /// Media length in milliseconds, or 0 when unknown.
        /// </summary>
        double duration = 0;
        /// <summary>
        /// Last position read by the timer, in milliseconds.
        /// </summary>
        double playtime = 0;
        DispatcherTimer PlayerTimer;
        DateTime TimerStart;
        double _sliderWidth = 0d;
        private mshtml.HTMLDocumentEvents2_Event documentEvents;
        private bool mediaInitBegun = false;

        public string PlayTimeText
        {
            get { return PlayTime.Text; }
            set
            {
                // The value must be "hh:mm:ss"; null is treated as zero.
                if (value == null)
                {
                    value = "00:00:00";
                }
                string[] time = value.Split(':');
                // With no hours the value is shown as "- mm:ss", e.g. "00:03:25" becomes "-
                // 03:25", while "01:02:03" stays "- 01:02:03".
                if (time[0] == "00" && time[1] == "00" && time[2] == "00")
                {
                    PlayTime.Text = "00:00:00";
                }
                else if (time[0] == "00")
                {
                    // Convert.ToDateTime reads the string as a time of day so only minutes and
                    // seconds can be formatted.
                    PlayTime.Text = "- " + Convert.ToDateTime(value).ToString("mm\\:ss");
                }
                else
                    PlayTime.Text = "- " + value;
            }
        }

        public string TxtElapsedTimeText
        {
            get { return TxtElapsedTime.Text; }
            set
            {
                if (value == null)
                {
                    value = "00:00:00";
                }
                string[] time = value.Split(':');
                // Same rule as PlayTimeText without the "- " prefix, so "00:00:00" shows as
                // "00:00".
                if (time[0] == "00")
                {
                    TxtElapsedTime.Text = Convert.ToDateTime(value).ToString("mm\\:ss");
                }
                else
                    TxtElapsedTime.Text = value;
            }
        }

        public double SliderWidth
        {
            get { return slider.Width; }
            set
            {
                if (value > 0)
                {
                }
            }
        }

        public BSEnhVideosView()
        {
            InitializeComponent();
            //Initialize Timer
            PlayerTimer = new DispatcherTimer();
            // A DispatcherTimer ticks on the UI thread, so VideoPlaying can update controls
            // directly.
            PlayerTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
            PlayerTimer.Tick += new EventHandler(VideoPlaying);
            this.Loaded += MediaLoaded;
            mediaPlayer.Loaded += mediaPlayer_Loaded;
        }
        private void mediaPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            // The slider fills the control's width less 275 pixels for the surrounding buttons and
            // labels.
            slider.Width = this.Width - 275;
            slider.Value = mediaPlayer.Position.TotalMilliseconds;
        }
        //This is use to update slider value and progressbar value and elapsed time value. 
        public event ReaderEventHandler ReaderEvent;
        private void VideoPlaying(object sender, EventArgs e)
        {
            mediaPlayer.Height = videoMainGrid.RowDefinitions[1].ActualHeight;
            mediaPlayer.Width = this.Width - 30;
            // Remaining time is slider.Maximum less the position. Example: a 90000 ms maximum at
            // 30 s gives 60 s, shown as "- 01:00".
            TimeSpan ts = TimeSpan.FromMilliseconds(slider.Maximum);
            TimeSpan left = ts - (mediaPlayer.Position);

            playtime = mediaPlayer.Position.TotalMilliseconds;
            if (!this.SliderLocked)
                this.slider.Value = mediaPlayer.Position.TotalMilliseconds;
            TxtElapsedTimeText = mediaPlayer.Position.ToString(@"hh\:mm\:ss");
            PlayTimeText = left.ToString(@"hh\:mm\:ss");
        }

        private void MediaLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire each time the control enters the visual tree, so the flag makes
            // BeginInit run once.
            if (mediaInitBegun)
                return;
            mediaInitBegun = true;
            mediaPlayer.BeginInit();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string info = EPUBModel.Instance.enhAssestsCurrent[0].Href.ToString();
            try
            {
                // Exceptions from invoking the event, including the case with no subscriber, are
                // logged rather than propagated.
                if (info != null)
                    GotoChapterEventVideo(sender, e, info);
            }
            catch (Exception Exception)
            {
                System.Console.WriteLine(Exception);
            }
        }

        internal void initiate()
        {
            this.webDesc.NavigateToString(EPUBModel.Instance.enhAssestsCurrent[0].Desc);
            mediaPlayer.Width = videoMainGrid.ActualWidth;
            mediaPlayer.Height = videoMainGrid.ActualHeight - 200;
            // Stopping first resets the player before the new source is set.
            mediaPlayer.Stop();
            try
            {
                // Src is first tried as an absolute URI; if constructing the Uri throws, it is
                // retried under rootDirectory. Both failures are only logged.
                mediaPlayer.Source = new System.Uri(EPUBModel.Instance.enhAssestsCurrent[0].Src);
                mediaPlayer.Play();
            }
            catch(Exception e)
            {
                try
                {
                    mediaPlayer.Source = new System.Uri(EPUBModel.Instance.rootDirectory + @"\" + EPUBModel.Instance.enhAssestsCurrent[0].Src);
                    mediaPlayer.Play();
                }
                catch(Exception er)
                {
                    System.Console.WriteLine("Video Exception :: " + er.Message);
                }
                System.Console.WriteLine("Video Exception :: " + e.Message);
            }
        }

        private void fullScreen_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Fullscreen is announced through RToolBar.FullScreenEvent with true; the controls bar
            // is then pulled up 30 pixels over the video and made partly transparent.
            this.RaiseEvent(new RoutedEventArgs(RToolBar.FullScreenEvent, true));
            var height = System.Windows.SystemParameters.VirtualScreenHeight;
            var width = System.Windows.SystemParameters.FullPrimaryScreenWidth;
            this.SliderWidth = width - 265;
            MediaControlBorder.Margin = new Thickness(0, -30, 0, 0);
            MediaControlBorder.Opacity = 0.75;
        }

        private void FullscreenToggoleButton_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void MediaControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MediaControl.ActualWidth > 0)
            {
                this._sliderWidth = videoMainGrid.ActualWidth - 225;
                this.SliderWidth = this._sliderWidth;
            }
            else
                this.SliderWidth = double.NaN;
        }


        private void slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.SliderLocked = false;
            // The seek happens only on release, so playback is not moved on every drag step.
            mediaPlayer.Position = System.TimeSpan.FromMilliseconds(slider.Value);
        }

        private void slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            this.SliderLocked = true;
        }

        private void NormalScreen_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Raised with false to leave fullscreen; the bar keeps its overlap but becomes opaque
            // again.
            this.RaiseEvent(new RoutedEventArgs(RToolBar.FullScreenEvent, false));
            MediaControlBorder.Margin = new Thickness(0, -30, 0, 0);
            MediaControlBorder.Opacity = 1;
        }
        private void playButton_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Level to restore on unmute; it starts at 0, so unmuting before any mute keeps the volume
        /// at 0.
        /// </summary>
        private double prevVolume = 0;
        private void volume_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (mediaPlayer.Volume == 0)
            {
                mediaPlayer.Volume = prevVolume;
                // Tag records the state, 1 for sound on and 0 for muted, next to the matching
                // icon.
                volume.Tag = 1;
                volume.Source = new BitmapImage(new Uri(@"/Images/Volume.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                prevVolume = mediaPlayer.Volume;
                mediaPlayer.Volume = 0;
                volume.Tag = 0;
                volume.Source = new BitmapImage(new Uri(@"/Images/mute.png", UriKind.RelativeOrAbsolute));
            }
        }

        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point p = e.GetPosition(slider);

            // Milliseconds per slider pixel. Example: a 120000 ms maximum on a 400 pixel slider
            // gives 300 ms per pixel, so a click at X = 100 seeks to 30 s.
            double val = this.slider.Maximum / this.slider.ActualWidth;
            mediaPlayer.Position = System.TimeSpan.FromMilliseconds(val * p.X);
        }

        private void Play_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Play();

        }

        private void pause_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            mediaPlayer.Pause();

        }

        private void mediaPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                playtime = 0;
                TimerStart = System.DateTime.Now;
                duration = 0;
                System.Console.WriteLine(mediaPlayer.NaturalDuration.HasTimeSpan);
                // When no time span is known, reading TimeSpan throws and the inner catch leaves
                // duration at 0.
                if (mediaPlayer.NaturalDuration.HasTimeSpan)
                    duration = mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
                else
                {
                    try
                    {
                        duration = mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
                    }
                    catch (Exception f)
                    {
                        duration = 0;
                    }
                }
                slider.Maximum = duration;
                slider.Value = 0;
                this.PlayTimeText = mediaPlayer.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss");
                this.TxtElapsedTimeText = mediaPlayer.Position.ToString(@"hh\:mm\:ss");
                SliderLocked = false;
                
                // The timer starts only once the media has opened, so ticks use a slider maximum
                // set from the real duration.
                PlayerTimer.Start();
            }
            catch (Exception e1)
            {
                System.Console.WriteLine("Message :-136-: " + e1.ToString());
            }
        }


        private void mediaPlayer_BufferingStarted(object sender, RoutedEventArgs e)
        {
        }

        private void mediaPlayer_BufferingEnded(object sender, RoutedEventArgs e)
        {
        }

        private void mediaPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        public delegate void ReaderEventHandler(object sender, EventArgs e);
        public bool webBrowser_ContextMenuOpening(mshtml.IHTMLEventObj pEvtObj)
        {
            return false;
        }

        /// <summary>
        /// Once the description has loaded, its context menu is routed to
        /// webBrowser_ContextMenuOpening, which cancels it.
        /// </summary>
        private void webDesc_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // The document is available only after loading completes, so the context menu hook is
            // attached here on each load.
            documentEvents = (mshtml.HTMLDocumentEvents2_Event)webDesc.Document;
            documentEvents.oncontextmenu += webBrowser_ContextMenuOpening;
        }


    }
}

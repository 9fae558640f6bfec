/*
 * Window that steps through the book's ancillary assets in EPUBModel's enhAssestsList, starting on
 * Loaded at the asset whose ID equals MediaId. handleNavi hides every child view and makes the
 * asset at currentPos the only entry of a new enhAssestsCurrent. It then shows the view that
 * matches MediaType and calls that view's initiate, which reads the entry. Prev and Next move
 * currentPos by one and run handleNavi again. Go-to-chapter events from the child views are
 * forwarded through GotoChapterEvent, after which video is stopped and the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhAncillaryView.xaml
    /// </summary>
    public partial class BSEnhAncillaryView : Window
    {
        /// <summary>
        /// Index into enhAssestsList of the asset on display. It is -1 when MediaId matches no
        /// asset; then nothing is shown, but Next still appears if the list is not empty and leads
        /// to index 0.
        /// </summary>
        private int currentPos = 0;
        public delegate void GotoChapterClicked(object sender, RoutedEventArgs e, String action);
        public event GotoChapterClicked GotoChapterEvent;
        /// <summary>
        /// Set to false on every close path in this window; nothing here sets it to true.
        /// </summary>
        public bool EnhAncillaryEnable { get; set; }
        public string MediaId { get; set; }
        private string ID;
        public BSEnhAncillaryView()
        {
            InitializeComponent();
            // MediaId is read on Loaded rather than in the constructor, so it may still be
            // assigned after construction.
            this.Loaded += AncillaryView_Loaded;
        }
        private void AncillaryView_Loaded(object sender, RoutedEventArgs e)
        {
            ID = MediaId;

            int currentIndex = EPUBModel.Instance.enhAssestsList.IndexOf
               (EPUBModel.Instance.enhAssestsList.Where(X => X.ID == ID).FirstOrDefault());

            currentPos = Convert.ToInt32(currentIndex);
            handleNavi();
        }

        private void handleNavi()
        {
            // Resets everything first, so only the current asset's panel and the arrows that apply
            // end up visible.
            closeComp();
            if (currentPos >= 0 && currentPos < (EPUBModel.Instance.enhAssestsList.Count))
            {
                // A new collection on each call keeps exactly one asset at index 0, which is where
                // the child views read it.
                EPUBModel.Instance.enhAssestsCurrent = new System.Collections.ObjectModel.ObservableCollection<AdvMediaPoint>();
                // Matches MediaType exactly. 'Videos' and 'Video' are handled alike, and any other
                // value leaves every panel hidden.
                switch (EPUBModel.Instance.enhAssestsList[currentPos].MediaType)
                {
                    case "Images":
                        en_Images.Visibility = Visibility.Visible;
                        // Unsubscribing before subscribing keeps one handler, even though
                        // handleNavi runs on every navigation.
                        EnhImagesView.GotoChapterEventImage -= gotoChapterEventImage;
                        EnhImagesView.GotoChapterEventImage += gotoChapterEventImage;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhImagesView.initiate();
                        break;
                    case "Videos":
                        en_Videos.Visibility = Visibility.Visible;
                        EnhVideosView.GotoChapterEventVideo -= EnhVideosView_GotoChapterEventVideo;
                        EnhVideosView.GotoChapterEventVideo += EnhVideosView_GotoChapterEventVideo;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhVideosView.initiate();
                        break;

                    case "Video":
                        en_Videos.Visibility = Visibility.Visible;
                        EnhVideosView.GotoChapterEventVideo -= EnhVideosView_GotoChapterEventVideo;
                        EnhVideosView.GotoChapterEventVideo += EnhVideosView_GotoChapterEventVideo;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhVideosView.initiate();
                        break;
                    case "Table":
                        en_Tables.Visibility = Visibility.Visible;
                        EnhTablesView.GotoChapterEventTable -= gotoChapterEventTable;
                        EnhTablesView.GotoChapterEventTable += gotoChapterEventTable;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhTablesView.initiate();
                        break;

                    case "Algorithm":
                        en_Algorithm.Visibility = Visibility.Visible;
                        // Reuses the table forwarder, because the delegate signatures match and
                        // all the forwarders do the same thing.
                        EnhAlgorithmView.GotoChapterEventAlgorithm -= gotoChapterEventTable;
                        EnhAlgorithmView.GotoChapterEventAlgorithm += gotoChapterEventTable;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhAlgorithmView.initiate();
                        break;

                    // No go-to event is wired for quizzes.
                    case "Quiz":
                        en_Quiz.Visibility = Visibility.Visible;
                        EPUBModel.Instance.enhAssestsCurrent.Add(EPUBModel.Instance.enhAssestsList[currentPos]);
                        EnhQuizView.initiate();
                        break;
                }
            }
            // Each arrow appears only when there is an asset on its side. For example, with 3
            // assets, position 0 shows only Next and position 2 shows only Prev.
            if (currentPos > 0)
            {
                Prev_Button.Visibility = Visibility.Visible;
            }
            if (currentPos < (EPUBModel.Instance.enhAssestsList.Count - 1))
            {
                Next_Button.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Forwards the go-to request first, then stops video, closes the window and clears the
        /// enable flag.
        /// </summary>
        private void EnhVideosView_GotoChapterEventVideo(object sender, RoutedEventArgs e, string action)
        {
            GotoChapterEvent(sender, e, action);
            stopVideo();
            this.Close();
            EnhAncillaryEnable = false;
        }
        private void gotoChapterEventImage(object sender, RoutedEventArgs e, string action)
        {
            GotoChapterEvent(sender, e, action);
            stopVideo();
            this.Close();
            EnhAncillaryEnable = false;
        }
        private void gotoChapterEventTable(object sender, RoutedEventArgs e, string action)
        {
            GotoChapterEvent(sender, e, action);
            stopVideo();
            this.Close();
            EnhAncillaryEnable = false;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            stopVideo();
            this.Close();
            EnhAncillaryEnable = false;
        }

        private void Prev_Button_Click(object sender, RoutedEventArgs e)
        {
            // The button is clickable only while visible, which means currentPos > 0, so the index
            // cannot drop below 0.
            currentPos--;
            handleNavi();
        }
        private void Next_Button_Click(object sender, RoutedEventArgs e)
        {
            // Visible only when currentPos is below Count - 1, so the index stays within the list.
            currentPos++;
            handleNavi();
        }

        private void closeComp()
        {
            // Hidden rather than collapsed, so the buttons keep their layout space but cannot be
            // clicked.
            Prev_Button.Visibility = Visibility.Hidden;
            Next_Button.Visibility = Visibility.Hidden;

            en_Images.Visibility = Visibility.Hidden;
            en_Videos.Visibility = Visibility.Hidden;
            en_Tables.Visibility = Visibility.Hidden;
            en_Quiz.Visibility = Visibility.Hidden;
            en_Algorithm.Visibility = Visibility.Hidden;
            stopVideo();
        }
        /// <summary>
        /// Stops playback and clears the source. It runs on every navigation step and on every
        /// close path.
        /// </summary>
        internal void stopVideo()
        {
            if (EnhVideosView != null)
            {
                EnhVideosView.mediaPlayer.Stop();
                EnhVideosView.mediaPlayer.Source = null;
            }
        }
    }
}

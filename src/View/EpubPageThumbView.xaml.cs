/*
 * Shows page thumbnails for a fixed-layout book and keeps the list selection matched to the shared
 * EPUBModel.Instance.selectedThumbIndex. On construction and on load, the selection is set to the
 * reader's current page. The model index is written first, so the selection handler sees no change
 * and does not navigate. Changes made by the user, including through the First and Last step
 * buttons, raise EpubNavigatePageEvent and then record the new index in the model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for epubPageThumbView.xaml
    /// </summary>
    public partial class EpubPageThumbView : Window
    {
        public EpubPageThumbView()
        {
            InitializeComponent();
            // Sized 13 pixels narrower than the main window.
            Width = Application.Current.MainWindow.Width - 13;           
            thumbList.thumbListView.SelectionChanged += new SelectionChangedEventHandler(thumbListView_SelectionChanged);
            thumbList.thumbListView.Loaded += thumbListView_Loaded;
            // A negative stored index means there is no earlier selection to restore.
            if (EPUBModel.Instance.selectedThumbIndex >= 0)
            {
              thumbList.thumbListView.SelectedIndex = EPUBModel.Instance.selectedThumbIndex;
              thumbList.thumbListView.Focus();
            }
        }

        private void thumbListView_Loaded(object sender, RoutedEventArgs e)
        {
            //SetCurrentpage
            if(EPUBModel.Instance.EpubThumbListColl != null)
            {
                string pageNum = string.Empty;
                // The current spread may have only one side filled, so the left entry is used when
                // present and the right one otherwise.
                if (EPUBModel.Instance.fixlayoutCurrentPageArray[0] != "")
                    pageNum = EPUBModel.Instance.fixlayoutCurrentPageArray[0];
                else
                    pageNum = EPUBModel.Instance.fixlayoutCurrentPageArray[1];


               // One thumb covers up to two pages, so the current page can match either its left
               // or its right side.
               FixlayoutThumb fThumb = EPUBModel.Instance.EpubThumbListColl.Where(x => x.LeftPage == pageNum || x.RightPage == pageNum).FirstOrDefault();
               int currentIndex = EPUBModel.Instance.EpubThumbListColl.IndexOf(fThumb);

               // Set before SelectedIndex so the SelectionChanged handler finds the two indices
               // equal and does not request navigation for this selection made by code.
               EPUBModel.Instance.selectedThumbIndex = currentIndex;
               thumbList.thumbListView.SelectedIndex = currentIndex;
               thumbList.thumbListView.Focus();

            }
        }

        void thumbListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The step buttons are hidden at the two ends of the list: First at index 0 and Last
            // at the final item.
            if (thumbList.thumbListView.SelectedIndex == 0)
            {
                First.Visibility = Visibility.Hidden;
            }
            else
            {
                First.Visibility = Visibility.Visible;
            }

            int valueToCheck;
            valueToCheck = thumbList.thumbListView.Items.Count - 1;
            if (thumbList.thumbListView.SelectedIndex == valueToCheck)
            {
                Last.Visibility = Visibility.Hidden;
            }
            else
            {
                Last.Visibility = Visibility.Visible;
            }

            thumbList.thumbListView.ScrollIntoView(thumbList.thumbListView.SelectedItem);

            // Navigation is requested only for a real selection (not -1) that differs from the
            // stored index. Subscribers still read the old selectedThumbIndex while the event
            // runs, because the model is updated after it.
            if (thumbList.thumbListView.SelectedIndex >= 0)
                if (EPUBModel.Instance.selectedThumbIndex != thumbList.thumbListView.SelectedIndex)
                    if (EpubNavigatePageEvent != null)
                    {
                        EpubNavigatePageEvent(sender, e);
                    }
            EPUBModel.Instance.selectedThumbIndex = thumbList.thumbListView.SelectedIndex;
        }
        public delegate void EpubNavigatePageEventHandler(object sender, EventArgs e);
        public event EpubNavigatePageEventHandler EpubNavigatePageEvent;

        private void First_Click(object sender, RoutedEventArgs e)
        {
            if (thumbList.thumbListView != null)
            {
                if (thumbList.thumbListView.IsVisible && thumbList.thumbListView.Items.Count > 0)
                {
                    int index = thumbList.thumbListView.SelectedIndex;
                    // Stops at the first item, so a press at index 0 does nothing.
                    if (index > 0)
                    {
                        index--;
                        thumbList.thumbListView.SelectedIndex = index;
                        thumbList.thumbListView.Focus();

                    }
                }
            }
        }
        private void Last_Click(object sender, RoutedEventArgs e)
        {
            if (thumbList.thumbListView != null)
            {
                if (thumbList.thumbListView.IsVisible && thumbList.thumbListView.Items.Count > 0)
                {
                    int index = thumbList.thumbListView.SelectedIndex;
                    // Moves the selection one item forward. The Last button is hidden once the
                    // final item is selected.
                    if (index < thumbList.thumbListView.Items.Count)
                    {
                        index++;
                        thumbList.thumbListView.SelectedIndex = index;
                        thumbList.thumbListView.Focus();
                    }
                }
            }
        }
    }
}

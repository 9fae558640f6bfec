/*
 * Shows a publisher list and, on selection, reports the change through
 * PublisherListViewClickedEvent, passing the control's own Name as the type so one handler can
 * tell several list instances apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for ShelvesPublisherListView.xaml
    /// </summary>
    public partial class ShelvesPublisherListView : UserControl
    {
        public event ClickedEventHandler PublisherListViewClickedEvent;
        public ShelvesPublisherListView()
        {
            InitializeComponent();
        }

        public delegate void ClickedEventHandler(
    object sender, EventArgs e, string type);

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void publisherList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Under this application name the search watermark in the shared BSToolBar is reset;
            // FindName returns null until the template is applied, hence the check.
            if (Model.OfflineModel.Instance.publisher_branding == Enum.ApplicationName.IPCReader.Value)
            {
                System.Windows.Controls.TextBlock searchPlaceholder = (System.Windows.Controls.TextBlock)BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark);

                if (searchPlaceholder != null)
                {
                    searchPlaceholder.Text = Properties.Resources.Search;
                    searchPlaceholder.Width = 150;
                }
            }

            string type = this.Name;
            if (PublisherListViewClickedEvent != null)
            {
                // The shelf selection is cleared to -1 only when a listener is attached, just
                // before it is called.
                Model.OfflineModel.Instance.currentShelfID = -1;
                PublisherListViewClickedEvent(sender, e, type);
            }
        }
    }
}

/*
 * Binds the list view to the shared model's thumbnail collection when the control is constructed
 * and again on each Loaded event, and collapses any image element that loads without a source.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;


namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EpubThumbList.xaml
    /// </summary>
    public partial class EpubThumbList : UserControl
    {
        public EpubThumbList()
        {
            InitializeComponent();
            thumbListView.DataContext = EPUBModel.Instance.EpubThumbListColl;
        }

        private void leftImge_Loaded(object sender, RoutedEventArgs e)
        {
            var current = (sender as System.Windows.Controls.Image);
            // Collapsed rather than hidden, so an image without a source takes no layout space.
            if(current.Source==null)
            {
                current.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (EPUBModel.Instance.EpubThumbListColl != null)
            {
                // An empty collection clears the binding, while a null collection leaves the
                // earlier context in place.
                if (EPUBModel.Instance.EpubThumbListColl.Count > 0)
                    thumbListView.DataContext = EPUBModel.Instance.EpubThumbListColl;
                else
                    thumbListView.DataContext = null;

            }

        }
    }
}

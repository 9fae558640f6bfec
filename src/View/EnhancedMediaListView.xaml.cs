/*
 * Lists the current book's media thumbnails grouped under category headings and raises an event
 * when a thumbnail is clicked. A caller sets TocThumbList and then calls selectedTab with a tab
 * key. selectedTab rebuilds the groups from scratch and rebinds PublisherList on every call. For
 * publisher-branded builds, algorithm items are folded into the image group, which is shown under
 * the Figures heading. Mouse-wheel scrolling is replaced by one line per wheel notch.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EnhancedMediaListView.xaml
    /// </summary>
    public partial class EnhancedMediaListView : UserControl
    {
        // Declare the delegate (if using non-generic pattern).
        public delegate void enhAncillaryEventHandler(Model.EnhancedThumbModel val);

        public EnhancedMediaListView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The first entry is the literal "Images" while the others come from resources; the string
        /// checks in selectedTab compare against that literal, and an entry's index becomes its
        /// group's sort order.
        /// </summary>
        public string[] CategoryList = { "Images", Properties.Resources.video, Properties.Resources.table, Properties.Resources.algorithm, Properties.Resources.quiz };
        private ObservableCollection<Model.TocListwithCategory> tocMediaColl;
        private System.Collections.ObjectModel.ObservableCollection<Model.ThumbList> Ncatlist;
        // Declare the event.
        public event enhAncillaryEventHandler EnhAncillaryEvent;


        /// <summary>
        /// Must be assigned before selectedTab is called; while it is null, selectedTab returns and
        /// the list keeps whatever it showed before.
        /// </summary>
        public ObservableCollection<Model.EnhancedThumbModel> TocThumbList { get; set; }
        public void selectedTab(string val)
        {
            if (TocThumbList == null)
            {
                return;
            }

            // Only the part before the first underscore is used as the category key, so "abc_1"
            // becomes "abc".
            if (val != "")
                val = val.Split('_')[0];
            tocMediaColl = new ObservableCollection<Model.TocListwithCategory>();

            // An empty or "all" key builds one group per CategoryList entry; any other key builds
            // at most one group.
            if (val == "" || val == "all")
            {
                for (int i = 0; i < CategoryList.Count(); i++)
                {
                    Ncatlist = new ObservableCollection<Model.ThumbList>();

                    var categoryVal = CategoryList[i].ToString();
                    var algorithmType = "Algorithm";
                    // Where is lazy, so this query reads categoryVal only when MediaList is built
                    // below, after any reassignment in the branding branch.
                    var CategoryThumb = TocThumbList.Where(x => x.MediaType == (categoryVal));

                    if (Model.OfflineModel.Instance.publisher_branding == Enum.ApplicationName.PublisherReader.Value)
                    {
                        if (CategoryList[i].ToString() == "Images")
                        {
                            // From here on categoryVal holds the heading text rather than a media
                            // type, which is why the query below filters on CategoryList[i].
                            categoryVal = Properties.Resources.Figures;
                            // This tests whether any entry is a substring of the algorithm
                            // resource text; the list holds that resource itself, so the test
                            // passes.
                            if (CategoryList.Any(Properties.Resources.algorithm.Contains))
                            {
                                CategoryThumb = null;

                                CategoryThumb = TocThumbList.Where(x => x.MediaType == (CategoryList[i]) || x.MediaType == algorithmType);
                            }
                        }
                        else if (CategoryList[i].ToString() == "Algorithms")
                        {
                            categoryVal = Properties.Resources.algorithm;
                            CategoryThumb = null;

                            CategoryThumb = TocThumbList.Where(x => x.MediaType == (algorithmType));
                        }
                        else
                        {
                            categoryVal = CategoryList[i].ToString();
                        }

                    }
                    // Enumerating the query here fixes its result; an empty category adds no group
                    // and so no heading.
                    ObservableCollection<Model.EnhancedThumbModel> MediaList = new ObservableCollection<Model.EnhancedThumbModel>(CategoryThumb);
                    if (MediaList.Count > 0)
                    {

                        // The heading appends the item count, e.g. "Figures(3)".
                        tocMediaColl.Add(new Model.TocListwithCategory { category = categoryVal + "(" + MediaList.Count().ToString() + ")", category_order = i, MediaArr = MediaList });
                    }
                }
            }
            else
            {
                Ncatlist = new ObservableCollection<Model.ThumbList>();
                string subString = "";
                var displayVal = val;
                // Both the resource text and the literal "Algorithm" select items whose MediaType
                // is "Algorithm", shown under the resource heading.
                if ((val == Properties.Resources.algorithm) || (val == "Algorithm"))
                {
                    val = "Algorithm";
                    displayVal = Properties.Resources.algorithm;
                }
                else if (val == "Images")
                {
                    subString = "Algorithm";
                    displayVal = Properties.Resources.Figures;
                }
                var CategoryThumb = TocThumbList.Where(x => x.MediaType == (val) || x.MediaType == (subString));


                ObservableCollection<Model.EnhancedThumbModel> MediaList = new ObservableCollection<Model.EnhancedThumbModel>(CategoryThumb);
                if (MediaList.Count > 0)
                {
                    tocMediaColl.Add(new Model.TocListwithCategory { category = displayVal + "(" + MediaList.Count().ToString() + ")", category_order = 0, MediaArr = MediaList });
                }
             }
            // The source is cleared first so the list drops the previous groups before it binds
            // the new sequence.
            PublisherList.ItemsSource = null;
            PublisherList.ItemsSource = tocMediaColl.OrderBy(a => a.category_order);

        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If the clicked element's DataContext is not a thumbnail, thumb is null and
            // subscribers receive null.
            Model.EnhancedThumbModel thumb = (e.OriginalSource as FrameworkElement).DataContext as Model.EnhancedThumbModel;
            if (this.EnhAncillaryEvent != null)
                this.EnhAncillaryEvent.Invoke(thumb);
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Each wheel notch scrolls exactly one line, whatever the size of Delta.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            listScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            var scrollviewer = sender as ScrollViewer;
            // A positive Delta means the wheel turned away from the user, so the view moves up.
            if (e.Delta > 0)
            {
                scrollviewer.LineUp();
            }
            else
            {
                scrollviewer.LineDown();
            }
            // Marking the event handled stops the ScrollViewer's own wheel scrolling from running
            // as well.
            e.Handled = true;
        }
    }
}

/*
 * Builds the media browser for the table-of-contents entry currently held in OfflineModel.
 * mediaCategory is the entry point: it collects the leaf entries that have media and turns each
 * media element into an EnhancedThumbModel. It then shows a tab only for the media types it found,
 * and hands the list to mediaThumbView. Tab clicks go through loadAllMeidaView, which moves the
 * black highlight between the tab StackPanels using the name kept in previousTabName and asks
 * mediaThumbView to show the chosen tab. Items that mediaThumbView raises are passed on through
 * EnhAncillaryEvent.
 */
namespace WinOfflineReader.View
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
	using WinOfflineReader.Epub;
	using WinOfflineReader.Model;
    using WinOfflineReader.Properties;

    public partial class BSMediaView : UserControl
    {
        /// <summary>
        /// Entries found to have media; a fresh collection is made on each call to mediaCategory.
        /// </summary>
        private ObservableCollection<NavPoint> tocMediaItems;
        /// <summary>
        /// Holds one model per media element, not per entry, so an entry with three elements gives
        /// three thumbs.
        /// </summary>
        private ObservableCollection<EnhancedThumbModel> tocThumbList;
        /// <summary>
        /// Raw media types, one per element at first; after de-duplication it decides which tabs
        /// AddTabItem shows.
        /// </summary>
        private List<string> mediaCategoryArray;

        /// <summary>
        /// Handler for a media item forwarded from the media list.
        /// </summary>
        public delegate void enhAncillaryEventHandler(EnhancedThumbModel val);

        /// <summary>
        /// Occurs when the media list raises its ancillary event.
        /// </summary>
        public event enhAncillaryEventHandler EnhAncillaryEvent;

        /// <summary>
        /// Name of the tab StackPanel that is highlighted now; it is kept across calls to
        /// mediaCategory and starts as "all_line".
        /// </summary>
        public string previousTabName = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="BSMediaView" /> class.
        /// </summary>
        public BSMediaView()
        {
            this.InitializeComponent();
        }

        public void mediaCategory()
        {
            // For example, an entry with two leaf children, one holding "images" and "video"
            // elements and the other holding one "images" element, gives three thumbs. The type
            // list becomes "images", "video", so only the Images and Video tabs appear.
            NavPoint item = OfflineModel.Instance.enhancedTocItem;
            this.tocMediaItems = new ObservableCollection<NavPoint>();
            this.tocThumbList = new ObservableCollection<EnhancedThumbModel>();
            this.mediaCategoryArray = new List<string>();
            // An entry with no children is the only candidate. Otherwise only the leaves below it
            // are checked, and media on the entry itself is ignored.
            if (item.TOC.Count == 0)
            {
                if (item.MediaExist)
                {
                    this.tocMediaItems.Add(item);
                }
            }
            else
            {
                this.getTocMediaItems(item);
            }

            if (this.tocMediaItems.Count == 0)
            {
                this.noMedia.Visibility = Visibility.Visible;
            }
            else
            {
                this.noMedia.Visibility = Visibility.Collapsed;
            }

            this.tocThumbList.Clear();
            for (int i = 0; i < this.tocMediaItems.Count; i++)
            {
                // Each thumb mixes fields of the media element (Desc, Href, Src, ThumbSrc, Title,
                // MediaType, MediaId) with position fields of its owning entry (ID, Index, Level,
                // Order and others). Thumbs from one entry therefore share the same ID.
                if (this.tocMediaItems[i].MElement.Count > 0)
                {
                    for (int k = 0; k < this.tocMediaItems[i].MElement.Count; k++)
                    {
                        this.mediaCategoryArray.Add(this.tocMediaItems[i].MElement[k].MediaType);
                        EnhancedThumbModel DropdownmediaModel = new EnhancedThumbModel();

                        DropdownmediaModel.Desc = this.tocMediaItems[i].MElement[k].Desc;
                        DropdownmediaModel.Href = this.tocMediaItems[i].MElement[k].Href;
                        DropdownmediaModel.ID = this.tocMediaItems[i].ID;
                        DropdownmediaModel.Index = this.tocMediaItems[i].Index;
                        DropdownmediaModel.Level = this.tocMediaItems[i].Level;
                        DropdownmediaModel.LevelUpIndex = this.tocMediaItems[i].LevelUpIndex;
                        DropdownmediaModel.MediaType = this.tocMediaItems[i].MElement[k].MediaType;
                        DropdownmediaModel.MediaId = this.tocMediaItems[i].MElement[k].ID;
                        DropdownmediaModel.OpfId = this.tocMediaItems[i].OpfId;
                        DropdownmediaModel.Order = this.tocMediaItems[i].Order;
                        DropdownmediaModel.ParentId = this.tocMediaItems[i].ParentId;
                        DropdownmediaModel.Source = this.tocMediaItems[i].Source;
                        DropdownmediaModel.Src = this.tocMediaItems[i].MElement[k].Src;
                        DropdownmediaModel.ThumbSrc = this.tocMediaItems[i].MElement[k].ThumbSrc;
                        DropdownmediaModel.Title = this.tocMediaItems[i].MElement[k].Title;
                        this.tocThumbList.Add(DropdownmediaModel);
                    }
                }
            }

            // Distinct compares with case, but AddTabItem matches without case, so "Video" and
            // "video" both turn on the same tab.
            this.mediaCategoryArray = this.mediaCategoryArray.Distinct().ToList();
            this.mediaCategoryArray.ConvertAll(d => d.ToLower());
            this.AddTabItem();
            this.mediaThumbView.TocThumbList = this.tocThumbList;

            // Only the first call seeds the name; later calls keep whatever tab was highlighted
            // last.
            if (this.previousTabName == "")
            {
                this.previousTabName = "all_line";
            }
            // Each rebuild returns the highlight to the All tab, then asks mediaThumbView for the
            // tab with the empty name.
            this.loadAllMeidaView(this.all_tab);
            this.mediaThumbView.selectedTab("");
            // Removing before adding keeps a single subscription when mediaCategory runs again;
            // otherwise each item would be forwarded once per call.
            this.mediaThumbView.EnhAncillaryEvent -= this.mediaThumbView_eventHandler;
            this.mediaThumbView.EnhAncillaryEvent += this.mediaThumbView_eventHandler;
        }

        private void mediaThumbView_eventHandler(EnhancedThumbModel val)
        {
            // When nothing is subscribed, the item is dropped.
            this.EnhAncillaryEvent?.Invoke(val);
        }

        /// <summary>
        /// Walks the tree depth-first in TOC order. Entries with children are only descended into,
        /// and childless entries are added when MediaExist is set.
        /// </summary>
        private void getTocMediaItems(NavPoint Item)
        {
            if (Item.TOC.Count > 0)
            {
                for (int i = 0; i < Item.TOC.Count; i++)
                {
                    if (Item.TOC[i].TOC.Count() > 0)
                    {
                        this.getTocMediaItems(Item.TOC[i]);
                    }
                    else
                    {
                        if (Item.TOC[i].MediaExist)
                        {
                            this.tocMediaItems.Add(Item.TOC[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of the five categories shows or hides its divider line and its tab together. The
        /// Images tab is labelled Figures when pub_Name equals the AHA resource, and image
        /// otherwise.
        /// </summary>
        private void AddTabItem()
        {
            if (this.mediaCategoryArray.Contains("images", System.StringComparer.OrdinalIgnoreCase) == true)
            {
                this.Images_line.Visibility = Visibility.Visible;
                this.Images_tab.Visibility = Visibility.Visible;
                if (OfflineModel.Instance.pub_Name == WinOfflineReader.Properties.Resources.AHA)
                {
                    this.Images_tab.Content = WinOfflineReader.Properties.Resources.Figures;
                }
                else
                {
                    this.Images_tab.Content = WinOfflineReader.Properties.Resources.image;
                }
            }
            else
            {
                this.Images_line.Visibility = Visibility.Collapsed;
                this.Images_tab.Visibility = Visibility.Collapsed;
            }

            if (this.mediaCategoryArray.Contains("video", System.StringComparer.OrdinalIgnoreCase) == true)
            {
                this.Video_line.Visibility = Visibility.Visible;
                this.Video_tab.Visibility = Visibility.Visible;
            }
            else
            {
                this.Video_line.Visibility = Visibility.Collapsed;
                this.Video_tab.Visibility = Visibility.Collapsed;
            }

            if (this.mediaCategoryArray.Contains("table", System.StringComparer.OrdinalIgnoreCase) == true)
            {
                this.Table_line.Visibility = Visibility.Visible;
                this.Table_tab.Visibility = Visibility.Visible;
            }
            else
            {
                this.Table_line.Visibility = Visibility.Collapsed;
                this.Table_tab.Visibility = Visibility.Collapsed;
            }

            if (this.mediaCategoryArray.Contains("algorithm", System.StringComparer.OrdinalIgnoreCase) == true)
            {
                this.Algorithm_line.Visibility = Visibility.Visible;
                this.Algorithm_tab.Visibility = Visibility.Visible;
            }
            else
            {
                this.Algorithm_line.Visibility = Visibility.Collapsed;
                this.Algorithm_tab.Visibility = Visibility.Collapsed;
            }

            if (this.mediaCategoryArray.Contains("quiz", System.StringComparer.OrdinalIgnoreCase) == true)
            {
                this.Quiz_line.Visibility = Visibility.Visible;
                this.Quiz_tab.Visibility = Visibility.Visible;
            }
            else
            {
                this.Quiz_line.Visibility = Visibility.Collapsed;
                this.Quiz_tab.Visibility = Visibility.Collapsed;
            }
        }

        private void tab_Click(object sender, RoutedEventArgs e)
        {
            // sender is null after the cast when it is not a Button, which sends loadAllMeidaView
            // down its empty-tab branch.
            this.loadAllMeidaView(sender as Button);
        }

        /// <summary>
        /// The button's parent panel is assumed to be a StackPanel whose Name matches the names
        /// kept in previousTabName. Clicking the tab that is already highlighted skips the
        /// recolouring but still calls selectedTab again.
        /// </summary>
        private void loadAllMeidaView(Button btn)
        {
            if (btn != null)
            {
                StackPanel tabPanel = btn.Parent as StackPanel;
                string currentTabName = tabPanel.Name;
                if (currentTabName != this.previousTabName)
                {
                    tabPanel.Background = Brushes.Black;
                    // The old panel is found by name, so previousTabName must name a StackPanel
                    // inside tabBtnsPanel.
                    this.getStackPanel(this.previousTabName).Background = Brushes.Transparent;
                    this.previousTabName = currentTabName;
                }

                // A button without a name is treated like the empty tab name.
                if (btn.Name != null)
                {
                    this.mediaThumbView.selectedTab(btn.Name);
                }
                else
                {
                    this.mediaThumbView.selectedTab("");
                }
            }
            else
            {
                this.mediaThumbView.selectedTab("");
            }
        }

        private StackPanel getStackPanel(string panelName)
        {
            // FindName searches the XAML name scope. It gives null when nothing has that name, or
            // when the named element is not a StackPanel.
            return this.tabBtnsPanel.FindName(panelName) as StackPanel;
        }
    }
}

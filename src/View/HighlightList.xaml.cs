/*
 * Shows the open book's saved highlights in a list that can be filtered, sorted and themed, and
 * reports clicks on list items to subscribers. Each reload reads the shared SavehighlightArrColl
 * from the SaveHighlightViewModel singleton and keeps entries of type "H". It then filters them
 * either by the search box text or by the colour swatch picked (color_code), and sorts them by the
 * HighlightSort choice. The results are copied into a fresh collection, given striped row brushes
 * for the current ePubMode, and bound to hlListBox on the UI thread. A reload runs when the view
 * model raises "EpubHighlightChange", when a swatch is clicked, when the search text changes, or
 * when the sort changes. A click on an item button selects its row, raises HihlightClickedEvent
 * with the button's name and, for one publisher branding, records an insight event.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using System.Linq;
using System;
using WinOfflineReader.Enum;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EpubHighlightList.xaml
    /// </summary>
    public partial class HighlightList : UserControl
    {
        /// <summary>
        /// Holds the sender of the last hlListBox selection change, which is the list control
        /// itself and not the selected item. It stays null until the first selection change and is
        /// passed on as the sender of HihlightClickedEvent.
        /// </summary>
        object listSelectedObj;
        /// <summary>
        /// Switches between the two filter modes. While it is "nocolor", entries are matched by
        /// search text. Any other value is compared case-insensitively with each entry's
        /// highlight_color, and in that mode the search text is not used at all. The swatch
        /// handlers set it from the Tag of the image that was clicked.
        /// </summary>
        string color_code = "nocolor";
        /// <summary>
        /// The collection currently bound to hlListBox. Each reload builds a new instance instead
        /// of editing the old one. highlightSearch clears the old instance first, so
        /// loadHighlightListData must have run at least once before any search path is reached.
        /// </summary>
        ObservableCollection<EpubHighlightModel> highlightData;
        /// <summary>
        /// The action argument carries the Name of the button that was clicked, so subscribers can
        /// tell item actions apart with one handler.
        /// </summary>
        public delegate void HihlightClickedEventHandler(object sender, EventArgs e, string action);
        public event HihlightClickedEventHandler HihlightClickedEvent;
        /// <summary>
        /// The subscription made here keeps this control reachable from the view model singleton
        /// for as long as the singleton raises PropertyChanged.
        /// </summary>
        public HighlightList()
        {
            InitializeComponent();
            SaveHighlightViewModel.Instance.PropertyChanged += Instance_PropertyChanged;
            // Starts with the "all" tab in the accent colour #0F5DD5, which matches the state
            // HighlightAll_MouseLeftButtonDown produces.
            HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
            ResourceDictionary rd = ePubResourceChecking.Instance.getResource();
            // The dictionaries are cleared before the new one is added, so only one theme
            // dictionary is merged at a time. modeChange swaps it the same way.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(rd);
            // The privacy panel's visibility is read from OfflineModel once, at construction, and
            // is not updated later.
            if (OfflineModel.Instance.privacyEnabled)
                highlightPrivacy.Visibility = Visibility.Visible;
            else
                highlightPrivacy.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Only the "EpubHighlightChange" notification triggers a reload. All other property names
        /// are ignored.
        /// </summary>
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EpubHighlightChange")
            {
                loadHighlightListData();
            }
        }
        /// <summary>
        /// Rebuilds and rebinds the list from the shared highlight collection. The first Where is
        /// always replaced by one of the two branches below, so the branches alone decide the
        /// filter. Example in text mode: a search box holding " Cell " becomes "cell", and "The
        /// cell wall" matches at index 4, so it is kept. An empty box gives IndexOf("") == 0, which
        /// keeps every "H" entry. The query is deferred, so SearchHighlight.Text and color_code are
        /// read when the foreach runs.
        /// </summary>
        public void loadHighlightListData()
        {
            highlightData = new ObservableCollection<EpubHighlightModel>();
            var filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.type.Equals("H"));
            if (color_code == "nocolor")
                filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.highlightText.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0 & x.type.Equals("H"));
            else
                filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.type.Equals("H") & x.highlight_color.ToLower().Equals(color_code.ToLower()));
            // SelectedIndex 0 lists the newest first by descending highlightId. Any other index,
            // including -1 when nothing is selected, sorts by ascending pageNum.
            if (HighlightSort.SelectedIndex == 0)
                filteredHighlights = filteredHighlights.OrderByDescending(c => c.highlightId);
            else
                filteredHighlights = filteredHighlights.OrderBy(c => c.pageNum);
            foreach (EpubHighlightModel result in filteredHighlights)
                highlightData.Add(result);
            // Dispatcher.Invoke runs the UI updates on the UI thread and blocks the caller until
            // they finish. The PropertyChanged notification can therefore come from another
            // thread. When the caller is already on the UI thread, the delegate runs directly.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // The IsLoaded check only guards the empty-result placeholders. Row striping and
                // binding below still run when the control is not loaded.
                if (this.IsLoaded)
                {
                    // With the highlight feature disabled, CP_NO_H is the placeholder. Otherwise
                    // NoEpubResult is used. Either one is shown only when no entries matched.
                    if (!OfflineModel.Instance.highlightFeautureEnabled)
                    {
                        CP_NO_H.Visibility = ((highlightData.Count == 0) ?
                        Visibility.Visible : Visibility.Collapsed);
                    }
                    else
                    {
                        NoEpubResult.Visibility = ((highlightData.Count == 0) ?
                        Visibility.Visible : Visibility.Collapsed);
                    }
                }
                // Stripes rows by index parity. In Normal mode, row 0 gets #E8E8E8, row 1 gets
                // White, row 2 gets #E8E8E8 again. Sepia uses #F9E0A7 and #F9ECCF, and Night uses
                // #1A1A1A and Black. The brushes are written onto the shared model objects, so an
                // entry keeps its brush until a later reload recolours it. An ePubMode matching
                // none of the three leaves the earlier brush unchanged.
                for (int i = 0; i < highlightData.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#E8E8E8"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F9E0A7"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1A1A1A"));
                    }
                    else
                    {
                        if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
                            highlightData[i].backColor = System.Windows.Media.Brushes.White;
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F9ECCF"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
                            highlightData[i].backColor = System.Windows.Media.Brushes.Black;
                    }
                }
                // The DataContext is assigned after striping, so the rows appear with their
                // brushes already set.
                hlListBox.DataContext = highlightData;
            });
        }
        /// <summary>
        /// Swaps the control's style dictionary for the current ePubMode. It loads the dictionary
        /// from a pack URI built on OfflineModel.Instance.AssemblyName. It does not reload the
        /// list, so row brushes from the previous mode stay until the next load or search.
        /// </summary>
        public void modeChange()
        {
            ResourceDictionary rd = null;
            if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
            {
                rd = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchStyle.xaml", System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
            {
                rd = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchSepiaStyle.xaml", System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
            {
                rd = Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchNightStyle.xaml", System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(rd);
        }
        /// <summary>
        /// The sender is the list control, so listSelectedObj ends up as the list rather than the
        /// clicked entry. Subscribers read the selected item from it.
        /// </summary>
        private void hlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listSelectedObj = sender;
        }
        /// <summary>
        /// Handles every button inside a list row. The enclosing ListViewItem is selected before
        /// the event is raised, so the list's selection already points at the row whose button was
        /// clicked. Selecting the row fires SelectionChanged, but only when the selection actually
        /// changes.
        /// </summary>
        private void Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            var parentTreeItem = this.findParentTreeItem(button, typeof(ListViewItem));
            if (parentTreeItem != null)
            {
                ListViewItem listViewItem = parentTreeItem as ListViewItem;
                listViewItem.IsSelected = true;
            }
            // Both the event and the insight recording happen only when at least one handler is
            // subscribed.
            if (HihlightClickedEvent != null)
            {
                HihlightClickedEvent(listSelectedObj, e, button.Name);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    // A button with an empty name or the name "gotoPage" records an item-click
                    // insight. Any other button name records a delete insight.
                    if (button.Name == "" || button.Name == "gotoPage")
                    { HighlightItemInsightCall(); }
                    else
                    { HighlightDeleteInsightCall(); }
                }
            }
        }
        /// <summary>
        /// Climbs the visual tree from CurrentControl until it finds an ancestor whose runtime type
        /// Name equals ParentType.Name. Only the short name is compared, so namespaces are ignored
        /// and subclasses do not match. Reaching the root returns null after Debugger.Break, which
        /// pauses execution when a debugger is attached.
        /// </summary>
        private System.Windows.DependencyObject findParentTreeItem(System.Windows.DependencyObject CurrentControl, Type ParentType)
        {
            bool keepGoing = true;
            while (keepGoing)
            {
                System.Windows.DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(CurrentControl);
                string ParentName = ParentType.Name;
                if (parent == null)
                {
                    System.Diagnostics.Debugger.Break();
                    keepGoing = false;
                }
                else if (parent.GetType().Name == ParentName)
                {
                    // Returns the first matching ancestor, so the nearest ListViewItem wins when
                    // items are nested.
                    return parent;
                }
                else
                {
                    CurrentControl = parent;
                }
            }
            return null;
        }
        /// <summary>
        /// Each swatch handler shows the clicked swatch's "Sel" image and the "Nor" image on the
        /// other six. It then takes color_code from the clicked image's Tag and reruns the search.
        /// H0 uses the 107 images, and H1 to H6 use 100 to 105 in order.
        /// </summary>
        private void H0_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Whatever string the Tag holds is compared with highlight_color. A Tag equal to
            // "nocolor" would switch the list back to text search.
            color_code = H0.Tag.ToString();
            highlightSearch();
        }

        private void H1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H1 selected.
            color_code = H1.Tag.ToString();
            highlightSearch();
        }

        private void H2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H2 selected.
            color_code = H2.Tag.ToString();
            highlightSearch();
        }

        private void H3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H3 selected.
            color_code = H3.Tag.ToString();
            highlightSearch();
        }

        private void H4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H4 selected.
            color_code = H4.Tag.ToString();
            highlightSearch();
        }

        private void H5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H5 selected.
            color_code = H5.Tag.ToString();
            highlightSearch();
        }

        private void H6_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.H0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            this.H1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            this.H2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            this.H3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            this.H4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            this.H5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            this.H6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel105.png"));
            // Same pattern as H0_MouseLeftButtonDown, with H6 selected.
            color_code = H6.Tag.ToString();
            highlightSearch();
        }

        /// <summary>
        /// The three tab handlers only recolour the tab labels. They do not change color_code or
        /// reload the list. The chosen tab gets the accent #0F5DD5, and the others get the mode's
        /// neutral colour: #808080 in Normal, #cc5b23 in Sepia and #FFFFFF in Night. An unknown
        /// mode leaves all three labels as they were.
        /// </summary>
        private void HighlightAll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
            }
        }

        /// <summary>
        /// Same colour scheme as HighlightAll_MouseLeftButtonDown, with HighlightMyHighlight as the
        /// accented label.
        /// </summary>
        private void HighlightMyHighlight_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Same colour scheme as HighlightAll_MouseLeftButtonDown, with HighlightPubHighlight as
        /// the accented label.
        /// </summary>
        private void HighlightPubHighlight_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
            {
                HighlightMyHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
                HighlightPubHighlight.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0F5DD5"));
                HighlightAll.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Reruns the search on every keystroke. The text only affects the result while color_code
        /// is "nocolor".
        /// </summary>
        private void SearchHighlight_TextChanged(object sender, TextChangedEventArgs e)
        {
            highlightSearch();
        }

        /// <summary>
        /// The IsLoaded check skips the SelectionChanged that can fire while the XAML is still
        /// being initialised, before highlightData has been created by loadHighlightListData.
        /// </summary>
        private void HighlightSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
                highlightSearch();
        }

        /// <summary>
        /// Hides the watermark while the search box has focus.
        /// </summary>
        private void SearchHighlights_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TxtWaterMark.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the watermark again only if the box is left empty or holds only whitespace.
        /// </summary>
        private void SearchHighlights_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SearchHighlight.Text))
            {
                TxtWaterMark.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Follows the same filter, sort, stripe and bind steps as loadHighlightListData. The
        /// difference is that it first clears the collection currently bound, which empties the
        /// visible list at once before the new collection is bound. That Clear requires
        /// highlightData to be non-null.
        /// </summary>
        private void highlightSearch()
        {
            highlightData.Clear();
            highlightData = new ObservableCollection<EpubHighlightModel>();
            var filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.type.Equals("H"));
            if (color_code == "nocolor")
                filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.highlightText.ToLower().IndexOf(SearchHighlight.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0 & x.type.Equals("H"));
            else
                filteredHighlights = SaveHighlightViewModel.Instance.SavehighlightArrColl.Where(x => x.type.Equals("H") & x.highlight_color.ToLower().Equals(color_code.ToLower()));
            if (HighlightSort.SelectedIndex == 0)
                filteredHighlights = filteredHighlights.OrderByDescending(c => c.highlightId);
            else
                filteredHighlights = filteredHighlights.OrderBy(c => c.pageNum);
            foreach (EpubHighlightModel result in filteredHighlights)
                highlightData.Add(result);
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
            {
                // Without braces, this if covers the whole if/else that follows. As in
                // loadHighlightListData, only the placeholders depend on IsLoaded.
                if (this.IsLoaded)
                    if (!OfflineModel.Instance.highlightFeautureEnabled)
                    {
                        CP_NO_H.Visibility = ((highlightData.Count == 0) ? 
                        Visibility.Visible : Visibility.Collapsed);
                    }
                    else
                    {
                        NoEpubResult.Visibility = ((highlightData.Count == 0) ?
                        Visibility.Visible : Visibility.Collapsed);
                    }
                for (int i = 0; i < highlightData.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#E8E8E8"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F9E0A7"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1A1A1A"));
                    }
                    else
                    {
                        if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Normal.Value)
                            highlightData[i].backColor = System.Windows.Media.Brushes.White;
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Sepia.Value)
                            highlightData[i].backColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F9ECCF"));
                        else if (OfflineModel.Instance.ePubMode == Enum.ePubModes.Night.Value)
                            highlightData[i].backColor = System.Windows.Media.Brushes.Black;
                    }
                }
                hlListBox.DataContext = highlightData;
            });
        }
        /// <summary>
        /// Records an item-click insight for the book open in the reader. It finds that book's
        /// entry in BooksViewModel by dams_id, compared as a string, and site_id. It reads the
        /// ISBN, publish date and institution from that entry.
        /// </summary>
        private void HighlightItemInsightCall()
        {
            ScholarInsightModel dataModel = new ScholarInsightModel();
            dataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = ScholarInsightType.HIGHLIGHTITEMCLICK.Value;
            dataModel.EventTime = DateConversion.Instance.Millis;
            var _book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id); ;
            // isbn starts empty, so the condition below always holds and the matched book's ISBN13
            // is used.
            String isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = _book.ISBN13.ToString();
            dataModel.Isbn = isbn;
            dataModel.TenantId = OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = _book.published_date_str;
            dataModel.InstitutionId = _book.institution_id;
            // The user type comes from the first account in BookShelfViewModel.
            dataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            dataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // The reader's page index is zero-based, so currPageIndex 0 is reported as "1".
            dataModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            dataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";
            // The model is both assigned to the command and passed to SetOfflineInsight.
            Commands.ScholarInsightCommand command = new Commands.ScholarInsightCommand();
            command.DataModel = dataModel;
            command.SetOfflineInsight(dataModel);
        }

        /// <summary>
        /// Builds the same insight record as HighlightItemInsightCall from the same sources, but
        /// with Event_type HIGHLIGHTDELETE. MetricType is still ITEMREQUEST.
        /// </summary>
        private void HighlightDeleteInsightCall()
        {
            ScholarInsightModel dataModel = new ScholarInsightModel();
            dataModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            dataModel.UserId = ReaderViewModel.Instance.Book.user_id;
            dataModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            dataModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            dataModel.Event_type = ScholarInsightType.HIGHLIGHTDELETE.Value;
            dataModel.EventTime = DateConversion.Instance.Millis;
            var _book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id); ;
            // As in HighlightItemInsightCall, the empty starting value makes the ISBN always come
            // from the matched book's ISBN13.
            String isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = _book.ISBN13.ToString();
            dataModel.Isbn = isbn;
            dataModel.TenantId = OfflineModel.Instance.TenantId;
            dataModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            dataModel.PublishDate = _book.published_date_str;
            dataModel.InstitutionId = _book.institution_id;
            dataModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            dataModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            dataModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            dataModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            dataModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            dataModel.SearchKeyword = "";
            dataModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            dataModel.SessionID = OfflineModel.Instance.SessionId;
            dataModel.ChapterCount = "0";
            Commands.ScholarInsightCommand command = new Commands.ScholarInsightCommand();
            command.DataModel = dataModel;
            command.SetOfflineInsight(dataModel);
        }
    }
}

/*
 * Builds and drives a WPF tree view of an EPUB's table of contents from the NavPoint list in
 * EPUBModel, styled by the reading mode (normal, sepia, night) and by the TOC type ("adv" or
 * plain). loadContent builds the full tree through the recursive BuildTOC_Tree and then merges the
 * mode's resource dictionary through modeChange. Typing in the search box instead rebuilds a
 * filtered, fully expanded copy through TOCSearch, and clearing the box reloads the full tree.
 * Selecting an item records it, shows its Read button in "adv" mode, recolours it and raises
 * TocClickeEvent. Pressing that button raises the same event again with the stored selection
 * arguments and tocAdvButtonClick set to true, so subscribers can tell the two cases apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EpubToc.xaml
    /// </summary>
    public partial class EpubToc : UserControl
    {
        /// <summary>
        /// Public flag that Read sets to false just before raising the event; nothing in this class
        /// sets it to true.
        /// </summary>
        public bool TOCinitialized;
        /// <summary>
        /// Foreground taken from the newly selected item before that item is repainted; it is then
        /// given to the previously selected item so the old item's text colour comes back.
        /// </summary>
        private SolidColorBrush myBackupSolidColorBrush;
        /// <summary>
        /// Scratch image for a level-1 cover in "adv" mode. It is reassigned for each level-1 entry
        /// and added to that entry's header in the same loop pass, before any recursive call can
        /// reassign it.
        /// </summary>
        private Image img;
        /// <summary>
        /// Scratch badge border for a level-1 entry in plain mode, used the same way as img:
        /// created, filled and added within one loop pass.
        /// </summary>
        private Border bd;
        /// <summary>
        /// Item that became selected in the last selection change; the next mouse-up on the tree
        /// toggles it open or shut.
        /// </summary>
        private TreeViewItem CurrentItem;
        /// <summary>
        /// Item that lost selection in the last change; the mouse-up handler collapses it when a
        /// level-1 entry was chosen and then sets it back to null.
        /// </summary>
        private TreeViewItem oldItem;
        /// <summary>
        /// NavPoint behind the current selection. It keeps its last value when the selection
        /// becomes null, and while it is null the mouse-up handler returns at once.
        /// </summary>
        private NavPoint selectedItem;
        /// <summary>
        /// Raised on every selection change and again on every Read button press; the handler reads
        /// EPUBModel.Instance.tocAdvButtonClick to learn which of the two happened.
        /// </summary>
        public event TocClickedEventHandler TocClickeEvent;
        /// <summary>
        /// Sender and arguments of the last selection made in "adv" mode, replayed by Read so the
        /// event carries the item whose Read button was pressed.
        /// </summary>
        private object advSender;
        private RoutedPropertyChangedEventArgs<object> advEvent;

        public delegate void TocClickedEventHandler(object sender, RoutedPropertyChangedEventArgs<object> e);
        /// <summary>
        /// Width in device-independent units given to every tree item and used to derive header and
        /// title widths; the constructor sets it from the TOC type before any tree is built.
        /// </summary>
        public double width = 383;


        public EpubToc()
        {
            this.InitializeComponent();
            // The "adv" layout, which adds a cover image and a Read button, uses 383; every other
            // TOC type uses 450.
            if (EPUBModel.Instance.tocType == "adv")
            {
                width = 383;
            }
            else
            {
                width = 450;
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from EPUBModel.Instance.tocList, or shows the no-TOC message
        /// when the book has no table of contents. ItemsSource is cleared first because WPF only
        /// lets Items be changed directly when no source is bound, and BeginInit/EndInit wrap the
        /// bulk insert.
        /// </summary>
        internal void loadContent()
        {
            if (EPUBModel.Instance.IsToc)
            {
                TOC_Tree.ItemsSource = null;
                TOC_Tree.BeginInit();
                TOC_Tree.Items.Clear();
                BuildTOC_Tree(EPUBModel.Instance.tocList, TOC_Tree.Items);
                TOC_Tree.EndInit();

                // Sepia and night modes also colour the tree's own background; normal mode leaves
                // the tree's background as it already is.
                if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    TOC_Tree.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9eccf"));
                else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    TOC_Tree.Background = Brushes.Black;

                // The style dictionary is merged only after the rows exist, so it is in place for
                // the mode once the build is done.
                modeChange();
            }
            else
            {
                NoEpupTOCResult.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Replaces this control's merged resources with the dictionary for the current reading
        /// mode and TOC type. "adv" picks the EpubEnhanced styles and any other type the ePubSearch
        /// styles, so there are six possible dictionaries, three per TOC type.
        /// </summary>
        public void modeChange()
        {
            ResourceDictionary rd = null;

            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                if (EPUBModel.Instance.tocType == "adv") rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/EpubEnhancedTocStyle.xaml", UriKind.RelativeOrAbsolute));
                else
                    rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                if (EPUBModel.Instance.tocType == "adv") rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/EpubEnhancedSepiaStyle.xaml", UriKind.RelativeOrAbsolute));
                else
                    rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchSepiaStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                if (EPUBModel.Instance.tocType == "adv") rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/EpubEnhancedNightStyle.xaml", UriKind.RelativeOrAbsolute));
                else
                    rd = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchNightStyle.xaml", UriKind.RelativeOrAbsolute));
            }

            // Clearing first keeps exactly one style dictionary merged, so styles from the
            // previous mode cannot stay in effect after a mode change.
            Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(rd);


        }

        /// <summary>
        /// Recursively adds one TreeViewItem per NavPoint to nodes, in list order, tagging each
        /// with its NavPoint so the selection handlers can read it back. Level-1 entries get a
        /// header with a cover image ("adv") or a grey letter badge (plain); deeper entries get an
        /// indented title. In "adv" mode both kinds also get a hidden Read button as the header's
        /// last child. A null list adds nothing.
        /// </summary>
        private void BuildTOC_Tree(List<NavPoint> item, ItemCollection nodes)
        {
            if (item == null)
            {
                return;
            }
            // Every recursive call sets these again. Nested calls are only made for non-empty
            // lists, so they always collapse the message, and the top-level count is what decides
            // whether the no-TOC message shows.
            NoEpupTOCResult.Visibility = item.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            NoEpupSearchResult.Visibility = System.Windows.Visibility.Hidden;
            for (int i = 0; i < item.Count; i++)
            {
                double w = 0.0;
                TreeViewItem treeViewItem = new TreeViewItem();
                treeViewItem.Header = item[i].Title;
                treeViewItem.Tag = item[i];
                treeViewItem.Margin = new Thickness(0, 0, 0, 0);
                // The tooltip is taken while the header is still the plain title string, before
                // the header is replaced by a panel further down.
                ToolTipService.SetToolTip(treeViewItem, treeViewItem.Header);
                treeViewItem.Width = width;
                // The item is added to its parent collection before its header and children are
                // built, which fixes its place among its siblings.
                nodes.Add(treeViewItem);

                // Level-1 entries get the richer header; every deeper level takes the else branch.
                if (item[i].Level == 1)
                {
                    treeViewItem.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BST_PanelTocChapter);
                    DockPanel dp = new DockPanel();
                    dp.LastChildFill = true;
                    dp.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    dp.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    dp.MaxWidth = width;
                    dp.Height = 37;
                    // The panel is 10 narrower than the item: 383 gives 373 in the "adv" layout
                    // and 450 gives 440 in the plain one.
                    dp.Width = width - 10;
                    dp.Margin = new Thickness(0, -10, 0, 0);
                    dp.Background = System.Windows.Media.Brushes.Transparent;

                    TextBlock textBlock = new TextBlock();
                    TextBlock titleTextBlock = new TextBlock();
                    textBlock.Background = System.Windows.Media.Brushes.Transparent;


                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        img = new Image();
                        img.Width = 32;
                        img.Height = 32;

                        img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        // The cover is loaded only when the file exists; otherwise the 32 by 32
                        // image stays empty but still takes its space in the row.
                        if (File.Exists(item[i].CoverArtPath.ToString()))
                        {
                            img.Source = new BitmapImage(new Uri(item[i].CoverArtPath.ToString()));
                        }
                        img.StretchDirection = StretchDirection.Both;
                        img.Stretch = Stretch.Uniform;
                        RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                        // The title leaves room for the image, its margin and the Read button: 383
                        // - 102 = 281 in the "adv" layout.
                        w = width - 102;
                        titleTextBlock.Margin = new Thickness(7, 0, 0, 0);
                    }
                    else
                    {
                        // The plain layout has no button, so the title gets 450 - 80 = 370.
                        w = width - 80;
                        bd = new Border();
                        bd.Width = 29;
                        bd.Height = 29;
                        bd.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        bd.Background = System.Windows.Media.Brushes.Gray;
                        bd.CornerRadius = new System.Windows.CornerRadius(3);
                        textBlock.TextAlignment = TextAlignment.Center;
                        // The badge shows the first two characters of a title longer than three
                        // characters and the whole title otherwise: "Preface" becomes "Pr", while
                        // "Ch1" stays "Ch1".
                        if (item[i].Title.Length > 3)
                            textBlock.Text = item[i].Title.Substring(0, 2);
                        else textBlock.Text = item[i].Title;
                        textBlock.Padding = new Thickness(0, 6, 0, 0);

                    }
                    titleTextBlock.Width = w;
                    titleTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    titleTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    titleTextBlock.Text = item[i].Title;
                    titleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    DockPanel.SetDock(titleTextBlock, Dock.Left);

                    // A button object is created for every entry, but it is only set up and added
                    // to the header in "adv" mode.
                    Button button = new Button();
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        button.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFa5d1ff"));
                        button.Name = "btn";
                        // Width is 37 x 1.8 = 66.6 and the height matches the 37-unit row.
                        button.Width = dp.Height * 1.8;
                        button.Height = dp.Height;
                        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        button.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        button.Content = Properties.Resources.Read;
                        button.Cursor = System.Windows.Input.Cursors.Hand;
                        // Hidden until its item is selected. tocListBox_SelectionChanged finds the
                        // button as the header's last child, so the button must remain the last
                        // child added.
                        button.Visibility = System.Windows.Visibility.Hidden;
                        // Level-1 buttons react to the preview mouse press, while sub-level
                        // buttons use Click; both also react to Enter through OnKeyPressed.
                        button.PreviewMouseLeftButtonDown += HandleReadMessage;
                        button.KeyUp += OnKeyPressed;
                        // The readBtn style is looked up in this control's resources at the moment
                        // the tree is built.
                        button.Style = (Style)this.Resources["readBtn"];
                        DockPanel.SetDock(button, Dock.Right);
                    }

                    // Child order is image or badge, then title, then, in "adv" mode only, the
                    // button, matching the docking set above.
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(img);
                    }
                    else
                    {
                        bd.Child = textBlock;
                        dp.Children.Add(bd);
                    }
                    dp.Children.Add(titleTextBlock);
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(button);
                    }
                    treeViewItem.Header = dp;

                }
                else
                {
                    treeViewItem.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BST_PanelTocSubChapter);
                    // The indent grows by 10 for each level past the first: level 2 gives 35 + 10
                    // = 45, and level 3 gives 55.
                    var p = 35 + ((item[i].Level - 1) * 10);
                    treeViewItem.Padding = new Thickness(p, 7.5, 0, 0);

                    DockPanel dp = new DockPanel();

                    dp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    dp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    dp.MaxWidth = width;
                    // The panel shrinks by the same indent and the title is 57 narrower still:
                    // with width 450 at level 3, 450 - 55 = 395 and 395 - 57 = 338.
                    dp.Width = width - p;
                    dp.Height = 37;
                    dp.Margin = new Thickness(0, -8, 0, 0);
                    dp.Background = System.Windows.Media.Brushes.Transparent;


                    TextBlock titleTextBlock = new TextBlock();
                    w = dp.Width - 57;
                    titleTextBlock.Width = w;
                    titleTextBlock.Text = item[i].Title;
                    titleTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    titleTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    titleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    titleTextBlock.Margin = new Thickness(0, 0, 0, 0);
                    DockPanel.SetDock(titleTextBlock, Dock.Left);

                    Button button = new Button();
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        button.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFa5d1ff"));
                        button.Name = "btn";
                        button.Width = dp.Height * 1.8;
                        button.Height = dp.Height;
                        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        button.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        button.Content = Properties.Resources.Read;
                        button.Visibility = System.Windows.Visibility.Hidden;
                        button.Click += HandleReadMessage;
                        button.KeyUp += OnKeyPressed;
                        button.Style = (Style)this.Resources["readBtn"];
                        DockPanel.SetDock(button, Dock.Right);
                    }
                    dp.Children.Add(titleTextBlock);
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(button);
                    }
                    treeViewItem.Header = dp;


                }
                // Rows alternate colours by their index among siblings, and the index restarts at
                // 0 in each nested list, so stripes are counted per level. In each mode both
                // stripes share one foreground, which HandleForegroundColor relies on when it
                // restores colours.
                if (i % 2 == 0)
                {
                    treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C7C7C7"));
                    treeViewItem.Foreground = System.Windows.Media.Brushes.Black;

                    if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FBE5A1"));
                        treeViewItem.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                    }
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1A1A"));
                        treeViewItem.Foreground = System.Windows.Media.Brushes.White;
                    }

                }
                else
                {
                    treeViewItem.Background = System.Windows.Media.Brushes.White;
                    treeViewItem.Foreground = System.Windows.Media.Brushes.Black;

                    if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9eccf"));
                        treeViewItem.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                    }
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    {
                        treeViewItem.Background = System.Windows.Media.Brushes.Black;
                        treeViewItem.Foreground = System.Windows.Media.Brushes.White;
                    }
                }

                // The full tree starts collapsed; child rows are still built now, while they are
                // hidden.
                treeViewItem.IsExpanded = false;
                if (item[i].TOC.Count > 0)
                {
                    BuildTOC_Tree(item[i].TOC, treeViewItem.Items);
                }
            }
        }
        /// <summary>
        /// Builds the same kind of rows as BuildTOC_Tree into nodes, expanded, and then removes
        /// those that do not match. A leaf stays when its title matches search as a
        /// case-insensitive regex; a parent stays when any child row stays or its own title
        /// matches. Returns true only when a leaf in this same list matched, so deeper matches keep
        /// a parent through its remaining Items count instead.
        /// </summary>
        private bool TOCSearch(List<NavPoint> item, ItemCollection nodes, string search)
        {
            bool leafMatched = false;
            for (int i = 0; i < item.Count; i++)
            {
                double w = 0.0;
                TreeViewItem treeViewItem = new TreeViewItem();
                treeViewItem.Header = item[i].Title;
                treeViewItem.Tag = item[i];
                // Rows in the search view get one unit of space above and below, where the full
                // tree uses none.
                treeViewItem.Margin = new Thickness(0, 1, 0, 1);
                ToolTipService.SetToolTip(treeViewItem, treeViewItem.Header);
                treeViewItem.Width = this.width;
                nodes.Add(treeViewItem);

                DockPanel dp;
                if (item[i].Level == 1)
                {
                    dp = new DockPanel();
                    dp.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    dp.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    dp.MaxWidth = width;
                    dp.Width = width - 10;
                    dp.Height = 37;
                    dp.Margin = new Thickness(0, -10, 0, 0);
                    dp.Background = System.Windows.Media.Brushes.Transparent;

                    // This badge text block is built in both modes but only placed in the header
                    // in plain mode.
                    TextBlock textBlock = new TextBlock();
                    textBlock.Background = System.Windows.Media.Brushes.Transparent;



                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        img = new Image();
                        img.Width = 32;
                        img.Height = 32;
                        img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        if (File.Exists(item[i].CoverArtPath.ToString()))
                        {
                            img.Source = new BitmapImage(new Uri(item[i].CoverArtPath.ToString()));
                        }
                        img.StretchDirection = StretchDirection.Both;
                        img.Stretch = Stretch.Uniform;
                        RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                    }
                    else
                    {
                        bd = new Border();
                        bd.Width = 29;
                        bd.Height = 29;
                        bd.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        bd.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        bd.Background = System.Windows.Media.Brushes.Gray;
                        bd.Margin = new Thickness(0, 0, 0, 2);
                        bd.CornerRadius = new System.Windows.CornerRadius(3);
                    }
                    textBlock.TextAlignment = TextAlignment.Center;
                    // Search rows cut titles longer than two characters, one shorter than the full
                    // tree does, so "Ch1" becomes "Ch" here.
                    textBlock.Text = item[i].Title.Length > 2 ? item[i].Title.Substring(0, 2) : item[i].Title;
                    textBlock.Padding = new Thickness(0, 6, 0, 0);

                    TextBlock titleTextBlock = new TextBlock();
                    // Here the title width is width - 102 in both modes: 281 for "adv" and 348 for
                    // plain.
                    w = width - 102;
                    titleTextBlock.Width = w;
                    titleTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    titleTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    titleTextBlock.Text = item[i].Title;
                    titleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    titleTextBlock.Margin = new Thickness(7, 0, 0, 0);
                    DockPanel.SetDock(titleTextBlock, Dock.Left);

                    Button button = new Button();
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        button.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFa5d1ff"));
                        button.Name = "btn";
                        button.Width = dp.Height * 1.8;
                        button.Height = dp.Height;
                        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        button.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        button.Content = Properties.Resources.Read;
                        button.Cursor = System.Windows.Input.Cursors.Hand;
                        button.Visibility = System.Windows.Visibility.Hidden;
                        button.PreviewMouseLeftButtonDown += HandleReadMessage;
                        button.KeyUp += OnKeyPressed;
                        button.Style = (Style)this.Resources["readBtn"];
                        DockPanel.SetDock(button, Dock.Right);
                    }

                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(img);
                    }
                    else
                    {
                        bd.Child = textBlock;
                        dp.Children.Add(bd);
                    }
                    dp.Children.Add(titleTextBlock);
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(button);
                    }
                    treeViewItem.Header = dp;
                }
                else
                {
                    treeViewItem.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, AccessibilityViewModel.Instance.BST_PanelTocSubChapter);
                    var p = 35 + ((item[i].Level - 1) * 10);
                    treeViewItem.Padding = new Thickness(p, 7.5, 0, 0);

                    dp = new DockPanel();

                    dp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    dp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    dp.MaxWidth = width;
                    dp.Width = width - p;
                    dp.Height = 37;
                    dp.Margin = new Thickness(0, -8, 0, 0);
                    dp.Background = System.Windows.Media.Brushes.Transparent;


                    TextBlock titleTextBlock = new TextBlock();
                    w = dp.Width - 57;
                    titleTextBlock.Width = w;
                    titleTextBlock.Text = item[i].Title;
                    titleTextBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    titleTextBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    titleTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    titleTextBlock.Margin = new Thickness(0, 0, 0, 0);
                    DockPanel.SetDock(titleTextBlock, Dock.Left);

                    Button button = new Button();
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        button.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFa5d1ff"));
                        button.Name = "btn";
                        button.Width = dp.Height * 1.8;
                        button.Height = dp.Height;
                        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        button.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        button.Content = Properties.Resources.Read;
                        button.Visibility = System.Windows.Visibility.Hidden;
                        button.Click += HandleReadMessage;
                        button.KeyUp += OnKeyPressed;
                        button.Style = (Style)this.Resources["readBtn"];
                        DockPanel.SetDock(button, Dock.Right);
                    }
                    dp.Children.Add(titleTextBlock);
                    if (EPUBModel.Instance.tocType == "adv")
                    {
                        dp.Children.Add(button);
                    }
                    treeViewItem.Header = dp;


                }
                if (i % 2 == 0)
                {
                    treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C7C7C7"));
                    treeViewItem.Foreground = System.Windows.Media.Brushes.Black;

                    if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FBE5A1"));
                        treeViewItem.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                    }
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1A1A"));
                        treeViewItem.Foreground = System.Windows.Media.Brushes.White;
                    }

                }
                else
                {
                    treeViewItem.Background = System.Windows.Media.Brushes.White;
                    treeViewItem.Foreground = System.Windows.Media.Brushes.Black;

                    if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                    {
                        treeViewItem.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9eccf"));
                        treeViewItem.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                    }
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                    {
                        treeViewItem.Background = System.Windows.Media.Brushes.Black;
                        treeViewItem.Foreground = System.Windows.Media.Brushes.White;
                    }
                }


                // Search results are shown expanded so matches inside nested chapters are visible
                // straight away.
                treeViewItem.IsExpanded = true;
                if (item[i].TOC.Count > 0)
                {
                    // Children are searched first. The parent is removed only when that call
                    // returned false, no child row survived and its own title does not match.
                    // Trace for G > P > leaf C, where only C matches: the innermost call keeps C
                    // and returns true, so P stays; at G's level no leaf matched, so false comes
                    // back, but G still holds P and therefore stays.
                    if (!TOCSearch(item[i].TOC, treeViewItem.Items, search) && treeViewItem.Items.Count == 0)
                    {
                        if (!Regex.IsMatch(item[i].Title, search, RegexOptions.IgnoreCase))
                        {
                            nodes.Remove(treeViewItem);
                        }
                    }
                }
                else
                {
                    // A leaf is kept only on a title match, and only a kept leaf counts toward the
                    // return value.
                    if (!Regex.IsMatch(item[i].Title, search, RegexOptions.IgnoreCase))
                    {
                        nodes.Remove(treeViewItem);
                    }
                    else
                    {
                        leafMatched = true;
                    }

                }

            }
            // Each recursive call sets these, but the outermost call finishes last, so its count
            // of top-level rows decides whether the no-results message shows; the no-TOC message
            // is hidden while results are shown.
            NoEpupSearchResult.Visibility = nodes.Count == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            NoEpupTOCResult.Visibility = System.Windows.Visibility.Hidden;
            return leafMatched;
        }
        /// <summary>
        /// Handles the tree's selection change: clears the Read flag, records the new and old
        /// items, moves the visible Read button to the new item, recolours both items and publishes
        /// the selection to the model and to TocClickeEvent.
        /// </summary>
        private void tocListBox_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Reset so a plain selection is not reported as a Read press; Read sets it back to
            // true before raising the event.
            EPUBModel.Instance.tocAdvButtonClick = false;
            CurrentItem = e.NewValue as TreeViewItem;
            oldItem = e.OldValue as TreeViewItem;
            TreeViewItem newTreeViewItem = e.NewValue as TreeViewItem;
            if (oldItem != null && EPUBModel.Instance.tocType == "adv")
            {
                var oldItemHeader = oldItem.Header as DockPanel;
                // In "adv" mode every header's last child is its Read button, so this hides the
                // button of the item that lost selection.
                oldItemHeader.Children[oldItemHeader.Children.Count - 1].Visibility = System.Windows.Visibility.Hidden;
            }
            if (newTreeViewItem != null)
            {
                selectedItem = newTreeViewItem.Tag as NavPoint;
                if (EPUBModel.Instance.tocType == "adv")
                {
                    var newItemHeader = newTreeViewItem.Header as DockPanel;
                    newItemHeader.Children[newItemHeader.Children.Count - 1].Visibility = System.Windows.Visibility.Visible;
                    // Stored so a later Read press can replay this exact selection event.
                    advSender = sender;
                    advEvent = e;
                }
            }
            HandleForegroundColor(oldItem, newTreeViewItem);

            // Published even when the new value is null; in that case selectedItem still holds the
            // previous NavPoint.
            OfflineModel.Instance.enhancedTocItem = selectedItem;

            if (TocClickeEvent != null)
            {
                TocClickeEvent(sender, e);
            }
        }
        /// <summary>
        /// Paints the new selection with a fixed colour and gives the old item the new item's
        /// previous foreground. This works because both stripes of one mode share a foreground; in
        /// night mode, for example, both are white, so the old item gets white back. The cast needs
        /// a SolidColorBrush foreground, which the row builders always assign.
        /// </summary>
        private void HandleForegroundColor(TreeViewItem oldTreeViewItem, TreeViewItem newTreeViewItem)
        {

            if (newTreeViewItem != null)
            {
                myBackupSolidColorBrush = (SolidColorBrush)newTreeViewItem.Foreground;
                if (oldTreeViewItem != null)
                {
                    oldTreeViewItem.Foreground = myBackupSolidColorBrush;
                }
                newTreeViewItem.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Shared handler for Read button Click events and level-1 preview mouse presses.
        /// </summary>
        public void HandleReadMessage(object sender, RoutedEventArgs e)
        {
            Read();
        }

        private void Read()
        {
            EPUBModel.Instance.tocAdvButtonClick = true;
            TOCinitialized = false;
            if (TocClickeEvent != null)
            {
                // Replays the arguments stored at the last "adv" selection; if nothing has been
                // selected yet, both values are null.
                TocClickeEvent(advSender, advEvent);
            }
        }

        /// <summary>
        /// Enter released on a focused Read button acts like pressing it.
        /// </summary>
        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Read();
            }
        }

        private void SearchToc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
            }
        }

        /// <summary>
        /// Reruns the table-of-contents filter for the box's current text; it does nothing when the
        /// book has no table of contents.
        /// </summary>
        private void search()
        {
            if (EPUBModel.Instance.IsToc)
            {
                // An empty box restores the full, collapsed tree; loadContent is queued on the
                // dispatcher, so it runs after this handler returns.
                if (SearchToc.Text == "")
                {
                    TOC_Tree.Items.Clear();

                    TOC_Tree.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        loadContent();
                    }));
                }
                else
                {
                    TOC_Tree.Items.Clear();

                    // The rebuild is queued on the dispatcher, so it runs after the current
                    // text-change handler has finished.
                    TOC_Tree.Dispatcher.BeginInvoke((Action)(() =>
                 {
                     TOC_Tree.ItemsSource = null;
                     TOC_Tree.BeginInit();
                     TOC_Tree.Items.Clear();
                     // The trimmed text is escaped, so TOCSearch's regex matches it literally as a
                     // case-insensitive substring: "1.2" matches only a real dot, not any
                     // character.
                     TOCSearch(EPUBModel.Instance.tocList, TOC_Tree.Items, Regex.Escape(SearchToc.Text.Trim()));
                     TOC_Tree.EndInit();
                 }));
                }
            }
        }

        private void searchclose_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            SearchClearLoad();

        }
        /// <summary>
        /// Empties the box, queues a full reload and puts focus back in the box. When the box held
        /// text, setting it empty raises TextChanged, so search's empty-text branch queues a reload
        /// as well.
        /// </summary>
        private void SearchClearLoad()
        {

            SearchToc.Text = "";
            TOC_Tree.Items.Clear();

            TOC_Tree.Dispatcher.BeginInvoke((Action)(() =>
            {

                loadContent();

            }));

            SearchToc.Focus();

        }

        private void SearchToc_TextChanged(object sender, TextChangedEventArgs e)
        {
            search();

        }

        /// <summary>
        /// On mouse-up, closes other top-level branches when a level-1 entry was just selected,
        /// then toggles the current item open or shut.
        /// </summary>
        private void TOC_Tree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (selectedItem == null)
            {
                return;
            }
            int selectedItemLeve = selectedItem.Level;
            // Open top-level items are collapsed only right after a selection change (oldItem set)
            // to a level-1 entry, so only one chapter stays open at a time.
            for (int i = 0; i < TOC_Tree.Items.Count; i++)
            {
                TreeViewItem item = TOC_Tree.Items[i] as TreeViewItem;
                if (oldItem != null)
                {
                    if (selectedItemLeve == 1 && item.IsExpanded)
                    {
                        item.IsExpanded = false;
                    }
                }
            }
           // oldItem is cleared so later clicks on the same item only toggle it and do not
           // collapse the others again.
           if (oldItem != null && selectedItemLeve == 1)
            {
                oldItem.IsExpanded = false;
                oldItem = null;
            }
            // The current item is flipped after the collapse pass, so a newly chosen level-1
            // chapter ends up open.
            if (CurrentItem != null)
            {
                if (CurrentItem.IsExpanded)
                {
                    CurrentItem.IsExpanded = false;
                }
                else
                {
                    CurrentItem.IsExpanded = true;
                }
            }
            // The usage event is only recorded when the publisher branding equals the
            // Ixbetor_eBooks resource string.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                // Records the click as a TOCITEMCLICK event for the open book.
                CCRInsightCall(ScholarInsightType.TOCITEMCLICK);
            }
        }
        /// <summary>
        /// Looks up the chapter title for the current page and selects, expands and focuses the
        /// first top-level item whose NavPoint title equals it exactly. Nested items are not
        /// searched, and nothing changes when no title matches.
        /// </summary>
        internal void setSelectNode()
        {
            string strChapterTitle = ePubChapterTitle.Instance.getChapterTitle(ReaderViewModel.Instance.currPageIndex);
            for (int i = 0; i < TOC_Tree.Items.Count; i++)
            {
                TreeViewItem item = TOC_Tree.Items[i] as TreeViewItem;
                var nPoint = item.Tag as NavPoint;
                if (nPoint.Title == strChapterTitle)
                {
                    if (item != null)
                    {
                        item.IsExpanded = true;
                        item.IsSelected = true;
                        item.Focus();
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Marks double clicks as handled so they go no further; the mouse-up handler drives
        /// expansion instead.
        /// </summary>
        private void TOC_Tree_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void SearchToc_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The watermark hides while the box has focus.
            txtWatermark.Visibility = Visibility.Hidden;
        }

        private void SearchToc_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the box, the watermark returns only when the box is empty or holds only
            // whitespace.
            if (string.IsNullOrWhiteSpace(SearchToc.Text))
            {
                txtWatermark.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fills a ScholarInsightModel from the open book, the matching bookshelf entry, the
        /// session and the first account, and passes it to ScholarInsightCommand.SetOfflineInsight.
        /// </summary>
        private void CCRInsightCall( ScholarInsightType scholarInsightType)
        {
            Console.WriteLine(" ::Scholar CCR Insight ::" + scholarInsightType.Value.ToString());

            ScholarInsightModel scholarInsight = new ScholarInsightModel();
            scholarInsight.DamsId = ReaderViewModel.Instance.Book.dams_id;
            scholarInsight.UserId = ReaderViewModel.Instance.Book.user_id;
            scholarInsight.SiteId = ReaderViewModel.Instance.Book.site_id;
            scholarInsight.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            scholarInsight.Event_type = scholarInsightType.Value;
            scholarInsight.EventTime = DateConversion.Instance.Millis;

            // The shelf entry is matched by dams_id compared as a string and by site_id; the
            // fields below read from it directly.
            BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            string strISBN = "";
            // strISBN starts empty, so this branch always runs and the ISBN always comes from the
            // shelf entry's ISBN13.
            if (strISBN == "0" || string.IsNullOrEmpty(strISBN))
                strISBN = bsBook.ISBN13.ToString();
            scholarInsight.Isbn = strISBN;
            scholarInsight.TenantId = OfflineModel.Instance.TenantId;
            scholarInsight.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            scholarInsight.PublishDate = bsBook.published_date_str;
            scholarInsight.InstitutionId = bsBook.institution_id;
            scholarInsight.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            // Both the chapter title and the section title carry the book title.
            scholarInsight.ChapterTitle = ReaderViewModel.Instance.Book.title;
            scholarInsight.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // currPageIndex is zero-based, so index 4 is reported as page "5".
            scholarInsight.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            // The metric type is ITEMREQUEST whatever event type was passed in.
            scholarInsight.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            scholarInsight.SearchKeyword = "";
            scholarInsight.AppUUID = ReaderViewModel.Instance.encryptKey;
            scholarInsight.SessionID = OfflineModel.Instance.SessionId;
            scholarInsight.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = scholarInsight;
            scholarInsightCommand.SetOfflineInsight(scholarInsight);
        }
    }
}

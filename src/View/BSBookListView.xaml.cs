/*
 * Expands and collapses rows of a book list. An expanded row gets a 100x150 thumbnail, a 60-high
 * download section and a row height of 200 plus its contetnHeight; a collapsed row goes back to
 * 60x85, 100 and height 100. The selection handler and the mouse handler share state through the
 * selecteditem and item fields and the OfflineModel singleton's listItemClicked flag. Expansion is
 * also written to listExpanded in BooksViewModel.instance.BookArrColl, looked up by the row's
 * position in the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;


namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSBookListView.xaml
    /// </summary>
    public partial class BSBookListView : UserControl
    {
        /// <summary>
        /// Last row view found selected, kept so later clicks and focus loss can collapse or
        /// re-expand it.
        /// </summary>
        BSBookListItemView selecteditem;
        /// <summary>
        /// Container of the last single-clicked row; the selection handler sets its height.
        /// </summary>
        ListViewItem item;
        public BSBookListView()
        {
            InitializeComponent();
            InnerListView.Loaded += loaded;
            InnerListView.SelectionChanged += selectionChanged;
        }

        private void selectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shrinks the thumbnail and grows the download section of the row the model holds as
            // current, but leaves that row's container height and listExpanded flag as they are.
            if (OfflineModel.Instance.curr_itemList != null)
            {
                OfflineModel.Instance.curr_itemList.thumbGrid.Width = new GridLength(60);
                OfflineModel.Instance.curr_itemList.thumbLogo.Width = 60;
                OfflineModel.Instance.curr_itemList.thumbLogo.Height = 85;
                OfflineModel.Instance.curr_itemList.downloadSection.Height = new GridLength(100);
            }
            // Set by the mouse handler when a collapsed row is clicked and no row view has been
            // stored yet; it is cleared here once a row view is found.
            if (OfflineModel.Instance.listItemClicked)
            {
                selecteditem = InnerListView.SelectedItem as BSBookListItemView;
                if (selecteditem != null)
                {
                    OfflineModel.Instance.listItemClicked = false;
                    selecteditem.thumbGrid.Width = new GridLength(100);
                    selecteditem.thumbLogo.Width = 100;
                    selecteditem.thumbLogo.Height = 150;
                    selecteditem.downloadSection.Height = new GridLength(60);
                    // For example, a contetnHeight of 120 gives a row height of 320.
                    if (item != null)
                        item.Height = 200 + selecteditem.contetnHeight;
                    // Indexing by SelectedIndex relies on BookArrColl having the same order as the
                    // list items.
                    BooksViewModel.instance.BookArrColl[InnerListView.SelectedIndex].listExpanded = true;
                }
            }
            else
            {
                if (InnerListView.SelectedItems.Count == 1)
                {
                    selecteditem = InnerListView.SelectedItem as BSBookListItemView;
                    if (selecteditem != null)
                    {
                        selecteditem.thumbGrid.Width = new GridLength(100);
                        selecteditem.thumbLogo.Width = 100;
                        selecteditem.thumbLogo.Height = 150;
                        selecteditem.downloadSection.Height = new GridLength(60);
                        // Unlike the branch above, listExpanded is set here only when a clicked
                        // container is known.
                        if (item != null)
                        {
                            item.Height = 200 + selecteditem.contetnHeight;
                            BooksViewModel.instance.BookArrColl[InnerListView.SelectedIndex].listExpanded = true;
                        }
                    }
                }
                else
                {
                    // With several rows selected, every selected row is collapsed and its flag
                    // cleared; Items.IndexOf finds the row's position for the flag lookup.
                    foreach (BSBookListItemView v in InnerListView.SelectedItems)
                    {
                        v.thumbGrid.Width = new GridLength(60);
                        v.thumbLogo.Width = 60;
                        v.thumbLogo.Height = 85;
                        v.downloadSection.Height = new GridLength(100);
                        BooksViewModel.instance.BookArrColl[InnerListView.Items.IndexOf(v)].listExpanded = false;
                    }
                }
            }
        }

        private void loaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Double clicks fall through without any change.
            if (e.ClickCount == 1)
            {
                item = sender as ListViewItem;             
                // Height 100 marks a collapsed row; any other height counts as expanded, including
                // a Height never set, which is NaN in WPF.
                if (item.Height != 100)
                {
                    if (selecteditem != null)
                    {
                        selecteditem.thumbGrid.Width = new GridLength(60);
                        selecteditem.thumbLogo.Width = 60;
                        selecteditem.thumbLogo.Height = 85;
                        selecteditem.downloadSection.Height = new GridLength(100);
                        item.Height = 100;
                    }
                }
                else
                {
                    if (selecteditem != null)
                    {
                        selecteditem.thumbGrid.Width = new GridLength(100);
                        selecteditem.thumbLogo.Width = 100;
                        selecteditem.thumbLogo.Height = 150;
                        selecteditem.downloadSection.Height = new GridLength(60);
                        item.Height = 200 + selecteditem.contetnHeight;
                    }
                    else
                    {
                        // No stored row view yet, so expansion is left to selectionChanged, which
                        // reads this flag.
                        OfflineModel.Instance.listItemClicked = true;
                    }
                }
            }
           
        }

        private void ListViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
            if (selecteditem != null)
            {
                selecteditem.thumbGrid.Width = new GridLength(60);
                selecteditem.thumbLogo.Width = 60;
                selecteditem.thumbLogo.Height = 85;
                selecteditem.downloadSection.Height = new GridLength(100);

            }
            // Local variable that hides the item field, so the field keeps pointing at the last
            // clicked row.
            ListViewItem item = sender as ListViewItem;
            item.Height = 100;
          
        }

        private void lisViewColumn(object sender, EventArgs e)
        {
          
        }

        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }
    }
}

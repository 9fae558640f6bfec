/*
 * Hosts the bookshelf screen: it loads the BookShelfStyle resource dictionary into its own
 * resources and routes toolbar clicks to the shelf and book panel. bstoolbar_ClickedEvent picks
 * the action from the Name of the clicked button. The actions switch the book view, toggle the
 * shelves panel, open settings, or queue a refresh of books and publishers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BookshelfView.xaml
    /// </summary>
    public partial class BookshelfView : UserControl
    {
        public BookshelfView()
        {
            InitializeComponent();
            this.loadStyle();

            bstoolbar.ToolBarClickedEvent += new BSToolBar.ClickedEventHandler(bstoolbar_ClickedEvent);
            bstoolbar.ThumbnailView.MouseLeftButtonDown += new MouseButtonEventHandler(thumbnail_ClickedEvent);
        }

        private void loadStyle()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // The URI names a component inside the assembly given by OfflineModel.AssemblyName, so
            // that value must match the assembly that holds the style file.
            resourceDictionary.Source = new Uri(Model.OfflineModel.Instance.AssemblyName + ";component/Style/BookShelfStyle.xaml", UriKind.RelativeOrAbsolute);
            // Replaces the control's whole resource dictionary rather than merging into it.
            this.Resources = resourceDictionary;
        }

        private void thumbnail_ClickedEvent(object sender, EventArgs e)
        {
           
        }



        
        private void bstoolbar_ClickedEvent(object sender, EventArgs e)
        {
            Console.WriteLine("bstoolbar_ClickedEvent");
            // The sender must be a Button; any other sender makes the cast null, and reading Name
            // then throws.
            string iconName = (sender as Button).Name;
            Console.WriteLine(iconName);
            switch (iconName)
            {
                case "SidePanel":
                    bsshelbookview.OpenCloseShelves();
                    break;
                case "ListView":
                    // Records that the view was chosen by icon before switching it.
                    Model.OfflineModel.Instance.BookViewIconClicked = true;
                    bsshelbookview.BooksViews("ListView");
                    break;
                case "ThumbnailView":
                    Model.OfflineModel.Instance.BookViewIconClicked = true;
                    bsshelbookview.BooksViews("ThumbnailView");
                    break;
                case "Settings":
                    bsshelbookview.BooksViews("Settings");
                    break;
                // Both settings buttons lead to the same view.
                case "Settings_Button":
                    bsshelbookview.BooksViews("Settings");
                    break;
                case "GetBooks":
                    // Both refreshes are queued on the dispatcher and run after this handler
                    // returns, the books first and then the publisher list.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BSShelvesBookPanelView.Instance.getBooksViews();
                    }));

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShelvesView.Instance.getPublisherList(true);
                    }));
                    break;

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
    }
}

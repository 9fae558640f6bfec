/*
 * Provides the shelf list control: a create-shelf panel, a list of shelves (edList) with a context
 * menu for each shelf, and a shelf count display. Clicking the panel, or pressing Space or Enter
 * on it, opens a BSAddshelfView dialog in create mode. The Rename menu entry opens the same dialog
 * in rename mode. Delete, after a Yes/No confirmation, and Duplicate call
 * BookShelfViewModel.addShelf directly with the chosen shelf. The grid and item fields hold the
 * shelf picked by the latest context-menu click, and selection changes in the list are reported
 * through AddshelfListViewClickedEvent.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSAddshelf.xaml
    /// </summary>
    public partial class BSAddshelf : UserControl
    {
        /// <summary>
        /// The grid the context menu was opened on and the shelf it resolved to; both are
        /// overwritten on every menu click.
        /// </summary>
        Grid grid;
        AddShlefModel item;
        public BSAddshelf()
        {
            InitializeComponent();

            // Gives screen readers a name for the create-shelf panel.
            AddShelfDockPanel.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.Instance.BSA_ShelvesCreateNew);
            // Keyboard input on the panel goes to addShelf_Clicks, which acts only on Space and
            // Enter.
            AddShelfDockPanel.AddHandler(Keyboard.KeyDownEvent, new RoutedEventHandler(addShelf_Clicks));
            // Registered with handledEventsToo set to true, so a mouse press still opens the
            // dialog when an element inside the panel has already marked the event handled.
            AddShelfDockPanel.AddHandler(Button.MouseDownEvent, new MouseButtonEventHandler(addShelf_Click), true);
        }

        public void setHeader(string h)
        {
            addShelfTitle.Text = h;

        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("MenuItem_Click");
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                var contextMenu = menuItem.Parent as ContextMenu;
                // The clicked shelf is read from this grid's data context, falling back to the
                // list's selection when the grid carries no shelf.
                grid = contextMenu.PlacementTarget as Grid;
               
                item = (grid != null ? grid.DataContext as AddShlefModel : null) ?? edList.SelectedItem as AddShlefModel;
                // The entry is identified by comparing its header with localized resource strings,
                // so the menu headers must come from the same resources.
                if (menuItem.Header.ToString() == Properties.Resources.Rename)
                {
                    BSAddshelfView addShelfView = new BSAddshelfView();
                    // The dialog keeps its own model, so the shelf id is copied into it before it
                    // is shown, and the rename then targets this shelf.
                    addShelfView.RenameShelf(item.AddShelfId);
                    addShelfView.ResizeMode = ResizeMode.NoResize;
                    addShelfView.WindowState = WindowState.Normal;
                    addShelfView.WindowStyle = WindowStyle.None;
                    addShelfView.Width = 374;
                    addShelfView.Height = 154;
                    addShelfView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    addShelfView.Action.Text = Properties.Resources.Rename_Shelf;
                    // This action value selects the rename branch in the dialog's
                    // CreateShelf_Click. The current title is pre-filled and selected so that
                    // typing replaces it.
                    addShelfView.action = Enum.AddshelfEvent.RENAMESHELF.Value;

                    addShelfView.shelfName.Text = item.AddShelfTitle;
                    addShelfView.CreateShelf.Content = Properties.Resources.Rename;
                    addShelfView.shelfName.SelectAll();
                    // Blocks until the dialog closes.
                    addShelfView.ShowDialog();
                }
                else if (menuItem.Header.ToString() == Properties.Resources.Delete)
                {
                    string messageBoxText = Properties.Resources.Do_you_want_to_delete;
                    MessageBoxButton button = MessageBoxButton.YesNo;
                    MessageBoxImage icon = MessageBoxImage.Exclamation;

                    // With YesNo buttons, only a Yes answer leads to the delete call.
                    MessageBoxResult result = MessageBox.Show(messageBoxText, Properties.Resources.Confirmation, button, icon);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            ViewModel.BookShelfViewModel.Instance.addShelf(Enum.AddshelfEvent.DELETESHELF.Value, item);
                            break;
                        case MessageBoxResult.No:
                            break;
                        case MessageBoxResult.Cancel:
                            break;
                    }
                }
                else if (menuItem.Header.ToString() == Properties.Resources.Duplicate)
                {
                    
                    // The chosen model's own title is changed before the call; for example, the
                    // title "Fiction" with DuplicateCount 2 becomes "Fiction-3".
                    item.AddShelfTitle = item.AddShelfTitle + "-" + (item.DuplicateCount + 1);

                    ViewModel.BookShelfViewModel.Instance.addShelf(Enum.AddshelfEvent.DUPICATESHELF.Value, item);
                }

            }
        }


        

        
      
  
        public delegate void ClickedEventHandler();
        /// <summary>
        /// Raised from edList_SelectionChanged and carries no arguments.
        /// </summary>
        public event ClickedEventHandler AddshelfListViewClickedEvent;

        private void edList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Under this branding the toolbar's search watermark text is reset and its width set
            // to 150 on every selection change, including one that clears the selection.
            if(Model.OfflineModel.Instance.publisher_branding == Enum.ApplicationName.IPCReader.Value)
            {
                ((TextBlock)BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark)).Text = Properties.Resources.Search;
                ((TextBlock)BSToolBar.Instance.txtWatermark.Template.FindName("txtSearch", BSToolBar.Instance.txtWatermark)).Width = 150;
            }
            // SelectedIndex is -1 when the selection is cleared, so the event is raised only when
            // a shelf is actually selected.
            if (edList.SelectedIndex == -1)
            {
                return;
            }
            if (AddshelfListViewClickedEvent != null)
            {
                AddshelfListViewClickedEvent();
            }
        }

       

        private void addShelf_Clicks(object sender, RoutedEventArgs e)
        {
            // The keyboard state is read instead of the event's key, so any key-down reaching the
            // panel while Space or Enter is held opens the dialog.
            bool isSpaceKeyDown = Keyboard.IsKeyDown(Key.Space);
            bool isEnterKeyDown = Keyboard.IsKeyDown(Key.Enter);
            if (isSpaceKeyDown || isEnterKeyDown)
            {
               
                // Passing null for the event args works because addShelf_Click does not read them.
                addShelf_Click(sender, null);

            }
        }



        private void addShelf_Click(object sender, EventArgs e)
        {
            BSShelvesBookPanelView.Instance.BooksViews("SettingsVisibility");
            BSAddshelfView addShelfView = new BSAddshelfView();
            addShelfView.ResizeMode = ResizeMode.NoResize;
            addShelfView.WindowState = WindowState.Normal;
            addShelfView.WindowStyle = WindowStyle.None;
            addShelfView.Width = 374;
            addShelfView.Height = 154;
            addShelfView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            addShelfView.Action.Text = Properties.Resources.Create_Shelf;
            // In create mode, CreateShelf_Click takes the ADDSHELF branch for this action value.
            addShelfView.action = Enum.AddshelfEvent.ADDSHELF.Value;
            addShelfView.CreateShelf.Content = Properties.Resources.Create;
            addShelfView.shelfName.Focus();
            addShelfView.ShowDialog();

        }

        private void editText_KeyDown(object sender, KeyEventArgs e)
        {
            Console.WriteLine("----editText_KeyDown----");
        }
        private void editText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        /// <summary>
        /// Only for this branding: clears the spacer run and collapses runs of two or more spaces
        /// to one in the count text's unbound runs, e.g. "Shelf  (3)" becomes "Shelf (3)".
        /// </summary>
        private void addShelfCount_Loaded(object sender, RoutedEventArgs e)
        {
            if(Model.OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
            {

                Run runItem = sender as Run;
                // The runs are told apart by their Name. The spacer run is only emptied, while the
                // count run also triggers the clean-up of its sibling runs.
                if (runItem.Name == "addShelfSpace")

                    runItem.Text = "";
                else if (runItem.Name == "addShelfCount")
                {
                    TextBlock textBlock = runItem.Parent as TextBlock;

                RegexOptions options = RegexOptions.None;
                    Regex regex = new Regex("[ ]{2,}", options);
                    // Walks every inline of the parent TextBlock, not just the count run.
                    foreach (Inline inline in textBlock.Inlines)
                    {
                        Run run = inline as Run;
                        // Bound runs are skipped, since assigning Text to them would replace the
                        // binding with a local value.
                        if (run != null && !BindingOperations.IsDataBound(run, Run.TextProperty))
                            run.Text = regex.Replace(run.Text, " ");
                    }
                    runItem.BaselineAlignment = System.Windows.BaselineAlignment.Center;
                    textBlock.FontSize = 14;
                }
            }


        }

        private void editText_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
           
        }
    }

 
}

/*
 * Runs the modal dialog used to create a shelf, create a shelf with books, or rename a shelf. The
 * caller sets action, and for renames the shelf id through RenameShelf, before calling ShowDialog.
 * CreateShelf_Click rejects a blank name or one already in BookShelfViewModel.AddShelfColl.
 * Otherwise it passes this dialog's own AddShlefModel to BookShelfViewModel.addShelf under the
 * chosen action and closes. shelfName_TextChanged drops a just-typed character that is not a
 * letter, digit or whitespace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Model;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSAddshelfView.xaml
    /// </summary>
    
    public partial class BSAddshelfView : Window
    {
        /// <summary>
        /// Set by a caller that adds a single book to a new shelf; these are read only in the
        /// ADDSHELFWITHBOOK branch.
        /// </summary>
        public string dams_id;
        public string user_id;
        public string site_id;

        AddShlefModel item;



        /// <summary>
        /// Compared with the AddshelfEvent values to choose the branch in CreateShelf_Click, so it
        /// must be set before the button is pressed.
        /// </summary>
        public string action;

        /// <summary>
        /// Books to place on the new shelf in the ADDSHELFWITHBOOK case; this same collection
        /// instance is handed to the view model.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<WinOfflineReader.Model.BSBookModel> SelectedBooks = new System.Collections.ObjectModel.ObservableCollection<WinOfflineReader.Model.BSBookModel>();

        public BSAddshelfView()
        {
            InitializeComponent();
            // Each dialog gets a fresh model, and only its id (for rename) and its title are
            // filled in here.
            item = new AddShlefModel();


            shelfName.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.Instance.BSA_ShelvesWindowName);
            cancel.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.Instance.BSA_ShelvesWindowCancel);
            CreateShelf.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, ViewModel.AccessibilityViewModel.Instance.BSA_ShelvesWindowCreate);
        }

        public void RenameShelf(int AddShelfId)
        {
            item.AddShelfId = AddShelfId;
        }

        private void CreateShelf_Click(object sender, RoutedEventArgs e)
        {
            if (shelfName.Text.Trim() != "")
            {
                // Names are compared trimmed and lowercased, so "Fiction " clashes with an
                // existing "fiction".
                var obj = from x in ViewModel.BookShelfViewModel.Instance.AddShelfColl
                          where x.AddShelfTitle.ToLower() == shelfName.Text.Trim().ToLower()
                          select x;
                ObservableCollection<AddShlefModel> addShelfColl = new ObservableCollection<AddShlefModel>(obj);
                if (addShelfColl.Count > 0)
                {
                    // On a clash the dialog stays open with the box cleared for another try.
                    Utils.Toast.Show("\"" + shelfName.Text.Trim() + "\"" + Properties.Resources.Already_Exist);
                    shelfName.Text = "";
                    shelfName.Focus();
                }
                else
                {
                    if (action == Enum.AddshelfEvent.ADDSHELF.Value)
                    {
                        item.AddShelfTitle = shelfName.Text.Trim();
                        // Single quotes are doubled in this branch only; for example, "Tom's" is
                        // sent as "Tom''s".
                        item.AddShelfTitle = item.AddShelfTitle.Replace("'", "''");
                        ViewModel.BookShelfViewModel.Instance.addShelf(Enum.AddshelfEvent.ADDSHELF.Value, item);
                        this.Close();

                    }
                    else if (action == Enum.AddshelfEvent.ADDSHELFWITHBOOK.Value)
                    {
                        // A single book's menu hands its dams_id, site_id and user_id instead of
                        // SelectedBooks.
                        if (dams_id != null)
                            SelectedBooks.Add(new BSBookModel() { dams_id = dams_id, site_id = Convert.ToInt64(site_id), user_id = user_id });
                        ViewModel.BookShelfViewModel.Instance.Books = SelectedBooks;
                        item.AddShelfTitle = shelfName.Text.Trim();
                        ViewModel.BookShelfViewModel.Instance.addShelf(Enum.AddshelfEvent.ADDSHELFWITHBOOK.Value, item);
                        this.Close();
                    }
                    else if (action == Enum.AddshelfEvent.RENAMESHELF.Value)
                    {
                        item.AddShelfTitle = shelfName.Text.Trim();
                        ViewModel.BookShelfViewModel.Instance.addShelf(Enum.AddshelfEvent.RENAMESHELF.Value, item);
                        this.Close();
                    }
                    // Runs for any action value, including one that matches no branch, in which
                    // case the dialog stays open.
                    BSShelvesBookPanelView.Instance.BooksViews(Model.OfflineModel.Instance.BookView);

                }
            }
            else
            {
                Utils.Toast.Show(Properties.Resources.Please_enter_a_shelf_name);
                shelfName.Text = "";
                shelfName.Focus();
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void shelfName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void shelfName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = this.shelfName.Text;
            if (text.Length > 0)
            {
                // Only the final character is examined; for example, typing "ab!" leaves "ab".
                char nextLetter = text[text.Length - 1];
                if (!char.IsLetterOrDigit(nextLetter) && !char.IsWhiteSpace(nextLetter))
                    this.shelfName.Text = text.Remove(text.Length - 1, 1);
            }

            // Keeps the caret at the end of the text after any removal.
            shelfName.SelectionStart = shelfName.Text.Length;
        }
    }
}

/*
 * Manages bookshelves. The caller fills action plus the fields that action needs (item, the id
 * strings or SelectedBooks) and calls execute, which sends the matching DBQueryManager calls. Each
 * change to the shelves is followed by bsGetShef. The code that adds a shelf then looks up the new
 * shelf's id by title in BookShelfViewModel.Instance.AddShelfColl. Only the delete-shelf action
 * raises CompleteEvent; the others report nothing. addShelfWithID, addBooks and
 * duplicateShelfcount can also be called directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using WinOfflineReader.Managers;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using WinOfflineReader.Enum;

namespace WinOfflineReader.Commands
{
    class AddshelfCommand : AbstractCommand
    {
        /// <summary>
        /// The shelf the chosen action works on. Every action except GETALLSHELF reads it, so a
        /// null item makes those actions throw.
        /// </summary>
        public AddShlefModel item;
        /// <summary>
        /// dams_id and site_id are used by DELETESHELFBOOK; ADDBOOK also uses user_id.
        /// </summary>
        public string dams_id;
        public string site_id;
        public string user_id;
        /// <summary>
        /// Read only by ADDSHELFWITHBOOK. Each book supplies its own ids, and its site_id is
        /// converted to text.
        /// </summary>
        public ObservableCollection<BSBookModel> SelectedBooks = new ObservableCollection<BSBookModel>();

        /// <summary>
        /// Compared against the AddshelfEvent values in execute; a value that matches none of them
        /// makes execute do nothing.
        /// </summary>
        public string action = "";


        public AddshelfCommand()
        {

        }


        #region Action
        /// <summary>
        /// Only the first matching branch runs.
        /// </summary>
        public override void execute()
        {
            if (action == AddshelfEvent.ADDSHELF.Value)
            {
                 addCommand();
            }
            else if (action == AddshelfEvent.ADDSHELFWITHBOOK.Value)
            {
                addshelfWithBook();
            }
            else if (action == AddshelfEvent.RENAMESHELF.Value)
            {
                editCommand();
            }
            else if (action == AddshelfEvent.DELETESHELF.Value)
            {
                deleteCommand();
                // DELETESHELF is the only action here that raises CompleteEvent.
                notifyComplete(this, RoutedEventArgs);
            }
            else if (action == AddshelfEvent.DELETESHELFBOOK.Value)
            {
                deletebookCommand();
            }
            else if (action == AddshelfEvent.GETALLSHELF.Value)
            {
                  DBQueryManager.Instance.bsGetShef();
            }
            else if (action == AddshelfEvent.DUPICATECOUNT.Value)
            {
                // The count action only counts; to get the number back, call
                // duplicateShelfcount.
                duplicateShelfcount(item.AddShelfTitle);
            }
            else if (action == AddshelfEvent.DUPICATESHELF.Value)
            {
                duplicateShelf();
            }
            else if (action == AddshelfEvent.ADDBOOK.Value)
            {
                DBQueryManager.Instance.bsAddBook(item, dams_id, site_id, user_id);
            }
        }
        #endregion

        /// <summary>
        /// Also assigns item, so a later execute call works on this shelf.
        /// </summary>
        public int addShelfWithID(WinOfflineReader.Model.AddShlefModel shelf)
        {
            item = shelf;
            addCommand();
            // The reloaded collection is sorted by title, so the shelf just added is found by its
            // title, as in addshelfWithBook; a missing title throws.
            return BookShelfViewModel.Instance.AddShelfColl.FirstOrDefault(x => x.AddShelfTitle == shelf.AddShelfTitle).AddShelfId;
        }

        /// <summary>
        /// Adds one book to the given shelf without touching item or the command's id fields.
        /// </summary>
        public void addBooks(WinOfflineReader.Model.AddShlefModel shelf, string damsid, string siteid, string userid)
        {
            DBQueryManager.Instance.bsAddBook(shelf, damsid, siteid, userid);
        }

        #region Add
        void addCommand()
        {
            DBQueryManager.Instance.bsAddShef(item);
            DBQueryManager.Instance.bsGetShef();
        }

        void addshelfWithBook()
        {
            addCommand();
            // The new id is found by title. If several shelves share the title, the first match's
            // id is used.
            item.AddShelfId = BookShelfViewModel.Instance.AddShelfColl.FirstOrDefault(x => x.AddShelfTitle == item.AddShelfTitle).AddShelfId;
            // Books are added one call at a time. An exception partway through leaves the new
            // shelf and the books added before it in place, and the rest are skipped.
            for (int j = 0; j < SelectedBooks.Count; j++)
            {
                DBQueryManager.Instance.bsAddBook(item, SelectedBooks[j].dams_id, SelectedBooks[j].site_id.ToString(), SelectedBooks[j].user_id);
            }
            BookShelfViewModel.Instance.getShelf();
            // IndexOf returns -1 when no shelf has the title, and that value is passed on to
            // shelfSelection as it is.
            int index = BookShelfViewModel.Instance.AddShelfColl.IndexOf(BookShelfViewModel.Instance.AddShelfColl.FirstOrDefault(x => x.AddShelfTitle == item.AddShelfTitle));
            ShelvesView.Instance.shelfSelection(index);
        }
        #endregion

        #region Edit
        void editCommand()
        {
            DBQueryManager.Instance.bsEditShef(item);
            DBQueryManager.Instance.bsGetShef();
        }
        #endregion

        #region Delete
        void deletebookCommand()
        {
            DBQueryManager.Instance.bsDeleteBook(item, dams_id, site_id);
            DBQueryManager.Instance.bsGetShef();
        }

        void deleteCommand()
        {
            DBQueryManager.Instance.bsDeleteShelf(item);
            DBQueryManager.Instance.bsGetShef();
        }
        #endregion

        #region Duplicate
        void duplicateShelf()
        {
            // bsDuplicateShelf returns the new shelf's id. That id is passed to bsBookMapping
            // together with the source shelf's id.
            int shelfID = DBQueryManager.Instance.bsDuplicateShelf(item);
            DBQueryManager.Instance.bsBookMapping(item.AddShelfId, shelfID);
            DBQueryManager.Instance.bsGetShef();
        }

        /// <summary>
        /// Returns bsDuplicateCount's result for the given shelf name.
        /// </summary>
        public int duplicateShelfcount(string shelfName)
        {
            return DBQueryManager.Instance.bsDuplicateCount(shelfName);
        }
        #endregion
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.ViewModel
{
    /// <summary>
    /// Singleton holding the EPUB bookmarks of the open book. Adding or removing one runs a
    /// BookmarkCommand, which reloads the list into BookmarkArrColl.
    /// </summary>
    class BookmarkViewModel : ObservableObject
    {
        private static BookmarkViewModel instance;
        private ObservableCollection<Bookmark> bookmarkArrColl = new ObservableCollection<Bookmark>();
        private ObservableCollection<FixlayoutThumb> bookmarkthumbArrColl = new ObservableCollection<FixlayoutThumb>();

        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static BookmarkViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BookmarkViewModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The setter raises GETALLBOOKMARK rather than the property name; the bookmark views
        /// rebuild on any name.
        /// </summary>
        public ObservableCollection<Bookmark> BookmarkArrColl
        {
            get { return bookmarkArrColl; }
            set
            {
                bookmarkArrColl = value;
                RaisePropertyChangedEvent(BookmarkEvent.GETALLBOOKMARK.Value);
            }
        }

        public ObservableCollection<FixlayoutThumb> bookmarkThumbArrColl
        {
            get { return bookmarkthumbArrColl; }
            set { bookmarkthumbArrColl = value; }
        }

        /// <summary>
        /// Lets the reader views make the bookmark lists rebuild without replacing the collection.
        /// </summary>
        public new void RaisePropertyChangedEvent(string propertyName)
        {
            base.RaisePropertyChangedEvent(propertyName);
        }

        /// <summary>
        /// With delete, removes the given bookmark. Otherwise it is the toolbar toggle on the
        /// current page (ReaderViewModel.currPageIndex): checked adds a bookmark there, unchecked
        /// removes the page's bookmarks that lie in view. The anchor is the visible paragraph's
        /// elementId ("IPCPGMAPPER_n") when there is one, else "from|till", the visible span in
        /// percent of the chapter.
        /// </summary>
        internal void Bookmark(Bookmark model, string elementId, double fromPct, double tillPct, bool isChecked, bool delete)
        {
            if (delete)
            {
                deleteBookmark(model);
            }
            else if (isChecked)
            {
                int index = ReaderViewModel.Instance.currPageIndex;
                Bookmark item = new Bookmark();
                item.userid = ReaderViewModel.Instance.Book.user_id;
                item.damsid = ReaderViewModel.Instance.Book.dams_id;
                item.site_id = ReaderViewModel.Instance.Book.site_id;
                // One-based, as the reader matches it against currPageIndex + 1.
                item.chapter_number = index + 1;
                item.opf_id = EPUBModel.Instance.Spine.ElementAt(index).Value.ID;
                item.bookmarktitle = ePubChapterTitle.Instance.getChapterTitle(index);
                // Two decimals, the precision the reader rounds the visible span to when it
                // compares.
                item.act_bkmark = string.IsNullOrEmpty(elementId) ? string.Format("{0:0.00}|{1:0.00}", fromPct, tillPct) : elementId;
                item.createddate = DateConversion.Instance.convertDate(DateTime.Now.ToString());
                item.flag = "";
                item.serverbookmarkid = 0;
                item.dataStatus = SyncdataStatus.OFF.Value;
                runCommand(BookmarkEvent.ADDBOOKMARK.Value, item);
            }
            else
            {
                string opfId = EPUBModel.Instance.Spine.ElementAt(ReaderViewModel.Instance.currPageIndex).Value.ID;
                foreach (Bookmark item in BookmarkArrColl.Where(x => x.opf_id == opfId).ToList())
                {
                    if (isInView(item, elementId, fromPct, tillPct))
                    {
                        deleteBookmark(item);
                    }
                }
            }
        }

        /// <summary>
        /// A fixed-layout page is all in view. A paragraph anchor is in view when it is the
        /// visible paragraph, a percent anchor when its start lies in the visible span.
        /// </summary>
        private bool isInView(Bookmark item, string elementId, double fromPct, double tillPct)
        {
            if (EPUBModel.Instance.isFixLayout)
                return true;
            string[] anchor = (item.act_bkmark ?? "").Split('|');
            if (anchor.Length == 1)
                return anchor[0] == elementId;
            double start = Convert.ToDouble(anchor[0]);
            return start >= fromPct && start <= tillPct;
        }

        /// <summary>
        /// The DELETE status is kept on rows the server knows, so the next sync deletes them
        /// there; other rows are removed at once.
        /// </summary>
        private void deleteBookmark(Bookmark item)
        {
            item.dataStatus = SyncdataStatus.DELETE.Value;
            runCommand(BookmarkEvent.DELETEBOOKMARK.Value, item);
        }

        private void runCommand(string action, Bookmark item)
        {
            BookmarkCommand bookmarkCommand = new BookmarkCommand();
            bookmarkCommand.action = action;
            bookmarkCommand.item = item;
            bookmarkCommand.CompleteEvent += bookmarkCommand_CompleteEvent;
            bookmarkCommand.ErrorEvent += bookmarkCommand_ErrorEvent;
            bookmarkCommand.execute();
        }

        private void bookmarkCommand_CompleteEvent(object sender, EventArgs e)
        {

        }

        private void bookmarkCommand_ErrorEvent(string msg)
        {

        }
    }
}

/*
 * Searches the viewer's PDF for a term on a BackgroundWorker and collects each match, labelled
 * with a chapter taken from the bookmark tree, into one shared ObservableCollection. execute sets
 * the term and search modes and calls Search. Search starts the worker, or only asks it to cancel
 * if it is already running. StartSearch steps through TextSearch.Run while holding the document
 * lock, and when the worker ends SearchComplete raises searchCompletelyEvent with the collection.
 * The same collection is cleared at the start of every search, so subscribers keeping a reference
 * see it change.
 */
using pdftron.PDF;
using System.Collections.Generic;
using System.ComponentModel;
using Highlights = pdftron.PDF.Highlights;
using System;
using System.Collections.ObjectModel;
using System.Collections;
using WinOfflineReader.Model;

namespace WinOfflineReader.Pdf
{
    /// <summary>
    /// Helper class for getting and storing search results for 
    /// a pdf file
    /// </summary>
    public class PDFSearch
    {
        private static PDFSearch _instance;

        #region Getters and Setters

        /// <summary>
        /// The document being searched.
        /// </summary>        
        public PDFDoc _doc { get; set; }

        /// <summary>
        /// The list of search results.
        /// </summary>
        internal List<SearchResult> SearchResults;

        /// <summary>
        /// Scratch list of bookmark titles that chapterSearch appends to; it is cleared for each
        /// match.
        /// </summary>
        ArrayList lstHeader;

        /// <summary>
        /// Page of the search progression
        /// </summary>
        public int CurrentPage { get; private set; }

        internal PDFViewWPF _current_viewer;
        #endregion

        #region Private Members
        private TextSearch.ResultCode resultCode;
        private TextSearch textSearch;
        

        #endregion

        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="_current_viewer">Viewer whose document is searched</param>
        public PDFSearch(PDFViewWPF _current_viewer)
        {
            this._current_viewer = _current_viewer;
            _doc = this._current_viewer.GetDoc();
            // StartSearch runs on a worker thread and SearchComplete runs when it ends.
            // WorkerReportsProgress must be true because StartSearch calls ReportProgress, which
            // throws otherwise. No ProgressChanged handler is attached here.
            bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw.DoWork += new DoWorkEventHandler(StartSearch);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SearchComplete);

            searchList = new ObservableCollection<PDFSearchModel>();
            lstHeader = new ArrayList();
        }

        #endregion
        #region Public Methods

        private string SearchTerm = "";
        public void execute(string SearchTerm)
        {
            // e_page_stop makes Run return at each page boundary, so the loop can check for
            // cancellation. e_highlight fills the Highlights, and e_ambient_string supplies the
            // text around a match.
            TextSearch.SearchMode mode = TextSearch.SearchMode.e_page_stop | TextSearch.SearchMode.e_highlight | TextSearch.SearchMode.e_ambient_string;

            // The field is set before Search because StartSearch reads the term from this field.
            // The term in the worker argument is not read. Calling execute while a search is
            // running changes the term the running loop compares against and only cancels that
            // search.
            this.SearchTerm = SearchTerm;
            Search(SearchTerm, mode);
        }
        /// <summary>
        /// When the progress changes, update the progress bar
        /// </summary>
        /// <param name="sender">object that called the event change</param>
        /// <param name="e">event progress change arguments</param>
        private void SearchProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        public delegate void searchCompletely(ObservableCollection<PDFSearchModel> searchList);
        public event searchCompletely searchCompletelyEvent;
        public delegate void searchProgress(ObservableCollection<PDFSearchModel> searchList);
        public event searchProgress searchProgressEvent;


        /// <summary>
        /// Runs on the worker thread and takes only Mode from the argument. It keeps calling Run
        /// until cancellation, a back-to-shelf request, an exception or a result code other than
        /// e_found or e_page.
        /// </summary>
        private void StartSearch(object sender, DoWorkEventArgs e)
        {
            // Kept so that a cancellation detected inside the loop can set Cancel on the worker's
            // event arguments.
            returnArgs = e;
            searchList.Clear();
            textSearch = new TextSearch();
            InformationForSearch infoForSearch = (InformationForSearch)e.Argument;
            TextSearch.SearchMode mode = infoForSearch.Mode;
            // Start and end pages of -1 make TextSearch cover the whole document.
            textSearch.Begin(_doc, SearchTerm, (int)mode, -1, -1);
            int page_num = 0;
            string bookmark_title = string.Empty;
            string ambient_str = string.Empty;
            Highlights hlts = new Highlights();
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(1);                    
                    // The lock is held only around one Run step, and every exit path below unlocks
                    // it, so the viewer can use the document between steps.
                    _doc.Lock();
                    if (bw.CancellationPending)
                    {
                        _doc.Unlock();
                        returnArgs.Cancel = true;
                        return;
                    }
                    hlts = new Highlights();
                    // Stops without setting Cancel. SearchComplete still fires and publishes the
                    // matches found so far.
                    if (Model.OfflineModel.Instance.backtoshelfClicked)
                    {
                        _doc.Unlock();
                        return;
                    }
                    resultCode = textSearch.Run(ref page_num, ref bookmark_title, ref ambient_str, hlts);
                    CurrentPage = textSearch.GetCurrentPage();
                    bw.ReportProgress(CurrentPage);
                    // A match is kept only when the string Run returns in bookmark_title equals
                    // the term, ignoring case.
                    if (resultCode == TextSearch.ResultCode.e_found && SearchTerm.ToLower() == bookmark_title.ToLower())
                    {
                        SearchResult result = new SearchResult(page_num, bookmark_title, ambient_str, hlts);
                        pdftron.PDF.Bookmark itemChild = _doc.GetFirstBookmark();
                        lstHeader.Clear();
                        string chapter = "";
                        int chapterNo = 0;

                        // Works out the chapter for a match. With bookmarks A on page 1, B on 5
                        // and C on 10, a match on page 7 visits A, B and C and returns B, leaving
                        // 3 titles, so ChapterNo is 3. A match on page 12 finds no bookmark at or
                        // past it and returns "", with 3 titles collected, so the first branch
                        // takes C and ChapterNo is 2.
                        if (chapterSearch(itemChild, result.PageNumber, lstHeader) == "" && lstHeader.Count > 1)
                        {
                            chapter = lstHeader[lstHeader.Count - 1].ToString();
                            chapterNo = lstHeader.Count - 1;
                        }
                        else
                        {
                            lstHeader.Clear();
                            chapter = chapterSearch(itemChild, result.PageNumber, lstHeader);
                            chapterNo = lstHeader.Count;
                        }
                        var ambientText = result.AmbientString;
                        if (ambientText.Trim() == "")
                        {
                            ambientText = SearchTerm;
                        }
                        // The two visibility flags are copied from OfflineModel when the match is
                        // found, so later changes do not affect entries already in the list.
                        searchList.Add(new PDFSearchModel()
                        {
                            resultText = result.AmbientString.ToString(),
                            PageNo = result.PageNumber,
                            highlights = result.highlights,
                            ChapterVisibilty = Model.OfflineModel.Instance.chapterVisibilty,
                            RelevencyVisibilty = Model.OfflineModel.Instance.relevencyVisibilty,
                            Chapter = chapter,
                            ChapterNo = chapterNo,
                            visible = System.Windows.Visibility.Visible
                        });
                        _doc.Unlock();
                    }
                    else if (resultCode == TextSearch.ResultCode.e_page)
                    {
                        _doc.Unlock();
                    }
                    else
                    {
                        _doc.Unlock();
                        return;
                    }
                    Console.WriteLine("Searching ::" + CurrentPage);
                }
            }
            catch (Exception exc)
            {
                _doc.Unlock();
                Console.WriteLine("Search Exception" + exc.Message.ToString());
            }
            Console.WriteLine("Searching Thraed ::" + CurrentPage);
        }

        /// <summary>
        /// Snapshot of one match. The tooltip text is the ambient text followed by a new line and
        /// the page, for example "some text\nPage 3".
        /// </summary>
        internal class SearchResult
        {
            internal string AmbientString { get; set; }
            internal int PageNumber;
            internal string ToolTipString { get; set; }
            internal string ResultString { get; set; }
            internal Highlights highlights { get; private set; }
            internal SearchResult(int pagenum, string result, string ambient, Highlights hlts)
            {
                AmbientString = ambient;
                PageNumber = pagenum;
                ToolTipString = ambient + "\nPage " + pagenum;
                ResultString = result;
                highlights = hlts;
            }

            public override string ToString()
            {
                return AmbientString;

            }
        }

        /// <summary>
        /// Walks sibling bookmarks depth-first and appends every visited title to lstHeader in
        /// visiting order, nested ones included. It stops at a bookmark whose destination page
        /// equals pageno, giving that title, or at one whose page lies beyond pageno, giving the
        /// previously visited title. If the very first visited bookmark is already beyond the page,
        /// index Count-2 is -1 and throws. The catch prints any such exception and moves on to the
        /// next sibling, while the title stays in lstHeader.
        /// </summary>
        private static string chapterSearch(pdftron.PDF.Bookmark item, long pageno, ArrayList lstHeader)
        {
            string chapter = "";
            int lstcount = 0;
            while (item.IsValid())
            {
                try
                {
                    lstHeader.Add(item.GetTitle().ToString());
                    if (item.GetAction().GetDest().GetPage().GetIndex() == pageno)
                    {
                        chapter = lstHeader[lstHeader.Count - 1].ToString();
                    }

                    else if (item.GetAction().GetDest().GetPage().GetIndex() > pageno)
                    {
                        chapter = lstHeader[lstHeader.Count - 2].ToString();
                    }
                    else
                    {
                        System.Console.WriteLine(pageno);
                        System.Console.WriteLine(item.GetAction().GetDest().GetPage().GetIndex());
                    }

                    if (chapter != "")
                    {
                        break;
                    }
                    if (item.HasChildren())
                    {
                        // A non-empty result from the children ends the whole walk at once.
                        chapter = chapterSearch(item.GetFirstChild(), pageno, lstHeader);
                        if (chapter != "")
                            return chapter;
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message.ToString());
                }
                item = item.GetNext();
                lstcount = lstcount + 1;
            }
            return chapter;
        }

        /// <summary>
        /// When a search is running, this only requests cancellation and starts nothing, so the
        /// caller has to search again after completion. Otherwise it packs the arguments and starts
        /// the worker.
        /// </summary>
        public void Search(string searchString, TextSearch.SearchMode textSearchModes)
        {
            if (bw.IsBusy)
            {
                bw.CancelAsync();
            }
            else
            {
                InformationForSearch infoForSearch = new InformationForSearch(searchString, textSearchModes);
                bw.RunWorkerAsync(infoForSearch);
            }
        }

        #endregion

        private class InformationForSearch
        {
            public string SearchString;
            public TextSearch.SearchMode Mode;
            public InformationForSearch(string searchString, TextSearch.SearchMode textSearchModes)
            {
                SearchString = searchString;
                Mode = textSearchModes;
            }
        }

        private BackgroundWorker bw;
        private DoWorkEventArgs returnArgs;
        /// <summary>
        /// One collection for the lifetime of this object, filled from the worker thread and handed
        /// to both events.
        /// </summary>
        private ObservableCollection<PDFSearchModel> searchList;

        /// <summary>
        /// Async worker: When the search is completed
        /// </summary>
        /// <param name="sender">object that called the event change</param>
        /// <param name="e">event complete change arguments</param>
        private void SearchComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Fires however the worker ended, whether completed, cancelled or stopped by an
            // exception, and e.Cancelled is not checked.
            searchCompletelyEvent.Invoke(searchList);
        }
    }
}

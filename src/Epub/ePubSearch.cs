/*
 * Finds every occurrence of a search term in one chapter's HTML text on a BackgroundWorker. Each
 * hit becomes a short snippet with chapter details. execute stores the inputs and calls Search.
 * Search starts the worker, or cancels a running one and flags a restart. SearchComplete either
 * reruns the worker with the latest inputs or hands the shared result list to
 * searchCompletelyEvent. StartSearch escapes the term so it matches literally, then builds one
 * ePubSearchModel per match.
 */
using WinOfflineReader.Model;

using WinOfflineReader.Utils;

using WinOfflineReader.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace WinOfflineReader.Epub
{
    public class ePubSearch
    {

        public delegate void searchCompletely(ObservableCollection<ePubSearchModel> searchList);
        private ArrayList lstHeader;

        private BackgroundWorker bw;

        private DoWorkEventArgs returnArgs;

        private ObservableCollection<ePubSearchModel> searchList;

        private string SearchTerm = "";

        private string htmlContent;

        private long chapterNo;

        /// <summary>
        /// Set when a new search arrives while one is running. SearchComplete then starts the
        /// worker again instead of reporting the cancelled results.
        /// </summary>
        private bool restartPending;

        public event searchCompletely searchCompletelyEvent;

        public int CurrentPage { get; private set; }



        public ePubSearch()

        {

            bw = new BackgroundWorker();

            bw.WorkerSupportsCancellation = true;

            bw.WorkerReportsProgress = true;

            bw.DoWork += new DoWorkEventHandler(StartSearch);

            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SearchComplete);

            this.searchList = new ObservableCollection<ePubSearchModel>();

            this.lstHeader = new ArrayList();

        }



        /// <summary>
        /// After a cancel with a restart pending, no event is raised for the cancelled run. Only
        /// the rerun reports, and it uses the fields as last set by execute.
        /// </summary>
        private void SearchComplete(object sender, RunWorkerCompletedEventArgs e)

        {

            if (restartPending)
            {
                restartPending = false;
                bw.RunWorkerAsync();
                return;
            }
            this.searchCompletelyEvent(this.searchList);

        }



        /// <summary>
        /// The result list is cleared here when no search is running and again on the worker, so subscribers holding it see
        /// it emptied.
        /// </summary>
        public void execute(string SearchTerm, string htmlContent, long chapterNo)

        {
            this.SearchTerm = SearchTerm;

            this.htmlContent = htmlContent;

            this.chapterNo = chapterNo;

            if (!bw.IsBusy) this.searchList.Clear();

            this.Search();
        }



        public void Search()

        {

            // If a search is already running it is cancelled and the new one starts when it completes.
            // StartSearch checks for cancellation between matches.
            if (bw.IsBusy)

            {

                restartPending = true;
                bw.CancelAsync();

            }
            else
            {
                bw.RunWorkerAsync();

            }

        }




        private void StartSearch(object sender, DoWorkEventArgs e)

        {

            searchList.Clear();

            // Backslashes and other regex metacharacters are escaped first.
            string SearchTerm = Regex.Replace(this.SearchTerm, @"[\\.*+?|{}\[\]^]", @"\$0");

            // Currency symbols such as "$" are escaped next. For example, "$5" becomes "\$5".
            // OffsetCounter accounts for each backslash already inserted shifting later indices by
            // one.
            string pattern = @"\p{Sc}";

            MatchCollection currencyMatches = Regex.Matches(SearchTerm, pattern, RegexOptions.IgnoreCase);



            StringBuilder Builder = new StringBuilder(SearchTerm);

            int OffsetCounter = 0;

            foreach (Match currencyMatch in currencyMatches)

            {

                Builder.Insert(currencyMatch.Index + OffsetCounter, "\\");

                OffsetCounter++;

            }

            SearchTerm = Builder.ToString();



            // The lookbehind skips a rupee sign already escaped by the currency step, so it is not
            // escaped twice.
            pattern = @"(?<!\\)₹";

            string replacement = @"\₹";

            Regex rgx = new Regex(pattern);

            SearchTerm = rgx.Replace(SearchTerm, replacement);



            // A backslash is literal in .NET replacement strings, so each "(" and ")" gains one.
            // For example, "f(x)" becomes "f\(x\)".
            pattern = @"\(";

            replacement = @"\(";

            rgx = new Regex(pattern);

            SearchTerm = rgx.Replace(SearchTerm, replacement);



            pattern = @"\)";

            replacement = @"\)";

            rgx = new Regex(pattern);

            SearchTerm = rgx.Replace(SearchTerm, replacement);


            



            // Runs of whitespace collapse to their first character. For example, "a \n b" becomes
            // "a b". Match indices then refer to this collapsed text.
            string htmlContent = Regex.Replace(this.htmlContent, @"(\s)\s+", "$1");

            SearchTerm.ToLower().ToString();

            // The term is used as a regex; its metacharacters were escaped above so it matches
            // literally.
            MatchCollection matches = Regex.Matches(htmlContent.ToLower(), SearchTerm.ToLower().ToString(), RegexOptions.IgnoreCase);

            int count = matches.Count;

            foreach (Match match in matches)

            {
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                List<int> indices = new List<int>();

                // Records every space, newline and tab position. This is rebuilt for each match
                // over the whole content.
                for (int x = 0; x < htmlContent.Length; x++)

                {

                    if (htmlContent[x] == ' ' || htmlContent[x] == '\n' || htmlContent[x] == '\t')

                    {

                        indices.Add(x);
                    }
                }

                // The snippet starts at the last whitespace strictly before match.Index - 1, or at
                // 0 if there is none. For example, in "the quick fox" the match "fox" is at 10,
                // the candidates are 3 and 9, and only 3 qualifies. The snippet therefore begins
                // one word before a match that follows a space.
                int _start = indices.Where(x => x < (match.Index - 1)).LastOrDefault();
                int _end = indices.Where(x => x > (match.Index + 1)).FirstOrDefault();
                string _text = "";
                int _length = htmlContent.Length - _start;
                // Takes at most 100 characters from that start, then trims them. Here that gives
                // "quick fox".
                _text = htmlContent.Substring(_start, _length < 100 ? _length : 100).Trim();

                Console.WriteLine("Result Text :" + _text.ToString());

                try
                {
                    // chapterNo is 1-based: Spine is indexed at chapterNo - 1. An out-of-range
                    // chapter throws, and the exception is caught below.
                    string _source = EPUBModel.Instance.Spine.ElementAt(Convert.ToInt32(chapterNo - 1)).Value.rawSource;
                    
                    string chapterTitle = ePubChapterTitle.Instance.getChapterTitle(Convert.ToInt32(chapterNo) - 1);
                    // Matches in a chapter without a title are dropped, and the counter is not
                    // decremented for them.
                    if (string.IsNullOrWhiteSpace(chapterTitle))
                    {
                        continue;
                    }
                    // SearchIndex counts down from the total number of matches. For example, three
                    // titled matches get 3, 2 and 1.
                    searchList.Add(new WinOfflineReader.Model.ePubSearchModel()
                    {
                        SearchIndex = count,
                        resultText = _text,
                        Chapter = chapterTitle,
                        ChapterVisibilty = OfflineModel.Instance.chapterVisibilty,
                        RelevencyVisibilty = OfflineModel.Instance.relevencyVisibilty,
                        visible = Visibility.Visible,
                        ChapterNo = chapterNo,
                        source = _source


                    });

                    count--;
                }
                catch (Exception ex)
                {
                    // Any failure while building one result skips only that match; the loop
                    // continues.
                    Console.WriteLine("search exception " + ex.Message);
                }
            }
        }


    }
}

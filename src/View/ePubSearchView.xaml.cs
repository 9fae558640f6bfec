/*
 * Runs full-text search over the open ePub's chapters in its own window. Pressing Return in the
 * search box checks the term, then queues ePubSearch on the dispatcher. ePubSearch strips each
 * chapter's HTML to plain text and hands it to a new ePubSearch per chapter. Each chapter's hits
 * come back through searchCompleted, which appends them to newList and counts the calls. When the
 * count reaches the reader's chapter total, it sorts the hits by chapter, binds them, may record
 * an offline insight and stops the progress ring. The By Chapter and By Relevancy labels flip
 * shared visibility flags on OfflineModel, and Categorize copies those flags onto every result
 * row.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EPub Search View.
    /// </summary>
    /// 
    public partial class ePubSearchView : Window
    {
        /// <summary>
        /// Raised with the navigation target, taken from a result TextBlock's Tag on click or from
        /// model.source on Return. currentSearchIndex is always set before this event fires, so the
        /// subscriber can read it.
        /// </summary>
        public delegate void searchNavigation(string source);
        public event searchNavigation searchNavigationEvent = null;
        /// <summary>
        /// Raised after the box, the current term and the bound results have been cleared, whether
        /// by the close button or by the text becoming blank.
        /// </summary>
        public delegate void searchCloseHandler();
        public event searchCloseHandler searchCloseEvent = null;
        /// <summary>
        /// Raised only for the Escape key; this window does not close itself here, so what Escape
        /// does is left to the subscriber.
        /// </summary>
        public delegate void KeyDownEventHandler();
        public event KeyDownEventHandler KeyDownEvent = null;
        /// <summary>
        /// Terms that are refused. SearchText_KeyDown compares the whole trimmed term to each entry
        /// with case-sensitive Equals, so a stop word blocks a search only when it is the entire
        /// term in the same case.
        /// </summary>
        private string[] stopWords = WinOfflineReader.Model.OfflineModel.Instance.stopWords;

        private WinOfflineReader.Commands.EpubPageInitCommand epubPageInitComn;
        private Gecko.GeckoWebBrowser browser;
        /// <summary>
        /// Number of searchCompleted callbacks for the current search. ePubSearch resets it, and it
        /// is compared with totalChapter() to tell when the last chapter has reported.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Collects hits from all chapters. A new collection is made at the start of every
        /// ePubSearch call, so hits from an earlier search are never mixed in.
        /// </summary>
        private ObservableCollection<ePubSearchModel> newList;
        public ePubSearchView()
        {
             /// Initialize ePub Search View
            InitializeComponent();

             /// Check condition if Categorized Search is enabled or not
            if (WinOfflineReader.Model.OfflineModel.Instance.categorizedSearch)
                categoryPanel.Visibility = Visibility.Visible;
            else
                categoryPanel.Visibility = Visibility.Collapsed;

            // Relevancy is the starting order, so its label starts in the selected color and the
            // shared flags start with chapter headers collapsed and relevancy shown.
            ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty = Visibility.Collapsed;
            WinOfflineReader.Model.OfflineModel.Instance.relevencyVisibilty = Visibility.Visible;
            // Theme resources replace any merged dictionaries. Window_Activated repeats the same
            // swap on every activation, so the current reading mode's resources are loaded again.
            ResourceDictionary searchViewResDictionary = WinOfflineReader.Utils.ePubResourceChecking.Instance.getResource();
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(searchViewResDictionary);

            this.KeyDown += ePubSearchView_KeyDown;

        }

        private void ePubSearchView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Escape is handled; every other key is left alone.
            if (e.Key == Key.Escape)
            {
                if (KeyDownEvent != null)
                {
                    KeyDownEvent(); /// This will perform the method searchviewkeyevent():from ePubViewer
                }

            }

        }
        /// <summary>
        /// Walks DictChapters in enumeration order and passes index + 1 as each chapter's source
        /// number, so the first chapter is 1. Completion is detected by counting callbacks in
        /// searchCompleted, not here. Results are later sorted by ChapterNo, so the order in which
        /// chapters report does not matter.
        /// </summary>
        public void ePubSearch()
        {
            /// Search through a particular ePub
             /// Initializing count
            count = 0;
             /// Initialize a list to store results
            newList = new System.Collections.ObjectModel.ObservableCollection<ePubSearchModel>();

            // Changes done for getting all chapters data
             for (int index = 0; index < WinOfflineReader.Model.EPUBModel.Instance.DictChapters.Count; index++)
             {

                 /// Iterating each html page.  1. step

                 string chapterContent = WinOfflineReader.Model.EPUBModel.Instance.DictChapters.ElementAt(index).Value;

                 // Each chapter gets a fresh searcher wired to searchCompleted, which is the only
                 // path by which its hits reach newList.
                 ePubSearch search = new ePubSearch();

                 /// Event fired when each search is completed at 2. step
                 search.searchCompletelyEvent -= new ePubSearch.searchCompletely(searchCompleted);
                 search.searchCompletelyEvent += new ePubSearch.searchCompletely(searchCompleted);

                 // The term is read from the box on every pass. A blank term returns on the first
                 // pass, before any chapter is executed, so newList stays empty.
                 string searchText = GetSearchText();
                 if (string.IsNullOrWhiteSpace(searchText))
                 {
                     return;
                 }
                 ///  Execute the other search method index is for source   3. step
                search.execute(searchText, GetNonUnicodeHTML(chapterContent), index + 1);
             }
        }

        /// <summary>
        /// Turns chapter HTML into one line of plain text for matching. It removes comments, then
        /// tags and apostrophes, turns newlines, returns and tabs into spaces, strips entity runs
        /// and finally collapses whitespace. Comments go first because a comment body can hold
        /// '&gt;' characters, which would end the tag pattern early and leave comment text behind.
        /// Example: "&lt;p&gt;It's\r\n&lt;b&gt;ok&lt;/b&gt;&lt;/p&gt;" becomes "Its\r\nok", then
        /// "Its  ok", then "Its ok".
        /// </summary>
        private string GetNonUnicodeHTML(string input)
        {
            ///To match anything between <!-- and -->
            input = Regex.Replace(input, "<!--.*?-->", string.Empty, RegexOptions.Singleline);

            ///To match anything between  <,  > and '
            input = Regex.Replace(input, @"<[^>]*>|'", string.Empty);

            //To exclude altrernative line
            input = Regex.Replace(input, "\n", " ", RegexOptions.IgnoreCase);

            //To exclude carage return
            input = Regex.Replace(input, "\r", " ", RegexOptions.IgnoreCase);

            //To exclude altrernative line
            input = Regex.Replace(input, @"\t", " ", RegexOptions.IgnoreCase);

            // Repeatedly strips entity-like runs: from each '&', scan forward; a ';' before any
            // space ends the entity, a space first means the '&' is left alone. Every occurrence
            // of the found text is replaced with a space and the match list is rebuilt, because
            // the string changed under it. Example: "a &amp; b" becomes "a   b", then collapses to
            // "a b".
            string PatternPosition = "&";
            // Set whenever a pass removes something. The loop ends after a pass finds no '&'
            // closed by ';' before a space.
            bool bReplaced;
            do
            {
                bReplaced = false;
                MatchCollection oMatchesPosition = Regex.Matches(input, PatternPosition, RegexOptions.IgnoreCase);
                foreach (Match item in oMatchesPosition)
                {
                    int endIndex = 0;
                    bool bEndSemicolon = false;
                    // The scan can also run off the end of the string. An '&' with neither ';' nor
                    // a space after it, as in a trailing "&x", is left in place.
                    for (int i = item.Index + 1; i < input.Length; i++)
                    {
                        if (input[i] == ';')
                        {
                            endIndex = i;
                            bEndSemicolon = true;
                            break;
                        }
                        if (input[i] == ' ')
                        {
                            bEndSemicolon = false;
                            break;
                        }
                    }
                    if (bEndSemicolon)
                    {
                        // The span covers both the '&' and the ';'. For "&amp;" starting at index
                        // 2 with ';' at 6, the length is 1 + 6 - 2 = 5.
                        string entity = input.Substring(item.Index, 1 + endIndex - item.Index);
                        // If the span holds another '&' (as in "&x &amp;" without spaces it would
                        // not, but "&&amp;" does), only the part after the last '&' is removed, so
                        // a bare '&' before it survives and is skipped on the next pass.
                        string[] entityParts = entity.Split('&');
                        string lastEntity = "&" + entityParts[entityParts.Count() - 1];
                        input = input.Replace(lastEntity, " ");
                        bReplaced = true;
                        break;
                    }
                }
            } while (bReplaced);

            // Collapses runs of whitespace to one space but does not trim, so a leading or
            // trailing space can remain.
            input = Regex.Replace(input, @"\s+", " ");

            return input;
        }

        /// <summary>
        /// Appends one chapter's hits to newList and publishes only when count reaches
        /// ReaderViewModel.totalChapter(). For a 12-chapter book, the first 11 calls only append
        /// and the 12th sorts, binds and updates the empty-state message.
        /// </summary>
        private void searchCompleted(ObservableCollection<ePubSearchModel> searchList)
        {
            ///Combined Done for each result

            count++;
            // Adding the search results in a list... 5. step

            foreach (ePubSearchModel model in searchList)
                newList.Add(model);

            // Once all the count has reached the Toatal no. of chapter generate the final search result... 6. step
            if (count >= ReaderViewModel.Instance.totalChapter())
            {
                // Calling the Scholar insight call....
                if (OfflineModel.Instance.Scholar)
                {

                    // Finds the shelf account whose user_id (converted to int) and site_id match
                    // the open book.
                    var UserName = BookShelfViewModel.Instance.Accounts.FirstOrDefault(x => x.user_id == Convert.ToInt32(ReaderViewModel.Instance.Book.user_id) && x.site_id == ReaderViewModel.Instance.Book.site_id).username;

                    // The insight record combines fields from the open book, its shelf entry and
                    // the session, with the typed search text as keyword, and is passed to
                    // SetOfflineInsight.
                    ScholarInsightModel _scholarInsightModel = new ScholarInsightModel();
                    _scholarInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                    _scholarInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
                    _scholarInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
                    _scholarInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                    _scholarInsightModel.Event_type = ScholarInsightType.SEARCHRESULT.Value;
                    _scholarInsightModel.EventTime = DateConversion.Instance.Millis;

                    // dams_id is compared as text, so the shelf entry is matched by the string
                    // form of the book's id and by site.
                    BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);

                    // ISBN10 is preferred; a value of "0" or an empty string falls back to ISBN13.
                    var tempISBN = bsBook.ISBN10.ToString();
                    if (tempISBN == "0" || string.IsNullOrEmpty(tempISBN))
                        tempISBN = bsBook.ISBN13.ToString();

                    _scholarInsightModel.Isbn = tempISBN;

                    _scholarInsightModel.TenantId = OfflineModel.Instance.TenantId;
                    _scholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                    _scholarInsightModel.PublishDate = bsBook.published_date_str;
                    _scholarInsightModel.InstitutionId = bsBook.institution_id;

                    // The user type is read from the first account in the list.
                    _scholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;

                    _scholarInsightModel.ChapterTitle = "";
                    _scholarInsightModel.SectitonTitle = "";
                    // Page numbers are 1-based, so a currPageIndex of 0 is sent as "1".
                    _scholarInsightModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _scholarInsightModel.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                    _scholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                    _scholarInsightModel.SearchKeyword = SearchText.Text.ToString();
                    _scholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
                    _scholarInsightModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
                    _scholarInsightModel.ChapterCount = "0";

                    ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
                    scholarInsightCmd.DataModel = _scholarInsightModel;
                    scholarInsightCmd.CompleteEvent += new AbstractCommand.Complete(ScholarInsightCmd_CompleteEvent);
                    scholarInsightCmd.ErrorEvent += new AbstractCommand.Error(ScholarInsightCmd_ErrorEvent);
                    scholarInsightCmd.SetOfflineInsight(_scholarInsightModel);
                }

                // Sorting by ChapterNo puts hits back in book order whatever order the chapters
                // reported in. OrderBy is stable, so hits within one chapter keep the order their
                // searcher produced. Categorize later casts this new collection back from
                // ItemsSource.
                baseList.ItemsSource = new ObservableCollection<ePubSearchModel>(newList.OrderBy(x => x.ChapterNo));

                // The ring turned on in SearchText_KeyDown is turned off only here, after the last
                // expected chapter has reported.
                progressRing.IsActive = false;

                if (SearchText.Text != "")
                {
                    // If By Chapter was selected before this search, the fresh rows get their
                    // repeated chapter headers collapsed straight away.
                    if (WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty == Visibility.Visible)
                        Categorize();
                    // The empty-state message is only updated while the box still holds text.
                    if (baseList.Items.Count > 0)
                    {
                        NoResult.Visibility = Visibility.Collapsed;
                    }
                    else
                        NoResult.Visibility = Visibility.Visible;
                }
            }
        }

        private void ScholarInsightCmd_ErrorEvent(string msg)
        {
        }

        private void ScholarInsightCmd_CompleteEvent(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Rebuilds the TextBlock as three runs: the text before the first case-insensitive match,
        /// the match on a yellow background with the given weight, and the rest. Example: "Hello
        /// World" with "world" gives "Hello ", "World" and "". The highlighted run keeps the
        /// block's own casing because it is cut from wholeText. If the part is absent, IndexOf
        /// returns -1, the first Substring throws and the catch returns.
        /// </summary>
        internal static void FormatText(ref TextBlock tb, string PartToFormat, FontWeight FontWeight)
        {
            try
            {
                string wholeText = tb.Text;
                tb.Inlines.Clear();
                Run startText = new Run();
                startText.Text = wholeText.Substring(0, wholeText.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase));
                tb.Inlines.Add(startText);

                Run formattedText = new Run();
                formattedText.Text = wholeText.Substring(wholeText.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase), PartToFormat.Length);

                /// Changes made for new highlighting in search result only showing --- PDFTRON change ----
                formattedText.FontWeight = FontWeight;
                formattedText.Background = Brushes.Yellow;

                // Text colors follow the reading mode. In Night mode the rest of the text is
                // white, while the match is black so it stays readable on the yellow background.
                if (OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Normal.Value)
                {
                    tb.Foreground = Brushes.Gray;
                    formattedText.Foreground = Brushes.Gray;
                }
                else if (OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Sepia.Value)
                {
                    tb.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                    formattedText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                }
                else if (OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Night.Value)
                {
                    tb.Foreground = Brushes.White;
                    formattedText.Foreground = Brushes.Black;
                }
                /// Changes made for new highlighting in search result only showing --- PDFTRON change ----

                tb.Inlines.Add(formattedText);

                Run endText = new Run();
                int startIndex = wholeText.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase);
                endText.Text = wholeText.Substring(startIndex + PartToFormat.Length);

                tb.Inlines.Add(endText);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects chapter grouping. It colors ByChapter as selected, resets ByRelevancy to the
        /// current mode's plain color, flips the shared flags and reapplies them to the bound rows.
        /// </summary>
        private void ByChapter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            ByChapter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));

            if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Normal.Value)
            {
                ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Sepia.Value)
            {
                ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Night.Value)
            {
                ByRelevancy.Foreground = Brushes.White;
            }

            WinOfflineReader.Model.OfflineModel.Instance.relevencyVisibilty = Visibility.Collapsed;
            WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty = Visibility.Visible;
            Categorize();
        }


        /// <summary>
        /// Copies the shared flags onto every row. In chapter view, it shows a row's chapter header
        /// only where the chapter differs from the row before. Example: chapters A, A, B, A give
        /// visible, collapsed, visible, visible, because only neighbours are compared. With nothing
        /// bound, the cast gives null, or the list is empty; indexing [0] then throws and the catch
        /// skips the loop.
        /// </summary>
        private void Categorize()
        {
            ObservableCollection<ePubSearchModel> ItemsCollection = (ObservableCollection<ePubSearchModel>)baseList.ItemsSource;
            try
            {
                string chapterText = ItemsCollection[0].Chapter;
                for (int i = 0; i < ItemsCollection.Count; i++)
                {
                    ItemsCollection[i].RelevencyVisibilty = WinOfflineReader.Model.OfflineModel.Instance.relevencyVisibilty;
                    ItemsCollection[i].ChapterVisibilty = WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty;
                    if (i != 0)
                    {
                        if (WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty == Visibility.Visible)
                        {
                            if (ItemsCollection[i].Chapter == chapterText)
                                ItemsCollection[i].visible = Visibility.Collapsed;
                            else
                            {
                                ItemsCollection[i].visible = Visibility.Visible;
                                chapterText = ItemsCollection[i].Chapter;
                            }

                        }
                        else
                            ItemsCollection[i].visible = Visibility.Visible;
                    }
                    else
                        ItemsCollection[i].visible = Visibility.Visible;
                }
            }
            catch (Exception)
            {
            }
            // Setting ItemsSource to null and then back to the same collection makes the list
            // rebuild its items from the updated rows.
            baseList.ItemsSource = null;
            baseList.ItemsSource = ItemsCollection;

        }


        /// <summary>
        /// Selects relevancy order. It mirrors ByChapter_MouseLeftButtonDown with the labels and
        /// flags swapped, and Categorize then marks every row visible.
        /// </summary>
        private void ByRelevancy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));

            if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Normal.Value)
            {
                ByChapter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Sepia.Value)
            {
                ByChapter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (WinOfflineReader.Model.OfflineModel.Instance.ePubMode == WinOfflineReader.Enum.ePubModes.Night.Value)
            {
                ByChapter.Foreground = Brushes.White;
            }
            WinOfflineReader.Model.OfflineModel.Instance.relevencyVisibilty = Visibility.Visible;
            WinOfflineReader.Model.OfflineModel.Instance.chapterVisibilty = Visibility.Collapsed;
            Categorize();
        }

        /// <summary>
        /// The clicked TextBlock carries the result index in Uid and the navigation target in Tag.
        /// Uid goes through Convert.ToInt16, so it must be a number in the Int16 range. The CCR
        /// insight is sent only when publisher_branding equals that resource string.
        /// </summary>
        private void gotoChapter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock item = sender as TextBlock;
            WinOfflineReader.Model.OfflineModel.Instance.currentSearchIndex = Convert.ToInt16(item.Uid.ToString());
            if (searchNavigationEvent != null)
                searchNavigationEvent(item.Tag.ToString());

            ///Calling the CCR insight
            if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.SEARCHITEM);
            }
        }

        /// <summary>
        /// Return on the result list navigates to the selected row through GotoChapter. Unlike the
        /// mouse path, this path makes no insight call.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ListBox resultList = sender as ListBox;
                if (resultList != null)
                {
                    ePubSearchModel model = resultList.SelectedItem as ePubSearchModel;
                    if (model != null)
                    {
                        this.GotoChapter(model.SearchIndex, model.source);
                    }
                }
            }
        }

        /// <summary>
        /// Trims the box and drops a single leading dot, so " .net " becomes "net" and "..x"
        /// becomes ".x". Starting a search and highlighting results both call this, so both see the
        /// same term.
        /// </summary>
        private string GetSearchText()
        {
            string text = SearchText.Text.Trim();

            if (text.Length <= 0)
            {
                return String.Empty;
            }

            string firstChar = text.Substring(0, 1);
            if (firstChar == ".")
            {
                //Remove .
                text = text.Substring(1, text.Length - 1);
            }

            return text;
        }

        private void GotoChapter(int searchIndex, string tagName)
        {
            WinOfflineReader.Model.OfflineModel.Instance.currentSearchIndex = searchIndex;
            if (searchNavigationEvent != null)
                searchNavigationEvent(tagName);
        }

        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string searchTrem = GetSearchText();
                // The stop-word check is an exact, case-sensitive comparison, so "The" does not
                // match "the".
                var stopWordMatches = Array.FindAll(stopWords, s => s.Equals(searchTrem));
                // Length is checked first on the trimmed, dot-stripped term. A one-letter stop
                // word therefore gets the length message, not the invalid-term message.
                if (searchTrem.Length >= 3)
                {
                    if (stopWordMatches.Length == 0)
                    {
                        ///Set the LoadingPane visible
                        progressRing.IsActive = true;
                        // Old results and the empty-state message are cleared before the search is
                        // queued, so only the ring shows while it runs.
                        baseList.ItemsSource = null;
                        NoResult.Visibility = Visibility.Collapsed;

                        WinOfflineReader.Model.OfflineModel.Instance.currentSearch = searchTrem;
                        // searchCleared stays true while a term is active; the close handler sets
                        // it back to false.
                        WinOfflineReader.Model.OfflineModel.Instance.searchCleared = true;

                        /// Calling the searching method from ePub Search
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            ePubSearch();
                        }));
                    }
                    else
                    {
                        Toast.Show(WinOfflineReader.Properties.Resources.Please_enter_a_valid_search_term);
                    }
                    
                }
                else
                {
                    Toast.Show(WinOfflineReader.Properties.Resources.Enter_keyword_with_atleast_3_characters);
                }
            }

        }

        /// <summary>
        /// Each result TextBlock highlights the box's current term as it loads. If the box was
        /// edited after the search, the highlight follows the new text, not the term that was
        /// searched.
        /// </summary>
        private void txtResult_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock item = sender as TextBlock;
            string searchTrem = GetSearchText();
            if (string.IsNullOrWhiteSpace(searchTrem)) return;
            FormatText(ref item, searchTrem, FontWeights.Normal);
        }

        /// <summary>
        /// Also called directly with null arguments from SearchText_TextChanged, so it must not use
        /// sender or e.
        /// </summary>
        private void searchclose_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            SearchText.Text = "";
            WinOfflineReader.Model.OfflineModel.Instance.currentSearch = "";
            WinOfflineReader.Model.OfflineModel.Instance.searchCleared = false;
            baseList.ItemsSource = null;
            SearchText.Focus();
            if (searchCloseEvent != null)
                searchCloseEvent();
        }

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Deleting all the text, or leaving only spaces, acts the same as pressing close.
            if (SearchText.Text.Trim().Length == 0)
            {
                 searchclose_MouseLeftButtonDown(null, null);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // On activation the stored reading brightness is applied and theme resources are
            // reloaded. OnDeactivated sets the default level, so the reading level holds only
            // while this window is active.
            Brightness brightness = new Brightness();
            brightness.SetBrightness((short)OfflineModel.Instance.Epubbrightnesslevel);
            ResourceDictionary searchViewResDictionary = WinOfflineReader.Utils.ePubResourceChecking.Instance.getResource();
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(searchViewResDictionary);
            this.UpdateLayout();
            // Refreshes the items so that rows already shown are redrawn with the reloaded
            // resources.
            baseList.Items.Refresh();            
        }

        private void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
        {
            ListViewItem listItem = sender as ListViewItem;
            if (listItem != null)
            {

            }
        }

        private void ListViewItem_LostFocus(object sender, RoutedEventArgs e)
        {
            ListViewItem listItem = sender as ListViewItem;
            if (listItem != null)
            {

            }
        }

        /// <summary>
        /// The watermark comes back on blur only when the box is blank or whitespace;
        /// SearchText_OnGotFocus always hides it.
        /// </summary>
        private void SearchText_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SearchText.Text))
            {
                TxtWaterMark.Visibility = Visibility.Visible;
            }
        }

        private void SearchText_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TxtWaterMark.Visibility = Visibility.Collapsed;
        }

        private void OnDeactivated(object sender, EventArgs e)
        {
            WinOfflineReader.Utils.Brightness brghtness = new WinOfflineReader.Utils.Brightness();
            brghtness.SetBrightness((short)WinOfflineReader.Enum.BrightnessLevel.DefaultBrigthtness.Value);
        }
        /// <summary>
        /// Builds an insight record for a result click with the given event type and writes a trace
        /// line to the console. Unlike the record in searchCompleted, it sends the book title as
        /// chapter and section title, an empty keyword and no display page number.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            /// Calling the scholarInsightCall....		
            Console.WriteLine(" ::Scholar CCR Insight ::" + scholarInsightType.Value.ToString());
            ScholarInsightModel _scholarInsightModel = new ScholarInsightModel();
            _scholarInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            _scholarInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
            _scholarInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            _scholarInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            _scholarInsightModel.Event_type = scholarInsightType.Value;
            _scholarInsightModel.EventTime = DateConversion.Instance.Millis;

            BSBookModel bsBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);

            var tempISBN = "";
            if (tempISBN == "0" || string.IsNullOrEmpty(tempISBN))
                tempISBN = bsBook.ISBN13.ToString();

            _scholarInsightModel.Isbn = tempISBN;

            _scholarInsightModel.TenantId = OfflineModel.Instance.TenantId;
            _scholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            _scholarInsightModel.PublishDate = bsBook.published_date_str;
            _scholarInsightModel.InstitutionId = bsBook.institution_id;

            _scholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;

            _scholarInsightModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            _scholarInsightModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            _scholarInsightModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            _scholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            _scholarInsightModel.SearchKeyword = "";
            _scholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            _scholarInsightModel.SessionID = WinOfflineReader.Model.OfflineModel.Instance.SessionId;
            _scholarInsightModel.ChapterCount = "0";

            ScholarInsightCommand scholarInsightCmd = new ScholarInsightCommand();
            scholarInsightCmd.DataModel = _scholarInsightModel;
            /// Passed parameter without server call
            scholarInsightCmd.SetOfflineInsight(_scholarInsightModel);
        }
    }
}

/*
 * Bottom navigation bar of the reader. It shows the current and total page or chapter numbers, a
 * go-to-page box, and a back link driven by the shared history list in OfflineModel. The bar
 * forwards user actions as events to its host, which does the actual navigation. It reads and
 * resets shared navigation fields on OfflineModel and ReaderViewModel singletons, and in swipe
 * mode values refer to pages, otherwise to chapters. Jumping to a page can also record an insight
 * event for one publisher branding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using System.Windows.Input;
using System.Text.RegularExpressions;
using WinOfflineReader.Properties;

namespace WinOfflineReader.View
{
    public partial class RBottomBar
    {
        #region Events
        public event ClickedEventHandler BottomBarClickedEvent;
        public delegate void ClickedEventHandler(object sender, EventArgs e);

        public event backClickedEventHandler backToPaage;
        public delegate void backClickedEventHandler( HistoryModel HistoryData );

        public event SliderChangeEventHandler PageSliderChangeEvent;
        public delegate void SliderChangeEventHandler(object sender, EventArgs e);

        public event GotoPageEventHandler GotoPageEvent;
        public delegate void GotoPageEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Assigned from outside; the go-to-page handler writes the target into its Value, so it
        /// must be set before Enter is pressed in the page box.
        /// </summary>
        public Slider pageSlider;

        #endregion

        #region Constrqctor
        public RBottomBar()
        {
            InitializeComponent();
            First.Content = @"|<";
            Last.Content = @">|";
        }

        #endregion

        /// <summary>
        /// While PageInfo is busy in swipe mode the grid is forced to Hidden and the requested
        /// value is ignored, so callers cannot show the bar mid-layout.
        /// </summary>
        public Visibility MainGridVisiblity
        {
            set
            {
                if (PageInfo.IsBusy && OfflineModel.Instance.epubSwipeMode == true)
                {
                    mainGrid.Visibility = Visibility.Hidden;
                }
                else
                {
                    mainGrid.Visibility = value;
                }
            }
            get
            {
                return mainGrid.Visibility;
            }
        }

        /// <summary>
        /// Does nothing unless a handler is subscribed. The shared offset and go-to targets are
        /// reset before the event is raised, so the host navigates from a clean state. The First
        /// and Last buttons are updated only after the host has handled the event: for example,
        /// with 10 chapters, chapter 1 hides First and chapter 10 hides Last.
        /// </summary>
        private void bottomBar_Clicked(object sender, RoutedEventArgs e)
        {
            if (BottomBarClickedEvent != null)
            {
                OfflineModel.Instance.EPubPageOffset = 1;
                OfflineModel.Instance.gotoChapter = 0;
                OfflineModel.Instance.gotoPage = 0;
                BottomBarClickedEvent(sender, e);

                if (OfflineModel.Instance.curEPubChapter == 1) First.Visibility = System.Windows.Visibility.Collapsed;
                else First.Visibility = System.Windows.Visibility.Visible;

                if (OfflineModel.Instance.curEPubChapter == (ReaderViewModel.Instance.totalChapter()) && !OfflineModel.Instance.epubSwipeMode) Last.Visibility = System.Windows.Visibility.Collapsed;
                else if (OfflineModel.Instance.curEPubChapter == (ReaderViewModel.Instance.totalChapter()) && OfflineModel.Instance.epubSwipeMode) Last.Visibility = System.Windows.Visibility.Collapsed;
                else Last.Visibility = System.Windows.Visibility.Visible;

            }
        }

        private void pageSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Console.WriteLine("*** pageSlider_ValueChanged ***");
            if (PageSliderChangeEvent != null)
            {
                PageSliderChangeEvent(sender, e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Convert.ToInt32 turns null into 0, so null or non-positive input is shown as "1";
        /// non-numeric text throws a FormatException.
        /// </summary>
        public string TxtChapterOf
        {
            set {
                if (Convert.ToInt32(value) > 0)
                {
                    gotoPage.Text = value;
                }
                else
                {
                    gotoPage.Text = "1";
                }
            }
            get
            {
                return gotoPage.Text;
            }
        }

        /// <summary>
        /// Walks four parents up the visual tree and casts the result to ReaderView, so the bar
        /// must sit inside exactly three nested Grids under that view. When the view reports it was
        /// reached from the table of contents, the label is left unchanged.
        /// </summary>
        public string HistoryString
        {
            set
            {                
                if (((ReaderView)((Grid)((Grid)((Grid)this.Parent).Parent).Parent).Parent).doc.epubsp.fromToc == true)
                { ; }
                else
                {
                    backtochapterLabel.Visibility = System.Windows.Visibility.Visible;
                    backtochapter.Text = value;
                }
            }
            get
            {
                return backtochapter.Text;
            }
        }

        public object HistoryTag
        {
            set
            {
                backtochapter.Tag = value;
            }
            get
            {
                return backtochapter.Tag;
            }
        }
        /// <summary>
        /// Same rule as TxtChapterOf: values of zero or below display as "1".
        /// </summary>
        public string TxtTotalChapter
        {
            set
            {
                if (Convert.ToInt32(value) > 0)
                {
                    totalChapter.Text = value;
                }
                else
                {
                    totalChapter.Text = "1";
                }
            }
            get
            {
                return totalChapter.Text;
            }
        }
        
        /// <summary>
        /// The host receives the label's Tag as a HistoryModel (null if the Tag is another type),
        /// then the newest history entry is popped. The next newest entry becomes the new target
        /// and caption, showing its page number in swipe mode or its chapter number otherwise. When
        /// no entries remain, the link is hidden.
        /// </summary>
        private void backtochapterLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (backToPaage != null)
            {
                backToPaage(backtochapterLabel.Tag as HistoryModel);
                if (OfflineModel.Instance.epubHistory.Count > 0)
                {
                    OfflineModel.Instance.epubHistory.RemoveAt(OfflineModel.Instance.epubHistory.Count - 1);
                    if (OfflineModel.Instance.epubHistory.Count > 0)
                    {
                        backtochapterLabel.Tag = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1];
                        if (OfflineModel.Instance.epubSwipeMode)
                        {
                            HistoryString = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].pageNo.ToString();
                        }
                        else HistoryString = OfflineModel.Instance.epubHistory[OfflineModel.Instance.epubHistory.Count - 1].chapterNo.ToString();
                    }
                    else backtochapterLabel.Visibility = System.Windows.Visibility.Hidden;
                }
                else backtochapterLabel.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Only Enter with numeric text acts. In chapter mode the slider is zero-based, so typing 5
        /// sets it to 4; in swipe mode the value is used as typed.
        /// </summary>
        private void gotoPage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!string.IsNullOrWhiteSpace(gotoPage.Text))
                {
                    int inputPage;
                    if (!int.TryParse(gotoPage.Text, out inputPage))
                        return;
                    int totalChap = Convert.ToInt32(ReaderViewModel.Instance.totalChapter());

                    if (!OfflineModel.Instance.epubSwipeMode)
                    {
                        pageSlider.Value = inputPage - 1;
                    }
                    else
                    {
                        pageSlider.Value = inputPage;                        
                    }

                    // Raised after the slider value is set, so handlers can read the new target
                    // from it.
                    if (GotoPageEvent != null)
                    {
                        GotoPageEvent(sender, e);
                    }
                                       
                    // Insight logging happens only when the publisher branding equals one specific
                    // resource string.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        ScholarInsightModel insightmodel = new ScholarInsightModel();

                        insightmodel.DamsId = ReaderViewModel.Instance.Book.dams_id;
                        insightmodel.UserId = ReaderViewModel.Instance.Book.user_id;
                        insightmodel.SiteId = ReaderViewModel.Instance.Book.site_id;
                        insightmodel.FileFormat = ReaderViewModel.Instance.Book.fileformat;

                        insightmodel.Event_type = ScholarInsightType.GOTOPAGECLICK.Value;
                        insightmodel.EventTime = DateConversion.Instance.Millis;
                        // The book is matched on both dams_id (compared as a string) and site_id,
                        // because the id alone is not used as the key.
                        BSBookModel getBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                        string isbn_check = "";

                        if (isbn_check == "0" || string.IsNullOrEmpty(isbn_check))
                            isbn_check = getBook.ISBN13.ToString();
                        insightmodel.Isbn = isbn_check;
                        insightmodel.TenantId = OfflineModel.Instance.TenantId;
                        insightmodel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                        insightmodel.PublishDate = getBook.published_date_str;
                        insightmodel.InstitutionId = getBook.institution_id;
                        // The user type is taken from the first stored account, so at least one
                        // account must exist here.
                        insightmodel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;

                        insightmodel.ChapterTitle = ReaderViewModel.Instance.Book.title;
                        insightmodel.SectitonTitle = ReaderViewModel.Instance.Book.title;
                        insightmodel.PageNumber = inputPage.ToString();
                        insightmodel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                        insightmodel.SearchKeyword = "";
                        insightmodel.AppUUID = ReaderViewModel.Instance.encryptKey;
                        insightmodel.SessionID = OfflineModel.Instance.SessionId;
                        insightmodel.ChapterCount="0";                        

                        // The event is saved through SetOfflineInsight instead of being sent at
                        // once.
                        ScholarInsightCommand scholarInsightPage = new ScholarInsightCommand();
                        scholarInsightPage.DataModel = insightmodel;
                        scholarInsightPage.SetOfflineInsight(insightmodel);
                    }
                }
            }
        }

        /// <summary>
        /// The regex matches any run of non-digits. Input is let through only if it has none, or if
        /// it is a substring of the literal key-name string. For example, typing "7" is accepted
        /// and "a" is marked handled, so the box drops it.
        /// </summary>
        private void gotoPage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regexObj = new Regex(@"[^0-9]+");

            Boolean handled = true;                                 

            if (!regexObj.IsMatch(e.Text) || ("D1D2D3D4D5D6D7D8D9D0").Contains(e.Text.ToString()))
            {
                handled = false;
            }

            e.Handled = handled;
        }

        /// <summary>
        /// Enter or Space on the label reuses the mouse handler, which ignores its arguments, so
        /// passing nulls is fine.
        /// </summary>
        private void backtochapterLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return || e.Key == Key.Space)
            {
                backtochapterLabel_MouseLeftButtonDown(null, null);                
            }
        }

        /// <summary>
        /// Gives screen readers a spoken name built from the box text, the localized "of" resource
        /// and the total, for example "3" + "of" + " " + "12".
        /// </summary>
        private void gotoPage_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string currentpage = gotoPage.Text + Properties.Resources.of + " " + TxtTotalChapter;
            TextBox myTextBox = sender as TextBox;
            myTextBox.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, currentpage);
        }

        /// <summary>
        /// The accessible name mirrors the label's visible text at the moment it gains focus.
        /// </summary>
        private void backtochapterLabel_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string backButton = backtochapterLabel.Text;
            backtochapterLabel.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, backButton);
        }
    }
}

/*
 * Keeps the reader's controls in step with the current PDF page, and in Scholar mode records which
 * chapter or section is being read. pageChanged runs on each page change: it first calls
 * CallInsight, then sets the swipe arrows, the bookmark buttons, the note icons and the scrollbar.
 * LayoutChanged repeats the arrow logic for the PDFViewControl hosted in PDFGrid. CallInsight
 * builds the table-of-contents tree once into sideView, finds the entry whose page is nearest the
 * current page, and passes a filled ScholarInsightModel to ScholarInsightCommand. GetChapterCount
 * records per book which titles were already reported. setSelectedNoteImage marks one colour
 * swatch as selected in the note or highlight palette.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using pdftron.PDF;
using pdftron.PDF.Tools;
using pdftron.PDF.Annots;
using static pdftron.PDF.PDFViewWPF;
using pdftron.SDF;

using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;

using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using Amazon.Kinesis;
using Amazon.Kinesis.Model;
using Amazon;
using Amazon.Runtime;
using MessageBox = System.Windows.MessageBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Compares the note_color argument with the ColorCode values and gives one swatch its
        /// "Sel" image and every other swatch its "Nor" image. For type "note" it covers seven
        /// swatches, N1 to N7, and stores the swatch position in the note_color field; for
        /// "highlight" it covers six, h1 to h6. Any other type changes nothing. A colour that
        /// matches no branch leaves the images and the field unchanged. The parameter shadows the
        /// field, so the field must be written through this.
        /// </summary>
        private void setSelectedNoteImage(string note_color, string underline, string type)
        {
            // Type strings are compared exactly and case-sensitively, so "Note" falls through both
            // branches.
            if (type == "note")
            {
                if (ColorCode.purple.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    // The stored number is the 1-based position of the selected swatch; purple is
                    // the first swatch, so it stores 1.
                    this.note_color = 1;
                }
                else if (ColorCode.lightBlue.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    this.note_color = 2;
                }
                else if (ColorCode.lightGreen.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    this.note_color = 3;
                }
                else if (ColorCode.yellow.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    this.note_color = 4;
                }
                else if (ColorCode.red.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    this.note_color = 5;
                }
                else if (ColorCode.white.Value == note_color)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel106.png"));
                    // White is tested before underline but stores 7, because its swatch is N7. The
                    // numbers follow swatch position, not the order of the checks.
                    this.note_color = 7;
                }
                else if (ColorCode.underline.Value == underline)
                {
                    N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
                    N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    this.note_color = 6;
                }
                // The edit insight depends only on publisher branding, so it is sent even when no
                // colour branch matched.
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.NOTEEDIT);
                }
            }
            else if (type == "highlight")
            {
                // The highlight palette has no white swatch, and these branches never write
                // this.note_color, so the field keeps the value from the last note selection.
                if (ColorCode.purple.Value == note_color)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                }
                else if (ColorCode.lightBlue.Value == note_color)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                }
                else if (ColorCode.lightGreen.Value == note_color)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                }
                else if (ColorCode.yellow.Value == note_color)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                }
                else if (ColorCode.red.Value == note_color)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                }
                else if (ColorCode.underline.Value == underline)
                {
                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
                }
                // As in the note branch, the highlight-edit insight is sent whenever branding
                // matches, whatever colour was chosen.
                if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.HIGHLIGHTEDIT);
                }
            }
        }


        /// <summary>
        /// Recomputes arrow position and visibility from the view's own current page and
        /// presentation mode. It is used where the layout changes but no page-change event supplies
        /// a page number. Any exception is swallowed, and focus is restored afterwards.
        /// </summary>
        private void LayoutChanged()
        {
            try
            {
                // With no children the view is null and only the Focus call below has any effect.
                // A first child that is not a PDFViewControl makes the cast throw, which the catch
                // absorbs.
                var view = ((PDFGrid.Children.Count > 0) ?
                                (PDFViewControl)PDFGrid.Children[0] : (PDFViewControl)null);
                if (view != null)
                {
                    // Moves the previous arrow right by the navigation bar's width plus 10 so the
                    // bar does not cover it; for example, a 240-wide bar gives a left margin of
                    // 250.
                    if (view.IsNaviOpen)
                        prevgrid.Margin = new Thickness(10 + view.NaviBarGrid.ActualWidth, 0, 0, 0);

                    // Arrows appear only in swipe mode; every other view type hides both arrows in
                    // the else branch.
                    if (OfflineModel.Instance.PDFViewType == ReaderViewType.SWIPE.Value)
                    {
                        // Page numbers here are 1-based, so page 1 has no previous page and its
                        // arrow is hidden.
                        if (view.GetCurrentPageNumber() == 1)
                            prevgrid.Visibility = Visibility.Hidden;
                        else
                            prevgrid.Visibility = Visibility.Visible;

                        // The next arrow is first made visible and then only ever hidden by the
                        // two checks that follow, so their order does not matter, but this reset
                        // must come first.
                        nextPage.Visibility = Visibility.Visible;
                        if (view.GetCurrentPageNumber() == view.GetPageCount())
                            nextPage.Visibility = Visibility.Hidden;

                        // In facing modes two pages show side by side, so reaching the
                        // second-to-last page already shows the last one. For example, with 10
                        // pages, page 9 in e_facing hides the arrow.
                        if ((view.GetCurrentPageNumber() + 1) == view.GetPageCount() &&
                            (view.getPresentationMode() == PagePresentationMode.e_facing_cover ||
                             view.getPresentationMode() == PagePresentationMode.e_facing))
                            nextPage.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Outside swipe mode, navigation is not done with the arrows, so both are
                        // hidden.
                        prevgrid.Visibility = Visibility.Hidden;
                        nextPage.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Focus runs after the try/catch, so the control takes keyboard focus back even when
            // the layout update failed.
            this.Focus();
        }
        /// <summary>
        /// Page-change handler that receives the viewer and the new page number. Its steps run in
        /// this order: Scholar insight, arrow visibility (the same rules as LayoutChanged, but
        /// using curPage and the viewer's presentation mode), bookmark buttons, note icons, then
        /// the scrollbar.
        /// </summary>
        private void pageChanged(PDFViewWPF viewer, int curPage)
        {
            // CallInsight catches its own exceptions, so an insight failure cannot stop the UI
            // updates that follow.
            if (OfflineModel.Instance.Scholar)
            {
                CallInsight(viewer, curPage);
            }

            if (OfflineModel.Instance.PDFViewType == ReaderViewType.SWIPE.Value)
            {
                if (curPage == 1)
                    prevgrid.Visibility = Visibility.Hidden;
                else
                    prevgrid.Visibility = Visibility.Visible;

                nextPage.Visibility = Visibility.Visible;
                if (curPage == viewer.GetPageCount())
                    nextPage.Visibility = Visibility.Hidden;

                if ((curPage + 1) == viewer.GetPageCount() &&
                    (viewer.GetPagePresentationMode() == PagePresentationMode.e_facing_cover ||
                     viewer.GetPagePresentationMode() == PagePresentationMode.e_facing))
                    nextPage.Visibility = Visibility.Hidden;
            }
            else
            {
                prevgrid.Visibility = Visibility.Hidden;
                nextPage.Visibility = Visibility.Hidden;
            }



            // The command is given the AddBookmark action and the page, but only getBookmark is
            // called here. Its boolean result is stored in the bookmarked field and decides which
            // bookmark button shows.
            PDFBookmarkCommand bookmarkCommand = new PDFBookmarkCommand();
            bookmarkCommand.action = PDFBookmarkEvent.AddBookmark.Value;
            bookmarkCommand.page_no = curPage;
            bookmarked = bookmarkCommand.getBookmark();
            // When the feature is disabled only btnBookmark is collapsed; btnBookmarked keeps
            // whatever visibility it had.
            if (OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                if (bookmarked)
                {
                    btnBookmarked.Visibility = Visibility.Visible;
                    btnBookmark.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnBookmarked.Visibility = Visibility.Collapsed;
                    btnBookmark.Visibility = Visibility.Visible;
                }
            }
            else
            {
                btnBookmark.Visibility = Visibility.Collapsed;
            }

            //annotation
            if (PDFViewModel.Instance.PdfNoteArrColl.Count > 0)
            {
                // Errors while refreshing the note icons are swallowed so the scrollbar step below
                // still runs.
                try
                {
                    // Icons are removed before the page check, so icons from the previous page
                    // disappear even when the new page has no notes.
                    RemoveNoteIcons();
                    var view = ((PDFGrid.Children.Count > 0) ?
                                    (PDFViewControl)PDFGrid.Children[0]
                                    : (PDFViewControl)null);
                    // Notes are matched against the view's current page number rather than
                    // curPage, and NoteIconSet runs only if at least one note is on that page.
                    if (PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == view.GetCurrentPageNumber()).Count() > 0)
                    {
                        NoteIconSet();
                    }
                }
                catch { }
            }

            // The scrollbar is adjusted only after the control has loaded.
            if (this.IsLoaded)
            {
                PDFViewControl view = (PDFViewControl)PDFGrid.Children[0];
                if (view != null)
                {
                    // swipeEnable decides the scrollbar: Auto when true, Hidden when false.
                    if (swipeEnable)
                        view.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    else
                        view.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Builds and stores a page-view insight for the current page. It finds the nearest
        /// table-of-contents entry, takes its title, fills the book, user, session and page fields,
        /// then passes the model to ScholarInsightCommand. Any failure is written to the console
        /// and swallowed.
        /// </summary>
        private void CallInsight(PDFViewWPF viewer, int curPage)
        {
            try
            {
                Console.WriteLine("Scholar Insight Call :: PDFVIEW");
                // The tree is built only on the first call and cached in sideView. Later calls
                // reuse it, so each page change does not reread the bookmarks.
                if ( sideView == null)
                {
                    sideView = new PDFSideView();
                    // The document stays locked while its bookmarks are read and the tree is
                    // built, and is unlocked afterwards.
                    viewer.GetDoc().Lock();
                    pdftron.PDF.Bookmark root = viewer.GetDoc().GetFirstBookmark();
                    if (root.IsValid())
                    {
                        // Starting margin value handed to BuildTOC_Tree for the top-level entries.
                        double margin = 150;
                        sideView.TOC_Tree.BeginInit();
                        BuildTOC_Tree(root, sideView.TOC_Tree.Items, margin);
                        sideView.TOC_Tree.EndInit();
                    }
                    viewer.GetDoc().Unlock();
                }

                // Maps page index to a prefixed title. Chapters are keyed at their page index and
                // sections at index plus 0.1, so a chapter and a section on the same page both
                // survive; for example, page 12 gives keys 12 and 12.1. Only two tree levels are
                // read, and on a duplicate key the first entry added wins.
                Dictionary<float, string> itemlist = new Dictionary<float, string>();
                for (int i = 0; i < sideView.TOC_Tree.Items.Count; i++)
                {
                    TreeViewItem chapterItem = (TreeViewItem)sideView.TOC_Tree.Items[i];
                    pdftron.PDF.Bookmark chapterBookmark = (pdftron.PDF.Bookmark)chapterItem.Tag;
                    if (itemlist.ContainsKey(chapterBookmark.GetAction().GetDest().GetPage().GetIndex()))
                    {
                    }
                    else
                    {
                        // The CH:: prefix marks a chapter title; the SC:: prefix below marks a
                        // section title. Both are stripped again once the nearest entry is chosen.
                        itemlist.Add(chapterBookmark.GetAction().GetDest().GetPage().GetIndex(), "CH::" + chapterItem.ToolTip.ToString());
                    }
                    if (chapterItem.Items.Count > 0)
                    {
                        for (int j = 0; j < chapterItem.Items.Count; j++)
                        {
                            TreeViewItem sectionItem = (TreeViewItem)chapterItem.Items[j];
                            pdftron.PDF.Bookmark sectionBookmark = (pdftron.PDF.Bookmark)sectionItem.Tag;
                            if (!itemlist.ContainsKey(sectionBookmark.GetAction().GetDest().GetPage().GetIndex() + 0.1f))
                                itemlist.Add(sectionBookmark.GetAction().GetDest().GetPage().GetIndex() + 0.1f, "SC::" + sectionItem.ToolTip.ToString());
                        }
                    }
                }

                // Picks the entry with the smallest absolute page distance, so a later entry can
                // beat an earlier one. For example, at page 15 with entries 12 and 17, 17 wins (2
                // against 3). Casting to long drops the 0.1, so a chapter and a section on one
                // page tie, and OrderBy's stable sort keeps the chapter added first. An empty map
                // gives "CH::", meaning an empty title.
                var closest = itemlist.Count > 0 ? itemlist.OrderBy(x => Math.Abs((long)x.Key - curPage)).First() : new KeyValuePair<float, string>(0, "CH::");
                ScholarInsightModel InsightData = new ScholarInsightModel();
                string textTitle = "";
                // Every value carries a four-character prefix, so Substring(0, 4) is safe here.
                // Both branches set the same metric type, so the prefix only confirms a title was
                // found before it is stripped.
                if (closest.Value.Substring(0, 4) == "SC::")
                {
                    textTitle = closest.Value.Remove(0, 4).ToString();
                    InsightData.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                }
                else if (closest.Value.Substring(0, 4) == "CH::")
                {
                    textTitle = closest.Value.Remove(0, 4).ToString();
                    InsightData.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                }

                // Book identity comes from the book currently open in the reader.
                InsightData.DamsId = ReaderViewModel.Instance.Book.dams_id;
                InsightData.UserId = ReaderViewModel.Instance.Book.user_id;
                InsightData.SiteId = ReaderViewModel.Instance.Book.site_id;
                InsightData.FileFormat = ReaderViewModel.Instance.Book.fileformat;


                InsightData.Event_type = ScholarInsightType.PDFVIEW.Value;
                InsightData.EventTime = DateConversion.Instance.Millis;


                // Looks up the library entry for the same book by matching both dams_id and
                // site_id.
                var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);

                string isbn_10 = book.ISBN10.ToString();
                // ISBN-10 is used unless it reads "0" or is empty, in which case ISBN-13 is sent
                // in the same field.
                if (isbn_10 == "0" || string.IsNullOrEmpty(isbn_10)) isbn_10 = book.ISBN13.ToString();


                InsightData.Isbn = isbn_10;
                InsightData.TenantId = OfflineModel.Instance.TenantId;
                InsightData.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                // GetChapterCount also records the title as seen for this book, so the first visit
                // to a title reports "1" and later visits report "0".
                InsightData.ChapterCount = GetChapterCount(ReaderViewModel.Instance.Book.dams_id, textTitle);

                InsightData.PublishDate = book.published_date_str;
                InsightData.InstitutionId = book.institution_id;
                // User type is taken from the first account in the bookshelf.
                InsightData.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                InsightData.ChapterTitle = textTitle;
                // Chapter and section titles both receive the same nearest-entry text.
                InsightData.SectitonTitle = textTitle;



                // PageNumber is the viewer's page number, while the display number comes from the
                // zero-based currPageIndex plus 1; for example, index 4 gives "5".
                InsightData.PageNumber = curPage.ToString();
                InsightData.PageDiplayNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
                InsightData.SearchKeyword = "";
                InsightData.AppUUID = ReaderViewModel.Instance.encryptKey;
                InsightData.SessionID = OfflineModel.Instance.SessionId;


                ScholarInsightCommand insightCommand = new ScholarInsightCommand();
                insightCommand.DataModel = InsightData;
                // The model is both stored on the command and passed to SetOfflineInsight.
                insightCommand.SetOfflineInsight(InsightData);

                // The chosen title is kept in OfflineModel as the current chapter name for other
                // parts of the reader.
                OfflineModel.Instance.ChapterName = textTitle;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error--::" + e.ToString());
            }
        }

        /// <summary>
        /// Returns "1" the first time a title is seen for a book, and "0" on every later call with
        /// the same book and title. It records each new title as a side effect and creates the
        /// dictionary and per-book lists on first use. For example, titles A, A, B for one book
        /// return "1", "0", "1". An empty title is tracked like any other.
        /// </summary>
        private string GetChapterCount(string dams_id, string chapterTitle)
        {
            int chapter_count = 0;
            if (ReaderViewModel.Instance.Chpaters != null)
            {
                if (ReaderViewModel.Instance.Chpaters.ContainsKey(dams_id))
                {
                    List<string> seenTitles = ReaderViewModel.Instance.Chpaters[dams_id];
                    if (seenTitles.Contains(chapterTitle))
                    {
                        // The title was already reported for this book, so this call counts it as
                        // no new chapter.
                        chapter_count = 0;
                    }
                    else
                    {
                        chapter_count = 1;
                        seenTitles.Add(chapterTitle);
                        // The list was already changed in place, so this store puts back the same
                        // list reference.
                        ReaderViewModel.Instance.Chpaters[dams_id] = seenTitles;
                    }

                }
                else
                {
                    // First title for a book that is not yet in the dictionary: a new list is
                    // started holding this title.
                    List<string> titles = new List<string>();
                    titles.Add(chapterTitle);
                    ReaderViewModel.Instance.Chpaters.Add(dams_id, titles);
                    chapter_count = 1;
                }
            }
            else
            {
                List<string> init_list = new List<string>();
                init_list.Add(chapterTitle);
                // The shared dictionary is created lazily on the first call, and this book's list
                // is seeded with the title.
                ReaderViewModel.Instance.Chpaters = new Dictionary<string, List<string>>();
                ReaderViewModel.Instance.Chpaters.Add(dams_id, init_list);
                chapter_count = 1;
            }
            return chapter_count.ToString();
        }


}
}

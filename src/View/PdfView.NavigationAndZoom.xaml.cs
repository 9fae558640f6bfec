/*
 * Drives a PDF viewer control that sits as the first child of PDFGrid, turning user input into
 * navigation, zoom and popup placement. It builds the table-of-contents tree from the document's
 * bookmarks. On scroll, resize and zoom it hides the overlays and redraws note icons. On a left
 * click it either follows a link, opens the highlight popup for an existing annotation, or places
 * popups for newly selected text. Mouse down stores the press time, the screen position and
 * per-click flags in shared fields, and mouse up reads them. Zoom is kept in step between the
 * slider, the percent text box and the viewer, and a flag stops slider values set from code from
 * being sent back to the viewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using pdftron.PDF;
using pdftron.PDF.Annots;
using pdftron.SDF;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using Microsoft.Web.WebView2.Wpf;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using static WinOfflineReader.Utils.LogUtil;
using WinOfflineReader.Commands;
using Gecko;
using System.Windows.Forms;
using Image = System.Windows.Controls.Image;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Walks a chain of sibling bookmarks starting at item and adds one TreeViewItem per
        /// bookmark to nodes. It recurses into each bookmark's first child, so every subtree ends
        /// up nested under its parent's node. width is the space available to a top-level header:
        /// its grid takes width - 20 and its title takes width - 90. The loop ends when GetNext
        /// returns an invalid bookmark, so an invalid starting item adds nothing.
        /// </summary>
        public static void BuildTOC_Tree(pdftron.PDF.Bookmark item, System.Windows.Controls.ItemCollection nodes, double width)
        {
            // i counts siblings within this call only, so the alternating background starts again
            // with gray for the first child at every level.
            int i = 0;
            for (; item.IsValid(); item = item.GetNext(), i++)
            {
                System.Windows.Controls.TreeViewItem node = new System.Windows.Controls.TreeViewItem();
                // Bookmark titles may contain NUL characters; these become spaces and outer
                // whitespace is trimmed before the text is used as the header.
                node.Header = item.GetTitle().Replace('\0', ' ').Trim();
                node.Margin = new Thickness(0, 1.0, 0, 1.0);
                ToolTipService.SetToolTip(node, node.Header);
                nodes.Add(node);

                // A parent whose cleaned title is empty is treated as the outline root, so this
                // branch styles only top-level entries.
                string parentTitle = item.GetParent().GetTitle().Replace('\0', ' ').Trim();
                if (parentTitle == "")
                {

                    // Top-level entries become a 35-pixel-high grid holding a 29x29 gray, rounded
                    // badge on the left and the cleaned title beside it.
                    Grid titleGrid = new Grid();
                    titleGrid.VerticalAlignment = VerticalAlignment.Top;
                    titleGrid.Width = width - 20;
                    titleGrid.Height = 35;
                    titleGrid.Margin = new Thickness(0, -5, 0, 0);
                    titleGrid.Background = Brushes.Transparent;
                    System.Windows.Controls.TextBlock textBox = new System.Windows.Controls.TextBlock();
                    textBox.Background = Brushes.Transparent;
                    System.Windows.Controls.Border rect = new System.Windows.Controls.Border();
                    rect.Width = 29;
                    rect.Height = 29;
                    rect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    rect.VerticalAlignment = VerticalAlignment.Top;
                    rect.Background = Brushes.Gray;
                    rect.Margin = new Thickness(0, 0, 0, 2);
                    rect.CornerRadius = new CornerRadius(3);
                    textBox.TextAlignment = System.Windows.TextAlignment.Center;
                   
                    // The badge shows up to the raw first two characters of the title, taken before the
                    // NUL replacement and trim.
                    textBox.Text = item.GetTitle().Substring(0, Math.Min(2, item.GetTitle().Length));
                    textBox.Padding = new Thickness(0, 6, 0, 0);

                    System.Windows.Controls.TextBlock titleText = new System.Windows.Controls.TextBlock();
                    // The title is 90 pixels narrower than the available width, and a title that
                    // is too long is cut with an ellipsis instead of wrapping.
                    titleText.Width = width - 90;
                    titleText.Text = item.GetTitle().Replace('\0', ' ').Trim();
                    titleText.TextTrimming = TextTrimming.CharacterEllipsis;
                    titleText.Margin = new Thickness(0, 0, 0, 0);
                    titleText.Padding = new Thickness(0, 6, 0, 0);

                    rect.Child = textBox;
                    titleGrid.Children.Add(rect);
                    titleGrid.Children.Add(titleText);
                    node.Header = titleGrid;
                }
                else
                {
                    // Bookmarks whose indent is above 2 are shown in italics.
                    if (item.GetIndent() > 2)
                    {
                        node.FontStyle = FontStyles.Italic;
                    }

                    // The left padding grows by 10 per indent level of the parent. For example, a
                    // child whose parent has indent 1 gets 35 + 1 * 10 = 45.
                    node.Padding = new Thickness(35 + item.GetParent().GetIndent() * 10, 7.5, 0, 0);
                }
                // The node keeps its bookmark in Tag, so code that handles the tree can reach the
                // bookmark from the selected item.
                node.Tag = item;
                // Even sibling positions (0, 2, 4, …) get the #C7C7C7 background and odd positions
                // get white.
                if (i % 2 == 0)
                {
                    node.Background = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#C7C7C7"));
                }
                else
                {
                    node.Background = Brushes.White;
                }
                if (item.IsOpen()) node.IsExpanded = false;
                // The recursion goes as deep as the bookmark nesting.
                if (item.HasChildren())
                {
                    BuildTOC_Tree(item.GetFirstChild(), node.Items, width);
                }

            }
        }

        /// <summary>
        /// Closes the selection popup, the highlight popup and the note editor, because their
        /// margins were computed for the previous scroll position. Note icons are rebuilt only when
        /// some note belongs to the page the viewer now reports as current. Keyboard focus then
        /// returns to this control.
        /// </summary>
        private void PDFScroll_changed()
        {
            gridPopup.Visibility = Visibility.Collapsed;
            HighlightpopupVisiblity = Visibility.Collapsed;
            gridNote.Visibility = Visibility.Collapsed;
            // The cast requires PDFGrid's first child to be a PDFViewControl. Any other element
            // throws an InvalidCastException, and an empty grid throws on the index.
            PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
            // Removing and re-adding the icons puts them at positions that match the new scroll
            // offset.
            if (PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo.Equals(viewA.GetCurrentPageNumber())).Count() > 0)
            {
                RemoveNoteIcons();
                NoteIconSet();
            }
            this.Focus();
        }

        /// <summary>
        /// Does the same as the scroll handler, hiding the overlays and rebuilding note icons when
        /// the current page has notes, but it does not take focus.
        /// </summary>
        private void size_changed(object sender, SizeChangedEventArgs e)
        {
            PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
            gridPopup.Visibility = Visibility.Collapsed;
            gridNote.Visibility = Visibility.Collapsed;
            HighlightpopupVisiblity = Visibility.Collapsed;

            // Writes the count of notes on the current page to the console; the same query runs
            // again on the next line to decide whether to rebuild.
            System.Console.WriteLine(PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo.Equals(viewA.GetCurrentPageNumber())).Count());
            if (PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo.Equals(viewA.GetCurrentPageNumber())).Count() > 0)
            {
       
                RemoveNoteIcons();
                NoteIconSet();
            }
        }

        /// <summary>
        /// Collapses every overlay panel: the popups, the sidebar, settings, search, citation and
        /// print preview.
        /// </summary>
        public void hideScreeens()
        {
            gridPopup.Visibility = Visibility.Collapsed;
            gridNote.Visibility = Visibility.Collapsed;
            HighlightpopupVisiblity = Visibility.Collapsed;

            sidebarBorder.Visibility = Visibility.Collapsed;
            SettingsBorder.Visibility = Visibility.Collapsed;
            searchGridBorder.Visibility = Visibility.Collapsed;
            // The citation panel is checked first, so the closed-citation insight is sent only
            // when the panel was actually showing and the branding matches that resource.
            if (CitationBorder.IsVisible)
            {
                CitationBorder.Visibility = Visibility.Collapsed;
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(Enum.ScholarInsightType.CITATIONCLOSED);
                }
            }
            printPreView.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// A handler that handles mouse down event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ViewMouseLeftbuttonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the per-click flags so that mouse up starts from a known state.
            overlapped = false;
            // Mouse up subtracts this time of day from its own time to tell a short click from a
            // held press.
            clicktime = DateTime.Now.TimeOfDay;

            note_clicked = false;
            copy_clicked = false;
            // When popoutClicked is set, the overlays stay open for this one click and the flag is
            // consumed; otherwise every overlay closes on press.
            if (!popoutClicked)
                hideScreeens();
            else
                popoutClicked = false;
            // Windows Forms MousePosition is in screen coordinates, not viewer coordinates. Mouse
            // up uses these x and y values to place the highlight popup for an existing
            // annotation.
            System.Drawing.Point mousePoint = System.Windows.Forms.Control.MousePosition;
            x = mousePoint.X;
            y = mousePoint.Y;
        }
        /// <summary>
        /// A handler that handles mouse up event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private async void ViewMouseLeftbuttonUp(object sender, MouseButtonEventArgs e)
        {
            LogUtil.Info("ViewMouseLeftbuttonUp lock");
            // The whole handler runs under the shared lock from DbLock, so it cannot interleave
            // with other code that takes the same lock. The Info logs before and after bracket the
            // wait and the work.
            await AsyncLock.RunWithAsyncLockAsync(DbLock.Instance.LockObject, async () =>
            {
                // Any exception is logged and swallowed, so a failing click leaves the popups in
                // whatever state they had reached.
                try
                {
                    TimeSpan totaltime = DateTime.Now.TimeOfDay - clicktime;
                    dragged = false;
                    System.Console.WriteLine(totaltime.TotalMilliseconds);
                    // A press held for more than 200 ms counts as a drag. For example, 350 ms sets
                    // dragged to true and 120 ms leaves it false.
                    if (totaltime.TotalMilliseconds > 200) dragged = true;
                    // x1 and y1 stay 0 here, so the popup margins below come straight from the
                    // screen coordinates and the converted page points.
                    double x1 = 0;
                    double y1 = 0;
                    PDFViewControl view = (PDFViewControl)PDFGrid.Children[0];
                    ViewPoint = e.GetPosition(view);

                    // When the side panel is visible, its width is subtracted so that the hit test
                    // uses viewer coordinates. The extra 50 is subtracted only for the annotation
                    // lookup, not for the page lookup further down.
                    double sideWidth = 0;
                    if (sideView.IsVisible)
                        sideWidth = sideView.ActualWidth;
                    Obj obj = view.Current_View.GetAnnotationAt(ViewPoint.X - sideWidth - 50, ViewPoint.Y);
                    // A click on an annotation is never treated as a drag, and it puts the view
                    // into annotation-edit mode.
                    if (obj != null)
                    {
                        dragged = false;
                        annotEdit = true;
                        annot = new Annot(obj);
                        if (annot.GetType() == Annot.Type.e_Link)
                        {
                            Link link = new Link(annot);
                            pdftron.PDF.Action action = link.GetAction();
                            if (action.GetType() == pdftron.PDF.Action.Type.e_GoTo)
                            {
                                if (action.IsValid())
                                {
                                    // The zoom is saved because running the GoTo action may change
                                    // it; it is restored after the jump if it differs.
                                    double zoom = view.GetZoom();
                                    clickfromLink = true;
                                    int pageId = view.GetCurrentPageNumber();
                                    // The current page is added to History only when it differs
                                    // from the last entry. With History [3, 7], a link clicked on
                                    // page 7 adds nothing, while one clicked on page 9 gives [3,
                                    // 7, 9].
                                    if (OfflineModel.Instance.History.Count > 0)
                                    {
                                        if (OfflineModel.Instance.History[OfflineModel.Instance.History.Count - 1] != pageId)
                                            OfflineModel.Instance.History.Add(pageId);
                                    }
                                    else
                                        OfflineModel.Instance.History.Add(pageId);
                                    view.BackToPage();
                                    view.Current_View.ExecuteAction(action);
                                    // Runs the selection-changed handler directly, with null
                                    // sender and arguments, after the jump.
                                    ComboBox_SelectionChanged(null, null);

                                    if (view.GetZoom() != zoom) view.SetZoom(zoom);
                                }
                                // The internal-link insight is recorded for every GoTo link under
                                // that branding, even when the action is not valid.
                                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                                {
                                    CCRInsightCall(Enum.ScholarInsightType.INTERNALLINK);
                                }
                            }
                            else if (action.GetType() == pdftron.PDF.Action.Type.e_URI)
                            {
                                // The URI is read straight from the action's URI entry as PDF
                                // text.
                                string uriText = action.GetSDFObj().Get("URI").Value().GetAsPDFText();
                                Uri linkUri;
                                // Only absolute http, https and mailto URIs are handed to the
                                // shell. Relative or other-scheme URIs are ignored, but the
                                // external-link insight is still recorded.
                                if (Uri.TryCreate(uriText, UriKind.Absolute, out linkUri)
                                    && (linkUri.Scheme == Uri.UriSchemeHttp
                                        || linkUri.Scheme == Uri.UriSchemeHttps
                                        || linkUri.Scheme == Uri.UriSchemeMailto))
                                {
                                    Process.Start(new ProcessStartInfo(linkUri.AbsoluteUri));
                                }
                                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                                {
                                    CCRInsightCall(Enum.ScholarInsightType.EXTERNALLINK);
                                }
                            }
                        }

                        else
                        {
                            clickfromLink = false;
                            // This branch expects annotation contents in the form "type#id". For
                            // example, "highlight#42" gives annotType "highlight" and annotid
                            // "42". Contents with no '#' and a type other than "search" throw on
                            // noteid[1], and the catch below logs the exception.
                            string[] noteid = annot.GetContents().Split('#');
                            annotType = noteid[0].ToString();
                            if (annotType != "search")
                            {
                                annotid = noteid[1].ToString();
                                ImageBrush imgBrush = new ImageBrush();

                                Image img = new Image();
                                if (annotType == "highlight")
                                {
                                    // Because y1 is 0, this compares the screen y with 225. Lower
                                    // on the screen, the popup sits above the click with a
                                    // down-arrow background; otherwise it sits below with an
                                    // up-arrow background. The offsets grow with zoom: at zoom 1.5
                                    // the popup sits 30 pixels higher above, or 15 pixels lower
                                    // below.
                                    if (y > y1 + 225)
                                    {
                                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightBg.png"));
                                        gridhighlight.Margin = new Thickness(x - x1 - (gridhighlight.Width) * 0.2 - gridhighlight.Width / 4, y - y1 - gridhighlight.Height - (view.GetZoom() * 20), 0, 0);
                                    }
                                    else
                                    {
                                        gridhighlight.Margin = new Thickness(x - x1 - (gridhighlight.Width) * 0.2 - gridhighlight.Width / 4, y - y1 + (view.GetZoom() * 10), 0, 0);
                                        img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightBgTopArrow.png")); ;
                                    }
                                    imgBrush.ImageSource = img.Source;
                                    gridhighlight.Background = imgBrush;
                                    HighlightpopupVisiblity = Visibility.Visible;
                                    // The highlight's stored color is looked up by its numeric id
                                    // and passed as both color arguments.
                                    PDFHighlightCommand highlight = new PDFHighlightCommand();
                                    highlight.highlightid = Convert.ToInt64(annotid);
                                    setSelectedNoteImage(highlight.getHighlightColor(), highlight.getHighlightColor(), "highlight");
                                }
                            }

                        }
                        // After any annotation hit, the highlight popup uses its wide layout
                        // (320/290) with h7 and h8 shown.
                        gridhighlight.Width = 320;
                        highlightstack.Width = 290;
                        h8.Visibility = System.Windows.Visibility.Visible;
                        h7.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // annotEdit is cleared only when neither the note nor the highlight tool
                        // mode is active.
                        if (!ToNote && !ToHighlight) annotEdit = false;
                        if (!note_clicked)
                        {
                            if (view != null)
                            {
                                // The selected text is cleared first, so a failed selection lookup
                                // does not leave the previous click's text behind.
                                OfflineModel.Instance.pdfSelectedText = "";
                                // The page lookup subtracts only the sidebar width and not the
                                // extra 50 used for annotations.
                                int pageNumber = view.Current_View.GetPageNumberFromScreenPt(ViewPoint.X - sideWidth, ViewPoint.Y);
                                PDFViewWPF.Selection selection = view.Current_View.GetSelection(pageNumber);
                                OfflineModel.Instance.pdfSelectedText = selection.GetAsUnicode();
                                // Only the first row of the copy configuration is read. An empty
                                // table throws on Rows[0] and ends in the catch below.
                                DataTable dt = DBQueryManager.Instance.getCopyConfiguration(ReaderViewModel.Instance.Book.site_id, ReaderViewModel.Instance.Book.user_id, Convert.ToInt64(ReaderViewModel.Instance.Book.dams_id));
                                // For that publisher the copy allowance always comes from the
                                // configuration. Otherwise it is loaded only when copying is
                                // enabled and is set to 0 when it is not.
                                if(OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)
                                {
                                    OfflineModel.Instance.copyTextLength = Convert.ToInt64(dt.Rows[0]["currentCopy"].ToString());
                                }
                                else
                                {
                                    if (OfflineModel.Instance.copyFeautureEnabled)
                                        OfflineModel.Instance.copyTextLength = Convert.ToInt64(dt.Rows[0]["currentCopy"].ToString());
                                    else
                                        OfflineModel.Instance.copyTextLength = 0;
                                }
                                // GetQuads returns 8 doubles per selected rectangle, which are
                                // four corner points as x,y pairs.
                                double[] quads = view.Current_View.GetSelection(pageNumber).GetQuads();
                                // Joins the values with commas and no trailing comma; for example,
                                // [1, 2, 3] becomes "1,2,3".
                                StringBuilder stringBuilder = new StringBuilder();
                                if (quads.Length != 0)
                                {
                                    for (int ctr = 0; ctr < quads.Length; ctr++)
                                    {
                                        stringBuilder.Append(quads[ctr]);
                                        if (!(quads.Length - 1).Equals(ctr))
                                        {
                                            stringBuilder.Append(",");
                                        }
                                    }
                                }
                                // quadSize is the number of rectangles; 16 values give 2. With no
                                // rectangles the selection is cleared and the locked block returns
                                // early, which skips the resets at its end.
                                int quadSize = quads.Length / 8;
                                if (quadSize == 0)
                                {
                                    view.Current_View.ClearSelection();
                                    view.ToolManager.ClearSelectedTextHighlighting();
                                    return;
                                }
                                // When there are rectangles but no Unicode text, no popup is
                                // placed, and only the drag flag is reset.
                                if (OfflineModel.Instance.pdfSelectedText != "")
                                {
                                    // overlapped is cleared on mouse down and at the end of this
                                    // handler. When it is set by the time this runs, the selection
                                    // is rejected and cleared.
                                    if (overlapped)
                                    {
                                        Toast.Show(Properties.Resources.Please_enter_a_valid_search_term);
                                        Toast.Show(Properties.Resources.NtOrHlAllreadyExist);
                                        view.Current_View.ClearSelection();
                                        view.ToolManager.ClearSelectedTextHighlighting();
                                    }
                                    else if (quads.Length == 0)
                                    {
                                        view.Current_View.ClearSelection();
                                        view.ToolManager.ClearSelectedTextHighlighting();
                                        Toast.Show(Properties.Resources.Please_select_properly);
                                    }
                                    else
                                    {
                                        // Both points come from the first rectangle: the corner at
                                        // indices 0 and 1 and the opposite corner at indices 4 and
                                        // 5.
                                        double startpage_x = quads[0];
                                        double startpage_y = quads[1];
                                        double endpage_x = quads[4];
                                        double endpage_y = quads[5];

                                        Console.WriteLine(quads.Count());

                                        for (int index = 0; index < quadSize; index++)
                                        {
                                            var quadOffset = (index * 8);
                                            var point1X = quads[quadOffset];
                                            var point1Y = quads[quadOffset + 1];
                                            var point2X = quads[quadOffset + 2];
                                            var point4Y = quads[quadOffset + 5];
                                        }
                                        // Each pair is converted in place, through ref, from page
                                        // space to the viewer's screen space.
                                        view.Current_View.ConvPagePtToScreenPt(ref startpage_x, ref startpage_y, pageNumber);
                                        view.Current_View.ConvPagePtToScreenPt(ref endpage_x, ref endpage_y, pageNumber);

                                        // The horizontal center of the first rectangle is shifted
                                        // by the sidebar width and by -35. For example, x values
                                        // 100 and 300 with a 200-pixel sidebar give 200 + 200 - 35
                                        // = 365, and popups then use 365 - width / 2 + 90 as their
                                        // left margin.
                                        double highlightgrid_marginx = (startpage_x + endpage_x) / 2 + x1 + sideWidth - 35;
                                        ImageBrush imgBrush = new ImageBrush();
                                        imgBrush.Opacity = 0.9;
                                        Image img = new Image();
                                        ImageBrush noteBrush = new ImageBrush();
                                        noteBrush.Opacity = 0.9;
                                        Image noteImg = new Image();
                                        // When the rectangle's top is more than 225 pixels down,
                                        // the popups go above it with down-arrow images. The note
                                        // background uses its bottom-arrow image only from 325
                                        // pixels down.
                                        if (startpage_y > y1 + 225)
                                        {
                                            img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightBg.png"));
                                            if (startpage_y >= y1 + 325)
                                            {
                                                noteImg.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNoteBg.png"));
                                            }
                                            else
                                            {
                                                noteImg.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNoteBgTop.png"));
                                                
                                            }
                                            gridhighlight.Margin = new Thickness(highlightgrid_marginx - gridhighlight.Width / 2 +90, startpage_y - gridhighlight.Height + 40, 0, 0);
                                            gridPopup.UpdateLayout();
                                            // The popup top never goes above 100 pixels. A click
                                            // at Y 60 gives a top margin of 100, and a click at Y
                                            // 300 gives 300 - height + 40.
                                            if (ViewPoint.Y > 100)
                                            {
                                                gridPopup.Margin = new Thickness(highlightgrid_marginx - gridPopup.MinWidth / 2 +90, ViewPoint.Y - gridPopup.Height + 40, 0, 0);
                                            }
                                            else
                                            {
                                                gridPopup.Margin = new Thickness(highlightgrid_marginx - gridPopup.MinWidth / 2 +90, 100, 0, 0);
                                            }
                                            // promtAuto keeps a left margin of 20 only when both
                                            // the note and highlight features are enabled;
                                            // otherwise it uses 10.
                                            int margin = 20;
                                            if ((!OfflineModel.Instance.noteFeautureEnabled || !OfflineModel.Instance.highlightFeautureEnabled))
                                                margin = 10;
                                            promtAuto.Margin = new Thickness(margin, 0, 10, 0);
                                        }
                                        else
                                        {
                                            if (ViewPoint.Y > 100)
                                            {
                                                gridPopup.Margin = new Thickness(highlightgrid_marginx - gridPopup.MinWidth / 2 +90, ViewPoint.Y - gridPopup.Height + 10, 0, 0);
                                            }
                                            else
                                            {
                                                gridPopup.Margin = new Thickness(highlightgrid_marginx - gridPopup.MinWidth / 2 +90, 100, 0, 0);
                                            }
                                            gridhighlight.Margin = new Thickness(highlightgrid_marginx - gridhighlight.Width / 2 +90, endpage_y + gridhighlight.Height - 20, 0, 0);
                                            img.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightBgTopArrow.png"));
                                            noteImg.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNoteBgTop.png"));
                                        }
                                        // In single-page mode the note editor is centered on the
                                        // primary screen. Otherwise it takes the half of the
                                        // screen where the click was. For example, on a 1920-pixel
                                        // screen a click at X 1200 puts its left edge at 960.
                                        if (isSinglePage)
                                        {
                                            gridNote.Margin = new Thickness((SystemParameters.PrimaryScreenWidth / 2) - gridNote.Height / 2, (SystemParameters.PrimaryScreenHeight) / 2 - gridNote.Height / 2, 0, 0);
                                        }
                                        else
                                        {
                                            if (Convert.ToDouble(ViewPoint.X) > SystemParameters.PrimaryScreenWidth / 2)
                                            {
                                                gridNote.Margin = new Thickness((SystemParameters.PrimaryScreenWidth / 2), (SystemParameters.PrimaryScreenHeight) / 2 - gridNote.Height / 2, 0, 0);
                                            }
                                            else
                                                gridNote.Margin = new Thickness((SystemParameters.PrimaryScreenWidth / 2) - gridNote.Width, (SystemParameters.PrimaryScreenHeight) / 2 - gridNote.Height / 2, 0, 0);
                                        }
                                        // The same brush is given to both gridPopup and
                                        // gridhighlight.
                                        imgBrush.ImageSource = img.Source;
                                        noteBrush.ImageSource = noteImg.Source;
                                        gridNote.Background = noteBrush;
                                        gridPopup.Background = imgBrush;
                                        gridhighlight.Background = imgBrush;
                                        // While the selection popup is being prepared, the
                                        // highlight popup is narrowed to 250/220 and h7 and h8 are
                                        // hidden.
                                        h8.Visibility = System.Windows.Visibility.Collapsed;
                                        h7.Visibility = System.Windows.Visibility.Collapsed;
                                        gridhighlight.Width = 250;
                                        highlightstack.Width = 220;
                                        // The popup is shown only when at least one of the
                                        // highlight, note or copy features is enabled. A copy
                                        // click that has already happened keeps it hidden.
                                        if ((OfflineModel.Instance.highlightFeautureEnabled) || (OfflineModel.Instance.noteFeautureEnabled) || OfflineModel.Instance.copyFeautureEnabled)
                                        {
                                            gridPopup.Visibility = Visibility.Visible;
                                        }
                                        if (copy_clicked)
                                            gridPopup.Visibility = Visibility.Collapsed;
                                    }
                                }
                                else if (dragged)
                                {
                                    dragged = false;
                                }
                                // These lines run after the branches above, so on this path the
                                // highlight popup ends in the wide 320/290 layout with h7 and h8
                                // visible.
                                gridhighlight.Width = 320;
                                highlightstack.Width = 290;
                                h8.Visibility = System.Windows.Visibility.Visible;
                                h7.Visibility = System.Windows.Visibility.Visible;
                                // Both grids are refreshed after every non-annotation click that
                                // gets this far, including clicks that selected no text.
                                RefreshHighlightGrid();
                                RefreshNoteGrid();
                            }
                        }
                    }
                    // Clears overlapped so that the next click starts without an overlap.
                    overlapped = false;
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("ViewMouseLeftbuttonUp : "+ ex.ToString());
                }
            });
            // This log line is written only after the locked work has finished, because the call
            // above is awaited.
            LogUtil.Info("ViewMouseLeftbuttonUp unlock");

        }

        /// <summary>
		/// Begin document text searching without showing any dialogs.
		/// </summary>
		/// 
		/// <param name="str">The search descriptor string.</param>
		/// <param name="match_case">Flag for case sensitive search.</param>
		/// <param name="match_whole_word">Flag for matching the entire word.</param>
		/// <param name="search_up">
		/// Flag for searching towards the beginning of the document. Search ordering
		/// is defined as follows. For example consider text "ababab". If you search for "aba"
		/// in forward direction you will get one occurrence (1-3) but in backward direction you
		/// will get two (5-3, 3-1).
		/// </param>
		/// <param name="reg_exp">
		/// Flag for treating the search string as regular expression.
		/// </param>
		public void FindText(string str, bool match_case, bool match_whole_word, bool search_up, bool reg_exp)
        {
            // Passes the search straight to the viewer control. The null check covers only a null
            // child, because a missing child throws on the index.
            PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
            if (viewA != null)
            {
                viewA.FindText(str, match_case, match_whole_word, search_up, reg_exp);
            }
        }

        public void UpdateSidewindowButtons()
        {
        }

        /// <summary>
        /// Copies the viewer's current zoom into the slider and the text box, then takes focus
        /// back.
        /// </summary>
        public void UpdateZoomState()
        {
            PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
            if (viewA == null) return;
            SetZoomValue(viewA.ZoomLevel);
            this.Focus();
        }
        public void SetZoomValue(double zoom)
        {
            // The flag is cleared while the slider is set from code, so slider_zoom_ValueChanged
            // does not write the value back to the viewer and redraw the note icons.
            _sliderShouldForwardValue = false;
            slider_zoom.Value = zoom;
            _sliderShouldForwardValue = true;

            string.Format("{0,0:1}", zoom);
            // The text box shows the zoom as a percentage with at most one decimal: 1.5 becomes
            // "150" and 1.255 becomes "125.5".
            txtbox_zoom.Text = string.Format("{0:0.#}", zoom * 100);
            this.Focus();
        }

        /// <summary>
        /// Forwards the search result to the find dialog when one is open; otherwise the result is
        /// dropped.
        /// </summary>
        public void FindTextFinishedHandler(PDFViewWPF viewer, bool found, PDFViewWPF.Selection selection)
        {
            if (_findTextDialog != null)
            {
                _findTextDialog.TextSearchFinished(viewer, found, selection);
            }
        }

        private void slider_zoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only changes made by the user reach the viewer. Unlike the scroll handler, this
            // rebuilds the note icons after every zoom change, whether or not the page has notes.
            if (_sliderShouldForwardValue)
            {
                PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
                if (viewA != null)
                {
                    viewA.ZoomLevel = slider_zoom.Value;
                    RemoveNoteIcons();
                    NoteIconSet();
                }
            }
        }

        private void txtbox_pagenum_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The page number is applied only on Return. Text that is not an integer is ignored
            // silently, and a valid number is passed on without a range check.
            if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(txtbox_pagenum.Text))
            {
                int pageNumber;
                bool success = int.TryParse(txtbox_pagenum.Text, out pageNumber);
                if (success)
                {
                    PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
                    if (viewA != null)
                    {
                        viewA.SetCurrentPage(pageNumber);
                    }
                }
            }
        }

        private void txtbox_zoom_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(txtbox_zoom.Text))
            {
                double zoom;
                // The text is read as a percentage, so "150" sets a zoom level of 1.5. The value
                // is not clamped, and the note icons are not rebuilt here.
                bool success = double.TryParse(txtbox_zoom.Text, out zoom);
                if (success)
                {
                    PDFViewControl viewA = (PDFViewControl)PDFGrid.Children[0];
                    if (viewA != null)
                    {
                        viewA.ZoomLevel = zoom / 100;
                    }
                }
            }
        }

        private void btnOpen_Clicked(object sender, RoutedEventArgs e)
        {
        }

        private void btnOpenUrl_Clicked(object sender, RoutedEventArgs e)
        {

        }
    }
}

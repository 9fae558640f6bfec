/*
 * Handles the reader's note colour picker, bookmark toggle, sidebar docking, print button and an
 * image watermark routine for the PDF view. A colour choice is kept in two places: the view's
 * note_color field and OfflineModel.Instance.defaultColorCode, which RefreshNoteGrid reads back to
 * restore the picker. Every handler that needs the page viewer takes it from PDFGrid.Children[0]
 * as a PDFViewControl. Bookmark changes run a PDFBookmarkCommand, reload bookmarks through
 * ReadInitCommand, then redraw the viewer's slider markers and the side panel list. The single
 * sideView instance moves between the docked sidebarGrid and the viewer's navigation bar, so it is
 * detached from one parent before it is added to the other.
 */
using pdftron;
using pdftron.Common;
using pdftron.PDF;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using static WinOfflineReader.Model.PDFSearchModel;
using static WinOfflineReader.View.PDFSideView;
using Size = System.Windows.Size;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : UserControl
    {
        /// <summary>
        /// Rebuilds the seven swatch images from the stored default colour code, so the picker
        /// matches the model after the code changes elsewhere, and copies that code into
        /// note_color. Swatch Nk gets the image with suffix 99+k, in its Sel form when k equals the
        /// code and in its Nor form otherwise. For example, code 3 gives N3 imgHighlightSel102 and
        /// the other six their Nor images.
        /// </summary>
        public void RefreshNoteGrid()
        {
            // Only codes 1 to 7 have their own case; any other value, 0 included, falls to the
            // default branch.
            switch (OfflineModel.Instance.defaultColorCode)
            {
                case 1:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    // note_color mirrors the chosen code so later note creation in this view can
                    // read it without going back to the model.
                    note_color = 1;
                    break;
                case 2:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    note_color = 2;
                    break;
                case 3:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    note_color = 3;
                    break;
                case 4:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    note_color = 4;
                    break;
                case 5:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    note_color = 5;
                    break;
                case 6:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    note_color = 6;
                    break;
                case 7:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel106.png"));
                    note_color = 7;
                    break;
                // An out-of-range code shows the fourth swatch as selected and sets note_color to
                // 4. It leaves defaultColorCode unchanged, so the model can still hold a value
                // other than the one shown.
                default:
                    N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
                    N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
                    N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
                    N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
                    N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
                    N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
                    N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
                    // Only note_color is corrected here; the click handlers below are the only
                    // code in this file that writes the model value.
                    note_color = 4;
                    break;
            }
        }

        /// <summary>
        /// Selects colour 1 from a swatch click. All seven images are reset on each click so that
        /// exactly one swatch shows its Sel image, whichever swatch was selected before.
        /// </summary>
        private void N1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            // Both the local field and the shared model are set. This lets a later RefreshNoteGrid
            // call redraw the same selection.
            note_color = 1;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 2; the clicked swatch gets its Sel image first and the other six get
        /// their Nor images, so the order of assignment does not affect the result.
        /// </summary>
        private void N2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            note_color = 2;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 3 with the same reset-all pattern as the other swatch handlers.
        /// </summary>
        private void N3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            note_color = 3;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 4, the same value the RefreshNoteGrid default branch falls back to.
        /// </summary>
        private void N4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            note_color = 4;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 5 with the same reset-all pattern.
        /// </summary>
        private void N5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            note_color = 5;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 6 with the same reset-all pattern.
        /// </summary>
        private void N6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));
            note_color = 6;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Selects colour 7; here the six Nor images are set before the Sel one, which gives the
        /// same end state as the other handlers.
        /// </summary>
        private void N7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            N1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
            N7.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel106.png"));
            note_color = 7;
            OfflineModel.Instance.defaultColorCode = note_color;
        }

        /// <summary>
        /// Adds a bookmark on the current page, then swaps the toolbar to the bookmarked button and
        /// refreshes every place bookmarks are drawn.
        /// </summary>
        private void btnBookmark_Click(object sender, RoutedEventArgs e)
        {
            // When the model turns bookmarks off, the click does nothing at all, not even the
            // button swap.
            if (!OfflineModel.Instance.bookmarkFeautureEnabled)
            {
                return;
            }
            // The button swap happens before the view is checked, so the toolbar shows the
            // bookmarked state even if the command below never runs.
            btnBookmark.Visibility = Visibility.Collapsed;
            btnBookmarked.Visibility = Visibility.Visible;

            // The first child of PDFGrid is taken to be the page viewer; the cast throws if that
            // child has another type.
            PDFViewControl view = ((PDFViewControl)this.PDFGrid.Children[0]);
            // Closes any open overlay panels before the bookmark work starts.
            hideScreeens();
            if (view != null)
            {
                // Builds the command with the AddBookmark action and the page the viewer currently
                // shows, then runs it.
                var command = new WinOfflineReader.Commands.PDFBookmarkCommand();
                command.action = Enum.PDFBookmarkEvent.AddBookmark.Value;
                command.page_no = view.GetCurrentPageNumber();
                command.execute();

                // Reloads the bookmark list after the add, so the marker redraw and the side panel
                // below read data that includes the new page.
                Commands.ReadInitCommand readInitCommand = new WinOfflineReader.Commands.ReadInitCommand();
                readInitCommand.getPDFBookMarks();

                // Slider markers are redrawn only when the slider line is loaded; otherwise only
                // the side panel is refreshed.
                if (view.sliderLine.IsLoaded)
                {
                    // Old bookmark and note markers are cleared first, so that redrawing does not
                    // stack a second set of markers on top of the first.
                    view.clearNotesandBookmarks();
                    // BeginInvoke queues the redraw on the dispatcher instead of running it now.
                    // Bookmark markers are queued before note markers, and both run after this
                    // handler returns.
                    this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        view.bookmarkMarking();
                    }));
                    this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        view.NoteMarking();
                    }));
                }

                // Refreshes the side panel's bookmark list from the reloaded data.
                sideView.addBookmark();
            }
            // Takes keyboard focus back to this view after the button click.
            this.Focus();
            Console.WriteLine("btnBookmark_Click ::BOOKMARKADD");
            // The insight event is sent only when the publisher branding string equals the
            // Ixbetor_eBooks resource value.
            if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(Enum.ScholarInsightType.BOOKMARKADD);
            }
        }

        /// <summary>
        /// Handles a click on the bookmarked button for the current page: it runs either an edit or
        /// a delete, restores the plain bookmark button and redraws the markers.
        /// </summary>
        private void btnBookmarked_Click(object sender, RoutedEventArgs e)
        {
            PDFViewControl view = ((PDFViewControl)this.PDFGrid.Children[0]);
            hideScreeens();
            if (view != null)
            {
                var command = new WinOfflineReader.Commands.PDFBookmarkCommand();
                // The page number is set before checkServerdetails runs, so that check applies to
                // the page on screen.
                command.page_no = view.GetCurrentPageNumber();
                // A true result from checkServerdetails chooses EditBookmark and false chooses
                // DeleteBookmark. The logged message and insight event below are the same for both
                // choices.
                var isbookmarked = command.checkServerdetails();
                if (isbookmarked)
                    command.action = Enum.PDFBookmarkEvent.EditBookmark.Value;
                else
                    command.action = Enum.PDFBookmarkEvent.DeleteBookmark.Value;

                // The button swap is done before the command runs, so the toolbar changes even if
                // execute throws.
                btnBookmark.Visibility = Visibility.Visible;
                btnBookmarked.Visibility = Visibility.Collapsed;

                command.execute();

                // Reloads bookmarks after the command, so the redraw and the side panel show the
                // result of the edit or delete.
                Commands.ReadInitCommand readInitCommand = new WinOfflineReader.Commands.ReadInitCommand();
                readInitCommand.getPDFBookMarks();

                // Unlike the add path, markers are rebuilt by clearing notifications and calling
                // the slider's Line_Loaded handler directly with null sender and null arguments.
                if (view.sliderLine.IsLoaded)
                {
                    view.clearNotifications();
                    view.Line_Loaded(null, null);
                }
                // Refreshes the side panel list in both branches of the edit/delete choice.
                sideView.addBookmark();

            }
            this.Focus();
            Console.WriteLine("btnBookmarked_Click::BOOKMARKDELETE");

            // Reports BOOKMARKDELETE under the same branding check as the add path, whether the
            // action was an edit or a delete.
            if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(Enum.ScholarInsightType.BOOKMARKDELETE);
            }
        }

        /// <summary>
        /// Moves the side panel out of the docked sidebar and into the viewer's navigation bar. Its
        /// sizes are recomputed from the primary screen height.
        /// </summary>
        private void imgPopin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hides the docked sidebar's border at once, even if no viewer is found below.
            sidebarBorder.Visibility = Visibility.Collapsed;
            PDFViewControl view = ((PDFViewControl)this.PDFGrid.Children[0]);
            if (view != null)
            {
                // Clears the docked grid first. A WPF element can have only one logical parent,
                // and OpenNavibar would fail to add sideView while it is still a child here.
                sidebarGrid.Children.Clear();
                sideView.Width = 400;
                sideView.searchBorder.Width = 380;
                sideView.SearchToc.Width = 350;
                // Each height is the primary screen height minus a fixed margin. On a 1080-pixel
                // screen noteScroll gets 790, TOC_Tree 850, BkGrid, HighlightGrid and NoteGrid
                // 880, and sideView itself 930.
                sideView.noteScroll.Height = (System.Windows.SystemParameters.PrimaryScreenHeight) - 290;
                sideView.TOC_Tree.Height = (System.Windows.SystemParameters.PrimaryScreenHeight) - 230;
                sideView.BkGrid.Height = (System.Windows.SystemParameters.PrimaryScreenHeight) - 200;
                sideView.HighlightGrid.Height = (System.Windows.SystemParameters.PrimaryScreenHeight) - 200;
                sideView.NoteGrid.Height = (System.Windows.SystemParameters.PrimaryScreenHeight) - 200;
                sideView.Height = System.Windows.SystemParameters.PrimaryScreenHeight - 150;
                // Hands the resized panel to the viewer and records that the sidebar is now shown
                // in the navigation bar.
                view.OpenNavibar(sideView);
                isSideBarVisible = true;
            }
        }

        /// <summary>
        /// Toggles the sidebar across three states, checked in this order: docked and visible, open
        /// in the viewer's navigation bar, or closed.
        /// </summary>
        private void btnSidebar_Click(object sender, RoutedEventArgs e)
        {
            PDFViewControl view = ((PDFViewControl)this.PDFGrid.Children[0]);
            if (view != null)
            {
                // If the docked sidebar is showing, hideScreeens closes it along with any other
                // open panel.
                if (sidebarBorder.IsVisible)
                {
                    hideScreeens();
                }
                else if (view.IsNaviOpen)
                {
                    // When the panel is open in the navigation bar, it is closed there and the
                    // previous-page grid margin goes back to 10 on the left before popOut runs.
                    view.CloseNavibar();
                    isSideBarVisible = false;
                    prevgrid.Margin = new Thickness(10, 0, 0, 0);
                    popOut();
                }
                else
                {
                    // The closed state opens the docked sidebar. Other overlays are hidden first
                    // so that only the sidebar shows.
                    hideScreeens();
                    sidebarBorder.Visibility = Visibility.Visible;
                    // Both possible parents are cleared before sideView is added, because it may
                    // still be a child of the viewer's sidebarGrid after a pop-in.
                    sidebarGrid.Children.Clear();
                    view.sidebarGrid.Children.Clear();
                    sidebarGrid.Children.Add(sideView);
                    Console.WriteLine("PDf TOC OPENN ::");
                    // Sends TOCLISTCLICK only for the Ixbetor_eBooks branding, and only when the
                    // docked sidebar is opened.
                    if (OfflineModel.Instance.publisher_branding == WinOfflineReader.Properties.Resources.Ixbetor_eBooks)
                    {
                        CCRInsightCall(Enum.ScholarInsightType.TOCLISTCLICK);
                    }

                }
            }
        }

        /// <summary>
        /// Downloads one image, saves it to a fixed local file and stamps it on at most the first
        /// two pages of doc. The position comes from settings.watermarkImagePosition.
        /// </summary>
        private void WaterMarkImage(pdftron.PDF.PDFDoc doc, PrintModel settings)
        {
            // The WebClient is not disposed in this method.
            System.Net.WebClient client = new System.Net.WebClient();
            try
            {
                // The downloaded bytes are written to disk because Image.Create below loads the
                // image from a file path.
                byte[] buffer = client.DownloadData("http://www.sample-images.example/superpng/pnggrad16rgb.png");
                System.IO.File.WriteAllBytes(@"D:\Images\x.png", buffer.ToArray());

                // The ElementBuilder creates the image elements and the ElementWriter appends them
                // to each page's content; both using blocks release them when the loop finishes.
                using (ElementBuilder eb = new ElementBuilder()) 	// is used to create elements
                {
                    using (ElementWriter writer = new ElementWriter()) // is used to write elements to the page
                    {
                        // The page count is capped, so a 10-page document gets the image only on
                        // pages 1 and 2 and a one-page document only on page 1.
                        int pageCount = doc.GetPageCount();
                        if (pageCount > 2)
                        {
                            pageCount = 2;
                        }
                        // PDFNet page numbers start at 1, so the loop runs from 1 up to and
                        // including the capped count.
                        for (int i = 1; i <= pageCount; i++)
                        {
                            pdftron.PDF.Page page = doc.GetPage(i);

                            // Begin and End are paired for each page; an element can only be
                            // written between them.
                            writer.Begin(page); // begin writing to this page 

                            // A new PDF image object is created from the saved file on every page
                            // pass.
                            pdftron.PDF.Image img = pdftron.PDF.Image.Create(doc, @"D:\Images\x.png");
                            Element element;

                            // The matrix (w, 0, 0, h, x, y) scales the unit image to w by h points
                            // and moves its lower-left corner to (x, y). PDF space has its origin
                            // at the bottom left, so "top" positions subtract the image height
                            // from the page height.
                            switch (settings.watermarkImagePosition)
                            {
                                // Centred placement: for a 612 by 792 page and a 100 by 50 image,
                                // x = 306 - 50 = 256 and y = 396 - 25 = 371. The halves use
                                // integer or double division depending on what the getters return.
                                case "MID":
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), page.GetPageWidth() / 2 - img.GetImageWidth() / 2, page.GetPageHeight() / 2 - img.GetImageHeight() / 2));
                                    break;
                                case "TL":
                                    // Top left: x stays 0 and y is the page height minus the image
                                    // height, 742 for the example above.
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), 0, page.GetPageHeight() - img.GetImageHeight()));
                                    break;
                                case "TR":
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), page.GetPageWidth() - img.GetImageWidth(), page.GetPageHeight() - img.GetImageHeight()));
                                    break;
                                // Bottom left needs no offset because the page origin is already
                                // that corner.
                                case "BL":
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), 0, 0));
                                    break;
                                case "BR":
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), page.GetPageWidth() - img.GetImageWidth(), 0));
                                    break;
                                // Any other position string, null included, falls back to the same
                                // centred placement as "MID".
                                default:
                                    element = eb.CreateImage(img, new Matrix2D(img.GetImageWidth(), 0, 0, img.GetImageHeight(), page.GetPageWidth() / 2 - img.GetImageWidth() / 2, page.GetPageHeight() / 2 - img.GetImageHeight() / 2));
                                    break;
                            }

                            // WritePlacedElement draws the element at the matrix position set
                            // above.
                            writer.WritePlacedElement(element);

                            // End commits the content written to this page before the loop moves
                            // on.
                            writer.End();  // save the changes to the page
                        }

                    }
                }
            }
            catch (PDFNetException ex)
            {
                // PDFNet, network and file I/O errors are logged and swallowed, so the caller gets
                // no signal that the watermark was skipped; exceptions of other types still
                // propagate.
                Console.WriteLine("Message :---:"+ex.ToString());
            }
            catch (System.Net.WebException ex)
            {
                Console.WriteLine("Message :---:"+ex.ToString());
            }
            catch (IOException ex)
            {
                Console.WriteLine("Message :---:"+ex.ToString());
            }

            
        }



        /// <summary>
        /// Handles the print button in one of two modes, chosen by the range type in PrintModel.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // For a "PERCENTAGE" or "PAGES" range, the first click runs printValidation and shows
            // the preview panel, then returns. A second click while the preview is showing only
            // hides the panels.
            if (PrintModel.Instance.pageRangeType == "PERCENTAGE" || PrintModel.Instance.pageRangeType == "PAGES")
            {
                if (printPreView.Visibility == Visibility.Collapsed)
                {
                    // Validation runs before the preview becomes visible, so the preview shows
                    // what printValidation set up.
                    printValidation();
                    printPreView.Visibility = Visibility.Visible;
                    return;
                }
                hideScreeens();
            }
            else
            {
                // Any other range type skips the preview: the print setting command runs at once
                // against the current viewer and cpPdfPath.
                PDFViewControl view = ((PDFViewControl)this.PDFGrid.Children[0]);
                var printManager = new WinOfflineReader.Commands.PrintSettingCommand();
                printManager.execute(view, cpPdfPath);
                // Panels are hidden after the command runs.
                hideScreeens();
            }
        }
    }
}

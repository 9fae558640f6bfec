/*
 * Drives a PDFTron PDFViewControl that sits as the only child of PDFGrid. LoadViewer restores
 * saved reader settings (scroll or swipe, single or facing pages, cover, brightness), applies them
 * to the view and installs it. The click handlers forward toolbar actions to that control. The
 * fields isSinglePage, swipeEnable and coverEnable hold the current layout choice; the scroll,
 * swipe and cover handlers combine them to choose one presentation mode and save the change
 * through PDFSettingsCommand. Handlers that index PDFGrid.Children[0] without a count check need
 * LoadViewer to have run first.
 */
using MahApps.Metro.Controls;
using pdftron.PDF;
using pdftron.PDF.Annots;
using pdftron.PDF.Tools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Windows.Media;
using WinOfflineReader.Properties;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : UserControl
    {
        /// <summary>
        /// Reads the saved settings, sets the tick marks, enabled states and presentation mode to
        /// match, then makes the view the grid's only child. Only settingsItems[0] is read. A saved
        /// pdfView other than SCROLL or SWIPE, or a SWIPE entry whose coverView is neither "On" nor
        /// "Off", skips both swipe branches and only reaches the shared fit-page code.
        /// </summary>
        void LoadViewer(PDFViewControl view, string title)
        {
         
            // Text selection becomes the active tool whenever a viewer is loaded; the tool
            // handlers below replace it later.
            view.ToolManager.CreateTool(ToolManager.ToolType.e_text_select, null);
            // The command is reused: GETSETTINGS fills command.settingsItems, and in the empty
            // case the same instance runs ADDSETTINGS.
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.GETSETTINGS.Value;
            command.execute();
            settingsItems = command.settingsItems;

            // With no saved settings, defaults are written and applied: scroll view, single page,
            // default brightness and fit width.
            if (settingsItems.Count == 0)
            {
                OfflineModel.Instance.PDFViewType = ReaderViewType.SCROLL.Value;
                command.action = PDFSettingsEvent.ADDSETTINGS.Value;
                command.execute();
                // Setting the slider raises Slider_ValueChanged when the value changes, so the
                // overlay opacity is updated and UPDATEBRIGHTNESS is saved as a side effect.
                this.brightness_slider.Value = (double)BrightnessLevel.DefaultBrigthtness.Value;
                scrollTick.Visibility = Visibility.Visible;
                swipeTick.Visibility = Visibility.Hidden;
                singleTick.Visibility = Visibility.Visible;
                doubleTick.Visibility = Visibility.Hidden;
                isSinglePage = true;
                swipeEnable = false;
                doublePage.IsEnabled = false;
                // The mode is applied only if it differs from the current one, so a view that is
                // already set up is not switched again.
                if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_single_continuous)
                {
                    view.PageSingleContinuous();
                }
                if (view.Current_View.GetPageViewMode() != PDFViewWPF.PageViewMode.e_fit_width)
                    view.Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_width);
            }
            else
            {
                // As at the default path, assigning the slider also runs Slider_ValueChanged and
                // saves the brightness again.
                brightness_slider.Value = settingsItems[0].brightness;

                // Scroll layout always uses single continuous pages at fit width. It hides the
                // next/prev overlays and dims and disables the double-page and cover controls.
                // coverEnable is still restored from the saved value, so a later switch to swipe
                // uses it.
                if (settingsItems[0].pdfView == ReaderViewType.SCROLL.Value)
                {
                    isSinglePage = true;
                    singleTick.Visibility = Visibility.Visible;
                    doubleTick.Visibility = Visibility.Hidden;
                    view.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    OfflineModel.Instance.PDFViewType = ReaderViewType.SCROLL.Value;
                    scrollTick.Visibility = Visibility.Visible;
                    swipeTick.Visibility = Visibility.Hidden;
                    nextPage.Visibility = Visibility.Hidden;
                    prevgrid.Visibility = Visibility.Hidden;
                    swipeEnable = false;
                    if (settingsItems[0].coverView == "On")
                    {
                        coverEnable = true;
                        imgCover.Visibility = Visibility.Visible;
                        imgNoCover.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        coverEnable = false;
                        imgCover.Visibility = Visibility.Hidden;
                        imgNoCover.Visibility = Visibility.Visible;
                    }
                    doublePage.IsEnabled = false;
                    coverGrid.IsEnabled = false;
                    doublePage.Opacity = .5;
                    coverGrid.Opacity = .5;
                    screenFit.SelectedIndex = 0;
                    if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_single_continuous)
                    {
                        view.PageSingleContinuous();
                    }
                    if (view.Current_View.GetPageViewMode() != PDFViewWPF.PageViewMode.e_fit_width)
                        view.Current_View.SetPageViewMode(PDFViewWPF.PageViewMode.e_fit_width);
                }
                else
                {
                    // Swipe layouts choose single or facing from pageView. With the cover on,
                    // facing uses PageFacingCover, otherwise PageFacing. isSinglePage is not
                    // assigned on these paths, so it keeps whatever value it held before.
                    if (settingsItems[0].pdfView == ReaderViewType.SWIPE.Value && settingsItems[0].coverView == "On")
                    {
                        OfflineModel.Instance.PDFViewType = ReaderViewType.SWIPE.Value;
                        swipeEnable = true;
                        scrollTick.Visibility = Visibility.Hidden;
                        swipeTick.Visibility = Visibility.Visible;
                        coverEnable = true;
                        imgCover.Visibility = Visibility.Visible;
                        imgNoCover.Visibility = Visibility.Hidden;
                        if (settingsItems[0].pageView == PageType.SINGLE.Value)
                        {
                            singleTick.Visibility = Visibility.Visible;
                            doubleTick.Visibility = Visibility.Hidden;
                            if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_single_page)
                            {
                                view.PageSingle();
                            }
                        }
                        else
                        {
                            singleTick.Visibility = Visibility.Hidden;
                            doubleTick.Visibility = Visibility.Visible;
                            if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_facing_cover)
                            {
                                view.PageFacingCover();
                            }
                        }
                    }
                    else if (settingsItems[0].pdfView == ReaderViewType.SWIPE.Value && settingsItems[0].coverView == "Off")
                    {
                        OfflineModel.Instance.PDFViewType = ReaderViewType.SWIPE.Value;
                        swipeEnable = true;
                        scrollTick.Visibility = Visibility.Hidden;
                        swipeTick.Visibility = Visibility.Visible;
                        coverEnable = false;
                        imgCover.Visibility = Visibility.Hidden;
                        imgNoCover.Visibility = Visibility.Visible;
                        if (settingsItems[0].pageView == PageType.SINGLE.Value)
                        {
                            singleTick.Visibility = Visibility.Visible;
                            doubleTick.Visibility = Visibility.Hidden;
                            if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_single_page)
                            {
                                view.PageSingle();
                            }
                        }
                        else
                        {
                            singleTick.Visibility = Visibility.Hidden;
                            doubleTick.Visibility = Visibility.Visible;
                            if (view.Current_View.GetPagePresentationMode() != PDFViewWPF.PagePresentationMode.e_facing)
                            {
                                view.PageFacing();
                            }
                        }
                    }
                    // All non-scroll saved views end here: the double-page and cover controls are
                    // re-enabled at full opacity and the view is fitted to the page.
                    doublePage.IsEnabled = true;
                    coverGrid.IsEnabled = true;
                    doublePage.Opacity = 1;
                    coverGrid.Opacity = 1;
                    screenFit.SelectedIndex = 1;
                    if (view.Current_View.GetPageViewMode() != PDFViewWPF.PageViewMode.e_fit_page)
                        view.FitPage();
                }
            }

        
            // Clearing PDFGrid before adding the view keeps it as the single child that every
            // handler reads through Children[0].
            view.UpdatePresentationModeButtonStates();
            view.Background = Brushes.White;
            PDFGrid.Children.Clear();
            PDFGrid.Children.Add(view);
            // Note icons are refreshed, remove then set, only when there are notes in
            // PdfNoteArrColl.
            if (PDFViewModel.Instance.PdfNoteArrColl.Count > 0)
            {
                RemoveNoteIcons();
                NoteIconSet();

            }

        }
        /// <summary>
        /// Like the overlay page-turn handlers below, this turns the page and then removes and
        /// re-adds the note icons, in that order, so icons from before the turn are cleared first.
        /// </summary>
        void btn_Prev_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PrevPage();
                RemoveNoteIcons();
                NoteIconSet();
            }
        }
        void btn_Next_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.NextPage();
                RemoveNoteIcons();
                NoteIconSet();
            }
        }
        /// <summary>
        /// Snaps zoom up to the next 20% step. Example: GetZoom 1.0 gives 100, (int)(100/20)+1 = 6,
        /// and 6*20/100 = 1.2, so 120%. Values below 0.5 are raised to 0.5. Reaching 3 disables
        /// zoom-in. A result above 3, such as 3.0 giving 3.2, is not applied to the view, but
        /// screenFit still shows it.
        /// </summary>
        void btn_ZoomIn_Clicked(object sender, RoutedEventArgs e)
        {

            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            double zoom = pdfview.GetZoom() * 100;
            double val = ((int)(zoom / 20)) + 1;
            zoom = (val * 20) / 100;
            if (zoom < 0.5)
                zoom = 0.5;

            if (zoom == 3)
            {
                btnZoomIn.IsEnabled = false;
            }

            if (zoom == 0.5)
            {
                btnZoomOut.IsEnabled = false;
            }

            if (zoom > 0.5 && zoom < 3)
            {
                btnZoomOut.IsEnabled = true;
                btnZoomIn.IsEnabled = true;
            }

            // Only values within 0.5 to 3 are passed to SetZoom; the checks above this one only
            // adjust the two buttons' enabled states.
            if (zoom >= 0.5 && zoom <= 3)
            {
                btnZoomOut.IsEnabled = true;
                pdfview.SetZoom(zoom);

            }
            screenFit.Text = (zoom * 100).ToString() + "%";

            // Usage insights are sent only for one publisher branding. The three calls are made in
            // the order shown.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
            {
                CCRInsightCall(ScholarInsightType.FONTSIZEINCREASED);
                CCRInsightCall(ScholarInsightType.ZOOM);
                CCRInsightCall(ScholarInsightType.FONTSIZECHANGE);
            }

        }
        /// <summary>
        /// Snaps zoom down one 20% step. Example: 1.0 gives 100, (int)(100/20)-1 = 4, and 4*20/100
        /// = 0.8, so 80%. From 0.6 the result 0.4 is raised to 0.5, and zoom-out is disabled. The
        /// equality test against 3 runs before the clamp and uses the new value, so stepping down
        /// from 3.2 to 3.0 disables zoom-in.
        /// </summary>
        void btn_ZoomOut_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            double zoom = pdfview.GetZoom() * 100;
            double val = ((int)(zoom / 20)) - 1;
            zoom = (val * 20) / 100;
            if (zoom == 3)
            {
                btnZoomIn.IsEnabled = false;
            }
            if (zoom < 0.5)
                zoom = 0.5;

            if (zoom == 0.5)
            {
                btnZoomOut.IsEnabled = false;
            }

            // The lower bound here is 0.6, not 0.5, so the buttons are re-enabled only for results
            // strictly between 0.6 and 3.
            if (zoom > 0.6 && zoom < 3)
            {
                btnZoomOut.IsEnabled = true;
                btnZoomIn.IsEnabled = true;
            }

            if (zoom >= 0.5 && zoom <= 3)
            {
                pdfview.SetZoom(zoom);
            }

            screenFit.Text = (zoom * 100).ToString() + "%";

            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
            {
                CCRInsightCall(ScholarInsightType.FONTSIZECHANGE);
                CCRInsightCall(ScholarInsightType.ZOOM);
                CCRInsightCall(ScholarInsightType.FONTSIZEDECREASED);
            }


        }
        /// <summary>
        /// Forwards the click's own sender and args to ReaderEvent; its subscribers decide what
        /// exit means.
        /// </summary>
        void btnExit_Clicked(object sender, RoutedEventArgs e)
        {
            ReaderEvent.Invoke(sender, e);
        }
        void btn_LastPage_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.LastPage();
            }
        }
        void btn_FirstPage_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.FirstPage();
            }
        }
        void btn_RotateCCW_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.RotateCounterClockwise();
            }
        }
        void btn_RotateCW_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.RotateClockwise();
            }
        }
        void FitWidth_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.FitWidth();
            }
        }
        void FitPageClicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.FitPage();
            }
        }
        /// <summary>
        /// The layout handlers from here to FacingCover_Clicked set the presentation mode directly.
        /// They do not update isSinglePage, swipeEnable or coverEnable, and they do not save
        /// settings, unlike the scroll, swipe and cover handlers.
        /// </summary>
        void SinglePage_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageSingle();
            }
        }
        void SingleContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageSingleContinuous();
            }
        }
        void Facing_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageFacing();
            }
        }
        void FacingContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageFacingContinuous();
            }
        }
        void FacingCoverContinuous_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageFacingCoverContinous();
            }
        }
        void FacingCover_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PageFacingCover();
            }
        }
        void btnCollapsed_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.CloseNavibar();
            }
        }
        void btnSelectAll_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.SelectAll();
            }
        }
        void btnDeselectAll_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.DeselectAll();
            }
        }
        /// <summary>
        /// Each tool handler replaces the active tool through ToolManager.CreateTool. The
        /// annotation-creation tools pass an extra true argument that the pan, selection and edit
        /// tools omit.
        /// </summary>
        void PanTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_pan, null);
            }
        }
        void TextSelectStruct_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_select, null);
            }
        }
        void TextSelectRect_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_select_rect, null);
            }
        }
        void AnnotationEditTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_annot_edit, null);
            }
        }
        void LineTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_line_create, null,true);
            }
        }
        void ArrowTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_arrow_create, null, true);
            }
        }
        void OvalTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_ellipse_create, null, true);
            }
        }
        void RectangleTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_rect_create, null, true);
            }
        }
        void InkTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_ink_create, null, true);
            }
        }
        void HighlightTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_highlighter, null, true);
            }
        }
        void UnderlineTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_underline, null, true);
            }
        }
        void StrikeoutTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_strikeout, null, true);
            }
        }
        void SquigglyTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_squiggly, null, true);
            }
        }
        void FreeTextToolTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_text_create, null, true);
            }
        }
        void StickyNoteTool_Clicked(object sender, RoutedEventArgs e)
        {
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.ToolManager.CreateTool(ToolManager.ToolType.e_sticky_note_create, null, true);
            }
        }

        /// <summary>
        /// Public and guarded by a count check, so it works whether or not a view is loaded. Both
        /// paths reset the shelf flag, the go-to page, the note list and the brightness level, and
        /// leave the normal-screen state before raising ReaderEvent.
        /// </summary>
        public void btnPdfShelf_Click(object sender, RoutedEventArgs e)
        {
            var pdfview = PDFGrid.Children.Count>0? (PDFViewControl)PDFGrid.Children[0]:null;
            if (pdfview == null)
            {
                OfflineModel.Instance.backtoshelfClicked = true;
                OfflineModel.Instance.gotoPage = 0;
                PDFViewModel.Instance.PdfNoteArrColl.Clear();
                OfflineModel.Instance.brightnesslevel = (double)BrightnessLevel.DefaultBrigthtness.Value;
                // The normal-screen handler is invoked with null sender and args, so it must not
                // depend on them.
                if (btnNormalcreen.IsVisible)
                    btnNormalScreen_Click(null, null);
                ReaderEvent.Invoke(sender, e);
            }
            else
            {
                // The current page is read and saved as the last-read page before Dispose, because
                // it comes from the control being released.
                var command = new BooksDetailsCommand();
                command.UpdateLastReadPage(pdfview.GetCurrentPageNumber(), 0);
                OfflineModel.Instance.backtoshelfClicked = true;
                OfflineModel.Instance.gotoPage = 0;
                PDFViewModel.Instance.PdfNoteArrColl.Clear();
                OfflineModel.Instance.brightnesslevel = (double)BrightnessLevel.DefaultBrigthtness.Value;
                if (btnNormalcreen.IsVisible)
                    btnNormalScreen_Click(null, null);
                // The view is disposed before ReaderEvent is raised. Insights are sent only on
                // this path, never when no view was loaded.
                pdfview.Dispose();
                ReaderEvent.Invoke(sender, e);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.BACKTOBOOKSHELF);
                    CCRInsightCall(ScholarInsightType.LASTREADLOCATION);
                    CCRInsightCall(ScholarInsightType.LASTPAGECLICK);
                }
            }
        }


        /// <summary>
        /// Maps the slider value to the opacity of a dimming layer, 1 - value/100. Example: 30
        /// gives 0.7. The opacity is capped at 0.8, so a value of 10 (0.9) shows 0.8 and content is
        /// never fully covered. Every change, including programmatic ones, saves the level: the
        /// cast to short drops any fraction, so 45.7 is stored as 45, while OfflineModel keeps the
        /// full double.
        /// </summary>
        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var brightness = sender as Slider;
            BrightnessLayer.Opacity = 1- (brightness.Value) /100;
            Console.WriteLine(brightness.Value/100);
            if(BrightnessLayer.Opacity>=.8)
                BrightnessLayer.Opacity = .8;

            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATEBRIGHTNESS.Value;
            command.brightness = (short)brightness_slider.Value;
            OfflineModel.Instance.brightnesslevel = brightness_slider.Value;
            command.execute();
        }
        /// <summary>
        /// Switches to continuous scrolling. The single-page handler runs first with null
        /// arguments, before isSinglePage is read below. The facing controls are disabled, the
        /// scrollbar and page-turn overlays are hidden, and UPDATEVIEW saves SCROLL.
        /// </summary>
        void scroll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            swipeEnable = false;
            doublePage.IsEnabled = false;
            coverGrid.IsEnabled = false;
            doublePage.Opacity = .5;
            coverGrid.Opacity = .5;
            single_MouseLeftButtonDown(null, null);
            screenFit.SelectedIndex = 0;
            swipeTick.Visibility = Visibility.Hidden;
            scrollTick.Visibility = Visibility.Visible;
            OfflineModel.Instance.PDFViewType = ReaderViewType.SCROLL.Value;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // In scroll mode the layout follows the two flags: single continuous, or facing
                // continuous with or without a cover page.
                if (isSinglePage)
                {
                    pdfview.PageSingleContinuous();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCoverContinous();
                    else
                        pdfview.PageFacingContinuous();
                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            nextPage.Visibility = Visibility.Hidden;
            prevgrid.Visibility = Visibility.Hidden;
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATEVIEW.Value;
            command.pdfView = ReaderViewType.SCROLL.Value;
            command.execute();
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
            {
                CCRInsightCall(ScholarInsightType.NAVIGATION);
            }
        }
        /// <summary>
        /// Switches to page-at-a-time swipe mode. It re-enables the facing and cover controls and
        /// fits the page before choosing the mode from isSinglePage and coverEnable. It then saves
        /// SWIPE, refreshes note icons and takes focus back to this control.
        /// </summary>
        void swipe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            swipeEnable = true;
            doublePage.IsEnabled = true;
            coverGrid.IsEnabled = true;
            doublePage.Opacity = 1;
            coverGrid.Opacity = 1;
            screenFit.SelectedIndex = 1;
            FitPageClicked(null, null);
            swipeTick.Visibility = Visibility.Visible;
            scrollTick.Visibility = Visibility.Hidden;
            OfflineModel.Instance.PDFViewType = ReaderViewType.SWIPE.Value;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                // The scrollbar is set to Auto here, but the nextPage and prevgrid overlays hidden
                // by scroll mode are not made visible again in this handler.
                pdfview.Current_View.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                if (isSinglePage)
                {
                    pdfview.PageSingle();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCover();
                    else
                        pdfview.PageFacing();
                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATEVIEW.Value;
            command.pdfView = ReaderViewType.SWIPE.Value;
            command.execute();
            RemoveNoteIcons();
            NoteIconSet();
            this.Focus();
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
            {
                CCRInsightCall(ScholarInsightType.NAVIGATION);
            }
        }
        /// <summary>
        /// Clicking the no-cover image turns the cover on. coverEnable is set before the layout is
        /// chosen, so in facing layouts the cover variant is always picked. Single-page layouts
        /// look the same either way; only the saved setting changes, through UPDATECOVER "On".
        /// pdfview is used without a null check.
        /// </summary>
        void imgNoCover_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            coverEnable = true;
            imgCover.Visibility = Visibility.Visible;
            imgNoCover.Visibility = Visibility.Hidden;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (swipeEnable)
            {
                if (isSinglePage)
                {
                    pdfview.PageSingle();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCover();
                    else
                        pdfview.PageFacing();

                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            else
            {
                if (isSinglePage)
                {
                    pdfview.PageSingleContinuous();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCoverContinous();
                    else
                        pdfview.PageFacingContinuous();
                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATECOVER.Value;
            command.coverView = "On";
            command.execute();
        }
        /// <summary>
        /// Mirror of the handler above: it turns the cover off before choosing the layout, so
        /// facing layouts use the plain facing variant, and it saves UPDATECOVER "Off".
        /// </summary>
        void imgCover_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            coverEnable = false;
            imgNoCover.Visibility = Visibility.Visible;
            imgCover.Visibility = Visibility.Hidden;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (swipeEnable)
            {
                if (isSinglePage)
                {
                    pdfview.PageSingle();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCover();
                    else
                        pdfview.PageFacing();
                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            else
            {
                if (isSinglePage)
                {
                    pdfview.PageSingleContinuous();
                }
                else
                {
                    if (coverEnable)
                        pdfview.PageFacingCoverContinous();
                    else
                        pdfview.PageFacingContinuous();
                }
                pdfview.UpdatePresentationModeButtonStates();
            }
            var command = new PDFSettingsCommand();
            command.action = PDFSettingsEvent.UPDATECOVER.Value;
            command.coverView = "Off";
            command.execute();
        }

        /// <summary>
        /// Toggles the settings panel. hideScreeens always runs first, so opening the panel also
        /// closes any other panel, and a second click closes it.
        /// </summary>
        void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            if(SettingsBorder.IsVisible)
                hideScreeens();
            else
            {
                hideScreeens();
                SettingsBorder.Visibility = Visibility.Visible;
                Console.WriteLine("SETTINGCLICK::");
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Wiley_eBooks)
                {
                        CCRInsightCall(ScholarInsightType.SETTINGCLICK);
                }
            }
        }

        /// <summary>
        /// Before turning the page it closes the other panels, the popup, the highlight popup and
        /// the note grid, so none stay open over the new page.
        /// </summary>
        void prevPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hideScreeens();
            gridPopup.Visibility = Visibility.Hidden;
            HighlightpopupVisiblity = Visibility.Collapsed;
            gridNote.Visibility = Visibility.Hidden;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.PrevPage();
                RemoveNoteIcons();
                NoteIconSet();
            }
        }
        void nextPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hideScreeens();
            gridPopup.Visibility = Visibility.Hidden;
            HighlightpopupVisiblity = Visibility.Collapsed;
            gridNote.Visibility = Visibility.Hidden;
            var pdfview = (PDFViewControl)PDFGrid.Children[0];
            if (pdfview != null)
            {
                pdfview.NextPage();
                RemoveNoteIcons();
                NoteIconSet();
            }
        }

        /// <summary>
        /// Plain get/set storage: it has no validation and no change notification.
        /// </summary>
        private object _selection_changed;
        public object selection_changed
        {
            get
            {
                return _selection_changed;
            }
            set
            {
                _selection_changed = value;
            }
        }

    }
}

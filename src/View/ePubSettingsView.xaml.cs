/*
 * A settings window for the ePub reader that shows and changes margin, colour theme, font size,
 * font face, brightness and the swipe/scroll navigation mode. The constructor and the Loaded
 * handler read the current state from the OfflineModel and ReaderViewModel singletons to set the
 * toggles, buttons, slider and font list. Each user action writes the new value back into
 * OfflineModel and then raises one of the public events, so the hosting reader can re-render.
 * Keyboard handlers route Enter and Space to the same handlers as the mouse, passing null
 * arguments. When publisher_branding matches a branding resource, most changes also record an
 * insight event through CCRInsightCall.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using WinOfflineReader.Utils;
using WinOfflineReader.Properties;
using WinOfflineReader.Commands;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Automation;

namespace WinOfflineReader.View
{
    public partial class ePubSettingsView : Window
    {
        /// <summary>
        /// Margin, theme, zoom and navigation events are raised only after the matching
        /// OfflineModel field has been written, so a subscriber can read the new setting from the
        /// model. Every raise is guarded by a null check, so a setting still changes when no one is
        /// subscribed.
        /// </summary>
        public event ClickedEventHandler zoomClickedEvent;
        public event SwipeEventHandler swipeClickedEvent;
        public event KeyDownEventHandler KeyDownEvent;
        public event MarginEventHandler marginClickedEvent;
        public event ModeChanged ModeChangedEvent;
        public event scrollEventHandler scrollClickedEvent;
        public event fontChangedEventHandler fontChangedEvent;
        /// <summary>
        /// Index highlighted while the font drop-down is driven from the keyboard; it is copied
        /// into fontList.SelectedIndex only on Enter or Space.
        /// </summary>
        private int tempSelectionIndex;

        /// <summary>
        /// The zoomval argument is the zoomVal field, which this class never changes, so
        /// subscribers get 100 and must read the new step from OfflineModel.Instance.ePubZoomIndex.
        /// </summary>
        public delegate void ClickedEventHandler(object sender, EventArgs e, string action, int zoomval);
        public delegate void SwipeEventHandler();
        public delegate void KeyDownEventHandler();
        public delegate void MarginEventHandler(ePubMargin margin);
        public delegate void ModeChanged(ResourceDictionary res);
        public delegate void scrollEventHandler();
        public delegate void fontChangedEventHandler(object sender, EventArgs e, String font);

        public int zoomVal = 100;
        public ePubSettingsView()
        {
            // Named controls such as ticker and the toggles exist only after InitializeComponent,
            // so every state sync below must follow it.
            InitializeComponent();
            // Attach a Loaded event handler to the window
            this.Loaded += ePubSettingsView_Loaded;

            // For this branding, the navigation-style, scroll-button and brightness-text rows are
            // collapsed to zero height. The border and grid are shrunk to 350 so the panel leaves
            // no blank band where those rows were.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic)
            {
                NavstyleTextRow.Height = new GridLength(0);
                ScrollBtnRow.Height = new GridLength(0);
                SettingsBorder.Height = 350;
                gridSettings.Height = 350;
                ScrollbtnRow.Height = new GridLength(0);
                brightnessTextRow.Height = new GridLength(0);
            }
            // ticker is inverted relative to the model: checked means scroll mode and unchecked
            // means swipe mode. For example, epubSwipeMode true leaves ticker unchecked, which
            // matches the way ticker_Click maps the two states.
            if (OfflineModel.Instance.epubSwipeMode)
            {
                ticker.IsChecked = false;
            }
            else
            {
                ticker.IsChecked = true;
            }


            // A null margin mode is treated as Narrow. A value that matches none of the three
            // modes leaves the toggles as the XAML declared them.
            if (OfflineModel.Instance.ePubMarginMode == ePubMarginModes.Narrow.Value || OfflineModel.Instance.ePubMarginMode == null)
            {
                narrowToggle.IsChecked = true;
                mediumToggle.IsChecked = false;
                wideToggle.IsChecked = false;
            }
            else if (OfflineModel.Instance.ePubMarginMode == ePubMarginModes.Medium.Value)
            {
                narrowToggle.IsChecked = false;
                mediumToggle.IsChecked = true;
                wideToggle.IsChecked = false;
            }
            else if (OfflineModel.Instance.ePubMarginMode == ePubMarginModes.Wide.Value)
            {
                narrowToggle.IsChecked = false;
                mediumToggle.IsChecked = false;
                wideToggle.IsChecked = true;
            }
            // The theme dictionary is fetched here but merged only after the toggles are set.
            // Clearing MergedDictionaries first means styles from an earlier theme cannot override
            // the new ones.
            ResourceDictionary res = ePubResourceChecking.Instance.getResource();
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                normalThemeToggle.IsChecked = true;
                sepiaThemeToggle.IsChecked = false;
                nightThemeToggle.IsChecked = false;
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                normalThemeToggle.IsChecked = false;
                sepiaThemeToggle.IsChecked = true;
                nightThemeToggle.IsChecked = false;
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                normalThemeToggle.IsChecked = false;
                sepiaThemeToggle.IsChecked = false;
                nightThemeToggle.IsChecked = true;
            }
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(res);
            // ePubZoomIndex runs from 0 to 8, and the button that points past either end is
            // disabled. For example, 0 disables sizeDecrees, 8 disables sizeIncrease, and 3
            // enables both. The same three-way block is repeated after each zoom or mode change.
            if (OfflineModel.Instance.ePubZoomIndex < 8 && OfflineModel.Instance.ePubZoomIndex > 0)
            {
                sizeIncrease.IsEnabled = true;
                sizeDecrees.IsEnabled = true;
            }
            else if (OfflineModel.Instance.ePubZoomIndex >= 8)
            {
                sizeDecrees.IsEnabled = true;
                sizeIncrease.IsEnabled = false;
            }
            else if (OfflineModel.Instance.ePubZoomIndex <= 0)
            {
                sizeDecrees.IsEnabled = false;
                sizeIncrease.IsEnabled = true;
            }

        }
        private void wide_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void PageInfo_CalcualteCompletedEvent(PageCalculateEventArgs e)
        {
        }

        private void PageInfo_OnBusyChanged(bool isBusy)
        {
        }

        private void ePubSettingsView_Loaded(object sender, RoutedEventArgs e)
        {

            // Only the two end values are re-checked when the window loads. An index between them
            // keeps the button state the constructor set.
            if (OfflineModel.Instance.ePubZoomIndex < 0)
            {
                sizeDecrees.IsEnabled = false;
                sizeIncrease.IsEnabled = true;
            }
            else if (OfflineModel.Instance.ePubZoomIndex == 8)
            {
                sizeDecrees.IsEnabled = true;
                sizeIncrease.IsEnabled = false;
            }

            // Assigning Value raises the slider's ValueChanged event when it differs from the
            // current value, so any handler attached to that event also runs here.
            brightness_slider.Value = OfflineModel.Instance.Epubbrightnesslevel;
            // Find the ComboBoxItem for the fetched Font and set it as selected
            switch (ReaderViewModel.Instance.font)
            {
                // These indexes must follow the order of the items in fontList, and an unlisted
                // font leaves the selection unchanged. Setting SelectedIndex raises
                // SelectionChanged. ComboBox_SelectionChanged raises fontChangedEvent only when
                // the item's DataContext string differs from the stored font.
                case "Default":
                    fontList.SelectedIndex = 0;
                    break;
                case "Comic Sans MS":
                    fontList.SelectedIndex = 1;
                    break;
                case "Courier New":
                    fontList.SelectedIndex = 2;
                    break;
                case "Georgia":
                    fontList.SelectedIndex = 3;
                    break;
                case "Helvetica":
                    fontList.SelectedIndex = 4;
                    break;
                case "Palatino":
                    fontList.SelectedIndex = 5;
                    break;
                case "Verdana":
                    fontList.SelectedIndex = 6;
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// The other two margin toggles are cleared first. If this toggle is unchecked on entry, it
        /// is only re-checked and the model is left alone, so exactly one margin stays selected.
        /// Otherwise the margin is applied.
        /// </summary>
        private void narrow_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            mediumToggle.IsChecked = false;
            wideToggle.IsChecked = false;
            if (narrowToggle.IsChecked == false)
            {
                narrowToggle.IsChecked = true;
            }
            else
            {
                // ePubMarginMode records which toggle is chosen, and epubMargin holds the value
                // that is applied. Both are written only when the mode actually changes, which
                // avoids raising marginClickedEvent again for the same margin.
                if (OfflineModel.Instance.ePubMarginMode != ePubMarginModes.Narrow.Value)
                {
                    OfflineModel.Instance.ePubMarginMode = ePubMarginModes.Narrow.Value;
                    OfflineModel.Instance.epubMargin = ePubMargin.Narrow.Value;
                    if (marginClickedEvent != null) marginClickedEvent(ePubMargin.Narrow);
                }
                // The insight event is recorded even when the margin was already Narrow and
                // nothing was applied.
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.MARGINESETTING);
                }
            }
        }
        /// <summary>
        /// Same pattern as the Narrow handler, for the Medium margin.
        /// </summary>
        private void Medium_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            narrowToggle.IsChecked = false;
            wideToggle.IsChecked = false;
            if (mediumToggle.IsChecked == false)
            {
                mediumToggle.IsChecked = true;
            }
            else
            {
                if (OfflineModel.Instance.ePubMarginMode != ePubMarginModes.Medium.Value)
                {
                    OfflineModel.Instance.ePubMarginMode = ePubMarginModes.Medium.Value;
                    OfflineModel.Instance.epubMargin = ePubMargin.Medium.Value;
                    if (marginClickedEvent != null) marginClickedEvent(ePubMargin.Medium);
                }
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.MARGINESETTING);
                }
            }
        }
        /// <summary>
        /// Same pattern as the Narrow handler, except for the pop-in case below.
        /// </summary>
        private void wide_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            narrowToggle.IsChecked = false;
            mediumToggle.IsChecked = false;
            if (wideToggle.IsChecked == false)
            {
                wideToggle.IsChecked = true;
            }
            else
            {
                if (OfflineModel.Instance.ePubMarginMode != ePubMarginModes.Wide.Value)
                {
                    OfflineModel.Instance.ePubMarginMode = ePubMarginModes.Wide.Value;
                    // In pop-in swipe mode, choosing Wide stores Wide as the selected mode but
                    // applies and announces the Medium margin value. The toggle therefore shows
                    // Wide while the page gets Medium spacing.
                    if (OfflineModel.Instance.isPopIn && OfflineModel.Instance.epubSwipeMode)
                    {
                        OfflineModel.Instance.epubMargin = ePubMargin.Medium.Value;
                        if (marginClickedEvent != null) marginClickedEvent(ePubMargin.Medium);
                    }
                    else
                    {
                        OfflineModel.Instance.epubMargin = ePubMargin.Wide.Value;
                        if (marginClickedEvent != null) marginClickedEvent(ePubMargin.Wide);
                    }
                }
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.MARGINESETTING);
                }
            }
        }

        /// <summary>
        /// ePubMode is set to Normal before the toggle state is checked. So the model reads Normal
        /// even on the path that only re-checks the toggle and does not load the style.
        /// </summary>
        private void normal_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ePubMode = ePubModes.Normal.Value;
            sepiaThemeToggle.IsChecked = false;
            nightThemeToggle.IsChecked = false;
            if (normalThemeToggle.IsChecked == false)
            {
                normalThemeToggle.IsChecked = true;
            }
            else
            {
                OfflineModel.Instance.ePubMode = ePubModes.Normal.Value;
                // The theme dictionary is loaded from this assembly through a component URI built
                // from AssemblyName. It replaces the window's merged dictionaries and is then
                // passed unchanged to ModeChangedEvent, so the reader can apply the same styles.
                ResourceDictionary res = (ResourceDictionary)Application.LoadComponent
                (new Uri(OfflineModel.Instance.AssemblyName + ";component/" + "Style/EPubToolbarStyle.xaml",
                UriKind.RelativeOrAbsolute));
                this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(res);
                if (ModeChangedEvent != null) ModeChangedEvent(res);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.COLORTHEMECHANGED);
                }
            }
        }
        /// <summary>
        /// Mirrors the Normal theme handler, with the night style dictionary. Here too ePubMode is
        /// set before the toggle check.
        /// </summary>
        private void night_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            OfflineModel.Instance.ePubMode = ePubModes.Night.Value;
            sepiaThemeToggle.IsChecked = false;
            normalThemeToggle.IsChecked = false;
            if (nightThemeToggle.IsChecked == false)
            {
                nightThemeToggle.IsChecked = true;
            }
            else
            {
                OfflineModel.Instance.ePubMode = ePubModes.Night.Value;
                ResourceDictionary res = (ResourceDictionary)Application.LoadComponent
                (new Uri(OfflineModel.Instance.AssemblyName + ";component/" + "Style/EPubToolbarNightStyle.xaml",
                UriKind.RelativeOrAbsolute));
                this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(res);
                if (ModeChangedEvent != null) ModeChangedEvent(res);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.COLORTHEMECHANGED);
                }
            }
        }
        /// <summary>
        /// Unlike the Normal and Night handlers, ePubMode is written only in the branch that
        /// actually loads the sepia styles.
        /// </summary>
        private void sepia_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            nightThemeToggle.IsChecked = false;
            normalThemeToggle.IsChecked = false;
            if (sepiaThemeToggle.IsChecked == false)
            {
                sepiaThemeToggle.IsChecked = true;
            }
            else
            {
                OfflineModel.Instance.ePubMode = ePubModes.Sepia.Value;

                ResourceDictionary res = (ResourceDictionary)Application.LoadComponent
                (new Uri(OfflineModel.Instance.AssemblyName + ";component/" + "Style/EPubToolbarSepiaStyle.xaml",
                UriKind.RelativeOrAbsolute));
                this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(res);
                if (ModeChangedEvent != null) ModeChangedEvent(res);
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.COLORTHEMECHANGED);
                }
            }
        }
        /// <summary>
        /// The index is incremented only from 0 to 7, so it tops out at 8. For example, 7 becomes
        /// 8, zoomin is raised and sizeIncrease is disabled. At 8 nothing changes and no event is
        /// raised, but the insight event below is still recorded.
        /// </summary>
        private void btn_ZoomIn_Clicked(object sender, RoutedEventArgs e)
        {
            if ((OfflineModel.Instance.ePubZoomIndex < 8) && (OfflineModel.Instance.ePubZoomIndex >= 0))
            {
                OfflineModel.Instance.ePubZoomIndex += 1;
                if (zoomClickedEvent != null)
                {
                    zoomClickedEvent(sender, e, "zoomin", zoomVal);
                }
            }
            if (OfflineModel.Instance.ePubZoomIndex < 8 && OfflineModel.Instance.ePubZoomIndex > 0)
            {
                sizeIncrease.IsEnabled = true;
                sizeDecrees.IsEnabled = true;
            }
            else if (OfflineModel.Instance.ePubZoomIndex >= 8)
            {
                sizeDecrees.IsEnabled = true;
                sizeIncrease.IsEnabled = false;
            }
            else if (OfflineModel.Instance.ePubZoomIndex <= 0)
            {
                sizeDecrees.IsEnabled = false;
                sizeIncrease.IsEnabled = true;
            }
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.FONTSIZEINCREASED);
            }
        }

        /// <summary>
        /// The index is decremented only from 1 to 8, so it bottoms out at 0. For example, 1
        /// becomes 0, zoomout is raised and sizeDecrees is disabled.
        /// </summary>
        private void btn_ZoomOut_Clicked(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.ePubZoomIndex <= 8 && OfflineModel.Instance.ePubZoomIndex > 0)
            {
                OfflineModel.Instance.ePubZoomIndex -= 1;
                if (zoomClickedEvent != null)
                {
                    zoomClickedEvent(sender, e, "zoomout", zoomVal);
                }
            }
            if (OfflineModel.Instance.ePubZoomIndex < 8 && OfflineModel.Instance.ePubZoomIndex > 0)
            {
                sizeIncrease.IsEnabled = true;
                sizeDecrees.IsEnabled = true;
            }
            else if (OfflineModel.Instance.ePubZoomIndex >= 8)
            {
                sizeDecrees.IsEnabled = true;
                sizeIncrease.IsEnabled = false;
            }
            else if (OfflineModel.Instance.ePubZoomIndex <= 0)
            {
                sizeDecrees.IsEnabled = false;
                sizeIncrease.IsEnabled = true;
            }
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.FONTSIZEDECREASED);
            }
        }

        /// <summary>
        /// A null or empty stored font paired with index 0 counts as the default font, so nothing
        /// is raised or recorded. Otherwise the selected item's DataContext string is sent to
        /// subscribers when it differs from the stored font. Exceptions thrown by subscribers are
        /// swallowed so they do not escape the selection change. The insight event is recorded
        /// whenever this branch runs, including when the item is null or the font is unchanged.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = fontList.SelectedItem as ComboBoxItem;
            if ((ReaderViewModel.Instance.font == null || ReaderViewModel.Instance.font == "") && fontList.SelectedIndex == 0)
            {
                //no need to change the font, same as previous
            }
            else
            {
                if (item != null)
                {
                    if (ReaderViewModel.Instance.font != item.DataContext.ToString())
                    {
                        if (fontChangedEvent != null)
                        {
                            try
                            {
                                fontChangedEvent(sender, e, item.DataContext.ToString());
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                {
                    CCRInsightCall(ScholarInsightType.FONTTYPECHANGE);
                }
            }
        }

        /// <summary>
        /// Flips ticker and then runs ticker_Click as if the check box had been clicked.
        /// ticker_Click does not read its arguments, so nulls are passed.
        /// </summary>
        private void scroll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ticker.IsChecked == true)
            {
                ticker.IsChecked = false;
            }
            else
            {
                ticker.IsChecked = true;
            }
            ticker_Click(null, null);
        }

        /// <summary>
        /// Forces scroll mode without touching ticker. It resets zoom to 0, so only the last branch
        /// below can match and sizeDecrees ends up disabled. It then clears the reading history and
        /// raises scrollClickedEvent.
        /// </summary>
        private void swipe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OfflineModel.Instance.epubSwipeMode = false;
            OfflineModel.Instance.ePubZoomIndex = 0;
            if (OfflineModel.Instance.ePubZoomIndex < 8 && OfflineModel.Instance.ePubZoomIndex > 0)
            {
                sizeIncrease.IsEnabled = true;
                sizeDecrees.IsEnabled = true;
            }
            else if (OfflineModel.Instance.ePubZoomIndex >= 8)
            {
                sizeDecrees.IsEnabled = true;
                sizeIncrease.IsEnabled = false;
            }
            else if (OfflineModel.Instance.ePubZoomIndex <= 0)
            {
                sizeDecrees.IsEnabled = false;
                sizeIncrease.IsEnabled = true;
            }
            if (scrollClickedEvent != null)
            {
                // The history is cleared only when there is a subscriber to rebuild the view.
                OfflineModel.Instance.epubHistory.Clear();
                scrollClickedEvent();
            }
        }

        /// <summary>
        /// Runs on every value change, including each step of a drag. The short cast drops the
        /// fraction, so 42.7 is stored as 42. The level is applied to the screen and saved for the
        /// current book, keyed by its site_id, dams_id and user_id.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Brightness brightness = new Brightness();
            OfflineModel.Instance.Epubbrightnesslevel = (short)brightness_slider.Value;
            Console.WriteLine("Slider change" + OfflineModel.Instance.Epubbrightnesslevel);
            brightness.SetBrightness((short)brightness_slider.Value);
            BooksDetailsCommand bookDetailLocalCommand = new BooksDetailsCommand();
            bookDetailLocalCommand.updateEpubBrightness(ReaderViewModel.Instance.Book.site_id.ToString(), ReaderViewModel.Instance.Book.dams_id, ReaderViewModel.Instance.Book.user_id, OfflineModel.Instance.Epubbrightnesslevel.ToString());
        }
        /// <summary>
        /// Escape only raises KeyDownEvent; closing or hiding the window is left to the subscriber.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (KeyDownEvent != null) KeyDownEvent();
            }
        }

        /// <summary>
        /// Unchecked selects swipe mode: the page offset and zoom are reset and swipeClickedEvent
        /// is raised. In that branch the zoom buttons are not refreshed. Checked selects scroll
        /// mode: zoom resets to 0, the buttons are refreshed and scrollClickedEvent is raised. In
        /// both modes the history is cleared just before the event, and only when someone is
        /// subscribed.
        /// </summary>
        private void ticker_Click(object sender, RoutedEventArgs e)
        {
            if (ticker.IsChecked == false)
            {
                OfflineModel.Instance.epubSwipeMode = true;
                // The page offset is reset only when entering swipe mode. The scroll branch leaves
                // it as it was.
                OfflineModel.Instance.EPubPageOffset = 0;
                OfflineModel.Instance.ePubZoomIndex = 0;
                if (swipeClickedEvent != null)
                {
                    OfflineModel.Instance.epubHistory.Clear();
                    swipeClickedEvent();
                }
            }
            else
            {
                OfflineModel.Instance.epubSwipeMode = false;
                OfflineModel.Instance.ePubZoomIndex = 0;
                if (OfflineModel.Instance.ePubZoomIndex < 8 && OfflineModel.Instance.ePubZoomIndex > 0)
                {
                    sizeIncrease.IsEnabled = true;
                    sizeDecrees.IsEnabled = true;
                }
                else if (OfflineModel.Instance.ePubZoomIndex >= 8)
                {
                    sizeDecrees.IsEnabled = true;
                    sizeIncrease.IsEnabled = false;
                }
                else if (OfflineModel.Instance.ePubZoomIndex <= 0)
                {
                    sizeDecrees.IsEnabled = false;
                    sizeIncrease.IsEnabled = true;
                }
                if (scrollClickedEvent != null)
                {
                    OfflineModel.Instance.epubHistory.Clear();
                    scrollClickedEvent();
                }
            }
            // The navigation insight event is recorded for both directions of the switch.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {
                CCRInsightCall(ScholarInsightType.NAVIGATION);
            }
        }

        /// <summary>
        /// Down on a closed list opens it and records the current selection. While the list is
        /// open, Up and Down move tempSelectionIndex, kept between 0 and 7, and Enter or Space
        /// commits it, which raises SelectionChanged, and closes the list. The event is not marked
        /// handled, so the ComboBox still receives each key after this bookkeeping.
        /// </summary>
        private void fontList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!fontList.IsDropDownOpen && e.Key == Key.Down)
            {
                tempSelectionIndex = fontList.SelectedIndex;
                fontList.IsDropDownOpen = true;
            }
            //for open pop up arrow key select descending and ascending
            else if (fontList.IsDropDownOpen)
            {
                if (e.Key == Key.Up)
                {
                    if (tempSelectionIndex > 0)
                    {
                        tempSelectionIndex--;
                    }
                }
                if (e.Key == Key.Down)
                {
                    if (tempSelectionIndex < 7)
                    {
                        tempSelectionIndex++;
                    }
                }
                // Select the item on Space or Enter
                if (e.Key == Key.Return || (e.Key == Key.Space))
                {
                    fontList.SelectedIndex = tempSelectionIndex;
                    fontList.IsDropDownOpen = false;
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// The keyboard handlers call the mouse handlers with null arguments, which those handlers
        /// never read. They do not toggle IsChecked first, so on an unchecked toggle the first
        /// press only checks it and a second press applies the setting.
        /// </summary>
        private void narrow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                narrow_MouseLeftButtonDown(null, null);
            }
        }
        private void Medium_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                Medium_MouseLeftButtonDown(null, null);
            }
        }
        private void wide_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                wide_MouseLeftButtonDown(null, null);
            }
        }
        private void normal_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                normal_MouseLeftButtonDown(null, null);
            }
        }

        private void sepia_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                sepia_MouseLeftButtonDown(null, null);
            }
        }
        private void night_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                night_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Keyboard counterpart of scroll_MouseLeftButtonDown: it flips ticker, then applies the
        /// new mode through ticker_Click.
        /// </summary>
        private void scroll_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || (e.Key == Key.Space))
            {
                if (ticker.IsChecked == true)
                {
                    ticker.IsChecked = false;
                }
                else
                {
                    ticker.IsChecked = true;
                }
                ticker_Click(null, null);
            }

        }

        /// <summary>
        /// The automation name is reset each time ticker gains keyboard focus, so the announced
        /// name follows the current state. Checked gets the swipe name and unchecked gets the
        /// scroll name.
        /// </summary>
        private void ticker_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ticker.IsChecked == true)
            {
                ticker.SetValue(AutomationProperties.NameProperty, "EpubReader_Settings_swipe");
            }
            else
            {
                ticker.SetValue(AutomationProperties.NameProperty, "EpubReader_Settings_scroll");
            }
        }

        /// <summary>
        /// The saved brightness applies only while this window is active. Deactivation puts the
        /// screen back to the default level.
        /// </summary>
        private void OnActivated(object sender, EventArgs e)
        {
            Brightness brightness = new Brightness();
            brightness.SetBrightness((short)OfflineModel.Instance.Epubbrightnesslevel);
        }
        private void OnDeactivated(object sender, EventArgs e)
        {
            Brightness brightness = new Brightness();
            brightness.SetBrightness((short)BrightnessLevel.DefaultBrigthtness.Value);
        }
        /// <summary>
        /// Builds an insight record from the open book in ReaderViewModel and hands it to
        /// ScholarInsightCommand.SetOfflineInsight. The publish date, institution and ISBN come
        /// from the BookArrColl entry whose dams_id string and site_id match that book. A matching
        /// entry and at least one account are required, or the member accesses below throw.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("Ixbetor CCR5 Event Call");
            ScholarInsightModel scholarInsightModel = new ScholarInsightModel();
            scholarInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            scholarInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
            scholarInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            scholarInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            scholarInsightModel.Event_type = scholarInsightType.Value;
            scholarInsightModel.EventTime = DateConversion.Instance.Millis;
            BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            // isbn starts empty, so the check always passes and the value comes from the matched
            // book's ISBN13.
            string isbn = "";
            if (isbn == "0" || string.IsNullOrEmpty(isbn))
                isbn = book.ISBN13.ToString();
            scholarInsightModel.Isbn = isbn;
            scholarInsightModel.TenantId = OfflineModel.Instance.TenantId;
            scholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            scholarInsightModel.PublishDate = book.published_date_str;
            scholarInsightModel.InstitutionId = book.institution_id;
            // The user type is taken from the first account only.
            scholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            scholarInsightModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            // The chapter and section titles are both filled with the book title.
            scholarInsightModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // The page number is 1-based, so a currPageIndex of 0 is sent as "1".
            scholarInsightModel.PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString();
            // MetricType is fixed, and only Event_type carries the setting that changed.
            scholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            scholarInsightModel.SearchKeyword = "";
            scholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            scholarInsightModel.SessionID = OfflineModel.Instance.SessionId;
            scholarInsightModel.ChapterCount = "0";

            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = scholarInsightModel;
            scholarInsightCommand.SetOfflineInsight(scholarInsightModel);
        }
    }
}

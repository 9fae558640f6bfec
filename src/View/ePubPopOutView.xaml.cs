/*
 * Hosts a BookPanel in its own window and, when the table of contents type is "adv", lays it out
 * beside a media view that fills the rest of the space. The constructor picks the layout and wires
 * the panel's events to handlers. Most of those handlers forward the events through this window's
 * own events: TOC clicks, panel actions, media picks, Escape and pop-in. Tab changes in the panel
 * switch the window between the wide TOC layout and a narrow one. UpdateOnModeChange reloads the
 * panel and recolors the media view when the reading mode changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using WinOfflineReader.Model;
using WinOfflineReader.Enum;
using WinOfflineReader.Utils;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for ePubPopOutView.xaml
    /// </summary>
    public partial class ePubPopOutView : Window, IComponentConnector
    {
        BookPanel bk;
        DropShadowEffect myDropShadowEffect;
        double popupWidth = 0;
        /// <summary>
        /// Read once when the window is created; bk_BookpanelTabEvent reads the main window size
        /// again on each call.
        /// </summary>
        double appWidth = Application.Current.MainWindow.ActualWidth;
        double appHeight = Application.Current.MainWindow.ActualHeight;
        public ePubPopOutView()
        {
            InitializeComponent();
            // Starting width for types other than "adv", narrower for fixed-layout books. The adv
            // branch below replaces it.
            if (EPUBModel.Instance.isFixLayout)
            {
                this.Width = 370;
            }
            else
            {
                this.Width = 470;
            }
            bk = new BookPanel();
            bk.HorizontalAlignment = HorizontalAlignment.Left;
            bk.loadToc();
            UpdateBsMediaViewBackground();

            // In the advanced TOC layout, the window is 50 pixels narrower and 90 shorter than the
            // main window. The panel sits in a fixed 390-pixel column with a one-pixel divider and
            // a visible vertical line. For example, a 1200x800 main window gives a 1150x710
            // popout.
            if (EPUBModel.Instance.tocType == "adv")
            {
                this.Width = appWidth - 50;
                this.Height = appHeight - 90;
                bk.Width = 390;
                bk.Height = this.Height;
                tocPanel.Width = new System.Windows.GridLength(bk.Width);
                bookpanelRow.Height = new System.Windows.GridLength(this.Height);
                popinBorder.Visibility = Visibility.Hidden;
                vLine.Visibility = Visibility.Visible;
                dvid.Width = new GridLength(1, GridUnitType.Pixel);
                bookpanelgrid.Children.Add(bk);
                Grid.SetColumn(bookpanelgrid, 0);
                // Reapplies a stored tab state so the window reopens with the same layout.
                if (EPUBModel.Instance.ePubPopOutState != "")
                {
                    bk_BookpanelTabEvent(EPUBModel.Instance.ePubPopOutState);
                }
                // Removing before adding keeps exactly one subscription of each handler.
                bk.BookpanelTabEvent -= new BookPanel.BookpanelTabEventHandler(bk_BookpanelTabEvent);
                bk.BookpanelTabEvent += new BookPanel.BookpanelTabEventHandler(bk_BookpanelTabEvent);
                avdMediaView.EnhAncillaryEvent += new BSMediaView.enhAncillaryEventHandler(avdMediaView_EnhAncillaryEvent);
                myDropShadowEffect = new DropShadowEffect();
                myDropShadowEffect.Color = (Color)ColorConverter.ConvertFromString("#FFD3D1D1");
                myDropShadowEffect.BlurRadius = 8;
                myDropShadowEffect.Opacity = 0.8;
                myDropShadowEffect.ShadowDepth = 2;
                popupBorder.Effect = myDropShadowEffect;
            }
            else
            {
                // Other TOC types get a fixed 510-pixel panel row with the pop-in border shown and
                // the divider and media columns collapsed to zero width.
                popinBorder.Visibility = Visibility.Visible;
                vLine.Visibility = Visibility.Hidden;
                bookpanelRow.Height = new System.Windows.GridLength(510);
                bookpanelgrid.Children.Add(bk);
                popupBorder.Margin = new Thickness(0, 10, 0, 0);
                dvid.Width = new GridLength(0,GridUnitType.Pixel);
                avdMediaColumn.Width = new GridLength(0, GridUnitType.Pixel);
            }
            Console.WriteLine("avdMediaColumn.Width :: "+ avdMediaColumn.Width.ToString());
            // Hides the panel's own pop-out control inside this window.
            bk.popoutgrid.Visibility = Visibility.Hidden;
            bk.BookpanelEvent -= bookPanel_BookpanelEvent;
            bk.BookpanelEvent += new BookPanel.BookpanelEventHandler(bookPanel_BookpanelEvent);
            bk.TOCClickedEvent -= new BookPanel.TOCClicked(tocClickedEvent);
            bk.TOCClickedEvent += new BookPanel.TOCClicked(tocClickedEvent);
            // Clearing first leaves the window with only the dictionary returned by
            // ePubResourceChecking.
            this.Resources.MergedDictionaries.Clear();
            ResourceDictionary resDict = new ResourceDictionary();
            resDict = ePubResourceChecking.Instance.getResource();
            this.Resources.MergedDictionaries.Add(resDict);
            this.KeyDown += new KeyEventHandler(ePubPopOutView_KeyDown);

        }

        private void bk_BookpanelTabEvent(string action)
        {
            double appWidth = Application.Current.MainWindow.ActualWidth;
            double appHeight = Application.Current.MainWindow.ActualHeight;

            // Only the TOC tab in adv mode gets the wide layout, with the media column at 80 star.
            // Any other tab or TOC type gets the narrow 470-pixel layout with the media column
            // collapsed.
            if (EPUBModel.Instance.tocType == "adv" && action == "TOC")
            {
                this.Width = appWidth - 50; 
                this.Height = appHeight - 90;
                bk.Width = 390;
                bk.Height = this.Height;
                tocPanel.Width = new System.Windows.GridLength(bk.Width);
                bookpanelRow.Height = new System.Windows.GridLength(this.Height);
                popinBorder.Visibility = Visibility.Hidden;
                avdMediaColumn.Width = new GridLength(80, GridUnitType.Star);
                dvid.Width = new GridLength(1, GridUnitType.Pixel);
                vLine.Visibility = Visibility.Visible;
                Grid.SetColumn(bookpanelgrid, 0);
            }
            else
            {
                this.Width = 470;
                // The pop-in border becomes visible only for types other than "adv" and only while
                // it is Collapsed; in every other case it is hidden.
                if (EPUBModel.Instance.tocType != "adv" && popinBorder.Visibility == System.Windows.Visibility.Collapsed)
                {
                    popinBorder.Visibility = Visibility.Visible;
                }
                else
                {
                    popinBorder.Visibility = Visibility.Hidden;

                }
                popupBorder.Margin = new Thickness(0, 10, 0, 0);
                dvid.Width = new GridLength(0, GridUnitType.Pixel);
                vLine.Visibility = Visibility.Hidden;
                // The column width is reset only while the media column actually takes up space.
                if (avdMediaColumn.ActualWidth > 0)
                    avdMediaColumn.Width = new GridLength(0);
                bk.Width = this.Width;
                bookpanelRow.Height = new System.Windows.GridLength(this.Height);
                tocPanel.Width = new System.Windows.GridLength(bk.Width);
            }
            // A new drop shadow is built on every tab change and applied in both layouts.
            myDropShadowEffect = new DropShadowEffect();
            myDropShadowEffect.Color = (Color)ColorConverter.ConvertFromString("#FFD3D1D1");
            myDropShadowEffect.BlurRadius = 8;
            myDropShadowEffect.Opacity = 0.8;
            myDropShadowEffect.ShadowDepth = 2;
            popupBorder.Effect = myDropShadowEffect;
        }

        /// <summary>
        /// Passes the media view's thumb model straight through to this window's subscribers.
        /// </summary>
        private void avdMediaView_EnhAncillaryEvent(EnhancedThumbModel val)
        {
            if (EnhAncillaryEvent != null)
                EnhAncillaryEvent(val);
        }

        public delegate void KeyDownEventHandler();
        public event KeyDownEventHandler KeyDownEvent;

        void ePubPopOutView_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is forwarded, as KeyDownEvent with no arguments.
            if (e.Key == Key.Escape)
            {
                if (KeyDownEvent != null)
                    KeyDownEvent();
            }
        }
        public delegate void tocClicked(object sender, RoutedPropertyChangedEventArgs<Object> e, string action);
        public event tocClicked TOCClickedEvent;

        public delegate void enhAncillaryEventHandler(EnhancedThumbModel val);
        public event enhAncillaryEventHandler EnhAncillaryEvent;

        /// <summary>
        /// Runs for every TOC tree selection. When TOCinitialized is set, the selection came from
        /// code, so the flag is cleared and nothing is forwarded.
        /// </summary>
        private void tocClickedEvent(object sender, RoutedPropertyChangedEventArgs<Object> e, string action)
        {
            if (EPUBModel.Instance.tocType == "adv")
            {
                // In adv mode, a click is forwarded only when tocAdvButtonClick is set, and the
                // window then closes. Otherwise the media view's mediaCategory is called instead.
                if (EPUBModel.Instance.tocAdvButtonClick)
                {
                    if (!bk.tocView.TOCinitialized)
                    {
                        if (TOCClickedEvent != null)
                        {
                            TOCClickedEvent(sender, e, action);
                            this.Close();
                        }
                    }
                    else
                    {
                        bk.tocView.TOCinitialized = false;
                    }
                }
                else
                {
                    avdMediaView.mediaCategory();
                }

            }
            else
            {
                // Outside adv mode, the click is forwarded but the window stays open.
                if (!bk.tocView.TOCinitialized)
                {
                    if (TOCClickedEvent != null)
                        TOCClickedEvent(sender, e, action);
                }
                else
                {
                    bk.tocView.TOCinitialized = false;
                }
            }

            
        }

        public delegate void popinBookpanelEventHandler(object sender, EventArgs e, string action);
        public event popinBookpanelEventHandler popinBookpanelEvent;

        private void bookPanel_BookpanelEvent(object sender, EventArgs e, string action)
        {
            if(popinBookpanelEvent != null)
                popinBookpanelEvent(sender, e, action);
        }

        public delegate void popInClicked();
        public event popInClicked popInClickedEvent;

        private void imgPopin_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("imgPopin");
            // Nothing changes unless a subscriber is attached. Before the event is raised, the
            // book is marked as popped in, and in swipe mode a Wide margin is reduced to Medium.
            if (popInClickedEvent != null)
            {
                OfflineModel.Instance.isPopIn = true;
                if(OfflineModel.Instance.epubSwipeMode && OfflineModel.Instance.ePubMarginMode == ePubMarginModes.Wide.Value) OfflineModel.Instance.epubMargin = ePubMargin.Medium.Value;
                popInClickedEvent();
            }
        }
        internal void resizeMediaView()
        {
        }
        public void SetFocus()
        {
            // Moves keyboard focus into the TOC tree unless the tree already has it.
            if (!bk.tocView.TOC_Tree.IsFocused)
            {
                bk.tocView.TOC_Tree.Focus();
            }
        }
        internal void UpdateOnModeChange()
        {
            // Reloads the panel's TOC and applies the mode before the tree selection below is
            // restored.
            bk.loadToc();
            bk.ModeChange(null);
            // Armed around the code's own selection, so tocClickedEvent consumes it without
            // navigating.
            bk.tocView.TOCinitialized = true;
            bk.tocView.setSelectNode();
            bk.tocView.TOCinitialized = false;
            UpdateBsMediaViewBackground();
        }
        private void UpdateBsMediaViewBackground()
        {
            // Sets the media view background and thumbnail text color for the Sepia, Night and
            // Normal modes; any other mode keeps the current colors.
            if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                avdMediaView.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9eccf"));
                avdMediaView.mediaThumbView.Foreground = Brushes.Brown;
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                avdMediaView.Background = Brushes.Black;
                avdMediaView.mediaThumbView.Foreground = Brushes.White;
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                avdMediaView.Background = Brushes.White;
                avdMediaView.mediaThumbView.Foreground = Brushes.Black;
            }
        }
    }

}

/*
 * A WPF user control that serves as a pop-up with note, highlight and copy parts. On construction
 * it shows or collapses these parts and two separators according to feature flags on
 * OfflineModel.Instance. It forwards mouse clicks to three public events for its host to handle.
 * Its layout switches between a default column and an edit column, either through CurrentView or
 * through editHighlightWindow, which also marks one of six swatch images as selected by swapping
 * its image from a Nor file to a Sel file. Every image URI is a pack URI built from
 * OfflineModel.Instance.AssemblyName, so it resolves to that assembly's Images folder.
 */
namespace WinOfflineReader.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using WinOfflineReader.Model;

    /// <summary>
    /// Interaction logic for promtAutoHighlight.xaml
    /// </summary>
    public partial class PromtAutoHighlight : UserControl
    {
        /// <summary>
        /// Three separate delegate types share the same (object, EventArgs) shape; subscribers
        /// receive the sender and the MouseButtonEventArgs of the original mouse event, typed as
        /// EventArgs.
        /// </summary>
        public delegate void ClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by Clicked when at least one handler is attached.
        /// </summary>
        public event ClickedEventHandler PopupClickedEvent;

        public delegate void EditClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by color1_MouseLeftButtonDown; after its handlers return, the swatch images are
        /// reset to their unselected files.
        /// </summary>
        public event EditClickedEventHandler EditPopupClickedEvent;

        public delegate void DeleteClickedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by Image_MouseLeftButtonDown.
        /// </summary>
        public event DeleteClickedEventHandler DeletePopupClickedEvent;

        public PromtAutoHighlight()
        {
            // InitializeComponent must run first so the named elements from the XAML exist before
            // their Visibility is set.
            InitializeComponent();
            // The flags are read only here, so changing them on OfflineModel.Instance later does
            // not update a control that already exists.
            if (OfflineModel.Instance.noteFeautureEnabled)
            {
                Note.Visibility = Visibility.Visible;

            }
            else
            {
                // Collapsed rather than Hidden, so a disabled part takes no layout space.
                Note.Visibility = Visibility.Collapsed;
            }
            if (OfflineModel.Instance.highlightFeautureEnabled)
            {
                Highlight.Visibility = Visibility.Visible;

            }
            else
            {
                Highlight.Visibility = Visibility.Collapsed;
            }

            if (OfflineModel.Instance.copyFeautureEnabled)
            {
                Copy.Visibility = Visibility.Visible;

            }
            else
            {
                Copy.Visibility = Visibility.Collapsed;
            }

            // HLine is shown only when both the note and highlight parts are shown.
            if (OfflineModel.Instance.noteFeautureEnabled && OfflineModel.Instance.highlightFeautureEnabled)
            {
                HLine.Visibility = Visibility.Visible;

            }
            else
            {
                HLine.Visibility = Visibility.Collapsed;
            }
            // CLine depends on copy and highlight; with note and copy enabled and highlight
            // disabled, neither separator appears.
            if (OfflineModel.Instance.copyFeautureEnabled && OfflineModel.Instance.highlightFeautureEnabled)
            {
                CLine.Visibility = Visibility.Visible;

            }
            else
            {
                CLine.Visibility = Visibility.Collapsed;
            }
        }

        public bool ButtonVisibility
        {
            get
            {
                // Returns false regardless of any state of the control.
                return false;
            }
        }
        /// <summary>
        /// Backing field for CurrentView; null until the setter first runs.
        /// </summary>
        private string currentView;
        public string CurrentView
        {
            get
            {
                return currentView;
            }
            set
            {
                currentView = value;
                // Only the exact, case-sensitive string "EditHighlightView" opens the edit column;
                // any other value, including null, restores the default column.
                if (currentView == "EditHighlightView")
                {
                    // The 2-star column takes the star share of the width while the zero-width
                    // column hides its content, so only one of the two views is visible at a time.
                    editableView.Width = new GridLength(2, GridUnitType.Star);
                    defaultview.Width = new GridLength(0);
                }
                else
                {
                    editableView.Width = new GridLength(0);
                    defaultview.Width = new GridLength(2, GridUnitType.Star);
                }
            }

        }

        /// <summary>
        /// Opens the edit column the same way CurrentView does, but leaves currentView unchanged,
        /// then marks the swatch that matches color as selected.
        /// </summary>
        public void editHighlightWindow(string color)
        {
            editableView.Width = new GridLength(2, GridUnitType.Star);
            defaultview.Width = new GridLength(0);
            // ToLower makes the match case-insensitive: "#78B4F3" becomes "#78b4f3", so color2
            // gets imgHighlightSel101.png and the other five images get their Nor files. A value
            // matching no case leaves every image as it was, and a null color throws a
            // NullReferenceException after the columns have already switched.
            switch (color.ToLower())
            {
                case "#dfbdf9":
                    // Each case assigns all six images, so whatever was selected before is
                    // replaced. The file number stays fixed per image, 100 for color1 through 105
                    // for underLine, and only the Nor or Sel part changes.
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
                    break;
                case "#78b4f3":
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
                    break;
                case "#91ec88":
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
                    break;
                case "#ffff55":
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
                    break;
                case "#ff0000":
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
                    break;
                // This case is matched by the word "underline" rather than a colour code and
                // selects the underLine image.
                case "underline":
                    color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
                    color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
                    color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
                    color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
                    color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
                    underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightSel105.png"));
                    break;
            }
        }

        /// <summary>
        /// If no handler is attached, nothing happens, and the swatch images are not reset either.
        /// </summary>
        private void color1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EditPopupClickedEvent != null)
            {
                EditPopupClickedEvent(sender, e);
                // Runs after the handlers return, so any image a handler sets on the swatches is
                // overwritten here.
                clearSelection();
            }
        }

        /// <summary>
        /// Gives all six images their Nor files so that no swatch appears selected; a new
        /// BitmapImage is created for each image on every call.
        /// </summary>
        private void clearSelection()
        {
            color1.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor100.png"));
            color2.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor101.png"));
            color3.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor102.png"));
            color4.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor103.png"));
            color5.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor104.png"));
            underLine.Source = new BitmapImage(new Uri("pack://application:,,,/" + OfflineModel.Instance.AssemblyName + ";component/Images/imgHighlightNor105.png"));
        }
        /// <summary>
        /// Forwards the click to DeletePopupClickedEvent; unlike the edit path, it leaves the
        /// images untouched.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DeletePopupClickedEvent != null)
            {
                DeletePopupClickedEvent(sender, e);
            }
        }
        /// <summary>
        /// Forwards the click to PopupClickedEvent; the null check skips raising an event that has
        /// no subscribers, which would otherwise throw.
        /// </summary>
        private void Clicked(object sender, MouseButtonEventArgs e)
        {
            if (PopupClickedEvent != null)
            {
                PopupClickedEvent(sender, e);
            }
        }


    }
}

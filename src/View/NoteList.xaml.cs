/*
 * Shows the current book's notes, meaning the entries whose type is "N" in the shared highlight
 * collection, as a list the user can filter by search text and by highlight colour and sort by id
 * or page. loadNoteList and NoteSearch run the same query, fill the noteData collection, stripe
 * the rows for the current reading mode and rebind the list. loadNoteList runs whenever the
 * highlight view model reports "EpubHighlightChange", and NoteSearch runs when the search text,
 * the colour images or the sort box change. NoteSearch clears the existing noteData, so
 * loadNoteList must have run at least once before it. Button clicks inside a row select that row
 * and raise NoteClickedEvent with the button's name, and for one publisher branding they also
 * record an insight event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for EpubNoteList.xaml
    /// </summary>
    public partial class NoteList : UserControl
    {
        /// <summary>
        /// Wires the control to the shared highlight view model and applies its initial styling and
        /// privacy visibility.
        /// </summary>
        public NoteList()
        {
            InitializeComponent();
            // From here on, every "EpubHighlightChange" notification from the view model rebuilds
            // the list through loadNoteList.
            SaveHighlightViewModel.Instance.PropertyChanged += Instance_PropertyChanged;
           // The "all notes" header starts in the same active colour that the header click
           // handlers give to the selected header.
           NoteAll.Foreground = new SolidColorBrush ((Color)ColorConverter.ConvertFromString ("#0F5DD5"));
            var res = ePubResourceChecking.Instance.getResource();
            // The control keeps exactly one merged dictionary, and modeChange replaces it the same
            // way when the reading mode changes.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(res);

                // The privacy element's visibility is read once, at construction, so a later
                // change to privacyEnabled is not reflected here.
                if (OfflineModel.Instance.privacyEnabled)
                    NotePrivacy.Visibility = Visibility.Visible;
                else
                    NotePrivacy.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Any property name other than "EpubHighlightChange" is ignored.
        /// </summary>
        void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EpubHighlightChange")
            {
                loadNoteList();
            }
        }

        /// <summary>
        /// Rebuilds the list synchronously on the application dispatcher, so it can be called from
        /// a thread other than the UI thread and returns only after the list has been rebound.
        /// </summary>
        public void loadNoteList()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(
            () =>
            {
                // A fresh collection is made on every call, and NoteSearch later clears and
                // replaces this same field.
                noteData = new System.Collections.ObjectModel.ObservableCollection<EpubHighlightModel>();
                var q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                        where x.type.Equals("N")
                        select x;
                // Search text is trimmed and lowercased, then matched against both the highlighted
                // text and the note text, so either one can match: "  Cell " becomes "cell" and
                // matches a note whose highlightText is "Cell biology". Empty search text matches
                // every note, because IndexOf of an empty string returns 0. The | and & operators
                // evaluate every operand, so both text fields and highlight_color are read and
                // lowercased for each note and must be non-null. "nocolor" means no colour filter;
                // otherwise highlight_color must equal color_code, ignoring case.
                if (color_code == "nocolor")
                    q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                        where ((x.highlightText.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase)>=0 | x.noteDescription.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0)&x.type.Equals ("N"))
                        select x;
                else
                    q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                        where ((x.highlightText.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0 | x.noteDescription.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0) & x.type.Equals("N")&x.highlight_color.ToLower ().Equals (color_code.ToLower()))
                        select x;
                // Sort index 0 puts the highest highlightId first, and any other index sorts by
                // ascending pageNum. The query is deferred, so the search box text is read when
                // the foreach below enumerates it.
                if (NoteSort.SelectedIndex == 0)
                    q = from c in q
                        orderby c.highlightId descending
                        select c;
                else
                    q = from c in q
                        orderby c.pageNum
                        select c;

                foreach (EpubHighlightModel x in q)
                {
                    noteData.Add(x);
                }
                // The empty-state element depends on noteFeautureEnabled: CP_NO_N when it is off,
                // NoEpubNoteResult when it is on. Only the matching element is updated.
                if (!OfflineModel.Instance.noteFeautureEnabled)
                {
                    CP_NO_N.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    NoEpubNoteResult.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                }

                // Stripes rows by their position after sorting: indexes 0, 2, 4… get the darker
                // shade of the current mode and odd indexes the lighter one. For example, three
                // notes in Normal mode give rows 0 and 2 "#E8E8E8" and row 1 White. The brush is
                // stored on the model object shared with SavehighlightArrColl. If the mode matches
                // none of the three values, a row keeps whatever brush it had before.
                for (int i = 0; i < noteData.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        Console.WriteLine(OfflineModel.Instance.ePubMode);
                        if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                            noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                        else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                            noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9E0A7"));
                        else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                            noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1A1A"));
                    }
                    else
                    {
                        if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                            noteData[i].backColor = System.Windows.Media.Brushes.White;
                        else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                            noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9ECCF"));
                        else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                            noteData[i].backColor = System.Windows.Media.Brushes.Black;
                    }

                }

                // Clearing and then reassigning the DataContext rebinds the list to the new
                // collection, so the rows are regenerated with the brushes just assigned.
                ntListBox.DataContext = null;
                ntListBox.DataContext = noteData;
            }
            )
        );
        }

        /// <summary>
        /// Loads the search style dictionary for the current reading mode from the assembly named
        /// by AssemblyName and makes it the only merged dictionary. Rows and header colours are not
        /// touched, so the row stripes change only on the next loadNoteList or NoteSearch.
        /// </summary>
        public void modeChange()
        {
            ResourceDictionary dict = null;
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                dict = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                dict = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchSepiaStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                dict = (ResourceDictionary)Application.LoadComponent(new Uri(OfflineModel.Instance.AssemblyName + ";component/Style/ePubSearchNightStyle.xaml", UriKind.RelativeOrAbsolute));
            }
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// The extra action argument carries the Name of the button that was clicked inside a row.
        /// </summary>
        public delegate void NoteClickedEventHandler(object sender, EventArgs e, string action);
        public event NoteClickedEventHandler NoteClickedEvent;
        /// <summary>
        /// Holds the sender of the last SelectionChanged, which is the list control itself rather
        /// than the selected note, and is passed as the sender of NoteClickedEvent.
        /// </summary>
        private object listSelectedObj;
        /// <summary>
        /// Either "nocolor" for no colour filter, or the Tag of the colour image clicked last.
        /// </summary>
        private string color_code = "nocolor";
        /// <summary>
        /// Stays null until loadNoteList runs, and is then replaced by a new collection on every
        /// refresh.
        /// </summary>
        private ObservableCollection<EpubHighlightModel> noteData;
        private void ntListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listSelectedObj = sender;
        }

        /// <summary>
        /// Selects the row that holds the clicked button before raising NoteClickedEvent, so the
        /// row the button belongs to is the list's selection when subscribers handle the click.
        /// </summary>
        private void Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            DependencyObject parentTreeItem = findParentTreeItem(button, typeof(ListViewItem));
            // A button with no ListViewItem ancestor still raises the event, just without changing
            // the selection.
            if (parentTreeItem != null)
            {
                ListViewItem item = parentTreeItem as ListViewItem;
                item.IsSelected = true;
            }
            if (NoteClickedEvent != null)
            {
                // The branding check and the insight recording below run only when something has
                // subscribed to NoteClickedEvent.
                NoteClickedEvent(listSelectedObj, e, button.Name);

                    // Insight events are recorded only when the publisher branding equals this
                    // resource string.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
                    {
                        // A button with an empty name or named "gotoPage" counts as opening the
                        // note. Any other button name is recorded as a note deletion.
                        if (button.Name == "" || button.Name == "gotoPage")
						{
							NoteItemInsightCall();
						}
						else
						{
							NoteDeleteInsightCall();
						}						
                    }
            }
        }

          
        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first ancestor whose
        /// runtime type name equals ParentType.Name. It compares names only, so a class derived
        /// from ListViewItem would not match. It returns null when it reaches the root.
        /// </summary>
        private DependencyObject findParentTreeItem(DependencyObject CurrentControl, Type ParentType)
        {
            bool Found = true;
            while (Found)
            {
                DependencyObject tmpControl = VisualTreeHelper.GetParent(CurrentControl);
                // Only the short type name is compared, so types with the same name in different
                // namespaces would also match.
                string ControlName = ParentType.Name;
                if (tmpControl == null)
                {
                    System.Diagnostics.Debugger.Break();
                    Found = false;
                }
                else
                {
                    if (tmpControl.GetType().Name == ControlName)
                    {
                        return tmpControl;
                    }
                    else
                        CurrentControl = tmpControl;
                }
            }
            return null;
        }

        /// <summary>
        /// The three header handlers only recolour the headers: the clicked header gets the active
        /// colour and the other two get the current mode's inactive colour. None of them refilters
        /// or reloads the list.
        /// </summary>
        private void MyNotes_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode ==ePubModes.Normal.Value )
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }

            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value )
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Same pattern as MyNotes_MouseLeftButtonDown, with "all notes" as the active header.
        /// </summary>
        private void NoteAll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
            }
        }

        /// <summary>
        /// Same pattern, with public notes as the active header.
        /// </summary>
        private void PublicNotes_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cc5b23"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
            else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
            {
                NoteAll.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                MyNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
                PublicNotes.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            }
        }

        /// <summary>
        /// Refilters on every text change, so each keystroke reruns the whole query over
        /// SavehighlightArrColl.
        /// </summary>
        private void SearchNote_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoteSearch();
        }

        /// <summary>
        /// Each colour image handler shows the "Sel" image for the clicked colour and the "Nor"
        /// image for the other six, then stores that image's Tag as the colour filter. The Tags are
        /// set in XAML: "nocolor" for N0 and the stored highlight_color for N1 to N6.
        /// </summary>
        private void N0_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            // The Tag is compared case-insensitively with each note's highlight_color, so
            // "#ffff55" matches "#FFFF55".
            color_code = N0.Tag.ToString();
            NoteSearch();
        }

        private void N1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            color_code = N1.Tag.ToString();
            NoteSearch();
        }

        private void N2_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            color_code = N2.Tag.ToString();
            NoteSearch();
        }

        private void N3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            color_code = N3.Tag.ToString();
            NoteSearch();
        }

        private void N4_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            color_code = N4.Tag.ToString();
            NoteSearch();
        }

        private void N5_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor105.png"));
            color_code = N5.Tag.ToString();
            NoteSearch();
        }

        private void N6_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            N0.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor107.png"));
            N1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor100.png"));
            N2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor101.png"));
            N3.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor102.png"));
            N4.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor103.png"));
            N5.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightNor104.png"));
            N6.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/imgHighlightSel105.png"));
            color_code = N6.Tag.ToString();
            NoteSearch();
        }

        /// <summary>
        /// The IsLoaded check stops filtering while the control is still loading, for example when
        /// the combo box gets its initial selection.
        /// </summary>
        private void NoteSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            NoteSearch();
        }

        /// <summary>
        /// Runs the same query, striping and rebinding as loadNoteList, but directly on the calling
        /// thread, which for these handlers is the UI thread. noteData must already be set, because
        /// it is cleared before being replaced.
        /// </summary>
        private void NoteSearch()
        {
            // Clearing the old collection first empties the list it is still bound to before the
            // new collection takes its place.
            noteData.Clear();
            noteData = new System.Collections.ObjectModel.ObservableCollection<EpubHighlightModel>();
            var q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                    where x.type.Equals("N")
                    select x;
            if (color_code == "nocolor")
                q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                    where ((x.highlightText.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase)>=0 | x.noteDescription.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0)&x.type.Equals ("N"))
                    select x;
            else
                q = from x in SaveHighlightViewModel.Instance.SavehighlightArrColl
                    where ((x.highlightText.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0 | x.noteDescription.ToLower().IndexOf(SearchNote.Text.Trim().ToLower(), StringComparison.OrdinalIgnoreCase) >= 0) & x.type.Equals("N")&x.highlight_color.ToLower ().Equals (color_code.ToLower()))
                    select x;
            if (NoteSort.SelectedIndex == 0)
                q = from c in q
                    orderby c.highlightId descending
                    select c;
            else
                q = from c in q
                    orderby c.pageNum
                    select c;
                
            // Enumerating q here runs the deferred query, so the current SearchNote text,
            // color_code and sort index are all applied at this point.
            foreach (EpubHighlightModel x in q)
                noteData.Add(x);
            if (!OfflineModel.Instance.noteFeautureEnabled)
            {
                CP_NO_N.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                NoEpubNoteResult.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }

            // Uses the same striping as in loadNoteList: even positions get the darker shade of
            // the mode, odd positions the lighter one.
            for (int i = 0; i < noteData.Count;i++ )
            {
                if (i % 2 == 0)
                {
                    Console.WriteLine(OfflineModel.Instance.ePubMode);
                    if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                        noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E8E8E8"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                        noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9E0A7"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                        noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1A1A1A"));
                }
                else
                {
                    if (OfflineModel.Instance.ePubMode == ePubModes.Normal.Value)
                        noteData[i].backColor = System.Windows.Media.Brushes.White;
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Sepia.Value)
                        noteData[i].backColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9ECCF"));
                    else if (OfflineModel.Instance.ePubMode == ePubModes.Night.Value)
                        noteData[i].backColor = System.Windows.Media.Brushes.Black;
                }

            }

            // Rebinding to the new collection regenerates the rows with the brushes assigned
            // above.
            ntListBox.DataContext = null;
            ntListBox.DataContext = noteData;
            if (!OfflineModel.Instance.noteFeautureEnabled)
            {
                CP_NO_N.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                NoEpubNoteResult.Visibility = noteData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Relies on the row template's layout: the description Grid sits in a StackPanel whose
        /// second child is a Grid holding two link elements, and the first child of the description
        /// Grid is the TextBlock to measure. A text taller than 50 units shows the first link, for
        /// example 60 shows it and 40 hides both links. The second link is always collapsed here.
        /// </summary>
        private void desc_grid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid descGrid = sender as Grid;
            StackPanel parentPanel = descGrid.Parent as StackPanel;
            Grid linkGrid = parentPanel.Children[1] as Grid;
            TextBlock tb = (TextBlock)descGrid.Children[0];
            // The height is ActualHeight as it stands when Loaded fires for this grid.
            if (tb.ActualHeight > 50)
            {
                linkGrid.Children[0].Visibility = Visibility.Visible;
                linkGrid.Children[1].Visibility = Visibility.Collapsed;
            }
            else
            {
                linkGrid.Children[0].Visibility = Visibility.Collapsed;
                linkGrid.Children[1].Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Moves one line per wheel event, whatever the size of Delta: +120 gives one LineUp and
        /// -240 gives one LineDown. A Delta of 0 falls into the LineDown branch.
        /// </summary>
        private void noteScroll_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The vertical scroll bar is made visible at the first wheel use and is not hidden
            // again here.
            noteScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }
            // Marking the event handled stops the ScrollViewer's own wheel scrolling, so each
            // wheel event moves the content only once.
            e.Handled = true;
        }
        /// <summary>
        /// Focus for TextBox
        /// </summary>
        private void SearchNotes_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The watermark is hidden on focus whatever the box contains.
            TxtWaterMark.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Textbox lost focus then watermark will Appear.
        /// </summary>
        private void SearchNotes_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text also brings the watermark back. The search treats it as empty
            // anyway, because the query trims the text.
            if (string.IsNullOrWhiteSpace(SearchNote.Text))
            {
                TxtWaterMark.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds a note-deletion insight record for the book open in the reader and hands it to
        /// ScholarInsightCommand.SetOfflineInsight. The current book must have an entry in
        /// BookArrColl with the same dams_id (compared as a string) and site_id, because ISBN,
        /// publish date and institution come from that entry. At least one account must exist,
        /// because the user type is read from Accounts[0].
        /// </summary>
        private void NoteDeleteInsightCall()
        {
            var currentBook = ReaderViewModel.Instance.Book;
            // FirstOrDefault returns null when no shelf entry matches, and shelfBook is
            // dereferenced below without a check.
            BSBookModel shelfBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            ScholarInsightModel insight = new ScholarInsightModel
            {
                DamsId = currentBook.dams_id,
                UserId = currentBook.user_id,
                SiteId = currentBook.site_id,
                FileFormat = currentBook.fileformat,
                Event_type = ScholarInsightType.NOTEDELETE.Value,
                EventTime = DateConversion.Instance.Millis,
                Isbn = shelfBook.ISBN13.ToString(),
                TenantId = OfflineModel.Instance.TenantId,
                Insight_SiteId = OfflineModel.Instance.pub_SiteId,
                PublishDate = shelfBook.published_date_str,
                InstitutionId = shelfBook.institution_id,
                UserType = BookShelfViewModel.Instance.Accounts[0].usertype,
                ChapterTitle = currentBook.title,
                SectitonTitle = currentBook.title,
                PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString(),
                MetricType = ScholarInsightType.ITEMREQUEST.Value,
                SearchKeyword = "",
                AppUUID = ReaderViewModel.Instance.encryptKey,
                SessionID = OfflineModel.Instance.SessionId,
                ChapterCount = "0"
            };
            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = insight;
            command.SetOfflineInsight(insight);
        }

        /// <summary>
        /// Builds the same record as NoteDeleteInsightCall except that Event_type is NOTEITEMCLICK,
        /// so both event kinds carry identical fields and share the same preconditions on the shelf
        /// entry and accounts.
        /// </summary>
        private void NoteItemInsightCall()
        {
            var currentBook = ReaderViewModel.Instance.Book;
            // Looks up the shelf entry with the same dams_id and site_id match as the deletion
            // record.
            BSBookModel shelfBook = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            ScholarInsightModel insight = new ScholarInsightModel
            {
                DamsId = currentBook.dams_id,
                UserId = currentBook.user_id,
                SiteId = currentBook.site_id,
                FileFormat = currentBook.fileformat,
                Event_type = ScholarInsightType.NOTEITEMCLICK.Value,
                EventTime = DateConversion.Instance.Millis,
                Isbn = shelfBook.ISBN13.ToString(),
                TenantId = OfflineModel.Instance.TenantId,
                Insight_SiteId = OfflineModel.Instance.pub_SiteId,
                PublishDate = shelfBook.published_date_str,
                InstitutionId = shelfBook.institution_id,
                UserType = BookShelfViewModel.Instance.Accounts[0].usertype,
                ChapterTitle = currentBook.title,
                SectitonTitle = currentBook.title,
                PageNumber = (ReaderViewModel.Instance.currPageIndex + 1).ToString(),
                MetricType = ScholarInsightType.ITEMREQUEST.Value,
                SearchKeyword = "",
                AppUUID = ReaderViewModel.Instance.encryptKey,
                SessionID = OfflineModel.Instance.SessionId,
                ChapterCount = "0"
            };
            ScholarInsightCommand command = new ScholarInsightCommand();
            command.DataModel = insight;
            command.SetOfflineInsight(insight);
        }
    }
}

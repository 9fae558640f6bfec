/*
 * Handles the reader's selection popup and its note and highlight-colour pickers on the PDF
 * viewer, which is always taken as the first child of PDFGrid. A highlight click creates an
 * annotation from the selection, stores it in the shared fields annot and annotid, and sets
 * annotEdit. The colour handlers h1 to h6 and the note save handler then either recolour or
 * convert that stored annotation, or create a new one when annotEdit is false. Copying is metered
 * against a running character count in OfflineModel that is written to the database after each
 * copy. When the publisher branding matches a set resource string, insight calls are sent after
 * highlight and note actions.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Windows.Controls;

using System.Windows;

using System.Windows.Input;


using System.Windows.Media.Imaging;

using System.Windows.Resources;

using static pdftron.PDF.PDFViewWPF;

using pdftron.PDF;






using WinOfflineReader.Enum;




namespace WinOfflineReader.View

{
    public partial class PdfView : UserControl

    {

        /// <summary>
        /// Creates a highlight from the current selection in the default colour, finds the
        /// annotation it produced, and remembers it so a following colour or note click can act on
        /// it. After half a second it shows the colour popup.
        /// </summary>
        private void highlight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            // Clearing note_clicked marks this selection as a highlight rather than a note.
            note_clicked = false;

            gridPopup.Visibility = System.Windows.Visibility.Hidden;

            gridNote.Visibility = System.Windows.Visibility.Hidden;

            // The viewer is always expected to be the first child of PDFGrid, and every handler in
            // this class relies on that.
            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                // The code reads the last two entries of the returned list. The second-to-last
                // entry is the page number as text, and the last entry is the contents string of
                // the new annotation.
                List<string> selectList = viewer.textHighlight(Model.OfflineModel.Instance.defaultColorCode, null);



                // The side panel is refreshed right after the annotation is created so that the
                // new highlight is listed there.
                sideView.addHighlight();



                int color = sideView.highlight_color;

                // For example, if the list ends with "5" and "x#42", page 5 is opened, its
                // annotations are searched for contents "x#42", and annotid becomes "42".
                pdftron.PDF.Page page = viewer.GetPDFDoc().GetPage(System.Convert.ToInt32(selectList[selectList.Count - 2]));



                // This is a linear scan over the page's annotations by index. The first annotation
                // whose contents match exactly wins, and the loop stops there.
                for (int i = 0; i < page.GetNumAnnots(); i++)

                {

                    Annot anno = page.GetAnnot(i);

                    if (anno.GetContents() == selectList[selectList.Count - 1])

                    {

                        annot = anno;

                        // annotid keeps only the text after the last '#'. saveNote_Click later
                        // passes it to textNote.
                        annotid = selectList[selectList.Count - 1].Split('#').Last();

                        break;

                    }

                }

                // Setting annotEdit makes the h1 to h6 handlers and saveNote_Click act on the
                // stored annot instead of creating a new annotation.
                annotEdit = true;

            }

            // A fresh timer is made on each click. time_Tick stops whichever timer fired, so each
            // timer ticks only once and shows the popup about 500 ms after the click.
            var timer = new System.Windows.Threading.DispatcherTimer();

            timer.Tick += new EventHandler(time_Tick);

            timer.Interval = TimeSpan.FromMilliseconds(500);

            timer.Start();



            // Call API for highlight add and save

            if(Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                // Both an add event and a save event are sent, in that order, for one highlight.
                CCRInsightCall(ScholarInsightType.HIGHLIGHTADD);

                CCRInsightCall(ScholarInsightType.HIGHLIGHTSAVE);

            }

        }



        /// <summary>
        /// Copies the selected text to the clipboard, but only up to the remaining allowance. The
        /// allowance is copyLimit minus the running copyTextLength, and the new total is written to
        /// the database after each copy.
        /// </summary>
        private void copy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            // Setting copy_clicked records that the popup closed through a copy rather than a
            // highlight or a note.
            copy_clicked = true;

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                // The selection can span several pages. Each page from the begin page to the end
                // page, inclusive, adds its selected text. The page texts are joined with no
                // separator.
                int PageBegin = viewer.Current_View.GetSelectionBeginPage();

                int PageEnd = viewer.Current_View.GetSelectionEndPage();

                string readText = "";

                for (int i = PageBegin; i <= PageEnd; i++)

                {

                    pdftron.PDF.PDFViewWPF.Selection selection = viewer.Current_View.GetSelection(i);

                    readText += selection.GetAsUnicode();

                }

                // The two branches below are identical except for the toast shown when a copy is
                // cut short. This branch reports the remaining allowance, while the other branch
                // reports how many characters were copied.
                if (Model.OfflineModel.Instance.pub_Name == Properties.Resources.zalleNor_Reader)

                {

                    // Nothing is copied once the running total has reached the limit. The else
                    // branch shows the limit-reached toast and leaves the clipboard unchanged.
                    if (Model.OfflineModel.Instance.copyLimit > Model.OfflineModel.Instance.copyTextLength)

                    {

                        int readLength = readText.Length;

                        string toastMessage;

                        string copyText = "";

                        // This is the first copy, and it is longer than the whole limit. For
                        // example, with a limit of 100 and a 150-character selection, the first
                        // 100 characters are copied, the total becomes 100, and the toast reports
                        // 0 left.
                        if (Model.OfflineModel.Instance.copyTextLength == 0 && Model.OfflineModel.Instance.copyLimit < readText.Length)

                        {

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyLimit;

                            copyText = readText.Substring(0, System.Convert.ToInt32(Model.OfflineModel.Instance.copyLimit));

                            toastMessage = Properties.Resources.Copy_Limit_Exceeded + Model.OfflineModel.Instance.copyLimit.ToString() + Properties.Resources.Copy_Limit_Exceeded1 + "0 " + Properties.Resources.Copy_Limit_Exceeded2;

                            Utils.Toast.Show(toastMessage);

                        }

                        else if (Model.OfflineModel.Instance.copyLimit < Model.OfflineModel.Instance.copyTextLength + readLength)

                        {

                            copyText = readText.Substring(0, System.Convert.ToInt32(Model.OfflineModel.Instance.copyLimit - Model.OfflineModel.Instance.copyTextLength));

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyTextLength + copyText.Length;

                            // The remaining count is worked out after the total has been updated.
                            // Because the copy fills the limit exactly, it comes to 0 here.
                            toastMessage = Properties.Resources.Copy_Limit_Exceeded + Model.OfflineModel.Instance.copyLimit.ToString() + Properties.Resources.Copy_Limit_Exceeded1 + (Model.OfflineModel.Instance.copyLimit - Model.OfflineModel.Instance.copyTextLength).ToString() + Properties.Resources.Copy_Limit_Exceeded2;

                            Utils.Toast.Show(toastMessage);

                        }

                        else

                        {

                            copyText = readText;

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyTextLength + copyText.Length;

                        }

                        // The new running total is stored against the book's site, user and
                        // dams_id before the clipboard is set. This way the count lasts beyond
                        // this session.
                        Managers.DBQueryManager.Instance.UpdateeLibroCopyCount(ViewModel.ReaderViewModel.Instance.Book.site_id, ViewModel.ReaderViewModel.Instance.Book.user_id, System.Convert.ToInt64(ViewModel.ReaderViewModel.Instance.Book.dams_id), Model.OfflineModel.Instance.copyTextLength);

                        System.Windows.Clipboard.SetText(copyText);

                    }

                    else

                    {

                        Utils.Toast.Show(Properties.Resources.Copy_Limit_Reached);

                    }

                }

                else

                {

                    if (Model.OfflineModel.Instance.copyLimit > Model.OfflineModel.Instance.copyTextLength)

                    {

                        int readLength = readText.Length;

                        string toastMessage;

                        string copyText = "";

                        // Same as the first-copy case above. The first copy is truncated to
                        // copyLimit characters.
                        if (Model.OfflineModel.Instance.copyTextLength == 0 && Model.OfflineModel.Instance.copyLimit < readText.Length)

                        {

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyLimit;

                            copyText = readText.Substring(0, System.Convert.ToInt32(Model.OfflineModel.Instance.copyLimit));

                            toastMessage = Properties.Resources.Copy_Limit_Exceeded + Model.OfflineModel.Instance.copyLimit.ToString() + Properties.Resources.Copy_Limit_Exceeded1 + "0 " + Properties.Resources.Copy_Limit_Exceeded2;

                            Utils.Toast.Show(toastMessage);

                        }

                        else if (Model.OfflineModel.Instance.copyLimit < Model.OfflineModel.Instance.copyTextLength + readLength)

                        {

                            copyText = readText.Substring(0, System.Convert.ToInt32(Model.OfflineModel.Instance.copyLimit - Model.OfflineModel.Instance.copyTextLength));

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyTextLength + copyText.Length;

                            toastMessage = Properties.Resources.Only + copyText.Length.ToString() + " " + Properties.Resources.Charcters_Can_Be_Copied;

                            Utils.Toast.Show(toastMessage);

                        }

                        else

                        {

                            copyText = readText;

                            Model.OfflineModel.Instance.copyTextLength = Model.OfflineModel.Instance.copyTextLength + copyText.Length;

                        }

                        Managers.DBQueryManager.Instance.UpdateeLibroCopyCount(ViewModel.ReaderViewModel.Instance.Book.site_id, ViewModel.ReaderViewModel.Instance.Book.user_id, System.Convert.ToInt64(ViewModel.ReaderViewModel.Instance.Book.dams_id), Model.OfflineModel.Instance.copyTextLength);

                        System.Windows.Clipboard.SetText(copyText);

                    }

                    else

                    {

                        Utils.Toast.Show(Properties.Resources.Copy_Limit_Reached);

                    }

                }

            }

            // The selection is cleared and the popup hidden whatever the copy outcome was,
            // including when the limit had already been reached.
            viewer.Current_View.ClearSelection();

            gridPopup.Visibility = System.Windows.Visibility.Hidden;

        }



        /// <summary>
        /// Tick handler for the one-shot timers started in highlight_MouseLeftButtonDown. It stops
        /// the timer that fired and then shows the highlight colour popup.
        /// </summary>
        private void time_Tick(object sender, EventArgs e)

        {

            var timer = sender as System.Windows.Threading.DispatcherTimer;

            timer.Stop();

            this.HighlightpopupVisiblity = Visibility.Visible;

        }



        /// <summary>
        /// Opens the note editor for the current selection. It hides both popups, resets the
        /// spacing of the note colour icons, and starts with an empty, enabled text box.
        /// </summary>
        private void note_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            note_clicked = true;

            gridPopup.Visibility = Visibility.Hidden;

            this.HighlightpopupVisiblity = Visibility.Collapsed;



            // N1 gets a smaller left margin than the other icons, so it sits at the left edge of
            // the row. N8 is not touched here.
            N1.Margin = new Thickness(10, 10, 0, 0);

            N2.Margin = new Thickness(15, 10, 0, 0);

            N3.Margin = new Thickness(15, 10, 0, 0);

            N4.Margin = new Thickness(15, 10, 0, 0);

            N5.Margin = new Thickness(15, 10, 0, 0);

            N6.Margin = new Thickness(15, 10, 0, 0);

            N7.Margin = new Thickness(15, 10, 0, 0);

            N9.Margin = new Thickness(15, 10, 0, 0);

            // N9 keeps its margin but is hidden each time the editor opens.
            N9.Visibility = Visibility.Hidden;

            gridNote.Visibility = Visibility.Visible;

            this.HighlightpopupVisiblity = Visibility.Collapsed;

            txtNote.Text = "";

            txtNote.IsEnabled = true;



        }



        /// <summary>
        /// Handles colour 1, and h2 to h6 follow the same steps with their own code. It stores the
        /// code as the default, then applies it either to the stored annotation or to a new
        /// highlight. Finally it closes the popup.
        /// </summary>
        private void h1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            // The default colour code is set before any viewer work. RefreshHighlightGrid reads it
            // to choose which swatch is drawn as selected, and highlight_MouseLeftButtonDown uses
            // it for the next highlight.
            Model.OfflineModel.Instance.defaultColorCode = 1;

            if (viewer != null)

            {

                if (annotEdit)

                {

                    // When ToHighlight is set, the stored annotation is converted to a highlight.
                    // The note editor is reset, the note icons are removed and redrawn, and the
                    // flag is cleared so the next colour click only recolours.
                    if (ToHighlight == true)

                    {

                        viewer.ToHighlight(1, annot);

                        // The sender and the mouse event args are passed on to the click handler.
                        // This works because MouseButtonEventArgs derives from RoutedEventArgs.
                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        // This is the plain recolour path: the stored annot is passed so that the
                        // viewer can act on it.
                        viewer.textHighlight(1, annot);

                    }

                }

                else

                    viewer.textHighlight(1, null);

                sideView.addHighlight();

            }

            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                // Only an update event is sent here. The add and save events come from
                // highlight_MouseLeftButtonDown.
                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Colour 2 version of h1_MouseLeftButtonDown, with the same branches on annotEdit and
        /// ToHighlight.
        /// </summary>
        private void h2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            // Setting the default first keeps RefreshHighlightGrid and the next new highlight in
            // line with this choice.
            Model.OfflineModel.Instance.defaultColorCode = 2;

            if (viewer != null)

            {

                if(annotEdit)

                {

                    if (ToHighlight == true)

                    {

                        // This converts the stored annotation, then rebuilds the note icons.
                        // RemoveNoteIcons runs before NoteIconSet so that the icons are not drawn
                        // twice.
                        viewer.ToHighlight(2, annot);

                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        viewer.textHighlight(2, annot);

                    }

                }

                else

                    viewer.textHighlight(2, null);

                sideView.addHighlight();

            }



            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)
            {

                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Colour 3 version. Here the default is stored before the viewer is read, which does not
        /// change the result.
        /// </summary>
        private void h3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            Model.OfflineModel.Instance.defaultColorCode = 3;

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                if (annotEdit)

                {

                    if (ToHighlight == true)

                    {

                        // ToHighlight is cleared only on this path. That way a later colour click
                        // on the same annotation takes the recolour branch.
                        viewer.ToHighlight(3, annot);

                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        viewer.textHighlight(3, annot);

                    }

                }

                else

                    viewer.textHighlight(3, null);

                sideView.addHighlight();

            }

            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Colour 4 version of the same flow.
        /// </summary>
        private void h4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            Model.OfflineModel.Instance.defaultColorCode = 4;

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                if (annotEdit)

                {

                    if (ToHighlight == true)

                    {

                        // This converts the stored annot to a highlight in colour 4 and then
                        // redraws the note icons.
                        viewer.ToHighlight(4, annot);

                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        viewer.textHighlight(4, annot);

                    }

                }

                else

                    viewer.textHighlight(4, null);

                sideView.addHighlight();

            }

            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Colour 5 version of the same flow.
        /// </summary>
        private void h5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            Model.OfflineModel.Instance.defaultColorCode = 5;

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                if (annotEdit)

                {

                    if (ToHighlight == true)

                    {

                        // This converts the stored annot to a highlight in colour 5 and then
                        // redraws the note icons.
                        viewer.ToHighlight(5, annot);

                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        viewer.textHighlight(5, annot);

                    }

                }

                else

                    viewer.textHighlight(5, null);

                sideView.addHighlight();

            }

            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Colour 6 version, the last of the swatch handlers. RefreshHighlightGrid handles codes 1
        /// to 6 to match them.
        /// </summary>
        private void h6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {

            Model.OfflineModel.Instance.defaultColorCode = 6;

            PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

            if (viewer != null)

            {

                if (annotEdit)

                {

                    if (ToHighlight == true)

                    {

                        // This converts the stored annot to a highlight in colour 6 and then
                        // redraws the note icons.
                        viewer.ToHighlight(6, annot);

                        cancelNote_Click(sender, e);

                        RemoveNoteIcons();

                        NoteIconSet();

                        ToHighlight = false;

                    }

                    else

                    {

                        viewer.textHighlight(6, annot);

                    }

                }

                else

                    viewer.textHighlight(6, null);

                sideView.addHighlight();

            }

            this.HighlightpopupVisiblity = System.Windows.Visibility.Collapsed;



            //Call API to update highlight default set color code

            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

            {

                CCRInsightCall(ScholarInsightType.HIGHLIGHTUPDATE);

            }

        }



        /// <summary>
        /// Puts the note editor back to its idle state. N1 to N7 get their normal images, the text
        /// is emptied, and the editor grid is hidden. The colour and save handlers also call it
        /// after finishing their work.
        /// </summary>
        private void cancelNote_Click(object sender, RoutedEventArgs e)

        {



            // Each note swatch image number is one more than the one before, from 100 for N1 up to
            // 106 for N7. N9 is left as it is.
            N1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

            N2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

            N3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

            N4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

            N5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

            N6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

            N7.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor106.png"));

            txtNote.Text = "";

            gridNote.Visibility = Visibility.Hidden;



        }



        /// <summary>
        /// Saves the note text with note_color. It converts the stored annotation, updates it, or
        /// creates a new note, depending on annotEdit and ToNote. An empty text box makes the whole
        /// click do nothing.
        /// </summary>
        private void saveNote_Click(object sender, RoutedEventArgs e)

        {

            if (this.txtNote.Text != "")

            {



                PDFViewControl viewer = (PDFViewControl)PDFGrid.Children[0];

                if (viewer != null)

                {

                    if (annotEdit)
                    {

                        // When ToNote is set, the stored annotation is turned into a note. The
                        // flag is then cleared so that later saves update the note instead.
                        if (ToNote == true)
                        {

                            // cancelNote_Click runs after the viewer call, so the note text has
                            // already been read before the box is cleared.
                            viewer.ToNote(txtNote.Text, note_color, annot);

                            cancelNote_Click(sender, e);

                            RemoveNoteIcons();

                            NoteIconSet();

                            ToNote = false;

                        }
                        else
                        {

                            // Update path: annotid from the last highlight click is sent with the
                            // stored annot.
                            viewer.textNote(txtNote.Text, note_color, annot, annotid);

                            cancelNote_Click(sender, e);
                            // Call API for Note update

                            if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

                            {

                                CCRInsightCall(ScholarInsightType.NOTEUPDATE);

                            }



                        }

                    }

                    else

                    {

                        // New-note path: no annotation is passed, but annotid still holds whatever
                        // the last highlight click stored.
                        viewer.textNote(txtNote.Text, note_color, null, annotid);

                        cancelNote_Click(sender, e);



                        //Call API to Add Note & Click on Save button

                        if (Model.OfflineModel.Instance.publisher_branding == Properties.Resources.Ixbetor_eBooks)

                        {

                            CCRInsightCall(ScholarInsightType.NOTEADD);

                            CCRInsightCall(ScholarInsightType.NOTESAVE);

                        }



                    }

                    // The side panel and the note icons are refreshed after every successful save,
                    // whichever of the three paths ran.
                    sideView.addNote();

                    RemoveNoteIcons();

                    NoteIconSet();

                }

            }

        }



        /// <summary>
        /// Shows which highlight swatch is the current default. It picks the selected image for the
        /// swatch matching defaultColorCode and the normal image for the others. For example, a
        /// code of 3 gives h3 imgHighlightSel102 and every other swatch its normal image.
        /// </summary>
        public void RefreshHighlightGrid()

        {



            // Each case reloads all six images, so any image left over from a previous selection
            // is replaced.
            switch (Model.OfflineModel.Instance.defaultColorCode)

            {

                // Code 1 marks h1 as selected.
                case 1:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

                // Code 2 marks h2 as selected.
                case 2:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

                // Code 3 marks h3 as selected.
                case 3:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

                // Code 4 marks h4 as selected.
                case 4:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

                // Code 5 marks h5 as selected.
                case 5:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

                // Code 6 marks h6 as selected.
                case 6:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));

                    break;

                // Any code outside 1 to 6, such as 0 or 7, leaves every swatch unselected.
                default:

                    h1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));

                    h2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));

                    h3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));

                    h4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));

                    h5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));

                    h6.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));

                    break;

            }

        }
    }
}

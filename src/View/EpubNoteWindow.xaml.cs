/*
 * Collects a note's text and highlight style from the user and passes them back to the caller
 * through events rather than a return value. Clicking a color or underline image stores the chosen
 * style in colorCode and swaps that image to its selected picture. Typing in the note box turns
 * saving on or off. Pressing a button closes the window and raises EpubSaveNoteEventHandler with
 * either a dictionary of note values or null. Clicking the DeleteNote element raises
 * DeletePopupClickedEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for epubNoteWindow.xaml
    /// </summary>
    public partial class EpubNoteWindow : Window
    {
        /// <summary>
        /// Rebuilt on every button click: the note text, highlight style and privacy under fixed
        /// keys, or null when the click was not SaveNote.
        /// </summary>
        Dictionary<string, string> noteValues;
        /// <summary>
        /// Stays empty until the user picks a style; after that it holds "#" plus part of the
        /// clicked image's Tag, or "underline".
        /// </summary>
        String colorCode = "";
        public EpubNoteWindow()
        {
            InitializeComponent();
        }
        public void Clicked(object sender, RoutedEventArgs e)
        {
            Close();
            try
            {
                // The button's Name decides the outcome, and any name other than SaveNote counts
                // as a cancel and sends null. Any exception here is swallowed, including one from
                // a sender that is not a Button.
                string name = (sender as Button).Name;

                if (name == "SaveNote")
                {
                    // If the user saves without picking a style, the default highlight color is
                    // used.
                    if(colorCode == "") colorCode = "#FFFF55";
                    noteValues = new Dictionary<string, string>();
                    noteValues.Add("NoteDecs", NoteDes.Text);
                    noteValues.Add("NoteHlColor", colorCode);
                    noteValues.Add("Privacy", "private");
                }
                else
                {
                    noteValues = null;
                }

                if (EpubSaveNoteEventHandler != null)
                {
                    EpubSaveNoteEventHandler(sender, e, noteValues);
                    Close();
                }

            }
            catch (Exception)
            {
            }
        }


        public delegate void ClickedEventHandler(object sender, EventArgs e, Dictionary<string, string> val);
        public event ClickedEventHandler EpubSaveNoteEventHandler;

        void InitColors()
        {
            color1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor100.png"));
            color2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor101.png"));
            color3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor102.png"));
            color4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor103.png"));
            color5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor104.png"));
            underLine.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightNor105.png"));
        }
        public void color_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The first three characters of the Tag are dropped, so a Tag of "#FF112233" gives
            // "112233" and colorCode "#112233". An empty Tag gives "#ffff".
            String colorcode = String.IsNullOrEmpty((sender as Image).Tag.ToString()) ? "ffff" : (sender as Image).Tag.ToString().Remove(0, 3);
            System.Console.WriteLine("Color Code :: "+colorcode);
            colorCode = "#" + colorcode;
            if (underLine == sender)
            {
                colorCode = "underline";
            }
            // All six images go back to their normal pictures so that only the one set below shows
            // as selected.
            InitColors();

            
                if(DeleteNote == sender)
                {
                 if (DeletePopupClickedEvent != null)
                    {
                        DeletePopupClickedEvent(sender, e);

                    }
                }
            
            if (underLine == sender)
            {
                underLine.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel105.png"));
            }
            if (color1 == sender)
            {
                color1.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel100.png"));
            }
            if (color2 == sender)
            {
                color2.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel101.png"));
            }
            if (color3 == sender)
            {
                color3.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel102.png"));
            }
            if (color4 == sender)
            {
                color4.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel103.png"));
            }
            if (color5 == sender)
            {
                color5.Source = new BitmapImage(new Uri("pack://application:,,,/Images/imgHighlightSel104.png"));
            }
        }
        public delegate void DeleteClickedEventHandler(object sender, EventArgs e);
        public event DeleteClickedEventHandler DeletePopupClickedEvent;
        private void NoteDes_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text made only of whitespace counts as empty, so a blank note cannot be saved.
            if (NoteDes.Text.Trim() == "") SaveNote.IsEnabled = false;
            else
                SaveNote.IsEnabled = true;
        }
    }
}

/*
 * Places clickable note icons over the PDF viewer and opens the note editor when one is clicked.
 * NoteIconSet reads the viewer's current page and presentation mode and picks the page or page
 * pair on screen. For each page it takes that page's notes from
 * PDFViewModel.Instance.PdfNoteArrColl and links each note to the page annotation whose contents
 * read "note#<id>". It then builds a 30x30 icon button whose Tag holds the note, converts the
 * note's page position to screen coordinates, and adds the button to PDFGrid if it falls inside
 * the viewer's height. NoteIconClick takes the note back from the clicked button's Tag, stores it
 * in the view's shared edit fields, fills and positions the note panel, and shows it.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using WinOfflineReader.ViewModel;
using pdftron.PDF;
using System.Data.SQLite;
using WinOfflineReader.Model;
using WinOfflineReader.Commands;
using Path = System.IO.Path;
using Page = pdftron.PDF.Page;
using Image = System.Windows.Controls.Image;
using Convert = System.Convert;
using System.IO;
namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView
    {
        /// <summary>
        /// Builds one icon button per visible note. Each button is placed in the same grid that
        /// holds the viewer, and its margins are computed from the viewer's current scroll and
        /// zoom, so a call reflects the layout at that moment only.
        /// </summary>
        public void NoteIconSet()
        {
            // Stays null when PDFGrid has no children, in which case no icons are built and only
            // the focus call at the end runs.
            PDFViewControl pannot = null;

            // The first child of PDFGrid is cast to PDFViewControl, so the viewer must be the
            // grid's first child. Icon buttons are added after it and never take index 0.
            if (this.PDFGrid.Children.Count > 0) { pannot = ((PDFViewControl)this.PDFGrid.Children[0]); }


            if (pannot != null)
            {
                // A long is used here, and the facing branch below casts it to int for page
                // arithmetic and for the lambda filters.
                long pagenoForNote = pannot.GetCurrentPageNumber();
                PDFViewWPF.PagePresentationMode pagenoForNoteMode = pannot.Current_View.GetPagePresentationMode();
                // In the two cover modes an even current page is moved to the next odd page, so
                // the odd page is treated as the right-hand page of the pair. For example, current
                // page 4 becomes 5, and the cover branch then handles pages 4 and 5.
                if (pagenoForNoteMode == PDFViewWPF.PagePresentationMode.e_facing_cover || pagenoForNoteMode == PDFViewWPF.PagePresentationMode.e_facing_continuous_cover)
                    if (pagenoForNote % 2 == 0)
                        pagenoForNote++;
                // This is a deferred query over the shared note collection. Nothing is read until
                // the ObservableCollection below enumerates it, and in the single-page modes that
                // snapshot is the only set used.
                var result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == pagenoForNote);

                ObservableCollection<PDFNoteModel> noteCollection = new ObservableCollection<PDFNoteModel>(result);
                // Writes the mode name to the console as diagnostic output and has no effect on
                // layout.
                Console.WriteLine(pannot.Current_View.GetPagePresentationMode().ToString());
                // Only the six facing, cover and single modes listed below produce icons. Any
                // other presentation mode falls through the switch and adds nothing.
                switch (pannot.Current_View.GetPagePresentationMode())
                {
                    case PDFViewWPF.PagePresentationMode.e_facing:
                    case PDFViewWPF.PagePresentationMode.e_facing_continuous:
                        // In facing modes an even page is the right page of its pair and an odd
                        // page is the left one. For example, page 6 yields pages 5 and 6, and page
                        // 7 yields pages 7 and 8.
                        var curPageNo = (int)pagenoForNote;
                        if (curPageNo % 2 == 0)
                        {
                            // Replaces the current-page snapshot with the notes of the left page,
                            // curPageNo - 1.
                            noteCollection.Clear();
                            result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == curPageNo-1 );




                            noteCollection = new ObservableCollection<PDFNoteModel>(result);


                            // The left-page loop puts icons at a small x offset inside the page.
                            // The right-page loop further down puts them just beyond the page's
                            // right edge.
                            for (int j = 0; j < noteCollection.Count; j++)
                            {
                                Button bt1 = new Button();


                                // The page is fetched again on every note iteration, and its
                                // annotations are rescanned for each note.
                                Page page = pannot.Current_View.GetDoc().GetPage(curPageNo-1);
                                int annotC = page.GetNumAnnots();
                                // Invalid, hidden, popup, widget, link and 3D annotations are
                                // skipped, so only markup annotations can be matched to a note.
                                for (int ij = 0; ij < annotC; ij++)
                                {
                                    Annot annot = page.GetAnnot(ij);
                                    if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                    if (annot.GetType() == Annot.Type.e_3D) continue;

                                    // Contents are split on '#'. For example, "note#12" gives
                                    // ["note", "12"], which matches the note whose note_id is
                                    // "12".
                                    string[] funcStatus = annot.GetContents().Split('#');
                                    // If several annotations match, the last one in page order
                                    // wins. If none match, the note's annot keeps whatever value
                                    // it already had.
                                    if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                        noteCollection[j].annot = annot;
                                }

                                // NoteIconClick reads the note back from Tag, so Tag must hold the
                                // PDFNoteModel.
                                bt1.Tag = noteCollection[j];
                                bt1.Click += new RoutedEventHandler(NoteIconClick);
                                // With the "bt" prefix, note_id 12 gives the name "bt12".
                                bt1.Name = "bt" + noteCollection[j].note_id;

                                Image ts = new Image();
                                // Each button gets its own BitmapImage decoded from the
                                // application's Images resource.
                                ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                                ts.Height = 25;
                                ts.Width = 25;
                                ts.Stretch = Stretch.Uniform;
                                ts.Margin = new Thickness(0, 0, 0, 0);
                                bt1.Background = Brushes.Transparent;
                                bt1.BorderThickness = new Thickness(0);

                                bt1.Content = ts;
                                // The x value is 30 page points from the page's left edge. The y
                                // value is the note's stored y1. Both are converted in place to
                                // screen coordinates for the left page.
                                double margL = 30;
                                double margT = Convert.ToDouble(noteCollection[j].y1);
                               
                                pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, curPageNo - 1);
                                // With the navigation bar open, the bar's rendered width is added
                                // to the absolute converted x. This moves the icon right by the
                                // width that the bar occupies.
                                if(pannot.IsNaviOpen)
                                {
                                    bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);

                                }
                                else
                                {
                                    bt1.Margin = new Thickness(margL, margT, 0, 0);
                                }
        
                              
                                bt1.HorizontalAlignment = HorizontalAlignment.Left;
                                bt1.VerticalAlignment = VerticalAlignment.Top;
                                bt1.Width = 30;
                                bt1.Height = 30;
                              // The icon is added only when its converted top lies between 0 and
                              // the viewer's ActualHeight. For example, with a height of 800, tops
                              // of -10 and 850 are both dropped, so icons scrolled out of view are
                              // not created in the grid.
                              if (pannot.ActualHeight >= margT && margT >= 0)
                                {
                                    PDFGrid.Children.Add(bt1);
                                }
                            }


                            // Switches from the left page to the right page, curPageNo, for the
                            // second set of icons.
                            noteCollection.Clear();

                            // Diagnostic console output of the page number.
                            Console.WriteLine(curPageNo);
                          
                            result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == curPageNo);

                            noteCollection = new ObservableCollection<PDFNoteModel>(result);

                            for (int j = 0; j < noteCollection.Count; j++)
                            {
                                Button bt1 = new Button();

                                Page page = pannot.Current_View.GetDoc().GetPage(curPageNo );
                                int annotC = page.GetNumAnnots();
                                for (int ij = 0; ij < annotC; ij++)
                                {
                                    Annot annot = page.GetAnnot(ij);
                                    if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                    if (annot.GetType() == Annot.Type.e_3D) continue;
                                    string[] funcStatus = annot.GetContents().Split('#');
                                    if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                        noteCollection[j].annot = annot;
                                }

                                bt1.Tag = noteCollection[j];
                                bt1.Click += new RoutedEventHandler(NoteIconClick);
                                bt1.Name = "bt" + noteCollection[j].note_id;

                                Image ts = new Image();
                                ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                                ts.Height = 25;
                                ts.Width = 25;
                                ts.Stretch = Stretch.Uniform;
                                bt1.Background = Brushes.Transparent;
                                bt1.BorderThickness = new Thickness(0);
                                bt1.BorderBrush = Brushes.Transparent;
                                ts.Margin = new Thickness(0, 0, 0, 0);
                                bt1.Content = ts;

                                // The x value is the page width plus 40 points, so the icon sits
                                // past the right edge of this page. For example, a 612-point-wide
                                // page gives 652 before conversion.
                                double margL = page.GetPageWidth() + 40;
                                double margT = Convert.ToDouble(noteCollection[j].y1);

                                pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, curPageNo);

                               
                                // Without the navigation bar, an extra 25 pixels are added to the
                                // absolute converted x for right-page icons.
                                if (pannot.IsNaviOpen)
                                    bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                                else
                                    bt1.Margin = new Thickness(Math.Abs(margL) + 25, margT, 0, 0);
                                bt1.HorizontalAlignment = HorizontalAlignment.Left;
                                bt1.VerticalAlignment = VerticalAlignment.Top;
                                bt1.Width = 30;
                                bt1.Height = 30;
                                if (pannot.ActualHeight >= margT && margT >= 0)
                                {
                                    PDFGrid.Children.Add(bt1);
                                }
                            }
                        }
                        else
                        {
                            // The odd page here is the left page. This loop reuses the snapshot
                            // built from the initial query, which already filtered on this page
                            // number.
                            for (int j = 0; j < noteCollection.Count; j++)
                            {
                                Button bt1 = new Button();


                                Page page = pannot.Current_View.GetDoc().GetPage(curPageNo);
                                int annotC = page.GetNumAnnots();
                                for (int ij = 0; ij < annotC; ij++)
                                {
                                    Annot annot = page.GetAnnot(ij);
                                    if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                    if (annot.GetType() == Annot.Type.e_3D) continue;
                                    string[] funcStatus = annot.GetContents().Split('#');
                                    if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                        noteCollection[j].annot = annot;
                                }

                                bt1.Tag = noteCollection[j];
                                bt1.Click += new RoutedEventHandler(NoteIconClick);
                                bt1.Name = "bt" + noteCollection[j].note_id;

                                Image ts = new Image();
                                ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                                ts.Height = 25;
                                ts.Width = 25;
                                ts.Stretch = Stretch.Uniform;
                                ts.Margin = new Thickness(0, 0, 0, 0);
                                bt1.Background = Brushes.Transparent;
                                bt1.BorderThickness = new Thickness(0);
                                bt1.BorderBrush = Brushes.Transparent;
                                bt1.Content = ts;

                                // Same left-edge offset of 30 page points as the even branch's
                                // left page, converted for curPageNo.
                                double margL = 30;
                                double margT = Convert.ToDouble(noteCollection[j].y1);
                                pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, curPageNo);
                                if (pannot.IsNaviOpen)
                                    bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                                else
                                    bt1.Margin = new Thickness(margL, margT, 0, 0);
                                bt1.HorizontalAlignment = HorizontalAlignment.Left;
                                bt1.VerticalAlignment = VerticalAlignment.Top;
                                bt1.Width = 30;
                                bt1.Height = 30;
                                if(pannot.ActualHeight >= margT && margT >= 0)
                                {
                                    PDFGrid.Children.Add(bt1);
                                }
                            }
                            noteCollection.Clear();

                            // Loads the notes of the right page, curPageNo + 1.
                            result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == curPageNo + 1);

                            noteCollection = new ObservableCollection<PDFNoteModel>(result);

                            for (int j = 0; j < noteCollection.Count; j++)
                            {
                                Button bt1 = new Button();

                                // The right page is fetched by curPageNo + 1, and its own width
                                // sets the icon's x below.
                                Page page = pannot.Current_View.GetDoc().GetPage(curPageNo + 1);
                                int annotC = page.GetNumAnnots();
                                for (int ij = 0; ij < annotC; ij++)
                                {
                                    Annot annot = page.GetAnnot(ij);
                                    if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                    if (annot.GetType() == Annot.Type.e_3D) continue;
                                    string[] funcStatus = annot.GetContents().Split('#');
                                    if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                        noteCollection[j].annot = annot;
                                }

                                bt1.Tag = noteCollection[j];
                                bt1.Click += new RoutedEventHandler(NoteIconClick);
                                bt1.Name = "bt" + noteCollection[j].note_id;

                                Image ts = new Image();
                                ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                                ts.Height = 25;
                                ts.Width = 25;
                                ts.Stretch = Stretch.Uniform;
                                bt1.Background = Brushes.Transparent;
                                bt1.BorderThickness = new Thickness(0);
                                bt1.BorderBrush = Brushes.Transparent;
                                ts.Margin = new Thickness(0, 0, 0, 0);
                                bt1.Content = ts;

                                // As for the other right-hand pages, the icon goes 40 points past
                                // this page's width.
                                double margL = page.GetPageWidth() + 40;
                                double margT = Convert.ToDouble(noteCollection[j].y1);

                                pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, curPageNo + 1);
                                if (pannot.IsNaviOpen)
                                    bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                                else
                                    bt1.Margin = new Thickness(Math.Abs(margL) + 25, margT, 0, 0);
                                bt1.HorizontalAlignment = HorizontalAlignment.Left;
                                bt1.VerticalAlignment = VerticalAlignment.Top;
                                bt1.Width = 30;
                                bt1.Height = 30;
                                if (pannot.ActualHeight >= margT && margT >= 0)
                                {
                                    PDFGrid.Children.Add(bt1);
                                }

                            }
                        }
                        break;
                    case PDFViewWPF.PagePresentationMode.e_facing_cover:
                    case PDFViewWPF.PagePresentationMode.e_facing_continuous_cover:
                        // In cover modes pagenoForNote is odd after the adjustment above, so the
                        // left page is pagenoForNote - 1.
                        noteCollection.Clear();
                        // When pagenoForNote is 1, this filter asks for page 0. The following loop
                        // then runs only for notes stored with that number.
                        result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == pagenoForNote-1);


                       

                        noteCollection = new ObservableCollection<PDFNoteModel>(result);

                        for (int j = 0; j < noteCollection.Count; j++)
                        {
                            Button bt1 = new Button();

                            // Page 1 maps to itself, and any other page maps to the page before
                            // it. For example, 5 gives 4. The same expression supplies the page
                            // number for the coordinate conversion below.
                            Page page = pannot.Current_View.GetDoc().GetPage((int)pagenoForNote - (pagenoForNote == 1 ? 0 : 1));
                            int annotC = page.GetNumAnnots();
                            for (int ij = 0; ij < annotC; ij++)
                            {
                                Annot annot = page.GetAnnot(ij);
                                if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                if (annot.GetType() == Annot.Type.e_3D) continue;
                                string[] funcStatus = annot.GetContents().Split('#');
                                if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                    noteCollection[j].annot = annot;
                            }

                            bt1.Tag = noteCollection[j];
                            bt1.Click += new RoutedEventHandler(NoteIconClick);
                            bt1.Name = "bt" + noteCollection[j].note_id;

                            Image ts = new Image();
                            ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                            ts.Height = 25;
                            ts.Width = 25;
                            ts.Stretch = Stretch.Uniform;
                            bt1.Background = Brushes.Transparent;
                            bt1.BorderThickness = new Thickness(0);
                            bt1.BorderBrush = Brushes.Transparent;
                            ts.Margin = new Thickness(0, 0, 0, 0);
                            bt1.Content = ts;

                            // The cover-mode left page uses an x offset of 25 page points, where
                            // the facing modes use 30.
                            double margL = 25;
                            double margT = Convert.ToDouble(noteCollection[j].y1);

                            pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, (int)pagenoForNote - (pagenoForNote == 1 ? 0 : 1));
                            if (pannot.IsNaviOpen)
                                bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                            else
                                bt1.Margin = new Thickness(margL, margT, 0, 0);
                            bt1.HorizontalAlignment = HorizontalAlignment.Left;
                            bt1.VerticalAlignment = VerticalAlignment.Top;
                            bt1.Width = 30;
                            bt1.Height = 30;
                            if (pannot.ActualHeight >= margT && margT >= 0)
                            {
                                PDFGrid.Children.Add(bt1);
                            }
                        }
                        noteCollection.Clear();

                        // Loads the notes of the right page, pagenoForNote, which is odd in cover
                        // modes.
                        result = PDFViewModel.Instance.PdfNoteArrColl.Where(x => x.PageNo == pagenoForNote);

                        noteCollection = new ObservableCollection<PDFNoteModel>(result);
                        for (int j = 0; j < noteCollection.Count; j++)
                        {
                            Button bt1 = new Button();

                            Page page = pannot.Current_View.GetDoc().GetPage((int)pagenoForNote );
                            int annotC = page.GetNumAnnots();
                            for (int ij = 0; ij < annotC; ij++)
                            {
                                Annot annot = page.GetAnnot(ij);
                                if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                if (annot.GetType() == Annot.Type.e_3D) continue;
                                string[] funcStatus = annot.GetContents().Split('#');
                                if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                    noteCollection[j].annot = annot;
                            }

                            bt1.Tag = noteCollection[j];
                            bt1.Click += new RoutedEventHandler(NoteIconClick);
                            bt1.Name = "bt" + noteCollection[j].note_id;

                            Image ts = new Image();
                            ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                            ts.Height = 25;
                            ts.Width = 25;
                            ts.Stretch = Stretch.Uniform;
                            bt1.Background = Brushes.Transparent;
                            bt1.BorderThickness = new Thickness(0);
                            bt1.BorderBrush = Brushes.Transparent;
                            ts.Margin = new Thickness(0, 0, 0, 0);
                            bt1.Content = ts;

                            // The right-page icon goes 40 points past the page width, as in the
                            // facing modes.
                            double margL = page.GetPageWidth() + 40;
                            double margT = Convert.ToDouble(noteCollection[j].y1);

                            pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, (int)pagenoForNote );
                            if (pannot.IsNaviOpen)
                                bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                            else
                                bt1.Margin = new Thickness(Math.Abs(margL) + 25, margT, 0, 0);
                            bt1.HorizontalAlignment = HorizontalAlignment.Left;
                            bt1.VerticalAlignment = VerticalAlignment.Top;
                            bt1.Width = 30;
                            bt1.Height = 30;
                            if (pannot.ActualHeight >= margT && margT >= 0)
                            {
                                PDFGrid.Children.Add(bt1);
                            }
                        }
                        break;
                    // In single-page modes the snapshot from the initial query is used unchanged,
                    // because pagenoForNote was not adjusted outside the cover modes.
                    case PDFViewWPF.PagePresentationMode.e_single_page:
                    case PDFViewWPF.PagePresentationMode.e_single_continuous:
                        for (int j = 0; j < noteCollection.Count; j++)
                        {
                            Button bt1 = new Button();

                            // Here the handler is attached before Tag is set. This is harmless
                            // because Tag is read only when the button is clicked.
                            bt1.Click += new RoutedEventHandler(NoteIconClick);


                            // The current page number is read again from the viewer. In these
                            // modes it equals the value used for the note filter.
                            Page page = pannot.Current_View.GetDoc().GetPage(pannot.GetCurrentPageNumber());
                            int annotC = page.GetNumAnnots();
                            for (int ij = 0; ij < annotC; ij++)
                            {
                                Annot annot = page.GetAnnot(ij);
                                if (!annot.IsValid() || annot.GetFlag(Annot.Flag.e_hidden) || annot.GetType() == Annot.Type.e_Popup || annot.GetType() == Annot.Type.e_Widget || annot.GetType() == Annot.Type.e_Link) continue;
                                if (annot.GetType() == Annot.Type.e_3D) continue;
                                string[] funcStatus = annot.GetContents().Split('#');
                                if (funcStatus[0].ToString() == "note" && funcStatus[1].ToString() == noteCollection[j].note_id)
                                    noteCollection[j].annot = annot;
                            }

                            bt1.Tag = noteCollection[j];
                            bt1.Name = "bt" + noteCollection[j].note_id;

                            Image ts = new Image();
                            ts.Source = (new BitmapImage(new Uri("pack://application:,,,/Images/imgAddNote.png")));
                            ts.Height = 25;
                            ts.Width = 25;
                            ts.Stretch = Stretch.Uniform;
                            ts.Margin = new Thickness(0, 0, 0, 0);
                            bt1.Background = Brushes.Transparent;
                            bt1.BorderThickness = new Thickness(0);
                            bt1.BorderBrush = Brushes.Transparent;
                            bt1.Content = ts;

                            double margL = 30;
                            double margT = Convert.ToDouble(noteCollection[j].y1);

                            // Converts the left-edge offset for the current page. In both branches
                            // below the absolute converted x is used.
                            pannot.Current_View.ConvPagePtToScreenPt(ref margL, ref margT, pannot.GetCurrentPageNumber());
                            if (pannot.IsNaviOpen)
                                bt1.Margin = new Thickness(Math.Abs(margL) + pannot.NaviBarGrid.ActualWidth, margT, 0, 0);
                            else
                                bt1.Margin = new Thickness(Math.Abs(margL), margT, 0, 0);
                            bt1.HorizontalAlignment = HorizontalAlignment.Left;
                            bt1.VerticalAlignment = VerticalAlignment.Top;
                            bt1.Width = 30;
                            bt1.Height = 30;

                            // Same visibility window as the other modes: only tops between 0 and
                            // ActualHeight get a button.
                            if (pannot.ActualHeight >= margT && margT >= 0)
                            {
                                PDFGrid.Children.Add(bt1);
                            }


                        }
                        break;
                }

            }
            // The view takes focus whether or not any icon was added.
            this.Focus();
        }
      
        /// <summary>
        /// Click handler for every note icon. It reads the PDFNoteModel from the button's Tag and
        /// fills the shared fields annotEdit, annotType, clickedNoteButton, annotid and annot,
        /// which other code of this view reads while the note panel is open.
        /// </summary>
        private void NoteIconClick(object sender, RoutedEventArgs e)
        {
            // Any exception in the body ends the handler inside the empty catch. Fields set before
            // the failing line keep their new values, and the panel stays in its previous state.
            try
            {
                // Marks the view as editing an existing annotation of type "note".
                annotEdit = true;
                annotType = "note";

                // The clicked button is kept so its margin can be used below.
                clickedNoteButton = sender as Button;
                PDFNoteModel noteModel = (PDFNoteModel)clickedNoteButton.Tag;
                annotid = noteModel.note_id;
                PDFNoteCommand noteCommand = new PDFNoteCommand();
              
                // note_id is converted to Int64 here, so the id must hold a numeric string or
                // Convert throws and the catch ends the handler.
                noteCommand.noteid = Convert.ToInt64(noteModel.note_id);

                // This is the annotation linked to the note while the icons were built. It can be
                // one left from an earlier match if no annotation on the page carried this note's
                // id.
                annot = noteModel.annot;

                ImageBrush ib = new ImageBrush();
              
                Image i = new Image();
                PDFViewControl r = (PDFViewControl)this.PDFGrid.Children[0];
              
               
                // The panel shows the selected text only when both Origin and note_description are
                // empty strings. For example, a note with Origin "" and an empty description shows
                // its selectedtext, and any other note shows its description.
                if (noteModel.Origin == "" && noteModel.note_description=="")
                {
                    txtNote.Text = noteModel.selectedtext;
                }
                else
                {
                    txtNote.Text = noteModel.note_description;
                }
                // In single-page layout the panel is placed from the primary screen size. On a
                // 1920x1080 screen with a panel 300 high, left is 960 - 150 = 810 and top is 540 -
                // 150 = 390.
                if (isSinglePage)
                {
                    gridNote.Margin = new Thickness(SystemParameters.PrimaryScreenWidth / 2 - (gridNote.Height / 2), SystemParameters.PrimaryScreenHeight / 2 - (gridNote.Height / 2), 0, 0);
                }
                else
                {
                    // In two-page layouts the panel goes to the half of the screen opposite the
                    // icon's left margin. With a panel 400 wide on a 1920-wide screen, an icon at
                    // 1200 gives a panel left of 960, and an icon at 300 gives 960 - 400 = 560.
                    if (Convert.ToDouble(clickedNoteButton.Margin.Left) > SystemParameters.PrimaryScreenWidth / 2)
                    {
                        gridNote.Margin = new Thickness(SystemParameters.PrimaryScreenWidth / 2, SystemParameters.PrimaryScreenHeight / 2 - (gridNote.Height / 2), 0, 0);
                    }
                    else
                    {
                        gridNote.Margin = new Thickness(SystemParameters.PrimaryScreenWidth / 2 - (gridNote.Width), SystemParameters.PrimaryScreenHeight / 2 - (gridNote.Height / 2), 0, 0);
                    }
                }
                // A note_color of "0" makes the text box read-only for this note, and any other
                // value enables editing.
                if (noteModel.note_color == "0")
                {
                    txtNote.IsEnabled = false;
                }
                else
                {
                    txtNote.IsEnabled = true;
                }
                // The panel and N9 are shown and the highlight popup is collapsed. Then
                // setSelectedNoteImage is given the note's color and underline values with the
                // "note" type.
                N9.Visibility = Visibility.Visible;
                gridNote.Visibility = Visibility.Visible;
                HighlightpopupVisiblity = Visibility.Collapsed;
                setSelectedNoteImage(noteModel.note_color, noteModel.underline, "note");
            }
            catch
            {

            }
        }

    }
}

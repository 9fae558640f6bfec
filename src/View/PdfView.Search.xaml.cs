/*
 * Runs the in-document search panel of the PDF view and also maps paper kinds to printer paper
 * sizes. Pressing Return in the search box checks the term's length and the stop-word list, clears
 * old highlights and calls Search. Search shows the progress ring and queues PDFSearch on the
 * dispatcher; when the search finishes, searchCompleted binds the returned collection to baseList
 * and may log an insight event. The chapter and relevancy toggles write shared visibility flags on
 * OfflineModel.Instance, and Categorize applies those flags to every result. Each result's text is
 * highlighted as it loads, and selecting a result moves the PDF view to its page and selects its
 * highlights.
 */
using static pdftron.PDF.PDFViewWPF;
using pdftron.PDF;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Pdf;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView : UserControl
    {
        /// <summary>
        /// Converts a System.Drawing PaperKind into a PrinterMode.PaperSize by casting a fixed
        /// integer for each supported kind. The integers do not follow the order of the cases: for
        /// example, Letter gives 1, A4Small gives 10 and A5 gives 11. Every path assigns a value,
        /// so the method never throws and always returns some size.
        /// </summary>
        private PrinterMode.PaperSize setPage(System.Drawing.Printing.PaperKind Kind)
        {
            // The starting value 9 is the same number the A4 case and the default branch assign,
            // so it is overwritten on every path with an equal or specific value.
            PrinterMode.PaperSize printerPapperSize = (PrinterMode.PaperSize)9;
            // A switch on an enum compares exact enum values, so each PaperKind can reach at most
            // one case. A kind without a case drops to the default branch.
            switch (Kind)
            {
                case System.Drawing.Printing.PaperKind.Ledger:
                    printerPapperSize = (PrinterMode.PaperSize)4;
                    break;

                case System.Drawing.Printing.PaperKind.Tabloid:
                    printerPapperSize = (PrinterMode.PaperSize)3;
                    break;

                case System.Drawing.Printing.PaperKind.Letter:
                    printerPapperSize = (PrinterMode.PaperSize)1;
                    break;

                case System.Drawing.Printing.PaperKind.LetterSmall:
                    printerPapperSize = (PrinterMode.PaperSize)2;
                    break;

                case System.Drawing.Printing.PaperKind.Legal:
                    printerPapperSize = (PrinterMode.PaperSize)5;
                    break;

                case System.Drawing.Printing.PaperKind.Statement:
                    printerPapperSize = (PrinterMode.PaperSize)6;
                    break;

                case System.Drawing.Printing.PaperKind.Executive:
                    printerPapperSize = (PrinterMode.PaperSize)7;
                    break;

                case System.Drawing.Printing.PaperKind.A3:
                    printerPapperSize = (PrinterMode.PaperSize)8;
                    break;

                case System.Drawing.Printing.PaperKind.A4:
                    printerPapperSize = (PrinterMode.PaperSize)9;
                    break;

                case System.Drawing.Printing.PaperKind.A5:
                    printerPapperSize = (PrinterMode.PaperSize)11;
                    break;

                case System.Drawing.Printing.PaperKind.A4Small:
                    printerPapperSize = (PrinterMode.PaperSize)10;
                    break;

                case System.Drawing.Printing.PaperKind.B4:
                    printerPapperSize = (PrinterMode.PaperSize)12;
                    break;

                case System.Drawing.Printing.PaperKind.B5:
                    printerPapperSize = (PrinterMode.PaperSize)13;
                    break;

                case System.Drawing.Printing.PaperKind.Folio:
                    printerPapperSize = (PrinterMode.PaperSize)14;
                    break;

                case System.Drawing.Printing.PaperKind.Quarto:
                    printerPapperSize = (PrinterMode.PaperSize)15;
                    break;

                case System.Drawing.Printing.PaperKind.Standard10x14:
                    printerPapperSize = (PrinterMode.PaperSize)16;
                    break;

                case System.Drawing.Printing.PaperKind.Standard11x17:
                    printerPapperSize = (PrinterMode.PaperSize)17;
                    break;

                case System.Drawing.Printing.PaperKind.Note:
                    printerPapperSize = (PrinterMode.PaperSize)18;
                    break;

                case System.Drawing.Printing.PaperKind.Number9Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)19;
                    break;

                case System.Drawing.Printing.PaperKind.Number10Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)20;
                    break;

                case System.Drawing.Printing.PaperKind.Number11Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)21;
                    break;

                case System.Drawing.Printing.PaperKind.Number12Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)22;
                    break;

                case System.Drawing.Printing.PaperKind.Number14Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)23;
                    break;

                case System.Drawing.Printing.PaperKind.CSheet:
                    printerPapperSize = (PrinterMode.PaperSize)24;
                    break;

                case System.Drawing.Printing.PaperKind.DSheet:
                    printerPapperSize = (PrinterMode.PaperSize)25;
                    break;

                case System.Drawing.Printing.PaperKind.ESheet:
                    printerPapperSize = (PrinterMode.PaperSize)26;
                    break;

                case System.Drawing.Printing.PaperKind.DLEnvelope:
                    printerPapperSize = (PrinterMode.PaperSize)27;
                    break;

                case System.Drawing.Printing.PaperKind.C65Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)32;
                    break;

                case System.Drawing.Printing.PaperKind.C3Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)29;
                    break;

                case System.Drawing.Printing.PaperKind.C4Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)30;
                    break;

                case System.Drawing.Printing.PaperKind.C5Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)28;
                    break;

                case System.Drawing.Printing.PaperKind.C6Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)31;
                    break;

                case System.Drawing.Printing.PaperKind.B4Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)33;
                    break;

                case System.Drawing.Printing.PaperKind.B5Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)34;
                    break;

                case System.Drawing.Printing.PaperKind.B6Envelope:
                    printerPapperSize = (PrinterMode.PaperSize)35;
                    break;

                case System.Drawing.Printing.PaperKind.ItalyEnvelope:
                    printerPapperSize = (PrinterMode.PaperSize)36;
                    break;

                case System.Drawing.Printing.PaperKind.MonarchEnvelope:
                    printerPapperSize = (PrinterMode.PaperSize)37;
                    break;

                case System.Drawing.Printing.PaperKind.USStandardFanfold:
                    printerPapperSize = (PrinterMode.PaperSize)39;
                    break;

                case System.Drawing.Printing.PaperKind.GermanStandardFanfold:
                    printerPapperSize = (PrinterMode.PaperSize)40;
                    break;

                case System.Drawing.Printing.PaperKind.GermanLegalFanfold:
                    printerPapperSize = (PrinterMode.PaperSize)41;
                    break;

                case System.Drawing.Printing.PaperKind.LetterExtra:
                    printerPapperSize = (PrinterMode.PaperSize)50;
                    break;

                case System.Drawing.Printing.PaperKind.LegalExtra:
                    printerPapperSize = (PrinterMode.PaperSize)51;
                    break;

                case System.Drawing.Printing.PaperKind.TabloidExtra:
                    printerPapperSize = (PrinterMode.PaperSize)52;
                    break;

                case System.Drawing.Printing.PaperKind.A4Extra:
                    printerPapperSize = (PrinterMode.PaperSize)53;
                    break;

                case System.Drawing.Printing.PaperKind.LetterTransverse:
                    printerPapperSize = (PrinterMode.PaperSize)54;
                    break;

                case System.Drawing.Printing.PaperKind.A4Transverse:
                    printerPapperSize = (PrinterMode.PaperSize)55;
                    break;

                case System.Drawing.Printing.PaperKind.LetterPlus:
                    printerPapperSize = (PrinterMode.PaperSize)59;
                    break;

                case System.Drawing.Printing.PaperKind.APlus:
                    printerPapperSize = (PrinterMode.PaperSize)60;
                    break;

                case System.Drawing.Printing.PaperKind.Standard9x11:
                    printerPapperSize = (PrinterMode.PaperSize)44;
                    break;

                case System.Drawing.Printing.PaperKind.Standard10x11:
                    printerPapperSize = (PrinterMode.PaperSize)45;
                    break;

                case System.Drawing.Printing.PaperKind.Standard15x11:
                    printerPapperSize = (PrinterMode.PaperSize)46;
                    break;

                case System.Drawing.Printing.PaperKind.InviteEnvelope:
                    printerPapperSize = (PrinterMode.PaperSize)47;
                    break;

                case System.Drawing.Printing.PaperKind.IsoB4:
                    printerPapperSize = (PrinterMode.PaperSize)42;
                    break;

                case System.Drawing.Printing.PaperKind.JapanesePostcard:
                    printerPapperSize = (PrinterMode.PaperSize)43;
                    break;

                case System.Drawing.Printing.PaperKind.LetterExtraTransverse:
                    printerPapperSize = (PrinterMode.PaperSize)56;
                    break;

                // A4Plus casts to 60, the same integer the APlus case uses above, so both kinds
                // return an equal PaperSize.
                case System.Drawing.Printing.PaperKind.A4Plus:
                    printerPapperSize = (PrinterMode.PaperSize)60;
                    break;

                case System.Drawing.Printing.PaperKind.A5Transverse:
                    printerPapperSize = (PrinterMode.PaperSize)61;
                    break;

                case System.Drawing.Printing.PaperKind.B5Transverse:
                    printerPapperSize = (PrinterMode.PaperSize)62;
                    break;

                case System.Drawing.Printing.PaperKind.A3Extra:
                    printerPapperSize = (PrinterMode.PaperSize)63;
                    break;

                case System.Drawing.Printing.PaperKind.A5Extra:
                    printerPapperSize = (PrinterMode.PaperSize)64;
                    break;

                case System.Drawing.Printing.PaperKind.B5Extra:
                    printerPapperSize = (PrinterMode.PaperSize)65;
                    break;

                case System.Drawing.Printing.PaperKind.A2:
                    printerPapperSize = (PrinterMode.PaperSize)66;
                    break;

                case System.Drawing.Printing.PaperKind.A3Transverse:
                    printerPapperSize = (PrinterMode.PaperSize)67;
                    break;
                case System.Drawing.Printing.PaperKind.A3ExtraTransverse:
                    printerPapperSize = (PrinterMode.PaperSize)68;
                    break;

                case System.Drawing.Printing.PaperKind.A6:
                    printerPapperSize = (PrinterMode.PaperSize)70;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeKakuNumber2:
                    printerPapperSize = (PrinterMode.PaperSize)71;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeKakuNumber3:
                    printerPapperSize = (PrinterMode.PaperSize)72;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeChouNumber3:
                    printerPapperSize = (PrinterMode.PaperSize)73;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeChouNumber4:
                    printerPapperSize = (PrinterMode.PaperSize)74;
                    break;

                case System.Drawing.Printing.PaperKind.LetterRotated:
                    printerPapperSize = (PrinterMode.PaperSize)75;
                    break;

                case System.Drawing.Printing.PaperKind.A3Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)76;
                    break;

                case System.Drawing.Printing.PaperKind.A4Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)77;
                    break;

                case System.Drawing.Printing.PaperKind.A5Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)78;
                    break;

                case System.Drawing.Printing.PaperKind.B4JisRotated:
                    printerPapperSize = (PrinterMode.PaperSize)79;
                    break;

                case System.Drawing.Printing.PaperKind.B5JisRotated:
                    printerPapperSize = (PrinterMode.PaperSize)80;
                    break;

                case System.Drawing.Printing.PaperKind.JapanesePostcardRotated:
                    printerPapperSize = (PrinterMode.PaperSize)81;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseDoublePostcardRotated:
                    printerPapperSize = (PrinterMode.PaperSize)82;
                    break;

                case System.Drawing.Printing.PaperKind.A6Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)83;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeKakuNumber2Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)84;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeKakuNumber3Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)85;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeChouNumber3Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)86;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeChouNumber4Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)87;
                    break;

                case System.Drawing.Printing.PaperKind.B6Jis:
                    printerPapperSize = (PrinterMode.PaperSize)88;
                    break;

                case System.Drawing.Printing.PaperKind.B6JisRotated:
                    printerPapperSize = (PrinterMode.PaperSize)89;
                    break;

                case System.Drawing.Printing.PaperKind.Standard12x11:
                    printerPapperSize = (PrinterMode.PaperSize)90;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeYouNumber4:
                    printerPapperSize = (PrinterMode.PaperSize)91;
                    break;

                case System.Drawing.Printing.PaperKind.JapaneseEnvelopeYouNumber4Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)92;
                    break;

                case System.Drawing.Printing.PaperKind.Prc16K:
                    printerPapperSize = (PrinterMode.PaperSize)93;
                    break;

                case System.Drawing.Printing.PaperKind.Prc32K:
                    printerPapperSize = (PrinterMode.PaperSize)94;
                    break;

                case System.Drawing.Printing.PaperKind.Prc32KBig:
                    printerPapperSize = (PrinterMode.PaperSize)95;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber1:
                    printerPapperSize = (PrinterMode.PaperSize)96;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber2:
                    printerPapperSize = (PrinterMode.PaperSize)97;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber3:
                    printerPapperSize = (PrinterMode.PaperSize)98;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber4:
                    printerPapperSize = (PrinterMode.PaperSize)99;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber5:
                    printerPapperSize = (PrinterMode.PaperSize)100;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber6:
                    printerPapperSize = (PrinterMode.PaperSize)101;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber7:
                    printerPapperSize = (PrinterMode.PaperSize)102;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber8:
                    printerPapperSize = (PrinterMode.PaperSize)103;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber9:
                    printerPapperSize = (PrinterMode.PaperSize)104;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber10:
                    printerPapperSize = (PrinterMode.PaperSize)105;
                    break;

                case System.Drawing.Printing.PaperKind.Prc16KRotated:
                    printerPapperSize = (PrinterMode.PaperSize)106;
                    break;

                case System.Drawing.Printing.PaperKind.Prc32KRotated:
                    printerPapperSize = (PrinterMode.PaperSize)107;
                    break;

                case System.Drawing.Printing.PaperKind.Prc32KBigRotated:
                    printerPapperSize = (PrinterMode.PaperSize)108;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber1Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)109;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber2Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)110;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber3Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)111;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber4Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)112;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber5Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)113;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber6Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)114;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber7Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)115;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber8Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)116;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber9Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)117;
                    break;

                case System.Drawing.Printing.PaperKind.PrcEnvelopeNumber10Rotated:
                    printerPapperSize = (PrinterMode.PaperSize)118;
                    break;

                // Any kind with no case of its own, such as PaperKind.Custom, gets 9, exactly as
                // A4 does.
                default:
                    printerPapperSize = (PrinterMode.PaperSize)9;
                    break;
            }

            return printerPapperSize;
        }

        /// <summary>
        /// Search starts only when Return is pressed; all other keys are ignored. A term must be at
        /// least 3 characters after trimming and must not exactly equal an entry in stopWords
        /// before Search is called. Otherwise a toast explains why nothing happened.
        /// </summary>
        private void SearchText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Trimming keeps surrounding spaces from counting toward the length check. For
                // example, "  ab " becomes "ab", length 2, and gets the too-short message.
                string searchTrem = SearchText.Text.Trim();
                // string.Equals here is an ordinal, case-sensitive comparison against each stop
                // word, so a stop word typed in different letter case does not match. The count is
                // worked out before the length check, so it runs even for short input.
                var stopWordMatches = Array.FindAll(stopWords, s => s.Equals(searchTrem)).Length;
                // The length check comes first, so a stop word shorter than 3 characters gets the
                // length message, not the invalid-term message.
                if (searchTrem.Length >= 3)
                {
                    if (stopWordMatches == 0)
                    {
                        // Old highlights are removed before the new search, so results from two
                        // searches are never highlighted together.
                        removeSearchHighlight();
                        Search();
                    }
                    else
                    {
                        Toast.Show(Properties.Resources.Please_enter_a_valid_search_term);
                    }
                }
                else
                {
                    Toast.Show(Properties.Resources.Enter_keyword_with_atleast_3_characters);
                }
            }
        }

        /// <summary>
        /// Search is public and may be called without going through the key handler, so it checks
        /// the trimmed text for emptiness again. Whitespace-only input counts as empty.
        /// </summary>
        public void Search()
        {
            if (SearchText.Text.Trim() != "")
            {
                progressRing.IsActive = true;
                // Clearing ItemsSource empties the result list while the search runs. It also
                // drops the current selection; the SelectionChanged that this raises sees a null
                // SelectedItem, which baseList_SelectionChanged skips.
                baseList.ItemsSource = null;
                NoResult.Visibility = Visibility.Collapsed;

                // BeginInvoke queues PDFSearch on the same UI dispatcher and returns at once. The
                // search therefore still runs on the UI thread, but only after Search and the key
                // handler have returned.
                this.Dispatcher.BeginInvoke(new System.Action(() => { PDFSearch(); }));
            }
            else
            {
                Toast.Show(Properties.Resources.Search_field_cannot_be_empty);
                // Focus goes back to the search box so the user can type a term straight away.
                SearchText.Focus();
            }
        }

        /// <summary>
        /// Switches the result list to chapter grouping. The chapter label turns blue and the
        /// relevancy label grey, the shared flags are set, and the current results are regrouped.
        /// </summary>
        private void ByChapter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ByChapter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            // These flags live on the shared OfflineModel instance, so they stay set for later
            // searches. searchCompleted reads chapterVisibilty to decide whether to regroup new
            // results.
            OfflineModel.Instance.relevencyVisibilty = Visibility.Collapsed;
            OfflineModel.Instance.chapterVisibilty = Visibility.Visible;
            Categorize();
        }

        /// <summary>
        /// Copies the shared visibility flags onto every result in the bound list. In chapter mode
        /// it also shows only the first item of each run of equal Chapter values.
        /// </summary>
        private void Categorize()
        {
            // The cast assumes baseList is bound to an ObservableCollection of PDFSearchModel.
            // When nothing is bound, PDFList is null.
            var PDFList = (System.Collections.ObjectModel.ObservableCollection<PDFSearchModel>)baseList.ItemsSource;
            try
            {
                // The first item's chapter starts the run. On an empty or null list this line
                // throws, the empty catch swallows the error, and the list is rebound unchanged.
                string Chapter = PDFList[0].Chapter;
                for (int i = 0; i < PDFList.Count; i++)
                {
                    PDFList[i].RelevencyVisibilty = OfflineModel.Instance.relevencyVisibilty;
                    PDFList[i].ChapterVisibilty = OfflineModel.Instance.chapterVisibilty;
                    // The first item is always visible. In relevancy mode every item is made
                    // visible, so grouping applies only when chapterVisibilty is Visible.
                    if (i != 0 && OfflineModel.Instance.chapterVisibilty == Visibility.Visible)
                    {
                        // Chapters only have to differ from the run before them, not from all
                        // earlier chapters. For example, chapters A, A, B, A give visible,
                        // collapsed, visible, visible.
                        if (PDFList[i].Chapter == Chapter)
                            PDFList[i].visible = Visibility.Collapsed;
                        else
                        {
                            PDFList[i].visible = Visibility.Visible;
                            Chapter = PDFList[i].Chapter;
                        }
                    }
                    else
                        PDFList[i].visible = Visibility.Visible;
                }
            }
            catch (Exception)
            { }

            // Setting ItemsSource to null and back to the same collection makes the list rebuild
            // its item containers, so the changed per-item values are read again.
            baseList.ItemsSource = null;
            baseList.ItemsSource = PDFList;
        }

        /// <summary>
        /// Switches back to relevancy order. It swaps the label colours, sets the shared flags so
        /// every result is shown, and reapplies them through Categorize.
        /// </summary>
        private void ByRelevancy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ByRelevancy.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0F5DD5"));
            ByChapter.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
            OfflineModel.Instance.relevencyVisibilty = Visibility.Visible;
            OfflineModel.Instance.chapterVisibilty = Visibility.Collapsed;
            Categorize();
        }

        /// <summary>
        /// Runs the text search on the document currently shown in the PDF view. Results come back
        /// through searchCompleted.
        /// </summary>
        private void PDFSearch()
        {
            // This assumes the first child of PDFGrid is the PDFViewControl; any other element
            // there makes the cast throw.
            var child = (PDFViewControl)PDFGrid.Children[0];
            PDFSearch pdfSearch = new PDFSearch(child.Current_View);
            // A new PDFSearch object is made on every call. The handler is attached before
            // execute, so a completion raised during execute is still received.
            pdfSearch.searchCompletelyEvent += searchCompleted;
            // The term is read from the box again at this point. Text typed after Return but
            // before the dispatcher runs this is what gets searched.
            pdfSearch.execute(SearchText.Text.Trim());
        }

        /// <summary>
        /// Binds the collection it is given straight to the result list, with no progress ring or
        /// empty-result handling.
        /// </summary>
        private void searchProgress(System.Collections.ObjectModel.ObservableCollection<PDFSearchModel> searchList)
        {
            baseList.ItemsSource = searchList;
        }

        /// <summary>
        /// Rebuilds the TextBlock as three runs so the first case-insensitive match of PartToFormat
        /// is drawn with a yellow background and the given weight. For example, "Heat transfer
        /// basics" with "TRANSFER" gives "Heat ", "transfer" and " basics". Only the first
        /// occurrence is marked.
        /// </summary>
        internal static void FormatText(ref TextBlock tb, string PartToFormat, FontWeight FontWeight)
        {
            try
            {
                string text = tb.Text;
                // The existing inlines are cleared before the runs are built from the saved text,
                // so the rebuilt text has no duplicated content.
                tb.Inlines.Clear();
                Run r = new Run();
                // When the term does not occur, IndexOf returns -1 and Substring throws. The empty
                // catch below then swallows the error.
                r.Text = text.Substring(0, text.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase));
                tb.Inlines.Add(r);

                r = new Run();
                // The highlighted run is cut from the original text, not from PartToFormat, so it
                // keeps the document's own letter case.
                r.Text = text.Substring(text.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase), PartToFormat.Length);
                r.FontWeight = FontWeight;
                r.Background = Brushes.Yellow;
                tb.Inlines.Add(r);

                r = new Run();
                var startIndex = text.IndexOf(PartToFormat, StringComparison.OrdinalIgnoreCase);
                // The tail starts right after the match; with the example above, that is index 5 +
                // 8 = 13, giving " basics".
                r.Text = text.Substring(startIndex + PartToFormat.Length);

                tb.Inlines.Add(r);
            }
            catch { }
        }

        /// <summary>
        /// Called by PDFSearch when the search ends. It logs an insight record when Scholar is set,
        /// then stops the progress ring, binds the results and updates grouping and the no-result
        /// message.
        /// </summary>
        private void searchCompleted(System.Collections.ObjectModel.ObservableCollection<PDFSearchModel> searchList)
        {
            Console.WriteLine("Search Completed ::searchCompleted");


            // Insight data is gathered only when Scholar is set on the shared OfflineModel.
            if (OfflineModel.Instance.Scholar)
            {
                string userName = "";
                // The user details come from the first account in BookShelfViewModel, so at least
                // one account has to exist here.
                userName = BookShelfViewModel.Instance.Accounts[0].username.ToString();
                ScholarInsightModel Dataset = new ScholarInsightModel();
                Dataset.DamsId = ReaderViewModel.Instance.Book.dams_id;
                Dataset.UserId = ReaderViewModel.Instance.Book.user_id;
                Dataset.SiteId = ReaderViewModel.Instance.Book.site_id;
                Dataset.FileFormat = ReaderViewModel.Instance.Book.fileformat;
                Dataset.Event_type = ScholarInsightType.SEARCHRESULT.Value;
                Dataset.EventTime = DateConversion.Instance.Millis;
                // The open book is matched by dams_id, compared as a string, and by site_id.
                // Publish date, institution and ISBN are taken from this match.
                BSBookModel book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
                string Isbn = book.ISBN10.ToString();
                // An ISBN10 of "0" or empty text falls back to ISBN13.
                if (Isbn == "0" || string.IsNullOrEmpty(Isbn))
                    Isbn = book.ISBN13.ToString();
                Dataset.Isbn = Isbn;
                Dataset.TenantId = OfflineModel.Instance.TenantId;
                Dataset.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
                Dataset.PublishDate = book.published_date_str;
                Dataset.InstitutionId = book.institution_id;
                Dataset.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
                // Search events send empty chapter and section titles and a ChapterCount of "0";
                // only the page, keyword and identifiers carry values.
                Dataset.ChapterTitle = "";
                Dataset.SectitonTitle = "";
                Dataset.PageNumber = OfflineModel.Instance.gotoPage.ToString();
                Dataset.MetricType = ScholarInsightType.ITEMREQUEST.Value;
                // The keyword is the raw box text, not trimmed, unlike the term that was searched.
                Dataset.SearchKeyword = SearchText.Text.ToString();
                Dataset.AppUUID = ReaderViewModel.Instance.encryptKey;
                Dataset.SessionID = OfflineModel.Instance.SessionId;
                Dataset.ChapterCount = "0";
                ScholarInsightCommand zallenorInsightCmd = new ScholarInsightCommand();
                zallenorInsightCmd.DataModel = Dataset;
                // Both handlers are attached before SetOfflineInsight runs, so the command can
                // report success or failure during that call.
                zallenorInsightCmd.CompleteEvent += zallenorInsightCmd_CompleteEvent;
                zallenorInsightCmd.ErrorEvent += zallenorInsightCmd_ErrorEvent;
                zallenorInsightCmd.SetOfflineInsight(Dataset);
            }


            // The UI updates happen after the insight step, so they run whether or not Scholar is
            // set.
            progressRing.IsActive = false;
            baseList.ItemsSource = searchList;
            // If the box was emptied while the search ran, regrouping and the no-result message
            // are skipped. The results are still bound.
            if (SearchText.Text != "")
            {
                // Only chapter mode is reapplied here. In relevancy mode the items keep the
                // visibility values PDFSearch gave them.
                if (OfflineModel.Instance.chapterVisibilty == Visibility.Visible)
                    Categorize();
                // NoResult is shown only when the completed search returns zero items.
                if (searchList.Count > 0)
                    NoResult.Visibility = Visibility.Collapsed;
                else
                    NoResult.Visibility = Visibility.Visible;
            }



        }

        /// <summary>
        /// Toggles the search panel. hideScreeens is called in both branches, and the panel is
        /// shown only when it was not visible before.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {


            if (searchGridBorder.IsVisible)
                hideScreeens();
            else
            {
                hideScreeens();
                searchGridBorder.Visibility = Visibility.Visible;
            }




            // The category panel follows the shared categorizedSearch setting. It is set on every
            // click, whether the panel is being opened or closed.
            if (OfflineModel.Instance.categorizedSearch)
                categoryPanel.Visibility = Visibility.Visible;
            else
                categoryPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs as each result TextBlock loads and highlights the search term in it.
        /// </summary>
        private void txtResult_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            // The term is the box's current trimmed text. If the box changed after the search ran,
            // the new text is what gets highlighted.
            FormatText(ref tb, SearchText.Text.Trim(), FontWeights.Normal);
        }

        /// <summary>
        /// Moves the PDF view to the chosen result and selects that result's highlights.
        /// </summary>
        private void baseList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PDFSearchModel result = baseList.SelectedItem as PDFSearchModel;
            // SelectedItem is null when the selection is cleared, for example when ItemsSource is
            // reset, so nothing is navigated then.
            if (result != null)
            {
                var child = (PDFViewControl)PDFGrid.Children[0];
                // PageNo is cast to int for SetCurrentPage. The page is changed before Select is
                // called with the stored highlights.
                child.Current_View.SetCurrentPage((int)result.PageNo);
                child.Current_View.Select(result.highlights);
            }
        }
    }
}

/*
 * Prints a page range of the open book's PDF through the system print dialog, optionally with a
 * text watermark, and runs the print job on a background worker. execute copies the shared
 * PrintModel.Instance settings, opens the book's PDF and presets the dialog's page range from
 * those settings. Once the user confirms, it adds the page numbers in userUpdatedPageArray to the
 * per-user, per-book record in the application settings. It then copies the chosen pages into a
 * new PDFDoc, stamps the watermark on that copy, builds a PrinterMode from the dialog's choices
 * via setPage, and hands everything to BackgroundPrintTask. bgPrintWorker_RunWorkerCompleted
 * reports to the user any failure that escapes that task.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using pdftron.PDF;
using pdftron.PDF.Tools;
using PDFPrintClass;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using pdftron.Common;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Properties;

namespace WinOfflineReader.Commands
{
    class PrintPageSettingCommand
    {
        int autoIncreament =0;
        public void execute(WinOfflineReader.View.PDFViewControl view, string cpPdfPath)
        {
            autoIncreament = 1;
            PrintModel settings = null;
            settings = new PrintModel();

            // Copies the current print settings from the shared PrintModel.Instance into a new
            // PrintModel. Later writes to this copy, such as the blank defaults WatermarkText puts
            // into watermarkTextPosition and watermarkTextSource, replace fields on the copy only
            // and leave the shared instance unchanged.
            settings.bookid = PrintModel.Instance.bookid;
            settings.pageRange = PrintModel.Instance.pageRange;
            settings.pageRangeType = PrintModel.Instance.pageRangeType;
            settings.printEnabled = PrintModel.Instance.printEnabled;
            settings.watermarkText = PrintModel.Instance.watermarkText;
            settings.watermarkTextPosition = PrintModel.Instance.watermarkTextPosition;
            settings.watermarkTextSource = PrintModel.Instance.watermarkTextSource;
            settings.watermarkImage = PrintModel.Instance.watermarkImage;
            settings.watermarkImageName = PrintModel.Instance.watermarkImagePosition;
            settings.watermarkImagePosition = PrintModel.Instance.watermarkImageName;

            // Printing goes ahead only when printEnabled is true in the copied settings. Otherwise
            // the user sees a "not available" toast and no document is opened.
            if (settings != null && settings.printEnabled)
            {
                // Builds the book's local PDF path from the user's Documents folder, then
                // ApplicationFolder, site_id, user_id and dams_id as nested folders, ending in a
                // file named "pdf-" plus dams_id plus ".pdf". For example, a dams_id of 77 ends
                // the path in 77, then pdf-77.pdf.
                string pdfPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar 
                    + OfflineModel.Instance.ApplicationFolder + "\\" + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.site_id.ToString() + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.user_id.ToString()+ Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.dams_id.ToString()+Path.DirectorySeparatorChar+"pdf-" + ReaderViewModel.Instance.Book.dams_id.ToString() + ".pdf";

                // When the book's applyrule is anything other than "0", the caller-supplied
                // cpPdfPath replaces the built path. That file is then both the page source and
                // the path passed to the printer arguments.
                if(ReaderViewModel.Instance.Book.applyrule!="0")
                {
                    pdfPath = cpPdfPath;
                }
                // Opens the source document and initialises its security handler, which PDFNet
                // requires before the pages of an encrypted PDF can be read. The pages copied into
                // printDoc later come from this document.
                PDFDoc doc = new PDFDoc(pdfPath);
                doc.InitSecurityHandler();

                string path = pdfPath;
                // With a null view, nothing is printed and no message is shown.
                if (view != null)
                {
                    int docLength = view.GetPageCount();
                    int startPage = 0;
                    int endPage = 0;
                    // Works out a page span from the viewer's layout. In facing mode it is the
                    // current page and the next one. In facing-with-cover mode it is the previous
                    // page and the current one, except on page 1, where both ends become 1
                    // (current page 4 gives 3 to 4, page 1 gives 1 to 1). In every other mode it
                    // runs from the current page to the last page.
                    switch (view.getPresentationMode())
                    {
                        case PDFViewWPF.PagePresentationMode.e_facing:
                            startPage = view.GetCurrentPageNumber(); endPage = startPage +1;
                            break;
                        case PDFViewWPF.PagePresentationMode.e_facing_cover:
                            startPage = view.GetCurrentPageNumber() -1; endPage = view.GetCurrentPageNumber();
                            if (endPage == 1) startPage = 1;
                            break;
                        default: startPage = view.GetCurrentPageNumber(); endPage = docLength;
                            break;
                    }

                    // The printed range defaults to start 1 and end 0. Only the PERCENTAGE and
                    // PAGES range types below overwrite these values, so any other type keeps an
                    // end lower than the start.
                    int printStartPages = 1;
                    int printEndPages = 0;


                    PrinterMode mode = new PrinterMode();
                    PrinterSettings printerSettings = new PrinterSettings();

                    // The worker's handlers are attached before the dialog opens. The job itself
                    // starts only after the user confirms, so cancelling the dialog leaves the
                    // worker unused.
                    BackgroundWorker bgPrintWorker = new BackgroundWorker();
                    bgPrintWorker.DoWork += new DoWorkEventHandler(BackgroundPrintTask);
                    bgPrintWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgPrintWorker_RunWorkerCompleted);

                    PrintDialog printDlg = new PrintDialog();
                   
                    // Both range types take the first and last page to print from
                    // PrintModel.Instance rather than from the view. In the PAGES case, if reading
                    // endPage throws, the range is reduced to the single start page.
                    switch (settings.pageRangeType)
                    {
                        case "PERCENTAGE":
                            try
                            {
                                printStartPages = PrintModel.Instance.startPage;
                                printEndPages = PrintModel.Instance.endPage;
                            }
                            catch
                            {
                                printEndPages = PrintModel.Instance.endPage;
                            }
                            break;
                        case "PAGES": printStartPages = PrintModel.Instance.startPage;
                            try
                            {
                                printEndPages = PrintModel.Instance.endPage;
                            }
                            catch (Exception)
                            {
                                printEndPages = PrintModel.Instance.startPage;
                            }
                           
                            break;

                    }

                    PDFDoc printDoc = new PDFDoc();
                    
                    // Turns off every page-selection option in the dialog, so the user cannot
                    // change the range. From/To are preset only to show the range fixed by the
                    // settings above.
                    printDlg.AllowCurrentPage = false;
                    printDlg.AllowPrintToFile = false;
                    printDlg.AllowSelection = false;
                    printDlg.AllowSomePages = false;
                    printDlg.PrintToFile = false;
                    printDlg.PrinterSettings.FromPage = printStartPages;
                    printDlg.PrinterSettings.ToPage = printEndPages;

                    DialogResult result = printDlg.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // The key joins the user id and book id with " $ " (user "u1" and book
                        // "b9" give "u1 $ b9"). The stored printUserInfo setting must hold a JSON
                        // object that maps such keys to comma-separated page lists.
                        string keyId = PrintModel.Instance.userId + " $ " + PrintModel.Instance.bookid;
                        string _data = Settings.Default["printUserInfo"].ToString();
                        Dictionary<string, string> _arryObj = JsonConvert.DeserializeObject<Dictionary<string, string>>(_data);

                        String existingPage = "";
                        if (_arryObj.ContainsKey(keyId))
                        {
                            existingPage = _arryObj[keyId];
                        }

                        // Adds each entry of userUpdatedPageArray to the stored list for this key,
                        // with a comma before each one. For example, stored "3,4" plus entries 5
                        // and 6 gives "3,4,5,6". A blank stored value starts the list with the
                        // first entry, and repeated pages are kept as they are.
                        for (int i = 0; i <= PrintModel.Instance.userUpdatedPageArray.Count - 1; i++)
                        {
                            if (string.IsNullOrWhiteSpace(existingPage))
                            {
                                existingPage = PrintModel.Instance.userUpdatedPageArray[i].ToString() ?? "";
                            }
                            else
                            {
                                existingPage = existingPage + "," + PrintModel.Instance.userUpdatedPageArray[i].ToString();
                            }

                        }

                        // Writes the merged list back under the key, adding the key if it was
                        // missing, and passes the whole dictionary to PrintModel. This happens
                        // before any page is printed, as soon as the dialog returns OK.
                        _arryObj[keyId] = existingPage;
                        PrintModel.Instance.setPrintUserProperties(_arryObj);

                        // Takes the printer, copy count and collation chosen in the dialog. The
                        // PrinterName and DefaultPageSettings read below also come from this
                        // PrinterSettings object.
                        printerSettings = printDlg.PrinterSettings;
                        mode.SetCopyCount(printerSettings.Copies);
                        mode.SetCollation(printerSettings.Collate);
                        printDoc = new PDFDoc();

                        if (settings.pageRangeType == "PERCENTAGE" || settings.pageRangeType == "PAGES" )
                        {
                            // Fills printDoc by inserting each page at the front, walking from the
                            // last page down to the first. This keeps the pages in reading order:
                            // for the range 3 to 5, page 5 goes in first, then 4 before it, then
                            // 3, giving 3, 4, 5. The page numbers are 1-based indexes into the
                            // source document.
                            for (int i = printEndPages; i >= printStartPages; i--)
                            {

                                printDoc.PageInsert(printDoc.GetPageIterator(), doc.GetPage(i));
                            }
                        }

                        // Orientation follows the Landscape flag of the printer's default page
                        // settings. Auto-rotate, auto-center and FitPage scaling are set so each
                        // page is fitted to the sheet.
                        PageSettings pageSettings = printerSettings.DefaultPageSettings;
                        mode.SetAutoRotate(true);
                        mode.SetAutoCenter(true);
                        if (pageSettings.Landscape)
                        {
                            mode.SetOrientation(PrinterMode.Orientation.Landscape);
                        }
                        else
                        {
                            mode.SetOrientation(PrinterMode.Orientation.Portrait);
                        }

                        mode.SetScaleType(PrinterMode.ScaleType.FitPage);
                        // Converts the printer's paper kind through setPage. If reading the paper
                        // size throws, the error goes to the console and the mode falls back to
                        // A4.
                        try
                        {
                            mode.SetPaperSize(setPage(pageSettings.PaperSize.Kind));
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("PrintSetting Error:" + e);
                            // Default as A4 size
                            mode.SetPaperSize(PrinterMode.PaperSize.A4);
                        }

                        // The watermark is stamped on the printDoc copy only, never on the source
                        // file. The copy, the printer name, the source path, the page settings and
                        // the mode are then given to the background worker, and execute returns
                        // without waiting for the print to finish.
                        if (settings.watermarkText) WatermarkText(printDoc, settings);

                        // Print the doc                                
                        bgPrintWorker.RunWorkerAsync(new WinOfflineReader.View.PdfView.PrinterArguments(printDoc, printerSettings.PrinterName, path, pageSettings, mode, null));
                    }
                }
            }else
            {
                Toast.Show(Properties.Resources.Print_functionality_currently_not_available);
            }
        }
        /// <summary>
        /// Runs when the background print finishes. BackgroundPrintTask catches exceptions thrown
        /// by the print call itself, so e.Error is set only by exceptions raised outside that try
        /// block, such as the argument cast or the read unlock.
        /// </summary>
        void bgPrintWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The message joins the localised "printing failed" text, a colon, two line breaks
                // and the exception message.
                Toast.Show(string.Format(WinOfflineReader.Properties.Resources.Printing_failed + ": {0}{0}{1}", Environment.NewLine, e.Error.Message));
            }
        }



        /// <summary>
        /// Worker body, which runs off the UI thread. It unpacks the PrinterArguments built in
        /// execute and prints the document with PDFPrint while holding a read lock on it. The lock
        /// is released in the finally block whether or not printing succeeds.
        /// </summary>
        private void BackgroundPrintTask(object sender, DoWorkEventArgs e)
        {
            WinOfflineReader.View.PdfView.PrinterArguments printArgsFromTask = (WinOfflineReader.View.PdfView.PrinterArguments)e.Argument;

            try
            {
                printArgsFromTask.DocToPrint.LockRead();
                PDFPrintClass.PDFPrint printObj = new PDFPrintClass.PDFPrint();
                printObj.Execute(printArgsFromTask);

            }
            catch (Exception ex)
            {
                try
                {
                    // Print failures are logged as one line appended to the application log file
                    // and are not rethrown, so the completion handler does not report them to the
                    // user. Any error while writing the log is ignored.
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=Background Print ,message=" + ex.Message });
                }
                catch (Exception ) {

                }


            }
            finally
            {
                printArgsFromTask.DocToPrint.UnlockRead();
            }
        }

        /// <summary>
        /// Stamps settings.watermarkTextSource as light black text on every page of doc, first
        /// removing stamps already on it. The position comes from settings.watermarkTextPosition.
        /// PDFNet errors are written to the console and swallowed, so printing goes on without a
        /// watermark; other exception types propagate back to execute.
        /// </summary>
        private void WatermarkText(PDFDoc doc, PrintModel settings)
        {
            try
            {
                #region WatermarkText
                using (Stamper s = new Stamper(Stamper.SizeType.e_relative_scale,
                                      1,        // Size relative to chosen size type
                                      0.4))
                {
                    doc.InitSecurityHandler();

                    // A null or empty position becomes a string of spaces. That string matches no
                    // case below, so it falls to the centered default.
                    if (string.IsNullOrEmpty(settings.watermarkTextPosition))
                    {
                        settings.watermarkTextPosition = "            ";
                    }

                    // The position codes are MID, TL, TR, BL and BR, each setting the matching
                    // horizontal and vertical alignment. Any other value, the blank default
                    // included, centers the text both ways.
                    switch (settings.watermarkTextPosition)
                    {
                        case "MID":
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_center, Stamper.VerticalAlignment.e_vertical_center);
                            break;

                        case "TL":
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_left, Stamper.VerticalAlignment.e_vertical_top);
                            break;

                        case "TR":
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_right, Stamper.VerticalAlignment.e_vertical_top);
                            break;

                        case "BL":
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_left, Stamper.VerticalAlignment.e_vertical_bottom);
                            break;

                        case "BR":
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_right, Stamper.VerticalAlignment.e_vertical_bottom);
                            break;
                        default:
                            s.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_center, Stamper.VerticalAlignment.e_vertical_center);
                            break;
                    }

                    //Set the opacity or 'darkness' of the watermark text.
                    s.SetOpacity(0.1);
                    // Sets the stamp color to black; together with the 0.1 opacity above, this
                    // gives the light text.
                    s.SetFontColor(new ColorPt(0, 0, 0));

                    // Clear any preexisting stamps that may have been applied previously.
                    Stamper.DeleteStamps(doc,
                                       new PageSet(1,
                                                   doc.GetPageCount(),
                                                   PageSet.Filter.e_all));


                    // Covers every page of the copied document, from 1 to its page count, the same
                    // span whose old stamps were just deleted.
                    PageSet p = new PageSet(1, doc.GetPageCount());

                    // A null or empty watermark source is replaced with spaces, so the stamped
                    // text is never null or empty.
                    if (string.IsNullOrEmpty(settings.watermarkTextSource))
                    {
                        settings.watermarkTextSource = "            ";
                    }
                    s.StampText(doc, settings.watermarkTextSource.ToString(), p);
                }
                #endregion WatermarkText
            }
            catch (pdftron.Common.PDFNetException exp)
            {
                Console.WriteLine(exp.Message);
            }
        }

        /// <summary>
        /// Maps a System.Drawing PaperKind to the PrinterMode paper size of the same name. APlus is
        /// the one kind mapped to a differently named size, A4Plus. Any kind not listed, for
        /// example a custom size, falls back to A4, the same size execute uses when this lookup
        /// fails.
        /// </summary>
        private PrinterMode.PaperSize setPage(PaperKind Kind)
        {
            PrinterMode.PaperSize kindPrinter = PrinterMode.PaperSize.A4;

            switch (Kind)
            {
                case PaperKind.A2:
                    kindPrinter = PrinterMode.PaperSize.A2;
                    break;
                case PaperKind.A3:
                    kindPrinter = PrinterMode.PaperSize.A3;
                    break;
                case PaperKind.A3Extra:
                    kindPrinter = PrinterMode.PaperSize.A3Extra;
                    break;
                case PaperKind.A3ExtraTransverse:
                    kindPrinter = PrinterMode.PaperSize.A3ExtraTransverse;
                    break;
                case PaperKind.A3Rotated:
                    kindPrinter = PrinterMode.PaperSize.A3Rotated;
                    break;
                case PaperKind.A3Transverse:
                    kindPrinter = PrinterMode.PaperSize.A3Transverse;
                    break;
                case PaperKind.A4:
                    kindPrinter = PrinterMode.PaperSize.A4;
                    break;
                case PaperKind.A4Extra:
                    kindPrinter = PrinterMode.PaperSize.A4Extra;
                    break;
                case PaperKind.A4Plus:
                    kindPrinter = PrinterMode.PaperSize.A4Plus;
                    break;
                case PaperKind.A4Rotated:
                    kindPrinter = PrinterMode.PaperSize.A4Rotated;
                    break;
                case PaperKind.A4Small:
                    kindPrinter = PrinterMode.PaperSize.A4Small;
                    break;
                case PaperKind.A4Transverse:
                    kindPrinter = PrinterMode.PaperSize.A4Transverse;
                    break;
                case PaperKind.A5:
                    kindPrinter = PrinterMode.PaperSize.A5;
                    break;
                case PaperKind.A5Extra:
                    kindPrinter = PrinterMode.PaperSize.A5Extra;
                    break;
                case PaperKind.A5Rotated:
                    kindPrinter = PrinterMode.PaperSize.A5Rotated;
                    break;
                case PaperKind.A5Transverse:
                    kindPrinter = PrinterMode.PaperSize.A5Transverse;
                    break;
                case PaperKind.A6:
                    kindPrinter = PrinterMode.PaperSize.A6;
                    break;
                case PaperKind.A6Rotated:
                    kindPrinter = PrinterMode.PaperSize.A6Rotated;
                    break;
                case PaperKind.APlus:
                    kindPrinter = PrinterMode.PaperSize.A4Plus;
                    break;
                case PaperKind.B4:
                    kindPrinter = PrinterMode.PaperSize.B4;
                    break;
                case PaperKind.B4Envelope:
                    kindPrinter = PrinterMode.PaperSize.B4Envelope;
                    break;
                case PaperKind.B4JisRotated:
                    kindPrinter = PrinterMode.PaperSize.B4JisRotated;
                    break;
                case PaperKind.B5:
                    kindPrinter = PrinterMode.PaperSize.B5;
                    break;
                case PaperKind.B5Envelope:
                    kindPrinter = PrinterMode.PaperSize.B5Envelope;
                    break;
                case PaperKind.B5Extra:
                    kindPrinter = PrinterMode.PaperSize.B5Extra;
                    break;
                case PaperKind.B5JisRotated:
                    kindPrinter = PrinterMode.PaperSize.B5JisRotated;
                    break;
                case PaperKind.B5Transverse:
                    kindPrinter = PrinterMode.PaperSize.B5Transverse;
                    break;
                case PaperKind.B6Envelope:
                    kindPrinter = PrinterMode.PaperSize.B6Envelope;
                    break;
                case PaperKind.B6Jis:
                    kindPrinter = PrinterMode.PaperSize.B6Jis;
                    break;
                case PaperKind.B6JisRotated:
                    kindPrinter = PrinterMode.PaperSize.B6JisRotated;
                    break;
                case PaperKind.C3Envelope:
                    kindPrinter = PrinterMode.PaperSize.C3Envelope;
                    break;
                case PaperKind.C4Envelope:
                    kindPrinter = PrinterMode.PaperSize.C4Envelope;
                    break;
                case PaperKind.C5Envelope:
                    kindPrinter = PrinterMode.PaperSize.C5Envelope;
                    break;
                case PaperKind.C65Envelope:
                    kindPrinter = PrinterMode.PaperSize.C65Envelope;
                    break;
                case PaperKind.C6Envelope:
                    kindPrinter = PrinterMode.PaperSize.C6Envelope;
                    break;
                case PaperKind.CSheet:
                    kindPrinter = PrinterMode.PaperSize.CSheet;
                    break;
                case PaperKind.DLEnvelope:
                    kindPrinter = PrinterMode.PaperSize.DLEnvelope;
                    break;
                case PaperKind.DSheet:
                    kindPrinter = PrinterMode.PaperSize.DSheet;
                    break;
                case PaperKind.ESheet:
                    kindPrinter = PrinterMode.PaperSize.ESheet;
                    break;
                case PaperKind.Executive:
                    kindPrinter = PrinterMode.PaperSize.Executive;
                    break;
                case PaperKind.Folio:
                    kindPrinter = PrinterMode.PaperSize.Folio;
                    break;
                case PaperKind.GermanLegalFanfold:
                    kindPrinter = PrinterMode.PaperSize.GermanLegalFanfold;
                    break;
                case PaperKind.GermanStandardFanfold:
                    kindPrinter = PrinterMode.PaperSize.GermanStandardFanfold;
                    break;
                case PaperKind.InviteEnvelope:
                    kindPrinter = PrinterMode.PaperSize.InviteEnvelope;
                    break;
                case PaperKind.IsoB4:
                    kindPrinter = PrinterMode.PaperSize.IsoB4;
                    break;
                case PaperKind.ItalyEnvelope:
                    kindPrinter = PrinterMode.PaperSize.ItalyEnvelope;
                    break;
                case PaperKind.JapaneseDoublePostcardRotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseDoublePostcardRotated;
                    break;
                case PaperKind.JapaneseEnvelopeChouNumber3:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeChouNumber3;
                    break;
                case PaperKind.JapaneseEnvelopeChouNumber3Rotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeChouNumber3Rotated;
                    break;
                case PaperKind.JapaneseEnvelopeChouNumber4:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeChouNumber4;
                    break;
                case PaperKind.JapaneseEnvelopeChouNumber4Rotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeChouNumber4Rotated;
                    break;
                case PaperKind.JapaneseEnvelopeKakuNumber2:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeKakuNumber2;
                    break;
                case PaperKind.JapaneseEnvelopeKakuNumber2Rotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeKakuNumber2Rotated;
                    break;
                case PaperKind.JapaneseEnvelopeKakuNumber3:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeKakuNumber3;
                    break;
                case PaperKind.JapaneseEnvelopeKakuNumber3Rotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeKakuNumber3Rotated;
                    break;
                case PaperKind.JapaneseEnvelopeYouNumber4:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeYouNumber4;
                    break;
                case PaperKind.JapaneseEnvelopeYouNumber4Rotated:
                    kindPrinter = PrinterMode.PaperSize.JapaneseEnvelopeYouNumber4Rotated;
                    break;
                case PaperKind.JapanesePostcard:
                    kindPrinter = PrinterMode.PaperSize.JapanesePostcard;
                    break;
                case PaperKind.JapanesePostcardRotated:
                    kindPrinter = PrinterMode.PaperSize.JapanesePostcardRotated;
                    break;
                case PaperKind.Ledger:
                    kindPrinter = PrinterMode.PaperSize.Ledger;
                    break;
                case PaperKind.Legal:
                    kindPrinter = PrinterMode.PaperSize.Legal;
                    break;
                case PaperKind.LegalExtra:
                    kindPrinter = PrinterMode.PaperSize.LegalExtra;
                    break;
                case PaperKind.Letter:
                    kindPrinter = PrinterMode.PaperSize.Letter;
                    break;
                case PaperKind.LetterExtra:
                    kindPrinter = PrinterMode.PaperSize.LetterExtra;
                    break;
                case PaperKind.LetterExtraTransverse:
                    kindPrinter = PrinterMode.PaperSize.LetterExtraTransverse;
                    break;
                case PaperKind.LetterPlus:
                    kindPrinter = PrinterMode.PaperSize.LetterPlus;
                    break;
                case PaperKind.LetterRotated:
                    kindPrinter = PrinterMode.PaperSize.LetterRotated;
                    break;
                case PaperKind.LetterSmall:
                    kindPrinter = PrinterMode.PaperSize.LetterSmall;
                    break;
                case PaperKind.LetterTransverse:
                    kindPrinter = PrinterMode.PaperSize.LetterTransverse;
                    break;
                case PaperKind.MonarchEnvelope:
                    kindPrinter = PrinterMode.PaperSize.MonarchEnvelope;
                    break;
                case PaperKind.Note:
                    kindPrinter = PrinterMode.PaperSize.Note;
                    break;
                case PaperKind.Number10Envelope:
                    kindPrinter = PrinterMode.PaperSize.Number10Envelope;
                    break;
                case PaperKind.Number11Envelope:
                    kindPrinter = PrinterMode.PaperSize.Number11Envelope;
                    break;
                case PaperKind.Number12Envelope:
                    kindPrinter = PrinterMode.PaperSize.Number12Envelope;
                    break;
                case PaperKind.Number14Envelope:
                    kindPrinter = PrinterMode.PaperSize.Number14Envelope;
                    break;
                case PaperKind.Number9Envelope:
                    kindPrinter = PrinterMode.PaperSize.Number9Envelope;
                    break;
                case PaperKind.Prc16K:
                    kindPrinter = PrinterMode.PaperSize.Prc16K;
                    break;
                case PaperKind.Prc16KRotated:
                    kindPrinter = PrinterMode.PaperSize.Prc16KRotated;
                    break;
                case PaperKind.Prc32K:
                    kindPrinter = PrinterMode.PaperSize.Prc32K;
                    break;
                case PaperKind.Prc32KBig:
                    kindPrinter = PrinterMode.PaperSize.Prc32KBig;
                    break;
                case PaperKind.Prc32KBigRotated:
                    kindPrinter = PrinterMode.PaperSize.Prc32KBigRotated;
                    break;
                case PaperKind.Prc32KRotated:
                    kindPrinter = PrinterMode.PaperSize.Prc32KRotated;
                    break;
                case PaperKind.PrcEnvelopeNumber1:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber1;
                    break;
                case PaperKind.PrcEnvelopeNumber10:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber10;
                    break;
                case PaperKind.PrcEnvelopeNumber10Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber10Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber1Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber1Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber2:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber2;
                    break;
                case PaperKind.PrcEnvelopeNumber2Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber2Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber3:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber3;
                    break;
                case PaperKind.PrcEnvelopeNumber3Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber3Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber4:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber4;
                    break;
                case PaperKind.PrcEnvelopeNumber4Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber4Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber5:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber5;
                    break;
                case PaperKind.PrcEnvelopeNumber5Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber5Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber6:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber6;
                    break;
                case PaperKind.PrcEnvelopeNumber6Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber6Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber7:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber7;
                    break;
                case PaperKind.PrcEnvelopeNumber7Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber7Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber8:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber8;
                    break;
                case PaperKind.PrcEnvelopeNumber8Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber8Rotated;
                    break;
                case PaperKind.PrcEnvelopeNumber9:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber9;
                    break;
                case PaperKind.PrcEnvelopeNumber9Rotated:
                    kindPrinter = PrinterMode.PaperSize.PrcEnvelopeNumber9Rotated;
                    break;
                case PaperKind.Quarto:
                    kindPrinter = PrinterMode.PaperSize.Quarto;
                    break;
                case PaperKind.Standard10x11:
                    kindPrinter = PrinterMode.PaperSize.Standard10x11;
                    break;
                case PaperKind.Standard10x14:
                    kindPrinter = PrinterMode.PaperSize.Standard10x14;
                    break;
                case PaperKind.Standard11x17:
                    kindPrinter = PrinterMode.PaperSize.Standard11x17;
                    break;
                case PaperKind.Standard12x11:
                    kindPrinter = PrinterMode.PaperSize.Standard12x11;
                    break;
                case PaperKind.Standard15x11:
                    kindPrinter = PrinterMode.PaperSize.Standard15x11;
                    break;
                case PaperKind.Standard9x11:
                    kindPrinter = PrinterMode.PaperSize.Standard9x11;
                    break;
                case PaperKind.Statement:
                    kindPrinter = PrinterMode.PaperSize.Statement;
                    break;
                case PaperKind.Tabloid:
                    kindPrinter = PrinterMode.PaperSize.Tabloid;
                    break;
                case PaperKind.TabloidExtra:
                    kindPrinter = PrinterMode.PaperSize.TabloidExtra;
                    break;
                case PaperKind.USStandardFanfold:
                    kindPrinter = PrinterMode.PaperSize.USStandardFanfold;
                    break;
                default:
                    kindPrinter = PrinterMode.PaperSize.A4;
                    break;
            }
            return kindPrinter;
        }
    }
}

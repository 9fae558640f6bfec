/*
 * Prints the open book's PDF through a Windows Forms print dialog and PDFNet printing, with page
 * limits and an optional text watermark taken from the shared PrintModel. execute copies the
 * PrintModel settings and opens the PDF from either the local reader path or the given copy path.
 * It then builds the page selection: the whole book, a span chosen in the dialog, or a parsed
 * RANGE string collected in dict. The chosen pages go into a new PDFDoc, setPage maps the dialog's
 * paper onto a PrinterMode, and WatermarkText stamps the text. The result is handed to a
 * BackgroundWorker, whose BackgroundPrintTask prints under a read lock while
 * bgPrintWorker_RunWorkerCompleted reports worker errors. dict and autoIncreament are instance
 * state shared by execute and printRangePagesCalculation, and they are reset at the start of each
 * execute call.
 */
using PDFPrintClass;
using pdftron.Common;
using pdftron.PDF;
using static pdftron.PDF.PDFViewWPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.Utils;
using WinOfflineReader.View;
using WinOfflineReader.ViewModel;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Keeps the RANGE page list in instance fields rather than locals. execute resets both fields
    /// on entry, so a second call on the same instance discards the first call's page list.
    /// </summary>
    class PrintSettingCommand
    {
        /// <summary>
        /// Maps a 1-based position in the RANGE list, stored as a string key, to the page number
        /// text to print at that position. Only keys must be unique, so the same page may appear at
        /// several positions.
        /// </summary>
        Dictionary<string, string> dict;
        /// <summary>
        /// Next key for dict. It starts at 1 in execute and rises by one for each page added, so
        /// keys run "1", "2", "3" and so on with no gaps.
        /// </summary>
        int autoIncreament;
        /// <summary>
        /// Runs the flow on the calling thread up to the print dialog, then returns while printing
        /// continues on a background worker. view supplies the page count. When view is null, the
        /// document is opened but no dialog is shown and nothing prints. cpPdfPath replaces the
        /// local book file whenever the book's applyrule is not "0".
        /// </summary>
        public void execute(PDFViewControl view, string cpPdfPath)
        {
            // Resets the shared state so pages collected by an earlier call do not leak into this
            // job.
            autoIncreament = 1;
            dict = new Dictionary<string, string>(); 
            PrintModel printModel = null;
            // Works on a copy of the values in PrintModel.Instance. WatermarkText later writes
            // default strings into this copy, not into the singleton.
            printModel = new PrintModel();
            printModel.bookid = PrintModel.Instance.bookid;
            printModel.pageRange = PrintModel.Instance.pageRange;
            printModel.pageRangeType = PrintModel.Instance.pageRangeType;
            printModel.printEnabled = PrintModel.Instance.printEnabled;
            printModel.watermarkText = PrintModel.Instance.watermarkText;
            printModel.watermarkTextPosition = PrintModel.Instance.watermarkTextPosition;
            printModel.watermarkTextSource = PrintModel.Instance.watermarkTextSource;
            printModel.watermarkImage = PrintModel.Instance.watermarkImage;
            printModel.watermarkImageName = PrintModel.Instance.watermarkImagePosition;
            printModel.watermarkImagePosition = PrintModel.Instance.watermarkImageName;
            // Printing goes ahead only when printEnabled is set. Otherwise the else branch shows
            // the not-available toast.
            if (printModel != null && printModel.printEnabled)
            {
   
                // Builds the local book path from the user's Documents folder, then the
                // application folder, then folders for site_id, user_id and dams_id, and ends with
                // a file named pdf-<dams_id>.pdf. For example, dams_id 42 gives pdf-42.pdf inside
                // a folder named 42.
                string readerPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + OfflineModel.Instance.ApplicationFolder  
                + @"\" + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.site_id + Path.DirectorySeparatorChar
                + ReaderViewModel.Instance.Book.user_id + Path.DirectorySeparatorChar + ReaderViewModel.Instance.Book.dams_id + Path.DirectorySeparatorChar
                + "pdf-" + ReaderViewModel.Instance.Book.dams_id + ".pdf";
                // Any applyrule value other than "0" switches to the path passed by the caller, so
                // that file is printed instead of the local one.
                if (ReaderViewModel.Instance.Book.applyrule != "0")
                    readerPath = cpPdfPath;

                // This is the full source document. Only pages copied out of it reach the printer,
                // or the document itself when all pages are chosen.
                PDFDoc doc = new PDFDoc(readerPath);
                // PDFNet needs this before reading pages of an encrypted document. The pages
                // copied below come from this doc.
                doc.InitSecurityHandler();

                // The source path travels with the print arguments to the background task.
                string documentPath = readerPath;
                if (view != null)
                {
                    // The viewer's page count is the upper bound for the ALL prefill and for the
                    // check on a span typed into the dialog.
                    int maxPageCount = view.GetPageCount();
                    int minimum = 0;
                    int maximum = 0;
                    switch (view.getPresentationMode())
                    {
                        case PagePresentationMode.e_facing: minimum = view.GetCurrentPageNumber(); maximum = minimum + 1; break;
                        case PagePresentationMode.e_facing_cover: minimum = view.GetCurrentPageNumber() - 1; maximum = view.GetCurrentPageNumber(); if (maximum == 1) minimum = 1; break;
                        default: minimum = view.GetCurrentPageNumber(); maximum = maxPageCount; break;
                    }

                    int fromPageIdx = 1;
                    int toPageIdx = 0;
                    // pdftronPrinterSettings collects the PDFNet print options: copies, collation,
                    // orientation, scaling and paper. printerSettings is later replaced by the
                    // choices made in the dialog.
                    PrinterMode pdftronPrinterSettings = new PrinterMode();
                    PrinterSettings printerSettings = new PrinterSettings();

                    // The worker is created per call, and its DoWork and completion handlers are
                    // attached before RunWorkerAsync, so the completion handler sees the worker's
                    // outcome.
                    BackgroundWorker bgPrintWorker = new BackgroundWorker();
                    bgPrintWorker.DoWork += BackgroundPrintTask;
                    bgPrintWorker.RunWorkerCompleted += bgPrintWorker_RunWorkerCompleted;
                    // A Windows Forms dialog. Its FromPage and ToPage are prefilled below and read
                    // back after the user confirms.
                    PrintDialog PrintDialog1 = new PrintDialog();

                    // pageRangeType decides how pages are chosen. ALL lets the user pick any span
                    // in the dialog, while RANGE prints only pages from the pageRange string. Any
                    // other value adds no page to docToPrint below.
                    switch (printModel.pageRangeType)
                    {
                        case "ALL":
                            fromPageIdx = 1;
                            toPageIdx = maxPageCount;
                            // Only ALL enables the dialog's page span fields, prefilled with page
                            // 1 through the last page.
                            PrintDialog1.AllowSomePages = true;
                            break;
                        case "RANGE":
                            // Parse errors, such as a span written as "3-x", are swallowed by the
                            // empty catch. Parsing stops at the bad part, but pages already added
                            // stay in dict and still print.
                            try
                            {
                                // The RANGE format is a comma list of single pages and "a-b"
                                // spans. For example, "1,3-5,9" fills dict with 1→1, 2→3, 3→4,
                                // 4→5, 5→9. A value with a dash but no comma is treated as one
                                // span. A value with neither is treated as one page.
                                if (printModel.pageRange.Contains(','))
                                {
                                    // Each comma-separated part is either a span, handed to
                                    // printRangePagesCalculation, or a single page stored as its
                                    // raw text. That text is parsed only when pages are copied, so
                                    // a bad single entry is skipped at that point rather than
                                    // here.
                                    string[] arr = printModel.pageRange.Split(',');
                                    for (int x = 0; x < arr.Count(); x++) {
                                        if (arr[x].Contains('-'))
                                        {
                                            printRangePagesCalculation(arr[x]);
                                        }
                                        else {
                                            dict.Add(autoIncreament.ToString(), arr[x].ToString());
                                            autoIncreament++;
                                        }
                                    }
                                }
                                else if (printModel.pageRange.Contains('-'))
                                {
                                    // A single span such as "4-7" adds pages 4, 5, 6 and 7 at keys
                                    // "1" to "4".
                                    printRangePagesCalculation(printModel.pageRange);
                                }
                                else
                                {
                                    // A single page such as "12" is stored at key "1".
                                    dict.Add(autoIncreament.ToString(), printModel.pageRange);
                                    autoIncreament++;
                                }
                                // In RANGE mode the user cannot change the pages in the dialog.
                                PrintDialog1.AllowSomePages = false;
                            }
                            catch { }
                            break;
                    }

                    // Target document that receives only the pages to print. It is created again
                    // after the dialog closes with OK.
                    PDFDoc docToPrint = new PDFDoc();
                    // Printing to a file is turned off. The prefilled span is 1 to the last page
                    // for ALL, and stays 1 to 0 for RANGE, where the span fields are disabled.
                    PrintDialog1.AllowPrintToFile = false;
                    PrintDialog1.PrinterSettings.FromPage = fromPageIdx;
                    PrintDialog1.PrinterSettings.ToPage = toPageIdx;
                    // Nothing is printed unless the user confirms the dialog. Cancelling leaves
                    // the method without queuing a job.
                    if (PrintDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        printerSettings = PrintDialog1.PrinterSettings;
                        // Copies and collation chosen in the dialog are passed on to PDFNet.
                        pdftronPrinterSettings.SetCopyCount(printerSettings.Copies);
                        pdftronPrinterSettings.SetCollation(printerSettings.Collate);
                        docToPrint = new PDFDoc();
            
                        // Page selection follows the mode read before the dialog opened. The
                        // dialog's own PrintRange matters only for ALL.
                        if (printModel.pageRangeType == "ALL")
                        {
                            // A span chosen in the dialog is copied page by page, and AllPages
                            // prints the opened document itself. For any other PrintRange value,
                            // docToPrint stays the empty document created above.
                            if (printerSettings.PrintRange == PrintRange.SomePages)
                            {
                                int page_number_from = 0;
                                // page_number_from becomes the exclusive lower bound of the
                                // countdown loop, which is FromPage - 1, except that 0 stays 0.
                                if (printerSettings.FromPage == 0)
                                    page_number_from = printerSettings.FromPage;
                                else
                                    page_number_from = printerSettings.FromPage - 1;

                                int page_number_to = printerSettings.ToPage;

                                // Rejects a span whose start or end lies past the last page, or
                                // one with both bounds at 0, and stops without printing. For
                                // example, with 10 pages, FromPage 3 and ToPage 12 gives an end of
                                // 12, which is above 10, so the toast is shown.
                                if (!(page_number_to <= maxPageCount && page_number_from <= maxPageCount) || (page_number_from == 0 && page_number_to == 0) )
                                {
                                    Toast.Show(Resources.Please_enter_a_volid_page_range);
                                    return;
                                }

                                if (page_number_from > 1)
                                {
                                    page_number_from = printerSettings.FromPage - 1;
                                }

                                // Counting down and inserting each page at the front of docToPrint
                                // leaves the pages in ascending order. For example, FromPage 3 and
                                // ToPage 5 give a lower bound of 2, so 5 is inserted, then 4
                                // before it, then 3, giving 3, 4, 5.
                                for (int i = page_number_to; i > page_number_from; i--)
                                {
                                    docToPrint.PageInsert(docToPrint.GetPageIterator(), doc.GetPage(i));
                                }
                            }
                            else if (printerSettings.PrintRange == PrintRange.AllPages)
                            {
                                // docToPrint now refers to the opened doc itself, so the watermark
                                // below is stamped onto that object rather than onto a copy of its
                                // pages.
                                docToPrint = doc;
                            }
                        }
                        else if (printModel.pageRangeType == "RANGE")
                        {
                            // Walks dict positions from the highest index down and inserts each
                            // page at the front, so the job follows the list order. For example,
                            // "1,3-5" prints pages 1, 3, 4 and 5. A non-numeric entry makes
                            // Convert.ToInt32 throw, and the catch skips that entry, so the rest
                            // still print.
                            for (int i = dict.Count; i >= 0; i--)
                            {
                                try
                                {
                                    docToPrint.PageInsert(docToPrint.GetPageIterator(), doc.GetPage(Convert.ToInt32(dict.ElementAt(i).Value)));
                                }
                                catch { }
                            }
                        }
						
                        // Orientation follows the default page settings of the PrinterSettings
                        // returned by the dialog. PDFNet is also told to auto-rotate and centre
                        // each page and to scale it to fit the paper.
                        var page = printerSettings.DefaultPageSettings;
                        pdftronPrinterSettings.SetAutoRotate(true);
                        pdftronPrinterSettings.SetAutoCenter(true);
                        if (page.Landscape)
                        {
                            pdftronPrinterSettings.SetOrientation(PrinterMode.Orientation.landscape);
                        }
                        else
                        {
                            pdftronPrinterSettings.SetOrientation(PrinterMode.Orientation.portrait);
                        }
                        pdftronPrinterSettings.SetScaleType(PrinterMode.ScaleType.FitPage);
                        try
                        {
                            // Maps the System.Drawing paper kind to the PDFNet size. If this
                            // throws, the error is written to the console and A4 is used instead.
                            pdftronPrinterSettings.SetPaperSize(setPage(page.PaperSize.Kind));
                        }
                        catch (Exception ex) {
                            Console.WriteLine("PrintSetting Error:" + ex);
                            pdftronPrinterSettings.SetPaperSize(PrinterMode.PaperSize.a4);
                        }
                        
                    
                        // The watermark is stamped into docToPrint before the document is handed
                        // to the worker, so each page in the job carries it.
                        if(printModel.watermarkText)
                            WatermarkText(docToPrint, printModel);

                        // Starts printing on a worker thread and returns at once. The arguments
                        // bundle the document, printer name, source path, page settings and PDFNet
                        // options, with null as the last value.
                        bgPrintWorker.RunWorkerAsync(new PdfView.PrinterArguments(
                            docToPrint,
                            printerSettings.PrinterName,
                            documentPath,
                            page,
                            pdftronPrinterSettings,
                            null
                        ));
                    }

                }
            }
            else
            {
                // Shown instead of any dialog when printing is disabled in the settings.
                Toast.Show(Resources.Print_functionality_currently_not_available);
            }
        }

        /// <summary>
        /// Expands one "first-last" span into dict, one entry per page, continuing from
        /// autoIncreament. For example, with autoIncreament at 3, "7-9" adds "3"→7, "4"→8 and "5"→9
        /// and leaves autoIncreament at 6. A span whose first page is above its last adds nothing,
        /// and any text after a second dash is ignored. A missing or non-numeric bound throws from
        /// Convert.ToInt32 and reaches the caller's catch.
        /// </summary>
        private void printRangePagesCalculation(string settings) {
            string[] range = settings.Split('-');
            int firstPage = Convert.ToInt32(range[0]);
            int lastPage = Convert.ToInt32(range[1]);
            for (int c = firstPage; c <= lastPage; c++)
            {
                dict.Add(autoIncreament.ToString(), c.ToString());
                autoIncreament++;                        
            }    
        }

        /// <summary>
        /// Runs when the worker finishes, on the UI thread when the worker was started from there,
        /// so the toast can be shown directly. Only errors that escaped BackgroundPrintTask appear
        /// in e.Error.
        /// </summary>
        private void bgPrintWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Two line breaks separate the failure text from the error message.
                Toast.Show(string.Format(Resources.Printing_failed+": {0}{0}{1}", Environment.NewLine, e.Error.Message));
            }
        }

        /// <summary>
        /// DoWork handler, run on the worker thread. It unpacks the arguments given to
        /// RunWorkerAsync and prints through PDFPrint while holding a read lock on the document.
        /// </summary>
        private void BackgroundPrintTask(object sender, DoWorkEventArgs e)
        {
            // The cast sits outside the try, so a wrong argument type surfaces in
            // RunWorkerCompleted as e.Error.
            var args = (PdfView.PrinterArguments)e.Argument;

            try
            {
                // The read lock is released in finally, whether printing succeeds or throws.
                args.DocToPrint.LockRead();

                PDFPrint pdf = new PDFPrint();
                pdf.Execute(args);
            }
            catch (Exception ex)
            {
                try
                {
                    // Printing exceptions are appended to the application's log file instead of
                    // being rethrown, so they never reach RunWorkerCompleted. A failure to write
                    // that log is ignored.
                    File.AppendAllLines(OfflineModel.Instance.LogFile, new[] { "log function=Background Print ,message=" + ex.Message });
                }
                catch (Exception) { }   
            }
            finally
            {
                args.DocToPrint.UnlockRead();
            }
        }

        /// <summary>
        /// Stamps settings.watermarkTextSource as see-through black text on each page of doc, after
        /// removing stamps already on those pages. The position codes MID, TL, TR, BL and BR pick
        /// the alignment, and an empty or unknown code centres the text. Only PDFNetException is
        /// caught and written to the console, so any other exception propagates to execute.
        /// </summary>
        private void WatermarkText (PDFDoc doc, PrintModel settings)
        {
            try
            {

                // The stamp is sized relative to each page with the factors 1 and 0.4. The using
                // block disposes the Stamper once stamping ends.
                using (Stamper stamper_size_rel = new Stamper(Stamper.SizeType.e_relative_scale, 1, 0.4))
                {
                    doc.InitSecurityHandler();
                    if (string.IsNullOrEmpty(settings.watermarkTextPosition))
                    {
                        // A null or empty position becomes a string that matches no case, so the
                        // default branch centres the stamp. This writes into the caller's copy of
                        // the settings.
                        settings.watermarkTextPosition = "            ";
                    }
                    switch (settings.watermarkTextPosition)
                    {
                        case "MID":
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_center, Stamper.VerticalAlignment.e_vertical_center);
                            break;
                        case "TL":
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_left, Stamper.VerticalAlignment.e_vertical_top);
                            break;
                        case "TR":
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_right, Stamper.VerticalAlignment.e_vertical_top);
                            break;
                        case "BL":
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_left, Stamper.VerticalAlignment.e_vertical_bottom);
                            break;
                        case "BR":
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_right, Stamper.VerticalAlignment.e_vertical_bottom);
                            break;
                        default:
                            stamper_size_rel.SetAlignment(Stamper.HorizontalAlignment.e_horizontal_center, Stamper.VerticalAlignment.e_vertical_center);
                            break;
                    }
                    // The text is drawn at 20% opacity in black (0, 0, 0).
                    stamper_size_rel.SetOpacity(0.2);
                    stamper_size_rel.SetFontColor(new ColorPt(0, 0, 0));
                    // Existing stamps on pages 1 through the last page are removed first, so
                    // earlier stamps are not left under the new one.
                    Stamper.DeleteStamps(doc, new PageSet(1, doc.GetPageCount()));
                    // The new stamp covers every page of doc, from 1 to its page count.
                    PageSet pageRange = new PageSet(1, doc.GetPageCount());
                    if (string.IsNullOrEmpty(settings.watermarkTextSource))
                    {
                        // A null or empty source is replaced by spaces before stamping, so
                        // ToString and StampText get a non-null string.
                        settings.watermarkTextSource = "            ";
                    }
                    stamper_size_rel.StampText(doc, settings.watermarkTextSource.ToString(), pageRange);
                }
            }
            catch (PDFNetException Ex)
            {
                Console.WriteLine(Ex.Message);
            }

        }

        /// <summary>
        /// Translates a System.Drawing.Printing PaperKind into PDFNet's PrinterMode.PaperSize
        /// through a switch with one case per kind. Any kind without a case, such as Custom, falls
        /// to the default and returns A4. APlus is mapped to a4plus.
        /// </summary>
        private PrinterMode.PaperSize setPage(PaperKind Kind) {
            PrinterMode.PaperSize size = PrinterMode.PaperSize.a4;
            switch (Kind)
            {
               
                case PaperKind.A2:
                    {
                        size = PrinterMode.PaperSize.a2;
                        break;
                    }
                case PaperKind.A3:
                    {
                        size = PrinterMode.PaperSize.a3;
                        break;
                    }
                case PaperKind.A3Extra:
                    {
                        size = PrinterMode.PaperSize.a3extra;
                        break;
                    }
                case PaperKind.A3ExtraTransverse:
                    {
                        size = PrinterMode.PaperSize.a3extratransverse;
                        break;
                    }
                case PaperKind.A3Rotated:
                    {
                        size = PrinterMode.PaperSize.a3rotated;
                        break;
                    }
                case PaperKind.A3Transverse:
                    {
                        size = PrinterMode.PaperSize.a3transverse;
                        break;
                    }
                case PaperKind.A4:
                    {
                        size = PrinterMode.PaperSize.a4;
                        break;
                    }
                case PaperKind.A4Extra:
                    {
                        size = PrinterMode.PaperSize.a4extra;
                        break;
                    }
                case PaperKind.A4Plus:
                    {
                        size = PrinterMode.PaperSize.a4plus;
                        break;
                    }
                case PaperKind.A4Rotated:
                    {
                        size = PrinterMode.PaperSize.a4rotated;
                        break;
                    }
                case PaperKind.A4Small:
                    {
                        size = PrinterMode.PaperSize.a4small;
                        break;
                    }
                case PaperKind.A4Transverse:
                    {
                        size = PrinterMode.PaperSize.a4transverse;
                        break;
                    }
                case PaperKind.A5:
                    {
                        size = PrinterMode.PaperSize.a5;
                        break;
                    }
                case PaperKind.A5Extra:
                    {
                        size = PrinterMode.PaperSize.a5extra;
                        break;
                    }
                case PaperKind.A5Rotated:
                    {
                        size = PrinterMode.PaperSize.a5rotated;
                        break;
                    }
                case PaperKind.A5Transverse:
                    {
                        size = PrinterMode.PaperSize.a5transverse;
                        break;
                    }
                case PaperKind.A6:
                    {
                        size = PrinterMode.PaperSize.a6;
                        break;
                    }
                case PaperKind.A6Rotated:
                    {
                        size = PrinterMode.PaperSize.a6rotated;
                        break;
                    }
                case PaperKind.APlus:
                    {
                        size = PrinterMode.PaperSize.a4plus;
                        break;
                    }
                case PaperKind.B4:
                    {
                        size = PrinterMode.PaperSize.b4;
                        break;
                    }
                case PaperKind.B4Envelope:
                    {
                        size = PrinterMode.PaperSize.b4_envelope;
                        break;
                    }
                case PaperKind.B4JisRotated:
                    {
                        size = PrinterMode.PaperSize.b4_jis_rotated;
                        break;
                    }
                case PaperKind.B5:
                    {
                        size = PrinterMode.PaperSize.b5;
                        break;
                    }
                case PaperKind.B5Envelope:
                    {
                        size = PrinterMode.PaperSize.b5_envelope;
                        break;
                    }
                case PaperKind.B5Extra:
                    {
                        size = PrinterMode.PaperSize.b5extra;
                        break;
                    }
                case PaperKind.B5JisRotated:
                    {
                        size = PrinterMode.PaperSize.b5_jis_rotated;
                        break;
                    }
                case PaperKind.B5Transverse:
                    {
                        size = PrinterMode.PaperSize.b5transverse;
                        break;
                    }
                case PaperKind.B6Envelope:
                    {
                        size = PrinterMode.PaperSize.b6_envelope;
                        break;
                    }
                case PaperKind.B6Jis:
                    {
                        size = PrinterMode.PaperSize.b6jis;
                        break;
                    }
                case PaperKind.B6JisRotated:
                    {
                        size = PrinterMode.PaperSize.b6_jis_rotated;
                        break;
                    }
                case PaperKind.C3Envelope:
                    {
                        size = PrinterMode.PaperSize.c3_envelope;
                        break;
                    }
                case PaperKind.C4Envelope:
                    {
                        size = PrinterMode.PaperSize.c4_envelope;
                        break;
                    }
                case PaperKind.C5Envelope:
                    {
                        size = PrinterMode.PaperSize.c5_envelope;
                        break;
                    }
                case PaperKind.C65Envelope:
                    {
                        size = PrinterMode.PaperSize.c65_envelope;
                        break;
                    }
                case PaperKind.C6Envelope:
                    {
                        size = PrinterMode.PaperSize.c6_envelope;
                        break;
                    }
                case PaperKind.CSheet:
                    {
                        size = PrinterMode.PaperSize.csheet;
                        break;
                    }
                case PaperKind.DLEnvelope:
                    {
                        size = PrinterMode.PaperSize.dl_envelope;
                        break;
                    }
                case PaperKind.DSheet:
                    {
                        size = PrinterMode.PaperSize.dsheet;
                        break;
                    }
                case PaperKind.ESheet:
                    {
                        size = PrinterMode.PaperSize.esheet;
                        break;
                    }
                case PaperKind.Executive:
                    {
                        size = PrinterMode.PaperSize.executive;
                        break;
                    }
                case PaperKind.Folio:
                    {
                        size = PrinterMode.PaperSize.folio;
                        break;
                    }
                case PaperKind.GermanLegalFanfold:
                    {
                        size = PrinterMode.PaperSize.german_legal_fanfold;
                        break;
                    }
                case PaperKind.GermanStandardFanfold:
                    {
                        size = PrinterMode.PaperSize.german_standard_fanfold;
                        break;
                    }
                case PaperKind.InviteEnvelope:
                    {
                        size = PrinterMode.PaperSize.invite_envelope;
                        break;
                    }
                case PaperKind.IsoB4:
                    {
                        size = PrinterMode.PaperSize.isob4;
                        break;
                    }
                case PaperKind.ItalyEnvelope:
                    {
                        size = PrinterMode.PaperSize.italy_envelope;
                        break;
                    }
                case PaperKind.JapaneseDoublePostcardRotated:
                    {
                        size = PrinterMode.PaperSize.japanese_double_postcard_rotated;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeChouNumber3:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_chou_number_3;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeChouNumber3Rotated:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_chou_number_3_rotated;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeChouNumber4:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_chou_number_4;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeChouNumber4Rotated:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_chou_number_4_rotated;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeKakuNumber2:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_kaku_number_2;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeKakuNumber2Rotated:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_kaku_number_2_rotated;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeKakuNumber3:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_kaku_number_3;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeKakuNumber3Rotated:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_kaku_number_3_rotated;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeYouNumber4:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_you_number_4;
                        break;
                    }
                case PaperKind.JapaneseEnvelopeYouNumber4Rotated:
                    {
                        size = PrinterMode.PaperSize.japanese_envelope_you_number_4_rotated;
                        break;
                    }
                case PaperKind.JapanesePostcard:
                    {
                        size = PrinterMode.PaperSize.japanese_postcard;
                        break;
                    }
                case PaperKind.JapanesePostcardRotated:
                    {
                        size = PrinterMode.PaperSize.japanese_postcard_rotated;
                        break;
                    }
                case PaperKind.Ledger:
                    {
                        size = PrinterMode.PaperSize.ledger;
                        break;
                    }
                case PaperKind.Legal:
                    {
                        size = PrinterMode.PaperSize.legal;
                        break;
                    }
                case PaperKind.LegalExtra:
                    {
                        size = PrinterMode.PaperSize.legal_extra;
                        break;
                    }
                case PaperKind.Letter:
                    {
                        size = PrinterMode.PaperSize.letter;
                        break;
                    }
                case PaperKind.LetterExtra:
                    {
                        size = PrinterMode.PaperSize.letter_extra;
                        break;
                    }
                case PaperKind.LetterExtraTransverse:
                    {
                        size = PrinterMode.PaperSize.letter_extratransverse;
                        break;
                    }
                case PaperKind.LetterPlus:
                    {
                        size = PrinterMode.PaperSize.letter_plus;
                        break;
                    }
                case PaperKind.LetterRotated:
                    {
                        size = PrinterMode.PaperSize.letterrotated;
                        break;
                    }
                case PaperKind.LetterSmall:
                    {
                        size = PrinterMode.PaperSize.lettersmall;
                        break;
                    }
                case PaperKind.LetterTransverse:
                    {
                        size = PrinterMode.PaperSize.letter_transverse;
                        break;
                    }
                case PaperKind.MonarchEnvelope:
                    {
                        size = PrinterMode.PaperSize.monarch_envelope;
                        break;
                    }
                case PaperKind.Note:
                    {
                        size = PrinterMode.PaperSize.note;
                        break;
                    }
                case PaperKind.Number10Envelope:
                    {
                        size = PrinterMode.PaperSize.number_10_envelope;
                        break;
                    }
                case PaperKind.Number11Envelope:
                    {
                        size = PrinterMode.PaperSize.number_11_envelope;
                        break;
                    }
                case PaperKind.Number12Envelope:
                    {
                        size = PrinterMode.PaperSize.number_12_envelope;
                        break;
                    }
                case PaperKind.Number14Envelope:
                    {
                        size = PrinterMode.PaperSize.number_14_envelope;
                        break;
                    }
                case PaperKind.Number9Envelope:
                    {
                        size = PrinterMode.PaperSize.number_9_envelope;
                        break;
                    }
                case PaperKind.Prc16K:
                    {
                        size = PrinterMode.PaperSize.prc_16k;
                        break;
                    }
                case PaperKind.Prc16KRotated:
                    {
                        size = PrinterMode.PaperSize.prc_16k_rotated;
                        break;
                    }
                case PaperKind.Prc32K:
                    {
                        size = PrinterMode.PaperSize.prc_32k;
                        break;
                    }
                case PaperKind.Prc32KBig:
                    {
                        size = PrinterMode.PaperSize.prc_32k_big;
                        break;
                    }
                case PaperKind.Prc32KBigRotated:
                    {
                        size = PrinterMode.PaperSize.prc_32k_big_rotated;
                        break;
                    }
                case PaperKind.Prc32KRotated:
                    {
                        size = PrinterMode.PaperSize.prc_32k_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber1:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_1;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber10:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_10;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber10Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_10_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber1Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_1_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber2:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_2;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber2Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_2_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber3:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_3;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber3Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_3_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber4:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_4;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber4Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_4_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber5:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_5;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber5Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_5_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber6:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_6;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber6Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_6_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber7:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_7;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber7Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_7_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber8:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_8;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber8Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_8_rotated;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber9:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_9;
                        break;
                    }
                case PaperKind.PrcEnvelopeNumber9Rotated:
                    {
                        size = PrinterMode.PaperSize.prc_envelope_number_9_rotated;
                        break;
                    }
                case PaperKind.Quarto:
                    {
                        size = PrinterMode.PaperSize.quarto;
                        break;
                    }
                case PaperKind.Standard10x11:
                    {
                        size = PrinterMode.PaperSize.standard_10x11;
                        break;
                    }
                case PaperKind.Standard10x14:
                    {
                        size = PrinterMode.PaperSize.standard_10x14;
                        break;
                    }
                case PaperKind.Standard11x17:
                    {
                        size = PrinterMode.PaperSize.standard_11x17;
                        break;
                    }
                case PaperKind.Standard12x11:
                    {
                        size = PrinterMode.PaperSize.standard_12x11;
                        break;
                    }
                case PaperKind.Standard15x11:
                    {
                        size = PrinterMode.PaperSize.standard_15x11;
                        break;
                    }
                case PaperKind.Standard9x11:
                    {
                        size = PrinterMode.PaperSize.standard_9x11;
                        break;
                    }
                case PaperKind.Statement:
                    {
                        size = PrinterMode.PaperSize.Statement;
                        break;
                    }
                case PaperKind.Tabloid:
                    {
                        size = PrinterMode.PaperSize.tabloid;
                        break;
                    }
                case PaperKind.TabloidExtra:
                    {
                        size = PrinterMode.PaperSize.tabloid_extra;
                        break;
                    }
                case PaperKind.USStandardFanfold:
                    {
                        size = PrinterMode.PaperSize.us_standard_fanfold;
                        break;
                    }
                default:
                    {
                        size = PrinterMode.PaperSize.a4;
                        break;
                    }
            }

            return size;
        }
    }
}

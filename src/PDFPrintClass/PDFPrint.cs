/*
 * Prints a PDF through System.Drawing printing. Execute sets up a PDFDraw renderer and a page
 * iterator and starts a PrintDocument. Print then raises PrintPage once per page. Each call
 * renders the current page into the page bounds, advances the iterator and reports whether another
 * page follows. The fields pdfdoc, pdfdraw, pageitr and printSett carry this state between the two
 * methods, so Execute must set them before any PrintPage call.
 */
using pdftron.Common;
using pdftron.PDF;
using pdftron.SDF;
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace PDFPrintClass
{
    public class PDFPrint
    {
        /// <summary>
        /// Being a static initializer, this runs once, when the class is first used.
        /// </summary>
        private static pdftron.PDFNetLoader pdfNetLoader = pdftron.PDFNetLoader.Instance();

        /// The document to print.
        private PDFDoc pdfdoc = null;

        private PDFDraw pdfdraw = null;

        private PageIterator pageitr = null;

        private WinOfflineReader.View.PdfView.PrinterArguments printSett;

        public void Execute(WinOfflineReader.View.PdfView.PrinterArguments arg)
        {
            string inputPath = arg.FileName;
            // PDFNet is initialized again on every Execute call.
            pdftron.PDFNet.Initialize("<key>");
            printSett = arg;

            try
            {
                pdfdoc = arg.DocToPrint;
                int pagecount = pdfdoc.GetPageCount();

                // Initialize custom printer mode object that handles the printer color/grayscale behavior
                pdftron.PDF.PrinterMode printMode = new pdftron.PDF.PrinterMode();

                //Set up the PDFDraw class
                pageitr = pdfdoc.GetPageIterator();
                pdfdraw = new PDFDraw();
                pdfdraw.SetPrintMode(true);
                pdfdraw.SetRasterizerType(PDFRasterizer.Type.e_BuiltIn);

                // Landscape pages are drawn rotated by 270 degrees; portrait pages are not
                // rotated.
                if (arg.PageSet.Landscape == false)
                {
                    pdfdraw.SetRotate(Page.Rotate.e_0);
                }
                else
                {
                    pdfdraw.SetRotate(Page.Rotate.e_270);
                }
                // Set up the System.Drawing.printdocument class 
                PrintDocument pd = new PrintDocument();
                pd.DocumentName = pdfdoc.GetFileName();
                pd.PrinterSettings = this.printSett.PageSet.PrinterSettings;
                // StandardPrintController prints without the status dialog that PrintDocument
                // shows by default.
                pd.PrintController = new StandardPrintController();
                pd.PrintPage += new PrintPageEventHandler(this.PrintPage);

                // Print is synchronous and keeps calling PrintPage until HasMorePages is false, so
                // pdfdraw is disposed only after the last page.
                pd.Print();
                pdfdraw.Dispose();
            }
            catch (PDFNetException e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void PrintPage(Object sender, PrintPageEventArgs ev)
        {
            Graphics g = ev.Graphics;
            // PageBounds is in hundredths of an inch, which is why the values below are divided by
            // 100.
            g.PageUnit = GraphicsUnit.Inch;
            Rectangle pb = ev.PageBounds;
            float dpi = g.DpiX;
            // For example, a 600 dpi printer is rendered at 300.
            if (dpi > 300)
                dpi = 300;         // '300' dpi is enough resolution to get very high quality printouts
            // With this false, only the else branch below runs.
            bool useHardMargins = false;

            bool LeftAlign = true;         // set to 'true' to maintain the left align; 'false' to print page into the middle of the printable area.
            double inchLeft, inchRight, inchTop, inchBottom;

            if (useHardMargins)
            {
                double offX = ev.PageSettings.HardMarginX;
                double offY = ev.PageSettings.HardMarginY;

                // Subtracting the hard margins shifts the origin to the corner of the printable
                // area.
                inchLeft = ((pb.Left) - offX) / 100.0;
                inchRight = ((pb.Right) - offX) / 100.0;
                inchTop = ((pb.Top) - offY) / 100.0;
                inchBottom = ((pb.Bottom) - offY) / 100.0;
            }
            else
            {
                // printed page starts at the point of left-top printable area.
                inchLeft = ((pb.Left)) / 100.0;
                inchRight = ((pb.Right)) / 100.0;
                inchTop = ((pb.Top)) / 100.0;
                inchBottom = ((pb.Bottom)) / 100.0;
            }

            pdftron.PDF.Rect mediabox = new pdftron.PDF.Rect();

            // Converts inches to PDF points at 72 per inch, passing bottom as y1 and top as y2.
            // Letter bounds 0,0,850,1100 give 0–8.5 by 0–11 inches, so the Rect is (0, 792, 612,
            // 0).
            mediabox = new pdftron.PDF.Rect((inchLeft) * 72.0, (inchBottom) * 72.0, (inchRight) * 72.0, (inchTop) * 72.0);
            

            // A drawing error is logged and printing goes on with the next page.
            try
            {

                pdfdraw.SetDPI(dpi);
                pdfdraw.DrawInRect(pageitr.Current(), g, mediabox);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Printing Error: " + ex.ToString());
            }
            // The iterator moves on even if drawing failed, so a failed page is skipped rather
            // than retried.
            pageitr.Next();
            // Continue until we printed (numPages) pages.
            ev.HasMorePages = pageitr.HasNext();
        }


    }

}

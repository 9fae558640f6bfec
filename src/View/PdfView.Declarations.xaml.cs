/*
 * Holds setup for the PDF view that is shared across instances: a loader fetched once for the
 * type, a bubbling routed event named Fullscreen, and a value type carrying a print job's inputs
 * together.
 */
using pdftron;
using pdftron.PDF;
using System;
using System.Windows;
using System.Drawing.Printing;
using pdftron.PDF.OCG;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for PdfView.xaml
    /// </summary>
    public partial class PdfView
    {
        /// <summary>
        /// Static, so every PdfView instance shares this one loader instance.
        /// </summary>
        private static PDFNetLoader pdfNetLoader = PDFNetLoader.Instance();

        public delegate void ReaderEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Bubble routing sends the event from the view up through its ancestor elements.
        /// </summary>
        public static readonly RoutedEvent FullScreenEvent = EventManager.RegisterRoutedEvent("Fullscreen",
            RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (PdfView));

        /// <summary>
        /// As a struct it is copied on assignment, but the document, page settings and context
        /// fields still refer to the same objects.
        /// </summary>
        public struct PrinterArguments
        {
            public PDFDoc DocToPrint;
            public string PrinterName;
            public string FileName;
            public PageSettings PageSet;
            public PrinterMode PrinterMode;
            public Context OCG;

            public PrinterArguments(PDFDoc docToPrint, string printerName, string fileName, PageSettings pageSet,
                PrinterMode printerMode, Context ocg)
            {
                this.DocToPrint = docToPrint;
                this.PrinterName = printerName;
                this.FileName = fileName;
                this.PageSet = pageSet;
                this.PrinterMode = printerMode;
                this.OCG = ocg;
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Input;
using pdftron.PDF;
using WinOfflineReader.Pdf;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Ctrl+F dialog of the PDF reader. Each search finds the next match in the open PdfView
    /// (PdfView.FindText); the viewer reports back through TextSearchFinished, and PDFViewControl
    /// selects the match. Closing the dialog clears PdfView.FindTextDialog, so the next Ctrl+F
    /// opens a new one.
    /// </summary>
    public partial class FindTextDialog : Window
    {
        /// <summary>
        /// The open book's view, the one registered for the book's security handler.
        /// </summary>
        private PdfView view;

        public FindTextDialog()
        {
            InitializeComponent();
            view = PDFViewWPFSecurityHandler.MainWindow;
            Owner = Application.Current.MainWindow;
            Loaded += (sender, e) => ActivateFindText();
        }

        /// <summary>
        /// Brings the dialog forward with the search text selected.
        /// </summary>
        public void ActivateFindText()
        {
            Activate();
            findText.Focus();
            findText.SelectAll();
        }

        /// <summary>
        /// The search runs in the viewer, so the button stays off until it has finished.
        /// </summary>
        public void TextSearchFinished(PDFViewWPF viewer, bool found, PDFViewWPF.Selection selection)
        {
            findNext.IsEnabled = true;
            resultText.Text = found ? "" : Properties.Resources.No_result_found;
        }

        private void findNext_Click(object sender, RoutedEventArgs e)
        {
            if (view == null || string.IsNullOrEmpty(findText.Text))
                return;
            findNext.IsEnabled = false;
            resultText.Text = "";
            view.FindText(findText.Text, matchCase.IsChecked == true, wholeWord.IsChecked == true, searchUp.IsChecked == true, false);
        }

        private void findText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && findNext.IsEnabled)
                findNext_Click(sender, e);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (view != null && view.FindTextDialog == this)
                view.FindTextDialog = null;
        }
    }
}

/*
 * Implements the PDF view's print flow: printValidation works out how many pages the current user
 * may still print for this book, and printpreView_Click checks a requested page range against that
 * allowance before starting printing. printValidation reads past prints from a JSON dictionary in
 * the application settings and stores the results in the shared PrintModel.Instance singleton.
 * printpreView_Click then reads those stored values, so it depends on printValidation having run
 * first. The file also blocks the space key and builds a ScholarInsightModel event record from the
 * open book.
 */
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    public partial class PdfView : UserControl
    {
        private void printpreView_Click(object sender, RoutedEventArgs e)
        {
            int temp;

            // Reversed bounds are swapped so the loops below always run upward. For example, a
            // start of 8 and an end of 3 becomes 3 to 8.
            if (PrintModel.Instance.startPage > PrintModel.Instance.endPage)
            {
                temp = PrintModel.Instance.startPage;
                PrintModel.Instance.startPage = PrintModel.Instance.endPage;
                PrintModel.Instance.endPage = temp;
            }
            // temp becomes the number of pages in the inclusive range, counting pages already
            // printed. For 3 to 8 that is 8 - (3 - 1) = 6.
            temp = PrintModel.Instance.endPage - (PrintModel.Instance.startPage - 1);

            // The list is rebuilt on every click, so it never keeps pages from an earlier request.
            PrintModel.Instance.userUpdatedPageArray = new List<int>();

            int j = -1;

            if (PrintModel.Instance.userPrintedPageArray != null
                && PrintModel.Instance.userPrintedPageArray.Count() > 0)
            {
                // Only pages not yet recorded as printed are added. With pages 4 and 5 already
                // printed, the range 3 to 8 yields 3, 6, 7 and 8, which is four new pages.
                for (int i = PrintModel.Instance.startPage; i <= PrintModel.Instance.endPage; i++)
                {
                    j = PrintModel.Instance.userPrintedPageArray.FindIndex(x => x == i);
                    Console.WriteLine(j.ToString() + "--- " + i.ToString());

                    if (j == -1)
                    {
                        PrintModel.Instance.userUpdatedPageArray.Add(i);

                    }
                }
                Console.WriteLine(PrintModel.Instance.userPrintablePages + " // " + PrintModel.Instance.userPrintedPageArray.Count + " // " + PrintModel.Instance.userUpdatedPageArray.Count());
            }
            else
            {
                for (int i = PrintModel.Instance.startPage; i <= PrintModel.Instance.endPage; i++)
                {
                    PrintModel.Instance.userUpdatedPageArray.Add(i);
                }
            }
            Console.WriteLine(PrintModel.Instance.userPrintablePages + " // " + PrintModel.Instance.userPrintedPageArray.Count + " // " + PrintModel.Instance.userUpdatedPageArray.Count());
            Console.WriteLine("--------------------------------------------------------");

            Console.WriteLine((PrintModel.Instance.userPrintablePages < PrintModel.Instance.userUpdatedPageArray.Count()).ToString());
            // The first failing check sets the error label, and printing starts only when every
            // check passes. With an allowance of 5, the range 3 to 8 fails the temp check (6 > 5)
            // even though it has only four new pages.
            if (string.IsNullOrWhiteSpace(startRange.Text))
            {
                printViewError.Content = Properties.Resources.Invalid_page_range;
            }
            else if (PrintModel.Instance.userPrintablePages == 0)
            {
                printViewError.Content = Properties.Resources.Print_Error;
            }
            else if (PrintModel.Instance.userPrintablePages < PrintModel.Instance.userUpdatedPageArray.Count())
            {
                printViewError.Content = Properties.Resources.Print_Error;
            }
            else if (temp > PrintModel.Instance.userPrintablePages)
            {
                printViewError.Content = Properties.Resources.Print_Error;
            }
            else
            {
                // PDFGrid's first child is cast to PDFViewControl, and that control is handed with
                // cpPdfPath to PrintPageSettingCommand.
                hideScreeens();
                PDFViewControl PDFControl = (PDFViewControl)PDFGrid.Children[0];
                PrintPageSettingCommand printPageSettingCommand = new PrintPageSettingCommand();
                printPageSettingCommand.execute(PDFControl, cpPdfPath);
            }
        }

        private void printValidation()
        {
            // Clearing both range boxes means the user must type the range again each time the
            // allowance is recalculated.
            if (endRange != null) endRange.Text = null;
            if (startRange != null) startRange.Text = null;


            PDFViewControl PDFControl = (PDFViewControl)PDFGrid.Children[0];
            PrintModel.Instance.totalBookPages = PDFControl.GetPageCount();

            // The setting holds a JSON object. Each key has the form "userId $ bookid" and each
            // value is a comma-separated list of page numbers that have been printed.
            String userInfo = Properties.Settings.Default["printUserInfo"].ToString();
            Dictionary<string, string> obj = JsonConvert.DeserializeObject<Dictionary<string, string>>(userInfo);

            string expression = PrintModel.Instance.userId + " $ " + PrintModel.Instance.bookid;
            // The list starts empty, so a missing key or a parse failure below leaves no recorded
            // printed pages.
            PrintModel.Instance.userPrintedPageArray = new List<int>();
            try
            {
                // When the dictionary is empty, userPrintedPage is not reset here and keeps
                // whatever value it already had.
                if (obj.Count > 0)
                {
                    if (obj.ContainsKey(expression))
                    {


                        string temp = obj[expression];

                        // The count includes duplicates, but the array is de-duplicated. For
                        // "3,4,4", userPrintedPage becomes 3 and the array becomes [3, 4]. A bad
                        // number throws only after the count has been set.
                        PrintModel.Instance.userPrintedPage = temp.Split(',').Length;
                        PrintModel.Instance.userPrintedPageArray = Array.ConvertAll(temp.Split(','), int.Parse).Distinct().ToList();
                    }

                    else
                    {
                        PrintModel.Instance.userPrintedPage = 0;


                    }
                }
            }

            catch (Exception)
            {

            }
            // In PERCENTAGE mode the allowance is converted to pages and the printed count is
            // subtracted. This branch does not clamp the result at zero.
            if (PrintModel.Instance.pageRangeType == "PERCENTAGE")
            {
                percentageToPages = PrintPagesUtils.getPercentageToPages(PrintModel.Instance.totalBookPages, PrintModel.Instance.pageRange);
                PrintModel.Instance.userPrintablePages = percentageToPages - (Convert.ToInt32(PrintModel.Instance.userPrintedPage));
                remainPercentage = PrintPagesUtils.getPagesToPercentage(PrintModel.Instance.totalBookPages, PrintModel.Instance.userPrintablePages);
            }
            else if (PrintModel.Instance.pageRangeType == "PAGES")
            {
                // In PAGES mode pageRange is a page count. For example, 10 allowed with 3 printed
                // leaves 7, and 12 printed is clamped to 0.
                percentageToPages = Convert.ToInt32(PrintModel.Instance.pageRange);
                PrintModel.Instance.userPrintablePages = ((Convert.ToInt32(PrintModel.Instance.pageRange))) - (Convert.ToInt32(PrintModel.Instance.userPrintedPage));
                if (PrintModel.Instance.userPrintablePages <= 0)
                {
                    PrintModel.Instance.userPrintablePages = 0;
                }
            }
            else
            {
                // For any other range type no allowance is computed, and an existing error is
                // cleared with the preview button enabled again.
                if (printViewError.Content != null)
                {
                    printpreView.IsEnabled = true;
                    printViewError.Content = null;
                }
            }

            // The first label shows the total allowance held in percentageToPages, not the
            // remaining count.
            remainPages.Content = Properties.Resources.Print_You_can + percentageToPages.ToString() + Properties.Resources.Print_X_Distinct;
            printedPages.Content = PrintModel.Instance.userPrintedPage.ToString() + Properties.Resources.Print_Y_Distance;
        }


        /// <summary>
        /// disable the space key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onPreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Setting Handled during the tunnelling preview event stops the space key before the
            // focused control receives it.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        private void zallenorInsightCmd_ErrorEvent(string msg)
        {
        }

        private void zallenorInsightCmd_CompleteEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The parameter supplies Event_type, while MetricType is always ITEMREQUEST.
        /// </summary>
        private void CCRInsightCall(ScholarInsightType scholarInsightType)
        {
            Console.WriteLine("::::Ixbetor CCRInsight Call ::" + scholarInsightType.Value);
            ScholarInsightModel scholarInsightModel = new ScholarInsightModel();

            scholarInsightModel.DamsId = ReaderViewModel.Instance.Book.dams_id;
            scholarInsightModel.UserId = ReaderViewModel.Instance.Book.user_id;
            scholarInsightModel.SiteId = ReaderViewModel.Instance.Book.site_id;
            scholarInsightModel.FileFormat = ReaderViewModel.Instance.Book.fileformat;
            scholarInsightModel.Event_type = scholarInsightType.Value;
            scholarInsightModel.EventTime = DateConversion.Instance.Millis;
            // The catalogue entry is matched on dams_id, compared as a string, and on site_id. It
            // supplies the ISBN13, publish date and institution.
            var book = BooksViewModel.Instance.BookArrColl.FirstOrDefault(x => x.dams_id == ReaderViewModel.Instance.Book.dams_id.ToString() && x.site_id == ReaderViewModel.Instance.Book.site_id);
            var ISBN = "";
            // ISBN starts empty, so this branch runs and takes the ISBN13 of the matched book.
            if (ISBN == "0" || string.IsNullOrEmpty(ISBN))
                ISBN = book.ISBN13.ToString();
            scholarInsightModel.Isbn = ISBN;
            scholarInsightModel.TenantId = OfflineModel.Instance.TenantId;
            scholarInsightModel.Insight_SiteId = OfflineModel.Instance.pub_SiteId;
            scholarInsightModel.PublishDate = book.published_date_str;
            scholarInsightModel.InstitutionId = book.institution_id;
            // The user type comes from the first account in BookShelfViewModel.
            scholarInsightModel.UserType = BookShelfViewModel.Instance.Accounts[0].usertype;
            scholarInsightModel.ChapterTitle = ReaderViewModel.Instance.Book.title;
            scholarInsightModel.SectitonTitle = ReaderViewModel.Instance.Book.title;
            // The page number is whatever text the page box currently holds.
            scholarInsightModel.PageNumber = txtbox_pagenum.Text.ToString();
            scholarInsightModel.MetricType = ScholarInsightType.ITEMREQUEST.Value;
            scholarInsightModel.SearchKeyword = "";
            scholarInsightModel.AppUUID = ReaderViewModel.Instance.encryptKey;
            scholarInsightModel.SessionID = OfflineModel.Instance.SessionId;
            scholarInsightModel.ChapterCount = "0";
            ScholarInsightCommand scholarInsightCommand = new ScholarInsightCommand();
            scholarInsightCommand.DataModel = scholarInsightModel;
            // The filled model is set on the command and also passed to SetOfflineInsight.
            scholarInsightCommand.SetOfflineInsight(scholarInsightModel);
        }
    }
}

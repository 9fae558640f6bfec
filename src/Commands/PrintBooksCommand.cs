/*
 * Decides whether a book may be printed and with which watermark and page-range settings, leaving
 * the answer in the PrintModel singleton. execute first reads the user-level print flag from the
 * newest row of the local user table, then, when the network is up, posts userId and bookId to the
 * print-configuration endpoint. A success either stores a fresh user flag (bookId null) or fills
 * PrintModel from the response and saves it; an error reply, a null reply or no network falls back
 * to getOfflinePrintmodel, which reads the newest cached row for the book. Completion and errors
 * go out through the AbstractCommand events, with RoutedEventArgs passed along.
 */
using System;
using System.Data;
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Managers;
using System.Windows.Forms.Design;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using System.Management;
using System.Windows.Forms;
using WinOfflineReader.Properties;

namespace WinOfflineReader.Commands
{
    class PrintBooksCommand : AbstractCommand
    {
        /// <summary>
        /// Starts as an empty string, not null; the user-only refresh paths below run only when a
        /// caller sets it to null.
        /// </summary>
        public string bookId = "";
        public string site_url;
        public string userId;
        /// <summary>
        /// User-level permission; stays false unless a stored value is read, and either this or the
        /// book flag enables printing.
        /// </summary>
        private bool userPrintEnable = false;
        public override void execute()
        {
            // The stored user flag is read only for a book request; the null-bookId path refreshes
            // that flag from the server instead.
            if (bookId != null)
            {
                DataTable printstatus_result = DBQueryManager.Instance.pdfPrintstatusUserTableExists(userId);
                if (printstatus_result != null && printstatus_result.Rows.Count > 0)
                {
                    // Rows[Count - 1] is only read when the table has at least one row.
                    if (printstatus_result.Rows[printstatus_result.Rows.Count - 1]["print_enabled"] != System.DBNull.Value)
                    {
                        // Convert.ToBoolean on a string takes only "True" or "False" in any letter
                        // case; other text throws a FormatException.
                        userPrintEnable = Convert.ToBoolean(printstatus_result.Rows[printstatus_result.Rows.Count - 1]["print_enabled"].ToString());
                    }
                }
            }
            if (NetworkMonitor.Instance.netAvailable())
            {
                // Values are positional: userId first, then bookId.
                string[] paramArr = new string[] { userId, bookId };
                string Url = "";
                // Plain concatenation, so site_url needs its trailing slash or the path is joined
                // onto the last segment of the site address.
                Url = site_url + "api/v2.0/epub/getOfflinePrintConfiguration";
                JSONPrintParser jsonPr = RESTService.Instance.HttpPostPrint(Url, APIsConstants.APIsPrintParaName, paramArr);
                if (jsonPr != null)
                {
                    // S is compared as text: "1" is success, "0" an error reply, and any other
                    // value takes the same path as "0".
                    if (jsonPr.S == "1")
                    {
                        // A null bookId asks only for the user-level flag, which is written to the
                        // user table; PrintModel is left as it was.
                        if (bookId == null)
                        {
                            // The LorveLor branding always stores the user flag as false, whatever
                            // the server says.
                            if (OfflineModel.Instance.publisher_branding == Properties.Resources.LorveLor)
                            {
                                DBQueryManager.Instance.pdfPrintStatusUserTableUpdate(userId, false);
                            }
                            else
                            {
                                DBQueryManager.Instance.pdfPrintStatusUserTableUpdate(userId, Convert.ToBoolean(jsonPr.Data.printEnabled));
                            }

                        }
                        else
                        {
                            PrintModel.Instance.bookid = bookId;
                            PrintModel.Instance.userId = userId;
                            
                            PrintModel.Instance.pageRange= jsonPr.Data.pageRange;
                            PrintModel.Instance.pageRangeType = jsonPr.Data.pageRangeType;
                            Console.WriteLine("Online ### User lavel :: " + userPrintEnable + " | Book lavel |:: " + Convert.ToBoolean(jsonPr.Data.printEnabled));
                            // Either level enables printing: user true and book false gives true;
                            // only both false gives false.
                            if( userPrintEnable || Convert.ToBoolean(jsonPr.Data.printEnabled))
                            {
                                PrintModel.Instance.printEnabled = true;
                            }else
                            {
                                PrintModel.Instance.printEnabled = false;
                            }
                            // The branding check runs after the OR, so it overrides both flags for
                            // LorveLor.
                            if(OfflineModel.Instance.publisher_branding == Resources.LorveLor)
                            {
                                PrintModel.Instance.printEnabled = false;
                            }
                            // watermarkText and watermarkImage arrive as values Convert.ToBoolean
                            // must parse; the positions, source and image name are copied as
                            // given.
                            PrintModel.Instance.watermarkText = Convert.ToBoolean(jsonPr.Data.watermarkText);
                            PrintModel.Instance.watermarkTextPosition = jsonPr.Data.watermarkTextPosition;
                            PrintModel.Instance.watermarkTextSource = jsonPr.Data.watermarkTextSource;
                            PrintModel.Instance.watermarkImage = Convert.ToBoolean(jsonPr.Data.watermarkImage);
                            PrintModel.Instance.watermarkImagePosition = jsonPr.Data.watermarkImagePosition;
                            PrintModel.Instance.watermarkImageName = jsonPr.Data.watermarkImageName;

                            // Runs after every PrintModel field has been set from the response.
                            DBQueryManager.Instance.pdfPrintstatusInsertOrReplace();
                        }
                        // Raised for both the user-only and the book branches of a success.
                        notifyComplete(this, RoutedEventArgs);
                    }
                    else if (jsonPr.S == "0")
                    {
                        Console.WriteLine("Print API Error :: " + jsonPr.errorCode + " *** " + jsonPr.message);
                        notifyError(jsonPr.message);
                        // The error is raised first; the cached fallback then raises completion
                        // too when the local table comes back, so a listener may see both events.
                        if (bookId != null)
                        {
                            getOfflinePrintmodel(bookId);
                            // Saving follows the fallback, after PrintModel has been filled from
                            // the cached row or from the defaults.
                            DBQueryManager.Instance.pdfPrintstatusInsertOrReplace();
                        }
                        else
                        {
                            notifyComplete(this, RoutedEventArgs);
                        }
                    }
                    else {
                        Console.WriteLine("Print API Error :: " + jsonPr.errorCode + " *** " + jsonPr.message);
                        notifyError(jsonPr.message);
                        if (bookId != null)
                        {
                            getOfflinePrintmodel(bookId);
                            DBQueryManager.Instance.pdfPrintstatusInsertOrReplace();
                        }
                        else
                        {
                            notifyComplete(this, RoutedEventArgs);
                        }
                    }

                }
                else
                {
                    // No parsed reply is handled like an error reply but without raising the error
                    // event.
                    if (bookId != null)
                    {
                        getOfflinePrintmodel(bookId);
                        DBQueryManager.Instance.pdfPrintstatusInsertOrReplace();
                    }
                    else
                    {
                        notifyComplete(this, RoutedEventArgs);
                    }
                }

            }
            else
            {
                // With no network and a null bookId, completion is raised without a refresh.
                if (bookId != null)
                    getOfflinePrintmodel(bookId);
                else
                    notifyComplete(this, RoutedEventArgs);
            }
        }
        /// <summary>
        /// Fills PrintModel from the newest cached row for bookId and raises completion. With no
        /// cached row it sets defaults instead: printing and both watermarks off, empty strings,
        /// and pageRangeType "ALL". If the query gives back null, only printEnabled is set to false
        /// and no completion event is raised.
        /// </summary>
        public void getOfflinePrintmodel(string bookId)
        {
            DataTable printstatus_result = DBQueryManager.Instance.pdfPrintstatusExists(bookId);
            if (printstatus_result != null)
            {
                if (printstatus_result.Rows.Count > 0)
                {
                    // The last row of the result is taken as the newest one, here and for every
                    // column below.
                    PrintModel.Instance.bookid = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["bookId"].ToString();
                    PrintModel.Instance.userId = userId;

                    PrintModel.Instance.pageRange = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["pageRange"].ToString();
                    PrintModel.Instance.pageRangeType = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["pageRangeType"].ToString();

                    Console.WriteLine("Offline ### User lavel :: " + userPrintEnable + " | Book lavel |:: " + Convert.ToBoolean(printstatus_result.Rows[printstatus_result.Rows.Count - 1]["printEnabled"].ToString()));
                    // Uses the same either-level rule as the online path, but without the LorveLor
                    // override.
                    if(userPrintEnable || Convert.ToBoolean(printstatus_result.Rows[printstatus_result.Rows.Count - 1]["printEnabled"].ToString()))
                    {
                        PrintModel.Instance.printEnabled = true;
                    }
                    else
                    {
                        PrintModel.Instance.printEnabled = false;
                    }
                    

                    PrintModel.Instance.watermarkText = Convert.ToBoolean(printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkText"].ToString());
                    PrintModel.Instance.watermarkTextPosition = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkTextPosition"].ToString();
                    PrintModel.Instance.watermarkTextSource = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkTextSource"].ToString();
                    PrintModel.Instance.watermarkImage = Convert.ToBoolean(printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkImage"].ToString());
                    PrintModel.Instance.watermarkImageName = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkImageName"].ToString();
                    PrintModel.Instance.watermarkImagePosition = printstatus_result.Rows[printstatus_result.Rows.Count - 1]["watermarkImagePosition"].ToString();

                    notifyComplete(this, RoutedEventArgs);
                }
                else
                {
                    // Keeps the requested bookId and userId so the defaults still belong to this
                    // book and user.
                    PrintModel.Instance.bookid = bookId;
                    PrintModel.Instance.userId = userId;
                    PrintModel.Instance.pageRange = "";
                    PrintModel.Instance.pageRangeType = "ALL";
                    Console.WriteLine("Offline ### User lavel :: " + userPrintEnable + " | Book lavel |:: false");
                    PrintModel.Instance.printEnabled = false;
                    PrintModel.Instance.watermarkText = false;
                    PrintModel.Instance.watermarkTextPosition = "";
                    PrintModel.Instance.watermarkTextSource = "";
                    PrintModel.Instance.watermarkImage = false;
                    PrintModel.Instance.watermarkImageName = "";
                    PrintModel.Instance.watermarkImagePosition = "";

                    notifyComplete(this, RoutedEventArgs);
                }

            }
            else
            {
                // No completion event is raised on this path.
                PrintModel.Instance.printEnabled = false;
            }

        }
        /// <summary>
        /// Passed unchanged to notifyComplete; nothing here sets it.
        /// </summary>
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

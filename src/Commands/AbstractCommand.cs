/*
 * Base class for commands that report their outcome through events rather than return values.
 * Subclasses implement execute and call the notify helpers. Each helper raises its event only when
 * someone has subscribed, and nothing is stored for later, so callers must attach handlers before
 * calling execute. notifyError turns known ErrorType codes into localized resource strings, uses
 * the generic unknown-error text for an empty code, and passes any other text through unchanged.
 * It also writes the raw code to the console.
 */
using System;
using WinOfflineReader.Model;
using System.Windows;

namespace WinOfflineReader.Commands
{
    abstract class AbstractCommand
    { 
        /// <summary>
        /// Starts the command's work. Results, progress and failures arrive only through the events
        /// below.
        /// </summary>
        public abstract void execute();
      
        // progress event
        public delegate void Complete(object sender, EventArgs e);
        public delegate void Error(string msg);
        /// <summary>
        /// Progress carries an integer progress value together with the book it refers to.
        /// </summary>
        public delegate void Progress(int prg, BSBookModel data);
        public delegate void State(string state);
        public event Complete CompleteEvent; 
        public event Error ErrorEvent;
        public event Progress ProgressEvent;
        public event State StateEvent;
       
        /// <summary>
        /// Takes RoutedEventArgs but raises the EventArgs-based Complete delegate, so subscribers
        /// only see them as EventArgs.
        /// </summary>
        public void notifyComplete(object sender, RoutedEventArgs e)
        {
            // With no subscribers the call does nothing; no exception is thrown for a missing
            // handler.
            if (CompleteEvent != null)
            {
                CompleteEvent(sender, e);
            }
        }

        public void notifyProgress(int prg, BSBookModel model)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(prg, model);
            }
        }

        public void notifyState(string state)
        {
            if (StateEvent != null)
            {
                StateEvent(state);
            }
        }

        /// <summary>
        /// Converts an error code into user-facing text before raising ErrorEvent. When ErrorEvent
        /// has no subscribers, no conversion happens.
        /// </summary>
        public void notifyError(string errMessage)
        {
            if (ErrorEvent != null)
            {
                // Each branch below assigns message, so the empty initial value never reaches
                // subscribers.
                string message = "";
                // Codes are matched by exact string equality, and the first match wins. Several
                // codes share one message: the three credential codes, the two device-limit codes,
                // and EXPIRED together with USER_ACCOUNT_HAS_EXPIRED. A null code is not treated
                // as empty; it falls through to the last branch and reaches subscribers as null.
                if (errMessage == ErrorType.WEBCALL_FILE_NOTFOUND)
                    message = Properties.Resources.Webcall_File_Notfound;
                else if (errMessage == ErrorType.PRODUCT_NOT_SUBSCRIBED)
                    message = Properties.Resources.Product_Not_Subscribed;
                else if (errMessage == ErrorType.INVALID_USER_CREDENTIALS || errMessage == ErrorType.INVALID_USER_CREDENTIALS1 || errMessage == ErrorType.INVALID_USER_CREDENTIALS2)
                    message = Properties.Resources.Invalid_User_Credentials;
                else if (errMessage == ErrorType.DEVICE_LIMIT_EXCEEDED || errMessage == ErrorType.DEVICE_LIMIT_EXCEEDED1)
                    message = Properties.Resources.Device_limit_exceeded;
                else if (errMessage == ErrorType.EXPIRED || errMessage == ErrorType.USER_ACCOUNT_HAS_EXPIRED)
                    message = Properties.Resources.User_account_has_expired;
                else if (errMessage == ErrorType.UNABLE_TO_LOGIN)
                    message = Properties.Resources.Unable_to_login;
                else if (errMessage == ErrorType.SYNC_BOOK_INFO_USER_SEL)
                    message = Properties.Resources.Sync_book_info_user_sel;
                else if (errMessage == ErrorType.RETURN_LIB_SERVICE_ERROR)
                    message = Properties.Resources.Return_lib_service_error;
                else if (errMessage == ErrorType.DOWNLOAD_CHECKOUT_SERVICE_ERROR)
                    message = Properties.Resources.Download_checkout_service_error;
                else if (errMessage == ErrorType.DIFFERENT_USER_ACCESSING_BOOK)
                    message = Properties.Resources.Different_user_accessing_book;
                else if (errMessage == ErrorType.BOOK_CONCURRENCY_EXCEEDED)
                    message = Properties.Resources.Book_concurrency_exceeded;
                else if (errMessage == ErrorType.BOOK_ALREADY_DOWNLOADED)
                    message = Properties.Resources.book_already_downloaded;
                else if (errMessage == ErrorType.ES_1001)
                    message = Properties.Resources.ES_1001;
                else if (errMessage == ErrorType.ES_1002)
                    message = Properties.Resources.ES_1002;
                else if (errMessage == ErrorType.ES_1003)
                    message = Properties.Resources.ES_1003;
                else if (errMessage == ErrorType.ES_1004)
                    message = Properties.Resources.ES_1004;
                else if (errMessage == ErrorType.ES_1005)
                    message = Properties.Resources.ES_1005;
                else if (errMessage == ErrorType.ES_1006)
                    message = Properties.Resources.ES_1006;
                else if (errMessage == ErrorType.ES_1008)
                    message = Properties.Resources.ES_1008;
                else if (errMessage == ErrorType.ES_2002)
                    message = Properties.Resources.ES_2002;
                else if (errMessage == ErrorType.ES_2003)
                    message = Properties.Resources.ES_2003;
                else if (errMessage == ErrorType.ES_2004)
                    message = Properties.Resources.ES_2004;
                else if (errMessage == ErrorType.ES_2008)
                {
                    // ES_2008 has two messages, chosen by comparing the current publisher branding
                    // against a branding resource string.
                    if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
                    {
                        message = Properties.Resources.TALVOVEX_ES_2008;
                    }
                    else
                    {
                        message = Properties.Resources.ES_2008;
                    }
                }
                else if (errMessage == ErrorType.ES_2009_AND_ES_2010)
                    message = Properties.Resources.ES_2009_AND_ES_2010;
                else if (errMessage == ErrorType.ES_2011)
                    message = Properties.Resources.ES_2011;
                else if (errMessage == ErrorType.ES_2012)
                    message = Properties.Resources.ES_2012;
                else if (errMessage == ErrorType.ES_2013_AND_IPP_1001)
                    message = Properties.Resources.ES_2013_AND_IPP_1001;
                else if (errMessage == ErrorType.IPP_1006)
                    message = Properties.Resources.IPP_1006;
                else if (errMessage == ErrorType.IPP_9999)
                    message = Properties.Resources.IPP_9999;
                else if (errMessage == ErrorType.ERR_40301)
                    message = Properties.Resources.ERR_40301;
                else if (errMessage == ErrorType.ERR_40302)
                    message = Properties.Resources.ERR_40302;
                else if (errMessage == ErrorType.ERR_40303)
                    message = Properties.Resources.ERR_40303;
                else if (errMessage == ErrorType.ERR_4001)
                    message = Properties.Resources.ERR_4001;
                else if (errMessage == ErrorType.ERR_4002)
                    message = Properties.Resources.ERR_4002;
                else if (errMessage == ErrorType.ERR_4003)
                    message = Properties.Resources.ERR_4003;
                else if (errMessage == ErrorType.ERR_4004)
                    message = Properties.Resources.ERR_4004;
                else if (errMessage == ErrorType.ERR_4005)
                    message = Properties.Resources.ERR_4005;
                else if (errMessage == ErrorType.ERR_4006)
                    message = Properties.Resources.ERR_4006;
                else if (errMessage == ErrorType.ERR_4007)
                    message = Properties.Resources.ERR_4007;
                else if (errMessage == "")
                    message = Properties.Resources.Error_Unknown;
                else
                    message = errMessage;
                // Subscribers receive the translated text, not the original code.
                ErrorEvent(message);
            }
            // Runs even without subscribers and logs the original code, not the translated
            // message.
            Console.WriteLine(errMessage);
        }
    }
}

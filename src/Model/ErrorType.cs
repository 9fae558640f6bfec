
/*
 * Gathers fixed strings that name error conditions: prefixed error keys, plain messages, status
 * names and numeric codes. All are static readonly strings, read through the type name. Any
 * comparison against them by value needs the exact text, including case, spacing and punctuation.
 * The class has no instance state, and its public constructor does nothing.
 */
namespace WinOfflineReader.Model
{
    public class ErrorType
    {
        public ErrorType()
        {
        }

        public static readonly string WEBCALL_FILE_NOTFOUND = "ipc.webcall.error.file_not_found";
        public static readonly string PRODUCT_NOT_SUBSCRIBED = "ipc.webcall.error.product_not_subscribed";

        /// <summary>
        /// Three constants hold the same credentials error in three spellings: a prefixed key, a
        /// bare key and a sentence. A single check may therefore need to test all three.
        /// </summary>
        public static readonly string INVALID_USER_CREDENTIALS = "ipc.webcall.error.invalid_user_credentials";
        public static readonly string INVALID_USER_CREDENTIALS1 = "invalid_user_credentials";
        public static readonly string INVALID_USER_CREDENTIALS2 = "Invalid user credentials";
        public static readonly string DEVICE_LIMIT_EXCEEDED = "device_limit_exceeded";
        /// <summary>
        /// DEVICE_LIMIT_EXCEEDED1 ends with a period and DEVICE_LIMIT_EXCEEDED has no prefix, so
        /// neither string equals the other.
        /// </summary>
        public static readonly string DEVICE_LIMIT_EXCEEDED1 = "ipc.webcall.error.device_limit_exceeded.";
        public static readonly string EXPIRED = "expired";
        public static readonly string USER_ACCOUNT_HAS_EXPIRED = "User account has expired";
        public static readonly string UNABLE_TO_LOGIN = "Unable to Login.";

        /// <summary>
        /// Each of these holds its own name as its value, which keeps the name and the text
        /// identical.
        /// </summary>
        public static readonly string SYNC_BOOK_INFO_USER_SEL = "SYNC_BOOK_INFO_USER_SEL";
        public static readonly string RETURN_LIB_SERVICE_ERROR = "RETURN_LIB_SERVICE_ERROR";
        public static readonly string DOWNLOAD_CHECKOUT_SERVICE_ERROR = "DOWNLOAD_CHECKOUT_SERVICE_ERROR";

        public static readonly string DIFFERENT_USER_ACCESSING_BOOK = "DIFFERENT_USER_ACCESSING_BOOK";
        public static readonly string BOOK_CONCURRENCY_EXCEEDED = "BOOK_CONCURRENCY_EXCEEDED";
        public static readonly string BOOK_FIRST_TIME_FROM_INST = "BOOK_FIRST_TIME_FROM_INST";
        public static readonly string BOOK_ALREADY_DOWNLOADED = "Book has been already Downloaded";

        /// <summary>
        /// The ES_ and IPP_ constants also hold their own names as values.
        /// </summary>
        public static readonly string ES_1001 = "ES_1001";
        public static readonly string ES_1002 = "ES_1002";
        public static readonly string ES_1003 = "ES_1003";
        public static readonly string ES_1004 = "ES_1004";
        public static readonly string ES_1005 = "ES_1005";
        public static readonly string ES_1006 = "ES_1006";
        public static readonly string ES_1007 = "ES_1007";
        public static readonly string ES_1008 = "ES_1008";


        public static readonly string ES_2002 = "ES_2002";
        public static readonly string ES_2003 = "ES_2003";
        public static readonly string ES_2004 = "ES_2004";
        public static readonly string ES_2008 = "ES_2008";
        /// <summary>
        /// Each of these holds two codes joined by " &amp; " in one string. An equality test
        /// matches only that combined text, never ES_2009, ES_2010, ES_2013 or IPP_1001 on its own.
        /// </summary>
        public static readonly string ES_2009_AND_ES_2010 = "ES_2009 & ES_2010";
        public static readonly string ES_2011 = "ES_2011";
        public static readonly string ES_2012 = "ES_2012";
        public static readonly string ES_2013_AND_IPP_1001 = "ES_2013 & IPP_1001";

        public static readonly string IPP_1006 = "IPP_1006";
        public static readonly string IPP_9999 = "IPP_9999";


        /// <summary>
        /// The numeric codes are kept as strings, so they compare by string equality, not as
        /// numbers; for example "4001" and "40301" are simply different text.
        /// </summary>
        public static readonly string ERR_40301 = "40301";
        public static readonly string ERR_40302 = "40302";
        public static readonly string ERR_40303 = "40303";

        public static readonly string ERR_4001 = "4001";
        public static readonly string ERR_4002 = "4002";
        public static readonly string ERR_4003 = "4003";
        public static readonly string ERR_4004 = "4004";
        public static readonly string ERR_4005 = "4005";
        public static readonly string ERR_4006 = "4006";
        public static readonly string ERR_4007 = "4007";


    }

}

using System;
using System.Text;
using System.Net;
using System.Runtime.Serialization.Json;
using WinOfflineReader.Json;
using WinOfflineReader.ViewModel;
using System.IO;
using System.Collections.ObjectModel;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows.Controls;
using WinOfflineReader.Utils;
using WinOfflineReader.Enum;
using System.IO.Compression;
using System.Net.NetworkInformation;
using WinOfflineReader.Commands;
using PieControls;
using Newtonsoft.Json.Linq;

namespace WinOfflineReader.Services
{
    /// <summary>
    /// Besides LastModified, no state is kept between calls, and each public method builds its own
    /// request. Replies of one kind share one event, and a handler receives only the parsed reply,
    /// so the event alone does not show which of two overlapping calls it answers.
    /// </summary>
    class RESTService
    {
        /// <summary>
        /// Filled on the first read of Instance and kept for the life of the process. The class
        /// declares no constructor, so the implicit public one exists, and new RESTService() gives
        /// a separate object whose events have their own subscribers.
        /// </summary>
        private static RESTService instance = null;
        /// <summary>
        /// Timestamp of the publisher list. HttpGetPublisherList stores the caller's value here,
        /// FinishWebRequest replaces it with the reply's Last-Modified header when there is one,
        /// and ListCompletedEvent receives whatever it holds last. A second HttpGetPublisherList
        /// call made before the first reply arrives overwrites it.
        /// </summary>
        private String LastModified;

        /// <summary>
        /// Each delegate types one event below. Many carry the parsed reply object, which the
        /// finishers replace with null when the request failed or the body did not parse; a few
        /// failure paths instead send an object whose S or STATUS is "0". Handlers should test for
        /// both.
        /// </summary>
        public delegate void BRIVILIO_AuthCompletedEvent(AuthResponse_AHAEUJParser results);
        public delegate void BRIVILIO_ResetPasswordCompletedEvent(ResetpasswordResponse_BRIVILIO results);
        public delegate void AddedProductsCompleteCompletedEventHandler(BookshelfRemovedBooks result);
        public delegate void AuthCompletedEventHandler(AuthResponseJParser results);
        public delegate void AuthCompletedEvent_Scholar(AuthResponse_ScholarJParser results);
        public delegate void BookDownloadResponseEventHandler(DownloadBookParser results);
        /// <summary>
        /// The int is the page number the caller passed to FetchBookmarkData or
        /// FetchAnnotationData, handed back unchanged so the handler can place the data. The same
        /// holds for EpubPersonalizationEventHandler on the next line.
        /// </summary>
        public delegate void EpubBookmarkPersonalizationEventHandler(BookmarkRootObject results, int pageCount);
        public delegate void EpubPersonalizationEventHandler(AnnotationRootObject results, int pageCount);
        public delegate void GetInstdataCompletedEvent_Scholar(Scholar_Institution_Data results);
        public delegate void GetTokenCompletedEvent_Scholar(AuthResponse_ScholarJParser results);
        /// <summary>
        /// Carries only the Last-Modified text. The publisher data itself is written straight into
        /// GetBooksViewModel.Instance before this event fires.
        /// </summary>
        public delegate void ListCompletedEventHandler(string LastModified);
        public delegate void PreEntitlementCompletedEventHandler(PreEntitlementParser results);
        public delegate void RemovedProductsCompleteCompletedEventHandler(BookshelfRemovedBooks result);
        public delegate void ScholarBookDownloadResponseEventHandler(Scholar_DownloadBookParser results);
        public delegate void SiteConfigurationResponseEventHandler(SiteConfigurationParser results);
        public delegate void SyncBookremovedEventHandlerScholar(SyncBookShelfParser_Scholar result);
        public delegate void SyncCompletedEventHandler(SyncBookShelfParser results);
        public delegate void SyncCompletedEventHandlerScholar(SyncBookShelfParser_Scholar result);
        public delegate void SyncEpubBookmarkEventHandler(SyncEpubBookmarkParser results);
        public delegate void SyncEpubBookmarkHandler(SyncEpubBookmarkResponseParser results);
        public delegate void SyncEpubNoteHandler(SyncEpubNoteResponseParser results);
        public delegate void SyncInstCompletedEventHandler(SyncInstBookShelfParser results);
        public delegate void SyncPDFBookmarkCompletedEventHandler(SyncPDFBookmarkParser results);
        public delegate void SyncPDFBookmarkEventHandler(SyncPDFBookmarkResponseParser results);
        public delegate void SyncPDFHighlightEventHandler(SyncHighlightParser results);
        public delegate void SyncPDFNoteEventHandler(SyncNoteParser results);
        public delegate void SyncPDFNoteResponseCompletedEventHandler(SyncPDFHighlightResponseParser results);
        public delegate void SyncPDFNoteResponseEventHandler(SyncPDFNoteResponseParser results);
        public delegate void SyncepubNoteEventHandler(SyncEpubNoteParser results);
        public delegate void TokenResponseEventHandler(TokenParser results);
        public delegate void UserInfoCompletedEventHandler(UserInfoResponseJParser results);
        /// <summary>
        /// Takes no arguments, because a subtitle fetch that succeeded and one that failed are
        /// reported the same way.
        /// </summary>
        public delegate void downloadSrtCompletedEventHandler();

        /// <summary>
        /// Events raised from the asynchronous paths run on the thread-pool thread that completes
        /// BeginGetResponse, so a handler that touches WPF objects must dispatch to the UI thread
        /// itself. Events raised by the blocking paths run on the thread that called the method.
        /// </summary>
        public event downloadSrtCompletedEventHandler DownloadSrtCompletedEvent;
        public event ListCompletedEventHandler ListCompletedEvent;
        public event AuthCompletedEventHandler AuthCompletedEvent;
        public event BRIVILIO_AuthCompletedEvent AuthCompletedEvent_BRIVILIO;
        public event AuthCompletedEvent_Scholar AuthCompletedEventScholar;
        public event GetTokenCompletedEvent_Scholar GetTokenCompletedEventScholar;
        public event GetInstdataCompletedEvent_Scholar GetInstdataCompletedEventScholar;
        public event BRIVILIO_ResetPasswordCompletedEvent ResetPasswordCompletedEvent_BRIVILIO;
        public event UserInfoCompletedEventHandler UserInfoCompletedEvent;
        public event SyncCompletedEventHandler SyncCompletedEvent;
        public event SyncCompletedEventHandlerScholar SyncCompletedEventScholar;
        public event SyncBookremovedEventHandlerScholar SyncRemovedEventScholar;
        public event RemovedProductsCompleteCompletedEventHandler RemovedProductsComplete;
        public event AddedProductsCompleteCompletedEventHandler AddedProductsComplete;
        public event SyncPDFBookmarkCompletedEventHandler SyncPDFBookmarkCompletedEvent;
        public event SyncPDFBookmarkEventHandler SyncPDFBookmarkEvent;
        public event SyncPDFNoteEventHandler SyncPDFNoteEvent;
        public event SyncPDFNoteResponseEventHandler SyncPDFofflineNoteEvent;
        public event SyncPDFHighlightEventHandler SyncPDFHighlightEvent;
        public event SyncPDFNoteResponseCompletedEventHandler SyncPDFofflineHighlightEvent;
        public event SyncEpubBookmarkEventHandler SyncEPUBBookmarkEvent;
        public event SyncEpubBookmarkHandler SyncEpubOfflineBookmarkEvent;
        public event SyncEpubNoteHandler SyncEpubOfflineNoteEvent;
        public event SyncepubNoteEventHandler SyncEPUBNoteEvent;
        public event BookDownloadResponseEventHandler BookDownloadResponseEvent;
        public event ScholarBookDownloadResponseEventHandler ScholarBookDownloadResponseEvent;
        public event TokenResponseEventHandler TokenResponseEvent;
        public event SiteConfigurationResponseEventHandler SiteConfigurationResponseEvent;
        public event SyncInstCompletedEventHandler SyncInstCompletedEvent;
        public event PreEntitlementCompletedEventHandler PreEntitlementCompletedEvent;
        public event EpubPersonalizationEventHandler EpubPersonalizationEvent;
        public event EpubBookmarkPersonalizationEventHandler EpubBookmarkPersonalizationEvent;

        /// <summary>
        /// Built on the first read with a plain null test and no lock. Every later read returns
        /// that same object, so event subscriptions made through Instance stay attached across all
        /// calls.
        /// </summary>
        public static RESTService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RESTService();
                }
                return instance;
            }
        }

        /// <summary>
        /// Decides from local interface statistics alone, without contacting any host. It returns
        /// true only when the OS reports a network and some interface is Up, is neither tunnel nor
        /// loopback, and has IPv4 byte counts above zero in both directions. Example: an adapter
        /// that is Up with 5000 bytes received but 0 sent does not count.
        /// </summary>
        public bool IsInternetAvailable(string url = "")
        {
            bool isAvailable = false;
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                // The filters run per interface in order. Any stops at the first interface whose
                // counters pass, so the statistics of later interfaces are not read.
                isAvailable = interfaces
                    .Where(face => face.OperationalStatus == OperationalStatus.Up)
                    .Where(face => face.NetworkInterfaceType != NetworkInterfaceType.Tunnel && face.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(face => face.GetIPv4Statistics())
                    .Any(statistics => statistics.BytesReceived > 0 && statistics.BytesSent > 0);
            }
            return isAvailable;
        }

        /// <summary>
        /// Treats any URL that can be opened for reading as valid. A 404, a DNS failure, a timeout
        /// or an unsupported scheme each throw and land in the catch, which returns false. OpenRead
        /// waits for the response headers, and the inner using closes the stream without reading
        /// the body.
        /// </summary>
        public bool IsValidUrl(Uri url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead(url))
                    { 
                        return true; 
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Blocking GET that returns the whole body as text, or an empty string once a WebException
        /// ends it. GetResponse throws WebException for 4xx and 5xx statuses, so callers get the
        /// same empty string for an error status as for an empty body. Exceptions of other types
        /// propagate.
        /// </summary>
        public string HttpGet(string url)
        {
            bool retried = false;
            while (true)
            {
                try
                {
                    // Both settings are static and apply to every request in the process,
                    // including requests made by other code. Each method here sets them again just
                    // before it creates its request.
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(url);
                    objRequest.Method = "GET";

                    string responseBody = null;
                    using (var response = (HttpWebResponse)objRequest.GetResponse())
                    {
                        var stream = new StreamReader(response.GetResponseStream());
                        responseBody = stream.ReadToEnd();

                        Console.WriteLine(responseBody);
                    }
                    return responseBody;
                }
                catch (WebException error)
                {
                    // One resend after a failed TLS handshake. The first SecureChannelFailure sets
                    // retried and loops to build a fresh request, because a request that has been
                    // sent cannot be sent again. A second failure, or any other status, breaks out
                    // to the empty return.
                    if (error.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    break;
                }
            }
            return "";
        }

        /// <summary>
        /// Posts the user-info request and returns before the reply arrives. FinishUserInfoRequest
        /// raises UserInfoCompletedEvent with the parsed reply. A failure while connecting or
        /// sending raises the event from this method's catch, with S set to "0" and the exception
        /// text.
        /// </summary>
        public void HttpPostUserInfo(string url, string[] paramName, string[] paramVal)
        {
            // A null url is only written to the log, with any file error ignored. Execution then
            // goes on to WebRequest.Create, whose ArgumentNullException is not a WebException and
            // so reaches the caller.
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            // retried allows one extra pass of the loop. The break at the end of each pass ends
            // the loop once the request is handed to BeginGetResponse or the failure has been
            // reported.
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Proxy = null;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder sb = new StringBuilder();
                    sb.Append("{");
                    for (int i = 0; i < count; i++)
                    {
                        // Each pair is written as "name":"value" with the value copied raw, so a
                        // quote or backslash in a value goes into the body unescaped. Example:
                        // names [userId, deviceId] with values [u1, d9] give
                        // {"userId":"u1","deviceId":"d9", before the common values. paramVal needs
                        // at least as many entries as paramName.
                        sb.Append(c.ToString() + paramName[i] + c.ToString()).Append(":").Append(c.ToString() + paramVal[i] + c.ToString()).Append(",");
                    }
                    sb.Append(OfflineModel.Instance.APIsCommonValues);
                    // Removes one character, the trailing comma, before the closing brace. The
                    // result is valid JSON only when APIsCommonValues adds nothing, or adds pairs
                    // that each end with a comma; HttpAppRegister relies on the same form when it
                    // puts those values first.
                    sb.Remove(sb.Length - 1, 1);
                    sb.Append("}");
                    System.Console.WriteLine("HttpPostUserInfo :: " + url + " paramz " + sb.ToString());
                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(sb.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // The body is written synchronously and only the reply is awaited
                    // asynchronously. DNS, connect and TLS errors therefore surface in this
                    // method's catch, while HTTP error statuses surface in FinishUserInfoRequest,
                    // where EndResponse turns them into null.
                    DateTime starttime = DateTime.Now;
                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        TimeSpan timeElapsed = DateTime.Now - starttime;
                        int intElapsed = (int)timeElapsed.TotalMilliseconds;
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(FinishUserInfoRequest, request);
                }
                catch (WebException ex)
                {
                    // Only failures raised before BeginGetResponse returns arrive here. A TLS
                    // handshake failure gets one fresh attempt, and anything else is reported to
                    // the subscribers below.
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }

                    // This path sends subscribers a failure object, but FinishUserInfoRequest
                    // sends null, so a UserInfoCompletedEvent handler must check for both.
                    UserInfoResponseJParser p = new UserInfoResponseJParser();
                    p.S = "0";
                    p.E = ex.Message;
                    p.Data = null;
                    if (null != UserInfoCompletedEvent) UserInfoCompletedEvent(p);

                    // Send-stage errors usually carry no Response. When one does, it is disposed
                    // after logging so its connection is released.
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
        }

        //For CYTEZA Reset Password
        public void Resetpassword(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            // Posts a password-reset request as JSON with the llp-api-key header and leaves the
            // reply to FinishWebResetpasswordRequest. Unlike most senders here it has no handshake
            // retry, and it reacts to a send failure only under the Resources.BRIVILIO branding.
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Proxy = null;
                request.Method = "POST";
                char c = '"';
                StringBuilder sb = new StringBuilder();
                request.ContentType = "application/json";
                // The header is added before GetRequestStream, because the headers go out with the
                // request and can no longer be changed once the body stream is open.
                request.Headers.Add("llp-api-key", "YOUR_LLP_API_KEY");
                // The count comes from paramVal, not paramName, so paramName must be at least as
                // long as paramVal or the loop reads past its end.
                int count = paramVal.Length;
                sb = new StringBuilder();
                sb.Append("{");
                for (int i = 0; i < count; i++)
                {
                    // JsonConvert.ToString escapes the value and supplies its quotes. Example: a
                    // value a"b is sent as "a\"b", so a password containing quotes still gives
                    // valid JSON.
                    sb.Append(c.ToString() + paramName[i] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[i])).Append(",");
                }
                sb.Append(OfflineModel.Instance.APIsCommonValues);
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");
                System.Console.WriteLine("Http Reset Password:: " + url + " paramz " + sb.ToString());
                // Convert the string into an array of Unicode bytes.
                byte[] bytePost = Encoding.UTF8.GetBytes(sb.ToString());

                // Set the content length property of the request.
                request.ContentLength = bytePost.Length;

                DateTime starttime = DateTime.Now;
                // Acquire the stream to allow writing the request contents.
                using (Stream requestStream = request.GetRequestStream())
                {
                    TimeSpan timeElapsed = DateTime.Now - starttime;
                    int intElapsed = (int)timeElapsed.TotalMilliseconds;
                    // Write the POST content to the request stream.
                    requestStream.Write(bytePost, 0, bytePost.Length);
                }
                // Get the response.
                request.BeginGetResponse(FinishWebResetpasswordRequest, request);
            }
            catch (WebException ex)
            {
                // Under BRIVILIO branding the error body is parsed as a reset reply and raised on
                // ResetPasswordCompletedEvent_BRIVILIO, so the server's own message reaches the
                // handler. Other brandings get no event from this catch. errorResponse is used
                // without a null test, so this path needs the server to have answered.
                if (OfflineModel.Instance.publisher_branding == Resources.BRIVILIO)
                {
                    HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;
                    Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                    using (Stream data = errorResponse.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            string responseFromServer = reader.ReadToEnd();
                            Console.WriteLine(responseFromServer);
                            DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(ResetpasswordResponse_BRIVILIO));
                            ResetpasswordResponse_BRIVILIO ResetPasswordResult = JsonConvert.DeserializeObject<ResetpasswordResponse_BRIVILIO>(responseFromServer);
                            if (null != ResetPasswordCompletedEvent_BRIVILIO)
                            {
                                ResetPasswordCompletedEvent_BRIVILIO(ResetPasswordResult);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Ends a request begun with BeginGetResponse. An HTTP error status such as 401 or 500, or a
        /// lost connection, makes EndGetResponse throw on the pool thread, where nothing catches it;
        /// here the error response is closed and null returned, and each finisher reports a failed
        /// reply to its subscribers.
        /// </summary>
        private HttpWebResponse EndResponse(IAsyncResult result)
        {
            try
            {
                // AsyncState is the HttpWebRequest that every caller here passes as the state
                // argument of BeginGetResponse, so the cast recovers the request this result
                // belongs to.
                return (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse;
            }
            catch (WebException ex)
            {
                if (ex.Response != null) ex.Response.Close();
                return null;
            }
        }

        /// <summary>
        /// Completion callback for HttpPostUserInfo, run on a pool thread. A null response, or a
        /// body that fails to parse, raises UserInfoCompletedEvent(null); otherwise the parsed
        /// UserInfoResponseJParser is raised. A using block accepts null, so a failed request is
        /// disposed without error.
        /// </summary>
        private void FinishUserInfoRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != UserInfoCompletedEvent) UserInfoCompletedEvent(null);
                    return;
                }
                // The body is read to the end before parsing, and the using disposes the response
                // afterwards, which releases the connection.
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                try
                {
                    DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(UserInfoResponseJParser));
                    UserInfoResponseJParser authResult = JsonConvert.DeserializeObject<UserInfoResponseJParser>(responseJson);

                    if (null != UserInfoCompletedEvent) UserInfoCompletedEvent(authResult);
                }
                catch (Exception ex)
                {
                    // The raise at the top of this try is also covered by this catch. A handler
                    // that throws there therefore causes a second raise, this time with null.
                    if (null != UserInfoCompletedEvent) UserInfoCompletedEvent(null);
                }
            }
        }
        /// <summary>
        /// Sends the login request and returns before the reply arrives. The body depends on
        /// OfflineModel.Instance: BRIVILIO branding with Login set sends two escaped fields,
        /// Scholar mode sends three, and other modes send every pair plus the common values.
        /// FinishWebAuthRequest chooses the event using the same flags.
        /// </summary>
        public void HttpPost(string url, string[] paramName, string[] paramVal)
        {
            if(url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Proxy = null;
                    request.Method = "POST";
                    char c = '"';

                    StringBuilder sb = new StringBuilder();
                    // paramVal[4] and paramVal[5] are sent under APIsLoginParaNameBRIVILIO[0] and
                    // [1], and the other entries are ignored, so paramVal needs at least six
                    // entries here. The body has exactly two fields, with no common values.
                    if (OfflineModel.Instance.publisher_branding == Resources.BRIVILIO && OfflineModel.Instance.Login)
                    {
                        sb = new StringBuilder();
                        request.ContentType = "application/json";
                        request.Headers.Add("llp-api-key", "YOUR_LLP_API_KEY");
                        sb.Append("{").Append(c.ToString() + APIsConstants.APIsLoginParaNameBRIVILIO[0] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[4]))
                                    .Append(",").Append(c.ToString() + APIsConstants.APIsLoginParaNameBRIVILIO[1] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[5])).Append("}");
                    }
                    else if (OfflineModel.Instance.Scholar)
                    {
                        // Scholar mode sends the first three values under
                        // APIsLoginParaNameScholar[0..2], escaped, with no common values.
                        // paramName must be non-null, since its Length is read, but its names are
                        // not used.
                        sb = new StringBuilder();
                        request.ContentType = "application/json";
                        int count = paramName.Length;
                        sb.Append("{").Append(c.ToString() + APIsConstants.APIsLoginParaNameScholar[0] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[0]))
                                    .Append(",").Append(c.ToString() + APIsConstants.APIsLoginParaNameScholar[1] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[1]))
                                    .Append(",").Append(c.ToString() + APIsConstants.APIsLoginParaNameScholar[2] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[2])).Append("}");
                    }
                    else
                    {
                        // Default login body: every name with its escaped value, then the common
                        // values, trimmed by one character as in HttpPostUserInfo. Unlike that
                        // method, the values pass through JsonConvert.ToString, so a"b is sent as
                        // "a\"b".
                        sb = new StringBuilder();
                        request.ContentType = "application/x-www-form-urlencoded";
                        int count = paramName.Length;
                        sb.Append("{");
                        for (int i = 0; i < count; i++)
                        {
                            sb.Append(c.ToString() + paramName[i] + c.ToString()).Append(":").Append(JsonConvert.ToString(paramVal[i])).Append(",");
                        }
                        sb.Append(OfflineModel.Instance.APIsCommonValues);
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append("}");
                    }
                    // Only the URL is written to the console here; the body is left out of the
                    // output.
                    System.Console.WriteLine("HttpPost :: " + url);

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(sb.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        TimeSpan timeElapsed = DateTime.Now - starttime;
                        int intElapsed = (int)timeElapsed.TotalMilliseconds;
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(FinishWebAuthRequest, request);
                }
                catch (WebException ex)
                {

                    // A handshake failure gets one new attempt. Any other WebException raised up
                    // to BeginGetResponse falls through to the branch that matches the current
                    // mode.
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }

                    // With a Response under BRIVILIO branding, the body is parsed as
                    // JSONErrorLoginResponseData and its Message is sent on AuthCompletedEvent
                    // with S "0". AuthCompletedEvent_BRIVILIO is not used on this path.
                    if (ex.Response != null && OfflineModel.Instance.publisher_branding == Resources.BRIVILIO)
                    {
                        HttpWebResponse errorResponse = (HttpWebResponse)ex.Response;
                        Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                        using (Stream data = errorResponse.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            string responseFromServer = reader.ReadToEnd();
                            Console.WriteLine(responseFromServer);
                            DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(JSONErrorLoginResponseData));
                            JSONErrorLoginResponseData ErrorAuthResult = JsonConvert.DeserializeObject<JSONErrorLoginResponseData>(responseFromServer);

                            AuthResponseJParser parser = new AuthResponseJParser();
                            parser.S = "0";
                            parser.E = ErrorAuthResult.Message.ToString();
                            if (null != AuthCompletedEvent)
                            {
                                AuthCompletedEvent(parser);
                            }

                        }
                    }
                    else if (ex.Response != null && OfflineModel.Instance.Scholar)
                    {
                        // Scholar errors keep their text under Error.Message. It is copied into an
                        // AuthResponseJParser so that the same AuthCompletedEvent handler sees
                        // failures from both modes.
                        var errorResponse = (HttpWebResponse)ex.Response;
                        Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                        using (Stream data = errorResponse.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            string responseFromServer = reader.ReadToEnd();
                            Console.WriteLine(responseFromServer);

                            ErrorLoginResponse_Scholar ErrorAuthResult = JsonConvert.DeserializeObject<ErrorLoginResponse_Scholar>(responseFromServer);
                            AuthResponseJParser parser = new AuthResponseJParser();
                            parser.S = "0";
                            parser.E = ErrorAuthResult.Error.Message;
                            if (null != AuthCompletedEvent)
                            {
                                AuthCompletedEvent(parser);
                            }
                        }
                    }
                    else
                    {
                        // All remaining failures, including BRIVILIO or Scholar ones with no
                        // Response, report the exception text with S "0".
                        AuthResponseJParser p = new AuthResponseJParser();
                        p.S = "0";
                        p.E = ex.Message;
                        if (null != AuthCompletedEvent) AuthCompletedEvent(p);

                        if (ex.Response != null)
                        {
                            using (var errorResponse = (HttpWebResponse)ex.Response)
                            {
                                Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                            }
                        }

                    }

                }

                // Each pass ends here unless a continue above started a new attempt.
                break;
            }
        }

        /// <summary>
        /// Routes the login reply by reading OfflineModel.Instance again. BRIVILIO with Login gives
        /// AuthResponse_AHAEUJParser on AuthCompletedEvent_BRIVILIO, Scholar gives
        /// AuthResponse_ScholarJParser on AuthCompletedEventScholar, and every other mode gives
        /// AuthResponseJParser on AuthCompletedEvent. If these flags change between HttpPost and
        /// the reply, the body is parsed as the other shape.
        /// </summary>
        private void FinishWebAuthRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    // Failures have two routes only. Scholar mode falls into the else and receives
                    // AuthCompletedEvent(null), not AuthCompletedEventScholar.
                    if (OfflineModel.Instance.publisher_branding == Resources.BRIVILIO && OfflineModel.Instance.Login)
                    {
                        if (null != AuthCompletedEvent_BRIVILIO) AuthCompletedEvent_BRIVILIO(null);
                    }
                    else
                    {
                        if (null != AuthCompletedEvent) AuthCompletedEvent(null);
                    }
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                try
                {
                    if (OfflineModel.Instance.publisher_branding == Resources.BRIVILIO && OfflineModel.Instance.Login)
                    {
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(AuthResponse_AHAEUJParser));
                        AuthResponse_AHAEUJParser authResult = JsonConvert.DeserializeObject<AuthResponse_AHAEUJParser>(responseJson);

                        if (null != AuthCompletedEvent_BRIVILIO)
                        {
                            AuthCompletedEvent_BRIVILIO(authResult);
                        }
                    }
                    else if (OfflineModel.Instance.Scholar)
                    {
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(AuthResponse_ScholarJParser));
                        AuthResponse_ScholarJParser authResult = JsonConvert.DeserializeObject<AuthResponse_ScholarJParser>(responseJson);

                        if (null != AuthCompletedEventScholar)
                        {
                            AuthCompletedEventScholar(authResult);
                        }
                    }

                    else
                    {
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(AuthResponseJParser));
                        AuthResponseJParser authResult = JsonConvert.DeserializeObject<AuthResponseJParser>(responseJson);

                        if (null != AuthCompletedEvent) AuthCompletedEvent(authResult);
                    }



                }
                catch (Exception ex)
                {
                    // Reached by a parse error or by an exception from a handler raised above. The
                    // null event again has only the BRIVILIO route and the default route.
                    System.Console.WriteLine("Message :-40-: " + ex.ToString());
                    if (OfflineModel.Instance.publisher_branding == Resources.BRIVILIO && OfflineModel.Instance.Login)
                    {
                        if (null != AuthCompletedEvent_BRIVILIO) AuthCompletedEvent_BRIVILIO(null);
                    }
                    else
                    {
                        if (null != AuthCompletedEvent) AuthCompletedEvent(null);
                    }
                }
            }
        }
        /// <summary>
        /// Completion for the non-Scholar POST of HttpPostSyncBookshelf and for the non-Scholar
        /// branches of the removed- and added-products calls. Every outcome raises
        /// SyncCompletedEvent, with null when the request failed or the body did not parse as
        /// SyncBookShelfParser.
        /// </summary>
        private void FinishWebSyncRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncCompletedEvent) SyncCompletedEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                // Debug.WriteLine calls are compiled only into builds where DEBUG is defined, so
                // release builds print nothing here.
                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(SyncBookShelfParser));
                try
                {
                    // The handlers run inside this try, so one that throws causes a second raise
                    // with null from the catch.
                    SyncBookShelfParser synceBookShelfResult = JsonConvert.DeserializeObject<SyncBookShelfParser>(responseJson);
                    if (null != SyncCompletedEvent)
                    {
                        SyncCompletedEvent(synceBookShelfResult);
                    }
                }
                catch (Exception ex)
                {
                    if (null != SyncCompletedEvent) SyncCompletedEvent(null);
                }
                
            }
        }

        private void FinishTokenRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                // A failed refresh raises nothing, as HttpTokenAPI's catch does: the subscriber
                // takes no null reply.
                if (response == null)
                {
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(TokenParser));
                try
                {
                    // A parsed reply goes to TokenResponseEvent. Subscribers then read the new
                    // token from the TokenParser themselves.
                    TokenParser tokenResult = JsonConvert.DeserializeObject<TokenParser>(responseJson);
                    if (null != TokenResponseEvent)
                    {
                        TokenResponseEvent(tokenResult);
                    }
                }
                catch (Exception ex)
                {
                    if (null != SyncCompletedEvent) SyncCompletedEvent(null);
                }
                
            }
        }


        /// <summary>
        /// Reports the reset reply on ResetPasswordCompletedEvent_BRIVILIO whatever the branding,
        /// with null meaning there is no usable reply. EndResponse turns error statuses into null,
        /// so a server error body never reaches this method as parsed text.
        /// </summary>
        private void FinishWebResetpasswordRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != ResetPasswordCompletedEvent_BRIVILIO) ResetPasswordCompletedEvent_BRIVILIO(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                try
                {
                    // ResetpasswordResponse_BRIVILIO is filled by Json.NET, so its property names
                    // must match the reply's keys. Keys with no matching property are skipped
                    // rather than raising an error.
                    ResetpasswordResponse_BRIVILIO ResetPasswordResult = JsonConvert.DeserializeObject<ResetpasswordResponse_BRIVILIO>(responseJson);
                    ResetpasswordResponse_BRIVILIO p = ResetPasswordResult;
                    if (null != ResetPasswordCompletedEvent_BRIVILIO)
                    {
                        ResetPasswordCompletedEvent_BRIVILIO(ResetPasswordResult);
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Message :-51-: " + ex.ToString());
                    if (null != ResetPasswordCompletedEvent_BRIVILIO)
                    {
                        ResetPasswordCompletedEvent_BRIVILIO(null);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads locally changed PDF bookmarks in one POST. Items whose dataStatus is
        /// SyncdataStatus.OFF go into insertRecord, DELETE items into deleteRecord, and items with
        /// any other status are left out. Callers receive the reply through SyncAddCompleted on
        /// SyncPDFBookmarkEvent.
        /// </summary>
        public SyncPDFBookmarkResponseParser PDFOfflineSyncBookmark(string url, ObservableCollection<PDFSyncBookmarkModel> PDFSyncBookmarkList, string deviceId, string uid, string appVer, string site_id, string devID, string lastUpdate, string Local, string version)
        {
            // Same null-url logging as the other senders; execution continues to
            // WebRequest.Create.
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncPDFBookmarkResponseParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    // Example: three bookmarks with statuses OFF, DELETE and UPDATE give one
                    // insert and one delete, and the UPDATE one is not sent by this method. Each
                    // query is copied into a new collection, so the filter runs once, before
                    // serialisation.
                    var PDFSyncBookmarkSelectedToInsert = from x in PDFSyncBookmarkList
                                                         where x.dataStatus == SyncdataStatus.OFF.Value
                                                         select x;
                    var PDFSyncBookmarkToInsert = new ObservableCollection<PDFSyncBookmarkModel>(PDFSyncBookmarkSelectedToInsert);
                    var PDFSyncBookmarkSelectedToDelete = from x in PDFSyncBookmarkList
                                                         where x.dataStatus == SyncdataStatus.DELETE.Value
                                                         select x;
                    var PDFSyncBookmarkToDelete = new ObservableCollection<PDFSyncBookmarkModel>(PDFSyncBookmarkSelectedToDelete);
                    pdfSyncBookmarksModel bookmarks = new pdfSyncBookmarksModel();
                    bookmarks.insertRecord = PDFSyncBookmarkToInsert;
                    bookmarks.deleteRecord = PDFSyncBookmarkToDelete;

                    // The model objects are serialised by Json.NET, so string fields are escaped
                    // and property names come from the model types. The hand-built bodies
                    // elsewhere in this class work differently on both counts.
                    pdfSyncBookmarkOfflineModel objSyncPDFBookmark = new pdfSyncBookmarkOfflineModel();
                    objSyncPDFBookmark.bookmarks = bookmarks;
                    objSyncPDFBookmark.devId = devID;
                    objSyncPDFBookmark.deviceId = deviceId;
                    objSyncPDFBookmark.IPCAccountId = site_id;
                    objSyncPDFBookmark.lastsynctime = lastUpdate;
                    objSyncPDFBookmark.uid = uid;
                    objSyncPDFBookmark.appVer = appVer;
                    objSyncPDFBookmark.local = Local;
                    objSyncPDFBookmark.version = version;
                    string strJson = JsonConvert.SerializeObject(objSyncPDFBookmark);

                    System.Console.WriteLine("Offline pdf Bookmark  Sync :: " + url + ":Paramz: " + strJson);
                    // ContentLength must be the UTF-8 byte count, not the string length. A text
                    // containing one "é" is one char but two bytes. Writing more bytes than
                    // ContentLength makes the write throw, and writing fewer leaves the request
                    // incomplete.
                    byte[] bytePost = Encoding.UTF8.GetBytes(strJson);

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;
                    // The write runs synchronously on the caller's thread. Only the wait for the
                    // reply is handed to SyncAddCompleted.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncAddCompleted, request);
                }

                catch (WebException ex)
                {
                    // Errors returned by the server reach SyncAddCompleted, not this catch. Here
                    // only failures up to the end of the body write are seen, and a handshake
                    // failure is tried once more.
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// EPUB counterpart of PDFOfflineSyncBookmark, with the same split of OFF items to insert
        /// and DELETE items to delete. The reply goes to epubBookmarkResponse and
        /// SyncEpubOfflineBookmarkEvent. The parameter order (site_id, devID, deviceId, lastUpdate,
        /// uid) differs from the PDF method, so callers must match it by position.
        /// </summary>
        public SyncEpubBookmarkResponseParser HttpPostSyncePubBookmark(string url, ObservableCollection<ePubSyncBookmarkModel> PDFSyncBookmarkList, string site_id, string devID, string deviceId, string lastUpdate, string uid)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncEpubBookmarkResponseParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";

                    request.ContentType = "application/x-www-form-urlencoded";

                    var PDFSyncBookmarkSelectedToInsert = from x in PDFSyncBookmarkList
                                                          where x.dataStatus == SyncdataStatus.OFF.Value
                                                          select x;
                    var PDFSyncBookmarkToInsert = new ObservableCollection<ePubSyncBookmarkModel>(PDFSyncBookmarkSelectedToInsert);
                    var PDFSyncBookmarkSelectedToDelete = from x in PDFSyncBookmarkList
                                                          where x.dataStatus == SyncdataStatus.DELETE.Value
                                                          select x;
                    var PDFSyncBookmarkToDelete = new ObservableCollection<ePubSyncBookmarkModel>(PDFSyncBookmarkSelectedToDelete);
                    ePubsyncBookmarksModel bookmarks = new ePubsyncBookmarksModel();
                    bookmarks.insertRecord = PDFSyncBookmarkToInsert;
                    bookmarks.deleteRecord = PDFSyncBookmarkToDelete;

                    ePubSyncBookmarksOfflineModel objSyncPDFBookmark = new ePubSyncBookmarksOfflineModel();
                    objSyncPDFBookmark.bookmarks = bookmarks;
                    objSyncPDFBookmark.devId = devID;
                    objSyncPDFBookmark.deviceId = deviceId;
                    objSyncPDFBookmark.IPCAccountId = site_id;
                    objSyncPDFBookmark.lastsynctime = lastUpdate;
                    // uid is sent under both userId and uid.
                    objSyncPDFBookmark.userId = uid;
                    objSyncPDFBookmark.uid = uid;
                    string strJson = JsonConvert.SerializeObject(objSyncPDFBookmark);

                    System.Console.WriteLine("Offline Epub Bookmark  Sync :: " + url + ":Paramz: " + strJson);
                    byte[] bytePost = Encoding.UTF8.GetBytes(strJson);

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(epubBookmarkResponse, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Uploads EPUB notes and highlights together under highlights, split three ways by
        /// dataStatus: OFF to insertRecord, DELETE to deleteRecord, UPDATE to updateRecord.
        /// epubofflineNoteResponse parses the reply as SyncEpubNoteResponseParser and raises it on
        /// SyncEpubOfflineNoteEvent.
        /// </summary>
        public SyncEpubBookmarkResponseParser HttpSyncOfflineePubNote(string url, ObservableCollection<ePubSyncNoteModel> ePubSyncNoteList, string site_id, string devID, string deviceId, string lastUpdate, string uid)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncEpubBookmarkResponseParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";

                    request.ContentType = "application/x-www-form-urlencoded";

                    // Example: statuses OFF, OFF, UPDATE and DELETE give two inserts, one delete
                    // and one update. An item whose status is none of these three is not sent.
                    var PDFSyncBookmarkSelectedToInsert = from x in ePubSyncNoteList
                                                          where x.dataStatus == SyncdataStatus.OFF.Value
                                                          select x;
                    var PDFSyncBookmarkToInsert = new ObservableCollection<ePubSyncNoteModel>(PDFSyncBookmarkSelectedToInsert);
                    var PDFSyncBookmarkSelectedToDelete = from x in ePubSyncNoteList
                                                          where x.dataStatus == SyncdataStatus.DELETE.Value
                                                          select x;
                    var PDFSyncBookmarkToDelete = new ObservableCollection<ePubSyncNoteModel>(PDFSyncBookmarkSelectedToDelete);
                    var PDFSyncBookmarkSelectedToUpdate = from x in ePubSyncNoteList
                                                          where x.dataStatus == SyncdataStatus.UPDATE.Value
                                                          select x;
                    var PDFSyncBookmarkToUpdate = new ObservableCollection<ePubSyncNoteModel>(PDFSyncBookmarkSelectedToUpdate);

                    ePubsyncHighlightsModel Highlights = new ePubsyncHighlightsModel();
                    Highlights.insertRecord = PDFSyncBookmarkToInsert;
                    Highlights.deleteRecord = PDFSyncBookmarkToDelete;
                    Highlights.updateRecord = PDFSyncBookmarkToUpdate;

                    // As in the EPUB bookmark upload, uid fills both userId and uid.
                    ePubSyncNoteOfflineModel objSyncEpubNote = new ePubSyncNoteOfflineModel();
                    objSyncEpubNote.highlights = Highlights;
                    objSyncEpubNote.devId = devID;
                    objSyncEpubNote.deviceId = deviceId;
                    objSyncEpubNote.IPCAccountId = site_id;
                    objSyncEpubNote.lastsynctime = lastUpdate;
                    objSyncEpubNote.userId = uid;
                    objSyncEpubNote.uid = uid;
                    string strJson = JsonConvert.SerializeObject(objSyncEpubNote);

                    System.Console.WriteLine("Offline Epub Note and Highlight  Sync " + url + " :Paramz: " + strJson);
                    byte[] bytePost = Encoding.UTF8.GetBytes(strJson);

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;
                    // The body is written before BeginGetResponse is called. A send failure is
                    // handled in this method's catch, and a server error status reaches
                    // epubofflineNoteResponse as a null response.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(epubofflineNoteResponse, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// A failed request raises SyncEpubOfflineNoteEvent(null). A body that fails to parse, or a
        /// handler that throws, is caught by the empty catch and raises nothing, so in that case
        /// subscribers receive no call at all.
        /// </summary>
        private void epubofflineNoteResponse(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncEpubOfflineNoteEvent) SyncEpubOfflineNoteEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                try
                {
                    SyncEpubNoteResponseParser epubNoteResult = JsonConvert.DeserializeObject<SyncEpubNoteResponseParser>(responseJson);
                    SyncEpubNoteResponseParser epubNote = epubNoteResult;
                    if (null != SyncEpubOfflineNoteEvent) SyncEpubOfflineNoteEvent(epubNote);
                }
                catch (Exception ex)
                {
                }

            }
        }

        /// <summary>
        /// Same rule as epubofflineNoteResponse, applied to EPUB bookmark replies: null for a
        /// failed request, and no event for a parse error or a throwing handler.
        /// </summary>
        private void epubBookmarkResponse(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncEpubOfflineBookmarkEvent) SyncEpubOfflineBookmarkEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                try
                {
                    SyncEpubBookmarkResponseParser epubBookResult = JsonConvert.DeserializeObject<SyncEpubBookmarkResponseParser>(responseJson);
                    SyncEpubBookmarkResponseParser epubBooks = epubBookResult;
                    if (null != SyncEpubOfflineBookmarkEvent) SyncEpubOfflineBookmarkEvent(epubBooks);
                }
                catch (Exception ex)
                {
                }

            }
        }

        /// <summary>
        /// Builds the PDF highlight upload by hand. OFF and DELETE items become two arrays, an
        /// empty updateRecord is added, and the whole fragment becomes the value of the parameter
        /// named "highlights" in the outer body. The reply goes to SyncAddCompleted, so it is
        /// parsed as SyncPDFBookmarkResponseParser and raised on SyncPDFBookmarkEvent, the same
        /// event the PDF bookmark upload uses.
        /// </summary>
        public SyncHighlightParser HttpPostSyncPDFHighlights(string url, string[] paramName, string[] paramVal, ObservableCollection<PDFSyncHighlightModel> PDFSyncHighlightList)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncHighlightParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    StringBuilder finalStr = new StringBuilder();
                    char c = '"';

                    // finalStr holds the inside of the highlights object without its braces. The
                    // braces are added when it is placed into the outer body below.
                    finalStr.Append(c.ToString() + "insertRecord" + c.ToString() +":[");
                    var PDFSyncHighlightSelectedToInsert = from x in PDFSyncHighlightList
                                                         where x.dataStatus == SyncdataStatus.OFF.Value
                                                            select x;
                    var PDFSyncHighlightToInsert = new ObservableCollection<PDFSyncHighlightModel>(PDFSyncHighlightSelectedToInsert);
                    var PDFSyncHighlightSelectedToDelete = from x in PDFSyncHighlightList
                                                         where x.dataStatus == SyncdataStatus.DELETE.Value
                                                          select x;
                    var PDFSyncHighlightToDelete = new ObservableCollection<PDFSyncHighlightModel>(PDFSyncHighlightSelectedToDelete);

                    // Each item becomes an object with fifteen fields. Every value, whatever its
                    // type, is turned into text by string concatenation, quoted and copied
                    // unescaped, and a comma follows every object.
                    for (int i = 0; i < PDFSyncHighlightToInsert.Count; i++)
                    {
                        finalStr.Append("{").Append(c.ToString() + "userId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].userId + c.ToString()).Append(",")
                                             .Append(c.ToString() + "pageNumber" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].pageNumber + c.ToString())
                                             .Append(",").Append(c.ToString() + "createdDate" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].createdDate + c.ToString()).Append(",")
                                             .Append(c.ToString() + "damsId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].damsId + c.ToString()).Append(",")
                                             .Append(c.ToString() + "modifiedDate" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].modifiedDate + c.ToString()).Append(",")
                                             .Append(c.ToString() + "highlightWordCount" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].highlightWordCount + c.ToString()).Append(",")
                                             .Append(c.ToString() + "highlightColor" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].highlightColor + c.ToString()).Append(",")
                                             .Append(c.ToString() + "offlineId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].offlineId + c.ToString()).Append(",")
                                             .Append(c.ToString() + "tag" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].tag + c.ToString()).Append(",")
                                             .Append(c.ToString() + "isActive" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].isActive + c.ToString()).Append(",")
                                             .Append(c.ToString() + "origin" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].origin + c.ToString()).Append(",")
                                             .Append(c.ToString() + "highlightText" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].highlightText + c.ToString()).Append(",")
                                             .Append(c.ToString() + "startCood" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].startCood + c.ToString()).Append(",")
                                             .Append(c.ToString() + "endCood" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].endCood + c.ToString()).Append(",")
                                             .Append(c.ToString() + "serverId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToInsert[i].serverId + c.ToString()).Append("}").Append(",");
                    }
                    // The last comma is removed only when something was written. Example: two
                    // inserts give [{..},{..}], and none give [] because the opening bracket is
                    // left untouched.
                    if (PDFSyncHighlightToInsert.Count > 0)
                        finalStr.Remove(finalStr.Length - 1, 1);
                    finalStr.Append("]");
                    finalStr.Append(",");
                    finalStr.Append(c.ToString() + "deleteRecord" + c.ToString() + ":[");

                    for (int j = 0; j < PDFSyncHighlightToDelete.Count; j++)
                    {
                        finalStr.Append("{").Append(c.ToString() + "userId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].userId + c.ToString()).Append(",")
                                           .Append(c.ToString() + "pageNumber" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].pageNumber + c.ToString())
                                           .Append(",").Append(c.ToString() + "createdDate" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].createdDate + c.ToString()).Append(",")
                                           .Append(c.ToString() + "damsId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].damsId + c.ToString()).Append(",")
                                           .Append(c.ToString() + "modifiedDate" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].modifiedDate + c.ToString()).Append(",")
                                           .Append(c.ToString() + "highlightWordCount" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].highlightWordCount + c.ToString()).Append(",")
                                           .Append(c.ToString() + "highlightColor" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].highlightColor + c.ToString()).Append(",")
                                           .Append(c.ToString() + "offlineId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].offlineId + c.ToString()).Append(",")
                                           .Append(c.ToString() + "tag" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].tag + c.ToString()).Append(",")
                                           .Append(c.ToString() + "isActive" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].isActive + c.ToString()).Append(",")
                                           .Append(c.ToString() + "origin" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].origin + c.ToString()).Append(",")
                                           .Append(c.ToString() + "highlightText" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].highlightText + c.ToString()).Append(",")
                                           .Append(c.ToString() + "startCood" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].startCood + c.ToString()).Append(",")
                                           .Append(c.ToString() + "endCood" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].endCood + c.ToString()).Append(",")
                                           .Append(c.ToString() + "serverId" + c.ToString()).Append(":").Append(c.ToString() + PDFSyncHighlightToDelete[j].serverId + c.ToString()).Append("}").Append(",");
                    }
                    if (PDFSyncHighlightToDelete.Count > 0)
                        finalStr.Remove(finalStr.Length - 1, 1);
                    // In this body updateRecord is always an empty array; highlight items with
                    // UPDATE status are not sent by this method.
                    finalStr.Append("]").Append(",").Append(c.ToString() + "updateRecord" + c.ToString() + ":[]");


                    StringBuilder str = new StringBuilder();
                    
                    str.Append("{");
                    // paramName decides where things go. The entry named "highlights" receives the
                    // built object and its paramVal is ignored; every other name is paired with
                    // its paramVal as a quoted string. Example: names [uid, highlights, devId]
                    // with values [7, x, d1] give
                    // {"uid":"7","highlights":{"insertRecord":[..],..},"devId":"d1", before the
                    // common values.
                    for (int i = 0; i < count; i++)
                    {
                        if (paramName[i] == "highlights")
                        {
                            str.Append(c.ToString() + paramName[i] + c.ToString()).Append(":").Append("{").Append(finalStr.ToString()).Append("}").Append(",");
                        }
                        else
                        {
                            str.Append(c.ToString() + paramName[i] + c.ToString()).Append(":").Append(c.ToString() + paramVal[i] + c.ToString()).Append(",");
                        }
                       
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostSyncPDFHighlights :: " + url + " Paramz " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncAddCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Serialises PDF notes with the same three-way dataStatus split as the EPUB note upload
        /// and sends the reply to PDFOfflineSyncCompleted, which raises SyncPDFofflineNoteEvent.
        /// Unlike the PDF bookmark upload, UPDATE items are sent.
        /// </summary>
        public SyncNoteParser HttpPostSyncOfflinePDFNotes(string url, ObservableCollection<PDFSyncNoteModel> PDFSyncNoteList, string deviceId, string uid, string site_id, string devID, string lastUpdate)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncNoteParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    
                    request.ContentType = "application/x-www-form-urlencoded";

                    // OFF marks records created offline that have not yet been sent; DELETE and
                    // UPDATE items are filtered the same way into their own collections.
                    var PDFSyncNoteSelectedToInsert = from x in PDFSyncNoteList
                                                         where x.dataStatus == SyncdataStatus.OFF.Value
                                                            select x;
                    var PDFSyncNoteToInsert = new ObservableCollection<PDFSyncNoteModel>(PDFSyncNoteSelectedToInsert);
                    var PDFSyncNoteSelectedToDelete = from x in PDFSyncNoteList
                                                         where x.dataStatus == SyncdataStatus.DELETE.Value
                                                         select x;
                    var PDFSyncNoteToDelete = new ObservableCollection<PDFSyncNoteModel>(PDFSyncNoteSelectedToDelete);
                    var PDFSyncNoteSelectedToUpdate = from x in PDFSyncNoteList
                                                      where x.dataStatus == SyncdataStatus.UPDATE.Value
                                                      select x;
                    var PDFSyncNoteToUpdate = new ObservableCollection<PDFSyncNoteModel>(PDFSyncNoteSelectedToUpdate);
                    pdfSyncNotesModel notes = new pdfSyncNotesModel();
                    notes.insertRecord = PDFSyncNoteToInsert;
                    notes.deleteRecord = PDFSyncNoteToDelete;
                    notes.updateRecord = PDFSyncNoteToUpdate;

                    pdfSyncNoteOfflineModel objSyncPDFNotes = new pdfSyncNoteOfflineModel();
                    objSyncPDFNotes.notes = notes;
                    objSyncPDFNotes.devId = devID;
                    objSyncPDFNotes.deviceId = deviceId;
                    objSyncPDFNotes.IPCAccountId = site_id;
                    objSyncPDFNotes.lastsynctime = lastUpdate;
                    objSyncPDFNotes.uid = uid;
                    string strJson = JsonConvert.SerializeObject(objSyncPDFNotes);

                    System.Console.WriteLine("Offline pdf Notes  Sync " + url + " Paramz: " + strJson);
                    byte[] bytePost = Encoding.UTF8.GetBytes(strJson);

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;
                    // The body goes out synchronously, and PDFOfflineSyncCompleted handles the
                    // reply on a pool thread.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(PDFOfflineSyncCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        /// <summary>
        /// Raises SyncPDFofflineNoteEvent with the parsed SyncPDFNoteResponseParser, or with null
        /// when the request failed, the body did not parse, or a handler of the first raise threw.
        /// </summary>
        private void PDFOfflineSyncCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncPDFofflineNoteEvent) SyncPDFofflineNoteEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                try
                {
                    SyncPDFNoteResponseParser pdfNoteResult = JsonConvert.DeserializeObject<SyncPDFNoteResponseParser>(responseJson);
                    SyncPDFNoteResponseParser pdfNote = pdfNoteResult;
                    if (null != SyncPDFofflineNoteEvent) SyncPDFofflineNoteEvent(pdfNote);
                }
                catch (Exception ex)
                {
                    if (null != SyncPDFofflineNoteEvent) SyncPDFofflineNoteEvent(null);
                }

            }
        }
        /// <summary>
        /// Shared completion for PDFOfflineSyncBookmark and HttpPostSyncPDFHighlights. Both replies
        /// are parsed as SyncPDFBookmarkResponseParser and raised on SyncPDFBookmarkEvent, so the
        /// event alone does not say which upload answered.
        /// </summary>
        private void SyncAddCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncPDFBookmarkEvent) SyncPDFBookmarkEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                try
                {
                    // Json.NET fills only the members whose names match the reply's keys. A
                    // highlight reply parsed here keeps whatever fields
                    // SyncPDFBookmarkResponseParser shares with it.
                    SyncPDFBookmarkResponseParser synceBookInsertDeleteResult = JsonConvert.DeserializeObject<SyncPDFBookmarkResponseParser>(responseJson);
                    if (null != SyncPDFBookmarkEvent) SyncPDFBookmarkEvent(synceBookInsertDeleteResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncPDFBookmarkEvent) SyncPDFBookmarkEvent(null);
                }

            }
        }

        /// <summary>
        /// Name/value variant of the PDF bookmark sync. The caller supplies every field as a pair,
        /// and each value is sent as a quoted, unescaped string. SyncCompleted raises
        /// SyncPDFBookmarkCompletedEvent with a SyncPDFBookmarkParser; this is a different event
        /// from the one PDFOfflineSyncBookmark's reply uses.
        /// </summary>
        public SyncPDFBookmarkParser HttpPostSyncPDFBookmark(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncPDFBookmarkParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    // Example: names [bookId, uid] with values [12, 5] append
                    // "bookId":"12","uid":"5", after the brace. Numbers are always sent as
                    // strings.
                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    // Same one-character trim as HttpPostUserInfo, which depends on the same form
                    // of APIsCommonValues.
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostSyncPDFBookmark :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        /// <summary>
        /// Same body builder as HttpPostSyncPDFBookmark, finished by SyncHighlightCompleted, which
        /// raises SyncPDFHighlightEvent with a SyncHighlightParser. Highlight records passed in
        /// paramVal are wrapped in quotes as one string value, not embedded as JSON.
        /// </summary>
        public SyncHighlightParser HttpSyncPDFHighlights(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncHighlightParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    // A value that already contains JSON text, with its own quotes, would end the
                    // string early; such content needs HttpPostSyncPDFHighlights, which builds the
                    // nested object itself.
                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpSyncPDFHighlights :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncHighlightCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Raises SyncPDFHighlightEvent once with the parsed reply, or with null for a failed
        /// request or an unreadable body. A handler that throws causes a second raise with null.
        /// </summary>
        private void SyncHighlightCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncPDFHighlightEvent) SyncPDFHighlightEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT HIGHLIGHT :: " + responseJson);

                try
                {
                    SyncHighlightParser synceBookInsertDeleteResult = JsonConvert.DeserializeObject<SyncHighlightParser>(responseJson);
                    if (null != SyncPDFHighlightEvent) SyncPDFHighlightEvent(synceBookInsertDeleteResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncPDFHighlightEvent) SyncPDFHighlightEvent(null);
                }

            }
        }
       
        /// <summary>
        /// Flat name/value body posted asynchronously. SyncEpubBookmarkCompleted reports the result
        /// through SyncEPUBBookmarkEvent.
        /// </summary>
        public SyncEpubBookmarkParser HttpEpubBookmarkSync(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncEpubBookmarkParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpEpubBookmarkSync :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncEpubBookmarkCompleted, request);
                }

                catch (WebException ex)
                {
                    // Only send-stage failures arrive here. A server error status becomes a null
                    // response in SyncEpubBookmarkCompleted, which raises
                    // SyncEPUBBookmarkEvent(null).
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        
        /// <summary>
        /// Raises SyncEPUBBookmarkEvent with the parsed SyncEpubBookmarkParser. It raises null for
        /// a failed request or an unreadable body, and again if a handler of the first raise
        /// throws.
        /// </summary>
        private void SyncEpubBookmarkCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncEPUBBookmarkEvent) SyncEPUBBookmarkEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT EPUB Bookmark Sync:: " + responseJson);

                try
                {
                    SyncEpubBookmarkParser synceEpubBookmarkResult = JsonConvert.DeserializeObject<SyncEpubBookmarkParser>(responseJson);
                    if (null != SyncEPUBBookmarkEvent) SyncEPUBBookmarkEvent(synceEpubBookmarkResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncEPUBBookmarkEvent) SyncEPUBBookmarkEvent(null);
                }

            }
        }
        
        /// <summary>
        /// Flat name/value body for EPUB note sync, answered by SyncepubNoteCompleted on
        /// SyncEPUBNoteEvent.
        /// </summary>
        public SyncEpubNoteParser HttpPostSyncepubNote(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncEpubNoteParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostSyncepubNote :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncepubNoteCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        
        /// <summary>
        /// Same pattern for EPUB notes: SyncEPUBNoteEvent carries the parsed SyncEpubNoteParser, or
        /// null on failure.
        /// </summary>
        private void SyncepubNoteCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncEPUBNoteEvent) SyncEPUBNoteEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT EPUB Sync Epub Note:: " + responseJson);

                try
                {
                    SyncEpubNoteParser synceEpubNoteResult = JsonConvert.DeserializeObject<SyncEpubNoteParser>(responseJson);
                    if (null != SyncEPUBNoteEvent) SyncEPUBNoteEvent(synceEpubNoteResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncEPUBNoteEvent) SyncEPUBNoteEvent(null);
                }

            }
        }
        
        /// <summary>
        /// Flat name/value body for PDF notes, answered by SyncNoteCompleted on SyncPDFNoteEvent
        /// with a SyncNoteParser.
        /// </summary>
        public SyncNoteParser HttpPostSyncPDFNote(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncNoteParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostSyncPDFNote :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SyncNoteCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        
        /// <summary>
        /// Raises SyncPDFNoteEvent with the parsed reply, or null for a failed request, a parse
        /// error or a throwing handler.
        /// </summary>
        private void SyncNoteCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncPDFNoteEvent) SyncPDFNoteEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT PDF NOTE :: " + responseJson);

                try
                {
                    SyncNoteParser synceBookInsertDeleteResult = JsonConvert.DeserializeObject<SyncNoteParser>(responseJson);
                    if (null != SyncPDFNoteEvent) SyncPDFNoteEvent(synceBookInsertDeleteResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncPDFNoteEvent) SyncPDFNoteEvent(null);
                }

            }
        }
        /// <summary>
        /// Finisher of HttpPostSyncPDFBookmark. It parses SyncPDFBookmarkParser and raises
        /// SyncPDFBookmarkCompletedEvent, with null on any failure.
        /// </summary>
        private void SyncCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncPDFBookmarkCompletedEvent) SyncPDFBookmarkCompletedEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(SyncBookShelfParser));
                try
                {
                    SyncPDFBookmarkParser synceBookInsertDeleteResult = JsonConvert.DeserializeObject<SyncPDFBookmarkParser>(responseJson);
                    if (null != SyncPDFBookmarkCompletedEvent) SyncPDFBookmarkCompletedEvent(synceBookInsertDeleteResult);
                }
                catch (Exception ex)
                {
                    if (null != SyncPDFBookmarkCompletedEvent) SyncPDFBookmarkCompletedEvent(null);
                }
                
            }
        }
        /// <summary>
        /// Installed as the global ServerCertificateValidationCallback. It returns true only when
        /// SslPolicyErrors is None, so a certificate with a name mismatch, an untrusted chain or no
        /// certificate at all fails the handshake, just as it would with no callback installed.
        /// </summary>
        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        
        /// <summary>
        /// Posts the flat name/value body and reports through SiteConfigurationCompleted on
        /// SiteConfigurationResponseEvent. The console line starts with the URL itself rather than
        /// a method label.
        /// </summary>
        public SiteConfigurationParser HttpSiteConfiguration(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SiteConfigurationParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine(url + ":Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        TimeSpan timeElapsed = DateTime.Now - starttime;
                        int intElapsed = (int)timeElapsed.TotalMilliseconds;
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(SiteConfigurationCompleted, request);
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// SiteConfigurationResponseEvent receives the parsed SiteConfigurationParser, or null when
        /// the request failed, the body did not parse, or a handler of the first raise threw.
        /// </summary>
        private void SiteConfigurationCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SiteConfigurationResponseEvent) SiteConfigurationResponseEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST RESULT :: " + responseJson);

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(SiteConfigurationparmeters));
                try
                {
                    SiteConfigurationParser SiteConfigurationResult = JsonConvert.DeserializeObject<SiteConfigurationParser>(responseJson);
                    if (null != SiteConfigurationResponseEvent)
                    {
                        SiteConfigurationResponseEvent(SiteConfigurationResult);
                    }
                }
                catch (Exception ex)
                {
                    if (null != SiteConfigurationResponseEvent) SiteConfigurationResponseEvent(null);
                }
                
            }
        }
        
        /// <summary>
        /// Uses one of two transports. In Scholar mode it sends a blocking GET with tenantId and
        /// X-Jwt-Token headers and raises SyncCompletedEventScholar on the caller's thread before
        /// returning. In other modes it posts the flat JSON body, and the reply arrives later
        /// through FinishWebSyncRequest on SyncCompletedEvent. paramName and paramVal are read only
        /// in the second mode.
        /// </summary>
        public SyncBookShelfParser HttpPostSyncBookshelf(string url, string[] paramName, string[] paramVal)
        {
            if(url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncBookShelfParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    StringBuilder str = new StringBuilder();
                    // The Scholar GET sends no body. str stays empty, so the log line below shows
                    // empty params and ContentLength is set to zero.
                    if (OfflineModel.Instance.Scholar)
                    {
                        request.Method = "GET";
                        request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                        request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);
                    }
                    else
                    {
                        request.Method = "POST";
                        int count = paramName.Length;
                        char c = '"';
                        str = new StringBuilder();
                        str.Append("{");

                        for (int i = 0; i < count; i++)
                        {
                            str.Append(c.ToString() + paramName[i] + c.ToString());
                            str.Append(":");
                            str.Append(c.ToString() + paramVal[i] + c.ToString());
                            str.Append(",");
                        }
                        str.Append(OfflineModel.Instance.APIsCommonValues);
                        str.Remove(str.Length - 1, 1);
                        str.Append("}");
                    }
                    System.Console.WriteLine("HttpPostSyncBookshelf :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    // GetResponse blocks this thread until the reply arrives. An error status
                    // throws WebException into the catch below, where only the retry and logging
                    // apply, so SyncCompletedEventScholar is not raised on a failure.
                    if (OfflineModel.Instance.Scholar)
                    {
                        using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                        {
                            String strResult = "";
                            using (var reader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                var result = reader.ReadToEnd();

                                strResult = result.ToString();
                            }
                            // A body that is not valid JSON throws a Json.NET exception. That is
                            // not a WebException, so it passes this method's catch and reaches the
                            // caller.
                            SyncBookShelfParser_Scholar synceBookShelfResult = JsonConvert.DeserializeObject<SyncBookShelfParser_Scholar>(strResult);
                            SyncBookShelfParser_Scholar synceBookShelf = synceBookShelfResult;
                            if (null != SyncCompletedEventScholar)
                            {
                                SyncCompletedEventScholar(synceBookShelf);
                            }

                        }
                    }
                    else
                    {
                        // Acquire the stream to allow writing the request contents.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            TimeSpan timeElapsed = DateTime.Now - starttime;
                            int intElapsed = (int)timeElapsed.TotalMilliseconds;
                            // Write the POST content to the request stream.
                            requestStream.Write(bytePost, 0, bytePost.Length);
                        }

                        // Get the response.
                        request.BeginGetResponse(FinishWebSyncRequest, request);
                    }

                    
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }

                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Starts an asynchronous GET of the publisher list and returns at once; no Method is set,
        /// so HttpWebRequest's default GET is used. FinishWebRequest fills the GetBooksViewModel
        /// lists and raises ListCompletedEvent.
        /// </summary>
        public void HttpGetPublisherList(string url, string timestamp)
        {
            // Stored before anything else, so that ListCompletedEvent still carries this timestamp
            // when the reply has no Last-Modified header or the request fails.
            LastModified = timestamp;
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            JSONGetbookParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    // Once the request has started, its outcome is handled in FinishWebRequest,
                    // which also reports failures through ListCompletedEvent.
                    request.BeginGetResponse(FinishWebRequest, request);
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions that are not WebException, such as ArgumentNullException for a
                    // null url or UriFormatException for a malformed one, are written to the
                    // console here and do not reach the caller.
                    Console.WriteLine("Get Book Error" + ex.ToString());
                }
                break;
            }
        }
        /// <summary>
        /// Fills the book-store lists from the publisher-list reply, then raises ListCompletedEvent
        /// with LastModified. It ends the request itself, not through EndResponse, so an error
        /// status lands in the outer catch, which logs it and raises the same event. The lists of
        /// GetBooksViewModel.Instance are changed on the pool thread that runs this callback.
        /// </summary>
        private void FinishWebRequest(IAsyncResult result)
        {
            try
            {
                using (HttpWebResponse webResponse = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse)
                {
                    // This log write sits outside the inner try. If the log file cannot be
                    // written, even a good reply goes to the outer catch.
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "GetBooksSuccessFully:" + webResponse.ToString() });
                    WebHeaderCollection respHeader = webResponse.Headers;
                    // The WebHeaderCollection indexer returns null for a missing header, and in
                    // that case LastModified keeps the caller's timestamp.
                    if (respHeader["Last-Modified"] != null)
                    {
                        LastModified = respHeader["Last-Modified"];
                    }

                    StreamReader sr = new StreamReader(webResponse.GetResponseStream());
                    string responseJson = sr.ReadToEnd();

                    try
                    {
                        // The reply is parsed in two stages. The envelope is parsed first; then
                        // the text of its Data member is parsed again as
                        // JSONGetbookDataParameters, whose banners, categories and accounts
                        // members are bound at run time through dynamic and each re-parsed as a
                        // JArray.
                        JSONGetbookParser getbooksResult = JsonConvert.DeserializeObject<JSONGetbookParser>(responseJson);

                        dynamic getbookData = JsonConvert.DeserializeObject<JSONGetbookDataParameters>(getbooksResult.Data.ToString());
                        JArray bannerData = JArray.Parse(getbookData.banners.ToString());
                        JArray categoryData = JArray.Parse(getbookData.categories.ToString());
                        JArray publisherData = JArray.Parse(getbookData.accounts.ToString());

                        // The lists are cleared and rebuilt in order, banners first, because the
                        // publisher loop below changes the banners' enable and Opacity values.
                        GetBooksViewModel.Instance.BannerList.Clear();
                        for (int i = 0; i < bannerData.Count; i++)
                        {
                            // Every banner starts enabled at full opacity. A banner object missing
                            // a key such as bannerId throws here, because the JObject indexer
                            // returns null for a missing key and ToString is then called on that
                            // null.
                            GetBooksViewModel.Instance.BannerList.Add(new BannerModel()
                            {
                                bannerId = bannerData[i]["bannerId"].ToString(),
                                accountId = bannerData[i]["accountId"].ToString(),
                                bannerType = bannerData[i]["bannerType"].ToString(),
                                bannerURLLandscape = bannerData[i]["bannerURLLandscape"].ToString(),
                                bannerURLPortrait = bannerData[i]["bannerURLPortrait"].ToString(),
                                enable = "1",
                               
                                Opacity =1,
                            });
                        }
                        GetBooksViewModel.Instance.CategoryList.Clear();
                        for (int i = 0; i < categoryData.Count; i++)
                        {
                            GetBooksViewModel.Instance.CategoryList.Add(new CategoryModel()
                            {
                                categoryId = categoryData[i]["categoryId"].ToString(),
                                categoryLevel = categoryData[i]["categoryLevel"].ToString(),
                                categoryDescription = categoryData[i]["categoryDescription"].ToString(),
                                categoryName = categoryData[i]["categoryName"].ToString(),
                            });
                        }
                        GetBooksViewModel.Instance.PublisherList.Clear();
                        GetBooksViewModel.Instance.PlatformList.Clear();
                        for (int i = 0; i < publisherData.Count; i++)
                        {

                            // Only the first banner with the same accountId is changed; the break
                            // skips any others. Example: a publisher with accountId "7" and enable
                            // "0" sets that banner's enable to "0" and its Opacity to 0.3. A
                            // publisher with no enable key also sets "0" and dims the banner.
                            for (int j = 0; j < GetBooksViewModel.Instance.BannerList.Count; j++)
                            {
                                if (GetBooksViewModel.Instance.BannerList[j].accountId.ToString() == publisherData[i]["accountId"].ToString())
                                {
                                    GetBooksViewModel.Instance.BannerList[j].enable = publisherData[i]["enable"] != null ? publisherData[i]["enable"].ToString() : "0";
                                    if (GetBooksViewModel.Instance.BannerList[j].enable != "1")
                                        GetBooksViewModel.Instance.BannerList[j].Opacity = 0.3;
                                    break;
                                }
                            }

                            // Missing publisher keys become empty strings here, while the banner
                            // match above reads accountId without that guard.
                            String accountId = publisherData[i]["accountId"] != null ? publisherData[i]["accountId"].ToString() : "";
                            String accountName = publisherData[i]["accountName"] != null ? publisherData[i]["accountName"].ToString() : "";
                            String categoryId = publisherData[i]["categoryId"] != null ? publisherData[i]["categoryId"].ToString() : "";
                            String description = publisherData[i]["description"] != null ? publisherData[i]["description"].ToString() : "";
                            String enable = publisherData[i]["enable"] != null ? publisherData[i]["enable"].ToString() : "";
                            String logoUrl = publisherData[i]["logoUrl"] != null ? publisherData[i]["logoUrl"].ToString() : "";
                            String portalUrl = publisherData[i]["portalUrl"] != null ? publisherData[i]["portalUrl"].ToString() : "";

                            GetBooksViewModel.Instance.PublisherList.Add(new PublisherModel()
                            {
                                accountId = accountId,
                                accountName = accountName,
                                categoryId = categoryId,
                                description = description,
                                enable = enable,
                                portalUrl = portalUrl,
                                logoUrl = logoUrl
                            });

                            // The key is spelled supportedPlateform in the reply. Whether the
                            // entry is a nested object or a string holding JSON, its text is
                            // parsed again as SupportedPlatformModel, and the copy added to
                            // PlatformList takes this publisher's accountId along with the nine
                            // platform flags.
                            String supportedPlatform = publisherData[i]["supportedPlateform"] != null ? publisherData[i]["supportedPlateform"].ToString() : "";

                            SupportedPlatformModel supportedPlatformParser = JsonConvert.DeserializeObject<SupportedPlatformModel>(supportedPlatform);

                            GetBooksViewModel.Instance.PlatformList.Add(new SupportedPlatformModel()
                            {
                                accountId = accountId,
                                an_phone = supportedPlatformParser.an_phone,
                                an_tablet = supportedPlatformParser.an_tablet,
                                ap_desktop = supportedPlatformParser.ap_desktop,
                                ap_phone = supportedPlatformParser.ap_phone,
                                ap_tablet = supportedPlatformParser.ap_tablet,
                                lx_desktop = supportedPlatformParser.lx_desktop,
                                ws_desktop = supportedPlatformParser.ws_desktop,
                                ws_phone = supportedPlatformParser.ws_phone,
                                ws_tablet = supportedPlatformParser.ws_tablet
                            });
                        }
                        // Raised only after all three lists are complete, and on the pool thread.
                        if (null != ListCompletedEvent) 
                            ListCompletedEvent(LastModified);
                    }
                    catch (Exception ex)
                    {
                        // A reply that can't be read is a failed fetch: the lists may be half filled,
                        // so no publishers are left; the catch below logs it and raises the event,
                        // and the listener loads the stored list.
                        GetBooksViewModel.Instance.PublisherList.Clear();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached by a failed request, by an unreadable reply after the inner catch has
                // cleared PublisherList, or by a log-write error. The event is raised in every one
                // of these cases, so a listener cannot take it to mean the lists were refilled.
                System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "GetBooksError" + ex.ToString() });
                if (null != ListCompletedEvent) ListCompletedEvent(LastModified);
            }
        }


        /// <summary>
        /// Blocking POST of the flat name/value body that returns the parsed JSONPrintParser. It
        /// returns null when the request fails or the body does not parse. A WebException from
        /// GetResponse, which includes any error status, leaves p as null after logging.
        /// </summary>
        public JSONPrintParser HttpPostPrint(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            JSONPrintParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostPrint :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                    {
                        // The whole reply is read as text first so that Json.NET can parse it. The
                        // response is disposed when this using ends.
                        StreamReader sr = new StreamReader(webResponse.GetResponseStream());
                        string result = sr.ReadToEnd();

                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(JSONPrintParser));
                        try
                        {
                            JSONPrintParser authResult = JsonConvert.DeserializeObject<JSONPrintParser>(result);
                            JSONPrintParser parser = authResult;
                            p = parser;
                        }
                        catch (Exception ex)
                        {
                            // Returning from inside the loop skips the break, and the using still
                            // disposes the response first.
                            return null;
                        }

                    }
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }
        
        /// <summary>
        /// In Scholar mode: a blocking GET with tenant and token headers, the reply raised on
        /// ScholarBookDownloadResponseEvent on the caller's thread, and a token refresh with
        /// another attempt after a 401. In other modes: an asynchronous POST of the flat name/value
        /// body, answered by BookDownloadResponseCompleted on BookDownloadResponseEvent.
        /// </summary>
        public void HttpBookDownload(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    StringBuilder str = new StringBuilder();
                    if (OfflineModel.Instance.Scholar)
                    {
                        request.Method = "GET";
                        request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                        request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);
                    }
                    else
                    {
                        // Setting Proxy to null makes this POST bypass the system proxy. The
                        // Scholar GET keeps the default proxy because it is not on this branch.
                        request.Proxy = null;
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        int count = paramName.Length;
                        char c = '"';

                        str.Append("{");

                        for (int i = 0; i < count; i++)
                        {
                            str.Append(c.ToString() + paramName[i] + c.ToString());
                            str.Append(":");
                            str.Append(c.ToString() + paramVal[i] + c.ToString());
                            str.Append(",");
                        }
                        str.Append(OfflineModel.Instance.APIsCommonValues);
                        str.Remove(str.Length - 1, 1);
                        str.Append("}");
                    }
                    System.Console.WriteLine("HttpBookDownload :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;
                    DateTime starttime = DateTime.Now;
                    // Both modes set ContentLength first; it is zero for the Scholar GET, whose
                    // str stays empty.
                    if (OfflineModel.Instance.Scholar)
                    {
                        using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                        {
                            String strResult = "";
                            using (var reader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                var result = reader.ReadToEnd();

                                strResult = result.ToString();
                            }
                            Scholar_DownloadBookParser synceBookShelfResult = JsonConvert.DeserializeObject<Scholar_DownloadBookParser>(strResult);
                            Scholar_DownloadBookParser synceBookShelf = synceBookShelfResult;
                            if (null != ScholarBookDownloadResponseEvent)
                            {
                                ScholarBookDownloadResponseEvent(synceBookShelf);
                            }

                        }
                    }
                    else
                    {
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            TimeSpan timeElapsed = DateTime.Now - starttime;
                            int intElapsed = (int)timeElapsed.TotalMilliseconds;
                            // Write the POST content to the request stream.
                            requestStream.Write(bytePost, 0, bytePost.Length);
                        }

                        // Get the response.
                        request.BeginGetResponse(BookDownloadResponseCompleted, request);
                    }

                   
                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    // Scholar failures with a reply: a 401 compares equal to the enum name
                    // "Unauthorized", runs ScholarTokenAPICommand.execute and loops to send again
                    // with the Token that leaves in OfflineModel.Instance. retried is not
                    // consulted, so every 401 leads to another token call and another attempt.
                    // Other statuses have their body parsed as Scholar_DownloadBookParser and
                    // raised, so handlers receive the server's error object.
                    if (OfflineModel.Instance.Scholar)
                    {
                        if (ex.Response != null) {
                            using (var errorResponse = (HttpWebResponse)ex.Response)
                            {
                                Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                                if (errorResponse.StatusCode.ToString() == "Unauthorized")
                                {
                                    ScholarTokenAPICommand objTokenAPICall = new ScholarTokenAPICommand();
                                    objTokenAPICall.execute();
                                    continue;
                                }
                                using (Stream data = errorResponse.GetResponseStream())
                                using (var reader = new StreamReader(data))
                                {
                                    string responseFromServer = reader.ReadToEnd();
                                    Console.WriteLine(responseFromServer);
                                    Scholar_DownloadBookParser synceBookShelfResult = JsonConvert.DeserializeObject<Scholar_DownloadBookParser>(responseFromServer);
                                    ScholarBookDownloadResponseEvent(synceBookShelfResult);

                                }
                            }
                        }
                    }
                    else
                    {
                        // Send failures outside Scholar mode are only logged, and no event reaches
                        // the listener from this catch.
                        if (ex.Response != null)
                        {
                            using (var errorResponse = (HttpWebResponse)ex.Response)
                            {
                                Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                            }
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// A failed request is reported as a DownloadBookParser with S "0" and E set to
        /// Resources.Error, not as null. A good reply is read straight from the response stream by
        /// DataContractJsonSerializer, so its keys must follow DownloadBookParser's data contract.
        /// </summary>
        private void BookDownloadResponseCompleted(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != BookDownloadResponseEvent) BookDownloadResponseEvent(new DownloadBookParser() { S = "0", E = Resources.Error });
                    return;
                }
                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(DownloadBookParser));
                // ReadObject consumes the stream directly, with no text step. Parsing here is not
                // wrapped in a try, so a body that does not fit the contract does not become an
                // event.
                object ob = mydataContractJsonSerializer.ReadObject(response.GetResponseStream());
                DownloadBookParser downloadResult = ob as DownloadBookParser;

                if (null != BookDownloadResponseEvent) BookDownloadResponseEvent(downloadResult);
            }
        }

        /// <summary>
        /// Blocking registration call that returns AppRegisterResponse, or null after any
        /// WebException. Its body has a fixed shape rather than a loop. Example: names [n0, n1, n2,
        /// n3] and values [v0, v1, v2] give {&lt;common&gt;"n0":"v0","n1":{"n2":"v1","n3":"v2"}},
        /// where n1 names a nested object and has no value of its own.
        /// </summary>
        public AppRegisterResponse HttpAppRegister(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            AppRegisterResponse authResult = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");
                    // The common values come first, right after the brace, so they must end with
                    // their own comma for "n0" to follow as a new pair.
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Append(c.ToString() + paramName[0] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[0] + c.ToString());
                    str.Append(",");
                    str.Append(c.ToString() + paramName[1] + c.ToString());
                    str.Append(":{");
                    str.Append(c.ToString() + paramName[2] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[1] + c.ToString());
                    str.Append(",");
                    str.Append(c.ToString() + paramName[3] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[2] + c.ToString());
                    str.Append("}}");
                    
            
                    System.Console.WriteLine("HttpAppRegister :: " + url + ":Paramz: " + str.ToString());
                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());
                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                    {
                        // DataContractJsonSerializer reads directly from the stream. A body that
                        // does not fit the contract throws SerializationException, which is not a
                        // WebException and reaches the caller.
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(AppRegisterResponse));
                        object ob = mydataContractJsonSerializer.ReadObject(webResponse.GetResponseStream());
                        AppRegisterResponse resultv = ob as AppRegisterResponse;
                        authResult = resultv;
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
               return authResult;
        }
        
        /// <summary>
        /// Same fixed shape as HttpAppRegister, but the second nested key is paramName[4] instead
        /// of paramName[3]. paramName[3] is skipped, so paramName needs at least five entries while
        /// paramVal still needs three. Example: names [n0..n4] with values [v0, v1, v2] end with
        /// "n1":{"n2":"v1","n4":"v2"}}.
        /// </summary>
        public AppRegisterResponse HttpAppVerify(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            AppRegisterResponse authResult = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Append(c.ToString() + paramName[0] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[0] + c.ToString());
                    str.Append(",");
                    str.Append(c.ToString() + paramName[1] + c.ToString());
                    str.Append(":{");
                    str.Append(c.ToString() + paramName[2] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[1] + c.ToString());
                    str.Append(",");
                    str.Append(c.ToString() + paramName[4] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[2] + c.ToString());
                    str.Append("}}");
                    
                
                    System.Console.WriteLine("HttpAppVerify :: " + url + ":Paramz: " + str.ToString());
                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());
                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                    {
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(AppRegisterResponse));
                        object ob = mydataContractJsonSerializer.ReadObject(webResponse.GetResponseStream());
                        AppRegisterResponse resultv = ob as AppRegisterResponse;
                        authResult = resultv;
                    }
                }
                catch (WebException ex)
                {
                    // Server error statuses also arrive here, since GetResponse throws for them.
                    // After logging, the method returns null, as it does after a send failure.
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
                return authResult;
        }

        /// <summary>
        /// Blocking POST whose body layout depends on pub_Name. Both layouts put four top-level
        /// pairs after the common values, then a nested object named by paramName[4]. Inside it,
        /// names run one index ahead of values because paramName[4] is the object's key:
        /// paramName[5] pairs with paramVal[4], paramName[6] with paramVal[5], and so on.
        /// </summary>
        internal GetEntitlementFileResponse HttpGetEntitlementFile(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            GetEntitlementFileResponse authResult = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    StringBuilder str = new StringBuilder();
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    char c = '"';
                    // For Resources.zalleNor_Reader the nested object runs to paramName[13] with
                    // paramVal[12], then adds paramName[14] with the literal value "Desktop". This
                    // layout needs fifteen names and thirteen values.
                    if (OfflineModel.Instance.pub_Name == Resources.zalleNor_Reader)
                    {
                        str.Append("{");
                        str.Append(OfflineModel.Instance.APIsCommonValues);
                        str.Append(c.ToString() + paramName[0] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[0] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[1] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[1] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[2] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[2] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[3] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[3] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[4] + c.ToString());
                        str.Append(":{");
                        str.Append(c.ToString() + paramName[5] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[4] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[6] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[5] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[7] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[6] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[8] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[7] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[9] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[8] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[10] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[9] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[11] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[10] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[12] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[11] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[13] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[12] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[14] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + "Desktop" + c.ToString());
                        str.Append("}}");
                    }
                    else 
                    {
                        // Other publishers stop at paramName[9] with paramVal[8], so ten names and
                        // nine values are read.
                        str.Append("{");
                        str.Append(OfflineModel.Instance.APIsCommonValues);

                        str.Append(c.ToString() + paramName[0] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[0] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[1] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[1] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[2] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[2] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[3] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[3] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[4] + c.ToString());
                        str.Append(":{");
                        str.Append(c.ToString() + paramName[5] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[4] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[6] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[5] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[7] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[6] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[8] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[7] + c.ToString());
                        str.Append(",");
                        str.Append(c.ToString() + paramName[9] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[8] + c.ToString());
                        str.Append("}}");
                    }
                    System.Console.WriteLine("HttpGetEntitlementFile :: " + url + ":Paramz: " + str.ToString());
                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());
                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                    {
                        // The reply is parsed straight from the stream, as in HttpAppRegister. A
                        // contract mismatch throws past this method's catch.
                        DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(GetEntitlementFileResponse));
                        object ob = mydataContractJsonSerializer.ReadObject(webResponse.GetResponseStream());
                        GetEntitlementFileResponse resultv = ob as GetEntitlementFileResponse;
                        authResult = resultv;
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            // Any parsed reply is logged with its ErrorCode and Message, whether it reports
            // success or not. A null result writes nothing.
            if (authResult != null)
            {
                System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "Response Result :: Error Code ::" + authResult.ErrorCode.ToString() + "Error messagge ::" + authResult.Message.ToString() });
            }
            return authResult;
        }

        /// <summary>
        /// Starts an asynchronous file download and returns. srt_DownloadFileCompleted later raises
        /// DownloadSrtCompletedEvent, whether or not the download succeeded. A null or empty url
        /// skips the download and raises the event at once on the caller's thread.
        /// </summary>
        public void downloadSrt2(string url, string filePath)
        {
            if (!string.IsNullOrEmpty(url))
            {
                using (WebClient client = new WebClient())
                {
                    // The handler is attached to a new WebClient on every call, so it runs once
                    // per download.
                    client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(srt_DownloadFileCompleted);
                    client.DownloadFileAsync(new Uri(url), filePath);
                }
            }
            else
            {
                DownloadSrtCompletedEvent();
            }
        }
        /// <summary>
        /// Gets a subtitle file by copying a local file or by downloading it, and raises
        /// DownloadSrtCompletedEvent in both cases, even after a failure, so subscribers must check
        /// filePath themselves. A url containing neither "http:" nor "https:" (checked
        /// case-sensitively) is treated as a path relative to the folder holding absolutePath.
        /// </summary>
        public void downloadSrt(string url, string filePath, string absolutePath)
        {
            //test case : srt file reference in local file path
            if ((!url.Contains("http:")) && (!url.Contains("https:")))
            {
                try
                {
                    // Example: absolutePath books\b1\ch1.xhtml with url subs\en.srt gives
                    // books\b1\subs\en.srt, which is copied over filePath if that file exists. A
                    // rooted url is used as it is, because Path.Combine returns its second
                    // argument when that argument is rooted.
                    string parentDirectory = System.IO.Directory.GetParent(absolutePath).FullName;
                    string srtPath = System.IO.Path.Combine(parentDirectory, url);

                    System.IO.File.Copy(srtPath, filePath, true);
                    DownloadSrtCompletedEvent();
                }
                catch (Exception e1)
                {
                    // A missing source or a failed copy is swallowed, and the event still fires.
                    DownloadSrtCompletedEvent();
                }
            }
            else
            {
                using (var downloader = new Utils.FileDownloader())
                {
                    // Removing the handler before adding it keeps at most one downloader_Completed
                    // subscription on this downloader.
                    downloader.Completed -= downloader_Completed; downloader.Completed += downloader_Completed;
                    downloader.FileDownloadFailed += downloadFailed;
                    // The downloader takes a folder and a file name separately, so filePath is
                    // split into its directory and its name.
                    downloader.LocalDirectory = Path.GetDirectoryName(filePath);
                    downloader.Files.Clear();
                    downloader.Files.Add(new FileDownloader.FileInfo(url, Path.GetFileName(filePath)));
                    downloader.Start();
                }
            }
        }
        /// <summary>
        /// Writes the downloader's failure message to the log and raises nothing itself. Any error
        /// writing the log file is ignored.
        /// </summary>
        private void downloadFailed(object sender, Exception e)
        {
            try
            {
                System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "log function=srt_DownloadFileCompleted message=" + e.Message });
            }
            catch 
            { }
        }
        /// <summary>
        /// Passes the downloader's Completed event on as DownloadSrtCompletedEvent. That event is
        /// invoked directly here, so it needs at least one subscriber when this runs.
        /// </summary>
        private void downloader_Completed(object sender, EventArgs e)
        {
            DownloadSrtCompletedEvent();
        }

        /// <summary>
        /// Completion handler for the WebClient of downloadSrt2. It logs e.Error if set, disposes
        /// the client that raised the event, and raises DownloadSrtCompletedEvent either way. A
        /// cancelled or failed download therefore looks the same to subscribers, apart from the
        /// log.
        /// </summary>
        private void srt_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "log function=srt_DownloadFileCompleted message=" + e.Error.Message });
                }
                catch
                { }
            }
            ((WebClient)sender).Dispose();
            DownloadSrtCompletedEvent();
        }

        /// <summary>
        /// Posts the flat name/value body for the institution bookshelf. FinishWebSyncInstRequest
        /// raises SyncInstCompletedEvent with the parsed SyncInstBookShelfParser, or with null. No
        /// ContentType header is set on this request.
        /// </summary>
        public SyncInstBookShelfParser HttpPostSyncInstBookshelf(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncInstBookShelfParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostSyncInstBookshelf :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        TimeSpan timeElapsed = DateTime.Now - starttime;
                        int intElapsed = (int)timeElapsed.TotalMilliseconds;
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    request.BeginGetResponse(FinishWebSyncInstRequest, request);
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }

                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Raises SyncInstCompletedEvent with the parsed reply. It raises null for a failed request
        /// or an unreadable body, and again after a handler of the first raise throws.
        /// </summary>
        private void FinishWebSyncInstRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = EndResponse(result))
            {
                if (response == null)
                {
                    if (null != SyncInstCompletedEvent) SyncInstCompletedEvent(null);
                    return;
                }
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string responseJson = sr.ReadToEnd();

                System.Diagnostics.Debug.WriteLine("XML POST InstitutionSyncBookShelfParser RESULT :: " + responseJson);

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(SyncInstBookShelfParser));
                try
                {
                    SyncInstBookShelfParser synceBookShelfResult = JsonConvert.DeserializeObject<SyncInstBookShelfParser>(responseJson);
                    if (null != SyncInstCompletedEvent)
                    {
                        SyncInstCompletedEvent(synceBookShelfResult);
                    }
                }
                catch (Exception ex)
                {
                    if (null != SyncInstCompletedEvent) SyncInstCompletedEvent(null);
                }
            }
        }

        /// <summary>
        /// Blocking GET of one page's EPUB annotations. The parsed AnnotationRootObject is raised
        /// on EpubPersonalizationEvent along with pageNumber, passed through untouched.
        /// WebExceptions, which include error statuses such as an expired token, end the call with
        /// no event; JSON errors propagate to the caller.
        /// </summary>
        public void FetchAnnotationData(string url,int pageNumber)
        {
            try
            {

                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";

                // These two headers identify the tenant and carry the session token, and are read
                // from OfflineModel.Instance at the moment of the call.
                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);

                System.Console.WriteLine("FetchAnnotationData:::: " + url);
                using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                {
                    String strResult = "";
                    using (var reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        var resultJson = reader.ReadToEnd();
                        System.Console.WriteLine("----------------------------------------------------- ");
                        System.Console.WriteLine("FetchAnnotationData" +resultJson);

                        System.Console.WriteLine("----------------------------------------------------- ");


                        strResult = resultJson.ToString();
                        
                        AnnotationRootObject annotationRootObject = JsonConvert.DeserializeObject<AnnotationRootObject>(strResult);
                       
                        // Raised on the caller's thread before this method returns. The event is
                        // invoked without a null test, so it needs a subscriber.
                        EpubPersonalizationEvent(annotationRootObject,pageNumber);
                    }

                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.SecureChannelFailure)
                {

                }
            }
        }

        /// <summary>
        /// Posts highlight JSON that is already serialised to pub_SiteURL + "reader/v1/highlights".
        /// It returns true once a success reply arrives and false after any WebException it does
        /// not retry. The path is appended directly: a base ending in "api/" gives
        /// "api/reader/v1/highlights", but one ending in "api" gives "apireader/v1/highlights".
        /// </summary>
        public bool SyncAnnotationsData(string serializedData)
        {
            bool retried = false;
            while (true)
            {
                try
                {
                    StringBuilder urlBuilder = new StringBuilder();
                    urlBuilder.Append(OfflineModel.Instance.pub_SiteURL);
                    string url = urlBuilder.Append("reader/v1/highlights").ToString();
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.Proxy = null;
                    request.ContentType = "application/json";
                    request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                    request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);
                    
                    byte[] bytePost = Encoding.UTF8.GetBytes(serializedData);
                    System.Console.WriteLine("Post Annotation :: "+url + "::" + serializedData);
                    request.ContentLength = bytePost.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // GetResponse throws for 4xx and 5xx statuses, so reaching the return means
                    // the server accepted the post. The response is closed without being read.
                    request.GetResponse().Close();
                    return true;

                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    // In Scholar mode a 401 runs ScholarTokenAPICommand.execute and repeats the
                    // post with the Token that leaves behind; no counter limits this path. Any
                    // other failure breaks out and returns false, and exceptions of other types
                    // propagate.
                    if (OfflineModel.Instance.Scholar)
                    {
                        if (ex.Response != null)
                        {
                            using (var errorResponse = (HttpWebResponse)ex.Response)
                            {
                                Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                                if (errorResponse.StatusCode.ToString() == "Unauthorized")
                                {
                                    ScholarTokenAPICommand objTokenAPICall = new ScholarTokenAPICommand();
                                    objTokenAPICall.execute();
                                    continue;
                                }
                            }
                        }
                    }
                }
                break;
            }
            return false;
        }

        /// <summary>
        /// Sends DELETE to the highlights path with the server id appended. The caller is not told
        /// the outcome: every exception is written to the console, and an error response is closed
        /// so its connection is released.
        /// </summary>
        public void DeleteAnnotationsFromServer(int serverId)
        {
            try
            {
                StringBuilder urlBuilder = new StringBuilder();
                urlBuilder.Append(OfflineModel.Instance.pub_SiteURL);
                urlBuilder.Append("reader/v1/highlights");
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // Example: serverId 42 gives the suffix "/42", so the request targets
                // reader/v1/highlights/42 under pub_SiteURL.
                String serverIdstr = "/" + serverId.ToString();
                urlBuilder.Append(serverIdstr);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlBuilder.ToString());
                request.Method = "DELETE";
                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);

                // Get the response.
                request.GetResponse().Close();
                
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                System.Console.WriteLine("Message  ::--307--::  " + ex.ToString());
            }
        }

        /// <summary>
        /// Posts the highlight JSON to the same reader/v1/highlights path as SyncAnnotationsData,
        /// but without its handshake retry or token refresh. It returns true when GetResponse
        /// succeeds and false after any exception.
        /// </summary>
        public bool UpdateAnnotationDataToServer(String epubHighlightData,int serverId)
        {
            try
            {
                StringBuilder urlBuilder = new StringBuilder();
                urlBuilder.Append(OfflineModel.Instance.pub_SiteURL);
                urlBuilder.Append("reader/v1/highlights");
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
               
                String url = urlBuilder.ToString();
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.Proxy = null;
                request.ContentType = "application/json";
                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);

                byte[] bytePost = Encoding.UTF8.GetBytes(epubHighlightData);
                System.Console.WriteLine("UpdateAnnotationDataToServer ::" + epubHighlightData.ToString());
                request.ContentLength = bytePost.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytePost, 0, bytePost.Length);
                }
                // An error status throws here, so only a success reply reaches the true return.
                request.GetResponse().Close();
                return true;

            }

            catch (Exception ex)
            {
                System.Console.WriteLine("Error In UpdateAnnotationDataToServer::" + ex.ToString());
            }
            return false;
        }
        /// <summary>
        /// Bookmark counterpart of FetchAnnotationData. It parses a BookmarkRootObject and raises
        /// EpubBookmarkPersonalizationEvent with pageNumber on the caller's thread, ends quietly on
        /// WebException, and lets JSON errors propagate.
        /// </summary>
        public void FetchBookmarkData(string url, int pageNumber)
        {
            try
            {

                System.Console.WriteLine("FetchBookmarkData:::::::" + url);
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";

                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);

                using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                {
                    String strResult = "";
                    using (var reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        var result = reader.ReadToEnd();

                        strResult = result.ToString();

                        BookmarkRootObject bookmarkRootObject = JsonConvert.DeserializeObject<BookmarkRootObject>(strResult);

                        // Invoked without a null test, so a subscriber must be attached before
                        // this method is called.
                        EpubBookmarkPersonalizationEvent(bookmarkRootObject,pageNumber);
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.SecureChannelFailure)
                {
                }
            }
        }

        /// <summary>
        /// Bookmark counterpart of DeleteAnnotationsFromServer, targeting
        /// reader/v1/bookmarks/{serverId}. It gives no result, logs errors to the console, and
        /// closes any error response.
        /// </summary>
        public void DeleteBookmarkFromServer(int serverId)
        {
            try
            {
                StringBuilder urlBuilder = new StringBuilder();
                urlBuilder.Append(OfflineModel.Instance.pub_SiteURL);
                urlBuilder.Append("reader/v1/bookmarks");
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                String serverIdstr = "/" + serverId.ToString();
                urlBuilder.Append(serverIdstr);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlBuilder.ToString());
                request.Method = "DELETE";
                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);

                // Get the response.
                request.GetResponse().Close();
                
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                System.Console.WriteLine("Message :-42-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Bookmark counterpart of SyncAnnotationsData, posting data to reader/v1/bookmarks. It has
        /// the same true/false result, the same single handshake retry, and the same Scholar 401
        /// token refresh.
        /// </summary>
        public bool InsertBookmarkData(string data)
        {
            bool retried = false;
            while (true)
            {
                try
                {
                    StringBuilder urlBuilder = new StringBuilder();
                    urlBuilder.Append(OfflineModel.Instance.pub_SiteURL);
                    string url = urlBuilder.Append("reader/v1/bookmarks").ToString();

                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.Proxy = null;
                    request.ContentType = "application/json";
                    request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                    request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);
                    

                    byte[] bytePost = Encoding.UTF8.GetBytes(data);
                    request.ContentLength = bytePost.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Reaching this line means a success status. The response is closed unread,
                    // and the method reports only that the post was accepted.
                    request.GetResponse().Close();
                    return true;

                }

                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    // Outside Scholar mode any failure breaks out and returns false. In Scholar
                    // mode only a 401 leads to a token refresh and another attempt.
                    if (OfflineModel.Instance.Scholar)
                    {
                        if (ex.Response != null)
                        {
                            using (var errorResponse = (HttpWebResponse)ex.Response)
                            {
                                Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                                if (errorResponse.StatusCode.ToString() == "Unauthorized")
                                {
                                    ScholarTokenAPICommand objTokenAPICall = new ScholarTokenAPICommand();
                                    objTokenAPICall.execute();
                                    continue;
                                }
                            }
                        }
                    }
                }
                break;
            }
            return false;
        }

        /// <summary>
        /// Posts paramz exactly as given, with no ContentType and no common values added, and
        /// returns before the reply. FinishWebPreEntitlementRequest raises
        /// PreEntitlementCompletedEvent.
        /// </summary>
        internal PreEntitlementParser HttpGetPreEntitlement(string endPointUrl, String paramz)
        {
            if (endPointUrl == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            PreEntitlementParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    // Like the two settings around it, this is static and applies to every later
                    // request in the process, not only this one.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(endPointUrl) as HttpWebRequest;
                    request.Method = "POST";

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(paramz.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    DateTime starttime = DateTime.Now;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        TimeSpan timeElapsed = DateTime.Now - starttime;
                        int intElapsed = (int)timeElapsed.TotalMilliseconds;
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }

                    // Only failures up to the end of the body write are handled by this method's
                    // catch. Everything after that happens in FinishWebPreEntitlementRequest.
                    request.BeginGetResponse(FinishWebPreEntitlementRequest, request);
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return p;
        }

        /// <summary>
        /// EndGetResponse is called here directly, and its WebException for an error status is not
        /// caught in this method. A body that fails to parse, or a handler that throws, raises
        /// PreEntitlementCompletedEvent(null).
        /// </summary>
        private void FinishWebPreEntitlementRequest(IAsyncResult result)
        {
            using (HttpWebResponse response = (result.AsyncState as HttpWebRequest).EndGetResponse(result) as HttpWebResponse)
            {
                StreamReader sr = new StreamReader(response.GetResponseStream());
                string r = sr.ReadToEnd();

                DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(PreEntitlementParser));
                try
                {
                    // Json.NET fills PreEntitlementParser from the reply text; the
                    // DataContractJsonSerializer created above plays no part in this.
                    PreEntitlementParser synceBookShelfResult = JsonConvert.DeserializeObject<PreEntitlementParser>(r);
                    PreEntitlementParser p = synceBookShelfResult;
                    if (null != PreEntitlementCompletedEvent)
                    {
                        PreEntitlementCompletedEvent(p);
                    }
                }
                catch (Exception ex)
                {
                    if (null != PreEntitlementCompletedEvent)
                    {
                        PreEntitlementCompletedEvent(null);
                    }
                }
            }
        }

        /// <summary>
        /// Blocking POST of the flat name/value body with the proxy bypassed.
        /// DataContractJsonSerializer reads the reply into DecryptionResponse, which is returned;
        /// the method returns null after a WebException. The console line prints the full body,
        /// values included.
        /// </summary>
        public DecryptionResponse Usernamedecrytion(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            DecryptionResponse authResult = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Proxy = null;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    int count = paramName.Length;
                    char c = '"';

                    StringBuilder str = new StringBuilder();
                    str.Append("{");

                    for (int i = 0; i < count; i++)
                    {
                        str.Append(c.ToString() + paramName[i] + c.ToString());
                        str.Append(":");
                        str.Append(c.ToString() + paramVal[i] + c.ToString());
                        str.Append(",");
                    }
                    str.Append(OfflineModel.Instance.APIsCommonValues);
                    str.Remove(str.Length - 1, 1);
                    str.Append("}");
                    System.Console.WriteLine("HttpPostUserNamedecryption :: " + url + " paramz " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    // Acquire the stream to allow writing the request contents.
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // Write the POST content to the request stream.
                        requestStream.Write(bytePost, 0, bytePost.Length);
                    }
                    // Get the response.
                    using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                    {
                       // The reply is parsed straight from the stream, so a body that does not fit
                       // DecryptionResponse's contract throws past this method's catch.
                       DataContractJsonSerializer mydataContractJsonSerializer = new DataContractJsonSerializer(typeof(DecryptionResponse));
                        object ob = mydataContractJsonSerializer.ReadObject(webResponse.GetResponseStream());
                        DecryptionResponse resultv = ob as DecryptionResponse;
                        authResult = resultv;
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }
                }
                break;
            }
            return authResult;
        }

        /// <summary>
        /// Posts the flat body as application/json, with no handshake retry, and leaves the reply
        /// to FinishTokenRequest, which raises TokenResponseEvent on success. Any exception while
        /// sending, including ArgumentNullException for a null url, is only written to the console.
        /// </summary>
        public void HttpTokenAPI(string url, string[] paramName, string[] paramVal)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                StringBuilder str = new StringBuilder();
                request.Proxy = null;
                request.Method = "POST";
                // This request is labelled application/json, unlike the other flat-body senders,
                // which label the same JSON text as form data.
                request.ContentType = "application/json";
                int count = paramName.Length;
                char c = '"';

                str.Append("{");

                for (int i = 0; i < count; i++)
                {
                    str.Append(c.ToString() + paramName[i] + c.ToString());
                    str.Append(":");
                    str.Append(c.ToString() + paramVal[i] + c.ToString());
                    str.Append(",");
                }
                str.Append(OfflineModel.Instance.APIsCommonValues);
                str.Remove(str.Length - 1, 1);
                str.Append("}");
                System.Console.WriteLine("HttpToken API:: " + url);

                // Convert the string into an array of Unicode bytes.
                byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                // Set the content length property of the request.
                request.ContentLength = bytePost.Length;

                // The body is written synchronously before BeginGetResponse, so the token reply is
                // handled on a pool thread.
                DateTime starttime = DateTime.Now;
                // Acquire the stream to allow writing the request contents.
                using (Stream requestStream = request.GetRequestStream())
                {
                    TimeSpan timeElapsed = DateTime.Now - starttime;
                    int intElapsed = (int)timeElapsed.TotalMilliseconds;
                    // Write the POST content to the request stream.
                    requestStream.Write(bytePost, 0, bytePost.Length);
                }
                // Get the response.
                request.BeginGetResponse(FinishTokenRequest, request);

            }
            catch (Exception ex)
            {
                // Every failure before BeginGetResponse ends here, and no event reports it.
                System.Console.WriteLine("Message :-41-: " + ex.ToString());
            }
        }

        /// <summary>
        /// In Scholar mode: a blocking GET with tenant and token headers, whose
        /// BookshelfRemovedBooks reply is raised on RemovedProductsComplete on the caller's thread
        /// before the method returns. Failures are logged only, and JSON errors propagate to the
        /// caller.
        /// </summary>
        public SyncBookShelfParser HttpPostSyncBookshelfgetRemovedProducts(string url)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncBookShelfParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    StringBuilder str = new StringBuilder();
                    // The request is a GET in both modes and carries no body. str stays empty, so
                    // the log shows empty params and ContentLength is zero.
                    request.Method = "GET";
                    request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                    request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);


                    System.Console.WriteLine("RemovedProductsSyncBookshelf :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    // The Scholar branch waits for the whole reply on this thread; an error status
                    // throws WebException into the catch below.
                    if (OfflineModel.Instance.Scholar)
                    {
                        using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                        {
                            String strResult = "";
                            using (var reader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                var result = reader.ReadToEnd();

                                strResult = result.ToString();
                            }
                            // Json.NET fills BookshelfRemovedBooks from the text, and a body that
                            // does not parse throws past this method's catch.
                            BookshelfRemovedBooks synceBookShelfResult = JsonConvert.DeserializeObject<BookshelfRemovedBooks>(strResult);
                            BookshelfRemovedBooks synceBookShelf = synceBookShelfResult;
                            if (null != RemovedProductsComplete)
                            {
                                RemovedProductsComplete(synceBookShelf);
                            }

                        }

                    }
                    else
                    {
                        // Acquire the stream to allow writing the request contents.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            TimeSpan timeElapsed = DateTime.Now - starttime;
                            int intElapsed = (int)timeElapsed.TotalMilliseconds;
                            // Write the POST content to the request stream.
                            requestStream.Write(bytePost, 0, bytePost.Length);
                        }

                        // Get the response.
                        request.BeginGetResponse(FinishWebSyncRequest, request);
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }

                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Same transport as the removed-products call. In Scholar mode the reply is parsed as
        /// SyncBookShelfParser_Scholar and raised on SyncCompletedEventScholar, the event the
        /// Scholar bookshelf sync also raises.
        /// </summary>
        public SyncBookShelfParser HttpPostSyncBookshelfgetAddedProducts(string url)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            SyncBookShelfParser p = null;
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    StringBuilder str = new StringBuilder();
                    request.Method = "GET";
                    request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                    request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);



                    System.Console.WriteLine("AddedProductsSyncBookshelf :: " + url + " Paramz: " + str.ToString());

                    // Convert the string into an array of Unicode bytes.
                    byte[] bytePost = Encoding.UTF8.GetBytes(str.ToString());

                    // Set the content length property of the request.
                    request.ContentLength = bytePost.Length;

                    DateTime starttime = DateTime.Now;
                    if (OfflineModel.Instance.Scholar)
                    {
                        using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                        {
                            String strResult = "";
                            using (var reader = new StreamReader(webResponse.GetResponseStream()))
                            {
                                var result = reader.ReadToEnd();

                                strResult = result.ToString();
                            }
                            // A handler of SyncCompletedEventScholar receives this reply and the
                            // full-bookshelf reply of HttpPostSyncBookshelf in the same shape,
                            // with no marker of which call produced it.
                            SyncBookShelfParser_Scholar synceBookShelfResult = JsonConvert.DeserializeObject<SyncBookShelfParser_Scholar>(strResult);
                            SyncBookShelfParser_Scholar synceBookShelf = synceBookShelfResult;
                            if (null != SyncCompletedEventScholar)
                            {
                                SyncCompletedEventScholar(synceBookShelf);
                            }

                        }

                    }
                    else
                    {
                        // Acquire the stream to allow writing the request contents.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            TimeSpan timeElapsed = DateTime.Now - starttime;
                            int intElapsed = (int)timeElapsed.TotalMilliseconds;
                            // Write the POST content to the request stream.
                            requestStream.Write(bytePost, 0, bytePost.Length);
                        }

                        // Get the response.
                        request.BeginGetResponse(FinishWebSyncRequest, request);
                    }
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    if (ex.Response != null)
                    {
                        using (var errorResponse = (HttpWebResponse)ex.Response)
                        {
                            Console.WriteLine("The server returned '{0}' with the status code {1} ({2:d}).", errorResponse.StatusDescription, errorResponse.StatusCode, errorResponse.StatusCode);
                        }
                    }

                }
                break;
            }
            return p;
        }

        /// <summary>
        /// Blocking GET of institution data with tenant and token headers. On success,
        /// Scholar_Institution_Data is raised on GetInstdataCompletedEventScholar on the caller's
        /// thread. Every failure, whether network or parse, is only written to the console, so no
        /// event tells the subscriber.
        /// </summary>
        internal void GetInstituiondata(string url)
        {
            if (url == null)
            {
                try
                {
                    System.IO.File.AppendAllLines(OfflineModel.Instance.LogFile, new List<string> { "URL Null! " });
                }
                catch (Exception ex) { }
            }
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                request.Headers.Add("tenantId", OfflineModel.Instance.TenantId);
                request.Headers.Add("X-Jwt-Token", OfflineModel.Instance.Token);
                string result = "";
                using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
                {
                    StreamReader sr = new StreamReader(webResponse.GetResponseStream());
                    result = sr.ReadToEnd();
                    System.Console.WriteLine("result ::" + result);
                }



                // Parsing runs after the response has been disposed; the body was already read
                // into result.
                Scholar_Institution_Data getbooksResult = JsonConvert.DeserializeObject<Scholar_Institution_Data>(result);
                if (null != GetInstdataCompletedEventScholar)
                {
                    GetInstdataCompletedEventScholar(getbooksResult);
                }


            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Message :-58-: " + ex.ToString());
            }
        }

        /// <summary>
        /// Blocking GET that raises GetTokenCompletedEventScholar with the parsed reply and returns
        /// the raw body. On failure the event still fires with STATUS "0", and the method returns
        /// an empty string. Exceptions that are not WebException, such as a body that is not JSON,
        /// propagate.
        /// </summary>
        public string HttpGetToken(string URL)
        {
            bool retried = false;
            while (true)
            {
                try
                {
                    ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(URL);
                    objRequest.Method = "GET";
                    

                    string responseBody = null;
                    using (HttpWebResponse webResponse = objRequest.GetResponse() as HttpWebResponse)
                    {
                        StreamReader sr = new StreamReader(webResponse.GetResponseStream());
                        responseBody = sr.ReadToEnd();
                    }
                    // Json.NET fills AuthResponse_ScholarJParser from the body, so its STATUS and
                    // Error members must match the reply's keys.
                    AuthResponse_ScholarJParser getbooksResult = JsonConvert.DeserializeObject<AuthResponse_ScholarJParser>(responseBody);
                    if (null != GetTokenCompletedEventScholar)
                    {
                        GetTokenCompletedEventScholar(getbooksResult);
                    }

                    // The event fires before the body is returned, so handlers see the token
                    // before the caller does.
                    return responseBody;

                }
                catch (WebException error)
                {
                    if (error.Status == WebExceptionStatus.SecureChannelFailure && !retried)
                    {
                        retried = true;
                        continue;
                    }
                    // An error status from the server comes with a response. Its JSON body is
                    // parsed below, and only its Error object is carried over, with STATUS forced
                    // to "0".
                    HttpWebResponse errorResponse = (HttpWebResponse)error.Response;
                    // With no reply at all, such as a timeout, the failure carries the exception's message.
                    if (errorResponse == null)
                    {
                        if (null != GetTokenCompletedEventScholar)
                        {
                            GetTokenCompletedEventScholar(new AuthResponse_ScholarJParser { STATUS = "0", Error = new Error { Message = error.Message } });
                        }
                        break;
                    }
                    Console.WriteLine("Error code: {0}", errorResponse.StatusCode);
                    using (Stream data = errorResponse.GetResponseStream())
                    using (var reader = new StreamReader(data))
                    {
                        string responseFromServer = reader.ReadToEnd();
                        Console.WriteLine(responseFromServer);
                        // If the error body is not JSON, or has no Error member, the handler
                        // receives a parser whose Error is null, or the parse throws past this
                        // catch to the caller.
                        AuthResponse_ScholarJParser ErrorAuthResult = JsonConvert.DeserializeObject<AuthResponse_ScholarJParser>(responseFromServer);
                        AuthResponse_ScholarJParser parser = new AuthResponse_ScholarJParser();
                        parser.STATUS = "0";
                        parser.Error = ErrorAuthResult.Error;
                        if (null != GetTokenCompletedEventScholar)
                        {
                            GetTokenCompletedEventScholar(parser);
                        }
                    }
                    break;
                }
            }
            return "";
        }
       
    }
}

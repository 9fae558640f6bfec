// Job: sync annotations (highlights, notes and bookmarks posted and pulled back, XFDF read as SyncCommand reads it).
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    // SyncCommand and the DB writes under it do not load here (WPF types, OfflineModel), nor do
    // PDFHighlight and PDFNoteModel (Visibility, SolidColorBrush fields), so XfdfParser's two
    // writers cannot run: the XFDF below is written by hand in the form they write. Replies are
    // parsed with JsonConvert as SyncCommand and RESTService do.
    public class AnnotationSyncTests
    {
        /// <summary>
        /// The only colour in this text is the colour attribute and the only "see page 9" is the
        /// contents element. The edit test depends on this, because it changes both with plain
        /// string replacement over the whole XFDF.
        /// </summary>
        const string NoteXfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\" xml:space=\"preserve\"><annots>"
            + "<text page=\"2\" rect=\"40,500,60,520\" color=\"#FFFF00\" name=\"n1\" flags=\"print\" date=\"D:20240102030405Z\" creationdate=\"D:20240102030405Z\" icon=\"Comment\">"
            + "<contents>see page 9</contents></text></annots></xfdf>";

        [Fact]
        public void NoteColourSentAsRgbIsReadAsHex()
        {
            // The server sends the note colour as an R, G, B, A object, and the parsed record
            // exposes it as a hex string. For example, 255, 109 and 85 become FF, 6D and 55, and
            // the alpha value does not appear in the result.
            AnnotationRootObject pulled = JsonConvert.DeserializeObject<AnnotationRootObject>(
                "{\"status\":200,\"data\":{\"highlights\":[{\"id\":1,\"data\":{\"type\":\"H\",\"noteColor\":{\"R\":255,\"G\":109,\"B\":85,\"A\":1}}}]}}");

            Assert.Equal("#FF6D55", pulled.Data.HighlightsList[0].HighlightData.NoteColor);
        }

        // SyncCommand posts highlight text through Utf8ToBase64 and reads pulled text back through Base64ToUtf8.
        [Fact]
        public void HighlightTextKeepsItsAccentsThroughBase64()
        {
            // SyncCommand converts in both directions, so a single instance covers the whole round
            // trip.
            var scholar = new APIsConstantsScholar();

            // "é" and "ï" each take two bytes in UTF-8, so the string comes back unchanged only if
            // both conversions use that encoding.
            Assert.Equal("caf\u00e9 na\u00efve", scholar.Base64ToUtf8(scholar.Utf8ToBase64("caf\u00e9 na\u00efve")));
        }

        [Theory]
        [InlineData("#ffff55", 255, 255, 85)]
        [InlineData("#80FF6D55", 255, 109, 85)]
        public void HexColourGivesRedGreenBlue(string hex, int r, int g, int b)
        {
            // The result is red, green and blue in that order. Hex digits may be lower or upper
            // case. With eight digits, the leading pair (80 here) is dropped and the last six are
            // read, so "#80FF6D55" gives the same 255, 109, 85 as "#FF6D55" would.
            Assert.Equal(new[] { r, g, b }, new XfdfParser().HexToColor(hex));
        }

        // MapPdfAnnotationsData's catch then leaves the payload without its colour.
        [Fact]
        public void MalformedHexColourIsRefused()
        {
            // "G" is not a hex digit, so parsing the red pair fails and nothing is returned.
            Assert.Throws<FormatException>(() => new XfdfParser().HexToColor("#GG0000"));
        }

        [Fact]
        public void EditedNoteReplacesOnlyColourAndTextInTheServersXfdf()
        {
            // The next four steps run in the same order as the sync. The content is read from the
            // already recoloured string, so the text replacement is applied to exactly what will
            // be posted.
            var xfdf = new XfdfParser();

            // SyncCommand.MapPdfAnnotationsData, for a note the server already holds.
            string oldColor = xfdf.GetColorFromXfdf(NoteXfdf);
            // String.Replace changes every occurrence, so this edits only the attribute because
            // the old colour appears nowhere else in the XFDF.
            string newColor = NoteXfdf.Replace(oldColor, "#ff0000");
            string oldNoteContent = xfdf.GetOldNoteContent(newColor);
            string sent = newColor.Replace(oldNoteContent, "see page 12");

            // The old colour comes back exactly as the attribute holds it, upper case, while the
            // new one is kept in lower case as given.
            Assert.Equal("#FFFF00", oldColor);
            Assert.Equal("see page 9", oldNoteContent);
            // The expected text includes the quotes and angle brackets around each value, which
            // shows that only the attribute value and the element text changed and nothing else in
            // the document did.
            Assert.Equal(NoteXfdf.Replace("color=\"#FFFF00\"", "color=\"#ff0000\"").Replace(">see page 9<", ">see page 12<"), sent);
        }

        [Fact]
        public void PulledRecordsAreReadUnderTheServersKeys()
        {
            // The server's keys differ from the property names. For example, selectionTitle maps
            // to bookmarktitle, offlineId to offlinebookmarkid, createdDate to createddate and "s"
            // to S, so these asserts pin the JSON mapping.
            SyncPDFBookmarkParser pdfBookmarks = JsonConvert.DeserializeObject<SyncPDFBookmarkParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"uid\":\"88\",\"insertRecord\":[{\"serverId\":\"5\",\"damsId\":\"101\",\"selectionTitle\":\"Ch 1\","
                + "\"bookmarkPageNumber\":\"12\",\"offlineId\":\"3\",\"createdDate\":\"1699990000\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"6\"}]}}");
            // EPUB replies carry "status" where PDF replies carry "s", but both are read into S.
            SyncEpubNoteParser epubNotes = JsonConvert.DeserializeObject<SyncEpubNoteParser>(
                "{\"status\":\"1\",\"errorCode\":\"\",\"message\":\"ok\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"7\",\"damsId\":\"102\","
                + "\"actHighlight\":\"h1\",\"highlightValue\":\"L3A=\",\"opfId\":\"ch3\",\"type\":\"N\",\"noteText\":\"why?\",\"colorCode\":\"#ffff55\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"8\"}]}}");
            // A refusal has no data object. Only status "0", errorCode (read as E) and message
            // arrive.
            SyncEpubBookmarkParser epubBookmarks = JsonConvert.DeserializeObject<SyncEpubBookmarkParser>(
                "{\"status\":\"0\",\"errorCode\":\"E12\",\"message\":\"no device\",\"timeStamp\":\"1700000000\"}");

            SynPDFBookmarDetailedParameters bookmark = pdfBookmarks.Data.insertRecord[0];
            Assert.Equal("1", pdfBookmarks.S);
            Assert.Equal("Ch 1", bookmark.bookmarktitle);
            Assert.Equal("12", bookmark.bookmarkPageNumber);
            Assert.Equal("3", bookmark.offlinebookmarkid);
            Assert.Equal("1699990000", bookmark.createddate);
            Assert.Equal("6", pdfBookmarks.Data.deleteRecord[0].serverId);

            SynEpubNoteDetailedParameters note = epubNotes.Data.insertRecord[0];
            Assert.Equal("1", epubNotes.S);
            Assert.Equal("h1", note.actHighlight);
            Assert.Equal("L3A=", note.highlightValue);
            Assert.Equal("ch3", note.opfId);
            Assert.Equal("why?", note.noteText);
            Assert.Equal("#ffff55", note.colorCode);
            Assert.Equal("8", epubNotes.Data.deleteRecord[0].serverId);

            Assert.Equal("0", epubBookmarks.S);
            Assert.Equal("E12", epubBookmarks.E);
            Assert.Equal("no device", epubBookmarks.message);
        }

        // The handlers read these untyped record lists back with JArray.Parse(record.ToString()).
        [Fact]
        public void UntypedRecordListsReadBackAsArrays()
        {
            // The PDF push reply nests its record lists under data.result, while the EPUB push
            // reply below holds them directly under data.
            SyncPDFNoteResponseParser pdfPush = JsonConvert.DeserializeObject<SyncPDFNoteResponseParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"uid\":\"88\",\"message\":\"ok\",\"result\":{\"insertRecord\":[{\"serverId\":\"11\",\"offlineId\":\"2\"}],\"updateRecord\":[],\"deleteRecord\":[]}}}");
            SyncEpubNoteResponseParser epubPush = JsonConvert.DeserializeObject<SyncEpubNoteResponseParser>(
                "{\"status\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"12\",\"offlineId\":\"3\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"13\"}]}}");
            SyncNoteParser pdfPull = JsonConvert.DeserializeObject<SyncNoteParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"14\",\"noteXcoordinate\":\"40\",\"noteYcoordinate\":\"500\",\"noteWindowColor\":\"#ffff55\"}],\"updateRecord\":[],\"deleteRecord\":[]}}");

            Assert.Equal("1", pdfPush.S);
            // The record lists are untyped. Their ToString gives JSON text, which JArray.Parse
            // reads again, and each field is then taken by its server key.
            Assert.Equal("11", JArray.Parse(pdfPush.Data.result.insertRecord.ToString())[0]["serverId"].ToString());
            Assert.Equal("2", JArray.Parse(pdfPush.Data.result.insertRecord.ToString())[0]["offlineId"].ToString());
            // This reply type keeps the server's key as a status property instead of S.
            Assert.Equal("1", epubPush.status);
            Assert.Equal("12", JArray.Parse(epubPush.Data.insertRecord.ToString())[0]["serverId"].ToString());
            Assert.Equal("13", JArray.Parse(epubPush.Data.deleteRecord.ToString())[0]["serverId"].ToString());
            // Pulled PDF note coordinates stay strings, as the server sent them.
            JToken pulledNote = JArray.Parse(pdfPull.Data.insertRecord.ToString())[0];
            Assert.Equal("40", pulledNote["noteXcoordinate"].ToString());
            Assert.Equal("500", pulledNote["noteYcoordinate"].ToString());
        }

        // PDFOfflineSyncBookmark hands the server's reply to SyncAddCompleted on a pool thread, and
        // syncOfflineBookmarkCompleted reports a null reply as an error. PDFOfflineSyncBookmark
        // itself reads OfflineModel, so the finisher is called here with the ended request.
        [Fact]
        public void ServerErrorOnABookmarkPushComesBackAsAFailedReply()
        {
            // The server answers the single request with 500 and an empty body.
            var listener = TokenLoginTests.ServeOnce(HttpStatusCode.InternalServerError, "", out string url, out Thread server);

            var service = new RESTService();
            bool raised = false;
            // The reply starts out non-null, so the final Assert.Null shows that the event handed
            // back null rather than never touching it.
            SyncPDFBookmarkResponseParser reply = new SyncPDFBookmarkResponseParser();
            service.SyncPDFBookmarkEvent += r => { raised = true; reply = r; };
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url + "webcall/syncofflineuserbookmarks");
                // No callback is passed. The test waits up to five seconds for the request to
                // finish, then calls the private finisher itself through reflection with the
                // result.
                IAsyncResult ended = request.BeginGetResponse(null, request);
                ended.AsyncWaitHandle.WaitOne(5000);
                typeof(RESTService).GetMethod("SyncAddCompleted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { ended });
            }
            finally
            {
                // Closing the listener ends the server thread's wait if no request arrived, and
                // the join caps how long the test waits for that thread.
                listener.Close();
                server.Join(5000);
            }

            // The event must fire even for a failed request, and the reply it carries is null.
            Assert.True(raised);
            Assert.Null(reply);
        }
    }
}

// Job: sync annotations (highlights, notes and bookmarks posted and pulled back, XFDF read as SyncCommand reads it).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    // SyncCommand and the DB writes under it do not load here (WPF types, OfflineModel), nor do
    // PDFHighlight and PDFNoteModel (Visibility, SolidColorBrush fields), so XfdfParser's two
    // writers cannot run: the XFDF below is written by hand in the form they write. Payloads are
    // built as SyncCommand's mappers build them, serialized and parsed with JsonConvert as
    // SyncCommand and RESTService do, and the server's list reply is the posted object plus its id.
    public class AnnotationSyncTests
    {
        const string HighlightXfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\" xml:space=\"preserve\"><annots>"
            + "<highlight page=\"4\" rect=\"72.5,600.25,310,614\" color=\"#ffff55\" name=\"a1\" flags=\"print\" date=\"D:20240102030405Z\" creationdate=\"D:20240102030405Z\" coords=\"72.5,614,310,614,72.5,600.25,310,600.25\">"
            + "<contents>duty of care</contents></highlight></annots></xfdf>";

        const string NoteXfdf = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><xfdf xmlns=\"http://ns.adobe.com/xfdf/\" xml:space=\"preserve\"><annots>"
            + "<text page=\"2\" rect=\"40,500,60,520\" color=\"#FFFF00\" name=\"n1\" flags=\"print\" date=\"D:20240102030405Z\" creationdate=\"D:20240102030405Z\" icon=\"Comment\">"
            + "<contents>see page 9</contents></text></annots></xfdf>";

        [Fact]
        public void PostedPdfHighlightComesBackWithItsRectAndColour()
        {
            var xfdf = new XfdfParser();
            int[] colors = xfdf.HexToColor("#ffff55");
            var posted = new PdfRootObject
            {
                highlight = new JsonPdfAnnotationResponse
                {
                    format = "html", type = "highlight", pageNumber = 5, productId = 101, userId = 88, tenantId = 3,
                    createdTime = DateTimeOffset.Now, updatedTime = DateTimeOffset.Now,
                    data = new AnnotData
                    {
                        id = "a1", type = "H", annotationType = "highlight", note = "", highlightText = "duty of care", pageNo = 5,
                        xfdx = HighlightXfdf, colorname = new Colorname { A = 1, R = colors[0], G = colors[1], B = colors[2] },
                    },
                },
            };

            AnnotationRootObject pulled = JsonConvert.DeserializeObject<AnnotationRootObject>(
                ListReply("highlights", JsonConvert.SerializeObject(posted), "highlight", 900));

            Assert.Equal(200, pulled.Status);
            Assert.Null(pulled.Error);
            JSONAnnotationResponse item = pulled.Data.HighlightsList[0];
            Assert.Equal(900, item.Id);
            Assert.Equal(5, item.PageNumber);
            Assert.Equal(101, item.ProductId);
            Assert.Equal("a1", item.HighlightData.Id);
            Assert.Equal("highlight", item.HighlightData.AnnotationType);
            Assert.Equal("", item.HighlightData.Notes);
            Assert.Equal("duty of care", item.HighlightData.HighlightText);
            Assert.Equal(new[] { "72.5", "600.25", "310", "614" }, xfdf.GetCoordinates(item.HighlightData.XFDX));
            Assert.Equal("#ffff55", xfdf.GetColorFromXfdf(item.HighlightData.XFDX));
        }

        [Fact]
        public void PostedEpubNoteComesBackAsAnEpubNote()
        {
            var posted = new RootObject
            {
                Highlight = new NoteModel
                {
                    UserId = 88, ProductId = 102, Format = "html", Version = "1", Title = "string", PageNumber = 2, Type = "highlight",
                    NoteData = new Note
                    {
                        Id = "4821730056412", Type = "N", NoteColor = new AnnotationColorFormConversion().GetColorInformation("#ffff55"),
                        HighlightText = "tort", NoteContent = "compare ch. 4", PageIndex = 2, Idref = "ch3",
                        NoteXpath = new System.Collections.Generic.List<string> { "L2h0bWwvYm9keS9zZWN0aW9uL3BbMl0=" },
                    },
                },
            };

            JSONAnnotationResponse item = JsonConvert.DeserializeObject<AnnotationRootObject>(
                ListReply("highlights", JsonConvert.SerializeObject(posted), "highlight", 901)).Data.HighlightsList[0];

            Assert.Null(item.HighlightData.XFDX);
            Assert.Equal(901, item.Id);
            Assert.Equal(88, item.UserId);
            Assert.Equal("N", item.HighlightData.Type);
            Assert.Equal("4821730056412", item.HighlightData.Id);
            Assert.Equal("compare ch. 4", item.HighlightData.NoteContent);
            Assert.Equal("tort", item.HighlightData.HighlightText);
            Assert.Equal(2, item.HighlightData.PageIndex);
            Assert.Equal("ch3", item.HighlightData.Idref);
            Assert.Equal("L2h0bWwvYm9keS9zZWN0aW9uL3BbMl0=", item.HighlightData.NoteXpath[0]);
            Assert.Equal("#ffff00", item.HighlightData.NoteColor);
        }

        [Fact]
        public void PostedEpubBookmarkComesBackWithItsPageAndId()
        {
            var epub = new EpubBookmarkRoot
            {
                Bookmark = new ScholarEpubBookmark
                {
                    ProductId = 102, PageNumber = 3, Type = "bookmark", Format = "epub", UserId = 88, TenantId = 3,
                    CreatedTime = new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), UpdatedTime = DateTimeOffset.Now,
                    Data = new EpubBookmarkData { SpineItemIndex = 3, Idref = "ch3", ChapTitle = "Negligence", ActBkmark = "pgId4", Type = "newBookmark", ChapterDetails = new EpubChapterDetails() },
                },
            };

            BookmarkRootObject pulled = JsonConvert.DeserializeObject<BookmarkRootObject>(
                ListReply("bookmarks", JsonConvert.SerializeObject(epub), "bookmark", 700));

            Assert.Equal(200, pulled.status);
            Assert.Null(pulled.error);
            JsonEpubBookmarkParser e = pulled.data.bookmarks[0];
            Assert.Equal("epub", e.Format);
            Assert.Equal(700, e.ServerId);
            Assert.Equal(3, e.PageIndex);
            Assert.Equal(102, e.ProductId);
            Assert.Equal("pgId4", e.BookmarkData.ActBkmark);
            Assert.Equal("ch3", e.BookmarkData.Idref);
            Assert.Equal("Negligence", e.BookmarkData.ChapTitle);
            Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), e.CreatedTime);
        }

        // A colour name is read as hex in PostedEpubNoteComesBackAsAnEpubNote.
        [Fact]
        public void NoteColourSentAsRgbIsReadAsHex()
        {
            AnnotationRootObject pulled = JsonConvert.DeserializeObject<AnnotationRootObject>(
                "{\"status\":200,\"data\":{\"highlights\":[{\"id\":1,\"data\":{\"type\":\"H\",\"noteColor\":{\"R\":255,\"G\":109,\"B\":85,\"A\":1}}}]}}");

            Assert.Equal("#FF6D55", pulled.Data.HighlightsList[0].HighlightData.NoteColor);
        }

        [Theory]
        [InlineData("#ffff55", 255, 255, 85)]
        [InlineData("#80FF6D55", 255, 109, 85)]
        public void HexColourGivesRedGreenBlue(string hex, int r, int g, int b)
        {
            Assert.Equal(new[] { r, g, b }, new XfdfParser().HexToColor(hex));
        }

        // MapPdfAnnotationsData's catch then leaves the payload without its colour.
        [Fact]
        public void MalformedHexColourIsRefused()
        {
            Assert.Throws<FormatException>(() => new XfdfParser().HexToColor("#GG0000"));
        }

        [Fact]
        public void EditedNoteReplacesOnlyColourAndTextInTheServersXfdf()
        {
            var xfdf = new XfdfParser();

            // SyncCommand.MapPdfAnnotationsData, for a note the server already holds.
            string oldColor = xfdf.GetColorFromXfdf(NoteXfdf);
            string newColor = NoteXfdf.Replace(oldColor, "#ff0000");
            string oldNoteContent = xfdf.GetOldNoteContent(newColor);
            string sent = newColor.Replace(oldNoteContent, "see page 12");

            Assert.Equal("#FFFF00", oldColor);
            Assert.Equal("see page 9", oldNoteContent);
            Assert.Equal(NoteXfdf.Replace("color=\"#FFFF00\"", "color=\"#ff0000\"").Replace(">see page 9<", ">see page 12<"), sent);
        }

        [Fact]
        public void PulledRecordsAreReadUnderTheServersKeys()
        {
            SyncPDFBookmarkParser pdfBookmarks = JsonConvert.DeserializeObject<SyncPDFBookmarkParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"uid\":\"88\",\"insertRecord\":[{\"serverId\":\"5\",\"damsId\":\"101\",\"selectionTitle\":\"Ch 1\","
                + "\"bookmarkPageNumber\":\"12\",\"offlineId\":\"3\",\"createdDate\":\"1699990000\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"6\"}]}}");
            SyncEpubNoteParser epubNotes = JsonConvert.DeserializeObject<SyncEpubNoteParser>(
                "{\"status\":\"1\",\"errorCode\":\"\",\"message\":\"ok\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"7\",\"damsId\":\"102\","
                + "\"actHighlight\":\"h1\",\"highlightValue\":\"L3A=\",\"opfId\":\"ch3\",\"type\":\"N\",\"noteText\":\"why?\",\"colorCode\":\"#ffff55\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"8\"}]}}");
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
            SyncPDFNoteResponseParser pdfPush = JsonConvert.DeserializeObject<SyncPDFNoteResponseParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"uid\":\"88\",\"message\":\"ok\",\"result\":{\"insertRecord\":[{\"serverId\":\"11\",\"offlineId\":\"2\"}],\"updateRecord\":[],\"deleteRecord\":[]}}}");
            SyncEpubNoteResponseParser epubPush = JsonConvert.DeserializeObject<SyncEpubNoteResponseParser>(
                "{\"status\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"12\",\"offlineId\":\"3\"}],\"updateRecord\":[],\"deleteRecord\":[{\"serverId\":\"13\"}]}}");
            SyncNoteParser pdfPull = JsonConvert.DeserializeObject<SyncNoteParser>(
                "{\"s\":\"1\",\"timeStamp\":\"1700000000\",\"data\":{\"insertRecord\":[{\"serverId\":\"14\",\"noteXcoordinate\":\"40\",\"noteYcoordinate\":\"500\",\"noteWindowColor\":\"#ffff55\"}],\"updateRecord\":[],\"deleteRecord\":[]}}");

            Assert.Equal("1", pdfPush.S);
            Assert.Equal("11", JArray.Parse(pdfPush.Data.result.insertRecord.ToString())[0]["serverId"].ToString());
            Assert.Equal("2", JArray.Parse(pdfPush.Data.result.insertRecord.ToString())[0]["offlineId"].ToString());
            Assert.Equal("1", epubPush.status);
            Assert.Equal("12", JArray.Parse(epubPush.Data.insertRecord.ToString())[0]["serverId"].ToString());
            Assert.Equal("13", JArray.Parse(epubPush.Data.deleteRecord.ToString())[0]["serverId"].ToString());
            JToken pulledNote = JArray.Parse(pdfPull.Data.insertRecord.ToString())[0];
            Assert.Equal("40", pulledNote["noteXcoordinate"].ToString());
            Assert.Equal("500", pulledNote["noteYcoordinate"].ToString());
        }

        // The server's list reply: the posted object, from under its root key, given an id.
        static string ListReply(string listKey, string posted, string rootKey, int id)
        {
            var item = (JObject)JObject.Parse(posted)[rootKey];
            item["id"] = id;
            return new JObject(new JProperty("status", 200), new JProperty("error", null),
                new JProperty("data", new JObject(new JProperty(listKey, new JArray(item))))).ToString();
        }
    }
}

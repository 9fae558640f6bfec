// Bookmarks: the JSON a PDF bookmark is synced to the server with.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    public class BookmarkPayloadTests
    {
        // SyncCommand.MapPdfBookmarkData fills these members and posts JsonConvert's text.
        [Fact]
        public void OfflinePdfBookmarkIsSentUnderTheServerKeys()
        {
            // Data is created up front because the payload's productType is set through it below.
            var item = new PdfBookMarkObject { Bookmark = new PdfBookmarkPayload { Data = new PdfBookmarkDataPayload() } };
            item.Bookmark.Format = "pdf";
            item.Bookmark.PageNumber = 12;
            item.Bookmark.ProductId = 4021;
            item.Bookmark.ServerId = 77;
            item.Bookmark.UserId = 5;
            item.Bookmark.Data.ProductType = "eBook";

            // The text is parsed back so that the assertions check the JSON key names the server
            // receives, not the C# members.
            JObject json = JObject.Parse(JsonConvert.SerializeObject(item));

            JToken bookmark = json["bookmark"];
            // ServerId goes out under "id".
            Assert.Equal(77, (int)bookmark["id"]);
            Assert.Equal(12, (int)bookmark["pageNumber"]);
            Assert.Equal(4021, (int)bookmark["productId"]);
            Assert.Equal(5, (int)bookmark["userId"]);
            Assert.Equal("pdf", (string)bookmark["format"]);
            Assert.Equal("eBook", (string)bookmark["data"]["productType"]);
            // No key keeps the C# name, so the bookmark's server id appears only as "id".
            Assert.Null(bookmark["ServerId"]);
        }
    }
}

// Job: sync the bookshelf (mybookshelf replies, personal and institutional, and the expiry dates taken from them).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WinOfflineReader.Enum;
using WinOfflineReader.Json;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    // SyncBookshelfCommand and the DB writes under it do not load here (WPF types, OfflineModel);
    // the replies are parsed with JsonConvert as RESTService does, and the rules the workers apply
    // to them (DateConversion, AccountType, BookType) are called as the workers call them.
    [Collection("Reader state")]
    public class BookshelfSyncTests
    {
        /// <summary>
        /// Numbers come as strings. The first book expired in 2020, while the second runs to 2099.
        /// "301" appears only in booksToBeDeleted, not among the books in data.
        /// </summary>
        const string ShelfReply = @"{""s"":""1"",""e"":"""",""timeStamp"":""1700000000"",""totalRecords"":""2"",
            ""booksToBeDeleted"":[""301""],
            ""data"":[
              {""bid"":""101"",""bookFormat"":""7"",""bookname"":""Old Law"",""expiryDate"":""01/15/2020"",""startDate"":""01/01/2019"",
               ""additionalInfo"":[{""By (author)"":[""""],""By"":[""Jane Roe""]},{""File Size"":[""2 MB""]},{""Pages"":[""120""]}],
               ""extra-meta"":{""video-enabled"":""yes""}},
              {""bid"":""102"",""bookFormat"":""8"",""bookname"":""New Law"",""expiryDate"":""12/31/2099"",""startDate"":""01/01/2024""}]}";

        [Fact]
        public void ShelfReplyGivesEachBookItsExpiryAndAPastOneIsOver()
        {
            SyncBookShelfParser reply = JsonConvert.DeserializeObject<SyncBookShelfParser>(ShelfReply);

            Assert.Equal("1", reply.S);
            // timeStamp is a string of Unix seconds and must convert to a long.
            Assert.Equal(1700000000L, Convert.ToInt64(reply.TimeStamp));
            Assert.Equal(new List<string> { "301" }, reply.booksToBeDeleted);
            // totalRecords is text, "2", and must match the two entries in data.
            Assert.Equal(Convert.ToInt32(reply.TotalRecords), reply.Data.Count);
            // convertDateCP() with no argument is taken as the current time; "01/15/2020" must
            // fall before it and "12/31/2099" after it.
            long now = DateConversion.Instance.convertDateCP();
            Assert.True(DateConversion.Instance.convertExpiryDate(reply.Data[0].ExpiryDate) < now);
            Assert.True(DateConversion.Instance.convertExpiryDate(reply.Data[1].ExpiryDate) > now);
        }

        [Fact]
        public void BookDetailsAreReadFromTheirSpacedAndHyphenatedKeys()
        {
            SyncDataParameters book = JsonConvert.DeserializeObject<SyncBookShelfParser>(ShelfReply).Data[0];

            // The "By (author)" key, whose value is a list holding one empty string, is read into
            // author, separately from "By".
            Assert.Equal("", book.additionalInfo[0].author[0]);
            Assert.Equal("Jane Roe", book.additionalInfo[0].By[0]);
            // "File Size" and "Pages" map to filesize and pages, each a list whose first element
            // holds the value.
            Assert.Equal("2 MB", book.additionalInfo[1].filesize[0]);
            Assert.Equal("120", book.additionalInfo[2].pages[0]);
            // extraMeta is untyped, so it comes back as a JObject and the hyphenated key is read
            // with its indexer.
            Assert.Equal("yes", (string)((JObject)book.extraMeta)["video-enabled"]);
        }

        [Fact]
        public void InstitutionReplyCarriesWhatTheInstitutionPathStores()
        {
            // The "delete" entry carries only bid, bookFormat and state, and must still
            // deserialise next to a full entry.
            SyncInstBookShelfParser reply = JsonConvert.DeserializeObject<SyncInstBookShelfParser>(@"{""s"":""1"",""timeStamp"":""1700000000"",
                ""userId"":""88"",""institutionId"":""12"",""userType"":""inst"",""booksToBeDeleted"":[""301""],
                ""data"":[{""bid"":""201"",""bookFormat"":""8"",""state"":""delete""},
                          {""bid"":""202"",""bookFormat"":""7"",""bookname"":""Torts"",""preentitlementfileURL"":""https://e.example/pre/202"",""productUrl"":""https://p.example/202"",""enc"":""1"",""state"":""active""}]}");

            Assert.Equal("1", reply.S);
            Assert.Equal("88", reply.UserId);
            Assert.Equal(new List<string> { "301" }, reply.booksToBeDeleted);
            Assert.Equal("delete", reply.Data[0].State);
            SyncInstDataParameters book = reply.Data[1];
            // bookFormat "7" must map to the book type 7.
            Assert.Equal(7, BookType.intBookType(book.BookFormat));
            Assert.Equal("https://e.example/pre/202", book.PreentitlementfileURL);
            Assert.Equal("https://p.example/202", book.ProductURL);
            // applyrule and institution_id of the book's entitlement row
            Assert.Equal(1, AccountType.intAccountType(reply.UserType));
            // InstituionId keeps its spelling; its text "12" must fit a short.
            Assert.Equal((short)12, Convert.ToInt16(reply.InstituionId));
        }

        [Fact]
        public void InstitutionWithoutTitlesIsToldApartByItsErrorCode()
        {
            SyncInstBookShelfParser reply = JsonConvert.DeserializeObject<SyncInstBookShelfParser>(
                @"{""s"":""0"",""errorCode"":""REN3039"",""message"":""titles are not subscribe for Institution""}");

            Assert.Equal("0", reply.S);
            Assert.Equal("REN3039", reply.ErrorCode);
            Assert.Equal("titles are not subscribe for Institution", reply.Message);
            // An error reply has no data, so callers must check s or errorCode before reading
            // Data.
            Assert.Null(reply.Data);
        }
    }
}

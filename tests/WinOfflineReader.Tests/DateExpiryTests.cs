// Dates and expiry: the Unix-second conversions the shelf sync, entitlement and clock checks use.
using System;
using System.Globalization;
using System.Threading;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    [Collection("Reader state")]
    public class DateExpiryTests
    {
        // SyncBookshelfCommand stores convertExpiryDate of the server's date; the book list
        // counts the book expired once it lies before convertDateGMT(null) + 100.
        [Fact]
        public void ServerExpiryDateIsComparedWithTheClock()
        {
            long past = DateConversion.Instance.convertExpiryDate("12/31/2020");
            long future = DateConversion.Instance.convertExpiryDate("12/31/2999");
            long localTime = DateConversion.Instance.convertDateGMT(null) + 100;

            Assert.Equal(1609459139, past);
            Assert.True(past < localTime);
            Assert.False(future < localTime);
        }

        // The clock checks compare these with the server time, so all are UTC seconds now.
        [Fact]
        public void ClockReadingsAreCurrentUtcSeconds()
        {
            long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long gmt = DateConversion.Instance.convertDateGMT(null);
            long plain = DateConversion.Instance.convertDate(null);
            long cp = DateConversion.Instance.convertDateCP("01/01/2000");
            long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            Assert.InRange(gmt, before, after);
            Assert.InRange(plain, before, after);
            Assert.InRange(cp, before, after);
        }

        // The expiry is read month first and counts to 23:58:59 of that day, whatever the culture.
        [Fact]
        public void ExpiryDateIsMonthFirstInADayFirstCulture()
        {
            long expiry = InCulture("en-GB", () => DateConversion.Instance.convertExpiryDate("01/02/2020"));

            Assert.Equal(new DateTimeOffset(2020, 1, 2, 23, 58, 59, TimeSpan.Zero).ToUnixTimeSeconds(), expiry);
        }

        [Fact]
        public void ExpiryDateShorterThanTenCharactersThrows()
        {
            Assert.Throws<FormatException>(() => DateConversion.Instance.convertExpiryDate("1/2/2020"));
        }

        // EntitlementGetFileCommand formats the expiry with the culture's short date and
        // convertDate parses it back under the same culture (here day first).
        [Fact]
        public void ShortDateOfTheCurrentCultureReadsBackAsThatDay()
        {
            long day = InCulture("en-GB", () => DateConversion.Instance.convertDate(new DateTime(2024, 3, 5).ToShortDateString()));

            Assert.Equal(1709596800, day);
        }

        // The book views turn stored stamps back into local dates for the subscription length.
        [Fact]
        public void StampReadsBackAsTheSameInstantInLocalTime()
        {
            DateTime local = DateConversion.Instance.UnixTimeStampToDateTime(1609459139);

            Assert.Equal(DateTimeKind.Local, local.Kind);
            Assert.Equal(new DateTime(2020, 12, 31, 23, 58, 59, DateTimeKind.Utc), local.ToUniversalTime());
        }

        private static long InCulture(string name, Func<long> f)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
                return f();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}

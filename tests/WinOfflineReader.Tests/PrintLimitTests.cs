// Printing with limits: the page allowance PdfView works out from a percentage or page range.
using System;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    public class PrintLimitTests
    {
        // PdfView, PERCENTAGE: the allowance is the percentage of the book in pages minus the
        // pages already printed, and what is left is shown again as a percentage.
        [Fact]
        public void PercentageAllowanceLessPrintedPagesIsWhatRemains()
        {
            int allowance = PrintPagesUtils.getPercentageToPages(250, "10");
            int printable = allowance - 5;

            Assert.Equal(25, allowance);
            Assert.Equal(8, PrintPagesUtils.getPagesToPercentage(250, printable));
        }

        // Halves round away from zero; an allowance used up (negative) shows as 0%.
        [Theory]
        [InlineData(8, 1, 13)]
        [InlineData(250, -5, 0)]
        public void RemainingPercentageRoundsHalvesUpAndStopsAtZero(long totalPages, long remainPages, float expected)
        {
            Assert.Equal(expected, PrintPagesUtils.getPagesToPercentage(totalPages, remainPages));
        }

        [Fact]
        public void PageNumberIgnoresSpaces()
        {
            Assert.Equal(12, PrintPagesUtils.numberValidation(" 1 2"));
        }

        [Fact]
        public void PageNumberThatIsNotANumberThrows()
        {
            Assert.Throws<FormatException>(() => PrintPagesUtils.numberValidation("1a"));
        }
    }
}

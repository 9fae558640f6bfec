// Paging through the bookshelf: BookshelfPagination's page count, which BSPaginationViewModel takes, and its page window.
using System.Linq;
using WinOfflineReader.Utils;
using Xunit;

namespace WinOfflineReader.Tests
{
    public class ShelfPagingTests
    {
        // BSPaginationViewModel.countPages with 20 books a page, on the second page of 45 books.
        [Fact]
        public void SecondPageOfTheShelfListsAllPagesAndItsBooks()
        {
            var pagination = new BookshelfPagination();

            Assert.Equal(3, pagination.getTotalPageCount(20, 45));
            pagination.Pager(45, 2, 20);

            Assert.Equal(new[] { 1, 2, 3 }, pagination.Pages.ToArray());
            Assert.Equal(20, pagination.StartIndex);
            Assert.Equal(39, pagination.EndIndex);
        }

        [Theory]
        [InlineData(20, 0, 0)]
        [InlineData(0, 5, 0)]
        public void PageCountRoundsUpAndIsZeroWithoutBooks(int pageSize, int books, int expected)
        {
            Assert.Equal(expected, new BookshelfPagination().getTotalPageCount(pageSize, books));
        }

        // 200 books at 10 a page is 20 pages; at most 10 page numbers show, 5 before the current
        // page and 4 after, held inside 1..20; a page out of range is brought back into it.
        [Theory]
        [InlineData(3, 3, 1, 10)]
        [InlineData(12, 12, 7, 16)]
        [InlineData(18, 18, 11, 20)]
        [InlineData(25, 20, 11, 20)]
        [InlineData(0, 1, 1, 10)]
        public void PageWindowFollowsTheCurrentPage(int asked, int current, int first, int last)
        {
            var pagination = new BookshelfPagination();
            pagination.Pager(200, asked, 10);

            Assert.Equal(current, pagination.CurrentPage);
            Assert.Equal(Enumerable.Range(first, last - first + 1).ToArray(), pagination.Pages.ToArray());
        }

        [Fact]
        public void LastPageEndsAtTheLastBook()
        {
            var pagination = new BookshelfPagination();
            pagination.Pager(25, 3, 10);

            Assert.Equal(20, pagination.StartIndex);
            Assert.Equal(24, pagination.EndIndex);
        }
    }
}

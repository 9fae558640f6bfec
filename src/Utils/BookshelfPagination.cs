/*
 * Computes paging state for a bookshelf: getTotalPageCount returns a page count alone, while Pager
 * clamps the current page, picks a window of at most maxPages page numbers around it and works out
 * the item index range. The properties have private setters and are filled only by Pager, so read
 * them after calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WinOfflineReader.Utils
{
	internal class BookshelfPagination
	{
		public int TotalItems { get; private set; }

		public int CurrentPage { get; private set; }

		public int PageSize { get; private set; }

		public int TotalPages { get; private set; }

		public int StartPage { get; private set; }

		public int EndPage { get; private set; }

		public int StartIndex { get; private set; }

		public int EndIndex { get; private set; }

		public IEnumerable<int> Pages { get; private set; }

		private readonly int ShelfPageSize = 10;

		public int getTotalPageCount (int pageVal, int totalVal)
		{
			int totalPages = 0;
			// Zero or negative inputs give 0; otherwise 25 items at 10 per page gives 3.
			if (totalVal > 0 && pageVal > 0)
            {
				totalPages = System.Convert.ToInt16(Math.Ceiling(((double)totalVal / (double)pageVal)));
			}
			return totalPages;
		}
		public void Pager(int totalItems, int currentPage = 1, int pageSize = 10, int maxPages = 10)
		{
			int totalPages = (int)Math.Ceiling((decimal)totalItems / (decimal)pageSize);
			if (currentPage < 1)
			{
				currentPage = 1;
			}
			else if (currentPage > totalPages)
			{
				// With no items totalPages is 0, so currentPage becomes 0 and StartIndex becomes
				// -10 at the default page size.
				currentPage = totalPages;
			}
			int startPage;
			int endPage;
			if (totalPages <= maxPages)
			{
				startPage = 1;
				endPage = totalPages;
			}
			else
			{
				// The window shows pagesBefore page numbers before currentPage and pagesAfter after it. For
				// example, maxPages 10 with 20 pages on page 12 shows pages 7 to 16.
				int pagesBefore = (int)Math.Floor((decimal)maxPages / 2m);
				int pagesAfter = (int)Math.Ceiling((decimal)maxPages / 2m) - 1;
				if (currentPage <= pagesBefore)
				{
					startPage = 1;
					endPage = maxPages;
				}
				else if (currentPage + pagesAfter >= totalPages)
				{
					// Near the end the window sticks to the last maxPages pages: with 20 pages and
					// maxPages 10, page 17 shows 11 to 20.
					startPage = totalPages - maxPages + 1;
					endPage = totalPages;
				}
				else
				{
					startPage = currentPage - pagesBefore;
					endPage = currentPage + pagesAfter;
				}
			}
			int startIndex = (currentPage - 1) * pageSize;
			// EndIndex is inclusive and stops at the last item: with 25 items, page 3 of size 10
			// covers indexes 20 to 24.
			int endIndex = Math.Min(startIndex + pageSize - 1, totalItems - 1);
			Pages = Enumerable.Range(startPage, endPage + 1 - startPage);
			TotalItems = totalItems;
			CurrentPage = currentPage;
			PageSize = pageSize;
			TotalPages = totalPages;
			StartPage = startPage;
			EndPage = endPage;
			StartIndex = startIndex;
			EndIndex = endIndex;
		}
	}
}

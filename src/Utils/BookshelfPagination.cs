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
			if (totalVal > 0 && pageVal > 0)
            {
				// For example, 25 items at 10 per page gives 3. Zero or negative inputs give 0.
				totalPages = System.Convert.ToInt16(Math.Ceiling(((double)totalVal / (double)pageVal)));
			}
			return totalPages;
		}
		public void Pager(int totalItems, int currentPage = 1, int pageSize = 10, int maxPages = 10)
		{
			int num = (int)Math.Ceiling((decimal)totalItems / (decimal)pageSize);
			if (currentPage < 1)
			{
				currentPage = 1;
			}
			else if (currentPage > num)
			{
				currentPage = num;
			}
			int num2;
			int num3;
			IEnumerable<int> pages;
			if (num <= maxPages)
			{
				num2 = 1;
				num3 = num;
			}
			else
			{
				// The window shows num4 page numbers before currentPage and num5 after it. For
				// example, maxPages 10 with 20 pages on page 12 shows pages 7 to 16.
				int num4 = (int)Math.Floor((decimal)maxPages / 2m);
				int num5 = (int)Math.Ceiling((decimal)maxPages / 2m) - 1;
				if (currentPage <= num4)
				{
					num2 = 1;
					num3 = maxPages;
				}
				else if (currentPage + num5 >= num)
				{
					num2 = num - maxPages + 1;
					num3 = num;
				}
				else
				{
					num2 = currentPage - num4;
					num3 = currentPage + num5;
				}
			}
			// This is the zero-based item range of the page, capped at the last item. For example,
			// 25 items on page 3 with size 10 gives 20 to 24.
			int num6 = (currentPage - 1) * pageSize;
			int num7 = Math.Min(num6 + pageSize - 1, totalItems - 1);
			pages = Enumerable.Range(num2, num3 + 1 - num2);
			TotalItems = totalItems;
			CurrentPage = currentPage;
			PageSize = pageSize;
			TotalPages = num;
			StartPage = num2;
			EndPage = num3;
			StartIndex = num6;
			EndIndex = num7;
			Pages = pages;
		}
	}
}

/*
 * Computes pager state for a list: the total page count, the clamped current page, a window of at
 * most maxPages page numbers around it, the item index range of the current page, and PageStr, the
 * labels to show. PageStr also adds the first and last page, with '...' gaps outside the window.
 * PageNumbers holds one label and its Selected marker, and PaginationViewConverter maps a label to
 * false when it is '...' and to true otherwise. The properties hold results only after Pager has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using System.Windows.Data;

namespace WinOfflineReader.Utils
{
    class PaginationCalculation
    {
        private readonly int ShelfPageSize = 10;        
        public int TotalItems { get; private set; }
        public int CurrentPage { get; private set; }
        public int PageSize { get; private set; }
        public int TotalPages { get; private set; }
        public int StartPage { get; private set; }
        public int EndPage { get; private set; }
        public int StartIndex { get; private set; }
        public int EndIndex { get; private set; }
        public IEnumerable<int> Pages { get; private set; }
        public List<PageNumbers> PageStr { get; private set; }

        /// <summary>
        /// pageSize must not be zero, or the decimal division throws. For example, 95 items at 10
        /// per page give Ceiling(9.5) = 10 pages.
        /// </summary>
        public void Pager(int totalItems, int currentPage = 1, int pageSize = 10,int maxPages=10)
        {
            // calculate total pages..
            int totalPages = (int)Math.Ceiling((decimal)totalItems / (decimal)pageSize);

            //Check for 1st page
            if (currentPage < 1)
            {
                currentPage = 1;
            }
            else if (currentPage > totalPages)
            {
                // With zero items totalPages is 0, so currentPage 1 is clamped down to 0; the page
                // range is then empty and PageStr stays empty.
                currentPage = totalPages;
            }
            int startPage, endPage;
            if (totalPages <= maxPages)
            {
                // total pages less tahn max then show all pages
                startPage = 1;
                endPage = totalPages;
            }
            else
            {
                // total pages is more that max pages so then caluculate start and end pages...
                int maxPagesBeforeCurrentPage = (int)Math.Floor((decimal)maxPages / (decimal)2);
                // The window puts floor(maxPages/2) pages before the current page and
                // ceil(maxPages/2)-1 after it. For maxPages 5 that is 2 and 2, so with 10 pages
                // and current page 6, 6+2 < 10 and the window is 4 to 8.
                int maxPagesAftereCurrentPage = (int)Math.Ceiling((decimal)maxPages / (decimal)2) - 1;
                if (currentPage <= maxPagesBeforeCurrentPage)
                {
                    // current page near by the start then get first maxpages from page only..
                    startPage = 1;
                    endPage = maxPages;
                }
                else if (currentPage + maxPagesAftereCurrentPage >= totalPages)
                {
                    // current page nears close to endking or  then get first maxpages from page only..
                    startPage = totalPages - maxPages + 1;
                    // Near the end the window is the last maxPages pages: 10 pages with maxPages 5
                    // give 6 to 10.
                    endPage = totalPages;
                }
                else
                {
                    // current page is in middle so then get set of maxpages as per currentpage from page to page..
                    startPage = currentPage - maxPagesBeforeCurrentPage;
                    endPage = currentPage + maxPagesAftereCurrentPage;
                }
            }
            //Step 3:: calculate start and end item index
            int startIndex = (currentPage - 1) * pageSize;
            // endIndex stops at the last item: page 10 of 95 items covers indexes 90 to 94.
            int endIndex = Math.Min(startIndex + pageSize - 1, totalItems - 1);
            //Step 4:: Create an array of pages
            IEnumerable<int> pages = Enumerable.Range(startPage, (endPage + 1) - startPage);
            List<PageNumbers> paginationRecord = new List<PageNumbers>();
            string selected="";
            paginationRecord.Clear();
            int pageLen = pages.ToList().Count;
            if (pageLen > 0)
            {
                // A window that does not start at page 1 gets a leading '1', plus a '...' unless
                // it starts at 2. The window from 4 to 8 gives 1, ..., 4, 5, 6, 7, 8, ..., 10.
                if (pages.ToList()[0] != 1)
                {
                    PageNumbers page = new PageNumbers("1",selected);
                    paginationRecord.Add(page);
                    if(pages.ToList()[0]!=2)
                    {
                        page = new PageNumbers("...",selected);
                        paginationRecord.Add(page);
                    }
                }
                for(int page=0;page<pageLen;page++)
                {
                    // Only the entry equal to the current page is marked Selected.
                    if(pages.ToList()[page]==currentPage)
                    {
                        selected="Selected";
                    }
                    else
                    {
                        selected="";
                    }
                    PageNumbers pg = new PageNumbers(pages.ToList()[page].ToString(),selected);
                    paginationRecord.Add(pg);
                }
                // Mirrors the leading case: the last page is appended when the window ends before
                // it, with a '...' unless the window ends one page short of it.
                if (pages.ToList()[pageLen - 1] != totalPages)
                {
                    if(pages.ToList()[pageLen - 1]!=totalPages - 1)
                    {
                        PageNumbers page = new PageNumbers("...",selected);
                        paginationRecord.Add(page);
                    }
                    PageNumbers pageKey = new PageNumbers(totalPages.ToString(),selected);
                    paginationRecord.Add(pageKey);

                }


            }
            
            // return object with all paginator properties
            TotalItems = totalItems;
            CurrentPage = currentPage;
            PageSize = pageSize;
            TotalPages = totalPages;
            StartPage = startPage;
            EndPage = endPage;
            StartIndex = startIndex;
            EndIndex = endIndex;
            PageStr = paginationRecord;
        }
    }
    /// <summary>
    /// One pager label: Num is the page number text or '...', Select is 'Selected' or empty, and
    /// ToString returns the label.
    /// </summary>
    public class PageNumbers
    {
        private string _num;
        private string _select;
        public PageNumbers(string str,string val)
        {
            _num=str;
            _select=val;
        }
       public  string Num
       {
           get { return _num; }
           set { _num=value; }
       }
       public string Select
       {
           get { return _select; }
           set { _select = value; }
       }

       public override string ToString()
        {
            return _num;
        }
        
    }
    class PaginationViewConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives true; a value that is not a string throws from the cast.
            string input = (string)value;
            if (input == "...")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// One-way converter; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}

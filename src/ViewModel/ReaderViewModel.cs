/*
 * Holds the reader's state for the open book, including format, page layout, current page, keys,
 * font, zoom and video panel states, behind one lazily created instance that other view models
 * read. getPageContentByIndex turns a page index into spine source paths from EPUBModel and
 * depends on fileFormat and pageType being set first. totalChapter reports the spine length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WinOfflineReader.BaseViewModel;
using WinOfflineReader.Commands;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;

namespace WinOfflineReader.ViewModel
{
    class ReaderViewModel
    {
        private static ReaderViewModel instance;
        /// <summary>
        /// Backing field for Book; SaveHighlightViewModel reads dams_id, site_id and user_id from
        /// it, so it must be set before any highlight or note is saved.
        /// </summary>
        private BSBookModel BookInfo;

        public string pageType { get; set; }
        public string fileFormat { get; set; }
        public int currPageIndex { get; set; }
        public List<VDPPlayItem> AllVideoPanelState { get; set; }
        public string encryptKey { get; set; }
        public string physicalKey { get; set; }
        public string cp_encryptKey { get; set; }
        public bool srtEnabled { get; set; }
        public string state { get; set; }
        public string font { get; set; }
        public int zoomvalue { get; set; }
        public string currentPageNumber { get; set; }
        public BSBookModel Book
        {
            get
            {
                return BookInfo;
            }
            set
            {
                BookInfo = value;
            }
        }
        public VDPPlayItem currentVideo;

        public static ReaderViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ReaderViewModel();
                }
                return instance;
            }
        }
        /// <summary>
        /// Returns one source for single-page EPUB and two for double-page: the page at index and
        /// the one after it. For PDF, or a format or page type that matches neither branch, the
        /// result is a one-element array holding null.
        /// </summary>
        internal string[] getPageContentByIndex(int index)
        {
            string[] src = new string[1];
            if (fileFormat == BookType.EPUB.Value)
            {
                if (pageType == PageType.SINGLE.Value)
                {
                    int i = 0;
                    // Counts through the spine rather than indexing into it; if index is past the
                    // end, the loop finishes without a match and src[0] stays null.
                    foreach (var item in EPUBModel.Instance.Spine)
                    { 
                        if (i == index) 
                        {
                            src[0] = item.Value.Source;
                            break;
                        }
                        i++;
                    }
                }
                else if (pageType == PageType.DOUBLE.Value)
                {
                    // Example: with DOUBLE and index 4, spine entries 4 and 5 are returned, so
                    // index must be at most Count minus 2 or ElementAt throws.
                    src = new string[2];
                    src[0] = EPUBModel.Instance.Spine.ElementAt(index).Value.Source;
                    src[1] = EPUBModel.Instance.Spine.ElementAt(index + 1).Value.Source;
                }
            }
            else if (fileFormat == BookType.PDF.Value)
            {
                 
            }
            return src;
        }
        public int totalChapter()
        {
            // Any exception while reading the spine is written to the console and reported as zero
            // chapters.
            try
            {
                return EPUBModel.Instance.Spine.Count;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message Return:: " + e.ToString());
                return 0;
            }
        }
        public Dictionary<string, List<string>> Chpaters = new Dictionary<string, List<string>>();

    }
}

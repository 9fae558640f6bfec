/*
 * Tracks which EPUB chapter the reader shows, as a 1-based number in currChapter, and turns it
 * into the 0-based index ReaderViewModel uses to fetch page content. loadReaderView resets the
 * position and picks the view from the book's format and layout; the navigation methods keep the
 * number between 1 and totalChapter, and all except gotoPage store it in
 * OfflineModel.Instance.curEPubChapter when they move it so the position can be restored.
 */
using System;
using System.Linq;
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;
using WinOfflineReader.View;
using WinOfflineReader.Enum;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using System.Windows.Controls;
using System.Resources;
using System.Windows.Forms;
using System.Data.SQLite;
using WinOfflineReader.Epub;


using WinOfflineReader.Json;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Web;
using Newtonsoft.Json;

using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

using System.Security.Principal;

using System.Windows.Interop;

namespace WinOfflineReader.Commands
{
    class ReaderController
    {
        public Document doc { get; set; }
        private int currChapter = 1;
        private string[] pgArr;
        public ReaderController()
        {
            Console.WriteLine("Reader Controller");
        }
        public ReaderController(Document doc1)
        {
            Console.WriteLine("Reader Controller");
            doc = doc1;
        }
        internal void loadReaderView()
        {
            Console.WriteLine("loadReaderView");
            reset();
            doc.reset();
          // Only EPUB books get a view here. Fixed-layout books get AddEpubView and start at
          // chapter 1; reflowable books in single-page mode get AddEpubSP and resume the saved
          // chapter when it is above 0.
          if (ReaderViewModel.Instance.Book.fileformat == BookType.EPUB.Value)
            {
                if (EPUBModel.Instance.isFixLayout)
                {
                    doc.AddEpubView();
                }
                else
                {
                    if (ReaderViewModel.Instance.pageType == PageType.SINGLE.Value)
                    {
                        doc.AddEpubSP();
                        if (OfflineModel.Instance.curEPubChapter > 0)
                            currChapter = OfflineModel.Instance.curEPubChapter;
                    }
                }
            }
          
        }
        public string[] getPageContentByIndex()
        {
            // Chapter 3 becomes index 2, which is also stored as currPageIndex.
            ReaderViewModel.Instance.currPageIndex = currChapter - 1;
            return ReaderViewModel.Instance.getPageContentByIndex(currChapter - 1);
        }
        private void getPageByElement()
        {
        }
        public void reset()
        {
            currChapter = 1;
            pgArr = new string[0];
        }
        public void updateIndexPlus()
        {
            // At the last chapter the call returns without changing or storing anything; with 10
            // chapters, chapter 10 stays 10.
            if (currChapter >= ReaderViewModel.Instance.totalChapter())
                return;
            currChapter++;
                OfflineModel.Instance.curEPubChapter = currChapter;
        }

        public void updateIndexMinus()
        {
            // Chapter 1 stays 1; the store below runs in both cases.
            if (currChapter ==  1)
                currChapter = 1;
            else
                currChapter--;
                OfflineModel.Instance.curEPubChapter = currChapter;
        }
        public void gotoLastPage()
        {
            Console.WriteLine(currChapter+" gotoLastPage "+(ReaderViewModel.Instance.totalChapter()-1));
            // The target here is totalChapter, the same limit used by
            // updateIndexPlus.
            if (currChapter >= ReaderViewModel.Instance.totalChapter())
                return;
            currChapter = ReaderViewModel.Instance.totalChapter();
                OfflineModel.Instance.curEPubChapter = currChapter;
        }

        internal void gotoFirstPage()
        {
            // The stored chapter is set to 1 even when currChapter is already 1 and the method
            // returns early.
            OfflineModel.Instance.curEPubChapter = 1;
            if (currChapter == 1)
                return;
            currChapter = 1;
        }

        internal void gotoPage(int val)
        {
            // Zero or negative values become 1; no upper bound is checked, and curEPubChapter is
            // not updated.
            if (val > 0)
                currChapter = val;
            else
                currChapter = 1;
        }

        internal void navigateToPage(string val)
        {

            int len = EPUBModel.Instance.Spine.Count;
            // The first spine item whose rawSource contains val wins and becomes chapter i + 1;
            // with no match currChapter stays as it was. An empty val matches the first item,
            // since IndexOf of an empty string returns 0.
            for (int i = 0; i < len; i++)
            {
                if (EPUBModel.Instance.Spine.ElementAt(i).Value.rawSource.IndexOf(val) != -1)
                {
                    currChapter = i + 1;
                    Console.WriteLine(OfflineModel.Instance.curEPubChapter);
                    OfflineModel.Instance.curEPubChapter = currChapter;
                    Console.WriteLine(OfflineModel.Instance.curEPubChapter);
                    Console.WriteLine(val + " NavigateTopage IF :: " + EPUBModel.Instance.Spine.ElementAt(i).Value.rawSource);
                    return;
                }
            }
            return;
        }
    }
}

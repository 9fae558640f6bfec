/*
 * Holds EPUB reader state in one process-wide EPUBModel reached through Instance, which is created
 * on first access and then shared by every caller. Values set by one part of the program stay
 * visible to all others until they are overwritten. DictChapters, HtmlImages, Spine, tocList,
 * EpubThumbListColl and fixlayoutCurrentPageArray start null and must be assigned before use.
 * HtmlImage and FixlayoutThumb are plain records.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WinOfflineReader.Epub;

namespace WinOfflineReader.Model
{
    class EPUBModel
    {
        public string Version = "2.0";
        public Dictionary<string, string> DictChapters { get; set; }
        public bool IsToc = false;
        public bool IsTocFormatted = true;
        public string tocType = "";
        public bool tocAdvButtonClick = false;
     
        public string rootDirectory = "";
        public List<NavPoint> tocList;
        public string tocPath = "";
        public Dictionary<int, string> parsedTOC = new Dictionary<int, string>();
        public string Title = string.Empty;
        public ObservableCollection<HtmlImage> HtmlImages { get; set; }
        public Dictionary<int, OPFItem> Spine;
        public string ePubPopOutState = "";

        public ObservableCollection<AdvMediaPoint> enhAssestsList = new ObservableCollection<AdvMediaPoint>();
        public ObservableCollection<AdvMediaPoint> enhAssestsCurrent = new ObservableCollection<AdvMediaPoint>();

        public string ePubAdvTabName = "";

        public bool isFixLayout = false;
        public ObservableCollection<FixlayoutThumb> EpubThumbListColl { get; set; }
        public int selectedThumbIndex;
        public string[] fixlayoutCurrentPageArray;
        public bool isAudisee = false;
        public bool isThumbLoaded = false;
        public string currentPage = "";

        public int epubZoomValue { get; set; }

        /// <summary>
        /// The instance is private and is only assigned while it is null, so it is never replaced.
        /// Its values, including parsedTOC entries, persist between uses unless callers overwrite
        /// them.
        /// </summary>
        private static EPUBModel instance;
        public static EPUBModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EPUBModel();
                }
                return instance;
            }
        }
    }
    class HtmlImage
    {
        public int ChapterNo { get; set; }
        public System.IO.MemoryStream ImageHtml { get; set; }
        public string ReferencePath { get; set; }
    }
    class FixlayoutThumb
    {
        public string LeftPage { get; set; }
        public string RightPage { get; set; }
        public int LeftNum { get; set; }
        public int RightNum { get; set; }
        public string LeftImgPath { get; set; }
        public string RightImgPath { get; set; }
    }
}

// Stand-in for PDFTron PDFNet (pdftron.PDF.PDFViewWPF, the WPF viewer control): only the members
// WinOfflineReader calls. It draws nothing: it holds the document, the current page, the zoom,
// the rotation, the layout modes and a text selection, and raises its events when they change.
using System.Windows.Controls;
using System.Windows.Media;
using pdftron.Common;
using pdftron.SDF;

namespace pdftron.PDF
{
    public class PDFViewWPF : Control
    {
        public enum PagePresentationMode
        {
            e_single_page,
            e_single_continuous,
            e_facing,
            e_facing_continuous,
            e_facing_cover,
            e_facing_continuous_cover
        }

        public enum PageViewMode
        {
            e_fit_page,
            e_fit_width
        }

        /// <summary>
        /// Selected text on one page. The stand-in extracts no text, so the text is empty; a
        /// selection made with Select on a single page covers its rectangle with one quad.
        /// </summary>
        public class Selection
        {
            private readonly int page_num;
            private readonly double[] quads;

            internal Selection(int page_num, double[] quads)
            {
                this.page_num = page_num;
                this.quads = quads;
            }

            public string GetAsUnicode()
            {
                return "";
            }

            /// <summary>
            /// Eight numbers per quad: the x and y of its four corners.
            /// </summary>
            public double[] GetQuads()
            {
                return quads;
            }

            public int GetPageNum()
            {
                return page_num;
            }

            public void Dispose()
            {
            }
        }

        public delegate void OnSetDocHandler(PDFViewWPF viewer);
        public delegate void FindTextHandler(PDFViewWPF viewer, bool found, Selection selection);
        public delegate void LayoutChangedHandler(PDFViewWPF viewer);
        public delegate void CurrentScrollChangedHandler(PDFViewWPF viewer, ScrollChangedEventArgs e);
        public delegate void CurrentZoomChangedHandler(PDFViewWPF viewer);
        public delegate void CurrentPageNumberChangedHandler(PDFViewWPF viewer, int currentPage, int totalPages);

        public event OnSetDocHandler OnSetDoc;
        public event FindTextHandler FindTextFinished;
        public event LayoutChangedHandler LayoutChanged;
        public event CurrentScrollChangedHandler CurrentScrollChanged;
        public event CurrentZoomChangedHandler CurrentZoomChanged;
        public event CurrentPageNumberChangedHandler CurrentPageNumberChanged;

        private PDFDoc doc;
        private int current_page;
        private double zoom = 1;
        private Page.Rotate rotation = Page.Rotate.e_0;
        private PagePresentationMode presentation_mode = PagePresentationMode.e_single_continuous;
        private PageViewMode view_mode = PageViewMode.e_fit_width;
        private readonly Canvas canvas = new Canvas();

        // The selection: its first and last page and, for a single page, its rectangle.
        private int selection_begin = -1;
        private int selection_end = -1;
        private double[] selection_quads = new double[0];

        public double PixelsPerUnitWidth { get; set; } = 1;

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Auto;

        /// <summary>
        /// Setting it turns to that page, as SetCurrentPage does.
        /// </summary>
        public int CurrentPageNumber
        {
            get { return current_page; }
            set { SetCurrentPage(value); }
        }

        public PDFDoc CurrentDocument
        {
            get { return doc; }
        }

        // Rendering settings: the stand-in renders nothing, so they change nothing.
        public void SetRenderedContentCacheSize(long max_memory_mb)
        {
        }

        public void SetAntiAliasing(bool anti_alias)
        {
        }

        public void SetPathHinting(bool path_hinting)
        {
        }

        public void SetThinLineAdjustment(bool pixel_grid_fit, bool stroke_adjust)
        {
        }

        public void SetProgressiveRendering(bool progressive)
        {
        }

        public void SetPageBorderVisibility(bool border_visible)
        {
        }

        public void SetBackgroundColor(Color color)
        {
        }

        public void SetUrlExtraction(bool enabled)
        {
        }

        public void SetRasterizerType(PDFRasterizer.Type type)
        {
        }

        public void SetImageSmoothing(bool smoothing_enabled)
        {
        }

        public void Update()
        {
        }

        public void UpdatePageLayout()
        {
        }

        /// <summary>
        /// Shows the document from its first page. Only OnSetDoc is raised; the page events come
        /// with later page changes.
        /// </summary>
        public void SetDoc(PDFDoc doc)
        {
            this.doc = doc;
            current_page = doc.GetPageCount() > 0 ? 1 : 0;
            ClearSelection();
            OnSetDoc?.Invoke(this);
        }

        public PDFDoc GetDoc()
        {
            return doc;
        }

        public void CloseDoc()
        {
            doc = null;
            current_page = 0;
            ClearSelection();
        }

        public void Dispose()
        {
            CloseDoc();
        }

        /// <summary>
        /// No document can be opened from a URL: the stand-in has no network access.
        /// </summary>
        public void OpenURLAsync(string url, string cache_file, string password)
        {
            throw new PDFNetException("Opening a document from a URL is not supported: " + url);
        }

        public void DocLock(bool cancel_threads)
        {
            doc?.Lock();
        }

        public void DocUnlock()
        {
            doc?.Unlock();
        }

        public int GetPageCount()
        {
            return doc == null ? 0 : doc.GetPageCount();
        }

        public int GetCurrentPage()
        {
            return current_page;
        }

        /// <summary>
        /// False, and no change, for a page number outside the document.
        /// </summary>
        public bool SetCurrentPage(int page_num)
        {
            if (page_num < 1 || page_num > GetPageCount())
                return false;
            ChangePage(page_num);
            return true;
        }

        public bool GotoFirstPage()
        {
            return SetCurrentPage(1);
        }

        public bool GotoPreviousPage()
        {
            return SetCurrentPage(current_page - 1);
        }

        public bool GotoNextPage()
        {
            return SetCurrentPage(current_page + 1);
        }

        public bool GotoLastPage()
        {
            return SetCurrentPage(GetPageCount());
        }

        private void ChangePage(int page_num)
        {
            if (page_num == current_page)
                return;
            current_page = page_num;
            CurrentPageNumberChanged?.Invoke(this, current_page, GetPageCount());
        }

        public double GetZoom()
        {
            return zoom;
        }

        public bool SetZoom(double zoom)
        {
            if (zoom <= 0)
                return false;
            if (zoom != this.zoom)
            {
                this.zoom = zoom;
                CurrentZoomChanged?.Invoke(this);
            }
            return true;
        }

        public PagePresentationMode GetPagePresentationMode()
        {
            return presentation_mode;
        }

        public void SetPagePresentationMode(PagePresentationMode mode)
        {
            if (mode == presentation_mode)
                return;
            presentation_mode = mode;
            LayoutChanged?.Invoke(this);
        }

        public PageViewMode GetPageViewMode()
        {
            return view_mode;
        }

        public void SetPageViewMode(PageViewMode mode)
        {
            if (mode == view_mode)
                return;
            view_mode = mode;
            LayoutChanged?.Invoke(this);
        }

        public Page.Rotate GetRotation()
        {
            return rotation;
        }

        public void RotateClockwise()
        {
            rotation = (Page.Rotate)(((int)rotation + 1) % 4);
            LayoutChanged?.Invoke(this);
        }

        public void RotateCounterClockwise()
        {
            rotation = (Page.Rotate)(((int)rotation + 3) % 4);
            LayoutChanged?.Invoke(this);
        }

        /// <summary>
        /// A GoTo action turns to its destination page; other actions do nothing here.
        /// </summary>
        public void ExecuteAction(Action action)
        {
            if (action.IsValid() && action.GetType() == Action.Type.e_GoTo && action.GetDest().IsValid())
                SetCurrentPage(action.GetDest().GetPage().GetIndex());
        }

        /// <summary>
        /// Pages are not laid out, so no annotation is found under a point.
        /// </summary>
        public Obj GetAnnotationAt(double x, double y)
        {
            return null;
        }

        /// <summary>
        /// Pages are not laid out, so every point is taken to be on the current page.
        /// </summary>
        public int GetPageNumberFromScreenPt(double x, double y)
        {
            return current_page;
        }

        /// <summary>
        /// Pages are not laid out, so page and screen coordinates are the same.
        /// </summary>
        public void ConvPagePtToScreenPt(ref double x, ref double y, int page_num)
        {
        }

        public Canvas GetCanvas()
        {
            return canvas;
        }

        public double GetHScrollPos()
        {
            return 0;
        }

        public double GetVScrollPos()
        {
            return 0;
        }

        public double GetViewWidth()
        {
            return ActualWidth;
        }

        /// <summary>
        /// Selects from (x1, y1) on page_num1 to (x2, y2) on page_num2. False if either page is not
        /// in the document.
        /// </summary>
        public bool Select(double x1, double y1, int page_num1, double x2, double y2, int page_num2)
        {
            ClearSelection();
            if (page_num1 < 1 || page_num2 < page_num1 || page_num2 > GetPageCount())
                return false;
            selection_begin = page_num1;
            selection_end = page_num2;
            if (page_num1 == page_num2)
                selection_quads = new double[] { x1, y1, x2, y1, x2, y2, x1, y2 };
            return true;
        }

        /// <summary>
        /// Selects the places a search match covers. The stand-in's search finds nothing, so
        /// Highlights hold no places: the selection is cleared and false returned.
        /// </summary>
        public bool Select(Highlights highlights)
        {
            ClearSelection();
            return false;
        }

        public bool HasSelectionOnPage(int page_num)
        {
            return selection_begin != -1 && page_num >= selection_begin && page_num <= selection_end;
        }

        public Selection GetSelection(int page_num)
        {
            if (HasSelectionOnPage(page_num) && selection_begin == selection_end)
                return new Selection(page_num, (double[])selection_quads.Clone());
            return new Selection(page_num, new double[0]);
        }

        public int GetSelectionBeginPage()
        {
            return selection_begin;
        }

        public int GetSelectionEndPage()
        {
            return selection_end;
        }

        public void ClearSelection()
        {
            selection_begin = -1;
            selection_end = -1;
            selection_quads = new double[0];
        }

        /// <summary>
        /// No text is extracted, so the search always finishes without a match.
        /// </summary>
        public void FindText(string str, bool match_case, bool match_whole_word, bool search_up, bool reg_exp)
        {
            FindTextFinished?.Invoke(this, false, null);
        }
    }
}

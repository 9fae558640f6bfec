/*
 * Counts the pages of each ePub chapter offscreen by loading the chapters one at a time into a
 * hidden Gecko browser placed in the reader's grid, measuring how many browser widths each
 * chapter's content spans, and reporting the list through a static completion event. Calculate
 * loads chapter 0, DocumentCompleted injects the reader scripts and starts a zero-interval timer,
 * and each timer tick measures the loaded chapter and then loads the next one, starts over, or
 * finishes. IsBusy, ErrorOccured and both events are static, so every instance shares them.
 * StopCalculation runs on finish, on error and on a back-to-shelf request; it disposes the
 * instance and, on the first dispose, empties the completion event.
 */
using Gecko;
using Gecko.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.View;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Used for ePub page numbering in offline.
    /// </summary>
   public class PageInfo:IDisposable
    {
       #region ivariable
       /// <summary>
       /// Base folder passed to LoadHtml with every chapter; taken from the view.
       /// </summary>
       private string rootDirPath;
       /// <summary>
       /// Index of the chapter being measured; the tick advances it, and a restart or Dispose sets
       /// it back to 0.
       /// </summary>
       private int chaptNo = 0;
        /// <summary>
        /// One page count per measured chapter, in chapter order; its sum becomes MaxPage and the
        /// list itself is handed to handlers as ListOfChapter.
        /// </summary>
        private List<int> internalEpubPageList;
        /// <summary>
        /// Started from DocumentCompleted and stopped at the start of each tick, so it fires once
        /// per loaded chapter.
        /// </summary>
        private DispatcherTimer timerForPageCal = null;
        /// <summary>
        /// Hidden measuring browser, separate from the visible one and given the visible one's size
        /// so that widths match.
        /// </summary>
        private GeckoWebBrowser WebBrowserTemp = null;
        private EpubSPView epubSpView = null;
        private WindowsFormsHost winHostTemp = null;
        private string imageDirectory=string.Empty;
        #endregion

        #region  Constructor.
        public PageInfo(EpubSPView _epubSpView)
        {
            Initialize(_epubSpView);
        }
       #endregion

        #region public property
        /// <summary>
        /// Set by Dispose; once it is true, Calculate returns at once. The public setter lets
        /// callers change it directly.
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
            set { disposed=value; }
        }
           #region Event and Delegate for PageCalculation IsCalulating Changed.
        public delegate void IsBusyChanged(bool isBusy);
        /// <summary>
        /// Raised only when IsBusy actually changes, with the new value.
        /// </summary>
        public static event IsBusyChanged OnBusyChanged;
        private static bool isBusy;
        public static bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    if (OnBusyChanged != null) OnBusyChanged(value);
                }
            }
        }
               #endregion

        
        /// <summary>
        /// This flag is used to indicate that error was occured while final calculation in after 
        /// callback fucntion tick event.
        /// </summary>
        public static bool ErrorOccured { get; set; }

            #region Event and Delegate for after PageCalculate is finished
        /// <summary>
        /// Raised once per calculation, on success or failure. Dispose(true) sets it to null at the
        /// end of every run, so handlers have to be attached again before each new calculation.
        /// </summary>
        public delegate void CalcualteCompleted(PageCalculateEventArgs e);
        public static event CalcualteCompleted CalcualteCompletedEvent;

       #endregion

        #endregion
       #region public Methods

        /// <summary>
        /// Builds the hidden browser, places its host in gridWeb at index 1 ahead of the existing
        /// host, resets the shared flags and reads the layout settings. The view constructor calls
        /// it, and it must run before Calculate.
        /// </summary>
        public void Initialize(EpubSPView _epubSpView)
       {
            
            epubSpView = _epubSpView;
            rootDirPath = epubSpView.rootDirPath;
            winHostTemp = new WindowsFormsHost();
            WebBrowserTemp=new GeckoWebBrowser();
            // This is a process-wide Gecko user preference, so it also applies to the visible
            // reader browser.
            Gecko.GeckoPreferences.User["dom.max_script_run_time"] = 50;
            // Copying the visible browser's size makes the hidden layout break into the same page
            // width that the reader shows.
            Width = epubSpView.browser.Width;
            Height = epubSpView.browser.Height;
          
            WebBrowserTemp.Width = Width;
            WebBrowserTemp.Height =Height;
            Console.WriteLine("Initial Width " + Width.ToString());
            winHostTemp.Child=WebBrowserTemp;
            double width = winHostTemp.Width;
            // With fewer than three children, the existing host at index 1 is taken out and added
            // again after the new host, so [A, H] becomes [A, T, H]. The grid needs at least two
            // children here.
            if (epubSpView.gridWeb.Children.Count <3)
            {              
                    WindowsFormsHost winOld = (WindowsFormsHost)epubSpView.gridWeb.Children[1];
                    epubSpView.gridWeb.Children.RemoveAt(1);
                    epubSpView.gridWeb.Children.Add(winHostTemp);
                    epubSpView.gridWeb.Children.Add(winOld);
               
            }
            else
            {
                // With three or more children, index 1 is taken to be an earlier hidden host and
                // is removed, while the host at index 2 is moved behind the new one: [A, T0, H]
                // becomes [A, T, H].
                WindowsFormsHost winOld = (WindowsFormsHost)epubSpView.gridWeb.Children[2];
                epubSpView.gridWeb.Children.RemoveAt(2);
                epubSpView.gridWeb.Children.RemoveAt(1);
                epubSpView.gridWeb.Children.Add(winHostTemp);
                epubSpView.gridWeb.Children.Add(winOld);
                

            }
                        
            //initialise variables
            disposed = false;
            // Both flags are static, so a new instance resets them for every listener; IsBusy
            // going from false to true raises OnBusyChanged.
            ErrorOccured = false;
            IsBusy = true;

            //ePub font parameters
            zoomindex = OfflineModel.Instance.ePubZoomIndex;
            // Falls back to Gandhi Serif when no font has been chosen.
            font = ReaderViewModel.Instance.font == null ? "Gandhi Serif" : ReaderViewModel.Instance.font;
            margin = OfflineModel.Instance.epubMargin;
            internalEpubPageList = new List<int>();
            internalEpubPageList.Clear();
            //Initialize internal timer for paging calculation
            timerForPageCal = new DispatcherTimer();
            // With a zero interval the tick runs on a later dispatcher pass after Start, so it
            // always runs after the DocumentCompleted handler has returned.
            timerForPageCal.Interval = new TimeSpan(0, 0, 0, 0, 0);
            timerForPageCal.Tick += new EventHandler(TimerForPageCal_Tick);
            //Hook DocuementCompleted event to trigger Colulation finished events...
            WebBrowserTemp.DocumentCompleted += new EventHandler<GeckoDocumentCompletedEventArgs>(WebBrowserTemp_DocumentCompleted);
       }
       /// <summary>
       /// Start the operation by Loading 1st html file, so that
       /// HTML document will load all the rest of HTML chapters file one by one...
       /// </summary>
       public void Calculate()
       {
           // The main window size is read when the run starts and reported at the end, next to the
           // grid size measured at that point.
           appWidth=System.Windows.Application.Current.MainWindow.ActualWidth;
           appHeight=System.Windows.Application.Current.MainWindow.ActualHeight;

            // A disposed instance has no browser, so the method returns before using it.
            if (disposed) return;
            // Chapter 0's images are written to disk before its HTML loads, and the rest of the
            // chain continues from DocumentCompleted. ElementAt(0) throws if DictChapters is
            // empty.
            CopyImages(0);
            WebBrowserTemp.LoadHtml(EPUBModel.Instance.DictChapters.ElementAt(0).Value, rootDirPath);

       }

       /// <summary>
       /// Stop the calculation if it's already running..
       /// </summary>
      public void StopCalculation()
       {
            // This can run more than once, for example from a back-to-shelf request in both
            // handlers. The null check covers later calls, because Dispose has already cleared the
            // timer by then.
            if (timerForPageCal != null) timerForPageCal.Stop();
            IsBusy = false;
            Dispose();
       }


       #endregion

       #region Event Handlers

       /// <summary>
       /// Called when HTML document finish loading
       /// </summary>
       private void WebBrowserTemp_DocumentCompleted(object sender, GeckoDocumentCompletedEventArgs e)
       {
           // The flag is checked on every load, so leaving for the shelf ends the chain instead of
           // loading more chapters.
           if (OfflineModel.Instance.backtoshelfClicked)
           {
               StopCalculation();
           }
           else
           {
                // Hiding overflow keeps scrollbars off the page; the CssText is replaced again
                // further down with the chosen font added.
                WebBrowserTemp.Document.Body.Style.CssText = "overflow: hidden;";
                // The three scripts are appended to the first head element and load as file URLs
                // from the js folder under the application base directory.
                GeckoHtmlElement geckoHtmlElement = ((GeckoDomDocument)WebBrowserTemp.Document).GetElementsByTagName("head")[0];
                GeckoElement _createpushStateScript = ((GeckoDomDocument)WebBrowserTemp.Document).CreateElement("script");
                // script
                _createpushStateScript.SetAttribute("type", "text/javascript");
                _createpushStateScript.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory.ToString() + "/js/epub_hilite.js");
                geckoHtmlElement.AppendChild(_createpushStateScript);

                GeckoElement createHilitorScript = ((GeckoDomDocument)WebBrowserTemp.Document).CreateElement("script");
                // script
                createHilitorScript.SetAttribute("type", "text/javascript");
                createHilitorScript.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory.ToString() + "/js/hilitor.js");
                geckoHtmlElement.AppendChild(createHilitorScript);

                GeckoElement createReaderScript = ((GeckoDomDocument)WebBrowserTemp.Document).CreateElement("script");
                // script
                createReaderScript.SetAttribute("type", "text/javascript");
                createReaderScript.SetAttribute("src", "file://" + AppDomain.CurrentDomain.BaseDirectory.ToString() + "/js/Reader.js");
                geckoHtmlElement.AppendChild(createReaderScript);
                (sender as GeckoWebBrowser).Document.Body.Style.CssText = "overflow: hidden; font-family:" + ReaderViewModel.Instance.font + "!important";
                //start timer to deal With the DocumentCompleted...
                timerForPageCal.Start();
           }
 
       }
        /// <summary>
        /// Measures the chapter that is loaded, then loads the next chapter, starts over, or
        /// reports the result.
        /// </summary>
        private void TimerForPageCal_Tick(object sender, EventArgs e)
        {
            if (OfflineModel.Instance.backtoshelfClicked)
            {
                StopCalculation();
            }
            else
            {
                // Stopped first so the tick cannot repeat while the next chapter loads;
                // DocumentCompleted starts it again.
                timerForPageCal.Stop();
                try
                {
                    /************ : To Calculate Pages :*************/
                    int fontsize = 100 + OfflineModel.Instance.ePubZoomIndex * 10;
                    double step = 80 + ((fontsize - 80) / 3);
                    //Step2:                        
                    GeckoElement docElement = ((GeckoDomDocument)WebBrowserTemp.Document).DocumentElement;
                    try
                    {
                        // Inside an AutoJSContext for the hidden window, this adds a transparent
                        // marker div with id firstElem to the active element: it is 1px wide, as
                        // tall as the browser, and positioned absolutely at the top-left.
                        using (new AutoJSContext(WebBrowserTemp.Window))
                        {
                            int width = WebBrowserTemp.Width;                           
                            GeckoHtmlElement _createOneDiv = (GeckoHtmlElement)((GeckoDomDocument)WebBrowserTemp.Document).CreateElement("div");
                            _createOneDiv.SetAttribute("Style", "background-color:transparent;background-repeat: repeat-y;width:1px; height:"+ WebBrowserTemp.Height.ToString()+"px; position:absolute;left:0px;top:0px");
                            _createOneDiv.Id = "firstElem";
                            ((GeckoHtmlElement)WebBrowserTemp.Document.ActiveElement).AppendChild(_createOneDiv);
                            // A successful insert clears the retry count before the next chapter.
                            errorCount = 0;
                        }
                    }
                    catch (Exception exne)
                    {
                        Console.WriteLine("Message :-116-: " + exne.ToString());
                        // The counter allows one reload per failure. The first failure sets it to
                        // 1 and reloads the same chapter. If that reload fails again it reaches 2,
                        // goes back to 0, and the chapter is measured without the marker.
                        errorCount++;
                        if (errorCount < 2)
                        {
                            CopyImages(chaptNo);
                            WebBrowserTemp.LoadHtml(EPUBModel.Instance.DictChapters.ElementAt(chaptNo).Value, rootDirPath);
                            return;
                        }
                        else
                            errorCount = 0;
                    }
                    // Pages are whole browser widths of horizontal scroll: a scrollWidth of 2500
                    // with a width of 800 gives Ceiling(3.125) = 4. A zero width gives 0 instead
                    // of dividing by it.
                    int maxPage = 0;
                    if (WebBrowserTemp.Width == 0)
                    {
                        maxPage = 0;
                    }
                    else
                       maxPage = System.Convert.ToInt32(Math.Ceiling(Convert.ToDouble(docElement.ScrollWidth) / Convert.ToDouble(WebBrowserTemp.Width)));
                    //Step3: If any more chapter to loop then set font and navigate or rasie event to say we are done!
                    internalEpubPageList.Add(Convert.ToInt32(maxPage));
                    // The next chapter is taken by position from DictChapters with ElementAt.
                    chaptNo++;
                    if (EPUBModel.Instance.DictChapters.Count > chaptNo)
                    {
                        CopyImages(chaptNo);
                        WebBrowserTemp.LoadHtml(EPUBModel.Instance.DictChapters.ElementAt(chaptNo).Value, rootDirPath);
                    }
                    else if (internalEpubPageList.Sum() < EPUBModel.Instance.DictChapters.Count)
                    {
                        // Fewer pages in total than chapters means some chapter measured 0; for
                        // example, [1, 0, 1] over three chapters sums to 2. The list is then
                        // cleared and every chapter is measured again from chapter 0.
                        chaptNo = 0;
                        internalEpubPageList.Clear();
                        CopyImages(chaptNo);
                        WebBrowserTemp.LoadHtml(EPUBModel.Instance.DictChapters.ElementAt(chaptNo).Value, rootDirPath);
                    }
                    else if (internalEpubPageList.Count == EPUBModel.Instance.DictChapters.Count)
                    {
                        //Step4: Notify user by an By event we have a final page count...
                        if (CalcualteCompletedEvent != null)
                        {
                            // The event is raised only when something is attached; either way
                            // StopCalculation follows, which sets IsBusy to false and empties the
                            // event.
                            IsBusy = false;
                            // ListOfChapter is the same list object as the field; Dispose only
                            // drops this instance's reference to it, so handlers keep the counts.
                            CalcualteCompletedEvent((new PageCalculateEventArgs()
                            {
                                ZoomIndex = OfflineModel.Instance.ePubZoomIndex,
                                Margin = OfflineModel.Instance.epubMargin,
                                AppHeight = appHeight,
                                AppWidth = appWidth,
                                BrowserWidth = epubSpView.gridWeb.ActualWidth,
                                BrowserHeight = epubSpView.gridWeb.ActualHeight,
                                Font = ReaderViewModel.Instance.font,
                                IsErrorOccured=false,
                                IsBusy=false,
                                MaxChapter = internalEpubPageList.Count,
                                MaxPage = internalEpubPageList.Sum(),
                                ListOfChapter = internalEpubPageList
                            }));
                        }
                        // Releases the hidden browser and empties the completion event after the
                        // handlers have run.
                        StopCalculation();
                    }
                }
                catch (Exception exception)
                {
                    // The handler and view are taken before StopCalculation disposes them, so a
                    // handler that starts a new calculation is not stopped again here.
                    CalcualteCompleted completed = CalcualteCompletedEvent;
                    EpubSPView view = epubSpView;
                    StopCalculation();
                    // Set only after StopCalculation, because Dispose(true) resets it to false.
                    ErrorOccured = true;
                    if (completed != null)
                    {
                        IsBusy = false;
                        // On failure the args carry the page list already stored in OfflineModel,
                        // not this run's partial counts, and IsErrorOccured is true.
                        completed((new PageCalculateEventArgs()
                        {
                            ZoomIndex = OfflineModel.Instance.ePubZoomIndex,
                            Margin = OfflineModel.Instance.epubMargin,
                            AppHeight = appHeight,
                            AppWidth = appWidth,
                            BrowserWidth = view.gridWeb.ActualWidth,
                            BrowserHeight = view.gridWeb.ActualHeight,
                            Font = ReaderViewModel.Instance.font,
                            IsErrorOccured=true,
                            IsBusy=false,
                            MaxChapter = OfflineModel.Instance.epubPageList.Count,
                            MaxPage = OfflineModel.Instance.epubPageList.Sum(),
                            ListOfChapter = OfflineModel.Instance.epubPageList
                        }));
                    }
                }
            }
        }
       #endregion

       #region private methods
        /// <summary>
        /// This method extracts all the images based on the chapter number from the EPUB model to the disk...
        /// </summary>
        /// <param name="ch">Chapter number</param>
           private void CopyImages(int ch)
           {
               
               // Picks the images tagged with chapter ch; a chapter with none writes nothing.
               IEnumerable<HtmlImage> imgList = from x in EPUBModel.Instance.HtmlImages where x.ChapterNo == ch select x;
               if (imgList.Count() == 0) return;
               // Only the first image's folder is created, so every image of the chapter is
               // expected to be under that same folder.
               imageDirectory = Path.GetDirectoryName(imgList.ElementAt(0).ReferencePath);
               if (!Directory.Exists(imageDirectory)) Directory.CreateDirectory(imageDirectory);
               foreach (HtmlImage hImg in imgList)
               {
                   // Each image's ImageHtml bytes are written one at a time to its ReferencePath.
                   using (FileStream fs = System.IO.File.OpenWrite(hImg.ReferencePath))
                   {
                       foreach (byte bt in (hImg.ImageHtml.ToArray()))
                       {
                           fs.WriteByte(bt);
                       }
                   }
               }
           }

       #endregion

       # region private property
        private int zoomindex = 0;
        private string font = "";
        private int margin = 0;
        /// <summary>
        /// Hidden browser size, copied from the visible browser in Initialize.
        /// </summary>
        private int Width = 0;
        private int Height = 0;
        private double appWidth = 0;
        private double appHeight = 0;
        /// <summary>
        /// Consecutive marker failures, counted for the one-reload retry in the tick.
        /// </summary>
        private int errorCount = 0;
        bool disposed = false; // to detect redundant calls
       #endregion

        #region Implement IDisposable
        /// <summary>
        /// Win32 CloseHandle, which Dispose calls on the stored handle.
        /// </summary>
        [DllImport("Kernel32", CharSet = CharSet.Auto)]
        private static extern bool CloseHandle(IntPtr handle);
        /// <summary>
        /// This constructor only stores a handle and does not call Initialize, so no browser or
        /// timer exists and Calculate must not be called on such an instance.
        /// </summary>
        public PageInfo(IntPtr handle)
        {
            this.handle = handle;
        }
        /// <summary>
        /// Stays IntPtr.Zero for instances built from the view constructor.
        /// </summary>
        private IntPtr handle;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed objects are released only when disposing is true and gridWeb still has exactly
        /// three children; in that case index 1 is treated as the hidden host. Fields are nulled in
        /// both paths, and the disposed flag stops a second run.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (epubSpView != null && epubSpView.gridWeb.Children.Count == 3)
                    {
                        WebBrowserTemp.Dispose();
                        timerForPageCal.Stop();
                       ((System.Windows.Forms.Integration.WindowsFormsHost)epubSpView.gridWeb.Children[1]).Dispose();
                    }
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                // Static state is reset only on an explicit Dispose, never from the finalizer.
                if (disposing) ErrorOccured = false;
                rootDirPath = null;
                chaptNo = 0;
                internalEpubPageList = null;
                timerForPageCal = null;
                imageDirectory = null;
                WebBrowserTemp = null;
                epubSpView = null;
                winHostTemp = null;
                if (disposing) CalcualteCompletedEvent = null;

                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer runs Dispose(false), which closes the handle and clears the fields but
        /// leaves the browser, the timer and the static state alone.
        /// </summary>
        ~PageInfo()
        {
            Dispose(false);
        }
        #endregion
    }
}

/*
 * Renders a web page into a small thumbnail image file. Create stores the URL and output path in
 * static fields, then runs the work on a new single-threaded-apartment thread and waits for it,
 * since the WinForms WebBrowser needs an STA thread. That thread loads the page and chooses a
 * capture size from the page's scroll sizes, falling back to defaults or to the first size ever
 * measured. It draws the document into a bitmap through the COM IViewObject interface and scales
 * the bitmap so its longer side is 90 pixels. Errors are printed and swallowed.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace WinOfflineReader.Utils
{
    class PageSnapshot
    {
        #region APIs

        /// <summary>
        /// COM IViewObject declaration. The methods must stay in this order, because interop calls
        /// them by vtable slot.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("0000010d-0000-0000-C000-000000000046")]
        private interface IViewObject
        {
            [PreserveSig]
            int Draw([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect,
                int lindex, IntPtr pvAspect, [In] IntPtr ptd, IntPtr hdcTargetDev,
                IntPtr hdcDraw, [In] Rectangle lprcBounds,
                [In] IntPtr lprcWBounds, IntPtr pfnContinue,
                [In] int dwContinue);

            [PreserveSig]
            int GetColorSet([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect,
                int lindex, IntPtr pvAspect, [In] IntPtr ptd, IntPtr hicTargetDev,
                [Out] IntPtr ppColorSet);

            [PreserveSig]
            int Freeze([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect,
                int lindex, IntPtr pvAspect, [Out] IntPtr pdwFreeze);

            [PreserveSig]
            int Unfreeze([In, MarshalAs(UnmanagedType.U4)] int dwFreeze);

            void SetAdvise([In, MarshalAs(UnmanagedType.U4)] int aspects,
                [In, MarshalAs(UnmanagedType.U4)] int advf,
                [In, MarshalAs(UnmanagedType.Interface)]IntPtr pAdvSink);

            void GetAdvise([In, Out, MarshalAs(UnmanagedType.LPArray)] int[] paspects,
                [In, Out, MarshalAs(UnmanagedType.LPArray)] int[] advf,
                [In, Out, MarshalAs(UnmanagedType.LPArray)] IntPtr[] pAdvSink);
        }

        #endregion

        static string pageUrl = "";
        static string pageOutput = "";
        /// <summary>
        /// The first width and height ever measured; they stay for the life of the process and
        /// serve as fallbacks for later captures.
        /// </summary>
        static int prevWidth = 0;
        static int prevHeigth = 0;
        /// <summary>
        /// Returns only after the capture thread has ended, so the file is written, or the attempt
        /// has failed, by the time it returns.
        /// </summary>
        public static void Create(string url, string outputUrl, int thumbSize, string thumbName)
        {
            pageUrl = url;
            pageOutput = outputUrl;
            Thread trd = new Thread(STAOparation);
            trd.SetApartmentState(ApartmentState.STA);
            trd.Start();
            trd.Join();
        }
        
        private static void STAOparation()
        {
            
            using (WebBrowser browser = new WebBrowser())
            {
                try
                {
                    browser.ScrollBarsEnabled = false;
                    browser.ScriptErrorsSuppressed = true;
                    browser.Navigate(pageUrl);
                    // Pumps messages until the page reports Complete, with no time limit.
                    while (browser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }
                    mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)browser.Document.DomDocument;
                    mshtml.IHTMLDocument3 docEle = (mshtml.IHTMLDocument3)browser.Document.DomDocument;
                    mshtml.IHTMLElement2 bodyEle = (mshtml.IHTMLElement2)doc.body;
                    mshtml.IHTMLElement2 documentEle = (mshtml.IHTMLElement2)docEle.documentElement;
                    // Default capture size, used when no usable measurement replaces it.
                    int w = 1280;
                    int h = 720;
                    

                    if (bodyEle != null || documentEle!=null)
                    {
                        // When both scroll widths are under 1000 the larger one is used, otherwise
                        // the smaller; heights follow the same rule. For example, 900 and 950 give
                        // 950, while 1200 and 980 give 980.
                        if (bodyEle.scrollWidth < 1000 && documentEle.scrollWidth<1000)
                        {
                            w = Math.Max(bodyEle.scrollWidth, documentEle.scrollWidth);
                            if (prevWidth == 0) prevWidth = w;
                        }
                        else
                        {
                            w = Math.Min(bodyEle.scrollWidth, documentEle.scrollWidth);
                            if (prevWidth == 0) prevWidth = w;
                        }
                        if (documentEle.scrollHeight < 1000 && bodyEle.scrollHeight < 1000)
                        {
                            h = Math.Max(documentEle.scrollHeight, bodyEle.scrollHeight);
                            if (prevHeigth == 0) prevHeigth = h;
                        }
                        else
                        {
                            h = Math.Min(documentEle.scrollHeight, bodyEle.scrollHeight);
                            if (prevHeigth == 0) prevHeigth = h;
                        }                           
                        
                    }
                    else
                    {
                        // Reached only when both elements are null; the recorded first size then
                        // replaces the defaults.
                        if (w == 1280 && prevWidth != 0)
                        {
                            w = prevWidth;
                        }
                        if (h == 720 && prevHeigth != 0)
                        {
                            h = prevHeigth;
                        }  
                    }

                    // The test checks the recorded first height, not the current one: if h is 0 or
                    // the recorded height is under 400, h becomes the recorded height when that is
                    // over 400, and 720 otherwise. For example, if the first page is 300 high, 300
                    // is recorded, so that page and every later one are captured 720 high.
                    if (h == 0 || prevHeigth<400)
                    {
                        if (prevHeigth!=0 && prevHeigth > 400)
                        {
                            h = prevHeigth;
                        }
                        else
                        {
                            h = 720;
                        }
                        
                    }
                    // A width under 600 takes the recorded width if that is over 600, and 1280
                    // otherwise. For example, scroll widths 500 and 550 give 550; on a first call
                    // that is also the recorded width, so the capture is 1280 wide.
                    if (w == 0 || w < 600)
                    {
                        if (prevWidth!=0 && prevWidth>600)
                        {
                            w = prevWidth;
                        }
                        else
                        {
                            w = 1280;
                        }
                       
                    }
                    browser.Width = w;
                    browser.Height = h;
                    Bitmap bCapture = new Bitmap(browser.Width, browser.Height);
                    Graphics gfx = Graphics.FromImage(bCapture);
                    IntPtr hdc = gfx.GetHdc();
                    Rectangle prcBounds = new Rectangle(0, 0, browser.Width, browser.Height);
                    IViewObject ivo = (IViewObject)browser.Document.DomDocument;
                    // Draws the content aspect (1) of the whole object (-1) into the bitmap's
                    // device context over the browser bounds; the HDC is released before the
                    // bitmap is read.
                    ivo.Draw(1, -1, (IntPtr)0, (IntPtr)0, (IntPtr)0, hdc, prcBounds, (IntPtr)0, (IntPtr)0, 0);
                    gfx.ReleaseHdc(hdc);
                    Console.WriteLine(pageUrl + " ---- " + pageOutput);
                    float bCaptureH = bCapture.Height;
                    float bCaptureW = bCapture.Width;
                    int THUMB_H = 90;
                    int thumbH;
                    int thumbW;
                    // The longer side becomes 90 and the other keeps the ratio: 1280x720 gives
                    // 90x50, because 720/1280*90 = 50.625 is truncated.
                    if (bCaptureH > bCaptureW)
                    {
                        thumbH = THUMB_H;
                        thumbW = (int)(bCaptureW / bCaptureH * THUMB_H);
                    }
                    else
                    {
                        thumbW = THUMB_H;
                        thumbH = (int)(bCaptureH / bCaptureW * THUMB_H);
                    }
                    Bitmap bTmp = new Bitmap(thumbW, thumbH);
                    Graphics gfxSmall = Graphics.FromImage(bTmp);
                    gfxSmall.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gfxSmall.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    gfxSmall.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gfxSmall.DrawImage(bCapture, 0, 0, thumbW, thumbH);
                    // Nothing is written when the output path is blank.
                    if (!string.IsNullOrWhiteSpace(pageOutput))
                    {
                        bTmp.Save(pageOutput);
                    }
                }
                catch (Exception e) { Console.WriteLine("Exception :: "+ e.Message); /*Just Escape!!!*/ }
            }
        }
    }
}

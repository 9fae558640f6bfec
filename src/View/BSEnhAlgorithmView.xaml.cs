using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhAlgorithmView.xaml
    /// </summary>
    public partial class BSEnhAlgorithmView : UserControl
    {

        /// <summary>
        /// Builds the description browser once. It is wrapped in a WindowsFormsHost so the WinForms
        /// Gecko control can sit inside the WPF descHTML panel, and the host is made non-focusable.
        /// </summary>
        public BSEnhAlgorithmView()
        {
            InitializeComponent();
            DescHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            DescBrowser = new Gecko.GeckoWebBrowser();
            DescHost.Child = DescBrowser;
            DescHost.Focusable = false;
            descHTML.Children.Add(DescHost);
        }

        /// <summary>
        /// Scale factor for the image viewer. Each zoom button changes it by 0.1, and loadImage
        /// resets it to 1.0.
        /// </summary>
        private double Zoom = 1.0;

        private Gecko.GeckoWebBrowser DescBrowser { get; set; }

        private System.Windows.Forms.Integration.WindowsFormsHost DescHost { get; set; }

        /// <summary>
        /// Stays null until loadPage first runs, so showing images alone never creates this browser
        /// or its host.
        /// </summary>
        private Gecko.GeckoWebBrowser AlgorithmBrowser { get; set; }

        private System.Windows.Forms.Integration.WindowsFormsHost AlgorithmHost { get; set; }


        /// <summary>
        /// Last clicked link that had no '#'. A later fragment-only click is resolved against it.
        /// </summary>
        public string Currentpath = "";

        /// <summary>
        /// Element id taken from the fragment of the last clicked link. DOMContentLoaded scrolls to
        /// that element whenever this is non-empty.
        /// </summary>
        public string Pagelink = "";

        /// <summary>
        /// Folder of the page last loaded by loadPage. Relative link, script and image references
        /// are resolved against it.
        /// </summary>
        private string currentfileDirectoryName;

        /// <summary>
        /// Scales through LayoutTransform, so the surrounding scroller sees the enlarged size and
        /// its scrollbars follow. For example, Zoom 1.2 draws the image at 120% in both directions.
        /// </summary>
        private void ZoomChanged()
        {
            if (Algorithmviewer != null)
            {
                Algorithmviewer.LayoutTransform = new ScaleTransform(Zoom, Zoom);
            }
        }
        private void Zoomout_Button_Click(object sender, RoutedEventArgs e)
        {
            Zoom -= 0.1;
            ZoomChanged();
        }

        private void Zoomin_Button_Click(object sender, RoutedEventArgs e)
        {
            Zoom += 0.1;
            ZoomChanged();
        }
        public delegate void GotoChapterClickedEventAlgorithm(object sender, RoutedEventArgs e, String action);
        /// <summary>
        /// Raised with a chapter href when the go-to button is clicked; the host window forwards
        /// it.
        /// </summary>
        public event GotoChapterClickedEventAlgorithm GotoChapterEventAlgorithm;
        private void ancGotoClick(object sender, RoutedEventArgs e)
        {
            // Reads the Href of the single asset the host window placed at index 0; an empty
            // collection throws here.
            string strHref = EPUBModel.Instance.enhAssestsCurrent[0].Href.ToString();
            triggerEvent(strHref);
        }

        /// <summary>
        /// Raises GotoChapterEventAlgorithm with null sender and args. Any exception, including the
        /// one thrown when nothing is subscribed, is written to the console instead of propagating.
        /// </summary>
        private void triggerEvent(string link)
        {
            try
            {
                if (link != null)
                    GotoChapterEventAlgorithm(null, null, link);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        internal void initiate()
        {
            // Desc is inserted as raw markup, so any tags it contains are rendered by the browser.
            StringBuilder headWrite = new StringBuilder("<html><body><p>" + WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Desc + "</p></body></html>");
            DescBrowser.LoadHtml(headWrite.ToString(), WinOfflineReader.Model.EPUBModel.Instance.rootDirectory);

            // Chooses the renderer by extension: Src containing '.html' or '.xhtml' anywhere goes
            // to loadPage, and anything else is treated as an image file.
            if (WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Src.LastIndexOf(".html") != -1 || WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Src.LastIndexOf(".xhtml") != -1)
                loadPage(WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Src);
            else
                loadImage();

        }

        private void loadImage()
        {
            // Fits the scroller to the grid, keeping 200 pixels of height free for the controls
            // around it.
            AlgorithmScroller.Width = algorithmMainGrid.ActualWidth;
            AlgorithmScroller.Height = algorithmMainGrid.ActualHeight - 200;
            try
            {
                // The file URI is the temporary directory from
                // RandomDirectory.createRandomDirectory joined with Src. A bad path or a failed
                // load falls into the catch, which clears the viewer.
                Algorithmviewer.Source = new BitmapImage(new Uri((RandomDirectory.createRandomDirectory() + "\\" + WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Src)));
                Zoom = 1.0;
                ZoomChanged();
            }
            catch (Exception msgError)
            {
                Console.WriteLine("Message :-129-: " + msgError.ToString());
                Algorithmviewer.Source = null;
            }
            // Zoom controls appear only for images; loadPage collapses them.
            ancZoom.Visibility = Visibility.Visible;
        }

        private void loadPage(String href)
        {
            // The browser, its host and its handlers are set up only inside this block, so each
            // handler is attached once per browser instance.
            if (AlgorithmBrowser == null)
            {
                AlgorithmBrowser = new Gecko.GeckoWebBrowser();
                AlgorithmHost = new System.Windows.Forms.Integration.WindowsFormsHost();
                AlgorithmHost.Focusable = false;
                AlgorithmHost.Child = AlgorithmBrowser;
                AlgorithmBrowserGrid.Children.Add(AlgorithmHost);
                // Removing before adding keeps at most one DomClick subscription.
                this.AlgorithmBrowser.DomClick -= new System.EventHandler<Gecko.DomMouseEventArgs>(this.browser_DomClick);
                AlgorithmBrowser.DomClick += new System.EventHandler<Gecko.DomMouseEventArgs>(this.browser_DomClick);
                AlgorithmBrowser.DOMContentLoaded += new System.EventHandler<Gecko.DomEventArgs>(AlgorithmBrowser_DOMContentLoaded);
            }

            String rootlib = WinOfflineReader.Model.EPUBModel.Instance.rootDirectory;
            string strPath = rootlib + "/" + System.IO.Path.GetFileName(href);
            strPath = strPath.Replace("file:\\", "");

            // Decrypts the page into memory and reads it as UTF-8 text.
            MemoryStream memStream = SymetricDEncrypt.DecryptMemoryStream(strPath, true);
            string description = Encoding.UTF8.GetString(memStream.ToArray());

            // Collects image, link, script, audio and video tags. Only the link, image and script
            // matches are acted on below.
            MatchCollection mc = Regex.Matches(description, @"<img.*?>|<image.*?>|<link.*?>|<script.*?>|<audio.*?>|<video.*>",
                        RegexOptions.IgnoreCase);
            // Edits go into this copy, while mc keeps indexing the original text.
            StringBuilder head = new StringBuilder(description);

            currentfileDirectoryName = System.IO.Path.GetDirectoryName(strPath);
            for (int i = 0; i < mc.Count; i++)
            {
                if (mc[i].ToString().ToUpper().Contains("LINK"))
                {
                    string strLink = mc[i].ToString();
                    // Trims the match to its self-closing end so the attribute split below sees
                    // only this tag.
                    if (strLink.IndexOf("/>") > 0)
                    {
                        strLink = strLink.Substring(0, strLink.IndexOf("/>") + 2);
                    }
                    else if (strLink.IndexOf("</LINK>") > 0 || strLink.IndexOf("</link>") > 0)
                    {
                        strLink = strLink.Substring(0, strLink.IndexOf("</link>") + 7);
                    }

                    // Splits the tag on spaces and handles each token beginning with HREF. The
                    // value after '=' is taken from between the first and last quote, using a
                    // double quote if one exists and a single quote otherwise. For example,
                    // href="css/a.css"/> yields css/a.css.
                    string[] saImage = strLink.Split(new char[] { ' ' });
                    for (int j = 0; j < saImage.Length; j++)
                    {
                        if (saImage[j].ToString().ToUpper().StartsWith("HREF"))
                        {
                            string strTemp = saImage[j];
                            string[] saImage1 = strTemp.Split(new char[] { '=' });
                            strTemp = saImage1[1];
                            char quote = strTemp.IndexOf('"') >= 0 ? '"' : '\'';
                            int iFirstQP = strTemp.IndexOf(quote) + 1;
                            int iLastQP = strTemp.LastIndexOf(quote);
                            strTemp = strTemp.Substring(iFirstQP, iLastQP - iFirstQP);
                            // StringBuilder.Replace changes every occurrence of the value in the
                            // whole page, not only inside this tag.
                            head.Replace(strTemp, "file://" + Path.GetFullPath(Path.Combine(currentfileDirectoryName, strTemp)));
                        }
                    }
                }
                else if (mc[i].ToString().ToUpper().Contains("<IMG") || mc[i].ToString().ToUpper().Contains("<IMAGE"))
                {
                    string matchstr = mc[i].ToString();
                    // Group 1 is the src value. When the pattern does not match, Value is empty
                    // and the tag is left alone.
                    string imgUrl = Regex.Match(matchstr, "<img.+?src=[\"'](.+?)[\"'].*?>", RegexOptions.IgnoreCase).Groups[1].Value;
                    String destfilewithdir = RandomDirectory.createRandomDirectory() + "/";
                    // Inline data: images carry their own bytes, so they are not rewritten.
                    if (!String.IsNullOrEmpty(imgUrl) && imgUrl.IndexOf("data:image") == -1)
                    {

                        // The decrypted copy keeps the src path under the temporary directory. For
                        // example, 'images/f1.png' becomes <tmp>/images/f1.png.
                        string decryptedfile = Path.Combine(destfilewithdir, imgUrl);
                        // Decrypts only when no copy exists yet, so an image that repeats or is
                        // shown again reuses the earlier file.
                        if (!File.Exists(decryptedfile))
                        {
                            // Finds the encrypted original by file name alone, searching every
                            // folder below the page directory, and uses the first hit.
                            string[] actualFileName = Directory.GetFiles(currentfileDirectoryName, Path.GetFileName(decryptedfile), SearchOption.AllDirectories);
                            Console.WriteLine("Actual File Name ::" + actualFileName.ToString() + actualFileName.Length);
                            if (actualFileName.Length > 0)
                                SymetricDEncrypt.DecryptImgFile(actualFileName[0].ToString(), decryptedfile, WinOfflineReader.ViewModel.ReaderViewModel.Instance.encryptKey);
                        }
                        try
                        {
                            // Skips the replacement when the absolute URL is already in the page.
                            // Otherwise a second tag with the same src would have its imgUrl text
                            // replaced again, including inside the path written earlier.
                            if (head.ToString().IndexOf("file://" + Path.GetFullPath(decryptedfile)) == -1)
                                head.Replace(imgUrl, "file://" + Path.GetFullPath(decryptedfile));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (mc[i].ToString().ToUpper().Contains("<SCRIPT"))
                {
                    string matchstr = mc[i].ToString();
                    // Only scripts with a src attribute reference a file that needs resolving.
                    if (matchstr.ToUpper().Contains("SRC"))
                    {
                        string[] saImage = matchstr.Split(new char[] { ' ' });
                        for (int j = 0; j < saImage.Length; j++)
                        {
                            if (saImage[j].ToString().ToUpper().StartsWith("SRC"))
                            {
                                string strTemp = saImage[j];
                                Console.WriteLine(j + " // " + strTemp);
                                string[] saImage1 = strTemp.Split(new char[] { '=' });
                                strTemp = saImage1[1];
                                int iFirstQP = 0; int iLastQP = 0;
                                // Absolute http or https sources stay as they are. Other values
                                // are cut from between their quotes and made absolute against the
                                // page directory, the same way link hrefs are.
                                if (strTemp.IndexOf("http://") == -1 && strTemp.IndexOf("https://") == -1)
                                {
                                    if (strTemp.IndexOf('"') >= 0)
                                        iFirstQP = strTemp.IndexOf('"') + 1;
                                    else
                                        iFirstQP = strTemp.IndexOf("'") + 1;
                                    if (strTemp.LastIndexOf('"') >= 0)
                                        iLastQP = strTemp.LastIndexOf('"');
                                    else
                                        iLastQP = strTemp.LastIndexOf("'");
                                    strTemp = strTemp.Substring(iFirstQP, iLastQP - iFirstQP);
                                    head.Replace(strTemp, "file://" + Path.GetFullPath(Path.Combine(currentfileDirectoryName, strTemp)));
                                }
                            }
                        }
                    }
                }
            }
            // Shrinks the browser by 50 pixels of width and 200 of height against the grid. The
            // values are cast to int because the WinForms control takes integer sizes. rootlib
            // serves as the base URI for any references left relative.
            ancZoom.Visibility = Visibility.Collapsed;
            AlgorithmBrowser.Width = (int)algorithmMainGrid.ActualWidth - 50;
            AlgorithmBrowser.Height = (int)algorithmMainGrid.ActualHeight - 200;
            AlgorithmBrowser.LoadHtml(head.ToString(), rootlib);
        }

        /// <summary>
        /// After each load, if a fragment id is pending, scrolls down by the target element's
        /// OffsetTop. A missing element leaves the position unchanged.
        /// </summary>
        void AlgorithmBrowser_DOMContentLoaded(object sender, Gecko.DomEventArgs e)
        {
            if (!String.IsNullOrEmpty(Pagelink))
            {
                var dds = AlgorithmBrowser.Document.GetElementById(Pagelink) as Gecko.GeckoHtmlElement;
                if (dds != null)
                    AlgorithmBrowser.Window.ScrollBy(0.0d/*x*/, Convert.ToDouble(dds.OffsetTop)/*y*/);
                Console.WriteLine("AlgorithmBrowser_DOMContentLoaded");
            }
        }

        /// <summary>
        /// Treats the browser's StatusText as the URL of the clicked link.
        /// </summary>
        private void browser_DomClick(object sender, Gecko.DomMouseEventArgs e)
        {
            var browser = sender as Gecko.GeckoWebBrowser;
            var href = browser.StatusText;
            var fileNamewithExt = "";
            // A link without '#' becomes the new Currentpath. A fragment link stores its id in
            // Pagelink and targets Currentpath instead; for example, 'alg.html#step3' sets
            // Pagelink to 'step3' and reloads the last page.
            if (!href.Contains("#"))
            {
                Currentpath = href;
            }
            else
            {
                Pagelink = href.Split('#')[1];
                href = Currentpath;
            }
            if (!String.IsNullOrEmpty(browser.StatusText))
            {
                var targetStr = "http://";
                var targetStrB = "www.";
                var targetFilStr = "file:";
                Uri webUri = null;
                // Web links are cancelled in the page and handed to Process.Start, but only if
                // ToWebUri accepts them. File links are also cancelled and kept for loading below.
                if ((href.IndexOf(targetStr) > -1 || href.IndexOf(targetStrB) > -1) && (webUri = ToWebUri(href)) != null)
                {
                    e.PreventDefault();
                    System.Diagnostics.Process.Start(webUri.AbsoluteUri);
                }
                else if (href.IndexOf(targetFilStr) > -1)
                {
                    e.PreventDefault();
                    fileNamewithExt = href;
                }
            }

            if (!String.IsNullOrEmpty(fileNamewithExt))
            {
                fileNamewithExt = fileNamewithExt.Substring(fileNamewithExt.LastIndexOf('/') + 1);
                loadPage(fileNamewithExt);
            }
        }

        private static Uri ToWebUri(string href)
        {
            Uri uri;
            if (!Uri.TryCreate(href, UriKind.Absolute, out uri) && href.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                Uri.TryCreate("http://" + href, UriKind.Absolute, out uri);
            if (uri != null && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri;
            return null;
        }
    }
}

using Gecko;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhTablesView.xaml
    /// </summary>
    public partial class BSEnhTablesView : UserControl
    {
        /// <summary>
        /// Handlers receive the target file name or Href in action; triggerEvent passes null for
        /// sender and event args.
        /// </summary>
        public delegate void GotoChapterClickedTable(object sender, RoutedEventArgs e, string action);
        public event GotoChapterClickedTable GotoChapterEventTable;

        /// <summary>
        /// Scale factor applied to Tableviewer; 1.0 is natural size and each zoom click moves it by
        /// 0.1.
        /// </summary>
        private double Zoom = 1.0;
        private GeckoWebBrowser DescBrowser;
        private WindowsFormsHost DescHost;
        private GeckoWebBrowser TableBrowser;
        private WindowsFormsHost TableHost;

        public BSEnhTablesView()
        {
            InitializeComponent();
            this.DescHost = new WindowsFormsHost();
            this.DescBrowser = new GeckoWebBrowser();
            DescHost.Child = this.DescBrowser;
            DescHost.Focusable = false;
            descHTML.Children.Add(DescHost);
        }

        /// <summary>
        /// Zoomings Process
        /// </summary>
        private void ZoomChanged()
        {
            if (Tableviewer != null)
            {
                // A LayoutTransform makes the layout, and so the scroller, account for the scaled
                // size. Example: two zoom-in clicks from 1.0 give about 1.2 on both axes.
                Tableviewer.LayoutTransform = new ScaleTransform(Zoom, Zoom);
            }
        }
        private void Zoomout_Button_Click(object sender, RoutedEventArgs e)
        {
            Zoom -= .1;
            ZoomChanged();
        }

        private void Zoomin_Button_Click(object sender, RoutedEventArgs e)
        {
            Zoom += .1;
            ZoomChanged();
        }
        private void ancGotoClick(object sender, RoutedEventArgs e)
        {
            // The Href of the current asset is the chapter target for the "go to" anchor.
            string info = EPUBModel.Instance.enhAssestsCurrent[0].Href.ToString();
            triggerEvent(info);
        }
        private void triggerEvent(string link)
        {
            try
            {
                // A null link is ignored. Any exception from invoking the event, including the
                // case with no subscriber, is written to the console instead of propagated.
                if (link != null)
                    GotoChapterEventTable(null, null, link);
            }
            catch (Exception Exception)
            {
                System.Console.WriteLine(Exception);
            }
        }

        /// <summary>
        /// Load the Current chosen file, Image or HTML
        /// </summary>
        internal void initiate()
        {
            // Desc is inserted without escaping, so any markup it contains is rendered inside the
            // paragraph.
            StringBuilder sb = new StringBuilder("<html><body><p>" + EPUBModel.Instance.enhAssestsCurrent[0].Desc + "</p></body></html>");
            DescBrowser.LoadHtml(sb.ToString(), EPUBModel.Instance.rootDirectory);

            // Both extensions are tested because ".xhtml" does not contain ".html"; any other Src
            // is treated as an image.
            if (EPUBModel.Instance.enhAssestsCurrent[0].Src.LastIndexOf(".html") != -1 || EPUBModel.Instance.enhAssestsCurrent[0].Src.LastIndexOf(".xhtml") != -1)
                loadPage();
            else
                loadImage();
        }


        private void loadImage()
        {
            // The scroller takes the grid's current size less 200 pixels of height, so the grid
            // must already be laid out for these values to be non-zero.
            TableScroller.Width = tableMainGrid.ActualWidth;
            TableScroller.Height = tableMainGrid.ActualHeight - 200;
            try
            {
                // The image is resolved under the directory returned by
                // RandomDirectory.createRandomDirectory(). Zoom is reset to 1.0 for each new
                // image. On failure the viewer is cleared and the error logged.
                this.Tableviewer.Source = new BitmapImage(new Uri(RandomDirectory.createRandomDirectory() + @"\" + EPUBModel.Instance.enhAssestsCurrent[0].Src));
                Zoom = 1.0;
                ZoomChanged();
                
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Message :-131-: " + e.ToString());
                this.Tableviewer.Source = null;
            }
            ancZoom.Visibility = System.Windows.Visibility.Visible;

        }

        private void loadPage()
        {
            // Each call creates a new browser and host and adds them to TableBrowserGrid.
            this.TableBrowser = new GeckoWebBrowser();
            this.TableHost = new WindowsFormsHost();
            TableHost.Focusable = false;
            this.TableHost.Child = TableBrowser;
            TableBrowserGrid.Children.Add(TableHost);
            // Removing the handler before adding it keeps a single DomClick subscription.
            TableBrowser.DomClick -= browser_DomClick;
            TableBrowser.DomClick += browser_DomClick;
            string rootDiectory = EPUBModel.Instance.rootDirectory;
            string tableFilePath = rootDiectory + "/" + EPUBModel.Instance.enhAssestsCurrent[0].Src;
            tableFilePath = tableFilePath.Replace(@"file:\", "");
            var stream = SymetricDEncrypt.DecryptMemoryStream(tableFilePath, true);
            var htmlString = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            MatchCollection ms = Regex.Matches(htmlString, @"<img.*?>|<image.*?>|<link.*?>|<script.*?>|<audio.*?>|<video.*>", RegexOptions.IgnoreCase);

            StringBuilder sb = new StringBuilder(htmlString);
            var tableAbsolutePath = Path.GetDirectoryName(tableFilePath);
            for (int j = 0; j < ms.Count; j++)
            {
                string src = string.Empty;
                if (ms[j].ToString().ToUpper().Contains("LINK"))
                {
                    string linkData = ms[j].ToString();
                    if (linkData.IndexOf(@"/>") > 0)
                    {
                        linkData = linkData.Substring(0, linkData.IndexOf(@"/>") + 2);
                    }
                    else if (linkData.IndexOf(@"</LINK>") > 0 || linkData.IndexOf("</link>") > 0)
                    {
                        linkData = linkData.Substring(0, linkData.IndexOf(@"</link>") + 7);
                    }
                    string[] hrefSplitter = linkData.Split(' ');
                    for (int n = 0; n < hrefSplitter.Length; n++)
                    {
                        if (hrefSplitter[n].ToString().ToUpper().StartsWith("HREF"))
                        {
                            string hrefUrl = hrefSplitter[n];
                            string[] splitQuat = hrefUrl.Split('=');
                            hrefUrl = splitQuat[1];
                            char quote = hrefUrl.IndexOf('"') >= 0 ? '"' : '\'';
                            int startpos = hrefUrl.IndexOf(quote) + 1;
                            int lastpos = hrefUrl.LastIndexOf(quote);
                            hrefUrl = hrefUrl.Substring(startpos, lastpos - startpos);
                            sb.Replace(hrefUrl, "file://" + Path.GetFullPath(Path.Combine(tableAbsolutePath, hrefUrl)));
                        }
                    }
                }
                else if (ms[j].ToString().ToUpper().Contains("SCRIPT") && ms[j].ToString().ToUpper().Contains("SRC"))
                {
                    string scritpSource = ms[j].ToString();
                    string[] scriptSplitter = scritpSource.Split(' ');
                    for (int n = 0; n < scriptSplitter.Length; n++)
                    {
                        if (scriptSplitter[n].ToString().ToUpper().StartsWith("SRC"))
                        {
                            string scSource = scriptSplitter[n];
                            System.Console.WriteLine(n + " // " + scSource);
                            string[] splitQuat = scSource.Split('=');
                            scSource = splitQuat[1];
                            int startpos = 0;
                            int lastpos = 0;
                            if (scSource.IndexOf("http://") == -1 && scSource.IndexOf("https://") == -1)
                            {
                                if (scSource.IndexOf('"') >= 0)
                                    startpos = scSource.IndexOf('"') + 1;
                                else
                                    startpos = scSource.IndexOf("'") + 1;
                                if (scSource.LastIndexOf('"') >= 0)
                                    lastpos = scSource.LastIndexOf('"');
                                else
                                    lastpos = scSource.LastIndexOf("'");
                                scSource = scSource.Substring(startpos, lastpos - startpos);
                                sb.Replace(scSource, "file://" + Path.GetFullPath(Path.Combine(tableAbsolutePath, scSource)));
                            }
                        }
                    }
                }
                else if (ms[j].ToString().ToUpper().Contains("<IMG") || ms[j].ToString().ToUpper().Contains("<IMAGE"))
                {
                    string scritpSource = ms[j].ToString();
                    // Group 1 captures the value of the first src attribute, in either quote
                    // style.
                    string imgSource = Regex.Match(scritpSource, @"<img.+?src=[\""'](.+?)[\""'].*?>", RegexOptions.IgnoreCase).Groups[1].Value;
                    string imageAbsolutePath = RandomDirectory.createRandomDirectory() + @"//";
                    // Inline data:image URIs are left as they are.
                    if (imgSource.IndexOf("data:image") == -1)
                    {
                        string imgUrl = Path.Combine(imageAbsolutePath, imgSource);
                        try
                        {
                            // The global Replace already rewrites every copy of a path. Without
                            // this check, a second tag with the same src would have its relative
                            // text replaced again inside the already absolute URL, nesting the
                            // prefix.
                            if (sb.ToString().IndexOf("file://" + Path.GetFullPath(imgUrl)) == -1)
                                sb.Replace(imgSource, "file://" + Path.GetFullPath(imgUrl));
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else
                {

                }
            }

            ancZoom.Visibility = System.Windows.Visibility.Collapsed;
            // The page browser is sized from the grid, 50 pixels narrower and 200 shorter.
            TableBrowser.Width = (int)tableMainGrid.ActualWidth - 50;
            TableBrowser.Height = (int)tableMainGrid.ActualHeight - 200;
            TableBrowser.LoadHtml(sb.ToString(), rootDiectory);
        }
        /// <summary>
        /// The link under the pointer is read from the browser's StatusText. Web links and file
        /// links both have default navigation cancelled; any other click is left to the browser.
        /// </summary>
        private void browser_DomClick(object sender, DomMouseEventArgs e)
        {
            GeckoWebBrowser web = sender as GeckoWebBrowser;
            string clickedLnk = web.StatusText;
            string link = null;
            if (web.StatusText != null)
            {
                string httpLinkUrl = @"http://";
                string wwwLinkUrl = @"www.";
                string fileLinkUrl = @"file:";

                if (clickedLnk.IndexOf(httpLinkUrl) > -1 || clickedLnk.IndexOf(wwwLinkUrl) > -1)
                {
                    // Web links are opened through Process.Start only when TryGetWebUri yields a
                    // valid http or https URI.
                    e.PreventDefault();
                    Uri webUri;
                    if (TryGetWebUri(clickedLnk, out webUri))
                        System.Diagnostics.Process.Start(webUri.AbsoluteUri);
                }
                else if (clickedLnk.IndexOf(fileLinkUrl) > -1)
                {
                    e.PreventDefault();
                    link = clickedLnk;
                }
            }
            if (link != null)
            {
                link = link.Substring(link.LastIndexOf('/') + 1);
                triggerEvent(link);
            }
        }

        private static bool TryGetWebUri(string text, out Uri uri)
        {
            if (Uri.TryCreate(text, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return true;
            return text.StartsWith("www.", StringComparison.OrdinalIgnoreCase)
                && Uri.TryCreate("http://" + text, UriKind.Absolute, out uri)
                && uri.Scheme == Uri.UriSchemeHttp;
        }
    }
}

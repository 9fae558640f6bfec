using Gecko;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Forms.Integration;
using WinOfflineReader.Utils;
using WinOfflineReader.Model;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhQuizView.xaml
    /// </summary>
    public partial class BSEnhQuizView : UserControl
    {
        private GeckoWebBrowser quizBrowser;
        private WindowsFormsHost host;

        public BSEnhQuizView()
        {
            InitializeComponent();
        }

        internal void initiate()
        {
            quizBrowser = new GeckoWebBrowser();
            host = new WindowsFormsHost();
            host.Child = quizBrowser;
            this.QuizViewStack.Children.Add(host);
            this.loadPage();
        }

        private void loadPage()
        {
            string rootDiectory = EPUBModel.Instance.rootDirectory;
            // Example: rootDirectory "file:\C:\book" and Src "quiz/q1.html" give
            // "file:\C:\book/quiz/q1.html", which the Replace turns into the plain disk path
            // "C:\book/quiz/q1.html" needed for decryption and Path calls.
            string quizFilePath = rootDiectory + "/" + EPUBModel.Instance.enhAssestsCurrent[0].Src;
            quizFilePath = quizFilePath.Replace(@"file:\", "");
            // The page is stored encrypted, so it is decrypted into a memory stream and its bytes
            // are read as UTF-8 text.
            var stream = SymetricDEncrypt.DecryptMemoryStream(quizFilePath, true);
            var htmlString = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            // Lazy patterns stop each match at the first '>', so a match is normally just the
            // opening tag. Only link and script matches are rewritten below; img, image, audio and
            // video matches are left as they are.
            MatchCollection ms = Regex.Matches(htmlString, @"<img.*?>|<image.*?>|<link.*?>|<script.*?>|<audio.*?>|<video.*>", RegexOptions.IgnoreCase);

            // StringBuilder.Replace acts on the whole document, so every occurrence of a relative
            // path is rewritten, not only the one inside the matched tag.
            StringBuilder sb = new StringBuilder(htmlString);
            var tableAbsolutePath = Path.GetDirectoryName(quizFilePath);
            for (int j = 0; j < ms.Count; j++)
            {
                string src = string.Empty;
                if (ms[j].ToString().ToUpper().Contains("LINK"))
                {
                    string linkData = ms[j].ToString();
                    // Keeps the tag text up to and including a self-closing "/>".
                    if (linkData.IndexOf(@"/>") > 0)
                    {
                        linkData = linkData.Substring(0, linkData.IndexOf(@"/>") + 2);
                    }
                    else if (linkData.IndexOf(@"</LINK>") > 0 || linkData.IndexOf("</link>") > 0)
                    {
                        linkData = linkData.Substring(0, linkData.IndexOf(@"</link>") + 7);
                    }
                    // Attributes are found by splitting on single spaces; any token starting with
                    // HREF, in any case, is parsed.
                    string[] hrefSplitter = linkData.Split(' ');
                    for (int n = 0; n < hrefSplitter.Length; n++)
                    {
                        if (hrefSplitter[n].ToString().ToUpper().StartsWith("HREF"))
                        {
                            string hrefUrl = hrefSplitter[n];
                            // Example: token href="css/q.css" splits on '=' to "css/q.css" in
                            // quotes; the quote is '"', startpos is 1 and lastpos 10, leaving
                            // css/q.css.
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
                else if (ms[j].ToString().ToUpper().Contains("SCRIPT"))
                {
                    string scritpSource = ms[j].ToString();
                    if (scritpSource.ToUpper().Contains("SRC"))
                    {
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
                                    // The value may be in double or single quotes; a double quote
                                    // is preferred when both appear.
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
                    else
                    {

                    }
                }
                else
                {

                }
            }
            // rootDirectory is passed as the base URL for any references that stay relative.
            quizBrowser.LoadHtml(sb.ToString(), rootDiectory);
        }

    }
}

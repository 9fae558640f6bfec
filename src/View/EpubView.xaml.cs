/*
 * Hosts a Gecko browser inside a WPF user control and drives a JavaScript fixed-layout EPUB reader
 * page bundled in the application's EpubJsLib folder. loadPage navigates to that page, and each
 * completed load registers message listeners, starts the reader with the book folder on the first
 * load, and reads the current page and zoom. The page then posts a "parsed" message, which
 * triggers the fixed-layout check and spine parsing, and "callBack" messages that request files.
 * Those requests are queued until spine parsing finishes, then answered through appTOjs with
 * Base64 content taken from the shared EPUBModel or from disk. Page, zoom and TOC results flow
 * into the EPUBModel and ReaderViewModel singletons, and listeners are told through the public
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WinOfflineReader.View
{

    public partial class EpubView : System.Windows.Controls.UserControl
    {
        //delegation
        public event epubParsingCompeleted parsingCompeleteEvent;
        public delegate void epubParsingCompeleted();

        public event epubLoaded epubBookLoaded;
        public delegate void epubLoaded();

        public event epubPageLoaded pageLoaded;
        public delegate void epubPageLoaded();

        public event closeOtherViews closeViews;
        public delegate void closeOtherViews();

        public event zoomValueChanged zoomChangeEvent;
        public delegate void zoomValueChanged();

        System.Windows.Forms.Integration.WindowsFormsHost host;
        public Gecko.GeckoWebBrowser browser;
        /// <summary>
        /// Holds file requests that arrive before spine parsing finishes. It is recreated on every
        /// DocumentCompleted and replayed by spineCommand_CompleteEvent.
        /// </summary>
        List<string> jsRequestArr;
        /// <summary>
        /// Book folder on disk. loadPage appends a backslash to it, and isInBookDirectory treats it
        /// as the root that served files must lie under.
        /// </summary>
        public string contentPath { get; set; }

        /// <summary>
        /// Decides whether initLoadEvent queues a request (false) or serves it (true). It is set by
        /// spineCommand_CompleteEvent and reset by loadPage.
        /// </summary>
        public bool parseCompeleted = false;
        /// <summary>
        /// Becomes true when the first spine chapter is served. It gates the one-time TOC request
        /// and the zoom read on later page loads.
        /// </summary>
        public bool bookLoaded = false;
        /// <summary>
        /// Never reset, so initFL is evaluated only on the first completed document load after
        /// construction.
        /// </summary>
        bool init = false;
        string fileExtesion = "";
        string content = "";
        string imageDirectory = string.Empty;
        public EpubView()
        {
            // Any failure in InitializeComponent is ignored, so the browser host is still built
            // and added to webView.
            try
            {InitializeComponent(); }
            catch (Exception) { }
            host = new System.Windows.Forms.Integration.WindowsFormsHost();
            browser = new Gecko.GeckoWebBrowser();
            // DocumentCompleted is where the JavaScript bridge is set up. Disposed removes the
            // extracted image folders.
            browser.DocumentCompleted += new System.EventHandler<Gecko.Events.GeckoDocumentCompletedEventArgs>(this.browser_DocumentCompleted);
            browser.ShowContextMenu += browser_ShowContextMenu;
            browser.Disposed += new EventHandler(browser_Disposed);
            addListener();
            host.Child = browser;
            System.Windows.Controls.Grid.SetRow(host, 0);
            webView.Children.Add(host);
        }

        private void addListener()
        {
            browser.DomClick += Browser_DomClick;
        }

        /// <summary>
        /// A click anywhere inside the page raises closeViews, so other open views can close
        /// themselves.
        /// </summary>
        private void Browser_DomClick(object sender, Gecko.DomMouseEventArgs e)
        {
            if (closeViews != null)
            {
                closeViews();
            }
        }

        void browser_Disposed(object sender, EventArgs e)
        {
            DeleteImageDirectory();
        }

        /// <summary>
        /// Disposing the menu stops Gecko's context menu from showing. Any failure while disposing
        /// is ignored.
        /// </summary>
        void browser_ShowContextMenu(object sender, Gecko.GeckoContextMenuEventArgs e)
        {
            try
            {
                e.ContextMenu.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only starts navigation; browser_DocumentCompleted does the rest once the page is ready.
        /// Because parseCompeleted is reset, requests are queued again until the new spine is
        /// parsed.
        /// </summary>
        public void loadPage()
        {
            // BaseDirectory normally ends with a separator, so plain concatenation gives a full
            // path to index.html.
            String url = "file://" + AppDomain.CurrentDomain.BaseDirectory + "EpubJsLib/fixed_layout/index.html";
            browser.Navigate(url);
            contentPath = contentPath + "\\";
            parseCompeleted = false;
        }

        /// <summary>
        /// Runs after every completed load, not only the first. It re-registers the three message
        /// listeners and discards any queued requests by recreating jsRequestArr.
        /// </summary>
        private void browser_DocumentCompleted(object sender, Gecko.Events.GeckoDocumentCompletedEventArgs e)
        {
            //events registration
            browser.AddMessageEventListener("callBack", (string m) => initLoadEvent(m));
            browser.AddMessageEventListener("parsed", (string v) => bookParseCompeleted(v));
            browser.AddMessageEventListener("tocCallBack", (string t) => tocDataCom(t));
            jsRequestArr = new System.Collections.Generic.List<string>();
            if (!init)
            {
                init = true;
                try
                {
                    using (var context = new Gecko.AutoJSContext(browser.Window))
                    {
                        // The folder is turned into a file URI and escaped, so quotes or
                        // backslashes cannot end the single-quoted JavaScript literal early.
                        context.EvaluateScript(String.Format("initFL('{0}')", escapeJs(new Uri(contentPath, true)?.ToString())), browser.Window.DomWindow);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("getBookpath :: " + ex.Message);
                }
            }

            //get current page
            getCurrentPage();

            if (bookLoaded)
            {
                getCurrentZoom();
            }


        }

        /// <summary>
        /// An empty result marks the book as having no TOC. Any other text is handed to
        /// TocParserCommand, whose completion and error handlers do nothing further.
        /// </summary>
        private void tocDataCom(string tocResult)
        {

            if (tocResult == "")
                Model.EPUBModel.Instance.IsToc = false;
            else
            {
                Model.EPUBModel.Instance.IsToc = true;
                Commands.TocParserCommand cmd = new Commands.TocParserCommand();
                cmd.tocResultObj = tocResult;
                cmd.CompleteEvent += tocCommand_CompleteEvent;
                cmd.ErrorEvent += tocCommand_ErrorEvent;
                cmd.execute();
            }

        }

        /// <summary>
        /// currentPageFL's string is split by SpineParserCommand.currentPageNum, and two entries
        /// are read. If evaluation throws, the method returns before any model is touched. The
        /// current page prefers entry 1 and the bookmark page prefers entry 0, each falling back to
        /// the other when it is empty or "null". For example, ["p3","p4"] gives currentPage p4 and
        /// bookmark p3, while ["p3",""] gives p3 for both.
        /// </summary>
        private void getCurrentPage()
        {
            string[] page = new string[0];
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    page = Commands.SpineParserCommand.currentPageNum(context.EvaluateScript("currentPageFL()", browser.Window.DomWindow).ToString());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("isFixedLayoutFL :: " + ex.Message);
                return;
            }
            if (page[1] == "" || page[1] == "null" || page[1] == null)
            {
                Model.EPUBModel.Instance.currentPage = page[0];
            }
            else if (page[0] == "" || page[0] == "null" || page[0] == null)
            {
                Model.EPUBModel.Instance.currentPage = page[1];
            }
            else
            {
                Model.EPUBModel.Instance.currentPage = page[1];
            }
            string bookmarkPage = "";
            if (page[1] == "" || page[1] == "null" || page[1] == null)
            {
                bookmarkPage = page[0];
            }
            else if (page[0] == "" || page[0] == "null" || page[0] == null)
            {
                bookmarkPage = page[1];
            }
            else
            {
                bookmarkPage = page[0];
            }
            // Finds the spine key whose item ID equals the bookmark page. When none matches,
            // FirstOrDefault yields a default pair, so the index becomes the key type's default.
            ViewModel.ReaderViewModel.Instance.currPageIndex = Model.EPUBModel.Instance.Spine.Where(x => x.Value.ID == bookmarkPage).FirstOrDefault().Key;
            Model.EPUBModel.Instance.fixlayoutCurrentPageArray = page;
            if (pageLoaded != null)
            {
                pageLoaded();
            }
        }

        /// <summary>
        /// Only this exact readiness message starts loading book data. Any other "parsed" message
        /// is ignored.
        /// </summary>
        private void bookParseCompeleted(string message)
        {

            if (message == "Initialized ready to call APIs")
            {
                getBookdata();
            }
        }
        /// <summary>
        /// If isFixedLayoutFL throws, isFixLayout keeps its previous value. A reflowable book
        /// raises parsingCompeleteEvent at once, without spine parsing.
        /// </summary>
        private void getBookdata()
        {
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    Gecko.JsVal result = context.EvaluateScript("isFixedLayoutFL()", browser.Window.DomWindow);
                    Model.EPUBModel.Instance.isFixLayout = result.ToBoolean();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("isFixedLayoutFL :: " + ex.Message);
            }
            if (Model.EPUBModel.Instance.isFixLayout)
                getSpineData();
            else
            {
                if (parsingCompeleteEvent != null)
                    parsingCompeleteEvent();
            }
        }
        /// <summary>
        /// If spineFL throws, an empty result is still passed to SpineParserCommand. Its completion
        /// is what sets parseCompeleted and releases queued requests.
        /// </summary>
        private void getSpineData()
        {
            String result = "";
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    Gecko.JsVal spineResult = context.EvaluateScript("spineFL()", browser.Window.DomWindow);
                    Console.WriteLine(spineResult.ToString());
                    result = spineResult.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("spineFL :: " + ex.Message);
            }
            Commands.SpineParserCommand command = new Commands.SpineParserCommand();
            command.resultObj = result;
            command.bookPath = contentPath;
            command.CompleteEvent += spineCommand_CompleteEvent;
            command.ErrorEvent += spineCommand_ErrorEvent;
            command.execute();

        }

        private void spineCommand_ErrorEvent(string msg)
        {

        }

        private void spineCommand_CompleteEvent(object sender, EventArgs e)
        {
            // The flag is set before the replay, so each replayed request goes to contentLoaded
            // instead of being queued again.
            parseCompeleted = true;

            // Every request queued before parsing finished is replayed in order.
            foreach (string s in jsRequestArr.ToList())
                initLoadEvent(s);
            if (parsingCompeleteEvent != null)
                parsingCompeleteEvent();

        }

        /// <summary>
        /// Strips leading non-letter characters before routing the path, so "/C:/book/a.xhtml"
        /// becomes "C:/book/a.xhtml". An empty message does nothing.
        /// </summary>
        private void initLoadEvent(string filePath)
        {

            if (filePath != "")
            {

                string fileName = Path.GetFileName(filePath);

                int index = 0;
                while (!Char.IsLetter(filePath[index]))
                {
                    index++;
                }

                if (index > 0)
                {
                    filePath = filePath.Remove(0, index);
                }
                if (!parseCompeleted)
                {
                    bookParser(filePath);
                }
                else
                {
                    contentLoaded(filePath);
                }
            }

        }

        /// <summary>
        /// HTML files that match a spine item are served from DictChapters by item ID, after that
        /// chapter's images are written to disk. Other HTML files inside the book folder are
        /// decrypted with SymetricDEncrypt. Anything still empty is read as plain text if it lies
        /// inside the book folder. The result always goes to appTOjs, even when empty.
        /// </summary>
        private void contentLoaded(string filePath)
        {
            fileExtesion = System.IO.Path.GetExtension(filePath);
            content = "";
            if (fileExtesion == ".html" || fileExtesion == ".xhtml" || fileExtesion == ".htm")
            {

                string file = Path.GetFileName(filePath);
                string item = getSpineItem(file);
                if (item != "")
                {
                    string dicItem = "";
                    // getSpineItem returns "ID - key". For example, "ch3 - 5" splits into item ID
                    // ch3 and chapter index 5.
                    string[] arry = item.Split(new[] { " - " }, StringSplitOptions.None);
                    int chapIndex=Convert.ToInt32(arry[1]);
                    CopyImages(chapIndex);
                    var result = Model.EPUBModel.Instance.DictChapters.TryGetValue(arry[0], out dicItem);
                    content = encode(dicItem);
                    // The first served chapter raises epubBookLoaded and requests the TOC exactly
                    // once. The spinner is hidden for every served chapter.
                    if (!bookLoaded)
                    {
                        if (epubBookLoaded != null)
                            epubBookLoaded();
                        bookLoaded = true;
                        getToc();
                    }
                    removeSpinner();
                }
                else if (isInBookDirectory(filePath))
                {
                    var memoryStream = Utils.SymetricDEncrypt.DecryptMemoryStream(filePath, true);
                    memoryStream.Position = 0;
                    var r = new StreamReader(memoryStream);
                    content = encode(r.ReadToEnd());
                }
            }

            if (System.IO.File.Exists(filePath) && content == "" && isInBookDirectory(filePath))
            {
                content = encode(readFile(filePath));
            }

            Console.WriteLine(Path.GetFileName(filePath) + " $$$ " + content.Length);
            // Turns off Gecko's strict origin check for file URIs before content is handed to the
            // page.
            Gecko.GeckoPreferences.User["security.fileuri.strict_origin_policy"] = false;
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    // Base64 text contains only letters, digits, '+', '/' and '=', so it can sit
                    // inside the single-quoted literal unescaped.
                    context.EvaluateScript(String.Format("appTOjs('{0}')", content), browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("getBookContainerXml :: " + ex.Message);
            }
        }

        /// <summary>
        /// Only starts TOC retrieval. The page answers through the "tocCallBack" message handled by
        /// tocDataCom.
        /// </summary>
        private void getToc()
        {
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    context.EvaluateScript("getTOCInit()", browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("spineFL :: " + ex.Message);
            }
        }

        void tocCommand_ErrorEvent(string msg)
        {

        }

        void tocCommand_CompleteEvent(object sender, EventArgs e)
        {

        }

        private void removeSpinner()
        {
            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    context.EvaluateScript("spinnerCtrl(false)", browser.Window.DomWindow);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("getBookContainerXml :: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first spine entry, in key order, whose Source contains pageName at a
        /// position greater than 0. A match at position 0 is not counted. For example, Source
        /// "OEBPS/ch1.xhtml" with "ch1.xhtml" matches at 6. Returns "" when nothing matches.
        /// </summary>
        private string getSpineItem(string pageName)
        {
            string spineItem = "";
            foreach (int key in Model.EPUBModel.Instance.Spine.Keys)
            {
                if (Model.EPUBModel.Instance.Spine[key].Source.IndexOf(pageName) > 0)
                {
                    spineItem = Model.EPUBModel.Instance.Spine[key].ID + " - " + key;
                    break;
                }
            }

            return spineItem;
        }

        /// <summary>
        /// Used before spine parsing finishes. HTML requests are queued for later, while other
        /// files inside the book folder are read as plain text and sent at once.
        /// </summary>
        private void bookParser(string filePath)
        {
            fileExtesion = System.IO.Path.GetExtension(filePath);
            Console.WriteLine("bookParser :: " + filePath);
            if (fileExtesion == ".html" || fileExtesion == ".xhtml" || fileExtesion == ".htm")
            {
                Console.WriteLine("jsRequestArr added file :: " + Path.GetFileName(filePath));
                jsRequestArr.Add(filePath);
            }
            else
            {

                if (System.IO.File.Exists(filePath) && isInBookDirectory(filePath))
                {
                    content = encode(readFile(filePath));
                }
                Console.WriteLine(Path.GetFileName(filePath) + " $$$ " + content.Length);
                try
                {
                    using (var context = new Gecko.AutoJSContext(browser.Window))
                    {
                        context.EvaluateScript(String.Format("appTOjs('{0}')", content), browser.Window.DomWindow);

                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("bookParser :: " + ex.Message);
                }
            }
        }

        private string readFile(string path)
        {
            return System.IO.File.ReadAllText(path);
        }

        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are resolved before comparing. The
        /// appended separator stops a root of "C:\book" from matching "C:\book2\x". The comparison
        /// ignores case, and any path error returns false.
        /// </summary>
        private bool isInBookDirectory(string path)
        {
            try
            {
                string sep = Path.DirectorySeparatorChar.ToString();
                string basePath = Path.GetFullPath(contentPath ?? "").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + sep;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// UTF-8 bytes encoded as Base64. For example, "é" becomes bytes C3 A9, which gives "w6k=".
        /// </summary>
        public static string encode(string text)
        {
            byte[] textAsBytes = System.Text.Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(textAsBytes);
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added for quotes and newlines are not
        /// doubled again. For example, O'Neil\x becomes O\'Neil\\x. Null passes through unchanged.
        /// </summary>
        private static string escapeJs(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Writes every HtmlImages entry for chapter ch to its ReferencePath. The folder to create
        /// is taken from the first image only. With no images for the chapter, nothing is written,
        /// and any failure is ignored.
        /// </summary>
        private void CopyImages(int ch)
        {
            try
            {
                var images = Model.EPUBModel.Instance.HtmlImages.Where(x => x.ChapterNo == ch);
                if (images.Count() == 0) return;
                imageDirectory = Path.GetDirectoryName(images.ElementAt(0).ReferencePath);
                if (!Directory.Exists(imageDirectory)) Directory.CreateDirectory(imageDirectory);
                foreach (var i in images)
                {
                    using (FileStream fs = File.OpenWrite(i.ReferencePath))
                    {
                        foreach (byte b in i.ImageHtml.ToArray())
                        {
                            fs.WriteByte(b);
                        }
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Maps a zoom command to a JavaScript call and stores its return value as an int. A double
        /// is converted with Convert.ToInt32, which rounds halves to even, so 112.5 gives 112.
        /// Other values are parsed from their string. Unknown names do nothing.
        /// </summary>
        internal void zoomControl(string name, string value)
        {
            string data_attr = "";
            switch (name)
            {
                case "ZoomValue":
                    data_attr = "zoomFL('" + escapeJs(value) + "')";
                    break;
                case "zoomOut":
                    data_attr = "zoomOut()";
                    break;
                case "zoomIn":
                    data_attr = "zoomIn()";
                    break;

                default:
                    data_attr = "";
                    break;
            }
            if (data_attr != "")
            {

                try
                {
                    using (var context = new Gecko.AutoJSContext(browser.Window))
                    {
                        Gecko.JsVal zoomValue = context.EvaluateScript(data_attr, browser.Window.DomWindow);
                        if (zoomValue.ToString() != "undefined")
                        {
                            if (zoomValue.IsDouble)
                                Model.EPUBModel.Instance.epubZoomValue = Convert.ToInt32(zoomValue.AsDouble);
                            else
                                Model.EPUBModel.Instance.epubZoomValue = Convert.ToInt32(zoomValue.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("zoomControl :: " + ex.Message + " // " + data_attr);
                }

                // Tested even when evaluation threw, so the previous stored zoom can raise
                // zoomChangeEvent.
                if (Model.EPUBModel.Instance.epubZoomValue > 0)
                {
                    if (zoomChangeEvent != null)
                    {
                        zoomChangeEvent();
                    }
                }
            }
        }
        /// <summary>
        /// Reads the page's zoom into EPUBModel. A NaN result stores 0, so zoomChangeEvent is not
        /// raised.
        /// </summary>
        private void getCurrentZoom()
        {

            try
            {
                using (var context = new Gecko.AutoJSContext(browser.Window))
                {
                    Gecko.JsVal zoomValue = context.EvaluateScript("zoomCurrentVal()", browser.Window.DomWindow);
                    if (zoomValue.ToString() != "undefined")
                    {
                        if (zoomValue.IsDouble)
                            if (!Double.IsNaN(zoomValue.AsDouble))
                                Model.EPUBModel.Instance.epubZoomValue = Convert.ToInt32(zoomValue.AsDouble);
                            else
                                Model.EPUBModel.Instance.epubZoomValue = 0;
                        else
                            Model.EPUBModel.Instance.epubZoomValue = Convert.ToInt32(zoomValue.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("getCurrentZoom :: " + ex.Message + " // ");
            }

            if (Model.EPUBModel.Instance.epubZoomValue > 0)
            {
                if (zoomChangeEvent != null)
                {
                    zoomChangeEvent();
                }
            }
        }
        /// <summary>
        /// Maps playback and navigation commands to JavaScript calls, escaping value into the
        /// single-quoted argument. Both "pauseAudio" and "stopAudio" call smilPause. Failures are
        /// only logged.
        /// </summary>
        internal void Control(string name, string value)
        {
            string data_attr = "";
            switch (name)
            {
                case "playAudio":
                    data_attr = "smilPlay()";
                    break;
                case "pauseAudio":
                    data_attr = "smilPause()";
                    break;
                case "stopAudio":
                    data_attr = "smilPause()";
                    break;
                case "gotoPage":
                    data_attr = "gotoPageFL('" + escapeJs(value) + "')";
                    break;
                case "volumeChange":
                    data_attr = "smilVolume('" + escapeJs(value) + "')";
                    break;
                case "previousPage":
                    data_attr = "prevPageFL()";
                    break;
                case "nextPage":
                    data_attr = "nextPageFL()";
                    break;
                case "tocNavigation":
                    data_attr = "navToToc('" + escapeJs(value) + "')";
                    break;
                default:
                    data_attr = "";
                    break;
            }
            if (data_attr != "")
            {

                try
                {
                    using (var context = new Gecko.AutoJSContext(browser.Window))
                    {
                        context.EvaluateScript(data_attr, browser.Window.DomWindow);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("audioControl :: " + ex.Message + " // " + data_attr);
                }
            }
        }
        /// <summary>
        /// Skipped while Utils.PageInfo.IsBusy is set. Otherwise it recursively deletes the folder
        /// of the first HtmlImages entry, then the folder holding the files under the thumb path.
        /// Any failure is ignored, including when there are no images or the thumb folder has no
        /// files.
        /// </summary>
        public static void DeleteImageDirectory()
        {
            if (Utils.PageInfo.IsBusy) return;
            try
            {
                Directory.Delete(Path.GetDirectoryName(Model.EPUBModel.Instance.HtmlImages.FirstOrDefault().ReferencePath), true);
            }
            catch (Exception)
            { }
            if (Directory.Exists(Utils.RandomDirectory.createRandomDirectory() + "\\thumb\\"))
            {
                string[] subdirs = Directory.GetFiles(Utils.RandomDirectory.createRandomDirectory() + "\\thumb\\");
                try
                {
                    Directory.Delete(Path.GetDirectoryName(subdirs.FirstOrDefault()), true);
                }
                catch (Exception)
                { }
            }
        }
    }
}

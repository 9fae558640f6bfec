/*
 * Turns an encrypted EPUB navigation document, whose path is held in EPUBModel.Instance.tocPath,
 * into the model's table-of-contents data. The file is decrypted with SymetricDEncrypt, decoded as
 * UTF-8 and parsed as XML, and the first ol element in document order is taken as the top-level
 * list. parser and extractTOC fill parsedTOC, a map from a running counter to a content file path.
 * parserTOC and buildTOC fill a flat NavPoint list, which formateToc and populateChilds turn into
 * a tree when IsTocFormatted is set. When the strict XML route throws, parser and parserTOC fall
 * back to a Windows Forms WebBrowser run on its own STA thread, which looks for a nav marked
 * epub:type="toc" before parsing again, and results go to the shared EPUBModel.Instance, including
 * its IsToc flag.
 */
using Gecko;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Xml;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Epub
{
    /// <summary>
    /// Keeps state shared by its methods: TOCsubList passes entries from buildTOC to formateToc,
    /// and levelUpIndex keeps counting across extractTOC calls on the same instance.
    /// </summary>
    class NavParser
    {

        /// <summary>
        /// COM view-object interface bound by its IID. The four drawing and freeze methods use
        /// PreserveSig, so their HRESULT comes back as an int. SetAdvise and GetAdvise lack it, so
        /// the interop layer raises a failing HRESULT from them as an exception.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000010d-0000-0000-C000-000000000046")]
        interface IViewObject
        {
            // http://msdn.microsoft.com/en-us/library/ms680734.aspx
            [return: MarshalAs(UnmanagedType.I4)]
            [PreserveSig]
            int Draw([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect, int lindex, nint pvAspect,
                [In] nint ptd, nint hdcTargetDev, nint hdcDraw,
                [In] Rectangle lprcBounds, [In] nint lprcWBounds, nint pfnContinue, [In] int dwContinue);

            // http://msdn.microsoft.com/en-us/library/ms680733.aspx
            [return: MarshalAs(UnmanagedType.I4)]
            [PreserveSig]
            int GetColorSet([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect, int lindex, nint pvAspect,
                [In] nint ptd, nint hicTargetDev, [Out] nint ppColorSet);

            // http://msdn.microsoft.com/en-us/library/ms680725.aspx
            [return: MarshalAs(UnmanagedType.I4)]
            [PreserveSig]
            int Freeze([In, MarshalAs(UnmanagedType.U4)] int dwDrawAspect, int lindex, nint pvAspect,
                [Out] nint pdwFreeze);

            // http://msdn.microsoft.com/en-us/library/ms688421.aspx
            [return: MarshalAs(UnmanagedType.I4)]
            [PreserveSig]
            int Unfreeze([In, MarshalAs(UnmanagedType.U4)] int dwFreeze);

            // http://msdn.microsoft.com/en-us/library/ms678716.aspx
            void SetAdvise([In, MarshalAs(UnmanagedType.U4)] int aspects, [In, MarshalAs(UnmanagedType.U4)] int advf,
                [In, MarshalAs(UnmanagedType.Interface)] nint pAdvSink);

            // http://msdn.microsoft.com/en-us/library/ms678725.aspx
            void GetAdvise([In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] int[] paspects,
                [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] int[] advf,
                [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 1)] nint[] pAdvSink);
        }
        /// <summary>
        /// Flat list of entries in the order buildTOC meets them, each with its nesting Level;
        /// formateToc and populateChilds read it by position, so it must be fully built before
        /// either runs.
        /// </summary>
        List<NavPoint> TOCsubList;
        public Gecko.GeckoWebBrowser browser;
        public string contentpath { get; set; }
        /// <summary>
        /// Runs STAOperation on a new single-threaded-apartment thread, which the Windows Forms
        /// WebBrowser control needs, and blocks on Join so the model fields are set by the time
        /// Create returns.
        /// </summary>
        public void Create()
        {
            Thread thread = new Thread(STAOperation);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }
        /// <summary>
        /// Key counter for parsedTOC: extractTOC raises it once per li, and as an instance field it
        /// is not reset between calls, so a second run on the same instance continues from the last
        /// key.
        /// </summary>
        int levelUpIndex = 0;
        

        /// <summary>
        /// Fallback for parser: decrypts the same file and lets the browser load it to find a nav
        /// marked epub:type="toc". It then loads the bytes into an XmlDocument and runs extractTOC.
        /// </summary>
        void STAOperation()
        {
            string html = "";
            if (File.Exists(EPUBModel.Instance.tocPath))
            {
                MemoryStream ms = SymetricDEncrypt.DecryptMemoryStream(EPUBModel.Instance.tocPath, true);
                html = Encoding.UTF8.GetString(ms.ToArray());
                using (System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser())
                {
                    try
                    {
                        // Setting DocumentText starts an asynchronous load; the browser's DOM is
                        // used only to find the nav and ol elements, while the entries themselves
                        // come from the XmlDocument below.
                        browser.DocumentText = html;
                         byte[] bytes = Encoding.UTF8.GetBytes(html);
                         // A fresh stream over the re-encoded text, positioned at 0, replaces the
                         // decrypted one so doc.Load reads from the start.
                         ms = new MemoryStream(bytes);
                        // The load only advances while this thread pumps window messages, so
                        // without DoEvents ReadyState would never reach Complete and the loop
                        // would not end.
                        while (browser.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete)
                        {
                            System.Windows.Forms.Application.DoEvents();
                        }
                        System.Windows.Forms.HtmlElementCollection navElements = browser.Document.GetElementsByTagName("nav");
                        // With no nav at all the book is marked as having no navigation TOC, and
                        // the method returns without touching parsedTOC.
                        if (navElements.Count <= 0)
                        {
                            EPUBModel.Instance.IsToc = false;
                            return;
                        }
                        else
                        {
                            // IsToc is set once any nav exists, even if none of them carries
                            // epub:type="toc".
                            EPUBModel.Instance.IsToc = true;
                            foreach (System.Windows.Forms.HtmlElement navElement in navElements)
                            {
                                // Only the first nav whose epub:type equals "toc" is used; the
                                // break after its block ends the nav loop.
                                if (navElement.GetAttribute("epub:type") == "toc")
                                {
                                    // The ol lookup spans the whole document, not just this nav,
                                    // and the break inside means the loop body runs at most once;
                                    // it only requires that at least one ol exists.
                                    System.Windows.Forms.HtmlElementCollection listElements = browser.Document.GetElementsByTagName("ol");
                                    foreach (System.Windows.Forms.HtmlElement ol in listElements)
                                    {
                                        string response = ol.InnerText;

                                        Console.WriteLine(response);
                                        XmlDocument doc = new XmlDocument();
                                        // Strict XML parse of the same text; if it throws, the
                                        // catch below clears IsToc.
                                        doc.Load(ms);
                                        XmlNode nav = doc.GetElementsByTagName("nav")[0];
                                        // The first ol in document order is treated as the
                                        // top-level TOC list, as in parser.
                                        XmlNode navPoint = doc.GetElementsByTagName("ol")[0];
                                        EPUBModel.Instance.parsedTOC = new Dictionary<int, string>();
                                        extractTOC(navPoint, 1, string.Empty);
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure, in the browser load or in the XML parse, leaves IsToc false
                        // and is only logged.
                        EPUBModel.Instance.IsToc = false;
                        Console.WriteLine("Exception :: " + e.Message);
                    }

                }

            }
        }

        /// <summary>
        /// Primary path for parsedTOC: decrypt the file, parse it strictly as XML and run
        /// extractTOC from the first ol. Any exception is logged and the browser-based Create path
        /// is tried. A missing file clears IsToc.
        /// </summary>
        public void parser()
        {
            if (File.Exists(EPUBModel.Instance.tocPath))
            {
                try
                {
                    MemoryStream ms = SymetricDEncrypt.DecryptMemoryStream(EPUBModel.Instance.tocPath, true);
                    string html = Encoding.UTF8.GetString(ms.ToArray());
                    // XDocument.Parse rejects text that is not well-formed XML, sending control to
                    // the catch and so to Create.
                    System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Parse(html);
                    System.Xml.XmlReader xmlReader = xdoc.CreateReader();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlReader);
                    XmlNode nav = doc.GetElementsByTagName("nav")[0];
                    // GetElementsByTagName returns nodes in document order, so this is the first
                    // ol in the file, which cannot sit inside an earlier ol and is therefore an
                    // outermost list.
                    XmlNode navPoint = doc.GetElementsByTagName("ol")[0];
                    // A new dictionary is made for each parse, so entries from an earlier book do
                    // not remain; levelUpIndex, however, is not reset.
                    EPUBModel.Instance.parsedTOC = new Dictionary<int, string>();
                    extractTOC(navPoint, 1, string.Empty);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-70-: " + e.ToString());
                    Create();
                }
            }
            else
            {
                EPUBModel.Instance.IsToc = false;
            }
        }
        /// <summary>
        /// Visits only the direct children of the given list; nested ol elements are not entered
        /// here. The href of each li's first child is reduced to its file part, and for links with
        /// a fragment only one entry per file is kept. Example on a fresh instance: items a.xhtml,
        /// a.xhtml#s1 and b.xhtml#x give keys 1→a.xhtml and 3→b.xhtml, leaving key 2 unused.
        /// </summary>
        private void extractTOC(XmlNode navPoint, int level, string opfid)
        {           
            string id = string.Empty;
            string hrefExp = string.Empty;
            for (int i = 0; i < navPoint.ChildNodes.Count; i++)
            {
                if (navPoint.ChildNodes[i].Name == "li")
                {
                    // Counted before any checks, so an li with no usable href still uses up a key
                    // number.
                    levelUpIndex++;
                    var liNode = navPoint.ChildNodes[i];
                    if (liNode.Name == "li")
                    {
                        if (liNode.ChildNodes.Count > 0)
                        {
                            // The link is expected to be the li's first child node; a text node
                            // there has null Attributes and the item is skipped.
                            XmlAttributeCollection hrefAttr = liNode.ChildNodes[0].Attributes;
                            
                            if (hrefAttr != null)
                            {                                
                                var href = hrefAttr["href"];
                                if (href != null)
                                {
                                    string[] srcValues = href.Value.Split(new char[] { '#' });
                                    // Plain hrefs are added without a duplicate-value check; keys
                                    // cannot clash because levelUpIndex rises for every li.
                                    if (href.Value.Contains("#") == false)
                                    {
                                        hrefExp = href.Value;
                                        EPUBModel.Instance.parsedTOC.Add(levelUpIndex, hrefExp);
                                    }
                                    else
                                    {
                                        // For a fragment link only the file part is kept, and only
                                        // if that file is not already a value, so several anchors
                                        // into one chapter yield a single entry.
                                        if (!EPUBModel.Instance.parsedTOC.Values.Contains(srcValues[0]))
                                        {
                                            EPUBModel.Instance.parsedTOC.Add(levelUpIndex, srcValues[0]);
                                        }
                                    }
                                }
                            }
                        }
                    }                   

                }
            }

        }
        /// <summary>
        /// Stores path as the model's tocPath and builds the NavPoint list by the strict XML route.
        /// On any exception it logs and falls back to parserTOCcheck, which reads the same tocPath
        /// through the browser. A missing file clears IsToc.
        /// </summary>
        public void parserTOC(string path)
        {
            EPUBModel.Instance.tocPath = path;
            if (File.Exists(EPUBModel.Instance.tocPath))
            {
                try
                {
                    MemoryStream ms = SymetricDEncrypt.DecryptMemoryStream(EPUBModel.Instance.tocPath, true);
                    string html = Encoding.UTF8.GetString(ms.ToArray());
                    System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Parse(html);
                    System.Xml.XmlReader xmlReader = xdoc.CreateReader();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xmlReader);
                    XmlNode nav = doc.GetElementsByTagName("nav")[0];
                    XmlNode navPoint = doc.GetElementsByTagName("ol")[0];
                    // tocList is reset and TOCsubList recreated before buildTOC, since buildTOC
                    // only appends to the field.
                    EPUBModel.Instance.tocList = new List<NavPoint>();
                    TOCsubList = new List<NavPoint>();
                    buildTOC(navPoint, 1, string.Empty);
                    // With IsTocFormatted the model gets only the level-1 entries, with their
                    // descendants nested under TOC; otherwise it gets the flat list in document
                    // order.
                    if (EPUBModel.Instance.IsTocFormatted)
                        EPUBModel.Instance.tocList = formateToc(TOCsubList);
                    else
                        EPUBModel.Instance.tocList = TOCsubList;

                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-83-: " + e.ToString());
                    parserTOCcheck(path);
                }
            }
            else
            {
                EPUBModel.Instance.IsToc = false;
            }
        }
        /// <summary>
        /// Stamps each flat entry's Index with its position, collects the level-1 entries as roots
        /// and lets populateChilds attach their descendants. populateChilds scans the TOCsubList
        /// field rather than this parameter, and both callers pass the field itself. Example:
        /// levels [1,2,2,3,1] give roots at 0 and 4; root 0 gets children 1 and 2, entry 2 gets
        /// child 3, and root 4 gets none.
        /// </summary>
        List<NavPoint> formateToc(List<NavPoint> TOCsubList)
        {
            List<NavPoint> tempTOCsubList = new List<NavPoint>();
            for (int i = 0; i < TOCsubList.Count; i++)
            {
                TOCsubList[i].Index = i;
                if (TOCsubList[i].Level == 1)
                {
                    tempTOCsubList.Add(TOCsubList[i]);
                    // Tag points the root at itself so populateChilds can read its Index and Level
                    // through it.
                    tempTOCsubList[tempTOCsubList.Count - 1].Tag = TOCsubList[i];
                }
            }
            for (int i = 0; i < tempTOCsubList.Count; i++)
            {
                populateChilds(tempTOCsubList[i]);
            }
            return tempTOCsubList;
        }
        /// <summary>
        /// Scans forward from just after the entry's Index and appends each entry exactly one level
        /// deeper to TOC, recursing into it. Entries two or more levels deeper are passed over here
        /// and picked up by that recursion. Index must already be set by formateToc.
        /// </summary>
        void populateChilds(NavPoint navPoint)
        {
            NavPoint previousNavPoint = (NavPoint)navPoint.Tag;
            for (int i = previousNavPoint.Index + 1; i < TOCsubList.Count; i++)
            {
                if (TOCsubList[i].Level == previousNavPoint.Level + 1)
                {
                    navPoint.TOC.Add(TOCsubList[i]);
                    navPoint.TOC[navPoint.TOC.Count - 1].Tag = TOCsubList[i];
                    populateChilds(navPoint.TOC[navPoint.TOC.Count - 1]);
                }
                // Reaching an entry at this level or above means the current subtree has ended.
                if (TOCsubList[i].Level <= previousNavPoint.Level)
                    break;
            }
        }
        /// <summary>
        /// Appends one NavPoint per li of the given list to TOCsubList. It then recurses into any
        /// ol among that item's own children with the level one higher, so each parent precedes its
        /// descendants, which is the order formateToc relies on.
        /// </summary>
        public void buildTOC(XmlNode navPoint, int level, string opfid)
        {
            string id = string.Empty;
            int playOrder = 0;
            string navLabel = string.Empty;
            string source = string.Empty;
            for (int i = 0; i < navPoint.ChildNodes.Count; i++)
            {
                NavPoint tocEntry = new NavPoint();
                XmlNode navPointNode = navPoint.ChildNodes[i];
                if (navPointNode.Name == "li")
                {
                    // The id is the item's position among its parent list's child nodes, so ids
                    // repeat across lists; for example, the first child of every list gets "0".
                    id = i.ToString();
                    source = string.Empty;
                    // The title is the whole text of the li's first child, normally its link.
                    navLabel = navPointNode.ChildNodes[0].InnerText;


                    XmlAttributeCollection contentAttr = navPointNode.ChildNodes[0].Attributes;
                    string anchor = string.Empty;
                    if (contentAttr != null && contentAttr.Count > 0 && contentAttr["href"] != null)
                    {
                        // Example: "text/ch1.xhtml#p3" gives source "text/ch1.xhtml" and anchor
                        // "#p3"; an href without "#" keeps the whole value and an empty anchor.
                        string[] srcValues = contentAttr["href"].Value.Split(new char[] { '#' });
                        if (contentAttr["href"].Value.Contains("#") == false)
                        {
                            source = contentAttr["href"].Value;
                            anchor = "";
                        }
                        else
                        {
                            source = srcValues[0];
                            anchor = "#" + srcValues[1];
                        }
                    }
                    // Resolves the file against the spine, matching either the full rawSource or
                    // only its file name after the last "/". Example: rawSource
                    // "OEBPS/text/ch1.xhtml" and href "ch1.xhtml#p3" match on the second test,
                    // giving source "OEBPS/text/ch1.xhtml#p3" and that spine item's ID. Without a
                    // match the source keeps the href's file part without the anchor, and opfid
                    // keeps the value it had from the parent call or an earlier item in this list.
                    for (int j = 0; j < EPUBModel.Instance.Spine.Count; j++)
                    {
                        string tempSource = EPUBModel.Instance.Spine.ElementAt(j).Value.rawSource;
                        tempSource = tempSource.Substring(tempSource.LastIndexOf("/") + 1);

                        if (EPUBModel.Instance.Spine.ElementAt(j).Value.rawSource == source)
                        {
                            opfid = EPUBModel.Instance.Spine.ElementAt(j).Value.ID;
                            source = EPUBModel.Instance.Spine.ElementAt(j).Value.rawSource + anchor;
                            break;
                        }
                        if (tempSource == source)
                        {
                            opfid = EPUBModel.Instance.Spine.ElementAt(j).Value.ID;
                            source = EPUBModel.Instance.Spine.ElementAt(j).Value.rawSource + anchor;
                            break;
                        }

                    }
                    tocEntry.Level = level;
                    tocEntry.Title = navLabel;
                    tocEntry.Source = source;
                    tocEntry.ID = id;
                    // playOrder is never changed in this method, so Order is 0 for every entry
                    // built here; position in TOCsubList carries the order instead.
                    tocEntry.Order = playOrder;
                    tocEntry.OpfId = opfid;

                }
                if (tocEntry.ID != null)
                    TOCsubList.Add(tocEntry);



                // Every child node, li or not, has its own children searched for ol elements.
                XmlNodeList childNodes = navPointNode.ChildNodes;

                for (int ii = 0; ii < childNodes.Count; ii++)
                {

                    if (childNodes[ii].Name == "ol")
                    {
                        // The level is raised only for the recursive call and restored afterwards,
                        // so later siblings keep the current level; opfid passes down, so nested
                        // items that match no spine item inherit the parent's ID.
                        level++;
                        buildTOC(childNodes[ii], level, opfid);
                        level--;
                    }
                }

            }

        }

        /// <summary>
        /// Runs the browser-based fallback; the file it reads is EPUBModel.Instance.tocPath, which
        /// parserTOC has already set to this path.
        /// </summary>
        public void parserTOCcheck(string path)
        {
            CreateTOCCheck();

        }
        /// <summary>
        /// Same STA thread pattern as Create, blocking until STAOperationCheck finishes.
        /// </summary>
        void CreateTOCCheck()
        {
            Thread thread = new Thread(STAOperationCheck);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }



        /// <summary>
        /// Browser fallback for parserTOC: follows the same steps as STAOperation, then also builds
        /// tocList from the same top-level ol, so one successful pass fills both parsedTOC and
        /// tocList.
        /// </summary>
        void STAOperationCheck()
        {
            string html = "";
            if (File.Exists(EPUBModel.Instance.tocPath))
            {
                MemoryStream ms = SymetricDEncrypt.DecryptMemoryStream(EPUBModel.Instance.tocPath, true);
                html = Encoding.UTF8.GetString(ms.ToArray());
                using (System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser())
                {
                    try
                    {

                        browser.DocumentText = html;
                        byte[] bytes = Encoding.UTF8.GetBytes(html);
                        ms = new MemoryStream(bytes);
                        ms.Flush();
                        // Position is reset to 0 so doc.Load reads the stream from its first byte.
                        ms.Position = 0;
                        while (browser.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete)
                        {
                            System.Windows.Forms.Application.DoEvents();
                        }
                        System.Windows.Forms.HtmlElementCollection navElements = browser.Document.GetElementsByTagName("nav");
                        if (navElements.Count <= 0)
                        {
                            EPUBModel.Instance.IsToc = false;
                            return;
                        }
                        else
                        {
                            EPUBModel.Instance.IsToc = true;
                            foreach (System.Windows.Forms.HtmlElement navElement in navElements)
                            {
                                if (navElement.GetAttribute("epub:type") == "toc")
                                {
                                    System.Windows.Forms.HtmlElementCollection listElements = browser.Document.GetElementsByTagName("ol");
                                    foreach (System.Windows.Forms.HtmlElement ol in listElements)
                                    {
                                        string response = ol.InnerText;

                                        Console.WriteLine(response);
                                        XmlDocument doc = new XmlDocument();
                                        doc.Load(ms);
                                        XmlNode nav = doc.GetElementsByTagName("nav")[0];
                                        XmlNode navPoint = doc.GetElementsByTagName("ol")[0];
                                        EPUBModel.Instance.parsedTOC = new Dictionary<int, string>();
                                        extractTOC(navPoint, 1, string.Empty);


                                        // The same node feeds both walks; extractTOC only reads
                                        // it, so buildTOC sees the same tree.
                                        EPUBModel.Instance.tocList = new List<NavPoint>();
                                        TOCsubList = new List<NavPoint>();
                                        buildTOC(navPoint, 1, string.Empty);
                                        if (EPUBModel.Instance.IsTocFormatted)
                                            EPUBModel.Instance.tocList = formateToc(TOCsubList);
                                        else
                                            EPUBModel.Instance.tocList = TOCsubList;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure clears IsToc; model data assigned before the exception stays
                        // as it was.
                        EPUBModel.Instance.IsToc = false;
                        System.Console.WriteLine(e.Message);                        
                        return;
                    }

                }

            }

        }

    }
}

/*
 * Parses an unpacked EPUB into the shared EPUBModel and ReaderViewModel singletons, then reports
 * completion or an error through events. Document resolves the package file through Container and
 * loads it. It then takes one of three paths. Pre-paginated books finish at once. Books marked as
 * video hand a sequence file to EPUBMedia. All other books pick a table-of-contents source, run
 * the matching parser, build Metadata and Spine, and finish once TOC raises its completion event.
 * Every file path built from book content is checked with IsInsideFolder, which confirms it
 * resolves under rootPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Model;
using System.IO;
using WinOfflineReader.Enum;

namespace WinOfflineReader.Epub

{
    class EPUB
    {
        public string containerPath { get; set; }
        public string rootPath { get; set; }

        public delegate void EPUBParserCompletedHandler();

        public delegate void EPUBParserErrorHandler(string val);

        /// <summary>
        /// Raised through TocCompleted with Invoke, so a handler must be attached before Document
        /// runs or the completion call throws.
        /// </summary>
        public event EPUBParserCompletedHandler OnParseComplete;

        /// <summary>
        /// Invoked directly as well, with "File not found" or "book format not support". It needs a
        /// subscriber for the same reason.
        /// </summary>
        public event EPUBParserErrorHandler OnParseError;



        public EPUB()
        {


        }
        /// <summary>
        /// containerPath and rootPath must be set first. rootPath is joined to relative paths by
        /// plain concatenation, so it needs its trailing separator. Exactly one of OnParseComplete
        /// or OnParseError ends each successful pass. For video books, that holds only when the
        /// sequence file exists or is absent; for TOC books, it holds only when TOC raises its
        /// event.
        /// </summary>
        public void Document()
        {
            Container container = new Container(containerPath);
            // Rejects a package path that escapes rootPath (for example through "..") or does not
            // exist. Either way it stops before anything is loaded.
            if (!IsInsideFolder(rootPath + container.file, rootPath) || !File.Exists(rootPath + container.file))
            {
                this.OnParseError("File not found");
                return;
            }


            XmlDocument opfDoc = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities referenced by the
            // package file.
            opfDoc.XmlResolver = null;

            opfDoc.Load(rootPath + container.file);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(opfDoc.NameTable);
            // The package usually uses a default namespace, which XPath cannot match without a
            // prefix. So the root's namespace is bound to "opfNS" for the queries below.
            nsmgr.AddNamespace("opfNS", opfDoc.DocumentElement.NamespaceURI);
            XmlNode packageNode = opfDoc.SelectSingleNode("//opfNS:package", nsmgr);
            // The version attribute is read without a null check, so a package element without it
            // throws here.
            EPUBModel.Instance.Version = packageNode.Attributes["version"].Value;

            //********FIX LAYOUT*********
            for (int i = 0; i < packageNode.ChildNodes.Count; i++)
            {
                XmlNode node = packageNode.ChildNodes.Item(i);
               

                if (node.Name == "metadata")
                {

                    for (int j = 0; j < node.ChildNodes.Count; j++)
                    {
                        XmlNode itemnodes = node.ChildNodes.Item(j);
                        if (itemnodes.Name == "meta")
                        {
                            if ((itemnodes.Attributes.Count > 0) &&
                                itemnodes.Attributes["property"] != null
                                && itemnodes.Attributes["property"].Value == "rendition:layout")
                            {
                                Console.WriteLine("Layout :: " + itemnodes.InnerText);

                                // Fixed-layout books end parsing here. No TOC, metadata or spine
                                // is built, and completion is raised synchronously.
                                if (itemnodes.InnerText == "pre-paginated")
                                {
                                    EPUBModel.Instance.isFixLayout = true;
                                    TocCompleted();
                                    return;
                                }
                            }

                        }

                    }
                }


            }
            //***FIX LAYOUT ENDS***

            if (packageNode.InnerXml.IndexOf("<dc:type>Video</dc:type>") > 0 && packageNode.InnerXml.IndexOf("<dc:format>application/x-ipcvideoncx+xml</dc:format>") > 0)
            {

                // Both marker strings must appear in the package's inner XML, at a position above
                // 0. xmlPath is cleared first, so a book without a videoSequence item keeps ""
                // rather than a value from an earlier book.
                ReaderViewModel.Instance.Book.xmlPath = "";
                for (int i = 0; i < packageNode.ChildNodes.Count; i++)
                {
                    XmlNode node = packageNode.ChildNodes.Item(i);
                    if (node.Name == "manifest")
                    {
                        for (int j = 0; j < node.ChildNodes.Count; j++)
                        {
                            Console.WriteLine(node.ChildNodes.Item(j).Name);
                            // Manifest items with ids videoSequence, index_page and cover_page are
                            // mapped to book paths, each only if it stays under rootPath.
                            // index_page and cover_page both set mediaCoverPage, so whichever
                            // comes later in the manifest wins.
                            if (node.ChildNodes.Item(j).Name == "item" && node.ChildNodes.Item(j).Attributes["id"].Value == "videoSequence" && IsInsideFolder(rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value, rootPath))
                                ReaderViewModel.Instance.Book.xmlPath = rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value;
                            if (node.ChildNodes.Item(j).Name == "item" && node.ChildNodes.Item(j).Attributes["id"].Value == "index_page" && IsInsideFolder(rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value, rootPath))
                                ReaderViewModel.Instance.Book.mediaCoverPage = rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value;
                            if (node.ChildNodes.Item(j).Name == "item" && node.ChildNodes.Item(j).Attributes["id"].Value == "cover_page" && IsInsideFolder(rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value, rootPath))
                                ReaderViewModel.Instance.Book.mediaCoverPage = rootPath + container.parentContainer + node.ChildNodes.Item(j).Attributes["href"].Value;
                        }
                        // Only the first manifest element is scanned.
                        break;
                    }
                }

                EPUBMedia mediaParser = new EPUBMedia();
                ReaderViewModel.Instance.Book.fileformat = BookType.VideoBook.Value;
                mediaParser.OnParseComplete += TocCompleted;
                // With "" or a missing file, parsing completes without any media list.
                if (File.Exists(ReaderViewModel.Instance.Book.xmlPath))
                    mediaParser.videoParsing(ReaderViewModel.Instance.Book.xmlPath, rootPath + container.parentContainer);
                else
                    TocCompleted();
            }
            else
            {

                // Matches item elements anywhere in the package, not only inside the manifest.
                XmlNodeList manifestItems = opfDoc.SelectNodes("//opfNS:item", nsmgr);

                string tocfile = string.Empty;

                string ncxFile = string.Empty;

                string ncx = "application/x-ipcncx+xml";

                Boolean adTocType = false;
                string adTocFilePath = string.Empty;

                Boolean gotype = false;
                string gotypePath = string.Empty;
                Boolean navtype = false;
                string navtypePath = string.Empty;

                foreach (XmlNode node in manifestItems)

                {

                    // Any item carrying a media-overlay attribute rejects the whole book, even if
                    // a TOC item was already found.
                    if (node.Attributes["media-overlay"] != null)
                    {
                        this.OnParseError("book format not support");
                        return;
                    }

                    string manifestID = node.Attributes["id"].Value;

                    string filetype = "";

                    // Takes the text between the first and second dot, not the last extension. For
                    // example, "toc.ncx" gives "ncx", but "toc.v2.ncx" gives "v2".
                    if (node.Attributes["href"].Value.Split('.').Count()>1)
                        filetype = node.Attributes["href"].Value.Split('.')[1].ToString(); //checking for ncx extension

                    string mediaType = node.Attributes["media-type"].Value;

                    string nodeProperties = string.Empty;
                    if (node.Attributes["properties"] != null && node.Attributes["properties"].ToString() != string.Empty)
                    {
                        nodeProperties = node.Attributes["properties"].Value;
                    }
                    string hrefPath = rootPath + container.parentContainer + node.Attributes["href"].Value;
                    // An item with this media type wins outright: the loop stops, so later ncx or
                    // nav items are ignored.
                    if (ncx == mediaType)
                    {
                        if (!IsInsideFolder(hrefPath, rootPath))
                            continue;
                        tocfile = node.Attributes["href"].Value;
                        adTocType = true;
                        adTocFilePath = rootPath + container.parentContainer + tocfile;
                        break;
                    }
                    else if (manifestID == "ncx" || filetype == "ncx")

                    {

                        // An item counts as NCX when its id is "ncx" or its second dotted segment
                        // is "ncx". tocfile keeps the most recent match, so gotype, once true,
                        // always pairs with the last NCX href.
                        if (!IsInsideFolder(hrefPath, rootPath))
                            continue;

                        tocfile = node.Attributes["href"].Value;

                        gotype = true;
                        gotypePath = rootPath + container.parentContainer + tocfile;

                    }
                    else if (nodeProperties == "nav")
                    {
                        // properties must equal "nav" exactly, so a value like "nav scripted" does
                        // not match. Clearing gotype means a nav item after an NCX item takes
                        // over, while an NCX item after a nav item restores the NCX choice.
                        if (!IsInsideFolder(hrefPath, rootPath))
                            continue;
                        tocfile = node.Attributes["href"].Value;
                        navtype = true;
                        gotype = false;
                        navtypePath = rootPath + container.parentContainer + tocfile;
                    }
                }



                // Priority is adv, then ncx, then nav. When nothing matched, no parser runs, and
                // IsToc, tocType and tocPath are left as they were.
                if (adTocType)
                {
                    EPUBModel.Instance.IsToc = true;
                    EPUBModel.Instance.tocType = "adv";
                    EPUBModel.Instance.tocPath = adTocFilePath;
                    AdvParser adv = new AdvParser();
                    adv.parser();
                }
                else if (gotype)
                {
                    EPUBModel.Instance.IsToc = true;
                    EPUBModel.Instance.tocType = "ncx";
                    EPUBModel.Instance.tocPath = rootPath + container.parentContainer + tocfile;
                    NcxParser ncxParser = new NcxParser();
                    ncxParser.parser();
                }
                else if (navtype)
                {
                    EPUBModel.Instance.IsToc = true;
                    EPUBModel.Instance.tocType = "nav";
                    EPUBModel.Instance.tocPath = navtypePath;
                    NavParser nav = new NavParser();
                    nav.parser();

                }

                Dictionary<int, string> spineItems = new Dictionary<int, string>();

                Metadata metadata = new Metadata(opfDoc, nsmgr);
                // Spine receives parsedTOC after the TOC parser above has run, so it sees that
                // parser's result.
                Spine spine = new Spine(opfDoc, nsmgr, rootPath + container.parentContainer, EPUBModel.Instance.parsedTOC);
                GC.Collect();

                // The image copy applies only to adv TOCs and runs before TOC.Execute.
                if (EPUBModel.Instance.tocType == "adv")
                {
                    copyAvdImage(rootPath);
                }
                TOC toc = new TOC();
                // The handler is attached before Execute, so a TOC that completes synchronously
                // still raises OnParseComplete.
                toc.TocCompletedEvent += TocCompleted;

                toc.Execute(EPUBModel.Instance.tocPath);
            }


        }

        /// <summary>
        /// Each image named in HtmlImages and each thumbnail in enhAssestsList is located by file
        /// name anywhere under rootPath. Each match is decrypted into the folder of the referenced
        /// path, which is created if needed. HtmlImages is read without a null check, while
        /// enhAssestsList may be null.
        /// </summary>
        private void copyAvdImage(string rootPath)
        {
            try
            {
                string destFolder = "";
                if (EPUBModel.Instance.HtmlImages.Count > 0 || EPUBModel.Instance.enhAssestsList?.Count > 0)
                {
                    for (int i = 0; i < EPUBModel.Instance.HtmlImages.Count; i++)
                    {
                        destFolder = System.IO.Path.GetDirectoryName(EPUBModel.Instance.HtmlImages.ElementAt(i).ReferencePath);
                        if (!System.IO.Directory.Exists(destFolder))
                            System.IO.Directory.CreateDirectory(destFolder);

                        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(rootPath);

                        System.IO.FileInfo originalFilePath = new System.IO.FileInfo(EPUBModel.Instance.HtmlImages.ElementAt(i).ReferencePath);

                        // Matches by bare file name across all subfolders. Several files with the
                        // same name all decrypt to the same destination path.
                        System.IO.FileInfo[] fis = dir.GetFiles(originalFilePath.Name, System.IO.SearchOption.AllDirectories);

                        foreach (var fileInfo in fis)
                        {
                            string[] allowedImageExtensions = new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
                            // Contains compares extensions exactly, so ".JPG" or ".PNG" files are
                            // not matched.
                            if (allowedImageExtensions.Contains(fileInfo.Extension))
                            {
                                string destImagePath = destFolder + @"\" + System.IO.Path.GetFileName(fileInfo.FullName);

                                // Any match whose full path contains \assets\css\logo.png is left
                                // out.
                                if (fileInfo.FullName.IndexOf(@"\assets\css\logo.png") < 0)
                                {
                                    System.Console.WriteLine("Image :" + destImagePath.ToString());
                                    WinOfflineReader.Utils.SymetricDEncrypt.DecryptImgFile(fileInfo.FullName, destImagePath, ReaderViewModel.Instance.encryptKey);
                                }
                            }
                            else
                            {
                                System.Console.WriteLine("None of those ");
                            }
                        }
                    }


                    if (EPUBModel.Instance.enhAssestsList != null)
                    {
                        if (EPUBModel.Instance.enhAssestsList.Count > 0)
                        {
                            for (int i = 0; i < EPUBModel.Instance.enhAssestsList.Count; i++)
                            {
                                destFolder = System.IO.Path.GetDirectoryName(EPUBModel.Instance.enhAssestsList.ElementAt(i).ThumbSrc);
                                if (!System.IO.Directory.Exists(destFolder))
                                    System.IO.Directory.CreateDirectory(destFolder);

                                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(rootPath);

                                System.IO.FileInfo originalFilePath = new System.IO.FileInfo(EPUBModel.Instance.enhAssestsList.ElementAt(i).ThumbSrc);

                                System.IO.FileInfo[] fis = dir.GetFiles(originalFilePath.Name, System.IO.SearchOption.AllDirectories);



                                foreach (var fileInfo in fis)
                                {
                                    string[] allowedHtmlExtensions = new string[] { ".html", ".xhtml", ".htm" };
                                    string[] allowedImageExtensions = new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

                                    if (allowedImageExtensions.Contains(fileInfo.Extension))
                                    {
                                        string destImagePath = destFolder + @"\" + System.IO.Path.GetFileName(fileInfo.FullName);

                                        if (fileInfo.FullName.IndexOf(@"\assets\css\logo.png") < 0)
                                        {
                                            System.Console.WriteLine("Image :" + destImagePath.ToString());
                                            WinOfflineReader.Utils.SymetricDEncrypt.DecryptImgFile(fileInfo.FullName, destImagePath, ReaderViewModel.Instance.encryptKey);
                                        }
                                    }

                                    // HTML assets are decrypted with DecryptFile, which is given
                                    // no key, unlike images. An image file also reaches the else
                                    // branch and logs "None of those".
                                    if (allowedHtmlExtensions.Contains(fileInfo.Extension))
                                    {
                                        string destHtmlPath = destFolder + @"\" + System.IO.Path.GetFileName(fileInfo.FullName);
                                        WinOfflineReader.Utils.SymetricDEncrypt.DecryptFile(fileInfo.FullName, destHtmlPath);
                                    }
                                    else
                                    {
                                        System.Console.WriteLine("None of those ");
                                    }

                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ex " + ex.Message);
            }
        }

        
/// <summary>
/// Shared by the fixed-layout, video and TOC paths as the single point that raises OnParseComplete.
/// </summary>
private void TocCompleted()
        {
            OnParseComplete.Invoke();
        }

        /// <summary>
        /// Resolves both paths and requires the target to start with the base, ignoring case. For
        /// example, base "C:\b\" and path "C:\b\OEBPS\..\..\x.opf" resolve to "C:\x.opf", giving
        /// false. An empty base means the current directory plus a separator. Invalid paths that
        /// make GetFullPath throw give false.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            try
            {
                string basePath = string.IsNullOrEmpty(baseFolder)
                    ? Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                    : Path.GetFullPath(baseFolder);
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}

// Stand-in for PDFTron PDFNet (namespace pdftron.PDF, documents, pages and annotations): only the
// members WinOfflineReader calls. Nothing is drawn and a file is read only to count its pages: a
// document is a list of pages and each page a list of annotations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using pdftron.Common;
using pdftron.SDF;

namespace pdftron.PDF
{
    /// <summary>
    /// A document: the pages it holds, in order. Opened from a file, it gets one page for each
    /// page object in the file and is marked protected when the file has an encryption dictionary.
    /// </summary>
    public class PDFDoc : IDisposable
    {
        internal readonly List<Page> pages = new List<Page>();
        private readonly string file_name = "";
        private readonly bool encrypted;
        private SecurityHandler security_handler;
        private bool modified;

        public PDFDoc()
        {
        }

        public PDFDoc(string filepath)
        {
            if (!File.Exists(filepath))
                throw new PDFNetException("Cannot open file: " + filepath);
            string text = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(filepath));
            if (text.IndexOf("%PDF", 0, Math.Min(1024, text.Length), StringComparison.Ordinal) < 0)
                throw new PDFNetException("Not a PDF file: " + filepath);
            file_name = filepath;
            encrypted = text.Contains("/Encrypt");
            int count = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            for (int i = 0; i < count; i++)
                pages.Add(new Page(this));
        }

        /// <summary>
        /// An unprotected document needs nothing. A protected one asks the handler registered for
        /// "Standard" security for the password; if there is none, or it gives none, the document
        /// stays locked and false is returned.
        /// </summary>
        public bool InitSecurityHandler()
        {
            if (!encrypted || security_handler != null)
                return true;
            SecurityDescriptor descriptor = SecurityManagerSingleton.Instance().Find("Standard");
            if (descriptor == null)
                return false;
            // The encryption dictionary is not read, so no key length or revision is passed on.
            SecurityHandler handler = descriptor.Create("Standard", 0, 0);
            if (handler.GetAuthorizationData(SecurityHandler.Permission.e_doc_open))
            {
                security_handler = handler;
                return true;
            }
            handler.AuthorizeFailed();
            return false;
        }

        public void SetSecurityHandler(SecurityHandler handler)
        {
            security_handler = handler;
            modified = true;
        }

        public int GetPageCount()
        {
            return pages.Count;
        }

        /// <summary>
        /// Pages are numbered from 1; a number out of range gives null.
        /// </summary>
        public Page GetPage(int page_num)
        {
            if (page_num < 1 || page_num > pages.Count)
                return null;
            return pages[page_num - 1];
        }

        public PageIterator GetPageIterator()
        {
            return new PageIterator(this, 0);
        }

        public PageIterator GetPageIterator(int page_number)
        {
            return new PageIterator(this, page_number - 1);
        }

        public Page PageCreate()
        {
            return new Page(this);
        }

        public void PagePushBack(Page page)
        {
            pages.Add(page.CopyFor(this));
            modified = true;
        }

        /// <summary>
        /// Inserts a copy of the page in front of the iterator's page (at the end if the iterator
        /// is past the last page).
        /// </summary>
        public void PageInsert(PageIterator where, Page page)
        {
            int index = Math.Max(0, Math.Min(where.index, pages.Count));
            pages.Insert(index, page.CopyFor(this));
            modified = true;
        }

        /// <summary>
        /// The stand-in reads no outline, so the first bookmark is never valid.
        /// </summary>
        public Bookmark GetFirstBookmark()
        {
            return new Bookmark();
        }

        public string GetFileName()
        {
            return file_name;
        }

        public bool IsModified()
        {
            return modified;
        }

        internal void SetModified()
        {
            modified = true;
        }

        // The stand-in's document holds no native state, so the locks guard nothing.
        public void Lock()
        {
        }

        public void Unlock()
        {
        }

        public void LockRead()
        {
        }

        public void UnlockRead()
        {
        }

        public void RefreshFieldAppearances()
        {
        }

        /// <summary>
        /// The stand-in cannot write a PDF: a document opened from a file is saved as an unchanged
        /// copy of that file, and one built in memory writes nothing.
        /// </summary>
        public void Save(string path, SDFDoc.SaveOptions flags)
        {
            if (file_name != "" && Path.GetFullPath(file_name) != Path.GetFullPath(path))
                File.Copy(file_name, path, true);
            modified = false;
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class PageIterator
    {
        private readonly PDFDoc doc;
        internal int index;

        internal PageIterator(PDFDoc doc, int index)
        {
            this.doc = doc;
            this.index = index;
        }

        public Page Current()
        {
            return index >= 0 && index < doc.pages.Count ? doc.pages[index] : null;
        }

        public void Next()
        {
            index++;
        }

        /// <summary>
        /// True while the iterator is on a page.
        /// </summary>
        public bool HasNext()
        {
            return index >= 0 && index < doc.pages.Count;
        }
    }

    /// <summary>
    /// A page: its boxes and the annotations pushed onto it. A new page is US Letter size.
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Quarter turns clockwise, 0 to 3; only the ones the callers name are listed.
        /// </summary>
        public enum Rotate
        {
            e_0 = 0,
            e_270 = 3
        }

        private readonly PDFDoc doc;
        private readonly List<Obj> annots = new List<Obj>();
        private Rect media_box = new Rect(0, 0, 612, 792);
        private Rect crop_box = new Rect(0, 0, 612, 792);

        internal Page(PDFDoc doc)
        {
            this.doc = doc;
        }

        internal Page CopyFor(PDFDoc target)
        {
            Page copy = new Page(target);
            copy.media_box = media_box;
            copy.crop_box = crop_box;
            copy.annots.AddRange(annots);
            return copy;
        }

        /// <summary>
        /// 1-based position in its document, 0 while the page is not in it.
        /// </summary>
        public int GetIndex()
        {
            return doc.pages.IndexOf(this) + 1;
        }

        public double GetPageWidth()
        {
            return crop_box.Width();
        }

        public double GetPageHeight()
        {
            return crop_box.Height();
        }

        public void SetCropBox(Rect box)
        {
            crop_box = new Rect(box.x1, box.y1, box.x2, box.y2);
        }

        public void SetMediaBox(Rect box)
        {
            media_box = new Rect(box.x1, box.y1, box.x2, box.y2);
        }

        public int GetNumAnnots()
        {
            return annots.Count;
        }

        public Annot GetAnnot(int index)
        {
            return new Annot(annots[index]);
        }

        public void AnnotPushBack(Annot annot)
        {
            annot.GetSDFObj().Put("P", this);
            annots.Add(annot.GetSDFObj());
            doc.SetModified();
        }

        public void AnnotRemove(Annot annot)
        {
            if (annots.Remove(annot.GetSDFObj()))
                doc.SetModified();
        }
    }

    public class Rect
    {
        public double x1, y1, x2, y2;

        public Rect()
        {
        }

        public Rect(double x1, double y1, double x2, double y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
        }

        public double Width()
        {
            return Math.Abs(x2 - x1);
        }

        public double Height()
        {
            return Math.Abs(y2 - y1);
        }
    }

    public class ColorPt
    {
        private readonly double[] c;

        public ColorPt(double x, double y, double z)
        {
            c = new double[] { x, y, z };
        }
    }

    /// <summary>
    /// An annotation. Its data lives in its Obj, so every Annot made from the same Obj (for
    /// example by Page.GetAnnot) sees the same contents, colour and page.
    /// </summary>
    public class Annot
    {
        public enum Type
        {
            e_Link,
            e_Highlight,
            e_Underline,
            e_Popup,
            e_Widget,
            e_3D
        }

        [Flags]
        public enum Flag
        {
            e_hidden = 2
        }

        private readonly Obj obj;

        public Annot(Obj d)
        {
            obj = d;
        }

        public static Annot Create(PDFDoc doc, Type type, Rect pos)
        {
            Obj d = new Obj();
            d.Put("Subtype", type);
            d.Put("Rect", new Rect(pos.x1, pos.y1, pos.x2, pos.y2));
            d.Put("F", (Flag)0);
            d.Put("Contents", "");
            return new Annot(d);
        }

        internal Obj GetSDFObj()
        {
            return obj;
        }

        public bool IsValid()
        {
            return obj != null && obj.GetValue("Subtype") is Type;
        }

        public new Type GetType()
        {
            return (Type)obj.GetValue("Subtype");
        }

        public bool GetFlag(Flag flag)
        {
            object flags = obj.GetValue("F");
            return flags is Flag && (((Flag)flags) & flag) != 0;
        }

        public string GetContents()
        {
            return obj.GetValue("Contents") as string;
        }

        public void SetContents(string contents)
        {
            obj.Put("Contents", contents);
        }

        public void SetColor(ColorPt color)
        {
            obj.Put("C", color);
        }

        public void SetAppearance(Obj app_stream)
        {
            obj.Put("AP", app_stream);
        }

        // Appearances are not drawn by the stand-in.
        public void RefreshAppearance()
        {
        }

        public Page GetPage()
        {
            return obj.GetValue("P") as Page;
        }

        public Rect GetRect()
        {
            Rect r = (Rect)obj.GetValue("Rect");
            return new Rect(r.x1, r.y1, r.x2, r.y2);
        }

        public Rect GetVisibleContentBox()
        {
            return GetRect();
        }
    }

    public class Action
    {
        public enum Type
        {
            e_GoTo,
            e_URI
        }

        private readonly Obj obj;

        internal Action(Obj obj)
        {
            this.obj = obj;
        }

        public bool IsValid()
        {
            return obj != null && obj.GetValue("S") is Type;
        }

        public new Type GetType()
        {
            return (Type)obj.GetValue("S");
        }

        public Destination GetDest()
        {
            return new Destination(obj == null ? null : obj.GetValue("D") as Page);
        }

        public Obj GetSDFObj()
        {
            return obj;
        }
    }

    public class Destination
    {
        private readonly Page page;

        internal Destination(Page page)
        {
            this.page = page;
        }

        public bool IsValid()
        {
            return page != null;
        }

        public Page GetPage()
        {
            return page;
        }
    }

    /// <summary>
    /// An outline entry. The stand-in reads no outline, so a document has no bookmarks and every
    /// Bookmark is an invalid one with no title, neighbours or children.
    /// </summary>
    public class Bookmark
    {
        internal Bookmark()
        {
        }

        public bool IsValid()
        {
            return false;
        }

        public string GetTitle()
        {
            return "";
        }

        public Bookmark GetNext()
        {
            return new Bookmark();
        }

        public Bookmark GetParent()
        {
            return new Bookmark();
        }

        public Bookmark GetFirstChild()
        {
            return new Bookmark();
        }

        public bool HasChildren()
        {
            return false;
        }

        public int GetIndent()
        {
            return 0;
        }

        public bool IsOpen()
        {
            return false;
        }

        public Action GetAction()
        {
            return new Action(null);
        }
    }
}

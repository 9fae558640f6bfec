using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using WinOfflineReader.Model;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Writes and reads the XFDF (Adobe XML Forms Data Format) that PDF highlights and notes
    /// carry on the annotation server. A highlight is a &lt;highlight&gt; (or &lt;underline&gt;)
    /// element whose rect is the stored x1,y1,x2,y2 and whose coords are the stored quad
    /// points; a note is a &lt;text&gt; element. The readers take the attribute and element text
    /// exactly as written, so SyncCommand can replace them in the XFDF string.
    /// </summary>
    public class XfdfParser
    {
        private static readonly XNamespace Xfdf = "http://ns.adobe.com/xfdf/";

        /// <summary>
        /// A new annotation name.
        /// </summary>
        public string GeneratePdfAnnotationId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// An underline (underline == "underline") is written as &lt;underline&gt;. The page
        /// index starts at 0.
        /// </summary>
        public string GetHighlightXfdfString(PDFHighlight highlight, string id, int page)
        {
            string elementName = highlight.underline == "underline" ? "underline" : "highlight";
            XElement annot = CreateAnnot(elementName, page, highlight.X1, highlight.Y1, highlight.X2, highlight.Y2, highlight.color_code, id);
            if (!string.IsNullOrEmpty(highlight.XFDFCoordinates))
            {
                annot.Add(new XAttribute("coords", highlight.XFDFCoordinates));
            }
            annot.Add(new XElement(Xfdf + "contents", highlight.selectedtext ?? ""));
            return ToXfdfString(annot);
        }

        /// <summary>
        /// The note text goes into &lt;contents&gt;. The page index starts at 0.
        /// </summary>
        public string GetNoteXfdfString(PDFNoteModel note, string id, int page)
        {
            XElement annot = CreateAnnot("text", page, note.x1, note.y1, note.x2, note.y2, note.note_color, id);
            annot.Add(new XAttribute("icon", "Comment"));
            annot.Add(new XElement(Xfdf + "contents", note.note_description ?? ""));
            return ToXfdfString(annot);
        }

        /// <summary>
        /// "#RRGGBB" (or "#AARRGGBB", whose alpha is dropped) to {R, G, B}. Other input gives one
        /// value per pair of hex digits, for example none for "".
        /// </summary>
        public int[] HexToColor(string hex)
        {
            string digits = hex.TrimStart('#');
            if (digits.Length == 8)
            {
                digits = digits.Substring(2);
            }
            int[] color = new int[digits.Length / 2];
            for (int i = 0; i < color.Length; i++)
            {
                color[i] = int.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return color;
        }

        /// <summary>
        /// The color attribute of the first annotation, for example "#FFFF00"; "" when there is
        /// none.
        /// </summary>
        public string GetColorFromXfdf(string xfdf)
        {
            return Regex.Match(xfdf, "\\scolor=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// The text of the first &lt;contents&gt; element, still XML-escaped as in the XFDF; ""
        /// when there is none.
        /// </summary>
        public string GetOldNoteContent(string xfdf)
        {
            return Regex.Match(xfdf, "<contents>(.*?)</contents>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>
        /// The rect attribute of the first annotation split into x1, y1, x2, y2.
        /// </summary>
        public string[] GetCoordinates(string xfdf)
        {
            string rect = Regex.Match(xfdf, "\\srect=\"([^\"]*)\"").Groups[1].Value;
            return rect.Split(',');
        }

        private static XElement CreateAnnot(string elementName, int page, string x1, string y1, string x2, string y2, string color, string id)
        {
            string date = "D:" + DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
            return new XElement(Xfdf + elementName,
                new XAttribute("page", page),
                new XAttribute("rect", x1 + "," + y1 + "," + x2 + "," + y2),
                new XAttribute("color", color ?? ""),
                new XAttribute("name", id),
                new XAttribute("flags", "print"),
                new XAttribute("date", date),
                new XAttribute("creationdate", date));
        }

        private static string ToXfdfString(XElement annot)
        {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "UTF-8", null),
                new XElement(Xfdf + "xfdf",
                    new XAttribute("xmlns", Xfdf.NamespaceName),
                    new XAttribute(XNamespace.Xml + "space", "preserve"),
                    new XElement(Xfdf + "annots", annot)));
            return doc.Declaration + doc.ToString(SaveOptions.DisableFormatting);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Epub
{
    /// <summary>
    /// Reads the reading order of the book and the chapters in it. Fills EPUBModel.Instance.Spine
    /// (spine position → OPFItem), DictChapters (item id → chapter HTML, in spine order) and
    /// HtmlImages (the decrypted images of each chapter, written to disk by the views just before
    /// the chapter loads).
    /// </summary>
    class Spine
    {
        /// <summary>
        /// Extensions the download encrypts as text and as images (DownloadBookCommand
        /// encryptEpubContent). The comparison is case-sensitive there, so it is here too.
        /// </summary>
        private static readonly string[] textType = { ".html", ".xhtml", ".htm" };
        private static readonly string[] imageType = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

        /// <summary>
        /// An img tag, or an SVG image tag.
        /// </summary>
        private static readonly Regex imageTag = new Regex(@"<(img|image)\b[^>]*>", RegexOptions.IgnoreCase);
        /// <summary>
        /// The attribute holding the image path: src on img, href or xlink:href on image.
        /// </summary>
        private static readonly Regex imageAttribute = new Regex(@"(\s(?:src|xlink:href|href)\s*=\s*)([""'])(.*?)\2", RegexOptions.IgnoreCase);

        /// <summary>
        /// Walks the OPF spine in order against the manifest. opfFolderPath is the folder of the
        /// OPF with a trailing separator; manifest hrefs are relative to it. An itemref whose idref
        /// names no manifest item is left out.
        /// </summary>
        public Spine(XmlDocument opfDoc, XmlNamespaceManager nsmgr, string opfFolderPath, Dictionary<int, string> parsedTOC)
        {
            Dictionary<string, string> manifest = new Dictionary<string, string>();
            foreach (XmlNode item in opfDoc.SelectNodes("//opfNS:manifest/opfNS:item", nsmgr))
            {
                if (item.Attributes["id"] != null && item.Attributes["href"] != null && !manifest.ContainsKey(item.Attributes["id"].Value))
                {
                    manifest.Add(item.Attributes["id"].Value, item.Attributes["href"].Value);
                }
            }

            EPUBModel.Instance.Spine = new Dictionary<int, OPFItem>();
            int index = 0;
            foreach (XmlNode itemRef in opfDoc.SelectNodes("//opfNS:spine/opfNS:itemref", nsmgr))
            {
                string idref = itemRef.Attributes["idref"] != null ? itemRef.Attributes["idref"].Value : "";
                if (!manifest.ContainsKey(idref))
                    continue;

                string href = manifest[idref];
                EPUBModel.Instance.Spine.Add(index, new OPFItem(idref, opfFolderPath + href, href));
                index++;
            }

            EPUBModel.Instance.DictChapters = readChapters();
        }

        /// <summary>
        /// For fixed-layout books: SpineParserCommand has just filled EPUBModel.Instance.Spine from
        /// the epub.js spine, with the full path of each chapter it found under the book folder
        /// (rootPath; contentPath is the last chapter found). The chapters are read from those
        /// paths as the constructor reads them, and HtmlImages is filled the same way.
        /// </summary>
        public static Dictionary<string, string> ChapterHtmlDictionary(string contentPath, string rootPath)
        {
            return readChapters();
        }

        /// <summary>
        /// Reads every spine item in order: chapter files are decrypted, and each encrypted image
        /// they name is decrypted into HtmlImages, with the tag pointed at the copy the views
        /// write. Resets HtmlImages.
        /// </summary>
        private static Dictionary<string, string> readChapters()
        {
            Dictionary<string, string> chapters = new Dictionary<string, string>();
            EPUBModel.Instance.HtmlImages = new ObservableCollection<HtmlImage>();

            // One folder for all copies, inside the scratch folder of the book that
            // EpubPageSnapshotCommand also uses; DeleteImageDirectory removes it as a whole.
            string imageFolder = Path.Combine(RandomDirectory.createRandomDirectory(), ReaderViewModel.Instance.Book.dams_id, "images");

            foreach (KeyValuePair<int, OPFItem> item in EPUBModel.Instance.Spine)
            {
                bool encrypted = textType.Contains(Path.GetExtension(item.Value.Source));
                MemoryStream ms = SymetricDEncrypt.DecryptMemoryStream(item.Value.Source, encrypted);
                string html = Encoding.UTF8.GetString(ms.ToArray());

                html = processImages(html, item.Key, Path.GetDirectoryName(item.Value.Source), imageFolder);
                chapters.Add(item.Value.ID, html);
            }
            return chapters;
        }

        /// <summary>
        /// Images are named relative to the chapter file. Only files the download encrypted are
        /// taken (the same extensions, and not assets\css\logo.png); links to other files, web
        /// addresses and data URIs stay as they are and load from the book folder.
        /// </summary>
        private static string processImages(string html, int chapterNo, string chapterFolder, string imageFolder)
        {
            return imageTag.Replace(html, tag => imageAttribute.Replace(tag.Value, attribute =>
            {
                string value = attribute.Groups[3].Value;
                if (value == "" || value.StartsWith("data:") || value.StartsWith("#") || value.Contains("://"))
                    return attribute.Value;

                string relativePath = Uri.UnescapeDataString(value.Split('#', '?')[0]);
                string imagePath;
                try
                {
                    imagePath = Path.GetFullPath(Path.Combine(chapterFolder, relativePath));
                }
                catch (Exception)
                {
                    return attribute.Value;
                }

                if (!imageType.Contains(Path.GetExtension(imagePath)) || imagePath.IndexOf(@"\assets\css\logo.png") >= 0 || !File.Exists(imagePath))
                    return attribute.Value;

                string referencePath = Path.Combine(imageFolder, Path.GetFileName(imagePath));
                if (!EPUBModel.Instance.HtmlImages.Any(x => x.ChapterNo == chapterNo && x.ReferencePath == referencePath))
                {
                    EPUBModel.Instance.HtmlImages.Add(new HtmlImage
                    {
                        ChapterNo = chapterNo,
                        ImageHtml = SymetricDEncrypt.DecryptImgFile(imagePath, ReaderViewModel.Instance.encryptKey),
                        ReferencePath = referencePath
                    });
                }
                return attribute.Groups[1].Value + attribute.Groups[2].Value + new Uri(referencePath).AbsoluteUri + attribute.Groups[2].Value;
            }));
        }
    }
}

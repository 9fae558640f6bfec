/*
 * Reads an EPUB container document to find the package (OPF) file path and the folder that holds
 * it. EPUB joins manifest hrefs onto that folder. The constructor loads the document at once, so
 * the path passed in must already point at the container file.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace WinOfflineReader.Epub
{
    class Container
    {
        public string file { get; set; }
        public string mediaType { get; set; }
        public string parentContainer { get; set; }
        public string containerPath { get; set; }
        public Container(string p)
        {
            containerPath = p;
            file = getOPFPath();
            mediaType = "application / oebps - package + xml";
            // Keeps everything up to and including the last slash. For example,
            // "OEBPS/content.opf" gives "OEBPS/", and a path with no slash gives "" because
            // LastIndexOf returns -1.
            parentContainer = file.Substring(0, file.LastIndexOf("/", file.Length - 1) + 1);
            Console.WriteLine("parentContainer::" + parentContainer);
        }
        private string getOPFPath()
        {
            string containerXMLPath = string.Empty;
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
                using (XmlReader reader = XmlReader.Create(containerPath, settings))
                {
                    XDocument doc = XDocument.Load(reader);
                    XNamespace ns = "urn:oasis:names:tc:opendocument:xmlns:container";
                    // Takes the full-path attribute of the first rootfile element in the container
                    // namespace. Any load or parse exception is logged, and whatever
                    // containerXMLPath holds is returned.
                    containerXMLPath = (from path in doc.Descendants(ns + "rootfile") select (string)path.Attribute("full-path")).FirstOrDefault();

                    return containerXMLPath;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error Loading Container XML file" + ex.Message);
                return containerXMLPath;
            }
        }
    }
}

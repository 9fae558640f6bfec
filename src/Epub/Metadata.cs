/*
 * Registers the Dublin Core prefix on the shared namespace manager and stores the first dc:title
 * text as EPUBModel's title; a missing title throws.
 */
using System;
using System.Xml;
using WinOfflineReader.Model;

namespace WinOfflineReader.Epub
{
    class Metadata
    {
        public Metadata(XmlDocument opfDoc, XmlNamespaceManager nsmgr)
        {
            nsmgr.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");

            XmlNode containerNode = opfDoc.SelectSingleNode("//dc:title", nsmgr);

            EPUBModel.Instance.Title = containerNode.InnerText;

            Console.WriteLine("Title::"+containerNode.InnerText);

        }
    }
}

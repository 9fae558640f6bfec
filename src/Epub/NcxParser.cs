/*
 * Reads an NCX table of contents from EPUBModel.Instance.tocPath on disk, without decryption, and
 * fills the same model fields as the navigation-document parser. parser and extractTOC map each
 * top-level navPoint's playOrder to its content file in parsedTOC. parserTOC and buildTOC collect
 * every navPoint, nested ones included, into a flat NavPoint list that formateToc and
 * populateChilds turn into a tree when IsTocFormatted is set. Both walks start from the first
 * navMap element and add nothing if it is absent. A failed XmlDocument load is logged and the
 * method returns, leaving the model fields as they were.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Xps.Packaging;
using System.Xml;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;

namespace WinOfflineReader.Epub
{
    class NcxParser
    {
        /// <summary>
        /// Flat list of entries in document order, filled by buildTOC and read by position in
        /// formateToc and populateChilds.
        /// </summary>
        List<NavPoint> TOCsubList;

        public void parser()
        {
            if (File.Exists(EPUBModel.Instance.tocPath))
            {

                System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Load(EPUBModel.Instance.tocPath);
                System.Xml.XmlReader xmlReader = xdoc.CreateReader();
                XmlDocument doc = new XmlDocument();
                XmlNode xmlNode = null;
                try
                {
                   doc.Load(xmlReader);
                }
                catch(Exception e)
                {
                    Console.WriteLine("Message :-71-: " + e.ToString());
                    return;
                }
                 // A missing navMap leaves xmlNode null; extractTOC then does nothing and
                 // parsedTOC stays empty.
                 xmlNode = doc.GetElementsByTagName("navMap")[0];
                EPUBModel.Instance.parsedTOC = new Dictionary<int, string>();
                extractTOC(xmlNode, 1, string.Empty);
            }
            else
            {
                EPUBModel.Instance.IsToc = false;
            }
        }
        /// <summary>
        /// Walks only the direct children of navMap, so nested navPoints never reach parsedTOC. A
        /// node with at least two child nodes must carry id and playOrder attributes, and its
        /// content element must be one of its first two children.
        /// </summary>
        private void extractTOC(XmlNode navPoint, int level, string opfid)
        {
            string id = string.Empty;
            int playOrder = 0;
            string navLabel = string.Empty;
            string source = string.Empty;
            if (navPoint != null)
            {
                for (int i = 0; i < navPoint.ChildNodes.Count; i++)
                {
                    NavPoint tocEntry = new NavPoint();
                    XmlNode navPointNode = navPoint.ChildNodes[i];
                    if (navPointNode.HasChildNodes)
                    {
                        if (navPointNode.ChildNodes.Count >= 2)
                        {
                            id = navPointNode.Attributes["id"].Value;
                            // playOrder must be an integer string; Int32.Parse throws otherwise.
                            playOrder = Int32.Parse(navPointNode.Attributes["playOrder"].Value);
                            for (int childIndex = 0; childIndex < 2; childIndex++)
                            {
                                if (navPointNode.ChildNodes[childIndex].Name == "content")
                                {
                                    int playPrevIndex = 0;
                                    // If this playOrder equals the key at the end of the
                                    // dictionary's key sequence, it is raised by one. Example:
                                    // with keys 1, 2 and 3 stored, a navPoint with playOrder 3 is
                                    // stored under 4.
                                    if (EPUBModel.Instance.parsedTOC.Count > 0)
                                    {
                                        playPrevIndex = EPUBModel.Instance.parsedTOC.Keys.ElementAt(EPUBModel.Instance.parsedTOC.Count - 1);
                                        System.Console.WriteLine(playOrder.ToString() + " // " + playPrevIndex.ToString());
                                        if (playOrder == playPrevIndex)
                                            playOrder++;
                                    }
                                    string[] srcValues = navPointNode.ChildNodes[childIndex].Attributes["src"].Value.Split(new char[] { '#' });
                                    // A plain src is stored under playOrder unless that key is
                                    // already taken, in which case the entry is dropped.
                                    if (navPointNode.ChildNodes[childIndex].Attributes["src"].Value.Contains("#") == false)
                                    {
                                        source = navPointNode.ChildNodes[childIndex].Attributes["src"].Value;
                                        if (!EPUBModel.Instance.parsedTOC.ContainsKey(playOrder))
                                        {
                                            EPUBModel.Instance.parsedTOC.Add(playOrder, source);
                                        }
                                    }
                                    else
                                    {
                                        // For a src with a fragment only the file part is stored,
                                        // and only if that file is not yet a value, so several
                                        // anchors into one file give one entry.
                                        if (!EPUBModel.Instance.parsedTOC.Values.Contains(srcValues[0]))
                                        {
                                            if (!EPUBModel.Instance.parsedTOC.ContainsKey(playOrder))
                                            {
                                                EPUBModel.Instance.parsedTOC.Add(playOrder, srcValues[0]);
                                            }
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
        /// Stores path as tocPath, builds the flat list from navMap and publishes it flat or nested
        /// according to IsTocFormatted; a failed load is logged and returns before tocList is
        /// reset.
        /// </summary>
        public void parserTOC(string path)
        {
            EPUBModel.Instance.tocPath = path;
            if (File.Exists(EPUBModel.Instance.tocPath))
            {

                System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Load(EPUBModel.Instance.tocPath);
                System.Xml.XmlReader xmlReader = xdoc.CreateReader();
                XmlDocument doc = new XmlDocument();
                XmlNode xmlNode = null;
                try
                {
                    doc.Load(xmlReader);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Message :-91-: " + e.ToString());
                    return;
                }
                xmlNode = doc.GetElementsByTagName("navMap")[0];
                // buildTOC appends to TOCsubList, so both lists are renewed before the walk.
                EPUBModel.Instance.tocList = new List<NavPoint>();
                TOCsubList = new List<NavPoint>();
                buildTOC(xmlNode, 1, string.Empty);
                if (EPUBModel.Instance.IsTocFormatted)
                    EPUBModel.Instance.tocList = formateToc(TOCsubList);
                else
                    EPUBModel.Instance.tocList = TOCsubList;

            }
            else
            {
                EPUBModel.Instance.IsToc = false;
            }
        }
        /// <summary>
        /// Index gets each entry's position, level-1 entries become roots whose Tag points to
        /// themselves, and populateChilds attaches their descendants. populateChilds scans the
        /// TOCsubList field, which is the list passed in here.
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
        /// Collects each entry exactly one level deeper as a child, starting just after this
        /// entry's Index, and recurses into it; the scan ends at the first entry at the same or a
        /// shallower level.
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
                if (TOCsubList[i].Level <= previousNavPoint.Level)
                    break;
            }
        }
        /// <summary>
        /// A navPoint with more than two child nodes is walked again one level deeper, so its
        /// nested navPoints follow it in the list.
        /// </summary>
        public void buildTOC(XmlNode navPoint, int level, string opfid)
        {
            // navLabel and source are declared outside the loop, so a navPoint without a navLabel
            // or content among its first two children keeps the previous sibling's value.
            string id = string.Empty;
            int playOrder = 0;
            string navLabel = string.Empty;
            string source = string.Empty;
            if (navPoint != null)
            {
                for (int i = 0; i < navPoint.ChildNodes.Count; i++)
                {
                    NavPoint tocEntry = new NavPoint();
                    XmlNode navPointNode = navPoint.ChildNodes[i];
                    if (navPointNode.HasChildNodes)
                    {
                        if (navPointNode.ChildNodes.Count >= 2)
                        {
                            id = navPointNode.Attributes["id"].Value;
                            playOrder = Int32.Parse(navPointNode.Attributes["playOrder"].Value);
                            // Only the first two child nodes are examined, so navLabel and content
                            // must come first.
                            for (int childIndex = 0; childIndex < 2; childIndex++)
                            {
                                if (navPointNode.ChildNodes[childIndex].Name == "navLabel")
                                    navLabel = navPointNode.ChildNodes[childIndex].InnerText;
                                if (navPointNode.ChildNodes[childIndex].Name == "content")
                                {
                                    string[] srcValues = navPointNode.ChildNodes[childIndex].Attributes["src"].Value.Split(new char[] { '#' });
                                    if (navPointNode.ChildNodes[childIndex].Attributes["src"].Value.Contains("#") == false)
                                    {
                                        source = navPointNode.ChildNodes[childIndex].Attributes["src"].Value;
                                    }
                                    else
                                    {
                                        source = srcValues[0];
                                    }
                                    // Matches the file part against each spine item's full
                                    // rawSource; on a match the source becomes the whole src
                                    // again, fragment included, and opfid takes that item's ID.
                                    // Example: src "text/ch2.xhtml#s1" with rawSource
                                    // "text/ch2.xhtml" keeps "text/ch2.xhtml#s1". Without a match
                                    // the fragment is dropped and opfid keeps its earlier value.
                                    for (int j = 0; j < EPUBModel.Instance.Spine.Count; j++)
                                    {
                                        if (EPUBModel.Instance.Spine.ElementAt(j).Value.rawSource == source)
                                        {
                                            source = navPointNode.ChildNodes[childIndex].Attributes["src"].Value;
                                            opfid = EPUBModel.Instance.Spine.ElementAt(j).Value.ID;
                                            break;
                                        }
                                    }

                                }
                            }
                            tocEntry.Level = level;
                            tocEntry.Title = navLabel;
                            tocEntry.Source = source;
                            tocEntry.ID = id;
                            // Order carries the NCX playOrder unchanged, unlike the adjusted key
                            // in extractTOC.
                            tocEntry.Order = playOrder;
                            tocEntry.OpfId = opfid;

                            if (tocEntry.ID != null)
                                TOCsubList.Add(tocEntry);

                            // The recursive call walks this navPoint's own children. A navLabel
                            // holding a single text element has fewer than two child nodes, and a
                            // content element with no children fails HasChildNodes, so only nested
                            // navPoints become entries, one level deeper.
                            if (navPointNode.ChildNodes.Count > 2)
                            {
                                level++;
                                buildTOC(navPointNode, level, opfid);
                                level--;
                            }
                        }
                    }
                    else
                    {
                        if (navPointNode.NextSibling != null)
                        {
                        }
                    }


                }
            }

        }
    }
}

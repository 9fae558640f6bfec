/*
 * Reads an EPUB navigation document into table-of-contents entries and the media attached to them.
 * parser loads the file at EPUBModel.Instance.tocPath, strips namespace declarations from navMap
 * so that unqualified XPath works, indexes the mediaList titles by id, and then walks the navPoint
 * elements depth-first. Each navPoint element adds one NavPoint to TOCsubList in document order.
 * The tocParsed flag picks the mode: when it is false, the walk fills EPUBModel.Instance.parsedTOC
 * with source files. parserTOC sets it to true, so the walk looks up spine ids instead, and then
 * publishes either the flat list or a tree built by formateToc and populateChilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
namespace WinOfflineReader.Epub
{
    class AdvParser
    {
        /// <summary>
        /// Flat pre-order list of parsed entries; each parent is appended before its descendants,
        /// which formateToc and populateChilds depend on.
        /// </summary>
        private List<NavPoint> TOCsubList;
        /// <summary>
        /// Maps the id attribute of each mediaList child to its title attribute; recurseMediaPt
        /// resolves each mediaPoint's mediaType through it.
        /// </summary>
        Dictionary<string, string> mediaList;

        /// <summary>
        /// Nothing resets this once parserTOC sets it, so later parser calls on the same instance
        /// also take the spine-lookup path.
        /// </summary>
        bool tocParsed = false;
        /// <summary>
        /// Running key for parsedTOC, restarted at zero by each parser call.
        /// </summary>
        int prePo = 0;
        public void parser()
        {
            if (File.Exists(EPUBModel.Instance.tocPath))
            {
                // The document is loaded as an XDocument and read back into an XmlDocument for the
                // API used below; if the second load fails, the error is logged and the method
                // returns before any list is reset.
                XDocument doc = XDocument.Load(EPUBModel.Instance.tocPath);
                XmlReader reader = doc.CreateReader();

                XmlDocument xdoc = new XmlDocument();

                try
                {
                    xdoc.Load(reader);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("Message :-75-: " + ex.ToString());
                    return;
                }

                XmlNode navMap = xdoc.GetElementsByTagName("navMap")[0];
                XmlNode mediaMap = xdoc.GetElementsByTagName("mediaList")[0];
                var xmlToString = navMap.OuterXml;
                // Removes xmlns and xsi attribute declarations so the reparsed navMap has no
                // default namespace; otherwise the unprefixed XPath below would match nothing in a
                // namespaced document.
                var pattern = "xmlns(:\\w+)?=\"([^\"]+)\"|xsi(:\\w+)?=\"([^\"]+)\"";
                string replacedXmlToString = Regex.Replace(xmlToString, pattern, "");
                    XmlDocument document2 = new XmlDocument();
                    document2.LoadXml(replacedXmlToString);
                    // Selects only the top-level navPoint children of navMap; nested ones are
                    // reached by recursion.
                    XmlNodeList listOfNavpoints = document2.SelectNodes("/navMap/navPoint");
                TOCsubList = new List<NavPoint>();
                prePo = 0;


                // These shared collections are replaced on every call, so they reflect only the
                // latest parse; in the parserTOC mode parsedTOC is left empty.
                mediaList = new Dictionary<string, string>();
                EPUBModel.Instance.enhAssestsList = new ObservableCollection<AdvMediaPoint>();
                EPUBModel.Instance.parsedTOC = new Dictionary<int, string>();
                    int navpoint = 1;                  
                    // Media titles are loaded before the walk because recurseMediaPt looks up
                    // mediaType in mediaList; when navMap has no navPoint, every list stays empty.
                    if (listOfNavpoints.Count > 0)
                    {                    
                        recurseMediaTitles(mediaMap);
                        recurseNavPt(listOfNavpoints, 1, navpoint);
                    }


            }
            else
            {
                EPUBModel.Instance.IsToc = false;
            }

        }

        /// <summary>
        /// Adds each child of mediaList as an id-to-title pair; on a duplicate id the first title
        /// is kept, and a missing mediaList element leaves the dictionary empty.
        /// </summary>
        private void recurseMediaTitles(XmlNode mTitle)
        {
            if (mTitle == null)
            {
                return;
            }
            XmlNodeList mediaTitles = mTitle.ChildNodes;

            for (int j = 0; j < mediaTitles.Count; j++)
            {
                string id = mediaTitles[j].Attributes.GetNamedItem("id").Value;
                string title = mediaTitles[j].Attributes.GetNamedItem("title").Value;
                if (!mediaList.ContainsKey(id))
                {
                    mediaList.Add(id, title);
                }
            }
        }
        /// <summary>
        /// Appends one NavPoint for each element that has child nodes, then recurses into its
        /// nested navPoint elements one level deeper. levelUp is passed unchanged to descendants
        /// and counts the top-level siblings, so each entry holds the 1-based position of its
        /// top-level ancestor. For example, with two top-level points, the first and its
        /// descendants get 1, and the second and its descendants get 2.
        /// </summary>
        private void recurseNavPt(XmlNodeList navPoint, int level, int levelUp)
        {
            // These are declared outside the loop, so a sibling without attributes keeps the
            // previous sibling's id and playOrder, and a sibling without a content element keeps
            // the previous src.
            string id = string.Empty;
            int playOrder = 0;
            string coverArtPath = string.Empty;
            string title = string.Empty;
            string src = string.Empty;
            string opfId = string.Empty;
            foreach (XmlNode navpoint in navPoint)
            {
                NavPoint tocEntry = new NavPoint();
                if (navpoint.HasChildNodes)
                {
                    if (navpoint.Attributes.Count > 0)
                    {
                        id = navpoint.Attributes.GetNamedItem("id").Value != "" ? navpoint.Attributes.GetNamedItem("id").Value : "";
                        // An empty playOrder becomes 0; int.Parse throws on a non-numeric value.
                        playOrder = navpoint.Attributes.GetNamedItem("playOrder").Value != "" ? int.Parse(navpoint.Attributes.GetNamedItem("playOrder").Value) : 0;
                    }
                    coverArtPath = navpoint.Attributes.GetNamedItem("coverArtPath") != null ? navpoint.Attributes.GetNamedItem("coverArtPath").Value : "";
                    // The title is the inner text of the first child element, whatever that
                    // element is named.
                    title = navpoint.ChildNodes.Item(0).InnerText != "" ? navpoint.ChildNodes.Item(0).InnerText : "";
                    

                    XmlNode content = navpoint.SelectSingleNode("content");

                    XmlNode mediaPoint = navpoint.SelectSingleNode("mediaPoint");
                    XmlNode mediaMap = navpoint.SelectSingleNode("mediaMap");

                    XmlNodeList subPoints = navpoint.SelectNodes("navPoint");
                    if (content != null)
                    {
                        src = content.Attributes.GetNamedItem("src") != null ? content.Attributes.GetNamedItem("src").Value : "";

                    }

                    // Source-list mode: each non-empty src advances prePo, but a fragment link
                    // whose file is already listed is skipped, so keys can have gaps. A src
                    // without # is added even if it is already present. Example: ch1.xhtml,
                    // ch1.xhtml#s1, ch2.xhtml#a yield key 1 for ch1.xhtml and key 3 for ch2.xhtml.
                    if (!tocParsed)
                    {
                        if (src != "")
                        {
                            prePo++;
                            string[] srcsplit = src.Split('#');
                            if (!src.Contains("#"))
                            {
                                EPUBModel.Instance.parsedTOC.Add(prePo, src);
                            }
                            else if (!EPUBModel.Instance.parsedTOC.Values.Contains(srcsplit[0]))
                            {
                                EPUBModel.Instance.parsedTOC.Add(prePo, srcsplit[0]);
                            }

                        }
                    }
                    else
                    {
                        // An entry that matches no spine item gets no OPF id.
                        opfId = string.Empty;
                        // Compares the full src, fragment included, with each spine item's
                        // rawSource and takes the ID of the first match.
                        for (int i = 0; i < EPUBModel.Instance.Spine.Count; i++)
                        {
                            if (EPUBModel.Instance.Spine.ElementAt(i).Value.rawSource == src)
                            {
                                opfId = EPUBModel.Instance.Spine.ElementAt(i).Value.ID;

                                break;
                            }
                        }

                    }

                    // A navPoint may attach media either directly or wrapped in a mediaMap
                    // element.
                    if (mediaPoint != null || mediaMap != null)
                    {
                        recurseMediaPt(tocEntry, navpoint);
                    }
                    tocEntry.ID = id;
                    tocEntry.Order = playOrder;
                    tocEntry.Title = title;
                    tocEntry.Source = src;

                    tocEntry.Level = level;
                    tocEntry.LevelUpIndex = levelUp;
                    tocEntry.OpfId = opfId;
                    tocEntry.CoverArtPath = coverArtPath;
                    // The entry is added before its children so the list stays in pre-order.
                    TOCsubList.Add(tocEntry);

                    if (subPoints.Count > 0)
                    {
                        // level is raised only for the recursive call and restored afterwards, so
                        // the level == 1 check below sees this call's own level.
                        level++;

                        recurseNavPt(subPoints, level, levelUp);
                        level--;
                    }


                }

                // This runs for every top-level element, including ones without child nodes that
                // produced no entry.
                if (level == 1)
                {
                    levelUp++;
                }

            }


        }

        /// <summary>
        /// Collects media for one entry, giving direct mediaPoint children precedence over
        /// mediaMap/mediaPoint. Each mediaPath inside a mediaPoint becomes its own AdvMediaPoint
        /// and shares the point's id, title, order, href, description and type. So a point with
        /// three mediaPath elements yields three items, and a point with none yields nothing.
        /// </summary>
        private void recurseMediaPt(NavPoint tocEntry, XmlNode navPt)
        {
            XmlNodeList mediaPoints = navPt.SelectNodes("mediaPoint");
            if (navPt.SelectSingleNode("mediaPoint") != null)
            {
                mediaPoints = navPt.SelectNodes("mediaPoint");
            }
            else if (navPt.SelectSingleNode("mediaMap") != null)
            {
                mediaPoints = navPt.SelectNodes("mediaMap/mediaPoint");
            }

            if (mediaPoints.Count > 0)
            {
                tocEntry.MElement = new List<AdvMediaPoint>();

                foreach (XmlNode mediaPT in mediaPoints)
                {
                    XmlNodeList media = mediaPT.SelectNodes("mediaPath");
                    XmlNode desc = mediaPT.SelectSingleNode("desc");
                    // The dictionary indexer throws KeyNotFoundException when mediaType names an
                    // id that is absent from mediaList.
                    var mediatype = mediaList[mediaPT.Attributes.GetNamedItem("mediaType").Value];

                    for (int j = 0; j < media.Count; j++)
                    {


                        AdvMediaPoint advMediaPoint = new AdvMediaPoint();
                        advMediaPoint.ID = mediaPT.Attributes["id"] != null ? mediaPT.Attributes["id"].Value : "";
                        advMediaPoint.Title = mediaPT.Attributes["title"] != null ? mediaPT.Attributes["title"].Value : "";
                        advMediaPoint.Order = mediaPT.Attributes["order"] != null ? mediaPT.Attributes["order"].Value : "";
                        advMediaPoint.Href = mediaPT.Attributes["href"] != null ? mediaPT.Attributes["href"].Value : "";

                        advMediaPoint.Src = media[j].Attributes["src"] != null ? media[j].Attributes["src"].Value : "";
                        advMediaPoint.ThumbSrc = media[j].Attributes["thumbSrc"] != null ? media[j].Attributes["thumbSrc"].Value : "";
                        advMediaPoint.MediaType = mediatype != null ? mediatype : "";
                        advMediaPoint.Desc = desc != null ? desc.InnerText : "";

                        // MediaExist is set only when at least one item is produced; MElement is
                        // still created, empty, when the points have no mediaPath.
                        tocEntry.MediaExist = true;
                        tocEntry.MElement.Add(advMediaPoint);
                        // The item is appended to enhAssestsList in either branch; that collection
                        // gathers media across all entries of the parse.
                        if (OfflineModel.Instance.pub_Name == Resources.AHA || OfflineModel.Instance.pub_Name == Resources.BRIVILIO)
                        {
                            EPUBModel.Instance.enhAssestsList.Add(advMediaPoint);

                        }
                        else
                        {
                            EPUBModel.Instance.enhAssestsList.Add(advMediaPoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the walk in spine-lookup mode and publishes the result to tocList: a nested tree
        /// when IsTocFormatted is set, and the flat pre-order list otherwise.
        /// </summary>
        public void parserTOC(string path)
        {
            tocParsed = true;
            parser();
            if (EPUBModel.Instance.IsTocFormatted)
                EPUBModel.Instance.tocList = formateToc(TOCsubList);
            else
                EPUBModel.Instance.tocList = TOCsubList;
        }
        /// <summary>
        /// Stamps each entry's Index with its position in the flat list, keeps level-1 entries as
        /// roots with Tag pointing to themselves, and then fills in their children. The tree and
        /// the flat list hold the same NavPoint instances.
        /// </summary>
        private List<NavPoint> formateToc(List<NavPoint> TOCsubList)
        {
            List<NavPoint> toc = new List<NavPoint>();
            for (int i = 0; i < TOCsubList.Count; i++)
            {
                TOCsubList[i].Index = i;
                if (TOCsubList[i].Level == 1)
                {
                    toc.Add(TOCsubList[i]);
                    toc[toc.Count - 1].Tag = TOCsubList[i];
                }

            }
            for (int i = 0; i < toc.Count; i++)
            {
                populateChilds(toc[i]);
            }
            return toc;
        }
        /// <summary>
        /// Scans forward from the parent's Index in the TOCsubList field, which parserTOC passes to
        /// formateToc as the same list. Entries exactly one level deeper become children and are
        /// filled recursively, deeper entries are left to that recursion, and the first entry at
        /// the parent's level or above ends the scan. Example: levels 1,2,3,2,1 give the root the
        /// entries at positions 1 and 3 as children, put position 2 under position 1, and stop at
        /// position 4.
        /// </summary>
        private void populateChilds(NavPoint navPoint)
        {
            NavPoint parentNav = (NavPoint)navPoint.Tag;
            for (int i = parentNav.Index + 1; i < TOCsubList.Count; i++)
            {
                if (TOCsubList[i].Level == parentNav.Level + 1)
                {
                    navPoint.TOC.Add(TOCsubList[i]);
                    navPoint.TOC[navPoint.TOC.Count - 1].Tag = TOCsubList[i];
                    populateChilds(navPoint.TOC[navPoint.TOC.Count - 1]);
                }
                else if (TOCsubList[i].Level <= parentNav.Level)
                {
                    break;
                }
            }
        }
    }



}

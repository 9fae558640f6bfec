/*
 * Builds the table of contents from the reader's TOC JSON. execute deserializes tocResultObj into
 * entries and turns each one into a NavPoint in array order. It then stores either that flat list
 * or, when EPUBModel.IsTocFormatted is set, a tree built by level. TOCsubList is a field shared by
 * formateToc and populateChilds, so makeToc must fill it before either of them runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Model;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace WinOfflineReader.Commands
{
    [DataContract]
    class DataTocObj
    {
        [DataMember(Name = "label")]
        public string Label { get; set; }
        [DataMember(Name = "href")]
        public string Href { get; set; }
        [DataMember(Name = "level")]
        public string Level { get; set; }
        [DataMember(Name = "parentId")]
        public string ParentId { get; set; }
    }
    class TocParserCommand : AbstractCommand
    {

        public string tocResultObj { get; set; }

        private List<Epub.NavPoint> TOCsubList;        
        public override void execute()
        {
            DataTocObj[] dataObject = JsonConvert.DeserializeObject<DataTocObj[]>(tocResultObj);
            makeToc(dataObject);
        }

        private void makeToc(DataTocObj[] result)
        {
            EPUBModel.Instance.tocList = new List<Epub.NavPoint>();
            TOCsubList = new List<Epub.NavPoint>();
            int nbChildren = result.Length;

            for (int i = 0; i < nbChildren; i++)
            {
                string subTitle = result[i].Label;
                string subChp = result[i].Href;
                string level = result[i].Level;
                string parentId = result[i].ParentId;
                if (parentId != "" || parentId != "null")
                {
                    Epub.NavPoint child = new Epub.NavPoint();
                    // The NavPoint's ID holds parentId, and both Source and OpfId hold the entry's
                    // href.
                    child.ID = parentId;
                    // Convert.ToInt32 returns 0 for a null level and throws FormatException for
                    // non-numeric text.
                    child.Level = Convert.ToInt32(level);
                    child.Title = subTitle;
                    child.Source = subChp;
                    child.OpfId = subChp;
                    TOCsubList.Add(child);
                }
            }
            if (EPUBModel.Instance.IsTocFormatted)
                EPUBModel.Instance.tocList = formateToc(TOCsubList);
            else
                EPUBModel.Instance.tocList = TOCsubList;
        }

        /// <summary>
        /// formateToc sets each entry's Index to its flat position. Level-1 entries become roots
        /// whose Tag points to themselves, which gives populateChilds the position to start
        /// scanning from.
        /// </summary>
        private List<Epub.NavPoint> formateToc(List<Epub.NavPoint> TOCsubList)
        {
            List<Epub.NavPoint> tocLst = new List<Epub.NavPoint>();

            #region [Add TOC Levels to list]
            for (int i = 0; i < TOCsubList.Count; i++)
            {
                TOCsubList[i].Index = i;
                if (TOCsubList[i].Level == 1)
                {
                    tocLst.Add(TOCsubList[i]);
                    tocLst[tocLst.Count - 1].Tag = TOCsubList[i];
                }

            }
            #endregion
            for (int i = 0; i < tocLst.Count; i++)
            {
                populateChilds(tocLst[i]);
            }

            return tocLst;
        }

        /// <summary>
        /// populateChilds scans forward from the node's position and adds each entry exactly one
        /// level deeper as a child, recursing into it. It stops at the first entry at the same or a
        /// shallower level. Example with levels 1,2,3,2,1: the root gets the entries at positions 1
        /// and 3, position 1 gets position 2, and the scan stops at position 4. Entries more than
        /// one level deeper are skipped.
        /// </summary>
        private void populateChilds(Epub.NavPoint navPoint)
        {
            Epub.NavPoint previousNavPoint = (Epub.NavPoint)navPoint.Tag;
            for (int i = previousNavPoint.Index + 1; i < TOCsubList.Count; i++)
            {

                if (TOCsubList[i].Level == previousNavPoint.Level + 1)
                {
                    // Children are the same NavPoint objects held in TOCsubList, so the tree and
                    // the flat list share nodes.
                    navPoint.TOC.Add(TOCsubList[i]);
                    navPoint.TOC[navPoint.TOC.Count - 1].Tag = TOCsubList[i];
                    populateChilds(navPoint.TOC[navPoint.TOC.Count - 1]);
                }
                if (TOCsubList[i].Level <= previousNavPoint.Level)
                    break;

            }
        }

    }

}

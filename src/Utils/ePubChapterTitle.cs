/*
 * Maps EPUB spine positions to chapter titles from the table of contents, and spine item IDs back
 * to one-based chapter numbers, reading the shared EPUBModel.
 */
using System;
using System.Linq;
using System.Windows;

namespace WinOfflineReader.Utils
{
    public class ePubChapterTitle
    {
        private static ePubChapterTitle _instance;
        public static ePubChapterTitle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ePubChapterTitle();
                }
                return _instance;
            }
        }

        /// <summary>
        /// val is a zero-based spine index, and ElementAt throws when it is out of range. Without a
        /// TOC list the raw source path is returned; with a list but no match, the spine item's ID
        /// is returned.
        /// </summary>
        public string getChapterTitle(int val)
        {
            string fileName = Model.EPUBModel.Instance.Spine.ElementAt(val)
                   .Value.rawSource;

            if (Model.EPUBModel.Instance.tocList != null)
            {
                Epub.NavPoint navPoint = Model.EPUBModel.Instance.tocList.Where(X => X.Source == (fileName)).FirstOrDefault();

                // Sources with a fragment override the exact match, and the last one found wins:
                // for example "ch1.xhtml#s2" matches the file "ch1.xhtml".
                for (int p = 0; p < Model.EPUBModel.Instance.tocList.Count; p++)
                {
                    string source = Model.EPUBModel.Instance.tocList[p].Source;
                    if (source.IndexOf('#') > -1)
                    {
                        if (source.Split('#')[0] == (fileName))
                        {
                            navPoint = Model.EPUBModel.Instance.tocList[p];
                        }
                    }
                }
                if (navPoint != null)
                {
                    return navPoint.Title;
                }
                else
                {
                    fileName = Model.EPUBModel.Instance.Spine.ElementAt(val)
                   .Value.ID;
                }
            }
            return fileName;
        }

        /// <summary>
        /// Returns the first matching position plus one, so 0 means a null ID or no match.
        /// </summary>
        public int getChapterNumber(string opfid)
        {
            if (opfid == null)
            {
                return 0;
            }
            for (int i = 0; i < Model.EPUBModel.Instance.Spine.Count; i++)
            {
                if (Model.EPUBModel.Instance.Spine.ElementAt(i).Value.ID == opfid)
                {
                    return i + 1;
                }
            }
            return 0;
        }
    }
}

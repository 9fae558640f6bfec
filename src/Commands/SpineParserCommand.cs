/*
 * Turns spine and page JSON from the reader into models. execute deserializes resultObj into spine
 * entries, finds each entry's file under bookPath and fills EPUBModel.Spine by position. It then
 * builds the chapter dictionary and raises completion only if that dictionary has entries.
 * currentPageNum separately pulls out the idrefs of the visible pages. Callers set resultObj,
 * bookPath and RoutedEventArgs first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using WinOfflineReader.Managers;
using WinOfflineReader.Services;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Utils;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

using System.Runtime.Serialization;

namespace WinOfflineReader.Commands
{
    /// <summary>
    /// Json.NET honours DataContract and DataMember, so the Name values here are the JSON keys
    /// being read.
    /// </summary>
    [DataContract]
    class DataSpinesObj
    {
        [DataMember(Name = "href")]
        public string Href { get; set; }
        [DataMember(Name = "idref")]
        public string Idref { get; set; }
        [DataMember(Name = "index")]
        public string Index { get; set; }
        [DataMember(Name = "media_type")]
        public string MediaType { get; set; }
    }
    [DataContract]
    class DataCurrentPage
    {
        [DataMember(Name = "spineItemPageIndex")]
        public string SpineItemPageIndex { get; set; }
        [DataMember(Name = "spineItemPageCount")]
        public string SpineItemPageCount { get; set; }
        [DataMember(Name = "idref")]
        public string Idref { get; set; }
        [DataMember(Name = "spineItemIndex")]
        public string SpineItemIndex { get; set; }
    }
    class SpineParserCommand : AbstractCommand
    {


        public string resultObj { get; set; }

        public string bookPath { get; set; }

        public RoutedEventArgs RoutedEventArgs { get; set; }
        public override void execute()
        {
            DataSpinesObj[] dataObject = JsonConvert.DeserializeObject<DataSpinesObj[]>(resultObj);

            makeSpine(dataObject);
        }

        private void makeSpine(DataSpinesObj[] result)
        {
            // Spine is replaced on each run. Its keys are 0-based positions in the JSON array, not
            // the "index" field.
            EPUBModel.Instance.Spine = new Dictionary<int, OPFItem>();
            string filePath = "";
            string folderPath = "";
            int len = result.Length;

            for (int i = 0; i < len; i++)
            {
                string idRef = result[i].Idref;
                string href = result[i].Href;

                // Only the file name is searched for, recursively under bookPath, and the first
                // match is used. If nothing matches, files[0] throws IndexOutOfRangeException.
                string filename = Path.GetFileName(href);
                FileInfo[] files = new DirectoryInfo(bookPath).GetFiles(filename, SearchOption.AllDirectories);

                 filePath = files[0].FullName;

                folderPath = files[0].DirectoryName;

                OPFItem opfItem = new OPFItem(idRef, filePath, href);
                EPUBModel.Instance.Spine.Add(i, opfItem);
            }
            // folderPath comes from the last spine entry. It is cut at the first occurrence of
            // dams_id and the id is appended again, which yields the book's root folder. For
            // example, a path of the form root\ID\OEBPS\Text with dams_id ID becomes root\ID.
            string[] folderParts = folderPath.Split(new string[] { @ReaderViewModel.Instance.Book.dams_id }, StringSplitOptions.None);
            folderPath = folderParts[0] + @ReaderViewModel.Instance.Book.dams_id;
            loadChapters(filePath, folderPath);

            // If no chapters are found, completion is never raised.
            if (EPUBModel.Instance.DictChapters.Count > 0)
            {
                notifyComplete(this, RoutedEventArgs);
            }
        }

        private void loadChapters(string contentPath, string rootPath)
        {
            EPUBModel.Instance.DictChapters = Spine.ChapterHtmlDictionary(contentPath, rootPath);
        }


        /// <summary>
        /// currentPageNum always returns two slots. A single page yields an empty string in slot 0
        /// and its idref in slot 1. Two or more pages yield the first two idrefs. An empty array
        /// throws when dataObject[0] is read.
        /// </summary>
        public static string[] currentPageNum(string result)
        {
            DataCurrentPage[] dataObject = JsonConvert.DeserializeObject<DataCurrentPage[]>(result);
            string[] idrefs = new string[2] { null, null };
            if (dataObject.Length == 1)
            {
                idrefs[0] = "";
                idrefs[1] = dataObject[0].Idref;
            }
            else
            {
                idrefs[0] = dataObject[0].Idref;
                idrefs[1] = dataObject[1].Idref;
            }
            return idrefs;
        }

    }
}

/*
 * Turns a video-book sequence XML into one ePubMediaModel per mediaPoint and publishes them as
 * ePubMediaViewModel.Instance.VideoList. Each mediaPoint's child tags supply the video URLs, pause
 * times, and subtitle and download links. Its attributes and label, desc and mediaPath children
 * supply display fields. Download state is carried over from matching PlayList entries. Entries
 * still downloading are queued again. OnParseComplete is raised once the list is published. If
 * PlayList was empty, the media is then added through ePubMediaCommand on a thread-pool thread,
 * with OfflineModel's databaseLock held true until the command reports completion.
 */
using WinOfflineReader.Commands;

using WinOfflineReader.Enum;

using WinOfflineReader.Model;

using WinOfflineReader.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using static WinOfflineReader.Epub.EPUB;

namespace WinOfflineReader.Epub
{
    public class EPUBMedia

    {

        /// <summary>
        /// Created at the start of each videoParsing call. It is reused by the background database
        /// insert that call may queue.
        /// </summary>
        private ePubMediaCommand mcmd;


        public delegate void EPUBParserCompletedHandler();

        public event EPUBParserCompletedHandler OnParseComplete;



        public  EPUBMedia()

        {

        }



        /// <summary>
        /// rootPath is the book folder, including the package's parent folder. Thumbnail paths are
        /// joined to it and must stay inside it.
        /// </summary>
        public void videoParsing(string xmlPath, string rootPath)

        {
            mcmd = new ePubMediaCommand();

            mcmd.checkMedia();

            ObservableCollection<ePubMediaModel> _VideoList = new ObservableCollection<ePubMediaModel>();


            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // A missing file returns without raising OnParseComplete. EPUB checks existence before
            // calling, so that path completes there instead.
            if (!System.IO.File.Exists(xmlPath))
                return;

            xmlDoc.Load(xmlPath);

            // /root/metadata/title must exist; without it, InnerText is read on null and throws.
            OfflineModel.Instance.videoBookTitle = xmlDoc.SelectSingleNode("/root/metadata/title").InnerText;

            XmlNodeList mediaNodes = xmlDoc.SelectNodes("/root/mediaMap/mediaPoint");

            foreach (XmlNode xNode in mediaNodes) // each <mediaPoint> 

            {

                // id and sequence are read without null checks and are required on every
                // mediaPoint. interaction is optional and defaults to empty.
                string id = xNode.Attributes["id"].Value;

                string interaction = "";

                if (xNode.Attributes["interaction"] == null)

                    interaction = string.Empty;

                else

                    interaction = xNode.Attributes["interaction"].Value;



                string sequence = xNode.Attributes["sequence"].Value;



                // Both lists are created once per mediaPoint. Every video entry of that mediaPoint
                // shares the same pause-time list.
                ObservableCollection<mediaDetailsModel> _media = new ObservableCollection<mediaDetailsModel>();

                List<TimeSpan> _pauseAt = new List<TimeSpan>();



                string JSat = "";



                string replay, nextvideoPlay;

                int order;

                string ipanel_State, thumbNail, title, desc;

                int _downloadStatus;

                // The "yes" and other branches build the same entries. The only difference is that
                // "yes" first tries a srtPath attribute on the videotag itself.
                if (sequence == "yes") //read child nodes if sequence is yes

                {

                    for (int i = 0; i < xNode.ChildNodes.Count; i++)

                    {

                        // A child whose first child is named pauseAt is treated as a container of
                        // pause times. Every child of it is parsed, whatever its name.
                        if (xNode.ChildNodes[i].HasChildNodes && xNode.ChildNodes[i].ChildNodes[0].Name == "pauseAt")

                        {

                            for (int p = 0; p < xNode.ChildNodes[i].ChildNodes.Count; p++)

                            {

                                String[] timesplit = xNode.ChildNodes[i].ChildNodes[p].InnerText.Split(':');

                                // Each value must be "h:m:s". For example, "0:01:30" becomes 90
                                // seconds. Fewer than three parts, or non-numeric parts, throw and
                                // end parsing.
                                _pauseAt.Add(new TimeSpan(Convert.ToInt32(timesplit[0]), Convert.ToInt32(timesplit[1]), Convert.ToInt32(timesplit[2])));

                            }

                        }

                        if (xNode.ChildNodes[i].Name == "videotag")

                        {

                            if (interaction == string.Empty)

                            {

                                if (xNode.ChildNodes[i].Name == "ipanel_State")

                                {

                                    JSat = xNode.ChildNodes[i].Value;

                                }

                            }



                            String mediasrtURL = "";

                            // A videotag without srtPath leaves mediasrtURL empty; the exception
                            // is ignored.
                            try

                            {

                                mediasrtURL = xNode.ChildNodes[i].Attributes["srtPath"].Value;

                            }

                            catch (Exception e)

                            {




                            }

                            string downloadURL = null;


                            // The scan covers every child of the mediaPoint, not only the current
                            // videotag. All videos in one mediaPoint get the same download URL.
                            // Among srttag, srtPath and vtttag, the last one in document order
                            // sets the subtitle URL, replacing any srtPath attribute.
                            for (int p = 0; p < xNode.ChildNodes.Count; p++)

                            {

                                if (xNode.ChildNodes[p].Name == "downloadtag")

                                {

                                    downloadURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                                if (xNode.ChildNodes[p].Name == "srttag")

                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                                if (xNode.ChildNodes[p].Name == "srtPath")

                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }
                                if (xNode.ChildNodes[p].Name == "vtttag")
                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                            }



                            _media.Add(new mediaDetailsModel()

                            {

                                JSat = JSat,

                                puaseAt = _pauseAt,

                                downloadUrl = downloadURL,

                                mediaURL = xNode.ChildNodes[i].Attributes["href"].Value,

                                mediasrtURL = mediasrtURL



                            });

                        }

                    }

                }

                else

                {

                    // Same extraction as above, but without reading a srtPath attribute from the
                    // videotag.
                    for (int i = 0; i < xNode.ChildNodes.Count; i++)

                    {

                        if (xNode.ChildNodes[i].HasChildNodes && xNode.ChildNodes[i].ChildNodes[0].Name == "pauseAt")

                        {

                            for (int p = 0; p < xNode.ChildNodes[i].ChildNodes.Count; p++)

                            {

                                String[] timesplit = xNode.ChildNodes[i].ChildNodes[p].InnerText.Split(':');

                                _pauseAt.Add(new TimeSpan(Convert.ToInt32(timesplit[0]), Convert.ToInt32(timesplit[1]), Convert.ToInt32(timesplit[2])));

                            }

                        }

                        if (xNode.ChildNodes[i].Name == "videotag")

                        {

                            if (interaction == string.Empty)

                            {

                                if (xNode.ChildNodes[i].Name == "ipanel_State")

                                {

                                    JSat = xNode.ChildNodes[i].Value;

                                }

                            }



                            String mediasrtURL = "";

                            string downloadURL = null;

                            for (int p = 0; p < xNode.ChildNodes.Count; p++)

                            {

                                if (xNode.ChildNodes[p].Name == "downloadtag")

                                {

                                    downloadURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                                if (xNode.ChildNodes[p].Name == "srttag")

                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                                if (xNode.ChildNodes[p].Name == "srtPath")

                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }
                                if (xNode.ChildNodes[p].Name == "vtttag")
                                {

                                    mediasrtURL = xNode.ChildNodes[p].Attributes["href"].Value;



                                }

                            }

                            _media.Add(new mediaDetailsModel()

                            {

                                JSat = JSat,

                                puaseAt = _pauseAt,

                                downloadUrl = downloadURL,

                                mediaURL = xNode.ChildNodes[i].Attributes["href"].Value,

                                mediasrtURL = mediasrtURL



                            });

                        }

                    }

                }



                replay = (xNode.Attributes["replay"] == null) ? "" : xNode.Attributes["replay"].Value;

                nextvideoPlay = (xNode.Attributes["nextvideoPlay"] == null) ? "" : xNode.Attributes["nextvideoPlay"].Value;

                // order must parse as a 16-bit integer, otherwise this throws; when absent it is
                // 0.
                order = (xNode.Attributes["order"] != null) ? Convert.ToInt16(xNode.Attributes["order"].Value) : 0;

                ipanel_State = (xNode.Attributes["ipanel_State"] == null) ? "" : xNode.Attributes["ipanel_State"].Value;

                // The thumbnail comes from the first mediaPath child's thumbSrc. It is joined to
                // rootPath and kept only if it resolves inside rootPath; otherwise it is "".
                thumbNail = (xNode["mediaPath"] != null && xNode["mediaPath"].Attributes["thumbSrc"]!=null && IsInsideFolder(rootPath + xNode["mediaPath"].Attributes["thumbSrc"].Value, rootPath)) ? rootPath + xNode["mediaPath"].Attributes["thumbSrc"].Value : "";

                // The indexer returns the first child element with that name, so only the first
                // label and desc are used.
                title = (xNode["label"] == null) ? "" : xNode["label"].InnerText;

                desc = (xNode["desc"] == null) ? "" : xNode["desc"].InnerText;

                _downloadStatus = ePubMediaDownloadTypes.normal.Value;

                // Matches earlier playlist rows by id, skipping header rows. Only the first
                // match's download status is consulted.
                ObservableCollection<ePubMediaModel> myitems = new ObservableCollection<ePubMediaModel>(

                            ePubMediaViewModel.Instance.PlayList.Where(x => x.id == id && x.isHeader == false)

                            );

                String _statusOfBook = "";

                Boolean isToDownloadMedia = false;

                if (myitems.Count > 0)

                {

                    // downloaded maps to OFFLINE, and pause maps to PAUSE. downloading keeps the
                    // normal status but re-queues the item. Any other state, or no match, leaves
                    // status "" and downloadStatus normal.
                    if (myitems[0].downloadStatus == ePubMediaDownloadTypes.downloaded.Value)

                    {

                        _downloadStatus = ePubMediaDownloadTypes.downloaded.Value;

                        _statusOfBook = BookDownloadStatus.OFFLINE.Value;

                    }

                    else if (myitems[0].downloadStatus == ePubMediaDownloadTypes.pause.Value)

                    {

                        _downloadStatus = ePubMediaDownloadTypes.pause.Value;

                        _statusOfBook = BookDownloadStatus.PAUSE.Value;

                    }

                    else if (myitems[0].downloadStatus == ePubMediaDownloadTypes.downloading.Value)

                    {

                        isToDownloadMedia = true;

                    }

                }

                ePubMediaModel item = new ePubMediaModel()

                {

                    nextvideoPlayDefault = nextvideoPlay == "ON" ? true : false,

                    description = desc,

                    id = id,

                    interaction = interaction,

                    sequence = sequence,

                    replayDefault = replay,

                    ipanelStateDefault = ipanel_State,

                    order = order,

                    thumbnail = thumbNail,

                    titleDefault = title,

                    status = _statusOfBook,

                    BookTitle = OfflineModel.Instance.videoBookTitle,

                    downloadStatus = _downloadStatus,

                    media = _media

                };

                _VideoList.Add(item);

                if (isToDownloadMedia)
                    ePubMediaViewModel.Instance.VideoQueueList.Add(item);


            } // close <mediaPoint>
            // Replaces the view model's list as a whole, with entries in file order.
            ePubMediaViewModel.Instance.VideoList = _VideoList;
            // Completion is raised before the database insert below is queued, so subscribers may
            // run while that insert is still pending.
            Completed(null, null);

            if (ePubMediaViewModel.Instance.PlayList.Count == 0)
            {
                // Runs only when no playlist existed yet. The insert runs off the calling thread,
                // and databaseLock stays true until DBActionCompleted resets it.
                System.Threading.ThreadPool.QueueUserWorkItem(

                   new System.Threading.WaitCallback((_) =>
                   {
                       OfflineModel.Instance.databaseLock = true;
                       mcmd.action = ePubMediaEvents.addMedia.Value;
                       mcmd.CompleteEvent += DBActionCompleted;

                       mcmd.execute();
                   }
                     )
                   );

            }





        }

        /// <summary>
        /// Releases the flag set before the media insert. If the command never raises
        /// CompleteEvent, the flag stays true.
        /// </summary>
        private void DBActionCompleted(object sender, EventArgs e)
        {
            OfflineModel.Instance.databaseLock = false;

        }

        /// <summary>
        /// Same containment check as in EPUB: the full target path must start with the full base
        /// path, ignoring case, and any path error counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string path, string baseFolder)
        {
            try
            {
                string basePath = string.IsNullOrEmpty(baseFolder)
                    ? System.IO.Directory.GetCurrentDirectory().TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar
                    : System.IO.Path.GetFullPath(baseFolder);
                return System.IO.Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Invoke throws if no handler is attached. EPUB subscribes before calling videoParsing.
        /// </summary>
        private void Completed(object sender, EventArgs e)

        {

            OnParseComplete.Invoke();

        }



    }



}

using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace WinOfflineReader.Model
{
    /// <summary>
    /// The disc structure of a video book, read from its sequence XML (the manifest item
    /// "videoSequence", whose mediaMap EPUBMedia reads into the video list). It reads
    /// <code>
    /// &lt;theme colorCode="#1a73e8"/&gt;
    /// &lt;disc title="..."&gt;
    ///   &lt;subsection title="..."&gt;
    ///     &lt;mediaRef idref="id of a mediaMap mediaPoint"&gt;
    ///       &lt;mediaPoint nextvideoPlay="ON|OFF" replay="..." ipanel_State="..."&gt;&lt;label&gt;...&lt;/label&gt;&lt;/mediaPoint&gt;
    ///     &lt;/mediaRef&gt;
    ///   &lt;/subsection&gt;
    /// &lt;/disc&gt;
    /// </code>
    /// where theme and disc may stand anywhere below the root, and a mediaRef's mediaPoint, which
    /// overrides the referenced item's settings for this place in the list, may be left out.
    /// </summary>
    public class VideoBook
    {
        public Theme Theme { get; private set; }

        public List<Disc> Discs { get; private set; }

        public VideoBook(string xmlPath)
        {
            XDocument document;
            // Like EPUBMedia, nothing external (DTDs, entities) is fetched while loading.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(xmlPath, settings))
            {
                document = XDocument.Load(reader);
            }

            Theme = new Theme(document.Root.Descendants("theme").FirstOrDefault());
            Discs = document.Root.Descendants("disc").Select(disc => new Disc(disc)).ToList();
        }
    }

    /// <summary>
    /// One disc; DisplayMemberPath shows its Title in the disc selector.
    /// </summary>
    public class Disc
    {
        public string Title { get; private set; }

        public List<SubSection> SubSections { get; private set; }

        public Disc(XElement disc)
        {
            Title = (string)disc.Attribute("title");
            SubSections = disc.Elements("subsection").Select(subSection => new SubSection(subSection)).ToList();
        }
    }

    /// <summary>
    /// A titled group of videos within a disc, shown as a header row.
    /// </summary>
    public class SubSection
    {
        public string Title { get; private set; }

        public List<MediaRef> MediaRefs { get; private set; }

        public SubSection(XElement subSection)
        {
            Title = (string)subSection.Attribute("title");
            MediaRefs = subSection.Elements("mediaRef").Select(mediaRef => new MediaRef(mediaRef)).ToList();
        }
    }

    /// <summary>
    /// A place in the list for the video whose id is IdRef.
    /// </summary>
    public class MediaRef
    {
        public string IdRef { get; private set; }

        /// <summary>
        /// Never null; its values are null where the XML sets none, so the video's defaults stay.
        /// </summary>
        public MediaPoint MediaPoint { get; private set; }

        public MediaRef(XElement mediaRef)
        {
            IdRef = (string)mediaRef.Attribute("idref");
            MediaPoint = new MediaPoint(mediaRef.Element("mediaPoint"));
        }
    }

    /// <summary>
    /// Settings of a mediaRef, with the names a mediaMap mediaPoint uses for them.
    /// </summary>
    public class MediaPoint
    {
        public string NextVideoPlay { get; private set; }

        public string Replay { get; private set; }

        public string IPanelState { get; private set; }

        public string Label { get; private set; }

        public MediaPoint(XElement mediaPoint)
        {
            if (mediaPoint != null)
            {
                NextVideoPlay = (string)mediaPoint.Attribute("nextvideoPlay");
                Replay = (string)mediaPoint.Attribute("replay");
                IPanelState = (string)mediaPoint.Attribute("ipanel_State");
                Label = (string)mediaPoint.Element("label");
            }
        }
    }
}

// Stand-in for PDFTron PDFNet (namespaces pdftron.PDF.Annots and pdftron.PDF.OCG): only the
// members WinOfflineReader calls.
using pdftron.SDF;

namespace pdftron.PDF.Annots
{
    /// <summary>
    /// A link annotation; its action is the one stored under "A" in the annotation's object.
    /// </summary>
    public class Link : Annot
    {
        public Link(Annot annot)
            : base(annot.GetSDFObj())
        {
        }

        public Action GetAction()
        {
            return new Action(GetSDFObj().GetValue("A") as Obj);
        }
    }

    /// <summary>
    /// A markup annotation (highlight, underline, note and the like).
    /// </summary>
    public class Markup : Annot
    {
        internal Markup(Annot annot)
            : base(annot.GetSDFObj())
        {
        }
    }
}

namespace pdftron.PDF.OCG
{
    /// <summary>
    /// Which optional content (layers) is shown; carried with a print job.
    /// </summary>
    public class Context
    {
    }
}

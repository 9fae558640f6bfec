using WinOfflineReader.Model;

namespace WinOfflineReader.Epub
{
    /// <summary>
    /// Builds EPUBModel.Instance.tocList with the parser that matches EPUBModel.Instance.tocType,
    /// then raises TocCompletedEvent. The spine must be filled first, since the parsers look up
    /// OPF ids in it.
    /// </summary>
    class TOC
    {
        public delegate void TocCompletedHandler();

        public event TocCompletedHandler TocCompletedEvent;

        public TOC()
        {
        }

        /// <summary>
        /// A book without a TOC source (tocType "") leaves tocList as it is and still completes.
        /// </summary>
        public void Execute(string tocPath)
        {
            if (EPUBModel.Instance.tocType == "adv")
            {
                AdvParser adv = new AdvParser();
                adv.parserTOC(tocPath);
            }
            else if (EPUBModel.Instance.tocType == "ncx")
            {
                NcxParser ncxParser = new NcxParser();
                ncxParser.parserTOC(tocPath);
            }
            else if (EPUBModel.Instance.tocType == "nav")
            {
                NavParser nav = new NavParser();
                nav.parserTOC(tocPath);
            }

            if (TocCompletedEvent != null)
                TocCompletedEvent();
        }
    }
}

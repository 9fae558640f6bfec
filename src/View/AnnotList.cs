/*
 * Plain data holders describing a highlight or underline annotation to add, and an existing
 * annotation to remove.
 */
namespace WinOfflineReader.View
{
    public class AnnotListToAdd
    {
        public int pageNo;
        public bool isUnderline;
        public pdftron.PDF.Rect rect;
        public pdftron.PDF.ColorPt highlight_color;
        public string contents;
    }

    public class AnnotListToRemove
    {
        public pdftron.PDF.Annot annot;
        public int PageNo;
    }
}

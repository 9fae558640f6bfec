// Stand-in for PDFTron PDFNet (namespace pdftron.PDF, page content and text search): only the
// members WinOfflineReader calls. Content is built but never drawn, and text is not extracted,
// so a search finds nothing.
using System;
using System.Windows.Media.Imaging;
using pdftron.Common;
using pdftron.SDF;

namespace pdftron.PDF
{
    public class Element
    {
        private readonly GState gstate = new GState();

        internal Element()
        {
        }

        public void SetPathFill(bool fill)
        {
        }

        public void SetPathStroke(bool stroke)
        {
        }

        public GState GetGState()
        {
            return gstate;
        }
    }

    public class GState
    {
        public enum BlendMode
        {
            e_bl_multiply
        }

        public void SetFillColorSpace(ColorSpace cs)
        {
        }

        public void SetFillColor(ColorPt c)
        {
        }

        public void SetBlendMode(BlendMode mode)
        {
        }
    }

    public class ColorSpace
    {
        private ColorSpace()
        {
        }

        public static ColorSpace CreateDeviceRGB()
        {
            return new ColorSpace();
        }
    }

    /// <summary>
    /// An image file placed in a document; only its size in pixels is read.
    /// </summary>
    public class Image
    {
        private readonly int width;
        private readonly int height;

        private Image(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Image Create(PDFDoc doc, string filename)
        {
            try
            {
                BitmapFrame frame = BitmapDecoder.Create(new Uri(System.IO.Path.GetFullPath(filename)),
                    BitmapCreateOptions.DelayCreation, BitmapCacheOption.None).Frames[0];
                return new Image(frame.PixelWidth, frame.PixelHeight);
            }
            catch (Exception e)
            {
                throw new PDFNetException("Cannot read image " + filename + ": " + e.Message);
            }
        }

        public int GetImageWidth()
        {
            return width;
        }

        public int GetImageHeight()
        {
            return height;
        }
    }

    public class ElementBuilder : IDisposable
    {
        public Element CreateRect(double x, double y, double width, double height)
        {
            return new Element();
        }

        public Element CreateImage(Image img, Matrix2D mtx)
        {
            return new Element();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Writes elements to a page or to a new form stream. The stand-in keeps no content: End gives
    /// an empty stream object.
    /// </summary>
    public class ElementWriter : IDisposable
    {
        public void Begin(Page page)
        {
        }

        public void Begin(PDFDoc doc)
        {
        }

        public void WriteElement(Element element)
        {
        }

        public void WritePlacedElement(Element element)
        {
        }

        public Obj End()
        {
            return new Obj();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The places a search match covers on its page.
    /// </summary>
    public class Highlights
    {
    }

    /// <summary>
    /// Text search. The stand-in extracts no text, so Run reports that the search is done without
    /// a match.
    /// </summary>
    public class TextSearch
    {
        [Flags]
        public enum SearchMode
        {
            e_page_stop = 1,
            e_highlight = 2,
            e_ambient_string = 4
        }

        public enum ResultCode
        {
            e_done,
            e_page,
            e_found
        }

        private int current_page;

        public bool Begin(PDFDoc doc, string pattern, int mode, int start_page, int end_page)
        {
            current_page = start_page < 1 ? 1 : start_page;
            return true;
        }

        public ResultCode Run(ref int page_num, ref string result_str, ref string ambient_str, Highlights hlts)
        {
            return ResultCode.e_done;
        }

        public int GetCurrentPage()
        {
            return current_page;
        }
    }
}

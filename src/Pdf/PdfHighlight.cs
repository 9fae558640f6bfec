using pdftron.PDF;
using pdftron.SDF;
using System;

namespace WinOfflineReader.Pdf
{
    public class PdfHighlight
    {
        /// <summary>
        /// Builds the appearance stream for a highlight: one filled, unstroked rectangle, 2 units
        /// wider than bbox on each side. Multiply blending lets the page text show through the
        /// colour.
        /// </summary>
        static Obj CreateHighlightAppearance(PDFDoc doc, Rect bbox, ColorPt higlight_color)
        {
            ElementBuilder eb = new ElementBuilder();   // ElementBuilder is used to build new Element objects
            ElementWriter ew = new ElementWriter();	// New appearance content stream is written using ElementWriter 
            ew.Begin(doc); 							// Begin writing to the appearance stream 
            // Create a path and fill it with the current fill color 
            Element element = eb.CreateRect(bbox.x1 - 2, bbox.y1, bbox.x2 + 2, bbox.y2);
            element.SetPathFill(true);
            element.SetPathStroke(false);
            GState gstate = element.GetGState();
            gstate.SetFillColorSpace(ColorSpace.CreateDeviceRGB());
            gstate.SetFillColor(higlight_color);
            gstate.SetBlendMode(GState.BlendMode.e_bl_multiply);
            ew.WriteElement(element);
            // End returns the finished stream object; BBox and Subtype are added after it so the
            // stream can act as a form appearance.
            Obj ap = ew.End();					// Write the appearance stream into existing SDFDoc 
            eb.Dispose();
            ew.Dispose();
            ap.PutRect("BBox", bbox.x1, bbox.y1, bbox.x2, bbox.y2);
            ap.PutName("Subtype", "Form");
            return ap;
        }
        /// <summary>
        /// Returns null instead of throwing if creating the annotation or its appearance fails, so
        /// callers must check for null.
        /// </summary>
        public Annot CreateHighlightAnnot(PDFDoc doc, Rect bbox, ColorPt highlight_color, string content)
        {
            try
            {
                 // Add a text markup annotation that highlight the whole content
            Annot highlight = Annot.Create(doc, Annot.Type.e_Highlight, bbox);
            highlight.SetContents(content);
            highlight.SetColor(highlight_color);	// Set the annotation color 
            highlight.SetAppearance(CreateHighlightAppearance(doc, bbox, highlight_color));            
            return highlight;
            }
            catch (Exception e)
            {
                Console.WriteLine("Message :-140-: " + e.ToString());
                return null; 
            }
                       
        }
        /// <summary>
        /// Sets no colour and no custom appearance, unlike the highlight.
        /// </summary>
        public Annot CreateUnderLineAnnot(PDFDoc doc, Rect bbox, string content)
        {
            Annot underline = Annot.Create(doc, Annot.Type.e_Underline, bbox);
            underline.SetContents(content);
            return underline;
        }
    }
}

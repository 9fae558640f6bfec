// Stand-in for PDFTron PDFNet (namespace pdftron.PDF.Tools, the viewer's interaction tools): only
// the members WinOfflineReader calls. A tool is just its mode; nothing is drawn or edited.
using System.Collections.Generic;

namespace pdftron.PDF.Tools
{
    public class ToolManager
    {
        /// <summary>
        /// Link and TextSelect are the link-following and text-selection tools; TextSelect is
        /// another name for e_text_select.
        /// </summary>
        public enum ToolType
        {
            e_pan,
            e_annot_edit,
            e_line_create,
            e_arrow_create,
            e_rect_create,
            e_ellipse_create,
            e_ink_create,
            e_text_create,
            e_sticky_note_create,
            e_text_select,
            e_text_select_rect,
            e_text_highlighter,
            e_text_underline,
            e_text_strikeout,
            e_text_squiggly,
            Link,
            TextSelect = e_text_select
        }

        public delegate void ToolModeChangedHandler(ToolType newToolType);
        public delegate void SelectedAnnotationsChangedHandler();

        public event ToolModeChangedHandler ToolModeChanged;
        public event SelectedAnnotationsChangedHandler SelectedAnnotationsChanged;

        private readonly PDFViewWPF view;

        public ToolManager(PDFViewWPF view)
        {
            this.view = view;
            CurrentTool = new Tool(ToolType.e_pan, view);
        }

        public bool SuppressContextMenu { get; set; }

        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// The stand-in has no annotation editing, so nothing is ever selected.
        /// </summary>
        public List<Annot> SelectedAnnotations { get; } = new List<Annot>();

        public Tool CurrentTool { get; private set; }

        public Tool CreateTool(ToolType mode, Tool current_tool)
        {
            return CreateTool(mode, current_tool, false);
        }

        public Tool CreateTool(ToolType mode, Tool current_tool, bool tool_stays_in_mode)
        {
            CurrentTool = new Tool(mode, view);
            ToolModeChanged?.Invoke(mode);
            return CurrentTool;
        }

        public void ClearSelectedTextHighlighting()
        {
            view.ClearSelection();
        }
    }

    public class Tool
    {
        private readonly PDFViewWPF view;

        internal Tool(ToolManager.ToolType mode, PDFViewWPF view)
        {
            ToolMode = mode;
            this.view = view;
        }

        public ToolManager.ToolType ToolMode { get; private set; }

        /// <summary>
        /// Selects every page of the document.
        /// </summary>
        public void SelectAll()
        {
            view.Select(0, 0, 1, 0, 0, view.GetPageCount());
        }

        public void DeselectAll()
        {
            view.ClearSelection();
        }
    }
}

// Stand-in for GeckoFx (the Gecko browser engine): the event arguments of the browser's DOM and load events,
// with only the members WinOfflineReader calls.
using System;
using System.Windows.Forms;

namespace Gecko
{
    public class DomEventArgs : EventArgs
    {
        internal DomEventArgs(object target)
        {
            Target = new DomEventTarget(target);
        }

        public DomEventTarget Target { get; }

        public bool Handled { get; set; }

        /// <summary>No default action runs here, so there is nothing to prevent.</summary>
        public void PreventDefault()
        {
        }
    }

    /// <summary>What an event was aimed at: an element, or the document or window.</summary>
    public class DomEventTarget
    {
        private readonly object target;

        internal DomEventTarget(object target)
        {
            this.target = target;
        }

        public GeckoElement CastToGeckoElement() => target as GeckoElement;
    }

    public class DomMouseEventArgs : DomEventArgs
    {
        internal DomMouseEventArgs(object target, int detail) : base(target)
        {
            Detail = detail;
        }

        /// <summary>Click count for a click; for DomMouseScroll, the scroll amount (positive downwards).</summary>
        public int Detail { get; }
    }

    public class DomKeyEventArgs : DomEventArgs
    {
        internal DomKeyEventArgs(object target, uint keyCode, bool ctrlKey) : base(target)
        {
            KeyCode = keyCode;
            CtrlKey = ctrlKey;
        }

        public uint KeyCode { get; }

        public bool CtrlKey { get; }
    }

    public class GeckoContextMenuEventArgs : EventArgs
    {
        internal GeckoContextMenuEventArgs(ContextMenu contextMenu)
        {
            ContextMenu = contextMenu;
        }

        /// <summary>The menu about to be shown; a handler that disposes it keeps it from showing.</summary>
        public ContextMenu ContextMenu { get; }
    }
}

namespace Gecko.Events
{
    public class GeckoDocumentCompletedEventArgs : EventArgs
    {
        internal GeckoDocumentCompletedEventArgs()
        {
        }
    }
}

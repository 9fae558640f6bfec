// Stand-in for GeckoFx (the Gecko browser engine): the browser control, its window, selection and preferences,
// with only the members WinOfflineReader calls. No page is rendered and no script runs; a load keeps the HTML
// (or the local file a URL names) as the document and then raises DOMContentLoaded and DocumentCompleted.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Gecko.Events;

namespace Gecko
{
    /// <summary>The browser control the reader views host in a WindowsFormsHost.</summary>
    public class GeckoWebBrowser : Control
    {
        public GeckoWebBrowser()
        {
            Window = new GeckoWindow(this);
            Document = new GeckoDocument(this, string.Empty);
        }

        public event EventHandler<GeckoDocumentCompletedEventArgs> DocumentCompleted;
        public event EventHandler<DomEventArgs> DOMContentLoaded;
        // The DOM input events and ShowContextMenu come from a rendered page under the pointer; nothing is
        // rendered here, so they are never raised.
        public event EventHandler<GeckoContextMenuEventArgs> ShowContextMenu;
        public event EventHandler<DomMouseEventArgs> DomClick;
        public event EventHandler<DomMouseEventArgs> DomMouseUp;
        public event EventHandler<DomMouseEventArgs> DomMouseDown;
        public event EventHandler<DomMouseEventArgs> DomMouseOut;
        public event EventHandler<DomMouseEventArgs> DomMouseOver;
        public event EventHandler<DomMouseEventArgs> DomMouseScroll;
        public event EventHandler<DomKeyEventArgs> DomKeyDown;
        public event EventHandler<DomKeyEventArgs> DomKeyUp;

        /// <summary>The document of the last load (an empty one before the first).</summary>
        public GeckoDocument Document { get; private set; }

        public GeckoDomDocument DomDocument => Document;

        public GeckoWindow Window { get; }

        /// <summary>Text of the link under the pointer; without rendering there is none.</summary>
        public string StatusText => string.Empty;

        public void LoadHtml(string content, string url)
        {
            Load(content ?? string.Empty);
        }

        public void Navigate(string url)
        {
            string html = string.Empty;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile && File.Exists(uri.LocalPath))
                html = File.ReadAllText(uri.LocalPath);
            Load(html);
        }

        /// <summary>Page scripts never run here, so no message ever comes for the listener.</summary>
        public void AddMessageEventListener(string eventName, Action<string> action)
        {
        }

        private void Load(string html)
        {
            Document = new GeckoDocument(this, html);
            Window.Reset();
            // A real engine loads asynchronously: the completion events follow once the caller's code has returned.
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => RaiseLoaded(), null);
            else
                RaiseLoaded();
        }

        private void RaiseLoaded()
        {
            DOMContentLoaded?.Invoke(this, new DomEventArgs(Document));
            DocumentCompleted?.Invoke(this, new GeckoDocumentCompletedEventArgs());
        }
    }

    /// <summary>The browser's window: scroll position, selection and printing.</summary>
    public class GeckoWindow : nsISupports
    {
        private readonly GeckoWebBrowser browser;

        internal GeckoWindow(GeckoWebBrowser browser)
        {
            this.browser = browser;
        }

        public nsISupports DomWindow => this;

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public GeckoSelection Selection { get; private set; } = new GeckoSelection();

        public void ScrollTo(int x, int y)
        {
            ScrollX = Math.Max(0, x);
            ScrollY = Math.Max(0, y);
        }

        public void ScrollBy(double x, double y)
        {
            ScrollTo((int)(ScrollX + x), (int)(ScrollY + y));
        }

        /// <summary>Nothing is laid out, so there is nothing to print.</summary>
        public void Print()
        {
        }

        internal void Reset()
        {
            ScrollX = 0;
            ScrollY = 0;
            Selection = new GeckoSelection();
        }
    }

    /// <summary>The window's selection: the ranges the code adds to it (the user can select nothing here).</summary>
    public class GeckoSelection
    {
        private readonly List<GeckoRange> ranges = new List<GeckoRange>();

        public int RangeCount => ranges.Count;

        public GeckoRange GetRangeAt(int index) => ranges[index];

        public void AddRange(GeckoRange range)
        {
            if (range != null)
                ranges.Add(range);
        }

        public void RemoveAllRanges() => ranges.Clear();

        public bool ContainsNode(GeckoNode node, bool partlyContained) => false;
    }

    /// <summary>A selected range; without layout it is empty and has no box.</summary>
    public class GeckoRange
    {
        public Rectangle BoundingClientRect => Rectangle.Empty;

        public Rectangle[] ClientRects => new Rectangle[0];

        public GeckoNode CloneContents() => new GeckoNode(null, "#document-fragment");
    }

    /// <summary>The engine's preferences (GeckoPreferences.User[name] = value); there is no engine to act on them.</summary>
    public class GeckoPreferences
    {
        public static GeckoPreferences User { get; } = new GeckoPreferences();

        public object this[string name]
        {
            set { }
        }
    }
}

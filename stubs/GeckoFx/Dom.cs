// Stand-in for GeckoFx (the Gecko browser engine): the DOM the reader views query and edit, with only the members
// WinOfflineReader calls. The tree is read from the loaded HTML by a small tag reader; nothing is laid out, so
// <html> and <body> take the browser's size and every other element has an empty box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Gecko.DOM;

namespace Gecko
{
    public class GeckoNode : nsISupports
    {
        internal readonly List<GeckoNode> children = new List<GeckoNode>();
        internal string text;

        internal GeckoNode(GeckoDomDocument owner, string nodeName)
        {
            OwnerDocument = owner;
            NodeName = nodeName;
        }

        internal GeckoDomDocument OwnerDocument { get; set; }

        internal string NodeName { get; }

        public GeckoNode ParentNode { get; private set; }

        public GeckoElement ParentElement => ParentNode as GeckoElement;

        /// <summary>
        /// Each read copies the children as they are at that moment, unlike the DOM's live
        /// NodeList, so later edits do not show in a collection already taken.
        /// </summary>
        public GeckoNodeCollection ChildNodes => new GeckoNodeCollection(children);

        public bool HasChildNodes => children.Count > 0;

        public object DomObject => this;

        public virtual string TextContent
        {
            get => text ?? string.Concat(children.Select(c => c.TextContent));
            // An empty or null value still leaves one empty text child here, so HasChildNodes
            // becomes true, whereas the DOM removes the children and adds no text node for an
            // empty string.
            set
            {
                foreach (GeckoNode child in children.ToList())
                    RemoveChild(child);
                AppendChild(new GeckoNode(OwnerDocument, "#text") { text = value ?? string.Empty });
            }
        }

        /// <summary>
        /// No hierarchy check is made: appending an ancestor of this node forms a cycle here, where
        /// the DOM throws a HierarchyRequestError.
        /// </summary>
        public GeckoNode AppendChild(GeckoNode node)
        {
            node.ParentNode?.RemoveChild(node);
            children.Add(node);
            node.ParentNode = this;
            return node;
        }

        public GeckoNode RemoveChild(GeckoNode node)
        {
            if (node == null || !children.Remove(node))
                throw new ArgumentException("The node is not a child of this node.", nameof(node));
            node.ParentNode = null;
            return node;
        }

        internal GeckoNode InsertFirst(GeckoNode node)
        {
            node.ParentNode?.RemoveChild(node);
            children.Insert(0, node);
            node.ParentNode = this;
            return node;
        }

        /// <summary>The first node below this one, in document order, of type T that matches the predicate.</summary>
        public T FindFirstChildInTree<T>(Func<T, bool> predicate) where T : GeckoNode
        {
            return Descendants().OfType<T>().FirstOrDefault(predicate);
        }

        internal IEnumerable<GeckoNode> Descendants()
        {
            foreach (GeckoNode child in children)
            {
                yield return child;
                foreach (GeckoNode node in child.Descendants())
                    yield return node;
            }
        }

        internal IEnumerable<GeckoHtmlElement> DescendantElements() => Descendants().OfType<GeckoHtmlElement>();

        /// <summary>
        /// As with ChildNodes, the result is a copy taken at the call rather than the DOM's live
        /// collection.
        /// </summary>
        public GeckoElementCollection GetElementsByTagName(string tagName)
        {
            return new GeckoElementCollection(DescendantElements()
                .Where(e => tagName == "*" || string.Equals(e.NodeName, tagName, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class GeckoElement : GeckoNode
    {
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

        internal GeckoElement(GeckoDomDocument owner, string tagName) : base(owner, tagName.ToLowerInvariant())
        {
        }

        /// <summary>The tag name, upper case as for HTML elements ("DIV").</summary>
        public string TagName => NodeName.ToUpperInvariant();

        public string Id
        {
            get => GetAttribute("id") ?? string.Empty;
            set => SetAttribute("id", value);
        }

        public int ScrollWidth => IsViewport ? Viewport.Width : 0;

        public int ScrollHeight => IsViewport ? Viewport.Height : 0;

        public int ClientHeight => IsViewport ? Viewport.Height : 0;

        internal bool IsViewport => NodeName == "html" || NodeName == "body";

        internal Size Viewport => OwnerDocument?.Browser?.ClientSize ?? Size.Empty;

        public string GetAttribute(string name)
        {
            int i = IndexOf(name);
            return i < 0 ? null : attributes[i].Value;
        }

        public void SetAttribute(string name, string value)
        {
            int i = IndexOf(name);
            var attribute = new KeyValuePair<string, string>(i < 0 ? name.ToLowerInvariant() : attributes[i].Key, value ?? string.Empty);
            if (i < 0)
                attributes.Add(attribute);
            else
                attributes[i] = attribute;
        }

        public bool HasAttribute(string name) => IndexOf(name) >= 0;

        public void RemoveAttribute(string name)
        {
            int i = IndexOf(name);
            if (i >= 0)
                attributes.RemoveAt(i);
        }

        public GeckoAttribute GetAttributeNode(string name)
        {
            string value = GetAttribute(name);
            return value == null ? null : new GeckoAttribute(name) { Value = value };
        }

        public void SetAttributeNode(GeckoAttribute attribute) => SetAttribute(attribute.Name, attribute.Value);

        private int IndexOf(string name) => attributes.FindIndex(a => string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase));
    }

    public class GeckoHtmlElement : GeckoElement
    {
        internal GeckoHtmlElement(GeckoDomDocument owner, string tagName) : base(owner, tagName)
        {
        }

        public string ClassName
        {
            get => GetAttribute("class") ?? string.Empty;
            set => SetAttribute("class", value);
        }

        public GeckoStyle Style => new GeckoStyle(this);

        public GeckoHtmlElement Parent => ParentNode as GeckoHtmlElement;

        /// <summary>The body for an element inside it; nothing is positioned here.</summary>
        public GeckoHtmlElement OffsetParent => IsViewport ? null : OwnerDocument?.Body;

        public int OffsetTop => 0;

        public int OffsetWidth => IsViewport ? Viewport.Width : 0;

        public int OffsetHeight => IsViewport ? Viewport.Height : 0;

        public Rectangle[] ClientRects => new[] { GetBoundingClientRect() };

        public Rectangle GetBoundingClientRect() => IsViewport ? new Rectangle(Point.Empty, Viewport) : Rectangle.Empty;

        public nsISupports DOMHtmlElement => this;

        /// <summary>Replaces the element's content with the nodes read from the HTML.</summary>
        public string InnerHtml
        {
            set
            {
                foreach (GeckoNode child in children.ToList())
                    RemoveChild(child);
                HtmlReader.Read(value ?? string.Empty, this, OwnerDocument);
            }
        }
    }

    public class GeckoAttribute
    {
        internal GeckoAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public string Value { get; set; } = string.Empty;
    }

    /// <summary>An element's inline style, read from and written to its style attribute.</summary>
    public class GeckoStyle
    {
        private readonly GeckoElement element;

        internal GeckoStyle(GeckoElement element)
        {
            this.element = element;
        }

        public string CssText
        {
            get => element.GetAttribute("style") ?? string.Empty;
            set => element.SetAttribute("style", value);
        }

        public string GetPropertyValue(string propertyName)
        {
            foreach (string declaration in CssText.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                // The first declaration of the property wins here, while in CSS the last one does:
                // for style="color:red;color:blue" this gives red where a browser gives blue.
                if (colon > 0 && string.Equals(declaration.Substring(0, colon).Trim(), propertyName, StringComparison.OrdinalIgnoreCase))
                    return declaration.Substring(colon + 1).Replace("!important", string.Empty).Trim();
            }
            return string.Empty;
        }
    }

    public class GeckoNodeCollection : IEnumerable<GeckoNode>
    {
        private readonly List<GeckoNode> nodes;

        internal GeckoNodeCollection(IEnumerable<GeckoNode> nodes)
        {
            this.nodes = nodes.ToList();
        }

        public int Length => nodes.Count;

        public GeckoNode this[int index] => nodes[index];

        public IEnumerator<GeckoNode> GetEnumerator() => nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeckoElementCollection : IEnumerable<GeckoHtmlElement>
    {
        private readonly List<GeckoHtmlElement> elements;

        internal GeckoElementCollection(IEnumerable<GeckoHtmlElement> elements)
        {
            this.elements = elements.ToList();
        }

        public int Length => elements.Count;

        public GeckoHtmlElement this[int index] => elements[index];

        public IEnumerator<GeckoHtmlElement> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeckoDomDocument : GeckoNode
    {
        internal GeckoDomDocument(GeckoWebBrowser browser, string html) : base(null, "#document")
        {
            OwnerDocument = this;
            Browser = browser;
            HtmlReader.Read(html, this, this);
            HtmlReader.EnsureFrame(this);
        }

        internal GeckoWebBrowser Browser { get; }

        public GeckoElement DocumentElement => children.OfType<GeckoElement>().FirstOrDefault();

        public GeckoHtmlElement Body => DescendantElements().FirstOrDefault(e => e.NodeName == "body");

        /// <summary>Nothing has focus here, so it is the body, as in a page that was just loaded.</summary>
        public GeckoHtmlElement ActiveElement => Body;

        public GeckoElement CreateElement(string tagName) => HtmlReader.NewElement(this, tagName);

        public GeckoAttribute CreateAttribute(string name) => new GeckoAttribute(name);

        public GeckoElement GetElementById(string id) => GetHtmlElementById(id);

        public GeckoHtmlElement GetHtmlElementById(string id)
        {
            return string.IsNullOrEmpty(id) ? null : DescendantElements().FirstOrDefault(e => e.GetAttribute("id") == id);
        }

        /// <summary>
        /// Also a copy taken at the call, not a live list as in the DOM.
        /// </summary>
        public GeckoNodeCollection GetElementsByClassName(string classNames)
        {
            string[] wanted = (classNames ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return new GeckoNodeCollection(wanted.Length == 0 ? Enumerable.Empty<GeckoNode>() : DescendantElements()
                .Where(e => !wanted.Except(e.ClassName.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Any()));
        }
    }

    public class GeckoDocument : GeckoDomDocument
    {
        internal GeckoDocument(GeckoWebBrowser browser, string html) : base(browser, html)
        {
        }

        /// <summary>One sheet for each style element of the document.</summary>
        public StyleSheetCollection StyleSheets => new StyleSheetCollection(DescendantElements().Where(e => e.NodeName == "style"));

        public class StyleSheetCollection
        {
            private readonly List<GeckoStyleSheet> sheets;

            internal StyleSheetCollection(IEnumerable<GeckoElement> styleElements)
            {
                sheets = styleElements.Select(e => new GeckoStyleSheet(e)).ToList();
            }

            public int Count => sheets.Count;

            public GeckoStyleSheet this[int index] => sheets[index];
        }
    }

    public class GeckoStyleSheet
    {
        internal GeckoStyleSheet(GeckoElement owner)
        {
            CssRules = new CssRuleCollection(owner);
        }

        public CssRuleCollection CssRules { get; }

        /// <summary>The rules of a sheet; a rule added is appended to its style element.</summary>
        public class CssRuleCollection
        {
            private readonly GeckoElement owner;

            internal CssRuleCollection(GeckoElement owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The rule is written into the style element's text, which a CSSOM rule insertion
            /// leaves unchanged. The index is the count of closing braces minus one: after "p{}"
            /// and then "a{}" the text holds two braces, giving 1.
            /// </summary>
            public int Add(string rule)
            {
                owner.TextContent = owner.TextContent + "\n" + rule;
                return owner.TextContent.Count(c => c == '}') - 1;
            }
        }
    }

    /// <summary>Reads HTML into nodes tag by tag, enough to look elements up.</summary>
    internal static class HtmlReader
    {
        private static readonly Regex Tag = new Regex(@"<!--.*?-->|<[!?][^>]*>|<(/?)([A-Za-z][\w:.-]*)((?:[^>""']|""[^""]*""|'[^']*')*?)(/?)>", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([^\s=/""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");
        private static readonly HashSet<string> VoidTags = new HashSet<string> { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };

        internal static GeckoElement NewElement(GeckoDomDocument owner, string tagName)
        {
            switch (tagName.ToLowerInvariant())
            {
                case "body": return new GeckoBodyElement(owner);
                case "a": return new GeckoAnchorElement(owner);
                case "img": return new GeckoImageElement(owner);
                case "button": return new GeckoButtonElement(owner);
                case "textarea": return new GeckoTextAreaElement(owner);
                case "ul": return new GeckoUListElement(owner);
                default: return new GeckoHtmlElement(owner, tagName);
            }
        }

        /// <summary>
        /// An element closes only on a matching end tag, and an end tag with no open match is
        /// dropped. No element is closed implicitly, so "&lt;p&gt;a&lt;p&gt;b" nests the second p
        /// inside the first, where a browser's parser makes them siblings.
        /// </summary>
        internal static void Read(string html, GeckoNode root, GeckoDomDocument owner)
        {
            var open = new List<GeckoNode> { root };
            int position = 0;
            while (position < html.Length)
            {
                Match tag = Tag.Match(html, position);
                int end = tag.Success ? tag.Index : html.Length;
                if (end > position)
                    AddText(open[open.Count - 1], WebUtility.HtmlDecode(html.Substring(position, end - position)), owner);
                if (!tag.Success)
                    break;
                position = tag.Index + tag.Length;
                if (!tag.Groups[2].Success)
                    continue;
                string name = tag.Groups[2].Value.ToLowerInvariant();
                if (tag.Groups[1].Value == "/")
                {
                    int i = open.FindLastIndex(n => n.NodeName == name);
                    if (i > 0)
                        open.RemoveRange(i, open.Count - i);
                    continue;
                }
                GeckoElement element = NewElement(owner, name);
                foreach (Match a in Attribute.Matches(tag.Groups[3].Value))
                    element.SetAttribute(a.Groups[1].Value, WebUtility.HtmlDecode(a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value));
                open[open.Count - 1].AppendChild(element);
                if (name == "script" || name == "style" || name == "textarea" || name == "title")
                {
                    int close = html.IndexOf("</" + name, position, StringComparison.OrdinalIgnoreCase);
                    if (close < 0)
                        close = html.Length;
                    string content = html.Substring(position, close - position);
                    AddText(element, name == "script" || name == "style" ? content : WebUtility.HtmlDecode(content), owner);
                    position = close;
                }
                else if (tag.Groups[4].Value != "/" && !VoidTags.Contains(name))
                {
                    open.Add(element);
                }
            }
        }

        private static void AddText(GeckoNode parent, string text, GeckoDomDocument owner)
        {
            if (text.Length > 0)
                parent.AppendChild(new GeckoNode(owner, "#text") { text = text });
        }

        /// <summary>Gives the document an html element holding a head and a body, as a browser does.</summary>
        internal static void EnsureFrame(GeckoDomDocument document)
        {
            GeckoElement html = document.DescendantElements().FirstOrDefault(e => e.NodeName == "html");
            if (html == null)
            {
                html = NewElement(document, "html");
                foreach (GeckoNode node in document.children.ToList())
                    html.AppendChild(node);
                document.AppendChild(html);
            }
            GeckoNode head = html.DescendantElements().FirstOrDefault(e => e.NodeName == "head");
            GeckoNode body = html.DescendantElements().FirstOrDefault(e => e.NodeName == "body");
            // Everything outside the head moves into the body, including a title, meta or style
            // written before it, which a browser's parser places in the head.
            if (body == null)
            {
                body = NewElement(document, "body");
                foreach (GeckoNode node in html.children.Where(n => n != head).ToList())
                    body.AppendChild(node);
                html.AppendChild(body);
            }
            if (head == null)
                html.InsertFirst(NewElement(document, "head"));
        }
    }
}

namespace Gecko.DOM
{
    public class GeckoBodyElement : GeckoHtmlElement
    {
        internal GeckoBodyElement(GeckoDomDocument owner) : base(owner, "body")
        {
        }
    }

    public class GeckoAnchorElement : GeckoHtmlElement
    {
        internal GeckoAnchorElement(GeckoDomDocument owner) : base(owner, "a")
        {
        }
    }

    public class GeckoUListElement : GeckoHtmlElement
    {
        internal GeckoUListElement(GeckoDomDocument owner) : base(owner, "ul")
        {
        }
    }

    public class GeckoImageElement : GeckoHtmlElement
    {
        internal GeckoImageElement(GeckoDomDocument owner) : base(owner, "img")
        {
        }

        public string Src
        {
            set => SetAttribute("src", value);
        }
    }

    public class GeckoButtonElement : GeckoHtmlElement
    {
        internal GeckoButtonElement(GeckoDomDocument owner) : base(owner, "button")
        {
        }

        public bool Disabled
        {
            get => HasAttribute("disabled");
            set
            {
                if (value)
                    SetAttribute("disabled", string.Empty);
                else
                    RemoveAttribute("disabled");
            }
        }
    }

    public class GeckoTextAreaElement : GeckoHtmlElement
    {
        internal GeckoTextAreaElement(GeckoDomDocument owner) : base(owner, "textarea")
        {
        }

        /// <summary>
        /// Read straight from the text content, which in the DOM is only the default value. Here
        /// nothing can make the two differ.
        /// </summary>
        public string Value => TextContent;
    }
}

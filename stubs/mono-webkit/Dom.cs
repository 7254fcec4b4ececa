// Stand-in for the web browser engine behind Mono's System.Windows.Forms.WebBrowser: the DOM that
// Mono's HtmlDocument and HtmlElement read and write, built from a page or from InnerHTML. Only the
// members that WinForms calls do work; the others throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

#pragma warning disable 67 // events that this engine never raises

namespace Mono.WebKit
{
	public abstract class Node : INode
	{
		internal Element ParentElement;
		internal Document OwnerDocument;

		public virtual IDocument Owner { get { return OwnerDocument; } }
		/// <summary>
		/// The root element of a parsed page has no ParentElement, so its Parent is null, while in
		/// a browser DOM the root element's parent is the document.
		/// </summary>
		public INode Parent { get { return ParentElement; } }
		public abstract NodeType Type { get; }
		internal abstract void WriteHtml(StringBuilder html);
		internal abstract void WriteText(StringBuilder text);

		public INode AppendChild(INode child) { throw new NotSupportedException(); }
		/// <summary>
		/// Handlers are accepted and then dropped, so no DOM event reaches WinForms, unlike a
		/// browser engine.
		/// </summary>
		public void AttachEventHandler(string eventName, Delegate handler) { }
		public void AttachEventHandler(string eventName, EventHandler handler) { }
		public void DetachEventHandler(string eventName, Delegate handler) { }
		public void DetachEventHandler(string eventName, EventHandler handler) { }
		public void FireEvent(string eventName) { throw new NotSupportedException(); }
		public INode InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
		public INode RemoveChild(INode child) { throw new NotSupportedException(); }
		public INode ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
		public IntPtr AccessibleObject { get { return IntPtr.Zero; } }
		public IAttributeCollection Attributes { get { throw new NotSupportedException(); } }
		public INodeList ChildNodes { get { throw new NotSupportedException(); } }
		public virtual INode FirstChild { get { return null; } }
		public virtual INode LastChild { get { return null; } }
		public virtual string LocalName { get { return ""; } }
		public INode Next { get { throw new NotSupportedException(); } }
		public INode Previous { get { throw new NotSupportedException(); } }
		public virtual string Value { get { return null; } set { throw new NotSupportedException(); } }

		public event NodeEventHandler Click;
		public event NodeEventHandler DoubleClick;
		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseOver;
		public event NodeEventHandler MouseUp;
		public event NodeEventHandler OnBlur;
		public event NodeEventHandler OnFocus;
	}

	public class TextNode : Node
	{
		private string _html;

		public TextNode(string html) { _html = html; }

		public override NodeType Type { get { return NodeType.Text; } }
		public override string Value { get { return WebUtility.HtmlDecode(_html); } }
		internal override void WriteHtml(StringBuilder html) { html.Append(_html); }
		internal override void WriteText(StringBuilder text) { text.Append(Value); }
	}

	public class ElementCollection : List<Element>, IElementCollection
	{
		public ElementCollection(IEnumerable<Element> elements) : base(elements) { }

		IElement IElementCollection.this[int index] { get { return this[index]; } set { throw new NotSupportedException(); } }
		INode INodeList.this[int index] { get { return this[index]; } set { throw new NotSupportedException(); } }
	}

	public class Element : Node, IElement
	{
		static readonly string[] VoidTags = { "AREA", "BASE", "BR", "COL", "HR", "IMG", "INPUT", "LINK", "META", "PARAM" };
		static readonly Regex Token = new Regex(@"<!--.*?-->|<[!?][^>]*>|<(/?)([A-Za-z][A-Za-z0-9]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
		static readonly Regex Attribute = new Regex(@"([^\s=/>""']+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");

		private string _tagName;
		private Dictionary<string, string> _attributes = new Dictionary<string, string>();
		internal List<Node> Children = new List<Node>();

		public Element(Document owner, string tagName)
		{
			OwnerDocument = owner;
			_tagName = tagName.ToUpperInvariant();
		}

		public string TagName { get { return _tagName; } }
		public override NodeType Type { get { return NodeType.Element; } }
		public override string LocalName { get { return _tagName.ToLowerInvariant(); } }
		public override INode FirstChild { get { return Children.FirstOrDefault(); } }
		public override INode LastChild { get { return Children.LastOrDefault(); } }

		/// <summary>
		/// Mono's HtmlElement.InvokeMember reaches the engine through Owner.InvokeScript alone, so
		/// the element that asked for its owner is the one the script acts on.
		/// </summary>
		public override IDocument Owner
		{
			get
			{
				OwnerDocument.ScriptTarget = this;
				return OwnerDocument;
			}
		}

		internal string RawAttribute(string name)
		{
			string value;
			return _attributes.TryGetValue(name.ToLowerInvariant(), out value) ? value : "";
		}

		/// <summary>
		/// A missing attribute reads as "". As in Internet Explorer, "checked" reads as True or False,
		/// and since Mono's All[x] compares only ids while IE's all[x] also finds names, a named
		/// element answers "id" with its name.
		/// </summary>
		public string GetAttribute(string name)
		{
			name = name.ToLowerInvariant();
			if (name == "checked")
				return HasAttribute("checked") ? "True" : "False";
			if (name == "id" && HasAttribute("name"))
				return RawAttribute("name");
			return RawAttribute(name);
		}

		public void SetAttribute(string name, string value)
		{
			name = name.ToLowerInvariant();
			bool on;
			// A value that parses as false removes checked, so GetAttribute then reads False; a
			// browser's setAttribute keeps the attribute whatever its value.
			if (name == "checked" && bool.TryParse(value, out on) && !on)
				_attributes.Remove(name);
			else
				_attributes[name] = value;
		}

		public bool HasAttribute(string name)
		{
			return _attributes.ContainsKey(name.ToLowerInvariant());
		}

		internal IEnumerable<Element> Descendants()
		{
			foreach (Element child in Children.OfType<Element>()) {
				yield return child;
				foreach (Element descendant in child.Descendants())
					yield return descendant;
			}
		}

		public IElementCollection All { get { return new ElementCollection(Descendants()); } }
		IElementCollection IElement.Children { get { return new ElementCollection(Children.OfType<Element>()); } }

		public IElementCollection GetElementsByTagName(string name)
		{
			// Only exact tag names match, so "*" finds nothing, whereas DOM
			// getElementsByTagName("*") returns every element.
			return new ElementCollection(Descendants().Where(e => e.TagName == name.ToUpperInvariant()));
		}

		public string InnerHTML
		{
			get
			{
				StringBuilder html = new StringBuilder();
				foreach (Node child in Children)
					child.WriteHtml(html);
				return html.ToString();
			}
			set
			{
				Children.Clear();
				Parse(value);
			}
		}

		public string OuterHTML
		{
			get
			{
				StringBuilder html = new StringBuilder();
				WriteHtml(html);
				return html.ToString();
			}
			set { throw new NotSupportedException(); }
		}

		public string InnerText
		{
			get
			{
				// Joins the text of all descendants with no line breaks for BR or block elements,
				// unlike a browser's innerText, which follows the layout.
				StringBuilder text = new StringBuilder();
				WriteText(text);
				return text.ToString();
			}
			set
			{
				Children.Clear();
				Add(new TextNode(WebUtility.HtmlEncode(value)));
			}
		}

		internal void Add(Node child)
		{
			child.ParentElement = this;
			child.OwnerDocument = OwnerDocument;
			Children.Add(child);
		}

		internal override void WriteHtml(StringBuilder html)
		{
			html.Append('<').Append(LocalName);
			foreach (KeyValuePair<string, string> attribute in _attributes)
				html.Append(' ').Append(attribute.Key).Append("=\"").Append(WebUtility.HtmlEncode(attribute.Value)).Append('"');
			html.Append('>');
			if (VoidTags.Contains(_tagName))
				return;
			foreach (Node child in Children)
				child.WriteHtml(html);
			html.Append("</").Append(LocalName).Append('>');
		}

		internal override void WriteText(StringBuilder text)
		{
			foreach (Node child in Children)
				child.WriteText(text);
		}

		/// <summary>
		/// Adds the elements and text of an HTML fragment below this element. An end tag closes the
		/// nearest open element of its name and is dropped when there is none.
		/// </summary>
		internal void Parse(string html)
		{
			List<Element> open = new List<Element> { this };
			foreach (Match token in Token.Matches(html)) {
				Element current = open[open.Count - 1];
				if (!token.Groups[2].Success) {
					// Comments and <! or <? markup are dropped, where a browser keeps comments as
					// nodes that InnerHTML returns.
					if (!token.Value.StartsWith("<!") && !token.Value.StartsWith("<?"))
						current.Add(new TextNode(token.Value));
					continue;
				}
				string tag = token.Groups[2].Value.ToUpperInvariant();
				if (token.Groups[1].Value == "/") {
					int match = open.FindLastIndex(e => e.TagName == tag);
					if (match > 0)
						open.RemoveRange(match, open.Count - match);
					continue;
				}
				Element element = new Element(OwnerDocument, tag);
				foreach (Match attribute in Attribute.Matches(token.Groups[3].Value.TrimEnd('/'))) {
					string value = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Success ? attribute.Groups[3].Value : attribute.Groups[4].Value;
					// A repeated attribute overwrites the earlier value, while an HTML parser
					// keeps the first.
					element._attributes[attribute.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(value);
				}
				current.Add(element);
				// A trailing slash closes any element here; an HTML parser ignores it on non-void
				// tags, which stay open.
				if (!VoidTags.Contains(tag) && !token.Groups[3].Value.EndsWith("/"))
					open.Add(element);
			}
		}

		public IElement AppendChild(IElement child) { throw new NotSupportedException(); }
		public void Blur() { }
		public void Focus() { }
		public void ScrollIntoView(bool alignWithTop) { }
		/// <summary>
		/// Nothing is laid out, so sizes, offsets and scroll positions are 0 and their setters do
		/// nothing.
		/// </summary>
		public int ClientHeight { get { return 0; } }
		public int ClientWidth { get { return 0; } }
		public System.IO.Stream ContentStream { get { throw new NotSupportedException(); } }
		public bool Disabled { get { return HasAttribute("disabled"); } set { throw new NotSupportedException(); } }
		public int OffsetHeight { get { return 0; } }
		public int OffsetLeft { get { return 0; } }
		public IElement OffsetParent { get { return null; } }
		public int OffsetTop { get { return 0; } }
		public int OffsetWidth { get { return 0; } }
		public string OuterText { get { return InnerText; } set { throw new NotSupportedException(); } }
		public int ScrollHeight { get { return 0; } }
		public int ScrollLeft { get { return 0; } set { } }
		public int ScrollTop { get { return 0; } set { } }
		public int ScrollWidth { get { return 0; } }
		public string Style { get { return RawAttribute("style"); } set { SetAttribute("style", value); } }
		public int TabIndex { get { return 0; } set { } }
	}

	public class Document : Node, IDocument
	{
		private WebBrowser _engine;
		private Element _root;
		private string _url;
		internal Element ScriptTarget;

		public Document(WebBrowser engine)
		{
			_engine = engine;
			OwnerDocument = this;
			Show("about:blank", Parse(""));
		}

		internal Element Parse(string html)
		{
			Element root = new Element(this, "HTML");
			root.Parse(html);
			return root;
		}

		internal void Show(string url, Element root)
		{
			_url = url;
			_root = root;
			ScriptTarget = null;
		}

		public override NodeType Type { get { return NodeType.Document; } }
		internal override void WriteHtml(StringBuilder html) { _root.WriteHtml(html); }
		internal override void WriteText(StringBuilder text) { _root.WriteText(text); }
		public string Url { get { return _url; } }
		public IElement DocumentElement { get { return _root; } }
		public IElementCollection Forms { get { return _root.GetElementsByTagName("FORM"); } }
		public IElementCollection Images { get { return _root.GetElementsByTagName("IMG"); } }
		public IElementCollection Links { get { return _root.GetElementsByTagName("A"); } }
		public IElementCollection GetElementsByTagName(string name) { return _root.GetElementsByTagName(name); }

		public IElement GetElementById(string id)
		{
			return _root.Descendants().FirstOrDefault(e => e.RawAttribute("id") == id);
		}

		public IElement Body
		{
			// A page without BODY gives the root element, where a browser's parser always creates
			// a body.
			get { return _root.Descendants().FirstOrDefault(e => e.TagName == "BODY") ?? _root; }
		}

		public string Title
		{
			get
			{
				Element title = _root.Descendants().FirstOrDefault(e => e.TagName == "TITLE");
				return title == null ? "" : title.InnerText.Trim();
			}
			set
			{
				Element title = _root.Descendants().FirstOrDefault(e => e.TagName == "TITLE");
				if (title == null) {
					title = new Element(this, "TITLE");
					_root.Add(title);
				}
				title.InnerText = value;
			}
		}

		/// <summary>
		/// Runs "eval ('member()');" on the element that last asked for its owner: a form submits.
		/// </summary>
		public string InvokeScript(string script)
		{
			Match call = Regex.Match(script, @"eval \('(\w+)\(\)'\);");
			// Any other script is ignored and gives "", where a browser engine would run it.
			if (call.Success && call.Groups[1].Value == "submit" && ScriptTarget != null && ScriptTarget.TagName == "FORM")
				_engine.Submit(ScriptTarget);
			return "";
		}

		public IAttribute CreateAttribute(string name) { throw new NotSupportedException(); }
		public IElement CreateElement(string tagName) { return new Element(this, tagName); }
		public IElement GetElement(int x, int y) { throw new NotSupportedException(); }
		public void Write(string text) { throw new NotSupportedException(); }
		public IElement Active { get { return null; } }
		public string ActiveLinkColor { get; set; }
		/// <summary>
		/// Gives every A element, the same as Links; a DOM's anchors holds only A elements that
		/// have a name.
		/// </summary>
		public IElementCollection Anchors { get { return Links; } }
		public IElementCollection Applets { get { return new ElementCollection(new Element[0]); } }
		public string BackColor { get; set; }
		public string Background { get; set; }
		public string Charset { get { return "UTF-8"; } set { } }
		public string Cookie { get; set; }
		public IDocumentType DocType { get { return null; } }
		public string Domain { get { return ""; } }
		public string ForeColor { get; set; }
		public IDOMImplementation Implementation { get { return null; } }
		public string LinkColor { get; set; }
		public IStylesheetList Stylesheets { get { return null; } }
		public string VisitedLinkColor { get; set; }
		public IWindow Window { get { return null; } }
		public event EventHandler LoadStopped;
	}
}

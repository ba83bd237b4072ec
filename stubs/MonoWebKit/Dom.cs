// Part of the mono-webkit stand-in (see WebBrowser.cs): the document, its elements and element lists
// of the stand-in Internet Explorer, seen through Mono.WebBrowser's DOM interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;
using mshtml;

namespace Mono.WebKit
{
	/// <summary>
	/// The node members that the document and its elements answer alike.
	/// </summary>
	public class DomNode
	{
		public INode InsertBefore(INode newChild, INode refChild) { throw WebBrowser.No(); }
		public INode ReplaceChild(INode newChild, INode oldChild) { throw WebBrowser.No(); }
		public INode RemoveChild(INode child) { throw WebBrowser.No(); }
		public INode AppendChild(INode child) { throw WebBrowser.No(); }
		public void FireEvent(string eventName) { throw WebBrowser.No(); }
		public void AttachEventHandler(string eventName, EventHandler handler) { }
		public void DetachEventHandler(string eventName, EventHandler handler) { }
		public void AttachEventHandler(string eventName, Delegate handler) { }
		public void DetachEventHandler(string eventName, Delegate handler) { }
		public IAttributeCollection Attributes { get { throw WebBrowser.No(); } }
		public INodeList ChildNodes { get { throw WebBrowser.No(); } }
		public IntPtr AccessibleObject { get { throw WebBrowser.No(); } }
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
		public event NodeEventHandler OnFocus;
		public event NodeEventHandler OnBlur;
	}

	/// <summary>
	/// The browser's current document. A view bound to an element (an element's Owner) is equal to
	/// the document, and its InvokeScript("eval ('name()');") calls the element's method.
	/// </summary>
	public class DomDocument : DomNode, IDocument
	{
		private readonly WebBrowser browser;
		private readonly DomElement bound;

		internal DomDocument(WebBrowser browserIn, DomElement boundIn)
		{
			browser = browserIn;
			bound = boundIn;
		}

		private HTMLDocumentClass Current { get { return (HTMLDocumentClass)browser.ie.Document; } }

		internal DomElement Wrap(HtmlNode node)
		{
			return node == null ? null : new DomElement(browser, Current.Wrap(node));
		}

		public string InvokeScript(string script)
		{
			Match call = Regex.Match(script, @"^eval \('(\w+)\(.*\)'\);$");
			if (bound != null && call.Success && call.Groups[1].Value == "click")
			{
				browser.Act(bound.element.click);
			}
			else if (bound != null && call.Success && call.Groups[1].Value == "focus")
			{
				bound.element.focus();
			}
			else
			{
				browser.Act(() => ((HTMLWindow2Class)Current.Script).execScript(script, "javascript"));
			}
			return "";
		}

		public IElement GetElementById(string id)
		{
			HTMLElementClass element = (HTMLElementClass)Current.getElementById(id);
			return element == null ? null : new DomElement(browser, element);
		}

		public IElementCollection GetElementsByTagName(string id)
		{
			return new DomElementList(Current.getElementsByTagName(id).Cast<HTMLElementClass>().Select(e => (IElement)new DomElement(browser, e)));
		}

		public IElement DocumentElement { get { return Wrap(Current.tree.DocumentNode.Descendants().FirstOrDefault(n => n.NodeType == HtmlNodeType.Element)); } }
		public IElement Body { get { return new DomElement(browser, (HTMLElementClass)Current.body); } }
		public string Title { get { return Current.title; } set { throw WebBrowser.No(); } }
		public string Url { get { return Current.url; } }
		public IDocument Owner { get { return this; } }
		public NodeType Type { get { return NodeType.Document; } }

		public override bool Equals(object obj)
		{
			DomDocument other = obj as DomDocument;
			return other != null && other.browser == browser;
		}

		public override int GetHashCode()
		{
			return browser.GetHashCode();
		}

		public IAttribute CreateAttribute(string name) { throw WebBrowser.No(); }
		public IElement CreateElement(string tagName) { throw WebBrowser.No(); }
		public IElement GetElement(int x, int y) { throw WebBrowser.No(); }
		public void Write(string text) { throw WebBrowser.No(); }
		public IElement Active { get { throw WebBrowser.No(); } }
		public string ActiveLinkColor { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public IElementCollection Anchors { get { throw WebBrowser.No(); } }
		public IElementCollection Applets { get { throw WebBrowser.No(); } }
		public string Background { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public string BackColor { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public string Charset { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public string Cookie { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public IDocumentType DocType { get { throw WebBrowser.No(); } }
		public string Domain { get { throw WebBrowser.No(); } }
		public string ForeColor { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public IElementCollection Forms { get { throw WebBrowser.No(); } }
		public IElementCollection Images { get { throw WebBrowser.No(); } }
		public IDOMImplementation Implementation { get { throw WebBrowser.No(); } }
		public string LinkColor { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public IElementCollection Links { get { throw WebBrowser.No(); } }
		public IStylesheetList Stylesheets { get { throw WebBrowser.No(); } }
		public string VisitedLinkColor { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public IWindow Window { get { throw WebBrowser.No(); } }
		public event EventHandler LoadStopped;

		// INode
		public INode FirstChild { get { return DocumentElement; } }
		public INode LastChild { get { return DocumentElement; } }
		public string LocalName { get { return "#document"; } }
		public INode Next { get { return null; } }
		public INode Parent { get { return null; } }
		public INode Previous { get { return null; } }
		public string Value { get { return null; } set { throw WebBrowser.No(); } }
	}

	/// <summary>
	/// An element of the current document; "value" is its live value, as a browser gives it.
	/// </summary>
	public class DomElement : DomNode, IElement
	{
		private readonly WebBrowser browser;
		internal readonly HTMLElementClass element;

		internal DomElement(WebBrowser browserIn, HTMLElementClass elementIn)
		{
			browser = browserIn;
			element = elementIn;
		}

		private HtmlNode Node { get { return element.node; } }
		private DomDocument View { get { return new DomDocument(browser, this); } }

		private DomElementList Elements(IEnumerable<HtmlNode> nodes)
		{
			DomDocument view = View;
			return new DomElementList(nodes.Where(n => n.NodeType == HtmlNodeType.Element).Select(n => (IElement)view.Wrap(n)));
		}

		public string GetAttribute(string name)
		{
			string sName = name.ToLower();
			return sName == "value" ? element.value : HtmlEntity.DeEntitize(Node.GetAttributeValue(sName, ""));
		}

		public void SetAttribute(string name, string value)
		{
			if (name.ToLower() == "value")
			{
				element.value = value;
			}
			else
			{
				Node.SetAttributeValue(name.ToLower(), value);
			}
		}

		public bool HasAttribute(string name) { return Node.Attributes[name.ToLower()] != null; }
		public IElementCollection GetElementsByTagName(string id) { return Elements(Node.Descendants().Where(n => string.Equals(n.Name, id, StringComparison.OrdinalIgnoreCase))); }
		public IElementCollection All { get { return Elements(Node.Descendants()); } }
		public IElementCollection Children { get { return Elements(Node.ChildNodes); } }
		public string InnerText { get { return element.innerText; } set { throw WebBrowser.No(); } }
		public string InnerHTML { get { return element.innerHTML; } set { throw WebBrowser.No(); } }
		public string OuterText { get { return element.outerText; } set { element.outerText = value; } }
		public string OuterHTML { get { return element.outerHTML; } set { throw WebBrowser.No(); } }
		public string TagName { get { return element.tagName; } }
		public bool Disabled { get { return Node.Attributes["disabled"] != null; } set { throw WebBrowser.No(); } }
		public void Focus() { element.focus(); }
		public void Blur() { }
		public IDocument Owner { get { return View; } }
		public INode Parent { get { return Node.ParentNode != null && Node.ParentNode.NodeType == HtmlNodeType.Element ? View.Wrap(Node.ParentNode) : null; } }
		public INode FirstChild { get { return View.Wrap(Node.ChildNodes.FirstOrDefault(n => n.NodeType == HtmlNodeType.Element)); } }
		public INode LastChild { get { return View.Wrap(Node.ChildNodes.LastOrDefault(n => n.NodeType == HtmlNodeType.Element)); } }
		public INode Next { get { HtmlNode next = Node.NextSibling; while (next != null && next.NodeType != HtmlNodeType.Element) next = next.NextSibling; return View.Wrap(next); } }
		public INode Previous { get { HtmlNode previous = Node.PreviousSibling; while (previous != null && previous.NodeType != HtmlNodeType.Element) previous = previous.PreviousSibling; return View.Wrap(previous); } }
		public string LocalName { get { return Node.Name; } }
		public NodeType Type { get { return NodeType.Element; } }
		public string Value { get { return null; } set { throw WebBrowser.No(); } }

		public override bool Equals(object obj)
		{
			DomElement other = obj as DomElement;
			return other != null && other.Node == Node;
		}

		public override int GetHashCode()
		{
			return Node.GetHashCode();
		}

		public IElement AppendChild(IElement child) { throw WebBrowser.No(); }
		public void ScrollIntoView(bool alignWithTop) { throw WebBrowser.No(); }
		public int ClientWidth { get { throw WebBrowser.No(); } }
		public int ClientHeight { get { throw WebBrowser.No(); } }
		public int ScrollHeight { get { throw WebBrowser.No(); } }
		public int ScrollWidth { get { throw WebBrowser.No(); } }
		public int ScrollLeft { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public int ScrollTop { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public int OffsetHeight { get { throw WebBrowser.No(); } }
		public int OffsetWidth { get { throw WebBrowser.No(); } }
		public int OffsetLeft { get { throw WebBrowser.No(); } }
		public int OffsetTop { get { throw WebBrowser.No(); } }
		public IElement OffsetParent { get { throw WebBrowser.No(); } }
		public string Style { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public int TabIndex { get { throw WebBrowser.No(); } set { throw WebBrowser.No(); } }
		public Stream ContentStream { get { throw WebBrowser.No(); } }
	}

	/// <summary>
	/// A fixed list of elements, in document order.
	/// </summary>
	public class DomElementList : IElementCollection
	{
		private readonly List<IElement> alElements;

		internal DomElementList(IEnumerable<IElement> elements)
		{
			alElements = elements.ToList();
		}

		public IElement this[int index] { get { return alElements[index]; } set { throw WebBrowser.No(); } }
		INode INodeList.this[int index] { get { return alElements[index]; } set { throw WebBrowser.No(); } }
		object IList.this[int index] { get { return alElements[index]; } set { throw WebBrowser.No(); } }
		public int Count { get { return alElements.Count; } }
		public IEnumerator GetEnumerator() { return alElements.GetEnumerator(); }
		public bool Contains(object value) { return alElements.Contains(value); }
		public int IndexOf(object value) { return alElements.IndexOf(value as IElement); }
		public void CopyTo(Array array, int index) { ((ICollection)alElements).CopyTo(array, index); }
		public bool IsReadOnly { get { return true; } }
		public bool IsFixedSize { get { return true; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return alElements; } }
		public int Add(object value) { throw WebBrowser.No(); }
		public void Clear() { throw WebBrowser.No(); }
		public void Insert(int index, object value) { throw WebBrowser.No(); }
		public void Remove(object value) { throw WebBrowser.No(); }
		public void RemoveAt(int index) { throw WebBrowser.No(); }
	}
}

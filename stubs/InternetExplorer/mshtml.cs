// Stand-in for Internet Explorer's mshtml COM objects, not Microsoft's code: the document,
// its elements and its window over an HtmlAgilityPack tree. Tag names are in upper case
// as IE gives them, "all" is in document order, item(name) finds by name or id, clicks
// follow links, submit forms (url-encoded or multipart, file inputs sent as files) and
// toggle check boxes, and execScript runs through Jint. Only the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using SHDocVw;

namespace mshtml
{
	public interface IHTMLElement
	{
		string tagName { get; }
		string outerHTML { get; }
		string innerHTML { get; }
		string innerText { get; }
		string outerText { get; set; }
		IHTMLElement parentElement { get; }
		void click();
	}

	public interface HTMLInputElement : IHTMLElement
	{
		string value { get; set; }
		IHTMLFormElement form { get; }
		void focus();
		void setActive();
		void clearAttributes();
	}

	public interface IHTMLFormElement
	{
		void submit();
	}

	public interface HTMLFrameBase
	{
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		object item(object name, object index);
	}

	public interface IHTMLDocument2
	{
		IHTMLElementCollection all { get; }
		IHTMLElement body { get; }
		IHTMLElement activeElement { get; }
	}

	public interface HTMLDocument : IHTMLDocument2
	{
		object Script { get; }
		IHTMLElement getElementById(string v);
		IHTMLElementCollection getElementsByTagName(string v);
		bool execCommand(string cmdID, bool showUI, object value);
		object open(string url, object name, object features, object replace);
	}

	public interface HTMLWindow2
	{
		object execScript(string code, string language);
	}

	/// <summary>
	/// A loaded page of one browser.
	/// </summary>
	public class HTMLDocumentClass : HTMLDocument
	{
		internal readonly InternetExplorerClass browser;
		internal readonly HtmlDocument tree;
		private readonly HTMLWindow2Class window;
		private HtmlNode nodeActive;

		static HTMLDocumentClass()
		{
			// Options and forms hold their content, as in a browser
			HtmlNode.ElementsFlags.Remove("option");
			HtmlNode.ElementsFlags.Remove("form");
		}

		internal HTMLDocumentClass(InternetExplorerClass browserIn, string sHtml, string sUrl)
		{
			browser = browserIn;
			url = sUrl;
			tree = new HtmlDocument();
			tree.LoadHtml(sHtml);
			window = new HTMLWindow2Class(this);
			// A single select box shows its first option when none is selected
			foreach (HtmlNode select in tree.DocumentNode.Descendants("select"))
			{
				List<HtmlNode> options = select.Descendants("option").ToList();
				if (select.Attributes["multiple"] == null && options.Count > 0 && !options.Any(o => o.Attributes["selected"] != null))
				{
					options[0].SetAttributeValue("selected", "selected");
				}
			}
		}

		public string url { get; private set; }

		public string title
		{
			get
			{
				HtmlNode node = tree.DocumentNode.Descendants("title").FirstOrDefault();
				return node == null ? "" : HtmlEntity.DeEntitize(node.InnerText).Trim();
			}
		}

		public IHTMLElementCollection all
		{
			get { return new HTMLElementCollectionClass(this, tree.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element)); }
		}

		public IHTMLElement body
		{
			get
			{
				HtmlNode node = tree.DocumentNode.Descendants("body").FirstOrDefault() ?? tree.DocumentNode.Descendants().FirstOrDefault(n => n.NodeType == HtmlNodeType.Element);
				return Wrap(node);
			}
		}

		public IHTMLElement activeElement
		{
			get { return nodeActive != null && nodeActive.OwnerDocument == tree ? Wrap(nodeActive) : body; }
		}

		public object Script
		{
			get { return window; }
		}

		public IHTMLElement getElementById(string v)
		{
			IEnumerable<HtmlNode> elements = tree.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element);
			return Wrap(elements.FirstOrDefault(n => n.GetAttributeValue("id", null) == v) ?? elements.FirstOrDefault(n => n.GetAttributeValue("name", null) == v));
		}

		public IHTMLElementCollection getElementsByTagName(string v)
		{
			return new HTMLElementCollectionClass(this, tree.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element && string.Equals(n.Name, v, StringComparison.OrdinalIgnoreCase)));
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			if (!string.Equals(cmdID, "SaveAs", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			File.WriteAllText(Convert.ToString(value), tree.DocumentNode.OuterHtml);
			return true;
		}

		public object open(string url, object name, object features, object replace)
		{
			InternetExplorerClass ieNew = new InternetExplorerClass();
			ieNew.Navigate(Resolve(url), "GET", null, null, true);
			return ((HTMLDocumentClass)ieNew.Document).Script;
		}

		internal string Resolve(string sHref)
		{
			Uri uriBase;
			if (Uri.TryCreate(url, UriKind.Absolute, out uriBase) && uriBase.Scheme != "about")
			{
				return new Uri(uriBase, sHref).AbsoluteUri;
			}
			return new Uri(sHref, UriKind.Absolute).AbsoluteUri;
		}

		internal void Focus(HtmlNode node)
		{
			nodeActive = node;
		}

		internal HTMLElementClass Wrap(HtmlNode node)
		{
			return node == null ? null : new HTMLElementClass(this, node);
		}
	}

	/// <summary>
	/// A list of elements in document order.
	/// </summary>
	public class HTMLElementCollectionClass : IHTMLElementCollection
	{
		private readonly HTMLDocumentClass document;
		private readonly List<HtmlNode> alNodes;

		internal HTMLElementCollectionClass(HTMLDocumentClass documentIn, IEnumerable<HtmlNode> nodes)
		{
			document = documentIn;
			alNodes = nodes.ToList();
		}

		public object item(object name, object index)
		{
			if (name is int)
			{
				int i = (int)name;
				return i < alNodes.Count ? document.Wrap(alNodes[i]) : null;
			}
			string sName = Convert.ToString(name);
			List<HtmlNode> matches = alNodes.Where(n => n.GetAttributeValue("name", null) == sName || n.GetAttributeValue("id", null) == sName).ToList();
			int iIndex = index == null ? 0 : Convert.ToInt32(index);
			return iIndex < matches.Count ? document.Wrap(matches[iIndex]) : null;
		}

		public IEnumerator GetEnumerator()
		{
			return alNodes.Select(n => document.Wrap(n)).ToList().GetEnumerator();
		}
	}

	/// <summary>
	/// One element of a page; a frame element is also the browser of its frame.
	/// </summary>
	public class HTMLElementClass : HTMLInputElement, IHTMLFormElement, HTMLFrameBase, IWebBrowser2
	{
		private readonly HTMLDocumentClass document;
		internal readonly HtmlNode node;
		private static readonly Dictionary<HtmlNode, InternetExplorerClass> frames = new Dictionary<HtmlNode, InternetExplorerClass>();

		internal HTMLElementClass(HTMLDocumentClass documentIn, HtmlNode nodeIn)
		{
			document = documentIn;
			node = nodeIn;
		}

		public string tagName { get { return node.Name.ToUpperInvariant(); } }
		public string outerHTML { get { return node.OuterHtml; } }
		public string innerHTML { get { return node.InnerHtml; } }
		public string id { get { return node.GetAttributeValue("id", ""); } }
		public string name { get { return node.GetAttributeValue("name", ""); } }

		public string innerText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (HtmlNode text in node.DescendantsAndSelf().Where(n => n.NodeType == HtmlNodeType.Text))
				{
					if (text.Ancestors().Any(a => a.Name == "script" || a.Name == "style"))
					{
						continue;
					}
					sb.Append(HtmlEntity.DeEntitize(text.InnerText));
				}
				return sb.ToString();
			}
		}

		public string outerText
		{
			get { return innerText; }
			set
			{
				HtmlNode select = node.Name == "option" ? node.Ancestors("select").FirstOrDefault() : null;
				if (string.IsNullOrEmpty(value))
				{
					node.Remove();
				}
				else
				{
					node.ParentNode.ReplaceChild(document.tree.CreateTextNode(WebUtility.HtmlEncode(value)), node);
				}
				// The select box shows its first option when its selected one is gone
				if (select != null && !select.Descendants("option").Any(o => o.Attributes["selected"] != null))
				{
					HtmlNode first = select.Descendants("option").FirstOrDefault();
					if (first != null)
					{
						first.SetAttributeValue("selected", "selected");
					}
				}
			}
		}

		public IHTMLElement parentElement
		{
			get { return node.ParentNode != null && node.ParentNode.NodeType == HtmlNodeType.Element ? document.Wrap(node.ParentNode) : null; }
		}

		public string value
		{
			get
			{
				switch (node.Name)
				{
					case "textarea":
						return HtmlEntity.DeEntitize(node.InnerText);
					case "select":
						HtmlNode option = node.Descendants("option").FirstOrDefault(o => o.Attributes["selected"] != null);
						return option == null ? "" : OptionValue(option);
					case "option":
						return OptionValue(node);
					default:
						string sType = node.GetAttributeValue("type", "text").ToLower();
						return HtmlEntity.DeEntitize(node.GetAttributeValue("value", sType == "checkbox" || sType == "radio" ? "on" : ""));
				}
			}
			set
			{
				if (node.Name == "textarea")
				{
					node.InnerHtml = WebUtility.HtmlEncode(value);
				}
				else if (node.Name == "select")
				{
					foreach (HtmlNode option in node.Descendants("option"))
					{
						option.Attributes.Remove("selected");
						if (OptionValue(option) == value)
						{
							option.SetAttributeValue("selected", "selected");
						}
					}
				}
				else
				{
					node.SetAttributeValue("value", value);
				}
			}
		}

		public bool @checked
		{
			get { return node.Attributes["checked"] != null; }
		}

		public IHTMLFormElement form
		{
			get { return document.Wrap(node.Ancestors("form").FirstOrDefault()); }
		}

		public object Document
		{
			get
			{
				InternetExplorerClass ieFrame;
				lock (frames)
				{
					if (!frames.TryGetValue(node, out ieFrame))
					{
						ieFrame = new InternetExplorerClass(false);
						ieFrame.Navigate(document.Resolve(node.GetAttributeValue("src", "about:blank")), "GET", null, null, true);
						frames[node] = ieFrame;
					}
				}
				return ieFrame.Document;
			}
		}

		public void focus()
		{
			document.Focus(node);
		}

		public void setActive()
		{
			document.Focus(node);
		}

		public void clearAttributes()
		{
			foreach (HtmlAttribute attribute in node.Attributes.ToList())
			{
				if (!new[] { "id", "name", "type", "value" }.Contains(attribute.Name.ToLower()))
				{
					node.Attributes.Remove(attribute);
				}
			}
		}

		public void click()
		{
			string sType = node.GetAttributeValue("type", node.Name == "button" ? "submit" : "text").ToLower();
			if (node.Name == "a" && node.Attributes["href"] != null)
			{
				string sHref = HtmlEntity.DeEntitize(node.GetAttributeValue("href", ""));
				if (node.GetAttributeValue("target", "") == "_blank")
				{
					document.open(sHref, null, null, null);
				}
				else
				{
					document.browser.Navigate(sHref.StartsWith("javascript:") ? sHref : document.Resolve(sHref), "GET", null, null, true);
				}
			}
			else if ((node.Name == "input" || node.Name == "button") && (sType == "submit" || sType == "image"))
			{
				HtmlNode formNode = node.Ancestors("form").FirstOrDefault();
				if (formNode != null)
				{
					Submit(formNode, node);
				}
			}
			else if (node.Name == "input" && sType == "checkbox")
			{
				if (@checked)
				{
					node.Attributes.Remove("checked");
				}
				else
				{
					node.SetAttributeValue("checked", "checked");
				}
			}
			else if (node.Name == "input" && sType == "radio")
			{
				HtmlNode scope = node.Ancestors("form").FirstOrDefault() ?? document.tree.DocumentNode;
				foreach (HtmlNode radio in scope.Descendants("input").Where(n => n.GetAttributeValue("name", "") == name))
				{
					radio.Attributes.Remove("checked");
				}
				node.SetAttributeValue("checked", "checked");
			}
		}

		public void submit()
		{
			Submit(node, null);
		}

		private static string OptionValue(HtmlNode option)
		{
			return option.Attributes["value"] != null ? HtmlEntity.DeEntitize(option.GetAttributeValue("value", "")) : HtmlEntity.DeEntitize(option.InnerText).Trim();
		}

		/// <summary>
		/// Send a form's fields, and the submitter's own name=value, to its action.
		/// </summary>
		private void Submit(HtmlNode formNode, HtmlNode submitter)
		{
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
			List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
			foreach (HtmlNode field in formNode.Descendants().Where(n => n.Attributes["name"] != null && (n.Name == "input" || n.Name == "select" || n.Name == "textarea" || n.Name == "button")))
			{
				HTMLElementClass element = document.Wrap(field);
				string sType = field.GetAttributeValue("type", field.Name == "button" ? "submit" : "text").ToLower();
				if (field.Attributes["disabled"] != null || ((sType == "checkbox" || sType == "radio") && !element.@checked))
				{
					continue;
				}
				if ((sType == "submit" || sType == "image" || sType == "reset" || sType == "button") && field != submitter)
				{
					continue;
				}
				(sType == "file" ? files : fields).Add(new KeyValuePair<string, string>(element.name, element.value));
			}
			string sAction = document.Resolve(HtmlEntity.DeEntitize(formNode.GetAttributeValue("action", document.url)));
			bool bPost = formNode.GetAttributeValue("method", "get").ToLower() == "post";
			if (!bPost)
			{
				string sQuery = string.Join("&", fields.Concat(files).Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
				document.browser.Navigate(sAction.Split('?')[0] + "?" + sQuery, "GET", null, null, true);
			}
			else if (formNode.GetAttributeValue("enctype", "").ToLower() == "multipart/form-data")
			{
				string sBoundary = "----StandInBoundary" + DateTime.Now.Ticks.ToString("x");
				MemoryStream body = new MemoryStream();
				foreach (KeyValuePair<string, string> field in fields)
				{
					WriteText(body, "--" + sBoundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
				}
				foreach (KeyValuePair<string, string> file in files)
				{
					bool bExists = file.Value.Length > 0 && File.Exists(file.Value);
					WriteText(body, "--" + sBoundary + "\r\nContent-Disposition: form-data; name=\"" + file.Key + "\"; filename=\"" + (bExists ? Path.GetFileName(file.Value) : "")
						+ "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
					if (bExists)
					{
						byte[] bContent = File.ReadAllBytes(file.Value);
						body.Write(bContent, 0, bContent.Length);
					}
					WriteText(body, "\r\n");
				}
				WriteText(body, "--" + sBoundary + "--\r\n");
				document.browser.Navigate(sAction, "POST", body.ToArray(), "multipart/form-data; boundary=" + sBoundary, true);
			}
			else
			{
				string sBody = string.Join("&", fields.Concat(files).Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
				document.browser.Navigate(sAction, "POST", Encoding.UTF8.GetBytes(sBody), "application/x-www-form-urlencoded", true);
			}
		}

		private static void WriteText(MemoryStream stream, string sText)
		{
			byte[] bText = Encoding.UTF8.GetBytes(sText);
			stream.Write(bText, 0, bText.Length);
		}
	}

	/// <summary>
	/// The window of a page; execScript runs JavaScript through Jint with document and window bound.
	/// </summary>
	public class HTMLWindow2Class : HTMLWindow2
	{
		private readonly HTMLDocumentClass document;

		internal HTMLWindow2Class(HTMLDocumentClass documentIn)
		{
			document = documentIn;
		}

		public object execScript(string code, string language)
		{
			Jint.Engine engine = new Jint.Engine();
			engine.SetValue("document", document);
			engine.SetValue("window", this);
			engine.Execute(code);
			return null;
		}
	}
}

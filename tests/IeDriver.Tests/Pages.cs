using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using SHDocVw;

namespace WebEcs.Tests
{
	/// <summary>
	/// Pages written for a test, and an IeDriver on the stand-in browser that logs to a string.
	/// </summary>
	public class Pages
	{
		public readonly string sFolder = Path.Combine(Path.GetTempPath(), "iedtest-" + Guid.NewGuid().ToString("N"));
		public readonly StringWriter capture = new StringWriter();
		public readonly InternetExplorerClass ie = new InternetExplorerClass();
		public readonly IeDriver driver;

		public Pages()
		{
			Directory.CreateDirectory(sFolder);
			driver = new IeDriver(ie, new XmlTextWriter(capture));
		}

		public string Write(string sName, string sTitle, string sBody)
		{
			string sPath = Path.Combine(sFolder, sName);
			File.WriteAllText(sPath, "<html><head><title>" + sTitle + "</title></head><body>" + sBody + "</body></html>");
			return new Uri(sPath).AbsoluteUri;
		}

		public string Open(string sName, string sTitle, string sBody)
		{
			string sUrl = Write(sName, sTitle, sBody);
			driver.NavigateToUrl(sUrl);
			return sUrl;
		}
	}

	/// <summary>
	/// A browser whose page never finishes loading, as on a stalled download.
	/// </summary>
	public class StalledBrowser : InternetExplorer
	{
		public object Document { get { return null; } }
		public int HWND { get { return 0; } }
		public bool Visible { get; set; }
		public bool Busy { get { return true; } }
		public tagREADYSTATE ReadyState { get { return tagREADYSTATE.READYSTATE_LOADING; } }
		public string LocationURL { get { return "about:blank"; } }
		public string LocationName { get { return ""; } }
		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers) { }
		public void Refresh() { }
		public void GoBack() { }
		public void GoForward() { }
		public void Stop() { }
		public void Quit() { }
		public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut) { }
	}

	/// <summary>
	/// A small HTTP site on 127.0.0.1 for the jobs that need HTTP: it echoes what it is sent,
	/// redirects, stores uploads and serves a file behind Basic credentials.
	/// </summary>
	public class Site : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		public readonly string sRoot;
		public readonly List<string> alReceived = new List<string>();

		public Site()
		{
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int iPort = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			sRoot = "http://127.0.0.1:" + iPort + "/";
			listener.Prefixes.Add(sRoot);
			listener.AuthenticationSchemeSelectorDelegate = r => r.Url.AbsolutePath.StartsWith("/secure") ? AuthenticationSchemes.Basic : AuthenticationSchemes.Anonymous;
			listener.Start();
			listener.BeginGetContext(Serve, null);
		}

		private void Serve(IAsyncResult result)
		{
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
				listener.BeginGetContext(Serve, null);
			}
			catch (Exception)
			{
				return;
			}
			string sBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			lock (alReceived)
			{
				alReceived.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + sBody);
			}
			string sPath = context.Request.Url.AbsolutePath;
			string sAnswer = "<html><head><title>Echo</title></head><body><p>" + WebUtility.HtmlEncode(context.Request.Url.Query + sBody) + "</p></body></html>";
			if (sPath == "/redirect")
			{
				context.Response.Redirect(sRoot + "echo");
			}
			else if (sPath.StartsWith("/secure"))
			{
				HttpListenerBasicIdentity identity = context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity;
				if (identity == null || identity.Name != "user" || identity.Password != "secret")
				{
					context.Response.StatusCode = 401;
				}
				sAnswer = "secure content";
			}
			byte[] bAnswer = Encoding.UTF8.GetBytes(sAnswer);
			context.Response.OutputStream.Write(bAnswer, 0, bAnswer.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}

// Stand-in for Internet Explorer's SHDocVw COM objects, not Microsoft's code: a headless
// browser that fetches with System.Net.WebRequest (http and file URLs, cookies kept),
// parses with HtmlAgilityPack and keeps its history. No window: HWND is 0.
// Only the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Win32;
using mshtml;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("mono-webkit")]

namespace SHDocVw
{
	public enum tagREADYSTATE { READYSTATE_UNINITIALIZED = 0, READYSTATE_LOADING = 1, READYSTATE_LOADED = 2, READYSTATE_INTERACTIVE = 3, READYSTATE_COMPLETE = 4 }
	public enum OLECMDID { OLECMDID_SAVEAS = 4 }
	public enum OLECMDEXECOPT { OLECMDEXECOPT_DODEFAULT = 0, OLECMDEXECOPT_PROMPTUSER = 1, OLECMDEXECOPT_DONTPROMPTUSER = 2 }

	public interface IWebBrowser2
	{
		object Document { get; }
	}

	public interface InternetExplorer : IWebBrowser2
	{
		int HWND { get; }
		bool Visible { get; set; }
		bool Busy { get; }
		tagREADYSTATE ReadyState { get; }
		string LocationURL { get; }
		string LocationName { get; }
		void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
		void Refresh();
		void GoBack();
		void GoForward();
		void Stop();
		void Quit();
		void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut);
	}

	public interface ShellWindows : IEnumerable
	{
	}

	/// <summary>
	/// The live browser windows, as Windows' shell lists them.
	/// </summary>
	public class ShellWindowsClass : ShellWindows
	{
		internal static readonly List<InternetExplorerClass> alWindows = new List<InternetExplorerClass>();

		public IEnumerator GetEnumerator()
		{
			lock (alWindows)
			{
				return new List<InternetExplorerClass>(alWindows).GetEnumerator();
			}
		}
	}

	/// <summary>
	/// One browser: a window, or the browser of a frame (not listed in ShellWindows).
	/// Navigation is synchronous, so the browser is never busy.
	/// </summary>
	public class InternetExplorerClass : InternetExplorer
	{
		private static readonly CookieContainer cookies = new CookieContainer();
		private readonly List<string> alHistory = new List<string>();
		private int iHistoryIndex = -1;
		private HTMLDocumentClass document;
		private bool bQuit;

		public InternetExplorerClass() : this(true)
		{
		}

		internal InternetExplorerClass(bool bWindow)
		{
			document = new HTMLDocumentClass(this, "<html><head></head><body></body></html>", "about:blank");
			if (bWindow)
			{
				lock (ShellWindowsClass.alWindows)
				{
					ShellWindowsClass.alWindows.Add(this);
				}
			}
		}

		public int HWND { get { return 0; } }
		public bool Visible { get; set; }
		public bool Busy { get { return false; } }
		public tagREADYSTATE ReadyState { get { return tagREADYSTATE.READYSTATE_COMPLETE; } }
		public object Document { get { return document; } }
		public string LocationURL { get { return document.url; } }

		public string LocationName
		{
			get { return document.title.Length > 0 ? document.title : document.url; }
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			Navigate(Convert.ToString(URL), "GET", null, null, true);
		}

		public void Refresh()
		{
			Navigate(document.url, "GET", null, null, false);
		}

		internal bool CanGoBack { get { return iHistoryIndex > 0; } }
		internal bool CanGoForward { get { return iHistoryIndex < alHistory.Count - 1; } }

		public void GoBack()
		{
			if (iHistoryIndex > 0)
			{
				iHistoryIndex--;
				Navigate(alHistory[iHistoryIndex], "GET", null, null, false);
			}
		}

		public void GoForward()
		{
			if (iHistoryIndex < alHistory.Count - 1)
			{
				iHistoryIndex++;
				Navigate(alHistory[iHistoryIndex], "GET", null, null, false);
			}
		}

		public void Stop()
		{
		}

		/// <summary>
		/// Close the window; a closed window's object is gone, as a COM object that lost its server.
		/// </summary>
		public void Quit()
		{
			if (bQuit)
			{
				throw new System.Runtime.InteropServices.COMException("The object invoked has disconnected from its clients.", unchecked((int)0x80010108));
			}
			bQuit = true;
			lock (ShellWindowsClass.alWindows)
			{
				ShellWindowsClass.alWindows.Remove(this);
			}
		}

		public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
			string sPath = pvaOut as string;
			document.execCommand("SaveAs", false, string.IsNullOrEmpty(sPath) ? pvaIn : sPath);
		}

		/// <summary>
		/// Load a URL into this browser; an attachment is saved into IE's download directory
		/// and the page stays.
		/// </summary>
		internal void Navigate(string sUrl, string sMethod, byte[] bBody, string sContentType, bool bAddHistory)
		{
			if (sUrl.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
			{
				((HTMLWindow2Class)document.Script).execScript(Uri.UnescapeDataString(sUrl.Substring(11)), "javascript");
				return;
			}
			string sHtml;
			string sLocation = sUrl;
			if (sUrl == "about:blank")
			{
				sHtml = "<html><head></head><body></body></html>";
			}
			else
			{
				WebResponse response = null;
				try
				{
					Uri uri = new Uri(sUrl);
					WebRequest request = WebRequest.Create(uri);
					HttpWebRequest http = request as HttpWebRequest;
					if (http != null)
					{
						http.CookieContainer = cookies;
						http.Method = sMethod;
						if (bBody != null)
						{
							http.ContentType = sContentType;
							using (Stream stream = http.GetRequestStream())
							{
								stream.Write(bBody, 0, bBody.Length);
							}
						}
					}
					try
					{
						response = request.GetResponse();
					}
					catch (WebException e)
					{
						if (e.Response == null)
						{
							throw;
						}
						response = e.Response;
					}
					string sDisposition = response.Headers["Content-Disposition"];
					if (sDisposition != null && sDisposition.ToLower().Contains("attachment"))
					{
						SaveAttachment(response, sDisposition);
						return;
					}
					sLocation = response.ResponseUri.AbsoluteUri;
					using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						sHtml = reader.ReadToEnd();
					}
				}
				catch (Exception e)
				{
					sHtml = "<html><head><title>Internet Explorer cannot display the webpage</title></head><body><h1>Internet Explorer cannot display the webpage</h1><p>"
						+ WebUtility.HtmlEncode(e.Message) + "</p></body></html>";
				}
				finally
				{
					if (response != null)
					{
						response.Close();
					}
				}
			}
			if (bAddHistory)
			{
				alHistory.RemoveRange(iHistoryIndex + 1, alHistory.Count - iHistoryIndex - 1);
				alHistory.Add(sLocation);
				iHistoryIndex = alHistory.Count - 1;
			}
			document = new HTMLDocumentClass(this, sHtml, sLocation);
		}

		private static void SaveAttachment(WebResponse response, string sDisposition)
		{
			string sName = Path.GetFileName(response.ResponseUri.LocalPath);
			int iAt = sDisposition.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
			if (iAt >= 0)
			{
				sName = sDisposition.Substring(iAt + 9).Split(';')[0].Trim().Trim('"');
			}
			string sFolder = null;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer"))
			{
				if (key != null)
				{
					sFolder = key.GetValue("Download Directory") as string;
				}
			}
			if (string.IsNullOrEmpty(sFolder))
			{
				sFolder = Directory.GetCurrentDirectory();
			}
			Directory.CreateDirectory(sFolder);
			using (Stream input = response.GetResponseStream())
			using (FileStream output = File.Create(Path.Combine(sFolder, Path.GetFileName(sName))))
			{
				input.CopyTo(output);
			}
		}
	}
}

// Stand-in for the browser engine under Mono's WinForms WebBrowser, not WebKit's code: Mono loads
// "mono-webkit" (type Mono.WebKit.WebBrowser) when MONO_BROWSER_ENGINE=webkit. A thin face of the
// stand-in Internet Explorer (stubs/InternetExplorer) over Mono.WebBrowser's interfaces: navigation
// is synchronous, and its events are posted to the WebBrowser's thread. Nothing is drawn.
// Only the members that Mono's WinForms calls do work; the rest throw NotSupportedException.
using System;
using System.Threading;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;
using SHDocVw;

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser, INavigation
	{
		internal readonly InternetExplorerClass ie = new InternetExplorerClass(false);
		private SynchronizationContext context;
		private readonly DomDocument document;

		public WebBrowser()
		{
			document = new DomDocument(this, null);
		}

		internal static System.Exception No()
		{
			return new NotSupportedException("Not supported by the mono-webkit stand-in");
		}

		//************************************************************
		//   Run a browser action; when it loaded a new page, post the
		//   load events as the engine would raise them
		//************************************************************
		internal void Act(Action action)
		{
			object before = ie.Document;
			action();
			if (!ReferenceEquals(before, ie.Document))
			{
				string sUrl = ie.LocationURL;
				Post(() => { if (LoadStarted != null) LoadStarted(this, new LoadStartedEventArgs(sUrl, "")); });
				Post(() => { if (LoadCommited != null) LoadCommited(this, new LoadCommitedEventArgs(sUrl)); });
				Post(() => { if (ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(100, 100)); });
				Post(() => { if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(sUrl)); });
			}
		}

		private void Post(Action raise)
		{
			if (context != null)
			{
				context.Post(o => raise(), null);
			}
			else
			{
				raise();
			}
		}

		// IWebBrowser
		public bool Load(IntPtr handle, int width, int height)
		{
			context = SynchronizationContext.Current;
			return true;
		}

		public void Shutdown() { }
		public void FocusIn(FocusOption focus) { }
		public void FocusOut() { }
		public void Activate() { }
		public void Deactivate() { }
		public void Resize(int width, int height) { }
		public void Render(byte[] data) { throw No(); }
		public void Render(string html) { throw No(); }
		public void Render(string html, string uri, string contentType) { throw No(); }

		public void ExecuteScript(string script)
		{
			document.InvokeScript(script);
		}

		public bool Initialized { get { return true; } }
		public IWindow Window { get { throw No(); } }
		public IDocument Document { get { return document; } }
		public bool Offline { get { return false; } set { } }
		public INavigation Navigation { get { return this; } }

		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event NodeEventHandler MouseClick;
		public event NodeEventHandler MouseDoubleClick;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseUp;
		public event EventHandler Focus;
		public event CreateNewWindowEventHandler CreateNewWindow;
		public event AlertEventHandler Alert;
		public event LoadStartedEventHandler LoadStarted;
		public event LoadCommitedEventHandler LoadCommited;
		public event ProgressChangedEventHandler ProgressChanged;
		public event LoadFinishedEventHandler LoadFinished;
		public event StatusChangedEventHandler StatusChanged;
		public event SecurityChangedEventHandler SecurityChanged;
		public event ContextMenuEventHandler ContextMenuShown;
		public event NavigationRequestedEventHandler NavigationRequested;

		// INavigation
		public bool Back()
		{
			Act(ie.GoBack);
			return true;
		}

		public bool Forward()
		{
			Act(ie.GoForward);
			return true;
		}

		public void Home() { throw No(); }

		public void Reload()
		{
			Act(ie.Refresh);
		}

		public void Reload(ReloadOption option)
		{
			Reload();
		}

		public void Stop()
		{
			ie.Stop();
		}

		public void Go(int index) { throw No(); }
		public void Go(int index, bool relative) { throw No(); }

		public void Go(string url)
		{
			Act(() => ie.Navigate(url, "GET", null, null, true));
		}

		public void Go(string url, LoadFlags flags)
		{
			Go(url);
		}

		public bool CanGoBack { get { return ie.CanGoBack; } }
		public bool CanGoForward { get { return ie.CanGoForward; } }
		public int HistoryCount { get { throw No(); } }
	}
}

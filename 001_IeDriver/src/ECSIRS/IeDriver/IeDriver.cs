using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using SHDocVw;
using mshtml;

namespace WebEcs
{
	/// <summary>
	/// Summary description for IeDriver.
	/// </summary>
	public class IeDriver
	{
		// Local logging
		private const string IED_LOG_MESSAGE = "IedMessage";
		private const string IED_ACTIVITY_FILE = "c:\\norrimex\\ecs\\WebEcsActivity.ccs";
		private const string IED_ACTIVITY_MESSAGE = "ActMessage";

		// Local IE browser interface
		private InternetExplorer ieMain;

		// Public browser navigation constants
		public enum BrowserNavConstants 
		{
			navOpenInNewWindow = 0x1,
			navNoHistory = 0x2,
			navNoReadFromCache = 0x4,
			navNoWriteToCache = 0x8,
			navAllowAutosearch = 0x10,
			navBrowserBar = 0x20,
			navHyperlink = 0x40,
			navEnforceRestricted = 0x80,
			navNewWindowsManaged = 0x0100,
			navUntrustedForDownload = 0x0200,
			navTrustedForActiveX = 0x0400,
			navOpenInNewTab = 0x0800,
			navOpenBackgroundTab = 0x1000,
			navKeepWordWheelText = 0x2000
		};

		// Local logging
		public XmlTextWriter IedXmlCaptureWriter;

		// Local data members

		// True to forcibly finish off the WaitForPage() function
		volatile bool bWaitTimerCanceled;

		/// <summary>
		/// Empty constructor, instantiate InternetExplorer class for IE7 (default).
		/// </summary>
		public IeDriver()
		{
			this.ieMain = new SHDocVw.InternetExplorerClass();
		}


		/// <summary>
		/// Constructor to use an existing InternetExplorer object.
		/// </summary>
		public IeDriver(InternetExplorer ieBrowser, XmlTextWriter XmlCaptureWriter)
		{
			this.ieMain = ieBrowser;
			this.IedXmlCaptureWriter = XmlCaptureWriter;
		}

		/// <summary>
		/// Deconstructor
		/// </summary>
		~IeDriver()
		{
			try
			{
				this.ieMain.Quit();
			}
			catch (Exception)
			{
				// The browser was already quit or closed
			}
		}


		/// <summary>
		/// Initialize compliance crawler results log (IedXmlCaptureWriter)
		/// </summary>
		/// <param name="XmlCaptureWriter"></param>
		public void InitializeCaptureLog(XmlTextWriter XmlCaptureWriter)
		{
			IedXmlCaptureWriter = XmlCaptureWriter;
		}


		/// <summary>
		/// Write a message to log
		/// </summary>
		/// <param name="szLogMessage"></param>
		/// <param name="iMode"></param>
		public void WriteCaptureLogMessage(string szLogMessage, int iMode)
		{
			string szTs = "[" + System.DateTime.Now.ToLongTimeString() + "] ";
			IedXmlCaptureWriter.WriteElementString(IED_LOG_MESSAGE, szTs + szLogMessage);
			IedXmlCaptureWriter.Flush();
		}


		/// <summary>
		/// Update the activity file (created to satisfy external activity monitoring
		/// requirements).
		/// </summary>
		/// <param name="szMessage"></param>
		public void WriteActivityFile(string szMessage)
		{
			// Create the activity file, if it doesn't already exist
			if (!File.Exists(IED_ACTIVITY_FILE))
			{
				XmlTextWriter writer = new XmlTextWriter(IED_ACTIVITY_FILE, null);
				writer.Formatting = Formatting.Indented;
				writer.WriteElementString(IED_ACTIVITY_MESSAGE, szMessage);
				writer.Close();
			}

		}

	 
		/// <summary>
		/// Get HWND
		/// </summary>
		/// <returns></returns>
		public int GetIeHandle()
		{
			int hWindow;

			hWindow = ieMain.HWND;
			return hWindow;
		}


		/// <summary>
		/// Quit IE session
		/// </summary>
		public void Quit()
		{
			ieMain.Quit();
		}
	 

		/// <summary>
		/// Stop browser operations (e.g. download)
		/// </summary>
		public void Stop()
		{
			ieMain.Stop();
		}


		/// <summary>
		/// Refresh current web document. If bWait is true, initiate a wait
		/// for the page to load.
		/// </summary>
		/// <param name="bWait"></param>
		public bool Refresh(bool bWait)
		{
			bool bSuccess = true;

			ieMain.Refresh();

			if (bWait)
			{
				bSuccess = WaitForPage();
			}

			return bSuccess;
		}


		/// <summary>
		/// Go back one step in the browser's history and refresh the document.
		/// </summary>
		/// <param name="bWait"></param>
		/// <returns></returns>
		public bool GoBack(bool bWait)
		{
			bool bSuccess = true;

			ieMain.GoBack();

			if (bWait)
			{
				bSuccess = WaitForPage();
			}

			return bSuccess;
		}


		/// <summary>
		/// Go forward one step in the browser's history and refresh the document.
		/// </summary>
		/// <param name="bWait"></param>
		/// <returns></returns>
		public bool GoForward(bool bWait)
		{
			bool bSuccess = true;

			ieMain.GoForward();

			if (bWait)
			{
				bSuccess = WaitForPage();
			}

			return bSuccess;
		}


		/// <summary>
		/// Get the URL for the current document being displayed in the browser.
		/// </summary>
		/// <returns></returns>
		public string GetLocationUrl()
		{
			return ieMain.LocationURL;
		}


		/// <summary>
		/// Get the file name for the current document being displayed in the browser.
		/// </summary>
		/// <returns></returns>
		public string GetLocationName()
		{
			return ieMain.LocationName;
		}

		 
		/// <summary>
		/// Make visible the browser operations to the user of VerifyService
		/// </summary>
		/// <param name="Visible"></param>
		public void MakeVisible(Boolean Visible)
		{
			ieMain.Visible = Visible;
		}


		/// <summary>
		/// Navigate the application to the specified Web URL and optionally wait for the
		/// page to load.
		/// </summary>
		/// <param name="sUrl"></param>
		/// <param name="bWait"></param>
		/// <returns></returns>
		public bool NavigateToUrl(string sUrl, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method NavigateToUrl() accessed", 0);
			bool    bSuccess = true;
			string  sLocationUrl = "";
			string  sLocationName;
			
			// Set the default Navigate2 object parameters for IE 
			object Flags = System.Reflection.Missing.Value;  //0x0 
			object targetFrameName = System.Reflection.Missing.Value; //Or "Test" to open in new Tab
			object postData = System.Reflection.Missing.Value; 
			object headers = System.Reflection.Missing.Value;

			object URLR = sUrl;
			object navFlags = (BrowserNavConstants)0; //Alternative starting points for web navigation
            
			// Navigate to the web page
			WriteCaptureLogMessage("Attempting to access URL '" + sUrl + "'", 0);
			ieMain.Navigate2(ref URLR, ref navFlags, ref Flags, ref postData, ref headers);

			if (bWait)
			{
				bSuccess = WaitForPage();
			}

			// Verify correct page was retrieved
			sLocationUrl = GetLocationUrl();
			sLocationName = GetLocationName();
			WriteCaptureLogMessage("Current location URL is '" + sLocationUrl + "'", 0);
			WriteCaptureLogMessage("Current location name is '" + sLocationName + "'", 0);

			if (bSuccess)
			{
				if (sUrl.Equals(sLocationUrl))
				{
					WriteCaptureLogMessage("URL Match", 0);
				}
				else
				{
					WriteCaptureLogMessage("Could not retrieve proper URL", 0);
					bSuccess = false;
				}
			}
			else
			{
	 
				WriteCaptureLogMessage("WaitForPage() timed out for NavigateToUrl()", 0);
			}

			WriteCaptureLogMessage("IE Driver method NavigateToUrl() complete", 0);
			return bSuccess;
		}



		/// <summary>
		/// Simple navigation function
		/// </summary>
		/// <param name="sUrl"></param>
		public void NavigateToUrl(string sUrl)
		{
			WriteCaptureLogMessage("IE Driver method simple NavigateToUrl() accessed", 0);

			object URLR = sUrl;
			object navFlags = (BrowserNavConstants)0; //Alternative starting points for web navigation
			object Flags = System.Reflection.Missing.Value;  //0x0 
			object postData = System.Reflection.Missing.Value; 
			object headers = System.Reflection.Missing.Value;

			WriteCaptureLogMessage("Attempting to access URL '" + sUrl + "'", 0);
			ieMain.Navigate2(ref URLR, ref navFlags, ref Flags, ref postData, ref headers);

			WriteCaptureLogMessage("IE Driver method simple NavigateToUrl() complete", 0);
		}


		/// <summary>
		/// WaitForPageLoad
		/// </summary>
		public void WaitForPageLoad()
		{
			WriteCaptureLogMessage("IE Driver method WaitForPageLoad() accessed", 0);
			System.Timers.Timer waittimer = new System.Timers.Timer();
			waittimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWaitTimer);
			waittimer.Interval = 5000; //5 secs
			waittimer.Start();

			// Wait no more than 60 seconds, as WaitForPage() does
			DateTime dtTimeOut = DateTime.Now.AddSeconds(60);
			while ((ieMain.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE || ieMain.Busy == true) && DateTime.Now < dtTimeOut)
			{
			}
			waittimer.Stop();

			WriteCaptureLogMessage("IE Driver method WaitForPageLoad() complete", 0);

		}

		/// <summary>
		/// Wait for the page to load/refresh with a maximum time out of 60 seconds.
		/// </summary>
		/// <returns></returns>
		public bool WaitForPage()
		{
			WriteCaptureLogMessage("IE Driver method WaitForPage() accessed", 0);
			bWaitTimerCanceled = false;
			System.Timers.Timer waittimer = new System.Timers.Timer();
			waittimer.Elapsed += new System.Timers.ElapsedEventHandler(OnWaitTimer);
			waittimer.Interval = 5000; //5 secs
			waittimer.Start();

			// Set time out period
			System.Timers.Timer canceltimer = new System.Timers.Timer();
			canceltimer.Elapsed += new System.Timers.ElapsedEventHandler(OnCancelTimer);
			canceltimer.Interval = 60000; //60 secs
			canceltimer.AutoReset = false;
			canceltimer.Start();

			while (ieMain.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE || ieMain.Busy == true)
			{
				// Hit timeout period
				if (bWaitTimerCanceled == true)
				{
					waittimer.Stop();
					canceltimer.Stop();
					bWaitTimerCanceled = false;
					WriteCaptureLogMessage("IE Driver method WaitForPage() canceled", 0);
					return false;
				}
			}
			waittimer.Stop();
			canceltimer.Stop();

			WriteCaptureLogMessage("IE Driver method WaitForPage() complete", 0);
			return true;
		}


		/// <summary>
		/// Write a message to the log and update the activity file to notify user
		/// that we are waiting for a page to load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnWaitTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (this)
			{
				WriteCaptureLogMessage("Waiting for page to load/refresh ...", 0);

				WriteActivityFile("Web page loading");
			}
		}


		/// <summary>
		/// Write a message to the log and update the activity file to notify user
		/// that we have aborted WaitForPage
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCancelTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (this)
			{
				WriteCaptureLogMessage("Could not load the web page", 0);

				WriteActivityFile("Web page not loading, aborting wait operation");
			}
			bWaitTimerCanceled = true;
		}


		/// <summary>
		/// Check for a page refresh, and wait up to iWaitTimeInSeconds seconds for the page to load.
		/// </summary>
		/// <param name="iWaitTimeInSeconds"></param>
		/// <returns></returns>
		public bool CheckAndWaitForPageRefresh(int iWaitTimeInSeconds)
		{
			WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() accessed", 0);
			for (int countdown = 0; countdown < iWaitTimeInSeconds; countdown++)
			{
				if (ieMain.ReadyState == tagREADYSTATE.READYSTATE_COMPLETE && !ieMain.Busy)
				{
					WriteCaptureLogMessage("Refreshed, IE is ready", 0);
					WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
					return true;
				}
				Thread.Sleep(1000);
			}
			if (ieMain.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE || ieMain.Busy)
			{
				WriteCaptureLogMessage("Time out waiting for refresh (wait time: " + iWaitTimeInSeconds + " seconds)", 0);
				WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
				return false;
			}
			WriteCaptureLogMessage("Stationary, IE is ready", 0);
			WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
			return true;
		}


        mshtml.HTMLInputElement GetElement(string ElementName)
        {
			WriteCaptureLogMessage("IE Driver method GetElement() accessed", 0);
			mshtml.HTMLDocument doc = null;
			doc = (mshtml.HTMLDocument)ieMain.Document;
			WriteCaptureLogMessage("IE Driver method GetElement() complete", 0);
			return (mshtml.HTMLInputElement)doc.all.item(ElementName, 0);
        }


		/// <summary>
		/// Retrieve the input element with id specified and sets its value to Value
		/// </summary>
		/// <param name="ElementName"></param>
		/// <param name="Value"></param>
		public void SetElement(string ElementName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method SetElement() accessed", 0);
			mshtml.HTMLDocument doc = null;
			mshtml.HTMLInputElement element = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			element = (mshtml.HTMLInputElement)doc.all.item(ElementName, 0);
			element.value = Value;
			WriteCaptureLogMessage("IE Driver method SetElement() complete", 0);
		}
		

		/// <summary>
		/// Use DHTML to get the HTML element by ElementId. After the initial retrieval
		/// attempt, retry up to 10 times with a 1-second wait between each attempt.
		/// </summary>
		/// <param name="ElementId"></param>
		/// <returns></returns>
		public mshtml.IHTMLElement GetElementById(string ElementId)
		{
			WriteCaptureLogMessage("IE Driver method GetElementById() accessed", 0);
			mshtml.HTMLDocument doc = null;
			mshtml.IHTMLElement element = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			element = doc.getElementById(ElementId);

			// Retry
			for (int i=0; element == null && i < 10; i++)
			{
				Thread.Sleep(1000);
				element = doc.getElementById(ElementId);
			}

			WriteCaptureLogMessage("IE Driver method GetElementById() complete", 0);
			return element;
		}
		

		/// <summary>
		/// Use DHTML to get the element by id and click it.
		/// </summary>
		/// <param name="ElementId"></param>
		public void ClickElementById(string ElementId)
		{
			WriteCaptureLogMessage("IE Driver method ClickElementById() accessed", 0);
			mshtml.IHTMLElement element = null;

			element = GetElementById(ElementId);
			element.click();

			WriteCaptureLogMessage("IE Driver method ClickElementById() complete", 0);
		}


		/// <summary>
		/// Search through the document for the tagname and contents specified.
		/// </summary>
		/// <param name="TagName"></param>
		/// <param name="ElementValue"></param>
		/// <returns></returns>
		IHTMLElement GetElementByValueOnce(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.getElementsByTagName(TagName);
			System.Collections.IEnumerator en = coll.GetEnumerator();

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.outerText == ElementValue)
				{
					WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
					return element;
				}
			}
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
			return null;
		}
		

		/// <summary>
		/// Get the element using tagname and value anchor. Check 10 times with 1 second 
		/// between attempts.
		/// </summary>
		/// <param name="TagName"></param>
		/// <param name="ElementValue"></param>
		/// <returns></returns>
		protected IHTMLElement GetElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValue() accessed", 0);
			int i = 0;
			mshtml.IHTMLElement element = null;

			element = GetElementByValueOnce(TagName, ElementValue);

			// Retry
			for (i = 0; element == null && i < 10; element = GetElementByValueOnce(TagName, ElementValue), i++)
			{
				Thread.Sleep(1000);
			}
			WriteCaptureLogMessage("IE Driver method GetElementByValue() complete", 0);
			return element;
		}


		/// <summary>
		/// Search through the document for the tagname and contents specified.
		/// </summary>
		/// <param name="TagName"></param>
		/// <param name="ElementValue"></param>
		/// <returns></returns>
		mshtml.HTMLInputElement GetInputElementByValueOnce(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() accessed", 0);
			mshtml.HTMLDocument doc = null;
			mshtml.HTMLInputElement element = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.getElementsByTagName(TagName);
			System.Collections.IEnumerator en = coll.GetEnumerator();

			while (en.MoveNext()) 
			{
				element = (mshtml.HTMLInputElement) en.Current;
				if (element.outerText == ElementValue)
				{
					WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
					return element;
				}
			}
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
			return null;
		}


		/// <summary>
		/// Get the element using tagname and value anchor. Check 10 times with 1 second 
		/// between attempts.
		/// </summary>
		/// <param name="TagName"></param>
		/// <param name="ElementValue"></param>
		/// <returns></returns>
		protected mshtml.HTMLInputElement GetInputElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValue() accessed", 0);
			int i = 0;
			mshtml.HTMLInputElement element = null;

			element = GetInputElementByValueOnce(TagName, ElementValue);

			// Retry
			for (i = 0; element == null && i < 10; element = GetInputElementByValueOnce(TagName, ElementValue), i++)
			{
				Thread.Sleep(1000);
			}
			WriteCaptureLogMessage("IE Driver method GetElementByValue() complete", 0);
			return element;
		}


		/// <summary>
		/// Get and element by its tagname and inner value (e.g. <table>Tagname</table>
		/// and click it.
		/// </summary>
		/// <param name="TagName"></param>
		/// <param name="ElementValue"></param>
		public void ClickElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method ClickElementByValue() accessed", 0);
			mshtml.IHTMLElement element = null;

			element = GetElementByValue(TagName, ElementValue);
			element.click();

			WriteCaptureLogMessage("IE Driver method ClickElementByValue() complete", 0);
		}


        /// <summary>
        /// Use the associated HTML element to identify the edit box and get its value.
        /// </summary>
        /// <param name="EditboxName"></param>
        /// <returns></returns>
        public string GetEditBoxValue(string EditboxName)
        {
			WriteCaptureLogMessage("IE Driver method GetEditboxValue() accessed", 0);
			mshtml.HTMLInputElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
            element = GetElement(EditboxName);
			WriteCaptureLogMessage("Retrieved value '" + element.value + "' from edit box '" + EditboxName + "'", 0);
			WriteCaptureLogMessage("IE Driver method GetEditboxValue() complete", 0);
			return element.value;
        }


		/// <summary>
		/// Retrieve the edit box for an ECS application object and then update the
		/// local object and the application object with the specified value.
		/// </summary>
		/// <param name="EditboxName"></param>
		/// <param name="Value"></param>
		public void SetEditBoxValue(string EditboxName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method SetEditBoxValue() accessed", 0);
			mshtml.HTMLInputElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
            element = GetElement(EditboxName);

            WriteCaptureLogMessage("Setting focus on edit box '" + EditboxName + "'", 0);
            element.focus();
			WriteCaptureLogMessage("Setting value '" + Value + "' on edit box '" + EditboxName + "'", 0);
            element.value = Value;
			WriteCaptureLogMessage("IE Driver method SetEditBoxValue() complete", 0);
		}


        public void ClickEditbox(string EditboxName)
        {
			WriteCaptureLogMessage("IE Driver method ClickEditbox() accessed", 0);
			mshtml.HTMLInputElement element = null;

			element = GetElement(EditboxName);

            WriteCaptureLogMessage("Clicking edit box '" + EditboxName + "'", 0);
            element.click();
			WriteCaptureLogMessage("IE Driver method ClickEditbox() complete", 0);
        }


		/// <summary>
		/// Retrieve the input element associate with the EditboxName and set its value
		/// </summary>
		/// <param name="EditboxName"></param>
		/// <param name="Value"></param>
		public void ClickAndSetEditbox(string EditboxName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method ClickAndSetEditboxClick() accessed", 0);
			mshtml.HTMLInputElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			element = GetElement(EditboxName);

			WriteCaptureLogMessage("Clicking edit box '" + EditboxName + "'", 0);
			element.click();
			WriteCaptureLogMessage("Setting value '" + Value + "' on edit box '" + EditboxName + "'", 0);
            element.value = Value;
			WriteCaptureLogMessage("IE Driver method ClickAndSetEditbox() complete", 0);
		}

 
		/// <summary>
		/// Retrieve input element button on the ECS application, click its set active 
		/// attribute and click the button. Call WaitForPage() if bWait is set True.
		/// </summary>
		/// <param name="sButtonName"></param>
		/// <param name="bWait"></param>
		/// <returns></returns>
		public bool ClickButton(string sButtonName, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			mshtml.HTMLInputElement element = null;

			WriteCaptureLogMessage("IE Driver method ButtonClick() accessed", 0);

			element = GetElement(sButtonName);
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			// Click the button; it may only work when it's set active
			WriteCaptureLogMessage("Clicking setting active button '" + sButtonName + "'", 0);
			element.setActive();
			WriteCaptureLogMessage("Clearing attributes for button '" + sButtonName + "'", 0);
			element.clearAttributes();

			// Click the button programmatically
			WriteCaptureLogMessage("Clicking on button '" + sButtonName + "'", 0);
			element.click();

			// WaitForPage returns False if timer expired before the page was loaded
			if (bWait)
			{
				bSuccess = this.WaitForPage();
				if (!bSuccess)
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButton()", 0);
					// Ensure that there was not a change to the LocationUrl before trying the click again
					sNewLocationUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
					if (!sNewLocationUrl.Equals(sLocationUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						this.Stop();
						if (this.Refresh(true))
						{
							WriteCaptureLogMessage("Refresh successful", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
					// Try to click one more time
					else
					{
						WriteCaptureLogMessage("Attempting to re-click button", 0);
						element.click();
						if (this.WaitForPage())
						{
							WriteCaptureLogMessage("Page loaded successfully", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
				}
				Thread.Sleep(2000);
			}
			WriteCaptureLogMessage("IE Driver method ClickButton() complete", 0);
			return true;
		}
		
		// Used to return a form from the application
		public bool ClickButton2(string sButtonName, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickButton2() accessed", 0);
			mshtml.HTMLDocument doc = null;
			string sUrl;

			doc = (mshtml.HTMLDocument) ieMain.Document;

			sUrl = GetLocationUrl();

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sUrl + "", 0);

			doc.getElementById(sButtonName).click();
            
			if (bWait)
			{
				WaitForPageLoad(); // Just wait 

			}
			WriteCaptureLogMessage("IE Driver method ClickButton2() complete", 0);
			return true;

		}


        /// <summary>
        /// Retrieve input element button on the ECS application, click its set, 
		/// active attribute and click the button. Call WaitForPage() if bWait 
		/// is set True.
        /// </summary>
        /// <param name="ButtonName"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
		public bool ClickButtonWithValue(string ButtonName, string ButtonValue, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			mshtml.HTMLInputElement element = null;

			WriteCaptureLogMessage("IE Driver method ButtonClick() accessed", 0);

			element = GetInputElementByValue(ButtonName, ButtonValue);
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			// Click the button; it may only work when it's set active
			WriteCaptureLogMessage("Clicking setting active button '" + ButtonName + "'", 0);
			element.setActive();
			WriteCaptureLogMessage("Clearing attributes for button '" + ButtonName + "'", 0);
			element.clearAttributes();

			// Click the button programmatically
			WriteCaptureLogMessage("Clicking on button '" + ButtonName + "'", 0);
			element.click();

			// WaitForPage returns False if timer expired before the page was loaded
			if (bWait)
			{
				bSuccess = WaitForPage();
				if (!bSuccess)
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButtonWithValue()", 0);
					// Ensure that there was not a change to the LocationUrl before trying the click again
					sNewLocationUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
					if (!sNewLocationUrl.Equals(sLocationUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						Stop();
						if (Refresh(true))
						{
							WriteCaptureLogMessage("Refresh successful", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
					// Try to click one more time
					else
					{
						WriteCaptureLogMessage("Attempting to re-click button", 0);
						element.click();
						if (this.WaitForPage())
						{
							WriteCaptureLogMessage("Page loaded successfully", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
				}
				Thread.Sleep(2000);
			}
			WriteCaptureLogMessage("IE Driver method ClickButtonWithValue() complete", 0);
			return true;
		}


		/// <summary>
		/// Retrieve application link for test and click it. This version does not use
		/// filtering.
		/// </summary>
		/// <param name="sLinkName"></param>
		/// <param name="bWait"></param>
		/// <returns></returns>
		public bool ClickLink(string sLinkName, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			IHTMLElement	element = null;
			mshtml.HTMLDocument doc = null;
			string			sUrl;

			WriteCaptureLogMessage("IE Driver method ClickLink() accessed", 0);

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			System.Collections.IEnumerator en = coll.GetEnumerator();
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "'", 0);

			while (en.MoveNext()) 
			{
				element = (IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					sUrl = element.outerHTML;
					// Search the string for the LinkName
					if (sUrl.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0)
					{
						// Link found, click it
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						Thread.Sleep(3000);
						element.click();

						// WaitForPage returns False if timer expired before the page was loaded
						if (bWait)
						{
							bSuccess = WaitForPage();
							if (!bSuccess)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLink()", 0);
								// Ensure that there was not a change to the LocationUrl before trying the click again
								sNewLocationUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
								if (!sNewLocationUrl.Equals(sLocationUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									Stop();

									if (Refresh(true))
									{
										WriteCaptureLogMessage("Refresh successful", 0);
 
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								// Try to click one more time
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage())
									{
										WriteCaptureLogMessage("Page loaded successfully", 0);
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLink() complete", 0);
						return true;
					} // End LinkName filter
				} // End tagname filter
			} // End foreach
			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLink() complete", 0);
			return false;
		}


		/// <summary>
		/// Retrieve and click the anchor link specified by the anchor hyperlink is an
		/// exact match for the LinkName.
		/// </summary>
		/// <param name="LinkName"></param>
		/// <param name="Wait"></param>
		/// <returns></returns>
		public bool ClickExactLink(string LinkName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method ClickExactLink() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			String LinkString;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				// Find anchors
				if (element.tagName.ToUpper().Equals("A"))
				{
					LinkString = element.innerHTML;
					if (LinkString.Equals(LinkName))
					{
						Thread.Sleep(3000);
						element.click();
						if (Wait)
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("Exact link '" + LinkName + "' has been found and clicked", 0);
						WriteCaptureLogMessage("IE Driver method ClickExactLink() complete", 0);
						return true;
					}
				}
			}
			WriteCaptureLogMessage("Exact link '" + LinkName + "' could not be found", 0);
			WriteCaptureLogMessage("IE Driver method ClickExactLink() complete", 0);
			return false;
		}


		/// <summary>
		/// Retrieve and click an icon button that is an anchor link when the 
		/// Link filter is not used.
		/// </summary>
		/// <param name="TargetName"></param>
		/// <param name="ButtonName"></param>
		/// <param name="Wait"></param>
		/// <returns></returns>
		public bool ClickIconButtonLink(string TargetName, string ButtonName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
  
			System.Collections.IEnumerator en = coll.GetEnumerator();
			String LinkString;
			bool bButtonMatch = false;
  
			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				// Find anchors
				if (element.tagName.ToUpper().Equals("A"))
				{
					LinkString = element.innerHTML;
					if (LinkString.Equals(TargetName))
					{
						bButtonMatch = true;
					}
    
					String ButtonString = element.outerHTML;
					// Find button match
					if (bButtonMatch && ButtonString.ToUpper().IndexOf(ButtonName.ToUpper()) > 0)
					{
						WriteCaptureLogMessage("Clicking button icon link name '" + element.outerHTML + "'", 0);
						element.click();
						if (Wait)
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() complete", 0);
						return true;
					}
				}
			}
			WriteCaptureLogMessage("Icon Button Link not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() complete", 0);
			return false;
		}


        /// <summary>
        /// Retrieve application link for test and click it. Use one filter.
        /// </summary>
        /// <param name="sLinkName"></param>
        /// <param name="sFilter"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
		public bool ClickLinkWithFilter(string sLinkName, string sFilter, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			IHTMLElement	element = null;
			mshtml.HTMLDocument doc = null;
			string			sUrl;

			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() accessed", 0);

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			System.Collections.IEnumerator en = coll.GetEnumerator();
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' that contain the filter '" + sFilter + "'", 0);

			while (en.MoveNext()) 
			{
				element = (IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					sUrl = element.outerHTML;
					// Search the string for the LinkName
					if ((sUrl.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sUrl.ToUpper().IndexOf(sFilter.ToUpper()) >= 0))
					{
						// Link found, click it
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						Thread.Sleep(3000);
						element.click();

						// WaitForPage returns False if timer expired before the page was loaded
						if (bWait)
						{
							bSuccess = WaitForPage();
							if (!bSuccess)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithFilter()", 0);
								// Ensure that there was not a change to the LocationUrl before trying the click again
								sNewLocationUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
								if (!sNewLocationUrl.Equals(sLocationUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									Stop();

									if (Refresh(true))
									{
										WriteCaptureLogMessage("Refresh successful", 0);
 
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								// Try to click one more time
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage())
									{
										WriteCaptureLogMessage("Page loaded successfully", 0);
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() complete", 0);
						return true;
					} // End LinkName filter
				} // End tagname filter
			} // End foreach
			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() complete", 0);
			return false;
		}


        /// <summary>
        /// Retrieve application link for test and ignore it. Use one filter.
        /// </summary>
        /// <param name="sLinkName"></param>
        /// <param name="sFilter"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
		public bool ClickLinkWithoutFilter(string sLinkName, string sFilter, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			IHTMLElement	element = null;
			mshtml.HTMLDocument doc = null;
			string			sUrl;

			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() accessed", 0);

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			System.Collections.IEnumerator en = coll.GetEnumerator();
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' while ignoring links with filter '" + sFilter + "'", 0);

			while (en.MoveNext()) 
			{
				element = (IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					sUrl = element.outerHTML;
					// Search the string for the LinkName
					if ((sUrl.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sUrl.ToUpper().IndexOf(sFilter.ToUpper()) < 0))
					{
						// Link found, click it
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						Thread.Sleep(3000);
						element.click();

						// WaitForPage returns False if timer expired before the page was loaded
						if (bWait)
						{
							bSuccess = WaitForPage();
							if (!bSuccess)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithoutFilter()", 0);
								// Ensure that there was not a change to the LocationUrl before trying the click again
								sNewLocationUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
								if (!sNewLocationUrl.Equals(sLocationUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									Stop();

									if (Refresh(true))
									{
										WriteCaptureLogMessage("Refresh successful", 0);
 
 
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								// Try to click one more time
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage())
									{
										WriteCaptureLogMessage("Page loaded successfully", 0);
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() complete", 0);
						return true;
					} // End LinkName filter
				} // End tagname filter
			} // End foreach
			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() complete", 0);
			return false;
		}


        /// <summary>
        /// Retrieve application link for test and click it. Use two filters.
        /// </summary>
        /// <param name="sLinkName"></param>
        /// <param name="sFilter1"></param>
		/// <param name="sFilter2"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
		public bool ClickLinkWithFilters(string sLinkName, string sFilter1, string sFilter2, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			IHTMLElement	element = null;
			mshtml.HTMLDocument doc = null;
			string			sUrl;

			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() accessed", 0);

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			System.Collections.IEnumerator en = coll.GetEnumerator();
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' that contain the filters '" + sFilter1 + "' or '" + sFilter2 + "'", 0);

			while (en.MoveNext()) 
			{
				element = (IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					sUrl = element.outerHTML;
					// Search the string for the LinkName
					if ((sUrl.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && ((sUrl.ToUpper().IndexOf(sFilter1.ToUpper()) >= 0) || (sUrl.ToUpper().IndexOf(sFilter2.ToUpper()) >= 0)))
					{
						// Link found, click it
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						Thread.Sleep(3000);
						element.click();

						// WaitForPage returns False if timer expired before the page was loaded
						if (bWait)
						{
							bSuccess = WaitForPage();
							if (!bSuccess)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithFilters()", 0);
								// Ensure that there was not a change to the LocationUrl before trying the click again
								sNewLocationUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
								if (!sNewLocationUrl.Equals(sLocationUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									Stop();

									if (Refresh(true))
									{
										WriteCaptureLogMessage("Refresh successful", 0);
 
 
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								// Try to click one more time
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage())
									{
										WriteCaptureLogMessage("Page loaded successfully", 0);
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() complete", 0);
						return true;
					} // End LinkName filter
				} // End tagname filter
			} // End foreach
			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() complete", 0);
			return false;
		}


        /// <summary>
        /// Retrieve application link for test and ignore it. Use multiple filters.
        /// </summary>
        /// <param name="sLinkName"></param>
        /// <param name="sFilter1"></param>
        /// <param name="sFilter2"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
		public bool ClickLinkWithoutFilters(string sLinkName, string sFilter1, string sFilter2, bool bWait)
		{
			bool			bSuccess = true;
			string			sLocationUrl;
			string			sNewLocationUrl;
			IHTMLElement	element = null;
			mshtml.HTMLDocument doc = null;
			string			sUrl;

			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() accessed", 0);

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
 
			System.Collections.IEnumerator en = coll.GetEnumerator();
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' while ignoring links with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);

			while (en.MoveNext()) 
			{
				element = (IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					sUrl = element.outerHTML;
					// Search the string for the LinkName
					if ((sUrl.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sUrl.ToUpper().IndexOf(sFilter1.ToUpper()) < 0) && (sUrl.ToUpper().IndexOf(sFilter2.ToUpper()) < 0))
					{
						// Link found, click it
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						Thread.Sleep(3000);
						element.click();

						// WaitForPage returns False if timer expired before the page was loaded
						if (bWait)
						{
							bSuccess = WaitForPage();
							if (!bSuccess)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithoutFilters()", 0);
								// Ensure that there was not a change to the LocationUrl before trying the click again
								sNewLocationUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);
								if (!sNewLocationUrl.Equals(sLocationUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									Stop();

									if (Refresh(true))
									{
										WriteCaptureLogMessage("Refresh successful", 0);
 
 
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								// Try to click one more time
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage())
									{
										WriteCaptureLogMessage("Page loaded successfully", 0);
									}
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() complete", 0);
						return true;
					} // End LinkName filter
				} // End tagname filter
			} // End foreach
			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() complete", 0);
			return false;
		}


		/// <summary>
		/// Retrieve the document body with innerText and write it to a text file.
		/// </summary>
		/// <param name="FilePathName"></param>
        public void CreateTextFileFromDocument(string FilePathName)
        {
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromDocument() accessed", 0);
			mshtml.HTMLDocument doc = null;

			// Retrieve the public specifications HTML document
			doc = (mshtml.HTMLDocument)ieMain.Document;
			StreamWriter objStream = new StreamWriter(FilePathName);
			objStream.Write(doc.body.innerText);
			objStream.Close();
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromDocument() complete", 0);
        }


		/// <summary>
		/// Retrieve the document body with innerHTML and write it to a file.
		/// </summary>
		/// <param name="FilePathName"></param>
        public void CreateHtmlFileFromDocument(string FilePathName)
        {
			WriteCaptureLogMessage("IE Driver method CreateHtmlFileFromDocument() accessed", 0);
			mshtml.HTMLDocument doc = null;

			// Retrieve the public specifications HTML document
			doc = (mshtml.HTMLDocument)ieMain.Document;
			StreamWriter objStream = new StreamWriter(FilePathName);
			objStream.Write(doc.body.innerHTML);
			objStream.Close();
			WriteCaptureLogMessage("IE Driver method CreateHtmlFileFromDocument() complete", 0);
        }


		// Search the drop box options for the selected value
        public bool SetDropBoxSelectedValue(string DropBoxName, string SelectedValue, bool bWait)
        {
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() accessed", 0);
			mshtml.HTMLDocument doc = null;
			int error=-1;
			bool bFoundDropBox = false;

			while(error==-1)
			{
				doc = (mshtml.HTMLDocument)ieMain.Document;
				mshtml.IHTMLElementCollection coll = doc.all;
				System.Collections.IEnumerator en = coll.GetEnumerator();

				bFoundDropBox = false;
				while (en.MoveNext()) 
				{
					mshtml.IHTMLElement element = (mshtml.IHTMLElement) en.Current;
					if (element.tagName.ToUpper().Equals("OPTION"))
					{
						if (element.parentElement.outerHTML.ToUpper().IndexOf(DropBoxName.ToUpper())>0)
						{
							bFoundDropBox = true;
							if (element.innerText.Trim().ToUpper().StartsWith(SelectedValue.Trim().ToUpper()))
							{
								// Return
								WriteCaptureLogMessage("Found option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
								WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
								return true;
							}
							else
							{
								if (element.innerText.Trim().Length==0)
								{
									bFoundDropBox = false;
									break;
								}
								else
								{
									element.outerText="";
								}
							}
						}
					}
				}
 
				if (bFoundDropBox == false)
				{
					WriteCaptureLogMessage("Could not find option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
					Console.WriteLine("Unable to set drop box value. Possible causes: Drop box " + DropBoxName + " not found or " + SelectedValue + " is an invalid selection in the drop box");
					WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
					return false;
				}
			}// End while()
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
			return false;
        }


        /// <summary>
        /// Retrieve the first option select tag with the DropBoxName. Search through
        /// the options for the SelectedValue and return when found.
        /// </summary>
        /// <param name="DropBoxName"></param>
        /// <param name="SelectedValue"></param>
        /// <param name="bWait"></param>
        /// <returns></returns>
        public string SetDropBoxReturnValue(string DropBoxName, string SelectedValue, bool bWait)
        {
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() accessed", 0);
			mshtml.HTMLDocument doc = null;
			int error=-1;
			bool bFoundDropBox = false;

			while(error==-1)
			{
				doc = (mshtml.HTMLDocument)ieMain.Document;
				mshtml.IHTMLElementCollection coll = doc.all;
				System.Collections.IEnumerator en = coll.GetEnumerator();

				bFoundDropBox = false;
				while (en.MoveNext()) 
				{
					mshtml.IHTMLElement element = (mshtml.IHTMLElement) en.Current;
					if (element.tagName.ToUpper().Equals("OPTION"))
					{
						if ((element.outerHTML.ToUpper().IndexOf(" SELECTED")>0) && (element.parentElement.outerHTML.ToUpper().IndexOf(DropBoxName.ToUpper())>0))
						{
							bFoundDropBox = true;
							if (element.innerText.Trim().ToUpper().StartsWith(SelectedValue.Trim().ToUpper()))
							{
								// Return
								WriteCaptureLogMessage("Found option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
								WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
								return element.innerHTML;
							}
							else
							{
								if (element.innerText.Trim().Length==0)
								{
									bFoundDropBox = false;
									break;
								}
								else
								{
									element.outerText="";
								}
							}
						}
					}
				}
 
				if (bFoundDropBox == false)
				{
					WriteCaptureLogMessage("Could not find option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
					Console.WriteLine("Unable to set drop box value. Possible causes: Drop box " + DropBoxName + " not found or " + SelectedValue + " is an invalid selection in the drop box");
					WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
					return "";
				}
			}// End while()
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
			return "";
        }


		// Changes 06/10/2008 - set drop box with value and filter
        public string SetDropBoxWithFilter(string sDropBoxName, string sSelectedValue, string sFilter, bool bWait)
        {
			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() accessed", 0);
			mshtml.HTMLDocument doc = null;
			int error=-1;
			bool bFoundDropBox = false;

			while(error==-1)
			{
				doc = (mshtml.HTMLDocument)ieMain.Document;
				mshtml.IHTMLElementCollection coll = doc.all;
				System.Collections.IEnumerator en = coll.GetEnumerator();

				bFoundDropBox = false;
				// Search again only after a selected option was taken out
				error = 0;
				while (en.MoveNext()) 
				{
					mshtml.IHTMLElement element = (mshtml.IHTMLElement) en.Current;
					if (element.tagName.ToUpper().Equals("OPTION"))
					{
						if ((element.outerHTML.ToUpper().IndexOf(" SELECTED")>0) && (element.parentElement.outerHTML.ToUpper().IndexOf(sDropBoxName.ToUpper())>0))
						{
							bFoundDropBox = true;
							WriteCaptureLogMessage("Found drop box '" + sDropBoxName + "'", 0);
							if ((element.innerText.Trim().ToUpper().StartsWith(sSelectedValue.Trim().ToUpper())) && (element.innerText.Trim().ToUpper().IndexOf(sFilter.Trim().ToUpper())>0))
							{
								// Return
								WriteCaptureLogMessage("Found option '" + sSelectedValue + "' with filter '" + sFilter + "'", 0);
								WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() complete", 0);
								return element.innerHTML;
							}
							else
							{
								if (element.innerText.Trim().Length==0)
								{
									break;
								}
								else
								{
									element.outerText="";
									error = -1;
								}
							}
						}
					} 
				}
 
				if (bFoundDropBox)
				{
					WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "', '" + sFilter + "'", 0);
				}
				else
				{
					WriteCaptureLogMessage("Could not find drop box '" + sDropBoxName + "'", 0);
				}
			}// End while()
			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() complete", 0);
			return "";
        }



		// Changes 06/10/2008 - set drop box with value and two filters
        public string SetDropBoxWithFilters(string sDropBoxName, string sSelectedValue, string sFilter1, string sFilter2, bool bWait)
        {
			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() accessed", 0);
			mshtml.HTMLDocument doc = null;
			int error=-1;
			bool bFoundDropBox = false;

			while(error==-1)
			{
				doc = (mshtml.HTMLDocument)ieMain.Document;
				mshtml.IHTMLElementCollection coll = doc.all;
				System.Collections.IEnumerator en = coll.GetEnumerator();

				bFoundDropBox = false;
				// Search again only after a selected option was taken out
				error = 0;
				while (en.MoveNext()) 
				{
					mshtml.IHTMLElement element = (mshtml.IHTMLElement) en.Current;
					if (element.tagName.ToUpper().Equals("OPTION"))
					{
						if ((element.outerHTML.ToUpper().IndexOf(" SELECTED")>0) && (element.parentElement.outerHTML.ToUpper().IndexOf(sDropBoxName.ToUpper())>0))
						{
							bFoundDropBox = true;
							WriteCaptureLogMessage("Found drop box '" + sDropBoxName + "'", 0);
							if ((element.innerText.Trim().ToUpper().StartsWith(sSelectedValue.Trim().ToUpper())) && (element.innerText.Trim().ToUpper().IndexOf(sFilter1.Trim().ToUpper())>0) && (element.innerText.Trim().ToUpper().IndexOf(sFilter2.Trim().ToUpper())>0))
							{
								// Return
								WriteCaptureLogMessage("Found option '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
								WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() complete", 0);
								return element.innerHTML;
							}
							else
							{
								if (element.innerText.Trim().Length==0)
								{
									break;
								}
								else
								{
									element.outerText="";
									error = -1;
								}
							}
						}
					} 
				}
			}// End while()
 
			if (bFoundDropBox)
			{
				WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
			}
			else
			{
				WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
			}

			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() complete", 0);
			return "";
        }



		/// <summary>
		/// Execute a JavaScript without having to add function calls to the target,
		/// using the execScript method of the document's parent window.
		/// </summary>
		/// <param name="ScriptToExecute"></param>
		/// <param name="bWait"></param>
		public void ExecuteJavaScript(string ScriptToExecute, bool bWait)
		{
			mshtml.HTMLDocument doc = ieMain.Document as mshtml.HTMLDocument; //retrive mshtml.HTMLDocument from our active IE istance
			mshtml.HTMLWindow2 window = doc.Script as mshtml.HTMLWindow2; //retrive mshtml.HTMLWindow2 from contained document
			window.execScript(ScriptToExecute, "javascript"); // and execute it

			if (bWait)
			{
				this.WaitForPage();
			}
		}


		/// <summary>
		/// Execute a command like Copy, Cut, Paste etc. on the current document.
		/// </summary>
		/// <param name="CommandToExecute"></param>
		/// <param name="bWait"></param>
		public void ExecuteCommand(string CommandToExecute, string sFilePath, bool bWait)
		{
			object sValue = sFilePath;
			mshtml.HTMLDocument doc = ieMain.Document as mshtml.HTMLDocument; //retrive mshtml.HTMLDocument from our active IE istance

			// To save file to a specific locatoin, set the variant using the following
			// For IE 5 to 7
			doc.execCommand(CommandToExecute, false, sValue);

			if (bWait)
			{
				this.WaitForPage();
			}
		}




		/// <summary>
		/// Open the Url specified by using document.open(). This allows loading an
		/// url without having to call window.navigate.
		/// </summary>
		/// <param name="sUrlToOpen"></param>
		/// <param name="bWait"></param>
		public void OpenUrl(string sUrlToOpen, bool bWait)
		{
			// Prepare variables for document.open()
			object url = null;
			object name = null;
			object replace = null;

			// Ensure that the variant is passed as local data member.
			mshtml.HTMLDocument doc = ieMain.Document as mshtml.HTMLDocument; //retrive mshtml.HTMLDocument from our active IE istance
			doc.open(sUrlToOpen, url, name, replace);

			if (bWait)
			{
				this.WaitForPage();
			}

		}

 
		/// <summary>
		/// Click the check box with outerHTML that matches CheckName.
		/// </summary>
		/// <param name="CheckName"></param>
		/// <param name="Wait"></param>
		public void ClickCheckbox(string CheckName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method ClickCheckbox() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			String CheckString;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				// Find Checkbox
				if (element.tagName.Equals("INPUT"))
				{
					CheckString = element.outerHTML;
					if (CheckString.IndexOf(CheckName) > 0)
					{
						WriteCaptureLogMessage("Found check box '" + CheckString + "', clicking it", 0);
						element.click();
						if (Wait)
						{
							WaitForPage();
							Thread.Sleep(2000);
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method ClickCheckbox() complete", 0);
		}
 
 
		/// <summary>
		/// Search the document text for the szError string.
		/// </summary>
		/// <param name="szError"></param>
		/// <returns></returns>
		public bool CheckPageForError(string szError)
		{
			WriteCaptureLogMessage("IE Driver method CheckPageForError() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();

			WriteCaptureLogMessage("Searching for error string '" + szError + "'", 0);
			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
                if (element.innerText != null)
				{
					if (element.innerText.ToUpper().IndexOf(szError.ToUpper())>=0)
					{
						WriteCaptureLogMessage("Found error string '" + szError + "'", 0);
						WriteCaptureLogMessage("IE Driver method CheckPageForError() complete", 0);
						return true;
					}
				}
			}
			WriteCaptureLogMessage("Error string '" + szError + "' was not found", 0);
			WriteCaptureLogMessage("IE Driver method CheckPageForError() complete", 0);
			return false;
		}


		/// <summary>
		/// Search the document text for the szMessage string.
		/// </summary>
		/// <param name="szMessage"></param>
		/// <returns></returns>
		public bool CheckPageForMessage(string szMessage)
		{
			WriteCaptureLogMessage("IE Driver method CheckPageForMessage() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();

			WriteCaptureLogMessage("Searching for message string '" + szMessage + "'", 0);
			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.innerText != null)
				{
					if (element.innerText.ToUpper().IndexOf(szMessage.ToUpper())>=0)
					{
						WriteCaptureLogMessage("Found message string '" + szMessage + "'", 0);
						WriteCaptureLogMessage("IE Driver method CheckPageForMessage() complete", 0);
						return true;
					}
				}
			}
			WriteCaptureLogMessage("Message string '" + szMessage + "' was not found", 0);
			WriteCaptureLogMessage("IE Driver method CheckPageForMessage() complete", 0);
			return false;
		}


		/// <summary>
		/// Find file names for given file types using both tag and value filters.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		public void GetFileNames(string[] FileNames, string[] FileTypes)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNames() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			WriteCaptureLogMessage("Searching for file names for download types", 0);
			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0))
						{
							WriteCaptureLogMessage("Found file name '" + element.outerHTML + "'", 0);
							FileNames[i]=element.outerHTML;
							i++;
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNames() complete", 0);
		}

 
		/// <summary>
		/// Find file names for given file types using both tag and value filters.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		public void GetExactFileNames(string[] FileNames, string[] FileTypes)
		{
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0))
						{
							FileNames[i]=element.innerHTML;
							i++;
						}
					}
				}
			}
		}



		/// <summary>
		/// Find file names and their anchor links for given file types using both tag and value filters.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileLinks"></param>
		/// <param name="FileTypes"></param>
		public void GetFileNamesAndLinks(string[] FileNames, string[] FileLinks, string[] FileTypes)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinks() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0))
						{
							WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
							FileNames[i]=element.innerHTML;
							FileLinks[i]=element.outerHTML;
							i++;
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinks() complete", 0);
		}

		/// <summary>
		/// Find file names and their anchor links for given file types using both tag and value filters
		/// and a filter on the file name.
		/// </summary>
		/// <param name="sFileNames"></param>
		/// <param name="sFileLinks"></param>
		/// <param name="sFileTypes"></param>
		public void GetFileNamesAndLinksWithFilter(string[] sFileNames, string[] sFileLinks, string[] sFileTypes, string sFilter)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithFilter() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in sFileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(sFilter.ToUpper())>0))
						{
							WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
							sFileNames[i]=element.innerHTML;
							sFileLinks[i]=element.outerHTML;
							i++;
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithFilter() complete", 0);
		}


        /// <summary>
        /// Find file names and their anchor links for given file types using both tag 
        /// and value filters and a filter on the file name (reverse of the filter effect).
        /// </summary>
        /// <param name="sFileNames"></param>
        /// <param name="sFileLinks"></param>
        /// <param name="sFileTypes"></param>
        public void GetFileNamesAndLinksWithoutFilter(string[] sFileNames, string[] sFileLinks, string[] sFileTypes, string sFilter)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithoutFilter() accessed", 0);
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in sFileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(sFilter.ToUpper())<0))
						{
							WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
							sFileNames[i]=element.innerHTML;
							sFileLinks[i]=element.outerHTML;
							i++;
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithoutFilter() complete", 0);
		}


		/// <summary>
		/// Find file names for given file types with an excludeing clause using both tag and value filters.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		/// <param name="ExcludeLabel"></param>
		public void GetExclusiveFileNames(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper())<0))
						{
							FileNames[i]=element.outerHTML;
							i++;
						}
					}
				}
			}
		}


		/// <summary>
		/// Find file names for given file types with an excludeing clause using both tag and value filters.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		/// <param name="ExcludeLabel"></param>
		public void GetExactExclusiveFileNames(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper())<0))
						{
							FileNames[i]=element.innerHTML;
							i++;
						}
					}
				}
			}
		}



		/// <summary>
		/// Find file names by searching through document anchors
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		/// <param name="ExcludeLabel"></param>
		public void GetFilteredFileNamesByAnchor(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper())<0))
						{
							FileNames[i]=element.innerHTML;
							i++;
						}
					}
				}
			}
		}



		/// <summary>
		/// Find file names by searching through document bolded text.
		/// </summary>
		/// <param name="FileNames"></param>
		/// <param name="FileTypes"></param>
		/// <param name="ExcludeLabel"></param>
		public void GetFilteredFileNamesByBoldText(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("B"))
				{
					String ElementString = element.outerHTML;
					foreach (string Filter in FileTypes)
					{
						if ((Filter!=null) && (ElementString.ToUpper().IndexOf(Filter.ToUpper())>0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper())<0))
						{
							FileNames[i]=element.innerHTML;
							i++;
						}
					}
				}
			}
		}


		/// <summary>
		/// Find file names by searching through document for a specific anchor and range.
		/// </summary>
		/// <param name="sFileNames"></param>
		/// <param name="sFileTypes"></param>
		/// <param name="sRange"></param>
        public void GetFileNamesByAnchorAndRange(string[] sFileNames, string[] sFileTypes, string[] sRange)
        {
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementOuterString = element.outerHTML;
					String ElementInnerString = element.innerHTML;
					foreach (string FileType in sFileTypes)
					{
						// File type filter: Size
						if ((FileType != null) && (ElementInnerString.ToUpper().IndexOf(FileType.ToUpper())>=0))
						{
							// Range filter: LR
							foreach (string Range in sRange)
							{
								// File type filter: Size
								if ((Range!=null) && (ElementInnerString.ToUpper().IndexOf(Range.ToUpper())>=0))
								{
									// All conditions satisified when we get here
									sFileNames[i]=ElementInnerString;
									i++;
								}
							}
						}
					}
				}
			}

		}


        /// <summary>
        /// Find file names by searching through document for a specific anchor with
        /// the InnerText of the anchor targeted.
        /// </summary>
        /// <param name="alFileNames"></param>
        /// <param name="sFileType"></param>
        public void GetFileNamesByAnchor(ArrayList alFileNames, string sFileType)
        {
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))				
				{
					String sOuterHtml = element.outerHTML;
					String sInnerHtml = element.innerHTML;
					String sOuterText = element.outerText;
					String sInnerText = element.innerText;
					// File type filter: Size
					if ((sFileType != null) && (sInnerHtml.ToUpper().IndexOf(sFileType.ToUpper())>=0))
					{
						alFileNames.Add(sInnerHtml);
						WriteCaptureLogMessage("Found File: " + sInnerHtml + "", 0);
					}
				}
			}
        }


        /// <summary>
        /// Find file names and file links by searching through document anchors.
        /// </summary>
        /// <param name="sFileNames"></param>
        /// <param name="sFileLinks"></param>
        /// <param name="sFileTypes"></param>
        /// <param name="sRange"></param>
        public void GetFileNamesAndLinksByAnchorAndRange(string[] sFileNames, string[] sFileLinks, string[] sFileTypes, string[] sRange)
        {
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				if (element.tagName.ToUpper().Equals("A"))
				{
					String ElementOuterString = element.outerHTML;
					String ElementInnerString = element.innerHTML;
					foreach (string FileType in sFileTypes)
					{
						// File type filter: Size
						if ((FileType != null) && (ElementInnerString.ToUpper().IndexOf(FileType.ToUpper())>=0))
						{
							// Range filter: LR
							foreach (string Range in sRange)
							{
								// File type filter: Size
								if ((Range!=null) && (ElementInnerString.ToUpper().IndexOf(Range.ToUpper())>=0))
								{
									// All conditions satisified when we get here
									sFileNames[i]=ElementInnerString;
									sFileLinks[i]=ElementOuterString;
									i++;
								}
							}
						}
					}
				}
			}
        }
 
 
		// Find file names by searching through a document table
        public void GetFileNamesByTableAndRange(string[] sFileNames, string[] sFileTypes, string[] sRange)
        {
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
			int i=0;
            bool bAnchorFound = false;
            String ElementOuterString = "";
            String ElementInnerString = "";
            String ElementInnerStringFile = "";

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				// First, find the matching file name
				if ((element.tagName.ToUpper().Equals("A")) && (!bAnchorFound))
				{
					ElementOuterString = element.outerHTML;
					ElementInnerString = element.innerHTML;
                    ElementInnerStringFile = element.innerText;
                    foreach (string FileType in sFileTypes)
                    {
                        if ((FileType!=null) && (ElementInnerString.ToUpper().IndexOf(FileType.ToUpper())>=0))
                        {
                            bAnchorFound = true;
                        }
                    }
				}
				// If the anchor was found, look for the range
				if (element.tagName.ToUpper().Equals("TD"))
				{
					if (bAnchorFound)
					{
						ElementOuterString = element.outerHTML;
						String ElementInnerStringRange = element.innerHTML;

						foreach (string Range in sRange)
						{
							if ((Range != null) && (ElementInnerStringRange.ToUpper().IndexOf(Range.ToUpper())>=0))
							{
								// All conditions satisified when we get here
								sFileNames[i]=ElementInnerStringFile;
								i++;
							}
						}
                        
                        ElementOuterString = "";
                        ElementInnerString = "";
                        ElementInnerStringFile = "";
                        bAnchorFound = false;
					}
				}
			}
        }

        /// <summary>
        /// Find the first bolded text tag in the paragraph with the filter specified.
        /// </summary>
        /// <param name="sFilter"></param>
        /// <returns></returns>
        public string GetBoldTextContentsInParagraph(string sFilter)
        {
			mshtml.IHTMLElement element = null;
			mshtml.HTMLDocument doc = null;

			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLElementCollection coll = doc.all;
			System.Collections.IEnumerator en = coll.GetEnumerator();
            bool bFound = false;

			while (en.MoveNext()) 
			{
				element = (mshtml.IHTMLElement) en.Current;
				// First, find the matching paragraph
				if ((element.tagName.ToUpper().Equals("P")) && (!bFound))
				{
					String ElementOuterString = element.outerHTML;
                    if (ElementOuterString != null)
                    {
                        if (ElementOuterString.ToUpper().IndexOf(sFilter.ToUpper()) > 0)
                        {
                            bFound = true;
                        }
                    }
				}
				// If the block was found, look for bold tags
				if (element.tagName.ToUpper().Equals("B"))
				{
					if (bFound)
					{
						return element.innerHTML;
					}
				}
			}
            return "";
        }



		/// <summary>
		/// Submit the form that has the name FormName.
		/// </summary>
		/// <param name="sFormName"></param>
		public bool SubmitFormByName(string sFormName, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SubmitFormByName() accessed", 0);
			string sLocationUrl;
			string sNewLocationUrl;
			mshtml.HTMLDocument doc = null;

			// Retrieve the public specifications HTML document
			doc = (mshtml.HTMLDocument)ieMain.Document;
			mshtml.IHTMLFormElement form = (mshtml.IHTMLFormElement)doc.all.item(sFormName, 0);
			sLocationUrl = GetLocationUrl();
			sNewLocationUrl = sLocationUrl;

			// Get the current location Url
			WriteCaptureLogMessage("Original URL is " + sLocationUrl + "", 0);
			WriteCaptureLogMessage("Submitting form '" + sFormName + "'", 0);
			form.submit();

			if (bWait)
			{
				if (!WaitForPage()) // Ensure that the form is really updated
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButton()", 0);
					// Ensure that there was not a change to the LocationUrl before trying the click again
					sNewLocationUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sNewLocationUrl + "", 0);

					if (!sNewLocationUrl.Equals(sLocationUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						Stop();

						if (Refresh(true))
						{
							WriteCaptureLogMessage("Refresh successful", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
						// Try to submit the form one more time
					else
					{
						WriteCaptureLogMessage("Attempting to re-submit form", 0);
						form.submit();

						if (WaitForPage())
						{
							WriteCaptureLogMessage("Page loaded successfully", 0);
						}
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
				}
				Thread.Sleep(2000);
			}
			WriteCaptureLogMessage("IE Driver method SubmitFormByName() complete", 0);
			return true;
		}


		// Used to submit the form that an edit box is in.
		public void SubmitFormThatEditBoxIsIn(string EditboxName)
		{
			mshtml.IHTMLFormElement form;
			mshtml.HTMLInputElement element;

			element = GetElement(EditboxName);
			form = element.form;
			if (form!=null)
			{
				form.submit();
			}
			this.WaitForPage();
		}


        /// <summary>
        /// Common routine for retrieving a document interface from a list of frames.
        /// </summary>
        /// <param name="FrameList"></param>
        /// <returns></returns>
		IHTMLDocument2 Document2FromFrameList(ArrayList FrameList)
		{
			mshtml.IHTMLDocument2 CurrentDoc = null;
			mshtml.HTMLFrameBase FrameBase;
			SHDocVw.IWebBrowser2 DocumentBrowser;

			// Get the current document to the first frame document
			CurrentDoc = (mshtml.IHTMLDocument2)ieMain.Document;
			foreach(string FrameName in FrameList)
			{
				FrameBase = (mshtml.HTMLFrameBase) CurrentDoc.all.item(FrameName, 0);
				DocumentBrowser = (SHDocVw.IWebBrowser2) FrameBase;
				CurrentDoc = (mshtml.IHTMLDocument2) DocumentBrowser.Document;
			}
			return CurrentDoc;
		}


		// Get a document list in the form of an arraylist of string names to get to the internal document
        public void EditBoxInFrameSet(ArrayList FrameList, string Editboxname, string Value)
        {
			mshtml.IHTMLDocument2 dDoc;
			mshtml.HTMLInputElement TextBoxElement;
 
			dDoc=Document2FromFrameList(FrameList);
			TextBoxElement = (mshtml.HTMLInputElement)dDoc.all.item(Editboxname, 0);
			TextBoxElement.value = Value;
        }
 
 
        /// <summary>
        /// Retrieve the form in the document frame set at the end of FrameList
        /// and submit it.
        /// </summary>
        /// <param name="FrameList"></param>
        /// <param name="FormName"></param>
		public void FormInFrameSubmit(ArrayList FrameList, string FormName)
		{
			mshtml.IHTMLDocument2 dDoc;
			mshtml.IHTMLFormElement objForm;

			dDoc=Document2FromFrameList(FrameList);
			objForm = (mshtml.IHTMLFormElement) dDoc.all.item(FormName, 0);
			objForm.submit();
		}


        /// <summary>
        /// Upload a file to a device using the HTTP POST mechanism and .Net libraries.
        /// </summary>
        /// <param name="sUri"></param>
        /// <param name="sFilePath"></param>
        public void UploadFile(string sUri, string sFilePath)
        {
            System.Net.WebClient webClient = new System.Net.WebClient();
            webClient.UploadFile(sUri, sFilePath);
        }

        /// <summary>
        /// Download a file from a device using the HTTP GET mechanism and .Net libraries.
        /// </summary>
        /// <param name="sUri"></param>
        /// <param name="sFilePath"></param>
        public void DownloadFile(string sUri, string sFilePath)
        {
            System.Net.WebClient webClient = new System.Net.WebClient();
            webClient.DownloadFile(sUri, sFilePath);
        }


        /// <summary>
        /// Download a file from a device using the HTTP GET mechanism and .Net libraries.
        /// This function can be used to supply NT credentials
        /// </summary>
        /// <param name="sUri"></param>
        /// <param name="sFilePath"></param>
        /// <param name="sUsername"></param>
        /// <param name="sPassword"></param>
        public void DownloadFile(string sUri, string sFilePath, string sUsername, string sPassword)
        {
            System.Net.WebClient webClient = new System.Net.WebClient();
            System.Net.NetworkCredential networkCredential = new System.Net.NetworkCredential(sUsername, sPassword);

            System.Net.CredentialCache cache = new System.Net.CredentialCache(); 
            cache.Add( new Uri(sUri), "Basic", networkCredential); //only works on requests to this base!
            webClient.Credentials = cache;

            webClient.DownloadFile(sUri, sFilePath);
        }


        /// <summary>
        /// Save a web file to disk.
        /// </summary>
        /// <param name="sFileUrl"></param>
        /// <param name="sFilePath"></param>
        public bool SaveFileAs(string sFileUrl, string sFilePath)
        {
            object objLocationUrl = new object();
            object objFilePath = new object();

            try
            {
                objLocationUrl = sFileUrl.ToString();
                objFilePath = sFilePath.ToString();
                ieMain.ExecWB(SHDocVw.OLECMDID.OLECMDID_SAVEAS, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref objLocationUrl, ref objFilePath);
                return true;
            }
            catch (Exception e)
            {
                WriteCaptureLogMessage("SaveFileAs: " + e.Message, 0);
                return false;
            }
        }


        /// <summary>
        /// Iterate through the list of running IE sessions and match the title. Used 
		/// in some scenarios to test whether or not a new IE window was spawned by the 
		/// previous operation.
        /// </summary>
        /// <param name="sTitle"></param>
        /// <returns></returns>
        public bool LookForIeWindowByTitle(string sTitle)
        {
			WriteCaptureLogMessage("IE Driver method LookForIeWindowByTitle() accessed", 0);
			SHDocVw.ShellWindows shellWindows = new SHDocVw.ShellWindowsClass();
			string sLocationName;

			// Loop thru ShellWindows looking for the Explorers
			foreach (InternetExplorer IE in shellWindows)
			{

				WriteCaptureLogMessage("Found IE Window with Title '" + IE.LocationName + "'", 0);
				WriteCaptureLogMessage("Found IE Window for URL '" + IE.LocationURL + "'", 0);

				sLocationName = IE.LocationName;
				if (sLocationName.ToUpper().IndexOf(sTitle.ToUpper()) >= 0)
				{
					WriteCaptureLogMessage("Return IE Window Found", 0);
					return true;
				}   

			}
			WriteCaptureLogMessage("Return IE Window Not Found", 0);
			WriteCaptureLogMessage("IE Driver method LookForIeWindowByTitle() complete", 0);
			return false;
		}


        /// <summary>
        /// Return an interface to the last IE Browser Session matching the Title.
        /// Used to get new session after a window was spawned.
        /// </summary>
        /// <param name="sTitle"></param>
        /// <returns></returns>
        public SHDocVw.InternetExplorer GetIeBrowserInterfaceByTitle(string sTitle)
        {
			WriteCaptureLogMessage("IE Driver method GetIeBrowserInterfaceByTitle() accessed", 0);
			SHDocVw.InternetExplorer IeConnection = null;
			SHDocVw.ShellWindows shellWindows = new SHDocVw.ShellWindowsClass();
			string sLocationName;


			// Loop thru ShellWindows looking for the Explorers
			foreach (InternetExplorer IE in shellWindows)
			{
				sLocationName = IE.LocationName;
				if (sLocationName.ToUpper().IndexOf(sTitle.ToUpper()) >= 0)
				{
					IeConnection = IE;
				}   
			}
			WriteCaptureLogMessage("IE Driver method GetIeBrowserInterfaceByTitle() complete", 0);
			return IeConnection;

		}


		/// <summary>
		/// Log the running IE sessions; no session is matched by message, so the
		/// result is always null.
		/// </summary>
		/// <param name="sMessage"></param>
		/// <returns></returns>
		public SHDocVw.InternetExplorer GetIeBrowserInterfaceByMessage(string sMessage)
		{
			WriteCaptureLogMessage("IE Driver method GetIeBrowserInterfaceByMessage() accessed", 0);
			SHDocVw.InternetExplorer IeConnection = null;
			SHDocVw.ShellWindows shellWindows = new SHDocVw.ShellWindowsClass();


			// Loop thru ShellWindows looking for the Explorers
			foreach (InternetExplorer IE in shellWindows)
			{
				WriteCaptureLogMessage("Found IE Window with Title '" + IE.LocationName + "'", 0);
				WriteCaptureLogMessage("Found IE Window for URL '" + IE.LocationURL + "'", 0);
			} 
			WriteCaptureLogMessage("IE Driver method GetIeBrowserInterfaceByMessage() complete", 0);
			return IeConnection;
		}


		/// <summary>
		/// Check whether an IE session with a title matching sTitle is running.
		/// </summary>
		/// <param name="sTitle"></param>
		/// <returns></returns>
		public bool CheckForNewIeWindowByTitle(string sTitle)
		{
			WriteCaptureLogMessage("IE Driver method CheckForNewIeWindowByTitle() accessed", 0);
			bool bDetected = false;
			SHDocVw.InternetExplorer IeConnection = GetIeBrowserInterfaceByTitle(sTitle);

			if (IeConnection!=null)
			{
				WriteCaptureLogMessage("Obtained interface to IE session '" + IeConnection.LocationURL + "'", 0);
				bDetected = true;
			}
			WriteCaptureLogMessage("IE Driver method CheckForNewIeWindowByTitle() complete", 0);
			return bDetected;
		}

		/// <summary>
		/// Obtain an interface to the web session now being managed by IE and close it.
		/// </summary>
		/// <param name="sTitle"></param>
		/// <returns></returns>
		public bool CheckForAndCloseNewIeWindow(string sTitle)
		{
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindow() accessed", 0);
			bool bDetected = false;
			SHDocVw.InternetExplorer IeConnection = GetIeBrowserInterfaceByTitle(sTitle);

			if (IeConnection!=null)
			{
				WriteCaptureLogMessage("Obtained interface to IE session '" + IeConnection.LocationURL + "'", 0);
				IeConnection.Quit();
				bDetected = true;
			}
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindow() complete", 0);
			return bDetected;
		}

		/// <summary>
		/// Obtain an IE session by message and close it when found.
		/// </summary>
		/// <param name="sMessage"></param>
		/// <returns></returns>
		public bool CheckForAndCloseNewIeWindowByMessage(string sMessage)
		{
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindowByMessage() accessed", 0);
			bool bDetected = false;
			SHDocVw.InternetExplorer IeConnection = GetIeBrowserInterfaceByMessage(sMessage);

			if (IeConnection!=null)
			{
				WriteCaptureLogMessage("Obtained interface to IE session '" + IeConnection.LocationURL + "'", 0);
				IeConnection.Quit();
				bDetected = true;
			}
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindowByMessage() complete", 0);
			return bDetected;
		}
		/// <summary>
		/// Obtain an IE session by title and close it when its document contains sMessage.
		/// </summary>
		/// <param name="sTitle"></param>
		/// <param name="sMessage"></param>
		/// <returns></returns>
		public bool CheckForAndCloseNewIeWindowByTitleAndMessage(string sTitle, string sMessage)
		{
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindowByTitleAndMessage() accessed", 0);
			bool bDetected = false;
			SHDocVw.InternetExplorer IeConnection = GetIeBrowserInterfaceByTitle(sTitle);
			mshtml.HTMLDocument doc = null;
			IHTMLElement element = null;

			if (IeConnection!=null)
			{
				WriteCaptureLogMessage("Obtained interface to IE session '" + IeConnection.LocationURL + "'", 0);
				doc = (mshtml.HTMLDocument)IeConnection.Document;
				mshtml.IHTMLElementCollection coll = doc.all;
				System.Collections.IEnumerator en = coll.GetEnumerator();
				while (en.MoveNext()) 
				{
					element = (mshtml.IHTMLElement) en.Current;
					if (element.innerText != null)
					{
						if (element.innerText.ToUpper().IndexOf(sMessage.ToUpper())>=0)
						{
							WriteCaptureLogMessage("Found message '" + sMessage + "' in IE session window", 0);
							IeConnection.Quit();
							bDetected = true;
							break;
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method CheckForAndCloseNewIeWindowByTitleAndMessage() complete", 0);
			return bDetected;
		}




		/// <summary>
		/// Obtain an interface to the web session now being managed by IE and 
		/// use its document.body.innerText function to write it to the file specied
		/// by sFilePathName. Close the application as the last action.
		/// </summary>
		/// <param name="sTitle"></param>
		/// <returns></returns>
		public bool CreateTextFileFromNewIeWindow(string sTitle, string sFilePathName)
		{
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromNewIeWindow() accessed", 0);
			bool bDetected = false;
			SHDocVw.InternetExplorer IeConnection = GetIeBrowserInterfaceByTitle(sTitle);
			mshtml.HTMLDocument doc;


			if (IeConnection!=null)
			{
				WriteCaptureLogMessage("Obtained interface to IE session '" + IeConnection.LocationURL + "'", 0);
				doc = (mshtml.HTMLDocument)IeConnection.Document;
				StreamWriter objStream = new StreamWriter(sFilePathName);
				objStream.Write(doc.body.innerText);
				objStream.Close();
				IeConnection.Quit();
				bDetected = true;
			}
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromNewIeWindow() complete", 0);
			return bDetected;
		}


        
        /// <summary>
        /// Obtain an IE document from a native handle (hWND) that is supplied in 
        /// this method.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public IHTMLDocument2 GetIeDocumentFromHwnd(IntPtr hWnd)
        {
            //this function returns reference to an object that implements IHTMLDocument2
            try
            {
                uint msg = 0;
                UIntPtr userResult = UIntPtr.Zero;
                mshtml.IHTMLDocument2 iDocument = null;
                //now send our registered message to our window by using SendMessageTimeout
                if (hWnd != IntPtr.Zero)
                {
                    msg = NativeWin32.RegisterWindowMessage("WM_HTML_GETOBJECT");
                    NativeWin32.SendMessageTimeout(hWnd, msg, IntPtr.Zero, IntPtr.Zero, NativeWin32.SMTO_ABORTIFHUNG, 1000, out userResult);
                    //finally use ObjectFromLResult to get a reference to a HTML object
                    if (userResult != UIntPtr.Zero)
                        iDocument = (IHTMLDocument2)NativeWin32.ObjectFromLresult(userResult, typeof(IHTMLDocument2).GUID, IntPtr.Zero);

                    if (iDocument == null)
                        throw new COMException("Unable to cast an object of type IHTMLDocument");
                }
                return iDocument;
            }
            catch (Exception e)
            {
                WriteCaptureLogMessage("GetIeDocumentFromHwnd() " + e.Message, 0);
                return null;
            }
        }


        /// <summary>
        /// Retrieve the body HTML from the IHTMLDocument2 interface created from a
        /// native window handle.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public string GetInnerHtmlFromHwnd(IntPtr hWnd)
        {
            IHTMLDocument2 oDocument;
            oDocument = GetIeDocumentFromHwnd(hWnd);
            return oDocument.body.innerHTML;
        }

        /// <summary>
        /// Obtain the IHTMLDocument2 interface from the native window handle and
		/// click the active element of the document.
        /// </summary>
        /// <param name="hWnd"></param>
        public void ClickActiveElementFromHwnd(IntPtr hWnd)
        {
            mshtml.IHTMLDocument2 oDocument;
            oDocument = GetIeDocumentFromHwnd(hWnd);
            oDocument.activeElement.click();
        }

        /// <summary>
        /// Use native window handle to create IHTMLDocument2 interface and loop
        /// through document searching for input element with the supplied 
        /// sInputElementValue.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="sInputElementValue"></param>
        public void ClickInputElementFromHwnd(IntPtr hWnd, string sInputElementValue)
        {
            mshtml.HTMLInputElement objInput;
            mshtml.IHTMLDocument2 oDocument;
            oDocument = GetIeDocumentFromHwnd(hWnd);
            mshtml.IHTMLElementCollection coll=oDocument.all;
            System.Collections.IEnumerator en = coll.GetEnumerator(); 
            while (en.MoveNext())
            {
                mshtml.IHTMLElement element = (mshtml.IHTMLElement)en.Current;
                if ((element != null) && (element.tagName.Equals("INPUT")))
                {
                    objInput = element as mshtml.HTMLInputElement;
                    if (objInput.value.ToUpper().IndexOf(sInputElementValue.ToUpper()) >= 0)
                    {
                        element.click();
                    }
                    // Search the InputString and click it
                    String InputString = element.outerHTML;
                    if (InputString.ToUpper().IndexOf(sInputElementValue.ToUpper()) >= 0)
                    {
                        element.click();
                    }
                }
            }
        }
    }
}

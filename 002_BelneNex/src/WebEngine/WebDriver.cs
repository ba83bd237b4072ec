using System;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace WebEngine
{
    //************************************************************
    //   Web Driver
    //   - Owns the WebBrowser that the WebViewer shows
    //   - IeDriver's searches and clicks over its HtmlDocument
    //************************************************************
    public class WebDriver
    {
        private const string WED_LOG_MESSAGE = "WedMessage";

        private WebBrowser webBrowser = new WebBrowser();

        public XmlTextWriter WedXmlCaptureWriter;

        public WebBrowser GetWebBrowser()
        {
            return webBrowser;
        }

        public void InitializeCaptureLog(XmlTextWriter XmlCaptureWriter)
        {
            WedXmlCaptureWriter = XmlCaptureWriter;
        }

        public void WriteCaptureLogMessage(string sLogMessage, int iMode)
        {
            if (WedXmlCaptureWriter == null)
            {
                return;
            }
            lock (WedXmlCaptureWriter)
            {
                WedXmlCaptureWriter.WriteElementString(WED_LOG_MESSAGE, "[" + DateTime.Now.ToLongTimeString() + "] " + sLogMessage);
                WedXmlCaptureWriter.Flush();
            }
        }

        //************************************************************
        //   Navigation
        //************************************************************
        public void NavigateToUrl(string sUrl)
        {
            WriteCaptureLogMessage("Attempting to access URL '" + sUrl + "'", 0);
            webBrowser.Navigate(sUrl);
        }

        public string GetLocationUrl()
        {
            return webBrowser.Url == null ? "" : webBrowser.Url.AbsoluteUri;
        }

        public string GetLocationName()
        {
            return webBrowser.DocumentTitle.Length > 0 ? webBrowser.DocumentTitle : GetLocationUrl();
        }

        public void GoBack()
        {
            WriteCaptureLogMessage("Going back to the previous page", 0);
            webBrowser.GoBack();
        }

        //************************************************************
        //   Wait up to 60 seconds while the browser is busy
        //************************************************************
        public void WaitForPageLoad()
        {
            WriteCaptureLogMessage("Web Driver method WaitForPageLoad() accessed", 0);
            for (int i = 0; webBrowser.IsBusy && i < 600; i++)
            {
                // Let the browser on this thread go on loading
                Application.DoEvents();
                Thread.Sleep(100);
            }
            WriteCaptureLogMessage("Web Driver method WaitForPageLoad() complete", 0);
        }

        //************************************************************
        //   Page text
        //************************************************************
        public bool CheckPageForMessage(string sMessage)
        {
            foreach (HtmlElement element in webBrowser.Document.All)
            {
                if (element.InnerText != null && element.InnerText.ToUpper().IndexOf(sMessage.ToUpper()) >= 0)
                {
                    WriteCaptureLogMessage("Found message string '" + sMessage + "'", 0);
                    return true;
                }
            }
            WriteCaptureLogMessage("Message string '" + sMessage + "' was not found", 0);
            return false;
        }

        public bool CheckPageForError(string sError)
        {
            return CheckPageForMessage(sError);
        }

        public string GetBoldTextContentsInParagraph(string sFilter)
        {
            bool bFound = false;
            foreach (HtmlElement element in webBrowser.Document.All)
            {
                if (element.TagName.ToUpper().Equals("P") && !bFound && element.OuterHtml.ToUpper().IndexOf(sFilter.ToUpper()) > 0)
                {
                    bFound = true;
                }
                if (element.TagName.ToUpper().Equals("B") && bFound)
                {
                    return element.InnerHtml;
                }
            }
            return "";
        }

        //************************************************************
        //   Fields, buttons, check boxes, links and drop boxes
        //************************************************************
        public HtmlElement GetElement(string sElementName)
        {
            foreach (HtmlElement element in webBrowser.Document.All)
            {
                if (sElementName.Equals(element.Name) || sElementName.Equals(element.Id))
                {
                    return element;
                }
            }
            return null;
        }

        public void SetEditBoxValue(string sEditBoxName, string sValue)
        {
            WriteCaptureLogMessage("Setting a value on edit box '" + sEditBoxName + "'", 0);
            HtmlElement element = GetElement(sEditBoxName);
            element.InvokeMember("focus");
            element.SetAttribute("value", sValue);
        }

        public void ClickButton(string sButtonName)
        {
            WriteCaptureLogMessage("Clicking on button '" + sButtonName + "'", 0);
            GetElement(sButtonName).InvokeMember("click");
        }

        public void ClickCheckbox(string sCheckName)
        {
            foreach (HtmlElement element in webBrowser.Document.GetElementsByTagName("INPUT"))
            {
                if (element.OuterHtml.IndexOf(sCheckName) > 0)
                {
                    WriteCaptureLogMessage("Found check box '" + sCheckName + "', clicking it", 0);
                    element.InvokeMember("click");
                }
            }
        }

        public bool ClickLink(string sLinkName)
        {
            foreach (HtmlElement element in webBrowser.Document.GetElementsByTagName("A"))
            {
                if (element.OuterHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0)
                {
                    WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
                    element.InvokeMember("click");
                    return true;
                }
            }
            WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
            return false;
        }

        //************************************************************
        //   Select the drop box option whose text starts with sValue
        //************************************************************
        public bool SetDropBoxValueAlternate(string sDropBoxName, string sValue)
        {
            HtmlElement dropBox = GetElement(sDropBoxName);
            foreach (HtmlElement option in dropBox.GetElementsByTagName("OPTION"))
            {
                if (option.InnerText.Trim().ToUpper().StartsWith(sValue.Trim().ToUpper()))
                {
                    WriteCaptureLogMessage("Found option '" + sValue + "' for drop box '" + sDropBoxName + "'", 0);
                    dropBox.SetAttribute("value", option.GetAttribute("value"));
                    return true;
                }
            }
            WriteCaptureLogMessage("Could not find option '" + sValue + "' for drop box '" + sDropBoxName + "'", 0);
            return false;
        }

        //************************************************************
        //   List the file links of the given types whose names hold
        //   one of the dates in the range
        //************************************************************
        public void GetFileLinksByAnchorAndRange(string[] sFileNames, string[] sFileTypes, string[] sRange)
        {
            int i = 0;
            foreach (HtmlElement element in webBrowser.Document.GetElementsByTagName("A"))
            {
                string sInnerHtml = element.InnerHtml;
                foreach (string sFileType in sFileTypes)
                {
                    if (sFileType == null || sInnerHtml.ToUpper().IndexOf(sFileType.ToUpper()) < 0)
                    {
                        continue;
                    }
                    foreach (string sDate in sRange)
                    {
                        if (sDate != null && sInnerHtml.ToUpper().IndexOf(sDate.ToUpper()) >= 0)
                        {
                            WriteCaptureLogMessage("Found file '" + sInnerHtml + "'", 0);
                            sFileNames[i] = sInnerHtml;
                            i++;
                        }
                    }
                }
            }
        }
    }
}

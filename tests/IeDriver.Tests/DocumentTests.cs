using System.Collections;
using System.IO;
using System.Linq;
using SHDocVw;
using mshtml;
using Xunit;

namespace WebEcs.Tests
{
	public class PageTextTests
	{
		private const string INBOX = "<p>Your batch was accepted. Reference Id: <b>TRK-4471</b></p>"
			+ "<table><tr><td><a href='R261130.x12'>R261130.x12</a></td><td>11/30/2026</td></tr>"
			+ "<tr><td><a href='R261201.x12'>R261201.x12</a></td><td>12/01/2026</td></tr>"
			+ "<tr><td><a href='261201.835'>261201.835</a></td><td>12/01/2026</td></tr>"
			+ "<tr><td><a href='archive/R261202.x12'>R261202.x12</a></td><td>12/02/2026</td></tr></table>"
			+ "<b>S261203.x12</b>";

		[Fact]
		public void MessagesAndBoldTextAreFound()
		{
			Pages pages = new Pages();
			pages.Open("inbox.html", "Inbox", INBOX);
			Assert.True(pages.driver.CheckPageForMessage("batch was ACCEPTED"));
			Assert.False(pages.driver.CheckPageForMessage("rejected"));
			Assert.True(pages.driver.CheckPageForError("reference id"));
			Assert.False(pages.driver.CheckPageForError("Server Error"));
			Assert.Equal("TRK-4471", pages.driver.GetBoldTextContentsInParagraph("Reference Id"));
			Assert.Equal("", pages.driver.GetBoldTextContentsInParagraph("Tracking"));
		}

		private static string[] Found(string[] sNames)
		{
			return sNames.Where(s => s != null).ToArray();
		}

		[Fact]
		public void FileNamesAreListedByTypeRangeAndFilter()
		{
			Pages pages = new Pages();
			pages.Open("inbox.html", "Inbox", INBOX);
			string[] sTypes = { ".x12" };
			string[] sNames = new string[10];
			string[] sLinks = new string[10];

			pages.driver.GetFileNamesByAnchorAndRange(sNames, sTypes, new[] { "261201", "261202" });
			Assert.Equal(new[] { "R261201.x12", "R261202.x12" }, Found(sNames));
			sNames = new string[10];
			pages.driver.GetFileNamesAndLinksByAnchorAndRange(sNames, sLinks, new[] { ".835" }, new[] { "261201" });
			Assert.Equal(new[] { "261201.835" }, Found(sNames));
			Assert.Contains("href=\"261201.835\"", sLinks[0].Replace('\'', '"'));

			sNames = new string[10];
			pages.driver.GetFileNamesAndLinksWithFilter(sNames, sLinks, sTypes, "archive");
			Assert.Equal(new[] { "R261202.x12" }, Found(sNames));
			sNames = new string[10];
			pages.driver.GetFileNamesAndLinksWithoutFilter(sNames, sLinks, sTypes, "archive");
			Assert.Equal(new[] { "R261130.x12", "R261201.x12" }, Found(sNames));
			sNames = new string[10];
			pages.driver.GetExactExclusiveFileNames(sNames, sTypes, "R2611");
			Assert.Equal(new[] { "R261201.x12", "R261202.x12" }, Found(sNames));

			sNames = new string[10];
			pages.driver.GetFileNamesByTableAndRange(sNames, sTypes, new[] { "12/01", "12/02" });
			Assert.Equal(new[] { "R261201.x12", "R261202.x12" }, Found(sNames));
			sNames = new string[10];
			pages.driver.GetFilteredFileNamesByBoldText(sNames, sTypes, "none");
			Assert.Equal(new[] { "S261203.x12" }, Found(sNames));
			ArrayList alNames = new ArrayList();
			pages.driver.GetFileNamesByAnchor(alNames, ".835");
			Assert.Equal(new object[] { "261201.835" }, alNames.ToArray());
			sNames = new string[10];
			pages.driver.GetFileNames(sNames, new[] { ".835" });
			Assert.StartsWith("<a href", Found(sNames).Single());
		}
	}

	public class FormTests
	{
		private const string FORM = "<form name='batch' action='sent.html'><input type='text' name='q' value='v1'></form>";

		[Fact]
		public void FormsAreSubmittedByNameAndByEditBox()
		{
			Pages pages = new Pages();
			pages.Write("sent.html", "Sent", "sent");
			pages.Open("form.html", "Form", FORM);
			Assert.True(pages.driver.SubmitFormByName("batch", true));
			Assert.EndsWith("sent.html?q=v1", pages.driver.GetLocationUrl());
			pages.Open("form.html", "Form", FORM);
			pages.driver.SetEditBoxValue("q", "v2");
			pages.driver.SubmitFormThatEditBoxIsIn("q");
			Assert.EndsWith("sent.html?q=v2", pages.driver.GetLocationUrl());
		}

		[Fact]
		public void FramesAreReachedByName()
		{
			Pages pages = new Pages();
			pages.Write("sent.html", "Sent", "sent");
			pages.Write("inner.html", "Inner", FORM);
			pages.Write("middle.html", "Middle", "<iframe name='innerFrame' src='inner.html'></iframe>");
			string sTop = Path.Combine(pages.sFolder, "top.html");
			File.WriteAllText(sTop, "<html><frameset><frame name='menu' src='sent.html'><frame name='main' src='middle.html'></frameset></html>");
			pages.driver.NavigateToUrl(new System.Uri(sTop).AbsoluteUri);

			ArrayList alFrames = new ArrayList { "main", "innerFrame" };
			pages.driver.EditBoxInFrameSet(alFrames, "q", "framed");
			pages.driver.FormInFrameSubmit(alFrames, "batch");
			HTMLDocument doc = (HTMLDocument)pages.ie.Document;
			IWebBrowser2 main = (IWebBrowser2)doc.all.item("main", 0);
			IWebBrowser2 inner = (IWebBrowser2)((HTMLDocument)main.Document).all.item("innerFrame", 0);
			Assert.EndsWith("sent.html?q=framed", ((HTMLDocumentClass)inner.Document).url);
		}
	}

	public class SaveAndScriptTests
	{
		[Fact]
		public void PageIsSavedAsTextAndHtml()
		{
			Pages pages = new Pages();
			string sUrl = pages.Open("save.html", "Save", "<p>Remit &amp; report</p>");
			string sText = Path.Combine(pages.sFolder, "page.txt");
			string sHtml = Path.Combine(pages.sFolder, "page.htm");
			pages.driver.CreateTextFileFromDocument(sText);
			Assert.Equal("Remit & report", File.ReadAllText(sText));
			pages.driver.CreateHtmlFileFromDocument(sHtml);
			Assert.Equal("<p>Remit &amp; report</p>", File.ReadAllText(sHtml));

			string sSaved = Path.Combine(pages.sFolder, "saved.htm");
			pages.driver.SaveFileAs(sUrl, sSaved);
			Assert.Contains("<title>Save</title>", File.ReadAllText(sSaved));
			string sCommand = Path.Combine(pages.sFolder, "command.htm");
			pages.driver.ExecuteCommand("SaveAs", sCommand, false);
			Assert.Contains("Remit &amp; report", File.ReadAllText(sCommand));
		}

		[Fact]
		public void JavaScriptRunsOnThePage()
		{
			Pages pages = new Pages();
			pages.Open("js.html", "Script", "<input type='text' id='code' value='x'>");
			pages.driver.ExecuteJavaScript("var e = document.getElementById('code'); e.value = e.value + '42';", true);
			Assert.Equal("x42", pages.driver.GetEditBoxValue("code"));
		}
	}

	public class TransferAndWindowTests
	{
		[Fact]
		public void FilesAreUploadedAndDownloadedOverHttp()
		{
			using (Site site = new Site())
			{
				Pages pages = new Pages();
				string sUpload = Path.Combine(pages.sFolder, "claims.x12");
				File.WriteAllText(sUpload, "ISA*00*claims");
				pages.driver.UploadFile(site.sRoot + "upload", sUpload);
				Assert.Contains(site.alReceived, r => r.StartsWith("POST /upload") && r.Contains("filename=\"claims.x12\"") && r.Contains("ISA*00*claims"));

				string sDownload = Path.Combine(pages.sFolder, "echo.htm");
				pages.driver.DownloadFile(site.sRoot + "echo?file=1", sDownload);
				Assert.Contains("?file=1", File.ReadAllText(sDownload));
				pages.driver.DownloadFile(site.sRoot + "secure/report", sDownload, "user", "secret");
				Assert.Equal("secure content", File.ReadAllText(sDownload));
				Assert.ThrowsAny<System.Net.WebException>(() => pages.driver.DownloadFile(site.sRoot + "secure/report", sDownload, "user", "wrong"));
			}
		}

		[Fact]
		public void NewWindowsAreFoundReadAndClosed()
		{
			Pages pages = new Pages();
			pages.Write("popup.html", "Popup Window 5e1", "<p>Batch confirmation 123</p>");
			pages.Open("opener.html", "Opener", "<a href='popup.html' target='_blank'>Open</a>");
			pages.driver.ClickExactLink("Open", false);
			Assert.Equal("Opener", pages.driver.GetLocationName());
			Assert.True(pages.driver.LookForIeWindowByTitle("popup window 5E1"));
			Assert.True(pages.driver.CheckForNewIeWindowByTitle("Popup Window 5e1"));
			Assert.Null(pages.driver.GetIeBrowserInterfaceByMessage("Batch confirmation"));
			Assert.False(pages.driver.CheckForAndCloseNewIeWindowByMessage("Batch confirmation"));
			Assert.False(pages.driver.CheckForAndCloseNewIeWindowByTitleAndMessage("Popup Window 5e1", "rejected"));

			string sText = Path.Combine(pages.sFolder, "popup.txt");
			Assert.True(pages.driver.CreateTextFileFromNewIeWindow("Popup Window 5e1", sText));
			Assert.Equal("Batch confirmation 123", File.ReadAllText(sText));
			Assert.Null(pages.driver.GetIeBrowserInterfaceByTitle("Popup Window 5e1"));

			pages.driver.ClickExactLink("Open", false);
			Assert.True(pages.driver.CheckForAndCloseNewIeWindowByTitleAndMessage("Popup Window 5e1", "confirmation"));
			Assert.False(pages.driver.CheckForNewIeWindowByTitle("Popup Window 5e1"));
		}
	}
}

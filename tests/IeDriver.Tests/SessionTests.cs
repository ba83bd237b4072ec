using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace WebEcs.Tests
{
	public class SessionTests
	{
		[Fact]
		public void CaptureLogAndActivityFile()
		{
			StringWriter capture = new StringWriter();
			Pages pages = new Pages();
			pages.driver.InitializeCaptureLog(new XmlTextWriter(capture));
			pages.driver.WriteCaptureLogMessage("hello log", 0);
			Assert.Matches(@"<IedMessage>\[[^\]]+\] hello log</IedMessage>", capture.ToString());

			string sActivity = "c:\\norrimex\\ecs\\WebEcsActivity.ccs";
			File.Delete(sActivity);
			pages.driver.WriteActivityFile("first");
			pages.driver.WriteActivityFile("second");
			Assert.Contains("<ActMessage>first</ActMessage>", File.ReadAllText(sActivity));
			Assert.DoesNotContain("second", File.ReadAllText(sActivity));
		}

		[Fact]
		public void BrowserSessionIsShownHandledAndQuit()
		{
			IeDriver driver = new IeDriver();
			driver.InitializeCaptureLog(new XmlTextWriter(new StringWriter()));
			driver.MakeVisible(true);
			Assert.Equal(0, driver.GetIeHandle());
			driver.NavigateToUrl(new Pages().Write("s.html", "Session Page 7f3", "x"));
			driver.Stop();
			Assert.True(driver.LookForIeWindowByTitle("Session Page 7f3"));
			driver.Quit();
			Assert.False(driver.LookForIeWindowByTitle("Session Page 7f3"));
			// Its finalizer meets the browser already quit
			typeof(IeDriver).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(driver, null);
		}

		[Fact]
		public void NavigationHistoryRefreshAndWaits()
		{
			Pages pages = new Pages();
			string sFirst = pages.Write("first.html", "First", "one");
			string sSecond = pages.Write("second.html", "Second", "two");
			Assert.True(pages.driver.NavigateToUrl(sFirst, true));
			Assert.Equal("First", pages.driver.GetLocationName());
			pages.driver.NavigateToUrl(sSecond);
			pages.driver.WaitForPageLoad();
			Assert.True(pages.driver.CheckAndWaitForPageRefresh(1));
			Assert.True(pages.driver.GoBack(true));
			Assert.Equal(sFirst, pages.driver.GetLocationUrl());
			Assert.True(pages.driver.GoForward(true));
			Assert.Equal(sSecond, pages.driver.GetLocationUrl());

			pages.Write("second.html", "Second", "changed text");
			Assert.True(pages.driver.Refresh(true));
			Assert.True(pages.driver.CheckPageForMessage("changed text"));

			pages.driver.OpenUrl(pages.Write("opened.html", "Opened Page 91c", "z"), true);
			Assert.True(pages.driver.CheckForAndCloseNewIeWindow("Opened Page 91c"));

			IeDriver stalled = new IeDriver(new StalledBrowser(), new XmlTextWriter(new StringWriter()));
			Assert.True(Task.Run(() => stalled.WaitForPageLoad()).Wait(90000), "WaitForPageLoad did not give up");
		}

		[Fact]
		public void NavigateToUrlChecksTheUrlItReached()
		{
			using (Site site = new Site())
			{
				Pages pages = new Pages();
				Assert.True(pages.driver.NavigateToUrl(site.sRoot + "echo", true));
				Assert.False(pages.driver.NavigateToUrl(site.sRoot + "redirect", true));
				Assert.Equal(site.sRoot + "echo", pages.driver.GetLocationUrl());
				Assert.Contains("Could not retrieve proper URL", pages.capture.ToString());
			}
		}

		[Fact]
		public void DocumentFromWindowHandleLogsItsFailure()
		{
			Pages pages = new Pages();
			Assert.Null(pages.driver.GetIeDocumentFromHwnd(IntPtr.Zero));
			Assert.Null(pages.driver.GetIeDocumentFromHwnd(new IntPtr(1)));
			Assert.Contains("GetIeDocumentFromHwnd()", pages.capture.ToString());
		}
	}
}

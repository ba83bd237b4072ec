using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WebEngine;
using Xunit;

namespace WebEcs.Tests
{
	public class StartTests
	{
		private const string STARTUP = "Username=ECSUSER\nPassword=pw1\nNewPassword=pw2\nTransmitMode=Download\nRunMode=1\n"
			+ "BatchType=837\nDownloadFrom=11302026\nDownloadThru=12012026\n";

		[Fact]
		public void AgentStartsShowsItsWindowAndEndsByTheAbortFile()
		{
			Agent agent = new Agent(STARTUP);
			Process process = agent.Start();
			Assert.True(agent.WaitFor(() => agent.Read(Agent.ECS + "WebEcsCapture.ccs").Contains("The URL could not be retrieved"), 60));
			Assert.Contains("<ErrorCode>3</ErrorCode>", agent.Read(Agent.ECS + "WebEcsError.ccs"));
			File.WriteAllText(agent.Path(Agent.ECS + "WebEcsAbort.ccs"), "");
			Assert.True(process.WaitForExit(60000));

			string sCapture = agent.Capture;
			Assert.Contains("<CaptureMessage>[", sCapture);
			Assert.Contains("] Medicaid NY WebEcs Agent Started</CaptureMessage>", sCapture);
			Assert.Contains("Running in Testing Mode", sCapture);
			Assert.Contains("Navigating to URL http://127.0.0.1:9/Login.aspx", sCapture);
			Assert.Contains("iDpiX = ", sCapture);
			Assert.EndsWith("Medicaid NY WebEcs Agent Did NOT Finish Successfully</CaptureMessage>\n</WebEcsCapture>", sCapture.Replace("\r", ""));
			Assert.Contains("<ErrorCode>10</ErrorCode>", agent.Read(Agent.ECS + "WebEcsError.ccs"));
			Assert.True(File.Exists(agent.Path(Agent.ECS + "WebEcsDone.ccs")));
			Assert.Contains("User aborted", agent.Read(Agent.ECS + "WebEcsActivity.ccs"));
			Assert.True(Directory.Exists(agent.Path(Agent.ECS + "McdNyUpload")));
			Assert.True(Directory.Exists(agent.Path(Agent.ECS + "McdNyDownload")));

			Assert.Equal(Agent.ECS + "McdNyDownload", Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer").GetValue("Download Directory"));
			Assert.Equal("no", Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\New Windows").GetValue("PopupMgr"));
			Assert.Equal(2, Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains\\emedny.org\\emex").GetValue("https"));
		}

		[Fact]
		public void StartupScriptAndTransmitModes()
		{
			Agent agent = new Agent("# comment\nUsername = ECSUSER \nPassword=a=b\nTransmitMode=UploadDownload\n");
			MedicaidNyMain main = agent.Main();
			main.LoadStartupScript();
			Assert.Equal("ECSUSER", main.sUsername);
			Assert.Equal("a=b", main.sPassword);
			Assert.Equal("", main.sDownloadThru);
			Assert.Equal("0", main.sRunMode);
			Assert.True(main.CheckIfDoingUpload(main.sTransmitMode) && main.CheckIfDoingDownload(main.sTransmitMode));
			Assert.False(main.CheckIfDoingRemittance(main.sTransmitMode));
			Assert.True(main.CheckIfDoingUpload("upload") && !main.CheckIfDoingDownload("Upload"));
			Assert.True(main.CheckIfDoingDownload("Download") && !main.CheckIfDoingUpload("Download"));
			Assert.True(main.CheckIfDoingRemittance("Remittance") && !main.CheckIfDoingDownload("Remittance"));

			WebScript webScript = new WebScript();
			webScript.InitializeWebScript();
			Assert.Equal("http://127.0.0.1:9/", webScript.EmexWebsiteUrl);
			Assert.Equal("ctl00$ContentPlaceHolder1$ibSendBatchSubmit", webScript.SubmitBatchButton);

			File.Delete(agent.Path(Agent.ECS + "WebEcsStartup.ccs"));
			main.LoadStartupScript();
			Assert.Contains("<ErrorCode>9</ErrorCode>", agent.Read(Agent.ECS + "WebEcsError.ccs"));
		}

		[Fact]
		public void DateRangesCrossMonthAndYearEnds()
		{
			MedicaidNyMain main = new Agent("").Main();
			string[] sRange = new string[500];
			main.GenerateDownloadDateRangeOld("11292026", "12022026", sRange, 0);
			Assert.Equal(new[] { "261129", "261130", "261131", "261201", "261202" }, sRange.Where(s => s != null));
			sRange = new string[500];
			main.GenerateDownloadDateRangeOld("12302026", "01022027", sRange, 0);
			Assert.Equal(new[] { "261230", "261231", "270101", "270102" }, sRange.Where(s => s != null));
			sRange = new string[500];
			main.GenerateDownloadDateRangeOld("2272026", "3012026", sRange, 0);
			Assert.Equal(new[] { "260227", "260228", "260229", "260230", "260231", "260301" }, sRange.Where(s => s != null));

			sRange = new string[500];
			main.GenerateRemittanceDateRangeOld("261130", "261201", sRange, 0);
			Assert.Contains("261130", sRange);
			Assert.Contains("261201", sRange);
			Assert.DoesNotContain("261202", sRange);
			sRange = new string[500];
			main.GenerateRemittanceDateRangeOld("91231", "100101", sRange, 0);
			Assert.Equal("091231", sRange[0]);
			Assert.Contains("100101", sRange);
			Assert.Null(sRange.SkipWhile(s => s != "100101").Skip(1).First());
		}

		[Fact]
		public void ErrorStatusAndDoneFiles()
		{
			Agent agent = new Agent("");
			MedicaidNyMain main = agent.Main();
			main.WriteCaptureFile("Medicaid NY WebEcs Agent Started", 1);
			main.WriteStatusFile("PasswordChange", "pw2");
			main.WriteStatusFile("TrackingNumber", "T1");
			main.WriteStatusFile("TrackingNumber", "T2");
			string sStatus = agent.Read(Agent.ECS + "WebEcsStatus.ccs");
			Assert.Contains("<PasswordChange>pw2</PasswordChange>", sStatus);
			Assert.Contains("<TrackingNumber>T2</TrackingNumber>", sStatus);
			Assert.DoesNotContain("T1", sStatus);

			main.QuitWebEcs();
			Assert.Contains("Agent Finished Successfully</CaptureMessage>", agent.Capture);
			Assert.True(File.Exists(agent.Path(Agent.ECS + "WebEcsDone.ccs")));

			main.WriteCaptureFile("Medicaid NY WebEcs Agent Started", 1);
			main.WriteErrorFile("Login failed, invalid username/password!", MedicaidNyMain.USER_LOGIN_ERROR);
			Assert.Contains("<ErrorCode>5</ErrorCode>", agent.Read(Agent.ECS + "WebEcsError.ccs"));
			main.QuitWebEcs();
			Assert.Contains("Agent Did NOT Finish Successfully</CaptureMessage>", agent.Capture);
		}
	}

	public class DialogTests
	{
		[Fact]
		public void DialogButtonOfTheViewerIsPressed()
		{
			Agent agent = new Agent("");
			MedicaidNyMain main = agent.Main();
			main.WriteCaptureFile("Medicaid NY WebEcs Agent Started", 1);
			main.webScript = new WebScript();
			WebViewer viewer = null;
			Thread ui = new Thread(() =>
			{
				main.webDriver = new WebDriver();
				viewer = new WebViewer(main);
				Application.Run(viewer);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(agent.WaitFor(() => Application.OpenForms.Count > 0, 30));

			AutoDialog.AutoDialog autoDialog = new AutoDialog.AutoDialog(main, null);
			Assert.False(autoDialog.AutomateDialogButtonEx("WebViewer", "Nothing"));
			Assert.True(autoDialog.AutomateDialogButtonEx("WebViewer", "Select"));
			Assert.Contains("Clicking left mouse button at ", agent.Capture);
			Assert.True(autoDialog.AutomateDialogButtonEx("WebViewer", "Exit"));
			Assert.True(ui.Join(30000));
			Assert.True(viewer.IsDisposed);
		}

		[Fact]
		public void FileDownloadIsSeenOrTimesOut()
		{
			Agent agent = new Agent("");
			MedicaidNyMain main = agent.Main();
			string sFolder = agent.Path("downloads");
			Directory.CreateDirectory(sFolder);
			new Thread(() => { Thread.Sleep(1500); File.WriteAllText(Path.Combine(sFolder, "R261201.x12"), "ISA"); }).Start();
			Assert.True(new AutoDialog.AutoDialog.AutoFileDownload(main, null, sFolder, "R261201.x12", "R261201.x12", 10, 0).FileDownloaded());
			Stopwatch watch = Stopwatch.StartNew();
			Assert.False(new AutoDialog.AutoDialog.AutoFileDownload(main, null, sFolder, "R261202.x12", "R261202.x12", 2, 1).FileDownloaded());
			Assert.InRange(watch.ElapsedMilliseconds, 2000, 5000);
		}
	}
}

using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WebEcs.Tests
{
	public class WebsiteTests
	{
		private const string USERS = "ECSUSER Secret#1\nOLDUSER Old#1 expired\nSOONUSER Soon#1 expiring\nSAMEUSER New#2 expired\n";
		private static readonly string[] OUTBOX = { "R261129.x12", "R261130.x12", "R261201.x12", "R261202.x12", "261129.835", "261130.835", "261201.835", "261202.835" };

		private static string Startup(string sUser, string sPassword, string sMode, string sFrom, string sThru)
		{
			return "Username=" + sUser + "\nPassword=" + sPassword + "\nNewPassword=New#2\nTransmitMode=" + sMode + "\nRunMode=0\nBatchType=837\nDownloadFrom=" + sFrom + "\nDownloadThru=" + sThru + "\n";
		}

		[Fact]
		public void LoginFailuresWriteTheErrorFileAndCloseTheWindow()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				string[][] cases = {
					new[] { "ECSUSER", "wrong", "Login failed, invalid username/password!" },
					new[] { "", "Secret#1", "Login failed, no username entered!" },
					new[] { "ECSUSER", "", "Login failed, no password entered!" },
					new[] { "ECSUSER", "Secret#1", "Login failed, confidentiality regulations agreement not checked!" } };
				foreach (string[] failure in cases)
				{
					Agent agent = new Agent(Startup(failure[0], failure[1], "Download", "11302026", "12012026"), site.sUrl);
					if (failure[2].Contains("agreement"))
					{
						string sScript = agent.Path(Agent.ECS + "WebEcsMcdNyScript.ccs");
						File.WriteAllText(sScript, File.ReadAllText(sScript).Replace("AgreeCheckBox=chkAgree", "AgreeCheckBox=chkMissing"));
					}
					Assert.EndsWith("Did NOT Finish Successfully</CaptureMessage>\n</WebEcsCapture>", agent.Run().Replace("\r", ""));
					string sError = agent.Read(Agent.ECS + "WebEcsError.ccs");
					Assert.Contains("<ErrorCode>5</ErrorCode>", sError);
					Assert.Contains(failure[2], sError);
					Assert.Empty(agent.Downloaded());
				}
			}
		}

		[Fact]
		public void PasswordExpiringAndExpiredAreHandled()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				Agent expiring = new Agent(Startup("SOONUSER", "Soon#1", "Download", "12012026", "12012026"), site.sUrl);
				string sCapture = expiring.Run();
				Assert.Contains("Link found, clicking link 'here'", sCapture);
				Assert.Contains("Finished Successfully", sCapture);
				Assert.Equal(new[] { "R261201.x12" }, expiring.Downloaded());

				Agent expired = new Agent(Startup("OLDUSER", "Old#1", "Download", "12012026", "12012026"), site.sUrl);
				sCapture = expired.Run();
				Assert.Contains("Changing password at ePACES website", sCapture);
				Assert.Contains("Finished Successfully", sCapture);
				Assert.Contains("<PasswordChange>New#2</PasswordChange>", expired.Read(Agent.ECS + "WebEcsStatus.ccs"));
				Assert.Contains("OLDUSER New#2", site.Read("users.txt"));
				Assert.Equal(new[] { "R261201.x12" }, expired.Downloaded());

				Agent rejected = new Agent(Startup("SAMEUSER", "New#2", "Download", "12012026", "12012026"), site.sUrl);
				Assert.EndsWith("Did NOT Finish Successfully</CaptureMessage>\n</WebEcsCapture>", rejected.Run().Replace("\r", ""));
				Assert.Contains("Password Change Failed", rejected.Read(Agent.ECS + "WebEcsError.ccs"));
				Assert.DoesNotContain("PasswordChange", rejected.Read(Agent.ECS + "WebEcsStatus.ccs"));
			}
		}

		[Fact]
		public void ClaimUploadSetsTheBatchTypeAndReadsTheSiteAnswer()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				Agent agent = new Agent(Startup("ECSUSER", "Secret#1", "UploadDownload", "261202", ""), site.sUrl);
				Directory.CreateDirectory(agent.Path(Agent.ECS + "McdNyUpload"));
				File.WriteAllText(agent.Path(Agent.ECS + "McdNyUpload/claims.x12"), "ISA*00*claims");
				File.WriteAllText(agent.Path(Agent.ECS + "McdNyUpload/claims2.x12"), "ISA*00*claims2");
				string sCapture = agent.Run();
				foreach (string sFile in new[] { "claims.x12", "claims2.x12" })
				{
					Assert.Contains("to set upload file name '" + agent.Path(Agent.ECS + "McdNyUpload/" + sFile) + "'", sCapture);
				}
				Assert.Equal(2, Regex.Matches(sCapture, "An Error occurred with upload file submission").Count);
				Assert.Contains("Found option '837' for drop box 'ctl00$ContentPlaceHolder1$ddlBatchType'", sCapture);
				Assert.Contains("Cannot answer the Choose File to Upload dialog", sCapture);
				Assert.Contains("An Error occurred with upload file submission", sCapture);
				Assert.Contains("Claims file upload process completed, 0 files have been uploaded", sCapture);
				Assert.Empty(Directory.GetFiles(Path.Combine(site.sData, "inbox")));
				Assert.Equal(new[] { "R261202.x12" }, agent.Downloaded());
			}
		}

		[Fact]
		public void ReportsAreDownloadedForADateRangeAcrossAMonthEnd()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				Agent agent = new Agent(Startup("ECSUSER", "Secret#1", "Download", "11302026", "12012026"), site.sUrl);
				string sCapture = agent.Run();
				Assert.Contains("Login was successful", sCapture);
				Assert.Equal(new[] { "R261130.x12", "R261201.x12" }, agent.Downloaded());
				Assert.Contains("2 Files have now been downloaded", sCapture);
			}
		}

		[Fact]
		public void RemittancesAreDownloadedForADateRange()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				Agent agent = new Agent(Startup("ECSUSER", "Secret#1", "Remittance", "261130", "261201"), site.sUrl);
				agent.Run();
				Assert.Equal(new[] { "261130.835", "261201.835" }, agent.Downloaded());
			}
		}

		[Fact]
		public void AgentExitsThroughItsExitButtonWhenNothingIsInRange()
		{
			using (EmedNy site = new EmedNy(USERS, OUTBOX))
			{
				Agent agent = new Agent(Startup("ECSUSER", "Secret#1", "Download", "01012027", "01022027"), site.sUrl);
				string sCapture = agent.Run().Replace("\r", "");
				Assert.Contains("Clicking button 'Exit' of window 'WebViewer'", sCapture);
				Assert.EndsWith("Medicaid NY WebEcs Agent Finished Successfully</CaptureMessage>\n</WebEcsCapture>", sCapture);
				Assert.False(File.Exists(agent.Path(Agent.ECS + "WebEcsError.ccs")));
				Assert.True(File.Exists(agent.Path(Agent.ECS + "WebEcsDone.ccs")));
				Assert.Empty(agent.Downloaded());
			}
		}
	}
}

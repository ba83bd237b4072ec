using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebEcs.Tests
{
	/// <summary>
	/// The stand-in eMedNY site on 127.0.0.1, with its users and its outbox files.
	/// </summary>
	public class EmedNy : IDisposable
	{
		public readonly string sData = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
		public readonly string sUrl;
		private readonly Process process;

		public EmedNy(string sUsers, params string[] sOutbox)
		{
			Directory.CreateDirectory(System.IO.Path.Combine(sData, "outbox"));
			File.WriteAllText(System.IO.Path.Combine(sData, "users.txt"), sUsers);
			foreach (string sFile in sOutbox)
			{
				File.WriteAllText(System.IO.Path.Combine(sData, "outbox", sFile), "ISA*" + sFile);
			}
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			int iPort = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			sUrl = "http://127.0.0.1:" + iPort + "/";
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmedNySite.exe") + "\" " + iPort + " \"" + sData + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			process.StandardOutput.ReadLine();
		}

		public string Read(string sName)
		{
			return File.ReadAllText(System.IO.Path.Combine(sData, sName));
		}

		public void Dispose()
		{
			process.Kill();
		}
	}

	/// <summary>
	/// A working folder for the agent, holding its startup script and a copy of its web script.
	/// </summary>
	public class Agent
	{
		public const string ECS = "c:\\norrimex\\ecs\\";
		public static readonly string sSource = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
			"../../../../../002_BelneNex/src/BelneNex/EDI/Agents/MedicaidNy2/MedicaidNy2_v2x"));
		public readonly string sFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N"));

		public Agent(string sStartup, string sSiteUrl = "http://127.0.0.1:9/")
		{
			Directory.CreateDirectory(sFolder);
			File.WriteAllText(Path(ECS + "WebEcsStartup.ccs"), sStartup);
			File.WriteAllText(Path(ECS + "WebEcsMcdNyScript.ccs"), System.Text.RegularExpressions.Regex.Replace(
				File.ReadAllText(System.IO.Path.Combine(sSource, "WebEcsMcdNyScript.ccs")), @"https://[a-z]+\.emedny\.org/", sSiteUrl));
		}

		public string Path(string sName)
		{
			return System.IO.Path.Combine(sFolder, sName);
		}

		public string Read(string sName)
		{
			return File.Exists(Path(sName)) ? File.ReadAllText(Path(sName)) : "";
		}

		public string Capture
		{
			get
			{
				using (FileStream stream = new FileStream(Path(ECS + "WebEcsCapture.ccs"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					return new StreamReader(stream).ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Start MedicaidNy2.exe under Mono in the working folder, as the README does.
		/// </summary>
		public Process Start()
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MedicaidNy2.exe") + "\"");
			start.WorkingDirectory = sFolder;
			start.UseShellExecute = false;
			start.EnvironmentVariables["MONO_BROWSER_ENGINE"] = "webkit";
			return Process.Start(start);
		}

		/// <summary>
		/// Start the agent against a site and wait until it ends by itself.
		/// </summary>
		public string Run()
		{
			Process process = Start();
			Assert.True(process.WaitForExit(120000), "agent did not end");
			return Capture;
		}

		public string[] Downloaded()
		{
			return Directory.GetFiles(Path(ECS + "McdNyDownload")).Select(f => System.IO.Path.GetFileName(f)).OrderBy(f => f).ToArray();
		}

		public bool WaitFor(Func<bool> done, int iSeconds)
		{
			for (int i = 0; i < iSeconds * 10; i++)
			{
				if (done())
				{
					return true;
				}
				Thread.Sleep(100);
			}
			return false;
		}

		/// <summary>
		/// The agent's object without its start (which runs the whole agent), in the working folder.
		/// </summary>
		public MedicaidNyMain Main()
		{
			Directory.SetCurrentDirectory(sFolder);
			MedicaidNyMain main = (MedicaidNyMain)FormatterServices.GetUninitializedObject(typeof(MedicaidNyMain));
			main.sTransmitMode = main.sUsername = main.sPassword = main.sDownloadFrom = main.sDownloadThru = "";
			main.sRunMode = "0";
			return main;
		}
	}
}

using System;
using System.Xml;
using SHDocVw;

namespace WebEcs
{
	/// <summary>
	/// Example: drive a page given on the command line (file or http URL) and print what
	/// IeDriver computed from it.
	/// Usage: IeDriverExample.exe URL [message] [edit box] [file type] [link]
	/// </summary>
	public class IeDriverExample
	{
		public static void Main(string[] args)
		{
			string sUrl = args[0];
			string sMessage = args.Length > 1 ? args[1] : "Welcome";
			string sEditBox = args.Length > 2 ? args[2] : "username";
			string sFileType = args.Length > 3 ? args[3] : ".x12";
			string sLink = args.Length > 4 ? args[4] : "";

			XmlTextWriter writer = new XmlTextWriter("IeDriverExample.xml", null);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartElement("IeDriverExample");
			IeDriver ieDriver = new IeDriver(new InternetExplorerClass(), writer);

			Console.WriteLine("URL check passed: " + ieDriver.NavigateToUrl(sUrl, true));
			Console.WriteLine("Page title: " + ieDriver.GetLocationName());
			Console.WriteLine("Message '" + sMessage + "' found: " + ieDriver.CheckPageForMessage(sMessage));

			ieDriver.SetEditBoxValue(sEditBox, "example-user");
			Console.WriteLine("Edit box '" + sEditBox + "' reads back: " + ieDriver.GetEditBoxValue(sEditBox));

			string[] sFileNames = new string[100];
			ieDriver.GetFileNamesAndLinks(sFileNames, new string[100], new string[] { sFileType });
			foreach (string sFileName in sFileNames)
			{
				if (sFileName != null)
				{
					Console.WriteLine("File link: " + sFileName);
				}
			}

			if (sLink.Length > 0)
			{
				Console.WriteLine("Link '" + sLink + "' clicked: " + ieDriver.ClickLink(sLink, true));
				Console.WriteLine("New location: " + ieDriver.GetLocationUrl());
			}

			writer.WriteEndElement();
			writer.Close();
			ieDriver.Quit();
		}
	}
}

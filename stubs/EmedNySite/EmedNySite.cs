// Stand-in for the eMedNY web site (eMedNY eXchange and ePACES), not eMedNY's code: a small
// HttpListener site on 127.0.0.1 that does the site's work for the agent's pages. It checks logins
// against DATA/users.txt ("name password [expired|expiring]" lines), changes expired passwords at
// ePACES, lists DATA/outbox in the InBox (each file answered as an attachment), stores uploaded
// batches in DATA/inbox, and serves DATA/outbox/NAME at /Files/NAME to Basic credentials.
// Usage: mono EmedNySite.exe PORT DATA
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace EmedNySite
{
	public class Site
	{
		private const string BUTTONS = "<form method='post' action='{0}'><input type='image' name='ctl00$ibSendBatch' value='Send Batch' alt='Send Batch'>"
			+ "<input type='image' name='ctl00$ibInBox' value='InBox' alt='InBox'><input type='image' name='ctl00$ibSentBatch' value='Sent Batches' alt='Sent Batches'></form>";

		private static string sData;
		private static readonly Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

		public static void Main(string[] args)
		{
			sData = Path.GetFullPath(args[1]);
			Directory.CreateDirectory(Path.Combine(sData, "outbox"));
			Directory.CreateDirectory(Path.Combine(sData, "inbox"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.AuthenticationSchemeSelectorDelegate = r => r.Url.AbsolutePath.StartsWith("/Files/") ? AuthenticationSchemes.Basic : AuthenticationSchemes.Anonymous;
			listener.Start();
			Console.WriteLine("eMedNY stand-in site at http://127.0.0.1:" + args[0] + "/ with data in " + sData);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					Answer(context.Response, 500, "Server Error in '/' Application.", "<h1>Server Error in '/' Application.</h1><p>" + HttpUtility.HtmlEncode(e.Message) + "</p>");
				}
			}
		}

		//************************************************************
		//   Users: "name password [expired|expiring]" lines
		//************************************************************
		private static Dictionary<string, string[]> Users()
		{
			return File.ReadAllLines(Path.Combine(sData, "users.txt")).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				.Where(f => f.Length >= 2).ToDictionary(f => f[0], f => f);
		}

		private static void SaveUsers(Dictionary<string, string[]> users)
		{
			File.WriteAllLines(Path.Combine(sData, "users.txt"), users.Values.Select(f => string.Join(" ", f)));
		}

		private static void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string sPath = request.Url.AbsolutePath;
			Dictionary<string, string> form = new Dictionary<string, string>();
			Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
			if (request.HttpMethod == "POST")
			{
				ReadForm(request, form, files);
			}
			Cookie session = request.Cookies["EmexSession"];
			string sUser = session == null ? null : session.Value;
			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " user=" + sUser);

			if (sPath == "/Login.aspx" || sPath == "/epaces/Login.aspx")
			{
				Login(request, response, form, sPath.StartsWith("/epaces"));
			}
			else if (sPath.StartsWith("/Files/"))
			{
				HttpListenerBasicIdentity identity = (HttpListenerBasicIdentity)context.User.Identity;
				string[] user;
				string sFile = Path.Combine(sData, "outbox", Path.GetFileName(sPath));
				if (!Users().TryGetValue(identity.Name, out user) || user[1] != identity.Password || !File.Exists(sFile))
				{
					Answer(response, 401, "Not Authorized", "<p>Not Authorized</p>");
					return;
				}
				SendFile(response, sFile);
			}
			else if (sUser == null || !Users().ContainsKey(sUser))
			{
				Answer(response, 200, "Not Authorized", "<p>You are not authorized to view this page. Please log in.</p>");
			}
			else if (sPath == "/epaces/User.aspx")
			{
				ChangePassword(request, response, form, sUser);
			}
			else if (sPath == "/epaces/Home.aspx")
			{
				Answer(response, 200, "ePACES Home", "<p>ePACES home of " + sUser + "</p>");
			}
			else if (form.ContainsKey("ctl00$ibSendBatch"))
			{
				response.Redirect("/SendBatch.aspx");
				response.Close();
			}
			else if (form.ContainsKey("ctl00$ibInBox"))
			{
				response.Redirect("/InBox.aspx");
				response.Close();
			}
			else if (form.ContainsKey("ctl00$ibSentBatch"))
			{
				response.Redirect("/SentBatch.aspx");
				response.Close();
			}
			else if (sPath == "/")
			{
				string sChanged = request.QueryString["changed"] == "1" ? "<p>Your password has been changed.</p>" : "";
				Answer(response, 200, "eMedNY eXchange", sChanged + "<p>Welcome to eMedNY eXchange, " + sUser + ".</p>" + string.Format(BUTTONS, "/"));
			}
			else if (sPath == "/InBox.aspx")
			{
				Answer(response, 200, "eMedNY eXchange InBox", string.Format(BUTTONS, "InBox.aspx") + "<table>" + string.Concat(
					new DirectoryInfo(Path.Combine(sData, "outbox")).GetFiles().OrderBy(f => f.Name).Select(f => "<tr><td><a href='Download.aspx?file="
					+ HttpUtility.UrlEncode(f.Name) + "'>" + f.Name + "</a></td><td>" + f.LastWriteTime.ToString("MM/dd/yyyy") + "</td></tr>")) + "</table>");
			}
			else if (sPath == "/Download.aspx")
			{
				SendFile(response, Path.Combine(sData, "outbox", Path.GetFileName(request.QueryString["file"])));
			}
			else if (sPath == "/SendBatch.aspx")
			{
				SendBatch(request, response, form, files);
			}
			else if (sPath == "/SentBatch.aspx")
			{
				Answer(response, 200, "eMedNY eXchange Sent Batches", string.Format(BUTTONS, "SentBatch.aspx") + string.Concat(
					new DirectoryInfo(Path.Combine(sData, "inbox")).GetFiles().OrderBy(f => f.Name).Select(f => "<p><a href='SentBatch.aspx'>" + f.Name + "</a></p>")));
			}
			else
			{
				Answer(response, 404, "The resource cannot be found", "<p>The resource cannot be found.</p>");
			}
		}

		//************************************************************
		//   Login at eXchange or ePACES
		//************************************************************
		private static void Login(HttpListenerRequest request, HttpListenerResponse response, Dictionary<string, string> form, bool bEpaces)
		{
			string sMessage = "";
			if (request.HttpMethod == "POST")
			{
				string sName, sPassword;
				string[] user;
				form.TryGetValue("ctl00$ContentPlaceHolder1$txtUserName", out sName);
				form.TryGetValue("ctl00$ContentPlaceHolder1$txtPassword", out sPassword);
				if (string.IsNullOrEmpty(sName))
				{
					sMessage = "Please enter your user name.";
				}
				else if (string.IsNullOrEmpty(sPassword))
				{
					sMessage = "Please enter your password.";
				}
				else if (!form.ContainsKey("ctl00$ContentPlaceHolder1$chkAgree"))
				{
					sMessage = "You must agree to the confidentiality regulations to log in.";
				}
				else if (!Users().TryGetValue(sName, out user) || user[1] != sPassword)
				{
					sMessage = "Invalid user name or password.";
				}
				else
				{
					response.SetCookie(new Cookie("EmexSession", sName, "/"));
					string sState = user.Length > 2 ? user[2] : "";
					if (sState == "expired")
					{
						response.Redirect("/epaces/User.aspx?user=" + HttpUtility.UrlEncode(sName));
						response.Close();
					}
					else if (sState == "expiring" && !bEpaces)
					{
						Answer(response, 200, "eMedNY eXchange", "<p>Your password will expire in 5 days. Please change it at ePACES.</p><p>Click <a href='/'>here</a> to continue.</p>");
					}
					else
					{
						response.Redirect(bEpaces ? "/epaces/Home.aspx" : "/");
						response.Close();
					}
					return;
				}
			}
			string sButton = bEpaces ? "btnEpacesLogin" : "btnLogin";
			Answer(response, 200, bEpaces ? "ePACES Login" : "eMedNY eXchange Login", "<p><b>" + sMessage + "</b></p><form method='post' action='" + (bEpaces ? "/epaces/" : "/") + "Login.aspx'>"
				+ "<p>User Name <input type='text' name='ctl00$ContentPlaceHolder1$txtUserName'></p>"
				+ "<p>Password <input type='password' name='ctl00$ContentPlaceHolder1$txtPassword'></p>"
				+ "<p><input type='checkbox' name='ctl00$ContentPlaceHolder1$chkAgree'> I have read and agree to the Confidentiality Regulations</p>"
				+ "<p><input type='submit' name='ctl00$ContentPlaceHolder1$" + sButton + "' value='Log In'></p></form>");
		}

		//************************************************************
		//   ePACES password change of the logged in user
		//************************************************************
		private static void ChangePassword(HttpListenerRequest request, HttpListenerResponse response, Dictionary<string, string> form, string sUser)
		{
			if (request.QueryString["user"] != sUser)
			{
				Answer(response, 200, "Not Authorized", "<p>You are not authorized to view this page.</p>");
				return;
			}
			string sMessage = "Your password has expired. Please choose a new password.";
			if (request.HttpMethod == "POST")
			{
				Dictionary<string, string[]> users = Users();
				string sCurrent, sNew, sConfirm;
				form.TryGetValue("ctl00$ContentPlaceHolder1$txtCurrentPassword", out sCurrent);
				form.TryGetValue("ctl00$ContentPlaceHolder1$txtNewPassword", out sNew);
				form.TryGetValue("ctl00$ContentPlaceHolder1$txtConfirmPassword", out sConfirm);
				if (sCurrent != users[sUser][1] || string.IsNullOrEmpty(sNew) || sNew != sConfirm || sNew == sCurrent)
				{
					sMessage = "Password change failed: check the current password and give a new password twice.";
				}
				else
				{
					users[sUser] = new[] { sUser, sNew };
					SaveUsers(users);
					response.Redirect("/?changed=1");
					response.Close();
					return;
				}
			}
			Answer(response, 200, "ePACES Change Password", "<p>" + sMessage + "</p><form method='post' action='User.aspx?user=" + HttpUtility.UrlEncode(sUser) + "'>"
				+ "<p>Current Password <input type='password' name='ctl00$ContentPlaceHolder1$txtCurrentPassword'></p>"
				+ "<p>New Password <input type='password' name='ctl00$ContentPlaceHolder1$txtNewPassword'></p>"
				+ "<p>Confirm Password <input type='password' name='ctl00$ContentPlaceHolder1$txtConfirmPassword'></p>"
				+ "<p><input type='submit' name='ctl00$ContentPlaceHolder1$btnChangePassword' value='Change Password'></p></form>");
		}

		//************************************************************
		//   Send Batch: store an X12 batch in the inbox
		//************************************************************
		private static void SendBatch(HttpListenerRequest request, HttpListenerResponse response, Dictionary<string, string> form, Dictionary<string, byte[]> files)
		{
			string sMessage = "";
			if (request.HttpMethod == "POST")
			{
				byte[] bBatch;
				string sType;
				form.TryGetValue("ctl00$ContentPlaceHolder1$ddlBatchType", out sType);
				if (!files.TryGetValue("ctl00$ContentPlaceHolder1$fuBatchFile", out bBatch) || bBatch.Length == 0)
				{
					sMessage = "<p>An error occurred while submitting your batch: no file was chosen.</p>";
				}
				else if (!latin1.GetString(bBatch).TrimStart().StartsWith("ISA"))
				{
					sMessage = "<p>Your batch was rejected: the file is not an X12 batch.</p>";
				}
				else
				{
					string sReference = DateTime.Now.ToString("yyMMddHHmmssfff");
					File.WriteAllBytes(Path.Combine(sData, "inbox", sType + "-" + form["filename"] + "-" + sReference), bBatch);
					sMessage = "<p>Your batch was successfully submitted. Reference Id: <b>" + sReference + "</b></p>";
				}
			}
			Answer(response, 200, "eMedNY eXchange Send Batch", string.Format(BUTTONS, "SendBatch.aspx") + sMessage
				+ "<form method='post' enctype='multipart/form-data' action='SendBatch.aspx'><p>Batch Type <select name='ctl00$ContentPlaceHolder1$ddlBatchType'>"
				+ "<option value='270'>270 Eligibility Request</option><option value='276'>276 Claim Status Request</option>"
				+ "<option value='837P'>837 Professional Claims</option><option value='837I'>837 Institutional Claims</option></select></p>"
				+ "<p>File <input type='file' name='ctl00$ContentPlaceHolder1$fuBatchFile'></p>"
				+ "<p><input type='image' id='ctl00_ContentPlaceHolder1_ibSendBatchSubmit' name='ctl00$ContentPlaceHolder1$ibSendBatchSubmit' value='Send' alt='Send'></p></form>");
		}

		//************************************************************
		//   Form fields: url-encoded, or multipart with files
		//************************************************************
		private static void ReadForm(HttpListenerRequest request, Dictionary<string, string> form, Dictionary<string, byte[]> files)
		{
			string sBody = new StreamReader(request.InputStream, latin1).ReadToEnd();
			string sContentType = request.ContentType ?? "";
			if (!sContentType.StartsWith("multipart/form-data"))
			{
				NameValueCollection fields = HttpUtility.ParseQueryString(sBody, Encoding.UTF8);
				foreach (string sKey in fields.AllKeys.Where(k => k != null))
				{
					form[sKey] = fields[sKey];
				}
				return;
			}
			string sBoundary = "--" + sContentType.Substring(sContentType.IndexOf("boundary=") + 9).Trim('"');
			foreach (string sPart in sBody.Split(new[] { sBoundary }, StringSplitOptions.None))
			{
				int iHeaderEnd = sPart.IndexOf("\r\n\r\n");
				if (iHeaderEnd < 0)
				{
					continue;
				}
				string sHeader = sPart.Substring(0, iHeaderEnd);
				string sContent = sPart.Substring(iHeaderEnd + 4);
				sContent = sContent.EndsWith("\r\n") ? sContent.Substring(0, sContent.Length - 2) : sContent;
				string sName = HeaderValue(sHeader, "name");
				string sFileName = HeaderValue(sHeader, "filename");
				if (sFileName == null)
				{
					form[sName] = Encoding.UTF8.GetString(latin1.GetBytes(sContent));
				}
				else
				{
					files[sName] = latin1.GetBytes(sContent);
					form["filename"] = Path.GetFileName(sFileName);
				}
			}
		}

		private static string HeaderValue(string sHeader, string sName)
		{
			int iAt = sHeader.IndexOf(" " + sName + "=\"");
			if (iAt < 0)
			{
				return null;
			}
			iAt += sName.Length + 3;
			return sHeader.Substring(iAt, sHeader.IndexOf('"', iAt) - iAt);
		}

		private static void SendFile(HttpListenerResponse response, string sFile)
		{
			if (!File.Exists(sFile))
			{
				Answer(response, 404, "The resource cannot be found", "<p>The resource cannot be found.</p>");
				return;
			}
			byte[] bFile = File.ReadAllBytes(sFile);
			response.ContentType = "application/octet-stream";
			response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(sFile));
			response.OutputStream.Write(bFile, 0, bFile.Length);
			response.Close();
		}

		private static void Answer(HttpListenerResponse response, int iStatus, string sTitle, string sBody)
		{
			byte[] bPage = Encoding.UTF8.GetBytes("<html><head><title>" + sTitle + "</title></head><body>" + sBody + "</body></html>");
			response.StatusCode = iStatus;
			response.ContentType = "text/html; charset=utf-8";
			response.OutputStream.Write(bPage, 0, bPage.Length);
			response.Close();
		}
	}
}

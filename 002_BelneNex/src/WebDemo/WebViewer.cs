/*
 * Drives a WebBrowser control taken from main.webDriver through a claims website. It loads the
 * login page, signs in (changing the password first when a user or home page appears), then either
 * uploads the files of the upload folder, one per visit of the upload page, or downloads the files
 * listed for a date range. Control moves by swapping DocumentCompleted handlers: each handler
 * checks that the expected page loaded, detaches itself, attaches the handler for the next page
 * and starts the navigation. Uploads and downloads run on worker threads that sleep and pass this
 * form's title and button texts to AutoDialog.AutomateDialogButtonEx, and the matching click
 * handlers do the browser work. Counters, file names, the wait time and the login details are
 * shared through the MedicaidNyMain instance given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace WebEcs
{
	using AutoDialog;

	public class WebViewer : Form
	{
private WebBrowser webBrowser;

/// <summary>
/// File holding the wait before pressing Upload, in milliseconds, as integer text; the constructor
/// reads it and the UploadFile handler rewrites it.
/// </summary>
private const string WEB_ECS_MCDNY_WAIT_UPLOAD = "c:\\norrimex\\ecs\\WebEcsMcdNyWaitUpload.ccs";

/// <summary>
/// Codes passed with WriteErrorFile to classify a failure; this class uses USER_LOGIN_ERROR,
/// URL_ACCESS_ERROR, WEBSITE_ERROR and TRANSFER_ERROR.
/// </summary>
public const int UNDEFINED_ERROR = 0;
public const int OS_VERSION_ERROR = 1;
public const int IE_VERSION_ERROR = 2;
public const int URL_ACCESS_ERROR = 3;
public const int PAGE_LOAD_ERROR = 4;
public const int USER_LOGIN_ERROR = 5;
public const int WEBSITE_ERROR = 6;
public const int TRANSFER_ERROR = 7;
public const int INSTALL_ERROR = 8;
public const int EXCEPTION_ERROR = 9;
public const int USER_ABORT_ERROR = 10;

private Button batchButton;
private IContainer components;
private Button downloadButton;
private Button exitButton;
private MedicaidNyMain main;
private Button selectButton;

private Button uploadButton;

/// <summary>
/// Starts true and is set by LoggedInToWebsite; the login handlers dispose the form when that check
/// has left it false.
/// </summary>
private bool bLoggedIn = true;

private bool bOkToDelete = false;

/// <summary>
/// Chooses how SubmitUploadFile submits: a mouse click at the submit offsets when true, a driver
/// click on the submit button when false, which is its starting value.
/// </summary>
private bool bMouseClickSubmit = false;

/// <summary>
/// Set by UploadedEcsClaimFile when the page shows the server error text; the UploadFile handler
/// clears it and retries the same file with a longer wait.
/// </summary>
private bool bServerError = false;

// Index of the next file of the upload folder to upload
private int iUploadFile = 0;

/// <summary>
/// Screen offsets of the page's file-select control from the form's top-left corner; the
/// constructor replaces these defaults according to the display DPI.
/// </summary>
private int iSelectButtonX = 420;

private int iSelectButtonY = 220;

/// <summary>
/// Offsets of the submit control, used only when bMouseClickSubmit is true.
/// </summary>
private int iSubmitButtonX = 675;

private int iSubmitButtonY = 245;

/// <summary>
/// Worker threads that run the static AutoUpload and AutoDownload with main as their argument. A
/// Thread can be started only once, so the upload code puts a new Thread here before each further
/// file or retry.
/// </summary>
private Thread tAutoUpload = new Thread(AutoUpload);
private Thread tAutoDownload = new Thread(AutoDownload);

/// <summary>
/// Disposes the designer components only when called from Dispose() rather than a finalizer, then
/// lets Form release the window and its child controls.
/// </summary>
protected override void Dispose(bool disposing)
{
    if (disposing && (components != null))
    {
	components.Dispose();
    }
	base.Dispose(disposing);
}

/// <summary>
/// Lays out the docked browser and five 5x5 buttons at the top left. The form text WebViewer and
/// the button texts Select, Upload, Download and Exit are the same strings the worker threads pass
/// to AutomateDialogButtonEx. webBrowser is not created here, so it must be assigned before this
/// runs.
/// </summary>
private void InitializeComponent()
{
	this.batchButton = new System.Windows.Forms.Button();
	this.selectButton = new System.Windows.Forms.Button();
	this.uploadButton = new System.Windows.Forms.Button();
	this.downloadButton = new System.Windows.Forms.Button();
	this.exitButton = new System.Windows.Forms.Button();
	this.SuspendLayout();
	this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
	this.webBrowser.Location = new System.Drawing.Point(0, 0);
	this.webBrowser.MinimumSize = new System.Drawing.Size(50, 50);
	this.webBrowser.Name = "webBrowser";
	this.webBrowser.Size = new System.Drawing.Size(823, 602);
	this.webBrowser.TabIndex = 0;
	this.batchButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.batchButton.Location = new System.Drawing.Point(0, 0);
	this.batchButton.Name = "batchButton";
	this.batchButton.Size = new System.Drawing.Size(5, 5);
	this.batchButton.TabIndex = 2;
	this.batchButton.Text = "Batch";
	this.batchButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
	this.batchButton.UseVisualStyleBackColor = true;
	this.selectButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.selectButton.Location = new System.Drawing.Point(0, 10);
	this.selectButton.Name = "selectButton";
	this.selectButton.Size = new System.Drawing.Size(5, 5);
	this.selectButton.TabIndex = 2;
	this.selectButton.Text = "Select";
	this.selectButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
	this.selectButton.UseVisualStyleBackColor = true;
	this.uploadButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.uploadButton.Location = new System.Drawing.Point(0, 20);
	this.uploadButton.Name = "uploadButton";
	this.uploadButton.Size = new System.Drawing.Size(5, 5);
	this.uploadButton.TabIndex = 2;
	this.uploadButton.Text = "Upload";
	this.uploadButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
	this.uploadButton.UseVisualStyleBackColor = true;
	this.downloadButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.downloadButton.Location = new System.Drawing.Point(0, 30);
	this.downloadButton.Name = "downloadButton";
	this.downloadButton.Size = new System.Drawing.Size(5, 5);
	this.downloadButton.TabIndex = 2;
	this.downloadButton.Text = "Download";
	this.downloadButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
	this.downloadButton.UseVisualStyleBackColor = true;
	this.exitButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.exitButton.Location = new System.Drawing.Point(0, 40);
	this.exitButton.Name = "exitButton";
	this.exitButton.Size = new System.Drawing.Size(5, 5);
	this.exitButton.TabIndex = 2;
	this.exitButton.Text = "Exit";
	this.exitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
	this.exitButton.UseVisualStyleBackColor = true;
	this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.ClientSize = new System.Drawing.Size(823, 602);
    this.Controls.Add(this.webBrowser);
    this.Controls.Add(this.batchButton);
    this.Controls.Add(this.selectButton);
    this.Controls.Add(this.uploadButton);
    this.Controls.Add(this.downloadButton);
    this.Controls.Add(this.exitButton);
    this.Name = "WebViewer";
    this.Text = "WebViewer";
    this.ResumeLayout(false);
}

/// <summary>
/// Wires the form and starts the login sequence. The browser comes from main.webDriver, so the
/// driver's page calls and this form's DocumentCompleted handlers act on the same control.
/// </summary>
public WebViewer(MedicaidNyMain mainIn)
{
    this.main = mainIn;
    webBrowser = main.webDriver.GetWebBrowser();
    // Must follow the assignment above: InitializeComponent sets properties on webBrowser and
    // would throw NullReferenceException on a null field.
    this.InitializeComponent();
    webBrowser.Visible = true;
    selectButton.Click   += new EventHandler(this.selectButton_Click);
    uploadButton.Click   += new EventHandler(this.uploadButton_Click);
    this.downloadButton.Click += new EventHandler(this.downloadButton_Click);
    this.exitButton.Click  += new EventHandler(this.exitButton_Click);
    // A Graphics for window handle zero covers the whole screen, so the device caps read below are
    // the display's DPI; the HDC is released before the Graphics is disposed.
    Graphics graphic =Graphics.FromHwnd(IntPtr.Zero);
    IntPtr dc = graphic.GetHdc();
    // LOGPIXELSX and LOGPIXELSY
    int iDpiX = NativeWin32.GetDeviceCaps(dc, 88);
    int iDpiY = NativeWin32.GetDeviceCaps(dc, 90);
    graphic.ReleaseHdc(dc);
    graphic.Dispose();
    // 120 and 144 DPI use the same offsets. Any other value, such as 96, or mixed X and Y values,
    // falls to the 420/220 and 675/245 defaults.
    if(iDpiX == 120 && iDpiY == 120)
    {
	iSelectButtonX = 435;
	iSelectButtonY = 260;
	iSubmitButtonX = 675;
	iSubmitButtonY = 285;
    }
    else if(iDpiX == 144 && iDpiY == 144)
    {
	iSelectButtonX = 435;
	iSelectButtonY = 260;
	iSubmitButtonX = 675;
	iSubmitButtonY = 285;
    }
    else
    {
	iSelectButtonX = 420;
	iSelectButtonY = 220;
	iSubmitButtonX = 675;
	iSubmitButtonY = 245;
    }
    main.WriteCaptureFile("iDpiX = " + iDpiX + ", iDpiY = " + iDpiY + "", 0);
    main.WriteCaptureFile("iSelectButtonX = " + iSelectButtonX + ", iSelectButtonY = " + iSelectButtonY + "", 0);
    // A wait saved by an earlier run overrides main's value, so a wait grown after server errors
    // carries over to the next run; the text must parse as an integer or Convert.ToInt32 throws
    // out of the constructor.
    if(File.Exists(WEB_ECS_MCDNY_WAIT_UPLOAD))
    {
	main.iWaitUpload = Convert.ToInt32(File.ReadAllText(WEB_ECS_MCDNY_WAIT_UPLOAD));
	main.WriteCaptureFile("Read Wait Upload Time from File: " + main.iWaitUpload, 0);
    }
    // Attached before navigating so that the first DocumentCompleted of the login page reaches it.
    webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_MainPage);
    this.NavigateToWebsite();
}

/// <summary>
/// Deletes every file in the download folder so that only files of this run end up there. GetFiles
/// runs outside the try, so a missing folder throws to the caller; inside, the first file that
/// cannot be deleted ends the loop and is logged.
/// </summary>
public void EmptyDownloadFolder()
{
    DirectoryInfo dir = new DirectoryInfo(main.webScript.DownloadDirectory);
    FileInfo[] files = dir.GetFiles("*.*");

    try
	{
	    main.WriteCaptureFile("Emptying download directory of previously downloaded files", 0);
	    foreach(FileInfo file in files)
	    {
		file.Delete();
	    }
	}
	catch(Exception exc)
	{
	    main.WriteExceptionError("Could not empty download folder", exc);
	}
}
/// <summary>
/// Triggered by AutoDownload once per file; clicks the link named by main.sViewerFileName, which
/// the thread sets just before.
/// </summary>
private void downloadButton_Click(object sender, EventArgs e)
{
    DownloadNextFile();
}

/// <summary>
/// Triggered at the end of AutoDownload; closes the form.
/// </summary>
private void exitButton_Click(object sender, EventArgs e)
{
    LogoutFromWebsite();
}

/// <summary>
/// Fills main.sViewerFileNames with the page's download links for the chosen types and dates. With
/// an empty thru date the from date becomes both ends and is put in slot 0 of sViewerDateRange.
/// Otherwise the range is filled by the remittance or the download helper, depending on the
/// transmit mode.
/// </summary>
public void GenerateDownloadFileList()
{
    try
    {
	main.WriteActivityFile("Searching for files available for downloading");
	main.WriteCaptureFile("Searching for files available for downloading", 0);
		main.WriteCaptureFile("sDownloadThru length is '" + main.sDownloadThru.Length + " ", 0);
		main.WriteCaptureFile("sDownloadThru is '" + main.sDownloadThru + " ", 0);
	if(main.sDownloadThru.Length == 0)
	{
	    main.sDownloadThru = main.sDownloadFrom;
	    main.WriteCaptureFile("Searching by date '" + main.sDownloadFrom + "'", 0);
	    main.sViewerDateRange[0] = main.sDownloadFrom;
	}
	else
	{
	    main.WriteCaptureFile("Using date range for file download from '" + main.sDownloadFrom + "' to '" + main.sDownloadThru + "'", 0);
	if(main.CheckIfDoingRemittance(main.sTransmitMode) == true)
	   {
	     main.GenerateRemittanceDateRangeOld(main.sDownloadFrom, main.sDownloadThru, main.sViewerDateRange,0);
	   }
	   else
	   {
	     main.GenerateDownloadDateRangeOld(main.sDownloadFrom, main.sDownloadThru, main.sViewerDateRange,0);
	   }
	    main.WriteCaptureFile("Searching by range from '" + main.sDownloadFrom + "' thru '" + main.sDownloadThru + "'", 0);
	}
	main.webDriver.GetFileLinksByAnchorAndRange(main.sViewerFileNames, main.sDownloadTypeList, main.sViewerDateRange);
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Could not search for files for downloading", exc);
    }
}

/// <summary>
/// Resets the count and hands the list to AutoDownload on tAutoDownload; this returns at once, and
/// that Thread can be started only once per form.
/// </summary>
public void DownloadFiles()
{
    main.iFilesDownloaded = 0;
    main.WriteCaptureFile("Begin looping through file name links for downloading", 0);
    tAutoDownload.Start(main);
}

public void DownloadNextFile()
{
    main.WriteCaptureFile("Clicking link to download file '" + main.sViewerFileName + "'", 0);
    main.webDriver.ClickLink(main.sViewerFileName);
}

/// <summary>
/// Runs on tAutoDownload. For each non-empty name it clears the dialog flags left from the previous
/// file, stores the trimmed name, triggers Download so the link is clicked, waits two seconds and
/// builds an AutoFileDownload for the download folder. A file counts only when FileDownloaded
/// reports it and no confirm-save-as dialog was caught. After the list it triggers Exit, which
/// disposes the form.
/// </summary>
public static void AutoDownload(object oObject)
{
    MedicaidNyMain main = (MedicaidNyMain)oObject;
    
    AutoDialog autoDialog = new AutoDialog(main, null);
    
    foreach(string sFileName in main.sViewerFileNames)
    {
        // Null and empty entries are skipped, so a partly filled array is handled.
        if(sFileName != null && sFileName.Length > 0)
	{
	    main.bFileDownloadDialog = false;
	    main.bSaveFileAsDialog = false;
	    main.bDownloadCompleteDialog = false;
	    main.autoIePopUp.CaughtConfirmSaveAsDialog = false;
	    
	    main.WriteActivityFile("Attempting to download file '" + sFileName + "'");

	    // Trailing spaces are dropped, so a name stored as 'ABC  ' is clicked and saved as 'ABC'.
	    main.sViewerFileName = sFileName.TrimEnd(' ');
            autoDialog.AutomateDialogButtonEx("WebViewer", "Download");
            
	    Thread.Sleep(2000);
	    AutoDialog.AutoFileDownload autoFileDownload = 
		new AutoDialog.AutoFileDownload(main, main.autoIePopUp, main.webScript.DownloadDirectory, 
		main.sViewerFileName, main.sViewerFileName, 30, main.iFilesDownloaded);
	     
	    if(autoFileDownload.FileDownloaded() && !main.autoIePopUp.CaughtConfirmSaveAsDialog)
	    {
		main.WriteActivityFile("File '" + main.sViewerFileName + "' downloaded");
		main.iFilesDownloaded++;
	    }
	    main.WriteCaptureFile("" + main.iFilesDownloaded + " Files have now been downloaded", 0);
	    Thread.Sleep(1000);
        }
    }
    autoDialog.AutomateDialogButtonEx("WebViewer", "Exit");
}

/// <summary>
/// Fills the login form only when NavigatedToWebsite sees no retrieval error: username, password,
/// agreement checkbox, then the login button. The password is logged masked. The resulting page is
/// judged later by the LoginPage handler.
/// </summary>
public void LoginToWebsite()
{
    try
    {
	if(NavigatedToWebsite())
	{
	    main.WriteActivityFile("Logging in to Medicaid NY website");
	    
	    main.WriteCaptureFile("Setting username edit box '" + main.webScript.UsernameEditBox + "' with username '" + main.sUsername + "'", 0);
	    main.webDriver.SetEditBoxValue(main.webScript.UsernameEditBox, main.sUsername);
	    
	    main.WriteCaptureFile("Setting password edit box '" + main.webScript.PasswordEditBox + "' with password '********'", 0);
	    main.webDriver.SetEditBoxValue(main.webScript.PasswordEditBox, main.sPassword);

	    main.WriteCaptureFile("Checking Confidentiality Regulations Agreement '" + main.webScript.AgreeCheckBox + "'", 0);
	    main.webDriver.ClickCheckbox(main.webScript.AgreeCheckBox);

	    main.WriteCaptureFile("Clicking Button '" + main.webScript.EmexLoginButton + "' to login to eMedNY exchange", 0);
	    main.webDriver.ClickButton(main.webScript.EmexLoginButton);
	}
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot Login to website", exc);
    }
}

/// <summary>
/// Judges the page after login. A password-expiry notice is passed first by clicking its continue
/// link. The four failure messages are then checked in order, and the first match logs a
/// USER_LOGIN_ERROR. Every false return, an exception included, sets bLoggedIn false.
/// </summary>
public bool LoggedInToWebsite()
{
    try
    {
	if(main.webDriver.CheckPageForMessage(main.webScript.PasswordExpiringMessage))
	{
	    main.WriteCaptureFile("Password will expire message seen, continuing to next page", 0);
	    main.webDriver.ClickLink(main.webScript.HereToContinueLink);
	}
	main.WriteCaptureFile("Checking for login success", 0);
	if(main.webDriver.CheckPageForError(main.webScript.LoginFailedMessage))
	{
	    main.WriteErrorFile("Login failed, invalid username/password!", USER_LOGIN_ERROR);
	    main.WriteActivityFile("Login failed, invalid username/password!");

	    main.WriteCaptureFile("Cannot login: Invalid username or password", 0);
	    bLoggedIn = false;
	    return false;
	}
	else if(main.webDriver.CheckPageForError(main.webScript.NoUsernameMessage))
	{
	    main.WriteErrorFile("Login failed, no username entered!", USER_LOGIN_ERROR);
	    main.WriteActivityFile("Login failed, no username entered!");

	    main.WriteCaptureFile("Cannot login: no username entered", 0);
	    bLoggedIn = false;
	    return false;
	}
	else if(main.webDriver.CheckPageForError(main.webScript.NoPasswordMessage))
	{
	    main.WriteErrorFile("Login failed, no password entered!", USER_LOGIN_ERROR);
	    main.WriteActivityFile("Login failed, no password entered!");

	    main.WriteCaptureFile("Cannot login: no password entered", 0);
	    bLoggedIn = false;
	    return false;
	}
	else if(main.webDriver.CheckPageForError(main.webScript.NoAgreementMessage))
	{
	    main.WriteErrorFile("Login failed, confidentiality regulations agreement not checked!", USER_LOGIN_ERROR);
	    main.WriteActivityFile("Login failed, confidentiality regulations agreement not checked!");

	    main.WriteCaptureFile("Cannot login: Invalid username or password", 0);
	    bLoggedIn = false;
	    return false;
	}
	
	main.WriteActivityFile("Login was successful!");
	main.WriteCaptureFile("Login was successful", 0);
	bLoggedIn = true;
	return true;
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot Login to website", exc);
	bLoggedIn = false;
	return false;
    }
}

/// <summary>
/// True when the location contains the user URL followed by the username, compared without case, or
/// equals the home URL exactly. Example: with username abc, a location holding the user URL plus
/// ABC matches. A not-authorized location name logs an error and returns false, as does any other
/// page.
/// </summary>
public bool CheckForEpacesWebPage()
{
    try
    {
	string sLocUrl = main.webDriver.GetLocationUrl();
	main.WriteCaptureFile("Current location URL is '" + sLocUrl + "'", 0);
	string sLocName = main.webDriver.GetLocationName();
	main.WriteCaptureFile("Current location name is '" + sLocName + "'", 0);

	string sCompareUrl = main.webScript.EpacesWebsiteUserUrl + main.sUsername;
	if(sLocUrl.ToUpper().IndexOf(sCompareUrl.ToUpper()) >= 0)
	{
	    return true;
	}
	else if(sLocUrl.Equals(main.webScript.EpacesWebsiteHomeUrl) == true)
	{
	    return true;
	}
	else if(sLocName.Equals(main.webScript.NotAuthorizedLocName) == true)
	{
	    main.WriteActivityFile("Not Authorized to view web page");
	    main.WriteCaptureFile("Not Authorized to view web page", 0);
	    
	    main.WriteErrorFile("Not Authorized to view web page", USER_LOGIN_ERROR);
	    return false;
	}
	return false;
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot check for ePACES web page", exc);
	return false;
    }
}

/// <summary>
/// Fills the current, new and confirm fields (the new password twice) and submits. True only means
/// no exception was thrown; the ClickedHere handler decides from the next page whether the change
/// worked.
/// </summary>
public bool ChangeLoginPasswordAtEpaces()
{
    bool retVal = true;
    try
    {
	main.WriteActivityFile("Changing password at ePACES website");
	main.WriteCaptureFile("Changing password at ePACES website", 0);

	main.WriteCaptureFile("Setting current password edit box '" + main.webScript.CurrentPasswordEditBox + "' with '********'", 0);
	main.webDriver.SetEditBoxValue(main.webScript.CurrentPasswordEditBox, main.sPassword);
	main.WriteCaptureFile("Setting new password edit box '" + main.webScript.NewPasswordEditBox + "' with '********'", 0);
	main.webDriver.SetEditBoxValue(main.webScript.NewPasswordEditBox, main.sNewPassword);
	main.WriteCaptureFile("Setting confirm password edit box '" + main.webScript.ConfirmPasswordEditBox + "' with '********'", 0);
	main.webDriver.SetEditBoxValue(main.webScript.ConfirmPasswordEditBox, main.sNewPassword);

	// Submit Change Password Details
	main.WriteCaptureFile("Clicking Button '" + main.webScript.SubmitPasswordButton + "' to change password", 0);
	main.webDriver.ClickButton(main.webScript.SubmitPasswordButton);

    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot change password on ePACES website", exc);
	retVal = false;
    }
    return retVal;
}

/// <summary>
/// Clicks the send-batch button; the UploadPage handler confirms the arrival.
/// </summary>
public void NavigateToUploadPage()
{
    try
    {
	main.WriteActivityFile("Navigating to Send Batch page");
	main.WriteCaptureFile("Navigating to Send Batch page", 0);
	main.webDriver.ClickButton(main.webScript.SendBatchButton);
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot access Send Batch page", exc);
    }
}

/// <summary>
/// True only when the location equals the base URL plus the upload page, ignoring case, so extra
/// query text makes it false. The "Navigated" log line is written before the check.
/// </summary>
public bool NavigatedToUploadPage()
{
    string sPageUrl = main.webScript.EmexWebsiteUrl + main.webScript.FileUploadPage;
    try
    {
	main.WriteActivityFile("Navigated to upload page " + sPageUrl);
	main.WriteCaptureFile("Navigated to upload page " + sPageUrl, 0);
	string sUrl = main.webDriver.GetLocationUrl();
	if(sUrl.ToUpper().CompareTo(sPageUrl.ToUpper()) == 0)
	{
	    return true;
	}
	else
	{
	    return false;
	}
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot access '" + sPageUrl + "' ", exc);
	return false;
    }
}

/// <summary>
/// Reaches the download page by clicking the in-box button; the built URL only appears in the log
/// messages.
/// </summary>
public void NavigateToDownloadPage()
{
    string sPageUrl = main.webScript.EmexWebsiteUrl + main.webScript.FileDownloadPage;
    try
    {
	main.WriteActivityFile("Navigating to download page " + sPageUrl);
	main.WriteCaptureFile("Navigating to download page " + sPageUrl, 0);
	main.webDriver.ClickButton(main.webScript.InBoxButton);
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot access '" + sPageUrl + "' ", exc);
    }
}

/// <summary>
/// Same exact, case-insensitive URL test as NavigatedToUploadPage, for the download page.
/// </summary>
public bool NavigatedToDownloadPage()
{
    string sPageUrl = main.webScript.EmexWebsiteUrl + main.webScript.FileDownloadPage;
    try
    {
	main.WriteActivityFile("Navigated to download page " + sPageUrl);
	main.WriteCaptureFile("Navigated to download page " + sPageUrl, 0);
	string sUrl = main.webDriver.GetLocationUrl();
	if(sUrl.ToUpper().CompareTo(sPageUrl.ToUpper()) == 0)
	{
	    return true;
	}
	else
	{
	    return false;
	}
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot access '" + sPageUrl + "' ", exc);
	return false;
    }
}

/// <summary>
/// Loads the login page. The run mode only changes the log line; the URL is the same in both modes.
/// </summary>
public void NavigateToWebsite()
{
    string sUrl = main.webScript.EmexWebsiteUrl + main.webScript.WebsiteLoginPage;
    try
    {
	
	if(main.sRunMode.Equals("0") == true)
	{
	    main.WriteCaptureFile("Running in Production Mode", 0);
	}
	else
	{
	    main.WriteCaptureFile("Running in Testing Mode", 0);
	}
	main.WriteActivityFile("Navigating to URL " + sUrl);
	main.WriteCaptureFile("Navigating to URL " + sUrl, 0);
	main.webDriver.NavigateToUrl(sUrl);
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot access '" + sUrl + "' ", exc);
    }
}

/// <summary>
/// Only looks for the URL-not-retrieved message, so any page without it, even an unexpected one,
/// counts as reached.
/// </summary>
public bool NavigatedToWebsite()
{
    string sUrl = main.webScript.EmexWebsiteUrl + main.webScript.WebsiteLoginPage;
    try
    {
	if(main.webDriver.CheckPageForError(main.webScript.UrlNotRetrievedMessage) == true)
	{
	    main.WriteErrorFile("Cannot access '" + sUrl + "' !", URL_ACCESS_ERROR);
	    main.WriteActivityFile("The URL could not be retrieved!");
	    main.WriteCaptureFile("The URL could not be retrieved, Cannot connect to ECS Website", 0);
	    
	    return false;
	}
	else
	{
	    main.WriteActivityFile("The URL was retrieved");
	    main.WriteCaptureFile("The URL was retrieved", 0);
	    return true;
	}
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Cannot check URL retrieval", exc);
	return false;
    }
}

/// <summary>
/// Runs on tAutoUpload for main.sCurrentUploadFile. It waits two seconds, triggers Select so the
/// form clicks the file control, calls WaitForFileUpload(30), then sleeps iWaitUpload milliseconds
/// before triggering Upload. A larger iWaitUpload gives the page more time before the submit.
/// </summary>
public static void AutoUpload(object oObject)
{
    MedicaidNyMain main = (MedicaidNyMain)oObject;
    
    AutoDialog autoDialog = new AutoDialog(main, null);
    AutoDialog.AutoFileUpload autoFileUpload = 
				new AutoDialog.AutoFileUpload(main, main.ieDriver, main.sCurrentUploadFile);
	    
    Thread.Sleep(2000);
    main.WriteCaptureFile("Auto Select Button", 0);
    autoDialog.AutomateDialogButtonEx("WebViewer", "Select");
    autoFileUpload.WaitForFileUpload(30);
    Thread.Sleep(main.iWaitUpload);
    main.WriteCaptureFile("Auto Upload Button", 0);
    autoDialog.AutomateDialogButtonEx("WebViewer", "Upload");
}

/// <summary>
/// Clicks the page's file-select control with a real mouse click at the form position plus the DPI
/// offsets. Example: a form at (100, 50) on a 96 DPI display gives (520, 270). The cursor is
/// clipped to the form during the click and released afterwards.
/// </summary>
public void SelectUploadFile()
{
    main.WriteCaptureFile("Setting edit box '" + main.webScript.UploadFileEditBox + "' to set upload file name '" + main.sCurrentUploadFile + "'", 0);
    this.Cursor = new Cursor(Cursor.Current.Handle);
    Point origin = this.Location;
    Cursor.Position = new Point(origin.X + iSelectButtonX, Location.Y + iSelectButtonY);
    Cursor.Clip   = new Rectangle(Location, Size);
    main.ClickLeftMouseButtonGeneric(Cursor.Position.X, Cursor.Position.Y);
    Cursor.Clip = Rectangle.Empty;

}

/// <summary>
/// With bMouseClickSubmit false, the driver clicks the submit button and the UploadFile handler is
/// attached to judge the result; the mouse branch attaches no handler.
/// </summary>
public void SubmitUploadFile()
{
    if(bMouseClickSubmit)
    {
	main.WriteCaptureFile("Setting edit box '" + main.webScript.UploadFileEditBox + "' to set upload file name '" + main.sCurrentUploadFile + "'", 0);
        this.Cursor = new Cursor(Cursor.Current.Handle);
        Point origin = this.Location;
        Cursor.Position = new Point(origin.X + iSubmitButtonX, Location.Y + iSubmitButtonY);
        Cursor.Clip   = new Rectangle(Location, Size);
        main.ClickLeftMouseButtonGeneric(Cursor.Position.X, Cursor.Position.Y);
        Cursor.Clip = Rectangle.Empty;
    }
    else
    {
	main.WriteCaptureFile("Clicking submit batch button '" + main.webScript.SubmitBatchButton + "' to upload file", 0);
	main.webDriver.ClickButton(main.webScript.SubmitBatchButton);
	webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_UploadFile);
    }
   
}

/// <summary>
/// Reads the page after a submit and returns true only on the success message. Success raises
/// iFilesUploaded, sets bOkToDelete and, when a reference-id paragraph is present, writes its bold
/// text to the status file as the tracking number. Rejection, submission errors and the server
/// error text are logged with TRANSFER_ERROR or WEBSITE_ERROR. Only the server error sets
/// bServerError.
/// </summary>
public bool UploadedEcsClaimFile()
{
    try
    {
	bool bResult = false;
	
	// Check results of upload
	main.WriteCaptureFile("Checking for file upload success", 0);
	
	if(main.webDriver.CheckPageForMessage(main.webScript.SubmitSuccessMessage))
	{
	    main.WriteCaptureFile("File upload was successful", 0);
	    
	    // Increment claims file uploaded
	    main.iFilesUploaded++;
	    main.WriteCaptureFile("" + main.iFilesUploaded + " Files have been uploaded", 0);
	    
	    main.WriteCaptureFile("Deleting " + main.sCurrentUploadFile + " from upload folder", 0);
	    
	    bOkToDelete = true;
	    // Retrieve Tracking Number for Transmission
	    if(main.webDriver.CheckPageForMessage(main.webScript.ReferenceIdMessage))
	    {
		string sTrackingNumber = main.webDriver.GetBoldTextContentsInParagraph(main.webScript.ReferenceIdMessage);
		main.WriteStatusFile(WebEcsBase.WEB_ECS_TRACKING_NUMBER, sTrackingNumber);
	    }
	   bResult = true;
	}
	else if(main.webDriver.CheckPageForMessage(main.webScript.SubmitRejectedMessage))
	{
	    main.WriteActivityFile("Claims file was rejected due to improper format");

	    main.WriteCaptureFile("Claims file was rejected due to improper format", 0);
	    main.WriteErrorFile("Claims file was rejected due to improper format", TRANSFER_ERROR);
	    bResult =  false;
	}
	else if(main.webDriver.CheckPageForMessage(main.webScript.SubmitErrorMessage))
	{
	    main.WriteCaptureFile("An Error occurred with upload file submission", 0);
	    
	    if(main.webDriver.CheckPageForMessage(main.webScript.SubmitUnavailableMessage))
	    {
		main.WriteActivityFile("Inbound batch submission is currently unavailable");

		main.WriteCaptureFile("Inbound batch submission is currently unavailable", 0);
		main.WriteErrorFile("Inbound batch submission is currently unavailable", WEBSITE_ERROR);
	        
	    }
	    bResult =  false;
	}
	else if(main.webDriver.CheckPageForMessage("Server Error in '/' Application."))
	{
	    
	    main.WriteActivityFile("Server Error occurred with upload file submission");

	    main.WriteCaptureFile("Server Error occurred with upload file submission", 0);
	    main.WriteErrorFile("Server Error occurred with upload file submission", WEBSITE_ERROR);
	    bServerError = true;
	    bResult =  false;
	}
	else
	{
	    main.WriteCaptureFile("Could not determine if file upload was successful", 0);
	    bResult =  false;
	}

	main.WriteActivityFile("Claims file uploaded process complete");
	main.WriteCaptureFile("Claims file upload process completed, " + main.iFilesUploaded + " files have been uploaded", 0);
	
	return bResult;
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Could not complete file upload process", exc);
	return false;
    }
}

/// <summary>
/// Starts one upload per visit of the upload page. The folder is listed again on each call and
/// files[iUploadFile] is taken, so the index relies on the listing keeping the same order and
/// contents between visits. When the index reaches the count, nothing starts and true is still
/// returned.
/// </summary>
public bool UploadEcsClaimFiles()
{
    try
    {
	// Upload Claims Files
	DirectoryInfo dir = new DirectoryInfo(main.webScript.UploadDirectory);
	FileInfo[] files = dir.GetFiles("*.*");

	// The count restarts only before the first file, so it adds up across visits.
	if(iUploadFile == 0)
	{
	    main.iFilesUploaded = 0;
	}

	// One file a visit of the upload page: the next one follows this one's answer
	if(iUploadFile < files.Length)
	{
	    FileInfo file = files[iUploadFile];
	    iUploadFile++;
	    main.sCurrentUploadFile = file.FullName;

	    // Record File Upload Attempt
	    main.WriteActivityFile("Attempting to upload claims file '" + main.sCurrentUploadFile + "'");
	    main.WriteCaptureFile("Attempting to upload claims file '" + main.sCurrentUploadFile + "'", 0);
	    
	    // Set Batch Type in Select Box Before Choosing file
	    main.WriteCaptureFile("Setting batch type selection '" + main.webScript.BatchTypeSelectBox + "' to '" + main.sBatchType + "'", 0);
	     // The batch type is set before the worker thread starts selecting the file.
	     main.webDriver.SetDropBoxValueAlternate(main.webScript.BatchTypeSelectBox, main.sBatchType);
	    // tAutoUpload must be an unstarted Thread here; the UploadFile handler puts a new one in
	    // place before each later visit.
	    tAutoUpload.Start(main);
	}
	return true;
    }
    catch(Exception exc)
    {
	main.WriteExceptionError("Could not complete file upload process", exc);
	return false;
    }
}

/// <summary>
/// Disposes the form; no request is sent to the site here.
/// </summary>
public void LogoutFromWebsite()
{
    base.Dispose();
}

private void selectButton_Click(object sender, EventArgs e)
{
    SelectUploadFile();
}

private void uploadButton_Click(object sender, EventArgs e)
{
    SubmitUploadFile();
}

/// <summary>
/// First step of the chain. Once the login page loads without a retrieval error, the handler swaps
/// to the LoginPage handler before filling the form, so the page that follows the login click
/// reaches it.
/// </summary>
private void webBrowser_DocumentCompleted_MainPage(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    if(NavigatedToWebsite())
    {
	webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_MainPage);
	webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_LoginPage);
	LoginToWebsite();
    }
}

/// <summary>
/// Handles pages after the login click. A page containing "here" has that link clicked and this
/// handler detached. A user or home page leads to the password change with ClickedHere attached. A
/// good login goes on to the upload or download page by transmit mode. A failed login disposes the
/// form.
/// </summary>
private void webBrowser_DocumentCompleted_LoginPage(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    if(main.webDriver.CheckPageForMessage("here"))
    {
	webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_LoginPage);
	main.webDriver.ClickLink("here");
    }
    if(CheckForEpacesWebPage())
    {
	// Removing a handler that was already removed does nothing, so the earlier detach above is
	// harmless.
	webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_LoginPage);
	webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_ClickedHere);
	ChangeLoginPasswordAtEpaces();
    }
    else if(LoggedInToWebsite())
    {
	// Upload mode is checked first, then download, then remittance, which also uses the download
	// page. When none matches, no handler is attached and the chain ends.
	webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_LoginPage;

	if(main.CheckIfDoingUpload(main.sTransmitMode) == true)
	{
	    NavigateToUploadPage();
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_UploadPage;
	}
	else if(main.CheckIfDoingDownload(main.sTransmitMode) == true)
	{
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_DownloadPage;
	    NavigateToDownloadPage();
	}
	else if(main.CheckIfDoingRemittance(main.sTransmitMode) == true)
	{
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_DownloadPage;
	    NavigateToDownloadPage();
	}
    }
    else if(!bLoggedIn)
    {
	base.Dispose();
    }
}

/// <summary>
/// Runs once, on the page after the password change. Without the success message the form is
/// disposed. On success the new password is stored in the status file and in main, then the same
/// login check and mode branches as the LoginPage handler follow.
/// </summary>
private void webBrowser_DocumentCompleted_ClickedHere(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_ClickedHere;
    if(!main.webDriver.CheckPageForMessage(main.webScript.PasswordChangeSuccessMessage))
    {
	main.WriteErrorFile("Password Change Failed", USER_LOGIN_ERROR);
	main.WriteActivityFile("Password Change Failed");
	main.WriteCaptureFile("Password Change Failed", 0);
	base.Dispose();
	return;
    }
    // Record Password Change Has Been Made in Status File
    main.WriteStatusFile(WebEcsBase.WEB_ECS_PASSWORD_CHANGE, main.sNewPassword);
    // Record Changed Password in Current Transmission
    main.sPassword = main.sNewPassword;
    if(LoggedInToWebsite())
    {
	// The LoginPage handler was already detached when this handler was attached; removing it again
	// does nothing.
	webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_LoginPage;

	if(main.CheckIfDoingUpload(main.sTransmitMode) == true)
	{
	    NavigateToUploadPage();
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_UploadPage;
	}
	else if(main.CheckIfDoingDownload(main.sTransmitMode) == true)
	{
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_DownloadPage;
	    NavigateToDownloadPage();
	}
	else if(main.CheckIfDoingRemittance(main.sTransmitMode) == true)
	{
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_DownloadPage;
	    NavigateToDownloadPage();
	}
    }
    else if(!bLoggedIn)
    {
	base.Dispose();
    }
}

/// <summary>
/// Starts the next file only when the location is exactly the upload page; other loads leave the
/// handler attached for the next event.
/// </summary>
private void webBrowser_DocumentCompleted_UploadPage(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    main.webDriver.WaitForPageLoad();

    if(NavigatedToUploadPage())
    {
	webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_UploadPage;
	UploadEcsClaimFiles();
    }
}

/// <summary>
/// Judges a submit, then picks the next step: a server error retries the same file; otherwise it
/// moves to the next file, to the download page, or stops.
/// </summary>
private void webBrowser_DocumentCompleted_UploadFile(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    main.webDriver.WaitForPageLoad();

    if(NavigatedToUploadPage())
    {
	webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_UploadFile;
	 
	UploadedEcsClaimFile();
	if(bServerError == true)
	{
	     
	    bServerError = false;
	    // Upload the same file again
	    iUploadFile--;
	    webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_UploadPage;
	    
	    // A new Thread is needed because the finished one cannot be started again.
	    tAutoUpload = new Thread(AutoUpload);
	    // Each retry adds 5000 ms. Example: starting at 20000, two retries give 25000 and 30000; a
	    // third gives 35000, which is over 30000, so 30000 is saved and the application exits.
	    // Otherwise GoBack returns to the upload page, whose load reaches the re-attached
	    // UploadPage handler with the decremented index.
	    main.iWaitUpload += 5000;
	    main.WriteCaptureFile("Attempting to Upload File With Increased Wait Time: " + main.iWaitUpload, 0);
	    if(main.iWaitUpload > 30000)
	    {
		main.WriteCaptureFile("Write Wait Upload Time to File: 30000", 0);
		File.WriteAllText(WEB_ECS_MCDNY_WAIT_UPLOAD, "30000");
		Application.Exit();
	    }else
	    {
		main.webDriver.GoBack();
	    }
	}
	else
	{
	    // A wait above 5000 ms is saved so the next run starts with it; 5000 or less leaves the
	    // file unchanged.
	    if(main.iWaitUpload > 5000)
	    {
		main.WriteCaptureFile("Write Wait Upload Time to File: " + main.iWaitUpload, 0);
		File.WriteAllText(WEB_ECS_MCDNY_WAIT_UPLOAD, main.iWaitUpload.ToString());
	    }
	    
	    // Upload the next file of the upload folder, if there is one
	    if(iUploadFile < new DirectoryInfo(main.webScript.UploadDirectory).GetFiles("*.*").Length)
	    {
		webBrowser.DocumentCompleted += this.webBrowser_DocumentCompleted_UploadPage;
		tAutoUpload = new Thread(AutoUpload);
		NavigateToUploadPage();
	    }
	    else if(main.CheckIfDoingDownload(main.sTransmitMode) == true)
	    {
		// After the last file, download mode continues on the download page; when the download
		// check fails, the chain stops here.
		webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted_DownloadPage);
		NavigateToDownloadPage();
	    }
	}
    }
}

/// <summary>
/// Once on the download page, it empties the folder, lists the links, then starts the download
/// thread, in that order so the thread only sees this run's list and files.
/// </summary>
private void webBrowser_DocumentCompleted_DownloadPage(object sender, WebBrowserDocumentCompletedEventArgs e)
{
    if(NavigatedToDownloadPage())
    {
	webBrowser.DocumentCompleted -= this.webBrowser_DocumentCompleted_DownloadPage;
	EmptyDownloadFolder();
	GenerateDownloadFileList();
	DownloadFiles();
    }
}
	}
}

using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

using WebEngine;
using AutoDialog;

namespace WebEcs
{
    public class MedicaidNyMain : WebEcsBase
    {
        //*************************
        //       Constants
        //*************************
        #region

        #endregion //Constants

        //*************************
        //    Public Variables
        //*************************
        #region

        public int iFilesUploaded = 0;
        /// <summary>
        /// Number of filled entries in sDownloadTypeList; when it is zero at that point in the
        /// constructor, a single default extension is placed in the first slot and this becomes 1.
        /// </summary>
        public int iDownloadTypeCount = 0;
        /// <summary>
        /// Running count of files seen arriving in the download folder. DownloadEcsReportFiles
        /// resets it to zero, and WaitForFileDownload compares it with the folder's file count and
        /// raises it to that count when the folder grows.
        /// </summary>
        public int iFilesDownloaded = 0;
 
        /// <summary>
        /// Dialog flags polled by WaitForFileDownload. The download loops clear all three before
        /// each link click, and whenever WaitForFileDownload finds one set it restarts its
        /// 20-second countdown and clears it again. Code in this class only ever assigns false to
        /// them.
        /// </summary>
        public bool bFileDownloadDialog = false;
        public bool bSaveFileAsDialog = false;
        public bool bDownloadCompleteDialog = false;

        /// <summary>
        /// Outcome of an ePACES login started from CheckForEpacesWebPage; AutomateWebsite ends the
        /// session when an attempt was made and it failed.
        /// </summary>
        public bool bEpacesLoginAttempted = false;
        public bool bEpacesLoginSuccess = false;
        /// <summary>
        /// Set only together, by HandlePasswordChangeRequest, when the Emex page was reached after
        /// a password change but the second login failed; that pair makes AutomateWebsite stop
        /// before any transfer.
        /// </summary>
        public bool bEmexReloginAttempted = false;
        public bool bEmexReloginSuccess = false;

        public string[] sViewerDateRange = new string[500];
        public string[] sViewerFileNames = new string[500];
        public string sViewerFileName = "";
        public int iWaitUpload = 5000;
        public string[] sFileUploadList = new string[100];
        /// <summary>
        /// Full path of the file UploadEcsClaimFiles is currently submitting or deleting; after the
        /// method returns it still holds the last file handled.
        /// </summary>
        public string sCurrentUploadFile = "";
        /// <summary>
        /// Extensions handed to GetFileNamesByAnchorAndRange to select download links; the array
        /// has 100 slots and unfilled slots stay null.
        /// </summary>
        public string[] sDownloadTypeList = new string[100];

        //*************************
        // WebEcs api objects
        //*************************
        #region

        //*************************
        //  WebDriver api objects
        //*************************
        #region

        public IeDriver ieDriver = null;
        /// <summary>
        /// Created in the constructor and given the inherited capture writer before the viewer form
        /// starts.
        /// </summary>
        public WebEngine.WebDriver webDriver = null;
        /// <summary>
        /// The form run as the application's main window; Application.Run in the constructor blocks
        /// on it until it closes.
        /// </summary>
        public WebViewer webViewer = null;
        /// <summary>
        /// Created and initialized in the constructor before the folder checks, because every URL,
        /// control name, message text and directory used later is read from this object.
        /// </summary>
        public WebEngine.WebScript webScript = null;
        #endregion

        
        //*************************
        //   AutoDialog api Objects
        //*************************
        #region

        public AutoDialog.AutoIePopUp autoIePopUp = null;
        #endregion

        #endregion //WebEcs Api Objects

        #endregion //Public Variables

    
        //*************************
        //   These are Constructor
        //*************************
        #region

        //************************************************************
        //   Access Magic
        //   - Set the current thread to STA Thread
        //   - Enable Window Visual Styles
        //   - Create the WebEcs Application
        //************************************************************
        [STAThread]
        private static void Main(String[] args)
        {
            // Visual styles and the text rendering default must be set before the first window is
            // created, since SetCompatibleTextRenderingDefault throws once a window exists. The
            // STA attribute gives the thread the single-threaded apartment that Windows Forms and
            // COM-based browser hosting need. The constructor does all the work, including the
            // message loop, so Main ends when the viewer form closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new MedicaidNyMain();
        }

        //************************************************************
        //   Setup WebEcs Object
        //   - Read the WebEcs Script file to get the configuration
        //   - Create the WebDriver Api Object and initialize it
        //   - Create a WebViewer Control and run as an Application
        //************************************************************
        public MedicaidNyMain()
        {
            //*************************
            //   Start Activity Log
            //*************************
            WriteActivityFile("Medicaid NY WebEcs Agent Started");
            // Setup runs in a fixed order: startup script, default download type, web script,
            // folders, OS and registry settings, dialog helper, abort checker, web driver, and
            // finally the viewer loop. Everything before Application.Run must finish first,
            // because the session methods read webScript's URLs, control names and folders while
            // the form is running.
            WriteCaptureFile("Medicaid NY WebEcs Agent Started", 1);

            //********************************
            //   Load startup script file
            //********************************
            LoadStartupScript();

            //********************************************************
            //   Setup download list automatically if not configured
            //********************************************************
            if (iDownloadTypeCount == 0) {

                // A default is chosen only when no download type is configured: remittance mode
                // searches for .835 links and every other mode for .x12 links, in each case as a
                // single entry.
                if (CheckIfDoingRemittance(sTransmitMode))
                {
                    sDownloadTypeList[0] = ".835";
                    iDownloadTypeCount = 1;
                }
                else
                {
                    sDownloadTypeList[0] = ".x12";
                    iDownloadTypeCount = 1;
                }
            }

            //**********************************************
            //   Initilizing Web Script and IE Driver Api
            //**********************************************
            WriteCaptureFile("Initializing Web Script", 0);

            // Must run before the directory checks below, which read UploadDirectory and
            // DownloadDirectory from this object.
            webScript = new WebScript();
            webScript.InitializeWebScript();

            //********************************
            //   Create upload and download 
            //   folders if they do not exist
            //********************************
            if (!Directory.Exists(webScript.UploadDirectory))
            {
                // Both staging folders are created on first run; the upload and download methods
                // later list and delete files in them without checking that they exist.
                Directory.CreateDirectory(webScript.UploadDirectory);
            }

            if (!Directory.Exists(webScript.DownloadDirectory))
            {
                Directory.CreateDirectory(webScript.DownloadDirectory);
            }
        
            
            //**********************************************
            //   Make submitter specific OS changes
            //**********************************************
            InitializeOsSpecifics();

            //**********************************************
            //   Set downloadt directory in registry
            //**********************************************
            SetDownloadDirectoryInRegistry(webScript.DownloadDirectory);

            //**********************************************
            //   Set domain as trusted site in registry
            //**********************************************
            SetDomainAsTrustedSiteInRegistry();


            //**************************************
            //   Disable IE blocking popup blocker
            //**************************************
            DisableIePopupBlocker();

            //**********************************************
            //   Create an autodialog object
            //**********************************************
            autoIePopUp = new AutoIePopUp(this, null, "MedicaidNy2.exe", "MedicaidNy2.vshost.exe");

            //************************************
            //   Start checkthread until finished
            //************************************
            CheckForUserAbort checker = new CheckForUserAbort(this, null);

            
            //*************************************
            //    Create Web Engine API Object
            //*************************************
            WriteCaptureFile("Initializing Web Driver", 0);

            // The driver is created after the registry and popup settings are in place and is
            // handed the inherited XmlCaptureWriter for its capture log.
            webDriver = new WebDriver();
            webDriver.InitializeCaptureLog(XmlCaptureWriter);

            //*******************************
            //    Start Form as Application
            //*******************************
            webViewer = new WebViewer(this);
            // Blocks here until the viewer form closes; QuitWebEcs below therefore runs once, at
            // shutdown, and judges success by whether the error file exists by then.
            Application.Run(webViewer);

            //*****************************
            //    Exiting Application
            //*****************************
            QuitWebEcs();
        }

        #endregion //Constructor

        //************************************************************
        //   Automate the ECS Website
        //   - Navigate to the Website 
        //   - Login to the Website landing page
        //   - Handle Password Change Request
        //   - Upload the data file
        //   - Navigate to file download Page
        //   - Download Response Report files
        //   - Navigate back to home page
        //   - Logout from the Website
        //************************************************************
        public void AutomateWebsite()
        {
            //*********************************
            //   Navigate To Website
            //*********************************
            if (NavigateToWebsite() && LoginToWebsite())
            {
                //*********************************
                //   Check For Password Change
                //   Also Relogin if needed
                //*********************************
                HandlePasswordChangeRequest();

                //********************************** 
                //   Forget about everything if
                //   ePACES or emex fail to login
                //**********************************
                if (bEpacesLoginAttempted && !bEpacesLoginSuccess)
                {
                    // An ePACES login that was attempted and failed, or a failed Emex relogin
                    // after a password change, ends the session here, so no transfer runs and
                    // LogoutFromWebsite is skipped. When the browser was never on an ePACES page
                    // both flags stay false and the session continues.
                    return;
                } 
                else if (bEmexReloginAttempted && !bEmexReloginSuccess)
                {
                    return;
                }

                //*********************************
                //   Process an ECS claim upload
                //*********************************
                if (CheckIfDoingUpload(sTransmitMode))
                {
                    // Each transfer step is chosen on its own from sTransmitMode, so one run can
                    // upload and then download; the upload's return value is not checked before
                    // the downloads.
                    UploadEcsClaimFiles();
                }

                //************************************
                //   Process an ECS report download
                //************************************
                if (CheckIfDoingDownload(sTransmitMode) && NavigateToDownloadPage())
                {
                    // Each download phase navigates to the download page again and returns to the
                    // inbox afterwards, so report and remittance downloads both start from the
                    // same page.
                    DownloadEcsReportFiles();
                    NavigateBackToMainPage();
                }


                //************************************
                //   Process a remittance download
                //************************************
                if (CheckIfDoingRemittance(sTransmitMode)  && NavigateToDownloadPage())
                {
                    // Runs only if NavigateToDownloadPage succeeds, and that method returns true
                    // whenever navigation throws no exception, without checking the page that
                    // loaded.
                    DownloadRemittanceFiles();
                    NavigateBackToMainPage();
                }

                //********************************
                //   Logout of the WebSite
                //********************************
                LogoutFromWebsite();
            }
        }

        //************************************************************
        //   Set Domain As Trusted Site in Windows Registry
        //   - Open the Internet Settings zone map domain keys
        //   - Create the domain keys if they do not exist
        //   - Mark https for the sub domains as trusted
        //   - Close the registry
        //************************************************************
        //* Registry Error Checked 
        //************************************************************
        public void SetDomainAsTrustedSiteInRegistry()
        {
            // Writes per-user Internet zone map keys so that https on the domain's emex and www
            // hosts falls in zone 2, the Trusted Sites zone. Keys that already exist are left as
            // they are, so an existing https value is never overwritten. Any registry failure is
            // logged and startup continues.
            RegistryKey reg = null;
            RegistryKey reg1 = null;
            RegistryKey reg2 = null;

            try
            {
                //*******************************
                //   Setup domain as trusted site
                //   Open Registry for Read/Write
                //*******************************
                WriteCaptureFile("Setting domain as trusted site in Windows registry", 0);

                //**************************
                //   Open Internet Settings 
                //**************************
                reg = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org", true);

                // Opened for write when present; when absent, the parent domain key is created and
                // closed at once, because only the host subkeys below receive values.
                if (reg == null)
                {
                    reg = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org");
                    reg.Close();
                }

                //*************
                //   Check 1
                //*************
                reg1 = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org" + "\\" + "emex", true);

                // The https value is set only on a newly created subkey; an existing emex subkey
                // keeps whatever values it already has, even if it has no https value.
                if (reg1 == null)
                {
                    reg1 = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org" + "\\" + "emex");
                    // RegistryKey.SetValue stores an int as a DWORD value.
                    reg1.SetValue("https", 2);
                    reg1.Close();
                }

                //*************
                //   Check 3
                //*************
                reg2 = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org" + "\\" + "www", true);

                // Same rule as for the emex subkey: when missing, create it, set https to zone 2
                // and close it.
                if (reg2 == null)
                {
                    reg2 = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap\\Domains" + "\\" + "emedny.org" + "\\" + "www");
                    reg2.SetValue("https", 2);
                    reg2.Close();
                }
            }
            catch (Exception e)
            {
                // A failure here does not stop startup; the constructor goes on to disable the
                // popup blocker and start the viewer.
                WriteExceptionError("Cannot set domain as a trusted site in Windows registry", e);
            }
            finally
            {
                // Each handle that is not null is closed here, whether or not the block above
                // already closed it, and handles left null by an early exception are skipped.
                if (reg != null)
                {
                    reg.Close();
                }
                if (reg1 != null)
                {
                    reg1.Close();
                }
                if (reg2 != null)
                {
                    reg2.Close();
                }
            }
        }




        //************************************************************
        //   Navigate To The Website
        //   - Check if certification error page, stop before login
        //   - Check if website was retrieved
        //   - Return true if page was retrieved and loaded
        //************************************************************
        public bool NavigateToWebsite()
        {
            //*********************
            //    Start Main
            //*********************
            string sWebsiteUrl = webScript.EmexWebsiteUrl + webScript.WebsiteLoginPage;

            // Three separate checks each return false when they fail: the navigation itself, a
            // certificate error page, and a not-retrieved page. Only when all three pass does the
            // method return true, and AutomateWebsite then tries to log in.
            try
            {
                //***********************
                //   Check Run Mode
                //***********************
                if (sRunMode.Equals("0"))
                {
                    // sRunMode only changes the message logged here; navigation and every later
                    // step are the same in both modes. A null sRunMode throws on Equals, which is
                    // reported as a failure to access the URL.
                    WriteCaptureFile("Running in Production Mode", 0);
                }
                else
                {
                    WriteCaptureFile("Running in Testing Mode", 0);
                }

                //*********************
                //   Start Website
                //*********************
                WriteActivityFile("Navigating to URL " + sWebsiteUrl);
                WriteCaptureFile("Navigating to URL " + sWebsiteUrl, 0);

                // The URL is the Emex base address joined with the login page name from the web
                // script.
                ieDriver.NavigateToUrl(sWebsiteUrl, true);


                // Short pause before the page is inspected; the certificate and retrieval checks
                // read whatever page the driver holds at that moment.
                Thread.Sleep(1000);
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot access '" + sWebsiteUrl + "' ", e);
                return false;
            }

            //*************************************************
            //   Check website for Certification Error Page
            //*************************************************
            try
            {
                WriteCaptureFile("Checking for security certification error page", 0);

                // The certificate check runs before the retrieval check, so a certificate page is
                // reported as a certificate problem with the URL access error code and no login is
                // attempted.
                if (ieDriver.CheckPageForError(webScript.CertificateErrorMessage))
                {
                    WriteErrorFile("Cannot access '" + sWebsiteUrl + "', website certificate is not valid!", URL_ACCESS_ERROR);
                    WriteActivityFile("The website certificate is not valid!");

                    WriteCaptureFile("Certification error page seen, not continuing to website", 0);
                    Thread.Sleep(1000);

                    return false;
                }
                else
                {
                    WriteCaptureFile("Certification error page not seen", 0);
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot check for certificate error", e);
                return false;
            }

            //*************************************************
            //    Check Website For Page Retreived 
            //    - If not retrieved log error and exit
            //    - If retreved log success
            //*************************************************
            try
            {
                // Only a page showing the not-retrieved text counts as unreachable; any other page
                // counts as retrieved, so success here is the absence of this text rather than a
                // check for an expected page.
                if (ieDriver.CheckPageForError(webScript.UrlNotRetrievedMessage))
                {
                    WriteErrorFile("Cannot access '" + sWebsiteUrl + "' !", URL_ACCESS_ERROR);
                    WriteActivityFile("The URL could not be retrieved!");

                    WriteCaptureFile("The URL could not be retrieved, Cannot connect to ECS Website", 0);
                    Thread.Sleep(1000);

                    return false;
                }
                else 
                {
                    WriteActivityFile("The URL was retrieved");

                    WriteCaptureFile("The URL was retrieved", 0);
                    Thread.Sleep(1000);

                    return true;
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot check URL retrieval", e);
                return false;
            }
        }

        //************************************************************
        //    Login to the Emex Website
        //    - Type the username, password and click the login button 
        //    - Log messages as we go along
        //************************************************************
        public bool LoginToWebsite()
        {
            // Fills username and password, ticks the agreement box and clicks the Emex login
            // button, then classifies the resulting page. HandlePasswordChangeRequest calls this
            // method again for the relogin, by which time sPassword holds the new password.
            try
            {
                WriteActivityFile("Logging in to Medicaid NY website");

                WriteCaptureFile("Setting username edit box '" + webScript.UsernameEditBox + 
                                 "' with username '" + sUsername + "'", 0);
                ieDriver.SetEditBoxValue(webScript.UsernameEditBox, sUsername);
                
                WriteCaptureFile("Setting password edit box '" + webScript.PasswordEditBox + 
                                 "' with password '********'", 0);
                ieDriver.SetEditBoxValue(webScript.PasswordEditBox, sPassword);

                WriteCaptureFile("Checking Confidentiality Regulations Agreement '" + webScript.AgreeCheckBox + "'", 0);
                // The agreement box must be ticked before the click; the NoAgreementMessage check
                // below catches the page that results when it is not.
                ieDriver.ClickCheckbox(webScript.AgreeCheckBox, false);

                WriteCaptureFile("Clicking Button '" + webScript.EmexLoginButton + "' to login to eMedNY exchange", 0);
                ieDriver.ClickButton(webScript.EmexLoginButton, true);
                
                Thread.Sleep(1000);
                
                //************************
                //    Password Expiring 
                //************************
                if (ieDriver.CheckPageForMessage(webScript.PasswordExpiringMessage))
                {
                    // An expiring-password notice can appear between login and the landing page;
                    // clicking its continue link moves past it before the failure checks run, and
                    // the notice is not treated as an error.
                    WriteCaptureFile("Password will expire message seen, continuing to next page", 0);
                    ieDriver.ClickLink(webScript.HereToContinueLink, true);
                }  
                Thread.Sleep(1000);

                //************************
                //    Determine results 
                //************************
                WriteCaptureFile("Checking for login success", 0);
                // Known failure texts are tested in a fixed order and the first one found decides
                // the error written; a page that shows none of them counts as a successful login.
                if (ieDriver.CheckPageForError(webScript.LoginFailedMessage))
                {
                    WriteErrorFile("Login failed, invalid username/password!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, invalid username/password!");

                    WriteCaptureFile("Cannot login: Invalid username or password", 0);
                    Thread.Sleep(1000);

                    // A false result stops AutomateWebsite before password handling and transfers,
                    // and LogoutFromWebsite is not called.
                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoUsernameMessage))
                {
                    WriteErrorFile("Login failed, no username entered!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, no username entered!");

                    WriteCaptureFile("Cannot login: no username entered", 0);
                    Thread.Sleep(1000);

                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoPasswordMessage))
                {
                    WriteErrorFile("Login failed, no password entered!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, no password entered!");

                    WriteCaptureFile("Cannot login: no password entered", 0);
                    Thread.Sleep(1000);

                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoAgreementMessage))
                {
                    WriteErrorFile("Login failed, confidentiality regulations agreement not checked!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, confidentiality regulations agreement not checked!");

                    WriteCaptureFile("Cannot login: Invalid username or password", 0);
                    Thread.Sleep(1000);

                    return false;
                }
                else 
                {
                    WriteActivityFile("Login was successful!");

                    WriteCaptureFile("Login was successful", 0);
                    Thread.Sleep(1000);
                    
                    return true;
                }
            }
            catch (Exception e)
            {
                // An exception from any driver call, including the continue link, is logged and
                // reported as a failed login.
                WriteExceptionError("Cannot Login to website", e);
                return false;
            }
        }

        //************************************************************
        //    Handle Password Change Request Page (Emex)
        //    - If page is the password change page
        //    -   Change the password in the ePaces agent
        //    -   Relogin to the Emex Website 
        //************************************************************
        public void HandlePasswordChangeRequest()
        {
            // CheckForEpacesWebPage returns true only when the browser is on, or has been moved
            // to, the user's ePACES page; on the way it may log in to ePACES and record that
            // attempt in the ePACES flags. At any other location nothing further happens here and
            // the session stays where it is.
            if (CheckForEpacesWebPage())
            {
                // Only a confirmed password change continues; a failed or unconfirmed change
                // leaves sPassword as it was, and the session goes on from the current page
                // without logging in again.
                if (ChangeLoginPasswordAtEpaces())
                {
                    // The new password is written to the status file before it replaces sPassword,
                    // so the value reported and the value used for the relogin are the same.
                    WriteStatusFile(WEB_ECS_PASSWORD_CHANGE, sNewPassword);

                    // From here on every login in this run, including the relogin below, sends the
                    // new password.
                    sPassword = sNewPassword;
                    Thread.Sleep(2000);

                    // CheckForEmexWebPage sends the browser back to the Emex login page when it is
                    // elsewhere, and LoginToWebsite is called only if that succeeds. If the Emex
                    // page cannot be reached, no relogin is tried and the flags stay unset.
                    if (CheckForEmexWebPage() && ! LoginToWebsite())
                    {
                        // Recorded only on failure, so AutomateWebsite's check of these two flags
                        // stops the run exactly when the relogin failed.
                        bEmexReloginAttempted = true;
                        bEmexReloginSuccess = false;
                    }
                }
            }
        }

        //************************************************************
        //    Check For ePACES website
        //************************************************************
        public bool CheckForEpacesWebPage()
        {
            // Classifies the current location in this order: the user's own ePACES page, the
            // ePACES login page, the ePACES home page, a not-authorized page. The first three can
            // return true, the login page only when the login succeeds; every other location
            // returns false.
            try
            {
                //***************************
                //   Check for Web Page
                //***************************
                string sLocationUrl = ieDriver.GetLocationUrl();
                WriteCaptureFile("Current location URL is '" + sLocationUrl + "'", 0);

                string sLocationName = ieDriver.GetLocationName();
                WriteCaptureFile("Current location name is '" + sLocationName + "'", 0);

                // The user's page address is the configured user URL with the username appended,
                // so each username has its own page address.
                string sLocationHome = webScript.EpacesWebsiteUserUrl + sUsername;

                // A containment test with both sides upper-cased, so a location with extra text
                // after the address, or one differing only in letter case, still counts as the
                // user's page.
                if (sLocationUrl.ToUpper().IndexOf(sLocationHome.ToUpper()) >= 0)
                {
                    //**********************
                    //   On ePACES website
                    //**********************
                    return true;
                }
                else if (sLocationUrl.Equals(webScript.EpacesWebsiteLoginUrl))
                {
                    //**********************
                    //   On login page
                    //**********************
                    bEpacesLoginAttempted = true;
                    // Logging in from here records both the attempt and its outcome in the ePACES
                    // flags, which AutomateWebsite reads to stop the session on failure.
                    bEpacesLoginSuccess = LoginToEpacesWebsite();
                    return bEpacesLoginSuccess;
                }
                else if (sLocationUrl.Equals(webScript.EpacesWebsiteHomeUrl))
                {
                    //**********************
                    //   On ePACES home page
                    //**********************
                    string sHomePage = webScript.EpacesWebsiteUserUrl + sUsername;

                    // From the shared home page the browser is sent to the user's own page, and
                    // true is returned without checking the page that loads.
                    ieDriver.NavigateToUrl(sHomePage, true);
                    return true;
                }
                else if (sLocationName.Equals(webScript.NotAuthorizedLocName))
                {
                    //*******************************
                    //   Not authorized to view page
                    //******************************* 
                    WriteActivityFile("Not Authorized to view web page");
                    // A not-authorized page writes a login error, but only the login-page branch
                    // sets the flags AutomateWebsite checks, so the session continues after this
                    // false.
                    WriteCaptureFile("Not Authorized to view web page", 0);
                    WriteErrorFile("Not Authorized to view web page", USER_LOGIN_ERROR);
                    return false;
                }

                // Any other location is not treated as ePACES, so no password change is attempted.
                return false;
            }
            catch (Exception  e)
            {
                WriteExceptionError("Cannot check for ePACES web page", e);
                return false;
            }
        }
   
        //************************************************************
        //    Check For EMX/eMEdNY website
        //************************************************************
        public bool CheckForEmexWebPage()
        {
            // Returns true without navigating only when the location exactly equals the Emex base
            // URL; any other address, including a deeper Emex page, triggers NavigateToWebsite and
            // its result is returned.
            try
            {
                //***************************
                //   Check for Web Page
                //***************************
                string sLocationUrl = ieDriver.GetLocationUrl();
                WriteCaptureFile("Current location URL is '" + sLocationUrl + "'", 0);

                string sLocationName = ieDriver.GetLocationName();
                WriteCaptureFile("Current location name is '" + sLocationName + "'", 0);

                if (sLocationUrl.Equals(webScript.EmexWebsiteUrl))
                {
                    //**********************
                    //   On EMX website
                    //**********************
                    return true;
                }
                else
                {
                    // NavigateToWebsite loads the login page and runs its certificate and
                    // retrieval checks, so true here means the login page passed both.
                    return NavigateToWebsite();
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot check for emex.emedny web page", e);
                return false;
            }
        }

        //************************************************************
        //    Login to the ePaces Website
        //    - Type the username, password and click the login button 
        //    - Log messages as we go along
        //************************************************************
        public bool LoginToEpacesWebsite()
        {
            // Uses the same username, password and agreement controls as the Emex login but clicks
            // the ePACES button. Unlike LoginToWebsite, there is no pause and no password-expiring
            // step before the checks, so the result is read from the page the driver holds right
            // after the click.
            try
            {
                WriteActivityFile("Logging in to Medicaid NY ePACES website");

                WriteCaptureFile("Logging in to Medicaid NY ePACES website", 0);

                WriteCaptureFile("Setting username edit box '" + webScript.UsernameEditBox +
                                 "' with username '" + sUsername + "'", 0);
                ieDriver.SetEditBoxValue(webScript.UsernameEditBox, sUsername);

                WriteCaptureFile("Setting password edit box '" + webScript.PasswordEditBox +
                                 "' with password '********'", 0);
                ieDriver.SetEditBoxValue(webScript.PasswordEditBox, sPassword);

                WriteCaptureFile("Checking Confidentiality Regulations Agreement '" + webScript.AgreeCheckBox + "'", 0);
                ieDriver.ClickCheckbox(webScript.AgreeCheckBox, false);

                WriteCaptureFile("Clicking Button '" + webScript.EpacesLoginButton + "' to login to eMedNY ePACES", 0);
                ieDriver.ClickButton(webScript.EpacesLoginButton, true);

                //************************
                //    Determine results 
                //************************
                WriteCaptureFile("Checking for login success", 0);
                // Failure texts are tested in the same order as in the Emex login, and a page
                // showing none of them counts as success.
                if (ieDriver.CheckPageForError(webScript.LoginFailedMessage))
                {
                    WriteErrorFile("Login failed, invalid username/password!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, invalid username/password!");

                    WriteCaptureFile("Cannot login: Invalid username or password", 0);
                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoUsernameMessage))
                {
                    WriteErrorFile("Login failed, no username entered!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, no username entered!");

                    WriteCaptureFile("Cannot login: no username entered", 0);
                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoPasswordMessage))
                {
                    WriteErrorFile("Login failed, no password entered!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, no password entered!");

                    WriteCaptureFile("Cannot login: no password entered", 0);
                    return false;
                }
                else if (ieDriver.CheckPageForError(webScript.NoAgreementMessage))
                {
                    WriteErrorFile("Login failed, confidentiality regulations agreement not checked!", USER_LOGIN_ERROR);
                    WriteActivityFile("Login failed, confidentiality regulations agreement not checked!");

                    WriteCaptureFile("Cannot login: Invalid username or password", 0);
                    return false;
                }
                else
                {
                    WriteActivityFile("Login was successful!");

                    WriteCaptureFile("Login was successful", 0);
                    Thread.Sleep(1000);

                    return true;
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot login to ePACES website", e);
                return false;
            }
        }

        //************************************************************
        //    Change Login Password In ePACES Website
        //    - Type the current, new and confirm passwords and click
        //      the submit password button
        //    - Log messages as we go along
        //    - Return True if login was updated
        //    - Return False if login was not updated
        //************************************************************
        public bool ChangeLoginPasswordAtEpaces()
        {
            // Types the current password into one box and the new password into both the new and
            // confirm boxes, pausing a second after each, then submits. It returns true only when
            // the success text is found; a failure text, neither text, or an exception all return
            // false, so sPassword is never replaced on an unrecognized page.
            try
            {
                WriteActivityFile("Changing password at ePACES website");
                WriteCaptureFile("Changing password at ePACES website", 0);

                WriteCaptureFile("Setting current password edit box '" + webScript.CurrentPasswordEditBox +
                                 "' with '********'", 0);
                // sPassword still holds the old password here; HandlePasswordChangeRequest
                // replaces it only after this method returns true.
                ieDriver.SetEditBoxValue(webScript.CurrentPasswordEditBox, sPassword);
                Thread.Sleep(1000);

                WriteCaptureFile("Setting new password edit box '" + webScript.NewPasswordEditBox +
                                 "' with '********'", 0);
                ieDriver.SetEditBoxValue(webScript.NewPasswordEditBox, sNewPassword);
                Thread.Sleep(1000);

                WriteCaptureFile("Setting confirm password edit box '" + webScript.ConfirmPasswordEditBox +
                                 "' with '********'", 0);
                // The confirm box receives the same value as the new-password box.
                ieDriver.SetEditBoxValue(webScript.ConfirmPasswordEditBox, sNewPassword);
                Thread.Sleep(1000);

                WriteCaptureFile("Clicking Button '" + webScript.SubmitPasswordButton + "' to change password", 0);
                ieDriver.ClickButton(webScript.SubmitPasswordButton, true);
                Thread.Sleep(1000);

                //******************************
                //   Check for change failure 
                //******************************
                if (ieDriver.CheckPageForError(webScript.PasswordChangeFailedMessage))
                {
                    // The failure text is checked first, so a page showing both texts counts as a
                    // failed change.
                    WriteActivityFile("Password Change Failed");
                    WriteCaptureFile("Password Change Failed", 0);
                    return false;
                }
                else if (ieDriver.CheckPageForMessage(webScript.PasswordChangeSuccessMessage))
                {
                    WriteActivityFile("Password Change Success");
                    WriteCaptureFile("Password Change Success", 0);
                }
                else
                {
                    return false;
                }

                //**********************
                //    Change Success
                //**********************
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot change password on ePACES website", e);
                return false;
            }
        }


        //************************************************************
        //   Upload ECS File Process in IE
        //   - Navigate to Send Batch Area
        //   - Get list of current sent file names (Before Uploading)
        //   - Search the upload directory for files to upload
        //   - If there are no upload files
        //   -    return
        //   - For all upload files there are
        //   -    Type the file name into the send files area
        //   -    Check for upload success
        //   -    If success remove local copy of uploaded file
        //   - Return true if no errors occured in the process
        //   - Return false if any errors occured in the process
        //************************************************************
        public bool UploadEcsClaimFiles()
        {
            //*********************
            //   Start Upload 
            //*********************
            bool bUploadTransmitted = false;

            // Uploads each file in the upload folder one at a time and judges success in two ways:
            // a success message after each submit or, when none was seen, growth in the number of
            // .x12 links on the sent-batches page. Local files are deleted only once success is
            // established. The method returns true whenever no exception occurs, even when nothing
            // was uploaded.
            try
            {
                WriteActivityFile("Navigating to Send Batch area");
                WriteCaptureFile("Navigating to Send Batch area", 0);
                // The sent-batches button is clicked by a literal control name rather than a web
                // script setting, to read the list of files already sent.
                ieDriver.ClickButton("ctl00$ibSentBatch", true);
                Thread.Sleep(1000);

                //*****************************************
                //   Get a list of sent files before upload
                //*****************************************
                ArrayList sentListBefore = new ArrayList();
                // Counts anchors matching .x12 before any submit; this count is the baseline for
                // the fallback check after the loop.
                ieDriver.GetFileNamesByAnchor(sentListBefore, ".x12");
                int iSentCountBefore = sentListBefore.Count;
                WriteCaptureFile("There are '" + iSentCountBefore + "' files in the sent list before file upload", 0);
                Thread.Sleep(1000);

                //********************************
                //   Get upload staging directory
                //********************************
                DirectoryInfo uploaddir = new DirectoryInfo(webScript.UploadDirectory);
                // The folder is listed once, so files added during the upload are not sent in this
                // run; when the folder is empty the loop is skipped and only the before and after
                // counts are compared.
                FileInfo[] filearray = uploaddir.GetFiles("*.*");

                //******************************************************
                // Radio button selection is configured in the script 
                // file, this could be Claims, Coordination of Benefits,
                // Property and Casualty, Service Result, Pharmacy, etc
                //******************************************************
                iFilesUploaded = 0;

                WriteActivityFile("Navigating to Send Batch area");
                WriteCaptureFile("Navigating to Send Batch area", 0);

                // Opens the send-batch form through the web script's button name once, before the
                // first file; the loop does not click it again between files.
                ieDriver.ClickButton(webScript.SendBatchButton, true);

                foreach (FileInfo file in filearray)
                {
                    //**************************
                    //    Get next upload file
                    //**************************
                    sCurrentUploadFile = file.FullName;

                    //************************
                    //    Upload one file
                    //************************
                    WriteActivityFile("Attempting to upload claims file '" + sCurrentUploadFile + "'");
                    WriteCaptureFile("Attempting to upload claims file '" + sCurrentUploadFile + "'", 0);

                    WriteCaptureFile("Setting batch type selection '" + webScript.BatchTypeSelectBox + "' to '" + 
                                      sBatchType + "'", 0);
                    // The batch type is selected again for every file from sBatchType, so every
                    // file in one run is sent with the same batch type.
                    ieDriver.SetDropBoxSelectedValue(webScript.BatchTypeSelectBox, sBatchType, true);

                    WriteCaptureFile("Setting edit box '" + webScript.UploadFileEditBox + 
                                    "' to set upload file name '" + sCurrentUploadFile + "'", 0);

                    // The file path is entered into the form's file box; the six-second pause
                    // gives the form time to take the path before the submit.
                    ieDriver.ClickAndSetEditbox(webScript.UploadFileEditBox, sCurrentUploadFile);
                    Thread.Sleep(6000);


                    WriteCaptureFile("Clicking submit batch button '" + webScript.SubmitBatchButton  +
                                     "' to upload file", 0);
                    // Submitted through ClickButton2 by a literal control name; the two-second
                    // pause lets the result page load before the success check.
                    ieDriver.ClickButton2("ctl00$ContentPlaceHolder1$ibSendBatchSubmit", true);
                    Thread.Sleep(2000);
                    //**************************
                    //    Check Upload Success
                    //**************************
                    WriteCaptureFile("Checking for file upload success", 0);
                    // A success message counts the file, deletes its local copy and marks the run
                    // as transmitted, which turns off the count-based fallback after the loop.
                    // Without the message the file stays in the folder for a later run.
                    if (ieDriver.CheckPageForMessage(webScript.SubmitSuccessMessage))
                    {
                        WriteCaptureFile("File upload was successful", 0);
                        iFilesUploaded++;
                        WriteCaptureFile("" + iFilesUploaded + " Files have been uploaded", 0);

                        WriteCaptureFile("Deleting " + sCurrentUploadFile + " from upload folder", 0);
                        // Deleted only after the success text is seen, so a submit that shows no
                        // success message keeps its file.
                        file.Delete();
                        Thread.Sleep(1000);

                        // The reference id paragraph may be absent; when it is present, its bold
                        // text is written to the status file as the tracking number for this file.
                        if (ieDriver.CheckPageForMessage(webScript.ReferenceIdMessage))
                        {
                            string sTrackingNumber = ieDriver.GetBoldTextContentsInParagraph(webScript.ReferenceIdMessage);
                            WriteStatusFile(WEB_ECS_TRACKING_NUMBER, sTrackingNumber);
                        }
                        bUploadTransmitted = true;
                    }
                }
                //*************************
                //   Check Upload success
                //*************************
                WriteActivityFile("Navigating to Send Batch area");
                WriteCaptureFile("Navigating to Send Batch area", 0);
                // Returns to the sent-batches page to count .x12 links again after all submits.
                ieDriver.ClickButton("ctl00$ibSentBatch", true);
                Thread.Sleep(1000);

                //**********************************
                //   Get a list of uploaded files
                //**********************************
                ArrayList sentListAfter = new ArrayList();
                ieDriver.GetFileNamesByAnchor(sentListAfter, ".x12");
                int iSentCountAfter = sentListAfter.Count;
                WriteCaptureFile("There are '" + iSentCountAfter + "' files in the sent list after file upload", 0);
                Thread.Sleep(1000);
               
                // Fallback used only when no per-file success message was seen: if the sent list
                // grew, the growth becomes the upload count. For example, 10 links before and 13
                // after give an iFilesUploaded of 3.
                if (! bUploadTransmitted && iSentCountAfter > iSentCountBefore)
                {
                    WriteCaptureFile("File upload was successful", 0);
                    iFilesUploaded = iSentCountAfter - iSentCountBefore;
                    WriteCaptureFile("" + iFilesUploaded + " Files have been uploaded", 0);

                    // Delete the upload files only when the sent list shows them all
                    if (iFilesUploaded >= filearray.Length)
                    {
                        // All local files are deleted only when the growth covers every staged
                        // file: with 3 files staged and growth of 3 or more, all are removed; with
                        // growth of 2 none are, since the count does not say which files went up.
                        foreach (FileInfo file in filearray)
                        {
                            sCurrentUploadFile = file.FullName;
                            WriteCaptureFile("Deleting " + sCurrentUploadFile + " from upload folder", 0);
                            File.Delete(sCurrentUploadFile);
                        }
                    }
                    Thread.Sleep(1000);

                    bUploadTransmitted = true;
                }

                WriteActivityFile("Claims file uploaded process complete");
                WriteCaptureFile("Claims file upload process completed, " + iFilesUploaded +
                                 " files have been uploaded", 0);

                // True here only means no exception occurred; AutomateWebsite does not read the
                // result and goes on to the downloads.
                return true;
            }
            catch (Exception e)
            {
                // An exception part way through leaves unconfirmed files in the folder, while
                // files already confirmed have already been deleted.
                WriteExceptionError("Could not complete file upload process", e);
                return false;
            }
        }


        //************************************************************
        //    Navigate To ECS Web Download Page
        //    - Click on the link to naviage to the Eligibility 
        //      downloads page
        //    - Return true if no errors
        //    - Return false if there are errors
        //************************************************************
        public bool NavigateToDownloadPage()
        {
            // The download page address is the Emex base URL plus the configured download page
            // name. Success means only that navigation threw no exception; the page content is not
            // checked.
            string sFileDownloadPage = webScript.EmexWebsiteUrl + webScript.FileDownloadPage;

            try
            {
                WriteActivityFile("Navigating to download page " + sFileDownloadPage);
                WriteCaptureFile("Navigating to download page " + sFileDownloadPage, 0);

                ieDriver.NavigateToUrl(sFileDownloadPage, true);
                Thread.Sleep(1000);

                return true;
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot access '" + sFileDownloadPage + "' ", e);
                return false;
            }
        }


        //************************************************************
        //   Download ECS Report File Process
        //   - Scan the Directory list to get the next file to download
        //   - If there are no more files to download, return true
        //   - Get a full list of downloadable files from the current
        //     page
        //   - Scan the list of files for filenames of the expected
        //     date range
        //   - Create links to those files that match the correct
        //     date range
        //   - Click on the link to open the download dialog
        //   - Click the save button to open the save as dialog
        //   - Type in the full path directory and filename to save
        //     file to in the download directory
        //   - Wait until file is downloaded and the download
        //     completion dialog is closed
        //   - Return true if no errors occured in the process
        //   - Return false if any errors occured in the process
        //************************************************************
        public bool DownloadEcsReportFiles()
        {
            //**********************
            //   Start Download
            //**********************
            int iNextFile = 0;
            // Builds a date list, asks the driver for matching link names, empties the download
            // folder, then clicks each link and waits for a new file. The three phases have
            // separate try blocks, and an exception in any of them returns false and skips the
            // later phases. The name and date arrays hold up to 500 entries, and unused slots stay
            // null.
            string[] sNameListArray = new string[500];
            string[] sDateRange = new string[500];


            //********************************
            //   Use the download directory
            //********************************
            DirectoryInfo downloaddir = new DirectoryInfo(webScript.DownloadDirectory);
            // This listing is taken before the search, and these are the files deleted in the
            // emptying phase.
            FileInfo[] filearray = downloaddir.GetFiles("*.*");
            // Reset so that WaitForFileDownload's count comparison starts from the emptied folder.
            iFilesDownloaded = 0;

            try
            {
                WriteActivityFile("Searching for files available for downloading");
                WriteCaptureFile("Searching for files available for downloading", 0);


                // A null sDownloadThru throws here; the exception is caught below and the download
                // returns false.
                WriteCaptureFile("sDownloadThru length is '" + sDownloadThru.Length + " ", 0);
                WriteCaptureFile("sDownloadThru is '" + sDownloadThru + " ", 0);

                //**************************************************
                //    Check For Download By Date Or By Thru Date
                //**************************************************
                if (sDownloadThru.Length == 0)
                {
                    //**************************************************
                    //    Download History By Specific date, ie 47894
                    //**************************************************
                    sDownloadThru = sDownloadFrom;
                    // With no thru date the range shrinks to the from date: sDownloadThru is
                    // overwritten with sDownloadFrom, and DownloadRemittanceFiles later sees that
                    // value in the same run.
                    WriteCaptureFile("Searching by date '" + sDownloadFrom + "'", 0);

                    // The single date is used exactly as configured, without the reformatting that
                    // GenerateDownloadDateRangeOld applies to a range.
                    sDateRange[0] = sDownloadFrom;
                }
                else
                {
                    //**************************************************
                    //    Download History By Range, ie from day/day
                    //**************************************************
                    WriteCaptureFile("Using date range for file download from '" + sDownloadFrom +
                                     "' to '" + sDownloadThru + "'", 0);

                    // Turns a from and thru pair of numeric dates into year, month and day strings
                    // in sDateRange. Errors inside it are logged there and not rethrown, so the
                    // link search still runs with whatever dates were filled.
                    GenerateDownloadDateRangeOld(sDownloadFrom, sDownloadThru, sDateRange, 0);

                    WriteCaptureFile("Searching by range from '" + sDownloadFrom + "'" +
                                     " thru '" + sDownloadThru + "'", 0);
                }
                
                //**************************************************
                //   Get a list of the names of the downloaded files
                //**************************************************
                ieDriver.GetFileNamesByAnchorAndRange(sNameListArray, sDownloadTypeList, sDateRange);
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not search for files for downloading", e);
                return false;
            }

            //***********************************
            //   Empty the download directory 
            //***********************************
            try
            {
                // Emptying the folder after the search and before any click is what lets
                // WaitForFileDownload treat the file count as the number of downloads done. A file
                // that cannot be deleted aborts the whole download.
                WriteCaptureFile("Emptying download directory of previously downloaded files", 0);
                foreach (FileInfo file in filearray)
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not empty download folder", e);
                return false;
            }


            //********************************
            //   Download all the files
            //********************************
            try
            {
                WriteCaptureFile("Begin looping through file name links for downloading", 0);
                // iNextFile advances for every slot, empty ones included, so
                // sNameListArray[iNextFile] is the same entry as sLink.
                foreach (string sLink in sNameListArray)
                {
                    if (sLink != null && sLink.Length > 0)
                    {
                        // Clearing the dialog flags before each click means only dialogs that
                        // appear for this file restart the wait's countdown.
                        bFileDownloadDialog = false;
                        bSaveFileAsDialog = false;
                        bDownloadCompleteDialog = false;

                        WriteActivityFile("Attempting to download file '" + sNameListArray[iNextFile] + "'");
                        WriteCaptureFile("Clicking link to download file '" + sNameListArray[iNextFile] + "'", 0);

                        // The link is clicked without waiting for navigation; the file then
                        // arrives while WaitForFileDownload polls the folder.
                        if (ieDriver.ClickLink(sLink, false))
                        {
                            // Its result is always true, so the check of the folder by name below
                            // decides whether the file is logged as downloaded.
                            WaitForFileDownload();

                            // A file whose name starts with the link text counts as downloaded; a
                            // missing file is simply not logged and the loop moves on.
                            if (CheckIfFileDownloaded(sNameListArray[iNextFile]))
                            { 
                                WriteActivityFile("File '" + sNameListArray[iNextFile] + "' downloaded");
                            }

                            WriteCaptureFile("" + iFilesDownloaded + " Files have now been downloaded", 0);
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            WriteCaptureFile("Could not click link for download file '" + sNameListArray[iNextFile] + "'", 0);
                        }
                    }
                    iNextFile++;
                }
                // True even when no link matched or some files did not arrive.
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not complete file download process", e);
                return false;
            }
        }

        //************************************************************
        //   Download Remittance  File Process
        //   - Scan the Directory list to get the next file to download
        //   - If there are no more files to download, return true
        //   - Get a full list of downloadable files from the current
        //     page
        //   - Scan the list of files for filenames of the expected
        //     date range
        //   - Create links to those files that match the correct
        //     date range
        //   - Click on the link to open the download dialog
        //   - Click the save button to open the save as dialog
        //   - Type in the full path directory and filename to save
        //     file to in the download directory
        //   - Wait until file is downloaded and the download
        //     completion dialog is closed
        //   - Return true if no errors occured in the process
        //   - Return false if any errors occured in the process
        //************************************************************
        public bool DownloadRemittanceFiles()
        {
            //**********************
            //   Start Download
            //**********************
            string[] sNameListArray = new string[500];
            // Follows the same three phases as DownloadEcsReportFiles but builds its date list
            // inline as six-digit year, month and day numbers. iFilesDownloaded is not reset here,
            // so WaitForFileDownload compares the emptied folder with the count left by any
            // earlier report download in the same run.
            string[] sDateRange = new string[500];

            //********************************
            //   Use the download directory
            //********************************
            DirectoryInfo downloaddir = new DirectoryInfo(webScript.DownloadDirectory);
            FileInfo[] filearray = downloaddir.GetFiles("*.*");


            //********************************
            //   Generate File Name
            //********************************
            try
            {
                WriteActivityFile("Searching for remittance files available for downloading");
                WriteCaptureFile("Searching for remittance files available for downloading", 0);

                // As in the report download, a null sDownloadThru throws here and the remittance
                // download returns false.
                WriteCaptureFile("sDownloadThru length is '" + sDownloadThru.Length + " ", 0);

                //**************************************************
                //    Check For Download By Date Or By Thru Date
                //**************************************************
                if (sDownloadThru.Length == 0)
                {
                    //**************************************************
                    //    Download History By Specific date, ie 47894
                    //**************************************************
                    sDownloadThru = sDownloadFrom;
                    // An empty thru date makes the range a single day; after a report download in
                    // the same run, sDownloadThru has already been filled by it.
                    WriteCaptureFile("now sDownloadThru is '" + sDownloadThru + "'", 0);
                }

                //**************************************************
                //    Download History By Range, ie from day/day
                //**************************************************
                WriteCaptureFile("Using date range for file download from '" + sDownloadFrom +
                                 "' to '" + sDownloadThru + "'", 0);

                // The from date is read as a number, e.g. 240115 for year 24, month 01, day 15; a
                // non-numeric value throws and the method returns false.
                int iDateCounter = Convert.ToInt32(sDownloadFrom);
                // At most 500 dates are produced, matching the size of sDateRange.
                for (int iLoopRange = 0; iLoopRange < 500; iLoopRange++)
                {
                    // The thru date is converted again on every pass, and the loop stops as soon
                    // as the counter passes it, so a from date later than the thru date yields no
                    // dates.
                    if (iDateCounter > Convert.ToInt32(sDownloadThru))
                    {
                        break;
                    }
                    string sNextDateCounter = Convert.ToString(iDateCounter, 10);

                    // Years 00 to 09 lose their leading zero as integers, so a five-digit value
                    // such as 50115 is padded back to 050115 before the month and day are read at
                    // positions 2 and 4.
                    if (sNextDateCounter.Length == 5)
                    {
                        sNextDateCounter = "0" + sNextDateCounter;
                    }

                    string sNextDateMonth = sNextDateCounter.Substring(2,2);
                    string sNextDateDay = sNextDateCounter.Substring(4,2);

                    // The current value is stored before the next step is chosen, so every value
                    // the counter passes through, including the day-32 and month-13 forms, ends up
                    // in the list.
                    sDateRange[iLoopRange] = sNextDateCounter;
                    // Month 13 rolls into the next year: 241300 minus 1300 plus 10000 gives
                    // 250000.
                    if (sNextDateMonth.Equals("13"))
                    {
                        iDateCounter -= 1300;
                        iDateCounter += 10000;
                    }
                    else if (sNextDateDay.Equals("32"))
                    {
                        // Day 32 rolls into the next month: 240132 minus 32 plus 100 gives 240200.
                        iDateCounter -= 32;
                        iDateCounter += 100;
                    }
                    else
                    {
                        // Any other value moves on by one, e.g. 240115 to 240116, so each month
                        // counts up to day 32 before it rolls over.
                        iDateCounter++;
                    }
                }
                WriteCaptureFile("Searching by range from '" + sDownloadFrom + "'" +
                                 " thru '" + sDownloadThru + "'", 0);

                // Passes the type list and the date list to the driver, which fills sNameListArray
                // with the link names to download.
                ieDriver.GetFileNamesByAnchorAndRange(sNameListArray, sDownloadTypeList, sDateRange);
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not get list of files for download", e);
                return false;
            }

            //***********************************
            //   Empty the download directory 
            //***********************************
            try
            {
                // Same emptying rule as the report download: the folder must start empty for the
                // count comparison, and a file that cannot be deleted aborts the download.
                WriteCaptureFile("Emptying download directory of previously downloaded files", 0);
                foreach (FileInfo file in filearray)
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not empty download folder", e);
                return false;
            }

            //*********************************
            //   Download all remittance files
            //*********************************
            try
            {
                WriteCaptureFile("Begin looping through file name links for remittance file downloading", 0);
                // Unlike the report loop, no index is kept; the link text itself is logged and
                // checked against the folder.
                foreach (string sLink in sNameListArray)
                {
                    if (sLink != null && sLink.Length > 0)
                    {
                        bFileDownloadDialog = false;
                        bSaveFileAsDialog = false;
                        bDownloadCompleteDialog = false;

                        WriteActivityFile("Attempting to download remittance file '" + sLink + "'");
                        WriteCaptureFile("Clicking link to download remittance file '" + sLink + "'", 0);

                        if (ieDriver.ClickLink(sLink, false))
                        {
                            // Always returns true, so the name check below decides what is logged
                            // as downloaded.
                            WaitForFileDownload();

                            if (CheckIfFileDownloaded(sLink))
                            {
                                WriteActivityFile("Remittance file '" + sLink + "' downloaded");
                            }

                            WriteCaptureFile("" + iFilesDownloaded + " remittance Files have now been downloaded", 0);
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            WriteCaptureFile("Could not click link for remittance file '" + sLink + "'", 0);
                        }
                    }
                }
                // True even when no link matched or some files did not arrive.
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not complete remittance file download process", e);
                return false;
            }
        }

        //************************************************************
        //    Wait For File Download
        //    - While the download has not completed and the 20
        //      second timeout has not expired sleep one second
        //    - If downloaded file arrives break from loop and return
        //    - At 20 seconds timeout, break and return
        //************************************************************
        public bool WaitForFileDownload()
        {
            // Polls the download folder once a second for up to 20 passes and returns as soon as
            // it holds more files than iFilesDownloaded. Finding any dialog flag set resets the
            // countdown, so a download that keeps showing dialogs can wait longer than 20 seconds
            // in total. The method returns true on every path, including the timeout.
            int iLooper = 0;
            
            WriteCaptureFile("Waiting for file download of file #" + (iFilesDownloaded + 1), 0);
            WriteCaptureFile("Waiting for file download dialog", 0);

            DirectoryInfo downloaddir = new DirectoryInfo(webScript.DownloadDirectory);
            // This first listing is only logged; the loop reads the folder again on each pass.
            FileInfo[] filearray = downloaddir.GetFiles("*.*");
            WriteCaptureFile("Files in download directory: " + filearray.Length, 0);

            while (iLooper < 20)
            {
                Thread.Sleep(1000);

                //********************************
                //   Use the download directory
                //********************************
                DirectoryInfo dirinfo = new DirectoryInfo(webScript.DownloadDirectory);
                FileInfo[] dirarray = dirinfo.GetFiles("*.*");

                //*************************
                //   Check for open dialog
                //*************************
                if (bFileDownloadDialog)
                {
                    //*************************
                    //   Reset looper to zero
                    //*************************
                    iLooper = 0;
                    // Each flag restarts the 20-pass window and is cleared so it counts only once;
                    // with all three appearing in turn, the wait can run about 20 seconds past the
                    // last one.
                    WriteCaptureFile("File Download dialog seen, waiting for Save As dialog", 0);
                    bFileDownloadDialog = false;
                }

                //*************************
                //   Check for open dialog
                //*************************
                if (bSaveFileAsDialog)
                {
                    //*************************
                    //   Reset looper to zero
                    //*************************
                    iLooper = 0;
                    WriteCaptureFile("Save As dialog seen, waiting for Download Complete dialog", 0);
                    bSaveFileAsDialog = false;
                }

                //*************************
                //   Check for open dialog
                //*************************
                if (bDownloadCompleteDialog)
                {
                    //*************************
                    //   Reset looper to zero
                    //*************************
                    iLooper = 0;
                    WriteCaptureFile("Download Complete dialog seen, waiting for new file", 0);
                    bDownloadCompleteDialog = false;
                }

                //************************
                //   Check if done or busy
                //************************
                if (dirarray.Length == iFilesDownloaded + 1)
                {
                    // Exactly one new file: with iFilesDownloaded at 2 and three files in the
                    // folder, file 3 is logged and the count becomes 3.
                    WriteCaptureFile("File #" + (iFilesDownloaded + 1) + " downloaded", 0);

                    iFilesDownloaded = dirarray.Length;
                    return true;
                }
                else if (dirarray.Length > iFilesDownloaded + 1)
                {
                    WriteCaptureFile("File count overrun, download count: " + iFilesDownloaded + 
                                     ", Files in directory: " + dirarray.Length + "", 0);

                    // More files than expected: the count jumps to the folder size, e.g. from 2 to
                    // 5, so the next wait expects a sixth file.
                    iFilesDownloaded = dirarray.Length;
                    return true;
                }

                iLooper++;
            }
            WriteCaptureFile("Time out waiting for download process", 0);
            // A timeout leaves iFilesDownloaded unchanged, so the next wait still expects the same
            // next count.
            return true;
        }


        //************************************************************
        //   Check if the file was downloaded
        //************************************************************
        public bool CheckIfFileDownloaded(string sFileName)
        {
            // Matches by prefix, so a saved name that continues past the link text still counts.
            // StartsWith here uses its default culture-sensitive, case-sensitive comparison.
            DirectoryInfo filedirectory = new DirectoryInfo(webScript.DownloadDirectory);
            FileInfo[] filelist = filedirectory.GetFiles("*");
            foreach (FileInfo file in filelist)
            {
                if (file.Name.StartsWith(sFileName)) 
                {
                    return true;
                }
            }
            return false;
        }



        //************************************************************
        //   Navigate Back To Main Page
        //   - Log the number of downloaded files
        //   - Navigate to the inbox page
        //************************************************************
        public bool NavigateBackToMainPage()
        {
            // Logs the running iFilesDownloaded total, then loads the inbox page, which is the
            // Emex base URL plus the configured inbox page name. The no-files message names only
            // sDownloadFrom, even when a range was searched.
            try
            {
                string sMainPage = webScript.EmexWebsiteUrl + webScript.WebsiteInboxPage;
                Thread.Sleep(2000);

                //********************************************
                //    Check if files were actually downloaded
                //********************************************
                if (iFilesDownloaded == 0)
                {
                    WriteActivityFile("No files were available for download");
                    WriteCaptureFile("No files were downloaded for date " + sDownloadFrom, 0);
                }
                else
                {
                    WriteActivityFile("Report file download process completed, " + iFilesDownloaded + " files have been downloaded");
                    WriteCaptureFile("Report file download process completed, " + iFilesDownloaded + " files have been downloaded", 0);
                }
                Thread.Sleep(1000);

                WriteActivityFile("Returning to main page");
                WriteCaptureFile("Returning to main page", 0);

                // Returns true once navigation is issued; the loaded page is not checked.
                ieDriver.NavigateToUrl(sMainPage, true);
                return true;
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not return to main page after downloading files", e);
                return false;
            }
        }

        //************************************************************
        //   Logout of the ECS Website
        //   - Log messages as we go along
        //************************************************************
        public void LogoutFromWebsite()
        {
            // Only logs and pauses for a second; no page action is taken here.
            try
            {
                WriteActivityFile("Logging out from Medicaid NY Website");
                WriteCaptureFile("Logging out from Medicaid NY Website", 0);

                Thread.Sleep(1000);
            }
            catch (Exception e)
            {
                WriteExceptionError("Could not properly logout from website", e);
            }
        }

        //*********************************************
        //   Quit Web Ecs Application 
        //   - Check to see if Web Ecs error file exits 
        //   - If it does, then write failure to capture
        //   - Else,  write successfull operation to capture
        //   - Write out Done File
        //********************************************
        public void QuitWebEcs()
        {
            // Success is judged only by whether the error file exists at shutdown, not by any
            // upload or download count kept in this class.
            if (File.Exists(WEB_ECS_ERROR_FILE))
            {
                WriteCaptureFile("Medicaid NY WebEcs Agent Did NOT Finish Successfully", 2);
            }
            else 
            {
                WriteCaptureFile("Medicaid NY WebEcs Agent Finished Successfully", 2);
            }
            // The done file is written on both paths, after the outcome line.
            WriteDoneFile();
        }


        //************************************************************
        //   Generate Download Date Range
        //   - Compute Upper And Lower Date in Range
        //   - Construct date in expected format
        //   - Place in search array
        //   - Repeat for entire range
        //************************************************************
        public void GenerateDownloadDateRangeOld(string sDownloadFrom, string sDownloadThru,
                                            string[] sDateRange, int iFormatMode)
        {
            // Walks numeric dates written as month, day and four-digit year, e.g. 1152024 or
            // 12152024, and stores each as a six-character year, month, day string in sDateRange
            // at the loop index, up to 500 entries. Conversion errors are logged and not rethrown,
            // leaving the array partly filled.
            try
            {
                //************************************************************
                //   Generate Range of different dates and take this in Y M D
                //************************************************************
                WriteCaptureFile("Using date range for file download from '" + sDownloadFrom +
                    "' to '" + sDownloadThru + "'", 0);

                // Both bounds must parse as integers; a leading zero is lost, which is why a
                // one-digit month gives a seven-digit number.
                int iDateCounter = Convert.ToInt32(sDownloadFrom);
                int iDateMax = Convert.ToInt32(sDownloadThru);
                int iSearchCounter = 0;
                bool bResetToZero = false;

                // A from value larger than the thru value is read as a range that crosses a year
                // end. For example, 12152024 exceeds 1052025 numerically, so the upper bound is
                // ignored until December 31 rolls the counter into January.
                if (iDateCounter > iDateMax)
                {
                    bResetToZero = true;
                }

                for (int iLoopRange = 0; iLoopRange < 500; iLoopRange++)
                {
                    WriteCaptureFile("Date counter is '" + iDateCounter, 0);
                    // The bound is checked only when no year-end wrap is pending; until the wrap,
                    // the loop runs on the month and day steps alone.
                    if (!bResetToZero)
                    {
                        if (iDateCounter > iDateMax)
                        {
                            WriteCaptureFile("Max date counter is " + iDateCounter + " search array complete", 0);
                            break;
                        }
                    }

                    string sNextDateCounter = Convert.ToString(iDateCounter, 10);

                    string sNextDateMonth = "00";
                    string sNextDateDay = "00";
                    string sNextDateYear = "0000";
                    string sYearMonthDate = "";

                    // Seven digits mean a one-digit month: 1152024 gives month 1, day 15, year 24
                    // and the stored string 240115.
                    if (sNextDateCounter.Length == 7)
                    {
                        sNextDateMonth = sNextDateCounter.Substring(0, 1);
                        sNextDateDay = sNextDateCounter.Substring(1, 2);
                        // Characters 5 and 6 of the seven digits are the last two digits of the
                        // year.
                        sNextDateYear = sNextDateCounter.Substring(5, 2);

                        sYearMonthDate = sNextDateYear + "0" + sNextDateMonth + sNextDateDay;
                        sDateRange[iLoopRange] = sYearMonthDate;
                        WriteCaptureFile("Added date '" + sYearMonthDate + "' to the search array", 0);

                        iSearchCounter++;
                    }
                    else if (sNextDateCounter.Length == 8)
                    {
                        // Eight digits mean a two-digit month: 12152024 gives month 12, day 15,
                        // year 24 and the stored string 241215.
                        sNextDateMonth = sNextDateCounter.Substring(0, 2);
                        sNextDateDay = sNextDateCounter.Substring(2, 2);
                        sNextDateYear = sNextDateCounter.Substring(6, 2);

                        sYearMonthDate = sNextDateYear + sNextDateMonth + sNextDateDay;
                        sDateRange[iLoopRange] = sYearMonthDate;
                        WriteCaptureFile("Added date '" + sYearMonthDate + "' to the search array", 0);

                        iSearchCounter++;
                    }

                    // The year-end step applies only while a wrap is pending: 12312024 plus 1 is
                    // 12312025, minus 11000000 is 1312025, minus 300000 is 1012025, January 1 of
                    // the next year, and the pending wrap is cleared.
                    if (sNextDateMonth.Equals("12") && sNextDateDay.Equals("31") && bResetToZero != false)
                    {
                        iDateCounter++;
                        iDateCounter -= 11000000;
                        iDateCounter -= 300000;
                        bResetToZero = false;
                    }
                    else if (sNextDateDay.Equals("31"))
                    {
                        // Day 31 moves to day 1 of the next month: 1312024 plus 1000000 is
                        // 2312024, minus 300000 is 2012024. Every month runs through day 31 before
                        // it rolls over.
                        iDateCounter += 1000000;
                        iDateCounter -= 300000;
                    }
                    else
                    {
                        // Any other day adds one in the day digits: 1152024 plus 10000 is 1162024.
                        iDateCounter += 10000;
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only logged; the caller carries on with the dates already stored.
                WriteExceptionError("GenerateDownloadDateRange() failed", e);
            }
        }

        //************************************************************
        //   Generate Remittance Date Range
        //   - Compute Upper And Lower Date in Range
        //   - Construct date in expected format
        //   - Place in search array
        //   - Repeat for entire range
        //************************************************************
        public void GenerateRemittanceDateRangeOld(string sDownloadFrom, string sDownloadThru,
                                            string[] sDateRange, int iFormatMode)
        {
            // Produces the same six-digit year, month, day sequence as the inline loop in
            // DownloadRemittanceFiles, writing each value into sDateRange at the loop index, up to
            // 500 entries. Parse errors on either bound are logged and not rethrown.
            try
            {
                //************************************************************
                //   Generate Range of different dates and take this in Y M D
                //************************************************************
                WriteCaptureFile("Using date range for file download from '" + sDownloadFrom +
                    "' to '" + sDownloadThru + "'", 0);

                int iDateCounter = Convert.ToInt32(sDownloadFrom);

                for (int iLoopRange = 0; iLoopRange < 500; iLoopRange++)
                {
                    // A from value above the thru value produces no entries.
                    if (iDateCounter > Convert.ToInt32(sDownloadThru))
                    {
                        break;
                    }

                    string sNextDateCounter = Convert.ToString(iDateCounter, 10);

                    // Restores the leading zero of years 00 to 09, e.g. 50115 becomes 050115.
                    if (sNextDateCounter.Length == 5)
                    {
                        sNextDateCounter = "0" + sNextDateCounter;
                    }

                    string sNextDateMonth = sNextDateCounter.Substring(2, 2);
                    string sNextDateDay = sNextDateCounter.Substring(4, 2);

                    sDateRange[iLoopRange] = sNextDateCounter;
                    // Month 13 steps into the next year: 241300 becomes 250000.
                    if (sNextDateMonth.Equals("13"))
                    {
                        iDateCounter -= 1300;
                        iDateCounter += 10000;
                    }
                    else if (sNextDateDay.Equals("32"))
                    {
                        // Day 32 steps into the next month: 240132 becomes 240200.
                        iDateCounter -= 32;
                        iDateCounter += 100;
                    }
                    else
                    {
                        // Any other value adds one day, e.g. 240115 becomes 240116.
                        iDateCounter++;
                    }
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("GenerateRemittanceDateRange() failed", e);
            }
        }
    }
}

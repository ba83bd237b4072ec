using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace WebEcs
{
    //************************************************************
    //   WebEcs Agent Base
    //   - Activity, capture, error, status and done files
    //   - Startup script and transmit modes
    //   - Registry and OS settings shared by the agents
    //************************************************************
    public class WebEcsBase
    {
        //*************************
        //       Constants
        //*************************
        #region

        public const string WEB_ECS_ACTIVITY_FILE = "c:\\norrimex\\ecs\\WebEcsActivity.ccs";
        public const string WEB_ECS_CAPTURE_FILE = "c:\\norrimex\\ecs\\WebEcsCapture.ccs";
        public const string WEB_ECS_ERROR_FILE = "c:\\norrimex\\ecs\\WebEcsError.ccs";
        public const string WEB_ECS_STATUS_FILE = "c:\\norrimex\\ecs\\WebEcsStatus.ccs";
        public const string WEB_ECS_DONE_FILE = "c:\\norrimex\\ecs\\WebEcsDone.ccs";
        public const string WEB_ECS_STARTUP_FILE = "c:\\norrimex\\ecs\\WebEcsStartup.ccs";

        public const string WEB_ECS_PASSWORD_CHANGE = "PasswordChange";
        public const string WEB_ECS_TRACKING_NUMBER = "TrackingNumber";

        public const int URL_ACCESS_ERROR = WebViewer.URL_ACCESS_ERROR;
        public const int USER_LOGIN_ERROR = WebViewer.USER_LOGIN_ERROR;

        #endregion //Constants

        //*************************
        //    Public Variables
        //*************************
        #region

        public XmlTextWriter XmlCaptureWriter = null;

        public string sUsername = "";
        public string sPassword = "";
        public string sNewPassword = "";
        public string sTransmitMode = "";
        public string sRunMode = "0";
        public string sBatchType = "";
        public string sDownloadFrom = "";
        public string sDownloadThru = "";

        #endregion //Public Variables

        //************************************************************
        //   Write Activity File
        //   - Replace the activity file with the latest activity,
        //     for the external activity monitor
        //************************************************************
        public void WriteActivityFile(string sMessage)
        {
            try
            {
                XmlTextWriter writer = new XmlTextWriter(WEB_ECS_ACTIVITY_FILE, null);
                writer.Formatting = Formatting.Indented;
                writer.WriteElementString("ActMessage", sMessage);
                writer.Close();
            }
            catch (Exception e)
            {
                WriteCaptureFile("Cannot write activity file: " + e.Message, 0);
            }
        }

        //************************************************************
        //   Write Capture File
        //   - Mode 1 starts the capture log, mode 0 adds a line,
        //     mode 2 writes the last line and closes the log
        //************************************************************
        public void WriteCaptureFile(string sMessage, int iMode)
        {
            lock (this)
            {
                if (iMode == 1)
                {
                    XmlCaptureWriter = new XmlTextWriter(WEB_ECS_CAPTURE_FILE, null);
                    XmlCaptureWriter.Formatting = Formatting.Indented;
                    XmlCaptureWriter.WriteStartDocument();
                    XmlCaptureWriter.WriteStartElement("WebEcsCapture");
                }
                if (XmlCaptureWriter == null)
                {
                    return;
                }
                lock (XmlCaptureWriter)
                {
                    XmlCaptureWriter.WriteElementString("CaptureMessage", "[" + DateTime.Now.ToLongTimeString() + "] " + sMessage);
                    if (iMode == 2)
                    {
                        XmlCaptureWriter.WriteEndElement();
                        XmlCaptureWriter.Close();
                        XmlCaptureWriter = null;
                    }
                    else
                    {
                        XmlCaptureWriter.Flush();
                    }
                }
            }
        }

        //************************************************************
        //   Write Error File
        //   - Record the error message and its WebViewer error code
        //************************************************************
        public void WriteErrorFile(string sMessage, int iErrorCode)
        {
            try
            {
                WriteCaptureFile("Error " + iErrorCode + ": " + sMessage, 0);
                XmlTextWriter writer = new XmlTextWriter(WEB_ECS_ERROR_FILE, null);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("WebEcsError");
                writer.WriteElementString("ErrorCode", iErrorCode.ToString());
                writer.WriteElementString("ErrorMessage", sMessage);
                writer.WriteEndElement();
                writer.Close();
            }
            catch (Exception e)
            {
                WriteCaptureFile("Cannot write error file: " + e.Message, 0);
            }
        }

        //************************************************************
        //   Write Exception Error
        //   - Log the exception and record it in the error file
        //************************************************************
        public void WriteExceptionError(string sMessage, Exception e)
        {
            WriteCaptureFile(sMessage + ": " + e.Message, 0);
            WriteErrorFile(sMessage + ": " + e.Message, WebViewer.EXCEPTION_ERROR);
        }

        //************************************************************
        //   Write Status File
        //   - Set one status value (e.g. PasswordChange,
        //     TrackingNumber), keeping the others
        //************************************************************
        public void WriteStatusFile(string sStatus, string sValue)
        {
            try
            {
                XmlDocument status = new XmlDocument();
                if (File.Exists(WEB_ECS_STATUS_FILE))
                {
                    status.Load(WEB_ECS_STATUS_FILE);
                }
                else
                {
                    status.AppendChild(status.CreateElement("WebEcsStatus"));
                }
                XmlElement element = status.DocumentElement[sStatus] ?? (XmlElement)status.DocumentElement.AppendChild(status.CreateElement(sStatus));
                element.InnerText = sValue;
                status.Save(WEB_ECS_STATUS_FILE);
                WriteCaptureFile("Status '" + sStatus + "' recorded", 0);
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot write status file", e);
            }
        }

        //************************************************************
        //   Write Done File
        //   - Tell the ECS client that the agent has finished
        //************************************************************
        public void WriteDoneFile()
        {
            try
            {
                File.WriteAllText(WEB_ECS_DONE_FILE, DateTime.Now.ToString());
            }
            catch (Exception e)
            {
                WriteActivityFile("Cannot write done file: " + e.Message);
            }
        }

        //************************************************************
        //   Load Startup Script
        //   - Name=Value lines: Username, Password, NewPassword,
        //     TransmitMode, RunMode, BatchType, DownloadFrom,
        //     DownloadThru
        //************************************************************
        public void LoadStartupScript()
        {
            try
            {
                WriteCaptureFile("Loading startup script", 0);
                Dictionary<string, string> script = ReadScriptFile(WEB_ECS_STARTUP_FILE);
                script.TryGetValue("Username", out sUsername);
                script.TryGetValue("Password", out sPassword);
                script.TryGetValue("NewPassword", out sNewPassword);
                script.TryGetValue("TransmitMode", out sTransmitMode);
                script.TryGetValue("RunMode", out sRunMode);
                script.TryGetValue("BatchType", out sBatchType);
                script.TryGetValue("DownloadFrom", out sDownloadFrom);
                script.TryGetValue("DownloadThru", out sDownloadThru);
                sUsername = sUsername ?? "";
                sPassword = sPassword ?? "";
                sNewPassword = sNewPassword ?? "";
                sTransmitMode = sTransmitMode ?? "";
                sRunMode = sRunMode ?? "0";
                sBatchType = sBatchType ?? "";
                sDownloadFrom = sDownloadFrom ?? "";
                sDownloadThru = sDownloadThru ?? "";
                WriteCaptureFile("Transmit mode is '" + sTransmitMode + "', username is '" + sUsername + "'", 0);
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot load startup script", e);
            }
        }

        //************************************************************
        //   Read Script File
        //   - Name=Value lines, '#' starts a comment line
        //************************************************************
        public static Dictionary<string, string> ReadScriptFile(string sFileName)
        {
            Dictionary<string, string> script = new Dictionary<string, string>();
            foreach (string sLine in File.ReadAllLines(sFileName))
            {
                int iEquals = sLine.IndexOf('=');
                if (!sLine.TrimStart().StartsWith("#") && iEquals > 0)
                {
                    script[sLine.Substring(0, iEquals).Trim()] = sLine.Substring(iEquals + 1).Trim();
                }
            }
            return script;
        }

        //************************************************************
        //   Transmit Modes
        //   - Upload, Download, UploadDownload, Remittance
        //************************************************************
        public bool CheckIfDoingUpload(string sMode)
        {
            return sMode.Equals("Upload", StringComparison.OrdinalIgnoreCase) || sMode.Equals("UploadDownload", StringComparison.OrdinalIgnoreCase);
        }

        public bool CheckIfDoingDownload(string sMode)
        {
            return sMode.Equals("Download", StringComparison.OrdinalIgnoreCase) || sMode.Equals("UploadDownload", StringComparison.OrdinalIgnoreCase);
        }

        public bool CheckIfDoingRemittance(string sMode)
        {
            return sMode.Equals("Remittance", StringComparison.OrdinalIgnoreCase);
        }

        //************************************************************
        //   Initialize OS Specifics
        //   - Log the operating system the agent runs on
        //************************************************************
        public void InitializeOsSpecifics()
        {
            WriteCaptureFile("Operating system is '" + Environment.OSVersion + "'", 0);
        }

        //************************************************************
        //   Set Download Directory In Registry
        //   - IE saves downloaded files into this folder
        //************************************************************
        public void SetDownloadDirectoryInRegistry(string sDirectory)
        {
            try
            {
                WriteCaptureFile("Setting download directory '" + sDirectory + "' in Windows registry", 0);
                using (RegistryKey reg = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Internet Explorer"))
                {
                    reg.SetValue("Download Directory", sDirectory);
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot set download directory in Windows registry", e);
            }
        }

        //************************************************************
        //   Disable IE Popup Blocker
        //************************************************************
        public void DisableIePopupBlocker()
        {
            try
            {
                WriteCaptureFile("Disabling IE popup blocker in Windows registry", 0);
                using (RegistryKey reg = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Internet Explorer\\New Windows"))
                {
                    reg.SetValue("PopupMgr", "no");
                }
            }
            catch (Exception e)
            {
                WriteExceptionError("Cannot disable IE popup blocker in Windows registry", e);
            }
        }

        //************************************************************
        //   Click Left Mouse Button at a screen point (Windows only:
        //   elsewhere the failure is logged and the flow goes on)
        //************************************************************
        public void ClickLeftMouseButtonGeneric(int iX, int iY)
        {
            try
            {
                WriteCaptureFile("Clicking left mouse button at " + iX + ", " + iY, 0);
                NativeWin32.SetCursorPos(iX, iY);
                NativeWin32.mouse_event(NativeWin32.MOUSEEVENTF_LEFTDOWN, iX, iY, 0, 0);
                NativeWin32.mouse_event(NativeWin32.MOUSEEVENTF_LEFTUP, iX, iY, 0, 0);
            }
            catch (Exception e)
            {
                WriteCaptureFile("Cannot click left mouse button: " + e.Message, 0);
            }
        }
    }
}

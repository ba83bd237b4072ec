using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using WebEcs;

namespace AutoDialog
{
    //************************************************************
    //   Auto Dialog
    //   - Press the buttons of the program's own windows
    //   - Wait for downloaded files, answer IE's file dialogs
    //************************************************************
    public class AutoDialog
    {
        private MedicaidNyMain main;
        private IeDriver ieDriver;

        public AutoDialog(MedicaidNyMain mainIn, IeDriver ieDriverIn)
        {
            main = mainIn;
            ieDriver = ieDriverIn;
        }

        //************************************************************
        //   Automate Dialog Button
        //   - Find the open window by its title and its button by
        //     its text, and click the button on the window's thread
        //************************************************************
        public bool AutomateDialogButtonEx(string sWindowTitle, string sButtonText)
        {
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Text.Equals(sWindowTitle))
                    {
                        foreach (Control control in form.Controls)
                        {
                            Button button = control as Button;
                            if (button != null && button.Text.Equals(sButtonText))
                            {
                                main.WriteCaptureFile("Clicking button '" + sButtonText + "' of window '" + sWindowTitle + "'", 0);
                                form.Invoke(new MethodInvoker(button.PerformClick));
                                return true;
                            }
                        }
                    }
                }
                main.WriteCaptureFile("Button '" + sButtonText + "' of window '" + sWindowTitle + "' not found", 0);
            }
            catch (Exception e)
            {
                main.WriteExceptionError("Cannot click button '" + sButtonText + "' of window '" + sWindowTitle + "'", e);
            }
            return false;
        }

        //************************************************************
        //   Auto File Download
        //   - Wait for a downloaded file to arrive in the download
        //     directory
        //************************************************************
        public class AutoFileDownload
        {
            private MedicaidNyMain main;
            private AutoIePopUp autoIePopUp;
            private string sDownloadDirectory;
            private string sFileName;
            private string sSaveAsName;
            private int iWaitSeconds;
            private int iFilesDownloaded;

            public AutoFileDownload(MedicaidNyMain mainIn, AutoIePopUp autoIePopUpIn, string sDownloadDirectoryIn,
                                    string sFileNameIn, string sSaveAsNameIn, int iWaitSecondsIn, int iFilesDownloadedIn)
            {
                main = mainIn;
                autoIePopUp = autoIePopUpIn;
                sDownloadDirectory = sDownloadDirectoryIn;
                sFileName = sFileNameIn;
                sSaveAsName = sSaveAsNameIn;
                iWaitSeconds = iWaitSecondsIn;
                iFilesDownloaded = iFilesDownloadedIn;
            }

            public bool FileDownloaded()
            {
                main.WriteCaptureFile("Waiting for file #" + (iFilesDownloaded + 1) + " '" + sFileName + "' to download", 0);
                for (int iSeconds = 0; iSeconds <= iWaitSeconds; iSeconds++)
                {
                    if (File.Exists(Path.Combine(sDownloadDirectory, sSaveAsName)))
                    {
                        main.WriteCaptureFile("File '" + sSaveAsName + "' downloaded", 0);
                        return true;
                    }
                    Thread.Sleep(1000);
                }
                main.WriteCaptureFile("Time out waiting for download of file '" + sFileName + "'", 0);
                return false;
            }
        }

        //************************************************************
        //   Auto File Upload
        //   - Answer IE's Choose File to Upload dialog with the file
        //     name (Windows only: elsewhere the failure is logged)
        //************************************************************
        public class AutoFileUpload
        {
            private MedicaidNyMain main;
            private IeDriver ieDriver;
            private string sUploadFile;

            public AutoFileUpload(MedicaidNyMain mainIn, IeDriver ieDriverIn, string sUploadFileIn)
            {
                main = mainIn;
                ieDriver = ieDriverIn;
                sUploadFile = sUploadFileIn;
            }

            public bool WaitForFileUpload(int iWaitSeconds)
            {
                try
                {
                    main.WriteCaptureFile("Waiting for the Choose File to Upload dialog", 0);
                    for (int iSeconds = 0; iSeconds < iWaitSeconds; iSeconds++)
                    {
                        IntPtr hDialog = NativeWin32.FindWindow("#32770", "Choose File to Upload");
                        if (hDialog != IntPtr.Zero)
                        {
                            IntPtr hEdit = NativeWin32.FindWindowEx(hDialog, IntPtr.Zero, "Edit", null);
                            NativeWin32.SendMessage(hEdit, NativeWin32.WM_SETTEXT, IntPtr.Zero, sUploadFile);
                            IntPtr hOpen = NativeWin32.FindWindowEx(hDialog, IntPtr.Zero, "Button", "&Open");
                            NativeWin32.SendMessage(hOpen, NativeWin32.BM_CLICK, IntPtr.Zero, null);
                            main.WriteCaptureFile("Chose upload file '" + sUploadFile + "'", 0);
                            return true;
                        }
                        Thread.Sleep(1000);
                    }
                    main.WriteCaptureFile("Time out waiting for the Choose File to Upload dialog", 0);
                }
                catch (Exception e)
                {
                    main.WriteCaptureFile("Cannot answer the Choose File to Upload dialog: " + e.Message, 0);
                }
                return false;
            }
        }
    }
}

using System;
using System.Threading;
using WebEcs;

namespace AutoDialog
{
    //************************************************************
    //   Auto IE Pop Up
    //   - Watch for IE's download dialogs (File Download, Save As,
    //     Confirm Save As, Download complete) and answer them
    //     (Windows only: elsewhere the failure is logged)
    //************************************************************
    public class AutoIePopUp
    {
        private MedicaidNyMain main;
        private IeDriver ieDriver;
        private string sExeName;
        private string sVsHostExeName;
        private Thread tWatch;

        public bool CaughtConfirmSaveAsDialog = false;

        public AutoIePopUp(MedicaidNyMain mainIn, IeDriver ieDriverIn, string sExeNameIn, string sVsHostExeNameIn)
        {
            main = mainIn;
            ieDriver = ieDriverIn;
            sExeName = sExeNameIn;
            sVsHostExeName = sVsHostExeNameIn;
            tWatch = new Thread(WatchForDialogs);
            tWatch.IsBackground = true;
            tWatch.Start();
        }

        //************************************************************
        //   Press the dialog's button when the dialog is open
        //************************************************************
        private bool AnswerDialog(string sTitle, string sButton)
        {
            IntPtr hDialog = NativeWin32.FindWindow("#32770", sTitle);
            if (hDialog == IntPtr.Zero)
            {
                return false;
            }
            IntPtr hButton = NativeWin32.FindWindowEx(hDialog, IntPtr.Zero, "Button", sButton);
            NativeWin32.SendMessage(hButton, NativeWin32.BM_CLICK, IntPtr.Zero, null);
            main.WriteCaptureFile("Answered IE dialog '" + sTitle + "' with '" + sButton + "'", 0);
            return true;
        }

        private void WatchForDialogs()
        {
            try
            {
                main.WriteCaptureFile("Watching for IE download dialogs of '" + sExeName + "' and '" + sVsHostExeName + "'", 0);
                while (true)
                {
                    main.bFileDownloadDialog |= AnswerDialog("File Download", "&Save");
                    main.bSaveFileAsDialog |= AnswerDialog("Save As", "&Save");
                    CaughtConfirmSaveAsDialog |= AnswerDialog("Confirm Save As", "&Yes");
                    main.bDownloadCompleteDialog |= AnswerDialog("Download complete", "Close");
                    Thread.Sleep(500);
                }
            }
            catch (Exception e)
            {
                main.WriteCaptureFile("Cannot watch for IE download dialogs: " + e.Message, 0);
            }
        }
    }
}

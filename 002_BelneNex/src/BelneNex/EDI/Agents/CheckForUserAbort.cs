using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace WebEcs
{
    //************************************************************
    //   Check For User Abort
    //   - Check every second for the user abort file
    //   - When it appears, record USER_ABORT_ERROR and close the
    //     WebViewer, which ends the agent
    //************************************************************
    public class CheckForUserAbort
    {
        public const string WEB_ECS_USER_ABORT_FILE = "c:\\norrimex\\ecs\\WebEcsAbort.ccs";

        private MedicaidNyMain main;
        private IeDriver ieDriver;
        private Thread tCheck;

        public CheckForUserAbort(MedicaidNyMain mainIn, IeDriver ieDriverIn)
        {
            main = mainIn;
            ieDriver = ieDriverIn;
            tCheck = new Thread(CheckForAbort);
            tCheck.IsBackground = true;
            tCheck.Start();
        }

        private void CheckForAbort()
        {
            while (!File.Exists(WEB_ECS_USER_ABORT_FILE))
            {
                Thread.Sleep(1000);
            }
            try
            {
                File.Delete(WEB_ECS_USER_ABORT_FILE);
                main.WriteActivityFile("User aborted the agent");
                main.WriteErrorFile("User aborted the agent", WebViewer.USER_ABORT_ERROR);
                while (main.webViewer == null || !main.webViewer.IsHandleCreated)
                {
                    Thread.Sleep(500);
                }
                main.webViewer.Invoke(new MethodInvoker(main.webViewer.Close));
            }
            catch (Exception e)
            {
                main.WriteCaptureFile("Cannot abort the agent: " + e.Message, 0);
            }
        }
    }
}

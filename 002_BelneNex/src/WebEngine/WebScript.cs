using System;
using System.Collections.Generic;
using System.Reflection;
using WebEcs;

namespace WebEngine
{
    //************************************************************
    //   Web Script
    //   - The website's addresses, pages, element names and
    //     messages, read from the web script file (Name=Value lines)
    //************************************************************
    public class WebScript
    {
        public const string WEB_ECS_MCDNY_SCRIPT = "c:\\norrimex\\ecs\\WebEcsMcdNyScript.ccs";

        // Folders
        public string UploadDirectory = "";
        public string DownloadDirectory = "";

        // Addresses and pages
        public string EmexWebsiteUrl = "";
        public string WebsiteLoginPage = "";
        public string WebsiteInboxPage = "";
        public string FileUploadPage = "";
        public string FileDownloadPage = "";
        public string EpacesWebsiteLoginUrl = "";
        public string EpacesWebsiteHomeUrl = "";
        public string EpacesWebsiteUserUrl = "";
        public string NotAuthorizedLocName = "";

        // Element names
        public string UsernameEditBox = "";
        public string PasswordEditBox = "";
        public string AgreeCheckBox = "";
        public string EmexLoginButton = "";
        public string EpacesLoginButton = "";
        public string HereToContinueLink = "";
        public string CurrentPasswordEditBox = "";
        public string NewPasswordEditBox = "";
        public string ConfirmPasswordEditBox = "";
        public string SubmitPasswordButton = "";
        public string SendBatchButton = "";
        public string InBoxButton = "";
        public string BatchTypeSelectBox = "";
        public string UploadFileEditBox = "";
        public string SubmitBatchButton = "";

        // Messages
        public string CertificateErrorMessage = "";
        public string UrlNotRetrievedMessage = "";
        public string PasswordExpiringMessage = "";
        public string LoginFailedMessage = "";
        public string NoUsernameMessage = "";
        public string NoPasswordMessage = "";
        public string NoAgreementMessage = "";
        public string PasswordChangeFailedMessage = "";
        public string PasswordChangeSuccessMessage = "";
        public string SubmitSuccessMessage = "";
        public string ReferenceIdMessage = "";
        public string SubmitRejectedMessage = "";
        public string SubmitErrorMessage = "";
        public string SubmitUnavailableMessage = "";

        //************************************************************
        //   Initialize Web Script
        //   - Set each member named in the web script file
        //************************************************************
        public void InitializeWebScript()
        {
            Dictionary<string, string> script = WebEcsBase.ReadScriptFile(WEB_ECS_MCDNY_SCRIPT);
            foreach (KeyValuePair<string, string> entry in script)
            {
                FieldInfo field = GetType().GetField(entry.Key);
                if (field != null)
                {
                    field.SetValue(this, entry.Value);
                }
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using WinOfflineReader.Model;
using WinOfflineReader.View;

namespace WinOfflineReader
{
    /// <summary>
    /// Hosts the publisher's web sign-in and sign-out pages (OfflineModel socialLoginURL and
    /// socialLogOutURL). Progress is reported through LoginScreenCloseEvent with the statuses
    /// Offline.LoginScreenClose reads:
    /// - sign-out (IsLogOut set before ReInit): "IsLogOut" once the sign-out page has loaded;
    /// - sign-in: when the page posts the signed-in user, "UserIdGet", then "LoadingSocialLogin"
    ///   while the account and its bookshelf are loaded, then the login screen's "Success";
    /// - "Cancel" when the user closes the shown window before signing in.
    /// </summary>
    public partial class SocialLogin : Window
    {
        public delegate void ClickedEventHandler(string status);

        public event ClickedEventHandler LoginScreenCloseEvent;

        public bool IsGotUserId = false;
        public bool IsLogOut = false;

        public SocialLogin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads url in the window. The sign-out window is only hidden, never shown, so its handle
        /// is created here for the page to load all the same.
        /// </summary>
        public void ReInit(string url)
        {
            new WindowInteropHelper(this).EnsureHandle();
            browser.Source = new Uri(url);
        }

        private void browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (IsLogOut)
            {
                // Cleared first, so a further page load raises nothing and a later sign-out can
                // start again.
                IsLogOut = false;
                notifyStatus("IsLogOut");
            }
        }

        /// <summary>
        /// After signing in, the publisher's page posts the signed-in user to the app as JSON in
        /// the user-info form the app reads elsewhere (JSONUserInfo: "uid", "uname"). The
        /// account is then added through the login screen's web-login path.
        /// </summary>
        private void browser_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            if (IsLogOut || IsGotUserId)
                return;

            JSONUserInfo user = JsonConvert.DeserializeObject<JSONUserInfo>(e.WebMessageAsJson);
            if (user == null || string.IsNullOrEmpty(user.uid))
                return;

            IsGotUserId = true;
            OfflineModel.Instance.currentUserID = user.uid;
            notifyStatus("UserIdGet");
            notifyStatus("LoadingSocialLogin");

            BSGetBooksLoginScreen loginScreen = new BSGetBooksLoginScreen();
            loginScreen.LoginScreenCloseEvent += notifyStatus;
            loginScreen.SocialLogin(user.uid, user.uname);
        }

        /// <summary>
        /// Only a shown sign-in window is cancelled by closing; the hidden sign-out window also
        /// closes when the application exits, and must not report anything then.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (IsVisible && !IsGotUserId && !IsLogOut)
                notifyStatus("Cancel");
        }

        private void notifyStatus(string status)
        {
            if (LoginScreenCloseEvent != null)
                LoginScreenCloseEvent(status);
        }
    }
}

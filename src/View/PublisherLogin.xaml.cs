/*
 * Hosts a login control inside a window and decides the window's fate from the status that control
 * reports: the window closes on success, otherwise the whole application shuts down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Timers;

namespace WinOfflineReader.View
    {
    public partial class PublisherLogin : Window {
        public PublisherLogin() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PublisherLoginLoaded);
        }
        /// <summary>
        /// The control is created on Loaded and the grid is cleared first, so the grid only ever
        /// holds the single login control.
        /// </summary>
        private void PublisherLoginLoaded(object sender, RoutedEventArgs e) 
        {
            BSGetBooksLoginScreen loginUC = new BSGetBooksLoginScreen();
            loginUC.LoginScreenCloseEvent += new BSGetBooksLoginScreen.ClickedEventHandler(LoginScreenClose);
            LoginGrid.Children.Clear();
            LoginGrid.Children.Add(loginUC);
        }

        /// <summary>
        /// Any status other than the exact string "Success", including null, ends the application
        /// instead of only closing this window.
        /// </summary>
        private void LoginScreenClose(string status)
        {
            if (status == "Success") Close();
            else Application.Current.Shutdown();
        }
    }
}

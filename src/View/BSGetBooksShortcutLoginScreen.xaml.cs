/*
 * A user control that collects a portal URL and an optional name and registers them through a
 * PublisherShortcutUpdateCommand. Both buttons share one click handler, and the two Enter-key
 * handlers route into the same addPublisher path. The LoginClicked flag stops a second request
 * from starting while one is pending. The command's error and completion callbacks are marshalled
 * to the UI thread: an error re-enables the form and shows the message in red, while completion
 * raises LoginScreenCloseEvent with "Success", just as Cancel raises it with "Cancel".
 */
namespace WinOfflineReader.View
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using WinOfflineReader.Commands;
    using WinOfflineReader.Model;
    using WinOfflineReader.Enum;


    /// <summary>
    /// Reader Login Screen
    /// </summary>
    public partial class BSGetBooksShortcutLoginScreen : UserControl
    {

        public delegate void ClickedEventHandler(string status);
        /// <summary>
        /// Raised with the status string "Cancel" or "Success". If nothing subscribes, Cancel does
        /// nothing and completion never clears LoginClicked.
        /// </summary>
        public event ClickedEventHandler LoginScreenCloseEvent;

        /// <summary>
        /// Set once the URL passes validation, and cleared on error or when the close event fires,
        /// so repeated clicks or Enter presses do not run the command twice.
        /// </summary>
        private bool LoginClicked = false;

        string portalURL;
        string accountName;
        public BSGetBooksShortcutLoginScreen()
        {
            InitializeComponent();

            // Both buttons use one handler that switches on the control's Name, so renaming either
            // button in XAML stops its case from matching.
            portalCancel.Click     += new RoutedEventHandler(Btn_Click);
            portalAdd.Click += new RoutedEventHandler(Btn_Click);
            portalName.Focus();
        }

        private void updateData()
        {

        }

        /// <summary>
        /// Button click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            string id = (sender as Button).Name;

            switch (id)
            {
                case "portalCancel":
                    if (LoginScreenCloseEvent != null)
                    {
                        LoginClicked = false;
                        LoginScreenCloseEvent("Cancel");
                    }
                    break;
                    case "portalAdd":
                    if (LoginClicked == false)
                        addPublisher();
                    break;
            }
        }

        public void addPublisher()
        {

            if(portalUrl.Text == "" || !(Uri.TryCreate(portalUrl.Text, UriKind.Absolute, out Uri tempUri) && (tempUri.Scheme == Uri.UriSchemeHttp || tempUri.Scheme == Uri.UriSchemeHttps)))
            {
                ErrorMsg.Text = WinOfflineReader.Properties.Resources.site_url_validation;
                LoginClicked = false;
                portalUrl.Focus();
            }
            else
            {
                LoginClicked = true;

                // Invoke is synchronous, so the spinner, the disabled Add button and the blue
                // progress message are applied before the command starts.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                          delegate()
                          {
                              progressRing.IsActive = true;
                              portalAdd.IsEnabled = false;
                              ErrorMsg.Visibility = System.Windows.Visibility.Visible;
                              ErrorMsg.Text = WinOfflineReader.Properties.Resources.site_login_process_message;
                              ErrorMsg.Foreground = new SolidColorBrush(Colors.Blue);
                              this.UpdateLayout();
                              
                          }
                        )
                       );


                if (portalName.Text == "")
                {
                    var myUri = new Uri(portalUrl.Text);
                    string host = myUri.Host;
                    string[] parts = host.Split(new[] { '.' });
                    if (parts[0] == "www")
                    {
                        portalName.Text = parts[1];
                    }
                    else {
                        portalName.Text = parts[0];
                    }
                }

                if (!portalUrl.Text.EndsWith("/"))
                    portalUrl.Text = portalUrl.Text + "/";
                WinOfflineReader.Commands.PublisherShortcutUpdateCommand publisher = new WinOfflineReader.Commands.PublisherShortcutUpdateCommand();
                publisher.publisherName = portalName.Text;
                publisher.publisherURL = portalUrl.Text;
                // Both handlers are attached before execute, so events raised during execution are
                // still caught.
                publisher.CompleteEvent += new AbstractCommand.Complete(publisher_CompleteEvent);
                publisher.ErrorEvent += new AbstractCommand.Error(publisher_ErrorEvent);
                publisher.execute();
            }
        }

        private void publisher_ErrorEvent(string msg)
        {
            // Runs on the UI thread. Clearing LoginClicked and re-enabling Add lets the user
            // correct the URL and try again.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
        new Action(
          delegate ()
          {
              ErrorMsg.Foreground = new SolidColorBrush(Colors.Red);
        LoginClicked = false;
              ErrorMsg.Text = msg;
              progressRing.IsActive = false;
              portalAdd.IsEnabled = true;
          }
        )
        );
        }

        /// <summary>
        /// On complete event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void publisher_CompleteEvent(object sender, EventArgs e)
        {
            // Closes the screen through the event. The flag and the spinner are reset only when a
            // subscriber exists.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
        new Action(
          delegate()
          {
              if (LoginScreenCloseEvent != null)
              {
                  LoginClicked = false;
                  progressRing.IsActive = false;
                  LoginScreenCloseEvent("Success");
              }
          }
        )
        );
        }

        /// <summary>
        ///  On Success
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void login_CompleteEvent(object sender, EventArgs e)
        {
            // Closes the screen like publisher completion. Then, unless the branding matches the
            // IPCReader value, it selects the first shelf and reloads the book panel. For a social
            // login, it also hides and clears the main window's status text and re-enables that
            // window, but only when the text is present and visible.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
        new Action(
          delegate()
          {
              if (LoginScreenCloseEvent != null)
              {
                  LoginClicked = false;
                  progressRing.IsActive = false;
                  LoginScreenCloseEvent("Success");
              }

              if (OfflineModel.Instance.publisher_branding != ApplicationName.IPCReader.Value)
              {
                  ShelvesView.Instance.shelvesList.SelectedIndex = 0;
                  BSShelvesBookPanelView.Instance.BooksViews(OfflineModel.Instance.BookView);
                  if (OfflineModel.Instance.socialLogin == true)
                  {
                      if (((Offline)Application.Current.MainWindow).mainGrid.Children.Contains(((Offline)Application.Current.MainWindow).txtBlk) && ((Offline)Application.Current.MainWindow).txtBlk.Visibility == Visibility.Visible)
                      {
                          ((Offline)Application.Current.MainWindow).progressRing.IsActive = false;
                          ((Offline)Application.Current.MainWindow).IsEnabled = true;
                          ((Offline)Application.Current.MainWindow).txtBlk.Text = "";
                          ((Offline)Application.Current.MainWindow).txtBlk.Visibility = System.Windows.Visibility.Hidden;
                          ((Offline)Application.Current.MainWindow).UpdateLayout();
                      }
                  }
              }
          }
        )
        );
        }

        private delegate void EmptyDelegate();

        private void signIn_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the sign-in field submits through the same LoginClicked guard as the Add
            // button.
            if (e.Key == Key.Return)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (LoginClicked == false)
                        addPublisher();
                }));
            }
        }

        private void UserNameTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter here does nothing while the URL is empty. While a request is pending, it
                // moves focus to the URL field instead of submitting again.
                if (portalUrl.Text != "")
                {
                    if (LoginClicked == false)
                        addPublisher();
                    else
                        portalUrl.Focus();
                }
            }
        }
    }
}

/*
 * A modal confirmation window that restyles its text, icon and button templates at load time from
 * the publisher branding in OfflineModel and the book open in ReaderViewModel. Callers set the
 * public flags, show the window, then read lastResult once it closes. The two click handlers each
 * store YES or NO there and close the window, and MessageBoxUI wraps that whole sequence.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WinOfflineReader.Model;
using WinOfflineReader.Properties;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Interaction logic for MessageBoxCustom.xaml
    /// </summary>
    public partial class MessageBoxCustom : Window
    {
        /// <summary>
        /// Keeps its default enum value if the window closes without either handler running, for
        /// example from the title bar; MessageBoxUI treats anything but YES as NO.
        /// </summary>
        public MessageBoxResultUI lastResult;
        /// <summary>
        /// Read only in the TALVOVEX branch; true selects the bookshelf alert layout, where the
        /// cancel button is hidden.
        /// </summary>
        public bool TALVOVEX_BS_Alert = false;
        /// <summary>
        /// Read only in the TALVOVEX branch when the alert flag is false; true swaps in the sign-in
        /// and skip templates and widens both buttons to 120.
        /// </summary>
        public bool Level2 = false;
        public MessageBoxCustom()
        {
            InitializeComponent();
            this.Loaded += MessageBoxCustom_Loaded;
            // Owning the main window keeps this dialog above it.
            this.Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Layout is chosen here, at Loaded time, so TALVOVEX_BS_Alert and Level2 must be set
        /// before the window is shown. Branches are tried in order and only the first match
        /// applies. An BRIVILIO-branded reader with a video book open and VDPMessage unset gets the
        /// video layout, not the BRIVILIO one.
        /// </summary>
        private void MessageBoxCustom_Loaded(object sender, RoutedEventArgs e)
        {
           
            // Branding is matched by string equality against resource text, so the stored value
            // must equal the resource exactly.
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.CYLATIX_Reader)
            {
                this.messagehead.Text = Properties.Resources.ELS_signin_bookmark;
                this.messagedesc.Text = Properties.Resources.ELS_welcome_screen;
                this.cancelBtn.Content = Properties.Resources.ELS_message_ok;
                this.imgIcon.Visibility = Visibility.Collapsed;
                this.imgBorder.Visibility = Visibility.Collapsed;
                this.cancelBtn.Width = 100;
                this.headerView.Visibility = Visibility.Collapsed;
                // FindResource throws if the key is not found in this window's or the
                // application's resources; the as-cast yields null only when the resource exists
                // but is not a ControlTemplate.
                ControlTemplate cancelTemplate = this.FindResource("ElsCancelTemplete") as ControlTemplate;
                cancelBtn.Template = cancelTemplate;
                ControlTemplate okTemplate = this.FindResource("ElsokTemplete") as ControlTemplate;
                okBtn.Template = okTemplate;


            }
            else if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
            {
                if (TALVOVEX_BS_Alert)
                {
                    // The header is blanked and cancelBtn collapsed, so okBtn is the only button
                    // left visible in this alert layout.
                    this.messagehead.Text = "";
                    this.messagedesc.Text = Properties.Resources.TALVOVEX_Inst_bookshelf_alert_messgae;
                    this.cancelBtn.Content = Properties.Resources.TALVOVEX_message_ok;
                    this.imgIcon.Visibility = Visibility.Collapsed;
                    this.imgBorder.Visibility = Visibility.Collapsed;
                    this.headerView.Visibility = Visibility.Collapsed;
                    this.cancelBtn.Visibility = Visibility.Collapsed;
                    ControlTemplate cancelTemplate = this.FindResource("talvovexCancelTemplete") as ControlTemplate;
                    cancelBtn.Template = cancelTemplate;
                    ControlTemplate okTemplate = this.FindResource("cchusokTemplete") as ControlTemplate;
                    okBtn.Template = okTemplate;

                }
                else
                {
                    this.imgIcon.Visibility = Visibility.Collapsed;
                    this.imgBorder.Visibility = Visibility.Collapsed;
                    this.cancelBtn.Width = 100;
                    this.headerView.Visibility = Visibility.Collapsed;
                    

                    // Both branches keep the icon and header hidden and give cancelBtn a width of
                    // 100, which the Level2 branch then raises to 120.
                    if (Level2)
                    {
                        ControlTemplate cancelTemplate = this.FindResource("talvovexYesSignin") as ControlTemplate;
                        cancelBtn.Template = cancelTemplate;

                        ControlTemplate okTemplate = this.FindResource("talvovexSkipL2") as ControlTemplate;
                        okBtn.Template = okTemplate;
                        okBtn.Width = 120;
                        this.cancelBtn.Width = 120;
                    }
                    else
                    {
                        ControlTemplate cancelTemplate = this.FindResource("talvovexCancelTemplete") as ControlTemplate;
                        cancelBtn.Template = cancelTemplate;
                        ControlTemplate okTemplate = this.FindResource("talvovexSkipTemplete") as ControlTemplate;
                        okBtn.Template = okTemplate;
                    }
                }
            }
            else if (ReaderViewModel.Instance.Book != null && !Settings.Default.VDPMessage
                && ReaderViewModel.Instance.Book.fileformat == Enum.BookType.VideoBook.Value)
            {
                if (ReaderViewModel.Instance.Book.fileformat == Enum.BookType.VideoBook.Value)
                {
                    if (!Settings.Default.VDPMessage)
                    {
                        ControlTemplate cancelTemplate = this.FindResource("VDPCancelTemplete") as ControlTemplate;
                        cancelBtn.Template = cancelTemplate;
                        imgBorder.Visibility = Visibility.Collapsed;
                        imgIcon.Visibility = Visibility.Collapsed;
                        this.messagedesc.FontSize = 16;
                        messagehead.Visibility = Visibility.Collapsed;
                        Button_dock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        cancelBtn.Margin = new Thickness(40,0,40,0);

                    }
                }
            }else if (OfflineModel.Instance.publisher_branding == Properties.Resources.BRIVILIO)
            {
                // Matches the video layout except for a 14-point message, and the cancel template
                // stays as declared in XAML.
                imgBorder.Visibility = Visibility.Collapsed;
                imgIcon.Visibility = Visibility.Collapsed;
                this.messagedesc.FontSize = 14;
                Button_dock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                cancelBtn.Margin = new Thickness(40, 0, 40, 0);
            }
            else
            {
                // UriKind.RelativeOrAbsolute lets pub_Icon be either a relative or an absolute
                // path; a null pub_Icon makes the Uri constructor throw.
                this.imgIcon.Source = new BitmapImage(new Uri(OfflineModel.Instance.pub_Icon, UriKind.RelativeOrAbsolute));
            }
        }

        public void canceled_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Close ends the caller's ShowDialog, which then reads the NO stored here.
            lastResult = MessageBoxResultUI.NO;
            Close();
        }
        /// <summary>
        /// Takes RoutedEventArgs, so it can serve a button Click event; it records YES before
        /// closing.
        /// </summary>
        public void signout_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            lastResult = MessageBoxResultUI.YES;
            Close();
        }

       
    }

}

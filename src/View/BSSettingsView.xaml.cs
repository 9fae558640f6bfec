/*
 * Builds the settings panel that lists accounts, sizes itself to the main window and reports a
 * publisher-login request to its hosts. The single shared instance is created through Instance;
 * the constructor sets theme spacing and height limits and subscribes to the main window's
 * SizeChanged so those limits follow later resizes. AddItems then fills itemGrid with one row per
 * account, or with a login view, depending on the branding and Scholar flags. When that login
 * view's button is clicked, login_Click raises the bubbling PublisherLogin routed event and then
 * LoginCloseEvent.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSSettingsView.xaml
    /// </summary>
    public partial class BSSettingsView : UserControl
    {
       
        public event LoginCloseEventHandler LoginCloseEvent;
        public BSSettingsView()
        {
            InitializeComponent();
            // When colorTheme is set, three spacer rows get fixed heights; otherwise they collapse
            // to zero height.
            if(OfflineModel.Instance.colorTheme)
            {
                themeSection1.Height = new GridLength(5);
                themeSection2.Height = new GridLength(20);
                themeSection3.Height = new GridLength(40);
            }
            else
            {
                themeSection1.Height = new GridLength(0);
                themeSection2.Height = new GridLength(0);
                themeSection3.Height = new GridLength(0);
            }
           
            // The panel is capped at two thirds of the main window's height, and the grid and
            // scroll viewer are capped slightly lower. For example, a 900-unit window gives 600
            // for the panel, 582 for itemGrid and 577 for ScrollViewer1.
            double mainWindowHeight = Application.Current.MainWindow.ActualHeight / 1.5;
            this.MaxHeight = mainWindowHeight;
            this.itemGrid.MaxHeight = mainWindowHeight -18;
            ScrollViewer1.MaxHeight = mainWindowHeight - 23;
            Console.WriteLine(ScrollViewer1.Height.ToString() + " // " + this.Height.ToString() + " // " + (Application.Current.MainWindow.ActualHeight / 3).ToString());
            // The handler repeats the height caps whenever the main window's height changes.
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            sync.Visibility = Visibility.Collapsed;
        }

        private static BSSettingsView _instance = null;
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                double mainWindowHeight = Application.Current.MainWindow.ActualHeight / 1.5;
                this.MaxHeight = mainWindowHeight;
                this.itemGrid.MaxHeight = mainWindowHeight - 18;
                ScrollViewer1.MaxHeight = mainWindowHeight - 23;
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so the SizeChanged subscription is made
        /// once per instance.
        /// </summary>
        public static BSSettingsView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BSSettingsView();
                }
                return _instance;
            }
        }

      

        /// <summary>
        /// Rows are appended to itemGrid without clearing it, so a second call adds a second set.
        /// Each row receives the account's index in the list it was drawn from, not its position in
        /// the grid.
        /// </summary>
        public void AddItems()
        {
            // Three branding values show a logout row for each account whose usertype is "normal".
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.West_academic ||
                OfflineModel.Instance.publisher_branding == Properties.Resources.CYLATIX_Reader  || OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_BravilioLaw)
            {
                for (int i = 0; i < BookShelfViewModel.Instance.AccountsNor.Count; i++)
                {
                    if (BookShelfViewModel.Instance.AccountsNor[i].usertype == "normal")
                        itemGrid.Children.Add(new BSCustomLogoutItem(i));
                }
            }

            else if (OfflineModel.Instance.publisher_branding == ApplicationName.PublisherReader.Value)
            {
                // Without Scholar mode, an empty account list shows only the login view, whose
                // button is wired to login_Click.
                if (!OfflineModel.Instance.Scholar)
                {
                    // Should added only in begining =>
                    if (BookShelfViewModel.Instance.AccountsNor.Count == 0)
                    {
                        var x = new BSPublisherLoginView();
                        x.login.Click += login_Click;
                        itemGrid.Children.Add(x);
                    }
                    else
                    {
                        for (int i = 0; i < BookShelfViewModel.Instance.AccountsNor.Count; i++)
                        {
                            if (BookShelfViewModel.Instance.AccountsNor[i].usertype == "normal")
                                itemGrid.Children.Add(new BSSettingsItemView(i));
                        }
                    }

                }
                else if (OfflineModel.Instance.Scholar)
                {
                    // In Scholar mode, every entry in Accounts gets a row without any usertype
                    // filter, and the rows are indexed into Accounts rather than AccountsNor.
                    if (BookShelfViewModel.Instance.Accounts.Count > 0)
                    {
                        for (int i = 0; i < BookShelfViewModel.Instance.Accounts.Count; i++)
                        {
                            itemGrid.Children.Add(new BSSettingsItemView(i));
                        }
                    }
                }
            }
            else
            {
                // Any other branding shows a settings row for each "normal" account.
                for (int i = 0; i < BookShelfViewModel.Instance.AccountsNor.Count; i++)
                {
                    if (BookShelfViewModel.Instance.AccountsNor[i].usertype == "normal")
                        itemGrid.Children.Add(new BSSettingsItemView(i));
                }
            }
        }

        private void login_Click(object sender, RoutedEventArgs e)
        {
            // The routed event is raised before the plain LoginCloseEvent, so handlers higher in
            // the tree run first.
            this.RaiseEvent(new RoutedEventArgs(BSSettingsView.PublisherLoginEvent));
            if (LoginCloseEvent != null)
            {
                LoginCloseEvent(sender, e);
            }
        }

        private void applicationUpdate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!Services.RESTService.Instance.IsInternetAvailable(""))
            {
                Utils.Toast.Show(Properties.Resources.Please_Check_InternetConnection);
                return;
            }
        }

        public string ApplicationNames
        {
            get { return "appIPC"; }
        }

        public string ApplicationID
        {
            get
            {
                    return "appIPC";
            }
        }

        public Assembly ApplicationAssembly
        {
            get { return Assembly.GetExecutingAssembly(); }
        }

        public System.Drawing.Icon ApplicationIcon
        {
            get { return null; }
        }

        /// <summary>
        /// new Uri throws if pub_UpdateURL is not a valid absolute URI.
        /// </summary>
        public Uri UpdateXmlLocation
        {
            get { return new Uri(OfflineModel.Instance.pub_UpdateURL); }
        }

        public System.Windows.Forms.Form Context
        {
            get { return null; }
        }



        /// <summary>
        /// Bubble routing lets ancestors of this control handle PublisherLogin.
        /// </summary>
        public static readonly RoutedEvent PublisherLoginEvent = EventManager.RegisterRoutedEvent("PublisherLogin", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BSSettingsView));


        public delegate void LoginCloseEventHandler(object sender, EventArgs e);

        /// <summary>
        /// With customLogin, the handler detaches itself so the trim runs once. TrimEnd strips
        /// every trailing copy of the last character, so "Sign in..." would become "Sign in".
        /// </summary>
        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (OfflineModel.Instance.customLogin == true)
            {
                TextBlock txtBlock = sender as TextBlock;
                txtBlock.Loaded -= TextBlock_Loaded;
                string abc = txtBlock.Text;
                txtBlock.Text = abc.TrimEnd(abc[abc.Length - 1]);
            }
        }
    }
}

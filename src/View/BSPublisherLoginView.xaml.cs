namespace WinOfflineReader.View
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Management;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;
	using WinOfflineReader.Model;
	using WinOfflineReader.Properties;
	using Cursors = System.Windows.Input.Cursors;
	using File = System.IO.File;
	using MessageBox = System.Windows.MessageBox;

	/// <summary>
	/// Interaction logic for BSPublisherLoginView.xaml
	/// </summary>
	public partial class BSPublisherLoginView : UserControl
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="BSPublisherLoginView"/> class.
		/// </summary>
		public BSPublisherLoginView()
        {
            this.InitializeComponent();
            // pub_Icon is already a pack URI of a resource built into the application. Both values
            // are read once here, and later changes are not shown.
            this.clientLogo.Source = new BitmapImage(new Uri(OfflineModel.Instance.pub_Icon, UriKind.RelativeOrAbsolute));    
			Account.Content = OfflineModel.Instance.pub_Name;
        }

    }
}

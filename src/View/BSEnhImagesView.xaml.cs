/*
 * Shows one image asset, read from index 0 of EPUBModel's enhAssestsCurrent. Its description is
 * rendered as HTML in an embedded Gecko browser, and its ThumbSrc image appears in a zoomable
 * viewer. initiate must run after the host window has set that entry. The go-to button raises
 * GotoChapterEventImage with the asset's Href.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WinOfflineReader.Epub;
using WinOfflineReader.Model;
using WinOfflineReader.Utils;
using WinOfflineReader.ViewModel;


namespace WinOfflineReader.View
{
    /// <summary>
    /// Interaction logic for BSEnhImagesView.xaml
    /// </summary>
    public partial class BSEnhImagesView : UserControl
    {
        /// <summary>
        /// Hosts the WinForms Gecko browser inside the WPF descHTML panel through a non-focusable
        /// WindowsFormsHost.
        /// </summary>
        public BSEnhImagesView()
        {
            InitializeComponent();
            ImageHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            ImageBrowser = new Gecko.GeckoWebBrowser();
            ImageHost.Child = ImageBrowser;
            ImageHost.Focusable = false;
            descHTML.Children.Add(ImageHost);
        }

        /// <summary>
        /// Overwritten to 1.5 by initiate each time an image is shown.
        /// </summary>
        private double Zoom = 1.0;

        private Gecko.GeckoWebBrowser ImageBrowser { get; set; }

        private System.Windows.Forms.Integration.WindowsFormsHost ImageHost { get; set; }

        private void ZoomChanged()
        {
            if (imageviewer != null)
            {
                imageviewer.LayoutTransform = new ScaleTransform(Zoom, Zoom);
            }
        }
        private void Zoomout_Button_Click(object sender, RoutedEventArgs e)
        {
            // Shrinks only while Zoom is above 0.2, so the scale can never fall to zero or below.
            if (Zoom > 0.2)
            {
                Zoom -= 0.1;
                ZoomChanged();
            }
        }

        private void Zoomin_Button_Click(object sender, RoutedEventArgs e)
        {
            Zoom += 0.1;
            ZoomChanged();
        }
        public delegate void GotoChapterClickedImage(object sender, RoutedEventArgs e, String action);
        public event GotoChapterClickedImage GotoChapterEventImage;
        private void ancGotoClick(object sender, RoutedEventArgs e)
        {
            string strHref = EPUBModel.Instance.enhAssestsCurrent[0].Href.ToString();

            try
            {
                // Exceptions from handlers, including the one thrown when nothing is subscribed,
                // are logged to the console instead of propagating.
                if (strHref != null)
                    GotoChapterEventImage(sender, e, strHref);
            }
            catch (Exception ex)
            {                
                Console.WriteLine(ex);
            }
        }

        internal void initiate()
        {
            // Desc is inserted as raw markup, so any tags it contains are rendered.
            StringBuilder headWrite = new StringBuilder("<html><body><p>" + WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].Desc + "</p></body></html>");
            ImageBrowser.LoadHtml(headWrite.ToString(), WinOfflineReader.Model.EPUBModel.Instance.rootDirectory);

            ImageScroller.Width = imgMainGrid.ActualWidth;
            ImageScroller.Height = imgMainGrid.ActualHeight - 200;
            try
            {
                // ThumbSrc must form an absolute URI. A relative string, a missing file or a
                // failed decode ends in the catch, which clears the viewer.
                BitmapImage bmi = new BitmapImage(new Uri(WinOfflineReader.Model.EPUBModel.Instance.enhAssestsCurrent[0].ThumbSrc));
                imageviewer.Source = bmi;
                Zoom = 1.5;
                ZoomChanged();
            }
            catch (Exception msgError)
            {
                Console.WriteLine("Message :-130-: " + msgError.ToString());
                imageviewer.Source = null;
            }
        }

        /// <summary>
        /// Renames lowercase &lt;b&gt; tags to &lt;Bold&gt;. The match is literal and
        /// case-sensitive, so '&lt;B&gt;' and '&lt;b class=...&gt;' are left unchanged.
        /// </summary>
        internal static string FormatBoldText(string PartToFormat)
        {
            PartToFormat = Regex.Replace(PartToFormat, "<b>", "<Bold>");
            PartToFormat = Regex.Replace(PartToFormat, "</b>", "</Bold>");
            return PartToFormat;
        }
    }
}

/*
 * Settings window for fixed-layout reading. When loaded, it sets the slider to the stored
 * brightness. Slider changes apply that brightness and save it for the current book. Volume slider
 * changes are forwarded unchanged through volumeEvent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WinOfflineReader.View
{
    public partial class ePubFixlayoutSettingsView : Window
    {
        public delegate void VolumeEventHandler(object sender, EventArgs e);
        public event VolumeEventHandler volumeEvent;
        public ePubFixlayoutSettingsView()
        {
            InitializeComponent();
            this.Loaded += ePubFixlayoutSettingsView_Loaded;
            if (volumePanel != null)
            {
                // The volume panel starts collapsed, so the volume controls stay hidden unless
                // other code shows them.
                volumePanel.Visibility = Visibility.Collapsed;
            }
        }

        void ePubFixlayoutSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the slider here raises ValueChanged, which then goes through the Activate
            // check in the handler.
            brightness_slider.Value = Model.OfflineModel.Instance.Epubbrightnesslevel;
        }

        private void brightness_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Activate returns whether the window became active; only then is the change applied
            // and stored.
            if (Activate())
            {
                Utils.Brightness b = new Utils.Brightness();
                // The cast drops the fraction, so a slider value of 42.7 is stored and applied as
                // 42.
                Model.OfflineModel.Instance.Epubbrightnesslevel = (short)brightness_slider.Value;
                b.SetBrightness((short)brightness_slider.Value);

                Commands.BooksDetailsCommand detailsCommand = new Commands.BooksDetailsCommand();
                // Saves the level as text, keyed by the open book's site, dams and user ids from
                // ReaderViewModel.Instance.Book.
                detailsCommand.updateEpubBrightness(ViewModel.ReaderViewModel.Instance.Book.site_id.ToString(), ViewModel.ReaderViewModel.Instance.Book.dams_id, ViewModel.ReaderViewModel.Instance.Book.user_id, Model.OfflineModel.Instance.Epubbrightnesslevel.ToString());
            }
        }

        private void volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.volumeEvent != null)
            {
                volumeEvent(sender, e);
            }
        }


    }
}

/*
 * Describes one banner: its id, type, portrait and landscape image addresses and owning account.
 * Opacity and tickVisibility are WPF display state stored beside the data, so a view can bind to
 * them directly.
 */
using System.Windows;

namespace WinOfflineReader.Model
{
    public class BannerModel
    {
        public BannerModel()
        {
        }

        public string bannerId { get; set; }

        public string bannerType { get; set; }

        public string bannerURLPortrait { get; set; }

        public string bannerURLLandscape { get; set; }

        public string accountId { get; set; }

        public double Opacity { get; set; }

        public string enable { get; set; }

        public Visibility tickVisibility { get; set; }
    }
}

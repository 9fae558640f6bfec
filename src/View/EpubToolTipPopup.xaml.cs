/*
 * Declares an empty WPF popup window whose content comes entirely from its XAML.
 */
namespace WinOfflineReader.View
{


    public partial class EpubToolTipPopup : System.Windows.Window
    {
        public EpubToolTipPopup()
        {
            InitializeComponent();
        }
    }
}

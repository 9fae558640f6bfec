using System.Collections.ObjectModel;
using System.Windows.Controls;
using WinOfflineReader.Enum;
using WinOfflineReader.Model;
using WinOfflineReader.ViewModel;

namespace WinOfflineReader.View
{
    /// <summary>
    /// Settings panel of the CYLATIX and TALVOVEX_ValviRen brands (BSBookThumbView "Settings").
    /// The caller sets userType and accountData, calls AddItems, then shows els_common_logout for
    /// a normal user or els_Inst_logout for an institutional one.
    /// </summary>
    public partial class ELSLogoutView : UserControl
    {
        public string userType;
        public ObservableCollection<AccountModel> accountData;

        /// <summary>
        /// Number of entries in BookShelfViewModel.AccountsNor.
        /// </summary>
        private int normalAccountCount;

        public ELSLogoutView(int normalAccountCount)
        {
            InitializeComponent();
            this.normalAccountCount = normalAccountCount;
        }

        /// <summary>
        /// Fills the help texts for the brand and, unless the user is institutional, one logout
        /// row per normal account, as BSSettingsView lists them for these brands.
        /// </summary>
        public void AddItems()
        {
            if (OfflineModel.Instance.publisher_branding == Properties.Resources.TALVOVEX_ValviRen)
            {
                msg1.Text = Properties.Resources.TALVOVEX_Logout_help_message;
                msg2.Text = Properties.Resources.TALVOVEX_Logout_Inst_message2;
            }
            else
            {
                msg1.Text = Properties.Resources.ELS_Logout_help_message;
                msg2.Text = Properties.Resources.ELS_Logout_institution;
            }

            logoutItems.Children.Clear();
            if (userType == AccountType.INSTITUTIONAL.Value)
                return;
            for (int i = 0; i < normalAccountCount; i++)
            {
                if (BookShelfViewModel.Instance.AccountsNor[i].usertype == AccountType.NORMAL.Value)
                    logoutItems.Children.Add(new BSCustomLogoutItem(i));
            }
        }
    }
}

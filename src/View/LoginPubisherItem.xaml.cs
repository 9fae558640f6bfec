/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace WinOfflineReader.View
{
    public partial class LoginPubisherItem : UserControl
    {
        public LoginPubisherItem()
        {
            InitializeComponent();
        }
    }
}

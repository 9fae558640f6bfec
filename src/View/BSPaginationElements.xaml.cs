namespace WinOfflineReader.View
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using WinOfflineReader.Properties;

    /// <summary>
    /// Interface of BSPaginationElements.xaml
    /// </summary>
    public partial class BSPaginationElements : UserControl
    {
        /// <summary>
        /// A new list is built on every read, so a caller's changes are not kept; it always holds
        /// only the ellipsis entry.
        /// </summary>
        public static List<string> FilterList
        {
            get { return new List<string> { "...", };  }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BSPaginationElements" /> class.
        /// </summary>
        public BSPaginationElements()
        {
            this.InitializeComponent();
        }
    }
}

/*
 * Passes siteId, empty by default, to the database layer's publisher-details lookup and then
 * raises completion; any result of that lookup is not kept here.
 */
using WinOfflineReader.Commands;
using System.Windows;
using WinOfflineReader.Utils;
using WinOfflineReader.Managers;
using System.Net.NetworkInformation;
using System.Management;

namespace WinOfflineReader.Commands
{
    class PublisherLogoDetailsCommand : AbstractCommand
    {
        public string siteId = "";
        public PublisherLogoDetailsCommand()
        {
        }
        public override void execute()
        {
            DBQueryManager.Instance.bsGetPublisherDetails(siteId);
            notifyComplete(this, RoutedEventArgs);
        }
        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

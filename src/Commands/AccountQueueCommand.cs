/*
 * Loads accounts through DBQueryManager, then raises CompleteEvent with whatever RoutedEventArgs
 * the caller set.
 */
using WinOfflineReader.Managers;
using System.Windows;

namespace WinOfflineReader.Commands
{
    class AccountQueueCommand : AbstractCommand
    {
        public override void execute()
        {
            DBQueryManager.Instance.accGetAccounts();
            // Runs only after accGetAccounts returns. If RoutedEventArgs was never set,
            // subscribers receive null arguments.
            notifyComplete(this, RoutedEventArgs);
        }

        public RoutedEventArgs RoutedEventArgs { get; set; }
    }
}

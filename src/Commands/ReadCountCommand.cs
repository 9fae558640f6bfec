/*
 * Hands dams_id to the database layer's read-count update; unlike the other commands here, execute
 * raises neither a completion nor an error event, so listeners hear nothing back.
 */
using System.Windows;
using WinOfflineReader.ViewModel;
using WinOfflineReader.Managers;
using System.Windows.Forms.Design;
using WinOfflineReader.Model;
using WinOfflineReader.Services;
using WinOfflineReader.Utils;
using Newtonsoft.Json;
using WinOfflineReader.Json;
using Newtonsoft.Json.Linq;

namespace WinOfflineReader.Commands
{
    class ReadCountCommand : AbstractCommand
    {
        public string dams_id;
        public ReadCountCommand()
        {
        }
        public override void execute()
        {

            DBQueryManager.Instance.bsReadCount(dams_id);

        }
    }
}

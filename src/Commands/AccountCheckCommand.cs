/*
 * Returns DBQueryManager's account-check result for a site id directly, without using events.
 */
using System;
using WinOfflineReader.Managers;

namespace WinOfflineReader.Commands
{
    class AccountCheckCommand
    {
        public long execute(String site_id)
        {
            return DBQueryManager.Instance.accAccountCheck(site_id);
        }
    }
}
